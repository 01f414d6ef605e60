/*
 * A button that forwards pointer click, enter and exit events to a GUIHierarchyLayoutDefault set
 * through SetLayoutDefault. Until that is set, enter and exit do nothing and a click is only
 * logged. Its visibility is reset to 1 every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class GUIHierarchyEventGUIButton : GUIHierarchyButton, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	/// <summary>
	/// Null until SetLayoutDefault runs; each pointer handler checks it before forwarding.
	/// </summary>
	protected GUIHierarchyLayoutDefault layoutDefault;

	public override void Awake ()
	{
		base.Awake ();
	}

	public override void Start ()
	{
		base.Start ();
	}

	public override void Update ()
	{
		base.Update ();

		UpdateVisibilityChange ();
	}

	/// <summary>
	/// Runs every frame from Update, so any other visibility value lasts at most until the next
	/// frame.
	/// </summary>
	public virtual void UpdateVisibilityChange ()
	{
		visibility = 1;
	}

	public override bool InitializationRequirementsMet ()
	{
		// The only requirement is not being initialized yet.
		return !initialized;
	}

	public override bool ReadyToInitialize ()
	{
		return InitializationAllowed () && InitializationRequirementsMet ();
	}

	public override void Initialize ()
	{
		base.Initialize ();
	}

	public override void InitializeHierarchy ()
	{
		base.InitializeHierarchy ();
	}

	public override void UpdateSprite ()
	{
		base.UpdateSprite ();
	}

	public override void SetManager ()
	{
		base.SetManager ();
	}

	public virtual void SetLayoutDefault (GUIHierarchyLayoutDefault _layoutDefault)
	{
		layoutDefault = _layoutDefault;
	}

	public override void SetupAutoLayout ()
	{
		base.SetupAutoLayout ();
	}

	public override void BeforeUpdateAutoLayout ()
	{
		base.BeforeUpdateAutoLayout ();
	}

	public override void UpdateAutoLayout ()
	{
		// The pre-layout hook runs on every UpdateAutoLayout call, just before the base layout.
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

	public override void OnClick ()
	{
		base.OnClick ();
	}

	/// <summary>
	/// base.OnPointerClick is not called; the click is logged with the mouse button and then passed
	/// only to layoutDefault.
	/// </summary>
	public override void OnPointerClick (PointerEventData eventData)
	{
		if (eventData != null)
		{
			Debug.Log (gameObject.name + " OnClick - " + eventData.button);
		}

		if (layoutDefault != null)
		{
			layoutDefault.RegisterPointerClick (this, eventData);
		}
	}

	public override void OnPointerEnter (PointerEventData eventData)
	{
		if (layoutDefault != null)
		{
			layoutDefault.RegisterPointerEnter (this, eventData);
		}
	}

	public override void OnPointerExit (PointerEventData eventData)
	{
		if (layoutDefault != null)
		{
			layoutDefault.RegisterPointerExit (this, eventData);
		}
	}
}
