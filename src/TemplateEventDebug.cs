/*
 * A TemplateEvent variant that, when started, logs its object name and text as a warning between
 * registering the event's start and its end.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class TemplateEventDebug : TemplateEvent {

	public string text = "";
	
	public override void Awake () {
		base.Awake ();
		// Semi-transparent magenta, set after base Awake so it replaces any color assigned there.
		color = new Color(1.0f, 0.0f, 1.0f, 0.5f);
	}
	
	public override void SetName () {
		// With id 3 the name becomes "[Debug]  3", with two spaces, because the prefix already
		// ends in one.
		gameObject.name = "[Debug] ";
		gameObject.name += " " + id;
		details = "";
		// Details stay empty unless text is set.
		if(text != "") {
			details += "|  " + text;
		}
	}
	
	public override void Start () {
		base.Start ();
	}
	
	public override void Update () {
		base.Update ();
	}
	
	public override void StartEvent () {
		base.StartEvent ();
	}

	public override void StartEvent (object[] _params) {
		base.StartEvent (_params);
	}
		
	public override void StartEventSpecific (object[] _params) {
		RegisterEventStart();
		
		Debug.LogWarning(gameObject.name + " " + text);
		
		RegisterEventEnd();
	}
	
}
