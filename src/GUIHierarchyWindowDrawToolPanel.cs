/*
 * Builds a bottom-left draw tool panel that holds either a grid of palette color buttons or one
 * row of line width buttons, depending on type. Awake fixes the panel behaviour so it cannot be
 * closed, dragged or scrolled. InitializationRequirementsMet lets initialization run once, after a
 * manager exists. InitializeHierarchy then lays out the header and body and creates the buttons
 * inside horizontal wrapper elements. Showing the panel hides whatever panel is set as its
 * neighbour, and most of the remaining overrides simply defer to the base window.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;

[Serializable]
public class GUIHierarchyWindowDrawToolPanel : GUIHierarchyWindow, IDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// Selects which buttons InitializeHierarchy builds: Color builds the palette grid, Line builds
    /// the width row, and any other value builds no buttons.
    /// </summary>
    public GUIHierarchyWindowDrawToolPanelType type;
    /// <summary>
    /// CreateColorButton and CreateLineButton call CreateDrawToolButton on this object, so it has
    /// to be assigned before InitializeHierarchy creates the buttons.
    /// </summary>
    public GUIHierarchyWindowDrawTool guiHierarchyDrawTool;
    /// <summary>
    /// Panel that is hidden whenever this one is shown; leave it null when there is no such panel.
    /// </summary>
    public GUIHierarchyWindowDrawToolPanel neighbour;

    /// <summary>
    /// Wrappers are appended in creation order. Each new wrapper is named with the array length at
    /// the time it is created, so the first one is horizontalWrapper_0.
    /// </summary>
    public GUIHierarchyElement[] horizontalWrappers = new GUIHierarchyElement[0];
    /// <summary>
    /// Holds every button this panel creates, in creation order. Button names use the length before
    /// the append, and SetBrushSizeByLineWidthIndex indexes straight into this array.
    /// </summary>
    public GUIHierarchyButton[] buttons = new GUIHierarchyButton[0];

    /// <summary>
    /// Index of the button marked active by the last SetBrushSizeByLineWidthIndex call. It starts
    /// at 0, so on a fresh panel CreateLineButtons activates the first button.
    /// </summary>
    private int brushIndex;

    public override void Awake()
    {
        //Assign some default window settings.
        base.Awake();

        //Assigns default reference state settings.
        adjustWindowAlignment = false;
        // Together with the settings below, this fixes the panel's place in the layout: it cannot
        // scroll, close or be dragged, and it is typed as a panel rather than a normal window.
        scrollableContent = false;

        //Assigns default property settings.
        closable = false;
        draggable = false;
        windowType = WindowType.Panel;
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        //Update the base draggable GUI window.
        base.Update();
    }

    public override void Show()
    {
        base.Show();

        //If the neighbour was already visible, then hide it.
        if (neighbour != null)
        {
            // Runs after base.Show, so the neighbour is hidden once this panel is already visible.
            neighbour.Hide();
        }
    }

    public override void Hide()
    {
        base.Hide();
    }

    public override void UpdateSprite()
    {
        //Updates the base GUI element window properties.
        base.UpdateSprite();
    }

    public override bool InitializationRequirementsMet()
    {
        // Initialization happens at most once, and only after manager is available, because wrapper
        // creation depends on it.
        return !initialized && manager != null;
    }

    public override bool ReadyToInitialize()
    {
        // Both conditions must hold before initialization can run.
        return InitializationAllowed() && InitializationRequirementsMet();
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    #region Initialization System

    //Initialization functions.
    public override void InitializeCustomWindow()
    {
        //Base class.
        base.InitializeCustomWindow();
    }

    public override void GetElementImageSettings()
    {
        base.GetElementImageSettings();

        //Sets the background element images.
        headerImageId = "GUI Submenu Top";
        bodyImageId = "GUI Submenu Body";
        footerImageId = "GUI Submenu Bottom";
    }

    public override void SetupContentWrapperPadding()
    {
        //Set to none for all.
        contentWrapperPadding = new RectOffset(0, 0, 0, 0);
    }

    public override void SetupCoreLayoutGroupSettings()
    {
        // RectOffset arguments are left, right, top and bottom. The header gets 7 on top, the
        // footer gets 5 on every side, and the body gets no vertical padding.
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

    public virtual void CreateColorButtons()
    {
        // Puts at most totalAllowed colors in each row. With 12 colors, the loop creates three
        // wrappers holding 5, 5 and 2 buttons. With no colors, it creates no wrapper at all.
        int columnIndex = 0;
        int colorIndex = 0;
        int totalAllowed = 5;

        GUIHierarchyElement wrapper = null;

        for (; colorIndex < k.drawTool.colors.Length; colorIndex++)
        {
            // Once a row is full, clearing wrapper makes the next pass start a new row.
            if (columnIndex >= totalAllowed)
            {
                columnIndex = 0;
                wrapper = null;
            }

            if (wrapper == null)
            {
                wrapper = CreateHorizontalWrapper();
                horizontalWrappers = horizontalWrappers.Concat(new GUIHierarchyElement[] {
                    wrapper
                }).ToArray();
            }

            CreateColorButton(k.drawTool.colors[colorIndex], wrapper);

            columnIndex++;
        }
    }

    public virtual void CreateColorButton(Color color, GUIHierarchyElement wrapper)
    {
        // With no buttons yet, the first one is named color_button_0 and measures 20 by 20.
        GUIHierarchyButton button = guiHierarchyDrawTool.CreateDrawToolButton("color_button_" + buttons.Length, "GUI Draw Palette Color", wrapper.transform, new Vector2(20, 20));

        // Initialize is called before iconPadding and icon are set up below; this order is kept
        // throughout the file.
        button.Initialize();

        button.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        button.iconPadding.layoutGroupSettings.padding = new RectOffset(5, 5, 5, 5);
        button.iconPadding.layoutGroupSettings.paddingMirror = true;
        button.iconPadding.SetHorizontalLayoutGroup(button.iconPadding.layoutGroupSettings);

        //Set the color.
        button.icon.image.color = color;

        //Add to buttons array.
        buttons = buttons.Concat(new GUIHierarchyButton[] {
            button
        }).ToArray();
    }

    public virtual void CreateLineButtons()
    {
        int lineButtonIndex = 0;
        // One sprite id per button. Button i is created from entry i, so a brush index of i
        // selects the button built from lineLens[i].
        string[] lineLens = new string[] {
            "GUI Draw Line Width Panel 15",
            "GUI Draw Line Width Panel 25",
            "GUI Draw Line Width Panel 50",
            "GUI Draw Line Width Panel 75",
            "GUI Draw Line Width Panel 100"
        };

        // Adds a single wrapper for the whole row. When the array started empty, index 0 below is
        // that new wrapper.
        horizontalWrappers = horizontalWrappers.Concat(new GUIHierarchyElement[] {
            CreateHorizontalWrapper()
        }).ToArray();

        for (lineButtonIndex = 0; lineButtonIndex < lineLens.Length; lineButtonIndex++)
        {
            CreateLineButton(lineLens[lineButtonIndex], horizontalWrappers[0]);
        }

        // Highlights the stored brush index, which is the first button unless an earlier call
        // changed it.
        SetBrushSizeByLineWidthIndex(brushIndex);
    }

    public virtual void CreateLineButton(string name, GUIHierarchyElement wrapper)
    {
        // Line buttons are 29 by 36 and are named line_button_N, where N is the number of buttons
        // already created.
        GUIHierarchyButton button = guiHierarchyDrawTool.CreateDrawToolButton("line_button_" + buttons.Length, name, wrapper.transform, new Vector2(29, 36));

        button.Initialize();

        button.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        button.iconPadding.layoutGroupSettings.padding = new RectOffset(4, 4, -4, -4);
        button.iconPadding.layoutGroupSettings.paddingMirror = true;
        button.iconPadding.SetHorizontalLayoutGroup(button.iconPadding.layoutGroupSettings);

        //Add to buttons array.
        buttons = buttons.Concat(new GUIHierarchyButton[] {
            button
        }).ToArray();
    }

    public virtual GUIHierarchyElement CreateHorizontalWrapper()
    {
        // The wrapper is parented to contentWrapper and named after the current wrapper count.
        GUIHierarchyElement wrapper = manager.CreateGUIHierarchyElement("horizontalWrapper_" + horizontalWrappers.Length, contentWrapper.rectTransform);
        wrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // Buttons are packed from the left, while flexibleWidth 1 below lets the wrapper stretch
        // across the body.
        wrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        wrapper.layoutGroupSettings.childAlignmentMirror = true;

        wrapper.SetHorizontalLayoutGroup(wrapper.layoutGroupSettings);

        wrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        wrapper.layoutElementSettings.flexibleWidth = 1f;
        wrapper.SetLayoutElement(wrapper.layoutElementSettings);

        // Registers the wrapper with this window as one of its hierarchy elements.
        AddHierarchyElement(wrapper);

        return wrapper;
    }

    /// <summary>
    /// Makes exactly one button active when index is in range and deactivates all the others. For
    /// example, index 2 with five buttons activates the third. A negative index, or one at or above
    /// buttons.Length, leaves every button inactive.
    /// </summary>
    public virtual void SetBrushSizeByLineWidthIndex(int index)
    {
        int brushButtonIndex;

        // The index is stored even when it is out of range, so a later CreateLineButtons call
        // reapplies it.
        brushIndex = index;

        for (brushButtonIndex = 0; brushButtonIndex < buttons.Length; brushButtonIndex++)
        {
            if (index == brushButtonIndex)
            {
                buttons[brushButtonIndex].SetActiveState(true);
            }
            else
            {
                buttons[brushButtonIndex].SetActiveState(false);
            }
        }
    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();

        // Anchors the panel to the bottom left, offset by one unit on each axis.
        horizontalAlign = HorizontalAlign.Left;
        verticalAlign = VerticalAlign.Bottom;

        horizontalOffset = -1;
        verticalOffset = -1;

        //Customizes the header.
        header.layoutElementSettings = header.GetBaseLayoutElement();
        // Keeps the header a thin 6-unit strip, since the panel has no title content.
        header.layoutElementSettings.minHeight = 6;
        header.layoutElementSettings.preferredHeight = 6;
        header.SetLayoutElement(header.layoutElementSettings);

        //Customize the body.
        bodyContent.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        bodyContent.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
        bodyContent.layoutGroupSettings.paddingMirror = true;
        // Forcing child width to expand makes every horizontal wrapper span the full body.
        bodyContent.layoutGroupSettings.childForceExpandWidth = true;

        bodyContent.SetVerticalLayoutGroup(bodyContent.layoutGroupSettings);

        //Assigned from base initialization.
        switch (type)
        {
            // Buttons are created only after the header and body layouts above are in place,
            // because the wrappers are added into this content.
            case GUIHierarchyWindowDrawToolPanelType.Color:
                CreateColorButtons();
                break;

            case GUIHierarchyWindowDrawToolPanelType.Line:
                CreateLineButtons();
                break;
        }
    }

    public override void SetManager()
    {
        //Base class.
        base.SetManager();
    }

    #endregion

    #region Auto Layout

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

    #endregion

    #region Animation Changes

    public override void UpdateAnimationStates()
    {
        base.UpdateAnimationStates();
    }

    #endregion

    #region Content Change System

    public override void StartContentChange()
    {
        base.StartContentChange();
    }

    public override void DoContentChange()
    {
        base.DoContentChange();
    }

    public override void EndContentChange()
    {
        base.EndContentChange();
    }

    #endregion

    #region Callback Event Handlers

    public override void OnButtonClick(object[] _params)
    {
        base.OnButtonClick(_params);

        // _params is expected to hold the pointer event at index 0 and the clicked button at index
        // 1. An element of any other type makes the cast throw InvalidCastException.
        PointerEventData eventData = (PointerEventData)_params[0];
        GUIHierarchyButton button = (GUIHierarchyButton)_params[1];
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
    }

    #endregion
}
