/*
 * Groups three SingleClickHandlers for the Fire1, Fire2 and Fire3 input buttons and gives each the
 * same movement distance and delay. Each frame a caller runs Update to poll the buttons, reads
 * their flags, then runs Reset to clear the one-frame click. The exclude list is fanned out to all
 * three.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CommonClickHandler
{
	/// <summary>
	/// Copied into each button by Setup, so a later change has no effect until Setup runs again.
	/// </summary>
	public float distance					= 10f; //Pixels
	public float delay						= 0.025f; //Seconds

	//Use these dynamic click handlers
	public SingleClickHandler leftButton					= new SingleClickHandler();
	public SingleClickHandler rightButton					= new SingleClickHandler();
	public SingleClickHandler middleButton					= new SingleClickHandler();

	public CommonClickHandler()
	{
		Setup();
	}

	public CommonClickHandler(float _distance, float _delay)
	{
		distance = _distance;
		delay = _delay;
		Setup();
	}

	public virtual void Setup()
	{
		leftButton.SetDistance(distance);
		leftButton.SetDelay(delay);
		leftButton.SetButtonName("Fire1");
		rightButton.SetDistance(distance);
		rightButton.SetDelay(delay);
		rightButton.SetButtonName("Fire2");
		middleButton.SetDistance(distance);
		middleButton.SetDelay(delay);
		middleButton.SetButtonName("Fire3");
	}

	/// <summary>
	/// Only the first held button is checked, in left, right, middle order; with none held the
	/// result is false.
	/// </summary>
	public virtual bool IsCursorInMovement()
	{
		if(leftButton.buttonDown)
		{
			return leftButton.IsCursorInMovement();
		}else if(rightButton.buttonDown)
		{
			return rightButton.IsCursorInMovement();
		}else if(middleButton.buttonDown)
		{
			return middleButton.IsCursorInMovement();
		}

		return false;
	}

	public virtual void PreventClickEvent()
	{
		leftButton.PreventClickEvent();
		rightButton.PreventClickEvent();
		middleButton.PreventClickEvent();
	}

	public virtual void Update()
	{
		leftButton.UpdateClickHandler();
		rightButton.UpdateClickHandler();
		middleButton.UpdateClickHandler();
	}

	public virtual void Reset()
	{
		leftButton.ResetClickHandler();
		rightButton.ResetClickHandler();
		middleButton.ResetClickHandler();
	}

	public virtual void SetFreeExclude(FreeExclude[] _exclude)
	{
		leftButton.SetFreeExclude(_exclude);
		rightButton.SetFreeExclude(_exclude);
		middleButton.SetFreeExclude(_exclude);
	}
}
