/*
 * A gaze-driven menu whose panel is kept far below the active camera and whose buttons are picked
 * by looking at them. Each frame Update moves a disabled render camera to the active camera's
 * unconstrained pose plus positionOffset and raycasts from its screen centre onto the panel's
 * layer to place the cursor. It then updates the menu's rotation, button focus, visibility and the
 * head-tilt gesture. The shared flag followY switches modes: while true the menu follows the
 * camera's yaw and hides its buttons, and while false it stays put and can be used. Holding the
 * gaze on a button sends "Focus<id>Button" to this object, which reaches handlers such as
 * FocusLeftButton; these step through ControlButtonEvents or switch control buttons.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

[System.Serializable]
public class VirtualCameraMenu : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	/// <summary>
	/// Update overwrites y every frame with -1.5 times the active camera's far clip plane, so a far
	/// plane of 1000 puts the menu and render camera 1500 units below.
	/// </summary>
	public Vector3 positionOffset = new Vector3(0,-1000,0);
	public VirtualCameraMenuPanel virtualCameraMenuPanel;
	public VirtualCameraMenuHeadTiltState headTiltState = new VirtualCameraMenuHeadTiltState();
	public VirtualCameraMenuUIStereoRender uiStereoRender = new VirtualCameraMenuUIStereoRender();
	public Transform cursorTransform;
	/// <summary>
	/// Button size in pixels before scaling by kGlobals.skinSize; UpdateButton also offsets the
	/// cursor by 0.375 of it on screen to measure the cursor's world size.
	/// </summary>
	public float cursorPixelSize = 45;
	/// <summary>
	/// Seconds a button must stay focused before its Focus message is sent; also the divisor for
	/// the button's fill amount.
	/// </summary>
	public float focusLength = 1;
	/// <summary>
	/// Set to 0 during a camera transition and 1 otherwise; it scales crosshair alpha and button
	/// visibility.
	/// </summary>
	public float uiAlpha = 1;
	public float targetDistance = 1;
	public bool invertedOrbitPositions;
	/// <summary>
	/// Multiples of cursorSize: a cursor nearer to a button than the low bound gives that button's
	/// crosshair alpha 1, and alpha drops linearly to 0 at the high bound.
	/// </summary>
	public float crosshairTresholdLow = 4;
	public float crosshairTresholdHigh = 5;
	public kCameraControl cameraControl;
	public kCameraOrbit cameraOrbit;
	public kCameraFreeview cameraFreeview;
	public kCameraFixed cameraFixed;
	public kCameraAnimated cameraAnimated;
	public kCameraFirstPerson cameraFirstPerson;
	/// <summary>
	/// True makes the menu follow the camera's yaw with its buttons hidden; false holds it still
	/// and interactive. Outside VR, Update forces it back to true every frame.
	/// </summary>
	public bool followY;
	public bool doUpdateScale;
	public bool menuButtonAlwaysVisible;
	public float menuRenderCameraFieldOfView;
	public bool vrVisible;
	public Canvas eyeCanvas;
	public Image[] crosshairImages = new Image[0];
	/// <summary>
	/// Scaled in Awake by Screen.width / 1000, so a 1920-pixel-wide screen gives 38.4.
	/// </summary>
	protected float crosshairImageDefaultSize = 20;
	protected LayoutElement[] crosshairImageLayoutElements = new LayoutElement[0];
	protected float targetAverageDistance = 1;
	protected float neededCameraDistance = 1;
	protected float absoulteUIDistance = 1;
	protected float uiDistance = 0.85f;
	protected float cursorSize = 1;
	protected float screenScale = 0.5f;
	protected float focusRangeFrom = 1;
	protected float focusRangeTo = 1;
	/// <summary>
	/// Base focus radii, multiplied in IsButtonFocused by the panel's scale magnitude; a uniform
	/// scale of 1 gives about 1.732, so the ring runs from about 0.139 to 0.303.
	/// </summary>
	protected float focusRangeFromBase = 0.08f;
	protected float focusRangeToBase = 0.175f;
	protected Camera menuRenderCamera;
	protected Camera uiRenderCamera;
	protected Camera uiRenderCameraLeft;
	protected Camera uiRenderCameraRight;
	protected Camera[] allCameras = new Camera[0];
	protected float crosshairAlphaTresholdLow;
	protected float crosshairAlphaTresholdHigh;
	/// <summary>
	/// Seconds the ray may miss the panel while the menu is held before it resumes following.
	/// </summary>
	private float followYSetTrueDelay = 1.5f;
	protected float cursorDistance;
	protected Vector3 currentGyroEulerAngles;
	protected Vector3 deltaGyroEulerAngles;
	protected Vector3 lastGyroEulerAngles;
	protected Vector3 cursorScreenPoint;
	protected Vector3 buttonScreenPoint;
	protected Vector3 offsettedCursorPosition;
	protected Vector2 screenSize;
	protected Vector2 originalScreenSize;
	protected float buttonDesiredCrosshairAlpha;
	protected TransitionStruct currentTransition;
	protected Collider focusedCollider;
	protected ControlButtonEvents controlButtonEvents;
	protected float focusAngle;
	protected float focusAngleLeft;
	protected float convertedFocusAngle;
	protected float buttonAngle;
	protected float buttonAngleLeft;
	protected float convertedButtonAngle;
	protected Vector3 focusDirection;
	protected Quaternion focusRotation;
	protected int activeButtonCount;
	protected float dialAngle;
	protected bool lastFollowY;
	protected Transform unconstrainedTransform;
	private Color tempColor;
	private Vector3 tempPos;
	/// <summary>
	/// Zero means no timeout is pending; otherwise it is the Time.time at which followY turns true.
	/// </summary>
	private float followYSetTrueTime;

	// Methods
	public virtual void Awake()
	{
		// Stored so Update can spot a resolution change and redo the stereo setup.
		this.originalScreenSize = new Vector2((float)Screen.width, (float)Screen.height);
		this.screenSize = this.originalScreenSize;
		if (this.virtualCameraMenuPanel != null)
		{
			this.virtualCameraMenuPanel.SetVirtualCameraMenu(this);
			// The menu camera stays disabled. It is the ray origin and projection for screen-point
			// conversions, and the parent of both eye cameras.
			this.menuRenderCamera = new GameObject("menuRenderCamera").AddComponent<Camera>();
			this.menuRenderCamera.transform.parent = base.transform;
			this.menuRenderCamera.enabled = false;
			// Sees only the panel's layer, so the raycast and the eye cameras deal with the menu
			// alone.
			this.menuRenderCamera.cullingMask = 1 << this.virtualCameraMenuPanel.gameObject.layer;
			this.menuRenderCamera.clearFlags = CameraClearFlags.SolidColor;
			this.tempColor = this.menuRenderCamera.backgroundColor;
			this.tempColor.a = 0;
			this.menuRenderCamera.backgroundColor = this.tempColor;
			// The left eye covers the left half of the viewport and clears only depth, so it draws
			// over the scene. SetCameraControl and Update later set it to enabled only in VR.
			this.uiRenderCameraLeft = new GameObject("uiRenderCameraLeft").AddComponent<Camera>();
			this.uiRenderCameraLeft.enabled = false;
			this.uiRenderCameraLeft.rect = new Rect(0f, 0f, 0.5f, 1f);
			this.uiRenderCameraLeft.enabled = true;
			this.uiRenderCameraLeft.cullingMask = 1 << this.virtualCameraMenuPanel.gameObject.layer;
			this.uiRenderCameraLeft.clearFlags = CameraClearFlags.Depth;
			this.tempColor = this.uiRenderCameraLeft.backgroundColor;
			this.tempColor.a = 0;
			this.uiRenderCameraLeft.backgroundColor = this.tempColor;
			this.uiRenderCameraLeft.transform.parent = this.menuRenderCamera.transform;
			this.uiRenderCameraLeft.transform.localPosition = Vector3.zero;
			this.uiRenderCameraLeft.transform.localRotation = Quaternion.identity;
			// Mirrors the left eye on the right half of the viewport.
			this.uiRenderCameraRight = new GameObject("uiRenderCameraRight").AddComponent<Camera>();
			this.uiRenderCameraRight.enabled = false;
			this.uiRenderCameraRight.rect = new Rect(0.5f, 0f, 0.5f, 1f);
			this.uiRenderCameraRight.enabled = true;
			this.uiRenderCameraRight.cullingMask = 1 << this.virtualCameraMenuPanel.gameObject.layer;
			this.uiRenderCameraRight.clearFlags = CameraClearFlags.Depth;
			this.tempColor = this.uiRenderCameraRight.backgroundColor;
			this.tempColor.a = 0;
			this.uiRenderCameraRight.backgroundColor = this.tempColor;
			this.uiRenderCameraRight.transform.parent = this.menuRenderCamera.transform;
			this.uiRenderCameraRight.transform.localPosition = Vector3.zero;
			this.uiRenderCameraRight.transform.localRotation = Quaternion.identity;
			this.SetupUIStereoRender();
		}
		else
		{
			DebugLog("!virtualCameraMenuPanel");
		}
		// Collects each crosshair image's LayoutElement; Concat builds a new array for each image.
		for (int i = 0; i < crosshairImages.Length; i++)
		{
			crosshairImageLayoutElements = crosshairImageLayoutElements.Concat(new LayoutElement[] { crosshairImages[i].gameObject.GetComponent<LayoutElement>() }).ToArray();
		}
		for (int i = 0; i < crosshairImageLayoutElements.Length; i++)
		{
			crosshairImageLayoutElements[i].preferredWidth = crosshairImageDefaultSize * (Screen.width / 1000f);
			crosshairImageLayoutElements[i].preferredHeight = crosshairImageDefaultSize * (Screen.width / 1000f);
		}
	}

	public virtual void SetupUIStereoRender()
	{
	}

	/// <summary>
	/// Needs Awake to have created the render cameras first. It takes the optional camera-mode
	/// components from the control's object and passes the lowest layer in the camera's culling
	/// mask to SetLayer.
	/// </summary>
	public virtual void SetCameraControl(kCameraControl _cameraControl)
	{
		cameraControl = _cameraControl;
		cameraOrbit = cameraControl.gameObject.GetComponent<kCameraOrbit>();
		cameraFreeview = cameraControl.gameObject.GetComponent<kCameraFreeview>();
		cameraFixed = cameraControl.gameObject.GetComponent<kCameraFixed>();
		cameraAnimated = cameraControl.gameObject.GetComponent<kCameraAnimated>();
		cameraFirstPerson = cameraControl.gameObject.GetComponent<kCameraFirstPerson>();
		for (int i = 0; i < 32; i++)
		{
			if (k.cameraManager.IsLayerOnLayerMask(i, cameraControl.GetCameraComponent().cullingMask))
			{
				SetLayer(i);
				break;
			}
		}
		this.unconstrainedTransform = cameraControl.GetUnconstrainedTransform();
		this.menuRenderCamera.transform.localPosition = Vector3.zero;
		this.menuRenderCamera.transform.localRotation = Quaternion.identity;
		this.menuRenderCamera.transform.localScale = Vector3.one;
		this.menuRenderCamera.fieldOfView = cameraControl.GetCameraComponent().fieldOfView;
		// One tenth above the deepest camera, so the eye cameras draw last; a maximum depth of 2
		// gives 2.1.
		this.uiRenderCameraLeft.depth = GetMaxCameraDepth() + 0.1f;
		this.uiRenderCameraRight.depth = GetMaxCameraDepth() + 0.1f;
		this.uiRenderCameraLeft.enabled = kGlobals.vr;
		this.uiRenderCameraRight.enabled = kGlobals.vr;
		// Rescales the panel for the newly bound camera.
		this.virtualCameraMenuPanel.DoUpdateScale();
	}

	/// <summary>
	/// The camera list is filled only on a call that finds it empty, then reused. Null entries are
	/// skipped, and since the result starts at 0, all-negative depths return 0.
	/// </summary>
	public virtual float GetMaxCameraDepth()
	{
		if (allCameras.Length == 0)
		{
			allCameras = GameObject.FindObjectsOfType<Camera>();
		}
		float result = 0;
		for (int i = 0; i < allCameras.Length; i++) {
			if (allCameras[i] != null) {
				if (result < allCameras[i].depth) result = allCameras[i].depth;
			}
		}
		return result;
	}

	public virtual void SetClipPlane(float nearClipPlane, float farClipPlane)
	{
		// Clamps the near plane to at least 0.01 before applying it to all three render cameras.
		if (nearClipPlane < 0.01f) nearClipPlane = 0.01f;
		this.menuRenderCamera.nearClipPlane = nearClipPlane;
		this.menuRenderCamera.farClipPlane = farClipPlane;
		this.uiRenderCameraLeft.nearClipPlane = nearClipPlane;
		this.uiRenderCameraLeft.farClipPlane = farClipPlane;
		this.uiRenderCameraRight.nearClipPlane = nearClipPlane;
		this.uiRenderCameraRight.farClipPlane = farClipPlane;
	}

	public virtual void SetLayer(int _layer)
	{
	}

	public virtual void Update()
	{
		if (cameraControl != null)
		{
			// Recomputed each frame so the menu tracks changes to the far plane.
			positionOffset.y = cameraControl.GetCameraComponent().farClipPlane * -1.5f;
			if (virtualCameraMenuPanel.cameraControl != cameraControl)
			{
				virtualCameraMenuPanel.SetCameraControl(cameraControl);
			}
		}
		if (!followY && kGlobals.vr == false)
		{
			followY = true;
		}
		// Rescales the panel only on the frame followY turns false, that is, when the menu is
		// frozen for use.
		if (followY != lastFollowY)
		{
			if (!followY)
			{
				virtualCameraMenuPanel.DoUpdateScale();
			}
			lastFollowY = this.followY;
		}
		if ((Screen.width != screenSize.x || Screen.height != screenSize.y))
		{
			this.screenSize.x = Screen.width;
			this.screenSize.y = Screen.height;
			this.SetupUIStereoRender();
		}
		// Order matters: rotation and buttons use the cursor placed by UpdateRaycast at the end of
		// the previous Update.
		UpdateRotation(followY);
		UpdateButtons();
		UpdateButtonVisibility();
		UpdateHeadTiltState();
		UpdateCameraChange();
		if (uiRenderCameraLeft != null && uiRenderCameraRight != null)
		{
			this.uiRenderCameraLeft.enabled = kGlobals.vr;
			this.uiRenderCameraRight.enabled = kGlobals.vr;
		}
		// The crosshair shows only in VR while the menu is held; the eye canvas is activated or
		// deactivated only when its state differs.
		bool crosshairVisibility = kGlobals.vr && !followY;
		for (int i = 0; i < crosshairImages.Length; i++)
		{
			if (crosshairImages[i] != null)
			{
				this.tempColor = crosshairImages[i].color;
				this.tempColor.a = crosshairVisibility ? 1 : 0;
				crosshairImages[i].color = this.tempColor;
			}
		}
		if (eyeCanvas != null)
		{
			if (eyeCanvas.gameObject.activeSelf && crosshairVisibility == false)
			{
				eyeCanvas.gameObject.SetActive(crosshairVisibility);
			}
			else if (!eyeCanvas.gameObject.activeSelf && crosshairVisibility == true)
			{
				eyeCanvas.gameObject.SetActive(crosshairVisibility);
			}
		}
		if (menuRenderCamera != null && cameraControl != null && unconstrainedTransform != null)
		{
			menuRenderCamera.fieldOfView = cameraControl.GetCameraComponent().fieldOfView;
			if (uiRenderCameraLeft != null)
			{
				uiRenderCameraLeft.fieldOfView = cameraControl.GetCameraComponent().fieldOfView;
			}
			if (uiRenderCameraRight != null)
			{
				uiRenderCameraRight.fieldOfView = cameraControl.GetCameraComponent().fieldOfView;
			}
			if (cameraControl.GetCameraInputTransform() != null)
			{
				tempPos = menuRenderCamera.transform.eulerAngles;
				tempPos.z = cameraControl.GetCameraInputTransform().eulerAngles.z;
				menuRenderCamera.transform.eulerAngles = tempPos;
			}
			// The render camera copies the unconstrained pose, shifted by the same offset as the
			// menu, so it sees the panel from the pose the viewer has relative to the scene.
			menuRenderCamera.transform.position = this.unconstrainedTransform.position + this.positionOffset;
			menuRenderCamera.transform.rotation = this.unconstrainedTransform.rotation;
			UpdateRaycast();
			if (cameraControl.GetCameraInputTransform() != null)
			{
				currentGyroEulerAngles = cameraControl.GetCameraInputTransform().eulerAngles;
			}					
			// Wraps each angle into -180 to 180, so a pitch of 350 becomes -10.
			if (currentGyroEulerAngles.x > 180f) {
				currentGyroEulerAngles.x -= 360f;
			} else if (currentGyroEulerAngles.x < -180f) {
				currentGyroEulerAngles.x += 360f;
			}
			if (currentGyroEulerAngles.y > 180f) {
				currentGyroEulerAngles.y -= 360f;
			} else if (currentGyroEulerAngles.y < -180f) {
				currentGyroEulerAngles.y += 360f;
			}
			if (currentGyroEulerAngles.z > 180f) {
				currentGyroEulerAngles.z -= 360f;
			} else if (currentGyroEulerAngles.z < -180f) {
				currentGyroEulerAngles.z += 360f;
			}
			// Folds roll into -90 to 90, so 170 becomes -10 and upside-down counts as near level.
			if (currentGyroEulerAngles.z > 90f) {
				currentGyroEulerAngles.z -= 180f;
			} else if (currentGyroEulerAngles.z < -90f) {
				currentGyroEulerAngles.z += 180f;
			}
			deltaGyroEulerAngles = currentGyroEulerAngles - lastGyroEulerAngles;
			lastGyroEulerAngles = currentGyroEulerAngles;
		}
	}
	
	/// <summary>
	/// A three-step gesture, checked only while pitch stays within ±60. Roll goes below threshold,
	/// then beyond tiltRange, then below threshold again. A click fires only if the return comes
	/// less than timeInterval after the tilt; with the defaults, a tilt at 3.0 s and a return at
	/// 3.3 s clicks. A return at 3.8 s only resets the state.
	/// </summary>
	public virtual void UpdateHeadTiltState()
	{
		if (currentGyroEulerAngles.x < 60f && currentGyroEulerAngles.x > -60f)
		{
			if (!headTiltState.atBaseStart)
			{
				if (Mathf.Abs(currentGyroEulerAngles.z) < headTiltState.threshold)
				{
					headTiltState.atBaseStart = true;
				}
			} else if (!headTiltState.atTilt)
			{
				if (Mathf.Abs(currentGyroEulerAngles.z) > headTiltState.tiltRange)
				{
					headTiltState.atTilt = true;
					headTiltState.atTiltTime = Time.time;
				}
			} else if (!headTiltState.atBaseEnd)
			{
				if (Mathf.Abs(currentGyroEulerAngles.z) < headTiltState.threshold)
				{
					headTiltState.atBaseEnd = true;
					headTiltState.atBaseEndTime = Time.time;
					if (headTiltState.atBaseEndTime - headTiltState.atTiltTime < headTiltState.timeInterval)
					{
						ClickMenuButton();
					}
					headTiltState.atBaseStart = false;
					headTiltState.atTilt = false;
					headTiltState.atBaseEnd = false;
					headTiltState.atTiltTime = 0;
					headTiltState.atBaseEndTime = 0;
				}
			}
		}
	}
	
	/// <summary>
	/// Sets the menu's pitch to the camera's, negated when the camera is not orbiting, so the panel
	/// lines up with the view, then toggles followY.
	/// </summary>
	public virtual void ClickMenuButton()
	{
		DebugLog(gameObject.name + " - ClickMenuButton() " ?? "");
		tempPos = transform.localRotation.eulerAngles;
		if (cameraOrbit != null)
		{
			tempPos.x = unconstrainedTransform.rotation.eulerAngles.x;
		}
		else
		{
			tempPos.x = unconstrainedTransform.rotation.eulerAngles.x * -1;
		}
		this.transform.localRotation = Quaternion.Euler(tempPos);
		FocusMenuButton();
	}

	/// <summary>
	/// Yaw is copied only when following; pitch and roll keep the menu's own values. An orbit
	/// camera centres the menu on its target with the same yaw. Other cameras centre it on the
	/// camera with yaw turned by 180.
	/// </summary>
	public virtual void UpdateRotation(bool _followY)
	{
		if (menuRenderCamera != null && cameraControl != null)
		{
			tempPos = this.transform.eulerAngles;
			if (cameraOrbit != null)
			{
				if (_followY)
				{
					tempPos.y = menuRenderCamera.transform.eulerAngles.y;
				}
				this.transform.position = cameraOrbit.target.position + this.positionOffset;
			}
			else
			{
				if (_followY)
				{
					tempPos.y = menuRenderCamera.transform.eulerAngles.y - 180;
				}
				this.transform.position = cameraControl.transform.position + this.positionOffset;
			}
			transform.eulerAngles = tempPos;
		}
	}

	public virtual void UpdateRaycast()
	{	
		RaycastHit raycastHit = new RaycastHit();
		if (menuRenderCamera != null)
		{
			// Casts from the screen centre against the panel's layer only.
			Ray ray = menuRenderCamera.ScreenPointToRay(new Vector2(this.screenSize.x * 0.5f, this.screenSize.y * 0.5f));
			if (Physics.Raycast(ray, out raycastHit, Mathf.Infinity, 1 << virtualCameraMenuPanel.gameObject.layer) && raycastHit.collider != null)
			{
				this.focusedCollider = raycastHit.collider;
				this.cursorTransform.position = raycastHit.point;
				// A hit cancels any pending return to following.
				followYSetTrueTime = 0;
			}
			else
			{
				// On a miss while held, the timeout starts once; a miss at t = 10 makes the menu
				// follow again at 11.5 unless a hit comes first.
				if (!followY && followYSetTrueTime == 0)
				{
					followYSetTrueTime = Time.time + followYSetTrueDelay;
				}
				// A missed ray parks the cursor at the world origin.
				this.cursorTransform.position = Vector3.zero;
			}
			if (followYSetTrueTime > 0 && Time.time > followYSetTrueTime)
			{
				followY = true;
				followYSetTrueTime = 0;
			}
		}
	}

	public virtual void UpdateButtons()
	{
		// Runs only in VR while the menu is held and the panel is active. Each button starts one
		// coroutine per frame, which runs synchronously up to its first yield.
		if (kGlobals.vr && !this.followY && this.virtualCameraMenuPanel != null && this.virtualCameraMenuPanel.gameObject.activeInHierarchy)
		{
			for (int i = 0; i < this.virtualCameraMenuPanel.buttons.Length; i++)
			{
				StartCoroutine(this.UpdateButton(this.virtualCameraMenuPanel.buttons[i]));
			}
		}
	}

	/// <summary>
	/// Turns positions around the panel into dial angles from 0 to 360, measured from the panel's
	/// down axis and mirrored as 360 minus the angle on the right side. A button is focused when
	/// the cursor lies inside the distance ring and within half a sector of the button.
	/// </summary>
	public virtual bool IsButtonFocused(VirtualCameraMenuButton button)
	{
		focusRangeFrom = focusRangeFromBase * virtualCameraMenuPanel.transform.localScale.magnitude;
		focusRangeTo = focusRangeToBase * virtualCameraMenuPanel.transform.localScale.magnitude;
		focusDirection = this.cursorTransform.position - virtualCameraMenuPanel.transform.position;
		if (focusDirection != Vector3.zero)
		{
			focusRotation = Quaternion.LookRotation(focusDirection, transform.forward * -1);
		}
		focusAngle = Vector3.Angle(this.cursorTransform.position - this.virtualCameraMenuPanel.transform.position, this.transform.up * -1);
		focusAngleLeft = Vector3.Angle(this.cursorTransform.position - this.virtualCameraMenuPanel.transform.position, this.transform.right * -1);
		// Example: a cursor 90° from down whose angle to the left axis is 180 becomes 270.
		if (focusAngleLeft > 90f)
		{
			convertedFocusAngle = 360 - focusAngle;
		}
		else
		{
			convertedFocusAngle = focusAngle;
		}
		buttonAngle = Vector3.Angle(button.transform.position - this.virtualCameraMenuPanel.transform.position, this.transform.up * -1);
		buttonAngleLeft = Vector3.Angle(button.transform.position - this.virtualCameraMenuPanel.transform.position, this.transform.right * -1);
		if (buttonAngleLeft > 90f)
		{
			convertedButtonAngle = 360 - buttonAngle;
		}
		else
		{
			convertedButtonAngle = buttonAngle;
		}
		button.SetButtonFocused(false);
		button.SetButtonAtRange(false);
		activeButtonCount = 0;
		for (int i = 0; i < this.virtualCameraMenuPanel.buttons.Length; i++)
		{
			if (this.virtualCameraMenuPanel.buttons[i].IsActive())
			{
				activeButtonCount++;
			}
		}
		// Sectors split the full circle among the active buttons, so 4 active buttons give 90°,
		// and focus needs a difference under 45°.
		dialAngle =  360f / activeButtonCount;
		button.SetAngleDifference(Mathf.Abs(convertedFocusAngle - convertedButtonAngle));
		// Takes the shorter way round: dial angles 350 and 10 differ by 340, which becomes 20.
		if (button.GetAngleDifference() > 180f)
		{
			button.SetAngleDifference(Mathf.Abs(button.GetAngleDifference() - 360));
		}			
		if (focusDirection.magnitude > focusRangeFrom && focusDirection.magnitude < focusRangeTo)
		{
			button.SetButtonAtRange(true);
			if (button.GetAngleDifference() < (dialAngle * 0.5f))
			{
				button.SetButtonFocused(true);
			}
		}
		// Editor debug line along the cursor direction: the button's colour when focused, red when
		// only in range, white otherwise. focusRotation keeps its last value when the cursor sits
		// at the panel centre.
		if (button.GetButtonFocused())
		{
			Debug.DrawLine(virtualCameraMenuPanel.transform.position + focusRotation * Vector3.forward * focusRangeFrom, virtualCameraMenuPanel.transform.position + focusRotation * Vector3.forward * focusRangeTo, button.color);
		}
		else if (button.GetButtonAtRange())
		{
			Debug.DrawLine(virtualCameraMenuPanel.transform.position + focusRotation * Vector3.forward * focusRangeFrom, virtualCameraMenuPanel.transform.position + focusRotation * Vector3.forward * focusRangeTo, Color.red);
		}
		else
		{
			Debug.DrawLine(virtualCameraMenuPanel.transform.position + focusRotation * Vector3.forward * focusRangeFrom, virtualCameraMenuPanel.transform.position + focusRotation * Vector3.forward * focusRangeTo, Color.white);
		}
		return button.GetButtonFocused();
	}

	public virtual IEnumerator UpdateButton(VirtualCameraMenuButton button)
	{
		if (cursorTransform != null)
		{
			button.SetSize(cursorPixelSize * kGlobals.skinSize);
			if (menuRenderCamera != null)
			{
				cursorScreenPoint = menuRenderCamera.WorldToScreenPoint(cursorTransform.transform.position);
				buttonScreenPoint = menuRenderCamera.WorldToScreenPoint(button.GetPosition());
				offsettedCursorPosition = menuRenderCamera.ScreenToWorldPoint(cursorScreenPoint + new Vector3(cursorPixelSize * 0.375f * kGlobals.skinSize, cursorPixelSize * 0.375f * kGlobals.skinSize, 0));
			}
			// The cursor's world size is the distance to a point 0.375 × pixel size × skin size
			// away on screen.
			cursorSize = Vector3.Distance(cursorTransform.position, offsettedCursorPosition);
			crosshairAlphaTresholdLow = cursorSize * crosshairTresholdLow;
			crosshairAlphaTresholdHigh = cursorSize * crosshairTresholdHigh;
			cursorDistance = Vector3.Distance(cursorTransform.position, button.GetPosition());

			// Example: cursorSize 0.01 gives bounds 0.04 and 0.05, so a distance of 0.045 gives 1
			// - 0.005/0.01 = 0.5. Distances inside 0.04 give 1, and distances past 0.05 go below
			// 0.
			buttonDesiredCrosshairAlpha = 1f - Mathf.Max(0f, cursorDistance - crosshairAlphaTresholdLow) / (crosshairAlphaTresholdHigh - crosshairAlphaTresholdLow);
			button.SetDesiredCrosshairAlpha(buttonDesiredCrosshairAlpha * uiAlpha);
			if (IsButtonFocused(button))
			{
				// The start time is set only on the first focused frame, so it marks when a
				// continuous gaze began.
				if (!button.GetFocusing())
				{
					button.SetFocusStartTime(Time.time);
				}
				button.SetFocusing(true);
			}
			else
			{
				button.SetFocusing(false);
				button.SetFocusStartTime(0);
			}
			// Clearing the start time makes the message fire once per continuous gaze. Because the
			// button stays focusing, the start time is not set again until focus is lost.
			if (button.GetFocusing() && Time.time > button.GetFocusStartTime() + focusLength && button.GetFocusStartTime() > 0)
			{
				button.SetFocusStartTime(0);
				// Most buttons flash for 0.1 s before the message is sent. The Texts button
				// instead shows the current kGlobals.texts state, which its handler then flips.
				if (!kUtils.StringsEqual(button.id, "Texts"))
				{
					button.Highlight();
					yield return new WaitForSeconds(0.1f);
					button.ResetMaterial();
				}
				else if (kGlobals.texts)
				{
					button.ResetMaterial();
				}
				else
				{
					button.Highlight();
				}
				gameObject.SendMessage("Focus" + button.id + "Button", null, SendMessageOptions.DontRequireReceiver);
			}
			if (menuRenderCamera != null)
			{
				button.SetAnchoredPosition(menuRenderCamera.WorldToScreenPoint(button.GetPosition()));
			}
			if (!button.GetFocusing())
			{
				button.SetFillAmount(1);
			}
			else
			{
				// Fraction of the dwell left: with focusLength 1 and 0.25 s of gaze, the fill is
				// 0.75.
				button.SetFillAmount((button.GetFocusStartTime() + focusLength - Time.time) / focusLength);
			}
		}
	}

	public virtual void UpdateButtonVisibility()
	{
		if (virtualCameraMenuPanel != null)
		{
			for (int i = 0; i < virtualCameraMenuPanel.buttons.Length; i++)
			{
				UpdateButtonVisibility(virtualCameraMenuPanel.buttons[i]);
			}
		}
	}

	/// <summary>
	/// During a camera transition the UI fades to 0 and the menu is forced to follow. Buttons are
	/// visible only while the menu is held.
	/// </summary>
	public virtual void UpdateButtonVisibility(VirtualCameraMenuButton button)
	{
		if (k.cameraManager != null)
		{
			currentTransition = k.cameraManager.GetCurrentTransition(); 
			if (currentTransition != null)
			{
				uiAlpha = 0;
				followY = true;
			}
			else
			{
				uiAlpha = 1;
			}
		}
		if (!followY)
		{
			button.SetVisibility(uiAlpha);
		}
		else
		{
			button.SetVisibility(0);
		}
	}

	/// <summary>
	/// Toggles between following and held; freezing rescales the panel.
	/// </summary>
	public virtual void FocusMenuButton()
	{
		followY = !followY;
		if (!followY)
		{
			virtualCameraMenuPanel.DoUpdateScale();
		}
	}

	/// <summary>
	/// Tries the previous event in the current sequence first. Otherwise, in control-button mode,
	/// it switches to the previous control button. Otherwise (DoNextEvent clears that mode), it
	/// restores the mode and clicks the current control button again by its index.
	/// </summary>
	public virtual void FocusLeftButton()
	{
		DebugLog(gameObject.name + " - FocusLeftButton " ?? "");
		if (this.controlButtonEvents != null)
		{
			if (this.controlButtonEvents.HasPreviousEvent())
			{
				this.controlButtonEvents.DoPreviousEvent();
			}
			else if (this.controlButtonEvents.IsControlButtonEvent())
			{
				k.controlButtons.SwitchToPreviousButton();
			}
			else
			{
				this.controlButtonEvents.SetControlButtonEvent(true);
				for (int i = 0; i < kControlButtons.buttons.Length; i++)
				{
					if (kControlButtons.buttons[i] == k.controlButtons.GetCurrentButton())
					{
						k.controlButtons.ClickControlButton(i, i);
						break;
					}
				}
			}
		}
		else
		{
			k.controlButtons.SwitchToPreviousButton();
		}
	}

	public virtual void FocusMenu3DButton()
	{
	}

	public virtual void FocusTextsButton()
	{
		// Inverts the global texts setting.
		k.control.SetTexts(kGlobals.texts == false);
	}

	public virtual void FocusWalkButton()
	{
		// Fires a control-button click for the button with id "Seta", passing the current button.
		kService.events.DoControlButtonClick(k.controlButtons.GetButton("Seta"), kService.controlButtons.GetCurrentButton());
	}

	/// <summary>
	/// Advances the event sequence while one remains; otherwise it switches to the next control
	/// button.
	/// </summary>
	public virtual void FocusRightButton()
	{
		DebugLog(gameObject.name + " - FocusRightButton " ?? "");
		if (this.controlButtonEvents != null)
		{
			if (this.controlButtonEvents.HasNextEvent())
			{
				this.controlButtonEvents.DoNextEvent();
			}
			else
			{
				k.controlButtons.SwitchToNextButton();
			}
		}
		else
		{
			k.controlButtons.SwitchToNextButton();
		}
	}

	/// <summary>
	/// Empty here; subclasses can override it to log.
	/// </summary>
	public virtual void DebugLog(string log)
	{
	}

	public virtual void OnDrawGizmos()
	{
		if (cursorTransform != null)
		{
			Gizmos.color = Color.white;
			Gizmos.DrawWireSphere(cursorTransform.position, cursorSize);
			Gizmos.DrawLine(virtualCameraMenuPanel.transform.position, cursorTransform.position);
		}
	}

	/// <summary>
	/// Hides the eye canvas and forces following. With followY true, UpdateButtons does nothing and
	/// UpdateButtonVisibility sets every button to 0.
	/// </summary>
	public virtual void OnDisable()
	{
		if (this.eyeCanvas != null)
		{
			this.eyeCanvas.gameObject.SetActive(false);
		}
		this.followY = true;
		UpdateButtons();
		UpdateButtonVisibility();
	}

	/// <summary>
	/// Rebinds to the manager's current camera when it changes and snaps the menu's yaw to it at
	/// once.
	/// </summary>
	public virtual void UpdateCameraChange()
	{
		if (k.cameraManager != null && cameraControl != k.cameraManager.GetCurrentCamera())
		{
			SetCameraControl(k.cameraManager.GetCurrentCamera());
			UpdateRotation(true);
		}
	}
	
	/// <summary>
	/// Called from ControlButtonEvents.Awake. While this is null, the left and right handlers only
	/// switch control buttons.
	/// </summary>
	public virtual void SetControlButtonEvents(ControlButtonEvents _controlButtonEvents)
	{
		this.controlButtonEvents = _controlButtonEvents;
	}
}
