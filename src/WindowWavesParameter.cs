/*
 * Drives a wave demonstration from four slider values in the range 0 to 4. Each frame the control
 * struct scrubs frozen animations to those values, keeps frequency and wavelength mirrored, shows
 * or hides the wave-front arrows and the wavelength arrow with its texts, and sets an audio
 * source's pitch from its vertical position. The content setup holds per-scene defaults and
 * visibility switches; Setup copies them in, runs one Update and asks the owning window to read
 * the values back. SetWindow must be called before Setup, and a line manager must be assigned
 * because Update reads it unconditionally.
 */
using System;
using UnityEngine;

[Serializable]
public class WindowWavesParameterContentSetup
{
	public string name;

	public bool soundEnabled;

	public bool playButtonVisible;

	public bool sinusWaveVisible;

	public int waveFrontCount;

	public bool propagationSpeedVisible;

	public float propagationSpeedDefaultValue;

	public bool frequencyVisible;

	public float frequencyDefaultValue;

	public bool amplitudeVisible;

	public float amplitudeDefaultValue;

	public bool waveLengthVisible;

	public float waveLengthDefaultValue;
}

[Serializable]
public class WindowWavesParameterControlStruct
{
	[Range(0f, 4f)]
	public float propagationSpeed;

	[Range(0f, 4f)]
	public float frequency;

	[Range(0f, 4f)]
	public float amplitude;

	[Range(0f, 4f)]
	public float waveLength;

	public Renderer[] sinusMeshRenderers = new Renderer[0];

	public Renderer[] sinusArrowMeshRenderers = new Renderer[0];

	public Animation animationPropagationSpeed;

	public Animation animationFrequency;

	public Animation animationAmplitude;

	public Animation animationWaveLength;

	public bool textsEnabled;

	public bool paused;

	public WavesParametersAnimationSpeedAnimator animationSpeedAnimator;

	public WavesParametersLineManager wavesParametersLineManager;

	public Renderer waverLengthArrowMeshRenderer;

	public kText2D[] waverLengthArrowText2Ds;

	public Renderer baseSinusArrowMeshRenderer;

	public WindowWavesParameterContentSetup contentSetup;

	public AudioSource audioSource;

	public float audioFrequency = 440f;

	public float audioSpeed = 170f;

	public float audioFrequencyMinimum = 20f;

	public float audioFrequencyMaximum = 6800f;

	public float audioPitch = 1f;

	public float[] audioFrequencySamples = new float[0];

	public int audioFrequencySampleIndex = -1;

	private int lastAudioFrequencySampleIndex = -1;

	public float targetFrequency;

	public float targetWaveLength;

	public float waveLengthMinimum;

	public float waveLengthMaximum;

	/// <summary>
	/// Start at -1, outside the 0 to 4 slider range, so the first Update treats every value as
	/// changed and scrubs all animations.
	/// </summary>
	private float lastPropagationSpeed = -1f;

	private float lastFrequency = -1f;

	private float lastAmplitude = -1f;

	private float lastWaveLength = -1f;

	private bool lastTextsEnabled;

	private AnimateAnimation animationPropagationSpeedAnimateAnimation;

	private AnimateAnimation animationFrequencyAnimateAnimation;

	private AnimateAnimation animationAmplitudeAnimateAnimation;

	private AnimateAnimation animationWaveLengthAnimateAnimation;

	private int resetFrequencySampleIndex;

	private WindowWavesParameters windowWavesParameters;

	private bool skipOffsetCorrection;

	private bool skipOffsetCorrectionTarget;

	private int skipOffsetCorrectionCounter = -1;

	public virtual void SetWindow(WindowWavesParameters _windowWavesParameters)
	{
		windowWavesParameters = _windowWavesParameters;
	}

	public virtual void Update()
	{
		int i = 0;
		if ((bool)windowWavesParameters)
		{
			// Frequency and wavelength sum to 4; if frequency changed it wins, so frequency 1.5
			// sets waveLength 2.5, otherwise a wavelength change sets frequency.
			if (frequency != lastFrequency)
			{
				waveLength = 4f - frequency;
			}
			else if (waveLength != lastWaveLength)
			{
				frequency = 4f - waveLength;
			}
			// The AnimateAnimation components are looked up once and cached.
			if (animationPropagationSpeed != null && animationPropagationSpeedAnimateAnimation == null)
			{
				animationPropagationSpeedAnimateAnimation = animationPropagationSpeed.gameObject.GetComponent<AnimateAnimation>();
			}
			if (animationFrequency != null && animationFrequencyAnimateAnimation == null)
			{
				animationFrequencyAnimateAnimation = animationFrequency.gameObject.GetComponent<AnimateAnimation>();
			}
			if (animationAmplitude != null && animationAmplitudeAnimateAnimation == null)
			{
				animationAmplitudeAnimateAnimation = animationAmplitude.gameObject.GetComponent<AnimateAnimation>();
			}
			if (animationWaveLength != null && animationWaveLengthAnimateAnimation == null)
			{
				animationWaveLengthAnimateAnimation = animationWaveLength.gameObject.GetComponent<AnimateAnimation>();
			}
			if (propagationSpeed != lastPropagationSpeed)
			{
				// While the line manager is paused its objects are refreshed so the still picture
				// follows the slider.
				if (wavesParametersLineManager != null && wavesParametersLineManager.paused)
				{
					wavesParametersLineManager.UpdateObjects();
				}
				SetTime(animationPropagationSpeedAnimateAnimation, propagationSpeed);
			}
			if (frequency != lastFrequency)
			{
				if (wavesParametersLineManager != null && wavesParametersLineManager.paused)
				{
					wavesParametersLineManager.UpdateObjects();
				}
				SetTime(animationFrequencyAnimateAnimation, frequency);
			}
			// Below frequency 1 all wave-front arrows are hidden; otherwise they need wave fronts
			// in the setup and texts switched on.
			if (frequency < 1f)
			{
				SetSinusArrowMeshRenderers(false, 0f);
			}
			else
			{
				SetSinusArrowMeshRenderers(contentSetup.waveFrontCount > 0 && textsEnabled, 0.1f);
				baseSinusArrowMeshRenderer.enabled = textsEnabled;
			}
			if (amplitude != lastAmplitude)
			{
				SetTime(animationAmplitudeAnimateAnimation, amplitude);
			}
			if (waveLength != lastWaveLength)
			{
				SetTime(animationWaveLengthAnimateAnimation, waveLength);
			}
			lastPropagationSpeed = propagationSpeed;
			lastFrequency = frequency;
			lastAmplitude = amplitude;
			lastWaveLength = waveLength;
			if (wavesParametersLineManager != null)
			{
				wavesParametersLineManager.paused = paused;
			}
			if (animationSpeedAnimator != null)
			{
				animationSpeedAnimator.paused = paused;
			}
			// textsEnabled is read from the global setting after this frame's arrow update, so
			// that update uses the previous frame's value.
			textsEnabled = kGlobals.texts;
			if (textsEnabled != lastTextsEnabled)
			{
				lastTextsEnabled = textsEnabled;
			}
			if (audioSource != null)
			{
				// Audio plays only while sound is enabled in the setup, the owning window is
				// enabled and the struct isn't paused; Play is called on each switch to enabled.
				if (audioSource.enabled != (contentSetup.soundEnabled && ((Behaviour)windowWavesParameters).enabled && !paused))
				{
					audioSource.enabled = contentSetup.soundEnabled && ((Behaviour)windowWavesParameters).enabled && !paused;
					if (audioSource.enabled)
					{
						audioSource.Play();
					}
				}
				// A newly set, in-range sample index turns that sample into the frequency slider:
				// with minimum 20 and maximum 6800, a 1715 sample gives (1695 / 6780) × 4 = 1.0.
				if (audioFrequencySampleIndex != lastAudioFrequencySampleIndex && audioFrequencySampleIndex < audioFrequencySamples.Length && audioFrequencySampleIndex > -1)
				{
					targetFrequency = audioFrequencySamples[audioFrequencySampleIndex];
					frequency = (targetFrequency - audioFrequencyMinimum) / (audioFrequencyMaximum - audioFrequencyMinimum) * 4f;
					lastAudioFrequencySampleIndex = audioFrequencySampleIndex;
				}
				// The index is then rebuilt as the first sample exactly equal to targetFrequency,
				// or -1 when none matches.
				audioFrequencySampleIndex = -1;
				lastAudioFrequencySampleIndex = -1;
				for (i = 0; i < audioFrequencySamples.Length; i++)
				{
					if (audioFrequencySamples[i] == targetFrequency)
					{
						audioFrequencySampleIndex = i;
						lastAudioFrequencySampleIndex = i;
						break;
					}
				}
				// targetFrequency is then taken from the source's local y as a fraction of the
				// range: y 0.5 gives 3410, a wavelength of 170 / 3410 ≈ 0.05 and a pitch of 3410 /
				// 440 ≈ 7.75. waveLengthMinimum comes from the lowest frequency, so it holds the
				// larger value, 8.5, against 0.025.
				targetFrequency = audioFrequencyMinimum + audioSource.transform.localPosition.y * (audioFrequencyMaximum - audioFrequencyMinimum);
				targetWaveLength = audioSpeed / targetFrequency;
				waveLengthMinimum = audioSpeed / audioFrequencyMinimum;
				waveLengthMaximum = audioSpeed / audioFrequencyMaximum;
				audioPitch = targetFrequency / audioFrequency;
				audioSource.pitch = audioPitch;
			}
		}
		else
		{
			Debug.LogWarning("windowWavesParameters == null");
		}
		// Debounces the line manager's skip flag: a difference starts the counter at 0 and it
		// counts up on each Update; the new value is adopted on the third consecutive differing
		// Update, and any Update where they agree resets the counter to -1.
		if (skipOffsetCorrection != wavesParametersLineManager.SkipOffsetCorrection())
		{
			skipOffsetCorrectionTarget = wavesParametersLineManager.SkipOffsetCorrection();
			if (skipOffsetCorrectionCounter == -1)
			{
				skipOffsetCorrectionCounter = 0;
			}
		}
		else
		{
			skipOffsetCorrectionCounter = -1;
		}
		if (skipOffsetCorrectionCounter > -1)
		{
			if (skipOffsetCorrectionCounter > 1)
			{
				skipOffsetCorrection = skipOffsetCorrectionTarget;
				skipOffsetCorrectionCounter = -1;
			}
			skipOffsetCorrectionCounter++;
		}
	}

	public virtual void Setup(WindowWavesParameterContentSetup _contentSetup)
	{
		contentSetup = _contentSetup;
		Setup();
	}

	public virtual void SetSinusMeshRenderers(bool _active)
	{
		int i = 0;
		for (i = 0; i < sinusMeshRenderers.Length; i++)
		{
			sinusMeshRenderers[i].enabled = _active;
		}
	}

	public virtual void SetSinusArrowMeshRenderers(bool _active, float delay)
	{
		DoSetSinusArrowMeshRenderers(_active);
	}

	public virtual void DoSetSinusArrowMeshRenderers(bool _active)
	{
		int i = 0;
		int lineIndex = 0;
		bool showArrows = _active;
		// With exactly two wave fronts, arrows stay hidden while offset correction is skipped.
		if (contentSetup.waveFrontCount == 2 && skipOffsetCorrection)
		{
			showArrows = false;
		}
		for (i = 0; i < sinusArrowMeshRenderers.Length; i++)
		{
			// An arrow shows only when allowed, left of the line manager's maximum x and with an
			// index below waveFrontCount.
			sinusArrowMeshRenderers[i].enabled = showArrows && sinusArrowMeshRenderers[i].transform.position.x < wavesParametersLineManager.GetMaxPositionX() && i < contentSetup.waveFrontCount;
		}
		// The wavelength arrow needs at least two wave-front arrows and its own renderer; it shows
		// only when the first two arrows are both visible.
		if (sinusArrowMeshRenderers.Length <= 1 || !(waverLengthArrowMeshRenderer != null))
		{
			return;
		}
		waverLengthArrowMeshRenderer.enabled = sinusArrowMeshRenderers[0].enabled && sinusArrowMeshRenderers[1].enabled && !skipOffsetCorrection;
		for (i = 0; i < waverLengthArrowText2Ds.Length; i++)
		{
			// Its texts show only while the arrow is enabled and its material isn't fully
			// transparent, and their lines also need the arrows allowed.
			waverLengthArrowText2Ds[i].visible = waverLengthArrowMeshRenderer.enabled && waverLengthArrowMeshRenderer.material.color.a > 0f;
			for (lineIndex = 0; lineIndex < waverLengthArrowText2Ds[i].lines.Length; lineIndex++)
			{
				if (waverLengthArrowText2Ds[i].lines[lineIndex] != null)
				{
					waverLengthArrowText2Ds[i].lines[lineIndex].visible = waverLengthArrowText2Ds[i].visible && showArrows;
				}
			}
		}
	}

	public virtual void Setup()
	{
		SetSinusMeshRenderers(contentSetup.sinusWaveVisible);
		amplitude = contentSetup.amplitudeDefaultValue;
		frequency = contentSetup.frequencyDefaultValue;
		propagationSpeed = contentSetup.propagationSpeedDefaultValue;
		waveLength = contentSetup.waveLengthDefaultValue;
		// Runs one Update so the defaults reach the animations before the window reads them back.
		Update();
		windowWavesParameters.ReadValues();
	}

	public virtual void SetTime(Animation anim, float time)
	{
		// Freezes the clip with speed 0 at the given time, so slider values 0 to 4 pick a pose by
		// clip time in seconds.
		if (anim != null)
		{
			anim.Play();
			anim[anim.clip.name].speed = 0f;
			anim[anim.clip.name].time = time;
		}
	}

	public virtual void SetTime(AnimateAnimation animateAnimation, float time)
	{
		int i = 0;
		if (animateAnimation != null)
		{
			// Applies the same time to the component's own Animation and to each animation it
			// lists.
			SetTime(animateAnimation.GetComponent<Animation>(), time);
			for (i = 0; i < animateAnimation.animations.Length; i++)
			{
				SetTime(animateAnimation.animations[i], time);
			}
		}
	}
}
