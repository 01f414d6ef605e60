/*
 * Drives the Morph on this object from the playback position of the nearest Animation on it or an
 * ancestor, mapping the clip's normalized time to a fractional mesh index.
 */
using UnityEngine;

[System.Serializable()]
public class AnimateMorph : MonoBehaviour
{
	[HideInInspector()]
	public string additionalProperties;

	public Animation anim;
	
	public Morph morph;

	public float animProgress;
	public float morphTime;

	public virtual void Awake()
	{
		morph = GetComponent<Morph>();
		Transform t = transform;
		while(t != false)
		{
			if(t.gameObject.GetComponent<Animation>() != false)
			{
				anim = t.gameObject.GetComponent<Animation>();
				break;
			}
			t = t.parent;
		}
	}

    // Update is called once per frame
    public virtual void Update()
    {
        if(morph != false && anim != false && anim.clip != false && anim.isPlaying == true)
        {
            animProgress = Mathf.Clamp(anim[anim.clip.name].time / anim[anim.clip.name].length, 0, 1);
            // With 5 meshes and the clip halfway, morphTime is 2.0; clamping keeps it between 0
            // and the last mesh.
            morphTime = (morph.m_Meshes.Length - 1) * animProgress;
            morph.SetMorph(morphTime);
        }
    }
}
