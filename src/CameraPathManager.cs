/*
 * Builds a camera path in a Unity scene between two transforms: the start, at most one generated
 * point, and the end. FindPath clears earlier generated points, then GetPathPoints linecasts on
 * the single layer in colliderFreeLayer to find how far the straight line is clear. If something
 * blocks it, a point is created at that distance and PositionPathPoint moves it by raycasting a
 * fan of directions around the line. The same layer is pushed to collider groups, whose colliders
 * can be gathered, toggled, matched or moved onto it. Update runs in edit mode too and serves the
 * inspector debug flags.
 */
using System.Linq;

using UnityEngine;

/// <summary>
/// One coloured segment; the manager keeps an array of these for its overridable debug-line hooks.
/// </summary>
[System.Serializable]
public class CameraPathManagerDebugLine
{
    public Vector3 from;
    public Vector3 to;
    public Color color;

    public CameraPathManagerDebugLine(Vector3 from, Vector3 to, Color color)
    {
        this.from = from;
        this.to = to;
        this.color = color;
    }
}

[System.Serializable]
public class CameraPathData
{
    /// <summary>
    /// Ordered path as FindPath fills it (start, generated points, end); DrawPath links each entry
    /// to the next.
    /// </summary>
    public Transform[] points = new Transform[0];
}

[System.Serializable]
public class CameraPathManagerSettings
{
    /// <summary>
    /// Length of the marker DrawPath draws at each point, as a fraction of that segment's length.
    /// </summary>
    public float pathPointOffsetScale = 0.01f;
    /// <summary>
    /// Roll angles tried around the start-to-point direction; with 8, they are 45 degrees apart.
    /// </summary>
    public int   circleSegmentCount   =    8;
    /// <summary>
    /// Yaw steps per roll angle, covering 0 up to just under 90 degrees; with 8 they run 0, 11.25 …
    /// 78.75.
    /// </summary>
    public int   sectionSegmentCount  =    8;
}

[System.Serializable]
public class CameraPathManagerDebug
{
    public bool     drawPath = false;
    public Color    pathColor;
    public kCameraControl    fromCamera = null;
    public kCameraControl    toCamera = null;
    /// <summary>
    /// One-shot trigger: Update runs FindPath between both debug cameras, so both must be set, then
    /// clears the flag.
    /// </summary>
    public bool     findPath = false;
}

[System.Serializable]
public class CameraPathManagerCameraColliderStruct
{
    [HideInInspector]
    public string                   name;
    public kCameraControl[]         cameras              = new kCameraControl[0];
    public Transform[]              fieldColliderParents = new Transform       [0];

    /// <summary>
    /// Empty until GetCameraColliders runs, so the other methods do nothing before that call.
    /// </summary>
    Collider[]  colliders = new Collider[0];

    /// <summary>
    /// Rebuilds the list from scratch; GetComponentsInChildren also returns a collider on the
    /// parent itself and by default skips inactive objects.
    /// </summary>
    public virtual void GetCameraColliders()
    {
        colliders = new Collider[0];
        for(int o = 0; o < fieldColliderParents.Length; o ++)
        {
            var fieldColliders = fieldColliderParents[o].GetComponentsInChildren<Collider>();

            foreach(Collider collider in fieldColliders)
            {
                colliders = colliders.Concat(new Collider[1]{collider}).ToArray();
            }
        }
    }

    public virtual void SetCollidersActive(bool active)
    {
        for(int o = 0; o < colliders.Length; o ++)
        {
            colliders[o].enabled = active;
        }
    }
    /// <summary>
    /// Linear scan comparing by reference; false before colliders have been gathered.
    /// </summary>
    public virtual bool IsCameraCollider(Collider collider)
    {
        for(int o = 0; o < colliders.Length; o ++)
        {
            if(colliders[o] == collider)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Only the GameObject carrying each collider changes layer, not its children.
    /// </summary>
    public virtual void UseColliderFreeLayer  (int    colliderFreeLayer)
    {
        for(int o = 0; o < colliders.Length; o ++)
        {
            colliders[o].gameObject.layer = colliderFreeLayer;
        }
    }
}

[System.Serializable]
[ExecuteInEditMode]
public class CameraPathManager : MonoBehaviour
{
    public CameraPathManagerDebug     debug     = new CameraPathManagerDebug();
    public CameraPathManagerSettings  settings  = new CameraPathManagerSettings();
    public CameraPathManagerCameraColliderStruct[]   cameraColliderData = new CameraPathManagerCameraColliderStruct[0];
    public CameraPathData             pathData  = new CameraPathData();
    private CameraPathManagerDebugLine[]  debugLines = new CameraPathManagerDebugLine[0];
    
    /// <summary>
    /// Every cast uses the mask 1 &lt;&lt; colliderFreeLayer, so only colliders on this one layer
    /// count as obstacles.
    /// </summary>
    public int           colliderFreeLayer = -1;

    [HideInInspector]
    public string        additionalProperties;

    /// <summary>
    /// DestroyPoints recognises generated points by this prefix, so start and end transforms
    /// survive unless their names contain it.
    /// </summary>
    private string       POINT_NAME        = "pathPoint";
    /// <summary>
    /// Parent is named path_&lt;from&gt;_&lt;to&gt; and found again with GameObject.Find, so
    /// repeated searches reuse it.
    /// </summary>
    private string       POINT_PARENT_NAME = "path";


    // Use this for initialization
    public virtual void Awake()
    {
        
    }
    public virtual void Start()
    {

    }
    
    // Update is called once per frame
    public virtual void Update()
    {
        if(debug.findPath)
        {
            FindPath(pathData, debug.fromCamera.transform, debug.toCamera.transform);

            debug.findPath = false;
        }
        if(debug.drawPath)
        {
            DrawPath(pathData, debug.pathColor);
        }

        UpdateDebugLines();
    }

    /// <summary>
    /// Destroying first removes points from the last search; the result is from, zero or one
    /// generated point, then to.
    /// </summary>
    public virtual void FindPath(CameraPathData pathData, Transform from, Transform to)
    {
        DestroyPoints(pathData);

        pathData.points = pathData.points.Concat(new Transform[]{from}).ToArray();
        pathData.points = pathData.points.Concat(GetPathPoints(from, to)).ToArray();
        pathData.points = pathData.points.Concat(new Transform[]{to}).ToArray();
    }

    public virtual Transform[] GetPathPoints(Transform from, Transform to)
    {
        Vector3 vec3               = Vector3.zero;
        Transform[] newPathPoints       = new Transform[0];
        float distanceFromTo      = Vector3.Distance(from.position, to.position);
        // Infinity when nothing on the layer lies between, so the branch below is skipped and no
        // point is created.
        float colliderDistance    = GetColliderDistance(from, to);
        string pointParentName    = POINT_PARENT_NAME + "_" + from.name + "_" + to.name;
        GameObject pointsParentGO = GameObject.Find(pointParentName);
        if(!pointsParentGO)
        {
            pointsParentGO                       = new GameObject(pointParentName);
            pointsParentGO.transform.parent      = transform;
            pointsParentGO.transform.localPosition = Vector3.zero;
        }

        if(colliderDistance < distanceFromTo)
        {
            // Example: from at the origin, to at (0,0,10), hit at 4 gives a point at (0,0,4)
            // before it is moved.
            vec3 = from.position + (to.position - from.position).normalized * colliderDistance;
            Transform pathPoint  = CreatePathPoint(vec3, newPathPoints.Length, pointsParentGO.transform);
            // newPathPoints is still empty here, so lastPoint is always from.
            Transform lastPoint = from;
            if(newPathPoints.Length > 0)
            {
                lastPoint = newPathPoints[newPathPoints.Length - 1];
            }
            PositionPathPoint(pathPoint, lastPoint, to);
            newPathPoints = newPathPoints.Concat(new Transform[]{pathPoint}).ToArray();
        }
        return newPathPoints;
    }

    public virtual void PositionPathPoint(Transform pathPoint, Transform from, Transform to)
    {
        RaycastHit hit = new RaycastHit();

        int circleSegment = 0;
        int sectionSegment = 0;
        float halfDistance = 0;

        ResetDebugLines();

        Vector3 oldPosition = pathPoint.position;

        Vector3 fromPosition = from.position;
        // Base frame looks from the start toward the point's first spot; every candidate direction
        // is this frame rolled by x and then yawed by y.
        Quaternion rotation = Quaternion.LookRotation(pathPoint.position - from.position);

        for(circleSegment = 0; circleSegment < settings.circleSegmentCount; circleSegment ++)
        {
            float segmentRot = ((float)circleSegment + 0) / settings.circleSegmentCount;
            // Roll is 90 - 360 * fraction, so with 8 segments it runs 90, 45, 0, -45 and so on.
            Quaternion x = Quaternion.Euler(0, 0, 90 - 360 * segmentRot);

            for(sectionSegment = 0; sectionSegment < settings.sectionSegmentCount; sectionSegment ++)
            {
                float segmentSub = ((float)sectionSegment + 0) / settings.sectionSegmentCount;
                Quaternion y = Quaternion.Euler(0, 90 * segmentSub, 0);

                // With the first yaw step (0) the direction is the original line, because a roll
                // leaves forward unchanged.
                Quaternion usedRotation = rotation * x * y;

                // One unit ahead; only its direction matters to the raycast.
                Vector3 segmentPosition = from.position + usedRotation * Vector3.forward;
                bool      cast = Physics.Raycast(fromPosition, segmentPosition - fromPosition, out hit, Mathf.Infinity, (1 << colliderFreeLayer));

                Color     debugCol = Color.yellow;
                debugCol.a = 0.33f;

                if(cast)
                {
                    debugCol = Color.red;

                    float maxDistance = hit.distance;
                    // Computed as written: the full start-to-point distance plus half the
                    // point-to-end distance, e.g. 4 and 6 give 4 + 3 = 7.
                    halfDistance = Vector3.Distance(from.position, oldPosition) + Vector3.Distance(oldPosition, to.position) * 0.5f;

                    // Moves only once: the point must still be at its first spot, and the ray must
                    // be clear for at least halfDistance.
                    if(hit.distance >= halfDistance && pathPoint.position == oldPosition)
                    {
                        pathPoint.position = from.position + usedRotation * Vector3.forward * halfDistance;
                    }

                    AddDebugLine(fromPosition, hit.point, debugCol);
                }
                else
                {
                    debugCol.a = 1;

                    AddDebugLine(fromPosition, segmentPosition, debugCol);

                    // halfDistance here is the value from the latest hit in this call, or 0 if no
                    // ray has hit yet; with 0, every sample in FindPositionBetween is the start
                    // itself.
                    if(pathPoint.position == oldPosition)
                    {
                        FindPositionBetween(pathPoint, from, to, usedRotation, halfDistance, 10);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Samples segmentCount spots from the start toward halfDistance along the direction, at
    /// fractions 0, 1/n … (n-1)/n, so the far end is never tested. It stops at the first spot with
    /// a clear line to the end (linecast result not nearer than the end); if none qualifies, the
    /// point stays put.
    /// </summary>
    public virtual void FindPositionBetween(Transform pathPoint, Transform from, Transform to, Quaternion usedRotation, float halfDistance, int segmentCount)
    {
        int step = 0;

        Vector3 lerpPos = from.position + usedRotation * Vector3.forward * halfDistance;

        for(step = 0; step < segmentCount; step ++)
        {
            Vector3 pos = Vector3.Lerp(from.position, lerpPos, ((float)step + 0) / segmentCount);

            if(GetColliderDistance(pos, to.position) >= Vector3.Distance(pos, to.position))
            {
                pathPoint.position = pos;
                return;
            }
        }
    }

    public virtual Transform CreatePathPoint(Vector3 pointPosition, int index, Transform pointsParent)
    {
        // GetPathPoints always passes 0 here, so its point is named pathPoint_0.
        var createdPathPoint              = new GameObject(POINT_NAME + "_" + index);
        createdPathPoint.transform.parent = pointsParent;
        createdPathPoint.transform.position = pointPosition;

        return createdPathPoint.transform;
    }

    /// <summary>
    /// DestroyImmediate also works in edit mode; entries without the prefix stay in the scene but
    /// are dropped from the list.
    /// </summary>
    public virtual void DestroyPoints(CameraPathData pathData)
    {
        for(int i = 0; i < pathData.points.Length; i ++)
        {
            if(pathData.points[i].name.IndexOf(POINT_NAME) > -1)
            {
                DestroyImmediate(pathData.points[i].gameObject);
            }
        }
        pathData.points = new Transform[0];
    }

    /// <summary>
    /// Debug.DrawLine shows for a single frame, so the path stays visible only while Update keeps
    /// calling this.
    /// </summary>
    public virtual void DrawPath(CameraPathData pathData, Color color)
    {
        for(int i = 0; i < pathData.points.Length - 1; i ++)
        {
            if(pathData.points[i] && pathData.points[i + 1])
            {
                var distance = Vector3.Distance(pathData.points[i].transform.position, pathData.points[i + 1].transform.position);
                // Marker direction is the cross product of the two world positions; e.g. a 10-unit
                // segment with scale 0.01 gives a 0.1-unit marker.
                var point = Vector3.Cross(pathData.points[i].transform.position, pathData.points[i + 1].transform.position).normalized * distance * settings.pathPointOffsetScale;

                Debug.DrawLine(pathData.points[i].transform.position, pathData.points[i].transform.position + point, color);
                Debug.DrawLine(pathData.points[i].transform.position, pathData.points[i + 1].transform.position, color);
            }
        }
    }

    public virtual float GetColliderDistance(Transform from, Transform to)
    {
        return GetColliderDistance(from.position, to.position);
    }
    /// <summary>
    /// Returns the hit distance measured from the start, or Infinity when the linecast meets
    /// nothing on the layer.
    /// </summary>
    public virtual float GetColliderDistance(Vector3 from, Vector3 to)
    {
        RaycastHit hit = new RaycastHit();

        float dstHit = Mathf.Infinity;
        bool cast = Physics.Linecast(from, to, out hit, (1 << colliderFreeLayer));

        if(cast)
        {
            dstHit = hit.distance;
        }

        return dstHit;
    }

    /// <summary>
    /// Must run before the group methods below can affect any collider.
    /// </summary>
    public virtual void  GetCameraColliders     ()
    {
        for(int i = 0; i < cameraColliderData.Length; i ++)
        {
            cameraColliderData[i].GetCameraColliders  ();
        }
    }

    public virtual void  SetCollidersActive     (bool active)
    {
        for(int i = 0; i < cameraColliderData.Length; i ++)
        {
            cameraColliderData[i].SetCollidersActive(active);
        }
    }
    public virtual bool  IsCameraCollider       (Collider   collider)
    {
        for(int i = 0; i < cameraColliderData.Length; i ++)
        {
            if(cameraColliderData[i].IsCameraCollider (collider))
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Stores the layer for later casts and moves group colliders onto it so those casts can hit
    /// them.
    /// </summary>
    public virtual void   UseColliderFreeLayer  (int    _colliderFreeLayer)
    {
        colliderFreeLayer = _colliderFreeLayer;

        for(int i = 0; i < cameraColliderData.Length; i ++)
        {
            cameraColliderData[i].UseColliderFreeLayer (_colliderFreeLayer);
        }
    }
    /// <summary>
    /// Compared with ==; an empty array gives false.
    /// </summary>
    public virtual bool IsCameraInArray     (Camera    camera,   Camera[]   array)
    {
        for(int o = 0; o < array.Length; o ++)
        {
            if(camera == array[o])
            {
                return true;
            }
        }
        return false;
    }
    public virtual bool IsCameraInArray     (kCameraControl    camera,   kCameraControl[]   array)
    {
        for(int o = 0; o < array.Length; o ++)
        {
            if(camera == array[o])
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Empty hooks: Update calls this every frame, and PositionPathPoint resets the lines and then
    /// adds one per tested direction, so an override can keep and draw them.
    /// </summary>
    public virtual void UpdateDebugLines  ()
    {
        
    }
    public virtual void ResetDebugLines   ()
    {
        
    }
    public virtual void AddDebugLine(Vector3 from, Vector3 to, Color color)
    {
        
    }
}

/// <summary>
/// Serializable wrapper around a Vector3 array.
/// </summary>
[System.Serializable]
public class Vector3Array
{
    public Vector3[] vectors;
}
