/*
 * Holds a kHint value together with an overrideProperty flag, which is false by default.
 */
using UnityEngine;

[System.Serializable]
public class Text3DSettingCustomHint
{
	public bool overrideProperty = false;
	public kHint customHint;
}
