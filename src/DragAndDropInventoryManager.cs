using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public enum DragAndDropInventoryAlignment
{
	Right,
	Left
}


public enum DragAndDropInventoryManagerLayoutType
{
	Vertical,
	Horizontal
}

[System.Serializable]
public class DragAndDropInventoryManager : MonoBehaviour, IDragHandler, IScrollHandler, IPointerEnterHandler, IPointerExitHandler
{
	#region Inner Classes
	#endregion
	
	#region Public Variables
	[HideInInspector]
	public string additionalProperties;

	/// <summary>
	/// The drag and drop camera.
	/// </summary>
	public kCameraControl dragAndDropCamera;
	
	/// <summary>
	/// The inventory camera.
	/// </summary>
	public Camera inventoryCamera;
	
	/// <summary>
	/// The inventory layer.
	/// </summary>
	public int inventoryLayer;
	
	/// <summary>
	/// The inventory depth offset.
	/// </summary>
	public float inventoryDepthOffset;
	
	/// <summary>
	/// <c>true</c> if we should rotate the camera hit plane; otherwise, <c>false</c>.
	/// </summary>
	public bool rotateHitplane;
	
	/// <summary>
	/// <c>true</c> if we want to rotate the item to face the camera; otherwise, <c>false</c>.
	/// </summary>
	public bool rotateItemsByNormal;
	
	/// <summary>
	/// The inventory canvas.
	/// </summary>
	public Canvas inventoryCanvas;
	
	/// <summary>
	/// The own rect transform.
	/// </summary>
	public RectTransform ownRectTransform;

	/// <summary>
	/// The inventory canvas rect transform.
	/// </summary>
	public RectTransform inventoryCanvasRectTransform;
	
	/// <summary>
	/// The inventory scroll rect.
	/// </summary>
	public ScrollRect inventoryScrollRect;
	
	/// <summary>
	/// The inventory content.
	/// </summary>
	public RectTransform inventoryContent;
	
	/// <summary>
	/// The drag and drop hierarchy.
	/// </summary>
	public DragAndDropHierarchy dragAndDropHierarchy;
	
	/// <summary>
	/// The logic drag and drop.
	/// </summary>
	public LogicDragAndDrop logicDragAndDrop;
	
	/// <summary>
	/// <c>true</c> if we need to update inventory depth; otherwise, <c>false</c>.
	/// </summary>
	public bool updateInventoryDepth;
	
	/// <summary>
	/// <c>true</c> if we need to reset inventory position; otherwise, <c>false</c>.
	/// </summary>
	public bool resetInventoryPosition;

	#endregion
	#region Protected Variables
	#endregion
	#region Private Variables
	/// <summary>
	/// The inventory canvas group.
	/// </summary>
	private CanvasGroup inventoryCanvasGroup;
	
	/// <summary>
	/// The selected parent.
	/// </summary>
	private Transform selectedParent;
	
	/// <summary>
	/// The unselected parent.
	/// </summary>
	private Transform unselectedParent;
	
	/// <summary>
	/// The cumulative inventory depth.
	/// </summary>
	private float cumulativeInventoryDepth = 0f;
	
	/// <summary>
	/// The current cumulative inventory depth.
	/// </summary>
	private float currentCumulativeInventoryDepth = 0f;
	
	/// <summary>
	/// <c>true</c> if the scroll rect is enabled; otherwise, <c>false</c>.
	/// </summary>
	private bool scrollRectEnabled;
	
	/// <summary>
	/// Last index of the object.
	/// </summary>
	private int lastObjectIndex = 0;
	
	/// <summary>
	/// <c>true</c> if we are dragging; otherwise, <c>false</c>.
	/// </summary>
	private bool dragging;
	
	/// <summary>
	/// The active camera.
	/// </summary>
	private kCameraControl activeCamera;
	
	/// <summary>
	/// The camera orbit.
	/// </summary>
	private kCameraOrbit cameraOrbit;
	
	/// <summary>
	/// <c>true</c> if the camera should be frozen; otherwise, <c>false</c>.
	/// </summary>
	private bool cameraShouldBeFrozen;
	
	/// <summary>
	/// <c>true</c> if the camera is actually frozen; otherwise, <c>false</c>.
	/// </summary>
	private bool cameraActuallyFrozen;
	
	/// <summary>
	/// The in place count.
	/// </summary>
	private int inPlaceCount = 0;
	
	/// <summary>
	/// The last in place count.
	/// </summary>
	private int lastInPlaceCount = 0;
	
	/// <summary>
	/// The middle clipping plane height.
	/// </summary>
	private float middleClippingPlaneHeight;
	
	/// <summary>
	/// The middle clipping plane width.
	/// </summary>
	private float middleClippingPlaneWidth;
	
	/// <summary>
	/// The target distance.
	/// </summary>
	private float targetDistance = 0f;
	
	/// <summary>
	/// The height of the inventory.
	/// </summary>
	private float inventoryHeightOffset = 0f;
	
	/// <summary>
	/// The target position offset.
	/// </summary>
	private float targetPositionOffset = 0f;
	
	/// <summary>
	/// The original target screen position.
	/// </summary>
	private Vector3 originalTargetScreenPosition = Vector3.zero;
	
	/// <summary>
	/// The projected original target position.
	/// </summary>
	private Vector3 projectedOriginalTargetPosition = Vector3.zero;
	
	/// <summary>
	/// The target screen position.
	/// </summary>
	private Vector3 targetScreenPosition = Vector3.zero;
	
	/// <summary>
	/// The projected target position.
	/// </summary>
	private Vector3 projectedTargetPosition = Vector3.zero;
	
	/// <summary>
	/// The projected target position delta.
	/// </summary>
	private float projectedTargetPositionDelta = 0f;
	
	/// <summary>
	/// The rect transform.
	/// </summary>
	private RectTransform rectTransform;
	
	/// <summary>
	/// The last alignment.
	/// </summary>
	private DragAndDropInventoryAlignment lastAlignment;
	
	/// <summary>
	/// <c>true</c> if we are allowed to move; otherwise, <c>false</c>.
	/// </summary>
	private bool allowMove;
	
	/// <summary>
	/// <c>true</c> if the pointer is over this gameObject; otherwise, <c>false</c>.
	/// </summary>
	private bool pointerOver;
	
	/// <summary>
	/// Used by IScrollHandler.
	/// <para>(These are merely local variables declared here to avoid clutter within the main logic).</para>
	/// </summary>
	private Vector2 tempVec2 = new Vector2();
	
	/// <summary>
	/// Used by IScrollHandler.
	/// <para>(These are merely local variables declared here to avoid clutter within the main logic).</para>
	/// </summary>
	private Vector3 depthVector = new Vector3();
	
	/// <summary>
	/// Used by IScrollHandler.
	/// <para>(These are merely local variables declared here to avoid clutter within the main logic).</para>
	/// </summary>
	private Vector2 inventorySize = new Vector2();
	
	/// <summary>
	/// <c>true</c> if we need to update click objects; otherwise, <c>false</c>.
	/// </summary>
	private bool updateClickObjects;
	
	/// <summary>
	/// <c>true</c> if click objects assigned to inventory layer; otherwise, <c>false</c>.
	/// </summary>
	private bool clickObjectToInventoryLayer;
	
	/// <summary>
	/// <c>true</c> if click objects are assigned to inventory parents; otherwise, <c>false</c>.
	/// </summary>
	private bool clickObjectToInventoryParent;
	
	/// <summary>
	/// The inventory manager layout type.
	/// </summary>
	private DragAndDropInventoryManagerLayoutType layoutType;
	
	/// <summary>
	/// The tmpV2.
	/// </summary>
	private Vector2 tmpV2;
	
	/// <summary>
	/// The inventory camera object.
	/// </summary>
	private GameObject inventoryCameraObj;
	
	/// <summary>
	/// The width of the inventory content.
	/// </summary>
	private float inventoryContentWidth;
	
	/// <summary>
	/// <c>true</c> if inventory scroll rect enabled; otherwise, <c>false</c>.
	/// </summary>
	private bool inventoryScrollRectEnabled;
	#endregion
	#region Public Functions
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	public virtual void Awake()
	{
		int i = 0;

		// Initialize all click objects.
		if(dragAndDropHierarchy != null)
		{
			for(i = 0; i < dragAndDropHierarchy.clickObjects.Length; i ++)
			{
				dragAndDropHierarchy.clickObjects[i].SetDragAndDropInventoryManager(this);
				dragAndDropHierarchy.clickObjects[i].SetMeshObjectPositionOffset(meshObjectPositionOffset);
				dragAndDropHierarchy.clickObjects[i].SetRotateHitplane(rotateHitplane);
				dragAndDropHierarchy.clickObjects[i].SetRotateByNormal(rotateItemsByNormal, rotateByNormalEulerAngles);
			}
		}

		// Update logicDragAndDrop
		if(logicDragAndDrop && dragAndDropHierarchy)
		{
			logicDragAndDrop.SetDragAndDropHierarchy(dragAndDropHierarchy);
			logicDragAndDrop.SetStartDragAndDropCallbackObject(gameObject);
		}

		if(rectTransform == null)
		{
			rectTransform = GetComponent<RectTransform>();
		}

		// Update alignment.
		UpdateAlignment();
		
		// Allow MoveCamera direction controls by inventory.
		if(logicDragAndDrop != null)
		{
			// Both checks run, so when both scroll directions are on, the vertical setting wins.
			if(inventoryScrollRect.horizontal == true)
			{
				logicDragAndDrop.SetMoveCameraDirections(true, true, true, false);
			}
			
			if(inventoryScrollRect.vertical == true)
			{
				logicDragAndDrop.SetMoveCameraDirections(true, false, true, true);
			}
		}
	}
	
	/// <summary>
	/// Starts the drag and drop.
	/// </summary>
	public virtual void StartDragAndDrop()
	{
		ResetInventoryPosition();
	}
	
	/// <summary>
	/// Updates the alignment.
	/// </summary>
	public virtual void UpdateAlignment()
	{
		switch(alignment)
		{
			case DragAndDropInventoryAlignment.Left:
				// Disable left bar, enable right bar.
				k.zoom.SetLeftBarActive(false);
				k.zoom.SetRightBarActive(true);
				
				// Change anchors to left.
				tempVec2 = rectTransform.anchorMin;
				// The left alignment pins anchors and pivot to x = 0, and the right alignment to x
				// = 1. The zoom bar on the opposite side stays visible.
				tempVec2.x = 0;
				rectTransform.anchorMin = tempVec2;
				tempVec2 = rectTransform.anchorMax;
				tempVec2.x = 0;
				rectTransform.anchorMax = tempVec2;
				
				// Change pivot to left.
				tempVec2 = rectTransform.pivot;
				tempVec2.x = 0;
				rectTransform.pivot = tempVec2;
			break;
			case DragAndDropInventoryAlignment.Right:
				// Disable right bar, enable left bar.
				k.zoom.SetLeftBarActive(true);
				k.zoom.SetRightBarActive(false);
				
				// Change anchors to right.
				tempVec2 = rectTransform.anchorMin;
				tempVec2.x = 1;
				rectTransform.anchorMin = tempVec2;
				tempVec2 = rectTransform.anchorMax;
				tempVec2.x = 1;
				rectTransform.anchorMax = tempVec2;
				
				// Change pivot to right.
				tempVec2 = rectTransform.pivot;
				tempVec2.x = 1;
				rectTransform.pivot = tempVec2;
			break;
		}
		
		// Update lastAlignment.
		lastAlignment = alignment;
	}
	
	/// <summary>
	/// Handles the selection change.
	/// </summary>
	/// <param name="clickObject">Click object.</param>
	/// <param name="selected">If set to <c>true</c> selected.</param>
	public virtual void OnSelectionChange(DragAndDropClick clickObject, bool selected)
	{
	}
	
	/// <summary>
	/// Resets the inventory position.
	/// </summary>
	public virtual void ResetInventoryPosition()
	{
		int i = 0;
		
		// Reset click objects.
		for(i = 0; i < dragAndDropHierarchy.clickObjects.Length; i ++)
		{
			dragAndDropHierarchy.clickObjects[i].CreateMeshBounds();
			// Zeroing every part marks it as not laid out, so Update rebuilds the tray. Mesh
			// bounds are recomputed first so sizes are current.
			dragAndDropHierarchy.clickObjects[i].SetInventoryPosition(Vector3.zero);
			dragAndDropHierarchy.clickObjects[i].meshObject.gameObject.layer = dragAndDropHierarchy.gameObject.layer;
		}
	}
	
	/// <summary>
	/// Updates the type of the layout.
	/// </summary>
	public virtual void UpdateLayoutType()
	{
		if(inventoryScrollRect.vertical == true)
		{
			// The vertical scroll flag takes priority. Layout changes only when the scroll
			// direction differs from the current layout.
			if(layoutType == DragAndDropInventoryManagerLayoutType.Horizontal)
			{
				ChangeLayoutType(DragAndDropInventoryManagerLayoutType.Vertical);
			}
		}
		else if(inventoryScrollRect.horizontal == true)
		{
			if(layoutType == DragAndDropInventoryManagerLayoutType.Vertical)
			{
				ChangeLayoutType(DragAndDropInventoryManagerLayoutType.Horizontal);
			}
		}
	}
	
	/// <summary>
	/// Updates the inventory content pivot.
	/// </summary>
	public virtual void UpdateInventoryContentPivot()
	{
		// Get current pivot.
		tmpV2 = inventoryContent.pivot;
		
		switch(layoutType)
		{
			case DragAndDropInventoryManagerLayoutType.Vertical:
				// Update tmpV2.x.
				tmpV2.x = Mathf.Lerp(inventoryContent.pivot.x, inventoryContentDesiredPivot, Time.deltaTime * 10);
			break;
			case DragAndDropInventoryManagerLayoutType.Horizontal:
				// Update tmpV2.y.
				tmpV2.y = Mathf.Lerp(inventoryContent.pivot.y, inventoryContentDesiredPivot, Time.deltaTime * 10);
			break;
		}
		
		// Set inventoryContent.pivot with tmpV2.
		inventoryContent.pivot = tmpV2;
	}
	
	/// <summary>
	/// Changes the type of the layout.
	/// </summary>
	/// <param name="_layoutType">Layout type.</param>
	public virtual void ChangeLayoutType(DragAndDropInventoryManagerLayoutType _layoutType)
	{
		layoutType = _layoutType;
		
		switch(_layoutType)
		{
			case DragAndDropInventoryManagerLayoutType.Vertical:
				// Reset ownRectTransform UI.
				ownRectTransform.localPosition = Vector3.zero;
				ownRectTransform.localScale = Vector3.one;
				ownRectTransform.localEulerAngles = new Vector3(0, 0, 0);
				// The vertical layout is anchored across the full height at the right edge, 0.7
				// wide. Content is rotated 180 degrees about Y to face the camera.
				ownRectTransform.anchorMin = new Vector2(1, 0);
				ownRectTransform.anchorMax = new Vector2(1, 1);
				ownRectTransform.anchoredPosition = new Vector2(0, 0);
				ownRectTransform.sizeDelta = new Vector2(0.7f, 0);
				ownRectTransform.pivot = new Vector2(1, 0.5f);
				
				// Reset inventoryContent UI.
				inventoryContent.localPosition = new Vector3(-0.35f, 1, 0);
				inventoryContent.localScale = Vector3.one;
				inventoryContent.localEulerAngles = new Vector3(0, 180, 0);
				inventoryContent.anchorMin = new Vector2(0, 0.5f);
				inventoryContent.anchorMax = new Vector2(1, 0.5f);
				inventoryContent.anchoredPosition = new Vector2(0, 1);
				inventoryContent.sizeDelta = new Vector2(0, 3.4f);
				inventoryContent.pivot = new Vector2(0.5f, 1);
			break;
			case DragAndDropInventoryManagerLayoutType.Horizontal:
				// Reset ownRectTransform UI.
				ownRectTransform.localPosition = Vector3.zero;
				ownRectTransform.localScale = Vector3.one;
				ownRectTransform.localEulerAngles = new Vector3(0, 0, 0);
				// The horizontal layout is anchored across the full width at the bottom, 0.7 high.
				ownRectTransform.anchorMin = new Vector2(0, 0);
				ownRectTransform.anchorMax = new Vector2(1, 0);
				ownRectTransform.anchoredPosition = new Vector2(0, 0);
				ownRectTransform.sizeDelta = new Vector2(0, 0.7f);
				ownRectTransform.pivot = new Vector2(0.5f, 0);
				
				// Reset inventoryContent UI.
				inventoryContent.localPosition = new Vector3(1, -0.35f, 0);
				inventoryContent.localScale = Vector3.one;
				inventoryContent.localEulerAngles = new Vector3(0, 180, 0);
				inventoryContent.anchorMin = new Vector2(0.5f, 0);
				inventoryContent.anchorMax = new Vector2(0.5f, 1);
				inventoryContent.anchoredPosition = new Vector2(0, 1);
				inventoryContent.sizeDelta = new Vector2(3.4f, 0);
				inventoryContent.pivot = new Vector2(0, 0.5f);
			break;
		}
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	public virtual void Update()
	{
		int i = 0;
		
		// Auto-disable scroll rect if inventory is small enough.
		if(inventoryScrollRect.enabled != inventoryScrollRectEnabled ||
		   inventoryContent.rect.width != inventoryContentWidth)
		{
			// A change in content width turns scrolling off for this frame and caches the new
			// width. Later in the same frame, while drag and drop is active, scrolling is set
			// again from scrollRectEnabled.
			if(inventoryContent.rect.width != inventoryContentWidth)
			{
				inventoryScrollRect.enabled = false;
				inventoryContentWidth = inventoryContent.rect.width;
			}
			
			if(inventoryScrollRect.enabled == false)
			{
				// Horizontal layout.
				if(layoutType == DragAndDropInventoryManagerLayoutType.Horizontal)
				{
					tmpV2 = inventoryContent.anchoredPosition;
					// Without scrolling, the horizontal content is shifted so its end lines up
					// with half the tray width.
					tmpV2.x = inventoryContent.rect.width - ownRectTransform.rect.width * 0.5f;
					inventoryContent.anchoredPosition = tmpV2;
				}
			}
		}
		
		// Update inventoryContent pivot.
		UpdateInventoryContentPivot();
		
		// Update layout type.
		UpdateLayoutType();
		
		// Determine canvas visibility.
		if(inventoryCanvas != null)
		{
			// Get inventory canvas group.
			if(inventoryCanvasGroup == null)
			{
				inventoryCanvasGroup = inventoryCanvas.gameObject.GetComponent<CanvasGroup>();
			}
			
			// Setting up run time functions.
			if(inventoryCanvasGroup !=null)
			{
				// If dragAndDropCamera is active.
				if(activeCamera == dragAndDropCamera)
				{
					if(inventoryCanvasGroup.blocksRaycasts == false)
					{
						inventoryCanvasGroup.alpha = 1;
						inventoryCanvasGroup.interactable = true;
						inventoryCanvasGroup.blocksRaycasts = true;
					}
				}
				// If main camera is active.
				else
				{
					if(inventoryCanvasGroup.blocksRaycasts == true)
					{	
						inventoryCanvasGroup.alpha = 0;
						inventoryCanvasGroup.interactable = false;
						inventoryCanvasGroup.blocksRaycasts = false;
					}
				}
			}
		}

		// Detect change in alignment.
		if(alignment != lastAlignment)
		{
			// Update alignment.
			UpdateAlignment();
		}

		
		// Get inventory canvas rect transform if it isn't already defined.
		if(inventoryCanvasRectTransform == null)
		{
			inventoryCanvasRectTransform = inventoryCanvas.gameObject.GetComponent<RectTransform>();
		}

		// Get own rect transform if it isn't already defined.
		if(ownRectTransform == null)
		{
			ownRectTransform = gameObject.GetComponent<RectTransform>();
		}

		// Determine how many inventory objects are in place.
		inPlaceCount = 0;
		// In-place parts get a mesh offset scale of 0, and tray parts a scale of 1.
		for(i = 0; i < dragAndDropHierarchy.clickObjects.Length; i ++)
		{
			if(dragAndDropHierarchy.clickObjects[i].InPlace() == true)
			{
				inPlaceCount ++;
				dragAndDropHierarchy.clickObjects[i].SetMeshObjectPositionOffsetScale(0);
			}
			else
			{
				dragAndDropHierarchy.clickObjects[i].SetMeshObjectPositionOffsetScale(1);
			}
		}
		
		// Update inventory depth if number of objects in place has changed.
		if(inPlaceCount != lastInPlaceCount)
		{
			resetInventoryPosition = true;
			
			// Update lastInPlaceCount.
			lastInPlaceCount = inPlaceCount;
		}
		
		// Reset inventory depth.
		if(resetInventoryPosition == true)
		{
			ResetInventoryPosition();
			resetInventoryPosition = false;
		}
		
		// Update UI for all click objects if we need to update click objects.
		if(updateClickObjects == true)
		{
			for(i = 0; i < dragAndDropHierarchy.clickObjects.Length; i ++)
			{
				UpdateClickObject(dragAndDropHierarchy.clickObjects[i]);
			}
		}
		
		// Update objects only if DragAndDrop is active.
		if(dragAndDropHierarchy != null)
		{
			if(logicDragAndDrop.IsActive() == true)
			{
				// Reset of cumulative inventory depth.
				cumulativeInventoryDepth = 0;
				
				// Get distance from center, this will be our distance offset for first inventory item.
				inventoryHeightOffset = middleClippingPlaneHeight / Screen.height * 44 * kGlobals.skinSize;
				
				// Flag that click objects need updating.
				updateClickObjects = true;
				
				cumulativeInventoryDepth += inventoryHeightOffset;
				
				// Do not allow scroll rect to run away whilst dragging.
				scrollRectEnabled = (pointerOver == true || logicDragAndDrop.GetCommonClickHandler().leftButton.buttonDown == false);
				
				for(i = 0; i < dragAndDropHierarchy.clickObjects.Length; i ++)
				{
					// Only focus on click objects assigned to the inventory.
					if(dragAndDropHierarchy.clickObjects[i].GetInventoryPosition() == Vector3.zero &&
					   dragAndDropHierarchy.clickObjects[i].InPlace() == false)
					{
						// Only focus on click objects with valid mesh bounds.
						if(dragAndDropHierarchy.clickObjects[i].GetMeshBounds().extents != Vector3.zero)
						{
							// Update depth offset.
							
							if(i > 0)
							{
								// Each placed item advances the depth by the previous item's size
								// plus its own, so neighbours are spaced by the sum of their
								// half-extents. When index 0 is skipped, lastObjectIndex may still
								// hold a stale index from an earlier frame.
								cumulativeInventoryDepth += dragAndDropHierarchy.clickObjects[lastObjectIndex].GetInventorySize(); 
							}
							
							cumulativeInventoryDepth += dragAndDropHierarchy.clickObjects[i].GetInventorySize();

							// Determine depth vector direction.
							if(inventoryScrollRect.vertical == true)
							{
								depthVector = Vector3.up * -1;
							}
							else if(inventoryScrollRect.horizontal == true)
							{
								depthVector = Vector3.right;
							}
							
							// Update inventory position of click object.
							dragAndDropHierarchy.clickObjects[i].SetInventoryPosition(depthVector * cumulativeInventoryDepth);
						}
						
						// Update UI.
						dragAndDropHierarchy.clickObjects[i].transform.parent.localPosition = dragAndDropHierarchy.clickObjects[i].GetInventoryPosition();
						
						// Store lastObjectIndex.
						lastObjectIndex = i;
					}
				}
				
				// Determine whether to update currentCumulativeInventoryDepth.
				if(cumulativeInventoryDepth - inventoryHeightOffset > 0)
				{
					cumulativeInventoryDepth += dragAndDropHierarchy.clickObjects[lastObjectIndex].GetInventorySize();
					currentCumulativeInventoryDepth = cumulativeInventoryDepth;
				}

				if(cumulativeInventoryDepth - inventoryHeightOffset > 0 || updateInventoryDepth == true)
				{
					// Determine inventoryContentSizeDelta.
					tempVec2 = inventoryContent.sizeDelta;
					
					if(layoutType == DragAndDropInventoryManagerLayoutType.Vertical)
					{
						// The content is never smaller than the viewport. Twice the offset pads
						// both ends of the list.
						tempVec2.y = Mathf.Max(rectTransform.sizeDelta.y, currentCumulativeInventoryDepth + inventoryHeightOffset * 2);
					}
					else
					{
						tempVec2.x = Mathf.Max(rectTransform.sizeDelta.x, currentCumulativeInventoryDepth + inventoryHeightOffset * 2);
					}
					
					inventoryContent.sizeDelta = tempVec2;
				}

				if(cameraOrbit != null)
				{
					// Determine projected original center position.
					originalTargetScreenPosition = cameraOrbit.GetComponent<Camera>().WorldToScreenPoint(cameraOrbit.GetOriginals().targetTransform.position);
					projectedOriginalTargetPosition = cameraOrbit.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(originalTargetScreenPosition.x, originalTargetScreenPosition.y, targetDistance));

					// Determine projected center position.
					targetScreenPosition = cameraOrbit.GetComponent<Camera>().WorldToScreenPoint(cameraOrbit.target.position);
					projectedTargetPosition = cameraOrbit.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(targetScreenPosition.x, targetScreenPosition.y, targetDistance));
					
					// Heights are dropped so only the horizontal drift of the orbit target from
					// its original position is measured.
					projectedOriginalTargetPosition.y = 0;
					projectedTargetPosition.y = 0;

					projectedTargetPositionDelta = Vector3.Distance(projectedOriginalTargetPosition, projectedTargetPosition);

					Debug.DrawLine(projectedOriginalTargetPosition, projectedTargetPosition, Color.red);

					// Determine whether we should position to the right or left depending on the projected value.
					if(Vector3.Distance(projectedTargetPosition + cameraOrbit.transform.right * 0.001f, projectedOriginalTargetPosition) > 
					   Vector3.Distance(projectedTargetPosition - cameraOrbit.transform.right * 0.001f, projectedOriginalTargetPosition))
					{
						targetPositionOffset = 0;
					}
					else
					{
						targetPositionOffset = projectedTargetPositionDelta;					
					}

					// Update ownRectTransform size delta.
					inventorySize.x = Mathf.Min(trayWidth, ((middleClippingPlaneWidth - minimumWidth) * 0.5f) - targetPositionOffset);
					// A negative sizeDelta on an axis anchored across the full height shrinks the
					// tray by the offset at each end.
					inventorySize.y = inventoryHeightOffset * -2;
					tempVec2 = ownRectTransform.sizeDelta;
					
					if(layoutType == DragAndDropInventoryManagerLayoutType.Vertical)
					{
						tempVec2.x = inventorySize.x;
						tempVec2.y = inventorySize.y;
					}
					else
					{
						// In the horizontal layout the width and height roles swap, matching the
						// anchors set in ChangeLayoutType.
						tempVec2.x = inventorySize.y;
						tempVec2.y = inventorySize.x;
					}
					
					ownRectTransform.sizeDelta = tempVec2;
				}

				// Update inventory scroll rect enabled state.
				SetInventoryScrollRectEnabled(scrollRectEnabled);
			}
		}
		
		// Update UI components.
		if(logicDragAndDrop && inventoryCanvas)
		{
			// Determine our activeCamera.
			if(activeCamera != k.cameraManager.GetCurrentCamera())
			{
				activeCamera = k.cameraManager.GetCurrentCamera();
			}
			
			// Create inventory camera if no inventory camera manager exists, and dragAndDropCamera is defined.
			if(logicDragAndDrop.GetDragAndDropInventoryCameraManager() == null &&
			   dragAndDropCamera != null)
			{
				// Made only once and only when no inventory camera manager exists. It draws just
				// inventoryLayer and clears depth only, so parts render over the scene.
				if(inventoryCamera == null)
				{
					inventoryCameraObj = new GameObject("inventoryCamera");
					inventoryCamera = inventoryCameraObj.AddComponent<Camera>();
					inventoryCamera.transform.parent = dragAndDropCamera.transform;
					inventoryCamera.transform.localPosition = Vector3.zero;
					inventoryCamera.transform.localRotation = Quaternion.identity;
					inventoryCamera.cullingMask = 1 << inventoryLayer;
					inventoryCamera.clearFlags = CameraClearFlags.Depth;
					inventoryCamera.depth = 1;
					
					if(cameraOrbit != null)
					{
						// Sits just above the orbit camera's depth so it renders after it.
						inventoryCamera.depth = cameraOrbit.GetComponent<Camera>().depth + 0.01f;
					}
				}
				
				if(inventoryCamera != null)
				{
					inventoryCamera.enabled = dragAndDropCamera.GetComponent<Camera>().enabled;
					// Matching the field of view keeps tray items aligned with the canvas sized
					// from the same field of view.
					inventoryCamera.fieldOfView = activeCamera.GetComponent<Camera>().fieldOfView;
				}
			}
			
			// Update widget.worldCamera.
			inventoryCanvas.worldCamera = activeCamera.GetComponent<Camera>();
			
			// Only update inventoryWidget properties if a target exists.
			if(activeCamera != null && activeCamera.target != null && activeCamera == logicDragAndDrop.mainCamera)
			{
				// The canvas is parented to the camera target so it follows orbit and pan. It is
				// only re-parented when the target changes, so localPosition is not reset on every
				// frame.
				if(inventoryCanvas.transform.parent == null || inventoryCanvas.transform.parent.gameObject != activeCamera.target.gameObject)
				{
					// Set inventoryWidget transform parent to active camera's target.
					inventoryCanvas.transform.SetParent(activeCamera.target);
					inventoryCanvas.transform.localPosition = Vector3.zero;
				}
				
				// Update position of inventoryWidget.
				inventoryCanvas.transform.rotation = activeCamera.GetCurrentRotation();
				
				// Distance from camera to target.
				targetDistance = Vector3.Distance(activeCamera.GetCurrentPosition(), activeCamera.target.position);
				
				// If inventory depth offset is set, update inventoryWidget position.
				if(inventoryDepthOffset != 0)
				{
					// Moves the canvas along the view direction. targetDistance grows by the same
					// amount so the frustum size is measured at the canvas plane.
					inventoryCanvas.transform.localPosition = (inventoryCanvas.transform.rotation * Vector3.forward) * inventoryDepthOffset;
					targetDistance += inventoryDepthOffset;
				}
				
				// Update inventory clipping plane properties.
				middleClippingPlaneHeight = 2.0f * Mathf.Tan(activeCamera.GetComponent<Camera>().fieldOfView * 0.5f * Mathf.Deg2Rad) * targetDistance;
				// Width follows from the screen aspect ratio; adding 0f forces float division so
				// integer screen sizes do not truncate. With a height of 2.31 on 1920x1080 the
				// width is about 4.11.
				middleClippingPlaneWidth = middleClippingPlaneHeight * ((Screen.width + 0f) / Screen.height);
				
				// Set inventoryCanvasRectTransform.sizeDelta to modified values.
				tempVec2 = inventoryCanvasRectTransform.sizeDelta;
				tempVec2.x = middleClippingPlaneWidth;
				tempVec2.y = middleClippingPlaneHeight;
				inventoryCanvasRectTransform.sizeDelta = tempVec2;
				
				// If dragging, freeze camera.
				if(dragging == true)
				{
					cameraShouldBeFrozen = true;
				}
				else
				{
					cameraShouldBeFrozen = false;
				}
				
				// Freeze camera.
				cameraActuallyFrozen = cameraShouldBeFrozen;
				
				// If drag and drop is freezing cameras, keep the camera frozen.
				if(logicDragAndDrop.IsCameraFreezed() == true)
				{
					if(cameraShouldBeFrozen == false)
					{
						cameraActuallyFrozen = true;
					}
				}
				
				activeCamera.SetInputEnabled(!cameraActuallyFrozen);
				
				// Reset dragging flag.
				dragging = false;
			}
		}
		
		if(activeCamera != null)
		{
			if(cameraOrbit != null)
			{
				Debug.DrawLine(cameraOrbit.GetOriginals().targetTransform.position, cameraOrbit.GetOriginals().targetTransform.position + cameraOrbit.transform.right * minimumWidth * 0.5f, new Color(0, 1, 0, 0.25f));
				Debug.DrawLine(cameraOrbit.GetOriginals().targetTransform.position, cameraOrbit.GetOriginals().targetTransform.position + cameraOrbit.transform.right * minimumWidth * -0.5f, new Color(0, 1, 0, 0.25f));	
			}
			
			// Get camera orbit component from active camera.
			cameraOrbit = activeCamera.gameObject.GetComponent<kCameraOrbit>();
		}
	}
	
	/// <summary>
	/// Gets the zoom.
	/// </summary>
	/// <returns>The zoom.</returns>
	/// <param name="cameraOrbit">Camera orbit.</param>
	public virtual float GetZoom(kCameraOrbit cameraOrbit)
	{
		float z = 0;
		
		// A null orbit returns 0. Each zoom method reads its own normalized measure.
		if(cameraOrbit != null)
		{
			switch(cameraOrbit.zoomMethod)
			{
				case ZoomMethod.Position:
					z = cameraOrbit.GetTargetDistanceNormalized(false);
				break;
				case ZoomMethod.FieldOfView:
					z = cameraOrbit.GetFieldOfViewNormalized(false);
				break;
				case ZoomMethod.Orthographic:
					z = cameraOrbit.GetOrthographicSizeNormalized(false);
				break;
			}
		}
		
		return z;
	}
	
	/// <summary>
	/// Resets the selection.
	/// </summary>
	public virtual void ResetSelection()
	{
		int i = 0;
		bool setAllToFalse = true;
		
		// Determine if any objects are currently being dragged.
		for(i = 0; i < dragAndDropHierarchy.clickObjects.Length; i ++)
		{
			if(dragAndDropHierarchy.clickObjects[i].IsDragged() == true)
			{
				setAllToFalse = false;
			}
		}
		
		// Reset all selected objects.
		if(setAllToFalse == true)
		{
			// Reset click object selections.
			for(i = 0; i < dragAndDropHierarchy.clickObjects.Length; i ++)
			{
				dragAndDropHierarchy.clickObjects[i].SetSelection(false);
			}		
		}
	}
	
	/// <summary>
	/// Sets the inventory scroll rect enabled.
	/// </summary>
	/// <param name="_enabled">If set to <c>true</c> enabled.</param>
	public virtual void SetInventoryScrollRectEnabled(bool _enabled)
	{
		inventoryScrollRect.enabled = _enabled;
	}
	
	/// <summary>
	/// Raises the scroll event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public virtual void OnScroll(PointerEventData eventData)
	{
		// Disable inventory scroll rect.
		SetInventoryScrollRectEnabled(false);
	}
	
	private Vector2 pressPosition = Vector2.zero;
	private Vector2 dragPosition = Vector2.zero;
	private Vector2 dragDelta = Vector2.zero;
	
	/// <summary>
	/// Raises the drag event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public virtual void OnDrag(PointerEventData eventData)
	{
		// Determine pressPosition, dragPosition, and dragDelta.
		pressPosition = eventData.pressPosition;
		dragPosition = eventData.position;
		dragDelta = dragPosition - pressPosition;
		
		// Allow move is false by default.
		allowMove = false;
		
		// Require a minimum distance for allowMove consideration.
		if(dragDelta.magnitude > rectTransform.rect.width * 0.5f)
		{
			// We need to check what direction has the greatest delta. We are only interested in greatest axis direction.
			if(Mathf.Abs(dragDelta.x) > Mathf.Abs(dragDelta.y))
			{
				allowMove = true;
			}
			else
			{
				// If pointer isn't over the inventory, or inventoryContentDesiredPivot is below zero, also allow moves in a vertical direction.
				if(pointerOver == false || inventoryContentDesiredPivot < 0)
				{
					allowMove = true;
				}
			}
		}
		
		// Reset selection if neccesary.
		ResetSelection();
		
		// Dragging the inventory.
		dragging = true;
	}
	
	/// <summary>
	/// Raises the pointer enter event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public virtual void OnPointerEnter(PointerEventData eventData)
	{
		pointerOver = true;
	}
	
	/// <summary>
	/// Raises the pointer exit event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public virtual void OnPointerExit(PointerEventData eventData)
	{
		pointerOver = false;
	}
	#endregion
	#region Protected Functions
	#endregion
	#region Private Functions
	/// <summary>
	/// Updates the click object.
	/// </summary>
	/// <param name="clickObject">Click object.</param>
	public virtual void UpdateClickObject(DragAndDropClick clickObject)
	{
		// Determine inventory and scene transform parents.
		selectedParent = dragAndDropHierarchy.transform;
		unselectedParent = inventoryContent;

		// Update click objects to use allowMove.
		clickObject.SetAllowMove(allowMove);
		
		// Determine whether click object should be assigned to inventory layer (hide from DragAndDrop system).
		if(logicDragAndDrop.IsActive() == true)
		{
			// Only parts not yet placed go to the inventory layer, which keeps them out of the
			// drag and drop system while they sit in the tray.
			clickObjectToInventoryLayer = (clickObject.InPlace() == false);
		}
		else
		{
			clickObjectToInventoryLayer = false;
		}
		
		// Update click objects with appropriate layers.
		if(logicDragAndDrop.GetDragAndDropInventoryCameraManager() == null)
		{
			if(clickObjectToInventoryLayer == true)
			{
				clickObject.SetMeshLayer(inventoryLayer);
			}
			else
			{
				clickObject.SetMeshLayer(dragAndDropHierarchy.gameObject.layer);
			}
		}
		
		// Apply inventory rotation to click objects parented to the inventory.
		// This will rotation to, and only to, the clickObjects assigned to the inventory.
		if(clickObject.transform.parent.parent.gameObject == inventoryContent.gameObject)
		{
			clickObject.transform.parent.localEulerAngles = inventoryItemRotation;
		}

		// Determine whether click object should be assigned to inventory parent.
		if((clickObject.selected == false || allowMove == false) &&
		   clickObject.InPlace() == false &&
		   logicDragAndDrop.IsActive() == true)
		{
			clickObjectToInventoryParent = true;
		}
		else
		{
			clickObjectToInventoryParent = false;
		}
		
		// Unselected click objects get parented to the inventory.
		if(clickObjectToInventoryParent == true)
		{
			// Only update if parent isn't already the inventory.
			if(clickObject.transform.parent.parent != unselectedParent)
			{
				// The part's parent transform is moved rather than the part itself. Inventory
				// scale is applied before the position is set.
				clickObject.transform.parent.SetParent(unselectedParent);
				clickObject.ApplyInventoryScale(true);
				
				// Set meshObject transform offset.
				clickObject.transform.parent.localPosition = clickObject.GetInventoryPosition();

				// Apply inventory click object rotation based upon camera position.
				if(rotateItemsByNormal == true && 
				   activeCamera != null)
				{
					// Faces the part toward the camera by looking opposite to the camera's forward
					// direction.
					clickObject.transform.parent.rotation = Quaternion.LookRotation(activeCamera.transform.forward * -1);
				}
			}
		}
		// Selected, in-place or inactive click objects get parented to the scene.
		else
		{
			// Only update if parent isn't already the scene.
			if(clickObject.transform.parent.parent != selectedParent)
			{
				clickObject.transform.parent.SetParent (selectedParent);
				
				// Reset position.
				if(logicDragAndDrop.IsActive() == false)
				{
					clickObject.ResetPosition();
					clickObject.ResetRotation();
				}

				clickObject.ApplyInventoryScale(false);
			}
		}
	}
	#endregion
	
	#region Public Variables
	public DragAndDropInventoryAlignment alignment = DragAndDropInventoryAlignment.Right;
	public Vector3 inventoryItemRotation = Vector3.zero;
	public Vector3 meshObjectPositionOffset = Vector3.zero;
	public Vector3 rotateByNormalEulerAngles = Vector3.zero;
	public float trayWidth = 0.7f;
	public float minimumWidth = 1.12f;
	public float minimumZoom = 0.3f;
	#endregion
	#region Private Variables
	private float inventoryContentDesiredPivot = 0.5f;
	#endregion
}
