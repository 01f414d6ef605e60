using System;
using UnityEngine;

/// <summary>
/// Look at the camera.
/// </summary>
[AddComponentMenu("Accessories/Misc/LookAtTheCamera")]
[System.Serializable]
public class LookAtTheCamera : MonoBehaviour {

	/// <summary>
	/// The additional properties helper string.
	/// </summary>
	[HideInInspector]
	public	string			additionalProperties;
	/// <summary>
	/// The damping.
	/// </summary>
	public	float			damping = 6.0f;

	/// <summary>
	/// The reset.
	/// </summary>
	private	Vector3			reset = Vector3.zero;
	/// <summary>
	/// The target cam.
	/// </summary>
	public 	GameObject 		targetCam;
	/// <summary>
	/// Option to look at object instead of camera.
	/// </summary>
	public	bool			lookAtObject;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public virtual void Awake () {
		if (targetCam) {
			// The target's starting position is the fallback aim point while its camera is
			// disabled.
			reset = targetCam.transform.position;
		}
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	public virtual void Start () {
		if (GetComponent<Rigidbody>()) {
			// Frozen rotation keeps physics from fighting the rotation set in LateUpdate.
			GetComponent<Rigidbody>().freezeRotation = true;
		}
	}

	/// <summary>
	/// Late update.
	/// </summary>
	public virtual void LateUpdate () {
		Vector3 target;
		
		target = new Vector3();
		
		if (targetCam) {
			// && binds before ||, so the live position is used when the target has an enabled
			// Camera, or when lookAtObject is set.
			if ((bool)targetCam.GetComponent<Camera>() && targetCam.GetComponent<Camera>().enabled || lookAtObject) {
				target = targetCam.transform.position;
			}
			else {
				target = reset;
			}
			Quaternion rotation = Quaternion.LookRotation(target - transform.position);
			// Eases toward the target. At damping 6 and 60 fps, each frame covers about a tenth of
			// the remaining angle.
			transform.rotation = Quaternion.Slerp (transform.rotation, rotation, Time.deltaTime * damping);
		}
	}

}
