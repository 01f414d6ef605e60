/*
 * Maps groups of cameras to tool-button settings and applies the matching settings when the active
 * camera changes. The settings live in data, which LoadConfig fills by parsing an XML-like string:
 * GetHTMLTagStruct turns the text into a tag tree, and GetButtonSettingsData walks that tree and
 * looks up scene cameras by name. PrintConfig goes the other way and writes data to the log in the
 * same tag format. OnCameraChanged calls SetButton with the new camera, which sends each matching
 * entry's toolButtons to the TemplateEventManager found in Awake, and then refreshes the
 * visibility of the text manager's groups.
 */
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
[System.Serializable]
public class ButtonSettingsHandler: MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	public string config;
	public bool printConfig;
	public ButtonSettingsHandlerData[] data = new ButtonSettingsHandlerData[0];
	public HTMLTagStruct[] htmlStruct = new HTMLTagStruct[0];

//- BUILT-IN METHODS ------------------------------------------------------------

	TemplateEventManager templateEventManager;
    public virtual void  Awake ()
    {
    	// Looked up once here; if the scene has none, SetButton sends nothing.
    	templateEventManager = GameObject.FindObjectOfType<TemplateEventManager>();
    }
	
    public virtual void  Update ()
    {
	    if(Application.isPlaying) { }
    }

    /// <summary>
    /// Returns a label for a flag: visibility picks between "hide" and "SHOW", otherwise "off" and
    /// "ON"; e.g. (true, false) gives "ON".
    /// </summary>
    public virtual string  GetBooleanMessage ( bool _bool ,   bool visibility  )
    {
		if(visibility)
		{
		    if(_bool == false) { return "hide"; }
		    else { return "SHOW"; }
		}
		else
		{
		    if(_bool == false) { return "off"; }
		    else { return "ON"; }
		}
    }

    public virtual void SetButton (  )
    {
    	// Applies the settings for the camera returned by k.cameraManager.GetCurrentCamera().
    	SetButton(k.cameraManager.GetCurrentCamera());
    }
    public virtual void  SetButton ( kCameraControl currentCamera  )
    {
    	int i = 0; i = 0;
		// Every entry that lists the camera is applied in array order, so when several match, the
		// last one's settings are sent last.
		while(i < data.Length)
		{
		    if(IsCameraInArray(currentCamera.GetComponent<Camera>(), data[i].cameras) && templateEventManager)
		    {
		    	templateEventManager.SetToolButtons(data[i].toolButtons);
		    }
	    	i++;
		}
    }
    public virtual bool  IsCameraInArray ( Camera cam ,   Camera[] array  )
    {
    	int i = 0; i = 0;
		while(i < array.Length)
		{
		    if(cam == array[i]) { return true; }
		    i++;
		}
		return false;
    }

    /// <summary>
    /// Expects _params as old camera, new camera, CameraChangeMethod; element 2 must be a boxed
    /// CameraChangeMethod or the cast throws.
    /// </summary>
    public virtual void  OnBeforeCameraChange ( object[] _params  )
    {
		kCameraControl oldCamera = _params[0] as kCameraControl;
		kCameraControl newCamera = _params[1] as kCameraControl;
		CameraChangeMethod changingMethod = (CameraChangeMethod) _params[2];
    }
    public virtual void  OnCameraChanged ( object[] _params  )
    {
		kCameraControl oldCamera = _params[0] as kCameraControl;
		kCameraControl newCamera = _params[1] as kCameraControl;
		CameraChangeMethod changingMethod = (CameraChangeMethod) _params[2];
		// Buttons are set before the text refresh, and are set even when oldCamera is null.
		SetButton(newCamera);
		if(oldCamera != null)
		{
		    // Text is refreshed on every change except one away from the camera named "Loader
		    // Camera" before kGlobals.sceneStarted is true.
		    if(oldCamera.name != "Loader Camera" || (oldCamera.name == "Loader Camera" && kGlobals.sceneStarted == true)) { UpdateTextManager(); }
		}
    }

    /// <summary>
    /// Switches all four text-manager groups together, following kGlobals.texts.
    /// </summary>
    public virtual void  UpdateTextManager (  )
    {
		if(kGlobals.texts == true)
		{
		    k.textManager.ActivateText2Ds();
		    k.textManager.ActivateLines();
		    k.textManager.ActivateText3Ds();
		    k.textManager.ActivateObjects();
		}
		else
		{
		    k.textManager.DeactivateText2Ds();
		    k.textManager.DeactivateLines();
		    k.textManager.DeactivateText3Ds();
		    k.textManager.DeactivateObjects();
		}
    }

    /// <summary>
    /// Builds the config text from data and writes it to the Unity log in the format LoadConfig
    /// reads. Each entry becomes a class tag holding its cameras and a toolButtons block. A button
    /// tag is written only when at least one of its set flags is on, and each attribute only when
    /// its own flag is on, so unset values are left out rather than written as defaults.
    /// </summary>
    public virtual void  PrintConfig (  )
    {
    	int i = 0; i = 0;
    	int j = 0; j = 0;
    	string newLine = "\n";
    	string tab = "\t";
    	string tab2 = "\t\t";
    	string tab3 = "\t\t\t";
    	string newConfig = null;
    	
		newConfig += "<buttonSettingsHandler>"+newLine;
	    i = 0;
	    while(i < data.Length)
	    {
	    	newConfig += tab+"<class id=\""+data[i].id+"\">"+newLine;
	    	newConfig += tab2+"<cameras>"+newLine;
	    	j = 0;
	    	while(j < data[i].cameras.Length)
	    	{
	    		// Each camera becomes an empty tag named after its GameObject, so a name
	    		// holding ">" will not read back the same.
	    		newConfig += tab3+"<"+data[i].cameras[j].name+" />"+newLine;
	    		j++;
	    	}
	    	newConfig += tab2+"</cameras>"+newLine;
	    	newConfig += tab2+"<toolButtons>";
	    	// info is also written when only its id is set.
	    	if(!string.IsNullOrEmpty(data[i].toolButtons.info.id) || data[i].toolButtons.info.setVisibility == true || data[i].toolButtons.info.setState == true)
	    	{
	    	newConfig += newLine+tab3+"<info";
	    	if(!string.IsNullOrEmpty(data[i].toolButtons.info.id)) { newConfig += " id=\""+data[i].toolButtons.info.id+"\""; }
	    	// Booleans are written as 0 or 1 through BooleanToNum, matching NumToBoolean on load.
	    	if(data[i].toolButtons.info.setVisibility == true) { newConfig += " visible=\""+BooleanToNum(data[i].toolButtons.info.visible)+"\""; }
	    	if(data[i].toolButtons.info.setState == true) { newConfig += " state=\""+BooleanToNum(data[i].toolButtons.info.state)+"\""; }
	    	newConfig += " />";
	    	}
	    	
	    	if(data[i].toolButtons.anaglyph.setVisibility == true || data[i].toolButtons.anaglyph.setState == true)
	    	{
	    	newConfig += newLine+tab3+"<anaglyph";
	    	if(data[i].toolButtons.anaglyph.setVisibility == true) { newConfig += " visible=\""+BooleanToNum(data[i].toolButtons.anaglyph.visible)+"\""; }
	    	if(data[i].toolButtons.anaglyph.setState == true) { newConfig += " state=\""+BooleanToNum(data[i].toolButtons.anaglyph.state)+"\""; }
	    	newConfig += " />";
	    	}

	    	if(data[i].toolButtons.sound.setVisibility == true || data[i].toolButtons.sound.setVolume == true)
	    	{
	    	newConfig += newLine+tab3+"<sound";
	    	if(data[i].toolButtons.sound.setVisibility == true) { newConfig += " visible=\""+BooleanToNum(data[i].toolButtons.sound.visible)+"\""; }
	    	// Volume uses the float's default string form, which float.Parse reads back on load.
	    	if(data[i].toolButtons.sound.setVolume == true) { newConfig += " volume=\""+data[i].toolButtons.sound.volume+"\""; }
	    	newConfig += " />";
	    	}
	    	
	    	if(data[i].toolButtons.panning.setVisibility == true || data[i].toolButtons.panning.setState == true)
	    	{
	    	newConfig += newLine+tab3+"<panning";
	    	if(data[i].toolButtons.panning.setVisibility == true) { newConfig += " visible=\""+BooleanToNum(data[i].toolButtons.panning.visible)+"\""; }
	    	if(data[i].toolButtons.panning.setState == true) { newConfig += " state=\""+BooleanToNum(data[i].toolButtons.panning.state)+"\""; }
	    	newConfig += " />";
	    	}
	    	
	    	if(data[i].toolButtons.rotating.setVisibility == true || data[i].toolButtons.rotating.setState == true)
	    	{
	    	newConfig += newLine+tab3+"<rotating";
	    	if(data[i].toolButtons.rotating.setVisibility == true) { newConfig += " visible=\""+BooleanToNum(data[i].toolButtons.rotating.visible)+"\""; }
	    	if(data[i].toolButtons.rotating.setState == true) { newConfig += " state=\""+BooleanToNum(data[i].toolButtons.rotating.state)+"\""; }
	    	newConfig += " />";
	    	}
	    	
	    	if(data[i].toolButtons.rotationGesture.setState == true)
	    	{
	    	newConfig += newLine+tab3+"<rotationGesture";
	    	if(data[i].toolButtons.rotationGesture.setState == true) { newConfig += " state=\""+BooleanToNum(data[i].toolButtons.rotationGesture.state)+"\""; }
	    	newConfig += " />";
	    	}
	    	
	    	if(data[i].toolButtons.titles.setVisibility == true || data[i].toolButtons.titles.setState == true)
	    	{
	    	newConfig += newLine+tab3+"<titles";
	    	if(data[i].toolButtons.titles.setVisibility == true) { newConfig += " visible=\""+BooleanToNum(data[i].toolButtons.titles.visible)+"\""; }
	    	if(data[i].toolButtons.titles.setState == true) { newConfig += " state=\""+BooleanToNum(data[i].toolButtons.titles.state)+"\""; }
	    	newConfig += " />";
	    	}
	    	
	    	if(data[i].toolButtons.textGame.setVisibility == true)
	    	{
	    	newConfig += newLine+tab3+"<textGame";
	    	if(data[i].toolButtons.textGame.setVisibility == true) { newConfig += " visible=\""+BooleanToNum(data[i].toolButtons.textGame.visible)+"\""; }
	    	newConfig += " />";
	    	}
	    	
	    	if(data[i].toolButtons.textMode.setVisibility == true || data[i].toolButtons.textMode.setState == true)
	    	{
	    	newConfig += newLine+tab3+"<textMode";
	    	if(data[i].toolButtons.textMode.setVisibility == true) { newConfig += " visible=\""+BooleanToNum(data[i].toolButtons.textMode.visible)+"\""; }
	    	// textMode state is written as the TextMode name, not as 0 or 1, because the loader
	    	// matches names such as "Game".
	    	if(data[i].toolButtons.textMode.setState == true) { newConfig += " state=\""+data[i].toolButtons.textMode.state+"\""; }
	    	newConfig += " />";
	    	}

	    	newConfig += newLine+tab2+"</toolButtons>"+newLine;
	    	newConfig += tab+"</class>"+newLine;
	    	i++;
	    }
		newConfig += "</buttonSettingsHandler>"+newLine;
		Debug.Log(newConfig);
    }

    public virtual int  BooleanToNum ( bool _bool  )
    {
		if(_bool == false) { return 0; }
		return 1;
    }
    public virtual bool  NumToBoolean ( int num  )
    {
    	// Converts through the string form, so only 1 gives true.
    	return NumToBoolean(num+"");
    }
    public virtual bool  NumToBoolean ( string num  )
    {
		// Only the exact string "1" counts as true; "true", " 1" or null give false.
		if(num != "1") { return false; }
		return true;
    }

    /// <summary>
    /// Keeps the parsed tag tree in htmlStruct and replaces data with what it yields; cameras not
    /// found in the scene are dropped.
    /// </summary>
    public virtual void  LoadConfig ( string config  )
    {
    	htmlStruct = GetHTMLTagStruct(config);
		data = GetButtonSettingsData(htmlStruct);
    }

    /// <summary>
    /// Recursive parser that reads the first tag and, unless it is self-closing, its children, then
    /// parses the remaining text as siblings and returns the tags in order. Text with no "&lt;" or
    /// "&gt;" gives an empty array, which also ends the recursion.
    /// </summary>
    public virtual HTMLTagStruct[] GetHTMLTagStruct ( string html  )
    {
    	HTMLTagStruct[] newHTMLStruct = new HTMLTagStruct[0];
    	int openingTagIndex = html.IndexOf("<");
    	if(openingTagIndex > -1)
    	{
	    	HTMLTagStruct newTag = new HTMLTagStruct();
	    	int openingTagClosingIndex = html.IndexOf(">");
	    	if(openingTagClosingIndex > -1)
	    	{
		    	// tagStr is the text between the brackets, e.g. info id="x" visible="1" / for
		    	// <info id="x" visible="1" />.
		    	string tagStr = html.Substring(openingTagIndex+1, openingTagClosingIndex-openingTagIndex-1);
		    	string[] bits = tagStr.Split(' ');
		    	// A tag without attributes is named by its whole text, so a camera name with
		    	// spaces reads back whole.
		    	newTag.name = tagStr.IndexOf("=\"") == -1 ? tagStr.TrimEnd('/', ' ') : bits[0];
		    	newTag.parameters = GetHTMLParameters(bits);
		    	string rest = null;
		    	// Any "/" inside the tag marks it as self-closing, so it gets no children and
		    	// parsing resumes right after its ">".
		    	if(tagStr.IndexOf("/") == -1)
		    	{
		    		// Children are the text up to the first matching closing tag; they are parsed
		    		// as a subtree, and parsing continues after the closing tag.
		    		string closingTag = "</"+newTag.name+">";
		    		int closingTagIndex = html.IndexOf(closingTag);
		    		string children = html.Substring(openingTagClosingIndex+1, closingTagIndex-openingTagClosingIndex-1);
			    	newTag.children = GetHTMLTagStruct(children);
			    	rest = html.Substring(closingTagIndex+closingTag.Length);
		    	}
		    	else
		    	{
		    		rest = html.Substring(openingTagClosingIndex+1);
		    	}
		    	newHTMLStruct = Enumerable.ToArray(Enumerable.Concat(newHTMLStruct, new HTMLTagStruct[]{newTag}));
		    	newHTMLStruct = Enumerable.ToArray(Enumerable.Concat(newHTMLStruct, GetHTMLTagStruct(rest)));
	    	}
    	}
    	return newHTMLStruct;
    }
    /// <summary>
    /// The tag text was split on spaces, so each chunk holds at most one name="value" pair. Chunks
    /// without =" are skipped, such as the tag name or "/". E.g. visible="1" gives name visible and
    /// value 1, and a value with no closing quote in its chunk keeps the rest of the chunk.
    /// </summary>
    public virtual HTMLParameterStruct[] GetHTMLParameters ( string[] chunks  )
    {
    	int i = 0; i = 0;
    	HTMLParameterStruct[] newHTMLPStruct = new HTMLParameterStruct[0];
    	while(i < chunks.Length)
    	{
    		// Trims in place, which changes the caller's array.
    		chunks[i] = chunks[i].Trim();
    		int pmetIndex = chunks[i].IndexOf("=\"");
    		if(pmetIndex > -1)
    		{
    			HTMLParameterStruct newHTMLStruct = new HTMLParameterStruct();
    			newHTMLStruct.name = chunks[i].Substring(0, pmetIndex);
    			string val = chunks[i].Substring(pmetIndex+2);
    			int valEndIndex = val.IndexOf("\"");
    			if(valEndIndex > -1) { newHTMLStruct.value = val.Substring(0, valEndIndex); }
    			else { newHTMLStruct.value = val; }
    			newHTMLPStruct = Enumerable.ToArray(Enumerable.Concat(newHTMLPStruct, new HTMLParameterStruct[]{newHTMLStruct}));
    		}
    		i++;
    	}
    	return newHTMLPStruct;
    }

    /// <summary>
    /// Reads only the first top-level buttonSettingsHandler tag because of the break; later ones
    /// are ignored. Each class child becomes one entry, in document order.
    /// </summary>
    public virtual ButtonSettingsHandlerData[] GetButtonSettingsData ( HTMLTagStruct[] htmlStruct  )
    {
    	int i = 0; i = 0;
    	int j = 0; j = 0;
    	int k = 0; k = 0;
    	ButtonSettingsHandlerData[] bttData = new ButtonSettingsHandlerData[0];
    	
		while(i < htmlStruct.Length)
		{
		    if(htmlStruct[i].name == "buttonSettingsHandler")
		    {
			    j = 0;
			    while(j < htmlStruct[i].children.Length)
			    {
				    if(htmlStruct[i].children[j].name == "class")
				    {
				    	HTMLTagStruct cls = htmlStruct[i].children[j];
				    	ButtonSettingsHandlerData newClass = new ButtonSettingsHandlerData();
				    	newClass.id = cls.GetParameter("id");
				    	// Both indexes default to child 0, and a later tag with the same name
				    	// replaces an earlier one, so a class without cameras or toolButtons reads
				    	// its first child instead.
				    	int cameraI = 0; int toolButtonsI = 0;
					    k = 0;
					    while(k < cls.children.Length)
					    {
					    	if(cls.children[k].name == "cameras") { cameraI = k; }
					    	if(cls.children[k].name == "toolButtons") { toolButtonsI = k; }
					    	k++;
					    }
					    newClass.cameras = GetButtonSettingsCameraData(cls.children[cameraI].children);
					    newClass.toolButtons = GetButtonSettingsToolButtonData(cls.children[toolButtonsI].children);
					    bttData = Enumerable.ToArray(Enumerable.Concat(bttData, new ButtonSettingsHandlerData[]{newClass}));
				    }
			    	j++;
			    }
			    break;
		    }
	    	i++;
		}
		
		return bttData;
    }
    /// <summary>
    /// Resolves each tag name to the first scene camera whose GameObject has that name. Names with
    /// no match and tags named "?" are left out, so the result can be shorter than the input.
    /// </summary>
    public virtual Camera[] GetButtonSettingsCameraData ( HTMLTagStruct[] htmlStruct  )
    {
    	int i = 0; i = 0;
    	int j = 0; j = 0;
    	Camera[] cameras = new Camera[0];
    	// Searched once per call; FindObjectsOfType returns only active cameras.
    	Camera[] allCameras = GameObject.FindObjectsOfType<Camera>();

	    i = 0;
	    while(i < htmlStruct.Length)
	    {
	    	if(htmlStruct[i].name != "?")
	    	{
			    j = 0;
			    while(j < allCameras.Length)
			    {
				if(allCameras[j].name == htmlStruct[i].name)
				{
				    cameras = Enumerable.ToArray(Enumerable.Concat(cameras, new Camera[]{allCameras[j]}));
				    break;
				}
				    j++;
			    }
			}
	    	i++;
	    }
    	return cameras;
    }
    /// <summary>
    /// Builds settings from button tags by tag name; unknown tags are ignored, and a repeated tag
    /// overrides earlier values. Each non-empty attribute also sets its matching set flag, so
    /// absent attributes stay unset.
    /// </summary>
    public virtual TemplateEventButtonToolbuttonSettings GetButtonSettingsToolButtonData ( HTMLTagStruct[] htmlStruct  )
    {
    	int i = 0; i = 0;
    	TextMode textModeState = TextMode.Common;
	    TemplateEventButtonToolbuttonSettings tbSettings = new TemplateEventButtonToolbuttonSettings();
	    
		i = 0;
		while(i < htmlStruct.Length)
		{
			string aId = htmlStruct[i].GetParameter("id");
			string visible = htmlStruct[i].GetParameter("visible");
			string state = htmlStruct[i].GetParameter("state");
			string volume = htmlStruct[i].GetParameter("volume");
		    if(htmlStruct[i].name == "info")
		    {
		    	if(!string.IsNullOrEmpty(aId)) { tbSettings.info.id = aId; }
		    	if(!string.IsNullOrEmpty(visible)) { tbSettings.info.setVisibility = true; tbSettings.info.visible = NumToBoolean(visible); }
		    	if(!string.IsNullOrEmpty(state)) { tbSettings.info.setState = true; tbSettings.info.state = NumToBoolean(state); }
		    }
		    if(htmlStruct[i].name == "anaglyph")
		    {
		    	if(!string.IsNullOrEmpty(visible)) { tbSettings.anaglyph.setVisibility = true; tbSettings.anaglyph.visible = NumToBoolean(visible); }
		    	if(!string.IsNullOrEmpty(state)) { tbSettings.anaglyph.setState = true; tbSettings.anaglyph.state = NumToBoolean(state); }
		    }
		    if(htmlStruct[i].name == "sound")
		    {
		    	if(!string.IsNullOrEmpty(visible)) { tbSettings.sound.setVisibility = true; tbSettings.sound.visible = NumToBoolean(visible); }
		    	// float.Parse throws on text that is not a number.
		    	if(!string.IsNullOrEmpty(volume)) { tbSettings.sound.setVolume = true; tbSettings.sound.volume = float.Parse(volume); }
		    }
		    if(htmlStruct[i].name == "panning")
		    {
		    	if(!string.IsNullOrEmpty(visible)) { tbSettings.panning.setVisibility = true; tbSettings.panning.visible = NumToBoolean(visible); }
		    	if(!string.IsNullOrEmpty(state)) { tbSettings.panning.setState = true; tbSettings.panning.state = NumToBoolean(state); }
		    }
		    if(htmlStruct[i].name == "rotating")
		    {
		    	if(!string.IsNullOrEmpty(visible)) { tbSettings.rotating.setVisibility = true; tbSettings.rotating.visible = NumToBoolean(visible); }
		    	if(!string.IsNullOrEmpty(state)) { tbSettings.rotating.setState = true; tbSettings.rotating.state = NumToBoolean(state); }
		    }
		    if(htmlStruct[i].name == "rotationGesture")
		    {
		    	if(!string.IsNullOrEmpty(state)) { tbSettings.rotationGesture.setState = true; tbSettings.rotationGesture.state = NumToBoolean(state); }
		    }
		    if(htmlStruct[i].name == "titles")
		    {
		    	if(!string.IsNullOrEmpty(visible)) { tbSettings.titles.setVisibility = true; tbSettings.titles.visible = NumToBoolean(visible); }
		    	if(!string.IsNullOrEmpty(state)) { tbSettings.titles.setState = true; tbSettings.titles.state = NumToBoolean(state); }
		    }
		    if(htmlStruct[i].name == "textGame")
		    {
		    	if(!string.IsNullOrEmpty(visible)) { tbSettings.textGame.setVisibility = true; tbSettings.textGame.visible = NumToBoolean(visible); }
		    }
		    if(htmlStruct[i].name == "textMode")
		    {
		    	if(!string.IsNullOrEmpty(visible)) { tbSettings.textMode.setVisibility = true; tbSettings.textMode.visible = NumToBoolean(visible); }
		    	if(!string.IsNullOrEmpty(state))
		    	{
		    		tbSettings.textMode.setState = true;
		    		if(state == "Common") { textModeState = TextMode.Common; }
		    		else if(state == "ExtraVisible") { textModeState = TextMode.ExtraVisible; }
		    		else if(state == "ExtraHidden") { textModeState = TextMode.ExtraHidden; }
		    		else if(state == "Game") { textModeState = TextMode.Game; }
		    		tbSettings.textMode.state = textModeState;
		    	}
		    }
		    i++;
		}
		
		return tbSettings;
    }
}
