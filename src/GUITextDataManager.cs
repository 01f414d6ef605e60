/*
 * A Unity component that creates one text data object for each GUI part in Awake and, every frame,
 * asks the related page to update its sprite.
 */
using UnityEngine;

[System.Serializable]
public class GUITextDataManager : MonoBehaviour 
{
	[HideInInspector]
	public string additionalProperties = null;
	public GUIToolBarTextData toolBar = null;
	public GUIControlBarTextData controlBar = null;
	public GUISettingsPageTextData settingsPage = null;
	public GUIRelatedPageTextData relatedPage = null;
	public GUIInfoPageTextData infoPage = null;
	public GUIHelpPageTextData helpPage = null;
	public GUIPopupMenuTextData popupMenu = null;

	// Use this for initialization
	public virtual void Awake () 
	{
		// Awake runs before Start and Update, so relatedPage exists by the first Update. Any
		// values set in the inspector are replaced here.
		toolBar = new GUIToolBarTextData();
		controlBar = new GUIControlBarTextData();
		settingsPage = new GUISettingsPageTextData();
		relatedPage = new GUIRelatedPageTextData();
		infoPage = new GUIInfoPageTextData();
		helpPage = new GUIHelpPageTextData();
		popupMenu = new GUIPopupMenuTextData();
	}
	
	// Use this for initialization
	public virtual void Start () 
	{
	}
	
	// Update is called once per frame
	public virtual void Update() 
	{
		relatedPage.UpdateSprite();
	}
}
