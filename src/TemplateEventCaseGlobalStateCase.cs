/*
 * Case entries for TemplateEventCaseGlobalState: a project id, a language id list with optional
 * negation, or an integer global-state value, each paired with the events to start when it
 * matches.
 */
using UnityEngine;


[System.Serializable]
public class TemplateEventCaseGlobalStateProjectId
{
	public string id;
	public TemplateEvent[] events = new TemplateEvent[0] {};
}

[System.Serializable]
public class TemplateEventCaseGlobalStateLanguage
{
	public bool negateId = false;
	public string[] id = new string[0] {};
	public TemplateEvent[] events = new TemplateEvent[0] {};
}

[System.Serializable]
public class TemplateEventCaseGlobalStateCase
{
	public int value;
	public TemplateEvent[] events = new TemplateEvent[0] {};
}
