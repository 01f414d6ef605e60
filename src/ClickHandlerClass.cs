/*
 * Holds click settings and button-edge state that RigidbodyHandlerOptikai_csalodas.ClickHandler
 * reads and updates each frame.
 */
using UnityEngine;

[System.Serializable]
public class ClickHandlerClass
{	
	public float delay = 0.3f;
	public float distance = 10.0f;
	public bool onMouseBlink = false;
		
	[HideInInspector]
	public Vector2 lastMousePosition;
	public bool buttonDown = false;
	[HideInInspector]
	public bool lastButtonDown = false;
	public bool clicked = false;
}
