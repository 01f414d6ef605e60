/*
 * Coordinates three state components and creates a child object for any that is unassigned.
 * SetState has the button, event GUI and camera control states capture the scene, GetJson joins
 * their JSON under a "sceneState" member, and SetJson routes each sub-object of that member to its
 * component. ApplyState only queues the components; Update then applies one per frame in the order
 * button, event GUI, camera control, waiting while a camera transition runs. The bool fields act
 * as inspector buttons, each cleared after one Update.
 */
using UnityEngine;
using System.Linq;

using LitJson;


[System.Serializable]
public class SceneStateManager : MonoBehaviour
{
	// Inspector display
	public bool						getJson;
	[TextArea(20,30)]
    public string                   json;
	public bool						setJson;
	public JsonData					jsonData;
	
	public bool						setState;
	public bool						applyState;
	
	public SceneStateButton 		buttonState;
	public SceneStateEventGUI		eventGUIState;
	public SceneStateCameraControl	cameraControlState;
	
	private SceneStateBase[]		stateQueue 				= new SceneStateBase[0];
	/// <summary>
	/// Index of the next queued state to apply, or -1 when idle; it differs from
	/// lastStateQueueIndex, which stays at -1, while a queue is running.
	/// </summary>
	private int 					stateQueueIndex 		= -1;
	private int	 					lastStateQueueIndex		= -1;
	
	public virtual void Update()
	{
		if(setState)
		{
			SetState();
			setState = false;
		}
		
		if(applyState)
		{
			ApplyState();
			applyState = false;
		}
		
		// Apply state in queue, if needed  
		if(stateQueueIndex != lastStateQueueIndex)
		{  
			if(stateQueueIndex < stateQueue.Length)
			{ 
				
				// We need to wait for transitions to be done
				if(k.cameraManager.GetCurrentTransition() == null){
					stateQueue[stateQueueIndex].ApplyState();
					stateQueueIndex++;
				}
				
			}
			else
			{
				// After the third state both indices go back to -1, so the queue stops until
				// ApplyState runs again.
				stateQueueIndex 		= -1;
				lastStateQueueIndex 	= -1;
			}
		}
		
		if(getJson)
		{
			// GetJson returns the bare "sceneState" member; the braces make the stored text a full
			// object that SetJson can read.
			json = "{\n" + GetJson() + "\n}";
			getJson = false;
		}
		
		if(setJson)
		{
			SetJson(json);	
			setJson = false;			
		}
	}
	
	public virtual void OnReady()
	{  
		// probably a better way to gate this:
		if(cameraControlState != null)
		{
			// Loads the serialized json first so the queued apply uses it; this runs only when
			// cameraControlState is assigned.
			if(json != "") SetJson(json);
			
			ApplyState();
		}
	}
	
	public virtual void Reset()
	{
		if(eventGUIState != null)
		{
			eventGUIState.Reset();
		}
		
		if(cameraControlState != null)
		{
			cameraControlState.Reset();
		}
		
		if(buttonState != null)
		{ 
			buttonState.Reset();
		}
	}
	
	public virtual void UpdateReferences()
	{
		if(eventGUIState == null)
		{
			GameObject go 			= new GameObject("eventGUIState");
			go.transform.parent		= transform;
			
			eventGUIState			= go.AddComponent<SceneStateEventGUI>();  
		}
		
		if(cameraControlState == null)
		{
			GameObject go 			= new GameObject("cameraControlState");
			go.transform.parent		= transform;
			
			cameraControlState		= go.AddComponent<SceneStateCameraControl>();  
		}
		
		if(buttonState == null)
		{
			GameObject go 			= new GameObject("buttonState");
			go.transform.parent		= transform;
			
			buttonState				= go.AddComponent<SceneStateButton>();  
		}
	} 
	
	public virtual void SetState()
	{
		UpdateReferences();
		
		eventGUIState.SetState();
		cameraControlState.SetState();
		buttonState.SetState();
	}
	
	public virtual void ApplyState()
	{
		UpdateReferences();
		
		stateQueue					= new SceneStateBase[0];
		stateQueue					= stateQueue.Concat(new SceneStateBase[]{buttonState}).ToArray();
		stateQueue					= stateQueue.Concat(new SceneStateBase[]{eventGUIState}).ToArray();
		stateQueue					= stateQueue.Concat(new SceneStateBase[]{cameraControlState}).ToArray();
		
		stateQueueIndex    		    = 0;
	}
	
	// Test SetJson operation
	public virtual void SetJson(string _json)
	{
        json            			= _json;
		SetJson(JsonMapper.ToObject(kJson.CleanJsonDataString(json)));
	}
	
	public virtual void SetJson(JsonData _jsonData)
	{
		jsonData		= _jsonData;
		UpdateReferences();
		
		// A missing key leaves that component's state as it was.
		if(kJson.JsonContainsKey(jsonData, "sceneState"))
		{
			if(kJson.JsonContainsKey(jsonData["sceneState"], "buttonState"))
			{
				buttonState.SetJson(jsonData["sceneState"]["buttonState"]);
			}
			
			if(kJson.JsonContainsKey(jsonData["sceneState"], "eventGUIState"))
			{
				eventGUIState.SetJson(jsonData["sceneState"]["eventGUIState"]);
			}
			
			if(kJson.JsonContainsKey(jsonData["sceneState"], "cameraControlState"))
			{
				cameraControlState.SetJson(jsonData["sceneState"]["cameraControlState"]);
			}
		}  
		
	}
	
	public virtual string GetJson()
	{
		string s = "";
		
		UpdateReferences();
		
		s 	+= "\"sceneState\" : {\n";
		
		s	+= buttonState.GetJson();
		s	+= "\t\t,\n";
		s	+= eventGUIState.GetJson();
		s	+= "\t\t,\n";
		s	+= cameraControlState.GetJson();
		
		s 	+= "}\n";
        json = s;
		return json;
	}
	
	public virtual string GetJsonContent()
	{
		string s = ""; 
		
		s	+= buttonState.GetJson();
		s	+= "\t\t,\n";
		s	+= eventGUIState.GetJson();
		s	+= "\t\t,\n";
		s	+= cameraControlState.GetJson();
		
		// Removes every space, tab and newline, including any inside ids or values.
		return s.Replace(" ", "").Replace("\n","").Replace("\t",""); 
	}
}
