using UnityEngine;

/// <summary>
/// Snapshot of kCameraOrbit settings, the deepest level of the camera data chain.
/// </summary>
[System.Serializable]
public class SerializableCameraOrbitData : SerializableCameraControlData {
	public bool animatedTarget;
	public AnimatedAxesStruct animatedAxes = new AnimatedAxesStruct();
	public float orbitDamping = 5.0f;
	public float orbitMinimumX;
	public float orbitMaximumX;
	public float orbitMinimumY;
	public float orbitMaximumY;
	public float orbitSpeedX = 250.0f;
	public float orbitSpeedY = 200.0f;
	public OrbitZoomStruct orbitZoom = new OrbitZoomStruct();
	public bool panning;
	public Transform panTarget;
	public PanAxesStruct panAxes = new PanAxesStruct();
	public float panDamping = 5.0f;
	public float panRadius = 25.0f;
	public float panSpeed;
	public bool rotating;
	public float rotationSpeed = 5.0f;
	public RotationDirection rotationDirection = RotationDirection.AntiClockwise;
	public bool rotationGesture = true;
	public float rotationGestureStartSpeed = 65.0f;
	public float rotationGestureStopSpeed = 30.0f;
	public Transform zoomTarget;
	public bool zoom = true;
	public ZoomMethod zoomMethod;
	public float zoomDistance;
	public float zoomDamping = 5.0f;
	public float zoomPositionMinimum = 1.0f;
	public float zoomPositionMaximum = 100.0f;
	public float zoomFieldOfViewMinimum = 1.0f;
	public float zoomFieldOfViewMaximum = 179.0f;
	public float zoomOrthographicMinimum;
	public float zoomOrthographicMaximum = 100.0f;
	public float zoomSpeed = 40.0f;
	
	/// <summary>
	/// Objects without kCameraOrbit fall back to the control level, then the camera level, then
	/// transform data.
	/// </summary>
	public override void Setup(GameObject objectReference) {
		if (objectReference.GetComponent<kCameraOrbit>()) {
			this.Setup(objectReference.GetComponent<kCameraOrbit>());
		} else {
			base.Setup(objectReference);
		}
	}
	
	public override void Apply(GameObject objectReference) {
		if (objectReference.GetComponent<kCameraOrbit>()) {
			this.Apply(objectReference.GetComponent<kCameraOrbit>());
		} else {
			base.Apply(objectReference);
		}
	}
	
	/// <summary>
	/// Reads the control-level data through the object's kCameraControl, so a kCameraOrbit without
	/// one would have no component to pass on.
	/// </summary>
	public virtual void Setup (kCameraOrbit cameraOrbit) {
		base.Setup(cameraOrbit.GetComponent<kCameraControl>());
		
		this.animatedTarget = cameraOrbit.animatedTarget;
		
		this.animatedAxes = cameraOrbit.animatedAxes;
		
		this.orbitDamping = cameraOrbit.orbitDamping;
		
		this.orbitMinimumX = cameraOrbit.orbitMinimumX;
		this.orbitMaximumX = cameraOrbit.orbitMaximumX;
		
		this.orbitMinimumY = cameraOrbit.orbitMinimumY;
		this.orbitMaximumY = cameraOrbit.orbitMaximumY;
		
		this.orbitSpeedX = cameraOrbit.orbitSpeedX;
		this.orbitSpeedY = cameraOrbit.orbitSpeedY;
		
		this.orbitZoom = cameraOrbit.orbitZoom;
		
		this.panning = cameraOrbit.panning;
		
		this.panTarget = cameraOrbit.panTarget;
		
		this.panAxes = cameraOrbit.panAxes;
		
		this.panDamping = cameraOrbit.panDamping;
		
		this.panRadius = cameraOrbit.panRadius;
		
		this.panSpeed = cameraOrbit.panSpeed;
		
		this.rotating = cameraOrbit.rotating;
		
		// This is the speed ResetRotationSpeed puts back after a demo.
		this.rotationSpeed = cameraOrbit.rotationSpeed;
		
		this.rotationDirection = cameraOrbit.rotationDirection;
		
		this.rotationGesture = cameraOrbit.rotationGesture;
		
		this.rotationGestureStartSpeed = cameraOrbit.rotationGestureStartSpeed;
		
		this.rotationGestureStopSpeed = cameraOrbit.rotationGestureStopSpeed;
		
		this.zoom = cameraOrbit.zoom;
		
		this.zoomTarget = cameraOrbit.zoomTarget;
		
		this.zoomMethod = cameraOrbit.zoomMethod;
		
		this.zoomDistance = cameraOrbit.zoomDistance;
		
		this.zoomDamping = cameraOrbit.zoomDamping;
		
		this.zoomPositionMinimum = cameraOrbit.zoomPositionMinimum;
		this.zoomPositionMaximum = cameraOrbit.zoomPositionMaximum;
		
		this.zoomFieldOfViewMinimum = cameraOrbit.zoomFieldOfViewMinimum;
		this.zoomFieldOfViewMaximum = cameraOrbit.zoomFieldOfViewMaximum;
		
		this.zoomOrthographicMinimum = cameraOrbit.zoomOrthographicMinimum;
		this.zoomOrthographicMaximum = cameraOrbit.zoomOrthographicMaximum;
		
		this.zoomSpeed = cameraOrbit.zoomSpeed;
	}
	
	/// <summary>
	/// Applies base data before the orbit fields, so these values are the last to be set.
	/// </summary>
	public virtual void Apply (kCameraOrbit cameraOrbit) {
		base.Apply(cameraOrbit.GetComponent<kCameraControl>());
		
		cameraOrbit.animatedTarget = this.animatedTarget;
		
		cameraOrbit.animatedAxes = this.animatedAxes;
		
		cameraOrbit.orbitDamping = this.orbitDamping;
		
		cameraOrbit.orbitMinimumX = this.orbitMinimumX;
		cameraOrbit.orbitMaximumX = this.orbitMaximumX;
		
		cameraOrbit.orbitMinimumY = this.orbitMinimumY;
		cameraOrbit.orbitMaximumY = this.orbitMaximumY;
		
		cameraOrbit.orbitSpeedX = this.orbitSpeedX;
		cameraOrbit.orbitSpeedY = this.orbitSpeedY;
		
		cameraOrbit.orbitZoom = this.orbitZoom;
		
		cameraOrbit.panning = this.panning;
		
		cameraOrbit.panTarget = this.panTarget;
		
		cameraOrbit.panAxes = this.panAxes;
		
		cameraOrbit.panDamping = this.panDamping;
		
		cameraOrbit.panRadius = this.panRadius;
		
		cameraOrbit.panSpeed = this.panSpeed;
		
		cameraOrbit.rotating = this.rotating;
		
		cameraOrbit.rotationSpeed = this.rotationSpeed;
		
		cameraOrbit.rotationDirection = this.rotationDirection;
		
		cameraOrbit.rotationGesture = this.rotationGesture;
		
		cameraOrbit.rotationGestureStartSpeed = this.rotationGestureStartSpeed;
		
		cameraOrbit.rotationGestureStopSpeed = this.rotationGestureStopSpeed;
		
		cameraOrbit.zoom = this.zoom;
		
		cameraOrbit.zoomTarget = this.zoomTarget;
		
		cameraOrbit.zoomMethod = this.zoomMethod;
		
		cameraOrbit.zoomDistance = this.zoomDistance;
		
		cameraOrbit.zoomDamping = this.zoomDamping;
		
		cameraOrbit.zoomPositionMinimum = this.zoomPositionMinimum;
		cameraOrbit.zoomPositionMaximum = this.zoomPositionMaximum;
		
		cameraOrbit.zoomFieldOfViewMinimum = this.zoomFieldOfViewMinimum;
		cameraOrbit.zoomFieldOfViewMaximum = this.zoomFieldOfViewMaximum;
		
		cameraOrbit.zoomOrthographicMinimum = this.zoomOrthographicMinimum;
		cameraOrbit.zoomOrthographicMaximum = this.zoomOrthographicMaximum;
		
		cameraOrbit.zoomSpeed = this.zoomSpeed;
	}
}
