/*
 * Measures pointer movement between two samples, StoreOldAxes and then StoreNewAxes, as a per-axis
 * change in magnitude. When both cameras are set, the mouse is first mapped through inputCamera
 * into the world and back to screen space through modifiedInputCamera.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Base Classes/ModifiedInput")]
public class kModifiedInput : kAsset {
	protected Camera inputCamera;
	protected Camera modifiedInputCamera;
	
	protected Vector3 newAxes = Vector3.zero;
	protected Vector3 oldAxes = Vector3.zero;
	
	protected virtual void ResetInputAxes() {
		oldAxes = Vector3.zero;
		newAxes = Vector3.zero;
	}
	
	protected virtual float GetInputAxisX() {
		// Example: old x 300 and new x 280 give 20. Mouse positions are usually non-negative, so
		// this is old minus new.
		return Mathf.Abs(oldAxes.x) - Mathf.Abs(newAxes.x);
	}
	
	protected virtual float GetInputAxisY() {
		return Mathf.Abs(oldAxes.y) - Mathf.Abs(newAxes.y);
	}
	
	protected virtual Vector2 GetInputAxes() {
		return new Vector2(GetInputAxisX(), GetInputAxisY());
	}
	
	protected Vector3 worldPoint;
	protected Vector3 screenPoint;
	
	protected virtual void StoreOldAxes() {
		if (modifiedInputCamera != null && inputCamera != null) {
			oldAxes = GetProjectedMousePosition();
		}
		else {
			oldAxes = Input.mousePosition;
		}
	}
	
	protected virtual void StoreNewAxes() {
		if (modifiedInputCamera != null && inputCamera != null) {
			newAxes = GetProjectedMousePosition();
		}
		else {
			newAxes = Input.mousePosition;
		}
	}
	
	protected virtual Vector2 GetProjectedMousePosition() {
		// Position and field of view are copied first, so the two projections differ only in the
		// other camera settings, such as rotation.
		modifiedInputCamera.transform.position = inputCamera.transform.position;
		modifiedInputCamera.fieldOfView = inputCamera.fieldOfView;
		// The mouse is projected onto inputCamera's near clip plane before re-projection.
		worldPoint = inputCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, inputCamera.nearClipPlane));
		screenPoint = modifiedInputCamera.WorldToScreenPoint(worldPoint);
		return new Vector2(screenPoint.x, screenPoint.y);
	}
	
	public virtual void SetInputCameras(Camera _inputCamera, Camera _modifiedInputCamera){
		inputCamera 			= _inputCamera;
		modifiedInputCamera 	= _modifiedInputCamera;
	}
}
