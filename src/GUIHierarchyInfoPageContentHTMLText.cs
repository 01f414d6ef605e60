/*
 * Component for a paragraph block whose label sits inside a clickable button. SetSelection shows
 * selection by turning the label white or restoring its colour. Update makes the button follow the
 * label's visibility while selected and holds it at 0.0001f otherwise. The content's OnButtonClick
 * matches button clicks back to this block.
 */
using UnityEngine;


[System.Serializable]
public class GUIHierarchyInfoPageContentHTMLText : GUIHierarchyInfoPageContentBase
{
    public string text = "";

    public HTMLTextType type;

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
        if (labelPadding != null && labelReference != null)
        {
            if (selected == true)
            {
                labelPadding.visibility = labelReference.visibility;
            }
            else
            {
                labelPadding.visibility = 0.0001f;
            }
        }
    }

    public override GUIHierarchyElement[] GetElements()
    {
        // Only the label is returned, so the button is not registered with the content's hierarchy
        // graphics.
        GUIHierarchyElement[] elements = new GUIHierarchyLabel[]
        {
            labelReference
        };

        return elements;
    }

    public override void SetSelection(bool _selected)
    {
        base.SetSelection(_selected);

        if (labelPadding != null && labelReference != null)
        {
            if (_selected == true)
            {
                // Colour changes apply only when both UI references exist, but the selected flag
                // is always updated by the base call.
                labelReference.SetNewColor(Color.white);
            }
            else
            {
                labelReference.ResetColor();
            }
        }
    }

    public override void Destroy()
    {
        base.Destroy();

        if (labelPadding != null)
        {
            // The button and label live under the content's transform, not under this block's
            // GameObject, so they are destroyed separately here.
            Destroy(labelPadding.gameObject);
        }

        if (labelReference != null)
        {
            Destroy(labelReference.gameObject);
        }

        base.Destroy();
    }
}
