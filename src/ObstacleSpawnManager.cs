/*
 * Keeps up to six obstacles alive ahead of the player, spawning one per frame while under the cap.
 * Each is parented to the shared obstacles object that touch input rotates. Its destroy event
 * lowers the live count so a new one can spawn further along.
 */
using UnityEngine;

public class ObstacleSpawnManager : MonoBehaviour
{
    public GameObject obstacles;

    [Header("Prefabs")]
    public ObstacleDestroy[] obstacle_Easy;
    public ObstacleDestroy[] obstacle_Hard;
    public bool easy = true;
    
    private float SpawnCount = 1.5f;
    private int SceneObstaclesCount;
    private int maxObstacles = 6;

    void Update()
    {
        if(SceneObstaclesCount < maxObstacles)
        {
            // Integer Range excludes 360, giving whole degrees from 0 to 359.
            float randomZ = UnityEngine.Random.Range(0, 360);
            if (easy)
            {
                int index = UnityEngine.Random.Range(0, obstacle_Easy.Length);
                // Positions step 20 units along z: SpawnCount 1.5 gives 30, then 50, 70 and so on.
                ObstacleDestroy obstacleObject = Instantiate(obstacle_Easy[index], new Vector3(0, 0, SpawnCount * 20), Quaternion.Euler(randomZ, 90, 90));
                obstacleObject.transform.parent = obstacles.transform;
                obstacleObject.OnDestroy += OnObstacleDestroy;
            }
            else
            {
                int index = UnityEngine.Random.Range(0, obstacle_Hard.Length);
                ObstacleDestroy obstacleObject = Instantiate(obstacle_Hard[index], new Vector3(0, 0, SpawnCount * 20), Quaternion.Euler(randomZ, 90, 90));
                obstacleObject.transform.parent = obstacles.transform;
                obstacleObject.OnDestroy += OnObstacleDestroy;
            }
            SpawnCount++;
            SceneObstaclesCount++;
        }
    }

    void OnObstacleDestroy()
    {
        SceneObstaclesCount--;
    }
}
