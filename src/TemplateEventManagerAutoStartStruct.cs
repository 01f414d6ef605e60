/*
 * A serializable entry naming an event plus an auto-start type and timing. The overloaded
 * constructors fill these fields in order and leave the rest at their defaults.
 */
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class TemplateEventManagerAutoStartStruct {
	
	[FormerlySerializedAs("event")]
	public TemplateEvent templateEvent;
	
	public TemplateEventManagerAutoStartType type;
	
	public TemplateEventManagerAutoStartTiming timing;

	/// <summary>
	/// Leaves all three fields at their defaults.
	/// </summary>
	public TemplateEventManagerAutoStartStruct () {
	}

	public TemplateEventManagerAutoStartStruct (TemplateEvent _event1) {
		templateEvent = _event1;
	}
	
	public TemplateEventManagerAutoStartStruct (TemplateEvent _event1, TemplateEventManagerAutoStartType _type) {
		templateEvent = _event1;
		type = _type;
	}
	
	public TemplateEventManagerAutoStartStruct (TemplateEvent _event1, TemplateEventManagerAutoStartType _type, TemplateEventManagerAutoStartTiming _timing) {
		templateEvent = _event1;
		type = _type;
		timing = _timing;
	}
	
}
