/*
 * Forwards left clicks on a corner camera's on-screen view into that camera's scene. Start finds
 * the matching entry in cornerCameraHandler.cameras and keeps its GUITexture. Each Update checks
 * whether a click landed inside that texture's screen rect; if so it maps the click into the
 * camera's viewport, raycasts, and sends each onClickEvents entry of an enabled
 * ColliderClickHandler that was hit.
 */
using System;
using UnityEngine;
[System.Serializable]
public class CornerCameraColliderClickHandler : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	CommonClickHandler commonClickHandler = new CommonClickHandler();

	public CornerCameraHandler cornerCameraHandler;

	public Camera renderCamera;

	int renderCameraIndex = -1;
	GUITexture cornerCameraGUIText;

	Rect rect;

	bool doRaycast = false;
	Vector2 mouseClickPosition;

	ColliderClickHandler hitColliderClickHandler;
	Ray ray;
	RaycastHit hit;

	public virtual void  Awake(){

		commonClickHandler = new CommonClickHandler();
		commonClickHandler.SetFreeExclude(new FreeExclude[]{FreeExclude.GUIElement});

	}

	public virtual void  Start (){

		// Start needs cameras to hold an entry with this renderCamera; the first match wins.
		for (int i=0; i<cornerCameraHandler.cameras.Length; i++){
			if (cornerCameraHandler.cameras[i].renderCamera == renderCamera){
				renderCameraIndex = i;
				break;
			}
		}
		cornerCameraGUIText = cornerCameraHandler.cameras[renderCameraIndex].renderGUITexture;
	}

	public virtual void  Update (){


		if (! renderCamera.GetComponent<Camera>().enabled){
			return;
		}

		commonClickHandler.Update();



		// Re-read each frame so the test follows layout changes made by UpdateRenderGUITexture.
		rect = cornerCameraGUIText.GetScreenRect();
		if (Input.mousePosition.x >= rect.x && Input.mousePosition.x <= rect.x + rect.width
			    && Input.mousePosition.y >= rect.y && Input.mousePosition.y <= rect.y + rect.height){
			if (commonClickHandler.leftButton.click){
				doRaycast = true;
			}
		}

		commonClickHandler.Reset();


		if (doRaycast){

			// PointToNormalized maps the mouse to 0..1 inside the view rect; e.g. a click at the
			// rect's centre gives (0.5, 0.5), the same spot in the camera's viewport.
			mouseClickPosition = Rect.PointToNormalized(rect, new Vector2(Input.mousePosition.x, Input.mousePosition.y));
			ray = renderCamera.ViewportPointToRay(new Vector3(mouseClickPosition.x, mouseClickPosition.y, 0));

			// The ray has no distance limit and only hits layers in the camera's culling mask.
			if (Physics.Raycast (ray, out hit, float.PositiveInfinity, renderCamera.cullingMask)) {
				hitColliderClickHandler = hit.transform.gameObject.GetComponent<ColliderClickHandler>();
				if (hitColliderClickHandler != null && hitColliderClickHandler.enabled){
					for (int i=0; i<hitColliderClickHandler.onClickEvents.Length; i++){
						hitColliderClickHandler.DoSendMessage(hitColliderClickHandler.onClickEvents[i]);
					}
				}
			}

			doRaycast = false;
		}

	}

}
