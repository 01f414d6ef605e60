/*
 * Describes one select page as plain serializable data: a title, text labels, option groups and
 * action buttons. The content class builds one label row per label, one check box per option and
 * one button per button entry, and uses each button's type to decide what a click does.
 */
using System;
using UnityEngine;
using LitJson;

[Serializable]
public class WindowSoldarelModelButtonStructData
{
	/// <summary>
	/// A button whose type is never set defaults to GoBack, so clicking it resets the check boxes
	/// and returns the window to content index 0.
	/// </summary>
	public WindowSoldarelModelButtonStructDataType type = WindowSoldarelModelButtonStructDataType.GoBack;
	public GUITextData label = new GUITextData();
}

[Serializable]
public class WindowSoldarelModelSelectOptionStructData
{
	public bool state;
	public GUITextData label = new GUITextData();
}

[Serializable]
public class WindowSoldarelModelSelectStructData
{
	public WindowSoldarelModelSelectOptionStructData[] options = new WindowSoldarelModelSelectOptionStructData[0];
}

[Serializable]
public class WindowSoldarelModelSelectData
{
    public GUITextData title = new GUITextData();
	public GUITextData[] labels = new GUITextData[0];
	public WindowSoldarelModelSelectStructData[] selects = new WindowSoldarelModelSelectStructData[0];
	public WindowSoldarelModelButtonStructData[] buttons = new WindowSoldarelModelButtonStructData[0];
}
