/*
 * Applies per-phase settings to the LookAtTheCamera on this GameObject: the animated phase is
 * rounded to an index into phases, and on each change every field whose set flag is on is copied
 * over. It also follows editor edits to targetCam, moving phases that used the old camera onto the
 * new one.
 */
using UnityEngine;


[System.Serializable()]
public class AnimateLookAtTheCameraData
{
	public bool setTargetCam = false;
	public GameObject targetCam;
	
	public bool setDamping = false;
	public float damping = 0.5f;
	
	public bool setLookAtObject = false;
	public bool lookAtObject = false;
}

[System.Serializable()]
public class AnimateLookAtTheCamera : MonoBehaviour
{
	[HideInInspector()]
	public string additionalProperties;
	
	public float phase;

	public AnimateLookAtTheCameraData[] phases = new AnimateLookAtTheCameraData[0];

	/// <summary>
	/// Starting at -1 makes the first Update treat phase 0 as a change and apply it.
	/// </summary>
	private int currentPhase = -1;
	private int lastPhase = -1;
	
	private LookAtTheCamera lookAtTheCamera;
	private GameObject lastTargetCam;

	public virtual void Awake()
	{
		lookAtTheCamera = GetComponent<LookAtTheCamera>();
		if(lookAtTheCamera != false)
		{
			lastTargetCam = lookAtTheCamera.targetCam;
		}
	}
	
	public virtual void UseSettings()
	{
		if(currentPhase >= 0 && currentPhase < phases.Length && lookAtTheCamera != false)
		{
			if(phases[currentPhase].setTargetCam == true)
			{
				lookAtTheCamera.targetCam = phases[currentPhase].targetCam;
			}
			if(phases[currentPhase].setDamping == true)
			{
				lookAtTheCamera.damping = phases[currentPhase].damping;
			}
			if(phases[currentPhase].setLookAtObject == true)
			{
				lookAtTheCamera.lookAtObject = phases[currentPhase].lookAtObject;
			}
		}
	}
	
	public virtual bool TargetCameraInPhaseData(GameObject targetCam)
	{
		int i = 0;
		for(i = 0; i < phases.Length; i++)
		{
			if(phases[i].targetCam == targetCam)
			{
				return true;
			}
		}
		return false;
	}

	public virtual void Update()
	{
		int i = 0;
		if(lookAtTheCamera != false)
		{
			//if the targetCam was changed from the editor
			if(lookAtTheCamera.targetCam != lastTargetCam && TargetCameraInPhaseData(lookAtTheCamera.targetCam) == false)
			{
				// A new targetCam that no phase holds yet is treated as an edit: phases pointing
				// at the previous camera now point at the new one.
				for(i = 0; i < phases.Length; i++)
				{
					if(phases[i].targetCam == lastTargetCam)
					{
						phases[i].targetCam = lookAtTheCamera.targetCam;
					}
				}
				lastTargetCam = lookAtTheCamera.targetCam;
			}		
		
		
			// RoundToInt makes 1.4 phase 1 and 1.6 phase 2; settings apply only on change, and an
			// out-of-range index is recorded but applies nothing.
			currentPhase = Mathf.RoundToInt(phase);
			if(currentPhase != lastPhase)
			{
				UseSettings();
				lastPhase = currentPhase;
			}
		}
	}

}
