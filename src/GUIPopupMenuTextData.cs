/*
 * Builds the popup menu's text data as items, each with submenu items, and looks up labels by id.
 * Items are added once per id. A submenu item is added, or, when its id already exists, rebound to
 * the new struct. Wrappers take their label references from the structs, so the labels returned
 * here are the same objects the structs hold.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class GUIPopupMenuTextData : GUIPageTextData
{
	public GUIPopupMenuTextItemData[] items = new GUIPopupMenuTextItemData[0];
	
	public GUIPopupMenuTextData() 
	{
	}
		
	public virtual void AddItem(PopupMenuItemStruct popupMenuItemStruct)
	{
		int i = 0;
		bool finded = false;
		for (i = 0; i < items.Length; i++)
		{
			if (items[i].popupMenuItemStruct.id == popupMenuItemStruct.id)
			{
				finded = true;
				break;
			}
		}
		
		if (!finded)
		{
			items = items.Concat(new GUIPopupMenuTextItemData[] {new GUIPopupMenuTextItemData(popupMenuItemStruct)}).ToArray();
		}
	}
	
	public virtual void AddSubMenuItem(PopupMenuItemStruct popupMenuItemStruct, SubmenuItemStruct submenuItemStruct)
	{
		int i = 0;
		bool finded = false;
		bool finded2 = false;
		for (i = 0; i < items.Length; i++)
		{
			int i2 = 0;
			if (items[i].popupMenuItemStruct.id == popupMenuItemStruct.id)
			{
				for (i2 = 0; i2 < items[i].subMenuItems.Length; i2++)
				{
					if (items[i].subMenuItems[i2].submenuItemStruct.id == submenuItemStruct.id)
					{
						finded = true;
						items[i].subMenuItems[i2].Set(submenuItemStruct);
						
						break;
					}
				}

				// The flag is still false when the loop ended without a match, so the submenu item
				// is appended to this item.
				if (!finded) 
				{
					items[i].subMenuItems = items[i].subMenuItems.Concat(new GUIPopupMenuTextSubMenuItemData[] {new GUIPopupMenuTextSubMenuItemData(submenuItemStruct)}).ToArray();
				}
				
				finded2 = true;
				break;
			}
		}
		
		// An unknown item is added first. The recursive call then finds it and appends the submenu
		// item, so it recurses at most once.
		if (!finded2)
		{
			AddItem(popupMenuItemStruct);
			AddSubMenuItem(popupMenuItemStruct, submenuItemStruct);
		}
	}
	
	public virtual GUITextData GetItemLabel(string id)
	{
		int i = 0;
		for (i = 0; i < items.Length; i++)
		{
			if (items[i].popupMenuItemStruct.id == id)
			{
				return items[i].label;
			}
		}
		
		return null;
	}
	
	public virtual GUITextData GetSubMenuItemLabel(string settingId)
	{
		// Searches every item for the submenu id.
		return GetSubMenuItemLabel("", settingId);
	}
	
	public virtual GUITextData GetSubMenuItemLabel(string itemId, string subMenuItemId)
	{
		int i = 0;
		int j = 0;
		
		for (i = 0; i < items.Length; i++)
		{
			// An empty itemId matches every item, so the first submenu item with that id is
			// returned in insertion order. For example, if items A and B both hold submenu item s,
			// A's label is returned.
			if (items[i].popupMenuItemStruct.id == itemId || itemId == "")
			{
				for (j = 0; j < items[i].subMenuItems.Length; j++)
				{
					if (items[i].subMenuItems[j].submenuItemStruct.id == subMenuItemId)
					{
						return items[i].subMenuItems[j].label;
					}
				}
			}
		}
		
		return null;
	}
}

/// <summary>
/// Pairs a popup menu item struct with that struct's own label objects and the item's submenu text
/// data.
/// </summary>
[System.Serializable]
public class GUIPopupMenuTextItemData
{
	public PopupMenuItemStruct popupMenuItemStruct = null;
	public GUITextData label = new GUITextData();
	public GUITextData altLabel = new GUITextData();
	public GUIPopupMenuTextSubMenuItemData[] subMenuItems = new GUIPopupMenuTextSubMenuItemData[0];
	
	public GUIPopupMenuTextItemData(PopupMenuItemStruct _popupMenuItemStruct)
	{
		popupMenuItemStruct = _popupMenuItemStruct;
		label = _popupMenuItemStruct.label;
		altLabel = _popupMenuItemStruct.altLabel;
	}  
}

[System.Serializable]
public class GUIPopupMenuTextSubMenuItemData
{
	public SubmenuItemStruct submenuItemStruct = null;
	public GUITextData label = new GUITextData();
	public GUITextData altLabel = new GUITextData();
	
	public GUIPopupMenuTextSubMenuItemData(SubmenuItemStruct _submenuItemStruct)
	{
		Set(_submenuItemStruct);
	}  
	
	public virtual void Set(SubmenuItemStruct _submenuItemStruct)
	{
		submenuItemStruct = _submenuItemStruct;
		
		label = _submenuItemStruct.label;
		altLabel = _submenuItemStruct.altLabel;
	}
}
