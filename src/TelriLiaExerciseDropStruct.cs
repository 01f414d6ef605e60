using UnityEngine;
using System;

[Serializable]
public class TelriLiaExerciseDropStruct : TelriLiaFunctionStruct
{
	public string exerciseType;		// Type of the exercisse. This speciffies the way in wich it will appear in the TelriLia
	public string imageData;		// Image URLs, which will be used by the TelriLia exercise page
	public string stateData;		// State data of the exercisse
	public string targetTool;	// the name of the tool, who will get the call
	
	//Constructor of the class
	public TelriLiaExerciseDropStruct(string _imageData, string _exerciseType, string _stateData, string _targetTool)
	{
		exerciseType = _exerciseType;
		imageData = _imageData;
		stateData = _stateData;
		targetTool= _targetTool;
		name = PrintFunction();
		jsonData = CreateJson();
		parameters = CreateParameters();
	}

	//Creates the parameter array
	public virtual object[] CreateParameters()
	{
		object[] par;
		// With no target tool there are four parameters. Any other value adds a fifth, which
		// carries the value of the targetTool field.
		if (string.IsNullOrEmpty(targetTool))
		{
			par = new string[4] {
			"exerciseDrop",
			"imageData="+imageData,
			"exerciseType="+exerciseType,
			"stateData="+stateData
		};
			return par;
		}
		par = new string[5] {
			"exerciseDrop",
			"imageData="+imageData,
			"exerciseType="+exerciseType,
			"stateData="+stateData,
			"targetTool="+targetTool
		};
		return par;
	}

	//Returns the description of the function
	public override string PrintFunction()
	{
		base.PrintFunction();
		string _parameter = "OnExerciseDrop - ";
		_parameter+="(exerciseType: "+exerciseType + ", imageData:" + imageData+ ", stateData:" + stateData+ ", targetTool:" + targetTool +")" ;
		return _parameter;
	}

	// this function converts the data in the TelriLiaFunction class in to JSON format. As a result the TelriLia will be able to interpret the data, that has been sended.
	public virtual string CreateJson()
	{
		string f_name = "OnExerciseDrop";
		string t=	"\t";
		string td=	"\t\t";
		
		string _json_data="";
		_json_data+=	t + "\"" + f_name + "\" : {\n";
		// The values are escaped so that quotes and control characters inside them keep the JSON valid.
		_json_data+=	td + "\"" + "exerciseType" + "\" : \"" + JsonEscape(exerciseType) + "\",\n";
		_json_data+=	td + "\"" + "imageData" + "\" : \"" + JsonEscape(imageData) + "\",\n";
		_json_data+=	td + "\"" + "stateData" + "\" : \"" + JsonEscape(stateData) + "\",\n";
		if(string.IsNullOrEmpty(targetTool))
		{
			// An empty or null target tool falls back to the fixed tool name shown, so the JSON
			// always has a targetTool key.
			_json_data+=	td + "\"" + "targetTool" + "\" : \"" + "feladatszerkeszto\"\n";
		}
		else
		{
			_json_data+=	td + "\"" + "targetTool" + "\" : \"" + targetTool + "\"\n";
		}
		_json_data+=	t + "}\n";

		return _json_data;
	}

	// Escapes a value for use inside a JSON string literal.
	private static string JsonEscape(string s)
	{
		if (s == null) return "";
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		foreach (char c in s)
		{
			switch (c)
			{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					if (c < 0x20) sb.Append("\\u" + ((int)c).ToString("x4"));
					else sb.Append(c);
					break;
			}
		}
		return sb.ToString();
	}
}
