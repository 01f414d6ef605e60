/*
 * Shows the current step, counted from 1, of hold's "idle" clip split into 29 equal steps;
 * halfway, 14.5 rounds to 14, showing "15. ".
 */
using UnityEngine;

[System.Serializable()]
public class AnimatedTextHoldfazisok : MonoBehaviour
{
	[HideInInspector()]
	public string additionalProperties;

	public GameObject hold;

	AnimationState anim;
	kText2D text;

	// Use this for initialization
	public virtual void Start ()
	{
		anim = hold.GetComponent<Animation>()["idle"];
		text = gameObject.GetComponent<kText2D>();
	}
	
	// Update is called once per frame
	public virtual void Update ()
	{
		float stepCount = 29f;
		int i = System.Convert.ToInt32(anim.time %  anim.length / (anim.length / stepCount));

		i++;
	
		text.SetText(i + ". ");
		
	}
	

}
