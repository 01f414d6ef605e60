/*
 * Describes dialogs as plain data and builds one at a time from a Resources prefab. The data is
 * the title and description language ids, a style, the buttons, a hide flag and an optional prefab
 * path. CreateDialog puts the dialog in the static activateDialog slot and disables swipes. It
 * then instantiates the style's prefab under the manager, copies the prefab's "Button" child once
 * per button, fills in localized text and starts a fade. ButtonCallback or DismissCallback sends a
 * message named after the dialog to the free-view canvas, fades and destroys the entity, clears
 * the slot and re-enables swipes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

#region DialogBox

[Serializable]
public class DialogBox {
	public string name;
	public string titleId;
	public string descriptionId;
	public DialogStyle style;
	public DialogBoxButton[] buttons;
	public bool hide;
	public string customPrefabPath;

	public GalvoDexAppDialogEntity entity;

	public DialogBox (string _name, string _titleId, string _descriptionId, DialogStyle _style, DialogBoxButton[] _buttons, bool _hide) {
		name = _name;
		titleId = _titleId;
		descriptionId = _descriptionId;
		style = _style;
		buttons = _buttons;
		hide = _hide;
		// The short constructor leaves the prefab path empty; CreateDialog only reads it for the
		// custom style.
		customPrefabPath = "";
	}

	public DialogBox (string _name, string _titleId, string _descriptionId, DialogStyle _style, DialogBoxButton[] _buttons, bool _hide, string _customPrefabPath) {
		name = _name;
		titleId = _titleId;
		descriptionId = _descriptionId;
		style = _style;
		buttons = _buttons;
		hide = _hide;
		customPrefabPath = _customPrefabPath;
	}
}
#endregion

#region DialogBoxButton
[Serializable]
public class DialogBoxButton {
	public string id;
	public string name;
	public ButtonValue value;
	public string customValue;
	public int priority;
	public bool clickable;

	public DialogBoxButton (string _id, string _name, ButtonValue _value) {
		id = _id;
		name = _name;
		value = _value;
		customValue = string.Empty;
		// The short constructor uses these defaults: no extra value, priority -1, and clickable.
		priority = -1;
		clickable = true;
	}

	public DialogBoxButton (string _id, string _name, ButtonValue _value, string _customValue, int _priority, bool _clickable) {
		id = _id;
		name = _name;
		value = _value;
		customValue = _customValue;
		priority = _priority;
		clickable = _clickable;
	}
}
#endregion

[Serializable]
public static class GalvoDexAppDialog {
	public static string ANDROID_STYLE_PREFAB_PATH = "Prefabs/Dialog/Dialog_Prefab_Android_Style";
	public static string ELNONO_STYLE_PREFAB_PATH = "Prefabs/Dialog/Dialog_Prefab_Elnono_Style";

	/// <summary>
	/// Holds the dialog on screen, or null when none is. CreateDialog checks it before building.
	/// </summary>
	public static DialogBox activateDialog;

	public static void CreateDialog(string name, string titleId, string descriptionId, DialogStyle style, DialogBoxButton[] buttons, bool hide) {
		CreateDialog(new DialogBox(name, titleId, descriptionId, style, buttons, hide));
	}

	public static void CreateDialog(string name, string titleId, string descriptionId, DialogStyle style, DialogBoxButton[] buttons, bool hide, string customPrefabPath) {
		CreateDialog(new DialogBox(name, titleId, descriptionId, style, buttons, hide, customPrefabPath));
	}
		
	public static void CreateDialog(DialogBox _dialog) {
		// While a dialog is open, a new request is dropped, not queued.
		if (activateDialog == null) {

			// disable swiping when a dialog is created
			app.controller.detectSwipes = false;

			activateDialog = _dialog;

			GalvoDexAppAnimation animation = m3DStatic.CreateAnimationObject ("dialogAnim");

			if (animation) {
				GameObject prefab = null;

				// The style picks the prefab path. Custom uses customPrefabPath.
				if (_dialog.style == DialogStyle.android) {
					prefab = (GameObject)Resources.Load(ANDROID_STYLE_PREFAB_PATH, typeof(GameObject));
				} else if (_dialog.style == DialogStyle.elnono) {
					prefab = (GameObject)Resources.Load(ELNONO_STYLE_PREFAB_PATH, typeof(GameObject));
				} else if (_dialog.style == DialogStyle.custom) {
					prefab = (GameObject)Resources.Load(_dialog.customPrefabPath, typeof(GameObject));
				}

				// The loaded asset is replaced by its instance. The entity is taken from that
				// instance so the callbacks can later fade and destroy it.
				prefab = GameObject.Instantiate(prefab);
				activateDialog.entity = prefab.GetComponent<GalvoDexAppDialogEntity>();
				prefab.name = _dialog.name;
				// Passing false keeps the prefab's local layout rather than its world position.
				prefab.transform.SetParent (app.manager.gameObject.transform, false);

				//Setup Buttons
				GameObject buttonObject = m3DStatic.FindObject (prefab, "Button");

				if (buttonObject) {
					// get the parent where all the buttons will be placed i.e. Buttons
					Transform buttonParent = buttonObject.transform.parent;

					//Loop though all our buttons and apply the settings
					for (int i = 0; i < _dialog.buttons.Length; i++) {
						GameObject b = GameObject.Instantiate (buttonObject);
						b.name = _dialog.buttons [i].name;

						//Setup the hierarchy of the object so it's in the correct place
						b.transform.SetParent (buttonParent, false);

						if (_dialog.hide) {
							prefab.AddComponent<GalvoDexAppHideDialog>();
						}

						Text buttonName = m3DStatic.FindObject (b, "Name").GetComponent<Text>();
						// The label is looked up by the button's id. The button's name only names
						// the GameObject.
						buttonName.text = app.language.GetLanguageItem (_dialog.buttons[i].id, buttonName);

						//Activate the object
						b.SetActive (true);

						// Each copy carries its own DialogBoxButton data.
						b.GetComponent<GalvoDexAppDialogEntityButton>().button = _dialog.buttons [i];

						// The check i + 1 <= Length - 1 means "not the last button". With three
						// buttons, indices 0 and 1 show a separator and index 2 does not.
						if (b.GetComponent<GalvoDexAppDialogEntityButton>().seperator && i + 1 <= _dialog.buttons.Length - 1) {
							b.GetComponent<GalvoDexAppDialogEntityButton> ().seperator.SetActive (true);
						}
					}
				}
				
				// Title and description are optional children of the prefab and are filled only
				// when found.
				if (m3DStatic.FindObject(prefab, "Title")) {
					Text title = m3DStatic.FindObject(prefab, "Title").GetComponent<Text>();
					title.text = app.language.GetLanguageItem(_dialog.titleId, title);
				}

				if (m3DStatic.FindObject(prefab, "Description")) {
					Text description = m3DStatic.FindObject(prefab, "Description").GetComponent<Text>();
					description.text = app.language.GetLanguageItem(_dialog.descriptionId, description);
				}

				animation.Fade (prefab, 0.5f, 1f, true);
			}
		}
	}

	public static void ButtonCallback(DialogBoxButton button) {
		RenderSharp.Debug.Log (activateDialog.name + "Callback");
		// The method name is the dialog name plus "Callback". For example, "Delete" becomes
		// "DeleteCallback", carrying button.value. DontRequireReceiver avoids an error when no
		// handler exists.
		GameObject.Find ("galvoDexFreeViewCanvas").SendMessage (activateDialog.name + "Callback", button.value, SendMessageOptions.DontRequireReceiver);

		m3DStatic.CreateAnimationObject ("dialogAnim").FadeAndDestroy (activateDialog.entity.gameObject, 0.2f, 0.0f, true);

		// The slot is cleared right after the fade starts, so a new dialog can be created while
		// the old one fades out.
		activateDialog = null;

		// enable swiping when a dialog is closed
		app.controller.detectSwipes = true;
	}

	public static void DismissCallback() {
		// Here the dialog name follows the prefix, as in "DialogDissmissCallback" plus the name,
		// and no argument is sent.
		GameObject.Find ("galvoDexFreeViewCanvas").SendMessage ("DialogDissmissCallback" + activateDialog.name, SendMessageOptions.DontRequireReceiver);
		m3DStatic.CreateAnimationObject ("dialogAnim").FadeAndDestroy (activateDialog.entity.gameObject, 0.2f, 0.0f, true);

		activateDialog = null;

		// enable swiping when a dialog is closed
		app.controller.detectSwipes = true;
	}

}
