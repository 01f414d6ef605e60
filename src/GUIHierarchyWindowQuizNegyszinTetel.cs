/*
 * Builds a quiz window with colour buttons split over two rows, a brush image marking the selected
 * colour, a separator line and a solution button. InitializeCustomWindow finds a
 * WindowQuizNegyszinTetel component on the custom window and links it both ways.
 * InitializeHierarchy then reads that component's icons and brush texture, so the link must
 * already be in place. Clicking a colour moves the brush image onto that button's icon and reports
 * the button's index to the component, and clicking the solution button asks the component to show
 * the solution. SelectColor moves the brush the same way but makes no call into the component.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Linq;


[System.Serializable]
public class GUIHierarchyWindowQuizNegyszinTetel : GUIHierarchyWindowQuiz {

	/// <summary>
	/// Grows by one with each AddColorButton call, so its order matches the icon indexes:
	/// colorButtons[i] shows icons[i], and a click on it reports i.
	/// </summary>
	public GUIHierarchyButton[] colorButtons = new GUIHierarchyButton[0];
	public GUIHierarchyImage brushImage;
	public GUIHierarchyElement colorButtonWrapper;
	public GUIHierarchyElement colorButtonRow1;
	public GUIHierarchyElement colorButtonRow2;
	public GUIHierarchyElement solutionSeparatorWrapper;
	public GUIHierarchyImage solutionSeparator;
	public GUIHierarchyButton solutionButton;
	/// <summary>
	/// Set by InitializeCustomWindow. InitializeHierarchy, AddColorButton and OnButtonClick all
	/// dereference it, so it must be assigned before they run.
	/// </summary>
	public WindowQuizNegyszinTetel windowQuizNegyszinTetel;

	protected float imageScale;
	/// <summary>
	/// Holds text from SetSolutionLabel until solutionButton exists. InitializeHierarchy applies it
	/// when it creates the button.
	/// </summary>
	protected string solutionButtonText;


	public override void Awake () {
		base.Awake();

		// Set after base.Awake, so this value replaces the base default.
		useShowQuestionsButton = false;
	}


	// Use this for initialization
	public override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	public override void Update () {
		base.Update();
	}


	public override bool InitializationRequirementsMet () {
		// Reduces to !initialized.
		bool value =
			!initialized
			&&
			true;
		return value;
	}


	public override bool ReadyToInitialize () {
		bool value =
			InitializationAllowed()
			&&
			InitializationRequirementsMet();
		return value;
	}


	public override void Initialize () {
		base.Initialize();
		
		// Registers the fixed elements created in InitializeHierarchy. The colour buttons and
		// their padding elements are registered by AddColorButton as each one is made.
		AddHierarchyElement(colorButtonWrapper);
		AddHierarchyElement(colorButtonRow1);
		AddHierarchyElement(colorButtonRow2);
		AddHierarchyElement(brushImage);

		AddHierarchyElement(solutionSeparatorWrapper);
		AddHierarchyElement(solutionSeparator);
		AddHierarchyElement(solutionButton);
	}


	public override void InitializeCustomWindow() {
		base.InitializeCustomWindow();

		if(customWindow!=null) {
			// Passes this window to the component, which makes the link two-way. If the custom
			// window or the component is missing, the field keeps its previous value.
			windowQuizNegyszinTetel = customWindow.gameObject.GetComponent<WindowQuizNegyszinTetel>();
			if(windowQuizNegyszinTetel!=null) {
				windowQuizNegyszinTetel.SetGUIHierarchyWindowQuizNegyszinTetel(this);
			}
		}
	}


	public override void InitializeHierarchy () {
		int ii = 0;

		// Set before the base call so that the base hierarchy setup sizes against the window.
		widthReference = GUIHierarchyWindowSizeReference.Window;

		base.InitializeHierarchy();

		if(colorButtonWrapper==null) {
			colorButtonWrapper = manager.CreateGUIHierarchyElement("colorButtonWrapper", quizWrapper.transform);
		}
		colorButtonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		colorButtonWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		colorButtonWrapper.layoutGroupSettings.childAlignmentMirror = true;
		colorButtonWrapper.SetVerticalLayoutGroup(colorButtonWrapper.layoutGroupSettings);

		// Each row is a horizontal group with 2 units of top and bottom padding. The wrapper
		// stacks the two rows vertically and centres them.
		if(colorButtonRow1==null) {
			colorButtonRow1 = manager.CreateGUIHierarchyElement("colorButtonRow1", colorButtonWrapper.transform);
		}
		colorButtonRow1.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		colorButtonRow1.SetHorizontalLayoutGroup(colorButtonRow1.layoutGroupSettings);
		colorButtonRow1.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		colorButtonRow1.layoutGroupSettings.padding = new RectOffset(0,0,2,2);
		colorButtonRow1.layoutGroupSettings.paddingMirror = true;
		colorButtonRow1.SetHorizontalLayoutGroup(colorButtonRow1.layoutGroupSettings);

		if(colorButtonRow2==null) {
			colorButtonRow2 = manager.CreateGUIHierarchyElement("colorButtonRow2", colorButtonWrapper.transform);
		}
		colorButtonRow2.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		colorButtonRow2.SetHorizontalLayoutGroup(colorButtonRow2.layoutGroupSettings);
		colorButtonRow2.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		colorButtonRow2.layoutGroupSettings.padding = new RectOffset(0,0,2,2);
		colorButtonRow2.layoutGroupSettings.paddingMirror = true;
		colorButtonRow2.SetHorizontalLayoutGroup(colorButtonRow2.layoutGroupSettings);

		// The first half of the icons goes to row 1 and the rest to row 2. With 4 icons, indexes 0
		// and 1 are below 2 and go to row 1, while 2 and 3 go to row 2. With 5 icons the cut is
		// 2.5, so 0 to 2 go to row 1 and 3 to 4 go to row 2.
		for(ii=0; ii<windowQuizNegyszinTetel.icons.Length; ii++) {
			AddColorButton(ii, (ii<windowQuizNegyszinTetel.icons.Length*0.5f ? colorButtonRow1 : colorButtonRow2) );
		}

		if(brushImage==null) {
			// The brush starts on the first colour button's icon, so at least one icon must exist
			// for colorButtons[0] to be read.
			brushImage = manager.CreateGUIHierarchyImage("brushImage", colorButtons[0].icon.transform, "???");
		}
		brushImage.CreateRectTransformData(TextAnchor.MiddleCenter, new Vector2(0.0f, 0.0f));
		brushImage.Initialize();
		// The brush image takes its sprite from the component's brush texture.
		manager.SetupImage(brushImage, windowQuizNegyszinTetel.brush);



		if(solutionSeparatorWrapper==null) {
			solutionSeparatorWrapper = manager.CreateGUIHierarchyElement("solutionSeparatorWrapper", quizWrapper.transform);
		}
		solutionSeparatorWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		solutionSeparatorWrapper.layoutGroupSettings.padding = new RectOffset(0,0,10,10);
		solutionSeparatorWrapper.layoutGroupSettings.paddingMirror = true;
		solutionSeparatorWrapper.SetHorizontalLayoutGroup(solutionSeparatorWrapper.layoutGroupSettings);



		if(solutionSeparator==null) {
			// The separator is a 1-unit-high image spread across the row. flexibleWidth fills the
			// available width, and the ContentSizeFitter sizes the height to its preferred size
			// while leaving the width to the layout.
			solutionSeparator = manager.CreateGUIHierarchyImage("solutionSeparator", solutionSeparatorWrapper.transform, "GUI Help Link");
		}
		solutionSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		solutionSeparator.layoutElementSettings.minHeight = 1.0f;
		solutionSeparator.layoutElementSettings.flexibleWidth = 1.0f;
		solutionSeparator.SetLayoutElement(solutionSeparator.layoutElementSettings);
		solutionSeparator.contentSizeFitter = solutionSeparator.gameObject.AddComponent<ContentSizeFitter>();
		solutionSeparator.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		solutionSeparator.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;



		solutionButton = manager.CreateGUIHierarchyButton("solutionButton", quizWrapper.transform, "");
		solutionButton.label = manager.CreateGUIHierarchyLabel("label", solutionButton.transform, "Evaluate Button Restart");
		// A stored solution text replaces the label's initial text. A null or empty one leaves the
		// initial text in place.
		if(!string.IsNullOrEmpty(solutionButtonText)) {
			solutionButton.label.label.SetNewText(solutionButtonText);
		}
		solutionButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		solutionButton.layoutGroupSettings.padding = new RectOffset(0,0,0,0);
		solutionButton.layoutGroupSettings.paddingMirror = true;
		solutionButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		solutionButton.layoutGroupSettings.childForceExpandWidth = true;
		solutionButton.layoutGroupSettings.childForceExpandHeight = true;
		solutionButton.SetHorizontalLayoutGroup(solutionButton.layoutGroupSettings);
		solutionButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// The button has a fixed height of 40 units and takes the full available width. Its clicks
		// are routed to this game object.
		solutionButton.layoutElementSettings.preferredHeight = 40.0f;
		solutionButton.layoutElementSettings.flexibleWidth = 1.0f;
		solutionButton.SetLayoutElement(solutionButton.layoutElementSettings);
		solutionButton.SetClickCallbackObject(this.gameObject);
	}


	/// <summary>
	/// Wraps one colour button in its own padding element, with 4 units left and right and 2 top
	/// and bottom, under the given row. It sizes both the button and its icon to 22 by 22, sets the
	/// icon from icons[index] and appends the button to colorButtons. colorButton.Initialize runs
	/// before the icon is set up and sized.
	/// </summary>
	public virtual void AddColorButton (int index, GUIHierarchyElement parent) {
		GUIHierarchyElement padding = null;
		GUIHierarchyButton colorButton = null;

		if(padding==null) {
			padding = manager.CreateGUIHierarchyElement("colorButtonPadding_"+index, parent.transform);
		}
		padding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		padding.layoutGroupSettings.padding = new RectOffset(4,4,2,2);
		padding.layoutGroupSettings.paddingMirror = true;
		padding.SetHorizontalLayoutGroup(padding.layoutGroupSettings);

		if(colorButton==null) {
			colorButton = manager.CreateGUIHierarchyButton("colorButton_"+index, padding.transform, "???", "???");
		}

		colorButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		colorButton.layoutElementSettings.minWidth = 22.0f;
		colorButton.layoutElementSettings.minHeight = 22.0f;
		colorButton.layoutElementSettings.preferredWidth = 22.0f;
		colorButton.layoutElementSettings.preferredHeight = 22.0f;
		colorButton.SetLayoutElement(colorButton.layoutElementSettings);

		colorButton.SetClickCallbackObject(this.gameObject);
		colorButton.Initialize();

		// icons[index] must exist. Inside InitializeHierarchy the index comes from the loop over
		// icons, so it always does there.
		manager.SetupImage(colorButton.icon, windowQuizNegyszinTetel.icons[index]);
		colorButton.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		colorButton.icon.layoutElementSettings.minWidth = 22.0f;
		colorButton.icon.layoutElementSettings.minHeight = 22.0f;
		colorButton.icon.layoutElementSettings.preferredWidth = 22.0f;
		colorButton.icon.layoutElementSettings.preferredHeight = 22.0f;
		colorButton.icon.SetLayoutElement(colorButton.icon.layoutElementSettings);

		// Both the padding element and the button are registered, so the base window handles them
		// like its fixed elements.
		AddHierarchyElement(padding);

		AddHierarchyElement(colorButton);
		colorButtons = colorButtons.Concat(new GUIHierarchyButton[] { colorButton }).ToArray();
	}


	public override void OnButtonClick (object[] _params) {
		int ii = 0;

		base.OnButtonClick(_params);

		// _params[0] is expected to be the pointer event and _params[1] the clicked button. The
		// casts throw InvalidCastException if other types are passed.
		PointerEventData pEvent = (PointerEventData) _params[0];
		GUIHierarchyButton uqButtonData = (GUIHierarchyButton) _params[1];

		// The solution button and the colour buttons are checked separately. A colour button is
		// matched by reference, and its position in colorButtons is the index reported to the
		// component.
		if(uqButtonData==solutionButton) {
			windowQuizNegyszinTetel.ShowSolution();
		}

		for(ii=0; ii<colorButtons.Length; ii++) {
			if(uqButtonData==colorButtons[ii]) {
				// The brush is reparented onto the clicked icon, then the component is told the
				// index, and finally the brush's layout is refreshed in its new parent.
				brushImage.SetParent(colorButtons[ii].icon.rectTransform);
				windowQuizNegyszinTetel.ClickButton(ii);
				brushImage.UpdateAutoLayout();
			}
		}
	}


	public void SelectColor (int _index) {
		// An index at or past the button count is ignored. Unlike a click, nothing is reported to
		// the component.
		if(_index<colorButtons.Length) {
			brushImage.SetParent(colorButtons[_index].icon.rectTransform);
			brushImage.UpdateAutoLayout();
		}
	}


	public override void UpdateSprite () {
		base.UpdateSprite();
	}


	public virtual void SetSolutionLabel (string _solution) {
		// The text is stored even when empty, but only a non-empty one is pushed to the label.
		// Unity's object checks treat a missing or destroyed button or label as false, so calling
		// this before InitializeHierarchy only stores the text.
		solutionButtonText = _solution;

		if(solutionButtonText!="" && solutionButton && solutionButton.label) {
			solutionButton.label.label.SetNewText(solutionButtonText);
		}
	}


	public override void SetManager (GUIHierarchyManager _manager) {
		manager = _manager;

		// The manager is stored before the base setup, because the creation code relies on manager.
		SetManager();
	}


	public override void SetManager () {
		base.SetManager();
	}


	public override void SetupAutoLayout () {
		base.SetupAutoLayout();
	}


	public override void UpdateAutoLayout () {
		base.UpdateAutoLayout();
	}


	public override void LateUpdateAutoLayout () {
		base.LateUpdateAutoLayout();
	}


	public override void ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType changeType) {
		base.ForceUpdateAutoLayout(changeType);
	}


	public override void UpdateLayoutOrientation () {
		base.UpdateLayoutOrientation();
	}


	public override void StartContentChange () {
		base.StartContentChange();
	}


	public override void DoContentChange () {
		base.DoContentChange();
	}


	public override void EndContentChange () {
		base.EndContentChange();
	}
}
