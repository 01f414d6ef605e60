using UnityEngine;
using System;

[Serializable]
public class TelriLiaFlushInputStruct : TelriLiaFunctionStruct
{

	//constructor of the struct class
	public TelriLiaFlushInputStruct()
	{
		name = PrintFunction();
		jsonData = CreateJson();
		parameters = CreateParameters();
	}

	//Returns the description of the function
	public override string PrintFunction()
	{
		base.PrintFunction();
		return "OnFlushInput";
	}

	//Creates the parameter array
	public virtual object[] CreateParameters()
	{
		// The array is a string[] behind an object[] reference, so only strings may be stored in
		// it.
		object[] par = new string[1] {
			"flushInput"
		};
		return par;
	}

	// this function converts the data in the TelriLiaFunction class in to JSON format. As a result the TelriLia will be able to interpret the data, that has been sended.
	public virtual string CreateJson()
	{
		// The key maps to an empty object, because flushing input carries no fields.
		string f_name = "OnFlushInput";
		string t=	"\t";
		
		string _json_data="";
		_json_data+=	t + "\"" + f_name + "\" : {}\n";

		return _json_data;
	}
}
