/*
 * Assembles a scrollable panel from a scroll content rect and, when useScrollBar is set, a
 * GUIHierarchyScrollBar created as a child. InitializeHierarchy builds the content first, because
 * the bar is linked to the content's ScrollRect. It then registers an order that lists the content
 * before the bar. Orientation, bar size and image ids are copied onto the bar before it
 * initializes. A drag delegate object reaches the content whether it is set before or after the
 * content exists.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;


[Serializable]
public class GUIHierarchyScrollPanel : GUIHierarchyGraphic {

	#region Members
	
	public GUIHierarchyScrollPanelOrientation orientation = GUIHierarchyScrollPanelOrientation.Vertical;
	public bool useScrollBar = true;
	public GUIHierarchyScrollBar scrollBar;
	public bool useScrollShadows = true;
	public int scrollBarSize = 30;
	public string scrollBarImageId = "";
	public string scrollBarHandleImageId = "";
	public GUIHierarchyScrollRect scrollContentRect;
	
	protected GameObject dragDelegateObject;
	
	#endregion

	#region Methods
	
	#region Unity Methods
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Start()
	{
		base.Start();
	}
	
	public override void Update()
	{
		base.Update();
	}
	
	#endregion

	#region GUIHierarchy Methods
	
	public override bool InitializationRequirementsMet() 
	{
		if (initialized) {
			return false;
		}
		
		return true;
	}

	public override bool ReadyToInitialize() 
	{
		return InitializationAllowed() && InitializationRequirementsMet();
	}

	public override void Initialize()
	{
		base.Initialize();
		AddHierarchyElement(scrollContentRect);
		AddHierarchyElement(scrollBar);
		AddHierarchyGraphic(scrollBar);
	}

	public virtual void InitializeScrollBar() 
	{

		// Each call creates a fresh child and adds the GUIHierarchyScrollBar component to the
		// created object.
		RectTransform scrollBarRectTransform = manager.CreateUIElement("scrollBar", rectTransform, null);
		scrollBar = scrollBarRectTransform.gameObject.AddComponent<GUIHierarchyScrollBar>();
		
		// Copied before Initialize, because the bar's setup reads these values while it builds its
		// wrapper, handle and layout.
		scrollBar.orientation = orientation;
		scrollBar.size = scrollBarSize;
		scrollBar.barImageId = scrollBarImageId;
		scrollBar.handleImageId = scrollBarHandleImageId;
		
		// The manager must be set before Initialize, because the bar's InitializeHierarchy uses manager
		// to build its parts.
		scrollBar.SetManager(manager);

		// Left unassigned if the content has no ScrollRect; the bar's SetupScrollRect then links
		// nothing.
		if (scrollContentRect != null && scrollContentRect.scrollRect != null) {
			scrollBar.scrollRect = scrollContentRect.scrollRect;
		}

		scrollBar.Initialize();

	}

	public virtual void InitializeScrollContent() 
	{
		
		if (!scrollContentRect) {
			scrollContentRect = manager.CreateGUIHierarchyScrollRect("scrollContentRect", transform);
		}
		
		if (scrollContentRect && dragDelegateObject) {
			scrollContentRect.SetDragDelegateObject(dragDelegateObject);
		}
		
		// Set before Initialize so that they are in place when the content initializes.
		scrollContentRect.autoResetAtContentInit = true;
		scrollContentRect.autoUpdateHeightChange = true;
		
		scrollContentRect.Initialize();
		
		// A flexible width and height of 1 let a parent layout group stretch the content in both
		// directions.
		scrollContentRect.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		scrollContentRect.layoutElementSettings.flexibleWidth = 1;
		scrollContentRect.layoutElementSettings.flexibleHeight = 1;
		scrollContentRect.SetLayoutElement(scrollContentRect.layoutElementSettings);
	}

	public override void InitializeHierarchy() 
	{
		base.InitializeHierarchy();
		InitializeScrollContent();
		if (useScrollBar) {
			InitializeScrollBar();
		}
		
		// True only when a bar was actually built; with useScrollBar off, no order is registered.
		if (scrollContentRect != null && scrollBar != null && scrollBar.wrapper != null) {
			GUIHierarchyElementRectTransformOrder order = new GUIHierarchyElementRectTransformOrder();
			order.elements = order.elements.Concat(new GUIHierarchyElement[]{scrollContentRect}).ToArray<GUIHierarchyElement>();
			order.elements = order.elements.Concat(new GUIHierarchyElement[]{scrollBar}).ToArray<GUIHierarchyElement>();
			AddRectTransformOrder(order);
		}

	}

	public override void UpdateSprite() 
	{
		base.UpdateSprite();
	}
	
	public override void SetManager() 
	{
		base.SetManager();

	}

	public override void SetupAutoLayout() 
	{
		base.SetupAutoLayout();
	}
	
	public override void UpdateAutoLayout() 
	{
		base.UpdateAutoLayout();
	}
	
	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType) 
	{
		base.ForceUpdateAutoLayout(changeType);
	}
	
	public override void UpdateLayoutOrientation() 
	{
		base.UpdateLayoutOrientation();
	}
	
	public virtual void SetDragDelegateObject(GameObject _dragDelegateObject) 
	{
		dragDelegateObject = _dragDelegateObject;
		// The content may not exist yet; in that case InitializeScrollContent forwards the stored
		// object when it builds the content.
		if (scrollContentRect && dragDelegateObject) {
			scrollContentRect.SetDragDelegateObject(_dragDelegateObject);
		}
	}


	public virtual void OnMove() 
	{
		RenderSharp.Debug.Log ("OnMove");
	}
	
	#endregion
	
	#endregion
	
}
