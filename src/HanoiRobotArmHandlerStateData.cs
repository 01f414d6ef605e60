using System;
using UnityEngine;

/// <summary>
/// A plain container of arm pose values; it has no behaviour of its own.
/// </summary>
[System.Serializable]
public class HanoiRobotArmHandlerStateData
{
	///<summary>
	/// Height
	///</summary>
	public float height = 0.0f;
	///<summary>
	/// handRotation
	///</summary>
	public float handRotation = 0.0f;
	///<summary>
	/// elbowRotation
	///</summary>
	public float elbowRotation = 0.0f;
	///<summary>
	/// shoulderRotation
	///</summary>
	public float shoulderRotation = 0.0f;
	///<summary>
	/// hipRotation
	///</summary>
	public float hipRotation = 0.0f;
	///<summary>
	/// endPointDistance
	///</summary>
	public float endPointDistance = 0.0f;
}
