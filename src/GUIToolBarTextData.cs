/*
 * Holds the toolbar title label, which is created empty in the constructor.
 */
using UnityEngine;

[System.Serializable]
public class GUIToolBarTextData
{
	public GUITextData title = null;

	public GUIToolBarTextData()
	{
		title = new GUITextData();
	}
}
