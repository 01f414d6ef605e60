using UnityEngine;
using System;

[Serializable]
public class TelriLiaOpen3DStruct : TelriLiaFunctionStruct
{
	public string id;		// This speciffies which 3D model should be loaded.

	// Constructor of the class
	public TelriLiaOpen3DStruct(string _id)
	{
		id = _id;
		name = PrintFunction();
		jsonData = CreateJson();
	}

	// Returns the description of the function
	public override string PrintFunction()
	{
		base.PrintFunction();
		return "OnOpen3D - " +id;
	}

	// this function converts the data in the TelriLiaFunction class in to JSON format. As a result the TelriLia will be able to interpret the data, that has been sended.
	public virtual string CreateJson()
	{
		string f_name = "OnOpen3D";
		string t=	"\t";
		string td=	"\t\t";
		
		string _json_data="";
		_json_data+=	t + "\"" + f_name + "\" : {\n";
		_json_data+=	td + "\"" + "id" + "\" : \"" + id +"\"\n";
		_json_data+=	t + "}\n";

		return _json_data;
	}
}
