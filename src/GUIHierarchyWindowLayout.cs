/*
 * Turns an array of WindowLayoutDataItemStruct into one data item element per entry, each wrapped
 * in its own window content, with contentIndex choosing which content is active. Data arrives
 * through SetLayoutData. CreateDataItems first builds every item and then wraps each one with
 * CreateDataContent. Later data is pushed into the existing items by UpdateDataItems, which runs
 * during DoContentChange or on the next Update after updateDataItems is set. The window's minimum
 * width comes from the active item plus the body padding.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class GUIHierarchyWindowLayout : GUIHierarchyWindow
{
    /// <summary>
    /// Filled by the first SetLayoutData call; one data item and one content are built per entry.
    /// </summary>
    public WindowLayoutDataItemStruct[] data = new WindowLayoutDataItemStruct[] {};
    public GUIHierarchyWindowContent[] dataContents = new GUIHierarchyWindowContent[] {};
    /// <summary>
    /// Kept in step with dataContents: CreateDataContent wraps dataItems[i] into dataContents[i].
    /// </summary>
    public GUIHierarchyWindowLayoutDataItem[] dataItems = new GUIHierarchyWindowLayoutDataItem[] {};

    /// <summary>
    /// When set, the next Update pushes data into the items and clears the flag.
    /// </summary>
    public bool updateDataItems;
    /// <summary>
    /// Index into both dataContents and dataItems; picks the active content and the item whose
    /// width GetMinimumContentWidth measures.
    /// </summary>
    public int contentIndex = 0;

    public override void Awake()
    {
        base.Awake();
        // Cleared here so that the first SetLayoutData call, which stores data only while the
        // array is empty, can fill it.
        data = new WindowLayoutDataItemStruct[0];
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
        for(i = 0; i < dataContents.Length; i++)
        {
            AddHierarchyElement(dataContents[i]);
        }
    }

    public override void InitializeCustomWindow()
    {
        base.InitializeCustomWindow();
    }

    public override void InitializeHierarchy()
    {
        widthReference = GUIHierarchyWindowSizeReference.Content;
        base.InitializeHierarchy();
        // Builds items from whatever data is present; if there is none yet, SetLayoutData builds
        // them later once the window is initialized.
        CreateDataItems();
        // An out-of-range index leaves no content activated.
        if (contentIndex < dataContents.Length)
        {
            dataContents[contentIndex].SetContentActive();
        }
    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    public override float GetMinimumContentWidth()
    {
        float _width = 0;
        if(contentIndex >= 0 && contentIndex < dataItems.Length)
        {
            if(dataItems[contentIndex] != null)
            {
                _width = dataItems[contentIndex].GetMinimumContentWidth();
            }
        }
        // Example: an active item width of 100, body padding of 10 and 10, and fix padding of 5
        // and 5 give 130; with no valid item, only the 30 of padding is returned.
        _width += bodyLayoutGroupSettings.padding.left + bodyLayoutGroupSettings.padding.right;
        _width += bodyLayoutGroupSettings.fixPadding.left + bodyLayoutGroupSettings.fixPadding.right;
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

    public override void SetupContentWrapperPadding()
    {
        // The content wrapper gets no padding on any side.
        contentWrapperPadding = new RectOffset(0, 0, 0, 0);
    }

    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        base.ForceUpdateAutoLayout(changeType);
    }

    public override void UpdateLayoutOrientation()
    {
        base.UpdateLayoutOrientation();
    }

    public override void StartContentChange()
    {
        base.StartContentChange();
    }

    public override void DoContentChange()
    {
        base.DoContentChange();
        UpdateDataItems();
    }

    public override void EndContentChange()
    {
        base.EndContentChange();
    }

    /// <summary>
    /// While data is empty, the array is stored; otherwise it is not stored and a content change is
    /// started instead. Items are built here only when the window is already initialized and none
    /// exist yet; otherwise InitializeHierarchy builds them.
    /// </summary>
    public virtual void SetLayoutData(WindowLayoutDataItemStruct[] _data)
    {
        if(data.Length == 0)
        {
            data = _data;
        }
        else
        {
            StartContentChange();
        }

        if(initialized)
        {
            if (dataItems.Length == 0)
            {
                CreateDataItems();
            }
        }
    }

    public virtual void CreateDataItems()
    {
        int i = 0;

        for (i = 0; i < data.Length; i++)
        {
            // Each item is first created under contentWrapper; CreateDataContent then moves it
            // into its own content.
            dataItems = dataItems.Concat(new GUIHierarchyWindowLayoutDataItem[] { CreateDataItem("dataItem_"+i, contentWrapper.rectTransform, data[i] ) }).ToArray();
        }

        for (i = 0; i < dataItems.Length; i++)
        {
            dataContents = dataContents.Concat(new GUIHierarchyWindowContent[] { CreateDataContent(dataItems[i]) }).ToArray();
        }
    }

    /// <summary>
    /// Creates the content beside the item, under the same parent, and titles it from the item's
    /// label data. It then reparents the item into the content and links the two, so the item and
    /// its rows can register their graphics, before the content is registered and initialized.
    /// </summary>
    public virtual GUIHierarchyWindowContent CreateDataContent(GUIHierarchyWindowLayoutDataItem dataItem)
    {
        GUIHierarchyWindowContent _dataContent = manager.CreateUIElement("content_"+dataItem.name, dataItem.rectTransform.parent).gameObject.AddComponent<GUIHierarchyWindowContent>();
        _dataContent.title = dataItem.data.titleData.label;
        _dataContent.SetManager(manager);
        dataItem.SetParent(_dataContent.rectTransform);
        dataItem.SetWindowContent(_dataContent);
        RegisterContent(_dataContent);
        _dataContent.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        _dataContent.SetHorizontalLayoutGroup(_dataContent.layoutGroupSettings);
        _dataContent.Initialize();
        _dataContent.AddHierarchyElement(dataItem);
        return _dataContent;
    }

    public virtual GUIHierarchyWindowLayoutDataItem CreateDataItem(string name, Transform parent, WindowLayoutDataItemStruct data)
    {
        GUIHierarchyWindowLayoutDataItem dataItem = manager.CreateUIElement(name, parent).gameObject.AddComponent<GUIHierarchyWindowLayoutDataItem>();
        dataItem.SetManager(manager);
        dataItem.data = data;
        dataItem.SetGUIHierarchyWindowLayout(this);
        return dataItem;
    }

    public virtual void UpdateDataItems()
    {
        int i = 0;
        // Stops at the shorter array: data entries with no item are skipped, and extra items keep
        // their old data.
        for (i = 0; i < dataItems.Length && i < data.Length; i++)
        {
            dataItems[i].UpdateDataItem(data[i]);
        }
    }

    /// <summary>
    /// Stores the index even when it is out of range; only a valid index activates a content.
    /// </summary>
    public virtual void SetContentIndex(int _contentIndex)
    {
        contentIndex = _contentIndex;
        if(contentIndex < dataContents.Length)
        {
            dataContents[contentIndex].SetContentActive();
        }
    }
}
