/*
 * A window quiz button that adds an icon label and a separator to the base hierarchy button, while
 * most lifecycle, layout and pointer methods only delegate to the base class. Initialize runs the
 * base setup first, then registers the button wrapper, icon label and separator as hierarchy
 * elements, and the label and separator also as graphics.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class GUIHierarchyWindowQuizButton : GUIHierarchyButton, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	public GUIHierarchyElement buttonWrapper;
	public GUIHierarchyElement buttonContentWrapper;
	public GUIHierarchyLabel iconLabel;
	public GUIHierarchyImage separator;

	public override void Awake(){
		base.Awake ();
	}

	public override void Start(){
		base.Start ();
	}

	public override void Update(){
		base.Update ();
	}

	/// <summary>
	/// True only while the button has not yet been initialized, so ReadyToInitialize allows
	/// initialization to happen just once.
	/// </summary>
	public override bool InitializationRequirementsMet ()
	{
		return (!initialized);	
	}

	public override bool ReadyToInitialize ()
	{
		return (InitializationAllowed () && InitializationRequirementsMet ());
	}

	public override void Initialize ()
	{
		base.Initialize ();

		AddHierarchyElement (buttonWrapper);
		AddHierarchyElement (iconLabel);
		AddHierarchyElement (separator);
		AddHierarchyGraphic (iconLabel);
		AddHierarchyGraphic (separator);
	}

	public override void InitializeHierarchy ()
	{
		base.InitializeHierarchy ();

	}	

	public override void UpdateSprite(){
		base.UpdateSprite ();
	}

	public override void SetManager ()
	{
		base.SetManager ();
	}

	public override void SetupAutoLayout ()
	{
		base.SetupAutoLayout ();
	}

	public override void BeforeUpdateAutoLayout ()
	{

	}

	public override void UpdateAutoLayout ()
	{
		// The empty BeforeUpdateAutoLayout hook runs before the base layout pass, so an override
		// can adjust settings before the layout is computed.
		BeforeUpdateAutoLayout ();
		base.UpdateAutoLayout ();
	}

	public override void ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout (changeType);
	}

	public override void UpdateLayoutOrientation ()
	{
		base.UpdateLayoutOrientation ();
	}

	/// <summary>
	/// Left empty, so a click runs no action of its own; OnPointerClick still forwards the event to
	/// the base handler.
	/// </summary>
	public override void OnClick ()
	{

	}

	public override void OnPointerClick (PointerEventData eventData)
	{
		base.OnPointerClick (eventData);
	}

	public override void OnPointerEnter (PointerEventData eventData)
	{
		base.OnPointerEnter (eventData);
	}

	public override void OnPointerExit (PointerEventData eventData)
	{
		base.OnPointerExit (eventData);
	}
}
