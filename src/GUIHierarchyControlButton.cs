/*
 * Drives one control-bar button from its ControlButtonStruct. Each Update copies the struct's
 * state into the button's active state, shows or hides the GameObject by the struct's visibility
 * and whether there is anything to show, syncs the expand sub-button, and runs a delayed hover
 * thumbnail. A change in visibility makes the control bar refresh its scroll rect.
 * UpdateAutoLayout first runs BeforeUpdateAutoLayout to set padding and minimum widths, then for
 * image buttons collapses the label when its text is empty or "...". Clicks from the primary
 * pointer raise a control-button event unless the button is a separator or
 * IsCameraChangeLockActive returns true.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class GUIHierarchyControlButton : GUIHierarchyButton, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
	public ControlButtonStruct controlButtonStruct;

	public GUIHierarchyThumbnail thumbnail;

	public GUIHierarchyButton expandButton;

	public bool visible = true;

	public bool shouldBeVisible = true;

	protected GUIHierarchyControlBar controlBar;

	/// <summary>
	/// Time.time at which the thumbnail should appear; 0 means no show is pending.
	/// </summary>
	protected float thumbnailShowTime;

	protected GUIHierarchyLayoutDefault layoutDefault;

	/// <summary>
	/// Minimum button width; InitializeHierarchy sets it to -1 for stretched buttons.
	/// </summary>
	protected float MIN_WIDTH = 110f;

	protected float labelOriginalMinWidth;

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
	}

	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy();
		if (this.controlButtonStruct.type == ControlButtonType.ButtonStretched)
		{
			this.MIN_WIDTH = -1f;
		}
	}

	public override void Update()
	{
		base.Update();
		if (this.controlButtonStruct != null)
		{
			this.SetActiveState(this.controlButtonStruct.state);
		}
		if (this.controlButtonStruct != null)
		{
			bool isVisible;
			// Visible only when the struct says so and there is text to show, except separators
			// and image buttons, which need no text.
			if (this.controlButtonStruct.IsVisible() && ((this.label != null && this.label.label != null && this.label.label.HasText()) || this.controlButtonStruct.type == ControlButtonType.Separator || this.controlButtonStruct.type == ControlButtonType.Image))
			{
				isVisible = true;
			}
			else
			{
				isVisible = false;
			}
			this.shouldBeVisible = isVisible;
			// Acts only on a change, so SetActive and the scroll rect refresh do not run every
			// frame.
			if (this.visible != this.shouldBeVisible)
			{
				this.visible = this.shouldBeVisible;
				base.gameObject.SetActive(this.visible);
				this.controlBar.UpdateControlButtonsScrollRect(true);
			}
		}
		if (this.controlButtonStruct.expandable && this.expandButton.GetActiveState() != this.controlButtonStruct.expanded)
		{
			this.expandButton.SetActiveState(this.controlButtonStruct.expanded);
		}
		this.UpdateThumbnail();
	}

	public virtual void ShowThumbnail()
	{
		if (this.thumbnail != null)
		{
			this.thumbnail.SetPosition(this.rectTransform);
			this.thumbnail.Show();
			// Clearing the time stops UpdateThumbnail from showing it again every frame.
			this.thumbnailShowTime = 0f;
		}
	}

	public virtual void HideThumbnail()
	{
		if (this.thumbnail != null)
		{
			this.thumbnail.Hide();
			// While the pointer still hovers, the delay restarts, so the thumbnail comes back
			// after another wait.
			if (this.hoverState)
			{
				this.StartThumbnailShowTimer();
			}
			else
			{
				this.thumbnailShowTime = 0f;
			}
		}
	}

	public virtual void UpdateThumbnail()
	{
		if (this.thumbnail != null)
		{
			// A held left mouse button cancels any pending show.
			if (this.manager != null && this.manager.LeftMouseButtonDown())
			{
				this.thumbnailShowTime = 0f;
			}
			// Example: a delay of 0.5 set at time 10 gives 10.5, and the thumbnail shows on the
			// first frame after that.
			if (this.thumbnailShowTime > 0f && this.thumbnailShowTime < Time.time)
			{
				this.ShowThumbnail();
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

	public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault)
	{
		this.layoutDefault = _layoutDefault;
	}

	public virtual void SetControlBar(GUIHierarchyControlBar _controlBar)
	{
		this.controlBar = _controlBar;
	}

	public override void SetupAutoLayout()
	{
		base.SetupAutoLayout();
	}

	public override void BeforeUpdateAutoLayout()
	{
		if (this.label && this.icon)
		{
			this.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			// An image button with no text, or only "...", gets no side padding, so it fits its
			// icon.
			if (this.controlButtonStruct.type == ControlButtonType.Image && (this.controlButtonStruct.label.GetText() == "" || this.controlButtonStruct.label.GetText() == "..."))
			{
				this.layoutGroupSettings.padding = new RectOffset(0, 0, 5, 5);
			}
			else
			{
				this.layoutGroupSettings.padding = new RectOffset(10, 10, 5, 5);
			}
			this.layoutGroupSettings.paddingMirror = true;
			this.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
			RectOffset rectOffset = new RectOffset(0, 0, 0, 0);
			if (this.icon.GetImageData() != null)
			{
				this.icon.GetImageData().GetSpriteStruct(this.activeState, this.hoverState);
			}
			this.SetHorizontalLayoutGroup(this.layoutGroupSettings);
			this.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			this.layoutElementSettings.minWidth = this.MIN_WIDTH;
			this.SetLayoutElement(this.layoutElementSettings);
			this.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			if (this.icon.imageData != null)
			{
				this.icon.layoutElementSettings.preferredWidth = this.icon.imageData.GetWidth();
				this.icon.layoutElementSettings.preferredHeight = this.icon.imageData.GetHeight();
			}
			else
			{
				BralaVel.Debug.Log("icon.imageData == NULL");
			}
			this.icon.SetLayoutElement(this.icon.layoutElementSettings);
			this.label.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			float paddingWidth = (float)(this.layoutGroupSettings.padding.left + this.layoutGroupSettings.padding.right);
			float rectOffsetWidth = (float)(rectOffset.left + rectOffset.right);
			// Example: MIN_WIDTH 110, icon width 24 and padding 10 + 10 give the label a minimum
			// of 66; rectOffset is all zero and adds nothing.
			this.labelOriginalMinWidth = this.layoutElementSettings.minWidth - this.icon.layoutElementSettings.preferredWidth - rectOffsetWidth - paddingWidth;
			this.label.layoutElementSettings.minWidth = this.labelOriginalMinWidth;
			this.label.SetLayoutElement(this.label.layoutElementSettings);
		}
		else if (this.controlButtonStruct.type == ControlButtonType.Separator)
		{
			this.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			// Separators get a fixed preferred width of 30.
			this.layoutElementSettings.preferredWidth = 30f;
			this.SetLayoutElement(this.layoutElementSettings);
		}
	}

	public override void UpdateAutoLayout()
	{
		// Settings are rebuilt before the base layout pass so that pass uses them.
		this.BeforeUpdateAutoLayout();
		base.UpdateAutoLayout();
		if (this.controlButtonStruct.type == ControlButtonType.Image)
		{
			// An image button whose text is empty or "..." hides its label, drops its minimum
			// width and removes the icon padding.
			if (this.label.label.GetText() == "..." || this.label.label.GetText() == "")
			{
				if (this.label.gameObject.activeSelf)
				{
					this.label.gameObject.SetActive(false);
				}
				this.layoutElementSettings.minWidth = 0f;
				this.SetLayoutElement(this.layoutElementSettings);
				if (this.iconPadding.layoutGroupSettings == null)
				{
					this.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				}
				this.iconPadding.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
				this.iconPadding.SetHorizontalLayoutGroup(this.iconPadding.layoutGroupSettings);
			}
			else
			{
				if (!this.label.gameObject.activeSelf)
				{
					this.label.gameObject.SetActive(true);
				}
				this.layoutElementSettings.minWidth = this.MIN_WIDTH;
				this.SetLayoutElement(this.layoutElementSettings);
				if (this.iconPadding.layoutGroupSettings == null)
				{
					this.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				}
				this.iconPadding.layoutGroupSettings.padding = new RectOffset(4, 12, 0, 0);
				this.iconPadding.layoutGroupSettings.paddingMirror = true;
				this.iconPadding.SetHorizontalLayoutGroup(this.iconPadding.layoutGroupSettings);
			}
		}
	}

	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout(changeType);
	}

	public override void UpdateLayoutOrientation()
	{
		base.UpdateLayoutOrientation();
	}

	public virtual void UpdateText()
	{
	}

	public override void OnClick()
	{
		base.OnClick();
		kService.events.DoControlButtonClick(this.controlButtonStruct, k.controlButtons.GetCurrentButton());
	}

	public virtual void OnButtonClick(object[] _params)
	{
		// Expects the pointer event data as the first parameter.
		PointerEventData eventData = (PointerEventData)_params[0];
		GUIHierarchyButton data = (GUIHierarchyButton)_params[1];
		this.OnPointerClick(eventData);
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		// In Unity's event system, pointer id -1 is the left mouse button and 0 is the first
		// touch.
		if (eventData != null && (eventData.pointerId == -1 || eventData.pointerId == 0))
		{
			if (this.controlButtonStruct.type != ControlButtonType.Separator && !k.cameraManager.IsCameraChangeLockActive())
			{
				base.OnPointerClick(eventData);
				kService.events.DoControlButtonClick(this.controlButtonStruct, k.controlButtons.GetCurrentButton());
			}
			// The thumbnail is hidden after any primary click, even when no event is raised.
			this.HideThumbnail();
		}
	}

	public virtual void StartThumbnailShowTimer()
	{
		if (this.thumbnail != null && !this.controlButtonStruct.state)
		{
			// A timer starts only when the button is not already on; the delay comes from
			// kService.controlBar.thumbnailDelay.
			this.thumbnailShowTime = Time.time + kService.controlBar.thumbnailDelay;
		}
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);
		if (this.thumbnail != null)
		{
			this.StartThumbnailShowTimer();
		}
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);
		if (this.thumbnail != null)
		{
			this.HideThumbnail();
		}
	}
}
