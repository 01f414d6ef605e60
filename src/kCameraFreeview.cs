/*
 * A touch-driven free-look camera that turns in place around its own position, rotating itself or
 * a holder transform. Each LateUpdate after scene start adds single-touch drags to the desired yaw
 * and pitch, clamps them to the look limits, may advance yaw by auto-rotation, and eases the
 * current angles toward them. A second angle pair follows the same drags without the look-limit
 * clamp and drives the unconstrained transform. In VR the rotation comes from the camera input
 * transform instead. A fast drag can start or stop auto-rotation through DoRotationGesture, and
 * ResetCamera re-derives every angle from the transform.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Cameras/CameraFreeview")]
public class kCameraFreeview : kCameraControl
{
	#region variables
	public Transform holder;
	/// <summary>
	/// Easing factor per frame is deltaTime * damping * 1.25; at 60 fps the default 6 gives 0.125.
	/// A value of 0 or less snaps.
	/// </summary>
	public float damping=6.0f;
	
	/// <summary>
	/// Look limits in degrees relative to the starting orientation. Awake clamps minimums into
	/// -360..0 and maximums into 0..360. If either limit of an axis sits at its extreme (-360 or
	/// 360), that axis is not clamped at all.
	/// </summary>
	public float lookMinimumX=-360f;
	public float lookMaximumX=360f;
	
	public float lookMinimumY=-60f;
	public float lookMaximumY=60f;
	
	/// <summary>
	/// Each pixel of weighted drag adds sensitivity * 0.05 degrees; the default 5 gives 0.25
	/// degrees per pixel.
	/// </summary>
	public float sensitivityX=5.0f;
	public float sensitivityY=5.0f;
	
	private float currentRotationX;
	private float currentRotationY;
	
	private float desiredRotationX;
	private float desiredRotationY;
	/// <summary>
	/// Running drag total from which desired angles are copied before clamping. The total itself is
	/// never clamped, so after dragging past a limit the view stays there until the drag comes back
	/// past it.
	/// </summary>
	private Vector2 desiredRotationDelta;
	
	public bool rotating;
	public RotationDirection rotationDirection;
	public float rotationSpeed=5;
	/// <summary>
	/// Eased toward ±rotationSpeed each frame and added once per frame to desired yaw. It is reset
	/// to 0 when rotation is toggled or a limit is hit, so it ramps up again.
	/// </summary>
	private float appliedRotationSpeed;
	private bool lastRotating;
	public bool rotationGesture=true;
	private bool rotationGestureStarted;
	public float rotationGestureStartSpeed=65f;
	public float rotationGestureStopSpeed=30f;

	public bool reverseDirectionX;
	public bool reverseDirectionY;
	
	protected float gyroX;
	protected float gyroY;
	protected float lastGyroX;
	protected float lastGyroY;
	
	/// <summary>
	/// Same drag input as the constrained pair without the look-limit clamp; these angles drive
	/// unconstrainedTransform.
	/// </summary>
	protected float unconstrainedDesiredRotationX;
	protected float unconstrainedDesiredRotationY;
	protected float unconstrainedRotationX;
	protected float unconstrainedRotationY;

	protected Quaternion originalRotationY;
	public bool animatedParent;
	#endregion

	#region Awake
	public override void Awake() {
		lastRotating=rotating;
		LookAtTarget();
		base.Awake();
		lookMinimumX=Mathf.Clamp(lookMinimumX,-360f,0f);
		lookMaximumX=Mathf.Clamp(lookMaximumX,0f,360f);
		lookMinimumY=Mathf.Clamp(lookMinimumY,-360f,0f);
		lookMaximumY=Mathf.Clamp(lookMaximumY,0f,360f);
		lastGyroX=desiredRotationX; lastGyroY=desiredRotationY;
		if (animatedParent) {
			AddFlag(CameraFlag.Animated);
			AddFlag(CameraFlag.ContinuousUpdate);
		}
		originalRotationY = Quaternion.Euler(0, permanentOriginals.cameraTransform.rotation.eulerAngles.y, 0);
		vrFieldOfView = kConstants.CAMERA_VR_FOV_FREEVIEW;
	}
	#endregion

	#region Start
	public override void Start() {
		base.Start();
	}
	#endregion
	
	#region LateUpdate
	public virtual void LateUpdate() {
		if (kGlobals.sceneStarted) {
			StoreOldAxes();
			UpdateCameraInputTransform();
			// clickOrTouch is any touch. freeTouch also needs freeInput, which combines the
			// IsTouchFree and IsTouchOverGUI checks.
			clickOrTouch=Input.touchCount>0;
			freeInput=k.input.IsTouchFree(new FreeExclude[]{FreeExclude.GUIElement,FreeExclude.Text2D,FreeExclude.Text3D})&&!k.input.IsTouchOverGUI();
			freeTouch=clickOrTouch&&freeInput;
			// freeTouchBegan becomes true only on the frame a free touch begins and is cleared on a later
			// frame while nothing is touching.
			if (!lastClickOrTouch&&freeTouch) freeTouchBegan=true; else if (freeTouchBegan&&!lastClickOrTouch) freeTouchBegan=false;
			lastClickOrTouch=clickOrTouch;
			if (!isFlying&&!freezed) {
				if (lastRotating!=rotating) SetRotating(rotating,true);
				if (Input.touchCount==1) {
					// The rotation gesture is armed only on the Began phase of a single touch, and
					// only while rotation is visible.
					if (Input.GetTouch(0).phase==TouchPhase.Began) if (kGlobals.rotatingVisible) rotationGestureStarted=true;
				}
				if ((Input.touchCount==1)&&kService.input.IsTouchFree(new FreeExclude[]{FreeExclude.GUIElement,FreeExclude.Text2D,FreeExclude.Text3D})) {
					Vector2 deltaMove=GetTouchDeltaPosition(Input.GetTouch(0),true);
					// Example: a 40 px weighted drag at sensitivity 5 adds 40 * 5 * 0.05 = 10
					// degrees, or -10 when the axis is reversed.
					desiredRotationDelta.x=desiredRotationDelta.x+deltaMove.x*sensitivityX*0.05f*(reverseDirectionX?-1.0f:1.0f);
					desiredRotationDelta.y=desiredRotationDelta.y+deltaMove.y*sensitivityY*0.05f*(reverseDirectionY?-1.0f:1.0f);
					desiredRotationX=desiredRotationDelta.x;
					desiredRotationY=desiredRotationDelta.y;
					// This adds only this frame's move, so the unconstrained angle keeps pace
					// with the clamped one.
					unconstrainedDesiredRotationX+=deltaMove.x*sensitivityX*0.05f*(reverseDirectionX?-1.0f:1.0f);
					unconstrainedDesiredRotationY+=deltaMove.y*sensitivityY*0.05f*(reverseDirectionY?-1.0f:1.0f);
					if ((lookMinimumX!=-360)&&(lookMaximumX!=360)) desiredRotationX=Mathf.Clamp(desiredRotationX,lookMinimumX,lookMaximumX);
					if ((lookMinimumY!=-360)&&(lookMaximumY!=360)) desiredRotationY=Mathf.Clamp(desiredRotationY,lookMinimumY,lookMaximumY);			
					DoRotationGesture();
				}
				if (kGlobals.rotatingVisible) {
					desiredRotationX=KeepAngleInRange(desiredRotationX);
					currentRotationX=KeepAngleInRange(currentRotationX);
					unconstrainedDesiredRotationX=KeepAngleInRange(unconstrainedDesiredRotationX);
					unconstrainedRotationX=KeepAngleInRange(unconstrainedRotationX);
					// At either limit auto-rotation turns back toward the other limit and restarts
					// from speed 0. At the maximum it goes AntiClockwise, which decreases yaw. At
					// the minimum it goes Clockwise, which increases yaw. The exact match works
					// because the clamp returns the bound itself.
					if ((lookMinimumX!=-360f)&&(lookMaximumX!=360f)) if (desiredRotationX==lookMaximumX) {
						rotationDirection=RotationDirection.AntiClockwise;
						appliedRotationSpeed=0;
					}
					if ((lookMinimumX!=-360f)&&(lookMaximumX!=360f)) if (desiredRotationX==lookMinimumX) {
						rotationDirection=RotationDirection.Clockwise;
						appliedRotationSpeed=0;
					}
					rotationSpeed=Mathf.Clamp(rotationSpeed,0,rotationSpeed);
					float angleSpeed=rotationSpeed*((rotationDirection==RotationDirection.Clockwise)?1f:-1f);
					// Example: going from 0 toward 5 with deltaTime 0.02 gives 0.1 on the first
					// frame. The result is added per frame, not scaled by time.
					appliedRotationSpeed=Mathf.Lerp(appliedRotationSpeed,angleSpeed,Time.deltaTime);
					if (rotating) {
						desiredRotationX+=appliedRotationSpeed;
						unconstrainedDesiredRotationX+=appliedRotationSpeed;
						if ((lookMinimumX!=-360f)&&(lookMaximumX!=360f)) {
							desiredRotationX=Mathf.Clamp(desiredRotationX,lookMinimumX,lookMaximumX);
							unconstrainedDesiredRotationX=Mathf.Clamp(unconstrainedDesiredRotationX,lookMinimumX,lookMaximumX);
						}
						currentRotationX=damping>0f?Mathf.Lerp(currentRotationX,desiredRotationX,Time.deltaTime*damping*1.25f):desiredRotationX;
					}
				}
				currentRotationX=damping>0f?Mathf.Lerp(currentRotationX,desiredRotationX,Time.deltaTime*damping*1.25f):desiredRotationX;
				currentRotationY=damping>0f?Mathf.Lerp(currentRotationY,desiredRotationY,Time.deltaTime*damping*1.25f):desiredRotationY;
				unconstrainedRotationX=damping>0f?Mathf.Lerp(unconstrainedRotationX,unconstrainedDesiredRotationX,Time.deltaTime*damping*1.25f):unconstrainedDesiredRotationX;
				unconstrainedRotationY=damping>0f?Mathf.Lerp(unconstrainedRotationY,unconstrainedDesiredRotationY,Time.deltaTime*damping*1.25f):unconstrainedDesiredRotationY;
				
				Transform targetTransform = holder ? holder : transform;
				if (kGlobals.vr && cameraInputTransform != null && unconstrainedTransform != null) {
					if (Screen.orientation != ScreenOrientation.LandscapeRight) {
						if (holder != null) {
							holder.rotation = originalRotationY * cameraInputTransform.rotation;
						} else {
							transform.rotation = originalRotationY * cameraInputTransform.rotation;
						}
						unconstrainedTransform.rotation = originalRotationY * cameraInputTransform.rotation;
					} else {
						if (holder != null) {
							holder.rotation = originalRotationY * cameraInputTransform.rotation * Quaternion.Euler(0, 0, 180);
						} else {
							transform.rotation = originalRotationY * cameraInputTransform.rotation * Quaternion.Euler(0, 0, 180);
						}
						unconstrainedTransform.rotation = originalRotationY * cameraInputTransform.rotation * Quaternion.Euler(0, 0, 180);
					}
				} else {
					// Angles are offsets from the permanent original local euler. Pitch is negated
					// because a positive euler X pitches the view down in Unity.
					targetTransform.eulerAngles=permanentOriginals.cameraTransform.localEulerAngles+new Vector3(-currentRotationY,currentRotationX,0f);
					unconstrainedTransform.eulerAngles=permanentOriginals.cameraTransform.localEulerAngles+new Vector3(-unconstrainedRotationY,unconstrainedRotationX,0f);
					if (!kGlobals.vr) ApplyCameraAngleOffset();
				}
				unconstrainedTransform.position=targetTransform.position;
				// Without a holder, the target is placed the starting camera-to-target distance
				// straight in front of the camera, because subtracting rotation * back points
				// forward.
				if (target&&(!holder)) target.position=targetTransform.position-targetTransform.rotation*Vector3.back*Vector3.Distance(originals.targetTransform.position,originals.cameraTransform.position);
			}
			StoreNewAxes();
		}
		currentPosition = transform.position;
		currentRotation = transform.rotation;
	}
	#endregion
	
	#region Controller component functions
	/// <summary>
	/// Wraps by one turn only: 370 becomes 10 and -400 becomes -40, while values from -360 to 360
	/// pass unchanged.
	/// </summary>
	float KeepAngleInRange(float angle) {
		if (angle>360f) angle-=360f; else if (angle<-360f) angle+=360f;
		return angle;
	}
	
	#region SetRotating
	/// <summary>
	/// Storing the value in lastRotating stops LateUpdate from calling again. Zeroing the applied
	/// speed makes auto-rotation ease up from rest.
	/// </summary>
	public virtual void SetRotating(bool _rotating, bool notifyControl) {
		if (notifyControl) kService.control.SetRotating(_rotating, SenderType.Value);
		rotating=_rotating;
		lastRotating=_rotating;
		appliedRotationSpeed=0;
	}
	#endregion
	
	#region SetRotating
	public virtual void SetRotating(bool _rotating) {
		SetRotating(_rotating,true);
	}
	#endregion
	
	#region DoRotationGesture
	/// <summary>
	/// Compares current and desired yaw right after a drag step. While rotating, a gap above the
	/// stop threshold that pulls against the direction stops rotation. When not rotating, a gap
	/// above the start threshold starts it in the drag direction. Example: current 10 and desired
	/// 80 give -70, past 65, so Clockwise, which increases yaw. Otherwise the gesture stays armed.
	/// </summary>
	void DoRotationGesture() {
		if (rotationGesture&&rotationGestureStarted) {
			if ((Mathf.Abs(currentRotationX-desiredRotationX)>rotationGestureStopSpeed)&&rotating) {
				if ((rotationDirection==RotationDirection.AntiClockwise)&&((currentRotationX-desiredRotationX)<0f)) {
					rotating=false;
					rotationGestureStarted=false;
				} else if ((rotationDirection==RotationDirection.Clockwise)&&((currentRotationX-desiredRotationX)>0f)) {
					rotating=false;
					rotationGestureStarted=false;
				}
			} else if (Mathf.Abs(currentRotationX-desiredRotationX)>rotationGestureStartSpeed&&!rotating) {
				rotating=true;
				rotationGestureStarted=false;
				if ((currentRotationX-desiredRotationX)<0) rotationDirection=RotationDirection.Clockwise; else rotationDirection=RotationDirection.AntiClockwise;
			}
		}
	}
	#endregion
	
	#region ResetCamera
	public override void ResetCamera() {
		base.ResetCamera();
		rotationGestureStarted=false;
		UpdateLocalEulerAngles();
	}
	#endregion

	#region UpdateLocalEulerAngles
	/// <summary>
	/// Rebuilds the angle offsets from the transform's local euler angles relative to the permanent
	/// original. Yaw is a plain difference. Pitch branches handle the 0/360 wrap. Example: original
	/// pitch 10 and current 350 give deltaX 340, which reaches the last branch: (360 - 350 + 10) %
	/// 360 = 20, and 10 + (-20) = -10, which is 350 again. Desired and unconstrained angles are
	/// then synced so nothing eases afterwards.
	/// </summary>
	public virtual void UpdateLocalEulerAngles() {
		currentRotationX=(transform.localEulerAngles.y-permanentOriginals.cameraTransform.localEulerAngles.y)%360f;
		float deltaX=(transform.localEulerAngles.x-permanentOriginals.cameraTransform.localEulerAngles.x)%360;
		if (permanentOriginals.cameraTransform.localEulerAngles.x>=180f) {
			if (transform.localEulerAngles.x>=180f&&deltaX<=0f) {
				currentRotationY=(360f-transform.localEulerAngles.x+permanentOriginals.cameraTransform.localEulerAngles.x)%360f;
			} else {
				currentRotationY=-((360f-(permanentOriginals.cameraTransform.localEulerAngles.x-transform.localEulerAngles.x))%360f);
			}
		} else if (transform.localEulerAngles.x<180f&&deltaX>0f) {
			currentRotationY=-((360f-(permanentOriginals.cameraTransform.localEulerAngles.x-transform.localEulerAngles.x))%360f);
		} else {
			currentRotationY=(360f-transform.localEulerAngles.x+permanentOriginals.cameraTransform.localEulerAngles.x)%360f;
		}
		(holder?holder:transform).localEulerAngles=permanentOriginals.cameraTransform.localEulerAngles+new Vector3(-currentRotationY,currentRotationX,0f);
		desiredRotationX=currentRotationX;
		desiredRotationY=currentRotationY;
		unconstrainedDesiredRotationX=currentRotationX;
		unconstrainedDesiredRotationY=currentRotationY;
	}
	#endregion
	
	#region GetTouchDeltaPosition
	/// <summary>
	/// Scales the touch delta by frame time over touch time. Example: touch time 0.008 s and frame
	/// time 0.016 s double the delta. A zero, NaN or infinite ratio falls back to 1.
	/// </summary>
	public virtual Vector2 GetTouchDeltaPosition(Touch touch, bool weightPosition) {
		float timeDeltaFactor=1.0f;
		if (weightPosition) {
			timeDeltaFactor=Time.deltaTime/touch.deltaTime;
			if (timeDeltaFactor==0f||float.IsNaN(timeDeltaFactor)||float.IsInfinity(timeDeltaFactor)) timeDeltaFactor=1.0f;
		}
		return touch.deltaPosition*timeDeltaFactor;
	}
	#endregion
	
	#region GetUpdatedOriginalPosition
	public override Vector3 GetUpdatedOriginalPosition() {
		if (kGlobals.vr) {
			return GetOriginalPosition();
		} else {
			return GetUpdatedPosition();
		}
	}
	#endregion
	
	#region GetUpdatedOriginalRotation
	public override Quaternion GetUpdatedOriginalRotation() {
		if (kGlobals.vr) {
			return GetOriginalRotation();
		} else {
			return GetUpdatedRotation();
		}
	}
	#endregion
	
	#region LookAtTarget
	void LookAtTarget() {
		if (target) {
			transform.LookAt(target);
		}
	}
	#endregion

	#region GetOriginalPosition
	public override Vector3 GetOriginalPosition() {
		if (kGlobals.vr) {
			return GetOriginals().cameraTransform.position;
		} else {
			return GetOriginals().cameraTransform.position;
		}
	}
	#endregion
	
	#region GetOriginalRotation
	public override Quaternion GetOriginalRotation() {
		if (kGlobals.vr) {
			return originalRotationY * cameraInputTransform.rotation;
		} else {
			return GetOriginals().cameraTransform.rotation;
		}
	}
	#endregion

	#region GetOriginalTargetPosition
	/// <summary>
	/// In VR the target lies along the VR original rotation's forward, at the original
	/// camera-to-target distance from the original position. Without a target the result is the
	/// zero vector.
	/// </summary>
	public override Vector3 GetOriginalTargetPosition() {
		if (target!=null) {
			if (kGlobals.vr) {
				return GetOriginalPosition() + GetOriginalRotation() * Vector3.forward *  Vector3.Distance(GetOriginals().cameraTransform.position,GetOriginals().targetTransform.position);
			} else {
				return GetOriginals().targetTransform.position;
			}
		} else return Vector3.zero;
	}
	#endregion
	#endregion
	
	#region OnSetAnaglyph
	public override void OnSetAnaglyph(params object[] _params) {
		base.OnSetAnaglyph(_params);
	}
	#endregion
	
	#region OnBeforeCameraChange
	/// <summary>
	/// Only _params[1] decides: when it is this camera and VR is on, the working field of view
	/// becomes 65; otherwise the permanent original is restored.
	/// </summary>
	public virtual void OnBeforeCameraChange(params object[] _params) {
		kCameraControl toCamera = _params[0] as kCameraControl;
		if ((_params[1] as kCameraControl) == this && kGlobals.vr) {
			originals.fieldOfView = 65f;
		} else {
			originals.fieldOfView = permanentOriginals.fieldOfView;
		}
	}
	#endregion
}
