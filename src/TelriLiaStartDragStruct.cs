using UnityEngine;
using System;

[Serializable]
public class TelriLiaStartDragStruct : TelriLiaFunctionStruct
{

	//constructor of the struct class
	public TelriLiaStartDragStruct()
	{
		name = PrintFunction();
		jsonData = CreateJson();
		parameters = CreateParameters();
	}

	//Returns the description of the function
	public override string PrintFunction()
	{
		base.PrintFunction();
		return "OnStartDrag";
	}

	//Creates the parameter array
	public virtual object[] CreateParameters()
	{
		// The array is really a string[], so storing a non-string element through this object[]
		// reference would throw at run time.
		object[] par = new string[1] {
			"startDrag"
		};
		return par;
	}

	// this function converts the data in the TelriLiaFunction class in to JSON format. As a result the TelriLia will be able to interpret the data, that has been sended.
	public virtual string CreateJson()
	{
		// The key maps to an empty object, because this event carries no fields.
		string f_name = "OnStartDrag";
		string t=	"\t";
		
		string _json_data="";
		_json_data+=	t + "\"" + f_name + "\" : {}\n";

		return _json_data;
	}
}
