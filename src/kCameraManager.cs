/*
 * Runs a scene's set of camera controllers and moves the view between them by switching with
 * fades, flying one camera toward another's pose, or fading a culling-mask change. Calls from
 * Switch, Match and SetCameraLayerMask are turned into transition records. AddTransition decides
 * how each new record affects the ones already running. Each frame UpdateTransitions advances the
 * running records, interpolating pose, lens, clip planes, fog and projection. Stage callbacks
 * (start, faded out, faded in, arrival) reach DoCameraChange, which enables cameras, keeps
 * cameraIndex and lastCameraIndex equal and raises events. Awake and Start prepare the camera
 * list, layer masks, fog snapshot and projection curves.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Camera/CameraManager")]
public class kCameraManager : kAsset
{
    /// <summary>
    /// Index into the camera list of the camera in use. Code outside this class can write to it:
    /// Update notices that it differs from lastCameraIndex and switches to the new camera.
    /// </summary>
    public int cameraIndex;
    /// <summary>
    /// Index of the camera that was last actually applied. Update compares it with cameraIndex to
    /// detect a request, and Switch uses it as the source camera, so every place that applies a
    /// camera sets both fields together.
    /// </summary>
    private int lastCameraIndex;

    // Camera list
    public kCameraControl[] cameras = new kCameraControl[0];

    // Fading
    private float smoothTime;
    private float smoothTimeForPosition;
    private GameObject fromFaderObject;
    private GUITexture fromFaderTexture;
    private GameObject toFaderObject;
    private GUITexture toFaderTexture;
    private float currentAlpha;
    private float fromAlpha;
    private float toAlpha;
    private Texture2D solidFaderTexture;
    /// <summary>
    /// Most recent transition started here. AddToCameraLayerMask and SubtractFromCameraLayerMask
    /// also overwrite it with the result of GetCurrentTransition.
    /// </summary>
    private TransitionStruct currentTransition;
    /// <summary>
    /// Instance handed out by GetFadingStruct. The structs built for real transitions are separate
    /// objects returned by CreateFadingStruct.
    /// </summary>
    private FadingStruct fadingStruct = new FadingStruct();
    private Camera faderRenderCamera;
    protected Transform unconstrainedTransform;

    // Flying
    private FlyingStruct flyingStruct = new FlyingStruct();
    /// <summary>
    /// Filled by the parameterless KeepCameraViewSize and then read by the per-camera overload, so
    /// that overload only honours a lock after the scan has run.
    /// </summary>
    private CameraSettingsLock cameraSettingsLock;
    /// <summary>
    /// Scene object found alongside cameraSettingsLock. When present, its view size is refreshed
    /// before the cameras are resized.
    /// </summary>
    private CameraViewSizeSettingsLock cameraViewSizeSettingsLock;

    // Fog
    private FogStruct fogOriginals = new FogStruct();

    // Fades and flights
    public TransitionStruct[] transitions = new TransitionStruct[0];
    private int runningTransitionCount;

    // Working variables
    protected float transitionZoomFieldOfViewMinimum;
    protected float fromCameraOrbitZoomPositionMinimum;
    protected float toCameraOrbitZoomPositionMinimum;
    protected Vector3 transitionTargetPosition;
    protected kCameraOrbit fromCameraOrbit;
    protected kCameraOrbit toCameraOrbit;
    protected kCameraOrbit cameraOrbit;
    protected kCameraFixed cameraFixed;
    protected Vector3 interpolatedCameraPosition;
    private float averageCameraDistance;
    private float minimumTangentDistance;
    private Vector3 cameraMiddlePoint;
    private Vector3 targetMiddlePoint;
    private float cameraAngle;
    /// <summary>
    /// Layer numbers that no renderer and no culling mask below the scene root uses. Awake and
    /// Start fill it, and GetFirstUnrenderedLayer takes the first entry for the fader render
    /// camera.
    /// </summary>
    private int[] unrenderedLayers = new int[0];
    private Transform cameraMovementAnchor;
    private Vector3 cameraMovementAnchorPosition1;
    private Vector3 cameraMovementAnchorPosition2;
    /// <summary>
    /// As declared, the curve has no keys, so Awake gives it a two-key default. Matrix4x4Lerp uses
    /// it to reshape time when a flight goes from perspective to orthographic.
    /// </summary>
    private AnimationCurve matrix4x4LerpToOrthoCurve = new AnimationCurve();
    /// <summary>
    /// Counterpart curve used when a flight goes from orthographic to perspective. Its default from
    /// Awake starts flat and ends steep.
    /// </summary>
    private AnimationCurve matrix4x4LerpToPerspectiveCurve = new AnimationCurve();
    private Vector3 tempVector;
    /// <summary>
    /// Only read through GetLoaderCameraScreenshotFade; nothing in this class changes it.
    /// </summary>
    private bool loaderCameraScreenshotFade = true;

    // Camera change locking
    private bool currentCameraInTransition;
    private bool lastCurrentCameraInTransition;
    /// <summary>
    /// True from the frame a transition begins until the delay after it ends has run out.
    /// IsCameraChangeLockActive exposes it so callers can hold back new camera changes.
    /// </summary>
    private bool cameraChangeLock;
    private float cameraChangeLockDelay = 0.11f;  // 5 frames assuming fps = 45
    /// <summary>
    /// Set when the lock is taken, so that the end of the transition starts the release timer.
    /// </summary>
    private bool waitingForTransitionEnd;
    /// <summary>
    /// Counts down the release delay in seconds. It only counts while no transition is in progress.
    /// </summary>
    private float cameraChangeLockTimer;

    // Comparers
    private Func<object, object, int> CompareCameraNames = (item1, item2) =>
    {
        // Orders cameras by GameObject name, ignoring case. Items are cast with as, so an item
        // that is not a kCameraControl becomes null and its gameObject access throws.
        return String.Compare(((item1 as kCameraControl).gameObject.name), ((item2 as kCameraControl).gameObject.name), true);
    };

    // Mono behaviour messages
    public virtual void Awake()
    {
        
        // Syncing first means a cameraIndex set in the inspector is not treated as a switch
        // request on the first Update. When the list is empty, the error is logged and then the
        // scene is searched, so the log shows that auto-attachment took place.
        lastCameraIndex = cameraIndex;

        // Catch when some camera not assigned.
        if (cameras.Length == 0)
        {
            RenderSharp.Debug.LogError(kLogMessages.ERR_CAMERAS_EMPTY, this);
        }

        // Try to find and attach cameras
        if (cameras.Length == 0)
        {
            // Only runs for an empty list. A list that has entries but holds missing references is
            // reported below and not repaired.
            AttachCamerasAutomatically();
        }

        // Validate array
        if (!CheckCamerasAttached())
        {
            // A null or destroyed entry makes this fail. Awake only logs it, and later loops over
            // cameras would still reach the bad entry.
            RenderSharp.Debug.LogError(kLogMessages.ERR_CAMERAS_MISSING, this);
        }

        // Guarantee each camera have different name
        if (!CheckDuplicatedNames())
        {
            // Duplicate names matter because GetCameraIndex and every name-based Switch or Match
            // stop at the first camera with that name.
            RenderSharp.Debug.LogWarning(kLogMessages.WRN_CAMERAS_DUPLICATED_NAMES, this);
        }

        // Store fog variables.
        StoreFogOriginals();

        // Check existance of two key animation curve
        if (matrix4x4LerpToOrthoCurve.keys.Length < 2)
        {
            // Default to-ortho curve: value 0 to 1 with slope 2 at the start and flat at the end,
            // so the projection changes fast early and settles near the orthographic end.
            matrix4x4LerpToOrthoCurve = new AnimationCurve();
            matrix4x4LerpToOrthoCurve.AddKey(new Keyframe(0f, 0f, 2f, 2f));
            matrix4x4LerpToOrthoCurve.AddKey(new Keyframe(1f, 1f, 0f, 0f));
        }
        if (matrix4x4LerpToPerspectiveCurve.keys.Length < 2)
        {
            // Default to-perspective curve: flat at the start and slope 2 at the end, the mirror
            // of the ortho curve.
            matrix4x4LerpToPerspectiveCurve = new AnimationCurve();
            matrix4x4LerpToPerspectiveCurve.AddKey(new Keyframe(0f, 0f, 0f, 0f));
            matrix4x4LerpToPerspectiveCurve.AddKey(new Keyframe(1f, 1f, 2f, 2f));
        }

        // Clear unused layers
        ClearUnusedLayers();   

        // Groups individual layers to working faders
        unrenderedLayers = GetUnrenderedLayers();
    }

    /// <summary>
    /// Runs after every Awake. It activates the starting camera, strips layer 3 from every camera,
    /// and recomputes unrenderedLayers, because the masks have just changed since Awake computed
    /// it.
    /// </summary>
    public virtual void Start()
    {
        int i;

        // The coroutine enables this camera and disables all others. Its disabling part can wait
        // one frame when anaglyph is active. An out-of-range cameraIndex throws here on the array
        // access.
        StartCoroutine(SetCameraEnabled(cameras[cameraIndex], true, true));

        // Repeated here in case cameraIndex was changed between Awake and Start, so the first
        // Update does not start a switch.
        lastCameraIndex = cameraIndex;

        // Disable UI rendering for all cameras
        for (i = 0; i < cameras.Length; i++)
        {
            // Clears bit 3. For example, a mask of all ones (-1) becomes -9. GetUnrenderedLayers
            // also never reports layer 3.
            cameras[i].GetComponent<Camera>().cullingMask = cameras[i].GetComponent<Camera>().cullingMask & ~(1 << 3);

            // First-person cameras that are not the active one have their character controller
            // turned off so they don't take movement while hidden.
            if ((cameras[i] != GetCurrentCamera()) && ((cameras[i] as kCameraFirstPerson) != null))
            {
                (cameras[i] as kCameraFirstPerson).SetCharacterControllerEnabled(false);
            }
        }

        // Groups individual layers to working faders
        unrenderedLayers = GetUnrenderedLayers();
    }
    
    /// <summary>
    /// Each frame it first serves a pending cameraIndex change, then advances transitions, then
    /// updates the change lock. The lock therefore sees transitions as they stand after this
    /// frame's step.
    /// </summary>
    public virtual void Update()
    {
        // A pending request is kept while a fade or flight is running. lastCameraIndex stays
        // different, so the switch is tried again every frame until both are idle.
        if (lastCameraIndex != cameraIndex)
        {
            if (!IsFading() && !IsFlying())
            {
                // An out-of-range index or a null slot is rejected, and cameraIndex is restored
                // below so the request is dropped and not retried.
                if (IsCameraValid(cameraIndex))
                {
                    // IsCameraValid has already limited the index to 0..Length-1, so this clamp
                    // leaves a valid index unchanged.
                    if (cameraIndex != 0)
                    {
                        cameraIndex = Mathf.Clamp(cameraIndex, 0, cameras.Length - 1);
                    }
                    Switch(cameraIndex);
                }
                else
                {
                    // Reverting keeps cameraIndex pointing at the camera actually in use.
                    cameraIndex = lastCameraIndex;
                }
            }
        }

        // Transitions advance even on frames that just queued a switch. That switch's OnStart
        // stage waits for the end of the frame anyway.
        UpdateTransitions();
        UpdateCameraChangeLockTimer();
    }

    // Public methods

    private void ClearUnusedLayers()
    {
        // Removes from every managed camera's culling mask each of the 32 layers that no Transform
        // in the scene is on, so those cameras never render layers that are empty at startup.
        int i;
        int j;

        // Array of all Transforms in the scene
        Transform[] allObjsTransform = FindObjectsOfType<Transform>();

        // Boolean array to keep trace which layer is used in scene
        bool[] layersUsedInScene = new bool[32];

        // Go through all transforms to get their layer.
        // Finds typeof UI as true also.
        foreach (Transform objTransform in allObjsTransform)
        {
            // Any active object, including those with no renderer, marks its layer as used. A
            // layer holding only a UI canvas is therefore kept.
            layersUsedInScene[objTransform.gameObject.layer] = true;
        }

        // Only cameras in the list are changed. Cameras outside it keep their masks.
        for (i = 0; i < cameras.Length; i++)
        {
            for (j = 0; j < 32; j++)
            {
                if (!layersUsedInScene[j])
                {
                    // Example: if only layers 0 and 5 hold objects, every other bit is cleared, so
                    // a mask of -1 becomes 33 (bits 0 and 5).
                    cameras[i].GetComponent<Camera>().cullingMask = cameras[i].GetComponent<Camera>().cullingMask & ~(1 << j);
                }
            }
        }
    }

    /// <summary>
    /// Refreshes both the portrait and the landscape view data of every managed camera for the
    /// current screen. The lock objects are looked up again on each call, so locks added since the
    /// last call are found.
    /// </summary>
    public virtual void KeepCameraViewSize()
    {
        int i;

        // FindObjectOfType returns one instance or null. If none exists, the per-camera overload
        // only applies the name check.
        cameraSettingsLock = FindObjectOfType(typeof(CameraSettingsLock)) as CameraSettingsLock;
        cameraViewSizeSettingsLock = FindObjectOfType(typeof(CameraViewSizeSettingsLock)) as CameraViewSizeSettingsLock;

        // Unity's object truth test makes this false both for null and for a destroyed lock
        // object.
        if (cameraViewSizeSettingsLock)
        {
            cameraViewSizeSettingsLock.UpdateViewSize();
        }

        // Cameras are handled one by one in list order. An earlier camera's orthographicSize
        // change does not affect a later one.
        for (i = 0; i < cameras.Length; i++)
        {
            KeepCameraViewSize(cameras[i]);
        }
    }

    /// <summary>
    /// Skips cameras named "Loader Camera" and cameras reported by the settings lock. Otherwise it
    /// stores fresh portrait and landscape structs on the camera and applies the one that matches
    /// the screen's current orientation.
    /// </summary>
    public virtual void KeepCameraViewSize(kCameraControl cameraControl)
    {
        bool isLocked = false;

        // Exact name check, case-sensitive. AttachCamerasAutomatically also leaves out a camera
        // with this name.
        if (cameraControl.name == "Loader Camera")
        {
            isLocked = true;
        }
        else if (cameraSettingsLock && cameraSettingsLock.IsLocked(cameraControl))
        {
            isLocked = true;
        }

        // A locked camera is left entirely untouched, including any view structs it already holds.
        if (!isLocked)
        {
            cameraControl.SetCameraViewPortrait(GetCameraViewStruct(cameraControl, CameraViewStructType.Portrait));
            cameraControl.SetCameraViewLandscape(GetCameraViewStruct(cameraControl, CameraViewStructType.Landscape));

            // A square screen counts as landscape because of the >=.
            if (Screen.width >= Screen.height)
            {
                cameraControl.ApplyCameraViewLandscape();
            }
            else
            {
                cameraControl.ApplyCameraViewPortrait();
            }
        }
    }

    /// <summary>
    /// Swaps x and y. The argument is a struct copy, so the caller's vector is only changed through
    /// the returned value.
    /// </summary>
    public virtual Vector2 FlipVector2(Vector2 vector2)
    {
        float tempFloat = vector2.x;
        vector2.x = vector2.y;
        vector2.y = tempFloat;

        return vector2;
    }

    /// <summary>
    /// Works out how far the camera must widen its view so that a fixed 980x610 production frame
    /// stays fully visible on the current screen, for the given orientation. The result's
    /// transform, field of view and zoom limits go into the returned struct. Orthographic cameras
    /// are changed directly: their orthographicSize is rescaled as a side effect.
    /// </summary>
    public virtual CameraViewStruct GetCameraViewStruct(kCameraControl cameraControl, CameraViewStructType type)
    {
        // Struct to return
        CameraViewStruct cvs = new CameraViewStruct();

        // Save attached camera and its type
        cvs.cameraControl = cameraControl;
        cvs.type = type;

        // Save position overrides
        cvs.cameraTransform = new TransformOriginalsStruct();
        // Starts from the camera's current transform, so a struct built while the camera is away
        // from its usual pose records that pose.
        cvs.cameraTransform.SetData(cameraControl.transform);

        // Screen size
        Vector2 screenSize = new Vector2((float)Screen.width, (float)Screen.height);

        // Production size
        Vector2 productionSize;

        // Invert if views mismatch
        switch (cvs.type)
        {
            case CameraViewStructType.Landscape:
                // Forces width > height for landscape. A portrait screen of 720x1280 is treated as
                // 1280x720, so both structs can be built from either orientation.
                if (!(screenSize.x > screenSize.y))
                {
                    screenSize = FlipVector2(screenSize);
                }

                // Landscape always uses the bare production frame, with no view-size factor.
                productionSize = new Vector2(980f, 610f);
                break;

            // Portrait forces height > width and widens the production frame by the camera's view
            // size, so a factor of 2 gives 1960x610.
            case CameraViewStructType.Portrait:
                productionSize = new Vector2(980f, 610f);
                if (!(screenSize.x < screenSize.y))
                {
                    screenSize = FlipVector2(screenSize);
                }

                productionSize.x = productionSize.x * cameraControl.GetViewSize();
                break;

            default:
                productionSize = new Vector2(980f, 610f);
                break;
        }

        // Adding 0.0f only forces float arithmetic. screenSize is already float.
        float aspectRatio = (screenSize.x + 0.0f) / screenSize.y;
        float fixAspectRatio = productionSize.x / productionSize.y;
        kCameraOrbit cameraOrbit = cameraControl.gameObject.GetComponent<kCameraOrbit>();
        kCameraFixed cameraFixed = cameraControl.gameObject.GetComponent<kCameraFixed>();

        // Calculate ratio change
        float aspectRatioScale = fixAspectRatio / aspectRatio;

        // Landscape view will not scale orthographicSize or distance between camera and target when aspect ratio scale lower than 1.
        if (cvs.type == CameraViewStructType.Landscape) aspectRatioScale = Mathf.Max(aspectRatioScale, 1f);
        // Worked landscape case: screen 1280x720 gives aspect 1.778 against the frame's 1.607, so
        // the scale is 0.904. It is raised to 1, which leaves landscape views untouched on wide
        // screens.
        cvs.aspectRatio = aspectRatio;
        cvs.fixAspectRatio = fixAspectRatio;
        cvs.aspectRatioScale = aspectRatioScale;
        // Default field of view is the camera's current one. Only the orbit and fixed branches
        // below replace it.
        cvs.fieldOfView = cameraControl.GetComponent<Camera>().fieldOfView;

        // Reset fov
        if (cameraOrbit != null)
        {
            cvs.zoomFieldOfViewMinimum = cameraOrbit.zoomFieldOfViewMinimum;
            cvs.zoomFieldOfViewMaximum = cameraOrbit.zoomFieldOfViewMaximum;
        }

        // The three branches are exclusive: orthographic cameras, perspective orbit cameras with a
        // target, and fixed cameras. Any other camera keeps its current field of view in the
        // struct.
        if (cameraControl.GetComponent<Camera>().orthographic)
        {
            // Scales from the permanent originals and not from the current size, so calling this
            // repeatedly does not compound. For example, an original size 5 with scale 2.857
            // becomes 14.29.
            cameraControl.GetComponent<Camera>().orthographicSize = cameraControl.GetPermanentOriginals().orthographicSize * aspectRatioScale;
        }
        else if (cameraOrbit && cameraOrbit.target)
        {
            // Perspective orbit cameras can widen either by moving back from the target or by
            // widening the field of view, depending on zoomMethod.
            float distance = Vector3.Distance(cameraOrbit.transform.position, cameraOrbit.target.position);
            float newDistance = aspectRatioScale * distance;
            bool retainZoomPositionMaximum = false;

            // Position zoom moves the stored camera position along the target-to-camera line to
            // the scaled distance, as long as that distance stays inside zoomPositionMaximum.
            if (cameraOrbit.zoomMethod == ZoomMethod.Position)
            {
                // Example: at distance 10 with scale 1.5, the new distance is 15. If
                // zoomPositionMaximum is 20, the camera is stored 15 units from the target.
                if (newDistance < cameraOrbit.zoomPositionMaximum)
                {
                    cvs.cameraTransform.position = cameraOrbit.target.position + (cameraOrbit.transform.position - cameraOrbit.target.position).normalized * newDistance;
                }
                else
                {
                    // Beyond the limit, the position is capped at zoomPositionMaximum and the
                    // missing width is made up by a wider field of view in the block below.
                    retainZoomPositionMaximum = true;

                    // Fix fov scale to keep view size not going over max distance
                    aspectRatioScale = (newDistance / distance) / (cameraOrbit.zoomPositionMaximum / distance);

                    // Set distance back to max to limit position and calculate fov fix
                    distance = newDistance;
                    // Example: distance 10 with scale 3 wants 30 but the maximum is 20, so the
                    // camera sits at 20. The scale becomes 30/20 = 1.5 and feeds the field-of-view
                    // step.
                    cvs.cameraTransform.position = cameraOrbit.target.position + (cameraOrbit.transform.position - cameraOrbit.target.position).normalized * cameraOrbit.zoomPositionMaximum;
                }
            }

            // Converts a scale into a field of view by scaling the view height at a fixed
            // distance. Distance cancels out, so the result is 2*atan(scale*tan(fov/2)).
            if (cameraOrbit.zoomMethod == ZoomMethod.FieldOfView || retainZoomPositionMaximum)
            {
                float viewHeight = 2f * Mathf.Tan(cameraOrbit.GetComponent<Camera>().fieldOfView * 0.5f * Mathf.PI / 180f) * distance;
                // Example: fov 60 with scale 2 gives tan 30 = 0.577, times 2 = 1.155, atan = 49.1,
                // so the new field of view is 98.2 degrees.
                float fovAtNewDistance = Mathf.Atan(aspectRatioScale * viewHeight / (2f * distance)) / (0.5f * Mathf.PI / 180f);

                // For field-of-view zoom, the zoom limits are widened to include the new value so
                // the camera's own zoom clamp does not undo it.
                if (cameraOrbit.zoomMethod == ZoomMethod.FieldOfView)
                {
                    cvs.fieldOfView = fovAtNewDistance;

                    if (cameraOrbit.zoomFieldOfViewMinimum > fovAtNewDistance)
                    {
                        cvs.zoomFieldOfViewMinimum = fovAtNewDistance;
                    }

                    if (cameraOrbit.zoomFieldOfViewMaximum < fovAtNewDistance)
                    {
                        cvs.zoomFieldOfViewMaximum = fovAtNewDistance;
                    }

                    // After the limits have been widened, this clamp returns fovAtNewDistance
                    // unchanged.
                    cvs.fieldOfView = Mathf.Clamp(fovAtNewDistance, cvs.zoomFieldOfViewMinimum, cvs.zoomFieldOfViewMaximum);
                }
                else
                {
                    // Position-zoom cameras capped at their maximum distance get the widened field
                    // of view without any limit adjustment.
                    cvs.fieldOfView = fovAtNewDistance;
                }
            }
        }
        else if (cameraFixed)
        {
            // Fixed cameras scale the permanent original field of view linearly, for example 40
            // with scale 1.5 gives 60. This differs from the tangent-based formula used for orbit
            // cameras.
            cvs.fieldOfView = cameraFixed.GetPermanentOriginals().fieldOfView * aspectRatioScale;
        }

        return cvs;
    }

    /// <summary>
    /// Replaces the camera list with every kCameraControl in the scene except the one named "Loader
    /// Camera", ordered by name. If the scene has none, the existing list is left as it is.
    /// </summary>
    public virtual void AttachCamerasAutomatically()
    {
        int i;

        // List of cameras to be checked
        kCameraControl[] cameras = new kCameraControl[0];

        // Find all cameras in the scene with default function
        cameras = FindObjectsOfType<kCameraControl>();

        // Attach to controller if any camera found
        if (cameras.Length > 0)
        {
            // Clear existing array
            this.cameras = new kCameraControl[0];

            // Sort cameras by name
            var namesToCheck = cameras as object[];
            // The as cast relies on array covariance and returns the same array object, so sorting
            // namesToCheck reorders the local cameras array that the loop below reads.
            kUtils.SelectionSort(namesToCheck, CompareCameraNames);

            // Attach cameras
            for (i = 0; i < cameras.Length; i++)
            {
                // Appending one element at a time with Concat/ToArray keeps the sorted order.
                if (cameras[i].name != "Loader Camera")
                {
                    // this.cameras is the field. The unqualified cameras in this method is the
                    // local array that shadows it.
                    this.cameras = this.cameras.Concat(new kCameraControl[] { cameras[i] }).ToArray();
                }
            }
        }
    }

    /// <summary>
    /// Returns the runtime type, so a subclass such as kCameraFirstPerson reports its own type and
    /// not kCameraControl.
    /// </summary>
    public virtual Type GetCameraClass(kCameraControl cameraControl)
    {
        return cameraControl.GetType();
    }

    /// <summary>
    /// Type.ToString gives the namespace-qualified type name.
    /// </summary>
    public virtual String GetCameraClassName(kCameraControl cameraControl)
    {
        return (GetCameraClass(cameraControl)).ToString();
    }

    /// <summary>
    /// True only for 0 &lt;= index &lt; cameras.Length. An empty list rejects every index.
    /// </summary>
    public virtual Boolean IsIndexValid(int index)
    {
        // Out of bounds
        if (cameras.Length == 0 || index < 0 || index >= cameras.Length)
        {
            return false;
        }
        // Inbounds
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Matches by reference, so a different camera with the same name is not considered attached.
    /// </summary>
    public virtual Boolean IsCameraAttached(kCameraControl cam)
    {
        Boolean retVal = false;

        // Iterate all cameras
        for (int i = 0; i < cameras.Length; i++)
        {
            // Check by object reference.
            if ((cam == cameras[i]))
            {
                retVal = true;
                break;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Also rejects slots that are null or hold a destroyed object, which Unity compares as equal
    /// to null.
    /// </summary>
    public virtual Boolean IsCameraValid(int index)
    {
        return IsIndexValid(index) && GetCamera(index) != null;
    }

    /// <summary>
    /// Returns null for an out-of-range index and never throws.
    /// </summary>
    public virtual kCameraControl GetCamera(int index)
    {
        kCameraControl returnValue = null;

        if (IsIndexValid(index))
        {
            returnValue = cameras[index];
        }

        return returnValue;
    }

    /// <summary>
    /// Resolves the name through GetCameraIndex, which trims it, then looks up by index. With
    /// duplicate names, the first match in list order wins.
    /// </summary>
    public virtual kCameraControl GetCamera(String name)
    {
        kCameraControl returnValue = null;
        int index = GetCameraIndex(name);

        if (index > -1)
        {
            returnValue = GetCamera(index);
        }

        return returnValue;
    }

    /// <summary>
    /// Null when cameraIndex is out of range, which every overload taking an implicit current
    /// camera checks before acting.
    /// </summary>
    public virtual kCameraControl GetCurrentCamera()
    {
        return GetCamera(cameraIndex);
    }

    /// <summary>
    /// Returns the first camera in list order whose controller is enabled and that is actually
    /// drawing. Without anaglyph, that means its Camera component is enabled. When
    /// k.anaglyph.activated is set, it means being the camera returned by GetReferenceCamera.
    /// Returns null if none qualifies.
    /// </summary>
    public virtual kCameraControl GetRenderingCamera()
    {
        int i;
        bool isRendering = false;

        for (i = 0; i < cameras.Length; i++)
        {
            // A controller that is enabled but has its Camera component turned off is skipped.
            // DoCameraChange leaves the source of a camera-view switch in exactly that state.
            if (cameras[i].enabled)
            {
                // Anaglyphed case
                if (k.anaglyph.activated)
                {
                    isRendering = (k.anaglyph.GetReferenceCamera() == cameras[i] ? true : false);
                }
                // Normal case
                else
                {
                    isRendering = (cameras[i].GetComponent<Camera>().enabled ? true : false);
                }

                if (isRendering)
                {
                    return cameras[i];
                }
            }
        }

        // CreateTransitionStruct falls back to GetCurrentCamera when this returns null.
        return null;
    }

    /// <summary>
    /// Returns the GameObject name at that index, or an empty string when the index is out of
    /// range.
    /// </summary>
    public virtual String GetCameraName(int index)
    {
        String retVal = "";

        for (int i = 0; i < cameras.Length; i++)
        {
            if (index == i)
            {
                retVal = cameras[i].gameObject.name;
                break;
            }
        }

        return retVal;
    }

    public virtual String GetCurrentCameraName()
    {
        return GetCameraName(cameraIndex);
    }

    /// <summary>
    /// Returns the first index whose trimmed name equals the trimmed argument, or -1. The
    /// comparison is case-sensitive, and a null name throws on Trim.
    /// </summary>
    public virtual int GetCameraIndex(String name)
    {
        int retVal = -1;

        for (int i = 0; i < cameras.Length; i++)
        {
            // Example: " Top View " finds a camera named "Top View", but "top view" does not.
            if ((name.Trim() == cameras[i].gameObject.name.Trim()))
            {
                retVal = i;
                break;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Returns the index of the camera by reference, or -1 if it is not in the list.
    /// </summary>
    public virtual int GetCameraIndex(kCameraControl cam)
    {
        int retVal = -1;

        for (int i = 0; i < cameras.Length; i++)
        {
            if ((cam == cameras[i]))
            {
                retVal = i;
                break;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Returns the stored index without checking it.
    /// </summary>
    public virtual int GetCurrentCameraIndex()
    {
        return cameraIndex;
    }

    /// <summary>
    /// Returns the manager's own default instance, not the struct of a running flight.
    /// </summary>
    public virtual FlyingStruct GetFlyingStruct()
    {
        return flyingStruct;
    }

    /// <summary>
    /// A transition counts as flying until either its flight or the whole transition is marked
    /// ended. Update uses this to hold back index-driven switches.
    /// </summary>
    public virtual Boolean IsFlying()
    {
        // Loop through all transitions
        for (int i = 0; i < transitions.Length; i++)
        {
            // Match transition in progress
            if (transitions[i].flying && !transitions[i].flyingEnded && !transitions[i].transitionEnded)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when at least one of the given layers is set in the mask. An empty layer array gives
    /// false.
    /// </summary>
    public virtual Boolean IsLayerOnLayerMask(int[] layers, int layerMaskInt)
    {
        LayerMask layerMask = (LayerMask)layerMaskInt;

        // Loop through all layers
        for (int i = 0; i < layers.Length; i++)
        {
            if (IsLayerOnLayerMask(layers[i], layerMask))
            {
                return true;
            }
        }

        return false;
    }

    public virtual Boolean IsLayerOnLayerMask(int layer, int layerMaskInt)
    {
        LayerMask layerMask = (LayerMask)layerMaskInt;
        return IsLayerOnLayerMask(layer, layerMask);
    }

    public virtual Boolean IsLayerOnLayerMask(int layer, LayerMask layerMask)
    {
        // A bit is set exactly when OR-ing it in leaves the value unchanged. Example: layer 3
        // against mask 8 gives 8|8 = 8, so true. Against mask 5, 5|8 = 13, so false.
        return (layerMask.value == (layerMask.value | (1 << layer)));
    }

    /// <summary>
    /// Returns the first record in array order that is still flying or still fading in, or null.
    /// AddToCameraLayerMask and the change lock both rely on it.
    /// </summary>
    public virtual TransitionStruct GetCurrentTransition()
    {
        int i;

        for (i = 0; i < transitions.Length; i++)
        {
            // Match transition in progress
            if ((transitions[i].flying && !transitions[i].flyingEnded && !transitions[i].transitionEnded)
            || (transitions[i].fading && !transitions[i].fadedIn && !transitions[i].transitionEnded))
            {
                return transitions[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the manager's default instance, not the struct of a running fade.
    /// </summary>
    public virtual FadingStruct GetFadingStruct()
    {
        return fadingStruct;
    }

    /// <summary>
    /// A fade counts until it has faded back in or its transition is ended. A fade that has only
    /// faded out is still in progress.
    /// </summary>
    public virtual Boolean IsFading()
    {
        // Loop through all transitions
        for (int i = 0; i < transitions.Length; i++)
        {
            // Match transition in progress
            if (transitions[i].fading && !transitions[i].fadedIn && !transitions[i].transitionEnded)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Appends the camera and returns its new index. An already attached camera gives -1 and the
    /// list is left unchanged.
    /// </summary>
    public virtual int AttachCamera(kCameraControl cam)
    {
        int retVal = -1;

        // Check if not already added
        if (!IsCameraAttached(cam))
        {
            // Append camera
            cameras = cameras.Concat(new kCameraControl[] { cam }).ToArray();

            // Remake return value
            retVal = cameras.Length - 1;
        }

        return retVal;
    }

    /// <summary>
    /// Rebuilds the list without the camera, keeping the order of the rest. cameraIndex and
    /// lastCameraIndex are not adjusted, so cameras after the removed one shift down by one
    /// position under the same index.
    /// </summary>
    public virtual void DetachCamera(kCameraControl cam)
    {
        // Temporary array
        kCameraControl[] temp = new kCameraControl[0];

        // Check if attached
        if (IsCameraAttached(cam))
        {
            // Iterate all current cameras
            for (int i = 0; i < cameras.Length; i++)
            {
                // Not the one to be detached
                if ((cam != cameras[i]))
                {
                    // Append to temporary array
                    temp = temp.Concat(new kCameraControl[] { cameras[i] }).ToArray();
                }
            }

            // Destroy arrays
            cameras = new kCameraControl[0];

            // Assign back the temporary array
            cameras = temp;
        }
    }

    // Fade to camera with texture
    public virtual FadingStruct CreateFadingStruct(kCameraControl fromCamera, kCameraControl toCamera, FadingMethod method, float speed, Texture2D texture)
    {
        // Every fade starts with alpha 0, which is the starting point for the fader set up in
        // CreateTransitionStruct.
        float alpha = 0f; //camera fading color value
        Color color = fromCamera.fadingColor;

        // Reset camera if reseting originals and staying
        if (fromCamera.resetOnChange == false && fromCamera.IsFlying() == false && fromCamera != toCamera)
        {
            // A camera that keeps its pose across changes has its current pose saved as its
            // originals before being reset, so returning to it later restores where the user left
            // it. Not done when it is mid-flight or fading to itself.
            fromCamera.UpdateCameraOriginals();

            if (fromCamera.target)
            {
                fromCamera.UpdateTargetOriginals();
            }

            // ResetCamera runs after the originals were updated, so the reset restores the pose
            // just saved.
            fromCamera.ResetCamera();
        }

        // Create fading structure
        FadingStruct fadingStruct = new FadingStruct();
        fadingStruct.fromCamera = fromCamera;
        fadingStruct.toCamera = toCamera;
        // Indices are -1 for cameras that are not in the list, such as a camera passed only for a
        // layer-mask fade.
        fadingStruct.fromCameraIndex = GetCameraIndex(fromCamera);
        fadingStruct.toCameraIndex = GetCameraIndex(toCamera);
        fadingStruct.color = color;
        fadingStruct.alpha = alpha;
        fadingStruct.method = method;
        fadingStruct.speed = speed;
        fadingStruct.texture = texture;

        return fadingStruct;
    }

    //----------------------------------------------------------------------
    // Switch functions
    public virtual void Switch(int index, FadingMethod method, float speed, Texture2D texture)
    {
        // Full Switch overload. It checks the index, uses lastCameraIndex as the source because
        // Update calls it after cameraIndex has already been overwritten by the request, and
        // creates a Switch transition. The texture argument is accepted but not passed on to the
        // transition.
        if (IsCameraValid(index))
        {
            // Using lastCameraIndex and not cameraIndex ensures the fade starts from the camera
            // actually shown.
            int fromCameraIndex = lastCameraIndex;
            int toCameraIndex = index;
            kCameraControl fromCamera = GetCamera(fromCameraIndex);
            kCameraControl toCamera = GetCamera(toCameraIndex);

            if (fromCamera && toCamera)
            {
                // Switching to the camera already in use still creates a transition.
                // CreateTransitionStruct and DoCameraChange handle the from == to case separately.
                CreateTransitionStruct(fromCamera, toCamera, TransitionType.Switch, method, speed);
            }
        }
    }

    /// <summary>
    /// Name-based form. An unknown name does nothing.
    /// </summary>
    public virtual void Switch(String cameraName, FadingMethod method, float speed, Texture2D texture)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Switch(index, method, speed, texture);
        }
    }

    /// <summary>
    /// Takes the fading texture from the current camera. If cameraIndex is invalid, the call does
    /// nothing.
    /// </summary>
    public virtual void Switch(int index, FadingMethod method, float speed)
    {
        // Defaults always come from the camera at cameraIndex. That matters when Update calls
        // Switch(int) after cameraIndex was changed externally, because the defaults then come
        // from the target camera.
        kCameraControl currentCamera = GetCamera(cameraIndex);

        if (currentCamera)
        {
            Switch(index, method, speed, currentCamera.fadingTexture);
        }
    }

    /// <summary>
    /// Name-based form; resolved through GetCameraIndex.
    /// </summary>
    public virtual void Switch(String cameraName, FadingMethod method, float speed)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Switch(index, method, speed);
        }
    }

    /// <summary>
    /// Fills in the current camera's fading speed and keeps the given texture and method.
    /// </summary>
    public virtual void Switch(int index, FadingMethod method, Texture2D texture)
    {
        kCameraControl currentCamera = GetCamera(cameraIndex);

        if (currentCamera)
        {
            Switch(index, method, currentCamera.fadingSpeed, texture);
        }
    }

    /// <summary>
    /// Name-based form; resolved through GetCameraIndex.
    /// </summary>
    public virtual void Switch(String cameraName, FadingMethod method, Texture2D texture)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Switch(index, method, texture);
        }
    }

    /// <summary>
    /// Fills in the current camera's fading speed, then continues through the texture-defaulting
    /// overload.
    /// </summary>
    public virtual void Switch(int index, FadingMethod method)
    {
        kCameraControl currentCamera = GetCamera(cameraIndex);

        if (currentCamera)
        {
            Switch(index, method, currentCamera.fadingSpeed);
        }
    }

    /// <summary>
    /// Name-based form; resolved through GetCameraIndex.
    /// </summary>
    public virtual void Switch(String cameraName, FadingMethod method)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Switch(index, method);
        }
    }

    /// <summary>
    /// Shortest form. Method, speed and texture all come from the camera at cameraIndex, in a chain
    /// of overloads ending in the full Switch.
    /// </summary>
    public virtual void Switch(int index)
    {
        kCameraControl currentCamera = GetCamera(cameraIndex);

        if (currentCamera)
        {
            // Example chain: Switch(2) becomes Switch(2, method), then Switch(2, method, speed),
            // then Switch(2, method, speed, texture), then CreateTransitionStruct.
            Switch(index, currentCamera.fadingMethod);
        }
    }

    /// <summary>
    /// Name-based form. An unknown name does nothing.
    /// </summary>
    public virtual void Switch(String cameraName)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Switch(index);
        }
    }

    //----------------------------------------------------------------------
    // Match functions

    public virtual void Match(int index, float speed, FlyingInterpolation interpolation, FlyingMethod method, Boolean reversed)
    {
        // Full Match overload. Unlike Switch, it takes the source from cameraIndex. A SwitchOnly
        // flag on either camera downgrades the request to a plain Switch, and a source with
        // customChange hands the change to the events service.
        if (IsCameraValid(index))
        {
            // Match is expected to be called directly, not by Update, so cameraIndex is the camera
            // being shown.
            int fromCameraIndex = cameraIndex;
            int toCameraIndex = index;
            kCameraControl fromCamera = GetCamera(fromCameraIndex);
            kCameraControl toCamera = GetCamera(toCameraIndex);

            if (fromCamera && toCamera)
            {
                // SwitchOnly on either side always wins over customChange.
                if (fromCamera.HasFlag(CameraFlag.SwitchOnly) || toCamera.HasFlag(CameraFlag.SwitchOnly))
                {
                    Switch(index);
                }
                else if (fromCamera.customChange)
                {
                    // With customChange, no transition is created here at all. The events service
                    // is solely responsible for the change.
                    kService.events.DoSpecialCameraMatch(fromCamera, toCamera);
                }
                else
                {
                    // Creates a Match transition, which goes through AddTransition and may be
                    // merged into a running flight to the same camera.
                    CreateTransitionStruct(fromCamera, toCamera, TransitionType.Match, speed, interpolation, method, reversed);
                }
            }
        }
    }

    /// <summary>
    /// Name-based form. An unknown name does nothing.
    /// </summary>
    public virtual void Match(String cameraName, float speed, FlyingInterpolation interpolation, FlyingMethod method, Boolean reversed)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Match(index, speed, interpolation, method, reversed);
        }
    }

    /// <summary>
    /// Reversal defaults to the current camera's flyingReversed setting.
    /// </summary>
    public virtual void Match(int index, float speed, FlyingInterpolation interpolation, FlyingMethod method)
    {
        kCameraControl fromCamera = GetCamera(cameraIndex);

        if (fromCamera)
        {
            // If cameraIndex is invalid, none of the defaulting overloads does anything.
            Match(index, speed, interpolation, method, fromCamera.flyingReversed);
        }
    }

    /// <summary>
    /// Name-based form; resolved through GetCameraIndex.
    /// </summary>
    public virtual void Match(String cameraName, float speed, FlyingInterpolation interpolation, FlyingMethod method)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Match(index, speed, interpolation, method);
        }
    }

    /// <summary>
    /// Method defaults to the current camera's flyingMethod.
    /// </summary>
    public virtual void Match(int index, float speed, FlyingInterpolation interpolation, Boolean reversed)
    {
        kCameraControl fromCamera = GetCamera(cameraIndex);

        if (fromCamera)
        {
            Match(index, speed, interpolation, fromCamera.flyingMethod, reversed);
        }
    }

    /// <summary>
    /// Name-based form; resolved through GetCameraIndex.
    /// </summary>
    public virtual void Match(String cameraName, float speed, FlyingInterpolation interpolation, Boolean reversed)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Match(index, speed, interpolation, reversed);
        }
    }

    /// <summary>
    /// Speed defaults to the current camera's flyingSpeed.
    /// </summary>
    public virtual void Match(int index, FlyingInterpolation interpolation, FlyingMethod method, Boolean reversed)
    {
        kCameraControl fromCamera = GetCamera(cameraIndex);

        if (fromCamera)
        {
            Match(index, fromCamera.flyingSpeed, interpolation, method, reversed);
        }
    }

    /// <summary>
    /// Name-based form; resolved through GetCameraIndex.
    /// </summary>
    public virtual void Match(String cameraName, FlyingInterpolation interpolation, FlyingMethod method, Boolean reversed)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Match(index, interpolation, method, reversed);
        }
    }

    /// <summary>
    /// Method and reversal come from the current camera.
    /// </summary>
    public virtual void Match(int index, float speed, FlyingInterpolation interpolation)
    {
        kCameraControl fromCamera = GetCamera(cameraIndex);

        if (fromCamera)
        {
            Match(index, speed, interpolation, fromCamera.flyingMethod, fromCamera.flyingReversed);
        }
    }

    /// <summary>
    /// Name-based form; resolved through GetCameraIndex.
    /// </summary>
    public virtual void Match(String cameraName, float speed, FlyingInterpolation interpolation)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Match(index, speed, interpolation);
        }
    }

    /// <summary>
    /// Interpolation and reversal come from the current camera.
    /// </summary>
    public virtual void Match(int index, float speed, FlyingMethod method)
    {
        kCameraControl fromCamera = GetCamera(cameraIndex);

        if (fromCamera)
        {
            Match(index, speed, fromCamera.flyingInterpolation, method, fromCamera.flyingReversed);
        }
    }

    /// <summary>
    /// Name-based form; resolved through GetCameraIndex.
    /// </summary>
    public virtual void Match(String cameraName, float speed, FlyingMethod method)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Match(index, speed, method);
        }
    }

    /// <summary>
    /// Interpolation and method come from the current camera.
    /// </summary>
    public virtual void Match(int index, float speed, Boolean reversed)
    {
        kCameraControl fromCamera = GetCamera(cameraIndex);

        if (fromCamera)
        {
            Match(index, speed, fromCamera.flyingInterpolation, fromCamera.flyingMethod, reversed);
        }
    }

    /// <summary>
    /// Name-based form; resolved through GetCameraIndex.
    /// </summary>
    public virtual void Match(String cameraName, float speed, Boolean reversed)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Match(index, speed, reversed);
        }
    }

    /// <summary>
    /// Speed and reversal come from the current camera.
    /// </summary>
    public virtual void Match(int index, FlyingInterpolation interpolation, FlyingMethod method)
    {
        kCameraControl fromCamera;

        // Handle cameras
        fromCamera = GetCamera(cameraIndex);

        if (fromCamera)
        {
            Match(index, fromCamera.flyingSpeed, interpolation, method, fromCamera.flyingReversed);
        }
    }

    /// <summary>
    /// Name-based form; resolved through GetCameraIndex.
    /// </summary>
    public virtual void Match(String cameraName, FlyingInterpolation interpolation, FlyingMethod method)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Match(index, interpolation, method);
        }
    }

    /// <summary>
    /// Speed and method come from the current camera.
    /// </summary>
    public virtual void Match(int index, FlyingInterpolation interpolation, Boolean reversed)
    {
        kCameraControl fromCamera;

        // Handle cameras
        fromCamera = GetCamera(cameraIndex);

        if (fromCamera)
        {
            Match(index, fromCamera.flyingSpeed, interpolation, fromCamera.flyingMethod, reversed);
        }
    }

    /// <summary>
    /// Name-based form; resolved through GetCameraIndex.
    /// </summary>
    public virtual void Match(String cameraName, FlyingInterpolation interpolation, Boolean reversed)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Match(index, interpolation, reversed);
        }
    }

    /// <summary>
    /// Speed and interpolation come from the current camera.
    /// </summary>
    public virtual void Match(int index, FlyingMethod method, Boolean reversed)
    {
        kCameraControl fromCamera;

        // Handle cameras
        fromCamera = GetCamera(cameraIndex);

        if (fromCamera)
        {
            Match(index, fromCamera.flyingSpeed, fromCamera.flyingInterpolation, method, reversed);
        }
    }

    /// <summary>
    /// Name-based form; resolved through GetCameraIndex.
    /// </summary>
    public virtual void Match(String cameraName, FlyingMethod method, Boolean reversed)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Match(index, method, reversed);
        }
    }

    /// <summary>
    /// Everything except speed comes from the current camera.
    /// </summary>
    public virtual void Match(int index, float speed)
    {
        kCameraControl fromCamera;

        // Handle cameras
        fromCamera = GetCamera(cameraIndex);

        if (fromCamera)
        {
            Match(index, speed, fromCamera.flyingInterpolation, fromCamera.flyingMethod, fromCamera.flyingReversed);
        }
    }

    /// <summary>
    /// Name-based form; resolved through GetCameraIndex.
    /// </summary>
    public virtual void Match(String cameraName, float speed)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Match(index, speed);
        }
    }

    /// <summary>
    /// Everything except interpolation comes from the current camera.
    /// </summary>
    public virtual void Match(int index, FlyingInterpolation interpolation)
    {
        kCameraControl fromCamera;

        // Handle cameras
        fromCamera = GetCamera(cameraIndex);

        if (fromCamera)
        {
            Match(index, fromCamera.flyingSpeed, interpolation, fromCamera.flyingMethod, fromCamera.flyingReversed);
        }
    }

    /// <summary>
    /// Name-based form; resolved through GetCameraIndex.
    /// </summary>
    public virtual void Match(String cameraName, FlyingInterpolation interpolation)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Match(index, interpolation);
        }
    }

    /// <summary>
    /// Everything except method comes from the current camera.
    /// </summary>
    public virtual void Match(int index, FlyingMethod method)
    {
        kCameraControl fromCamera;

        // Handle cameras
        fromCamera = GetCamera(cameraIndex);

        if (fromCamera)
        {
            Match(index, fromCamera.flyingSpeed, fromCamera.flyingInterpolation, method, fromCamera.flyingReversed);
        }
    }

    /// <summary>
    /// Name-based form; resolved through GetCameraIndex.
    /// </summary>
    public virtual void Match(String cameraName, FlyingMethod method)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Match(index, method);
        }
    }

    /// <summary>
    /// Everything except reversal comes from the current camera.
    /// </summary>
    public virtual void Match(int index, Boolean reversed)
    {
        kCameraControl fromCamera;

        // Handle cameras
        fromCamera = GetCamera(cameraIndex);

        if (fromCamera)
        {
            Match(index, fromCamera.flyingSpeed, fromCamera.flyingInterpolation, fromCamera.flyingMethod, reversed);
        }
    }

    /// <summary>
    /// Name-based form; resolved through GetCameraIndex.
    /// </summary>
    public virtual void Match(String cameraName, Boolean reversed)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Match(index, reversed);
        }
    }

    /// <summary>
    /// Shortest form. All flight settings come from the camera being left, never from the
    /// destination.
    /// </summary>
    public virtual void Match(int index)
    {
        kCameraControl fromCamera;

        // Handle cameras
        fromCamera = GetCamera(cameraIndex);

        if (fromCamera)
        {
            // Defaults are read from the source camera, so the same destination can be reached at
            // different speeds depending on where the flight starts.
            Match(index, fromCamera.flyingSpeed, fromCamera.flyingInterpolation, fromCamera.flyingMethod, fromCamera.flyingReversed);
        }
    }

    public virtual void Match(String cameraName)
    {
        int index = GetCameraIndex(cameraName);

        if (index > -1)
        {
            Match(index);
        }
    }

    /// <summary>
    /// Takes a new snapshot of the scene RenderSettings fog. Call it after changing scene fog at
    /// runtime, otherwise cameras without their own fog settings return to the old values.
    /// </summary>
    public virtual void UpdateFogOriginals()
    {
        StoreFogOriginals();
    }

    /// <summary>
    /// Captures everything a flight blends between. The "from" side is read from the source
    /// camera's live state. The "to" side is mostly read from the destination's stored originals,
    /// so the flight ends on its resting pose. The camera that will actually move is marked as
    /// flying.
    /// </summary>
    public virtual FlyingStruct CreateFlyingStruct(kCameraControl fromCamera, kCameraControl toCamera, float speed, FlyingInterpolation interpolation, FlyingMethod method, Boolean reversed)
    {
        FlyingStruct flyingStruct = new FlyingStruct();

        // Handle cameras
        flyingStruct.fromCamera = fromCamera;
        flyingStruct.toCamera = toCamera;
        // Reversal is ignored when both ends are the same camera.
        flyingStruct.reversed = (reversed && !flyingStruct.AreCamerasIdentical()) ? true : false;
        // A reversed flight moves the destination camera from the source pose toward its own
        // originals. Otherwise the source camera itself is moved.
        flyingStruct.interpolatedCamera = (reversed) ? toCamera : fromCamera;
        // Indices are -1 for cameras outside the list.
        flyingStruct.fromCameraIndex = GetCameraIndex(fromCamera);
        flyingStruct.toCameraIndex = GetCameraIndex(toCamera);

        // Reset camera if reseting originals and staying
        if (flyingStruct.fromCamera.resetOnChange == false && flyingStruct.fromCamera.IsFlying() == false && !flyingStruct.AreCamerasIdentical())
        {
            // Same pose-preserving step as in CreateFadingStruct, so a camera that keeps its pose
            // is saved and reset before the flight reads its live values below.
            flyingStruct.fromCamera.UpdateCameraOriginals();

            if (flyingStruct.fromCamera.target)
            {
                flyingStruct.fromCamera.UpdateTargetOriginals();
            }

            flyingStruct.fromCamera.ResetCamera();
        }

        // These flags are read here but used again in InterpolateCamera, which checks them each
        // frame.
        bool fromCameraContinuousUpdate = fromCamera.HasFlag(CameraFlag.ContinuousUpdate);
        bool toCameraContinuousUpdate = toCamera.HasFlag(CameraFlag.ContinuousUpdate);

        // LookAtTarget needs both targets. Without them, the rotation falls back to blending the
        // two orientations directly.
        if (!flyingStruct.fromCamera.target || !flyingStruct.toCamera.target)
        {
            method = FlyingMethod.Simple;
        }

        // Calculate position and rotation variables
        flyingStruct.fromCameraPosition = flyingStruct.fromCamera.transform.position;
        // The destination's position and rotation come from its stored originals, not from where
        // it currently is, because a reversed flight moves that very camera.
        flyingStruct.toCameraPosition = flyingStruct.toCamera.GetOriginalPosition();
        flyingStruct.fromCameraRotation = flyingStruct.fromCamera.transform.rotation;
        flyingStruct.toCameraRotation = flyingStruct.toCamera.GetOriginalRotation();

        if (flyingStruct.fromCamera.target && flyingStruct.toCamera.target)
        {
            // Without targets on both cameras, the target positions stay at their default and are
            // only used by the view-height lines below. GetFieldOfView then ignores those heights.
            flyingStruct.fromTargetPosition = flyingStruct.fromCamera.target.transform.position;
            flyingStruct.toTargetPosition = flyingStruct.toCamera.GetOriginalTargetPosition();
        }

        // Calculate some view related variables
        flyingStruct.fromFieldOfView = fromCamera.GetFieldOfView();
        flyingStruct.toFieldOfView =  toCamera.GetOriginalFieldOfView();
        flyingStruct.fromOrthoSize =  fromCamera.GetOrthographicSize();
        flyingStruct.toOrthoSize = toCamera.GetOriginalOrthographicSize();

        // Stereoscopic things before we can override 3D settings for fog union set
        flyingStruct.fromShadowDistance =  fromCamera.shadowDistance;
        // Shadow distance, eye distance and focal distance are blended too, so stereo and shadow
        // settings don't jump at the end.
        flyingStruct.toShadowDistance = toCamera.GetOriginals().shadowDistance;
        flyingStruct.fromEyeDistance =  fromCamera.anaglyphSettings.eyeDistance;
        flyingStruct.toEyeDistance = toCamera.GetOriginals().eyeDistance;
        flyingStruct.fromFocalPointDistance =  fromCamera.anaglyphSettings.focalPointDistance;
        flyingStruct.toFocalPointDistance = toCamera.GetOriginals().focalPointDistance;

        // Fog and clipping planes
        flyingStruct.fromNearClipPlane =  fromCamera.GetComponent<Camera>().nearClipPlane;
        flyingStruct.toNearClipPlane = toCamera.GetOriginals().nearClipPlane;
        flyingStruct.fromFarClipPlane =  fromCamera.GetComponent<Camera>().farClipPlane;
        flyingStruct.toFarClipPlane = toCamera.GetOriginals().farClipPlane;

        // A camera that does not override fog uses the scene fog saved by StoreFogOriginals.
        // InterpolateFog then blends toward or away from it.
        if (fromCamera.fogSettings.overrideRenderSettings)
        {
            flyingStruct.fromFog =  fromCamera.fogSettings.fog;
            flyingStruct.fromFogColor =  fromCamera.fogSettings.fogColor;
            flyingStruct.fromFogDensity =  fromCamera.fogSettings.fogDensity;
            flyingStruct.fromLinearFogStart =  fromCamera.fogSettings.linearFogStart;
            flyingStruct.fromLinearFogEnd =  fromCamera.fogSettings.linearFogEnd;
        }
        else
        {
            flyingStruct.fromFog =  fogOriginals.fog;
            flyingStruct.fromFogColor =  fogOriginals.fogColor;
            flyingStruct.fromFogDensity =  fogOriginals.fogDensity;
            flyingStruct.fromLinearFogStart =  fogOriginals.linearFogStart;
            flyingStruct.fromLinearFogEnd =  fogOriginals.linearFogEnd;
        }

        // The destination's fog comes from its stored originals, so a fog value it has while
        // mid-flight does not leak into the target values.
        if (toCamera.GetOriginals().fogSettings.overrideRenderSettings)
        {
            flyingStruct.toFog = toCamera.GetOriginals().fogSettings.fog;
            flyingStruct.toFogColor = toCamera.GetOriginals().fogSettings.fogColor;
            flyingStruct.toFogDensity = toCamera.GetOriginals().fogSettings.fogDensity;
            flyingStruct.toLinearFogStart = toCamera.GetOriginals().fogSettings.linearFogStart;
            flyingStruct.toLinearFogEnd = toCamera.GetOriginals().fogSettings.linearFogEnd;
        }
        else
        {
            flyingStruct.toFog = fogOriginals.fog;
            flyingStruct.toFogColor = fogOriginals.fogColor;
            flyingStruct.toFogDensity = fogOriginals.fogDensity;
            flyingStruct.toLinearFogStart = fogOriginals.linearFogStart;
            flyingStruct.toLinearFogEnd = fogOriginals.linearFogEnd;
        }

        // Required for some method
        flyingStruct.fromDirectionUp = fromCamera.transform.up;
        // The up vector is taken from the originals' rotation. LookAtTarget and path targeting
        // blend between the two up vectors to avoid flipping.
        flyingStruct.toDirectionUp = toCamera.GetOriginals().cameraTransform.rotation * Vector3.up;

        // Others
        flyingStruct.fromProjectionMatrix = fromCamera.GetComponent<Camera>().projectionMatrix;
        // Both matrices are kept so InterpolateCamera can blend between them when only one camera
        // is orthographic.
        flyingStruct.toProjectionMatrix = toCamera.GetOriginals().projectionMatrix;

        // Seeds the angle offsets. InterpolateCamera replaces them with the cameras' live offsets
        // every frame.
        flyingStruct.SetFromCameraAngleOffsetDesiredEuler(fromCamera.GetCameraAngleOffsetDesiredEuler());
        flyingStruct.SetToCameraAngleOffsetDesiredEuler(toCamera.GetCameraAngleOffsetDesiredEuler());

        // User values
        flyingStruct.speed = speed;
        flyingStruct.interpolation = interpolation;
        flyingStruct.method = method;

        // Toggle flying state
        flyingStruct.interpolatedCamera.SetFlying(true);

        // View height is the frustum height at the target's distance. Example: fov 60 at distance
        // 10 gives 11.55. GetFieldOfView blends these heights in place of raw angles.
        flyingStruct.fromViewHeight = GetViewHeight(flyingStruct.fromFieldOfView, Vector3.Distance(flyingStruct.fromCameraPosition, flyingStruct.fromTargetPosition));
        flyingStruct.toViewHeight = GetViewHeight(flyingStruct.toFieldOfView, Vector3.Distance(flyingStruct.toCameraPosition, flyingStruct.toTargetPosition));

        return flyingStruct;
    }

    /// <summary>
    /// Same-path form: the segment weights come from the path's own lengths.
    /// </summary>
    public virtual Vector3 GetPathPoistion(Vector3[] pathPoints, float smoothTime)
    {
        return GetPathPoistion(pathPoints, pathPoints, smoothTime);
    }

    /// <summary>
    /// Returns the point on a polyline at normalized progress smoothTime, but weights segments so
    /// that more time is spent near tighter bends. Segment lengths come from pathPointsReference,
    /// so a target path can move in step with the camera path it accompanies. It needs at least two
    /// points, and either array being empty returns the origin.
    /// </summary>
    public virtual Vector3 GetPathPoistion(Vector3[] pathPoints, Vector3[] pathPointsReference, float smoothTime)
    {
        // Iterators, Vector3
        int i;
        int j;

        // Interpolation
        int targetPathPointIndex = 0;
        // When no segment contains the requested distance, for example at progress 0, index 0 with
        // progress 0 remains and the first point is returned.
        float targetPathPointLerpProgress = 0;

        // For calculation
        float angleBetweenRoutes;
        float lookUpRatio;
        float pathFactor = 0f;
        float pathPointDistanceFactor;
        // Bend detection looks up to three points on either side of the current segment.
        int lookUpRange = 3;

        // Both arrays are indexed with the same i below, so the reference array must have at least
        // as many points as the path.
        if (pathPoints.Length > 0 && pathPointsReference.Length > 0)
        {
            float referencePathLength = 0f;
            float referencePathPointDistance = 1f;
            // One weight per segment, in segment order, built by appending. The second loop reads
            // it with the same indices.
            float[] pathPointFactors = new float[0];

            // Get route length
            for (i = 0; i < pathPoints.Length - 1; i++)
            {
                // Fixing last point spike
                referencePathPointDistance = 1.0f;

                // Detect when changing angle going through point in range
                if (i > 0)
                {
                    // Window of interior points around segment i, clamped to 1..Length-1, so j-1
                    // and j+1 below stay in range.
                    int lookUpRangeStart = i - lookUpRange;
                    int lookUpRangeEnd = i + lookUpRange;

                    // Example with 6 points and i = 1: start clamps from -2 to 1 and end is 4, so
                    // points 1, 2 and 3 are examined.
                    lookUpRangeStart = Mathf.Clamp(lookUpRangeStart, 1, pathPoints.Length - 1);
                    lookUpRangeEnd = Mathf.Clamp(lookUpRangeEnd, 1, pathPoints.Length - 1);

                    pathFactor = 0f;

                    // pathFactor becomes the largest factor of any bend in the window, so one bend
                    // stretches several neighbouring segments.
                    for (j = lookUpRangeStart; j < lookUpRangeEnd; j++) 
                    {
                        // Angle at point j between the directions back and forward. A straight run
                        // gives 180 and a hairpin gives near 0.
                        angleBetweenRoutes = Vector3.Angle(pathPoints[j - 1] - pathPoints[j], pathPoints[j + 1] - pathPoints[j]);
                        float arcMax = 90f;
                        float factorMax = 10f;

                        if (angleBetweenRoutes > arcMax)
                        {
                            // Only angles over 90 contribute. The ratio maps 90..180 onto 0..1.
                            // Example: 135 gives 0.5.
                            lookUpRatio = Mathf.Clamp(Mathf.Abs(angleBetweenRoutes - arcMax), 0f, arcMax) / arcMax;
                            // Lerp from 10 down to 1: 135 degrees gives 5.5, a straight 180 gives
                            // 1, and just over 90 gives almost 10.
                            referencePathPointDistance = Mathf.Lerp(factorMax, 1f, lookUpRatio);

                            // Keeps the maximum. An angle of 90 or less leaves pathFactor where it
                            // was.
                            if (referencePathPointDistance > pathFactor)
                            {
                                pathFactor = referencePathPointDistance;
                            }
                        }
                    }
                }
                // Segment weight is the reference segment's length times the bend factor, so the
                // same length near a bend of 100 degrees counts about nine times more than on a
                // straight.
                pathPointDistanceFactor = Vector3.Distance(pathPointsReference[i], pathPointsReference[i + 1]) * pathFactor;
                pathPointFactors = pathPointFactors.Concat(new float[] { pathPointDistanceFactor }).ToArray();
                referencePathLength = referencePathLength + pathPointDistanceFactor;
            }

            // Go by length percentage
            if (pathPoints.Length > 0)
            {
                // The two values bound the cumulative weight range of the current segment: the
                // lower value before segment i, the upper value after it.
                float pathTempSmoothTime1 = 0f;
                float pathTempSmoothTime2 = 0f;

                for (i = 0; i < pathPoints.Length - 1; i++)
                {
                    pathTempSmoothTime2 = pathTempSmoothTime2 + pathPointFactors[i];

                    // Converts progress into a distance along the weighted path.
                    float a = smoothTime * referencePathLength;

                    // The range is open at the bottom and closed at the top, so an exact boundary
                    // belongs to the earlier segment.
                    if (a > pathTempSmoothTime1 && a <= pathTempSmoothTime2)
                    {
                        // Example: weights 2, 4, 4 (total 10) and progress 0.35 give a = 3.5,
                        // which falls in segment 1's range (2, 6]. The fraction is (3.5 - 2) / 4 =
                        // 0.375.
                        targetPathPointLerpProgress = (a - pathTempSmoothTime1) / pathPointFactors[i];
                        targetPathPointIndex = i;
                        break;
                    }

                    pathTempSmoothTime1 = pathTempSmoothTime2;
                }

                // Straight-line interpolation inside the chosen segment.
                Vector3 v1 = pathPoints[targetPathPointIndex];
                Vector3 v2 = pathPoints[targetPathPointIndex + 1];

                return Vector3.Lerp(v1, v2, targetPathPointLerpProgress);
            }
        }

        // Reached only when either array is empty.
        return Vector3.zero;
    }

    /// <summary>
    /// Convenience form that also blends fog.
    /// </summary>
    public virtual void InterpolateCamera(FlyingStruct flyingStruct, TransitionStruct transition)
    {
        InterpolateCamera(flyingStruct, transition, true);
    }

    /// <summary>
    /// Sets the moving camera to where it should be at the transition's eased progress: position,
    /// rotation, field of view, orthographic size, shadow and stereo distances, clip planes, fog,
    /// projection and angle offset. Anaglyph eye cameras are kept in step. UpdateTransitions calls
    /// it once per frame per flight.
    /// </summary>
    public virtual void InterpolateCamera(FlyingStruct flyingStruct, TransitionStruct transition, Boolean interpolateFog)
    {
        Vector3 finalPosition = new Vector3();
        Quaternion finalRotation = new Quaternion();

        // Raw linear progress, advanced in UpdateTransitions. It may slightly exceed 1 on the
        // final frame.
        float targetTransitionProgress = transition.smoothTime;
        float smoothTime = GetSmoothTime(targetTransitionProgress, transition.smoothCurve);
        
        // Get last look data
        if (flyingStruct.toCamera.HasFlag(CameraFlag.ContinuousUpdate) || flyingStruct.toCamera.HasFlag(CameraFlag.Animated))
        {
            // Destinations that keep moving (continuous-update or animated) are re-read every
            // frame, so the flight lands on the destination's current pose and not the pose it had
            // at the start.
            flyingStruct.toCameraPosition = flyingStruct.toCamera.GetUpdatedOriginalPosition();
            flyingStruct.toCameraRotation = flyingStruct.toCamera.GetUpdatedOriginalRotation();

            if (flyingStruct.toCamera.target != null)
            {
                // In VR, the target end is the destination's stored original target position and
                // not the live target transform.
                if (kGlobals.vr == true)
                {
                    flyingStruct.toTargetPosition = flyingStruct.toCamera.GetOriginalTargetPosition();
                }
                else
                {
                    flyingStruct.toTargetPosition = flyingStruct.toCamera.target.position;
                }
            }
        }

        Vector3 tempVector;
        Vector3 directionUp;

        // Calculate vectors
        if (flyingStruct.pathPoints.Length > 0)
        {
            // A set path overrides the straight or spherical blend below.
            finalPosition = GetPathPoistion(flyingStruct.pathPoints, smoothTime);
        }
        else
        {
            // Slerp treats the positions as vectors from the world origin, so a spherical flight
            // bends around the origin and not around the target.
            if (flyingStruct.interpolation == FlyingInterpolation.Linear)
            {
                finalPosition = Vector3.Lerp(flyingStruct.fromCameraPosition, flyingStruct.toCameraPosition, smoothTime);
            }
            //If position is set to spherical interpolation
            else
            {
                finalPosition = Vector3.Slerp(flyingStruct.fromCameraPosition, flyingStruct.toCameraPosition, smoothTime);
            }
        }

        if (flyingStruct.pathPointTargets.Length > 0)
        {
            // Moves the flying camera's target along its own path, timed by the camera path's
            // segment lengths, and aims the camera at it.
            flyingStruct.interpolatedCamera.target.position = GetPathPoistion(flyingStruct.pathPointTargets, flyingStruct.pathPoints, smoothTime);

            // Blending the up vector along with the look direction keeps the roll continuous
            // between the two end orientations.
            tempVector = Vector3.Lerp(flyingStruct.fromDirectionUp, flyingStruct.toDirectionUp, smoothTime);
            finalRotation = Quaternion.LookRotation(flyingStruct.interpolatedCamera.target.position - finalPosition, tempVector);
        }
        else
        {
            // Only Simple and LookAtTarget set a rotation. Any other method leaves finalRotation
            // as the default quaternion from above.
            switch (flyingStruct.method)
            {
                case FlyingMethod.Simple:
                    if (flyingStruct.interpolation == FlyingInterpolation.Linear)
                    {
                        finalRotation = Quaternion.Lerp(flyingStruct.fromCameraRotation, flyingStruct.toCameraRotation, smoothTime);
                    }
                    else
                    {
                        finalRotation = Quaternion.Slerp(flyingStruct.fromCameraRotation, flyingStruct.toCameraRotation, smoothTime);
                    }
                    break;

                // Looks from the blended position toward a blended target point, so the target
                // stays framed during the move.
                case FlyingMethod.LookAtTarget:
                    if (flyingStruct.interpolation == FlyingInterpolation.Linear)
                    {
                        // The same Linear or Slerp choice is used for the target point as for the
                        // camera position.
                        tempVector = Vector3.Lerp(flyingStruct.fromTargetPosition, flyingStruct.toTargetPosition, smoothTime);
                    }
                    else
                    {
                        tempVector = Vector3.Slerp(flyingStruct.fromTargetPosition, flyingStruct.toTargetPosition, smoothTime);
                    }

                    // The up vector is always blended linearly and is not normalized before
                    // LookRotation.
                    directionUp = Vector3.Lerp(flyingStruct.fromDirectionUp, flyingStruct.toDirectionUp, smoothTime);
                    finalRotation = Quaternion.LookRotation(tempVector - finalPosition, directionUp);

                    // The target transform is dragged along the blended point, except for
                    // continuous-update cameras, which manage their own target.
                    if (!flyingStruct.interpolatedCamera.HasFlag(CameraFlag.ContinuousUpdate) && (bool)flyingStruct.interpolatedCamera.target)
                    {
                        flyingStruct.interpolatedCamera.target.position = tempVector;
                    }
                    break;

                default:
                    break;
            }
        }

        // No rotation over z axis
        if (flyingStruct.fromCameraRotation.eulerAngles.z < 0.01f && flyingStruct.toCameraRotation.eulerAngles.z < 0.01f && transition.flyingStructBundle.Length == 0 && !kGlobals.vr)
        {
            // Roll is removed only when both end rotations have a z angle below 0.01 degrees, the
            // transition has no bundle, and VR is off. Blending can otherwise add a small tilt
            // that neither end has.
            tempVector = finalRotation.eulerAngles;
            tempVector.z = 0f;
            finalRotation.eulerAngles = tempVector;
        }

        // Assign rotation
        flyingStruct.interpolatedCamera.transform.rotation = finalRotation;

        // Set position by offset if needed
        flyingStruct.interpolatedCamera.SetPosition(finalPosition);

        // Interpolate FOV
        flyingStruct.interpolatedCamera.GetComponent<Camera>().fieldOfView = GetFieldOfView(flyingStruct, smoothTime);

        // Iterate anaglyph cameras to update FOV
        if (kService.anaglyph.activated)
        {
            // Both eye cameras must exist. Otherwise only the main camera is updated.
            if (kService.anaglyph.GetLeftCamera() && kService.anaglyph.GetRightCamera())
            {
                kService.anaglyph.GetLeftCamera().fieldOfView = flyingStruct.interpolatedCamera.GetComponent<Camera>().fieldOfView;
                kService.anaglyph.GetRightCamera().fieldOfView = flyingStruct.interpolatedCamera.GetComponent<Camera>().fieldOfView;
            }
        }

        // Interpolate ortho size
        flyingStruct.interpolatedCamera.GetComponent<Camera>().orthographicSize = Mathf.Lerp(flyingStruct.fromOrthoSize, flyingStruct.toOrthoSize, smoothTime);

        // Iterate anaglyph cameras to update ortho size
        if (kService.anaglyph.activated)
        {
            if (kService.anaglyph.GetLeftCamera() && kService.anaglyph.GetRightCamera())
            {
                kService.anaglyph.GetLeftCamera().orthographicSize = flyingStruct.interpolatedCamera.GetComponent<Camera>().orthographicSize;
                kService.anaglyph.GetRightCamera().orthographicSize = flyingStruct.interpolatedCamera.GetComponent<Camera>().orthographicSize;
            }
        }

        // Interpolate variables
        flyingStruct.interpolatedCamera.shadowDistance = Mathf.Lerp(flyingStruct.fromShadowDistance, flyingStruct.toShadowDistance, smoothTime);
        flyingStruct.interpolatedCamera.anaglyphSettings.eyeDistance = Mathf.Lerp(flyingStruct.fromEyeDistance, flyingStruct.toEyeDistance, smoothTime);
        flyingStruct.interpolatedCamera.anaglyphSettings.focalPointDistance = Mathf.Lerp(flyingStruct.fromFocalPointDistance, flyingStruct.toFocalPointDistance, smoothTime);

        // Fog and clipping planes interpolation
        if (flyingStruct.clipPlaneInterpolation == ClipPlaneInterpolation.SeeBothCameras)
        {
            // Fix for near clip plane to always see both cameras
            if (flyingStruct.fromNearClipPlane != flyingStruct.toNearClipPlane)
            {
                // SeeBothCameras keeps the smaller near plane and the larger far plane for the
                // whole flight, so nothing visible from either end is clipped. Example: near
                // planes 0.3 and 1 give 0.3, far planes 500 and 1000 give 1000.
                if (flyingStruct.fromNearClipPlane < flyingStruct.toNearClipPlane)
                {
                    flyingStruct.interpolatedCamera.GetComponent<Camera>().nearClipPlane = flyingStruct.fromNearClipPlane;
                }
                else
                {
                    flyingStruct.interpolatedCamera.GetComponent<Camera>().nearClipPlane = flyingStruct.toNearClipPlane;
                }
            }

            // Fix for far clip plane to always see both cameras
            if (flyingStruct.fromFarClipPlane != flyingStruct.toFarClipPlane)
            {
                // If the planes are equal, the camera's current far plane is left unchanged.
                if (flyingStruct.fromFarClipPlane < flyingStruct.toFarClipPlane)
                {
                    flyingStruct.interpolatedCamera.GetComponent<Camera>().farClipPlane = flyingStruct.toFarClipPlane;
                }
                else
                {
                    flyingStruct.interpolatedCamera.GetComponent<Camera>().farClipPlane = flyingStruct.fromFarClipPlane;
                }
            }
        }

        // Clip plane lerp interpolation
        if (flyingStruct.clipPlaneInterpolation == ClipPlaneInterpolation.Lerp)
        {
            // Lerp mode moves the planes gradually and skips any plane whose ends are equal.
            if (flyingStruct.fromNearClipPlane != flyingStruct.toNearClipPlane)
            {
                flyingStruct.interpolatedCamera.GetComponent<Camera>().nearClipPlane = Mathf.Lerp(flyingStruct.fromNearClipPlane, flyingStruct.toNearClipPlane, smoothTime);
            }

            if (flyingStruct.fromFarClipPlane != flyingStruct.toFarClipPlane)
            {
                flyingStruct.interpolatedCamera.GetComponent<Camera>().farClipPlane = Mathf.Lerp(flyingStruct.fromFarClipPlane, flyingStruct.toFarClipPlane, smoothTime);
            }
        }

        // Fog
        if (interpolateFog)
        {
            // Bundle flights skip this and blend fog once for the main struct instead, in
            // UpdateTransitions.
            InterpolateFog(flyingStruct, transition);
        }
        else
        {
            // Without blending, the camera applies its own current fog settings.
            flyingStruct.interpolatedCamera.UpdateFogSettings();
        }

        // Interpolate projection matrix
        if (flyingStruct.fromCamera.GetComponent<Camera>().orthographic != flyingStruct.toCamera.GetComponent<Camera>().orthographic)
        {
            // Only blended when exactly one end is orthographic. When both match, Unity's own
            // projection from field of view or size applies.
            flyingStruct.interpolatedCamera.GetComponent<Camera>().projectionMatrix = this.Matrix4x4Lerp(flyingStruct.fromProjectionMatrix, flyingStruct.toProjectionMatrix, smoothTime, flyingStruct.toCamera.GetComponent<Camera>().orthographic);
        }

        // Update interpolated camera angle
        flyingStruct.SetFromCameraAngleOffsetDesiredEuler(flyingStruct.fromCamera.GetCameraAngleOffsetEuler());
        // Live offsets are re-read each frame, so a destination whose angle offset changes during
        // the flight is still met.
        flyingStruct.SetToCameraAngleOffsetDesiredEuler(flyingStruct.toCamera.GetCameraAngleOffsetEuler());
        // A zero offset at both ends leaves the camera's offset untouched.
        if (flyingStruct.GetFromCameraAngleOffsetDesiredEuler() != Vector3.zero || flyingStruct.GetToCameraAngleOffsetDesiredEuler() != Vector3.zero)
        {
            flyingStruct.interpolatedCamera.ApplyCameraAngleOffset(Vector3.Lerp(flyingStruct.GetFromCameraAngleOffsetDesiredEuler(), flyingStruct.GetToCameraAngleOffsetDesiredEuler(), smoothTime));
        }
    }

    /// <summary>
    /// With targets on both ends, it blends the view height and the camera-to-target distance and
    /// derives the angle from them, so the framed size of the target changes evenly. Without
    /// targets, it blends the angle directly.
    /// </summary>
    public virtual float GetFieldOfView(FlyingStruct flyingStruct, float movementSmoothTime)
    {
        // Example: fov 60 at distance 10 (height 11.55) to fov 30 at distance 20 (height 10.72).
        // At t 0.5, height 11.13 and distance 15 give 2*atan(11.13/30) = 40.7 degrees, where a
        // plain blend would give 45.
        if (flyingStruct.fromCamera.target && flyingStruct.toCamera.target)
        {
            // The distances below use the stored from and to positions, not where the camera is
            // now, so path flights use the same framing curve.
            float interpolatedViewHeight = Mathf.Lerp(flyingStruct.fromViewHeight, flyingStruct.toViewHeight, movementSmoothTime);
            float fromCameraToTargetDistance = Vector3.Distance(flyingStruct.fromCameraPosition, flyingStruct.fromTargetPosition);
            float toCameraToTargetDistance = Vector3.Distance(flyingStruct.toCameraPosition, flyingStruct.toTargetPosition);
            float interpolatedCameraToTargetDistance = Mathf.Lerp(fromCameraToTargetDistance, toCameraToTargetDistance, movementSmoothTime);

            return GetFieldOfViewByViewHeight(interpolatedViewHeight, interpolatedCameraToTargetDistance);
        }
        else
        {
            // Also used when only one end has a target.
            return Mathf.Lerp(flyingStruct.fromFieldOfView, flyingStruct.toFieldOfView, movementSmoothTime);
        }
    }

    /// <summary>
    /// Inverse of GetViewHeight: the vertical angle in degrees that shows desiredViewHeight at the
    /// given distance. A distance of 0 divides by zero.
    /// </summary>
    public virtual float GetFieldOfViewByViewHeight(float desiredViewHeight, float distance)
    {
        return (Mathf.Atan(desiredViewHeight / (2f * distance)) / (0.5f * Mathf.PI / 180f));
    }

    /// <summary>
    /// Frustum height at the given distance. Example: 60 degrees at 10 gives 2*0.577*10 = 11.55.
    /// </summary>
    public virtual float GetViewHeight(float fieldOfView, float distance)
    {
        return 2f * Mathf.Tan(fieldOfView * 0.5f * Mathf.PI / 180f) * distance;
    }

    /// <summary>
    /// Returns the field as stored; it is not changed anywhere in this class.
    /// </summary>
    public virtual Boolean GetLoaderCameraScreenshotFade()
    {
        return loaderCameraScreenshotFade;
    }

    // Interpolate a few common variables and toggle states!
    public virtual void InterpolateFog(FlyingStruct flyingStruct, TransitionStruct transition)
    {
        // Fog time follows the fader when one exists, so the fog changes together with the visible
        // fade and not with the flight.
        float fogSmoothTime = 0f;
        float targetTransitionProgress = transition.smoothTime;
        float smoothTime = GetSmoothTime(targetTransitionProgress, transition.smoothCurve);

        // Started time is camera fading time
        if (transition.fader)
        {
            // The fader's smoothTime is used as is, without the transition's easing curve.
            fogSmoothTime = transition.fader.smoothTime;
        }
        // Otherwise be smooth with the transition as usual 
        else
        {
            // Without a fader, fog uses the same eased time as the camera's pose.
            fogSmoothTime = smoothTime;
        }

        // Four cases: fog at both ends blends the settings that differ. Fog at one end only fades
        // density toward or away from 0. Fog at neither end switches it off.
        if (flyingStruct.fromFog && flyingStruct.toFog)
        {
            // Tracks whether any setting differed. If both ends are identical, the camera's fog
            // override flags are left as they were.
            Boolean retVal = false;

            if (flyingStruct.fromFogDensity != flyingStruct.toFogDensity)
            {
                flyingStruct.interpolatedCamera.fogSettings.fogDensity = Mathf.Lerp(flyingStruct.fromFogDensity, flyingStruct.toFogDensity, fogSmoothTime);
                retVal = true;
            }

            if (flyingStruct.fromFogColor != flyingStruct.toFogColor)
            {
                flyingStruct.interpolatedCamera.fogSettings.fogColor = Color.Lerp(flyingStruct.fromFogColor, flyingStruct.toFogColor, fogSmoothTime);
                retVal = true;
            }

            if (flyingStruct.fromLinearFogStart != flyingStruct.toLinearFogStart)
            {
                flyingStruct.interpolatedCamera.fogSettings.linearFogStart = Mathf.Lerp(flyingStruct.fromLinearFogStart, flyingStruct.toLinearFogStart, fogSmoothTime);
                retVal = true;
            }

            if (flyingStruct.fromLinearFogEnd != flyingStruct.toLinearFogEnd)
            {
                flyingStruct.interpolatedCamera.fogSettings.linearFogEnd = Mathf.Lerp(flyingStruct.fromLinearFogEnd, flyingStruct.toLinearFogEnd, fogSmoothTime);
                retVal = true;
            }

            // Turning the override on makes the camera's own settings win over the scene fog while
            // blending.
            if (retVal)
            {
                flyingStruct.interpolatedCamera.fogSettings.overrideRenderSettings = true;
                flyingStruct.interpolatedCamera.fogSettings.fog = true;
            }
        }
        else if (flyingStruct.fromFog && !flyingStruct.toFog)
        {
            // Fading out: density falls to 0 while colour and linear range stay at the source
            // values. Linear-mode fog distance is therefore not faded.
            flyingStruct.interpolatedCamera.fogSettings.overrideRenderSettings = true;
            flyingStruct.interpolatedCamera.fogSettings.fog = true;
            // Example: density 0.02 at fog time 0.25 gives 0.015.
            flyingStruct.interpolatedCamera.fogSettings.fogDensity = Mathf.Lerp(flyingStruct.fromFogDensity, 0f, fogSmoothTime);
            flyingStruct.interpolatedCamera.fogSettings.fogColor = flyingStruct.fromFogColor;
            flyingStruct.interpolatedCamera.fogSettings.linearFogStart = flyingStruct.fromLinearFogStart;
            flyingStruct.interpolatedCamera.fogSettings.linearFogEnd = flyingStruct.fromLinearFogEnd;
        }
        else if (!flyingStruct.fromFog && flyingStruct.toFog)
        {
            flyingStruct.interpolatedCamera.fogSettings.overrideRenderSettings = true;
            flyingStruct.interpolatedCamera.fogSettings.fog = true;
            // Fading in mirrors the fade-out case, using the destination's colour and linear
            // range.
            flyingStruct.interpolatedCamera.fogSettings.fogDensity = Mathf.Lerp(0f, flyingStruct.toFogDensity, fogSmoothTime);
            flyingStruct.interpolatedCamera.fogSettings.fogColor = flyingStruct.toFogColor;
            flyingStruct.interpolatedCamera.fogSettings.linearFogStart = flyingStruct.toLinearFogStart;
            flyingStruct.interpolatedCamera.fogSettings.linearFogEnd = flyingStruct.toLinearFogEnd;
        }
        else
        {
            // Fog is explicitly forced off so scene fog does not appear mid-flight.
            flyingStruct.interpolatedCamera.fogSettings.overrideRenderSettings = true;
            flyingStruct.interpolatedCamera.fogSettings.fog = false;
        }

        // Update changes
        flyingStruct.interpolatedCamera.UseFogSettings();
    }

    /// <summary>
    /// Blends two projection matrices entry by entry after reshaping time with the curve for the
    /// target projection. The endpoints are reproduced exactly only at time 0 and 1. In between the
    /// matrix is a plain mix, which is why DoCameraChange resets the projection on arrival.
    /// </summary>
    public virtual Matrix4x4 Matrix4x4Lerp(Matrix4x4 from, Matrix4x4 to, float time, bool transitionToOrtho)
    {
        Matrix4x4 matrix4x4 = new Matrix4x4();
        
        // Handle different lerp interpolator for different cases of transition
        if (transitionToOrtho)
        {
            // A curve with fewer than two keys leaves time unshaped. The Awake defaults always
            // have two.
            if (matrix4x4LerpToOrthoCurve.length >= 2)
            {
                time = matrix4x4LerpToOrthoCurve.Evaluate(time);
            }
        }
        else
        {
            if (matrix4x4LerpToPerspectiveCurve.length >= 2)
            {
                time = matrix4x4LerpToPerspectiveCurve.Evaluate(time);
            }
        }

        // Lerp all 16 values
        for (int i = 0; i < 16; i++)
        {
            // Matrix4x4's int indexer covers all 16 entries, so the loop does not depend on row or
            // column layout.
            matrix4x4[i] = Mathf.Lerp(from[i], to[i], time);
        }

        // Return new matrix
        return matrix4x4;
    }

    /// <summary>
    /// Returns an orthographic size that matches what a perspective camera shows: half the frustum
    /// height at the target distance, or at the far clip plane when there is no target.
    /// Orthographic cameras return their own size.
    /// </summary>
    public virtual float GetOrthographicSize(kCameraControl cameraControl)
    {
        float distance = 0f;

        // Orthographic cameras skip the distance calculation entirely.
        if (cameraControl.GetComponent<Camera>().orthographic)
        {
            return cameraControl.GetComponent<Camera>().orthographicSize;
        }

        // Find distance for ortho size calculations
        if (cameraControl.target)
        {
            // Example: fov 60 at 10 units from the target gives a height of 11.55, so the size is
            // 5.77.
            distance = Vector3.Distance(cameraControl.transform.position, cameraControl.target.position);
        }
        // No target, use manual clipping plane
        else
        {
            // The far plane stands in for a target distance, which usually gives a much larger
            // size than a target would.
            distance = cameraControl.GetComponent<Camera>().farClipPlane;
        }

        return (2f * Mathf.Tan(cameraControl.GetComponent<Camera>().fieldOfView * 0.5f * Mathf.PI / 180f) * distance) * 0.5f;
    }

    /// <summary>
    /// Uses SmoothStep, since no curve is given.
    /// </summary>
    public virtual float GetSmoothTime(float smoothTime)
    {
        return GetSmoothTime(smoothTime, null);
    }

    /// <summary>
    /// Converts linear progress into eased progress. A curve with two or more keys is evaluated
    /// directly; otherwise SmoothStep is used, which clamps to 0..1 and eases both ends.
    /// </summary>
    public virtual float GetSmoothTime(float smoothTime, AnimationCurve smoothCurve)
    {
        if (smoothCurve != null)
        {
            // A curve is only used with at least two keys, so an empty or single-key curve falls
            // back to SmoothStep.
            if ( smoothCurve.keys.Length >= 2)
            {
                return smoothCurve.Evaluate(smoothTime);
            }
        }
        // Example: 0.25 gives 3*0.0625 - 2*0.0156 = 0.156, and 0.5 gives 0.5.
        return Mathf.SmoothStep(0.0f, 1.0f, smoothTime);
    }

    /// <summary>
    /// Coroutine that adds layers to a camera's mask. If a layer-mask fade is already the current
    /// transition, the bits are merged into its pending mask and applied after the frame ends, so
    /// several requests in one frame produce one fade. Otherwise it starts a new change, faded
    /// unless VR is on.
    /// </summary>
    public virtual IEnumerator AddToCameraLayerMask(kCameraControl cameraControl, int originalLayerMask, int differenceLayerMask, Boolean fadeIn)
    {
        // GetCurrentTransition only reports flying or fading records, so a layer-mask change that
        // has faded in is no longer merged into.
        currentTransition = GetCurrentTransition();

        // We have to alter transition since it may contain last target mask
        if (currentTransition != null && currentTransition.transitionType == TransitionType.LayerMaskChange)
        {
            // Example: pending 0b0101 with 0b1000 added becomes 0b1101.
            currentTransition.layerMask = currentTransition.layerMask | differenceLayerMask;

            // Must wait a bit bo gather all possible changes.
            yield return new WaitForEndOfFrame();

            // Do the change
            currentTransition.toCamera.GetComponent<Camera>().cullingMask = currentTransition.layerMask;
        }
        else
        {
            // The new mask is built from the caller's originalLayerMask and not from the camera's
            // current mask.
            SetCameraLayerMask(cameraControl, originalLayerMask | differenceLayerMask, fadeIn && !kGlobals.vr);
        }
    }

    /// <summary>
    /// Mirror of AddToCameraLayerMask: removes bits by AND-NOT, with the same merge-or-start logic.
    /// </summary>
    public virtual IEnumerator SubtractFromCameraLayerMask(kCameraControl cameraControl, int originalLayerMask, int differenceLayerMask, Boolean fadeIn)
    {
        currentTransition = GetCurrentTransition();

        // We have to alter transition since it may contain last target mask
        if (currentTransition != null && currentTransition.transitionType == TransitionType.LayerMaskChange)
        {
            // Example: pending 0b1101 with 0b1000 removed becomes 0b0101.
            currentTransition.layerMask = currentTransition.layerMask & ~differenceLayerMask;

            // Must wait a bit bo gather all possible changes.
            yield return new WaitForEndOfFrame();

            // Do the change
            currentTransition.toCamera.GetComponent<Camera>().cullingMask = currentTransition.layerMask;
        }
        else
        {
            // The same VR rule applies: in VR the mask changes immediately without a fade.
            SetCameraLayerMask(cameraControl, originalLayerMask & ~differenceLayerMask, fadeIn && !kGlobals.vr);
        }
    }

    /// <summary>
    /// Sets the mask immediately, without a fade.
    /// </summary>
    public virtual void SetCameraLayerMask(kCameraControl cameraControl, int layerMask)
    {
        SetCameraLayerMask(cameraControl, layerMask, false);
    }

    /// <summary>
    /// Does nothing if the mask already matches. With a fade, it starts a camera-view fade from the
    /// camera to itself and lets DoCameraChange apply the mask once the fade overlay is up.
    /// </summary>
    public virtual void SetCameraLayerMask(kCameraControl cameraControl, int layerMask, Boolean fadeIn)
    {
        if (cameraControl.GetComponent<Camera>().cullingMask != layerMask)
        {
            // Do fading if needed
            if (fadeIn && !kGlobals.vr)
            {
                // The source and destination are the same camera. CreateFadingStruct therefore
                // skips the pose reset, and AddTransition treats the change as a layer-mask
                // change.
                FadingStruct fadingStruct = CreateFadingStruct(cameraControl, cameraControl, FadingMethod.CameraView, cameraControl.fadingSpeed, null);
                TransitionStruct ts = CreateTransitionStruct(cameraControl, cameraControl, TransitionType.LayerMaskChange, fadingStruct, null);

                // Let target cameras layer mask after delay
                ts.layerMask = layerMask;
            }
            else
            {
                // Direct assignment, so any previous bits not in layerMask are dropped.
                cameraControl.GetComponent<Camera>().cullingMask = layerMask;
            }
        }
    }

    /// <summary>
    /// Flying transition without fade settings.
    /// </summary>
    public virtual TransitionStruct CreateTransitionStruct(kCameraControl fromCamera, kCameraControl toCamera, TransitionType transitionType, float speed, FlyingInterpolation interpolation, FlyingMethod method, Boolean reversed)
    {
        return CreateTransitionStruct(fromCamera, toCamera, transitionType, speed, interpolation, method, reversed, null);
    }

    /// <summary>
    /// Builds a flying transition, adding a camera-view fade for FadingMatch. FadingMatch always
    /// forces reversal, so the destination camera is the one that flies.
    /// </summary>
    public virtual TransitionStruct CreateTransitionStruct(kCameraControl fromCamera, kCameraControl toCamera, TransitionType transitionType, float speed, FlyingInterpolation interpolation, FlyingMethod method, Boolean reversed, TransitionFadeSettings fadeSettings)
    {
        // Fading struct
        FadingStruct fadingStruct = null;

        // Flying struct
        FlyingStruct flyingStruct;

        // Fade while match
        if (transitionType == TransitionType.FadingMatch)
        {
            // The fade uses the source camera's fading speed, whatever speed the flight has.
            fadingStruct = CreateFadingStruct(fromCamera, toCamera, FadingMethod.CameraView, fromCamera.fadingSpeed, null);
            reversed = true;
        }

        // Create flying structure
        flyingStruct = CreateFlyingStruct(fromCamera, toCamera, speed, interpolation, method, reversed);

        // Return transition
        return CreateTransitionStruct(fromCamera, toCamera, transitionType, fadingStruct, flyingStruct, null, fadeSettings);
    }

    /// <summary>
    /// Builds a fade-only transition, as used by Switch.
    /// </summary>
    public virtual TransitionStruct CreateTransitionStruct(kCameraControl fromCamera, kCameraControl toCamera, TransitionType transitionType, FadingMethod method, float speed)
    {
        // Create fading structure
        FadingStruct fadingStruct = CreateFadingStruct(fromCamera, toCamera, method, speed, null);

        // Return transition
        return CreateTransitionStruct(fromCamera, toCamera, transitionType, fadingStruct, null);
    }

    /// <summary>
    /// Overload without a bundle or fade settings.
    /// </summary>
    public virtual TransitionStruct CreateTransitionStruct(kCameraControl fromCamera, kCameraControl toCamera, TransitionType transitionType, FadingStruct fadingStruct, FlyingStruct flyingStruct)
    {
        return CreateTransitionStruct(fromCamera, toCamera, transitionType, fadingStruct, flyingStruct, null, null);
    }

    /// <summary>
    /// Overload without a smoothing curve.
    /// </summary>
    public virtual TransitionStruct CreateTransitionStruct(kCameraControl fromCamera, kCameraControl toCamera, TransitionType transitionType, FadingStruct fadingStruct, FlyingStruct flyingStruct, FlyingStruct[] flyingStructBundle, TransitionFadeSettings fadeSettings)
    {
        return CreateTransitionStruct(fromCamera, toCamera, transitionType, fadingStruct, flyingStruct, flyingStructBundle, fadeSettings, null);
    }

    /// <summary>
    /// Central builder. It creates a fader when the fade method is active, sets which camera the
    /// fader follows, wraps everything in a TransitionStruct and asks AddTransition whether to run
    /// it. If accepted, the record starts at once. If refused, the record is stored as already
    /// ended and a separate camera-view fade from the rendering camera to the destination is
    /// started in its place.
    /// </summary>
    public virtual TransitionStruct CreateTransitionStruct(kCameraControl fromCamera, kCameraControl toCamera, TransitionType transitionType, FadingStruct fadingStruct, FlyingStruct flyingStruct, FlyingStruct[] flyingStructBundle, TransitionFadeSettings fadeSettings, AnimationCurve smoothCurve)
    {
        TransitionStruct retVal = null;

        // Temporary fader variable to prevent calling CreateCameraFader() twice
        CameraFader tempFader = null;

        // Always fading for some structure
        if (fadingStruct != null && fadingStruct.method != FadingMethod.Disable && fadingStruct.method != FadingMethod.None)
        {
            // Setup fading
            tempFader = CreateCameraFader();
            // Overlayed means the fader covers the source view while the destination appears:
            // always for layer-mask changes, and for camera-view switches between two different
            // cameras.
            Boolean overlayed = (transitionType == TransitionType.LayerMaskChange || ((transitionType == TransitionType.Switch && fadingStruct.method == FadingMethod.CameraView && (fromCamera != toCamera))));
            // The fader is configured from the fading struct's cameras, which can differ from
            // fromCamera and toCamera when the caller built the struct separately.
            tempFader.Setup(fadingStruct.fromCamera, fadingStruct.toCamera, fadingStruct.method, fadingStruct.speed);

            // Fix values for two targeted fade since we only want to change camera on fade out
            if (transitionType == TransitionType.FadingMatch || transitionType == TransitionType.TransformedFadingMatch)
            {
                // For the two fading-match types, the fade is driven by flight progress through
                // UpdateFaderInterpolation, not by its own timer.
                tempFader.freeInterpolation = false;

                if (transitionType == TransitionType.FadingMatch)
                {
                    // A FadingMatch created by this class is always reversed, so the fader follows
                    // the destination camera while it flies.
                    if (flyingStruct.reversed)
                    {
                        tempFader.followSourceCamera = false;
                        tempFader.followTargetCamera = true;
                    }
                    else
                    {
                        RenderSharp.Debug.LogWarning("baj.");
                    }
                }
                // Transformed fading match goes by the old one of course. We want to see the camera flight back to the normal view.
                else if (transitionType == TransitionType.TransformedFadingMatch)
                {
                    tempFader.followSourceCamera = true;
                    tempFader.followTargetCamera = false;
                }
            }
            // Free interpolation otherwise
            else
            {
                // All other types fade on their own timer, independent of any flight.
                tempFader.freeInterpolation = true;
                tempFader.followSourceCamera = overlayed;

                // For a fade onto the same camera, followTargetCamera is not set and keeps
                // whatever CameraFader defaults to.
                if (fromCamera != toCamera)
                {
                    tempFader.followTargetCamera = !overlayed;
                }
            }

            // Setup align
            tempFader.AlignToScreen();

            // Create coresponding transition struct
            if (flyingStruct != null)
            {
                // Both the fader and the flight are attached. Bundle and fade settings are only
                // stored when given.
                retVal = new TransitionStruct(fromCamera, toCamera, transitionType, tempFader, fadingStruct, flyingStruct);

                if (flyingStructBundle != null && flyingStructBundle.Length > 0)
                {
                    retVal.flyingStructBundle = flyingStructBundle;
                }

                if (fadeSettings != null)
                {
                    retVal.fadeSettings = fadeSettings;
                }
            }
            else
            {
                // Fade-only record, such as a Switch or a layer-mask change.
                retVal = new TransitionStruct(fromCamera, toCamera, transitionType, tempFader, fadingStruct);
            }

            // Set transition
            tempFader.SetTransition(retVal);
        }
        // Not fading but still move or change camera
        else
        {
            if (flyingStruct != null)
            {
                // Flight without a fade, such as a Match whose fading method is disabled.
                retVal = new TransitionStruct(fromCamera, toCamera, transitionType, flyingStruct);
            }
            else
            {
                retVal = new TransitionStruct(fromCamera, toCamera, transitionType);
            }
        }

        // A null curve makes GetSmoothTime fall back to SmoothStep.
        retVal.smoothCurve = smoothCurve;
        // The flight's progress only advances while IsInMotion reports true. How the counter of 5
        // is used is inside TransitionStruct.
        retVal.SetInMotionCounter(5);

        // Add to transition list
        if (AddTransition(retVal))
        {
            // Accepted path: stored, marked current, and its OnStart stage runs. That stage waits
            // until the end of the frame before acting.
            transitions = transitions.Concat(new TransitionStruct[] { retVal }).ToArray();
            currentTransition = retVal;
            StartCoroutine(DoCameraChange(TransitionState.OnStart, retVal));
            return retVal;
        }
        // Or do change though.
        else
        {
            // Refused path: the request was merged into a running transition. The record is kept
            // in the list but flagged finished, so UpdateTransitions ignores it.
            retVal.transitionStarted = true;
            retVal.transitionEnded = true;
        }

        // Add to transition list
        transitions = transitions.Concat(new TransitionStruct[] { retVal }).ToArray();

        // Setup targeted fader
        fromCamera = GetRenderingCamera();
        // Falls back to the current camera when no camera is rendering, for example while a
        // camera-view fade has its source Camera component turned off.
        if (!fromCamera)
        {
            fromCamera = GetCurrentCamera();
        }
        // The fade starts from whatever is on screen, so the merged request still gets a visible
        // crossfade.
        fadingStruct = CreateFadingStruct(fromCamera, toCamera, FadingMethod.CameraView, fromCamera.fadingSpeed, null);
        tempFader = CreateCameraFader();
        tempFader.Setup(fadingStruct.fromCamera, fadingStruct.toCamera, fadingStruct.method, fadingStruct.speed);
        // Speed is set from the source camera, overriding any speed given to Setup.
        tempFader.SetSpeed(fadingStruct.fromCamera.fadingSpeed);
        tempFader.freeInterpolation = true;
        tempFader.followSourceCamera = true;
        tempFader.followTargetCamera = false;
        tempFader.AlignToScreen();
        tempFader.DoFading();
        // The fader's temporary camera is removed through its own coroutine. The fader object
        // itself remains linked to the record below.
        StartCoroutine(tempFader.DestroyTemporaryCamera());

        // Create a matching transition if using targeted camera
        if (fromCamera != toCamera)
        {
            // tempFader and fadingStruct were both just created, so this branch is the one taken.
            if (tempFader && fadingStruct != null)
            {
                retVal = new TransitionStruct(fromCamera, toCamera, TransitionType.Switch, tempFader, fadingStruct);
            }
            else
            {
                retVal = new TransitionStruct(fromCamera, toCamera, TransitionType.Switch);
            }
        }
        // When source and destination are the same camera, the fader is linked to the refused
        // record, which is already flagged as ended.
        tempFader.SetTransition(retVal);

        // Add to transition list
        transitions = transitions.Concat(new TransitionStruct[] { retVal }).ToArray();

        // Store current transition
        currentTransition = retVal;

        // Do change after we are able to create animations for the current
        StartCoroutine(DoCameraChange(TransitionState.OnStart, retVal));

        // May return a different record from the one first built, which the caller then receives.
        return retVal;
    }

    /// <summary>
    /// Resolves a new transition against all unfinished ones and returns whether the new one should
    /// start. While doing so it may end earlier records, speed them up or redirect them. Already
    /// finished records get their flying or fading flags closed, so IsFlying and IsFading no longer
    /// count them.
    /// </summary>
    public virtual Boolean AddTransition(TransitionStruct transition)
    {
        int i;
        // Starts out accepting the request. Any rule below may refuse it, and a refusal is never
        // reversed later in the loop.
        Boolean state = true;

        for (i = 0; i < transitions.Length; i++)
        {
            // Only unfinished records are judged. The else branch only tidies flags on finished
            // ones.
            if (!transitions[i].transitionEnded)
            {
                Boolean ended = false;


                //---------------------------- Flying -------------------------------------
                // Removing flying instruction on same camera
                if ((transitions[i].flying))
                {
                    // Layer-mask changes never interrupt or merge with flights, so a mask fade can
                    // run on top of a flight.
                    if (transition.transitionType != TransitionType.LayerMaskChange)
                    {
                        // Given camera to be switched is not the same target of last transition camera is all we gotted
                        if (!transitions[i].flyingEnded && transitions[i].toCamera == transition.toCamera)
                        {
                            // Repeating a request for the same destination speeds up the running
                            // flight and discards the new one. Example: 1 becomes 1.5 and then
                            // 2.25 after a second repeat.
                            transitions[i].speedMultiplier = transitions[i].speedMultiplier * 1.5f;
                            state = false;
                        }
                        // Switching target while fading
                        else if (!transitions[i].flyingEnded && transitions[i].transitionType == TransitionType.TransformedFadingMatch)
                        {
                            // A TransformedFadingMatch still in flight ends, and the new request
                            // is refused. Both faders are released to fade out on their own.
                            state = false;
                            ended = true;

                            // Stop free interpolation
                            if (transitions[i].fader)
                            {
                                // After this, the fader ignores both cameras and just completes
                                // its fade at the source camera's speed.
                                transitions[i].fader.SetSpeed(transitions[i].fromCamera.fadingSpeed);
                                transitions[i].fader.followSourceCamera = false;
                                transitions[i].fader.followTargetCamera = false;
                                transitions[i].fader.freeInterpolation = true;
                                transitions[i].fader.SetFading(true);
                            }

                            // Stop free interpolation
                            if (transition.fader)
                            {
                                // Speed and follow flags are set on the new request's fader, but
                                // SetFading is called on the running record's fader.
                                transition.fader.SetSpeed(transition.fromCamera.fadingSpeed);
                                transition.fader.followSourceCamera = false;
                                transition.fader.followTargetCamera = false;
                                transition.fader.freeInterpolation = true;
                                transitions[i].fader.SetFading(true);
                            }
                        }
                        // Otherwise, we need to neutralize the old movement instruction for current read-out
                        else
                        {
                            // Assigned transition fader to prevent frame drops
                            if (transitions[i].fader)
                            {
                                // Below 15 fps, the superseded fader's temporary camera is removed
                                // so it stops costing a render.
                                if (IsFPSTweakNeeded())
                                {
                                    StartCoroutine(transitions[i].fader.DestroyTemporaryCamera());
                                }
                            }
                            // The older flight is dropped in favour of the new request, which
                            // starts from wherever the camera now is.
                            ended = true;
                        }
                    }

                }
                //---------------------------- Fading -------------------------------------
                else if (transitions[i].fading)
                {
                    // Only fades that have started and have a fader are judged, and layer-mask
                    // requests never affect them.
                    if (transitions[i].fadingStarted && transitions[i].fader && transition.transitionType != TransitionType.LayerMaskChange)
                    {
                        // An overlay fade (texture or solid colour) that has not finished fading
                        // out just gets a new destination, so one overlay covers a rapid chain of
                        // switches.
                        if (transitions[i].fader.method == FadingMethod.Texture || transitions[i].fader.method == FadingMethod.SolidColor)
                        {
                            // This only applies when the new request is also an overlay fade. A
                            // camera-view request leaves the overlay running and is accepted.
                            if (transitions[i].fadedOut == false && (transition.fader && (transition.fader.method == FadingMethod.Texture || transition.fader.method == FadingMethod.SolidColor)))
                            {
                                // The running overlay will bring in the latest camera when it
                                // reaches full cover. The new record is discarded.
                                transitions[i].toCamera = transition.toCamera;
                                state = false;
                            }
                        }
                        else if (transitions[i].fader.method == FadingMethod.CameraView)
                        {
                            // Assigned transition fader to prevent frame drops
                            if (!transitions[i].fadedIn)
                            {
                                // A camera-view fade still in progress is ended, and at low frame
                                // rates its temporary camera is removed.
                                if (IsFPSTweakNeeded())
                                {
                                    StartCoroutine(transitions[i].fader.DestroyTemporaryCamera());
                                }
                            }

                            // Camera-view fades are always ended in favour of the new request.
                            ended = true;
                        }
                    }
                }
                //--------------- Neither flying nor fading ------------------------
                else
                {
                    // Records that neither fly nor fade are ended by any new request.
                    ended = true;
                }

                // Assign 
                transitions[i].transitionEnded = ended;
            }
            //---------- Mark ended transitions as finished --------------------
            else
            {
                // Setting these closes the remaining per-kind flags, so IsFlying, IsFading and
                // GetCurrentTransition stop reporting finished records.
                if (transitions[i].flying)
                {
                    transitions[i].flyingEnded = true;
                }

                if (transitions[i].fading)
                {
                    transitions[i].fadedIn = true;
                }
            }
        }

        // False means the caller should treat the request as merged into an existing transition.
        return state;
    }

    /// <summary>
    /// True when k.fps exists and its GetFPS value is under 15. Used to drop extra fader cameras.
    /// </summary>
    public virtual Boolean IsFPSTweakNeeded()
    {
        if (k.fps && k.fps.GetFPS() < 15f)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Per-frame driver. For each started, unfinished record it keeps the moving camera flagged as
    /// flying, places the fader's depth by its opacity, advances flight progress, blends the pose
    /// and detects arrival. Finished records have their faders released. It also builds the culling
    /// mask of the fader render camera from every fader still fading.
    /// </summary>
    public virtual void UpdateTransitions()
    {
        int i;
        int j;
        float fogSmoothTime = 0f;
        // Collects one bit per fading fader layer, so the render camera draws only active faders.
        int cumulativeLayerMask = 0;
        int runningTransitions = 0;

        // Loop through all flying struct instructions
        for (i = 0; i < transitions.Length; i++)
        {
            //---- Debugging lines ----------
            if (transitions[i].debugMode && transitions[i].flying)
            {
                // In debug mode, a flight is drawn and interpolated every frame even before it
                // starts, and the arrival check below is skipped, so the flight can be inspected
                // without it ending.
                float distance = 1.0f;

                if (transitions[i].flyingStruct.fromCamera.target)
                {
                    DrawDebugCross(transitions[i].flyingStruct.fromCamera.transform.position, transitions[i].flyingStruct.fromCamera.target.position, Color.white);
                    distance = Vector3.Distance(transitions[i].flyingStruct.fromCamera.transform.position, transitions[i].flyingStruct.fromCamera.target.position);
                }
                if (transitions[i].flyingStruct.toCamera.target)
                {
                    DrawDebugCross(transitions[i].flyingStruct.toCamera.transform.position, transitions[i].flyingStruct.toCamera.target.position, Color.white);
                    distance = Vector3.Distance(transitions[i].flyingStruct.toCamera.transform.position, transitions[i].flyingStruct.toCamera.target.position);
                }

                // Bundle flights move several cameras together; each is drawn with its own start
                // and end arrows.
                if (transitions[i].flyingStructBundle.Length > 0)
                {
                    // Interpolate
                    for (j = 0; j < transitions[i].flyingStructBundle.Length; j++)
                    {
                        InterpolateCamera(transitions[i].flyingStructBundle[j], transitions[i], false);
                        DrawDebugArrow(transitions[i].flyingStructBundle[j].fromCameraPosition, transitions[i].flyingStructBundle[j].fromCameraPosition + (transitions[i].flyingStructBundle[j].fromCameraRotation * Vector3.forward * distance), Color.red);
                        DrawDebugArrow(transitions[i].flyingStructBundle[j].toCameraPosition, transitions[i].flyingStructBundle[j].toCameraPosition + (transitions[i].flyingStructBundle[j].toCameraRotation * Vector3.forward * distance), Color.green);
                    }
                }
                else
                {
                    // Interpolate
                    InterpolateCamera(transitions[i].flyingStruct, transitions[i]);
                    DrawDebugArrow(transitions[i].flyingStruct.fromCameraPosition, transitions[i].flyingStruct.fromCameraPosition + (transitions[i].flyingStruct.fromCameraRotation * Vector3.forward * distance), Color.red);
                    DrawDebugArrow(transitions[i].flyingStruct.toCameraPosition, transitions[i].flyingStruct.toCameraPosition + (transitions[i].flyingStruct.toCameraRotation * Vector3.forward * distance), Color.green);
                }
            }

            // Transition running.
            if (transitions[i].transitionStarted)
            {
                // Transition still showing animation
                if (!transitions[i].transitionEnded)
                {
                    // Check transition states
                    // Use interpolated variables when flying
                    if (transitions[i].flyingStruct != null)
                    {
                        // Re-asserted every frame in case something else cleared the flag during
                        // the flight.
                        if (transitions[i].flyingStruct.interpolatedCamera)
                        {
                            transitions[i].flyingStruct.interpolatedCamera.SetFlying(true);
                        }
                    }

                    // Handle fader shifting
                    if (transitions[i].fader)
                    {
                        // Overlay faders get a larger depth range than camera-view faders.
                        if (transitions[i].fader.method == FadingMethod.Texture || transitions[i].fader.method == FadingMethod.SolidColor)
                        {
                            // Texture and solid color faders are shifted further
                            fogSmoothTime = 2f;
                        }
                        else
                        {
                            fogSmoothTime = 1.0f;
                        }

                        // The depth is placed from the fader's opacity, so it moves back as it
                        // fades out.
                        tempVector = transitions[i].fader.transform.localPosition;
                        // Example: a texture fader at alpha 0.25 gets z = 100 + 2*0.75 = 101.5.
                        // When fully opaque it sits at 100.
                        tempVector.z = 100f + (fogSmoothTime * (1.0f - transitions[i].fader.GetComponent<GUITexture>().color.a));   //max distance fix!
                        transitions[i].fader.transform.localPosition = tempVector;
                    }

                    // Flight progress only advances between the start and the end of the flight.
                    if (transitions[i].flying && !transitions[i].flyingEnded)
                    {
                        // Example: speed 20 at 0.02 s per frame adds 0.02 per frame, so about 50
                        // frames at speedMultiplier 1.
                        float smoothTimeDeltaTime = (Time.deltaTime * transitions[i].flyingStruct.speed * 0.05f);

                        // Progress is held while the record reports it is not in motion. The
                        // remaining steps still run with the held value.
                        if (transitions[i].IsInMotion())
                        {
                            transitions[i].smoothTime = transitions[i].smoothTime + (smoothTimeDeltaTime * transitions[i].speedMultiplier);
                        }

                        // Align fader only if free interpolation is off
                        if (transitions[i].fading)
                        {
                            if (transitions[i].fader != null)
                            {
                                // A fade tied to the flight follows its eased progress, so the
                                // fade-out and the flight finish together.
                                if (transitions[i].fader.freeInterpolation == false)
                                {
                                    // Function will take care of smooth curving
                                    transitions[i].UpdateFaderInterpolation(GetSmoothTime(transitions[i].smoothTime, transitions[i].smoothCurve));
                                }
                            }
                        }

                        //---------------------------------------------------------------------------------------------------
                        if (transitions[i].flyingStructBundle.Length > 0)
                        {
                            // The bundle's fog is blended once on the main struct, then handed to
                            // each bundle camera, which are interpolated without their own fog
                            // step.
                            InterpolateFog(transitions[i].flyingStruct, transitions[i]);

                            // interpolate
                            for (j = 0; j < transitions[i].flyingStructBundle.Length; j++)
                            {
                                InterpolateCamera(transitions[i].flyingStructBundle[j], transitions[i], false);
                                // Every bundle camera ends up with the main moving camera's
                                // fogSettings value.
                                transitions[i].flyingStructBundle[j].interpolatedCamera.fogSettings = transitions[i].flyingStruct.interpolatedCamera.fogSettings;
                            }
                        }
                        else
                        {
                            InterpolateCamera(transitions[i].flyingStruct, transitions[i]);
                        }

                        // Distance still to go, measured from the moving camera to the stored
                        // destination position.
                        float cameraFinalToTargetDistance = Vector3.Distance(transitions[i].flyingStruct.interpolatedCamera.transform.position, transitions[i].flyingStruct.toCameraPosition);
                        float cameraInitialToFinalDistance = Vector3.Distance(transitions[i].flyingStruct.fromCameraPosition, transitions[i].flyingStruct.toCameraPosition);
                        // Angle still to turn, in degrees, between the current and the destination
                        // rotation.
                        float currentAngle = Quaternion.Angle(transitions[i].flyingStruct.interpolatedCamera.transform.rotation, transitions[i].flyingStruct.toCameraRotation);

                        // If movement is complete end transition.
                        if ((transitions[i].smoothTime > 1.0f
                            || (cameraInitialToFinalDistance > transitions[i].flyingStruct.fromCamera.flyingThreshold.distance && cameraFinalToTargetDistance < transitions[i].flyingStruct.fromCamera.flyingThreshold.distance && currentAngle < transitions[i].flyingStruct.fromCamera.flyingThreshold.angle)) && !transitions[i].debugMode)
                        {
                            // A flight ends when progress passes 1, or early once a flight longer
                            // than the source camera's threshold distance is within that distance
                            // and angle of the end pose. DoCameraChange sets transitionEnded
                            // before its first yield, so the record ends during this call.
                            StartCoroutine(DoCameraChange(TransitionState.OnCameraArrival, transitions[i]));
                        }
                    }
                }
                // Release any free interpolation after camera arrival
                else
                {
                    // Fading also
                    if (transitions[i].fader)
                    {
                        // After arrival, the fader no longer follows either camera and completes
                        // its fade on its own timer.
                        transitions[i].fader.followSourceCamera = false;
                        transitions[i].fader.followTargetCamera = false;
                        transitions[i].fader.freeInterpolation = true;
                        transitions[i].fader.SetFading(true);
                    }
                }

                // Determine rendering mask for the faders. Do it for all of them, even if because someone just wants to reuse them.
                if (transitions[i].fader && transitions[i].fader.IsFading())
                {
                    // Includes faders of finished records that are still visibly fading.
                    cumulativeLayerMask = cumulativeLayerMask | 1 << transitions[i].fader.gameObject.layer;
                }

                // Fading not ended
                if (!transitions[i].transitionEnded)
                {
                    runningTransitions++;
                }
            }
        }

        // Assign the rendering area
        if (faderRenderCamera)
        {
            // Only runs if a fader render camera has been assigned to the field;
            // GetFaderRenderCamera creates one but does not assign it.
            faderRenderCamera.cullingMask = cumulativeLayerMask;
        }
    }

    /// <summary>
    /// Returns four short spokes around `to`, perpendicular to the from-to line, as line pairs.
    /// Identical points give an empty array, since no direction exists.
    /// </summary>
    public virtual Vector3[] GetDebugCrossPoints(Vector3 from, Vector3 to)
    {
        Vector3[] points = new Vector3[0];

        if (from != to)
        {

            float xSize = 0.1f;
            // Each spoke is half of 10% of the from-to distance. Example: a 10-unit line gives
            // 0.5-unit spokes.
            float length = Vector3.Distance(from, to) * xSize;
            Quaternion rotation;
            Vector3 p1, p2, p3, p4;

            // Orients the spokes so they lie in the plane facing along the line.
            rotation = Quaternion.LookRotation(to - from);

            // The four points are taken up, down, right and left in that rotated frame.
            p1 = to + (rotation * Vector3.up * length * 0.5f);
            p2 = to + (rotation * -Vector3.up * length * 0.5f);
            p3 = to + (rotation * Vector3.right * length * 0.5f);
            p4 = to + (rotation * -Vector3.right * length * 0.5f);

            points = AddVectorPair(to, p1, points);
            points = AddVectorPair(to, p2, points);
            points = AddVectorPair(to, p3, points);
            points = AddVectorPair(to, p4, points);
        }

        return points;
    }

    /// <summary>
    /// Returns line pairs for an arrow from `from` to `to`: a four-sided pointed head whose base is
    /// 90% of the way along, and a shaft up to that base. Identical points give a zero-length
    /// direction for LookRotation.
    /// </summary>
    public virtual Vector3[] GetDebugArrowPoints(Vector3 from, Vector3 to)
    {
        Vector3[] points = new Vector3[0];

        float xSize = 0.1f;
        float length = Vector3.Distance(from, to) * xSize;
        Quaternion rotation;
        Vector3 p1, p2, p3, p4, p5;

        // Example: from the origin to (0,0,10), the head base is at z = 9 and its corners are 0.5
        // off the axis.
        p5 = Vector3.Lerp(from, to, 1f - xSize);
        rotation = Quaternion.LookRotation(to - from);

        // The corners go up, right, down and left in order, so joining consecutive corners traces
        // the square base of the head.
        p1 = p5 + (rotation * Vector3.up * length * 0.5f);
        p2 = p5 + (rotation * Vector3.right * length * 0.5f);
        p3 = p5 + (rotation * -Vector3.up * length * 0.5f);
        p4 = p5 + (rotation * -Vector3.right * length * 0.5f);

        // Lines from the tip to each corner.
        points = AddVectorPair(to, p1, points);
        points = AddVectorPair(to, p2, points);
        points = AddVectorPair(to, p3, points);
        points = AddVectorPair(to, p4, points);

        // The square joining the head's base corners.
        points = AddVectorPair(p1, p2, points);
        points = AddVectorPair(p2, p3, points);
        points = AddVectorPair(p3, p4, points);
        points = AddVectorPair(p4, p1, points);

        // The shaft stops at the base of the head, not at the tip.
        points = AddVectorPair(from, p5, points);

        return points;
    }

    /// <summary>
    /// Returns a new array with both vectors appended, so every call to DrawDebugLines gets an even
    /// number of points.
    /// </summary>
    public virtual Vector3[] AddVectorPair(Vector3 vector1, Vector3 vector2, Vector3[] vectors)
    {
        vectors = vectors.Concat(new Vector3[] { vector1 }).ToArray();
        vectors = vectors.Concat(new Vector3[] { vector2 }).ToArray();

        return vectors;
    }

    /// <summary>
    /// Draws lines between points 0-1, 2-3 and so on. An odd-length array throws on the final pair.
    /// </summary>
    public virtual void DrawDebugLines(Vector3[] points, Color color)
    {
        int i;

        // Steps by two because the array holds endpoint pairs, not a connected polyline.
        for (i = 0; i < points.Length; i = i + 2)
        {
            Debug.DrawLine(points[i], points[i + 1], color);
        }
    }

    /// <summary>
    /// Debug lines only appear in the scene view or with gizmos turned on.
    /// </summary>
    public virtual void DrawDebugCross(Vector3 from, Vector3 to, Color color)
    {
        Vector3[] points = GetDebugCrossPoints(from, to);
        DrawDebugLines(points, color);
    }

    /// <summary>
    /// Uses white.
    /// </summary>
    public virtual void DrawDebugArrow(Vector3 from, Vector3 to)
    {
        DrawDebugArrow(from, to, Color.white);
    }

    /// <summary>
    /// Draws the arrow built by GetDebugArrowPoints in the given colour.
    /// </summary>
    public virtual void DrawDebugArrow(Vector3 from, Vector3 to, Color color)
    {
        Vector3[] points = GetDebugArrowPoints(from, to);
        DrawDebugLines(points, color);
    }

    /// <summary>
    /// Shows or hides all four text groups together.
    /// </summary>
    public virtual void UpdateTextManager()
    {
        // Text is shown only when kGlobals.texts is set and k.control reports that externals have
        // been set. Otherwise everything is hidden.
        if (kGlobals.texts && k.control.HasExternalsBeenSet())
        {
            k.textManager.ActivateText2Ds();
            k.textManager.ActivateLines();
            k.textManager.ActivateText3Ds();
            k.textManager.ActivateObjects();
        }
        else
        {
            k.textManager.DeactivateText2Ds();
            k.textManager.DeactivateLines();
            k.textManager.DeactivateText3Ds();
            k.textManager.DeactivateObjects();
        }
    }

    // Event dispatchers

    private IEnumerator DoCameraChange(TransitionState transitionState, TransitionStruct transition)
    {
        // Stage handler for a transition. OnStart enables the right cameras, moves the index and
        // starts the fade. OnFadedOut brings in the destination behind an overlay. OnFadedIn
        // finishes the switch. OnCameraArrival finishes a flight. Records that are already ended
        // are ignored.
        int i;

        // State not transitionStarted or ended.
        transition.transitionStarted = true;

        // transitionStarted is set even for ended records, but nothing else happens to them.
        if (!transition.transitionEnded)
        {
            // Transition state start
            if (transitionState == TransitionState.OnStart)
            {

                // Wait some frames because of possibly immediate face change bug!
                yield return new WaitForEndOfFrame();

                // Determine flags
                Boolean fadingLayerMask = transition.transitionType == TransitionType.LayerMaskChange;

                // Determine current flags
                Boolean transitionInProgress = false;
                // Checks whether anything other than layer-mask changes is still running. Texts
                // are only refreshed when no camera move is in progress.
                for (i = 0; i < transitions.Length; i++)
                {
                    if (transitions[i].transitionType != TransitionType.LayerMaskChange && !transitions[i].transitionEnded)
                    {
                        transitionInProgress = true;
                        break;
                    }
                }

                // Set layer mask
                if (fadingLayerMask)
                {
                    // The mask is applied after a frame's delay, by which time SetCameraLayerMask
                    // and the merge coroutines have written the final value.
                    transition.toCamera.GetComponent<Camera>().cullingMask = transition.layerMask;

                    // Display texts if this is the only transition
                    if (fadingLayerMask == true && transitionInProgress == false)
                    {
                        // fadingLayerMask is already true inside this block, so only
                        // transitionInProgress decides.
                        UpdateTextManager();
                    }
                }

                // Update transition states
                UpdateTransitions();

                // Begin fade
                if (transition.fader)
                {
                    // The fade starts only after the end-of-frame wait, so the fader has been
                    // aligned and linked to this record.
                    transition.fader.DoFading();
                }
                
                // Deactivate possible virtual joystick from moving camera while asynchronous transition
                kService.virtualJoystick.DetachFromCamera();

                // Switch instruction
                if (transition.transitionType == TransitionType.Switch)
                {
                    // The before-change event is raised for every switch, faded or not.
                    kService.events.DoBeforeCameraChange(transition.fromCamera, transition.toCamera, CameraChangeMethod.Switch, null, transition.fadingStruct);

                    // Fade transition
                    if (transition.fading)
                    {
                        // Marks the source as fading while the fader covers it.
                        transition.fromCamera.SetFading(true);

                        // That prevents camera switching out of bounds
                        if (transition.fader.method == FadingMethod.CameraView)
                        {
                            // Camera might be same in some cases
                            if ((transition.fromCamera != transition.toCamera))
                            {
                                // Toggle camera component
                                transition.fromCamera.GetComponent<Camera>().enabled = false;

                                // The controller stays enabled while its Camera component is off,
                                // so the fader can still follow it. GetRenderingCamera skips it
                                // from here on.
                                transition.fromCamera.enabled = true;
                                transition.toCamera.SetEnabled(true);
                                transition.toCamera.ResetCamera();
                                // The index moves to the destination at the start of a camera-view
                                // switch, not when it ends.
                                cameraIndex = GetCameraIndex(transition.toCamera);
                                // Kept equal to cameraIndex so Update does not read this change as
                                // a new request.
                                lastCameraIndex = cameraIndex;
                                SetFog(transition.toCamera.fogSettings);
                            }
                            else
                            {
                                // Reset camera
                                if (transition.fromCamera.resetOnChange)
                                {
                                    // Fading to the same camera only resets it when it is set to
                                    // reset on change.
                                    transition.fromCamera.ResetCamera();
                                }
                            }
                        }
                    }
                    // Direct change
                    else
                    {
                        // An unfaded switch is completed immediately, including the changed event.
                        SetMainCamera(transition.toCamera, true);
                        kService.events.DoCameraChanged(transition.fromCamera, transition.toCamera, CameraChangeMethod.Switch, null, transition.fadingStruct);
                    }
                }
                // Match instruction
                else if (transition.transitionType == TransitionType.Match || transition.transitionType == TransitionType.FadingMatch)
                {
                    // Swap cameras if interpolator is only one and switch enabled
                    if ((transition.flyingStruct.fromCamera != transition.flyingStruct.interpolatedCamera))
                    {
                        // In a reversed flight, the destination camera does the moving, so it must
                        // be rendering and the source must stop.
                        transition.flyingStruct.fromCamera.GetComponent<Camera>().enabled = false;
                        transition.flyingStruct.interpolatedCamera.SetEnabled(true);
                    }

                    // The index follows the camera that actually moves, which may be the source
                    // for an unreversed flight.
                    cameraIndex = GetCameraIndex(transition.flyingStruct.interpolatedCamera);
                    lastCameraIndex = cameraIndex;

                    SetFog(transition.flyingStruct.interpolatedCamera.fogSettings);
                }
                else if (transition.transitionType == TransitionType.TransformedFadingMatch)
                {
                    // TransformedFadingMatch renders the fading struct's destination and keeps the
                    // source's fog until arrival.
                    transition.fromCamera.GetComponent<Camera>().enabled = false;
                    transition.fadingStruct.toCamera.SetEnabled(true);

                    // This type takes the index from the record's destination, while the enabled
                    // camera comes from the fading struct.
                    cameraIndex = GetCameraIndex(transition.toCamera);
                    lastCameraIndex = cameraIndex;

                    // Fog stays on the source's settings until arrival; SetMainCamera on arrival
                    // applies the destination's fog.
                    SetFog(transition.fromCamera.fogSettings);
                }
                // Do switch for layer mask change
                else if (transition.transitionType == TransitionType.LayerMaskChange)
                {
                    // A layer-mask fade marks its camera as fading on both sides, which are the
                    // same camera.
                    transition.fromCamera.SetFading(true);
                    transition.toCamera.SetFading(true);
                }

                // Match instruction start
                if (transition.transitionType != TransitionType.Switch && transition.transitionType != TransitionType.LayerMaskChange)
                {
                    // Flight types raise their before-change event here, after the cameras were
                    // swapped. Switches raised theirs earlier.
                    kService.events.DoBeforeCameraChange(transition.fromCamera, transition.toCamera, CameraChangeMethod.Match, transition.flyingStruct, transition.fadingStruct);
                }

                // Signal fading and flying
                if (transition.fading)
                {
                    // These start flags are what AddTransition checks before it changes a running
                    // fade.
                    transition.fadingStarted = true;
                }

                if (transition.flying)
                {
                    transition.flyingStarted = true;
                }
            }
            // Camera faded out
            else if (transitionState == TransitionState.OnFadedOut)
            {
                // Match between texture, color or camera view
                if (transition.transitionType == TransitionType.Switch)
                {
                    // Only overlay switches change camera at full cover. A camera-view switch
                    // already changed camera at OnStart.
                    if (transition.fader.method == FadingMethod.Texture || transition.fader.method == FadingMethod.SolidColor)
                    {
                        // The destination is reset and made the only enabled camera while hidden
                        // behind the overlay, and is marked fading until OnFadedIn.
                        SetMainCamera(transition.toCamera, true);
                        transition.toCamera.SetFading(true);
                        kService.events.DoCameraFadedOut(transition.fromCamera, transition.toCamera, transition.fadingStruct);
                        kService.events.DoCameraFadingIn(transition.fromCamera, transition.toCamera, transition.fadingStruct);
                    }
                }

                // Signal fade out
                if (transition.fading)
                {
                    // Once faded out, AddTransition no longer redirects this overlay to a newer
                    // destination.
                    transition.fadedOut = true;
                }
            }
            // Camera faded in
            else if (transitionState == TransitionState.OnFadedIn)
            {
                // Only for switch
                if (transition.transitionType == TransitionType.Switch)
                {
                    // Setup camera
                    if (transition.fader.method == FadingMethod.CameraView)
                    {
                        // No reset here, because the destination was already reset at OnStart.
                        // This disables all other cameras, including the hidden source.
                        SetMainCamera(transition.toCamera, false);
                    }
                    else if (transition.fader.method == FadingMethod.Texture || transition.fader.method == FadingMethod.SolidColor)
                    {
                        // Overlay switches only clear the fading mark; the camera became main at
                        // OnFadedOut.
                        transition.toCamera.SetFading(false);
                    }

                    // The changed event for faded switches comes after the fade has fully ended.
                    kService.events.DoCameraChanged(transition.fromCamera, transition.toCamera, CameraChangeMethod.Switch, null, transition.fadingStruct);
                }
                // Finish fading match
                else if (transition.transitionType == TransitionType.FadingMatch)
                {
                    // A fading match clears fading on both cameras here, but the flight ends
                    // separately at arrival.
                    transition.fromCamera.SetFading(false);
                    transition.toCamera.SetFading(false);
                }
                // Unset camera fading for layer mask change
                else if (transition.transitionType == TransitionType.LayerMaskChange)
                {
                    transition.fromCamera.SetFading(false);
                    transition.toCamera.SetFading(false);
                }

                // Signal fade in
                if (transition.fading)
                {
                    // Marks the fade as finished; IsFading stops reporting this record.
                    transition.fadedIn = true;
                }
            }
            // Camera arrived
            else if (transitionState == TransitionState.OnCameraArrival)
            {
                // Flag transition ended
                transition.transitionEnded = true;

                // Matches always reset the destination on arrival, so it sits exactly at its
                // original pose.
                Boolean reset = true;

                if (transition.flyingStruct.interpolatedCamera)
                {
                    transition.flyingStruct.interpolatedCamera.SetFlying(false);
                }

                if (transition.transitionType == TransitionType.FadingMatch || transition.transitionType == TransitionType.Match)
                {
                    // Makes the destination the only enabled camera and applies its fog. For a
                    // reversed flight, this is the camera that just flew.
                    SetMainCamera(transition.toCamera, reset);
                }
                else if (transition.transitionType == TransitionType.TransformedFadingMatch)
                {
                    SetMainCamera(transition.toCamera, reset);
                }

                // Release 
                if (transition.fader)
                {
                    // The fader is released from flight-driven timing and finishes on its own
                    // timer.
                    transition.fader.freeInterpolation = true;

                    if (transition.fadingStarted)
                    {
                        // Counted as faded in on arrival, even if the fader is still visible.
                        transition.fadedIn = true;
                    }
                }

                // Signal fly ended
                if (transition.flying)
                {
                    transition.flyingEnded = true;
                }

                // Projection matrix fix when ending interpolator (ortho to persp of vice versa)
                if (transition.flyingStruct.fromCamera.GetComponent<Camera>().orthographic != transition.flyingStruct.toCamera.GetComponent<Camera>().orthographic)
                {
                    // Setting the final matrix and then calling ResetProjectionMatrix hands
                    // control back to the camera's own field of view or size settings.
                    transition.flyingStruct.interpolatedCamera.GetComponent<Camera>().projectionMatrix = transition.flyingStruct.toProjectionMatrix;
                    transition.flyingStruct.interpolatedCamera.GetComponent<Camera>().ResetProjectionMatrix();
                }

                // Raised for every arrival, whatever the transition type.
                kService.events.DoCameraChanged(transition.fromCamera, transition.toCamera, CameraChangeMethod.Match, transition.flyingStruct, null);
            }
        }
    }

    /// <summary>
    /// Names the new fader by the current transition count.
    /// </summary>
    public virtual CameraFader CreateCameraFader()
    {
        return CreateCameraFader(transitions.Length);
    }

    /// <summary>
    /// Creates an idle fader: a GUITexture with a CameraFader, placed under k.temporary's object,
    /// off to the side and with zero width and height, so nothing shows until the fader configures
    /// itself.
    /// </summary>
    public virtual CameraFader CreateCameraFader(int index)
    {
        // The index appears in the object's name and is stored on the fader; it is not used as a
        // position in the transitions array.
        GameObject fadeTextureChild = new GameObject("_Fader Texture #" + index);

        // Set components
        fadeTextureChild.AddComponent<GUITexture>();
        fadeTextureChild.AddComponent<CameraFader>();

        // Put into temporary game object so it won't collide
        fadeTextureChild.transform.parent = k.temporary.GetObject().transform;

        // Setup position to invisble area
        fadeTextureChild.transform.localPosition = new Vector3(-100f, -100f, 0f);
        // Zero x and y scale hide the texture until the fader resizes it, for example in
        // AlignToScreen.
        fadeTextureChild.transform.localRotation = Quaternion.identity;

        // Set scale to be zero instead of active? No suprises?
        fadeTextureChild.transform.localScale = new Vector3(0f, 0f, 1f);

        // Assign index before return
        fadeTextureChild.GetComponent<CameraFader>().index = index;

        // Createnew
        return fadeTextureChild.GetComponent<CameraFader>();
    }

    /// <summary>
    /// Callback for a fader that has fully covered the view. Faders not found in the transition
    /// list are ignored.
    /// </summary>
    public virtual void OnFadedOut(CameraFader fader)
    {
        TransitionStruct transition = GetTransition(fader);

        if (transition != null)
        {
            StartCoroutine(DoCameraChange(TransitionState.OnFadedOut, transition));
        }
    }

    /// <summary>
    /// Callback for a fader that has fully cleared. Faders not found in the transition list are
    /// ignored.
    /// </summary>
    public virtual void OnFadedIn(CameraFader fader)
    {
        TransitionStruct transition = GetTransition(fader);

        if (transition != null)
        {
            StartCoroutine(DoCameraChange(TransitionState.OnFadedIn, transition));
        }
    }

    /// <summary>
    /// Arrival is detected in UpdateTransitions, not through this method, which does nothing.
    /// </summary>
    public virtual void OnCameraArrival()
    {
    }

    /// <summary>
    /// Releases and destroys a camera's render texture, then clears the reference so the camera
    /// renders to the screen again.
    /// </summary>
    public virtual void DestroyTargetTexture(kCameraControl cam)
    {
        if (cam && cam.GetComponent<Camera>() && cam.GetComponent<Camera>().targetTexture)
        {
            // Release frees the GPU memory before the texture object is destroyed.
            cam.GetComponent<Camera>().targetTexture.Release();
            DestroyImmediate(cam.GetComponent<Camera>().targetTexture);
            cam.GetComponent<Camera>().targetTexture = null;
        }
    }

    /// <summary>
    /// Applies a camera's fog to the scene's RenderSettings, or the saved scene fog when the camera
    /// does not override. A null value leaves the scene fog unchanged.
    /// </summary>
    public virtual void SetFog(FogStruct fogSettings)
    {
        if (fogSettings != null)
        {
            // Use original values if solid color or texture overriding is disabled
            if (fogSettings.overrideRenderSettings == false)
            {
                // Only the local reference changes; the camera's own settings object is left as it
                // was.
                fogSettings = fogOriginals;
            }

            // Set global render settings
            fogSettings.SetRenderSettings();
        }
    }

    /// <summary>
    /// Looks a record up by its fader reference and returns the oldest match. A null fader matches
    /// the first record that has no fader.
    /// </summary>
    public virtual TransitionStruct GetTransition(CameraFader fader)
    {
        int i;

        for (i = 0; i < transitions.Length; i++)
        {
            if (transitions[i].fader == fader)
            {
                return transitions[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the newest unfinished record between the two cameras, or null.
    /// </summary>
    public virtual TransitionStruct GetTransition(kCameraControl fromCamera, kCameraControl toCamera)
    {
        int i;

        // Scans backwards so the most recent record wins when several exist.
        for (i = transitions.Length - 1; i >= 0; i--)
        {
            if (transitions[i].transitionEnded == false)
            {
                if (transitions[i].fromCamera == fromCamera)
                {
                    if (transitions[i].toCamera == toCamera)
                    {
                        return transitions[i];
                    }
                }
            }
        }

        return null;
    }

    // Private methods

    private Boolean CheckCamerasAttached()
    {
        // An empty list passes this check.
        Boolean retVal = true;

        for (int i = 0; i < cameras.Length; i++)
        {
            // Unity's object truth test also fails for destroyed cameras, not only null slots.
            if (!cameras[i])
            {
                retVal = false;
                break;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Fails on the first repeated GameObject name. The comparison is case-sensitive and untrimmed,
    /// and null slots are skipped.
    /// </summary>
    private Boolean CheckDuplicatedNames()
    {
        Boolean retVal = true;
        String[] names = new String[0];

        // Iterate cameras
        for (int i = 0; i < cameras.Length; i++)
        {
            // Null slots are left to CheckCamerasAttached to report.
            if (cameras[i])
            {
                // Check for duplicates
                if (Array.IndexOf(names, cameras[i].gameObject.name) < 0)
                {
                    // Names are compared exactly, while GetCameraIndex trims them. Two names that
                    // differ only in outer spaces pass this check, but name lookups resolve to the
                    // first of them.
                    names = names.Concat(new String[] { cameras[i].gameObject.name }).ToArray();
                }
                else
                {
                    retVal = false;
                    break;
                }
            }
        }

        return retVal;
    }

    /// <summary>
    /// Coroutine that enables or disables one camera, clears its flying and fading marks, and
    /// optionally disables all others. It then shows or hides the zoom tool according to the
    /// camera's zoom flags.
    /// </summary>
    private IEnumerator SetCameraEnabled(kCameraControl camera, Boolean _enabled, Boolean disableAllElse)
    {
        int i;

        // The flags are cleared even when enabling, so a camera made main mid-flight stops being
        // treated as flying.
        camera.SetEnabled(_enabled);
        camera.SetFlying(false);
        camera.SetFading(false);

        // Other cameras are disabled only after a frame when anaglyph is active, which gives the
        // eye cameras a frame before the switch.
        if (disableAllElse)
        {
            // Outside anaglyph mode, no yield happens, so the whole coroutine runs within the
            // StartCoroutine call.
            if (kService.anaglyph.activated)
            {
                yield return new WaitForEndOfFrame();
            }

            for (i = 0; i < cameras.Length; i++)
            {
                // Only enabled controllers are turned off.
                if (cameras[i] != camera)
                {
                    if (cameras[i].enabled)
                    {
                        cameras[i].SetEnabled(false);
                    }
                }

                // Every camera, including the chosen one, has its flying and fading marks cleared.
                cameras[i].SetFlying(false);
                cameras[i].SetFading(false);
            }
        }

        // Hide zoom tool if needed
        if (kGlobals.zoomVisible)
        {
            // The zoom tool stays available if any of the three zoom flags is set.
            if (camera.HasFlag(CameraFlag.PositionZoomable) || camera.HasFlag(CameraFlag.FieldOfViewZoomable) || camera.HasFlag(CameraFlag.OrthographicZoomable))
            {
                // Enable for compatible cameras
                kService.zoom.SetEnabled(true);
            }
            else
            {
                // Hide from the column
                kService.zoom.SetEnabled(false);

                // And zoom bar too if some pan is active
                kService.zoomBar.HideImmediate();
            }
        }
    }

    /// <summary>
    /// Makes a camera the sole active one, updates both indices and applies its fog. Used when a
    /// switch or flight completes.
    /// </summary>
    private void SetMainCamera(kCameraControl camera, Boolean reset)
    {
        if (reset)
        {
            // Resetting before enabling means the camera is first seen in its original pose.
            camera.ResetCamera();
        }

        // In VR headset mode, the camera is disabled instead of enabled. The other cameras are
        // still disabled and the index and fog still follow it.
        StartCoroutine(SetCameraEnabled(camera, !kGlobals.vrHeadsetMode, true));

        // Both indices are set together, so Update sees no pending request.
        cameraIndex = GetCameraIndex(camera);
        lastCameraIndex = cameraIndex;

        // Fog is applied right away, even if the enabling coroutine waits a frame.
        SetFog(camera.fogSettings);
    }

    /// <summary>
    /// Snapshots the scene fog. SetFog and CreateFlyingStruct use it for cameras that don't
    /// override fog, so it must be taken before any camera changes RenderSettings.
    /// </summary>
    private void StoreFogOriginals()
    {
        // fogMode is saved but not blended by InterpolateFog.
        fogOriginals.fog = RenderSettings.fog;
        fogOriginals.fogColor = RenderSettings.fogColor;
        fogOriginals.fogMode = RenderSettings.fogMode;
        fogOriginals.fogDensity = RenderSettings.fogDensity;
        fogOriginals.linearFogStart = RenderSettings.fogStartDistance;
        fogOriginals.linearFogEnd = RenderSettings.fogEndDistance;
    }

    /// <summary>
    /// Returns the layers, in ascending order, that no renderer in the scene is on and no camera in
    /// this object's root hierarchy renders, skipping cameras that render every layer. Layer 3 is
    /// never returned.
    /// </summary>
    public virtual int[] GetUnrenderedLayers()
    {
        int i;
        int j;
        // Only objects with renderers count here, unlike ClearUnusedLayers, which counts every
        // Transform.
        Renderer[] renderers = FindObjectsOfType<Renderer>();
        int[] layersUsedInScene = new int[0];

        // Get rendering layers
        for (i = 0; i < renderers.Length; i++)
        {
            // Keeps each layer once, in the order first found.
            if (Array.IndexOf(layersUsedInScene, renderers[i].gameObject.layer) < 0)
            {
                layersUsedInScene = layersUsedInScene.Concat(new int[] { renderers[i].gameObject.layer }).ToArray();
            }
        }

        int[] retVal = new int[] { };

        // Get all cameras in the scene as array
        Camera[] cameras = new Camera[0];
        // Walks up to the top of this object's hierarchy. Only cameras under that root are
        // considered.
        Transform objectParent = this.transform;
        while (objectParent.parent)
        {
            objectParent = objectParent.parent;
        }

        if (objectParent != null)
        {
            // The true argument includes inactive children, so disabled cameras still count as
            // using their layers.
            Camera[] cameraScripts = objectParent.gameObject.GetComponentsInChildren<Camera>(true);

            // Add all cameras but fixed cameras ( -1 culling mask )
            foreach (Camera cameraScript in cameraScripts)
            {
                // A mask of -1 renders everything and would make every layer look used.
                if (cameraScript.cullingMask != -1)
                {
                    cameras = cameras.Concat(new Camera[] { cameraScript }).ToArray();
                }
            }
        }

        // Loop through all layers
        for (i = 0; i < 32; i++)
        {
            // Example: if the cameras render layers 0 to 4 and renderers use layer 8, then layers
            // 0 to 4 and 8 are excluded, 3 is skipped by rule, and 5 to 7 and 9 to 31 are
            // returned.
            Boolean layerUnused = true;

            // Loop through cameras
            for (j = 0; j < cameras.Length; j++)
            {
                // A layer counts as used as soon as any considered camera renders it.
                if (IsLayerOnLayerMask(i, cameras[j].cullingMask))
                {
                    layerUnused = false;
                    break;
                }
            }

            // Layer is in use by some rendering object
            if (layerUnused == true && Array.IndexOf(layersUsedInScene, i) > -1)
            {
                // A layer with a renderer counts as used even if no camera shows it.
                layerUnused = false;
            }

            // Add if not in use
            if (layerUnused == true && i != 3)
            {
                // Layer 3 is left out, the same layer Start removes from every camera mask.
                retVal = retVal.Concat(new int[] { i }).ToArray();
            }
        }

        return retVal;

    }
    /// <summary>
    /// Linear membership test; an empty array gives false.
    /// </summary>
    public virtual Boolean IsIntInArray(int num, int[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (num == array[i])
            {
                return true;
            }
        }

        return false;
    }

    

    /// <summary>
    /// Creates a camera that draws only fader layers on top of everything. It sits under
    /// k.temporary's object, far below the scene and looking straight down. Callers must store the
    /// result; this method does not assign the faderRenderCamera field.
    /// </summary>
    public virtual Camera GetFaderRenderCamera()
    {
        int i;
        // The local GameObject shadows the faderRenderCamera field.
        GameObject faderRenderCamera = new GameObject("Fader Render Camera");
        faderRenderCamera.transform.parent = k.temporary.GetObject().transform;
        faderRenderCamera.transform.localPosition = Vector3.zero;
        // The later assignment overrides the zero position set just before it.
        faderRenderCamera.transform.localPosition = new Vector3(0f, -10000f, 0f);
        // Pitching down 90 degrees while placed far below the scene keeps scene geometry out of
        // its view.
        faderRenderCamera.transform.localEulerAngles = new Vector3(90f, 0f, 0f);

        faderRenderCamera.AddComponent<Camera>();
        faderRenderCamera.AddComponent<GUILayer>();

        Camera faderRenderCameraScript = faderRenderCamera.GetComponent<Camera>();
        faderRenderCameraScript = faderRenderCamera.GetComponent<Camera>();

        // First not used layer will be used as culling mask
        faderRenderCameraScript.cullingMask = (1 << GetFirstUnrenderedLayer());
        // Clearing only depth keeps the image from the cameras below, so faders draw over it.
        faderRenderCameraScript.clearFlags = CameraClearFlags.Depth;
        faderRenderCameraScript.nearClipPlane = 0.3f;
        // The 0.01-unit clipping slice keeps almost nothing in 3D space within view.
        faderRenderCameraScript.farClipPlane = 0.31f;

        // Find top render camera
        float maxDepth = 0;
        // Searches every camera in the scene, managed or not, for the highest depth.
        Camera[] cameras = FindObjectsOfType<Camera>();
        for (i = 0; i < cameras.Length; i++)
        {
            maxDepth = Mathf.Max(maxDepth, cameras[i].depth);
        }

        // The depth is at least 90, so the result is at least 90.1. Example: a highest depth of 5
        // gives 90.1, and 120 gives 120.1.
        maxDepth = Mathf.Max(maxDepth, 90f);

        faderRenderCameraScript.depth = maxDepth + 0.1f;

        return faderRenderCameraScript;
    }

    /// <summary>
    /// Returns the lowest layer found free by GetUnrenderedLayers, or 2 when none is free.
    /// </summary>
    public virtual int GetFirstUnrenderedLayer()
    {
        if (unrenderedLayers.Length > 0)
        {
            return unrenderedLayers[0];
        }
        else
        {
            // Used when no free layer exists in unrenderedLayers.
            return 2; // first reserved layer
        }
    }

    /// <summary>
    /// Does nothing with the screen-resize parameters.
    /// </summary>
    public virtual void OnScreenResize(object[] _params)
    {
    }

    /// <summary>
    /// Lazily creates one shared helper transform, attached through k.temporary, and returns the
    /// same one on later calls.
    /// </summary>
    public virtual Transform GetUnconstrainedTransform()
    {
        // Unity's null check also recreates the transform after it has been destroyed.
        if (unconstrainedTransform == null)
        {
            unconstrainedTransform = new GameObject("unconstrainedTransform").transform;

            // Attaching keeps it with the other temporary objects, not at the scene root.
            k.temporary.Attach(unconstrainedTransform);
        }
        return unconstrainedTransform;
    }

    /// <summary>
    /// Keeps the change lock on while a transition runs and for cameraChangeLockDelay seconds after
    /// the last one ends. Called once per frame from Update after UpdateTransitions.
    /// </summary>
    public void UpdateCameraChangeLockTimer() {
        // Any unfinished flight or fade counts as in transition, including layer-mask fades.
        currentCameraInTransition = GetCurrentTransition() != null;

        // The countdown pauses while a transition is running, so back-to-back transitions keep the
        // lock on.
        if (cameraChangeLockTimer>0 && !currentCameraInTransition)
            cameraChangeLockTimer -= Time.deltaTime;

        // The lock clears only once the timer has gone below zero. Example: 0.11 s at 0.02 s per
        // frame clears after six frames.
        if (cameraChangeLock && cameraChangeLockTimer < 0) {
            cameraChangeLock = false;
            cameraChangeLockTimer = 0;
            waitingForTransitionEnd = false;
        }

        // Only edges matter: the start of a transition takes the lock, and the end of one arms the
        // timer.
        if (currentCameraInTransition != lastCurrentCameraInTransition) {
            if (!currentCameraInTransition) {
                // The timer is only armed when the lock was taken by a transition start.
                if (waitingForTransitionEnd) {                      
                    // Reloading the full delay on every end means a quick new transition restarts
                    // the wait.
                    cameraChangeLockTimer = cameraChangeLockDelay;
                }
            }
            else
            {
                // Taken on the frame a transition starts; IsCameraChangeLockActive reports true
                // from then on.
                cameraChangeLock = true;
                if (cameraChangeLock)
                    waitingForTransitionEnd = true;
            }
            lastCurrentCameraInTransition = currentCameraInTransition;
        }
    }

    /// <summary>
    /// True from the start of a transition until its release delay has passed.
    /// </summary>
    public Boolean IsCameraChangeLockActive() {
        return cameraChangeLock;
    }
}
