/*
 * Snapshots and restores the menu state of an EventGUI window. SetState finds the first enabled
 * EventGUI among kWindowManager.windows and copies its menu index, its visibility and each item's
 * active flag into EventGUIStateMenuData and EventGUIStateMenuItemData records. GetJson writes
 * those flags as an array of objects keyed by item id, and SetJson and AddMenu rebuild the records
 * from such an array. ApplyState shows or hides the saved window and switches its menu at once;
 * Update then copies the item flags back a few Update calls later, starting with the current menu.
 */
using UnityEngine;

using LitJson;

using System;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class EventGUIStateMenuData
{
	public string 						name;
	public EventGUIStateMenuItemData[] 	menuItems 	= new EventGUIStateMenuItemData[0];
	
	public EventGUIStateMenuData(EventGUIMenuData menu)
	{
		int i 			= 0;
		
		menuItems 	= new EventGUIStateMenuItemData[menu.menuItems.Length];
		string s	= "";
		for(i = 0; i < menuItems.Length; i++)
		{
			menuItems[i] = new EventGUIStateMenuItemData(menu.menuItems[i]);
			if(menuItems[i].active)
				s += "*";
			else
				s += "_";
		}
		
		// The name is for display only; for example, menu "Main" with items active, inactive,
		// active gives "Main *_*".
		name = menu.name + " " + s;
	}
	
	public virtual void ApplyState(EventGUIMenuData menu)
	{	
		int i = 0;
		
		// Apply items state
		for(i = 0; i < menuItems.Length; i++)
		{
			// Items are matched by position, not by id, so menu must have at least as many items
			// as this record.
			menuItems[i].ApplyState(menu.menuItems[i]);
		}
	}
}

[System.Serializable]
public class EventGUIStateMenuItemData
{
	public string 	name;
	public string 	id;
	public bool 	active;
	public bool 	activeByDefault;
	
	public EventGUIStateMenuItemData(EventGUIMenuItemData menuItem)
	{
		this.active 			= menuItem.active;
		this.activeByDefault 	= menuItem.settings.activeByDefault;
		
		this.name				= menuItem.id + " " + (this.active?"*":"_");
		
		this.id					= menuItem.id;
	}
	
	public virtual void ApplyState(EventGUIMenuItemData menuItem)
	{
		menuItem.active	= active;
	}
}

[System.Serializable]
public class SceneStateEventGUI : SceneStateBase
{
	public bool			getJson;
	
	public EventGUIStateMenuData[] 	menu	= new EventGUIStateMenuData[0];
	
	public int		menuIndex;
	public bool		menuEnabled;
	
	public EventGUI	setState;
	public EventGUI	applyState;
	
	public EventGUI	savedEventGUI;
	
	public EventGUI[] 	eventGUIs = new EventGUI[0];
	
	
	private EventGUI 	appliedEventGUI;
	private int 		applyStateCounter 	= -1; 
	
	public virtual void Reset()
	{
		menu	= new EventGUIStateMenuData[0];
	}
	
	public override void Start()
	{ 
		base.Start();
	}
	
	public override void Update()
	{ 
		int i		= 0;
		base.Update();
		
		if(setState)
		{ 		
			SetState(setState);
			savedEventGUI 	= setState;
			setState 		= null;
		}
		
		if(applyState)
		{
			ApplyState(applyState); 
			applyState 	= null; 
		} 
		
		// With 2 set, the Update calls that see 2 and 1 only decrement. The one that sees 0
		// applies the current menu and updates the window, then applies the other menus, marks
		// them started and updates again, leaving -1.
		if(applyStateCounter >= 0)
		{ 
			if(applyStateCounter == 0)
			{ 
				menu[menuIndex].ApplyState(appliedEventGUI.menu[menuIndex]); 
				appliedEventGUI.Update(); 
				
				for(i = 0; i < menu.Length; i++)
				{
					if(i != menuIndex)
					{ 
						menu[i].ApplyState(appliedEventGUI.menu[i]);
						appliedEventGUI.menu[i].started = true;
					}
				} 
				
				appliedEventGUI.Update(); 
			}
			
			applyStateCounter--; 
		}
		
		if(getJson)
		{
			Debug.Log(GetJson());
			getJson 	= false;
		}
	}
	
	public override void SetState()
	{ 
		base.SetState();
		
		if(eventGUIs.Length == 0) GetEventGUIs();
		
		// Update then snapshots this window into menu and keeps it as savedEventGUI; if no
		// EventGUI is enabled, nothing is captured. Calling Update here also runs base.Update and
		// advances any pending countdown.
		setState 	= GetActiveEventGUI();
		
		Update();
	}
	
	public virtual void SetState(EventGUI eventGui)
	{
		int i		= 0;		
		
		menuIndex	= eventGui.menuIndex;
		
		menu		= new EventGUIStateMenuData[eventGui.menu.Length];
		for(i = 0; i < menu.Length; i++)
		{
			menu[i] = new EventGUIStateMenuData(eventGui.menu[i]);
		}
		
		menuEnabled = eventGui.enabled;
	}
	
	public virtual EventGUI GetActiveEventGUI()
	{
		int i		= 0;		
		
		for(i = 0; i < eventGUIs.Length; i++)
		{
			if(eventGUIs[i] != null && eventGUIs[i].enabled)
			{
				return eventGUIs[i];
			}
		}
		
		return null;
	}
	
	public virtual void GetEventGUIs()
	{
		int i = 0;
		
		eventGUIs = new EventGUI[0];
		
		for(i = 0; i < kWindowManager.windows.Length; i++)
		{
			// Compares the runtime type's name as text, so only windows whose type is exactly
			// EventGUI are kept, not subclasses.
			if(""+kWindowManager.windows[i].GetType() == "EventGUI")
			{
				eventGUIs = eventGUIs.Concat(new EventGUI[]{kWindowManager.windows[i] as EventGUI}).ToArray();
			}
		}
	}
	
	public override void ApplyState()
	{ 
		base.ApplyState();
		
		if(savedEventGUI != null)
		{
			ApplyState(savedEventGUI);
		}
	}
	
	public virtual void ApplyState(EventGUI eventGui)
	{
		// Skips when menuIndex is beyond the saved menus, for example after loading an empty
		// array.
		if(menuIndex < menu.Length)
		{
			if(menuEnabled)
				eventGui.Show();
			else
				eventGui.Hide();
			
			eventGui.menuIndex = menuIndex;
			eventGui.OnGUIMenuChange();
			applyStateCounter 	= 2;
			
			appliedEventGUI		= eventGui;
			
		}
	}
	
	public override void SetJson(string json)
	{
		base.SetJson(json);
	}
	
	public override string GetJson()
	{
		return GetJson(2);
	}
	
	public virtual string GetJson(int depth)
	{
		int 	i 			= 0;
		
		string 	s 			= base.GetJson();
		string 	tabs 		= "";
		
		for(i = 0; i < depth; i++)
		{
			tabs	+= "\t";
		}
		
		// Output shape: "eventGUIState" : [ { "itemId" : { "active": true } }, ... ], with one
		// object per menu.
		s 	+= tabs + "\"eventGUIState\" : [\n";
		
		s 	+= GetJsonMenu(depth + 1);
		
		s 	+= tabs + "]\n";
		
		return s;
	}
		
	public virtual string GetJsonMenu(int depth)
	{
		int 	i 			= 0;
		
		string 	s 			= base.GetJson();
		string 	tabs 		= "";
		
		for(i = 0; i < depth; i++)
		{
			tabs	+= "\t";
		}
		
		// gui menu loop
		for(i = 0; i < menu.Length; i++)
		{
			s 	+= tabs + "{\n";
			
			s 	+= GetJsonMenuItems(menu[i], depth + 1);
			
			s 	+= tabs + "}";
			// No comma after the last element, so the array stays valid JSON.
			if(i < menu.Length - 1) s += ",";
			
			s 	+= "\n";
		}
		
		return s;
	}
	
	// Menu Items
	public virtual string GetJsonMenuItems(EventGUIStateMenuData menu, int depth)
	{
		int 	i 			= 0;
		
		string 	s 			= base.GetJson();
		string 	tabs 		= "";
		
		for(i = 0; i < depth; i++)
		{
			tabs	+= "\t";
		}
		
		//active menuItems loop
		for(i = 0; i < menu.menuItems.Length; i++)
		{
			s 	+= tabs + "\"" + menu.menuItems[i].id + "\" : {\n";
			
			// menu active
			{
				s 	+= tabs + "\t\"active\": "+ (menu.menuItems[i].active ? "true" : "false") + "\n";
			}
			
			s 	+= tabs + "}";
			if(i < menu.menuItems.Length - 1) s += ",";
			
			s 	+= "\n";
		}
		
		
		return s;
	}
	
	public override void SetJson(JsonData _jsonData)
	{
		int i			= 0;
		
		base.SetJson(_jsonData);
		
		// Reset menu
		menu			= new EventGUIStateMenuData[0];
		
		
		// Each element of the inherited jsonData is one menu; this override leaves menuIndex and
		// menuEnabled as they were.
		for(i = 0; i < jsonData.Count; i++)
		{	 			
			AddMenu(jsonData[i]);
		}	
		
	}
	
	public virtual void AddMenu(JsonData _jsonData)
	{
		EventGUIStateMenuData uMenu = new EventGUIStateMenuData(new EventGUIMenuData()); 
		
		// Builds a display name such as "0 *_" from the menu's position and each item's active
		// flag.
		uMenu.name = menu.Length + " ";
		
		foreach(KeyValuePair<string, JsonData> entry in _jsonData)
		{	
			EventGUIStateMenuItemData uMenuItem = new EventGUIStateMenuItemData(new EventGUIMenuItemData());
			
			uMenuItem.id				= entry.Key;
			// Each key of the menu object is an item id, and its value must carry an "active"
			// entry.
			uMenuItem.active			= kJson.JsonToBoolean(_jsonData[entry.Key]["active"]);
			
			uMenuItem.name				= uMenuItem.id + " " + (uMenuItem.active?"*":"_");
			
			uMenu.name					+= (uMenuItem.active?"*":"_");
			
			uMenu.menuItems 			= uMenu.menuItems.Concat(new EventGUIStateMenuItemData[]{uMenuItem}).ToArray();

		}
		
		menu 	= menu.Concat(new EventGUIStateMenuData[]{uMenu}).ToArray();
	}
}
