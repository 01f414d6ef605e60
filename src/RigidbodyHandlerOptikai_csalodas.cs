/*
 * Moves a group of rigidbodies between a frozen state and free fall. Play enables gravity and
 * physics, Stop freezes them, and Reset freezes them and moves each to its matching entry in
 * originalPositions. These actions come from inspector flags handled in Update, from Control's
 * parameter array, or from a click on an object named "Sphere", which resets and replays. The
 * click check keeps its state in clickHandler and raycasts from the current camera given by
 * k.cameraManager.
 */
using UnityEngine;
using System;

[System.Serializable()]
public class RigidbodyHandlerOptikai_csalodas : MonoBehaviour
{	
	[HideInInspector]
	public string additionalProperties;
	
	public Animation anim;
	/// <summary>
	/// Paired by index with rigidbodyObjects, so it must be at least as long.
	/// </summary>
	public Transform[] originalPositions;
	public ClickHandlerClass clickHandler = new ClickHandlerClass();
	public Rigidbody[] rigidbodyObjects;
	
	public bool play = false;
	public bool stop = false;
	public bool reset = false;
	
	public virtual void Play ()
	{
		for (int i=0; i<rigidbodyObjects.Length; i++)
		{
			rigidbodyObjects[i].useGravity = true;
			rigidbodyObjects[i].isKinematic = false;
		}
	}
	
	public virtual void Reset ()
	{
		for (int i=0; i<rigidbodyObjects.Length; i++)
		{
			rigidbodyObjects[i].isKinematic = true;
			rigidbodyObjects[i].useGravity = false;
			
			rigidbodyObjects[i].transform.position = originalPositions[i].position;
		}
	}
	
	public virtual void Stop ()
	{
		for (int i=0; i<rigidbodyObjects.Length; i++)
		{
			rigidbodyObjects[i].isKinematic = true;
			rigidbodyObjects[i].useGravity = false;
		}
	}
	
	/// <summary>
	/// Reads three values in the order play, reset, stop, but runs them as stop, reset, play, so
	/// with all three true the bodies end up falling from their original positions.
	/// </summary>
	public virtual void Control (object[] _params)
	{
		bool _play = Convert.ToBoolean ( _params[0] );
		bool _reset = Convert.ToBoolean ( _params[1] );
		bool _stop = Convert.ToBoolean ( _params[2] );
		
		if (_stop)
		{
			Stop();
		}
		
		if (_reset)
		{
			Reset();
		}
		
		if (_play )
		{
			Play();
		}
	}
	
	/// <summary>
	/// Each flag is cleared after its action so the action runs once per set; flags set in the same
	/// frame run in the order play, stop, reset.
	/// </summary>
	public virtual void Update()
	{
		if (play)
		{
			Play();
			play = false;
		}
		
		if (stop)
		{
			Stop();
			stop = false;
		}
		
		if (reset)
		{
			Reset();
			reset = false;
		}
		
		ClickHandler();
	}
	
	public virtual void ClickHandler()
	{
		RaycastHit hit = new RaycastHit();
		float currentTime = 0.0f;
		
		clickHandler.buttonDown = Input.GetButton("Fire1");

		Camera _camera = k.cameraManager.GetCurrentCamera().GetComponent<Camera>();
		// The raycast and click test are skipped when the current camera object has no Camera
		// component.
		if (_camera)
		{	
			bool raycastResult = Physics.Raycast (_camera.ScreenPointToRay (Input.mousePosition), out hit, Mathf.Infinity);
			if (clickHandler.buttonDown!=clickHandler.lastButtonDown)
			{
				if (clickHandler.buttonDown)
				{
					clickHandler.lastMousePosition = Input.mousePosition;
					clickHandler.clicked = true;
					
					currentTime = Time.time;
					Vector2.Distance (Input.mousePosition, clickHandler.lastMousePosition);
				}
				
				clickHandler.lastButtonDown = clickHandler.buttonDown;
				// Only a release can pass the test below. On the press frame currentTime equals
				// Time.time, so the elapsed check fails. On release currentTime is 0, so the check
				// just needs Time.time above delay. d is how far the mouse moved since the press:
				// a release 4 pixels away passes with the default distance of 10.
				float d = Vector2.Distance(Input.mousePosition, clickHandler.lastMousePosition);
				if ( raycastResult && d<clickHandler.distance && Time.time-currentTime > clickHandler.delay && clickHandler.clicked )
				{
					if ( hit.collider.gameObject.name == "Sphere" )
					{
						Reset();
						Play();
					}
					
					// clicked stays set when the release hits nothing or moved too far; the next
					// press sets it again anyway.
					clickHandler.clicked = false;
				}
			}
			
			if (clickHandler.onMouseBlink)
			{
			}
		}
	}
}
