using UnityEngine;

/// <summary>
/// Starts or stops a game through a LogicControl: its queue, a logic by index, a queue given here
/// (gameQueue, e.g. "2,0,2") or the logic given by reference; ExitLogic ends the current logic.
/// Without logicControl set, the first LogicControl of the scene is used.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class TemplateEventLogicControl : TemplateEvent
{
	public LogicControl logicControl;

	public TemplateEventLogicActionType actionType = TemplateEventLogicActionType.None;

	public int logicIndex;

	public string gameQueue = "";

	public Logic logicReference;

	override public void Awake()
	{
		base.Awake();

		color = new Color(255.0F/255.0F, 200.0F/255.0F, 100.0F/255.0F, 0.5F);
	}

	override public void SetName()
	{
		name = "[Logic Control] " + id;

		details = "|  " + actionType;

		if(actionType == TemplateEventLogicActionType.StartLogicByIndex)
		{
			details += " " + logicIndex;
		}
		else if(actionType == TemplateEventLogicActionType.StartSpecificQueue)
		{
			details += " " + gameQueue;
		}
		else if(actionType == TemplateEventLogicActionType.StartLogicByReference && logicReference)
		{
			details += " " + logicReference.name;
		}
	}

	virtual public LogicControl GetLogicControl()
	{
		if(!logicControl)
		{
			logicControl = (LogicControl) FindObjectOfType(typeof(LogicControl));
		}

		return logicControl;
	}

	override public void StartEventSpecific(object[] _params)
	{
		RegisterEventStart();

		LogicControl control = GetLogicControl();

		if(control)
		{
			switch(actionType)
			{
				case TemplateEventLogicActionType.StartQueue:
					control.DoStartQueue();
					break;
				case TemplateEventLogicActionType.ExitLogic:
					control.DoEndLogic();
					break;
				case TemplateEventLogicActionType.StartLogicByIndex:
					control.DoStartLogicByIndex(logicIndex);
					break;
				case TemplateEventLogicActionType.StartSpecificQueue:
					control.gameQueue = gameQueue;
					control.DoStartQueue();
					break;
				case TemplateEventLogicActionType.StartLogicByReference:
					for(int i=0; i<control.logics.Length; i++)
					{
						if(control.logics[i] == logicReference)
						{
							control.DoStartLogicByIndex(i);
							break;
						}
					}
					break;
			}
		}

		RegisterEventEnd();
	}
}
