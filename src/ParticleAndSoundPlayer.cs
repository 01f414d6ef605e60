/*
 * Plays one indexed particle system or sound, or stops a sound, and acts only while this component
 * is enabled. Awake registers with the scene's AudioManager. soundsEnabled starts false, so sound
 * calls do nothing until a SetSoundsEnabled overload sets it true.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ParticleAndSoundPlayer : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	AudioManager audioManager;
	bool soundsEnabled;

	public ParticleSystem[] Particles; //play particles
	public GameObject[] Sounds = new GameObject[0]; //play sounds
	
	public virtual void Awake()
	{
		audioManager = FindObjectOfType<AudioManager>();
		if(audioManager != null)
		{
			audioManager.AddSetSoundEnabledCallback(gameObject);
		}
	}

	public virtual void SetSoundsEnabled(object[] _params)
	{
		soundsEnabled = Convert.ToBoolean(_params[0]);
	}

	public virtual void SetSoundsEnabled(bool _soundsEnabled)
	{
		soundsEnabled = _soundsEnabled;
	}

	public virtual void DoParticles(float n)
	{
		if(enabled)
		{
			// n is truncated to an int with no all-elements mode, so it must be a valid slot
			// whenever the array is not empty.
			if(Particles.Length > 0)
			{
				// Set random 100% probability on burst array
				if(Particles[(int)n].emission.burstCount > 0)
				{
					// Each burst's probability is forced to 1 so that every burst fires on Play.
					ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[Particles[(int)n].emission.burstCount];
					Particles[(int)n].emission.GetBursts(bursts);
					for(int i = 0 ; i < bursts.Length ; i++)
					{
						bursts[i].probability = 1.0f;
					}
					Particles[(int)n].emission.SetBursts(bursts);
				}
				
				Particles[(int)n].Play();
			}
		}
	}

	public virtual void DoSounds(float n)
	{
		if(soundsEnabled)
		{
			// The sound plays only if the slot is assigned and holds an enabled AudioSource.
			if(Sounds.Length > 0 && enabled && Sounds[(int)n] != null && Sounds[(int)n].GetComponent<AudioSource>() && Sounds[(int)n].GetComponent<AudioSource>().enabled)
			{
				Sounds[(int)n].GetComponent<AudioSource>().Play();
			}
		}
	}
	
	public virtual void StopSound(float n)
	{
		if(soundsEnabled && enabled)
		{
			if(Sounds[(int)n] && Sounds[(int)n].GetComponent<AudioSource>())
			{
				Sounds[(int)n].GetComponent<AudioSource>().Stop();
			}
		}
	}
}
