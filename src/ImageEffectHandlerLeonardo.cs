using UnityEngine;
using System;

// Tilt Shift
[Serializable]
public class TiltShiftSettingsStruct
{
	public float smoothness;
	public GameObject focalPoint;
}

// Vignetting
[Serializable]
public class VignettingSettingsStruct
{
	public float intensity;
}

[Serializable]
public class ImageEffectHandlerLeonardo : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	// Additional properties
	public float interpolationSpeed = 1;
	public TiltShiftSettingsStruct tiltShiftSettings = new TiltShiftSettingsStruct();
	public VignettingSettingsStruct vignettingSettings = new VignettingSettingsStruct();

	// Components
	private bool cameraEnabled;
	private TiltShift tiltShift;
	private Vignetting vignetting;

	public virtual void Awake()
	{
		tiltShift = GetComponent<TiltShift>();
		vignetting = GetComponent<Vignetting>();
	}

	public virtual void Update()
	{
		// Tracks camera enabled edges by polling, so both events fire on the first Update after a
		// change. The TiltShift and Vignetting components must exist.
		if (GetComponent<Camera>())
		{
			// On Camera Enable event
			if (GetComponent<Camera>().enabled && !cameraEnabled)
			{
				OnCameraEnable();
				cameraEnabled = true;
			}
			// On Camera Disable event, only called when the Camera
			// is disabled by code, and not for example by the
			// global setting that disables every Camera.
			if (!GetComponent<Camera>().enabled && cameraEnabled)
			{
				OnCameraDisable();
				cameraEnabled = false;
			}

			// Update image effects
			if (GetComponent<Camera>().enabled)
			{
				// Smoothness
				tiltShift.smoothness = Mathf.Lerp(tiltShift.smoothness, tiltShiftSettings.smoothness, Time.deltaTime * interpolationSpeed);
				vignetting.intensity = Mathf.Lerp(vignetting.intensity, vignettingSettings.intensity, Time.deltaTime * interpolationSpeed);

				// FocalPoint
				if (tiltShiftSettings.focalPoint)
				{
					tiltShift.focalPoint = Vector3.Distance(GetComponent<Camera>().transform.position, tiltShiftSettings.focalPoint.transform.position);
				}
			}
		}
	}

	// Methods
	public virtual void OnCameraEnable()
	{
		
	}
	
	public virtual void OnCameraDisable()
	{
		// Leaves the effects at smoothness 100 and intensity 0, so the next enable eases them in
		// from there.
		if (enabled)
		{
			tiltShift.smoothness = 100;
			vignetting.intensity = 0;
		}
	}
}
