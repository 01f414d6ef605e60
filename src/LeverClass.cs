/*
 * Serializable record of a lever object, its state, animation time and clickability.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LeverClass
{
	public LeverState leverState;
	public bool animationFinished;
	public GameObject lever;
	public float animationTime;
	public bool leverIsClickable;
}
