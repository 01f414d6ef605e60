/*
 * Tracks one named input button and decides whether a press and release counts as a click or a
 * drag. UpdateClickHandler must run once per frame. It records the start time and position of a
 * press that begins while input is free and adds up cursor travel while the button is held. On
 * release it sets click if the press lasted longer than delay and less than one second and the
 * travel stayed under distance. A five-frame history also flags a one-frame press as an instant
 * click. click stays set until ResetClickHandler.
 */
using UnityEngine;
using System;

[System.Serializable]
public class SingleClickHandler
{

	[HideInInspector]
	public float							distance						= 10f; //Pixels
	[HideInInspector]
	public float							delay							= 0.025f; //Seconds
	/// <summary>
	/// While true, IsCursorInMovement overwrites distance with Screen.height / 60 (18 pixels at a
	/// height of 1080), replacing any SetDistance value.
	/// </summary>
	private bool							realtiveMaximumDistance			= true;
	private string							buttonName						= "";
	private Vector2							lastMousePosition				= Vector2.zero;
	public	bool 							instantClick					= false;
	public bool 							buttonDown						= false;
	public bool 							click							= false;
	public bool 							drag							= false;
	[HideInInspector]
	public bool 							clickInbound					= false;
	[HideInInspector]
	public bool 							clickRelease					= false;
	[HideInInspector]
	public float 							currentDistance					= 0f;
	private float 							clickTime						= 0f;
	private bool 							lastButtonDown					= false;
	private bool							receiveClick					= false;
	private bool 							isClick							= false;
	public ClickHandlerButtonState			buttonState						= ClickHandlerButtonState.None;

	private FreeExclude[]					exclude							= new FreeExclude[0];

	/// <summary>
	/// Stored oldest first, with the newest state at the last index.
	/// </summary>
	private bool[]							buttonDownHistory				= new bool[5];

	public virtual void SetButtonName(string _buttonName)
	{
		buttonName = _buttonName;
	}

	public virtual string GetButtonName()
	{
		return buttonName;
	}

	public virtual void SetDistance(float _distance)
	{
		distance = _distance;
	}

	public virtual float GetDistance()
	{
		return distance;
	}

	public virtual void SetDelay(float _delay)
	{
		delay = _delay;
	}

	public virtual float GetDelay()
	{
		return delay;
	}

	public virtual void ResetClickHandler()
	{
		click = false;
	}

	public virtual void SetFreeExclude(FreeExclude[] _exclude)
	{
		exclude = _exclude;
	}

	public virtual void PreventClickEvent()
	{
		// Clearing clickInbound makes the coming release fail the timed test, though an instant
		// click can still set click.
		clickInbound = false;
	}

	public virtual bool IsCursorInMovement()
	{
		if(realtiveMaximumDistance)
			distance = (Screen.height + 0f) / 60f;
		return currentDistance >= distance;
	}

	public virtual bool[] UpdateButtonDownHistory(bool newBoolean)
	{
		int i = 0;

		for(i = 0; i < buttonDownHistory.Length - 1; i++)
		{
			buttonDownHistory[i] = buttonDownHistory[i + 1];
		}

		buttonDownHistory[buttonDownHistory.Length - 1] = newBoolean;

		return buttonDownHistory;
	}

	/// <summary>
	/// True only for the history false, false, false, true, false, which is a press seen in exactly
	/// one frame and then released; the history is then cleared so it fires once.
	/// </summary>
	public virtual bool GotInstantClick()
	{
		int i = 0;
		int countEnabled = 0;

		for(i = 0; i < buttonDownHistory.Length; i++)
		{
			if(!buttonDownHistory[i])
			{
				if(countEnabled == 1 && buttonDownHistory[i - 1] && i == buttonDownHistory.Length - 1)
				{
					ResetButtonDownHistory();
					return true;
				}
			}else{
				countEnabled++;
			}
		}

		return false;
	}

	public virtual void ResetButtonDownHistory()
	{
		buttonDownHistory = new bool[buttonDownHistory.Length];
	}

	public virtual void UpdateClickHandler()
	{
		if(buttonName != "")
		{
	
			buttonDown = Input.GetButton(buttonName);
			buttonDownHistory = UpdateButtonDownHistory(buttonDown);

			instantClick = GotInstantClick();

			// Reacts to edges only: a press that starts while input is free arms a click, and any
			// other change, including a press while input is not free, counts as a release.
			if(buttonDown != lastButtonDown)
			{
				receiveClick = k.input.IsMouseFree(exclude) && k.input.IsTouchFree(exclude);
				if(buttonDown && receiveClick)
				{
					clickInbound = true;
					lastMousePosition = Input.mousePosition;
					clickRelease = false;
					clickTime = Time.time;
					currentDistance = 0f;
					drag = true;
					buttonState = ClickHandlerButtonState.Drag;
				}else{
					clickRelease = true;
				}
				lastButtonDown = buttonDown;
			}

			if(clickRelease || instantClick)
			{
				isClick = instantClick;
				// With delay 0.025, a release 0.3 s after the press with little travel is a click,
				// while one after 1.2 s or after moving too far is not.
				if(Time.time - clickTime < 1f && clickInbound && !IsCursorInMovement() && (Time.time - clickTime) > delay)
				{
					isClick = true;
				}
				clickRelease = false;
				clickInbound = false;
				drag = false;
				if(isClick)
				{
					click = true;
					buttonState = ClickHandlerButtonState.Click;
				}else{
					click = false;
					buttonState = ClickHandlerButtonState.None;
				}
			}

			// Travel adds up frame by frame, so moving back and forth counts in full rather than
			// as net displacement.
			if(buttonDown)
			{
				currentDistance += Vector2.Distance(Input.mousePosition, lastMousePosition);
				lastMousePosition = Input.mousePosition;
			}
		}
	}

}
