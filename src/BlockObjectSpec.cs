/*
 * Serializable blocking entry read by SeekSteer.IsBlocked: a transform, a trigger distance, and
 * whether height is ignored.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class BlockObjectSpec
{
    [FormerlySerializedAs("object")]
    public Transform transform;

    public float distance;

    public bool ignoreYDistance;
}
