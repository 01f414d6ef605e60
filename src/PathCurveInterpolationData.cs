/*
 * Turns a PathCurve's sampled segment points into three AnimationCurves, one per axis, keyed by
 * the fraction of path length travelled, so GetPosition can return a point at any fraction from 0
 * to 1. UpdateCurveData builds the keys from the path's curveSegmentPoints, SmoothKeys sets their
 * tangents, and GetPosition then reads all three curves after an optional remap through
 * smoothCurve. The axis curves are only assigned in UpdateCurveData, so it has to run before
 * GetPosition or DrawLines. DrawLines draws editor gizmos along the result, including ruler ticks
 * spaced by length.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class PathCurveInterpolationData {
    public float length = 1f;
    public int segmentCount = 24;
    public float rulerUnitSize = 1f;
    public AnimationCurve smoothCurve;
    public AnimationCurve animationCurveX;
    public AnimationCurve animationCurveY;
    public AnimationCurve animationCurveZ;

    private Keyframe[] xKeys = new Keyframe[0];
    private Keyframe[] yKeys = new Keyframe[0];
    private Keyframe[] zKeys = new Keyframe[0];

    float defaultLength;

    Color tempColor;

    /// <summary>
    /// The first call stores the current length as the default; positive values replace length and
    /// anything else restores the default. With length 1, SetLength(3) gives 3 and a later
    /// SetLength(0) gives 1 again.
    /// </summary>
    public virtual void SetLength(float _length) {
        if(defaultLength == 0){
            defaultLength = length;
        }
        if (_length > 0){
            length = _length;
            return;
        }
        length = defaultLength;
    }

	public virtual void DrawLines(PathCurve pathCurve) {
        int i = 0;
        float l = 0;
            
        if (pathCurve.data.curveSegmentPoints.Length != 0) {
            Gizmos.color = pathCurve.color;

            //fade the color
            if (pathCurve.color.a > 0) {
                tempColor = Gizmos.color;
                tempColor.a = 0.5f;
                Gizmos.color = tempColor;
            }

            Vector3 endPosition = pathCurve.data.curveSegmentPoints[0];
            Vector3 startPosition = pathCurve.data.curveSegmentPoints[0];

            for (i = 0; i < segmentCount; i++) {
                // Dividing by segmentCount - 1 makes the last sample land exactly on 1; with 24
                // segments the fraction steps by 1/23.
                float percent = ((float)i + (float)0) / ((float)segmentCount - 1);

                startPosition = endPosition;
                endPosition = GetPosition(percent);

                Gizmos.DrawLine(startPosition, endPosition);
                // Each sample also gets a downward tick of one ruler unit.
                Gizmos.DrawLine(endPosition, endPosition - (Vector3.up * rulerUnitSize));
            }

            Gizmos.color = Color.white;

            //fade the color
            tempColor = Gizmos.color;
            tempColor.a = pathCurve.color.a;
            Gizmos.color = tempColor;

            // Ticks fall every half unit of length, so length 1 gives fractions 0, 0.5 and 1, with
            // full ticks on whole units and half ticks between them.
            int rulerIterations = Mathf.FloorToInt(length * 2);
            for (i = 0; i <= rulerIterations; i++) {
                float j = i * 0.5f;

                l = rulerUnitSize;
                if (i % 2 == 0) {
                    l = 1f * rulerUnitSize;
                } else {
                    l = 0.5f * rulerUnitSize;
                }

                endPosition = GetPosition((j) / length);
                Gizmos.DrawLine(endPosition, (endPosition + (Vector3.up * l)));
            }
        }
	}

    public virtual float GetProgress(float interpolation){
        // A smoothCurve with fewer than two keys is treated as absent and the fraction passes
        // through unchanged.
        if(smoothCurve != null && smoothCurve.keys.Length >= 2){
            interpolation = smoothCurve.Evaluate(interpolation);
        }
        return interpolation;
    }

    public virtual Vector3 GetPosition(float interpolation) {
        Vector3 p = new Vector3();

        interpolation = GetProgress(interpolation);

        p.x = animationCurveX.Evaluate(interpolation);
        p.y = animationCurveY.Evaluate(interpolation);
        p.z = animationCurveZ.Evaluate(interpolation);

        return p;
    }

    /// <summary>
    /// Rebuilds the curves from scratch each call, discarding keys from the previous call.
    /// </summary>
    public virtual void UpdateCurveData(PathCurve pathCurve) {
        int i = 0;

        animationCurveX = new AnimationCurve();
        animationCurveY = new AnimationCurve();
        animationCurveZ = new AnimationCurve();

        xKeys = new Keyframe[0];
        yKeys = new Keyframe[0];
        zKeys = new Keyframe[0];

        float curveSegmentLength = 0.0f;
        float timePosition = 0.0f;
        float sumLength = 0.0f;

        for (i = 0; i < pathCurve.data.curveSegmentPoints.Length - 1; i++) {
            curveSegmentLength += Vector3.Distance(pathCurve.data.curveSegmentPoints[i], pathCurve.data.curveSegmentPoints[i + 1]);
        }

        for (i = 0; i < pathCurve.data.curveSegmentPoints.Length; i++) {
            // Key time is the cumulative distance over the total path length. For points (0,0,0),
            // (3,0,0) and (3,4,0) the total is 7 and the times are 0, 3/7 and 1.
            timePosition = sumLength / curveSegmentLength;

            xKeys = xKeys.Concat<Keyframe>(new Keyframe[] { new Keyframe(timePosition, pathCurve.data.curveSegmentPoints[i].x) }).ToArray();
            yKeys = yKeys.Concat<Keyframe>(new Keyframe[] { new Keyframe(timePosition, pathCurve.data.curveSegmentPoints[i].y) }).ToArray();
            zKeys = zKeys.Concat<Keyframe>(new Keyframe[] { new Keyframe(timePosition, pathCurve.data.curveSegmentPoints[i].z) }).ToArray();

            if (i < pathCurve.data.curveSegmentPoints.Length - 1) {
                sumLength += Vector3.Distance(pathCurve.data.curveSegmentPoints[i], pathCurve.data.curveSegmentPoints[i + 1]);
            } else {
                sumLength = curveSegmentLength;
            }
        }

        // Keyframe is a struct, but these arrays are passed by reference, so SmoothKeys changes
        // the tangents stored in xKeys, yKeys and zKeys themselves.
        SmoothKeys(xKeys);
        SmoothKeys(yKeys);
        SmoothKeys(zKeys);

        for (i = 0; i < xKeys.Length && i < yKeys.Length && i < zKeys.Length; i++) {
            animationCurveX.AddKey(xKeys[i]);
            animationCurveY.AddKey(yKeys[i]);
            animationCurveZ.AddKey(zKeys[i]);
        }
    }

    /// <summary>
    /// Sets each key's tangents to the slopes of the straight lines to its neighbours.
    /// </summary>
    public virtual void SmoothKeys(Keyframe[] keys) {
        int i = 0;

        Vector2 prevKey = new Vector2();
        Vector2 currentKey = new Vector2();
        Vector2 deltaKey = new Vector2();

        for (i = 0; i < keys.Length; i++) {
            if (i > 0) {
                prevKey = new Vector2(keys[i - 1].time, keys[i - 1].value);
                currentKey = new Vector2(keys[i].time, keys[i].value);

                deltaKey = currentKey - prevKey;

                // A zero time step sets an infinite tangent, which makes the curve
                // step at that key instead of sloping.
                if (deltaKey.x == 0) {
                    keys[i].inTangent = float.PositiveInfinity;
                } else {
                    keys[i].inTangent = deltaKey.y / deltaKey.x;
                }
            } 

            if (i < keys.Length - 1) {
                Vector2 nextKey = new Vector2(keys[i + 1].time, keys[i + 1].value);
                currentKey = new Vector2(keys[i].time, keys[i].value);

                deltaKey = nextKey - currentKey;

                if (deltaKey.x == 0) {
                    keys[i].outTangent = float.PositiveInfinity;
                } else {
                    keys[i].outTangent = deltaKey.y / deltaKey.x;
                }
            }

            // Averaging gives each key a single tangent, so the curve passes through it without a
            // kink. For keys (0,0), (0.5,2) and (1,3), the middle key has in 4 and out 2, and both
            // become 3.
            if (segmentCount > 1) {
                float averageTangents = (keys [i].inTangent + keys [i].outTangent) * 0.5f; 
                keys [i].inTangent = averageTangents;
                keys [i].outTangent = averageTangents;
            }
        }
    }
}
