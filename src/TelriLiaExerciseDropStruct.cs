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
		// With no target tool there are four parameters. Any other value adds a fifth, which is
		// always "targetTool=boardgame" whatever the field holds.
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
			"targetTool=boardgame"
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
		// None of the values are escaped, so quotes inside them would break the JSON.
		_json_data+=	td + "\"" + "exerciseType" + "\" : \"" + exerciseType + "\",\n";
		_json_data+=	td + "\"" + "imageData" + "\" : \"" + imageData + "\",\n";
		_json_data+=	td + "\"" + "stateData" + "\" : \"" + stateData + "\",\n";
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
}
