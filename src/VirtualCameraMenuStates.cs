/*
 * Serializable data holders: a render texture and GUI texture pair, plus the head-tilt gesture's
 * progress flags, timestamps and limits, which VirtualCameraMenu.UpdateHeadTiltState reads and
 * resets.
 */
using UnityEngine;
using LitJson;
using System;

[Serializable]
public class VirtualCameraMenuUIStereoRender {
	public RenderTexture renderTexture;
	public GUITexture guiTexture;
}

[Serializable]
public class VirtualCameraMenuHeadTiltState {

	public bool atBaseStart = false;
	public bool atTilt = false;
	public float atTiltTime;
	public bool atBaseEnd = false;
	public float atBaseEndTime;
	public float timeInterval = 0.5f;
	public float tiltRange = 15.0f;
	public float threshold = 2f;
}
