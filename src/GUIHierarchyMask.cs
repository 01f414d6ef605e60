/*
 * Turns its GameObject into a clipping area for the GUI hierarchy. Building the hierarchy finds or
 * adds a Mask and an Image, hides the Image so that it only defines the clip shape, and gives it
 * the manager's image material. The manager must therefore be supplied through SetManager before
 * the hierarchy is built. Initialize then restarts the Mask.
 */
using System;

using UnityEngine;
using UnityEngine.UI;


[Serializable]
public class GUIHierarchyMask : GUIHierarchyElement {

	#region Members

	public Image image;
	
	public Mask mask;
	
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
		// Only an element that is not yet initialized qualifies, so a second initialization is
		// refused.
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
		// Switching the Mask off and on runs its disable and enable handling again, so masked
		// children rebuild their masking state.
		mask.enabled = false;
		mask.enabled = true;
	}
	
	public override void InitializeHierarchy() 
	{
		base.InitializeHierarchy();

		// A component already on the object or assigned in the Inspector is reused; one is added
		// only when none exists.
		if (mask == null) {
			mask = gameObject.GetComponent<Mask>();
			if (mask == null) {
				mask = gameObject.AddComponent<Mask>();
			}
		}
		mask.showMaskGraphic = false;
		

		if (image == null) {
			image = gameObject.GetComponent<Image>();
			if (image == null) {
				image = gameObject.AddComponent<Image>();
			}
		}
		// Requires the manager to be set first, since manager is read here.
		image.material = manager.imageMaterial;

	}

	public override void UpdateSprite() 
	{
		base.UpdateSprite();

	}
	
	public override void SetManager(GUIHierarchyManager _manager) 
	{
		// Stores the manager first so that the parameterless overload, and the base class behind
		// it, work with the new value.
		manager = _manager;
		
		SetManager();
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
	
	#endregion
	
	#endregion
	
}
