/*
 * Serializable data holders that record which objects, texts and renderers each camera shows or
 * hides. Groups gather cameras with their objects and texts, text and object records list the
 * cameras that hide or show them, and camera records list objects and renderers. The text and
 * object records recompute a visible flag from the enabled state of the components under their
 * GameObject, and GroupCombinationData labels a set of groups by their camera names.
 */
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class GroupSwitchRendererSettings
{
    public Material[] materials = new Material[0];
}

[System.Serializable]
public class GroupData
{
	[HideInInspector]
	public string label;
    public string name;
    public Camera[] cameras = new Camera[0];
    public GameObject[] objects = new GameObject[0];
    public GameObject[] texts = new GameObject[0];
    [HideInInspector]
    public int[] objectDataIndexes = new int[0];
    public bool objectGroupVisible;
}

[System.Serializable]
public class RenderSwitcherTextData
{
    public string name;
    public Camera[] camerasHidden = new Camera[0];
    public Camera[] camerasVisible = new Camera[0];
    public GameObject text;
    public kText2D[] text2Ds = new kText2D[0];
    public kText3D[] text3Ds = new kText3D[0];
    public bool textVisible;
    public VisibilitySettings lastVisibilitySetting;

    public virtual void UpdateVisibility()
    {
        textVisible = false;

        // Only kText2D components count, and text3Ds is not consulted; if no enabled kText2D lies
        // under text, the flag stays false.
        kText2D[] numtorvenyek = text.GetComponentsInChildren<kText2D>();

        foreach(kText2D item in numtorvenyek)
        {
            if (item.enabled)
                textVisible = true;
        }

    }
}

[System.Serializable]
public class RenderSwitcherCameraData
{
    public string name;
    public Camera camera;
    public GameObject[] objectsHidden = new GameObject[0];
    public GameObject[] objectsVisible = new GameObject[0];
    public Renderer[] renderersHidden = new Renderer[0];
    public Renderer[] renderersVisible = new Renderer[0];
    public VisibilitySettings lastVisibleObjectsVisibilitySetting;
    public VisibilitySettings lastHiddenObjectsVisibilitySetting;
}

[System.Serializable]
public class RenderSwitcherObjectData
{
    public string name;
    /// <summary>
    /// Keeps values that were serialized under the field name "object" when the data is loaded.
    /// </summary>
    [FormerlySerializedAs("object")]
    public GameObject gameObject;
    public Camera[] camerasHidden = new Camera[0];
    public Camera[] camerasVisible = new Camera[0];
    public Renderer[] renderers = new Renderer[0];
    public bool objectVisible;
    public VisibilitySettings lastVisibilitySetting;
    public LayerMask layerMask;

    public virtual void UpdateVisibility()
    {
        objectVisible = false;

        // This local array shadows the renderers field, which stays unchanged. A renderer on an
        // object that also carries a LineRenderer does not make the object visible.
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer item in renderers)
        {
            if (!item.gameObject.GetComponent<LineRenderer>() && item.enabled)
                objectVisible = true;
        }

    }

}

[System.Serializable]
public class RenderSwitcherTextSettingsData
{
    public RenderSwitcherTextData textData;
    public bool visible;
    public bool hasBeenSet;

    public RenderSwitcherTextSettingsData(RenderSwitcherTextData _textData, bool _visible)
    {
        textData = _textData;
        visible = _visible;
        hasBeenSet = false;
    }
}

[System.Serializable]
public class GroupCombinationData
{
	[HideInInspector]
	public string name;
    public GroupRenderSwitcherData[] groupData = new GroupRenderSwitcherData[0];


    public GroupCombinationData(GroupRenderSwitcherData[] _groups)
    {
        groupData = new GroupRenderSwitcherData[0];

        name = "";
        
        // The name lists each group's camera names in brackets, so two groups with cameras A, B
        // and C give "[ A B ] [ C ] ".
        groupData = new GroupRenderSwitcherData[_groups.Length];
        for (int i = 0; i < _groups.Length; i++)
        {
            groupData[i] = _groups[i];
            name += "[ ";
            for (int j = 0; j < _groups[i].cameras.Length; j++)
            {
                name += _groups[i].cameras[j].name + " ";
            }
            name += "] ";
        }
    }
}
