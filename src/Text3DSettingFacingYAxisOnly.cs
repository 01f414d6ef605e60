/*
 * Holds a facingYAxisOnly flag together with an overrideProperty flag; both default to false.
 */
using UnityEngine;

[System.Serializable]
public class Text3DSettingFacingYAxisOnly
{
	public bool overrideProperty = false;
	public bool facingYAxisOnly = false;
}
