/*
 * Handles an OnRequestForUpdateState request that carries no values. Processing only checks that
 * the key is present. Execution passes kData.dbinit to k.service.SendServiceStateToTelriLia.
 */
using UnityEngine;
using System;

[Serializable]
public class TelriLiaRequestForUpdateStateFunctionStruct :TelriLiaRequestFunctionStruct
{
	public TelriLiaRequestForUpdateStateFunctionStruct(string jsonData)
	{
		this.jsonData = jsonData;
		name="OnRequestForUpdateState";
	}

	public override void ProcessRequest()
	{
		base.ProcessRequest();
		if(isvalidRequest && !isProcessed)
		{
			if(kJson.JsonContainsKey(json,name))
			{
				isProcessed=true;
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
		// If k.service is unset, this is skipped and isExecuted stays false.
		if(isvalidRequest && isProcessed && k.service)
		{
			k.service.SendServiceStateToTelriLia(kData.dbinit);
			isExecuted=true;
		}
	}
}
