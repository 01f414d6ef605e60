/*
 * In play mode only, copies game numbers into two counter panels every frame. The counter panel
 * shows progress, and the max panel shows the solution's step count for the disk count chosen on
 * the start panel.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[System.Serializable]
public class HanoiRobotArmCounterPanelHub : MonoBehaviour
{
	public HanoiRobotArmCounterPanelHandler counter = null;
	public HanoiRobotArmCounterPanelHandler max = null;
	
	public HanoiRobotArmCounterPanelHubMode mode = HanoiRobotArmCounterPanelHubMode.Progress;
	
	/// <summary>
	/// The additional properties.
	/// </summary>
	[HideInInspector]
	public string additionalProperties = null;
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	public virtual void Update()
	{
		if(Application.isPlaying==true)
		{
			switch(mode)
			{
				case HanoiRobotArmCounterPanelHubMode.Progress:
				{
					// In normal mode the player's step count is shown; in any other mode it shows
					// the one-based position in the step queue, so stepIndex 0 shows as 1.
					if(counter.hanoiRobotArmHandler.handlerMode==HanoiRobotArmHandlerMode.normal)
						counter.displayedNumber = counter.hanoiRobotArmHandler.stepCount;
					else
					{
						if(counter.hanoiRobotArmHandler!=null)
							counter.displayedNumber = counter.hanoiRobotArmHandler.stepIndex + 1;
					}
					
					if(max.hanoiRobotArmStartPanelHandler!=null && max.hanoiRobotArmHandler!=null)
						max.displayedNumber = max.hanoiRobotArmHandler.FindSolution(max.hanoiRobotArmStartPanelHandler.GetDiskCount()).stepQueue.Length;
				}
				break;
				
				case HanoiRobotArmCounterPanelHubMode.StandBy:
				{
					// StandBy zeroes the counter while max still shows the full solution length.
					if(counter.hanoiRobotArmHandler!=null)
						counter.displayedNumber = 0;
					
					if(max.hanoiRobotArmStartPanelHandler!=null && max.hanoiRobotArmHandler!=null)
						max.displayedNumber = max.hanoiRobotArmHandler.FindSolution(max.hanoiRobotArmStartPanelHandler.GetDiskCount()).stepQueue.Length;
				}
				break;
			}
		}
	}
}
