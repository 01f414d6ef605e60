using UnityEngine;
using System;
using Debug = RenderSharp.Debug;

[Serializable]
public class TelriLiaRequestFunctionStruct :TelriLiaFunctionStruct
{
	public bool isProcessed;	//Wheter the data has been processed
	public bool isExecuted;		//Wheter the data has been executed
	public int executeCount;	//How many times the function has been executed

	protected LitJson.JsonData json;			//Holds all the data,which has been sended by the TelriLia
	protected LitJson.IJsonWrapper jsonWrapper;	//Holds the value of the data,which has been sended by the TelriLia

	public bool isvalidRequest = true;  //wheter the request[n] is valid

	//This function parses the json text of the request
	public virtual void ProcessRequest()
	{
		// If the data has not been processed yet, and the jsonData is not empty, try to process the data.
		if(!isProcessed)
		{
			try
			{
				// A null jsonData passes this check and reaches the parser, and any exception
				// there is caught below.
				if(jsonData!="")
				{
					json = LitJson.JsonMapper.ToObject<LitJson.JsonData>(jsonData);
				}
				else
				{					
					isvalidRequest=false;
					Debug.Log("FIGYELEM: Üresen hívott TelriLiaRequestFunctionStruct");
				}
			}
			catch(Exception KeyNotFound)
			{
				Debug.Log(KeyNotFound);
				Debug.Log(jsonData);
				isvalidRequest=false;
			}
		}
	}

	// Counts how many times the request has been executed
	public virtual void ExecuteRequest()
	{
		// The counter goes up on every call, even when a subclass then declines to run the
		// request.
		executeCount++;
	}

	// This function prints the information of the RequestCall to the console using a Debug.Log
	public virtual void PrintResult()
	{
		Debug.Log(name+"\nisProcessed: "+isProcessed+" isExecuted: "+isExecuted+" isvalidRequest: "+isvalidRequest);
	}
}
