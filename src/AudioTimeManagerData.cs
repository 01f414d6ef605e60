/*
 * Serializable record of an audio source with its start time, length, end time, hidden pitch and
 * debug settings.
 */
using System;

[System.Serializable]
public class AudioTimeManagerData
{
	public UnityEngine.AudioSource audio;
	public float startTime;
	public float length;
	public float endTime;
	[UnityEngine.HideInInspector]
	public float pitch;
	public AudioTimeManagerDebug debug;
}
