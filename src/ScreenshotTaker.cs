/*
 * Runs a free-fly screenshot camera. While functions are active, it hides overlay UI, copies the
 * scene camera's settings onto its own camera, and on each LateUpdate moves that camera from
 * keyboard and mouse input. Movement is either free, using smoothed and decaying offsets, or an
 * orbit around a pivot at targetDistance. String fields hold text copies of the tuning values,
 * which ChangeCameraSettings parses every frame and AdjustCameraSettings refills. C swaps cameras,
 * and space arms a capture that TakeScreenshot runs on the next frame with adjusted anti-aliasing.
 * Registered reflection objects are messaged whenever capture mode turns on or off.
 */
using UnityEngine;
using System.Linq;


[System.Serializable]
public class ScreenshotTaker : MonoBehaviour
{
	[HideInInspector] public string additionalProperties; // Use it to tell the screenshot name system where you are or something else
	public Camera cam; // If we want to use pre-defined camera and use it freely this should be referenced to whatever the camera we want to use
	/// <summary>
	/// Passed as the scale factor to ScreenCapture.CaptureScreenshot; a value above 1 also makes
	/// TakeScreenshot set anti-aliasing to 0 instead of 8. While functions are active, a parsable
	/// superSizeValue overwrites it every frame.
	/// </summary>
	public int superSize;
	/// <summary>
	/// Base speed: holding Shift triples it into actualCameraMovementSpeed, which also caps every
	/// acceleration ramp in TranslateCamera.
	/// </summary>
	public float cameraMovementSpeed = 1.0f;
	public float cameraLookAroundSpeed = 2.0f;
	/// <summary>
	/// This and the next two fields only record what AdjustCameraSettings copied; later edits
	/// through the text fields go straight to cam without updating them.
	/// </summary>
	public float nearClipPlanePosition; // space towards the point the object starts to render, if the point is '0.01' it means that the object would render regardless how close it is
	public float farClipPlanePosition; // how far the area should be rendered
	public float fieldOfView = 60.0f; // controls camera lens 'zoom'
	/// <summary>
	/// Multiplied by Time.deltaTime to form the SmoothDamp smooth time in free mode; 0.1 at 60 fps
	/// gives about 0.0017 s, so the camera follows its target almost at once.
	/// </summary>
	private float lerpRate = 0.1f;
	/// <summary>
	/// Per-second decay factor: released motion is multiplied by damping^deltaTime each frame, so
	/// 0.008 leaves 0.8% after one second, or about 0.923 per frame at 60 fps.
	/// </summary>
	private float damping = 0.008f;
	/// <summary>
	/// Local z offset given to targetTransform every LateUpdate; in orbit mode the camera rotates
	/// around that transform's position.
	/// </summary>
	private float targetDistance = 10.0f;
	/// <summary>
	/// Toggled by F; true selects orbit mode in TranslateCamera and RotateCamera and stops
	/// ChangeCameraSettings from changing targetDistance.
	/// </summary>
	private bool useTargetDistance = false;
	private bool crosshair = true;
	/// <summary>
	/// Borrowed from a temporary sphere in Awake.
	/// </summary>
	private Mesh crosshairMesh;
	private Material crosshairMaterial;
	private bool freeFlyCameraIsActive = false; // let us know whether we are using a free fly camera
	/// <summary>
	/// Set by ActivateFunctions and forced back to false on any frame where k.control evaluates
	/// false.
	/// </summary>
	private bool functionsAreActive = false; // enables the futher usage of ScreenShot Template
	private int parsedIntNumber; // used to receive values across methods
	private float parsedFloatNumber; // used to receive float values across methods
	/// <summary>
	/// Set when TakeScreenshot starts a capture; the next LateUpdate with functions active clears
	/// it and re-enables k.testMode.
	/// </summary>
	private bool turnOnTestMode = false; // used to automatically enable Test Mode once we turn off 'functions are active'
	private bool turnOnGUI = false; // used to control when to turn off crosshairs and GUI
	private bool showSettings = false; // shows settings or not
	private bool reflectionSettingsEnabled = false; // sets reflection settings for screenshot
	/// <summary>
	/// Set by a space release in TakeScreenshot; the run on the following frame sees it and
	/// performs the capture.
	/// </summary>
	private bool qualitySettingsSet = false; // set quality settings
	/// <summary>
	/// Text copies of the tuning values; a string that fails to parse, such as an empty one, leaves
	/// the numeric value unchanged.
	/// </summary>
	[HideInInspector] public string superSizeValue = "";
	[HideInInspector] public string cameraMovementSpeedValue = "";
	[HideInInspector] public string cameraLookAroundSpeedValue = "";
	[HideInInspector] public string nearClipPlaneValue = "";
	[HideInInspector] public string farClipPlaneValue = "";
	[HideInInspector] public string fieldOfViewValue = "";
	[HideInInspector] private string lerpRateValue = "";
	[HideInInspector] private string dampValue = "";
	[HideInInspector] private string targetDistanceValue = "";
	private Transform targetTransform;
	/// <summary>
	/// Both start empty rather than null so the loops in SetScreenshotReflectionSettings need no
	/// null check.
	/// </summary>
	private GameObject[] mirrorReflections = new GameObject[0];
	private GameObject[] reflectionControls = new GameObject[0];
	private bool lockCamera;
	/// <summary>
	/// Anti-aliasing level saved before a capture and restored after it.
	/// </summary>
	private int currentAA;
	private GameObject screenshotTaker_target;
	/// <summary>
	/// Marker object whose MeshRenderer is toggled with the crosshair and whose layer is matched to
	/// cam's culling mask.
	/// </summary>
	private GameObject screenshotTaker_target_target;
	/// <summary>
	/// Cleared on each switch to free fly so the marker layer is chosen again against the newly
	/// copied culling mask.
	/// </summary>
	private bool crosshairLayerChanged = false;
	private bool isTargetCreated;
	/// <summary>
	/// Set true on every frame outside orbit mode and cleared on the first frame inside it.
	/// </summary>
	private bool changeTargetToggle = true;
	/// <summary>
	/// Remembers the crosshair state from before F entered orbit mode, so leaving orbit mode can
	/// restore it.
	/// </summary>
	private bool wasCrossHairOn;
	
	/// <summary>
	/// SmoothDamp velocity for translation; it must persist between frames for the damping to be
	/// continuous.
	/// </summary>
	private Vector3 camTranslateVelocity = Vector3.zero;
	private kCameraControl currentCam;
	/// <summary>
	/// Acceleration ramps: each grows by deltaTime/10 per frame a key is held, which is 0.1 per
	/// second, so at speed 1 a ramp takes 10 s to reach its cap.
	/// </summary>
	private float strafeAccelSpeed = 0.0f;
	private float fwdBwdAccelSpeed = 0.0f;
	private float upDownAccelSpeed = 0.0f;
	private float panAccelSpeed = 0.0f;
	private float panXAccelSpeed = 0.0f;
	private float panYAccelSpeed = 0.0f;
	/// <summary>
	/// Per-frame offsets summed into the SmoothDamp target in free mode; they hold while a key is
	/// down and decay after it is released.
	/// </summary>
	private Vector3 newPositionFwdBack = new Vector3 (0, 0, 0);
	private Vector3 newPositionStrafe = new Vector3 (0, 0, 0);
	private Vector3 newPositionUpDown = new Vector3 (0, 0, 0);
	private Vector3 newPositionPanX = new Vector3 (0, 0, 0);
	private Vector3 newPositionPanY = new Vector3 (0, 0, 0);
	/// <summary>
	/// Decay flags per axis: x for forward/back, y for strafe or orbit yaw, z for up/down or orbit
	/// pitch. A value of 1 means the axis is coasting, and 0 means it is idle or driven by a key.
	/// </summary>
	private Vector3 dampVector = new Vector3 (0, 0, 0);
	private Vector2 dampPan = new Vector2 (0, 0);
	private Vector3 camRotationVelocity = Vector3.zero;
	private bool isDistanceSaved = false;
	private float savedDistance;
	/// <summary>
	/// Signed axis factors used while coasting in orbit mode; they decay toward zero under damping.
	/// </summary>
	private float savedXAxis;
	private float savedYAxis;
	private float savedXAxisPan;
	private float savedYAxisPan;
	private float savedFwd;
	/// <summary>
	/// Speeds captured at key release and used as the constant magnitude for coasting in orbit
	/// mode.
	/// </summary>
	private float savedFwdSpeed;
	private float savedStrafeSpeed;
	private float savedUpDownSpeed;
	private float actualCameraMovementSpeed;
	/// <summary>
	/// Accumulated orbit angles; zero is treated as unset and reseeded from the current euler
	/// angles.
	/// </summary>
	private float currentX;
	private float currentY;
	/// <summary>
	/// Rotation delta for free mode, set while the right mouse button is held and decaying
	/// afterwards.
	/// </summary>
	private Vector3 plusAngles = new Vector3(0f, 0f, 0f);

	public virtual float GetLerpRate()
	{
		return lerpRate;
	}
	public virtual float GetDamping()
	{
		return damping;
	}
	public virtual float GetTargetDistance()
	{
		return targetDistance;
	}
	public virtual bool GetUseTargetDistance()
	{
		return useTargetDistance;
	}
	public virtual bool GetCrosshair()
	{
		return crosshair;
	}
	public virtual string GetLerpRateValue()
	{
		return lerpRateValue;
	}
	public virtual string GetDampValue()
	{
		return dampValue;
	}
	public virtual string GetTargetDistanceValue()
	{
		return targetDistanceValue;
	}
	/// <summary>
	/// While functions are active, ChangeCameraSettings overwrites these setters' values on the
	/// next frame whenever the matching text field parses.
	/// </summary>
	public virtual void SetLerpRate(float newLerpRate)
	{
		lerpRate = newLerpRate;
	}
	public virtual void SetDamping(float newDamping)
	{
		damping = newDamping;
	}
	public virtual void SetTargetDistance(float newTargetDistance)
	{
		targetDistance = newTargetDistance;
	}
	public virtual void SetUseTargetDistance(bool newUseTargetDistance)
	{
		useTargetDistance = newUseTargetDistance;
	}
	public virtual void SetCrosshair(bool newCrosshair)
	{
		crosshair = newCrosshair;
	}
	public virtual void SetLerpRateValue(string newLerpRateValue)
	{
		lerpRateValue = newLerpRateValue;
	}
	public virtual void SetDampValue(string newDampValue)
	{
		dampValue = newDampValue;
	}
	public virtual void SetTargetDistanceValue(string newTargetDistanceValue)
	{
		targetDistanceValue = newTargetDistanceValue;
	}
	public virtual void AddMirrorReflection(GameObject _object) {
		// Builds a new array on each call, and duplicates are not filtered, so an object added
		// twice receives each message twice.
		mirrorReflections = mirrorReflections.Concat(new GameObject[] { _object }).ToArray();
	}
	
	public virtual void AddReflectionControl(GameObject _object) {
		reflectionControls = reflectionControls.Concat(new GameObject[] { _object }).ToArray();
	}
	
	/// <summary>
	/// Called on every frame where k.control evaluates false.
	/// </summary>
	public virtual void ResetScreenshotReflections() {
		mirrorReflections = new GameObject[0];
		reflectionControls = new GameObject[0];
	}
	
	// draw the current camera's background texture into its target texture
	public virtual void OnPreRender()
	{
		// Unity calls OnPreRender only for a component on a camera's GameObject; for depth-only
		// clears it draws the background texture first so the scene renders over it, and a null
		// targetTexture makes the blit write to the screen.
		if (k.service != null)
		{
			kCameraControl cc = k.cameraManager.GetCurrentCamera();
			if ((cc.GetComponent<Camera>().clearFlags == CameraClearFlags.Depth) && cc.backgroundTexture)
			{
				Graphics.Blit(cc.backgroundTexture, cc.GetComponent<Camera>().targetTexture);
			}
		}
	}

	public virtual bool GetFreeFlyCameraStatus()
	{
		return freeFlyCameraIsActive;
	}

	public virtual void ActivateFunctions(bool value)
	{
		// Turning functions on while the settings panel shows closes it and recopies the scene
		// camera's settings, which also refreshes every text field; turning them off shows the
		// panel.
		functionsAreActive = value;

		if (value)
		{
			if (showSettings)
			{
				if (k.service != null)
				{
					// hide settings
					showSettings = false;

					AdjustCameraSettings(k.cameraManager.GetCurrentCamera().GetComponent<Camera>());
				}
			}
		}
		else
		{
			showSettings = true;
		}
	}

	public virtual void Awake()
	{
		// The sphere exists only to lend its mesh and material, and Object.Destroy removes it at
		// the end of the frame.
		var target_cs = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		crosshairMesh = target_cs.GetComponent<MeshFilter>().mesh;
		crosshairMaterial = target_cs.GetComponent<MeshRenderer>().sharedMaterial;
		Object.Destroy(target_cs);
	}

	// Main method
	public virtual void LateUpdate()
	{
		// The marker is visible only with the crosshair on in free fly, and it is kept
		// targetDistance ahead on local z with the camera's local rotation.
		if (isTargetCreated)
		{
			if (crosshair && freeFlyCameraIsActive)
			{
				if (screenshotTaker_target_target.GetComponent<MeshRenderer>() != null)
				screenshotTaker_target_target.GetComponent<MeshRenderer>().enabled = true;
			}
			else
			{
				if (screenshotTaker_target_target.GetComponent<MeshRenderer>() != null)
				screenshotTaker_target_target.GetComponent<MeshRenderer>().enabled = false;
			}
			targetTransform.localPosition = new Vector3 (0, 0, targetDistance);
			targetTransform.localRotation = this.gameObject.transform.localRotation;
		}
		
		if (k.control)
		{
			
			// Trace: in free mode with the crosshair on, F stores true, hides the crosshair and
			// enters orbit mode; a second F restores the crosshair and leaves orbit mode.
			if (Input.GetKeyUp(KeyCode.F))
			{
				if (!useTargetDistance)
				{
					if (crosshair)
					{
						wasCrossHairOn = true;
						crosshair = false;
					}
					else
					wasCrossHairOn = false;
					
				}
				else
				{
					if (wasCrossHairOn)
					{
						crosshair = true;
					}
					else
					crosshair = false;
				}
				useTargetDistance = !useTargetDistance;
			}

			// Functions are active
			if (functionsAreActive)
			{
				// Runs every frame; the reflection call only sends messages when the state
				// changes.
				SetScreenshotReflectionSettings(true);
				turnOnGUI = true;
				k.control.SetFullScreen(true);
				k.watermark.HideImmediate();
				k.menuButtonBar.HideImmediate();

				// placed before any other 'Functions are active' code to automatically turn on Test Mode
				if (turnOnTestMode)
				{
					turnOnTestMode = false;
					k.testMode.enabled = true;
				}

				// Settings are parsed before movement, so edited speeds apply to this frame's
				// motion.
				ChangeCameraSettings();

				SwitchToFreeFlyCamera();

				TranslateCamera();
				RotateCamera();

				// A new coroutine starts every frame; each run checks the flag armed by the
				// previous frame's run.
				StartCoroutine(TakeScreenshot());
			}
			else
			if (turnOnGUI)
			{
				SetScreenshotReflectionSettings(false);
				turnOnGUI = false;
				k.control.SetFullScreen(false);
				k.watermark.Show();
				k.menuButtonBar.Show();
				if (freeFlyCameraIsActive)
					currentCam.gameObject.SetActive (true);
				SwitchBetweenCameras(false, true, false);
			}

			if (crosshair && !crosshairLayerChanged && screenshotTaker_target_target != null)
			{
				// Puts the marker on the lowest layer that cam renders; if the mask is empty, the
				// layer stays unchanged but the flag is still set.
				for(int i = 0; i < 32; i++)
				{
					if(kUtils.IsLayerInLayerMask(i, cam.cullingMask))
					{
						screenshotTaker_target_target.layer = i;
						break;
					}
				}
				crosshairLayerChanged = true;
			}
			
			if (useTargetDistance && changeTargetToggle)
			{
				changeTargetToggle = false;
				return;
			}

			if (!useTargetDistance)
			{
				// Outside orbit mode the target object follows the camera pose, so orbiting starts
				// from the camera's current place.
				if (isTargetCreated)
				{
					screenshotTaker_target.GetComponent<Transform>().rotation = this.transform.rotation;
					screenshotTaker_target.GetComponent<Transform>().position = this.transform.position;
				}
				changeTargetToggle = true;
				return;
			}
		}
		else
		{
			// Losing k.control drops both modes and unregisters all reflection objects.
			functionsAreActive = false;
			freeFlyCameraIsActive = false;
			ResetScreenshotReflections();
		}
	}

	public virtual void ChangeCameraSettings()
	{
		// Speeds and superSize go into fields, while clip planes and field of view go straight
		// onto cam.
		if (int.TryParse(superSizeValue, out parsedIntNumber))
		{
			superSize = parsedIntNumber;
		}

		if (float.TryParse(cameraMovementSpeedValue, out parsedFloatNumber))
		{
			cameraMovementSpeed = parsedFloatNumber;
		}

		if (float.TryParse(cameraLookAroundSpeedValue, out parsedFloatNumber))
		{
			cameraLookAroundSpeed = parsedFloatNumber;
		}

		if (float.TryParse(nearClipPlaneValue, out parsedFloatNumber))
		{
			cam.nearClipPlane = parsedFloatNumber;
		}

		if (float.TryParse(farClipPlaneValue, out parsedFloatNumber))
		{
			cam.farClipPlane = parsedFloatNumber;
		}

		if (float.TryParse(fieldOfViewValue, out parsedFloatNumber))
		{
			cam.fieldOfView = parsedFloatNumber;
		}

		if (float.TryParse(lerpRateValue, out parsedFloatNumber))
		{
			lerpRate = parsedFloatNumber;
		}

		if (float.TryParse(dampValue, out parsedFloatNumber))
		{
			damping = parsedFloatNumber;
		}

		if (float.TryParse(targetDistanceValue, out parsedFloatNumber))
		{
			// The pivot distance changes only outside orbit mode.
			if (!useTargetDistance)
			targetDistance = parsedFloatNumber;
		}
	}

	/// <summary>
	/// In free mode, keys set offset vectors that SmoothDamp applies and that decay after release.
	/// In orbit mode, W/S move along forward, A/D rotate around world up through the pivot, E/Q
	/// rotate around the camera's right axis, and releases start coasting.
	/// </summary>
	public virtual void TranslateCamera()
	{
		actualCameraMovementSpeed = cameraMovementSpeed;
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			actualCameraMovementSpeed *= 3f;

		if (Input.GetKey("up") || Input.GetKey("w"))
		{
			if (!useTargetDistance)
			{
				// In free mode the ramp variable is not clamped at the cap, while in orbit mode it
				// is set to the cap exactly.
				if (fwdBwdAccelSpeed < actualCameraMovementSpeed)
				{
					fwdBwdAccelSpeed += Time.deltaTime / 10;
					newPositionFwdBack = transform.forward * fwdBwdAccelSpeed;
				}
				else
				{
					newPositionFwdBack = transform.forward * actualCameraMovementSpeed;
				}
			}
			else
			{
				// Holding a key clears the coasting flag so a key press and coasting never run
				// together.
				dampVector.x = 0f;
				if (fwdBwdAccelSpeed < actualCameraMovementSpeed)
				{
					fwdBwdAccelSpeed += Time.deltaTime / 10;
					transform.position += transform.forward * fwdBwdAccelSpeed;
				}
				else
				{
					fwdBwdAccelSpeed = actualCameraMovementSpeed;
					transform.position += transform.forward * actualCameraMovementSpeed;
				}
				savedFwd = 1f;
			}
		}
		
		if (Input.GetKey("down") || Input.GetKey("s"))
		{
			if (!useTargetDistance)
			{
				if (fwdBwdAccelSpeed < actualCameraMovementSpeed)
				{
					fwdBwdAccelSpeed += Time.deltaTime / 10;
					newPositionFwdBack = -transform.forward * fwdBwdAccelSpeed;
				}
				else
				{
					newPositionFwdBack = -transform.forward * actualCameraMovementSpeed;
				}
			}
			else
			{
				dampVector.x = 0f;
				if (fwdBwdAccelSpeed < actualCameraMovementSpeed)
				{
					fwdBwdAccelSpeed += Time.deltaTime / 10;
					transform.position -= transform.forward * fwdBwdAccelSpeed;
				}
				else
				{
					fwdBwdAccelSpeed = actualCameraMovementSpeed;
					transform.position -= transform.forward * actualCameraMovementSpeed;
				}
				savedFwd = -1f;
			}
		}
		
		if (Input.GetKey("left") || Input.GetKey("a"))
		{
			if (!useTargetDistance)
			{
				if (strafeAccelSpeed < actualCameraMovementSpeed)
				{
					strafeAccelSpeed += Time.deltaTime / 10;
					newPositionStrafe = -transform.right * strafeAccelSpeed;
				}
				else
				{
					newPositionStrafe = -transform.right * actualCameraMovementSpeed;
				}
			}
			else
			{
				dampVector.y = 0f;
				if (strafeAccelSpeed < actualCameraMovementSpeed)
				{
					strafeAccelSpeed += Time.deltaTime / 10;
					// Multiplying by 100 and deltaTime gives degrees per second, so speed 1 orbits
					// at 100 degrees per second.
					transform.RotateAround(targetTransform.position, Vector3.up, strafeAccelSpeed * 100f * Time.deltaTime);
				}
				else
				{
					strafeAccelSpeed = actualCameraMovementSpeed;
					transform.RotateAround(targetTransform.position, Vector3.up, actualCameraMovementSpeed * 100f * Time.deltaTime);
				}
				savedXAxis = 1f;
			}
		}
		
		if (Input.GetKey("right") || Input.GetKey("d"))
		{
			if (!useTargetDistance)
			{
				if (strafeAccelSpeed < actualCameraMovementSpeed)
				{
					strafeAccelSpeed += Time.deltaTime / 10;
					newPositionStrafe = transform.right * strafeAccelSpeed;
				}
				else
				{
					newPositionStrafe = transform.right * actualCameraMovementSpeed;
				}
			}
			else
			{
				dampVector.y = 0f;
				if (strafeAccelSpeed < actualCameraMovementSpeed)
				{
					strafeAccelSpeed += Time.deltaTime / 10;
					transform.RotateAround(targetTransform.position, -Vector3.up, strafeAccelSpeed * 100f * Time.deltaTime);
				}
				else
				{
					strafeAccelSpeed = actualCameraMovementSpeed;
					transform.RotateAround(targetTransform.position, -Vector3.up, actualCameraMovementSpeed * 100f * Time.deltaTime);
				}
				savedXAxis = -1f;
			}
		}
		
		if (Input.GetKey("e"))
		{
			if (!useTargetDistance)
			{
				if (upDownAccelSpeed < actualCameraMovementSpeed)
				{
					upDownAccelSpeed += Time.deltaTime / 10;
					newPositionUpDown = Vector3.up * upDownAccelSpeed;
				}
				else
				{
					newPositionUpDown = Vector3.up * actualCameraMovementSpeed;
				}
			}
			else
			{
				dampVector.z = 0f;
				if (upDownAccelSpeed < actualCameraMovementSpeed)
				{
					upDownAccelSpeed += Time.deltaTime / 10;
					transform.RotateAround(targetTransform.position, transform.right, upDownAccelSpeed * 100f * Time.deltaTime);
				}
				else
				{
					upDownAccelSpeed = actualCameraMovementSpeed;
					transform.RotateAround(targetTransform.position, transform.right, actualCameraMovementSpeed * 100f * Time.deltaTime);
				}
				// Coasting rotates about -transform.right, so the -1 makes the coast turn the same
				// way the E key did; each orbit key saves its sign this way.
				savedYAxis = -1f;
			}
		}
		
		if (Input.GetKey("q"))
		{
			if (!useTargetDistance)
			{
				if (upDownAccelSpeed < actualCameraMovementSpeed)
				{
					upDownAccelSpeed += Time.deltaTime / 10;
					newPositionUpDown = Vector3.down * upDownAccelSpeed;
				}
				else
				{
					newPositionUpDown = Vector3.down * actualCameraMovementSpeed;
				}
			}
			else
			{
				dampVector.z = 0f;
				if (upDownAccelSpeed < actualCameraMovementSpeed)
				{
					upDownAccelSpeed += Time.deltaTime / 10;
					transform.RotateAround(targetTransform.position, -transform.right, upDownAccelSpeed * 100f * Time.deltaTime);
				}
				else
				{
					upDownAccelSpeed = actualCameraMovementSpeed;
					transform.RotateAround(targetTransform.position, -transform.right, actualCameraMovementSpeed * 100f * Time.deltaTime);
				}
				savedYAxis = 1f;
			}
		}

		// X and Y pan horizontally only in free mode; T and G also scale by 100*deltaTime, unlike
		// X and Y.
		if (Input.GetKey("x"))
		{
			if (!useTargetDistance)
			{
				if (panXAccelSpeed < actualCameraMovementSpeed)
				{
					panXAccelSpeed += Time.deltaTime / 10;
					newPositionPanX = transform.right * panXAccelSpeed;
				}
				else
				{
					newPositionPanX = transform.right * actualCameraMovementSpeed;
				}
			}
		}
		
		if (Input.GetKey("y"))
		{
			if (!useTargetDistance)
			{
				if (panXAccelSpeed < actualCameraMovementSpeed)
				{
					panXAccelSpeed += Time.deltaTime / 10;
					newPositionPanX = -transform.right * panXAccelSpeed;
				}
				else
				{
					newPositionPanX = -transform.right * actualCameraMovementSpeed;
				}
			}
		}
		
		if (Input.GetKey("t"))
		{
			if (!useTargetDistance)
			{
				if (panYAccelSpeed < actualCameraMovementSpeed)
				{
					panYAccelSpeed += Time.deltaTime / 10;
					newPositionPanY = transform.up * panYAccelSpeed * 100f * Time.deltaTime;
				}
				else
				{
					newPositionPanY = transform.up * actualCameraMovementSpeed * 100f * Time.deltaTime;
				}
			}
		}
		
		if (Input.GetKey("g"))
		{
			if (!useTargetDistance)
			{
				if (panYAccelSpeed < actualCameraMovementSpeed)
				{
					panYAccelSpeed += Time.deltaTime / 10;
					newPositionPanY = -transform.up * panYAccelSpeed * 100f * Time.deltaTime;
				}
				else
				{
					newPositionPanY = -transform.up * actualCameraMovementSpeed * 100f * Time.deltaTime;
				}
			}
		}
		
		// Saves the reached speed for coasting and resets the ramp, so the next press starts from
		// zero.
		if (Input.GetKeyUp("up") || Input.GetKeyUp("w") || Input.GetKeyUp("down") || Input.GetKeyUp("s"))
		{
			dampVector.x = 1f;

			savedFwdSpeed = fwdBwdAccelSpeed;
			
			fwdBwdAccelSpeed = 0;
		}
		
		if (Input.GetKeyUp("left") || Input.GetKeyUp("a") || Input.GetKeyUp("right") || Input.GetKeyUp("d"))
		{
			dampVector.y = 1f;

			savedStrafeSpeed = strafeAccelSpeed;

			strafeAccelSpeed = 0;
		}
		
		if (Input.GetKeyUp("q") || Input.GetKeyUp("e"))
		{
			dampVector.z = 1f;

			savedUpDownSpeed = upDownAccelSpeed;
			
			upDownAccelSpeed = 0;
		}

		// Pan releases only flag decay and save no speed.
		if (Input.GetKeyUp("t") || Input.GetKeyUp("g"))
		{
			dampPan.y = 1f;

			panYAccelSpeed = 0;
		}
		
		if (Input.GetKeyUp("y") || Input.GetKeyUp("x"))
		{
			dampPan.x = 1f;

			panXAccelSpeed = 0;
		}

		if (useTargetDistance)
		{
			if (Input.GetMouseButton(1))
			{
				if (Input.GetAxis("Mouse X") != 0)
				{
					transform.RotateAround(targetTransform.position, Vector3.up, actualCameraMovementSpeed * 100f * Input.GetAxis("Mouse X") * Time.deltaTime);
					savedXAxis = Input.GetAxis("Mouse X");
				}
				
				if (Input.GetAxis("Mouse Y") != 0)
				{
					transform.RotateAround(targetTransform.position, -transform.right, actualCameraMovementSpeed * 100f * Input.GetAxis("Mouse Y") * Time.deltaTime);
					savedYAxis = Input.GetAxis("Mouse Y");
				}
			}

			// After a right-drag, coasting uses the full speed and the last mouse axis values.
			if (Input.GetMouseButtonUp(1))
			{
				savedStrafeSpeed = actualCameraMovementSpeed;
				savedUpDownSpeed = actualCameraMovementSpeed;
				dampVector.y = 1f;
				dampVector.z = 1f;
			}

			// Trace with damping 0.008: savedFwd falls from 1 to 0.001 after about 1.43 s, when
			// the check below zeroes it and stops coasting.
			if (dampVector.x == 1f)
			{
				transform.position += transform.forward * savedFwd * savedFwdSpeed;
				savedFwd *= Mathf.Pow(damping, Time.deltaTime);
			}

			if (dampVector.y == 1f)
			{
				transform.RotateAround(targetTransform.position, Vector3.up, savedStrafeSpeed * 100f * savedXAxis * Time.deltaTime);
				savedXAxis *= Mathf.Pow(damping, Time.deltaTime);
			}

			if (dampVector.z == 1f)
			{
				transform.RotateAround(targetTransform.position, -transform.right, savedUpDownSpeed * 100f * savedYAxis * Time.deltaTime);
				savedYAxis *= Mathf.Pow(damping, Time.deltaTime);
			}

			if ((Mathf.Abs(savedFwd) <= 0.001f) && dampVector.x == 1f)
			{
				savedFwd = 0;
				dampVector.x = 0f;
			}

			if ((Mathf.Abs(savedXAxis) <= 0.001f) && dampVector.y == 1f)
			{
				savedXAxis = 0;
				dampVector.y = 0f;
			}
			
			if ((Mathf.Abs(savedYAxis) <= 0.001f) && dampVector.z == 1f)
			{
				savedYAxis = 0;
				dampVector.z = 0f;
			}
		}
		else
		{
			// The target is the current position plus the offsets, recomputed every frame, so the
			// offsets act as a per-frame displacement smoothed over lerpRate*deltaTime.
			transform.position = Vector3.SmoothDamp(transform.position, transform.position + newPositionFwdBack + newPositionStrafe + newPositionUpDown + newPositionPanX + newPositionPanY, ref camTranslateVelocity, lerpRate * Time.deltaTime);

			if (dampVector.x == 1f)
			{
				newPositionFwdBack *= Mathf.Pow(damping, Time.deltaTime);
			}
			
			if (dampVector.y == 1f)
			{
				newPositionStrafe *= Mathf.Pow(damping, Time.deltaTime);
			}
			
			if (dampVector.z == 1f)
			{
				newPositionUpDown *= Mathf.Pow(damping, Time.deltaTime);
			}

			if (dampPan.x == 1f)
			{
				newPositionPanX *= Mathf.Pow(damping, Time.deltaTime);
			}
			
			if (dampPan.y == 1f)
			{
				newPositionPanY *= Mathf.Pow(damping, Time.deltaTime);
			}
			
			// An axis stops only when all three components are within 0.001, and it is then zeroed
			// exactly.
			if (Mathf.Abs(newPositionFwdBack.x) <= 0.001f && Mathf.Abs(newPositionFwdBack.y) <= 0.001f && Mathf.Abs(newPositionFwdBack.z) <= 0.001f && dampVector.x == 1f)
			{
				newPositionFwdBack *= 0;
				dampVector.x = 0f;
			}
			
			if (Mathf.Abs(newPositionStrafe.x) <= 0.001f && Mathf.Abs(newPositionStrafe.y) <= 0.001f && Mathf.Abs(newPositionStrafe.z) <= 0.001f && dampVector.y == 1f)
			{
				newPositionStrafe *= 0;
				dampVector.y = 0f;
			}
			
			if (Mathf.Abs(newPositionUpDown.x) <= 0.001f && Mathf.Abs(newPositionUpDown.y) <= 0.001f && Mathf.Abs(newPositionUpDown.z) <= 0.001f && dampVector.z == 1f)
			{
				newPositionUpDown *= 0;
				dampVector.z = 0f;
			}
			
			if (Mathf.Abs(newPositionPanX.x) <= 0.001f && Mathf.Abs(newPositionPanX.y) <= 0.001f && Mathf.Abs(newPositionPanX.z) <= 0.001f && dampPan.x == 1f)
			{
				newPositionPanX *= 0;
				dampPan.x = 0f;
			}
			
			if (Mathf.Abs(newPositionPanY.x) <= 0.001f && Mathf.Abs(newPositionPanY.y) <= 0.001f && Mathf.Abs(newPositionPanY.z) <= 0.001f && dampPan.y == 1f)
			{
				newPositionPanY *= 0;
				dampPan.y = 0f;
			}
		}

		// Middle-drag sets the pan offsets opposite the mouse motion; releasing the button starts
		// their decay.
		if (!useTargetDistance && Input.GetMouseButton(2))
		{
			newPositionPanX = -transform.right * actualCameraMovementSpeed * Input.GetAxis("Mouse X") * Time.deltaTime * 100;
			newPositionPanY = -transform.up * actualCameraMovementSpeed * Input.GetAxis("Mouse Y") * Time.deltaTime * 100;
		}
		if (!useTargetDistance && Input.GetMouseButtonUp(2))
		{
			panAccelSpeed = 0.0f;
			dampPan.x = 1.0f;
			dampPan.y = 1.0f;
		}
	}


	// If free fly camera is active then switch back to the original camera
	public virtual void SwitchToOriginalCamera()
	{
		// Reactivates the scene camera object, enables its Camera, disables cam and marks free fly
		// off.
		if (freeFlyCameraIsActive)
		{
			currentCam.gameObject.SetActive (true);
			SwitchBetweenCameras(false, true, false);
		}
	}
	
	public virtual void SwitchToFreeFlyCamera()
	{
		// The cache follows camera manager changes every frame.
		if (currentCam == null || currentCam != k.cameraManager.GetCurrentCamera())
		{
			currentCam = k.cameraManager.GetCurrentCamera();
		}

		if (Input.GetKeyUp("c") && k.service != null)
		{
			// switch to the free fly camera if it is off
			if (!freeFlyCameraIsActive)
			{
				// Copying pose and settings first makes the switch seamless. SwitchBetweenCameras
				// must run before the scene camera object is deactivated, because it fetches that
				// camera from the manager.
				transform.position = currentCam.transform.position;
				transform.rotation = currentCam.transform.rotation;

				AdjustCameraSettings(currentCam.GetComponent<Camera>());
				
				SwitchBetweenCameras(true, false, true);

				crosshairLayerChanged = false;
				
				currentCam.gameObject.SetActive (false);
			}
			else //else switch to the original camera
			{
				SwitchToOriginalCamera ();
            }
		}
	}

	/// <summary>
	/// The flags set cam's enabled state, the manager's current camera's enabled state and the
	/// free-fly flag.
	/// </summary>
	public virtual void SwitchBetweenCameras(bool ffCam, bool curCam, bool ffIsActive)
	{
		// free fly camera
		cam.enabled = ffCam;
		
		// current camera
		k.cameraManager.GetCurrentCamera().GetComponent<Camera>().enabled = curCam;
		
		freeFlyCameraIsActive = ffIsActive;
	}

	public virtual void AdjustCameraSettings(Camera currentCamera)
	{
		cam.nearClipPlane = nearClipPlanePosition = currentCamera.nearClipPlane;
		cam.farClipPlane = farClipPlanePosition = currentCamera.farClipPlane;
		cam.fieldOfView = fieldOfView = currentCamera.fieldOfView;

		cam.cullingMask = currentCamera.cullingMask; // makes invisible certain layers, which are set to this Culling Mask parameter
		cam.backgroundColor = currentCamera.backgroundColor;
		cam.clearFlags = currentCamera.clearFlags;

		// Refilling the text fields from the numeric values keeps the next ChangeCameraSettings
		// parse from restoring stale text.
		superSizeValue = superSize.ToString();
		cameraMovementSpeedValue = cameraMovementSpeed.ToString();
		cameraLookAroundSpeedValue = cameraLookAroundSpeed.ToString();
		nearClipPlaneValue = nearClipPlanePosition.ToString();
		farClipPlaneValue = farClipPlanePosition.ToString();
		fieldOfViewValue = fieldOfView.ToString();
		lerpRateValue = lerpRate.ToString();
		dampValue = damping.ToString();
		targetDistanceValue = targetDistance.ToString();
	}

	public virtual void RotateCamera()
	{
		// In free mode, right-drag sets plusAngles, the euler angles are smoothed toward the
		// current angles plus plusAngles, and plusAngles then decays. Orbit mode only accumulates
		// currentX and currentY, scaled by 0.2.
		var mouseDeltaX = cameraLookAroundSpeed * Input.GetAxis("Mouse X");
		var mouseDeltaY = cameraLookAroundSpeed * Input.GetAxis("Mouse Y");
		if (!useTargetDistance)
		{
			if (Input.GetMouseButton(1))
			{
				plusAngles = new Vector3(-mouseDeltaY, mouseDeltaX, 0f);
			}
			transform.eulerAngles = Vector3.SmoothDamp(transform.eulerAngles, transform.eulerAngles + plusAngles, ref camRotationVelocity, lerpRate * Time.deltaTime);
			plusAngles *= Mathf.Pow(damping, Time.deltaTime);
		}
		else
		{
			if (currentX == 0f)
			{
			currentX = transform.eulerAngles.y;
			}

			if (currentY == 0f)
			{
			currentY = transform.eulerAngles.x;
			}

			currentX += (mouseDeltaX * 0.2f);
			currentY += (mouseDeltaY * 0.2f);
		}
	}

	public virtual void SetScreenshotReflectionSettings(bool _enabled)
	{
		// If k.service is null, nothing is sent and the flag stays as it was, so the change is
		// tried again on the next frame.
		if (k.service != null && reflectionSettingsEnabled != _enabled)
		{
			reflectionSettingsEnabled = _enabled;

			for (int i = 0; i < mirrorReflections.Length; i++) {
				mirrorReflections[i].SendMessage("SetScreenshotReflectionSettings", _enabled);
			}
			for (int i = 0; i < reflectionControls.Length; i++) {
				reflectionControls[i].SendMessage("SetScreenshotReflectionSettings", _enabled);
			}
		}
	}

	public virtual System.Collections.IEnumerator TakeScreenshot()
	{
		// Trace: frame N registers the space release, saves anti-aliasing, sets it (0 when
		// superSize is 2, else 8) and arms the flag. On frame N+1 test mode and UI are hidden
		// before the capture call and anti-aliasing is restored after it.
		if (qualitySettingsSet)
		{
			turnOnTestMode = true;
			qualitySettingsSet = false;
			k.testMode.enabled = false;
			RenderPlayer.renderPlayer.GetUIObject().SetActive (false);
			yield return StartCoroutine("CaptureScreenshot");
			QualitySettings.antiAliasing = currentAA;
		}

		if (Input.GetKeyUp("space") && k.testMode != null)
		{
			currentAA = QualitySettings.antiAliasing;
			QualitySettings.antiAliasing = (superSize > 1) ? 0 : 8;
			qualitySettingsSet = true;		
		}
		// Every run ends by re-enabling the UI object.
		RenderPlayer.renderPlayer.GetUIObject().SetActive (true);
	}

	// Screenshot Taker Method
	public virtual void CaptureScreenshot()
	{
		// Saves under Application.dataPath, with Time.time and Random.value appended in their
		// default string forms to vary the name, and superSize as the supersize factor.
		ScreenCapture.CaptureScreenshot(Application.dataPath + "/Screenshot" + Time.time + Random.value + ".png", superSize);
		RenderSharp.Debug.Log("Screenshot is saved to " + Application.dataPath);
	}
}
