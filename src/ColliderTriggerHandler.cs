/*
 * Extends the click handler with physics trigger events. Each entry names one collider, and when
 * Unity reports that collider entering, staying in or leaving this trigger while the component is
 * enabled, the entry is converted and sent through the inherited DoSendMessage.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ColliderTriggerHandlerMessageData : ColliderClickHandlerMessageData
{
	public Collider 				collider;
}

[System.Serializable]
public class ColliderTriggerHandler : ColliderClickHandler
{

	public ColliderTriggerHandlerMessageData[] onTriggerEnter			= new ColliderTriggerHandlerMessageData[0];
	public ColliderTriggerHandlerMessageData[] onTriggerExit			= new ColliderTriggerHandlerMessageData[0];
	public ColliderTriggerHandlerMessageData[] onTriggerStay			= new ColliderTriggerHandlerMessageData[0];


	/// <summary>
	/// Copies fields into a base message data object while sharing the same parameter arrays.
	/// Trigger entries are never merged with onAllEvent, because Awake only walks the click and
	/// mouse lists.
	/// </summary>
	public virtual ColliderClickHandlerMessageData GetMessageData(ColliderTriggerHandlerMessageData triggerData)
	{
		return new ColliderClickHandlerMessageData()
		{
			gameObject = triggerData.gameObject,
			sendingMethod = triggerData.sendingMethod,
			functionName = triggerData.functionName,
			booleanParameters = triggerData.booleanParameters,
			intParameters = triggerData.intParameters,
			floatParameters = triggerData.floatParameters,
			stringParameters = triggerData.stringParameters,
			gameObjectParameters = triggerData.gameObjectParameters
		};
	}

	public virtual void OnTriggerEnter(Collider collider)
	{
		if(enabled)
		{
			for(int i = 0; i < onTriggerEnter.Length; i++)
			{
				// Only entries whose collider is the reporting one fire, and several matching
				// entries all fire in array order.
				if(onTriggerEnter[i].collider == collider)
				{
					DoSendMessage(GetMessageData(onTriggerEnter[i]));
				}
			}
		}
	}

	public virtual void OnTriggerExit(Collider collider)
	{
		if(enabled)
		{
			for(int i = 0; i < onTriggerExit.Length; i++)
			{
				if(onTriggerExit[i].collider == collider)
				{
					DoSendMessage(GetMessageData(onTriggerExit[i]));
				}
			}
		}
	}

	public virtual void OnTriggerStay(Collider collider)
	{
		if(enabled)
		{
			for(int i = 0; i < onTriggerStay.Length; i++)
			{
				if(onTriggerStay[i].collider == collider)
				{
					DoSendMessage(GetMessageData(onTriggerStay[i]));
				}
			}
		}
	}
}
