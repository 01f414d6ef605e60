/*
 * Component for an image caption: a centred label inside a button-based padding element. Update
 * pushes the button's visibility back to 0.0001f whenever it rises above zero, and resets the
 * label text to the font data's colour.
 */
using UnityEngine;

[System.Serializable]
public class GUIHierarchyInfoPageContentHTMLImageCaption : GUIHierarchyInfoPageContentBase
{
    public string text = "";

    public HTMLText htmlBlock;

    //UI

    public GUIHierarchyButton labelPadding;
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
        if (labelPadding.visibility > 0.0f)
        {
            labelPadding.visibility = 0.0001f;
            labelReference.text.color = labelReference.fontData.color;
        }
    }

    /// <summary>
    /// This empty override leaves selected at false. As a result, UpdatePageBoxSelection finds a
    /// mismatch on every frame in which this position is reported as selected.
    /// </summary>
    public override void SetSelection(bool _selected)
    {
    }

    public override GUIHierarchyElement[] GetElements()
    {
        // Unlike the text block, both the button and the label are returned, so both are
        // registered with the content hierarchy.
        GUIHierarchyElement[] elements = new GUIHierarchyGraphic[]
        {
            labelPadding,
            labelReference
        };

        return elements;
    }

    public override void Destroy()
    {
        if (labelReference != null)
        {
            Destroy(labelReference.gameObject);
        }

        if (labelPadding != null)
        {
            Destroy(labelPadding.gameObject);
        }

        base.Destroy();
    }
}
