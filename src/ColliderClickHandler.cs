/*
 * Turns mouse hover and clicks on this collider into configured SendMessage or BroadcastMessage
 * calls. Awake merges the shared onAllEvent defaults into every click and mouse entry. Unity's
 * OnMouseEnter, OnMouseOver and OnMouseExit set mouseOver and send their own lists. Update polls
 * the left button through CommonClickHandler and runs DoClick only when a click lands while the
 * cursor is on screen and over the collider. DoClick sends the click list when the component is
 * enabled and k.input reports the mouse and touch as free, or whenever the call is external.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Linq;

[System.Serializable]
public class ColliderClickHandlerMessageData
{

	/// <summary>
	/// Data saved under the old field name object still loads into this field.
	/// </summary>
	[FormerlySerializedAs("object")]
	public GameObject gameObject;

	/// <summary>
	/// Broadcast reaches the target and its children through BroadcastMessage, and any other value
	/// uses SendMessage on the target alone.
	/// </summary>
	public MessageSendingMethod 	sendingMethod;

	public string 					functionName;

	/// <summary>
	/// When sent, the parameters are flattened in the order bool, int, float, string, GameObject,
	/// so a receiver reads them by position in that order.
	/// </summary>
	public bool[] 					booleanParameters = new bool[0];
	public int[] 					intParameters = new int[0];
	public float[] 					floatParameters = new float[0];
	public string[] 				stringParameters = new string[0];
	public GameObject[] 			gameObjectParameters = new GameObject[0];

}

[System.Serializable]
public class ColliderClickHandler : MonoBehaviour
{

	[HideInInspector]
	public string additionalProperties;

	public bool 						debug           = false;

	public ColliderClickHandlerMessageData[] onClickEvents					= new ColliderClickHandlerMessageData[0];
	public ColliderClickHandlerMessageData[] onMouseEnterEvents				= new ColliderClickHandlerMessageData[0];
	public ColliderClickHandlerMessageData[] onMouseOverEvents				= new ColliderClickHandlerMessageData[0];
	public ColliderClickHandlerMessageData[] onMouseExitEvents				= new ColliderClickHandlerMessageData[0];

	/// <summary>
	/// These are shared defaults: the target fills entries that have none, and the parameters are
	/// appended after each entry's own parameters.
	/// </summary>
	public ColliderClickHandlerMessageData	onAllEvent						= new ColliderClickHandlerMessageData();
	
	private CommonClickHandler 				commonClickHandler				= new CommonClickHandler();
	private FreeExclude[]					exclude							= new FreeExclude[0];

	/// <summary>
	/// Set by OnMouseEnter and OnMouseOver and cleared by OnMouseExit; Update turns a left click
	/// into DoClick only while this is true.
	/// </summary>
	private bool 						mouseOver				= false;
	private bool 						doClick					= false;
	private bool 						doSendMessage			= false;

	public virtual void Awake()
	{
		commonClickHandler = new CommonClickHandler();
		// The merge runs once; calling AddonAllEvent again would append the shared parameters a
		// second time.
		AddonAllEvent();
	}

	public virtual void AddonAllEvent()
	{
		int i = 0;

		for(i = 0; i < onClickEvents.Length; i++)
			onClickEvents[i] = AddonAllEvent(onClickEvents[i]);

		for(i = 0; i < onMouseEnterEvents.Length; i++)
			onMouseEnterEvents[i] = AddonAllEvent(onMouseEnterEvents[i]);

		for(i = 0; i < onMouseOverEvents.Length; i++)
			onMouseOverEvents[i] = AddonAllEvent(onMouseOverEvents[i]);

		for(i = 0; i < onMouseExitEvents.Length; i++)
			onMouseExitEvents[i] = AddonAllEvent(onMouseExitEvents[i]);
	}

	public virtual ColliderClickHandlerMessageData AddonAllEvent(ColliderClickHandlerMessageData messageData)
	{
		int i = 0;

		// Example: an entry with intParameters [1] and onAllEvent intParameters [5, 6] ends up
		// with [1, 5, 6], and an entry that already has a target keeps it.
		if(onAllEvent.gameObject != null && messageData.gameObject == null)
			messageData.gameObject = onAllEvent.gameObject;

		for(i = 0; i < onAllEvent.booleanParameters.Length; i++)
			messageData.booleanParameters = messageData.booleanParameters.Concat(new bool[] { onAllEvent.booleanParameters[i] }).ToArray();

		for(i = 0; i < onAllEvent.intParameters.Length; i++)
			messageData.intParameters = messageData.intParameters.Concat(new int[] { onAllEvent.intParameters[i] }).ToArray();

		for(i = 0; i < onAllEvent.floatParameters.Length; i++)
			messageData.floatParameters = messageData.floatParameters.Concat(new float[] { onAllEvent.floatParameters[i] }).ToArray();

		for(i = 0; i < onAllEvent.stringParameters.Length; i++)
			messageData.stringParameters = messageData.stringParameters.Concat(new string[] { onAllEvent.stringParameters[i] }).ToArray();

		for(i = 0; i < onAllEvent.gameObjectParameters.Length; i++)
			messageData.gameObjectParameters = messageData.gameObjectParameters.Concat(new GameObject[] { onAllEvent.gameObjectParameters[i] }).ToArray();

		return messageData;
	}

	public virtual void Update()
	{
		// The buttons are polled first, and Reset after the check clears click, so each click is
		// seen in a single frame only.
		commonClickHandler.Update();

		// Clicks with the cursor outside the screen bounds are ignored.
		if(Input.mousePosition.x >= 0 && Input.mousePosition.x <= Screen.width && Input.mousePosition.y >= 0 && Input.mousePosition.y <= Screen.height)
		{
			if(commonClickHandler.leftButton.click)
			{
				if(mouseOver)
				{
					doClick = true;
				}
			}
		}

		commonClickHandler.Reset();

		if(doClick)
		{
			DoClick();
			doClick = false;
		}
	}

	/// <summary>
	/// The list is stored for DoClick's free-input test and passed on to the three button handlers,
	/// which test it when a press starts.
	/// </summary>
	public virtual void SetFreeExclude(FreeExclude[] _exclude)
	{
		exclude = _exclude;
		commonClickHandler.SetFreeExclude(_exclude);
	}

	/// <summary>
	/// Builds one object array from all typed parameters in the fixed order and delivers it to the
	/// target; the target gameObject must be set, either on the entry or through onAllEvent.
	/// </summary>
	public virtual void DoSendMessage(ColliderClickHandlerMessageData messageData)
	{

		int i = 0;

		string tempString = "";

		object[] tempObjects = new object[0];
		object[] tempObjects2 = null;

		for(i = 0; i < messageData.booleanParameters.Length; i++)
		{
			tempObjects2 = new object[] { messageData.booleanParameters[i] };
			tempObjects = tempObjects.Concat(tempObjects2).ToArray();
			tempString += (messageData.booleanParameters[i] ? "true" : "false") + " ";
		}

		for(i = 0; i < messageData.intParameters.Length; i++)
		{
			tempObjects2 = new object[] { messageData.intParameters[i] };
			tempObjects = tempObjects.Concat(tempObjects2).ToArray();
			tempString += messageData.intParameters[i] + " ";
		}

		for(i = 0; i < messageData.floatParameters.Length; i++)
		{
			tempObjects2 = new object[] { messageData.floatParameters[i] };
			tempObjects = tempObjects.Concat(tempObjects2).ToArray();
			tempString += messageData.floatParameters[i] + " ";
		}

		for(i = 0; i < messageData.stringParameters.Length; i++)
		{
			tempObjects2 = new string[] { messageData.stringParameters[i] };
			tempObjects = tempObjects.Concat(tempObjects2).ToArray();
			tempString += "\"" + messageData.stringParameters[i] + "\" ";
		}

		for(i = 0; i < messageData.gameObjectParameters.Length; i++)
		{
			tempObjects2 = new GameObject[] { messageData.gameObjectParameters[i] };
			tempObjects = tempObjects.Concat(tempObjects2).ToArray();
			tempString += (messageData.gameObjectParameters[i] != null ? messageData.gameObjectParameters[i].name : "null") + " ";
		}

		// One null is appended after a non-empty parameter list; with no parameters, an empty
		// array is sent.
		if(tempObjects.Length != 0)
			tempObjects = tempObjects.Concat(new object[1]).ToArray();
		else
			tempObjects = new object[0];

		// The whole array travels as a single argument, and DontRequireReceiver means no error is
		// raised when no method matches.
		if(messageData.sendingMethod == MessageSendingMethod.Broadcast)
			messageData.gameObject.BroadcastMessage(messageData.functionName, tempObjects, SendMessageOptions.DontRequireReceiver);
		else
			messageData.gameObject.SendMessage(messageData.functionName, tempObjects, SendMessageOptions.DontRequireReceiver);

		tempString = messageData.gameObject.name + " <- SendMessage([ " + tempString + "])";
	}

	public virtual void DoClick()
	{
		DoClick(false);
	}

	/// <summary>
	/// An external call sends the click messages even when the component is disabled or k.input
	/// reports the input as not free.
	/// </summary>
	public virtual void DoClick(bool externalCall)
	{
		doSendMessage = false;

		if(externalCall)
		{
			doSendMessage = true;
		}

		if(enabled && k.input.IsMouseFree(exclude) && k.input.IsTouchFree(exclude))
			doSendMessage = true;

		if(doSendMessage)
		{
			for(int i = 0; i < onClickEvents.Length; i++)
			{
				DoSendMessage(onClickEvents[i]);
			}
		}
	}

	/// <summary>
	/// Sets the hover flag that Update needs before it accepts a click.
	/// </summary>
	public virtual void OnMouseEnter()
	{
		mouseOver = true;
		for(int i = 0; i < onMouseEnterEvents.Length; i++)
		{
			DoSendMessage(onMouseEnterEvents[i]);
		}
	}

	public virtual void OnMouseOver()
	{
		mouseOver = true;
		for(int i = 0; i < onMouseOverEvents.Length; i++)
		{
			DoSendMessage(onMouseOverEvents[i]);
		}
	}

	/// <summary>
	/// Disabling runs the exit path, so mouseOver is cleared and the exit messages are sent.
	/// </summary>
	public void OnDisable()
	{
		OnMouseExit();
	}

	public virtual void OnMouseExit()
	{
		mouseOver = false;
		for(int i = 0; i < onMouseExitEvents.Length; i++)
		{
			DoSendMessage(onMouseExitEvents[i]);
		}
	}
}
