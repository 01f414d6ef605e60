/*
 * Builds and drives one clickable part of a popup menu row: a leading icon, a trailing submenu
 * icon or the text label, picked by type. InitializeHierarchy creates that part's child elements
 * and layout, and chooses the icon image id from the item id, its submenu entry data and, for
 * languages, whether narration exists. Clicks become either a popup item event or a submenu item
 * event, tagged with the region this button covers. Update watches the active state so that an
 * entry under the "TextMode" item that becomes active pushes its icon image up to that parent
 * item.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class GUIHierarchyPopupMenuItemButton : GUIHierarchyButton, IPointerClickHandler {
  /// <summary>
  /// Image id for the icon. When it is left empty, InitializeHierarchy derives one from the item
  /// data; a preset value is used as it is.
  /// </summary>
  public string iconId = "";
  public GUIHierarchyPopupMenuItemButtonType type;
  public GUIHierarchyPopupMenuItem popupMenuItem;
  /// <summary>
  /// Update reloads this from popupMenuItem every frame, so a value set through
  /// SetParentPopupMenuItem lasts only while popupMenuItem is unset.
  /// </summary>
  private GUIHierarchyPopupMenuItem parentPopupMenuItem;
  /// <summary>
  /// Active state last acted on; Update compares it with activeState so that each change is handled
  /// once.
  /// </summary>
  private bool lastActiveState = false;

  public virtual void SetItem(GUIHierarchyPopupMenuItem _item) {
    popupMenuItem = _item;
  }

  public override void Awake() {
    base.Awake();
  }

	public override void Start () {
    base.Start();
  }

  public override void Update () {
    base.Update();

    if (popupMenuItem) {
      parentPopupMenuItem = popupMenuItem.GetParentPopupMenuItem();
      // lastActiveState is only updated once an icon exists, so a change that happens before the
      // icon is created is still handled on a later frame.
      if (lastActiveState != activeState) {
        if (icon != null) {
          // Only activation copies the image, and only under a "TextMode" parent, so the parent
          // row shows the icon of the entry that became active; deactivation just records the new
          // state.
          if (activeState && parentPopupMenuItem && parentPopupMenuItem.popupMenuTextItemData.popupMenuItemStruct.id == "TextMode") {
            parentPopupMenuItem.SetIconImageData(icon.GetImageData());
          }
          lastActiveState = activeState;
        }
      }
    }
  }

	public virtual void SetParentPopupMenuItem (GUIHierarchyPopupMenuItem _parentPopupMenuItem) {
    parentPopupMenuItem = _parentPopupMenuItem;
  }

  public override bool InitializationRequirementsMet () {
    // Needs nothing beyond not yet being initialized, so the button is ready as soon as
    // initialization is allowed.
    return !initialized;
  }

  public override bool ReadyToInitialize () {
    return InitializationAllowed() && InitializationRequirementsMet();
  }

  public override void Initialize () {
    base.Initialize();

    // Registers the child parts. Which of them InitializeHierarchy creates depends on type: Label
    // buttons get no icon or padding, and icon buttons get no label there.
    AddHierarchyElement(icon);
    AddHierarchyElement(iconPadding);
    AddHierarchyElement(label);
  }

  public override void InitializeHierarchy () {
    base.InitializeHierarchy();

    // Lays out the button itself according to the part of the row it covers.
    switch (type) {
      // SubmenuIcon has no image of its own, pushes its children to the right (mirrored) and has a
      // fixed size of 26 by 25.
      case GUIHierarchyPopupMenuItemButtonType.SubmenuIcon:
        SetEmptyImage(true);
        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
        layoutGroupSettings.childAlignmentMirror = true;
        SetHorizontalLayoutGroup(layoutGroupSettings);
        layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        layoutElementSettings.preferredWidth = 26f;
        layoutElementSettings.preferredHeight = 25f;
        SetLayoutElement(layoutElementSettings);
        break;
      case GUIHierarchyPopupMenuItemButtonType.Icon:
      case GUIHierarchyPopupMenuItemButtonType.IconLeft:
      case GUIHierarchyPopupMenuItemButtonType.IconRight:
        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        layoutGroupSettings.childAlignmentMirror = true;
        layoutGroupSettings.childForceExpandHeight = true;
        // DoubleSizedIcon submenu entries centre their icon and get a preferred width of 54. All
        // other icon buttons align left and set only a height of 32.
        if (popupMenuItem && popupMenuItem.popupMenuTextSubMenuItemData != null && popupMenuItem.popupMenuTextSubMenuItemData.submenuItemStruct.type == SubmenuItemType.DoubleSizedIcon) {
          layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        } else {
          layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        }
        SetHorizontalLayoutGroup(layoutGroupSettings);
        layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        layoutElementSettings.preferredHeight = 32f;
        if (popupMenuItem && popupMenuItem.popupMenuTextSubMenuItemData != null && popupMenuItem.popupMenuTextSubMenuItemData.submenuItemStruct.type == SubmenuItemType.DoubleSizedIcon) {
          layoutElementSettings.preferredWidth = 54f;
        }
        SetLayoutElement(layoutElementSettings);
        break;
      // The label part lets its child fill the width it is given, with no padding.
      case GUIHierarchyPopupMenuItemButtonType.Label:
        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
        layoutGroupSettings.paddingMirror = true;
        layoutGroupSettings.childAlignmentMirror = true;
        layoutGroupSettings.childForceExpandWidth = true;
        SetHorizontalLayoutGroup(layoutGroupSettings);
        break;
    }

    // Every type except Label gets an iconPadding wrapper that holds the icon; an already assigned
    // wrapper is reused.
    if (type != GUIHierarchyPopupMenuItemButtonType.Label) {
      if (!iconPadding) {
        iconPadding = manager.CreateGUIHierarchyElement("iconPadding", transform);
      }

      // Padding around the icon, with RectOffset taking left, right, top, bottom: 5 on the right
      // for Icon, 4 for IconRight and none for IconLeft and SubmenuIcon. SubmenuIcon is the only
      // one that does not stretch its child to full height.
      switch (type) {
        case GUIHierarchyPopupMenuItemButtonType.Icon:
          iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
          iconPadding.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
          iconPadding.layoutGroupSettings.paddingMirror = true;
          iconPadding.layoutGroupSettings.childForceExpandHeight = true;
          iconPadding.SetHorizontalLayoutGroup(iconPadding.layoutGroupSettings);
          break;
        case GUIHierarchyPopupMenuItemButtonType.IconRight:
          iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
          iconPadding.layoutGroupSettings.padding = new RectOffset(0, 4, 0, 0);
          iconPadding.layoutGroupSettings.paddingMirror = true;
          iconPadding.layoutGroupSettings.childForceExpandHeight = true;
          iconPadding.SetHorizontalLayoutGroup(iconPadding.layoutGroupSettings);
          break;
        case GUIHierarchyPopupMenuItemButtonType.IconLeft:
          iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
          iconPadding.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
          iconPadding.layoutGroupSettings.paddingMirror = true;
          iconPadding.layoutGroupSettings.childForceExpandHeight = true;
          iconPadding.SetHorizontalLayoutGroup(iconPadding.layoutGroupSettings);
          break;
        case GUIHierarchyPopupMenuItemButtonType.SubmenuIcon:
          iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
          iconPadding.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
          iconPadding.layoutGroupSettings.paddingMirror = true;
          iconPadding.SetHorizontalLayoutGroup(iconPadding.layoutGroupSettings);
          break;
      }
      // The wrapper shrinks to its preferred size in both directions, so its size follows the icon
      // plus its padding; a 25 wide icon with Icon padding gives 30.
      contentSizeFitter = iconPadding.gameObject.AddComponent<ContentSizeFitter>();
      contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
      contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

      // An icon that already exists is kept as it is, and its image id is not recomputed.
      if (!icon) {
        switch (type) {
          case GUIHierarchyPopupMenuItemButtonType.SubmenuIcon:
            // Fixed 6 by 10 image that does not depend on the item data.
            icon = manager.CreateGUIHierarchyImage("icon", iconPadding.transform, "GUI Popup Menu Submenu Icon");
            icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            icon.layoutElementSettings.preferredWidth = 6f;
            icon.layoutElementSettings.preferredHeight = 10f;
            icon.SetLayoutElement(icon.layoutElementSettings);
            break;

          case GUIHierarchyPopupMenuItemButtonType.Icon:
          case GUIHierarchyPopupMenuItemButtonType.IconLeft:
          case GUIHierarchyPopupMenuItemButtonType.IconRight:
            // Image id rules, traced: a plain item with id "Share" gives "GUI Popup Menu Icon
            // Share", and a plain "TextMode" item uses the shared "TextModeCommon" id.
            if (iconId == "") {
              if (popupMenuItem == null || popupMenuItem.popupMenuTextSubMenuItemData == null || popupMenuItem.popupMenuTextSubMenuItemData.submenuItemStruct.type == SubmenuItemType.None) {
                iconId = "GUI Popup Menu Icon " + popupMenuItem.popupMenuTextItemData.popupMenuItemStruct.id;
                if (popupMenuItem.popupMenuTextItemData.popupMenuItemStruct.id == "TextMode") {
                  iconId = "GUI Popup Menu Icon TextModeCommon";
                }
              } else {
                // Submenu entries choose by the parent item id. Ids other than the three cases
                // below leave iconId empty.
                switch (popupMenuItem.popupMenuTextItemData.popupMenuItemStruct.id) {
                  case "Texts":
                    iconId = "GUI Submenu Icon Default";
                    break;
                  case "TextMode":
                    // For example, submenu id "Large" on an IconLeft button gives "GUI Submenu
                    // Icon Large Left"; a plain Icon button gets no suffix.
                    iconId = "GUI Submenu Icon " + popupMenuItem.popupMenuTextSubMenuItemData.submenuItemStruct.id;
                    switch (type) {
                      case GUIHierarchyPopupMenuItemButtonType.IconLeft:
                        iconId += " Left";
                        break;
                      case GUIHierarchyPopupMenuItemButtonType.IconRight:
                        iconId += " Right";
                        break;
                    }
                    break;
                  case "Languages":
                    // The submenu data is expected to carry a LanguageStruct. For language id
                    // "en", the left icon becomes "GUI Submenu Icon Default Narrated en" when
                    // HasNarration returns true for that id, and "GUI Submenu Icon Default en"
                    // otherwise.
                    LanguageStruct languageStruct = popupMenuItem.popupMenuTextSubMenuItemData.submenuItemStruct.data as LanguageStruct;
                    if (type == GUIHierarchyPopupMenuItemButtonType.IconLeft) {
                      iconId = "GUI Submenu Icon Default " + languageStruct.id;
                      if (k.audioListener.HasNarration(languageStruct.id)) {
                        iconId = "GUI Submenu Icon Default Narrated " + languageStruct.id;
                      }
                    } else {
                      iconId = "GUI Submenu Icon Default " + languageStruct.id;
                    }
                    break;
                }
              }
            }
            icon = manager.CreateGUIHierarchyImage("icon", iconPadding.transform, iconId);
            // Sizes the icon to 25 by 25 through this button's own layoutElementSettings field.
            // That field was already applied to the button above and holds the icon's values
            // afterwards.
            layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            layoutElementSettings.preferredWidth = 25f;
            layoutElementSettings.preferredHeight = 25f;
            icon.SetLayoutElement(layoutElementSettings);
            break;
        }
      }
    } else {
      // Only if wanting to control the label by item data
      if (!label && popupMenuItem) {
        // The label is created only when the item is known. Its text wraps, its width comes from
        // SetLabelWidth, and its fitter sizes the width to preferred while leaving the height to
        // the layout.
        label = manager.CreateGUIHierarchyLabel("popupMenuItemLabel", transform, "Popup Menu Item Label");
        label.fontData.horizontalOverflow = HorizontalWrapMode.Wrap;
        SetLabelWidth(75f);
        label.contentSizeFitter = label.gameObject.AddComponent<ContentSizeFitter>();
        label.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
        label.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
      }

      if (label) {
        // Plain items show the item's label; submenu entries show their own entry label.
        if (popupMenuItem == null || popupMenuItem.popupMenuTextSubMenuItemData == null || popupMenuItem.popupMenuTextSubMenuItemData.submenuItemStruct.type == SubmenuItemType.None) {
          label.label = popupMenuItem.popupMenuTextItemData.label;
        } else {
          label.label = popupMenuItem.popupMenuTextSubMenuItemData.label;
        }
      }
    }
  }

  /// <summary>
  /// Needs both label and popupMenuItem to be set. The label is widened by 25 when the item has
  /// neither a submenu button nor a right icon button, so 75 gives a preferred width of 100; the
  /// minimum stays 75 in every case.
  /// </summary>
  public void SetLabelWidth (float _labelWidth) {
    // Force odd value to avoid textmesh adapting and not being pixelated.
    if (_labelWidth % 2 == 0) {
      // Only exact even values move: 74 becomes 75, 75 stays 75, and a fractional 74.5 is left
      // alone.
      _labelWidth += 1;
    }
    label.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
    label.layoutElementSettings.minWidth = 75f;
    if (popupMenuItem.subMenuButton != null || popupMenuItem.iconRightButton != null) {
      label.layoutElementSettings.preferredWidth = _labelWidth;
    } else {
      label.layoutElementSettings.preferredWidth = _labelWidth + 25f;
    }
    label.SetLayoutElement(label.layoutElementSettings);
  }

  public override void UpdateSprite () {
    base.UpdateSprite();
  }

  public override void SetManager () {
    base.SetManager();
  }

  public override void SetupAutoLayout () {
    base.SetupAutoLayout();
  }

  public override void BeforeUpdateAutoLayout () {
    base.BeforeUpdateAutoLayout();
  }

  public override void UpdateAutoLayout () {
    // Runs the pre-layout hook before the base layout pass on every call.
    BeforeUpdateAutoLayout();
    base.UpdateAutoLayout();
  }

  public override void ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType changeType) {
    base.ForceUpdateAutoLayout(changeType);
  }

  public override void UpdateLayoutOrientation () {
    base.UpdateLayoutOrientation();
  }

  /// <summary>
  /// Maps the button part to the region reported with plain item clicks. The three icon kinds all
  /// collapse to Icon, and an unmatched value gives None.
  /// </summary>
  public virtual PopupMenuItemRegion GetPopupMenuItemRegion (GUIHierarchyPopupMenuItemButtonType type) {
    PopupMenuItemRegion popupMenuItemRegion = PopupMenuItemRegion.None;

    switch (type) {
      case GUIHierarchyPopupMenuItemButtonType.Icon:
      case GUIHierarchyPopupMenuItemButtonType.IconLeft:
      case GUIHierarchyPopupMenuItemButtonType.IconRight:
        popupMenuItemRegion = PopupMenuItemRegion.Icon;
        break;
      case GUIHierarchyPopupMenuItemButtonType.Label:
        popupMenuItemRegion = PopupMenuItemRegion.Label;
        break;
      case GUIHierarchyPopupMenuItemButtonType.SubmenuIcon:
        popupMenuItemRegion = PopupMenuItemRegion.SubmenuIcon;
        break;
    }

    return popupMenuItemRegion;
  }

  /// <summary>
  /// The region for submenu entry clicks keeps left and right icons apart. SubmenuIcon has no case
  /// here and yields None.
  /// </summary>
  public virtual SubmenuItemRegion GetSubmenuItemRegion (GUIHierarchyPopupMenuItemButtonType type) {
    SubmenuItemRegion submenuItemRegion = SubmenuItemRegion.None;

    switch (type) {
      case GUIHierarchyPopupMenuItemButtonType.Icon:
        submenuItemRegion = SubmenuItemRegion.Icon;
        break;
      case GUIHierarchyPopupMenuItemButtonType.IconLeft:
        submenuItemRegion = SubmenuItemRegion.IconLeft;
        break;
      case GUIHierarchyPopupMenuItemButtonType.IconRight:
        submenuItemRegion = SubmenuItemRegion.IconRight;
        break;
      case GUIHierarchyPopupMenuItemButtonType.Label:
        submenuItemRegion = SubmenuItemRegion.Label;
        break;
    }

    return submenuItemRegion;
  }

  public override void OnClick () {
    base.OnClick();

    // Plain items (no submenu data, or submenu type None) raise the popup item click with the item
    // region. Submenu entries raise the submenu click with both the parent item and the entry.
    if (popupMenuItem == null || popupMenuItem.popupMenuTextSubMenuItemData == null || popupMenuItem.popupMenuTextSubMenuItemData.submenuItemStruct.type == SubmenuItemType.None) {
      kService.events.DoPopupMenuItemClick(popupMenuItem.popupMenuTextItemData.popupMenuItemStruct, GetPopupMenuItemRegion(type));
    } else {
      kService.events.DoSubmenuItemClick(popupMenuItem.popupMenuTextItemData.popupMenuItemStruct, popupMenuItem.popupMenuTextSubMenuItemData.submenuItemStruct, GetSubmenuItemRegion(type));
    }
  }

  public override void OnPointerClick(PointerEventData eventData)
  {
    base.OnPointerClick (eventData);

    // Same dispatch as OnClick, run after the base pointer handling.
    if (popupMenuItem == null || popupMenuItem.popupMenuTextSubMenuItemData == null || popupMenuItem.popupMenuTextSubMenuItemData.submenuItemStruct.type == SubmenuItemType.None) {
      kService.events.DoPopupMenuItemClick(popupMenuItem.popupMenuTextItemData.popupMenuItemStruct, GetPopupMenuItemRegion(type));
    } else {
      kService.events.DoSubmenuItemClick(popupMenuItem.popupMenuTextItemData.popupMenuItemStruct, popupMenuItem.popupMenuTextSubMenuItemData.submenuItemStruct, GetSubmenuItemRegion(type));
    }
  }
}
