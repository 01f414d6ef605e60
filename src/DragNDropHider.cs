using UnityEngine;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode]
public class DragNDropHider : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties = "";

    /* If this group doesn't exist in the scene heirachy, the element(s) won't be exported. Works especially well when using drag-n-drop from other scenes, which uses the same object references with the camera, which can cause some problems if exported accidentally. */
    public GameObject exportParent = null;
    /// <summary>
    /// Ticking destroy makes exportParent active again and removes this component.
    /// </summary>
    public bool destroy = false;

    public virtual void Awake()
    {
        HideExport();
    }

    public virtual void Update()
    {
        HideExport();

        if (destroy)
        {
            if (exportParent)
            {
                exportParent.SetActive(true);
            }

            DestroyImmediate(this);
        }
    }

    
    /// <summary>
    /// exportParent is active only in play mode, so in the editor it stays inactive.
    /// </summary>
    public virtual void HideExport()
    {
        if (exportParent)
        {
            exportParent.SetActive(Application.isPlaying);
        }
    }
}
