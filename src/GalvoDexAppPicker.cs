/*
 * Shows one list picker at a time and sends the choice back to the free-view canvas. ShowPicker
 * instantiates the picker prefab under "Panels", adds one item per option under "PickerHolder",
 * colors the option that matches the highlight string and fades the picker in. ShowCountryPicker
 * instead reveals an existing "PickerCountry" object. isPickerActive blocks a second picker until
 * HandlePick clears it and passes the picker to the picker panel to turn off. HandlePick then
 * sends "PickerCallback" plus the stored picker type, with the chosen string.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public static class GalvoDexAppPicker {
	private static string PICKER_PREFAB_PATH = "Prefabs/Picker/Picker";
	private static string PICKER_ITEM_PREFAB_PATH = "Prefabs/Picker/PickerPrefab";

	/// <summary>
	/// HandlePick uses the first entry as its fallback when the pick is empty. ResetPicker empties
	/// it.
	/// </summary>
	public static string[] activePicker = new string[]{ };

	public static bool isPickerActive = false;
	public static GameObject picker;
	public static string lastPicked;
	public static string pickerType = "";

	public static void ResetPicker() {
		picker = null;
		activePicker = new string[] { };
	}

	public static void CallShowPicker(string[] options, string titleId, string type) {
		ShowPicker (options, titleId, type, "");
	}

	public static void CallShowPicker(string[] options, string titleId, string type, string highlight) {
		ShowPicker (options, titleId, type, highlight);
	}
		
	public static void ShowPicker(string[] options, string titleId, string type, string highlight) {
		if (!isPickerActive) {
			bool fadedOne = false;

			pickerType = type;
			ResetPicker ();

			isPickerActive = true;
			// This helper object holds the fade animation. It is named after the picker's instance
			// id.
			GameObject anim = new GameObject ();
			GalvoDexAppAnimation animation = anim.AddComponent<GalvoDexAppAnimation> ();
			if (animation) {
				GameObject pickerPrefab = (GameObject)Resources.Load (PICKER_PREFAB_PATH, typeof(GameObject));
				GameObject pickerPrefabChild = (GameObject)Resources.Load (PICKER_ITEM_PREFAB_PATH, typeof(GameObject));
				picker = null;
				picker = GameObject.Instantiate (pickerPrefab);
				anim.name = picker.GetInstanceID().ToString();
				picker.transform.SetParent (GameObject.Find ("Panels").transform, false);

				// With more than ten options, the fade starts before the items are added;
				// otherwise it starts after. fadedOne keeps it to a single Fade call.
				if (options.Length > 10 && !fadedOne) {
					fadedOne = true;
					animation.Fade (picker, 0.01f, 1f);
				}

				for (int i = 0; i < options.Length; i++) {
					//Create the picker
					GameObject p = GameObject.Instantiate (pickerPrefabChild);
					Text pickerText = m3DStatic.FindObject(p, "picker_text").GetComponent<Text>();
					pickerText.text = options[i];

					//Check if we should highlight the selected dropdown option.
					if (highlight != "" && highlight == pickerText.text) {
						pickerText.color = new Color32 (0x00, 0xaf, 0x63, 0xff);
					}

					// set picker type text
					Text pickerWhatText = m3DStatic.FindObject (picker, "picker_what_to").GetComponent<Text> ();
					// The title is looked up on every pass of the loop, with the same result each
					// time.
					pickerWhatText.text = GameObject.FindObjectOfType<GalvoDexAppLang> ().GetLanguageItem (titleId, pickerWhatText);

					p.transform.SetParent (GameObject.Find ("PickerHolder").transform, false);
				}

				if (!fadedOne) {
					animation.Fade (picker, 0.01f, 1f);
				}
			}
		} else {
			RenderSharp.Debug.Log ("Picker Active");
		}
	}


	public static void ShowCountryPicker(string[] options, string titleId, string type, string highlight) {
		if (!isPickerActive) {
			int fadedOne = 0;

			pickerType = type;
			ResetPicker ();

			isPickerActive = true;

			picker = m3DStatic.FindObject ("PickerCountry");
			picker.SetActive (true);
			picker.transform.SetParent (GameObject.Find ("Panels").transform, false);

			// fadedOne is still 0 here, so the country picker is shown at full alpha right away,
			// without a fade.
			if (fadedOne == 0) {
				picker.GetComponent<CanvasGroup> ().alpha = 1f;
			}
		} else {
			RenderSharp.Debug.Log ("Picker Active");
		}
	}

	public static void HandlePick(string picked) {
		if (isPickerActive) {

			RenderSharp.Debug.Log ("Callback " + picked);
			RenderSharp.Debug.Log ("active false");
			
			isPickerActive = false;

			GameObject.FindObjectOfType<GalvoDexAppPickerPanel> ().SetupTurnOffPanel (picker);
			
			// An empty pick falls back to the first activePicker entry, or to "ERROR" when there
			// is none.
			if (!string.IsNullOrEmpty (picked)) {
				lastPicked = picked;
			} else {
				if (activePicker.Length > 0) {
					lastPicked = activePicker [0];
				} else {
					lastPicked = "ERROR";
				}
			}
		}

		// This part runs even when no picker is active. "Dismiss" is passed through as is.
		// Otherwise lastPicked is sent when it is non-empty. For example, pickerType "Color" and a
		// pick of "Red" send "PickerCallbackColor" with "Red".
		if (picked != "Dismiss") {
			if (lastPicked != "") {
				GameObject.Find ("galvoDexFreeViewCanvas").SendMessage ("PickerCallback" + pickerType, lastPicked);
			} else {
				GameObject.Find ("galvoDexFreeViewCanvas").SendMessage ("PickerCallback" + pickerType, picked);
			}
		} else {
			GameObject.Find ("galvoDexFreeViewCanvas").SendMessage ("PickerCallback" + pickerType, "Dismiss");
		}	
	}
}
