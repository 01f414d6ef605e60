/*
 * Applies vertical pitch speed and rotation range to the kCameraOrbit on the same object, but only
 * when that orbit has a nonzero vertical limit. Start applies them once, and Update reapplies them
 * whenever a value changes.
 */
using UnityEngine;

[System.Serializable]
public class CameraRotationVerticalSettings : MonoBehaviour {
	public float pitchSpeed = 1.0f;
	[Range(0.0f, 1.0f)]	public float rotationYMin = 0.33f;
	[Range(0.0f, 1.0f)]	public float rotationYMax = 0.66f;
	[HideInInspector] public string additionalProperties;
	
	/// <summary>
	/// These start at the field defaults, so Update reapplies nothing until a value differs from
	/// those defaults.
	/// </summary>
	private float lastPitchSpeed = 1.0f;
	private float lastRotationYMin = 0.33f;
	private float lastRotationYMax = 0.66f;
	
	private kCameraOrbit cameraOrbit;
	
	public virtual void  Start () {
		cameraOrbit = gameObject.GetComponent<kCameraOrbit>();
		if(cameraOrbit != null){
			if(cameraOrbit.orbitMinimumY != 0 || cameraOrbit.orbitMaximumY != 0){
				cameraOrbit.SetRotationY(pitchSpeed, rotationYMin, rotationYMax);
			}
		}
	}
	
	public virtual void  Update () {
		// Update applies a change only when a kCameraOrbit is on this object and has vertical
		// limits, matching the test that Start applies.
		if(lastPitchSpeed != pitchSpeed || lastRotationYMin != rotationYMin || lastRotationYMax != rotationYMax){
			lastPitchSpeed = pitchSpeed;
			lastRotationYMin = rotationYMin;
			lastRotationYMax = rotationYMax;
			if(cameraOrbit != null && (cameraOrbit.orbitMinimumY != 0 || cameraOrbit.orbitMaximumY != 0)){
				cameraOrbit.SetRotationY(pitchSpeed, rotationYMin, rotationYMax);
			}
		}
	}
}
