/*
 * Serializable IK settings read by MecanimAnimatorHandler.OnAnimatorIK: a master switch, a look
 * target and four limb targets.
 */
using UnityEngine;

[System.Serializable]
public class MecanimHandlerInverseKinematicsStruct
{
	public bool active;
	public Transform lookObject;
	public bool lookObjectActive;
	public Transform leftFootObject;
	public Transform rightFootObject;
	public Transform leftHandObject;
	public Transform rightHandObject;
}
