using System;
using UnityEngine;

/// <summary>
/// Stick to screen component.
/// </summary>
[AddComponentMenu("Accessories/Misc/StickToScreen")]
[System.Serializable]
public class StickToScreen : MonoBehaviour {

	/// <summary>
	/// The additional properties helper string.
	/// </summary>
	[HideInInspector]
	public 	string			additionalProperties;
	/// <summary>
	/// The sticky object.
	/// </summary>
	public	GameObject		stickyObject;
	/// <summary>
	/// The screen position. Only X, Y values and Z should be greater than 0.
	/// </summary>
	public	Vector3			screenPosition;
	/// <summary>
	/// The screen scale.
	/// </summary>
	public	Vector3			screenScale;
	/// <summary>
	/// The screen rotaion.
	/// </summary>
	public	Vector3			screenRotaion;
	/// <summary>
	/// The rotation lock flag.
	/// </summary>
	public	bool			rotationLock;
	/// <summary>
	/// The phase of animation.
	/// </summary>
	public	float			phase = 100.0f;

	/// <summary>
	/// The locked position.
	/// </summary>
	private	Vector3			lockPosition;
	/// <summary>
	/// The old position.
	/// </summary>
	private	Vector3			oldPosition;
	/// <summary>
	/// The old scale.
	/// </summary>
	private	Vector3			oldScale;
	/// <summary>
	/// The old rotation.
	/// </summary>
	private	Quaternion		oldRotation;
	/// <summary>
	/// The disabling flag.
	/// </summary>
	private	bool			isDisabled;

	/// <summary>
	/// Start in the first frame.
	/// </summary>
	public virtual void Start () {
		// The starting transform is cached as the unpinned state that phase blends from and that a
		// disabled camera restores.
		oldPosition = stickyObject.transform.position;
		oldScale = stickyObject.transform.localScale;
		oldRotation = stickyObject.transform.rotation;
	}

	/// <summary>
	/// Update per frame.
	/// </summary>
	public virtual void Update () {
		
		// OnPreCull stops while the camera is disabled, so the object is restored once here.
		// isDisabled prevents repeats until rendering resumes.
		if (!GetComponent<Camera>().enabled && !isDisabled) {
			isDisabled = true; 
			stickyObject.transform.position = oldPosition;
			stickyObject.transform.localScale = oldScale;
			stickyObject.transform.rotation = oldRotation;
		}

	}

	/// <summary>
	/// Pre-cull per frame.
	/// </summary>
	public virtual void OnPreCull () {

		isDisabled = false;

		// screenPosition x and y are viewport units from 0 to 1. z is the distance past the near
		// plane: near 0.3 and z 1 place it 1.3 units ahead.
		lockPosition = GetComponent<Camera>().ViewportToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, screenPosition.z + GetComponent<Camera>().nearClipPlane));
		// phase is a percentage, so 100 pins fully and 50 sits halfway between the cached and
		// pinned state. The blend always starts from the cached state, never the current one.
		stickyObject.transform.position = Vector3.Lerp (oldPosition, lockPosition, phase/100.0f);
		stickyObject.transform.localScale = Vector3.Lerp (oldScale, screenScale, phase/100.0f);
		if (rotationLock) {
			// The pinned rotation follows the camera, with screenRotaion added in its local frame.
			stickyObject.transform.rotation = Quaternion.Lerp (oldRotation, transform.rotation * Quaternion.Euler(screenRotaion), phase/100.0f);
		}
		else {
			stickyObject.transform.rotation = oldRotation;
		}

	}

}
