/*
 * On Awake, gives each listed Animation's default clip a random speed between speedFrom and
 * speedTo and a random start time in the first half of the clip.
 */
using UnityEngine;

[System.Serializable]
public class SetRandomAnimationSpeed : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	public Animation[] animations = new Animation[0];
	public float speedFrom = 0.9f;
	public float speedTo = 1.1f;
	
	public virtual void Awake()
	{
		for(int i = 0; i < animations.Length; i++)
		{
			animations[i][animations[i].clip.name].speed = Random.Range(speedFrom, speedTo);
			// Example: a 2-second clip starts somewhere between 0 and 1 second. Each entry needs a
			// clip assigned, because the clip's name selects the AnimationState.
			animations[i][animations[i].clip.name].time = Random.Range(0, animations[i][animations[i].clip.name].length*0.5f);
		}
	}
}
