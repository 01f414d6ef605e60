/*
 * Holds one menu's items and settings, and applies the selection rules when an item's button is
 * clicked.
 */
using UnityEngine;

[System.Serializable]
public class EventGUIMenuData
{
    public string name = "";
    [HideInInspector]
    public string rawName = "";

    public int xmlChildNum = 0;

    public EventGUIMenuItemData[] menuItems = new EventGUIMenuItemData[0];
    public EventGUIMenuSettingsData settings = new EventGUIMenuSettingsData();

    [HideInInspector]
    public bool started = false;

    [HideInInspector]
    public int[] menuItemsOrder = new int[0];

    protected GUITextData title = new GUITextData();

    /// <summary>
    /// While set, DoButtonClick changes nothing.
    /// </summary>
    protected bool buttonsLocked = false;


    public virtual void SetTitleText(string _titleText)
    {
        if (title != null)
            title.SetNewText(_titleText);
    }

    public virtual GUITextData GetTitle()
    {
        return title;
    }

    public virtual void DoSubMenuButtonClick(EventGUIMenuItemData thisMenuItem)
    {
        Debug.Log("DoSubMenuButtonClick");
    }

    public virtual void LockButtons(bool _buttonsLocked)
    {
        buttonsLocked = _buttonsLocked;
    }

    /// <summary>
    /// Returns the first item with a matching id, or null.
    /// </summary>
    public virtual EventGUIMenuItemData GetMenuItem(string _id)
    {
        int i = 0;
        for (i = 0; i < menuItems.Length; i++)
        {
            if (menuItems[i].id == _id)
            {
                return menuItems[i];
            }
        }

        return null;
    }

    public virtual void DoButtonClick(EventGUIMenuItemData thisMenuItem)
    {
        int i = 0;

        if (!buttonsLocked)
        {
            // An item with a non-empty id is swapped for the first array item sharing that id, so
            // state changes land on the menu's own instance; an empty id uses the passed item as
            // it is.
            if (thisMenuItem.id != "")
            {
                for (i = 0; i < menuItems.Length; i++)
                {
                    if (menuItems[i].id == thisMenuItem.id)
                    {
                        thisMenuItem = menuItems[i];
                        break;
                    }
                }
            }

            // Deselectable menus toggle the item; otherwise a click always activates it and,
            // unless preservedStates is set, clears lastActive.
            if (settings.deselectableStates)
            {
                thisMenuItem.SetActive(!thisMenuItem.active);
            }
            else
            {
                thisMenuItem.SetActive(true);

                if (!settings.preservedStates)
                {
                    thisMenuItem.lastActive = false;
                }
            }

            // With submenu preserved states set, every other item's submenu is collapsed.
            if (settings.subMenuSettings.preservedStates)
            {
                for (i = 0; i < menuItems.Length; i++)
                {
                    if (menuItems[i] != thisMenuItem)
                    {
                        menuItems[i].settings.subMenuSettings.expanded = false;
                    }
                }
            }

            thisMenuItem.activeChanged = Time.time;

            // With preservedStates set, activating an item calls SetActive(false) on every other
            // item.
            if (settings.preservedStates && thisMenuItem.active)
            {
                for (i = 0; i < menuItems.Length; i++)
                {
                    if (menuItems[i] != thisMenuItem)
                    {
                        menuItems[i].SetActive(false);
                    }
                }
            }         

            // Clears the click flag on the resolved item, which may not be the one passed in.
            thisMenuItem.buttonClick = false;
        }
    }

    public virtual void AddSecondaryFunction(int itemIndex, Texture2D enabledIcon, Texture2D disabledIcon, HorizontalAlign align, int targetMenuIndex)
    {
        // Out-of-range indices, including -1, are ignored.
        if (itemIndex > -1 && itemIndex < menuItems.Length)
        {
            menuItems[itemIndex].AddSecondaryFunction(enabledIcon, disabledIcon, align, targetMenuIndex);
        }
    }
}
