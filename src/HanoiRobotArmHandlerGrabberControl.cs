/*
 * Positions the two grabber fingers each Update. Each side's offset moves from its minimum to
 * grabberOffsetMax as grabberProgress goes from 0 to 1. While the arm is lowered without a disk,
 * the minimums are blended between the rods' minimums along turnState.
 */
using System;
using UnityEngine;

[System.Serializable]
public class HanoiRobotArmHandlerGrabberControl
{
	public Transform scannerLeft = null;
	public Transform scannerRight = null;
	public Transform grabberRaycastOriginLeft = null;
	public Transform grabberLeft = null;
	public Transform grabberRaycastOriginRight = null;
	public Transform grabberRight = null;
	
	public float grabberLeftScanOffset = 2.0f;
	public float grabberRightScanOffset = 2.0f;
	
	public float grabberOffsetMax = 0.4f;
	public float grabberOffsetLeft = 0.23f;
	public float grabberOffsetRight = 0.23f;
	public float grabberOffsetMinLeft = 0.23f;
	public float grabberOffsetMinRight = 0.23f;
	
	[RangeAttribute(0.0f, 1.0f)]
	public float grabberProgress = 0.0f;
	
	Ray ray;
	RaycastHit hit;
	Vector3 tempPos;
	
	public float turnStateInterpolation = 0.0f;
	
	public virtual void Update(HanoiRobotArmHandler handler)
	{
			// Reposition the grabbers
			grabberOffsetLeft = grabberOffsetMinLeft + (grabberOffsetMax - grabberOffsetMinLeft) * grabberProgress;
			// For example, minimum 0.23, maximum 0.4 and progress 0.5 give 0.23 + 0.17 * 0.5 =
			// 0.315.
			grabberOffsetRight = grabberOffsetMinRight + (grabberOffsetMax - grabberOffsetMinRight) * grabberProgress;
			
			// Interpolate the offset if the robot stands still with
			// a disk on the ground
			if(handler.animationControl.heightState==1.0f && handler.DiskAttached()==false)
			{
				// The offset formulas above read the minimums updated here only on the next call,
				// so the grabber position follows a new rod's values one Update later.
				if(handler.animationControl.turnState>=0.0f && handler.animationControl.turnState<1.0f)
				{
					// Interpolate the offsets from and temp
					turnStateInterpolation = handler.animationControl.turnState;
					grabberOffsetMinLeft = Mathf.Lerp(handler.rodFrom.grabberOffsetMinLeft, handler.rodTemp.grabberOffsetMinLeft, turnStateInterpolation);
					grabberOffsetMinRight = Mathf.Lerp(handler.rodFrom.grabberOffsetMinRight, handler.rodTemp.grabberOffsetMinRight, turnStateInterpolation);
				}
				else
				{
					// Interpolate the offsets from temp to
					turnStateInterpolation = handler.animationControl.turnState - 1.0f;
					// This branch also covers any turnState outside 0 to 1, normally 1 to 2, where
					// turnState 1.5 blends halfway from temp to to.
					grabberOffsetMinLeft = Mathf.Lerp(handler.rodTemp.grabberOffsetMinLeft, handler.rodTo.grabberOffsetMinLeft, turnStateInterpolation);
					grabberOffsetMinRight = Mathf.Lerp(handler.rodTemp.grabberOffsetMinRight, handler.rodTo.grabberOffsetMinRight, turnStateInterpolation);
				}
			}
			
			if(grabberLeft!=null)
			{
				tempPos = grabberLeft.localPosition;
				tempPos.z = grabberOffsetLeft;
				grabberLeft.localPosition = tempPos;
			}
			
			if(grabberRight!=null)
			{
				tempPos = grabberRight.localPosition;
				// The right grabber's z is negated so the two fingers mirror each other along
				// local z.
				tempPos.z = grabberOffsetRight * -1;
				grabberRight.localPosition = tempPos;
			}
	}
}
