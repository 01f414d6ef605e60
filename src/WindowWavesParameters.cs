/*
 * Draws an immediate-mode panel that edits wave parameters held in a
 * WindowWavesParameterControlStruct: a play/pause toggle, sliders for propagation speed,
 * frequency, wave length and amplitude, and a row of buttons that pick an audio frequency sample.
 * Captions come from the language XML child chosen by xmlChildIndex. GetXMLData loads them on
 * OnReady and again on language change, and converts them to right-to-left when the language data
 * calls for it. Update refreshes the caption strings from the control every frame and, once the
 * linked GUI hierarchy window reports it is initialized, hands it those caption objects and the
 * title. contentIndex selects which contentSetup entry configures the control and whether a title
 * is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

[System.Serializable]
public class WindowWavesParameters : kWindow
{
	/// <summary>
	/// Index into contentSetup; it can be edited in the inspector, and Update applies a change by
	/// comparing it with lastContentIndex.
	/// </summary>
	public int contentIndex = 0;
	public int xmlChildIndex = 0;

	public WindowWavesParameterControlStruct control = new WindowWavesParameterControlStruct();
	public WindowWavesParameterContentSetup[] contentSetup = new WindowWavesParameterContentSetup[]{};

	/// <summary>
	/// Starts at -1 so the first Update always calls SetContentIndex, even though Awake has already
	/// done so.
	/// </summary>
	protected int lastContentIndex = -1;

	protected bool pausedValue = false;

	/// <summary>
	/// Per-frame copies of the control values fed to the sliders; Content writes them back to the
	/// control only when a slider actually moved.
	/// </summary>
	protected float frequencySliderValue;
	protected float amplitudeSliderValue;
	protected float waveLengthSliderValue;
	protected float propagationSpeedSliderValue;
	
	protected XMLNode rootNode = null;

	GUITextData propagationSpeedTextLabel = new GUITextData();

	GUITextData frequencyTextLabel = new GUITextData();
	GUITextData frequencyTextLabelLeft = new GUITextData();
	GUITextData frequencyTextLabelRight = new GUITextData();
	
	GUITextData waveLengthTextLabel = new GUITextData();
	GUITextData waveLengthTextLabelLeft = new GUITextData();
	GUITextData waveLengthTextLabelRight = new GUITextData();
	
	GUITextData amplitudeTextLabel = new GUITextData();
	GUITextData amplitudeTextLabelLeft = new GUITextData();
	GUITextData amplitudeTextLabelRight = new GUITextData();

	/// <summary>
	/// Parallel arrays with one entry per matched "hz" child in GetXMLData: the displayed text, its
	/// label object, and the unconverted source text.
	/// </summary>
	string[] frequencyListTexts = new string[]{};
	GUITextData[] frequencyListLabels = new GUITextData[]{};
	string[] frequencyListRawTexts = new string[]{};
	/// <summary>
	/// Unit suffixes; GetXMLData resets them to Hz and m before looking for translated values.
	/// </summary>
	string unitHzString = "";
	string unitMeterString = "";

	private string frequencyRawText;
	private string propagationSpeedRawText;
	private string waveLengthRawText;
	private string amplitudeRawText;

	private string frequencyText;
	private string propagationSpeedText;
	private string waveLengthText;
	private string amplitudeText;

	protected Texture2D playIcon = null;
	protected Texture2D pauseIcon = null;

	GUIStyle leftLabelStyle;
	GUIStyle rightLabelStyle;

	private Color tempColor;

	/// <summary>
	/// Title from the XML title attribute; it is shown only when contentIndex is above zero.
	/// </summary>
	private string baseTitle;

	private GUIHierarchyWindowWavesParameters guiHierarchyWindowWavesParameters = null; 
	/// <summary>
	/// Set once the hierarchy window has received its labels, so Update performs that hand-off a
	/// single time.
	/// </summary>
	private bool guiHierarchyWindowWavesParametersInitialized = false;

	#region OVERRIDE METHODS
	/// <summary>
	/// Order matters here: the control is linked to this window and updated before the contentSetup
	/// entry for the serialized contentIndex is applied to it.
	/// </summary>
	public override void Awake()
	{
		base.Awake ();
		control.SetWindow (this);
		control.Update ();
		SetContentIndex (contentIndex);
	}
		
	public override void Update ()
	{
		base.Update();

		// Allow inspector control.
		if (contentIndex != lastContentIndex)
		{
			SetContentIndex (contentIndex);

			lastContentIndex = contentIndex;
		}
		
		control.Update ();

		// The caption shows the target frequency rounded to a whole number, e.g. 440.6 gives 441,
		// followed by the unit.
		frequencyTextLabel.SetText (frequencyText + " (" + k.utils.ConvertDecimalPoint((float)Mathf.Round (control.targetFrequency)) +" "+unitHzString+ ")");
		frequencyTextLabelLeft.SetText (k.utils.ConvertDecimalPoint (control.audioFrequencyMinimum) + " " + unitHzString);
		frequencyTextLabelRight.SetText (k.utils.ConvertDecimalPoint (control.audioFrequencyMaximum) + " " + unitHzString);

		// Rounds the target wave length to three decimals: 0.77934 * 1000 = 779.34, which rounds
		// to 779, and 779 / 1000 gives 0.779.
		waveLengthTextLabel.SetText (waveLengthText + " (" + k.utils.ConvertDecimalPoint((float)Mathf.Round (control.targetWaveLength * 1000) / 1000) + " " + unitMeterString + ")");
		// The bounds are reversed compared with the frequency labels: the left label shows the
		// maximum wave length and the right label shows the minimum.
		waveLengthTextLabelLeft.SetText (k.utils.ConvertDecimalPoint (control.waveLengthMaximum) + " " + unitMeterString);
		waveLengthTextLabelRight.SetText (k.utils.ConvertDecimalPoint (control.waveLengthMinimum) + " " + unitMeterString);

		// Runs once, only after the hierarchy window exists and reports IsInitialized; the flag
		// set at the end keeps it from running again.
		if (guiHierarchyWindowWavesParameters != null && !guiHierarchyWindowWavesParametersInitialized && guiHierarchyWindowWavesParameters.IsInitialized())
		{
			// Frequency.
			guiHierarchyWindowWavesParameters.SetSliderLabel("frequency", frequencyTextLabel, frequencyTextLabelLeft, frequencyTextLabelRight);

			// Propagation speed.
			guiHierarchyWindowWavesParameters.SetSliderLabel("propagationSpeed", propagationSpeedTextLabel, null, null);

			// Wave length.
			guiHierarchyWindowWavesParameters.SetSliderLabel("waveLength", waveLengthTextLabel, waveLengthTextLabelLeft, waveLengthTextLabelRight);

			// Amplitude.
			guiHierarchyWindowWavesParameters.SetSliderLabel("amplitude", amplitudeTextLabel, null, null);

			for(int i = 0; i < frequencyListTexts.Length; i++)
			{
				guiHierarchyWindowWavesParameters.SetButtonLabels(frequencyListLabels);
			}

			guiHierarchyWindowWavesParameters.SetTitle (baseTitle);

			guiHierarchyWindowWavesParametersInitialized = true;
		}
	}

	/// <summary>
	/// Index 0 clears the window title, and any higher index shows baseTitle. An index at or beyond
	/// contentSetup.Length is still stored but leaves the control's current setup unchanged. A
	/// negative index passes the length check and makes the array access throw.
	/// </summary>
	public virtual void SetContentIndex(int _contentIndex)
	{
		if (_contentIndex > 0)
		{
			title = baseTitle;
		}
		else
		{
			title = "";
		}

		// Unity's bool conversion is false for a missing or destroyed component, so this is
		// skipped when no hierarchy window is attached.
		if (guiHierarchyWindowWavesParameters)
		{
			guiHierarchyWindowWavesParameters.SetTitle (baseTitle);
		}

		contentIndex = _contentIndex; 
		if (contentIndex < contentSetup.Length)
		{
			Setup(contentSetup[contentIndex]);
		}
	}

	public virtual void Setup(WindowWavesParameterContentSetup _contentSetup)
	{
		control.Setup (_contentSetup);
	}

	/// <summary>
	/// Message-style overload: the first element goes through Convert.ToInt32, so a boxed int, a
	/// float or a numeric string all work, and an empty array throws.
	/// </summary>
	public virtual void SetContentIndex(object[] _params)
	{
		int _contentIndex = System.Convert.ToInt32(_params [0]);

		SetContentIndex (_contentIndex);
	}

	public virtual void SetXmlChildIndex(object[] _params)
	{
	}
	
	/// <summary>
	/// Rebuilds the panel on every GUI event. Each control follows the same pattern: it copies the
	/// control's value into the local field if the value changed elsewhere, draws the widget with
	/// the local value, and writes back only when the widget returned a different value.
	/// </summary>
	public override void Content(Rect rect, bool isRTL, Event eventReference)
	{
		int i = 0; 
		// The styles are rebuilt on each call from the current skin's label style, so the bound
		// labels sit at the left and right edges.
		leftLabelStyle = new GUIStyle (GUI.skin.GetStyle("label"));
		leftLabelStyle.alignment = TextAnchor.UpperLeft;
		rightLabelStyle = new GUIStyle (GUI.skin.GetStyle("label"));
		rightLabelStyle.alignment = TextAnchor.UpperRight;

		// The icons are fetched from the skin until they are found; if either one is still null,
		// the play/pause row is not drawn.
		if(playIcon == null)
		{
			playIcon = GUI.skin.GetStyle("Player Button Play").normal.background;
		}

		if(pauseIcon == null)
		{
			pauseIcon = GUI.skin.GetStyle("Player Button Pause").normal.background;
		}

		if (control.contentSetup.playButtonVisible && playIcon != null && pauseIcon != null)
		{
			// Play/Pause button.
			GUILayout.BeginHorizontal ();
			if(pausedValue != control.paused)
			{
				pausedValue = control.paused;
			}
			// Shows play while paused and pause while running; a click flips pausedValue, which is
			// copied to the control just below.
			if (pausedValue) 
			{
				if (GUILayout.Button (new GUIContent(playIcon)) ) 
				{
					pausedValue = false;
				}
			}
			else
			{
				if (GUILayout.Button (new GUIContent(pauseIcon))) 
				{
					pausedValue = true;
				}
			}
			if(pausedValue != control.paused)
			{
				control.paused = pausedValue;
			}
			GUILayout.EndHorizontal ();
		}
		
		if (control.contentSetup.propagationSpeedVisible)
		{
			// Propagation speed.
			GUILayout.BeginHorizontal ();
			GUILayout.Label (propagationSpeedText);
			GUILayout.EndHorizontal ();

			GUILayout.BeginHorizontal ();
			if (propagationSpeedSliderValue != control.propagationSpeed)
			{
				propagationSpeedSliderValue = control.propagationSpeed;
			}
			// All four sliders use a fixed 0 to 4 range; the min/max captions shown for frequency
			// and wave length come from the control, not from this range.
			propagationSpeedSliderValue = GUILayout.HorizontalSlider (propagationSpeedSliderValue, 0, 4);
			if (propagationSpeedSliderValue != control.propagationSpeed)
			{
				control.propagationSpeed = propagationSpeedSliderValue;
			}
			GUILayout.EndHorizontal ();
		}

		if (control.contentSetup.frequencyVisible)
		{
			// Frequency.
			GUILayout.BeginHorizontal ();
			// Uses the label object's text, which Update rebuilt with the current target value,
			// rather than the plain caption used for propagation speed and amplitude.
			GUILayout.Label (frequencyTextLabel.GetText());
			GUILayout.EndHorizontal ();
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label (frequencyTextLabelLeft.GetText(), leftLabelStyle);
			GUILayout.Label (frequencyTextLabelRight.GetText(), rightLabelStyle);
			GUILayout.EndHorizontal ();

			GUILayout.BeginHorizontal ();
			if (frequencySliderValue != control.frequency)
			{
				frequencySliderValue = control.frequency;
			}
			frequencySliderValue = GUILayout.HorizontalSlider (frequencySliderValue, 0, 4);
			if (frequencySliderValue != control.frequency)
			{
				control.frequency = frequencySliderValue;
			}
			GUILayout.EndHorizontal ();
		}

		if (control.contentSetup.waveLengthVisible)
		{
			// Wave length.
			GUILayout.BeginHorizontal ();
			GUILayout.Label (waveLengthTextLabel.GetText());
			GUILayout.EndHorizontal ();
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label (waveLengthTextLabelLeft.GetText(), leftLabelStyle);
			GUILayout.Label (waveLengthTextLabelRight.GetText(), rightLabelStyle);
			GUILayout.EndHorizontal ();

			GUILayout.BeginHorizontal ();
			if (waveLengthSliderValue != control.waveLength)
			{
				waveLengthSliderValue = control.waveLength;
			}
			waveLengthSliderValue = GUILayout.HorizontalSlider (waveLengthSliderValue, 0, 4);
			if (waveLengthSliderValue != control.waveLength)
			{
				control.waveLength = waveLengthSliderValue;
			}
			GUILayout.EndHorizontal ();
		}

		if (control.contentSetup.amplitudeVisible)
		{
			// Amplitude.
			GUILayout.BeginHorizontal ();
			GUILayout.Label (amplitudeText);
			GUILayout.EndHorizontal ();
			
			GUILayout.BeginHorizontal ();
			if (amplitudeSliderValue != control.amplitude)
			{
				amplitudeSliderValue = control.amplitude;
			}
			amplitudeSliderValue = GUILayout.HorizontalSlider (amplitudeSliderValue, 0, 4);
			if (amplitudeSliderValue != control.amplitude)
			{
				control.amplitude = amplitudeSliderValue;
			}
			GUILayout.EndHorizontal ();
		}

		// Frequency sample buttons appear only when both frequency and wave length are shown.
		if (control.contentSetup.frequencyVisible && control.contentSetup.waveLengthVisible)
		{
			float originalAlpha = GUI.color.a;

			for (i = 0; i < frequencyListTexts.Length; i++)
			{
				GUILayout.BeginHorizontal ();

				tempColor = GUI.color;
				// Buttons other than the selected audioFrequencySampleIndex are drawn at half
				// alpha, and clicking a button selects it.
				if (control.audioFrequencySampleIndex != i)
				{
					tempColor.a = 0.5f;
				}
				else
				{
					tempColor.a = 1;
				}
				GUI.color = tempColor;
				if (GUILayout.Button(frequencyListTexts[i]))
				{
					control.audioFrequencySampleIndex = i;
				}

				GUILayout.EndHorizontal ();
			}

			// Restores the alpha from before the loop so that later GUI drawing is not left half
			// transparent.
			tempColor = GUI.color;
			tempColor.a = originalAlpha;
			GUI.color = tempColor;
		}

		ContentWindowResize(rect, isRTL, eventReference);
	}
	
	protected virtual void ContentWindowResize(Rect rect, bool isRTL, Event eventReference)
	{
		// GUILayoutUtility.GetLastRect returns the real rect of the last control only during
		// Repaint; during Layout it returns a placeholder.
		if (eventReference.type == EventType.Repaint)
		{
			Rect rootRect = GUILayoutUtility.GetLastRect ();
			// Width is the larger of rect.width and minimumHeaderWidth (rect 180 and minimum 240
			// give 240). Height is the bottom edge of the last control drawn, e.g. y 300 plus
			// height 20 gives 320.
			ResizeToContentSize (Mathf.FloorToInt(Mathf.Max(minimumHeaderWidth, rect.width)), Mathf.FloorToInt(rootRect.y + rootRect.height));
		}
	}

	/// <summary>
	/// Reads captions from language XML child xmlChildIndex by matching each child's
	/// nolang_text_id, rebuilds the frequency sample arrays from empty, then refreshes the label
	/// objects and passes them to the hierarchy window. An out-of-range xmlChildIndex throws at the
	/// children lookup.
	/// </summary>
	private void GetXMLData()
	{
		int i = 0; 
		int n = 0;
		
		rootNode = kData.language.dataXML.children[xmlChildIndex];

		// Cleared first so that reloading after a language change does not append to the previous
		// language's entries.
		frequencyListTexts = new string[]{};
		frequencyListLabels = new GUITextData[]{};
		frequencyListRawTexts = new string[]{};

		// Without a title attribute, baseTitle keeps its previous value.
		if (rootNode.HasAttribute("title"))
		{
			if(k.data.IsRightToLeft())
			{
				baseTitle = kConverter.TextToRTL(rootNode.attributes["title"]);
			}
			else
			{
				baseTitle = rootNode.attributes["title"];
			}
		}
		
		// Defaults used when the XML has no unit_hz or unit_m entry.
		unitHzString = "Hz";
		unitMeterString = "m";
		
		for(i = 0; i < rootNode.children.Length; i++)
		{
			if (rootNode.children[i].HasAttribute("nolang_text_id"))
			{
				if (rootNode.children[i].attributes["nolang_text_id"] == "frequency")
				{
					frequencyRawText = rootNode.children[i].attributes["text"];
				}
				
				if (rootNode.children[i].attributes["nolang_text_id"] == "propagationSpeed")
				{
					propagationSpeedRawText = rootNode.children[i].attributes["text"];
				}

				if (rootNode.children[i].attributes["nolang_text_id"] == "waveLength")
				{
					waveLengthRawText = rootNode.children[i].attributes["text"];
				}
				
				if (rootNode.children[i].attributes["nolang_text_id"] == "amplitude")
				{
					amplitudeRawText = rootNode.children[i].attributes["text"];
				}
				
				// Each id hz0, hz1, and so on below the number of audio frequency samples appends
				// one entry to all three arrays, keeping them the same length. The entries follow
				// XML order, and hz ids at or beyond the sample count are ignored.
				for(n = 0; n < control.audioFrequencySamples.Length; n++)
				{
					if (rootNode.children[i].attributes["nolang_text_id"] == "hz" + n)
					{
						frequencyListRawTexts = frequencyListRawTexts.Concat(new string[]{rootNode.children[i].attributes["text"]}).ToArray();
						frequencyListTexts = frequencyListTexts.Concat(new string[]{""}).ToArray();
						frequencyListLabels = frequencyListLabels.Concat(new GUITextData[]{new GUITextData()}).ToArray();
					}
				}

				if (rootNode.children[i].attributes["nolang_text_id"] == "unit_hz")
				{
					unitHzString = rootNode.children[i].attributes["text"];
				}
				
				if (rootNode.children[i].attributes["nolang_text_id"] == "unit_m")
				{
					unitMeterString = rootNode.children[i].attributes["text"];
				}
			}
			
			// New label objects replace the ones given to the hierarchy window earlier, which is
			// why they are passed to it again below.
			frequencyTextLabel = new GUITextData();
			propagationSpeedTextLabel = new GUITextData();
			waveLengthTextLabel = new GUITextData();
			amplitudeTextLabel = new GUITextData();

			// In right-to-left languages each caption goes through kConverter.TextToRTL; otherwise
			// the raw text is used unchanged.
			if(kService.data.IsRightToLeft())
			{
				frequencyText = kConverter.TextToRTL(frequencyRawText);
				frequencyTextLabel.SetText(frequencyText);
				propagationSpeedText = kConverter.TextToRTL(propagationSpeedRawText);
				propagationSpeedTextLabel.SetText(propagationSpeedText);
				waveLengthText = kConverter.TextToRTL(waveLengthRawText);
				waveLengthTextLabel.SetText(waveLengthText);
				amplitudeText = kConverter.TextToRTL(amplitudeRawText);
				amplitudeTextLabel.SetText(amplitudeText);
				
				for(n = 0; n < frequencyListTexts.Length; n++)
				{
					frequencyListTexts[n] = kConverter.TextToRTL(frequencyListRawTexts[n]);
					frequencyListLabels[n].SetText(frequencyListTexts[n]);
				}
			}
			else
			{
				frequencyText = frequencyRawText;
				frequencyTextLabel.SetText(frequencyText);
				propagationSpeedText = propagationSpeedRawText;
				propagationSpeedTextLabel.SetText(propagationSpeedText);
				waveLengthText = waveLengthRawText;
				waveLengthTextLabel.SetText(waveLengthText);
				amplitudeText = amplitudeRawText;
				amplitudeTextLabel.SetText(amplitudeText);
				
				for(n = 0; n < frequencyListTexts.Length; n++)
				{
					frequencyListTexts[n] = frequencyListRawTexts[n];
					frequencyListLabels[n].SetText(frequencyListTexts[n]);
				}
			}

			if (guiHierarchyWindowWavesParameters != null)
			{
				// Frequency.
				guiHierarchyWindowWavesParameters.SetSliderLabel("frequency", frequencyTextLabel, frequencyTextLabelLeft, frequencyTextLabelRight);

				// Propagation speed.
				guiHierarchyWindowWavesParameters.SetSliderLabel("propagationSpeed", propagationSpeedTextLabel, null, null);

				// Wave length.
				guiHierarchyWindowWavesParameters.SetSliderLabel("waveLength", waveLengthTextLabel, waveLengthTextLabelLeft, waveLengthTextLabelRight);

				// Amplitude.
				guiHierarchyWindowWavesParameters.SetSliderLabel("amplitude", amplitudeTextLabel, null, null);

				for(n = 0; n < frequencyListTexts.Length; n++)
				{
					guiHierarchyWindowWavesParameters.SetButtonLabels(frequencyListLabels);
				}
			}
		}
	}

	public override void OnDisable()
	{
		base.OnDisable ();
	}

	/// <summary>
	/// Loads the captions from the language data when the window is signalled ready.
	/// </summary>
	public virtual void OnReady()
	{
		GetXMLData();
	}

	public override void OnLanguageChanged(object[] _params)
	{
		base.OnLanguageChanged (_params);

		// Captions are reloaded before SetContentIndex so that the title it applies uses the new
		// baseTitle.
		GetXMLData();

		SetContentIndex (contentIndex);
	}
	
	public virtual void OnSkinChanged(object[] _params)
	{
	}

	/// <summary>
	/// Delegates to the hierarchy window when one is attached and does nothing otherwise.
	/// </summary>
	public virtual void ReadValues()
	{
		if (guiHierarchyWindowWavesParameters)
		{
			guiHierarchyWindowWavesParameters.ReadValues ();
		}
	}

	#endregion
	
	#region INHERITANCE
	public override void SetGUIHierarchyWindow (GUIHierarchyWindow _guiHierarchyWindow)
	{
		base.SetGUIHierarchyWindow (_guiHierarchyWindow);
		// This is null if the hierarchy window's GameObject lacks that component; every use of the
		// field checks for that.
		this.guiHierarchyWindowWavesParameters = _guiHierarchyWindow.gameObject.GetComponent<GUIHierarchyWindowWavesParameters>();
	}
	
	public override Type GetGUIHierarchyWindowType ()
	{
		return typeof(GUIHierarchyWindowWavesParameters);
	}
	#endregion
}
