/*
 * Draws a banner texture near the bottom of the screen with left, center and right text labels, or
 * hands display to a GUIHierarchyBattleTitle when immediate-mode GUI is not in use. Each Title
 * keeps its text, a position in banner-image coordinates and a font size fitted to a label box.
 * BattleTitle fades its alpha toward visible whenever the global texts flag is on and the current
 * camera is in its cameras array. Camera-change messages fade it out before a transition and back
 * in partway through or once it ends. Texts are rebuilt into a dictionary from the language XML or
 * JSON on enable, data load, ready and language change, and Update copies them into the three
 * Titles each frame.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class Title
{	
	public int fontSize = 16;
	public UnityEngine.Vector2 position = UnityEngine.Vector2.zero;
	public string text = "";
	public UnityEngine.Color textColor = new UnityEngine.Color(0.12f, 0.12f, 0.12f, 1);
	[UnityEngine.HideInInspector]
	public UnityEngine.Vector2 absoluteSize, absolutePosition;
	[UnityEngine.HideInInspector]
	public int currentFontSize = 16, lastFontSize = 16;
	public int XMLChildren2;
	private GUITextData label = new GUITextData();
	private string lastText;
	private UnityEngine.Vector2 lastMaxSize;
	private UnityEngine.Vector2 size;
		
	public virtual void  SetText ( string  _text)
	{
		text = _text;
		
		// Update calls this every frame, so the label is only rewritten when the text actually
		// differs.
		if(_text != label.GetText())
			label.SetText(_text, "");
	}
	
	public virtual GUITextData  GetLabel ()
	{
		return label;
	}
	
	public virtual void  UpdateSize ( UnityEngine.GUIStyle  style,   UnityEngine.Vector2  maxSize)
	{
		if(text != lastText || lastMaxSize.x != maxSize.x || lastMaxSize.y != maxSize.y)
		{
			// The shared style is measured at size 16; OnGUI saves and restores its font size
			// around these calls.
			style.fontSize = UnityEngine.Mathf.FloorToInt(16);
			
			UnityEngine.Vector2 size = style.CalcSize(new UnityEngine.GUIContent(text));

			// Comparing aspect ratios picks the limiting side. Example: text measuring 100x20
			// (ratio 5) in a 160x30 box (ratio 5.33) is height-limited, giving 30/20*16 = 24.
			float fontProportion = (size.x+0f) / (size.y+0f);
			float rectProportion = (maxSize.x+0f)/(maxSize.y+0f);
			
			float newFontSize = 0;
			
			if(fontProportion > rectProportion)
				newFontSize = ((maxSize.x+0f)/(size.x+0f)) * 16;
			else
				newFontSize = ((maxSize.y+0f)/(size.y+0f)) * 16;
			
			fontSize = UnityEngine.Mathf.FloorToInt(newFontSize);
			
			lastText = text;
		}
	}
}

[System.Serializable]
public class BattleTitle : UnityEngine.MonoBehaviour
{
	[UnityEngine.HideInInspector]
	public string additionalProperties;
	/// <summary>
	/// The title is only made visible while the current camera is one of these; an empty array
	/// keeps it hidden.
	/// </summary>
	public kCameraControl[] cameras = new kCameraControl[0];
	public bool visible;
	public int bottomOffset = 10;
	public UnityEngine.Texture2D titleTexture;
	public Title titleLeft, titleCenter, titleRight;
	public float epsilon = 0.05f;
	protected Dictionary<string, string> texts = new Dictionary<string, string>();
	/// <summary>
	/// Extra ids loaded from the language JSON by LoadTexts, alongside the three XML-based titles.
	/// </summary>
	protected string[] textIds = new string[0];
	/// <summary>
	/// First child index of the XML path shared by all three titles; each Title's XMLChildren2
	/// picks the next child.
	/// </summary>
	public int XMLChildren1;
	private float alphaTo = 1;
	private float fadingSpeed = 2;
	private float sideLabelHeight = 30;
	private float sideLabelWidth = 160;
	private float centerLabelHeight = 34;
	private float centerLabelWidth = 410;
	public bool updateLabelSize;
	/// <summary>
	/// Reference banner width; OnGUI divides the drawn banner width by it to scale label positions
	/// and boxes.
	/// </summary>
	private float originalTitleImageWidth= 970;
	public bool changeSize;
	private float usedSize;
	protected bool hasLeftEditorText;
	protected bool hasCenterEditorText;
	protected bool hasRightEditorText;
	protected XMLNode rootNode;
	protected kCameraControl cameraFrom;
	protected kCameraControl cameraTo;
	protected CameraChangeMethod changeMethod;
	protected FlyingStruct flyingStruct;
	protected FadingStruct fadingStruct;
	private bool ready;
	private bool fadeIn, fadeOut;
	private float alpha;
	private BattleTitleFadeState fadeState;
	private float alphaFrom, fadingTime;
	private bool lastVisible;
	private bool cameraInTransition;
	private bool onCameraTransitionEnd;
	private float rotationAngle;
	private float rectScale;
	private bool lastTextActive;
	private BattleTitleRectangleSettings battleTitleRectangleSettings;
	private UnityEngine.Color tempColor;
	private bool usingOnGUI;
	private float alphaModifier;
	
	private GUIHierarchyManager manager;
	private GUIHierarchyLayoutDefault layoutDefault;
	private GUIHierarchyBattleTitle guiHierarchyBattleTitle;
	
	public virtual void  OnBeforeCameraChange ( object[]  _params)
	{
		cameraFrom = _params[0] as kCameraControl;
		cameraTo = _params[1] as kCameraControl;
		// The parameters arrive in a fixed order: from camera, to camera, change method, flying
		// data, fading data.
		changeMethod = (CameraChangeMethod) _params[2];
		flyingStruct = _params[3] as FlyingStruct;
		fadingStruct = _params[4] as FadingStruct;
		
		cameraInTransition = true;
		onCameraTransitionEnd = false;
		
		// Fading out before the switch hides the title when the target camera is not one of its
		// cameras.
		if(!IsCameraControlInArray(cameraTo, cameras) && visible)
		{
			FadeOut();
		}
	}
	
	public virtual void  ManageFadeIn ()
	{
		if(IsCameraControlInArray(cameraTo, cameras) && visible)
		{
			FadeIn();
		}
	}
	
	public virtual void  UpdateCameraTransition ()
	{
		if(cameraInTransition && cameraFrom != cameraTo && k.cameraManager)
		{
			TransitionStruct _transition = k.cameraManager.GetCurrentTransition();
			
			if(_transition.fadingStruct != null)
			{
				// For solid-colour or texture fades, the title fades back in once smoothTime
				// reaches 0.5. For other methods it waits until OnCameraChanged sets
				// onCameraTransitionEnd.
				if(_transition.fadingStruct.method == FadingMethod.SolidColor || _transition.fadingStruct.method == FadingMethod.Texture)
				{
					if(_transition.smoothTime >= 0.5)
					{
						ManageFadeIn();
						cameraInTransition = false;
					}
				}
			}
		}
		else if(onCameraTransitionEnd)
		{
			ManageFadeIn();
			onCameraTransitionEnd = false;
		}
	}
	
	public virtual void  OnCameraChanged ( object[]  _params)
	{
		cameraInTransition = false;
		onCameraTransitionEnd = true;
		
		// Inverting lastTextActive makes Update re-evaluate visibility against the new camera on
		// the next frame.
		lastTextActive = !kGlobals.texts;
	}
	
	public virtual float  GetAlpha ()
	{
		return alpha;
	}
	
	public virtual void  Show ()
	{
		// Show and Hide cancel any fade and set alpha instantly.
		fadeState = BattleTitleFadeState.None;
		enabled = true;
		alpha = 1;
	}
	
	public virtual void  Hide ()
	{
		fadeState = BattleTitleFadeState.None;
		enabled = false;
		alpha = 0;
	}
	
	public virtual void  FadeIn ()
	{
		fadeState = BattleTitleFadeState.FadingIn;
		// Starting from the current alpha keeps a reversed fade continuous; enabling keeps Update
		// and OnGUI running during it.
		alphaFrom = alpha;
		alphaTo = 1;
		fadingTime = 0;
		enabled = true;
	}
	
	public virtual void  FadeOut ()
	{
		fadeState = BattleTitleFadeState.FadingOut;
		alphaFrom = alpha;
		alphaTo = 0;
		fadingTime = 0;
		enabled = true;
	}

	public virtual void  Update ()
	{
		// Visibility is only recomputed when the global texts flag differs from the last value
		// seen.
		if(k.globals && kGlobals.texts != lastTextActive)
		{
			if(kGlobals.texts && ready && IsCameraControlInArray(k.cameraManager.GetCurrentCamera(), cameras))
			{
				visible = true;
			}
			else
			{
				visible = false;
			}
			lastTextActive = kGlobals.texts;
		}
		
		UpdateFade();
		UpdateCameraTransition();
		
		if (!k.service.UsingOnGUI () && guiHierarchyBattleTitle == null) 
		{
			// Until both GUI hierarchy objects are found and the virtual screen exists, this
			// retries each frame; afterwards guiHierarchyBattleTitle is set and the block is
			// skipped.
			if (manager == null || layoutDefault == null)
			{
				manager = FindObjectOfType<GUIHierarchyManager>();
				layoutDefault = FindObjectOfType<GUIHierarchyLayoutDefault>();
			} 
			else if (layoutDefault.virtualScreenBase != null) 
			{
				CreateGUIHierarchyBattleTitle();
			}
		}
		
		titleLeft.SetText(GetText("titleLeft"));
		titleCenter.SetText(GetText("titleCenter"));
		titleRight.SetText(GetText("titleRight"));
	}
	
	public virtual void CreateGUIHierarchyBattleTitle () 
	{
		UnityEngine.RectTransform rectTransform = manager.CreateUIElement (
			"battleTitle",
			layoutDefault.GetWindowCanvas().virtualScreenBase.rectTransform,
			null
		);
		
		guiHierarchyBattleTitle = rectTransform.gameObject.AddComponent<GUIHierarchyBattleTitle>();
		guiHierarchyBattleTitle.SetManager (manager);
		guiHierarchyBattleTitle.SetLayoutDefault (layoutDefault);
		guiHierarchyBattleTitle.battleTitle = this;
		guiHierarchyBattleTitle.Initialize ();
		// The new element starts with its image disabled.
		guiHierarchyBattleTitle.image.enabled = false;
	}
	
	public virtual void UseBattleTitleRectangleSettings () 
	{
		if (battleTitleRectangleSettings) 
		{
			// Values from the settings component replace the built-in positions and label box
			// sizes.
			titleLeft.position = battleTitleRectangleSettings.titleLeft.position;
			titleCenter.position = battleTitleRectangleSettings.titleCenter.position;
			titleRight.position = battleTitleRectangleSettings.titleRight.position;
			sideLabelHeight = battleTitleRectangleSettings.sideLabelHeight;
			sideLabelWidth = battleTitleRectangleSettings.sideLabelWidth;
			centerLabelHeight = battleTitleRectangleSettings.centerLabelHeight;
			centerLabelWidth = battleTitleRectangleSettings.centerLabelWidth;
		}
	}
	
	public virtual void  UpdateFade ()
	{
		// Edge detection: a fade starts once per change of visible, not every frame.
		if(lastVisible != visible)
		{
			if(visible)
				fadeIn = true;
			else
				fadeOut = true;

			lastVisible = visible;
		}
		
		if(fadeIn) { FadeIn();  fadeIn = false; }
		if(fadeOut) { FadeOut();  fadeOut = false; }
		
		if(fadeState == BattleTitleFadeState.FadingIn || fadeState == BattleTitleFadeState.FadingOut)
		{
			fadingTime += (UnityEngine.Time.deltaTime * fadingSpeed);
			// fadingSpeed 2 makes a full fade last half a second. Example: from 0.4 to 1 at
			// fadingTime 0.5 gives 0.7.
			alpha = UnityEngine.Mathf.Lerp(alphaFrom, alphaTo, fadingTime);

			if(fadingTime >= 1)
			{
				EndFading();
			}
		}
	}
	
	public virtual void  EndFading ()
	{
		// Clearing the state stops UpdateFade from advancing further.
		fadeState = BattleTitleFadeState.None;
		alpha = alphaTo;
	}
	
	public virtual bool  IsCameraControlInArray ( kCameraControl  cameraControl,   kCameraControl[]  array)
	{
		foreach(kCameraControl item in array)
		{
			// Uses Unity object equality, so a destroyed entry compares equal to null.
			if(item == cameraControl)
				return true;
		}
		
		return false;
	}
	
	public virtual void  Awake ()
	{	
		battleTitleRectangleSettings = gameObject.GetComponent<BattleTitleRectangleSettings>();
		
		if(battleTitleRectangleSettings)
		{
			UseBattleTitleRectangleSettings();
		}
		else
		{
			// Default label centres in reference banner coordinates, scaled by rectScale in OnGUI.
			if(titleLeft != null) titleLeft.position = new UnityEngine.Vector2(162, 112);
			if(titleCenter != null) titleCenter.position = new UnityEngine.Vector2(480, 98);
			if(titleRight != null) titleRight.position = new UnityEngine.Vector2(798, 112);
		}
	}

	public virtual void  OnGUI ()
	{
		usingOnGUI = k.service.UsingOnGUI ();
		
		if(usingOnGUI)
		{
			usedSize = 1;
			
			if(changeSize)
			{
				// With changeSize the banner stretches to screen width; otherwise it uses the
				// global skin size.
				usedSize *= (UnityEngine.Screen.width+0.0f) / (titleTexture.width*1.0f);
			}
			else
			{
				usedSize = kGlobals.skinSize;
			}
			
			// Example: on a 1920-wide screen a 970-wide texture stretched to 1920 exceeds 1728, so
			// usedSize becomes 1728/970, about 1.78.
			if((usedSize*titleTexture.width) > UnityEngine.Screen.width*0.9f)
			{
				usedSize = (UnityEngine.Screen.width*0.9f) / (titleTexture.width*1.0f);
			}
			
			UnityEngine.GUI.skin = k.skinManager.GetCurrentGUISkin();
			
			titleLeft.absolutePosition = titleLeft.position * rectScale;
			titleCenter.absolutePosition = titleCenter.position * rectScale;
			titleRight.absolutePosition = titleRight.position * rectScale;
			
			tempColor = UnityEngine.GUI.color;
			tempColor.a = alpha * alphaModifier;
			UnityEngine.GUI.color = tempColor;
			
			if(titleTexture && enabled)
			{
				UnityEngine.Vector2 border_size = new UnityEngine.Vector2(titleTexture.width, titleTexture.height) * usedSize;
				
				// rectScale ties label positions and boxes to the drawn banner width; a 1728-wide
				// banner gives about 1.78.
				rectScale = (border_size.x + 0.0f) / originalTitleImageWidth;
				
				// Centered horizontally; the top works out to kScreen.rect.bottom minus
				// bottomOffset minus the banner height.
				UnityEngine.Rect border_rect = new UnityEngine.Rect((UnityEngine.Screen.width*0.5f) - (border_size.x * 0.5f), UnityEngine.Screen.height - border_size.y - (UnityEngine.Screen.height-kScreen.rect.bottom + bottomOffset), border_size.x, border_size.y);
				
				UnityEngine.GUIStyle style_normal = new UnityEngine.GUIStyle();
				style_normal.normal.background = titleTexture;
				UnityEngine.GUI.Box(border_rect, "", style_normal);
				
				UnityEngine.GUIStyle style = UnityEngine.GUI.skin.GetStyle("label");
				
				float sideLabelHeight_rect = sideLabelHeight * rectScale;
				float sideLabelWidth_rect = sideLabelWidth * rectScale;
				float centerLabelHeight_rect = centerLabelHeight * rectScale;
				float centerLabelWidth_rect = centerLabelWidth * rectScale;
				
				if(style !=  null)
				{
					int fontSize = style.fontSize;
					UnityEngine.Color normalColor = style.normal.textColor;
					
					UnityEngine.Vector2 textSize;
					
					UnityEngine.Matrix4x4 defaultMatrix = UnityEngine.GUI.matrix;
					//Title left text
					titleLeft.UpdateSize(style, new UnityEngine.Vector2(sideLabelWidth_rect, sideLabelHeight_rect));
					//Title center text
					titleCenter.UpdateSize(style, new UnityEngine.Vector2(centerLabelWidth_rect, centerLabelHeight_rect));
					//Title right text
					titleRight.UpdateSize(style, new UnityEngine.Vector2(sideLabelWidth_rect, sideLabelHeight_rect));
					
					// Left and right share the smaller fitted size so both side labels match.
					titleLeft.fontSize = UnityEngine.Mathf.Min(titleLeft.fontSize, titleRight.fontSize);
					titleRight.fontSize = titleLeft.fontSize;

					titleLeft.text = GetText("titleLeft");
					titleCenter.text = GetText("titleCenter");
					titleRight.text = GetText("titleRight");

					//Title left text

					UnityEngine.GUIUtility.RotateAroundPivot(rotationAngle, new UnityEngine.Vector2(border_rect.x + titleLeft.absolutePosition.x, border_rect.y + titleLeft.absolutePosition.y));
					// A label with empty text, such as one missing from the dictionary, is not
					// drawn.
					if (!string.IsNullOrEmpty(titleLeft.text) && titleLeft.text != "")
					{

						style.fontSize = titleLeft.fontSize;
						style.normal.textColor = titleLeft.textColor;

						textSize = style.CalcSize(new UnityEngine.GUIContent(titleLeft.text));
						// Subtracting half the measured size centres the text on the label's
						// position.
						UnityEngine.GUI.Label(new UnityEngine.Rect(border_rect.x + titleLeft.absolutePosition.x - (textSize.x*0.5f), border_rect.y + titleLeft.absolutePosition.y - (textSize.y*0.5f), textSize.x, textSize.y), titleLeft.text, style);
					}
					// Resetting the matrix undoes the left label's rotation before the center
					// label is drawn.
					UnityEngine.GUI.matrix = defaultMatrix;

					//Title center text
					if (!string.IsNullOrEmpty(titleCenter.text) && titleCenter.text != "")
					{

						style.fontSize = titleCenter.fontSize;
						style.normal.textColor = titleCenter.textColor;

						textSize = style.CalcSize(new UnityEngine.GUIContent(titleCenter.text));
						UnityEngine.GUI.Label(new UnityEngine.Rect(border_rect.x + titleCenter.absolutePosition.x - textSize.x * 0.5f, border_rect.y + titleCenter.absolutePosition.y - textSize.y * 0.5f, textSize.x, textSize.y), titleCenter.text, style);
					}

					//Title right text
					UnityEngine.GUIUtility.RotateAroundPivot(-rotationAngle, new UnityEngine.Vector2(border_rect.x + titleRight.absolutePosition.x, border_rect.y + titleRight.absolutePosition.y));


					if (!string.IsNullOrEmpty(titleRight.text) && titleRight.text != "")
					{
						style.fontSize = titleRight.fontSize;
						style.normal.textColor = titleRight.textColor;
						textSize = style.CalcSize(new UnityEngine.GUIContent(titleRight.text));
						UnityEngine.GUI.Label(new UnityEngine.Rect(border_rect.x + titleRight.absolutePosition.x - textSize.x * 0.5f, border_rect.y + titleRight.absolutePosition.y - textSize.y * 0.5f, textSize.x, textSize.y), titleRight.text, style);
					}

					titleRight.fontSize = UnityEngine.Mathf.Min(titleRight.fontSize, titleLeft.fontSize);
					titleLeft.fontSize = UnityEngine.Mathf.Min(titleRight.fontSize, titleLeft.fontSize);
					
					UnityEngine.GUI.matrix = defaultMatrix;
					
					// Restore default style
					style.fontSize = fontSize;
					style.normal.textColor = normalColor;
				}
			}
		}
	}
	
	public virtual void  SetVisible ( bool  _visible)
	{
		// Only toggles the component; visible and alpha are left as they are.
		enabled = _visible;
	}
	
	public virtual void  OnDataLoaded ()
	{
		LoadTexts();
	}

	public virtual void  OnReady ()
	{
		ready = true;
		// Inverting lastTextActive forces Update to decide visibility on the next frame now that
		// ready is true.
		lastTextActive = !kGlobals.texts;
	
		LoadTexts();
	}
	
	public virtual void  OnEnable ()
	{
		LoadTexts();
	}
	
	public virtual void  OnDisable ()
	{		
	}
	
	public virtual void  OnLanguageChanged ( object[]  _params)
	{	
		LoadTexts();
	}
	
	public virtual void  OnSkinChanged ( object[]  _params)
	{
	}
	
	protected virtual string  GetText ( string  id)
	{
		string result = "";
		
		// A missing id gives an empty string, which OnGUI skips.
		if(texts.ContainsKey(id))
			result = texts[id];
		else
			result = "";
				
		return result;
	}
	
	protected virtual void  LoadTexts ()
	{
		int index = 0;
		
		// Clearing first keeps the Dictionary.Add calls from throwing on reload; a duplicate id in
		// textIds would still throw.
		texts.Clear();
		
		for(index = 0; index < textIds.Length; index++)
		{
			AddText(textIds[index]);
		}
		
		AddText("titleLeft", new int[]{XMLChildren1, titleLeft.XMLChildren2}, "text");
		AddText("titleCenter", new int[]{XMLChildren1, titleCenter.XMLChildren2}, "text");
		AddText("titleRight", new int[]{XMLChildren1, titleRight.XMLChildren2}, "text");
		
		// Pushes the reloaded texts to the hierarchy element when one exists.
		if (guiHierarchyBattleTitle)
			guiHierarchyBattleTitle.UpdateTexts ();
	}
	
	protected virtual void  AddText ( string  id)
	{
		// An empty index list sends the id down the JSON branch.
		AddText(id, new int[]{});
	}
	
	protected virtual void  AddText ( string  id,   int[]  indexList)
	{
		// The XML attribute name defaults to the id itself.
		AddText(id, indexList, id);
	}
	
	protected virtual void  AddText ( string  id,   int[]  indexList,   string  attrName)
	{
		int index = 0;
		
		if(indexList.Length > 0)
		{
			rootNode = kData.language.dataXML;
			
			// With no XML root nothing is added, so GetText returns an empty string for this id.
			if(rootNode != null)
			{
				XMLNode _node = rootNode;
				
				// Each index picks a child in turn. Example: {2, 0} reads
				// root.children[2].children[0]; an out-of-range index ends the walk and adds "?".
				for(index = 0; index < indexList.Length; index++)
				{
					if(_node.children.Length > indexList[index])
					{
						_node = _node.children[indexList[index]];
					}
					else
					{
						_node = null;
						break;
					}
				}
				
				if(_node != null && _node.HasAttribute(attrName))
				{
					if (k.data.IsRightToLeft()) {
						// Right-to-left text is converted, with the type name plus the raw text
						// passed as the second argument.
						texts.Add(id, kConverter.TextToRTL(_node.attributes[attrName], GetType().Name + _node.attributes[attrName]));
					} else {
						texts.Add(id, _node.attributes[attrName]);
					}
				}
				else
				{
					texts.Add(id, "?");
				}
			}
		}
		else
		{
			if(!kUtils.StringEmpty(id))
			{
				// The id is split on '/': all but the last section form the JSON path, and the
				// last is the value key.
				string[] sections = id.Split("/"[0]);
				
				string jsonPath = "";
				string valueId = "";
				// Example: "menu/battle/title" gives jsonPath "menu/battle/" and valueId "title";
				// an id without a slash gives an empty path.
				for(index = 0; index < sections.Length; index ++)
				{
					if(index < sections.Length - 1)
					{
						jsonPath += sections[index] + "/";
					}
					else
					{
						valueId = sections[index];
					}
				}
				
				if(kJson.JsonContainsKey(kData.language.service, id))
				{
					try {
						
						string value = kJson.JsonToString(kJson.JsonGetData(kData.language.service, jsonPath)[valueId]);
						
						if (kService.data.IsRightToLeft()) {

							value = kConverter.TextToRTL(value);

						}

						texts.Add(id, value);
						
					} catch (System.Exception) {
						texts.Add(id, "...");
					}
				}
				else
				{
					texts.Add(id, "...");
				}
			}
		}
	}
}
