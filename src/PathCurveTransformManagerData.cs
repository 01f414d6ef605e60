/*
 * Holds the cameras, targets and path curves for a transition between two kCameraControl
 * components, and keeps paired path points and curve settings in step each frame. The Set methods
 * either move an existing override transform or create a child GameObject to act as one. The
 * accessor methods fall back to a camera's own transform or target when no override is assigned;
 * the virtual-camera accessors fall back crosswise, from the from side to toCamera and from the to
 * side to fromCamera. Update looks up the PathCurveTransformManager, has it align each complete
 * point pair, and then spreads one smooth curve and one length across the path curves.
 * GetCurveSpeedStat builds a short text summary from the curves' segment points.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PathCurveTransformManagerData : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
        
    // PathCurveTransformManagerPointPairData list
    public PathCurveTransformManagerPointPairData[] pathCurvePointPairs = new PathCurveTransformManagerPointPairData[0];
    public TransitionFadeSettings fadeSettings = new TransitionFadeSettings();
    
    public kCameraControl fromCamera;
    public Transform fromCameraTransform;
    public Transform fromCameraTarget;
    public kCameraControl toCamera;
    public Transform toCameraTransform;
    public Transform toCameraTarget;
    public Transform fromVirtualCameraTransform;
    public Transform fromVirtualCameraTargetTransform;
    public Transform toVirtualCameraTransform;
    public Transform toVirtualCameraTargetTransform;
    
    public PathCurve fromCameraPathCurve;
    public PathCurve fromTargetPathCurve;
    public PathCurve toCameraPathCurve;
    public PathCurve toTargetPathCurve;
    public PathCurve singleCameraPathCurve;
    public PathCurve singleTargetPathCurve;

    public bool initialize = false;
    
    public bool setup = false;

    public PathCurveTransformManager pathCurveTransformManager;
    public AnimationCurve directionUpSmoothCurve;
    public AnimationCurve interpolationSmoothCurve;
    
    /// <summary>
    /// A value above zero is written to the three camera path curves in every Update. Zero or less
    /// is replaced by the first positive interpolation length found among the from, to and single
    /// camera curves, in that order.
    /// </summary>
    public float length;
    
    /// <summary>
    /// Scratch fields that Update sets for each pair it processes. A pair whose referencePoint is
    /// neither From nor To is skipped before they are read, so stale values from an earlier pair
    /// are never used.
    /// </summary>
    private PathCurvePoint referencePathPoint;
    private PathCurvePoint alignPathPoint;
    private Transform referencePathPointTarget;
    private Transform alignPathPointTarget;
    
    /// <summary>
    /// Writes one ruler unit size into all six path curves and skips any that are unassigned.
    /// </summary>
    public virtual void SetRulerUnitSize(float rulerUnitSize)
    {
        if (fromCameraPathCurve)
            fromCameraPathCurve.interpolation.rulerUnitSize = rulerUnitSize;
        
        if (fromTargetPathCurve)
            fromTargetPathCurve.interpolation.rulerUnitSize = rulerUnitSize;
        
        if (toCameraPathCurve)
            toCameraPathCurve.interpolation.rulerUnitSize = rulerUnitSize;
        
        if (toTargetPathCurve)
            toTargetPathCurve.interpolation.rulerUnitSize = rulerUnitSize;
        
        if (singleCameraPathCurve)
            singleCameraPathCurve.interpolation.rulerUnitSize = rulerUnitSize;
        
        if (singleTargetPathCurve)
            singleTargetPathCurve.interpolation.rulerUnitSize = rulerUnitSize;
    }
    
    /// <summary>
    /// If an override already exists, only its position and rotation change. Otherwise a child
    /// override is created, unless fromCamera already sits at the given position and the rotation
    /// either is identity or matches. Identity therefore means "ignore rotation" in that check
    /// only, and a created override still gets identity. fromCamera must be assigned when no
    /// override exists.
    /// </summary>
    public virtual void SetFromCameraTransform(Vector3 position, Quaternion rotation)
    {
        if (fromCameraTransform)
        {
            fromCameraTransform.position = position;
            fromCameraTransform.rotation = rotation;

            return;
        }
        
        if (fromCamera.transform.position == position && (rotation == Quaternion.identity || fromCamera.transform.rotation == rotation))
            return;
        
        GameObject transformObject = new GameObject("fromCameraTransform");
        // The new object is parented first and then placed in world space, so the given position
        // and rotation hold regardless of this object's own transform.
        transformObject.transform.parent = transform;
        transformObject.transform.position = position;
        transformObject.transform.rotation = rotation;
        fromCameraTransform = transformObject.transform;
    }
    
    /// <summary>
    /// Same pattern as SetFromCameraTransform, checked against toCamera's transform.
    /// </summary>
    public virtual void SetToCameraTransform(Vector3 position, Quaternion rotation)
    {
        if (toCameraTransform)
        {
            toCameraTransform.position = position;
            toCameraTransform.rotation = rotation;
            
            return;
        }
        
        if (toCamera.transform.position == position && (rotation == Quaternion.identity || toCamera.transform.rotation == rotation))
            return;

        GameObject transformObject = new GameObject("toCameraTransform");
        transformObject.transform.parent = transform;
        transformObject.transform.position = position;
        transformObject.transform.rotation = rotation;
        toCameraTransform = transformObject.transform;                
    }
    
    /// <summary>
    /// Same pattern as SetFromCameraTransform, checked against fromCamera.target.
    /// </summary>
    public virtual void SetFromCameraTarget(Vector3 position, Quaternion rotation)
    {
        if (fromCameraTarget)
        {
            fromCameraTarget.position = position;
            fromCameraTarget.rotation = rotation;
            
            return;
        }
        
        if (fromCamera.target.position == position && (rotation == Quaternion.identity || fromCamera.target.rotation == rotation))
            return;
        
        GameObject transformObject = new GameObject("fromCameraTarget");
        transformObject.transform.parent = transform;
        transformObject.transform.position = position;
        transformObject.transform.rotation = rotation;
        fromCameraTarget = transformObject.transform;
    }
    
    /// <summary>
    /// Same pattern as SetFromCameraTransform, checked against toCamera.target.
    /// </summary>
    public virtual void SetToCameraTarget(Vector3 position, Quaternion rotation)
    {
        if (toCameraTarget)
        {
            toCameraTarget.position = position;
            toCameraTarget.rotation = rotation;
            
            return;
        }
        
        if (toCamera.target.position == position && (rotation == Quaternion.identity || toCamera.target.rotation == rotation))
            return;
        
        GameObject transformObject = new GameObject("toCameraTarget");
        transformObject.transform.parent = transform;
        transformObject.transform.position = position;
        transformObject.transform.rotation = rotation;
        toCameraTarget = transformObject.transform;
    }
    
    /// <summary>
    /// Returns the override if assigned, otherwise fromCamera's transform, otherwise null, so
    /// callers must handle null.
    /// </summary>
    public virtual Transform FromCameraTransform()
    {
        if (fromCameraTransform)
            return fromCameraTransform;

        if (fromCamera)
            return fromCamera.transform;

        return null;
    }

    public virtual Transform ToCameraTransform()
    {
        if (toCameraTransform)
            return toCameraTransform;

        if (toCamera)
            return toCamera.transform;

        return null;
    }

    /// <summary>
    /// Falls back to fromCamera.target when no override is set.
    /// </summary>
    public virtual Transform FromCameraTarget()
    {
        if (fromCameraTarget)
            return fromCameraTarget;

        if (fromCamera)
            return fromCamera.target;

        return null;
    }

    public virtual Transform ToCameraTarget()
    {
        if (toCameraTarget)
            return toCameraTarget;

        if (toCamera)
            return toCamera.target;

        return null;
    }

    /// <summary>
    /// The fallback is toCamera, not fromCamera, so without an override the from-side virtual
    /// camera resolves to the destination camera.
    /// </summary>
    public virtual Transform FromVirtualCameraTransform()
    {
        if (fromVirtualCameraTransform)
            return fromVirtualCameraTransform;

        if (toCamera)
            return toCamera.transform;

        return null;
    }

    public virtual Transform FromVirtualCameraTargetTransform()
    {
        if (fromVirtualCameraTargetTransform)
            return fromVirtualCameraTargetTransform;

        if (toCamera)
            return toCamera.target;

        return null;
    }

    /// <summary>
    /// Crosswise fallback: without an override, the to-side virtual camera resolves to fromCamera.
    /// </summary>
    public virtual Transform ToVirtualCameraTransform()
    {
        if (toVirtualCameraTransform)
            return toVirtualCameraTransform;

        if (fromCamera)
            return fromCamera.transform;

        return null;
    }

    public virtual Transform ToVirtualCameraTargetTransform()
    {
        if (toVirtualCameraTargetTransform)
            return toVirtualCameraTargetTransform;

        if (fromCamera)
            return fromCamera.target;

        return null;
    }

    /// <summary>
    /// For the from/to pair, or else the single curve, sums the camera curve's polyline length over
    /// its segment points. It divides that by the average camera-to-target distance at the first
    /// and last points, then by the interpolation length, and truncates to two decimals. Example: a
    /// 20-unit path with end distances 4 and 6 gives 20/5 = 4, and with length 2 the stat reads "[
    /// 2 ]". The length field is appended after a space.
    /// </summary>
    public virtual string GetCurveSpeedStat()
    {
        int i;
        float f, transformDistance = 0;
        string curveSpeedStat = "";
                
        if (fromCameraPathCurve && toCameraPathCurve)
        {
            // from data
            float fromDistance = 0;
        
            for (i = 0; i < fromCameraPathCurve.data.curveSegmentPoints.Length - 1; i++)
            {
                fromDistance += Vector3.Distance(fromCameraPathCurve.data.curveSegmentPoints[i], fromCameraPathCurve.data.curveSegmentPoints[i + 1]);
            }
            
            // Requires the matching target curve to be assigned and both curves to have at least
            // one segment point.
            f = Vector3.Distance(fromCameraPathCurve.data.curveSegmentPoints[0], fromTargetPathCurve.data.curveSegmentPoints[0]);
            transformDistance = Vector3.Distance(fromCameraPathCurve.data.curveSegmentPoints[fromCameraPathCurve.data.curveSegmentPoints.Length - 1], fromTargetPathCurve.data.curveSegmentPoints[fromTargetPathCurve.data.curveSegmentPoints.Length - 1]);
            f = (f + transformDistance) * 0.5f;
            
            fromDistance /= f;
        
            // to data
            float toDistance = 0;
        
            for (i = 0; i < toCameraPathCurve.data.curveSegmentPoints.Length - 1; i++)
            {
                toDistance += Vector3.Distance(toCameraPathCurve.data.curveSegmentPoints[i], toCameraPathCurve.data.curveSegmentPoints[i + 1]);
            }
            
            f = Vector3.Distance(toCameraPathCurve.data.curveSegmentPoints[0], toTargetPathCurve.data.curveSegmentPoints[0]);
            transformDistance = Vector3.Distance(toCameraPathCurve.data.curveSegmentPoints[toCameraPathCurve.data.curveSegmentPoints.Length - 1], toTargetPathCurve.data.curveSegmentPoints[toTargetPathCurve.data.curveSegmentPoints.Length - 1]);
            f = (f + transformDistance) * 0.5f;

            toDistance /= f;

            curveSpeedStat = "[ " + RoundFloat(fromDistance / fromCameraPathCurve.interpolation.length) + " / " + RoundFloat(toDistance / toCameraPathCurve.interpolation.length) + " ]";
        }
        else if(singleCameraPathCurve)
        {
            float singleDistance = 0;
        
            for (i = 0; i < singleCameraPathCurve.data.curveSegmentPoints.Length - 1; i++)
            {
                singleDistance += Vector3.Distance(singleCameraPathCurve.data.curveSegmentPoints[i], singleCameraPathCurve.data.curveSegmentPoints[i + 1]);
            }
            
            f = Vector3.Distance(singleCameraPathCurve.data.curveSegmentPoints[0], singleTargetPathCurve.data.curveSegmentPoints[0]);
            transformDistance = Vector3.Distance(singleCameraPathCurve.data.curveSegmentPoints[singleCameraPathCurve.data.curveSegmentPoints.Length - 1], singleTargetPathCurve.data.curveSegmentPoints[singleTargetPathCurve.data.curveSegmentPoints.Length - 1]);
            f = (f + transformDistance) * 0.5f;
            
            singleDistance /= f;

            curveSpeedStat = "[ " + RoundFloat(singleDistance / singleCameraPathCurve.interpolation.length) + " ]";
        }

        return curveSpeedStat + " " + length;
    }

    /// <summary>
    /// Truncates downward at two decimals instead of rounding: 1.239 becomes 1.23 and -1.231
    /// becomes -1.24.
    /// </summary>
    public virtual float RoundFloat(float f)
    {
        float baseFloat = 100;
        return (Mathf.Floor(f * baseFloat)) / baseFloat;
    }

    public virtual void Update()
    {
        int i, multiplier = 0;
        
        // Resolves the manager first so the guard below can see it.
        UpdateReferences();
        
        // Nothing below runs, curve syncing included, until both cameras, both targets and the
        // manager are present.
        if (!fromCamera || !fromCamera.target || !toCamera || !toCamera.target || !pathCurveTransformManager)
            return;
        
        for (i = 0; i < pathCurvePointPairs.Length; i++)
        {
            if (!pathCurvePointPairs[i].fromCameraPathPoint || !pathCurvePointPairs[i].fromTargetPathPoint || !pathCurvePointPairs[i].toCameraPathPoint || !pathCurvePointPairs[i].toTargetPathPoint || pathCurvePointPairs[i].referencePoint == PathCurveTransformManagerPointPairReference.None)
                continue;

            // With From as the reference, the to-side points follow the from side and the manager
            // gets -1; with To, the roles swap and it gets 1.
            if (pathCurvePointPairs[i].referencePoint == PathCurveTransformManagerPointPairReference.From)
            {
                referencePathPoint = pathCurvePointPairs[i].fromCameraPathPoint;
                referencePathPointTarget = pathCurvePointPairs[i].fromTargetPathPoint.transform;
                alignPathPoint = pathCurvePointPairs[i].toCameraPathPoint;
                alignPathPointTarget = pathCurvePointPairs[i].toTargetPathPoint.transform;
                multiplier = -1;
            }

            if (pathCurvePointPairs[i].referencePoint == PathCurveTransformManagerPointPairReference.To)
            {
                referencePathPoint = pathCurvePointPairs[i].toCameraPathPoint;
                referencePathPointTarget = pathCurvePointPairs[i].toTargetPathPoint.transform;
                alignPathPoint = pathCurvePointPairs[i].fromCameraPathPoint;
                alignPathPointTarget = pathCurvePointPairs[i].fromTargetPathPoint.transform;
                multiplier = 1;
            }

            // Weights and rotation are copied before AlignTransform is called, so the aligned
            // point already carries the reference's values when the manager works on it.
            alignPathPoint.data.weights = referencePathPoint.data.weights;
            alignPathPoint.data.rotation = referencePathPoint.data.rotation;
            pathCurveTransformManager.AlignTransform(multiplier, this, referencePathPoint.transform, referencePathPointTarget, alignPathPoint.transform, alignPathPointTarget);
        }

        // A smooth curve with fewer than two keys counts as unset and is adopted from the first
        // camera curve that has at least two keys. Otherwise the shared curve is assigned to all
        // six path curves, target curves included.
        if (interpolationSmoothCurve == null || interpolationSmoothCurve.keys.Length < 2)
        {
            if (fromCameraPathCurve != null && fromCameraPathCurve.interpolation.smoothCurve != null && fromCameraPathCurve.interpolation.smoothCurve.keys.Length >= 2)
                interpolationSmoothCurve = fromCameraPathCurve.interpolation.smoothCurve;
            else if (toCameraPathCurve != null && toCameraPathCurve.interpolation.smoothCurve != null && toCameraPathCurve.interpolation.smoothCurve.keys.Length >= 2)
                interpolationSmoothCurve = toCameraPathCurve.interpolation.smoothCurve;
            else if (singleCameraPathCurve != null && singleCameraPathCurve.interpolation.smoothCurve != null && singleCameraPathCurve.interpolation.smoothCurve.keys.Length >= 2)
                interpolationSmoothCurve = singleCameraPathCurve.interpolation.smoothCurve;
        }
        else
        {
            if (fromCameraPathCurve)
                fromCameraPathCurve.interpolation.smoothCurve = interpolationSmoothCurve;
        
            if (toCameraPathCurve)
                toCameraPathCurve.interpolation.smoothCurve = interpolationSmoothCurve;
        
            if (singleCameraPathCurve)
                singleCameraPathCurve.interpolation.smoothCurve = interpolationSmoothCurve;
            
            if (fromTargetPathCurve)
                fromTargetPathCurve.interpolation.smoothCurve = interpolationSmoothCurve;

            if (toTargetPathCurve)
                toTargetPathCurve.interpolation.smoothCurve = interpolationSmoothCurve;

            if (singleTargetPathCurve)
                singleTargetPathCurve.interpolation.smoothCurve = interpolationSmoothCurve;
        }
                
        // Unlike the smooth curve, length is shared only by the three camera curves; the target
        // curves keep their own.
        if (length <= 0)
        {
            if (fromCameraPathCurve && fromCameraPathCurve.interpolation.length > 0)
                length = fromCameraPathCurve.interpolation.length;
            else if (toCameraPathCurve && toCameraPathCurve.interpolation.length > 0)
                length = toCameraPathCurve.interpolation.length;
            else if (singleCameraPathCurve && singleCameraPathCurve.interpolation.length > 0)
                length = singleCameraPathCurve.interpolation.length;
        }
        else
        {
            if (fromCameraPathCurve)
                fromCameraPathCurve.interpolation.length = length;
        
            if (toCameraPathCurve)
                toCameraPathCurve.interpolation.length = length;
        
            if (singleCameraPathCurve)
                singleCameraPathCurve.interpolation.length = length;
        }
    }

    /// <summary>
    /// Searches the scene only while no manager is assigned, so once one is found the search stops.
    /// </summary>
    public virtual void UpdateReferences()
    {
        if (!pathCurveTransformManager)
            pathCurveTransformManager = FindObjectOfType<PathCurveTransformManager>();
    }
}
