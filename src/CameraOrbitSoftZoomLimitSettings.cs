/*
 * Pushes inspector-edited soft zoom limits and zoom speed to the kCameraOrbit on the same object.
 * Awake replaces any limit left at 0 with the orbit's hard zoom limits or the camera's current
 * field of view. Update sends speed and damping every frame, but sends each limit only when it
 * differs from the last value sent.
 */
using UnityEngine;

[System.Serializable]
public class CameraOrbitSoftZoomLimitSettings : MonoBehaviour {
	public float zoomSpeed = 1.0f;
	public float zoomDamping = 5.0f;
	[HideInInspector] public string additionalProperties;
	public float softZoomPositionMinimum;
	public float softZoomPositionMaximum;
	public float softZoomFOVMinimum;
	public float softZoomFOVMaximum;
	
	/// <summary>
	/// Starting at -1 makes the first Update send every limit, unless a limit is itself -1.
	/// </summary>
	private float lastSoftZoomPositionMinimum = -1.0f;
	private float lastSoftZoomPositionMaximum = -1.0f;
	private float lastSoftZoomFOVMinimum = -1.0f;
	private float lastSoftZoomFOVMaximum = -1.0f;
	
	private kCameraOrbit cameraOrbit;
	
	public virtual void Awake () {
		cameraOrbit = gameObject.GetComponent<kCameraOrbit>();
		if(cameraOrbit){
			if(softZoomPositionMinimum==0){
				softZoomPositionMinimum = cameraOrbit.zoomPositionMinimum;
			}
			if(softZoomPositionMaximum==0){
				softZoomPositionMaximum = cameraOrbit.zoomPositionMaximum;
			}
			if(softZoomFOVMinimum==0){
				softZoomFOVMinimum = cameraOrbit.GetComponent<Camera>().fieldOfView;
			}
			if(softZoomFOVMaximum==0){
				softZoomFOVMaximum = cameraOrbit.GetComponent<Camera>().fieldOfView;
			}
		}
	}
	
	public virtual void Update () {
		if(cameraOrbit != null){
			cameraOrbit.SetNormalizedZoomSpeed(zoomSpeed);
			cameraOrbit.SetSoftZoomDamping(zoomDamping);
			if(softZoomPositionMinimum != lastSoftZoomPositionMinimum){
				cameraOrbit.SetSoftZoomPositionMinimum(softZoomPositionMinimum);
				// A new position limit also reads back the matching field-of-view limit from the
				// orbit, and the check below then sends that value in the same frame.
				softZoomFOVMinimum = cameraOrbit.GetSoftZoomFOVMinimum();
				lastSoftZoomPositionMinimum = softZoomPositionMinimum;
			}
			if(softZoomPositionMaximum != lastSoftZoomPositionMaximum){
				cameraOrbit.SetSoftZoomPositionMaximum(softZoomPositionMaximum);
				softZoomFOVMaximum = cameraOrbit.GetSoftZoomFOVMaximum();
				lastSoftZoomPositionMaximum = softZoomPositionMaximum;
			}
			if(softZoomFOVMinimum != lastSoftZoomFOVMinimum){
				cameraOrbit.SetSoftZoomFOVMinimum(softZoomFOVMinimum);
				lastSoftZoomFOVMinimum = softZoomFOVMinimum;
			}
			if(softZoomFOVMaximum != lastSoftZoomFOVMaximum){
				cameraOrbit.SetSoftZoomFOVMaximum(softZoomFOVMaximum);
				lastSoftZoomFOVMaximum = softZoomFOVMaximum;
			}
		}
	}
}
