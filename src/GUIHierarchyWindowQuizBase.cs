/*
 * Builds and runs a quiz window that switches between two content pages, a quiz page and an
 * evaluation page, and shows running scores in its footer. InitializeHierarchy creates or reuses
 * the layout objects. These are the evaluation image, label, separator and restart button, the eye
 * button in the header and, for Quiz and HeaderAndFooter windows, the footer score row and
 * question stepper. Initialize then registers those objects with the window and the evaluation
 * page. Callers push state through SetScores, SetEvaluation, SetQuestionCount,
 * SetCurrentQuestionNum, SetTextures and the text setters; evaluate text, restart text and the
 * texture are kept in fields when set before their UI exists and are applied once the hierarchy is
 * built. Each frame, Update runs a countdown-triggered layout pass, one-shot score presets, the
 * footer swap when showQuestions flips, button visibility capping and any pending label style.
 */
using UnityEngine;
using System.Linq;

using UnityEngine.UI;

/// <summary>
/// Subclasses fill in UpdateMaxWidth, OnForwardButtonClick and OnBackButtonClick, which are empty
/// here, and can override the virtual score, text and evaluation methods to change what is shown.
/// </summary>
[System.Serializable()]
public class GUIHierarchyWindowQuizBase : GUIHierarchyWindow {

	public int buttonIndex;

	/// <summary>
	/// Footer row holding the sum, correct and wrong groups; each group is a wrapper with an icon
	/// wrapper and a label, and InitializeHierarchy orders each icon wrapper before its label.
	/// </summary>
	public GUIHierarchyElement iconsWrapper;

	/// <summary>
	/// Two pages under contentWrapper; InitializeHierarchy and SetEvaluation each call
	/// SetContentActive on one of them to choose which is shown.
	/// </summary>
	public GUIHierarchyWindowContent quizWrapper;
	public GUIHierarchyWindowContent evaluateWrapper;

	public GUIHierarchyElement sumWrapper;
	public GUIHierarchyImage sumIcon;
	public GUIHierarchyElement sumIconWrapper;
	public GUIHierarchyLabel sumLabel;

	public GUIHierarchyElement correctWrapper;
	public GUIHierarchyImage correctIcon;
	public GUIHierarchyElement correctIconWrapper;
	public GUIHierarchyLabel correctLabel;

	public GUIHierarchyElement wrongWrapper;
	public GUIHierarchyImage wrongIcon;
	public GUIHierarchyElement wrongIconWrapper;
	public GUIHierarchyLabel wrongLabel;

	/// <summary>
	/// Header wrapper around the eye button; SetEvaluation hides it, and the button with it, on the
	/// evaluation page and shows it again on the quiz page.
	/// </summary>
	public GUIHierarchyElement showQuestionsButtonPadding;
	public GUIHierarchyButton showQuestionsButton;

	/// <summary>
	/// Target visibility for the eye button: Update gives the button the lower of this and the
	/// window's own visibility, so it never shows more than the window does. OnShowQuestionsChange
	/// sets it to 1 while questions are shown and 0.5 otherwise.
	/// </summary>
	public float showQuestionsButtonVisibility = 0f;

	/// <summary>
	/// Caps for the step buttons, used in Update the same way as the eye button's; at their default
	/// of 0 the lower-of rule leaves those buttons at 0 whenever the window's visibility is 0 or
	/// more.
	/// </summary>
	public float showQuestionsNextButtonVisibility = 0f;
	public float showQuestionsPreviousButtonVisibility = 0f;

	/// <summary>
	/// Alternate footer that replaces footerContent while showQuestions is true; it holds the
	/// current/count label and the previous and next step buttons.
	/// </summary>
	public GUIHierarchyElement footerShowQuestionsContent;

	public GUIHierarchyElement showQuestionsSumWrapper;
	public GUIHierarchyImage showQuestionsSumIcon;
	public GUIHierarchyElement showQuestionsSumIconWrapper;
	public GUIHierarchyLabel showQuestionsSumLabel;

	public GUIHierarchyElement showQuestionsStepButtonWrapper;

	public GUIHierarchyImage stepButtonSeparator1;
	public GUIHierarchyImage stepButtonSeparator2;

	public GUIHierarchyButton showQuestionsPreviousButton;
	public GUIHierarchyButton showQuestionsNextButton;

	public GUIHierarchyLabel evaluateLabel;

	public GUIHierarchyElement evaluateLabelWrapper;

	public GUIHierarchyImage evaluateSeparator;
	public GUIHierarchyButton evaluateRestartButton;
	/// <summary>
	/// One-shot flags read by Update, which applies a fixed five-question result and clears the
	/// flag: Excellent is 5 correct and 0 wrong (100 percent), Good is 4 and 1 (80 percent, still
	/// green), Bad is 3 and 2 (60 percent, red).
	/// </summary>
	public bool setScoreExcellent = false;
	public bool setScoreGood = false;
	public bool setScoreBad = false;

	public GUIHierarchyElement evaluateImageWrapper;
	public GUIHierarchyImage evaluateImage;

	/// <summary>
	/// showQuestions is the requested state and lastShowQuestions the state Update last acted on;
	/// Update calls OnShowQuestionsChange whenever they differ.
	/// </summary>
	public bool showQuestions = false;
	public bool lastShowQuestions = false;

	/// <summary>
	/// Frame countdown for a deferred layout pass, where -1 means idle. Update decrements it while
	/// it is above -1 and calls UpdateAutoLayout when it reaches 0, so a value of 4 lays out on the
	/// fourth Update and settles at -1 on the fifth without another pass.
	/// updateWindowCountdownStart holds 4.
	/// </summary>
	public int updateWindowCountdown = -1;
	public int updateWindowCountdownStart = 4;

	/// <summary>
	/// Pending font style for evaluateLabel: Update applies a non-empty value through SetFontData
	/// and then clears it, so writing a style name schedules one restyle. SetScores and
	/// InitializeHierarchy write it.
	/// </summary>
	protected string evaluateLabelStyle = "";
	protected string restartLabelStyle = "Evaluate Button Restart";

	/// <summary>
	/// Stored score state; the parameterless SetScores redraws the footer labels from these,
	/// showing the correct and wrong counts and currentQuestion/maxQuestion as the sum.
	/// </summary>
	protected int scoreCorrect = 0;
	protected int scoreWrong = 0;
	protected int currentQuestion = 0;
	protected int maxQuestion = 0;

	protected float buttonPadding = 0f;

	/// <summary>
	/// Chooses the page: Quiz or Unknown selects quizWrapper when the hierarchy is built, Evaluate
	/// selects evaluateWrapper. SetEvaluation only ever stores Evaluate or Quiz, and SetScores
	/// adjusts the evaluation image and label padding only while the state is still Unknown.
	/// </summary>
	protected WindowQuizBaseEvaluationState evaluationState;

	protected int[] buttonIndexes = new int[0];

	/// <summary>
	/// Texture kept by SetTextures so InitializeHierarchy can apply it when it was set before
	/// evaluateImage existed.
	/// </summary>
	protected Texture2D evaluateTexture;

	/// <summary>
	/// Values for the current/count label in the show-questions footer, kept apart from
	/// currentQuestion and maxQuestion, which feed the score row.
	/// </summary>
	protected int questionCount = 0;
	protected int currentQuestionNum = 0;

	/// <summary>
	/// Texts set before the evaluate label or restart button exist; InitializeHierarchy applies
	/// them when it creates those objects, and an empty string means nothing is pending.
	/// </summary>
	protected string evaluateLabelText = "";
	protected string evaluateRestartButtonText = "";

	/// <summary>
	/// Read only at the end of InitializeHierarchy to set the eye button active or inactive, so
	/// SetUseShowQuestionsButton has to run before the hierarchy is built to have an effect.
	/// </summary>
	protected bool useShowQuestionsButton = true;

	/// <summary>
	/// Width follows the window and height follows the content, in line with the preferred-height
	/// ContentSizeFitters that InitializeHierarchy gives both pages. Content fade-in delay is
	/// enabled with a cap of 10.
	/// </summary>
	public override void Awake() {
		base.Awake();

		this.widthReference = GUIHierarchyWindowSizeReference.Window;
		this.heightReference = GUIHierarchyWindowSizeReference.Content;

		this.useContentFadeInDelay = true;
		this.contentFadeInDelayMax = 10;
	}
	
	public override void Start () {
		base.Start();
	}
	
	public override void Update () {
		base.Update();

		if (this.updateWindowCountdown > -1) {
			this.updateWindowCountdown--;

			if (this.updateWindowCountdown == 0) {
				this.UpdateAutoLayout();
			}
		}

		if (this.setScoreExcellent) {
			this.SetScores(5, 0, 5, 5);
			this.setScoreExcellent = false;
		}
		
		if (this.setScoreGood) {
			this.SetScores(4, 1, 5, 5);
			this.setScoreGood = false;
		}
		
		if (this.setScoreBad) {
			this.SetScores(3, 2, 5, 5);
			this.setScoreBad = false;
		}

		// The footer swap only runs while the eye button exists. lastShowQuestions is updated
		// after the call, so each change is handled once.
		if (this.showQuestionsButton != null) {
			if (this.showQuestions != this.lastShowQuestions) {
				this.OnShowQuestionsChange();

				this.lastShowQuestions = this.showQuestions;
			}

			// With the window at 0.3 and a target of 1, the button gets 0.3; with the window at 1
			// and a target of 0.5, it gets 0.5.
			this.showQuestionsButton.visibility = Mathf.Min(this.visibility, this.showQuestionsButtonVisibility);
		}

		if (this.showQuestionsNextButton != null) {
			this.showQuestionsNextButton.visibility = Mathf.Min(this.visibility, this.showQuestionsNextButtonVisibility);
		}

		if (this.showQuestionsPreviousButton != null) {
			this.showQuestionsPreviousButton.visibility = Mathf.Min(this.visibility, this.showQuestionsPreviousButtonVisibility);
		}

		// While content is fading out, the pending style is left in place and retried on a later
		// frame. Otherwise it is cleared even when the font database or the label is missing, and
		// that request is then dropped.
		if (this.evaluateLabelStyle != "" && this.contentAnimationState != GUIHierarchyContentAnimationState.FadingOut) {
			if (this.manager.guiFontDatabase != null && this.evaluateLabel != null) {
				this.evaluateLabel.SetFontData(new GUIFontDatabaseItem(this.manager.guiFontDatabase.GetFontData(this.evaluateLabelStyle)));
			}

			this.evaluateLabelStyle = "";
		}
	}

	/// <summary>
	/// This and SetCurrentQuestionNum both rewrite the whole current/count text from the two
	/// fields, so they can be called in either order; with 3 and 10 the label reads 3/10. The label
	/// is only written if it already exists, and InitializeFooterHierarchy does not write these
	/// values into a newly created label.
	/// </summary>
	public virtual void SetQuestionCount(int _questionCount) {
		this.questionCount = _questionCount;

		if (this.showQuestionsSumLabel != null && this.showQuestionsSumLabel.label != null) {
			this.showQuestionsSumLabel.label.SetText(this.currentQuestionNum + "/" + this.questionCount);
		}
	}

	public virtual void SetCurrentQuestionNum(int _currentQuestionNum) {

		this.currentQuestionNum = _currentQuestionNum;

		if (this.showQuestionsSumLabel != null && this.showQuestionsSumLabel.label != null) {
			this.showQuestionsSumLabel.label.SetText(this.currentQuestionNum + "/" + this.questionCount);
		}

	}

	/// <summary>
	/// Only stores the flag; the next Update sees showQuestions differ from lastShowQuestions and
	/// then swaps the footers and resets the eye button target.
	/// </summary>
	public virtual void SetShowQuestions(bool _showQuestions) {
		this.showQuestions = _showQuestions;
	}

	/// <summary>
	/// Swaps which footer is active: showing questions hides footerContent, the score row, and
	/// shows footerShowQuestionsContent, and turning it off does the reverse. Each SetActive is
	/// guarded by the current activeSelf, so only real changes are applied. The footers are left
	/// alone unless both exist, but the eye button target is set either way.
	/// </summary>
	public virtual void OnShowQuestionsChange() {
		this.showQuestionsButtonVisibility = this.showQuestions ? 1f : 0.5f;

		if (this.footerContent != null && this.footerShowQuestionsContent != null) {
			if (this.showQuestions && this.footerContent.gameObject.activeSelf) {
				this.footerContent.gameObject.SetActive(false);
			}
			if (this.showQuestions && !this.footerShowQuestionsContent.gameObject.activeSelf) {
				this.footerShowQuestionsContent.gameObject.SetActive(true);
			}

			if (!this.showQuestions && !this.footerContent.gameObject.activeSelf) {
				this.footerContent.gameObject.SetActive(true);
			}
			if (!this.showQuestions && this.footerShowQuestionsContent.gameObject.activeSelf) {
				this.footerShowQuestionsContent.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// True only while initialized is false, so ReadyToInitialize allows Initialize only before
	/// that flag is set and only when InitializationAllowed also agrees.
	/// </summary>
	public override bool InitializationRequirementsMet() {
		return !this.initialized;
	}

	public override bool ReadyToInitialize() {
		return this.InitializationAllowed() && this.InitializationRequirementsMet();
	}

	/// <summary>
	/// For Quiz and HeaderAndFooter windows, registers the footer score row with the window; for
	/// every type, it then registers the evaluation page's parts and the header and stepper
	/// elements. The evaluation label, image, separator and restart button go to evaluateWrapper
	/// both as elements and as graphics, while the two wrappers are added only as elements.
	/// evaluateWrapper is used without a null check, so it must already be assigned;
	/// InitializeHierarchy creates it when missing.
	/// </summary>
	public override void Initialize() {
		base.Initialize();

		switch (this.windowType) {
			case WindowType.HeaderAndFooter:
			case WindowType.Quiz:
				this.AddHierarchyElement(this.iconsWrapper);

				this.AddHierarchyElement(this.sumWrapper);
				this.AddHierarchyElement(this.sumIcon);
				this.AddHierarchyElement(this.sumIconWrapper);
				this.AddHierarchyElement(this.sumLabel);

				this.AddHierarchyElement(this.correctWrapper);
				this.AddHierarchyElement(this.correctIcon);
				this.AddHierarchyElement(this.correctIconWrapper);
				this.AddHierarchyElement(this.correctLabel);

				this.AddHierarchyElement(this.wrongWrapper);
				this.AddHierarchyElement(this.wrongIcon);
				this.AddHierarchyElement(this.wrongIconWrapper);
				this.AddHierarchyElement(this.wrongLabel);
				break;
			case WindowType.Header:
				break;
			case WindowType.Panel:
				break;
		}

		this.evaluateWrapper.AddHierarchyElement(this.evaluateLabel);
		this.evaluateWrapper.AddHierarchyElement(this.evaluateImage);
		this.evaluateWrapper.AddHierarchyElement(this.evaluateLabelWrapper);
		this.evaluateWrapper.AddHierarchyElement(this.evaluateImageWrapper);
		this.evaluateWrapper.AddHierarchyElement(this.evaluateSeparator);
		this.evaluateWrapper.AddHierarchyElement(this.evaluateRestartButton);

		this.evaluateWrapper.AddHierarchyGraphic(this.evaluateLabel);
		this.evaluateWrapper.AddHierarchyGraphic(this.evaluateImage);
		this.evaluateWrapper.AddHierarchyGraphic(this.evaluateSeparator);
		this.evaluateWrapper.AddHierarchyGraphic(this.evaluateRestartButton);

		this.AddHierarchyElement(this.showQuestionsButtonPadding);
		this.AddHierarchyElement(this.showQuestionsButton);

		this.AddHierarchyElement(this.footerShowQuestionsContent);

		this.AddHierarchyElement(this.showQuestionsSumWrapper);
		this.AddHierarchyElement(this.showQuestionsSumIcon);
		this.AddHierarchyElement(this.showQuestionsSumIconWrapper);
		this.AddHierarchyElement(this.showQuestionsSumLabel);

		this.AddHierarchyElement(this.showQuestionsStepButtonWrapper);

		this.AddHierarchyElement(this.stepButtonSeparator1);
		this.AddHierarchyElement(this.stepButtonSeparator2);

		this.AddHierarchyElement(this.showQuestionsPreviousButton);
		this.AddHierarchyElement(this.showQuestionsNextButton);

		// Forces a mismatch so the next Update runs OnShowQuestionsChange and brings the footers
		// and eye button in line with showQuestions.
		this.lastShowQuestions = !this.showQuestions;
	}

	public override void InitializeCustomWindow() {
		base.InitializeCustomWindow();
	}

	/// <summary>
	/// Makes a named child UI object under parent through the manager, adds a
	/// GUIHierarchyWindowContent to it and hands it the same manager; InitializeHierarchy uses it
	/// for the quiz and evaluate pages.
	/// </summary>
	public virtual GUIHierarchyWindowContent CreateContentWrapper(string name, Transform parent) {
		GUIHierarchyWindowContent output = this.manager.CreateUIElement(name, parent, null).gameObject.AddComponent<GUIHierarchyWindowContent>();
		output.SetManager(this.manager);

		return output;
	}

	/// <summary>
	/// Reuses already assigned objects where a null check is present: the two pages, the evaluate
	/// image and its wrapper, and the eye button and its padding. The evaluate label and its
	/// wrapper, the separator and the restart button are created anew on each call. Layout settings
	/// are rewritten every time, so values set earlier on reused objects are replaced.
	/// </summary>
	public override void InitializeHierarchy() {
		base.InitializeHierarchy();

		// Ten units of top padding above whichever page is active.
		this.contentWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 10, 0);
		this.contentWrapper.SetVerticalLayoutGroup(this.contentWrapper.layoutGroupSettings);

		if (this.quizWrapper == null) {
			this.quizWrapper = this.CreateContentWrapper("quizWrapper", this.contentWrapper.rectTransform);
		}
		// Each page stacks its children vertically at full width. Its ContentSizeFitter sets its
		// height to the preferred height of its content and leaves its width to the parent.
		this.quizWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.quizWrapper.layoutGroupSettings.childForceExpandWidth = true;
		this.quizWrapper.SetVerticalLayoutGroup(this.quizWrapper.layoutGroupSettings);
		this.quizWrapper.contentSizeFitter = this.quizWrapper.gameObject.AddComponent<ContentSizeFitter>();
		this.quizWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		this.quizWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
		this.RegisterContent(this.quizWrapper);

		if (this.evaluateWrapper == null) {
			this.evaluateWrapper = this.CreateContentWrapper("evaluateWrapper", this.contentWrapper.rectTransform);
		}
		this.evaluateWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.evaluateWrapper.layoutGroupSettings.childForceExpandWidth = true;
		this.evaluateWrapper.SetVerticalLayoutGroup(this.evaluateWrapper.layoutGroupSettings);
		this.evaluateWrapper.contentSizeFitter = this.evaluateWrapper.gameObject.AddComponent<ContentSizeFitter>();
		this.evaluateWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		this.evaluateWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
		this.RegisterContent(this.evaluateWrapper);

		// Unknown counts as the quiz page, so a window that never had SetEvaluation called opens
		// on the quiz.
		if (this.evaluationState == WindowQuizBaseEvaluationState.Quiz || this.evaluationState == WindowQuizBaseEvaluationState.Unknown) {
			this.quizWrapper.SetContentActive();
		} else {
			this.evaluateWrapper.SetContentActive();
		}

		// Only Quiz and HeaderAndFooter windows get the footer score row and question stepper. For
		// Header and Panel windows, those fields keep whatever they held, possibly null, and the
		// rect transform orders below and Initialize still refer to them.
		switch (this.windowType) {
			case WindowType.HeaderAndFooter:
			case WindowType.Quiz:
				this.InitializeFooterHierarchy();
				break;
			case WindowType.Header:
				break;
			case WindowType.Panel:
				break;
		}

		if (this.evaluateImageWrapper == null) {
			this.evaluateImageWrapper = this.manager.CreateGUIHierarchyElement("evaluateImageWrapper", this.evaluateWrapper.transform);
		}
		this.evaluateImageWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.evaluateImageWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 15, 0);
		this.evaluateImageWrapper.layoutGroupSettings.paddingMirror = true;
		this.evaluateImageWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		this.evaluateImageWrapper.layoutGroupSettings.childAlignmentMirror = true;
		this.evaluateImageWrapper.SetHorizontalLayoutGroup(this.evaluateImageWrapper.layoutGroupSettings);
		// Hidden until there is something to show: SetTextures with a texture turns it on, as does
		// a good score while the image already has a sprite.
		this.evaluateImageWrapper.gameObject.SetActive(false);
		if (this.evaluateImage == null) {
			this.evaluateImage = this.manager.CreateGUIHierarchyImage("evaluateImage", this.evaluateImageWrapper.transform, "???");
		}
		this.evaluateImage.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.evaluateImage.layoutElementSettings.preferredWidth = 100f;
		this.evaluateImage.layoutElementSettings.preferredHeight = 100f;
		this.evaluateImage.SetLayoutElement(this.evaluateImage.layoutElementSettings);
		this.evaluateImage.Initialize();
		// Applies a texture that arrived through SetTextures before evaluateImage existed.
		if (this.evaluateTexture != null) {
			this.SetTextures(evaluateTexture);
		}

		this.evaluateLabelWrapper = this.manager.CreateGUIHierarchyElement("evaluateLabelWrapper", this.evaluateWrapper.transform);
		this.evaluateLabelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.evaluateLabelWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 20, 20);
		this.evaluateLabelWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		this.evaluateLabelWrapper.layoutGroupSettings.paddingMirror = true;
		this.evaluateLabelWrapper.SetHorizontalLayoutGroup(this.evaluateLabelWrapper.layoutGroupSettings);
		// The label is created with whatever style is pending at this point. evaluateLabelStyle is
		// then set to green bold and assigned directly as fontData, and because it is left
		// non-empty, the next Update applies it again through SetFontData.
		this.evaluateLabel = this.manager.CreateGUIHierarchyLabel("evaluateLabel", this.evaluateLabelWrapper.transform, this.evaluateLabelStyle);
		if (this.evaluateLabelText != "") {
			this.evaluateLabel.label.SetNewText(this.evaluateLabelText);
		}
		this.evaluateLabelStyle = "Label Green Bold";
		if (this.manager.guiFontDatabase != null) {
			this.evaluateLabel.fontData = new GUIFontDatabaseItem(this.manager.guiFontDatabase.GetFontData(this.evaluateLabelStyle));
		}

		this.evaluateSeparator = this.manager.CreateGUIHierarchyImage("evaluateSeparator", this.evaluateWrapper.transform, "GUI Quiz Game Button Separator");
		this.evaluateSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.evaluateSeparator.layoutElementSettings.preferredHeight = 1f;
		this.evaluateSeparator.SetLayoutElement(this.evaluateSeparator.layoutElementSettings);

		this.evaluateRestartButton = this.manager.CreateGUIHierarchyButton("evaluateRestartButton", this.evaluateWrapper.transform, "");
		// Clicks on the restart button are reported to this window's GameObject; this class's
		// OnButtonClick does not test for this button.
		this.evaluateRestartButton.SetClickCallbackObject(this.gameObject);
		this.evaluateRestartButton.label = this.manager.CreateGUIHierarchyLabel("label", this.evaluateRestartButton.transform, this.restartLabelStyle);
		if (this.evaluateRestartButtonText != "") {
			this.evaluateRestartButton.label.label.SetNewText(this.evaluateRestartButtonText);
		}
		this.evaluateRestartButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.evaluateRestartButton.layoutGroupSettings.padding = new RectOffset(0, 0, 15, 15);
		this.evaluateRestartButton.layoutGroupSettings.paddingMirror = true;
		this.evaluateRestartButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		this.evaluateRestartButton.layoutGroupSettings.childForceExpandWidth = true;
		this.evaluateRestartButton.layoutGroupSettings.childForceExpandHeight = true;
		this.evaluateRestartButton.SetHorizontalLayoutGroup(this.evaluateRestartButton.layoutGroupSettings);
		this.evaluateRestartButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.evaluateRestartButton.layoutElementSettings.preferredHeight = 40f;
		this.evaluateRestartButton.layoutElementSettings.flexibleWidth = 1f;
		this.evaluateRestartButton.SetLayoutElement(this.evaluateRestartButton.layoutElementSettings);

		// Each order lists an icon wrapper before its label, for the sum, correct and wrong groups
		// in turn.
		GUIHierarchyElementRectTransformOrder rectTransformOrder = new GUIHierarchyElementRectTransformOrder();
		rectTransformOrder = new GUIHierarchyElementRectTransformOrder();
		rectTransformOrder.elements = new GUIHierarchyElement[0];
		rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {this.sumIconWrapper}).ToArray();
		rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {this.sumLabel}).ToArray();
		this.AddRectTransformOrder(rectTransformOrder);

		rectTransformOrder = new GUIHierarchyElementRectTransformOrder();
		rectTransformOrder.elements = new GUIHierarchyElement[0];
		rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {this.correctIconWrapper}).ToArray();
		rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {this.correctLabel}).ToArray();
		this.AddRectTransformOrder(rectTransformOrder);

		rectTransformOrder = new GUIHierarchyElementRectTransformOrder();
		rectTransformOrder.elements = new GUIHierarchyElement[0];
		rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {this.wrongIconWrapper}).ToArray();
		rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {this.wrongLabel}).ToArray();
		this.AddRectTransformOrder(rectTransformOrder);

		// The eye button sits in a padding wrapper inside headerContentRight, with 10 units of
		// left padding, sized to its preferred size on both axes.
		if (this.showQuestionsButtonPadding == null) {
			this.showQuestionsButtonPadding = this.manager.CreateGUIHierarchyElement("showQuestionsButtonPadding", this.headerContentRight.transform);
		}

		this.showQuestionsButtonPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.showQuestionsButtonPadding.layoutGroupSettings.padding = new RectOffset(10, 0, 0, 0);
		this.showQuestionsButtonPadding.layoutGroupSettings.paddingMirror = true;
		this.showQuestionsButtonPadding.SetHorizontalLayoutGroup(this.showQuestionsButtonPadding.layoutGroupSettings);

		this.showQuestionsButtonPadding.contentSizeFitter = this.showQuestionsButtonPadding.gameObject.AddComponent<ContentSizeFitter>();
		this.showQuestionsButtonPadding.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		this.showQuestionsButtonPadding.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

		if (this.showQuestionsButton == null) {
			this.showQuestionsButton = this.manager.CreateGUIHierarchyButton("showQuestionsButton", this.showQuestionsButtonPadding.transform, "GUI Window Icon Eye", "");
		}

		this.showQuestionsButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.showQuestionsButton.layoutElementSettings.minWidth = 26f;
		this.showQuestionsButton.layoutElementSettings.minHeight = 26f;
		this.showQuestionsButton.layoutElementSettings.preferredWidth = 26f;
		this.showQuestionsButton.layoutElementSettings.preferredHeight = 26f;
		this.showQuestionsButton.SetLayoutElement(this.showQuestionsButton.layoutElementSettings);
		// Starts at 0.5, the value OnShowQuestionsChange uses for the off state.
		this.showQuestionsButton.visibility = 0.5f;
		this.showQuestionsButton.SetClickCallbackObject(this.gameObject);

		this.AddGraphicException(this.showQuestionsButton, false);

		rectTransformOrder = new GUIHierarchyElementRectTransformOrder();
		rectTransformOrder.elements = new GUIHierarchyElement[0];
		// Inside the padding wrapper, closeButton is ordered before the eye button.
		rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {this.closeButton}).ToArray();
		rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {this.showQuestionsButton}).ToArray();
		this.showQuestionsButtonPadding.AddRectTransformOrder(rectTransformOrder);

		this.showQuestionsButton.gameObject.SetActive(this.useShowQuestionsButton);
	}

	/// <summary>
	/// Builds two footers. footerShowQuestionsContent goes under footer and holds the current/count
	/// label and a stepper of separator, previous, separator, next. iconsWrapper goes under
	/// footerContent and holds the sum, correct and wrong groups. Only footerShowQuestionsContent,
	/// the stepper wrapper, its separators and its buttons are reused when already assigned; the
	/// label groups and iconsWrapper are created anew on each call.
	/// </summary>
	public virtual void InitializeFooterHierarchy() {
		// Uses Unity's object truth test, so a destroyed object also counts as missing and is
		// recreated.
		if (!footerShowQuestionsContent) {
			this.footerShowQuestionsContent = this.manager.CreateGUIHierarchyElement("footerShowQuestionsContent", footer.transform);
		}

		this.footerShowQuestionsContent.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.footerShowQuestionsContent.layoutElementSettings.flexibleWidth = 1;
		// Panel windows get no flexible height here, while other types let this footer take spare
		// height.
		if (this.windowType != WindowType.Panel) {
			this.footerShowQuestionsContent.layoutElementSettings.flexibleHeight = 1;
		}
		this.footerShowQuestionsContent.SetLayoutElement(this.footerShowQuestionsContent.layoutElementSettings);
		this.footerShowQuestionsContent.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.footerShowQuestionsContent.layoutGroupSettings.childForceExpandHeight = true;
		this.footerShowQuestionsContent.SetHorizontalLayoutGroup(this.footerShowQuestionsContent.layoutGroupSettings);

		// The sum group centres an icon next to the current/count label, and the icon wrapper's
		// right padding of 5 leaves a gap between icon and text.
		this.showQuestionsSumWrapper = this.manager.CreateGUIHierarchyElement("showQuestionsSumWrapper", this.footerShowQuestionsContent.transform);
		this.showQuestionsSumWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.showQuestionsSumWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		this.showQuestionsSumWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 1);
		this.showQuestionsSumWrapper.layoutGroupSettings.paddingMirror = true;
		this.showQuestionsSumWrapper.SetHorizontalLayoutGroup(this.showQuestionsSumWrapper.layoutGroupSettings);
		this.showQuestionsSumWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.showQuestionsSumWrapper.layoutElementSettings.flexibleWidth = 1;
		this.showQuestionsSumWrapper.SetLayoutElement(this.showQuestionsSumWrapper.layoutElementSettings);

		this.showQuestionsSumIconWrapper = this.manager.CreateGUIHierarchyElement("showQuestionsSumIconWrapper", this.showQuestionsSumWrapper.transform);
		this.showQuestionsSumIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.showQuestionsSumIconWrapper.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
		this.showQuestionsSumIconWrapper.layoutGroupSettings.paddingMirror = true;
		this.showQuestionsSumIconWrapper.SetHorizontalLayoutGroup(this.showQuestionsSumIconWrapper.layoutGroupSettings);

		this.showQuestionsSumIcon = this.manager.CreateGUIHierarchyImage("showQuestionsSumIcon", this.showQuestionsSumIconWrapper.transform, "GUI Quiz Game Score Icon All");
		this.showQuestionsSumIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.showQuestionsSumIcon.layoutElementSettings.preferredWidth = 26f;
		this.showQuestionsSumIcon.layoutElementSettings.preferredHeight = 26f;
		this.showQuestionsSumIcon.SetLayoutElement(this.showQuestionsSumIcon.layoutElementSettings);

		this.showQuestionsSumLabel = this.manager.CreateGUIHierarchyLabel("showQuestionsSumLabel", this.showQuestionsSumWrapper.transform, "Quiz Game Score Label");

		if (this.showQuestionsStepButtonWrapper == null) {
			this.showQuestionsStepButtonWrapper = this.manager.CreateGUIHierarchyElement("showQuestionsStepButtonWrapper", footerShowQuestionsContent.transform);
		}
		this.showQuestionsStepButtonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.showQuestionsStepButtonWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		this.showQuestionsStepButtonWrapper.layoutGroupSettings.childAlignmentMirror = true;
		this.showQuestionsStepButtonWrapper.layoutGroupSettings.childForceExpandHeight = false;
		this.showQuestionsStepButtonWrapper.SetHorizontalLayoutGroup(this.showQuestionsStepButtonWrapper.layoutGroupSettings);

		if (this.stepButtonSeparator1 == null) {
			this.stepButtonSeparator1 = this.manager.CreateGUIHierarchyImage("stepButtonSeparator1", this.showQuestionsStepButtonWrapper.transform, "GUI Quiz Game Button Separator");
		}
		this.stepButtonSeparator1.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.stepButtonSeparator1.layoutElementSettings.preferredWidth = 1f;
		this.stepButtonSeparator1.layoutElementSettings.preferredHeight = 40f;
		this.stepButtonSeparator1.SetLayoutElement(this.stepButtonSeparator1.layoutElementSettings);

		if (this.showQuestionsPreviousButton == null) {
			this.showQuestionsPreviousButton = this.manager.CreateGUIHierarchyButton("showQuestionsPreviousButton", this.showQuestionsStepButtonWrapper.transform, "GUI Tool Bar Button Back", "");
		}
		this.showQuestionsPreviousButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.showQuestionsPreviousButton.layoutElementSettings.preferredWidth = 26f;
		this.showQuestionsPreviousButton.layoutElementSettings.preferredHeight = 26f;
		this.showQuestionsPreviousButton.SetLayoutElement(this.showQuestionsPreviousButton.layoutElementSettings);
		this.showQuestionsPreviousButton.SetClickCallbackObject(this.gameObject);

		if (this.stepButtonSeparator2 == null) {
			this.stepButtonSeparator2 = this.manager.CreateGUIHierarchyImage("stepButtonSeparator2", this.showQuestionsStepButtonWrapper.transform, "GUI Quiz Game Button Separator");
		}
		this.stepButtonSeparator2.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.stepButtonSeparator2.layoutElementSettings.preferredWidth = 1f;
		this.stepButtonSeparator2.layoutElementSettings.preferredHeight = 40f;
		this.stepButtonSeparator2.SetLayoutElement(this.stepButtonSeparator2.layoutElementSettings);

		if (this.showQuestionsNextButton == null) {
			this.showQuestionsNextButton = this.manager.CreateGUIHierarchyButton("showQuestionsNextButton", this.showQuestionsStepButtonWrapper.transform, "GUI Tool Bar Button Forward", "");
		}
		this.showQuestionsNextButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.showQuestionsNextButton.layoutElementSettings.preferredWidth = 26f;
		this.showQuestionsNextButton.layoutElementSettings.preferredHeight = 26f;
		this.showQuestionsNextButton.SetLayoutElement(this.showQuestionsNextButton.layoutElementSettings);
		this.showQuestionsNextButton.SetClickCallbackObject(this.gameObject);

		// Fixes the stepper sequence as separator, previous, separator, next.
		GUIHierarchyElementRectTransformOrder rectTransformOrder = new GUIHierarchyElementRectTransformOrder();
		rectTransformOrder.elements = new GUIHierarchyElement[0];
		rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {this.stepButtonSeparator1}).ToArray();
		rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {this.showQuestionsPreviousButton}).ToArray();
		rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {this.stepButtonSeparator2}).ToArray();
		rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {this.showQuestionsNextButton}).ToArray();
		this.AddRectTransformOrder(rectTransformOrder);

		this.iconsWrapper = this.manager.CreateGUIHierarchyElement("iconsWrapper", footerContent.transform);
		this.iconsWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
		this.iconsWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.iconsWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 4, 0);
		this.iconsWrapper.layoutGroupSettings.childForceExpandHeight = true;
		this.iconsWrapper.SetHorizontalLayoutGroup(this.iconsWrapper.layoutGroupSettings);

		// The sum, correct and wrong groups each get flexibleWidth 1, so they share the row's
		// spare width equally.
		this.sumWrapper = this.manager.CreateGUIHierarchyElement("sumWrapper", this.iconsWrapper.transform);
		this.sumWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.sumWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		this.sumWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 1);
		this.sumWrapper.layoutGroupSettings.paddingMirror = true;
		this.sumWrapper.SetHorizontalLayoutGroup(this.sumWrapper.layoutGroupSettings);
		this.sumWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.sumWrapper.layoutElementSettings.flexibleWidth = 1;
		this.sumWrapper.SetLayoutElement(this.sumWrapper.layoutElementSettings);

		this.sumIconWrapper = this.manager.CreateGUIHierarchyElement("sumIconWrapper", this.sumWrapper.transform);
		this.sumIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.sumIconWrapper.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
		this.sumIconWrapper.layoutGroupSettings.paddingMirror = true;
		this.sumIconWrapper.SetHorizontalLayoutGroup(this.sumIconWrapper.layoutGroupSettings);

		this.sumIcon = this.manager.CreateGUIHierarchyImage("sumIcon", this.sumIconWrapper.transform, "GUI Quiz Game Score Icon All");
		this.sumIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.sumIcon.layoutElementSettings.preferredWidth = 26f;
		this.sumIcon.layoutElementSettings.preferredHeight = 26f;
		this.sumIcon.SetLayoutElement(this.sumIcon.layoutElementSettings);

		this.sumLabel = this.manager.CreateGUIHierarchyLabel("sumLabel", this.sumWrapper.transform, "Quiz Game Score Label");

		this.correctWrapper = this.manager.CreateGUIHierarchyElement("correctWrapper", this.iconsWrapper.transform);
		this.correctWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.correctWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		this.correctWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 1);
		this.correctWrapper.layoutGroupSettings.paddingMirror = true;
		this.correctWrapper.SetHorizontalLayoutGroup(this.correctWrapper.layoutGroupSettings);
		this.correctWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.correctWrapper.layoutElementSettings.flexibleWidth = 1;
		this.correctWrapper.SetLayoutElement(this.correctWrapper.layoutElementSettings);

		this.correctIconWrapper = this.manager.CreateGUIHierarchyElement("correctIconWrapper", this.correctWrapper.transform);
		this.correctIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.correctIconWrapper.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
		this.correctIconWrapper.layoutGroupSettings.paddingMirror = true;
		this.correctIconWrapper.SetHorizontalLayoutGroup(this.correctIconWrapper.layoutGroupSettings);

		this.correctIcon = this.manager.CreateGUIHierarchyImage("correctIcon", this.correctIconWrapper.transform, "GUI Quiz Game Score Icon Correct");
		this.correctIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.correctIcon.layoutElementSettings.preferredWidth = 26f;
		this.correctIcon.layoutElementSettings.preferredHeight = 26f;
		this.correctIcon.SetLayoutElement(this.correctIcon.layoutElementSettings);

		this.correctLabel = this.manager.CreateGUIHierarchyLabel("correctLabel", this.correctWrapper.transform, "Quiz Game Score Label");

		this.wrongWrapper = this.manager.CreateGUIHierarchyElement("wrongWrapper", this.iconsWrapper.transform);
		this.wrongWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.wrongWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		this.wrongWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 1);
		this.wrongWrapper.layoutGroupSettings.paddingMirror = true;
		this.wrongWrapper.SetHorizontalLayoutGroup(this.wrongWrapper.layoutGroupSettings);
		this.wrongWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.wrongWrapper.layoutElementSettings.flexibleWidth = 1;
		this.wrongWrapper.SetLayoutElement(this.wrongWrapper.layoutElementSettings);

		this.wrongIconWrapper = this.manager.CreateGUIHierarchyElement("wrongIconWrapper", this.wrongWrapper.transform);
		this.wrongIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.wrongIconWrapper.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
		this.wrongIconWrapper.layoutGroupSettings.paddingMirror = true;
		this.wrongIconWrapper.SetHorizontalLayoutGroup(this.wrongIconWrapper.layoutGroupSettings);

		this.wrongIcon = this.manager.CreateGUIHierarchyImage("wrongIcon", this.wrongIconWrapper.transform, "GUI Quiz Game Score Icon Wrong");
		this.wrongIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.wrongIcon.layoutElementSettings.preferredWidth = 26f;
		this.wrongIcon.layoutElementSettings.preferredHeight = 26f;
		this.wrongIcon.SetLayoutElement(this.wrongIcon.layoutElementSettings);

		this.wrongLabel = this.manager.CreateGUIHierarchyLabel("wrongLabel", this.wrongWrapper.transform, "Quiz Game Score Label");
	}

	public override void Show() {
		base.Show();
	}

	public override void UpdateSprite() {
		base.UpdateSprite();
	}

	/// <summary>
	/// Stores the manager before running the parameterless overload, which passes on to the base.
	/// </summary>
	public override void SetManager(GUIHierarchyManager _manager) {
		this.manager = _manager;
		this.SetManager();
	}

	public override void SetManager() {
		base.SetManager();
	}

	/// <summary>
	/// Stores the texture even when the image is not built yet. When the image exists, the texture
	/// is set up through the manager and the sprite refreshed. The wrapper is shown exactly when a
	/// texture is set, so passing null hides it.
	/// </summary>
	public virtual void SetTextures(Texture2D _texture) {
		this.evaluateTexture = _texture;

		if (this.evaluateImage != null && this.evaluateImage.image != null) {
			this.manager.SetupImage(this.evaluateImage, _texture);
			this.evaluateImage.DoUpdateSprite();
		}

		if (this.evaluateImageWrapper != null) {
			this.evaluateImageWrapper.gameObject.SetActive(this.evaluateTexture != null);
		}
	}

	public override void SetupAutoLayout() {
		base.SetupAutoLayout();
	}

	/// <summary>
	/// UpdateMaxWidth runs before the base layout pass and is skipped while the window is
	/// concealed.
	/// </summary>
	public override void UpdateAutoLayout() {
		if (!this.isConcealed) {
			this.UpdateMaxWidth();
		}

		base.UpdateAutoLayout();
	}

	/// <summary>
	/// Empty hook for subclasses, called from UpdateAutoLayout.
	/// </summary>
	public virtual void UpdateMaxWidth() {
	}

	/// <summary>
	/// UpdateHeight runs after the base late layout pass.
	/// </summary>
	public override void LateUpdateAutoLayout() {
		base.LateUpdateAutoLayout();

		this.UpdateHeight();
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

	/// <summary>
	/// Redraws the score row from the stored counts without changing them.
	/// </summary>
	public virtual void UpdateContent() {
		this.SetScores();
	}

	public override void EndContentChange() {
		base.EndContentChange();
	}

	public void SetUseShowQuestionsButton(bool _useShowQuestionsButton) {
		this.useShowQuestionsButton = _useShowQuestionsButton;
	}

	/// <summary>
	/// Writes straight into the label once it exists; before that, the text is kept in
	/// evaluateLabelText for InitializeHierarchy to apply.
	/// </summary>
	public virtual void SetEvaluateText(string _evaluateText) {
		BralaVel.Debug.Log(this.gameObject.name + " - SetEvaluateText " + _evaluateText);

		if (this.evaluateLabel != null) {
			this.evaluateLabel.label.SetText(_evaluateText);
		} else {
			this.evaluateLabelText = _evaluateText;
		}
	}

	/// <summary>
	/// Same deferral as SetEvaluateText, except that it also buffers the text when the button
	/// exists but has no label yet.
	/// </summary>
	public virtual void SetRestartButtonText(string _restartButtonText) {
		BralaVel.Debug.Log(this.gameObject.name + " - SetRestartButtonText " + _restartButtonText);

		if (this.evaluateRestartButton != null && this.evaluateRestartButton.label != null) {
			this.evaluateRestartButton.label.label.SetText(_restartButtonText);
		} else {
			this.evaluateRestartButtonText = _restartButtonText;
		}
	}

	/// <summary>
	/// Writes the three score labels from the stored fields and skips any label not built yet; 4
	/// correct and 1 wrong on question 5 of 5 shows 4, 1 and 5/5.
	/// </summary>
	public virtual void SetScores() {
		if (this.correctLabel != null && this.correctLabel.label != null) {
			this.correctLabel.label.SetText("" + this.scoreCorrect);
		}

		if (this.wrongLabel != null && this.wrongLabel.label != null) {
			this.wrongLabel.label.SetText("" + this.scoreWrong);
		}

		if (this.sumLabel != null && this.sumLabel.label != null) {
			this.sumLabel.label.SetText(this.currentQuestion + "/" + this.maxQuestion);
		}
	}

	/// <summary>
	/// Stores the counts, colours the evaluate label green at 80 percent or more and red below
	/// that, and refreshes the score row. For example, 4 correct and 1 wrong gives 80 and green,
	/// while 3 and 2 gives 60 and red.
	/// </summary>
	public virtual void SetScores(int _scoreCorrect, int _scoreWrong, int _currentQuestion, int _maxQuestion) {
		this.scoreCorrect = _scoreCorrect;
		this.scoreWrong = _scoreWrong;

		this.currentQuestion = _currentQuestion;
		this.maxQuestion = _maxQuestion;

		int scorePercent = this.GetScorePercent(this.scoreCorrect, this.scoreWrong);

		bool scoreGoodEnough = scorePercent >= 80;

		if (scoreGoodEnough) {
			this.evaluateLabelStyle = "Label Green Bold";
		} else {
			this.evaluateLabelStyle = "Label Red Bold";
		}

		// Applies the font at once; the style also stays in evaluateLabelStyle, so Update applies
		// it again through SetFontData unless content is fading out.
		if (this.evaluateLabel != null && this.manager.guiFontDatabase != null) {
			this.evaluateLabel.fontData = new GUIFontDatabaseItem(this.manager.guiFontDatabase.GetFontData(this.evaluateLabelStyle));
		}

		this.SetScores();

		// Image visibility and label padding follow the score only while evaluationState is
		// Unknown. A good score shows the image wrapper only if the image already has a sprite;
		// this reads evaluateImage without a check, so the image must exist whenever its wrapper
		// does.
		if (this.evaluationState == WindowQuizBaseEvaluationState.Unknown) {
			if (scoreGoodEnough) {
				if (this.evaluateImageWrapper != null) {
					this.evaluateImageWrapper.gameObject.SetActive(this.evaluateImage.image.sprite != null);
				}
			} else {
				if (this.evaluateImageWrapper != null) {
					this.evaluateImageWrapper.gameObject.SetActive(false);
				}
			}

			this.SetupEvaluateLabelWrapper(scoreGoodEnough);
		}
	}

	/// <summary>
	/// Sets the padding around the evaluate label: 20 above and 20 below for a good score, 45 above
	/// and 50 below otherwise. The existing settings object is changed in place and re-applied.
	/// </summary>
	public virtual void SetupEvaluateLabelWrapper(bool scoreGoodEnough) {
		if (scoreGoodEnough) {
			if (this.evaluateLabelWrapper != null && evaluateLabelWrapper.layoutGroupSettings != null) {
				this.evaluateLabelWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 20, 20);
				this.evaluateLabelWrapper.SetHorizontalLayoutGroup(this.evaluateLabelWrapper.layoutGroupSettings);
			}
		} else {
			if (this.evaluateLabelWrapper != null && evaluateLabelWrapper.layoutGroupSettings != null) {
				this.evaluateLabelWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 45, 50);
				this.evaluateLabelWrapper.SetHorizontalLayoutGroup(this.evaluateLabelWrapper.layoutGroupSettings);
			}
		}
	}

	/// <summary>
	/// Gives the percentage of correct answers, rounded up: 2 correct and 1 wrong gives 100/3 times
	/// 2, about 66.67, so 67. No answers gives 0 instead of dividing by zero. Results above 100,
	/// for example from a negative wrong count, are capped at 100, and there is no lower cap.
	/// </summary>
	protected virtual int GetScorePercent(int _scoreCorrect, int _scoreWrong) {
		int percent = 0;
		if (_scoreCorrect + _scoreWrong > 0) {
			percent = Mathf.CeilToInt((100f / (_scoreCorrect + _scoreWrong)) * _scoreCorrect);
		} else {
			percent = 0;
		}

		if (percent > 100) {
			percent = 100;
		}

		return percent;
	}

	/// <summary>
	/// Passing true shows the evaluation page and false shows the quiz page, provided both pages
	/// exist; the state is stored either way, so InitializeHierarchy picks the matching page later.
	/// The eye button's padding wrapper is hidden during evaluation and shown otherwise, and it
	/// changes only when its active state differs.
	/// </summary>
	public virtual void SetEvaluation(bool _evaluation) {
		this.evaluationState = _evaluation ? WindowQuizBaseEvaluationState.Evaluate : WindowQuizBaseEvaluationState.Quiz;

		if (this.quizWrapper != null && this.evaluateWrapper != null) {
			if (this.evaluationState == WindowQuizBaseEvaluationState.Evaluate) {
				this.evaluateWrapper.SetContentActive();
			} else if (this.evaluationState == WindowQuizBaseEvaluationState.Quiz) {
				this.quizWrapper.SetContentActive();
			}
		}

		if (this.showQuestionsButtonPadding != null && this.showQuestionsButtonPadding.gameObject.activeSelf == _evaluation) {
			this.showQuestionsButtonPadding.gameObject.SetActive(!_evaluation);
		}
	}

	/// <summary>
	/// Expects _params to hold the pointer event data at index 0 and the clicked button at index 1;
	/// the casts throw if they hold other types. The eye button toggles showQuestions, and the
	/// visible change happens on the next Update. The next and previous buttons go to the virtual
	/// hooks below.
	/// </summary>
	public override void OnButtonClick(object[] _params) {
		base.OnButtonClick(_params);

		var saveClickPosition = (UnityEngine.EventSystems.PointerEventData) _params[0];
		var button = (GUIHierarchyButton) _params[1];

		if (button == this.showQuestionsButton) {
			this.SetShowQuestions(!this.showQuestions);
		}

		if (button == this.showQuestionsNextButton) {
			this.OnForwardButtonClick();
		}

		if (button == this.showQuestionsPreviousButton) {
			this.OnBackButtonClick();
		}
	}

	/// <summary>
	/// Empty hooks called for the next and previous step buttons; subclasses supply the navigation.
	/// </summary>
	public virtual void OnForwardButtonClick() {
		
	}

	public virtual void OnBackButtonClick() {
		
	}
}
