/*
 * Shows one organ group of a sibling OrganIser at a time, chosen by the phase that the Animation
 * clip's current time falls in. This only happens while the given kAnimationPlayer is enabled and
 * playing the animation at playerIndex. On a phase change it switches every group off and then
 * turns on the group for that phase. When the player is disabled or on another animation,
 * currentPhase returns to -1, so the group is applied again on return.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationOrganGroupChange : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	public AnimationOrganGroupChangeStruct[] phases = new AnimationOrganGroupChangeStruct[0];
	
	public Animation anim;
	
	public kAnimationPlayer player;
	
	public int playerIndex;
	
	private int currentPhase = -1;
	
	private OrganIser organiser;
	
	public virtual void Awake()
	{
		if( !organiser )
		{
			organiser = GetComponent<OrganIser>();
		}
	}
	
	public virtual void Update()
	{
		if( organiser && player.enabled && player.animationIndex == playerIndex )
		{
			float animTime = anim[ anim.clip.name ].time;
			
			int index = GetPhaseIndex( animTime );
		
			if( index > -1 && index != currentPhase )
		    {
				for( int i = 0; i < organiser.organGroups.Length; i++ )
				{
					organiser.SwitchOrgans( i, false );
				}
				
				organiser.SwitchOrgans( phases[ index ].organGroupIndex, true );
				
				currentPhase = index;
		    }
		}
		else
		{
			currentPhase = -1;
		}
	}
	
	/// <summary>
	/// Unlike AnimationLayerChange, there is no fallback past the last end time, so such times give
	/// -1 and leave the groups as they are.
	/// </summary>
	private int GetPhaseIndex( float currentTime )
	{
		int finalIndex = -1;
		
		for( int i = 0; i < phases.Length; i++ )
		{
			if( currentTime >= phases[i].startTime && currentTime < phases[i].endTime )
			{
				finalIndex = i;
				
				break;
			}
		}

		return finalIndex;
	}
}
