/*
 * Turns changes of public bool fields into calls on the ParticleAndSoundAnimator on the same
 * GameObject. Each bool is paired with a private last value and a float index. Any flip, true to
 * false as well as false to true, fires the matching call once with the index floored, and -1
 * means all elements. Sound triggers also wait for this component's own soundsEnabled, which
 * AudioManager registration and SetSoundsEnabled control.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ParticleAndSoundAnimatorControl : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public bool emitParticle = false;
	bool lastEmitParticle = false;
	/// <summary>
	/// Defaults of -1 make each action apply to every element unless an index is set.
	/// </summary>
	public float emitParticleIndex = -1.0f;

	public bool clearParticle = false;
	bool lastClearParticle = false;
	public float clearParticleIndex = -1.0f;

	public bool emitParticleSystem = false;
	bool lastEmitParticleSystem = false;
	public float emitParticleSystemIndex = -1.0f;

	public bool stopParticleSystem = false;
	bool lastStopParticleSystem = false;
	public float stopParticleSystemIndex = -1.0f;

	public bool clearParticleSystem = false;
	bool lastClearParticleSystem = false;
	public float clearParticleSystemIndex = -1.0f;

	public bool playSound = false;
	bool lastPlaySound = false;
	public float playSoundIndex = -1.0f;

	public bool stopSound = false;
	bool lastStopSound = false;
	public float stopSoundIndex = -1.0f;

	public bool playAnimation = false;
	bool lastPlayAnimation = false;
	public float playAnimationIndex = -1.0f;

	public bool stopAnimation = false;
	bool lastStopAnimation = false;
	public float stopAnimationIndex = -1.0f;

	ParticleAndSoundAnimator particleAndSoundAnimator;

	AudioManager audioManager;
	bool soundsEnabled;
		
	public virtual void Awake()
	{
		// The animator must sit on the same GameObject, because Update calls it without checking.
		particleAndSoundAnimator = gameObject.GetComponent<ParticleAndSoundAnimator>();
		
		audioManager = FindObjectOfType<AudioManager>();
		if(audioManager != null)
		{
			audioManager.AddSetSoundEnabledCallback(gameObject);
		}
	}

	public virtual void Start()
	{
	}
		
	public virtual void SetSoundsEnabled(object[] _params)
	{
		soundsEnabled = Convert.ToBoolean(_params[0]);
	}

	public virtual void SetSoundsEnabled(bool _soundsEnabled)
	{
		soundsEnabled = _soundsEnabled;
	}

	public virtual void Update()
	{
		// Comparing with the stored value gives one call per change: setting emitParticle from
		// false to true emits once, and setting it back to false emits again.
		if(emitParticle != lastEmitParticle)
		{
			// FloorToInt turns 2.7 into 2 and -0.5 into -1, so fractional indices round down
			// before reaching the animator.
			particleAndSoundAnimator.EmitParticle(Mathf.FloorToInt(emitParticleIndex));
			lastEmitParticle = emitParticle;
		}
		if(clearParticle != lastClearParticle)
		{
			particleAndSoundAnimator.ClearParticle(Mathf.FloorToInt(clearParticleIndex));
			lastClearParticle = clearParticle;
		}
		if(emitParticleSystem != lastEmitParticleSystem)
		{
			particleAndSoundAnimator.EmitParticleSystem(Mathf.FloorToInt(emitParticleSystemIndex));
			lastEmitParticleSystem = emitParticleSystem;
		}
		if(stopParticleSystem != lastStopParticleSystem)
		{
			particleAndSoundAnimator.StopParticleSystem(Mathf.FloorToInt(stopParticleSystemIndex));
			lastStopParticleSystem = stopParticleSystem;
		}
		if(clearParticleSystem != lastClearParticleSystem)
		{
			particleAndSoundAnimator.ClearParticleSystem(Mathf.FloorToInt(clearParticleSystemIndex));
			lastClearParticleSystem = clearParticleSystem;
		}
		// While sounds are disabled the last values are not updated, so a flip made then still
		// fires once sounds are enabled again.
		if(soundsEnabled)
		{
			if(playSound != lastPlaySound)
			{
				particleAndSoundAnimator.PlaySound(Mathf.FloorToInt(playSoundIndex));
				lastPlaySound = playSound;
			}
			if(stopSound != lastStopSound)
			{
				particleAndSoundAnimator.StopSound(Mathf.FloorToInt(stopSoundIndex));
				lastStopSound = stopSound;
			}
		}
		
		if(playAnimation != lastPlayAnimation)
		{
			particleAndSoundAnimator.PlayAnimation(Mathf.FloorToInt(playAnimationIndex));
			lastPlayAnimation = playAnimation;
		}
		if(stopAnimation != lastStopAnimation)
		{
			particleAndSoundAnimator.StopAnimation(Mathf.FloorToInt(stopAnimationIndex));
			lastStopAnimation = stopAnimation;
		}
	}
}
