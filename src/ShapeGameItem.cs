/*
 * Serializable data pairing a scene object with image names, bool flags and a name.
 */
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable] public class ShapeGameItem {
	/// <summary>
	/// Loads data saved under the old field name "object".
	/// </summary>
	[FormerlySerializedAs("object")]
    public GameObject gameObject;
    public string[] images;
    public bool[] right;
	public string name = "";
}
