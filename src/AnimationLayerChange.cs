/*
 * Drives an animated camera's culling mask and a per-phase sound from the current time of an
 * Animation clip split into timed phases. On each Update it asks the global camera manager whether
 * the animated camera is, or is about to become, the active view. Only then does it look up the
 * phase for the clip time. On a phase change or reactivation it applies that phase's layer mask,
 * notifies crossfadeManager, reactivates texts and switches sounds. Start and OnCameraChanged put
 * back the first phase's mask, at startup and when the view leaves this camera. Text activation
 * also follows changes to the global texts flag.
 */
using System;
using UnityEngine;

[Serializable]
public class PhaseStruct
{
	public float startTime;
	
	public float endTime;
	
	public AudioSource sound;
	
	public LayerMask layerMask = 0;
}

[Serializable]
[AddComponentMenu("Accessories/Misc/AnimationLayerChange")]
public class AnimationLayerChange : MonoBehaviour
{
	public static string version = "1.0.4";
	
	[HideInInspector]
	public string additionalProperties;
	
	public PhaseStruct[] phases = new PhaseStruct[0];
	
	public Animation animations;
	
	public kCameraControl animatedCamera;
	
	private AudioSource currentSound;
	
	private int currentPhase = -1;
	
	/// <summary>
	/// Starts false, so if kGlobals.texts is already true, texts are activated on the first Update.
	/// </summary>
	private bool lastTextState;
	
	private bool cameraEnabled;
	
	private int index;
	
	private float animTime;

	private TransitionStruct currentTransition;
	
	private AudioSource nextSound;
	
	private bool readyToChangeLayer;
	
	[HideInInspector]
	public GameObject crossfadeManager;
	
	public virtual void ActivateTexts()
	{
		k.textManager.ActivateText2Ds();
		k.textManager.ActivateLines();
		k.textManager.ActivateText3Ds();
		k.textManager.ActivateObjects();
	}
	
	public virtual void Start()
	{
		// index still holds its default of 0 here, but cameraEnabled is also false, so the first
		// frame the camera is ready applies the mask anyway.
		currentPhase = index;

		ResetMask();
	}
	
	public void ResetMask()
	{
		if( animatedCamera != null && phases.Length > 0 )
		{
			animatedCamera.GetComponent<Camera>().cullingMask = phases[ 0 ].layerMask;
		}
	}
	
	public virtual void Update()
	{
		currentTransition = k.cameraManager.GetCurrentTransition();
		
		// Reset every frame, so the mask is applied only on frames where this camera is current or
		// is the target of a suitable transition.
		readyToChangeLayer = false; // think of transitions that have a different camera in the middle
		
		if( animatedCamera != null )
		{
			if( currentTransition == null ) // usually triggered in start, to set the masks right away
			{
				if( k.cameraManager.GetCurrentCamera() == animatedCamera )
				{
					readyToChangeLayer = true;
				}
			}
			else if( currentTransition.toCamera.transform == animatedCamera.transform ) // prepare next camera mask
			{
				if( currentTransition.transitionType == TransitionType.Switch )
				{
					// A Switch transition changes the mask early only for a solid-colour fade with
					// smoothTime above 0.5; with smoothTime 0.3, the change waits until no
					// transition is reported and this camera is current.
					if( currentTransition.fadingStruct.method == FadingMethod.SolidColor && currentTransition.smoothTime > 0.5f ) // do not use component mask if color fade is fading fast
					{
						readyToChangeLayer = true;
					}
				}
				else
				{
					readyToChangeLayer = true;
				}
			}
		}
		
		if( lastTextState != kGlobals.texts )
		{
			ActivateTexts();
			
			lastTextState = kGlobals.texts;
		}
		
	    if( readyToChangeLayer )
	    {
			animTime = animations[ animations.clip.name ].time;
			
			index = GetPhaseIndex( animTime );
		
			if( index > -1 && index < phases.Length && ( index != currentPhase || !cameraEnabled ) )
		    {
				animatedCamera.GetComponent<Camera>().cullingMask = phases[ index ].layerMask;
				
				if( crossfadeManager )
				{
					crossfadeManager.SendMessage( "UpdateFadeTexture" );
				}
				
				if( kGlobals.texts && index != currentPhase )
				{
					ActivateTexts();
				}
				
				nextSound = phases[ index ].sound;

				// A phase with no sound stops the current one, and a different sound stops the old
				// one and starts the new one. When consecutive phases share the same AudioSource,
				// none of these branches runs, so it keeps playing without a restart.
				if( currentSound && !nextSound ) // global decision on play/ stopping audio in regard to component mask
				{
					currentSound.Stop();
					
			        currentSound = null;
				}
				else if( !currentSound || !nextSound || currentSound != nextSound )
			    {
					if( nextSound )
					{
						if( currentSound )
						{
							currentSound.Stop();
						}
						
				        currentSound = nextSound;
						
				        currentSound.Play();
					}
			    }
				
				currentPhase = index;
					
				cameraEnabled = true;
		    }
	    }
		else
		{
			cameraEnabled = false;
		}
	}

	/// <summary>
	/// Returns the first phase whose half-open range [start, end) contains the time. With phases
	/// [0,5) and [5,10), a time of 5 gives 1, 12 gives 1 through the last-phase fallback, and -1 or
	/// a time inside a gap gives -1.
	/// </summary>
	public virtual int GetPhaseIndex( float currentTime )
	{
		int finalIndex = -1;
		
		for( int i = 0; i < phases.Length; i++ )
		{
			if( currentTime >= phases[i].startTime && currentTime < phases[i].endTime )
			{
				finalIndex = i;
				
				break;
			}
			else if( i == phases.Length - 1 && currentTime >= phases[i].endTime ) // select last index if current time overlaps last end time
			{
				finalIndex = i;
			}
		}
		
		return finalIndex;
	}
	
	public virtual void OnCameraChanged( object[] _params )
	{
		kCameraControl fromCamera = _params[0] as kCameraControl;
		kCameraControl toCamera = _params[1] as kCameraControl;
		
		// The mask is reset only when the view moves from this camera to a different one, not when
		// it arrives.
		if( fromCamera.transform == animatedCamera.transform && toCamera.transform != animatedCamera.transform )
		{
			ResetMask();
		}		
	}
}
