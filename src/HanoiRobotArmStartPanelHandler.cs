/*
 * Runs a start panel where a rotary handle picks a disk count and a button starts the handler with
 * that count. In play mode, UpdateInput raycasts from the mouse through the active camera each
 * frame, starts a handle drag when a press lands on the handle, and sends button clicks to
 * PushStartButton. Update then clamps the handle to 0 to 180 degrees and snaps it to the nearest
 * of thirteen angles to derive the disk count. It also scrubs two display animations to match and
 * sends the handler to StandBy whenever the value changes.
 */
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
[ExecuteInEditMode]
public class HanoiRobotArmStartPanelHandler : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	public AudioSource pushSound = null;

	public Animation pushAnim = null;
	
	public Collider buttonCollider = null;

	public Collider hitPlaneCollider = null;

	public Transform numberHandleRotationDummy = null;

	public Transform numberHandleRotationFollow = null;
	
	public Transform numberHandle = null;

	public Collider numberHandleCollider = null;
	
	public HanoiRobotArmHandler handler = null;
	
	[Range(0, 1)]
	public float numbersDisplayProgress = 0;
	
	public Animation numbersDisplayAnimation = null;
	
	public Animation barDisplayAnimation = null;
	
	protected float lastNumbersDisplayProgress = 0;
	
	protected CommonClickHandler commonClickHandler  = null;

	protected int handleRotationSegmentCount = 12;
	
	protected float[] handleRotationSegments = new float[0];

	protected float handleRotationSegment = 0;
	
	protected int diskCount = 0;
	
	private Vector3 tempVec3 = Vector3.zero;
	
	private bool lastButtonDown = false;
	
	private Vector3 dragFrom;
	
	private bool dragFromHandle = false;

	private kCameraControl activeCamera = null;

	private RaycastHit[] hits = null;
	
	private float minDistance = 0;
	
	private int minIndex = -1;
	
	private int hitPlaneIndex = -1;

	public virtual void Awake()
	{
		commonClickHandler = new CommonClickHandler(10.0f, 0.025f);
	}
	
	public virtual void Start()
	{
		lastNumbersDisplayProgress = numbersDisplayProgress;
	}
	
	public virtual int GetDiskCount()
	{
		return diskCount;
	}
	
	public virtual void UpdateHandleRotationSegments()
	{
		int i = 0;
		float distanceCurrent = 0;
		
		// Built once, on first use: 0, then twelve steps of 180/12 = 15 degrees, ending at 180.
		if(handleRotationSegments.Length == 0)
		{
			handleRotationSegments = new float[0];
			handleRotationSegments = handleRotationSegments.Concat(new float[]{0}).ToArray();
			
			handleRotationSegment = 0;
			
			for(i = 0; i < handleRotationSegmentCount; ++i)
			{
				handleRotationSegment += 180f / handleRotationSegmentCount;
				
				handleRotationSegments = handleRotationSegments.Concat(new float[]{(handleRotationSegment)}).ToArray();
			}
		}
		
		int minIndex = -1;
		float minDistance = Mathf.Infinity;

		for(i = 0; i < handleRotationSegments.Length; ++i)
		{
			// Nearest angle by absolute difference: 37 degrees is 7 from 30 and 8 from 45, so it
			// snaps to 30, index 2, disk count 3.
			distanceCurrent = Mathf.Abs(numberHandle.localEulerAngles.y - handleRotationSegments[i]);
			if(distanceCurrent < minDistance)
			{
				minDistance = distanceCurrent;
				minIndex = i;
			}
		}
		
		if(minIndex > -1)
		{
			tempVec3 = numberHandle.localEulerAngles;
			tempVec3.y = handleRotationSegments[minIndex];
			numberHandle.localEulerAngles = tempVec3;
			
			diskCount = minIndex + 1;
		}
	}
	
	public virtual void Update()
	{
		if(Application.isPlaying)
		{
			UpdateInput();

			if(numberHandle != null)
			{
				tempVec3 = numberHandle.localEulerAngles;
				
				if(numberHandle.localEulerAngles.y < 0) 
				{ 
					tempVec3.y = 0;  
				}
				
				// Angles past 180 are folded back. Above 270 counts as an overshoot below 0 and
				// becomes 0; the rest becomes 180.
				if(numberHandle.localEulerAngles.y > 180)
				{
					if(numberHandle.localEulerAngles.y > 270)
					{
						tempVec3.y = 0;
					}
					else
					{
						tempVec3.y = 180;
					}
				}
				
				numberHandle.localEulerAngles = tempVec3;
				
				UpdateHandleRotationSegments();
				
				// Progress runs from 0 to 1 across the handle range; 90 degrees gives 0.5.
				numbersDisplayProgress = numberHandle.localEulerAngles.y / 180;
			}
			
			if(numbersDisplayAnimation != null)
			{
				// Speed zero freezes the clip, so setting its time scrubs it to the handle
				// position.
				numbersDisplayAnimation[numbersDisplayAnimation.clip.name].enabled = true;
				numbersDisplayAnimation[numbersDisplayAnimation.clip.name].speed = 0;
				numbersDisplayAnimation[numbersDisplayAnimation.clip.name].time = numbersDisplayProgress * numbersDisplayAnimation[numbersDisplayAnimation.clip.name].length;
			}
			
			if(barDisplayAnimation != null)
			{
				barDisplayAnimation[barDisplayAnimation.clip.name].enabled = true;
				barDisplayAnimation[barDisplayAnimation.clip.name].speed = 0;
				barDisplayAnimation[barDisplayAnimation.clip.name].time = numbersDisplayProgress * barDisplayAnimation[barDisplayAnimation.clip.name].length;
			}
			
			// Any change of selection sends the handler to StandBy.
			if(numbersDisplayProgress != lastNumbersDisplayProgress)
			{
				handler.SetState(HanoiRobotArmHandlerState.StandBy);
				 lastNumbersDisplayProgress = numbersDisplayProgress;
			}
		}
    }
	
	public virtual void UpdateInput()
	{
		int i = 0;
		
		commonClickHandler.Update();
		
		activeCamera = k.cameraManager.GetCurrentCamera();
		
		if(!commonClickHandler.leftButton.buttonDown)
		{
			activeCamera.freezed = false;
		}
		
		if(numberHandleRotationDummy != null && numberHandle != null)
		{
			numberHandleRotationDummy.position = numberHandle.position;
		}
		
		// A disabled collider is not hit, so the handle can be the nearest hit only while the
		// button is held.
		numberHandleCollider.enabled = commonClickHandler.leftButton.buttonDown;
		
		hits = Physics.RaycastAll(activeCamera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), Mathf.Infinity, activeCamera.GetComponent<Camera>().cullingMask); 
      
		minDistance = Mathf.Infinity; 
		minIndex = -1; 
		hitPlaneIndex = -1; 
		for(i = 0; i < hits.Length; ++i)
		{
			if (hits[i].collider)
			{
				if(hits[i].collider == hitPlaneCollider)
				{
					hitPlaneIndex = i;
				}
				
				if(hits[i].distance < minDistance)
				{
					minDistance = hits[i].distance; 
					minIndex = i;
				}
			}
		} 

		// While dragging, the handle copies the follow transform's rotation but keeps only its
		// local yaw.
		if(dragFromHandle && commonClickHandler.leftButton.buttonDown && numberHandleRotationFollow.parent == numberHandleRotationDummy)
		{
			numberHandle.rotation = numberHandleRotationFollow.rotation;
			
			tempVec3 = numberHandle.localEulerAngles;
			tempVec3.x = 0;
			tempVec3.z = 0;
			numberHandle.localEulerAngles = tempVec3;
		}
		
		if(hitPlaneIndex > -1 && hitPlaneIndex < hits.Length)
		{
			if(numberHandleRotationDummy != null)
			{
				// The dummy turns to face the mouse's point on the hit plane, and the follow
				// transform, when parented to it, turns along with it.
				numberHandleRotationDummy.transform.rotation = Quaternion.LookRotation(hits[hitPlaneIndex].point - numberHandle.position, numberHandle.up);
			}
			
			// This re-runs every frame while the button was up last frame, recording the drag
			// start and whether the handle was the nearest hit.
			if(!lastButtonDown)
			{
				
				dragFrom = hits[hitPlaneIndex].point;
				
				if(hits[minIndex].collider == numberHandleCollider)
				{
					SetDragFromHandle(true);
				}
				else
				{
					SetDragFromHandle(false);
				}
			}
			
			Debug.DrawLine(dragFrom, hits[hitPlaneIndex].point, Color.red);
			
			// The camera stays frozen only during a handle drag; it is released on the next frame
			// the button is up.
			activeCamera.freezed = dragFromHandle;
		}
		
		if(!commonClickHandler.leftButton.buttonDown)
		{
			SetDragFromHandle(false);
		}
		
		lastButtonDown = commonClickHandler.leftButton.buttonDown;
		
		// Start button clicks are ignored while the handler reports a transition.
		if(minIndex > -1 && commonClickHandler.leftButton.click)
		{
			if(hits[minIndex].collider == buttonCollider)
			{
				if(!handler.TransitionInPorgress())
				{
					StartCoroutine(PushStartButton());
				}
			}
		}
		
		commonClickHandler.Reset();
	}

	public virtual IEnumerator PushStartButton()
	{
		if(pushSound != null)
		{
			pushSound.Play();
		}
		
		if(pushAnim != null)
		{
			pushAnim.Play();
		}
		
		// A quarter-second pause separates the press feedback from the handler change.
		yield return new WaitForSeconds(0.25f);

		if(handler != null)
		{
			// The same count resets the rods; a new count is assigned instead. Either way the
			// handler then goes to In.
			if(handler.diskCount == diskCount)
			{
				handler.ResetRods();
			}
			else
			{
				handler.diskCount = diskCount;
			}
			
			handler.SetState(HanoiRobotArmHandlerState.In);
		}
     }
	
	public virtual void SetDragFromHandle(bool _dragFromHandle)
	{
		// Only a change of drag state moves the follow transform. Starting a drag aligns it with
		// the handle and parents it to the dummy; ending one returns it under this panel.
		if(dragFromHandle != _dragFromHandle)
		{
			if(_dragFromHandle)
			{
				if(numberHandleRotationFollow != null)
				{
					numberHandleRotationFollow.position = numberHandle.position; 
					
					numberHandleRotationFollow.rotation = numberHandle.rotation; 
					
					numberHandleRotationFollow.parent = numberHandleRotationDummy;
				}
			}
			
			if(!_dragFromHandle)
			{
				if(numberHandleRotationFollow != null)
				{
					numberHandleRotationFollow.parent = transform;
				}
			}
		}
		
		dragFromHandle = _dragFromHandle;
	}
}
