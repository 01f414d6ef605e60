/*
 * Serializable answer entry holding its display text and a right flag.
 */
using UnityEngine;
using System;

[Serializable]
public class  Answer
{
	public bool right;

	public string text = "";
}
