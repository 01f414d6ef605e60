/*
 * Reads an integer skinSize from an OnRequestForSkinResize request. When the request is valid and
 * processed, it passes that value as a float to k.service.OnRequestForSkinResize.
 */
using UnityEngine;
using System;

[Serializable]
public class TelriLiaRequestForSkinResizeFunctionStruct :TelriLiaRequestFunctionStruct
{
	public float skinSize;	//Size of the skin
	public TelriLiaRequestForSkinResizeFunctionStruct(string jsonData)
	{
		this.jsonData = jsonData;
		name="OnRequestForSkinResize";
	}

	public override void ProcessRequest()
	{
		base.ProcessRequest();
		if(isvalidRequest && !isProcessed)
		{
			if(kJson.JsonContainsKey(json,name) && kJson.JsonContainsKey(json[name],"skinSize"))
			{
				jsonWrapper = json[name]["skinSize"];
				// Only integer JSON values pass this check. A fractional number such as 1.5 fails
				// it and makes the request invalid.
				if(jsonWrapper.IsInt)
				{
					skinSize=(float)jsonWrapper.GetInt();
					name+="(skinSize="+skinSize+")";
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
		if(isvalidRequest && isProcessed && k.service)
		{
			k.service.OnRequestForSkinResize(skinSize);
			isExecuted=true;
		}
	}
}
