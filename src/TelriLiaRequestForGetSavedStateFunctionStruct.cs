/*
 * Reads a string "state" value from an incoming OnGetSavedState request and logs it.
 * ProcessRequest must run before ExecuteRequest, because execution requires isProcessed.
 */
using UnityEngine;
using System;
using Debug = RenderSharp.Debug;

[Serializable]
public class TelriLiaRequestForGetSavedStateFunctionStruct :TelriLiaRequestFunctionStruct
{
	private string state; //The name of the current state view

	public TelriLiaRequestForGetSavedStateFunctionStruct(string jsonData)
	{
		state="";
		this.jsonData = jsonData;
		name="OnGetSavedState";
	}

	public override void ProcessRequest()
	{
		base.ProcessRequest();
		if(isvalidRequest && !isProcessed)
		{
			// name is the JSON key here, so it is read before the suffix is added below. A missing
			// key or a non-string value makes the request invalid.
			if(kJson.JsonContainsKey(json,name) && kJson.JsonContainsKey(json[name],"state"))
			{
				jsonWrapper = json[name]["state"];
				if(jsonWrapper.IsString)
				{
					state=jsonWrapper.GetString();
					name+="(state="+state+")";
					isProcessed=true;
				}
				else
				{
					isvalidRequest=false;
				}
			}
			else
			{
				isvalidRequest=false;
			}
		}
	}

	public override void ExecuteRequest()
	{
		base.ExecuteRequest();
		if(isvalidRequest && isProcessed)
		{
			Debug.Log("THE STATE: "+state);
		}
	}
}
