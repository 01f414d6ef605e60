/*
 * Assigns fallbackMaterial to this object's Renderer when Start runs, so a Renderer component must
 * be present.
 */
using UnityEngine;

[System.Serializable]
public class PlayMovie : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public bool loop;
    public Material fallbackMaterial;

    public virtual void Start()
    {
        Play();
    }

    public virtual void Play()
    {
        GetComponent<Renderer>().material = fallbackMaterial;
    }
}
