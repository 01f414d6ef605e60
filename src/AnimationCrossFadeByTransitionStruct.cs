/*
 * Holds serializable settings for a transition-based crossfade, namely frame rate, smoothing
 * flags, transition segments, smoothing curves and a camera manager sample; its Update does
 * nothing, so these fields only carry data.
 */
using UnityEngine;

using System;
using System.Xml.Serialization;



[Serializable()]
public class AnimationCrossFadeByTransitionStruct
{
    public int frameRate = 10;
    public bool useSmoothTime = true;
    public bool addTransitionSegment = false;
    public bool updateTransitionSmoothCurve = false;
    public AnimationCrossFadeTransitionSegment[] transitionSegments = new AnimationCrossFadeTransitionSegment[0];
    public AnimationCurve transitionSmoothCurve = new AnimationCurve();
    public bool updateSegmentSmoothCurves = false;

    public kCameraManager cameraManagerSample;
    public AnimationCurve directionUpSmoothCurve;

    public bool createViewFadeClip = false;

    public virtual void Update()
    {

    }

}
