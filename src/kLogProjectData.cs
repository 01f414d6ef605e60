/*
 * Builds an indented, JSON-like text report about a Unity project: scene and project names,
 * versions, counts, thumbnails, cameras and external components. Each struct's GetLogString
 * gathers its fields as ProjectLogStringLineData pairs and writes them one per line, tab-indented
 * by depth. The constructors of those pairs already format the quoted key and the value text.
 * UnityLogDataStruct nests camera and component blocks two levels deeper than its own depth.
 * LogProjectDataEdit holds flags for starting, collecting and sending this data.
 */
using UnityEngine;
using System.Linq;
using Linq = System.Linq.Enumerable;

[System.Serializable]
public class ComponentLogStruct
{
	public string version = "";
	public string md5 = "";
	
	[HideInInspector]
	public string name;
	
	public string componentName;	
	public bool assetComponent = false;	
	public bool windowComponent = false;	
	public bool mainTemplateComponent = false;	
	public bool miscComponent = false;
	
	public int fileSize = 0;
	public string scriptPath;
	
	/// <summary>
	/// Writes "componentName":{ followed by one key:value line per entry, with commas after all but
	/// the last, then a closing brace. The outer lines get depth tabs and the entries get one more
	/// tab. For example, depth 2 and the name Foo give two tabs before "Foo":{ and three tabs
	/// before each entry.
	/// </summary>
	public virtual string GetLogString(int depth)
	{
		int i = 0;
		string depthString = "";
		
		for(i = 0; i < depth; i++)
		{
			depthString+="\t";
		}
	
		// Each Concat followed by ToArray makes a new array one element longer, so the order of
		// these calls is the order of the output lines.
		ProjectLogStringLineData[] lineData = new ProjectLogStringLineData[0];
		
		lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("assetComponent",assetComponent)}).ToArray();
		lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("windowComponent",windowComponent)}).ToArray();
		lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("mainTemplateComponent",mainTemplateComponent)}).ToArray();
		lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("miscComponent",miscComponent)}).ToArray();
		lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("version",version)}).ToArray();
		
		// Path and file size are written only when a script path is set, and backslashes in the
		// path are written as forward slashes.
		if(!string.IsNullOrEmpty(scriptPath))
		{
			lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("scriptPath",scriptPath.Replace("\\","/"))}).ToArray();
			lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("fileSize",fileSize)}).ToArray();
		}
		
		string result = "";
		
		// An empty name yields an empty string instead of a block. A null name is not equal to "",
		// so it still yields a block with an empty quoted key.
		if(componentName != "")
		{
			result = result + depthString + "\"" + componentName + "\":{\n";
			
			for(i = 0; i < lineData.Length; i++)
			{
				result = result + depthString + "\t" + lineData[i].GetKey() + ":" + lineData[i].GetValue();
				
				if(i < lineData.Length - 1)
					result = result + ",";
				result = result + "\n";
			}
			result = result + depthString + "}";
		}		
		
		return result;
	}
}

[System.Serializable]
public class CameraLogStruct
{
	public string cameraName;
	
	public string cameraType;
	public bool animated = false;
	
	/// <summary>
	/// Uses the same layout as the component block, but it is always written, even when the camera
	/// name is empty.
	/// </summary>
	public virtual string GetLogString(int depth)
	{
		int i = 0;
		string depthString = "";
		
		for(i = 0; i < depth; i++)
		{
			depthString+="\t";
		}
		
		ProjectLogStringLineData[] lineData = new ProjectLogStringLineData[0];
		
		lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("cameraType",cameraType)}).ToArray();
		lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("animated",animated)}).ToArray();
		
		string result = "";
		
		result = result + depthString + "\"" + cameraName + "\":{\n";
		
		for(i = 0; i < lineData.Length; i++)
		{
			result = result + depthString + "\t" + lineData[i].GetKey() + ":" + lineData[i].GetValue();
			
			if(i < lineData.Length - 1)
				result = result + ",";
			result = result + "\n";
		}
		result = result + depthString + "}";
		
		return result;
	}
}

[System.Serializable]
public class UnityLogDataStruct
{	
	public ComponentLogStruct[] externalComponents = new ComponentLogStruct[0];
	
	public string userName;
	public string machineName;	
	public string sceneName;
	public string projectName;
	public string version;
	
	public string velletiaVersion;
	
	public int text2D = 0;
	public int text3D = 0;
	
	public int sound = 0;
	public int externalAudio = 0;
	public int externalMusic = 0;
	
	public string[] thumbnails = new string[0];
	public string[] dragAndDropObjects = new string[0];
	
	public CameraLogStruct[] cameras = new CameraLogStruct[0];
	
	/// <summary>
	/// Writes the whole report as one block wrapped in braces. The scalar and array fields come
	/// first, then the "cameras" group, then the "externalComponents" group. The outer braces sit
	/// at depth tabs, and everything inside sits one tab deeper.
	/// </summary>
	public virtual string GetLogString(int depth)
	{
		int i = 0;
		string depthString = "";
		string depthString2 = "";
		
		for(i = 0; i < depth; i++)
		{
			depthString+="\t";
		}
		
		// One tab deeper than the block's braces; used for field lines and group keys.
		depthString2 = depthString + "\t";
		
		string result = "";
		
		ProjectLogStringLineData[] lineData = new ProjectLogStringLineData[0];
		
		lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("sceneName",sceneName)}).ToArray();
		lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("projectName",projectName)}).ToArray();
		lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("version",version)}).ToArray();
		lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("velletiaVersion",velletiaVersion)}).ToArray();
		
		lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("text2D",text2D)}).ToArray();
		lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("text3D",text3D)}).ToArray();
		
		lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("externalAudio",externalAudio)}).ToArray();
		lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("externalMusic",externalMusic)}).ToArray();
		
		lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("thumbnails",thumbnails)}).ToArray();
		lineData = Linq.Concat(lineData,new ProjectLogStringLineData[]{new ProjectLogStringLineData("dragAndDropObjects",dragAndDropObjects)}).ToArray();
		
		result = result + depthString + "{\n";
		
		for(i = 0; i < lineData.Length; i++)
		{
			result = result + depthString2 + lineData[i].GetKey() + ":" + lineData[i].GetValue();
			
			// Unlike the other writers, this adds the newline only after lines that are not last.
			// The last field therefore ends bare, and the ",\n" below supplies both its separator
			// and its line break before "cameras".
			if(i < lineData.Length - 1)
			{
				result = result + ",";
				result = result + "\n";
			}
		}
		
		result = result + ",\n";		
		
		// Add camera list
		result = result + depthString2 + "\"cameras\":{\n";
		
		for(i = 0; i < cameras.Length; i++)
		{
			// Entries get depth + 2, which puts them one tab inside the "cameras" line at depth +
			// 1. With depth 0, the cameras key has one tab, each camera name two tabs, and its
			// fields three.
			result = result + cameras[i].GetLogString(depth + 2);
			
			if(i < cameras.Length - 1)
				result = result + ",";
			result = result + "\n";
		}
		
		result = result + depthString2 + "}" ;
		
		result = result + ",\n";		
			
		// Add external component list
		result = result + depthString2 + "\"externalComponents\":{\n";
		
		for(i = 0; i < externalComponents.Length; i++)
		{
			result = result + externalComponents[i].GetLogString(depth + 2);
			
			if(i < externalComponents.Length - 1)
				result = result + ",";
			result = result + "\n";
		}
		
		// Both the group and the outer block close with a newline, so the report ends with "}\n".
		result = result + depthString2 + "}\n";
		
		result = result + depthString + "}\n";
		
		return result;
	}
}

[System.Serializable]
public class ProjectLogStringLineData
{
	public string key;
	public string value;
	
	/// <summary>
	/// Holds one key and one value that are already formatted as text. The key is always quoted.
	/// Whether the value is quoted depends on which constructor ran: a string is wrapped in double
	/// quotes exactly as given, and a null one becomes "".
	/// </summary>
	public ProjectLogStringLineData(string key, string value)
	{
		this.key = "\"" + key + "\"";
		this.value = "\"" + value + "\"";
	}
	
	/// <summary>
	/// Formats the array as ["a", "b"], with ", " between items; an empty array gives [].
	/// </summary>
	public ProjectLogStringLineData(string key, string[] value)
	{
		int i = 0;
		
		this.key = "\"" + key + "\"";
		this.value = "[";
		
		for(i = 0; i < value.Length; i++)
		{
			this.value = this.value + "\"" + value[i] + "\"";
			
			if(i < value.Length - 1)
				this.value = this.value + ", ";
		}
		
		this.value = this.value + "]";
	}
	
	/// <summary>
	/// Writes lowercase true or false without quotes, unlike bool.ToString, which gives True or
	/// False.
	/// </summary>
	public ProjectLogStringLineData(string key, bool value)
	{
		this.key = "\"" + key + "\"";
		this.value = value ? "true" : "false";
	}
	
	/// <summary>
	/// Numbers are written without quotes, using their default ToString text.
	/// </summary>
	public ProjectLogStringLineData(string key, int value)
	{
		this.key = "\"" + key + "\"";
		this.value = value.ToString();
	}
	
	public ProjectLogStringLineData(string key, float value)
	{
		this.key = "\"" + key + "\"";
		this.value = value.ToString();
	}
	
	public virtual string GetKey()
	{
		return this.key;
	}
	
	public virtual string GetValue()
	{
		return this.value;
	}
}

// ------------------ //
// Class Declaration  //
// ------------------ //

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Log/LogProjectData")]

[ExecuteInEditMode]
public class kLogProjectData : kAsset
{
}

/// <summary>
/// Serializable request flags plus a script name, covering start, data collection, local or web
/// sending, script download and automatic sending.
/// </summary>
[System.Serializable]
public class LogProjectDataEdit
{
	public bool doStart = false;
	
	public bool doCollectData = false;
	
	public string scriptName = "";
	
	public bool doSend = false;
	public bool doSendLocal = false;
	public bool doSendWeb = false;
	public bool doDownloadScript = false;	
	
	public bool autoSend = false;
}
