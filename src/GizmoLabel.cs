using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Editor labels for the template events: each label is a text in a colour shown at an object's
/// position plus an offset. Labels are written in lines of charY characters of pixelSize world
/// units, so callers stack extra lines at multiples of pixelSize * charY.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class GizmoLabel : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public float pixelSize = 0.02f;
	public float charY = 8f;

	[System.Serializable]
	public class Label
	{
		public GameObject target;
		public string text;
		public Color color;
		public Vector3 offset;
	}

	public List<Label> labels = new List<Label>();

	public virtual void SetLabel(GameObject target, string text, Color color)
	{
		SetLabel(target, text, color, Vector3.zero);
	}

	/// <summary>
	/// Sets the label of target at offset, replacing the one already there.
	/// </summary>
	public virtual void SetLabel(GameObject target, string text, Color color, Vector3 offset)
	{
		foreach (Label label in labels)
		{
			if (label.target == target && label.offset == offset)
			{
				label.text = text;
				label.color = color;
				return;
			}
		}
		labels.Add(new Label { target = target, text = text, color = color, offset = offset });
	}
}
