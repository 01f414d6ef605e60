/*
 * A Unity component that keeps a list of named info entries and draws them on screen, with FPS
 * lines at the top when FPS data is available. AddSystemInfo updates an entry by name or appends a
 * new one, and OnGUI draws the list each GUI pass.
 */
using UnityEngine;

using System.Linq;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Utils/SystemInfo")]
public class kSystemInfo : kModifiedInput
{
	string logString = "";
	private GUISkin skin;
	/// <summary>
	/// Starts as an empty array so the search and Concat need no null check.
	/// </summary>
	TestModeVersionNote[] systemInfos = new TestModeVersionNote[0];
	// ################################################## //
	// AWAKE
	// ################################################## //
	public virtual void Awake()
	{
		// If the skin is not found, OnGUI keeps whatever GUI skin is current.
		skin = (GUISkin)Resources.Load("GUI Skins/Skin TestMode", typeof(GUISkin));
	}
	// ################################################## //
	// UPDATE
	// ################################################## //
	public virtual void Update()
	{
		if(kGlobals.sceneStarted || kGlobals.sceneStartedWithErrors)
		{
			// Inherited axis storage runs only once a scene start flag is set.
			StoreOldAxes();
		}
	}
	// ################################################## //
	// ADD INFO
	// ################################################## //
	public virtual void AddSystemInfo(string _name, string _info)
	{
		var i = 0;
		var exists = false;
		for(i=0; i<systemInfos.Length; i++)
		{
			// Matching is by exact name, so a repeated name replaces the version text instead of
			// adding a line.
			if(_name==systemInfos[i].name)
			{
				exists = true;
				systemInfos[i].version = _info;
				break;
			}
		}
		if(!exists)
		{
			// Concat builds a new array on each addition, keeping insertion order.
			systemInfos = systemInfos.Concat(new TestModeVersionNote[]{new TestModeVersionNote(this, _name, _info)}).ToArray();
		}
	}
	// ################################################## //
	// DRAW GUI
	// ################################################## //
	public virtual void OnGUI()
	{
		// area
		int posX = kScreen.rect.left+20;
		int posY = kScreen.rect.top;
		// styles
		var bgStyle = GUI.skin.font;

		if(skin)
		{
			GUI.skin = skin;
		}
		if(k.fps.HasFPS())
		{
			GUI.Label(new Rect(posX, posY+20, 200, 25), "Current FPS: "+k.fps.GetFPSText());
			GUI.Label(new Rect(posX, posY+40, 200, 25), "Average FPS: "+k.fps.GetAverageFPSText());
		}
		posY = kScreen.rect.bottom-30;
		// The last-added entry sits 30px above the bottom and earlier ones rise 20px each; with a
		// bottom of 600 and three entries, they land at 570, 550 and 530.
		for(int i=systemInfos.Length-1; i>=0; i--)
		{
			GUI.Label(new Rect(posX, posY, kScreen.rect.right-20, 220), systemInfos[i].name + ": " + systemInfos[i].version);
			posY -= 20;
		}
	}
}

[System.Serializable]
public class TestModeVersionNote
{
	public string name;
	public string version;
	public object owner;
	public TestModeVersionNote(object _owner, string _name, string _version)
	{
		owner = _owner;
		name = _name;
		version = _version;
	}
}
