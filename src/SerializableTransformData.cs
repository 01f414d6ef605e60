/*
 * Base snapshot of a GameObject's Transform, kept as a ScriptableObject so that component-specific
 * subclasses inherit it and call these versions for the transform part. Setup reads the world and
 * local position, the rotation and the local scale, and Apply writes them back. A separate list
 * gathers extra poses through AddPosition and is emptied by ResetTransformList.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// One recorded pose, holding world and local values side by side, as appended by AddPosition.
/// </summary>
[System.Serializable]
public class SerializableTransformDataObject
{
	public Vector3 position;
	public Quaternion rotation;
	public Vector3 localPosition;
	public Quaternion localRotation;
	public Vector3 localScale;
	
	public SerializableTransformDataObject(Vector3 _position, Quaternion _rotation, Vector3 _localPosition, Quaternion _localRotation, Vector3 _localScale)
	{
		position = _position;
		rotation = _rotation;
		localPosition = _localPosition;
		localRotation = _localRotation;
		localScale = _localScale;
	}
}

[System.Serializable]
public class SerializableTransformData : ScriptableObject
{
	public SerializableTransformDataObject[] transforms = new SerializableTransformDataObject[0];
	
	public Vector3 position;
	public Quaternion rotation;
	public Vector3 localPosition;
	public Quaternion localRotation;
	public Vector3 localScale;
	
	public virtual void Setup(GameObject objectReference)
	{
		position = objectReference.transform.position;
		rotation = objectReference.transform.rotation;
		localPosition = objectReference.transform.localPosition;
		localRotation = objectReference.transform.localRotation;
		localScale = objectReference.transform.localScale;
	}
	
	/// <summary>
	/// World position and rotation are set first and then overwritten by the local values. The end
	/// pose is therefore the stored local pose under whatever parent the object has now. Example:
	/// captured under a parent at x=10 with localPosition x=1, then applied under a parent at x=0,
	/// the object ends at x=1, not 11.
	/// </summary>
	public virtual void Apply(GameObject objectReference)
	{
		objectReference.transform.position = position;
		objectReference.transform.rotation = rotation;
		objectReference.transform.localPosition = localPosition;
		objectReference.transform.localRotation = localRotation;
		objectReference.transform.localScale = localScale;
	}
	
	public virtual void ResetTransformList()
	{
		transforms = new SerializableTransformDataObject[0];
	}
	
	public virtual void AddPosition(Vector3 position, Quaternion rotation, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
	{
		// Concat followed by ToArray builds a new array one entry longer on each call, with
		// earlier entries kept in order.
		transforms = transforms.Concat(new SerializableTransformDataObject[1]{new SerializableTransformDataObject(position, rotation, localPosition, localRotation, localScale)}).ToArray();
	}
	
	public void DrawGizmos()
	{
	}
	
	public SerializableTransformData() : base()
	{
		transforms = new SerializableTransformDataObject[0];
	}
}
