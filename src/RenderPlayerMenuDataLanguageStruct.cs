/*
 * Serializable record pairing a language id with an integer column index.
 */
using UnityEngine;

[System.Serializable]
public class RenderPlayerMenuDataLanguageStruct {
	public string id = "";
	public int columnIndex = 0;
	
	public RenderPlayerMenuDataLanguageStruct (string _id, int _index) {
		id = _id;
		columnIndex = _index;
	}
}
