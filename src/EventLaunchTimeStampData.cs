/*
 * Pairs a float time stamp with the TemplateEvent it belongs to, as a serializable record.
 */
using UnityEngine;

[System.Serializable]
public class EventLaunchTimeStampData {
	
	public float eventLaunchTimeStamp;
	public TemplateEvent templateEvent;
	
	public EventLaunchTimeStampData(float eventLaunchTimeStamp, TemplateEvent templateEvent){
		this.eventLaunchTimeStamp = eventLaunchTimeStamp;
		this.templateEvent = templateEvent;
	}
	
}
