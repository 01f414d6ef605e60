/*
 * Keeps bloom intensity consistent across every camera during camera switches. Awake gives each
 * found camera a bloom effect, records its starting intensity, and copies settings from one
 * camera's existing effect onto those at zero. OnBeforeCameraChange captures the two cameras and
 * their current intensities. Update then blends or restores intensities while a transition runs.
 * OnCameraChanged makes the next Update restore the recorded values once.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class BloomAndLensFlaresManager : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public kCameraControl[] cameras;
    /// <summary>
    /// Starting intensity per camera, index-matched to cameras; it is 0 where a camera had no
    /// effect of its own.
    /// </summary>
    public float[] bloomIntensity;
    /// <summary>
    /// Last camera found with its own effect; its settings are copied onto cameras whose recorded
    /// intensity is zero.
    /// </summary>
    public BloomAndLensFlares referenceBloomAndLensFlares;

    /// <summary>
    /// Set by OnCameraChanged so that the next Update restores the recorded intensities once.
    /// </summary>
    bool onCameraTransitionEnd = false;
    bool cameraInTransition = false;
    TransitionStruct currentTransition;

    kCameraControl cameraFrom, cameraTo;
    CameraChangeMethod changeMethod;
    FlyingStruct flyingStruct;
    FadingStruct fadingStruct;

    /// <summary>
    /// Intensities read when a change begins; InterpolateBloomIntensity blends between these two
    /// values.
    /// </summary>
    float bloomFrom;
    float bloomTo;
    BloomAndLensFlares effect;

    public virtual void Awake()
    {
        int count = 0;

        cameras = FindObjectsOfType<kCameraControl>();
        bloomIntensity = new float[0];

        for (int i = 0; i < cameras.Length; i++)
        {
            effect = cameras[i].gameObject.GetComponent<BloomAndLensFlares>();
            float value = 0f;
            if (effect)
            {
                value = effect.bloomIntensity;
                referenceBloomAndLensFlares = effect;
            }
            else
            {
                effect = cameras[i].gameObject.AddComponent<BloomAndLensFlares>();
            }
            // Appends one entry per camera so the array stays index-aligned with cameras.
            bloomIntensity = bloomIntensity.Concat(new float[] { value }).ToArray();
        }

        if (referenceBloomAndLensFlares)
        {
            count = 0;
            while (count < cameras.Length)
            {
                // Covers cameras that got a new effect and also any whose own effect started at 0,
                // including the reference itself; they take its settings but keep bloom off.
                if (bloomIntensity[count] == 0)
                {
                    effect = cameras[count].GetComponent<BloomAndLensFlares>();
                    effect.tweakMode = referenceBloomAndLensFlares.tweakMode;
                    effect.screenBlendMode = referenceBloomAndLensFlares.screenBlendMode;
                    effect.hdr = referenceBloomAndLensFlares.hdr;
                    effect.sepBlurSpread = referenceBloomAndLensFlares.sepBlurSpread;
                    effect.useSrcAlphaAsMask = referenceBloomAndLensFlares.useSrcAlphaAsMask;
                    effect.bloomThreshhold = referenceBloomAndLensFlares.bloomThreshhold;
                    effect.bloomBlurIterations = referenceBloomAndLensFlares.bloomBlurIterations;
                    effect.lensflares = referenceBloomAndLensFlares.lensflares;
                    effect.hollywoodFlareBlurIterations = referenceBloomAndLensFlares.hollywoodFlareBlurIterations;
                    effect.lensflareMode = referenceBloomAndLensFlares.lensflareMode;
                    effect.hollyStretchWidth = referenceBloomAndLensFlares.hollyStretchWidth;
                    effect.lensflareIntensity = referenceBloomAndLensFlares.lensflareIntensity;
                    effect.lensflareThreshhold = referenceBloomAndLensFlares.lensflareThreshhold;
                    effect.bloomIntensity = 0;
                }
                count++;
            }
        }
    }

    public virtual void Update()
    {
        UpdateCameraTransition();
    }

    public virtual void ResetBloomIntensity()
    {
        int count = 0;

        count = 0;
        while (count < cameras.Length)
        {
            BloomAndLensFlares bloom = cameras[count].gameObject.GetComponent<BloomAndLensFlares>();
            if (bloom)
            {
                // Writes back the intensity recorded in Awake for the same index, undoing any
                // blending.
                bloom.bloomIntensity = bloomIntensity[count];
            }
            count++;
        }
    }

    public virtual void InterpolateBloomIntensity(float smoothTime)
    {
        // Mathf.Lerp clamps smoothTime to 0..1, so blending from 0.5 to 1.5 at 0.25 gives 0.75.
        float value = Mathf.Lerp(bloomFrom, bloomTo, smoothTime);

        // Both cameras get the same value, and each must have a BloomAndLensFlares component or
        // this line throws.
        cameraFrom.gameObject.GetComponent<BloomAndLensFlares>().bloomIntensity = value;
        cameraTo.gameObject.GetComponent<BloomAndLensFlares>().bloomIntensity = value;
    }

    public virtual void UpdateCameraTransition()
    {

        if (cameraInTransition)
        {

            currentTransition = k.cameraManager.GetCurrentTransition();

            if (currentTransition != null)
            {
                if (currentTransition.fadingStruct != null)
                {
                    // For solid-colour or texture fades nothing is blended; once smoothTime
                    // reaches 0.5 the recorded intensities are restored and tracking stops.
                    if (currentTransition.fadingStruct.method == FadingMethod.SolidColor || currentTransition.fadingStruct.method == FadingMethod.Texture)
                    {
                        {
                            if (currentTransition.smoothTime >= 0.5f)
                            {
                                ResetBloomIntensity();
                                cameraInTransition = false;
                                return;
                            }
                        }
                    }
                    else
                    if (currentTransition.fadingStruct.method == FadingMethod.CameraView)
                    {
                        InterpolateBloomIntensity(currentTransition.smoothTime);
                        return;
                    }
                }
                else
                {
                    InterpolateBloomIntensity(currentTransition.smoothTime);
                    return;
                }
            }
        }
        else
            if (onCameraTransitionEnd)
        {
            ResetBloomIntensity();
            onCameraTransitionEnd = false;
        }
    }

    public virtual float GetBloomIntensity(kCameraControl camera)
    {

        BloomAndLensFlares b = camera.gameObject.GetComponent<BloomAndLensFlares>();
        // A camera without an effect counts as intensity 0.
        if (b) return b.bloomIntensity;

        return 0f;
    }

    public virtual void OnBeforeCameraChange(object[] _params)
    {
        // Expects from-camera, to-camera, change method, flying data and fading data in that
        // order; index 2 must be a boxed CameraChangeMethod or the cast throws.
        cameraFrom = _params[0] as kCameraControl;
        cameraTo = _params[1] as kCameraControl;
        changeMethod = (CameraChangeMethod)_params[2];
        flyingStruct = _params[3] as FlyingStruct;
        fadingStruct = _params[4] as FadingStruct;

        cameraInTransition = true;
        onCameraTransitionEnd = false;

        // Captures live intensities at the moment of change, which may differ from the values
        // recorded in Awake.
        bloomFrom = GetBloomIntensity(cameraFrom);
        bloomTo = GetBloomIntensity(cameraTo);
    }

    public virtual void OnCameraChanged(object[] _params)
    {
        // Nothing is restored here; the flag defers restoring to the next Update.
        cameraInTransition = false;
        onCameraTransitionEnd = true;
    }
}
