/*
 * Forwards left clicks on this object to the scene's LogicKifesto, but only while that logic is
 * active and the occlusion flag is set. Awake finds the logic, builds a click handler and clears
 * isTrigger on any MeshCollider. Update polls the click handler each frame and calls DoClick only
 * while the hover flag set by the OnMouse callbacks is true.
 */
using UnityEngine;

[System.Serializable]
public class ClickHandlerKifesto : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
	public bool occlusion = false;
	protected bool mouseOver = false;
	protected LogicKifesto logic;
	protected CommonClickHandler commonClickHandler;
	//mesh collider
	protected MeshCollider tempMeshCollider = null;
	public virtual void Awake (){
		logic = FindObjectOfType<LogicKifesto>();
		commonClickHandler = new CommonClickHandler(10.0f, 0.025f);
		tempMeshCollider = gameObject.GetComponent<MeshCollider>();
		// A non-convex collider is made convex only long enough to clear isTrigger, then set back,
		// so it keeps its exact mesh shape.
		if (tempMeshCollider != null) {
			if (!tempMeshCollider.convex) {
				tempMeshCollider.convex = true;
				tempMeshCollider.isTrigger = false;
				tempMeshCollider.convex = false;
			} else {
				tempMeshCollider.isTrigger = false;
			}
		}
	}
	public virtual void Update (){
		commonClickHandler.Update();
		if (commonClickHandler.leftButton.click && mouseOver) {
			DoClick();
		}
		// Reset runs every frame, so a click that arrives while the mouse is elsewhere is dropped,
		// not kept.
		commonClickHandler.Reset();
	}
	public virtual void DoClick (){
		if (logic && logic.IsActive() && occlusion) {
			//OCCLUSION
			logic.ObjectClick(gameObject);
			Debug.Log(gameObject.name);
		} else {
			// When the click is not forwarded, this logs the values of the three conditions that
			// blocked it.
			Debug.Log(gameObject.name+" - "+logic+" - "+(logic && logic.IsActive())+" - "+occlusion+" ");
		}
	}
	//NOTE: MeshCollider settings: Convex = true/Istrigger = false - exe error
	//			            	vs : Convex = false/Istrigger = true - only editor error
	public virtual void OnMouseEnter (){
		mouseOver = true;
	}
	public virtual void OnMouseOver (){
		mouseOver = true;
	}
	public virtual void OnMouseExit (){
		mouseOver = false;
	}
}
