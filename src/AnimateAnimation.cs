using UnityEngine;

/// <summary>
/// Lists the Animations that play along with the Animation on this object, so that whoever sets
/// this object's animation time (e.g. WindowWavesParameter) sets theirs to the same time.
/// </summary>
[System.Serializable()]
public class AnimateAnimation : MonoBehaviour
{
	[HideInInspector()]
	public string additionalProperties;

	public Animation[] animations = new Animation[0];
}
