/*
 * Serializable holder of click settings and state: a delay, a distance, current and previous
 * button flags, the last mouse position and the clicked object.
 */
using UnityEngine;

[System.Serializable] public class ShapeGameClickHandlerClass {
	public float delay = 0.3f;
	public float distance = 10;
	public bool onMouseBlink = false;
	/// <summary>
	/// Hidden from the Inspector but still serialized.
	/// </summary>
	[HideInInspector] public float clickTime;
	public bool buttonDown = false;
	[HideInInspector] public bool lastButtonDown = false;
	[HideInInspector] public Vector2 lastMousePosition;
	public bool clicked;
	public bool clickEnd = false;
	public GameObject clickedObject = null;
}
