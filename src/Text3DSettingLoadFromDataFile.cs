/*
 * Holds a loadFromDataFile flag, true by default unlike its overrideProperty flag.
 */
using UnityEngine;

[System.Serializable]
public class Text3DSettingLoadFromDataFile
{
	public bool overrideProperty = false;
	public bool loadFromDataFile = true;
}
