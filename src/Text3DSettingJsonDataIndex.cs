/*
 * Holds a JSON data index, 0 unless set, together with an overrideProperty flag.
 */
using UnityEngine;

[System.Serializable]
public class Text3DSettingJsonDataIndex
{
	public bool overrideProperty = false;
	public int jsonDataIndex;
}
