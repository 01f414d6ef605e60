/*
 * Holds one step entry (index, progress and direction) plus a hidden name label built from them;
 * index 3, progress 0.5, direction -1 and comment "lift" give "#3 [0.5] (-1) lift".
 */
using System;
using UnityEngine;

[System.Serializable]
public class HanoiRobotArmHandlerStepBuffer
{
	[HideInInspector]
	public string name = "";
	public int index = 0;
	public float progress = 0.0f;
	public int direction = 1;
	
	public HanoiRobotArmHandlerStepBuffer(int _index, float _progress, int _direction, string comment)
	{
		name = "#" + _index + " [" + _progress + "] (" + _direction + ") " + comment;
		index = _index;
		progress = _progress;
		direction = _direction;
	}
	public HanoiRobotArmHandlerStepBuffer(int _index, float _progress, int _direction)
	{
		name = "#" + _index + " [" + _progress + "] (" + _direction + ")";
		index = _index;
		progress = _progress;
		direction = _direction;
	}
}
