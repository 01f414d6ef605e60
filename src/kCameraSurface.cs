/*
 * Drives a camera that glides over the surfaces of chosen scene objects, keeping a set distance
 * out along the surface normal under a moving aim point. Awake puts those objects' hierarchies on
 * a dedicated layer and creates three helper transforms. panningTransform is moved by drags and
 * casts a ray forward, and each hit on a collider tagged CameraCanMove sets desiredTarget to the
 * hit point and desiredCamera out along its normal. LateUpdate reads one-finger drags, two-finger
 * pinches and auto-rotation, smooths distance, field of view or orthographic size toward desired
 * values, then lerps the camera and target toward the helpers. When a pan leaves the surface,
 * DoSurface retries rotated pan directions and may reverse auto-rotation.
 */
using System;
using UnityEngine;
using Debug = RenderSharp.Debug;

/// <summary>
/// Relies on kCameraControl for target, the isFlying and freezed state, originals, flags and the
/// input-axis helpers used below.
/// </summary>
[AddComponentMenu("Teltatix Assets NG/Cameras/CameraSurface"), Serializable]
public class kCameraSurface : kCameraControl
{
	/// <summary>
	/// Each object is put on the surface layer in Awake, and only its descendants are hidden or
	/// shown as this camera is left or entered; LateUpdate skips all input while the array is
	/// empty.
	/// </summary>
	public GameObject[] controlObjects = new GameObject[0];
	/// <summary>
	/// Smoothing rate for camera and target: each frame closes Time.deltaTime * panDamping * 2 of
	/// the gap, or a per-axis share scaled by panMultiplier when lookAtDirection is set.
	/// </summary>
	public float panDamping = 5f;
	/// <summary>
	/// Read only in the lookAtDirection branch of LateUpdate.
	/// </summary>
	public Vector3 panMultiplier = new Vector3(2f, 1.2f, 2f);
	public float panSpeed = 2f;
	/// <summary>
	/// Sideways pan passed to DoSurface every frame while rotating; the sign comes from
	/// rotationDirection.
	/// </summary>
	public float rotationSpeed = 0.5f;
	public RotationDirection rotationDirection = RotationDirection.AntiClockwise;
	public bool rotationGesture = true;
	/// <summary>
	/// Swipe magnitude a gesture must exceed to start auto-rotation; stopping it compares against
	/// rotationGestureStopSpeed instead.
	/// </summary>
	public float rotationGestureStartSpeed = 65f;
	public float rotationGestureStopSpeed = 30f;
	public bool zoom = true;
	public float zoomDamping = 5f;
	public float zoomPositionMinimum = 1f;
	public float zoomPositionMaximum = 100f;
	public float zoomFieldOfViewMinimum = 1f;
	public float zoomFieldOfViewMaximum = 179f;
	public float zoomOrthographicMaximum = 100f;
	public float zoomSpeed = 40f;
	/// <summary>
	/// Selects per-axis camera smoothing with panMultiplier instead of a uniform Vector3.Lerp.
	/// </summary>
	public bool lookAtDirection;
	/// <summary>
	/// May be set directly; LateUpdate compares it with lastRotating and forwards any change
	/// through SetRotating.
	/// </summary>
	public bool rotating;
	public ZoomMethod zoomMethod;
	/// <summary>
	/// Recomputed from the camera-target distance in Awake and ResetCamera, then mirrors
	/// currentDistance under position zoom.
	/// </summary>
	public float zoomDistance;
	public float zoomOrthographicMinimum;
	/// <summary>
	/// Probe whose forward ray finds the surface point under a pan; drags move it in world X and Y.
	/// </summary>
	private Transform panningTransform;
	/// <summary>
	/// Goals the camera and target lerp toward in LateUpdate; both are set together from each
	/// accepted surface hit.
	/// </summary>
	private Transform desiredCamera;
	private Transform desiredTarget;
	/// <summary>
	/// currentDistance is the smoothed value used to place the camera; desiredDistance is the one
	/// pinch and axis zoom change.
	/// </summary>
	private float currentDistance;
	private float desiredDistance;
	private float currentFieldOfView;
	private float desiredFieldOfView;
	private float currentOrthographicSize;
	private float desiredOrthographicSize;
	/// <summary>
	/// Scratch state shared by PanningToDegrees and GetNewAngles: a, b and c are the pan components
	/// and length, angle its direction in degrees, and the new* fields one rotated retry direction.
	/// </summary>
	private float a;
	private float b;
	private float c;
	private float alpha;
	private float beta;
	private float angle;
	private float newA;
	private float newB;
	private float newAlpha;
	private float newBeta;
	private float newAngle;
	/// <summary>
	/// Hits for the original pan, the angle-minus retry and the angle-plus retry.
	/// </summary>
	private RaycastHit hit1;
	private RaycastHit hit2;
	private RaycastHit hit3;
	private int layerMask;
	/// <summary>
	/// Raised by pinch or axis zoom and consumed by the next active LateUpdate, which sends the
	/// zoom event and shows the zoom bar.
	/// </summary>
	private bool zoomEvent;
	/// <summary>
	/// Armed when a single touch begins; DoRotationGesture clears it after starting or stopping
	/// rotation, so one touch changes rotation at most once.
	/// </summary>
	private bool rotationGestureStarted;
	private bool lastRotating;
	/// <summary>
	/// Last pan vectors; DoSurface's search translates by their negatives to undo a failed try.
	/// </summary>
	private Vector3 horzPan = Vector3.zero;
	private Vector3 vertPan = Vector3.zero;
	private Vector3 tempPos;

	public override void Awake()
	{
		// Syncing here keeps the first LateUpdate from treating the inspector value as a change
		// and notifying control.
		this.lastRotating = this.rotating;
		// Without a target nothing below runs, so no layers or helper transforms are set up.
		if (!this.target)
		{
			Debug.LogError(kLogMessages.ERR_CAM_NOTARGET, this);
			return;
		}
		int i = 0;
		while (i < this.controlObjects.Length)
		{
			// The root is set here because ChangeLayersRecursively only walks children.
			this.controlObjects[i].layer = kConstants.CAMERA_SURFACE_LAYER;
			this.ChangeLayersRecursively(this.controlObjects[i].transform, kConstants.CAMERA_SURFACE_LAYER);
			i++;
		}
		// Bit mask passed to every Raycast in this class.
		this.layerMask = 8;
		this.desiredCamera = new GameObject("Desired Camera Transform").transform;
		this.desiredCamera.position = base.transform.position;
		this.desiredCamera.rotation = base.transform.rotation;
		kService.temporary.Attach(this.desiredCamera, base.gameObject.name);
		this.desiredTarget = new GameObject("Desired Target Transform").transform;
		this.desiredTarget.position = base.transform.position;
		this.desiredTarget.rotation = base.transform.rotation;
		kService.temporary.Attach(this.desiredTarget, base.gameObject.name);
		this.panningTransform = new GameObject("Panning Transform").transform;
		// Starts at the target pose; replaced below if the camera already looks at a tagged
		// surface.
		this.panningTransform.position = this.target.position;
		this.panningTransform.rotation = this.target.rotation;
		kService.temporary.Attach(this.panningTransform, base.gameObject.name);
		this.zoomDistance = Vector3.Distance(base.transform.position, this.target.position);
		// If the view ray hits a tagged surface, the distance shrinks by the hit's distance from
		// the target, e.g. camera 10 from the target and hit 3 from it gives 7, and the helpers
		// are placed 7 out along the hit normal.
		if (Physics.Raycast(base.transform.position, base.transform.forward, out this.hit1, float.PositiveInfinity, this.layerMask) && this.hit1.collider.gameObject.CompareTag("CameraCanMove"))
		{
			this.zoomDistance -= Vector3.Distance(this.hit1.point, this.target.position);
			this.desiredTarget.position = this.hit1.point;
			this.desiredCamera.position = this.hit1.point + this.hit1.normal * this.zoomDistance;
			this.desiredCamera.LookAt(this.desiredTarget.position);
			this.panningTransform.position = this.hit1.point + this.hit1.normal * this.zoomDistance;
			this.panningTransform.LookAt(this.hit1.point);
		}
		// Current and desired start equal so no zoom animation plays on the first frame.
		this.desiredDistance = this.zoomDistance;
		this.currentDistance = this.zoomDistance;
		this.currentFieldOfView = base.GetComponent<Camera>().fieldOfView;
		this.desiredFieldOfView = base.GetComponent<Camera>().fieldOfView;
		this.currentOrthographicSize = base.GetComponent<Camera>().orthographicSize;
		this.desiredOrthographicSize = base.GetComponent<Camera>().orthographicSize;
		// Only the active zoom method's limits are checked, and a bad range is only logged, never
		// corrected.
		switch (this.zoomMethod)
		{
		case ZoomMethod.Position:
			if (this.zoomPositionMinimum > this.zoomDistance)
			{
				Debug.LogWarning(kLogMessages.WRN_ZOOM_MINIMUM_DISTANCE + " (" + this.zoomPositionMinimum + " > " + this.zoomDistance + ")", this);
			}
			if (this.zoomPositionMaximum < this.zoomDistance)
			{
				Debug.LogWarning(kLogMessages.WRN_ZOOM_MAXIMUM_DISTANCE + " (" + this.zoomPositionMaximum + " < " + this.zoomDistance + ")", this);
			}
			if (this.zoomPositionMinimum >= this.zoomPositionMaximum)
			{
				Debug.LogWarning(kLogMessages.WRN_ZOOM_MAX_GREATER_THAN_MIN, this);
			}
			break;
		case ZoomMethod.FieldOfView:
			if (this.zoomFieldOfViewMinimum > base.GetComponent<Camera>().fieldOfView)
			{
				Debug.LogWarning(kLogMessages.WRN_ZOOM_FOV_MINIMUM_DISTANCE + " (" + this.zoomFieldOfViewMinimum + " > " + base.GetComponent<Camera>().fieldOfView + ")", this);
			}
			if (this.zoomFieldOfViewMaximum < base.GetComponent<Camera>().fieldOfView)
			{
				Debug.LogWarning(kLogMessages.WRN_ZOOM_FOV_MAXIMUM_DISTANCE + " (" + this.zoomFieldOfViewMaximum + " < " + base.GetComponent<Camera>().fieldOfView + ")", this);
			}
			if (this.zoomFieldOfViewMinimum >= this.zoomFieldOfViewMaximum)
			{
				Debug.LogWarning(kLogMessages.WRN_ZOOM_FOV_MAX_GREATER_THAN_MIN, this);
			}
			break;
		case ZoomMethod.Orthographic:
			if (this.zoomOrthographicMinimum > base.GetComponent<Camera>().orthographicSize)
			{
				Debug.LogWarning(kLogMessages.WRN_ZOOM_ORTHO_MINIMUM_DISTANCE + " (" + this.zoomOrthographicMinimum + " > " + base.GetComponent<Camera>().orthographicSize + ")", this);
			}
			if (this.zoomOrthographicMaximum < base.GetComponent<Camera>().orthographicSize)
			{
				Debug.LogWarning(kLogMessages.WRN_ZOOM_ORTHO_MAXIMUM_DISTANCE + " (" + this.zoomOrthographicMaximum + " < " + base.GetComponent<Camera>().orthographicSize + ")", this);
			}
			if (this.zoomOrthographicMinimum >= this.zoomOrthographicMaximum)
			{
				Debug.LogWarning(kLogMessages.WRN_ZOOM_ORTHO_MAX_GREATER_THAN_MIN, this);
			}
			break;
		}
		// Snaps camera and target onto the helper poses at once instead of lerping, and gives the
		// target the camera's rotation.
		base.transform.position = this.desiredCamera.position;
		this.target.position = this.desiredTarget.position;
		base.transform.LookAt(this.desiredTarget.position);
		this.target.rotation = base.transform.rotation;
		// base.Awake runs only after the camera has been moved onto the surface.
		base.Awake();
		this.AddFlag(CameraFlag.PositionZoomable);
		this.AddFlag(CameraFlag.FieldOfViewZoomable);
		this.AddFlag(CameraFlag.OrthographicZoomable);
		// Control objects start with their children hidden; OnCameraChanged shows them.
		int j = 0;
		while (j < this.controlObjects.Length)
		{
			this.SetObjectVisibleRecursively(this.controlObjects[j].transform, false);
			j++;
		}
	}

	/// <summary>
	/// Runs input and smoothing once kGlobals.sceneStarted is set; the camera pose is copied into
	/// currentPosition and currentRotation every frame regardless.
	/// </summary>
	public virtual void LateUpdate()
	{
		if (kGlobals.sceneStarted)
		{
			this.StoreOldAxes();
			this.UpdateCameraInputTransform();
			// Catches rotating being changed directly and forwards it with notification.
			if (this.lastRotating != this.rotating)
			{
				this.SetRotating(this.rotating, true);
			}
			// Input and movement are skipped while flying, frozen, without a target or without
			// control objects, but the axes are still stored below.
			if (!this.isFlying && !this.freezed && this.target && this.controlObjects.Length != 0)
			{
				if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
				{
					this.rotationGestureStarted = true;
				}
				// Only a touch clear of GUI elements and 2D or 3D text pans; the same swipe is
				// then checked as a rotation gesture.
				if (Input.touchCount == 1 && kService.input.IsTouchFree(new FreeExclude[]
				{
					FreeExclude.GUIElement,
					FreeExclude.Text2D,
					FreeExclude.Text3D
				}))
				{
					Vector2 deltaPosition = Input.GetTouch(0).deltaPosition;
					this.DoSurface(deltaPosition.x, deltaPosition.y, 0.05f);
					this.DoRotationGesture();
				}
				else if (Input.touchCount == 2 && this.zoom && !kService.input.IsTouchOverGUI())
				{
					Touch touch = Input.GetTouch(0);
					Touch touch2 = Input.GetTouch(1);
					// Pinch compares finger separation now with the separation one frame earlier;
					// spreading from 100 to 120 pixels gives -(120 - 100) = -20, which DoZoom
					// turns into a smaller goal.
					Vector2 a = touch.position - touch2.position;
					Vector2 b = touch.position - touch.deltaPosition - (touch2.position - touch2.deltaPosition);
					float magnitude = a.magnitude;
					float magnitude2 = b.magnitude;
					this.DoZoom(-(magnitude - magnitude2), 0.02f);
					this.zoomEvent = true;
				}
				// Non-positive limits are raised to 0.01 before they are used for clamping.
				if (this.zoomPositionMinimum <= 0f)
				{
					this.zoomPositionMinimum = 0.01f;
				}
				if (this.zoomPositionMaximum <= 0f)
				{
					this.zoomPositionMaximum = 0.01f;
				}
				if (this.zoomMethod == ZoomMethod.Position)
				{
					this.desiredDistance = Mathf.Clamp(this.desiredDistance, this.zoomPositionMinimum, this.zoomPositionMaximum);
				}
				// Auto-rotation is a constant sideways pan each frame; AntiClockwise passes
				// +rotationSpeed, Clockwise its negative.
				if (this.rotating && kGlobals.sceneStarted)
				{
					this.DoSurface(this.rotationSpeed * ((this.rotationDirection != RotationDirection.AntiClockwise) ? -1f : 1f), 0f, 0.05f);
				}
				// While zoom is settling or the camera has not reached its goal, the surface point
				// under the probe is sampled again so the goal sits at the current distance along
				// the normal.
				if (this.currentDistance != this.desiredDistance || base.transform.position != this.desiredCamera.position)
				{
					if (Physics.Raycast(this.panningTransform.position, this.panningTransform.forward, out this.hit1, float.PositiveInfinity, this.layerMask) && this.hit1.collider.gameObject.CompareTag("CameraCanMove"))
					{
						this.desiredTarget.position = this.hit1.point;
						this.desiredCamera.position = this.hit1.point + this.hit1.normal * this.currentDistance;
						this.desiredCamera.LookAt(this.desiredTarget.position);
						this.panningTransform.position = this.hit1.point + this.hit1.normal * this.currentDistance;
						this.panningTransform.LookAt(this.hit1.point);
					}
				}
				switch (this.zoomMethod)
				{
				case ZoomMethod.Position:
					// Exponential approach: at 60 fps with zoomDamping 5 the factor is about
					// 0.083, so each frame covers roughly 8% of the remaining gap.
					this.currentDistance = Mathf.Lerp(this.currentDistance, this.desiredDistance, Time.deltaTime * this.zoomDamping);
					this.currentDistance = Mathf.Clamp(this.currentDistance, this.zoomPositionMinimum, this.zoomPositionMaximum);
					this.zoomDistance = this.currentDistance;
					break;
				case ZoomMethod.FieldOfView:
					// The goal is clamped before lerping, so over-zooming settles at the limit.
					this.desiredFieldOfView = Mathf.Clamp(this.desiredFieldOfView, this.zoomFieldOfViewMinimum, this.zoomFieldOfViewMaximum);
					this.currentFieldOfView = Mathf.Lerp(this.currentFieldOfView, this.desiredFieldOfView, Time.deltaTime * this.zoomDamping);
					this.currentFieldOfView = Mathf.Clamp(this.currentFieldOfView, this.zoomFieldOfViewMinimum, this.zoomFieldOfViewMaximum);
					break;
				case ZoomMethod.Orthographic:
					this.desiredOrthographicSize = Mathf.Clamp(this.desiredOrthographicSize, this.zoomOrthographicMinimum, this.zoomOrthographicMaximum);
					this.currentOrthographicSize = Mathf.Lerp(this.currentOrthographicSize, this.desiredOrthographicSize, Time.deltaTime * this.zoomDamping);
					this.currentOrthographicSize = Mathf.Clamp(this.currentOrthographicSize, this.zoomOrthographicMinimum, this.zoomOrthographicMaximum);
					break;
				}
				// Per-axis lerp lets panMultiplier move the camera faster along some world axes
				// than others.
				if (this.lookAtDirection)
				{
					this.tempPos = base.transform.position;
					this.tempPos.x = Mathf.Lerp(base.transform.position.x, this.desiredCamera.position.x, Time.deltaTime * this.panDamping * this.panMultiplier.x);
					this.tempPos.y = Mathf.Lerp(base.transform.position.y, this.desiredCamera.position.y, Time.deltaTime * this.panDamping * this.panMultiplier.y);
					this.tempPos.z = Mathf.Lerp(base.transform.position.z, this.desiredCamera.position.z, Time.deltaTime * this.panDamping * this.panMultiplier.z);
					base.transform.position = this.tempPos;
				}
				else
				{
					base.transform.position = Vector3.Lerp(base.transform.position, this.desiredCamera.position, Time.deltaTime * this.panDamping * 2f);
				}
				// The target follows its goal at the same uniform rate as the non-directional
				// camera lerp.
				this.target.position = Vector3.Lerp(this.target.position, this.desiredTarget.position, Time.deltaTime * this.panDamping * 2f);
				// Whatever the lerps produced, the camera is put back on a sphere of radius
				// currentDistance around the target, so the zoom distance holds exactly while it
				// slides.
				base.transform.position = this.target.position + (base.transform.position - this.target.position).normalized * this.currentDistance;
				base.transform.LookAt(this.target.position);
				// Field of view or orthographic size reaches the Camera only under its own zoom
				// method; position zoom acts through currentDistance above.
				if (this.zoomMethod == ZoomMethod.FieldOfView)
				{
					base.GetComponent<Camera>().fieldOfView = this.currentFieldOfView;
				}
				else if (this.zoomMethod == ZoomMethod.Orthographic)
				{
					base.GetComponent<Camera>().orthographicSize = this.currentOrthographicSize;
				}
				// The event carries the current value and the normalized desired value; afterwards
				// the zoom bar follows the normalized current value each frame it is enabled.
				if (this.zoomEvent)
				{
					switch (this.zoomMethod)
					{
					case ZoomMethod.Position:
						kService.events.DoCameraZoom(this.currentDistance, this.GetTargetDistanceNormalized(true));
						break;
					case ZoomMethod.FieldOfView:
						kService.events.DoCameraZoom(this.currentFieldOfView, this.GetFieldOfViewNormalized(true));
						break;
					case ZoomMethod.Orthographic:
						kService.events.DoCameraZoom(this.currentOrthographicSize, this.GetOrthographicSizeNormalized(true));
						break;
					}
					kService.zoomBar.Show();
					this.zoomEvent = false;
				}
				if (kService.zoomBar.enabled)
				{
					switch (this.zoomMethod)
					{
					case ZoomMethod.Position:
						kService.zoomBar.SetValue(this.GetTargetDistanceNormalized(false));
						break;
					case ZoomMethod.FieldOfView:
						kService.zoomBar.SetValue(this.GetFieldOfViewNormalized(false));
						break;
					case ZoomMethod.Orthographic:
						kService.zoomBar.SetValue(this.GetOrthographicSizeNormalized(false));
						break;
					}
				}
			}
			// Stored even when input was skipped above, so the axes stay in step every active
			// frame.
			this.StoreNewAxes();
		}
		this.currentPosition = base.transform.position;
		this.currentRotation = base.transform.rotation;
	}

	/// <summary>
	/// Resynchronises zoom and pan state with the pose base.ResetCamera leaves, then repeats
	/// Awake's surface snap on the helpers; the camera only turns to the target here, and
	/// LateUpdate lerps both toward the helpers.
	/// </summary>
	public override void ResetCamera()
	{
		base.ResetCamera();
		this.zoomEvent = false;
		this.zoomDistance = Vector3.Distance(base.transform.position, this.target.position);
		this.desiredDistance = this.zoomDistance;
		this.currentDistance = this.zoomDistance;
		this.currentFieldOfView = base.GetComponent<Camera>().fieldOfView;
		this.desiredFieldOfView = base.GetComponent<Camera>().fieldOfView;
		// Orthographic size comes from the saved originals, while field of view is read from the
		// Camera after the base reset.
		this.currentOrthographicSize = this.originals.orthographicSize;
		this.desiredOrthographicSize = this.originals.orthographicSize;
		this.panningTransform.position = base.transform.position;
		this.panningTransform.rotation = base.transform.rotation;
		this.desiredCamera.position = base.transform.position;
		this.desiredCamera.rotation = base.transform.rotation;
		this.desiredTarget.position = this.target.position;
		this.rotationGestureStarted = false;
		this.a = 0f;
		this.b = 0f;
		this.c = 0f;
		this.alpha = 0f;
		this.beta = 0f;
		this.angle = 0f;
		this.newA = 0f;
		this.newB = 0f;
		this.newAlpha = 0f;
		this.newBeta = 0f;
		this.newAngle = 0f;
		this.horzPan = Vector3.zero;
		this.vertPan = Vector3.zero;
		// Same shortening and helper placement as in Awake, using the reset pose.
		if (Physics.Raycast(base.transform.position, base.transform.forward, out this.hit1, float.PositiveInfinity, this.layerMask) && this.hit1.collider.gameObject.CompareTag("CameraCanMove"))
		{
			this.zoomDistance -= Vector3.Distance(this.hit1.point, this.target.position);
			this.desiredTarget.position = this.hit1.point;
			this.desiredCamera.position = this.hit1.point + this.hit1.normal * this.zoomDistance;
			this.desiredCamera.LookAt(this.desiredTarget.position);
			this.panningTransform.position = this.hit1.point + this.hit1.normal * this.zoomDistance;
			this.panningTransform.LookAt(this.hit1.point);
		}
		base.transform.LookAt(this.target.position);
	}

	/// <summary>
	/// desired picks the goal value instead of the smoothed one.
	/// </summary>
	public virtual float GetTargetDistance(bool desired)
	{
		if (!desired)
		{
			return this.currentDistance;
		}
		return this.desiredDistance;
	}

	/// <summary>
	/// Maps the distance through kUtils.NormalizeMinMax with the position-zoom limits; LateUpdate
	/// feeds this to zoom events and the zoom bar.
	/// </summary>
	public virtual float GetTargetDistanceNormalized(bool desired)
	{
		return kUtils.NormalizeMinMax(desired ? this.desiredDistance : this.currentDistance, this.zoomPositionMinimum, this.zoomPositionMaximum);
	}

	public virtual float GetFieldOfView(bool desired)
	{
		if (!desired)
		{
			return this.currentFieldOfView;
		}
		return this.desiredFieldOfView;
	}

	/// <summary>
	/// Same mapping with the field-of-view limits.
	/// </summary>
	public virtual float GetFieldOfViewNormalized(bool desired)
	{
		return kUtils.NormalizeMinMax(desired ? this.desiredFieldOfView : this.currentFieldOfView, this.zoomFieldOfViewMinimum, this.zoomFieldOfViewMaximum);
	}

	public virtual float GetOrthographicSize(bool desired)
	{
		if (!desired)
		{
			return this.currentOrthographicSize;
		}
		return this.desiredOrthographicSize;
	}

	public virtual float GetOrthographicSizeNormalized(bool desired)
	{
		// Same mapping with the orthographic limits.
		return kUtils.NormalizeMinMax(desired ? this.desiredOrthographicSize : this.currentOrthographicSize, this.zoomOrthographicMinimum, this.zoomOrthographicMaximum);
	}

	private void DoRotationGesture()
	{
		// Signed swipe magnitude, negative when the X axis is zero or positive and positive when
		// it is negative; axes (70, 0) give -70.
		float swipeSpeed = Mathf.Sqrt(Mathf.Pow(this.GetInputAxisX(), 2f) + Mathf.Pow(this.GetInputAxisY(), 2f)) * ((this.GetInputAxisX() >= 0f) ? -1f : 1f);
		if (this.rotationGesture && this.rotationGestureStarted)
		{
			// A fast enough swipe against the running direction stops rotation: Clockwise stops on
			// a negative speed and AntiClockwise on a positive one, the opposite of the swipes
			// that start them; a swipe the same way changes nothing and never reaches the start
			// branch.
			if (Mathf.Abs(swipeSpeed) > this.rotationGestureStopSpeed && this.rotating)
			{
				if (this.rotationDirection == RotationDirection.Clockwise && swipeSpeed < 0f)
				{
					this.rotating = false;
					this.rotationGestureStarted = false;
					return;
				}
				if (this.rotationDirection == RotationDirection.AntiClockwise && swipeSpeed > 0f)
				{
					this.rotating = false;
					this.rotationGestureStarted = false;
					return;
				}
			}
			else if (Mathf.Abs(swipeSpeed) > this.rotationGestureStartSpeed && !this.rotating)
			{
				// Starting needs the start threshold: with 65, a swipe of 50 does nothing and 70
				// starts rotation; negative speed starts AntiClockwise, positive Clockwise.
				this.rotating = true;
				this.rotationGestureStarted = false;
				if (swipeSpeed < 0f)
				{
					this.rotationDirection = RotationDirection.AntiClockwise;
					return;
				}
				this.rotationDirection = RotationDirection.Clockwise;
			}
		}
	}

	/// <summary>
	/// Changes the goal in proportion to itself: spreading by 20 pixels with multiplier 0.02 and
	/// zoomSpeed 40 removes 20 * 0.0075 * 40 * 0.02 = 12% of desiredDistance, e.g. 10 to 8.8. A
	/// goal of zero stays zero.
	/// </summary>
	private void DoZoom(float yAxis, float multiplier)
	{
		switch (this.zoomMethod)
		{
		case ZoomMethod.Position:
			this.desiredDistance -= -yAxis * 0.0075f * this.zoomSpeed * multiplier * Mathf.Abs(this.desiredDistance);
			break;
		case ZoomMethod.FieldOfView:
			this.desiredFieldOfView -= -yAxis * 0.0025f * this.zoomSpeed * multiplier * Mathf.Abs(this.desiredFieldOfView);
			break;
		case ZoomMethod.Orthographic:
			this.desiredOrthographicSize -= -yAxis * 0.002f * this.zoomSpeed * multiplier * Mathf.Abs(this.desiredOrthographicSize);
			break;
		}
	}

	/// <summary>
	/// Pans the probe and, on a tagged hit, moves both goals there. Otherwise the pan direction is
	/// rotated by CAMERA_SURFACE_SEARCHANGLE * i degrees to each side, for i from 1 to
	/// CAMERA_SURFACE_SEARCHTIMES, keeping its length, and the first tagged hit wins; each failed
	/// try is undone, so if none succeeds the probe ends where it started.
	/// </summary>
	private void DoSurface(float xAxis, float yAxis, float multiplier)
	{
		// A drag of 10 pixels right with multiplier 0.05 and panSpeed 2 gives horzPan (-1, 0, 0),
		// moving the probe against the finger.
		this.horzPan = Vector3.right * -xAxis * multiplier * this.panSpeed;
		this.vertPan = Vector3.up * -yAxis * multiplier * this.panSpeed;
		this.panningTransform.Translate(this.horzPan, Space.World);
		this.panningTransform.Translate(this.vertPan, Space.World);
		// Untagged hits and total misses both lead to the search; the two search loops differ only
		// in this first ray.
		if (Physics.Raycast(this.panningTransform.position, this.panningTransform.forward, out this.hit1, float.PositiveInfinity, this.layerMask))
		{
			if (this.hit1.collider.gameObject.CompareTag("CameraCanMove"))
			{
				this.desiredTarget.position = this.hit1.point;
				this.desiredCamera.position = this.hit1.point + this.hit1.normal * this.currentDistance;
				this.desiredCamera.LookAt(this.desiredTarget.position);
				this.panningTransform.position = this.desiredCamera.position;
				this.panningTransform.LookAt(this.hit1.point);
				return;
			}
			// Turns the pan just applied into a direction angle and length for the rotated
			// retries.
			this.PanningToDegrees();
			for (int i = 1; i <= kConstants.CAMERA_SURFACE_SEARCHTIMES; i++)
			{
				// First the angle minus the step times i, then below the angle plus it.
				this.newAngle = this.angle - (float)(kConstants.CAMERA_SURFACE_SEARCHANGLE * i);
				this.GetNewAngles();
				// Only the first retry undoes the original pan; later ones start from the position
				// restored after the previous failed try.
				if (i == 1)
				{
					this.panningTransform.Translate(-this.horzPan, Space.World);
					this.panningTransform.Translate(-this.vertPan, Space.World);
				}
				this.horzPan.x = this.newA;
				this.vertPan.y = this.newB;
				this.panningTransform.Translate(this.horzPan, Space.World);
				this.panningTransform.Translate(this.vertPan, Space.World);
				if (Physics.Raycast(this.panningTransform.position, this.panningTransform.forward, out this.hit2, float.PositiveInfinity, this.layerMask))
				{
					if (this.hit2.collider.gameObject.CompareTag("CameraCanMove"))
					{
						this.desiredTarget.position = this.hit2.point;
						this.desiredCamera.position = this.hit2.point + this.hit2.normal * this.currentDistance;
						this.desiredCamera.LookAt(this.desiredTarget.position);
						this.panningTransform.position = this.hit2.point + this.hit2.normal * this.currentDistance;
						this.panningTransform.LookAt(this.hit2.point);
						return;
					}
					this.panningTransform.Translate(-this.horzPan, Space.World);
					this.panningTransform.Translate(-this.vertPan, Space.World);
					this.newAngle = this.angle + (float)(kConstants.CAMERA_SURFACE_SEARCHANGLE * i);
					this.GetNewAngles();
					this.horzPan.x = this.newA;
					this.vertPan.y = this.newB;
					this.panningTransform.Translate(this.horzPan, Space.World);
					this.panningTransform.Translate(this.vertPan, Space.World);
					if (Physics.Raycast(this.panningTransform.position, this.panningTransform.forward, out this.hit3, float.PositiveInfinity, this.layerMask))
					{
						if (this.hit3.collider.gameObject.CompareTag("CameraCanMove"))
						{
							this.desiredTarget.position = this.hit3.point;
							this.desiredCamera.position = this.hit3.point + this.hit3.normal * this.currentDistance;
							this.desiredCamera.LookAt(this.desiredTarget.position);
							this.panningTransform.position = this.hit3.point + this.hit3.normal * this.currentDistance;
							this.panningTransform.LookAt(this.hit3.point);
							return;
						}
						// On the last round with no tagged hit on either side, auto-rotation
						// reverses direction.
						if (i == kConstants.CAMERA_SURFACE_SEARCHTIMES)
						{
							this.PingPong();
						}
						this.panningTransform.Translate(-this.horzPan, Space.World);
						this.panningTransform.Translate(-this.vertPan, Space.World);
					}
					else
					{
						if (i == kConstants.CAMERA_SURFACE_SEARCHTIMES)
						{
							this.PingPong();
						}
						this.panningTransform.Translate(-this.horzPan, Space.World);
						this.panningTransform.Translate(-this.vertPan, Space.World);
					}
				}
				else
				{
					this.panningTransform.Translate(-this.horzPan, Space.World);
					this.panningTransform.Translate(-this.vertPan, Space.World);
					this.newAngle = this.angle + (float)(kConstants.CAMERA_SURFACE_SEARCHANGLE * i);
					this.GetNewAngles();
					this.horzPan.x = this.newA;
					this.vertPan.y = this.newB;
					this.panningTransform.Translate(this.horzPan, Space.World);
					this.panningTransform.Translate(this.vertPan, Space.World);
					if (Physics.Raycast(this.panningTransform.position, this.panningTransform.forward, out this.hit3, float.PositiveInfinity, this.layerMask))
					{
						if (this.hit3.collider.gameObject.CompareTag("CameraCanMove"))
						{
							this.desiredTarget.position = this.hit3.point;
							this.desiredCamera.position = this.hit3.point + this.hit3.normal * this.currentDistance;
							this.desiredCamera.LookAt(this.desiredTarget.position);
							this.panningTransform.position = this.hit3.point + this.hit3.normal * this.currentDistance;
							this.panningTransform.LookAt(this.hit3.point);
							return;
						}
						if (i == kConstants.CAMERA_SURFACE_SEARCHTIMES)
						{
							this.PingPong();
						}
						this.panningTransform.Translate(-this.horzPan, Space.World);
						this.panningTransform.Translate(-this.vertPan, Space.World);
					}
					else
					{
						if (i == kConstants.CAMERA_SURFACE_SEARCHTIMES)
						{
							this.PingPong();
						}
						this.panningTransform.Translate(-this.horzPan, Space.World);
						this.panningTransform.Translate(-this.vertPan, Space.World);
					}
				}
			}
			return;
		}
		// The ray hit nothing, so the same search runs from the pre-pan position.
		this.PanningToDegrees();
		for (int j = 1; j <= kConstants.CAMERA_SURFACE_SEARCHTIMES; j++)
		{
			this.newAngle = this.angle - (float)(kConstants.CAMERA_SURFACE_SEARCHANGLE * j);
			this.GetNewAngles();
			if (j == 1)
			{
				this.panningTransform.Translate(-this.horzPan, Space.World);
				this.panningTransform.Translate(-this.vertPan, Space.World);
			}
			this.horzPan.x = this.newA;
			this.vertPan.y = this.newB;
			this.panningTransform.Translate(this.horzPan, Space.World);
			this.panningTransform.Translate(this.vertPan, Space.World);
			if (Physics.Raycast(this.panningTransform.position, this.panningTransform.forward, out this.hit2, float.PositiveInfinity, this.layerMask) && this.hit2.collider.gameObject.CompareTag("CameraCanMove"))
			{
				this.desiredTarget.position = this.hit2.point;
				this.desiredCamera.position = this.hit2.point + this.hit2.normal * this.currentDistance;
				this.desiredCamera.LookAt(this.desiredTarget.position);
				this.panningTransform.position = this.hit2.point + this.hit2.normal * this.currentDistance;
				this.panningTransform.LookAt(this.hit2.point);
				return;
			}
			else
			{
				this.panningTransform.Translate(-this.horzPan, Space.World);
				this.panningTransform.Translate(-this.vertPan, Space.World);
				this.newAngle = this.angle + (float)(kConstants.CAMERA_SURFACE_SEARCHANGLE * j);
				this.GetNewAngles();
				this.horzPan.x = this.newA;
				this.vertPan.y = this.newB;
				this.panningTransform.Translate(this.horzPan, Space.World);
				this.panningTransform.Translate(this.vertPan, Space.World);
				if (Physics.Raycast(this.panningTransform.position, this.panningTransform.forward, out this.hit3, float.PositiveInfinity, this.layerMask))
				{
					if (this.hit3.collider.gameObject.CompareTag("CameraCanMove"))
					{
						this.desiredTarget.position = this.hit3.point;
						this.desiredCamera.position = this.hit3.point + this.hit3.normal * this.currentDistance;
						this.desiredCamera.LookAt(this.desiredTarget.position);
						this.panningTransform.position = this.hit3.point + this.hit3.normal * this.currentDistance;
						this.panningTransform.LookAt(this.hit3.point);
						return;
					}
					this.panningTransform.Translate(-this.horzPan, Space.World);
					this.panningTransform.Translate(-this.vertPan, Space.World);
					if (j == kConstants.CAMERA_SURFACE_SEARCHTIMES)
					{
						this.PingPong();
					}
				}
				else
				{
					this.panningTransform.Translate(-this.horzPan, Space.World);
					this.panningTransform.Translate(-this.vertPan, Space.World);
					if (j == kConstants.CAMERA_SURFACE_SEARCHTIMES)
					{
						this.PingPong();
					}
				}
			}
		}
	}

	/// <summary>
	/// Keeps lastRotating equal to rotating so LateUpdate's change check stays quiet; notifyControl
	/// also forwards the state to kService.control.
	/// </summary>
	public virtual void SetRotating(bool _rotating, bool notifyControl)
	{
		if (notifyControl)
		{
			kService.control.SetRotating(_rotating, SenderType.Value);
		}
		this.rotating = _rotating;
		this.lastRotating = _rotating;
	}

	/// <summary>
	/// This overload always notifies kService.control.
	/// </summary>
	public virtual void SetRotating(bool _rotating)
	{
		this.SetRotating(_rotating, true);
	}

	/// <summary>
	/// Walks children depth-first; the caller sets the root's own layer.
	/// </summary>
	private void ChangeLayersRecursively(Transform t, int layer)
	{
		foreach (Transform transform in t)
		{
			transform.gameObject.layer = layer;
			this.ChangeLayersRecursively(transform, layer);
		}
	}

	/// <summary>
	/// Turns the pan (a, b) into length c and an angle in degrees that grows clockwise from +X with
	/// Y up: (1,1) gives 315, (1,-1) 45, (-1,1) 225, (-1,-1) 135. A zero pan gives angle 360 and c
	/// 0, so every retry lands on the same spot.
	/// </summary>
	private void PanningToDegrees()
	{
		this.a = this.horzPan.x;
		this.b = this.vertPan.y;
		this.c = Mathf.Sqrt(Mathf.Pow(this.a, 2f) + Mathf.Pow(this.b, 2f));
		// asin results are converted from radians to degrees; only beta and the signs of a and b
		// decide the angle.
		this.alpha = ((this.a != 0f) ? Mathf.Abs(Mathf.Asin(this.a / this.c) * 57.29578f) : 0f);
		this.beta = ((this.b != 0f) ? Mathf.Abs(Mathf.Asin(this.b / this.c) * 57.29578f) : 0f);
		if (this.a >= 0f)
		{
			this.angle = ((this.b >= 0f) ? (360f - this.beta) : this.beta);
		}
		else
		{
			this.angle = ((this.b >= 0f) ? (180f + this.beta) : (180f - this.beta));
		}
	}

	/// <summary>
	/// Reverses PanningToDegrees: picks the quadrant of newAngle and builds signed angles in
	/// radians whose sines give newA and newB at length c; 135 gives -45° for both, i.e. (-0.707c,
	/// -0.707c), 0 gives (c, 0) and 270 gives (0, c).
	/// </summary>
	private void GetNewAngles()
	{
		// A single correction each way; an angle more than one turn out of range stays out of it.
		if (this.newAngle < 0f)
		{
			this.newAngle = 360f + this.newAngle;
		}
		if (this.newAngle >= 360f)
		{
			this.newAngle -= 360f;
		}
		if (this.newAngle > 0f && this.newAngle < 180f)
		{
			if (this.newAngle > 90f)
			{
				this.newAlpha = (this.newAngle - 90f) * -0.017453292f;
				this.newBeta = (180f - this.newAngle) * -0.017453292f;
			}
			else
			{
				this.newAlpha = (90f - this.newAngle) * 0.017453292f;
				this.newBeta = this.newAngle * -0.017453292f;
			}
		}
		else if (this.newAngle > 270f)
		{
			this.newAlpha = (this.newAngle - 270f) * 0.017453292f;
			this.newBeta = (360f - this.newAngle) * 0.017453292f;
		}
		else
		{
			this.newAlpha = (270f - this.newAngle) * -0.017453292f;
			this.newBeta = (this.newAngle - 180f) * 0.017453292f;
		}
		this.newA = this.c * Mathf.Sin(this.newAlpha);
		this.newB = this.c * Mathf.Sin(this.newBeta);
	}

	/// <summary>
	/// Toggles children only; the control objects themselves stay active.
	/// </summary>
	private void SetObjectVisibleRecursively(Transform t, bool visible)
	{
		foreach (Transform transform in t)
		{
			transform.gameObject.SetActive(visible);
			this.SetObjectVisibleRecursively(transform, visible);
		}
	}

	/// <summary>
	/// Flips the auto-rotation direction, and only while rotating.
	/// </summary>
	private void PingPong()
	{
		if (this.rotating)
		{
			if (this.rotationDirection == RotationDirection.AntiClockwise)
			{
				this.rotationDirection = RotationDirection.Clockwise;
				return;
			}
			this.rotationDirection = RotationDirection.AntiClockwise;
		}
	}

	/// <summary>
	/// Axis zoom from _params[1], scaled by frame time and proportional to the goal: axis 1 at 0.02
	/// s with zoomSpeed 40 and distance 10 removes 1 * 0.02 * 0.025 * 40 * 10 = 0.2, giving 9.8; a
	/// positive axis zooms in.
	/// </summary>
	public virtual void OnSetCameraZoomByAxes(object[] _params)
	{
		if (this.zoom)
		{
			float zoomAxis = Convert.ToSingle(_params[1]);
			switch (this.zoomMethod)
			{
			case ZoomMethod.Position:
				this.desiredDistance -= zoomAxis * Time.deltaTime * 0.025f * this.zoomSpeed * Mathf.Abs(this.desiredDistance);
				break;
			case ZoomMethod.FieldOfView:
				this.desiredFieldOfView -= zoomAxis * Time.deltaTime * 0.015f * this.zoomSpeed * Mathf.Abs(this.desiredFieldOfView);
				break;
			case ZoomMethod.Orthographic:
				this.desiredOrthographicSize -= zoomAxis * Time.deltaTime * 0.015f * this.zoomSpeed * Mathf.Abs(this.desiredOrthographicSize);
				break;
			}
			// Makes the next active LateUpdate send the zoom event and show the zoom bar.
			this.zoomEvent = true;
		}
	}

	/// <summary>
	/// When _params[0] is this camera, hides the children of every control object.
	/// </summary>
	public virtual void OnBeforeCameraChange(object[] _params)
	{
		if (_params[0] as kCameraControl == this)
		{
			for (int i = 0; i < this.controlObjects.Length; i++)
			{
				this.SetObjectVisibleRecursively(this.controlObjects[i].transform, false);
			}
		}
	}

	/// <summary>
	/// When _params[1] is this camera, shows those children again.
	/// </summary>
	public virtual void OnCameraChanged(object[] _params)
	{
		if (_params[1] as kCameraControl == this)
		{
			for (int i = 0; i < this.controlObjects.Length; i++)
			{
				this.SetObjectVisibleRecursively(this.controlObjects[i].transform, true);
			}
		}
	}
}
