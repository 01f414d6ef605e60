using UnityEngine;

[System.Serializable]

public class TargetCameraAnimationData {

    // Animation component for the dummy camera's node
    public Animation anim;
	// A dummy camera to look through
	public Camera camera;
	// A dummy camera target to look at
    public Transform cameraTarget;

    // Storage space for their original dummy names
    public string cameraName;
    public string cameraTargetName;

    /// <summary>
    /// Puts back the names saved at Awake. Null members are skipped.
    /// </summary>
    public virtual void ResetNames(){
		if( camera != null ){
			camera.name = cameraName;
		}
		
		if( cameraTarget != null ){
			cameraTarget.name = cameraTargetName;
		}
	}
}
