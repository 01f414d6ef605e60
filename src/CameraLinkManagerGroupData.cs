/*
 * Serializable data holders: a named camera group with its self-link settings, a container
 * wrapping the array of per-camera link data, and a flying speed paired with the cameras it
 * applies to.
 */
using UnityEngine;
using System;

/////////////////////////////////////////////////////////////////////////////
// NOTE: data
/////////////////////////////////////////////////////////////////////////////

[System.Serializable]
public class CameraLinkManagerGroupData
{
	public string name;
	public Camera[] cameras = new Camera[0];
	public CameraLinkManagerGroupSelfLinkData selfLink = new CameraLinkManagerGroupSelfLinkData();
}

[System.Serializable]
public class CameraLinkManagerDataContainer
{
	public CameraLinkManagerData[] data = new CameraLinkManagerData[0];
}

[System.Serializable]
public class CameraLinkManagerFlyingSpeedData
{
	public float flyingSpeed;
	public Camera[] cameras = new Camera[0];
}
