/*
 * Holds volume and spatial blend values; it has no behavior.
 */
using UnityEngine;

public class LegacyAudio : MonoBehaviour 
{
	public float volume;
	public float spatialBlend;
}
