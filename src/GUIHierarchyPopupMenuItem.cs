/*
 * Builds one row of a popup menu on Unity UI: a horizontal wrapper holding an icon, label, submenu
 * arrow or slider, with an optional one-unit separator below. InitializeHierarchy decides from
 * popupMenuTextItemData and popupMenuTextSubMenuItemData which child widgets to create, fixes
 * their order and routes their clicks back to this object. Each Update, UpdateButtons copies the
 * state in the shared item or submenu data onto those buttons, so changing that data is enough to
 * change what the row shows. OnButtonClick writes into the same data, marking one submenu entry as
 * selected, and OnSkinSizeChange rescales the separator when the skin size changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;

[System.Serializable]
public class GUIHierarchyPopupMenuItem : GUIHierarchyGraphic
{
    /// <summary>
    /// When left empty, the icon button created in InitializeHierarchy keeps its own iconId; any
    /// other value is copied onto it.
    /// </summary>
    public string iconId = "";
    /// <summary>
    /// Data for a top-level menu entry; its popupMenuItemStruct decides the row type (Common or
    /// Slider), whether a submenu arrow is added, and the state plain rows mirror each frame.
    /// </summary>
    public GUIPopupMenuTextItemData popupMenuTextItemData;
    /// <summary>
    /// Data for an entry shown inside a submenu; when present with a type other than None, it takes
    /// over from popupMenuTextItemData in both widget creation and per-frame state.
    /// </summary>
    public GUIPopupMenuTextSubMenuItemData popupMenuTextSubMenuItemData;
    public GUIHierarchyPopupMenuItemButton button;
    public GUIHierarchyPopupMenuItemButton iconButton;
    public GUIHierarchyPopupMenuItemButton iconLeftButton;
    public GUIHierarchyPopupMenuItemButton iconRightButton;
    public GUIHierarchyPopupMenuItemButton labelButton;
    public GUIHierarchyPopupMenuItemButton subMenuButton;
    public GUIHierarchyElement buttonWrapper;
    public GUIHierarchyPopupMenuItemSlider slider;
    public GUIHierarchyImage separator;
    /// <summary>
    /// When true, InitializeHierarchy adds a separator image under the row, sized by
    /// OnSkinSizeChange.
    /// </summary>
    public bool createSeparator = false;
    public bool visible = false;
    /// <summary>
    /// Only stored and returned here through SetParentPopupMenuItem and GetParentPopupMenuItem.
    /// </summary>
    protected GUIHierarchyPopupMenuItem parentPopupMenuItem;
    protected GUIHierarchyLayoutDefault layoutDefault;

    public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault)
    {
        layoutDefault = _layoutDefault;
    }
    public virtual GUIHierarchyLayoutDefault GetLayoutDefault()
    {
        return layoutDefault;
    }
    public override void Awake()
    {
        base.Awake();
    }
    public override void Start()
    {
        base.Start();
    }
    /// <summary>
    /// The per-frame order is base update, then button states, then the item struct's own Update,
    /// so buttons show the state held before that struct updates in the same frame.
    /// </summary>
    public override void Update()
    {
        base.Update();

        UpdateButtons();

        if (popupMenuTextItemData != null &&
            popupMenuTextItemData.popupMenuItemStruct != null)
        {
            popupMenuTextItemData.popupMenuItemStruct.Update();
        }
    }

    /// <summary>
    /// Every slot is passed even if null; UpdateButton skips null ones, so only the widgets
    /// InitializeHierarchy actually created are touched.
    /// </summary>
    public virtual void UpdateButtons()
    {
        UpdateButton(button);
        UpdateButton(iconButton);
        UpdateButton(iconLeftButton);
        UpdateButton(iconRightButton);
        UpdateButton(labelButton);
        UpdateButton(subMenuButton);
    }
    /// <summary>
    /// Two modes: a plain row (no submenu data, or submenu type None) sets any button to
    /// popupMenuItemStruct.GetState(), while a submenu row sets only Icon, IconLeft and IconRight
    /// buttons from state, iconLeftState and iconRightState, leaving Label and other types
    /// unchanged.
    /// </summary>
    public virtual void UpdateButton(GUIHierarchyPopupMenuItemButton button)
    {
        if (button != null)
        {
            if
            (
                popupMenuTextSubMenuItemData == null ||
                popupMenuTextSubMenuItemData.submenuItemStruct.type == SubmenuItemType.None
            )
            {
                if (popupMenuTextItemData != null)
                {
                    button.SetActiveState(popupMenuTextItemData.popupMenuItemStruct.GetState());
                }
            }
            else
            {
                if (popupMenuTextSubMenuItemData != null)
                {
                    switch (button.type)
                    {
                        case GUIHierarchyPopupMenuItemButtonType.Icon:
                            button.SetActiveState(popupMenuTextSubMenuItemData.submenuItemStruct.state);
                            break;
                        case GUIHierarchyPopupMenuItemButtonType.IconLeft:
                            button.SetActiveState(popupMenuTextSubMenuItemData.submenuItemStruct.iconLeftState);
                            break;
                        case GUIHierarchyPopupMenuItemButtonType.IconRight:
                            button.SetActiveState(popupMenuTextSubMenuItemData.submenuItemStruct.iconRightState);
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// True only while initialized is false, so ReadyToInitialize lets Initialize pass once, and
    /// only if InitializationAllowed also agrees.
    /// </summary>
    public override bool InitializationRequirementsMet()
    {
        return !initialized;
    }
    public override bool ReadyToInitialize()
    {
        return InitializationAllowed() && InitializationRequirementsMet();
    }
    /// <summary>
    /// Registers the child widgets and the wrapper, then subscribes to skin size changes and
    /// applies the manager's desired size right away so the separator is sized before the first
    /// change arrives.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        AddHierarchyElement(button);
        AddHierarchyElement(iconButton);
        AddHierarchyElement(iconLeftButton);
        AddHierarchyElement(iconRightButton);
        AddHierarchyElement(labelButton);
        AddHierarchyElement(subMenuButton);
        AddHierarchyElement(slider);

        AddHierarchyElement(separator);
        AddHierarchyElement(buttonWrapper);

        manager.SetSkinSizeChangeCallbackObject(this);
        OnSkinSizeChange(manager.desiredSkinSize);
    }
    public override void InitializeHierarchy()
    {
        // Builds the vertical column first; the button wrapper and separator become its children,
        // so the separator sits below the row of buttons.
        base.InitializeHierarchy();

        int state = 1;
        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        layoutGroupSettings.childAlignment = TextAnchor.UpperLeft;
        layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
        layoutGroupSettings.paddingMirror = true;
        layoutGroupSettings.childAlignmentMirror = true;
        layoutGroupSettings.childForceExpandWidth = true;
        SetVerticalLayoutGroup(layoutGroupSettings);

        if (state != 0)
        {
            if (!buttonWrapper) { buttonWrapper = manager.CreateGUIHierarchyElement("buttonWrapper", transform); }
            buttonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            // Rows with a submenu get no padding; others get 4 units on the right (RectOffset
            // takes left, right, top, bottom).
            if (popupMenuTextItemData.popupMenuItemStruct.hasSubmenu)
            {
                buttonWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
            }
            else
            {
                buttonWrapper.layoutGroupSettings.padding = new RectOffset(0, 4, 0, 0);
            }
            buttonWrapper.layoutGroupSettings.paddingMirror = true;
            buttonWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
            // A slider row does not stretch its children's height, so the slider keeps the 20-unit
            // height set in CreateSlider; other rows fill the wrapper's height.
            if (popupMenuTextItemData.popupMenuItemStruct.type == PopupMenuItemType.Slider)
            {
                buttonWrapper.layoutGroupSettings.childForceExpandHeight = false;
            }
            else
            {
                buttonWrapper.layoutGroupSettings.childForceExpandHeight = true;
            }
            buttonWrapper.SetHorizontalLayoutGroup(buttonWrapper.layoutGroupSettings);
        }

        if (popupMenuTextItemData != null && popupMenuTextItemData.popupMenuItemStruct != null)
        {
            // Top-level widgets are built only when this is not a submenu entry, so the switch
            // below never overwrites them.
            if (popupMenuTextSubMenuItemData == null || popupMenuTextSubMenuItemData.submenuItemStruct.type == SubmenuItemType.None)
            {
                if (popupMenuTextItemData.popupMenuItemStruct.type == PopupMenuItemType.Common)
                {
                    iconButton = CreateButton(GUIHierarchyPopupMenuItemButtonType.Icon, "_iconButton");
                    labelButton = CreateButton(GUIHierarchyPopupMenuItemButtonType.Label, "_labelButton");
                    if (popupMenuTextItemData.popupMenuItemStruct.hasSubmenu)
                    {
                        subMenuButton = CreateButton(GUIHierarchyPopupMenuItemButtonType.SubmenuIcon, "_subMenuButton");
                    }
                }
                if (popupMenuTextItemData.popupMenuItemStruct.type == PopupMenuItemType.Slider)
                {
                    iconButton = CreateButton(GUIHierarchyPopupMenuItemButtonType.Icon, "_iconButton");
                    slider = CreateSlider();
                }
            }
        }

        if (popupMenuTextSubMenuItemData != null)
        {
            switch (popupMenuTextSubMenuItemData.submenuItemStruct.type)
            {
                case SubmenuItemType.Common:
                    iconButton = CreateButton(GUIHierarchyPopupMenuItemButtonType.Icon, "_iconButton");
                    labelButton = CreateButton(GUIHierarchyPopupMenuItemButtonType.Label, "_labelButton");
                    break;
                case SubmenuItemType.DoubleIcon:
                    iconLeftButton = CreateButton(GUIHierarchyPopupMenuItemButtonType.IconLeft, "_iconLeftButton");
                    iconRightButton = CreateButton(GUIHierarchyPopupMenuItemButtonType.IconRight, "_iconRightButton");
                    labelButton = CreateButton(GUIHierarchyPopupMenuItemButtonType.Label, "_labelButton");
                    break;
                case SubmenuItemType.DoubleSizedIcon:
                    iconButton = CreateButton(GUIHierarchyPopupMenuItemButtonType.Icon, "_iconButton");
                    labelButton = CreateButton(GUIHierarchyPopupMenuItemButtonType.Label, "_labelButton");
                    break;
            }
            // The submenu entry whose id equals this literal starts with its state set to true
            // before the first frame.
            if (popupMenuTextSubMenuItemData.submenuItemStruct.id == "Texts_100")
            {
                popupMenuTextSubMenuItemData.submenuItemStruct.state = true;
            }
        }

        // The 1-unit heights here are the starting values; the OnSkinSizeChange call further down
        // replaces them.
        if (createSeparator == true)
        {
            separator = manager.CreateGUIHierarchyImage("separator", transform, "GUI Popup Menu Separator");
            separator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            separator.layoutElementSettings.minHeight = 1;
            separator.layoutElementSettings.preferredHeight = 1;
            separator.layoutElementSettings.flexibleWidth = 1;
            separator.SetLayoutElement(separator.layoutElementSettings);
        }

        // The array is built in a fixed sequence regardless of which widgets exist: button, icon,
        // left icon, right icon, label, slider, submenu arrow. For example, a Common row with a
        // submenu yields [iconButton, labelButton, subMenuButton], a DoubleIcon submenu entry
        // yields [iconLeftButton, iconRightButton, labelButton].
        GUIHierarchyElementRectTransformOrder order = new GUIHierarchyElementRectTransformOrder();
        order.elements = new GUIHierarchyElement[0];

        if (button != null)
        {
            order.elements = order.elements.Concat(new GUIHierarchyElement[] { button }).ToArray();
            // Each button reports clicks to this GameObject, which is how OnButtonClick gets
            // called with the pointer event and the button; the slider gets no click callback.
            button.SetClickCallbackObject(gameObject);
        }
        if (iconButton != null)
        {
            order.elements = order.elements.Concat(new GUIHierarchyElement[] { iconButton }).ToArray();
            if (iconId != "")
            {
                iconButton.iconId = iconId;
            }
            iconButton.SetClickCallbackObject(gameObject);
        }
        if (iconLeftButton != null)
        {
            order.elements = order.elements.Concat(new GUIHierarchyElement[] { iconLeftButton }).ToArray();
            iconLeftButton.SetClickCallbackObject(gameObject);
        }
        if (iconRightButton != null)
        {
            order.elements = order.elements.Concat(new GUIHierarchyElement[] { iconRightButton }).ToArray();
            iconRightButton.SetClickCallbackObject(gameObject);
        }
        if (labelButton != null)
        {
            order.elements = order.elements.Concat(new GUIHierarchyElement[] { labelButton }).ToArray();
            labelButton.SetClickCallbackObject(gameObject);
        }
        if (slider != null)
        {
            order.elements = order.elements.Concat(new GUIHierarchyElement[] { slider }).ToArray();
        }
        if (subMenuButton != null)
        {
            order.elements = order.elements.Concat(new GUIHierarchyElement[] { subMenuButton }).ToArray();
            subMenuButton.SetClickCallbackObject(gameObject);
        }

        AddRectTransformOrder(order);

        // Uses kGlobals.skinSize here, whereas Initialize uses manager.desiredSkinSize.
        OnSkinSizeChange(kGlobals.skinSize);

        AddHierarchyGraphic(button);
        AddHierarchyGraphic(iconButton);
        AddHierarchyGraphic(iconLeftButton);
        AddHierarchyGraphic(iconRightButton);
        AddHierarchyGraphic(labelButton);
        AddHierarchyGraphic(slider);
        AddHierarchyGraphic(subMenuButton);
        AddHierarchyGraphic(separator);
    }

    /// <summary>
    /// postFix only names the GameObject ("button" + postFix); the widget is parented to the
    /// wrapper when one exists so it joins the horizontal layout, otherwise to this row directly.
    /// </summary>
    public virtual GUIHierarchyPopupMenuItemButton CreateButton(GUIHierarchyPopupMenuItemButtonType type, string postFix)
    {
        GUIHierarchyPopupMenuItemButton result = manager.CreateUIElement
        (
            "button" + postFix,
            buttonWrapper != null ? buttonWrapper.transform : transform,
            null
        ).gameObject.AddComponent<GUIHierarchyPopupMenuItemButton>();
        // Reuses a Button already on the object before adding one, so a GameObject never ends up
        // with two Button components from this path.
        if (result.button == null)
        {
            result.button = result.gameObject.GetComponent<Button>();
            if (!result.button)
            {
                result.button = result.gameObject.AddComponent<Button>();
            }
        }
        if (result.button != null)
        {
            // Transition None turns off Unity's built-in tint or sprite swap on hover and press,
            // leaving the look to the button's own state handling.
            result.button.transition = UnityEngine.UI.Selectable.Transition.None;
        }
        result.SetItem(this);
        result.type = type;
        result.SetManager(manager);
        result.SetEmptyImage(true);
        return result;
    }
    /// <summary>
    /// Placed in the wrapper like the buttons; height 20 and handle width 10 are fixed here, and
    /// SetItem links the slider back to this row.
    /// </summary>
    public virtual GUIHierarchyPopupMenuItemSlider CreateSlider()
    {
        GUIHierarchyPopupMenuItemSlider result = manager.CreateUIElement(
            "slider",
            buttonWrapper != null ? buttonWrapper.transform : transform,
            null
        ).gameObject.AddComponent<GUIHierarchyPopupMenuItemSlider>();
        result.size.x = -1;
        result.size.y = 20;
        result.handleWidth = 10;
        result.SetItem(this);
        result.SetManager(manager);
        return result;
    }
    public virtual void SetParentPopupMenuItem(GUIHierarchyPopupMenuItem _parentPopupMenuItem)
    {
        parentPopupMenuItem = _parentPopupMenuItem;
    }
    public virtual GUIHierarchyPopupMenuItem GetParentPopupMenuItem()
    {
        return parentPopupMenuItem;
    }
    /// <summary>
    /// Does nothing when the row has no icon button or that button has no icon, for example on
    /// DoubleIcon rows, which only have left and right icons.
    /// </summary>
    public virtual void SetIconImageData(GUIHierarchyImageData imageData)
    {
        if (iconButton && iconButton.icon)
        {
            iconButton.icon.SetImageData(imageData);
        }
    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }
    public override void SetManager()
    {
        base.SetManager();
    }
    public override void SetupAutoLayout()
    {
        base.SetupAutoLayout();
    }
    /// <summary>
    /// Empty hook that UpdateAutoLayout calls before the base layout pass; subclasses can override
    /// it to adjust settings first.
    /// </summary>
    public virtual void BeforeUpdateAutoLayout()
    {
    }
    public override void UpdateAutoLayout()
    {
        BeforeUpdateAutoLayout();
        base.UpdateAutoLayout();
    }
    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        base.ForceUpdateAutoLayout(changeType);
    }
    public override void UpdateLayoutOrientation()
    {
        base.UpdateLayoutOrientation();
    }

    /// <summary>
    /// Collapses all three icon types into one Icon region for top-level rows; Label and
    /// SubmenuIcon map through, and any other type gives None.
    /// </summary>
    public virtual PopupMenuItemRegion GetPopupMenuItemRegion(GUIHierarchyPopupMenuItemButtonType type)
    {
        PopupMenuItemRegion result = PopupMenuItemRegion.None;
        switch (type)
        {
            case GUIHierarchyPopupMenuItemButtonType.Icon:
            case GUIHierarchyPopupMenuItemButtonType.IconLeft:
            case GUIHierarchyPopupMenuItemButtonType.IconRight:
                result = PopupMenuItemRegion.Icon;
                break;
            case GUIHierarchyPopupMenuItemButtonType.Label:
                result = PopupMenuItemRegion.Label;
                break;
            case GUIHierarchyPopupMenuItemButtonType.SubmenuIcon:
                result = PopupMenuItemRegion.SubmenuIcon;
                break;
        }
        return result;
    }
    /// <summary>
    /// Unlike GetPopupMenuItemRegion, keeps left and right icons apart and has no submenu-arrow
    /// region, so SubmenuIcon and other types give None.
    /// </summary>
    public virtual SubmenuItemRegion GetSubmenuItemRegion(GUIHierarchyPopupMenuItemButtonType type)
    {
        SubmenuItemRegion result = SubmenuItemRegion.None;
        switch (type)
        {
            case GUIHierarchyPopupMenuItemButtonType.Icon:
                result = SubmenuItemRegion.Icon;
                break;
            case GUIHierarchyPopupMenuItemButtonType.IconLeft:
                result = SubmenuItemRegion.IconLeft;
                break;
            case GUIHierarchyPopupMenuItemButtonType.IconRight:
                result = SubmenuItemRegion.IconRight;
                break;
            case GUIHierarchyPopupMenuItemButtonType.Label:
                result = SubmenuItemRegion.Label;
                break;
        }
        return result;
    }

    /// <summary>
    /// minHeight is the whole-number part of the skin size divided by the skin size, and
    /// preferredHeight is its inverse, with forcePixelValue set. For skinSize 2.5: minHeight 2 /
    /// 2.5 = 0.8, preferredHeight 1 / 2.5 = 0.4; for skinSize 2: minHeight 1, preferredHeight 0.5.
    /// </summary>
    public override void OnSkinSizeChange(float skinSize)
    {
        if (separator != null)
        {
            float myWidth = Mathf.Floor(skinSize);
            separator.layoutElementSettings.minHeight = myWidth / skinSize;
            separator.layoutElementSettings.preferredHeight = 1.0f / skinSize;
            separator.layoutElementSettings.forcePixelValue = true;
            separator.SetLayoutElement(separator.layoutElementSettings);
        }
    }
    /// <summary>
    /// Expects _params[0] to be the PointerEventData and _params[1] the clicked button, in the
    /// order the click callback passes them; a cast fails on any other types.
    /// </summary>
    public virtual void OnButtonClick(object[] _params)
    {
        int i = 0;
        PointerEventData eventdata = (PointerEventData)_params[0];
        GUIHierarchyButton button = (GUIHierarchyButton)_params[1];

        // Acts like a radio group: each entry in subMenuItems is set to true only when its id
        // equals this row's submenu id. With entries A, B, C and this row's id B, states become
        // false, true, false; entries sharing an id all become true. Nothing changes when this row
        // has no submenu data, and null entries are skipped.
        if (popupMenuTextItemData != null)
        {
            for (i = 0; i < popupMenuTextItemData.subMenuItems.Length; i++)
            {
                if (popupMenuTextItemData.subMenuItems[i] != null &&
                    popupMenuTextItemData.subMenuItems[i].submenuItemStruct != null &&
                    popupMenuTextSubMenuItemData != null &&
                    popupMenuTextSubMenuItemData.submenuItemStruct != null
                )
                {
                    popupMenuTextItemData.subMenuItems[i].submenuItemStruct.state = popupMenuTextItemData.subMenuItems[i].submenuItemStruct.id == popupMenuTextSubMenuItemData.submenuItemStruct.id;
                }
            }
        }
    }
}
