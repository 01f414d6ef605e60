/*
 * On Awake, optionally gives each listed Animation's default clip a random speed, then sets its
 * start time by the randomizeTime mode. The clip's name selects the AnimationState, so each entry
 * needs a clip.
 */
using UnityEngine;

[System.Serializable]
public class SetRandomAnimationSpeedAndTime : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	public Animation[] animations = new Animation[0];
	public bool randomizeSpeed = true;
	public float speedFrom = 0.9f;
	public float speedTo = 1.1f;
	public RandomAnimationTime randomizeTime = RandomAnimationTime.Normalized;
	public float timeFrom = 0.0f;
	public float timeTo = 0.5f;
	
	public virtual void Awake()
	{
		for(int i = 0; i < animations.Length; i++)
		{
			if(randomizeSpeed)
				animations[i][animations[i].clip.name].speed = Random.Range(speedFrom, speedTo);
			
			switch(randomizeTime)
			{
			// Leaves the clip's start time as it is.
			case RandomAnimationTime.None:
				break;
			// Here timeFrom and timeTo are fractions of the clip length: a 4-second clip with 0
			// and 0.5 starts between 0 and 2 seconds.
			case RandomAnimationTime.Normalized:
				animations[i][animations[i].clip.name].time = Random.Range(animations[i][animations[i].clip.name].length * timeFrom, animations[i][animations[i].clip.name].length * timeTo);
				break;
			// Here the range is used directly as seconds, whatever the clip's length.
			case RandomAnimationTime.Seconds:
				animations[i][animations[i].clip.name].time = Random.Range(timeFrom, timeTo);
				break;
			}
		}
	}
}
