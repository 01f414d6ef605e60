/*
 * A serializable group of editor-side flags, an index and object lists, with defaults set on the
 * fields themselves.
 */
using UnityEngine;

[System.Serializable]
public class TemplateEventManagerEditorSettings {

	public bool enabled;
	public int autoStartButtonIndex = -1;
	public bool fastCameraSwitch = true;
	public bool setMusicOff = true;
	public bool setTextsOn = true;
	public bool setRotationOff = true;
	public GameObject[] hideObjects = new GameObject[]{};
	/// <summary>
	/// Kept out of the inspector, unlike hideObjects.
	/// </summary>
	[HideInInspector]
	public GameObject[] lastHideObjects = new GameObject[]{};

}
