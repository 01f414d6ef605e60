using UnityEngine;
using System;

[Serializable]
public class ControlButtonEvents : MonoBehaviour {

	[HideInInspector]
	public string additionalProperties;
	private VirtualCameraMenu virtualCameraMenu;
	private int controlButtonEventId = -1;
	private bool isControlButtonEvent = true;
	public ControlButtonEventStruct[] controlButtonEvents = new ControlButtonEventStruct[0];

	public virtual void Awake () {
		// When no VirtualCameraMenu exists, the Do methods later fail on followY.
		virtualCameraMenu = FindObjectOfType<VirtualCameraMenu>();	
		if(virtualCameraMenu != null){
			virtualCameraMenu.SetControlButtonEvents(this);
		}
	}

	//gets if it has a next event
	public virtual bool HasNextEvent () {
		int i = 0;
		bool hasNext = false;

				// Every entry whose buttonId matches the current button is checked, so one match
				// with room left is enough to report a next event.
				for(i = 0; i < controlButtonEvents.Length; i++) {
					if(kUtils.StringsEqual(controlButtonEvents[i].buttonId, k.controlButtons.GetCurrentButton().id) && controlButtonEventId < controlButtonEvents[i].templateEvents.Length-1){
						hasNext = true;
					}
				}

		return hasNext;
	}

	//goes onto the next event after this event
	public virtual void DoNextEvent () {
		int i = 0;
		// Stepping forward clears the control-button flag until OnControlButtonClick sets it
		// again.
		isControlButtonEvent = false;
			
				for(i = 0; i < controlButtonEvents.Length; i++) {
					if(kUtils.StringsEqual(controlButtonEvents[i].buttonId, k.controlButtons.GetCurrentButton().id)){
						// The index is shared by all matching entries, so two entries for the same
						// button would each advance it within one call.
						controlButtonEventId++;
						// With the index at -1 after a click, the first call here starts template
						// event 0.
						controlButtonEvents[i].templateEvents[controlButtonEventId].SendMessage("StartEvent", new object[] { true, null}, SendMessageOptions.DontRequireReceiver);
					}
				}

		virtualCameraMenu.followY = true;	
	}

	//gets if it has a previous event
	public virtual bool HasPreviousEvent () {
		int i = 0;
		bool hasPrevious = false;

				for(i = 0; i < controlButtonEvents.Length; i++) {
					// The index must be above 0 so that stepping back still lands on index 0 or
					// higher.
					if(kUtils.StringsEqual(controlButtonEvents[i].buttonId, k.controlButtons.GetCurrentButton().id) && controlButtonEventId > 0){
						hasPrevious = true;
					}
				}

		return hasPrevious;
	}

	//goes onto the previous event after this event
	public virtual void DoPreviousEvent () {
		int i = 0;

				for(i = 0; i < controlButtonEvents.Length; i++) {
					if(kUtils.StringsEqual(controlButtonEvents[i].buttonId, k.controlButtons.GetCurrentButton().id)){
						// The index is stepped back before use, so from 2 the event at index 1 is
						// started.
						controlButtonEventId--;
						controlButtonEvents[i].templateEvents[controlButtonEventId].SendMessage("StartEvent", new object[] { true, null}, SendMessageOptions.DontRequireReceiver);
					}
				}

		virtualCameraMenu.followY = true;	
	}

	//sets whether this is a control button event or not
	public virtual void SetControlButtonEvent (bool _state) {
		isControlButtonEvent = _state;
	}

	//returns whether this is a control button event or not
	public virtual bool IsControlButtonEvent () {
		return isControlButtonEvent;
	}

	//starts a control button event
	public virtual void OnControlButtonClick (object[] _params) {
		//sets it to -1 so the first goto onto index 0
		controlButtonEventId = -1;

		//marks this as a control button event again
		SetControlButtonEvent(true);
	}
}
