using System;
using UnityEngine;

/// <summary>
/// Sets every listed animation's main clip to one shared speed, or 0 when paused.
/// </summary>
[Serializable]
public class WavesParametersAnimationSpeedAnimator : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public bool paused = false;
    public float speed = 1;
    // Controll playback of animation to support synchronized speed between object using animation and light slider controlls.
    public Animation[] animations = new Animation[0];
    public Animation loopReferenceAnimation;
    public float loopReferenceAnimationTime = 0;
    public virtual void Update()
    {
        int i = 0;
        for (i = 0; i < animations.Length; i++)
        {
            if (paused)
            {
                // Each Animation needs a clip set, or this lookup fails.
                animations[i][animations[i].clip.name].speed = 0;
            }
            else
            {
                animations[i][animations[i].clip.name].speed = speed;
            }
        }
    }
}
