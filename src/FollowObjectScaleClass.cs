using System;
using UnityEngine;

/// <summary>
/// Scale part of FollowObject: the target, a multiplier and an offset per axis.
/// </summary>
[Serializable]
public class FollowObjectScaleClass
{
    public GameObject gameObject;
    public Vector3 offset = Vector3.zero;
    public bool scaleX = true;
    public bool scaleY = true;
    public bool scaleZ = true;
    public float multiplierX = 1f;
    public float multiplierY = 1f;
    public float multiplierZ = 1f;
}
