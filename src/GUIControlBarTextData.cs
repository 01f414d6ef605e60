/*
 * Keeps a shared label object for each added control button and finds it by the button's id.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class GUIControlButtonTextData
{
	public ControlButtonStruct controlButtonStruct = null;
	public GUITextData label = new GUITextData();

	public GUIControlButtonTextData(ControlButtonStruct _controlButtonStruct)
	{
		controlButtonStruct = _controlButtonStruct;

		label = new GUITextData();
		// Hands the new label to the button struct, so the struct and this wrapper share one
		// object and text set through either shows in both.
		_controlButtonStruct.label = label;
	}
}

[System.Serializable]
public class GUIControlBarTextData
{
	public GUIControlButtonTextData[] controlButtons = new GUIControlButtonTextData[0];
	
	public GUIControlBarTextData() 
	{
	}
	
	public virtual void AddControlButtonStruct(ControlButtonStruct controlButtonStruct)
	{
		controlButtons = controlButtons.Concat(new GUIControlButtonTextData[] {new GUIControlButtonTextData(controlButtonStruct)}).ToArray();
	}
		
	public virtual GUITextData GetControlButtonLabel(string id)
	{
		int i = 0;
		for (i = 0; i < controlButtons.Length; i++)
		{
			// Returns the first button whose id matches, because adding a button never checks for
			// duplicate ids.
			if (controlButtons[i].controlButtonStruct.id == id)
			{
				return controlButtons[i].label;
			}
		}
		
		return null;
	}
}
