/*
 * Shows a popup menu whose rows are built from eventPopupMenu data and placed beside the active
 * button of the layout default's control bar. InitializeHierarchy walks every item of every menu
 * group in eventPopupMenu.menu and calls AddButton, which creates a
 * GUIHierarchyWindowEventPopupMenuItem, initializes it and appends it to menuItems. Show anchors
 * the window at the rect of the first control bar button whose state is true, on its right edge
 * for right-to-left text and its left edge otherwise. Each layout update hides the separator below
 * the last row, and a click on a row's label button goes to eventPopupMenu.ClickButton with that
 * row's index.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class GUIHierarchyWindowEventPopupMenu : GUIHierarchyWindow
{
  /// <summary>
  /// Starts empty; AddButton appends one row per call, so a row's index is its position across all
  /// menu groups in the order they were added.
  /// </summary>
  public GUIHierarchyWindowEventPopupMenuItem[]   menuItems = new GUIHierarchyWindowEventPopupMenuItem[0];
  public EventPopupMenu                           eventPopupMenu;
  /// <summary>
  /// Set through SetLayoutDefault; while null, Show anchors the popup as if the active button's
  /// rect were all zeros.
  /// </summary>
  protected GUIHierarchyLayoutDefault             layoutDefault;

  public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault)
  {
    layoutDefault = _layoutDefault;
    layoutDefault.AddMissingReferenceGUIHierarchyWindow(this);
  } // SetLayoutDefault

  public override void Awake()
  {
    // Zeroed before base.Awake so the base setup runs with no vertical offset.
    verticalOffset = 0;
    base.Awake();
  } // Awake

  public override void Start()
  {
    base.Start();
  } // Start

  public override void Update()
  {
    base.Update();
  } // Update

  public override void Show()
  {
    var counterInt = 0;
    // Remains a zero rect when there is no layout default, no control bar or no button with state
    // true.
    var displayActiveMenuRect = new Rect(0, 0, 0, 0);
    Vector2 popupPositions;

    if (layoutDefault != null && layoutDefault.controlBar != null)
    {
      var activeMenuIndex = -1;
      // The first button with state true wins; the break stops the search there.
      for (counterInt = 0; counterInt < layoutDefault.controlBar.buttons.Length; counterInt++)
      {
        if (layoutDefault.controlBar.buttons[counterInt].controlButtonStruct.state == true)
        {
          activeMenuIndex = counterInt;
          break;
        } // if
      } // for

      if (activeMenuIndex >= 0)
      {
        displayActiveMenuRect = layoutDefault.controlBar.buttons[activeMenuIndex].GetRect();
      } // if
    } // if

    popupPositions = Vector2.zero;
    // Example: active rect x=100, y=40, width=60 and window height 200 give (160, 140) for
    // right-to-left text and (100, 140) otherwise.
    if (k.data.IsRightToLeft())
    {
      popupPositions = new Vector2
      (
        displayActiveMenuRect.x + displayActiveMenuRect.width,
        displayActiveMenuRect.y + (rectTransform.rect.height * 0.5f)
      );
    } // if
    else
    {
      popupPositions = new Vector2
      (
        displayActiveMenuRect.x,
        displayActiveMenuRect.y + (rectTransform.rect.height * 0.5f)
      );
    } // else
    // The anchor is set before the position action is created and before base.Show, so the popup
    // opens at the computed spot.
    SetAnchorPosition(popupPositions);
    CreateSetPositionByAnchorAction();
    
    base.Show();
  } // Show

  public override bool InitializationRequirementsMet()
  {
    return initialized == false;
  } // InitializationRequirementsMet

  public override bool ReadyToInitialize()
  {
    return InitializationAllowed() && InitializationRequirementsMet();
  } // ReadyToInitialize

  public override void Initialize()
  {
    var counterInt = 0;

    base.Initialize();

    // Registers each row present in menuItems at this point as a hierarchy element of the window.
    for (counterInt = 0; counterInt < menuItems.Length; counterInt++)
    {
      AddHierarchyElement(menuItems[counterInt]);
    } // for
  } // Initialize

  public override void InitializeCustomWindow()
  {
    base.InitializeCustomWindow();
  } // InitializeCustomWindow

  public override void GetElementImageSettings()
  {
    // Base image settings are loaded first, then the header, body and footer image ids are
    // replaced with the submenu images.
    base.GetElementImageSettings();

    // Custom Element Images
    headerImageId = "GUI Submenu Top";
    bodyImageId = "GUI Submenu Body";
    footerImageId = "GUI Submenu Bottom";
  } // GetElementImageSettings

  public override void SetupContentWrapperPadding()
  {
    // No padding, so the rows fill the content wrapper edge to edge.
    contentWrapperPadding = new RectOffset(0, 0, 0, 0);
  } // SetupContentWrapperPadding

  public override void SetupCoreLayoutGroupSettings()
  {
    headerLayoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    // RectOffset is left, right, top, bottom: 5 on each side, 7 at the top and 2 at the bottom of
    // the header.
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
  } // SetupCoreLayoutGroupSettings

  public override void InitializeHierarchy()
  {
    var counterInt = 0;
    var subCounterInt = 0;

    base.InitializeHierarchy();

    contentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    // Negative top and bottom padding of 5 let the rows reach 5 units past the wrapper's top and
    // bottom edges; every row is stretched to full width.
    contentWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, -5, -5);
    contentWrapper.layoutGroupSettings.paddingMirror = true;
    contentWrapper.layoutGroupSettings.childForceExpandWidth = true;
    contentWrapper.SetVerticalLayoutGroup(contentWrapper.layoutGroupSettings);

    // eventPopupMenu and its menu array must be assigned before this runs; one AddButton call is
    // made per item, group by group.
    for (counterInt = 0; counterInt < eventPopupMenu.menu.Length; counterInt++)
    {
      for (subCounterInt = 0; subCounterInt < eventPopupMenu.menu[counterInt].menuItems.Length; subCounterInt++)
      {
        AddButton(eventPopupMenu.menu[counterInt].menuItems[subCounterInt]);
      } // for
    } // for
  } // InitializeHierarchy

  public virtual void UpdateEndSeparators()
  {
    var counterInt = 0;
    var lastActiveButtonState = false;

    // Remove last separator line, because it is not needed
    for (counterInt = menuItems.Length - 1; counterInt >= 0; counterInt--)
    {
      if (menuItems[counterInt].endSeparator != null)
      {
        if (lastActiveButtonState == true)
        {
          menuItems[counterInt].endSeparator.gameObject.SetActive(true);
        } // if
        else
        {
          menuItems[counterInt].endSeparator.gameObject.SetActive(false);
          lastActiveButtonState = true;
        } // else
      } // if
    } // for
  } // UpdateEndSeparators

  public virtual void AddButton(EventPopupMenuItemData itemData)
  {
    // The name uses the current row count before appending, e.g. a third item with id "save"
    // becomes "button_2_save".
    var itemObject = manager.CreateUIElement("button_" + menuItems.Length + "_" + itemData.id, contentWrapper.rectTransform, null).gameObject.AddComponent<GUIHierarchyWindowEventPopupMenuItem>();
    itemObject.itemData = itemData;
    itemObject.SetManager(manager); // Set GUIHierarchyManager
    // The row gets no image of its own; AddGraphicException below keeps the window from attaching
    // one, since the row holds its own child graphics.
    itemObject.SetEmptyImage(true);
    // itemData, manager and this back-reference are set before Initialize, because the row's
    // hierarchy build reads itemData and wires its label button's clicks to this window.
    itemObject.SetGUIHierarchyWindowEventPopupMenu(this);
    AddGraphicException(itemObject); // Do not attach an image, we want to attach more GUIImages inside it
    itemObject.Initialize();
    AddHierarchyGraphic(itemObject);
    // The row creates its separator under this row's parent, so the separator is registered here
    // with the window as well.
    AddHierarchyGraphic(itemObject.endSeparator);

    // Concat plus ToArray allocates a new array on every call.
    menuItems = menuItems.Concat(new GUIHierarchyWindowEventPopupMenuItem[] { itemObject }).ToArray();
  } // AddButton

  public override void UpdateSprite()
  {
    base.UpdateSprite();
  } // UpdateSprite

  public override void SetManager(GUIHierarchyManager _manager)
  {
    manager = _manager;
    SetManager();
  } // SetManager

  public override void SetManager()
  {
    base.SetManager();
  } // SetManager

  public override void SetupAutoLayout()
  {
    base.SetupAutoLayout();
  } // SetupAutoLayout

  public override void UpdateAutoLayout()
  {
    base.UpdateAutoLayout();

    // Runs after the base layout pass, so separator visibility is recomputed on each update.
    UpdateEndSeparators();
  } // UpdateAutoLayout

  public override void LateUpdateAutoLayout()
  {
    base.LateUpdateAutoLayout();
  } // LateUpdateAutoLayout

  public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
  {
    base.ForceUpdateAutoLayout(changeType);
  } // ForceUpdateAutoLayout

  public override void UpdateLayoutOrientation()
  {
    base.UpdateLayoutOrientation();
  } // UpdateLayoutOrientation

  public override void StartContentChange()
  {
    base.StartContentChange();
  } // StartContentChange

  public override void OnButtonClick(object[] _params)
  {
    var counterInt = 0;
    var pointerEventData = (PointerEventData) _params[0];
    var buttonObject = (GUIHierarchyButton) _params[1];

    // Rows are matched by the label button's rect transform; the matching row's index is passed as
    // the second argument with 0 as the first, and the loop keeps scanning after a match.
    for (counterInt = 0; counterInt < menuItems.Length; counterInt++)
    {
      if (menuItems[counterInt].labelButton != null &&
          menuItems[counterInt].labelButton.rectTransform == buttonObject.rectTransform)
      {
        eventPopupMenu.ClickButton(0, counterInt);
      } // if
    } // for
  } // OnButtonClick

  public override void DoContentChange()
  {
    base.DoContentChange();
  } // DoContentChange

  public override void EndContentChange()
  {
    base.EndContentChange();
  } // EndContentChange
} // GUIHierarchyWindowEventPopupMenu
