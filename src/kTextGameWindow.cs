using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Window that lists the answer buttons of the text game. It mirrors most state changes to
/// guiHierarchyWindowTextGame when one is set, so every public setter forwards its arguments after
/// updating its own fields.
/// </summary>
[System.Serializable()]
[AddComponentMenu("Teltatix Assets NG/Service/GUI/TextGameWindow")]
public class kTextGameWindow : kWindow
{
	/// <summary>
	/// Changed directly from the inspector as well as via SetMode. Update compares it against
	/// lastMode and calls SetMode when they differ.
	/// </summary>
	public TextGameWindowMode mode = TextGameWindowMode.Full;
	public Texture2D[] imagesExcellent = new Texture2D[] { };
	public Texture2D[] imagesRight = new Texture2D[] { };
	protected Texture2D textureEvaluate = null;

	/// <summary>
	/// While true, Content draws the result screen (icon, rating text, restart button) instead of
	/// the answer buttons.
	/// </summary>
	bool isEvaluating = false;
	/// <summary>
	/// Indexes evaluationTexts and rawEvaluationTexts, which GetWindowTexts always fills with five
	/// entries, so the valid range is 0 to 4.
	/// </summary>
	int evaluationIndex = 0;

	TextGameButton[] buttons = new TextGameButton[] { };
	string[] evaluationTexts = new string[] { };
	/// <summary>
	/// Same texts as evaluationTexts but never passed through right-to-left conversion. Speech is
	/// generated from these.
	/// </summary>
	string[] rawEvaluationTexts = new string[] { };
	string restartButtonText = "";
	TextGameButton selectedButton = null;
	bool helpButtonState = true;

	int currentQuestion = 0;
	int maxQuestion = 0;
	int scoreCorrect = 0;
	int scoreWrong = 0;

	/// <summary>
	/// Cleared by UpdateHeight. Content then recalculates the button heights that are still zero
	/// and resizes the window once.
	/// </summary>
	bool heightUpdated = false;
	/// <summary>
	/// Cleared by UpdateTexts and ResetWindow. Update or Content then reloads the localized texts
	/// on the next frame.
	/// </summary>
	bool textsUpdated = false;

	Texture2D helpEnabledTexture;
	Texture2D helpDisabledTexture;
	bool helpButtonVisible = true;

	/// <summary>
	/// Holds the mode last applied through SetMode, so edits made to mode outside SetMode are
	/// detected in Update.
	/// </summary>
	private TextGameWindowMode lastMode = TextGameWindowMode.Full;

	GUIHierarchyWindowTextGame guiHierarchyWindowTextGame;

	TextGameItem[] availableItems;
	float[] textDistances;
	Vector2[] textPositions;
	/// <summary>
	/// closestDistance, closestIndex, availableItems, textDistances and textPositions are
	/// recomputed from scratch on each CheckTextIntersection call.
	/// </summary>
	float closestDistance = 0;
	int closestIndex = -1;

	/// <summary>
	/// Index into buttons of the button under the mouse during the current Content pass, or -1 for
	/// none.
	/// </summary>
	int pointedButtonIndex = -1;
	/// <summary>
	/// Index into buttons of the button being dragged, or -1. OnGUI checks it against
	/// buttons.Length because buttons can shrink while a drag is in progress.
	/// </summary>
	int draggedButtonIndex = -1;

	public override void Awake()
	{
		lastMode = mode;
		selectedButton = null;
		base.Awake();
	}

	public override void Update()
	{
		if (lastMode != mode)
		{
			SetMode(mode);
		}
		base.Update();

		if (!textsUpdated)
		{
			// Uses contentRect width because Content has not run yet on the first frame.
			GetWindowTexts((int)contentRect.width);
			textsUpdated = true;
		}
	}

	/// <summary>
	/// Resets the window.
	/// </summary>
	public virtual void Reset()
	{
		width = 200;
		height = 100;
		closable = false;
		iconType = WindowIconType.TextGame;
		windowType = WindowType.HeaderAndFooter;
	}

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		if (!initialized)
		{
			base.Initialize();
		}
	}

	/// <summary>
	/// Sets the size.
	/// </summary>
	/// <param name="newWidth">New width.</param>
	/// <param name="newHeight">New height.</param>
	public override void SetSize(int newWidth, int newHeight)
	{
		// A width change rewraps the button labels. Both texts and heights are marked stale before
		// the base class applies the new size.
		if (lastWidth != newWidth)
		{
			UpdateTexts();
			UpdateHeight();
		}
		base.SetSize(newWidth, newHeight);

		if (guiHierarchyWindowTextGame != null)
			guiHierarchyWindowTextGame.SetSize(newWidth, newHeight);
	}

	/// <summary>
	/// Sets the mode.
	/// </summary>
	/// <param name="_mode">Mode.</param>
	public virtual void SetMode(TextGameWindowMode _mode)
	{
		// Compact mode draws only the selected button, so one is picked first so that the window
		// is not left empty.
		if (_mode == TextGameWindowMode.Compact
				&& buttons.Length > 0
				&& !HasSelectedButton())
		{
			SelectButton(buttons[0]);
		}

		mode = _mode;
		lastMode = _mode;
		// Button heights depend on the mode, and the window height does too.
		UpdateHeight();

		if (guiHierarchyWindowTextGame != null)
			guiHierarchyWindowTextGame.SetMode(_mode);
	}

	/// <summary>
	/// Adds the button.
	/// </summary>
	/// <param name="textGameItem">Text game item.</param>
	public virtual void AddButton(TextGameItem textGameItem)
	{
		TextGameButton button = null;
		// Items with an empty label get no button. The hierarchy window is still notified, with a
		// null button in that case.
		if (!kUtils.StringEmpty(textGameItem.label.GetText()))
		{
			button = new TextGameButton();
			if (textGameItem.IsText2D())
				button.text2D = (kText2D)textGameItem.textComponent;
			if (textGameItem.IsText3D())
				button.text3D = (kText3D)textGameItem.textComponent;
			button.SetText(textGameItem, (int)contentRect.width);
			// Concat and ToArray allocate a new array on every add. Order of addition is the
			// display order in Full mode.
			buttons = buttons.Concat(new TextGameButton[] { button }).ToArray();
			UpdateHeight();
		}
		if (guiHierarchyWindowTextGame != null)
			guiHierarchyWindowTextGame.AddButton(button);
	}

	/// <summary>
	/// Clears the buttons.
	/// </summary>
	public virtual void ClearButtons()
	{
		buttons = new TextGameButton[] { };
		selectedButton = null;
		if (guiHierarchyWindowTextGame != null)
			guiHierarchyWindowTextGame.ClearButtons();
	}

	/// <summary>
	/// Removes the button.
	/// </summary>
	/// <param name="button">Button.</param>
	public virtual void RemoveButton(TextGameButton button)
	{
		TextGameButton[] tempButtons = new TextGameButton[] { };
		for (int i = 0; i < buttons.Length; i++)
		{
			if (button != buttons[i])
			{
				tempButtons = tempButtons.Concat(new TextGameButton[] { buttons[i] }).ToArray();
			}
		}
		buttons = tempButtons;
		if (guiHierarchyWindowTextGame != null)
			guiHierarchyWindowTextGame.RemoveButton(button);
	}

	/// <summary>
	/// Selects the button.
	/// </summary>
	/// <param name="button">Button.</param>
	public virtual void SelectButton(TextGameButton button)
	{
		// Only one button can be Selected at a time, so every button returns to None before the
		// new one is marked.
		ResetButtonStates();
		if (button != null)
		{
			button.SetState(TextGameButtonState.Selected);
			selectedButton = button;
			// Play question audio
			k.textToSpeech.GetSpeechByType(button.rawText, "TextGame");
		}
		else
		{
			selectedButton = null;
		}

		if (guiHierarchyWindowTextGame != null)
			guiHierarchyWindowTextGame.SelectButton(button);
	}

	/// <summary>
	/// Unselects the button.
	/// </summary>
	/// <param name="button">Button.</param>
	public virtual void UnselectButton(TextGameButton button)
	{
		// In Compact mode the single visible button must stay selected, so unselecting is ignored
		// there. The hierarchy window is still notified.
		if (mode != TextGameWindowMode.Compact)
		{
			if (button != null)
			{
				ResetButtonStates();
				selectedButton = null;
			}
		}

		if (guiHierarchyWindowTextGame != null)
			guiHierarchyWindowTextGame.UnselectButton(button);
	}

	/// <summary>
	/// Unselects the button.
	/// </summary>
	public virtual void UnselectButton()
	{
		if (mode != TextGameWindowMode.Compact)
		{
			ResetButtonStates();
			selectedButton = null;
		}

		if (guiHierarchyWindowTextGame != null)
			guiHierarchyWindowTextGame.UnselectButton();
	}

	/// <summary>
	/// Gets the selected button.
	/// </summary>
	/// <returns>The selected button.</returns>
	public virtual TextGameButton GetSelectedButton()
	{
		return selectedButton;
	}

	/// <summary>
	/// Marks the button as wrong.
	/// </summary>
	/// <param name="button">Button.</param>
	public virtual void MarkButtonAsWrong(TextGameButton button)
	{
		if (button != null)
		{
			button.SetState(TextGameButtonState.Wrong);
		}

		if (guiHierarchyWindowTextGame != null)
			guiHierarchyWindowTextGame.MarkButtonAsWrong(button);
	}

	/// <summary>
	/// Determines whether this instance has selected button.
	/// </summary>
	/// <returns><c>true</c> if this instance has selected button; otherwise, <c>false</c>.</returns>
	public virtual bool HasSelectedButton()
	{
		return selectedButton != null;
	}

	/// <summary>
	/// Gets the buttons count.
	/// </summary>
	/// <returns>The buttons count.</returns>
	public virtual int GetButtonsCount()
	{
		return buttons.Length;
	}

	/// <summary>
	/// Updates the height.
	/// </summary>
	public virtual void UpdateHeight()
	{
		// A height of zero marks a button for recalculation in the next Content pass.
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].height = 0;
		}
		heightUpdated = false;
	}

	public virtual void UpdateTexts()
	{
		textsUpdated = false;
	}

	/// <summary>
	/// Sets the scores.
	/// </summary>
	/// <param name="_scoreCorrect">Score correct.</param>
	/// <param name="_scoreWrong">Score wrong.</param>
	/// <param name="_currentQuestion">Current question.</param>
	/// <param name="_maxQuestion">Max question.</param>
	public virtual void SetScores(int _scoreCorrect, int _scoreWrong, int _currentQuestion, int _maxQuestion)
	{
		scoreCorrect = _scoreCorrect;
		scoreWrong = _scoreWrong;
		currentQuestion = _currentQuestion;
		maxQuestion = _maxQuestion;

		SetTexture(null);
		Texture2D desiredTexture = null;

		// The reward image is chosen from the rounded-up percentage. For example, 4 correct and 1
		// wrong gives 80 and picks from imagesRight; anything below 80 shows no image.
		int scorePercent = GetScorePercent(scoreCorrect, scoreWrong);

		// Play randomized icon for excellent result (score = 100%)
		if (scorePercent == 100)
		{
			desiredTexture = GetRandomTexture(imagesExcellent);
			SetTexture(desiredTexture);
		}
		// Play randomized icon for average result (score >= 80%)
		else if (scorePercent >= 80)
		{
			desiredTexture = GetRandomTexture(imagesRight);
			SetTexture(desiredTexture);
		}

		if (guiHierarchyWindowTextGame != null)
			guiHierarchyWindowTextGame.SetScores(_scoreCorrect, _scoreWrong, _currentQuestion, _maxQuestion);
	}

	/// <summary>
	/// Sets the evaluation.
	/// </summary>
	/// <param name="_enabled">If set to <c>true</c> enabled.</param>
	public virtual void SetEvaluation(bool _enabled)
	{
		isEvaluating = _enabled;
		UpdateHeight();

		if (guiHierarchyWindowTextGame != null)
			guiHierarchyWindowTextGame.SetEvaluation(_enabled);
	}

	/// <summary>
	/// Sets the index of the evaluation.
	/// </summary>
	/// <param name="index">Index.</param>
	public virtual void SetEvaluationIndex(int index)
	{
		// Indexes outside 0 to 4 leave evaluationIndex unchanged and play no speech.
		if (index >= 0 && index <= 4)
		{
			evaluationIndex = index;
			// Play evaluation audio
			k.textToSpeech.GetSpeechByType(rawEvaluationTexts[evaluationIndex], "TextGame");
		}

		if (guiHierarchyWindowTextGame != null)
		{
			guiHierarchyWindowTextGame.SetEvaluationIndex(index);
			// This reads evaluationTexts with the raw index, without the range check applied
			// above.
			guiHierarchyWindowTextGame.SetEvaluateText(evaluationTexts[index]);
			guiHierarchyWindowTextGame.SetRestartButtonText(restartButtonText);
		}
	}

	/// <summary>
	/// Resets the scores.
	/// </summary>
	public virtual void ResetScores()
	{
		scoreCorrect = 0;
		scoreWrong = 0;
		currentQuestion = 0;

		if (guiHierarchyWindowTextGame != null)
			guiHierarchyWindowTextGame.ResetScores();
	}

	/// <summary>
	/// Resets the window.
	/// </summary>
	public virtual void ResetWindow()
	{
		ClearButtons();
		ResetScores();

		heightUpdated = false;
		textsUpdated = false;
		helpButtonVisible = true;

		isEvaluating = false;
		evaluationIndex = 0;
	}

	/// <summary>
	/// Does the next.
	/// </summary>
	public virtual void DoNext()
	{
		// In Compact mode the first remaining button becomes the next question shown.
		if (mode == TextGameWindowMode.Compact
				&& buttons.Length > 0)
		{
			SelectButton(buttons[0]);
			UpdateHeight();
		}
	}

	private void GetWindowTexts(int width)
	{
		int i = 0;

		// The fallback text "..." is kept for any key that is missing. Evaluation entries that
		// fail individually also fall back to "..." without logging.
		title = "...";
		restartButtonText = "...";
		evaluationTexts = Enumerable.Repeat("...", 5).ToArray();
		rawEvaluationTexts = Enumerable.Repeat("...", 5).ToArray();
		if (kJson.JsonContainsKey(kData.language.service, "windows/textGame"))
		{
			try
			{
				var textGameData = kData.language.service["windows"]["textGame"];
				title = kJson.JsonToString(textGameData["title"]);
				// rawTitle is assigned the untranslated title before any right-to-left conversion.
				rawTitle = title;
				restartButtonText = kJson.JsonToString(textGameData["restartButton"]);

				evaluationTexts = new string[] { };
				rawEvaluationTexts = new string[] { };
				// Always produces exactly five evaluation entries, read from the keys evaluation_1
				// to evaluation_5.
				for (i = 0; i <= 4; i++)
				{
					string evalName = "evaluation_" + (i + 1).ToString();
					string evaluationText = "...";
					try
					{
						evaluationText = kJson.JsonToString(textGameData[evalName]);
					}
					catch (Exception)
					{
					}
					evaluationTexts = evaluationTexts.Concat(new string[] { evaluationText }).ToArray();
					rawEvaluationTexts = rawEvaluationTexts.Concat(new string[] { evaluationText }).ToArray();
				}

				// Only the display copies are converted. rawEvaluationTexts stays in logical order
				// for speech.
				if (k.data.IsRightToLeft())
				{
					title = kConverter.TextToRTL(title);
					restartButtonText = kConverter.TextToRTL(restartButtonText);
					for (i = 0; i < evaluationTexts.Length; i++)
					{
						evaluationTexts[i] = kConverter.TextToRTL(evaluationTexts[i]);
					}
				}
			}
			catch (Exception)
			{
				RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_SERVICE_LANG);
			}
		}

		if (guiHierarchyWindowTextGame != null)
			guiHierarchyWindowTextGame.SetTitle(title);
	}

	private int CalcButtonHeight(TextGameButton button, int width)
	{
		float height = 0;
		GUIStyle style = GetButtonStyle(button.state);
		// The style is shared and fixedHeight overrides CalcHeight, so it is zeroed to measure
		// wrapped text and restored afterwards. fixedHeight then serves as the minimum height.
		float originalHeight = Mathf.FloorToInt(style.fixedHeight);

		style.fixedHeight = 0;
		height = Mathf.FloorToInt(style.CalcHeight(new GUIContent(button.GetText()), width));
		if (height < originalHeight)
		{
			height = originalHeight;
		}

		height += style.margin.top;
		height += style.margin.bottom;
		style.fixedHeight = originalHeight;

		return Mathf.FloorToInt(height);
	}

	private int CalcWindowHeight()
	{
		float height = 0;

		// This style is zeroed and later restored, but the measurement below uses the style from
		// the current skin.
		GUIStyle style = GUI.skin.GetStyle("Text Game Evaluation Label");
		float defaultHeight = style.fixedHeight;
		style.fixedHeight = 0;

		// Get current skin
		GUISkin skin = kService.skinManager.GetCurrentGUISkin();
		if (skin)
		{
			try
			{
				height += skin.GetStyle("Window Header").fixedHeight;
				height += skin.GetStyle("Window Footer").fixedHeight;
				height += skin.GetStyle("Window Content").padding.top;
				height += skin.GetStyle("Window Content").padding.bottom;
				height += skin.GetStyle("Window Header").padding.top;
				height += skin.GetStyle("Window Header").padding.bottom;
				height += skin.GetStyle("Window Footer").padding.top;
				height += skin.GetStyle("Window Footer").padding.bottom;

				// Get height of score screen section
				if (isEvaluating)
				{
					if (textureEvaluate)
					{
						// Get score icon height if loaded
						height += skin.GetStyle("Text Game Evaluation Icon").fixedHeight;
						height += skin.GetStyle("Text Game Evaluation Icon").margin.vertical;
					}

					// Every skin style lookup sits inside the try. Any failure leaves a partial
					// height rather than throwing out of OnGUI.
					height += skin.GetStyle("Text Game Evaluation Label").CalcHeight(new GUIContent(evaluationTexts[evaluationIndex]), width);
					height += skin.GetStyle("Text Game Evaluation Label").padding.vertical;
					height += skin.GetStyle("Text Game Button Separator").fixedHeight;

					height += skin.GetStyle("Text Game Restart Button").fixedHeight;
				}

				else
				{
					switch (mode)
					{
						case TextGameWindowMode.Compact:
							if (selectedButton != null)
								height += selectedButton.height;
							break;

						case TextGameWindowMode.Full:
							for (int i = 0; i < buttons.Length; i++)
							{
								height += buttons[i].height;
							}
							// There is one separator between each pair of buttons, so 3 buttons
							// get 2 separators. With zero buttons this subtracts one separator
							// height.
							height += skin.GetStyle("Text Game Button Separator").fixedHeight * (buttons.Length - 1);
							break;
					}
				}
			}

			catch (Exception) { }
		}
		style.fixedHeight = defaultHeight;

		return Mathf.FloorToInt(height);
	}

	/// <summary>
	/// Gets the style of the button.
	/// </summary>
	/// <returns>The button style.</returns>
	/// <param name="state">State.</param>
	private GUIStyle GetButtonStyle(TextGameButtonState state)
	{
		// Without a skin the result is GUIStyle.none. Skin styles are shared objects, so setting
		// richText changes them globally.
		GUIStyle style = GUIStyle.none;
		GUISkin skin = kService.skinManager.GetCurrentGUISkin();
		if (skin)
		{
			switch (state)
			{
				case TextGameButtonState.None:
					style = skin.GetStyle("Text Game Button Normal");
					break;

				case TextGameButtonState.Selected:
					style = skin.GetStyle("Text Game Button Selected");
					break;

				case TextGameButtonState.Wrong:
					style = skin.GetStyle("Text Game Button Wrong");
					break;

			}
			style.richText = true;
		}
		return style;
	}

	private void ResetButtonStates()
	{
		foreach (TextGameButton button in buttons)
		{
			button.SetState(TextGameButtonState.None);
		}
		UpdateHeight();

		if (guiHierarchyWindowTextGame != null)
			guiHierarchyWindowTextGame.ResetButtonStates();
	}

	public virtual void DoButtonClick(TextGameItem textGameItem)
	{
		int i = 0;

		for (i = 0; i < buttons.Length; i++)
		{
			if (buttons[i].textGameItem == textGameItem)
			{
				DoButtonClick(buttons[i]);
				return;
			}
		}
	}

	public virtual void DoButtonClick(TextGameButton button)
	{
		DoButtonClick(button, false);
	}

	private void DoButtonClick(TextGameButton button, bool forceSelect)
	{
		// With forceSelect, or when a scene item is awaiting an answer and no button is selected
		// or the selected one is wrong, the button is selected and checked against the item.
		// Otherwise the click toggles selection and clears the item selection.
		if (forceSelect == true || (k.textGame.HasSelectedItem()
				&& !k.textGame.GetSelectedItem().done
				&& (!HasSelectedButton()
				|| selectedButton.state == TextGameButtonState.Wrong)))
		{
			SelectButton(button);
			k.textGame.DoCheckButtonWithItem();
		}
		else
		{
			if (button.state != TextGameButtonState.None)
			{
				UnselectButton(button);
			}
			else
			{
				SelectButton(button);
			}

			k.textGame.SetSelectedItem(null);
			k.textManager.ClearSelected();
		}
		UpdateHeight();
	}

	protected override void Header(Rect rect, bool isRTL, Event eventReference)
	{
		base.Header(rect, isRTL, eventReference);

		// Set Mode button
		string mode2;
		if ((mode == TextGameWindowMode.Compact))
		{
			mode2 = "Compact";
		}
		else
		{
			mode2 = "Full";
		}
		GUIStyle modeButtonStyle = GUI.skin.GetStyle("Text Game Window Button " + mode2);
		// The mode button sits at the right edge, or at the left edge when the layout is
		// right-to-left. The help button is placed next to it, further inward.
		Rect modeButtonRectangle = new Rect((isRTL ? modeButtonStyle.margin.left : rect.width - modeButtonStyle.fixedWidth - modeButtonStyle.margin.right), (float)modeButtonStyle.margin.top, modeButtonStyle.fixedWidth, modeButtonStyle.fixedHeight);
		if (GUI.Button(modeButtonRectangle, "", modeButtonStyle))
		{
			TextGameWindowMode newMode;
			if ((mode != TextGameWindowMode.Compact))
			{
				newMode = TextGameWindowMode.Compact;
			}
			else
			{
				newMode = TextGameWindowMode.Full;
			}
			SetMode(newMode);
		}

		// Set Help button
		if (helpButtonVisible)
		{
			GUIStyle helpButtonStyle = GUI.skin.GetStyle("Text Game Window Button Help");
			// The background is swapped on the shared style each frame. A true state shows the
			// disabled texture.
			helpButtonStyle.normal.background = helpButtonState ? helpDisabledTexture : helpEnabledTexture;
			Rect helpButtonRectangle = new Rect((isRTL ? modeButtonRectangle.x + modeButtonRectangle.width + modeButtonStyle.margin.right + helpButtonStyle.margin.left : modeButtonRectangle.x - modeButtonStyle.margin.left - helpButtonStyle.fixedWidth - helpButtonStyle.margin.right), (float)helpButtonStyle.margin.top, helpButtonStyle.fixedWidth, helpButtonStyle.fixedHeight);
			if (GUI.Button(helpButtonRectangle, "", helpButtonStyle))
			{
				SetHelpButtonState(!helpButtonState);
			}
		}
	}

	/// <summary>
	/// Sets the state of the help button.
	/// </summary>
	/// <param name="_helpButtonState">If set to <c>true</c> help button state.</param>
	public virtual void SetHelpButtonState(bool _helpButtonState)
	{
		helpButtonState = _helpButtonState;
		// The help toggle shows or hides the scene items that are not part of the game.
		kService.textGame.SetNongameItemsVisible(helpButtonState);

		if (guiHierarchyWindowTextGame != null)
			guiHierarchyWindowTextGame.SetHelpButtonState(_helpButtonState);
	}

	public override void Content(Rect rect, bool isRTL, Event eventReference)
	{
		int i = 0;

		float originalButtonHeight = 0;

		Rect buttonBounds = new Rect();
		TextGameButton button = null;
		GUIStyle style = null;
		float posY = 0;

		pointedButtonIndex = -1;

		// GetText
		if (!textsUpdated)
		{
			GetWindowTexts(Mathf.FloorToInt(rect.width));
			textsUpdated = true;
		}

		// Calc height
		if (!heightUpdated)
		{
			for (i = 0; i < buttons.Length; i++)
			{
				button = buttons[i];
				if (button.height <= 0)
				{
					button.height = CalcButtonHeight(button, Mathf.FloorToInt(rect.width));
				}
			}
			// Update Content Height
			SetSize(width, CalcWindowHeight());

			heightUpdated = true;
		}

		GUIStyle buttonSeparatorStyle = GUI.skin.GetStyle("Text Game Button Separator");

		// Can show evaluation
		if (isEvaluating)
		{
			// ---- EVALUATION-----
			// Get evaluation text and icon style
			GUIStyle evaluationLabelStyle = GUI.skin.GetStyle("Text Game Evaluation Label");
			GUIStyle evaluationIconStyle = GUI.skin.GetStyle("Text Game Evaluation Icon");
			// Create new style for fixed height with default style as base
			GUIStyle evaluationBarStyle = new GUIStyle(GUI.skin.GetStyle("Text Game Evaluation Icon"));
			// Get restart button
			GUIStyle restartButtonStyle = GUI.skin.GetStyle("Text Game Restart Button");

			// Score icon
			if (textureEvaluate)
			{
				// The bars above and below the icon fill its margins using a copy of the icon
				// style with no fixed height.
				evaluationBarStyle.fixedHeight = 0;
				GUI.Box(new Rect(0, posY, rect.width, evaluationIconStyle.margin.top), "", evaluationBarStyle);
				posY += evaluationIconStyle.margin.top;
				GUI.Label(new Rect(0, posY, rect.width, evaluationIconStyle.fixedHeight), textureEvaluate, evaluationIconStyle);
				posY += Mathf.FloorToInt(evaluationIconStyle.fixedHeight);
				GUI.Box(new Rect(0, posY, rect.width, evaluationIconStyle.margin.bottom), "", evaluationBarStyle);
				posY += evaluationIconStyle.margin.bottom;
			}

			// Get the default height value for evaluation label, and calculate a new one
			// So we can have the label stretch with any number of lines.
			var evaluationLabelFixedHeight = evaluationLabelStyle.fixedHeight;
			evaluationLabelStyle.fixedHeight = 0;

			var evaluationLabelCalcHeight = evaluationLabelStyle.CalcHeight(new GUIContent(evaluationTexts[evaluationIndex]), rect.width) + evaluationLabelStyle.padding.vertical;
			GUI.Label(new Rect(0, posY, rect.width, evaluationLabelCalcHeight), evaluationTexts[evaluationIndex], evaluationLabelStyle);
			posY += Mathf.FloorToInt(evaluationLabelCalcHeight);

			// Reset default evaluation label height
			evaluationLabelStyle.fixedHeight = evaluationLabelFixedHeight;

			// Separator
			GUI.Box(new Rect(0, posY, rect.width, buttonSeparatorStyle.fixedHeight), "", buttonSeparatorStyle);
			posY += Mathf.FloorToInt(buttonSeparatorStyle.fixedHeight);

			// Restart quiz button
			if (GUI.Button(new Rect(0, posY, rect.width, restartButtonStyle.fixedHeight), restartButtonText, restartButtonStyle))
			{
				k.textGame.PlayNext();
			}
		}
		// Options
		else
		{
			switch (mode)
			{
				// Compact mode: Only show one button, no others, no scroll area
				case TextGameWindowMode.Compact:
					if (selectedButton != null)
					{
						button = selectedButton;
						int myIndex = -1;
						for (i = 0; i < buttons.Length; i++)
						{
							if (buttons[i] == button)
							{
								myIndex = i;
								break;
							}
						}

						button.rect = new Rect(0, 0, rect.width, button.height);
						// Converts to screen space with y measured from the bottom, which is how
						// Input.mousePosition is measured, so Contains can be tested directly.
						buttonBounds = new Rect(windowRect.x + button.rect.x, Screen.height - ((windowRect.y + headerRect.y + headerRect.height + contentRect.y) + button.rect.y + button.rect.height), button.rect.width, button.rect.height);
						if (buttonBounds.Contains(Input.mousePosition))
						{
							if ((Event.current.type == EventType.MouseDown) && !button.dragged)
							{
								// The grab offset is stored so that OnGUI keeps the dragged copy
								// at the same point under the cursor.
								button.dragPosition = new Vector2(Input.mousePosition.x - buttonBounds.x, Input.mousePosition.y - buttonBounds.y - buttonBounds.height);
								button.dragged = true;

								draggedButtonIndex = myIndex;
							}

							if (Event.current.type == EventType.MouseUp)
							{
								button.dragPosition = Vector2.zero;
								button.dragged = false;
								draggedButtonIndex = -1;
							}
							pointedButtonIndex = myIndex;
						}
						style = GetButtonStyle(selectedButton.state);
						originalButtonHeight = Mathf.FloorToInt(style.fixedHeight);
						style.fixedHeight = 0;
						GUI.Label(button.rect, selectedButton.GetText(), style);

						if (buttonBounds.Contains(Input.mousePosition) && Event.current.type == EventType.MouseDrag)
						{
							if (draggedButtonIndex == myIndex)
							{
								SelectButton(button);
							}
						}

						style.fixedHeight = originalButtonHeight;
					}
					break;

				// Full mode: Show all buttons
				case TextGameWindowMode.Full:
					for (i = 0; i < buttons.Length; i++)
					{
						button = buttons[i];
						button.rect = new Rect(0, posY, rect.width, button.height);
						buttonBounds = new Rect(windowRect.x + button.rect.x, Screen.height - ((windowRect.y + headerRect.y + headerRect.height + contentRect.y) + button.rect.y + button.rect.height), button.rect.width, button.rect.height);
						if (buttonBounds.Contains(Input.mousePosition))
						{
							if ((Event.current.type == EventType.MouseDown) && !button.dragged)
							{
								button.dragPosition = new Vector2(Input.mousePosition.x - buttonBounds.x, Input.mousePosition.y - buttonBounds.y - buttonBounds.height);
								button.dragged = true;

								draggedButtonIndex = i;
							}

							if (Event.current.type == EventType.MouseUp)
							{
								button.dragPosition = Vector2.zero;
								button.dragged = false;
								draggedButtonIndex = -1;
							}
							pointedButtonIndex = i;
						}

						style = GetButtonStyle(button.state);
						originalButtonHeight = Mathf.FloorToInt(style.fixedHeight);
						style.fixedHeight = 0;
						GUI.Label(button.rect, button.GetText(), style);

						if (buttonBounds.Contains(Input.mousePosition))
						{
							if (Event.current.type == EventType.MouseDown)
							{
								// In Full mode a press counts as a click at once. Compact mode
								// only starts a drag here.
								DoButtonClick(button);
							}

							if (Event.current.type == EventType.MouseDrag)
							{
								if (draggedButtonIndex == i)
								{
									SelectButton(button);
								}
							}
						}

						posY += button.height;
						style.fixedHeight = originalButtonHeight;

						// Insert separator if available
						if (i < buttons.Length - 1)
						{
							GUI.Box(new Rect(0, posY, rect.width, buttonSeparatorStyle.fixedHeight), "", buttonSeparatorStyle);
							posY += Mathf.FloorToInt(buttonSeparatorStyle.fixedHeight);
						}
					}
					break;
			}
		}
	}

	protected override void Footer(Rect rect, bool isRTL, Event eventReference)
	{
		base.Footer(rect, isRTL, eventReference);
		GUIStyle scoreLabelStyle = GUI.skin.GetStyle("Quiz Game Score Label");

		GUILayout.BeginArea(rect);
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (isRTL)
		{
			GUILayout.FlexibleSpace();
			GUILayout.Label((k.data.IsRightToLeft() ? kConverter.TextToRTL(currentQuestion.ToString()) : currentQuestion.ToString()) + "/" + (k.data.IsRightToLeft() ? kConverter.TextToRTL(maxQuestion.ToString()) : maxQuestion.ToString()), scoreLabelStyle);
			GUILayout.Box("", "Quiz Game Score Icon All");
			GUILayout.FlexibleSpace();
			GUILayout.Label(k.data.IsRightToLeft() ? kConverter.TextToRTL(scoreCorrect.ToString()) : scoreCorrect.ToString(), scoreLabelStyle);
			GUILayout.Box("", "Quiz Game Score Icon Correct");
			GUILayout.FlexibleSpace();
			GUILayout.Label(k.data.IsRightToLeft() ? kConverter.TextToRTL(scoreWrong.ToString()) : scoreWrong.ToString(), scoreLabelStyle);
			GUILayout.Box("", "Quiz Game Score Icon Wrong");
			GUILayout.FlexibleSpace();
		}
		else
		{
			GUILayout.FlexibleSpace();
			GUILayout.Box("", "Quiz Game Score Icon All");
			GUILayout.Label(currentQuestion + "/" + maxQuestion, scoreLabelStyle);
			GUILayout.FlexibleSpace();
			GUILayout.Box("", "Quiz Game Score Icon Correct");
			GUILayout.Label("" + scoreCorrect, scoreLabelStyle);
			GUILayout.FlexibleSpace();
			GUILayout.Box("", "Quiz Game Score Icon Wrong");
			GUILayout.Label("" + scoreWrong, scoreLabelStyle);
			GUILayout.FlexibleSpace();
		}

		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	/// <summary>
	/// Gets the score percent.
	/// </summary>
	/// <returns>The score percent.</returns>
	/// <param name="_scoreCorrect">Score correct.</param>
	/// <param name="_scoreWrong">Score wrong.</param>
	protected virtual int GetScorePercent(int _scoreCorrect, int _scoreWrong)
	{
		int scorePercentTemp = 0;
		if ((_scoreCorrect + _scoreWrong) > 0)
		{
			scorePercentTemp = Mathf.CeilToInt((100.0f / (_scoreCorrect + _scoreWrong)) * _scoreCorrect);
		}
		else
		{
			scorePercentTemp = 0;
		}
		if (scorePercentTemp > 100)
		{
			scorePercentTemp = 100;
		}
		return scorePercentTemp;
	}

	/// <summary>
	/// Gets a random Texture2D from array.
	/// </summary>
	/// <returns>The random texture.</returns>
	/// <param name="fromArray">Array to select from.</param>
	protected virtual Texture2D GetRandomTexture(Texture2D[] fromArray)
	{
		Texture2D textureReturn = null;
		if (fromArray != null && fromArray.Length > 0)
		{
			textureReturn = fromArray[UnityEngine.Random.Range(0, fromArray.Length)];
		}
		return textureReturn;
	}

	/// <summary>
	/// Sets the texture.
	/// </summary>
	/// <param name="texture">Texture2D object to set to.</param>
	protected virtual void SetTexture(Texture2D texture)
	{
		textureEvaluate = texture;

		if (guiHierarchyWindowTextGame != null)
			guiHierarchyWindowTextGame.SetTexture(texture);
	}

	public override void OnEnable()
	{
		base.OnEnable();

		SetMode(mode);

		helpButtonState = true;
		kService.textGame.SetNongameItemsVisible(helpButtonState);
	}

	public override void OnDisable()
	{
		ResetWindow();

		mode = TextGameWindowMode.Full;
		lastMode = TextGameWindowMode.Full;

		base.OnDisable();
	}

	public virtual void OnSkinChanged()
	{
		helpEnabledTexture = k.skinManager.LoadTextureFromSkin("GUI Text Game Help Button Enabled");
		helpDisabledTexture = k.skinManager.LoadTextureFromSkin("GUI Text Game Help Button Disabled");
	}

	/// <summary>
	/// Check if two rectangles intersect
	/// </summary>
	/// <param name="rect1">First Rectangle</param>
	/// <param name="rect2">Second Rectangle</param>
	public virtual bool Intersecting(Rect rect1, Rect rect2)
	{
		// Values should be truncated, to avoid floating point comparison errors
		int minX1 = Mathf.FloorToInt(rect1.x);
		int maxX1 = Mathf.FloorToInt(rect1.x + rect1.width);
		int minY1 = Mathf.FloorToInt(rect1.y);
		int maxY1 = Mathf.FloorToInt(rect1.y + rect1.height);

		int minX2 = Mathf.FloorToInt(rect2.x);
		int maxX2 = Mathf.FloorToInt(rect2.x + rect2.width);
		int minY2 = Mathf.FloorToInt(rect2.y);
		int maxY2 = Mathf.FloorToInt(rect2.y + rect2.height);

		// Edges that touch count as intersecting, because the comparisons are inclusive.
		return (minX2 <= maxX1) && (maxX2 >= minX1) && (minY2 <= maxY1) && (maxY2 >= minY1);
	}

	/// <summary>
	/// Check if button intersects any text item in the scene
	/// </summary>
	/// <param name="buttonRect">Rect of the Button</param>
	public virtual void CheckTextIntersection(Rect buttonRect)
	{
		int i = 0;

		Vector3 itemPosition = new Vector3();
		Vector2 itemTextPosition = new Vector2();
		Rect itemRect = new Rect();

		if (!k.service.UsingOnGUI())
		{
			// Correct position on inverted UI
			buttonRect.y = Screen.height - (buttonRect.y + buttonRect.height);
		}

		// Get a list of all available text game items
		availableItems = k.textGame.GetAvailableItems();
		textDistances = new float[availableItems.Length];
		textPositions = new Vector2[availableItems.Length];

		for (i = 0; i < availableItems.Length; i++)
		{
			// Get position of the current item
			if (availableItems[i].IsText2D())
			{
				itemPosition = availableItems[i].AsText2D().transform.position;
			}

			if (availableItems[i].IsText3D())
			{
				itemPosition = availableItems[i].AsText3D().transform.position;
			}

			// Skip items with no position (should not happen)
			if (itemPosition != Vector3.zero)
			{
				// Calculate screen position
				if (!k.service.UsingOnGUI() && availableItems[i].IsText2D())
				{
					// With Text2D, because they are already UI components, item rect and screen position are easily calculated
					Rect tempRect = availableItems[i].AsText2D().GetScreenRect();
					itemTextPosition.x = tempRect.x + (tempRect.width * 0.5f);
					itemTextPosition.y = tempRect.y + (tempRect.height * 0.5f);

					tempRect.y = Screen.height - (tempRect.y + tempRect.height);
					itemRect = tempRect;
				}
				else
				{
					// With Text3D, we have to use the world position of the item and the camera to calculate the screen position
					itemTextPosition = k.cameraManager.GetCurrentCamera().GetComponent<Camera>().WorldToScreenPoint(itemPosition);
					// A 3D item becomes a 1x1 rect at its projected screen point.
					itemRect = new Rect(itemTextPosition.x, Screen.height - itemTextPosition.y, 1, 1);

					// But, since the TextGame class allows choosing either a clicked Text label or a fixed one
					// for text game items, we may need to check both positions for intersection
					if (availableItems[i].IsText2D() && availableItems[i].AsText2D().isFixed)
					{
						itemRect = availableItems[i].AsText2D().GetScreenRect();
					}
				}

				// Check if the dragged button intersects one or more of the game items
				if (Intersecting(buttonRect, itemRect))
				{
					// A distance of zero is later treated as no hit, so a button centred exactly
					// on an item is ignored.
					textDistances[i] = Vector2.Distance(buttonRect.center, itemRect.center);
					textPositions[i] = itemTextPosition;
				}
			}
		}

		// Get closest item (if we have multiple intersecting items, the closest one is chosen)
		closestDistance = Mathf.Infinity;
		closestIndex = -1;

		for (i = 0; i < availableItems.Length; i++)
		{
			// Of all intersecting items, the nearest by distance between centres wins. Ties keep
			// the earlier index.
			if (textDistances[i] > 0 && textDistances[i] < closestDistance)
			{
				closestDistance = textDistances[i];
				closestIndex = i;
			}
		}

		// Simulate click on the closest item, and provide the correct screen position as backup
		if (closestIndex > -1)
		{
			if (k.service.UsingOnGUI())
			{
				// OnGUI doesn't work with text2d, so we simulate a click on text manager instead
				k.textManager.DoClick(textPositions[closestIndex]);
			}
			else
			{
				k.textGame.DoClick(availableItems[closestIndex]);
			}
		}
	}

	public override void OnGUI()
	{
		int i = 0;

		base.OnGUI();

		TextGameButton button = null;
		if (draggedButtonIndex > -1 && draggedButtonIndex < buttons.Length)
			button = buttons[draggedButtonIndex];

		Rect draggedButtonRect = new Rect();
		if (button != null)
		{
			// Draw the dragged button if any
			GUIStyle style = GetButtonStyle(button.state);
			// Screen y is inverted here because GUI coordinates start at the top while mouse
			// coordinates start at the bottom.
			draggedButtonRect = new Rect(Input.mousePosition.x - button.dragPosition.x, Screen.height - Input.mousePosition.y + button.dragPosition.y, button.rect.width, button.rect.height);
			GUI.Label(draggedButtonRect, button.GetText(), style);
		}

		if (Event.current.type == EventType.MouseUp)
		{
			// Runs on every mouse-up. With no drag in progress the rect is empty at the origin,
			// which can still intersect items in that corner.
			CheckTextIntersection(draggedButtonRect);
			draggedButtonIndex = -1;

			// We need to reset all these states here in this odd way
			// because the dragged states will not reset normally
			// when the provided window is a TextGameWindow.
			for (i = 0; i < buttons.Length; i++)
			{
				buttons[i].dragged = false;
				buttons[i].dragPosition = Vector2.zero;
			}
		}
	}

	public virtual void SetGUIHierarchyWindowTextGame(GUIHierarchyWindowTextGame _guiHierarchyWindowTextGame)
	{
		guiHierarchyWindowTextGame = _guiHierarchyWindowTextGame;
	}

	public override Type GetGUIHierarchyWindowType()
	{
		return typeof(GUIHierarchyWindowTextGame);
	}
}
