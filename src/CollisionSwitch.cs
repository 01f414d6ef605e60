/*
 * Shows or hides this object's mesh and skinned mesh renderers when it collides with the assigned
 * On or Off object. When it has no Rigidbody it adds a kinematic, gravity-free one so that
 * collision callbacks can arrive.
 */
using UnityEngine;

public class CollisionSwitch : MonoBehaviour 
{
	public GameObject On;
	public GameObject Off;

	void Awake()
	{
		help = "";
		if(gameObject.GetComponent<Rigidbody>() == null)
		{
			gameObject.AddComponent<Rigidbody>();
			gameObject.GetComponent<Rigidbody>().useGravity = false;
			gameObject.GetComponent<Rigidbody>().isKinematic = true;
			gameObject.GetComponent<Rigidbody>().detectCollisions = true;
		}
	}

	public string help = "ProjectSetting->PhysicsSettings->Contact Pairs Mode -> Enable Kinematic Static Pairs";
	void OnCollisionEnter (Collision collision)
	{
		if(collision.gameObject == On)
		{
			if(gameObject.GetComponent<MeshRenderer>())
			{
				gameObject.GetComponent<MeshRenderer>().enabled = true;
			}
			if(gameObject.GetComponent<SkinnedMeshRenderer>())
			{
				gameObject.GetComponent<SkinnedMeshRenderer>().enabled = true;
			}
		}
		// This check runs after the On check, so if On and Off are the same object the renderers
		// end up disabled.
		if(collision.gameObject == Off)
		{
			if(gameObject.GetComponent<MeshRenderer>())
			{
				gameObject.GetComponent<MeshRenderer>().enabled = false;
			}
			if(gameObject.GetComponent<SkinnedMeshRenderer>())
			{
				gameObject.GetComponent<SkinnedMeshRenderer>().enabled = false;
			}
		}
	}
}
