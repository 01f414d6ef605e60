/*
 * Pairs a source function name with a ParticleAndSoundAnimatorConverterFunctionName value, and
 * defines a component that holds only a hidden additionalProperties string.
 */
using UnityEngine;

[System.Serializable]
public class ParticleAndSoundAnimatorConverterFunctionNamePair
{
	public string functionNameFrom;
	public ParticleAndSoundAnimatorConverterFunctionName functionNameTo;

	public ParticleAndSoundAnimatorConverterFunctionNamePair(string _functionNameFrom)
	{
		functionNameFrom = _functionNameFrom;
	}

}

[System.Serializable]
[ExecuteInEditMode()]
public class ParticleAndSoundAnimatorConverter : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	
}
