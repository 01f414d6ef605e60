/*
 * A horizontal row inside a data item that holds one data item per entry of row.items. The items
 * are created through the owning layout window's CreateDataItem and initialized straight away.
 * UpdateRow replaces the row data and pushes each item struct into the matching data item. The
 * row's minimum width is the sum of its items' widths, and the window content link is passed down
 * to every item.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class GUIHierarchyWindowLayoutDataRow : GUIHierarchyElement
{
    public GUIHierarchyWindowLayoutDataItem[] dataItems = new GUIHierarchyWindowLayoutDataItem[] { };
    public WindowLayoutDataRowStruct row;
    /// <summary>
    /// When set, the next Update pushes row.items into the items and clears the flag.
    /// </summary>
    public bool updateDataItems;

    public GUIHierarchyWindowLayout guiHierarchyWindowLayout;
    protected GUIHierarchyWindowContent hierarchWindowContent;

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
        if(updateDataItems)
        {
            UpdateDataItems();
            updateDataItems = false;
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
        for (i = 0; i < dataItems.Length; i++)
        {
            AddHierarchyElement(dataItems[i]);
            dataItems[i].SetWindowContent(hierarchWindowContent);
        }
    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();
        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // A single item is stretched to the row's width; several items keep their own widths,
        // packed from the left.
        if(row.items.Length == 1)
        {
            layoutGroupSettings.childForceExpandWidth = true;
        }
        else
        {
            layoutGroupSettings.childForceExpandWidth = false;
        }
        layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        layoutGroupSettings.childAlignmentMirror = true;
        SetHorizontalLayoutGroup(layoutGroupSettings);
        CreateDataItems();
    }

    public virtual void UpdateRow(WindowLayoutDataRowStruct _row)
    {
        row = _row;
        UpdateDataItems();
    }

    /// <summary>
    /// Needs row.items to be at least as long as dataItems; extra entries in row.items get no item
    /// here.
    /// </summary>
    public virtual void UpdateDataItems()
    {
        int i = 0;
        for(i = 0; i < dataItems.Length; i++)
        {
            dataItems[i].UpdateDataItem(row.items[i]);
        }
    }

    /// <summary>
    /// Sum of the items' widths, each already including its own padding: items of 50 and 70 give
    /// 120.
    /// </summary>
    public virtual float GetMinimumContentWidth()
    {
        int i = 0;
        float _width = 0;
        for (i = 0; i < dataItems.Length; i++)
        {
            _width += dataItems[i].GetMinimumContentWidth();
        }
        return _width;
    }

    public virtual void CreateDataItems()
    {
        int i = 0;
        // Unity object truth test: with no layout window linked, no items are built.
        if (guiHierarchyWindowLayout)
        {
            for (i = 0; i < row.items.Length; i++)
            {
                // Items are made through the layout window, so each gets its manager and a back
                // link to it. They are named dataItem_0 onward under this row, and all are created
                // before any is initialized.
                dataItems = dataItems.Concat(new GUIHierarchyWindowLayoutDataItem[] { guiHierarchyWindowLayout.CreateDataItem("dataItem_" + i, this.rectTransform, row.items[i]) }).ToArray();
            }
            for (i = 0; i < dataItems.Length; i++)
            {
                dataItems[i].Initialize();
            }
        }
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

    public virtual void SetGUIHierarchyWindowLayout(GUIHierarchyWindowLayout _guiHierarchyWindowLayout)
    {
        guiHierarchyWindowLayout = _guiHierarchyWindowLayout;
    }

    public virtual void SetWindowContent(GUIHierarchyWindowContent _hierarchWindowContent)
    {
        int i = 0;
        hierarchWindowContent = _hierarchWindowContent;
        for(i = 0; i < dataItems.Length; i++)
        {
            dataItems[i].SetWindowContent(_hierarchWindowContent);
        }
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
