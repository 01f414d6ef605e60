using UnityEngine;
using System;

[Serializable]
public class TelriLiaRequestForFullScreenFunctionStruct :TelriLiaRequestFunctionStruct
{
	public int fullScreen;//Holds the value of the data,which has been sended by the TelriLia
	public TelriLiaRequestForFullScreenFunctionStruct(string jsonData)
	{
		this.jsonData = jsonData;
		name="OnRequestForFullScreen";
	}

	// Converts the string data into json and gets the value of OnRequestForFullScreen. 
	// If the data is not valid, the request is marked invalid
	// If the request is valid, then it will get the value of fullScreen into a separate variable. 
	// In the process of execution,  we call the OnRequestForFullScreen function 
	public override void ProcessRequest()
	{
		// The base parse fills json first. If it fails, isvalidRequest is false and the key checks
		// are skipped.
		base.ProcessRequest();
		if(isvalidRequest && !isProcessed)
		{
			if(kJson.JsonContainsKey(json,name) && kJson.JsonContainsKey(json[name],"fullScreen"))
			{
				jsonWrapper = json[name]["fullScreen"];
				// Only an integer is accepted. A boolean or a string for fullScreen makes the
				// request invalid.
				if(jsonWrapper.IsInt)
				{
					fullScreen=jsonWrapper.GetInt();
					// The parsed value is added to name, so PrintResult shows it.
					name+="(fullScreen="+fullScreen+")";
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
		// The request runs only when the service exists. Otherwise only executeCount changes.
		if(isvalidRequest && isProcessed && k.service)
		{
			k.service.OnRequestForFullScreen(fullScreen);
			isExecuted=true;
		}
	}
}
