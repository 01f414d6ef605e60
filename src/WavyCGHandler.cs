/*
 * Copies an Animation clip's playback speed, times 200, into the "_speed" float of every listed
 * renderer's material whenever that speed changes.
 */
using System;
using UnityEngine;

[Serializable]
public class WavyCGHandler : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public MeshRenderer[] renderers = new MeshRenderer[0];
    public Animation anim;
    private float animSpeed;
    public virtual void SetSpeed(float speed)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            (renderers[i]).material.SetFloat("_speed", speed);
        }
    }
    public virtual void Update()
    {
        // animSpeed starts at 0, so a clip at speed 0 never triggers an update.
        if (anim && anim.clip && animSpeed != anim[anim.clip.name].speed)
        {
            animSpeed = anim[anim.clip.name].speed;
            SetSpeed(animSpeed * 200);
        }
    }
}
