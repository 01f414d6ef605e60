using System;
using UnityEngine;

/// <summary>
/// Animation part of FollowObject: the source Animation, the clip whose time is followed and a time offset in seconds.
/// </summary>
[Serializable]
public class FollowObjectAnimation
{
    public Animation animation;
    public AnimationClip clip;
    public float offset = 0f;
}
