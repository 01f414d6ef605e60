/*
 * Runs the colouring activity, with a Menu mode showing sheet previews and a Sheets mode showing
 * one sheet's camera with the palette. DoStartWithType and MenuClick switch mode and sheet.
 * DoStart hides the menu and starts the new mode, then after 0.25 s resets the palette and the
 * sheet click handlers, deferring those resets to OnCameraFadingIn while the camera fades. Update
 * derives guiAlpha from the current fade, restarts the mode when gameType or sheetIndex change,
 * and animates the colour set by ObjectClick. Sheet holds each sheet's objects, camera, preview
 * render camera and texture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Sheet
{
	public GameObject parent;
	public kCameraControl camera;
	public Texture2D image;

	Texture texture;

	Camera renderCamera;

	bool renderCameraEnabled;

	/// <summary>
	/// Frames left before a requested disable of the render camera takes effect; -1 means none is
	/// pending.
	/// </summary>
	int renderCameraSet = -1;
	bool standby = false;

	public virtual void SetTexture(Texture _texture)
	{
		texture = _texture;
	}

	public virtual Texture GetTexture()
	{
		return texture;
	}

	public virtual void SetRenderCamera(Camera _renderCamera)
	{
		renderCamera = _renderCamera;
	}

	public virtual Camera GetRenderCamera()
	{
		return renderCamera;
	}

	/// <summary>
	/// Countdown trace: after SetRenderCameraEnabled(false) sets 2, three Updates report standby,
	/// the third applies the disable, and the fourth clears standby.
	/// </summary>
	public virtual void Update()
	{
		if(renderCamera != null)
		{
			standby = false;
			if(renderCameraSet >= 0)
			{
				standby = true;
				if(renderCameraSet == 0)
				{
					renderCamera.enabled = renderCameraEnabled;
				}
				renderCameraSet --;
			}
		}
	}

	public virtual bool Standby()
	{
		return standby;
	}

	public virtual void SetRenderCameraEnabled(bool _renderCameraEnabled)
	{
		renderCameraEnabled = _renderCameraEnabled;

		// Enabling applies at once and cancels a pending disable; a repeated disable while
		// counting does not restart the countdown.
		if(renderCameraEnabled)
		{
			renderCamera.enabled = renderCameraEnabled;
			renderCameraSet = -1;
		}
		else
		{
			if(renderCameraSet < 0)
			{
				renderCameraSet = 2;
			}
		}
	}
}

[System.Serializable]
public class LogicKifesto : Logic
{
	public float guiAlpha;

	public LogicKifestoGameType gameType;
	public Sheet[] sheets = new Sheet[]{};
	public kCameraControl mainMenuCamera;
	public int sheetIndex;
	public GameObject sheetParent;

	bool logicStarted = false;

	/// <summary>
	/// The last seen mode and sheet, compared in Update to catch changes made directly to gameType
	/// or sheetIndex.
	/// </summary>
	LogicKifestoGameType lastLogicKifestoGameType;
	int lastSheetIndex;

	Color COLOR_ORIGINAL = Color.white;
	/// <summary>
	/// Transparent black from the palette means no colour is chosen, so ObjectClick ignores it.
	/// </summary>
	Color COLOR_NULL = new Color(0, 0, 0, 0);

	PaletteKifesto palette;
	MainMenuKifesto mainMenu;

	public bool resetPalette;
	public bool resetSheets;

	public override void DoEnterLogic(bool needReset)
	{ 
		if(needReset)
			ResetLogic();

		started = true;
		isActive = true;

		ResetMainCamera();

		if(feedback)
			feedback.SetLogic(this);

		// This only restarts when the current mode is not already Menu.
		DoStartWithType(LogicKifestoGameType.Menu);
	}
	
	public override void DoBreakLogic()
	{
		if(feedback && feedback.IsActive())
			feedback.StopFeedback();

		isActive = false;
	}
	
	public override void DoContinueLogic()
	{		
		isActive = true;

		ResetMainCamera();
		DoStartWithType(LogicKifestoGameType.Menu);
	}

	public override void DoExitLogic(bool needReset)
	{
		isActive = false;

		if(needReset)
			ResetLogic();
	}
	
	public override void DoGetCurrentQuestion()
	{
		base.DoGetCurrentQuestion();
	}
	
	public override void DoStartCurrentQuestion()
	{
		base.DoStartCurrentQuestion();
	}
	
	public override void ResetLogic()
	{
		base.ResetLogic();
	}
	
	public override void ResetData()
	{
		base.ResetData();
	}
	
	public override void ResetWindows()
	{
		base.ResetWindows();
	}
	
	public override void Awake()
	{
		base.Awake();

		lastLogicKifestoGameType = gameType;
		lastSheetIndex = sheetIndex;
		palette = GetComponent<PaletteKifesto>();

		mainMenu = GetComponent<MainMenuKifesto>();

		guiAlpha = 1;
	}

	public override void Start()
	{
		base.Start();
	}

	public virtual void ResetPalette()
	{
		// During a camera fade the reset waits for OnCameraFadingIn.
		if(k.cameraManager.GetCurrentCamera().IsFading())
		{
			resetPalette = true;
		}
		else
		{
			DoResetPalette();
		}
	}

	public virtual void DoResetPalette()
	{
		if(palette)
		{
			palette.ResetColor();
			palette.Hide();
		}
	}

	public virtual void OnCameraFadingIn(params object[] _params)
	{
		if(resetSheets)
		{
			DoResetSheets();
			resetSheets = false;
		}

		if(resetPalette)
		{
			DoResetPalette();
			resetPalette = false;
		}
	}

	public virtual void ResetMainMenu()
	{
		if(mainMenu)
		{
			mainMenu.Hide();
		}
	}

	public virtual void ResetSheets()
	{
		if(k.cameraManager.GetCurrentCamera().IsFading())
		{
			resetSheets = true;
		}
		else
		{
			DoResetSheets();
		}
	}

	public virtual void DoResetSheets()
	{
		// Looks the parent up by name in the scene, then sets occlusion on every
		// ClickHandlerKifesto under it to whether Sheets mode is active.
		GameObject targetObjectInHierarchy = GameObject.Find(sheetParent.name);

		if(targetObjectInHierarchy)
		{	
			Transform[] transforms = targetObjectInHierarchy.GetComponentsInChildren<Transform>(); 
			foreach(Transform trans in transforms)
			{
				Component transComp = trans;
				Renderer renderer = transComp.GetComponent<Renderer>();
				ClickHandlerKifesto clickHandlerKifesto = transComp.GetComponent<ClickHandlerKifesto>();
				if(clickHandlerKifesto)
					clickHandlerKifesto.occlusion = gameType == LogicKifestoGameType.Sheets;
			}
		}
	}

	public virtual void SetSheetEnabled(GameObject parent)
	{
		if(parent)
		{	
			Transform[] transforms = parent.GetComponentsInChildren<Transform>(); 
			foreach(Transform trans in transforms)
			{
				ClickHandlerKifesto clickHandlerKifesto = trans.GetComponent<ClickHandlerKifesto>();
				if(clickHandlerKifesto)
					clickHandlerKifesto.occlusion = true;
			}
		}
	}

	public override void Update()
	{
		TransitionStruct t = k.cameraManager.GetCurrentTransition();
		if(t != null && t.fader)
		{
			if(t.fadingStruct.method == FadingMethod.SolidColor || t.fadingStruct.method == FadingMethod.Texture)
			{
				// For solid-colour and texture fades the GUI fades twice as fast as the fader;
				// fader alpha 0.25 gives 0.5, and 0.5 or more gives 0 or below.
				guiAlpha = 1f - t.fader.GetComponent<GUITexture>().color.a * 2f;
			}
			else
			{
				guiAlpha = 1f;
			}
		}
		else
		{
			guiAlpha = 1f;
		}

		base.Update();

		// DoStartWithType updates the last values itself, so this only fires for changes made
		// elsewhere.
		if((lastLogicKifestoGameType != gameType || lastSheetIndex != sheetIndex))
		{
			lastLogicKifestoGameType = gameType;
			lastSheetIndex = sheetIndex;
			StartCoroutine(DoStart());
		}

		// The first Update starts the current mode once, without the reset steps of DoStart.
		if(!logicStarted)
		{
			logicStarted = true;
			ReallyDoStart();
		}

		UpdateColor();
	}

	public virtual void ReallyDoStart()
	{
		Debug.Log(gameType);
		switch(gameType)
		{
			case LogicKifestoGameType.Menu:
				if(mainMenu && mainMenuCamera)
				{
					// Switches only when not already on the menu camera; the menu is shown either
					// way.
					if(k.cameraManager.GetCurrentCamera() != mainMenuCamera)
						k.cameraManager.Switch(mainMenuCamera.name, FadingMethod.Texture);
					mainMenu.Show();
				}
				break;
			case LogicKifestoGameType.Sheets:
				if(sheetIndex >= 0 && sheetIndex < sheets.Length)
				{
					if(sheets[sheetIndex].camera && palette)
					{
						SetSheetEnabled(sheets[sheetIndex].parent);

						// The sheet camera is switched to only from the menu camera; the palette
						// is shown either way.
						if(k.cameraManager.GetCurrentCamera() == mainMenuCamera)
							k.cameraManager.Switch(sheets[sheetIndex].camera.name, FadingMethod.Texture);
						palette.Show();
					}
				}
				break;
		}
	}

	public virtual IEnumerator DoStart()
	{
		ResetMainMenu();

		ReallyDoStart();

		yield return new WaitForSeconds(0.25f);

		ResetPalette();
		ResetSheets();
	}

    public virtual void DoStartWithType(LogicKifestoGameType type)
    {
    	DoStartWithType(type, sheetIndex);
    }

    public virtual void DoStartWithType(LogicKifestoGameType type, int index)
    {
    	// The same mode is ignored even with a different index. Storing the last values keeps
    	// Update from starting DoStart a second time.
    	if(gameType != type)
    	{
    		gameType = type;
    		lastLogicKifestoGameType = type;
    		sheetIndex = index;
    		lastSheetIndex = index;
    		StartCoroutine(DoStart());
    	}
    }

    GameObject colorTargetobject;
    float colorInterpolation;
    float colorInterpolationSpeed = 5;
    Color startColor;
    Color endColor;

    public virtual void ObjectClick(GameObject objectReference)
    {
    	if(palette && objectReference && objectReference.GetComponent<Renderer>() && objectReference.GetComponent<Renderer>().material)
    	{
    		Color targetColor = palette.GetColor();
    		// Starts a lerp from the object's current material colour; a new click replaces any
    		// lerp in progress.
    		if(targetColor != COLOR_NULL)
    		{
    			colorTargetobject = objectReference;
    			startColor = objectReference.GetComponent<Renderer>().material.color;
    			endColor = targetColor;
    			colorInterpolation = 0f;
    		}
    	}
    }

    public virtual void UpdateColor()
    {
    	if(colorTargetobject != null)
		{
    		// At speed 5 the lerp reaches 1 after about 0.2 s, and Color.Lerp clamps the
    		// overshoot.
    		colorInterpolation += Time.deltaTime * colorInterpolationSpeed;
    		colorTargetobject.GetComponent<Renderer>().material.color = Color.Lerp(startColor, endColor, colorInterpolation);
    		if(colorInterpolation >= 1)
    		{
    			colorTargetobject = null;
    		}
    	}
    }

    public virtual void MenuClick(int index)
    {
    	DoStartWithType(LogicKifestoGameType.Sheets, index);
    }
}
