using UnityEngine;

#if SHARP_DLL
using RenderSharp;
using Debug = RenderSharp.Debug;
#endif

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Cameras/CameraFirstPerson")]
public class kCameraFirstPerson : kCameraControl
{
	public float damping = 7.0f;
	public float gravity = 20.0f;
	public float lookMinimumX = -360.0f;
	public float lookMaximumX = 360.0f;
	public float lookMinimumY = -60.0f;
	public float lookMaximumY = 60.0f;
	public float turnSpeed = 5.0f;
	public float jumpSpeed;
	public float walkSpeed = 5.0f;
	public CharacterController controller;
	
	public FpsClickSettings clickSettings = new FpsClickSettings();
	
	private ControllerOriginalsStruct controllerOriginals = new ControllerOriginalsStruct();
	
	private Vector3 moveDirection = Vector3.zero;
	private Vector2 externalMove = Vector2.zero;
	private Vector2 externalTurn = Vector2.zero;
	private float desiredRotationX = 0.0f;
	private float desiredRotationY = 0.0f;
	private float currentRotationX = 0.0f;
	private float currentRotationY = 0.0f;
	private bool grounded = false;
	private bool externalControlled = false;
	private bool isWalking = false;
	private bool lastFreezed = false;
	private WalkingStruct walkingStruct = new WalkingStruct();
	private float smoothTime;
	private float timeoutTime;
	private bool clicked = false;
	private Vector2 clickPosition = Vector2.zero;
	private float clickTime = 0.0f;
	private bool toggleMove = false;
	private float toggleMoveAngle = 70.0f;
	private float toggleMoveFadeAngle = 20.0f;
	private float lastXAngle = 0.0f;
	private float controllerHeight = 0.0f;
	private bool autoWalkIconVisible = false;
	private bool autoWalkIconFading = false;
	private GameObject autoWalkIconObject = null;
	private Material autoWalkIconEnabledMaterial = null;
	private Material autoWalkIconDisabledMaterial = null;
	private Vector3 tempPos;
	private Color tempColor;
	
	protected LayerMask ignoreLayer = -1;
	
	protected float unconstrainedDesiredRotationX = 0.0f;
	protected float unconstrainedDesiredRotationY = 0.0f;
	protected float unconstrainedRotationX = 0.0f;
	protected float unconstrainedRotationY = 0.0f;
	
	protected GameObject tempTarget = null;
	
	public override void Awake()
	{
		float mw = (float) System.Math.Max(Screen.height, Screen.width) / 980f;
		float md = (float) System.Math.Min(Screen.height, Screen.width) / 610f;
		
		clickSettings.clickDistance *= (mw + md) * 0.5f;
		
		if(target && target.position == transform.position)
		{
			if(target == transform || target.gameObject.GetComponent<CharacterController>() != null)
			{
				tempTarget = new GameObject("tempTarget");
				
				tempTarget.transform.position = transform.position + transform.forward;
				
				if(controller)
				{
					tempTarget.transform.parent = controller.transform;
				}
				
				target = tempTarget.transform;
			}
			else
			{
				target.position = transform.position + transform.forward;
			}
			
			Debug.LogError("<color=#FF0000>A " + gameObject.name + kLogMessages.ERR_CAM_TARGET_POSITION + "</color>");
		}
		
		base.Awake();
		
		lastFreezed = freezed;
		
		if(!controller)
		{
			Debug.LogError(kLogMessages.ERR_CAM_FPS_NOCONTROLLER, this);
		}
		
		if(controller)
		{
			StoreControllerOriginals();
		}
		
		lookMinimumX = Mathf.Clamp(lookMinimumX, -360.0f, 0.0f);
		lookMaximumX = Mathf.Clamp(lookMaximumX, 0.0f, 360.0f);
		lookMinimumY = Mathf.Clamp(lookMinimumY, -360.0f, 0.0f);
		lookMaximumY = Mathf.Clamp(lookMaximumY, 0.0f, 360.0f);
		
		AddFlag(CameraFlag.JoystickNavigated);
		
		vrFieldOfView = kConstants.CAMERA_VR_FOV_WALKING;
		
		// Prevent the camera from flying away
		if(controller != null && controller.stepOffset > controller.height)
		{
			controller.stepOffset = controller.height * 0.8f;
		}
	}
	
	public virtual void SetVRWalkIconLayer()
	{
		if(autoWalkIconObject != null)
		{
			int layer = GetFirstCullingLayer();
			
			autoWalkIconObject.layer = layer > -1 ? layer : gameObject.layer;
		}
	}
	
	public override void Start()
	{
		RaycastHit hit = new RaycastHit();
		
		base.Start();
		
		if(autoWalkIconEnabledMaterial == null)
		{
			autoWalkIconEnabledMaterial = (Material) Instantiate(Resources.Load("Materials/Auto Walk Icon Enabled", typeof(Material)));
		}
		
		if(autoWalkIconDisabledMaterial == null)
		{
			autoWalkIconDisabledMaterial = (Material) Instantiate(Resources.Load("Materials/Auto Walk Icon Disabled", typeof(Material)));
		}
		
		if(autoWalkIconObject == null)
		{
			autoWalkIconObject = (GameObject) Instantiate(Resources.Load("Prefabs/Auto Walk Icon/Auto Walk Icon", typeof(GameObject)));
		}
		
		if(autoWalkIconObject != null)
		{
			autoWalkIconObject.name = "Auto Walk Icon";
			
			if(controller != null)
			{
				float iconSize, scaleRatio;
				
				autoWalkIconObject.transform.parent = controller.transform;
				
				controllerHeight = controller.height;
				
				iconSize = controller.height * 0.1f;
				
				if(Physics.Raycast(new Ray(transform.position, Vector3.down), out hit, Mathf.Infinity, (int) clickSettings.floorLayer))
				{
					controllerHeight = hit.distance;
					
					scaleRatio = hit.distance / Mathf.Sin(toggleMoveAngle * Mathf.PI / 180.0f);
					iconSize = 0.2f * Mathf.Sqrt(Mathf.Pow(scaleRatio, 2.0f) - Mathf.Pow(hit.distance, 2.0f));
					
					autoWalkIconObject.transform.position = new Vector3(transform.position.x, transform.position.y - hit.distance, transform.position.z);
				}
				else
				{
					autoWalkIconObject.transform.localPosition = new Vector3(0.0f, controller.center.y - controller.height * 0.5f, 0.0f);
				}
				
				autoWalkIconObject.transform.localPosition = new Vector3(0.0f, autoWalkIconObject.transform.localPosition.y, 0.0f);
				autoWalkIconObject.transform.localScale = new Vector3(iconSize / controller.transform.localScale.x, iconSize / controller.transform.localScale.y, iconSize / controller.transform.localScale.z);
				
				SetVRWalkIconLayer();
				
				lastCullingMask = GetCameraComponent().cullingMask;
			}
		}
		
		autoWalkIconObject.SetActive(kGlobals.vrVisible && kGlobals.vr);
	}
	
	public override void Update()
	{
		if(kGlobals.sceneStarted && autoWalkIconObject != null && lastCullingMask != cameraComponent.cullingMask)
		{
			SetVRWalkIconLayer();
		}
		
		base.Update();
	}

	public virtual void LateUpdate()
	{
		CollisionFlags cf = 0;

		if(kGlobals.sceneStarted)
		{
			if(autoWalkIconObject != null && kGlobals.vrVisible && !k.cameraManager.IsFlying() && !k.cameraManager.IsFading())
			{
				if(kGlobals.vr && !autoWalkIconVisible)
				{
					autoWalkIconObject.SetActive(true);
					autoWalkIconVisible = true;
				}
				else if(!kGlobals.vr && autoWalkIconVisible)
				{
					autoWalkIconObject.SetActive(false);
					autoWalkIconVisible = false;
				}
			}
			
			if(autoWalkIconObject != null && autoWalkIconVisible)
			{
				if(transform.rotation.eulerAngles.x < 180.0f)
				{
					tempColor = autoWalkIconObject.GetComponent<Renderer>().material.color;
					tempColor.a = (Mathf.Clamp(transform.rotation.eulerAngles.x, toggleMoveAngle - toggleMoveFadeAngle, toggleMoveAngle) - (toggleMoveAngle - toggleMoveFadeAngle)) / toggleMoveFadeAngle;
					autoWalkIconObject.GetComponent<Renderer>().material.color = tempColor;
				}
			}
			
			StoreOldAxes();
			
			UpdateCameraInputTransform();
			
			if(lastFreezed != freezed)
			{
				if(!isFlying && !isFading && !freezed)
				{
					SetVirtualJoystickEnabled(true);
					SetFpsClickArrowEnabled(true);
				}
				else
				{
					SetVirtualJoystickEnabled(false);
					SetFpsClickArrowEnabled(false);
				}
				
				lastFreezed = freezed;
			}
			
			if(!isFlying && !isFading && !freezed && controller && controller.gameObject.activeInHierarchy && controller.enabled)
			{
				#if UNITY_EDITOR
				// Unity won't allow getting the touchCount in the editor so:
				// Touch for editor=mouse
				clickOrTouch=Input.touchCount>0 || Input.GetMouseButton(0);
				#else
				clickOrTouch=Input.touchCount>0;
				#endif

				freeInput=k.input.IsTouchFree(FreeExclude.GUIElement, FreeExclude.Text2D, FreeExclude.Text3D) && !k.input.IsTouchOverGUI();

				freeTouch=clickOrTouch && freeInput;

				if(!lastClickOrTouch &&  freeTouch)
				{
					freeTouchBegan=true;
				}
				else if(freeTouchBegan && !lastClickOrTouch)
				{
					freeTouchBegan=false;
				}

				lastClickOrTouch=clickOrTouch;


				if(clickSettings.enabled)
				{
					bool clickCheck = false;
					
					#if PLATFORM_ANDROID || PLATFORM_IOS && !UNITY_EDITOR
					if(Input.touchCount == 1)
					#else
					if(Input.touchCount <= 1)
					#endif
					{
						#if PLATFORM_ANDROID || PLATFORM_IOS && !UNITY_EDITOR
						if(Input.GetTouch(0).phase == TouchPhase.Began && clicked == false && kService.input.IsTouchFree())
						{
							clicked = true;
							clickPosition= Input.GetTouch(0).position;
							clickTime = Time.time;
						}
						#else
						if(Input.GetMouseButtonDown(0) && clicked == false && kService.input.IsTouchFree())
						{
							clicked = true;
							clickPosition = Input.mousePosition;
							clickTime = Time.time;
						}
						#endif
					}
					
					#if PLATFORM_ANDROID || PLATFORM_IOS && !UNITY_EDITOR
					if((Input.touchCount == 1 && clicked == true))
					#else
					if((Input.touchCount <= 1 && clicked == true))
					#endif
					{
						float clickPositionDistance;
						
						#if PLATFORM_ANDROID || PLATFORM_IOS && !UNITY_EDITOR
						clickPositionDistance = Vector2.Distance(Input.GetTouch(0).position, clickPosition);
						#else
						clickPositionDistance = Vector2.Distance(Input.mousePosition, clickPosition);
						#endif
						
						
						if(clickPositionDistance >= clickSettings.clickDistance)
						{
							clicked = false;
						}
						else if(clickPositionDistance < clickSettings.clickDistance)
						{
							if(Time.time - clickTime <= clickSettings.clickDelay)
							{
								bool touchEnded = false;
								
								#if PLATFORM_ANDROID || PLATFORM_IOS && !UNITY_EDITOR
								if(Input.touchCount == 1)
								{
									touchEnded = Input.GetTouch(0).phase == TouchPhase.Ended;
								}
								#else
								touchEnded = Input.GetMouseButtonUp(0);
								#endif
								
								if(touchEnded)
								{
									clicked = false;
									
									clickCheck = true;
								}
							}
						}
					}
					
					if(isWalking && Input.touchCount == 1)
					{
						#if PLATFORM_ANDROID || PLATFORM_IOS && !UNITY_EDITOR
						if(Input.GetTouch(0).deltaPosition != Vector2.zero)
						{
							clickCheck = false;
							
							StopWalking(true);
						}
						#endif
					}
					
					if(clickCheck)
					{
						#if PLATFORM_ANDROID || PLATFORM_IOS && !UNITY_EDITOR
						Ray theRay = cameraComponent.ScreenPointToRay(clickPosition);
						#else
						Ray theRay = cameraComponent.ScreenPointToRay(Input.mousePosition);
						#endif
						
						if(kGlobals.vr)
						{
							theRay.direction = transform.forward;
						}
						
						RaycastHit hit = new RaycastHit();
						
						Vector3 finalClickFloorPosition = Vector3.zero;
						Vector3 finalClickWallPosition = Vector3.zero;
						
						int modifiedFloorLayer = (int) clickSettings.floorLayer;
						int modifiedWallLayer = (int) clickSettings.wallLayer;
						int modifiedIgnoreLayer = (int) ignoreLayer;
						
						LayerMask mask;
						
						if(modifiedIgnoreLayer != -1)
						{
							mask = modifiedFloorLayer | modifiedWallLayer | modifiedIgnoreLayer;
						}
						else
						{
							mask = modifiedFloorLayer | modifiedWallLayer;
						}

						if(Physics.Raycast(theRay, out hit, Mathf.Infinity, mask))
						{
							if(((modifiedFloorLayer >> hit.collider.gameObject.layer) & 1) == 1)
							{
								finalClickFloorPosition = OffsetVector(hit.point, new Vector3(hit.point.x, hit.point.y + kConstants.CAMERA_FPS_Y_MODIFIER, hit.point.z), clickSettings.floorDistance);
								
								kService.fpsClickArrow.MoveTo(finalClickFloorPosition);
								
								WalkTo(finalClickFloorPosition);
							}
							else if(((modifiedWallLayer >> hit.collider.gameObject.layer) & 1) == 1)
							{
								finalClickWallPosition = OffsetVector(hit.point, transform.position, clickSettings.wallDistance);
								
								if(Physics.Raycast(finalClickWallPosition, Vector3.down, out hit, Mathf.Infinity, mask))
								{
									float offset;
								
									if(((modifiedWallLayer >> hit.collider.gameObject.layer) & 1) == 1)
									{
										offset = clickSettings.wallDistance;
									}
									else
									{
										offset = clickSettings.floorDistance;
									}
									
									finalClickFloorPosition = OffsetVector(hit.point, finalClickWallPosition, offset);
									
									kService.fpsClickArrow.MoveTo(finalClickFloorPosition);
									
									WalkTo(finalClickFloorPosition);
								}
							}
						}
					}
				}
				
				if(isWalking)
				{
					if(!kGlobals.vrHeadsetMode && !kGlobals.vr)
					{
						SetVirtualJoystickEnabled(false);
					}
					
					smoothTime += Time.deltaTime * clickSettings.turnSpeed / 5.0f;
					
					if(grounded)
					{
						float distance = Vector3.Distance(walkingStruct.toPosition, controller.transform.position);
						
						if(distance <= 0.0f)
						{
							distance = 0.0001f;
						}
						
						moveDirection = walkingStruct.toPosition - controller.transform.position;
						moveDirection.y = 0;
						moveDirection *= ((clickSettings.walkSpeed * (clickSettings.running ? 2.0f : 1.0f)) / distance);
					}
					
					moveDirection.y -= gravity * Time.deltaTime;
					
					cf = controller.Move(moveDirection * Time.deltaTime);
					
					grounded = (cf & CollisionFlags.CollidedBelow) != 0;
					
					Quaternion rotLookAt = Quaternion.LookRotation(walkingStruct.toPosition - walkingStruct.fromPosition);
					rotLookAt.z = 0.0f;
					rotLookAt.x = 0.0f;
					Quaternion res = Quaternion.Lerp(walkingStruct.fromRotation, rotLookAt, Mathf.SmoothStep(0f, 1f, smoothTime));
					tempPos = res.eulerAngles;
					tempPos.z = 0.0f;
					res.eulerAngles = tempPos;
					
					if(!kGlobals.vr)
					{
						transform.localEulerAngles = res.eulerAngles;
					}
					
					if(target)
					{
						target.position = transform.position - transform.rotation * Vector3.back * Vector3.Distance(target.position, transform.position);
					}
					
					bool timeoutCheck = false;
					
					if(clickSettings.velocityLog)
					{
						Debug.Log("x: " + Mathf.Abs(controller.velocity.x) + " - y: " + Mathf.Abs(controller.velocity.y) + " - z: " + Mathf.Abs(controller.velocity.z));
					}
					
					if(Mathf.Abs(controller.velocity.x) < clickSettings.velocityThreshold.x &&
						Mathf.Abs(controller.velocity.y) < clickSettings.velocityThreshold.y &&
						Mathf.Abs(controller.velocity.z) < clickSettings.velocityThreshold.z)
					{
						if(Time.time - timeoutTime >= clickSettings.velocityTimeout)
						{
							timeoutCheck = true;
						}
					}
					else
					{
						timeoutTime = Time.time;
					}
					
					if(!timeoutCheck)
					{
						Vector3 trans = controller.transform.position;
						Vector3 trigger = walkingStruct.toPosition;
						
						if(!clickSettings.triggerCheckY)
						{
							trans.y = 0;
							trigger.y = 0;
						}
						
						if(Vector3.Distance(trans, trigger) <= clickSettings.triggerDistance)
						{
							timeoutCheck = true;
						}
					}
					
					if(timeoutCheck)
					{
						StopWalking(true);
					}
				}
				
				if(!isWalking)
				{
					if(!kGlobals.vrHeadsetMode && !kGlobals.vr)
					{
						SetVirtualJoystickEnabled(true);
					}
					
					if(grounded)
					{
						if(externalControlled)
						{
							if(externalMove != Vector2.zero)
							{
								moveDirection = new Vector3(externalMove.x, 0, externalMove.y);
							}
							else
							{
								moveDirection = Vector3.zero;
							}
						}
						else if(toggleMove && kGlobals.vr)
						{
							moveDirection = new Vector3(0, 0, 0.5f);
						}
						else
						{
							moveDirection = Vector3.zero;
						}
						
						moveDirection = transform.TransformDirection(moveDirection);
						moveDirection.y = 0;
						moveDirection *= walkSpeed;
					}
					
					moveDirection.y -= gravity * Time.deltaTime;
					
					cf = controller.Move(moveDirection * Time.deltaTime);
					
					grounded = (cf & CollisionFlags.CollidedBelow) != 0;
					
					
					if(externalControlled)
					{
						if(externalTurn != Vector2.zero)
						{
							desiredRotationX += externalTurn.x * turnSpeed * Time.deltaTime * 15.0f;
							unconstrainedDesiredRotationX += externalTurn.x * turnSpeed * Time.deltaTime * 15.0f;
							
							desiredRotationY += externalTurn.y * turnSpeed * Time.deltaTime * 15.0f;
							unconstrainedDesiredRotationY += externalTurn.y * turnSpeed * Time.deltaTime * 15.0f;
						}
					}
					else if(Input.touchCount == 1 && freeTouch && freeTouchBegan && !kGlobals.vr)
					{
						Vector2 touchRotation = GetTouchRotation(Input.touches[0], true);
						
						desiredRotationX += touchRotation.x;
						unconstrainedDesiredRotationX += touchRotation.x;
						
						desiredRotationY += touchRotation.y;
						unconstrainedDesiredRotationY += touchRotation.y;
					}
					
					
					if(lookMinimumX != -360.0f && lookMaximumX != 360.0f)
					{
						desiredRotationX = Mathf.Clamp(desiredRotationX, lookMinimumX, lookMaximumX);
					}
					
					if(lookMinimumY != -360.0f && lookMaximumY != 360.0f)
					{
						desiredRotationY = Mathf.Clamp(desiredRotationY, lookMinimumY, lookMaximumY);
					}
					
					currentRotationX = damping > 0.0f ? Mathf.LerpAngle(currentRotationX, desiredRotationX, Time.deltaTime * damping * 1.25f) : desiredRotationX;
					currentRotationY = damping > 0.0f ? Mathf.LerpAngle(currentRotationY, desiredRotationY, Time.deltaTime * damping * 1.25f) : desiredRotationY;
					
					unconstrainedRotationX = damping > 0.0f ? Mathf.LerpAngle(unconstrainedRotationX, unconstrainedDesiredRotationX, Time.deltaTime * damping * 1.25f) : unconstrainedDesiredRotationX;
					unconstrainedRotationY = damping > 0.0f ? Mathf.LerpAngle(unconstrainedRotationY, unconstrainedDesiredRotationY, Time.deltaTime * damping * 1.25f) : unconstrainedDesiredRotationY;
					
					
					if(kGlobals.vr && cameraInputTransform != null)
					{
						if(Screen.orientation != ScreenOrientation.PortraitUpsideDown)
							transform.rotation = Quaternion.Euler(0.0f, permanentOriginals.cameraTransform.rotation.eulerAngles.y, 0.0f) * cameraInputTransform.rotation;
						else
							transform.rotation = Quaternion.Euler(0.0f, permanentOriginals.cameraTransform.rotation.eulerAngles.y, 0.0f) * cameraInputTransform.rotation * Quaternion.Euler(0.0f, 0.0f, 180.0f);
						
						if(unconstrainedTransform != null)
						{
							unconstrainedTransform.rotation = transform.rotation;
						}
					}
					else
					{
						transform.localEulerAngles = permanentOriginals.cameraTransform.localEulerAngles + new Vector3(-currentRotationY, currentRotationX, 0.0f);
						
						unconstrainedTransform.localEulerAngles = permanentOriginals.cameraTransform.localEulerAngles + new Vector3(-unconstrainedRotationY, unconstrainedRotationX, 0.0f);
					}

					
					unconstrainedTransform.position = transform.position;
					
					
					// Camera controller movements
					if(autoWalkIconObject != null)
					{
						if(transform.rotation.eulerAngles.x > toggleMoveAngle)
						{
							if(transform.rotation.eulerAngles.x < 180.0f)
							{
								if(!(lastXAngle > toggleMoveAngle && lastXAngle < 180.0f))
								{
									toggleMove = !toggleMove;
								
									if(autoWalkIconEnabledMaterial != null)
									{
										autoWalkIconObject.GetComponent<Renderer>().material = toggleMove && kGlobals.vr ? autoWalkIconEnabledMaterial : autoWalkIconDisabledMaterial;
									}
								}
							}
						}
					}
					
					lastXAngle = transform.rotation.eulerAngles.x;
					
					if(autoWalkIconObject != null)
					{
						tempPos = autoWalkIconObject.transform.localEulerAngles;
						tempPos.y = transform.localEulerAngles.y >= 180.0f ? transform.localEulerAngles.y - 180.0f : transform.localEulerAngles.y + 180.0f;
						autoWalkIconObject.transform.localEulerAngles = tempPos;
					}
					
					
					if(target)
					{
						target.position = transform.position - transform.rotation * Vector3.back * Vector3.Distance(originals.targetTransform.position, originals.cameraTransform.position);
					}
				}
			}
			
			if(isWalking)
			{
				if(isFlying || isFading)
				{
					StopWalking(true);
				}
			}
			
			StoreNewAxes();
			
			if(!kGlobals.vr)
			{
				ApplyCameraAngleOffset();
			}
		}
		
		currentPosition = transform.position;
		currentRotation = transform.rotation;
	}
	
	public virtual Vector2 GetTouchRotation(Touch touch, bool weightPosition)
	{
		float weight = 1.0f;
		
		if(weightPosition)
		{
			weight = Time.deltaTime / touch.deltaTime;

			if(weight == 0.0f || float.IsNaN(weight) || float.IsInfinity(weight))
			{
				weight = 1.0f;
			}
		}

		return new Vector2(touch.deltaPosition.x / Screen.height * 180.0f * weight, touch.deltaPosition.y / Screen.height * 180.0f * weight);
	}

	public override void ResetCamera()
	{
		externalControlled = false;
		externalMove = Vector2.zero;
		externalTurn = Vector2.zero;
		
		if(isWalking)
		{
			StopWalking();
		}
		
		clicked = false;
		clickTime = 0.0f;
		clickPosition = Vector2.zero;
		moveDirection = Vector3.zero;
		grounded = false;
		
		if(controller)
		{
			RestoreControllerOriginals();
		}
		
		base.ResetCamera();
		
		UpdateLocalEulerAngles();
	}

	public override void SetEnabled(bool _enabled)
	{
		if(_enabled && !isFlying && !isFading && !freezed)
		{
			SetVirtualJoystickEnabled(true);
			SetFpsClickArrowEnabled(true);
		}
		else
		{
			SetVirtualJoystickEnabled(false);
			SetFpsClickArrowEnabled(false);
		}
		
		base.SetEnabled(_enabled);
	}
	
	public virtual void SetVirtualJoystickEnabled(bool _enabled)
	{
		if(_enabled && !kService.virtualJoystick.IsAttached() && !kGlobals.split && !kGlobals.vrHeadsetMode && !kGlobals.vr)
		{
			kService.virtualJoystick.AttachToCamera(this);
		}
		else if(!_enabled && kService.virtualJoystick.IsAttached())
		{
			kService.virtualJoystick.DetachFromCamera();
		}
	}
	
	public virtual void SetFpsClickArrowEnabled(bool _enabled)
	{
		if(_enabled && !kService.fpsClickArrow.IsAttached())
		{
			kService.fpsClickArrow.AttachToCamera(this);
		}
		else if(!_enabled && kService.fpsClickArrow.IsAttached())
		{
			kService.fpsClickArrow.DetachFromCamera();
		}
	}
	
	public virtual Vector2 GetDesiredRotation()
	{
		return new Vector2(desiredRotationX, desiredRotationY);
	}
	
	public virtual void SetDesiredRotation(Vector2 _desiredRotation)
	{
		desiredRotationX = _desiredRotation.x;
		desiredRotationY = _desiredRotation.y;
	}
	
	public virtual void SetIgnoreLayer(LayerMask _ignoreLayer)
	{
		ignoreLayer = _ignoreLayer;
	}
	
	public virtual void WalkTo(Vector3 position)
	{
		if(!isFlying && !isFading && !freezed && controller && controller.gameObject.activeInHierarchy)
		{
			walkingStruct.Reset();

			walkingStruct.fromPosition = controller.transform.position;
			walkingStruct.toPosition = position;
			walkingStruct.fromRotation = transform.rotation;

			timeoutTime = Time.time;
			smoothTime = 0.0f;
			
			isWalking = true;
		}
	}
	
	public virtual void StopWalking(bool hideArrowWithFading)
	{
		if(isWalking)
		{
			isWalking = false;
		
			walkingStruct.Reset();
			
			timeoutTime = 0.0f;
			
			smoothTime = 0.0f;
			
			kService.fpsClickArrow.Hide(hideArrowWithFading);
			
			UpdateLocalEulerAngles();
		}
	}
	
	public virtual void StopWalking()
	{
		StopWalking(false);
	}
	
	public virtual bool IsWalking()
	{
		return isWalking;
	}
	
	public virtual void UpdateLocalEulerAngles()
	{
		currentRotationX = (transform.localEulerAngles.y - permanentOriginals.cameraTransform.localEulerAngles.y) % 360.0f;
		
		float moveY = (transform.localEulerAngles.x - permanentOriginals.cameraTransform.localEulerAngles.x) % 360.0f;
		
		if(permanentOriginals.cameraTransform.localEulerAngles.x >= 180.0f)
		{
			if(transform.localEulerAngles.x >= 180.0f && moveY <= 0.0f)
			{
				currentRotationY = (360.0f - transform.localEulerAngles.x + permanentOriginals.cameraTransform.localEulerAngles.x) % 360;
			}
			else
			{
				currentRotationY = -(360.0f - (permanentOriginals.cameraTransform.localEulerAngles.x - transform.localEulerAngles.x)) % 360;
			}
		}
		else
		{
			if(transform.localEulerAngles.x >= 180.0f)
			{
				currentRotationY = (360.0f - transform.localEulerAngles.x + permanentOriginals.cameraTransform.localEulerAngles.x) % 360;
			}
			else
			{
				if(moveY <= 0.0f)
				{
					currentRotationY = (360.0f - transform.localEulerAngles.x + permanentOriginals.cameraTransform.localEulerAngles.x) % 360;
				}
				else
				{
					currentRotationY = -(360.0f - (permanentOriginals.cameraTransform.localEulerAngles.x - transform.localEulerAngles.x)) % 360;
				}
			}
		}
		
		transform.localEulerAngles = permanentOriginals.cameraTransform.localEulerAngles + new Vector3(-currentRotationY, currentRotationX, 0.0f);
		
		if(unconstrainedTransform != null)
		{
			unconstrainedTransform.localEulerAngles = permanentOriginals.cameraTransform.localEulerAngles + new Vector3(-unconstrainedDesiredRotationY, unconstrainedDesiredRotationX, 0.0f);
		}
		
		desiredRotationX = currentRotationX;
		desiredRotationY = currentRotationY;
		
		unconstrainedDesiredRotationX = currentRotationX;
		unconstrainedDesiredRotationY = currentRotationY;
	}
	
	public override void UpdateCameraOriginals()
	{
		StoreControllerOriginals();
		
		base.UpdateCameraOriginals();
	}
	
	public virtual void SetCharacterControllerEnabled(bool _enabled)
	{
		if(controller != null)
		{
			controller.enabled = _enabled;
		}
	}
	
	private void StoreControllerOriginals()
	{
		if(controller)
		{
			controllerOriginals.position = controller.transform.position;
			controllerOriginals.rotation = controller.transform.rotation;
		}
	}

	private void RestoreControllerOriginals()
	{
		if(controller)
		{
			controller.transform.position = controllerOriginals.position;
			controller.transform.rotation = controllerOriginals.rotation;
		}
	}
	
	private Vector3 OffsetVector(Vector3 v1, Vector3 v2, float offset)
	{
		if(offset != 0.0f)
		{
			return v1 + (v2 - v1).normalized * -offset;
		}
		else
		{
			return v1;
		}
	}
	
	public virtual void OnJoystickMoveTurn(object[] _params)
	{
		// Parameter fix for OnGUI virtual joystick controller
		if(k.service.UsingOnGUI())
		{
			externalMove.y = ((Vector2) _params[0]).y;
			externalTurn.x = ((Vector2) _params[1]).x;
		}
		else
		{
			externalMove = (Vector2) _params[0];
			externalTurn = (Vector2) _params[1];
		}
		
		externalControlled = externalMove != Vector2.zero || externalTurn != Vector2.zero;
	}
	
	public virtual void OnJoystickMoveTurn(Vector2 _move, Vector2 _turn)
	{
		externalMove = _move;
		externalTurn = _turn;
		
		externalControlled = externalMove != Vector2.zero || externalTurn != Vector2.zero;
	}
	
	public virtual void OnCameraChanged(object[] _params)
	{
		kCameraControl oldCameraControl = _params[0] as kCameraControl;
		kCameraControl newCameraControl = _params[1] as kCameraControl;
		
		if(newCameraControl == this)
		{
			if(kGlobals.split)
			{
				clickSettings.enabled = false;
			}
			
			if(autoWalkIconObject != null && kGlobals.vr)
			{
				autoWalkIconObject.SetActive(true);
				autoWalkIconVisible = true;
			}
		}
		
		if(oldCameraControl == this && newCameraControl != this)
		{
			SetCharacterControllerEnabled(false);
		}
	}
	
	public virtual void OnBeforeCameraChange(object[] _params)
	{
		kCameraControl oldCameraControl = _params[0] as kCameraControl;
		kCameraControl newCameraControl = _params[1] as kCameraControl;
		
		if(oldCameraControl == this)
		{
			if(kGlobals.split)
			{
				clickSettings.enabled = true;
			}
			
			if(autoWalkIconObject != null)
			{
				autoWalkIconObject.SetActive(false);
				autoWalkIconVisible = false;
			}
		}
		
		if(newCameraControl == this && kGlobals.vr)
		{
			originals.fieldOfView = 65.0f;
		}
		else
		{
			originals.fieldOfView = permanentOriginals.fieldOfView;
		}
		
		if(newCameraControl == this)
		{
			SetCharacterControllerEnabled(true);
		}
	}
	
	public override void OnSetAnaglyph(object[] _params)
	{
		base.OnSetAnaglyph(_params);
		
		System.Convert.ToBoolean(_params[0]);
		
		if(kGlobals.vrVisible)
		{
			clickSettings.enabled = !k.anaglyph.IsActivated() || !kGlobals.split;
		}
	}
}
