using UnityEngine;
using System;

[Serializable]
public class TelriLiaImageDropStruct : TelriLiaFunctionStruct
{

	public string buttonTitle;		// Title of the button,whick can be clicked by the user who is using the TelriLia.
	public string imageData;		// The image data (URL, Data, …).

	//Constructor of the struct class.
	public TelriLiaImageDropStruct(string _imageData, string _buttonTitle)
	{
		buttonTitle = _buttonTitle;
		imageData = _imageData;
		name = PrintFunction();
		jsonData = CreateJson();
		parameters = CreateParameters();
	}

	//Returns the description of the function
	public override string PrintFunction()
	{
		base.PrintFunction();
		string _parameter = "OnImageDrop - ";
		_parameter+="(buttonTitle: "+buttonTitle + ", imageData:" + imageData +")" ;
		return _parameter;
	}

	//Creates the parameter array
	public virtual object[] CreateParameters()
	{
		// Each value is sent as a key=value string, with the tag in slot 0.
		object[] par = new string[3] {
			"imageDrop",
			"imageData="+imageData,
			"buttonTitle="+buttonTitle
		};
		return par;
	}

	// this function converts the data in the TelriLiaFunction class in to JSON format. As a result the TelriLia will be able to interpret the data, that has been sended.
	public virtual string CreateJson()
	{
		string f_name = "OnImageDrop";
		string t=	"\t";
		string td=	"\t\t";
		
		string _json_data="";
		_json_data+=	t + "\"" + f_name + "\" : {\n";
		
		//converting data into base64 safe format
		_json_data+=	td + "\"" + "buttonTitle" + "\" : \"" + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(buttonTitle)) + "\",\n";
		_json_data+=	td + "\"" + "imageData" + "\" : \"" + imageData + "\"\n";
		_json_data+=	t + "}\n";

		return _json_data;
	}
}
