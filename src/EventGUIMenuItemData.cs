/*
 * Holds the serializable data for one menu entry: its id, names, active state, enable and disable
 * event arrays, a label, per-item settings and an optional list of secondary functions. Companion
 * classes carry each secondary function's icons, alignment and target menu index, the item's
 * display settings, and its submenu settings. The copy constructor builds a new item from an
 * existing one. The submenu settings keep a one-shot flag: SetExpanded raises it, and the next
 * IsExpandedSet call reports and clears it.
 */
using System.Linq;
using UnityEngine;
using System;
using UnityEngine.Events;

// Data format is highly dependent on all references, so please beware when changing.

[System.Serializable]
public class EventGUIMenuItemData
{
    public string id = "";
    [HideInInspector]
    public string name = "";
    [HideInInspector]
    public string rawName = "";
    [HideInInspector]
    public bool lastActive = false;
    public bool active = false;
    [HideInInspector]
    public bool buttonClick = false;
    [HideInInspector]
    public float activeChanged;
    /// <summary>
    /// Reached only through GetLinkId and SetLinkId, and left empty by the copy constructor.
    /// </summary>
    private string linkId = "";
    protected GUITextData label = new GUITextData();
    public TemplateEvent[] onEnable = new TemplateEvent[0];
    public TemplateEvent[] onDisable = new TemplateEvent[0];
    [HideInInspector]
    public TemplateEvent[] onDisbale = new TemplateEvent[0];
    /// <summary>
    /// Stays null until the first AddSecondaryFunction call, and the copy constructor does not
    /// carry it over.
    /// </summary>
    protected EventGUIMenuItemSecondaryFunctionData[] secondaryFunctions;

    public EventGUIMenuItemSettingsData settings = new EventGUIMenuItemSettingsData();

    public EventGUIMenuItemData()
    {
        settings = new EventGUIMenuItemSettingsData();
    }
    
    /// <summary>
    /// Id, state and name fields are copied by value, while the onEnable and onDisable arrays are
    /// assigned by reference, so both items share the same array objects. Label, settings and
    /// submenu settings are rebuilt as new objects, so editing them on the copy leaves the source
    /// untouched.
    /// </summary>
    public EventGUIMenuItemData(EventGUIMenuItemData eventGUIMenuItemData)
    {
        id = eventGUIMenuItemData.id;
        active = eventGUIMenuItemData.active;
        onEnable = eventGUIMenuItemData.onEnable;
        onDisable = eventGUIMenuItemData.onDisable;
        name = eventGUIMenuItemData.name;
        rawName = eventGUIMenuItemData.rawName;
        lastActive = eventGUIMenuItemData.lastActive;
        buttonClick = eventGUIMenuItemData.buttonClick;
        activeChanged = eventGUIMenuItemData.activeChanged;
        label = new GUITextData();
        label.SetText(eventGUIMenuItemData.label.GetText());
        settings = new EventGUIMenuItemSettingsData();
        settings.activeByDefault = eventGUIMenuItemData.settings.activeByDefault;
        settings.buttonStyle = eventGUIMenuItemData.settings.buttonStyle;
        settings.icon = eventGUIMenuItemData.settings.icon;
        settings.hidden = eventGUIMenuItemData.settings.hidden;
        settings.horizontalAlign = eventGUIMenuItemData.settings.horizontalAlign;

        // The private expandedIsSet flag cannot be set here, so a pending one-shot flag on the
        // source is not carried to the copy.
        settings.subMenuSettings = new EventGUIMenuItemSubmenuSettingsData();
        settings.subMenuSettings.enabled = eventGUIMenuItemData.settings.subMenuSettings.enabled;
        settings.subMenuSettings.index = eventGUIMenuItemData.settings.subMenuSettings.index;
        settings.subMenuSettings.expanded = eventGUIMenuItemData.settings.subMenuSettings.expanded;
        settings.subMenuSettings.depth = eventGUIMenuItemData.settings.subMenuSettings.depth;
    }

    public virtual string GetLinkId()
    {
        return linkId;
    }
    public virtual void SetLinkId(string _linkId)
    {
        linkId = _linkId;
    }
    public virtual GUITextData GetLabel()
    {
        return label;
    }
    public virtual void SetLabelText(string _labelText)
    {
        // When label is null, setting the text does nothing.
        if (label != null)
        {
            label.SetText(_labelText);
        }
    }
    public virtual void SetActive(bool _active)
    {
        active = _active;
    }

    public virtual int GetSecondaryFunctionsLength()
    {
        int length = 0;
        // A list that was never created counts as zero entries.
        if (secondaryFunctions != null)
        {
            length = secondaryFunctions.Length;
        }
        return length;
    }
    public virtual EventGUIMenuItemSecondaryFunctionData GetSecondaryFunction(int index)
    {
        // Any index at or past the end returns null instead of throwing, so for a length of 2,
        // index 2 yields null.
        if (secondaryFunctions.Length > index)
        {
            return secondaryFunctions[index];
        }
        return null;
    }

    public virtual void AddSecondaryFunction(Texture2D enabledIcon, Texture2D disabledIcon, HorizontalAlign align, int targetMenuIndex)
    {
        // A null list is treated as empty, and Concat builds a new array each time. Two existing
        // entries give a new three-element array with the added entry last.
        secondaryFunctions = (secondaryFunctions ?? new EventGUIMenuItemSecondaryFunctionData[0]).Concat(new[] { new EventGUIMenuItemSecondaryFunctionData(enabledIcon, disabledIcon, align, targetMenuIndex) }).ToArray();
    }
}


[System.Serializable]
public class EventGUIMenuItemSecondaryFunctionData
{
    public Texture2D enabledIcon;
    public Texture2D disabledIcon;
    public HorizontalAlign align;
    public int targetMenuIndex;
    /// <summary>
    /// Not set by the constructor, so each new secondary function starts with activeState false.
    /// </summary>
    public bool activeState;
    
    public EventGUIMenuItemSecondaryFunctionData(Texture2D _enabledIcon, Texture2D _disabledIcon, HorizontalAlign _align, int _targetMenuIndex)
    {
        enabledIcon = _enabledIcon;
        disabledIcon = _disabledIcon;
        align = _align;
        targetMenuIndex = _targetMenuIndex;
    }
}

[System.Serializable]
public class EventGUIMenuItemSettingsData
{
    public bool activeByDefault;
    public string buttonStyle = "";
    public Texture2D icon;
    public EventGUIMenuItemSubmenuSettingsData subMenuSettings = new EventGUIMenuItemSubmenuSettingsData();
    public bool hidden;
    public HorizontalAlign horizontalAlign = HorizontalAlign.Center;

    public EventGUIMenuItemSettingsData()
    {
    }
}
[System.Serializable]
public class EventGUIMenuItemSubmenuSettingsData
{
    public bool enabled;
    public int index;
    public bool expanded;
    [HideInInspector]
    public int depth;
    /// <summary>
    /// Private, so it is not serialized, and only SetExpanded raises it.
    /// </summary>
    private bool expandedIsSet;

    public virtual void SetExpanded(bool _expanded)
    {
        expandedIsSet = true;
        expanded = _expanded;
    }
    public virtual bool IsExpandedSet()
    {
        // One-shot read: after SetExpanded(true), the first call returns true and clears the flag,
        // and every later call returns false until SetExpanded runs again.
        if (expandedIsSet)
        {
            expandedIsSet = false;
            return true;
        }
        else
        {
            return false;
        }
    }
}
