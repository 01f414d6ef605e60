/*
 * Keeps several animation-and-sound setups on one component. AnimationList carries each entry's
 * playback options, while AnimationPlayerList holds the shared button textures, layout, fade
 * timing and the array of entries. animationIndex is a plain int starting at 0, and nothing here
 * bounds it against animationList, which begins empty.
 */
using UnityEngine;

/// <summary>
/// A plain serializable class, not a component, so its values live inside the owning
/// AnimationPlayerList's array.
/// </summary>
[System.Serializable]
public class AnimationList
{
	public bool loop = false;
	public float startTime = 0.0f;
	public float endTime = 0.0f;
	public bool adjustSpeedToLongestSound = false;
	public bool autoplay = true;
	public bool autorewind = true;
	public float speed = 1;
	public Animation[] animations = new Animation[0];
	public AudioSource[] sounds = new AudioSource[0];
}

[AddComponentMenu("Accessories/Dummy/AnimationPlayerList")]
[System.Serializable]
public class AnimationPlayerList : MonoBehaviour
{
	[HideInInspector] //removes the additional properties from the Inspector View
	public string additionalProperties;
	
	public AnimationPlayerList()
	{ // Constructor
	}

	public int ID = 0; // aktuelle ID
	public Texture2D downloadingButton; // 128 x 128 transparent image
	public Texture2D playButton; // 128 x 128 transparent image
	public Texture2D pauseButton; // 128 x 128 transparent image
	public bool hideOnPause = false;
	public int animationIndex = 0;
	
	public int left = 10;
	public int top = 10;
	public int width = 400;
	public HorzAlign horzAlign = HorzAlign.Center;
	public VertAlign vertAlign = VertAlign.Bottom;
	public int horzOffset = 10;
	public int vertOffset = 10;
	public float fadeTime = 2.0f;
	public float fadeSpeed = 3.0f;
	public bool showTime = true;
	public AnimationList[] animationList = new AnimationList[0];
}
