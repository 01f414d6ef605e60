/*
 * Serializable holder for click state: button flags, click time, last mouse position, and the hit
 * object and collider.
 */
using UnityEngine;
using System;

[Serializable]
public class CarGameClickHandlerClass
{
	public float delay;
	public float distance;
	public GameObject clickedObject;
	public bool mouseOver;
	public bool clicked;
	public bool clickRelease;
	public bool buttonDown;
	public bool lastButtonDown;
	public float clickTime;
	public Vector2 lastMousePosition;
	public Collider hitCollider;
}
