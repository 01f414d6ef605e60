/*
 * Keeps the shared list of control-bar buttons, builds it from the dbinit "controlButtons" JSON,
 * and lets other code look buttons up by id to change their text, visibility and state. Initialize
 * calls CreateButtonsArray, which collects the JSON keys and raises controlButtonsInitInProgress.
 * Each Update then builds one ControlButtonStruct; once all keys are used, the list is sorted by
 * order, texts are applied and EndInitialization runs. Non-toggle buttons form a single-choice
 * group through SetCurrentButton, while toggle buttons keep their own state. Text and visibility
 * changes reset rects and ask k.controlBar to redraw, and keys in kConstants.CAMERA_KEYS click
 * buttons by position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

[Serializable]
[AddComponentMenu ("Teltatix Assets NG/Service/GUI/ControlButtons")]
public class kControlButtons : kGUIBase
{
	/// <summary>
	/// Orders two ControlButtonStruct values by their order field for kUtils.SelectionSort; equal
	/// orders compare as 0.
	/// </summary>
	static Func<object, object, int> CompareButtonOrders =
		(item1, item2) =>
		{
			var comp1 = item1 as ControlButtonStruct;
			var comp2 = item2 as ControlButtonStruct;

			return comp1.order < comp2.order ? -1 : comp1.order == comp2.order ? 0 : 1;
		};

	/// <summary>
	/// Static, so every kControlButtons instance shares one list. It holds only top-level buttons;
	/// popups live in each entry's popupButtons.
	/// </summary>
	public static ControlButtonStruct[] buttons = new ControlButtonStruct[0];

	/// <summary>
	/// Id clicked by UpdateFallbackButton when the current non-toggle button has become hidden.
	/// </summary>
	public string fallbackControlButton = "";
	public bool activateFallbackControlButton = true;
	public bool activateFallbackToggleButton = true;

	/// <summary>
	/// False until the first UpdateTexts call finishes; after that, "visible": false in the base
	/// dbinit entry no longer hides a button.
	/// </summary>
	bool buttonsVisibleSet = false;

	/// <summary>
	/// Button most recently made current by SetCurrentButton, top-level or popup; null after
	/// ResetStates.
	/// </summary>
	ControlButtonStruct currentButton;

	GameObject templateManagerObject;

	//Initialization
	public override void Initialize ()
	{
		base.Initialize ();
		// Only starts the build; the list is filled over later frames by UpdateButtonsArrayInit.
		if (!initialized)
		{
			CreateButtonsArray ();
		}
	}

	public virtual void Awake ()
	{
		// Found by name; when it is absent, the keyboard shortcuts in Update stay off.
		templateManagerObject = GameObject.Find ("templateManager");
	}

	//Runtime methods

	public virtual void Update ()
	{
		// Advances the incremental build by one button per frame while it is in progress.
		UpdateButtonsArrayInit ();

		if (!k.testMode.enabled && templateManagerObject != null)
		{
			// Key i clicks buttons[i] in sorted order, so with three buttons only the first three
			// keys act, and a hidden button ignores its key.
			for (int i = 0; i < kConstants.CAMERA_KEYS.Length; i++)
			{
				if (Input.GetKeyDown (kConstants.CAMERA_KEYS[i]) && i < buttons.Length && buttons[i].IsVisible ())
				{
					templateManagerObject.SendMessage ("ButtonClick", buttons[i].id);
				}
			}
		}
	}

	/// <summary>
	/// Searches top-level buttons in list order and, for each one that does not match, its popups;
	/// the first hit wins, so a popup of an earlier button beats a later top-level button with the
	/// same id. Returns null when nothing matches.
	/// </summary>
	public virtual ControlButtonStruct GetButton (string id)
	{
		ControlButtonStruct retVal = null;

		bool found = false;

		for (int i = 0; i < buttons.Length; i++)
		{
			if (kUtils.StringsEqual (id, buttons[i].id, true))
			{
				retVal = buttons[i];
				found = true;
			}

			if (!found)
			{
				if (buttons[i].hasPopupButtons)
				{
					for (int j = 0; j < buttons[i].popupButtons.Length; j++)
					{
						if (kUtils.StringsEqual (id, buttons[i].popupButtons[j].id, true))
						{
							retVal = buttons[i].popupButtons[j];
							found = true;
							break;
						}
					}
				}
			}

			if (found)
			{
				break;
			}
		}

		return retVal;
	}

	/// <summary>
	/// Same search as GetButton, but over the raw "controlButtons" object of the given JSON,
	/// returning the matching entry or popupButtons entry. Returns null when the key is missing,
	/// nothing matches or reading the JSON throws.
	/// </summary>
	public virtual JsonData GetButtonData (JsonData jsonData, string id)
	{
		JsonData retVal = null;

		bool found = false;

		if (kJson.JsonContainsKey (jsonData, "controlButtons"))
		{
			try
			{
				foreach (KeyValuePair<string, JsonData> item in jsonData ["controlButtons"])
				{
					JsonData data = item.Value;
					string key = item.Key;

					if (kUtils.StringsEqual (id, key, true))
					{
						retVal = data;
						found = true;
					}

					if (!found)
					{
						if (kJson.JsonContainsKey (data, "popupButtons"))
						{
							foreach (KeyValuePair<string, JsonData> item2 in data ["popupButtons"])
							{
								JsonData data2 = item2.Value;
								string key2 = item2.Key;

								if (kUtils.StringsEqual (id, key2, true))
								{
									retVal = data2;
									found = true;
									break;
								}
							}
						}
					}

					if (found)
					{
						break;
					}
				}
			}
			catch (Exception){}
		}

		return retVal;
	}

	public virtual string GetButtonInfo (JsonData jsonData, string id)
	{
		string retVal = "";

		ControlButtonStruct button = GetButton (id);
		// Buttons without an infoId return an empty string; the infos lookup keys on the button's
		// infoId.
		if (button != null && !kUtils.StringEmpty (button.infoId) && kJson.JsonContainsKey (jsonData, "infos"))
		{
			// An exception while reading infos leaves the result as the empty string.
			try
			{
				foreach (KeyValuePair<string, JsonData> item in jsonData ["infos"])
				{
					JsonData data = item.Value;
					string key = item.Key;

					if (kUtils.StringsEqual (button.infoId, key, true))
					{
						retVal = kJson.JsonToString (data ["text"]);
						break;
					}
				}
			}
			catch (Exception){}
		}

		return retVal;
	}

	public virtual void SetText (string id, string text)
	{
		// Unknown ids are ignored; a change resets all rects and redraws the control bar.
		ControlButtonStruct button = GetButton (id);
		if (button != null)
		{
			button.SetText (text);
			UpdateRects ();
		}
	}

	public virtual string GetText (string id)
	{
		string retVal = "";

		ControlButtonStruct button = GetButton (id);
		// Entries that are not buttons, such as separators, return the empty string.
		if (button != null && button.IsButton ())
		{
			retVal = button.label.GetText ();
		}

		return retVal;
	}

	public virtual void SetVisible (string id, bool visible)
	{
		ControlButtonStruct button = GetButton (id);
		if (button != null)
		{
			button.SetVisible (visible);
			UpdateRects ();
		}
	}

	public virtual bool GetVisible (string id)
	{
		bool retVal = false;

		ControlButtonStruct button = GetButton (id);
		if (button != null)
		{
			retVal = button.IsVisible ();
		}

		return retVal;
	}
	
	public virtual void SetState (string id, bool state)
	{
		// Toggle buttons take the state directly. Non-toggle ones go through SetCurrentButton, so
		// true makes this the only active non-toggle button and false clears every non-toggle
		// button.
		ControlButtonStruct button = GetButton (id);

		if (button != null)
		{
			if (button.toggle)
			{
				button.SetState (state);
			}
			else
			{
				if (state)
				{
					SetCurrentButton (button);
				}
				else
				{
					SetCurrentButton (null);
				}
			}
		}
	}

	public virtual bool GetState (string id)
	{
		bool retVal = false;

		ControlButtonStruct button = GetButton (id);
		if (button != null)
		{
			retVal = button.state;
		}

		return retVal;
	}

	public virtual void ResetStates ()
	{
		// Clears the state of every non-toggle button and non-toggle popup, leaves toggle buttons
		// alone, and forgets the current button.
		for (int i = 0; i < buttons.Length; i++)
		{
			if (!buttons[i].toggle)
			{
				buttons[i].SetState (false);
			}

			if (buttons[i].hasPopupButtons)
			{
				for (int j = 0; j < buttons[i].popupButtons.Length; j++)
				{
					if (!buttons[i].popupButtons[j].toggle)
					{
						buttons[i].popupButtons[j].SetState (false);
					}
				}
			}
		}

		currentButton = null;
	}

	public virtual void SetCurrentButton (ControlButtonStruct button)
	{
		// The reset comes first, so at most one non-toggle button is active after this call.
		ResetStates ();

		if (button != null)
		{
			// A null, toggle or non-button argument ends with all non-toggle states cleared and no
			// current button.
			if (button.IsButton () && !button.toggle)
			{
				button.SetState (true);
				currentButton = button;

				// The id is also published in kGlobals.currentButtonId before the control bar is
				// told to move to the new current button.
				kGlobals.currentButtonId = button.id;

				k.controlBar.MoveCurrentButton ();
			}
		}
	}

	public virtual ControlButtonStruct GetCurrentButton ()
	{
		return currentButton;
	}

	public virtual void UpdateTexts ()
	{
		// Re-applies type, style, visibility and text to every button from the language dbinit and
		// the base dbinit; runs at the end of the build and on language change.
		for (int i = 0; i < buttons.Length; i++)
		{
			JsonData dbinitLanguageControlButton = GetButtonData (kData.language.dbinit, buttons[i].id);
			JsonData dbinitControlButton = GetButtonData (kData.dbinit, buttons[i].id);

			if (dbinitLanguageControlButton != null)
			{
				// The type is replaced only when the language entry names a non-empty type;
				// otherwise the current type stays.
				if (kJson.JsonContainsKey (dbinitLanguageControlButton, "type"))
				{
					if (kJson.JsonToString (dbinitLanguageControlButton ["type"]) != "")
					{
						buttons[i].UpdateType (dbinitLanguageControlButton);
					}
				}
			}

			// Style is updated even without a language entry, in which case null is passed.
			buttons[i].UpdateStyle (dbinitLanguageControlButton);

			if (dbinitLanguageControlButton != null)
			{
				// A "visible" key in the language entry always decides visibility.
				if (kJson.JsonContainsKey (dbinitLanguageControlButton, "visible"))
				{
					buttons[i].UpdateVisible (dbinitLanguageControlButton, buttons[i].id);
				}
				else
				{
					// Reads as A || (B && C && D). Non-toggle buttons of QuizGame, NarrAnim or
					// Narration style, and forceHidden ones, always take visibility from the base
					// entry. Others do so only when the base entry says "visible": false on the
					// first call. Every other button gets the parameterless UpdateVisible.
					if (!buttons[i].toggle && (buttons[i].style == ControlButtonStyle.QuizGame || buttons[i].style == ControlButtonStyle.NarrAnim || buttons[i].style == ControlButtonStyle.Narration || buttons[i].forceHidden) || kJson.JsonContainsKey (dbinitControlButton, "visible") && !kJson.JsonToBoolean (dbinitControlButton ["visible"]) && !buttonsVisibleSet)
					{
						buttons[i].UpdateVisible (dbinitControlButton, buttons[i].id);
					}
					else
					{
                        buttons[i].UpdateVisible();
                    }
				}
			}
			else
			{
				// Same rule as above, for buttons with no language entry.
				if (!buttons[i].toggle && (buttons[i].style == ControlButtonStyle.QuizGame || buttons[i].style == ControlButtonStyle.NarrAnim || buttons[i].style == ControlButtonStyle.Narration || buttons[i].forceHidden) || kJson.JsonContainsKey (dbinitControlButton, "visible") && !kJson.JsonToBoolean (dbinitControlButton ["visible"]) && !buttonsVisibleSet)
				{
					buttons[i].UpdateVisible (dbinitControlButton, buttons[i].id);
				}
				else
				{
                    buttons[i].UpdateVisible();
                }
            }

			// Text priority: the service language string named by serviceLangId, then the language
			// entry's "text", then the placeholder "...".
			if (!string.IsNullOrEmpty (buttons[i].serviceLangId) && kJson.JsonContainsKey (kData.language.service, buttons[i].serviceLangId))
			{
				buttons[i].SetText (kJson.JsonToString (kJson.JsonGetData (kData.language.service, buttons[i].serviceLangId)));
			}
			else if (dbinitLanguageControlButton != null && kJson.JsonContainsKey (dbinitLanguageControlButton, "text"))
			{
				buttons[i].SetText (kJson.JsonToString (dbinitLanguageControlButton ["text"]));
			}
			else
			{
				buttons[i].SetText ("...");
			}

			if (buttons[i].hasPopupButtons)
			{
				// Popups take type, style and visibility from their language entry alone, even
				// when it is null, and use the same text fallback without the serviceLangId step.
				for (int j = 0; j < buttons[i].popupButtons.Length; j++)
				{
					JsonData dbinitLanguagePopupControlButton = GetButtonData (kData.language.dbinit, buttons[i].popupButtons[j].id);

					buttons[i].popupButtons[j].UpdateType (dbinitLanguagePopupControlButton);
					buttons[i].popupButtons[j].UpdateStyle (dbinitLanguagePopupControlButton);
					buttons[i].popupButtons[j].UpdateVisible (dbinitLanguagePopupControlButton, buttons[i].popupButtons[j].id);

					if (dbinitLanguagePopupControlButton != null && kJson.JsonContainsKey (dbinitLanguagePopupControlButton, "text"))
					{
						buttons[i].popupButtons[j].SetText (kJson.JsonToString (dbinitLanguagePopupControlButton ["text"]));
					}
					else
					{
						buttons[i].popupButtons[j].SetText ("...");
					}
				}
			}
		}

		// Set after the first pass, so later calls no longer apply the base "visible": false rule.
		buttonsVisibleSet = true;
	}

	public void UpdateRects ()
	{
		// Started as a coroutine that waits for the end of the frame, so the separator check runs
		// after the rect reset and UpdateGUI below.
		StartCoroutine (HideLastSeparator ());

		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].ResetRect ();
		}

		k.controlBar.UpdateGUI ();
	}

	public virtual void UpdateIcons ()
	{
		// Reloads icon textures of top-level buttons only.
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].ReloadIcons ();
		}
	}

	public virtual void UpdateFallbackButton ()
	{
		// Goes through the global k.controlButtons instance. If the current button is non-toggle
		// and now hidden, and fallback is enabled, the fallbackControlButton id is clicked.
		if (k.controlButtons.GetCurrentButton () != null && !k.controlButtons.GetCurrentButton ().toggle && activateFallbackControlButton && !k.controlButtons.GetCurrentButton ().IsVisible ()) {
			k.controlBar.ClickOnButton (k.controlButtons.fallbackControlButton);
		}

		for (int i = 0; i < buttons.Length; i++)
		{
			ControlButtonStruct btn = k.controlButtons.GetButton (buttons[i].id);

			// A toggle button that is active but hidden is clicked and then forced to state false.
			// Once the project has started, the current button is clicked again.
			if (btn.toggle && activateFallbackToggleButton && !btn.IsVisible () && btn.state)
			{
				k.controlBar.ClickOnButton (k.controlButtons.GetButton (buttons[i].id));
				k.controlButtons.GetButton (buttons[i].id).state = false;

				if (activateFallbackControlButton && k.controlButtons.GetCurrentButton () != null && kGlobals.projectStarted) 
				{
					k.controlBar.ClickOnButton (k.controlButtons.GetCurrentButton ().id);
				}
			}
		}
	}

    public virtual IEnumerator HideLastSeparator()
    {
		// Looks only at the last visible button and hides it if it is a separator, so one call
		// hides at most one separator.
		yield return new WaitForEndOfFrame();

        for (int i = buttons.Length - 1; i >= 0; i--)
        {
			if(buttons[i].IsVisible())
			{
                if (buttons[i].type != ControlButtonType.Separator)
				{
					break;
				}
				else
				{
					buttons[i].SetVisible(false);
					break;
				}
			}
        }
    }

	public virtual void ClickControlButton (int index)
	{
		// Reports a click on buttons[index] with the current button as the previous one;
		// out-of-range indexes do nothing.
		if (index >= 0 && index < buttons.Length)
		{
			k.events.DoControlButtonClick (buttons [index], GetCurrentButton ());
		}
	}

	public virtual void ClickControlButton (int index, int lastIndex)
	{
		// Only index is range-checked; lastIndex must already be a valid position.
		if (index >= 0 && index < buttons.Length)
		{
			k.events.DoControlButtonClick (buttons [index], buttons [lastIndex]);
		}
	}


	public virtual int GetNextControlButtonIndex (int index)
	{
		// Walks forward from index+1, wrapping past the end. It returns the first visible
		// non-toggle, non-separator button whose id is not "Feladat" and whose style is not
		// QuizGame, OtherGame or Timeline. With 5 buttons and index 3 it checks 4, 0, 1, 2, 3, so
		// index is the last candidate and also the result when none qualifies.
		int i = 0;

		for (int n = index + 1; n < buttons.Length + (index + 1); n++)
		{
			i = n;
			if (i >= buttons.Length)
			{
				i -= buttons.Length;
			}

			if (!buttons [i].toggle && buttons [i].IsVisible () && buttons[i].type != ControlButtonType.Separator && !kUtils.StringsEqual(buttons [i].id, "Feladat") && buttons[i].style != ControlButtonStyle.QuizGame && buttons[i].style != ControlButtonStyle.OtherGame && buttons[i].style != ControlButtonStyle.Timeline)
			{
				return i;
			}
		}

		return index;
	}

	public virtual int GetPreviousControlButtonIndex (int index)
	{
		// Backward mirror of GetNextControlButtonIndex: with 5 buttons and index 1 it checks 0, 4,
		// 3, 2, 1, and returns index when none qualifies.
		int i = 0;
	
		for (int n = index - 1; n > index - 1 - buttons.Length; n--)
		{
			i = n;

			if (i < 0)
			{
				i += buttons.Length;
			}

			if (!buttons [i].toggle && buttons [i].IsVisible () && buttons[i].type != ControlButtonType.Separator && !kUtils.StringsEqual(buttons [i].id, "Feladat") && buttons[i].style != ControlButtonStyle.QuizGame && buttons[i].style != ControlButtonStyle.OtherGame && buttons[i].style != ControlButtonStyle.Timeline)
			{
				return i;
			}
		}

		return index;
	}

	public virtual void SwitchToNextButton ()
	{
		// Finds the current button by reference among top-level buttons; when it is null or a
		// popup, nothing is clicked.
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons [i] == GetCurrentButton ())
			{
				ClickControlButton (GetNextControlButtonIndex (i), i);
				return;
			}
		}
	}

	public virtual void SwitchToPreviousButton ()
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons [i] == GetCurrentButton ())
			{
				ClickControlButton (GetPreviousControlButtonIndex (i), i);
				return;
			}
		}
	}


	//Initialization methods
	[HideInInspector]
	public JsonData controlButtonsJsonData;
	/// <summary>
	/// controlButtonsJsonData is the dbinit "controlButtons" object, the keys are its entry names
	/// in enumeration order, and the index is the next key to build.
	/// </summary>
	[HideInInspector]
	public string[] controlButtonsJsonDataKeys;
	[HideInInspector]
	public int controlButtonsJsonDataKeyIndex;
	/// <summary>
	/// True from CreateButtonsArray until the last key is built; InitInProgress reports it.
	/// </summary>
	[HideInInspector]
	public bool controlButtonsInitInProgress = false;

	public virtual bool InitInProgress ()
	{
		return controlButtonsInitInProgress;
	}

	private void UpdateButtonsArrayInit ()
	{
		// Builds one button per call, spreading the work over frames. With three keys, frames one
		// to three each add a button and the fourth sorts, applies texts and finishes.
		if (controlButtonsInitInProgress)
		{
			if (controlButtonsJsonDataKeyIndex < controlButtonsJsonDataKeys.Length)
			{
				ControlButtonStruct tmpButtonObject = new ControlButtonStruct ();
				tmpButtonObject.JsonToObject (controlButtonsJsonDataKeys [controlButtonsJsonDataKeyIndex], controlButtonsJsonData [controlButtonsJsonDataKeys [controlButtonsJsonDataKeyIndex]]);

				if (tmpButtonObject.hasPopupButtons)
				{
					// Popups are sorted as soon as their button is built; top-level buttons are
					// sorted only once all of them exist.
					kUtils.SelectionSort (tmpButtonObject.popupButtons, CompareButtonOrders);
				}

				k.guiTextDataManager.controlBar.AddControlButtonStruct (tmpButtonObject);

				// Related-style toggles start hidden while k.links reports links as not visible.
				if (tmpButtonObject.toggle && tmpButtonObject.style == ControlButtonStyle.Related && !k.links.GetVisible ())
				{
					tmpButtonObject.SetVisible (false);
				}

				// Concat allocates a new array for every appended button.
				buttons = buttons.Concat (new ControlButtonStruct[] { tmpButtonObject }).ToArray ();

				controlButtonsJsonDataKeyIndex++;
			}
			else
			{
				if (buttons.Length != 0)
				{
					kUtils.SelectionSort (buttons, CompareButtonOrders);
				}

				UpdateTexts ();
				// The flag is cleared before EndInitialization runs.
				controlButtonsInitInProgress = false;

				EndInitialization ();
			}
		}
	}

	private void CreateButtonsArray ()
	{
		// Empties the shared list. When dbinit has no "controlButtons" key, the flag is not
		// raised, so no button is built and EndInitialization is not reached from here.
		buttons = new ControlButtonStruct[0];

		if (kJson.JsonContainsKey (kData.dbinit, "controlButtons"))
		{
			controlButtonsJsonData = kData.dbinit ["controlButtons"];
			controlButtonsJsonDataKeys = new string[0];
			controlButtonsJsonDataKeyIndex = 0;

			// With a null value the key list stays empty, and the next Update goes straight to the
			// finishing step.
			if (controlButtonsJsonData != null)
			{
				foreach (KeyValuePair<string, JsonData> item in controlButtonsJsonData)
				{
					controlButtonsJsonDataKeys = controlButtonsJsonDataKeys.Concat (new string[] { item.Key }).ToArray ();
				}
			}

			controlButtonsInitInProgress = true;
		}
	}

	
	//Miscellaneous methods
	public virtual void DeactivateRelatedButtons ()
	{
		// Switches off every Related-style toggle button; popups are not touched.
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons [i].toggle && buttons [i].style == ControlButtonStyle.Related)
			{
				buttons [i].SetState (false);
			}
		}
	}

	public virtual void DeactivateRelatedButtons (ControlButtonStruct _exception)
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			// Same as above, but the _exception button, compared by reference, keeps its state.
			if (buttons [i].toggle && buttons [i].style == ControlButtonStyle.Related && buttons [i] != _exception)
			{
				buttons [i].SetState (false);
			}
		}
	}

	//Event receiver methods
	public virtual IEnumerator OnLanguageChanged ()
	{
		// Texts change at once; the fallback check waits 0.5 seconds of scaled game time.
		UpdateTexts ();
		yield return new WaitForSeconds (0.5f);
		UpdateFallbackButton ();
	}

	public virtual void OnSkinChanged()
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			// Only non-toggle top-level buttons reload their thumbnail on a skin change.
			if (!buttons[i].toggle) 
			{
				buttons[i].LoadThumbnail();
			}
		}
	}


}
