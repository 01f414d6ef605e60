/*
 * Moves the object smoothly toward an offset from where it started while hover is on, and back to
 * its start when hover is off. DoHover only sets the target position. Update then eases the
 * transform toward that target each frame and snaps it exactly once it is within
 * distanceThreshold. Awake must run first, because it records the start point that every target is
 * built from.
 */
using UnityEngine;

[System.Serializable]
public class KozetlemezekHoverObjectDistances {

	public float x;
	public float y;
	public float z;

}

[System.Serializable]
public class KozetlemezekHoverObject : MonoBehaviour {

	[HideInInspector]
    public string additionalProperties;

	public float speed = 1f;
	public KozetlemezekHoverObjectDistances distanceData = new KozetlemezekHoverObjectDistances();
	public float distanceThreshold = 0.001f;

	/// <summary>
	/// Captured once in Awake, so offsets are always measured from the starting pose. Update keeps
	/// pulling the transform back toward its target, even if something else moves it.
	/// </summary>
	private Vector3 originalPosition;
	private Vector3 desiredPosition;
	private Vector3 tempPos;

	public virtual void Awake() {
		originalPosition 	= transform.position;
		desiredPosition 	= transform.position;
	}

	public virtual void Update() {

		if ( desiredPosition != transform.position ) {

			// Each lerp covers only a fraction of the remaining gap, so the transform would
			// approach the target without ever reaching it. This snap ends the motion; without it
			// Update would keep writing the position forever.
			if ( Vector3.Distance(desiredPosition, transform.position) <= distanceThreshold ) {
				transform.position = desiredPosition;
				return;
			}

			tempPos 	= transform.position;
			// The lerp factor is deltaTime * speed. With speed 1 at 50 fps, each frame closes 2%
			// of the remaining distance on every axis.
			tempPos.x 	= Mathf.Lerp(transform.position.x, desiredPosition.x, Time.deltaTime * speed);
			tempPos.y 	= Mathf.Lerp(transform.position.y, desiredPosition.y, Time.deltaTime * speed);
			tempPos.z 	= Mathf.Lerp(transform.position.z, desiredPosition.z, Time.deltaTime * speed);
			transform.position = tempPos;
		}

	}

	/// <summary>
	/// _params[0] is turned into a bool. An axis whose distance is 0 keeps its current target, and
	/// that target is the original coordinate, since only this method changes desiredPosition.
	/// </summary>
	public virtual void DoHover( object[] _params ) {
		if ( System.Convert.ToBoolean( _params[0] ) ) {

			if ( distanceData.x != 0 ) {
				desiredPosition.x = originalPosition.x + distanceData.x;
			}

			if ( distanceData.y != 0 ) {
				desiredPosition.y = originalPosition.y + distanceData.y;	
			}

			if ( distanceData.z != 0 ) {
				desiredPosition.z = originalPosition.z + distanceData.z;
			}

		} else {
			desiredPosition = originalPosition;
		}
	}

}
