/*
 * Turns a character's neck and eyes toward a look target in play mode, and in edit mode builds the
 * transform rig it needs whenever the setup flag is ticked. Setup finds the head, neck and eyes,
 * creates a pivot chain (targetPivot, neckPivot, eyePivot, eyeCenter and the neck and eye
 * targets), fills attention defaults and creates the interface, path and click helpers. Awake
 * reparents that chain under the neck's parent and records the eyelid poses. Each play frame,
 * Update splits the target's yaw and pitch between eyes and neck and writes the angles onto the
 * pivots, which swing the targets that the neck and eyes then chase. It then runs the interface,
 * attention, virtual-screen, target-screen and eyelid updates, which need
 * attentionSettings.characterCamera and headBiped to be set.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// ExecuteInEditMode makes Update run in the editor too; Update checks Application.isPlaying to
/// choose between the play-mode rig and the edit-mode Setup trigger.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class NonPlayerCharacterController : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	/// <summary>
	/// Each settings object is handed a reference back to this controller in Awake, before any of
	/// its Update or attention calls.
	/// </summary>
	public NonPlayerCharacterControllerAttentionSettings attentionSettings = new NonPlayerCharacterControllerAttentionSettings ();
	public NonPlayerCharacterControllerInterfaceSettings interfaceSettings = new NonPlayerCharacterControllerInterfaceSettings ();
	public NonPlayerCharacterControllerPathSettings pathSettings = new NonPlayerCharacterControllerPathSettings ();

	/// <summary>
	/// Edit-mode trigger: when ticked, the next editor Update runs Setup once and clears the flag.
	/// </summary>
	public bool setup;
	/// <summary>
	/// If left empty, Setup fills it with the first child transform whose lowercased name contains
	/// "head". Play-mode code reads its position every frame for camera distance, viewport and
	/// angle checks.
	/// </summary>
	public Transform headBiped;

	/// <summary>
	/// These are filled by Setup from LookAtTheCamera children when any of the three is missing.
	/// The neck and eyes are then rotated toward neckTarget and the eye targets.
	/// </summary>
	public Transform neck;
	public Transform leftEye;
	public Transform rightEye;
	public Transform leftEyeLid;
	public Transform rightEyeLid;

	/// <summary>
	/// Sets how far the neck and eye targets sit in front of their pivots (half of this value), the
	/// default attention distance (twice this value), the top point used for face size and the size
	/// of the debug marks.
	/// </summary>
	public float characterHeight = 1.0f;
	/// <summary>
	/// Child of neckPivot, half characterHeight in front of it; rotating neckPivot swings this
	/// point, and the neck is eased toward facing it.
	/// </summary>
	public Transform neckTarget;
	public Transform leftEyeTarget;
	public Transform rightEyeTarget;

	/// <summary>
	/// Hierarchy built by Setup: targetPivot &gt; neckPivot &gt; (neckTarget, eyePivot &gt;
	/// eyeCenter &gt; leftEyeTarget and rightEyeTarget).
	/// </summary>
	public Transform targetPivot;
	public Transform neckPivot;
	public Transform eyePivot;
	public Transform eyeCenter;
	/// <summary>
	/// Created in Awake under eyePivot and then moved under headBiped, so it follows the animated
	/// head rather than the pivots. Its child localEyePivot receives the same eye angles as
	/// eyePivot, and the angle between the two shows how far the real head trails the pivots.
	/// </summary>
	Transform localEyePivotParent;
	Transform localEyePivot;
	/// <summary>
	/// Height of the eyes' midpoint above headBiped in world units, from SetEyeHeight;
	/// SetTargetPivotPosition raises targetPivot this far above the neck.
	/// </summary>
	float eyeHeight = 0.0f;
	Transform tempLookTarget;
	Transform tempNeckLookTarget;

	Vector3 tempPos;

	/// <summary>
	/// Written every play frame as the current angle divided by its maximum. Range only limits
	/// inspector editing, so rotationXScale and rotationYScale go past 1 when the target lies
	/// beyond the combined neck and eye maxima.
	/// </summary>
	[Range(0.0f, 1.0f)]
	public float rotationXScale;
	[Range(0.0f, 1.0f)]
	public float eyeRotationXScale;
	[Range(0.0f, 1.0f)]
	public float neckRotationXScale;
	[Range(0.0f, 1.0f)]
	public float rotationYScale;
	[Range(0.0f, 1.0f)]
	public float eyeRotationYScale;
	[Range(0.0f, 1.0f)]
	public float neckRotationYScale;

	/// <summary>
	/// Point the character looks at; Setup places it at eyeCenter, straight ahead. targetRotation
	/// holds its yaw (x) and pitch (y) in degrees as seen from targetPivot, wrapped into -180..180.
	/// </summary>
	public Transform lookTarget;
	public Vector2 targetRotation = Vector2.zero;
	Vector2 previousNeckRotation = new Vector2(0.0f, 0.0f);
	public Vector2 neckRotation = new Vector2(0.0f, 0.0f);
	public Vector2 eyeRotation = new Vector2(0.0f, 0.0f);

	/// <summary>
	/// Per axis, x is yaw and y is pitch, in degrees. Update hands out the target angle in four
	/// stages: eyes up to eyeRotationMinimum, neck up to neckRotationMinimum, eyes up to
	/// eyeRotationMaximum, then neck up to neckRotationMaximum.
	/// </summary>
	public Vector2 neckRotationMinimum = new Vector2(35.0f, 8.0f);
	public Vector2 neckRotationMaximum = new Vector2(45.0f, 22.0f);
	public Vector2 eyeRotationMinimum = new Vector2(10.0f, 8.0f);
	public Vector2 eyeRotationMaximum = new Vector2(22.0f, 12.0f);

	Vector2 targetRotationDirection = Vector2.zero;

	/// <summary>
	/// neckDamping is how much of the neck's from-to blend is added per second (3 finishes a turn
	/// in about a third of a second), and Update overwrites it from the curve when
	/// dynamicNeckDamping is on. eyeDamping is the Slerp rate passed to LookAt for the eyes.
	/// </summary>
	public float neckDamping = 3.0f;
	public float eyeDamping = 30.0f;

	public bool dynamicNeckDamping;
	public AnimationCurve dynamicNeckDampingAnimationCurve;
	/// <summary>
	/// Recorded in Update only when neck exists but neckTarget is missing. It is passed to
	/// attentionSettings.UpdateAttention each frame.
	/// </summary>
	[HideInInspector]
	public Quaternion originalNeckRotation;
	[HideInInspector]
	public Quaternion originalLeftEyeRotation;
	[HideInInspector]
	public Quaternion originalRightEyeRotation;

	/// <summary>
	/// -1 means no neck turn is running; 0..1 is the progress of the current neckRotationFrom to
	/// neckRotationTo blend.
	/// </summary>
	float neckRotationInterpolation = -1.0f;

	public bool applyCameraFirstPersonRotation;
	float applyCameraFirstPersonRotationDelay = 0.5f;

	Vector2 cameraFirstPersonRotation;
	Vector3 usedCameraFirstPersonRotation;

	float neckRotationDelta;

	Quaternion tempRotation;

	Vector2 tempTargetRotation;

	float rotationDelta;

	float rotationLimit;

	Quaternion desiredNeckRotaion;
	Quaternion neckRotationFrom;
	Quaternion neckRotationTo;

	float neckRotationOffset;

	/// <summary>
	/// eyePivotAngleDelta is the angle between eyePivot and localEyePivot. eyePivotAngleDeltaBase
	/// stores that angle whenever the neck has reached its desired rotation. Their difference
	/// decides whether the eyes keep tracking and whether a blink is forced once it exceeds the
	/// threshold (10 degrees). blinkInterval and blinkLength are in seconds.
	/// </summary>
	float eyePivotAngleDeltaBase = 0.0f;
	float eyePivotAngleDeltaThreshold = 10.0f;
	float eyePivotAngleDelta = 0.0f;
	float blinkInterval = 6.0f;
	float blinkLength = 0.3f;
	AnimationCurve blinkAnimationCurve = new AnimationCurve();
	[Range(0.0f, 1.0f)]
	float eyeLidState = 0.0f;
	Quaternion originalLeftEyeLidRotation;
	Quaternion originalRightEyeLidRotation;
	Quaternion closedLeftEyeLidRotation;
	Quaternion closedRightEyeLidRotation;

	/// <summary>
	/// -1 means the camera's field of view has not been captured yet; UpdateTargetScreen records it
	/// the first time it runs.
	/// </summary>
	float originalFieldOfView = -1.0f;
	float focusFieldOfView = -1.0f;
	float usedFieldOfView = -1.0f;

	bool focusCamera = true;
	kCameraFirstPerson cameraFirstPerson;
	/// <summary>
	/// Camera-to-head angles (degrees) are clamped to this range and mapped linearly to an
	/// attention scale from 1 down to 0.
	/// </summary>
	float cameraAttentionAngleMin = 10.0f;
	float cameraAttentionAngleMax = 30.0f;

	/// <summary>
	/// Hysteresis for the interface: it is hidden when the face span drops below x and shown when
	/// it rises above y. Between the two, the current state is kept.
	/// </summary>
	Vector2 faceScaleToScreenHeightThreshold = new Vector2(0.1f, 0.2f);

	/// <summary>
	/// Created in Awake and placed under the neck's parent, with targetPivot moved beneath it, so
	/// the whole pivot chain rides with the body that carries the neck.
	/// </summary>
	Transform neckTargetPivot;

	BoxCollider npcCollider;
	Renderer npcRenderer;
	ColliderClickHandler npcClickHandler;

	GameObject pathCurveObject;
	GameObject ablakGameObject;

	GameObject windowDataObject;
	GameObject soundPlayerObject;

	bool doBlink = false;
	float blinkProgress;
	float blinkTime;
	float blinkStartTime;
	float blinkEndTime;

	float angleToNPC;

	Vector3 faceTopPosition;
	Vector3 faceBottomPosition;
	float faceScaleToScreenHeight;
	float virtualScreenDepth;
	float virtualScreenHeight;
	float virtualScreenWidth;

	Vector3 virtualScreenCenter;
	Vector3 virtualScreenCorner;

	Vector3 virtualMousePosition;
	Vector2 virtualNormalizedMousePosition;
	float virtualMouseSize;

	Vector2 screenSize = Vector2.zero;

	float targetScreenDepth;
	float targetScreenWidth;
	float targetScreenHeight;

	Vector3 targetOffset;

	Vector3 targetScreenCenter;
	Vector3 targetScreenCorner;

	float applyCameraFirstPersonRotationTime = 0.0f;

	float attentionScale;
	bool manualFocusCamera;
	[Range(0.0f, 1.0f)]
	float cameraFocus;
	[Range(0.0f, 1.0f)]
	float cameraFocusMin;
	[Range(0.0f, 1.0f)]
	float cameraAttentionScale;
	float cameraAttentionAngle;

	Vector3 characterTarget;
	Vector3 characterScreenPosition;
	Vector3 characterTargetPosition;

	Vector3 cameraPermanentEulerAngles;
	Vector3 tempCharacterLookEulerAngles;
	Vector2 fromDesiredRotation;

	Transform tempCharacterLookTransform;

	/// <summary>
	/// Callable repeatedly: each helper object is created only when its reference is null, but the
	/// local positions and rotations of the pivots and targets are reset on every call.
	/// </summary>
	public virtual void Setup ()
	{
		// GetComponentsInChildren includes this object itself, and the first name match ends the
		// search, so a name such as "HeadTop" earlier in the hierarchy would win over a later
		// "Head".
		if (headBiped == null) {
			Component[] components = gameObject.GetComponentsInChildren<Transform>();

			foreach (Transform component in components)
			{
				if(component.name.ToLower().IndexOf("head") > -1){
					headBiped = component;
					break;
				}
			}
		}

		if (neck == null || leftEye == null || rightEye == null) {

			// Each LookAtTheCamera found is disabled so this controller drives the bones instead.
			// A damping below 10 marks the neck (the last such component wins); all others are
			// gathered as eye candidates.
			Component[] mySlaves = gameObject.GetComponentsInChildren<LookAtTheCamera>();
			
			LookAtTheCamera[] foundEyes = new LookAtTheCamera[0];
			
			foreach (LookAtTheCamera mySlave in mySlaves)
			{
				mySlave.enabled = false;
				
				if(mySlave.damping < 10){
					neck = mySlave.transform;
				}else{
					foundEyes = foundEyes.Concat(new LookAtTheCamera[]{mySlave}).ToArray();
				}
			}

			// Eyes are assigned only when exactly two candidates exist. The reference point is
			// their midpoint pushed one unit along the character's right, so the nearer eye is the
			// right one. Example: eyes at x -0.03 and +0.03 with right = +x give a point at x 1.0
			// and distances 1.03 and 0.97, so the +0.03 eye becomes rightEye.
			if(foundEyes.Length == 2){
				var centerPoint = Vector3.Lerp(foundEyes[0].transform.position, foundEyes[1].transform.position, 0.5f) + transform.right; 

				float[] distances = new float[2];
				distances[0] = Vector3.Distance(foundEyes[0].transform.position, centerPoint);
				distances[1] = Vector3.Distance(foundEyes[1].transform.position, centerPoint);

				if(distances[0] < distances[1]){
					rightEye = foundEyes[0].transform;
					leftEye = foundEyes[1].transform;
				}else{
					rightEye = foundEyes[1].transform;
					leftEye = foundEyes[0].transform;
				}

			}
		}

		if (targetPivot == null) {
			targetPivot = new GameObject ("targetPivot").transform;
			targetPivot.parent = transform;
		}
		targetPivot.localPosition = Vector3.zero;
		targetPivot.localEulerAngles = Vector3.zero;

		// Uses eyeHeight as it stands at this point; SetEyeHeight runs further down, and in play
		// mode Update repositions the pivot every frame.
		SetTargetPivotPosition ();

		if (neckPivot == null) {
			neckPivot = new GameObject ("neckPivot").transform;
			neckPivot.parent = targetPivot;
		} 
		neckPivot.localPosition = Vector3.zero;
		neckPivot.localEulerAngles = Vector3.zero;

		if (neckTarget == null) {
			neckTarget = new GameObject ("neckTarget").transform;
			neckTarget.parent = neckPivot;
		}
		// neckTarget and eyeCenter sit at the same forward distance from pivots that share an
		// origin, so equal pivot angles aim both at the same spot.
		neckTarget.localPosition = Vector3.forward * characterHeight * 0.5f;
		neckTarget.localEulerAngles = Vector3.zero;

		if (eyePivot == null) {
			eyePivot = new GameObject ("eyePivot").transform;
			eyePivot.parent = neckPivot;
		}  
		eyePivot.localPosition = Vector3.zero;
		eyePivot.localEulerAngles = Vector3.zero;

		if (eyeCenter == null) {
			eyeCenter = new GameObject ("eyeCenter").transform;
			eyeCenter.parent = eyePivot;
		}
		eyeCenter.localPosition = Vector3.forward * characterHeight * 0.5f;
		eyeCenter.localEulerAngles = Vector3.zero;

		if (leftEyeTarget == null) {
			leftEyeTarget = new GameObject ("leftEyeTarget").transform;
			leftEyeTarget.parent = eyeCenter;
		}
		// The eye targets sit one local unit to either side of eyeCenter, whose scale SetEyeHeight
		// sets to half the eye spacing. With eyes 0.06 apart the scale is 0.03, which puts each
		// target 0.03 to the side, directly in front of its eye, for a parallel gaze.
		leftEyeTarget.localPosition = Vector3.right * -1.0f;
		leftEyeTarget.localEulerAngles = Vector3.zero;

		if (rightEyeTarget == null) {
			rightEyeTarget = new GameObject ("rightEyeTarget").transform;
			rightEyeTarget.parent = eyeCenter;
		} 
		rightEyeTarget.localPosition = Vector3.right * 1.0f;
		rightEyeTarget.localEulerAngles = Vector3.zero;

		SetEyeHeight ();

		if (lookTarget == null) {
			lookTarget = new GameObject ("lookTarget").transform;
		} 
		// Parented to the character and placed at eyeCenter, so the initial look direction is
		// straight ahead at half characterHeight.
		lookTarget.parent = transform;
		lookTarget.position = eyeCenter.position;
		lookTarget.localEulerAngles = Vector3.zero;

		// A zero value counts as unset and gets a default: minimum distance 0.01, maximum twice
		// characterHeight, angles 16 and 75 degrees, and an attention range of 0..1 when both ends
		// are zero.
		if (attentionSettings.minimumDistance == 0) {
			attentionSettings.minimumDistance = 0.01f;
		}

		if (attentionSettings.maximumDistance == 0) {
			attentionSettings.maximumDistance = characterHeight * 2.0f;
		}

		if (attentionSettings.minimumAngle == 0) {
			attentionSettings.minimumAngle = 16.0f;
		}

		if (attentionSettings.maximumAngle == 0) {
			attentionSettings.maximumAngle = 75.0f;
		}

		if (attentionSettings.attentionMinimum == 0 && attentionSettings.attentionMaximum == 0) {
			attentionSettings.attentionMinimum = 0.0f;
			attentionSettings.attentionMaximum = 1.0f;
		}

		// The default attention span curve falls from 1 at time 0 to 0 at time 1.
		if (attentionSettings.attentionSpan == null || attentionSettings.attentionSpan.keys.Length == 0) {
			attentionSettings.attentionSpan = new AnimationCurve ();
			attentionSettings.attentionSpan.AddKey (new Keyframe (0.0f, 1.0f));
			attentionSettings.attentionSpan.AddKey (new Keyframe (1.0f, 0.0f));
		}

		// Default curve maps the neck's angular error in degrees to damping: 0 gives 1, and 20 to
		// 100 give 3. The keys have flat tangents, so an error of 10 evaluates to 2. Creating it
		// also switches dynamicNeckDamping on.
		if (dynamicNeckDampingAnimationCurve == null || dynamicNeckDampingAnimationCurve.keys.Length == 0) {
			dynamicNeckDampingAnimationCurve = new AnimationCurve ();
			dynamicNeckDampingAnimationCurve.AddKey (new Keyframe (0, 1));
			dynamicNeckDampingAnimationCurve.AddKey (new Keyframe (20, 3));
			dynamicNeckDampingAnimationCurve.AddKey (new Keyframe (100, 3));
			dynamicNeckDamping = true;
		}

		// With no camera assigned, the first kCameraFirstPerson in the scene supplies it; if none
		// exists, the camera stays null and the play-mode screen code will not have one.
		if (attentionSettings.characterCamera == null) {
			cameraFirstPerson = FindObjectOfType(typeof(kCameraFirstPerson)) as kCameraFirstPerson;
			if(cameraFirstPerson!=null){
				attentionSettings.characterCamera = cameraFirstPerson.GetComponent<Camera>();
			}
		}

		// The root object "/ablak" is looked up and created if absent. New window-data and
		// sound-player objects are made under it, disabled, only when the interface settings lack
		// them.
		if (ablakGameObject == null) {
			ablakGameObject = GameObject.Find("/ablak");

			if(ablakGameObject == null){
				ablakGameObject = new GameObject("ablak");
			}
		}
		if(ablakGameObject != null){
			
			if(interfaceSettings.windowData == null){
				windowDataObject = new GameObject("npcWindowData");
				windowDataObject.transform.parent = ablakGameObject.transform;
				interfaceSettings.windowData = windowDataObject.AddComponent<WindowData>();
				interfaceSettings.windowData.enabled = false;
			}
			
			if(interfaceSettings.soundPlayer == null){
				soundPlayerObject = new GameObject("npcSoundPlayer");
				soundPlayerObject.transform.parent = ablakGameObject.transform;
				interfaceSettings.soundPlayer = soundPlayerObject.AddComponent<kSoundPlayer>();
				interfaceSettings.soundPlayer.enabled = false;
			}
			
			// Forced to Left on every Setup; UpdateTargetScreen reads this to place the character
			// at 66% of the screen width.
			interfaceSettings.interfaceAlignment = HorizontalAlign.Left;
		
		}

		// A new path gets three points, stored in order as start, middle and end, before the path
		// is computed once.
		if(pathSettings.pathCurve == null){
			pathCurveObject = new GameObject("_pathCurve");
			pathCurveObject.transform.parent = transform;
			pathCurveObject.transform.localPosition = Vector3.zero;
			pathSettings.pathCurve = pathCurveObject.AddComponent<PathCurve>();
			pathSettings.pathCurve.AddPoint();
			pathSettings.pathCurve.AddPoint();
			pathSettings.pathCurve.AddPoint();
			pathSettings.pathPointStart = pathSettings.pathCurve.points[0].transform;
			pathSettings.pathPointMiddle = pathSettings.pathCurve.points[1].transform;
			pathSettings.pathPointEnd = pathSettings.pathCurve.points[2].transform;
			pathSettings.UpdatePath();
		}

		if(pathSettings.pathCurve != null){
			pathSettings.updatePath = true;
		}

		// A BoxCollider is put on the object of the first child Renderer, reusing one if present,
		// so clicks on the mesh can be caught.
		if(npcCollider == null){
			npcRenderer = gameObject.GetComponentInChildren<Renderer>();
			
			if(npcRenderer != null){
				npcCollider = npcRenderer.gameObject.GetComponent<BoxCollider>();
				
				if(npcCollider == null){
					npcCollider = npcRenderer.gameObject.AddComponent<BoxCollider>();
				}
			}

		}

		if(npcCollider != null && npcClickHandler == null){
			npcClickHandler = npcCollider.gameObject.GetComponent<ColliderClickHandler>();
			
			// Only a freshly added handler gets the "WalkToNPC" message aimed at this object; an
			// existing handler keeps its own events.
			if(npcClickHandler == null){
				
				npcClickHandler = npcCollider.gameObject.AddComponent<ColliderClickHandler>();
				
				ColliderClickHandlerMessageData npcColliderClickMessageData = new ColliderClickHandlerMessageData();
				npcColliderClickMessageData.gameObject = gameObject;
				npcColliderClickMessageData.functionName = "WalkToNPC";
				
				npcClickHandler.onClickEvents = npcClickHandler.onClickEvents.Concat(new ColliderClickHandlerMessageData[]{npcColliderClickMessageData}).ToArray();
			}
		}

	}

	/// <summary>
	/// eyeHeight comes out as the eyes' midpoint y minus headBiped y in world units and can be
	/// negative. Missing bones only log a warning and leave earlier values untouched.
	/// </summary>
	public virtual void SetEyeHeight ()
	{
		
		if(headBiped != null){
			if(leftEye != null && rightEye != null){
				float currentEyeDistance = Vector3.Distance(leftEye.position, rightEye.position);
				
				
				Vector3 eyeCenterPoint = Vector3.Lerp(leftEye.position, rightEye.position, 0.5f);
				
				
				eyeHeight = eyeCenterPoint.y - headBiped.position.y;
				
				if(eyeCenter != null){
					eyeCenter.localScale = Vector3.one * currentEyeDistance * 0.5f;
				}
			}else{
				Debug.LogWarning("leftEye == null OR rightEye == null");
			}
		}else{
			Debug.LogWarning("headBiped == null");
		}
		
		
	}

	/// <summary>
	/// Back-references are set in both edit and play mode. The play-only part needs neck,
	/// targetPivot and eyePivot to exist, meaning Setup has already run.
	/// </summary>
	public virtual void Awake ()
	{
		attentionSettings.SetNonPlayerCharacterController (this);
		interfaceSettings.SetNonPlayerCharacterController (this);
		pathSettings.SetNonPlayerCharacterController (this);

		if (Application.isPlaying) {

			if (neckTargetPivot == null) {
				neckTargetPivot = new GameObject ("neckTargetPivot").transform;
				neckTargetPivot.transform.parent = targetPivot;
				neckTargetPivot.transform.localPosition = Vector3.zero;
				neckTargetPivot.transform.localRotation = Quaternion.identity;
			}

			// The order matters: neckTargetPivot is first created at targetPivot's spot, then
			// moved under the neck's parent, and only then is targetPivot placed beneath it.
			neckTargetPivot.parent = neck.parent;
			targetPivot.parent = neckTargetPivot;

			// The closed pose is the open local rotation with 30 degrees taken off its z Euler
			// angle; UpdateEyeLids blends between the two.
			if(leftEyeLid != null){
				originalLeftEyeLidRotation = leftEyeLid.localRotation;
				closedLeftEyeLidRotation = Quaternion.Euler(leftEyeLid.localRotation.eulerAngles);
				tempPos = closedLeftEyeLidRotation.eulerAngles;
				tempPos.z = tempPos.z-30;
				closedLeftEyeLidRotation.eulerAngles = tempPos;
			}

			if(rightEyeLid != null){
				originalRightEyeLidRotation = rightEyeLid.localRotation;
				closedRightEyeLidRotation = Quaternion.Euler(rightEyeLid.localRotation.eulerAngles);
				tempPos = closedRightEyeLidRotation.eulerAngles;
				tempPos.z = tempPos.z-30;
				closedRightEyeLidRotation.eulerAngles = tempPos;
			}



			if (eyePivot != null && headBiped != null) {

				SetEyeHeight();

				// Built once. It is zeroed under eyePivot and then reparented to headBiped, which
				// keeps the world pose, so it starts aligned with eyePivot but follows the head
				// from then on.
				if (localEyePivotParent == null) {
					localEyePivotParent = new GameObject ("localEyePivotParent").transform;
					localEyePivotParent.transform.parent = eyePivot;
					localEyePivotParent.transform.localPosition = Vector3.zero;
					localEyePivotParent.transform.localEulerAngles = Vector3.zero;
					
					if (localEyePivot == null) {
						localEyePivot = new GameObject ("localEyePivot").transform;
						localEyePivot.transform.parent = localEyePivotParent;
						localEyePivot.transform.localPosition = Vector3.zero;
						localEyePivot.transform.localEulerAngles = Vector3.zero;
					}
					localEyePivotParent.transform.parent = headBiped;
				}



			}

			attentionSettings.CreateResources ();

			if(cameraFirstPerson == null && attentionSettings.characterCamera != null){
				cameraFirstPerson = attentionSettings.characterCamera.gameObject.GetComponent<kCameraFirstPerson>();
			}
			
			if(cameraFirstPerson){

				// Mask with only this object's layer bit set; layer 8 gives 256. It is passed to
				// the camera's SetIgnoreLayer.
				LayerMask layerMask = 1 << gameObject.layer;

				cameraFirstPerson.SetIgnoreLayer(layerMask);
			}

		}
	}

	public virtual void Start ()
	{
		// Plays the default clip of an Animation component when one is attached.
		if (GetComponent<Animation>() != null) {
			GetComponent<Animation>().Play ();
		}
	}

	public virtual Quaternion LookAt (Transform lookTransform, Transform targetTransform, float damping)
	{
		return LookAt (lookTransform, targetTransform, damping, true);
	}

	/// <summary>
	/// Always returns the full look rotation, using the character's up as the up vector. In edit
	/// mode, or with damping 0, the transform snaps to it. Otherwise it moves by Time.deltaTime *
	/// damping of the remaining turn; eyeDamping 30 at 60 fps gives 0.5 per frame.
	/// </summary>
	public virtual Quaternion LookAt (Transform lookTransform, Transform targetTransform, float damping, bool setRotaion)
	{

		Quaternion rot = Quaternion.LookRotation (targetTransform.position - lookTransform.position, transform.up);

		if (Application.isPlaying && damping != 0) {
			lookTransform.rotation = Quaternion.Slerp (lookTransform.rotation, rot, Time.deltaTime * damping);
		} else {
			lookTransform.rotation = rot;
		}
		return rot;
	}

	public virtual void SetTargetPivotPosition ()
	{
		if (neck != null && targetPivot != null) {
			// Puts targetPivot eyeHeight above the neck along world up, keeps localEyePivotParent
			// at the same point and clears targetPivot's local rotation, so the pivot angles are
			// measured in its parent's frame.
			targetPivot.transform.position = neck.position + (Vector3.up * eyeHeight);

			if (localEyePivotParent != null) {
				localEyePivotParent.position = targetPivot.transform.position; 
			}

			targetPivot.transform.localRotation = Quaternion.identity; 

		}
	}

	public virtual void UpdateInterfaceSettings ()
	{
		interfaceSettings.Update ();
	}

	public virtual void UpdatePathSettings ()
	{
		pathSettings.Update ();

		// Both steps depend on flags that pathSettings keeps; Setup turns updatePath on.
		if (pathSettings.updatePath) {
			pathSettings.UpdatePath ();
		}
		
		if (pathSettings.interpolatePath) {
			pathSettings.InterpolatePath ();
		}

	}

	public virtual void UpdateAttentionSettings ()
	{
		attentionSettings.UpdateAttention (neck, originalNeckRotation, lookTarget);
	}

	public virtual void Update ()
	{
		if (Application.isPlaying) {

			if (neck != null) {
				if (neckTarget != null) {
					
					// Created once as a sibling of the neck, so its local rotation after snapping
					// toward neckTarget is directly comparable with neck.localRotation.
					if (tempNeckLookTarget == null) {
						tempNeckLookTarget = new GameObject ("tempNeckLookTarget").transform;
						tempNeckLookTarget.parent = neck.parent; 
						tempNeckLookTarget.localPosition = Vector3.zero; 
						tempNeckLookTarget.rotation = neck.rotation;
					}
					
					if (tempNeckLookTarget != null) {
						LookAt (tempNeckLookTarget, neckTarget, 0.0f, true);
						desiredNeckRotaion = tempNeckLookTarget.localRotation;
					}

					// A turn is latched: when idle it records from and to and starts at 0. While
					// it runs, new desired rotations are ignored until progress passes 1.
					// SmoothStep eases both ends, and progress is applied before it is advanced,
					// so the frame that reaches 1 lands exactly on neckRotationTo and then resets
					// to -1.
					if (desiredNeckRotaion != neck.localRotation) {

						if(neckRotationInterpolation == -1.0f){
							neckRotationFrom = neck.localRotation;
							neckRotationTo = desiredNeckRotaion;
							neckRotationInterpolation = 0.0f;
						}

						if(neckRotationInterpolation >= 0.0f){
							neck.localRotation = Quaternion.Slerp(neckRotationFrom, neckRotationTo, Mathf.SmoothStep(0.0f, 1.0f, neckRotationInterpolation));
							
							if(neckRotationInterpolation >= 1.0f){
								neckRotationInterpolation = -1.0f;	
							}else{
								neckRotationInterpolation += Time.deltaTime * neckDamping;
							}
						}

					}else{
						// The neck has arrived, so the current eye-pivot lag becomes the new
						// baseline that the blink and eye-freeze checks subtract.
						eyePivotAngleDeltaBase = eyePivotAngleDelta;
					}
				} else {
					originalNeckRotation = neck.rotation;
				}
			}

			// Eyes chase their targets only while the lag above baseline is under
			// eyeRotationMinimum.x (10 degrees by default); beyond that they hold their last
			// rotation.
			if (eyePivotAngleDelta - eyePivotAngleDeltaBase < eyeRotationMinimum.x) {

				if (leftEye != null) {
					if (leftEyeTarget != null) {
						LookAt (leftEye, leftEyeTarget, eyeDamping, true);
					} else {
						originalLeftEyeRotation = leftEye.rotation;
					}
				}

				if (rightEye != null) {
					if (rightEyeTarget != null) {
						LookAt (rightEye, rightEyeTarget, eyeDamping, true);
					} else {
						originalRightEyeRotation = rightEye.rotation;
					}
				}
			}

			// Moves the pivot to the neck's current position before the look target is measured,
			// so the angles are relative to where the head is this frame.
			SetTargetPivotPosition ();

			if (lookTarget != null) {

				// Created on the first frame and measured from the second. Local Euler y is yaw
				// and x is pitch; both are wrapped so that, for example, 350 becomes -10.
				if (tempLookTarget == null) {
					tempLookTarget = new GameObject ("tempLookTarget").transform;
					tempLookTarget.parent = targetPivot;
					tempLookTarget.localPosition = Vector3.zero;
				}else{
					LookAt (tempLookTarget, lookTarget, 0.0f, true);
					
					targetRotation.x = tempLookTarget.localEulerAngles.y;
					targetRotation.y = tempLookTarget.localEulerAngles.x;
					
					while (targetRotation.x > 180.0f) {
						targetRotation.x -= 360.0f;
					}
					while (targetRotation.x < -180.0f) {
						targetRotation.x += 360.0f;
					}

					while (targetRotation.y > 180.0f) {
						targetRotation.y -= 360.0f;
					}
					while (targetRotation.y < -180.0f) {
						targetRotation.y += 360.0f;
					}


				}
			}

			// Yaw split. Neck and eye yaw are reset each frame, so the first limit is simply
			// eyeRotationMinimum.x. Defaults at 50 degrees: eyes take 10 (40 left), neck 35 (5
			// left), eyes 5 more (15 total), and the last stage gets 0. At 80 degrees: eyes 10,
			// neck 35, eyes reach 22, neck reaches 45, and 13 degrees go unused.
			tempTargetRotation.x = targetRotation.x;
			previousNeckRotation = neckRotation;

			eyeRotation.x = 0.0f;
			neckRotation.x = 0.0f;

			// Limits are built from absolute values, and this sign makes each capped delta point
			// the same way as the target, so negative angles split symmetrically.
			if(targetRotation.x < 0.0f){
				targetRotationDirection.x = -1.0f;
			}else{
				targetRotationDirection.x = 1.0f;
			}

			rotationLimit = eyeRotationMinimum.x - Mathf.Abs (eyeRotation.x) - Mathf.Abs (neckRotation.x);
			
			if (Mathf.Abs (tempTargetRotation.x) >= rotationLimit) {
				rotationDelta = rotationLimit * targetRotationDirection.x;
			} else {
				rotationDelta = tempTargetRotation.x;
			}
			
			eyeRotation.x += rotationDelta;
			tempTargetRotation.x -=  rotationDelta;


			rotationLimit = (eyeRotationMinimum.x + neckRotationMinimum.x) - Mathf.Abs (eyeRotation.x) - Mathf.Abs (neckRotation.x);
			
			if (Mathf.Abs (tempTargetRotation.x) >= rotationLimit) {
				rotationDelta = rotationLimit * targetRotationDirection.x;
			} else {
				rotationDelta = tempTargetRotation.x;
			}
			
			neckRotation.x += rotationDelta;
			tempTargetRotation.x -= rotationDelta;
			
			

			rotationLimit = (neckRotationMinimum.x + eyeRotationMaximum.x) - Mathf.Abs (eyeRotation.x) - Mathf.Abs (neckRotation.x);
			
			if (Mathf.Abs (tempTargetRotation.x) >= rotationLimit) {
				rotationDelta = rotationLimit * targetRotationDirection.x;
			} else {
				rotationDelta = tempTargetRotation.x;
			}
			
			eyeRotation.x += rotationDelta;
			tempTargetRotation.x -= rotationDelta;
			
			
			
			rotationLimit = (neckRotationMaximum.x + eyeRotationMaximum.x) - Mathf.Abs (eyeRotation.x) - Mathf.Abs (neckRotation.x);
			
			if (Mathf.Abs (tempTargetRotation.x) >= rotationLimit) {
				rotationDelta = rotationLimit * targetRotationDirection.x;
			} else {
				rotationDelta = tempTargetRotation.x;
			}
			
			neckRotation.x += rotationDelta;
			tempTargetRotation.x -= rotationDelta;
			
			rotationXScale = Mathf.Abs(targetRotation.x) / (neckRotationMaximum.x + eyeRotationMaximum.x);
			eyeRotationXScale = Mathf.Abs(eyeRotation.x) / eyeRotationMaximum.x;
			neckRotationXScale = Mathf.Abs(neckRotation.x) / neckRotationMaximum.x;
			
			// Pitch uses the same four stages with the y limits. Defaults at 20 degrees: eyes 8,
			// neck 8 (total 16), then eyes 4 more up to 12, leaving nothing for the last stage.
			tempTargetRotation.y = targetRotation.y;
			
			eyeRotation.y = 0.0f;
			neckRotation.y = 0.0f;

			if(targetRotation.y < 0.0f){
				targetRotationDirection.y = -1.0f;
			}else{
				targetRotationDirection.y = 1.0f;
			}

			rotationLimit = eyeRotationMinimum.y - Mathf.Abs (eyeRotation.y) - Mathf.Abs (neckRotation.y);
			
			if (Mathf.Abs (tempTargetRotation.y) >= rotationLimit) {
				rotationDelta = rotationLimit * targetRotationDirection.y;
			} else {
				rotationDelta = tempTargetRotation.y;
			}
			
			eyeRotation.y += rotationDelta;
			tempTargetRotation.y -= rotationDelta;
			
			

			rotationLimit = (eyeRotationMinimum.y + neckRotationMinimum.y) - Mathf.Abs (eyeRotation.y) - Mathf.Abs (neckRotation.y);
			
			if (Mathf.Abs (tempTargetRotation.y) >= rotationLimit) {
				rotationDelta = rotationLimit * targetRotationDirection.y;
			} else {
				rotationDelta = tempTargetRotation.y;
			}
			
			neckRotation.y += rotationDelta;
			tempTargetRotation.y -= rotationDelta;
			
			
			
			
			rotationLimit = (neckRotationMinimum.y + eyeRotationMaximum.y) - Mathf.Abs (eyeRotation.y) - Mathf.Abs (neckRotation.y);
			
			if (Mathf.Abs (tempTargetRotation.y) >= rotationLimit) {
				rotationDelta = rotationLimit * targetRotationDirection.y;
			} else {
				rotationDelta = tempTargetRotation.y;
			}
			
			eyeRotation.y += rotationDelta;
			tempTargetRotation.y -= rotationDelta;
			
			
			

			rotationLimit = (neckRotationMaximum.y + eyeRotationMaximum.y) - Mathf.Abs (eyeRotation.y) - Mathf.Abs (neckRotation.y);
			
			if (Mathf.Abs (tempTargetRotation.y) >= rotationLimit) {
				rotationDelta = rotationLimit * targetRotationDirection.y;
			} else {
				rotationDelta = tempTargetRotation.y;
			}
			
			neckRotation.y += rotationDelta;
			tempTargetRotation.y -= rotationDelta;
			
			// The offset is taken from the neck's pitch and added to the eyes' pitch, so their sum
			// is unchanged. It depends on eyeHeight and the distance from tempLookTarget to
			// lookTarget.
			neckRotationOffset = Mathf.Atan(eyeHeight/ Vector3.Distance(tempLookTarget.position, lookTarget.position) * Mathf.Deg2Rad);

			neckRotation.y -= neckRotationOffset;
			eyeRotation.y += neckRotationOffset;


			rotationYScale = Mathf.Abs(targetRotation.y) / (neckRotationMaximum.y + eyeRotationMaximum.y);
			eyeRotationYScale = Mathf.Abs(eyeRotation.y) / eyeRotationMaximum.y;
			neckRotationYScale = Mathf.Abs(neckRotation.y) / neckRotationMaximum.y;
			
			// Damping is read from the curve, using the angle in degrees between the desired neck
			// rotation and the neck's current rotation.
			if (dynamicNeckDamping && dynamicNeckDampingAnimationCurve.keys.Length > 1) {
				neckRotationDelta = Quaternion.Angle(desiredNeckRotaion, neck.rotation);
				neckDamping = dynamicNeckDampingAnimationCurve.Evaluate(neckRotationDelta);
			}
			
			
			// The split angles are clamped to plus or minus their maxima and written as Euler y
			// (yaw) and x (pitch). Rotating these pivots swings neckTarget and the eye targets,
			// which the neck and eyes chase from the next frame on.
			if (neckPivot != null) {

				tempPos = neckPivot.localEulerAngles;
				tempPos.y = Mathf.Clamp(neckRotation.x, neckRotationMaximum.x * -1.0f, neckRotationMaximum.x);
				tempPos.x = Mathf.Clamp(neckRotation.y, neckRotationMaximum.y * -1.0f, neckRotationMaximum.y);
				
				neckPivot.localEulerAngles = tempPos;
			}
			

			if (eyePivot != null) {
				
				tempPos = eyePivot.localEulerAngles;
				tempPos.y = Mathf.Clamp(eyeRotation.x, eyeRotationMaximum.x * -1.0f, eyeRotationMaximum.x);
				tempPos.x = Mathf.Clamp(eyeRotation.y, eyeRotationMaximum.y * -1.0f, eyeRotationMaximum.y);
				
				eyePivot.localEulerAngles = tempPos;
			}
			
			
			// Receives the same clamped eye angles as eyePivot, but under the head-following
			// parent, so the two differ only by how far the head trails the pivots.
			if (localEyePivot != null) {
				
				tempPos = localEyePivot.localEulerAngles;
				tempPos.y = Mathf.Clamp(eyeRotation.x, eyeRotationMaximum.x * -1.0f, eyeRotationMaximum.x);
				tempPos.x = Mathf.Clamp(eyeRotation.y, eyeRotationMaximum.y * -1.0f, eyeRotationMaximum.y);
				
				localEyePivot.localEulerAngles = tempPos;
			}
			
			
			// Read next frame by the neck branch, the eye gate and UpdateEyeLids. Both pivots must
			// exist here, which Awake ensures only when eyePivot and headBiped were set.
			eyePivotAngleDelta = Quaternion.Angle(eyePivot.rotation, localEyePivot.rotation);
			
			
			
			UpdateInterfaceSettings ();
			UpdateAttentionSettings ();
			
			// UpdateVirtualScreen reads focusFieldOfView before UpdateTargetScreen updates it in
			// the same frame.
			UpdateVirtualScreen ();
			UpdateTargetScreen ();
			UpdateEyeLids();
			
		} else {
			// In edit mode nothing is animated; ticking setup in the inspector runs Setup once.
			if(setup){
				Setup ();
				setup = false;
			}
		}

		// The path update and the debug gizmos below run in both edit and play mode.
		UpdatePathSettings ();

		// The cross marks are 5% of characterHeight in size, drawn at the feet and at the top of
		// the height.
		float scale = characterHeight * 0.05f;

		Debug.DrawLine (transform.position - Vector3.right * scale, transform.position + Vector3.right * scale, Color.green);
		Debug.DrawLine (transform.position - Vector3.forward * scale, transform.position + Vector3.forward * scale, Color.green);
		Debug.DrawLine (transform.position, transform.position + Vector3.up * characterHeight, Color.green);
		Debug.DrawLine (transform.position + Vector3.up * characterHeight - Vector3.right * scale, transform.position + Vector3.up * characterHeight + Vector3.right * scale, Color.green);
		Debug.DrawLine (transform.position + Vector3.up * characterHeight - Vector3.forward * scale, transform.position + Vector3.up * characterHeight + Vector3.forward * scale, Color.green);

		if (leftEye != null && leftEyeTarget != null) {
			Debug.DrawLine (leftEye.position, leftEyeTarget.position,  new Color(1, 1, 1, 0.5f));
		}

		if (rightEye != null && rightEyeTarget != null) {
			Debug.DrawLine (rightEye.position, rightEyeTarget.position,  new Color(1, 1, 1, 0.5f));
		}

		// Debug arcs showing the attention minimum (green) and maximum (yellow) angles.
		DrawArc (attentionSettings.minimumAngle, Color.green);
		DrawArc (attentionSettings.maximumAngle, Color.yellow);
		
	}

	public virtual void UpdateEyeLids ()
	{

		// Built once, with keys at 0 (open), half blinkLength (closed) and blinkLength (open).
		if (blinkAnimationCurve.keys.Length == 0) {
			blinkAnimationCurve.AddKey (new Keyframe (0.0f, 0.0f));
			blinkAnimationCurve.AddKey (new Keyframe (blinkLength * 0.5f, 1.0f));
			blinkAnimationCurve.AddKey (new Keyframe (blinkLength, 0.0f));
		}

		// A jump in head lag beyond the threshold forces an immediate blink by making the schedule
		// due now.
		if (Mathf.Abs (eyePivotAngleDelta - eyePivotAngleDeltaBase) > eyePivotAngleDeltaThreshold) {
			doBlink = true;
		}

		if (doBlink) {
			blinkTime = 0.0f;
			doBlink = false;
		}


		// When due, a blink starts now, ends blinkLength later and the next one is booked
		// blinkInterval ahead. At Time.time 12 that gives start 12, end 12.3 and next 18.
		if (blinkTime <= Time.time) {
			
			blinkStartTime = Time.time;
			blinkEndTime = Time.time + blinkLength;
			blinkTime = Time.time + blinkInterval;
			
		}

		// blinkProgress is the elapsed fraction, 0..1, of the current blink window; outside the
		// window the lids stay fully open.
		if (blinkEndTime > Time.time) {
			blinkProgress = (Time.time - blinkStartTime) / (blinkEndTime - blinkStartTime);
			eyeLidState = blinkAnimationCurve.Evaluate (blinkProgress);
		} else {
			eyeLidState = 0.0f; 
		}

		if (leftEyeLid != null) {
			leftEyeLid.localRotation = Quaternion.Lerp(originalLeftEyeLidRotation, closedLeftEyeLidRotation, eyeLidState);
		}
		
		if (rightEyeLid != null) {
			rightEyeLid.localRotation = Quaternion.Lerp(originalRightEyeLidRotation, closedRightEyeLidRotation, eyeLidState);
		}

		// Face span is the distance between the viewport points of the top of characterHeight and
		// headBiped. A viewport point's z is camera depth in world units, so depth differences
		// also add to this span.
		faceTopPosition = attentionSettings.characterCamera.WorldToViewportPoint (transform.position + Vector3.up * characterHeight);
		faceBottomPosition = attentionSettings.characterCamera.WorldToViewportPoint (headBiped.position);

		faceScaleToScreenHeight = Vector3.Distance (faceTopPosition, faceBottomPosition);

		// Skipped during automatic path interpolation. Showing needs the span above threshold y,
		// attention above 0.1 and the head within 1.5 times the camera's field of view. Hiding
		// happens when the span drops below threshold x or the head leaves that angle.
		if (!pathSettings.autoInterpolation) {
			angleToNPC = Vector3.Angle (attentionSettings.characterCamera.transform.forward, headBiped.transform.position - attentionSettings.characterCamera.transform.position);
			
			bool angleCheck = angleToNPC < attentionSettings.characterCamera.fieldOfView * 1.5f;
			bool attentionCheck = attentionSettings.attention > 0.1f;
			bool showHeightCheck = faceScaleToScreenHeight > faceScaleToScreenHeightThreshold.y;
			bool hideHeightCheck = faceScaleToScreenHeight < faceScaleToScreenHeightThreshold.x;
			
			if(showHeightCheck && attentionCheck && angleCheck){
				interfaceSettings.Show();
			}
			
			if(hideHeightCheck || !angleCheck){
				interfaceSettings.Hide();
			}
		}
		
	}

	public virtual Vector3 GetVirtualMousePosition ()
	{
		return virtualMousePosition;
	}

	/// <summary>
	/// Sets a one-shot request that UpdateTargetScreen carries out and clears.
	/// </summary>
	public virtual void ApplyCameraFirstPersonRotation ()
	{
		Debug.Log(gameObject.name + " - ApplyCameraFirstPersonRotation");
		applyCameraFirstPersonRotation = true;
	}

	public virtual void UpdateTargetScreen ()
	{
		
		// focusCamera starts true and is not changed in this class.
		if (focusCamera) {

			// Head angle off the camera's forward, clamped to 10..30 and mapped to a scale: 10
			// gives 1, 20 gives 0.5, and 30 or more gives 0.
			cameraAttentionAngle = Vector3.Angle(attentionSettings.characterCamera.transform.forward, headBiped.position - attentionSettings.characterCamera.transform.position);
			cameraAttentionAngle = Mathf.Clamp(cameraAttentionAngle, cameraAttentionAngleMin, cameraAttentionAngleMax);

			cameraAttentionScale = 1.0f - ((cameraAttentionAngle - cameraAttentionAngleMin) / (cameraAttentionAngleMax - cameraAttentionAngleMin));

			// Attention is normalised into its min..max range and multiplied by the camera scale;
			// scale 0.5 with attention 0.8 on 0..1 gives 0.4.
			attentionScale = cameraAttentionScale * ((attentionSettings.attention - attentionSettings.attentionMinimum) / (attentionSettings.attentionMaximum - attentionSettings.attentionMinimum));

			// With automatic interpolation, focus is capped by path progress and cameraFocusMin
			// follows it. Otherwise cameraFocusMin can only fall, and it is used unless
			// manualFocusCamera is set.
			if (pathSettings.autoInterpolation) {

				cameraFocus = Mathf.Min (attentionScale, pathSettings.pathInterpolation);
				cameraFocusMin = cameraFocus;

			} else {
				cameraFocusMin = Mathf.Min (cameraFocusMin, attentionScale);

				if (manualFocusCamera) {
					cameraFocus = attentionScale;
				} else {
					cameraFocus = cameraFocusMin;
				}
				
			}
			
			// The first call records the camera's field of view and a focus value at 70% of it.
			// Later calls blend between the two by cameraFocus; 60 gives a focus of 42, and
			// cameraFocus 0.5 gives 51.
			if (focusFieldOfView == -1.0f) {
				originalFieldOfView = attentionSettings.characterCamera.fieldOfView;
				focusFieldOfView = attentionSettings.characterCamera.fieldOfView * 0.7f;
			} else {
				usedFieldOfView = Mathf.Lerp (originalFieldOfView, focusFieldOfView, cameraFocus);
			}
			
			attentionSettings.characterCamera.GetComponent<Camera>().fieldOfView = usedFieldOfView;
		} else {
			if (focusFieldOfView == -1.0f) {
				focusFieldOfView = attentionSettings.characterCamera.fieldOfView;
			}
		}

		
		screenSize.x = Screen.width;
		screenSize.y = Screen.height;
		
		// A plane through the head's depth, facing the camera, sized by the focus field of view:
		// height = 2·tan(fov/2)·depth. With fov 42 and depth 2 that is about 1.54, and about 2.73
		// wide at 16:9.
		targetScreenDepth = Vector3.Distance (headBiped.position, attentionSettings.characterCamera.transform.position);
		
		targetScreenHeight = 2.0f * Mathf.Tan (focusFieldOfView * 0.5f * Mathf.PI / 180.0f) * targetScreenDepth;
		targetScreenWidth = targetScreenHeight * screenSize.x / screenSize.y;
		
		targetScreenCenter = attentionSettings.characterCamera.transform.position + attentionSettings.characterCamera.transform.forward * targetScreenDepth;
		targetScreenCorner = targetScreenCenter - attentionSettings.characterCamera.transform.right * targetScreenWidth * 0.5f - attentionSettings.characterCamera.transform.up * targetScreenHeight * 0.5f;
		Debug.DrawLine (targetScreenCorner, targetScreenCorner + attentionSettings.characterCamera.transform.up * targetScreenHeight, Color.yellow);
		Debug.DrawLine (targetScreenCorner, targetScreenCorner + attentionSettings.characterCamera.transform.right * targetScreenWidth, Color.yellow);
		


		// The spot on that plane where the head should appear: 66% across for Left, Center or None
		// alignment, 33% for Right, at mid height.
		if (interfaceSettings.interfaceAlignment == HorizontalAlign.Left
			|| interfaceSettings.interfaceAlignment == HorizontalAlign.Center 
			|| interfaceSettings.interfaceAlignment == HorizontalAlign.None) {
			
			characterTarget = targetScreenCorner + attentionSettings.characterCamera.transform.right * targetScreenWidth * 0.66f + attentionSettings.characterCamera.transform.up * targetScreenHeight * 0.5f;
			
		}
		
		if (interfaceSettings.interfaceAlignment == HorizontalAlign.Right) {
			
			characterTarget = targetScreenCorner + attentionSettings.characterCamera.transform.right * targetScreenWidth * 0.33f + attentionSettings.characterCamera.transform.up * targetScreenHeight * 0.5f;
			
		}
		
		
		// Places the head's current viewport position onto the same plane, so targetOffset is how
		// far the head sits from its intended spot.
		characterScreenPosition = attentionSettings.characterCamera.WorldToViewportPoint(headBiped.position);
		
		characterTargetPosition = targetScreenCorner + attentionSettings.characterCamera.transform.right * targetScreenWidth * characterScreenPosition.x + attentionSettings.characterCamera.transform.up * targetScreenHeight * characterScreenPosition.y;
		
		Debug.DrawLine (characterTargetPosition, characterTarget, Color.red);

		targetOffset = characterTargetPosition - characterTarget;

		if(cameraFirstPerson == null && attentionSettings.characterCamera != null){
			cameraFirstPerson = attentionSettings.characterCamera.gameObject.GetComponent<kCameraFirstPerson>();
		}
		
		if(cameraFirstPerson != null){

			// Helper kept as a sibling of the camera at its local position. It is aimed at the
			// plane's centre plus the offset, which is the view direction that would put the head
			// on characterTarget. It is created on the first call and aimed from the next.
			if(tempCharacterLookTransform == null){
				tempCharacterLookTransform = new GameObject("tempCharacterLookTransform").transform;
				tempCharacterLookTransform.transform.parent = cameraFirstPerson.transform.parent;
				tempCharacterLookTransform.transform.localPosition = cameraFirstPerson.transform.localPosition;
			}else{
				Debug.DrawLine(targetScreenCenter + targetOffset, targetScreenCenter, Color.blue);
				Debug.DrawLine(targetScreenCenter + targetOffset, tempCharacterLookTransform.position, Color.white);
				tempCharacterLookTransform.transform.rotation = Quaternion.LookRotation(targetScreenCenter + targetOffset - tempCharacterLookTransform.position, Vector3.up);
			}

			// Both angle sets are wrapped to -180..180 before subtracting. The pitch difference
			// (permanent minus look) goes into y, and the yaw difference (look minus permanent)
			// into x; a permanent yaw of 10 and look yaw of 25 gives x = 15.
			cameraPermanentEulerAngles = cameraFirstPerson.GetPermanentOriginals().cameraTransform.localEulerAngles;
			
			while (cameraPermanentEulerAngles.x > 180.0f) {
				cameraPermanentEulerAngles.x -= 360.0f;
			}
			while (cameraPermanentEulerAngles.x < -180.0f) {
				cameraPermanentEulerAngles.x += 360.0f;
			}
			
			while (cameraPermanentEulerAngles.y > 180.0f) {
				cameraPermanentEulerAngles.y -= 360.0f;
			}
			while (cameraPermanentEulerAngles.y < -180.0f) {
				cameraPermanentEulerAngles.y += 360.0f;
			}

			tempCharacterLookEulerAngles = tempCharacterLookTransform.localEulerAngles;
			
			while (tempCharacterLookEulerAngles.x > 180.0f) {
				tempCharacterLookEulerAngles.x -= 360.0f;
			}
			while (tempCharacterLookEulerAngles.x < -180.0f) {
				tempCharacterLookEulerAngles.x += 360.0f;
			}
			
			while (tempCharacterLookEulerAngles.y > 180.0f) {
				tempCharacterLookEulerAngles.y -= 360.0f;
			}
			while (tempCharacterLookEulerAngles.y < -180.0f) {
				tempCharacterLookEulerAngles.y += 360.0f;
			}

			cameraFirstPersonRotation.y = cameraPermanentEulerAngles.x - tempCharacterLookEulerAngles.x;
			cameraFirstPersonRotation.x = tempCharacterLookEulerAngles.y - cameraPermanentEulerAngles.y;


			fromDesiredRotation = pathSettings.GetFromDesiredRotation();

			// During automatic interpolation the rotation is blended angle-wise from the path's
			// starting rotation by path progress; otherwise the full correction is used.
			if (pathSettings.autoInterpolation) {
				usedCameraFirstPersonRotation.x = Mathf.LerpAngle(fromDesiredRotation.x,  cameraFirstPersonRotation.x, pathSettings.pathInterpolation);
				usedCameraFirstPersonRotation.y = Mathf.LerpAngle(fromDesiredRotation.y,  cameraFirstPersonRotation.y, pathSettings.pathInterpolation);
			} else {
				usedCameraFirstPersonRotation = cameraFirstPersonRotation;
			}


			// Sent to the camera only once per ApplyCameraFirstPersonRotation request.
			if (applyCameraFirstPersonRotation) {
				
				cameraFirstPerson.SetDesiredRotation(usedCameraFirstPersonRotation);
				
				Debug.Log(gameObject.name + " - cameraFirstPerson.SetDesiredRotation(" + usedCameraFirstPersonRotation.x + " " + usedCameraFirstPersonRotation.y + ");");
				
				applyCameraFirstPersonRotation = false;
			}
		}
		
		Debug.DrawLine (targetScreenCenter - attentionSettings.characterCamera.transform.up * virtualMouseSize, targetScreenCenter + attentionSettings.characterCamera.transform.up * virtualMouseSize, Color.green);
		Debug.DrawLine (targetScreenCenter - attentionSettings.characterCamera.transform.right * virtualMouseSize, targetScreenCenter + attentionSettings.characterCamera.transform.right * virtualMouseSize, Color.green);
		
		Debug.DrawLine (characterTarget - attentionSettings.characterCamera.transform.up * virtualMouseSize, characterTarget + attentionSettings.characterCamera.transform.up * virtualMouseSize, Color.yellow);
		Debug.DrawLine (characterTarget - attentionSettings.characterCamera.transform.right * virtualMouseSize, characterTarget + attentionSettings.characterCamera.transform.right * virtualMouseSize, Color.yellow);
		
	}

	/// <summary>
	/// Empty here; kept virtual so subclasses can react to movement.
	/// </summary>
	public virtual void OnCharacterMove ()
	{

	}

	/// <summary>
	/// The z component is dropped; only yaw and pitch are passed on.
	/// </summary>
	public virtual void SetCameraFirstPersonDesiredRotation (Vector3 _cameraFirstPersonRotation)
	{
		cameraFirstPerson.SetDesiredRotation(new Vector2(_cameraFirstPersonRotation.x, _cameraFirstPersonRotation.y));
	}

	/// <summary>
	/// Reached through the "WalkToNPC" click message that Setup attaches. It starts path
	/// interpolation only while the interface is hidden.
	/// </summary>
	public virtual void WalkToNPC()
	{
		if(!interfaceSettings.IsShown()){
			pathSettings.startInterpolation = true;
		}
	}

	

	/// <summary>
	/// Projects the mouse onto a camera-facing plane halfway to the head, sized like the
	/// target-screen plane with focusFieldOfView. Normalised mouse coordinates (0..1 per axis) pick
	/// the point, and GetVirtualMousePosition returns it.
	/// </summary>
	public virtual void UpdateVirtualScreen ()
	{
		
		Color virtualMouseColor= new Color ();
		
		screenSize.x = Screen.width;
		screenSize.y = Screen.height;
		
		virtualScreenDepth = Vector3.Distance(headBiped.position, attentionSettings.characterCamera.transform.position) * 0.5f;
		
		virtualScreenHeight = 2.0f * Mathf.Tan(focusFieldOfView * 0.5f * Mathf.PI / 180.0f) * virtualScreenDepth;
		virtualScreenWidth = virtualScreenHeight * screenSize.x / screenSize.y;
		
		virtualScreenCenter = attentionSettings.characterCamera.transform.position +  attentionSettings.characterCamera.transform.forward * virtualScreenDepth;
		virtualScreenCorner = virtualScreenCenter - attentionSettings.characterCamera.transform.right * virtualScreenWidth * 0.5f - attentionSettings.characterCamera.transform.up * virtualScreenHeight * 0.5f;
		
		virtualNormalizedMousePosition = new Vector2(Input.mousePosition.x / screenSize.x, Input.mousePosition.y / screenSize.y);
		
		Debug.DrawLine (virtualScreenCorner, virtualScreenCorner + attentionSettings.characterCamera.transform.up * virtualScreenHeight, Color.blue);
		Debug.DrawLine (virtualScreenCorner, virtualScreenCorner + attentionSettings.characterCamera.transform.right * virtualScreenWidth, Color.blue);
		
		virtualMousePosition = virtualScreenCorner + attentionSettings.characterCamera.transform.right * virtualScreenWidth * virtualNormalizedMousePosition.x + attentionSettings.characterCamera.transform.up * virtualScreenHeight * virtualNormalizedMousePosition.y;
		
		// Cursor cross size is 5% of the plane height. It is drawn white when both k.input checks
		// return true, red otherwise.
		virtualMouseSize = virtualScreenHeight * 0.05f;
		
		if(k.input.IsMouseFree() && k.input.IsTouchFree()){
			virtualMouseColor = Color.white;
		}else{
			virtualMouseColor = Color.red;
		}
		
		Debug.DrawLine (virtualMousePosition - attentionSettings.characterCamera.transform.up * virtualMouseSize, virtualMousePosition + attentionSettings.characterCamera.transform.up * virtualMouseSize, virtualMouseColor);
		Debug.DrawLine (virtualMousePosition - attentionSettings.characterCamera.transform.right * virtualMouseSize, virtualMousePosition + attentionSettings.characterCamera.transform.right * virtualMouseSize, virtualMouseColor);
		
		
	}

	/// <summary>
	/// Scratch values reused by every DrawArc call; segmentCount sets how many points the arc has.
	/// </summary>
	int segmentCount = 32;
	float angleStep;
	float angle;
	Quaternion angleRotation1;
	Quaternion angleRotation2;
	Vector3 point1;
	Vector3 point2;
	/// <summary>
	/// Sweeps from -_angle in steps of 2·_angle/segmentCount around the neck, rotating the
	/// character's forward. It links each point to the previous one at both the minimum and maximum
	/// attention distances, and draws radial lines at the first and last points; 16 degrees gives
	/// 1-degree steps.
	/// </summary>
	public virtual void DrawArc (float _angle, Color color)
	{
		int i = 0;
		
		angleStep = _angle * 2.0f / segmentCount;
		angle = _angle * -1.0f;
		
		if (neck != null) {
			for (i = 0; i < segmentCount; i++) {
				
				if (i > 0) {
					angleRotation2 = Quaternion.Euler (0, angle, 0);
					point1 = neck.transform.position + angleRotation1 * transform.forward * attentionSettings.maximumDistance;
					point2 = neck.transform.position + angleRotation2 * transform.forward * attentionSettings.maximumDistance;
					Debug.DrawLine (point1, point2, color);
					
					point1 = neck.transform.position + angleRotation1 * transform.forward * attentionSettings.minimumDistance;
					point2 = neck.transform.position + angleRotation2 * transform.forward * attentionSettings.minimumDistance;
					Debug.DrawLine (point1, point2, color);
				}
				angleRotation1 = Quaternion.Euler (0, angle, 0);
				
				if (i == 0 || i == segmentCount - 1) {
					point1 = neck.transform.position + angleRotation1 * transform.forward * attentionSettings.minimumDistance;
					point2 = neck.transform.position + angleRotation1 * transform.forward * attentionSettings.maximumDistance;
					Debug.DrawLine (point1, point2, color);
				}
				angle += angleStep;
			}
		}
	}

}
