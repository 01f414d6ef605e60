/*
 * Serializable set of flags, each true by default, that select which automated info, title,
 * control-button, control-icon and start-button changes apply.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AutomatedStruct
{
	public bool changeInfo = true;
	public bool changeTitle = true;
	public bool changeControlButtonState = true;
	public bool changeControlIconState = true;
	public bool startButton = true;
}
