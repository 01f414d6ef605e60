/*
 * Settings for the TemplateManager case type; index selects which
 * templateEventManager.globalStates entry the caseEvent values are compared with.
 */
using UnityEngine;

[System.Serializable]
public class TemplateEventCaseGlobalStateManager
{
	public int index;
	
	public TemplateEventCaseGlobalStateCase[] caseEvent = new TemplateEventCaseGlobalStateCase[0] {};
	
	[HideInInspector]
	public int value;					
	[HideInInspector]
	public int lastValue;
}
