/*
 * Request flags and a target camera name used by CameraLinkManager.
 */
using UnityEngine;

[System.Serializable]
public class CameraLinkManagerControl
{

	public bool initialize;

	public bool initializeReverseMaskSwitch;

	public string switchCameraTo;

	public bool switchCamera;

}
