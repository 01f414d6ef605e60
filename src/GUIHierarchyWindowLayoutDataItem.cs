/*
 * Shows one entry of a layout window from a WindowLayoutDataItemStruct: an image, a label, or
 * nothing of its own, followed by nested rows built from data.rows. InitializeHierarchy sets a
 * vertical layout, creates the image or label according to data.type, and then CreateRows makes
 * one GUIHierarchyWindowLayoutDataRow per row. Each row builds further data items through the
 * owning layout window. UpdateDataItem swaps in new data and refreshes the elements in place. The
 * window content link is passed down to the rows so that graphics are registered with that
 * content. Minimum width is the widest row, or the image's width when there are no rows, plus
 * padding.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class GUIHierarchyWindowLayoutDataItem : GUIHierarchyElement
{
    public GUIHierarchyWindowLayoutDataRow[] rowItems = new GUIHierarchyWindowLayoutDataRow[] { };
    public WindowLayoutDataItemStruct data;
    public GUIHierarchyLabel label;
    public GUIHierarchyImage image;
    public GUIHierarchyWindowLayout guiHierarchyWindowLayout;
    /// <summary>
    /// Content that owns this item; passed on to the rows and used to register the label and image
    /// graphics.
    /// </summary>
    protected GUIHierarchyWindowContent hierarchWindowContent;
    
    /// <summary>
    /// Scale last applied by UpdateImageScale; Update compares it with data.imageData.scale and
    /// rescales when the data changes.
    /// </summary>
    protected float imageScale;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
        // The nested checks let items without image data skip the scale test.
        if (data != null)
        {
            if (data.imageData != null)
            {
                if (data.imageData.image != null)
                {
                    if(imageScale != data.imageData.scale)
                    {
                        UpdateImageScale();
                    }
                }
            }
        }
    }

    public override bool InitializationRequirementsMet()
    {
        return !initialized;
    }

    public override bool ReadyToInitialize()
    {
        return InitializationAllowed() && InitializationRequirementsMet();
    }

    public override void Initialize()
    {
        int i = 0;
        base.Initialize();
        for(i = 0; i < rowItems.Length; i++)
        {
            AddHierarchyElement(rowItems[i]);
            rowItems[i].SetWindowContent(hierarchWindowContent);
        }
        if (label != null)
        {
            AddHierarchyElement(label);
        }
        if (image != null)
        {
            AddHierarchyElement(image);
        }
    }

    /// <summary>
    /// Sizes the image element from the texture size times the scale, floored: a 301 by 200 texture
    /// at scale 0.5 gives 150 by 100. Min equals preferred, so the size is fixed.
    /// </summary>
    public virtual void UpdateImageScale()
    {
        if (data.imageData.image != null)
        {
            if (image != null)
            {
                image.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
                image.layoutElementSettings.preferredWidth = Mathf.Floor((float)(data.imageData.image.width) * data.imageData.scale);
                image.layoutElementSettings.preferredHeight = Mathf.Floor((float)(data.imageData.image.height) * data.imageData.scale);
                image.layoutElementSettings.minWidth = Mathf.Floor(image.layoutElementSettings.preferredWidth);
                image.layoutElementSettings.minHeight = Mathf.Floor(image.layoutElementSettings.preferredHeight);
                image.SetLayoutElement(image.layoutElementSettings);
            }
            // Recorded even when no image element exists, so Update does not retry every frame.
            imageScale = data.imageData.scale;
        }
    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();
        // Default padding is 2 on each side; the type cases below change only top and bottom.
        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        layoutGroupSettings.padding = new RectOffset(2, 2, 2, 2);
        layoutGroupSettings.paddingMirror = true;
        layoutGroupSettings.childAlignment = data.guiStyleAlignment;

        switch (data.type)
        {
            case WindowLayoutDataType.Image:
                {
                    layoutGroupSettings.padding.top = 4;
                    layoutGroupSettings.padding.bottom = 4;
                    image = manager.CreateGUIHierarchyImage("image", rectTransform);
                    if (hierarchWindowContent != null)
                    {
                        hierarchWindowContent.AddHierarchyGraphic(image);
                    }
                    if (data.imageData.image != null)
                    {
                        UpdateImageScale();
                        // An exact type check: a RenderTexture is shown as a raw image with the
                        // manager's image material, and any other texture is cast to Texture2D, so
                        // it must be one.
                        if (data.imageData.image.GetType() != typeof(RenderTexture))
                        {
                            manager.SetupImage(image, (Texture2D)data.imageData.image);
                        }
                        else
                        {
                            image.SetRawImage(data.imageData.image);
                            image.rawImage.material = manager.imageMaterial;
                        }
                        image.DoUpdateSprite();
                    }
                    break;
                }
            case WindowLayoutDataType.Label:
                {
                    layoutGroupSettings.padding.top = 2;
                    layoutGroupSettings.padding.bottom = 2;
                    // The element name includes the label's text.
                    label = manager.CreateGUIHierarchyLabel("label_" + data.labelData.label.GetText(), rectTransform, "label");
                    if(hierarchWindowContent != null)
                    {
                        hierarchWindowContent.AddHierarchyGraphic(label);
                    }
                    // Max width is the larger of the window's minimum content width and the window
                    // width less this item's 2 plus 2 padding; a 300 wide window with a minimum of
                    // 120 gives 296. This needs guiHierarchyWindowLayout to be set.
                    label.SetMaxWidth(Mathf.Max(guiHierarchyWindowLayout.GetMinimumContentWidth(), guiHierarchyWindowLayout.width - (layoutGroupSettings.padding.left + layoutGroupSettings.padding.right)));
                    label.label = data.labelData.label;
                    label.UpdateText();
                    break;
                }
            // Content and Row types add no element of their own; they show only their rows.
            case WindowLayoutDataType.Content:
                {
                    break;
                }
            case WindowLayoutDataType.Row:
                {
                    break;
                }
            default:
                break;
        }
        // Vertical, so the image or label created above sits before the rows created next.
        SetVerticalLayoutGroup(layoutGroupSettings);
        CreateRows();
    }

    /// <summary>
    /// Needs data.rows to be non-null; one row element is appended per entry.
    /// </summary>
    public virtual void CreateRows()
    {
        int i = 0;

        for (i = 0; i < data.rows.Length; i++)
        {
            rowItems = rowItems.Concat(new GUIHierarchyWindowLayoutDataRow[] { CreateRow(data.rows[i]) }).ToArray();
        }
    }

    public virtual GUIHierarchyWindowLayoutDataRow CreateRow(WindowLayoutDataRowStruct row)
    {
        // rowItems grows only after this returns, so CreateRows names the rows row_0, row_1 and so
        // on.
        GUIHierarchyWindowLayoutDataRow rowItem = manager.CreateUIElement("row_"+rowItems.Length, rectTransform).gameObject.AddComponent<GUIHierarchyWindowLayoutDataRow>();
        rowItem.SetManager(manager);
        rowItem.row = row;
        rowItem.SetGUIHierarchyWindowLayout(guiHierarchyWindowLayout);
        AddHierarchyElement(rowItem);
        return rowItem;
    }

    /// <summary>
    /// Replaces the data and refreshes the existing image or label in place. The element for
    /// data.type must already exist from InitializeHierarchy, since neither is created here.
    /// </summary>
    public virtual void UpdateDataItem(WindowLayoutDataItemStruct _data)
    {
        data = _data;
        switch (data.type)
        {
            case WindowLayoutDataType.Image:
                {
                    if (data.imageData.image != null)
                    {
                        if (data.imageData.image.GetType() != typeof(RenderTexture))
                        {
                            manager.SetupImage(image, (Texture2D)data.imageData.image);
                        }
                        else
                        {
                            image.SetRawImage(data.imageData.image);
                        }
                        image.DoUpdateSprite();
                    }
                    break;
                }
            case WindowLayoutDataType.Label:
                {
                    label.label = data.labelData.label;
                    break;
                }
            case WindowLayoutDataType.Content:
                {
                    break;
                }
            case WindowLayoutDataType.Row:
                {
                    break;
                }
            default:
                break;
        }
        UpdateRows();
    }

    /// <summary>
    /// Needs data.rows to be at least as long as rowItems, since the first loop indexes it for
    /// every existing row.
    /// </summary>
    public virtual void UpdateRows()
    {
        int i = 0;

        for (i = 0; i < rowItems.Length; i++)
        {
            rowItems[i].UpdateRow(data.rows[i]);
        }
        // Rows added to the data since the rows were built get their own row items.
        for (; i < data.rows.Length; i++)
        {
            GUIHierarchyWindowLayoutDataRow rowItem = CreateRow(data.rows[i]);
            // New rows are made after the content link was set, so they get it directly.
            rowItem.SetWindowContent(hierarchWindowContent);
            rowItems = rowItems.Concat(new GUIHierarchyWindowLayoutDataRow[] { rowItem }).ToArray();
        }
    }

    /// <summary>
    /// Rows take precedence: the widest row counts, and the image's min width is used only when
    /// there are no rows. Rows of 80 and 120 give 120, plus this item's padding of 2 and 2, for
    /// 124.
    /// </summary>
    public virtual float GetMinimumContentWidth()
    {
        int i = 0;
        float _width = 0;
        if (rowItems.Length != 0)
        {
            for (i = 0; i < rowItems.Length; i++)
            {
                float rowWidth = rowItems[i].GetMinimumContentWidth();
                if (rowWidth > _width)
                {
                    _width = rowWidth;
                }
            }
        }
        else if (image != null)
        {
            if (image.layoutElement != null)
            {
                _width = image.layoutElement.minWidth;
            }
        }

        if(layoutGroupSettings!= null)
        {
            _width += layoutGroupSettings.padding.left + layoutGroupSettings.padding.right;
        }
        return _width;
    }

    public override void SetManager(GUIHierarchyManager _manager)
    {
        manager = _manager;
        SetManager();
    }

    public override void SetManager()
    {
        base.SetManager();
    }

    /// <summary>
    /// Passes the content down to every row and registers the label and image with it once. The
    /// inclusion check stops a graphic already added in InitializeHierarchy from being added again.
    /// </summary>
    public virtual void SetWindowContent(GUIHierarchyWindowContent _hierarchWindowContent)
    {
        int i = 0;
        hierarchWindowContent = _hierarchWindowContent;
        for(i = 0; i < rowItems.Length; i++)
        {
            rowItems[i].SetWindowContent(hierarchWindowContent);
        }
        if(hierarchWindowContent != null)
        {
            if (!hierarchWindowContent.HierarchyGraphicIncluded(label))
            {
                hierarchWindowContent.AddHierarchyGraphic(label);
            }
            if (!hierarchWindowContent.HierarchyGraphicIncluded(image))
            {
                hierarchWindowContent.AddHierarchyGraphic(image);
            }
        }
    }

    public virtual void SetGUIHierarchyWindowLayout(GUIHierarchyWindowLayout _guiHierarchyWindowLayout)
    {
        guiHierarchyWindowLayout = _guiHierarchyWindowLayout;
    }

    public override void SetupAutoLayout()
    {
        base.SetupAutoLayout();
    }

    public override void UpdateAutoLayout()
    {
        base.UpdateAutoLayout();
    }

    public override void LateUpdateAutoLayout()
    {
        base.LateUpdateAutoLayout();
    }

    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        base.ForceUpdateAutoLayout(changeType);
    }

    public override void UpdateLayoutOrientation()
    {
        base.UpdateLayoutOrientation();
    }

}
