/*
 * Holds a background flag together with an overrideProperty flag; both default to false.
 */
using UnityEngine;

[System.Serializable]
public class Text3DSettingBackground
{
	public bool overrideProperty = false;
	public bool background = false;
}
