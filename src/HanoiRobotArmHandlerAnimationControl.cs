/*
 * Holds the blend state that poses the robot arm by sampling animation clips. inAndOut drives the
 * intro and outro clips and armReady, armReady fades the off clip against the rod clips, turnState
 * crossfades the three rod clips and heightState sets their clip time. Update must be called with
 * the handler to apply these values.
 */
using System;
using UnityEngine;

[System.Serializable]
public class HanoiRobotArmHandlerAnimationControl
{
	public Animation[] inAndOutAnimations = new Animation[0];
	[RangeAttribute(0.0f, 1.0f)]
	public float armReadyQueue = 0.0f;
	[RangeAttribute(0.0f, 1.0f)]
	public float armReadyInAndOut = 0.0f;
	[RangeAttribute(0.0f, 1.0f)]
	public float armReady = 0.0f;
	[RangeAttribute(0.0f, 1.0f)]
	public float heightState = 0.0f;
	[RangeAttribute(0.0f, 2.0f)]
	public float turnStateQueue = 0.0f;
	[RangeAttribute(0.0f, 2.0f)]
	public float turnStateInAndOut = 0.0f;
	[RangeAttribute(0.0f, 2.0f)]
	public float turnState = 0.0f;
	[RangeAttribute(0.0f, 2.0f)]
	public float inAndOut = 0.0f;
	
	public bool startIntro = false;
	public bool startOutro = false;
	
	/// <summary>
	/// Records the value under its source for inspection, but armReady itself always takes the
	/// latest value whatever the source.
	/// </summary>
	public virtual void SetArmReady(float _armReady, HanoiRobotArmHandlerAnimationControlSetSource source)
	{
		if(source==HanoiRobotArmHandlerAnimationControlSetSource.Queue)
			armReadyQueue=_armReady;
		else if(source==HanoiRobotArmHandlerAnimationControlSetSource.InAndOut)
			armReadyInAndOut=_armReady;
		
		armReady=_armReady;
	}
	
	public virtual void SetTurnState(float _turnState, HanoiRobotArmHandlerAnimationControlSetSource source)
	{
		if(source==HanoiRobotArmHandlerAnimationControlSetSource.Queue)
			turnStateQueue=_turnState;
		else if(source==HanoiRobotArmHandlerAnimationControlSetSource.InAndOut)
			turnStateInAndOut=_turnState;
		
		turnState=_turnState;
	}
	
	public virtual void SetArmReady(float _armReady)
	{
		SetArmReady(_armReady, HanoiRobotArmHandlerAnimationControlSetSource.Queue);
	}
	public virtual float GetArmReady() {return(armReady);}
	
	public virtual void SetTurnState(float _turnState)
	{
		SetTurnState(_turnState, HanoiRobotArmHandlerAnimationControlSetSource.Queue);
	}
	
	/// <summary>
	/// Caps the rod clip weights at armReady once the handler has an off clip; it stays 1.0
	/// otherwise.
	/// </summary>
	private float maxWeight = 1.0f;
	
	/// <summary>
	/// armReady is reassigned from inAndOut on every call, so a value set through the Queue source
	/// is overwritten here. It rises from 0 to 1 as inAndOut goes 0 to 1 and falls back to 0 toward
	/// 2; for example, 1.5 gives 0.5.
	/// </summary>
	public virtual void Update(HanoiRobotArmHandler handler)
	{
		// Update the in and out animation if there is one
		for(int i=0; i<inAndOutAnimations.Length; i++)
		{
			inAndOutAnimations[i][inAndOutAnimations[i].clip.name].enabled = true;
			inAndOutAnimations[i][inAndOutAnimations[i].clip.name].weight = 1.0f;
			inAndOutAnimations[i][inAndOutAnimations[i].clip.name].speed = 0.0f;
			// inAndOut from 0 to 2 maps onto the whole clip: 0 is the start, 1 the middle and 2
			// the end.
			inAndOutAnimations[i][inAndOutAnimations[i].clip.name].time = inAndOutAnimations[i][inAndOutAnimations[i].clip.name].length * inAndOut * 0.5f;
		}
		
		// Update the arm ready value depending on the value of inAndOut
		if(inAndOut<1.0f)
			SetArmReady(inAndOut, HanoiRobotArmHandlerAnimationControlSetSource.InAndOut);
		else
			SetArmReady(2.0f-inAndOut, HanoiRobotArmHandlerAnimationControlSetSource.InAndOut);
		
		
		// Update the arm ready (hourglasses) animation
		if(handler!=null)
		{
			if(handler.robotAnimation!=null)
			{
				// Update the off animation
				if(handler.offAnimationClip!=null)
				{
					handler.robotAnimation[handler.offAnimationClip.name].enabled = true;
					handler.robotAnimation[handler.offAnimationClip.name].speed = 0.0f;
					// The off clip weight and the rod clip cap are complementary: armReady 0.25
					// gives the off clip 0.75 and caps each rod clip at 0.25.
					handler.robotAnimation[handler.offAnimationClip.name].weight=1.0f - armReady;
					maxWeight = armReady;
				}
				
				if(handler.rodFrom.clip!=null)
				{
					handler.robotAnimation[handler.rodFrom.clip.name].enabled = true;
					handler.robotAnimation[handler.rodFrom.clip.name].speed = 0.0f;
					// For turnState 0 to 1 the from and temp clips crossfade; 0.3 with armReady 1
					// gives from 0.7 and temp 0.3. Above 1 the from weight is left as the rodTo
					// block sets it.
					if(turnState<=1.0f)
					{
						handler.robotAnimation[handler.rodFrom.clip.name].weight=Mathf.Min(maxWeight, 1.0f - turnState);
					}
					// heightState is used directly as the sampled time in seconds for every rod
					// clip.
					handler.robotAnimation[handler.rodFrom.clip.name].time = heightState;
				}
				
				if(handler.rodTemp.clip!=null)
				{
					handler.robotAnimation[handler.rodTemp.clip.name].enabled = true;
					handler.robotAnimation[handler.rodTemp.clip.name].speed = 0.0f;
					if(turnState<=1.0f)
					{
						handler.robotAnimation[handler.rodTemp.clip.name].weight=Mathf.Min(maxWeight, turnState);
						// The rodTo weight, when it has a clip, is cleared here during the
						// first half.
						if(handler.rodTo.clip!=null)
							handler.robotAnimation[handler.rodTo.clip.name].weight=0.0f;
					}
					// In the second half the temp weight falls as 2 - turnState without the
					// maxWeight cap, so 1.5 gives 0.5 while the to clip rises to 0.5.
					if(turnState>1.0f)
					{
						handler.robotAnimation[handler.rodTemp.clip.name].weight=2.0f - turnState;
					}
					handler.robotAnimation[handler.rodTemp.clip.name].time = heightState;
				}
				
				if(handler.rodTo.clip!=null)
				{
					handler.robotAnimation[handler.rodTo.clip.name].enabled = true;
					handler.robotAnimation[handler.rodTo.clip.name].speed = 0.0f;
					if(turnState>=1.0f)
					{
						handler.robotAnimation[handler.rodTo.clip.name].weight=Mathf.Min(maxWeight, turnState - 1.0f);
						if(handler.rodFrom.clip!=null)
							handler.robotAnimation[handler.rodFrom.clip.name].weight=0.0f;
					}
					handler.robotAnimation[handler.rodTo.clip.name].time = heightState;
				}
			}
		}
	}
}
