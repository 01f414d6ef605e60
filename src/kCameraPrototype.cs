/*
 * Unity camera component that leaves setup, reset and enabling to its base class and adds a
 * per-frame input update.
 */
using UnityEngine;

[System.Serializable]
[UnityEngine.AddComponentMenu("Teltatix Assets NG/Cameras/CameraPrototype")]
public class kCameraPrototype : kCameraControl {
	public override void Awake() {
		base.Awake();
	}
	
	public override void Start() {
		base.Start();
	}
	
	public virtual void LateUpdate() {
		// Runs once per frame after every Update call, storing the axes before and after the
		// input-transform update.
		StoreOldAxes();
		UpdateCameraInputTransform();
		StoreNewAxes();
	}
	
	public override void ResetCamera() {
		base.ResetCamera();
	}
	
	public override void SetEnabled(bool _enabled) {
		base.SetEnabled(_enabled);
	}
}
