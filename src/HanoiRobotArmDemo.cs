/*
 * Holds five inspector-editable floats for arm joint rotations and grabber progress plus a hidden
 * string; no behaviour is defined here.
 */
using System;
using UnityEngine;

[System.Serializable]
public class HanoiRobotArmDemo : MonoBehaviour
{
	public float handRotation = 0.0f;
	public float elbowRotation = 0.0f;
	public float shoulderRotation = 0.0f;
	public float hipRotation = 0.0f;
	public float grabberProgress = 0.0f;
	
	/// <summary>
	/// The additional properties.
	/// </summary>
	[HideInInspector]
	public string additionalProperties = null;

}
