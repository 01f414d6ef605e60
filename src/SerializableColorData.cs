/*
 * Keeps a list of colours keyed by string id as serializable data. Its setup, apply,
 * transform-list, position and gizmo hooks are empty and virtual, so subclasses can override them.
 */
using UnityEngine;

[System.Serializable]
public class SerializableColorDataStruct
{
    public string id;
    public Color color;
}

[System.Serializable]
public class SerializableColorData : SerializableData
{
    public SerializableColorDataStruct[] colors = new SerializableColorDataStruct[] { };

    public virtual void Setup(GameObject _object)
    {
    }

    public virtual void Apply(GameObject _object)
    {
    }

    public virtual void ResetTransformList()
	{
	}

	public virtual void AddPosition(Vector3 position, Quaternion rotation, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
	{
	}

	public virtual void DrawGizmos()
	{

	}
}
