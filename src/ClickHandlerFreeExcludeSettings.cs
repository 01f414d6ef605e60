/*
 * Hands one exclude list to click handlers at Start: either the handlers assigned in the array or,
 * if it is empty, the ColliderClickHandler on this same object.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class ClickHandlerFreeExcludeSettings : MonoBehaviour
{

	[HideInInspector]
	public string additionalProperties;

	public FreeExclude[] exclude = new FreeExclude[0];
	public ColliderClickHandler[] colliderClickHandlers = new ColliderClickHandler[0];

	public virtual void Start()
	{
		int i = 0;

		// An empty array falls back to the component on this object, and if there is none, nothing
		// receives the list.
		if(colliderClickHandlers.Length == 0)
		{
			ColliderClickHandler temp = gameObject.GetComponent<ColliderClickHandler>();

			if(temp)
			{
				colliderClickHandlers = colliderClickHandlers.Concat(new ColliderClickHandler[] { temp }).ToArray();
			}
		}

		for(i = 0; i < colliderClickHandlers.Length; i++)
		{
			colliderClickHandlers[i].SetFreeExclude(exclude);
		}
	}

	public virtual void Update()
	{

	}
}
