/*
 * Pairs a day count with an animation time, both set by the constructor.
 */
using System;

[Serializable]
public class WindowArcticTernAnimationData
{
	public int dayCount;
	public float animTime;
	
	public WindowArcticTernAnimationData(int dayCount, float animTime)
	{
		this.dayCount = dayCount;
		this.animTime = animTime;
	}
}
