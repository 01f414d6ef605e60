/*
 * Captures and restores a kLine's settings along with its GameObject's transform. If the object
 * has a kLine, the GameObject overloads pass it to the kLine overloads; if not, they handle only
 * the transform. Setup and Apply copy the same fields in opposite directions, so a change to one
 * must be mirrored in the other.
 */
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class SerializableLineData : SerializableTransformData
{
	/// <summary>
	/// FormerlySerializedAs lets values stored under the keys base and peak load into lineBase and
	/// linePeak.
	/// </summary>
	[FormerlySerializedAs("base")]
	public LineEndStruct lineBase = new LineEndStruct();
	[FormerlySerializedAs("peak")]
	public LineEndStruct linePeak = new LineEndStruct();
	public Color tintColor = new Color(0.5f, 0.5f, 0.5f, 1);
	public int renderQueue = 3005;
	public bool visible = true;
	
	public bool ignoreGlobalSettings = false;
	
	/// <summary>
	/// The transform is captured once on either path, because the kLine overload calls base.Setup
	/// itself.
	/// </summary>
	public override void Setup(GameObject objectReference)
	{
		if(objectReference.GetComponent<kLine>())
		{
			Setup(objectReference.GetComponent<kLine>());
			return;
		}
		else
		{
			base.Setup(objectReference);
		}
	}
	
	public override void Apply(GameObject objectReference)
	{
		if(objectReference.GetComponent<kLine>())
		{
			Apply(objectReference.GetComponent<kLine>());
			return;
		}
		
		base.Apply(objectReference);
	}
	
	public virtual void Setup(kLine line)
	{
		base.Setup(line.gameObject);
		lineBase = line.lineBase;
		linePeak = line.linePeak;
		tintColor = line.tintColor;
		renderQueue = line.renderQueue;
		visible = line.visible;
		ignoreGlobalSettings = line.ignoreGlobalSettings;
	}
	
	/// <summary>
	/// The transform is written first, then each stored setting is assigned back in the same order
	/// Setup read it.
	/// </summary>
	public virtual void Apply(kLine line)
	{
		base.Apply(line.gameObject);
		line.lineBase = lineBase;
		line.linePeak = linePeak;
		line.tintColor = tintColor;
		line.renderQueue = renderQueue;
		line.visible = visible;
		line.ignoreGlobalSettings = ignoreGlobalSettings;
	}
}
