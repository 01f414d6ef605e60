/*
 * Serializable option groups for the orbit camera: axes that zoom steers, axes panning may move,
 * and fixed euler overrides for an animated target.
 */
using UnityEngine;

[System.Serializable]
public class OrbitZoomStruct {
	public bool x;
	public bool y;
}

[System.Serializable]
public class PanAxesStruct {
	public bool x=true;
	public bool y=true;
	public bool z=true;
}

[System.Serializable]
public class AnimatedAxesStruct {
	public bool x=false;
	public bool y=false;
	public bool z=false;
	public Vector3 value=Vector3.zero;
}
