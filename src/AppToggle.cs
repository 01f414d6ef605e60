/*
 * An animated on/off switch. Awake places the knob on the side that matches initialStatus and
 * sizes both shadows. A click starts a timed slide that Update runs each frame. When the slide
 * ends, Update flips the status, recolors the knob and base, and notifies subscribers with the new
 * status and the toggle. Clicks are ignored while a slide runs or when the toggle is already in
 * the requested state.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

#pragma warning disable 1591

[Serializable]
public class AppToggle : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
	[Header("Object refrences")]
	public GameObject knob;
	[FormerlySerializedAs("base")]
	public GameObject baseObject;

	[Header("Basic settings")][Space(10)]

	public float speed;
	public bool initialStatus;
	public float knobPosition = 1.5f;



	[Header("Colors")][Space(10)]
	public Color knobOn;
	public Color baseOn;
	public Color knobOff;
	public Color baseOff;

	[Space(5)]
	public bool knobShadow;
	public bool baseShadow;

	// Not visible in Inspector
	bool currentStatus;
	float startTime;
	float startPosition;
	float endPosition;

	private bool isLerping;

	/// <summary>
	/// Subscribe grows this array by copying it. Null entries are skipped when callbacks fire.
	/// </summary>
	private Action<object, object>[] callbacks = new Action<object, object>[] { };
	private Vector3 tempVec3;

	public virtual void Subscribe(Action<object, object> callback) {
		callbacks = callbacks.Concat(new Action<object, object>[] { callback }).ToArray();
	}

	public virtual void Awake() {
		SetInitialStatus();
		SetShadows();
	}

	public virtual void SetInitialStatus() {
		currentStatus = initialStatus;



		// For a centred pivot rect.x is the negative left edge, so negating it gives half the
		// width. Example: width 100, pivot 0.5 gives rect.x -50, so the knob sits at 50 / 1.5 ≈
		// 33.3 when on and -33.3 when off.
		float knobAllowed = baseObject.GetComponent<RectTransform>().rect.x * -1 / knobPosition;
		tempVec3 = knob.transform.localPosition;
		if(initialStatus) {
			tempVec3.x = knobAllowed;
		} else {
			tempVec3.x = knobAllowed * -1;
		}
		knob.transform.localPosition = tempVec3;

		knob.GetComponent<Shadow>().enabled = knobShadow;
		baseObject.GetComponent<Shadow>().enabled = baseShadow;

		// Passing true applies only the colors, so subscribers are not told about the starting
		// state.
		OnFinishedChange(true);
	}

	public virtual void OnClick() {
		OnClick((bool)!currentStatus);
	}

	public virtual void OnClick(bool status) {
		// Refusing clicks mid-slide keeps startTime and the start and end positions from being
		// overwritten.
		if(isLerping == false && status != currentStatus) {
			// Snaps the knob to its current edge first, so the slide runs from one exact extreme
			// to the other.
			SetAllowedPosition();
			StartAnimation(status);
		}
	}

	public virtual void Update() {
		// Run when values are changed in Inspector -> the knob and base might not be parent of the same object.
		if(transform.hasChanged) {
			SetAllowedPosition();
		}

		if(isLerping) {
			// speed is the slide's duration in seconds. Lerp clamps progress, so a frame that
			// overshoots still lands exactly on endPosition.
			float progress = (Time.time - startTime) / speed;
			tempVec3 = knob.transform.localPosition;
			tempVec3.x = Mathf.Lerp(startPosition, endPosition, progress);
			knob.transform.localPosition = tempVec3;
			if(progress >= 1) {
				isLerping = false;
				// The status flips only when the slide completes, so currentStatus still holds the
				// old value during the animation.
				currentStatus = !currentStatus;
				OnFinishedChange();
			}
		}
	}

	void SetAllowedPosition() {
		float knobAllowed = baseObject.GetComponent<RectTransform>().rect.x * -1 / knobPosition;
		// Only the distance from centre is corrected and the side comes from the sign of x. An x
		// of exactly 0 goes to the negative (off) side.
		if(Mathf.Abs(knob.transform.localPosition.x) != Mathf.Abs(knobAllowed)) {
			tempVec3 = knob.transform.localPosition;
			tempVec3.x = (tempVec3.x > 0) ? knobAllowed : knobAllowed * -1;
			knob.transform.localPosition = tempVec3;
		}
	}

	void StartAnimation(bool status) {
		float knobAllowed = baseObject.GetComponent<RectTransform>().rect.x * -1 / knobPosition;
		if(status) {
			startPosition = knobAllowed * -1;
			endPosition = knobAllowed;
		} else {
			startPosition = knobAllowed * 1;
			endPosition = knobAllowed * -1;
		}
		startTime = Time.time;
		isLerping = true;
	}

	public virtual void SetVisuals(Color knobColor, Color baseColor) {
		if(knob != null && knob.GetComponent<Image>() != null) {
			knob.GetComponent<Image>().color = knobColor;
		}
		if(baseObject != null && baseObject.GetComponent<Image>() != null) {
			baseObject.GetComponent<Image>().color = baseColor;
		}
	}

	public virtual void OnFinishedChange() {
		OnFinishedChange(false);
	}

	public virtual void OnFinishedChange(bool initial) {
		if(currentStatus) {
			SetVisuals(knobOn, baseOn);
		} else {
			SetVisuals(knobOff, baseOff);
		}

		foreach(Action<object, object> callback in callbacks) {
			// Callbacks run only for real changes, never for the initial setup.
			if(callback != null && (initial == false)) {
				callback.DynamicInvoke((object)currentStatus, (object)this);
			}
		}
	}

	public virtual void SetShadows() {
		Vector2 baseSize = baseObject.GetComponent<RectTransform>().rect.size;
		// The offset is 1% of the base width, to the right and down. A width of 200 gives (2, -2).
		Vector2 effectDistance = new Vector2(baseSize.x / 100, baseSize.x / 100 * -1);
		// Set directly to shadows -> don't even need to enable them...

		baseObject.GetComponent<Shadow>().effectDistance = effectDistance;
		knob.GetComponent<Shadow>().effectDistance = effectDistance;
	}
}
