using UnityEngine;

/// <summary>
/// One menu of an EventPopupMenu: the items listed when the menu is open.
/// </summary>
[System.Serializable]
public class EventPopupMenuItem
{
    public EventPopupMenuItemData[] menuItems = new EventPopupMenuItemData[0];
}
