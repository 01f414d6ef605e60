using UnityEngine;
using System;

[Serializable]
public class TelriLiaLexiconItemOpenStruct : TelriLiaFunctionStruct
{

	public string lexiconId;	// Id of the lexicon item
	public string lang;			// Language of the lexicon item

	//Constructor of the class.
	public TelriLiaLexiconItemOpenStruct(string _lexiconId, string _lang)
	{
		lexiconId = _lexiconId;
		lang = _lang;
		name = PrintFunction();
		jsonData = CreateJson();
		parameters = CreateParameters();
	}

	//Creates the parameter array
	public virtual object[] CreateParameters()
	{
		// Unlike the other messages, no tag string comes first, so there are only the two
		// key=value entries.
		object[] par = new string[2] {
			"lexiconId="+lexiconId,
			"lang="+lang
		};
		return par;
	}

	//Returns the description of the function
	public override string PrintFunction()
	{
		base.PrintFunction();
		string _parameter = "OnLexiconItemOpen - ";
		_parameter+="(lexiconId: "+lexiconId + ", language:" + lang +")" ;
		return _parameter;
	}

	// this function converts the data in the TelriLiaFunction class in to JSON format. As a result the TelriLia will be able to interpret the data, that has been sended.
	public virtual string CreateJson()
	{
		// The JSON key differs from the OnLexiconItemOpen description name. The host reads this
		// key, not the description.
		string f_name = "UnityLexiconItemOpen";
		string t=	"\t";
		string td=	"\t\t";
		
		string _json_data="";
		_json_data+=	t + "\"" + f_name + "\" : {\n";
		_json_data+=	td + "\"" + "lexiconId" + "\" : \"" + lexiconId + "\",\n";
		_json_data+=	td + "\"" + "lang" + "\" : \"" + lang + "\"\n";
		_json_data+=	t + "}\n";

		return _json_data;
	}
}
