/*
 * Serializable pair of inner and outer distances, defaulting to 0.1 and 100.
 */
using System;

[System.Serializable]
public class FadeDistanceStruct {
	public float inner = 0.1f;
	public float outer = 100.0f;
}
