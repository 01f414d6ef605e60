using System;
using UnityEngine;

/// <summary>
/// Rotation part of FollowObject: the target, the offset angles and the axes that follow it.
/// </summary>
[Serializable]
public class FollowObjectRotationClass
{
    public GameObject gameObject;
    public Vector3 offset = Vector3.zero;
    public bool local = false;
    public bool rotateX = true;
    public bool rotateY = true;
    public bool rotateZ = true;
    public bool inverseX = false;
    public bool inverseY = false;
    public bool inverseZ = false;
    public float dampening = 0f;
}
