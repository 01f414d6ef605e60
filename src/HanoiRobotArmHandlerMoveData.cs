using System;
using UnityEngine;

/// <summary>
/// Flags for each of the six rod-to-rod moves plus a reset request; nothing here enforces that only
/// one is set.
/// </summary>
[System.Serializable]
public class HanoiRobotArmHandlerMoveData
{
	/// <summary>
	/// The move from temp.
	/// </summary>
	public bool moveFromTemp = false;
	/// <summary>
	/// The move from to.
	/// </summary>
	public bool moveFromTo = false;
	/// <summary>
	/// The move temp from.
	/// </summary>
	public bool moveTempFrom = false;
	/// <summary>
	/// The move temp to.
	/// </summary>
	public bool moveTempTo = false;
	/// <summary>
	/// The move to from.
	/// </summary>
	public bool moveToFrom = false;
	/// <summary>
	/// The move to temp.
	/// </summary>
	public bool moveToTemp = false;
	/// <summary>
	/// The reset.
	/// </summary>
	public bool reset = false;
}
