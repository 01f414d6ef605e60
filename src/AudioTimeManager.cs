using System;

[System.Serializable]
public class AudioTimeManager : UnityEngine.MonoBehaviour
{
	[UnityEngine.HideInInspector]
	public string additionalProperties;
	public AudioTimeManagerData[] data = new AudioTimeManagerData[0];
	public AudioTimeManagerDebug debug = new AudioTimeManagerDebug();
	private float frequency = 1000;
	public float length;
	public kAnimationPlayer player;
	public int animationIndex;
	public UnityEngine.Animation referenceAnimation;
	private int sampleRate;
	private int position;
	
	public virtual void  Awake ()
	{
		int dataIndex = 0;
		
		if(!GetComponent<UnityEngine.AudioSource>())
			gameObject.AddComponent<UnityEngine.AudioSource>();
		
		// A silent clip sized length * frequency samples keeps the source's time advancing; e.g.
		// length 12 at 1000 Hz gives 12000 samples.
		UnityEngine.AudioClip clip = UnityEngine.AudioClip.Create("dummy", UnityEngine.Mathf.FloorToInt(length * frequency), 1, UnityEngine.Mathf.FloorToInt(frequency), false, OnAudioRead, OnAudioSetPosition);
		
		sampleRate = UnityEngine.AudioSettings.outputSampleRate;
		
		GetComponent<UnityEngine.AudioSource>().clip = clip;
		
	
		for(dataIndex = 0; dataIndex < data.Length; dataIndex ++)
		{
			if(data[dataIndex].audio)
			{
				// Whichever of length or endTime is set derives the other; when neither is set the
				// clip's own length is used.
				if(data[dataIndex].length > 0 || data[dataIndex].endTime > 0) 
				{
					if(data[dataIndex].length <= 0 && data[dataIndex].endTime > 0) 
						data[dataIndex].length = data[dataIndex].endTime - data[dataIndex].startTime;
					
					if(data[dataIndex].endTime <= 0 && data[dataIndex].length> 0) 
						data[dataIndex].endTime = data[dataIndex].startTime + data[dataIndex].length;
				}
				else
				{
					data[dataIndex].length = data[dataIndex].audio.clip.length;
					data[dataIndex].endTime = data[dataIndex].startTime + data[dataIndex].audio.clip.length;
				}
			}
		}
	}
	
	public virtual void  OnAudioRead ( float[]  data)
	{
		int i = 0;
		
		for(i = 0; i < data.Length; i++)
		{
			data[i] = 0;
			position ++;
		}
	}
	
	public virtual void  OnAudioSetPosition ( int  newPosition)
	{
		position = newPosition;
	}
	
	public virtual bool  IsBeingPlayed ()
	{
		// With no player the sounds always follow; otherwise only while that player is enabled, on
		// this animationIndex and not closing.
		return !player || (player && player.enabled) && player.animationIndex == animationIndex && !player.IsClosing();
	}
	
	public virtual void  Update ()
	{
		int i = 0;
		float globalTime = GetComponent<UnityEngine.AudioSource>().time;
		
		// The reference animation's clip time, when present, replaces the silent source's time as
		// the timeline.
		if(referenceAnimation && referenceAnimation.clip)
			globalTime = referenceAnimation[referenceAnimation.clip.name].time;
		
		if(GetComponent<UnityEngine.AudioSource>() && GetComponent<UnityEngine.AudioSource>().clip)
		{
			debug.length = GetComponent<UnityEngine.AudioSource>().clip.length;
			debug.isPlaying = GetComponent<UnityEngine.AudioSource>().isPlaying;
			debug.time = globalTime;
		
			if(debug.doPlay) { GetComponent<UnityEngine.AudioSource>().Play();  debug.doPlay = false; }
		}
		
		for(i = 0; i < data.Length; i++)
		{
			if(IsBeingPlayed())
			{
				if(GetComponent<UnityEngine.AudioSource>().isPlaying)
				{
					if(data[i].startTime < globalTime && data[i].endTime > globalTime)
					{
						if(!data[i].audio.isPlaying)
						{
							data[i].audio.Play();
						}
						
						// Pitch stretches the clip to fill its slot; e.g. a 4 s clip over a 2 s
						// slot plays at pitch 2.
						data[i].audio.pitch = data[i].audio.clip.length / data[i].length;
						data[i].pitch = data[i].audio.pitch;
						
						// Offset into the slot scaled by pitch and wrapped to the clip length, so
						// seeking every frame keeps the sound in step.
						float playTime = (globalTime - data[i].startTime) * data[i].audio.pitch % data[i].audio.clip.length;
						
						if(data[i].audio.loop)
							data[i].audio.time = UnityEngine.Mathf.Repeat(playTime, data[i].audio.clip.length);
						else
							data[i].audio.time = playTime;
					}
					else if(data[i].audio.isPlaying)
					{
						data[i].audio.Stop();
					}
				}
				else
				{
					// Stops every clip whenever the silent source itself is not playing.
					data[i].audio.Stop();
				}	
			}
			
			if(data[i].audio && data[i].audio.clip)
			{
				data[i].debug.length = data[i].audio.clip.length;
				data[i].debug.isPlaying = data[i].audio.isPlaying;
				data[i].debug.time = data[i].audio.time;
			
				if(data[i].debug.doPlay) { data[i].audio.Play();  data[i].debug.doPlay = false; }
			}
		}
	}
}
