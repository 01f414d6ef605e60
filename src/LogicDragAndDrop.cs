/*
 * Runs a drag-and-drop quiz in a 3D scene. Each active frame it raycasts from the current camera
 * through the mouse and sorts the hits into the nearest hit on the hit plane layer and the nearest
 * hit on anything else. It then turns CommonClickHandler clicks and drags into selecting,
 * deselecting and moving DragAndDropClick items across that plane. UpdateSelectedItem compares the
 * selected item's screen position with its projected original position. Once the item is close
 * enough, it is accepted on release or after a short delay, marked Correct, and DoRight is called.
 * Starting a round picks random items, spreads them over the bounds, and fills windowQuiz with
 * question text from XML nodes; start and exit wait for camera transitions.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


//	LogicDragAndDrop : Logic 
// ---------------------------------------

[System.Serializable]
public class LogicDragAndDrop : Logic 
{
	#region properties
	// public properties
	public LogicDragAndDropSettings settings = new LogicDragAndDropSettings();
	/// <summary>
	/// Handed to logicControl on enter; the feedback component also reads it from here.
	/// </summary>
	public WindowQuiz windowQuiz;
	
	// protected properties
	protected LogicDragAndDropSelectionState selectionState;
	/// <summary>
	/// Every click object this logic controls, filled by SetDragAndDropHierarchy or
	/// CreateReferences. randomItems holds the subset used in the current round.
	/// </summary>
	protected DragAndDropClick[] items = new DragAndDropClick[0];
	protected DragAndDropClick[] randomItems = new DragAndDropClick[0];
	/// <summary>
	/// The single item currently selected. It becomes null after a deselect or after the item is
	/// accepted as correct.
	/// </summary>
	protected DragAndDropClick selectedItem;
	protected DragAndDropHierarchy dragAndDropHierarchy;
	protected CommonClickHandler commonClickHandler;
	/// <summary>
	/// Set when a drag candidate is found and both the item and the hit plane are under the cursor.
	/// MoveDraggedItem offsets from these points, and Vector3.zero means they are unset.
	/// </summary>
	protected Vector3 hitPlaneClickPoint;
	protected Vector3 draggedItemClickPoint;
	protected Vector3 draggedItemBasePoint;
	protected kCameraControl activeCamera;
	/// <summary>
	/// This frame's raycast results. minIndex and hitPlaneIndex index into this array, and -1 means
	/// there was no such hit.
	/// </summary>
	protected RaycastHit[] hits;
	protected DragAndDropClick pointedItem;
	protected DragAndDropClick draggedItem;
	protected float minDistance;
	protected float hitPlaneMinDistance;
	protected int minIndex;
	protected int hitPlaneIndex;
	/// <summary>
	/// Mouse position at the end of the previous active frame, read by MouseMovingTowardEdges.
	/// </summary>
	protected Vector2 lastMousePosition;
	protected GameObject temporaryTarget;
	/// <summary>
	/// Camera position at which item hit plane rotations were last refreshed.
	/// </summary>
	protected Vector3 activeCameraPosition;
	protected bool cameraFreezed;
	protected kCameraOrbit mainCameraOrbit;
	protected Collider hitPlaneCollider;
	
	// private properties
	private GameObject startDragAndDropCallbackObject;
	/// <summary>
	/// Deferred requests, used when a camera transition is running while the logic is entered or
	/// left; Update carries them out later.
	/// </summary>
	private bool doStartDragAndDrop;
	private bool doExitDragAndDrop;
	private TransitionStruct currentTransition;
	private DragAndDropInventoryCameraManager dragAndDropInventoryCameraManager;
	
	
	
	/// <summary>
	/// Edges at which edge panning is allowed, checked by UpdateCameraTarget.
	/// </summary>
	private bool moveCameraUp;
	private bool moveCameraDown;
	private bool moveCameraLeft;
	private bool moveCameraRight;
	
	/// <summary>
	/// Acceptance timing: itemAcceptTime is the Time.time at which a near-enough item is accepted,
	/// and 0 means no acceptance is pending. itemAcceptDelay is that wait in seconds.
	/// </summary>
	private bool itemNearEnough;
	private bool lastItemNearEnough;
	private float itemAcceptTime;
	private float itemAcceptDelay = 0.5f;
	private Vector3 selectedItemScreenPosition;
	private Vector3 selectedItemDesiredScreenPosition;
	private Vector3 selectedItemOriginalScreenPosition;
	private float targetPixelDistance;
	private float desiredTargetPixelDistance;
	/// <summary>
	/// lastButtonDown and selectedItemWasDragged hold previous-frame values. UpdateSelectedItem
	/// reads them before overwriting them, so acceptance is judged against the previous frame.
	/// </summary>
	private bool buttonRelease;
	private bool lastButtonDown;
	private bool selectedItemWasDragged;
	
	#endregion
	
	/************************************************************************
	 *  tools
	 ************************************************************************/	
	#region tools
	public virtual void SetMoveCameraDirections(bool left, bool right, bool up, bool down)
	{
		moveCameraLeft 	= left;
		moveCameraRight = right;
		moveCameraUp 	= up;
		moveCameraDown 	= down;
	}
	
	public override void DoEnterLogic(bool needReset)
	{
		base.DoEnterLogic(needReset);
		
		// With no transition running, the round starts now; otherwise Update polls the transition
		// and starts the round once it allows.
		currentTransition = k.cameraManager.GetCurrentTransition();
		if(currentTransition == null)
		{
			DoStartDragAndDrop();
		}
		else
		{
			doStartDragAndDrop = true;
		}
		
		if(logicControl != null)
		{
			logicControl.SetWindowQuiz(windowQuiz);
		}
	}
	
	public override void DoExitLogic(bool needReset)
	{
		base.DoExitLogic(needReset);
		
		// Only a reset clears the quiz button state; a plain exit leaves it as it is.
		if(needReset)
		{
			if(windowQuiz)
			{
				windowQuiz.SetButtonState(QuizButtonState.None);
			}
		}
		
		currentTransition = k.cameraManager.GetCurrentTransition();
		if(currentTransition == null)
		{
			DoExitDragAndDrop();
		}
		else
		{
			doExitDragAndDrop = true;
		}
		
	}
	
	public virtual void DoExitDragAndDrop()
	{
		ResetCamera();
		ResetClicks();
	}
	
	public override void DoContinueLogic()
	{
		base.DoContinueLogic();
		
		DoContinueDragAndDrop();
	}
	
	/// <summary>
	/// Replaces items with the hierarchy's click objects and binds each one to this logic and to
	/// the hierarchy. A null hierarchy leaves items empty.
	/// </summary>
	public virtual void SetDragAndDropHierarchy(DragAndDropHierarchy _dragAndDropHierarchy)
	{
		int i = 0;
		
		items = new DragAndDropClick[0];
		dragAndDropHierarchy = _dragAndDropHierarchy;
		
		if(dragAndDropHierarchy != null)
		{
			for(i = 0; i < dragAndDropHierarchy.clickObjects.Length; i++)
			{
				dragAndDropHierarchy.clickObjects[i].SetLogicDragAndDrop(this);
				dragAndDropHierarchy.clickObjects[i].SetDragAndDropHierarchy(dragAndDropHierarchy);
				
				items = items.Concat(new DragAndDropClick[]{dragAndDropHierarchy.clickObjects[i]}).ToArray();
			}
		}
	}
	
	public virtual CommonClickHandler GetCommonClickHandler()
	{
		return commonClickHandler;
	}
	
	public virtual DragAndDropInventoryCameraManager GetDragAndDropInventoryCameraManager()
	{
		return dragAndDropInventoryCameraManager;
	}
	#endregion
	
	/************************************************************************
	 *  unity functions
	 ************************************************************************/	
	#region unity functions
	public override void Awake()
	{
		base.Awake();
		
		commonClickHandler = new CommonClickHandler(10, 0.025f);
		// Runs in Awake so that items and the hierarchy exist before Start and before the first
		// Update.
		CreateReferences();
		
		// Reuses a manager on this object if one is there; otherwise it creates one on a new child
		// object.
		if(dragAndDropInventoryCameraManager == null)
		{
			dragAndDropInventoryCameraManager = GetComponent<DragAndDropInventoryCameraManager>();
		}
		if(dragAndDropInventoryCameraManager == null)
		{
			dragAndDropInventoryCameraManager = new GameObject("dragAndDropInventoryCameraManager").AddComponent<DragAndDropInventoryCameraManager>();
			dragAndDropInventoryCameraManager.transform.parent = transform;
		}
		
		if(dragAndDropInventoryCameraManager != null)
		{
			dragAndDropInventoryCameraManager.SetLogicDragAndDrop(this);
		}
	}
	
	// Use this for initialization
	public override void Start() 
	{
		base.Start();
		
		lastMousePosition = Input.mousePosition;
		
		if(mainCamera != null && mainCamera.gameObject.GetComponent<kCameraOrbit>() != null)
		{
			mainCameraOrbit = mainCamera.gameObject.GetComponent<kCameraOrbit>();
			
			// Uses the same damping for orbit, pan and zoom on the main camera's orbit component.
			mainCameraOrbit.orbitDamping = 25;
			mainCameraOrbit.panDamping 	 = 25;
			mainCameraOrbit.zoomDamping  = 25; 
		}
	}
	
	// Update is called once per frame
	public override void Update() 
	{
		int i = 0;
		Color color;
		
		base.Update();
		
		// Without a fixed original camera, mainCamera follows the camera manager, and the
		// inventory camera is placed again whenever that camera changes.
		if(originalMainCamera == null && isActive)
		{
			mainCamera = k.cameraManager.GetCurrentCamera();
			if(dragAndDropInventoryCameraManager.dragAndDropCamera != mainCamera)
			{
				dragAndDropInventoryCameraManager.dragAndDropCamera = mainCamera;
				
				dragAndDropInventoryCameraManager.PlaceInventoryCamera();
			}
		}
		
		if(dragAndDropInventoryCameraManager != null && dragAndDropHierarchy != null)
		{
			if(dragAndDropInventoryCameraManager.dragAndDropHierarchy == null)
			{
				dragAndDropInventoryCameraManager.dragAndDropHierarchy = dragAndDropHierarchy;
			}
			if(dragAndDropInventoryCameraManager.dragAndDropCamera == null)
			{
				dragAndDropInventoryCameraManager.dragAndDropCamera = mainCamera;
			}
			
			// Every click object is passed to the inventory camera manager each frame, including
			// while this logic is inactive.
			for(i = 0; i < dragAndDropHierarchy.clickObjects.Length; i++)
			{
				dragAndDropInventoryCameraManager.UpdateClickObject(dragAndDropHierarchy.clickObjects[i]);
			}
		}
		
		#region mit dissolve im current camera
		// The deferred exit runs once no transition is left. It also runs during a Switch
		// transition that fades through a solid color with smoothTime of at least 0.5, because the
		// cut is hidden; a 0.3 second switch waits for the transition to end.
		if(doExitDragAndDrop)
		{
			currentTransition = k.cameraManager.GetCurrentTransition();
			if(currentTransition == null)
			{
				DoExitDragAndDrop();
				doExitDragAndDrop = false;
			}
			else
			{
				// only cut from one to second camera -> allow cutting while fading color is used
				if( (currentTransition.transitionType == TransitionType.Switch) 
					&& (currentTransition.fadingStruct.method == FadingMethod.SolidColor) 
					&& (currentTransition.smoothTime >= 0.5f))
				{
					DoExitDragAndDrop();
					doExitDragAndDrop = false;
				}
			}
		}
		if(doStartDragAndDrop)
		{
			currentTransition = k.cameraManager.GetCurrentTransition();
			if(currentTransition == null)
			{
				DoStartDragAndDrop();
				doStartDragAndDrop = false;
			}
			else
			{
				// only cut from one to second camera -> allow cutting while fading color is used
				if( (currentTransition.transitionType == TransitionType.Switch) 
					&& (currentTransition.fadingStruct.method == FadingMethod.SolidColor) 
					&& (currentTransition.smoothTime >= 0.5f))
				{
					DoStartDragAndDrop();
					doStartDragAndDrop = false;
				}
			}
		}
		#endregion
		
		
		if(settings.hitPlane != null)
		{
			// The collider is looked up on the first frame and is toggled from the next frame on,
			// so that it is enabled exactly while the logic is active.
			if(hitPlaneCollider == null)
			{
				hitPlaneCollider = settings.hitPlane.GetComponentInChildren<Collider>();
			}
			else if(isActive != hitPlaneCollider.enabled)
			{
				hitPlaneCollider.enabled = isActive;
			}
		}
		
		if(isActive)
		{
			activeCamera = k.cameraManager.GetCurrentCamera();
			
			// Item hit plane rotations are refreshed only when the camera has moved, not on every
			// frame.
			if(activeCamera.transform.position != activeCameraPosition)
			{
				UpdateHitPlaneRotation();
				
				activeCameraPosition = activeCamera.transform.position;
			}
			
			// When mainCamera is set and is not the current camera, activeCamera is cleared and
			// all mouse handling is skipped this frame.
			if(mainCamera && activeCamera != mainCamera)
			{
				activeCamera = null;
			}
			
			
			if(activeCamera)
			{
				#region update temporary target
				// Searched again when no target is found yet, or when its parent is named after a
				// different camera.
				if(!temporaryTarget || temporaryTarget.transform.parent.name != activeCamera.name)
				{
					GetTemporaryTarget();
				}
				#endregion
				
				#region mouse updates
				commonClickHandler.Update();
				#endregion
				
				
				#region raycast every frame
				// make raycast
				hits = Physics.RaycastAll(activeCamera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), Mathf.Infinity, activeCamera.GetComponent<Camera>().cullingMask);
				
				// minimum own object
				minDistance = Mathf.Infinity;
				hitPlaneMinDistance = Mathf.Infinity;
				minIndex = -1;
				hitPlaneIndex = -1;
				// Hits on the hit plane's layer compete for hitPlaneIndex and all other hits
				// compete for minIndex. With no hitPlane set, every hit counts as an object hit.
				for(i = 0; i < hits.Length; i++)
				{
					if(hits[i].collider)
					{					
						if(settings.hitPlane && hits[i].collider.gameObject.layer == settings.hitPlane.layer)
						{
							if(hits[i].distance < hitPlaneMinDistance)
							{
								hitPlaneMinDistance = hits[i].distance;
								hitPlaneIndex = i;
							}
						}
						else
						{
							if(hits[i].distance < minDistance)
							{
								minDistance = hits[i].distance;
								minIndex = i;
							}
						}
					}
				}
				#endregion
				
				color = Color.white;
				if(hitPlaneIndex > -1)
				{
					// draw cross
					DebugDrawCross(hits[hitPlaneIndex].point, hits[hitPlaneIndex].normal, settings.debug.cursorScale, color);
				}
				
				#region draw on mouse over
				// When the ray hits nothing at all, this whole block is skipped, so a held item
				// and its click points stay set until a frame that has a hit.
				if(minIndex > -1 || hitPlaneIndex > -1)
				{
					#region bestimmung der cross- farbe
					color = Color.white;
					if(commonClickHandler.leftButton.buttonDown)
					{
						color = Color.yellow;
						
						if(commonClickHandler.leftButton.drag)
						{
							color = Color.green;
						}
						if(commonClickHandler.leftButton.click)
						{
							color = Color.red;
						}
					}
					#endregion
					
					#region check object update
					if(minIndex > -1)
					{
						// draw cross
						DebugDrawCross(hits[minIndex].point, hits[minIndex].normal, settings.debug.cursorScale, color);

						// get dragged item
						pointedItem = hits[minIndex].collider.gameObject.GetComponent<DragAndDropClick>();
					
						// FIND; only find dragged item on button or button down
						if( commonClickHandler.leftButton.buttonDown
						&&  !draggedItem && !commonClickHandler.IsCursorInMovement()
						)
						{
							// search for dragged item
							draggedItem = hits[minIndex].collider.gameObject.GetComponent<DragAndDropClick>();
							// Only occluded items respond, and InitRandomItems sets occlusion only
							// on the round's items. A non-zero click point means the candidate was
							// already recorded during this press.
							if(draggedItem && draggedItem.GetOcclusion() && draggedItem.GetClickPoint() == Vector3.zero)
							{
								// set click points
								draggedItem.SetClickPoint(hits[minIndex].point);
								
								// The plane and item points are stored only when the plane is also
								// under the cursor. Otherwise they stay zero, and MoveDraggedItem
								// measures its offset from the origin.
								if(hitPlaneIndex > -1)
								{
									hitPlaneClickPoint		= hits[hitPlaneIndex].point;
									draggedItemClickPoint	= hits[minIndex].point;
									draggedItemBasePoint	= draggedItem.transform.parent.position;
								}
							}
						}
					}
					#endregion
					
					#region mouse actions
					// CLICK
					if(commonClickHandler.leftButton.click)
					{
						if(draggedItem && draggedItem.GetOcclusion())
						{
							// update hitplane
							UpdateHitplane(draggedItem);
							
							// A click on a different item selects it, and a click on the item
							// already selected deselects it.
							if(draggedItem != selectedItem)
							{
								SelectItem(draggedItem, false);
								
								SetSelectionState(LogicDragAndDropSelectionState.Select);
							}
							else
							{
								DeselectItem(draggedItem, false);
								
								SetSelectionState(LogicDragAndDropSelectionState.Deselect);
							}
						}
					}
					// DRAG
					else if(commonClickHandler.leftButton.drag)
					{
						// start dragging only onmouse move of an holded button -> kShake
						if(draggedItem && draggedItem.GetOcclusion() && selectionState == LogicDragAndDropSelectionState.None && commonClickHandler.IsCursorInMovement())
						{
							// update hitplane
							UpdateHitplane(draggedItem);
							
							FreezeCamera();
							
							SetSelectionState(LogicDragAndDropSelectionState.Drag);
							
							SelectItem(draggedItem, false);
						}
						else if(commonClickHandler.IsCursorInMovement())
						{
							SetSelectionState(LogicDragAndDropSelectionState.ButtonDown);
						}
						
						// move dragged item
						MoveDraggedItem();
					}
					// DEFAULT
					else
					{
						// reset camera only if no item is selected
						if(activeCamera && draggedItem)
						{
							// After a press on something other than the selected item, the camera
							// stays as it is while another item remains selected.
							if(draggedItem == selectedItem || !selectedItem)
							{
								ResetCamera();
							}
						}
						
						// With the button up, the held item and its click points are dropped, and
						// the hit plane follows whatever item is under the cursor.
						SetSelectionState(LogicDragAndDropSelectionState.None);
						
						if(draggedItem)
						{
							draggedItem = null;
							
							ResetClickPoints();
						}
						
						if(pointedItem)
						{
							// update hitplane
							UpdateHitplane(pointedItem);
						}
					}
					#endregion	
				}
				#endregion
				
				
				// update selected item, distance to its goal
				UpdateSelectedItem();
				
				
				// Edge panning only happens while the button holds the selected item.
				if(settings.moveCamera && commonClickHandler.leftButton.buttonDown && draggedItem && draggedItem == selectedItem)
				{
					UpdateCameraTarget();
				}
				
				// The click handler is reset only after every read this frame. The mouse position
				// is stored last, so MouseMovingTowardEdges compares the current position with the
				// previous frame.
				commonClickHandler.Reset();
				lastMousePosition = Input.mousePosition;
			}
		}
	}
	#endregion
	
	/************************************************************************
	 *  functions
	 ************************************************************************/	
	#region functions
	public virtual DragAndDropClick GetClickObject(UnityEngine.Collider collider)
	{
		int i = 0;
		
		for(i = 0; i < dragAndDropHierarchy.clickObjects.Length; i++)
		{
			if(dragAndDropHierarchy.clickObjects[i].HasCollider(collider))
			{
				return dragAndDropHierarchy.clickObjects[i];
			}
		}
		
		return null;
	}
	
	public virtual void UpdateHitPlaneRotation()
	{
		int i = 0;
		
		for(i = 0; i < items.Length; i++)
		{
			items[i].UpdateHitPlaneRotation();
		}
	}
	
	protected virtual void GetTemporaryTarget()
	{
		// Returns null when the path does not exist, which makes Update search again on the next
		// frame.
		temporaryTarget = GameObject.Find("Main Service/Temporary/" + activeCamera.name + "/Temporary Target");
	}
	
	/// <summary>
	/// Unfreezes the camera and puts the temporary target back on the camera's target. Nothing
	/// changes, including cameraFreezed, when activeCamera is null.
	/// </summary>
	public virtual void ResetCamera()
	{
		if(activeCamera)
		{
			activeCamera.freezed = false;
			
			activeCamera.UpdateDesiredVariables();
			
			cameraFreezed = false;
			
			if(temporaryTarget && activeCamera.target)
			{
				temporaryTarget.transform.position = activeCamera.target.transform.position;
			}
		}
	}
	
	public virtual void FreezeCamera()
	{
		if(activeCamera)
		{
			activeCamera.freezed = true;
			
			cameraFreezed = true;
		}
	}
	
	public virtual bool IsCameraFreezed()
	{
		return cameraFreezed;
	}
	
	public virtual DragAndDropClick GetSelectedItem()
	{
		return selectedItem;
	}
	
	public virtual void UpdateHitplane()
	{
		UpdateHitplane(selectedItem);
	}
	
	/// <summary>
	/// Moves the shared hit plane to the item's desired position, or to its parent's position when
	/// that is zero, and turns it to the item's rotation. This only happens on a frame where a
	/// non-plane object is under the cursor and the mouse is inside the screen.
	/// </summary>
	public virtual void UpdateHitplane(DragAndDropClick referenceItem)
	{
		Vector3 desiredPosition;
		
		if(settings.hitPlane && minIndex > -1 && referenceItem && activeCamera && IsMouseOnScreen())
		{
			desiredPosition = referenceItem.GetDesiredPosition();
			if(desiredPosition == Vector3.zero)
			{
				desiredPosition = referenceItem.transform.parent.position;
			}
			
			settings.hitPlane.transform.position = desiredPosition;
			settings.hitPlane.transform.rotation = referenceItem.GetHitPlaneRotation();
			
			referenceItem.SetHitplaneTransform(settings.hitPlane.transform);
		}
	}
	
	/// <summary>
	/// Moves only the held item, and only while it is also the selected one. With the plane first
	/// clicked at (0,0,0) and now hit at (1,0,2), the offset is (1,0,2) and the item is ordered to
	/// (1,0,2). An item click point of (0.5,1,0) gives a yellow debug line ending at (1.5,1,2).
	/// </summary>
	protected virtual void MoveDraggedItem()
	{
		Vector3 orderPoint = new Vector3();
		Vector3 orderPointOffset;
		Vector3 orderPointOffsetWithClick;
		
		if(draggedItem && draggedItem == selectedItem && IsMouseOnScreen())
		{
			// move dragged item
			if(hitPlaneIndex > -1)
			{
				// get offset of the hitpoint
				orderPointOffset = hits[hitPlaneIndex].point - hitPlaneClickPoint;
				
				// add offset to
				orderPointOffsetWithClick = draggedItemClickPoint + orderPointOffset;
				
				orderPoint = hitPlaneClickPoint + orderPointOffset;
				// move dragged item to its new position
				draggedItem.Move(orderPoint, hits[hitPlaneIndex].point, hits[hitPlaneIndex].normal);
				
				// DEBUG drawing
				if(minIndex > -1)
				{
					Debug.DrawLine(hitPlaneClickPoint, draggedItemClickPoint, Color.red);
				}
				Debug.DrawLine(hitPlaneClickPoint, hits[hitPlaneIndex].point, Color.white);
				Debug.DrawLine(draggedItem.GetClickPoint(), orderPointOffsetWithClick, Color.yellow);
			}
		}
	}
	
	public virtual void UpdateSelectedItem()
	{
		RaycastHit hit;
		Vector3 originalPixelPosition = new Vector3();
		Vector3 clickDistance;
		
		if(selectedItem && activeCamera)
		{
			#region project original position on plane
			originalPixelPosition = selectedItem.GetOriginalPosition();
			// The original position is projected onto the hit plane along the camera ray. If the
			// ray misses the plane's layer, the unprojected position is kept.
			if(settings.hitPlane && Physics.Raycast(activeCamera.GetComponent<Camera>().transform.position, originalPixelPosition - activeCamera.GetComponent<Camera>().transform.position, out hit, Mathf.Infinity, 1 << settings.hitPlane.layer))
			{
				originalPixelPosition = hit.point;
			}
			
			selectedItem.SetProjectedOriginalPosition(originalPixelPosition);
			
			Debug.DrawLine(originalPixelPosition, selectedItem.GetOriginalPosition(), Color.red);
			#endregion
			
			// get item correct distance de/active state
			clickDistance = (selectedItem.transform.parent.position - originalPixelPosition);
			
			// get pixel screen distance to next goal
			selectedItemScreenPosition = activeCamera.GetComponent<Camera>().WorldToScreenPoint(selectedItem.transform.parent.position);
			// Depth is zeroed so that the distances below are pure screen-pixel distances.
			selectedItemScreenPosition.z = 0;
			selectedItemDesiredScreenPosition = activeCamera.GetComponent<Camera>().WorldToScreenPoint(selectedItem.GetDesiredPosition());
			selectedItemDesiredScreenPosition.z = 0;
			selectedItemOriginalScreenPosition = activeCamera.GetComponent<Camera>().WorldToScreenPoint(originalPixelPosition);
			selectedItemOriginalScreenPosition.z = 0;
			
			// get correct distance states
			desiredTargetPixelDistance	= Vector3.Distance(selectedItemDesiredScreenPosition, selectedItemOriginalScreenPosition);
			targetPixelDistance 		= Vector3.Distance(selectedItemScreenPosition, 		  selectedItemOriginalScreenPosition);
			bool desiredPixelCorrect 	= desiredTargetPixelDistance < settings.itemCorrectPixelDistance;
			bool currentPixelCorrect 	= targetPixelDistance < settings.itemCorrectPixelDistance;
			
			// With itemCorrectPixelDistance 10, a desired point 3 px and a current point 6 px from
			// the projected original count as near. This also needs the button down and the item
			// dragged in the previous frame, and the item still Wrong.
			if(lastButtonDown && selectedItemWasDragged &&
			desiredPixelCorrect && currentPixelCorrect &&
			selectedItem.GetPositionState() == DragAndDropClickPositionState.Wrong)
			{
				itemNearEnough = true;
			}
			else
			{
				itemNearEnough = false;
			}
			
			// correct last state if item leave correct distance
			if(itemNearEnough != lastItemNearEnough)
			{
				if(itemNearEnough)
				{
					itemAcceptTime = Time.time + itemAcceptDelay;
				}
				else
				{
					itemAcceptTime = 0;
				}
			}
			
			buttonRelease = lastButtonDown && !commonClickHandler.leftButton.buttonDown;
			// Acceptance happens on the frame the button is released, or after itemAcceptDelay
			// seconds, which is 0.5 seconds later when held still.
			if(itemNearEnough && itemAcceptTime > 0 && (buttonRelease || itemAcceptTime < Time.time))
			{
				selectedItem.HideXRayObject();
				
				selectedItem.SetPositionState(DragAndDropClickPositionState.Correct);
				selectedItem.SetSelection(false);
				selectedItem.SetOcclusion(false);
				selectedItem.Highlight();
				selectedItem.ResetPosition();
				selectedItem.ResetRotation();
				
				// With selection cleared and occlusion off, the accepted item no longer passes the
				// candidate check in Update and cannot be dragged again this round.
				selectedItem = null;
				
				DoRight();
			}
			
			#region switch to wrong position
			// only if selected item is still set !!! because lastItemNearEnough should not be set for the next item
			if(selectedItem != null)
			{
				// save last correct state, after we have done the correct action
				lastItemNearEnough = itemNearEnough;
				lastButtonDown = commonClickHandler.leftButton.buttonDown;
				selectedItemWasDragged = selectedItem.IsDragged();
				
				// check if item must be at wrong position
				if(clickDistance.magnitude > settings.itemCorrectDistance && selectedItem.GetPositionState() == DragAndDropClickPositionState.Correct)
				{
					selectedItem.ShowXRayObject();
					selectedItem.SetPositionState(DragAndDropClickPositionState.Wrong);
				}
			}
			#endregion
		}
	}
	
	protected virtual void UpdateCameraTarget()
	{
		float movePercentage = 0;
		int cameraMoveX = 0;
		int cameraMoveY = 0;
		Vector3 cameraMoveDirection = Vector3.zero;
		Color color = new Color();
		Vector3 moveDirection;
		
		moveDirection = Vector3.zero;
		// Each border zone is moveCameraBorderSize pixels wide; the vertical zones are shifted by
		// kScreen.rect. movePercentage measures how deep the mouse is into a zone. With a border
		// of 100 and the mouse at x=20 with left allowed, X becomes -1 and the percentage
		// (100-20)/100 = 0.8. Later checks overwrite movePercentage, so in a corner the horizontal
		// value is used.
		if(IsMouseOnScreen() && activeCamera && activeCamera.target && k.screen && mainCameraOrbit != null)
		{
			// check mouse position on all axes
			if(mainCameraOrbit.panAxes.x || mainCameraOrbit.panAxes.y || mainCameraOrbit.panAxes.z)
			{
				if(moveCameraDown && Input.mousePosition.y < settings.moveCameraBorderSize + kScreen.rect.top)
				{
					cameraMoveY = -1;
					movePercentage = (settings.moveCameraBorderSize + kScreen.rect.top - Input.mousePosition.y) / (settings.moveCameraBorderSize + kScreen.rect.top);
				}
				if(moveCameraUp && Input.mousePosition.y > (Screen.height - settings.moveCameraBorderSize) - (Screen.height - kScreen.rect.height - kScreen.rect.top))
				{
					cameraMoveY = 1;
					movePercentage = (Input.mousePosition.y - ((Screen.height - settings.moveCameraBorderSize) - (Screen.height - kScreen.rect.height - kScreen.rect.top))) / settings.moveCameraBorderSize;
				}
				if(moveCameraLeft && Input.mousePosition.x < settings.moveCameraBorderSize)
				{
					cameraMoveX = -1;
					movePercentage = (settings.moveCameraBorderSize - Input.mousePosition.x) / settings.moveCameraBorderSize;
				}
				if(moveCameraRight && Input.mousePosition.x > Screen.width - settings.moveCameraBorderSize)
				{
					cameraMoveX = 1;
					movePercentage = (Input.mousePosition.x - (Screen.width - settings.moveCameraBorderSize)) / settings.moveCameraBorderSize;
				}
				cameraMoveDirection += activeCamera.transform.right * cameraMoveX;
				cameraMoveDirection += activeCamera.transform.up * cameraMoveY;
				
				#region move camera on only both at the same time
				if(MouseMovingTowardEdges())
				{
					color = Color.red;
					
					moveDirection = Vector3.zero;
					moveDirection += activeCamera.transform.right 	* cameraMoveX * settings.moveCameraSpeed;
					moveDirection += activeCamera.transform.up 		* cameraMoveY * settings.moveCameraSpeed;
					if(activeCamera.GetComponent<kCameraOrbit>())
					{
						// do first only position addition to target, this will not change the silouette
						activeCamera.target.transform.position = 
							Vector3.Lerp(
								activeCamera.target.transform.position, 
								activeCamera.target.transform.position + moveDirection, 
								Time.deltaTime * settings.moveCameraDamping * movePercentage);
						activeCamera.transform.position = 
							Vector3.Lerp(
								activeCamera.transform.position, 
								activeCamera.transform.position + moveDirection, 
								Time.deltaTime * settings.moveCameraDamping * movePercentage);
					}
				}
				else
				{
					color = Color.white;
				}
				#endregion
				
				Debug.DrawLine(activeCamera.target.transform.position, activeCamera.target.transform.position + cameraMoveDirection, color);
			}
		}
	}
	
	/// <summary>
	/// Returns true when the mouse is at least as far from the screen center as it was in the last
	/// frame, which includes holding still. When k.screen is set, the center's y comes from
	/// kScreen.rect.
	/// </summary>
	protected virtual bool MouseMovingTowardEdges()
	{
		Vector2 screenCenter = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		if(k.screen)
		{
			screenCenter.y = kScreen.rect.top + kScreen.rect.height * 0.5f;
		}
		
		float screenCenterToLastMousePosition 	= Vector2.Distance(screenCenter, lastMousePosition);
		float screenCenterToMousePosition 		= Vector2.Distance(screenCenter, Input.mousePosition);
		
		if(screenCenterToMousePosition >= screenCenterToLastMousePosition)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Converts the pixel tolerance into a world distance at the camera-to-target depth. It
	/// measures between the screen center and a point itemCorrectPixelDistance pixels above it,
	/// scales that by kGlobals.skinSize, and overwrites settings.itemCorrectDistance. The local
	/// activeCameraPosition hides the field of the same name.
	/// </summary>
	public virtual void UpdateItemCorrectDistance()
	{
		if(activeCamera && activeCamera.target)
		{
			float targetDistance 	= 0;
			Vector3 activeCameraPosition 	= new Vector3();
			Vector3 shiftedCameraPosition 	= new Vector3();
			
			targetDistance = Vector3.Distance(activeCamera.transform.position, activeCamera.target.transform.position);
			
			activeCameraPosition = activeCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, targetDistance));
			shiftedCameraPosition = activeCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f + settings.itemCorrectPixelDistance, targetDistance));
			
			settings.itemCorrectDistance = Vector3.Distance(activeCameraPosition, shiftedCameraPosition) * kGlobals.skinSize;
		}
	}
	
	protected virtual bool IsMouseOnScreen()
	{
		// The comparisons are strict, so a mouse at exactly 0 or at the screen size counts as off
		// screen.
		return  Input.mousePosition.x > 0
			&&  Input.mousePosition.y > 0
			&&  Input.mousePosition.x < Screen.width
			&&  Input.mousePosition.y < Screen.height;
	}
	
	protected virtual void SetSelectionState(LogicDragAndDropSelectionState state)
	{
		if(selectionState != state)
		{
			if(settings.debug.log)
			{
				Debug.Log(" -> " + state);
			}
			
			selectionState = state;
		}
	}
	
	public virtual void CreateReferences()
	{
		// Only collects items when none are bound yet, taking every DragAndDropClick under this
		// object's parent. This requires a parent.
		if(items.Length == 0)
		{
			Component[] componentsArray;
			
			componentsArray = transform.parent.gameObject.GetComponentsInChildren<DragAndDropClick>();
			if(componentsArray.Length == 0)
			{
				componentsArray = transform.parent.gameObject.GetComponentsInChildren<DragAndDropClick>();
			}
			foreach(DragAndDropClick child in componentsArray)
			{
				items = items.Concat(new DragAndDropClick[]{child}).ToArray();
			}
		}
		
		if(dragAndDropHierarchy == null)
		{
			dragAndDropHierarchy = FindObjectOfType<DragAndDropHierarchy>();
		}
	}
	
	/// <summary>
	/// Zero marks a click point as unset, which is what the candidate check in Update looks for.
	/// </summary>
	public virtual void ResetClickPoints()
	{
		int i = 0;
		
		for(i = 0; i < items.Length; i++)
		{
			items[i].SetClickPoint(Vector3.zero);
		}
		
		hitPlaneClickPoint 		= Vector3.zero;
		draggedItemClickPoint 	= Vector3.zero;
		draggedItemBasePoint	= Vector3.zero;
	}
	
	public virtual void SelectItem(DragAndDropClick item, bool checkSelectionTime)
	{
		int i = 0;
		
		// With checkSelectionTime set, the call is ignored unless the item's selection time is
		// more than selectionTimeGap seconds in the past.
		if(!checkSelectionTime || item.GetSelectionTime() < Time.time - settings.selectionTimeGap)
		{
			if(settings.debug.log)
			{
				Debug.Log("select - " + item.name);
			}
			
			// Leaves exactly the matching item selected. If item is not in items, every item is
			// deselected and selectedItem keeps its old value.
			for(i = 0; i < items.Length; i++)
			{
				if(items[i] == item)
				{
					items[i].SetSelection(true);
					
					selectedItem = items[i];
				}
				else
				{
					items[i].SetSelection(false);
				}
			}
			
			// Selecting ends any running feedback, skips a pending auto-continue, and refreshes
			// the question for the new item.
			if(feedback && feedback.IsActive())
			{
				feedback.EndFeedback();
			}
			
			if(logicControl.IsAutoContinueInbound())
			{
				logicControl.ImmediateAutoContinue();
			}
			
			DoShowQuestion();
		}
	}
	
	public virtual void DeselectItem(DragAndDropClick item, bool checkSelectionTime)
	{
		// Clears selectedItem whichever item is passed, not only when that item is the selected
		// one.
		if(!checkSelectionTime || item.GetSelectionTime() < Time.time - settings.selectionTimeGap)
		{
			if(settings.debug.log)
			{
				Debug.Log("deselect - " + item.name);
			}
			
			item.SetSelection(false);
			
			selectedItem = null;
			
			DoShowQuestion();
		}
	}
	
	// helper functions
	public virtual void DebugDrawCross(Vector3 point, Vector3 normal, float size, Color color)
	{
		// Draws four arms of length size from the point, in the plane perpendicular to the normal.
		Quaternion rotation = Quaternion.LookRotation(normal);
		Debug.DrawLine(point, point + (rotation * Vector3.up * size), color);
		Debug.DrawLine(point, point + (rotation * Vector3.right * size), color);
		Debug.DrawLine(point, point - (rotation * Vector3.up * size), color);
		Debug.DrawLine(point, point - (rotation * Vector3.right * size), color);
	}
	
	
	/// <summary>
	/// Resets every item and then builds a new round. The callback object is told through
	/// SendMessage with the name StartDragAndDrop.
	/// </summary>
	public virtual void DoStartDragAndDrop()
	{
		if(windowQuiz)
		{
			(windowQuiz as WindowDragAndDrop).ResetHelp();
		}
		
		ResetClicks();
		
		InitRandomItems();
		
		if(startDragAndDropCallbackObject)
		{
			startDragAndDropCallbackObject.SendMessage("StartDragAndDrop");
		}
	}

	public virtual void SetStartDragAndDropCallbackObject(GameObject _startDragAndDropCallbackObject)
	{
		startDragAndDropCallbackObject = _startDragAndDropCallbackObject;
	}
	
	
	public virtual void DoContinueDragAndDrop()
	{
	}
	
	
	public virtual void InitRandomItems()
	{
		int i = 0;
		
		// random item set
		float[] distances = new float[0];
		float distanceSum = 0;
		int[] itemCounts = new int[0];
		DragAndDropClick[] boundItems = new DragAndDropClick[0];
		int itemCount = 0;
		
		
		// start
		randomItems = new DragAndDropClick[0];
		int counter = 0;
		
		// per section kann unterschiedliche anzahl an items eingestellt werden
		if(logicControl)
		{
			// The item count comes from the control's maximum question count, so it can differ per
			// section.
			settings.itemCount = logicControl.scores.maxQuestion;
		}
		
		for(i = 0; i < items.Length; i++)
		{
			items[i].SetOcclusion(false);
		}
		
		
		// random items
		if(items.Length != 0)
		{
			// Draws distinct items with at most 100 random attempts. If 10 are asked for but only
			// 3 items exist, the loop stops after 100 attempts with 3. It can also stop short when
			// enough items exist but the draws keep repeating.
			while(randomItems.Length < settings.itemCount && counter < 100)
			{
				int itemNumber = UnityEngine.Random.Range(0, items.Length);
				if(!IsClickInArray(items[itemNumber], randomItems))
				{
					randomItems = randomItems.Concat(new DragAndDropClick[]{items[itemNumber]}).ToArray();
				}
				
				counter++;
			}
		}
		
		#region berechnen relative mengengewichtung durch teilen der bound flaeche der aktuellen durch die summe aller flaechen
		// bounds ausmessen
		for(i = 0; i < settings.bounds.Length; i++)
		{
			// A bound's weight is the product of its local scale axes, that is, its volume.
			float distance = (settings.bounds[i].transform.localScale.x * settings.bounds[i].transform.localScale.y * settings.bounds[i].transform.localScale.z);
			distances = distances.Concat(new float[]{distance}).ToArray();
			distanceSum += distance;
		}
		
		// berechnung der einzelgruppen
		for(i = 0; i < settings.bounds.Length; i++)
		{
			// With two bounds of volumes 1 and 3 and 8 items, the counts are round(2)=2 and
			// round(6)=6.
			int itemCountInBound = Mathf.RoundToInt((distances[i]/distanceSum) * (randomItems.Length + 0f));
			
			itemCounts = itemCounts.Concat(new int[]{itemCountInBound}).ToArray();
		}
		#endregion
		
		// sortiere randomItems ungleichverteilt auf bounds um
		itemCount = 0;
		boundItems = new DragAndDropClick[0];
		int boundItemCount = 0;
		for(i = 0; i < randomItems.Length; i++)
		{
			boundItems = boundItems.Concat(new DragAndDropClick[]{randomItems[i]}).ToArray();
			
			// debug log -> get bounds for quest generator
			Debug.Log("thisBoundItems += [" + randomItems[i].name + "];");
			
			itemCount++;
			if(itemCounts.Length > 0)
			{
				bool lastBound = boundItemCount >= itemCounts.Length - 1;
				// A bound other than the last receives its group once the group reaches its count,
				// and the last bound receives whatever is left at the final item. In the example,
				// bound 0 gets items 0-1 and bound 1 gets items 2-7. A count of 0 still gives a
				// bound one item, since the check follows the increment.
				if(lastBound ? i == randomItems.Length - 1 : itemCount >= itemCounts[boundItemCount])
				{
					settings.bounds[boundItemCount].AddItems(boundItems);
					
					boundItems = new DragAndDropClick[0];
					boundItemCount++;
					itemCount = 0;
				}
			}
		}
		
		
		for(i = 0; i < randomItems.Length; i++)
		{
			// Occlusion is what makes the round's items draggable, and the visible X-ray object
			// marks them as not yet placed.
			randomItems[i].SetOcclusion(true);
			randomItems[i].ShowXRayObject();
			
			// randomize hitplane rotation
			randomItems[i].ResetHitPlaneRotation();
		}
		
		// arrange items in bounds
		for(i = 0; i < settings.bounds.Length; i++)
		{
			// rotate bounds local
			settings.bounds[i].RotateItems();
			
			// arrange
			settings.bounds[i].ArrangeItems();
		}
		
		
		// When an interval is set, all round items are hidden first and then revealed one by one
		// by a coroutine.
		if(settings.itemsPopupOnStartInterval > 0f)
		{
			for(i = 0; i < randomItems.Length; i++)
			{
				randomItems[i].SetMeshColor(Color.white);
				randomItems[i].SetMeshVisible(false);
			}
			
			ItemsPopupOnStart(settings.itemsPopupOnStartInterval);
		}
	}
	
	public virtual IEnumerator ItemsPopupOnStart(float delay, Color color)
	{
		int i = 0;
		
		for(i = 0; i < randomItems.Length; i++)
		{
			randomItems[i].Highlight(color);
			randomItems[i].SetMeshVisible(true);
			
			// Waits after each item, so n items take n times delay seconds to appear.
			yield return new WaitForSeconds(delay);
		}
	}
	
	public virtual void ItemsPopupOnStart(float delay)
	{
		StartCoroutine(ItemsPopupOnStart(delay, Color.white));
	}
	
	/// <summary>
	/// Compares by reference and stops at the first match.
	/// </summary>
	public virtual bool IsClickInArray(DragAndDropClick click, DragAndDropClick[] array)
	{
		int i = 0;
		
		for(i = 0; i < array.Length; i++)
		{
			if(array[i] == click)
			{
				return true;
			}
		}
		
		return false;
	}
	
	
	
	
	public virtual void ResetClicks()
	{
		int i = 0;
		
		for(i = 0; i < items.Length; i++)
		{
			items[i].Reset();
		}
	}
	
	
	
	
	public override void ResetLogic()
	{
		base.ResetLogic();
	}
	
	public override void ResetData()
	{
		base.ResetData();
	}
	
	public override void ResetWindows()
	{
		base.ResetWindows();
		
		ResetWindowQuiz();
	}
	
	public virtual void ResetWindowQuiz()
	{
		if(windowQuiz)
		{
			windowQuiz.SetQuestion("");
			windowQuiz.SetScores(0, 0, 0, 0);
			
			windowQuiz.Hide();
			windowQuiz.Reset();
		}
	}
	
	
	public override void DoGetCurrentQuestion()
	{
		base.DoGetCurrentQuestion();
	}
	
	public override void DoStartCurrentQuestion()
	{
		base.DoStartCurrentQuestion();
		
		// The question is shown only once nodes have been loaded.
		if(allNodes != null && currentNode != null)
		{
			DoShowQuestion();
		}
	}
	
	public virtual void DoShowQuestion()
	{
		int i = 0;
		
		if(windowQuiz && gotNodes)
		{
			string questionString = "";
			string itemNameString = "";
			
			// The shown text is the general question attribute followed by the selected item's own
			// question attribute.
			if(allNodes.HasAttribute(settings.xml.attributeQuestion))
			{
				questionString += allNodes.attributes[settings.xml.attributeQuestion];
			}
			
			XMLNode itemNode = null;
			if(selectedItem)
			{
				for(i = 0; i < allNodes.children.Length; i++)
				{
					if( allNodes.children[i].HasAttribute(settings.xml.attributeItemId)
					&&  allNodes.children[i].attributes[settings.xml.attributeItemId] + dragAndDropHierarchy.clickObjectPostfix == selectedItem.name)
					{
						itemNode = allNodes.children[i];
						break;
					}
				}
				
				if(itemNode != null)
				{
					if(itemNode.HasAttribute(settings.xml.attributeQuestion))
					{
						questionString += itemNode.attributes[settings.xml.attributeQuestion];
					}
					
					if(itemNode.HasAttribute(settings.xml.attributeItemName))
					{
						itemNameString = itemNode.attributes[settings.xml.attributeItemName];
					}
				}
			}
			
			(windowQuiz as WindowDragAndDrop).SetItemName(itemNameString);
			
			windowQuiz.SetQuestion(questionString, true);
			
			DoShowScore();
			
			// The window is shown again if it is disabled or fading out, so a refresh does not
			// leave it hidden.
			if(!windowQuiz.enabled || windowQuiz.GetFadingState() == GUIFadingState.FadingOut)
			{
				windowQuiz.Show();
			}
		}
		
		// Feedback is prepared even when no window or nodes are present.
		if(feedback)
		{
			feedback.PrepareFeedback();
		}
	}
	
	public override void DoRight()
	{
		base.DoRight();
		
		// Scores are shown only while the logic is active.
		if(isActive)
		{
			DoShowScore();
		}
	}
	
	public override void DoWrong()
	{
		base.DoWrong();
		
		if(isActive)
		{
			DoShowScore();
		}
	}
	
	public virtual void DoShowScore()
	{
		if(windowQuiz)
		{
			// Scores are rounded down to whole numbers before display.
			windowQuiz.SetScores(Mathf.FloorToInt(logicControl.scores.scoreRight), 
								 Mathf.FloorToInt(logicControl.scores.scoreWrong), 
								 Mathf.FloorToInt(logicControl.scores.current), 
								 Mathf.FloorToInt(logicControl.scores.maxQuestion));
		}
	}
	
	public virtual void OnCameraChanged(object[] _params)
	{
		// Clearing the target makes Update look it up again under the new camera's name.
		temporaryTarget = null;
		ResetCamera();
		
		// only if the value is originaly set above zero -> not like in school
		if(settings.itemCorrectPixelDistance > 0)
		{
			activeCamera = k.cameraManager.GetCurrentCamera();
			
			UpdateItemCorrectDistance();
		}
	}
	
	public override void OnLanguageChanged()
	{
		base.OnLanguageChanged();
		
		// Refreshes the question text for the new language, but only while the quiz window is
		// visible.
		if(isActive && windowQuiz && windowQuiz.enabled)
		{
			DoShowQuestion();
		}
	}
	#endregion
}
