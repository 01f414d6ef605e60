/*
 * Turns a short, still press on this object into a click for the scene's LogicAlakzatokKirakasa.
 * OnMouseDown records the time and position, OnMouseExit cancels, and OnMouseUp checks how far the
 * pointer moved and how long the press lasted before DoClick forwards the object.
 */
using UnityEngine;
#pragma warning disable 1591

[System.Serializable]
public class CubeHandlerAlakzatokKirakasa : MonoBehaviour {
	[HideInInspector] public string additionalProperties;
	public float delay = 0.3f;
	public float distance = 10;
	private bool clicked;
	private float clickTime;
	public bool occlusion = true;
	private Vector2 lastMousePosition = Vector2.zero;

	private LogicAlakzatokKirakasa logic;

	public virtual void Awake () {
		logic = FindObjectOfType<LogicAlakzatokKirakasa>();
	}

	public virtual void DoClick () {
		if(logic) {
			logic.CubeClick(gameObject);
		}
	}

	public virtual void OnMouseDown () {
		// A press counts only when occlusion is on and the input reports both mouse and touch as
		// free.
		if(occlusion && k.input.IsMouseFree() && k.input.IsTouchFree()) {
			lastMousePosition = Input.mousePosition;
			clicked = true;
			clickTime = Time.time;

		} else {
			clicked = false;
		}
	}

	public virtual void OnMouseExit () {
		clicked = false;
	}

	public virtual void OnMouseUp () {
		if(clicked) {
			//End-start = move vector
			float mouseMoved = Vector2.Distance(Input.mousePosition, lastMousePosition);
			// With distance 10, a pointer that moved 12 pixels cancels the click.
			if(mouseMoved >= distance) {
				clicked = false;
				return;
			}
			// The press must also last longer than delay; with 0.3, a release at 0.2 seconds does
			// nothing.
			if(mouseMoved < distance && (Time.time - clickTime) > delay) {
				clicked = false;
				Input.ResetInputAxes();
				DoClick();
			}
		}
	}
}
