/*
 * A serializable holder for a JSON download: the WWW request, its url and a started flag, the raw
 * json text, and a scene structure created empty.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode()]
public class TextStructureManagerJsonData
{
	public WWW www;
	public string url;
	public bool started;
	
	public string json;
	public TextStructureManagerJsonSceneStruct jsonSceneStructData = new TextStructureManagerJsonSceneStruct();
	
	public TextStructureManagerJsonData(){}
	
	public TextStructureManagerJsonData( string _json )
	{
		this.json = _json;
	}
}
