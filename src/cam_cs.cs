/*
 * Places this camera at a fixed offset from target each physics step, in one of two modes that
 * toggleCamera switches.
 */
using UnityEngine;
using UnityEngine.UI;

public class cam_cs : MonoBehaviour
{
    public Text temp;
    public Transform target;
    public float smoothing = 5f;

    bool isLoaded = false;

    /// <summary>
    /// Smoothed yaw: mode 0 eases it 5% per step toward the target's y rotation.
    /// </summary>
    float x = 0.0f;
    float y = 0.0f;
    float z = 0.0f;

    public int camMode = 0;

    void start()
    {
        isLoaded = true;
    }

    void FixedUpdate()
    {
        if(!isLoaded)
        {
            isLoaded = true;
        }

        // Mode 0 puts the camera 5 units up and 9 behind, rotated with the smoothed yaw.
        Vector3 offset = new Vector3(0.0f, 5.0f, -9.0f);

        if( camMode == 0 )
        {
            x = Mathf.LerpAngle(x, target.eulerAngles.y, 0.05f);

            // Pitch follows the target's own pitch plus 15 degrees.
            Quaternion rotation = Quaternion.Euler(target.eulerAngles.x + 15.0f, x, 0.0f);

            Vector3 position = ( rotation * offset ) + target.position;
            
            this.transform.rotation = rotation;
            this.transform.position = position;
        }
        else
        {
            offset = new Vector3(0.0f, 5.0f, -27.0f);

            // Mode 1 views from 27 back at fixed extra angles of 30 degrees.
            Quaternion rotation = Quaternion.Euler(y + 30.0f, x + 30.0f, 0.0f);
            Vector3 position = (rotation * offset) + target.position;
            this.transform.rotation = rotation;
            this.transform.position = position;
        }
    }

    public void toggleCamera()
    {
        if( camMode == 0 )
        {
            camMode = 1;
        }
        else
        {
            camMode = 0;
        }
    }

    public void updateTarget( Transform newTarget )
    {
        target = newTarget;
    }
}
