/*
 * Drives the particle systems under this object from a legacy Animation's clock, so effects follow
 * the clip when it is scrubbed or paused. Awake moves each system's start delay into a
 * ParticleSystemAnimatorData record and zeroes it on the system. Update then runs each system only
 * inside the window from that delay to delay plus duration, setting its time from the clip time.
 * The play flag is a one-shot request for Play.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class ParticleSystemAnimatorData
{
	public ParticleSystem particleSystem;
	public float startDelay = 0.0f;
	public bool started = false;
	
	/// <summary>
	/// Clip time minus start delay while inside the window, and -1 outside it.
	/// </summary>
	public float simulatedTime = 0;
}

[System.Serializable]
public class ParticleSystemAnimator : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	public ParticleSystemAnimatorData[] particleData = new ParticleSystemAnimatorData[0];
	public Animation anim;
	float lastTime = 0;
	
	public bool play = false;

	public virtual void Awake()
	{
		Component[] comps = GetComponentsInChildren<ParticleSystem>();

		foreach(Component comp in comps)
		{
			ParticleSystem ps = comp as ParticleSystem;
			
			ParticleSystemAnimatorData psad = new ParticleSystemAnimatorData();
			psad.particleSystem = ps;
			psad.startDelay = ps.startDelay;
			// The delay is zeroed on the system because Update applies it from the clip time
			// instead.
			psad.particleSystem.startDelay = 0;
			
			particleData = particleData.Concat(new ParticleSystemAnimatorData[]{psad}).ToArray();
		}
	}
	
	public virtual void Play()
	{
		int i = 0;
		for(i = 0 ; i < particleData.Length ; i++)
		{
			particleData[i].particleSystem.Play();
		}
	}
	
	public virtual void ClearParticles()
	{
		int i = 0;
		for(i = 0 ; i < particleData.Length ; i++)
		{
			particleData[i].particleSystem.Clear();
			particleData[i].particleSystem.Stop();
		}
	}

	public virtual void Update()
	{
		int i = 0;
		if(anim && anim.isPlaying)
		{
			for(i = 0 ; i < particleData.Length ; i++)
			{
				// With startDelay 1 and duration 2 the window is clip times strictly between 1 and
				// 3; at 1.5 the system's time is set to 0.5.
				if(anim[anim.clip.name].time > particleData[i].startDelay && anim[anim.clip.name].time < particleData[i].startDelay + particleData[i].particleSystem.duration)
				{
					if(anim[anim.clip.name].speed != 0)
					{
						if(!particleData[i].started)
						{
							particleData[i].particleSystem.Play();
							particleData[i].started = true;
						}
						
						// A paused system is simulated to the offset and paused again, so it shows
						// the matching frame while the clip is scrubbed.
						if(particleData[i].particleSystem.isPaused)
						{
							particleData[i].particleSystem.Play();
							particleData[i].particleSystem.Simulate(anim[anim.clip.name].time - particleData[i].startDelay);
							particleData[i].particleSystem.Pause();
						}
						else
						{
							particleData[i].particleSystem.time = anim[anim.clip.name].time - particleData[i].startDelay;
						}
					}
					
					particleData[i].simulatedTime = anim[anim.clip.name].time - particleData[i].startDelay;
				}
				else
				{
					// Before the window the particles are cleared; after it the system is only
					// stopped, leaving existing particles.
					if(anim[anim.clip.name].time < particleData[i].startDelay)
					{
						particleData[i].particleSystem.Clear();
					}
					particleData[i].particleSystem.Stop();
					particleData[i].started = false;
					particleData[i].simulatedTime = -1;
				}
				
				// A clip speed of 0 pauses the system and clears started, so a later resume calls
				// Play again.
				if(anim[anim.clip.name].speed == 0)
				{
					particleData[i].particleSystem.Pause();
					particleData[i].started = false;
				}
				else
				{
					if(particleData[i].particleSystem.isPaused)
					{
						particleData[i].particleSystem.Play();
					}
				}
			}

			lastTime = anim[anim.clip.name].time;
		}

		// play is reset after one call to Play, so it acts as a one-shot trigger.
		if(play)
		{
			Play();
			play = false;
		}
	}
}
