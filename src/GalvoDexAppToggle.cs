/*
 * Animated on/off switch bound to a named option in GalvoDexAppOptions. The knob's x sign encodes
 * the state: positive is on, negative is off. OnEnable aligns value and colors with the stored
 * option and slides the knob when its side disagrees. ToggleAnimation flips value, starts a slide
 * to the mirrored x and writes 1 or 0 to the option. FixedUpdate moves the knob each fixed step;
 * when the slide ends, it recolors by side and replays taps that came in during the slide.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[Serializable]
public class GalvoDexAppToggle : MonoBehaviour {
	[HideInInspector] public string additionalProperties;

	public GalvoDexAppController appController;
	public string optionToChange;
	public GameObject knob;
	public GameObject knobColor;
	[FormerlySerializedAs("base")]
	public GameObject baseObject;
	public GameObject baseColor;

	public Color32 knobOnColor;
	public Color32 knobOffColor;
	public Color32 baseOnColor;
	public Color32 baseOffColor;

	public float timeTaken = 0.1f;

	private bool isLerping;
	private float startTime;
	private float startPosition;
	private float endPosition;
	/// <summary>
	/// Counts taps received mid-slide. Each one is replayed after the current slide finishes.
	/// </summary>
	private int clicked;

	public bool value;
	public bool initialState;

	// Use this for initialization
	public virtual void Awake () {
		
	}

	public virtual void OnEnable() {

		if (!app.options) {
			app.options = GameObject.FindObjectOfType<GalvoDexAppOptions>();
		}

		if (app.options.GetOptionValue (optionToChange) && value == false) {
			if (knob.GetComponent<RectTransform> ().localPosition.x < 0) {
				// A knob on the left slides over. A knob already on the right only needs value
				// set.
				ToggleLerp ();
			} else {
				value = true;
			}
			SetToggleStatus ("ON");
		} else if (app.options.GetOptionValue (optionToChange) == false && value == true) {
			if (knob.GetComponent<RectTransform> ().localPosition.x > 0) {
				ToggleLerp ();
			}
			SetToggleStatus ("OFF");
		}
	}

	public virtual void FixedUpdate() {
		if (isLerping) {
			
			double timeSinceStarted = Time.time - startTime;
			// For example, with timeTaken 0.1 and 0.05 s elapsed, the knob is halfway. Lerp clamps
			// past 1, so the knob stops exactly at the end.
			float percentageComplete = (float)timeSinceStarted / timeTaken;

			Vector3 temp = knob.GetComponent<RectTransform> ().localPosition;
			temp.x = Mathf.Lerp(startPosition, endPosition, percentageComplete);
			knob.GetComponent<RectTransform> ().localPosition = temp;

			if (percentageComplete >= 1.0f)
			{
				isLerping = false;
				SetStatus ();

				// A queued tap runs once the slide ends, so taps are never dropped mid-animation.
				if (clicked > 0) {
					clicked--;
					ToggleAnimation ();
				}
			}
		}
	}

	public virtual void ToggleAnimation()
	{
		if (!isLerping) {
			ToggleLerp ();

			if (value) {
				app.options.SetOption (optionToChange, 1);
			} else {
				app.options.SetOption (optionToChange, 0);
			}
		} else {
			clicked++;
		}
	}

	public virtual void ToggleLerp() {
		value = !value;
		isLerping = true;
		startTime = Time.time;
		startPosition = knob.GetComponent<RectTransform> ().localPosition.x;
		// The end point mirrors the start, so -40 slides to 40. A knob at x 0 would not move.
		endPosition = knob.GetComponent<RectTransform> ().localPosition.x * -1;
	}

	public virtual void SetStatus() {
		// A knob at exactly x 0 leaves the colors unchanged.
		if (knob.GetComponent<RectTransform> ().localPosition.x > 0) {
			SetToggleStatus ("ON");
		} else if (knob.GetComponent<RectTransform> ().localPosition.x < 0) {
			SetToggleStatus ("OFF");
		}
	}

	public virtual void SetToggleStatus(string status) {
		Image baseToggleColor = baseColor.GetComponent<Image>();
		Image knobToggleColor = knobColor.GetComponent<Image>();

		if (status == "ON") {
			baseToggleColor.color = baseOnColor;
			knobToggleColor.color = knobOnColor;
		} else if (status == "OFF") {
			baseToggleColor.color = baseOffColor;
			knobToggleColor.color = knobOffColor;
		}
	}
}
