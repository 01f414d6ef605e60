/*
 * Holds the inspector-editable settings of a player for a set of animations and audio sources.
 * These cover button textures, looping and time range, on-screen placement and fading, and
 * autoplay and speed. The class has no methods of its own, so the field initializers set the
 * values a newly added component starts with.
 */
using UnityEngine;

[AddComponentMenu("Accessories/Dummy/AnimationPlayer")]
[System.Serializable]
public class AnimationPlayer : MonoBehaviour
{
	/// <summary>
	/// HideInInspector only hides the field; Unity still serializes this public string.
	/// </summary>
	[HideInInspector] //removes the additional properties from the Inspector View
	public string additionalProperties;
	
	public AnimationPlayer()
	{ // Constructor
	}

	public int ID = 0; // aktuelle ID
	public Texture2D downloadingButton; // 128 x 128 transparent image
	public Texture2D playButton; // 128 x 128 transparent image
	public Texture2D pauseButton; // 128 x 128 transparent image
	public bool loop = false;
	public float startTime = 0.0f;
	public float endTime = 0.0f;
	public bool adjustSpeedToLongestSound = false;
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
	public float speed = 1;
	public bool showTime = true;
	public Animation[] animations = new Animation[0];
	public AudioSource[] sounds = new AudioSource[0];
}
