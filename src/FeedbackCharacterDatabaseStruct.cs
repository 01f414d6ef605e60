/*
 * One queued character's camera, animation, clips and sounds, copied onto FeedbackCharacterQueue's
 * inherited fields when that character is set up.
 */
using UnityEngine;

[System.Serializable]
public class FeedbackCharacterDatabaseStruct
{
	public string name;
	public kCameraControl characterCamera;
	public Animation animatingObject;
	public AnimationClip idleClip;
	public AnimationClip defaultClip;
	public AnimationClip rightClip;
	public AnimationClip wrongClip;
	public AnimationClip perfectClip;
	public AnimationClip verybadClip;
	public AudioSource rightSound;
	public AudioSource wrongSound;
}
