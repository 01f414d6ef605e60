using UnityEngine;

[System.Serializable]

public class UseTargetCameraAnimation : MonoBehaviour {
    [HideInInspector]
    public string additionalProperties;


    // A real camera that will switch to every clip over time
    public Camera animationCamera;
	public Transform animationCameraTarget;
	
	// The phase in between 2 different dummy cameras
	public float phase;
	// The time the animation clip will be set to for every phase
	public float time;
	// Targeted dummy camera animation data
    public TargetCameraAnimationData[] targetAnimationData = new TargetCameraAnimationData[0];
	
	// Last phase, prevents recalculation over the same phase
	float lastPhase;
	// Indicates if the camera has been enabled or disabled
	float lastCameraEnabled;

    private string cameraNameDummy = "c_";
    private string cameraTargetNameDummy = "t_";
	
	// Stores the original dummy names
    public virtual void Awake()
    {
        // For each target camera animation data
        foreach (TargetCameraAnimationData data in targetAnimationData)
        {
            // Store their original name
            if (data.camera != null)
            {
                data.cameraName = 
                    data.camera.name;
                
            }
            // Store their target name
            if (data.cameraTarget != null)
            {
                data.cameraTargetName = 
                    data.cameraTarget.name ;
            }
        }
    }
	
	// Update is called once per frame
	public virtual void Update ()
	{
		// Round the phase
		float roundPhase = Mathf.Round(phase);
		
		// Check if we are in a new phase
		bool phaseHasChanged = false;
		// Check if the main camera has changed state
		bool cameraHasChanged = false;
        
        // Check if we're in a new phase
        if (roundPhase != lastPhase){
			cameraHasChanged = true;
			lastPhase = roundPhase;
		}
        
        // If camera is not active
        if (animationCamera.enabled != (lastCameraEnabled != 0))
        {
            phaseHasChanged = true;
            lastCameraEnabled = animationCamera.enabled ? 1f : 0f;
        }
		
		
		// If the camera is on
		if(animationCamera.enabled)
		{
			// Always apply animation time
			ApplyAnimationTime(roundPhase);
			
			// If we are in a new phase or the camera has switched state
			if(cameraHasChanged || phaseHasChanged)
			{
				// Switch to relevant animation
				SetPhase(roundPhase);
			}
			
		}
	}
	
	// Applies the required change to a new phase's animation
	public virtual void SetPhase(float roundPhase){
		// Reset names to avoid conflicts
		int i = 0;
		// Names are restored before reparenting.
		for(i = 0;i < targetAnimationData.Length;i++){
			targetAnimationData[i].ResetNames();
		}
		
		// Get our animation camera and target
		int baseZero = Mathf.FloorToInt(roundPhase);
		// Out-of-range phases only reset the names and leave the camera where it is.
		if( baseZero > -1 && baseZero < targetAnimationData.Length ){
			// Set our current animation camera
			if(animationCamera != null && targetAnimationData[baseZero].camera != null){
				// Set the current camera as parent
				animationCamera.transform.parent = targetAnimationData[baseZero].camera.transform;
				// Reset relative position
				animationCamera.transform.localPosition = Vector3.zero;
				// With zero local offset, the real camera follows the dummy exactly.
				animationCamera.transform.localRotation = Quaternion.identity;
			}
			
			// Set our current animation camera target
			if(animationCameraTarget != null && targetAnimationData[baseZero].cameraTarget != null){
				// Set the current camera target as parent
				animationCameraTarget.transform.parent = targetAnimationData[baseZero].cameraTarget.transform ;
				// Reset relative position
				animationCameraTarget.transform.localPosition = Vector3.zero;
				animationCameraTarget.transform.localRotation = Quaternion.identity;
			}
		}
	}
	
	// Applies the required change to the current phase's animation time
	public virtual void ApplyAnimationTime(float roundPhase){
		// Play animation
		int baseZero = Mathf.FloorToInt(roundPhase);
		if (baseZero < 0 || baseZero >= targetAnimationData.Length) return;
		// Playback starts only if it has stopped, so Play does not restart the clip every frame.
		if (!targetAnimationData[baseZero].anim.isPlaying)
        {
            targetAnimationData[baseZero].anim.Play();
        }

        // Set time
        targetAnimationData[baseZero].anim[
            targetAnimationData[baseZero].anim.clip.name
        ].time = this.time;
	}
}
