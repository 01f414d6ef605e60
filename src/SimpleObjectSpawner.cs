/*
 * Spawns copies of randomly picked prefabs around this object, one at a time, at least
 * spawnFrequency seconds apart, until maxSpawnCount copies exist.
 */
using System;
using UnityEngine;

public class SimpleObjectSpawner : MonoBehaviour {
	
	public int maxSpawnCount = 10;
	public GameObject[] objectsToSpawn;
	public float spawnFrequency = 1.0f;
    public Vector3 spawnAreaSize;

	private float lastSpawnTime;
	private int spawnCount;
	
	// Update is called once per frame
	void Update () {
		SpawnObject();
	}
	
	void SpawnObject()
	{
		// lastSpawnTime starts at 0, so with spawnFrequency 1 the first spawn happens on the first
		// frame where Time.time passes 1 second.
		if(lastSpawnTime + spawnFrequency < Time.time && spawnCount < maxSpawnCount)
		{
			spawnCount++;
			lastSpawnTime = Time.time;
            
            // Each axis offset lies between minus and plus the size, so spawnAreaSize works as a
            // half-extent around this object's position.
            var pos_x = UnityEngine.Random.Range(-1 * spawnAreaSize.x, spawnAreaSize.x);
            var pos_y = UnityEngine.Random.Range(-1 * spawnAreaSize.y, spawnAreaSize.y);
            var pos_z = UnityEngine.Random.Range(-1 * spawnAreaSize.z, spawnAreaSize.z);

            var random_pos = new Vector3(pos_x, pos_y, pos_z);

			Instantiate(objectsToSpawn[UnityEngine.Random.Range(0, objectsToSpawn.Length)], transform.position + random_pos, Quaternion.identity);
		}
	}
}
