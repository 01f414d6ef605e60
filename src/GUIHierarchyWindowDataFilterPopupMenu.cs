/*
 * Shows the entries of dataFilterPopupMenu as a popup window aligned to the bottom and to one
 * side, with one element per entry. InitializeHierarchy sets up the content wrapper and calls
 * CreateItems, which rebuilds the element list from the source entries. Clicks on an item go
 * through ClickItem back to dataFilterPopupMenu. A click anywhere outside this window hides both
 * the window and the source menu. For height, GetMaximumHeight measures the body padding and one
 * item's height once through UpdateSizes, then GetDesiredHeight fits the visible items onto the
 * virtual screen by dropping whole items.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
[System.Serializable]
public class GUIHierarchyWindowDataFilterPopupMenu : GUIHierarchyWindow {
  public DataFilterPopupMenu dataFilterPopupMenu;
  public GUIHierarchyWindowDataFilterPopupMenuItem[] items = new GUIHierarchyWindowDataFilterPopupMenuItem[0];
  protected bool gotSizes;
  protected float bodyPaddingTop;
  protected float bodyPaddingBottom;
  protected float itemHeight;
  protected float menuOffset;
  public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault) {
    layoutDefault = _layoutDefault;
    layoutDefault.AddMissingReferenceGUIHierarchyWindow(this);
  }
  public override void Awake() {
    base.Awake();
    // Fixed width of 150 with the default bottom-right alignment. Show may flip the side.
    width = 150;
  	horizontalAlign = HorizontalAlign.Right;
	verticalAlign = VerticalAlign.Bottom;
  }
  public override void Start() {
    base.Start();
  }
  public override void Update() {
    base.Update();
  }
  public override bool InitializationRequirementsMet() {
    return (initialized == false);
  }
  public override bool ReadyToInitialize() {
    return (InitializationAllowed() == true && InitializationRequirementsMet() == true);
  }
  public override void Initialize() {
    base.Initialize();
    int i = 0;
    for (i = 0; i < items.Length; i++) {
      AddHierarchyElement(items[i]);
    }
  }
  public override void InitializeCustomWindow() {
    base.InitializeCustomWindow();
  }
  public override void Show() {
  	// The side is chosen before base.Show, so showing the window uses the mirrored alignment under
  	// right-to-left.
  	if (manager.isRTL == true) {
  		horizontalAlign = HorizontalAlign.Left;
  	} else {
		horizontalAlign = HorizontalAlign.Right;
	}
    base.Show();
    dataFilterPopupMenu.ResetUptimeTimer();
  }
  public override void GetElementImageSettings() {
    base.GetElementImageSettings();
    headerImageId = "GUI Submenu Top";
    bodyImageId = "GUI Submenu Body";
    footerImageId = "GUI Submenu Bottom";
  }
  public override void SetupContentWrapperPadding() {
    contentWrapperPadding = new RectOffset(0, 0, 0, 0);
  }
  public override void SetupCoreLayoutGroupSettings() {
    headerLayoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    headerLayoutGroupSettings.padding = new RectOffset(5, 5, 7, 2);
    headerLayoutGroupSettings.fixPadding = new RectOffset(0, 4, 0, 0);
    headerLayoutGroupSettings.paddingMirror = true;

    bodyLayoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    bodyLayoutGroupSettings.padding = new RectOffset(5, 5, 0, 0);
    bodyLayoutGroupSettings.fixPadding = new RectOffset(0, 4, 0, 0);
    bodyLayoutGroupSettings.paddingMirror = true;

    footerLayoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    footerLayoutGroupSettings.padding = new RectOffset(5, 5, 5, 5);
    footerLayoutGroupSettings.fixPadding = new RectOffset(0, 4, 0, 4);
    footerLayoutGroupSettings.paddingMirror = true;
  }

  public virtual void UpdateLanguageItem(Texture2D iconTexture) {
    int i = 0;
    for (i = 0; i < items.Length; i++) {
      // Only the first item with id "Language" is updated, and the break ends the search. Both
      // icons get the texture, so it appears whether or not the item is enabled. The on-screen
      // image is refreshed only when the icon button has an image.
      if (items[i].popupMenuTextItemData.popupMenuItemStruct.id == "Language") {
        items[i].popupMenuTextItemData.popupMenuItemStruct.iconDisabled = iconTexture;
        items[i].popupMenuTextItemData.popupMenuItemStruct.iconEnabled = iconTexture;
        if (items[i].iconButton != null) {
          if (items[i].iconButton.icon != null) {
            if (items[i].iconButton.icon.image != null) {
              manager.SetupImage(items[i].iconButton.icon, iconTexture);
            }
          }
        }
        break;
      }
    }
  }

  public override void InitializeHierarchy() {
    base.InitializeHierarchy();
    contentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    // The negative top and bottom padding of 5 let the items reach past the wrapper's edges.
    contentWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, -5, -5);
    contentWrapper.layoutGroupSettings.paddingMirror = true;
    contentWrapper.layoutGroupSettings.childForceExpandWidth = true;
    contentWrapper.SetVerticalLayoutGroup(contentWrapper.layoutGroupSettings);
    CreateItems();
  }
  public virtual void CreateItems() {
    int i = 0;
    for (i = 0; i < items.Length; i++) {
        // Old items are destroyed immediately, so they do not exist alongside the rebuilt ones.
        DestroyImmediate(items[i].gameObject);
    }
    items = new GUIHierarchyWindowDataFilterPopupMenuItem[0];
    for (i = 0; i < dataFilterPopupMenu.items.Length; i++) {
      // Every item except the last gets a separator. Example: with 3 entries, items 0 and 1 get
      // one.
      CreateItem(dataFilterPopupMenu.items[i], "item_" + i + "_" + dataFilterPopupMenu.items[i].id, contentWrapper.transform, (i < dataFilterPopupMenu.items.Length - 1));
    }
    for (i = 0; i < items.Length; i++) {
      // Items are registered only after all of them exist. CreateItem adds each one to items
      // itself.
      AddHierarchyElement(items[i]);
    }
  }
  public virtual void ClickItem(GUIHierarchyWindowDataFilterPopupMenuItem hierarchyPopupMenuItem) {
    dataFilterPopupMenu.ClickItem(hierarchyPopupMenuItem.popupMenuTextItemData.popupMenuItemStruct);
  }
  public virtual GUIHierarchyWindowDataFilterPopupMenuItem CreateItem(PopupMenuItemStruct popupMenuItemStruct, string name, Transform parent, bool createSeparator) {
    GUIHierarchyWindowDataFilterPopupMenuItem guiHierarchyWindowDataFilterPopupMenuItem = manager.CreateUIElement(name, parent, null).gameObject.AddComponent<GUIHierarchyWindowDataFilterPopupMenuItem>();
    items = items.Concat(new GUIHierarchyWindowDataFilterPopupMenuItem[] { guiHierarchyWindowDataFilterPopupMenuItem }).ToArray();
    AddHierarchyGraphic(guiHierarchyWindowDataFilterPopupMenuItem);
    guiHierarchyWindowDataFilterPopupMenuItem.popupMenuTextItemData = new GUIPopupMenuTextItemData(popupMenuItemStruct);
    guiHierarchyWindowDataFilterPopupMenuItem.SetGUIHierarchyWindowDataFilterPopupMenu(this);
    // Hidden entries are still created but left inactive, so GetDesiredHeight does not count them.
    if (popupMenuItemStruct.visible == false) {
      guiHierarchyWindowDataFilterPopupMenuItem.gameObject.SetActive(false);
    }
    guiHierarchyWindowDataFilterPopupMenuItem.createSeparator = createSeparator;
    guiHierarchyWindowDataFilterPopupMenuItem.SetManager(manager);
    guiHierarchyWindowDataFilterPopupMenuItem.SetLayoutDefault(layoutDefault);
    guiHierarchyWindowDataFilterPopupMenuItem.iconId = "GUI Control Button Icon " + popupMenuItemStruct.id;
    return guiHierarchyWindowDataFilterPopupMenuItem;
  }
  /// <summary>
  /// Runs until one measurement succeeds. It takes the first item whose buttons report a positive
  /// preferred height, trying button, iconButton, labelButton, iconLeftButton and iconRightButton
  /// in turn. It adds that item's separator height and then stops, so one item's height stands for
  /// all items.
  /// </summary>
  public virtual void UpdateSizes() {
    int i = 0;
    if (gotSizes == false && body != null) {
	  layoutGroupSettings = body.GetBaseHorizontalLayoutGroup();
	  if (layoutGroupSettings != null) {
	      bodyPaddingTop = layoutGroupSettings.padding.top;
	      bodyPaddingBottom = layoutGroupSettings.padding.bottom;
	  }
	  for (i = 0; i < items.Length; i++) {
        itemHeight = 0;
        if (itemHeight == 0) {
          if (items[i].button != null) {
            layoutElementSettings = items[i].button.GetBaseLayoutElement();
            if (layoutElementSettings != null) {
              itemHeight = layoutElementSettings.preferredHeight;
            }
          }
        }
        if (itemHeight == 0) {
          if (items[i].iconButton != null) {
            layoutElementSettings = items[i].iconButton.GetBaseLayoutElement();
            if (layoutElementSettings != null) {
              itemHeight = layoutElementSettings.preferredHeight;
            }
          }
        }
        if (itemHeight == 0) {
          if (items[i].labelButton != null) {
            layoutElementSettings = items[i].labelButton.GetBaseLayoutElement();
            if (layoutElementSettings != null) {
              itemHeight = layoutElementSettings.preferredHeight;
            }
          }
        }
        if (itemHeight == 0) {
          if (items[i].iconLeftButton != null) {
            layoutElementSettings = items[i].iconLeftButton.GetBaseLayoutElement();
            if (layoutElementSettings != null) {
              itemHeight = layoutElementSettings.preferredHeight;
            }
          }
        }
        if (itemHeight == 0) {
          if (items[i].iconRightButton != null) {
            layoutElementSettings = items[i].iconRightButton.GetBaseLayoutElement();
            if (layoutElementSettings != null) {
              itemHeight = layoutElementSettings.preferredHeight;
            }
          }
        }

        if (itemHeight > 0) {
          layoutElementSettings = items[i].separator.GetBaseLayoutElement();
          if (layoutElementSettings != null) {
            itemHeight += layoutElementSettings.preferredHeight;
          }
        }

        if (itemHeight > 0) {
          break;
        }
      }
      // The body paddings count as measured once the body layout group has been read, even when
      // they are zero.
      if (layoutGroupSettings != null && itemHeight > 0) {
        gotSizes = true;
        UpdateHeight();
      }
    }
  }
  public override float GetMaximumHeight() {
    UpdateSizes();
    Debug.Log(gameObject.name + " - GetMaximumHeight " + base.GetMaximumHeight() + " GetDesiredHeight - " + GetDesiredHeight());
    // The window is kept no taller than both the base limit and the height its items need.
    return Mathf.Min(base.GetMaximumHeight(), GetDesiredHeight());
  }
  public override float GetDesiredHeight() {
    int i = 0;
    float menuHeight = 0;
    // The available height is the virtual screen height minus the vertical offset on both sides.
    float maximumHeight = layoutDefault.virtualScreen.rectTransform.rect.height - verticalOffset * 2;
    menuOffset = footerHeight + headerHeight + bodyPaddingTop + bodyPaddingBottom;
    int visibleItems = 0;
    for (i = 0; i < items.Length; i++) {
      if (items[i].gameObject.activeSelf == true) {
        visibleItems++;
      }
    }
    // Example: 6 visible items at 30 plus an offset of 40 gives 220. With skinSize 1.5 that is
    // 330, which exceeds a maximum of 300, so one item is dropped and 190 × 1.5 = 285 fits. The
    // itemHeight check keeps the loop from spinning before sizes are measured.
    menuHeight = visibleItems * itemHeight + menuOffset;
    while (itemHeight > 0 && menuHeight * manager.skinSize > maximumHeight) {
        menuHeight -= itemHeight;
    }
    menuHeight = guiHierarchyExtendedLayoutElement.MakeEven(menuHeight);
    return menuHeight;
  }
  public override void UpdateSprite() {
    base.UpdateSprite();
  }
  public override void SetManager(GUIHierarchyManager _manager) {
    manager = _manager;
    SetManager();
  }
  public override void SetManager() {
    base.SetManager();
  }
  public override void SetupAutoLayout() {
    base.SetupAutoLayout();
  }
  public override void UpdateAutoLayout() {
    base.UpdateAutoLayout();
  }
  public override void LateUpdateAutoLayout() {
    base.LateUpdateAutoLayout();
  }
  public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType) {
    base.ForceUpdateAutoLayout(changeType);
  }
  public override void UpdateLayoutOrientation() {
    base.UpdateLayoutOrientation();
  }
  public override void StartContentChange() {
    base.StartContentChange();
  }
  public override void DoContentChange() {
    base.DoContentChange();
  }
  public override void EndContentChange() {
    base.EndContentChange();
  }
  public virtual void OnHierarchyElementClick(GUIHierarchyElement hierarchyElement, PointerEventData eventData) {
    if (IsConcealed() == false) {
      // A click on this window or on anything inside it leaves the menu open. Clicks are ignored
      // while the window is concealed.
      bool itIsThisHierarchy = (rectTransform == hierarchyElement.rectTransform) || IsChildOf(hierarchyElement, this);
      if (itIsThisHierarchy == false) {
        Hide();
        dataFilterPopupMenu.Hide();
      }
    }
  }
}
