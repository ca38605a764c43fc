using UnityEngine;

/// <summary>
/// A dinosaur that the player controls or that the AI controls; GameManager switches it between the two.
/// </summary>
public class dino_cs : MonoBehaviour
{
    [SerializeField]
    private bool flying;

    public bool isPlayer;

    /// <summary>
    /// Returns whether this dinosaur flies.
    /// </summary>
    public bool setAsPlayer()
    {
        isPlayer = true;
        return flying;
    }

    public void setAsAI()
    {
        isPlayer = false;
    }
}
