using System;
using System.Linq;

using UnityEngine;

/// <summary>
/// ExecuteInEditMode makes Update run while editing the scene, so the initialize, setup and
/// addCurveData checkboxes act as one-shot buttons in the inspector without entering play mode.
/// </summary>
[Serializable, ExecuteInEditMode()]
public class PathCurveTransformManager : MonoBehaviour{
    /// <summary>
    /// Each entry is a component on its own child object; Update walks this array every frame, and
    /// its index is used in the entry's display name.
    /// </summary>
    public PathCurveTransformManagerData[] curveData = new PathCurveTransformManagerData[]{};
    /// <summary>
    /// Inspector toggle: when set, Update appends one new entry and clears the flag in the same
    /// frame.
    /// </summary>
    public bool addCurveData = false;

    [HideInInspector] public string additionalProperties;

    /// <summary>
    /// Gives the field-match lookups and the camera alignment; when unassigned, UpdateReferences
    /// fills it by searching the scene before Initialize uses it.
    /// </summary>
    public CameraMovementManager cameraMovementManager;
    /// <summary>
    /// Pushed into every entry each frame, but only in edit mode.
    /// </summary>
    public float rulerUnitSize = 1f;
    /// <summary>
    /// Prefix for generated virtual camera objects; a camera named A yields "virtual_camera_A" and,
    /// with the target suffix below, "virtual_camera_A_target".
    /// </summary>
    private string VIRTUAL_CAMERA_NAME = "virtual_camera";
    private string VIRTUAL_CAMERA_TARGET_NAME = "target";

    public virtual void Start(){
        if(Application.isPlaying){
        }else{
        }
    }

    /// <summary>
    /// Editor-only refresh first, then flag handling that runs in both modes.
    /// </summary>
    public virtual void Update(){
        int i = 0;
        if(!Application.isPlaying){
            for(i=0; i<curveData.Length; i++){
                // The unit size is set before the entry's own Update so that update sees the
                // current value.
                curveData[i].SetRulerUnitSize(rulerUnitSize);
                curveData[i].Update();
            }
        }

        for(i=0; i<curveData.Length; i++){
            // initialize rebuilds with reset (interior points re-interpolated and pair list
            // rebuilt), while setup only snaps endpoints; both are cleared after use, and if both
            // are set, Initialize runs twice in one frame, reset first.
            if(curveData[i].initialize){
                Initialize(curveData[i], true);
                curveData[i].initialize = false;
            }
            if(curveData[i].setup){
                Initialize(curveData[i], false);
                curveData[i].setup = false;
            }
            string ffp = curveData[i].GetCurveSpeedStat();
            // The name is rewritten every frame, so it always shows the current index and speed
            // stat, even after entries are reordered.
            curveData[i].name = i + "_curveData " + ffp;
        }
        if(addCurveData){
            AddCurveData();
            addCurveData = false;
        }
    }

    public virtual void AddCurveData(){
        // The name uses the length before the append, so its number matches the index the new
        // entry will get.
        GameObject go = new GameObject(curveData.Length + "_curveData");
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        PathCurveTransformManagerData dscaf = go.AddComponent<PathCurveTransformManagerData>() as PathCurveTransformManagerData;
        // Concat and ToArray build a new array with the component at the end; the old array is
        // replaced.
        curveData = curveData.Concat(new PathCurveTransformManagerData[]{dscaf}).ToArray();
    }

    /// <summary>
    /// Places alignTransform and alignTargetTransform through the camera manager, using the field
    /// pair matched for this entry's cameras.
    /// </summary>
    public virtual void AlignTransform(int fieldMatchDirection, PathCurveTransformManagerData curveData, Transform referenceTransform, Transform referenceTargetTransform, Transform alignTransform, Transform alignTargetTransform){
        Vector2 fieldMatch = new Vector2();
        // Direction 1 looks up the match from the from camera to the to camera, and -1 the
        // reverse; any other value leaves the vector at zero, so both indices become 0.
        if(fieldMatchDirection == 1){
            fieldMatch = cameraMovementManager.GetFieldMatch(curveData.fromCamera.name, curveData.toCamera.name);
        }else if(fieldMatchDirection == -1){
            fieldMatch = cameraMovementManager.GetFieldMatch(curveData.toCamera.name, curveData.fromCamera.name);
        }

        // The match vector's x and y are floored to indices into fieldCameraData; each is used
        // only when in range, and alignment happens only when both field transforms exist.
        int references = Mathf.FloorToInt(fieldMatch.x);
        int refFields = Mathf.FloorToInt(fieldMatch.y);
        Transform fieldTransformReference = null;
        Transform fieldTransformReferenceField = null;
        if(references > -1 && references < cameraMovementManager.fieldCameraData.Length){
            fieldTransformReference = cameraMovementManager.fieldCameraData[references].fieldTransform;
        }
        if(refFields > -1 && refFields < cameraMovementManager.fieldCameraData.Length){
            fieldTransformReferenceField = cameraMovementManager.fieldCameraData[refFields].fieldTransform;
        }
        if(fieldTransformReference && fieldTransformReferenceField){
            cameraMovementManager.AlignCamera(fieldTransformReferenceField, fieldTransformReference, referenceTransform, referenceTargetTransform, alignTransform, alignTargetTransform);
        }
    }

    /// <summary>
    /// Builds or refreshes the path curves that carry a camera and its look target between the
    /// entry's two cameras; nothing happens unless both cameras are assigned.
    /// </summary>
    public virtual void Initialize(PathCurveTransformManagerData curveData, bool reset){
        int i = 0;
        float easing = 0f;
        // Defaults only; the endpoint indices are recomputed from the real point counts once the
        // curves exist.
        int pointCount = 3;
        int pointTransition = 0;
        int pointTransitionField = pointCount - 1;
        int pointTransitionFieldTarget = pointCount - 1;
        if(curveData.fromCamera && curveData.toCamera){
            // Must run before GetFieldMatch so the manager reference is filled when it was left
            // empty.
            UpdateReferences();
            Vector2 fieldMatch = cameraMovementManager.GetFieldMatch(curveData.fromCamera.name, curveData.toCamera.name);
            int references = Mathf.FloorToInt(fieldMatch.x);
            int refFields = Mathf.FloorToInt(fieldMatch.y);
            // A valid field match takes the two-curve route through virtual cameras; otherwise one
            // direct single curve joins the cameras.
            if(cameraMovementManager.FieldMatch(references, refFields)){
                // can not be created earlier. otherwise they would show as selected all the time
                if(!curveData.fromVirtualCameraTransform){
                    GameObject virtualCamera = new GameObject(VIRTUAL_CAMERA_NAME + "_" + curveData.fromCamera.name);
                    virtualCamera.transform.parent = curveData.transform;
                    curveData.fromVirtualCameraTransform = virtualCamera.transform;    
                }
                if(!curveData.fromVirtualCameraTargetTransform){
                    GameObject virtualCameraTarget = new GameObject(VIRTUAL_CAMERA_NAME + "_" + curveData.fromCamera.name + "_" + VIRTUAL_CAMERA_TARGET_NAME);
                    virtualCameraTarget.transform.parent = curveData.transform;
                    curveData.fromVirtualCameraTargetTransform = virtualCameraTarget.transform;    
                }

                if(!curveData.toVirtualCameraTransform){
                    GameObject virtualCamera = new GameObject(VIRTUAL_CAMERA_NAME + "_" + curveData.toCamera.name);
                    virtualCamera.transform.parent = curveData.transform;
                    curveData.toVirtualCameraTransform = virtualCamera.transform;    
                }
                if(!curveData.toVirtualCameraTargetTransform){
                    GameObject virtualCameraTarget = new GameObject(VIRTUAL_CAMERA_NAME + "_" + curveData.toCamera.name + "_" + VIRTUAL_CAMERA_TARGET_NAME);
                    virtualCameraTarget.transform.parent = curveData.transform;
                    curveData.toVirtualCameraTargetTransform = virtualCameraTarget.transform;    
                }

                Transform fieldTransformReference = cameraMovementManager.fieldCameraData[references].fieldTransform;
                Transform fieldTransformReferenceField = cameraMovementManager.fieldCameraData[refFields].fieldTransform;
                // The to camera and its target serve as the reference for placing the from-side
                // virtual camera, and in the next call the from camera places the to-side one;
                // these must run before the curve endpoints below read the virtual transforms.
                AlignTransform(1, curveData, curveData.ToCameraTransform(), curveData.ToCameraTarget(), curveData.fromVirtualCameraTransform, curveData.fromVirtualCameraTargetTransform);
                AlignTransform(-1, curveData, curveData.FromCameraTransform(), curveData.FromCameraTarget(), curveData.toVirtualCameraTransform, curveData.toVirtualCameraTargetTransform);

                // Curves are created only when missing, so existing curves and hand-edited points
                // survive later calls; creation also places the curve object at the camera it
                // starts from.
                if(!curveData.fromCameraPathCurve){
                    curveData.fromCameraPathCurve = GetCameraPathCurve(curveData, "fromCameraCurve", pointCount);
                    curveData.fromCameraPathCurve.transform.position = curveData.FromCameraTransform().position;
                }
                if(!curveData.toCameraPathCurve){
                    curveData.toCameraPathCurve = GetCameraPathCurve(curveData, "toCameraCurve", pointCount);
                    curveData.toCameraPathCurve.transform.position = curveData.ToCameraTransform().position;
                }

                if(!curveData.fromTargetPathCurve){
                    curveData.fromTargetPathCurve = GetCameraPathCurve(curveData, "fromTargetCurve", pointCount);
                    curveData.fromTargetPathCurve.transform.position = curveData.FromCameraTarget().position;
                }
                if(!curveData.toTargetPathCurve){
                    curveData.toTargetPathCurve = GetCameraPathCurve(curveData, "toTargetCurve", pointCount);
                    curveData.toTargetPathCurve.transform.position = curveData.ToCameraTarget().position;
                }

                pointTransition = 0;
                // Last indices come from the actual point counts, so curves that have gained
                // points still map their final point to the far end.
                pointTransitionField = curveData.fromCameraPathCurve.points.Length - 1;
                pointTransitionFieldTarget = curveData.fromTargetPathCurve.points.Length - 1;

                // The from curve runs from the real from camera at index 0 to the from virtual
                // camera at its last index.
                curveData.fromCameraPathCurve.points[pointTransition].transform.position = curveData.FromCameraTransform().position;
                curveData.fromCameraPathCurve.points[pointTransition].transform.rotation = curveData.FromCameraTransform().rotation;
                curveData.fromCameraPathCurve.points[pointTransitionField].transform.position = curveData.fromVirtualCameraTransform.position;
                curveData.fromCameraPathCurve.points[pointTransitionField].transform.rotation = curveData.fromVirtualCameraTransform.rotation;

                // The to curve runs the other way: from the to virtual camera at index 0 to the
                // real to camera at its last index.
                curveData.toCameraPathCurve.points[pointTransitionField].transform.position = curveData.ToCameraTransform().position;
                curveData.toCameraPathCurve.points[pointTransitionField].transform.rotation = curveData.ToCameraTransform().rotation;
                curveData.toCameraPathCurve.points[pointTransition].transform.position = curveData.toVirtualCameraTransform.position;
                curveData.toCameraPathCurve.points[pointTransition].transform.rotation = curveData.toVirtualCameraTransform.rotation;
                                
                // reposition the targets 
                curveData.fromTargetPathCurve.points[pointTransition].transform.position = curveData.FromCameraTarget().position;
                curveData.fromTargetPathCurve.points[pointTransitionFieldTarget].transform.position = curveData.fromVirtualCameraTargetTransform.position;
                curveData.toTargetPathCurve.points[pointTransitionFieldTarget].transform.position = curveData.ToCameraTarget().position;
                curveData.toTargetPathCurve.points[pointTransition].transform.position = curveData.toVirtualCameraTargetTransform.position;

                if(reset){
                    // Interior points exist only with more than two points; all four curves are
                    // indexed by the to-target curve's count, so they are expected to have the
                    // same length.
                    if(curveData.toTargetPathCurve.points.Length > 2){
                        for(i=1; i<curveData.toTargetPathCurve.points.Length - 1; i++){
                            // easing is the point's fraction of the way along, e.g. with 5 points
                            // i = 1, 2, 3 gives 0.25, 0.5, 0.75; with 3 points the single interior
                            // point sits at 0.5.
                            easing = (i + 0f)/((float)curveData.toTargetPathCurve.points.Length - 1f);
                            curveData.fromCameraPathCurve.points[i].transform.position = Vector3.Lerp(curveData.fromCameraPathCurve.points[pointTransition].transform.position, curveData.fromCameraPathCurve.points[pointTransitionField].transform.position, easing);
                            // Quaternion.Lerp blends the end rotations by the same fraction as the
                            // positions.
                            curveData.fromCameraPathCurve.points[i].transform.rotation = Quaternion.Lerp(curveData.fromCameraPathCurve.points[pointTransition].transform.rotation, curveData.fromCameraPathCurve.points[pointTransitionField].transform.rotation, easing);

                            curveData.toCameraPathCurve.points[i].transform.position = Vector3.Lerp(curveData.toCameraPathCurve.points[pointTransition].transform.position, curveData.toCameraPathCurve.points[pointTransitionField].transform.position, easing);
                            curveData.toCameraPathCurve.points[i].transform.rotation = Quaternion.Lerp(curveData.toCameraPathCurve.points[pointTransition].transform.rotation, curveData.toCameraPathCurve.points[pointTransitionField].transform.rotation, easing);

                            curveData.fromTargetPathCurve.points[i].transform.position = Vector3.Lerp(curveData.fromTargetPathCurve.points[pointTransition].transform.position, curveData.fromTargetPathCurve.points[pointTransitionFieldTarget].transform.position, easing);
                            curveData.toTargetPathCurve.points[i].transform.position = Vector3.Lerp(curveData.toTargetPathCurve.points[pointTransition].transform.position, curveData.toTargetPathCurve.points[pointTransitionFieldTarget].transform.position, easing);
                        }
                    }

                    // The pair list is rebuilt from scratch so it holds exactly one entry per
                    // point index, grouping the four curves' points at that index with reference
                    // None.
                    curveData.pathCurvePointPairs = new PathCurveTransformManagerPointPairData[]{};
                    for(i=0; i<curveData.toTargetPathCurve.points.Length; i++){
                        curveData.pathCurvePointPairs = curveData.pathCurvePointPairs.Concat(new PathCurveTransformManagerPointPairData[]{new PathCurveTransformManagerPointPairData(PathCurveTransformManagerPointPairReference.None, curveData.fromCameraPathCurve.points[i], curveData.fromTargetPathCurve.points[i], curveData.toCameraPathCurve.points[i], curveData.toTargetPathCurve.points[i])}).ToArray();
                    }    
                }
            }else{
                // With no field match, one camera curve and one target curve join the from camera
                // directly to the to camera.
                if(!curveData.singleCameraPathCurve){
                    curveData.singleCameraPathCurve = GetCameraPathCurve(curveData, "singleCameraCurve", pointCount);
                    curveData.singleCameraPathCurve.transform.position = curveData.FromCameraTransform().position;
                }
                if(!curveData.singleTargetPathCurve){
                    curveData.singleTargetPathCurve = GetCameraPathCurve(curveData, "singleTargetCurve", pointCount);
                    curveData.singleTargetPathCurve.transform.position = curveData.FromCameraTarget().position;
                }

                pointTransition = 0;
                pointTransitionField = curveData.singleCameraPathCurve.points.Length - 1;
                pointTransitionFieldTarget = curveData.singleTargetPathCurve.points.Length - 1;

                curveData.singleCameraPathCurve.points[pointTransition].transform.position = curveData.FromCameraTransform().position;
                curveData.singleCameraPathCurve.points[pointTransition].transform.rotation = curveData.FromCameraTransform().rotation;
                curveData.singleTargetPathCurve.points[pointTransition].transform.position = curveData.FromCameraTarget().position;
                // Here the last point is the real to camera, not a virtual one.
                curveData.singleCameraPathCurve.points[pointTransitionField].transform.position = curveData.ToCameraTransform().position;
                curveData.singleCameraPathCurve.points[pointTransitionField].transform.rotation = curveData.ToCameraTransform().rotation;
                curveData.singleTargetPathCurve.points[pointTransitionFieldTarget].transform.position = curveData.ToCameraTarget().position;

                // Without reset, only the endpoints above move and interior points keep their
                // current placement.
                if(reset && curveData.singleCameraPathCurve.points.Length > 2){
                    for(i=1; i<curveData.singleCameraPathCurve.points.Length - 1; i++){
                        // Same fraction as in the two-curve case, e.g. 3 points give 0.5 for the
                        // middle point.
                        easing = (i + 0f)/((float)curveData.singleCameraPathCurve.points.Length - 1f);
                        curveData.singleCameraPathCurve.points[i].transform.position = Vector3.Lerp(curveData.singleCameraPathCurve.points[pointTransition].transform.position, curveData.singleCameraPathCurve.points[pointTransitionField].transform.position, easing);
                        curveData.singleCameraPathCurve.points[i].transform.rotation = Quaternion.Lerp(curveData.singleCameraPathCurve.points[pointTransition].transform.rotation, curveData.singleCameraPathCurve.points[pointTransitionField].transform.rotation, easing);
                        curveData.singleTargetPathCurve.points[i].transform.position = Vector3.Lerp(curveData.singleTargetPathCurve.points[pointTransition].transform.position, curveData.singleTargetPathCurve.points[pointTransitionFieldTarget].transform.position, easing);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates a child object of the entry holding a new PathCurve, first placed at this manager's
    /// position, with segmentCount set to 4 and AddPoint called pointCount times; callers then move
    /// it to the proper camera or target.
    /// </summary>
    public virtual PathCurve GetCameraPathCurve(PathCurveTransformManagerData curveData, string name, int pointCount){
        int i = 0;
        GameObject go = new GameObject(name);
        PathCurve cameraPathCurve;
        go.transform.parent = curveData.transform;
        go.transform.position = transform.position;
        cameraPathCurve = go.AddComponent<PathCurve>();
        cameraPathCurve.segmentCount = 4;
        for(i=0; i<pointCount; i++){
            cameraPathCurve.AddPoint();
        }
        return cameraPathCurve;
    }

    /// <summary>
    /// Searches the scene only when the field is unassigned or its object destroyed, so an assigned
    /// manager is kept.
    /// </summary>
    public virtual void UpdateReferences(){
        if(!cameraMovementManager){
            // FindObjectOfType returns one active CameraMovementManager; with several in the
            // scene, which one is picked is not controlled here.
            cameraMovementManager = GameObject.FindObjectOfType<CameraMovementManager>();
        }
    }
}

/// <summary>
/// Serializable lets Unity store arrays of these inside the entry components, keeping the pair
/// lists between sessions.
/// </summary>
[Serializable]
public class PathCurveTransformManagerPointPairData{
    /// <summary>
    /// The four points at one shared index of the from, to, from-target and to-target curves.
    /// </summary>
    public PathCurvePoint fromCameraPathPoint;
    public PathCurvePoint toCameraPathPoint;
    public PathCurvePoint fromTargetPathPoint;
    public PathCurvePoint toTargetPathPoint;

    /// <summary>
    /// The default is overwritten by both constructors; Initialize always passes None.
    /// </summary>
    public PathCurveTransformManagerPointPairReference referencePoint = PathCurveTransformManagerPointPairReference.From;

    /// <summary>
    /// This form sets only the two camera points, so both target points stay null.
    /// </summary>
    public PathCurveTransformManagerPointPairData(PathCurveTransformManagerPointPairReference _referencePoint, PathCurvePoint _fromCameraPathPoint, PathCurvePoint _toCameraPathPoint){
        referencePoint = _referencePoint;
        fromCameraPathPoint = _fromCameraPathPoint;
        toCameraPathPoint = _toCameraPathPoint;
    }
    
    /// <summary>
    /// Argument order is from camera, from target, to camera, to target, which differs from the
    /// field declaration order above.
    /// </summary>
    public PathCurveTransformManagerPointPairData(PathCurveTransformManagerPointPairReference _referencePoint, PathCurvePoint _fromCameraPathPoint, PathCurvePoint _fromTargetPathPoint, PathCurvePoint _toCameraPathPoint, PathCurvePoint _toTargetPathPoint){
        referencePoint = _referencePoint;
        fromCameraPathPoint = _fromCameraPathPoint;
        toCameraPathPoint = _toCameraPathPoint;
        fromTargetPathPoint = _fromTargetPathPoint;
        toTargetPathPoint = _toTargetPathPoint;
    }
}
