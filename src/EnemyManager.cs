/*
 * Spawns randomly chosen enemy prefabs at random spawn points while the game is playing. It keeps
 * a live count capped at 50, which GameManager lowers through SubEnemy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : MonoBehaviour {
    public GameManager gameManager;
    public GameObject[] enemies;
	public Transform[] spawnPoints;
	public float spawnTime = 10f;

	private int enemyCnt;
    private GameObject[] track;

    void Awake () {
	}

	void Spawn () {
        // Loops until 50 enemies exist. SpawnOne adds one per call, so this places all of them in
        // a single frame.
        while(enemyCnt<50)
        {
            SpawnOne();
        }
    }

    void SpawnOne()
    {
        if (enemyCnt < 50)
        {
            // Random.Range with integers excludes the upper bound, so indices stay within both
            // arrays. If either array is empty the range collapses to 0 and the array lookup
            // throws.
            int spawnPointIndex = Random.Range(0, spawnPoints.Length);
            int enemyIndex = Random.Range(0, enemies.Length);

            GameObject __obj = Instantiate(
                enemies[enemyIndex],
                spawnPoints[spawnPointIndex].position,
                spawnPoints[spawnPointIndex].rotation
                );
            // Spawned enemies are placed at height 100 whatever the spawn point height, keeping the
            // spawn point's heading with rotation z set to 0.
            __obj.transform.position = new Vector3(__obj.transform.position.x, 100, __obj.transform.position.z);
            __obj.transform.rotation = Quaternion.Euler
                (new Vector3(__obj.transform.eulerAngles.x, __obj.transform.eulerAngles.y, 0));
            enemyCnt++;
        }
    }

    /// <summary>
    /// Everything before the yield runs inside StartCoroutine, so the enemy appears and enemyCnt
    /// rises in the same frame. The one-second wait that follows delays nothing else.
    /// </summary>
    public IEnumerator spawnObj()
    {

        int spawnPointIndex = Random.Range(0, spawnPoints.Length);
        int enemyIndex = Random.Range(0, enemies.Length);

        GameObject __obj = Instantiate(
            enemies[enemyIndex],
            spawnPoints[spawnPointIndex].position,
            spawnPoints[spawnPointIndex].rotation
            );
        __obj.transform.position = new Vector3(__obj.transform.position.x, 100, __obj.transform.position.z);

        __obj.transform.rotation = Quaternion.Euler
            (new Vector3(__obj.transform.eulerAngles.x, __obj.transform.eulerAngles.y, 0));

        enemyCnt++;
        yield return new WaitForSecondsRealtime(1f);
    }

    // Update is called once per frame
    void Update () {

        // Starts at most one coroutine per frame, so while playing below 50 the field gains one
        // enemy each frame.
        if (gameManager.IsPlaying())
            if (enemyCnt < 50)
                StartCoroutine(spawnObj());
    }

    public int GetEnemyCnt()
    {
        return enemyCnt;
    }

    public void SubEnemy()
    {
        enemyCnt--;
    }
}
