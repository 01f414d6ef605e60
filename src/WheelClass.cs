/*
 * Serializable record of a wheel and screw, with state, animation time and a separate clickable
 * flag for each part.
 */
using UnityEngine;
using System;

[System.Serializable]
public class WheelClass
{
	public WheelState wheelState;
	public bool animationFinished;
	public GameObject wheel;
	public GameObject screw;
	public float animationTime;
	public bool wheel1IsClickable;
	public bool wheel2IsClickable;
	public bool screwIsClickable;
}
