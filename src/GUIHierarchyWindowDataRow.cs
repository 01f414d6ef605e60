/*
 * Shows one row of a two-column data window. GUIHierarchyWindowDataStruct holds the row's display
 * texts, raw texts and optional colors, and GUIHierarchyWindowDataRow turns it into a left and a
 * right element, each holding a label. InitializeHierarchy creates the elements, fills the labels
 * from the data and sizes each element from its label's preferred size. For that it needs the
 * window set through SetGUIHierarchyWindowData. Initialize registers the children and adds both
 * labels as graphics of the content object, so SetGUIHierarchyWindowDataContent must come first.
 * UpdateLabels later refreshes the texts, hides an empty column, realigns the row and caps each
 * label's width using the window's column widths.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms.Impl;
using System.Linq;
using System.ComponentModel.Design;
using System.Xml.Serialization;

/// <summary>
/// Values for one row: data1 and data2 are shown for left-to-right text, rawData1 and rawData2 for
/// right-to-left text, and color1 or color2 left at Color.clear keeps the label's own font color.
/// </summary>
[Serializable]
public class GUIHierarchyWindowDataStruct
{
    public string data1 = "";
    public string data2 = "";
    public string rawData1 = "";
    public string rawData2 = "";

    public bool visible;

    public bool rtl1 = true;
    public bool rtl2 = true;

    public Color color1 = Color.clear;
    public Color color2 = Color.clear;

    public int dataIndex;

    public GUIHierarchyWindowData guiHierarchyWindowData;

    /// <summary>
    /// True only for a left value without a right one: data1 "Name" with data2 empty gives true,
    /// and data1 empty with data2 "x" gives false.
    /// </summary>
    public virtual bool OneColumn()
    {
        if (!kUtils.StringEmpty(data1) && kUtils.StringEmpty(data2))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Only data2 is checked, so data1 empty with data2 "x" still counts as two columns.
    /// </summary>
    public virtual bool TwoColumns()
    {
        if (!kUtils.StringEmpty(data2))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// True when either display text is non-empty; the raw texts are not checked.
    /// </summary>
    public virtual bool HasData()
    {
        if (!kUtils.StringEmpty(data1) || !kUtils.StringEmpty(data2))
        {
            return true;
        }
        return false;
    }
}
[Serializable]
public class GUIHierarchyWindowDataRow : GUIHierarchyElement
{
    /// <summary>
    /// Source of the label texts and colors read by InitializeHierarchy and UpdateLabels.
    /// </summary>
    public GUIHierarchyWindowDataStruct data = new GUIHierarchyWindowDataStruct();

    public bool updateLabels;

    /// <summary>
    /// Container for the left label; UpdateLabels deactivates it while the left text is empty.
    /// </summary>
    public GUIHierarchyElement itemLeftElement;
    public GUIHierarchyElement itemRightElement;
    public GUIHierarchyElement itemRightElementPadding;
    public GUIHierarchyLabel itemLeftLabel;
    public GUIHierarchyLabel itemRightLabel;

    public GUIHierarchyWindowData guiHierarchyWindowData;
    public GUIHierarchyWindowDataContent guiHierarchyWindowDataContent;

    /// <summary>
    /// Sum of the element's left and right layout padding, set only when InitializeHierarchy
    /// creates the element: 4 + 4 = 8. It is added to the label's preferred width when sizing the
    /// element.
    /// </summary>
    protected float leftLabelPadding;
    protected float rightLabelPadding;

    /// <summary>
    /// Width caps given to the labels in UpdateLabels; a single visible column gets both column
    /// widths.
    /// </summary>
    protected float column1MaxWidth;
    protected float column2MaxWidth;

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
    }
    public virtual void UpdateLabels()
    {
        // Right-to-left text uses the raw strings, and other text uses the display strings. Each
        // label is reset before the new text is set and then updated.
        if (kService.data.IsRightToLeft())
        {
            if (itemLeftLabel != null)
            {
                itemLeftLabel.label.Reset();
                itemLeftLabel.label.SetNewText(data.rawData1);
                itemLeftLabel.Update();
            }
            if (itemRightLabel != null)
            {
                itemRightLabel.label.Reset();
                itemRightLabel.label.SetNewText(data.rawData2);
                itemRightLabel.Update();
            }
        }
        else
        {
            if (itemLeftLabel != null)
            {
                itemLeftLabel.label.Reset();
                itemLeftLabel.label.SetNewText(data.data1);
                itemLeftLabel.Update();
            }
            if (itemRightLabel != null)
            {
                itemRightLabel.label.Reset();
                itemRightLabel.label.SetNewText(data.data2);
                itemRightLabel.Update();
            }
        }


        // Color.clear counts as no color, so the custom font data is applied only when a color was
        // given.
        if (itemLeftLabel != null && data.color1 != Color.clear)
        {
            itemLeftLabel.fontData.color = data.color1;
            itemLeftLabel.UseCustomFontData();
        }
        if (itemRightLabel != null && data.color2 != Color.clear)
        {
            itemRightLabel.fontData.color = data.color2;
            itemRightLabel.UseCustomFontData();
        }


        // An empty left text hides the left element. Only on the change from active to hidden are
        // the right element's preferred sizes set to -1, which a Unity LayoutElement treats as
        // unset, so the right column is no longer held to its earlier size.
        if (itemLeftLabel.label.GetText() == "")
        {
            if (itemLeftElement.gameObject.activeSelf)
            {
                itemLeftElement.gameObject.SetActive(false);
                itemRightElement.layoutElementSettings.preferredWidth = -1;
                itemRightElement.layoutElementSettings.preferredHeight = -1;
                itemRightElement.SetLayoutElement(itemRightElement.layoutElementSettings);
            }
        }
        else
        {
            if (!itemLeftElement.gameObject.activeSelf)
            {
                itemLeftElement.gameObject.SetActive(true);
            }
        }
        // Without right text the left content aligns upper left, and the right element is hidden
        // with the left sizes cleared, as above. With right text the left content aligns upper
        // right so it sits against the right column.
        if (itemRightLabel.label.GetText() == "")
        {
            itemLeftElement.layoutGroupSettings.childAlignment = TextAnchor.UpperLeft;
            itemLeftElement.SetHorizontalLayoutGroup(itemLeftElement.layoutGroupSettings);
            itemLeftLabel.fontData.alignment = TextAnchor.UpperLeft;
            if (itemRightElement.gameObject.activeSelf)
            {
                itemRightElement.gameObject.SetActive(false);
                itemLeftElement.layoutElementSettings.preferredWidth = -1;
                itemLeftElement.layoutElementSettings.preferredHeight = -1;
                itemLeftElement.SetLayoutElement(itemLeftElement.layoutElementSettings);
            }
        }
        else
        {
            itemLeftElement.layoutGroupSettings.childAlignment = TextAnchor.UpperRight;
            itemLeftElement.SetHorizontalLayoutGroup(itemLeftElement.layoutGroupSettings);
            itemLeftLabel.fontData.alignment = TextAnchor.UpperRight;
            if (!itemRightElement.gameObject.activeSelf)
            {
                itemRightElement.gameObject.SetActive(true);
            }
        }
        // Both columns visible centres the pair. A single column aligns to the start of the
        // reading direction: upper right for right-to-left text, otherwise upper left.
        if (itemLeftElement.gameObject.activeSelf && itemRightElement.gameObject.activeSelf)
        {
            layoutGroupSettings.childAlignment = TextAnchor.UpperCenter;
            SetHorizontalLayoutGroup(layoutGroupSettings);
        }
        else
        {
            if(k.data.IsRightToLeft())
            {
                layoutGroupSettings.childAlignment = TextAnchor.UpperRight;
            }
            else
            {
                layoutGroupSettings.childAlignment = TextAnchor.UpperLeft;
            }
            SetHorizontalLayoutGroup(layoutGroupSettings);
        }
        // Both visible: each label is capped by its own column width. One visible: that label gets
        // column 1 plus column 2, but never less than the minimum header width. For example 120 +
        // 200 = 320 with a minimum of 400 gives 400. If neither is visible, no cap changes.
        if (itemLeftElement.gameObject.activeSelf && itemRightElement.gameObject.activeSelf)
        {
            column1MaxWidth = guiHierarchyWindowData.GetColumn1Width() + 0;
            column2MaxWidth = guiHierarchyWindowData.GetColumn2Width() + 0;
            itemLeftLabel.SetMaxWidth(column1MaxWidth);
            itemRightLabel.SetMaxWidth(column2MaxWidth);
        }
        else if (!itemLeftElement.gameObject.activeSelf && itemRightElement.gameObject.activeSelf)
        {
            column2MaxWidth = guiHierarchyWindowData.GetColumn1Width() + guiHierarchyWindowData.GetColumn2Width() + 0;
            itemRightLabel.SetMaxWidth(Mathf.Max(guiHierarchyWindowData.GetMinimumHeaderWidth(), column2MaxWidth));
        }
        else if (itemLeftElement.gameObject.activeSelf && !itemRightElement.gameObject.activeSelf)
        {
            column1MaxWidth = guiHierarchyWindowData.GetColumn1Width() + guiHierarchyWindowData.GetColumn2Width() + 0;
            itemLeftLabel.SetMaxWidth(Mathf.Max(guiHierarchyWindowData.GetMinimumHeaderWidth(), column1MaxWidth));
        }
    }
    public override bool InitializationRequirementsMet()
    {
        // Requirements count as met only while the row is not yet initialized.
        return !initialized;
    }
    public override bool ReadyToInitialize()
    {
        return InitializationAllowed() && InitializationRequirementsMet();
    }
    public override void Initialize()
    {
        base.Initialize();
        
        AddHierarchyElement(itemLeftElement);
        AddHierarchyElement(itemRightElement);
        AddHierarchyElement(itemRightElementPadding);
        AddHierarchyElement(itemLeftLabel);
        AddHierarchyElement(itemRightLabel);

        // The labels are registered as graphics on the content object, not on the row, so
        // guiHierarchyWindowDataContent must already be set.
        guiHierarchyWindowDataContent.AddHierarchyGraphic(itemLeftLabel);
        guiHierarchyWindowDataContent.AddHierarchyGraphic(itemRightLabel);
    }
    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();

        // Row layout: content centred at the top, 2 units of top and bottom padding, and children
        // not stretched to fill the width.
        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        layoutGroupSettings.childAlignment = TextAnchor.UpperCenter;
        layoutGroupSettings.childAlignmentMirror = true;
        layoutGroupSettings.padding = new RectOffset(0, 0, 2, 2);
        layoutGroupSettings.paddingMirror = true;
        layoutGroupSettings.childForceExpandWidth = false;
        SetHorizontalLayoutGroup(layoutGroupSettings);

        // Created only when missing, so leftLabelPadding is computed only here; an element
        // assigned beforehand leaves it at 0.
        if (itemLeftElement == null)
        {
            itemLeftElement = manager.CreateGUIHierarchyElement("itemLeftElement", rectTransform);
            itemLeftElement.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            itemLeftElement.layoutGroupSettings.padding = new RectOffset(4, 4, 0, 0);
            itemLeftElement.layoutGroupSettings.paddingMirror = true;
            itemLeftElement.layoutGroupSettings.childAlignment = TextAnchor.UpperRight;
            itemLeftElement.layoutGroupSettings.childAlignmentMirror = true;
            itemLeftElement.SetHorizontalLayoutGroup(itemLeftElement.layoutGroupSettings);

            leftLabelPadding = itemLeftElement.layoutGroupSettings.padding.left + itemLeftElement.layoutGroupSettings.padding.right;
        }
        if (itemLeftLabel == null)
        {
            itemLeftLabel = manager.CreateGUIHierarchyLabel("itemLeftLabel", itemLeftElement.rectTransform, "label");
            itemLeftLabel.fontData.SetAlignment(TextAnchor.UpperRight);
            itemLeftLabel.SetOriginalFontData();
            itemLeftLabel.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
        }
        // Starting text comes from data1 and rawData1, and the cap from the window's column1
        // maxWidth. The element's minimum and preferred sizes follow the label, so a label 100
        // wide gives an element 108 wide, and the height matches the text's preferred height.
        if (itemLeftLabel != null && itemLeftLabel.label != null)
        {
            itemLeftLabel.label.SetText(data.data1);
            itemLeftLabel.label.SetRawText(data.rawData1);
            itemLeftLabel.SetMaxWidth(guiHierarchyWindowData.GetWindowData().texts.column1.maxWidth);

            itemLeftElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            itemLeftElement.layoutElementSettings.minWidth = itemLeftLabel.labelLayoutElement.preferredWidth + leftLabelPadding;
            itemLeftElement.layoutElementSettings.minHeight = itemLeftLabel.text.preferredHeight;
            itemLeftElement.layoutElementSettings.preferredWidth = itemLeftLabel.labelLayoutElement.preferredWidth + leftLabelPadding;
            itemLeftElement.layoutElementSettings.preferredHeight = itemLeftLabel.text.preferredHeight;
            itemLeftElement.SetLayoutElement(itemLeftElement.layoutElementSettings);
        }


        if (itemRightElement == null)
        {
            itemRightElement = manager.CreateGUIHierarchyElement("itemRightElement", rectTransform);
            itemRightElement.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            itemRightElement.layoutGroupSettings.padding = new RectOffset(4, 4, 0, 0);
            itemRightElement.layoutGroupSettings.paddingMirror = true;
            itemRightElement.layoutGroupSettings.childAlignment = TextAnchor.UpperLeft;
            itemRightElement.layoutGroupSettings.childAlignmentMirror = true;
            itemRightElement.SetHorizontalLayoutGroup(itemRightElement.layoutGroupSettings);

            // Same as the left side: 4 + 4 = 8, computed only when the element is created here.
            rightLabelPadding = itemRightElement.layoutGroupSettings.padding.left + itemRightElement.layoutGroupSettings.padding.right;
        }
        if (itemRightLabel == null)
        {
            itemRightLabel = manager.CreateGUIHierarchyLabel("itemRightLabel", itemRightElement.rectTransform, "label");
            itemRightLabel.fontData.SetAlignment(TextAnchor.UpperLeft);
            itemRightLabel.SetOriginalFontData();
            itemRightLabel.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
        }
        // Same sizing as the left column, using data2, rawData2 and the column2 maxWidth.
        if (itemRightLabel != null && itemRightLabel.label != null)
        {
            itemRightLabel.label.SetText(data.data2);
            itemRightLabel.label.SetRawText(data.rawData2);
            itemRightLabel.SetMaxWidth(guiHierarchyWindowData.GetWindowData().texts.column2.maxWidth);

            itemRightElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            itemRightElement.layoutElementSettings.minWidth = itemRightLabel.labelLayoutElement.preferredWidth + rightLabelPadding;
            itemRightElement.layoutElementSettings.minHeight = itemRightLabel.text.preferredHeight;
            itemRightElement.layoutElementSettings.preferredWidth = itemRightLabel.labelLayoutElement.preferredWidth + rightLabelPadding;
            itemRightElement.layoutElementSettings.preferredHeight = itemRightLabel.text.preferredHeight;
            itemRightElement.SetLayoutElement(itemRightElement.layoutElementSettings);
        }

        // Display order is left element, then right element.
        GUIHierarchyElementRectTransformOrder order = new GUIHierarchyElementRectTransformOrder();
        order.elements = order.elements.Concat(new GUIHierarchyElement[] { itemLeftElement }).ToArray();
        order.elements = order.elements.Concat(new GUIHierarchyElement[] { itemRightElement }).ToArray();
        AddRectTransformOrder(order);
    }
    public override void SetManager(GUIHierarchyManager _manager)
    {
        // Stores the manager first, then runs the parameterless SetManager, which defers to the
        // base class.
        manager = _manager;
        SetManager();
    }
    public override void SetManager()
    {
        base.SetManager();
    }
    public virtual void SetGUIHierarchyWindowData(GUIHierarchyWindowData _guiHierarchyWindowData)
    {
        guiHierarchyWindowData = _guiHierarchyWindowData;
    }
    public virtual void SetGUIHierarchyWindowDataContent(GUIHierarchyWindowDataContent _guiHierarchyWindowDataContent)
    {
        guiHierarchyWindowDataContent = _guiHierarchyWindowDataContent;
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
