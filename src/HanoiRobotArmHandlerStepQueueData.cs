/*
 * Holds a step queue for one disk count and renames its object after that count every frame, even
 * in edit mode.
 */
using System;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class HanoiRobotArmHandlerStepQueueData : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	public int diskCount = 0;
	
	public HanoiRobotArmHandlerStepData[] stepQueue = new HanoiRobotArmHandlerStepData[0];

	public virtual void Update()
	{
		name = "stepQueue_" + diskCount;
	}

}
