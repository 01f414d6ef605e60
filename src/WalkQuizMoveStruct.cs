/*
 * Holds one camera move: its start and end poses, an isMoving flag and a progress value that its
 * owner advances. Move stores the poses, raises isMoving and sets progress to 0. ResetData clears
 * the poses and isMoving but leaves progress unchanged.
 */
using UnityEngine;
using System;

[Serializable]
public class WalkQuizMoveStruct 
{
	public Vector3 startPosition = Vector3.zero;
	public Quaternion startRotation = Quaternion.identity;
	public Vector3 endPosition = Vector3.zero;
	public Quaternion endRotation = Quaternion.identity;
	public bool isMoving = false;
	/// <summary>
	/// Expected to run from 0 to 1 over a move; only the owner advances it.
	/// </summary>
	public float progress = 0f;
	
	public virtual void Move(Vector3 _startPosition, Quaternion _startRotation, Vector3 _endPosition, Quaternion _endRotation)
	{
		startPosition = _startPosition;
		startRotation = _startRotation;
		endPosition = _endPosition;
		endRotation = _endRotation;
		isMoving = true;
		progress = 0f;
	}
	public virtual bool IsMoving()
	{
		return isMoving;
	}
	public virtual void ResetData()
	{
		startPosition = Vector3.zero;
		startRotation = Quaternion.identity;
		endPosition = Vector3.zero;
		endRotation = Quaternion.identity;
		isMoving = false;
	}
}
