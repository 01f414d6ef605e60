/*
 * Makes this object follow a target transform, either by parenting to it in Awake when child is
 * set, or each frame by easing position toward target plus offset and rotation toward the target's
 * rotation.
 */
using System;
using UnityEngine;
using Serialization = UnityEngine.Serialization;

[System.Serializable]
public class RaceFollowCartCircusMaximus : MonoBehaviour
{
	// Extra JSON properties
	[HideInInspector]
	public string additionalProperties;

	/// <summary>
	/// Keeps values that were serialized under the field name "object".
	/// </summary>
	[Serialization.FormerlySerializedAsAttribute("object")]
	public Transform target;
	public float positionLerpSpeed = 16.0f;
	public float rotationLerpSpeed = 3.0f;

	public Vector3 positionOffset;

	public bool child;

	public virtual void Awake ()
    {
		if (child)
		{
			transform.parent = target.transform;
		}

		// A zero offset counts as unset. The starting distance to the target is captured instead,
		// so the object keeps its initial placement.
		if (positionOffset == Vector3.zero)
		{
			positionOffset = transform.position - target.position;
		}
	}

	public virtual void Update ()
    {
		if (!child)
		{
			transform.position = Vector3.Lerp(transform.position, target.position + positionOffset, Time.deltaTime * positionLerpSpeed);
			transform.rotation = Quaternion.Lerp(transform.rotation, target.rotation, Time.deltaTime * rotationLerpSpeed);
		}
	}
}
