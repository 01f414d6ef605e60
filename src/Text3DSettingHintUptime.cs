/*
 * Holds a hint uptime, 0 by default, together with an overrideProperty flag.
 */
using UnityEngine;

[System.Serializable]
public class Text3DSettingHintUptime
{
	public bool overrideProperty = false;
	public float hintUptime = 0f;
}
