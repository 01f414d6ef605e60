/*
 * Base component for menu items, carrying an id, image, renderer plane and per-language title and
 * tag lists. In edit mode, ticking updateData makes Update call the overridable UpdateData once,
 * which subclasses such as Menu3DCategory fill in. Title and tag lookups cache the last matched
 * language and index.
 */
using UnityEngine;

/// <summary>
/// Pairs a language id with text; arrays of these hold an element's localized title and tags.
/// </summary>
[System.Serializable]
public class Menu3DElementLanguageData
{
	public string languageId;
	public string text;
	public Menu3DElementLanguageData (string _languageId, string _text)
	{
		languageId = _languageId;
		text = _text;
	}
}

[System.Serializable]
[ExecuteInEditMode]
public class Menu3DElement : MonoBehaviour
{
	//Data
	[HideInInspector]
	public string additionalProperties;
	public string id;
	public Texture2D image;
	public Renderer plane;
	public Menu3DElementLanguageData[] title = new Menu3DElementLanguageData[]{};
	public Menu3DElementLanguageData[] tags = new Menu3DElementLanguageData[]{};
	protected int languageIndex = -1;

	//Manager
	protected Menu3DManager manager;

	//Language id
	protected string languageId;

	//Awake
	public virtual void Awake ()
	{
	}

	//Start
	public virtual void Start ()
	{
	}

	//Update
	public virtual void Update ()
	{
		if (!Application.isPlaying && updateData == true) {
			updateData = false;
			UpdateData ();
		}
	}

	//Update data
	public bool updateData;
	public virtual void UpdateData ()
	{

	}

	//Set manager
	public virtual void SetManager (Menu3DManager _manager)
	{
		manager = _manager;
	}

	//Get the scene's title
	public virtual string GetTitle ()
	{
		return GetTitle (kGlobals.languageId);
	}

	public virtual string GetTitle (string _languageId)
	{
		int i = 0;
		// On a cache hit the stored index is reused without rechecking that entry's language;
		// otherwise the first entry with that id is cached and returned, and "" is returned when
		// none matches.
		if (languageId == _languageId) {
			if (languageIndex < title.Length) {
				return title [languageIndex].text;
			}
		} else {
			for (i = 0; i < title.Length; i++) {
				if (title [i].languageId == _languageId) {
					languageIndex = i;
					languageId = _languageId;
					return title [languageIndex].text;
				}
			}
		}
		return "";
	}

	//Get the scene's tags
	public virtual string GetTags (string _languageId)
	{
		int i = 0;
		if (languageId == _languageId) {
			// Like GetTitle, this checks the cached index against tags.Length.
			if (languageIndex < tags.Length) {
				return tags [languageIndex].text;
			}
		} else {
			for (i = 0; i < tags.Length; i++) {
				if (tags [i].languageId == _languageId) {
					languageIndex = i;
					languageId = _languageId;
					return tags [languageIndex].text;
				}
			}
		}
		// Unlike GetTitle, no match gives null rather than an empty string.
		return null;
	}
}
