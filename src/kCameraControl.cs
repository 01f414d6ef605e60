/*
 * Base camera component that snapshots a camera's starting state and keeps linked systems in step
 * with it. Awake caches the Camera and stores two snapshots: originals, which Update keeps
 * following as field of view, culling mask and shadow distance change outside flights, and
 * permanentOriginals, which changes only on request. It then disables itself until SetEnabled is
 * called. Update copies property changes to the anaglyph service's eye cameras when this camera is
 * its reference and eases a yaw offset toward a side window. Render callbacks draw a background
 * and swap in per-camera fog, and UpdateZoomOverflow fires events when zoom passes its limits.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class kCameraControl : kModifiedInput
{
    public AnaglyphStruct anaglyphSettings = new AnaglyphStruct();
    public Texture2D backgroundTexture;
    public bool customChange = false;
    public bool freezed = false;
    public FadingMethod fadingMethod;
    public Color fadingColor = Color.black;
    public Texture2D fadingTexture;
    public float fadingSpeed = 1f;
    public FlyingInterpolation flyingInterpolation;
    public FlyingMethod flyingMethod = FlyingMethod.LookAtTarget;
    public bool flyingReversed = false;
    public float flyingSpeed = 10f;
    public FlyingThresholdStruct flyingThreshold = new FlyingThresholdStruct();
    public FogStruct fogSettings = new FogStruct();
    public Transform target;
    public bool resetOnChange = true;
    public float shadowDistance = 300f;
    public bool looksAtTargetInEditorMode = true;
    [HideInInspector]
    public Vector3 directionUp = Vector3.up;

    // overridable indirect parameters
    protected CameraFlag[] flags = new CameraFlag[0];
    /// <summary>
    /// ResetCamera restores from this snapshot. Update overwrites its field of view, orthographic
    /// size, culling mask and shadow distance when these change outside a flight.
    /// </summary>
    protected CameraOriginalsStruct originals = new CameraOriginalsStruct();
    /// <summary>
    /// Changes only through UpdateCameraPermanentOriginals or SetPermanentOriginals. OnSetAnaglyph
    /// restores its field of view when stereo is turned off in VR.
    /// </summary>
    protected CameraOriginalsStruct permanentOriginals = new CameraOriginalsStruct();
    protected Material anaglyphMaterial = null;
    protected Material contrastMaterial = null;
    protected Material fadingMaterial;
    protected bool isFlying = false;
    protected bool isFading = false;
    protected bool isClearAlpha = false;
    /// <summary>
    /// Last-seen values that Update compares with the camera every frame to detect changes made
    /// from outside.
    /// </summary>
    protected int lastCullingMask;
    protected float lastFieldOfView;
    protected FogStruct lastFogSettings = new FogStruct();
    protected RenderingPath lastRenderingPath;
    protected float lastShadowDistance = 300f;
    protected float lastOrthographicSize;
    protected Texture2D lastBackgroundTexture;
    protected bool freeTouch = false;
    protected bool freeTouchBegan = false;
    protected bool lastClickOrTouch = false;
    protected Quaternion lastRotation = Quaternion.identity;
    protected bool clickOrTouch = false;

    // overflow-related

    protected bool freeInput = false;
    protected float currentFullDistance;
    /// <summary>
    /// Overflow progress reaches 1 once the value is past a limit by this fraction of the current
    /// range: with limits 2 and 12, that distance is 3 units.
    /// </summary>
    protected float overflowTriggerScale = 0.30f; // 30% of zoom range
    /// <summary>
    /// A value within this fraction of the original range from a limit counts as being at that
    /// limit: with an original range of 10, that means within 0.2.
    /// </summary>
    protected float zoomRangeEpsilon = 0.02f; // 2% of zoom range
    /// <summary>
    /// Set only by a call made without click or touch while at a limit. It is cleared in the middle
    /// range or when overflow is 0, and overflow events need it set.
    /// </summary>
    protected bool overflowReady = false;
    protected float overflowProgress;
    protected GameObject overflowMinEvent = null;
    protected GameObject overflowMaxEvent = null;

    protected Transform cameraInputTransform;
    protected bool usingCameraInputTransform;
    protected bool forceUsingCameraInputTransform = false;
    protected Transform unconstrainedTransform;
    protected float viewSize = 1f;

    protected float vrFieldOfView;

    /// <summary>
    /// OnPreRender saves the global fog into these fields and OnPostRender writes it back around
    /// this camera's own fog.
    /// </summary>
    protected Color globalFogColor = new Color(0.5f, 0.5f, 0.5f);
    protected FogMode globalFogMode = FogMode.ExponentialSquared;
    protected float globalFogDensity = 0.01f;
    protected float globalLinearFogEnd = 300f;
    protected bool globalFog;
    protected float globalLinearFogStart = 0f;

    protected Camera cameraComponent;
    protected GUILayer m_GUILayer;
    protected Rigidbody m_rigidbody;
    protected kCustomWindow cameraAngleOffsetWindow;
    protected Rect cameraAngleOffsetWindowRect = new Rect();
    protected Vector3 cameraAngleOffsetDesiredEuler = new Vector3();
    protected Vector3 cameraAngleOffsetEuler = new Vector3();
    protected float cameraAngleOffsetDirection;
    protected bool inputEnabled = true;
    protected bool toggleOffsetEnabled = false;
    protected bool toggleOffsetByWindow = true;
    protected Material mat;

    protected CameraViewStruct cameraViewPortrait = null;
    protected CameraViewStruct cameraViewLandscape = null;

    /// <summary>
    /// Set from the transform in Awake and from the original snapshot in ResetCamera; this class
    /// updates them nowhere else.
    /// </summary>
    protected Vector3 currentPosition;
    protected Quaternion currentRotation;

    // implementation
    public virtual void Awake()
    {   
        cameraComponent = GetComponent<Camera>();

        // detect changed parameters
        lastFieldOfView = cameraComponent.fieldOfView;
        lastRenderingPath = cameraComponent.actualRenderingPath;
        lastOrthographicSize = cameraComponent.orthographicSize;
        lastCullingMask = cameraComponent.cullingMask;
        lastBackgroundTexture = backgroundTexture;
        lastShadowDistance = shadowDistance;

        // initialize stuffs
        UpdateFogSettings();
        if (k.anaglyph)
        {
            k.anaglyph.SetFocalPointDistance(this);
        };
        // initialize fog settings
        if (!fogSettings.overrideRenderSettings)
        {
            // Without an override, the scene's current fog is copied in and the override is turned
            // on. lastFogSettings was cached before this step, so the first Update sees a
            // difference and applies these values through UseFogSettings.
            fogSettings.overrideRenderSettings = true;
            fogSettings.fog = RenderSettings.fog;
            fogSettings.fogColor = RenderSettings.fogColor;
            fogSettings.fogMode = RenderSettings.fogMode;
            fogSettings.fogDensity = RenderSettings.fogDensity;
            fogSettings.linearFogStart = RenderSettings.fogStartDistance;
            fogSettings.linearFogEnd = RenderSettings.fogEndDistance;
        }

        // Both snapshots start identical; their target part is stored only when a target is set.
        StoreCameraOriginals(originals);
        StoreCameraOriginals(permanentOriginals);
        if (target)
        {
            StoreTargetOriginals(originals);
            StoreTargetOriginals(permanentOriginals);
        }
        ResetInputAxes();

        m_rigidbody = GetComponent<Rigidbody>();
        if (m_rigidbody)
        {
            m_rigidbody.freezeRotation = true;
        }

        // The component and its Camera both start disabled, and SetEnabled(true) turns them on
        // together.
        enabled = false;
        cameraComponent.enabled = false;

        if (k.cameraManager != null)
        {
            unconstrainedTransform = k.cameraManager.GetUnconstrainedTransform();
        }

        currentPosition = transform.position;
        currentRotation = transform.rotation;
    }

    public virtual void UpdateFogSettings()
    {
        fogSettings.CopyTo(lastFogSettings);
    }

    public virtual void UseFogSettings()
    {
        // initialize fog settings
        if (fogSettings.overrideRenderSettings)
        {
            fogSettings.SetRenderSettings();
        }
    }

    public virtual void Start()
    {
        // The contrast material is fetched and the fading material created only inside this check.
        // Without the anaglyph service, both effects in OnPostRender stay off because their
        // materials are null.
        if (kService.anaglyph)
        {
            anaglyphMaterial = kService.anaglyph.GetMaterial();
            contrastMaterial = kService.contrast.GetMaterial();
            fadingMaterial = new Material(Shader.Find("Hidden/RENDERNET/ClearAlpha"));
        }
    }

    public Camera GetCameraComponent()
    {
        return cameraComponent;
    }

    public GUILayer GetGUILayer()
    {
        return m_GUILayer;
    }

    public virtual void SetPosition(Vector3 position)
    {
        transform.position = position;
    }

    /// <summary>
    /// The base camera has no zoom: GetZoom reports 0 and SetZoom does nothing.
    /// </summary>
    public virtual float GetZoom()
    {
        return 0; // 0% zoom by default
    }

    public virtual void SetZoom(float _zoom)
    {
    }

    public virtual void Update()
    {
        // Loads once, and only for a GameObject named "Loader Camera"; OnPreRender draws the
        // background texture through it.
        if (kUtils.StringsEqual(gameObject.name, "Loader Camera") && mat == null)
        {
            mat = (Material) Resources.Load("Materials/loaderCameraMaterial", typeof(Material));
        }

        // auto-detect camera input transform
        if (k.globals != null && k.anaglyph != null)
        {
            // True when VR is visible and stereo is active, or when forced. It is left unchanged
            // while k.globals or k.anaglyph is missing.
            usingCameraInputTransform = kGlobals.vrVisible && k.anaglyph.activated;

            if (forceUsingCameraInputTransform)
            {
                usingCameraInputTransform = true;
            }
        }

        // During a flight these three properties are not compared and their last-seen values stay
        // put, so changes made during the flight are detected once it ends.
        if (!isFlying)
        {
            // monitor field of view change
            if (lastFieldOfView != cameraComponent.fieldOfView)
            {
                // update anaglyph's cameras
                if (kService.anaglyph && kService.anaglyph.activated && kService.anaglyph.GetReferenceCamera() == this)
                {
                    kService.anaglyph.GetLeftCamera().fieldOfView = cameraComponent.fieldOfView;
                    kService.anaglyph.GetRightCamera().fieldOfView = cameraComponent.fieldOfView;
                }

                // With FieldOfViewZoomable set, a field-of-view change counts as zoom and leaves
                // the original value alone. Without it, the new value becomes the original.
                // OrthographicZoomable works the same way for orthographic size below.
                if (!HasFlag(CameraFlag.FieldOfViewZoomable))
                {
                    originals.fieldOfView = cameraComponent.fieldOfView;
                }

                lastFieldOfView = cameraComponent.fieldOfView;
            }

            // monitor orthographic size change
            if (lastOrthographicSize != cameraComponent.orthographicSize)
            {
                if (!HasFlag(CameraFlag.OrthographicZoomable))
                {
                    originals.orthographicSize = cameraComponent.orthographicSize;
                }

                lastOrthographicSize = cameraComponent.orthographicSize;
            }

            // monitor culling mask change
            if (lastCullingMask != cameraComponent.cullingMask)
            {
                // update anaglyph's cameras
                if (kService.anaglyph && kService.anaglyph.activated && kService.anaglyph.GetReferenceCamera() == this)
                {
                    kService.anaglyph.GetLeftCamera().cullingMask = cameraComponent.cullingMask;
                    kService.anaglyph.GetRightCamera().cullingMask = cameraComponent.cullingMask;
                }

                // Culling mask changes always become the original value.
                originals.cullingMask = cameraComponent.cullingMask;
                lastCullingMask = cameraComponent.cullingMask;
            }
        }

        // monitor rendering path change
        if (lastRenderingPath != cameraComponent.renderingPath)
        {
            // update anaglyph's cameras
            if (kService.anaglyph && kService.anaglyph.activated && kService.anaglyph.GetReferenceCamera() == this)
            {
                kService.anaglyph.GetLeftCamera().renderingPath = cameraComponent.renderingPath;
                kService.anaglyph.GetRightCamera().renderingPath = cameraComponent.renderingPath;
            }

            lastRenderingPath = cameraComponent.renderingPath;
        }

        // monitor background texture change
        if (lastBackgroundTexture != backgroundTexture)
        {
            // update anaglyph's backgound texture
            if (kService.anaglyph && kService.anaglyph.activated && kService.anaglyph.GetReferenceCamera() == this)
            {
                kService.anaglyph.SetBackgroundTexture(backgroundTexture);
            }

            lastBackgroundTexture = backgroundTexture;
        }

        // CompareTo is true only when every fog field matches, so any edit is cached and applied.
        if (!lastFogSettings.CompareTo(fogSettings))
        {
            // update cached fog settings
            UpdateFogSettings();
            // update current fog information with new fog settings
            UseFogSettings();
        }

        // QualitySettings follows every change, but the original value is updated only outside a
        // flight.
        if (lastShadowDistance != shadowDistance)
        {
            lastShadowDistance = shadowDistance;

            SetShadowDistance(shadowDistance);

            if (!isFlying)
            {
                originals.shadowDistance = shadowDistance;
            }
        }

        if (!kGlobals.vr)
        {
            UpdateCameraAngleOffset();
        }
    }

    /// <summary>
    /// Timing of the offset transition. The start is Time.time when the side window toggles and 0
    /// when no transition is running; the length is one second.
    /// </summary>
    private float cameraAngleOffsetEulerInterpolationStart;
    private float cameraAngleOffsetEulerInterpolationEnd;
    private float cameraAngleOffsetEulerInterpolationLength = 1.0f;
    private float cameraAngleOffsetEulerInterpolation;
    private bool lastToggleOffsetEnabled = false;
    private Vector3 cameraAngleOffsetEulerFrom;
    private kPage cameraAngleOffsetPage;

    public virtual void SetCameraAngleOffsetWindow (kCustomWindow _cameraAngleOffsetWindow)
    {
        cameraAngleOffsetWindow = _cameraAngleOffsetWindow;
    }

    public virtual void SetCameraAngleOffsetPage (kPage _cameraAngleOffsetPage)
    {
        cameraAngleOffsetPage = _cameraAngleOffsetPage;
    }

    public virtual Vector3 GetCameraAngleOffsetDesiredEuler()
    {
        return cameraAngleOffsetDesiredEuler;
    }

    public virtual Vector3 GetCameraAngleOffsetEuler()
    {
        return cameraAngleOffsetEuler;
    }

    /// <summary>
    /// Multiplies on the right, so the offset turns about the camera's own axes. Each call turns
    /// the camera further, so it belongs on a freshly computed rotation. It is skipped during a
    /// flight.
    /// </summary>
    public virtual void ApplyCameraAngleOffset()
    {
        if (!isFlying)
        {
            ApplyCameraAngleOffset(cameraAngleOffsetEuler);
        }
    }

    /// <summary>
    /// Drops the window reference but keeps the page; both angles go to zero at once.
    /// </summary>
    public virtual void ResetCameraAngleOffset()
    {
        cameraAngleOffsetWindow = null;
        cameraAngleOffsetEuler = Vector3.zero;
        cameraAngleOffsetDesiredEuler = Vector3.zero;
    }

    public virtual void ApplyCameraAngleOffset(Vector3 _cameraAngleOffsetEuler)
    {
        transform.rotation = transform.rotation * Quaternion.Euler(_cameraAngleOffsetEuler);
    }

    public virtual void UpdateCameraAngleOffset()
    {
        UpdateCameraAngleOffset(true);
    }

    /// <summary>
    /// The page sets the state first, and a window, when set, overrides it; with neither, the
    /// offset is off and its target is zero. When on, the window centre against the screen centre
    /// picks the side, and the yaw is fieldOfView / Screen.width × window width × 0.75. A 480-wide
    /// window on the right of a 1920 screen at 60 degrees gives 11.25. Nothing happens while
    /// toggleOffsetByWindow is false.
    /// </summary>
    public virtual void UpdateCameraAngleOffset(bool interpolate)
    {
        if (toggleOffsetByWindow)
        {
            if (cameraAngleOffsetPage != null)
            {
                cameraAngleOffsetWindowRect = cameraAngleOffsetPage.GetRect();
                toggleOffsetEnabled = cameraAngleOffsetPage.enabled;
            }
            else
            {
                toggleOffsetEnabled = false;
            }

            if (cameraAngleOffsetWindow != null)
            {
                toggleOffsetEnabled = cameraAngleOffsetWindow.enabled;
                cameraAngleOffsetWindowRect = cameraAngleOffsetWindow.GetWindowRect();
            }

            if (!toggleOffsetEnabled)
            {
                cameraAngleOffsetWindowRect = new Rect(0, 0, 0, 0);
                cameraAngleOffsetDesiredEuler = Vector3.zero;
            }

            if (toggleOffsetEnabled != lastToggleOffsetEnabled)
            {
                cameraAngleOffsetEulerInterpolationStart = Time.time;
                cameraAngleOffsetEulerInterpolationEnd = Time.time + cameraAngleOffsetEulerInterpolationLength;
                lastToggleOffsetEnabled = toggleOffsetEnabled;
            }

            if (toggleOffsetEnabled)
            {
                // determine camera angle offset direction
                if (cameraAngleOffsetWindowRect.x + cameraAngleOffsetWindowRect.width * 0.5 < Screen.width * 0.5)
                {
                    cameraAngleOffsetDirection = -1;
                }
                else
                {
                    cameraAngleOffsetDirection = 1;
                }

                cameraAngleOffsetDesiredEuler.y = GetComponent<Camera>().fieldOfView / Screen.width * cameraAngleOffsetWindowRect.width * cameraAngleOffsetDirection * 0.75f;
            }

            // Each frame lerps from the current angle by elapsed/length, so the approach is faster
            // than linear and snaps to the target once the second is over. While no transition
            // runs, the factor is 0, so a changed target, such as a resized window, waits for the
            // next toggle.
            if (interpolate)
            {
                cameraAngleOffsetEulerInterpolation = 0;

                if (cameraAngleOffsetEulerInterpolationStart > 0)
                {
                    if (Time.time < cameraAngleOffsetEulerInterpolationEnd)
                    {
                        cameraAngleOffsetEulerInterpolation = (Time.time - cameraAngleOffsetEulerInterpolationStart) / (cameraAngleOffsetEulerInterpolationEnd - cameraAngleOffsetEulerInterpolationStart);
                    }
                    else
                    {
                        cameraAngleOffsetEulerInterpolationStart = 0;
                        cameraAngleOffsetEulerInterpolation = 1;
                    }
                }

                cameraAngleOffsetEuler = Vector3.Lerp(cameraAngleOffsetEuler, cameraAngleOffsetDesiredEuler, cameraAngleOffsetEulerInterpolation);
            }
            else
            {
                cameraAngleOffsetEuler = cameraAngleOffsetDesiredEuler;
            }
        }
    }

    /// <summary>
    /// Looks up the unconstrained transform only when an input transform is set and none is cached.
    /// </summary>
    public virtual void UpdateCameraInputTransform()
    {
        if (cameraInputTransform != null && unconstrainedTransform == null)
        {
            unconstrainedTransform = k.cameraManager.GetUnconstrainedTransform();
        }
    }

    /// <summary>
    /// Ends any flight or fade and puts the camera and target back to the originals snapshot,
    /// including fog, clip planes and stereo values.
    /// </summary>
    public virtual void ResetCamera()
    {
        isFlying = false;
        isFading = false;

        ResetInputAxes();
        RestoreCameraOriginals(originals);
        if (target)
        {
            RestoreTargetOriginals(originals);
        }
        currentPosition = originals.cameraTransform.position;
        currentRotation = originals.cameraTransform.rotation;
    }

    public virtual void SetInputEnabled(bool _enabled)
    {
        inputEnabled = _enabled;
    }

    /// <summary>
    /// Enabling attaches the active anaglyph service to this camera and reapplies the shadow
    /// distance. Disabling detaches it and resets the camera to its originals.
    /// </summary>
    public override void SetEnabled(bool _enabled)
    {
        base.SetEnabled(_enabled);
        this.cameraComponent.enabled = _enabled;

        if (enabled)
        {
            if (kService.anaglyph && kService.anaglyph.activated)
            {
                kService.anaglyph.AttachToCamera(this, true);
            }

            SetShadowDistance(shadowDistance);
        }
        else
        {
            if (kService.anaglyph && kService.anaglyph.activated)
            {
                kService.anaglyph.DetachFromCamera(true);
            }

            ResetCamera();
        }
    }

    public virtual bool IsEnabled()
    {
        return enabled && this.cameraComponent.enabled;
    }

    /// <summary>
    /// Stores a copy, so later edits to the passed view do not reach this camera; the copy still
    /// refers to the same camera control.
    /// </summary>
    public virtual void SetCameraViewPortrait(CameraViewStruct cameraViewStruct)
    {
        cameraViewPortrait = new CameraViewStruct(cameraViewStruct);
    }

    public virtual void SetCameraViewLandscape(CameraViewStruct cameraViewStruct)
    {
        cameraViewLandscape = new CameraViewStruct(cameraViewStruct);
    }

    public virtual void ApplyCameraViewPortrait()
    {
        if (cameraViewPortrait != null)
        {
            cameraViewPortrait.Apply();
        }
    }

    public virtual void ApplyCameraViewLandscape()
    {
        if (cameraViewLandscape != null)
        {
            cameraViewLandscape.Apply();
        }
    }

    /// <summary>
    /// While flying, Update stops feeding camera changes into originals and ApplyCameraAngleOffset
    /// does nothing.
    /// </summary>
    public virtual void SetFlying(bool flying)
    {
        isFlying = flying;
    }

    public virtual bool IsFlying()
    {
        return isFlying;
    }

    public virtual void SetFading(bool fading)
    {
        isFading = fading;
    }

    public virtual bool IsFading()
    {
        return isFading;
    }

    public virtual void SetClearAlpha(bool clear)
    {
        isClearAlpha = clear;
    }

    public virtual bool IsClearAlpha()
    {
        return isClearAlpha;
    }

    public virtual Vector3 GetCurrentPosition()
    {
        return currentPosition;
    }

    public virtual Quaternion GetCurrentRotation()
    {
        return currentRotation;
    }

    public virtual float GetViewSize()
    {
        return viewSize;
    }

    public virtual void SetViewSize(float _viewSize)
    {
        viewSize = _viewSize;
    }

    /// <summary>
    /// Stores a copy of the passed snapshot, whose nested records are copied too.
    /// </summary>
    public virtual void SetOriginals(CameraOriginalsStruct _originals)
    {
        originals = new CameraOriginalsStruct (_originals);
    }

    /// <summary>
    /// Returns the stored object itself, so a caller's edits change this camera's snapshot.
    /// </summary>
    public virtual CameraOriginalsStruct GetOriginals()
    {
        return originals;
    }

    /// <summary>
    /// In VR, both field-of-view getters return vrFieldOfView instead of a camera value.
    /// </summary>
    public virtual float GetFieldOfView()
    {
        if (kGlobals.vr)
        {
            return vrFieldOfView;
        }

        return cameraComponent.fieldOfView;
    }

    public virtual float GetOriginalFieldOfView()
    {
        if (kGlobals.vr)
        {
            return vrFieldOfView;
        }

        return originals.fieldOfView;
    }

    public virtual Vector3 GetOriginalPosition()
    {
        return originals.cameraTransform.position;
    }

    public virtual Quaternion GetOriginalRotation()
    {
        return originals.cameraTransform.rotation;
    }

    public virtual float GetOriginalOrthographicSize()
    {
        return originals.orthographicSize;
    }

    /// <summary>
    /// Orthographic cameras return their own size. Perspective cameras return the half height of
    /// the view at the target's distance, or at the far plane without a target: with a field of
    /// view of 60 and a target 10 away, tan 30° × 10 ≈ 5.77.
    /// </summary>
    public virtual float GetOrthographicSize()
    {
        float distance = 0;

        // orthographic camera
        if (cameraComponent.orthographic)
        {
            return cameraComponent.orthographicSize;
        }

        // perspective camera
        if (target)
        {
            distance = Vector3.Distance(transform.position, target.position);
        }
        else
        {
            distance = cameraComponent.farClipPlane;
        }

        return 2.0f * Mathf.Tan(cameraComponent.fieldOfView * 0.5f * Mathf.PI / 180.0f) * distance * 0.5f;
    }

    public virtual Vector3 GetOriginalTargetPosition()
    {
        return originals.targetTransform.position;
    }

    public virtual void SetPermanentOriginals(CameraOriginalsStruct _originals)
    {
        permanentOriginals = new CameraOriginalsStruct (_originals);
    }

    public virtual CameraOriginalsStruct GetPermanentOriginals()
    {
        return permanentOriginals;
    }

    /// <summary>
    /// Returns the lowest set bit of the culling mask, or -1 for an empty mask; a mask of binary
    /// 10100 gives 2.
    /// </summary>
    public virtual int GetFirstCullingLayer()
    {
        int firstLayer = -1;

        for (int i = 0; i < 32; i++)
        {
            if (((cameraComponent.cullingMask >> i) & 1) == 1)
            {
                firstLayer = i;
                break;
            }
        }

        return firstLayer;
    }

    public virtual Vector3 GetUpdatedPosition()
    {
        return transform.position;
    }

    public virtual Quaternion GetUpdatedRotation()
    {
        return transform.rotation;
    }

    public virtual Vector3 GetUpdatedOriginalPosition()
    {
        return GetOriginalPosition();
    }

    public virtual Quaternion GetUpdatedOriginalRotation()
    {
        return GetOriginalRotation();
    }

    /// <summary>
    /// Fetched from the camera manager on first use when no transform was stored earlier.
    /// </summary>
    public virtual Transform GetUnconstrainedTransform()
    {
        if (unconstrainedTransform == null)
        {
            unconstrainedTransform = k.cameraManager.GetUnconstrainedTransform();
        }

        return unconstrainedTransform;
    }

    /// <summary>
    /// These refresh one snapshot from the current state: permanentOriginals, originals, or only
    /// the target part of originals.
    /// </summary>
    public virtual void UpdateCameraPermanentOriginals()
    {
        StoreCameraOriginals(permanentOriginals);
    }

    public virtual void UpdateCameraOriginals()
    {
        StoreCameraOriginals(originals);
    }

    public virtual void UpdateTargetOriginals()
    {
        StoreTargetOriginals(originals);
    }

    public virtual void UpdateDesiredVariables()
    {
    }

    /// <summary>
    /// In VR, ContinuousUpdate always counts as set, whatever the array holds.
    /// </summary>
    public virtual bool HasFlag(CameraFlag flag)
    {
        if (kGlobals.vr && flag == CameraFlag.ContinuousUpdate)
        {
            return true;
        }

        return (System.Array.IndexOf(flags, flag) > -1);
    }

    /// <summary>
    /// Linear search of any array; returns false for an empty array.
    /// </summary>
    public virtual bool IsFlagInArray(CameraFlag flag, CameraFlag[] array)
    {
        int i = 0;

        for (i = 0; i < array.Length; i++)
        {
            if (array[i] == flag)
            {
                return true;
            }
        }

        return false;
    }

    public virtual string GetName()
    {
        return gameObject.name;
    }

    // implementation
    protected virtual void StoreCameraOriginals(CameraOriginalsStruct _struct)
    {
        _struct.SetCameraTransform(transform);
        _struct.fieldOfView = cameraComponent.fieldOfView;
        _struct.orthographicSize = cameraComponent.orthographicSize;
        _struct.cullingMask = cameraComponent.cullingMask;
        _struct.shadowDistance = shadowDistance;
        _struct.eyeDistance = anaglyphSettings.eyeDistance;
        _struct.focalPointDistance = anaglyphSettings.focalPointDistance;
        _struct.nearClipPlane = cameraComponent.nearClipPlane;
        _struct.farClipPlane = cameraComponent.farClipPlane;
        _struct.fogSettings.overrideRenderSettings = fogSettings.overrideRenderSettings;
        _struct.fogSettings.fog = fogSettings.fog;
        _struct.fogSettings.fogColor = fogSettings.fogColor;
        _struct.fogSettings.fogDensity = fogSettings.fogDensity;
        _struct.fogSettings.fogMode = fogSettings.fogMode;
        _struct.fogSettings.linearFogStart = fogSettings.linearFogStart;
        _struct.fogSettings.linearFogEnd = fogSettings.linearFogEnd;
        _struct.projectionMatrix = cameraComponent.projectionMatrix;
    }

    /// <summary>
    /// Builds a fresh snapshot without touching originals or permanentOriginals. Without a target,
    /// its target part keeps default values.
    /// </summary>
    public virtual CameraOriginalsStruct ReadCameraOriginals()
    {
        CameraOriginalsStruct s = new CameraOriginalsStruct();
        StoreCameraOriginals(s);
        StoreTargetOriginals(s);
        return s;
    }

    /// <summary>
    /// World and local values are all written and the last one wins: position ends as localPosition
    /// and rotation as localEulerAngles. ResetProjectionMatrix then makes the camera compute its
    /// projection from its field of view and clip planes again, so those restored values decide the
    /// final projection.
    /// </summary>
    protected virtual void RestoreCameraOriginals(CameraOriginalsStruct _struct)
    {
        transform.position = _struct.cameraTransform.position;
        transform.localPosition = _struct.cameraTransform.localPosition;
        transform.rotation = _struct.cameraTransform.rotation;
        transform.localRotation = _struct.cameraTransform.localRotation;
        transform.eulerAngles = _struct.cameraTransform.eulerAngles;
        transform.localEulerAngles = _struct.cameraTransform.localEulerAngles;
        transform.localScale = _struct.cameraTransform.localScale;
        cameraComponent.fieldOfView = _struct.fieldOfView;
        cameraComponent.orthographicSize = _struct.orthographicSize;
        shadowDistance = _struct.shadowDistance;
        anaglyphSettings.eyeDistance = _struct.eyeDistance;
        anaglyphSettings.focalPointDistance = _struct.focalPointDistance;
        cameraComponent.nearClipPlane = _struct.nearClipPlane;
        cameraComponent.farClipPlane = _struct.farClipPlane;
        fogSettings.overrideRenderSettings = _struct.fogSettings.overrideRenderSettings;
        fogSettings.fog = _struct.fogSettings.fog;
        fogSettings.fogColor = _struct.fogSettings.fogColor;
        fogSettings.fogDensity = _struct.fogSettings.fogDensity;
        fogSettings.fogMode = _struct.fogSettings.fogMode;
        fogSettings.linearFogStart = _struct.fogSettings.linearFogStart;
        fogSettings.linearFogEnd = _struct.fogSettings.linearFogEnd;
        cameraComponent.projectionMatrix = _struct.projectionMatrix;
        cameraComponent.ResetProjectionMatrix();
    }

    protected virtual void StoreTargetOriginals(CameraOriginalsStruct _struct)
    {
        if (target)
        {
            _struct.SetTargetTransform(target);
        }
    }

    /// <summary>
    /// Same write order as the camera restore; does nothing without a target.
    /// </summary>
    protected virtual void RestoreTargetOriginals(CameraOriginalsStruct _struct)
    {
        if (target)
        {
            target.position = _struct.targetTransform.position;
            target.localPosition = _struct.targetTransform.localPosition;
            target.rotation = _struct.targetTransform.rotation;
            target.localRotation = _struct.targetTransform.localRotation;
            target.eulerAngles = _struct.targetTransform.eulerAngles;
            target.localEulerAngles = _struct.targetTransform.localEulerAngles;
            target.localScale = _struct.targetTransform.localScale;
        }
    }

    protected virtual void ClearFlags()
    {
        flags = new CameraFlag[0];
    }

    /// <summary>
    /// Appends into a new array, and only when the flag is absent.
    /// </summary>
    protected virtual void AddFlag(CameraFlag flag)
    {
        if (System.Array.IndexOf(flags, flag) < 0)
        {
            flags = flags.Concat(new CameraFlag[] {flag}).ToArray();
        }
    }

    /// <summary>
    /// Rebuilds the array without any copy of the flag; when the flag is absent, the array is kept
    /// as it is.
    /// </summary>
    protected virtual void RemoveFlag(CameraFlag flag)
    {
        CameraFlag[] newArray = flags;

        if (System.Array.IndexOf(flags, flag) > -1)
        {
            newArray = new CameraFlag[0];

            for (int i = 0; i < flags.Length; i++)
            {
                if (flag != flags[i])
                {
                    newArray = newArray.Concat(new CameraFlag[] {flags[i]}).ToArray();
                }
            }
        }

        flags = new CameraFlag[0];
        flags = newArray;
    }
    
    /// <summary>
    /// Scales by performance level, rounding up: 300 gives 30 at Low, 100 at Medium and 300 at
    /// High. Without the performance service, QualitySettings is left unchanged. The parameter
    /// hides the field of the same name.
    /// </summary>
    protected virtual void SetShadowDistance(float shadowDistance)
    {
        if (kService.performance)
        {
            switch (kService.performance.level)
            {
                case PerformanceLevel.Low:
                    QualitySettings.shadowDistance = Mathf.Ceil(shadowDistance / 10f);
                    break;
                case PerformanceLevel.Medium:
                    QualitySettings.shadowDistance = Mathf.Ceil(shadowDistance / 3f);
                    break;
                case PerformanceLevel.High:
                    QualitySettings.shadowDistance = shadowDistance;
                    break;
            }
        }
    }

    public virtual void ResetZoomOverflow()
    {
        overflowReady = false;
    }

    /// <summary>
    /// desiredOverflow is a zoom value allowed past the limits, and 0 means no overflow, which only
    /// clears overflowReady. Near a limit, a call without click or touch first snaps the value to
    /// the limit if it is not yet ready; every call then eases toward the limit by Time.deltaTime.
    /// In the middle range, desiredDistance is returned instead. Progress is the distance past the
    /// nearer limit over 30% of the current range, clamped to 0..1: with limits 2 and 12, 13.5
    /// gives 0.5 and 15 gives 1.
    /// </summary>
    public virtual float UpdateZoomOverflow(float desiredOverflow, float desiredDistance, float zoomMaximum, float zoomMinimum, float originalZoomMaximum, float originalZoomMinimum)
    {
        currentFullDistance = zoomMaximum - zoomMinimum;

        if (desiredOverflow != 0)
        {
            if (desiredOverflow >= zoomMaximum - zoomRangeEpsilon * (originalZoomMaximum - originalZoomMinimum))
            {
                if (!clickOrTouch)
                {
                    if (!overflowReady)
                    {
                        desiredOverflow = zoomMaximum;
                    }

                    overflowReady = true;
                }

                desiredOverflow = Mathf.Lerp(desiredOverflow, zoomMaximum, Time.deltaTime);
            }
            else if (desiredOverflow <= zoomMinimum + zoomRangeEpsilon * (originalZoomMaximum - originalZoomMinimum))
            {
                if (!clickOrTouch)
                {
                    if (!overflowReady)
                    {
                        desiredOverflow = zoomMinimum;
                    }
                    
                    overflowReady = true;
                }

                desiredOverflow = Mathf.Lerp(desiredOverflow, zoomMinimum, Time.deltaTime);
            }
            else
            {
                overflowReady = false;
                desiredOverflow = desiredDistance;
            }

            if (Mathf.Abs(desiredOverflow - zoomMinimum) < Mathf.Abs(desiredOverflow - zoomMaximum))
            {
                overflowProgress = (zoomMinimum - desiredOverflow) / (currentFullDistance * overflowTriggerScale);
            }
            else
            {
                overflowProgress = (desiredOverflow - zoomMaximum) / (currentFullDistance * overflowTriggerScale);
            }

            overflowProgress = Mathf.Clamp(overflowProgress, 0f, 1f);

            // An event fires only when the value is past a limit by the full trigger distance and
            // overflowReady is still set from an earlier call made without touch at a limit. The
            // value is then clamped back into range, and a missing StartEvent receiver is not an
            // error.
            if (desiredOverflow < zoomMinimum && overflowProgress >= 1f && overflowReady)
            {
                desiredOverflow = Mathf.Clamp(desiredOverflow, zoomMinimum, zoomMaximum);

                if (overflowMinEvent != null)
                {
                    overflowMinEvent.SendMessage("StartEvent", new object[] {true, null}, SendMessageOptions.DontRequireReceiver);
                }
            }

            if (desiredOverflow > zoomMaximum && overflowProgress >= 1f && overflowReady)
            {
                desiredOverflow = Mathf.Clamp(desiredOverflow, zoomMinimum, zoomMaximum);

                if (overflowMaxEvent != null)
                {
                    overflowMaxEvent.SendMessage("StartEvent", new object[] {true, null}, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        else
        {
            ResetZoomOverflow();
        }

        return desiredOverflow;
    }

    public virtual void SetOverflowMinEvent(GameObject _overflowMinEvent)
    {
        overflowMinEvent = _overflowMinEvent;
    }

    public virtual void SetOverflowMaxEvent(GameObject _overflowMaxEvent)
    {
        overflowMaxEvent = _overflowMaxEvent;
    }

    public virtual bool UsingCameraInputTransform()
    {
        return usingCameraInputTransform;
    }

    public virtual void SetForceUsingCameraInputTransform(bool _forceUsingCameraInputTransform)
    {
        forceUsingCameraInputTransform = _forceUsingCameraInputTransform;
    }

    public virtual void SetCameraInputTransform(Transform _cameraInputTransform)
    {
        cameraInputTransform = _cameraInputTransform;
    }

    public virtual Transform GetCameraInputTransform()
    {
        return cameraInputTransform;
    }

    /// <summary>
    /// Publishes the camera's view matrices as global shader values before culling, so any shader
    /// can read them.
    /// </summary>
    public virtual void OnPreCull()
    {
        Shader.SetGlobalMatrix("_Camera2World", cameraComponent.cameraToWorldMatrix);
        Shader.SetGlobalMatrix("_World2Camera", cameraComponent.worldToCameraMatrix);
    }

    /// <summary>
    /// Before this camera renders, the background texture is copied into the active render texture
    /// for cameras with depth above 0, and into the camera's target texture otherwise. The copy
    /// goes through the loader material once that material is loaded.
    /// </summary>
    public virtual void OnPreRender()
    {
        // if background texture is defined...
        if (backgroundTexture)
        {
            if (cameraComponent.depth > 0)
            {
                if (mat != null)
                {
                    Graphics.Blit(backgroundTexture, RenderTexture.active, mat);
                }
                else
                {
                    Graphics.Blit(backgroundTexture, RenderTexture.active);
                }
            }
            else
            {
                if (mat != null)
                {
                    Graphics.Blit(backgroundTexture, cameraComponent.targetTexture, mat);
                }
                else
                {
                    Graphics.Blit(backgroundTexture, cameraComponent.targetTexture);
                }
            }
        }

        // replace global fog with local fog
        if (kGlobals.useLocalFogSettings && fogSettings.overrideRenderSettings && cameraComponent.enabled)
        {
            // Saves the global fog first, then writes this camera's fog; OnPostRender writes the
            // saved values back under the same condition.
            globalFog = RenderSettings.fog;
            globalFogColor = RenderSettings.fogColor;
            globalFogMode = RenderSettings.fogMode;
            globalFogDensity = RenderSettings.fogDensity;
            globalLinearFogStart = RenderSettings.fogStartDistance;
            globalLinearFogEnd = RenderSettings.fogEndDistance;

            RenderSettings.fog = fogSettings.fog;
            RenderSettings.fogColor = fogSettings.fogColor;
            RenderSettings.fogMode = fogSettings.fogMode;
            RenderSettings.fogDensity = fogSettings.fogDensity;
            RenderSettings.fogStartDistance = fogSettings.linearFogStart;
            RenderSettings.fogEndDistance = fogSettings.linearFogEnd;
        }
    }

    public virtual void OnPostRender()
    {
        // if camera fading is enabled...
        if (isClearAlpha && fadingMaterial)
        {
            // Draws a full-screen quad with the fading material in a 0..1 orthographic space,
            // between push and pop so the previous matrices return afterwards.
            GL.PushMatrix();
            GL.LoadOrtho();
            fadingMaterial.SetPass(0);
            GL.Begin(GL.QUADS);
            GL.Vertex3(0, 0, 0.1f);
            GL.Vertex3(1, 0, 0.1f);
            GL.Vertex3(1, 1, 0.1f);
            GL.Vertex3(0, 1, 0.1f);
            GL.End();
            GL.PopMatrix();
        }

        // if contrast is enabled...
        if (kGlobals.contrastVisible && contrastMaterial)
        {
            RenderTexture target = cameraComponent.targetTexture;
            if (target)
            {
                // The image goes through a temporary texture of the same size and format, so the
                // contrast pass reads and writes different textures; the temporary is released
                // afterwards.
                RenderTexture temp = RenderTexture.GetTemporary(target.width, target.height, 0, target.format);
                Graphics.Blit(target, temp);
                Graphics.Blit(temp, target, contrastMaterial);
                RenderTexture.ReleaseTemporary(temp);
            }
            else
            {
                Graphics.Blit(target, target, contrastMaterial);
            }
        }

        // restore global fog
        if (kGlobals.useLocalFogSettings && fogSettings.overrideRenderSettings && cameraComponent.enabled)
        {
            RenderSettings.fog = globalFog;
            RenderSettings.fogColor = globalFogColor;
            RenderSettings.fogMode = globalFogMode;
            RenderSettings.fogDensity = globalFogDensity;
            RenderSettings.fogStartDistance = globalLinearFogStart;
            RenderSettings.fogEndDistance = globalLinearFogEnd;
        }
    }

    /// <summary>
    /// _params[0] must convert to bool. With VR visible, the field of view switches to
    /// vrFieldOfView when stereo turns on and back to the permanent original when it turns off, and
    /// originals follows.
    /// </summary>
    public virtual void OnSetAnaglyph(object[] _params)
    {
        bool _anaglyphActive = System.Convert.ToBoolean(_params[0]);

        if (k.anaglyph)
        {
            if (_anaglyphActive)
            {
                k.anaglyph.AttachToCamera(this);
            }
            else
            {
                k.anaglyph.DetachFromCamera();
            }
        }

        if (kGlobals.vrVisible)
        {
            originals.fieldOfView = _anaglyphActive ? vrFieldOfView : permanentOriginals.fieldOfView;
            cameraComponent.fieldOfView = originals.fieldOfView;
        }
    }

    public virtual void OnPerformanceLevelChanged(object[] _params)
    {
        SetShadowDistance(shadowDistance);
    }

    public virtual void OnScreenOrientationChanged(object[] _params)
    {
        if (cameraViewPortrait != null && cameraViewLandscape != null)
        {
            // A width at least the height applies the landscape view (a square screen counts as
            // landscape, as in kCameraManager), and the other case applies portrait. Both views
            // must be set for either to apply.
            if (Screen.width >= Screen.height)
            {
                ApplyCameraViewLandscape();
            }
            else
            {
                ApplyCameraViewPortrait();
            }
        }
    }
}
