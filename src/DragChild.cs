/*
 * Turns mouse input over this object's collider into drag calls on dragParent, but only while
 * ExportManager's static flags allow drag and drop. Update raycasts each frame and tracks
 * mouseState. A press that starts off the collider stays busy until release. A press on a
 * validated collider drags, calling MouseDrag every frame, and release calls MouseExit then
 * MouseUp.
 */
using UnityEngine;

[System.Serializable]
public class DragChild : MonoBehaviour
{
	MouseState mouseState;
	bool validDrag;

	public DragComponent dragParent;

	RaycastHit hit;

	kCameraControl tempCamera;
	Ray ray;

	bool mouseOver;
	bool buttonHold;

	public virtual void Update (){
		if(ExportManager.isDragDropActive == true){
			if(ExportManager.isDragDropAvailable == true || ExportManager.forceEnabled == true){
				tempCamera = k.cameraManager.GetCurrentCamera();
				ray = tempCamera.GetComponent<Camera>().ScreenPointToRay( Input.mousePosition );

				mouseOver = GetComponent<Collider>().Raycast( ray, out hit, 10000);

				buttonHold = Input.GetButton("Fire1");

				if(buttonHold && !mouseOver && mouseState != MouseState.drag){
					mouseState = MouseState.busy;
				}

				if(!buttonHold && mouseState == MouseState.busy){
					mouseState = MouseState.idle;
				}

				if (validDrag && mouseState != MouseState.busy && buttonHold ) {
					// Once dragging, the drag goes on even after the pointer leaves the collider.
					if(mouseOver || mouseState == MouseState.drag){
						mouseState = MouseState.drag;
						dragParent.MouseDrag();
					}
				}

				if(!buttonHold && mouseState == MouseState.drag){
					dragParent.MouseExit();
					dragParent.MouseUp();
					mouseState = MouseState.idle;
				}
			}
		}
	}

	public virtual void OnMouseEnter(){
		if(ExportManager.isDragDropActive == true){
			if(ExportManager.isDragDropAvailable == true || ExportManager.forceEnabled == true){
				if( mouseState == MouseState.idle && ClearDrag() ){
					dragParent.Highlight();
					validDrag = true;
				}
			}
		}
	}

	public virtual void OnMouseExit(){
		if(ExportManager.isDragDropActive == true){
			if(ExportManager.isDragDropAvailable == true || ExportManager.forceEnabled == true){
				// Leaving the collider mid-drag keeps the highlight; the release in Update clears
				// it.
				if(mouseState != MouseState.drag){
					dragParent.MouseExit();
					validDrag = false;
				}
			}
		}
	}

	public virtual void OnMouseOver(){
		if(ExportManager.isDragDropActive == true){
			if(ExportManager.isDragDropAvailable == true || ExportManager.forceEnabled == true){

				if( mouseState == MouseState.idle && ClearDrag() ){
					dragParent.Highlight();
					validDrag = true;
				}
			}
		}
	}

	/// <summary>
	/// True only when no active DragComponent has highlighted set; once Highlight runs this turns
	/// false, so later OnMouseOver calls don't highlight again.
	/// </summary>
	public virtual bool ClearDrag(){

		DragComponent[] drags = FindObjectsOfType<DragComponent>();

		bool clear = true;

		foreach(DragComponent drag in drags){

			if(drag.highlighted == true){
				clear = false;
			}
		}

		return clear;
	}

}
