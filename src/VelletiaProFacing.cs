/*
 * Turns this object, or every renderer under it, to look at the current camera each frame and in
 * the editor's gizmo pass. It can keep chosen axes of the target fixed and adds an angle offset
 * after the look-at.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Velletia/Pro Facing")]
public class VelletiaProFacing : MonoBehaviour {
	
	public bool enableFacing = true;
	public bool faceChildren = true;
	private Renderer[] renderers;
	public bool lockXAxis;
	public bool lockYAxis;
	public bool lockZAxis;
	/// <summary>
	/// Added to the local Euler angles after LookAt, so the default turns each object by
	/// (90,180,90) degrees from facing the camera.
	/// </summary>
	public Vector3 axisModifier = new Vector3(90f,180f,90f);

	int[] allLayers = new int[]{};
	
	kCameraControl cam;
	kCameraControl currentCamera;
	
	// Use this for initialization
	virtual public void  Awake (){
		renderers=GetComponentsInChildren<Renderer>();
	}
	
	 
    /// <summary>
    /// Re-collects the renderers on every gizmo draw, because Awake has not run in the editor, and
    /// faces the camera drawing the gizmos.
    /// </summary>
    virtual public void OnDrawGizmos(){
		renderers=GetComponentsInChildren<Renderer>();
		Camera current = Camera.current;
		if (current && enableFacing){
			DoFacing(current.transform.position);
		}
	}
	
	virtual public void Update()
    {
        // The camera is fetched again every frame, so a camera switch takes effect on the next
        // Update.
        cam = kService.cameraManager.GetCurrentCamera();

        if (cam && enableFacing)
            DoFacing(cam.transform.position);
    }
	
	void DoFacing(Vector3 lookAtTarget){
		if (faceChildren){
			// GetComponentsInChildren includes this object's own renderer, so it turns as well.
			for (int jj=0; jj<renderers.Length; jj++){
				FaceObject(lookAtTarget,renderers[jj].transform);
			}
		}else{
			FaceObject(lookAtTarget,transform);
		}
	}
	
	virtual public void FaceObject(Vector3 lookAtTarget, Transform transform){
		// Replacing a target coordinate with the object's own coordinate removes that axis from
		// the look direction. With lockYAxis the object turns only around the vertical.
		if (lockXAxis){
			lookAtTarget.x=transform.position.x;
		}
		if (lockYAxis){
			lookAtTarget.y=transform.position.y;
		}
		if (lockZAxis){
			lookAtTarget.z=transform.position.z;
		}
		transform.LookAt(lookAtTarget);
		transform.localEulerAngles = transform.localEulerAngles + axisModifier;
	}

}
