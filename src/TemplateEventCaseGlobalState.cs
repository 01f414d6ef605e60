/*
 * Starts linked events according to a global state chosen by type. The state can be a boolean from
 * kGlobals or a control button or icon, an integer from the template manager's globalStates, the
 * project id read from kData.dbinit, or the current language. Starts are not immediate:
 * DoStartLinkedEvents with a count stores one pending array and a frame countdown that Update runs
 * down before starting it. With updateCase set, Update polls for changes only while a current
 * button exists, OnReady has been called, and that button's event chain leads to this object.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode]
public class TemplateEventCaseGlobalState : TemplateEvent {

	public TemplateEventCaseGlobalStateType type;
	public TemplateEventCaseGlobalStateManager templateManagerGlobalState = new TemplateEventCaseGlobalStateManager();
	public ButtonCaseGlobalState buttonGlobalState = new ButtonCaseGlobalState();
	public TemplateEvent[] isEnabled = new TemplateEvent[]{};
	public TemplateEvent[] isDisabled = new TemplateEvent[]{};
	public TemplateEventCaseGlobalStateProjectId[] projectIdGlobalState = new TemplateEventCaseGlobalStateProjectId[]{};
	public TemplateEventCaseGlobalStateLanguage[] languageGlobalState = new TemplateEventCaseGlobalStateLanguage[]{};
	public bool updateCase = false;
	bool lastGlobalState = false;
	int lastTemplateManagerCaseIndex = -1;
	bool ready = false;
	string projectId = "";
	bool projectIdLoaded = false;
	string[] parentButtonIds = new string[]{};
	/// <summary>
	/// Number of Update calls to wait before a scheduled start.
	/// </summary>
	int doStartLinkedEventsStartCounter = 2;
	/// <summary>
	/// -1 means nothing is pending. Any other value counts down once per play-mode Update.
	/// </summary>
	int doStartLinkedEventsInbound = -1;
	TemplateEvent[] doStartLinkedEventsArray = new TemplateEvent[]{};
	
	public override void Awake () {
		base.Awake ();
		color = new Color(1.0f, 180.0f / 255.0f, 120.0f / 255.0f, 0.5f);
		GetParentButtonIds ();
		if (updateCase) {
			interrupted = false;
		}
	}
	
	public virtual void GetParentButtonIds () {
		parentButtonIds = new string[]{};
		// Each TemplateEvent whose GameObject also holds a TemplateEventButton adds that button.
		// An object with several events therefore adds the same button more than once, and
		// repeated ids do not change later lookups.
		TemplateEvent[] _events = FindObjectsOfType<TemplateEvent>();
		TemplateEventButton[] templateEventButtons = new TemplateEventButton[]{};
		foreach(TemplateEvent _event1 in _events){
			TemplateEventButton templateEventButton = _event1.GetComponent<TemplateEventButton>();
			if(templateEventButton){
				templateEventButtons = templateEventButtons.Concat(new TemplateEventButton[]{templateEventButton}).ToArray();
			}
		}
		foreach(TemplateEventButton templateEventButton in templateEventButtons) {
			// Only the first TemplateEvent on the button's object is followed.
			if(IsEventParent(templateEventButton.GetComponent<TemplateEvent>())) {
				parentButtonIds = parentButtonIds.Concat(new string[]{templateEventButton.id}).ToArray();
			}
		}
	}
	
	public virtual bool IsStringInArray (string s,string[] array) {
		foreach(string str in array){
			if (str == s) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Walks linkedEvents depth first. An event with links is a parent if any path below it ends
	/// here; an event without links counts only if it sits on this GameObject. For button → A →
	/// this object, the result is true. Once a branch returns true, the || skips the remaining
	/// branches.
	/// </summary>
	public virtual bool IsEventParent (TemplateEvent eventReference) {
		if (eventReference.linkedEvents.Length > 0) {
			bool returnBool = false;
			foreach(TemplateEvent templateEvent in eventReference.linkedEvents){
				returnBool = returnBool || IsEventParent(templateEvent);
			}
			return returnBool;
		}
		return (eventReference.gameObject == gameObject);
	}
	
	public virtual void OnReady () {
		// Polling in Update stays off until this is called.
		ready = true;
	}
	
	public override void SetName () {
		// Writes directly to gameObject.name. For a ButtonState case with id myId and button id
		// btn1, the name is "[Case Global State] (ButtonState) myId btn1".
		gameObject.name = "[Case Global State] ";
		if (type != TemplateEventCaseGlobalStateType.None) {
			gameObject.name += "(" + type + ") ";
		}
		if(id != "") {
			gameObject.name += id + " ";
		}
		if (type == TemplateEventCaseGlobalStateType.ButtonState) {
			gameObject.name += buttonGlobalState.id;
		}
		details = "";
	}
	
	public override void Start () {
		base.Start ();
	}
	
	public override void SetLabel () {
		base.SetLabel ();
		
		SetButtonsLabel();
	}
	
	public virtual void SetButtonsLabel () {
		float posZ = 0;
		int i = 0;
		int j = 0;
		if (gizmoLabel) {
			if (type == TemplateEventCaseGlobalStateType.TemplateManager) {
				for (i = 0; i < templateManagerGlobalState.caseEvent.Length; i++) {
					posZ = (2 + i) * gizmoLabel.pixelSize * gizmoLabel.charY * -1;
					gizmoLabel.SetLabel(
						gameObject,
						templateManagerGlobalState.caseEvent[i].value + "",
						color,
						transform.rotation * new Vector3 (0, 0, posZ)
					);
				}
			} else if (type == TemplateEventCaseGlobalStateType.ProjectId) {
				for (i = 0; i < projectIdGlobalState.Length; i++) {
					posZ = (2 + i) * gizmoLabel.pixelSize * gizmoLabel.charY * -1;
					gizmoLabel.SetLabel(
						gameObject,
						projectIdGlobalState[i].id + "",
						color,
						transform.rotation * new Vector3 (0, 0, posZ)
					);
				}
			} else if (type == TemplateEventCaseGlobalStateType.Language) {
				for (i = 0; i < languageGlobalState.Length; i++) {
					posZ = (2 + i) * gizmoLabel.pixelSize * gizmoLabel.charY * -1;
					// Language rows join ids with commas and wrap them when negated: ids en and fr
					// with negateId give "! (en, fr)".
					string s = (languageGlobalState[i].negateId ? "! (" : "");
					for (j = 0; j < languageGlobalState[i].id.Length; j++) {
						s += languageGlobalState[i].id[j] + (j == languageGlobalState[i].id.Length - 1 ? "" : ", ");
					}
					s += (languageGlobalState[i].negateId ? ")" : "");
					gizmoLabel.SetLabel(
						gameObject,
						s + "",
						color,
						transform.rotation * new Vector3 (0, 0, posZ)
					);
				}
			} else {
				// Boolean types show two fixed rows, enabled then disabled, matching isEnabled and
				// isDisabled.
				posZ = 2 * gizmoLabel.pixelSize * gizmoLabel.charY * -1;
				gizmoLabel.SetLabel(
					gameObject,
					"enabled",
					color,
					transform.rotation * new Vector3 (0, 0, posZ)
				);
				posZ = 3 * gizmoLabel.pixelSize * gizmoLabel.charY * -1;
				gizmoLabel.SetLabel(
					gameObject,
					"disabled",
					color,
					transform.rotation * new Vector3 (0, 0, posZ)
				);
			}
		}
	}
	
	public override void Update () {
		base.Update ();
		if (Application.isPlaying) {
			//project id
			if ( projectIdLoaded == false && kData.dbinit != null && kJson.JsonContainsKey(kData.dbinit, "id")) {
				projectId = kJson.JsonToString(kData.dbinit["id"]);
				projectIdLoaded = true;
			}
			//check structure
			if (k.controlButtons.GetCurrentButton() != null) {
				// An empty parentButtonIds list lets polling run under any current button.
				bool isInParentButtonIds = IsStringInArray(k.controlButtons.GetCurrentButton().id, parentButtonIds) || parentButtonIds.Length == 0;
				if (updateCase && ready && isInParentButtonIds) {
					UpdateGlobalState();
				}
			}
			// Countdown with a count of 2: the next Update lowers it to 1, the one after lowers it
			// to 0, and the third starts the stored events, clears the array and leaves -1.
			if (doStartLinkedEventsInbound >= 0) {
				if (doStartLinkedEventsInbound == 0) {
					DoStartLinkedEvents(doStartLinkedEventsArray);
					doStartLinkedEventsArray =  new TemplateEvent[]{};
				}
				doStartLinkedEventsInbound--;
			}
		}
	}
	
	public virtual void UpdateGlobalState () {
		int i = 0;
		if (type == TemplateEventCaseGlobalStateType.TemplateManager) {
			for (i = 0; i < templateManagerGlobalState.caseEvent.Length; i++) {
				// The first case whose value equals the managed global state wins. Its events
				// start only when its index differs from the last one seen.
				if (templateManagerGlobalState.caseEvent[i].value == templateEventManager.globalStates[templateManagerGlobalState.index]) {
					if (i != lastTemplateManagerCaseIndex) {
						DoStartLinkedEvents(templateManagerGlobalState.caseEvent[i].events, doStartLinkedEventsStartCounter);
						lastTemplateManagerCaseIndex = i;
					}
					return;
				}
			}
			// No case matched, so the index is cleared and a return to any earlier value starts
			// its events again.
			lastTemplateManagerCaseIndex = -1;
		} else {
			// ProjectId and Language types also reach this branch, but GetGlobalState returns
			// false for them, so they never trigger here.
			bool globalState = GetGlobalState();
			if (globalState != lastGlobalState) {
				// Changes seen before kGlobals.sceneStarted are recorded in lastGlobalState
				// without starting any events.
				if (kGlobals.sceneStarted == true) {
					if (globalState == true) {
						DoStartLinkedEvents(isEnabled, doStartLinkedEventsStartCounter);
					} else {
						DoStartLinkedEvents(isDisabled, doStartLinkedEventsStartCounter);
					}
				}
				lastGlobalState = globalState;
			}
			
		}
	}
	
	public virtual bool GetGlobalState () {
		if (k.globals) {
			if (type == TemplateEventCaseGlobalStateType.Texts) {
				return kGlobals.texts;
			} else if (type == TemplateEventCaseGlobalStateType.Rotating) {
				return kGlobals.rotating;
			} else if (type == TemplateEventCaseGlobalStateType.Panning) {
				return kGlobals.panning;
			} else if (type == TemplateEventCaseGlobalStateType.ButtonState) {
				// A control button's state takes precedence over an icon with the same id. If
				// neither exists, the result is false.
				ControlButtonStruct button = k.controlButtons.GetButton(buttonGlobalState.id);
				ControlIconStruct icon = k.controlIcons.GetIcon(buttonGlobalState.id);
				if (button != null) {
					return button.state;
				}
				if (icon != null) {
					return icon.GetState();
				}
			}
		} else {
			Debug.LogWarning("no k.globals");
		}
		return false;
	}

	public override void StartEventSpecific (object[] _params) {
		int i = 0;
		// Cancels any pending start before scheduling a new one. This path does not update
		// lastGlobalState or lastTemplateManagerCaseIndex.
		doStartLinkedEventsInbound = -1;
		if (type == TemplateEventCaseGlobalStateType.TemplateManager) {
			for (i = 0; i < templateManagerGlobalState.caseEvent.Length; i++) {
				if (templateManagerGlobalState.caseEvent[i].value == templateEventManager.globalStates[templateManagerGlobalState.index]) {
					DoStartLinkedEvents(templateManagerGlobalState.caseEvent[i].events, doStartLinkedEventsStartCounter);
					return;
				}
			}
			// With no matching entry nothing is scheduled and no fallback runs; ProjectId and
			// Language behave the same way.
			return;
		}
		if (type == TemplateEventCaseGlobalStateType.ProjectId) {
			for (i = 0; i < projectIdGlobalState.Length; i++) {
				if (projectIdGlobalState[i].id == projectId) {
					DoStartLinkedEvents(projectIdGlobalState[i].events, doStartLinkedEventsStartCounter);
					return;
				}
			}
			return;
		}
		if (type == TemplateEventCaseGlobalStateType.Language) {
			for (i = 0; i < languageGlobalState.Length; i++) {
				// An entry matches when the current language id is in its list, or, with negateId,
				// when it is absent. With ids {en} and negateId set, fr matches and en does not.
				if (	(!languageGlobalState[i].negateId && kUtils.IsStringInArray(kData.language.id, languageGlobalState[i].id, true)) 
					||	(languageGlobalState[i].negateId && !kUtils.IsStringInArray(kData.language.id, languageGlobalState[i].id, true))
				) {
					DoStartLinkedEvents(languageGlobalState[i].events, doStartLinkedEventsStartCounter);
					return;
				}
			}
			return;
		}
		if (GetGlobalState()) {
			DoStartLinkedEvents(isEnabled, doStartLinkedEventsStartCounter);
		} else {
			DoStartLinkedEvents(isDisabled, doStartLinkedEventsStartCounter);
		}
	}
	
	public virtual void OnLanguageChanged (object[] _params) {
		int i = 0;
		// Only Language cases with updateCase react here. Each change schedules the first matching
		// entry, without comparing it to the previous match.
		if (updateCase && type == TemplateEventCaseGlobalStateType.Language) {
			for (i = 0; i < languageGlobalState.Length; i++) {
				if (	(!languageGlobalState[i].negateId && kUtils.IsStringInArray(kData.language.id, languageGlobalState[i].id, true)) 
					||	(languageGlobalState[i].negateId && !kUtils.IsStringInArray(kData.language.id, languageGlobalState[i].id, true))
				) {
					DoStartLinkedEvents(languageGlobalState[i].events, doStartLinkedEventsStartCounter);
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Schedules rather than starts. A new call replaces the pending array and restarts the
	/// countdown, so any set still waiting is dropped.
	/// </summary>
	public virtual void DoStartLinkedEvents (TemplateEvent[] linkedEvents, int delayUpdateCount) {
		doStartLinkedEventsArray = linkedEvents;
		doStartLinkedEventsInbound = delayUpdateCount;
	}
	
}
