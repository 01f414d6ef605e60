/*
 * Drives one looping audio source per arm joint (hip, shoulder, elbow, hand) from whether that
 * joint rotated since the previous frame. Awake records starting rotations and takes the hand
 * source's volume as the shared full volume, stopping all sources outside play mode. OnReady
 * starts the sources silently and enables fading; from then on Update fades each source toward
 * full volume while its joint moves and toward zero once it stops, with pitch following volume. In
 * edit mode Update instead parents each source under its joint with a reset local transform.
 */
using System;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class HanoiRobotArmSoundManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	public AudioSource soundHip = null;

	public AudioSource soundShoulder = null;

	public AudioSource soundElbow = null;

	public AudioSource soundHand = null;
	
	public Transform hand = null;
	
	public Transform shoulder = null;
	
	public Transform elbow = null;

	public Transform hip = null;
	
	/// <summary>
	/// Set each frame in play mode: true when the joint's Euler angles differ from the previous
	/// frame.
	/// </summary>
	public bool handInMovement = false;
	
	public bool elbowInMovement = false;
	
	public bool shoulderInMovement = false;
	
	public bool hipInMovement = false;
	
	public float pitchHip = 1;
	
	public float pitchShoulder = 1;
	
	public float pitchElbow = 1;

	public float pitchHand = 1;
	
	public float volumeLerpSpeed = 10;

	protected Vector3 handEulerAngles;
	
	protected Vector3 elbowEulerAngles;
	
	protected Vector3 shoulderEulerAngles;
	
	protected Vector3 hipEulerAngles;

	protected bool lastHandInMovement = false;
	
	protected bool lastElbowInMovement = false;
	
	protected bool lastShoulderInMovement = false;
	
	protected bool lastHipInMovement = false;

	/// <summary>
	/// Target volumes: the shared volume while the joint moves, zero while it is still.
	/// </summary>
	protected float soundHipVolume = 0;

	protected float soundShoulderVolume = 0;
	
	protected float soundElbowVolume = 0;

	protected float soundHandVolume = 0;

	/// <summary>
	/// Fading in Update is skipped until OnReady sets this.
	/// </summary>
	protected bool ready = false;

	protected float volume = 0;

	public virtual void Awake()
	{
		if(hand != null)
		{
			handEulerAngles = hand.eulerAngles;
		}
		
		if(shoulder != null)
		{
			shoulderEulerAngles = shoulder.eulerAngles;
		}
		
		if(elbow != null)
		{
			elbowEulerAngles = elbow.eulerAngles;
		}
		
		if(hip != null)
		{
			hipEulerAngles = hip.eulerAngles;
		}

		// Needs soundHand assigned; its initial volume becomes the full level for all four
		// sources.
		volume = soundHand.volume;
		
		
		if(!Application.isPlaying)
		{
			soundHand.Stop();
			soundHip.Stop();
			soundShoulder.Stop();
			soundElbow.Stop();
		}
	}
	
	public virtual void OnReady()
	{
		// Each source starts at zero and is faded in by Update rather than starting at full
		// volume.
		soundHand.volume = 0;
		soundHand.Play();

		soundHip.volume = 0;
		soundHip.Play();

		soundShoulder.volume = 0;
		soundShoulder.Play();

		soundElbow.volume = 0;
		soundElbow.Play();

		ready = true;
	}

	public virtual void Update()
	{
		if(Application.isPlaying)
		{
			if(hand != null)
			{
				// An exact comparison, so any change in rotation counts as movement for this
				// frame.
				if(hand.eulerAngles != handEulerAngles)
				{
					handInMovement = true;
					
					handEulerAngles = hand.eulerAngles;
				}
				else
				{
					handInMovement = false;
				}
			}
			
			if(shoulder != null)
			{
				if(shoulder.eulerAngles != shoulderEulerAngles)
				{
					shoulderInMovement = true;
					
					shoulderEulerAngles = shoulder.eulerAngles;
				}
				else
				{
					shoulderInMovement = false;
				}
			}
			
			if(elbow != null)
			{
				if(elbow.eulerAngles != elbowEulerAngles)
				{
					elbowInMovement = true;
					
					elbowEulerAngles = elbow.eulerAngles;
				}
				else
				{
					elbowInMovement = false;
				}
			}
			
			if(hip != null)
			{
				if(hip.eulerAngles != hipEulerAngles)
				{
					hipInMovement = true;
					
					hipEulerAngles = hip.eulerAngles;
				}
				else
				{
					hipInMovement = false;
				}
			}

			if(ready)
			{
				if(soundHip != null)
				{
					// Each frame closes a fraction of the gap of Time.deltaTime * volumeLerpSpeed:
					// at 60 fps and speed 10, about one sixth.
					soundHip.volume = Mathf.Lerp(soundHip.volume, soundHipVolume, Time.deltaTime * volumeLerpSpeed);
					
					// Pitch target is pitchHip scaled by the volume fraction: a target at full
					// volume gives pitchHip, a target of zero gives pitch 0.
					soundHip.pitch = Mathf.Lerp(soundHip.pitch, ((soundHipVolume / volume) * pitchHip), Time.deltaTime * volumeLerpSpeed);
				}
				
				if(soundHand != null)
				{
					soundHand.volume = Mathf.Lerp(soundHand.volume, soundHandVolume, Time.deltaTime * volumeLerpSpeed);
					
					soundHand.pitch = Mathf.Lerp(soundHand.pitch, ((soundHandVolume / volume) * pitchHand), Time.deltaTime * volumeLerpSpeed);
				}
				
				if(soundElbow != null)
				{
					soundElbow.volume = Mathf.Lerp(soundElbow.volume, soundElbowVolume, Time.deltaTime * volumeLerpSpeed);

					soundElbow.pitch = Mathf.Lerp(soundElbow.pitch, ((soundElbowVolume / volume) * pitchElbow), Time.deltaTime * volumeLerpSpeed);
				}
				
				if(soundShoulder != null)
				{
					soundShoulder.volume = Mathf.Lerp(soundShoulder.volume, soundShoulderVolume, Time.deltaTime * volumeLerpSpeed);

					soundShoulder.pitch = Mathf.Lerp(soundShoulder.pitch, ((soundShoulderVolume / volume) * pitchShoulder), Time.deltaTime * volumeLerpSpeed);
					
				}
			}
			
			// Targets are written only when movement starts or stops. The fading above runs first,
			// so it uses the previous frame's target.
			if(handInMovement != lastHandInMovement)
			{
				if(handInMovement)
				{
					soundHandVolume = volume;
				}
				else
				{
					soundHandVolume = 0;
				}
				
				lastHandInMovement = handInMovement;
			}
			
			if(shoulderInMovement != lastShoulderInMovement)
			{
				if(shoulderInMovement)
				{
					soundShoulderVolume = volume;
				}
				else
				{
					soundShoulderVolume = 0;
				}
				
				lastShoulderInMovement = shoulderInMovement;
			}
			
			if(elbowInMovement != lastElbowInMovement)
			{
				if(elbowInMovement)
				{
					soundElbowVolume = volume;
				}
				else
				{
					soundElbowVolume = 0;
				}
				
				lastElbowInMovement = elbowInMovement;
			}
			
			if(hipInMovement != lastHipInMovement)
			{
				if(hipInMovement)
				{
					soundHipVolume = volume;
				}
				else
				{
					soundHipVolume = 0;
				}
				
				lastHipInMovement = hipInMovement;
			}
		}
		else
		{
			// Edit mode only: puts the source under its joint with zero local position and
			// rotation and unit scale, so it follows that joint.
			if(soundHip != null && hip != null && soundHip.transform.parent != hip)
			{
				soundHip.transform.parent = hip;
				soundHip.transform.localPosition = Vector3.zero;
				soundHip.transform.localEulerAngles = Vector3.zero;
				soundHip.transform.localScale = Vector3.one;
			}
			
			if(soundShoulder != null && shoulder != null && soundShoulder.transform.parent != shoulder)
			{
				soundShoulder.transform.parent = shoulder;
				soundShoulder.transform.localPosition = Vector3.zero;
				soundShoulder.transform.localEulerAngles = Vector3.zero;
				soundShoulder.transform.localScale = Vector3.one;
			}
			
			if(soundElbow != null && elbow != null && soundElbow.transform.parent != elbow)
			{
				soundElbow.transform.parent = elbow;
				soundElbow.transform.localPosition = Vector3.zero;
				soundElbow.transform.localEulerAngles = Vector3.zero;
				soundElbow.transform.localScale = Vector3.one;
			}
			
			if(soundHand != null && hand != null && soundHand.transform.parent != hand)
			{
				soundHand.transform.parent = hand;
				soundHand.transform.localPosition = Vector3.zero;
				soundHand.transform.localEulerAngles = Vector3.zero;
				soundHand.transform.localScale = Vector3.one;
			}
		}
	}
}
