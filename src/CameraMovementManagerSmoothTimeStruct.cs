/*
 * Pairs source and destination camera lists with a smoothing AnimationCurve.
 */
using UnityEngine;

[System.Serializable]
public class CameraMovementManagerSmoothTimeStruct
{

	// hide
	[HideInInspector]
	public string name;

	public kCameraControl[] fromCameras = new kCameraControl[]{};

	public kCameraControl[] toCameras = new kCameraControl[]{};

	public AnimationCurve smoothCurve;
}
