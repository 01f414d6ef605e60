/*
 * Creates one GUIHierarchyThumbnail per control button and keeps them in the thumbnails array.
 * Initialization waits until k.controlButtons reports itself initialized, then Initialize resets
 * the array and walks kControlButtons.buttons. Each thumbnail is created under the control bar and
 * given the manager, this object, the virtual screen and the layout. For this to work, the layout
 * and screen must already be set on this manager.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class GUIHierarchyThumbnailManager : GUIHierarchyElement
{
	public GUIHierarchyThumbnail[] thumbnails = new GUIHierarchyThumbnail[0];
	
	protected GUIHierarchyLayoutDefault layoutDefault;
	protected GUIHierarchyVirtualScreen virtualScreen;
	
	override public void Awake()
	{
		base.Awake();
	}
	
	// Start is called before the first frame update
	override public void Start()
	{
		base.Start();
	}
	
	// Update is called once per frame
	override public void Update()
	{
		base.Update();
	}
	
	override public bool InitializationRequirementsMet()
	{
		// Blocks initialization until k.controlButtons exists and IsInitialized returns true, as
		// well as until it has not run before.
		return (initialized == false && k.controlButtons != null && k.controlButtons.IsInitialized() == true) ? true : false;
	}

	override public bool ReadyToInitialize()
	{
		return (InitializationAllowed() && InitializationRequirementsMet()) ? true : false;
	}

	override public void Initialize()
	{
		int i = 0;

		base.Initialize();

		// Cleared first, so initializing again rebuilds the list instead of appending to it.
		thumbnails = new GUIHierarchyThumbnail[0];

		for(i = 0; i < kControlButtons.buttons.Length; i++)
		{
			AddThumbnail(kControlButtons.buttons[i]);
		}
	}

	override public void InitializeHierarchy()
	{
		base.InitializeHierarchy();
	}

	virtual public void AddThumbnail(ControlButtonStruct controlButtonStruct)
	{
		// In VR headset mode nothing is created, and the array stays empty.
		if(kGlobals.vrHeadsetMode == false)
		{
			// Concat builds a new array on each add, so the array length always equals the number
			// of calls made outside VR mode.
			thumbnails = thumbnails.Concat(new GUIHierarchyThumbnail[]{CreateThumbnail(controlButtonStruct)}).ToArray();

			// Places contentLeft and contentRight just after the count of thumbnails; with 3
			// thumbnails they get sibling indices 3 and 4.
			layoutDefault.controlBar.contentLeft.SetSiblingIndex(thumbnails.Length);
			layoutDefault.controlBar.contentRight.SetSiblingIndex(thumbnails.Length + 1);
		}
	}

	virtual public GUIHierarchyThumbnail CreateThumbnail(ControlButtonStruct controlButtonStruct)
	{
		// With no manager this returns null, and AddThumbnail still appends that null.
		if(manager)
		{
			// Named from the struct's id and parented to the control bar transform.
			GUIHierarchyThumbnail hierarchyThumbnail = manager.CreateUIElement("thumbnail_" + controlButtonStruct.id, layoutDefault.controlBar.transform, null).gameObject.AddComponent<GUIHierarchyThumbnail>();
	
			hierarchyThumbnail.SetManager(manager);
			hierarchyThumbnail.SetThumbnailManager(this);
			hierarchyThumbnail.SetVirtualScreen(virtualScreen);
			hierarchyThumbnail.SetLayoutDefault(layoutDefault);

			// The struct is what the thumbnail later uses in Update to find its texture and its
			// matching button.
			hierarchyThumbnail.controlButtonStruct = controlButtonStruct;

			return hierarchyThumbnail;
		}

		return null;
	}

	override public void SetManager(GUIHierarchyManager _manager)
	{
		manager = _manager;
		
		SetManager();
	}
	
	override public void SetManager()
	{
		base.SetManager();
	}
	
	virtual public void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault)
	{
		layoutDefault = _layoutDefault;
	}
	
	virtual public void SetVirtualScreen(GUIHierarchyVirtualScreen _virtualScreen)
	{
		virtualScreen = _virtualScreen;
	}
	
	override public void SetupAutoLayout()
	{
		base.SetupAutoLayout();
	}
	
	override public void UpdateAutoLayout()
	{
		base.UpdateAutoLayout();
	}
	
	override public void LateUpdateAutoLayout()
	{
		base.LateUpdateAutoLayout();
	}
	
	override public void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout(changeType);
	}
	
	override public void UpdateLayoutOrientation()
	{
		base.UpdateLayoutOrientation();
	}
	
	virtual public void RegisterPointerEnter(GUIHierarchyElement hierarchyElement, UnityEngine.EventSystems.PointerEventData eventData)
	{
		// Forwards the event with this manager as the source rather than the element passed in.
		layoutDefault.RegisterPointerEnter(this, eventData);
	}
	
	virtual public void RegisterPointerExit(GUIHierarchyElement hierarchyElement, UnityEngine.EventSystems.PointerEventData eventData)
	{
		layoutDefault.RegisterPointerExit(this, eventData);
	}
}
