/*
 * Blends an Animation linearly from its current default clip to a new clip over a set duration.
 * The constructor records both clip names, the start and end times, and the starting weights. Each
 * UpdateCrossFade call moves weight from the old clip to the new one until the end time passes. It
 * then makes the new clip the default and sets done.
 */
using UnityEngine;

[System.Serializable]
public class AnimationCrossFadeData
{	
	public Animation anim;
	public AnimationClip clip;
	public string clipFrom;
	public string clipTo;
	public float transitionStart;
	public float transitionEnd;
	public bool done;
	public float transitionProgress;

	public AnimationCrossFadeData( Animation _anim, AnimationClip _clip, float _transitionDuration )
	{
		this.anim = _anim;
		this.clip = _clip;
		
		this.clipFrom = this.anim.clip.name;
		this.clipTo = this.clip.name;
		this.transitionStart = Time.time;
		this.transitionEnd = this.transitionStart + _transitionDuration;

		this.anim[ this.clipFrom ].enabled = true;
		this.anim[ this.clipFrom ].weight = 1;

		this.anim[ this.clipTo ].enabled = true;
		this.anim[ this.clipTo ].weight = 0;

		this.done = false;
	}

	public virtual void UpdateCrossFade()
	{
		// A zero duration makes transitionEnd equal transitionStart, so the first update goes
		// straight to the final branch and the division below is never reached.
		if( this.anim && this.transitionEnd > Time.time )
		{
			// Linear progress in 0..1, e.g. start 2.0, end 3.0, now 2.25 gives 0.25, so the old
			// clip weighs 0.75 and the new one 0.25.
			this.transitionProgress = ( Time.time - this.transitionStart ) / ( this.transitionEnd - this.transitionStart );
			
			this.anim[ this.clipFrom ].weight = 1 - this.transitionProgress;
			this.anim[ this.clipTo ].weight = this.transitionProgress;
		}
		else
		{
			this.anim[ this.clipFrom ].enabled = false;
			this.anim[ this.clipFrom ].weight = 0;
			
			this.anim[ this.clipTo ].weight = 1;
			this.anim.clip = this.clip;
			this.anim[ this.clipTo ].enabled = true;

			this.done = true;
		}
	}
}
