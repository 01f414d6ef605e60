/*
 * Describes a drawn line as a component whose base and peak ends each carry an offset, symbol,
 * colour, width and symbol scale; only the base holds a GameObject reference. FormerlySerializedAs
 * makes Unity load values stored under the keys object, base and peak into these fields, so
 * removing those attributes drops such data.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class LineBase
{
	public float offset = 0.0f;
	[FormerlySerializedAs("object")]
	public GameObject objectReference = null;
	public PeakSymbol symbol;
	public Color color = new Color(0.0f, 0.0f, 0.0f);
	public float lineWidth = 0.02f;
	public Vector3 symbolScale = new Vector3(1.0f, 1.0f, 1.0f);
}

[System.Serializable]
public class LinePeak
{
	public float offset = 0.0f;
	public PeakSymbol symbol;
	public Color color = new Color(0.0f, 0.0f, 0.0f);
	public float lineWidth = 0.02f;
	public Vector3 symbolScale = new Vector3(1.0f, 1.0f, 1.0f);
}

[AddComponentMenu("Accessories/Dummy/Line")]
[System.Serializable]
public class Line : MonoBehaviour
{
	[HideInInspector] //removes the additional properties from the Inspector View
	public string additionalProperties;
	
	[FormerlySerializedAs("base")]
	public LineBase lineBase;
	public Color materialTintColor = new Color(0.50f, 0.50f, 0.50f, 1.00f);
	[FormerlySerializedAs("peak")]
	public LinePeak linePeak;
	public int renderQueue = 3005;
	public bool visible = true;
	public bool ignoreGlobalSettings = false; // if set to true, will not get changed by global settings
}
