/*
 * Inspector test harness for SceneStateManager. Ticking setState captures the scene into
 * stateJson, and ticking applyState parses stateJson back and hands it to the manager; a child
 * manager is created if none is assigned.
 */
using UnityEngine;

using LitJson;


[System.Serializable]
public class SceneStateDemo : MonoBehaviour
{ 
	[TextArea(20,30)]
	public string	stateJson = "";
	
	public bool		setState;
	public bool		applyState;
	
	public SceneStateManager sceneStateManager;
	
	public virtual void UpdateReferences() 
	{
		if(sceneStateManager == null)
		{
			GameObject go 			= new GameObject("sceneStateManager");
			go.transform.parent		= transform;
			
			sceneStateManager				= go.AddComponent<SceneStateManager>();  
		}
	}
	
	public virtual void SetState()
	{
		UpdateReferences();
		
		// Test GetJson operation
		sceneStateManager.SetState();
		
		// GetJson returns only the "sceneState" : {...} member, so braces are added to make a
		// parseable object.
		stateJson = "{" + sceneStateManager.GetJson() + "}";
		
	}
	
	public virtual void ApplyState(string stateJson)
	{
		ApplyState(JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(stateJson)));
	}
	
	// Test SetJson operation
	public virtual void ApplyState(JsonData stateJson)
	{	
		// Needs sceneStateManager already set, which the parameterless ApplyState ensures; the
		// manager only queues the apply here.
		sceneStateManager.SetJson(stateJson); 
		sceneStateManager.ApplyState();
		
	}
	
	public virtual void ApplyState()
	{
		UpdateReferences();
		
		ApplyState(stateJson);
	}
	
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
	}
}
