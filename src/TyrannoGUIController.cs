using UnityEngine;

/// <summary>
/// Hides or shows the host app's GUI around the mini game, through either the OnGUI controls or the
/// layout object.
/// </summary>
[System.Serializable]
public class TyrannoGUIController : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

	// A reference to a layout object handler
	public GUIHierarchyLayoutDefault guiHierarchyLayoutDefault;
	
	// Hides all on screen gui control elements
	public virtual void  Hide ()
	{
		// If using OnGUI
		if (k.service.UsingOnGUI())
		{
            // Hide all notibations
            k.windowDialogManager.HideAllDialogs();
			// Hide the current page
			k.pageManager.HidePage();
			// Immediately hide all control bar buttons
			k.controlBar.HideImmediate();
			// Immediately hide all tool bar buttons
			k.toolBar.HideImmediate();
			// Hide tooltip watermark
			k.watermark.HideImmediate();
			// Immediately hide menu bar
			k.menuButtonBar.HideImmediate();
			// Disable input
			k.input.enabled = false;
		}
		// Else, if not using OnGUI
		else
		{
			// If we haven't already
			if(guiHierarchyLayoutDefault == null){
				// Fetch layout from scene
				guiHierarchyLayoutDefault = (GUIHierarchyLayoutDefault)FindObjectOfType(typeof(GUIHierarchyLayoutDefault));
			}
			// If we have one
			if(guiHierarchyLayoutDefault != null)
			{
				// Make the layout full screen
				guiHierarchyLayoutDefault.SetFullScreen(true);
			}
		}
		
		
	    
        // Apply any active skin
        this.SendMessage("SetGUISkin", k.skinManager.GetCurrentGUISkin());
	}
	
	// Display all on screen gui control elements
	public virtual void  Show ()
	{
		// If using OnGUI
		if (k.service.UsingOnGUI())
		{
			// Show the control bar and tool bar
			StartCoroutine(k.controlBar.Show());
			// Show reveals only the bars, watermark and menu. Dialogs and the page that Hide
			// closed stay closed.
			StartCoroutine(k.toolBar.Show());
			// Show tooltip watermark
			k.watermark.Show();
			// Show menu bar
			k.menuButtonBar.Show();
			// Enable input
			k.input.enabled = true;
		}
		// Else, if not using OnGUI
		else
		{
			// If we haven't already
			if(guiHierarchyLayoutDefault == null){
				// Fetch layout from scene
				guiHierarchyLayoutDefault = (GUIHierarchyLayoutDefault)FindObjectOfType(typeof(GUIHierarchyLayoutDefault));
			}
			// If we have one
			if(guiHierarchyLayoutDefault != null)
			{
				// Make the layout not full screen
				guiHierarchyLayoutDefault.SetFullScreen(false);
			}
		}
	}
}
