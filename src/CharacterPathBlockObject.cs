/*
 * Tests whether one circular obstacle lies across a character's forward path on the horizontal
 * plane, and draws debug lines of the test. An obstacle whose transform carries a disabled Camera
 * never blocks.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

[System.Serializable]
public class CharacterPathBlockObject
{
	[HideInInspector] public string name;

	[FormerlySerializedAs("object")]
	public Transform transform;
	public float radius;

	public virtual bool IsBlocked(Transform characterTransform, float characterRadius)
	{
		if (transform)
		{
			if (transform.GetComponent<Camera>() && !transform.GetComponent<Camera>().enabled)
			{
				return false;
			}

			Vector3 characterPosition = characterTransform.position;
			Vector3 characterForward = characterTransform.forward;

			Vector3 blockObjectPosition = transform.position;
			// Flattening the obstacle to the character's height makes the test two-dimensional, so
			// height differences never add to the distance.
			blockObjectPosition.y = characterPosition.y;

			Ray characterRayForward = new Ray(characterPosition, characterForward);

			Ray characterRayToBlockObject = new Ray(characterPosition, blockObjectPosition - characterPosition);

			// The forward vector has unit length, so the cross product's magnitude is the
			// perpendicular distance from the obstacle to the forward line.
			Vector3 cross	= Vector3.Cross(characterRayForward.direction, blockObjectPosition - characterRayForward.origin);
			float distance	= Vector3.Distance(blockObjectPosition, characterPosition);

			Debug.DrawLine(transform.position, transform.position + cross, Color.white);
			Debug.DrawLine(characterRayForward.origin, characterRayForward.origin + characterRayForward.direction * distance, Color.gray);

			Debug.DrawLine(transform.position, transform.position + cross.normalized * (radius + characterRadius), Color.yellow);
			Debug.DrawLine(transform.position, transform.position + cross.normalized * radius, Color.red);

			float distanceToLine	= cross.magnitude;
			float distanceLimit		= characterRadius + radius;


			// All three must hold: the obstacle is near the line, within radius plus twice
			// characterRadius, and under 90 degrees off forward. With both radii 1 and the
			// obstacle 2.5 straight ahead, 0 < 2, 2.5 < 3 and 0 degrees, so it blocks.
			if (distanceToLine < distanceLimit
			&&  distance < distanceLimit + characterRadius
			&&  Vector3.Angle(characterRayForward.direction, characterRayToBlockObject.direction) < 90f)
			{
				return true;
			}
		}

		return false;
	}
}
