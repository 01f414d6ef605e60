/*
 * A preview image that registers with the manager's filter display manager only when it has no
 * filter display yet, and unregisters only when it has one.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class Menu3DImagePreview : Menu3DImageBase
{
	public Menu3DFilterDisplay filterDisplay;

	public override void AttachFilterDisplay()
	{
		if(!filterDisplay && manager && manager.filterDisplayManager)
		{
			manager.filterDisplayManager.AttachFilterDisplay(this);
		}
	}
	
	public override void DeatchFilterDisplay()
	{
		if(filterDisplay && manager && manager.filterDisplayManager)
		{
			manager.filterDisplayManager.DeatchFilterDisplay(this);
		}
	}
}
