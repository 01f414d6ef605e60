/*
 * Holds a bend value, 0 by default, together with an overrideProperty flag.
 */
using UnityEngine;

[System.Serializable]
public class Text3DSettingBendValue
{
	public bool overrideProperty = false;
	public float bendValue = 0f;
}
