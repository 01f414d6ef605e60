using UnityEngine;

/// <summary>
/// Field transforms to align when updateAlignment is on.
/// </summary>
[System.Serializable]
public class CameraMovementManagerFieldMatchStruct
{
	// hide name
	[HideInInspector]
	public string name;

	// on or off
	public bool updateAlignment;

	// match colliders with configured fields cameras fields
	public Transform[] matchingFieldTransforms = new Transform[]{};
}
