/*
 * Describes a camera path as a list of segments, each pairing a camera curve with a target curve
 * and carrying speed, distance and tangent settings, alongside a debug block.
 */
using UnityEngine;
using System;

[Serializable]
public class CameraPathCurveManagerSegmentStruct {
	public PathCurve cameraPathCurve;
	public PathCurve targetPathCurve;
	public float length;
	public float calculatedCameraSpeed;
	public float relativeCameraSpeed;
	public float averageTargetDistance;
	public KeyframeStructTangentTpye inTangentType = KeyframeStructTangentTpye.Constant;
	public KeyframeStructTangentTpye outTangentType = KeyframeStructTangentTpye.Constant;
	public Color debugColor = Color.clear;
}

[Serializable]
public class CameraPathCurveManagerDebugStruct {
	/// <summary>
	/// Back-reference set by the manager's Awake.
	/// </summary>
	CameraPathCurveManager manager;
	public Camera camera;
	public float anchorPointIndex;
	float anchorPointCount;
	public GameObject closestAnchorObject;
	public float anchorPointDummy;
	public float cameraPathProgress;
	
	Vector3 cameraSegmentPosition;
	Vector3 targetSegmentPosition;
	
	public virtual void SetManager(CameraPathCurveManager _manager) {
		manager = _manager;
	}
}

[Serializable]
[ExecuteInEditMode]
public class CameraPathCurveManager : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
	
	public Color debugColor = Color.yellow;
	public CameraPathCurveManagerSegmentStruct[] segments = new CameraPathCurveManagerSegmentStruct[0];
	public CameraPathCurveManagerDebugStruct debug = new CameraPathCurveManagerDebugStruct();

	public kCameraControl animatedCamera;
	public bool createAnimation;
	public AnimationAssembler cameraAnimationAssembler;
	
	/// <summary>
	/// Because of ExecuteInEditMode this also runs in the editor, but the debug camera is disabled
	/// and destroyed only in play mode.
	/// </summary>
	public virtual void Awake() {
		debug.SetManager(this);
		
		if (Application.isPlaying) {
			if (debug.camera) {
				debug.camera.enabled = false;
				// The render texture is released and destroyed before the camera object, and the
				// reference is cleared so the camera no longer points at it.
				if (debug.camera.targetTexture) {
					debug.camera.targetTexture.Release();
					DestroyImmediate(debug.camera.targetTexture);
					debug.camera.targetTexture = null;
				}
				DestroyImmediate(debug.camera.gameObject);
			}
		}
	}
}
