/*
 * One row of the event popup menu: a full-width horizontal row holding a label button with a 25x25
 * icon and wrapping text taken from itemData, plus a separator line created as a sibling in the
 * parent layout. InitializeHierarchy needs manager, itemData and the owning popup window set
 * first, since it reads itemData.id, itemData.controlButton.label and the window's game object for
 * click routing. Each Update copies itemData.state into the label button's active state when they
 * differ, so the row follows the data model. The owning window decides whether endSeparator is
 * shown.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class GUIHierarchyWindowEventPopupMenuItem : GUIHierarchyImage
{
  public EventPopupMenuItemData   itemData;
  public GUIHierarchyButton       iconButton;
  public GUIHierarchyButton       labelButton;
  public GUIHierarchyImage        endSeparator;

  /// <summary>
  /// Owning popup window, set through SetGUIHierarchyWindowEventPopupMenu; its game object receives
  /// this row's clicks.
  /// </summary>
  protected GUIHierarchyWindowEventPopupMenu guiHierarchyWindowEventPopupMenu;

  public override void Awake()
  {
    base.Awake();
  } // Awake

  public override void Start()
  {
    base.Start();
  } // Start

  public override void Update()
  {
    base.Update();

    // Only writes when the values differ; relies on labelButton already being built whenever
    // itemData is set.
    if (itemData != null && itemData.state != labelButton.GetActiveState())
    {
      labelButton.SetActiveState(itemData.state);
    } // if
  } // Update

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
    base.Initialize();

    // Registers the label button as a child hierarchy element after the base initialization.
    AddHierarchyElement(labelButton);
  } // Initialize

  public override void InitializeHierarchy()
  {
    base.InitializeHierarchy();

    layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
    // At least 30 units tall, and the flexible width lets the row take the popup's full width.
    layoutElementSettings.minHeight = 30.0f;
    layoutElementSettings.flexibleWidth = 1.0f;
    SetLayoutElement(layoutElementSettings);

    layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
    layoutGroupSettings.paddingMirror = true;
    layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
    layoutGroupSettings.childAlignmentMirror = true;
    SetHorizontalLayoutGroup(layoutGroupSettings);

    // An assigned separator is reused; a new one is created under this row's parent, so it lies in
    // the popup's vertical list next to the row instead of inside the row's horizontal layout.
    if (endSeparator == null)
    {
      endSeparator = manager.CreateGUIHierarchyImage("endSeparator", rectTransform.parent, "GUI Settings Group Separator");
    } // if
    endSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
    endSeparator.layoutElementSettings.minHeight = 1;
    endSeparator.layoutElementSettings.flexibleWidth = 1.0f;
    endSeparator.SetLayoutElement(endSeparator.layoutElementSettings);
    // Height follows the separator's preferred size while its width is left to the parent layout.
    endSeparator.contentSizeFitter = endSeparator.gameObject.AddComponent<ContentSizeFitter>();
    endSeparator.contentSizeFitter.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;
    endSeparator.contentSizeFitter.horizontalFit = UnityEngine.UI.ContentSizeFitter.FitMode.Unconstrained;

    // IconButton
    labelButton = manager.CreateGUIHierarchyButton("labelButton", rectTransform, "", "GUI Settings Toggle Icon");
    // Clicks go to the popup window, whose OnButtonClick finds this row by the label button's rect
    // transform.
    labelButton.SetClickCallbackObject(guiHierarchyWindowEventPopupMenu.gameObject);
    // LabelButtonText
    labelButton.label = manager.CreateGUIHierarchyLabel("label_" + itemData.id, labelButton.rectTransform, "Settings Toggle Label");
    // A 300-unit cap together with Wrap makes long labels break onto more lines.
    labelButton.label.SetMaxWidth(300);
    labelButton.label.label = itemData.controlButton.label;
    labelButton.label.fontData.horizontalOverflow = HorizontalWrapMode.Wrap;

    // Stretch Button
    labelButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
    labelButton.layoutElementSettings.flexibleWidth = 1.0f;
    labelButton.layoutElementSettings.flexibleHeight = 1.0f;
    labelButton.SetLayoutElement(labelButton.layoutElementSettings);

    // Horizontal Layout Group and fix Icon (left side) at the same time
    labelButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    labelButton.layoutGroupSettings.padding = new RectOffset(5, 5, 0, 0);
    labelButton.layoutGroupSettings.paddingMirror = true;
    labelButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
    labelButton.layoutGroupSettings.childAlignmentMirror = true;
    labelButton.layoutGroupSettings.childForceExpandWidth = false;
    labelButton.layoutGroupSettings.childForceExpandHeight = false;
    labelButton.SetHorizontalLayoutGroup(labelButton.layoutGroupSettings);

    // Fix Icon Padding
    labelButton.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    labelButton.iconPadding.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
    labelButton.iconPadding.layoutGroupSettings.paddingMirror = true;
    labelButton.iconPadding.SetHorizontalLayoutGroup(labelButton.iconPadding.layoutGroupSettings);

    // Icon Size
    labelButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
    labelButton.layoutElementSettings.preferredWidth = 25;
    labelButton.layoutElementSettings.preferredHeight = 25;
    labelButton.icon.SetLayoutElement(labelButton.layoutElementSettings);
    // Initialized only after every layout setting above is in place.
    labelButton.Initialize();

    // The icon's border comes before the label, putting the icon at the start of the row.
    var rectTransformOrder = new GUIHierarchyElementRectTransformOrder();
    rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] { labelButton.iconVisualBorder }).ToArray();
    rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] { labelButton.label }).ToArray();
    labelButton.AddRectTransformOrder(rectTransformOrder);
  } // InitializeHierarchy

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

  public virtual void SetGUIHierarchyWindowEventPopupMenu(GUIHierarchyWindowEventPopupMenu _guiHierarchyWindowEventPopupMenu)
  {
    // Must be called before InitializeHierarchy, which reads this window's game object.
    guiHierarchyWindowEventPopupMenu = _guiHierarchyWindowEventPopupMenu;
  } // SetGUIHierarchyWindowEventPopupMenu
} // GUIHierarchyWindowEventPopupMenuItem
