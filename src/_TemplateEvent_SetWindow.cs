/*
 * Serializable settings holders for a window event: a visibility value with a set switch and a
 * negate option, a size with a set switch, and a function name with arrays of typed parameters.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

[Serializable]
public class TemplateEventWindowSettingsVisible
{
	public bool setVariable = false;
	public bool value = false;
	public bool negate = false;
}
[Serializable]
public class TemplateEventWindowSettingsSize
{
    public bool setVariable = false;
    public Vector2 value = Vector2.zero;
}
[Serializable]
public class TemplateEventWindowSettingsFunction
{
	public string functionName;
	public bool[] booleanParameters = new bool[0];
	public int[] intParameters = new int[0];
	public float[] floatParameters = new float[0];
	public string[] stringParameters = new string[0];
	public GameObject[] gameObjectParameters = new GameObject[0];
}
