/*
 * Pairs a translation ID with its translated text; the constructor stores both as given.
 */
using System;
using UnityEngine;

[Serializable]
public class LanguageItem
{
	#region Public Variables
	public string translationId;
	public string translationValue;
	#endregion

	#region Constructors

	public LanguageItem(string id, string value)
	{
		this.translationId = id;
		this.translationValue = value;
	}

	#endregion
}
