using System;
using UnityEngine;

/// <summary>
/// One language button of AlternativeLanguageGUI: the language id, its flag icon, the icon shown
/// while it is the current language (iconEnabled) and whether it is the current one.
/// </summary>
[Serializable]
public class AlternativeLanguageGUILanguageIconData {
	public string id = "";
	public Texture2D icon;
	public Texture2D iconEnabled;
	[HideInInspector]
	public bool enabled = false;

	public AlternativeLanguageGUILanguageIconData(string _id) {
		id = _id;
	}
}
