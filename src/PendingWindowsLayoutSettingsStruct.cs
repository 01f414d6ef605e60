/*
 * Holds one pending layout change. Each constructor sets one value (content index, horizontal
 * alignment or vertical alignment) and raises its matching flag, so a reader can tell which
 * setting to apply.
 */
using System;
using UnityEngine;

[Serializable]
public class PendingWindowsLayoutSettingsStruct
{
	public bool setContentIndex = false;
	public int contentIndex;
	public bool setHorizontalAlign = false;
	public HorizontalAlign horizontalAlign;
	public bool setVerticalAlign = false;
	public VerticalAlign verticalAlign;
	
	public PendingWindowsLayoutSettingsStruct(int _contentIndex)
	{
		setContentIndex = true;
		contentIndex = _contentIndex;
	}
	public PendingWindowsLayoutSettingsStruct(HorizontalAlign _horizontalAlign)
	{
		setHorizontalAlign = true;
		horizontalAlign = _horizontalAlign;
	}
	public PendingWindowsLayoutSettingsStruct(VerticalAlign _verticalAlign)
	{
		setVerticalAlign = true;
		verticalAlign = _verticalAlign;
	}
}
