/*
 * Keeps the horizontally scrolling strip of control-bar buttons inside its bounds and centred on
 * the active button. Each Update calls UpdateDrag, which works out the wrapper's allowed x range
 * from the mask width, the summed button widths, the bar's flexible space and, when scroll shadows
 * are on, one scroll-space width at each end. When not dragging, it eases or snaps the wrapper
 * back into that range, fades the edge shadows, and scrolls to centre a newly active button.
 * UpdateAutoLayout sets a flag that forgets the remembered button, so the next centring snaps
 * instead of animating. InitializeHierarchy needs the wrapper set; it sets up a clamped horizontal
 * ScrollRect and the two shadow images.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class GUIHierarchyControlBarScrollRect : GUIHierarchyMask, IDragHandler, IEventSystemHandler
{
	/// <summary>
	/// Rate per second at which scrollPositionInterpolation goes from 0 to 1; at 2 a re-centring
	/// move takes about half a second.
	/// </summary>
	public float scrollPositionLerpSpeed = 2f;

	/// <summary>
	/// Multiplied by deltaTime as the lerp factor that pulls an out-of-range wrapper back; zero or
	/// less snaps it at once.
	/// </summary>
	public float baseScrollLerpSpeed = 10f;

	public float shadowLerpSpeed = 10f;

	public ScrollRect scrollRect;

	public GUIHierarchyElement wrapper;

	public GUIHierarchyImage scrollSpaceLeft;

	public GUIHierarchyImage scrollSpaceRight;

	public GUIHierarchyImage scrollShadowLeft;

	public GUIHierarchyImage scrollShadowRight;

	public GUIHierarchyControlBar controlBar;

	/// <summary>
	/// Set from pointer drag events and cleared in UpdateDrag once the left mouse button is no
	/// longer down.
	/// </summary>
	public bool dragging;

	/// <summary>
	/// -1 means no centring animation is running; values from 0 to 1 are the SmoothStep progress of
	/// one.
	/// </summary>
	protected float scrollPositionInterpolation = -1f;

	protected float currentButtonOffset;

	protected float maskWidth;

	protected float wrapperWidth;

	protected float currentScrollPosition;

	protected float desiredScrollPosition;

	protected float minimumScrollPosition;

	protected float maximumScrollPosition;

	/// <summary>
	/// Width of the left scroll-space image; both ends of the range are pulled in by this much.
	/// </summary>
	protected float scrollClampOffset;

	protected GUIHierarchyControlButton currentButton;

	protected bool resetCurrentButton;

	protected bool setMinMaxInverted = true;

	protected float leftShadowScale;

	protected float rightShadowScale;

	protected float buttonsWidthSum;

	/// <summary>
	/// Set when the scroll-space images are toggled, so the next out-of-range correction snaps
	/// instead of easing.
	/// </summary>
	protected bool shadowChange;

	protected bool scrollRectShadow;

	private Vector3 tmpV3;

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
		// UpdateDrag runs before the reset flag is handled, so a reset requested by layout takes
		// effect on the following frame's centring.
		this.UpdateDrag();
		if (this.resetCurrentButton)
		{
			this.currentButton = null;
			this.resetCurrentButton = false;
		}
	}

	public virtual void SetControlBar(GUIHierarchyControlBar _controlBar)
	{
		this.controlBar = _controlBar;
	}

	public virtual void SetScrollRectShadow(bool _scrollRectShadow)
	{
		this.scrollRectShadow = _scrollRectShadow;
		// Compared before the objects are toggled, because afterwards activeSelf already matches
		// the new value.
		if (this.scrollSpaceLeft.gameObject.activeSelf != _scrollRectShadow || this.scrollSpaceRight.gameObject.activeSelf != _scrollRectShadow)
		{
			this.shadowChange = true;
		}
		if (this.scrollSpaceLeft.gameObject.activeSelf != _scrollRectShadow)
		{
			this.scrollSpaceLeft.gameObject.SetActive(_scrollRectShadow);
		}
		if (this.scrollSpaceRight.gameObject.activeSelf != _scrollRectShadow)
		{
			this.scrollSpaceRight.gameObject.SetActive(_scrollRectShadow);
		}
	}

	public virtual void UpdateDrag()
	{
		if (this.wrapper != null)
		{
			// Example, left to right: mask 400, buttons 600, flexible space 0, offset 20, shadows
			// on gives wrapperWidth 640, maximum -20 and minimum 400 - 620 = -220, so the wrapper
			// x may lie between -220 and -20.
			this.scrollClampOffset = this.scrollSpaceLeft.rectTransform.rect.width;
			this.wrapperWidth = this.buttonsWidthSum + this.controlBar.flexibleSpaceLayoutElementComponent.preferredWidth + ((!this.scrollRectShadow) ? 0f : (this.scrollClampOffset * 2f));
			this.maskWidth = this.rectTransform.rect.width;
			if (this.manager.isRTL)
			{
				this.minimumScrollPosition = (this.wrapperWidth - this.maskWidth - this.scrollClampOffset) * -1f;
				this.maximumScrollPosition = this.scrollClampOffset * -1f;
			}
			else
			{
				this.maximumScrollPosition = this.scrollClampOffset * -1f;
				this.minimumScrollPosition = this.maskWidth - (this.wrapperWidth - this.scrollClampOffset);
			}
			if (!this.dragging)
			{
				// The summed button widths are not refreshed during a drag, so the scroll range
				// stays fixed while the user drags.
				this.buttonsWidthSum = this.controlBar.GetButtonsWidthSum();
				if (this.scrollRectShadow)
				{
					// Content pushed too far left is eased back. Example: x -260, minimum -220,
					// speed 10, deltaTime 0.016 gives factor 0.16 and new x -253.6.
					if (this.wrapper.rectTransform.localPosition.x < this.minimumScrollPosition)
					{
						Vector3 localPosition = this.wrapper.rectTransform.localPosition;
						if (this.baseScrollLerpSpeed > 0f && !this.shadowChange)
						{
							localPosition.x = Mathf.Lerp(this.wrapper.rectTransform.localPosition.x, this.minimumScrollPosition, Time.deltaTime * this.baseScrollLerpSpeed);
						}
						else
						{
							localPosition.x = this.minimumScrollPosition;
						}
						this.wrapper.rectTransform.localPosition = localPosition;
					}
					else if (this.scrollShadowRight)
					{
						this.rightShadowScale = (this.wrapper.rectTransform.localPosition.x - this.minimumScrollPosition + 0f) / this.scrollShadowRight.rectTransform.rect.width;
					}
					if (this.wrapper.rectTransform.localPosition.x > this.maximumScrollPosition)
					{
						Vector3 localPosition2 = this.wrapper.rectTransform.localPosition;
						if (this.baseScrollLerpSpeed > 0f && !this.shadowChange)
						{
							localPosition2.x = Mathf.Lerp(this.wrapper.rectTransform.localPosition.x, this.maximumScrollPosition, Time.deltaTime * this.baseScrollLerpSpeed);
						}
						else
						{
							localPosition2.x = this.maximumScrollPosition;
						}
						this.wrapper.rectTransform.localPosition = localPosition2;
					}
					else if (this.scrollShadowLeft)
					{
						this.leftShadowScale = (this.maximumScrollPosition - this.wrapper.rectTransform.localPosition.x + 0f) / this.scrollShadowLeft.rectTransform.rect.width;
					}
					this.shadowChange = false;
				}
				else
				{
					// Without shadows the strip does not scroll: the wrapper is pinned at 0, or at
					// minimum plus maximum for right-to-left layouts.
					this.tmpV3 = this.wrapper.rectTransform.localPosition;
					if (this.manager.isRTL)
					{
						this.tmpV3.x = this.minimumScrollPosition + this.maximumScrollPosition;
					}
					else
					{
						this.tmpV3.x = 0f;
					}
					this.wrapper.rectTransform.localPosition = this.tmpV3;
				}
			}
			else
			{
				// Dragging cancels any centring animation so it does not fight the user's drag.
				this.scrollPositionInterpolation = -1f;
			}
			// Each shadow's target is how far content extends past that edge, in shadow widths,
			// clamped to 0..1. Example: width 48, maximum -20, x -68 gives left scale 1, a fully
			// shown left shadow.
			if (this.scrollShadowLeft != null && this.scrollShadowRight != null)
			{
				if (this.scrollRect.enabled)
				{
					this.leftShadowScale = (this.maximumScrollPosition - this.wrapper.rectTransform.localPosition.x + 0f) / this.scrollShadowLeft.rectTransform.rect.width;
					this.scrollShadowLeft.SetVisibility(Mathf.Lerp(this.scrollShadowLeft.visibility, Mathf.Clamp(this.leftShadowScale, 0f, 1f), Time.deltaTime * this.shadowLerpSpeed));
					this.rightShadowScale = (this.wrapper.rectTransform.localPosition.x - this.minimumScrollPosition) / this.scrollShadowRight.rectTransform.rect.width;
					this.scrollShadowRight.SetVisibility(Mathf.Lerp(this.scrollShadowRight.visibility, Mathf.Clamp(this.rightShadowScale, 0f, 1f), Time.deltaTime * this.shadowLerpSpeed));
				}
				else
				{
					this.scrollShadowLeft.SetVisibility(0f);
					this.scrollShadowRight.SetVisibility(0f);
				}
			}
			// Centring runs only while both scroll-space images are active.
			if (this.scrollSpaceLeft.gameObject.activeSelf && this.scrollSpaceRight.gameObject.activeSelf)
			{
				if (this.controlBar != null)
				{
					for (int i = 0; i < this.controlBar.buttons.Length; i++)
					{
						// Picks the first button that is on, is not a toggle and is not already
						// the remembered one.
						if (this.controlBar.buttons[i].controlButtonStruct.state && !this.controlBar.buttons[i].controlButtonStruct.toggle && this.controlBar.buttons[i] != this.currentButton)
						{
							this.currentButtonOffset = this.controlBar.buttons[i].rectTransform.anchoredPosition.x;
							// Puts the button's x at the mask centre. Example: button at 500, mask
							// 400 gives -300, clamped to the range -220..-20 as -220.
							this.desiredScrollPosition = (this.currentButtonOffset - this.rectTransform.rect.width * 0.5f) * -1f;
							this.desiredScrollPosition = Mathf.Clamp(this.desiredScrollPosition, this.minimumScrollPosition, this.maximumScrollPosition);
							// With a previously remembered button the move animates from the
							// current x; otherwise it snaps.
							if (this.currentButton != null)
							{
								this.currentScrollPosition = this.wrapper.rectTransform.localPosition.x;
								this.scrollPositionInterpolation = 0f;
							}
							else
							{
								this.tmpV3 = this.wrapper.rectTransform.localPosition;
								this.tmpV3.x = this.desiredScrollPosition;
								this.wrapper.rectTransform.localPosition = this.tmpV3;
								this.scrollPositionInterpolation = -1f;
							}
							this.currentButton = this.controlBar.buttons[i];
							break;
						}
					}
				}
				if (this.scrollPositionInterpolation > -1f)
				{
					if (this.scrollPositionInterpolation <= 1f)
					{
						this.tmpV3 = this.wrapper.rectTransform.localPosition;
						// SmoothStep eases the move in and out; the animation ends once progress
						// passes 1.
						this.tmpV3.x = Mathf.Lerp(this.currentScrollPosition, this.desiredScrollPosition, Mathf.SmoothStep(0f, 1f, this.scrollPositionInterpolation));
						this.wrapper.rectTransform.localPosition = this.tmpV3;
						this.scrollPositionInterpolation += Time.deltaTime * this.scrollPositionLerpSpeed;
					}
					else
					{
						this.scrollPositionInterpolation = -1f;
					}
				}
			}
		}
		// Runs even when there is no wrapper, so the drag flag is always released on mouse up.
		if (!this.manager.LeftMouseButtonDown())
		{
			this.dragging = false;
		}
	}

	public virtual void OnDrag(PointerEventData eventData)
	{
		if (eventData != null)
		{
			this.dragging = eventData.dragging;
		}
		// Any drag on the strip hides the button thumbnails.
		this.controlBar.HideThumbnails();
	}

	public override bool InitializationRequirementsMet()
	{
		return !this.initialized;
	}

	public override bool ReadyToInitialize()
	{
		// The wrapper is required because InitializeHierarchy uses it as the ScrollRect content.
		return this.InitializationAllowed() && this.InitializationRequirementsMet() && this.wrapper != null;
	}

	public override void Initialize()
	{
		base.Initialize();
	}

	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy();
		this.SetDynamicRectTransform(true);
		this.wrapper.SetDynamicRectTransform(true);
		// Reuses an existing ScrollRect or adds one.
		this.scrollRect = base.gameObject.GetComponent<ScrollRect>();
		if (!this.scrollRect)
		{
			this.scrollRect = base.gameObject.AddComponent<ScrollRect>();
		}
		if (this.scrollRect)
		{
			this.scrollRect.content = this.wrapper.rectTransform;
			this.scrollRect.movementType = ScrollRect.MovementType.Clamped;
			// Zero sensitivity turns off wheel scrolling, and the tiny deceleration rate stops
			// inertia almost at once after release.
			this.scrollRect.scrollSensitivity = 0f;
			this.scrollRect.horizontal = true;
			this.scrollRect.vertical = false;
			this.scrollRect.decelerationRate = 0.0001f;
		}
		// Each shadow is a 48-wide image pinned to its own edge, with right-to-left pivot and
		// anchor off so left stays left.
		if (!this.scrollShadowLeft)
		{
			this.scrollShadowLeft = this.manager.CreateGUIHierarchyImage("shadowLeft", base.transform, "GUI Control Bar Shadow Left");
		}
		this.scrollShadowLeft.UseRTLPivot(false);
		this.scrollShadowLeft.UseRTLAnchor(false);
		this.scrollShadowLeft.CreateRectTransformData(TextAnchor.MiddleLeft, new Vector2(48f, 0f));
		this.scrollShadowLeft.canvasGroup = this.scrollShadowLeft.gameObject.GetComponent<CanvasGroup>();
		if (this.scrollShadowLeft.canvasGroup == null)
		{
			this.scrollShadowLeft.canvasGroup = this.scrollShadowLeft.gameObject.AddComponent<CanvasGroup>();
		}
		// The shadow does not block raycasts, so clicks pass through to the buttons beneath it.
		this.scrollShadowLeft.canvasGroup.blocksRaycasts = false;
		this.scrollShadowLeft.canvasGroup.interactable = false;
		this.scrollShadowLeft.canvasGroup.alpha = 1f;
		if (!this.scrollShadowRight)
		{
			this.scrollShadowRight = this.manager.CreateGUIHierarchyImage("shadowRight", base.transform, "GUI Control Bar Shadow Right");
		}
		this.scrollShadowRight.UseRTLPivot(false);
		this.scrollShadowRight.UseRTLAnchor(false);
		this.scrollShadowRight.CreateRectTransformData(TextAnchor.MiddleRight, new Vector2(48f, 0f));
		this.scrollShadowRight.canvasGroup = this.scrollShadowRight.gameObject.GetComponent<CanvasGroup>();
		if (this.scrollShadowRight.canvasGroup == null)
		{
			this.scrollShadowRight.canvasGroup = this.scrollShadowRight.gameObject.AddComponent<CanvasGroup>();
		}
		this.scrollShadowRight.canvasGroup.blocksRaycasts = false;
		this.scrollShadowRight.canvasGroup.interactable = false;
		this.scrollShadowRight.canvasGroup.alpha = 1f;
	}

	public override void UpdateSprite()
	{
		base.UpdateSprite();
	}

	public override void SetManager(GUIHierarchyManager _manager)
	{
		this.manager = _manager;
		this.SetManager();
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
		// Makes the next centring snap to the active button, since the positions of the buttons
		// may have changed.
		this.resetCurrentButton = true;
	}

	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout(changeType);
	}

	public override void UpdateLayoutOrientation()
	{
		base.UpdateLayoutOrientation();
	}
}
