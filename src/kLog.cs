/*
 * Captures messages from Unity's console into one shared static list and renders them as text.
 * Nothing is recorded until RegisterLogCallback subscribes HandleLog to
 * Application.logMessageReceived. HandleLog then turns each received message into a LogStruct,
 * appends it, and forwards it to the service events. GetString joins the stored entries whose type
 * is in a filter, one entry per line.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[System.Serializable]
public class LogStruct
{
	public string logString;
	public string stackTrace;
	public System.DateTime time;
	public LogType type = LogType.Log;
	
	// Create string from log
	public virtual string ToString(bool withStackTrace)
	{
		string result = "";
		
		result = logString;
		// The trace is added on its own line only when it is requested and is not blank.
		if(withStackTrace && stackTrace.Trim() != "")
		{
			result += "\n" + stackTrace;
		}
		
		return result;
	}
}

// ------------------ //
// Class Declaration  //
// ------------------ //

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Log/Log")]

// Log data from Unity console
public class kLog : kAsset
{
	/// <summary>
	/// Static, so every kLog instance shares one list, and Awake or Clear on any instance empties
	/// it for all of them.
	/// </summary>
	public static List<LogStruct> log = new List<LogStruct>();

	public virtual void Awake()
	{
		log.Clear();
	}

	public virtual void Clear()
	{
		log.Clear();
	}	

	// Create/Register log handle
	public virtual void RegisterLogCallback()
	{
		Application.logMessageReceived += HandleLog;
	}
	
	// Get log string
	public virtual string GetString(bool withStackTrace)
	{		
		return GetString(new LogType[]{LogType.Log,LogType.Warning,LogType.Error,LogType.Exception,LogType.Assert},withStackTrace);
	}
	
	// Get log string with filter
	public virtual string GetString(LogType[] filter, bool withStackTrace)
	{
		string result = "";
		
		for(int i = 0; i < log.Count; i++)
		{
			LogStruct logObject = log[i];			
			// Array.IndexOf returns -1 when the entry's type is not in the filter, so that entry
			// is skipped. Each kept entry ends with a newline, the last one included.
			if(Array.IndexOf(filter,logObject.type) > -1)
				result = result + logObject.ToString(withStackTrace) + "\n";
		}
		
		return result;
	}
	
	// Check if log type exists in array
	public virtual bool IsLogTypeInArray(LogType logType, LogType[] array)
	{				
		for(int i = 0; i < array.Length; i++)
		{
			if(logType == array[i])
				return true;
		}
		
		return false;
	}	

	void HandleLog (string logString, string stackTrace, LogType type) {
		LogStruct logStruct = new LogStruct();
		logStruct.logString = logString;
		logStruct.stackTrace = stackTrace;
		logStruct.time = System.DateTime.Now;
		logStruct.type = type;
		
		log.Add (logStruct);		
		
		// Listeners receive the message text without its trace as the first argument and the raw
		// trace as the second.
		kService.events.DoLogChanged(logStruct.ToString(false),stackTrace);
	}
}
