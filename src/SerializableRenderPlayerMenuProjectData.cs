/*
 * ScriptableObject snapshot of a project's titles, languages, icons and keywords, copied from a
 * RenderPlayerMenuProjectData by Setup, with lookups that return the text for a language id.
 */
using UnityEngine;
using System;

[Serializable]
public class SerializableRenderPlayerMenuProjectData : ScriptableObject
{
	public GUITextLanguageData[] titles = new GUITextLanguageData[0];

	public string[] languages = new string[0];
	
	public string[] icons = new string[0];
	
	public GUITextLanguageData[] keywords = new GUITextLanguageData[0];
	
	/// <summary>
	/// Returns the first matching title's text, or an empty string when no title id equals langId.
	/// </summary>
	public virtual string GetTitleText (string langId)
	{
		string _label = "";
	
		for (int index=0; index<titles.Length; index++) {
			if (titles[index].id == langId) {
				_label = titles[index].label.GetText();
				break;
			}
		}
		
		return _label;
	}
	
	/// <summary>
	/// Uses the same first-match rule as GetTitleText, over keywords.
	/// </summary>
	public virtual string GetKeywordText (string langId)
	{
		string _text = "";
		
		for (int i = 0; i < keywords.Length; i++) {
			if (keywords [i].id == langId) {
				_text = keywords [i].label.GetText ();
				break;
			}
		}
		
		return _text;
	}
	
	public virtual void Setup (RenderPlayerMenuProjectData objectReference)
	{
		Setup (objectReference, false);
	}
	
	public virtual void Setup (RenderPlayerMenuProjectData objectReference, bool destroySource)
	{
		// Copies array references, not elements, so without destroySource both objects share the
		// same arrays.
		titles = objectReference.titles;		
		languages = objectReference.languages;		
		icons = objectReference.icons;		
		keywords = objectReference.keywords;
		
		// With destroySource the source gets fresh empty arrays while this object keeps the
		// originals.
		if (destroySource) {
			objectReference.titles = new GUITextLanguageData[0];
			objectReference.languages = new string[0];
			objectReference.icons = new string[0];
			objectReference.keywords = new GUITextLanguageData[0];
		}
	}
	
	public virtual void Apply (RenderPlayerMenuProjectData objectReference)
	{
	}
}
