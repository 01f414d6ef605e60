/*
 * Turns the running scene into a quit screen and then exits. DoQuitScreen hides every root object
 * except this one and schedules its destruction, then shows this object, its camera and its
 * children, and starts a countdown. Update runs that countdown. A click reported through
 * OnGuiTextureEvent and the timeout both end in DoQuitScreenAction, which may open a URL and then
 * quits.
 */
using UnityEngine;
using System.Linq;


[System.Serializable]
public class QuitScreenCleaner : MonoBehaviour
{	
	public string androidRateappPath	= "";
	public string androidMoreappsPath	= "";
	
	public string iosRateappPath		= "";
	public string iosMoreappsPath		= "";
	
	public string visitusPath			= "";
	
	private bool countdown				= false;
	
	public float timeout				= 5.0f; 
	
	public virtual void DoQuitScreen()
	{ 
		Transform[] objs			= FindObjectsOfType<Transform>();
		GameObject[] objsTemp		= new GameObject[0];
		
		// Disable gameobjects
		foreach(Transform objTemp in objs)  
		{
			if(!objTemp.parent)
			{
				objsTemp		= objsTemp.Concat(new GameObject[]{objTemp.gameObject}).ToArray();
				objTemp.gameObject.SetActive(false);
			}
		}
		
		// Enable quit screen gameObject
		gameObject.SetActive(true);
		
		// Enable quit screen camera
		GetComponent<Camera>().enabled = true;
		
		// Enable all quitScreen GUI and other gameobjects
		foreach (Transform child in transform) 
		{ 
			child.gameObject.SetActive(true);
		}
		
		// Destroy unwanted objects later (better for native execution time)
		foreach(GameObject objTemp in objsTemp)  
		{
			// Roots were deactivated above and are destroyed 0.1 s later; this object is spared so
			// the quit screen stays.
			if(objTemp.gameObject != gameObject)
				Destroy(objTemp, 0.1f);
		}
		
		countdown 		= true;
	}
	
	public virtual void Update()
	{
		if(countdown)
		{
			timeout -= Time.deltaTime;
			if(timeout <= 0)
			{
				countdown 	= false; 
				DoQuitScreenAction("timeOut");
			}
		}
	}
	
	public virtual void OnGuiTextureEvent(object[] _params)
	{
		if(_params.Length >= 2)
		{
			GuiTextureEvent guiEvent 	= (GuiTextureEvent)_params[0];
			// The clicked object's name is used as the action, so buttons must be named rate_app,
			// see_more or visit_us; any other name quits.
			GameObject caller			= _params[1] as GameObject;  
			
			if(guiEvent == GuiTextureEvent.CLICKED && caller)
			{
				DoQuitScreenAction(caller.name);
			}
		} 
	}
	
	public virtual void DoQuitScreenAction (string action)
	{
		
		if(action == "rate_app")
		{
			// Opens androidRateappPath plus each path segment that starts with "com.". For
			// example, ".../com.example.game/files" gives androidRateappPath + "com.example.game".
			foreach(string s in Application.persistentDataPath.Split(new char[]{"/"[0]})) 
			{ 
				if(s.StartsWith("com."))
				{
					Application.OpenURL(androidRateappPath +""+ s);
				}
			}
		}
		else if(action == "see_more")
		{
			Application.OpenURL(androidMoreappsPath);
		}
		else if(action == "visit_us")
		{
			Application.OpenURL(visitusPath);
		}
		else
		{
			Application.Quit();
		}
		
		Application.Quit();
	}
}
