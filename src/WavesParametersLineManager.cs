/*
 * Builds an AnimationCurve mapping each child item's accumulated rotation in degrees to its world
 * x, then places waveTransforms at x values sampled every 360 degrees. UpdateReferences, triggered
 * by the updateReferences flag, runs in edit mode as well and finds items at offsetDepth below
 * this transform. It pairs each item with its first direct child. Each unpaused Update rebuilds
 * the curve and moves the transforms. waveTransformIndexOffset rotates which transform takes the
 * front slot, and skipOffsetCorrection, rate-limited by skipOffsetCorrectionInterval, gates that
 * rotation and its reset.
 */
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class WavesParametersLineManagerData
{
    [HideInInspector]
    public string name;
    /// <summary>
    /// Sum of the offset and frequency objects' local z angles, wrapped to the range 0–360.
    /// </summary>
    public float rotationSum;
    public Transform offsetObject;
    public Transform frequencyObject;
    /// <summary>
    /// frequencyObject is left unset here; GetFrequencyObject fills it later.
    /// </summary>
    public WavesParametersLineManagerData(Transform _object)
    {
        offsetObject = _object;
        name = _object.name;
    }
}

[Serializable]
[ExecuteInEditMode]
public class WavesParametersLineManager : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public AnimationCurve dataCurve = new AnimationCurve();
    public bool paused = false;
    // 3 = Offset-object, frequency object, wave transform.
    public int offsetDepth = 3;
    public bool updateReferences = false;
    public WavesParametersLineManagerData[] data = new WavesParametersLineManagerData[0];
    public Transform[] waveTransforms = new Transform[0];
    /// <summary>
    /// The front wave is placed at curve time 360 × waveFrontIndex.
    /// </summary>
    protected int waveFrontIndex = 1;
    protected float maxPositionXBase = 23.0f;
    protected float maxPositionX = 23.0f;
    protected Vector3[] waveFrontPositions = new Vector3[10];
    protected Vector3[] lastWaveFrontPositions = new Vector3[10];
    protected WavesParametersLineManagerData tempData;
    protected Transform tempParent;
    protected int tempDepth;
    protected Keyframe tempKeyframe;
    /// <summary>
    /// Grows by 360 each time an item's rotation sum is lower than the previous one, so curve times
    /// keep increasing past wraps.
    /// </summary>
    protected float rotationSumBase = 0;
    protected float lastRotationSum = 0;
    protected float inTangent;
    protected float outTangent;
    protected Vector2 pointPrevious;
    protected Vector2 pointCurrent;
    protected Vector2 pointNext;
    protected Vector2 pointDelta;
    protected int waveTransformIndex = 0;
    /// <summary>
    /// How many slots the transform order is rotated; 0 means waveTransforms[0] leads.
    /// </summary>
    protected int waveTransformIndexOffset = 0;
    protected bool skipOffsetCorrection;
    private Vector3 tempPos;
    protected float skipOffsetCorrectionInterval = 0.1f;
    protected float skipOffsetCorrectionTime = 0;
    public virtual void Update()
    {
        if (updateReferences)
        {
            UpdateReferences();
            updateReferences = false;
        }
        // Include separation in maxposition x as well.
        if (waveTransforms.Length > 1)
        {
            // Example: base 23 with the first two transforms 5 units apart gives 28.
            maxPositionX = maxPositionXBase + Vector3.Distance(waveTransforms[0].position, waveTransforms[1].position);
        }
        if (!paused)
        {
            UpdateObjects();
        }
    }
    public virtual void UpdateObjects()
    {
        int i = 0;
        rotationSumBase = 0;
        lastRotationSum = 0;
        dataCurve = new AnimationCurve();
        for (i = 0; i < data.Length; i++)
        {
            if (data[i].offsetObject != null && data[i].frequencyObject != null)
            {
                // Update and backup rotation sum.
                data[i].rotationSum = (data[i].offsetObject.localEulerAngles.z + data[i].frequencyObject.localEulerAngles.z) % 360;
                data[i].name = data[i].offsetObject.name + " " + data[i].rotationSum;
            }
            // If rotation is backward, then add 360 degrees to rotation sum base.
            if (data[i].rotationSum < lastRotationSum)
            {
                rotationSumBase += 360;
            }
            // Calculate tangents.
            if (i < data.Length - 1)
            {
                // Calculate line item point tangents.
                pointPrevious = new Vector2(data[i].rotationSum + rotationSumBase, data[i].offsetObject.position.x);
                // Backward rotation for current item point fix.
                if (data[i + 1].rotationSum < data[i].rotationSum)
                {
                    pointCurrent = new Vector2(data[i + 1].rotationSum + rotationSumBase + 360, data[i + 1].offsetObject.position.x);
                }
                // Forward rotation for current item point is ok.
                else
                {
                    pointCurrent = new Vector2(data[i + 1].rotationSum + rotationSumBase, data[i + 1].offsetObject.position.x);
                }
                pointDelta = pointCurrent - pointPrevious;
                // Both tangents use the straight-line slope to the next item; the last item reuses
                // the slope from the previous item.
                inTangent = pointDelta.y / pointDelta.x;
                outTangent = pointDelta.y / pointDelta.x;
            }
            // Add keys to animation curve.
            dataCurve.AddKey(new Keyframe(data[i].rotationSum + rotationSumBase, data[i].offsetObject.position.x, inTangent, outTangent));
            // Backup last base rotation.
            lastRotationSum = data[i].rotationSum;
        }
        if (dataCurve.keys.Length >= 2)
        {
            // Add end point bounds (two offsequent) based on next key bounds multiplied 100 times.
            float rotationSum = dataCurve.keys[dataCurve.keys.Length - 1].time + (dataCurve.keys[dataCurve.keys.Length - 1].time - dataCurve.keys[dataCurve.keys.Length - 2].time) * 100;
            float value = dataCurve.keys[dataCurve.keys.Length - 1].value + (dataCurve.keys[dataCurve.keys.Length - 1].value - dataCurve.keys[dataCurve.keys.Length - 2].value) * 100;
            dataCurve.AddKey(new Keyframe(rotationSum, value, inTangent, outTangent));
        }
        if (lastWaveFrontPositions.Length != waveFrontPositions.Length)
        {
            lastWaveFrontPositions = new Vector3[waveFrontPositions.Length];
        }
        // Calculate current wave front positions.
        for (i = 0; i < waveFrontPositions.Length; i++)
        {
            // Only x is written, sampled at 360, 720, 1080 and so on.
            waveFrontPositions[i].x = dataCurve.Evaluate(360 * (i + 1));
        }
        // Back up current wave front positions.
        for (i = 0; i < waveFrontPositions.Length; i++)
        {
            lastWaveFrontPositions[i] = waveFrontPositions[i];
        }
        // Move wave transform to rotation calculated position.
        for (i = 0; i < waveTransforms.Length; i++)
        {
            // Example: with 3 transforms and offset 1, i=0 uses index 2, i=1 uses 0 and i=2 uses
            // 1. An offset of at least the count gives the unrotated order.
            waveTransformIndex = (i + Mathf.Max(0, waveTransforms.Length - waveTransformIndexOffset)) % waveTransforms.Length;
            if (waveTransforms[waveTransformIndex] != null)
            {
                // Wait a few calculations before setting position offset (so that wave is out of screen).
                if (i == 0 && dataCurve.Evaluate(waveFrontIndex * 360 + i * 360) < waveTransforms[waveTransformIndex].position.x && !skipOffsetCorrection)
                {
                    // Shift wave transforms index by one.
                    waveTransformIndexOffset++;
                    waveTransformIndex = (i + Mathf.Max(0, waveTransforms.Length - waveTransformIndexOffset)) % waveTransforms.Length;
                }
                // Reset the skip offset correction status, that can be set by wind/climate update.
                if (i == 0 && dataCurve.Evaluate(360) < waveTransforms[waveTransformIndex].position.x && SkipOffsetCorrectionToggleInTime())
                {
                    SetSkipOffsetCorrection(false);
                }
                tempPos = waveTransforms[waveTransformIndex].position;
                // Only x changes; y and z of the transform are kept.
                tempPos.x = dataCurve.Evaluate(360 * (waveFrontIndex + i));
                waveTransforms[waveTransformIndex].position = tempPos;
                // Weird case that can happen with an issty startup of the climate/wind setting of who knows!
                if (waveTransforms.Length < waveTransformIndexOffset)
                {
                    waveTransformIndexOffset = 0;
                }
                // Back to original configuration.
                else if (waveTransforms.Length > 1 && waveTransforms[1].position.x > maxPositionX && SkipOffsetCorrectionToggleInTime())
                {
                    waveTransformIndexOffset = 0;
                    SetSkipOffsetCorrection(true);
                }
                Debug.DrawLine(transform.position + waveTransforms[waveTransformIndex].position, transform.position + waveTransforms[waveTransformIndex].position + Vector3.up * 100, Color.red);
                Debug.DrawLine(Vector3.right * maxPositionX, Vector3.right * maxPositionX + Vector3.up * 100, Color.yellow);
            }
        }
    }
    /// <summary>
    /// Stores the toggle time, so both clearing and setting wait skipOffsetCorrectionInterval after
    /// any toggle.
    /// </summary>
    public virtual void SetSkipOffsetCorrection(bool _skipOffsetCorrection)
    {
        skipOffsetCorrection = _skipOffsetCorrection;
        skipOffsetCorrectionTime = Time.time;
    }
    public virtual bool SkipOffsetCorrectionToggleInTime()
    {
        // Strictly later: a toggle at 5.0 s allows the next one only after 5.1 s.
        if (Time.time > skipOffsetCorrectionTime + skipOffsetCorrectionInterval)
        {
            return true;
        }
        return false;
    }
    public virtual bool SkipOffsetCorrection()
    {
        return skipOffsetCorrection;
    }
    public virtual float GetMaxPositionX()
    {
        return maxPositionX;
    }
    /// <summary>
    /// Item order follows the order GetComponentsInChildren returns, which sets the curve key
    /// order. Inactive children are not returned by this overload.
    /// </summary>
    public virtual void UpdateReferences()
    {
        // Reset dataset.
        data = new WavesParametersLineManagerData[0];
        foreach (Transform o in gameObject.GetComponentsInChildren<Transform>())
        {
            if (GetObjectDepth(o, transform) == offsetDepth)
            {
                tempData = new WavesParametersLineManagerData(o);
                GetFrequencyObject(tempData);
                data = data.Concat(new WavesParametersLineManagerData[] { tempData }).ToArray();
            }
        }
    }
    public virtual void GetFrequencyObject(WavesParametersLineManagerData _data)
    {
        foreach (Transform o in _data.offsetObject.gameObject.GetComponentsInChildren<Transform>())
        {
            // The offset object itself comes back at depth 0 and is skipped; with no child found,
            // frequencyObject stays null.
            if (GetObjectDepth(o, _data.offsetObject) == 1)
            {
                _data.frequencyObject = o;
                break;
            }
        }
    }
    /// <summary>
    /// Counts parent steps up to parentTransform, for example 2 for a grandchild. If
    /// parentTransform is not an ancestor, it counts steps up to the root.
    /// </summary>
    public virtual int GetObjectDepth(Transform _object, Transform parentTransform)
    {
        tempDepth = 0;
        tempParent = _object;
        while (tempParent != null && tempParent != parentTransform)
        {
            tempDepth++;
            tempParent = tempParent.parent;
        }
        return tempDepth;
    }
}
