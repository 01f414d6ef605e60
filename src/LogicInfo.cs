/*
 * Drives a set of clickable highlight colliders, each described by an entry in data. Every frame,
 * Update fades each collider's material alpha toward a target set by that entry's selected, hover
 * and blinking flags. The collider event handlers take the entry index as their first parameter
 * and flip those flags. A click also tells windowData which content index to show and opens it.
 * Entering or continuing the logic, or hiding that same window, calls ResetColliders, which puts
 * every entry back to unselected and blinking.
 */
using UnityEngine;
using System;

[Serializable]
public class LogicInfo : Logic
{
	public LogicInfoStruct[] data = new LogicInfoStruct[0];
	public float hoverAlpha = 0.2f;
	public float selectedAlpha = 1;
	public float blinkAlphaMin = 0.1f;
	public float blinkAlphaMax = 1;
	public float lerpSpeed = 1;
	public float blinkSpeed = 1;
	public kCustomWindow windowData;
	/// <summary>
	/// Blink phase, scaled by blinkSpeed. It only grows, and PingPong folds it back into the blink
	/// range.
	/// </summary>
	float smoothTime = 0;
	Color tempColor;

	//
	// INHERITED
	//
	public override void Awake ()
	{
		base.Awake();
	}
	
	public override void DoEnterLogic (bool needReset)
	{
		base.DoEnterLogic (needReset);

		ResetColliders ();
	}
	
	public override void DoContinueLogic ()
	{
		base.DoContinueLogic ();

		ResetColliders ();
	}
	
	public override void DoGetCurrentQuestion ()
	{
		base.DoGetCurrentQuestion ();
	}
	
	public override void DoStartCurrentQuestion ()
	{
		base.DoStartCurrentQuestion ();
	}

	//
	// INTERACTIONS
	//
	public virtual void ResetColliders ()
	{
		// check all colliders
		for (int i = 0; i < data.Length; i++) {
			data[i].selected = false;
			data[i].blinking = true;
		}
		
		if (windowData) {
			windowData.Hide ();
		}
	}

	public override void Update ()
	{
		base.Update ();
		
		smoothTime += Time.deltaTime * blinkSpeed;
		
		// check all colliders
		for (int i = 0; i < data.Length; i++) {
			Renderer colliderRenderer = data[i].colliderClickHandler.gameObject.GetComponent<Renderer>();
			
			// Selected wins over hover. With neither flag set, the target keeps whatever value it
			// had last frame.
			if (data[i].selected) {
				// selected collider
				data[i].desiredAlpha = selectedAlpha;
			} else if (data[i].hover) {
				// hovered collider
				data[i].desiredAlpha = hoverAlpha;
			}
			
			// update collider alpha
			if (colliderRenderer && colliderRenderer.material) {
				// blinking collider
				if (data[i].blinking && data[i].colliderClickHandler) {
					// Blinking overrides both. Example with min 0.1 and max 1: the range is 0.9,
					// smoothTime 1.2 gives PingPong 0.6, so the target alpha is 0.7.
					data[i].desiredAlpha = Mathf.PingPong(smoothTime, blinkAlphaMax-blinkAlphaMin)+blinkAlphaMin;
				}
				
				// color to apply
				tempColor = colliderRenderer.material.color;
				// Eases rather than jumps: each frame closes the fraction Time.deltaTime*lerpSpeed
				// of the remaining gap.
				tempColor.a = Mathf.Lerp(colliderRenderer.material.color.a, data[i].desiredAlpha, Time.deltaTime*lerpSpeed);
				
				// apply material color
				colliderRenderer.material.color = tempColor;
			}
		}
	}

	//
	// EVENTS
	//
	public virtual void OnColliderClick (object[] _params)
	{
		// check all colliders
		int i = 0;
		int index = -1;

		if (_params != null && _params.Length > 0) {
			// A missing or empty parameter array leaves index at -1. That selects nothing, but the
			// loop below still resets every entry to blinking.
			index = Convert.ToInt32(_params[0]);
		}
		
		if (index > -1 && index < data.Length) {
			// first disable blink, show selected
			data[index].selected = true;
			data[index].blinking = false;
		}

		for (i = 0; i < data.Length; i++) {
			if (i != index) {
				// set non-selected to blink
				data[i].selected = false;
				data[i].blinking = true;
			}
		}

		// show window
		if (windowData) {
			// The window receives the raw index, including -1. DontRequireReceiver avoids an error
			// when nothing handles SetContentIndex.
			object[] _params2 = {index, null};
			windowData.gameObject.SendMessage ("SetContentIndex", _params2, SendMessageOptions.DontRequireReceiver);

			if (!windowData.enabled)
				windowData.Show ();
		}
	}

	public virtual void OnColliderEnter (object[] _params)
	{
		// check all colliders
		int i = -1;

		if (_params != null && _params.Length > 0) {
			i = Convert.ToInt32(_params[0]);
		}
		
		if (i > -1 && i < data.Length) {
			// first disable blink, show hover
			data[i].hover = true;
			data[i].blinking = false;
		}
	}
	
	public virtual void OnColliderExit (object[] _params)
	{
		// check all colliders
		int i = -1;

		if (_params != null && _params.Length > 0) {
			i = Convert.ToInt32(_params[0]);
		}
		
		if (i > -1 && i < data.Length) {
			// disable hover
			data[i].hover = false;
			// Only a selected entry stays steady after the pointer leaves.
			if (!data[i].selected) {
				// if not selected, set blinking again
				data[i].blinking = true;
			}
		}
	}

	public virtual void OnWindowHide (object[] _params)
	{
		// Hide events from other windows are ignored by comparing the sender passed in the first
		// parameter.
		if ((_params[0] as kCustomWindow) == windowData) {
			// reset colliders
			ResetColliders (); 
		}
	}
	
	//
	// RESET METHODS
	//
	public override void ResetLogic ()
	{
		base.ResetLogic ();
	}

	public override void ResetData ()
	{
		base.ResetData ();
	}

	public override void ResetWindows ()
	{
		base.ResetWindows ();
	}
}
