/*
 * Serializable data pairing a start and end time with an organ group index.
 */
using UnityEngine;

[System.Serializable]
public class AnimationOrganGroupChangeStruct {
	public float startTime;
	public float endTime;
	
	public int organGroupIndex;
}
