/*
 * Wraps popup menu items and their submenu items, taking each wrapper's label and alternate label
 * references from the struct it wraps.
 */
using UnityEngine;

[System.Serializable]
public class GUIEventGUITextItemData
{
	public PopupMenuItemStruct eventGUIItemStruct = null;
	public GUITextData label = new GUITextData();
	public GUITextData altLabel = new GUITextData();
	public GUIEventGUITextSubMenuItemData[] subMenuItems = new GUIEventGUITextSubMenuItemData[0];
	
	public GUIEventGUITextItemData(PopupMenuItemStruct _eventGUIItemStruct)
	{
		eventGUIItemStruct = _eventGUIItemStruct;
		// These are references, not copies of the text, so later changes to these labels also show
		// in the struct.
		label = _eventGUIItemStruct.label;
		altLabel = _eventGUIItemStruct.altLabel;
	}  
}

[System.Serializable]
public class GUIEventGUITextSubMenuItemData
{
	public SubmenuItemStruct submenuItemStruct = null;
	public GUITextData label = new GUITextData();
	public GUITextData altLabel = new GUITextData();
	
	public GUIEventGUITextSubMenuItemData(SubmenuItemStruct _submenuItemStruct)
	{
		Set(_submenuItemStruct);
	}  
	
	/// <summary>
	/// Rebinding to another struct replaces both label references with that struct's labels.
	/// </summary>
	public virtual void Set(SubmenuItemStruct _submenuItemStruct)
	{
		submenuItemStruct = _submenuItemStruct;
			
		label = _submenuItemStruct.label;
		altLabel = _submenuItemStruct.altLabel;
	}
}
