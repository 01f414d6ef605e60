/*
 * Serializable pair of a collider and an audio source.
 */
using UnityEngine;

[System.Serializable]
public class ColliderSounds
{
	public Collider click;
	public AudioSource sound;
}
