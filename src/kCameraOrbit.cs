/*
 * Orbits a camera around a target under touch control. A one-finger drag turns it in yaw and
 * pitch, or pans when panning is on, and a two-finger pinch zooms by distance, field of view or
 * orthographic size. Input and helper calls only move the desired values. LateUpdate clamps them
 * to absolute limits built from the starting camera angles, eases the current values toward them
 * and rebuilds the pose from the target and the distance. Panning and the zoom target move a
 * temporary target that the real target follows. Auto-rotation, rotation gestures, soft
 * field-of-view zoom, VR input and zoom-bar output all run inside the same LateUpdate.
 */
using System.Linq;

using UnityEngine;
using System; 


[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Cameras/CameraOrbit")]
public class kCameraOrbit : kCameraControl
{
	public bool animatedTarget;			// If target is animated, make sure at least one axis is true
	/// <summary>
	/// Orbit limits in degrees relative to the starting camera angles, with X as yaw and Y as
	/// pitch. Awake clamps minimums into -360..0 and maximums into 0..360, and both limits at 0
	/// leave that axis unlimited. LateUpdate picks up run-time edits but does not apply that clamp.
	/// </summary>
	public float orbitMinimumX;
	public float orbitMaximumX;
	public float orbitMinimumY;
	public float orbitMaximumY;
	/// <summary>
	/// Only read by the newer orbit path in DoOrbit. Drag sensitivity then follows the width of the
	/// allowed orbit range instead of orbitSpeedX/Y.
	/// </summary>
	public bool autoSpeedSetup;
	public bool panning;				// If true, camera will pan in and out when zoomed
	/// <summary>
	/// When set, pans are clamped to a cube of ±panRadius in this transform's local space, so its
	/// scale stretches the cube.
	/// </summary>
	public Transform panTarget;
	/// <summary>
	/// Both panSpeed and panRadius must be above 0 for touch panning, and for the target to follow
	/// the temporary target.
	/// </summary>
	public float panSpeed;
	public bool rotating;				// If true, camera will automatically rotate
    /// <summary>
    /// None leaves pitch alone. SetRotationY chooses the first direction, and AddDesiredDeltaY
    /// reverses it at the rotationYMinNorm and rotationYMaxNorm bounds.
    /// </summary>
    protected RotationDirectionVertical rotationDirectionVertical;
    /// <summary>
    /// Point that zooming in draws the temporary target toward, in proportion to zoomRate.
    /// </summary>
    public Transform zoomTarget;
	public ZoomMethod zoomMethod;
	/// <summary>
	/// Overwritten with the live camera-to-target distance by Awake, ResetCamera,
	/// UpdateDesiredVariables and Position-mode GetCurrentZoomValues.
	/// </summary>
	public float zoomDistance;
	public float zoomOrthographicMinimum;

	/// <summary>
	/// Only used with animatedTarget: each flagged euler axis of the final rotation is replaced by
	/// the matching component of value.
	/// </summary>
	public AnimatedAxesStruct animatedAxes = new AnimatedAxesStruct();
	/// <summary>
	/// Easing factor per frame is deltaTime * orbitDamping; at 60 fps the default 5 closes about 8%
	/// of the gap each frame. A value of 0 or less snaps.
	/// </summary>
	public float orbitDamping = 5.0f;
	/// <summary>
	/// Old orbit method: degrees per pixel are speed * 0.0009. Newer method without autoSpeedSetup:
	/// divided by 250 and 200, so the defaults give multiplier 1.
	/// </summary>
	public float orbitSpeedX = 250.0f;
	public float orbitSpeedY = 200.0f;
	/// <summary>
	/// In Position zoom, each flagged angle is pulled toward the point between its limits that
	/// matches the zoom progress.
	/// </summary>
	public OrbitZoomStruct orbitZoom = new OrbitZoomStruct();
	/// <summary>
	/// Axes panning may move when there is no panTarget; a disabled axis is held at its pre-pan
	/// position.
	/// </summary>
	public PanAxesStruct panAxes = new PanAxesStruct();
	public float panDamping = 5.0f;
	/// <summary>
	/// Half-width of the pan cube, around the permanent original target or inside panTarget. It is
	/// also the depth of the plane used by the dynamic minimum Y.
	/// </summary>
	public float panRadius = 25.0f;
	/// <summary>
	/// Auto-rotation yaw speed in degrees per second; the applied speed eases toward it.
	/// </summary>
	public float rotationSpeed = 5.0f;
	protected float rotationYSpeed = 1.0f;
	public RotationDirection rotationDirection = RotationDirection.AntiClockwise;
	public bool rotationGesture = true;
	/// <summary>
	/// Thresholds in degrees on the gap between current and desired yaw; DoRotationGesture uses
	/// them to start or stop auto-rotation.
	/// </summary>
	public float rotationGestureStartSpeed = 65.0f;
	public float rotationGestureStopSpeed = 30.0f;
	public bool zoom = true;
	/// <summary>
	/// Easing factor for distance, field of view and size. It is also the rate at which the target
	/// follows the temporary target when a zoomTarget exists.
	/// </summary>
	public float zoomDamping = 5.0f;
	/// <summary>
	/// Live distance limits. LateUpdate may shift them from the authored copies as the target is
	/// panned, and raises any limit at or below 0 to 0.01.
	/// </summary>
	public float zoomPositionMinimum = 1.0f;
	public float zoomPositionMaximum = 100.0f;
	public float zoomFieldOfViewMinimum = 1.0f;
	public float zoomFieldOfViewMaximum = 179.0f;
	public float zoomOrthographicMaximum = 100.0f;
	/// <summary>
	/// ApplyZoomSpeedSettings divides this by 40, so 40 is normal speed and 80 is double.
	/// </summary>
	public float zoomSpeed = 40.0f;
	protected float originalZoomPositionMinimum = 1.0f;
	protected float originalZoomPositionMaximum = 100.0f;
	/// <summary>
	/// Pixel length a pinch amount is divided by; OnGUI recomputes it as the zoom bar height minus
	/// its thumb.
	/// </summary>
	protected float zoomBarTrackSize = 500.0f;
	/// <summary>
	/// Degrees turned by a drag across the full screen width or height, in the newer orbit method
	/// at multiplier 1.
	/// </summary>
	protected float fullSwipeRotation = 220.0f;
	protected string debugText = "";
	protected float multiplierX = 1.0f;
	protected float multiplierY = 1.0f;
	/// <summary>
	/// Full yaw and pitch spans; autoSpeedSetup divides the allowed span by these to get the drag
	/// multipliers.
	/// </summary>
	protected float maxAngleX = 360.0f;
	protected float maxAngleY = 180.0f;
	protected float viewAngleScale = 1.0f;
	
	protected float absOrbitMinimumX;	// Absolute minimum value for the orbit on X axis
	protected float absOrbitMaximumX;	// Absolute maximum value for the orbit on X axis
	protected float absOrbitMinimumY;	// Absolute minimum value for the orbit on Y axis
	protected float absOrbitMaximumY;	// Absolute maximum value for the orbit on Y axis
	
	protected float currentX;			// Current X orbit value
	protected float currentY;			// Current Y orbit value
	
	protected float desiredX;			// Desired X orbit value
	protected float desiredY;			// Desired Y orbit value
	
	protected float currentDistance;		// Current distance from the camera to the target
	protected float desiredDistance;		// Desired distance from the camera to the target
	
	protected float currentFieldOfView;	// Current field of view
	protected float desiredFieldOfView;	// Desired field of view
	
	protected float currentOrthographicSize;	// Current orthographic projection size
	protected float desiredOrthographicSize;	// Desired orthographic projection size

	protected bool freeOrbitOnX;			// True if the lower and upper X orbit limits are set to zero
	protected bool freeOrbitOnY;			// True if the lower and upper Y orbit limits are set to zero

	protected GameObject temporaryTarget; 			// The panning target
	 
	protected bool rotationGestureStarted;
	
	protected bool zoomEvent;				// If true, a zoom event has occurred this frame, and will force the zoom bar to show
	
	protected bool lastPanning;
	protected bool lastRotating;
	protected float lastOrbitMinimumX;			// Used to record whether a the property for this has changed since last frame
	protected float lastOrbitMaximumX;			// Used to record whether a the property for this has changed since last frame
	protected float lastOrbitMinimumY;			// Used to record whether a the property for this has changed since last frame
	protected float lastOrbitMaximumY;			// Used to record whether a the property for this has changed since last frame
	
	protected float zoomRate;					// Rate of zooming that is calculated from original zoom distance
	protected float lastZoomRate;
	protected float currentZoomRate;			// Zoom rate delayed by damping
	protected Vector3 originalZoomTargetPosition;
	protected float originalZoomDistance;
	
	protected float appliedRotationSpeed;
	protected float appliedRotationYSpeed;
	
	/// <summary>
	/// clickFreeInput is true when a touch is down and passes the free-touch checks. dragFreeInput
	/// latches true on the first frame of such a touch and holds while touches stay down, so a drag
	/// that began over UI never orbits, zooms or pans. buttonDown holds the previous frame's touch
	/// state.
	/// </summary>
	protected bool clickFreeInput;
	protected bool dragFreeInput;
	protected bool buttonDown;
	
	/// <summary>
	/// When true, DoOrbit uses the fixed per-pixel speeds; nothing in this class sets it.
	/// </summary>
	protected bool oldOrbitMethod;
	
	/// <summary>
	/// Yaw and pitch read back from the VR-driven transform; the last pair turns each frame's
	/// change into a delta.
	/// </summary>
	protected float gyroX;
	protected float gyroY;
	protected float lastGyroX;
	protected float lastGyroY;
	
	protected float fullDistance;
	
	protected float desiredDistanceOverflow;			// The overflow desiredDistance value, that can potentially go past the zoom limits
	protected float desiredFieldOfViewOverflow;		// The overflow desiredFieldOfView value, that can potentially go past the zoom limits
	protected float desiredOrthographicSizeOverflow;	// The overflow desiredOrthographicSize value, that can potentially go past the zoom limits
	
	/// <summary>
	/// Desired angles without the orbit-limit clamps, steering unconstrainedTransform.
	/// AddDesiredDeltaX/Y and SetDesiredX/Y keep them in step with the clamped pair.
	/// </summary>
	protected float unconstrainedDesiredX;
	protected float unconstrainedDesiredY;
	
	/// <summary>
	/// VR-only angular margin kept from both pitch limits, derived from the eye separation.
	/// </summary>
	protected float eyeDistanceOffset;
	
	protected float freeAngleX;
	protected float freeAngleY;
	
	protected Vector3 cameraInputTransformEulers;
	
	protected Quaternion unconstrainedRotation;

	/// <summary>
	/// Where desired distance and pitch sit inside their limits, as 0..1 fractions. While
	/// auto-rotating, the values are pulled back to these fractions when the limits move.
	/// </summary>
	protected float desiredDistancePercentage;
	protected float desiredYPercentage;
	/// <summary>
	/// Pitch fractions between which vertical auto-rotation bounces.
	/// </summary>
	protected float rotationYMinNorm = 0.5f;
	protected float rotationYMaxNorm = 0.5f;

	/// <summary>
	/// Optional object turned by the orbit on separate axes. CreateRotationTargetAxis reparents it
	/// under pivot, Y-axis and X-axis helpers, and LateUpdate feeds those helpers the angles the
	/// camera does not take itself.
	/// </summary>
	protected Transform rotationTarget;
	protected Transform rotationTargetAxisReference;
	protected Transform rotationTargetPivot;
	protected Transform rotationTargetAxisY;
	protected Transform rotationTargetAxisX;
	protected Vector3 rotationTargetAxisXEuler = Vector3.zero;
	protected Transform rotationTargetTransform;
	/// <summary>
	/// Copy of the orbit rotation in which the axes the camera uses are pinned to the original
	/// camera angles, leaving the other axes for the rotation target.
	/// </summary>
	protected Quaternion rotationTargetRotaion;

	/// <summary>
	/// Whether the camera takes yaw (X) and pitch (Y) itself. A false flag pins that camera angle
	/// to its original value and hands the angle to the rotation target.
	/// </summary>
	protected bool useCameraRotaionX = true;
	protected bool useCameraRotaionY = true;
	
	protected Vector3 lastZoomTargetPosition;

	protected CameraOrbitControlStateData cameraOrbitControlStateData;
	
	/// <summary>
	/// Distance from the camera to the original target and to the current target; their difference
	/// shifts the zoom limits after panning.
	/// </summary>
	protected float originalTargetDistance;
	protected float currentTargetDistance;

	/// <summary>
	/// Position of the original distance inside the zoom range, as 0..1; it is the middle key of
	/// softZoomCurve.
	/// </summary>
	private float originalZoomProgress;
	private float positionZoomProgress;
	
	/// <summary>
	/// Soft zoom in Position mode: the field of view also follows distance along a curve through
	/// the soft minimum FOV, the original FOV and the soft maximum FOV. It only runs while both FOV
	/// values are above 0.
	/// </summary>
	private float softZoomPositionMinimumViewHeight;
	private float softZoomPositionMaximumViewHeight;
	private float softZoomPositionMinimum;
	private float softZoomPositionMaximum;
	private float softZoomFOVMinimum;
	private float softZoomFOVMaximum;
	private float softZoomDamping;
	/// <summary>
	/// Every soft zoom setter clears this, so UpdateSoftZoomLimits rebuilds the curve on its next
	/// run.
	/// </summary>
	private bool softZoomOriginalsSet;
	private AnimationCurve softZoomCurve;
	
	/// <summary>
	/// panTarget scale at Awake; DoZoom re-clamps the pan once the scale differs.
	/// </summary>
	private Vector3 originalPanTargetScale;
	
	/// <summary>
	/// Temporary target position before the latest pan step; axes locked by panAxes are restored
	/// from it.
	/// </summary>
	private Vector3 lastTemporaryTargetPosition;

	private Quaternion tempQuaternion;
	private Vector3 tempVec3;
	private Vector3 tempVector3;

	/// <summary>
	/// Receivers of an OnZoom message, sent as (amount, multiplier, null) at the start of every
	/// DoZoom.
	/// </summary>
	private GameObject[] doZoomCallbackObjects = new GameObject[0];
	
	private float normalizedZoomSpeed = 1.0f;
	private bool applyZoomSpeedModifier = false;
	/// <summary>
	/// Maps zoom progress 0..1 to a speed factor. SetZoomSpeedModifierType builds it, and it is
	/// only used once it has more than one key.
	/// </summary>
	private AnimationCurve zoomSpeedCurve = new AnimationCurve();
	private CameraOrbitZoomSpeedModifierType zoomSpeedModifierType;

	private float zoomDelta;
	/// <summary>
	/// Desired zoom as a 0..1 position in its range; it can leave 0..1 while a zoom pushes against
	/// a limit.
	/// </summary>
	private float zoomProgress;

	/// <summary>
	/// Dynamic minimum Y: the lowest pitch is recomputed every frame so the camera stays above a
	/// plane set panRadius below the target.
	/// </summary>
	private bool useDynamicMinimumY;
	private float targetVerticalDistance;
	private Vector3 targetVerticalLimit;
	private Vector3 targetVerticalOffset;
	private float originalAbsOrbitMinimumY;
	private float targetVerticalNegativeLimitOffset;

	/// <summary>
	/// Styles cached on the first OnGUI that has a skin; later passes use them to size the zoom bar
	/// track.
	/// </summary>
	private GUIStyle zoomBarStyle;
	private GUIStyle menuButtonStyle;
	
	private float menuButtonHeight;
	private float zoomBarHeight;
	private float thumbHeight;

	/// <summary>
	/// The camera is aimed at the target before base.Awake, and angles and distance are then read
	/// from that aimed pose. Without a target it logs an error and returns before base.Awake, so
	/// nothing else is set up.
	/// </summary>
	public override void Awake()
	{
		lastPanning = panning;
		lastRotating = rotating;
		
		if (!target)
		{
			string msg = kLogMessages.ERR_CAM_NOTARGET;
			RenderSharp.Debug.LogError(msg, this);
			return;
		}
		
		LookAtTarget();
		
		base.Awake();

		
		CreateTemporaryTarget();
		
		// Unity reports pitch in 0..360, so 350 (tilted up 10 degrees) becomes -10 below.
		currentX	= transform.eulerAngles.y;
		currentY	= transform.eulerAngles.x;
		
		//Setting angles between -180 to 180
		if (currentY > 180) currentY -= 360;
		
		desiredX	= currentX;
		desiredY	= currentY;
		// The absolute Y limits are only computed by SetupOrbitMinMaxVariables below, which
		// refreshes this fraction while it is still 0.
		UpdateDesiredYPercentage();
		
		unconstrainedDesiredX = currentX;
		unconstrainedDesiredY = currentY;
		
		gyroX = desiredX;
		gyroY = desiredY;
		lastGyroX = desiredX;
		lastGyroY = desiredY;
		
		zoomDistance		= Vector3.Distance(transform.position, target.position);
		currentDistance		= zoomDistance;
		desiredDistance		= zoomDistance;
		UpdateDesiredDistancePercentage();
		
		currentFieldOfView	= GetComponent<Camera>().fieldOfView;
		desiredFieldOfView	= GetComponent<Camera>().fieldOfView;
		
		currentOrthographicSize		= GetComponent<Camera>().orthographicSize;
		desiredOrthographicSize		= GetComponent<Camera>().orthographicSize;
		
		// Reference distance for zoomRate, and a floor for the shifted maximum limit in
		// LateUpdate.
		originalZoomDistance = Vector3.Distance(originals.cameraTransform.position, originals.targetTransform.position);
		
		// Primes lastZoomRate so the zoom-target step in LateUpdate waits for a change. With
		// currentZoomRate at 1, the zoom-target progress equals zoomRate.
		GetCurrentZoomValues();
		lastZoomRate = zoomRate;
		currentZoomRate = 1.0f;
		
		if(zoomTarget) originalZoomTargetPosition = zoomTarget.transform.position;

		// Only warns about limits that are inverted or do not contain the starting value; nothing
		// is corrected.
		switch (zoomMethod)
		{
			case ZoomMethod.Position:
				if (zoomPositionMinimum > zoomDistance) RenderSharp.Debug.LogWarning(kLogMessages.WRN_ZOOM_MINIMUM_DISTANCE + " (" + zoomPositionMinimum + " > " + zoomDistance + ")", this);
				if (zoomPositionMaximum < zoomDistance) RenderSharp.Debug.LogWarning(kLogMessages.WRN_ZOOM_MAXIMUM_DISTANCE + " (" + zoomPositionMaximum + " < " + zoomDistance + ")", this);
				if (zoomPositionMinimum >= zoomPositionMaximum) RenderSharp.Debug.LogWarning(kLogMessages.WRN_ZOOM_MAX_GREATER_THAN_MIN, this);
				break;
			case ZoomMethod.FieldOfView:
				if (zoomFieldOfViewMinimum > GetComponent<Camera>().fieldOfView) RenderSharp.Debug.LogWarning(kLogMessages.WRN_ZOOM_FOV_MINIMUM_DISTANCE + " (" + zoomFieldOfViewMinimum + " > " + GetComponent<Camera>().fieldOfView + ")", this);
				if (zoomFieldOfViewMaximum < GetComponent<Camera>().fieldOfView) RenderSharp.Debug.LogWarning(kLogMessages.WRN_ZOOM_FOV_MAXIMUM_DISTANCE + " (" + zoomFieldOfViewMaximum + " < " + GetComponent<Camera>().fieldOfView + ")", this);
				if (zoomFieldOfViewMinimum >= zoomFieldOfViewMaximum) RenderSharp.Debug.LogWarning(kLogMessages.WRN_ZOOM_FOV_MAX_GREATER_THAN_MIN, this);
				break;
			case ZoomMethod.Orthographic:
				if (zoomOrthographicMinimum > GetComponent<Camera>().orthographicSize) RenderSharp.Debug.LogWarning(kLogMessages.WRN_ZOOM_ORTHO_MINIMUM_DISTANCE + " (" + zoomOrthographicMinimum + " > " + GetComponent<Camera>().orthographicSize + ")", this);
				if (zoomOrthographicMaximum < GetComponent<Camera>().orthographicSize) RenderSharp.Debug.LogWarning(kLogMessages.WRN_ZOOM_ORTHO_MAXIMUM_DISTANCE + " (" + zoomOrthographicMaximum + " < " + GetComponent<Camera>().orthographicSize + ")", this);
				if (zoomOrthographicMinimum >= zoomOrthographicMaximum) RenderSharp.Debug.LogWarning(kLogMessages.WRN_ZOOM_ORTHO_MAX_GREATER_THAN_MIN, this);
				break;
		}

		// Clamps the relative limits into their ranges and turns them into absolute angles.
		SetupOrbitMinMaxVariables(true);

		if (target && animatedTarget)
		{
			AddFlag(CameraFlag.Animated);
			AddFlag(CameraFlag.ContinuousUpdate);
		}
		
		// Marks the camera as zoomable in all three modes, whatever zoomMethod is.
		AddFlag(CameraFlag.PositionZoomable);
		AddFlag(CameraFlag.FieldOfViewZoomable);
		AddFlag(CameraFlag.OrthographicZoomable);
		
		originalZoomPositionMinimum = zoomPositionMinimum;
		originalZoomPositionMaximum = zoomPositionMaximum;
		
		vrFieldOfView = kConstants.CAMERA_VR_FOV_ORBIT;

		if (zoomTarget != null) lastZoomTargetPosition = zoomTarget.position;
		if (panTarget != null) originalPanTargetScale = panTarget.localScale;
	}
    //rotationTargetAxis
    public virtual void CreateRotationTargetAxis()
    {
        // Builds the helper chain parent, optional pivot, Y-axis, X-axis, then rotationTarget, so
        // each helper turns the rotation target about one axis. With an axis reference, the pivot
        // sits at the reference, faces the camera on yaw only, and the Y-axis helper copies the
        // reference rotation. Without one, the Y-axis helper sits at the target and faces the
        // camera fully. Nothing is built without a rotationTarget.
        if (rotationTarget != null)
        {
            rotationTargetAxisX = new GameObject(name + "_rotationTargetAxisX").transform;
            rotationTargetAxisY = new GameObject(name + "_rotationTargetAxisY").transform;

            if (rotationTargetAxisReference != null)
            {
                rotationTargetPivot = new GameObject(name + "_rotationTargetPivot").transform;
                rotationTargetPivot.SetParent(rotationTarget.parent);
                rotationTargetPivot.position = rotationTargetAxisReference.position;

                // LookRotation toward the camera, then x and z euler are zeroed so the pivot turns
                // only about the vertical.
                rotationTargetPivot.transform.rotation = Quaternion.LookRotation(transform.position - rotationTargetPivot.position, Vector3.up);
                tempQuaternion = rotationTargetPivot.transform.rotation;
                tempVec3 = tempQuaternion.eulerAngles;
                tempVec3.x = 0;
                tempVec3.z = 0;
                tempQuaternion.eulerAngles = tempVec3;

                rotationTargetPivot.transform.rotation = tempQuaternion;

                rotationTargetAxisY.SetParent(rotationTargetPivot);
                rotationTargetAxisY.transform.localPosition = Vector3.zero;
                rotationTargetAxisY.transform.rotation = rotationTargetAxisReference.rotation;
            }
            else
            {
                rotationTargetAxisY.SetParent(rotationTarget.parent);
                rotationTargetAxisY.position = target.position;
                rotationTargetAxisY.transform.rotation = Quaternion.LookRotation(transform.position - rotationTargetAxisY.position, Vector3.up);
            }

            rotationTargetAxisX.SetParent(rotationTargetAxisY);
            if (rotationTargetAxisReference != null) rotationTargetAxisX.position = rotationTargetAxisReference.position;
            else rotationTargetAxisX.position = target.position;

            // Applies the stored X-axis euler, so the helper starts at the last yaw LateUpdate
            // produced.
            tempQuaternion = rotationTargetAxisX.localRotation;
            tempQuaternion.eulerAngles = rotationTargetAxisXEuler;
            rotationTargetAxisX.localRotation = tempQuaternion;

            // SetParent keeps rotationTarget's world pose while it becomes a child of the X-axis
            // helper.
            rotationTarget.SetParent(rotationTargetAxisX);
        }
    }

    public override void Start()
	{
		base.Start();
	}
	
	public virtual void UseCameraOrbitControlStateData(CameraOrbitControlStateData _cameraOrbitControlStateData)
	{
		UseCameraOrbitControlStateData(_cameraOrbitControlStateData, true, true);
	}
	
	/// <summary>
	/// Copies desired values only; LateUpdate clamps them and eases the current values toward them.
	/// The stored distance and pitch fractions are not recomputed here.
	/// </summary>
	public virtual void UseCameraOrbitControlStateData(CameraOrbitControlStateData _cameraOrbitControlStateData, bool useRotation, bool useZoom)
	{
		if (useRotation)
		{
			desiredX = _cameraOrbitControlStateData.desiredX;
			desiredY = _cameraOrbitControlStateData.desiredY;
		}
		
		if (useZoom)
		{
			desiredDistance = _cameraOrbitControlStateData.desiredDistance;
			desiredFieldOfView = _cameraOrbitControlStateData.desiredFieldOfView;
			desiredOrthographicSize = _cameraOrbitControlStateData.desiredOrthographicSize;
		}
	}
	
	/// <summary>
	/// Exact float comparison of all five values, so a state that has been clamped or changed since
	/// it was applied no longer matches.
	/// </summary>
	public virtual bool CameraOrbitControlStateIsSet(CameraOrbitControlStateData _cameraOrbitControlStateData)
	{
		bool xCondition = desiredX == _cameraOrbitControlStateData.desiredX;
		bool yCondition = desiredY == _cameraOrbitControlStateData.desiredY;

		bool distCondition = desiredDistance == _cameraOrbitControlStateData.desiredDistance;
		bool fovCondition = desiredFieldOfView == _cameraOrbitControlStateData.desiredFieldOfView;
		bool orthoCondition = desiredOrthographicSize == _cameraOrbitControlStateData.desiredOrthographicSize;
		
		if (xCondition && yCondition && distCondition && fovCondition && orthoCondition)
		{
			return true;
		}
		
		return false;
	}
	
	public virtual void SetOriginalZoomTargetPosition(Vector3 _originalZoomTargetPosition)
	{
		originalZoomTargetPosition = _originalZoomTargetPosition;
	}
	
	/// <summary>
	/// Turns a soft minimum distance into a soft minimum FOV. It takes the view height the
	/// permanent FOV shows at that distance and finds the FOV that shows the same height at
	/// zoomPositionMinimum. Example: FOV 60, soft distance 2 and minimum 1 give height 2 * tan(30)
	/// * 2 = 2.31 and FOV 2 * atan(1.15) = 98.2. A value of 0 keeps the previous FOV.
	/// </summary>
	public virtual void SetSoftZoomPositionMinimum(float _softZoomPositionMinimum)
	{
		softZoomPositionMinimum = _softZoomPositionMinimum;
		
		if (softZoomPositionMinimum != 0)
		{
			softZoomPositionMinimumViewHeight = 2.0f * (Mathf.Tan(permanentOriginals.fieldOfView * 0.5f * Mathf.PI / 180.0f) * softZoomPositionMinimum);
			softZoomFOVMinimum = Mathf.Atan((softZoomPositionMinimumViewHeight / (zoomPositionMinimum * 2.0f))) / (Mathf.PI / 180.0f / 2.0f);
		}
		
		softZoomOriginalsSet = false;
	}
	
	/// <summary>
	/// Same conversion at the far end, against zoomPositionMaximum.
	/// </summary>
	public virtual void SetSoftZoomPositionMaximum(float _softZoomPositionMaximum)
	{
		softZoomPositionMaximum = _softZoomPositionMaximum;
		
		if (softZoomPositionMaximum != 0)
		{
			softZoomPositionMaximumViewHeight = 2.0f * (Mathf.Tan(permanentOriginals.fieldOfView * 0.5f * Mathf.PI / 180.0f) * softZoomPositionMaximum);
			softZoomFOVMaximum = Mathf.Atan((softZoomPositionMaximumViewHeight / (zoomPositionMaximum * 2.0f))) / (Mathf.PI / 180.0f / 2.0f);
		}
		
		softZoomOriginalsSet = false;
	}
	
	public virtual void ApplyZoomSpeedSettings()
	{
		normalizedZoomSpeed = zoomSpeed / 40.0f;
	}
	
	/// <summary>
	/// Inverse of ApplyZoomSpeedSettings: 1.5 sets zoomSpeed to 60.
	/// </summary>
	public virtual void SetNormalizedZoomSpeed(float _normalizedZoomSpeed)
	{
		zoomSpeed = _normalizedZoomSpeed * 40.0f;
		normalizedZoomSpeed = _normalizedZoomSpeed;
		softZoomOriginalsSet = false;
	}
	
	public virtual void SetSoftZoomDamping(float _softZoomDamping)
	{
		softZoomDamping = _softZoomDamping;
		softZoomOriginalsSet = false;
	}
	
	public virtual void SetSoftZoomFOVMinimum(float _softZoomFOVMinimum)
	{
		softZoomFOVMinimum = _softZoomFOVMinimum;
		softZoomOriginalsSet = false;
	}
	
	public virtual void SetSoftZoomFOVMaximum(float _softZoomFOVMaximum)
	{
		softZoomFOVMaximum = _softZoomFOVMaximum;
		softZoomOriginalsSet = false;
	}
	
	public virtual float GetSoftZoomFOVMinimum()
	{
		return softZoomFOVMinimum;
	}
	
	public virtual float GetSoftZoomFOVMaximum()
	{
		return softZoomFOVMaximum;
	}
	
	/// <summary>
	/// Runs only in Position zoom, while not flying or frozen, with both soft FOVs above 0. The
	/// curve is rebuilt after any setter, and the desired distance's place in the range then drives
	/// the camera FOV. Example: limits 1..11 and original distance 6 with FOV 60 put the middle key
	/// at 0.5. A desired distance of 3.5 gives 0.25, halfway from the soft minimum FOV to 60.
	/// </summary>
	public virtual void UpdateSoftZoomLimits()
	{
		int t = 0;

		
		if (zoomMethod == ZoomMethod.Position && !isFlying && !freezed && softZoomFOVMinimum > 0 && softZoomFOVMaximum > 0)
		{
			if (!softZoomOriginalsSet)
			{
				originalZoomProgress = (Vector3.Distance(originals.cameraTransform.position, originals.targetTransform.position) - zoomPositionMinimum) / (zoomPositionMaximum - zoomPositionMinimum);
				
				// Create the animation curve
				softZoomCurve = new AnimationCurve();
				
				// Build keyframes
				Keyframe[] keyframes = new Keyframe[0];
				
				keyframes = keyframes.Concat(new Keyframe[] { new Keyframe(0.0f, softZoomFOVMinimum) }).ToArray();
				keyframes = keyframes.Concat(new Keyframe[] { new Keyframe(originalZoomProgress, originals.fieldOfView) }).ToArray();
				keyframes = keyframes.Concat(new Keyframe[] { new Keyframe(1.0f, softZoomFOVMaximum ) }).ToArray();

				SetLinearTangents(keyframes);

				// Add the keyframes to the animation curve
				for (t = 0; t < keyframes.Length; t++)
				{	
					softZoomCurve.AddKey(keyframes[t]);
				}
				
				softZoomOriginalsSet = true;
			}
			
			positionZoomProgress = (desiredDistance - zoomPositionMinimum) / (zoomPositionMaximum - zoomPositionMinimum);
			
			// With damping the FOV closes deltaTime * softZoomDamping of the gap each frame;
			// without it, it jumps to the curve value.
			if (softZoomDamping > 0)
				GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, softZoomCurve.Evaluate(positionZoomProgress), Time.deltaTime * softZoomDamping);
			else GetComponent<Camera>().fieldOfView = softZoomCurve.Evaluate(positionZoomProgress);
		}
	}
	
	/// <summary>
	/// Sets each key's in tangent to the slope from the previous key and its out tangent to the
	/// slope to the next key, so the curve runs straight between keys. A zero time gap gives an
	/// infinite tangent, a step. Equal values give 0. Example: (0, 90) to (0.5, 60) gives -60.
	/// </summary>
	public virtual void SetLinearTangents(Keyframe[] keys)
	{
		int i = 0;
		
		Vector2 p1 = new Vector2();
		Vector2 p2 = new Vector2();
		Vector2 delta = new Vector2();
																
		for (i = 0; i < keys.Length; i++)
		{
			if (i > 0)
			{
				p1 = new Vector2(keys[i - 1].time, keys[i - 1].value);
				p2 = new Vector2(keys[i].time, keys[i].value);
				
				delta = p2 - p1;
				
				if (delta.x == 0) keys[i].inTangent =  Mathf.Infinity;
				else if (delta.y == 0) keys[i].inTangent = 0;
				else keys[i].inTangent = delta.y / delta.x;
			}
			
			if (i < keys.Length - 1)
			{
				Vector2 p0 = new Vector2(keys[i + 1].time, keys[i + 1].value);
				p2 = new Vector2(keys[i].time, keys[i].value);
				
				delta = p0 - p2;
				
				if (delta.x == 0) keys[i].outTangent =  Mathf.Infinity;
				else if (delta.y == 0) keys[i].outTangent = 0;
				else keys[i].outTangent = delta.y / delta.x;
			}
		}
	}
	
	/*
	 * Call this when the dynamic minimum Y method for camera on top of an infinite height plane is to be used
	 */
	public virtual void SetUseDynamicMinimumY(object[] _params)
	{
		bool _useDynamicMinimumY = Convert.ToBoolean(_params[0]);
		SetUseDynamicMinimumY(_useDynamicMinimumY);
	}
	
	/*
	 * Call this when the dynamic minimum Y method for camera on top of an infinite height plane is to be used
	 */
	public virtual void SetUseDynamicMinimumY(bool _useDynamicMinimumY)
	{
		useDynamicMinimumY = _useDynamicMinimumY;
	}

	/// <summary>
	/// Per-frame order: dynamic pitch floor, soft zoom, pickup of changed settings, touch input
	/// into desired values, VR input, zoom-limit shifting and clamping, auto-rotation, easing, pose
	/// assembly, rotation-target helpers, then zoom bar output. A camera that is flying, frozen or
	/// without a target only records its pose.
	/// </summary>
	public virtual void LateUpdate()
	{
		bool singleTouch = false;
		bool multiTouch = false;
		
		Touch firstTouch = new Touch();
		Touch secondTouch = new Touch();
		
		Vector2 firstDelta = Vector2.zero;
		Vector2 secondDelta = Vector2.zero;
		
		bool followTemporaryTarget = false;
		
		float zoomTargetProgress = 0;
		
		if(useDynamicMinimumY && enabled)
		{
			// The plane lies panRadius below the original target, scaled by panTarget's y scale
			// and placed at panTarget's height when a panTarget is set.
			targetVerticalOffset = (Vector3.up * -panRadius);
			
			if(panTarget != null)
			{
				targetVerticalOffset.y = targetVerticalOffset.y * panTarget.localScale.y;
			}
			
			targetVerticalLimit = originals.targetTransform.position + targetVerticalOffset;
			
			if(panTarget != null)
			{
				targetVerticalLimit = new Vector3(originals.targetTransform.position.x, panTarget.position.y, originals.targetTransform.position.z) + targetVerticalOffset;
			}

			Debug.DrawLine(originals.targetTransform.position, targetVerticalLimit, Color.yellow);

			targetVerticalDistance = Mathf.Abs(target.position.y - targetVerticalLimit.y) + targetVerticalNegativeLimitOffset;
			
			// Solves for the lowest pitch that keeps the camera above the plane: asin(vertical gap
			// / camera-to-target distance), negated so it points below the horizon. Example: a gap
			// of 5 at distance 10 gives asin(0.5) = 30 degrees, so the minimum is -30. If the gap
			// exceeds the distance, the ratio is clamped to 1, so the minimum is -90.
			absOrbitMinimumY = Mathf.Asin(Mathf.Clamp(targetVerticalDistance / Vector3.Distance(transform.position, target.position), -1.0f, 1.0f)) * Mathf.Rad2Deg * -1.0f;
		}
		
		// Runs before input, so it sees the desired distance left by the previous frame.
		UpdateSoftZoomLimits();
		
		StoreOldAxes();
		
		// Calculate the camera's input transform based on the device orientation if in landscape/portrait, but not if we're in VR mode
		UpdateCameraInputTransform();
		
		if (kGlobals.sceneStarted)
		{
			// Limits changed since the last setup are re-applied, without the range clamp that
			// Awake uses.
			if (lastOrbitMinimumX != orbitMinimumX || lastOrbitMaximumX != orbitMaximumX || lastOrbitMinimumY != orbitMinimumY || lastOrbitMaximumY != orbitMaximumY)
			{
				SetupOrbitMinMaxVariables();
			}
			
			// Values assigned to panning or rotating directly are pushed through their setters, so
			// the control is notified and the speeds reset.
			if (lastPanning != panning)
			{
				SetPanning(panning, true);
			}
			
			if (lastRotating != rotating)
			{
				SetRotating(rotating, true);
			}
		}
		
		if (freezed)
		{
			currentPosition = transform.position;
			currentRotation = transform.rotation;
		}
		
		if (!isFlying && !freezed && target)
		{
			if (kGlobals.sceneStarted)
			{			
				// Desired zoom as a fraction of its range, read by DoZoom's speed curve. Example:
				// distance 26 in 1..101 gives 0.25.
				switch (zoomMethod)
				{
				case ZoomMethod.Position:
					zoomProgress = (desiredDistance - zoomPositionMinimum) / (zoomPositionMaximum - zoomPositionMinimum);
					break;
				case ZoomMethod.FieldOfView:
					zoomProgress = (desiredFieldOfView - zoomFieldOfViewMinimum) / (zoomFieldOfViewMaximum - zoomFieldOfViewMinimum);
					break;
				case ZoomMethod.Orthographic:
					zoomProgress = (desiredOrthographicSize - zoomOrthographicMinimum) / (zoomOrthographicMaximum - zoomOrthographicMinimum);
					break;
				}

				// Allow changes to camera angles and distances if single/multi-touch input condition is available
				if (inputEnabled)
				{
					// Despite the names, singleTouch is true for any number of touches and
					// multiTouch holds the IsTouchFree and IsTouchOverGUI checks. Both stay false
					// while inputEnabled is off.
					singleTouch = Input.touchCount > 0;
					multiTouch = k.input.IsTouchFree( new FreeExclude[]{ FreeExclude.GUIElement, FreeExclude.Text2D, FreeExclude.Text3D })
						&& !k.input.IsTouchOverGUI();
				}
				
				clickFreeInput = singleTouch && multiTouch;
				if (!buttonDown && clickFreeInput) dragFreeInput = true;
				else if (dragFreeInput && !buttonDown) dragFreeInput = false;
				buttonDown = singleTouch;
				
				if (Input.touchCount > 0)
				{
					firstTouch = Input.GetTouch(0);
					firstDelta = GetTouchDeltaPosition(firstTouch, true);
				}
				if (Input.touchCount > 1)
				{
					secondTouch = Input.GetTouch(1);
					secondDelta = GetTouchDeltaPosition(secondTouch, true);
				}
				
				if (Input.touchCount == 1)
				{

					// Arms the rotation gesture only on the frame a free single touch begins,
					// outside VR and while rotation is visible.
					if (firstTouch.phase == TouchPhase.Began && kGlobals.rotatingVisible && clickFreeInput && dragFreeInput && !kGlobals.vr)
					{
						rotationGestureStarted = true;
						
					}
					if (!panning && clickFreeInput && dragFreeInput)
					{
						
						// The 0.0009 factor only matters to the old orbit method. The gesture
						// check follows at once, while desired yaw has jumped and current yaw
						// still lags.
						DoOrbit(firstDelta.x, firstDelta.y, 0.0009f);
						DoRotationGesture();

					}
					else if (panning && panSpeed > 0 && panRadius > 0 && clickFreeInput && dragFreeInput && k.toolButtons.GetVisible("Panning"))
					{
						// One-finger panning also needs the Panning tool button to be visible.
						DoPan(firstDelta.x, firstDelta.y, 0.02f);

					}
				}
				
				if (Input.touchCount == 2)
				{
					if (zoom && clickFreeInput && dragFreeInput)
					{
						// The pinch amount is the finger separation now minus the separation
						// before this frame's moves. Example: 300 px now and 280 px before give
						// +20, which zooms in.
						Vector2 initPos = firstTouch.position - secondTouch.position;
						Vector2 prevPos = (firstTouch.position - firstDelta) - (secondTouch.position - secondDelta);
						
						DoZoom(initPos.magnitude - prevPos.magnitude, 0.02f);

						zoomEvent = true;
					}
					
					if (panSpeed > 0 && panRadius > 0 && clickFreeInput && dragFreeInput && k.toolButtons.GetVisible("Panning"))
					{
						// Two-finger pan only when both fingers move the same way: each axis has
						// matching signs, where 0 matches either, and neither finger is still. It
						// then pans by the second finger's delta, in the same frame as any pinch
						// zoom.
						bool panCondition = false;
						
						if (firstDelta.x >= 0 && firstDelta.y >= 0 && secondDelta.x >= 0 && secondDelta.y >= 0)
						{
							panCondition = true;
						}
						else if (firstDelta.x >= 0 && firstDelta.y <= 0 && secondDelta.x >= 0 && secondDelta.y <= 0)
						{
							panCondition = true;
						}
						else if (firstDelta.x <= 0 && firstDelta.y >= 0 && secondDelta.x <= 0 && secondDelta.y >= 0)
						{
							panCondition = true;
						}
						else if (firstDelta.x <= 0 && firstDelta.y <= 0 && secondDelta.x <= 0 && secondDelta.y <= 0)
						{
							panCondition = true;
						}
						
						if ( (firstDelta.x == 0 && firstDelta.y == 0) ||  (secondDelta.x == 0 && secondDelta.y == 0))
						{
							panCondition = false;
						}
						
						if (panCondition)
						{
							DoPan(secondDelta.x, secondDelta.y, 0.02f);
						}
					}
				}
			}
			
			// Handle a weird problem, where VR mode is on, gyro updates happen at a framerate higher than that of the game,
			// and the desired camera angles get ahead of the lerps
			// This will make sure the current angles are always as close to the desired ones
			if (kGlobals.vrVisible && target != null)
			{
				// The VR pose is the input orientation plus the starting yaw; gyroX/Y read it back
				// as yaw and pitch.
				transform.rotation = Quaternion.Euler(cameraInputTransform.eulerAngles.x, cameraInputTransform.eulerAngles.y + permanentOriginals.cameraTransform.rotation.eulerAngles.y, cameraInputTransform.eulerAngles.z);
				gyroX = transform.eulerAngles.y;
				gyroY = transform.eulerAngles.x;
				
				// Unwraps across 0/360 so the delta stays small. Example: last 350 and now 5: last
				// becomes -10, giving a delta of 15 instead of -345.
				if (lastGyroX < 90 && gyroX > 270) lastGyroX += 360;
				if (gyroX < 90 && lastGyroX > 270) lastGyroX -= 360;
				if (lastGyroY < 90 && gyroY > 270) lastGyroY += 360;
				if (gyroY < 90 && lastGyroY > 270) lastGyroY -= 360;
				
				// Only kGlobals.vr feeds the gyro angles into the desired values; vrVisible alone
				// just sets the transform.
				if (kGlobals.vr)
				{
					AddDesiredDeltaX(gyroX - lastGyroX);
					SetDesiredY(gyroY);
					
					lastGyroX = gyroX;
					lastGyroY = gyroY;
				}
			}
			
			if (zoomPositionMinimum <= 0) zoomPositionMinimum = 0.01f;
			if (zoomPositionMaximum <= 0) zoomPositionMaximum = 0.01f;
			
			originalTargetDistance = Vector3.Distance(originals.targetTransform.position, transform.position);
			currentTargetDistance = Vector3.Distance(target.position, transform.position);

			// When the target is not animated and is being panned, either freely on all three axes
			// or inside a panTarget of positive scale, the distance limits move with it. Example:
			// limits 1..100 and a target 5 farther from the camera than the original target give
			// 6..105. The minimum never drops below 10% of the authored minimum, and the maximum
			// never below originalZoomDistance.
			if (!animatedTarget && (panTarget == null && panning && panAxes.x && panAxes.y && panAxes.z || panTarget != null && panTarget.localScale.x > 0 && panTarget.localScale.y > 0 && panTarget.localScale.z > 0))
			{
				zoomPositionMinimum = originalZoomPositionMinimum + (currentTargetDistance - originalTargetDistance);
				zoomPositionMaximum = originalZoomPositionMaximum + (currentTargetDistance - originalTargetDistance);
				
				if (zoomPositionMinimum < originalZoomPositionMinimum * 0.1f) zoomPositionMinimum = originalZoomPositionMinimum * 0.1f;
				if (zoomPositionMaximum < originalZoomDistance) zoomPositionMaximum = originalZoomDistance;
			}
			
			UpdateZoomOverflow();
			
			if (zoomMethod == ZoomMethod.Position)
			{
				// Position zoom clamps here; the other modes clamp their desired values in
				// GetCurrentZoomValues.
				desiredDistance = Mathf.Clamp(desiredDistance, zoomPositionMinimum, zoomPositionMaximum);
				
				if (orbitZoom.x || orbitZoom.y)
				{
					if (desiredDistance >= zoomPositionMinimum && desiredDistance <= zoomPositionMaximum)
					{
						// Each frame the angle is pulled halfway toward the point matching the
						// zoom progress. Example: X limits 0..90 and progress 0.2 give 18, so a
						// desired 40 becomes 29.
						float progress = GetTargetDistanceNormalized(true);
						
						if (orbitZoom.x && !freeOrbitOnX)
						{
							float zoomX = absOrbitMinimumX + (absOrbitMaximumX - absOrbitMinimumX) * progress;
							desiredX = Mathf.Lerp(desiredX, zoomX, 0.5f);
						}
						
						if (orbitZoom.y && !freeOrbitOnY)
						{
							float zoomY = absOrbitMinimumY + (absOrbitMaximumY - absOrbitMinimumY) * progress;
							desiredY = Mathf.Lerp(desiredY, zoomY, 0.5f);
						}
					}
				}
			}
			
			// Applied speeds ease toward their targets at deltaTime per frame, so they ramp up
			// from 0 after every reset.
			appliedRotationSpeed = Mathf.Lerp(appliedRotationSpeed, rotationSpeed, Time.deltaTime);
			appliedRotationYSpeed = Mathf.Lerp(appliedRotationYSpeed, rotationYSpeed, Time.deltaTime);
			
			if (rotating && kGlobals.rotatingVisible && kGlobals.sceneStarted)
			{
				// Degrees per second: AntiClockwise increases yaw and Clockwise decreases it.
				AddDesiredDeltaX(appliedRotationSpeed * Time.deltaTime * (rotationDirection == RotationDirection.AntiClockwise ? 1 : -1));
				if (rotationDirectionVertical != RotationDirectionVertical.None)
				{
					
					AddDesiredDeltaY(appliedRotationYSpeed * Time.deltaTime * (rotationDirectionVertical == RotationDirectionVertical.Up ? 1 : -1));
					

				}
			}
			
			if (!freeOrbitOnX)
			{
				float orbitConstraint = desiredX;
				desiredX = Mathf.Clamp(desiredX, absOrbitMinimumX, absOrbitMaximumX);

				// Whenever the yaw clamp changes the desired value, the rotation direction flips.
				// Auto-rotation therefore bounces between the limits, and a drag past a limit
				// flips the direction too.
				if (desiredX != orbitConstraint) SwitchRotationDirection();
			}
			
			// Tweak the eye distance for VR mode
			if (kGlobals.vr)
			{
				// The margin is the angle half the eye separation subtends at eyeDistance.
				// eyeDistance is the zoom range in Position mode and the camera-to-target distance
				// otherwise. Example: 0.5 at 10 gives asin(0.05) = 2.9 degrees. The cap at half
				// the pitch range keeps the clamped range from inverting.
				float eyeDistance = 0.0f;
				
				if (zoomMethod == ZoomMethod.Position)
				{
					eyeDistance = zoomPositionMaximum - zoomPositionMinimum;
				}
				else if (target != null)
				{
					eyeDistance = Vector3.Distance(transform.position, target.position);
				}
				
				if (eyeDistance > 0)
				{
					eyeDistanceOffset = Mathf.Asin((anaglyphSettings.eyeDistance * 0.5f) / eyeDistance) * Mathf.Rad2Deg;
					eyeDistanceOffset = Mathf.Clamp(eyeDistanceOffset, 0.0f, (absOrbitMaximumY - absOrbitMinimumY) * 0.5f);
				}
			}
			
			if (!freeOrbitOnY)
			{
				// Pitch stays eyeDistanceOffset inside both limits; that margin is only updated in
				// VR.
				desiredY = Mathf.Clamp(desiredY, absOrbitMinimumY + eyeDistanceOffset, absOrbitMaximumY - eyeDistanceOffset);
			}
			
			GetCurrentZoomValues();

			
			// An animated target never follows. Otherwise the target follows the temporary target
			// when panning is possible or a zoomTarget exists.
			if (animatedTarget)
			{
				followTemporaryTarget = false;
			}
			else if (panSpeed > 0 && panRadius > 0)
			{
				followTemporaryTarget = true;
			}
			else if (zoomTarget != null)
			{
				followTemporaryTarget = true;
			}
			else
			{
				followTemporaryTarget = false;
			}
			
			if (followTemporaryTarget)
			{
				// The follow rate is zoomDamping with a zoomTarget and panDamping * 1.8 without
				// one; panDamping of 0 or less snaps.
				if (panDamping > 0)
				{
					if (zoomTarget != null)
					{
						target.position = Vector3.Lerp(target.position, temporaryTarget.transform.position, Time.deltaTime * zoomDamping);
					}
					else
					{
						target.position = Vector3.Lerp(target.position, temporaryTarget.transform.position, Time.deltaTime * panDamping * 1.8f);
					}
				}
				else
				{
					target.position = temporaryTarget.transform.position;
				}
			}
			
			if (zoomTarget != null)
			{
				// Runs only when zoomRate or the zoomTarget position changes. The temporary target
				// goes zoomRate / currentZoomRate of the way from the original target to the
				// zoomTarget, or all the way when zoomRate is larger. Example: 0.3 / 1 gives 30%.
				// After DoPan sets both to the same value the ratio is 1. Zooming out past the
				// original gives a negative ratio, which Vector3.Lerp treats as 0.
				if (zoomRate != lastZoomRate || zoomTarget.position != lastZoomTargetPosition)
				{
					if (currentZoomRate == 0)
					{
						currentZoomRate += Time.deltaTime * zoomDamping;
					}
					
					if (currentZoomRate >= zoomRate)
					{
						zoomTargetProgress = zoomRate / currentZoomRate;
					}
					else
					{
						zoomTargetProgress = 1.0f;
					}
					
					temporaryTarget.transform.position = Vector3.Lerp(originals.targetTransform.position, zoomTarget.position, zoomTargetProgress);

					// The result is kept inside the pan cube around the permanent original target.
					temporaryTarget.transform.position = ClampPanningField(temporaryTarget.transform.position);
					
					lastZoomRate = zoomRate;
					lastZoomTargetPosition = zoomTarget.position;
				}
			}
			
			// While auto-rotating, pitch and distance drift back to their stored fractions of
			// limits that may have moved.
			if (rotating)
			{
				MaintainDesiredYPercentage();
				MaintainDesiredDistancePercentage();
			}
			
			// The angles snap instead of easing while the base uses the camera input transform.
			if (orbitDamping > 0 && !usingCameraInputTransform)
			{
				currentX = Mathf.LerpAngle(currentX, desiredX, Time.deltaTime * orbitDamping);
				currentY = Mathf.LerpAngle(currentY, desiredY, Time.deltaTime * orbitDamping);
			}
			else
			{
				currentX = desiredX;
				currentY = desiredY;
			}
			
			// Current pitch is clamped as well, so a shifted limit takes effect at once rather
			// than through easing.
			if (!freeOrbitOnY)
			{
				currentY = Mathf.Clamp(currentY, absOrbitMinimumY + eyeDistanceOffset, absOrbitMaximumY - eyeDistanceOffset);
			}
			
			Quaternion rotation = Quaternion.Euler(currentY, currentX, 0);

			// The unconstrained rotation takes the input transform's roll, turned 180 degrees in
			// LandscapeRight.
			if(Screen.orientation != ScreenOrientation.LandscapeRight)
			{
				unconstrainedRotation = Quaternion.Euler(unconstrainedDesiredY, unconstrainedDesiredX, cameraInputTransform.transform.eulerAngles.z);
			}
			else
			{
				unconstrainedRotation = Quaternion.Euler(unconstrainedDesiredY, unconstrainedDesiredX, cameraInputTransform.transform.eulerAngles.z + 180.0f);
			}
			
			// The target's rotation goes in front, so the orbit angles become relative to the
			// target; flagged axes are then overwritten with fixed values.
			if (animatedTarget)
			{
				rotation = target.rotation * rotation;
				unconstrainedRotation = target.rotation * unconstrainedRotation;
				
				tempVec3 = rotation.eulerAngles;
				tempVector3 = unconstrainedRotation.eulerAngles;
				
				if (animatedAxes.x)
				{
					tempVec3.x = animatedAxes.value.x;
					tempVector3.x = animatedAxes.value.x;
				}
				if (animatedAxes.y)
				{
					tempVec3.y = animatedAxes.value.y;
					tempVector3.y = animatedAxes.value.y;
				}
				if (animatedAxes.z)
				{
					tempVec3.z = animatedAxes.value.z;
					tempVector3.z = animatedAxes.value.z;
				}
				rotation.eulerAngles = tempVec3;
				unconstrainedRotation.eulerAngles = tempVector3;
			}

            rotationTargetRotaion = rotation;

			// Each axis goes to one place. If the camera does not take it, the camera angle is
			// pinned to the original and the angle stays in rotationTargetRotaion. If the camera
			// takes it, rotationTargetRotaion is pinned instead.
			if(!useCameraRotaionY)
			{
				tempVec3 = rotation.eulerAngles;
				tempVec3.x = originals.cameraTransform.rotation.eulerAngles.x;
				rotation.eulerAngles = tempVec3;
			}
			else
			{
				tempVec3 = rotationTargetRotaion.eulerAngles;
				tempVec3.x = originals.cameraTransform.rotation.eulerAngles.x;
				rotationTargetRotaion.eulerAngles = tempVec3;
			}

			if(!useCameraRotaionX)
			{
				tempVec3 = rotation.eulerAngles;
				tempVec3.y = originals.cameraTransform.rotation.eulerAngles.y;
				rotation.eulerAngles = tempVec3;
			}
			else
			{
				tempVec3 = rotationTargetRotaion.eulerAngles;
				tempVec3.y = originals.cameraTransform.rotation.eulerAngles.y;
				rotationTargetRotaion.eulerAngles = tempVec3;
			}

			// The camera sits currentDistance behind the target along the rotation's forward.
			// Example: yaw 0, pitch 0 and distance 10 around the origin give (0, 0, -10).
			Vector3 position = target.position - (rotation * Vector3.forward * currentDistance);
			Vector3 uPosition = target.position - (unconstrainedRotation * Vector3.forward * currentDistance);
			
			// In VR the camera also takes the input roll, turned 180 degrees in LandscapeRight.
			if (kGlobals.vr)
			{
				tempVec3 = rotation.eulerAngles;
				
				if (Screen.orientation != ScreenOrientation.LandscapeRight)
				{
					tempVec3.z = cameraInputTransform.rotation.eulerAngles.z;
				}
				else
				{
					tempVec3.z = (cameraInputTransform.rotation * Quaternion.Euler(0, 0, 180.0f)).eulerAngles.z;
				}
				
				rotation.eulerAngles = tempVec3;
			}
			
			if (rotationTarget != null)
			{
				// When the camera does not pitch itself, the Y-axis helper rolls by the negated
				// pitch offset from the original camera pitch.
				if (rotationTargetAxisY != null && !useCameraRotaionY)
				{
					tempQuaternion = rotationTargetAxisY.localRotation;
					tempVec3 = tempQuaternion.eulerAngles;
					
					tempVec3.z = (rotationTargetRotaion.eulerAngles.x - originals.cameraTransform.rotation.eulerAngles.x) * -1.0f;
					
					tempQuaternion.eulerAngles = tempVec3;
					rotationTargetAxisY.localRotation = tempQuaternion;
				}

				// The X-axis helper's yaw is the negated yaw left in rotationTargetRotaion; it is
				// applied below once the helpers exist.
				rotationTargetAxisXEuler.x = 0.0f;
				rotationTargetAxisXEuler.y = (rotationTargetRotaion.eulerAngles.y * -1.0f);
				rotationTargetAxisXEuler.z = 0.0f;
			}
			
			// If target is animated...

			if (!animatedTarget)
			{
				// Without an animated target, the transform receives currentRotation and
				// currentPosition as they stand before the assignments below, so this frame's pose
				// is applied on the next LateUpdate. An animated target's pose is applied at once.
				transform.rotation = currentRotation;
			}
			else
			{
				transform.rotation = rotation;
			}
			currentRotation = rotation;
			
			if (!animatedTarget)
			{
				SetPosition(currentPosition);
			}
			else
			{
				SetPosition(position);
			}
			currentPosition = position;
			
			// The helpers are built whenever either is missing, so the build is retried every
			// frame while no rotationTarget exists. Once they exist, only the X-axis helper is
			// turned.
			if (rotationTargetAxisX == null || rotationTargetAxisY == null)
			{
				CreateRotationTargetAxis();
			}
			else
			{
				tempQuaternion = rotationTargetAxisX.localRotation;
				tempQuaternion.eulerAngles = rotationTargetAxisXEuler;
				rotationTargetAxisX.localRotation = tempQuaternion;
			}

			if (unconstrainedTransform != null)
			{
				unconstrainedTransform.position = uPosition;
				unconstrainedTransform.rotation = unconstrainedRotation;
			}
			
			// Position zoom already acts through the position; the other modes write FOV or
			// orthographic size to the camera.
			if (zoomMethod == ZoomMethod.FieldOfView)
			{
				GetComponent<Camera>().fieldOfView = currentFieldOfView;
			}
			else if (zoomMethod == ZoomMethod.Orthographic)
			{
				GetComponent<Camera>().orthographicSize = currentOrthographicSize;
			}
			
			// A zoom this frame raises one event with the current value and desired fraction,
			// shows the zoom bar and clears the flag.
			if (zoomEvent)
			{
				switch (zoomMethod)
				{
				case ZoomMethod.Position:
					kService.events.DoCameraZoom(currentDistance, GetTargetDistanceNormalized(true));
					break;
				case ZoomMethod.FieldOfView:
					kService.events.DoCameraZoom(currentFieldOfView, GetFieldOfViewNormalized(true));
					break;
				case ZoomMethod.Orthographic:
					kService.events.DoCameraZoom(currentOrthographicSize, GetOrthographicSizeNormalized(true));
					break;
				}
				
				kService.zoomBar.Show();
				
				zoomEvent = false;
			}
			
			// Every frame the zoom bar receives the current fraction as its value and the desired
			// fraction as its target.
			switch (zoomMethod)
			{
			case ZoomMethod.Position:
				kService.zoomBar.SetValue(GetTargetDistanceNormalized(false));
				kService.zoomBar.SetDesiredValue(GetTargetDistanceNormalized(true));
				break;
			case ZoomMethod.FieldOfView:
				kService.zoomBar.SetValue(GetFieldOfViewNormalized(false));
				kService.zoomBar.SetDesiredValue(GetFieldOfViewNormalized(true));
				break;
			case ZoomMethod.Orthographic:
				kService.zoomBar.SetValue(GetOrthographicSizeNormalized(false));
				kService.zoomBar.SetDesiredValue(GetOrthographicSizeNormalized(true));
				break;
			}
		}
		else
		{
			currentPosition = transform.position;
			currentRotation = transform.rotation;
		}

		StoreNewAxes();
		
		if (!kGlobals.vr && !freezed)
		{
			ApplyCameraAngleOffset();
		}
	}
	
    /// <summary>
    /// Sets the vertical auto-rotation speed and the pitch-fraction bounds it bounces between. A
    /// direction is chosen only when none is set, toward the nearer bound. Example: at 0.7 with
    /// bounds 0.2 and 0.8, the maximum is nearer, so Up.
    /// </summary>
    public virtual void SetRotationY(float _speed, float _yMinNorm, float _yMaxNorm)
    {
		// If first than desired value is nearest to max...
		// if last than desired value is nearest to min...
		if (rotationDirectionVertical == RotationDirectionVertical.None)
		{
			rotationDirectionVertical = (Mathf.Abs(desiredYPercentage - _yMaxNorm) < Mathf.Abs(desiredYPercentage - _yMinNorm))
				? RotationDirectionVertical.Up : RotationDirectionVertical.Down;
		}

        rotationYSpeed = _speed;
        rotationYMinNorm = _yMinNorm;
        rotationYMaxNorm = _yMaxNorm;
    }

	/// <summary>
	/// Desired zoom as a 0..1 fraction of the active mode's range.
	/// </summary>
	public override float GetZoom()
	{
		float zoom = 0.0f;
		
		switch (zoomMethod)
		{
		case ZoomMethod.Position:
			zoom = GetTargetDistanceNormalized(true);
			break;
		case ZoomMethod.FieldOfView:
			zoom = GetFieldOfViewNormalized(true);
			break;
		case ZoomMethod.Orthographic:
			zoom = GetOrthographicSizeNormalized(true);
			break;
		}
		
		return zoom;
	}
	
	/// <summary>
	/// Sets the active mode's desired value from a fraction, where 0 is the minimum and 1 the
	/// maximum.
	/// </summary>
	public override void SetZoom(float _zoom)
	{
		switch (zoomMethod)
		{
		case ZoomMethod.Position:
			SetTargetDistanceNormalized(_zoom);
			break;
		case ZoomMethod.FieldOfView:
			SetFieldOfViewNormalized(_zoom);
			break;
		case ZoomMethod.Orthographic:
			SetOrthographicSizeNormalized(_zoom);
			break;
		}
	}
	
	/// <summary>
	/// Scales the touch delta by frame time over touch time. Example: touch time 0.008 s and frame
	/// time 0.016 s double it. A zero, NaN or infinite ratio falls back to 1.
	/// </summary>
	public virtual Vector2 GetTouchDeltaPosition(Touch touch, bool weightPosition)
	{
		float timeModifier = 1.0f;
		
		if (weightPosition)
		{
			timeModifier = Time.deltaTime / touch.deltaTime;
			
			if (timeModifier == 0 || float.IsNaN(timeModifier) || float.IsInfinity(timeModifier)) timeModifier = 1.0f;
		}
		
		
		return touch.deltaPosition * timeModifier;
	}
	
	/// <summary>
	/// Zeroing both applied speeds makes auto-rotation ease back up in the new direction.
	/// </summary>
	public virtual void SwitchRotationDirection()
	{
		if (rotationDirection == RotationDirection.AntiClockwise) rotationDirection = RotationDirection.Clockwise;
		else rotationDirection = RotationDirection.AntiClockwise;
		
		appliedRotationSpeed = 0;
		appliedRotationYSpeed = 0;
	}
	
	public override void ResetZoomOverflow()
	{
		base.ResetZoomOverflow();
		
		desiredDistanceOverflow = desiredDistance;
		desiredFieldOfViewOverflow = desiredFieldOfView;
		desiredOrthographicSizeOverflow = desiredOrthographicSize;
	}
	
	/// <summary>
	/// Position mode passes the authored distance limits as the originals, because the live ones
	/// shift with panning; the other modes pass their live limits for both.
	/// </summary>
	public virtual void UpdateZoomOverflow()
	{
		switch (zoomMethod)
		{
		case ZoomMethod.Position:
			desiredDistanceOverflow = UpdateZoomOverflow(desiredDistanceOverflow, desiredDistance, zoomPositionMaximum, zoomPositionMinimum, originalZoomPositionMaximum, originalZoomPositionMinimum);
			break;
		case ZoomMethod.FieldOfView:
			desiredFieldOfViewOverflow = UpdateZoomOverflow(desiredFieldOfViewOverflow, desiredFieldOfView, zoomFieldOfViewMaximum, zoomFieldOfViewMinimum, zoomFieldOfViewMaximum, zoomFieldOfViewMinimum);
			break;
		case ZoomMethod.Orthographic:
			desiredOrthographicSizeOverflow = UpdateZoomOverflow(desiredOrthographicSizeOverflow, desiredOrthographicSize, zoomOrthographicMaximum, zoomOrthographicMinimum, zoomOrthographicMaximum, zoomOrthographicMinimum);
			break;
		}
	}
	
	/// <summary>
	/// Eases the active mode's current value and computes zoomRate, the fraction of the way from
	/// the original zoom to the minimum. Example: original 10, minimum 2 and desired 6 give (10 -
	/// 6) / (10 - 2) = 0.5. Zooming out past the original gives a negative rate. FOV and size clamp
	/// their desired values here, while distance is clamped in LateUpdate.
	/// </summary>
	public virtual void GetCurrentZoomValues()
	{
		switch (zoomMethod)
		{
		case ZoomMethod.Position:
			if (zoomDamping > 0)
				currentDistance = Mathf.Lerp(currentDistance, desiredDistance, Time.deltaTime * zoomDamping);
			else currentDistance = desiredDistance;
			
			currentDistance = Mathf.Clamp(currentDistance, zoomPositionMinimum, zoomPositionMaximum);
			zoomDistance = currentDistance;
			
			if (originalZoomDistance != desiredDistance)
			{
				zoomRate = (originalZoomDistance - desiredDistance) / (originalZoomDistance - zoomPositionMinimum);
			}
			else zoomRate = 0;
			
			break;
		case ZoomMethod.FieldOfView:
			desiredFieldOfView = Mathf.Clamp(desiredFieldOfView, zoomFieldOfViewMinimum, zoomFieldOfViewMaximum);
			if (zoomDamping > 0)
				currentFieldOfView = Mathf.Lerp(currentFieldOfView, desiredFieldOfView, Time.deltaTime * zoomDamping);
			else currentFieldOfView = desiredFieldOfView;
			
			currentFieldOfView = Mathf.Clamp(currentFieldOfView, zoomFieldOfViewMinimum, zoomFieldOfViewMaximum);
			
			if (originals.fieldOfView != desiredFieldOfView)
			{
				zoomRate = (originals.fieldOfView - desiredFieldOfView) / (originals.fieldOfView - zoomFieldOfViewMinimum);
			}
			else zoomRate = 0;
			
			break;
		case ZoomMethod.Orthographic:
			desiredOrthographicSize = Mathf.Clamp(desiredOrthographicSize, zoomOrthographicMinimum, zoomOrthographicMaximum);
			if (zoomDamping > 0)
				currentOrthographicSize = Mathf.Lerp(currentOrthographicSize, desiredOrthographicSize, Time.deltaTime * zoomDamping);
			else currentOrthographicSize = desiredOrthographicSize;
			
			currentOrthographicSize = Mathf.Clamp(currentOrthographicSize, zoomOrthographicMinimum, zoomOrthographicMaximum);
			
			if (originals.orthographicSize != desiredOrthographicSize)
			{
				zoomRate = (originals.orthographicSize - desiredOrthographicSize) / (originals.orthographicSize - zoomOrthographicMinimum);
			}
			else zoomRate = 0;
			
			break;
		}
	}
	
	/// <summary>
	/// Puts the target back, re-aims the camera and rereads angles and zoom from that pose. An
	/// angle the camera does not take keeps its earlier values. The temporary target moves onto the
	/// target so panning restarts there, and the overflow values are reset last.
	/// </summary>
	public override void ResetCamera()
	{
		base.ResetCamera();
		zoomEvent = false;
		
		target.position = originals.targetTransform.position;
		target.rotation = originals.targetTransform.rotation;
		
		rotationGestureStarted = false;
		
		LookAtTarget();
		
		if (useCameraRotaionX)
		{
			currentX = transform.eulerAngles.y;
			desiredX = currentX;
		}

		if (useCameraRotaionY)
		{
			currentY = transform.eulerAngles.x;
			
			//Setting angles between -180 to 180
			if (currentY > 180) currentY -= 360;
			
			desiredY = currentY;
		}

		UpdateDesiredYPercentage();
		
		unconstrainedDesiredX = currentX;
		unconstrainedDesiredY = currentY;
		
		gyroX = desiredX;
		gyroY = desiredY;
		lastGyroX = desiredX;
		lastGyroY = desiredY;
		
		zoomDistance = Vector3.Distance(transform.position, target.position);
		currentDistance = zoomDistance;
		desiredDistance = zoomDistance;
		UpdateDesiredDistancePercentage();
		
		currentFieldOfView = GetComponent<Camera>().fieldOfView;
		desiredFieldOfView = GetComponent<Camera>().fieldOfView;
		
		// Orthographic size comes from the stored originals, while FOV comes from the camera.
		currentOrthographicSize = originals.orthographicSize;
		desiredOrthographicSize = originals.orthographicSize;
		
		temporaryTarget.transform.position = target.position;
		temporaryTarget.transform.rotation = target.rotation;
		
		GetCurrentZoomValues();
		lastZoomRate = zoomRate;
		currentZoomRate = 1.0f;
		
		if(zoomTarget) zoomTarget.transform.position = originalZoomTargetPosition;

		ResetZoomOverflow();
	}
	
	public virtual Vector2 GetPosition(bool desired)
	{
		if (!desired)
		{
			return new Vector2(currentX, currentY);
		}
		else
		{
			return new Vector2(desiredX, desiredY);
		}
	}
	
	public virtual float GetTargetDistance(bool desired)
	{
		if (!desired)
		{
			return currentDistance;
		}
		else
		{
			return desiredDistance;
		}
	}
	
	/// <summary>
	/// Example: 0.25 in 1..101 sets 26. Overflow and the stored fraction are updated to match.
	/// </summary>
	public virtual void SetTargetDistanceNormalized(float _zoom)
	{
		desiredDistance = zoomPositionMinimum + (zoomPositionMaximum - zoomPositionMinimum) * _zoom;
		desiredDistanceOverflow = desiredDistance;
		UpdateDesiredDistancePercentage();
	}
	
	public virtual float GetTargetDistanceNormalized(bool desired)
	{
		return kUtils.NormalizeMinMax((desired) ? desiredDistance : currentDistance, zoomPositionMinimum, zoomPositionMaximum);
	}
	
	public virtual float GetFieldOfView(bool desired)
	{
		if (!desired)
		{
			return currentFieldOfView;
		}
		else
		{
			return desiredFieldOfView;
		}
	}
	
	/// <summary>
	/// Desired pitch as a fraction of the absolute limits; for example 20 in -10..50 gives 0.5.
	/// </summary>
	public virtual float GetYProgress()
	{
		return (desiredY - absOrbitMinimumY) / (absOrbitMaximumY - absOrbitMinimumY);
	}
	
	public virtual float GetAbsOrbitMinimumY()
	{
		return absOrbitMinimumY;
	}
	
	public virtual float GetAbsOrbitMinimumX()
	{
		return absOrbitMinimumX;
	}
	
	public virtual float GetAbsOrbitMaximumY()
	{
		return absOrbitMaximumY;
	}
	
	public virtual float GetAbsOrbitMaximumX()
	{
		return absOrbitMaximumX;
	}
	
	public virtual void SetFieldOfViewNormalized(float _zoom)
	{
		desiredFieldOfView = zoomFieldOfViewMinimum + (zoomFieldOfViewMaximum - zoomFieldOfViewMinimum) * _zoom;
	}
	
	public virtual float GetFieldOfViewNormalized(bool desired)
	{
		return kUtils.NormalizeMinMax((desired) ? desiredFieldOfView : currentFieldOfView, zoomFieldOfViewMinimum, zoomFieldOfViewMaximum);
	}
	
	public virtual float GetOrthographicSize(bool desired)
	{
		if (!desired)
		{
			return currentOrthographicSize;
		}
		else
		{
			return desiredOrthographicSize;
		}
	}
	
	public virtual void SetOrthographicSizeNormalized(float _zoom)
	{
		desiredOrthographicSize = zoomOrthographicMinimum + (zoomOrthographicMaximum - zoomOrthographicMinimum) * _zoom;
	}
	
	public virtual float GetOrthographicSizeNormalized(bool desired)
	{
		return kUtils.NormalizeMinMax((desired) ? desiredOrthographicSize : currentOrthographicSize, zoomOrthographicMinimum, zoomOrthographicMaximum);
	}
	
	public virtual Vector3 GetDesiredPosition()
	{
		return target.position - GetDesiredRotation() * Vector3.forward * desiredDistance;
	}
	
	public virtual float GetDesiredX()
	{
		return desiredX;
	}
	
	public virtual float GetDesiredy()
	{
		return desiredY;
	}
	
	public virtual float GetDesiredDistance()
	{
		return desiredDistance;
	}
	
	public virtual float GetDesiredFieldOfView()
	{
		return desiredFieldOfView;
	}
	
	public virtual float GetDesiredOrthographicSize()
	{
		return desiredOrthographicSize;
	}
	
	/// <summary>
	/// Same composition as LateUpdate, animated target included, but built from desired angles and
	/// without the per-axis pinning or VR roll.
	/// </summary>
	public virtual Quaternion GetDesiredRotation()
	{
		Quaternion rotation = Quaternion.Euler(desiredY, desiredX, 0);
		
		if (animatedTarget)
		{
			rotation = target.rotation * rotation;
			tempVec3 = rotation.eulerAngles;
			if (animatedAxes.x) tempVec3.x = animatedAxes.value.x;
			if (animatedAxes.y) tempVec3.y = animatedAxes.value.y;
			if (animatedAxes.z) tempVec3.z = animatedAxes.value.z;
			rotation.eulerAngles = tempVec3;
		}
		
		return rotation;
	}
	
	public override Vector3 GetUpdatedPosition()
	{
		return target.position - GetUpdatedRotation() * Vector3.forward * currentDistance;
	}
	
	public override Quaternion GetUpdatedRotation()
	{
		if (kGlobals.vr)
		{
			return base.GetUpdatedRotation();
		}
		else
		{
			Quaternion rotation = Quaternion.Euler(currentY, currentX, 0);
			
			if (animatedTarget)
			{
				rotation = target.rotation * rotation;
				tempVec3 = rotation.eulerAngles;
				if (animatedAxes.x) tempVec3.x = animatedAxes.value.x;
				if (animatedAxes.y) tempVec3.y = animatedAxes.value.y;
				if (animatedAxes.z) tempVec3.z = animatedAxes.value.z;
				rotation.eulerAngles = tempVec3;
			}
			
			return rotation;
		}
	}
	
	/// <summary>
	/// Outside VR: the original camera-to-target distance behind the target, along the updated
	/// original rotation, so the result follows a moved or turned target.
	/// </summary>
	public override Vector3 GetUpdatedOriginalPosition()
	{
		if (kGlobals.vr)
		{
			return GetOriginalPosition();
		}
		else
		{
			float distance = Vector3.Distance(originals.cameraTransform.position, originals.targetTransform.position);
			return target.position - GetUpdatedOriginalRotation() * Vector3.forward * distance;
		}
	}
	
	public override Quaternion GetUpdatedOriginalRotation()
	{
		if (kGlobals.vr)
		{
			return GetOriginalRotation();
		}
		else
		{
			return target.rotation * originals.cameraTransform.rotation;
		}
	}
	
	/// <summary>
	/// Recording the value in lastRotating stops LateUpdate from calling again; both applied speeds
	/// restart from 0.
	/// </summary>
	public virtual void SetRotating(bool _rotating, bool notifyControl)
	{		
		if (notifyControl) kService.control.SetRotating(_rotating, SenderType.Value);
		rotating = _rotating;
		lastRotating = _rotating;
		
		appliedRotationSpeed = 0;
		appliedRotationYSpeed = 0;
	}
	
	public virtual void SetRotating(bool _rotating)
	{
		SetRotating(_rotating, true);
	}

	public virtual void SetPanning(bool _panning, bool notifyControl)
	{
		if (notifyControl)
			kService.control.SetPanning(_panning, SenderType.Value);
		panning = _panning;
		lastPanning = _panning;
	}
	
	public virtual void SetPanning(bool _panning)
	{
		SetPanning(_panning, true);
	}
	
	/// <summary>
	/// Resyncs desired values to the current angles and to the camera's actual distance, FOV and
	/// size, and drops any pending zoom event, before the base update runs.
	/// </summary>
	public override void UpdateDesiredVariables()
	{
		zoomEvent = false;
		
		desiredX = currentX;
		desiredY = currentY;
		UpdateDesiredYPercentage();
		
		unconstrainedDesiredX = currentX;
		unconstrainedDesiredY = currentY;
		
		zoomDistance = Vector3.Distance(transform.position, target.position);
		currentDistance = zoomDistance;
		desiredDistance = zoomDistance;
		UpdateDesiredDistancePercentage();
		
		currentFieldOfView = GetComponent<Camera>().fieldOfView;
		desiredFieldOfView = GetComponent<Camera>().fieldOfView;
		
		currentOrthographicSize = GetComponent<Camera>().orthographicSize;
		desiredOrthographicSize = GetComponent<Camera>().orthographicSize;
		
		base.UpdateDesiredVariables();
	}
	
	/// <summary>
	/// No clamp here; LateUpdate clamps desiredX, while the unconstrained copy keeps the full sum.
	/// </summary>
	public virtual void AddDesiredDeltaX(float deltaX)
	{
		desiredX += deltaX;
		unconstrainedDesiredX += deltaX;
	}
	
	public virtual void SetDesiredX(float x)
	{
		desiredX = x;
		unconstrainedDesiredX = x;
	}
	
	public virtual void UpdateDesiredDistancePercentage()
	{
		desiredDistancePercentage = (desiredDistance - zoomPositionMinimum) / (zoomPositionMaximum - zoomPositionMinimum);
	}
	
	/// <summary>
	/// Moves deltaTime of the way each frame toward the stored fraction of the live limits.
	/// Example: after limits shift from 1..101 to 6..106, 0.25 aims at 31.
	/// </summary>
	public virtual void MaintainDesiredDistancePercentage()
	{
		desiredDistance = Mathf.Lerp(desiredDistance, zoomPositionMinimum + (zoomPositionMaximum - zoomPositionMinimum) * desiredDistancePercentage, Time.deltaTime);
	}
	
	/// <summary>
	/// Skipped when the limits are equal or inverted, which leaves the last fraction in place.
	/// </summary>
	public virtual void UpdateDesiredYPercentage()
	{
		if (absOrbitMinimumY < absOrbitMaximumY)
		{
			desiredYPercentage = (desiredY - absOrbitMinimumY) / (absOrbitMaximumY - absOrbitMinimumY);
		}
	}
	
	public virtual void MaintainDesiredYPercentage()
	{
		if (absOrbitMinimumY < absOrbitMaximumY)
		{
			desiredY = Mathf.Lerp(desiredY, desiredYPercentage * (absOrbitMaximumY - absOrbitMinimumY) + absOrbitMinimumY, Time.deltaTime);
		}
	}
	
	/// <summary>
	/// Overflow takes the raw sum. zoomProgress is computed before the clamp, so it can pass 0..1
	/// while pushing against a limit. Only a nonzero delta clamps the distance and resets the
	/// stored fraction.
	/// </summary>
	public virtual void AddDesiredDeltaDistance(float deltaDistance)
	{
		desiredDistance += deltaDistance;
		desiredDistanceOverflow += deltaDistance;
		
		zoomProgress = (desiredDistance - zoomPositionMinimum) / (zoomPositionMaximum - zoomPositionMinimum);
		
		if (deltaDistance != 0)
		{
			desiredDistance = Mathf.Clamp(desiredDistance, zoomPositionMinimum, zoomPositionMaximum);
			desiredDistancePercentage = (desiredDistance - zoomPositionMinimum) / (zoomPositionMaximum - zoomPositionMinimum);
		}
	}
	
	/// <summary>
	/// A nonzero delta clamps the pitch, unless Y is free, and refreshes the fraction; the
	/// unconstrained pitch always takes the full delta. Vertical auto-rotation turns Down once the
	/// fraction reaches rotationYMaxNorm and Up at rotationYMinNorm. Example: with a maximum of
	/// 0.8, reaching 0.81 while Up switches to Down.
	/// </summary>
	public virtual void AddDesiredDeltaY(float deltaY)
	{
		desiredY += deltaY;
		
		if (deltaY != 0)
		{
			if (!freeOrbitOnY)
			{
				desiredY = Mathf.Clamp(desiredY, (absOrbitMinimumY + eyeDistanceOffset), (absOrbitMaximumY - eyeDistanceOffset));
			}

			if (absOrbitMinimumY < absOrbitMaximumY)
			{
				desiredYPercentage = (desiredY - absOrbitMinimumY) / (absOrbitMaximumY - absOrbitMinimumY);
			}
		}
		
		unconstrainedDesiredY += deltaY;

        if (desiredYPercentage >= rotationYMaxNorm && rotationDirectionVertical == RotationDirectionVertical.Up)
        {
            rotationDirectionVertical = RotationDirectionVertical.Down;
        }
        else if (desiredYPercentage <= rotationYMinNorm && rotationDirectionVertical == RotationDirectionVertical.Down)
        {
            rotationDirectionVertical = RotationDirectionVertical.Up;
        }
    }

	/// <summary>
	/// Wraps once into -180..180: 300 becomes -60.
	/// </summary>
	public virtual void SetDesiredY(float y)
	{
		//Clamping angles between -180 to 180...
		if (y > 180) y -= 360;
		
		desiredY = y;
		unconstrainedDesiredY = y;
		UpdateDesiredYPercentage();
	}
	
	/// <summary>
	/// Old method: degrees are pixels * speed * multiplier, so 10 px * 250 * 0.0009 = 2.25. Newer
	/// method: the fraction of the screen dragged times fullSwipeRotation times a multiplier, so
	/// half the width at multiplier 1 in landscape turns 110 degrees. Pitch is negated in both.
	/// </summary>
	protected virtual void DoOrbit(float xAxis, float yAxis, float multiplier)
	{
		if (oldOrbitMethod)
		{
			AddDesiredDeltaX(xAxis * orbitSpeedX * multiplier);
			AddDesiredDeltaY(yAxis * orbitSpeedY * multiplier * -1);
		}
		else
		{
			if (autoSpeedSetup)
			{
				// Yaw uses twice the allowed span, capped at 360; pitch uses the span itself; each
				// is divided by the full span. Example: X limits -45..45 give 180 / 360 = 0.5, and
				// unset limits give 1.
				if (orbitMaximumX != 0 || orbitMinimumX != 0)
				{
					freeAngleX = Mathf.Min(360.0f, (orbitMaximumX - orbitMinimumX) * 2.0f);
				}
				else
				{
					freeAngleX = maxAngleX;
				}
				multiplierX = freeAngleX / maxAngleX;

				if (orbitMaximumY != 0 || orbitMinimumY != 0)
				{
					freeAngleY = orbitMaximumY - orbitMinimumY;
				}
				else
				{
					freeAngleY = maxAngleY;
				}
				multiplierY = freeAngleY / maxAngleY;
			}
			else
			{
				multiplierX = orbitSpeedX / 250.0f;
				multiplierY = orbitSpeedY / 200.0f;
			}
			
			// In portrait the yaw step is scaled by width / height, so 1080 / 1920 gives 0.5625.
			if (Screen.width < Screen.height)
			{
				viewAngleScale = (Screen.width + 0.0f) / Screen.height;
			}
			else
			{
				viewAngleScale = 1;
			}
			
			AddDesiredDeltaX(fullSwipeRotation * (xAxis / Screen.width) * multiplierX * viewAngleScale);
			AddDesiredDeltaY(fullSwipeRotation * (yAxis / Screen.height) * multiplierY * -1);

		}
	}
	
	/// <summary>
	/// Rebuilds the speed curve only when the type changes. Speed is 1 across 0.4..0.6. It falls to
	/// 0.05 at progress 0 when zooming in is selected, and at 1 when zooming out is selected,
	/// otherwise staying 1 at that end. Tangents take the key-to-key slopes and are then averaged,
	/// so the curve is smooth.
	/// </summary>
	public virtual void SetZoomSpeedModifierType(CameraOrbitZoomSpeedModifierType modifierType)
	{
		int i = 0;
		
		if (zoomSpeedModifierType != modifierType)
		{
			zoomSpeedModifierType = modifierType;
			zoomSpeedCurve = new AnimationCurve();
			Keyframe[] keyframes = new Keyframe[0];
			
			if (modifierType == CameraOrbitZoomSpeedModifierType.ZoomingIn || modifierType == CameraOrbitZoomSpeedModifierType.Both)
			{
				keyframes = keyframes.Concat(new Keyframe[] { new Keyframe(0.0f, 0.05f) }).ToArray();
				keyframes = keyframes.Concat(new Keyframe[] { new Keyframe(0.4f, 0.95f) }).ToArray();
			}
			else
			{
				keyframes = keyframes.Concat(new Keyframe[] { new Keyframe(0.0f, 1f) }).ToArray();
				keyframes = keyframes.Concat(new Keyframe[] { new Keyframe(0.4f, 1f) }).ToArray();
			}
			
			keyframes = keyframes.Concat(new Keyframe[] { new Keyframe(0.5f, 1f) }).ToArray();
			
			if (modifierType == CameraOrbitZoomSpeedModifierType.ZoomingOut || modifierType == CameraOrbitZoomSpeedModifierType.Both)
			{
				keyframes = keyframes.Concat(new Keyframe[] { new Keyframe(0.6f, 0.95f) }).ToArray();
				keyframes = keyframes.Concat(new Keyframe[] { new Keyframe(1.0f, 0.05f) }).ToArray();
			}
			else
			{
				keyframes = keyframes.Concat(new Keyframe[] { new Keyframe(0.6f, 1f) }).ToArray();
				keyframes = keyframes.Concat(new Keyframe[] { new Keyframe(1.0f, 1f) }).ToArray();
			}
			
			keyframes = SetTangents(keyframes);
			keyframes = SmoothTangents(keyframes);
			
			for (i = 0; i < keyframes.Length; i++)
			{
				zoomSpeedCurve.AddKey(keyframes[i]);
			}
		}
	}
	
	/// <summary>
	/// Same slope rule as SetLinearTangents. The array is changed in place and also returned.
	/// </summary>
	public virtual Keyframe[] SetTangents(Keyframe[] keys)
	{
		int i = 0;
		
		Vector2 p1 = new Vector2();
		Vector2 p2 = new Vector2();
		Vector2 delta = new Vector2();
		
		for (i = 0; i < keys.Length; i++)
		{
			if (i > 0)
			{
				p1 = new Vector2(keys[i - 1].time, keys[i - 1].value);
				p2 = new Vector2(keys[i].time, keys[i].value);
				
				delta = p2 - p1;
				
				if (delta.x == 0) keys[i].inTangent =  Mathf.Infinity;
				else if (delta.y == 0) keys[i].inTangent = 0;
				else keys[i].inTangent = delta.y / delta.x;
			}
			
			if (i < keys.Length - 1)
			{
				Vector2 p0 = new Vector2(keys[i + 1].time, keys[i + 1].value);
				p2 = new Vector2(keys[i].time, keys[i].value);
				
				delta = p0 - p2;
				
				if (delta.x == 0) keys[i].outTangent =  Mathf.Infinity;
				else if (delta.y == 0) keys[i].outTangent = 0;
				else keys[i].outTangent = delta.y / delta.x;
			}
		}
		
		return keys;
	}
	
	/// <summary>
	/// Gives each key a single tangent, the mean of its in and out tangents, so the curve has no
	/// corners. End keys average with the 0 left by the Keyframe constructor; for example, a first
	/// key with out slope 2.25 gets 1.125.
	/// </summary>
	public virtual Keyframe[] SmoothTangents(Keyframe[] keys)
	{
		int t = 0;
		float avg = 0;
		
		for (t = 0; t < keys.Length; t++)
		{
			avg = (keys[t].inTangent + keys[t].outTangent) * 0.5f;
			
			keys[t].inTangent = avg;
			keys[t].outTangent = avg;
		}
		
		return keys;
	}
	
	public virtual float GetZoomProgress()
	{
		return zoomProgress;
	}
	
	/// <summary>
	/// Turns a pinch or axis amount into a change of the active zoom value: amount /
	/// zoomBarTrackSize, times the mode's range, times the speed factor. Positive amounts zoom in.
	/// Example: 50 px over a 500 px track is 0.1; with range 1..101 and factor 1 the distance
	/// shrinks by 10. The speed curve applies only when the direction matches the modifier type.
	/// </summary>
	public virtual void DoZoom(float yAxis, float multiplier)
	{
		int i = 0;
		
		float zoomDistance = 0;
		
		for (i = 0; i < doZoomCallbackObjects.Length; i++)
		{
			// Receivers get the raw amount and multiplier before the zoom is applied.
			doZoomCallbackObjects[i].		SendMessage("OnZoom", new object[3] {yAxis, multiplier, null}, 
			                               SendMessageOptions.DontRequireReceiver);
		}
		
		zoomDelta = yAxis / zoomBarTrackSize;
		
		if (zoomDelta > 0 && (zoomSpeedModifierType == CameraOrbitZoomSpeedModifierType.ZoomingIn || zoomSpeedModifierType == CameraOrbitZoomSpeedModifierType.Both)
			|| zoomDelta < 0 && (zoomSpeedModifierType == CameraOrbitZoomSpeedModifierType.ZoomingOut || zoomSpeedModifierType == CameraOrbitZoomSpeedModifierType.Both))
		{
			applyZoomSpeedModifier = true;
		}
		else applyZoomSpeedModifier = false;
		
		float zoomSpeedFactor = normalizedZoomSpeed;
		if (zoomSpeedCurve.keys.Length > 1 && applyZoomSpeedModifier)
		{
			zoomSpeedFactor *= zoomSpeedCurve.Evaluate(zoomProgress);
		}
		
		switch (zoomMethod)
		{
		case ZoomMethod.Position:
			zoomDistance = zoomPositionMaximum - zoomPositionMinimum;
			AddDesiredDeltaDistance(zoomDelta * zoomDistance * -1 * zoomSpeedFactor);
			break;
		case ZoomMethod.FieldOfView:
			zoomDistance = zoomFieldOfViewMaximum - zoomFieldOfViewMinimum;
			desiredFieldOfView -= zoomDelta * zoomDistance * zoomSpeedFactor;
			desiredFieldOfViewOverflow -= zoomDelta * zoomDistance * zoomSpeedFactor;
			zoomProgress = (desiredFieldOfView - zoomFieldOfViewMinimum) / (zoomFieldOfViewMaximum - zoomFieldOfViewMinimum);
			break;
		case ZoomMethod.Orthographic:
			zoomDistance = zoomOrthographicMaximum - zoomOrthographicMinimum;
			desiredOrthographicSize -= zoomDelta * zoomDistance * zoomSpeedFactor;
			desiredOrthographicSizeOverflow -= zoomDelta * zoomDistance * zoomSpeedFactor;
			zoomProgress = (desiredOrthographicSize - zoomOrthographicMinimum) / (zoomOrthographicMaximum - zoomOrthographicMinimum);
			break;
		}
		
		// A panTarget rescaled since Awake changes the pan cube, so the temporary target is
		// re-clamped.
		if (panTarget != null && originalPanTargetScale != panTarget.localScale)
		{
			ClampPan();
		}
		
		k.zoomBar.DoZoom();
	}
	
	/// <summary>
	/// Aligns the temporary target with the camera and moves it along the camera's right and up
	/// axes against the drag, then clamps it. Example: 10 px right at panSpeed 5 and multiplier
	/// 0.02 moves it 1 unit left. With a zoomTarget while zoomed, the zoomTarget follows it, and
	/// currentZoomRate is set to zoomRate so LateUpdate keeps the temporary target on it.
	/// </summary>
	public virtual void DoPan(float xAxis, float yAxis, float multiplier)
	{
		lastTemporaryTargetPosition = temporaryTarget.transform.position;

		temporaryTarget.transform.rotation = transform.rotation;
		temporaryTarget.transform.Translate(Vector3.right * -xAxis * panSpeed * multiplier);
		temporaryTarget.transform.Translate(transform.up * -yAxis * panSpeed * multiplier, Space.World);
		
		ClampPan();
		
		if (zoomTarget != null && zoomRate != 0)
		{
			zoomTarget.position = temporaryTarget.transform.position;
			currentZoomRate = zoomRate;
		}
	}
	
	public virtual void ClampPan()
	{
		ClampPan(temporaryTarget.transform);
	}
	
	/// <summary>
	/// With a panTarget, the temporary target is briefly parented to it so its local position can
	/// be clamped to ±panRadius, then returned to its old parent at the same world position.
	/// Without one, axes excluded by panAxes are restored from the last position before the world
	/// cube clamp.
	/// </summary>
	public virtual void ClampPan(Transform _temporaryTarget)
	{
		if (panTarget)
		{
			Transform originalParent = _temporaryTarget.transform.parent;
			
			_temporaryTarget.transform.parent = panTarget.transform;
			
			Vector3 minimum = (Vector3.up * -panRadius) + (Vector3.right * -panRadius) + (Vector3.forward * -panRadius);
			Vector3 maximum = (Vector3.up * panRadius) + (Vector3.right * panRadius) + (Vector3.forward * panRadius);
			
			_temporaryTarget.transform.localPosition = ClampVector3(_temporaryTarget.transform.localPosition, minimum, maximum);
			_temporaryTarget.transform.parent = originalParent;
		}
		else
		{
			tempVec3 = _temporaryTarget.transform.position;
			
			if (!panAxes.x) tempVec3.x = lastTemporaryTargetPosition.x;
			if (!panAxes.y) tempVec3.y = lastTemporaryTargetPosition.y;
			if (!panAxes.z) tempVec3.z = lastTemporaryTargetPosition.z;
			
			_temporaryTarget.transform.position = tempVec3;
			
			_temporaryTarget.transform.position = ClampPanningField(_temporaryTarget.transform.position);
		}
		
	}
	/// <summary>
	/// A cube of ±panRadius around the permanent original target. Example: target at the origin
	/// with radius 25 turns (30, -5, 0) into (25, -5, 0).
	/// </summary>
	protected virtual Vector3 ClampPanningField(Vector3 vector)
	{
		Vector3 minimum = new Vector3();
		Vector3 maximum = new Vector3();
		
		minimum = permanentOriginals.targetTransform.position - (Vector3.one * panRadius);
		maximum = permanentOriginals.targetTransform.position + (Vector3.one * panRadius);
		

		return ClampVector3(vector, minimum, maximum);
	}
	
	protected virtual Vector3 ClampVector3(Vector3 vector, Vector3 minimum, Vector3 maximum)
	{
		Vector3 clamped = vector;
		
		clamped.x = Mathf.Clamp(vector.x, minimum.x, maximum.x);
		clamped.y = Mathf.Clamp(vector.y, minimum.y, maximum.y);
		clamped.z = Mathf.Clamp(vector.z, minimum.z, maximum.z);
		
		return clamped;
	}
	
	/// <summary>
	/// Runs right after a drag step. While rotating, a yaw gap above the stop threshold that pulls
	/// against the direction stops rotation. When not rotating, a gap above the start threshold
	/// starts it in the drag direction. Example: current 10 and desired 80 give -70, past 65, so
	/// AntiClockwise, which increases yaw. Otherwise the gesture stays armed.
	/// </summary>
	protected virtual void DoRotationGesture()
	{
		if (rotationGesture && rotationGestureStarted)
		{
			if (Mathf.Abs(currentX - desiredX) > rotationGestureStopSpeed && rotating)
			{
				if (rotationDirection == RotationDirection.Clockwise && currentX - desiredX < 0)
				{
					rotating = false;
					rotationGestureStarted = false;
					return;
				}
				
				if (rotationDirection == RotationDirection.AntiClockwise && currentX - desiredX > 0)
				{
					rotating = false;
					rotationGestureStarted = false;
					return;
				}
			}
			else if (Mathf.Abs(currentX - desiredX) > rotationGestureStartSpeed && !rotating)
			{
				rotating = true;
				rotationGestureStarted = false;
				
				if (currentX - desiredX < 0) rotationDirection = RotationDirection.AntiClockwise;
				else rotationDirection = RotationDirection.Clockwise;
			}
		}
	}
	
	/// <summary>
	/// Creates the object that panning and the zoom target move, placed at the target with the
	/// camera's rotation and passed to kService.temporary.Attach under this object's name.
	/// </summary>
	protected virtual void CreateTemporaryTarget()
	{
		if (target)
		{
			temporaryTarget		= new GameObject("Temporary Target");
			temporaryTarget.transform.position = target.position;
			temporaryTarget.transform.rotation = transform.rotation;
			
			kService.temporary.Attach(temporaryTarget, gameObject.name);
		}
	}
	
	protected virtual void LookAtTarget()
	{
		if (target)
		{
			transform.LookAt(target);
		}
	}
	
	/// <summary>
	/// In VR: the original target position, backed off along the VR original rotation by the
	/// current camera-to-target distance.
	/// </summary>
	public override Vector3 GetOriginalPosition()
	{
		if (kGlobals.vr)
		{
			return GetOriginalTargetPosition() + GetOriginalRotation() * Vector3.forward * Vector3.Distance(transform.position, target.position) * -1;
		}
		else
		{
			return originals.cameraTransform.position;
		}
	}
	
	/// <summary>
	/// In VR: the input angles plus the starting yaw, wrapped once into -180..180, then clamped on
	/// each axis whose absolute limits differ. Example: input yaw 30 with starting yaw 200 gives
	/// 230, which wraps to -130.
	/// </summary>
	public override Quaternion GetOriginalRotation()
	{
		if (kGlobals.vr && cameraInputTransform != null)
		{
			cameraInputTransformEulers = cameraInputTransform.eulerAngles;
			cameraInputTransformEulers.y += permanentOriginals.cameraTransform.rotation.eulerAngles.y;
			if (cameraInputTransformEulers.x > 180) cameraInputTransformEulers.x -= 360;
			if (cameraInputTransformEulers.y > 180) cameraInputTransformEulers.y -= 360;
			
			// If the min and max limits haven't been set to zero, clamp these
			if (absOrbitMinimumX != absOrbitMaximumX) cameraInputTransformEulers.y = Mathf.Clamp(cameraInputTransformEulers.y, absOrbitMinimumX, absOrbitMaximumX);
			if (absOrbitMinimumY != absOrbitMaximumY) cameraInputTransformEulers.x = Mathf.Clamp(cameraInputTransformEulers.x, absOrbitMinimumY, absOrbitMaximumY);
			
			return Quaternion.Euler(cameraInputTransformEulers);
		}
		else
		{
			return originals.cameraTransform.rotation;
		}
	}
	
	public override Vector3 GetOriginalTargetPosition()
	{
		if (kGlobals.vr)
		{
			return originals.targetTransform.position;
		}
		else
		{
			return originals.targetTransform.position;
		}
	}
	
	protected virtual void SetupOrbitMinMaxVariables()
	{
		SetupOrbitMinMaxVariables(false);
	}
	
	/// <summary>
	/// Absolute limits are the original camera angles plus the relative limits. Pitch limits wrap
	/// once into -180..180; yaw limits do not. Example: original pitch 350 with limits -30..60
	/// gives 320, wrapped to -40, and 410, wrapped to 50. The last* copies let LateUpdate detect
	/// later edits.
	/// </summary>
	protected virtual void SetupOrbitMinMaxVariables(bool clampVariables)
	{
		if (clampVariables)
		{
			orbitMinimumX = Mathf.Clamp(orbitMinimumX, -360, 0);
			orbitMaximumX = Mathf.Clamp(orbitMaximumX, 0, 360);
			orbitMinimumY = Mathf.Clamp(orbitMinimumY, -360, 0);
			orbitMaximumY = Mathf.Clamp(orbitMaximumY, 0, 360);
		}
		
		freeOrbitOnX = (orbitMinimumX == 0.0f && orbitMaximumX == 0.0f);
		freeOrbitOnY = (orbitMinimumY == 0.0f && orbitMaximumY == 0.0f);
		
		Vector3 originalCameraAngles = originals.cameraTransform.eulerAngles;
		absOrbitMinimumX = originalCameraAngles.y + orbitMinimumX;
		absOrbitMaximumX = originalCameraAngles.y + orbitMaximumX;
		absOrbitMinimumY = originalCameraAngles.x + orbitMinimumY;
		// Wrap into the -180..180 range
		if (absOrbitMinimumY > 180) absOrbitMinimumY -= 360;
		originalAbsOrbitMinimumY = absOrbitMinimumY;
		
		absOrbitMaximumY = originalCameraAngles.x + orbitMaximumY;
		// Wrap into the -180..180 range
		if (absOrbitMaximumY > 180) absOrbitMaximumY -= 360;
		
		lastOrbitMinimumX = orbitMinimumX;
		lastOrbitMaximumX = orbitMaximumX;
		lastOrbitMinimumY = orbitMinimumY;
		lastOrbitMaximumY = orbitMaximumY;
		
		// Fills in the pitch fraction only while it is still 0, as on the first setup.
		if (desiredYPercentage == 0) UpdateDesiredYPercentage();
	}
	
	/// <summary>
	/// Appends, so the same object can be added twice and then receives OnZoom twice; nothing
	/// removes entries.
	/// </summary>
	public virtual void SetDoZoomCallbackObject(GameObject doZoomCallbackObject)
	{
		doZoomCallbackObjects = doZoomCallbackObjects.Concat(new GameObject[] {doZoomCallbackObject}).ToArray();
	}

    /// <summary>
    /// Read when the helper axes are built. LateUpdate builds them only while one is missing, so a
    /// target set after that is not reparented.
    /// </summary>
    public virtual void SetRotationTarget(Transform _rotationTarget)
    {
        rotationTarget = _rotationTarget;
    }

    public virtual void SetRotationTargetAxisReference(Transform _rotationTargetAxisReference)
    {
        rotationTargetAxisReference = _rotationTargetAxisReference;
    }
	
	public virtual void SetUseCameraRotaionX(bool _useCameraRotaionX)
	{
		useCameraRotaionX = _useCameraRotaionX;
	}

	public virtual void SetUseCameraRotaionY(bool _useCameraRotaionY)
	{
		useCameraRotaionY = _useCameraRotaionY;
	}
	
	public virtual void OnHintShow(object[] _params)
	{
		if (enabled && rotating)
		{
			SetRotating(false, true);
		}
	}

	/// <summary>
	/// _params[1] is the zoom amount. The per-mode multiplier reaches DoZoom only as the value
	/// passed on to OnZoom receivers. The flagged zoom event makes LateUpdate show the zoom bar.
	/// </summary>
	public virtual void OnSetCameraZoomByAxes(object[] _params)
	{
		if (zoom)
		{
			float delta = Convert.ToSingle(_params[1]);
			
			switch (zoomMethod)
			{
			case ZoomMethod.Position:
				DoZoom(delta, 0.025f);
				break;
			case ZoomMethod.FieldOfView:
				DoZoom(delta, 0.015f);
				break;
			case ZoomMethod.Orthographic:
				DoZoom(delta, 0.015f);
				break;
			}

			zoomEvent = true;
		}
	}
	
	/// <summary>
	/// The first pass with a skin only caches the styles. Later passes size the zoom bar track as
	/// the zoom area height minus the menu button, the margins and the thumb.
	/// </summary>
	public virtual void OnGUI()
	{
		if (k.skinManager.GetCurrentGUISkin())
		{
			if(zoomBarStyle == null || menuButtonStyle == null)
			{
				zoomBarStyle = kService.skinManager.GetCurrentGUISkin().GetStyle("Zoom Bar");
				menuButtonStyle = kService.skinManager.GetCurrentGUISkin().GetStyle("Menu Button");
			}
			else
			{
				menuButtonHeight = menuButtonStyle.fixedHeight + menuButtonStyle.margin.top + menuButtonStyle.margin.bottom;

				zoomBarHeight = (kScreen.rect.height * k.zoom.rectRelativeHeight) - menuButtonHeight - zoomBarStyle.margin.top - ((kGlobals.menuButtonVisible && kService.popupMenu.popupMenuEnabled) ? 0 : zoomBarStyle.margin.bottom);
				
				thumbHeight = zoomBarHeight * k.zoomBar.thumbRelativeHeight;
				zoomBarTrackSize = zoomBarHeight - thumbHeight;
			}
		}
	}
	
	public override void OnSetAnaglyph(object[] _params)
	{
		base.OnSetAnaglyph(_params);
		
		// Make sure camera's maximum field of view is not less than it's starting orientation
		// We do this because landscape height typically differs from original and we want field of view to remain consistant 
		if (kGlobals.vrVisible)
		{
			zoomFieldOfViewMaximum = Mathf.Max(originals.fieldOfView, zoomFieldOfViewMaximum);
		}
	}
	
	// Callbacks
	
	public virtual void OnBeforeCameraChange(object[] _params)
	{
		// When this camera is the one named in _params[1] and VR is on, the working field of view
		// becomes 60; otherwise the permanent original is restored.
		kCameraControl _toCameraControl = ((_params[1] as kCameraControl));
		
		if (_toCameraControl == this && kGlobals.vr)
		{
			originals.fieldOfView = 60;
		}
		else
		{
			originals.fieldOfView = permanentOriginals.fieldOfView;
		}
	}


}
