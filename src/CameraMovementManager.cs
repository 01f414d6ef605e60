using UnityEngine;
using System;

// Structure for per-parallel-element animation clips.
[System.Serializable]
public class CameraMovementManagerParallelAnimationDataStruct
{
	/// <summary>
	/// Still serialized by Unity; only hidden from the Inspector.
	/// </summary>
	[HideInInspector]
	public string name;
	public Animation anim;
	public AnimationClip clip;
	public float time;
}

// Structure for per-camera-group elements.
[System.Serializable]
public class CameraMovementManagerFieldCameraGroupStruct
{
	
	public string name;
	
	/// <summary>
	/// Starts as an empty array rather than null, so loops over it work before anything is
	/// assigned.
	/// </summary>
	public kCameraControl[] cameras = new kCameraControl[0];
}

[System.Serializable]
public class CameraMovementManagerDebugLine
{
    public Vector3 from;
    public Vector3 to;
    public Color color;

    public CameraMovementManagerDebugLine(Vector3 from, Vector3 to, Color color)
    {
        this.from   = from;
        this.to     = to;
        this.color  = color;
    }
}
