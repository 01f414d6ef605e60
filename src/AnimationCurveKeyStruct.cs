/*
 * Copies an AnimationCurve's key times and values into plain serializable arrays and stores, for
 * each key, the slope of the segment that follows it. The constructor fills the three parallel
 * arrays, which stay empty for a null curve, and GetSpeedAtTime searches them by time.
 */
using UnityEngine;

[System.Serializable]
public class AnimationCurveKeyStruct
{

  public string name;
  public float[] times;
  public float[] values;
  public float[] speeds;
  public WrapMode wrapMode;

  public AnimationCurveKeyStruct(string _name, AnimationCurve curve, float frameRate, WrapMode _wrapMode)
  {
    int i = 0;
    this.times = new float[0];
    this.values = new float[0];
    this.speeds = new float[0];
    this.name = _name;
    this.wrapMode = _wrapMode;
    if (curve != null)
    {
      this.times = new float[curve.keys.Length];
      this.speeds = new float[curve.keys.Length];
      this.values = new float[curve.keys.Length];
      for (i = 0; i < curve.keys.Length; i++)
      {
        times[i] = curve.keys[i].time;
        values[i] = curve.keys[i].value;
      }
      for (i = 0; i < curve.keys.Length; i++)
      {
        // A slope is kept only when values differ and keys are more than two frames apart: at 30
        // frames per second the gap must exceed about 0.067 seconds, and keys (0, 0) and (1, 2)
        // give 2.
        if (i < curve.keys.Length - 1)
        {
          if (values[i + 1] == values[i])
          {
            this.speeds[i] = 0;
          }
          else if (times[i + 1] - times[i] > (1f / frameRate) * 2f)
          {
            this.speeds[i] = (values[i + 1] - values[i]) / (times[i + 1] - times[i]);
          }
          else
          {
            this.speeds[i] = 0;
          }
        }
        else
        {
          // The last key repeats the previous slope; a single key gets 0.
          if (this.speeds.Length > 0 && i > 0)
          {
            this.speeds[i] = this.speeds[i - 1];
          }
          else
          {
            this.speeds[i] = 0;
          }
        }
      }
    }

  }

  public virtual float GetSpeedAtTime(float time)
  {
    // Returns the slope of the segment ending at the first later key at or after time, so any time
    // up to the second key reads speeds[0].
    for (int i = 1; i < times.Length && i < speeds.Length; i++)
    {
      if (times[i] >= time)
      {
        return speeds[i - 1];
      }
    }
    // Past the last key, PingPong reads an end slope and other modes return 1.
    if (wrapMode == WrapMode.PingPong && speeds.Length > 0)
    {
      if (time < 0)
      {
        return speeds[0];
      }
      else
      {
        return speeds[speeds.Length - 1];
      }
    }
    return 1;
  }

}
