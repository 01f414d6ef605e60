using UnityEngine;

/// <summary>
/// Base of the snapshot types; every method does nothing here and is overridden as needed.
/// </summary>
[System.Serializable]
public class SerializableData : ScriptableObject {
	public virtual void Setup (GameObject gameObject) {}
	public virtual void Apply (GameObject gameObject) {}
	
	public virtual void ResetTransformList () {}
	public virtual void AddPosition (Vector3 position, Quaternion rotation, Vector3 localPosition, Quaternion localRotation, Vector3 localScale) {}
	
	public virtual void DrawGizmos () {}
}
