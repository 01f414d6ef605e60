/*
 * Plays, stops and clears indexed particle systems, sounds and legacy Animation components on
 * request. Each method takes a float index: a value above -1 is truncated to one array slot, and
 * -1 or lower acts on every element. Awake registers this GameObject with the scene's
 * AudioManager. soundsEnabled starts false, so sound calls do nothing until a SetSoundsEnabled
 * overload sets it true.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ParticleAndSoundAnimator : MonoBehaviour 
{
	[HideInInspector]
	public string additionalProperties;
	
	AudioManager audioManager;
	bool soundsEnabled;
	
	/// <summary>
	/// Entries in particles have their bursts forced to fire when emitted, while particleSystems
	/// are only played, stopped or cleared as configured.
	/// </summary>
	public ParticleSystem[] particles;
	public ParticleSystem[] particleSystems;
	public GameObject[] sounds;
	public Animation[] animations;
	
	public virtual void Awake()
	{
		audioManager = FindObjectOfType<AudioManager>();
		if(audioManager != null)
		{
			audioManager.AddSetSoundEnabledCallback(gameObject);
		}
	}

	/// <summary>
	/// Reads the flag from the first element, so the array must not be empty.
	/// </summary>
	public virtual void SetSoundsEnabled(object[] _params)
	{
		soundsEnabled = Convert.ToBoolean(_params[0]);
	}

	public virtual void SetSoundsEnabled(bool _soundsEnabled)
	{
		soundsEnabled = _soundsEnabled;
	}

	public virtual void EmitParticle(float n)
	{
		int i = 0;

		// The int cast drops the fraction, so 2.7 acts on particles[2]; a value such as -0.5 also
		// passes the test and casts to slot 0.
		if(n > -1)
		{
			if(particles[(int)n])
			{
				// Set random 100% probability on burst array
				if(particles[(int)n].emission.burstCount > 0)
				{
					// The bursts are copied out, each probability is set to 1 and the array is
					// written back, so every configured burst fires on Play.
					ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[particles[(int)n].emission.burstCount];
					particles[(int)n].emission.GetBursts(bursts);
					for(i = 0 ; i < bursts.Length ; i++)
					{
						bursts[i].probability = 1.0f;
					}
					particles[(int)n].emission.SetBursts(bursts);
				}
				
				particles[(int)n].Play();
			}
		}
		else
		{
			// Set random 100% probability on burst array
			for(i = 0 ; i < particles.Length ; i++)
			{
				// Unlike the single-index branch, this loop has no null check, so every slot must
				// hold a system.
				if(particles[i].emission.burstCount > 0)
				{
					ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[particles[i].emission.burstCount];
					particles[i].emission.GetBursts(bursts);
					for(int j = 0 ; j < bursts.Length ; j++)
					{
						bursts[j].probability = 1.0f;
					}
					particles[i].emission.SetBursts(bursts);
				}
				
				particles[i].Play();
			}
		}
	}

	public virtual void ClearParticle(float n)
	{
		int i = 0;

		if(n > -1)
		{
			if(particles[(int)n])
			{
				particles[(int)n].Clear();
			}
		}
		else
		{
			for(i = 0 ; i < particles.Length ; i++)
			{
				particles[i].Clear();
			}
		}
	}
	
	public virtual void EmitParticleSystem(float n)
	{
		int i = 0;

		if(n > -1)
		{
			if(particleSystems[(int)n])
			{
				particleSystems[(int)n].Play();
			}
		}
		else
		{
			for(i = 0 ; i < particleSystems.Length ; i++)
			{
				particleSystems[i].Play();
			}
		}
	}
	
	public virtual void StopParticleSystem(float n)
	{
		int i = 0;

		if(n > -1)
		{
			if(particleSystems[(int)n])
			{
				particleSystems[(int)n].Stop();
			}
		}
		else
		{
			for(i = 0 ; i < particleSystems.Length ; i++)
			{
				particleSystems[i].Stop();
			}
		}
	}

	public virtual void ClearParticleSystem(float n)
	{
		int i = 0;

		if(n > -1)
		{
			if(particleSystems[(int)n])
			{
				particleSystems[(int)n].Clear();
			}
		}
		else
		{
			for(i = 0 ; i < particleSystems.Length ; i++)
			{
				particleSystems[i].Clear();
			}
		}
	}

	public virtual void PlaySound(float n)
	{
		int i = 0;

		// Both sound methods are skipped entirely while soundsEnabled is false, including the stop
		// call.
		if(soundsEnabled)
		{
			if(n > -1)
			{
				if(sounds[(int)n])
				{
					// Each sound GameObject must carry an AudioSource.
					sounds[(int)n].GetComponent<AudioSource>().Play();
				}
			}
			else
			{
				for(i = 0 ; i < sounds.Length ; i++)
				{
					sounds[i].GetComponent<AudioSource>().Play();
				}
			}
		}
	}

	public virtual void StopSound(float n)
	{
		int i = 0;

		if(soundsEnabled)
		{
			if(n > -1)
			{
				if(sounds[(int)n])
				{
					sounds[(int)n].GetComponent<AudioSource>().Stop();
				}
			}
			else
			{
				for(i = 0 ; i < sounds.Length ; i++)
				{
					sounds[i].GetComponent<AudioSource>().Stop();
				}
			}
		}
	}
	
	public virtual void PlayAnimation(float n)
	{
		int i = 0;

		if(n > -1)
		{
			if(animations[(int)n])
			{
				animations[(int)n].Play();
			}
		}
		else
		{
			for(i = 0 ; i < animations.Length ; i++)
			{
				animations[i].Play();
			}
		}
	}
	
	public virtual void StopAnimation(float n)
	{
		int i = 0;

		if(n > -1)
		{
			if(animations[(int)n])
			{
				animations[(int)n].Stop();
			}
		}
		else
		{
			for(i = 0 ; i < animations.Length ; i++)
			{
				animations[i].Stop();
			}
		}
	}
}
