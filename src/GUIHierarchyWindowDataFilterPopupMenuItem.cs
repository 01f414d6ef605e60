/*
 * Builds one entry of a data-filter popup menu: a toggle button placed inside a button wrapper,
 * next to the inherited item buttons, with clicks on the toggle, icon or label sent to the owning
 * filter menu. InitializeHierarchy creates and sizes the toggle, runs the base hierarchy setup,
 * then lists the present buttons in a single display order and points the clickable ones back at
 * this game object. Initialize registers the toggle as both an element and a graphic, and
 * UpdateButtons copies the item's stored state onto the toggle. OnButtonClick forwards to the menu
 * given through SetGUIHierarchyWindowDataFilterPopupMenu.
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

[Serializable]
public class GUIHierarchyWindowDataFilterPopupMenuItem : GUIHierarchyPopupMenuItem
{
    /// <summary>
    /// Created in InitializeHierarchy; its active state follows the item's popupMenuItemStruct
    /// state through UpdateButton.
    /// </summary>
    public GUIHierarchyButton toggleButton;
    protected GameObject clickCallbackObject;
    /// <summary>
    /// Receives ClickItem(this) from OnButtonClick.
    /// </summary>
    protected GUIHierarchyWindowDataFilterPopupMenu guiHierarchyWindowDataFilterPopupMenu;

    public override void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault)
    {
        layoutDefault = _layoutDefault;
    }
    public override GUIHierarchyLayoutDefault GetLayoutDefault()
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
    public override void Update()
    {
        base.Update();
    }
    public override void UpdateButtons()
    {
        UpdateButton(toggleButton);
    }
    /// <summary>
    /// Null buttons are skipped, so UpdateButtons can run before InitializeHierarchy has created
    /// the toggle.
    /// </summary>
    public virtual void UpdateButton(GUIHierarchyButton button)
    {
        if (button != null)
        {
            button.SetActiveState(popupMenuTextItemData.popupMenuItemStruct.GetState());
        }
    }
    public override bool InitializationRequirementsMet()
    {
        // Requirements count as met only while the item is not yet initialized; ReadyToInitialize
        // also needs InitializationAllowed.
        return !initialized;
    }
    public override bool ReadyToInitialize()
    {
        return InitializationAllowed() && InitializationRequirementsMet();
    }
    public override void Initialize()
    {
        base.Initialize();
        
        // The toggle is registered after the base initialization, both as a hierarchy element and
        // as a graphic.
        AddHierarchyElement(toggleButton);
        AddHierarchyGraphic(toggleButton);
    }
    public override void InitializeHierarchy()
    {
        // A wrapper is created only if none exists, so the toggle goes into any wrapper already
        // present.
        if (!buttonWrapper)
        {
            buttonWrapper = manager.CreateGUIHierarchyElement("buttonWrapper", transform);
        }

        RectTransform toggleButtonRect = manager.CreateUIElement("toggleButton", buttonWrapper.transform);
        toggleButton = toggleButtonRect.gameObject.AddComponent<GUIHierarchyButton>();
        // The button returned by SetupGUIHierarchyButton replaces the reference, so later settings
        // apply to that instance.
        toggleButton = manager.SetupGUIHierarchyButton(toggleButton, "", "GUI Settings Toggle Icon");
        toggleButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        toggleButton.layoutGroupSettings.padding = new RectOffset(5, 2, 0, 0);
        toggleButton.layoutGroupSettings.paddingMirror = true;
        toggleButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        toggleButton.layoutGroupSettings.childAlignmentMirror = true;
        toggleButton.SetHorizontalLayoutGroup(toggleButton.layoutGroupSettings);
        toggleButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        // Keeps the row at least 25 high, matching the 25 by 25 preferred size given to the icon
        // below.
        toggleButton.layoutElementSettings.minHeight = 25;
        toggleButton.SetLayoutElement(toggleButton.layoutElementSettings);
        toggleButton.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        toggleButton.icon.layoutElementSettings.preferredWidth = 25;
        toggleButton.icon.layoutElementSettings.preferredHeight = 25;
        toggleButton.icon.SetLayoutElement(toggleButton.icon.layoutElementSettings);

        // The inherited buttons checked below are read only after this base call.
        base.InitializeHierarchy();

        // The array is emptied here, so it starts afresh before the single order built below is
        // added.
        rectTransformOrder = new GUIHierarchyElementRectTransformOrder[] { };
        GUIHierarchyElementRectTransformOrder order = new GUIHierarchyElementRectTransformOrder();
        order.elements = new GUIHierarchyElement[] { };
        // Order is toggle, icon, icon left, icon right, label, slider, sub menu, and null buttons
        // are left out; with only the toggle, icon and label present the result is [toggle, icon,
        // label].
        if (toggleButton != null)
        {
            order.elements = order.elements.Concat(new GUIHierarchyElement[] { toggleButton }).ToArray();
        }
        if (iconButton != null)
        {
            order.elements = order.elements.Concat(new GUIHierarchyElement[] { iconButton }).ToArray();
            // An empty iconId leaves the icon button's own id unchanged.
            if (iconId != "")
            {
                iconButton.iconId = iconId;
            }
        }
        if (iconLeftButton != null)
        {
            order.elements = order.elements.Concat(new GUIHierarchyElement[] { iconLeftButton }).ToArray();
        }
        if (iconRightButton != null)
        {
            order.elements = order.elements.Concat(new GUIHierarchyElement[] { iconRightButton }).ToArray();
        }
        if (labelButton != null)
        {
            order.elements = order.elements.Concat(new GUIHierarchyElement[] { labelButton }).ToArray();
        }
        if (slider != null)
        {
            order.elements = order.elements.Concat(new GUIHierarchyElement[] { slider }).ToArray();
        }
        if (subMenuButton != null)
        {
            order.elements = order.elements.Concat(new GUIHierarchyElement[] { subMenuButton }).ToArray();
        }
        AddRectTransformOrder(order);

        // These three buttons report clicks to this game object, which handles them in
        // OnButtonClick.
        toggleButton.SetClickCallbackObject(gameObject);
        iconButton.SetClickCallbackObject(gameObject);
        labelButton.SetClickCallbackObject(gameObject);
    }
    public override void OnButtonClick(object[] _params)
    {
        // _params must hold the pointer event at index 0 and the clicked button at index 1; the
        // casts throw on other types.
        PointerEventData eventData = (PointerEventData)_params[0];
        GUIHierarchyButton clickedButton = (GUIHierarchyButton)_params[1];

        // Clicks from the slider, sub menu or side icon buttons are ignored here.
        if (clickedButton == toggleButton || clickedButton == iconButton || clickedButton == labelButton)
        {
            guiHierarchyWindowDataFilterPopupMenu.ClickItem(this);
        }
    }
    public virtual void SetGUIHierarchyWindowDataFilterPopupMenu(GUIHierarchyWindowDataFilterPopupMenu _guiHierarchyWindowDataFilterPopupMenu)
    {
        guiHierarchyWindowDataFilterPopupMenu = _guiHierarchyWindowDataFilterPopupMenu;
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
    public override void BeforeUpdateAutoLayout()
    {
    }
    public override void UpdateAutoLayout()
    {
        // The hook is empty in this class and runs before the base layout pass.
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
}
