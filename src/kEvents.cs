using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Hub that turns each Do* call into a named Unity message. With a target object it broadcasts only
/// to that object and its children. With no target it goes to the service hierarchy, the camera and
/// window objects, and the registered receivers, in that order. Every payload is one object[]
/// passed as a single argument, so a handler must take one object[] parameter.
/// </summary>
[AddComponentMenu("Teltatix Assets NG/Service/System/Events")]
[System.Serializable]
public class kEvents : kAsset
{
	/// <summary>
	/// When true, LogEvent writes each dispatched event name and its parameters to the debug log.
	/// It does not affect delivery.
	/// </summary>
	public bool logEvents;
	/// <summary>
	/// Starts as an empty array rather than null, so the Length loops below run safely before
	/// anything registers.
	/// </summary>
	public EventReceiverStruct[] receivers = new EventReceiverStruct[0];

	/// <summary>
	/// SendMessage reaches only components on this object, not its children. With
	/// DontRequireReceiver, an object with no matching method is silently skipped.
	/// </summary>
	public virtual void SendMsg(GameObject toObject, string methodName, object[] _params)
	{
		// The Unity bool conversion is false for null and for destroyed objects, so a destroyed
		// target is ignored instead of throwing.
		if((bool) toObject)
		{
			toObject.SendMessage(methodName, _params, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Same as SendMsg, but BroadcastMessage also reaches every child of the target.
	/// </summary>
	public virtual void BroadcastMsg(GameObject toObject, string methodName, object[] _params)
	{
		if((bool) toObject)
		{
			toObject.BroadcastMessage(methodName, _params, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Broadcasts over the whole service object hierarchy. Does nothing while kService.self is
	/// missing or destroyed.
	/// </summary>
	public virtual void BroadcastMsgToService(string methodName, object[] _params)
	{
		if((bool) kService.self)
		{
			BroadcastMsg(kService.self.gameObject, methodName, _params);
		}
	}

	/// <summary>
	/// Each GameObject gets at most one message per call, even if several cameras or windows share
	/// it. SendMessage does not reach children here.
	/// </summary>
	public virtual void SendMsgToAttachedObjects(string methodName, object[] _params)
	{
		// Holds the camera GameObjects already messaged. Example: two camera components on one
		// object produce a single message.
		var cGo = new GameObject[] {};
		foreach(var camera	in	kService.cameraManager.cameras)
		{
			if( (bool) camera && (bool) camera.gameObject && Array.IndexOf(cGo, camera.gameObject)<0 )
			{
				camera.gameObject.SendMessage(methodName, _params, SendMessageOptions.DontRequireReceiver);
				cGo = cGo.Concat(new GameObject[] {camera.gameObject}).ToArray();
			}
		}
		// Window duplicates are tracked separately from cameras, so an object that is both a
		// camera and a window can be messaged twice.
		var cWo = new GameObject[] {};
		foreach(var win	in	kWindowManager.windows)
		{
			// Text game windows and exercise export windows never receive hub events through this
			// path.
			if( (bool) win && (bool) win.gameObject && Array.IndexOf(cWo, win.gameObject)<0 && !(win is kTextGameWindow) && !(win is WindowExerciseExport))
			{
				win.gameObject.SendMessage(methodName, _params, SendMessageOptions.DontRequireReceiver);
				cWo = cWo.Concat(new GameObject[] {win.gameObject}).ToArray();
			}
		}
	}

	// MBP Extend: Send message to registered receivers (messengers/script owners)
	public virtual void SendMsgToReceivers(string methodName, object[] _params)
	{
		// Entries are handled in array order. Receivers registered earlier hear an event first.
		int i = 0;
		while(i < receivers.Length)
		{
			// The service object is skipped because BroadcastMsgToService has already reached it.
			// This avoids a second delivery. Null or destroyed receivers are skipped.
			if( receivers[i] != null && receivers[i].receiver != null && kService.self != null && kService.self.gameObject != null && receivers[i].receiver != kService.self.gameObject )
			{
				// An entry flagged receiveAfterSceneStarted gets nothing until
				// kGlobals.sceneStarted is true. Unflagged entries always receive.
				if(kGlobals.sceneStarted || !receivers[i].receiveAfterSceneStarted)
				{
					switch(receivers[i].sendingMethod)
					{
						case MessageSendingMethod.Send:
							SendMsg (receivers[i].receiver, methodName, _params);
							break;
						case MessageSendingMethod.Broadcast:
							BroadcastMsg (receivers[i].receiver, methodName, _params);
							break;
						// A sending method other than Send or Broadcast means the receiver is
						// registered but never messaged.
						default:
							break;
					}
				}
			}
			i++;
		}
	}

	// MBP Extend: Add an object to notify its OnSendMsg etc. functions
	public virtual void AddToReceivers(GameObject receiver, MessageSendingMethod sendingMethod = MessageSendingMethod.Send, bool receiveAfterSceneStarted = false)
	{
		// Registering an object twice updates its existing entry and never adds a duplicate. The
		// array therefore holds each GameObject at most once.
		int Index = GetReceiverIndex (receiver);
		if(Index == -1)
		{
			EventReceiverStruct newReceiver = new EventReceiverStruct();
			newReceiver.receiver = receiver;
			newReceiver.receiveAfterSceneStarted = receiveAfterSceneStarted;
			newReceiver.sendingMethod = sendingMethod;
			// Concat plus ToArray builds a new array, so an enumeration of the old array already
			// in progress is not disturbed by this append.
			receivers = receivers.Concat (new EventReceiverStruct[]{newReceiver}).ToArray ();
		}
		else
		{
			// Only the mode and the scene-start flag change. The entry keeps its position in the
			// delivery order.
			receivers[Index].sendingMethod = sendingMethod;
			receivers[Index].receiveAfterSceneStarted = receiveAfterSceneStarted;
		}
	}

	// MBP Extend: Gets the index of an object in the receivers list
	public virtual int GetReceiverIndex(GameObject receiver)
	{
		// A linear search returning the first match. Because Unity's == treats destroyed objects
		// as null, passing null can match an entry whose object was destroyed.
		int i = 0;
		while(i < receivers.Length)
		{
			if(receiver == receivers[i].receiver)
			{
				return i;
			}
			i++;
		}
		return -1;
	}

	// MBP Extend: Is an object registered as receiver?
	public virtual bool IsObjectReceiver(GameObject objectReference)
	{
		// Gives the same answer as GetReceiverIndex(objectReference) != -1.
		bool Result = false;
		int i = 0;
		while(i < receivers.Length)
		{
			if(objectReference == receivers[i].receiver)
			{
				Result = true;
				break;
			}
			i++;
		}
		return Result;
	}

	// MBP Extend: Send an event notification to js
	// For advanced use via script extern functions
	public virtual void ExternalEval(string param)
	{
	}
	
	// MBP Extend: Calls a custom event processor
	public virtual void DoCustomEvent(GameObject toObject, string methodName, object[] _params)
	{
		// Message only one receiver
		if( (bool) toObject )
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}
	
	// MBP Extend: Calls a custom event processor
	public virtual void DoCustomEvent(string methodName, object[] _params)
	{
		// A null target selects the full fan-out: service, attached objects, then receivers.
		DoCustomEvent(null, methodName, _params);
	}

	public virtual void DoInitStart(GameObject toObject)
	{
		string methodName = "OnInitStart";
		// Events with no payload still send a one-element array holding null, so handlers always
		// receive an object[] argument.
		object[] _params = new object[]{null};
		// Message only one receiver
		if( (bool) toObject )
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// The host page is told only in JavaScript mode. The typeof guard makes a missing page
		// function a no-op.
		if(k.service.telriLiaCommunicationMode == TelriLiaCommunicationMode.JavaScript)
			ExternalEval("if (typeof OnInitStart == 'function') OnInitStart();");
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoInitStart()
	{
		DoInitStart(null);
	}

	public virtual void DoReady(GameObject toObject)
	{
		string methodName = "OnReady";
		object[] _params = new object[]{null};
		// Message only one receiver
		if( (bool) toObject )
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// In InternalService mode the ready request is queued first and then flushed. Reversing
		// the two calls would send without the request.
		if(k.service.telriLiaCommunicationMode == TelriLiaCommunicationMode.JavaScript)
			ExternalEval("if (typeof OnReady == 'function') OnReady();");
		else if(k.service.telriLiaCommunicationMode == TelriLiaCommunicationMode.InternalService)
		{
			// Add OnReady request to TelriLia JSON service
			k.telriLiaJsonInspector.AddReadyFunction();
			k.service.SendMsgToTelriLia();
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoReady()
	{
		DoReady(null);
	}

	public virtual void DoScreenResize(GameObject toObject, VirtualScreenRect rect, float width, float height, bool physicalScreenChanged)
	{
		string methodName = "OnScreenResize";
		// gameScreenRect, width, height, physicalScreenChanged, wasResized
		object[] _params = new object[]{rect,width,height,physicalScreenChanged,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoScreenResize(VirtualScreenRect rect, float width, float height, bool physicalScreenChanged)
	{
		DoScreenResize(null, rect, width, height, physicalScreenChanged);
	}

	public virtual void DoScreenOrientationChanged(GameObject toObject, ScreenOrientation fromOrientation, ScreenOrientation toOrientation)
	{
		string methodName = "OnScreenOrientationChanged";
		// formOrientation, toOrientation
		object[] _params = new object[]{fromOrientation,toOrientation,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoScreenOrientationChanged(ScreenOrientation fromOrientation, ScreenOrientation toOrientation)
	{
		DoScreenOrientationChanged(null, fromOrientation, toOrientation);
	}

	public virtual void DoJoystickMoveTurn(GameObject toObject, float move, float turn)
	{
		// The float form maps move to the y axis and turn to the x axis. Example: move 0.5 and
		// turn -1 become (0, 0.5) and (-1, 0).
		DoJoystickMoveTurn(toObject, new Vector2(0f, move), new Vector2(turn, 0f));
	}
	
	public virtual void DoJoystickMoveTurn(GameObject toObject, Vector2 move, Vector2 turn)
	{
		string methodName = "OnJoystickMoveTurn";
		// move, turn
		object[] _params = new object[]{move,turn,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoJoystickMoveTurn(float move, float turn)
	{
		// The cast picks the GameObject overload, so the float pair is not read as the Vector2
		// form.
		DoJoystickMoveTurn((GameObject) null, move, turn);
	}

	// MBP Extend: Notify receivers that MBook wants to send a message (for MBP Extend)
	public virtual void DoSendJsonMsgToTelriLia(string json)
	{
		// Only registered receivers get this event. The service, cameras and windows do not, and
		// nothing is logged. The payload has no trailing null.
		string methodName = "OnSendJsonMsgToTelriLia";
		// json
		object[] _params = new object[]{json};
		// Don't send event on empty message
		if(!string.IsNullOrEmpty(json) && json != "")
			SendMsgToReceivers(methodName, _params);
	}

    // MBP Extend: Sending Anaglyph States (for MBP Extend)
    public virtual void DoSetAnaglyph(GameObject toObject, bool activated)
    {
        string methodName = "OnSetAnaglyph";
        // activated
        object[] _params = new object[]{activated,null};
        // Message only one receiver
        if((bool) toObject)
            BroadcastMsg(toObject, methodName, _params);
            else
            {
                // Notify service object, target receivers...
                BroadcastMsgToService(methodName, _params);
                // Notify all attached objects (cameras, user interface)
                SendMsgToAttachedObjects(methodName, _params);
                // Notify registered receivers
                SendMsgToReceivers(methodName, _params);
            }
            // Log event
            LogEvent(methodName, _params);
    }

    public virtual void DoSetAnaglyph(bool activated)
    {
        DoSetAnaglyph((GameObject) null, activated);
    }

    // MBP Extend: Sending Demo States (for MBP Extend)
    public virtual void DoSetDemo(GameObject toObject, bool activated)
    {
        string methodName = "OnSetDemo";
        // activated
        object[] _params = new object[]{activated,null};
        // Message only one receiver
        if((bool) toObject)
            BroadcastMsg(toObject, methodName, _params);
            else
            {
                // Notify service object, target receivers...
                BroadcastMsgToService(methodName, _params);
                // Notify all attached objects (cameras, user interface)
                SendMsgToAttachedObjects(methodName, _params);
                // Notify registered receivers
                SendMsgToReceivers(methodName, _params);
            }
            // Log event
            LogEvent(methodName, _params);
    }

    public virtual void DoSetDemo(bool activated)
    {
        DoSetDemo((GameObject) null, activated);
    }

		// MBP Extend: Sending log messages
	public virtual void DoLogChanged(GameObject toObject, string logString, string stackTraceString)
	{
		// This event is dispatched but not passed to LogEvent.
		string methodName = "OnLogChanged";
		// logString, stackTraceString
		object[] _params = new object[]{logString,stackTraceString,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
	}

	public virtual void DoLogChanged(string logString, string stackTraceString)
	{
		DoLogChanged(null, logString, stackTraceString);
	}

	public virtual void DoBeforeCameraChange(GameObject toObject, kCameraControl fromCamera, kCameraControl toCamera, CameraChangeMethod method, FlyingStruct flyingStruct, FadingStruct fadingStruct)
	{
		string methodName = "OnBeforeCameraChange";
		// fromCamera, toCamera, flyingStruct, fadingStruct
		object[] _params = new object[]{fromCamera,toCamera,method,flyingStruct,fadingStruct,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoBeforeCameraChange(kCameraControl fromCamera, kCameraControl toCamera, CameraChangeMethod method, FlyingStruct flyingStruct, FadingStruct fadingStruct)
	{
		DoBeforeCameraChange(null, fromCamera, toCamera, method, flyingStruct, fadingStruct);
	}

	public virtual void DoCameraChanged(GameObject toObject, kCameraControl fromCamera, kCameraControl toCamera, CameraChangeMethod method, FlyingStruct flyingStruct, FadingStruct fadingStruct)
	{
		// After its own dispatch and log, this also raises OnCameraChange with the same arguments
		// and target. Listeners therefore get OnCameraChanged first and then OnCameraChange, and
		// two log lines appear.
		string methodName = "OnCameraChanged";
		// fromCamera, toCamera, flyingStruct, fadingStruct
		object[] _params = new object[]{fromCamera,toCamera,method,flyingStruct,fadingStruct,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);

		// One event tool for both types...
		DoCameraChange(toObject, fromCamera, toCamera, method, flyingStruct, fadingStruct);
	}

	public virtual void DoCameraChanged(kCameraControl fromCamera, kCameraControl toCamera, CameraChangeMethod method, FlyingStruct flyingStruct, FadingStruct fadingStruct)
	{
		DoCameraChanged(null, fromCamera, toCamera, method, flyingStruct, fadingStruct);
	}

	public virtual void DoCameraChange(GameObject toObject, kCameraControl fromCamera, kCameraControl toCamera, CameraChangeMethod method, FlyingStruct flyingStruct, FadingStruct fadingStruct)
	{
		string methodName = "OnCameraChange";
		// fromCamera, toCamera, flyingStruct, fadingStruct
		object[] _params = new object[]{fromCamera,toCamera,method,flyingStruct,fadingStruct,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoCameraChange(kCameraControl fromCamera, kCameraControl toCamera, CameraChangeMethod method, FlyingStruct flyingStruct, FadingStruct fadingStruct)
	{
		DoCameraChange(null, fromCamera, toCamera, method, flyingStruct, fadingStruct);
	}

	/// <summary>
	/// The old name still works: the call is forwarded to OnCameraFadedOut and then a deprecation
	/// warning is logged on each call.
	/// </summary>
	public virtual void DoCameraFaded(GameObject toObject, kCameraControl fromCamera, kCameraControl toCamera, FadingStruct fadingStruct)
	{
		// Change to DoCameraFadedOut
		DoCameraFadedOut(toObject, fromCamera, toCamera, fadingStruct);
		// Log event
		RenderSharp.Debug.LogWarning(kLogMessages.WRN_DEPRECATED_EVENT_CAMERAFADED);
	}

	public virtual void DoCameraFaded(kCameraControl fromCamera, kCameraControl toCamera, FadingStruct fadingStruct)
	{
		DoCameraFaded(null, fromCamera, toCamera, fadingStruct);
	}

	public virtual void DoCameraFadedOut(GameObject toObject, kCameraControl fromCamera, kCameraControl toCamera, FadingStruct fadingStruct)
	{
		string methodName = "OnCameraFadedOut";
		// fromCamera, toCamera, fadingStruct
		object[] _params = new object[]{fromCamera,toCamera,fadingStruct,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoCameraFadedOut(kCameraControl fromCamera, kCameraControl toCamera, FadingStruct fadingStruct)
	{
		DoCameraFadedOut(null, fromCamera, toCamera, fadingStruct);
	}

	public virtual void DoCameraFadingIn(GameObject toObject, kCameraControl fromCamera, kCameraControl toCamera, FadingStruct fadingStruct)
	{
		string methodName = "OnCameraFadingIn";
		// fromCamera, toCamera, fadingStruct
		object[] _params = new object[]{fromCamera,toCamera,fadingStruct,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoCameraFadingIn(kCameraControl fromCamera, kCameraControl toCamera, FadingStruct fadingStruct)
	{
		DoCameraFadingIn(null, fromCamera, toCamera, fadingStruct);
	}

	public virtual void DoSpecialCameraSwitch(GameObject toObject, kCameraControl fromCamera, kCameraControl toCamera)
	{
		string methodName = "OnSpecialCameraSwitch";
		// fromCamera, toCamera
		object[] _params = new object[]{fromCamera,toCamera,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoSpecialCameraSwitch(kCameraControl fromCamera, kCameraControl toCamera)
	{
		DoSpecialCameraSwitch(null, fromCamera, toCamera);
	}

	public virtual void DoSpecialCameraMatch(GameObject toObject, kCameraControl fromCamera, kCameraControl toCamera)
	{
		string methodName = "OnSpecialCameraMatch";
		// fromCamera, toCamera
		object[] _params = new object[]{fromCamera,toCamera,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoSpecialCameraMatch(kCameraControl fromCamera, kCameraControl toCamera)
	{
		DoSpecialCameraMatch(null, fromCamera, toCamera);
	}

	public virtual void DoCameraZoom(GameObject toObject, float distance, float relativeZoom)
	{
		string methodName = "OnCameraZoom";
		// distance, relativeZoom
		object[] _params = new object[]{distance,relativeZoom,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoCameraZoom(float distance, float relativeZoom)
	{
		DoCameraZoom(null, distance, relativeZoom);
	}

	public virtual void DoDataLoaded(GameObject toObject)
	{
		string methodName = "OnDataLoaded";
		// Load events from here on differ only in name and payload. Each ends by logging through
		// LogEvent when logEvents is set.
		object[] _params = new object[]{null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoDataLoaded()
	{
		DoDataLoaded(null);
	}

	public virtual void DoDataLoadError(GameObject toObject, string url, string errorMessage)
	{
		string methodName = "OnDataLoadError";
		// url, errorMessage
		object[] _params = new object[]{url,errorMessage};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoDataLoadError(GameObject toObject, string url)
	{
		// A missing error message is sent as an empty string, not null.
		DoDataLoadError(toObject, url, "");
	}
	
	public virtual void DoDataLoadError(string url, string errorMessage)
	{
		DoDataLoadError(null, url, errorMessage);
	}

	public virtual void DoDataLoadError(string url)
	{
		DoDataLoadError(null, url, "");
	}

	public virtual void DoDataLoadTimeout(GameObject toObject)
	{
		string methodName = "OnDataLoadTimeout";
		object[] _params = new object[]{null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoDataLoadTimeout()
	{
		DoDataLoadTimeout(null);
	}

	public virtual void DoFatalError(GameObject toObject, kAsset script)
	{
		string methodName = "OnFatalError";
		// script
		object[] _params = new object[]{script,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoFatalError(kAsset script)
	{
		DoFatalError(null, script);
	}

	public virtual void DoRunsWithoutExternalData(GameObject toObject)
	{
		string methodName = "OnRunsWithoutExternalData";
		object[] _params = new object[]{null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoRunsWithoutExternalData()
	{
		DoRunsWithoutExternalData(null);
	}

	public virtual void DoLanguageChanged(GameObject toObject, string fromLanguageId, string toLanguageId)
	{
		string methodName = "OnLanguageChanged";
		// fromLanguageId, toLanguageId
		object[] _params = new object[]{fromLanguageId,toLanguageId, null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoLanguageChanged(string fromLanguageId, string toLanguageId)
	{
		DoLanguageChanged(null, fromLanguageId, toLanguageId);
	}

	public virtual void DoSecondaryLanguageChanged(GameObject toObject, string fromLanguageId, string toLanguageId)
	{
		string methodName = "OnSecondaryLanguageChanged";
		// fromLanguageId, toLanguageId
		object[] _params = new object[]{fromLanguageId,toLanguageId, null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoSecondaryLanguageChanged(string fromLanguageId, string toLanguageId)
	{
		DoSecondaryLanguageChanged(null, fromLanguageId, toLanguageId);
	}

	public virtual void DoContrastChanged(GameObject toObject, float contrast)
	{
		string methodName = "OnContrastChanged";
		// contrast
		object[] _params = new object[]{contrast,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoContrastChanged(float contrast)
	{
		DoContrastChanged(null, contrast);
	}

	public virtual void DoExternalApplicationQuit(ApplicationQuitEvent eventReference)
	{
		// External quit goes to registered receivers only. The service and the attached objects
		// are not notified.
		string methodName = "OnExternalApplicationQuit";
		// eventReference
		object[] _params = new object[]{eventReference,null};
		// Notify registered receivers
		SendMsgToReceivers(methodName, _params);
		// Log event
		LogEvent(methodName, _params);
	}
	
	public virtual void DoExternalLoaded(GameObject toObject, string id, string url, FileType fileType, ExternalFileStruct file, bool alreadyLoaded)
	{
		string methodName = "OnExternalLoaded";
		// id, url, fileType, file, alreadyLoaded
		object[] _params = new object[]{id,url,fileType,file,alreadyLoaded,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoExternalLoaded(string id, string url, FileType fileType, ExternalFileStruct file, bool alreadyLoaded)
	{
		DoExternalLoaded(null, id, url, fileType, file, alreadyLoaded);
	}

	public virtual void DoExternalLoadError(GameObject toObject, string id, string url, FileType fileType, string errorMessage)
	{
		string methodName = "OnExternalLoadError";
		// id, url, fileType, errorMessage
		object[] _params = new object[]{id,url,fileType,errorMessage,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoExternalLoadError(string id, string url, FileType fileType, string errorMessage)
	{
		DoExternalLoadError(null, id, url, fileType, errorMessage);
	}

	public virtual void DoExternalLoadTimeout(GameObject toObject, string id, string url, FileType fileType)
	{
		string methodName = "OnExternalLoadTimeout";
		// id, url, fileType
		object[] _params = new object[]{id,url,fileType,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoExternalLoadTimeout(string id, string url, FileType fileType)
	{
		DoExternalLoadTimeout(null, id, url, fileType);
	}


	// *******************
	// text & texture events
	// *******************

	public virtual void DoTextModeChanged(GameObject toObject, TextMode textMode)
	{
		string methodName = "OnTextModeChanged";
		// textMode
		object[] _params = new object[]{textMode,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoTextModeChanged(TextMode textMode)
	{
		DoTextModeChanged(null, textMode);
	}

	public virtual void DoText2DClick(GameObject toObject, kText2D text2D, TextRegion region)
	{
		string methodName = "OnText2DClick";
		// text2D
		object[] _params = new object[]{text2D,region,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoText2DClick(kText2D text2D, TextRegion region)
	{
		DoText2DClick(null, text2D, region);
	}

	public virtual void DoText2DDoubleClick(GameObject toObject, kText2D text2D, TextRegion region)
	{
		string methodName = "OnText2DDoubleClick";
		// text2D
		object[] _params = new object[]{text2D,region,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoText2DDoubleClick(kText2D text2D, TextRegion region)
	{
		DoText2DDoubleClick(null, text2D, region);
	}

	public virtual void DoText3DClick(GameObject toObject, kText3D text3D, TextRegion region)
	{
		string methodName = "OnText3DClick";
		// text3D
		object[] _params = new object[]{text3D,region,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoText3DClick(kText3D text3D, TextRegion region)
	{
		DoText3DClick(null, text3D, region);
	}

	public virtual void DoText3DDoubleClick(GameObject toObject, kText3D text3D, TextRegion region)
	{
		string methodName = "OnText3DDoubleClick";
		// text3D
		object[] _params = new object[]{text3D,region,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoText3DDoubleClick(kText3D text3D, TextRegion region)
	{
		DoText3DDoubleClick(null, text3D, region);
	}


	// *******************
	// ui events
	// *******************
	
	public virtual void DoLogoClick(GameObject toObject, bool fullScreen)
	{
		string methodName = "OnLogoClick";
		// fullScreen
		object[] _params = new object[]{fullScreen,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoLogoClick(bool fullScreen)
	{
		DoLogoClick(null, fullScreen);
	}


	// *******************
	// ui events
	// *******************

	public virtual void DoDrawToolPencilClick(GameObject toObject, bool state)
	{
		string methodName = "OnDrawToolPencilClick";
		// state
		object[] _params = new object[]{state,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
		{
			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoDrawToolPencilClick(bool state)
	{
		DoDrawToolPencilClick(null, state);
	}
	
	
	// *******************
	// ui events
	// *******************
	
	public virtual void DoRelativeFontSizeChanged(GameObject toObject, float relativeFontSize)
	{
		string methodName = "OnRelativeFontSizeChanged";
		// relativeFontSize
		object[] _params = new object[]{relativeFontSize,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
		{
			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}
	
	public virtual void DoRelativeFontSizeChanged(float relativeFontSize)
	{
		DoRelativeFontSizeChanged(null, relativeFontSize);
	}


	// *******************
	// ui events
	// *******************

	public virtual void DoSceneChanged(GameObject toObject, int fromSceneIndex, int toSceneIndex)
	{
		string methodName = "OnSceneChanged";
		// fromSceneIndex, toSceneIndex
		object[] _params = new object[]{fromSceneIndex,toSceneIndex,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoSceneChanged(int fromSceneIndex, int toSceneIndex)
	{
		DoSceneChanged(null, fromSceneIndex, toSceneIndex);
	}


	// *******************
	// ui events
	// *******************

	public virtual void DoPerformanceLevelChanged(GameObject toObject, PerformanceLevel level)
	{
		string methodName = "OnPerformanceLevelChanged";
		// level
		object[] _params = new object[]{level,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoPerformanceLevelChanged(PerformanceLevel level)
	{
		DoPerformanceLevelChanged(null, level);
	}


	// *******************
	// ui events
	// *******************

	public virtual void DoClickedAnywhere(GameObject toObject, ClickPosition position, ClickedButton button)
	{
		// Click and pointer events are not logged while test mode is enabled with its console
		// shown. In every other case they are logged.
		string methodName = "OnClickedAnywhere";
		// position, button
		object[] _params = new object[] {position,button,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		if(! kService.testMode.enabled || ! kService.testMode.showConsole)
			LogEvent(methodName, _params);
	}

	public virtual void DoClickedAnywhere(ClickPosition position, ClickedButton button)
	{
		DoClickedAnywhere(null, position, button);
	}

	public virtual void DoPointerMoved(GameObject toObject)
	{
		string methodName = "OnPointerMoved";
		// Pointer moves share the test-mode logging exception of OnClickedAnywhere.
		object[] _params = new object[] {null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		if(! kService.testMode.enabled || ! kService.testMode.showConsole)
			LogEvent(methodName, _params);
	}

	public virtual void DoPointerMoved()
	{
		DoPointerMoved(null);
	}

	public virtual void DoLongClicked(GameObject toObject, ClickPosition position)
	{
		string methodName = "OnLongClicked";
		// position
		object[] _params = new object[] {position,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoLongClicked(ClickPosition position)
	{
		DoLongClicked(null, position);
	}
	
	public virtual void DoRightClicked(GameObject toObject, ClickPosition position)
	{
		string methodName = "OnRightClicked";
		// position
		object[] _params = new object[] {position,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoRightClicked(ClickPosition position)
	{
		DoRightClicked(null, position);
	}

	public virtual void DoDoubleClicked(GameObject toObject, ClickPosition position)
	{
		string methodName = "OnDoubleClicked";
		// position
		object[] _params = new object[] {position,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoDoubleClicked(ClickPosition position)
	{
		DoDoubleClicked(null, position);
	}

	public virtual void DoHintShow(GameObject toObject, HintStruct hint)
	{
		string methodName = "OnHintShow";
		// hint
		object[] _params = new object[] {hint,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoHintShow(HintStruct hint)
	{
		DoHintShow(null, hint);
	}

	public virtual void DoHintHide(GameObject toObject, HintStruct hint)
	{
		string methodName = "OnHintHide";
		// hint
		object[] _params = new object[] {hint,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoHintHide(HintStruct hint)
	{
		DoHintHide(null, hint);
	}

	public virtual void DoThumbnailShow(GameObject toObject, ThumbnailStruct thumbnail)
	{
		string methodName = "OnThumbnailShow";
		// thumbnail
		object[] _params = new object[] {thumbnail,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoThumbnailShow(ThumbnailStruct thumbnail)
	{
		DoThumbnailShow(null, thumbnail);
	}

	public virtual void DoThumbnailHide(GameObject toObject, ThumbnailStruct thumbnail)
	{
		string methodName = "OnThumbnailHide";
		// thumbnail
		object[] _params = new object[] {thumbnail,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoThumbnailHide(ThumbnailStruct thumbnail)
	{
		DoThumbnailHide(null, thumbnail);
	}

	public virtual void DoPopupMenuShow(GameObject toObject)
	{
		string methodName = "OnPopupMenuShow";
		object[] _params = new object[] {null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoPopupMenuShow()
	{
		DoPopupMenuShow(null);
	}

	public virtual void DoPopupMenuHide(GameObject toObject)
	{
		string methodName = "OnPopupMenuHide";
		object[] _params = new object[] {null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoPopupMenuHide()
	{
		DoPopupMenuHide(null);
	}

	public virtual void DoSubmenuShow(GameObject toObject, PopupMenuItemStruct parentItem)
	{
		string methodName = "OnSubmenuShow";
		// parentItem
		object[] _params = new object[] {parentItem,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoSubmenuShow(PopupMenuItemStruct parentItem)
	{
		DoSubmenuShow(null, parentItem);
	}

	public virtual void DoSubmenuHide(GameObject toObject, PopupMenuItemStruct parentItem)
	{
		string methodName = "OnSubmenuHide";
		// parentItem
		object[] _params = new object[] {parentItem,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoSubmenuHide(PopupMenuItemStruct parentItem)
	{
		DoSubmenuHide(null, parentItem);
	}

	public virtual void DoSkinChanged(GameObject toObject, SkinStruct skin)
	{
		string methodName = "OnSkinChanged";
		// skin
		object[] _params = new object[] {skin,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoSkinChanged(SkinStruct skin)
	{
		DoSkinChanged(null, skin);
	}

	public virtual void DoSkinLoaded(GameObject toObject, string id, string url, SkinStruct skin)
	{
		string methodName = "OnSkinLoaded";
		// id, url, skin
		object[] _params = new object[] {id,url,skin,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoSkinLoaded(string id, string url, SkinStruct skin)
	{
		DoSkinLoaded(null, id, url, skin);
	}

	public virtual void DoSkinReady(GameObject toObject, SkinStruct skin)
	{
		string methodName = "OnSkinReady";
		// skin
		object[] _params = new object[] {skin,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoSkinReady(SkinStruct skin)
	{
		DoSkinReady(null, skin);
	}

	public virtual void DoSkinLoadError(GameObject toObject, string id, string url, string errorMessage)
	{
		string methodName = "OnSkinLoadError";
		// id, url, errorMessage
		object[] _params = new object[] {id,url,errorMessage,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoSkinLoadError(string id, string url, string errorMessage)
	{
		DoSkinLoadError(null, id, url, errorMessage);
	}

	public virtual void DoToolButtonClick(GameObject toObject, ToolButtonStruct button)
	{
		string methodName = "OnToolButtonClick";
		// button
		object[] _params = new object[] {button,null};
		// Besides the generic event, a per-button event name is built from the id. Example: id
		// "Zoom" gives "OnToolButtonZoomClick". It is empty and never sent when button is null.
		string specificMethodName = "";
		if(button != null)
			specificMethodName = "OnToolButton" + button.id + "Click";
		// Message only one receiver
		if((bool) toObject)
		{
			// The generic message is always sent before the specific one, so a target that handles
			// both sees the generic one first.
			BroadcastMsg(toObject, methodName, _params);
			if(button != null)
				BroadcastMsg(toObject, specificMethodName, _params);
		}	
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
			if(button != null)
			{
				// Notify service object, target receivers...
				BroadcastMsgToService(specificMethodName, _params);
				// Notify all attached objects (cameras, user interface)
				SendMsgToAttachedObjects(specificMethodName, _params);
				// Notify registered receivers
				SendMsgToReceivers(specificMethodName, _params);
			}
			
		}
		// Log event
		LogEvent(methodName, _params);
		// A specific event is logged only when it was built, so a null button yields a single log
		// line.
		if(button != null)
			LogEvent(specificMethodName, _params);
	}

	public virtual void DoToolButtonClick(ToolButtonStruct button)
	{
		DoToolButtonClick(null, button);
	}

	public virtual void DoToolButtonChange(GameObject toObject, ToolButtonStruct button, float value)
	{
		string methodName = "OnToolButtonChange";
		// button, value
		object[] _params = new object[] {button,value,null};
		// Example: id "Zoom" gives "OnToolButtonZoomChange". The payload is the same array as the
		// generic event.
		string specificMethodName = "";
		if(button != null)
			specificMethodName = "OnToolButton" + button.id + "Change";
		// Message only one receiver
		if((bool) toObject)
		{
			BroadcastMsg(toObject, methodName, _params);
			if(button != null)
				BroadcastMsg(toObject, specificMethodName, _params);
		}
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
			if(button != null)
			{
				// Notify service object, target receivers...
				BroadcastMsgToService(specificMethodName, _params);
				// Notify all attached objects (cameras, user interface)
				SendMsgToAttachedObjects(specificMethodName, _params);
				// Notify registered receivers
				SendMsgToReceivers(specificMethodName, _params);
			}
		}
		// Log event
		LogEvent(methodName, _params);
		if(button != null)
			LogEvent(specificMethodName, _params);
	}

	public virtual void DoToolButtonChange(ToolButtonStruct button, float value)
	{
		DoToolButtonChange(null, button, value);
	}


	// *******************
	// control bar events
	// *******************

	public virtual void DoControlButtonClick(GameObject toObject, ControlButtonStruct button, ControlButtonStruct lastButton)
	{
		string methodName = "OnControlButtonClick";
		// button, previousButton
		object[] _params = new object[] {button,lastButton,null};
		// Example: id "Play" gives "OnControlButtonPlayClick".
		string specificMethodName = "";
		if(button != null)
			specificMethodName = "OnControlButton" + button.id + "Click";
		// Message only one receiver
		if((bool) toObject)
		{
			BroadcastMsg(toObject, methodName, _params);
			if(button != null)
				BroadcastMsg(toObject, specificMethodName, _params);
		}	
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
			// For control buttons the specific event goes to attached objects and receivers, but
			// not to the service hierarchy. Only the generic event reaches the service.
			if(button != null)
			{
				// Notify all attached objects (cameras, user interface)
				SendMsgToAttachedObjects(specificMethodName, _params);
				// Notify registered receivers
				SendMsgToReceivers(specificMethodName, _params);
			}
			
		}
		// Log event
		LogEvent(methodName, _params);
		if(button != null)
			LogEvent(specificMethodName, _params);
	}

	public virtual void DoControlButtonClick(ControlButtonStruct button, ControlButtonStruct lastButton)
	{
		DoControlButtonClick(null, button, lastButton);
	}

	public virtual void DoControlIconClick(GameObject toObject, ControlIconStruct icon)
	{
		string methodName = "OnControlIconClick";
		// icon
		object[] _params = new object[] {icon,null};
		// Example: id "Info" gives "OnControlIconInfoClick".
		string specificMethodName = "";
		if(icon != null)
			specificMethodName = "OnControlIcon" + icon.id + "Click";
		// Message only one receiver
		if((bool) toObject)
		{
			BroadcastMsg(toObject, methodName, _params);
			if(icon != null)
				BroadcastMsg(toObject, specificMethodName, _params);
		}	
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
			// As with control buttons, the per-icon event skips the service hierarchy.
			if(icon != null)
			{
				// Notify all attached objects (cameras, user interface)
				SendMsgToAttachedObjects(specificMethodName, _params);
				// Notify registered receivers
				SendMsgToReceivers(specificMethodName, _params);
			}
			
		}
		// Log event
		LogEvent(methodName, _params);
		if(icon != null)
			LogEvent(specificMethodName, _params);
	}

	public virtual void DoControlIconClick(ControlIconStruct icon)
	{
		DoControlIconClick(null, icon);
	}
	
	
	
	// *******************
	// popup menu events
	// *******************

	public virtual void DoPopupMenuItemClick(GameObject toObject, PopupMenuItemStruct item, PopupMenuItemRegion region)
	{
		string methodName = "OnPopupMenuItemClick";
		// item
		object[] _params = new object[] {item,region,null};
		// Example: id "Reset" gives "OnPopupMenuItemResetClick".
		string specificMethodName = "";
		if(item != null)
			specificMethodName = "OnPopupMenuItem" + item.id + "Click";
		// Message only one receiver
		if((bool) toObject)
		{
			BroadcastMsg(toObject, methodName, _params);
			if(item != null)
				BroadcastMsg(toObject, specificMethodName, _params);
		}	
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
			if(item != null)
			{
				// Notify service object, target receivers...
				BroadcastMsgToService(specificMethodName, _params);
				// Notify all attached objects (cameras, user interface)
				SendMsgToAttachedObjects(specificMethodName, _params);
				// Notify registered receivers
				SendMsgToReceivers(specificMethodName, _params);
			}
			
		}
		// Log event
		LogEvent(methodName, _params);
		if(item != null)
			LogEvent(specificMethodName, _params);
	}

	public virtual void DoPopupMenuItemClick(PopupMenuItemStruct item, PopupMenuItemRegion region)
	{
		DoPopupMenuItemClick(null, item, region);
	}

	public virtual void DoPopupMenuItemChange(GameObject toObject, PopupMenuItemStruct item, float value)
	{
		string methodName = "OnPopupMenuItemChange";
		// item, value
		object[] _params = new object[] {item,value,null};
		string specificMethodName = "";
		if(item != null)
			specificMethodName = "OnPopupMenuItem" + item.id + "Change";
		// Message only one receiver
		if((bool) toObject)
		{
			BroadcastMsg(toObject, methodName, _params);
			if(item != null)
				BroadcastMsg(toObject, specificMethodName, _params);
		}
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
			if(item != null)
			{
				// Notify service object, target receivers...
				BroadcastMsgToService(specificMethodName, _params);
				// Notify all attached objects (cameras, user interface)
				SendMsgToAttachedObjects(specificMethodName, _params);
				// Notify registered receivers
				SendMsgToReceivers(specificMethodName, _params);
			}
		}
		// Log event
		LogEvent(methodName, _params);
		if(item != null)
			LogEvent(specificMethodName, _params);
	}

	public virtual void DoPopupMenuItemChange(PopupMenuItemStruct item, float value)
	{
		DoPopupMenuItemChange(null, item, value);
	}

	public virtual void DoSubmenuItemClick(GameObject toObject, PopupMenuItemStruct parentItem, SubmenuItemStruct submenuItem, SubmenuItemRegion region)
	{
		string methodName = "OnSubmenuItemClick";
		// parentItem, submenuItem, region
		object[] _params = new object[] {parentItem,submenuItem,region,null};
		// The specific name uses the submenu item's id, not the parent's. Example: id "Red" gives
		// "OnSubmenuItemRedClick".
		string specificMethodName = "";
		if(submenuItem != null)
			specificMethodName = "OnSubmenuItem" + submenuItem.id + "Click";
		// Message only one receiver
		if((bool) toObject)
		{
			BroadcastMsg(toObject, methodName, _params);
			if(submenuItem != null)
				BroadcastMsg(toObject, specificMethodName, _params);
		}
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
			if(submenuItem != null)
			{
				// Notify service object, target receivers...
				BroadcastMsgToService(specificMethodName, _params);
				// Notify all attached objects (cameras, user interface)
				SendMsgToAttachedObjects(specificMethodName, _params);
				// Notify registered receivers
				SendMsgToReceivers(specificMethodName, _params);
			}
			
		}
		// Log event
		LogEvent(methodName, _params);
		if(submenuItem != null)
			LogEvent(specificMethodName, _params);
	}

	public virtual void DoSubmenuItemClick(PopupMenuItemStruct parentItem, SubmenuItemStruct submenuItem, SubmenuItemRegion region)
	{
		DoSubmenuItemClick(null, parentItem, submenuItem, region);
	}


	// *******************
	// sidebar events
	// *******************

	public virtual void DoControlBarShow(GameObject toObject)
	{
		string methodName = "OnControlBarShow";
		object[] _params = new object[] {null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoControlBarShow()
	{
		DoControlBarShow(null);
	}

	public virtual void DoControlBarHide(GameObject toObject)
	{
		string methodName = "OnControlBarHide";
		object[] _params = new object[] {null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoControlBarHide()
	{
		DoControlBarHide(null);
	}
	

	// *******************
	// toolbar events
	// *******************
	
	public virtual void DoToolBarShow(GameObject toObject)
	{
		string methodName = "OnToolBarShow";
		object[] _params = new object[] {null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoToolBarShow()
	{
		DoToolBarShow(null);
	}

	public virtual void DoToolBarHide(GameObject toObject)
	{
		string methodName = "OnToolBarHide";
		object[] _params = new object[] {null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoToolBarHide()
	{
		DoToolBarHide(null);
	}


	// *******************
	// toplist events
	// *******************
	
	public virtual void DoTitleChanged(GameObject toObject, string title)
	{
		string methodName = "OnTitleChanged";
		// title
		object[] _params = new object[] {title,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Character substitution only affects the string sent to the page. Scene listeners already
		// received the untouched title, and the InternalService branch never reaches this code.
		if(k.service.telriLiaCommunicationMode == TelriLiaCommunicationMode.JavaScript)
		{
			// Each key/value pair of the service data's "alternateCharacters" map replaces every
			// occurrence of its key in the title. The replacements apply in map order, so a later
			// pair sees the output of earlier ones.
			LitJson.JsonData alternateCharacters = kData.service;
			if(alternateCharacters != null && kJson.JsonContainsKey(alternateCharacters, "alternateCharacters"))
			{
				foreach(System.Collections.Generic.KeyValuePair<string, LitJson.JsonData> keyValuePair in alternateCharacters["alternateCharacters"])
				{
					// A failing pair is skipped, so the remaining substitutions still apply.
					try
					{
						string key = keyValuePair.Key;
						string val = kJson.JsonToString(keyValuePair.Value);
						title = title.Replace(key, val);
					}
					catch(Exception)
					{
				
					}
				}
			}
			// The title is escaped because it is placed inside a single-quoted JavaScript literal.
			ExternalEval("if (typeof OnTitleChanged == 'function') OnTitleChanged('" + EscapeJsString(title) + "');");
		}
		else if(k.service.telriLiaCommunicationMode == TelriLiaCommunicationMode.InternalService)
		{
			// Add OnTitleChanged request to TelriLia JSON service
			k.telriLiaJsonInspector.AddTitleFunction (title);
			k.service.SendMsgToTelriLia();
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoTitleChanged(string title)
	{
		DoTitleChanged(null, title);
	}
	
	
	// *******************
	// pages events
	// *******************
	
	public virtual void DoInfoSet(GameObject toObject, kInfoPage page)
	{
		string methodName = "OnInfoSet";
		// page
		object[] _params = new object[] {page,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}


	public virtual void DoInfoSet(kPage page)
	{
		// A page that is not a kInfoPage arrives as null in the OnInfoSet payload.
		DoInfoSet(null, page as kInfoPage);
	}

	public virtual void DoPageShow(GameObject toObject, kPage page)
	{
		string methodName = "OnPageShow";
		// page
		object[] _params = new object[] {page,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoPageShow(kPage page)
	{
		DoPageShow(null, page);
	}

	public virtual void DoOpen3DMessage(string id)
	{
		// This is neither broadcast in the scene nor sent to receivers. Only the InternalService
		// host is told, and the event is logged in every mode.
		string methodName = "OnOpen3D";
		// id
		object[] _params = new object[] { id, null };

		if(k.service.telriLiaCommunicationMode == TelriLiaCommunicationMode.InternalService)
		{
			// Add OnOpen3D request to TelriLia JSON service
			k.telriLiaJsonInspector.AddOpen3DFunction (id);
			k.service.SendMsgToTelriLia();
		}

		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoPageHide(GameObject toObject, kPage page)
	{
		string methodName = "OnPageHide";
		// page
		object[] _params = new object[] {page,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoPageHide(kPage page)
	{
		DoPageHide(null, page);
	}
	
	
	// *******************
	// custom window events
	// *******************
	
	public virtual void DoWindowShow(GameObject toObject, kCustomWindow window)
	{
		string methodName = "OnWindowShow";
		// window
		object[] _params = new object[] {window,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoWindowShow(kCustomWindow window)
	{
		DoWindowShow(null, window);
	}

	public virtual void DoWindowHide(GameObject toObject, kCustomWindow window, bool closedWithButton)
	{
		string methodName = "OnWindowHide";
		// window, closedWithButton
		object[] _params = new object[] {window,closedWithButton,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoWindowHide(kCustomWindow window, bool closedWithButton)
	{
		DoWindowHide(null, window, closedWithButton);
	}
	
	
	public virtual void DoWindowDialogClosed(GameObject toObject, string _wDialogId)
	{
		string methodName = "OnWindowDialogClosed";
		// dialog id
		object[] _params = new object[] { _wDialogId, null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoWindowDialogClosed(string _wDialogId)
	{
		DoWindowDialogClosed(null, _wDialogId);
	}

	// called when clicking on a button that references a
	// dialog in opendialogs section
	public virtual void DoOpenRelatedDialogClosed(GameObject toObject, string _relatedId)
	{
		string methodName = "OnOpenRelatedDialogClosed";
		// related id
		object[] _params = new object[] { _relatedId, null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoOpenRelatedDialogClosed(string _relatedId)
	{
		DoOpenRelatedDialogClosed(null, _relatedId);
	}
	
	// *******************
	// external events
	// *******************

	public virtual void DoAnimationPlayerPlay(GameObject toObject, AnimationListItem item)
	{
		string methodName = "OnAnimationPlayerPlay";
		// item
		object[] _params = new object[] {item,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoAnimationPlayerPlay(AnimationListItem item)
	{
		DoAnimationPlayerPlay(null, item);
	}

	public virtual void DoAnimationPlayerPause(GameObject toObject, AnimationListItem item)
	{
		string methodName = "OnAnimationPlayerPause";
		// item
		object[] _params = new object[] {item,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoAnimationPlayerPause(AnimationListItem item)
	{
		DoAnimationPlayerPause(null, item);
	}

	public virtual void DoSoundPlayerPlay(GameObject toObject, SoundListItem item)
	{
		string methodName = "OnSoundPlayerPlay";
		// item
		object[] _params = new object[] {item,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoSoundPlayerPlay(SoundListItem item)
	{
		DoSoundPlayerPlay(null, item);
	}

	public virtual void DoSoundPlayerPause(GameObject toObject, SoundListItem item)
	{
		string methodName = "OnSoundPlayerPause";
		// item
		object[] _params = new object[] {item,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoSoundPlayerPause(SoundListItem item)
	{
		DoSoundPlayerPause(null, item);
	}
	

	// *******************
	// settings
	// *******************
	
	public virtual void DoSettingClick(GameObject toObject, SettingsGroupStruct group, SettingStruct setting)
	{
		string methodName = "OnSettingClick";
		// group, setting
		object[] _params = new object[] {group,setting,null};
		string specificMethodName = "";
		if(setting != null)
			specificMethodName = "OnSetting" + setting.id + "Click";
		// Message only one receiver
		if((bool) toObject)
		{
			BroadcastMsg(toObject, methodName, _params);
			if(setting != null)
				BroadcastMsg(toObject, specificMethodName, _params);
		}	
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
			if(setting != null)
			{
				// Notify service object, target receivers...
				BroadcastMsgToService(specificMethodName, _params);
				// Notify all attached objects (cameras, user interface)
				SendMsgToAttachedObjects(specificMethodName, _params);
				// Notify registered receivers
				SendMsgToReceivers(specificMethodName, _params);
			}
			
		}
		// Log event
		LogEvent(methodName, _params);
		if(setting != null)
			LogEvent(specificMethodName, _params);
	}

	public virtual void DoSettingClick(SettingsGroupStruct group, SettingStruct setting)
	{
		DoSettingClick(null, group, setting);
	}

	public virtual void DoSettingChange(GameObject toObject, SettingsGroupStruct group, SettingStruct setting, float value)
	{
		string methodName = "OnSettingChange";
		// group, setting, value
		object[] _params = new object[] {group,setting,value,null};
		string specificMethodName = "";
		if(setting != null)
			specificMethodName = "OnSetting" + setting.id + "Change";
		// Message only one receiver
		if((bool) toObject)
		{
			BroadcastMsg(toObject, methodName, _params);
			if(setting != null)
				BroadcastMsg(toObject, specificMethodName, _params);
		}
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
			if(setting != null)
			{
				// Notify service object, target receivers...
				BroadcastMsgToService(specificMethodName, _params);
				// Notify all attached objects (cameras, user interface)
				SendMsgToAttachedObjects(specificMethodName, _params);
				// Notify registered receivers
				SendMsgToReceivers(specificMethodName, _params);
			}
		}
		// Log event
		LogEvent(methodName, _params);
		if(setting != null)
			LogEvent(specificMethodName, _params);
	}

	public virtual void DoSettingChange(SettingsGroupStruct group, SettingStruct setting, float value)
	{
		DoSettingChange(null, group, setting, value);
	}
	
	
	
	
	// *******************
	// ui events
	// *******************
	
	public virtual void DoExternalExecuteMenu3D()
	{
		string methodName = "OnExternalExecuteMenu3D";
		// no params, but indicate call from external app
		object[] _params = new object[] {null};
		// Notify registered receivers
		SendMsgToReceivers(methodName, _params);
		// Log event
		LogEvent(methodName, _params);
	}
	
	public virtual void DoExecuteMenu3D(GameObject toObject)
	{
		string methodName = "OnExecuteMenu3D";
		// no params, empty dummy
		object[] _params = new object[] {null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}

		// Outside JavaScript mode the host is not called directly. OnExternalExecuteMenu3D is
		// raised for registered receivers instead.
		if(k.service.telriLiaCommunicationMode == TelriLiaCommunicationMode.JavaScript)
			ExternalEval("if (typeof OnExecuteMenu3D == 'function') OnExecuteMenu3D();");
		else
			DoExternalExecuteMenu3D();
		// Log event
		LogEvent(methodName, _params);
	}
	
	public virtual void DoExecuteMenu3D()
	{
		DoExecuteMenu3D(null);
	}

	public virtual void DoExecuteWebMenu(GameObject toObject)
	{
		string methodName = "OnExecuteMenu3D";
		// no params, empty dummy
		object[] _params = new object[] {null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}

		// In JavaScript mode the page gets the escaped web menu address. Other modes either queue
		// it for the internal service or open it in a browser.
		if(k.service.telriLiaCommunicationMode == TelriLiaCommunicationMode.JavaScript)
			ExternalEval("if (typeof OnExecuteWebMenu == 'function') OnExecuteWebMenu('" + EscapeJsString(kGlobals.webMenuAddress) + "');");
		else if(k.service.telriLiaCommunicationMode == TelriLiaCommunicationMode.InternalService)
		{
			if(kGlobals.telrilia)
			{
				k.telriLiaJsonInspector.AddExecuteWebMenuFunction(kGlobals.webMenuAddress);
				k.service.SendMsgToTelriLia();
			}
			else
			{
				// Forward to desktop app / mbp (html file location in book directory)...
				Application.OpenURL((kUtils.HasProtocol(kGlobals.webMenuAddress) ? kGlobals.webMenuAddress : k.dataSource.GetBaseUrl() + kGlobals.webMenuAddress));
			}
		}
		else
		{
			if(kGlobals.telrilia)
			{
				k.telriLiaJsonInspector.AddExecuteWebMenuFunction(kGlobals.webMenuAddress);
				k.service.SendMsgToTelriLia();
			}
			else
			{
				// Forward to desktop app / mbp (html file location in book directory)...
				Application.OpenURL((kUtils.HasProtocol(kGlobals.webMenuAddress) ? kGlobals.webMenuAddress : k.dataSource.GetBaseUrl() + kGlobals.webMenuAddress));
			}
		}
		// Log event
		LogEvent(methodName, _params);
	}
	
	public virtual void DoExecuteWebMenu()
	{
		DoExecuteWebMenu(null);
	}
	
	public virtual void DoExecuteRelated(GameObject toObject, RelatedStruct related, string startButton)
	{
		string methodName = "OnExecuteRelated";
		// related
		object[] _params = new object[] {related,startButton,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}

		// related is dereferenced here in JavaScript mode, so a null related throws after the
		// scene dispatch has finished.
		if(k.service.telriLiaCommunicationMode == TelriLiaCommunicationMode.JavaScript)
			ExternalEval("if (typeof OnExecuteRelated == 'function') OnExecuteRelated('" + EscapeJsString(related.id) + "', '" + EscapeJsString(related.category) + "', '" + EscapeJsString(related.url) + "');");

		// Log event
		LogEvent(methodName, _params);
	}
	
	public virtual void DoExecuteRelated(GameObject toObject, RelatedStruct related)
	{
		// An omitted start button is sent as an empty string.
		DoExecuteRelated(toObject, related, "");
	}

	public virtual void DoExecuteRelated(RelatedStruct related, string startButton)
	{
		DoExecuteRelated(null, related, startButton);
	}

	public virtual void DoExecuteRelated(RelatedStruct related)
	{
		DoExecuteRelated(null, related);
	}
	
	public virtual void DoRelatedUpdated(GameObject toObject, bool hasRelated)
	{
		string methodName = "OnRelatedUpdated";
		// hasRelated
		object[] _params = new object[] {hasRelated,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}
	
	public virtual void DoRelatedUpdated(bool hasRelated)
	{
		DoRelatedUpdated(null, hasRelated);
	}
	
	public virtual void DoScreenshot(GameObject toObject, Texture2D texture)
	{
		string methodName = "OnScreenshot";
		// texture
		object[] _params = new object[] {texture,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}
	
	public virtual void DoScreenshot(Texture2D texture)
	{
		DoScreenshot(null, texture);
	}

	public virtual void DoScreenshotTaken(GameObject toObject)
	{
		string methodName = "OnScreenshotTaken";
		object[] _params = new object[] {null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}
	
	public virtual void DoScreenshotTaken()
	{
		DoScreenshotTaken(null);
	}
	
	public virtual void DoExerciseShotTaken(GameObject toObject)
	{
		string methodName = "OnExerciseShotTaken";
		object[] _params = new object[] {null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}
	
	public virtual void DoExerciseShotTaken()
	{
		DoExerciseShotTaken(null);
	}
	
	public virtual void DoFullScreen(GameObject toObject, bool fullScreen, bool sendCallback)
	{
		string methodName = "OnFullScreen";
		// fullScreen
		object[] _params = new object[] {fullScreen,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}

		// sendCallback false limits the event to the scene, and the host page or service is not
		// told. The overloads without this flag pass true.
		if(sendCallback)
		{
			if(k.service.telriLiaCommunicationMode == TelriLiaCommunicationMode.JavaScript)
			{
				// C# prints True or False, but JavaScript needs lowercase true or false.
				string fullScreenStr = fullScreen.ToString().ToLower();
				ExternalEval("if (typeof OnFullScreen == 'function') OnFullScreen(" + fullScreenStr + ");");
			}
			else if(k.service.telriLiaCommunicationMode == TelriLiaCommunicationMode.InternalService)
			{
				// Add OnFullScreen request to TelriLia JSON service
				k.telriLiaJsonInspector.AddFullScreenFunction (fullScreen);
				k.service.SendMsgToTelriLia();
			}
		}

		// Log event
		LogEvent(methodName, _params);
	}
	
	public virtual void DoFullScreen(GameObject toObject, bool fullScreen)
	{
		DoFullScreen(toObject, fullScreen, true);
	}

	public virtual void DoFullScreen(bool fullScreen, bool sendCallback)
	{
		DoFullScreen(null, fullScreen, sendCallback);
	}

	public virtual void DoFullScreen(bool fullScreen)
	{
		DoFullScreen(null, fullScreen, true);
	}
	
	public virtual void DoGUIScale(GameObject toObject, float scale)
	{
		string methodName = "OnGUIScale";
		// scale
		object[] _params = new object[] {scale,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
  		{
  			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	public virtual void DoGUIScale(float scale)
	{
		DoGUIScale(null, scale);
	}
	
	public virtual void DoRequestForExternalInit()
	{
		// Only web platforms ask the page for external init. Elsewhere the call does nothing.
		if(kPlatform.IsWebPlatform())
		{
			ExternalEval("if (typeof OnRequestForExternalInit == 'function') OnRequestForExternalInit();");
		}
	}

	public virtual void DoUpdateDbinitData(string section, string key, string value)
	{
		if(kPlatform.IsWebPlatform())
		{
			// Sets dbinitData.section.key on the page, then calls OnUpdateDbinitData if it exists.
			// Only the value is escaped.
			string js = "dbinitData." + section + "." + key + " = '" + EscapeJsString(value) + "';" +
			"if (typeof OnUpdateDbinitData == 'function') OnUpdateDbinitData('" + section + "', '" + key + "', '" + EscapeJsString(value) + "');";
			ExternalEval(js);
		}
	}

	public virtual void DoUpdateDbinitData(string section, string key, int value)
	{
		if(kPlatform.IsWebPlatform())
		{
			// The number is assigned unquoted, but the callback receives it as a quoted string.
			// Example: 5 gives "= 5;" and "'5'".
			string js = "dbinitData." + section + "." + key + " = " + value + ";" +
			"if (typeof OnUpdateDbinitData == 'function') OnUpdateDbinitData('" + section + "', '" + key + "', '" + value + "');";
			ExternalEval(js);
		}
	}

	public virtual void DoUpdateDbinitData(string section, string key, float value)
	{
		if(kPlatform.IsWebPlatform())
		{
			string js = "dbinitData." + section + "." + key + " = " + value + ";" +
			"if (typeof OnUpdateDbinitData == 'function') OnUpdateDbinitData('" + section + "', '" + key + "', '" + value + "');";
			ExternalEval(js);
		}
	}

	public virtual void DoUpdateDbinitData(string section, string key, bool value)
	{
		if(kPlatform.IsWebPlatform())
		{
			// Lowercased for the same reason as OnFullScreen, so the page sees true or false.
			string js = "dbinitData." + section + "." + key + " = " + value.ToString().ToLower() + ";" +
			"if (typeof OnUpdateDbinitData == 'function') OnUpdateDbinitData('" + section + "', '" + key + "', '" + value.ToString().ToLower() + "');";
			ExternalEval(js);
		}
	}

	public virtual void DoCreateTemplateEventAction(GameObject toObject, TemplateEventActionData templateEventActionData)
	{
		string methodName = "OnCreateTemplateEventAction";
		// templateEventActionData
		object[] _params = new object[]{templateEventActionData,null};
		// Message only one receiver
		if((bool) toObject)
			BroadcastMsg(toObject, methodName, _params);
		else
		{
			// Notify service object, target receivers...
			BroadcastMsgToService(methodName, _params);
			// Notify all attached objects (cameras, user interface)
			SendMsgToAttachedObjects(methodName, _params);
			// Notify registered receivers
			SendMsgToReceivers(methodName, _params);
		}
		// Log event
		LogEvent(methodName, _params);
	}

	// Escapes a value for use inside a single-quoted JavaScript string literal
	static string EscapeJsString(object value)
	{
		// null becomes an empty string, not the text "null".
		if(value == null)
			return "";
		// Backslashes are doubled first so that the escapes added next are not doubled again.
		// Example: it's becomes it\'s, and a line break becomes \n.
		return value.ToString().Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
	}
	
	void LogEvent(string methodName, object[] _params)
	{
		if(logEvents)
		{
			// Strings are wrapped in double quotes. Other values use their ToString form, and null
			// adds nothing.
			string paramStr = "";
			for(int i=0;i<_params.Length;i++)
			{
				paramStr += (_params[i] is string ? "\"" + (string)_params[i] + "\"" : _params[i]);
				// No separator is written before the last element. Example: {"a", 2, null} logs as
				// "a", 2 with no trailing comma, because the closing null adds nothing.
				if(i<_params.Length - 2)
					paramStr += ", ";
			}
			RenderSharp.Debug.Log("Event: " + methodName + " (" + paramStr + ")", this);
		}
	}
}
