/*
 * Adds a footer with left and right step buttons to a data window and ties them to a WindowPhases
 * component found on the custom window. Each frame, Update asks WindowPhases which buttons should
 * show and fades each button's visibility toward that state. A button is deactivated once its
 * visibility drops below 0.1 and reactivated above it. A click calls StepLeft or StepRight, but
 * only while that button is still meant to be visible, and the arrow glyphs swap between the
 * buttons for right-to-left text.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class GUIHierarchyWindowPhases : GUIHierarchyWindowData {

    public GUIHierarchyElement buttonLeftWrapper;
    public GUIHierarchyButton buttonLeft;

    public GUIHierarchyElement buttonRightWrapper;
    public GUIHierarchyButton buttonRight;

    /// <summary>
    /// InitializeHierarchy adds 10 to this value, giving a footer height of 35.
    /// </summary>
    float buttonHeight = 25;

    /// <summary>
    /// Fade targets, where 1 means shown and 0 hidden. They start at 1, so both buttons stay
    /// visible while no WindowPhases is attached.
    /// </summary>
    float leftButtonVisibility = 1;
    float rightButtonVisibility = 1;

    private WindowPhases windowPhases;

    public override void Awake()
    {
        base.Awake();
    }

    public virtual WindowPhases GetWindowPhases()
    {
        // Null until InitializeCustomWindow finds a WindowPhases component.
        return windowPhases;
    }

    public override void Start()
    {
        base.Start();
    }

    public override void AddContentData(int _contentIndex, string _title, string _rawtitle, WindowDataStruct[] _data)
    {
        base.AddContentData(_contentIndex, _title, _rawtitle, _data);

        // The glyphs are reapplied each time content data is added, but only when both buttons and
        // both labels exist. Under right-to-left text the right button gets « and the left button
        // gets ».
        if(buttonRight != null && buttonRight.label != null && buttonLeft != null && buttonLeft.label != null)
        {
			if (kService.data.IsRightToLeft())
			{
				buttonRight.label.label.SetText("«");              
                buttonLeft.label.label.SetText("»");               


            }
            else
			{
                buttonLeft.label.label.SetText("«");               
                buttonRight.label.label.SetText("»");              
            }
        }
    }

    public override void Update()
    {
        base.Update();

        if (windowPhases != null)
        {
            // The targets are refreshed from WindowPhases every frame, so any change in its state
            // starts a new fade.
            leftButtonVisibility = windowPhases.IsLeftButtonVisible() ? 1 : 0;
            rightButtonVisibility = windowPhases.IsRightButtonVisible() ? 1 : 0;
        }

        if (buttonLeft != null)
        {
            // Each frame moves visibility a fraction dt×5 of the way to the target. At 60 frames
            // per second that is about 0.083, so a fade from 1 falls below 0.1 after roughly 27
            // frames, about 0.44 s. A frame longer than 0.2 s clamps the fraction to 1 and jumps
            // straight to the target.
            buttonLeft.visibility = Mathf.Lerp(buttonLeft.visibility, leftButtonVisibility, Time.deltaTime * 5f);

            // Visibility keeps being updated here while the button is inactive, so the button
            // comes back once a rising fade passes 0.1.
            if (buttonLeft.visibility < 0.1f)
            {
                if (buttonLeft.gameObject.activeSelf)
                {
                    buttonLeft.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!buttonLeft.gameObject.activeSelf)
                {
                    buttonLeft.gameObject.SetActive(true);
                }
            }
        }

        if (buttonRight != null)
        {
            buttonRight.visibility = Mathf.Lerp(buttonRight.visibility, rightButtonVisibility, Time.deltaTime * 5f);

            if (buttonRight.visibility < 0.1f)
            {
                if(buttonRight.gameObject.activeSelf)
                {
                    buttonRight.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!buttonRight.gameObject.activeSelf)
                {
                    buttonRight.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// True only until initialized, so ReadyToInitialize turns false after the first
    /// initialization.
    /// </summary>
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
        base.Initialize();

        AddHierarchyElement(buttonLeftWrapper);
        AddHierarchyElement(buttonRightWrapper);
    }

    public override void InitializeCustomWindow()
    {
        base.InitializeCustomWindow();
        if(customWindow)
        {
            // Fetched only when a custom window exists; otherwise windowPhases stays null, which
            // Update checks for.
            windowPhases = customWindow.gameObject.GetComponent<WindowPhases>();
            windowPhases.SetGUIHierarchyWindowPhases(this);
        }
    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();

        // The cast truncates buttonHeight, so 25 gives a footer of 35, leaving 10 units beyond the
        // buttons.
        footerHeight = ((int)(buttonHeight) + 10);
        footer.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        footer.layoutElementSettings.minWidth = newWidth;
        footer.layoutElementSettings.minHeight = footerHeight;
        footer.layoutElementSettings.preferredHeight = footerHeight;

        footer.SetLayoutElement(footer.layoutElementSettings);

        // Without footerContent no buttons are built, and Update, AddContentData and OnButtonClick
        // then find no buttons of their own to act on.
        if (footerContent != null)
        {
            //------------------------------------------
            if (buttonLeftWrapper == null)
            {
                buttonLeftWrapper = manager.CreateGUIHierarchyElement("buttonLeftWrapper", footerContent.transform);
            }
            
            // Each wrapper and button is created only when it is not already assigned, but its
            // layout is reapplied on every run.
            buttonLeftWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

            buttonLeftWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            // Padding is 5 left, 5 right, 0 top and 5 bottom. The left wrapper aligns its button
            // to the middle left and the right wrapper aligns its button to the middle right.
            buttonLeftWrapper.layoutGroupSettings.padding = new RectOffset(5, 5, 0, 5);
            buttonLeftWrapper.layoutGroupSettings.paddingMirror = true;
            buttonLeftWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
            buttonLeftWrapper.layoutGroupSettings.childAlignmentMirror = true;

            buttonLeftWrapper.SetHorizontalLayoutGroup(buttonLeftWrapper.layoutGroupSettings);
            //------------------------------------------
            if (buttonLeft == null)
            {
                buttonLeft = manager.CreateGUIHierarchyButton("buttonLeft", buttonLeftWrapper.transform, "GUI Button", "");
            }
            
            buttonLeft.CreateRectTransformData(TextAnchor.UpperLeft, new Vector2(85, 0f));

            buttonLeft.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            // Each button prefers 80 by 25 units and keeps a minimum height of 25, the same figure
            // as buttonHeight, though set separately.
            buttonLeft.layoutElementSettings.minHeight = 25;
            buttonLeft.layoutElementSettings.preferredWidth = 80;
            buttonLeft.layoutElementSettings.preferredHeight = 25;

            buttonLeft.SetLayoutElement(buttonLeft.layoutElementSettings);

            buttonLeft.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            buttonLeft.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
            buttonLeft.layoutGroupSettings.childAlignmentMirror = true;

            buttonLeft.SetHorizontalLayoutGroup(buttonLeft.layoutGroupSettings);

            // A new label is created under the button on every run, before Initialize is called on
            // the button.
            buttonLeft.label = manager.CreateGUIHierarchyLabel("buttonLeftLabel", buttonLeft.transform, "label");

            buttonLeft.Initialize();

            // This window's GameObject is set as the click callback object; OnButtonClick tells
            // the two buttons apart by reference.
            buttonLeft.SetClickCallbackObject(gameObject);

			//------------------------------------------
			if (buttonRightWrapper == null)
            {
                buttonRightWrapper = manager.CreateGUIHierarchyElement("buttonRightWrapper", footerContent.transform);
            }
            
            buttonRightWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

            buttonRightWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            buttonRightWrapper.layoutGroupSettings.padding = new RectOffset(5, 5, 0, 5);
            buttonRightWrapper.layoutGroupSettings.paddingMirror = true;
            buttonRightWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
            buttonRightWrapper.layoutGroupSettings.childAlignmentMirror = true;

            buttonRightWrapper.SetHorizontalLayoutGroup(buttonRightWrapper.layoutGroupSettings);

            //------------------------------------------
            if (buttonRight == null)
            {
                buttonRight = manager.CreateGUIHierarchyButton("buttonRight", buttonRightWrapper.transform, "GUI Button", "");
            }
            
            buttonRight.CreateRectTransformData(TextAnchor.UpperRight, new Vector2(85f, 0f));

            buttonRight.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            buttonRight.layoutElementSettings.minHeight = 25;
            buttonRight.layoutElementSettings.preferredWidth = 80;
            buttonRight.layoutElementSettings.preferredHeight = 25;

            buttonRight.SetLayoutElement(buttonRight.layoutElementSettings);

            buttonRight.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            buttonRight.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
            buttonRight.layoutGroupSettings.childAlignmentMirror = true;

            buttonRight.SetHorizontalLayoutGroup(buttonRight.layoutGroupSettings);

            buttonRight.label = manager.CreateGUIHierarchyLabel("buttonRightLabel", buttonRight.transform, "label");

            buttonRight.Initialize();

			// The same glyph choice as in AddContentData, made here as soon as both labels exist.
			if (kService.data.IsRightToLeft())
			{
				buttonRight.label.label.SetText("«");
                buttonLeft.label.label.SetText("»");
            }
			else
			{
                buttonLeft.label.label.SetText("«");
                buttonRight.label.label.SetText("»");
            }
            //------------------------------------------

            buttonRight.SetClickCallbackObject(gameObject);

            // Both buttons and both labels are appended to graphicExceptions each time this method
            // runs.
            graphicExceptions = graphicExceptions.Concat(new GUIHierarchyGraphic[] { buttonRight }).ToArray();
            graphicExceptions = graphicExceptions.Concat(new GUIHierarchyGraphic[] { buttonRight.label }).ToArray();

            graphicExceptions = graphicExceptions.Concat(new GUIHierarchyGraphic[] { buttonLeft }).ToArray();
            graphicExceptions = graphicExceptions.Concat(new GUIHierarchyGraphic[] { buttonLeft.label }).ToArray();
        }
    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    public override void SetContentWidth(float _newWidth, float _columnWidth1, float _columnWidth2)
    {
        // The stored newWidth is compared before base.SetContentWidth runs, so the footer's
        // minimum width changes only when the width differs.
        if (newWidth != _newWidth)
        {
            if(footer != null)
            {
                footer.layoutElementSettings.minWidth = _newWidth;
                footer.SetLayoutElement(footer.layoutElementSettings);
            }
        }

        base.SetContentWidth(_newWidth, _columnWidth1, _columnWidth2);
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
    }

    public override void EndContentChange()
    {
        base.EndContentChange();
    }

    public override void OnButtonClick(object[] _params)
    {
        base.OnButtonClick(_params);

        // _params holds the pointer event at index 0 and the clicked button at index 1; either
        // cast throws if a different type is passed.
        UnityEngine.EventSystems.PointerEventData eventData = (UnityEngine.EventSystems.PointerEventData)_params[0];
        GUIHierarchyButton guiHierarchyButton = ((GUIHierarchyButton)_params[1]);

        if(guiHierarchyButton == buttonLeft)
        {
            // A button stays active and clickable while it fades out, so visibility is checked
            // again before stepping, and a click on a button being hidden does nothing.
            if (windowPhases.IsLeftButtonVisible())
            {
                windowPhases.StepLeft();
            }
        }

        if (guiHierarchyButton == buttonRight)
        {
            if (windowPhases.IsRightButtonVisible())
            {
                windowPhases.StepRight();
            }
        }
    }
}
