using UnityEngine;

/// <summary>
/// Snapshot of Camera settings on top of transform data.
/// </summary>
[System.Serializable]
public class SerializableCameraData : SerializableTransformData {
	public Color backgroundColor;
	public CameraClearFlags clearFlags;
	public int cullingMask;
	public float depth;
	public float nearClipPlane;
	public float farClipPlane;
	public float fieldOfView;
	public bool hdr;
	public bool orthographic;
	public float orthographicSize;
	
	/// <summary>
	/// Objects without a Camera fall back to transform data only.
	/// </summary>
	public override void Setup(GameObject objectReference) {
		if (objectReference.GetComponent<Camera>()) {
			this.Setup(objectReference.GetComponent<Camera>());
		} else {
			base.Setup(objectReference);
		}
	}
	
	public override void Apply(GameObject objectReference) {
		if (objectReference.GetComponent<Camera>()) {
			this.Apply(objectReference.GetComponent<Camera>());
		} else {
			base.Apply(objectReference);
		}
	}
	
	public virtual void Setup (Camera cam) {
		base.Setup(cam.gameObject);
		
		this.backgroundColor = cam.backgroundColor;
		this.clearFlags = cam.clearFlags;
		this.cullingMask = cam.cullingMask;
		this.depth = cam.depth;
		this.nearClipPlane = cam.nearClipPlane;
		this.farClipPlane = cam.farClipPlane;
		this.fieldOfView = cam.fieldOfView;
		// Stored under the name hdr but mapped to allowHDR both ways.
		this.hdr = cam.allowHDR;
		this.orthographic = cam.orthographic;
		this.orthographicSize = cam.orthographicSize;
	}
	
	public virtual void Apply (Camera cam) {
		base.Apply(cam.gameObject);
		
		cam.backgroundColor = this.backgroundColor;
		cam.clearFlags = this.clearFlags;
		cam.cullingMask = this.cullingMask;
		cam.depth = this.depth;
		cam.nearClipPlane = this.nearClipPlane;
		cam.farClipPlane = this.farClipPlane;
		cam.fieldOfView = this.fieldOfView;
		cam.allowHDR = this.hdr;
		cam.orthographic = this.orthographic;
		cam.orthographicSize = this.orthographicSize;
	}
}
