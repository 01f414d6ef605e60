using UnityEngine;

/// <summary>
/// Snapshot of kCameraControl settings on top of the camera and transform data.
/// </summary>
[System.Serializable]
public class SerializableCameraControlData : SerializableCameraData {
	public AnaglyphStruct anaglyphSettings = new AnaglyphStruct();
	public Texture2D backgroundTexture = null;
	public bool customChange = false;
	public bool freezed = false;
	public Color fadingColor = Color.black;
	public FadingMethod fadingMethod;
	public float fadingSpeed = 1.0f;
	public Texture2D fadingTexture = null;
	public FlyingInterpolation flyingInterpolation;
	public FlyingMethod flyingMethod = FlyingMethod.LookAtTarget;
	public bool flyingReversed = false;
	public float flyingSpeed = 10.0f;
	public FlyingThresholdStruct flyingThreshold = new FlyingThresholdStruct();
	public FogStruct fogSettings = new FogStruct();
	public bool resetOnChange = true;
	public float shadowDistance = 300.0f;
	public Transform target = null;
	public bool looksAtTargetInEditorMode = true;
	
	/// <summary>
	/// Falls back to camera-only data when the object has no kCameraControl, leaving these fields
	/// unchanged.
	/// </summary>
	public override void Setup(GameObject objectReference) {
		if (objectReference.GetComponent<kCameraControl>()) {
			this.Setup(objectReference.GetComponent<kCameraControl>());
		} else {
			base.Setup(objectReference);
		}
	}
	
	public override void Apply(GameObject objectReference) {
		if (objectReference.GetComponent<kCameraControl>()) {
			this.Apply(objectReference.GetComponent<kCameraControl>());
		} else {
			base.Apply(objectReference);
		}
	}
	
	/// <summary>
	/// Struct-typed settings are copied by value, while textures and target keep references to the
	/// same objects.
	/// </summary>
	public virtual void Setup (kCameraControl cameraControl) {
		base.Setup(cameraControl.gameObject);
		
		this.anaglyphSettings = cameraControl.anaglyphSettings;
		
		this.backgroundTexture = cameraControl.backgroundTexture;
		
		this.customChange = cameraControl.customChange;
		
		this.freezed = cameraControl.freezed;
		
		this.fadingColor = cameraControl.fadingColor;
		
		this.fadingMethod = cameraControl.fadingMethod;
		
		this.fadingSpeed = cameraControl.fadingSpeed;
		
		this.fadingTexture = cameraControl.fadingTexture;
		
		this.flyingInterpolation = cameraControl.flyingInterpolation;
		
		this.flyingMethod = cameraControl.flyingMethod;
		
		this.flyingReversed = cameraControl.flyingReversed;
		
		this.flyingSpeed = cameraControl.flyingSpeed;
		
		this.flyingThreshold = cameraControl.flyingThreshold;
		
		this.fogSettings = cameraControl.fogSettings;
		
		this.resetOnChange = cameraControl.resetOnChange;
		
		this.shadowDistance = cameraControl.shadowDistance;
		
		this.target = cameraControl.target;
		
		this.looksAtTargetInEditorMode = cameraControl.looksAtTargetInEditorMode;
	}
	
	/// <summary>
	/// Restores camera and transform data first, then overwrites the control settings.
	/// </summary>
	public virtual void Apply (kCameraControl cameraControl) {
		base.Apply(cameraControl.gameObject);
		
		cameraControl.anaglyphSettings = this.anaglyphSettings;
		
		cameraControl.backgroundTexture = this.backgroundTexture;
		
		cameraControl.customChange = this.customChange;
		
		cameraControl.freezed = this.freezed;
		
		cameraControl.fadingColor = this.fadingColor;
		
		cameraControl.fadingMethod = this.fadingMethod;
		
		cameraControl.fadingSpeed = this.fadingSpeed;
		
		cameraControl.fadingTexture = this.fadingTexture;
		
		cameraControl.flyingInterpolation = this.flyingInterpolation;
		
		cameraControl.flyingMethod = this.flyingMethod;
		
		cameraControl.flyingReversed = this.flyingReversed;
		
		cameraControl.flyingSpeed = this.flyingSpeed;
		
		cameraControl.flyingThreshold = this.flyingThreshold;
		
		cameraControl.fogSettings = this.fogSettings;
		
		cameraControl.resetOnChange = this.resetOnChange;
		
		cameraControl.shadowDistance = this.shadowDistance;
		
		cameraControl.target = this.target;
		
		cameraControl.looksAtTargetInEditorMode = this.looksAtTargetInEditorMode;
	}
}
