using UnityEngine;

[AddComponentMenu("Accessories/Dummy/SoundPlayer")]
[System.Serializable]
public class SoundPlayer : MonoBehaviour
{
	[HideInInspector] //removes the additional properties from the Inspector View
	public string additionalProperties;
	
	public SoundPlayer()
	{ // Constructor
	}

	public int ID = 0; // aktuelle ID
	public Texture2D downloadingButton; // 128 x 128 transparent image
	public Texture2D playButton; // 128 x 128 transparent image
	public Texture2D pauseButton; // 128 x 128 transparent image
	public bool loop = false;
	public float startTime = 0.0f;
	public float endTime = 0.0f;
	public bool hideOnPause = false;
	
	public int left = 10;
	public int top = 10;
	public int width = 400;
	public HorzAlign horzAlign = HorzAlign.Center;
	public VertAlign vertAlign = VertAlign.Bottom;
	public int horzOffset = 10;
	public int vertOffset = 10;
	public float fadeTime = 2.0f;
	public float fadeSpeed = 3.0f;
	
	public bool autoplay = true;
	public bool autorewind = true;
	/// <summary>
	/// This defaults to empty rather than null, so iteration over it on a new component does
	/// nothing.
	/// </summary>
	public AudioSource[] sounds = new AudioSource[0];
}
