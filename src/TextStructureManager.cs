/*
 * Keeps per-scene lists of camera views and their text annotations, draws an immediate-mode GUI
 * for switching views, saving camera poses, adding texts and setting text depth, and saves or
 * loads the whole structure as JSON in a local text file. Update picks the scene whose id matches
 * the current scene id, tracks its selected view, copies the shared depth slider value into the
 * view's texts and shows line renderers only for the current view. OnGUI reads and writes the same
 * currentScene, currentView and overallTextDepth fields, and brackets its controls with
 * PrepareCameraFreeze and ManageCameraFreeze so the view's camera control is frozen while the
 * pointer is over a control. Saving walks scenes, views and texts through the Print methods into a
 * hand-built JSON string. Loading parses that string with LitJson, rebuilds the arrays through
 * CreateScene, CreateView and CreateText, then relinks the scenes to this manager.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Globalization;
using UnityEngine;
using LitJson;

[Serializable]
public class TextStructureManager : MonoBehaviour
{
	/// <summary>
	/// Supplies the saveIcon, loadIcon and uploadIcon images that OnGUI puts on the three icon
	/// buttons in the top-left row.
	/// </summary>
	public TextStructureManagerResourceData resources = new TextStructureManagerResourceData();
	/// <summary>
	/// Starts empty, and Update adds a scene for the current scene id whenever it is empty. Entries
	/// are added with Concat/ToArray, so every addition allocates a new array, and
	/// LoadData(JsonData) replaces the whole array.
	/// </summary>
	public TextStructureManagerSceneData[] scenes = new TextStructureManagerSceneData[0];
	[HideInInspector]
	public string additionalProperties;
	/// <summary>
	/// A relative path, so it resolves against the process working directory. PrintData writes it
	/// and the parameterless LoadData reads it.
	/// </summary>
	string textDataFileName = "textData.txt";
	/// <summary>
	/// Inspector trigger flags: Update performs each requested action once and clears the flag in
	/// the same frame.
	/// </summary>
	public bool addScene;
	public bool printData;
	public bool loadData;
	public TextAsset textData;
	/// <summary>
	/// Rewritten by Update each frame to the last scene whose id matches the current scene id;
	/// Update uses it only after checking that the index is in range and the id still matches.
	/// </summary>
	public int sceneIndex;
	/// <summary>
	/// Flipped by the Text Depth button in OnGUI; it controls whether the overall depth slider is
	/// drawn.
	/// </summary>
	bool depthSliderVisible = false;
	bool sendToWebServer = true;
	string postDataPrefix = "unity_";
	string devideId = "";
	string localServerAddress = "localhost";
	string webServerAddress = "http://server.example/m3d";
	string updateRequestUrl = "/text_structure_manager_update.php";

	/// <summary>
	/// Shared by Update and OnGUI. Both stay null until Update finds a scene for the current id and
	/// that scene has a valid view index.
	/// </summary>
	TextStructureManagerSceneData currentScene = null;
	TextStructureManagerViewData currentView = null;

	Color guiColor;
	/// <summary>
	/// Reset at the start of each OnGUI call, set by FreezeCamOnHover, and copied to the camera
	/// control's freeze flag by ManageCameraFreeze at the end of the call.
	/// </summary>
	bool gotHover = false;
	/// <summary>
	/// overallTextDepth holds the depth slider's value. When it differs from lastOverallTextDepth,
	/// Update writes it into every text of the current view and then makes the two equal. Setting
	/// both at once, as happens on a view change, moves the slider without changing any text.
	/// </summary>
	float overallTextDepth;
	float lastOverallTextDepth;
	Camera textDepthCamera;
	GalvoDexSceneAccessManager galvoDexSceneAccessManager;

	/// <summary>
	/// Scratch values reused across calls. The newScene, newView and newText fields are overwritten
	/// by each Create method, so a caller must keep the returned reference rather than read the
	/// field later.
	/// </summary>
	Color tempColor = new Color();
	TextStructureManagerSceneData newScene;
	TextStructureManagerViewData newView;
	TextStructureManagerTextData newText;
	/// <summary>
	/// Helper transform that CreateView creates once and reuses to turn world positions into local
	/// ones under a chosen parent.
	/// </summary>
	Transform tempTransform = null;

	bool sendToLocalServer = false;

	public virtual Camera GetTextDepthCamera()
	{
		return textDepthCamera;
	}

	/// <summary>
	/// Hands this manager to each non-null scene. It has to run again after the scenes array is
	/// replaced or extended, which is why AddScene and LoadData(JsonData) both end with it.
	/// </summary>
	public virtual void SetTextStructureManager()
	{
		int i = 0;
		i = 0;
		while (i < scenes.Length)
		{
			if (scenes[i] != null)
			{
				scenes[i].SetTextStructureManager(this);
			}
			i++;
		}
	}

	/// <summary>
	/// Adds a scene only when no non-null scene already has this id; foundScene stays true exactly
	/// when there is no match. A duplicate id adds nothing, and the existing scenes are still
	/// relinked.
	/// </summary>
	public virtual void AddScene(string sceneId)
	{
		int i = 0;
		bool foundScene = true;
		i = 0;
		while (i < scenes.Length)
		{
			if (scenes[i] != null && scenes[i].id == sceneId)
			{
				foundScene = false;
				break;
			}
			i++;
		}
		if (foundScene)
		{
			TextStructureManagerSceneData newScene = new TextStructureManagerSceneData();
			newScene.id = sceneId;
			// Concat builds a new array, so any reference to the old array held elsewhere does not
			// see the added scene.
			scenes = scenes.Concat(new TextStructureManagerSceneData[]{newScene}).ToArray<TextStructureManagerSceneData>();
		}
		SetTextStructureManager();
	}

	/// <summary>
	/// Takes kData.sceneId first and falls back to the data source's projectId only when that
	/// string is empty. k.data and k.dataSource are found by a scene search only while they are
	/// null, so later calls skip the search.
	/// </summary>
	public virtual string GetCurrentSceneId()
	{
		if (k.data == null)
		{
			k.data = FindObjectOfType<kData>();
		}
		string sceneId = kData.sceneId;
		if (sceneId == "")
		{
			if (k.dataSource == null)
			{
				k.dataSource = FindObjectOfType<kDataSource>();
			}
			sceneId = k.dataSource.projectId;
		}
		return sceneId;
	}

	public virtual void Awake()
	{
		// Links scenes that were serialized with the component before the first Update runs.
		SetTextStructureManager();
		galvoDexSceneAccessManager = FindObjectOfType<GalvoDexSceneAccessManager>();
		galvoDexSceneAccessManager.SetUsingGalvodexApi(false);
	}

	public virtual void Update()
	{
		int i = 0;
		// Forces a scene for the current id, so after the first frame the array is never empty.
		if (scenes.Length == 0)
		{
			addScene = true;
		}
		if (addScene)
		{
			AddScene(GetCurrentSceneId());
			addScene = false;
		}
		if (printData)
		{
			Debug.Log(PrintData());
			printData = false;
		}
		if (loadData)
		{
			LoadData();
			loadData = false;
		}
		i = 0;
		// Updates every non-null scene each frame. If several scenes share the current id, the
		// last of them ends up in sceneIndex.
		while (i < scenes.Length)
		{
			if (scenes[i] != null)
			{
				scenes[i].Update();
				if (scenes[i].id == GetCurrentSceneId())
				{
					sceneIndex = i;
				}
			}
			i++;
		}
		// The range and id checks guard against a stale index after scenes change. If they fail,
		// currentScene keeps its previous value.
		if (sceneIndex > -1 && sceneIndex < scenes.Length && scenes[sceneIndex].id == GetCurrentSceneId())
		{
			currentScene = scenes[sceneIndex];
		}
		if (currentScene != null)
		{
			// Copies the live camera's pose and field of view to textDepthCamera only while the
			// selected view's live camera still matches its saved data according to CloseEnough.
			if (textDepthCamera != null && CloseEnough(currentScene.views[currentScene.viewIndex].cameraControl, currentScene.views[currentScene.viewIndex].cameraData))
			{
				textDepthCamera.transform.position = currentView.cameraControl.transform.position;
				textDepthCamera.transform.rotation = currentView.cameraControl.transform.rotation;
				textDepthCamera.fieldOfView = currentView.cameraControl.GetComponent<Camera>().fieldOfView;
			}
			if (currentScene.viewIndex > -1 && currentScene.viewIndex < currentScene.views.Length)
			{
				// On a view change the slider is set to the new view's average depth, with both
				// depth fields equal, so the push at the end of Update does not overwrite the
				// texts.
				if (currentView != currentScene.views[currentScene.viewIndex])
				{
					overallTextDepth = GetAverageDepth(currentScene.views[currentScene.viewIndex]);
					lastOverallTextDepth = overallTextDepth;
				}
				currentView = currentScene.views[currentScene.viewIndex];
			}
		}
		else if (scenes.Length != 0)
		{
			AddScene(GetCurrentSceneId());
		}
		if (currentView != null)
		{
			i = 0;
			while (i < currentView.texts.Length)
			{
				// PlaceCamera is called once for every text flagged setTextPosition, so several
				// flagged texts place the camera several times in one frame.
				if (currentView.texts[i] != null && currentView.texts[i].setTextPosition)
				{
					currentView.PlaceCamera();
				}
				i++;
			}
		}
		UpdateLineRendererVisibility();
		// The slider changed since the last frame, so its value goes to every text of the current
		// view. A view with no texts averages to 0/0 = NaN, and the NaN check keeps that value out
		// of textDepth.
		if (overallTextDepth != lastOverallTextDepth)
		{
			i = 0;
			while (i < currentView.texts.Length)
			{
				if (currentView.texts[i] != null && !float.IsNaN(overallTextDepth))
				{
					currentView.texts[i].textDepth = overallTextDepth;
				}
				i++;
			}
			lastOverallTextDepth = overallTextDepth;
		}
	}

	/// <summary>
	/// Enables line renderers only for texts in the current view of the current scene and disables
	/// all others. Unlike Update's loops it does not skip null entries, so every scene, view and
	/// text slot must be filled.
	/// </summary>
	public virtual void UpdateLineRendererVisibility()
	{
		int i = 0;
		int i2 = 0;
		int i3 = 0;
		i = 0;
		while (i < scenes.Length)
		{
			i2 = 0;
			while (i2 < scenes[i].views.Length)
			{
				i3 = 0;
				while (i3 < scenes[i].views[i2].texts.Length)
				{
					if (scenes[i] == currentScene && scenes[i].views[i2] == currentView)
					{
						if (scenes[i].views[i2].texts[i3].lineRenderer != null)
						{
							scenes[i].views[i2].texts[i3].lineRenderer.enabled = true;
						}
					}
					else if (scenes[i].views[i2].texts[i3].lineRenderer != null)
					{
						scenes[i].views[i2].texts[i3].lineRenderer.enabled = false;
					}
					i3++;
				}
				i2++;
			}
			i++;
		}
	}

	/// <summary>
	/// Each control is followed by FreezeCamOnHover. PrepareCameraFreeze must run first and
	/// ManageCameraFreeze last, because the hover flag is collected across all controls of one GUI
	/// pass.
	/// </summary>
	public virtual void OnGUI()
	{
		int i = 0;
		int i2 = 0;
		Rect textDepthControllerRect = new Rect();
		Rect saveCameraRect = new Rect();
		Rect depthSliderRect = new Rect();
		PrepareCameraFreeze();
		float buttonMargin = 20f;
		Vector2 iconButtonSize = new Vector2(40f, 40f);
		Vector2 viewButtonSize = new Vector2(30f, 20f);
		GUIContent printIconContent = new GUIContent();
		printIconContent.image = resources.saveIcon;
		GUIContent loadIconContent = new GUIContent();
		loadIconContent.image = resources.loadIcon;
		GUIContent uploadIconContent = new GUIContent();
		uploadIconContent.image = resources.uploadIcon;
		Rect printDataButton = new Rect(0f, (float)kScreen.rect.top, iconButtonSize.x, iconButtonSize.y);
		Rect loadDataButton = new Rect(printDataButton.x + printDataButton.width, (float)kScreen.rect.top, iconButtonSize.x, iconButtonSize.y);
		Rect uploadDataButton = new Rect(loadDataButton.x + loadDataButton.width, (float)kScreen.rect.top, iconButtonSize.x, iconButtonSize.y);
		guiColor = GUI.color;
		// With no scenes the Save and Upload buttons are drawn at half alpha. The click handlers
		// accept a click only when alpha is exactly 1, so dimmed buttons still draw but do
		// nothing.
		if (scenes.Length == 0)
		{
			tempColor = GUI.color;
			tempColor.a = 0.5f;
			GUI.color = tempColor;
		}
		if (GUI.Button(printDataButton, printIconContent))
		{
			if (GUI.color.a == 1f)
			{
				Debug.Log(PrintData());
			}
		}
		FreezeCamOnHover(printDataButton);
		// Restores the colour saved before dimming, so the Load button is always drawn at full
		// alpha.
		GUI.color = guiColor;
		if (GUI.Button(loadDataButton, loadIconContent))
		{
			LoadData();
		}
		FreezeCamOnHover(loadDataButton);
		guiColor = GUI.color;
		if (scenes.Length == 0)
		{
			tempColor = GUI.color;
			tempColor.a = 0.5f;
			GUI.color = tempColor;
		}
		if (GUI.Button(uploadDataButton, uploadIconContent))
		{
			if (GUI.color.a == 1f)
			{
				StartCoroutine(UploadData());
			}
		}
		FreezeCamOnHover(uploadDataButton);
		GUI.color = guiColor;
		Vector2 margin = new Vector2(10f, 0f);
		string textDepthString = "Text Depth";
		if (depthSliderVisible)
		{
			textDepthString = "Text Depth <color=green>ON</color>";
		}
		else
		{
			textDepthString = "Text Depth <color=red>OFF</color>";
		}
		Vector2 textDepthButtonSize = GUI.skin.button.CalcSize(new GUIContent(textDepthString));
		// Placed 80 pixels to the right of the Upload button and sized to its label, including the
		// rich-text colour tags.
		Rect textDepthButton = new Rect(uploadDataButton.x + uploadDataButton.width + 80f, uploadDataButton.y, textDepthButtonSize.x, textDepthButtonSize.y);
		if (GUI.Button(textDepthButton, textDepthString))
		{
			depthSliderVisible = !depthSliderVisible;
		}
		FreezeCamOnHover(textDepthButton);
		if (currentView != null)
		{
			guiColor = GUI.color;
			// When the current view's depths differ, the slider is dimmed and reset to their
			// average on every GUI pass. For depths 0.4 and 0.8 it shows 0.6. Dragging it writes
			// one value to every text through Update, after which the depths match and the reset
			// stops.
			if (!AllTextDepthsAreEqual(currentView))
			{
				tempColor = GUI.color;
				tempColor.a = 0.5f;
				GUI.color = tempColor;
				overallTextDepth = GetAverageDepth(currentScene.views[currentScene.viewIndex]);
				lastOverallTextDepth = overallTextDepth;
			}
			if (depthSliderVisible)
			{
				Rect overallSliderRect = new Rect(textDepthButton.x + textDepthButton.width + 10f, uploadDataButton.y + buttonMargin * 0.25f, 60f, buttonMargin * 0.5f);
				// Overall text depth is limited to the range 0.2 to 1.
				overallTextDepth = GUI.HorizontalSlider(overallSliderRect, overallTextDepth, 0.2f, 1f);
				FreezeCamOnHover(overallSliderRect);
				// Hovering the slider during a repaint places the current view's camera, so the
				// effect of the depth can be seen while adjusting it.
				if (Event.current.type == EventType.Repaint && overallSliderRect.Contains(Event.current.mousePosition))
				{
					currentView.PlaceCamera();
				}
			}
			GUI.color = guiColor;
		}
		// Despite the name, this is the y coordinate for a vertical stack of camera buttons that
		// starts 20 pixels below the icon row and grows by each button's height.
		float cameraInputX = (float)kScreen.rect.top + uploadDataButton.height + 20f;
		i = 0;
		while (i < k.cameraManager.cameras.Length)
		{
			if (k.cameraManager.cameras[i] != null)
			{
				string cameraNameString = (k.cameraManager.cameras[i]).name;
				Vector2 cameraNameButtonSize = GUI.skin.button.CalcSize(new GUIContent(cameraNameString)) + margin;
				Rect cameraNameButton = new Rect(0f, cameraInputX, cameraNameButtonSize.x, cameraNameButtonSize.y);
				if (GUI.Button(cameraNameButton, cameraNameString))
				{
					// Switches cameras by index, and only non-null cameras get a button.
					k.cameraManager.Switch(i);
				}
				FreezeCamOnHover(cameraNameButton);
				cameraInputX += cameraNameButtonSize.y;
			}
			i++;
		}
		string saveCameraString = "SAVE cam";
		string addTextString = "+[TEXT]";
		string addViewString = "+[VIEW]";
		string viewButtonString = "";
		Vector2 addViewButtonSize = GUI.skin.button.CalcSize(new GUIContent(addViewString)) + margin;
		Vector2 addTextButtonSize = GUI.skin.button.CalcSize(new GUIContent(addTextString)) + margin;
		Vector2 saveCameraButtonSize = GUI.skin.button.CalcSize(new GUIContent(saveCameraString)) + margin;
		if (currentScene != null)
		{
			currentScene.DrawLabels();
			// One rect for each view plus one for the add-view button, right-aligned on the top
			// row. With Screen.width 800, an add button 60 wide and 3 views of 30, the x values
			// are 650, 680 and 710, and the add button sits at 740, flush with the right edge.
			Rect[] viewButtons = new Rect[currentScene.views.Length + 1];
			i2 = 0;
			while (i2 < currentScene.views.Length + 1)
			{
				viewButtons[i2].x = Screen.width;
				viewButtons[i2].x = viewButtons[i2].x - addViewButtonSize.x;
				viewButtons[i2].x = viewButtons[i2].x - (currentScene.views.Length - i2) * viewButtonSize.x;
				viewButtons[i2].y = (float)kScreen.rect.top;
				if (i2 < currentScene.views.Length)
				{
					viewButtons[i2].width = viewButtonSize.x;
					viewButtons[i2].height = viewButtonSize.y;
				}
				else
				{
					viewButtons[i2].width = addViewButtonSize.x;
					viewButtons[i2].height = addViewButtonSize.y;
				}
				i2++;
			}
			// The SAVE cam button sits at the right edge one margin below the top row, and +[TEXT]
			// two margins below. The FOV slider sits left of SAVE cam with a 10 pixel gap, half
			// the button's height, offset by a quarter of that height to centre it vertically.
			saveCameraRect.x = Screen.width - saveCameraButtonSize.x;
			saveCameraRect.y = (float)kScreen.rect.top + buttonMargin;
			saveCameraRect.width = saveCameraButtonSize.x;
			saveCameraRect.height = saveCameraButtonSize.y;
			textDepthControllerRect.x = Screen.width - addTextButtonSize.x;
			textDepthControllerRect.y = (float)kScreen.rect.top + buttonMargin * 2;
			textDepthControllerRect.width = addTextButtonSize.x;
			textDepthControllerRect.height = addTextButtonSize.y;
			depthSliderRect.width = 80f;
			depthSliderRect.x = Screen.width - saveCameraRect.width - depthSliderRect.width - 10f;
			depthSliderRect.y = (float)kScreen.rect.top + buttonMargin + saveCameraButtonSize.y * 0.25f;
			depthSliderRect.height = saveCameraButtonSize.y * 0.5f;
			i2 = 0;
			while (i2 < currentScene.views.Length + 1)
			{
				if (i2 >= currentScene.views.Length)
				{
					viewButtonString = addViewString;
					if (GUI.Button(viewButtons[i2], viewButtonString))
					{
						currentScene.addView = true;
					}
					FreezeCamOnHover(viewButtons[i2]);
				}
				else
				{
					guiColor = GUI.color;
					// The selected view's button turns red when its live camera has moved away
					// from the saved data, or when its camera is not the active camera. The
					// selected button is drawn at full alpha and the others at half.
					if (currentScene.views[i2].cameraControl != null && !CloseEnough(currentScene.views[i2].cameraControl, currentScene.views[i2].cameraData) && i2 == currentScene.viewIndex)
					{
						GUI.color = UnityEngine.Color.red;
					}
					if (i2 == currentScene.viewIndex)
					{
						if (currentScene.views[i2].cameraControl != k.cameraManager.GetCurrentCamera())
						{
							GUI.color = UnityEngine.Color.red;
						}
						tempColor = GUI.color;
						tempColor.a = 1f;
						GUI.color = tempColor;
					}
					else
					{
						tempColor = GUI.color;
						tempColor.a = 0.5f;
						GUI.color = tempColor;
					}
					viewButtonString = (i2 + 1).ToString();
					if (GUI.Button(viewButtons[i2], viewButtonString))
					{
						// A click switches cameras by name only when the view's camera is not
						// already active, then asks the view to place its camera. currentView
						// follows the new viewIndex in the next Update.
						if (k.cameraManager.GetCurrentCamera() != currentScene.views[i2].cameraControl)
						{
							k.cameraManager.Switch((currentScene.views[i2].cameraControl).name);
						}
						currentScene.views[i2].placeCamera = true;
						currentScene.viewIndex = i2;
					}
					FreezeCamOnHover(viewButtons[i2]);
					GUI.color = guiColor;
				}
				i2++;
			}
			if (currentView != null)
			{
				((currentScene.views[currentScene.viewIndex].cameraControl).GetComponent<Camera>()).fieldOfView = GUI.HorizontalSlider(depthSliderRect, (currentScene.views[currentScene.viewIndex].cameraControl).GetComponent<Camera>().fieldOfView, 10f, 70f);
				FreezeCamOnHover(depthSliderRect);
				guiColor = GUI.color;
				// The SAVE cam button is dimmed when the live camera already matches the saved
				// data. It stays clickable, because its handler has no alpha check.
				if (CloseEnough(currentScene.views[currentScene.viewIndex].cameraControl, currentScene.views[currentScene.viewIndex].cameraData))
				{
					tempColor = GUI.color;
					tempColor.a = 0.5f;
					GUI.color = tempColor;
				}
				if (GUI.Button(saveCameraRect, saveCameraString))
				{
					currentScene.views[currentScene.viewIndex].SetCamera();
				}
				FreezeCamOnHover(saveCameraRect);
				GUI.color = guiColor;
				// The camera is placed first, then the view is flagged to add a text.
				if (GUI.Button(textDepthControllerRect, addTextString) && currentView != null)
				{
					currentView.PlaceCamera();
					currentView.addText = true;
				}
				FreezeCamOnHover(textDepthControllerRect);
			}
		}
		ManageCameraFreeze();
	}

	/// <summary>
	/// Averages textDepth over the non-null texts: 0.3, 0.5 and a null slot give 0.8 / 2 = 0.4.
	/// With no non-null texts the result is 0/0, which is NaN.
	/// </summary>
	public virtual float GetAverageDepth(TextStructureManagerViewData view)
	{
		int i = 0;
		float value = 0f;
		int valueCount = 0;
		i = 0;
		while (i < view.texts.Length)
		{
			if (view.texts[i] != null)
			{
				value += view.texts[i].textDepth;
				valueCount++;
			}
			i++;
		}
		return value / (float)valueCount;
	}

	/// <summary>
	/// Compares each text with its neighbour and skips any pair that contains a null. So [0.5,
	/// null, 0.9] counts as equal, because every comparison involves the null. Zero or one text
	/// always counts as equal.
	/// </summary>
	public virtual bool AllTextDepthsAreEqual(TextStructureManagerViewData view)
	{
		int i = 0;
		if (view.texts.Length > 1)
		{
			i = 1;
			while (i < view.texts.Length)
			{
				if (view.texts[i] != null && view.texts[i - 1] != null && view.texts[i].textDepth != view.texts[i - 1].textDepth)
				{
					return false;
				}
				i++;
			}
			return true;
		}
		else
		{
			return true;
		}
	}

	public virtual void PrepareCameraFreeze()
	{
		gotHover = false;
	}

	/// <summary>
	/// Writes the hover result to the selected view's camera control. While Fire1 is held the
	/// freeze state is left unchanged, so it does not flip in the middle of a press.
	/// </summary>
	public virtual void ManageCameraFreeze()
	{
		if (currentScene != null && currentScene.viewIndex < currentScene.views.Length)
		{
			if (!Input.GetButton("Fire1"))
			{
				currentScene.views[currentScene.viewIndex].cameraControl.freezed = gotHover;
			}
		}
	}

	/// <summary>
	/// Only Repaint events count, and only when the selected view and its camera control exist.
	/// This method can set gotHover to true but never clears it.
	/// </summary>
	public virtual void FreezeCamOnHover(Rect rect)
	{
		if (currentScene != null && currentScene.viewIndex < currentScene.views.Length && currentScene.views[currentScene.viewIndex] != null && currentScene.views[currentScene.viewIndex].cameraControl != null && Event.current.type == EventType.Repaint && rect.Contains(Event.current.mousePosition))
		{
			gotHover = true;
		}
	}

	/// <summary>
	/// Builds "sceneId_viewIndex_textIndex" by finding the text by reference: scene "A", second
	/// view, first text gives "A_1_0". Returns an empty string when the text is not found. The
	/// result depends on array positions, so it changes if entries are reordered.
	/// </summary>
	public virtual string GetPostfix(TextStructureManagerTextData textStructureManagerTextData)
	{
		int i = 0;
		int i2 = 0;
		int i3 = 0;
		i = 0;
		while (i < scenes.Length)
		{
			i2 = 0;
			while (i2 < scenes[i].views.Length)
			{
				i3 = 0;
				while (i3 < scenes[i].views[i2].texts.Length)
				{
					if (scenes[i].views[i2].texts[i3] == textStructureManagerTextData)
					{
						return scenes[i].id + "_" + i2 + "_" + i3;
					}
					i3++;
				}
				i2++;
			}
			i++;
		}
		return "";
	}

	public virtual bool IsDepthSliderVisible()
	{
		return depthSliderVisible;
	}

	/// <summary>
	/// True when the live camera is closer to the saved position than its own near clip distance
	/// and the fields of view are exactly equal. With a near plane of 0.3, a gap of 0.25 and the
	/// same FOV gives true, while any FOV difference gives false.
	/// </summary>
	public virtual bool CloseEnough(kCameraControl cameraControl, CameraOriginalsStruct cameraData)
	{
		float cameraControlNearClipPlane = (cameraControl.GetComponent<Camera>()).nearClipPlane;
		Vector3 cameraControlCameraPosition = (cameraControl.transform).position;
		bool positionIsCloseEnough = Vector3.Distance(cameraData.cameraTransform.position, cameraControlCameraPosition) < cameraControlNearClipPlane;
		bool fieldOfViewIsCloseEnough = cameraControl.GetComponent<Camera>().fieldOfView == cameraData.fieldOfView;
		return positionIsCloseEnough & fieldOfViewIsCloseEnough;
	}

	/// <summary>
	/// Writes a flat object with indexed keys, so two points become {"x0": 1, "y0": 2, "z0": 3,
	/// "x1": ...}. LoadTextData reads this form back, up to ten points.
	/// </summary>
	public virtual string PrintPositions(Vector3[] positions)
	{
		int i = 0;
		string text = "";
		text += "{";
		i = 0;
		while (i < positions.Length)
		{
			text += "\"x" + i + "\": " + positions[i].x.ToString(CultureInfo.InvariantCulture) + ", ";
			text += "\"y" + i + "\": " + positions[i].y.ToString(CultureInfo.InvariantCulture) + ", ";
			text += "\"z" + i + "\": " + positions[i].z.ToString(CultureInfo.InvariantCulture);
			if (i < positions.Length - 1)
			{
				text += ", ";
			}
			i++;
		}
		text += "}";
		return text;
	}

	/// <summary>
	/// Uses invariant culture so numbers always use a dot as the decimal separator, which the JSON
	/// loader needs.
	/// </summary>
	public virtual string PrintPosition(Vector3 position)
	{
		string text = "";
		text += "{";
		text += "\"x\": " + position.x.ToString(CultureInfo.InvariantCulture) + ", ";
		text += "\"y\": " + position.y.ToString(CultureInfo.InvariantCulture) + ", ";
		text += "\"z\": " + position.z.ToString(CultureInfo.InvariantCulture);
		text += "}";
		return text;
	}

	public virtual string PrintPosition(Vector2 position)
	{
		string text = "";
		text += "{";
		text += "\"x\": " + position.x.ToString(CultureInfo.InvariantCulture) + ", ";
		text += "\"y\": " + position.y.ToString(CultureInfo.InvariantCulture);
		text += "}";
		return text;
	}

	/// <summary>
	/// Swaps braces, colons and straight double quotes for look-alike characters, so a string
	/// passed through it cannot add JSON structure to hand-built output.
	/// </summary>
	public virtual string RemoveNonoChars(string _text)
	{
		_text = _text.Replace('{', '(');
		_text = _text.Replace('}', ')');
		_text = _text.Replace(':', '⁚');
		// U+205A TWO DOT PUNCTUATION
		_text = _text.Replace('"', '”');
		// NON-LATIN DOUBLE QUOTES ->  U+201D RIGHT DOUBLE QUOTATION MARK
		return _text;
	}

	/// <summary>
	/// Emits one object per text, separated by ", ". The text value is placed between quotes
	/// unchanged. line3DPosition uses the indexed multi-point form when line3DPositions is
	/// non-empty, and the single x/y/z form otherwise.
	/// </summary>
	public virtual string PrintTexts(TextStructureManagerViewData view, int tabCount)
	{
		int i = 0;
		string text = "";
		string tabs = "";
		i = 0;
		while (i < tabCount)
		{
			tabs += "\t";
			i++;
		}
		i = 0;
		while (i < view.texts.Length)
		{
			text = text + tabs + "{\n";
			text = text + tabs + "\t\"text\": " + "\"" + (view.texts[i]).text + "\"" + ",\n";
			text = text + tabs + "\t\"text3DPosition\": " + PrintPosition(view.texts[i].text3DPosition) + ",\n";
			text = text + tabs + "\t\"text2DPosition\": " + PrintPosition(view.texts[i].text2DPosition) + ",\n";
			text = text + tabs + "\t\"textDepth\": " + view.texts[i].textDepth.ToString(CultureInfo.InvariantCulture) + ",\n";
			// LoadTextData tells the two line3DPosition forms apart by whether a plain "x" key is
			// present.
			if ((view.texts[i]).line3DPositions.Length != 0)
			{
				text += tabs + "\t\"line3DPosition\": " + PrintPositions(view.texts[i].line3DPositions) + "\n";
			}
			else
			{
				text += tabs + "\t\"line3DPosition\": " + PrintPosition(view.texts[i].line3DPosition) + "\n";
			}
			text = text + tabs + "}";
			if (i < view.texts.Length - 1)
			{
				text += ", ";
			}
			text += "\n";
			i++;
		}
		return text;
	}

	/// <summary>
	/// Writes the world positions of the saved camera and target transforms, not their local
	/// values, which CreateView rebuilds on load.
	/// </summary>
	public virtual string PrintCameraData(CameraOriginalsStruct cameraData, int tabCount)
	{
		int i = 0;
		string text = "";
		string tabs = "";
		i = 0;
		while (i < tabCount)
		{
			tabs += "\t";
			i++;
		}
		text = text + tabs + "{\n";
		text = text + tabs + "\t\"cameraPosition\" : " + PrintPosition(cameraData.cameraTransform.position) + ", \n";
		text = text + tabs + "\t\"targetPosition\" : " + PrintPosition(cameraData.targetTransform.position) + ", \n";
		text = text + tabs + "\t\"fieldOfView\" : " + cameraData.fieldOfView.ToString(CultureInfo.InvariantCulture) + ", \n";
		text = text + tabs + "\t\"orthographicSize\" : " + cameraData.orthographicSize.ToString(CultureInfo.InvariantCulture) + ", \n";
		text += tabs + "\t\"cullingMask\" : " + cameraData.cullingMask + "\n";
		text = text + tabs + "}";
		return text;
	}

	/// <summary>
	/// The view's camera control supplies the camera name, so each view needs a camera control set.
	/// Camera data and texts are indented two levels deeper than the view object.
	/// </summary>
	public virtual string PrintViews(TextStructureManagerSceneData scene, int tabCount)
	{
		int i = 0;
		string text = "";
		string tabs = "";
		i = 0;
		while (i < tabCount)
		{
			tabs += "\t";
			i++;
		}
		i = 0;
		while (i < scene.views.Length)
		{
			text = text + tabs + "{\n";
			text += tabs + "\t\"cameraName\": " + "\"" + (scene.views[i].cameraControl).name + "\"" + ",\n";
			text = text + tabs + "\t\"cameraData\": " + "\n";
			text += PrintCameraData(scene.views[i].cameraData, tabCount + 2) + ",\n";
			text = text + tabs + "\t\"texts\": [\n";
			text += PrintTexts(scene.views[i], tabCount + 2);
			text += tabs + "\t]\n";
			text = text + tabs + "}";
			if (i < scene.views.Length - 1)
			{
				text += ", ";
			}
			text += "\n";
			i++;
		}
		return text;
	}

	/// <summary>
	/// Each scene id becomes a JSON key holding an array of views, so two scenes with the same id
	/// produce duplicate keys.
	/// </summary>
	public virtual string PrintScenes(int tabCount)
	{
		int i = 0;
		string text = "";
		string tabs = "";
		i = 0;
		while (i < tabCount)
		{
			tabs += "\t";
			i++;
		}
		i = 0;
		while (i < scenes.Length)
		{
			text = text + tabs + "\"" + scenes[i].id + "\": [\n";
			text += PrintViews(scenes[i], tabCount + 1);
			text += tabs + "]";
			if (i < scenes.Length - 1)
			{
				text += ", ";
			}
			text += "\n";
			i++;
		}
		return text;
	}

	/// <summary>
	/// JSON is assembled by hand; numbers use invariant culture formatting, so the output
	/// does not depend on the system locale.
	/// </summary>
	public virtual string GetJsonText()
	{
		string textData = "";
		textData += "{\n";
		textData += "\t\"deviceName\": \"" + SystemInfo.deviceName + "\",\n";
		textData += "\t\"scenes\": {\n";
		textData += PrintScenes(2);
		textData += "\t}\n";
		textData += "}\n";
		return textData;
	}

	/// <summary>
	/// Writing the file is a side effect of printing. With no scenes it returns an empty string and
	/// writes nothing.
	/// </summary>
	public virtual string PrintData()
	{
		if (scenes.Length != 0)
		{
			string textData = GetJsonText();
			WriteData(textDataFileName, textData);
			return textData;
		}
		else
		{
			return "";
		}
	}

	/// <summary>
	/// Overwrites the file (append is false) as UTF-8 without a byte order mark. Any exception is
	/// caught and dropped, so PrintData returns the text even when the write failed.
	/// </summary>
	public virtual void WriteData(string path, string text)
	{
		try
		{
			UTF8Encoding encoding = new UTF8Encoding();
			StreamWriter streamWriter = new StreamWriter(path, false, encoding);
			streamWriter.WriteLine(text);
			streamWriter.Close();
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Every key is optional. Missing values leave zero vectors, a depth of 0 and a null text.
	/// </summary>
	public virtual void LoadTextData(JsonData json, TextStructureManagerViewData view)
	{
		Vector3 text2DPosition = new Vector3();
		float textDepth = 0f;
		Vector3 text3DPosition = new Vector3();
		Vector3 linePosition = new Vector3();
		int pointIndex = 0;
		string text = null;
		Vector3[] line3DPositions = {};
		if (kJson.JsonContainsKey(json, "text"))
		{
			text = kJson.JsonToString(json["text"]);
		}
		if (kJson.JsonContainsKey(json, "text2DPosition"))
		{
			text2DPosition.x = kJson.JsonToFloat(json["text2DPosition"]["x"]);
			text2DPosition.y = kJson.JsonToFloat(json["text2DPosition"]["y"]);
			text2DPosition.z = kJson.JsonToFloat(json["text2DPosition"]["z"]);
		}
		if (kJson.JsonContainsKey(json, "textDepth"))
		{
			textDepth = kJson.JsonToFloat(json["textDepth"]);
		}
		if (kJson.JsonContainsKey(json, "text3DPosition"))
		{
			text3DPosition.x = kJson.JsonToFloat(json["text3DPosition"]["x"]);
			text3DPosition.y = kJson.JsonToFloat(json["text3DPosition"]["y"]);
			text3DPosition.z = kJson.JsonToFloat(json["text3DPosition"]["z"]);
		}
		if (kJson.JsonContainsKey(json, "line3DPosition"))
		{
			if (kJson.JsonContainsKey(json["line3DPosition"], "x"))
			{
				linePosition.x = kJson.JsonToFloat(json["line3DPosition"]["x"]);
				linePosition.y = kJson.JsonToFloat(json["line3DPosition"]["y"]);
				linePosition.z = kJson.JsonToFloat(json["line3DPosition"]["z"]);
				line3DPositions = line3DPositions.Concat(new Vector3[]{linePosition}).ToArray<Vector3>();
			}
			else
			{
				pointIndex = 0;
				// Reads up to ten indexed points and stops at the first missing x key: keys x0, x1
				// and x3 load two points.
				while (pointIndex < 10)
				{
					if (!kJson.JsonContainsKey(json["line3DPosition"], "x" + pointIndex))
					{
						break;
					}
					linePosition.x = kJson.JsonToFloat(json["line3DPosition"]["x" + pointIndex]);
					linePosition.y = kJson.JsonToFloat(json["line3DPosition"]["y" + pointIndex]);
					linePosition.z = kJson.JsonToFloat(json["line3DPosition"]["z" + pointIndex]);
					line3DPositions = line3DPositions.Concat(new Vector3[]{linePosition}).ToArray<Vector3>();
					pointIndex++;
				}
			}
		}
		// For the multi-point form, the array overload also sets line3DPosition to the first
		// point. The single form uses linePosition, which stays zero if the key was absent.
		if (line3DPositions.Length != 0)
		{
			newText = CreateText(text, text3DPosition, line3DPositions);
		}
		else
		{
			newText = CreateText(text, text3DPosition, linePosition);
		}
		newText.text2DPosition = text2DPosition;
		newText.textDepth = textDepth;
		// Appends the new text to the view passed in, keeping the order of the texts array in the
		// JSON.
		view.texts = view.texts.Concat(new TextStructureManagerTextData[]{newText}).ToArray<TextStructureManagerTextData>();
	}

	/// <summary>
	/// The cameraName, cameraData.cameraPosition, cameraData.targetPosition and texts keys are read
	/// without checks. fieldOfView, orthographicSize and cullingMask default to 0 when missing.
	/// </summary>
	public virtual void LoadViewData(JsonData json, TextStructureManagerSceneData scene)
	{
		Vector3 cameraPositionVector = new Vector3();
		Vector3 targetPositionVector = new Vector3();
		float fieldOfView = 0f;
		float orthographicSize = 0f;
		int cullingMask = 0;
		int i = 0;
		string cameraName = null;
		cameraName = kJson.JsonToString(json["cameraName"]);
		cameraPositionVector.x = kJson.JsonToFloat(json["cameraData"]["cameraPosition"]["x"]);
		cameraPositionVector.y = kJson.JsonToFloat(json["cameraData"]["cameraPosition"]["y"]);
		cameraPositionVector.z = kJson.JsonToFloat(json["cameraData"]["cameraPosition"]["z"]);
		targetPositionVector.x = kJson.JsonToFloat(json["cameraData"]["targetPosition"]["x"]);
		targetPositionVector.y = kJson.JsonToFloat(json["cameraData"]["targetPosition"]["y"]);
		targetPositionVector.z = kJson.JsonToFloat(json["cameraData"]["targetPosition"]["z"]);
		if (kJson.JsonContainsKey(json["cameraData"], "fieldOfView"))
		{
			fieldOfView = kJson.JsonToFloat(json["cameraData"]["fieldOfView"]);
		}
		if (kJson.JsonContainsKey(json["cameraData"], "orthographicSize"))
		{
			orthographicSize = kJson.JsonToFloat(json["cameraData"]["orthographicSize"]);
		}
		if (kJson.JsonContainsKey(json["cameraData"], "cullingMask"))
		{
			cullingMask = kJson.JsonToInt(json["cameraData"]["cullingMask"]);
		}
		// The view is appended to the scene before its texts are loaded. The texts go into the
		// returned view directly, not into the newView field.
		newView = CreateView(cameraName, cameraPositionVector, targetPositionVector, fieldOfView, orthographicSize, cullingMask);
		scene.views = scene.views.Concat(new TextStructureManagerViewData[]{newView}).ToArray<TextStructureManagerViewData>();
		i = 0;
		while (i < json["texts"].Count)
		{
			LoadTextData(json["texts"][i], newView);
			i++;
		}
	}

	/// <summary>
	/// line3DPosition is taken from the first point when there is one; otherwise it keeps the text
	/// data's default.
	/// </summary>
	public virtual TextStructureManagerTextData CreateText(string text, Vector3 text3DPosition, Vector3[] line3DPositions)
	{
		newText = new TextStructureManagerTextData();
		newText.text = text;
		newText.text3DPosition = text3DPosition;
		if (line3DPositions.Length != 0)
		{
			newText.line3DPosition = line3DPositions[0];
		}
		newText.line3DPositions = line3DPositions;
		newText.setTextPosition = false;
		newText.setLinePosition = false;
		return newText;
	}

	public virtual TextStructureManagerTextData CreateText(string text, Vector3 text3DPosition, Vector3 line3DPosition)
	{
		newText = new TextStructureManagerTextData();
		newText.text = text;
		newText.text3DPosition = text3DPosition;
		newText.line3DPosition = line3DPosition;
		newText.setTextPosition = false;
		newText.setLinePosition = false;
		return newText;
	}

	/// <summary>
	/// Finds the camera control by name. If none matches, the view keeps a null cameraControl and
	/// default cameraData. The saved rotation looks from the camera position toward the target.
	/// </summary>
	public virtual TextStructureManagerViewData CreateView(string cameraName, Vector3 cameraPosition, Vector3 targetPosition, float fieldOfView, float orthographicSize, int cullingMask)
	{
		newView = new TextStructureManagerViewData();
		if (k.cameraManager == null)
		{
			k.cameraManager = FindObjectOfType<kCameraManager>();
		}
		newView.cameraControl = k.cameraManager.GetCamera(cameraName);
		if (newView.cameraControl != null)
		{
			newView.cameraData = newView.cameraControl.ReadCameraOriginals();
			newView.cameraData.cameraTransform.position = cameraPosition;
			newView.cameraData.targetTransform.position = targetPosition;
			newView.cameraData.cameraTransform.rotation = Quaternion.LookRotation(targetPosition - cameraPosition);
			newView.cameraData.cullingMask = cullingMask;
			newView.cameraData.fieldOfView = fieldOfView;
			newView.cameraData.orthographicSize = orthographicSize;
			// The helper is parented under the camera's parent to turn the saved world pose into
			// local values, then under the target's parent to do the same for the target.
			if (tempTransform == null)
			{
				tempTransform = new GameObject("tempTransform").transform;
			}
			tempTransform.parent = (newView.cameraControl.transform).parent;
			tempTransform.position = newView.cameraData.cameraTransform.position;
			tempTransform.rotation = newView.cameraData.cameraTransform.rotation;
			newView.cameraData.cameraTransform.localPosition = tempTransform.localPosition;
			newView.cameraData.cameraTransform.localRotation = tempTransform.localRotation;
			tempTransform.parent = newView.cameraControl.target.parent;
			tempTransform.position = newView.cameraData.targetTransform.position;
			tempTransform.rotation = newView.cameraData.targetTransform.rotation;
			newView.cameraData.targetTransform.localPosition = tempTransform.localPosition;
			newView.cameraData.targetTransform.localRotation = tempTransform.localRotation;
		}
		return newView;
	}

	public virtual TextStructureManagerSceneData CreateScene(string id)
	{
		newScene = new TextStructureManagerSceneData();
		newScene.id = id;
		return newScene;
	}

	public virtual IEnumerator UploadData()
	{
		yield return null;
	}

	/// <summary>
	/// Discards the current scenes and builds one scene per key of the "scenes" object, with one
	/// view per array element, then relinks the scenes. currentScene may still refer to an old
	/// scene until the next Update matches the id again.
	/// </summary>
	public virtual void LoadData(JsonData json)
	{
		int i = 0;
		scenes = new TextStructureManagerSceneData[0];
		string scenePath = null;
		JsonData jsonScene = null;
		foreach (KeyValuePair<string, JsonData> pair in ((IEnumerable)(json["scenes"])))
		{
			scenePath = pair.Key;
			jsonScene = pair.Value;
			newScene = CreateScene(scenePath);
			i = 0;
			while (i < jsonScene.Count)
			{
				LoadViewData(jsonScene[i], newScene);
				i++;
			}
			scenes = scenes.Concat(new TextStructureManagerSceneData[]{newScene}).ToArray<TextStructureManagerSceneData>();
		}
		SetTextStructureManager();
	}

	public virtual void LoadData(string text)
	{
		LoadData(JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(text)));
	}

	/// <summary>
	/// Reads only the device name and the scene ids, appending each id to
	/// jsonSceneStructData.scenes, without building any views or texts.
	/// </summary>
	public virtual void ExtractJsonSceneStruct(TextStructureManagerJsonData jsonData)
	{
		JsonData json = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(jsonData.json));
		string scenePath = null;
		jsonData.jsonSceneStructData = new TextStructureManagerJsonSceneStruct();
		jsonData.jsonSceneStructData.deviceName = kJson.JsonToString(json["deviceName"]);
		foreach (KeyValuePair<string, JsonData> pair in ((IEnumerable)(json["scenes"])))
		{
			scenePath = pair.Key;
			jsonData.jsonSceneStructData.scenes = jsonData.jsonSceneStructData.scenes.Concat(new string[]{scenePath}).ToArray<string>();
		}
	}

	/// <summary>
	/// Joins the file's lines without separators, which loses nothing because line breaks are only
	/// whitespace in this JSON. A missing file does nothing, and read or parse errors are logged as
	/// warnings.
	/// </summary>
	public virtual void LoadData()
	{
		StreamReader textReader = null;
		string text = "";
		try
		{
			if (File.Exists(textDataFileName))
			{
				textReader = new StreamReader(textDataFileName);
				text = "";
				while (!textReader.EndOfStream)
				{
					text += textReader.ReadLine();
				}
				textReader.Close();
				LoadData(text);
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning(e);
		}
	}
}
