/*
 * Tracks the global page id each frame and starts offEvent when the page changes away from "help";
 * Show and Hide turn the help page on and off.
 */
using UnityEngine;

[System.Serializable]
public class HelpPageManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	// Additional properties
	public TemplateEvent offEvent;

	// Components
	private string lastPageId = "";

	// Update is called once per frame
	public virtual void Update()
	{
		if (kGlobals.pageId != lastPageId)
		{
			// Moves into help, or between two other pages, do not fire the event.
			if (kGlobals.pageId != "help" && lastPageId == "help")
				CallOffEvent();
			lastPageId = kGlobals.pageId;
		}
	}
	
	// Events
	public virtual void CallOffEvent()
	{
		if (offEvent)
			offEvent.StartEvent();
	}

	// Toggle methods
	public virtual void Show()
	{
		k.control.SetPage("help", true);
	}
	
	public virtual void Hide()
	{
		if (kGlobals.pageId == "help")
			k.control.SetPage("help", false);
	}
}
