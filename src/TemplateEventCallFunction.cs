/*
 * Sends configured messages to a target GameObject when the event runs. Each callFunction entry
 * names a method and holds typed parameter arrays. StartEventSpecific flattens each entry into one
 * object array, in the fixed order bool, int, float, string, GameObject, and sends it with
 * SendMessage. SetName lists the same entries in the same order in details for display.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class TemplateEventCallFunction : TemplateEvent
{
	/// <summary>
	/// Each entry becomes one SendMessage call, and entries run in array order.
	/// </summary>
	public TemplateEventWindowSettingsFunction[] callFunction = new TemplateEventWindowSettingsFunction[0]; 
	public GameObject target;
	
	public override void Awake ()
	{
		base.Awake();

		color = new Color(float.PositiveInfinity, 1f, 0.117647058823529f, 0.5f);
	}
	
	public override void SetName ()
	{
		int i = 0;
		int j = 0;

		// The id follows an extra space, so the name reads "[CallFunction]  " followed by the id,
		// even when id is empty.
		name = "[CallFunction] ";
		name += " " + id;

		details = "";
		if(callFunction.Length > 0)
		{
			for(i = 0; i < callFunction.Length; i++)
			{
				// Each entry adds a segment such as |call Function: Open [ true 3 0.5 "a" Door ],
				// grouping parameters by type in the order StartEventSpecific sends them.
				details = details + "|call Function: " + callFunction[i].functionName + " ";
				details = details + "[ ";
				for(j = 0; j < callFunction[i].booleanParameters.Length; j++)
				{
					details = details + (callFunction[i].booleanParameters[j] ? "true " : "false ");
				}
				for(j = 0; j < callFunction[i].intParameters.Length; j++)
				{
					details = details + callFunction[i].intParameters[j] + " ";
				}
				for(j = 0; j < callFunction[i].floatParameters.Length; j++)
				{
					details = details + callFunction[i].floatParameters[j] + " ";
				}
				for(j = 0; j < callFunction[i].stringParameters.Length; j++)
				{
					details = details + "\"" + callFunction[i].stringParameters[j] + "\" ";
				}
				for(j = 0; j < callFunction[i].gameObjectParameters.Length; j++)
				{
					// A null entry in gameObjectParameters is listed as null instead of by name.
					details = details + (callFunction[i].gameObjectParameters[j] ? callFunction[i].gameObjectParameters[j].name : "null") + " ";
				}
				details = details + "]";
			}
		}
	}

	public override void Start ()
	{
		base.Start();
	}
	
	public override void Update ()
	{
		base.Update();
	}
	
	public override void StartEvent ()
	{
		base.StartEvent();
	}
	
	public override void StartEvent (object[] _params)
	{
		base.StartEvent(_params);
	}
	
	public override void StartEventSpecific (object[] param)
	{
		int i = 0;
		int j = 0;

		// Start and end are registered around the calls even when target is missing, so the event
		// still completes without sending anything.
		RegisterEventStart();
		
		if(target)
		{
			for(i = 0; i < callFunction.Length; i++)
			{
				// All parameters of one entry go into a single array grouped by type: bools, then
				// ints, floats, strings and GameObjects. With two ints 1 and 2 and the string "x",
				// the array is {1, 2, "x"}.
				object[] parameters = new object[0];
				for(j = 0; j < callFunction[i].booleanParameters.Length; j++)
				{
					parameters = parameters.Concat(new object[] {callFunction[i].booleanParameters[j]}).ToArray();
				}
				for(j = 0; j < callFunction[i].intParameters.Length; j++)
				{
					parameters = parameters.Concat(new object[] {callFunction[i].intParameters[j]}).ToArray();
				}
				for(j = 0; j < callFunction[i].floatParameters.Length; j++)
				{
					parameters = parameters.Concat(new object[] {callFunction[i].floatParameters[j]}).ToArray();
				}
				for(j = 0; j < callFunction[i].stringParameters.Length; j++)
				{
					parameters = parameters.Concat(new object[] {callFunction[i].stringParameters[j]}).ToArray();
				}
				for(j = 0; j < callFunction[i].gameObjectParameters.Length; j++)
				{
					parameters = parameters.Concat(new object[] {callFunction[i].gameObjectParameters[j]}).ToArray();
				}
				// The receiving method gets the whole array as its single argument and must unpack
				// it by position. DontRequireReceiver means a target without that method raises no
				// error.
				target.SendMessage(callFunction[i].functionName, parameters, SendMessageOptions.DontRequireReceiver);
			}
		}
			
		RegisterEventEnd();
	}
}
