/*
 * Forwards pointer down, click, enter, exit and scroll events from this image to its
 * GUIHierarchyManager, passing itself as the source. A click is forwarded only if it comes less
 * than one second after the last pointer down. Other overrides defer to GUIHierarchyImage.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
public class GUIHierarchyVirtualScreen : GUIHierarchyImage, IScrollHandler, IEventSystemHandler, IPointerDownHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	/// <summary>
	/// Real time of the last pointer down, read by OnPointerClick; realtimeSinceStartup ignores
	/// Time.timeScale.
	/// </summary>
	protected float downTime;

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

	public override bool InitializationRequirementsMet()
	{
		// Met only while not yet initialized, so ReadyToInitialize turns false once initialization
		// has happened.
		return initialized == false;
	}	

	public override bool ReadyToInitialize()
	{
		return InitializationAllowed() && InitializationRequirementsMet();
	}

	public override void Initialize()
	{
		base.Initialize();
	}

	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy();
	}	

	public override void UpdateSprite()
	{
		base.UpdateSprite();
	} 

	/// <summary>
	/// Stores the manager, then runs the parameterless overload, which defers to the base class.
	/// </summary>
	public override void SetManager(GUIHierarchyManager _manager) { manager = _manager; SetManager(); }

	public override void SetManager()
	{
		base.SetManager();
	}	

	public override void SetupAutoLayout() { base.SetupAutoLayout(); }

	public override void UpdateAutoLayout() { base.UpdateAutoLayout(); }

	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType) { base.ForceUpdateAutoLayout(changeType); }

	public override void UpdateLayoutOrientation() { base.UpdateLayoutOrientation(); }	

	/// <summary>
	/// The time is recorded even with no manager, so a later click always measures from the latest
	/// press.
	/// </summary>
	public virtual void OnPointerDown(PointerEventData eventData) { downTime = Time.realtimeSinceStartup; if(manager != null) { manager.RegisterPointerDown(this, eventData); } }

	public virtual void OnScroll(PointerEventData eventData) { if(manager != null)  { manager.RegisterScroll(this, eventData); } }	

	/// <summary>
	/// For example, down at 10.2 and click at 10.9 gives 0.7 and is forwarded; a click at 11.5
	/// gives 1.3 and is dropped.
	/// </summary>
	public virtual void OnPointerClick(PointerEventData eventData) { if(manager != null && Time.realtimeSinceStartup - downTime < 1) { manager.RegisterPointerClick(this, eventData); } }

	/// <summary>
	/// With no manager set, enter and exit events are ignored.
	/// </summary>
	public virtual void OnPointerEnter(PointerEventData eventData) { if(manager != null) { manager.RegisterPointerEnter(this, eventData); } }

	public virtual void OnPointerExit(PointerEventData eventData) { if(manager != null) { manager.RegisterPointerExit(this, eventData); } }
}
