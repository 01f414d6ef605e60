using System;
using System.Collections;

using UnityEngine;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/GUI/ControlBar")]
public class kControlBar : kGUIBase
{
	//Component Variables
	public float deadzoneHeight = 20f;

	//Public Variables
	public float		scrollThreshold		= 5f;
	public float		scrollDamping		= 5f;
	public float		scrollSpeed			= 1f;
	public float		speed				= 1f;
	public float		thumbnailDelay		= 0.5f;
	public bool			thumbnailOnActiveButton = true;
	
	//Private Variables
	private ControlBarState barState;
	private bool			isScrolling			= false;
	private bool			isDragged			= false;
	private bool			scrollable			= false;
	private bool			lastScrollable		= false;
	private float			scrollSize			= 0f;
	private float			currentScrollX		= 0f;
	private float			desiredScrollX		= 0f;
	private float			fromPositionY		= 0f;
	private float			toPositionY			= 0f;
	private float			currentPositionY	= 0f;
	private Vector2			scrollPosition		= Vector2.zero;
	private Rect			barRect				= kConstants.NULLRECT;
	private Rect			buttonsScrollRect	= kConstants.NULLRECT;
	private Rect			buttonsEntireRect	= kConstants.NULLRECT;
	private Rect			iconsRect			= kConstants.NULLRECT;
	private ControlButtonStruct clickedButton	= null;
	private ControlIconStruct	clickedIcon		= null;
	private float			currentTime			= 0f;
	private float			startTime			= 0f;
	private float			smoothTime			= 0f;
	private ControlButtonStruct buttonUnder		= null;
	private ControlButtonStruct lastButtonUnder = null;
	private bool			currentButtonCentered	= true;
	private int				autoScrollSpeed		= 5;
	private bool			isLeftShadowVisible	= false;
	private bool			isRightShadowVisible= false;
	private bool			lastRTL				= false;
	private GUISkin			lastSkin			= null;
	private bool			isEventOverButtons	= false;
	private bool			guiUpdated			= false;
	private bool			resetScrollPosition	= false;
	private bool			moveCurrentButtonToCenter = false;
	private bool			isRTL				= false;
	private GUISkin 		skin;
	private GUIStyle		barStyle;
	private ControlButtonStruct[]	buttons;
	private GUIStyle		spaceLeftStyle;
	private GUIStyle		spaceRightStyle;
	private ControlIconStruct[]		icons;
	private GUIStyle		logoStyle;
	private int				scrollSpaceLeftWidth;
	private int				scrollSpaceRightWidth;
	private bool			canShowThumbnails	= true;
	private Rect			tempRect;
	private ThumbnailStruct tempThumbnail;
	private GUISkin			currentSkin;
	private ControlButtonStruct lastButton;
	private ControlButtonStruct currentButton;
	private GUIStyle		labelStyle;
	private GUIStyle		iconStyle;
	private GUIStyle		expandIconStyle;
	private Texture2D		icon;
	private GUIStyle		controlButtonStyle;
	private GUIStyle		leftShadowStyle;
	private GUIStyle		rightShadowStyle;
	private GUIStyle		scrollSpaceLeftStyle;
	private GUIStyle		scrollSpaceRightStyle;
	private Rect			flexibleRect;
	private Rect			deadzoneRect;
	private Touch			touch;
	private float			dt;
	private Vector2			glassDelta;
	private float			newScrollPosition;
	private int				scrollLeftWidth;
	private int				scrollRightWidth;
	private bool			click;
	private Color			tempColor;
	private string			separatorStr;
	private string			typeStr;
	private Color			origLabelColor;
	private int				origLabelFontSize;
	private float			iconWidth;
	private float			iconHeight;
	private int				buttonWidth;
	private GUILayoutOption[]	guiLayOutOption;
	private float			scrollShadowOrigAlpha;
	private int				scrollShadowMin;
	private int				scrollShadowMax;

	//Public Functions
	public virtual void MoveCurrentButton()
	{
		//Move the current button to center
		moveCurrentButtonToCenter	= true;
		currentButtonCentered		= false;
	}

	//Actions
	public virtual void Awake()
	{
		//First called, let's set the defaults
		OnDisable();
	}

	/// <summary>
	/// Waits until both button and icon services report initialized, then runs bar animation,
	/// thumbnail hover timing and touch scrolling each frame.
	/// </summary>
	public virtual void Update()
	{
		//Run only if the plugin has been initialized
		if(initialized)
		{
			StoreOldAxes();
			// Any pointer movement re-arms thumbnails after MoveCurrentButtonToCenter has
			// suppressed them.
			if(GetInputAxisX() != 0 || GetInputAxisY() != 0)
			{
				//Allow thumbnails to show again
				canShowThumbnails = true;
			}

			//Check the current bar state
			if(barState == ControlBarState.Opening ||
			  barState == ControlBarState.Closing  ||
			  barState == ControlBarState.Changing)
			{
				//Set the position of the bar according to the state
				smoothTime += Time.deltaTime * speed;
				
				//Move the bar
				currentPositionY = Mathf.Lerp(fromPositionY, toPositionY, Mathf.SmoothStep(0f, 1f, smoothTime));
				
				//Check if any transition has ended
				if(Mathf.Abs(currentPositionY - toPositionY) < 0.01f)
				{
					currentPositionY = toPositionY;
					
					//Open, close or refresh the bar
					switch(barState)
					{
						case ControlBarState.Opening:
							barState = ControlBarState.Opened;
							break;
						
						case ControlBarState.Closing:
							barState = ControlBarState.Closed;
							HideImmediate();
							break;
						
						// Changing closes the bar fully and then reopens it through Show, so a new
						// skin or direction is applied while the bar is hidden.
						case ControlBarState.Changing:
							barState = ControlBarState.Closed;
							StartCoroutine(Show());
							break;
					}
				}

				// The target height is read again every frame while opening, so a skin change
				// during the slide moves the end point.
				barStyle = kService.skinManager.GetCurrentGUISkin().GetStyle("Control Bar");

				if(barState == ControlBarState.Opening && barStyle != null)
				{
					//Animate the bar
					toPositionY = barStyle.fixedHeight;
				}
			}

			//If the bar is open calculate the scroll position
			if(barState == ControlBarState.Opened && kGlobals.sceneStarted)
			{
				//Reset the timer if the button under has changed
				if(lastButtonUnder != buttonUnder)
				{
					//Reset the timer
					lastButtonUnder = buttonUnder;
					// The hover delay restarts whenever the pointer reaches a different button,
					// including null.
					ResetThumbnailTimer();
				}

				//Check if the finger is moving to disable the thumbnail
				if(Input.touchCount > 0)
				{
					// The most recent touch is the last index; any movement cancels a pending or
					// visible thumbnail.
					if(Input.GetTouch(Input.touchCount - 1).deltaPosition != Vector2.zero)
					{
						//Hide the thumbnail
						HideThumbnail();
					}
				}
				
				//Check to show the thumbnail
				if(thumbnailDelay > 0f && buttonUnder != null)
				{
					//Check if an active button can show a thumnbnail
					if(thumbnailOnActiveButton || !buttonUnder.state)
					{
						//Check if the button has a thumbnail
						if(buttonUnder.thumbnail)
						{
							//Check if the thumbnail is not already been drawn
							if(!k.thumbnail.enabled || k.thumbnail.GetThumbnail().parent != buttonUnder)
							{
								//Show only if it's not the current button
								if(buttonUnder.id != k.controlButtons.GetCurrentButton().id)
								{
									// Input.mousePosition is in screen pixels with a bottom-left
									// origin; this only rejects positions off the screen.
									if(new Rect(0, 0, Screen.width, Screen.height).Contains(Input.mousePosition))
									{
										//Evaluate the time
										currentTime += Time.deltaTime;
										// startTime is always reset to 0, so in practice this
										// compares the accumulated hover time with thumbnailDelay.
										if(currentTime - startTime >= thumbnailDelay)
										{
											//Show the thumbnail
											ShowThumbnail(buttonUnder);
										}
									}
								}
							}
						}
					}
				}
				
				//Check if scrolling is enabled
				if(scrollable && !k.drawTool.GetDrawMode())
				{
					//Check the touch count
					if(Input.touchCount == 1)
					{
						//Get the first touch
						touch = Input.touches[0];
						
						//Check if we are over the scroll rect
						if(scrollable && IsPositionOverButtons(touch.position))
						{
							//Get the delta
							dt = Time.deltaTime / touch.deltaTime;
							// Touch deltaTime is zero when the touch did not move this frame, so
							// the ratio comes out infinite or NaN; falling back to 1 keeps the raw
							// delta instead of flinging the scroll.
							if(dt == 0 || float.IsNaN(dt) || float.IsInfinity(dt)) {
								dt = 1f;
							}
							// Scales the finger delta to this frame's duration. For example, a 10
							// px move over a 1/30 s touch interval in a 1/60 s frame becomes 5 px.
							glassDelta = touch.deltaPosition * dt;
							
							//Set the desired scroll position as necessary
							desiredScrollX -= glassDelta.x;
							isScrolling = true;
							isDragged = true;
						}
						else
						{
							isDragged = false;
						}
					}
					else
					{
						isDragged = false;
					}
					
					//Clamp the scroll position
					scrollSpaceLeftWidth = GetScrollSpaceLeftWidth();
					scrollSpaceRightWidth = GetScrollSpaceRightWidth();
					// Clamping waits until the finger lifts, so a drag may overshoot the spacer
					// edges and spring back afterwards through the damping lerp.
					if(!isDragged)
					{
						if(desiredScrollX < scrollSpaceLeftWidth)
						{
							desiredScrollX = scrollSpaceLeftWidth;
							if(barState == ControlBarState.Opening || barState == ControlBarState.Closing)
							{
								currentScrollX = scrollSpaceLeftWidth;
							}
						}
						else if(desiredScrollX > (scrollSize - scrollSpaceRightWidth))
						{
							desiredScrollX = scrollSize - scrollSpaceRightWidth;
							if(barState == ControlBarState.Opening || barState == ControlBarState.Closing)
							{
								currentScrollX = scrollSize - scrollSpaceRightWidth;
							}
						}
					}
					
					//Check if the scroll ended
					if(Mathf.Abs(currentScrollX - desiredScrollX) < 1f && currentButtonCentered)
					{
						//Snap the scroll position to the main button position
						currentScrollX = Mathf.Ceil(desiredScrollX);
						moveCurrentButtonToCenter = false;
					}
					else
					{
						//Set the scroll position
						if(!moveCurrentButtonToCenter)
						{
							// Free scrolling is clamped to the whole content range, 0 to
							// scrollSize, while the tighter spacer-based clamp above applies only
							// when not dragging.
							desiredScrollX = Mathf.Clamp(desiredScrollX, 0f, scrollSize);
							// A damping of zero or less disables smoothing and jumps straight to
							// the target.
							currentScrollX = (scrollDamping > 0f ? Mathf.Lerp(currentScrollX, desiredScrollX, Time.deltaTime * scrollDamping) : desiredScrollX);
						}
						else
						{
							// Auto-centering uses its own fixed rate, so scrollDamping has no
							// effect on it.
							currentScrollX = Mathf.Lerp(currentScrollX, desiredScrollX, Time.deltaTime * autoScrollSpeed);
						}
					}
					
					//Set the value to the scroll view
					scrollPosition.x = currentScrollX;
					
					// Clicks are ignored while isScrolling is set, so the threshold sets how close
					// the scroll must settle before buttons accept input again.
					if(isScrolling && Mathf.Abs(currentScrollX - desiredScrollX) < scrollThreshold)
					{
						isScrolling = false;
					}
				}
				else
				{
					isScrolling = false;
				}
			}

			StoreNewAxes();
		}
		else
		{
			//Check if it's initialized already
			initialized = kService.controlButtons.IsInitialized()
						  && kService.controlIcons.IsInitialized();
		}
	}
	
	/// <summary>
	/// Services are initialized only the first time; a repeat call just runs the base initializer.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		//Check for initialization
		if(!initialized)
		{
			//Initialize the services that depend on Control Bar
			kService.controlButtons.Initialize();
			kService.controlIcons.Initialize();
			kService.dragDrop.Initialize();
			
			//Set the defaults
			currentPositionY	= 0f;
			barState 			= ControlBarState.Closed;
		}
	}

	/// <summary>
	/// Compares against icon rects in layout coordinates with the raw bottom-left mouse position,
	/// unlike IsMouseOverIcons, which flips Y first.
	/// </summary>
	public virtual bool IsMouseOverIcon(string _id)
	{
		//Check if the mouse is over an icon
		int i = 0;
		bool result = false;
		
		//Check all icons
		for(i = 0; i < kControlIcons.icons.Length; i++)
		{
			//Check for collision
			if(kControlIcons.icons[i].rect.Contains(Input.mousePosition)
			   && kUtils.StringsEqual(kControlIcons.icons[i].id, _id))
			{
				//Awesone, it's over the icon
				result = true;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// iconsRect is relative to the bar area; the rect is rebuilt with a flipped Y so it matches a
	/// flipped mouse position. The deadzone counts as over even when disabled, because of operator
	/// precedence.
	/// </summary>
	public virtual bool IsMouseOverIcons()
	{
		//Get the scaled rect for accuracy
		tempRect = new Rect(iconsRect.x, kUtils.ReverseY(iconsRect.y + iconsRect.height),
						 	iconsRect.width, iconsRect.height);
		
		//Check if the mouse is over the icons
		return (enabled && tempRect.Contains(kUtils.ReverseY(Input.mousePosition))
			    || IsPositionOverDeadzone(Input.mousePosition));
	}	 

	public virtual bool IsTouchOverIcon(string _id)
	{
		//Check if the touch is over an icon
		int i = 0;
		bool result = false;
		
		//Check if we get at least 1 touch
		if(Input.touchCount > 0)
		{
			//Check for all icons
			for(i = 0; i < kControlIcons.icons.Length; i++)
			{
				//Check for collision
				if(kControlIcons.icons[i].rect.Contains(Input.GetTouch(Input.touchCount - 1).position)
				   && kUtils.StringsEqual(kControlIcons.icons[i].id, _id))
				{
					//Awesone, it's over the icon
					result = true;
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Uses the newest touch only. With no touches this returns false before any index is read.
	/// </summary>
	public virtual bool IsTouchOverIcons()
	{
		//Get the scaled rect for accuracy
		tempRect = new Rect(iconsRect.x, kUtils.ReverseY(iconsRect.y + iconsRect.height),
						 	iconsRect.width, iconsRect.height);
	
		//Check if a touch is over the icons
		return (enabled && Input.touchCount > 0
				&& (tempRect.Contains(kUtils.ReverseY(Input.GetTouch(Input.touchCount - 1).position))
					|| IsPositionOverDeadzone(Input.GetTouch(Input.touchCount - 1).position)));
	}
	
	/// <summary>
	/// The &amp;&amp; binds tighter than ||, so the deadzone check runs even when the component is
	/// disabled.
	/// </summary>
	public virtual bool IsMouseOverBar()
	{
		//Check if the mouse is over the bar
		return (enabled && barRect.Contains(kUtils.ReverseY(Input.mousePosition))
			    	|| IsPositionOverDeadzone(Input.mousePosition));
	}
	
	public virtual bool IsTouchOverBar()
	{
		//Check is a touch is over the bar
		return (enabled && Input.touchCount > 0
				&& (barRect.Contains(kUtils.ReverseY(Input.GetTouch(Input.touchCount - 1).position))
					|| IsPositionOverDeadzone(Input.GetTouch(Input.touchCount - 1).position)));
	}
	
	public virtual bool IsScrollable()
	{
		//Check if the bar can scroll
		return scrollable;	
	}
	
	public virtual Rect GetRect()
	{
		//Return the bar rect in Unity's coordinates
		return barRect;	
	}

	public virtual Rect GetIconsRect()
	{
		//Return the bar's icon rect in Unity's coordinates
		return iconsRect;
	}
	
	public virtual ControlBarState GetState()
	{
		return barState;
	}
	
	/// <summary>
	/// Floored, so a bar halfway through its slide at 31.7 px reports 31.
	/// </summary>
	public virtual int GetVisibleHeight()
	{
		return Mathf.FloorToInt(currentPositionY);	
	}
	
	public virtual ControlButtonStruct GetButtonUnder()
	{
		//Check which button is the user pointing at
		return buttonUnder;
	}
	
	public virtual Vector2 GetScrollPosition()
	{
		//Get the current scrollbar position
		return scrollPosition;
	}

	/// <summary>
	/// Skips if already opening, opened or changing. The 0.2 s wait lets OnGUI lay out the buttons
	/// before the slide starts and the scroll reset is requested.
	/// </summary>
	public virtual IEnumerator Show()
	{
		//Get the current bar style
		currentSkin = k.skinManager.GetCurrentGUISkin();
		if(currentSkin && barState != ControlBarState.Opening &&
		   barState != ControlBarState.Opened  &&
		   barState != ControlBarState.Changing)
		{
			//Show the stylized bar
			barStyle = currentSkin.GetStyle("Control Bar");

			//Animate the bar
			fromPositionY		= 0;
			// Assumes the skin has a "Control Bar" style; a missing style would leave barStyle
			// null here.
			toPositionY			= barStyle.fixedHeight;
			currentPositionY	= fromPositionY;
			smoothTime			= 0f;

			//Update the texts and positions
			k.controlButtons.UpdateTexts();
			k.controlButtons.UpdateRects();
			k.controlIcons.UpdateRects();
			
			//Show it and wait on the next frame for its calculations
			SetEnabled(true);
			yield return new WaitForSeconds(0.2f);
			
			//Reset the flag
			resetScrollPosition = true;

			//Enable the bar
			barState = ControlBarState.Opening;
			
			//Raise the bar's OnShow event
			k.events.DoControlBarShow();
		}
	}
	
	/// <summary>
	/// Only starts the slide down; HideImmediate runs from Update once the position reaches 0.
	/// </summary>
	public virtual void Hide()
	{
		//Hide the bar if avaliable
		if(enabled && barState != ControlBarState.Closing &&
		   barState != ControlBarState.Closed  &&
		   barState != ControlBarState.Changing)
		{
			//Animate the bar
			fromPositionY		= currentPositionY;
			toPositionY			= 0;
			smoothTime			= 0f;
			
			//Close the bar
			barState = ControlBarState.Closing;
		}
	}
	
	/// <summary>
	/// Disables at once with no animation and still raises the hide event.
	/// </summary>
	public virtual void HideImmediate()
	{
		//Hide the bar immediatelly
		SetEnabled(false);
		
		//Raise the bar's OnHide event
		k.events.DoControlBarHide();
	}
	
	/// <summary>
	/// Slides the bar down and then reopens it from Update; ignored if already closed or moving
	/// down.
	/// </summary>
	public virtual void Change()
	{
		//Change the bar immediately with the animation
		if(enabled && barState != ControlBarState.Closing &&
		   barState != ControlBarState.Closed  &&
		   barState != ControlBarState.Changing)
		{
			//Animate the bar
			fromPositionY		= currentPositionY;
			toPositionY			= 0;
			smoothTime			= 0f;

			barState = ControlBarState.Changing;
		}
	}
	
	public virtual void HideThumbnail()
	{
		//Hide it and reset its final position
		k.thumbnail.Hide();
		
		//Reset the timer
		ResetThumbnailTimer();
	}
	
	/// <summary>
	/// Same path as a real click: it records the previous current button for the event and clears
	/// any pending press.
	/// </summary>
	public virtual void ClickOnButton(ControlButtonStruct button)
	{
		//Check if the parameter is valid
		if(button != null)
		{
			//Save the last button as the current button
			lastButton = k.controlButtons.GetCurrentButton();
			
			//Reset last clicked button
			clickedButton = null;
			
			//Hide the thumnail
			HideThumbnail();

			k.events.DoControlButtonClick(button, lastButton);
		}
	}
	
	/// <summary>
	/// Unknown ids are ignored silently.
	/// </summary>
	public virtual void ClickOnButton(string buttonId)
	{	
		ControlButtonStruct button;
		
		button = kService.controlButtons.GetButton(buttonId);
		if(button != null)
		{
			ClickOnButton(button);
		}
	}
	
	public virtual void ClickOnIcon(ControlIconStruct icon)
	{
		//Check if the parameter is valid
		if(icon != null)
		{	
			//Reset last clicked icon
			clickedIcon = null;

			kService.events.DoControlIconClick(icon);
		}
	}
	
	public virtual void ClickOnIcon(string iconId)
	{
		ControlIconStruct icon = kService.controlIcons.GetIcon(iconId);
		if(icon != null)
		{
			ClickOnIcon(icon);
		}
	}
	
	public virtual void UpdateGUI()
	{
		//Redraw the whole interface
		guiUpdated = false;
	}

	//Internal methods
	private bool IsPositionOverButtons(Vector2 position)
	{
		//Check if the position is over any button
		return buttonsScrollRect.Contains(position);
	}
	
	/// <summary>
	/// A strip deadzoneHeight tall sitting just above the bar, between the two menu button widths,
	/// so hovering just above the bar also counts. The extra 1 px closes the gap at the bar edge.
	/// </summary>
	private bool IsPositionOverDeadzone(Vector2 position)
	{
		//Check if it's inside the deadzone area
		deadzoneRect = new Rect(kScreen.rect.left + kService.menuButton.rectWidth, barRect.y
								- deadzoneHeight, kScreen.rect.width
								- (kService.menuButton.rectWidth * 2f), deadzoneHeight + 1f);
		
		return (deadzoneRect.Contains(kUtils.ReverseY(position)));	
	}
	
	private void ResetThumbnailTimer()
	{
		//Reset the timer
		startTime = 0;
		currentTime = 0;	
	}
	
	/// <summary>
	/// Uses buttonUnder, not the argument, for the image and rect; the two are the same when called
	/// from Update.
	/// </summary>
	private void ShowThumbnail(ControlButtonStruct button)
	{
		//Show it
		if(button != null && button.thumbnail != null && canShowThumbnails)
		{
			//Create the new thumbnail structure
			tempThumbnail = new ThumbnailStruct();
			tempThumbnail.image = buttonUnder.thumbnail;
			tempThumbnail.parent = buttonUnder;
			tempThumbnail.parentRect = buttonUnder.rect;
			
			//Scale for right to left
			if(kService.data.IsRightToLeft())
			{
				// Button rects are in scroll content space, so the scroll offset is removed to get
				// bar space; in RTL the icons sit on the left, so their width is added back.
				tempThumbnail.parentRect.x -= scrollPosition.x;
				tempThumbnail.parentRect.x += iconsRect.x + iconsRect.width;
			}
			else
			{
				tempThumbnail.parentRect.x -= scrollPosition.x;
			}
			
			//Show it
			kService.thumbnail.Show(tempThumbnail);
			
			//Reset the timer
			ResetThumbnailTimer();
		}
	}
	
	/// <summary>
	/// Zero when the skin or the style is unavailable, so the clamps fall back to the bare content
	/// edges.
	/// </summary>
	private int GetScrollSpaceLeftWidth()
	{
		try
		{
			return Mathf.FloorToInt(kService.skinManager.GetCurrentGUISkin().GetStyle(
									"Control Bar Scroll Space Left").fixedWidth);				
		}
		catch(Exception)
		{
			return 0;
		}
	}
	
	private int GetScrollSpaceRightWidth()
	{
		try
		{
			return Mathf.FloorToInt(kService.skinManager.GetCurrentGUISkin().GetStyle(
									"Control Bar Scroll Space Right").fixedWidth);
		}
		catch(Exception)
		{
			return 0;
		}
	}
	
	/// <summary>
	/// Runs on the repaint after a reset or a recenter request. Only an animated recenter after the
	/// scene has started keeps the current position and lerps toward the target; otherwise it jumps
	/// straight there.
	/// </summary>
	private void SetScrollOnFirstButton()
	{
		//Scroll it on the button
		if(scrollable)
		{
			desiredScrollX = MoveCurrentButtonToCenter();
		}
		
		//Check if we should move the current button
		if(moveCurrentButtonToCenter && kGlobals.sceneStarted)
		{
			//Update the current scroll position as the last one
			currentScrollX = scrollPosition.x;
		}
		else
		{
			//Update the current (and desired) scroll position with the new button's one
			desiredScrollX = currentScrollX;
			scrollPosition.x = currentScrollX;
		}
		
		//Change the flag back
		resetScrollPosition = false;
		
		//Mark as centered
		currentButtonCentered = true;
	}
	
	/// <summary>
	/// Adds up the widths of the visible buttons before the current one, then offsets by half the
	/// view minus half the button so it ends up centered. For example, 300 px before it, a 20 px
	/// spacer, a 400 px view and an 80 px button give 300+20-200+40 = 160. Also writes
	/// currentScrollX as a side effect and blocks thumbnails.
	/// </summary>
	private float MoveCurrentButtonToCenter()
	{
		//Calculate the horizontal offset for the current button
		int i = 0;

		//Initial value for the scroll position
		newScrollPosition = 0f;
		
		//Get the spacer size
		scrollLeftWidth = GetScrollSpaceLeftWidth();
		scrollRightWidth = GetScrollSpaceRightWidth();

		//Get the current button
		currentButton = k.controlButtons.GetCurrentButton();
		canShowThumbnails = false;

		//Check if we have a button
		if(currentButton != null)
		{
			//Check for the button offset
			for(i = 0; i < kControlButtons.buttons.Length; i++)
			{
				//Check if we found the target button
				if(kControlButtons.buttons[i].id != currentButton.id)
				{
					//Based on visibility	
					if(kControlButtons.buttons[i].IsVisible())
					{
						//Since it's visible, calculate its width
						newScrollPosition += kControlButtons.buttons[i].rect.width;
					}
				}
				else
				{
					//Based on visibility	
					if(kControlButtons.buttons[i].IsVisible())
					{
						//For right to left layouts, we must fix the calcs here
						if(k.data.IsRightToLeft())
						{
							//Since it's visible, calculate its width
							newScrollPosition += kControlButtons.buttons[i].rect.width;
						}
					}
					break;
				}
			}
			
			//Let's fix the calculations to put the button to center instead
			if(k.data.IsRightToLeft())
			{
				//Subtract the scroll view width from the content one
				currentScrollX = buttonsEntireRect.width
								 - newScrollPosition
								 - scrollRightWidth
								 - buttonsScrollRect.width / 2
								 + currentButton.rect.width / 2;
				if(currentScrollX < scrollLeftWidth)
				{
					currentScrollX = scrollLeftWidth;	
				}
				else if(currentScrollX > (scrollSize - scrollRightWidth))
				{
					currentScrollX = scrollSize - scrollRightWidth;
				}
			}
			else
			{
				//Subtract the scroll view width from the content one
				currentScrollX = newScrollPosition
								 + scrollLeftWidth
								 - buttonsScrollRect.width / 2
								 + currentButton.rect.width / 2;
				if(currentScrollX < scrollLeftWidth)
				{
					currentScrollX = scrollLeftWidth;	
				}
				else if(currentScrollX > (scrollSize - scrollRightWidth))
				{
					currentScrollX = scrollSize - scrollRightWidth;
				}
			}	
		}
		else
		{
			//Scroll back the scrollview to the beginning
			if(k.data.IsRightToLeft())
			{
				currentScrollX = scrollSize - scrollRightWidth;
			}
			else
			{
				currentScrollX = scrollLeftWidth;	
			}
		}
		
		return currentScrollX;
	}

	//GUI Changes
	public virtual void OnGUI()
	{
		//Run only if the plugin has been initialized
		if(initialized && k.service.UsingOnGUI())
		{
			//Check for right to left mode
			isRTL = k.data.IsRightToLeft();

			//Get the new data only when the bar is not being manipulated
			skin = k.skinManager.GetCurrentGUISkin();
			if(barState != ControlBarState.Closing
				&& barState != ControlBarState.Changing)
			{
				//Copy the informartion to be used at the moment of the manipulation
				lastRTL = isRTL;
				lastSkin = skin;
			}

			//Change the GUI
			GUI.skin = lastSkin;
			GUI.depth = kConstants.GUI_DEPTH_CONTROLBAR;

			//Change the bar interface
			barStyle = GUI.skin.GetStyle("Control Bar");
			// The extra pixel overlaps the screen bottom edge so no gap shows beneath the bar.
			barRect = new Rect(0, Screen.height - currentPositionY,
							   Screen.width, barStyle.fixedHeight + 1);
			
			//Create the base style
			GUILayout.BeginArea(barRect, barStyle);
			GUILayout.BeginHorizontal();
			
			//Render the icons and buttons
			if(lastRTL)
			{
				//Place first the icons, then the buttons
				GUIDrawIcons(lastRTL, Event.current);
				GUIDrawButtons(lastRTL, Event.current);
			}
			else
			{
				//Place first the buttons, then the icons
				GUIDrawButtons(lastRTL, Event.current);
				GUIDrawIcons(lastRTL, Event.current);
			}
			
			//Finish drawing
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
			
			//Check if the event is over the buttons
			isEventOverButtons = (isRTL ? Event.current.mousePosition.x > buttonsScrollRect.x
										: Event.current.mousePosition.x < iconsRect.x);
			
			//Check if we have to draw shadows
			if(scrollable)
			{
				GUIDrawScrollShadows(lastRTL, Event.current);
			}

			//Check for events to disable mouse click events outside of the skin
			click = Input.touchCount > 0
					|| Input.GetButton("Fire1")
					|| Input.GetButton("Fire2")
					|| Input.GetButton("Fire3");

			if(Event.current.type != EventType.Layout && Event.current.type != EventType.Repaint &&
			   barRect.Contains(Event.current.mousePosition) && click)
			{
				//Not a repaint or layout Event on the bar region
				Event.current.Use();
			}
			
			//Check if we should reset the scroll view and center the button
			if(guiUpdated && Event.current.type == EventType.Repaint)
			{
				//Get the reset
				if(resetScrollPosition)
				{
					SetScrollOnFirstButton();
				}
				else if(moveCurrentButtonToCenter)
				{
					SetScrollOnFirstButton();
				}
			}
			
			//Set the flag to true so it won't evaluate later
			if(!guiUpdated && Event.current.type == EventType.Repaint)
			{
				guiUpdated = true;
			}
		}
	}
	
	public virtual GUIStyle GetControlButtonIconStyle()
	{
		return iconStyle;
	}
	
	public virtual void SetControlButtonIconStyle(GUIStyle _iconStyle)
	{
		iconStyle = _iconStyle;
	}

	/// <summary>
	/// Button rects are captured once on a repaint and kept until reset elsewhere; clicks count
	/// only while not scrolling, unless a recenter is in progress.
	/// </summary>
	private void GUIDrawButton(ControlButtonStruct button, bool isRTL, Event eventReference)
	{
		//Check if should draw the button
		if(button.IsVisible())
		{
			//If the button is a separator, then show a line
			if(button.type == ControlButtonType.Separator)
			{
				//Check for the separator type
				separatorStr = (button.separatorStyle == ControlSeparatorStyle.Line ? "Line"
								: "Space");
				
				//Draw the unscaled separator
				GUILayout.Button("", "Control Separator " + separatorStr);
			}
			else
			{
				//Prepare the type string
				typeStr = (button.isFixed ? "Fixed" : "Stretched");
				if(button.toggle)
				{
					typeStr = "Toggle " + typeStr;
				}
				
				//Initialize the styles
				labelStyle = GUI.skin.GetStyle("Control Button Label");
				// Assigns the shared field, so GetControlButtonIconStyle returns whichever style
				// the last drawn button used.
				iconStyle = (button.type == ControlButtonType.Image ?
						GUI.skin.GetStyle("Control Button Image") :
						GUI.skin.GetStyle("Control Button Icon"));
				expandIconStyle = GUI.skin.GetStyle("Control Button Expand Icon");
				
				//Save the font colors
				origLabelColor = labelStyle.normal.textColor;
				if(button.state)
				{
					//Active buttons use that color as normal
					labelStyle.normal.textColor = labelStyle.active.textColor;
				}
				origLabelFontSize = labelStyle.fontSize;
				
				//Scale the fonts for Asian centers if needed
				if(barState != ControlBarState.Closing && barState != ControlBarState.Changing)
				{
					// Japanese, Chinese and Korean labels are enlarged by 20 percent, for example
					// 15 becomes 18; this is skipped while closing so the width does not jump.
					if(kData.language.id == "ja" || kData.language.id == "zh"
					   || kData.language.id == "ko")
					{
						labelStyle.fontSize = Mathf.RoundToInt(kUtils.IncreaseByPercent(
							labelStyle.fontSize, 20));
						labelStyle.fontStyle = FontStyle.Normal;
					}
				}
				
				//Draw the button
				try
				{
					//Calculate the size of the button
					iconWidth = iconHeight = 0f;
					buttonWidth = 0;
					controlButtonStyle = GUI.skin.GetStyle(button.type == ControlButtonType.Image
														   && button.imageStyle !=
														   ControlButtonImageStyle.Separated ?
														   "Control Button Image " + (button.state ?
														   "Enabled" : "Disabled") : "Control Button " + typeStr + " "
														   + (button.state ? "Enabled" : "Disabled"));
					if(button.hasIcon)
					{
						if(button.type == ControlButtonType.Image)
						{
							//Get the image
							icon = (button.state ? button.iconEnabled : button.iconDisabled);
							
							// Image width keeps the texture aspect at the style's fixed height: a
							// 200x100 icon at a height of 40 gives 80.
							buttonWidth = Mathf.CeilToInt(iconStyle.fixedHeight * 1f *
														  ((icon.width * 1f) / (icon.height * 1f)));
						}
						else
						{
							//Get the image
							icon = (button.state ? button.iconEnabled : button.iconDisabled);
							buttonWidth = Mathf.FloorToInt(icon.width
														   + labelStyle.CalcSize(
															new GUIContent(button.label.GetText())).x);
						}
					}
					else
					{
						buttonWidth = Mathf.FloorToInt(
							labelStyle.CalcSize(new GUIContent(button.label.GetText())).x);
					}
					//Add the width of the expand icon, if any
					if(button.expandable)
					{
						//Add the width of the collapse image
						if(button.expanded)
						{
							buttonWidth += button.iconCollapse.width;
						}
						else
						{
							buttonWidth += button.iconExpand.width;
						}
						
						//Finish with margins and paddings
						buttonWidth += expandIconStyle.padding.left + expandIconStyle.padding.right;
						buttonWidth += expandIconStyle.margin.left + expandIconStyle.margin.right;
					}

					GUILayout.BeginVertical("", controlButtonStyle, GUILayout.Width((float)buttonWidth));
					GUILayout.BeginHorizontal();
					
					//Add springs if fixed
					if(button.isFixed)
					{
						GUILayout.FlexibleSpace();
					}
					
					//Invert the buttons if right to left is activated
					if(isRTL)
					{
						//Expand icon
						if(button.expandable && button.iconExpand != null
						   && button.iconCollapse != null)
						{
							//Draw the icon
							GUILayout.Box((button.expanded ?
										  (Texture)button.iconCollapse :
										  (Texture)button.iconExpand), expandIconStyle);
							
							//Draw the flexible space for the icon margin
							GUILayout.FlexibleSpace();
						}
						
						//Label
						if(button.type != ControlButtonType.Image)
						{
							GUILayout.Label(button.label.GetText(), labelStyle);
						}

						//Icon
						if(button.hasIcon)
						{
							if(button.type == ControlButtonType.Image)
							{
								//Get the image
								icon = (button.state ? button.iconEnabled : button.iconDisabled);
								iconHeight = iconStyle.fixedHeight;
								iconWidth = iconStyle.fixedHeight * 1f *
											((icon.width * 1f) / (icon.height * 1f));
								
								//Construct the options
								guiLayOutOption = new GUILayoutOption[] {
								   	GUILayout.Width(iconWidth), GUILayout.Height(iconHeight) };
								
								//Draw the icon
								GUILayout.Box(icon, iconStyle, guiLayOutOption);
							}
							else
							{
								//Draw an icon instead
								GUILayout.Box((button.state ? button.iconEnabled : button.iconDisabled), iconStyle);
							}
						}
					}
					else
					{
						//Icon
						if(button.hasIcon)
						{
							if(button.type == ControlButtonType.Image)
							{
								//Get the image
								icon = (button.state ? button.iconEnabled : button.iconDisabled);
								iconHeight = iconStyle.fixedHeight;
								iconWidth = iconStyle.fixedHeight * 1f *
											((icon.width * 1f) / (icon.height * 1f));
								
								//Construct the options
								guiLayOutOption = new GUILayoutOption[] {
									GUILayout.Width(iconWidth), GUILayout.Height(iconHeight) };
								
								//Draw the icon
								GUILayout.Box(icon, iconStyle, guiLayOutOption);
							}
							else
							{
								//Draw an icon instead
								GUILayout.Box((button.state ? button.iconEnabled : button.iconDisabled), iconStyle);
							}
						}
						
						//Label
						if(button.type != ControlButtonType.Image)
						{
							GUILayout.Label(button.label.GetText(), labelStyle);
						}

						//Expand icon
						if(button.expandable && button.iconExpand != null
						   && button.iconCollapse != null)
						{
							//Draw the flexible space for the icon margin
							GUILayout.FlexibleSpace();
							
							//Draw the icon
							GUILayout.Box((button.expanded ?
										  (Texture)button.iconCollapse :
										  (Texture)button.iconExpand), expandIconStyle);
							
						}
					}
					
					//Add the spring to end the fixed button
					if(button.isFixed)
					{
						GUILayout.FlexibleSpace();
					}

					GUILayout.EndHorizontal();
					GUILayout.EndVertical();
					
					//Save the button rectangle if the GUI has been changed
					if(button.rect == kConstants.NULLRECT
					   && eventReference.type == EventType.Repaint)
					{
						button.rect = GUILayoutUtility.GetLastRect();
					}
				}
				catch(Exception)
				{
				}
				
				//Restore the font colors
				labelStyle.normal.textColor = origLabelColor;
				labelStyle.fontSize = origLabelFontSize;
				
				//Check if the button was clicked on
				if(button.rect != kConstants.NULLRECT
				   && (!isScrolling || moveCurrentButtonToCenter))
				{
					//Check if the mouse/touch is inside the button
					if(button.rect.Contains(eventReference.mousePosition) && isEventOverButtons)
					{
						//The button is under the mouse/touch
						buttonUnder = button;
						
						//Manipulate the mouse click event
						if(eventReference.type == EventType.MouseDown
							&& eventReference.button == 0 && kGlobals.sceneStarted
							&& !k.drawTool.GetDrawMode())
						{
							//Set the button as the left clicked one
							clickedButton = button;
							
							//Hide the thumbnail
							HideThumbnail();
						}
						
						// A click needs the press and the release on the same button; the
						// thumbnail hover logic sees the same path.
						if(eventReference.type == EventType.MouseUp && eventReference.button == 0
						   && clickedButton == button)
						{
							//Simulate a click below the mouse
							//Save the last button as the current button
							lastButton = kService.controlButtons.GetCurrentButton();
							
							//Reset last clicked button
							clickedButton = null;
							
							//Hide the thumnail
							HideThumbnail();

							kService.events.DoControlButtonClick(button, lastButton);
						}
					}
				}
				else
				{
					//Change the rect back to null rect
					clickedButton = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Draws the scrollable button row. Recomputes scrollable and scrollSize on repaint once the
	/// GUI has updated, and captures the viewport rect.
	/// </summary>
	private void GUIDrawButtons(bool isRTL, Event eventReference)
	{
		//Draw the buttons bar
		int i = 0;
		buttons = kControlButtons.buttons;
		spaceLeftStyle = GUI.skin.GetStyle("Control Bar Scroll Space Left");
		spaceRightStyle = GUI.skin.GetStyle("Control Bar Scroll Space Right");

		//Restart the variable
		buttonUnder = null;

		try
		{
			//Begin drawing the scroll view
			GUILayout.BeginVertical("", "Control Bar Buttons");
			scrollPosition = GUILayout.BeginScrollView(scrollPosition,
													   GUIStyle.none,
													   GUIStyle.none);
			GUILayout.BeginHorizontal();
			
			//Let the components draw from the end for right to left mapping
			if(scrollable)
			{
				GUILayout.Box("", spaceLeftStyle);
			}
			
			if(isRTL)
			{
				//Draw the flexible space at start
				GUIDrawFlexibleSpace(isRTL, eventReference);
				
				for(i = buttons.Length - 1; i >= 0; i--)
				{
					//Draw the current button
					GUIDrawButton(buttons[i], isRTL, eventReference);
				}
			}
			else
			{
				for(i = 0; i < buttons.Length; i++)
				{
					//Draw the current button
					GUIDrawButton(buttons[i], isRTL, eventReference);
				}
				
				//Draw the flexible space at end
				GUIDrawFlexibleSpace(isRTL, eventReference);
			}
			
			if(scrollable)
			{
				GUILayout.Box("", spaceRightStyle);
			}
			
			//Finish drawing the scroll bar
			GUILayout.EndHorizontal();
			
			if(eventReference.type == EventType.Repaint && guiUpdated)
			{
				//Detect its bound rect
				buttonsEntireRect = GUILayoutUtility.GetLastRect();

				//See if it could scroll
				scrollable = (Screen.width - iconsRect.width
						  		< buttonsEntireRect.width - (scrollable
						  		? spaceLeftStyle.fixedWidth + spaceRightStyle.fixedWidth : 0));
				// Maximum offset is content width minus the space left for buttons. For example,
				// 1500 content, a 1280 screen and 200 of icons give 420.
				scrollSize = buttonsEntireRect.width - Screen.width;
				
				//Take the icons width
				scrollSize += iconsRect.width;
				
				if(scrollSize < 0)
				{
					scrollSize = 0;
				}

				//On changes of scrollable state, update the rects
				if(lastScrollable != scrollable)
				{
					//Update the flag
					lastScrollable = scrollable;

					//Scroll to the first button
					if(scrollable)
					{
						scrollPosition.x = GetScrollSpaceLeftWidth();
					}
					
					//Update the rects
					kService.controlButtons.UpdateRects();
				}
			}
			
			//Close the scrollbar and end it
			GUILayout.EndScrollView();
			GUILayout.EndVertical();
			
			//Save the scroll view rect
			if(eventReference.type == EventType.Repaint)
			{
				buttonsScrollRect = GUILayoutUtility.GetLastRect();
			}
		}
		catch(Exception)
		{
		}
	}
	
	private void GUIDrawIcon(ControlIconStruct icon, bool isRTL, Event eventReference)
	{
		//Check if the icon is visible before displaying
		if(icon.visible)
		{
			//Draw the button
			try
			{
				//Draw the icon
				GUILayout.Box((icon.GetState() ? icon.iconEnabled : icon.iconDisabled),
								 GUI.skin.GetStyle("Control Icon"));
				
				//Save the button rectangle if the GUI has been changed
				if(icon.rect == kConstants.NULLRECT
				   && eventReference.type == EventType.Repaint)
				{
					icon.rect = GUILayoutUtility.GetLastRect();
				}
			}
			catch(Exception)
			{
			}
			
			//Check if the rect is not null
			if(icon.rect != kConstants.NULLRECT)
			{
				//Check if the button was clicked on
				if(eventReference.type == EventType.MouseDown && eventReference.button == 0
				   && icon.rect.Contains(eventReference.mousePosition)
				   && kGlobals.sceneStarted && !k.drawTool.GetDrawMode())
				{
					//Set the button as the left clicked one
					clickedIcon = icon;
				}
				
				// As with buttons, the press and the release must both land on this icon.
				if(eventReference.type == EventType.MouseUp && eventReference.button == 0
				   && clickedIcon == icon
				   && icon.rect.Contains(eventReference.mousePosition))
				{
					//Simulate a click below the mouse
					//Reset last clicked button
					clickedIcon = null;
					
					//Handle the icon click
					kService.events.DoControlIconClick(icon);
				}
			}
			else
			{
				//Change the rect back to null rect
				clickedIcon = null;
			}
		}
	}
	
	private void GUIDrawIcons(bool isRTL, Event eventReference)
	{
		//Draw the right bar at right
		int i = 0;
		icons = kControlIcons.icons;
		logoStyle = GUI.skin.GetStyle("Control Bar Logo");

		try
		{
			//Draw the icons container
			GUILayout.BeginVertical("", "Control Bar Icons");
			GUILayout.BeginHorizontal();
			
			//Let the components draw from the end for right to left mapping
			if(isRTL)
			{
				//Draw the logo
				if(GUILayout.Button("", logoStyle) && kGlobals.sceneStarted)
				{
					//Show the UI
                    k.events.DoLogoClick(true);
					k.control.SetFullScreen(true);
					k.events.DoFullScreen(true);
				}
				
				//Show the icons last because we are in rtl
				for(i = icons.Length - 1; i >= 0; i--)
				{
					//Draw the icon if it's visible
					GUIDrawIcon(icons[i], isRTL, eventReference);
				}
			}
			else
			{
				for(i = 0; i < icons.Length; i++)
				{
					//Draw the icon if it's visible
					GUIDrawIcon(icons[i], isRTL, eventReference);
				}
				
				//Show the logo last
				if(GUILayout.Button("", logoStyle) && kGlobals.sceneStarted)
				{
					//Show the UI
                    k.events.DoLogoClick(true);
					k.control.SetFullScreen(true);
					k.events.DoFullScreen(true);
				}
			}
			
			//Finish with the icons bar
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			
			//Detect its bound rect
			if(eventReference.type == EventType.Repaint)
			{
				//Detect its bound rect
				iconsRect = GUILayoutUtility.GetLastRect();
			}
		}
		catch(Exception)
		{
		}
	}
	
	/// <summary>
	/// Shadow alpha fades in over the shadow width: 20 px into a 40 px shadow gives 0.5. The
	/// original GUI alpha is restored at the end so later GUI is unaffected.
	/// </summary>
	private void GUIDrawScrollShadows(bool isRTL, Event eventReference)
	{
		//Get the styles
		leftShadowStyle = GUI.skin.GetStyle("Control Bar Shadow Left");
		rightShadowStyle = GUI.skin.GetStyle("Control Bar Shadow Right");
		scrollSpaceLeftStyle = GUI.skin.GetStyle("Control Bar Scroll Space Left");
		scrollSpaceRightStyle = GUI.skin.GetStyle("Control Bar Scroll Space Right");
		
		//Save the original color
		scrollShadowOrigAlpha = GUI.color.a;
		
		//Calculate the minimum and maximum positions
		scrollShadowMin = Mathf.FloorToInt(scrollSpaceLeftStyle.fixedWidth);
		// Matches the right limit of the scroll clamp: content minus viewport minus the right
		// spacer.
		scrollShadowMax = Mathf.FloorToInt(buttonsEntireRect.width - buttonsScrollRect.width
										   - scrollSpaceRightStyle.fixedWidth);
		
		//Change the position of the shadows, invert the sides if using right to left
		if(isRTL)
		{
			if(scrollPosition.x > scrollShadowMin)
			{
				//Fade the shadow from 0 to full alpha
				tempColor = GUI.color;
				tempColor.a = (scrollPosition.x < (scrollShadowMin + leftShadowStyle.fixedWidth) ?
							   kUtils.NormalizeMinMax(scrollPosition.x - scrollShadowMin, 0f,
										  leftShadowStyle.fixedWidth) : 1f);
				GUI.color = tempColor;
				
				//Draw the left shadow
				GUI.Box(new Rect(iconsRect.x + iconsRect.width, barRect.y,
								 leftShadowStyle.fixedWidth, barRect.height), "",
								 				  			 leftShadowStyle);
				isLeftShadowVisible = true;
			}
			else
			{
				//Hide it
				isLeftShadowVisible = false;
			}
			
			if(scrollPosition.x < scrollShadowMax)
			{
				//Fade the shadow from 0 to full alpha
				tempColor = GUI.color;
				tempColor.a = (scrollPosition.x > (scrollShadowMax
												   - rightShadowStyle.fixedWidth) ?
							   kUtils.NormalizeMinMax(scrollShadowMax - scrollPosition.x, 0f,
										  rightShadowStyle.fixedWidth) : 1f);
				GUI.color = tempColor;
				
				//Draw the right shadow
				GUI.Box(new Rect(Screen.width - rightShadowStyle.fixedWidth, barRect.y,
								 			  rightShadowStyle.fixedWidth, barRect.height), "",
								 			  rightShadowStyle);
				isRightShadowVisible = true;
			}
			else
			{
				//Hide it
				isRightShadowVisible = false;
			}
		}
		else
		{
			if(scrollPosition.x > scrollShadowMin)
			{
				//Fade the shadow from 0 to full alpha
				tempColor = GUI.color;
				tempColor.a = (scrollPosition.x < scrollShadowMin + leftShadowStyle.fixedWidth ?
							   kUtils.NormalizeMinMax(scrollPosition.x - scrollShadowMin, 0f,
										  leftShadowStyle.fixedWidth) : 1f);
				GUI.color = tempColor;
				
				//Draw the left shadow
				GUI.Box(new Rect(barRect.x, barRect.y, leftShadowStyle.fixedWidth, barRect.height),
					 							  "", leftShadowStyle);
				isLeftShadowVisible = true;
			}
			else
			{
				//Hide it
				isLeftShadowVisible = false;
			}
			
			if(scrollPosition.x < scrollShadowMax)
			{
				//Fade the shadow from 0 to full alpha
				tempColor = GUI.color;
				tempColor.a = (scrollPosition.x > scrollShadowMax - rightShadowStyle.fixedWidth ?
							   kUtils.NormalizeMinMax(scrollShadowMax - scrollPosition.x, 0f,
										  rightShadowStyle.fixedWidth) : 1f);
				GUI.color = tempColor;
				
				//Draw the right shadow
				GUI.Box(new Rect(iconsRect.x - rightShadowStyle.fixedWidth, barRect.y,
								 rightShadowStyle.fixedWidth, barRect.height), "",
								 rightShadowStyle);
				isRightShadowVisible = true;
			}
			else
			{
				//Hide it
				isRightShadowVisible = false;
			}
		}
		
		//Restore the color
		tempColor = GUI.color;
		tempColor.a = scrollShadowOrigAlpha;
		GUI.color = tempColor;
	}

	private void GUIDrawFlexibleSpace(bool isRTL, Event eventReference)
	{
		//Add a flexible space between buttons and icons
		try
		{
			GUILayout.FlexibleSpace();
			if(eventReference.type == EventType.Repaint)
			{
				flexibleRect = GUILayoutUtility.GetLastRect();

				//Draw only if it has a visible size
				if(flexibleRect.width > 0.0f)
				{
					// Reads the last button without a length check; an empty array throws, and the
					// throw is swallowed below, which skips the space background.
					if(kControlButtons.buttons[kControlButtons.buttons.Length - 1].type
					   == ControlButtonType.Image)
					{
						if(kControlButtons.buttons[kControlButtons.buttons.Length - 1].imageStyle
						   == ControlButtonImageStyle.Normal ||
						   kControlButtons.buttons[kControlButtons.buttons.Length - 1].imageStyle
						   == ControlButtonImageStyle.Normal)
						{
							GUI.Box(flexibleRect, "",
									"Control Bar Flexible Space Without Line");
						}
						else
						{
							GUI.Box(flexibleRect, "",
									"Control Bar Flexible Space");
						}
					}
					else
					{
						GUI.Box(flexibleRect, "",
								"Control Bar Flexible Space");
					}
				}
			}
		}
		catch(Exception)
		{
		}
	}

	//Event Handlers
	public virtual void OnDisable()
	{
		//Put variables back to default
		ResetThumbnailTimer();
		isScrolling				= false;
		isDragged				= false;
		scrollable				= false;
		lastScrollable			= false;
		desiredScrollX			= 0;
		currentScrollX			= 0;
		fromPositionY			= 0;
		toPositionY				= 0;
		currentPositionY		= 0;
		smoothTime				= 0;
		scrollPosition			= Vector2.zero;
		lastRTL					= false;
		lastSkin				= null;
		isLeftShadowVisible		= false;
		isRightShadowVisible	= false;
		isEventOverButtons		= false;
		clickedButton			= null;
		clickedIcon				= null;
		buttonUnder				= null;
		lastButtonUnder			= null;
		barState 				= ControlBarState.Closed;
		guiUpdated				= false;
		resetScrollPosition		= false;
	}

	public virtual void OnClickedAnywhere(object[] _params)
	{
		//Hide the thumnail
		HideThumbnail();
	}

	public virtual void OnScreenResize(object[] _params)
	{
		//Check if it's initialized
		if(initialized)
		{
			//Hide the thumnail
			HideThumbnail();
			
			//Update the position of the icons
			k.controlIcons.UpdateRects();
		}
	}
	
	public virtual void OnScreenOrientationChanged(object[] _params)
	{
		//Check if it's initialized
		if(initialized)
		{
			//Hide the thumnail
			HideThumbnail();
			
			//Update the position of the icons
			k.controlIcons.UpdateRects();
		}	
	}
	
	/// <summary>
	/// A newly shown thumbnail cancels any half-finished click and restarts the hover delay.
	/// </summary>
	public virtual void OnThumbnailShow(object[] _params)
	{
		//If the thumbnail will be shown, then the button under changed
		clickedButton = null;
		ResetThumbnailTimer();
	}
}
