using System;
using UnityEngine;

[Serializable]
public class AnimationFreezeHandler : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	public Animation[] animations;
	
	public GameObject[] particleParents;
	
	private float[] animationSpeeds = new float[0];
	
	private bool frozen = false;
	
	public AnimationFreezeMode mode = AnimationFreezeMode.Hint;
	
	/// <summary>
	/// The saved speeds are sized once here, so the animations array should keep its length after
	/// Awake.
	/// </summary>
	public virtual void Awake()
	{
		animationSpeeds = new float[ animations.Length ];
	}
	
	/// <summary>
	/// In Hint mode, saves each clip's speed, sets it to zero, and stops every child particle
	/// system, unless they are frozen already.
	/// </summary>
	public virtual void OnHintShow( object[] _params )
	{
		object _transform = _params[0];

		if( mode == AnimationFreezeMode.Hint && !frozen )
		{
			frozen = true;
			
			for( int i = 0; i < animations.Length; i++ )
			{
				animationSpeeds[ i ] = animations[ i ][ animations[ i ].clip.name ].speed;
				
				animations[ i ][ animations[ i ].clip.name ].speed = 0;
			}
			
			for( int i = 0; i < particleParents.Length; i++ )
			{
				foreach( ParticleSystem particleSystem in particleParents[ i ].GetComponentsInChildren<ParticleSystem>() )
				{
					particleSystem.Stop();
				}
			}
		}
	}
	
	/// <summary>
	/// Restores the speeds saved when the animations were frozen.
	/// </summary>
	public virtual void OnHintHide( object[] _params )
	{
		object _transform = _params[0];

		if( mode == AnimationFreezeMode.Hint && frozen )
		{
			frozen = false;
			
			for( int i = 0; i < animations.Length; i++ )
			{
				animations[ i ][ animations[ i ].clip.name ].speed = animationSpeeds[ i ];
			}
			
			for( int i = 0; i < particleParents.Length; i++ )
			{
				foreach( ParticleSystem particleSystem in particleParents[ i ].GetComponentsInChildren<ParticleSystem>() )
				{
					particleSystem.Play();
				}
			}
		}
	}
}
