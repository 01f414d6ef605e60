/*
 * Builds and runs a quiz-window panel for a companion LogicChessWindow component. The panel shows
 * two counter rows (a step count and a minimum step count) and restart, step-back and solution
 * buttons. InitializeHierarchy creates any element left unassigned and gives each fresh layout
 * settings, Initialize registers them all, and InitializeCustomWindow finds the LogicChessWindow
 * and hands it a reference back to this window. Each frame, Update dims the step-back button, runs
 * a delayed label relayout after UpdateLabels, and switches between the question area and the
 * chess controls based on the chess window's type. Button clicks come back through OnButtonClick
 * and are forwarded to the chess window's restart, step-back and solution methods.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class GUIHierarchyLogicChessWindow : GUIHierarchyWindowQuiz {
	/// <summary>
	/// Vertical container holding both counter rows, their separators and both button rows. Update
	/// shows either this or questionWrapper, never both, depending on the chess window's type.
	/// </summary>
	public GUIHierarchyElement				chessControlWrapper;

	/// <summary>
	/// Containers for the rows; any left null in the inspector is created by InitializeHierarchy.
	/// </summary>
	public GUIHierarchyElement				stepCounterWrapper;
	public GUIHierarchyElement				minStepCounterWrapper;
	public GUIHierarchyElement				controlButtonsWrapper;
	public GUIHierarchyElement				solutionButtonWrapper;

	/// <summary>
	/// Each counter row is split into a left half holding the caption label and a right half
	/// holding the number label.
	/// </summary>
	public GUIHierarchyElement				stepCounterLeft;
	public GUIHierarchyLabel				stepCountLabel;
	public GUIHierarchyElement				stepCounterRight;
	public GUIHierarchyLabel				stepCountNumberLabel;
	public GUIHierarchyImage				stepCounterSeparator;

	public GUIHierarchyElement				minStepLeft;
	public GUIHierarchyLabel				minStepCountLabel;
	public GUIHierarchyElement				minStepRight;
	public GUIHierarchyLabel				minStepCountNumberLabel;
	public GUIHierarchyImage				minStepSeparator;

	/// <summary>
	/// Each button sends its clicks to this window's GameObject, and OnButtonClick tells them apart
	/// by reference.
	/// </summary>
	public GUIHierarchyButton				restartButton;
	public GUIHierarchyButton				stepBackButton;
	public GUIHierarchyButton				solutionButton;

	/// <summary>
	/// Text data shared with the labels. UpdateLabels overwrites each one from the matching string
	/// on logicChessWindow.
	/// </summary>
	public GUITextData						stepCount = new GUITextData();
	public GUITextData						stepCountNumber = new GUITextData();
	public GUITextData						minStepCount = new GUITextData();
	public GUITextData						minStepCountNumber = new GUITextData();
	public GUITextData						buttonRestart = new GUITextData();
	public GUITextData						buttonBack = new GUITextData();
	public GUITextData						buttonSolution = new GUITextData();

	/// <summary>
	/// Frames left before the labels refresh their layout elements; any value below 0 means idle.
	/// UpdateLabels sets it to the maximum of 2, and Update refreshes when it reads 0, then counts
	/// down. Trace: 2 becomes 1 on the first frame, 0 on the second, and the third frame refreshes
	/// and leaves -1. Because the field starts at 0, the first Update also runs one refresh.
	/// </summary>
	protected int							forceUpdateAutoLayoutCountdown;
	protected int							forceUpdateAutoLayoutCountdownMax = 2;

	/// <summary>
	/// Set only in InitializeCustomWindow and null until then. Update checks for null, but
	/// UpdateLabels and OnButtonClick expect it to be set.
	/// </summary>
	protected LogicChessWindow logicChessWindow;

	public override void Awake () {
		base.Awake();
		// Turns off the show-questions button for this window. It is assigned after base.Awake, so
		// this is the value left when Awake returns.
		useShowQuestionsButton = false;
	}

	// Use this for initialization
	public override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	public override void Update () {
		base.Update();

		// Update Step Back Button
		if (stepBackButton != null && logicChessWindow != null) {
			// Full visibility while a step back is possible, half visibility otherwise. The
			// inequality checks mean the value is written only when it changes, not every frame.
			if (logicChessWindow.CanStepBack() && stepBackButton.visibility != 1) {
				stepBackButton.visibility = 1;
			}

			if (!logicChessWindow.CanStepBack() && stepBackButton.visibility != 0.5f) {
				stepBackButton.visibility = 0.5f;
			}
		}

		// Update ForceUpdateAutoLayoutCountdown
		if (forceUpdateAutoLayoutCountdown > -1) {
			// Refreshes all seven label layout elements once, after the label text has changed.
			if (forceUpdateAutoLayoutCountdown == 0) {
				stepCountLabel.UpdateLabelLayoutElement();
				stepCountNumberLabel.UpdateLabelLayoutElement();
				minStepCountLabel.UpdateLabelLayoutElement();
				minStepCountNumberLabel.UpdateLabelLayoutElement();

				stepBackButton.label.UpdateLabelLayoutElement();
				restartButton.label.UpdateLabelLayoutElement();
				solutionButton.label.UpdateLabelLayoutElement();
			}

			// Keeps counting down past 0 so the refresh runs only once, then stops at -1 where the
			// outer check fails.
			forceUpdateAutoLayoutCountdown -= 1;
		}

		// Update Question / Chess Control Switch
		if (logicChessWindow != null && chessControlWrapper != null) {
			// ShowQuestions shows the question wrapper and hides the chess controls, and
			// KnightStep does the reverse. The activeSelf tests make each switch run once per
			// change of type. Any other type leaves both wrappers as they are.
			if (logicChessWindow.type == LogicChessWindowType.ShowQuestions && chessControlWrapper.gameObject.activeSelf) {
				questionWrapper.gameObject.SetActive(true);
				chessControlWrapper.gameObject.SetActive(false);
			}

			if (logicChessWindow.type == LogicChessWindowType.KnightStep && !chessControlWrapper.gameObject.activeSelf) {
				questionWrapper.gameObject.SetActive(false);
				chessControlWrapper.gameObject.SetActive(true);
			}
		}
	}

	public override bool InitializationRequirementsMet() {
		// True only while the window is not yet initialized, so ReadyToInitialize holds once
		// initialization is allowed and before it has run.
		return !initialized;
	}

	public override bool ReadyToInitialize() {
		return (InitializationAllowed() && InitializationRequirementsMet());
	}

	public override void Initialize() {
		base.Initialize();

		// Registers every element built in InitializeHierarchy, each container before the elements
		// placed inside it.
		AddHierarchyElement(chessControlWrapper);
		AddHierarchyElement(stepCounterWrapper);

		AddHierarchyElement(stepCounterLeft);
		AddHierarchyElement(stepCountLabel);
		AddHierarchyElement(stepCounterRight);
		AddHierarchyElement(stepCountNumberLabel);
		AddHierarchyElement(stepCounterSeparator);

		AddHierarchyElement(minStepCounterWrapper);

		AddHierarchyElement(minStepLeft);
		AddHierarchyElement(minStepCountLabel);
		AddHierarchyElement(minStepRight);
		AddHierarchyElement(minStepCountNumberLabel);
		AddHierarchyElement(minStepSeparator);

		AddHierarchyElement(controlButtonsWrapper);

		AddHierarchyElement(restartButton);
		AddHierarchyElement(stepBackButton);

		AddHierarchyElement(solutionButtonWrapper);

		AddHierarchyElement(solutionButton);
	}

	public override void InitializeCustomWindow() {
		base.InitializeCustomWindow();

		// Without a custom window nothing is linked, and logicChessWindow stays null. Otherwise
		// its GameObject is expected to carry a LogicChessWindow, which is given this window in
		// return.
		if (customWindow) {
			Debug.Log("<color=blue>" + gameObject.name + " customWindow " + " </color>");
			logicChessWindow = customWindow.gameObject.GetComponent<LogicChessWindow>();
			logicChessWindow.SetGUIHierarchyLogicChessWindow(this);
		}
	}

	public override void InitializeHierarchy() {
		// Set before the base call so the base hierarchy setup runs with the window as its width
		// reference.
		widthReference = GUIHierarchyWindowSizeReference.Window;
		base.InitializeHierarchy();

		if (chessControlWrapper == null) {
			// Created under quizWrapper only when not assigned. The layout settings below are
			// replaced on every call, so group settings set in the inspector are overwritten.
			chessControlWrapper = manager.CreateGUIHierarchyElement("chessControlWrapper", quizWrapper.transform);
		}

		chessControlWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		chessControlWrapper.layoutGroupSettings.childForceExpandWidth = true;
		chessControlWrapper.SetVerticalLayoutGroup(chessControlWrapper.layoutGroupSettings);

		if (stepCounterWrapper == null) {
			stepCounterWrapper = manager.CreateGUIHierarchyElement("stepCounterWrapper", chessControlWrapper.transform);
		}

		stepCounterWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		// RectOffset takes left, right, top, bottom, so each counter row gets 10 units of padding
		// above and below and none at the sides.
		stepCounterWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 10, 10);
		stepCounterWrapper.layoutGroupSettings.paddingMirror = true;
		stepCounterWrapper.SetHorizontalLayoutGroup(stepCounterWrapper.layoutGroupSettings);

		stepCounterWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		stepCounterWrapper.SetLayoutElement(stepCounterWrapper.layoutElementSettings);

		if (stepCounterLeft == null) {
			stepCounterLeft = manager.CreateGUIHierarchyElement("stepCounterLeft", stepCounterWrapper.transform);
		}

		// The left half aligns its content to the middle-left, and the right half further down
		// aligns to the middle-right.
		stepCounterLeft.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

		stepCounterLeft.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		stepCounterLeft.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
		stepCounterLeft.layoutGroupSettings.childAlignmentMirror = true;

		stepCounterLeft.SetHorizontalLayoutGroup(stepCounterLeft.layoutGroupSettings);

		if (stepCountLabel == null) {
			stepCountLabel = manager.CreateGUIHierarchyLabel("stepCountLabel", stepCounterLeft.transform, "label");
			// This block runs only when the label was not assigned. The caption width is capped at
			// 160, and Initialize runs before the text data is attached.
			stepCountLabel.SetMaxWidth(160f);
			stepCountLabel.Initialize();
			stepCountLabel.label = stepCount;
		}

		if (stepCounterRight == null) {
			stepCounterRight = manager.CreateGUIHierarchyElement("stepCounterRight", stepCounterWrapper.transform);
		}

		stepCounterRight.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

		stepCounterRight.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		stepCounterRight.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
		stepCounterRight.layoutGroupSettings.childAlignmentMirror = true;

		stepCounterRight.SetHorizontalLayoutGroup(stepCounterRight.layoutGroupSettings);

		stepCounterRight.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// The right half is excluded from the row's automatic layout, so the horizontal group does
		// not place or size it next to the left half.
		stepCounterRight.layoutElementSettings.ignoreLayout = true;
		stepCounterRight.SetLayoutElement(stepCounterRight.layoutElementSettings);

		if (stepCountNumberLabel == null) {
			stepCountNumberLabel = manager.CreateGUIHierarchyLabel("stepCountNumberLabel", stepCounterRight.transform, "label");
			stepCountNumberLabel.Initialize();
			stepCountNumberLabel.label = stepCountNumber;
		}

		if (stepCounterSeparator == null) {
			// Placed in chessControlWrapper rather than in the row. With a preferred height of 1,
			// it forms a thin line under the step-count row.
			stepCounterSeparator = manager.CreateGUIHierarchyImage("stepCounterSeparator", chessControlWrapper.transform, "GUI Quiz Game Button Separator");
		}

		stepCounterSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		stepCounterSeparator.layoutElementSettings.preferredHeight = 1;
		stepCounterSeparator.SetLayoutElement(stepCounterSeparator.layoutElementSettings);

		if (minStepCounterWrapper == null) {
			minStepCounterWrapper = manager.CreateGUIHierarchyElement("minStepCounterWrapper", chessControlWrapper.transform);
		}

		minStepCounterWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		minStepCounterWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 10, 10);
		minStepCounterWrapper.layoutGroupSettings.paddingMirror = true;
		minStepCounterWrapper.SetHorizontalLayoutGroup(minStepCounterWrapper.layoutGroupSettings);

		minStepCounterWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		minStepCounterWrapper.SetLayoutElement(minStepCounterWrapper.layoutElementSettings);

		if (minStepLeft == null) {
			minStepLeft = manager.CreateGUIHierarchyElement("minStepLeft", minStepCounterWrapper.transform);
		}

		minStepLeft.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

		minStepLeft.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		minStepLeft.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
		minStepLeft.layoutGroupSettings.childAlignmentMirror = true;

		minStepLeft.SetHorizontalLayoutGroup(minStepLeft.layoutGroupSettings);

		if (minStepCountLabel == null) {
			minStepCountLabel = manager.CreateGUIHierarchyLabel("minStepCountLabel", minStepLeft.transform, "label");
			minStepCountLabel.SetMaxWidth(160f);
			minStepCountLabel.Initialize();
			minStepCountLabel.label = minStepCount;
		}

		if (minStepRight == null) {
			minStepRight = manager.CreateGUIHierarchyElement("minStepRight", minStepCounterWrapper.transform);
		}

		minStepRight.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

		minStepRight.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		minStepRight.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
		minStepRight.layoutGroupSettings.childAlignmentMirror = true;

		minStepRight.SetHorizontalLayoutGroup(minStepRight.layoutGroupSettings);

		minStepRight.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		minStepRight.layoutElementSettings.ignoreLayout = true;
		minStepRight.SetLayoutElement(minStepRight.layoutElementSettings);

		if (minStepCountNumberLabel == null) {
			minStepCountNumberLabel = manager.CreateGUIHierarchyLabel("minStepCountNumberLabel", minStepRight.transform, "label");
			minStepCountNumberLabel.Initialize();
			minStepCountNumberLabel.label = minStepCountNumber;
		}

		if (minStepSeparator == null) {
			minStepSeparator = manager.CreateGUIHierarchyImage("minStepSeparator", chessControlWrapper.transform, "GUI Quiz Game Button Separator");
		}

		minStepSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		minStepSeparator.layoutElementSettings.preferredHeight = 1;
		minStepSeparator.SetLayoutElement(minStepSeparator.layoutElementSettings);


		if (controlButtonsWrapper == null) {
			controlButtonsWrapper = manager.CreateGUIHierarchyElement("controlButtonsWrapper", chessControlWrapper.transform);
		}

		controlButtonsWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		// Restart and step back share this row, with 5 units of padding above and below and 5
		// units of spacing between them.
		controlButtonsWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 5, 5);
		controlButtonsWrapper.layoutGroupSettings.paddingMirror = true;
		controlButtonsWrapper.layoutGroupSettings.spacing = 5;
		controlButtonsWrapper.SetHorizontalLayoutGroup(controlButtonsWrapper.layoutGroupSettings);

		controlButtonsWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		controlButtonsWrapper.SetLayoutElement(controlButtonsWrapper.layoutElementSettings);


		if (restartButton == null) {
			restartButton = manager.CreateGUIHierarchyButton("restartButton", controlButtonsWrapper.transform, "GUI Button", "");
		}

		restartButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		restartButton.layoutGroupSettings.padding = new RectOffset(5, 5, 0, 0);
		restartButton.layoutGroupSettings.paddingMirror = true;
		restartButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		restartButton.layoutGroupSettings.childAlignmentMirror = true;
		restartButton.SetHorizontalLayoutGroup(restartButton.layoutGroupSettings);

		restartButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		restartButton.layoutElementSettings.preferredHeight = 40;
		// Both buttons in the row have a flexible width of 1, so the layout shares the row's extra
		// width equally between them.
		restartButton.layoutElementSettings.flexibleWidth = 1;
		restartButton.SetLayoutElement(restartButton.layoutElementSettings);
		restartButton.SetClickCallbackObject(gameObject);

		// Unlike the button itself, the button's label is created anew on every call to this
		// method rather than reused.
		restartButton.label = manager.CreateGUIHierarchyLabel("restartButtonLabel", restartButton.transform, "label");
		restartButton.label.Initialize();
		restartButton.label.label = buttonRestart;


		if (stepBackButton == null) {
			stepBackButton = manager.CreateGUIHierarchyButton("stepBackButton", controlButtonsWrapper.transform, "GUI Button", "");
		}

		stepBackButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		stepBackButton.layoutGroupSettings.padding = new RectOffset(5, 5, 0, 0);
		stepBackButton.layoutGroupSettings.paddingMirror = true;
		stepBackButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		stepBackButton.layoutGroupSettings.childAlignmentMirror = true;
		stepBackButton.SetHorizontalLayoutGroup(stepBackButton.layoutGroupSettings);

		stepBackButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		stepBackButton.layoutElementSettings.preferredHeight = 40;
		stepBackButton.layoutElementSettings.flexibleWidth = 1;
		stepBackButton.SetLayoutElement(stepBackButton.layoutElementSettings);
		stepBackButton.SetClickCallbackObject(gameObject);

		stepBackButton.label = manager.CreateGUIHierarchyLabel("stepBackButtonLabel", stepBackButton.transform, "label");
		stepBackButton.label.Initialize();
		stepBackButton.label.label = buttonBack;


		if (solutionButtonWrapper == null) {
			solutionButtonWrapper = manager.CreateGUIHierarchyElement("solutionButtonWrapper", chessControlWrapper.transform);
		}

		solutionButtonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		solutionButtonWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 5, 5);
		solutionButtonWrapper.layoutGroupSettings.paddingMirror = true;
		solutionButtonWrapper.layoutGroupSettings.spacing = 5;
		solutionButtonWrapper.SetHorizontalLayoutGroup(controlButtonsWrapper.layoutGroupSettings);

		solutionButtonWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		solutionButtonWrapper.SetLayoutElement(solutionButtonWrapper.layoutElementSettings);


		if (solutionButton == null) {
			// The solution button sits alone in its own row below the restart and step-back row.
			solutionButton = manager.CreateGUIHierarchyButton("solutionButton", solutionButtonWrapper.transform, "GUI Button", "");
		}

		solutionButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		solutionButton.layoutGroupSettings.padding = new RectOffset(5, 5, 0, 0);
		solutionButton.layoutGroupSettings.paddingMirror = true;
		solutionButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		solutionButton.layoutGroupSettings.childAlignmentMirror = true;
		solutionButton.SetHorizontalLayoutGroup(solutionButton.layoutGroupSettings);

		solutionButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		solutionButton.layoutElementSettings.preferredHeight = 40;
		solutionButton.layoutElementSettings.flexibleWidth = 1;
		solutionButton.SetLayoutElement(solutionButton.layoutElementSettings);
		solutionButton.SetClickCallbackObject(gameObject);

		solutionButton.label = manager.CreateGUIHierarchyLabel("solutionButtonLabel", solutionButton.transform, "label");
		solutionButton.label.Initialize();
		solutionButton.label.label = buttonSolution;
	}

	/// <summary>
	/// Copies the seven display strings from logicChessWindow into the shared text data. Each label
	/// whose data is already set gets that data reattached. The countdown is then armed so Update
	/// refreshes the label layouts two frames later, after the new text is in place.
	/// </summary>
	public void UpdateLabels() {
		// Update Data
		stepCount.SetText(logicChessWindow.stepCountLabelString, "");

		// A label whose data is still null is left untouched.
		if (stepCountLabel != null && stepCountLabel.label != null) {
			stepCountLabel.label = stepCount;
		}

		stepCountNumber.SetText(logicChessWindow.stepCountString, "");

		if (stepCountNumberLabel != null && stepCountNumberLabel.label != null) {
			stepCountNumberLabel.label = stepCountNumber;
		}

		minStepCount.SetText(logicChessWindow.minStepCountLabelString, "");

		if (minStepCountLabel != null && minStepCountLabel.label != null) {
			minStepCountLabel.label = minStepCount;
		}

		minStepCountNumber.SetText(logicChessWindow.minStepCountString, "");

		if (minStepCountNumberLabel != null && minStepCountNumberLabel.label != null) {
			minStepCountNumberLabel.label = minStepCountNumber;
		}

		buttonRestart.SetText(logicChessWindow.buttonRestartString, "");

		if (restartButton != null && restartButton.label != null && restartButton.label.label != null) {
			restartButton.label.label = buttonRestart;
		}

		buttonBack.SetText(logicChessWindow.buttonBackString, "");

		if (stepBackButton != null && stepBackButton.label != null && stepBackButton.label.label != null) {
			stepBackButton.label.label = buttonBack;
		}

		buttonSolution.SetText(logicChessWindow.buttonSolutionString, "");

		if (solutionButton != null && solutionButton.label != null && solutionButton.label.label != null) {
			solutionButton.label.label = buttonSolution;
		}

		forceUpdateAutoLayoutCountdown = forceUpdateAutoLayoutCountdownMax;
	}

	/// <summary>
	/// Left empty, so this window builds no footer.
	/// </summary>
	public override void InitializeFooterHierarchy() {

	}

	public override void UpdateSprite() {
		base.UpdateSprite();
	}

	public override void SetQuestion(string s) {
		// Every call clears the answers and sets the correct answer to -1, meaning none. A content
		// change starts only when the question text actually differs, so setting the same text
		// again does not restart it.
		newAnswers = new string[0];
		newCorrectAnswer = -1;

		if (newQuestion != s) {
			newQuestion = s;
			StartContentChange();
		}
	}

	public override void RandomizeButtons() {
		int i = 0;

		// Builds the identity order rather than a shuffle, so three buttons give {0, 1, 2} and no
		// buttons give an empty array.
		buttonIndexes = new int[0];

		for (i = 0; i < buttons.Length; i +=1) {
			buttonIndexes = buttonIndexes.Concat(new int[]{i}).ToArray();
		}
	}

	public override void SetManager(GUIHierarchyManager _manager) {
		// The manager is stored before the base setup runs, so manager is available to it.
		manager = _manager;
		SetManager();
	}

	public override void SetManager () {
		base.SetManager();
	}

	/// <summary>
	/// These overrides only forward to the base class.
	/// </summary>
	public override void SetupAutoLayout() {
		base.SetupAutoLayout();
	}

	public override void UpdateAutoLayout() {
		base.UpdateAutoLayout();
	}

	public override void LateUpdateAutoLayout() {
		base.LateUpdateAutoLayout();
	}

	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType) {
		base.ForceUpdateAutoLayout(changeType);
	}

	public override void UpdateLayoutOrientation() {
		base.UpdateLayoutOrientation();
	}

	public override void StartContentChange() {
		base.StartContentChange();
	}

	public override void DoContentChange() {
		base.DoContentChange();
	}

	public override void EndContentChange() {
		base.EndContentChange();
	}

	/// <summary>
	/// The first parameter is the pointer event data and the second is the clicked button. Each of
	/// the three buttons maps to one chess-window action, and any other button gets only the base
	/// handling.
	/// </summary>
	public virtual void OnButtonClick(object[] _params) {
		base.OnButtonClick(_params);

		PointerEventData _data = (PointerEventData)_params[0];
		GUIHierarchyButton _button = (GUIHierarchyButton)_params[1];

		if (_button == restartButton) {
			logicChessWindow.DoRestart();
		}

		if (_button == stepBackButton) {
			logicChessWindow.DoStepBack();
		}

		if (_button == solutionButton) {
			logicChessWindow.DoSolution();
		}
	}
}
