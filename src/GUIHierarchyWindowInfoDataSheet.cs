/*
 * Manages a vertical list of data items, one per entry in a WindowInfoContentData. It keeps the
 * list in step with new data and reorders the items as the data asks. New data comes in through
 * UpdateDataSheet and is applied in the next Update, which grows the item array as needed. It
 * shows the first N items and hides any extras, pushes each entry into its item and then applies
 * the ordering. The window content is passed down to every item, and new items are registered with
 * it as they are created.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class GUIHierarchyWindowInfoDataSheet : GUIHierarchyElement
{
  /// <summary>
  /// This array only grows: surplus items are deactivated, not removed, and are reused when later
  /// data has more entries.
  /// </summary>
  public GUIHierarchyWindowInfoDataItem[] dataItems;
  public WindowInfoContentData data;
  public GUIHierarchyWindowInfo guiHierarchyWindowInfo;
  protected GUIHierarchyWindowContent hierarchyWindowContent;
  /// <summary>
  /// Deferred flags processed in Update, each at most once per frame and then cleared; the data
  /// sheet update runs before the ordering.
  /// </summary>
  public bool doUpdateDataSheet;
  public bool setDataItemOrder;

  /// <summary>
  /// Starts as an empty array so the first Concat in CreateDataItems or DoUpdateDataSheet has
  /// something to append to.
  /// </summary>
  public GUIHierarchyWindowInfoDataSheet() => this.dataItems = new GUIHierarchyWindowInfoDataItem[0];

  public override void Awake() => base.Awake();

  public override void Start() => base.Start();

  public override void Update()
  {
    base.Update();
    if (this.doUpdateDataSheet)
    {
      this.DoUpdateDataSheet();
      this.doUpdateDataSheet = false;
    }
    if (!this.setDataItemOrder)
      return;
    this.SetDataItemOrder();
    this.setDataItemOrder = false;
  }

  public override bool InitializationRequirementsMet() => !this.initialized;

  public override bool ReadyToInitialize()
  {
    return this.InitializationAllowed() && this.InitializationRequirementsMet();
  }

  public override void Initialize() => base.Initialize();

  public override void InitializeHierarchy()
  {
    base.InitializeHierarchy();
    this.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    this.layoutGroupSettings.childForceExpandWidth = true;
    // Negative spacing overlaps each item with the previous one by one unit.
    this.layoutGroupSettings.spacing = -1f;
    this.SetVerticalLayoutGroup(this.layoutGroupSettings);
    this.CreateDataItems();
  }

  /// <summary>
  /// Only stores the data; the rebuild happens in the next Update through doUpdateDataSheet.
  /// </summary>
  public virtual void UpdateDataSheet(WindowInfoContentData _data)
  {
    this.data = _data;
    this.doUpdateDataSheet = true;
  }

  public virtual void DoUpdateDataSheet()
  {
    // Items are appended one at a time for entries beyond the current array, e.g. 2 existing items
    // and 5 entries create items 2, 3 and 4.
    for (int index = 0; index < this.data.items.Length; ++index)
    {
      if (index >= this.dataItems.Length)
        this.dataItems = ((IEnumerable<GUIHierarchyWindowInfoDataItem>) this.dataItems).Concat<GUIHierarchyWindowInfoDataItem>((IEnumerable<GUIHierarchyWindowInfoDataItem>) new GUIHierarchyWindowInfoDataItem[1]
        {
          this.CreateDataItem(this.data.items[index])
        }).ToArray<GUIHierarchyWindowInfoDataItem>();
    }
    // With 5 items and 3 entries, items 0–2 are activated and items 3–4 deactivated.
    for (int index = 0; index < this.dataItems.Length; ++index)
    {
      if (index < this.data.items.Length)
      {
        if (!((Component) this.dataItems[index]).gameObject.activeSelf)
          ((Component) this.dataItems[index]).gameObject.SetActive(true);
      }
      else if (((Component) this.dataItems[index]).gameObject.activeSelf)
        ((Component) this.dataItems[index]).gameObject.SetActive(false);
    }
    // Only active items receive data; the bound stops at whichever is shorter.
    for (int index = 0; index < this.dataItems.Length && index < this.data.items.Length; ++index)
      this.dataItems[index].UpdateDataItem(this.data.items[index]);
    this.SetDataItemOrder();
  }

  /// <summary>
  /// Called once from InitializeHierarchy. It creates one item per entry, then DoUpdateDataSheet
  /// finds the lengths already match, so it only activates, fills and orders the items.
  /// </summary>
  public virtual void CreateDataItems()
  {
    for (int i = 0; i < this.data.items.Length; ++i)
      this.dataItems = ((IEnumerable<GUIHierarchyWindowInfoDataItem>) this.dataItems).Concat<GUIHierarchyWindowInfoDataItem>((IEnumerable<GUIHierarchyWindowInfoDataItem>) new GUIHierarchyWindowInfoDataItem[1]
      {
        this.CreateDataItem(this.data.GetDataItem(i))
      }).ToArray<GUIHierarchyWindowInfoDataItem>();
    this.SetDataItemOrder();
    this.DoUpdateDataSheet();
  }

  public virtual GUIHierarchyWindowInfoDataItem CreateDataItem(WindowInfoItemData itemData)
  {
    // The name's index is the array length before the new item is appended, which equals the
    // item's final index.
    GUIHierarchyWindowInfoDataItem itemDataItem = this.manager.CreateUIElement("dataItem_" + (object) this.dataItems.Length, (Transform) this.rectTransform).gameObject.AddComponent<GUIHierarchyWindowInfoDataItem>();
    itemDataItem.SetManager(this.manager);
    itemDataItem.itemData = itemData;
    itemDataItem.SetGUIHierarchyWindowInfo(this.guiHierarchyWindowInfo);
    this.AddHierarchyElement((GUIHierarchyElement) itemDataItem);
    // itemData and window info are assigned before Initialize; the item's InitializeHierarchy
    // reads both to build its widgets and compute maxWidth.
    itemDataItem.Initialize();
    if ((Object) this.hierarchyWindowContent != (Object) null)
      itemDataItem.SetWindowContent(this.hierarchyWindowContent);
    return itemDataItem;
  }

  /// <summary>
  /// itemOrder[i] is the display slot of dataItems[i]. Example: itemOrder {2,0,1} puts item 0 in
  /// slot 2, item 1 in slot 0 and item 2 in slot 1. itemOrder must not be longer than dataItems,
  /// and its values must index within its own length.
  /// </summary>
  public void SetDataItemOrder()
  {
    GUIHierarchyElementRectTransformOrder transformOrder = new GUIHierarchyElementRectTransformOrder();
    transformOrder.elements = new GUIHierarchyElement[this.data.itemOrder.Length];
    for (int index = 0; index < this.data.itemOrder.Length; ++index)
      transformOrder.elements[this.data.itemOrder[index]] = (GUIHierarchyElement) this.dataItems[index];
    this.SetRectTransformOrder(transformOrder);
    this.UpdateAutoLayout();
  }

  public override void SetManager(GUIHierarchyManager _manager)
  {
    this.manager = _manager;
    this.SetManager();
  }

  public override void SetManager() => base.SetManager();

  public virtual void SetWindowContent(GUIHierarchyWindowContent _hierarchyWindowContent)
  {
    this.hierarchyWindowContent = _hierarchyWindowContent;
    // Every existing item, active or not, gets the new window content.
    for (int index = 0; index < this.dataItems.Length; ++index)
      this.dataItems[index].SetWindowContent(_hierarchyWindowContent);
  }

  public virtual void SetGUIHierarchyWindowInfo(GUIHierarchyWindowInfo _guiHierarchyWindowInfo)
  {
    this.guiHierarchyWindowInfo = _guiHierarchyWindowInfo;
  }

  public override void SetupAutoLayout() => base.SetupAutoLayout();

  public override void UpdateAutoLayout() => base.UpdateAutoLayout();

  public override void LateUpdateAutoLayout() => base.LateUpdateAutoLayout();

  public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
  {
    base.ForceUpdateAutoLayout(changeType);
  }

  public override void UpdateLayoutOrientation() => base.UpdateLayoutOrientation();
}
