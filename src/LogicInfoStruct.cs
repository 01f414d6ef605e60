/*
 * Per-item state: click handler, target alpha, data index, and hover, selection and blinking
 * flags.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LogicInfoStruct 
{
	public ColliderClickHandler colliderClickHandler;
	public float desiredAlpha;
	[HideInInspector]
	public int dataIndex;
	public bool hover;
	public bool selected;
	public bool blinking;
}
