using UnityEngine;
using System;

[Serializable]
public class TelriLiaFullScreenStruct : TelriLiaFunctionStruct
{
	public bool fullscreen;		//Whether to open the book in fullscreen mode.

	//Constructor of the class
	public TelriLiaFullScreenStruct(bool _fullscreen)
	{
		fullscreen = _fullscreen;
		// The name has to be set before CreateJson, because the constructor reads fields that are
		// already assigned.
		name = PrintFunction();
		jsonData = CreateJson();
	}

	// Returns the description of the function
	public override string PrintFunction()
	{
		base.PrintFunction();
		return "OnFullScreen - " +fullscreen.ToString();
	}

	// this function converts the data in the TelriLiaFunction class in to JSON format. As a result the TelriLia will be able to interpret the data, that has been sended.
	public virtual string CreateJson()
	{
		// The fragment has no surrounding braces of its own, so it has to be wrapped in an outer
		// object before it can be parsed as JSON.
		string f_name = "OnFullScreen";
		string t=	"\t";
		string td=	"\t\t";
		
		string _json_data="";
		_json_data+=	t + "\"" + f_name + "\" : {\n";
		// The flag is written as a quoted string, "true" or "false", not as a JSON boolean, so the
		// reader must compare text.
		_json_data+=	td + "\"" + "fullscreen" + "\" : " + "\""+ ((fullscreen) ? "true" : "false")+"\"" + "\n";
		_json_data+=	t + "}" + "\n";

		return _json_data;
	}
}
