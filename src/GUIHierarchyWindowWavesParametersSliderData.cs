/*
 * Keeps one wave-parameter slider (propagation speed, frequency, wave length or amplitude, chosen
 * by id) in sync with the matching field on the waves window's control. Control values in 0..4 map
 * to slider values in 0..1. On each sync the values are read from the control, whichever side
 * changed is reconciled, and the result is written back. Visibility of the slider's wrapper
 * follows per-content flags on the window.
 */
using UnityEngine;

public class GUIHierarchyWindowWavesParametersSliderData
{
	public string id;
	public GUIHierarchyElement sliderWrapper;
	public GUIHierarchyElement labelWrapper;
	public GUIHierarchyLabel label;
	public GUITextData labelGUITextData = new GUITextData();
	public GUIHierarchyElement leftRightLabelWrapper;
	public GUIHierarchyElement leftRightLabelWrapperLeft;
	public GUIHierarchyLabel labelLeft;
	public GUITextData labelLeftGUITextData = new GUITextData();
	public GUIHierarchyElement leftRightLabelWrapperRight;
	public GUIHierarchyLabel labelRight;
	public GUITextData labelRightGUITextData = new GUITextData();
	public GUIHierarchySlider slider;
	
	public string labelText;
	public string labelTextLeft;
	public string labelTextRight;
	
	/// <summary>
	/// Normalized copy of the control value, expected in 0..1: the control value divided by 4.
	/// </summary>
	public float settingsValue;
	
	/// <summary>
	/// Uses the flag matching id from the window's current contentSetup entry, and calls SetActive
	/// only when the wrapper's state actually differs. An id matching none of the four names
	/// changes nothing.
	/// </summary>
	public void UpdateVisibility(WindowWavesParameters windowWavesParameters)
	{
		if(id == "propagationSpeed")
		{
			if(windowWavesParameters.contentSetup[windowWavesParameters.contentIndex].propagationSpeedVisible == true)
			{
				if(sliderWrapper.gameObject.activeSelf == false)
				{
					sliderWrapper.gameObject.SetActive(true);
				}
			}
			else
			{
				if(sliderWrapper.gameObject.activeSelf == true)
				{
					sliderWrapper.gameObject.SetActive(false);
				}
			}
		}
		
		if(id == "frequency")
		{
			if(windowWavesParameters.contentSetup[windowWavesParameters.contentIndex].frequencyVisible == true)
			{
				if(sliderWrapper.gameObject.activeSelf == false)
				{
					sliderWrapper.gameObject.SetActive(true);
				}
			}
			else
			{
				if(sliderWrapper.gameObject.activeSelf == true)
				{
					sliderWrapper.gameObject.SetActive(false);
				}
			}
		}
		
		if(id == "amplitude")
		{
			if(windowWavesParameters.contentSetup[windowWavesParameters.contentIndex].amplitudeVisible == true)
			{
				if(sliderWrapper.gameObject.activeSelf == false)
				{
					sliderWrapper.gameObject.SetActive(true);
				}
			}
			else
			{
				if(sliderWrapper.gameObject.activeSelf == true)
				{
					sliderWrapper.gameObject.SetActive(false);
				}
			}
		}
		
		if(id == "waveLength")
		{
			if(windowWavesParameters.contentSetup[windowWavesParameters.contentIndex].waveLengthVisible == true)
			{
				if(sliderWrapper.gameObject.activeSelf == false)
				{
					sliderWrapper.gameObject.SetActive(true);
				}
			}
			else
			{
				if(sliderWrapper.gameObject.activeSelf == true)
				{
					sliderWrapper.gameObject.SetActive(false);
				}
			}
		}
	}	
	
	public void UpdateSliderValue(WindowWavesParameters windowWavesParameters)
	{
		if(windowWavesParameters != null)
		{
			if(slider != null)
			{
				if(slider.slider != null)
				{
					// normalizedValue holds the slider value from the last sync, so comparing it
					// with slider.slider.value detects a user drag, while comparing settingsValue
					// with the slider detects an outside change to the control.
					ReadValues(windowWavesParameters, false);
					if(slider.normalizedValue != slider.slider.value || slider.slider.value != settingsValue)
					{
						// The slider moved since the last synced value, so the slider wins.
						if(slider.normalizedValue != slider.slider.value)
						{
							//slider change
							Debug.Log(id + " - //slider change");
							slider.slider.value = Mathf.Clamp(slider.slider.value, 0f, 1f);
							settingsValue = slider.slider.value;
							slider.normalizedValue = slider.slider.value;
							// Example: control frequency 2 reads as settingsValue 0.5. If the
							// slider has been dragged to 0.75 while normalizedValue is still 0.5,
							// settingsValue becomes 0.75, transformedValue becomes 3, and 3 is
							// written back to the control.
							slider.transformedValue = slider.slider.value*4f;
						}
						
						// After a slider change, settingsValue already equals the slider value, so
						// this branch runs only when the control changed and the slider did not.
						if(settingsValue != slider.slider.value && slider.normalizedValue == slider.slider.value)
						{
							//setting change
							Debug.Log(id + " - //slider change");
							// Example: a control amplitude of 6 reads as 1.5, is clamped to 1, and
							// is written back as 4, so the control is pulled into the 0..4 range.
							settingsValue = Mathf.Clamp(settingsValue, 0f, 1f);
							slider.slider.value = settingsValue;
							slider.normalizedValue = settingsValue;
							slider.transformedValue = settingsValue*4f;
						}
					}
					// Runs even when nothing changed, rewriting the control with settingsValue*4.
					WriteValues(windowWavesParameters);
				}
			}
		}
	}
	
	public void ReadValues(WindowWavesParameters windowWavesParameters, bool forceSlider)
	{
		if(id == "propagationSpeed")
		{
			settingsValue = windowWavesParameters.control.propagationSpeed/4f;
		}
		
		if(id == "frequency")
		{
			settingsValue = windowWavesParameters.control.frequency/4f;
		}
		
		if(id == "waveLength")
		{
			settingsValue = windowWavesParameters.control.waveLength/4f;
		}
		
		if(id == "amplitude")
		{
			settingsValue = windowWavesParameters.control.amplitude/4f;
		}
		
		// When forced, the slider and its cached normalized and transformed values take the
		// control's value unconditionally, with no comparison against the slider.
		if(forceSlider == true)
		{
			slider.slider.value = settingsValue;
			slider.normalizedValue = settingsValue;
			slider.transformedValue = settingsValue*4f;
		}	
	}
	
	/// <summary>
	/// Inverse of ReadValues: scales the normalized value back up by 4 into the field chosen by id.
	/// </summary>
	private void WriteValues(WindowWavesParameters windowWavesParameters)
	{
		if(id == "propagationSpeed")
		{
			windowWavesParameters.control.propagationSpeed = settingsValue*4f;
		}
		
		if(id == "frequency")
		{
			windowWavesParameters.control.frequency = settingsValue*4f;
		}
		
		if(id == "waveLength")
		{
			windowWavesParameters.control.waveLength = settingsValue*4f;
		}
		
		if(id == "amplitude")
		{
			windowWavesParameters.control.amplitude = settingsValue*4f;
		}
	}
}
