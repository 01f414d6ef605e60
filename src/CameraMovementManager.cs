using UnityEngine;
using System;

// Structure for per-parallel-element animation clips.
[System.Serializable]
public class CameraMovementManagerParallelAnimationDataStruct
{
	/// <summary>
	/// Still serialized by Unity; only hidden from the Inspector.
	/// </summary>
	[HideInInspector]
	public string name;
	public Animation anim;
	public AnimationClip clip;
	public float time;
}

// Structure for per-camera-group elements.
[System.Serializable]
public class CameraMovementManagerFieldCameraGroupStruct
{
	
	public string name;
	
	/// <summary>
	/// Starts as an empty array rather than null, so loops over it work before anything is
	/// assigned.
	/// </summary>
	public kCameraControl[] cameras = new kCameraControl[0];
}

[System.Serializable]
public class CameraMovementManagerDebugLine
{
    public Vector3 from;
    public Vector3 to;
    public Color color;

    public CameraMovementManagerDebugLine(Vector3 from, Vector3 to, Color color)
    {
        this.from   = from;
        this.to     = to;
        this.color  = color;
    }
}

/// <summary>
/// Moves the camera between the views of a scene. Cameras can be grouped into fields (a
/// fieldTransform each, fieldCameraData); two fields listed together in a fieldMatchData entry are
/// copies of one another (e.g. the walls of a 3D menu), so a view in one field has its twin in the
/// other and flights between them are built through those twins.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class CameraMovementManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public CameraMovementManagerFieldCameraStruct[] fieldCameraData = new CameraMovementManagerFieldCameraStruct[0];

	public CameraMovementManagerFieldMatchStruct[] fieldMatchData = new CameraMovementManagerFieldMatchStruct[0];

	/// <summary>
	/// Flies to the camera named cameraName at that camera's own flying speed.
	/// </summary>
	public virtual void SwitchCamera(string cameraName, FlyingInterpolation interpolation, bool matchReverse)
	{
		k.cameraManager.Match(cameraName, interpolation, matchReverse);
	}

	public virtual void SwitchCamera(string cameraName, FlyingInterpolation interpolation, bool matchReverse, float flyingSpeed)
	{
		k.cameraManager.Match(cameraName, flyingSpeed, interpolation, matchReverse);
	}

	/// <summary>
	/// The indexes in fieldCameraData of the fields that hold the two cameras: x for the camera
	/// named fromCameraName, y for toCameraName, -1 where a camera is in no field. Where a camera
	/// is in several fields, a pair of matching fields is preferred.
	/// </summary>
	public virtual Vector2 GetFieldMatch(string fromCameraName, string toCameraName)
	{
		int[] fromFields = GetFieldIndexes(fromCameraName);
		int[] toFields = GetFieldIndexes(toCameraName);

		foreach (int fromField in fromFields)
		{
			foreach (int toField in toFields)
			{
				if (FieldMatch(fromField, toField))
				{
					return new Vector2(fromField, toField);
				}
			}
		}

		return new Vector2(fromFields.Length > 0 ? fromFields[0] : -1, toFields.Length > 0 ? toFields[0] : -1);
	}

	public virtual int[] GetFieldIndexes(string cameraName)
	{
		int[] result = new int[0];

		for (int i = 0; i < fieldCameraData.Length; i++)
		{
			foreach (kCameraControl camera in fieldCameraData[i].cameras)
			{
				if (camera && camera.name == cameraName)
				{
					System.Array.Resize(ref result, result.Length + 1);
					result[result.Length - 1] = i;
					break;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// True when the two fields are different fields listed together in a fieldMatchData entry.
	/// </summary>
	public virtual bool FieldMatch(int fieldIndex, int otherFieldIndex)
	{
		if (fieldIndex < 0 || otherFieldIndex < 0 || fieldIndex >= fieldCameraData.Length || otherFieldIndex >= fieldCameraData.Length || fieldIndex == otherFieldIndex)
		{
			return false;
		}

		Transform field = fieldCameraData[fieldIndex].fieldTransform;
		Transform otherField = fieldCameraData[otherFieldIndex].fieldTransform;

		foreach (CameraMovementManagerFieldMatchStruct match in fieldMatchData)
		{
			if (System.Array.IndexOf(match.matchingFieldTransforms, field) > -1 && System.Array.IndexOf(match.matchingFieldTransforms, otherField) > -1)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Places alignTransform and alignTargetTransform in alignField where referenceTransform and
	/// referenceTargetTransform are in referenceField: the same position and rotation relative to
	/// the field.
	/// </summary>
	public virtual void AlignCamera(Transform referenceField, Transform alignField, Transform referenceTransform, Transform referenceTargetTransform, Transform alignTransform, Transform alignTargetTransform)
	{
		Quaternion fieldRotation = alignField.rotation * Quaternion.Inverse(referenceField.rotation);

		if (referenceTransform && alignTransform)
		{
			alignTransform.position = alignField.TransformPoint(referenceField.InverseTransformPoint(referenceTransform.position));
			alignTransform.rotation = fieldRotation * referenceTransform.rotation;
		}

		if (referenceTargetTransform && alignTargetTransform)
		{
			alignTargetTransform.position = alignField.TransformPoint(referenceField.InverseTransformPoint(referenceTargetTransform.position));
			alignTargetTransform.rotation = fieldRotation * referenceTargetTransform.rotation;
		}
	}
}
