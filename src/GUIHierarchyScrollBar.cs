/*
 * Builds and drives a UI scroll bar that hides when its content needs no scrolling.
 * InitializeHierarchy builds a wrapper image that carries a Unity Scrollbar, a sliding area and a
 * handle image, then hands the Scrollbar to the configured ScrollRect. Each frame, Update reads
 * the Scrollbar's size, which the ScrollRect drives, and sets scrollVisibility to 0 or 1. It calls
 * UpdateVisibility when that value changed or disagrees with the wrapper's active state. With
 * disableWhenInvisible on, a hidden wrapper is deactivated and later reactivated after a two-frame
 * countdown.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;


[Serializable]
public class GUIHierarchyScrollBar : GUIHierarchyGraphic {

	#region Members
	
	public string barImageId = "";
	public string handleImageId = "";
	public int size = 30;
	public float scrollVisibility = 0;
	public GUIHierarchyScrollPanelOrientation orientation = GUIHierarchyScrollPanelOrientation.Vertical;
	public ScrollRect scrollRect;
	/// <summary>
	/// Starts at -1, a value scrollVisibility never takes, so the first Update always applies
	/// visibility.
	/// </summary>
	protected float lastScrollVisibility = -1;

	/// <summary>
	/// A value of -1 means idle; values of 0 or more count down Update calls until the wrapper is
	/// reactivated.
	/// </summary>
	protected int setWrapperActiveCountdown = -1;
	
	public GUIHierarchyImage wrapper;
	public Scrollbar scrollBar;
	public GUIHierarchyElement slidingArea;
	public GUIHierarchyImage handle;
	
	protected bool disableWhenInvisible = false;
	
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
		if (scrollBar) {
			// A handle that fills nearly all of the bar (above 0.99) or almost none of it (below
			// 0.01) means there is nothing to scroll. For example, size 0.4 shows the bar and size
			// 1 hides it.
			if (scrollBar.size > 0.99f || scrollBar.size < 0.01f) {
				scrollVisibility = 0;
			}
			else {
				scrollVisibility = 1;
			}
		}
		
		if (scrollVisibility > 0 && !wrapper.gameObject.activeSelf) {
			UpdateVisibility();
		}
		
		if (scrollVisibility == 0 && wrapper.gameObject.activeSelf) {
			UpdateVisibility();
		}
		
		if (lastScrollVisibility != scrollVisibility) {
			UpdateVisibility();
		}
		
		// Trace: UpdateVisibility sets 2, and this same frame lowers it to 1. The next frame
		// lowers it to 0, and the frame after that activates the wrapper and ends at -1.
		if (setWrapperActiveCountdown > -1) {
			if (setWrapperActiveCountdown == 0) {
				wrapper.SetActive(true);
			}
			--setWrapperActiveCountdown;
		}
		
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
		AddHierarchyElement(wrapper);
		AddHierarchyElement(handle);

		AddHierarchyGraphic(wrapper);
		AddHierarchyGraphic(handle);
	}

	public virtual void SetupScrollRect() 
	{
		// Only the axis matching the bar's orientation scrolls. Assigning the Scrollbar lets the
		// ScrollRect drive its value and size, which Update reads.
		if (scrollRect != null) {
			if (orientation == GUIHierarchyScrollPanelOrientation.Vertical) {
				scrollRect.verticalScrollbar = scrollBar;
				scrollRect.vertical = true;
				scrollRect.horizontal = false;
			}
			if (orientation == GUIHierarchyScrollPanelOrientation.Horizontal) {
				scrollRect.horizontalScrollbar = scrollBar;
				scrollRect.vertical = false;
				scrollRect.horizontal = true;
			}
		}
	}

	public virtual void InitializeScrollBar() 
	{	
		layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		// RectOffset takes left, right, top, bottom, so this is 4 on the sides and 6 at the top
		// and bottom.
		layoutGroupSettings.padding = new RectOffset(4, 4, 6, 6);
		layoutGroupSettings.paddingMirror = true;
		SetHorizontalLayoutGroup(layoutGroupSettings);
		
		if (!wrapper) {
			wrapper = manager.CreateGUIHierarchyImage("wrapper", rectTransform, barImageId);
		}
		
		layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// A vertical bar has a fixed width of size and stretches in height; a horizontal bar has a
		// fixed height and stretches in width.
		if (orientation == GUIHierarchyScrollPanelOrientation.Vertical) {
			layoutElementSettings.minWidth = size;
			layoutElementSettings.preferredWidth = size;
		}
		if (orientation == GUIHierarchyScrollPanelOrientation.Horizontal) {
			layoutElementSettings.minHeight = size;
			layoutElementSettings.preferredHeight = size;
			layoutElementSettings.flexibleWidth = 1;
		}
		if (orientation == GUIHierarchyScrollPanelOrientation.Vertical) {
			layoutElementSettings.flexibleHeight = 1;
		}
		
		wrapper.SetLayoutElement(layoutElementSettings);
		// The parts start invisible; Update reveals them once the Scrollbar reports a scrollable
		// size.
		wrapper.visibility = 0;
		wrapper.Initialize();
		
		
		if (!scrollBar) {
			scrollBar = wrapper.gameObject.GetComponent<Scrollbar>();
			if (!scrollBar) {
				scrollBar = wrapper.gameObject.AddComponent<Scrollbar>();
			}
		}
		
		if (scrollBar) {
			// With no transition, the Scrollbar does not tint its graphic on hover or press.
			scrollBar.transition = Selectable.Transition.None;
		}
		
		if (orientation == GUIHierarchyScrollPanelOrientation.Vertical && scrollBar) {
			scrollBar.direction = Scrollbar.Direction.BottomToTop;
		}
		
		if (orientation == GUIHierarchyScrollPanelOrientation.Horizontal && scrollBar) {
			scrollBar.direction = Scrollbar.Direction.LeftToRight;
		}
		
		if (!slidingArea) {
			slidingArea = manager.CreateGUIHierarchyElement("slidingArea", wrapper.transform);
		}
		
		slidingArea.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
		
		if (slidingArea) {
			if (!handle) {
				handle = manager.CreateGUIHierarchyImage("handle", slidingArea.transform, handleImageId);
			}
			// Zeroed offsets and size make the handle match its anchors, which the Scrollbar sets
			// through handleRect from its value and size.
			handle.rectTransform.anchoredPosition = new Vector2(0, 0);
			handle.rectTransform.anchoredPosition3D = new Vector3(0, 0, 0);
			handle.rectTransform.offsetMin = new Vector2(0, 0);
			handle.rectTransform.offsetMax = new Vector2(0, 0);
			handle.rectTransform.pivot = new Vector2(0.5f, 0.5f);
			handle.rectTransform.sizeDelta = new Vector2(0, 0);
			handle.rectTransform.localEulerAngles = Vector3.zero;
			handle.rectTransform.localScale = Vector3.one;
			handle.visibility = 0;
			handle.Initialize();
			if (scrollBar) {
				scrollBar.handleRect = handle.rectTransform;
			}
		}
		
		SetupScrollRect();
		
	}
	
	public override void InitializeHierarchy() 
	{
		base.InitializeHierarchy();
		InitializeScrollBar();
	}
	
	public override void UpdateSprite() 
	{
		base.UpdateSprite();
	}
	
	public override void SetManager() 
	{
		base.SetManager();

	}
	
	public virtual void SetDisableWhenInvisible(bool _disableWhenInvisible) 
	{
		disableWhenInvisible = _disableWhenInvisible;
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
	
	public override void UpdateVisibility()
	{
		int i = 0;
		for (i = 0; i < graphic.Length; ++i) {
			if (graphic[i]) {
				// Each part gets the lower of the element's own visibility and scrollVisibility.
				// For example, visibility 0.6 with scrollVisibility 1 gives 0.6, and
				// scrollVisibility 0 gives 0.
				graphic[i].SetVisibility(Mathf.Min(visibility, scrollVisibility));
			}
		}

		for (i = 0; i < baseGraphic.Length; ++i) {
			if (baseGraphic[i]) {
				Color color = baseGraphic[i].color;
				color.a = Mathf.Min(visibility, scrollVisibility);
				baseGraphic[i].color = color;
			}
		}

		lastScrollVisibility = scrollVisibility;
		
		if (disableWhenInvisible) {
			// Cached on first use; it stays null if the object has no HorizontalLayoutGroup.
			if (horizontalLayoutGroup == null) {
				horizontalLayoutGroup = gameObject.GetComponent<HorizontalLayoutGroup>();
			}
			
			if (scrollVisibility == 0 && wrapper.gameObject.activeSelf) {
				wrapper.SetActive(false);
				if (horizontalLayoutGroup != null) {
					horizontalLayoutGroup.enabled = false;
				}
			}
			
			if (scrollVisibility > 0 && !wrapper.gameObject.activeSelf) {
				if (horizontalLayoutGroup != null) {
					horizontalLayoutGroup.enabled = true;
				}
				// The layout group is enabled at once, but the wrapper waits for the countdown. A
				// countdown already running is not restarted, because Update calls this every
				// frame while the wrapper is inactive.
				if (setWrapperActiveCountdown == -1) {
					setWrapperActiveCountdown = 2;
				}
			}
			else {
				// Reached when the bar hides or the wrapper is already active, which cancels any
				// pending reactivation.
				setWrapperActiveCountdown = -1;
			}
		}
		
	}


	public virtual void OnMove() 
	{
		RenderSharp.Debug.Log ("OnMove");
	}
	
	#endregion
	
	#endregion
	
}
