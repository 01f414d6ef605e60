using System;
using UnityEngine;

/// <summary>
/// Adjuster for Water distortion fog settings.
/// </summary>

[Serializable]
public class WaterDistortionCameraData
{
	public kCameraControl[] cameras; // Cameras
	public FogStruct fogAbove; // Visible fog struct
	public FogStruct fogBelow; // Under-water fog struct
}
