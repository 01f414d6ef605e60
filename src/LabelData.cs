/*
 * Serializable record tying a label string, color and offset to a target Transform, with name
 * stored but hidden from the inspector.
 */
using UnityEngine;

#pragma warning disable 0168
#pragma warning disable 0219

[System.Serializable]
public class LabelData : System.Object {

	[HideInInspector]
	public string name;
	public string label;
	public Transform target;
	public Vector3 offset;
	public Color color;

	public LabelData (string _name, string _label, Transform _target, Color _color, Vector3 _offset) {
		name = _name;
		label = _label;
		target = _target;
		offset = _offset;
		color = _color;
	}
}
