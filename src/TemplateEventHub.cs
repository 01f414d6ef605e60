/*
 * A TemplateEvent variant with a semi-transparent yellow-green color and a name of "[Hub]" plus
 * its id; starting it registers a start and an end with no work between them.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class TemplateEventHub : TemplateEvent {
	
	public override void Awake () {
		base.Awake ();
		color = new Color(162.0f/255.0f, 222.0f/255.0f, 0.0f, 0.5f);
	}
	
	public override void SetName () {
		gameObject.name = "[Hub] ";
		gameObject.name += " " + id;
		details = "";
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
		
		RegisterEventEnd();
	}
	
}
