/*
 * Holds an isTrigger flag together with an overrideProperty flag; both default to false.
 */
using UnityEngine;

[System.Serializable]
public class Text3DSettingIsTrigger
{
	public bool overrideProperty = false;
	public bool isTrigger = false;
}
