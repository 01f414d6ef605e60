/*
 * Shows a quiz question and a column of answer buttons, shuffles the buttons, reports clicks as
 * right or wrong, and passes navigation and answer events to a WindowQuiz component found on the
 * custom window. Callers stage a question, answers and the correct index with SetQuestion,
 * SetAnswers or AddAnswer, and SetCorrectAnswer. DoContentChange then hides every button, fills
 * them in array order through AddButton, and shuffles them. Buttons requested before
 * initialization are queued in pendingButtons and built later by Update. Update also runs the
 * click guard timer and keeps the anchor panel on the first button. SetButtonState changes the
 * footer icon and turns evaluation mode on or off when the state moves into or out of Evaluate.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;

[System.Serializable]
public class GUIHierarchyWindowQuiz : GUIHierarchyWindowQuizBase
{
		/// <summary>
		/// Answer buttons. A button's index in this array is its answer index, compared with
		/// correctAnswer and passed to WindowQuiz; its on-screen position comes from buttonIndexes
		/// instead. CreateButton only ever appends to this array.
		/// </summary>
		public GUIHierarchyWindowQuizButton[] buttons = new GUIHierarchyWindowQuizButton[0];
		public GUIHierarchyElement questionWrapper;
		public GUIHierarchyLabel questionLabel;
		public GUIHierarchyElement buttonsWrapper;
		/// <summary>
		/// Inspector triggers. Update runs the matching action once and clears the flag.
		/// </summary>
		public bool randomizeButtons = false;
		public bool updateButtons = false;
		/// <summary>
		/// Array index of the correct button, not its displayed position after the shuffle.
		/// </summary>
		public int correctAnswer = 0;
		public GUIHierarchyImage footerSeparator;
		public GUIHierarchyButton footerStateButton;
		public WindowQuiz windowQuiz;
		/// <summary>
		/// Last state applied by SetButtonState; it is compared with the incoming state to detect a
		/// move into or out of Evaluate.
		/// </summary>
		public global::QuizButtonState buttonState;

		/// <summary>
		/// Staged content that DoContentChange applies. SetQuestion sets newCorrectAnswer to -1
		/// until SetCorrectAnswer is called.
		/// </summary>
		protected string newQuestion = "";
		protected string[] newAnswers = new string[0];
		protected int newCorrectAnswer = 0;
		/// <summary>
		/// Letters picked by displayed position among active buttons in UpdateButtons, so the top
		/// visible button gets "A"; there are fifteen entries.
		/// </summary>
		protected string[] iconLabels = new string[]{
				"A",
				"B",
				"C",
				"D",
				"E",
				"F",
				"G",
				"H",
				"I",
				"J",
				"K",
				"L",
				"M",
				"N",
				"O",
		};
		/// <summary>
		/// Set when any answer is clicked and cleared only by ClearAnswers. While it is set,
		/// clickTimer stays at zero, so further answer clicks are ignored.
		/// </summary>
		protected bool answerClicked = false;
		protected float questionWrapperPadding = 0;
		protected QuizButtonState lastButtonsState;
		protected WindowQuizPanel windowQuizPanel;
		/// <summary>
		/// Labels that CreateButton received before initialization; Update builds them once
		/// initialized is true.
		/// </summary>
		protected string[] pendingButtons = new string[0];
		/// <summary>
		/// Gate for RandomizeButtons. Content changes and the randomizeButtons flag set it, and one
		/// shuffle clears it, so later calls do nothing until it is armed again.
		/// </summary>
		protected bool readyToRandomize = false;
		/// <summary>
		/// Seconds the question has been fully visible and unanswered; OnButtonClick accepts
		/// answers only after 0.5.
		/// </summary>
		protected float clickTimer = 0;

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

				int i = 0;

				// The timer grows only while content is fully faded in, no answer is clicked and
				// the question list is hidden. Any other frame resets it, so each newly shown
				// question restarts the half-second guard.
				if(!answerClicked && contentVisibility == 1f && !showQuestions)
				{
						clickTimer += Time.deltaTime;
				}
				else
				{
						clickTimer = 0;
				}

				if(updateButtons)
				{
						UpdateButtons();
						updateButtons = false;
				}

				if(randomizeButtons)
				{
						readyToRandomize = true;
						RandomizeButtons();
						randomizeButtons = false;
				}

				// Queued labels are built only after initialization. CreateButton appends each new
				// button to buttons, and the queue is then emptied so no label is built twice.
				if(initialized && pendingButtons.Length > 0)
				{
						for(i = 0; i < pendingButtons.Length; i++)
						{
								CreateButton(pendingButtons[i]);
						}
						pendingButtons = new string[0];
				}

				if(buttons.Length > 0)
				{
						// Uses array element 0, which after a shuffle may not be the button shown
						// at the top.
						Rect rect = GetWorldRect(buttons[0]);

						if(windowQuizPanel != null)
						{
								windowQuizPanel.SetAnchorRect(rect);
								windowQuizPanel.SetPositionByAnchor();
						}
				}

				if(windowQuiz != null)
				{
						// The previous and next controls in the question list are shown at half
						// opacity when there is nothing to step to.
						showQuestionsNextButtonVisibility = windowQuiz.InspectorHasNextQuestion() ? 1f : 0.5f;
						showQuestionsPreviousButtonVisibility = windowQuiz.InspectorHasPreviousQuestion() ? 1f : 0.5f;
				}

				// Runs every frame to reactivate any button whose staged answer is still hidden.
				UpdateNewAnswers();
		}

		public override void OnShowQuestionsChange()
		{
				base.OnShowQuestionsChange();

				if(windowQuiz != null)
				{
						windowQuiz.SetInspectorWindow(showQuestions);
				}
		}

		public override void OnForwardButtonClick()
		{
				base.OnForwardButtonClick();

				if(windowQuiz != null)
				{
						windowQuiz.OnForwardButtonClick();
				}
		}

		public override void OnBackButtonClick()
		{
				base.OnBackButtonClick();

				if(windowQuiz != null)
				{
						windowQuiz.OnBackButtonClick();
				}
		}

		public virtual void SetWindowQuizPanel(WindowQuizPanel _windowQuizPanel)
		{
				windowQuizPanel = _windowQuizPanel;
		}

		public override bool InitializationRequirementsMet()
		{
				// The only extra requirement is being uninitialized, so ReadyToInitialize is true
				// once the base allows it and false for good afterwards.
				return !initialized;
		}

		public override bool ReadyToInitialize()
		{
				return InitializationAllowed() && InitializationRequirementsMet();
		}

		public override void Initialize()
		{
				base.Initialize();

				// Puts the buttons in the quiz group and the question in the evaluate group, then
				// applies the staged content right away so the first question appears without a
				// fade.
				quizWrapper.AddHierarchyElement(buttonsWrapper);
				evaluateWrapper.AddHierarchyElement(questionWrapper);
				evaluateWrapper.AddHierarchyElement(questionLabel);
				AddHierarchyElement(footerSeparator);
				AddHierarchyElement(footerStateButton);

				DoContentChange();
		}

		public override void InitializeCustomWindow()
		{
				base.InitializeCustomWindow();

				if(customWindow != null)
				{
						// Creates the two-way link with WindowQuiz. Without it, the navigation,
						// answer and next or restart clicks below are not relayed anywhere.
						windowQuiz = customWindow.gameObject.GetComponent<WindowQuiz>();
						if(windowQuiz != null)
						{
								windowQuiz.SetGUIHierarchyWindowQuiz(this);
						}
				}
		}

		public override void InitializeHierarchy()
		{
				base.InitializeHierarchy();

				//Footer
				footer.layoutGroupSettings = footer.GetBaseVerticalLayoutGroup();
				// RectOffset takes left, right, top, bottom. The footer gets 1 unit of bottom
				// padding and a fixed 4 on the right and bottom.
				footer.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 1);
				footer.layoutGroupSettings.paddingMirror = true;
				footer.layoutGroupSettings.fixPadding = new RectOffset(0, 4, 0, 4);
				footer.SetVerticalLayoutGroup(footer.layoutGroupSettings);

				//Footer Content
				footerContent.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				footerContent.layoutGroupSettings.childForceExpandHeight = true;
				footerContent.SetHorizontalLayoutGroup(footerContent.layoutGroupSettings);

				//Window Wrapper (custom)
				layoutElementSettings = GetBaseLayoutElement();
				// Window size hints: at least 100 by 100, preferring 275 wide and 314 tall.
				layoutElementSettings.minWidth = 100f;
				layoutElementSettings.minHeight = 100f;
				layoutElementSettings.preferredWidth = 275f;
				layoutElementSettings.preferredHeight = 314f;
				SetLayoutElement(layoutElementSettings);

				//Window Wrapper Content (custom)
				layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				layoutGroupSettings.padding = new RectOffset(0, 0, 5, 0);
				layoutGroupSettings.paddingMirror = true;
				layoutGroupSettings.childForceExpandWidth = true;
				bodyContent.SetVerticalLayoutGroup(layoutGroupSettings);

				// The wrappers and the question label are created only when nothing was assigned,
				// so references set in the inspector are kept; their layout is configured either
				// way.
				if(questionWrapper == null)
				{
						questionWrapper = manager.CreateGUIHierarchyElement("questionWrapper", quizWrapper.transform);
				}

				questionWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				questionWrapper.layoutGroupSettings.padding = new RectOffset(5, 5, 5, 5);
				questionWrapper.layoutGroupSettings.paddingMirror = true;
				questionWrapper.layoutGroupSettings.childForceExpandWidth = true;
				questionWrapper.SetHorizontalLayoutGroup(questionWrapper.layoutGroupSettings);

				// The wrapper's height follows the question text's preferred height, and its
				// parent layout decides its width.
				questionWrapper.contentSizeFitter = questionWrapper.gameObject.AddComponent<ContentSizeFitter>();
				questionWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
				questionWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

				if(buttonsWrapper == null)
				{
						buttonsWrapper = manager.CreateGUIHierarchyElement("buttonsWrapper", quizWrapper.transform);
				}

				buttonsWrapper.contentSizeFitter = buttonsWrapper.gameObject.AddComponent<ContentSizeFitter>();
				buttonsWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
				buttonsWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

				buttonsWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				buttonsWrapper.layoutGroupSettings.childForceExpandWidth = true;
				buttonsWrapper.SetVerticalLayoutGroup(buttonsWrapper.layoutGroupSettings);

				if(questionLabel == null)
				{
						questionLabel = manager.CreateGUIHierarchyLabel("questionLabel", questionWrapper.transform, "Quiz Game Question Label");
				}

				quizWrapper.AddHierarchyElement(questionLabel);
				quizWrapper.AddHierarchyGraphic(questionLabel);

				// The footer separator and state button exist only when the base built
				// iconsWrapper. The order record places icons first, then the separator, then the
				// state button.
				if(iconsWrapper != null)
				{
						footerSeparator = manager.CreateGUIHierarchyImage("footerSeparator", footerContent.transform, "GUI Quiz State Button Separator");
						footerSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
						footerSeparator.layoutElementSettings.preferredWidth = 1f;
						footerSeparator.layoutElementSettings.preferredHeight = 40f;
						footerSeparator.SetLayoutElement(footerSeparator.layoutElementSettings);
						footerStateButton = manager.CreateGUIHierarchyButton("footerStateButton", footerContent.transform, "GUI Quiz State Button Waiting");
						footerStateButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
						footerStateButton.layoutElementSettings.preferredWidth = 40f;
						footerStateButton.layoutElementSettings.preferredHeight = 40f;
						footerStateButton.SetLayoutElement(footerStateButton.layoutElementSettings);
						footerStateButton.SetClickCallbackObject(gameObject);

						GUIHierarchyElementRectTransformOrder rectTransformOreder = new GUIHierarchyElementRectTransformOrder();
						rectTransformOreder.elements = new GUIHierarchyElement[0];
						rectTransformOreder.elements = rectTransformOreder.elements.Concat(new GUIHierarchyElement[]{ iconsWrapper }).ToArray();
						rectTransformOreder.elements = rectTransformOreder.elements.Concat(new GUIHierarchyElement[]{ footerSeparator }).ToArray();
						rectTransformOreder.elements = rectTransformOreder.elements.Concat(new GUIHierarchyElement[]{ footerStateButton }).ToArray();

						AddRectTransformOrder(rectTransformOreder);
				}

				// Reapplies the current state's icon. Because the old and new states are the same,
				// evaluation mode does not change.
				SetButtonState(buttonState);
		}

		public override void Show()
		{
				base.Show();
		}

		public override void UpdateSprite()
		{
				base.UpdateSprite();
		}

		public override void SetManager(GUIHierarchyManager _manager)
		{
				manager = _manager;
				// Stores the manager, then runs the parameterless overload, which defers to the
				// base setup.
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

				// After the base layout pass, every label gets the shared answer width again.
				UpdateButtons();
		}

		public override void LateUpdateAutoLayout()
		{
				base.LateUpdateAutoLayout();

				UpdateHeight();
		}

		/// <summary>
		/// Limits each label's width to the scroll view width minus the button's horizontal padding
		/// and icon column. For example, a 275 view, padding of 5+5 and a 34 icon column leave 231.
		/// The layout group is looked up once and cached.
		/// </summary>
		public override void UpdateMaxWidth()
		{
				int i = 0;

				base.UpdateMaxWidth();

				for(i = 0; i < buttons.Length; i++)
				{
						if(buttons[i] != null && buttons[i].label != null)
						{
								if(buttons[i].horizontalLayoutGroup == null)
								{
										buttons[i].horizontalLayoutGroup = buttons[i].GetComponent<HorizontalLayoutGroup>();
								}
								buttonPadding = buttons[i].horizontalLayoutGroup.padding.left + buttons[i].horizontalLayoutGroup.padding.right;
								buttons[i].label.SetMaxWidth(windowScrollRect.rectTransform.rect.width - buttonPadding - buttons[i].iconPadding.rectTransform.rect.width);
								buttons[i].label.UpdateAutoLayout();
								buttons[i].label.UpdateLabelLayoutElement();
						}
				}

				if(questionLabel != null)
				{
						if(questionWrapper.horizontalLayoutGroup == null)
						{
								questionWrapper.horizontalLayoutGroup = questionWrapper.GetComponent<HorizontalLayoutGroup>();
						}
						questionWrapperPadding = questionWrapper.horizontalLayoutGroup.padding.left + questionWrapper.horizontalLayoutGroup.padding.right;
						questionLabel.SetMaxWidth(windowScrollRect.rectTransform.rect.width - questionWrapperPadding);
						// Sets the question text again after the width changes so the label
						// reflows; an empty staged question leaves the current text as it is.
						if(newQuestion != "")
						{
								questionLabel.label.SetNewText(newQuestion);
						}
						questionLabel.UpdateLabelLayoutElement();
				}
		}

		public override void ForceUpdateAutoLayout(global::GUIHierarchyLayoutChangeType changeType)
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
				// Arms the shuffle so the next DoContentChange or RandomizeButtons call reorders
				// the buttons.
				readyToRandomize = true;
		}

		public override void DoContentChange()
		{
				int i = 0;
				// Resets every button to its normal icon and font and hides it, shows the
				// question, and hides its wrapper when the question has only blank lines. It then
				// activates one button per staged answer in array order. With four buttons and
				// three answers, button 3 stays hidden; with five answers, a fifth is created or
				// queued.
				readyToRandomize = true;

				base.DoContentChange();

				UpdateContent();

				if(questionLabel != null) questionLabel.SetActive(true);

				for(i = 0; i < buttons.Length; i++)
				{
						if(buttons[i].icon != null)
						{
								buttons[i].icon.SetImageData(manager.GetImageData("GUI Quiz Game Letter"));
						}
						if(buttons[i].label != null)
						{
								buttons[i].label.fontData = new GUIFontDatabaseItem(manager.guiFontDatabase.GetFontData("Quiz Game Answer Label Normal"));
						}
						buttons[i].gameObject.SetActive(false);
				}

				buttonIndex = 0;

				if(questionLabel != null && questionLabel.label != null)
				{
						questionLabel.label.SetNewText(newQuestion);

						if(!IsQuestionValid())
						{
								if(questionWrapper.gameObject.activeSelf) questionWrapper.gameObject.SetActive(false);
						}
						else
						{
								if(!questionWrapper.gameObject.activeSelf) questionWrapper.gameObject.SetActive(true);
						}
				}

				for(i = 0; i < newAnswers.Length; i++)
				{
						AddButton(buttonIndex, newAnswers[i]);

						buttonIndex++;
						// Each added answer restarts the base window update countdown.
						updateWindowCountdown = updateWindowCountdownStart;
				}

				correctAnswer = newCorrectAnswer;

        // While the question list is shown, the order is reset to identity instead of shuffled.
        RandomizeButtons(!showQuestions);

				for(i = 0; i < buttons.Length; i++)
				{
						if(buttons[i].label != null)
						{
								// Turns off the label layout element and fitter and clears the
								// fixed width so that UpdateButtons can apply a shared width
								// afterwards.
								if(buttons[i].label.layoutElement != null) buttons[i].label.layoutElement.enabled = false;
								if(buttons[i].label.contentSizeFitter != null) buttons[i].label.contentSizeFitter.enabled = false;
								buttons[i].label.SetFixWidth(0);
						}
				}
		}

		public virtual void UpdateNewAnswers()
		{
				int i = 0;
				bool added = false;

				// Skipped while the old content fades out so its buttons are not refilled
				// mid-fade. Only existing slots are filled; buttons are never created here.
				if(contentChangeState != GUIHierarchyWindowContentChangeState.FadingOut)
				{
						for(i = 0; i < newAnswers.Length && i < buttons.Length; i++)
						{
								if(!buttons[i].gameObject.activeSelf)
								{
										AddButton(i, newAnswers[i]);
										added = true;
								}
						}
				}

				if(added)
				{
						// Reorders only if readyToRandomize is still armed; otherwise it does
						// nothing.
						RandomizeButtons(!showQuestions);
				}
		}

		public virtual bool IsQuestionValid()
		{
				// True when any newline-separated line is non-empty. "" and "\n\n" give false,
				// "a\n" gives true, and a line of only spaces counts as valid.
				foreach(string item in newQuestion.Split("\n"[0]))
				{
						if(item != "") return true;
				}

				return false;
		}

		public override void EndContentChange()
		{
				base.EndContentChange();
		}

		public virtual void SetQuestion(string s)
		{
				SetQuestion(s, false);
		}

		public virtual void SetQuestion(string s, bool skipContentFade)
		{
				// Clears staged answers and the correct index, so SetAnswers or AddAnswer and
				// SetCorrectAnswer must follow SetQuestion. A normal call arms the base content
				// change so the new content arrives through the fade; skipContentFade only
				// replaces the label text now.
				newAnswers = new string[0];
				newQuestion = "";
				newCorrectAnswer = -1;

				newQuestion = s;

				if(!skipContentFade)
				{
						doStartContentChange = doStartContentChangeMax;
				}
				else
				{
				if(questionLabel != null && questionLabel.label != null)
						{
								questionLabel.label.SetNewText(newQuestion);
						}
				}
		}

		public virtual void SetAnswers(string[] s)
		{
				// Stores the caller's array itself, so later changes to it affect the staged
				// answers.
				newAnswers = s;
		}

		public virtual void AddAnswer(string s)
		{
				// Strings that kUtils.IsStringInArray finds already staged are not added again.
				if(!kUtils.IsStringInArray(s, newAnswers, true))
				{
						newAnswers = newAnswers.Concat(new string[]{ s }).ToArray();
				}
		}

		public virtual void SetCorrectAnswer(int index)
		{
				// Sets both the live and the staged value, because DoContentChange copies
				// newCorrectAnswer over correctAnswer. A call made before SetQuestion is therefore
				// lost.
				correctAnswer = index;
				newCorrectAnswer = index;
		}

		public virtual void ClearQuestion()
		{
		}

		public virtual void ClearAnswers()
		{
				// Restarts the click guard timer so the next question accepts answers.
				answerClicked = false;
		}

		public virtual void SetScores(int _scoreCorrect, int _scoreWrong, int _currentQuestion, int _maxQuestion, bool showTextures)
		{
				// Only the four score values are passed to the base.
				base.SetScores(_scoreCorrect, _scoreWrong, _currentQuestion, _maxQuestion);
		}

		public virtual void ResetScores()
		{
		}

		public virtual void SetButtonState(QuizButtonState _buttonState)
		{
				if(footerStateButton != null)
				{
						// The footer icon is picked per state; None has no case and leaves the
						// icon unchanged.
						switch(_buttonState)
						{
								case QuizButtonState.Waiting:
										footerStateButton.SetImageData(manager.GetImageData("GUI Quiz State Button Waiting"));
										break;
								case QuizButtonState.Correct:
										footerStateButton.SetImageData(manager.GetImageData("GUI Quiz State Button Correct"));
										break;
								case QuizButtonState.Wrong:
										footerStateButton.SetImageData(manager.GetImageData("GUI Quiz State Button Wrong"));
										break;
								case QuizButtonState.Evaluate:
										footerStateButton.SetImageData(manager.GetImageData("GUI Quiz State Button Restart"));
										break;
								case QuizButtonState.Next:
										footerStateButton.SetImageData(manager.GetImageData("GUI Quiz State Button Next"));
										break;
						}
				}

				// Only Evaluate is a non-content state. Entering it from any other state turns
				// evaluation on, leaving it turns evaluation off, and any other change leaves
				// evaluation mode alone.
				if(ContentQuizState(_buttonState) && !ContentQuizState(buttonState))
				{
						SetEvaluation(false);
				}
				if(!ContentQuizState(_buttonState) && ContentQuizState(buttonState))
				{
						SetEvaluation(true);
				}

				buttonState = _buttonState;
		}

		public virtual bool ContentQuizState(QuizButtonState _buttonState)
		{
				bool ret = false;

				// Returns false only for Evaluate or for values outside the listed cases.
				switch(_buttonState)
				{
						case QuizButtonState.None:
						case QuizButtonState.Waiting:
								ret = true;
								break;
						case QuizButtonState.Correct:
								ret = true;
								break;
						case QuizButtonState.Wrong:
								ret = true;
								break;
						case QuizButtonState.Evaluate:
								ret = false;
								break;
						case QuizButtonState.Next:
								ret = true;
								break;
				}

				return ret;
		}

		public virtual void SetButtonsEnabled(bool _enabled)
		{
		}

		public virtual void SetTexturesVisible(bool visible)
		{
		}

		public virtual void UpdateButtons()
		{
				int i = 0;
				int j = 0;
				int k = 0;
				float maxWidth = 0;
				// The shared width is the widest preferred width among active labels, clamped to
				// 0–200; widths of 120 and 250 give 200. Every label, including hidden ones, gets
				// it so the answer text lines up.
				for(i = 0; i < buttons.Length; i++)
				{
						if(buttons[i] != null && buttons[i].gameObject.activeSelf && buttons[i].label != null && buttons[i].label.text != null)
						{
								maxWidth = Mathf.Max(maxWidth, buttons[i].label.text.preferredWidth);
						}
				}
				maxWidth = Mathf.Clamp(maxWidth, 0, 200);

				int activeButtons = 0;
				for(i = 0; i < buttons.Length; i++)
				{
						if(buttons[i].label != null)
						{
								buttons[i].label.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
								buttons[i].label.layoutElementSettings.preferredWidth = maxWidth;
								buttons[i].label.SetFixWidth(maxWidth);
								buttons[i].label.SetLayoutElement(buttons[i].label.layoutElementSettings);
						}

						if(buttons[i].gameObject.activeSelf) activeButtons++;
				}

				bool foundFirst = false;
				// Walks displayed positions from bottom to top. buttonIndexes maps array index to
				// position, and the inner loop reverses that mapping. With three active buttons
				// and a mapping of [2,0,1], button 0 gets "C" and no separator, button 2 gets "B"
				// and button 1 gets "A", both with separators. Only the bottom active button loses
				// its separator.
				int activeIndex = activeButtons - 1;

				for(k = buttons.Length - 1; k >= 0; k--)
				{
						for(j = 0; j < buttonIndexes.Length; j++)
						{
								if(buttonIndexes[j] == k)
								{
										i = j;
										break;
								}
						}

						if(i < buttons.Length && i >= 0 && buttons[i] != null && buttons[i].separator != null)
						{
								if(buttons[i].gameObject.activeSelf)
								{
										if(buttons[i].iconLabel != null)
										{
												buttons[i].iconLabel.label.SetText(iconLabels[activeIndex]);
										}

										activeIndex--;

										if(!foundFirst)
										{
												buttons[i].separator.SetActive(false);
												foundFirst = true;
										}
										else
										{
												buttons[i].separator.SetActive(true);
										}
								}
								else
								{
										buttons[i].separator.SetActive(false);
								}
						}
				}
		}

		public virtual void AddButton(int index, string labelString)
		{
				// An index inside the array reuses that button and gives it a letter by array
				// index; UpdateButtons later replaces the letter by position. A larger index
				// appends a new button, or queues one before initialization.
				if(index < buttons.Length)
				{
						if(buttons[index].label != null)
						{
								buttons[index].label.label.SetNewText(labelString);
						}
						buttons[index].gameObject.SetActive(true);
						if(buttons[index].iconLabel != null)
						{
								buttons[index].iconLabel.label.SetText("ABCDEFGHIJKLMNOPQRSTUVWXYZ"[index] + "");
						}
				}
				else
				{
						CreateButton(labelString);
				}
		}

		public virtual void RandomizeButtons()
		{
				RandomizeButtons(true);
		}

		public virtual void RandomizeButtons(bool randomOrder)
		{
				int i = 0;
				int j = 0;
				int rInt = 0;
				string iconText = null;

				// Does nothing unless readyToRandomize is armed. The order starts as identity, and
				// when randomOrder is true each slot is swapped with a random slot in range (the
				// upper bound of Random.Range is exclusive). The icon letters are swapped along
				// with it.
				if(readyToRandomize)
				{
						buttonIndexes = new int[0];

						for(i = 0; i < buttons.Length; i++)
						{
								buttonIndexes = buttonIndexes.Concat(new int[]{ i }).ToArray();
						}

						if(randomOrder)
						{
								for(i = 0; i < buttons.Length; i++)
								{
										// Starting from [0,1,2], if i=0 draws 2 the order becomes
										// [2,1,0].
										rInt = Random.Range(0, buttons.Length);
										j = buttonIndexes[i];
										buttonIndexes[i] = buttonIndexes[rInt];
										buttonIndexes[rInt] = j;

										if(buttons[i].iconLabel != null && buttons[rInt].iconLabel != null)
										{
												iconText = buttons[i].iconLabel.label.GetText();
												buttons[i].iconLabel.label.SetText(buttons[rInt].iconLabel.label.GetText());
												buttons[rInt].iconLabel.label.SetText(iconText);
										}
								}
						}

						for(i = 0; i < buttons.Length; i++)
						{
								if(buttons[i].buttonWrapper != null)
								{
										// Each wrapper is named after its new position and moved
										// to that sibling position under buttonsWrapper.
										// UpdateButtons then resets the letters and separators for
										// the new order.
										buttons[i].buttonWrapper.gameObject.name = buttonIndexes[i] + "_buttonWrapper";
										buttons[i].buttonWrapper.SetSiblingIndex(buttonIndexes[i]);
								}
						}

						readyToRandomize = false;

						UpdateButtons();
				}
		}

		public virtual GUIHierarchyWindowQuizButton CreateButton(string labelString)
		{
				GUIHierarchyWindowQuizButton ret = new GUIHierarchyWindowQuizButton();

				// Before initialization the label is only queued, and the returned object is a
				// fresh instance that is never added to buttons.
				if(!initialized)
				{
						pendingButtons = pendingButtons.Concat(new string[]{ labelString }).ToArray();
				}
				else
				{
						// Builds a wrapper holding the button and a one-unit separator below it.
						// Inside the button, a left-aligned row holds the icon column and the
						// label.
						GUIHierarchyElement buttonWrapper = manager.CreateGUIHierarchyElement("buttonWrapper", buttonsWrapper.transform);
						buttonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
						buttonWrapper.layoutGroupSettings.childForceExpandWidth = true;
						buttonWrapper.SetVerticalLayoutGroup(buttonWrapper.layoutGroupSettings);

						buttonWrapper.contentSizeFitter = buttonWrapper.gameObject.AddComponent<ContentSizeFitter>();
						buttonWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
						buttonWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

						// Names and the letter use buttons.Length before the append, which equals
						// the new button's future index.
						GUIHierarchyWindowQuizButton button = manager.CreateUIElement("button_" + buttons.Length, buttonWrapper.transform).gameObject.AddComponent<GUIHierarchyWindowQuizButton>();
						manager.SetupGUIHierarchyButton(button, "", "GUI Quiz Game Letter");

						GUIHierarchyElement buttonContentWrapper = manager.CreateGUIHierarchyElement("buttonContentWrapper", button.transform);
						buttonContentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
						buttonContentWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
						buttonContentWrapper.layoutGroupSettings.childAlignmentMirror = true;
						buttonContentWrapper.SetHorizontalLayoutGroup(buttonContentWrapper.layoutGroupSettings);
						buttonContentWrapper.contentSizeFitter = buttonContentWrapper.gameObject.AddComponent<ContentSizeFitter>();
						buttonContentWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
						buttonContentWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
						button.buttonContentWrapper = buttonContentWrapper;

						if(button.label == null)
						{
								button.label = manager.CreateGUIHierarchyLabel("buttonLabel_" + buttons.Length, buttonContentWrapper.transform, "Quiz Game Answer Label Normal");
						}

						// iconPadding and icon are used without null checks, so
						// SetupGUIHierarchyButton must have provided them.
						button.iconPadding.SetParent((RectTransform)buttonContentWrapper.transform);
						button.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
						button.icon.layoutElementSettings.preferredWidth = 23f;
						button.icon.layoutElementSettings.preferredHeight = 23f;
						button.icon.SetLayoutElement(button.icon.layoutElementSettings);
						button.icon.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
						button.icon.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 2);
						button.icon.layoutGroupSettings.paddingMirror = true;
						button.icon.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
						button.icon.layoutGroupSettings.childForceExpandWidth = true;
						button.icon.layoutGroupSettings.childForceExpandHeight = true;
						button.icon.SetHorizontalLayoutGroup(button.icon.layoutGroupSettings);

						button.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
						button.iconPadding.layoutGroupSettings.padding = new RectOffset(0, 11, 0, 0);
						button.iconPadding.layoutGroupSettings.paddingMirror = true;
						button.iconPadding.SetHorizontalLayoutGroup(button.iconPadding.layoutGroupSettings);

						button.label.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
						button.label.layoutElementSettings.preferredWidth = 200;
						button.label.SetLayoutElement(button.label.layoutElementSettings);

						button.label.label.SetNewText(labelString);

						GUIHierarchyElementRectTransformOrder rectTransformOreder = new GUIHierarchyElementRectTransformOrder();
						rectTransformOreder.elements = new GUIHierarchyElement[0];
						// Places the icon column before the label so the letter appears left of
						// the text.
						rectTransformOreder.elements = rectTransformOreder.elements.Concat(new GUIHierarchyElement[]{ button.iconPadding }).ToArray();
						rectTransformOreder.elements = rectTransformOreder.elements.Concat(new GUIHierarchyElement[]{ button.label }).ToArray();

						button.AddRectTransformOrder(rectTransformOreder);

						button.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
						// Buttons are at least 45 tall with 5 padding on each side, and their
						// height follows their content.
						button.layoutElementSettings.minHeight = 45;
						button.SetLayoutElement(button.layoutElementSettings);
						button.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
						button.layoutGroupSettings.padding = new RectOffset(5, 5, 5, 5);
						button.layoutGroupSettings.paddingMirror = true;
						button.layoutGroupSettings.childForceExpandHeight = true;
						button.SetHorizontalLayoutGroup(button.layoutGroupSettings);

						button.contentSizeFitter = button.gameObject.AddComponent<ContentSizeFitter>();
						button.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
						button.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

						button.iconLabel = manager.CreateGUIHierarchyLabel("iconLabel", button.icon.transform, "Quiz Game Letter Normal");
						button.iconLabel.label.SetText("ABCDEFGHIJKLMNOPQRSTUVWXYZ"[buttons.Length] + "");

						button.separator = manager.CreateGUIHierarchyImage(button.name + "_separator", buttonWrapper.transform, "GUI Quiz Game Button Separator");
						button.separator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
						button.separator.layoutElementSettings.preferredHeight = 1;
						button.separator.SetLayoutElement(button.separator.layoutElementSettings);

						// Clicks are routed to this window's OnButtonClick.
						button.SetClickCallbackObject(gameObject);
						button.SetEmptyImage(true);

						button.buttonWrapper = buttonWrapper;
						button.Initialize();

						AddHierarchyElement(button);
						AddHierarchyGraphic(button);
						buttons = buttons.Concat(new GUIHierarchyWindowQuizButton[]{ button }).ToArray();
						ret = button;
				}

				return ret;
		}

		public virtual void CorrectAnswerClicked(int index)
		{
				// Switches the button to the correct style. Setting answerClicked stops the click
				// timer, so the answer locks until ClearAnswers.
				if(buttons[index].icon != null)
				{
						buttons[index].icon.SetImageData(manager.GetImageData("GUI Quiz Game Letter Correct"));
				}
				if(buttons[index].label != null)
				{
						buttons[index].label.fontData = new GUIFontDatabaseItem(manager.guiFontDatabase.GetFontData("Quiz Game Answer Label Correct"));
						buttons[index].label.UpdateText();
				}

				answerClicked = true;
		}

		public virtual void WrongAnswerClicked(int index)
		{
				// correctAnswer must be a valid index here; the correct button is shown in the
				// correct style next to the clicked button in the wrong style.
				if(buttons[correctAnswer].icon != null)
				{
						buttons[correctAnswer].icon.SetImageData(manager.GetImageData("GUI Quiz Game Letter Correct"));
				}
				if(buttons[index].icon != null)
				{
						buttons[index].icon.SetImageData(manager.GetImageData("GUI Quiz Game Letter Wrong"));
				}
				if(buttons[correctAnswer].label != null)
				{
						buttons[correctAnswer].label.fontData = new GUIFontDatabaseItem(manager.guiFontDatabase.GetFontData("Quiz Game Answer Label Correct"));
						buttons[correctAnswer].label.UpdateText();
				}
				if(buttons[index].label != null)
				{
						buttons[index].label.fontData = new GUIFontDatabaseItem(manager.guiFontDatabase.GetFontData("Quiz Game Answer Label Wrong"));
						buttons[index].label.UpdateText();
				}

				answerClicked = true;
		}

		public override void OnButtonClick(object[] _params)
		{
				int i = 0;

				base.OnButtonClick(_params);

				// The parameters hold the pointer event and then the clicked button.
				PointerEventData pointerData = (PointerEventData)_params[0];
				GUIHierarchyButton button = (GUIHierarchyButton)_params[1];

				if(windowQuiz != null)
				{
						// The footer state button and the evaluate restart button act the same
						// way: Next moves to the next question, Evaluate restarts, and other
						// states do nothing.
						if((footerStateButton != null && button.rectTransform == footerStateButton.rectTransform) || (evaluateRestartButton != null && button.rectTransform == evaluateRestartButton.rectTransform))
						{
								if(buttonState == QuizButtonState.Next)
								{
										windowQuiz.DoNextClick();
								}
								else if(buttonState == QuizButtonState.Evaluate)
								{
										windowQuiz.DoRestartClick();
								}
						}
				}

				// Answers count only after the half-second guard. Buttons are matched by
				// RectTransform, and the array index is compared with correctAnswer and reported
				// to WindowQuiz. A footer click also runs this loop but matches no answer button.
				if(clickTimer > 0.5f)
				{
						for(i = 0; i < buttons.Length; i++)
						{
								if(buttons[i].rectTransform == button.rectTransform)
								{
										if(correctAnswer == i)
										{
												CorrectAnswerClicked(i);
										}
										else
										{
												WrongAnswerClicked(i);
										}

										if(windowQuiz != null)
										{
												windowQuiz.DoAnswerClick(i);
										}
								}
						}
				}
		}
}
