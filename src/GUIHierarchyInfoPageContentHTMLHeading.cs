/*
 * Component for a heading block: it keeps the text and level copied from its source, plus the
 * padding element and label the content built for it. GetElements returns only the label. Destroy
 * removes both UI objects, which live outside this block's GameObject, before the base flags the
 * block as deprecated.
 */
using UnityEngine;

[System.Serializable]
public class GUIHierarchyInfoPageContentHTMLHeading : GUIHierarchyInfoPageContentBase
{
    public string text = "";

    public int level;

    public HTMLHeading htmlBlock;

    //UI

    public GUIHierarchyElement labelPadding;
    public GUIHierarchyLabel labelReference;

    //methods

    public override void Awake()
    {
    }

    //Use this for initialization
    public override void Start()
    {
    }

    //Update is called once per frame
    public override void Update()
    {
    }

    public override GUIHierarchyElement[] GetElements()
    {
        GUIHierarchyElement[] elements = new GUIHierarchyLabel[]
        {
            labelReference
        };

        return elements;
    }

    public override void Destroy()
    {
        if (labelPadding != null)
        {
            Destroy(labelPadding.gameObject);
        }

        if (labelReference != null)
        {
            Destroy(labelReference.gameObject);
        }

        base.Destroy();
    }
}
