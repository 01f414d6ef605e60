/*
 * Drives a legacy Animation component from the Inspector for debugging. Every frame
 * AnimationDebugger copies each listed clip's state (enabled, time, speed, length) into its
 * AnimDebugData entry. In play mode it treats that entry's AnimDebugControl flags as one-shot
 * buttons that play, stop, pause or reset the clip, and clears each flag once handled. In edit
 * mode it also replaces newly added array slots with fresh objects. Afterwards it hands the time
 * of anim.clip's state to AnimDebugMonitor; a missing anim skips both passes.
 */
using UnityEngine;

[System.Serializable]
public class AnimDebugData
{
    [HideInInspector]
    public string name = "";

    public AnimationClip clip = null;
    public bool isPlaying = false;
    public float time = 0;
    public float speed = 0;
    public float length = 0;

    public AnimDebugControl control = new AnimDebugControl();
}

[System.Serializable]
public class AnimDebugControl
{
    public bool play = false;
    public bool stop = false;
    public bool pause = false;
    public bool reset = false;
    public float time = 0;
    public float speed = 1f;    
}

[System.Serializable]
public class AnimDebugMonitor
{
    public bool enabled = false;

    public float samplingTimeInterval = 0.1f;

    public AnimationCurve timeCurve = new AnimationCurve();

    /// <summary>
    /// Value of enabled seen on the previous Update; a change in either direction triggers Reset
    /// and restarts the curve.
    /// </summary>
    bool lastEnabled = false;
    
    /// <summary>
    /// Time.time of the last key added; Reset does not clear it, so the interval gate carries
    /// across restarts.
    /// </summary>
    float lastSampleTime = 0;

    float recordStartTime = 0;  
    
    public virtual void Update()
    {
        if (enabled != lastEnabled)
        {
            Reset();

            lastEnabled = enabled;
        }
    }

    public virtual void Reset()
    {
        
        recordStartTime = Time.time;

        timeCurve = new AnimationCurve();
    }

    public virtual void AddValue(float value)
    {
        AddKey(Time.time - recordStartTime, value);
    }

    public virtual void AddKey(float time, float value)
    {
        // Adds a key only once more than samplingTimeInterval has passed since the last one: with
        // an interval of 0.1 and a key at 2.00, a call at 2.05 is dropped and the first call after
        // 2.10 is kept.
        if (lastSampleTime + samplingTimeInterval < Time.time)
        {
            timeCurve.AddKey(time, value);
            lastSampleTime = Time.time;
        }
    }   
}

[ExecuteInEditMode]
[System.Serializable]
public class AnimationDebugger : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties = "";

    public Animation anim = null;
    /// <summary>
    /// -1 means not yet initialised; Update then takes the current array length, so entries already
    /// present are left as they are.
    /// </summary>
    int lastDataCount = -1;
    
    public AnimDebugData[] data = new AnimDebugData[0];
    public AnimDebugMonitor monitor = new AnimDebugMonitor();

    public virtual void Awake()
    {
        
    }

    public virtual void Update()
    {
        int i;

        if (!Application.isPlaying)
        {
            if (lastDataCount < 0)
            {
                lastDataCount = data.Length;
            }

            // When the array grew in the Inspector, each slot from the old length onward gets a
            // fresh AnimDebugData so it starts from the field defaults; a shrink only updates the
            // count.
            if (lastDataCount < data.Length)
            {
                for (int j = lastDataCount; j < data.Length; j++)
                {
                    data[j] = new AnimDebugData();
                    data[j].control = new AnimDebugControl();
                }

                lastDataCount = data.Length;
            }
            else if (lastDataCount > data.Length)
            {
                lastDataCount = data.Length;
            }
        }

        if (!anim)
        {
            return;
        }

        for (i = 0; i < data.Length; i++)
        {
            // An entry is handled only if it has a clip and anim holds a state under that clip's
            // name; otherwise it is skipped and its mirrored values are not refreshed.
            if (data[i] != null && data[i].clip && anim[data[i].clip.name])
            {
                data[i].isPlaying = anim[data[i].clip.name].enabled;
                data[i].time = anim[data[i].clip.name].time;
                data[i].speed = anim[data[i].clip.name].speed;
                data[i].length = anim[data[i].clip.name].length;

                if (Application.isPlaying)
                {
                    if (data[i].control.play)
                    {
                        // Making this the default clip is what the argument-less Play below
                        // starts.
                        anim.clip = data[i].clip;

                        // A disabled state is enabled just for Sample, so its pose at the current
                        // time and new speed is applied, then disabled again before Play.
                        if (!anim[data[i].clip.name].enabled)
                        {
                            anim[data[i].clip.name].enabled = true;
                            anim[data[i].clip.name].speed = data[i].control.speed;
                     
                            anim.Sample();
                            
                            anim[data[i].clip.name].enabled = false;
                
                        }
                        else
                        {
                            anim[data[i].clip.name].speed = data[i].control.speed;
                     
                            anim.Sample();
                        }

                        anim.Play();

                        data[i].control.play = false;
                    }

                    
                    if (data[i].control.stop)
                    {
                        // Stop without arguments halts every animation on the component, not only
                        // this entry's clip.
                        anim.Stop();
                        
                        data[i].control.stop = false;
                    }

                    if (data[i].control.pause)
                    {
                        
                        if (!anim[data[i].clip.name].enabled)
                        {
                            anim[data[i].clip.name].enabled = true;
                            // Speed 0 freezes the state at its current time; the same enable,
                            // sample, disable step applies the pose when the state is not running.
                            anim[data[i].clip.name].speed = 0f;

                            
                            
                            anim.Sample();

                            anim[data[i].clip.name].enabled = false;
                        }
                        else
                        {
                            anim[data[i].clip.name].speed = 0f;
                            anim.Sample();
                        }

                        data[i].control.pause = false;
                    }

                    

                    if (data[i].control.reset)
                    {
                        if (!anim[data[i].clip.name].enabled)
                        {
                            anim[data[i].clip.name].enabled = true;
                            anim[data[i].clip.name].time = data[i].control.time;
                            anim[data[i].clip.name].speed = data[i].control.speed;
                    
                            anim.Sample();

                            anim[data[i].clip.name].enabled = false;
                        }
                        else
                        {
                            anim[data[i].clip.name].time = data[i].control.time;
                            anim[data[i].clip.name].speed = data[i].control.speed;
                            anim.Sample();
                        }

                        data[i].control.reset = false;
                    }
                }
            }
        }

        UpdateMonitor();
    }

    public virtual void UpdateMonitor()
    {
        monitor.Update();

        if (monitor.enabled)
        {
            // Records the time of whichever state matches anim.clip, which the play button above
            // can change.
            monitor.AddValue(anim[anim.clip.name].time);
        }
    }
}
