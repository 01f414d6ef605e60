/*
 * Ties from and to cameras to fade settings, and UpdateFadeTiming caps the fade length.
 */
using UnityEngine;

[System.Serializable]
public class CameraMovementManagerFadeTimingStruct
{

	// hide name
	[HideInInspector]
	public string name;

	public kCameraControl[] fromCameras = new kCameraControl[]{};

	public kCameraControl[] toCameras = new kCameraControl[]{};

	public TransitionFadeSettings fadeSettings = new TransitionFadeSettings();

	virtual public void UpdateFadeTiming(  )
	{
		float devider = 0f;
		if (this.fadeSettings.fadePosition > 0.5f)
		{
			devider = 1f - this.fadeSettings.fadePosition;
		}
		else
		{
			devider = this.fadeSettings.fadePosition;
		}
		// The cap is twice the distance from fadePosition to the nearer of 0 or 1; for example, a
		// position of 0.8 gives 0.2 and a cap of 0.4.
		this.fadeSettings.fadeLength = Mathf.Clamp(this.fadeSettings.fadeLength, 0f, devider*2);
	}
}
