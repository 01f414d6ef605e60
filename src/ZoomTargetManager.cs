/*
 * Moves this object's transform, which is the zoom target of an orbit camera, to the world point
 * under the pointer when a zoom starts after the pointer has moved. Start finds the kCameraOrbit
 * whose zoomTarget is this transform and registers this object for zoom callbacks. OnZoom and
 * DoZoom only arm a flag. Update, while that camera is enabled, tracks pointer speed, projects the
 * pointer at the current target depth, and applies any armed move before clamping the pan.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ZoomTargetManager:MonoBehaviour {
	[HideInInspector] 
	public string additionalProperties;
	kCameraOrbit cameraOrbit;
	Vector3 mousePosition;
	float targetDistance;
	Vector3 targetWorldPoint;
	Touch touch0, touch1;
	float zoomTimeout;
	float zoomTimeoutDelay = 0.2f;

	float mouseSpeed;
	float mouseSpeedLimit = 1f;
	bool moveTarget;

	bool freeInput;

	bool mouseMoved = false;

	public virtual void Start() 
	{
		// cameraOrbit stays null unless some camera's orbit targets this transform, and in that
		// case Update does nothing.
		for (int i = 0; i < k.cameraManager.cameras.Length; i++) {
			cameraOrbit = k.cameraManager.cameras[i].gameObject.GetComponent<kCameraOrbit>();
			if( cameraOrbit!=null ){
				if( cameraOrbit.zoomTarget == transform ){
					break;
				}else{
					cameraOrbit=null;
				}
			}
		}

		if( cameraOrbit!=null ){
			cameraOrbit.SetDoZoomCallbackObject(gameObject);
		}
	}
	public virtual void OnZoom(object[] _params)
	{
		// Convert.ToSingle accepts any boxed numeric type, but fewer than two entries throws.
		float yAxis = Convert.ToSingle(_params[0]);
		float multiplier = Convert.ToSingle(_params[1]);
		DoZoom(yAxis , multiplier);
	}
	
	public virtual void DoZoom(float yAxis , float multiplier)
	{
		// A move is armed only on the first zoom call after 0.2 s without zoom calls, and only if
		// the pointer has moved. Each call restarts that window, so steady zooming does not keep
		// moving the target.
		if(zoomTimeout <= 0 &&  mouseMoved){
			moveTarget = true;
			mouseMoved = false;
		}
		zoomTimeout = zoomTimeoutDelay;
	}
	public virtual void Update() 
	{
		if(cameraOrbit != null && cameraOrbit.IsEnabled() ){
			zoomTimeout -= Time.deltaTime;
			if(cameraOrbit.target!= null)
			{
				targetDistance = Vector3.Distance(cameraOrbit.transform.position , cameraOrbit.target.position);
			}
			// Half the summed x and y pixel change since the last frame. For example, 3 px in x
			// and 1 px in y gives 2, which exceeds the limit of 1.
			mouseSpeed = (Mathf.Abs(mousePosition.x - Input.mousePosition.x) + Mathf.Abs(mousePosition.y - Input.mousePosition.y)) * 0.5f;
			mousePosition = Input.mousePosition;

			if(mouseSpeed > mouseSpeedLimit){
				mouseMoved = true;
			}
			
			freeInput = k.input.IsTouchFree(new FreeExclude[3]{FreeExclude.GUIElement, FreeExclude.Text2D, FreeExclude.Text3D}) && !k.input.IsTouchOverGUI();
				
			if(Input.touchCount > 0){
				touch0 = Input.GetTouch(0);
				mousePosition = touch0.position;
			}
			if(Input.touchCount > 1){
				touch1 = Input.GetTouch(1);
				// With two touches the midpoint between them is used.
				mousePosition = Vector3.Lerp(touch1.position , touch0.position , 0.5f);
			}
			// Depth is set to the camera-to-target distance so the projected point lies at the
			// target's depth.
			mousePosition.z = targetDistance;
			targetWorldPoint = cameraOrbit.GetComponent<Camera>().ScreenToWorldPoint(mousePosition);
			if(moveTarget){
				transform.position = targetWorldPoint;
				cameraOrbit.ClampPan(transform);
				moveTarget = false;
			}
		}
	}
}
