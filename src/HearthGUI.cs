/*
 * Shows an optional picture above a column of localized buttons, each of which selects one
 * animation clip to play on a shared Animation. The title and button texts come from child
 * xmlChildNum of the language XML. Content draws the buttons and records clicks into states. Each
 * Update, UpdateAutoAnim queues clips first, then UpdateAnim turns the queued states into a clip
 * change and clears them. Until the user clicks once, the window switches clips on its own two
 * seconds after each clip ends.
 */
using UnityEngine;
using System;

[System.Serializable]
public class HearthGUI : kWindow
{
	/// <summary>
	/// Index of the child of the language XML root that holds this window's title and one child
	/// node per button.
	/// </summary>
	public int xmlChildNum;
	
	public Texture texture;
	public Animation anim;
	public float scale = 1;
	public AnimationClip[] clips = new AnimationClip[0];

	public int buttonHeight = 20;
	public int buttonGap = 2;

	/// <summary>
	/// Both arrays match clips by index. states holds one-frame requests, set by a click or by
	/// UpdateAutoAnim and cleared at the end of UpdateAnim; lastStates marks the clip last started,
	/// which Content draws opaque.
	/// </summary>
	public bool[] states = new bool[0];
	public bool[] lastStates = new bool[0];

	XMLNode rootNode = null;
	/// <summary>
	/// Set by the first button click and never reset, so after that UpdateAutoAnim stops switching
	/// clips.
	/// </summary>
	bool userInput = false;
	Color tempColor;

	// GUI Hierarchy
	protected GUIHierarchyWindowHearthGUI guiHierarchyWindowHearthGUI = null;
	protected string buttonLabel = "";
	protected string rawButtonLabel = "";
	
	// Public methods ------------------------------------------------------------------------------
	
	// Called from Awake()
	// override for initialization
	public override void Awake()
	{
		base.Awake();
		
		// The request for the clip already on anim is acted on by the first UpdateAnim only if the
		// animation is stopped or finished by then, because UpdateAnim drops requests it does not
		// handle.
		states = new bool[clips.Length];
		lastStates = new bool[clips.Length];
		
		for (int i=0; i<clips.Length; i++)
		{
			if (anim.clip == clips[i])
			{
				states[i] = true;
				break;
			}
		}
	}
	
	// called from kControl.Hide() during initialization
	// override to peform custom code
	public override void Hide()
	{
		base.Hide();
	}
	
	// called from kControl.Show() during initialization
	// override to perform custom code
	public override void Show()
	{
		base.Show();
	}
	
	// to be overrided with custom behaviour
	public virtual void DoAction(int index)
	{
		if (anim.clip != clips[index])
		{
			anim.clip = clips[index];
			anim.Play();
		}
	}
	
	// Called from Update()
	// override for custom behaviour
	public override void Update() {
		
		base.Update();
		
		UpdateAutoAnim();
		UpdateAnim();
		
		// Retries each frame until the language XML exists. Content also assigns rootNode, so
		// after either has run, only OnLanguageChanged reloads the title and labels.
		if (rootNode == null)
			LoadkXMLData();
		
	}

	public virtual void UpdateAnim() {
		
		int i, j;

		i = 0;
		while (i < states.Length) {
			// A request counts only where states differs from lastStates, so clicking the active
			// clip's button again does nothing.
			if (states[i] != lastStates[i]) {
				if (states[i]) {
					// A switch waits until the current clip stops or reaches its length; a request
					// made while it plays is cleared below and has to be made again.
					if (!anim.isPlaying || anim[anim.clip.name].time >= anim[anim.clip.name].length) {
						
						j = 0;
						// Clearing the other requests makes the lowest requested index win within
						// one frame.
						while (j < states.Length) {
							
							if (i !=j) {
								states[j] = false;
								lastStates[j] = false;
							}
							else {
								DoAction(j);
							}
							j++;
						}
						lastStates[i] = states[i];
					}
				}
			}
			i++;
		}
		
		i = 0;
		while(i< states.Length) {
			states[i] = false;
			i++;
		}
		
	}
	
	public virtual void UpdateAutoAnim() {
		
		int i;
		
		if (userInput == false) {
			// Two seconds past the current clip's length, every other clip is requested, and
			// UpdateAnim plays the lowest of them. With three clips and clip 0 current, clip 1
			// plays; from clip 1 the choice goes back to 0.
			if (anim[anim.clip.name].time >= anim[anim.clip.name].length + 2) {
				
				i = 0;
				while (i < states.Length) {
				
					if (anim.clip != clips[i]) {
					
						states[i] = true;
					
					}

					i++;
				} 
			}
		}
		
	}
	
	// Called from kWindow.WindowFunction()
	// override for custom behaviour
	public override void Content(Rect rect, bool isRTL, Event eventReference) {
		
		Vector2 tempVector2;
		int yOffset = 0;
		GUIStyle separatorStyle = new GUIStyle(GUI.skin.GetStyle("Panel Window Separator"));
		GUIStyle buttonStyle;
		float width = 0;
		
		// Copies of the skin styles are edited so the shared skin is left as it is; text alpha is
		// set to 1 because fading is done through GUI.color.
		buttonStyle = new GUIStyle(GUI.skin.GetStyle("Quiz Game Button"));
		buttonStyle.fontStyle = FontStyle.Normal;
		tempColor = buttonStyle.normal.textColor;
		tempColor.a = 1;
		buttonStyle.normal.textColor = tempColor;
		tempColor = buttonStyle.hover.textColor;
		tempColor.a = 1;
		buttonStyle.hover.textColor = tempColor;
		buttonStyle.alignment = TextAnchor.MiddleCenter;
		
		GUIStyle nextButtonStyle = new GUIStyle(GUI.skin.GetStyle("button"));
		nextButtonStyle.fontStyle = FontStyle.Normal;
		nextButtonStyle.padding = new RectOffset(0,0,0,0);
		nextButtonStyle.margin = new RectOffset(0,0,0,0);
		nextButtonStyle.contentOffset = new Vector2(0,0);
		
		if (kData.language.dataXML != null) {
			
			rootNode = kData.language.dataXML;
			
			if (rootNode != null && rootNode.children[xmlChildNum] != null) {
			
				GUI.BeginGroup(new Rect(0,0,rect.width,rect.height));
				
				int xOffset = 0;
				yOffset = 0;
				
				if (texture)
				{
					GUI.DrawTexture(new Rect(xOffset, yOffset, texture.width * scale * kGlobals.skinSize, texture.height * scale * kGlobals.skinSize), texture);
					// Buttons start below the texture plus two scaled gaps: height 100, scale 1,
					// skinSize 1 and buttonGap 2 give a yOffset of 104.
					yOffset = Mathf.FloorToInt(texture.height * scale * kGlobals.skinSize + (buttonGap * kGlobals.skinSize) * 2);
				}
				
				// Button i drives clip i, so this node's child count must not be larger than
				// clips.Length.
				for (int i=0; i<rootNode.children[xmlChildNum].children.Length; i++)
				{
					
					// Seperator
					GUI.Box(new Rect(0, yOffset, rect.width, separatorStyle.fixedHeight), "", separatorStyle);
					yOffset += Mathf.FloorToInt((buttonGap*kGlobals.skinSize));
					
					tempColor = GUI.color;
					
					if (lastStates[i])
						tempColor.a = 1;
					else
						tempColor.a = 0.5f;
					
					GUI.color = tempColor;
					
					rawButtonLabel = rootNode.children[xmlChildNum].children[i].attributes["button"];
					
					if (k.data.IsRightToLeft()) {
						buttonLabel = kConverter.TextToRTL(rawButtonLabel, GetType().Name + rawButtonLabel);
					} else {
						buttonLabel = rawButtonLabel;
					}
					
					tempVector2 = buttonStyle.CalcSize(new GUIContent(buttonLabel));
					width = Mathf.Max(width, tempVector2.x);
					
					// Once clicked, the button is skipped for the rest of the frame, so a later
					// GUI pass, where GUI.Button returns false, cannot overwrite the request
					// before Update reads it.
					if (!states[i])
					{
						states[i] = GUI.Button(new Rect(xOffset, yOffset, rect.width, tempVector2.y), buttonLabel, buttonStyle);
						
						if (states[i])
						{
							// The first click ends automatic switching and asks text-to-speech for
							// the untranslated label.
							userInput = true;
							
							k.textToSpeech.GetSpeechByType(rawButtonLabel, "HeartGUI");
						}
					}
					
					// Each row takes the gap above it plus label height, separator height and one
					// more gap: a 30-pixel label, a 2-pixel separator and 2-pixel gaps add 36.
					yOffset += Mathf.FloorToInt((tempVector2.y + separatorStyle.fixedHeight + (buttonGap*kGlobals.skinSize)));
					
				}
				
				GUI.EndGroup();
			}
		}
		
		// Resize window
		if (texture)
			width = Mathf.Max(width, texture.width * scale * kGlobals.skinSize);
		// The width is the wider of the widest label and the scaled texture; with no XML data yet,
		// the height stays 0.
		ResizeToContentSize(Mathf.FloorToInt(width), yOffset);
		
	}
	
	public virtual void LoadkXMLData()
	{
		if (kData.language.dataXML != null) {
			
			rootNode = kData.language.dataXML;
			
			if (rootNode != null && rootNode.children.Length > xmlChildNum) {
				
				// Title
				rawTitle = rootNode.children[xmlChildNum].attributes["title"];
				
				if (k.data.IsRightToLeft()) {
					title = kConverter.TextToRTL(rawTitle, GetType().Name + rawTitle);
				} else {
					title = rawTitle;
				}
				
				SetTitle(title, rawTitle);
				
				// Hearth GUI
				for (int i=0; i<rootNode.children[xmlChildNum].children.Length; i++)
				{
					rawButtonLabel = rootNode.children[xmlChildNum].children[i].attributes["button"];

					if (k.data.IsRightToLeft()) {
						buttonLabel = kConverter.TextToRTL(rawButtonLabel, GetType().Name + rawButtonLabel);
					} else {
						buttonLabel = rawButtonLabel;
					}

					// Only the untranslated label goes to the hierarchy window, which must already
					// be set through SetGUIHierarchyWindow.
					guiHierarchyWindowHearthGUI.SetButtonLabel(rawButtonLabel, i);
				}
				
			}
		}
	}

	// Called from kLanguage.ChangeLanguageKey()
	// override for custom behaviour
	public override void OnLanguageChanged(object[] _params) {
		LoadkXMLData();
	}
	
	public override Type GetGUIHierarchyWindowType() {
		return typeof(GUIHierarchyWindowHearthGUI);
	}
	
	public override void SetGUIHierarchyWindow(GUIHierarchyWindow _guiHierarchyWindow) {
		base.SetGUIHierarchyWindow(_guiHierarchyWindow);
		guiHierarchyWindowHearthGUI = _guiHierarchyWindow.gameObject.GetComponent<GUIHierarchyWindowHearthGUI>();
		if (guiHierarchyWindowHearthGUI != null)
			guiHierarchyWindowHearthGUI.texture = texture;
	}
}
