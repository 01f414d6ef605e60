/*
 * Builds and runs a quiz window for a drag-and-drop exercise. It adds a collapsible help section
 * under the quiz content: two separators, an expand button with an icon, and a help label. It also
 * replaces the footer with a two-column score row. InitializeCustomWindow links this window with
 * the WindowDragAndDrop component on the custom window, which supplies the help sprites, the label
 * texts and the help-visible state. InitializeHierarchy builds the elements, Initialize registers
 * them, and Update polls the component each frame so the help label follows its state. Clicking
 * the expand button asks the component to switch help, which closes that loop.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class GUIHierarchyWindowDragAndDrop : GUIHierarchyWindowQuiz
{
    public GUIHierarchyButton expandButton;
    public GUIHierarchyImage separator1;
    public GUIHierarchyImage separator2;

    public GUIHierarchyLabel helpLabel;
    public GUIHierarchyElement helpLabelWrapper;

    public GUIHierarchyElement expandButtonIconWrapper;

    /// <summary>
    /// Last help state read from windowDragAndDrop. Update compares against it so UpdateHelp runs
    /// only when the state changes, not on every frame.
    /// </summary>
    public bool helpVisible = false;

    public WindowDragAndDrop windowDragAndDrop;

    public override void Awake()
	{
		base.Awake();

        // Assigned after base.Awake, so whatever the base sets, this variant ends with the
        // show-questions button turned off.
        useShowQuestionsButton = false;
	}

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();

        // Polls the component every frame, so it relies on windowDragAndDrop having been assigned
        // in InitializeCustomWindow. Example: help goes from hidden to shown, helpVisible becomes
        // true, and UpdateHelp activates the wrapper once.
        if (helpVisible != windowDragAndDrop.IsHelpVisible())
        {
            helpVisible = windowDragAndDrop.IsHelpVisible();

            UpdateHelp();
        }
    }

    /// <summary>
    /// Makes the help wrapper's active state match helpVisible. SetActive is called only when the
    /// state differs, and with no wrapper (help section not built) nothing happens.
    /// </summary>
    public virtual void UpdateHelp()
    {
        if (helpLabelWrapper != null)
        {
            if (helpVisible && !helpLabelWrapper.gameObject.activeSelf)
            {
                helpLabelWrapper.gameObject.SetActive(true);
            }

            if (!helpVisible && helpLabelWrapper.gameObject.activeSelf)
            {
                helpLabelWrapper.gameObject.SetActive(false);
            }
        }
    }

    public override bool InitializationRequirementsMet()
	{
		// True only until initialized is set, so ReadyToInitialize lets this window initialize
		// once, and only while InitializationAllowed also holds.
		return (!initialized);
	}

	public override bool ReadyToInitialize()
	{
		return (InitializationAllowed() && InitializationRequirementsMet());
	}

	public override void Initialize()
	{
		// windowType is set before base.Initialize so the base runs with the quiz type already in
		// place.
		windowType = WindowType.Quiz;

		base.Initialize();

        // Registers the help-section elements after the base has initialized. Any that
        // InitializeHierarchy did not build are passed as they stand.
        AddHierarchyElement(expandButton);
        AddHierarchyElement(separator1);
        AddHierarchyElement(separator2);
        AddHierarchyElement(helpLabelWrapper);
        AddHierarchyElement(expandButtonIconWrapper);
        AddHierarchyElement(helpLabel);

        // Applies the starting helpVisible value to the label, since Update reacts only to later
        // changes.
        UpdateHelp();
    }

	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();

		// The back link lets the WindowDragAndDrop component reach this window. Without a custom
		// window, windowDragAndDrop stays unset.
		if(customWindow)
		{
            windowDragAndDrop = customWindow.gameObject.GetComponent<WindowDragAndDrop>();
            windowDragAndDrop.SetGUIHierarchyWindowDragAndDrop(this);
        }
	}

	///////////////////////////////////////////
	/// Hierarchy
	///////////////////////////////////////////

	public override void InitializeHierarchy()
	{
        // Width follows the window; this is set before base.InitializeHierarchy so the base layout
        // uses it.
        widthReference = GUIHierarchyWindowSizeReference.Window;

        base.InitializeHierarchy();

        questionWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // RectOffset takes left, right, top, bottom, so the question row gets 5 on three sides and
        // 15 below.
        questionWrapper.layoutGroupSettings.padding = new RectOffset(5,5,5,15);
        questionWrapper.layoutGroupSettings.paddingMirror = true;
        questionWrapper.layoutGroupSettings.childForceExpandWidth = true;
        questionWrapper.SetHorizontalLayoutGroup(questionWrapper.layoutGroupSettings);

        // The help section is built only when both the label background and the help icon sprites
        // are assigned on the component; otherwise these fields keep whatever they held.
        if (windowDragAndDrop.itemLabelBackground != null && windowDragAndDrop.helpIcon != null)
        {
            // Children of quizWrapper are created in visual order: separator, expand button,
            // separator, then the help label wrapper.
            separator1 = manager.CreateGUIHierarchyImage("separator1", quizWrapper.transform, "GUI Text Game Button Separator");
            separator1.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            separator1.layoutElementSettings.preferredHeight = 1;
            separator1.SetLayoutElement(separator1.layoutElementSettings);

            expandButton = manager.CreateGUIHierarchyButton("expandButton", quizWrapper.transform, "???", "???");

            separator2 = manager.CreateGUIHierarchyImage("separator2", quizWrapper.transform, "GUI Text Game Button Separator");
            separator2.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            separator2.layoutElementSettings.preferredHeight = 1;
            separator2.SetLayoutElement(separator2.layoutElementSettings);

            // An existing wrapper is reused and only its layout is reset, so a second build does
            // not add another wrapper.
            if (helpLabelWrapper == null)
            {
                helpLabelWrapper = manager.CreateGUIHierarchyElement("helpLabelWrapper", quizWrapper.transform);
            }

            helpLabelWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            helpLabelWrapper.layoutElementSettings.preferredHeight = 30;
            helpLabelWrapper.SetLayoutElement(helpLabelWrapper.layoutElementSettings);

            helpLabelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            // Top padding 5 with centered children places the label in the middle of its
            // 30-unit-tall row, below a small gap.
            helpLabelWrapper.layoutGroupSettings.padding = new RectOffset(0,0,5,0);
            helpLabelWrapper.layoutGroupSettings.paddingMirror = true;
            helpLabelWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
            helpLabelWrapper.layoutGroupSettings.childAlignmentMirror = true;
            helpLabelWrapper.SetHorizontalLayoutGroup(helpLabelWrapper.layoutGroupSettings);

            if (helpLabel == null)
            {
                helpLabel = manager.CreateGUIHierarchyLabel("helpLabel", helpLabelWrapper.transform, "Quiz Game Answer Label Normal");
            }

            // The help text is read from the component at build time; later changes to it are not
            // reapplied here.
            helpLabel.label = windowDragAndDrop.GetExpandLabel();

            expandButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            expandButton.layoutElementSettings.preferredHeight = 30;
            expandButton.SetLayoutElement(expandButton.layoutElementSettings);

            expandButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            expandButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
            expandButton.layoutGroupSettings.childAlignmentMirror = true;
            // Children keep their own width but fill the 30-unit height, and sit centered.
            expandButton.layoutGroupSettings.childForceExpandWidth = false;
            expandButton.layoutGroupSettings.childForceExpandHeight = true;
            expandButton.SetHorizontalLayoutGroup(expandButton.layoutGroupSettings);

            // Clicks are reported to this GameObject, which is how OnButtonClick receives the
            // expand button.
            expandButton.SetClickCallbackObject(gameObject);

            // Initialize runs before the label check, so a label it provides is kept and one is
            // created only if still missing.
            expandButton.Initialize();

            if (expandButton.label == null)
            {
                expandButton.label = manager.CreateGUIHierarchyLabel("label", expandButton.transform, "Quiz Game Answer Label Normal");
            }

            expandButton.label.label = windowDragAndDrop.GetExpandButtonLabel();

            if (expandButtonIconWrapper == null)
            {
                expandButtonIconWrapper = manager.CreateGUIHierarchyElement("expandButtonIconWrapper", expandButton.transform);
            }

            expandButtonIconWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

            expandButtonIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            expandButtonIconWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
            expandButtonIconWrapper.layoutGroupSettings.childAlignmentMirror = true;
            expandButtonIconWrapper.SetHorizontalLayoutGroup(expandButtonIconWrapper.layoutGroupSettings);

            expandButtonIconWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            // ignoreLayout keeps the icon wrapper out of the button's horizontal layout, so it
            // overlays the button and right-aligns its child instead of pushing the label aside.
            expandButtonIconWrapper.layoutElementSettings.ignoreLayout = true;
            expandButtonIconWrapper.SetLayoutElement(expandButtonIconWrapper.layoutElementSettings);

            if (expandButton.image != null)
            {
                manager.SetupImage(expandButton, windowDragAndDrop.itemLabelBackground);
            }

            if (expandButton.icon != null)
            {
                // The icon's padding element is moved into the overlay wrapper so the icon sits at
                // the right edge. The icon itself is sized 16 by 16.
                expandButton.iconPadding.rectTransform.SetParent(expandButtonIconWrapper.transform);
                expandButton.icon.CreateRectTransformData(TextAnchor.UpperLeft, new Vector2(16, 0));

                expandButton.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
                expandButton.icon.layoutElementSettings.preferredWidth = 16;
                expandButton.icon.layoutElementSettings.preferredHeight = 16;

                expandButton.icon.SetLayoutElement(expandButton.icon.layoutElementSettings);

                manager.SetupImage(expandButton.icon, windowDragAndDrop.helpIcon);
            }
        }
    }

    public override void InitializeFooterHierarchy()
    {
        // Builds the footer without calling the base method. It is a row with top padding 4 and
        // two columns, total and correct. Each column has flexibleWidth 1, so they split the width
        // equally; for example, 200 units give 100 each.
        iconsWrapper = manager.CreateGUIHierarchyElement("iconsWrapper", footerContent.transform);
        iconsWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

        iconsWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        iconsWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 4, 0);
        iconsWrapper.layoutGroupSettings.childForceExpandHeight = true;
        iconsWrapper.SetHorizontalLayoutGroup(iconsWrapper.layoutGroupSettings);

        sumWrapper = manager.CreateGUIHierarchyElement("sumWrapper", iconsWrapper.transform);

        sumWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        sumWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        sumWrapper.SetHorizontalLayoutGroup(sumWrapper.layoutGroupSettings);

        sumWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        sumWrapper.layoutElementSettings.flexibleWidth = 1f;
        sumWrapper.SetLayoutElement(sumWrapper.layoutElementSettings);

        sumIconWrapper = manager.CreateGUIHierarchyElement("sumIconWrapper", sumWrapper.transform);

        sumIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // Right padding 5 separates the 26 by 26 icon from its score label.
        sumIconWrapper.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
        sumIconWrapper.layoutGroupSettings.paddingMirror = true;
        sumIconWrapper.SetHorizontalLayoutGroup(sumIconWrapper.layoutGroupSettings);

        sumIcon = manager.CreateGUIHierarchyImage("sumIcon", sumIconWrapper.transform, "GUI Quiz Game Score Icon All");
        sumIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        sumIcon.layoutElementSettings.preferredWidth = 26;
        sumIcon.layoutElementSettings.preferredHeight = 26;
        sumIcon.SetLayoutElement(sumIcon.layoutElementSettings);

        sumLabel = manager.CreateGUIHierarchyLabel("sumLabel", sumWrapper.transform, "Quiz Game Score Label");

        correctWrapper = manager.CreateGUIHierarchyElement("correctWrapper", iconsWrapper.transform);

        correctWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        correctWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        correctWrapper.SetHorizontalLayoutGroup(correctWrapper.layoutGroupSettings);

        correctWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        correctWrapper.layoutElementSettings.flexibleWidth = 1f;
        correctWrapper.SetLayoutElement(correctWrapper.layoutElementSettings);

        correctIconWrapper = manager.CreateGUIHierarchyElement("correctIconWrapper", correctWrapper.transform);

        correctIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        correctIconWrapper.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
        correctIconWrapper.layoutGroupSettings.paddingMirror = true;
        correctIconWrapper.SetHorizontalLayoutGroup(correctIconWrapper.layoutGroupSettings);

        correctIcon = manager.CreateGUIHierarchyImage("correctIcon", correctIconWrapper.transform, "GUI Quiz Game Score Icon Correct");
        correctIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        correctIcon.layoutElementSettings.preferredWidth = 26;
        correctIcon.layoutElementSettings.preferredHeight = 26;
        correctIcon.SetLayoutElement(correctIcon.layoutElementSettings);

        correctLabel = manager.CreateGUIHierarchyLabel("correctLabel", correctWrapper.transform, "Quiz Game Score Label");
    }

    public override void UpdateSprite()
	{
		base.UpdateSprite();
    }

	///////////////////////////////////////////
	/// Hierarchy - END
	///////////////////////////////////////////

    public override void SetQuestion(string s)
    {
        // Every call clears the answers and sets the correct index to -1 (none). A content change
        // starts only when the question text differs, so repeating the same question clears the
        // answers without starting one.
        newAnswers = new string[0];
        newCorrectAnswer = -1;

        if (newQuestion != s)
        {
            newQuestion = s;

            StartContentChange();
        }
    }

    public override void SetManager(GUIHierarchyManager _manager)
    {
        // manager must be set before the parameterless SetManager runs, because the base setup and all
        // the manager.Create calls depend on it.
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

		// _params carries the pointer event at index 0 and the clicked button at index 1; the
		// casts depend on that order.
		PointerEventData eventData = (PointerEventData)_params[0];
        GUIHierarchyButton button = (GUIHierarchyButton)_params[1];

		if (button == expandButton)
		{
            // Only the component's state is toggled here. The label follows on a later Update,
            // once IsHelpVisible returns a value different from helpVisible.
            windowDragAndDrop.SwitchHelp();
		}
    }
}
