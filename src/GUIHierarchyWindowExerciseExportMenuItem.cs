/*
 * One menu row of the exercise export window. InitializeHierarchy builds the row's child buttons
 * and a separator line beneath it. Each frame, Update syncs the row's selection, active state and
 * visibility from either the tutorial control-button selection or the owning export window. The
 * window and menu references must be set through their setters before InitializeHierarchy and
 * Update run, because both dereference them. The type field decides which child buttons exist.
 * Rows that get a submenu button register with the window, and Update later shows that button only
 * while the matching submenu has items.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class GUIHierarchyWindowExerciseExportMenuItem : GUIHierarchyImage
{
    /// <summary>
    /// Backing data for the row. Its type is compared with the window's selected type, its state is
    /// pushed through SetState every frame, and its label and visibility are copied in at
    /// initialization.
    /// </summary>
    public WindowExerciseExportItem exerciseExportItem = new WindowExerciseExportItem();
    /// <summary>
    /// Chooses the layout and children. Generate and ControlButton rows get no icon or submenu
    /// button, and Quiz rows get no submenu button.
    /// </summary>
    public GUIHierarchyWindowExerciseExportMenuItemType type;
    /// <summary>
    /// Refreshed from exerciseExportItem.state on every Update. When false, SetState halves the
    /// icon and label alpha.
    /// </summary>
    public bool state;
    public bool visible;
    public bool selected;
    /// <summary>
    /// Update compares this with lastSubmenuExpanded and only pushes a change to subMenuButton's
    /// active state.
    /// </summary>
    public bool submenuExpanded;
    public GUIHierarchyButton iconButton;
    public GUIHierarchyButton labelButton;
    public GUIHierarchyButton subMenuButton;
    public GUIHierarchyElement menuItemWrapper;
    public GUIHierarchyElement endSeparatorWrapper;
    public GUIHierarchyImage endSeparator;
    /// <summary>
    /// When set with a non-empty id, selection follows the current tutorial control button instead
    /// of the window's selected type.
    /// </summary>
    public ControlButtonStruct controlButtonStruct; //tutorial controls
    protected GUIHierarchyWindowExerciseExport guiHierarchyWindowExerciseExport;
    protected GUIHierarchyWindowExerciseExportMenu guiHierarchyWindowExerciseExportMenu;
    /// <summary>
    /// Previous-frame copies of selected and submenuExpanded, so child buttons and separators are
    /// only touched when a value changes.
    /// </summary>
    protected bool lastSelected;
    protected bool lastSubmenuExpanded;
    /// <summary>
    /// Multiplier on the window visibility for icon, label and separator. It starts at 1 and
    /// nothing here changes it.
    /// </summary>
    protected float neededVisibility = 1f;
    /// <summary>
    /// Cached result of the window's GetSubMenu lookup. It is looked up again each frame until it
    /// returns non-null.
    /// </summary>
    protected GUIHierarchyWindowExerciseExport associatedSubMenu;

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

        UpdateMenuItem();

        // A Generate row's active state mirrors IsExportReady. SetActiveState is called only when
        // the two differ.
        if (guiHierarchyWindowExerciseExport != null && type == GUIHierarchyWindowExerciseExportMenuItemType.Generate && activeState != guiHierarchyWindowExerciseExport.IsExportReady())
        {
            SetActiveState(guiHierarchyWindowExerciseExport.IsExportReady());
        }

        // Tutorial matching takes priority, but only while a current control button exists.
        // Otherwise selection falls back to the window's selected type.
        if (controlButtonStruct != null && k.controlButtons.GetCurrentButton() != null && controlButtonStruct.id != "") //Tutorial controls
        {
            selected = k.controlButtons.GetCurrentButton().id == controlButtonStruct.id;
        }
        else if(exerciseExportItem != null && guiHierarchyWindowExerciseExport != null)
        {
            // Any row whose item type equals the window's selected type counts as selected, so two
            // rows sharing a type would both select.
            selected = guiHierarchyWindowExerciseExport.GetSelectedType() == exerciseExportItem.type;
        }

        if (selected != lastSelected)
        {
            if (iconButton != null) { iconButton.SetActiveState(selected); }
            if (labelButton != null) { labelButton.SetActiveState(selected); }

            // Generate and ControlButton rows keep their own image visibility. Other rows show
            // their image at the window's visibility when selected and hide it at 0 when not.
            if (type != GUIHierarchyWindowExerciseExportMenuItemType.Generate && type != GUIHierarchyWindowExerciseExportMenuItemType.ControlButton)
            {
                SetVisibility(selected ? guiHierarchyWindowExerciseExport.visibility : 0);
            }
            SetActiveState(selected);

            lastSelected = selected;

            // Separators depend on which row is selected, so the menu recomputes them after every
            // selection change.
            guiHierarchyWindowExerciseExportMenu.UpdateSelectionSeparators();
        }

        if (submenuExpanded != lastSubmenuExpanded)
        {
            if (subMenuButton != null) { subMenuButton.SetActiveState(submenuExpanded); }
            lastSubmenuExpanded = submenuExpanded;
        }

        // The separator keeps this value. For icon and label, the SetState call below overwrites
        // it in the same frame.
        if (iconButton != null) { iconButton.SetVisibility(neededVisibility * guiHierarchyWindowExerciseExport.visibility); }
        if (labelButton != null) { labelButton.SetVisibility(neededVisibility * guiHierarchyWindowExerciseExport.visibility); }
        if (endSeparator != null) { endSeparator.SetVisibility(neededVisibility * guiHierarchyWindowExerciseExport.visibility); }

        // SetState recomputes icon and label alpha from the item's state and the window's
        // visibility on every frame.
        SetState(exerciseExportItem.state);

        if (associatedSubMenu == null) { associatedSubMenu = guiHierarchyWindowExerciseExport.GetSubMenu(this); }
        // subMenuButton is null for ControlButton, Generate and Quiz rows, so this block only runs
        // for rows built with one.
        if (associatedSubMenu != null && associatedSubMenu.menu != null && subMenuButton != null)
        {
            //Show submenu button if there is any submenu buttons available
            if (associatedSubMenu.menu.menuItems.Length > 0 && !subMenuButton.gameObject.activeSelf)
            {
                subMenuButton.gameObject.SetActive(true);
            }

            //Hide submenu button if there is no submenu buttons available
            if (associatedSubMenu.menu.menuItems.Length == 0 && subMenuButton.gameObject.activeSelf)
            {
                subMenuButton.gameObject.SetActive(false);
            }
        }
    }

    public virtual bool GetVisible()
    {
        return visible;
    }

    public virtual void SetVisible(bool _visible)
    {
        visible = _visible;
    }

    public virtual bool GetState()
    {
        return state;
    }

    /// <summary>
    /// With window visibility 0.8, a true state gives icon and label 0.8 and a false state gives
    /// 0.4.
    /// </summary>
    public virtual void SetState(bool _state)
    {
        state = _state;

        float iconCutoutAlpha = state ? 1f * guiHierarchyWindowExerciseExport.visibility : 0.5f * guiHierarchyWindowExerciseExport.visibility;

        if (iconButton != null) { iconButton.SetVisibility(iconCutoutAlpha); }
        if (labelButton != null) { labelButton.SetVisibility(iconCutoutAlpha); }
    }

    /// <summary>
    /// Needs manager and guiHierarchyWindowExerciseExport already set, since it reads the window's
    /// menu to route clicks.
    /// </summary>
    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();

        string fontData;
        if (type == GUIHierarchyWindowExerciseExportMenuItemType.Generate) 
        {
            // A Generate row draws its own image, looked up by this id. The alpha is forced to 1
            // so the image is opaque whatever alpha the image data carries.
            id = "GUI Window Exercise Export Button Generate";
            manager.SetupGUIHierarchyImage(this);
            SetImageData(manager.GetImageData(id));
            Color imageColor = image.color;
            imageColor.a = 1f;
            image.color = imageColor;
        }

        // Rows are 38 high, ControlButton rows 30, and a flexible width of 1 lets every row
        // stretch across the menu.
        layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        layoutElementSettings.minHeight = 38f;
        if (type == GUIHierarchyWindowExerciseExportMenuItemType.ControlButton) {
            layoutElementSettings.minHeight = 30f;
        }
        layoutElementSettings.flexibleWidth = 1;
        SetLayoutElement(layoutElementSettings);

        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        layoutGroupSettings.childAlignmentMirror = true;
        SetHorizontalLayoutGroup(layoutGroupSettings);

        // If end separator wrapper is null, create new end separator wrapper
        if (endSeparatorWrapper == null)
        {
            // Created under the row's parent, so the separator sits beside the row in the menu
            // rather than inside it. An already assigned wrapper is reused.
            endSeparatorWrapper = manager.CreateGUIHierarchyElement("endSeparatorWrapper", rectTransform.parent);
        }

        endSeparatorWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        endSeparatorWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
        endSeparatorWrapper.layoutGroupSettings.paddingMirror = true;
        endSeparatorWrapper.SetHorizontalLayoutGroup(endSeparatorWrapper.layoutGroupSettings);

        // If end separator is null, create new end separator
        if (endSeparator == null)
        {
            endSeparator = manager.CreateGUIHierarchyImage("endSeparator", endSeparatorWrapper.rectTransform, "GUI Help Link");
        }
        endSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        endSeparator.layoutElementSettings.minHeight = 1;
        endSeparator.layoutElementSettings.flexibleWidth = 1;
        endSeparator.SetLayoutElement(endSeparator.layoutElementSettings);
        // With a vertical MinSize fit, the separator's height follows its minHeight, which
        // OnSkinSizeChange later rewrites.
        endSeparator.contentSizeFitter = endSeparator.gameObject.AddComponent<UnityEngine.UI.ContentSizeFitter>();
        endSeparator.contentSizeFitter.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.MinSize;
        endSeparator.contentSizeFitter.horizontalFit = UnityEngine.UI.ContentSizeFitter.FitMode.Unconstrained;
        guiHierarchyWindowExerciseExport.AddGraphicException(endSeparator);

        // Creates icon button
        if (type != GUIHierarchyWindowExerciseExportMenuItemType.ControlButton && type != GUIHierarchyWindowExerciseExportMenuItemType.Generate)
        {
            // The icon image id is built from the type name, so a Quiz row asks for "GUI Window
            // Exercise Export Item Icon Quiz". Clicks go to the window's menu object.
            iconButton = manager.CreateGUIHierarchyButton("iconButton", rectTransform, "", "GUI Window Exercise Export Item Icon " + type.ToString());
            iconButton.SetClickCallbackObject(guiHierarchyWindowExerciseExport.menu.gameObject);

            iconButton.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            iconButton.icon.layoutElementSettings.minWidth = 25f;
            iconButton.icon.layoutElementSettings.minHeight = 25f;
            iconButton.icon.SetLayoutElement(iconButton.icon.layoutElementSettings);

            iconButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            iconButton.layoutGroupSettings.padding = new RectOffset(5, 0, 0, 0);
            iconButton.layoutGroupSettings.paddingMirror = true;
            iconButton.layoutGroupSettings.childForceExpandHeight = true;
            iconButton.SetHorizontalLayoutGroup(iconButton.layoutGroupSettings);

            guiHierarchyWindowExerciseExport.AddGraphicException(iconButton);
        }

        // Creates label button
        labelButton = manager.CreateGUIHierarchyButton("labelButton", rectTransform, "", "");
        // Every type gets a label button, and its clicks go to the same menu object as the icon
        // and submenu buttons.
        labelButton.SetClickCallbackObject(guiHierarchyWindowExerciseExport.menu.gameObject);
        fontData = "";
        // Generate uses "Exercise Export Button" with no active font. ControlButton uses "label",
        // other rows use "Exercise Export Item", and both of these switch to the active-item font
        // when active.
        if (type == GUIHierarchyWindowExerciseExportMenuItemType.Generate) 
        {
            fontData = "Exercise Export Button";
        } 
        else 
        {
            if (type == GUIHierarchyWindowExerciseExportMenuItemType.ControlButton)
            {
                fontData = "label";
            } 
            else
            {
                fontData = "Exercise Export Item";
            }
            labelButton.SetActiveStateFontData("Exercise Export Item Active");    
        }
        labelButton.label = manager.CreateGUIHierarchyLabel("label_" + type.ToString(), labelButton.rectTransform, fontData);
        labelButton.label.UseCustomFontData();

        labelButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        labelButton.layoutElementSettings.flexibleWidth = 1;
        labelButton.layoutElementSettings.flexibleHeight = 1;
        labelButton.SetLayoutElement(labelButton.layoutElementSettings);

        labelButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        labelButton.layoutGroupSettings.padding = new RectOffset(5, 5, 0, 0);
        labelButton.layoutGroupSettings.paddingMirror = true;
        labelButton.layoutGroupSettings.childForceExpandWidth = true;
        labelButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        labelButton.layoutGroupSettings.childAlignmentMirror = true;
        // ControlButton labels are not stretched to full height, and their left padding rises from
        // 5 to 11.
        if (type != GUIHierarchyWindowExerciseExportMenuItemType.ControlButton)
        {
            labelButton.layoutGroupSettings.childForceExpandHeight = true;
        } else {
            labelButton.layoutGroupSettings.padding.left = 11; // add padding to left side of the control icon
        }
        labelButton.SetHorizontalLayoutGroup(labelButton.layoutGroupSettings);

        guiHierarchyWindowExerciseExport.AddGraphicException(labelButton);

        // Creates submenu button
        if (type != GUIHierarchyWindowExerciseExportMenuItemType.ControlButton && type != GUIHierarchyWindowExerciseExportMenuItemType.Generate && type != GUIHierarchyWindowExerciseExportMenuItemType.Quiz)
        {
            // Registering through AddSubMenu is what lets GetSubMenu find this row's submenu in
            // Update. The button starts active and is hidden there once its submenu has no items.
            subMenuButton = manager.CreateGUIHierarchyButton("subMenuButton", rectTransform, "", "GUI Window Exercise Export Submenu Icon");
            subMenuButton.SetClickCallbackObject(guiHierarchyWindowExerciseExport.menu.gameObject);
            subMenuButton.SetEmptyImage(true);

            subMenuButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            subMenuButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
            subMenuButton.layoutGroupSettings.childAlignmentMirror = true;
            subMenuButton.layoutGroupSettings.childForceExpandHeight = true;
            subMenuButton.SetHorizontalLayoutGroup(subMenuButton.layoutGroupSettings);

            subMenuButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            subMenuButton.layoutElementSettings.minWidth = 16;
            subMenuButton.layoutElementSettings.minHeight = 24;
            subMenuButton.SetLayoutElement(subMenuButton.layoutElementSettings);

            subMenuButton.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            subMenuButton.icon.layoutElementSettings.minWidth = 15f;
            subMenuButton.icon.layoutElementSettings.minHeight = 15f;
            subMenuButton.icon.SetLayoutElement(subMenuButton.icon.layoutElementSettings);

            subMenuButton.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            subMenuButton.iconPadding.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
            subMenuButton.iconPadding.layoutGroupSettings.paddingMirror = true;
            subMenuButton.iconPadding.SetHorizontalLayoutGroup(subMenuButton.iconPadding.layoutGroupSettings);

            guiHierarchyWindowExerciseExport.AddGraphicException(subMenuButton);

            guiHierarchyWindowExerciseExport.AddSubMenu(this);
        }

        // The label, state and visibility are copied only when the item has a label. Otherwise the
        // label keeps its empty creation value.
        if (exerciseExportItem != null && exerciseExportItem.label != null)
        {
            labelButton.label.label = exerciseExportItem.label;
            SetState(exerciseExportItem.state);
            SetVisible(exerciseExportItem.GetVisible());
        }

        // Applies the current skin size now, so the separator height is correct before any
        // skin-size callback arrives.
        OnSkinSizeChange(kGlobals.skinSize);

        // Fixes the child order as icon, label, then submenu. For types that skip the icon or
        // submenu button, those entries are null.
        GUIHierarchyElementRectTransformOrder elementGP = new GUIHierarchyElementRectTransformOrder();
        elementGP.elements = elementGP.elements.Concat(new GUIHierarchyElement[] { iconButton }).ToArray();
        elementGP.elements = elementGP.elements.Concat(new GUIHierarchyElement[] { labelButton }).ToArray();
        elementGP.elements = elementGP.elements.Concat(new GUIHierarchyElement[] { subMenuButton }).ToArray();
        AddRectTransformOrder(elementGP);
    }

    public virtual void UpdateMenuItem()
    {

    }

    public override void UpdateVisibility()
    {
    }

    public override bool InitializationRequirementsMet()
    {
        // The only requirement is that initialization has not already happened, which keeps
        // Initialize from running twice.
        return (!initialized);
    }

    public override bool ReadyToInitialize()
    {
        return (InitializationAllowed() && InitializationRequirementsMet());
    }

    public override void Initialize()
    {
        base.Initialize();

        // Registers the row for skin-size callbacks so OnSkinSizeChange keeps the separator height
        // in step.
        manager.SetSkinSizeChangeCallbackObject(this);

        AddHierarchyElement(iconButton);
        AddHierarchyElement(labelButton);
        AddHierarchyElement(subMenuButton);

        AddHierarchyGraphic(iconButton);
        AddHierarchyGraphic(labelButton);
        AddHierarchyGraphic(subMenuButton);
    }

    public virtual void ResetSubmenuExpanded()
    {
        submenuExpanded = false;
    }

    /// <summary>
    /// Asks the menu to reset expansion before setting this row's own flag, so that reset cannot
    /// clear the new value. Collapsing skips the menu entirely.
    /// </summary>
    public virtual void SetSubmenuExpanded(bool _submenuExpanded)
    {
        if (_submenuExpanded && guiHierarchyWindowExerciseExportMenu != null)
        {
            guiHierarchyWindowExerciseExportMenu.ResetSubmenuExpanded();
        }
        submenuExpanded = _submenuExpanded;
    }

    public override void SetManager(GUIHierarchyManager _manager)
    {
        // Stores the manager, then runs the parameterless overload for the base class setup.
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

    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        base.ForceUpdateAutoLayout(changeType);
    }

    public override void UpdateLayoutOrientation()
    {
        base.UpdateLayoutOrientation();
    }

    public virtual void SetGUIHierarchyWindowExerciseExport(GUIHierarchyWindowExerciseExport _guiHierarchyWindowExerciseExport)
    {
        this.guiHierarchyWindowExerciseExport = _guiHierarchyWindowExerciseExport;
    }

    public virtual void SetGUIHierarchyWindowExerciseExportMenu(GUIHierarchyWindowExerciseExportMenu _guiHierarchyWindowExerciseExportMenu)
    {
        this.guiHierarchyWindowExerciseExportMenu = _guiHierarchyWindowExerciseExportMenu;
    }


    /// <summary>
    /// The separator height is floor(skinSize) divided by skinSize, with forcePixelValue set. A
    /// skinSize of 1.5 gives 1/1.5 ≈ 0.667, 2 gives 1, and any size below 1 floors to 0, giving
    /// height 0.
    /// </summary>
    public override void OnSkinSizeChange(float skinSize)
    {
        if (endSeparator != null)
        {
            // Changes height of the border to floored height (max)
            float endSeparatorHeight = Mathf.Floor(skinSize);
            endSeparator.layoutElementSettings.minHeight = (endSeparatorHeight / skinSize);
            endSeparator.layoutElementSettings.forcePixelValue = true;
            endSeparator.SetLayoutElement(endSeparator.layoutElementSettings);
        }
    }
}
