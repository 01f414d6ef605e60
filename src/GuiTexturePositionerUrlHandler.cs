using System;
using UnityEngine;

[System.Serializable]
public class GuiTexturePositionerUrlHandler : GuiTexturePositionerHandler
{
	/// <summary>
	/// The event that is needed to activate this handler
	/// </summary>
	public GuiTextureEvent onEvent;
	
	/// <summary>
	/// The URL to open if no platform specific URL can be found
	/// </summary>
	public string urlToOpen = "???";
	
	/// <summary>
	/// The platforms and URLs to open for specific platforms
	/// </summary>
	public GuiTexturePositionerUrlHandlerStruct[] urlToOpenPlatforms = new GuiTexturePositionerUrlHandlerStruct[0];
	
	/// <summary>
	/// If set to true the application will quit after the URL is opened
	/// </summary>
	public bool quitAfter = true;
	
	/// <summary>
	/// Gets called if an event happens
	/// </summary>
	/// <param name='_params'>
	/// The parameters passed by the event
	/// </param>
	public override void OnGuiTextureEvent(object[] _params)
	{
		// Only two-element parameter arrays are handled; the first element must be a
		// GuiTextureEvent or the cast throws.
		if(_params.Length==2)
		{
			// Load the URL event handling params
			GuiTextureEvent guiTextureEvent = (GuiTextureEvent)_params[0];
			
			// Check if the event is the one specified
			if(guiTextureEvent==onEvent)
			{
				// Open the URL and quit if set to do so
				Application.OpenURL(GetUrlToOpen());
				
				// Quitting right after OpenURL hands control to the opened page; with quitAfter
				// false the app keeps running behind it.
				if(quitAfter)
					Application.Quit();
			}
		}
	}
	
	/// <summary>
	/// The first entry whose runTarget equals the running platform wins, so duplicates after it are
	/// never used; with no match or an empty array the default urlToOpen is returned.
	/// </summary>
	public virtual string GetUrlToOpen()
	{
		for(int i=0; i<urlToOpenPlatforms.Length; i++)
		{
			if(urlToOpenPlatforms[i].runTarget==Application.platform)
				return(urlToOpenPlatforms[i].urlToOpen);
		}
		
		return(urlToOpen);
	}
}
