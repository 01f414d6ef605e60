/*
 * Drives a menu camera along a closed rail curve. Its position is a float index into the curve's
 * point array, blended between neighbouring points. LateUpdate turns mouse drags, clicks and timed
 * moves into a desired index, and the real index follows that index with damping. UpdateTransform
 * then places the rail target, the look target and the camera from the real index, and Update
 * calls it only while this is the current camera. SetRailSegmentIndex starts timed moves, which
 * take over from dragging until they end. A travel dummy is reparented under the camera and
 * rescaled every frame, and a dummy camera from the manager is posed at each timed move's
 * destination.
 */
using UnityEngine;

[ExecuteInEditMode]
[System.Serializable]
public class Menu3DCamera : kCameraControl
{
	public float cameraResetSpeed = 1f;

	/// <summary>
	/// Awake overwrites these inspector values with 0.4, 4 and 2.2. slideFriction is the rate at
	/// which released drag momentum decays.
	/// </summary>
	public float slideFrictionMinimum = 0.005f;
	public float slideFrictionMaximum = 0.07f;
	public float slideFriction = 0.075f;
	public float slideDamping = 0.333f;
	public float cameraResetDamping = 5f;

	/// <summary>
	/// keepPointerDragThreshold is the fraction of screen width a whole drag must cover for
	/// momentum to be kept after release. pointerDragMinimum is the per-frame drag that is then
	/// kept.
	/// </summary>
	public float keepPointerDragThreshold = 0.5f;
	public float pointerDragMinimum = 0.1f;

	public Transform railTarget;
	/// <summary>
	/// Float position on the rail: the whole part picks a curve point and the fraction blends
	/// toward the next one. It is wrapped by the point count only when read.
	/// </summary>
	public float railSegmentIndex;

	private Vector3 railUp = Vector3.up;

	private bool buttonUp = true;

	private Vector3 hitPosition = Vector3.zero;

	/// <summary>
	/// Vector3.zero in anchorPosition or pointerPosition means no drag is in progress.
	/// </summary>
	private Vector3 anchorPosition = Vector3.zero;
	private Vector3 pointerPosition = Vector3.zero;

	private Vector2 anchorMousePosition = Vector2.zero;
	private Vector2 pointerMousePosition = Vector2.zero;
	private Vector2 lastPointerMousePosition = Vector2.zero;

	/// <summary>
	/// Rail index moved per pixel of horizontal drag, recomputed each LateUpdate from the visible
	/// range.
	/// </summary>
	private float pixelToSegmentRatio = 0.1f;

	private float pointerDrag;
	private float pointerDragStrength = 60f;
	private float desiredRailSegmentIndex;

	private float originalSlideFriction;

	public float targetDistance;
	public PathCurve railCurve;

	private Quaternion cameraPlacingRotation;
	private Quaternion desiredCameraRotation;

	private Vector3 phantomLookPosition;

	private Vector3 realPhantomLookPositionOffset;
	private Vector3 desiredRealPhantomLookPositionOffset;

	public bool invertedLook;
	public bool keepPointerDrag;

	private CommonClickHandler commonClickHandler;
	private Menu3DManager menu3DManager;

	private float calculatedInterpolation;
	/// <summary>
	/// True while a timed move set up by SetRailSegmentIndex is running; dragging does not change
	/// the index meanwhile.
	/// </summary>
	private bool calculatedControl;

	private float calculatedControlStartTime;
	private float calculatedControlEndTime;

	private float calculatedRailSegmentIndexFrom;
	private float calculatedRailSegmentIndexTo;

	private Vector3 upperSideHitPosition;
	private Vector3 lowerSideHitPosition;

	private Vector3 leftSideHitPosition;
	private Vector3 rightSideHitPosition;

	private float leftSideRailSegmentIndex;
	private float centerRailSegmentIndex;
	private float rightSideRailSegmentIndex;
	private bool updateCamera = true;

	public Transform imageSceneTravelDummy;

	private float maximumPhantomLookOffset = 0.5f;
	private float wallHeight = 13.5f;
	private bool useDeltaTime = true;
	private float pointerDragModifier = 1f;

	/// <summary>
	/// Index captured in play-mode Awake and restored by ResetRailSegmentIndex.
	/// </summary>
	private float originalRailSegmentIndex;

	private TransitionStruct currentTransition;

	public bool resetLookPosition;

	public AnimationCurve railInterpolationCurve;

	public AnimationCurve railInterpolationCameraDistanceCurve;

	/// <summary>
	/// Distance at the start of a timed move. It is refreshed every frame while no timed move runs,
	/// so the distance curve scales from it.
	/// </summary>
	public float originalTargetDistance;

	private bool usePhantomLook;

	private DataFilterPopupMenu dataFilterPopupMenu;

	private float gotFPS;
	private float deltaTime;

	private Vector3 imageSceneTravelDummyPosition;
	private Quaternion imageSceneTravelDummyRotation;
	private Vector3 imageSceneTravelDummyScale;

	private Quaternion dummyCameraPlacingRotation = Quaternion.identity;

	private Camera dummyCamera;
	private Camera usedCamera;

	private float usedCalculatedRailSegmentIndexTo;
	private Vector3 curvePoint;
	private Vector3 curveNormal;

	//used to calculate dynamic FOV
	
	private float toolBarHeight;
	private float controlBarHeight;
	private float virtualScreenHeight;
	private float virtualScreenScale;
	private float worldScreenHeight;

	/// <summary>
	/// Finds the menu collaborators, creates a rail target beside the look target when none is
	/// assigned, and captures starting values; the drag and reset state is captured only in play
	/// mode.
	/// </summary>
	public override void Awake()
	{
		dataFilterPopupMenu = FindObjectOfType<DataFilterPopupMenu>();
		slideFrictionMinimum = 0.4f;
		slideFrictionMaximum = 4f;
		slideFriction = 2.2f;
		if (!railTarget && target)
		{
			railTarget = new GameObject(gameObject.name + "_railTarget").transform;
			railTarget.parent = target.parent;
			railTarget.position = target.position;
		}

		menu3DManager = FindObjectOfType<Menu3DManager>();

		originalTargetDistance = targetDistance;

		if (Application.isPlaying)
		{
			base.Awake();
			commonClickHandler = new CommonClickHandler(10f, 0.025f);
			desiredRailSegmentIndex = railSegmentIndex;	
			// Captured after the override above, so ResetSlideFriction restores 2.2 rather than
			// the inspector value.
			originalSlideFriction = slideFriction;
			originalRailSegmentIndex = railSegmentIndex;
		}

		if (railTarget)
		{
			railTarget.forward = transform.forward;
		}

		if (imageSceneTravelDummy)
		{
			// Local pose of the dummy, reapplied every frame after it is reparented under the
			// camera.
			imageSceneTravelDummyPosition = imageSceneTravelDummy.localPosition;
			imageSceneTravelDummyRotation = imageSceneTravelDummy.localRotation;
			imageSceneTravelDummyScale = imageSceneTravelDummy.localScale;
		}
	}

	public override void Start()
	{
		if (Application.isPlaying)
		{
			base.Start();
		}
	}

	public override void Update()
	{
		if (Application.isPlaying)
		{
			base.Update();
			gotFPS = k.fps.GetAverageFPS();
			// Time.deltaTime is used unless useDeltaTime is off and the averaged FPS is a usable
			// number, in which case one frame lasts 1/FPS.
			if (useDeltaTime || float.IsNaN(gotFPS) || gotFPS == 0f)
			{
				deltaTime = Time.deltaTime;
			}
			else
			{
				deltaTime = 1f / gotFPS;
			}
			UpdateImageSceneTravelDummy();

			if (resetLookPosition)
			{
				ResetLookPosition();
				resetLookPosition = false;
			}
			
			// Only the current, non-flying camera moves itself. In edit mode the else branch
			// follows the rail on every editor update, so placement can be previewed.
			if (railTarget && !IsFlying() && k.cameraManager.GetCurrentCamera().gameObject == gameObject)
			{
				UpdateTransform();
			}
		}
		else
		{
			UpdateTransform();
		}

		UpdateDebug();
	}

	public virtual void UpdateImageSceneTravelDummy()
	{
		if (!dummyCamera)
		{
			dummyCamera = menu3DManager.GetDummyCamera();
		}
		dummyCamera.fieldOfView = GetComponent<Camera>().fieldOfView;

		usedCamera = GetComponent<Camera>();

		if (imageSceneTravelDummy)
		{
			imageSceneTravelDummy.transform.parent = usedCamera.transform;
			imageSceneTravelDummy.transform.localPosition = imageSceneTravelDummyPosition;
			imageSceneTravelDummy.transform.localRotation = imageSceneTravelDummyRotation;
			imageSceneTravelDummy.transform.localScale = imageSceneTravelDummyScale;

			// Both limits are world points at the dummy's depth: the bottom one at half of 88 ×
			// skinSize pixels up at screen centre, the left one at mid-height on the left edge.
			float minimumHeight = 88f * kGlobals.skinSize;

			float viewportHeight = minimumHeight * 0.5f;

			Vector3 viewportPosition;
			Vector3 viewportTopLeftPosition;

			viewportPosition = usedCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, viewportHeight, Vector3.Distance(usedCamera.transform.position, imageSceneTravelDummy.position)));
			viewportTopLeftPosition = usedCamera.ScreenToWorldPoint(new Vector3(0, Screen.height * 0.5f, Vector3.Distance(usedCamera.transform.position, imageSceneTravelDummy.position)));
			Debug.DrawLine(viewportPosition, viewportTopLeftPosition, Color.yellow);

			float prototypeAspectRatio = 1.827f;
			if (menu3DManager && menu3DManager.data.settings.imageScenePrototype && menu3DManager.data.settings.imageScenePrototype.imagePlane)
			{
				prototypeAspectRatio = menu3DManager.data.settings.imageScenePrototype.imagePlane.transform.localScale.x / menu3DManager.data.settings.imageScenePrototype.imagePlane.transform.localScale.y;
			}

			// Each distance to the dummy is scaled by 1.75, and the horizontal one is also divided
			// by the image plane's width-to-height ratio. The smaller result becomes the uniform
			// scale, so the dummy fits both limits.
			float verticalMultiplier = 1.75f;
			float verticalSize = Vector3.Distance(viewportTopLeftPosition, imageSceneTravelDummy.position) * verticalMultiplier / prototypeAspectRatio;
			float usedHeight = Vector3.Distance(viewportPosition, imageSceneTravelDummy.position) * verticalMultiplier;

			imageSceneTravelDummy.localScale = Vector3.one * Mathf.Min(verticalSize, usedHeight);
		}
	}	

	/// <summary>
	/// Eases the field of view toward one where wallHeight fills the screen height left after two
	/// 44 × skinSize bars. Example: Screen.height 1000 and skinSize 1 give a 912-pixel virtual
	/// screen, a scale of about 1.097 and a world height of about 14.8. The atan of that height
	/// over twice the distance, divided by the constant, is the target. Skipped during timed moves;
	/// the result is also stored in the base class's originals and permanentOriginals.
	/// </summary>
	public virtual void UpdateFieldOfView()
	{
		if (!calculatedControl)
		{
			toolBarHeight = 44f * kGlobals.skinSize;
			controlBarHeight = 44f * kGlobals.skinSize;
			virtualScreenHeight = Screen.height - (toolBarHeight + controlBarHeight);
			virtualScreenScale = (Screen.height + 0f) / virtualScreenHeight;
			worldScreenHeight = wallHeight * virtualScreenScale;
			if (railTarget)
			{
				float targetDistanceUsed = Vector3.Distance(transform.position, railTarget.position);

				//the opposite in this case is the screen height
				//the adjacent in this case is (2 * distance)
				float ratioDistance = Mathf.Atan(worldScreenHeight / (2f * targetDistanceUsed)) / 0.0087266464219485602f;

				GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, ratioDistance, deltaTime);
				originals.fieldOfView = GetComponent<Camera>().fieldOfView;
				permanentOriginals.fieldOfView = GetComponent<Camera>().fieldOfView;
			}
		}
	}

	/// <summary>
	/// Outlines the travel dummy's scaled quad in the scene view, corner to corner.
	/// </summary>
	public virtual void UpdateDebug()
	{
		if (imageSceneTravelDummy)
		{
			Vector3 arrowPosition = imageSceneTravelDummy.position + imageSceneTravelDummy.right * imageSceneTravelDummy.localScale.x * -0.5f + imageSceneTravelDummy.up * imageSceneTravelDummy.localScale.y * 0.5f;
			Vector3 arrowPosition2 = imageSceneTravelDummy.position + imageSceneTravelDummy.right * imageSceneTravelDummy.localScale.x * 0.5f + imageSceneTravelDummy.up * imageSceneTravelDummy.localScale.y * 0.5f;
			Vector3 arrowPosition3 = imageSceneTravelDummy.position + imageSceneTravelDummy.right * imageSceneTravelDummy.localScale.x * 0.5f + imageSceneTravelDummy.up * imageSceneTravelDummy.localScale.y * -0.5f;
			Vector3 arrowPosition4 = imageSceneTravelDummy.position + imageSceneTravelDummy.right * imageSceneTravelDummy.localScale.x * -0.5f + imageSceneTravelDummy.up * imageSceneTravelDummy.localScale.y * -0.5f;

			Debug.DrawLine(arrowPosition, arrowPosition2);
			Debug.DrawLine(arrowPosition2, arrowPosition3);
			Debug.DrawLine(arrowPosition3, arrowPosition4);
			Debug.DrawLine(arrowPosition4, arrowPosition);
		}
	}

	/// <summary>
	/// Drops the look offset at once without easing, re-places the camera, then calls the base
	/// class's original-updating methods so they see the new pose.
	/// </summary>
	public virtual void ResetLookPosition()
	{
		realPhantomLookPositionOffset = Vector3.zero;
		desiredRealPhantomLookPositionOffset = Vector3.zero;
		UpdateTransform();
		UpdateCameraOriginals();
		UpdateTargetOriginals();
	}

	public override void ResetCamera()
	{
		if (Application.isPlaying)
		{
			base.ResetCamera();
		}
	}

	public virtual void DrawDebugLines()
	{
		if (anchorPosition != Vector3.zero && pointerPosition != Vector3.zero)
		{
			Debug.DrawLine(anchorPosition, pointerPosition);
		}
	}

	public virtual float GetCalculatedControlInterpolation()
	{
		return calculatedInterpolation;
	}

	public virtual float GetRailSegmentIndex(Vector3 position)
	{
		if (menu3DManager)
		{
			return menu3DManager.GetRailSegmentIndex(position, railCurve);
		}
		return -1f;
	}

	/// <summary>
	/// A zero vector from the manager counts as no hit and falls back to a point at the depth
	/// chosen by GetDepthPosition.
	/// </summary>
	public virtual Vector3 GetHitPosition(Vector2 mousePosition)
	{
		if (menu3DManager)
		{
			Vector3 hitPosition = menu3DManager.GetHitPosition(mousePosition);
			if (hitPosition != Vector3.zero)
			{
				return hitPosition;
			}
		}
		return GetDepthPosition(mousePosition);
	}

	/// <summary>
	/// Point targetDistance ahead of the camera, shifted along camera up in proportion to the
	/// mouse's height from screen centre. Centre gives no shift; the top gives tan(half FOV) ×
	/// targetDistance × 0.5. Only y matters, so the difference of two calls tracks vertical pointer
	/// motion.
	/// </summary>
	public virtual Vector3 GetTargetOffsetPosition(Vector2 mousePosition)
	{
		Vector3 railPosition = railTarget.position;
		Vector3 cameraFocusPosition = transform.position + transform.forward * targetDistance;
		float viewAngle = GetComponent<Camera>().fieldOfView * 0.5f;
		Vector3 normalOffset = transform.up * Mathf.Tan(viewAngle * Mathf.PI / 180) * targetDistance * ((mousePosition.y / Screen.height) - 0.5f);
		return cameraFocusPosition + normalOffset;
	}

	public virtual Vector3 GetDepthPosition(Vector2 mousePosition)
	{
		return GetDepthPosition(mousePosition, true);
	}

	/// <summary>
	/// Depth is the distance to the image scene while it is staying, otherwise to the rail target,
	/// so the point lies at the depth of what is being looked at.
	/// </summary>
	public virtual Vector3 GetDepthPosition(Vector2 mousePosition, bool useTravelState)
	{
		float depthIndex = 0;
		if (useTravelState && menu3DManager && menu3DManager.data.settings.imageScenePrototype && menu3DManager.data.settings.imageScenePrototype.travelState == Menu3DImageTravelState.Staying)
		{
			depthIndex = Vector3.Distance(transform.position, menu3DManager.data.settings.imageScenePrototype.transform.position);
		}
		else
		{
			depthIndex = Vector3.Distance(transform.position, railTarget.position);
		}

		return GetComponent<Camera>().ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, depthIndex));
	}

	public virtual float GetCenterRailSegmentIndex()
	{
		return centerRailSegmentIndex;
	}

	public virtual void SetCameraUpdate(bool _updateCamera)
	{
		updateCamera = _updateCamera;
	}

	/// <summary>
	/// Input is free only when neither mouse nor touch is taken (2D and 3D text excluded) and the
	/// pointer is not over the data filter popup.
	/// </summary>
	public virtual bool IsInputFree()
	{
		bool dataFilterPopupMenuClicked = false;
		if (dataFilterPopupMenu)
		{
			dataFilterPopupMenuClicked = (dataFilterPopupMenu.IsMouseOverMenu() || dataFilterPopupMenu.IsMouseOverMenu());
		}		
		return k.input.IsMouseFree(FreeExclude.Text2D, FreeExclude.Text3D) && k.input.IsTouchFree(FreeExclude.Text2D, FreeExclude.Text3D) && !dataFilterPopupMenuClicked;
	}

	/// <summary>
	/// Finds the rail indexes at the left and right screen edges at rail-target depth, so
	/// pixelToSegmentRatio can convert pixels to index. Example: edges at 10 and 16 on a 1200-pixel
	/// screen give 6 / 1200 = 0.005 per pixel, so a 100-pixel drag moves 0.5.
	/// </summary>
	public virtual void UpdateRailSegmentIndexes()
	{
		centerRailSegmentIndex = GetRailSegmentIndex(railTarget.position);
		leftSideHitPosition = GetDepthPosition(new Vector2(0, Screen.height * 0.5f), false);
		rightSideHitPosition = GetDepthPosition(new Vector2(Screen.width, Screen.height * 0.5f), false);
		leftSideRailSegmentIndex = GetRailSegmentIndex(leftSideHitPosition);
		rightSideRailSegmentIndex = GetRailSegmentIndex(rightSideHitPosition);
		pixelToSegmentRatio = GetRailSegmentIndexRange() / Screen.width;
	}

	/// <summary>
	/// Progress 0 leaves drag unscaled and 1 scales it by 0.2. LateUpdate applies the factor every
	/// frame, so it damps drag repeatedly rather than once.
	/// </summary>
	public virtual void SetImageSceneProgress(float imageSceneProgress)
	{
		pointerDragModifier = Mathf.Lerp(1f, 0.2f, imageSceneProgress);
	}

	/// <summary>
	/// While this is the current camera, each frame refreshes the screen-to-rail mapping and
	/// handles clicks and drags when input is free. It then moves the desired index by drag or by
	/// the timed move and eases the real index toward it. While another camera is current, a
	/// running timed move has its end pushed back instead.
	/// </summary>
	public virtual void LateUpdate()
	{
		if (Application.isPlaying)
		{
			if (railTarget && !IsFlying() && k.cameraManager.GetCurrentCamera() && k.cameraManager.GetCurrentCamera().gameObject == gameObject)
			{
				hitPosition = GetDepthPosition(Input.mousePosition);
				UpdateRailSegmentIndexes();
				DrawDebugLines();
				commonClickHandler.Update();
				if (IsInputFree())
				{
					// A click on the hit plane of a project's tile brings the image scene over to it, and
					// a click on the image scene's start button starts its project.
					RaycastHit clickHit;
					Menu3DImage imageScene = menu3DManager.data.settings.imageScenePrototype;
					if (commonClickHandler.leftButton.click && imageScene && Physics.Raycast(GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out clickHit, Mathf.Infinity, GetComponent<Camera>().cullingMask))
					{
						Menu3DImagePreview preview = clickHit.collider.GetComponentInParent<Menu3DImagePreview>();
						if (preview && clickHit.collider == preview.hitPlane && preview.data is RenderPlayerMenuProjectData)
						{
							imageScene.StartTravel(preview);
						}
						else if (clickHit.collider.gameObject == imageScene.startButton)
						{
							menu3DManager.StartScene(imageScene.data as RenderPlayerMenuProjectData);
						}
					}
					if (commonClickHandler.leftButton.buttonDown)
					{
						// First frame of a press anchors the drag at both the world hit point and
						// the mouse position.
						if (buttonUp)
						{
							anchorPosition = hitPosition;

							pointerMousePosition = Input.mousePosition;
							anchorMousePosition = Input.mousePosition;
						}
						if (!calculatedControl)
						{
							// Drag is the horizontal pixel change since the previous frame, in
							// rail indexes; a timed move leaves it untouched.
							pointerDrag = (Input.mousePosition.x - pointerMousePosition.x) * pixelToSegmentRatio;
						}
						pointerPosition = hitPosition;

						lastPointerMousePosition = pointerMousePosition;
						pointerMousePosition = Input.mousePosition;
						buttonUp = false;
						// Friction is held at its reset value while pressed, so only the release
						// sets a drag-dependent value.
						ResetSlideFriction();
					}
					else
					{
						if (!buttonUp)
						{
							// On release, momentum is kept when the whole drag spans more than
							// keepPointerDragThreshold of the screen width, e.g. over 600 pixels
							// on a 1200-pixel screen at 0.5.
							keepPointerDrag = Mathf.Abs(anchorMousePosition.x - pointerMousePosition.x) > Screen.width * keepPointerDragThreshold;
							k.control.SetRotating(keepPointerDrag);
						}


						buttonUp = true;

						// The zeros set here mark the drag as finished, so friction is computed
						// once per release.
						if (anchorPosition != Vector3.zero && pointerPosition != Vector3.zero)
						{
							UpdateSlideFriction(anchorMousePosition, pointerMousePosition);
							anchorPosition = Vector3.zero;
							pointerPosition = Vector3.zero;
						}
					}
				}
				// keepPointerDrag is replaced from the global rotating flag every frame, whether
				// or not input was free.
				keepPointerDrag = kGlobals.rotating;

				if (!calculatedControl)
				{
					// The kept minimum takes the sign of the current drag, with zero counted as
					// positive, so coasting continues in the same direction.
					float pointerDragMinimumUsed = pointerDragMinimum * (pointerDrag <= 0 ? -1 : 1);
					pointerDrag = Mathf.Lerp(pointerDrag, keepPointerDrag ? pointerDragMinimumUsed : 0, deltaTime * slideFriction);
					pointerDrag *= pointerDragModifier;
					// While pressed, drag moves the index one to one. After release it coasts by
					// deltaTime × 60 per frame while decaying at slideFriction.
					if (commonClickHandler.leftButton.buttonDown)
					{
						desiredRailSegmentIndex -= pointerDrag;
					}
					else
					{
						desiredRailSegmentIndex -= pointerDrag * deltaTime * pointerDragStrength;
					}

					originalTargetDistance = targetDistance;
				}
				else
				{
					// Linear progress of the timed move is not clamped, so it passes 1 if time
					// runs out before the index settles. An optional curve with at least two keys
					// reshapes it.
					calculatedInterpolation = (Time.time - calculatedControlStartTime) / (calculatedControlEndTime - calculatedControlStartTime);
					if (railInterpolationCurve != null && railInterpolationCurve.keys.Length > 1)
					{
						calculatedInterpolation = railInterpolationCurve.Evaluate(calculatedInterpolation);
					}
					desiredRailSegmentIndex = Mathf.Lerp(calculatedRailSegmentIndexFrom, calculatedRailSegmentIndexTo, calculatedInterpolation);

					if (railInterpolationCameraDistanceCurve != null && railInterpolationCameraDistanceCurve.keys.Length > 1)
					{
						// The distance change scales with the squared duration, and moves under
						// one second get none. Example: a 2-second move adds 4 × curve value × the
						// starting distance.
						float power = Mathf.Pow(calculatedControlEndTime - calculatedControlStartTime, 2);

						if (power < 1f)
						{
							power = 0f;
						}

						targetDistance = originalTargetDistance + originalTargetDistance * railInterpolationCameraDistanceCurve.Evaluate(calculatedInterpolation) * power;
					}

					// The move ends only once time has run out and the damped real index is within
					// 0.01 of the target. The pointer is then re-anchored so the next drag starts
					// without a jump, and the look offset snaps to its desired value.
					if (calculatedInterpolation >= 1f && Mathf.Abs(desiredRailSegmentIndex - railSegmentIndex) < 0.01f)
					{
						calculatedControl = false;
						pointerMousePosition = Input.mousePosition;
						anchorMousePosition = Input.mousePosition;
						pointerDrag = 0;
						ResetSlideFriction();

						realPhantomLookPositionOffset = desiredRealPhantomLookPositionOffset;
					}
				}

				// At 60 fps with slideDamping 0.333, the real index closes about 0.55% of the
				// remaining gap each frame.
				railSegmentIndex = Mathf.Lerp(railSegmentIndex, desiredRailSegmentIndex, deltaTime * slideDamping);


				commonClickHandler.Reset();
			}
			else
			{
				if (calculatedControl)
				{
					// Stretches the move by the time this camera spends inactive.
					calculatedControlEndTime += deltaTime;
				}
			}
		}
	}

	/// <summary>
	/// Friction lerps from minimum to maximum by 1 minus the leftward drag's share of screen width,
	/// which Mathf.Lerp clamps to 0..1. With the Awake values, a quarter-screen leftward drag gives
	/// 0.4 + 0.75 × 3.6 = 3.1. Any rightward drag gives the maximum of 4, so momentum dies fastest.
	/// </summary>
	public virtual void UpdateSlideFriction(Vector2 anchorPosition, Vector2 pointerPosition)
	{
		slideFriction = Mathf.Lerp(slideFrictionMinimum, slideFrictionMaximum, 1f - (((anchorPosition.x - pointerPosition.x) + 0f) / Screen.width));
	}

	/// <summary>
	/// Places the rail target, look target and camera from the current index. The camera sits
	/// targetDistance back from the rail point along the normal's rotation and looks at the rail
	/// point plus an eased offset, kept on the rail's up axis.
	/// </summary>
	public virtual void UpdateTransform()
	{
		if (railCurve)
		{
			float railIndex = GetRailSegmentIndex();

			float nextIndex = railIndex + 1;
			// Wraps the following index below the point count; with 20 points, index 19.4 gives
			// 20.4, which wraps to 0.4.
			for (; nextIndex >= railCurve.data.curveSegmentPoints.Length; nextIndex -= railCurve.data.curveSegmentPoints.Length)
			{
			}

			railTarget.position = GetVectorByFloatIndex(railCurve.data.curveSegmentPoints, railIndex);
			Vector3 currentPoint = GetVectorByFloatIndex(railCurve.data.curveSegmentPoints, railIndex);
			Vector3 nextPoint = GetVectorByFloatIndex(railCurve.data.curveSegmentPoints, nextIndex);

			Vector3 point = currentPoint - nextPoint;

			Vector3 normal = GetVectorByFloatIndex(railCurve.data.curveSegmentNormals, railIndex);
			// Up is perpendicular to both the rail direction and the curve normal.
			railUp = Vector3.Cross(point, normal);

			cameraPlacingRotation = Quaternion.LookRotation(GetVectorByFloatIndex(railCurve.data.curveSegmentNormals, railIndex), railUp);
		}


		if (usePhantomLook && anchorPosition != Vector3.zero)
		{
			// While dragging, vertical pointer movement since the last frame shifts the wanted
			// look point, reversed when invertedLook is set.
			desiredRealPhantomLookPositionOffset += (GetTargetOffsetPosition(pointerMousePosition) - GetTargetOffsetPosition(lastPointerMousePosition)) * (invertedLook ? -1 : 1);
		}

		realPhantomLookPositionOffset = Vector3.Lerp(realPhantomLookPositionOffset, desiredRealPhantomLookPositionOffset, deltaTime * cameraResetDamping);
		Vector3 desiredLookPosition = railTarget.position + realPhantomLookPositionOffset;

		if (calculatedControl)
		{
			desiredRealPhantomLookPositionOffset = Vector3.Lerp(desiredRealPhantomLookPositionOffset, Vector3.zero, calculatedInterpolation);
		}
		else
		{
			// The wanted offset fades toward zero: by progress during a timed move, otherwise
			// faster the faster the rail is dragged. It is then capped at
			// maximumPhantomLookOffset.
			desiredRealPhantomLookPositionOffset = Vector3.Lerp(desiredRealPhantomLookPositionOffset, Vector3.zero, deltaTime * Mathf.Abs(pointerDrag * GetRailSegmentIndexRange()));
		}
		if (desiredRealPhantomLookPositionOffset.magnitude > maximumPhantomLookOffset)
		{
			desiredRealPhantomLookPositionOffset = desiredRealPhantomLookPositionOffset.normalized * maximumPhantomLookOffset;
		}


		// The look point is held on the segment through the rail target along railUp,
		// targetDistance to each side.
		upperSideHitPosition = railTarget.position + railUp.normalized * targetDistance;
		lowerSideHitPosition = railTarget.position - railUp.normalized * targetDistance;

		phantomLookPosition = menu3DManager.ClosestPointOnLine(upperSideHitPosition, lowerSideHitPosition, desiredLookPosition);
		target.position = phantomLookPosition;

		transform.position = railTarget.position - cameraPlacingRotation * Vector3.forward * targetDistance;
		desiredCameraRotation = Quaternion.LookRotation(phantomLookPosition - transform.position, railUp);

		transform.rotation = desiredCameraRotation;

		// During a timed move the dummy camera is posed as this camera will be at the move's
		// destination.
		if (dummyCamera && calculatedControl)
		{
			usedCalculatedRailSegmentIndexTo = menu3DManager.GetModuloIndex(calculatedRailSegmentIndexTo, railCurve.data.curveSegmentPoints.Length);
			curvePoint = GetVectorByFloatIndex(railCurve.data.curveSegmentPoints, usedCalculatedRailSegmentIndexTo);
			curveNormal = GetVectorByFloatIndex(railCurve.data.curveSegmentNormals, usedCalculatedRailSegmentIndexTo);
			dummyCameraPlacingRotation = Quaternion.identity;
			// LookRotation cannot use a zero normal, so identity is kept then.
			if (curveNormal != Vector3.zero)
			{
				dummyCameraPlacingRotation = Quaternion.LookRotation(curveNormal, railUp);
			}
			dummyCamera.transform.position = curvePoint - dummyCameraPlacingRotation * Vector3.forward * targetDistance;
			dummyCamera.transform.rotation = dummyCameraPlacingRotation;
		}
	}

	public virtual void ResetRailSegmentIndex()
	{
		SetRailSegmentIndex(originalRailSegmentIndex, -1);
		UpdateTransform();
	}

	public virtual bool UsingCalculatedControl()
	{
		return calculatedControl;
	}

	/// <summary>
	/// Duration grows with distance, so a full lap of the rail takes 4 seconds. Example: 40 points
	/// and a distance of 10 give 10 / 40 × 4 = 1 second.
	/// </summary>
	public virtual void SetRailSegmentIndex(float _railSegmentIndex)
	{
		float desiredModuloIndex = menu3DManager.GetModuloIndex(_railSegmentIndex, railCurve.data.curveSegmentPoints.Length, desiredRailSegmentIndex);
		float timeInterval = Mathf.Abs(menu3DManager.GetIndexDistance(desiredRailSegmentIndex, desiredModuloIndex, railCurve.data.curveSegmentPoints.Length)) / railCurve.data.curveSegmentPoints.Length * 4f;
		SetRailSegmentIndex(_railSegmentIndex, timeInterval);
	}

	public virtual void SetRailSegmentIndex(float _railSegmentIndex, float timeInterval)
	{
		// The target is re-expressed as the current desired index plus the manager's index
		// distance, so the move's From and To lie on one number line for the Lerp.
		_railSegmentIndex = menu3DManager.GetModuloIndex(_railSegmentIndex, railCurve.data.curveSegmentPoints.Length, desiredRailSegmentIndex);
		_railSegmentIndex = desiredRailSegmentIndex + menu3DManager.GetIndexDistance(desiredRailSegmentIndex, _railSegmentIndex, railCurve.data.curveSegmentPoints.Length);

		// A positive interval starts a timed move; a negative one jumps both desired and real
		// index; zero changes only the desired index and leaves the rest to the damped follow.
		if (timeInterval > 0f)
		{
			calculatedInterpolation = 0;
			calculatedControl = true;
			calculatedControlStartTime = Time.time;
			calculatedControlEndTime = calculatedControlStartTime + timeInterval;

			calculatedRailSegmentIndexFrom = desiredRailSegmentIndex;
			calculatedRailSegmentIndexTo = _railSegmentIndex;
		}
		else if (timeInterval < 0f)
		{
			desiredRailSegmentIndex = _railSegmentIndex;
			railSegmentIndex = _railSegmentIndex;
		}
		else
		{
			desiredRailSegmentIndex = _railSegmentIndex;
		}
		// Momentum is dropped so the new target is not overshot.
		keepPointerDrag = false;
		pointerDrag = 0;
	}

	public virtual void ResetPointerDrag()
	{
		keepPointerDrag = false;
		pointerDrag = 0;
	}

	public virtual void ResetSlideFriction()
	{
		slideFriction = originalSlideFriction;
	}

	public virtual float GetRailSegmentIndexRange()
	{
		// Wrap-aware span between the screen-edge indexes. With 40 points, edges at 38 and 2
		// differ by 36, more than half the count, so the range is 4.
		float railSegmentIndexRange = Mathf.Abs(leftSideRailSegmentIndex - rightSideRailSegmentIndex);
		if (railCurve && railSegmentIndexRange > railCurve.data.curveSegmentPoints.Length * 0.5f)
		{
			railSegmentIndexRange = Mathf.Abs(railSegmentIndexRange - railCurve.data.curveSegmentPoints.Length);
		}
		return railSegmentIndexRange;
	}

	/// <summary>
	/// Real index wrapped by the manager into the rail's point count.
	/// </summary>
	public virtual float GetRailSegmentIndex()
	{
		return menu3DManager.GetModuloIndex(railSegmentIndex, railCurve.data.curveSegmentPoints.Length);
	}

	public virtual float GetPointerDrag()
	{
		return pointerDrag;
	}

	/// <summary>
	/// Samples a point array at a fractional index, e.g. 3.25 blends element 3 into element 4 by a
	/// quarter. The following element comes through the manager's modulo, and an index outside the
	/// array yields Vector3.zero.
	/// </summary>
	public virtual Vector3 GetVectorByFloatIndex(Vector3[] vectors, float index)
	{
		float currentIndex = Mathf.Floor(index);
		int nextIndex = Mathf.FloorToInt(menu3DManager.GetModuloIndex(currentIndex + 1, vectors.Length));
		float indexFloat = index - currentIndex;

		if (currentIndex < vectors.Length && nextIndex < vectors.Length && currentIndex >= 0 && nextIndex >= 0)
		{
			Vector3 currentVectorValue = vectors[Mathf.FloorToInt(currentIndex)];
			Vector3 nextVectorValue = vectors[nextIndex];
			return Vector3.Lerp(currentVectorValue, nextVectorValue, indexFloat);
		}
		return Vector3.zero;
	}
}
