using UnityEngine;
using System;
using System.Text;
using System.Linq;
using System.IO;

[Serializable]
public class TelriLiaMeshDropData
{
	public string fileName;		// Name of a 3D object
	public string fileData;		//File of the 3D object

	// Constructor of the class
	public TelriLiaMeshDropData(string _name,string _data)
	{
		fileName = _name;
		fileData=_data;
	}

	// this function converts the data in the TelriLiaFunction class in to JSON format. As a result the TelriLia will be able to interpret the data, that has been sended.
	public virtual string CreateJson()
	{
		string t=	"\t\t";
		string td=	"\t\t\t";
		string _json_data="";
		_json_data+=	t + "{\n" ;
		// The file name is not escaped, so a quote or backslash in it breaks the JSON.
		_json_data+=	td + "\"" + "fileName" + "\"" + " : \"" + fileName + "\",\n" ;

		// ".obj" or ".mtl" files need to be converted in to a base64 data format
		if(fileName.Contains(".obj") || fileName.Contains(".mtl"))
		{
			// In this case we are dealing with a text file,becuse we converted the file in to text format. 
			// Firstly we need to encode the text into a byte Array, secondly we convert the the bytes in to base64 format, which is safely can be interpreted by the TelriLia
			_json_data+=	td + "\"" + "fileData" + "\"" +" : \"" + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(fileData)) + "\"\n" ;
		}
		else
		{
			// Every other file type is inserted as it is, so its data must already be JSON-safe
			// text, such as Base64.
			_json_data += td + "\"" + "fileData" + "\"" + " : \"" + fileData + "\"\n";
		}
		_json_data += t + "}\n";
		return _json_data;
	}
}

[Serializable]
public class TelriLiaMeshDropStruct : TelriLiaFunctionStruct
{

	public TelriLiaMeshDropData[] meshArray;	// Public variables

	//Construcotr of the class
	public TelriLiaMeshDropStruct(string[] _parameters)
	{
		int i=0;
		meshArray= new TelriLiaMeshDropData[]{};
		// Parameters come in name and data pairs. An odd count drops every mesh and sends an empty
		// array. For example, four items make two meshes and three items make none.
		if(_parameters.Length%2==0)
		{
			for(i=0;i<_parameters.Length;i+=2)
			{
				// Concat rebuilds the array on each pair, so the cost grows with the square of the
				// mesh count.
				meshArray = meshArray.Concat(new TelriLiaMeshDropData[]{new TelriLiaMeshDropData(_parameters[i],_parameters[i+1])}).ToArray();
			}
		}
		name = PrintFunction();
		jsonData = CreateJson();
		parameters = CreateParameters();
	}

	// Returns the description of the function
	public override string PrintFunction()
	{
		int i=0;
		base.PrintFunction();
		string _parameter = "OnMeshDrop - ";
		for(i=0;i<meshArray.Length;i++)
		{
			// The full file data goes into the description, so large meshes make a very long name.
			_parameter+="(name: "+meshArray[i].fileName + ", data:" + meshArray[i].fileData +")";
			if(i<meshArray.Length-1)
			{
				_parameter += ", ";
			}
		}
		return _parameter;
	}


	//Creates the parameter array
	public virtual object[] CreateParameters()
	{
		int i=0;
		// The layout is the tag, then the count, then a name and data for each mesh. Two meshes
		// give 2*2+2 = 6 slots.
		object[] par = new System.Object[meshArray.Length*2+2];
		par[0]="meshDrop";
		par[1]=meshArray.Length;
		for(i=0;i<meshArray.Length;i++)
		{
			// Mesh i fills slots 2i+2 and 2i+3, so mesh 1 lands in slots 4 and 5.
			par[(i*2+2)]=meshArray[i].fileName;
			par[(i*2+3)]=meshArray[i].fileData;
		}
		return par;
	}

	// this function converts the data in the TelriLiaFunction class in to JSON format. As a result the TelriLia will be able to interpret the data, that has been sended.
	public virtual string CreateJson()
	{
		int i=0;
		string f_name = "OnMeshDrop";
		string t=	"\t";
		string td=	"\t\t";

		string _json_data="";
		_json_data+=	t + "\"" + f_name + "\" : [\n" ;
		for(i=0;i<meshArray.Length;i++)
		{
			_json_data+=meshArray[i].CreateJson();
			if(i<meshArray.Length-1)
			{
				// The comma sits between elements only, so an empty mesh array gives "[ ]".
				_json_data+=td + ",\n";
			}
		}
		_json_data+= t + "]\n";

		return _json_data;
	}
}
