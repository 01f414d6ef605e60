/*
 * Serializable wrapper holding one TextAsset reference, so it can be stored as an inspector field.
 */
using System;
using UnityEngine;

[Serializable]
public class DbInitDataEditorStruct
{
	public TextAsset passedDbinit;
}
