/*
 * Runs a multiple-choice quiz window: a question above lettered answer rows, a footer with score
 * counters and a state button, and an evaluation screen once buttonState is Evaluate. Outside
 * logic fills it through SetQuestion, SetAnswers or AddAnswer, SetCorrectAnswer and SetScores, and
 * clicks go back out as custom events through kService.events or as SendMessage calls on
 * logicQuizObject. Most setters also pass their value on to guiHierarchyWindowQuiz when one is
 * attached. Display strings are kept apart from raw strings, and the Update* methods clear flags
 * so that the next ContentQuiz pass rebuilds right-to-left text and resizes the window. Update
 * places an explanation panel beside the window after a click and relays inspector-mode changes to
 * the logic object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;



[System.Serializable]
[AddComponentMenu("Accessories/Windows/WindowQuiz")]
public class WindowQuiz : kWindow {
	
	/// <summary>
	/// Key under "windows/" in the language service JSON from which GetWindowTitle reads the title.
	/// </summary>
	public string windowDataType = "quiz";
	
	/// <summary>
	/// Pool for a random evaluation image when the score is exactly 100 percent; an empty array
	/// gives no image.
	/// </summary>
	public Texture2D[] imagesExcellent = new Texture2D[0];
	/// <summary>
	/// Pool for a random evaluation image when the score is from 80 to 99 percent.
	/// </summary>
	public Texture2D[] imagesRight = new Texture2D[0];
	
	
	/// <summary>
	/// Chooses between the quiz and evaluation layouts in Content and picks the footer button
	/// texture; Next and Evaluate are the only states whose footer click does anything.
	/// </summary>
	protected QuizButtonState buttonState;

	/// <summary>
	/// Zero-based index of the current question; the footer and guiHierarchyWindowQuiz show it plus
	/// one outside inspector mode.
	/// </summary>
	protected int currentQuestion;
	protected int maxQuestion;
	protected int scoreCorrect;
	protected int scoreWrong;
    /// <summary>
    /// Dirty flags: false means the matching text or height must be rebuilt on the next Update or
    /// ContentQuiz pass.
    /// </summary>
    protected bool textsUpdated = false;
    protected bool answersUpdated = false;
    protected bool questionUpdated = false;
    protected bool heightUpdated = false;
	/// <summary>
	/// Evaluation image chosen by SetScores; null means the evaluation screen uses the larger
	/// 50-unit spacing instead of drawing an image.
	/// </summary>
	protected Texture2D textureEvaluation;
	protected Texture2D textureCorrect;
	protected Texture2D textureNext;
	protected Texture2D textureWaiting;
	protected Texture2D textureWrong;
	protected Texture2D textureRestart;
	/// <summary>
	/// Set by SetQuestion so the next Content call reads the question and answers aloud once.
	/// </summary>
	protected bool readContent = false;
	/// <summary>
	/// Measured each ContentEvaluate pass so the window is never resized narrower than the restart
	/// button.
	/// </summary>
	protected Vector2 restartButtonSize;



	protected Texture2D eyeEnabledTexture;
	protected Texture2D eyeDisabledTexture;



	/// <summary>
	/// When false, answer rows are drawn but take no clicks.
	/// </summary>
	protected bool buttonsEnabled = true;
	
	protected GUIHierarchyWindowQuiz guiHierarchyWindowQuiz;


	/// <summary>
	/// question and answers hold display text, which is the right-to-left converted form when
	/// needed; the raw* fields keep the text as given and feed speech, sizing and translation
	/// lookup.
	/// </summary>
	protected string question = "";
	protected string rawQuestion = "";
	protected string[] answers = new string[0];
	protected string[] rawAnswers = new string[0];
	/// <summary>
	/// answers, rawAnswers and answersIds are parallel arrays; ShuffleAnswers swaps all three
	/// together so one index always names the same answer in each.
	/// </summary>
	protected string[] answersIds = new string[0];
	/// <summary>
	/// Mirror of correctAnswers[0], or -1 when no correct answer is set.
	/// </summary>
	protected int correctAnswer = -1;


	/// <summary>
	/// Indices into the answer arrays that count as correct; more than one may be set.
	/// </summary>
	protected int[] correctAnswers = new int[0];
	/// <summary>
	/// Index of the answer the player clicked, or -1 before any click; a value of 0 or more locks
	/// the answer buttons.
	/// </summary>
	protected int clickedAnswer = -1;
	

	protected bool texturesVisible = true;
	
	protected WindowQuizPanel windowQuizPanel;
	protected bool windowQuizPanelShown = false;
	/// <summary>
	/// Y of the last drawn row whose index is in correctAnswers, recorded by ContentQuiz so Update
	/// can line the explanation panel up with it.
	/// </summary>
	protected float correctButtonY = 0f;
	
	
	/// <summary>
	/// True once an answer has been clicked and a correct one is known, or always in inspector
	/// mode.
	/// </summary>
	protected bool panelVisible = false;
	private Vector2 panelPosition;

	protected bool isInspectorWindow;
	/// <summary>
	/// Last inspector state relayed to logicQuizObject; Update compares it with isInspectorWindow
	/// to send messages only on a change.
	/// </summary>
	protected bool lastIsInspectorWindow;
	
	protected bool isDefaultLogic;
	protected GameObject logicQuizObject;

	/// <summary>
	/// questionCount and currentQuestionNum drive the inspector back and forward buttons;
	/// currentQuestionNum counts from 1.
	/// </summary>
	protected int questionCount;
	protected int currentQuestionNum;
	
	/// <summary>
	/// Evaluation and restart strings keyed by id; texts holds the display form and rawTexts the
	/// form used for speech.
	/// </summary>
	protected Dictionary<string, string> texts = new Dictionary<string, string>();
	protected Dictionary<string, string> rawTexts = new Dictionary<string, string>();
    /// <summary>
    /// Searched by GetQuestionTranslationId; boardGameQuizItems is only stored and returned here.
    /// </summary>
    protected QuizItem[] quizItems = new QuizItem[0];
    protected QuizItem[] boardGameQuizItems = new QuizItem[0];

    /// <summary>
    /// Last text sent to speech by ReadContent, so the same content is not spoken twice in a row;
    /// Show, Hide and OnDisable clear it.
    /// </summary>
    protected string lastSpeechText = "";

    /// <summary>
    /// Gap below the correct answer row for the explanation panel, multiplied by kGlobals.skinSize.
    /// </summary>
    protected int quizPanelYOffset = 5;

    protected bool useShowQuestionsButton = true;


    public override void Awake() {
		base.Awake();
	}
	
	/// <summary>
	/// Each frame this places and shows or hides the explanation panel, loads texts once after they
	/// are marked stale, and forwards inspector-mode changes to logicQuizObject.
	/// </summary>
	public override void Update() {
		bool panelLeft = false;

		base.Update();
		
		panelVisible = (clickedAnswer > -1 && correctAnswer > -1) || isInspectorWindow;
		
		if (windowQuizPanel != null) {
			// The panel goes to the right of the window when it fits, otherwise to its left; with
			// right-to-left layout the preference flips to the left side.
			if (panelVisible && k.service.UsingOnGUI()) {
                if (k.data.IsRightToLeft()) {
                    // Right-to-left case: the panel goes left only if it would still start past
                    // the offset Screen.width minus kScreen.rect.width.
                    if ((windowRect.x - windowQuizPanel.width) > (Screen.width - kScreen.rect.width)) {
                        panelLeft = true;
                      
                    }
                    else {
                        panelLeft = false;
                       
                    }
                }
                else {
                    // Example: window x 100, width 275, panel width 275 and kScreen width 800 give
                    // 650 < 800, so the panel sits on the right at x 375.
                    if (windowRect.x + windowRect.width + windowQuizPanel.width < kScreen.rect.width) {
                        panelLeft = false;
                    }
                    else {
                        panelLeft = true;
                    }
                }
				// Vertical position lines the panel up with the correct answer row below the
				// header, plus a scaled offset.
				panelPosition = new Vector2(0f, windowRect.y + headerRect.height + correctButtonY + (quizPanelYOffset * kGlobals.skinSize));
				if (panelLeft) {
					panelPosition.x = windowRect.x - windowQuizPanel.width;
				}
				else {
					panelPosition.x = windowRect.x + windowRect.width;
				}

				windowQuizPanel.SetPosition(Mathf.FloorToInt(panelPosition.x), Mathf.FloorToInt(panelPosition.y), panelLeft);
			}

			// Show and Hide are called only when the visible state changes, tracked by
			// windowQuizPanelShown.
			if (panelVisible && windowQuizPanel.HasExplanation()) {
				if (!windowQuizPanelShown) {
					windowQuizPanel.Show();
					windowQuizPanelShown = true;
				}
			}
			else {
				if (windowQuizPanelShown) {
					windowQuizPanel.Hide();
					windowQuizPanelShown = false;
				}
			}
		}

        if (!textsUpdated) {

            GetWindowTitle();
            GetWindowTexts();

            // Passes the raw evaluation text for the current score to text-to-speech under the
            // "WindowQuiz" type.
            k.textToSpeech.GetSpeechByType(GetRawEvaluationText(GetScorePercent(scoreCorrect, scoreWrong)), "WindowQuiz");

            textsUpdated = true;

        }
		
		// lastIsInspectorWindow is updated only when logicQuizObject is set, so a change made
		// before the logic object exists is relayed once it has been assigned.
		if (isInspectorWindow != lastIsInspectorWindow) {
			if (logicQuizObject != null) {
				if (isInspectorWindow) {
					logicQuizObject.SendMessage("EnableDebugLogicWindow", SendMessageOptions.DontRequireReceiver);
				}
				else {
					logicQuizObject.SendMessage("DisableDebugLogicWindow", SendMessageOptions.DontRequireReceiver);
				}
				
				// Leaving inspector mode also sends DoStartQueue after the debug window is
				// disabled.
				if (!isInspectorWindow) {
					logicQuizObject.SendMessage("DoStartQueue", SendMessageOptions.DontRequireReceiver);
				}
				
				lastIsInspectorWindow = isInspectorWindow;
			}
		}
	}


   

	/// <summary>
	/// Default size and window settings for a fresh component; Unity calls Reset when the component
	/// is added or reset in the editor.
	/// </summary>
	public virtual void Reset() {

		width = 275;
		height = 314;
		
		iconType = WindowIconType.Quiz;
		titleAlign = WindowTitleAlign.Center;
		windowType = WindowType.Quiz;
		closable = false;
	}
	
	
	/// <summary>
	/// Button textures are loaded only on the first call, before base initialization runs.
	/// </summary>
	public override void Initialize() {

		if (!initialized) {
			LoadButtonTextures();
		}
		
		base.Initialize();
	}
	
	
	/// <summary>
	/// Returns the window to an empty question with no answers and zero scores, and marks all text
	/// and height as stale.
	/// </summary>
	public virtual void ResetWindow() {

		ClearQuestion();
		ClearAnswers();
		ResetCorrectAnswer();
		ResetScores();
		SetButtonState(QuizButtonState.None);
		
		heightUpdated = false;
        textsUpdated = false;
		questionUpdated = false;
        answersUpdated = false;
    }

	
	/// <summary>
	/// A width change makes right-to-left wrapped text and the height stale, so those flags are
	/// cleared before the size is applied.
	/// </summary>
	public override void SetSize(int newWidth, int newHeight) {

		if (lastWidth != newWidth) {
			UpdateTexts();
			UpdateQuestion();
			UpdateAnswers();
			UpdateHeight();
		}

		base.SetSize(newWidth, newHeight);
	}
	
	public virtual void UpdateHeight() {
		heightUpdated = false;
	}
	
	public virtual void UpdateTexts() {
        textsUpdated = false;
    }
	



	public virtual void ClearQuestion() {
		question = "";
		rawQuestion = "";
		if (guiHierarchyWindowQuiz != null) {
			guiHierarchyWindowQuiz.ClearQuestion();
		}
	}

	/// <summary>
	/// Returns the translationId of the last quiz item whose question equals rawQuestion and whose
	/// answers give the same kUtils.QuickSortString result as rawAnswers; returns an empty string
	/// when none match.
	/// </summary>
	public virtual string GetQuestionTranslationId() {
		
		int quizItemsIndex = 0, rawAnswersIndex = 0;



		string answerString = string.Empty;
		string quizItemString = string.Empty;
		string result = "";
		string[] rawAnswersSorted = new string[0], quizItemsAnswersSorted = new string[0];



		// Copies rawAnswers into a new array so the original order is left as it is.
		for (rawAnswersIndex = 0; rawAnswersIndex < rawAnswers.Length; rawAnswersIndex++) {
			rawAnswersSorted = rawAnswersSorted.Concat(new string[] { rawAnswers[rawAnswersIndex] }).ToArray();
		}

		for (quizItemsIndex = 0; quizItemsIndex < quizItems.Length; quizItemsIndex++) {
			quizItemsAnswersSorted = new string[0];
			for (rawAnswersIndex = 0; rawAnswersIndex < quizItems[quizItemsIndex].answers.Length; rawAnswersIndex++) {
				quizItemsAnswersSorted = quizItemsAnswersSorted.Concat(new string[] { quizItems[quizItemsIndex].answers[rawAnswersIndex] }).ToArray();
			}

			// No break here, so a later matching item overrides an earlier one.
			if (quizItems[quizItemsIndex].question == rawQuestion && kUtils.QuickSortString(quizItemsAnswersSorted) == kUtils.QuickSortString(rawAnswersSorted)) {
				result = quizItems[quizItemsIndex].translationId;
			}
		}

		return result;
	}
	
	public virtual string GetQuestion() {
		return question;
	}
	
	public virtual string GetRawQuestion() {
		return rawQuestion;
	}
	
	public virtual void SetQuestion(string s) {
		SetQuestion(s, false);
	}
	
	/// <summary>
	/// Both display and raw text start as s; in right-to-left mode UpdateQuestion clears
	/// questionUpdated so ContentQuiz converts the display text on the next draw.
	/// </summary>
	public virtual void SetQuestion(string s, bool skipContentFade) {
		ClearQuestion();
		question = s;
		rawQuestion = s;
		UpdateQuestion();
		readContent = true;
		
		// An empty question is not forwarded, though the local text is still cleared.
		if (guiHierarchyWindowQuiz != null && s != "") {
			guiHierarchyWindowQuiz.SetQuestion(s, skipContentFade);
		}
	}

	/// <summary>
	/// In right-to-left mode conversion waits for ContentQuiz, which knows the rect width;
	/// otherwise the raw text is already the display text, so only the height needs recomputing.
	/// </summary>
	public virtual void UpdateQuestion() {

        if (k.data.IsRightToLeft()) {
            questionUpdated = false;
        } else {
            UpdateHeight();
            questionUpdated = true;
        }

	}
	
	/// <summary>
	/// Clearing answers also clears clickedAnswer and every correct-answer index, since those
	/// indices point into the arrays being replaced.
	/// </summary>
	public virtual void ClearAnswers() {
		answers = new string[0];
		rawAnswers = new string[0];
		answersIds = new string[0];
		clickedAnswer = -1;
		correctAnswer = -1;
		correctAnswers = new int[0];
		UpdateHeight();

		if (guiHierarchyWindowQuiz != null) {
			guiHierarchyWindowQuiz.ClearAnswers();
		}
	}

	public virtual string[] GetAnswers() {
		return answers;
	}
	
	public virtual string[] GetRawAnswers() {
		return rawAnswers;
	}
	
	public virtual string[] GetAnswersIds() {
		return answersIds;
	}
	
	/// <summary>
	/// Copies s into both arrays and gives ids by position: three answers get "valasz1", "valasz2"
	/// and "valasz3".
	/// </summary>
	public virtual void SetAnswers(string[] s) {

		int i = 0;
		
		ClearAnswers();
		
		answers = (string[])s.Clone();
		rawAnswers = (string[])s.Clone();
		answersIds = new string[0];
		
		for (i = 0; i < answers.Length; i++) {
			answersIds = answersIds.Concat(new string[] { "valasz" + (i + 1) }).ToArray();
		}
		
		UpdateAnswers();

		if (guiHierarchyWindowQuiz != null) {
			guiHierarchyWindowQuiz.SetAnswers(s);
		}
	}

	/// <summary>
	/// Creates the explanation panel on first use as a disabled child of this window with width
	/// origWidth; later calls only replace its text.
	/// </summary>
	public virtual void SetExplanation(string explanation) {
		if (windowQuizPanel == null) {
			windowQuizPanel = new GameObject("windowQuizPanel").AddComponent<WindowQuizPanel>();
			windowQuizPanel.transform.parent = transform;
			windowQuizPanel.enabled = false;
			windowQuizPanel.draggable = true;
			windowQuizPanel.SetWidth(origWidth);
			windowQuizPanel.Initialize();
		}
		
		windowQuizPanel.SetExplanation(explanation, isInspectorWindow);

		if (guiHierarchyWindowQuiz) {
			guiHierarchyWindowQuiz.SetWindowQuizPanel(windowQuizPanel);
		}
	}
	
	/// <summary>
	/// Skips empty strings and ones kUtils.IsStringInArray finds in rawAnswers; UpdateAnswers and
	/// the forward to guiHierarchyWindowQuiz still run for skipped strings.
	/// </summary>
	public virtual void AddAnswer(string s) {

		if (!(kUtils.StringEmpty(s) || kUtils.IsStringInArray(s, rawAnswers, true))) {
			answers = answers.Concat(new string[] { s }).ToArray();
			rawAnswers = rawAnswers.Concat(new string[] { s }).ToArray();
			// The id numbers the answer by its new position, so the fourth added answer gets
			// "valasz4".
			answersIds = answersIds.Concat(new string[] { "valasz" + answers.Length }).ToArray();
		}
		
		UpdateAnswers();

		if (guiHierarchyWindowQuiz != null) {
			guiHierarchyWindowQuiz.AddAnswer(s);
		}
	}
	
	public virtual void UpdateAnswers() {

        if (kService.data.IsRightToLeft()) {

            answersUpdated = false;

        } else {

            UpdateHeight();
            answersUpdated = true;
        }
    }
	
	/// <summary>
	/// Does count random pair swaps, only when UsingOnGUI is true; a draw that picks the same index
	/// twice swaps nothing, which also covers an empty answer list.
	/// </summary>
	public virtual void ShuffleAnswers(int count) {

		int i = 0, j = 0;
		int oldIndex = 0;
		int newIndex = 0;
		string s = "";
		
		if (k.service.UsingOnGUI()) {
			
			for (i = 0; i < count; i++) {
				
				oldIndex = UnityEngine.Random.Range(0, rawAnswers.Length);
				newIndex = UnityEngine.Random.Range(0, rawAnswers.Length);
				
				if (oldIndex != newIndex) {

					s = answers[oldIndex];
					answers[oldIndex] = answers[newIndex];
					answers[newIndex] = s;
					s = rawAnswers[oldIndex];
					rawAnswers[oldIndex] = rawAnswers[newIndex];
					rawAnswers[newIndex] = s;
					s = answersIds[oldIndex];
					answersIds[oldIndex] = answersIds[newIndex];
					answersIds[newIndex] = s;

					// If only one of the two swapped slots is correct, its index in correctAnswers
					// is moved to the other slot; when both or neither are correct the set of
					// indices stays valid as it is.
					if (Array.IndexOf(correctAnswers, oldIndex) > -1 && Array.IndexOf(correctAnswers, newIndex) <= -1) {
						for (j = 0; j < correctAnswers.Length; j++) {
							if (correctAnswers[j] == oldIndex) {
								correctAnswers[j] = newIndex;
							}
						}
					}
					else if (Array.IndexOf(correctAnswers, oldIndex) <= -1 && Array.IndexOf(correctAnswers, newIndex) > -1) {
						for (j = 0; j < correctAnswers.Length; j++) {
							if (correctAnswers[j] == newIndex) {
								correctAnswers[j] = oldIndex;
							}
						}
					}

					// Keeps correctAnswer equal to the first correct index after any move.
					if (correctAnswers.Length > 0) {
						correctAnswer = correctAnswers[0];
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Speech text is the raw question followed by each raw answer ending in " . ", so "Q" with
	/// answers "A" and "B" gives "Q A . B . ".
	/// </summary>
	public virtual void ReadContent() {

		int i = 0;
		string s = rawQuestion + " ";
		
		for (i = 0; i < rawAnswers.Length; i++) {
			s += rawAnswers[i] + " . ";
		}
		
		// lastSpeechText is updated even for blank text, so the same blank content is not checked
		// again.
		if (lastSpeechText != s) {
			if (s != null && s.Trim() != "") {
				k.textToSpeech.GetSpeechByType(s, "WindowQuiz");
			}
			lastSpeechText = s;
		}
	}
	
	public virtual int GetAnswersCount() {
		return rawAnswers.Length;
	}
	
	public virtual void ResetCorrectAnswer() {
		correctAnswer = -1;
		correctAnswers = new int[0];
	}

    public void SetUseShowQuestionsButton(bool _useShowQuestionsButton) {

        useShowQuestionsButton = _useShowQuestionsButton;

        if (guiHierarchyWindowQuiz) {
            guiHierarchyWindowQuiz.SetUseShowQuestionsButton(useShowQuestionsButton);
        }
    }

	/// <summary>
	/// Appends the index, so several calls build a multi-answer set and a repeated index is stored
	/// twice; clickedAnswer is reset so the question starts unanswered.
	/// </summary>
	public virtual void SetCorrectAnswer(int index) {
		correctAnswers = correctAnswers.Concat(new int[] { index }).ToArray();
		
		if (correctAnswers.Length > 0) {
			correctAnswer = correctAnswers[0];
		}
		
		clickedAnswer = -1;

		if (guiHierarchyWindowQuiz != null) {
			guiHierarchyWindowQuiz.SetCorrectAnswer(index);
		}
	}
	
	public virtual int[] GetCorrectAnswers() {
		return correctAnswers;
	}
	
	public virtual bool HasCorrectAnswer() {
		return (correctAnswers.Length > 0);
	}
	
	public virtual int GetClickedAnswer() {
		return clickedAnswer;
	}
	
	public virtual bool HasClickedAnswer() {
		return (clickedAnswer > -1);
	}
	
	public virtual void SetScores(int _scoreCorrect, int _scoreWrong, int _currentQuestion, int _maxQuestion) {

		SetScores(_scoreCorrect, _scoreWrong, _currentQuestion, _maxQuestion, true);
	}
	
	/// <summary>
	/// Stores the scores and picks an evaluation image: 100 percent draws from imagesExcellent, 80
	/// to 99 from imagesRight, anything lower or showTextures false leaves no image.
	/// </summary>
	public virtual void SetScores(int _scoreCorrect, int _scoreWrong, int _currentQuestion, int _maxQuestion, bool showTextures) {
		scoreCorrect = _scoreCorrect;
		scoreWrong = _scoreWrong;
		
		currentQuestion = _currentQuestion;
		maxQuestion = _maxQuestion;
		
		SetTextures(null);
		SetTexturesVisible(false);
		
		if (showTextures) {
			
			Texture2D texture = null;
			int scorePercent = GetScorePercent(scoreCorrect, scoreWrong);

			if (scorePercent == 100) {

				texture = GetRandomTexture(imagesExcellent);
				SetTextures(texture);
				SetTexturesVisible(true);
			}
			else if (scorePercent >= 80) {

				texture = GetRandomTexture(imagesRight);
				SetTextures(texture);
				SetTexturesVisible(true);
			}
		}

		if (guiHierarchyWindowQuiz != null) {
			// The hierarchy receives a one-based question number, matching the footer outside
			// inspector mode.
			guiHierarchyWindowQuiz.SetScores(_scoreCorrect, _scoreWrong, _currentQuestion + 1, _maxQuestion, showTextures);
		}
	}
	
	public virtual void ResetScores() {

		// All zero scores give 0 percent, so SetScores clears the image and shows none.
		SetScores(0, 0, 0, 0);
		if (guiHierarchyWindowQuiz != null) {
			guiHierarchyWindowQuiz.ResetScores();
		}
	}
	
	public virtual bool HasExplanation() {
		return (windowQuizPanel != null);
	}
	
	/// <summary>
	/// Entering Evaluate reloads texts first, so the evaluation and restart strings exist before
	/// they are read by key.
	/// </summary>
	public virtual void SetButtonState(QuizButtonState state) {
		buttonState = state;
		
		if (state == QuizButtonState.Evaluate) {
			if (guiHierarchyWindowQuiz != null) {
				GetWindowTexts();
				
				guiHierarchyWindowQuiz.SetEvaluateText(GetEvaluationText(GetScorePercent(scoreCorrect, scoreWrong)));
				guiHierarchyWindowQuiz.SetRestartButtonText(texts["restartButton"]);
			}
		}

		if (guiHierarchyWindowQuiz != null) {
			guiHierarchyWindowQuiz.SetButtonState(state);
		}
	}
	
	public virtual QuizButtonState GetButtonState() {
		return buttonState;
	}
	
	public virtual void SetButtonsEnabled(bool _enabled) {
		buttonsEnabled = _enabled;

		if (guiHierarchyWindowQuiz != null) {
			guiHierarchyWindowQuiz.SetButtonsEnabled(_enabled);
		}
	}
	
	public virtual bool GetButtonsEnabled() {
		return buttonsEnabled;
	}
	
	public virtual void SetTexturesVisible(bool visible) {
		texturesVisible = visible;

		if (guiHierarchyWindowQuiz != null) {
			guiHierarchyWindowQuiz.SetTexturesVisible(visible);
		}
	}
	
	public virtual bool GetTexturesVisible() {
		return texturesVisible;
	}
	
	/// <summary>
	/// Linear search; an empty array returns false.
	/// </summary>
	public virtual bool IsIntInArray(int _int, int[] _array) {
		
		int i = 0;
		bool b = false;
		
		for (i = 0; i < _array.Length; i++) {
			if (_array[i] == _int) {
				b = true;
				break;
			}
		}
		return b;
	}
	
	public virtual void SetBoardGameQuizItems(QuizItem[] _quizItems, bool updateButtonVisible) {
		boardGameQuizItems = _quizItems;
		
	}
	
	public virtual void SetBoardGameQuizItems(QuizItem[] _quizItems) {
		SetBoardGameQuizItems(_quizItems, false);
	}
	
	public virtual QuizItem[] GetQuizItems() {
		return quizItems;
	}
	
	public virtual void SetQuizItems(QuizItem[] _quizItems) {
		quizItems = _quizItems;
	}
	
	public virtual QuizItem[] GetBoardGameQuizItems() {
		return boardGameQuizItems;
	}

	/// <summary>
	/// heightUpdated is cleared on every call, so the chosen layout measures and resizes the window
	/// on each draw.
	/// </summary>
	public override void Content(Rect rect, bool isRTL, Event eventReference) {

		heightUpdated = false;

		if (buttonState == QuizButtonState.Evaluate) {
			ContentEvaluate(rect, isRTL, eventReference);
		} else {
			ContentQuiz(rect, isRTL, eventReference);
		}
		
		if (readContent) {
			ReadContent();
			readContent = false;
		}
	}

	/// <summary>
	/// Lays out an optional image, the evaluation message, a separator and a restart button,
	/// summing their heights so the window can be resized to fit.
	/// </summary>
	protected virtual void ContentEvaluate(Rect rect, bool isRTL, Event eventReference) {

		int height = 0;
		int scorePercent = GetScorePercent(scoreCorrect, scoreWrong);

		GUIStyle evaluateRestartButtonStyle = GUI.skin.GetStyle("Evaluate Button Restart");
		GUIStyle evaluateTextStyle = GUI.skin.GetStyle("Label Bold");
		GUIStyle evaluateRedTextStyle = GUI.skin.GetStyle("Label Red Bold");
		GUIStyle evaluateSeparatorStyle = GUI.skin.GetStyle("Evaluate Separator");
		GUIStyle textureStyle = GUI.skin.GetStyle("Text Game Evaluation Icon");

		GUILayout.BeginVertical();
		
		GUILayout.BeginHorizontal();
		if (textureEvaluation) {
			GUILayout.BeginVertical();
			GUILayout.Space(25f * kGlobals.skinSize);
			height += Mathf.FloorToInt(25f * kGlobals.skinSize);
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			
			textureStyle.normal.background = textureEvaluation;
			// Keeps the image aspect ratio at the style's fixed height: a 200 by 100 image at
			// height 60 gets width 120.
			textureStyle.fixedWidth = textureStyle.fixedHeight * ((1f * textureEvaluation.width) / (1f * textureEvaluation.height));
			GUILayout.Box("", textureStyle);
			
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.EndVertical();
			
			height += Mathf.FloorToInt(textureStyle.fixedHeight);
		}
		GUILayout.EndHorizontal();
		// Spacing is halved when an image is present, so the total height stays closer to the
		// no-image case.
		GUILayout.Space((textureEvaluation ? 25 : 50) * kGlobals.skinSize);
		height += Mathf.FloorToInt(((textureEvaluation ? 25 : 50) * kGlobals.skinSize));
		
		GUILayout.BeginHorizontal();
		
		GUILayout.FlexibleSpace();

		// Green bold label from 80 percent up, red bold below.
		GUILayout.Label(GetEvaluationText(scorePercent), (Mathf.FloorToInt(scorePercent) >= 80 ? "Label Green Bold" : "Label Red Bold"));

		// Height is measured with the plain bold style, while margins come from the red style.
		int evaluateTextHeight = Mathf.FloorToInt(evaluateTextStyle.CalcHeight(new GUIContent(GetEvaluationText(scorePercent)), rect.width));

		height += evaluateTextHeight + evaluateRedTextStyle.margin.top + evaluateRedTextStyle.margin.bottom;
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
		
		GUILayout.Space((textureEvaluation ? 25 : 50) * kGlobals.skinSize);
		height += Mathf.FloorToInt(((textureEvaluation ? 25 : 50) * kGlobals.skinSize));
		
		GUILayout.Box("", evaluateSeparatorStyle);

		height += Mathf.FloorToInt(evaluateSeparatorStyle.fixedHeight + evaluateSeparatorStyle.margin.top + evaluateSeparatorStyle.margin.bottom);

		if (GUILayout.Button(texts["restartButton"], evaluateRestartButtonStyle)) {
			DoRestartClick();
		}
		restartButtonSize = evaluateRestartButtonStyle.CalcSize(new GUIContent(texts["restartButton"]));

		height += Mathf.FloorToInt(evaluateRestartButtonStyle.fixedHeight);
		
		GUILayout.EndVertical();


		if (!heightUpdated) {
			// Adds a small scaled padding, and the width never drops below the restart button's
			// measured width.
			int setHeight = Mathf.FloorToInt(height + (4f * kGlobals.skinSize));
			ResizeToContentSize(Mathf.FloorToInt(Mathf.Max(rect.width, restartButtonSize.x)), Mathf.FloorToInt(setHeight));

			heightUpdated = true;
		}
	}
	
	/// <summary>
	/// Draws the question and one clickable row per answer with a letter or number beside a
	/// centered label column, then resizes the window to the summed height.
	/// </summary>
	protected virtual void ContentQuiz(Rect rect, bool isRTL, Event eventReference) {

		float tempW;
		bool latinCultureInfo = kService.data.IsLatin();

		GUIStyle buttonStyle = GUI.skin.GetStyle("Quiz Game Button");
		GUIStyle letterStyle = GUI.skin.GetStyle("Quiz Game Letter Normal");
		GUIStyle questionLabelStyle = GUI.skin.GetStyle("Quiz Game Question Label");
		GUIStyle answerLabelStyle = GUI.skin.GetStyle("Quiz Game Answer Label Normal");
		GUIStyle buttonSeparatorStyle = GUI.skin.GetStyle("Quiz Game Button Separator");

		int height = 0;
		int i = 0;
		
		// Right-to-left conversion needs rect.width to wrap, so it is done here the first time
		// after UpdateQuestion clears the flag.
		if (!questionUpdated && isRTL) {
			question = kConverter.TextToRTL(rawQuestion, rect.width, questionLabelStyle);
			UpdateHeight();
			questionUpdated = true;
		}
		
		height += questionLabelStyle.margin.top;
		int questionHeight = Mathf.FloorToInt(questionLabelStyle.CalcHeight(new GUIContent(question), rect.width));
		GUI.Label(new Rect(0, height, rect.width, questionHeight), question);
		height += questionHeight + questionLabelStyle.margin.bottom;
		
		int maxWidth = 0;
		int letterWidth = Mathf.FloorToInt(letterStyle.fixedWidth + letterStyle.margin.left + letterStyle.margin.right);
		// maxWidth is the widest answer label, capped at the space left beside the letter column.
		for (i = 0; i < rawAnswers.Length; i++) {
			string text = isRTL ? kConverter.TextToRTL(rawAnswers[i]) : rawAnswers[i];
			tempW = Mathf.Min(answerLabelStyle.CalcSize(new GUIContent(text)).x, (rect.width - letterWidth));
			if (tempW > maxWidth) {
				maxWidth = Mathf.FloorToInt(tempW);
			}
		}
		
		if (!answersUpdated && isRTL) {
			answers = new string[0];
			for (i = 0; i < rawAnswers.Length; i++) {
				answers = answers.Concat(new string[] { kConverter.TextToRTL(rawAnswers[i], rect.width - letterWidth, answerLabelStyle) }).ToArray();
			}


            UpdateHeight();
			answersUpdated = true;
		}
		
		
		
		// Centers the letter plus label block: rect width 250, maxWidth 150 and letterWidth 30
		// give xPos 125 - 75 + 15 = 65 in left-to-right layout, so letters start at 35 and labels
		// span 65 to 215.
		float xPos = isRTL ? ((rect.width / 2f) + (maxWidth / 2) + (letterWidth / 2)) : (((rect.width / 2f) - (maxWidth / 2) + (letterWidth / 2)));
		
		for (i = 0; i < answers.Length; i++) {
			
			// Colouring applies only after a click and when correct answers are known; before that
			// the Normal styles loaded above stay in use for every row.
			if (clickedAnswer > -1 && correctAnswers.Length > 0) {
				if (i == clickedAnswer && Array.IndexOf(correctAnswers, i) <= -1) {
					letterStyle = GUI.skin.GetStyle("Quiz Game Letter Wrong");
					answerLabelStyle = GUI.skin.GetStyle("Quiz Game Answer Label Wrong");
				}
				else if (Array.IndexOf(correctAnswers, i) > -1) {
					letterStyle = GUI.skin.GetStyle("Quiz Game Letter Correct");
					answerLabelStyle = GUI.skin.GetStyle("Quiz Game Answer Label Correct");
				}
				else {
					letterStyle = GUI.skin.GetStyle("Quiz Game Letter Normal");
					answerLabelStyle = GUI.skin.GetStyle("Quiz Game Answer Label Normal");
				}
			}
			
			int buttonHeight = Mathf.FloorToInt(buttonStyle.fixedHeight);
			int labelHeight = Mathf.FloorToInt(answerLabelStyle.CalcHeight(new GUIContent(answers[i]), maxWidth));
			
			// A row is as tall as the button's fixed height or the wrapped label, whichever is
			// larger, plus the button margins.
			if (labelHeight > buttonHeight) {
				buttonHeight = labelHeight;
			}
			
			buttonHeight += buttonStyle.margin.top + buttonStyle.margin.bottom;
			
			Rect buttonRect = new Rect(0, height, rect.width, buttonHeight);
			if (Array.IndexOf(correctAnswers, i) > -1) {
				correctButtonY = buttonRect.y;
			}
            // Clicks are taken only while buttons are enabled and nothing has been clicked yet, so
            // each question accepts one answer.
            if (buttonsEnabled && clickedAnswer < 0) {
				if (GUI.Button(buttonRect, "", GUIStyle.none)) {
					DoAnswerClick(i);
				}
			}

			Rect labelRect = new Rect(isRTL ? (xPos - maxWidth - letterWidth) : xPos, height, maxWidth, buttonHeight);

			string displayText = (answers[i]);
			GUI.Label(labelRect, displayText, answerLabelStyle);
			// Latin languages label rows A, B, C and so on by index; other languages use a
			// converted one-based number.
			String letterText = (!latinCultureInfo ? kConverter.TextToRTL((i + 1) + "") : "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[i] + "");

			GUI.Label(new Rect(isRTL ? (xPos - letterWidth + letterStyle.margin.left) : (xPos - letterWidth), height + ((buttonHeight / 2) - letterStyle.fixedHeight / 2f), letterStyle.fixedWidth, letterStyle.fixedHeight), letterText, letterStyle);
			height += buttonHeight;
			
			// A separator goes between rows but not after the last one.
			if (i < answers.Length - 1) {
				GUI.Box(new Rect(0, height, rect.width, buttonSeparatorStyle.fixedHeight), "", buttonSeparatorStyle);
				height += Mathf.FloorToInt(buttonSeparatorStyle.fixedHeight);
			}
		}

		if (!heightUpdated) {
			// Total height adds header, footer and content padding to the drawn rows; SetSize
			// rebuilds text only if the width changed.
			int setHeight = Mathf.FloorToInt(headerStyle.fixedHeight + footerStyle.fixedHeight + contentStyle.padding.top + contentStyle.padding.bottom + height + 4f);
			SetSize(width, setHeight);

			heightUpdated = true;
		}

	}

	protected override void Header(Rect rect, bool isRTL, Event eventReference) {
		base.Header(rect, isRTL, eventReference);

		// The eye toggle appears only under the default logic and outside the evaluation screen;
		// its texture shows the current inspector state.
		if (isDefaultLogic && buttonState != QuizButtonState.Evaluate) {
			GUIStyle eyeStyle = k.skinManager.GetCurrentGUISkin().GetStyle("Window Icon Eye");
			Vector2 eyeSize = eyeStyle.CalcSize(new GUIContent(""));

			if (isInspectorWindow) {
				eyeStyle.normal.background = eyeEnabledTexture;
			} else {
				eyeStyle.normal.background = eyeDisabledTexture;
			}

			if (GUI.Button(new Rect((isRTL ? eyeStyle.margin.left : (rect.width - eyeStyle.margin.right - eyeSize.x)), eyeStyle.margin.top, eyeSize.x, eyeSize.y), "", eyeStyle)) {
				DoSwitchInspectorWindow();
			}
		}
	}

	/// <summary>
	/// Only flips the flag; Update then notices the change and messages logicQuizObject.
	/// </summary>
	public virtual void DoSwitchInspectorWindow() {
		Debug.Log(gameObject.name + " - DoSwitchInspectorWindow" ?? "");
        isInspectorWindow = !isInspectorWindow;
    }

    /// <summary>
    /// Footer has the state button and score counters; right-to-left puts the button first, and
    /// inspector mode swaps the button for back and forward navigation.
    /// </summary>
    protected override void Footer(Rect rect, bool isRTL, Event eventReference) {

		base.Footer(rect, isRTL, eventReference);

		GUIStyle scoreLabelStyle = GUI.skin.GetStyle("Quiz Game Score Label");
		GUIStyle buttonStyle = GUI.skin.GetStyle("Quiz State Button");

		GUILayout.BeginArea(rect);
		
		GUILayout.BeginHorizontal();
		
		if (isRTL) {
			
			if (GUILayout.Button(new GUIContent(GetButtonTexture(buttonState)), "Quiz State Button")) {
				if (buttonState == QuizButtonState.Next) {
					DoNextClick();
				}
				else if (buttonState == QuizButtonState.Evaluate) {
					DoRestartClick();
				}
			}
			
			GUILayout.Box("", "Quiz State Button Separator");
			
			GUILayout.BeginVertical();
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			
			GUILayout.FlexibleSpace();
			// Numbers are converted for right-to-left display; the counter shows currentQuestion
			// without the plus one in inspector mode.
			GUILayout.Label((k.data.IsRightToLeft() ? kConverter.TextToRTL((currentQuestion + (isInspectorWindow ? 0 : 1)).ToString()) : (currentQuestion + (isInspectorWindow ? 0 : 1)).ToString()) + "/" + (k.data.IsRightToLeft() ? kConverter.TextToRTL(maxQuestion.ToString()) : maxQuestion.ToString()), scoreLabelStyle);
			
			GUILayout.Box("", "Quiz Game Score Icon All");
			
			GUILayout.FlexibleSpace();
			GUILayout.Label(k.data.IsRightToLeft() ? kConverter.TextToRTL(scoreCorrect.ToString()) : scoreCorrect.ToString(), scoreLabelStyle);
			
			GUILayout.Box("", "Quiz Game Score Icon Correct");
			
			GUILayout.FlexibleSpace();
			GUILayout.Label(k.data.IsRightToLeft() ? kConverter.TextToRTL(scoreWrong.ToString()) : (scoreWrong.ToString()), scoreLabelStyle);
			
			GUILayout.Box("", "Quiz Game Score Icon Wrong");
			GUILayout.FlexibleSpace();
			
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
		}
		else {
			GUILayout.BeginVertical();
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			
			GUILayout.FlexibleSpace();
			
			GUILayout.Box("", "Quiz Game Score Icon All");
			GUILayout.Label(((currentQuestion + (isInspectorWindow ? 0 : 1)) + "/" + maxQuestion), scoreLabelStyle);
			GUILayout.FlexibleSpace();
			
			// Correct and wrong counts are hidden in inspector mode.
			if (!isInspectorWindow) {
				GUILayout.Box("", "Quiz Game Score Icon Correct");
				GUILayout.Label((scoreCorrect + ""), scoreLabelStyle);
				GUILayout.FlexibleSpace();
				GUILayout.Box("", "Quiz Game Score Icon Wrong");
				GUILayout.Label((scoreWrong + ""), scoreLabelStyle);
				GUILayout.FlexibleSpace();
			}
			
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			
			if (isInspectorWindow) {
				// Inactive styles are used at either end of the question range, and clicks on them
				// do nothing.
				GUIStyle backButtonStyle = k.skinManager.GetCurrentGUISkin().GetStyle(InspectorHasPreviousQuestion() ? "Tool Bar Button Back" : "Tool Bar Button Back Inactive");
				GUIStyle forwardButtonStyle = k.skinManager.GetCurrentGUISkin().GetStyle(InspectorHasNextQuestion() ? "Tool Bar Button Forward" : "Tool Bar Button Forward Inactive");

				backButtonStyle.margin.left = 0;
				backButtonStyle.margin.right = 0;
				forwardButtonStyle.margin.left = 0;
				forwardButtonStyle.margin.right = 0;

				GUILayout.Box("", "Quiz State Button Separator");
				GUILayout.Box("", "Quiz State Button Separator Light");
				if (GUILayout.Button("", backButtonStyle)) {
					if (InspectorHasPreviousQuestion()) {
						OnBackButtonClick();
					}
				}

				GUILayout.Box("", "Quiz State Button Separator");
				GUILayout.Box("", "Quiz State Button Separator Light");
				if (GUILayout.Button("", forwardButtonStyle)) {
					if (InspectorHasNextQuestion()) {
						OnForwardButtonClick();
					}
				}
			}
			else {
			
				GUILayout.Box("", "Quiz State Button Separator");
				
				if (GUILayout.Button(new GUIContent(GetButtonTexture(buttonState)), "Quiz State Button")) {
					if (buttonState == QuizButtonState.Next) {
						DoNextClick();
					}
					else if (buttonState == QuizButtonState.Evaluate) {
						DoRestartClick();
					}
				}
			}
		}
		
		GUILayout.EndHorizontal();
		
		GUILayout.EndArea();
	}


   

	/// <summary>
	/// Navigation is delegated to logicQuizObject by SendMessage, with no error if no receiver
	/// exists.
	/// </summary>
	public virtual void OnForwardButtonClick() {
		logicQuizObject.SendMessage("ButtonClickNext", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void OnBackButtonClick() {
		logicQuizObject.SendMessage("ButtonClickPrevious", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void SetLogicQuizObject(GameObject _logicQuizObject) {
		logicQuizObject = _logicQuizObject;
	}

	public virtual void SetDefaultLogic(bool _isDefaultLogic) {
		isDefaultLogic = _isDefaultLogic;
	}

	public virtual bool IsDefaultLogic() {
		return isDefaultLogic;
	}

	/// <summary>
	/// Sets the flag directly and forwards it; Update sends the debug-window messages on its next
	/// pass.
	/// </summary>
	public virtual void SetInspectorWindow(bool _isInspectorWindow) {
		isInspectorWindow = _isInspectorWindow;

		if (guiHierarchyWindowQuiz) {
			guiHierarchyWindowQuiz.SetShowQuestions(isInspectorWindow);
		}
	}
	
	public virtual bool IsInspectorWindow() {
		return isInspectorWindow;
	}
	
	public virtual void SetQuestionCount(int _questionCount) {
		questionCount = _questionCount;
		if (guiHierarchyWindowQuiz != null) {
			guiHierarchyWindowQuiz.SetQuestionCount(_questionCount);
		}
	}
	
	public virtual void SetCurrentQuestionNum(int _currentQuestionNum) {
		currentQuestionNum = _currentQuestionNum;
		if (guiHierarchyWindowQuiz != null) {
			guiHierarchyWindowQuiz.SetCurrentQuestionNum(_currentQuestionNum);
		}
	}
	
	/// <summary>
	/// With questionCount 5, currentQuestionNum 5 gives no next and currentQuestionNum 1 gives no
	/// previous.
	/// </summary>
	public virtual bool InspectorHasNextQuestion() {
		return (questionCount > currentQuestionNum);
	}
	
	public virtual bool InspectorHasPreviousQuestion() {
		return (currentQuestionNum > 1);
	}
	


	/// <summary>
	/// Loads five state button textures, with " RTL" variants in right-to-left mode, from Resources
	/// under the development skin prefix or through the skin manager otherwise.
	/// </summary>
	protected virtual void LoadButtonTextures() {
        
        string resourcesPath = "";
        SkinStruct skin = kSkinManager.skin;

        // Any exception is swallowed, so fields assigned before it keep their new textures and the
        // rest keep the old ones.
        try {

            if (k.skinManager.developmentSkin) {

                if (k.data.IsRightToLeft()) {

                    resourcesPath = "GUI Images/Misc/" + k.skinManager.developmentSkinPrefix + "GUI Quiz State Button";
                    textureCorrect = Resources.Load(resourcesPath + " Correct RTL") as Texture2D;
                    textureNext = Resources.Load(resourcesPath + " Next RTL") as Texture2D;
                    textureWaiting = Resources.Load(resourcesPath + " Waiting RTL") as Texture2D;
                    textureWrong = Resources.Load(resourcesPath + " Wrong RTL") as Texture2D;
                    textureRestart = Resources.Load(resourcesPath + " Restart RTL") as Texture2D;

                }
                else {

                    resourcesPath = "GUI Images/Misc/" + k.skinManager.developmentSkinPrefix + "GUI Quiz State Button";
                    textureCorrect = Resources.Load(resourcesPath + " Correct") as Texture2D;
                    textureNext = Resources.Load(resourcesPath + " Next") as Texture2D;
                    textureWaiting = Resources.Load(resourcesPath + " Waiting") as Texture2D;
                    textureWrong = Resources.Load(resourcesPath + " Wrong") as Texture2D;
                    textureRestart = Resources.Load(resourcesPath + " Restart") as Texture2D;

                }

            }
            else {

                if (k.data.IsRightToLeft()) {

                    resourcesPath = skin.prefix + "GUI Quiz State Button";
                    textureCorrect = k.skinManager.LoadAsset(resourcesPath + " Correct RTL", typeof(Texture2D)) as Texture2D;
                    textureNext = k.skinManager.LoadAsset(resourcesPath + " Next RTL", typeof(Texture2D)) as Texture2D;
                    textureWaiting = k.skinManager.LoadAsset(resourcesPath + " Waiting RTL", typeof(Texture2D)) as Texture2D;
                    textureWrong = k.skinManager.LoadAsset(resourcesPath + " Wrong RTL", typeof(Texture2D)) as Texture2D;
                    textureRestart = k.skinManager.LoadAsset(resourcesPath + " Restart RTL", typeof(Texture2D)) as Texture2D;

                }
                else {

                    resourcesPath = skin.prefix + "GUI Quiz State Button";
                    textureCorrect = k.skinManager.LoadAsset(resourcesPath + " Correct", typeof(Texture2D)) as Texture2D;
                    textureNext = k.skinManager.LoadAsset(resourcesPath + " Next", typeof(Texture2D)) as Texture2D;
                    textureWaiting = k.skinManager.LoadAsset(resourcesPath + " Waiting", typeof(Texture2D)) as Texture2D;
                    textureWrong = k.skinManager.LoadAsset(resourcesPath + " Wrong", typeof(Texture2D)) as Texture2D;
                    textureRestart = k.skinManager.LoadAsset(resourcesPath + " Restart", typeof(Texture2D)) as Texture2D;

                }
            }
        }
        catch (Exception) {
        }
    }
	
	/// <summary>
	/// Title falls back to "..." when the language key is missing or unreadable; rawTitle changes
	/// only on a successful read.
	/// </summary>
	protected virtual void GetWindowTitle() {

		title = "...";
		
		if (kJson.JsonContainsKey(kData.language.service, "windows/" + windowDataType)) {
			
			try {
				title = kJson.JsonToString(kData.language.service["windows"][windowDataType]["title"]);

				rawTitle = title;

				if (k.data.IsRightToLeft()) {
					title = kConverter.TextToRTL(title);
				}
			}
			catch (Exception e) {
				RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_SERVICE_LANG);
			}
		}

		if (guiHierarchyWindowQuiz) {
			guiHierarchyWindowQuiz.SetTitle(rawTitle);
		}
	}
	

	/// <summary>
	/// None and any other state not listed here give a null texture.
	/// </summary>
	protected virtual Texture2D GetButtonTexture(QuizButtonState state) {
		Texture2D texture = null;
		
		switch (state) {
			case QuizButtonState.Correct:
				texture = textureCorrect;
			break;
			case QuizButtonState.Next:
				texture = textureNext;
			break;
			case QuizButtonState.Evaluate:
				texture = textureRestart;
			break;
			case QuizButtonState.Waiting:
				texture = textureWaiting;
			break;
			case QuizButtonState.Wrong:
				texture = textureWrong;
			break;
		}
		
		return texture;
	}
	
	/// <summary>
	/// Speaks the clicked answer, locks further clicks by setting clickedAnswer, and raises a
	/// correct or wrong event; a click counts as correct if its index is in correctAnswers or
	/// equals correctAnswer.
	/// </summary>
	public virtual void DoAnswerClick(int index) {

		k.textToSpeech.GetSpeechByType(rawAnswers[index], "WindowQuiz");
		
		if (index > -1) {
			clickedAnswer = index;
			
			if (Array.IndexOf(correctAnswers, clickedAnswer) > -1 || clickedAnswer == correctAnswer) {
				kService.events.DoCustomEvent("OnQuizCorrectAnswerClicked", new object[1]);
			} else {
				kService.events.DoCustomEvent("OnQuizWrongAnswerClicked", new object[1]);
			}
		}
	}

	public virtual void DoNextClick() {
		kService.events.DoCustomEvent("OnQuizNextClicked", new object[1]);
	}


	/// <summary>
	/// Both dictionaries are cleared first because Dictionary.Add throws on a key that already
	/// exists.
	/// </summary>
	protected virtual void GetWindowTexts() {
		texts.Clear();
		rawTexts.Clear();
		
		AddText("evaluation");
		AddText("evaluation_1");
		AddText("evaluation_2");
		AddText("evaluation_3");
		AddText("evaluation_4");
		AddText("evaluation_5");
		AddText("evaluation_6");
		AddText("restartButton");
	}
	
	/// <summary>
	/// Every non-empty id ends up in both dictionaries, with "..." used when the key is missing or
	/// reading it fails, so later lookups by these ids find an entry.
	/// </summary>
	protected virtual void AddText(string id) {
		if (!kUtils.StringEmpty(id)) {
			if (kJson.JsonContainsKey(kData.language.service, "windows/evaluate/" + id)) {
				try {
					string text = kJson.JsonToString(kData.language.service["windows"]["evaluate"][id]);
					rawTexts.Add(id, text);
					if (kService.data.IsRightToLeft()) {
						text = kConverter.TextToRTL(text);
					}
					texts.Add(id, text);
				}
				catch (Exception e) {
					texts.Add(id, "...");
					rawTexts.Add(id, "...");
				}
			}
			else {
				texts.Add(id, "...");
				rawTexts.Add(id, "...");
			}
		}
	}
	
	protected virtual void SetTextures(Texture2D texture) {
		textureEvaluation = texture;

		if (guiHierarchyWindowQuiz != null) {
			guiHierarchyWindowQuiz.SetTextures(texture);
		}
	}
	
	/// <summary>
	/// Returns null for a null or empty array; otherwise a uniform pick, since the integer
	/// Random.Range excludes its upper bound.
	/// </summary>
	protected virtual Texture2D GetRandomTexture(Texture2D[] fromArray) {
		Texture2D texture = null;
		
		if (fromArray != null && fromArray.Length > 0) {
			texture = fromArray[UnityEngine.Random.Range(0, fromArray.Length)];
		}
	
		return texture;
	}
	
	/// <summary>
	/// Rounds up and caps at 100: 2 correct and 1 wrong give ceil(100 / 3 * 2) = 67; no answers
	/// give 0.
	/// </summary>
	protected virtual int GetScorePercent(int _scoreCorrect, int _scoreWrong) {
		int intResult = 0;
		
		if (_scoreCorrect + _scoreWrong > 0) {
			intResult = Mathf.CeilToInt((100f / (_scoreCorrect + _scoreWrong)) * _scoreCorrect);
		}
		else {
			intResult = 0;
		}
		
		if (intResult > 100) {
			intResult = 100;
		}
		
		return intResult;
	}
	
	/// <summary>
	/// Bands: 100 gives evaluation_6, 80 and up evaluation_5, 60 evaluation_4, 40 evaluation_3, 20
	/// evaluation_2, and below 20 evaluation_1; 67 falls in evaluation_4.
	/// </summary>
	public virtual string GetEvaluationText(int scorePercent) {
		string result = "";
		
		try {
			if (scorePercent == 100) {
				result = texts["evaluation_6"];
			}
			else if (scorePercent >= 80) {
				result = texts["evaluation_5"];
			}
			else if (scorePercent >= 60) {
				result = texts["evaluation_4"];
			}
			else if (scorePercent >= 40) {
				result = texts["evaluation_3"];
			}
			else if (scorePercent >= 20) {
				result = texts["evaluation_2"];
			}
			else {
				result = texts["evaluation_1"];
			}
		}
		catch (Exception e) {
			RenderSharp.Debug.Log(e.ToString());
		}
		
		return result;
	}
	
	/// <summary>
	/// Same bands as GetEvaluationText but read from rawTexts, for speech.
	/// </summary>
	public virtual string GetRawEvaluationText(int scorePercent) {
		string result = "";
		
		if (scorePercent == 100) {
			result = rawTexts["evaluation_6"];
		}
		else if (scorePercent >= 80) {
			result = rawTexts["evaluation_5"];
		}
		else if (scorePercent >= 60) {
			result = rawTexts["evaluation_4"];
		}
		else if (scorePercent >= 40) {
			result = rawTexts["evaluation_3"];
		}
		else if (scorePercent >= 20) {
			result = rawTexts["evaluation_2"];
		}
		else {
			result = rawTexts["evaluation_1"];
		}
		
		return result;
	}
	
	/// <summary>
	/// The state is set to None before the event, so the evaluation screen is left before any
	/// listener runs.
	/// </summary>
	public virtual void DoRestartClick() {
		SetButtonState(QuizButtonState.None);
		kService.events.DoCustomEvent("OnEvaluateRestartClicked", new object[1]);
	}
	
	public override void Hide() {
		base.Hide();
		lastSpeechText = "";
	}
	
	public override void Show() {
		base.Show();
		lastSpeechText = "";
	}
	
	/// <summary>
	/// textsUpdated is cleared so the title and texts load again on the next Update after
	/// re-enabling.
	/// </summary>
	public override void OnDisable() {
		lastSpeechText = "";
		textsUpdated = false;
		base.OnDisable();
		if (windowQuizPanel != null) {
			windowQuizPanel.Hide();
		}
	}

	/// <summary>
	/// Waits until the end of the frame before asking the logic object to show the current question
	/// again without shuffling.
	/// </summary>
	public virtual IEnumerator ShowQuestion() {
		
		yield return new WaitForEndOfFrame();

		logicQuizObject.SendMessage("DoShowQuestionWithoutShuffle", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Outside inspector mode a language change restarts the quiz; in inspector mode the current
	/// question is shown again; then text, height and button textures are refreshed if initialized.
	/// </summary>
	public override void OnLanguageChanged(object[] _params) {

		if (!isInspectorWindow) {
			DoRestartClick();
		}else {
			StartCoroutine(ShowQuestion());
		}

		if (initialized) {
			UpdateTexts();
			UpdateQuestion();
			UpdateAnswers();
			UpdateHeight();
			LoadButtonTextures();
		}
	}
	
	/// <summary>
	/// Eye textures are reloaded even before initialization, while the other refreshes wait for it.
	/// </summary>
	public virtual void OnSkinChanged(object[] _params) {
		if (initialized) {
			UpdateQuestion();
			UpdateAnswers();
			UpdateHeight();
			LoadButtonTextures();
		}

		eyeEnabledTexture = k.skinManager.LoadTextureFromSkin("GUI Window Icon Eye");
		eyeDisabledTexture = k.skinManager.LoadTextureFromSkin("GUI Window Icon Eye Disabled");
	}
	
	/// <summary>
	/// Pushes the stored show-questions setting to the new hierarchy object so it matches any value
	/// set before it was attached.
	/// </summary>
	public virtual void SetGUIHierarchyWindowQuiz(GUIHierarchyWindowQuiz _guiHierarchyWindowQuiz) {
		guiHierarchyWindowQuiz = _guiHierarchyWindowQuiz;

		if (guiHierarchyWindowQuiz) {
			guiHierarchyWindowQuiz.SetUseShowQuestionsButton(useShowQuestionsButton);
		}
	}
	
	public override Type GetGUIHierarchyWindowType() {
		return typeof(GUIHierarchyWindowQuiz);
	}
}
