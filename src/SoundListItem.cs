/*
 * Holds a serializable list of AudioSources with shared playback flags and a startTime/endTime
 * span, plus the helpers a player uses on them. It can stop and rewind every source, clear the
 * span and seek the sources to its start, find the source with the longest clip, and report
 * whether any source has a clip.
 */
using System;

[System.Serializable]
public class SoundListItem
{		
	public string						id							= "";	
	
	public bool							autoplay					= true;	
	public bool							autorewind					= true;	
	
	public bool							loop						= false;	
	
	public float 						startTime					= 0.0f;
	public float 						endTime						= 0.0f;
			
	public UnityEngine.AudioSource[]	sounds						= new UnityEngine.AudioSource[0];
	
	[UnityEngine.HideInInspector]
	public UnityEngine.AudioSource		longestSound;
		 
	#region Custom Methods

	/// <summary>
	/// Sources that are missing or have no clip are skipped.
	/// </summary>
	public virtual void ResetSound( UnityEngine.AudioSource sound )
	{		
		if ( sound && sound.clip )
		{
          	sound.time										= 0.0f;
            sound.Stop										();
		}
	}
	
	public virtual void ResetSounds()
    {
        for (int i = 0; i < sounds.Length; i++)
        {
			ResetSound( sounds[i] );
        }
    }	
	
	/// <summary>
	/// The span is cleared before SetSoundsStartTime runs, so every source ends up at time 0.
	/// </summary>
	public virtual void ResetItem()
    {        		
    	ResetSounds();			
			
        startTime 										= 0.0f;
        endTime											= 0.0f;
				
		SetSoundsStartTime();
    }
		
	public virtual void SetSoundsStartTime()
	{
        for (int i = 0; i < sounds.Length; i++)
        {
            UnityEngine.AudioSource sound               = sounds[i];
                        
			if ( sound && sound.clip )
			{				
				sound.time									= startTime;
			}
        }
	}
	
	/// <summary>
	/// Sources with no clip, or with a clip named _dummy_, are ignored. Ties keep the earlier
	/// source, and the method returns null when no source qualifies.
	/// </summary>
	public virtual UnityEngine.AudioSource GetLongestSound()
	{
		UnityEngine.AudioSource longest		= null;
		
		for ( int i = 0; i < sounds.Length; i++)
		{
			UnityEngine.AudioSource s		= sounds[i];

			if ( s && s.clip && s.clip.name != "_dummy_" )
			{
				if ( !longest || 
					( longest && longest.clip && s.clip.length > longest.clip.length ) )
				{
					longest = s;
				}
			}
		}
		
		return longest;
	}
	
	public virtual bool HasSoundAttached()
	{
		bool hasSound = false;
		
		for ( int i = 0; i < sounds.Length; i++)
		{
			if ( sounds[i] && sounds[i].clip )
			{
				hasSound = true;
				break;
			}
		}
		
		return hasSound;
	}
	#endregion
}
