using System;
using UnityEngine;

/// <summary>
/// Position part of FollowObject: the target, the offset added to its position and the axes that follow it.
/// </summary>
[Serializable]
public class FollowObjectPositionClass
{
    public GameObject gameObject;
    public Vector3 offset = Vector3.zero;
    public bool followAsChild = false;
    public bool local = false;
    public bool moveX = true;
    public bool moveY = true;
    public bool moveZ = true;
    public float dampening = 0f;
}
