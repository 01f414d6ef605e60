/*
 * Stops a set of animations while a hint is shown and restores their speeds when it is hidden.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class HintEventHandler : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public Animation[] animations = new Animation[0];

	private float[] animationSpeeds = new float[0];
	private bool pausedByHint = false;

	public virtual void Awake()
	{
		animationSpeeds = new float[0];
		int i = 0;
		while (i < animations.Length)
		{
			// Saves each animation's current clip speed at the same index as animations, so
			// ContinueAnimations works even before any pause.
			animationSpeeds = animationSpeeds.Concat<float>(new float[]{animations[i][animations[i].clip.name].speed}).ToArray();
			i++;
		}
	}

	// Methods
	public virtual void ContinueAnimations()
	{
		int i = 0;
		while (i < animations.Length)
		{
			animations[i][animations[i].clip.name].speed = animationSpeeds[i];
			i++;
		}
	}
	
	public virtual void PauseAnimations()
	{
		int i = 0;
		while (i < animations.Length)
		{
			animationSpeeds[i] = animations[i][animations[i].clip.name].speed;
			animations[i][animations[i].clip.name].speed = 0;
			i++;
		}
	}

	// Events
	public virtual void OnHintShow(object[] _params)
	{
		// Without this flag, a second show would save the speeds that are already zero, and hiding
		// the hint would leave the animations stopped.
		if (!pausedByHint)
		{
			PauseAnimations();
			pausedByHint = true;
		}
	}

	public virtual void OnHintHide(object[] _params)
	{
		if (pausedByHint)
		{
			ContinueAnimations();
			pausedByHint = false;
		}
	}
}
