/*
 * Unity component that only stores two public string fields.
 */
using System;

using UnityEngine;

[Serializable]
public class AppScaledText : MonoBehaviour
{
	/// <summary>
	/// Public, so Unity still serializes it; the attribute only hides it.
	/// </summary>
	[HideInInspector()]
	public string additionalProperties;

	public string scaledValue;
}
