using UnityEngine;

[System.Serializable]
public class ExternalAudioLanguageData
{
	public string name;
	public string id;
	public bool active = false;
	public bool available = false;
	public AudioClip clip = null;
	
	public ExternalAudioLanguageData(string _id)
	{
		id = _id;
	}
	
	public ExternalAudioLanguageData(string _id, AudioClip _clip)
	{
		id = _id;
		SetClip(_clip);
	}
	
	public virtual void SetClip(AudioClip _clip)
	{
		// A null clip is ignored, which leaves both clip and available unchanged.
		if (_clip)
		{
			clip = _clip;
			available = true;
		}
	}
	
	public virtual void CreateDummyClip(float _length) // creates an empty clip with the length the soundclip has and a samplingrate of 440. The length in seconds is defined _length
	{
		// The sample count is the length times 440. For example, 2.5 s gives 1100 samples in mono.
		// This method does not set available.
		clip = AudioClip.Create("_dummy_", Mathf.FloorToInt(_length * 440), 1, 440, false);
	}
}
