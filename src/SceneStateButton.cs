/*
 * Takes snapshots of UI button state and restores them. SetState copies id, state, toggle and
 * visibility from kToolButtons, kControlButtons and kControlIcons into three serializable arrays.
 * GetJson writes a filtered subset of those arrays as a "buttonState" JSON fragment, and SetJson
 * rebuilds the arrays from such data. ApplyState restores state by raising the click events in
 * k.events for each entry whose live state differs from the saved one, rather than setting state
 * directly. Inspector flags trigger each of these calls once from Update.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;


/// <summary>
/// Snapshot of one control button, matched to a live button by id.
/// </summary>
[System.Serializable]
public class ButtonStateControlButtonData {
	public string id = "";
	public bool toggle = false;
	public bool state = false;
	public bool visible = false;

	public ButtonStateControlButtonData(ControlButtonStruct controlButtonStruct) {
		id = controlButtonStruct.id;
		toggle = controlButtonStruct.toggle;
		visible = controlButtonStruct.IsVisible();
		state = controlButtonStruct.state;
	}

	/// <summary>
	/// Used when loading from JSON. Visible defaults to true because ApplyState and GetJson skip
	/// any entry that is not visible.
	/// </summary>
	public ButtonStateControlButtonData(string id, bool state, bool toggle) {
		this.id = id;
		this.state = state;
		this.toggle = toggle;
		this.visible = true;
	}

	public ButtonStateControlButtonData(string id, bool state, bool toggle, bool visible) {
		this.id = id;
		this.state = state;
		this.toggle = toggle;
		this.visible = visible;
	}
}

/// <summary>
/// Snapshot of one tool button; its state comes from GetState rather than from a field.
/// </summary>
[System.Serializable]
public class ButtonStateToolButtonData {
	public string id = null;
	public bool visible;
	public bool state;

	public ButtonStateToolButtonData(ToolButtonStruct toolButtonStruct) {
		id = toolButtonStruct.id;
		visible = toolButtonStruct.visible;
		state = toolButtonStruct.GetState();
	}

	/// <summary>
	/// Visible is true for JSON-loaded entries, so that ApplyState acts on them.
	/// </summary>
	public ButtonStateToolButtonData(string id, bool state) {
		this.id = id;
		this.state = state;
		this.visible = true;
	}

	public ButtonStateToolButtonData(string id, bool state, bool visible) {
		this.id = id;
		this.state = state;
		this.visible = visible;
	}
}

/// <summary>
/// Snapshot of one control icon; its state comes from GetState.
/// </summary>
[System.Serializable]
public class ButtonStateControlIconData {
	public string id = null;
	public bool visible;
	public bool state;

	public ButtonStateControlIconData(ControlIconStruct controlIconStruct) {
		id = controlIconStruct.id;
		visible = controlIconStruct.visible;
		state = controlIconStruct.GetState();
	}

	/// <summary>
	/// Visible is true for JSON-loaded entries, so that ApplyState acts on them.
	/// </summary>
	public ButtonStateControlIconData(string id, bool state) {
		this.id = id;
		this.state = state;
		this.visible = true;
	}

	public ButtonStateControlIconData(string id, bool state, bool visible) {
		this.id = id;
		this.state = state;
		this.visible = visible;
	}
}

[System.Serializable]
public class SceneStateButton : SceneStateBase {

	/// <summary>
	/// These start as empty arrays rather than null, so the loops in ApplyState and the JSON
	/// writers run zero times before any snapshot exists.
	/// </summary>
	public ButtonStateControlButtonData[] controlButtons = new ButtonStateControlButtonData[0];
	public ButtonStateToolButtonData[] toolButtons = new ButtonStateToolButtonData[0];
	public ButtonStateControlIconData[] controlIcons = new ButtonStateControlIconData[0];

	/// <summary>
	/// One-shot triggers: Update performs the matching call and then clears the flag.
	/// </summary>
	public bool getJson = false;
	public bool setState = false;
	public bool applyState = false;

	/// <summary>
	/// Called by Unity when the component is reset in the editor; it empties all three snapshots.
	/// </summary>
	public virtual void Reset() {
		controlButtons = new ButtonStateControlButtonData[0];
		toolButtons = new ButtonStateToolButtonData[0];
		controlIcons = new ButtonStateControlIconData[0];
	}

	public override void Start () {
		base.Start();
	}

	public override void SetState() {

		int i = 0;

		base.SetState();

		// Each array is rebuilt from empty, so a button that no longer exists is dropped, and the
		// order follows the source list.
		toolButtons = new ButtonStateToolButtonData[0];
		for (i = 0; i < kToolButtons.buttons.Length; i++) {
			toolButtons = toolButtons.Concat (new ButtonStateToolButtonData[] { new ButtonStateToolButtonData (kToolButtons.buttons [i]) }).ToArray ();
		}

		controlButtons = new ButtonStateControlButtonData[0];
		for (i = 0; i < kControlButtons.buttons.Length; i++) {
			controlButtons = controlButtons.Concat (new ButtonStateControlButtonData[] { new ButtonStateControlButtonData (kControlButtons.buttons [i]) }).ToArray ();
		}

		controlIcons = new ButtonStateControlIconData[0];
		for (i = 0; i < kControlIcons.icons.Length; i++) {
			controlIcons = controlIcons.Concat (new ButtonStateControlIconData[] { new ButtonStateControlIconData (kControlIcons.icons [i]) }).ToArray ();
		}
	}

	public override void ApplyState() {
		int i = 0;

		base.ApplyState();

		// Control buttons are handled first, then icons, then tool buttons.
		ControlButtonStruct controlButton = null;
		for (i = 0; i < controlButtons.Length; i++) {
			controlButton = k.controlButtons.GetButton (controlButtons [i].id);
			// Entries whose id no longer resolves, and entries saved as hidden, are skipped.
			if (controlButton != null && controlButtons [i].visible == true) {
				// The button that is already current is never clicked.
				if (k.controlButtons.GetCurrentButton () != controlButton) {
					// A saved state of true always causes a click, which makes that button
					// current. A toggle button is also clicked when its live state differs; for
					// example, saved false while live true gives one click. A non-toggle button
					// saved as false is left alone. The current button is passed to
					// DoControlButtonClick as the previous one.
					if (controlButtons [i].state == true || (controlButtons [i].toggle == true && controlButton.state != controlButtons [i].state)) {
						k.events.DoControlButtonClick (controlButton, k.controlButtons.GetCurrentButton ());

						Debug.Log (gameObject.name + " - DoControlButtonClick " + controlButtons [i].id);
					}
				}
			}
		}

		ControlIconStruct controlIcon = null;
		for (i = 0; i < controlIcons.Length; i++) {
			controlIcon = k.controlIcons.GetIcon (controlIcons [i].id);
			if (controlIcon != null && controlIcons [i].visible == true) {
				// Icons, and tool buttons below, get exactly one click when their live state
				// differs from the saved state, and no click otherwise.
				if (controlIcon.GetState () != controlIcons [i].state) {
					k.events.DoControlIconClick (controlIcon);

					Debug.Log (gameObject.name + " - DoControlIconClick " + controlIcons [i].id);
				}
			}
		}



		ToolButtonStruct toolButton = null;
		for (i = 0; i < toolButtons.Length; i++) {
			toolButton = k.toolButtons.GetButton (toolButtons [i].id);
			if (toolButton != null && toolButtons [i].visible == true) {
				if (toolButton.GetState () != toolButtons [i].state) {
					k.events.DoToolButtonClick (toolButton);

					Debug.Log (gameObject.name + " - DoToolButtonClick " + toolButtons [i].id);
				}
			}
		}
	}

	public override void Update() {
		base.Update();

		if (setState == true) {
			SetState ();
			setState = false;
		}

		if (applyState == true) {
			ApplyState ();
			applyState = false;
		}

		if (getJson == true) {
			Debug.Log(GetJson());

			getJson = false;
		}
	}

	public override string GetJson() {
		// The default depth of 2 puts the "buttonState" key two tabs in.
		return GetJson (2);
	}

	/// <summary>
	/// Produces a property fragment, not a full document: the caller must supply the enclosing
	/// braces, and a comma if more keys follow. With depth 2, "buttonState" gets two tabs, its
	/// three section keys get three, and the button entries get four. SetJson reads the three
	/// sections directly, so it must receive the object under "buttonState", not the wrapper around
	/// it.
	/// </summary>
	public virtual string GetJson(int depth) {
		int i = 0;

		string json = base.GetJson ();

		string prpTabs = "";
		for (i = 0; i < depth; i++) { prpTabs += "\t"; }

		json += prpTabs + "\"buttonState\": {\n";

		json += prpTabs + "\t\"controlButtons\" : {\n";
		json += GetJsonControlButtons (depth + 2);
		json += prpTabs + "\t},\n";

		json += prpTabs + "\t\"controlIcons\" : {\n";
		json += GetJsonControlIcons (depth + 2);
		json += prpTabs + "\t},\n";

		json += prpTabs + "\t\"toolButtons\" : {\n";
		json += GetJsonToolButtons (depth + 2);
		json += prpTabs + "\t}\n";

		json += prpTabs + "}\n";

		return json;
	}

	public virtual string GetJsonControlIcons(int depth) {
		int i = 0;

		string json = "";

		string tabs = "";
		for (i = 0; i < depth; i++) { tabs += "\t"; }


		ButtonStateControlIconData[] newControlIcons = new ButtonStateControlIconData[0];

		for (i = 0; i < controlIcons.Length; i++) {
			// Icons that are hidden, and the three listed ids, are never written. After a JSON
			// load they are therefore absent, and ApplyState leaves them as they are.
			if (controlIcons[i].visible == true && controlIcons[i].id != "VR" && controlIcons[i].id != "AddTask" && controlIcons[i].id != "GiveTask") {
				newControlIcons = newControlIcons.Concat (new ButtonStateControlIconData[]{controlIcons [i]}).ToArray ();
			}
		}

		for (i = 0; i < newControlIcons.Length; i++) {
			json += tabs + "\"" + newControlIcons [i].id + "\" : {\n";

			json += tabs + "\t\"state\": " + (newControlIcons [i].state == true ? "true" : "false") + "\n";

			json += tabs + "}";
			// The commas are placed over the filtered array, so the last entry written gets none.
			// This is why filtering happens before writing.
			if (i < newControlIcons.Length - 1) json += ",";
			json += "\n";
		}

		return json;
	}

	public virtual string GetJsonToolButtons(int depth) {
		int i = 0;

		string json = "";

		string tabs = "";
		for (i = 0; i < depth; i++) { tabs += "\t"; }


		ButtonStateToolButtonData[] newToolButtons = new ButtonStateToolButtonData[0];
		for (i = 0; i < toolButtons.Length; i++) {
			// Menu3D is never written. Because && binds tighter than ||, Settings, Help, Related
			// and Info are written only when their state is true; for example, Help set to false
			// is omitted and Help set to true is written. All other visible buttons are written.
			if (toolButtons[i].visible == true && toolButtons[i].id != "Menu3D") {
				if (toolButtons [i].id != "Settings" && toolButtons [i].id != "Help" && toolButtons [i].id != "Related" && toolButtons [i].id != "Info" ||
					toolButtons [i].state == true) {
					newToolButtons = newToolButtons.Concat (new ButtonStateToolButtonData[]{ toolButtons [i] }).ToArray ();
				}
			}
		}
		for (i = 0; i < newToolButtons.Length; i++) {
			json += tabs + "\"" + newToolButtons [i].id + "\" : {\n";

			json += tabs + "\t\"state\": " + (newToolButtons [i].state == true ? "true" : "false") + "\n";

			json += tabs + "}";
			if (i < newToolButtons.Length - 1) json += ",";
			json += "\n";
		}

		return json;
	}

	public virtual string GetJsonControlButtons(int depth) {
		int i = 0;

		string json = "";

		string tabs = "";
		for (i = 0; i < depth; i++) { tabs += "\t"; }


		ButtonStateControlButtonData[] newControlButtons = new ButtonStateControlButtonData[0];

		for (i = 0; i < controlButtons.Length; i++) {
			if (controlButtons[i].visible == true) {
				// Non-toggle buttons that are off are omitted, which matches ApplyState, since it
				// never clicks a non-toggle button saved as false.
				if (controlButtons[i].state == true || controlButtons[i].toggle == true) {
					newControlButtons = newControlButtons.Concat (new ButtonStateControlButtonData[]{controlButtons [i]}).ToArray ();
				}
			}
		}

		for (i = 0; i < newControlButtons.Length; i++) {
			json += tabs + "\"" + newControlButtons [i].id + "\" : {\n";

			json += tabs + "\t\"state\": " + (newControlButtons [i].state == true ? "true" : "false") + ",\n";
			json += tabs + "\t\"toggle\": " + (newControlButtons [i].toggle == true ? "true" : "false") + "\n";

			json += tabs + "}";
			if (i < newControlButtons.Length - 1) json += ",";
			json += "\n";
		}

		return json;
	}





	#region set_callbacks

	/// <summary>
	/// Replaces all three arrays with one entry per key in the matching section. Control buttons
	/// read both state and toggle; tool buttons and icons read only state. Every entry gets visible
	/// set to true.
	/// </summary>
	public override void SetJson(LitJson.JsonData _jsonData) {
		base.SetJson (_jsonData);

		controlButtons = new ButtonStateControlButtonData[0];
		if (jsonData ["controlButtons"] != null) {
			foreach (KeyValuePair<string, LitJson.JsonData> data in jsonData["controlButtons"]) {
				
				controlButtons = controlButtons.Concat (new ButtonStateControlButtonData[] { new ButtonStateControlButtonData (
					data.Key, 
					kJson.JsonToBoolean (jsonData ["controlButtons"] [data.Key] ["state"]), 
					kJson.JsonToBoolean (jsonData ["controlButtons"] [data.Key] ["toggle"])
				) }).ToArray ();
			}
		}

		toolButtons = new ButtonStateToolButtonData[0];
		if (jsonData ["toolButtons"] != null) {
			foreach (KeyValuePair<string, LitJson.JsonData> data in jsonData["toolButtons"]) {
				
				toolButtons = toolButtons.Concat (new ButtonStateToolButtonData[] { new ButtonStateToolButtonData (
					data.Key, 
					kJson.JsonToBoolean (jsonData ["toolButtons"] [data.Key] ["state"])
				) }).ToArray ();
			}
		}

		controlIcons = new ButtonStateControlIconData[0];
		if (jsonData ["controlIcons"] != null) {
			foreach (KeyValuePair<string, LitJson.JsonData> data in jsonData["controlIcons"]) {
				
				controlIcons = controlIcons.Concat (new ButtonStateControlIconData[] { new ButtonStateControlIconData (
					data.Key, 
					kJson.JsonToBoolean (jsonData ["controlIcons"] [data.Key] ["state"])
				) }).ToArray ();
			}
		}
	}

	#endregion
}
