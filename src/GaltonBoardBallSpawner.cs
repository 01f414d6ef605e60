/*
 * Spawns up to maxSpawnCount randomly chosen prefabs at random offsets around the spawner, one
 * every spawnFrequency seconds. Each Update advances the timed spawning through UpdateSpawn, then
 * turns the two Inspector test flags into StartSpawn or StopSpawn calls. StartSpawn always stops
 * first, so a restart destroys the earlier batch, which spawnedObjects tracks for that purpose.
 */
using UnityEngine;

[System.Serializable]
public class GaltonBoardBallSpawner : MonoBehaviour
{

    [HideInInspector]
    public string additionalProperties = "";


    public Transform[] objectsToSpawn;
    /// <summary>
    /// Half-extents: each axis offset is drawn from minus to plus this value, so (1, 0, 0) spreads
    /// spawns over two units along X.
    /// </summary>
    public Vector3 spawnAreaSize;
    public int maxSpawnCount = 10;
    public float spawnFrequency = 1;
    [Header("Test")]
    public bool testStartSpawn;
    public bool testStopSpawn;

    float lastSpawnTime;
    int spawnCount;
    Transform[] spawnedObjects;

    bool doSpawn;

    public virtual void Awake()
    {
        
    }

    public virtual void Update()
    {
        UpdateSpawn();


        if (testStartSpawn)
        {
            testStartSpawn = false;
            StartSpawn();
        }

        if (testStopSpawn)
        {
            testStopSpawn = false;
            StopSpawn();
        }
    }

    public virtual void StartSpawn()
    {
        StopSpawn();

        spawnedObjects = new Transform[maxSpawnCount];

        doSpawn = true;
    }

    public virtual void StopSpawn()
    {
        ResetSpawn();

        if (spawnedObjects != null)
        {
            for (int i = 0; i < spawnedObjects.Length; i++)
            {
                if (spawnedObjects[i])
                {
                    DestroyImmediate(spawnedObjects[i].gameObject);
                }
            }

            spawnedObjects = new Transform[0];
        }

    }

    public virtual void ResetSpawn()
    {
        spawnCount = 0;
        doSpawn = false;
    }

    void UpdateSpawn()
    {
        // StartSpawn does not reset lastSpawnTime, so the first ball of a run appears on the first
        // frame after spawnFrequency seconds have passed since the previous spawn.
        if (doSpawn && lastSpawnTime + spawnFrequency < Time.time)
        {

            //spawn one ball
            if (spawnCount < maxSpawnCount)
            {
                lastSpawnTime = Time.time;

                //get random relative spawn position
                float posX = Random.Range(-1 * spawnAreaSize.x, spawnAreaSize.x);
                float posY = Random.Range(-1 * spawnAreaSize.y, spawnAreaSize.y);
                float posZ = Random.Range(-1 * spawnAreaSize.z, spawnAreaSize.z);
                Vector3 relativePos = new Vector3(posX, posY, posZ);

                //instantiate
                spawnedObjects[spawnCount] = GameObject.Instantiate(objectsToSpawn[Random.Range(0, objectsToSpawn.Length)], transform.position + relativePos, Quaternion.identity);

                //parent temp
                spawnedObjects[spawnCount].parent = gameObject.transform.parent;

                spawnCount++;
            } else
            {
                // Reached one interval after the last ball, so spawning stops but the balls stay
                // in the scene; only StopSpawn destroys them.
                ResetSpawn();
            }
        }
    }

}
