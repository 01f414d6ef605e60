/*
 * Help page text data that adds nothing beyond GUIPageTextData.
 */
using UnityEngine;

[System.Serializable]
public class GUIHelpPageTextData : GUIPageTextData
{
	public GUIHelpPageTextData() 
	{
	}
}
