/*
 * Holds one queued event start. Update starts the event once doStart is set and FreeToStart allows
 * it, then sets ended when the started event stops being active. For Button actions, StartEvent
 * first makes the matching control button current.
 */
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class TemplateEventManagerActionStruct {
	
	public bool doStart = false;
	
	public bool started = false;
	
	public bool ended = false;
	
	[FormerlySerializedAs("event")]
	public TemplateEvent templateEvent;
	
	public TemplateEventActionData templateEventActionData;
	
	public TemplateEventManagerActionStruct (TemplateEvent _event1, TemplateEventActionData _templateEventActionData, bool _doStart) {
		templateEvent = _event1;
		templateEventActionData = _templateEventActionData;
		doStart = _doStart;
	}

	public virtual void Update () {
		if (templateEvent) {
			if (doStart && FreeToStart ()) {
				StartEvent();
				
				// Clearing doStart keeps later frames from starting the event again.
				doStart = false;
				
				started = true;
			}
			// Once set, ended stays true; nothing here resets it.
			if (started && !templateEvent.IsActive()) {
				ended = true;
			}
		}
	}

	public virtual void StartEvent () {
		TemplateEventActionType tempType = templateEventActionData.type;
		if (tempType == TemplateEventActionType.Button) {
			ControlButtonStruct button = k.controlButtons.GetButton(templateEventActionData.id);
			// When no button matches the id, the current button is left unchanged.
			if (button != null) {
				k.controlButtons.SetCurrentButton(button);
			}
		}
		templateEvent.StartEvent(new object[]{true, null});
	}
	
	public virtual bool FreeToStart () {
		bool returnBool = true;
		// Starting waits while the camera manager has a current transition; with no camera manager
		// it is always free.
		if (k.cameraManager && k.cameraManager.GetCurrentTransition() != null) {
			returnBool = false;
		}
		return returnBool;
	}
	
}
