using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of meteors and fallen meteorites; inactive objects count as free.
/// </summary>
public class ObjectPooler : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    // Pool parent which will be set to parent of all created objects
    public Transform poolParent;

    // Static getter for easier access
    public static ObjectPooler current;

    // GameObject prefab which object will be created
    public GameObject meteor;
    public GameObject fallenMeteorite;

    public int meteorPoolAmount = 20;
    public int maximumMeteorPoolAmoun = 40;
    public int fallenMeteoritePoolAmount = 10;

    // List of pooled objects
    public List<GameObject> meteors;
    public List<GameObject> fallenMeteorites;

    // Should the meteor pool grow past its initial length up to the maximum? - Change to false if you dont want it to grow
    public bool willGrow = true;

    // At first awake we would like to set current object to this, so can easily access
    void Awake()
    {
        // The last pooler to wake becomes current.
        current = this;
    }

    public GameObject GetPooledMeteor()
    {
        for(int i = 0; i < meteors.Count; i++)
        {
            if (!meteors[i].activeInHierarchy)
            {
                return meteors[i];
            }
        }

        // The meteor pool grows by one up to the maximum; new meteors are active and get no pool
        // parent.
        if(willGrow && meteors.Count < maximumMeteorPoolAmoun)
        {
            GameObject meteorite = Instantiate(meteor);
            meteors.Add(meteorite);
            return meteorite;
        }

        // Null when every meteor is in use and the pool cannot grow, so callers must check for it.
        return null;
    }

    public GameObject GetPooledFallenMeteorite()
    {
        for(int i = 0; i < fallenMeteorites.Count; i++)
        {
            if(!fallenMeteorites[i].activeInHierarchy)
            {
                return fallenMeteorites[i];
            }
        }

        // This pool never grows, so null means all are in use.
        return null;
    }

    //generate new lists for current level of meteor pool amount
    public void GenerateNewPool()
    {
        // Destroy the old meteors and create the meteor pool
        if (meteors.Count > 0)
        {
            foreach (GameObject go in meteors)
            {
                Destroy(go);
            }
        }
        meteors = new List<GameObject>();

        for (int i = 0; i < meteorPoolAmount; i++)
        {
            GameObject pooledMeteor = Instantiate(meteor);
            // Objects start inactive under the pool parent, which marks them free.
            pooledMeteor.transform.parent = poolParent;
            pooledMeteor.SetActive(false);
            meteors.Add(pooledMeteor);
        }

        if(fallenMeteorites.Count > 0)
        {
            foreach(GameObject go in fallenMeteorites)
            {
                Destroy(go);
            }
        }

        fallenMeteorites = new List<GameObject>();
        for (int i = 0; i < fallenMeteoritePoolAmount; i++)
        {
            GameObject pooledMeteorite = Instantiate(fallenMeteorite);

            pooledMeteorite.transform.parent = poolParent;
            pooledMeteorite.SetActive(false);

            fallenMeteorites.Add(pooledMeteorite);
            // Each fallen meteorite draws above the previous one, and its cinder one step above
            // that.
            pooledMeteorite.GetComponent<SpriteRenderer>().sortingOrder = i + 1;
            pooledMeteorite.GetComponent<TyrannoCollisionDetector>().cinder.GetComponent<SpriteRenderer>().sortingOrder = i + 2;
        }
    }

    /// <summary>
    /// Destroys the objects but leaves the lists holding the destroyed entries.
    /// </summary>
    public void DeleteLists()
    {
        if(meteors.Count > 0)
        {
            foreach(GameObject go in meteors)
            {
                Destroy(go);
            }
        }
        if(fallenMeteorites.Count > 0)
        {
            foreach(GameObject go in fallenMeteorites)
            {
                Destroy(go);
            }
        }
    }
}
