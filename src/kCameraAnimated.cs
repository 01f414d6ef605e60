/*
 * Keeps a camera at its own transform's position and, when a target is set and
 * looksAtTargetInPlayMode is on, turns it to face that target each frame. In VR the device
 * rotation is layered on top of the starting yaw captured in Start. LateUpdate then records the
 * final pose in currentPosition and currentRotation. Outside VR the angle offset is applied after
 * the look-at, so the offset is not undone by it.
 */
using UnityEngine;

[System.Serializable()]
[AddComponentMenu("Teltatix Assets NG/Cameras/CameraAnimated")]
public class kCameraAnimated : kCameraControl {
	
	public bool looksAtTargetInPlayMode = true;

	protected Quaternion originalRotationY;
	
	public override void Awake() {
		base.Awake();
		AddFlag(CameraFlag.Animated);
		AddFlag(CameraFlag.SwitchOnly);
		
		LookAtTarget();
		
		vrFieldOfView = kConstants.CAMERA_VR_FOV_ANIMATED;
	}
	
	public override void Start() {
		base.Start();
		// Only the yaw of the starting orientation is kept, so the placed camera's pitch and roll
		// never tilt the VR view; a start rotation of (20, 90, 5) gives Euler(0, 90, 0).
		originalRotationY = Quaternion.Euler(0, permanentOriginals.cameraTransform.rotation.eulerAngles.y, 0); 
	}
	
	public override void ResetCamera() {
		base.ResetCamera();
	}
	
	public virtual void LateUpdate() {
		StoreOldAxes();
		UpdateCameraInputTransform();
		StoreNewAxes();
		
		if (kGlobals.vr && cameraInputTransform != null) {
			// Apply the determined change.
			if (Screen.orientation != ScreenOrientation.PortraitUpsideDown) {
				unconstrainedTransform.rotation = originalRotationY * cameraInputTransform.rotation;
			} else {
				unconstrainedTransform.rotation = originalRotationY * cameraInputTransform.rotation * Quaternion.Euler(0, 0, 180);
			}
		}
		
		unconstrainedTransform.position = transform.position;
		LookAtTarget();
		
		if (!kGlobals.vr) {
			ApplyCameraAngleOffset();
		}
		
		currentPosition = transform.position;
		currentRotation = transform.rotation;
	}

	public override Vector3 GetUpdatedPosition() {
		return transform.position;
	}
	
	public override Quaternion GetUpdatedRotation() {
		return Quaternion.LookRotation(target.position - transform.position);
	}
	
	public override Vector3 GetUpdatedOriginalPosition() {
		return GetUpdatedPosition();
	}
	
	public override Quaternion GetUpdatedOriginalRotation() {
		return GetUpdatedRotation();
	}
	
	private void LookAtTarget() {
		if (target && looksAtTargetInPlayMode) {
			transform.LookAt(target, directionUp);
		}
	}
	
	public override void OnSetAnaglyph(object[] _params) {
		base.OnSetAnaglyph(_params);
	}
	
	public virtual void OnBeforeCameraChange(object[] _params) { 
		kCameraControl inputCamera = _params[1] as kCameraControl;

		// _params[1] is read as the camera being switched to; only when it is this camera in VR
		// does the field of view become 65, otherwise the permanent value is restored.
		if (inputCamera == this && kGlobals.vr) {
			originals.fieldOfView = 65f;
		} else {
			originals.fieldOfView = permanentOriginals.fieldOfView;
		}
	}
}
