/*
 * Holds an ignoreRightToLeft flag together with an overrideProperty flag; both default to false.
 */
using UnityEngine;

[System.Serializable]
public class Text3DSettingIgnoreRightToLeft
{
	public bool overrideProperty = false;
	public bool ignoreRightToLeft = false;
}
