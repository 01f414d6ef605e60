/*
 * Shows a quiz window whose footer holds a progress count, back and forward step buttons and a
 * state button whose image follows the quiz state. It hides the question wrapper when the question
 * text has only empty lines. SetQuestion stores new text and arms doStartContentChange;
 * DoContentChange then puts the text into the label and shows or hides the wrapper. Forward, back
 * and show-questions events are passed on to the WindowQuizScale component that
 * InitializeCustomWindow finds on the custom window. SetButtonState switches evaluation mode
 * whenever the state moves between Evaluate and any other quiz state. The clear and reset
 * overrides are empty, so the base versions of those do not run.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using LitJson;

[System.Serializable]
public class GUIHierarchyWindowQuizScale : GUIHierarchyWindowQuiz
{
	/// <summary>
	/// Found in InitializeCustomWindow; the forwarding handlers below use it without a null check,
	/// so it must be set before they run.
	/// </summary>
	public WindowQuizScale windowQuizScale;

	// MonoBehaviour
    public override void Awake()
    {
        base.Awake();
        useShowQuestionsButton = false;
    }
    public override void Start()
    {
        base.Start();
    }
	public override void Update()
    {
        base.Update();
    }

	// GUIHierarchyWindowQuiz
	public override void OnShowQuestionsChange()
	{
		base.OnShowQuestionsChange();
		// After the base handling, the inspector window of the scale component is switched off.
		windowQuizScale.SetInspectorWindow(false);
	}
	public override void OnForwardButtonClick()
	{
		// Base handling runs first, then the click is passed to the scale component; the back
		// button follows the same order.
		base.OnForwardButtonClick();
		windowQuizScale.OnForwardButtonClick();
	}
	public override void OnBackButtonClick()
	{
		base.OnBackButtonClick();
		windowQuizScale.OnBackButtonClick();
	}

	// CHG
    public override bool InitializationRequirementsMet()
    {
        if (!initialized)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public override bool ReadyToInitialize()
    {
        if (InitializationAllowed() && InitializationRequirementsMet())
        {
            return true;
        }
        else
        {
            return false;
        }
    }
	public override void Initialize()
	{
		base.Initialize();
		// The question wrapper and label are registered with evaluateWrapper, while the footer
		// separator and state button are registered with this window.
		evaluateWrapper.AddHierarchyElement(questionWrapper);
        evaluateWrapper.AddHierarchyElement(questionLabel);
        AddHierarchyElement(footerSeparator);
        AddHierarchyElement(footerStateButton);
        // Runs one content change right away, so the label gets the current question as soon as
        // initialization finishes.
        DoContentChange();
	}
	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();
    	if (customWindow != null)
    	{
    		windowQuizScale = customWindow.gameObject.GetComponent<WindowQuizScale>();
    		if (windowQuizScale != null)
    		{
	    		windowQuizScale.SetGUIHierarchyWindowQuizScale(this);
    		}
    	}
	}
	public override void InitializeHierarchy()
	{
        base.InitializeHierarchy();
	}
	public override void InitializeFooterHierarchy()
	{
        // The step-button elements are reused when already present. The sum wrappers, icons and
        // labels below are created on each call without that check.
        if (!footerShowQuestionsContent)
        {
            footerShowQuestionsContent = manager.CreateGUIHierarchyElement("footerShowQuestionsContent", footer.transform);
        }
        footerShowQuestionsContent.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        footerShowQuestionsContent.layoutElementSettings.flexibleWidth = 1;
        // Only windows other than panels let this footer content grow vertically.
        if (this.windowType != WindowType.Panel)
        {
            footerShowQuestionsContent.layoutElementSettings.flexibleHeight = 1;
        }
        footerShowQuestionsContent.SetLayoutElement(footerShowQuestionsContent.layoutElementSettings);
        footerShowQuestionsContent.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        footerShowQuestionsContent.layoutGroupSettings.childForceExpandHeight = true;
        footerShowQuestionsContent.SetHorizontalLayoutGroup(footerShowQuestionsContent.layoutGroupSettings);

        showQuestionsSumWrapper = manager.CreateGUIHierarchyElement("showQuestionsSumWrapper", footerShowQuestionsContent.transform);
        showQuestionsSumWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        showQuestionsSumWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        // RectOffset takes left, right, top, bottom, so this adds 1 unit of bottom padding.
        showQuestionsSumWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 1);
        showQuestionsSumWrapper.layoutGroupSettings.paddingMirror = true;
        showQuestionsSumWrapper.SetHorizontalLayoutGroup(showQuestionsSumWrapper.layoutGroupSettings);
        showQuestionsSumWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        showQuestionsSumWrapper.layoutElementSettings.flexibleWidth = 1;
        showQuestionsSumWrapper.SetLayoutElement(showQuestionsSumWrapper.layoutElementSettings);

        showQuestionsSumIconWrapper = manager.CreateGUIHierarchyElement("showQuestionsSumIconWrapper", showQuestionsSumWrapper.transform);
        showQuestionsSumIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // A right padding of 5 puts a gap between the score icon and its label.
        showQuestionsSumIconWrapper.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
        showQuestionsSumIconWrapper.layoutGroupSettings.paddingMirror = true;
        showQuestionsSumIconWrapper.SetHorizontalLayoutGroup(showQuestionsSumIconWrapper.layoutGroupSettings);
        showQuestionsSumIcon = manager.CreateGUIHierarchyImage("showQuestionsSumIcon", showQuestionsSumIconWrapper.transform, "GUI Quiz Game Score Icon All");
        showQuestionsSumIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        showQuestionsSumIcon.layoutElementSettings.preferredWidth = 26;
        showQuestionsSumIcon.layoutElementSettings.preferredHeight = 26;
        showQuestionsSumIcon.SetLayoutElement(showQuestionsSumIcon.layoutElementSettings);
        showQuestionsSumLabel = manager.CreateGUIHierarchyLabel("showQuestionsSumLabel", showQuestionsSumWrapper.transform, "Quiz Game Score Label");

        if (!showQuestionsStepButtonWrapper)
        {
            showQuestionsStepButtonWrapper = manager.CreateGUIHierarchyElement("showQuestionsStepButtonWrapper", footerShowQuestionsContent.transform);
        }
        showQuestionsStepButtonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        showQuestionsStepButtonWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        showQuestionsStepButtonWrapper.layoutGroupSettings.childAlignmentMirror = true;
        showQuestionsStepButtonWrapper.layoutGroupSettings.childForceExpandHeight = false;
        showQuestionsStepButtonWrapper.SetHorizontalLayoutGroup(showQuestionsStepButtonWrapper.layoutGroupSettings);

        if (!stepButtonSeparator1)
        {
        	// The row is ordered separator, previous button, separator, next button. Each
        	// separator is a 1 x 40 line and each button is 26 x 26.
        	stepButtonSeparator1 = manager.CreateGUIHierarchyImage("stepButtonSeparator1", showQuestionsStepButtonWrapper.transform, "GUI Quiz Game Button Separator");
        }
        stepButtonSeparator1.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        stepButtonSeparator1.layoutElementSettings.preferredWidth = 1;
        stepButtonSeparator1.layoutElementSettings.preferredHeight = 40;
        stepButtonSeparator1.SetLayoutElement(stepButtonSeparator1.layoutElementSettings);

        if (!showQuestionsPreviousButton)
        {
            showQuestionsPreviousButton = manager.CreateGUIHierarchyButton("showQuestionsPreviousButton", showQuestionsStepButtonWrapper.transform, "GUI Tool Bar Button Back", "");
        }
        showQuestionsPreviousButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        showQuestionsPreviousButton.layoutElementSettings.preferredWidth = 26;
        showQuestionsPreviousButton.layoutElementSettings.preferredHeight = 26;
        showQuestionsPreviousButton.SetLayoutElement(showQuestionsPreviousButton.layoutElementSettings);
        // Both step buttons name this window's GameObject as their click callback target.
        showQuestionsPreviousButton.SetClickCallbackObject(this.gameObject);

        if (!stepButtonSeparator2)
        {
        	stepButtonSeparator2 = manager.CreateGUIHierarchyImage("stepButtonSeparator2", showQuestionsStepButtonWrapper.transform, "GUI Quiz Game Button Separator");
        }
        stepButtonSeparator2.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        stepButtonSeparator2.layoutElementSettings.preferredWidth = 1;
        stepButtonSeparator2.layoutElementSettings.preferredHeight = 40;
        stepButtonSeparator2.SetLayoutElement(stepButtonSeparator2.layoutElementSettings);

        if (!showQuestionsNextButton)
        {
            showQuestionsNextButton = manager.CreateGUIHierarchyButton("showQuestionsNextButton", showQuestionsStepButtonWrapper.transform, "GUI Tool Bar Button Forward", "");
        }
        showQuestionsNextButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        showQuestionsNextButton.layoutElementSettings.preferredWidth = 26;
        showQuestionsNextButton.layoutElementSettings.preferredHeight = 26;
        showQuestionsNextButton.SetLayoutElement(showQuestionsNextButton.layoutElementSettings);
        showQuestionsNextButton.SetClickCallbackObject(this.gameObject);

        // A second score row in footerContent, separate from the show-questions footer; its
        // sumLabel is the one SetScores writes.
        iconsWrapper = manager.CreateGUIHierarchyElement("iconsWrapper", footerContent.transform);
        iconsWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
        iconsWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // Top padding of 4 moves the icon row down from the footer edge.
        iconsWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 4, 0);
        iconsWrapper.layoutGroupSettings.childForceExpandHeight = true;
        iconsWrapper.SetHorizontalLayoutGroup(iconsWrapper.layoutGroupSettings);
        sumWrapper = manager.CreateGUIHierarchyElement("sumWrapper", iconsWrapper.transform);
        sumWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        sumWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        sumWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 1);
        sumWrapper.layoutGroupSettings.paddingMirror = true;
        sumWrapper.SetHorizontalLayoutGroup(sumWrapper.layoutGroupSettings);
        sumWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        sumWrapper.layoutElementSettings.flexibleWidth = 1;
        sumWrapper.SetLayoutElement(sumWrapper.layoutElementSettings);
        sumIconWrapper = manager.CreateGUIHierarchyElement("sumIconWrapper", sumWrapper.transform);
        sumIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        sumIconWrapper.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
        sumIconWrapper.layoutGroupSettings.paddingMirror = true;
        sumIconWrapper.SetHorizontalLayoutGroup(sumIconWrapper.layoutGroupSettings);
        sumIcon = manager.CreateGUIHierarchyImage("sumIcon", sumIconWrapper.transform, "GUI Quiz Game Score Icon All");
        sumIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        sumIcon.layoutElementSettings.preferredWidth = 26;
        sumIcon.layoutElementSettings.preferredHeight = 26;
        sumIcon.SetLayoutElement(sumIcon.layoutElementSettings);
        sumLabel = manager.CreateGUIHierarchyLabel("sumLabel", sumWrapper.transform, "Quiz Game Score Label");
	}
	public override void SetScores()
	{
		// Shows the number of questions already passed, for example "2" while on question 3. The
		// null checks let this run before the footer is built.
		if (this.sumLabel != null && this.sumLabel.label != null)
        {
            this.sumLabel.label.SetText((this.currentQuestion - 1) + "");
        }
	}
	public override void Show()
	{
		base.Show();
	}
	public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    // GUIHierarchyElement manager.
	public override void SetManager(GUIHierarchyManager _manager)
	{
		manager = _manager;
		SetManager();
	}
	public override void SetManager()
	{
		base.SetManager();
	}

	// GUIHierarchyElement auto layout.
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
		// The height is updated after the base late layout, so it uses sizes from the current
		// layout pass.
		UpdateHeight();
	}
	public override void UpdateMaxWidth()
	{
		base.UpdateMaxWidth();
		if (questionLabel != null)
	    {
	    	// The layout group is fetched from the component once and then reused.
	    	if (questionWrapper.horizontalLayoutGroup == null)
	    	{
		    	questionWrapper.horizontalLayoutGroup = questionWrapper.GetComponent<HorizontalLayoutGroup>();
		    }
		    // The label's maximum width is the scroll rect width minus the wrapper's left and
		    // right padding. Example: 500 wide with padding 10 and 10 gives 480.
		    this.questionWrapperPadding = questionWrapper.horizontalLayoutGroup.padding.left + questionWrapper.horizontalLayoutGroup.padding.right;
        	questionLabel.SetMaxWidth(this.windowScrollRect.rectTransform.rect.width - questionWrapperPadding);
        	questionLabel.UpdateLabelLayoutElement();
        }
	}
	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout(changeType);
	}
	public override void UpdateLayoutOrientation()
	{
		base.UpdateLayoutOrientation();
	}

	// GUIHierarchyElement content auto layout.
	public override void StartContentChange()
	{
		base.StartContentChange();
	}
    public override void DoContentChange()
    {
        base.DoContentChange();
        // UpdateContent runs after the base content change and before the label gets the new text.
        this.UpdateContent();
        if (this.questionLabel != null)
        {
            questionLabel.SetActive(true);
        }
        if (questionLabel != null && questionLabel.label != null)
        {
            // The activeSelf checks skip SetActive calls that would not change the wrapper's
            // state.
            questionLabel.label.SetNewText(this.newQuestion);
            if (!this.IsQuestionValid())
            {
            	if (questionWrapper.gameObject.activeSelf)
                {
                    questionWrapper.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!questionWrapper.gameObject.activeSelf)
                {
                    questionWrapper.gameObject.SetActive(true);
                }
            }
        }
    }
    public override bool IsQuestionValid()
    {
        // "\n"[0] is the newline char. The result is true as soon as any line is non-empty: "\n\n"
        // gives three empty strings and false, while "a\n" or " " gives true. newQuestion must not
        // be null.
        string[] s = this.newQuestion.Split("\n"[0]);
        foreach (string _s in s)
        {
            if (_s != "")
            {
                return true;
            }
        }
        return false;
    }
	public override void EndContentChange()
	{
		base.EndContentChange();
	}

	// GUIHierarchyWindowQuiz
	public override void SetQuestion(string s)
	{
		// Identical text changes nothing. New text arms doStartContentChange with its maximum
		// value.
		if (newQuestion != s)
        {
        	this.newQuestion = "";
            this.newQuestion = s;
            this.doStartContentChange = this.doStartContentChangeMax;
        }
	}
    /// <summary>
    /// Empty overrides stop the base clear and reset logic from running for this window.
    /// </summary>
    public override void ClearQuestion()
    {
    }
	public override void ClearAnswers()
    {
    }
    public override void SetScores(int _scoreCorrect, int _scoreWrong, int _currentQuestion, int _maxQuestion, bool showTextures)
    {
    	// Only the four score values reach the base; showTextures is not passed on.
    	base.SetScores(_scoreCorrect, _scoreWrong, _currentQuestion, _maxQuestion);
    }
	public override void ResetScores()
    {
    }
	public override void SetButtonState(QuizButtonState _buttonState)
    {
    	if (footerStateButton != null)
        {
            // Evaluate uses the restart image. A value not listed leaves the image unchanged.
            switch (_buttonState)
            {
                case QuizButtonState.Waiting:
                {
                    footerStateButton.SetImageData(manager.GetImageData("GUI Quiz State Button Waiting"));
                    break;
                }
                case QuizButtonState.Correct:
                {
                    footerStateButton.SetImageData(manager.GetImageData("GUI Quiz State Button Correct"));
                    break;
                }
                case QuizButtonState.Wrong:
                {
                    footerStateButton.SetImageData(manager.GetImageData("GUI Quiz State Button Wrong"));
                    break;
                }
                case QuizButtonState.Next:
                {
                    footerStateButton.SetImageData(manager.GetImageData("GUI Quiz State Button Next"));
                    break;
                }
                case QuizButtonState.Evaluate:
                {
                    footerStateButton.SetImageData(manager.GetImageData("GUI Quiz State Button Restart"));
                    break;
                }
            }
        }

        // Compares the new state with the stored previous state, so it must run before the
        // assignment below. Wrong to Evaluate calls SetEvaluation(true), Evaluate to Waiting calls
        // SetEvaluation(false), and Correct to Next makes no call.
        if (ContentQuizState(_buttonState) && !ContentQuizState(this.buttonState))
        {
            this.SetEvaluation(false);
        }
        if (!ContentQuizState(_buttonState) && ContentQuizState(this.buttonState))
        {
            this.SetEvaluation(true);
        }

        this.buttonState = _buttonState;
    }
    public override bool ContentQuizState(QuizButtonState _buttonState)
    {
        bool _contentQuizState = false;

        // Every listed state except Evaluate counts as a content quiz state; any other value stays
        // false.
        switch (_buttonState)
        {
            case QuizButtonState.Waiting:
            {
                _contentQuizState = true;
                break;
            }
            case QuizButtonState.Correct:
            {
                _contentQuizState = true;
                break;
            }
            case QuizButtonState.Wrong:
            {
                _contentQuizState = true;
                break;
            }
            case QuizButtonState.Next:
            {
                _contentQuizState = true;
                break;
            }
            case QuizButtonState.Evaluate:
            {
                _contentQuizState = false;
                break;
            }
        }

        return _contentQuizState;
    }
    override public void OnButtonClick(params object[] _params)
    {
        base.OnButtonClick(_params);

        // Expects a PointerEventData first and a GUIHierarchyButton second; other types make the
        // casts throw InvalidCastException.
        PointerEventData data = (PointerEventData)_params[0];
        GUIHierarchyButton guiHierarchyButton = (GUIHierarchyButton)_params[1];

    }
}
