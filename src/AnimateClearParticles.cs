/*
 * Each frame the attached ParticleSystem is cleared while the animated doClear value rounds to 1;
 * any other value leaves it alone.
 */
using UnityEngine;

[System.Serializable()]
public class AnimateClearParticles : MonoBehaviour
{
	[HideInInspector()]
	public string additionalProperties;
	
	public float doClear = 0;
	
	public virtual void Update()
	{
		if(GetComponent<ParticleSystem>() != false)
		{
			if(Mathf.Round(doClear) == 1)
			{
				GetComponent<ParticleSystem>().Clear();
			}
		}
	}
}
