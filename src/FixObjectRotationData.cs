/*
 * Serializable record of three per-axis flags and a Vector3 value.
 */
using UnityEngine;
using System;

[Serializable()]
public class FixObjectRotationData
{
	public bool x = false;
	public bool y = false;
	public bool z = false;
	
	public Vector3 value;
}
