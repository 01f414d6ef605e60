/*
 * Binds a UI Text field to a translation ID and text group with per-element flags; the constructor
 * sets group, field and value, and fitText defaults to true.
 */
using System;
using UnityEngine.UI;

[Serializable]
public class GalvoDexAppTextElement
{
	public string translationID;
	public TextGroup group = TextGroup.None;
	public Text field;
	public string value;
	public bool ignore;
	public bool doNotTranslate;
	public bool doNotSetGroup;
	public bool doNotSetFromGroup;
	public bool fitText = true;

	public GalvoDexAppTextElement(TextGroup group, Text field, string value)
	{
		this.group = group;
		this.field = field;
		this.value = value;
	}
}
