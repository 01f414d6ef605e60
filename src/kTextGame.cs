/*
 * Runs a matching game over the text labels in the current scene. Eligible texts become items and
 * have their text hidden, and a random subset is listed as buttons in the game window. The player
 * matches each button back to a hidden text. Click handlers from the text manager set the selected
 * item, and the check methods compare the selected button's raw text with the item's label,
 * revealing matches and counting right and wrong answers. DoCorrect ends the round with an
 * evaluation once no buttons remain, and Stop restores visibility and clears all state.
 */
using System;
using UnityEngine;
using LitJson;
using System.Linq;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/System/TextGame")]
public class kTextGame: kAsset{
	/// <summary>
	/// Every eligible text collected at Play; the pool that questions are drawn from and that
	/// hiding and showing act on.
	/// </summary>
	private TextGameItem[] availableItems = new TextGameItem[0];
	/// <summary>
	/// The current round's questions, drawn from availableItems with distinct labels.
	/// </summary>
	private TextGameItem[] gameItems = new TextGameItem[0];

	public int maxQuestion = 5;

	[HideInInspector]
	public bool isPlaying = false;

	private TextGameItem selectedItem;

	private int scoreCorrect;
	private int scoreWrong;
	/// <summary>
	/// Question count shown and used for the evaluation; equals maxQuestion unless fewer distinct
	/// items were drawn.
	/// </summary>
	private int realMaxQuestion;
	private int currentQuestion;

	/// <summary>
	/// Reused for every forwarded click, so text2D and text3D keep whatever was last assigned.
	/// </summary>
	private TextClickStruct textClickStruct = new TextClickStruct();
	/// <summary>
	/// When set, PlayNext without ignoreHandler only sends HandlePlayNext to this object and starts
	/// nothing itself.
	/// </summary>
	private GameObject playNextHandler;

	/// <summary>
	/// Starts the TextGame.
	/// </summary>
	public virtual void Play() {
		k.control.SetTexts(true);
		
		// Emptying the pools first makes CollectAvailableItems start from scratch.
		ResetData();
		ResetScores();
		
		// Selection is cleared here and in the text manager so no highlight survives into the new
		// round.
		SetSelectedItem(null);
		kService.textManager.ClearSelected();

		availableItems = CollectAvailableItems();

		// With no eligible texts the round does not start and isPlaying stays false.
		if (availableItems.Length == 0) {
			RenderSharp.Debug.LogWarning(kLogMessages.WRN_TEXTGAME_NO_GAME_ITEMS);
			return;
		}

		// Texts are hidden before the draw so the player has to find them from the buttons.
		HideAvailableItemsText();
		
		//Get [maxQuestion] random items
		gameItems = GetRandomItems(maxQuestion);
		
		// With maxQuestion 5 and only 3 distinct labels, 3 items are drawn and realMaxQuestion
		// becomes 3.
		if (gameItems.Length < maxQuestion) {
			realMaxQuestion = gameItems.Length;
		}
		
		ShowScores();
		ShowWindow();
		
		//Start the game
		isPlaying = true;
	}

	/// <summary>
	/// Determines whether the TextGame can be played.
	/// </summary>
	public virtual bool CanPlay() {
		return (CollectAvailableItems().Length > 0);
	}
	
	public virtual void PlayNext() {
		PlayNext(false);
	}

	public virtual void SetPlayNextHandler(GameObject _playNextHandler) {
		this.playNextHandler = _playNextHandler;
	}

	/// <summary>
	/// Unlike Play, this reuses the existing pool without collecting again. It first makes every
	/// pool item visible, undoing HideNongameItems, then hides their text.
	/// </summary>
	public virtual void PlayNext(bool ignoreHandler) {
		if (null != playNextHandler && !ignoreHandler) {
			playNextHandler.SendMessage("HandlePlayNext", new object[]{ });
			return;
		}

		k.control.SetTexts(true);
		
		ResetScores();
		
		SetSelectedItem(null);
		kService.textManager.ClearSelected();

		HideAvailableItemsText();
		ShowAvailableItems();

		gameItems = GetRandomItems(maxQuestion);
		
		if (gameItems.Length < maxQuestion) {
			realMaxQuestion = gameItems.Length;
		}
		
		ShowScores();
		ShowWindow();
		
		//Start the game
		isPlaying = true;
	}
	
	/// <summary>
	/// Stops the TextGame.
	/// </summary>
	public virtual void Stop(bool hideImmediate) {
		// The visibility loops run before ResetData so they still see the pool.
		SetSelectedItem(null);
		kService.textManager.ClearSelected();

		HideWindow(hideImmediate);
		ShowAvailableItems();
		ShowAvailableItemsText();

		ResetData();
		ResetScores();

		isPlaying = false;
	}
	
	public virtual void Stop() {
		Stop(false);
	}

	/// <summary>
	/// Sets the visible state of non-game items.
	/// </summary>
	public virtual void SetNongameItemsVisible(bool _state) {
		// Has no effect outside a round.
		if(this.isPlaying) {
			if(_state) {
				ShowNongameItems();
			}
			else {
				HideNongameItems();
			}
		}
	}

	/// <summary>
	/// Sets the selected game item.
	/// </summary>
	public virtual void SetSelectedItem(TextGameItem item) {
		selectedItem = item;
	}
	
	/// <summary>
	/// Gets the selected game item.
	/// </summary>
	public virtual TextGameItem GetSelectedItem() {
		return selectedItem;
	}

	/// <summary>
	/// Determines whether a game item is selected or not.
	/// </summary>
	public virtual bool HasSelectedItem() {
		return null != selectedItem;
	}

	/// <summary>
	/// Fires a "Correct" event.
	/// </summary>
	public virtual void DoCorrect() {
		// currentQuestion counts only correct answers, so wrong tries never advance it.
		scoreCorrect ++;
		currentQuestion ++;
		ShowScores();

		kTextGameWindow window = kService.textGameWindow;
		
		//No buttons left -> player finished
		if (window.GetButtonsCount() == 0) {
			//Show the evaluation
			window.SetEvaluationIndex(GetScoreEvaluation());
			window.SetEvaluation(true);
			
			//Restore Text2D state
			ShowAvailableItemsText();
			
			isPlaying = false;
		}
		//Get next item
		else {
			window.DoNext();
		}
	}

	/// <summary>
	/// Fires a "Wrong" event.
	/// </summary>
	public virtual void DoWrong() {
		scoreWrong ++;
		ShowScores();
	}

	/// <summary>
	/// realMaxQuestion returns to maxQuestion here; Play and PlayNext lower it afterwards if fewer
	/// items were drawn.
	/// </summary>
	private void ResetScores() {
		scoreCorrect = 0;
		scoreWrong = 0;
		currentQuestion = 0;
		realMaxQuestion = maxQuestion;
	}
	
	private void ResetData() {
		availableItems = new TextGameItem[0];
		gameItems = new TextGameItem[0];
	}

	/// <summary>
	/// A text qualifies when its object is active or its layer is rendered by the current camera.
	/// It must also be visible, not excluded from the game, and its text must be non-empty and not
	/// the "..." placeholder. In right-to-left mode the raw text is tested, but the label stores
	/// both texts with newlines removed. Each call creates new items, so flags on earlier items are
	/// not carried over.
	/// </summary>
	private TextGameItem[] CollectAvailableItems() {
		TextGameItem[] col = new TextGameItem[0];
		TextGameItem t = null;
		string tmp = "";

		kCameraControl camera = k.cameraManager.GetCurrentCamera();

		foreach (kText2D t2d in k.textManager.text2Ds) {
			if(k.data.IsRightToLeft()) {
				tmp = t2d.GetRawText();
			}
			else {
				tmp = t2d.GetText();
			}
			
			// camera is checked for null through Unity's implicit bool conversion before its
			// culling mask is read.
			if(t2d.gameObject.activeInHierarchy || (camera && kUtils.IsLayerInLayerMask(t2d.gameObject.layer, camera.GetComponent<Camera>().cullingMask))) {
				if (t2d.visible && t2d.excludedFrom != TextModeExclusion.GameOnly && t2d.excludedFrom != TextModeExclusion.AllModes && !kUtils.StringEmpty(tmp) && tmp != "...") {
					t = new TextGameItem();
					t.label = new GUITextData();
					t.label.SetText(kUtils.RemoveNewlines(t2d.GetText()));
					t.label.SetRawText(kUtils.RemoveNewlines(t2d.GetRawText()));
					t.textComponent = t2d;
					
					// Concat plus ToArray copies the whole array for each added item.
					col = col.Concat(new TextGameItem[]{ t }).ToArray();
				}
			}
		}
		
		foreach (kText3D t3d in k.textManager.text3Ds) {
			if(k.data.IsRightToLeft()) {
				tmp = t3d.GetRawText();
			}
			else {
				tmp = t3d.GetText();
			}
			
			if(t3d.gameObject.activeInHierarchy || (camera && kUtils.IsLayerInLayerMask(t3d.gameObject.layer, camera.GetComponent<Camera>().cullingMask))) {
				if (t3d.visible && t3d.excludedFrom != TextModeExclusion.GameOnly && t3d.excludedFrom != TextModeExclusion.AllModes && !kUtils.StringEmpty(tmp) && tmp != "...") {
					t = new TextGameItem();
					t.label = new GUITextData();
					t.label.SetText(kUtils.RemoveNewlines(t3d.GetText()));
					t.label.SetRawText(kUtils.RemoveNewlines(t3d.GetRawText()));
					t.textComponent = t3d;
					
					col = col.Concat(new TextGameItem[]{ t }).ToArray();
				}
			}
		}

		return col;
	}

	/// <summary>
	/// Gets all items which are available for the TextGame.
	/// </summary>
	public virtual TextGameItem[] GetAvailableItems() {
		return availableItems;
	}

	/// <summary>
	/// Draws up to count items with distinct label texts. The count is capped at the pool size, so
	/// 5 requested from 3 available gives at most 3.
	/// </summary>
	private TextGameItem[] GetRandomItems(int count) {
		int TRY_MAX_ITEMS = 300;
		TextGameItem[] col = new TextGameItem[0];
		
		// All used and done flags are cleared first, so each call starts a fresh draw.
		ResetAvailableItems();
		
		if (count > availableItems.Length) {
			count = availableItems.Length;
		}
		
		//Get "count" amount of items
		for (int i=0; i<count; i++) {
			//We got them all
			if (AreAllAvailableItemsUsed()) {
				ResetAvailableItems();
			}
			
			int random_index = UnityEngine.Random.Range(0, availableItems.Length);
			TextGameItem item = availableItems[random_index];
			int num_loops = 0;
			
			// Retries random indices up to 300 times to skip items already used, with a text
			// already chosen, or with an empty or "..." text; if retries run out this draw is
			// skipped and fewer items are returned.
			while ((item.used || IsStringInItems(item.label.GetText(), col) || kUtils.StringEmpty(item.label.GetText()) || item.label.GetText() == "...") && num_loops < TRY_MAX_ITEMS) {
				random_index = UnityEngine.Random.Range(0, availableItems.Length);
				item = availableItems[random_index];
				num_loops ++;
			}
			
			if (num_loops < TRY_MAX_ITEMS) {
				item.used = true;
				item.done = false;
				col = col.Concat(new TextGameItem[]{ item }).ToArray();
			}
		}

		// Pool items sharing a chosen label are marked used as well, so duplicates of a question's
		// text count as drawn.
		foreach (TextGameItem item in availableItems) {
			if (IsStringInItems(item.label.GetText(), col) && !item.used) {
				item.used = true;
				item.done = false;
			}
		}
		
		return col;
	}
	
	/// <summary>
	/// Returns false for a null array; labels are compared with the same StringsEqual call the
	/// answer checks use.
	/// </summary>
	private bool IsStringInItems(string s, TextGameItem[] items) {
		bool result = false;
		
		if (items != null) {
			foreach (TextGameItem item in items) {
				if (kUtils.StringsEqual(s, item.label.GetText(), true)) {
					result = true;
					break;
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Returns true for an empty pool.
	/// </summary>
	private bool AreAllAvailableItemsUsed() {
		bool result = true;
		
		foreach (TextGameItem item in availableItems) {
			if (!item.used) {
				result = false;
				break;
			}
		}
		
		return result;
	}
	
	private void ResetAvailableItems() {
		foreach (TextGameItem item in availableItems) {
			item.used = false;
			item.done = false;
		}
	}

	/// <summary>
	/// Restores only texts whose visible flag is set; 3D texts also refresh their collider to match
	/// the change.
	/// </summary>
	private void ShowAvailableItemsText() {
		foreach (TextGameItem item in availableItems) {
			if (item.IsText2D() && item.AsText2D().visible) {
				item.AsText2D().SetHiddenState(TextHiddenState.Visible);
			}
			else if (item.IsText3D() && item.AsText3D().visible) {
				item.AsText3D().SetHiddenState(TextHiddenState.Visible);
				item.AsText3D().UpdateCollider();
			}
		}
	}
	
	/// <summary>
	/// Hides the text of every pool item regardless of its visible flag; 3D colliders are refreshed
	/// to match.
	/// </summary>
	private void HideAvailableItemsText() {
		foreach (TextGameItem item in availableItems) {
			if (item.IsText2D()) {
				item.AsText2D().SetHiddenState(TextHiddenState.Hidden);
			}
			else if (item.IsText3D()) {
				item.AsText3D().SetHiddenState(TextHiddenState.Hidden);
				item.AsText3D().UpdateCollider();
			}
		}
	}

	/// <summary>
	/// A non-game item is not in gameItems and shares no label with any game item, so duplicates of
	/// a question's text stay visible. If the selected item is hidden, the selection is cleared in
	/// both places.
	/// </summary>
	private void HideNongameItems() {
		foreach (TextGameItem item in availableItems) {
			if (Array.IndexOf(gameItems, item) < 0 && !IsStringInItems(item.label.GetText(), gameItems)) {
				if (item.IsText2D()) {
					item.AsText2D().SetVisible(false, true);
				}
				else if (item.IsText3D()) {
					item.AsText3D().SetVisible(false, true);
				}
				if (selectedItem == item) {
					SetSelectedItem(null);
					kService.textManager.ClearSelected();
				}
			}
		}
	}
	
	// Check TextGameItem in Array
	public virtual bool IsTextGameItemInArray (TextGameItem textGameItem, TextGameItem[] array)
	{
		// Compares by reference; a null array throws when its Length is read.
		for (int i = 0; i < array.Length; i++)
		{
			if (textGameItem == array[i])
			{
				return true;
			}
		}
		return false;
	}
	
	private void ShowNongameItems() {
		foreach (TextGameItem item in availableItems) {
			if (Array.IndexOf(gameItems, item)<0 && !IsStringInItems(item.label.GetText(), gameItems)) {
				if (item.IsText2D()) {
					item.AsText2D().SetVisible(true, true);
				}
				else if (item.IsText3D()) {
					item.AsText3D().SetVisible(true, true);
				}
			}
		}
	}
	
	private void ShowAvailableItems() {
		foreach (TextGameItem item in availableItems) {
			if (item.IsText2D()) {
				item.AsText2D().SetVisible(true, true);
			}
			else if (item.IsText3D()) {
				item.AsText3D().SetVisible(true, true);
			}
		}
	}
	
	/// <summary>
	/// Finds the pool item wrapping the given component by reference; returns null for texts
	/// outside the pool.
	/// </summary>
	private TextGameItem GetItem(kText2D text2D) {
		TextGameItem result = null;
		
		foreach (TextGameItem item in availableItems) {
			if (item.IsText2D() && text2D == item.AsText2D()) {
				result = item;
				break;
			}
		}
		
		return result;
	}

	private TextGameItem GetItem(kText3D text3D) {
		TextGameItem result = null;
		
		foreach (TextGameItem item in availableItems) {
			if (item.IsText3D() && text3D == item.AsText3D()) {
				result = item;
				break;
			}
		}
		
		return result;
	}

	/// <summary>
	/// Rebuilds the buttons from gameItems in order, hides any earlier evaluation and reapplies the
	/// window's current mode.
	/// </summary>
	private void ShowWindow() {
		kTextGameWindow window = kService.textGameWindow;
		window.ResetWindow();
		
		for(int i=0; i<gameItems.Length; i++) {
			window.AddButton(gameItems[i]);
		}
		
		window.SetEvaluation(false);
		window.SetMode(window.mode);
		
		// An already enabled window gets OnEnable called directly, since Show is only used to
		// bring up a disabled one.
		if (!window.enabled) {
			window.Show();
		}
		else {
			window.OnEnable();
		}
	}

	private void HideWindow(bool immediate) {
		if(immediate) {
			kService.textGameWindow.HideImmediate();
		}
		else {
			kService.textGameWindow.Hide();
		}
	}
	
	private void ShowScores() {
		kService.textGameWindow.SetScores(scoreCorrect, scoreWrong, currentQuestion, realMaxQuestion);
	}
	
	//Get the evaluation for the current score
	//[0-4]: valid input
	private int GetScoreEvaluation() {
		int result = 0;
		
		int ergebnis = Mathf.RoundToInt((((this.realMaxQuestion*1.0f) / (this.scoreCorrect+this.scoreWrong))*100));
		if(ergebnis > 83) {
			//Evaluation is excellent
			result = 4;
		}
		else if(ergebnis > 71) {
			//Evaluation is above average
			result = 3;
		}
		else if(ergebnis > 62) {
			//Evaluation is average
			result = 2;
		}
		else if(ergebnis > 55) {
			//Evaluation is below average
			result = 1;
		}
		else {
			//Evaluation is failed
			result = 0;
		}
		
		return result;
	}
	
	/// <summary>
	/// Checks the window's selected button against the selected item, ignoring items already done.
	/// A match reveals the item, counts a correct answer and returns true. A mismatch marks both
	/// item and button Wrong and counts a wrong answer.
	/// </summary>
	public virtual bool DoCheckButtonWithItem() {
		bool result = false;
		
		if (isPlaying) {
			TextGameButton button = kService.textGameWindow.GetSelectedButton();
			
			if (null != button && null != selectedItem) {
				if (!selectedItem.done) {
					if (kUtils.StringsEqual(button.rawText, selectedItem.label.GetText(), true)) {
						selectedItem.done = true;
						
						if (selectedItem.IsText2D()) {
							selectedItem.AsText2D().SetHiddenState(TextHiddenState.Visible);
							selectedItem.AsText2D().SetSelectedState(TextSelectedState.Normal);
						}
						else if (selectedItem.IsText3D()) {
							selectedItem.AsText3D().SetHiddenState(TextHiddenState.Visible);
							selectedItem.AsText3D().SetSelectedState(TextSelectedState.Normal);
							selectedItem.AsText3D().UpdateCollider();
						}
						
						// Same-label items are revealed and marked done together, so duplicated
						// texts count as one answered question.
						foreach (TextGameItem item in availableItems) {
							if (kUtils.StringsEqual(item.label.GetText(), selectedItem.label.GetText(), true)) {
								if (item.IsText2D()) {
									item.AsText2D().SetHiddenState(TextHiddenState.Visible);
								}
								else if (item.IsText3D()) {
									item.AsText3D().SetHiddenState(TextHiddenState.Visible);
									item.AsText3D().UpdateCollider();
								}
								item.done = true;
							}
						}
						
						kService.textGameWindow.UnselectButton(button);
						kService.textGameWindow.RemoveButton(button);

						// Selection is cleared before DoCorrect, which may end the round.
						SetSelectedItem(null);

						DoCorrect();
						
						result = true;
					}
					else {
						if (selectedItem.IsText2D()) {
							selectedItem.AsText2D().SetSelectedState(TextSelectedState.Wrong);
						}
						else if (selectedItem.IsText3D()) {
							selectedItem.AsText3D().SetSelectedState(TextSelectedState.Wrong);
						}
						button.SetState(TextGameButtonState.Wrong);
						
						DoWrong();
					}
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Forwards a click on the item's component to the text manager as a click on its text region.
	/// </summary>
	public virtual void DoClick(TextGameItem textGameItem) {
		kText2D clkText2D = null;
		kText3D clkText3D = null;
		
		if (textGameItem.IsText2D()) {
			clkText2D = textGameItem.textComponent as kText2D;
			
			textClickStruct.text2D = clkText2D;
			textClickStruct.region = TextRegion.Text;
			
			k.textManager.DoText2DClick(this.textClickStruct);
		}
		
		if (textGameItem.IsText3D()) {
			clkText3D = textGameItem.textComponent as kText3D;
			
			textClickStruct.text3D = clkText3D;
			textClickStruct.region = TextRegion.Text;
			
			k.textManager.DoText3DClick(this.textClickStruct);
		}
	}
	
	/// <summary>
	/// Same check as DoCheckButtonWithItem, but it reads the window through k.textGameWindow and
	/// requires a selected button first. On a mismatch it leaves the button's state unchanged.
	/// </summary>
	public virtual bool DoCheckItemWithButton() {
		bool result = false;

		if (isPlaying) {
			if (null != selectedItem && k.textGameWindow.HasSelectedButton()) {
				TextGameButton button = k.textGameWindow.GetSelectedButton();

				if (null != button && null != selectedItem) {
					if (!selectedItem.done) {
						if (kUtils.StringsEqual(button.rawText, selectedItem.label.GetText(), true)) {
							selectedItem.done = true;
							
							if (selectedItem.IsText2D()) {
								selectedItem.AsText2D().SetHiddenState(TextHiddenState.Visible);
								selectedItem.AsText2D().SetSelectedState(TextSelectedState.Normal);
							}
							else if (selectedItem.IsText3D()) {
								selectedItem.AsText3D().SetHiddenState(TextHiddenState.Visible);
								selectedItem.AsText3D().SetSelectedState(TextSelectedState.Normal);
								selectedItem.AsText3D().UpdateCollider();
							}
							
							foreach (TextGameItem item in availableItems) {
								if (kUtils.StringsEqual(item.label.GetText(), selectedItem.label.GetText(), true)) {
									if (item.IsText2D()) {
										item.AsText2D().SetHiddenState(TextHiddenState.Visible);
									}
									else if (item.IsText3D()) {
										item.AsText3D().SetHiddenState(TextHiddenState.Visible);
										item.AsText3D().UpdateCollider();
									}
									item.done = true;
								}
							}
							
							k.textGameWindow.UnselectButton(button);
							k.textGameWindow.RemoveButton(button);
							
							SetSelectedItem(null);

							DoCorrect();
							
							result = true;
						}
						else {
							if (selectedItem.IsText2D()) {
								selectedItem.AsText2D().SetSelectedState(TextSelectedState.Wrong);
							}
							else if (selectedItem.IsText3D()) {
								selectedItem.AsText3D().SetSelectedState(TextSelectedState.Wrong);
							}

							DoWrong();
						}
					}
				}
			}
		}
		
		return result;
	}

	/// <summary>
	/// _params holds the clicked kText2D at index 0 and its TextRegion at index 1. Only clicks on
	/// the text region of a pool item count. A selected state other than None selects the item and
	/// checks it against any selected button, while None clears both the item and the button
	/// selection.
	/// </summary>
	public virtual void OnText2DClick(object[] _params) {
		if (isPlaying) {
			kText2D clkText2D = _params[0] as kText2D;
			TextRegion clkRegion = (TextRegion)_params[1];
			
			TextGameItem clkItem = GetItem(clkText2D);
			
			if (null != clkItem && clkRegion == TextRegion.Text) {
				if (clkText2D.GetSelectedState() != TextSelectedState.None) {
					SetSelectedItem(clkItem);

					if (kService.textGameWindow.HasSelectedButton()) {
						DoCheckItemWithButton();
					}
				}
				else {
					kService.textGameWindow.UnselectButton();
					
					SetSelectedItem(null);
				}
			}
		}
	}

	/// <summary>
	/// Same as OnText2DClick, for 3D texts.
	/// </summary>
	public virtual void OnText3DClick(object[] _params) {
		if (isPlaying) {
			kText3D clkText3D = _params[0] as kText3D;
			TextRegion clkRegion = (TextRegion)_params[1];
			
			TextGameItem clkItem = GetItem(clkText3D);
			
			if (null != clkItem && clkRegion == TextRegion.Text) {
				if (clkText3D.GetSelectedState() != TextSelectedState.None) {
					SetSelectedItem(clkItem);
					
					if (kService.textGameWindow.HasSelectedButton()) {
						DoCheckItemWithButton();
					}
				}
				else {
					kService.textGameWindow.UnselectButton();
					
					SetSelectedItem(null);
				}
			}
		}
	}
}
