/*
 * Serializable settings entry pairing an id with cameras and tool-button settings.
 */
using UnityEngine;

[System.Serializable]
public class ButtonSettingsHandlerData {

    /* editor util */
    [HideInInspector]
    public string name;
    
    /* serialized */
    public string id;
	public Camera[] cameras = new Camera[0];
    public TemplateEventButtonToolbuttonSettings toolButtons = new TemplateEventButtonToolbuttonSettings();
}
