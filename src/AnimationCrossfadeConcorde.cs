/*
 * Blends a queue of animation clips from a single 0..1 crossFade slider, splitting the range into
 * equal segments, each shared by two neighbouring clips.
 */
using UnityEngine;

using System;

using System.Xml.Serialization;


[System.Serializable()]
public class AnimationCrossfadeConcorde : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public AnimationClip[] clipQueue = new AnimationClip[0];
    public float[] clipWeights = new float[0];
    public Animation anim;

    [RangeAttribute(0, 1)]
    public float crossFade = 0f;

    private int segmentCount;
    private float segmenLength;
    private float segmentIndex;
    private float segmentProgress;

    public virtual void Start()
    {
        // The first clip starts at full weight; Update then recomputes every weight each frame.
        if (clipQueue.Length > 0)
        {
            clipWeights = new float[clipQueue.Length];
            clipWeights[0] = 1f;
        }
    }

    public virtual void Update()
    {
        int i = 0;

        // n clips give n-1 segments. Example: 3 clips and crossFade 0.75 give a segment length of
        // 0.5, index 1 and progress 0.5, so the weights are 0, 0.5, 0.5; crossFade 1 gives index 2
        // and progress 0, putting full weight on the last clip.
        segmentCount = clipQueue.Length - 1;
        segmenLength = 1f / segmentCount;

        segmentIndex = Mathf.Floor(crossFade / segmenLength);
        segmentProgress = (crossFade - segmentIndex * segmenLength) / segmenLength;

        for (i = 0; i < clipQueue.Length; i++)
        {
            if (i < segmentIndex)
            {
                clipWeights[i] = 0f;
            }
            else if (i == segmentIndex)
            {
                clipWeights[i] = 1f - segmentProgress;
            }
            else if (i == (segmentIndex + 1))
            {
                clipWeights[i] = 1f * segmentProgress;
            }
            else
            {
                clipWeights[i] = 0f;
            }
        }


        for (i = 0; i < clipQueue.Length; i++)
        {
            // Zero-weight clips are disabled, and every clip's time is set to Time.time so the
            // blended clips stay in step.
            anim[clipQueue[i].name].enabled = clipWeights[i] > 0f ? true : false;
            anim[clipQueue[i].name].time = Time.time;
            anim[clipQueue[i].name].weight = clipWeights[i];
        }
    }

}
