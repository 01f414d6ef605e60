/*
 * Draws a pair of zoom bars with thumbs at the left and right screen edges. They fade in when
 * shown and fade out after a period without a new Show. Show starts the fade-in and resets the
 * uptime timer. Update advances that timer, calls Hide once uptime has elapsed, moves alpha toward
 * 1 or 0 each frame, and disables the component when the fade-out nearly reaches 0. OnGUI places
 * the bars between the zoom control and the menu button and positions the thumbs from the stored
 * value, which is kept as 1 minus the value given.
 */
using UnityEngine;

// ------------------ //
// Class Declaration  //
// ------------------ //

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/GUI/ZoomBar")]

public class kZoomBar : kGUIBase
{
	public float speed = 10;
	/// <summary>
	/// Thumb height as a fraction of the bar height; Update clamps it to the range 0 to 1.
	/// </summary>
	public float thumbRelativeHeight = 0.2f;
	/// <summary>
	/// Seconds the bar stays up before it fades out; 0 or less keeps it up until Hide is called.
	/// </summary>
	public float uptime = 1f;
	
	private float currentAlpha;
	
	private float value;
	private float desiredValue;
	
	private GUIFadingState fadingState;
	/// <summary>
	/// startTime stays at 0, so the elapsed time is simply currentTime.
	/// </summary>
	private float currentTime,startTime;
	
	private float barHeight;
	
	private bool doZoom;
	
	private Color tempColor;

	public virtual void Awake()
	{
		SetEnabled(false);
	}
	
	public virtual void Update()
	{
		thumbRelativeHeight = Mathf.Clamp(thumbRelativeHeight,0,1);
		
		// The timer runs only while no fade is in progress, so it starts counting once the fade-in
		// has finished.
		if(fadingState == GUIFadingState.None && uptime > 0)
		{
			currentTime += Time.deltaTime;
			if((currentTime - startTime) >= uptime)
			{
				Hide();
			}
		}		
		
		if(fadingState != GUIFadingState.None)
		{		
			switch(fadingState)
			{
			case GUIFadingState.FadingIn:
				// Lerp with a frame-scaled factor closes part of the remaining gap each frame;
				// with speed 10 and a 0.016 s frame, it moves 16% of the way. Alpha is snapped to
				// 1 once it passes 0.98, because otherwise it would only approach 1.
				currentAlpha = Mathf.Lerp (currentAlpha,1,Time.deltaTime * speed);
				if(currentAlpha > 0.98f)
				{
					fadingState = GUIFadingState.None;
					currentAlpha = 1;
				}
				break;
			case GUIFadingState.FadingOut:
				currentAlpha = Mathf.Lerp (currentAlpha,0,Time.deltaTime * speed);
				// The fade-out ends by disabling the component once alpha drops below 0.02, and
				// OnDisable then resets the fade state.
				if(currentAlpha < 0.02f)
				{
					HideImmediate();
				}
				break;
			}
		}
		
		// doZoom is a one-frame flag: DoZoom sets it and the end of each Update clears it, so
		// IsDoingZoom is true only between a DoZoom call and the next Update.
		doZoom = false;
	}
	
	public override void Initialize()
	{
		base.Initialize();
		
		enabled = true;
	
		if(!initialized)
		{
			initialized = true;
		}
	}
	
	public virtual void Show()
	{
		// When kGlobals.zoomVisible is off, the bar stays hidden, but the timer is still reset.
		if(kGlobals.zoomVisible)
		{
			SetEnabled(true);
			fadingState = GUIFadingState.FadingIn;
		}

		ResetUptimeTimer();
	}
	
	public virtual void Hide()
	{
		// Only an enabled bar starts fading out; a disabled one is left as it is.
		if(enabled == true)
			fadingState = GUIFadingState.FadingOut;
	}
	
	public virtual void HideImmediate()
	{
		SetEnabled(false);
	}
	
	public virtual void SetDesiredValue(float _value)
	{
		// Stored inverted, so 0.25 becomes 0.75. SetValue does the same, and the getters return
		// the inverted numbers.
		desiredValue = 1-_value;
	}
	
	public virtual bool IsDoingZoom()
	{
		return doZoom;
	}
	
	public virtual void DoZoom()
	{
		doZoom = true;
	}
	
	public virtual void SetValue(float _value)
	{
		value = 1-_value;
	}
	
	public virtual float GetDesiredValue()
	{
		return desiredValue;
	}
	
	public virtual float GetValue()
	{
		return value;
	}
	
	private void ResetUptimeTimer()
	{
		startTime = 0;
		currentTime = 0;
	}
	
	public virtual void OnGUI()
	{
		if(initialized && k.service.UsingOnGUI())
		{
			GUI.skin = kService.skinManager.GetCurrentGUISkin();
			GUI.depth = kConstants.GUI_DEPTH_ZOOMBAR;
			
			GUIStyle zoomBar = GUI.skin.GetStyle("Zoom Bar");
			GUIStyle thumb = GUI.skin.GetStyle("Zoom Bar Thumb");
			
			float menuButtonHeight = kService.menuButton.GetLeftRect().height;
			float zoomBarHeight = kService.zoom.GetLeftRect().height;
			
			// The bottom margin is not subtracted while the menu button is visible and the popup
			// menu is enabled, so in that case the bar keeps that extra height.
			barHeight = zoomBarHeight - zoomBar.margin.top - ((kGlobals.menuButtonVisible && kService.popupMenu.popupMenuEnabled) ? 0 : zoomBar.margin.bottom);
			float barScreenY = kScreen.rect.bottom - zoomBarHeight - menuButtonHeight + zoomBar.margin.top;
			
			float thumbHeight = barHeight * thumbRelativeHeight;
			float thumbMargin = barHeight - thumbHeight;
			// Since value holds 1 minus the input, the offset equals input times thumbMargin:
			// input 1 puts the thumb at the bottom and input 0 at the top. For example, with
			// barHeight 200 and thumbRelativeHeight 0.2, the thumb is 40 high and the margin is
			// 160, so input 0.25 gives an offset of 40.
			float thumbOffset = thumbMargin - thumbMargin*value;
			
			// All four boxes are drawn at the fade alpha through GUI.color.
			tempColor = GUI.color;
			tempColor.a = currentAlpha;
			GUI.color = tempColor;
			
			// Draw left bar
			GUI.Box(new Rect(kScreen.rect.left + zoomBar.margin.left, barScreenY, zoomBar.fixedWidth, barHeight),"",zoomBar);
			
			// Thumb
			GUI.Box(new Rect(kScreen.rect.left + thumb.margin.left, barScreenY + thumbOffset, thumb.fixedWidth, thumbHeight),"",thumb);
			
			// Draw right bar
			GUI.Box(new Rect(kScreen.rect.right - zoomBar.margin.right - zoomBar.fixedWidth, barScreenY, zoomBar.fixedWidth, barHeight),"",zoomBar);
			
			//Thumb
			GUI.Box(new Rect(kScreen.rect.right - thumb.margin.right - thumb.fixedWidth, barScreenY + thumbOffset, thumb.fixedWidth, thumbHeight),"",thumb);
			
			// Alpha is set back to 1 so later GUI drawing is not faded.
			tempColor = GUI.color;
			tempColor.a = 1;
			GUI.color = tempColor;
		}
	}
	
	public virtual float GetBarHeight()
	{
		return barHeight;
	}	
	
	public virtual void OnDisable()
	{
		// Every disable, HideImmediate included, clears the fade, alpha and timer, so the next
		// Show fades in from fully transparent.
		fadingState = GUIFadingState.None;
		currentAlpha = 0;
		ResetUptimeTimer();
	}
}
