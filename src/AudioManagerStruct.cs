/*
 * Serializable data holders for an audio manager: sound groups with layer masks, objects,
 * background sounds and volume arrays, a random-interval player, and a debug entry that labels a
 * source with its volume ratio. AudioManagerRandomPlayStruct builds its label from its sounds and
 * delay range. Each UpdateRandomPlay call plays all its sounds once Time.time passes a randomly
 * drawn start time, then draws the next one. UpdateVolume uses the same sound index on sounds,
 * currentSoundVolumes and originalSoundVolumes.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class AudioManagerObjectRendererStruct
{
	[FormerlySerializedAs("object")]
	public GameObject gameObject;
	
	public Renderer[] renderers = new Renderer[0];
}

[Serializable]
public class AudioManagerRandomPlayStruct
{
	public string name;
	
	public float randomDelayMinimum;
	
	public float randomDelayMaximum;
	
	public AudioSource[] sounds = new AudioSource[0];
	
	[HideInInspector]
	public float startTime;
	
	public virtual void SetupRandomPlay()
	{
		name = "";
			
		for( int i = 0; i < sounds.Length; i++ )
		{
			name += sounds[i].name;
			
			if( i < sounds.Length - 1 )
			{
				name += " ";
			}
		}
		
		// With sounds named A and B and delays of 2 and 5, the label becomes "A B ~ (2 - 5)".
		name += " ~ (" + randomDelayMinimum + " - " + randomDelayMaximum + ")";
	}
	
	public virtual void UpdateRandomPlay()
	{
		// A startTime of exactly 0 marks "not yet scheduled", so the first call only schedules and
		// plays nothing.
		if( startTime == 0f ) // first time
		{
			GetNextStartTime();
		}
		else
		{
			if( Time.time > startTime )
			{
				for( int i = 0; i < sounds.Length; i++ )
				{
					sounds[i].Play();
				}
				
				GetNextStartTime();
			}
		}
	}
	
	public virtual void GetNextStartTime()
	{
		// The float Range includes both ends; with delays of 2 and 5 at Time.time 10, the next
		// play falls between 12 and 15.
		startTime = Time.time + UnityEngine.Random.Range( randomDelayMinimum, randomDelayMaximum );
	}
}

[Serializable]
public class AudioManagerStruct
{
	[HideInInspector]
	public string name;
	
	public AudioSource[] sounds = new AudioSource[0];
	
	/// <summary>
	/// Starts with one element holding the default mask value, unlike the other arrays, which start
	/// empty.
	/// </summary>
	public LayerMask[] layerMasks = new LayerMask[1];
	
	public GameObject[] objects = new GameObject[0];
	
	public AudioManagerBackgroundStruct[] backgroundSounds = new AudioManagerBackgroundStruct[0];
	
	[HideInInspector]
	public AudioManagerObjectRendererStruct[] objectRenderers = new AudioManagerObjectRendererStruct[0];
	
	[HideInInspector]
	public bool[] objectStates = new bool[0];
	
	[HideInInspector]
	public int playerIndex = -1;
	
	[HideInInspector]
	public bool isSoundAudibleByLayerMask;
	
	[HideInInspector]
	public bool isSoundAudibleByObject = true;
	
	[HideInInspector]
	public float[] currentSoundVolumes = new float[0];
	
	[HideInInspector]
	public float[] fromSoundVolumes = new float[0];
	
	[HideInInspector]
	public float[] desiredSoundVolumes = new float[0];
	
	[HideInInspector]
	public float[] originalSoundVolumes = new float[0];
	
	[HideInInspector]
	public AudioManagerAppliedScalesStruct[] appliedScales = new AudioManagerAppliedScalesStruct[0];
	
	[HideInInspector]
	public float soundFadeSpeed = 1f;
	
	/// <summary>
	/// Sets the source's volume from currentSoundVolumes and only stores value as the new original;
	/// an index past the sounds array or a missing source changes nothing.
	/// </summary>
	public virtual void UpdateVolume( int soundIndex, float value ) // dont call too often
	{
		if( sounds.Length > soundIndex && sounds[soundIndex] )
		{
			sounds[soundIndex].volume = currentSoundVolumes[soundIndex];
			
			originalSoundVolumes[soundIndex] = value;
		}
	}
}

[Serializable]
public class AudioManagerAppliedScalesStruct
{
	public float[] values = new float[0];
	
	public int[] foregroundGroupIndexes = new int[0];
}


[Serializable]
public class AudioManagerBackgroundStruct
{
	public AudioSource[] sounds = new AudioSource[0];

	[Range( 0, 1 )]
	public float volumeScale = 1;

	[HideInInspector]
	public float appliedVolumeScale = 1f;
}

[Serializable]
public class AudioManagerDebugData // class allows us to come around foldout problems
{
	[HideInInspector]
	public string name = "";
	
	public AudioSource audio;

	public float originalSoundVolume;
	
	public float volumeScale;
	
	public AudioManagerDebugData( AudioSource _audio, float _originalSoundVolume )
	{
		name = "";
		
		audio = _audio;
		
		originalSoundVolume = _originalSoundVolume;
	}
	
	public virtual void Update()
	{
		float roundValue = 0.01f;
		
		// Rounds the ratio of current to original volume to two decimals, so a volume of 0.4 over
		// an original of 0.8 gives 0.5.
		volumeScale = Mathf.Round( audio.volume / originalSoundVolume / roundValue ) * roundValue;
		
		string str = "" + volumeScale;
		
		// Pads short results so the label reads like "[0.50] - name" or "[1.00] - name" instead of
		// "0.5" or "1".
		if( str.Length == 1 )
		{
			str += ".00";
		}
		else if( str.Length == 2 )
		{
			str += "00";
		}
		else if( str.Length == 3 )
		{
			str += "0";
		}
			
		name = "[" + str + "] - " + audio.name;
	}
}
