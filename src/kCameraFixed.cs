/*
 * A camera that stays where it is placed and, while looksAtTargetInPlayMode is on and a target
 * exists, turns to face that target every LateUpdate. In VR the unconstrained transform is first
 * rotated by the camera input transform, with the starting yaw captured in Start put in front of
 * it. Outside VR the camera angle offset is applied after aiming. Each pass ends by recording the
 * transform's position and rotation as the current pose.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Cameras/CameraFixed")]
public class kCameraFixed : kCameraControl
{
	#region variables
	public bool looksAtTargetInPlayMode=true;

	protected Quaternion originalRotationY;
	#endregion

	#region Awake
	public override void Awake() {
		LookAtTarget();
		base.Awake();
		vrFieldOfView = kConstants.CAMERA_VR_FOV_FIXED;
	}
	#endregion

	#region Start
	public override void Start() {
		base.Start();
		// Keeps only the yaw of the permanent starting rotation, so a zero heading from the input
		// maps onto the camera's starting heading.
		originalRotationY = Quaternion.Euler(0, permanentOriginals.cameraTransform.rotation.eulerAngles.y, 0);
	}
	#endregion

	#region ResetCamera
	public override void ResetCamera() {
		base.ResetCamera();
	}
	#endregion

	#region LateUpdate
	public virtual void LateUpdate() {
		UpdateCameraInputTransform();
		if (unconstrainedTransform != null) {
			if (kGlobals.vr && cameraInputTransform != null) {
				// Under LandscapeRight an extra 180-degree roll about Z is appended; every other
				// orientation uses the input rotation as is.
				if (Screen.orientation != ScreenOrientation.LandscapeRight) {
					unconstrainedTransform.rotation = originalRotationY * cameraInputTransform.rotation;
				} else {
					unconstrainedTransform.rotation = originalRotationY * cameraInputTransform.rotation * Quaternion.Euler(0, 0, 180);
				}
			}
			unconstrainedTransform.position = transform.position;
		}
		LookAtTarget();
		if (!kGlobals.vr) ApplyCameraAngleOffset();
		currentPosition = transform.position;
		currentRotation = transform.rotation;
	}
	#endregion

	#region Controller component functions
	#region LookAtTarget
	void LookAtTarget() {
		if (target && looksAtTargetInPlayMode) {
			transform.LookAt(target);
		}
	}
	#endregion

	#region OnSetAnaglyph
	public override void OnSetAnaglyph(params object[] _params) {
		base.OnSetAnaglyph(_params);
	}
	#endregion

	#region OnBeforeCameraChange
	public virtual void OnBeforeCameraChange(params object[] _params) {
		kCameraControl toCamera = _params[0] as kCameraControl;
		// Only _params[1] decides: when it is this camera and VR is on, the working field of view
		// becomes 65; otherwise it is restored from the permanent original.
		if ((_params[1] as kCameraControl) == this && kGlobals.vr) {
			originals.fieldOfView = 65f;
		} else {
			originals.fieldOfView = permanentOriginals.fieldOfView;
		}
	}
	#endregion
	#endregion
}
