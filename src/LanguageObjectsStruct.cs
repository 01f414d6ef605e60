/*
 * A serializable holder for a GameObject array that starts empty, not null.
 */
using System;
using UnityEngine;

[Serializable]
public class LanguageObjectsStruct {
	public GameObject[] objects = new GameObject[0];
}
