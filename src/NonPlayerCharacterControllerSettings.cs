/*
 * Three serializable settings classes each keep a back-reference to one
 * NonPlayerCharacterController, set through SetNonPlayerCharacterController; their methods that
 * use it without a null check need that call first. The attention settings turn the distance and
 * angle between a center transform and the character camera into an attention value. That value is
 * mapped to Full, Partial or Ignore, and on timers the look target is re-parented to the camera, a
 * random grid point or a jittered dynamic object. The path settings rebuild three path points from
 * the camera's foot position and the controller's facing, then move a CharacterController along a
 * PathCurve until it passes the end or hits something sideways, after which the interface settings
 * are asked to show after half a second. The interface settings pick a window alignment from where
 * the head appears on screen, and show or hide a window and a sound player through flags.
 */
using UnityEngine;
using System;
using System.Linq;

[System.Serializable]
public class NonPlayerCharacterControllerPathSettings
{
	public bool updatePath = false;
	/// <summary>
	/// One-shot trigger: Update consumes it by calling StartInterpolation and clearing it.
	/// </summary>
	public bool startInterpolation = false;
	/// <summary>
	/// While true, Update advances pathInterpolation every frame; the attention settings also read
	/// it to suppress OnCharacterMove while the path is running.
	/// </summary>
	public bool autoInterpolation = false;
	public bool interpolatePath = false;
	/// <summary>
	/// Fraction of the path covered per second. StartInterpolation overwrites it with walkSpeed
	/// divided by the curve length, so walkSpeed 2 on a curve of length 8 gives 0.25, a four-second
	/// run.
	/// </summary>
	public float interpolationSpeed = 0.5f;
	[Range(0.0f,1.0f)] public float pathInterpolation = 0.0f;
	public PathCurve pathCurve;
	public Transform pathPointStart;
	public Transform pathPointMiddle;
	public Transform pathPointEnd;
	/// <summary>
	/// A zero value in lastInterpolatedCharacterPosition means unset, which InterpolatePath checks
	/// so the first move is zero length.
	/// </summary>
	Vector3 interpolatedCharacterPosition = Vector3.zero;
	Vector3 lastInterpolatedCharacterPosition = Vector3.zero;
	Transform tempPathAimTransform;
	bool inverseInterpolation;
	NonPlayerCharacterController nonPlayerCharacterController;
	CharacterController characterController;
	RaycastHit characterControllerFootHit;
	Vector3 characterControllerFootPosition;
	Vector3 tempPathAimTransformLocalEulerAngles;
	CollisionFlags collisionFlags;
	/// <summary>
	/// Lets InterpolatePath tell whether the parameter advanced since its previous call, so side
	/// contact only counts while moving forward.
	/// </summary>
	float lastPathInterpolation = 0.0f;
	bool collisionHappened = false;
	Vector2 desiredRotation;
	kCameraFirstPerson cameraFirstPerson;
	Vector3 tempPos;

	public virtual void SetNonPlayerCharacterController(NonPlayerCharacterController _nonPlayerCharacterController)
	{
		nonPlayerCharacterController = _nonPlayerCharacterController;
	}

	/// <summary>
	/// Rebuilds the curve and path points through UpdatePath before anything else, then resets the
	/// run state. Speed and desired rotation are taken from a kCameraFirstPerson on the camera's
	/// object only if one exists, and pathCurve is dereferenced in that branch.
	/// </summary>
	public virtual void StartInterpolation()
	{
		UpdatePath();
		autoInterpolation = true;
		updatePath = false;
		interpolatePath = true;
		collisionHappened = false;
		pathInterpolation = 0.0f;
		lastInterpolatedCharacterPosition = Vector3.zero;
		cameraFirstPerson = nonPlayerCharacterController.attentionSettings.characterCamera.gameObject.GetComponent<kCameraFirstPerson>();

		if( cameraFirstPerson != null )
		{
			desiredRotation = cameraFirstPerson.GetDesiredRotation();
			interpolationSpeed = cameraFirstPerson.walkSpeed / pathCurve.GetCurveLength();
		}
	}
	
	/// <summary>
	/// The stored Vector2 is widened to a Vector3 with z set to 0.
	/// </summary>
	public virtual Vector3 GetFromDesiredRotation()
	{
		return desiredRotation;
	}

	/// <summary>
	/// Update only advances the parameter and checks for the end; moving the character is left to
	/// InterpolatePath, which reads pathInterpolation.
	/// </summary>
	public virtual void Update()
	{
		if(startInterpolation)
		{
			StartInterpolation();
			startInterpolation = false;
		}

		if(autoInterpolation)
		{
			// With speed 0.25 and a 0.02 s frame, the parameter grows by 0.005. It is not clamped,
			// so it can pass 1.0 by up to one frame's step before the check below ends the run.
			pathInterpolation += Time.deltaTime*interpolationSpeed;

			if(collisionHappened || pathInterpolation > 1.0f)
			{
				autoInterpolation = false;
				interpolatePath = false;
				updatePath = true;
				collisionHappened = false;
				nonPlayerCharacterController.interfaceSettings.Show(0.5f);
			}

			// Called on every running frame, including the frame the run ends.
			nonPlayerCharacterController.ApplyCameraFirstPersonRotation();
		}
	}

	/// <summary>
	/// Maps pathInterpolation onto the curve, oriented so that 0 is the curve end nearest
	/// pathPointStart, and moves the CharacterController by the change since the previous call. The
	/// flags returned by Move are kept for the next call, so a side hit is detected one call late.
	/// </summary>
	public virtual void InterpolatePath()
	{
		if(pathPointStart != null && pathPointMiddle != null && pathPointEnd != null && nonPlayerCharacterController != null && nonPlayerCharacterController.attentionSettings.characterCamera != null)
		{
			// If curve parameter 1 lies nearer the start point than parameter 0, the parameter is
			// mirrored; at 0.3 the curve is then sampled at 0.7.
			if(Vector3.Distance(pathCurve.GetPosition(0), pathPointStart.position) > Vector3.Distance(pathCurve.GetPosition(1), pathPointStart.position))
			{
				inverseInterpolation = true;
			}
			else
			{
				inverseInterpolation = false;
			}

			interpolatedCharacterPosition = pathCurve.GetPosition(inverseInterpolation ? 1f-pathInterpolation : pathInterpolation);

			// A curve point exactly at the world origin is treated the same as unset.
			if(lastInterpolatedCharacterPosition == Vector3.zero)
			{
				lastInterpolatedCharacterPosition = interpolatedCharacterPosition;
			}

			if(Application.isPlaying && characterController != null)
			{
				// While side contact from the previous Move persists and the parameter is still
				// increasing, movement stops and collisionHappened is set, which Update uses to
				// end the run.
				if((collisionFlags & CollisionFlags.Sides) != 0 && pathInterpolation > lastPathInterpolation)
				{
					collisionHappened = true;
				}
				else
				{
					collisionFlags = characterController.Move(interpolatedCharacterPosition-lastInterpolatedCharacterPosition);
				}
			}

			lastInterpolatedCharacterPosition = interpolatedCharacterPosition;

			Debug.DrawLine(nonPlayerCharacterController.attentionSettings.characterCamera.transform.position, interpolatedCharacterPosition, Color.red);

		}

		// Updated even when the guard above fails, so the next forward-progress check compares
		// against this call.
		lastPathInterpolation = pathInterpolation;
	}

	/// <summary>
	/// Rebuilds the path: the start point goes to the floor under the camera. The middle and end
	/// points are placed along the direction from the controller toward that start, with yaw
	/// limited first to maximumAngle and then to 0.66 of it.
	/// </summary>
	public virtual void UpdatePath()
	{
		if(pathCurve != null)
		{
			pathCurve.UpdateCurveData();
		}
		
		if(pathPointStart != null && pathPointMiddle != null && pathPointEnd != null && nonPlayerCharacterController != null && nonPlayerCharacterController.attentionSettings.characterCamera != null)
		{
			if(characterController == null)
			{
				// Looked up once on the camera's parent and cached; if it is absent the lookup
				// repeats on every call.
				characterController = nonPlayerCharacterController.attentionSettings.characterCamera.transform.parent.gameObject.GetComponent<CharacterController>();
			}

			// Casts straight down from the camera raised by the controller's center height. On a
			// miss the foot position keeps its previous value, initially the world origin.
			if(characterController != null && Physics.Raycast(nonPlayerCharacterController.attentionSettings.characterCamera.transform.position+(Vector3.up*characterController.center.y), -Vector3.up, out characterControllerFootHit))
			{
				characterControllerFootPosition = characterControllerFootHit.point;
			}

			Debug.DrawLine(nonPlayerCharacterController.attentionSettings.characterCamera.transform.position, characterControllerFootPosition, Color.white);

			pathPointStart.position = characterControllerFootPosition;

			if(tempPathAimTransform == null)
			{

				// An existing object with this name is reused only if it is a child of this
				// controller; a match belonging to another object is rejected and a new one is
				// created.
				GameObject tempPathAimTransformTest = GameObject.Find("tempPathAimTransform");

				if(tempPathAimTransformTest != null && tempPathAimTransformTest.transform.parent == nonPlayerCharacterController.transform)
				{
					tempPathAimTransform = tempPathAimTransformTest.transform;
				}

				if(tempPathAimTransform == null)
				{
					tempPathAimTransform = new GameObject("tempPathAimTransform").transform;
					tempPathAimTransform.parent = nonPlayerCharacterController.transform;
					tempPathAimTransform.localPosition = Vector3.zero;
				}
			}

			// The aim transform is a child of the controller, so its local Euler angles give the
			// direction to the start point relative to the controller's facing.
			tempPathAimTransform.rotation = Quaternion.LookRotation(pathPointStart.position-nonPlayerCharacterController.transform.position);
			tempPathAimTransformLocalEulerAngles = tempPathAimTransform.localEulerAngles;

			// Unity reports Euler angles in 0..360; these loops bring them into -180..180 so the
			// sign gives the side, for example 350 becomes -10.
			while(tempPathAimTransformLocalEulerAngles.x > 180)
			{
				tempPathAimTransformLocalEulerAngles.x -= 360;
			}

			while(tempPathAimTransformLocalEulerAngles.x < -180)
			{
				tempPathAimTransformLocalEulerAngles.x += 360;
			}
			
			while(tempPathAimTransformLocalEulerAngles.y > 180)
			{
				tempPathAimTransformLocalEulerAngles.y -= 360;
			}
			
			while(tempPathAimTransformLocalEulerAngles.y < -180)
			{
				tempPathAimTransformLocalEulerAngles.y += 360;
			}
			
			// Only y is replaced when clamping; x and z keep the unnormalized values read from the
			// transform.
			tempPos = tempPathAimTransform.localEulerAngles;
			
			// With maximumAngle 60, a yaw of -80 is set to -60 before the middle point is placed.
			if(Mathf.Abs(tempPathAimTransformLocalEulerAngles.y) > nonPlayerCharacterController.attentionSettings.maximumAngle)
			{
				if(tempPathAimTransformLocalEulerAngles.y > 0)
				{
					tempPos.y = nonPlayerCharacterController.attentionSettings.maximumAngle;
				}
				
				if(tempPathAimTransformLocalEulerAngles.y < 0)
				{
					tempPos.y = nonPlayerCharacterController.attentionSettings.maximumAngle*-1;
				}
				
				tempPathAimTransform.localEulerAngles = tempPos;
			}

			pathPointMiddle.position = nonPlayerCharacterController.transform.position + (tempPathAimTransform.rotation*Vector3.forward)*nonPlayerCharacterController.attentionSettings.maximumDistance*0.75f;

			// If the start is closer to the end than the middle is, the middle is moved to the
			// start-end midpoint so the curve does not swing past the end.
			if(Vector3.Distance(pathPointStart.position, pathPointEnd.position) < Vector3.Distance(pathPointEnd.position, pathPointMiddle.position))
			{
				pathPointMiddle.position = Vector3.Lerp(pathPointStart.position, pathPointEnd.position,0.5f);
			}

			tempPos = tempPathAimTransform.localEulerAngles;
			
			// This test uses the yaw from before the first clamp; with maximumAngle 60, a yaw of
			// 50 is cut to 39.6 for the end point.
			if(Mathf.Abs(tempPathAimTransformLocalEulerAngles.y) > nonPlayerCharacterController.attentionSettings.maximumAngle*0.66f)
			{
				if(tempPathAimTransformLocalEulerAngles.y > 0)
				{
					tempPos.y = (nonPlayerCharacterController.attentionSettings.maximumAngle*0.66f);
				}
				
				if(tempPathAimTransformLocalEulerAngles.y < 0)
				{
					tempPos.y = (nonPlayerCharacterController.attentionSettings.maximumAngle*0.66f)*-1;
				}
				
				tempPathAimTransform.localEulerAngles = tempPos;
			}

			pathPointEnd.position = nonPlayerCharacterController.transform.position + (tempPathAimTransform.rotation*Vector3.forward)*nonPlayerCharacterController.attentionSettings.minimumDistance;
		}
	}
}

[System.Serializable]
public class NonPlayerCharacterControllerInterfaceSettings
{
	public HorizontalAlign interfaceAlignment;
	public WindowData windowData;
	public kSoundPlayer soundPlayer;
	public bool show = false;
	public bool hide = false;
	NonPlayerCharacterController nonPlayerCharacterController;
	/// <summary>
	/// Viewport coordinates, where x runs from 0 at the left edge to 1 at the right.
	/// </summary>
	Vector3 headScreenPosition;
	/// <summary>
	/// Guards Show and Hide so each acts only on a real state change.
	/// </summary>
	bool shown;
	/// <summary>
	/// Time at which a delayed show fires; 0 means nothing is pending.
	/// </summary>
	float showTime = 0.0f;

	public virtual void SetNonPlayerCharacterController(NonPlayerCharacterController _nonPlayerCharacterController)
	{
		nonPlayerCharacterController = _nonPlayerCharacterController;
	}

	public virtual bool IsShown()
	{
		return shown;
	}

	/// <summary>
	/// The head in the left third aligns the window right, and in the right third aligns it left.
	/// In the middle third the previous alignment stays, so small head movements do not flip it.
	/// </summary>
	public virtual void Update()
	{
		if(nonPlayerCharacterController != null && nonPlayerCharacterController.attentionSettings.characterCamera != null)
		{
			headScreenPosition = nonPlayerCharacterController.attentionSettings.characterCamera.WorldToViewportPoint(nonPlayerCharacterController.headBiped.position);

			if(headScreenPosition.x < 0.33f)
			{
				interfaceAlignment = HorizontalAlign.Right;
			}

			if(headScreenPosition.x > 0.66f)
			{
				interfaceAlignment = HorizontalAlign.Left;
			}

			// Alignment is copied only while the window is disabled, so a visible window never
			// jumps sides.
			if(windowData != null && windowData.enabled == false)
			{
				windowData.horizontalAlign = interfaceAlignment;
			}
		}

		if(showTime > 0 && Time.time > showTime)
		{
			show = true;
			showTime = 0.0f;
		}

		if(show)
		{
			Show();
			show = false;
		}

		if(hide)
		{
			Hide();
			hide = false;
		}
	}

	public virtual void Hide()
	{
		if(shown)
		{
			if(windowData != null)
			{
				windowData.Hide();
			}
			
			if(soundPlayer != null)
			{
				soundPlayer.Hide();
			}

			shown = false;
		}
	}

	public virtual void Show()
	{
		if(!shown)
		{
			if(windowData != null)
			{
				windowData.Show();
			}
			
			if(soundPlayer != null)
			{
				soundPlayer.Show();
			}

			shown = true;
		}
	}

	/// <summary>
	/// Only schedules the show, which Update performs once Time.time passes the stored time; a
	/// second call replaces an earlier pending show.
	/// </summary>
	public virtual void Show(float delay)
	{
		showTime = Time.time+delay;
	}
}

[System.Serializable]
public class NonPlayerCharacterControllerAttentionSettings
{
	public NonPlayerCharacterControllerAttentionType attentionType = NonPlayerCharacterControllerAttentionType.Full;
	public NonPlayerCharacterControllerAttentionSwitchType attentionSwitchType;
	public bool lookAtVirtualMousePosition = false;
	/// <summary>
	/// Maps normalized distance and angle, both 0..1, to attention factors; the same curve is used
	/// for both.
	/// </summary>
	public AnimationCurve attentionSpan = new AnimationCurve();
	public float minimumDistance = 0.0f;
	public float maximumDistance = 0.0f;
	public float minimumAngle = 0.0f;
	public float maximumAngle = 0.0f;
	public Camera characterCamera;
	public float attentionMinimum = 0.0f;
	public float attentionMaximum = 1.0f;
	[Range(0.0f,1.0f)]public float attention;
	[Range(0.0f,1.0f)]public float attentionSwitchProgress;
	private float targetDistance;
	private float targetAngle;
	private float distanceAttention;
	private float angleAttention;
	private float normalizedDistance;
	private float normalizedAngle;
	/// <summary>
	/// Seconds between moves of the dynamic look object in UpdateDynamicLookTarget.
	/// </summary>
	private float dynamicLookObjectChangeInterval = 2;
	/// <summary>
	/// Base seconds used to time attention switches, scaled by attention or a random factor.
	/// </summary>
	private float attentionInterval = 10;
	private NonPlayerCharacterController nonPlayerCharacterController;
	/// <summary>
	/// Filled by CreateResources with a 3 by 3 grid of look points.
	/// </summary>
	private Transform[] randomLookAtObjects = new Transform[0];
	private float baseDistance = 0;
	private float minimumBaseDistance = 0;
	/// <summary>
	/// Zero keeps the dynamic look timer idle until a Partial switch sets it.
	/// </summary>
	private float dynamicLookObjectChangeTime = 0;
	private float attentionSwitchTime = 0;
	private float previousAttentionSwitchTime = 0;
	private bool instantAttentionSwitch = false;
	private NonPlayerCharacterControllerAttentionType previousAttentionType;
	private NonPlayerCharacterControllerAttentionSwitchType previousAttentionSwitchType;
	private bool focusOnCharacter = false;
	private float lastAttention;
	private Transform dynamicLookObject;
	private Transform randomLookAtObjectParent;
	private Vector3 characterCameraPosition;
	private bool onCharacterMove;
	private bool virtualMousePositionChanged;
	private float eyeCenterDistance;
	private float virtualMouseDistance;
	private Vector3 virtualMousePosition;
	private Vector3 mousePosition;
	private Vector3 tempPos;

	public virtual void SetNonPlayerCharacterController(NonPlayerCharacterController _nonPlayerCharacterController)
	{
		nonPlayerCharacterController = _nonPlayerCharacterController;
	}

	/// <summary>
	/// Offset size is the arctangent of eyeRotationMinimum.x in radians times the neck-to-camera
	/// distance: 10 degrees and 3 units give about 0.52. A minor change adds up to a fifth of that
	/// to the current x and y, so repeated calls drift. A major change picks a fresh point and
	/// pushes small positive offsets up to a quarter of the size; negative ones are left as drawn.
	/// </summary>
	public virtual void RandomizeDynamicLookObject(bool minorChange)
	{
		baseDistance = Mathf.Atan(nonPlayerCharacterController.eyeRotationMinimum.x*Mathf.Deg2Rad)*Vector3.Distance(nonPlayerCharacterController.neck.position, characterCamera.transform.position);

		if(minorChange)
		{
			baseDistance *= 0.2f;

			tempPos = dynamicLookObject.localPosition;
			
			tempPos.x += UnityEngine.Random.Range(baseDistance*-1,baseDistance);
			tempPos.y += UnityEngine.Random.Range(baseDistance*-1,baseDistance);
			
			dynamicLookObject.localPosition = tempPos;
		}
		else
		{
			minimumBaseDistance = baseDistance*0.25f;
			dynamicLookObject.localPosition = new Vector3(UnityEngine.Random.Range(baseDistance*-1,baseDistance), UnityEngine.Random.Range(baseDistance*-1,baseDistance), 0);

			tempPos = dynamicLookObject.localPosition;

			if(dynamicLookObject.localPosition.x > 0 && dynamicLookObject.localPosition.x < minimumBaseDistance)
			{
				tempPos.x = minimumBaseDistance;
			}

			if(dynamicLookObject.localPosition.y > 0 && dynamicLookObject.localPosition.y < minimumBaseDistance)
			{
				tempPos.y = minimumBaseDistance;
			}

			dynamicLookObject.localPosition = tempPos;
		}
	}

	/// <summary>
	/// Partial attention attaches the look target to the dynamic object, which is parented to the
	/// camera so its random offsets are around the camera. Otherwise a random grid point is chosen,
	/// and with an empty grid the target keeps its parent.
	/// </summary>
	public virtual void RandomizeTarget(Transform lookTarget)
	{
		if(dynamicLookObject != null && attentionType == NonPlayerCharacterControllerAttentionType.Partial && nonPlayerCharacterController != null && nonPlayerCharacterController.neck != null)
		{
			lookTarget.parent = dynamicLookObject;
			lookTarget.localPosition = Vector3.zero;
			dynamicLookObject.parent = characterCamera.transform;

			RandomizeDynamicLookObject(false);

			Debug.Log("dynamic LookObject!");
		}
		else
		{
			if(randomLookAtObjects.Length != 0)
			{
				lookTarget.parent = randomLookAtObjects[UnityEngine.Random.Range(0,randomLookAtObjects.Length)];
				lookTarget.localPosition = Vector3.zero;
			}

			Debug.Log("random LookObject!");
		}
	}

	/// <summary>
	/// Creates each helper object only once, so repeated calls reuse them. The grid parent is
	/// placed maximumDistance ahead of the head and then re-parented to the neck's parent, keeping
	/// its world pose. With a height of 1.8, its scale of 2.7 by 0.54 stretches grid coordinates
	/// -1..1 into a wide, flat field.
	/// </summary>
	public virtual void CreateResources()
	{
		if(dynamicLookObject == null)
		{
			dynamicLookObject = new GameObject("dynamicLookObject").transform;
			dynamicLookObject.parent = nonPlayerCharacterController.transform;
		}

		dynamicLookObject.position = nonPlayerCharacterController.eyeCenter.position;
		dynamicLookObject.localEulerAngles = Vector3.zero;

		if(randomLookAtObjectParent == null)
		{
			randomLookAtObjectParent = new GameObject("_randomLookAtObjectParent").transform;
			randomLookAtObjectParent.parent = nonPlayerCharacterController.transform;
			randomLookAtObjectParent.localRotation = Quaternion.identity;
			randomLookAtObjectParent.position = nonPlayerCharacterController.headBiped.position+nonPlayerCharacterController.transform.forward*maximumDistance;
			randomLookAtObjectParent.localScale = new Vector3(nonPlayerCharacterController.characterHeight*1.5f,nonPlayerCharacterController.characterHeight*0.3f,0);
			randomLookAtObjectParent.parent = nonPlayerCharacterController.neck.parent;
		}

		if(randomLookAtObjects.Length == 0)
		{
			Transform randomLookAtObject = null;

			// Nine points at local coordinates -1, 0, 1 on each axis, named with indices 0 to 8.
			for (int x = -1; x <= 1; x++)
			{
				for (int y = -1; y <= 1; y++)
				{
					randomLookAtObject = new GameObject("randomLookAtObject_"+randomLookAtObjects.Length).transform;
					randomLookAtObject.parent =  randomLookAtObjectParent;
					randomLookAtObject.localPosition = new Vector3(x,y,0);
					randomLookAtObjects = randomLookAtObjects.Concat(new Transform[]{randomLookAtObject}).ToArray();
				}
			}
		}
	}

	/// <summary>
	/// Runs only once the change time is set and has passed, then schedules the next run
	/// dynamicLookObjectChangeInterval seconds later.
	/// </summary>
	public virtual void UpdateDynamicLookTarget()
	{
		if(dynamicLookObject != null && dynamicLookObjectChangeTime < Time.time && dynamicLookObjectChangeTime > 0)
		{
			// The virtual mouse position is fetched only when the real mouse position changed, and
			// remembered as pending.
			if(mousePosition != Input.mousePosition)
			{
				virtualMousePosition = nonPlayerCharacterController.GetVirtualMousePosition();
				mousePosition = Input.mousePosition;
				virtualMousePositionChanged = true;
			}

			// The pending flag clears only once the look target is attached to the dynamic object,
			// so the position keeps being reapplied until then. It is used only when IsMouseFree
			// or IsTouchFree returns false; otherwise the object gets a minor jitter.
			if(virtualMousePositionChanged && lookAtVirtualMousePosition && (!k.input.IsMouseFree() || !k.input.IsTouchFree()))
			{
				dynamicLookObject.transform.position = virtualMousePosition;

				if(nonPlayerCharacterController.lookTarget.parent == dynamicLookObject)
				{
					virtualMousePositionChanged = false;
				}
			}
			else
			{
				RandomizeDynamicLookObject(true);
			}

			dynamicLookObjectChangeTime = Time.time+dynamicLookObjectChangeInterval;
		}
	}

	/// <summary>
	/// Attention is the product of a distance factor and an angle factor, each 1 inside the
	/// minimum, 0 beyond the maximum and taken from attentionSpan in between, then clamped to
	/// attentionMinimum..attentionMaximum.
	/// </summary>
	public virtual void UpdateAttention(Transform centerTransform, Quaternion centerRotation, Transform lookTarget)
	{
		UpdateDynamicLookTarget();

		if (nonPlayerCharacterController != null && nonPlayerCharacterController.neck != null && dynamicLookObject != null)
		{
			Debug.DrawLine(nonPlayerCharacterController.neck.position, dynamicLookObject.position, new Color(1.0f,1.0f,1.0f,0.5f));
			Debug.DrawLine(characterCamera.transform.position, dynamicLookObject.position, new Color(1.0f,1.0f,1.0f,0.5f));
			Debug.DrawLine(characterCamera.transform.position, nonPlayerCharacterController.neck.position, new Color(1.0f,1.0f,1.0f,0.5f));
		}

		if(characterCamera != null)
		{
			Debug.DrawLine(centerTransform.position, characterCamera.transform.position, Color.red);

			targetDistance = Vector3.Distance(centerTransform.position, characterCamera.transform.position);

			if(targetDistance < minimumDistance)
			{
				distanceAttention = 1.0f;
			}
			else if(targetDistance > maximumDistance)
			{
				distanceAttention = 0.0f;
			}
			else
			{
				// With limits 1 and 5, a distance of 3 normalizes to 0.5 before the curve is
				// evaluated.
				normalizedDistance = (targetDistance-minimumDistance)/(maximumDistance - minimumDistance);
				distanceAttention = attentionSpan.Evaluate(normalizedDistance);
			}

			// The angle is measured from the controller's forward turned by centerRotation to the
			// direction toward the camera.
			targetAngle = Vector3.Angle(centerRotation*nonPlayerCharacterController.transform.forward,characterCamera.transform.position-centerTransform.position);

			if(targetAngle < minimumAngle)
			{
				angleAttention = 1.0f;
			}
			else if(targetAngle > maximumAngle)
			{
				angleAttention = 0.0f;
			}
			else
			{
				normalizedAngle = (targetAngle-minimumAngle)/(maximumAngle - minimumAngle);
				angleAttention = attentionSpan.Evaluate(normalizedAngle);
			}

			// Factors 0.8 and 0.5 give 0.4, which UpdateAttentionType maps to Partial.
			attention = Mathf.Clamp(distanceAttention*angleAttention,attentionMinimum,attentionMaximum);

			UpdateAttentionType(lookTarget);
		}
	}

	/// <summary>
	/// Attention of 0.95 and above is Full, 0.05 and above is Partial, and lower is Ignore.
	/// Entering Full, or going from Ignore to Partial, forces an immediate switch instead of
	/// waiting for the timer.
	/// </summary>
	public virtual void UpdateAttentionType(Transform lookTarget)
	{
		if(Application.isPlaying)
		{
			// Captured before any change, so the timing below uses the switch type from the
			// previous frame.
			previousAttentionType = attentionType;
			previousAttentionSwitchType = attentionSwitchType;

			instantAttentionSwitch = false;

			if(attention >= 0.95f)
			{
				attentionType = NonPlayerCharacterControllerAttentionType.Full;
				attentionSwitchType = NonPlayerCharacterControllerAttentionSwitchType.Focused;

				if(previousAttentionType != NonPlayerCharacterControllerAttentionType.Full)
				{
					instantAttentionSwitch = true;
					Debug.Log("[=> Full] - instantAttentionSwitch = true;");
				}
			}
			else if(attention >= 0.05f)
			{
				attentionType = NonPlayerCharacterControllerAttentionType.Partial;

				if(previousAttentionType == NonPlayerCharacterControllerAttentionType.Ignore)
				{
					instantAttentionSwitch = true;
					Debug.Log("[Ignore => Partial] - instantAttentionSwitch = true;");
				}
			}
			else
			{
				attentionType = NonPlayerCharacterControllerAttentionType.Ignore;
				attentionSwitchType = NonPlayerCharacterControllerAttentionSwitchType.Off;
			}

			if(characterCamera != null)
			{
				// Camera movement outside an automatic path run triggers OnCharacterMove and is
				// remembered for the Partial check below.
				if(characterCameraPosition != characterCamera.transform.position && !nonPlayerCharacterController.pathSettings.autoInterpolation)
				{
					onCharacterMove = true;
					nonPlayerCharacterController.OnCharacterMove();
				}

				characterCameraPosition = characterCamera.transform.position;

			}

			if(attentionType == NonPlayerCharacterControllerAttentionType.Partial)
			{
				// Under Partial, a rise of more than 0.2 since the last switch, or a camera move,
				// restarts the cycle by looking at the camera at once.
				if(attention > lastAttention+0.2f || onCharacterMove)
				{
					attentionSwitchType = NonPlayerCharacterControllerAttentionSwitchType.Off;
					instantAttentionSwitch = true;
					onCharacterMove = false;
				}
			}

			attentionSwitchProgress = (Time.time - previousAttentionSwitchTime) / (attentionSwitchTime - previousAttentionSwitchTime);

			// The && binds first, so a forced switch fires regardless of the timer.
			if(attentionSwitchTime > 0 && attentionSwitchTime < Time.time || instantAttentionSwitch)
			{
				lastAttention = attention;

				if(attentionType == NonPlayerCharacterControllerAttentionType.Partial)
				{
					// Starts the dynamic look timer so UpdateDynamicLookTarget acts on its next
					// call.
					dynamicLookObjectChangeTime = Time.time;

					// Under Partial the target alternates between camera and elsewhere. A switch
					// from Off looks at the camera for interval times attention, and a switch from
					// Focused looks away for interval times one minus attention; at 0.4 that is 4
					// seconds on the camera and 6 away.
					if(previousAttentionSwitchType == NonPlayerCharacterControllerAttentionSwitchType.Off)
					{
						attentionSwitchTime = Time.time+attentionInterval*attention;
					}
					else
					{
						attentionSwitchTime = Time.time+attentionInterval*(1.0f-attention);
					}
				}
				else
				{
					// Full and Ignore wait a random 2.5 to 7.5 seconds before the next switch.
					attentionSwitchTime = Time.time + attentionInterval*UnityEngine.Random.Range(0.25f,0.75f);
				}

				if(attentionType == NonPlayerCharacterControllerAttentionType.Full)
				{
					focusOnCharacter = true;
				}
				else if(attentionType == NonPlayerCharacterControllerAttentionType.Partial)
				{
					if(attentionSwitchType == NonPlayerCharacterControllerAttentionSwitchType.Off)
					{
						focusOnCharacter = true;
					}
					else
					{
						focusOnCharacter = false;
					}
				}
				else
				{
					focusOnCharacter = false;
				}

				if(focusOnCharacter)
				{
					lookTarget.transform.parent = characterCamera.transform;
					lookTarget.transform.localPosition = Vector3.zero;

					if(attentionType == NonPlayerCharacterControllerAttentionType.Partial)
					{
						attentionSwitchType = NonPlayerCharacterControllerAttentionSwitchType.Focused;
					}
				}
				else
				{
					RandomizeTarget(lookTarget);

					if(attentionType == NonPlayerCharacterControllerAttentionType.Partial)
					{
						attentionSwitchType = NonPlayerCharacterControllerAttentionSwitchType.Off;
					}
				}

				previousAttentionSwitchTime = Time.time;
			}

		}
	}
}
