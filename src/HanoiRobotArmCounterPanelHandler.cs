/*
 * Each Update, including in the editor, turns displayedNumber into four digit values. It then
 * drives up to four digit animations by easing each clip's time toward its digit, so a clip time
 * of N seconds shows the digit N.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[System.Serializable]
public class HanoiRobotArmCounterPanelHandler : MonoBehaviour
{
	public HanoiRobotArmCounterPanelHandlerType type = HanoiRobotArmCounterPanelHandlerType.Progress;
	
	public HanoiRobotArmStartPanelHandler hanoiRobotArmStartPanelHandler = null;
	public HanoiRobotArmHandler hanoiRobotArmHandler = null;
	
	public int displayedNumber = 0;
	
	public int[] digits = new int[4];
	
	public float digitSpeed = 1.0f;
	
	public Animation counterDigit1 = null;
	public Animation counterDigit2 = null;
	public Animation counterDigit3 = null;
	public Animation counterDigit4 = null;
	
	/// <summary>
	/// The additional properties.
	/// </summary>
	[HideInInspector]
	public string additionalProperties = null;
	
	string stepIndexString = "";
	
	public virtual void UpdateStepIndex()
	{
		int c = 0;
		
		// The loop below reads one string character per array slot, and the four digit animations
		// read slots 0 to 3, so the array is forced back to length four.
		if(digits.Length!=4)
		{
			digits = new int[4];
		}
		
		stepIndexString = "" + displayedNumber;
		// The number is zero-padded to four characters; for example, 42 becomes "0042" and yields
		// digits 0, 0, 4, 2.
		if(displayedNumber<10)
			stepIndexString = "000" + stepIndexString;
		else if(displayedNumber<100)
			stepIndexString = "00" + stepIndexString;
		else if(displayedNumber<1000)
			stepIndexString = "0" + stepIndexString;
		
		for(c=0; c<digits.Length; c++)
		{
			digits[c] = Convert.ToInt32(Char.GetNumericValue(stepIndexString[c]));
		}
		
		UpdateDigitAnimation(counterDigit1, 0);
		UpdateDigitAnimation(counterDigit2, 1);
		UpdateDigitAnimation(counterDigit3, 2);
		UpdateDigitAnimation(counterDigit4, 3);
	}
	
	public virtual void UpdateDigitAnimation(Animation digitAnimation, int digitIndex)
	{
		if(digitAnimation!=null)
		{
			digitAnimation[digitAnimation.clip.name].enabled = true;
			digitAnimation[digitAnimation.clip.name].speed = 0.0f;
			// Speed zero freezes the clip, and each call moves its time by the fraction
			// Time.deltaTime * digitSpeed of the remaining gap; 0.02 s frames at speed 1 close 2%
			// of the gap per frame.
			digitAnimation[digitAnimation.clip.name].time = Mathf.Lerp(digitAnimation[digitAnimation.clip.name].time, digits[digitIndex], Time.deltaTime * digitSpeed);
		}
	}
	
	public virtual void Update()
	{
		UpdateStepIndex();
	}
}
