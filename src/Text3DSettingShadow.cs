/*
 * Holds a shadow flag together with an overrideProperty flag; both default to false.
 */
using UnityEngine;

[System.Serializable]
public class Text3DSettingShadow
{
	public bool overrideProperty = false;
	public bool shadow = false;
}
