/*
 * Copies a popup menu item's id and on/off state into a serializable record.
 */
using System;
using UnityEngine;

[Serializable]
public class Menu3DFilterDisplayManagerPopupMenuState
{
	public string id;
	public bool state;

	public Menu3DFilterDisplayManagerPopupMenuState (PopupMenuItemStruct item)
	{
		id = item.id;
		state = item.state;
	}
}
