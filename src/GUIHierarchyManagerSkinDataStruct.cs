/*
 * Names a skin and pairs it with its image data manager and font database.
 */
using UnityEngine;

[System.Serializable]
public class GUIHierarchyManagerSkinDataStruct{

	public string name;
	public GUIHierarchyImageDataManager imageDataManager;
	public GUIFontDatabase guiFontDatabase;

}
