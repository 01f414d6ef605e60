/*
 * Holds a facing flag together with an overrideProperty flag; both default to false.
 */
using UnityEngine;

[System.Serializable]
public class Text3DSettingFacing
{
	public bool overrideProperty = false;
	public bool facing = false;
}
