using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;
using EasyAR;



[Serializable]
public class GalvoDexAndroidFloat : MonoBehaviour {
    [HideInInspector] 
	public string additionalProperties;			//This field contains serialized additional properties of this serializable class instance.
	public bool isLeftSide = true;				//Pause screen going from left (true) or right (false).
	public bool isUpSide = true;				//Pause screen going upward (true) or downward (false).
	public float timeToFade;					//Pause screen transition speed.
	public bool isVisible;						//Sets if pause screen is open.
	public bool isVerticalFloat;				//Sets orientation of animation (horizontal or vertical).
	public float visiblePosition;				//Defines position where pause screen is open.
	private float visibleYPosition;				//Defines position where pause screen is open.
	public float startPosition;					//Defines horizontal starting position of animation.
	public float startYPosition;				//Defines vertical starting position of animation.
	public float endPosition;					//Defines horizontal ending position of animation.
	public float endYPosition;					//Defines vertical ending position of animation.
	private float startPositionSave;			//Backup horizontal starting position of animation.
	private float startYPositionSave;			//Backup vertical starting position of animation.
	private float endPositionSave;				//Backup horizontal ending position of animation.
	private float endYPositionSave;				//Backup vertical ending position of animation.
	private float closeEnough = 0.2f;			//Defines close enough range where animation considered done.
	private bool isCorutineRunning;				//Indicates if any animation is running.
	private GalvoDexAppPanels panels;			//Panel component reference.
	private bool isPanelTransition;				//Defines panel transition state.
	private Vector3 tempVec3;					//Temporary holder for current position vector.

	//  Overridable method. Initializes component. Part of Unity lifecycle.
	public virtual void Start () {
		// Resolved once here because MoveToPosition clears panels.isTransitioning at the end of a
		// panel-driven float.
		panels = gameObject.transform.root.GetComponent<GalvoDexAppPanels>();

		// The horizontal panel is snapped to its start X at once; the vertical panel keeps its
		// scene position, which becomes the open target (endYPositionSave).
		if (!isVerticalFloat) {
			tempVec3 = gameObject.transform.localPosition;
			tempVec3.x = startPosition;
			gameObject.transform.localPosition = tempVec3;

			// The saved values survive the start/end swap in floatOut, so floatIn and the end of
			// MoveToPosition can restore them.
			startPositionSave = startPosition;
			endPositionSave = endPosition;
		} else {
			startYPositionSave = startYPosition;
			endYPosition = startYPosition;
			endYPositionSave = gameObject.transform.localPosition.y;
		}
	}

	//  Method toggles floating panels and launches animation.
	public virtual void floatHandler () {
		// Toggles are ignored while a move is running, so a second tap cannot start a competing
		// coroutine.
		if (!isCorutineRunning) {
			// Visibility is taken from the real position (X, or Y for vertical panels), not the
			// stored flag, so a panel moved elsewhere is still judged correctly.
			checkIfItsVisible();

			if (isVisible) {
				floatOut();
			} else {
				floatIn();
			}
		}
	}

	//  Method launches floating out animation.
	public virtual void floatOut () {
		if (!isVerticalFloat) {
			checkIfItsVisible();

			// Swapping start and end makes the same coroutine play backwards, from open to hidden.
			if (gameObject.activeSelf && isVisible) {
				float temp = endPosition;
				endPosition = startPosition;
				startPosition = temp;

				StartCoroutine(MoveToPosition(timeToFade));
			}

			// The flag is cleared even when no animation starts, for example when the object is
			// inactive.
			isVisible = false;
		} else {
			if (gameObject.activeSelf && isVisible) {
				endYPosition = startYPosition;
				// The move starts from the current Y, so a float-out while partly open does not
				// jump first.
				startYPosition = gameObject.transform.localPosition.y;

				StartCoroutine(MoveToPosition(timeToFade));
			}

			isVisible = false;
		}
	}

	//  Method launches floating animation from panel transition.
	public virtual void panelFloatHandler () {
		isPanelTransition = true;
		floatHandler();
	}

	//  Method launches floating in animation.
	public virtual void floatIn () {
		tempVec3 = transform.localPosition;
		
		if (gameObject.activeSelf && !isVerticalFloat) {
			if (isLeftSide) {
				// The panel is placed 4500 units off screen on its own side before sliding to the
				// saved open X.
				tempVec3.x = -4500f;
				startPosition = -4500;
			} else {
				tempVec3.x = 4500f;
				startPosition = 4500;
			}
			transform.localPosition = tempVec3;
			
			endPosition = endPositionSave;
			
			// Horizontal panels start a move here and again below, so two coroutines can run at
			// once; vertical panels start only the one below.
			StartCoroutine(MoveToPosition(timeToFade));
			isVisible = true;
		} else {
			if (isUpSide) {
				tempVec3.y = 1200f;
				startYPosition = 1200;
			} else {
				tempVec3.y = -1500f;
				startYPosition = -1500;
			}
			transform.localPosition = tempVec3;
		}

		// Applies to both orientations; for horizontal panels it sets only an unused vertical
		// target.
		endYPosition = endYPositionSave;

		if (gameObject.activeSelf) {
			StartCoroutine(MoveToPosition(timeToFade));
		}
		isVisible = true;
	}

	//  Method runs animation via corutine.
	private IEnumerator MoveToPosition (float timeToFadeIn) {
		isCorutineRunning = true;

		float elapsedTime = 0;
		// Overwrites the public duration with the one passed in, so it stays the value next time.
		timeToFade = timeToFadeIn;
		tempVec3 = transform.localPosition;

		if (!isVerticalFloat) {
			// The loop ends only when X is within closeEnough (0.2) of the target; the SmoothStep
			// result is not clamped to elapsed time.
			while (!checkIfItsCloseEnough(closeEnough, transform.localPosition.x, endPosition)) {
				// SmoothStep applied twice gives a steeper ease than a single SmoothStep: at t =
				// 0.25 one pass gives 0.156 and two give about 0.065.
				tempVec3.x = Mathf.Lerp(startPosition, endPosition, Mathf.SmoothStep(0, 1, Mathf.SmoothStep(0, 1, elapsedTime / timeToFade)));
				transform.localPosition = tempVec3;

				elapsedTime += Time.deltaTime;
				yield return null;
			}

			tempVec3.x = endPosition;
			transform.localPosition = tempVec3;
			isCorutineRunning = false;

			// A hidden position is recognised by direction: moving left on a left panel, or right
			// on a right panel. The panel is put back at its saved start X and deactivated.
			if (startPosition > endPosition && isLeftSide) {
				tempVec3.x = startPositionSave;

				gameObject.SetActive(false);
			} else if (startPosition < endPosition && !isLeftSide) {
				tempVec3.x = startPositionSave;

				gameObject.SetActive(false);
			}
			transform.localPosition = tempVec3;
		} else {
			while (!checkIfItsCloseEnough(closeEnough, transform.localPosition.y, endYPosition)) {
				// Unlike the horizontal branch, this uses a single SmoothStep directly between the
				// two Y values.
				tempVec3.y = Mathf.SmoothStep(startYPosition, endYPosition, (elapsedTime / timeToFade));
				transform.localPosition = tempVec3;
				
				elapsedTime += Time.deltaTime;
				yield return null;
			}
			
			tempVec3.y = endYPosition;
			transform.localPosition = tempVec3;
			isCorutineRunning = false;	
			
			// Vertical panels go back to their saved start Y but are never deactivated.
			if (startYPosition < endYPosition && isUpSide) {
				tempVec3.y = startYPositionSave;
			} else if (startYPosition > endYPosition && !isUpSide) {
				tempVec3.y = startYPositionSave;
			}
			transform.localPosition = tempVec3;
		}

		// Only a move started through panelFloatHandler releases the panel system's transition
		// lock.
		if (isPanelTransition) {
			panels.isTransitioning = false;
			isPanelTransition = false;
		}
	}

	//  Method checks if target panel reached its target position.
	private void checkIfItsVisible () {
		// X is rounded before comparing, so visiblePosition must hold a whole number or the panel
		// never counts as visible.
		if (isVerticalFloat) {
			isVisible = checkIfItsCloseEnough(closeEnough, transform.localPosition.y, endYPositionSave);
		} else if (Mathf.Round(transform.localPosition.x) == visiblePosition) {
			isVisible = true;
		} else {
			isVisible = false;
		}
	}

	//  Method checks if current value is near target value depends on range.
	private bool checkIfItsCloseEnough (float range, float number, float expected) {
		// The range is inclusive on both ends: with range 0.2 and expected 10, any value from 9.8
		// to 10.2 passes.
		if (number <= (expected + range) && number >= (expected - range)) {
			return true;
		} else {
			return false;
		}
	}
}
