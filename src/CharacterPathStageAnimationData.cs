/*
 * Holds per-curve-point animation settings: standing clips played in sequence and one clip for
 * moving on. In the editor it keeps each standing entry's hidden label in sync with its values.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class CharacterPathStageAnimationProgressData
{
	[HideInInspector]
	public string name;

	public AnimationClip clip;
	public float waitDuration;
	public float transitionDuration;
}

[System.Serializable]
[ExecuteInEditMode()]
public class CharacterPathStageAnimationData : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public CharacterPathStageAnimationProgressData[] standAnimationData;
	public CharacterPathStageAnimationProgressData moveAnimationData = new CharacterPathStageAnimationProgressData();


	public virtual void Awake()
	{
	}

	public virtual void Update()
	{
		int index = 0;

		for (index = 0; index < standAnimationData.Length; index++)
		{
			standAnimationData[index].name = "";

			// Labels read like "(2) -> Wave : [0.5]" for a 2-second wait, clip Wave and 0.5
			// transition. The wait part appears only when positive, and a missing clip shows as
			// "?".
			if (standAnimationData[index].waitDuration > 0)
			{
				standAnimationData[index].name += "(";
				standAnimationData[index].name += standAnimationData[index].waitDuration;
				standAnimationData[index].name += ") -> ";
			}

			standAnimationData[index].name += standAnimationData[index].clip ? standAnimationData[index].clip.name : "?";

			standAnimationData[index].name += " : [";
			standAnimationData[index].name += standAnimationData[index].transitionDuration;
			standAnimationData[index].name += "]";
		}
	}
}
