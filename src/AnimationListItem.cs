/*
 * Groups legacy Animation components and AudioSources into one serializable item that can be reset
 * together and searched for its longest clip. ResetItem runs the steps in order: rewind and freeze
 * each animation, stop each sound, apply startTime to both, then turn a zero speed back into 1.
 * GetLongestAnimation and GetLongestSound skip entries that are null or have no clip.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AnimationListItem {

	public string id="";
	public bool autoplay = true;				// autoplay on run/resume/reset
	public bool autorewind = true;			// rewind at end of playback
	public bool loop = false;					// animation plays repeatedly
	public float speed = 1f;					// speed multiplier, change at runtime
	public float startTime = 0;				// set initial animation position if set
	public float endTime = 0;					// force end time to let longest animations end early
	public bool adjustSpeedToLongestSound = false; // adjust speed of animations to sound length
	public Animation[] animations = new Animation[0];
	public AudioSource[] sounds = new AudioSource[0];

	[HideInInspector]
	public Animation	longestAnimation;
	
	/// <summary>
	/// Time and speed are set to 0 before Play, so the clip is active but held on its first frame.
	/// Default and Once wrap modes become ClampForever so the state holds its last frame instead of
	/// ending. AlwaysAnimate keeps it sampled even when off screen.
	/// </summary>
	public virtual void ResetAnimation(Animation anim){
		if(anim != null && anim.clip != null){
			anim.cullingType = AnimationCullingType.AlwaysAnimate;
			AnimationState animstate = anim[anim.clip.name];
			if (animstate != null) {
				animstate.time = 0;
				animstate.speed = 0;
				if(animstate.wrapMode == WrapMode.Default || animstate.wrapMode == WrapMode.Once ){
					animstate.wrapMode = WrapMode.ClampForever;
				}
			}
			anim.Play();
		}
	}
	public virtual void ResetAnimations(){
		for (int i = 0; i < animations.Length; i++) {
			ResetAnimation(animations[i]);
		}
	}
	
	public virtual void ResetSound(AudioSource sound){
		if (sound && sound.clip){
			sound.time = 0;
			sound.Stop();
		}
	}
	public virtual void ResetSounds(){
		for (int i = 0; i < sounds.Length; i++) {
			ResetSound(sounds[i]);
		}
	}
	/// <summary>
	/// The reset steps zero every time, so the start times must be applied after them to take
	/// effect.
	/// </summary>
	public virtual void ResetItem(){
		ResetAnimations();
		ResetSounds();
		SetAnimationsStartTime();
		SetSoundsStartTime();
		if(speed==0)speed=1f;
	}
	public virtual void SetAnimationsStartTime(){
		for (int i = 0; i < animations.Length; i++) {
			Animation anim = animations[i];
			if ((anim != null) && (anim.clip != null) && (anim[anim.clip.name] != null)) {
				anim[anim.clip.name].time = startTime;
			}
		}
	}
	public virtual void SetSoundsStartTime(){
		for (int i = 0; i < sounds.Length; i++) {
			AudioSource sound = sounds[i];
			if (sound && sound.clip){
				sound.time = startTime;
			}
		}
	}
	public virtual Animation GetLongestAnimation(){
		Animation returnAnim = null;
		for (int i = 0; i < animations.Length; i++) {
			Animation anim = animations[i];
			if(anim && anim.clip ){
				if(returnAnim){
					// States are looked up by clip name and only a strictly longer length replaces
					// the current pick, so on a tie the earlier entry is kept.
					if((returnAnim[returnAnim.clip.name].length < anim[anim.clip.name].length )){
						returnAnim = anim;
					}
				}else{
					returnAnim = anim;
				}
			}
		}
		return returnAnim;
	}
	public virtual AudioSource GetLongestSound(){
		AudioSource returnSound = null;
		for (int i = 0; i < sounds.Length; i++) {
			AudioSource sound = sounds[i];
			// A clip named "_dummy_" is never chosen, and as with animations a tie keeps the
			// earlier sound.
			if (sound && sound.clip && sound.clip.name!="_dummy_"){
				if(!returnSound || (returnSound && returnSound.clip && sound.clip.length > returnSound.clip.length)){
					returnSound = sound;
				}
			}
		}
		return returnSound;
	}

	/// <summary>
	/// Stops at the first entry with both a component and a clip; an empty array returns false.
	/// </summary>
	public virtual bool HasAnimationAttached(){
		bool returnValue = false;
		for (int i = 0; i < animations.Length; i++) {
			if (animations[i] && animations[i].clip){
				returnValue = true;
				break;
			}
		}
		return returnValue;
	}
}
