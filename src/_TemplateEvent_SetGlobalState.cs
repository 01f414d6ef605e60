/*
 * An event that, when run, writes one integer into the globalStates array of the
 * TemplateEventManager found at Awake, at a configured index. The type field affects only the name
 * and details; the write happens for every type.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

[Serializable]
public class TemplateManagerGlobalState
{
	public int index = 0;
	public int value = 0;
}

[Serializable]
[ExecuteInEditMode]
public class TemplateEventSetGlobalState : TemplateEvent
{
	public TemplateManagerGlobalState templateManagerGlobalState = new TemplateManagerGlobalState();
	
	public TemplateEventCaseGlobalStateType type = TemplateEventCaseGlobalStateType.Value;
	
	private TemplateEventManager templateManager;
	
	public override void Awake() 
	{
		base.Awake();
		
		// Looked up once, at Awake, as the first TemplateEventManager found in the loaded scenes.
		templateManager = global::UnityEngine.Object.FindObjectOfType<TemplateEventManager>();
		
        color = new Color(85.0f / (float)byte.MaxValue, 140.0f / (float)byte.MaxValue, 140.0f / (float)byte.MaxValue, 0.5f);
    }

    public override void SetName()
	{
		base.gameObject.name = "[SetGlobalState] ";
		
		if(type != TemplateEventCaseGlobalStateType.Value)
		{
			// The type is shown in the name only when it differs from Value.
			base.gameObject.name += "(" + type + ") ";
		}
		
		base.gameObject.name += id;
		
		details = "";
		
		if(type == TemplateEventCaseGlobalStateType.TemplateManager)
		{
			details += "|";
			details += "  index: " + templateManagerGlobalState.index;
			details += "|";
			details += "  value: " + templateManagerGlobalState.value;
		}
	}
	
	public override void Start()
	{
		base.Start();
	}

    public override void Update()
    {
        base.Update();
    }
    
    public override void StartEvent()
	{
		base.StartEvent();
	}
	
	public override void StartEvent(object[] _params)
	{
		base.StartEvent(_params);
	}
	
	public override void StartEventSpecific(object[] _params)
	{
		RegisterEventStart();
		
		// A negative index or value means nothing is written. For example, index -1 leaves
		// globalStates unchanged.
		if(templateManagerGlobalState.index > -1 && templateManagerGlobalState.value > -1)
		{		
			templateManager.globalStates[templateManagerGlobalState.index] = templateManagerGlobalState.value;
		}
		
		RegisterEventEnd();
	}
}
