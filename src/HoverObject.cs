/*
 * Moves an object smoothly to an offset "hover" position and back. DoHover sets desiredPosition,
 * and Update eases transform.position toward it each frame. In edit mode, Awake adds a
 * ColliderClickHandler that sends DoHover with this object to the scene's HoverObjectManager.
 */
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class Distances
{
	public float x;

	public float y;

	public float z;
	
	public Distances()
	{
		x = 0;
		// By default, hovering lifts the object by 0.5 on y only.
		y = 0.5f;
		z = 0;
	}
}

[Serializable]
[ExecuteInEditMode]
public class HoverObject : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	// Additional properties
	public float speed = 1;
	public Distances distances = new Distances();
	public float distanceThreshold = 0.001f;

	// Components
	private Vector3 originalPosition;
	private Vector3 desiredPosition;
	private ColliderClickHandler colliderClickHandler;

	// Variables
	private Vector3 tempPos;

	public virtual void Awake()
	{
		colliderClickHandler = this.gameObject.GetComponent<ColliderClickHandler>();

		if (Application.isPlaying)
		{
			originalPosition = transform.position;
			desiredPosition = transform.position;
		}

		// Editor functions, adds component and sets the correct parameters.
		else
		{
			if (colliderClickHandler == null)
			{
				colliderClickHandler = this.gameObject.AddComponent<ColliderClickHandler>();

				ColliderClickHandlerMessageData clickData = new ColliderClickHandlerMessageData();
				// In edit mode, a HoverObjectManager has to exist in the scene for this wiring.
				clickData.gameObject = FindObjectOfType<HoverObjectManager>().gameObject;
				clickData.functionName = "DoHover";
				clickData.gameObjectParameters = clickData.gameObjectParameters.Concat<GameObject>(new GameObject[]{this.gameObject}).ToArray();

				colliderClickHandler.onClickEvents = colliderClickHandler.onClickEvents.Concat<ColliderClickHandlerMessageData>(new ColliderClickHandlerMessageData[]{clickData}).ToArray();
			}
		}
	}

	public virtual void Update()
	{
		if (Application.isPlaying)
		{
			if (desiredPosition != transform.position)
			{
				// Lerp only moves a fraction of the remaining distance each frame, so the object
				// snaps once it is within the threshold.
				if (Vector3.Distance(desiredPosition, transform.position) <= distanceThreshold)
				{
					transform.position = desiredPosition;
				}
					
				else
				{
					tempPos = transform.position;
					// The fraction is deltaTime*speed: at 60 frames per second with speed 1, each
					// frame covers about 1.7% of what is left.
					tempPos.x = Mathf.Lerp(transform.position.x, desiredPosition.x, Time.deltaTime * speed);
					tempPos.y = Mathf.Lerp(transform.position.y, desiredPosition.y, Time.deltaTime * speed);
					tempPos.z = Mathf.Lerp(transform.position.z, desiredPosition.z, Time.deltaTime * speed);
					transform.position = tempPos;
				}
				
			}
		}
	}

	public virtual void DoHover(object[] _params)
	{
		bool state = Convert.ToBoolean(_params[0]);

		DoHover(state);
	}

	public virtual void DoHover(bool state)
	{
		if (state)
		{
			// Zero axes keep their earlier value, which equals originalPosition, because
			// desiredPosition starts there.
			if (distances.x != 0)
				desiredPosition.x = originalPosition.x + distances.x;
			if (distances.y != 0)
				desiredPosition.y = originalPosition.y + distances.y;
			if (distances.z != 0)
				desiredPosition.z = originalPosition.z + distances.z;
		}
			
		else
		{
			desiredPosition = originalPosition;
		}
	}
}
