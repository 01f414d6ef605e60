/*
 * Drives a cache-size slider. Awake loads the slider from the render player's bundle cache size
 * and then calls Set. Set writes a localized megabyte label, colors the label by how far the
 * slider is toward its maximum, and stores the floored value as the options' temporary cache size.
 * Swipe detection on the controller is off while the slider is enabled and is turned back on when
 * it is disabled.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[Serializable]
public class GalvoDexAppCacheSlider : MonoBehaviour {
	[HideInInspector] public string additionalProperties;

	public GameObject title;
	public Text textField;

	public GalvoDexAppController appController;

	private bool rtlLayoutApplied;

	// Use this for initialization
	public virtual void Awake () {
		if (app.controller)
			app.controller.detectSwipes = false;
		
		// The stored size is read before Set runs, so the first label and color match it.
		GetComponent<Slider> ().value = Convert.ToSingle (RenderPlayer.renderPlayer.bundleCacheSizeInMB);

		Set ();
	}

	public virtual void OnEnable()
	{
		if (app.controller)
			app.controller.detectSwipes = false;

		// In right-to-left layouts the title and value label swap positions and alignments once,
		// on the first enable.
		if (app.language.isRTLLayoutActive && !rtlLayoutApplied) 
		{
			rtlLayoutApplied = true;
			Vector3 temp = title.transform.position;

			title.transform.position = textField.gameObject.transform.position;
			title.GetComponent<Text> ().alignment = TextAnchor.MiddleLeft;

			textField.gameObject.transform.position = temp;
			textField.alignment = TextAnchor.MiddleRight;
		}
	}

	public virtual void Set()
	{
		if (app.controller) {
			Slider slider = GetComponent<Slider> ();
			if (slider && textField) {

				if(app.language.GetLanguageItem("options_cache_megabyte") != null)
					textField.text =  app.language.GetLanguageItem("options_cache_megabyte").Replace("%VALUE%",slider.value.ToString());
				
				// The thresholds use integer division of the maximum. With a max of 1000, values
				// below 200 are red, values below 500 are orange and the rest are green. With a
				// max of 9, the cutoffs become 1 and 4.
				int addressedValue = (int)slider.maxValue;

				if (slider.value < addressedValue / 5) {
					textField.color = new Color32(0xdf,0x14,0x14,0xff);
				} else if (slider.value < addressedValue / 2) {
					textField.color = new Color32(0xdf,0x7a,0x14,0xff);
				} else {
					textField.color = new Color32(0x14,0xdf,0x14,0xff);
				}
				// The value is floored, so 250.7 is stored as 250.
				app.options.tempCacheSize = Mathf.FloorToInt(slider.value);
			}
		}
	}

	public virtual void OnDisable () {
		if (app.controller)
			app.controller.detectSwipes = true;
	}
}
