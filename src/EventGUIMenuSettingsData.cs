/*
 * Holds serializable menu-wide settings: width limits, alignment, state handling, reset and action
 * switches, the separator and button gap, a handler object and function name, and a nested group
 * of submenu state options.
 */
using UnityEngine;

[System.Serializable]
public class EventGUIMenuSettingsData
{
    public int minimumWidth = 150;
    public bool minimizeWidth = true;
    public HorizontalAlign horizontalAlign = HorizontalAlign.None;
    public bool horizontalAlignRTLMirror;
    public bool preservedStates;
    public bool deselectableStates;
    public bool resetAtStart;
    public bool resetAtMenuChange;
    public bool actionAtStart;
    public bool actionAtMenuChange;
    public bool useSeparator = true;
    public int buttonGap = 6;
    public string menuHandlerFunction = "";
    public GameObject menuHandlerObject;
    public EventGUIMenuSubmenuSettingsData subMenuSettings = new EventGUIMenuSubmenuSettingsData();
}
/// <summary>
/// Submenu counterpart of the state options, keeping its own preservedStates and deselectableStates
/// separate from the menu-level ones.
/// </summary>
[System.Serializable]
public class EventGUIMenuSubmenuSettingsData
{
    public bool preservedStates;
    public bool deselectableStates;
    public bool closeOnAction;
}
