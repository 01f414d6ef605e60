/*
 * Mirrors a ControlIconStruct onto a control-bar icon. Each Update copies the struct's state and
 * visibility, and a change in visibility toggles the GameObject and refreshes the bar's scroll
 * rect. A click raises a control-icon event when the icon has a non-empty id, unless
 * IsCameraChangeLockActive returns true.
 */
using System;
using UnityEngine.EventSystems;

[Serializable]
public class GUIHierarchyControlIcon : GUIHierarchyIcon
{
	public ControlIconStruct controlIconStruct;

	protected GUIHierarchyControlBar controlBar;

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
		if (this.controlIconStruct != null)
		{
			if (this.controlIconStruct.GetState() != this.GetActiveState())
			{
				this.SetActiveState(this.controlIconStruct.GetState());
			}
			// Acts only on a change, so the scroll rect refresh does not run every frame.
			if (this.visible != this.controlIconStruct.visible)
			{
				this.visible = this.controlIconStruct.visible;
				base.gameObject.SetActive(this.visible);
				this.controlBar.UpdateControlButtonsScrollRect(true);
			}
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

	public virtual void SetControlBar(GUIHierarchyControlBar _controlBar)
	{
		this.controlBar = _controlBar;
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

	/// <summary>
	/// Left empty so clicks are handled only through OnPointerClick.
	/// </summary>
	public override void OnClick()
	{
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		if (!k.cameraManager.IsCameraChangeLockActive())
		{
			base.OnPointerClick(eventData);
			if (this.controlIconStruct != null && this.controlIconStruct.id != "")
			{
				kService.events.DoControlIconClick(this.controlIconStruct);
			}
		}
	}
}
