/*
 * Holds a facingParented flag together with an overrideProperty flag; both default to false.
 */
using UnityEngine;

[System.Serializable]
public class Text3DSettingFacingParented
{
	public bool overrideProperty = false;
	public bool facingParented = false;
}
