/*
 * Invisible trigger zone. Awake makes its collider a trigger, hides its renderer and moves it to
 * layer 2 (Ignore Raycast) so default raycasts pass through it. While triggering is on and a logic
 * is set, anything entering the trigger calls the walking quiz's EnterZone.
 */
using UnityEngine;
using System;

[Serializable]
public class WalkQuizZoneHandler : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	public bool triggering = false;
	
	private Logic logic;
	
	public virtual void SetLogic(Logic _logic)
	{
		logic = _logic;
	}

	
	public virtual void Awake()
	{
		if(gameObject.GetComponent<Collider>() != null)
		{
			gameObject.GetComponent<Collider>().isTrigger = true;
		}
		if(GetComponent<Renderer>() != null)
		{
			GetComponent<Renderer>().enabled = false;
		}
		gameObject.layer = 2;
	}
	
	public virtual void OnTriggerEnter()
	{
		// EnterZone turns triggering off, so each entry fires at most once until the item is
		// enabled again.
		if(triggering)
		{
			if(logic != null)
			{
				((LogicQuizWalk)logic).EnterZone(this);
			}
		}
	}
	
	
	
	public virtual void SetVisible(bool _visible)
	{
		if(gameObject != null)
		{
			if(gameObject.GetComponent<Renderer>() != null)
			{
				gameObject.GetComponent<Renderer>().enabled = _visible;
			}
		}
	}
	public virtual void SetTriggering(bool _triggering)
	{
		triggering = _triggering;
	}
}
