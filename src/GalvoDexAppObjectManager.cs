/*
 * Looks up GameObjects by exact name under a root object and keeps a name-to-object cache that
 * grows as searches walk the hierarchy. Each lookup first drops cache entries whose object is
 * null. It then answers from the cache, which happens only when no parent is given, or scans every
 * descendant, inactive ones included, of the parent or the default root. The default root is
 * app.manager's GameObject, or the GalvoDexFreeViewManager in the scene when there is none.
 * SetupCache rebuilds the whole cache in one pass, and the other cache methods inspect, add to or
 * clear it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Debug = RenderSharp.Debug;


[System.Serializable]
public class GetObjectStruct
{
    public List<GameObject> objects = new List<GameObject>();
}

[System.Serializable]
public class GalvoDexAppObjectManager : MonoBehaviour
{
    /*Replacement for GameObject.Find*/

    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// Keys are GameObject names, so only one object per name is kept, and the first one met in
    /// traversal order wins.
    /// </summary>
    public Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();
    public virtual void Awake()
    {
        Debug.Log("Cache mérete: " + cache.Count);
    }

    public virtual GameObject GetObject(string name)
    {
        return GetObject(name, null);
    }

    /// <summary>
    /// Returns the first match in hierarchy order, or null when no object has that name.
    /// </summary>
    public virtual GameObject GetObject(string name, GameObject parent)
    {
        ClearCache();
        var foundObjects = GetObjects(name, parent);
        if (foundObjects != null && foundObjects.objects.Count > 0)
        {
            return foundObjects.objects[0];
        }
        return null;
    }

    public virtual GetObjectStruct GetObjects(string name)
    {
        return GetObjects(name, null);
    }

    public virtual GetObjectStruct GetObjects(string name, GameObject parent)
    {
        ClearCache();
        GetObjectStruct objs = new GetObjectStruct();
        // A cache hit yields at most one object even if several share the name. Giving a parent
        // always forces a fresh scan of that subtree.
        if ((parent == null) && IsInCache(name))
        {
            objs = GetFromCache(name);
        }
        else
        {
            //no parent given, use root instead
            if (parent == null)
            {
                if (app.manager)
                {
                    parent = app.manager.gameObject;
                }
                else
                {
                    parent = FindObjectOfType<GalvoDexFreeViewManager>().gameObject;
                }
            }

            // GetComponentsInChildren also returns the parent's own Transform, so the parent
            // itself can match and be cached.
            Transform[] childs = parent.GetComponentsInChildren<Transform>(true);
            for (int index = 0; index < childs.Length; ++index)
            {
                if (!IsInCache(childs[index].gameObject.name))
                {
                    // Scanning a subtree also fills the cache, so later parentless lookups for any
                    // name seen here skip the scan.
                    cache.Add(childs[index].gameObject.name, childs[index].gameObject);
                }
                if (childs[index].gameObject.name == name)
                {
                    objs.objects.Add(childs[index].gameObject);
                }
            }
        }
        return objs;
    }

    public virtual bool IsInCache(string name)
    {
        return cache.ContainsKey(name);
    }

    public virtual bool IsInCache(GameObject obj)
    {
        return cache.ContainsValue(obj);
    }

    public virtual void AddToCache(GameObject obj)
    {
        // The object is rejected if it, or another object with its name, is already stored.
        // Duplicates are logged, not replaced.
        if (!IsInCache(obj) && !IsInCache(obj.name))
        {
            cache.Add(obj.name, obj);
        }
        else
        {
            Debug.LogError("Már a cache-ben van: " + obj.name);
        }
    }

    public virtual GetObjectStruct GetFromCache(string name)
    {
        GetObjectStruct objs = new GetObjectStruct();
        if (IsInCache(name))
        {
            objs.objects.Add(cache[name]);
        }
        else
        {
            Debug.LogError("Nincs a cacheben");
        }
        return objs;
    }

    public virtual void SetupCache()
    {
        cache.Clear();
        GameObject root = null;
        if (app.manager)
        {
            root = app.manager.gameObject;
        }
        else
        {
            root = FindObjectOfType<GalvoDexFreeViewManager>().gameObject;
        }

        if (root != null)
        {
            Transform[] childs = root.GetComponentsInChildren<Transform>(true);
            for (int index = 0; index < childs.Length; ++index)
            {
                // Objects whose name is already taken pass this check but are rejected and logged
                // inside AddToCache.
                if (!IsInCache(childs[index].gameObject))
                {
                    AddToCache(childs[index].gameObject);
                }
            }
        }
        else
        {
            Debug.LogError("Nincs meg a root");
        }
        Debug.Log("Cache setup finished, size of cache is " + cache.Count);
    }

    public virtual void LogKeysInCache()
    {
        foreach (string key in cache.Keys)
        {
            Debug.Log(key);
        }
        Debug.Log("----------END-----------");
        Debug.Log("Size of cache is " + cache.Count);
    }

    public virtual void ClearKeysInCache()
    {
        cache.Clear();
        Debug.Log("----------Cache cleared-----------");
        Debug.Log("Size of cache is " + cache.Count);
    }

    private void ClearCache()
    {
        if (cache.ContainsValue(null))
        {
            // Keys are gathered first and removed afterwards because a Dictionary cannot be
            // modified while it is being enumerated.
            string[] removeables = {};
            foreach (KeyValuePair<string, GameObject> item in cache)
            {
                if (item.Value == null)
                {
                    removeables = removeables.Concat(new string[] { item.Key }).ToArray();
                }
            }
            foreach (string removeKey in removeables)
            {
                cache.Remove(removeKey);
            }
        }
    }
}
