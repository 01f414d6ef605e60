/*
 * Drives the main menu's preview grid. Awake finds each sheet's render camera by name. Update
 * eases guiAlpha toward the shown or hidden target, keeps render cameras in step with the sheet
 * cameras, adjusts their field of view for portrait screens and rebuilds preview render textures
 * to fit the screen, then passes guiAlpha to the canvas handler. OnGUI, when the service uses
 * OnGUI, draws the previews at half size in a grid and routes clicks to LogicKifesto.MenuClick.
 * Show and Hide set the target and the flags that OnCameraFadingIn later commits to guiEnabled.
 */
using UnityEngine;

[System.Serializable]
public class MainMenuKifesto : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	int IMAGE_WIDTH = 190;
	int IMAGE_HEIGHT = 110;

	float COLS;
	float ROWS;

	public Vector2 margin = Vector2.zero;

	float guiAlphaLerpSpeedTarget = 5;

	float screenWidth = Screen.width;
	float screenHeight = Screen.height;

	float defaultFieldOfView = 35;
	float currentFieldOfView = 35;
	Vector2 screenSize = new Vector2(980, 610);

	public bool hiding;
	public bool showing;

	KifestoMainMenuCanvasHandler kifestoMainMenuCanvasHandler;

	float guiAlpha;
	float guiAlphaLerpSpeed;
	float desiredGUIAlpha;

	LogicKifesto logic;

	bool guiEnabled;

	Texture image;
	float imageWidth;
	float imageHeight;

	float width;
	float height;

	int xOffset;
	int yOffset;

	int x;
	int y;

	Rect rect;

	bool refreshScale;
	bool ready;

	CommonClickHandler commonClickHandler;

	RenderTexture renderTexture;
	float neededViewHeight;
	float neededViewWidth;
	float viewHeight;
	float viewWidth;
	float neededViewldOfView;
	Color tempColor;
	
	public virtual void Awake()
	{
		int i = 0;
		commonClickHandler = new CommonClickHandler(10, 0.025f);
		logic = FindObjectOfType<LogicKifesto>();

		guiAlpha = 0f;
		desiredGUIAlpha = 0f;

		GameObject renderCameraObject = null;
		for(i = 0; i < logic.sheets.Length; i++)
		{
			// A render camera is the object named after the sheet camera plus "_render". It is
			// enabled, then scheduled to switch off after the Sheet countdown, so it still renders
			// a few frames.
			renderCameraObject = GameObject.Find(logic.sheets[i].camera.name + "_render");
			if(renderCameraObject != null && renderCameraObject.GetComponent<Camera>() != null)
			{
				logic.sheets[i].SetRenderCamera(renderCameraObject.GetComponent<Camera>());
				logic.sheets[i].GetRenderCamera().enabled = true;
				logic.sheets[i].SetRenderCameraEnabled(false);
			}
		}
	}

	public virtual void SetKifestoMainMenuCanvasHandler(KifestoMainMenuCanvasHandler _kifestoMainMenuCanvasHandler)
	{
		kifestoMainMenuCanvasHandler = _kifestoMainMenuCanvasHandler;
	}

	public virtual void Show()
    {
    	desiredGUIAlpha = 1;
    	// refreshScale forces every preview texture to be rebuilt on the next Update.
    	refreshScale = true;
    	if(!guiEnabled)
    	{
    		guiEnabled = false;
			showing = true;
			hiding = false;
		}
    }

    public virtual void Hide()
    {
    	desiredGUIAlpha = 0;

		if(guiEnabled)
		{
			guiEnabled = true;
			hiding = true;
			showing = false;
		}
    }

    /// <summary>
    /// Commits a pending Show or Hide to guiEnabled and clears both flags.
    /// </summary>
    public virtual void OnCameraFadingIn(params object[] _params)
    {
    	if(showing)
    	{
			guiEnabled = true;
    	}

    	if(hiding)
    	{
    		guiEnabled = false;
    	}

    	showing = false;
    	hiding = false;
    }

    public virtual void OnReady()
    {
    	ready = true;
    }

    TransitionStruct currentTransition;

    public virtual void Update()
    {
    	int i;
    	if(logic != null)
    	{
    		if(k.cameraManager != null)
    		{
		    	currentTransition = k.cameraManager.GetCurrentTransition();
		    	// Fading in waits while a camera transition runs, but fading out goes ahead
		    	// regardless.
		    	if(currentTransition == null || desiredGUIAlpha == 0)
		    	{
		    		if(ready)
		    		{
		    			// Lerp speed starts at 0 and only grows after OnReady, so guiAlpha stays
		    			// put until then and then eases toward speed 5.
		    			guiAlphaLerpSpeed = Mathf.Lerp(guiAlphaLerpSpeed, guiAlphaLerpSpeedTarget, Time.deltaTime);
		    		}
			    	guiAlpha = Mathf.Lerp(guiAlpha, desiredGUIAlpha, Time.deltaTime * guiAlphaLerpSpeed);
			    }
			}

			for(i = 0; i < logic.sheets.Length; i++)
			{
				logic.sheets[i].Update();	
				if(logic.sheets[i].GetRenderCamera() != null)
				{
					if(logic.sheets[i].GetRenderCamera().enabled != logic.sheets[i].camera.enabled)
					{
						logic.sheets[i].SetRenderCameraEnabled(logic.sheets[i].camera.enabled);
					}

					// The field of view computed below is applied on the next pass through this
					// loop or in the next frame.
					logic.sheets[i].GetRenderCamera().fieldOfView = currentFieldOfView;
				}

				if(logic.sheets[i].GetRenderCamera() == null)
				{
					continue;
				}

				viewHeight = 2.0f * Mathf.Tan(defaultFieldOfView * 0.5f * Mathf.Deg2Rad) * logic.sheets[i].GetRenderCamera().nearClipPlane;
				screenSize.x = Screen.width;
				screenSize.y = Screen.height;
				viewWidth = viewHeight * screenSize.x / screenSize.y;

				// In portrait the vertical view is widened so that the horizontal span matches the
				// default vertical one; a 600x1000 screen with near plane 0.3 gives view height
				// 0.189, needed height 0.315 and a field of view of about 55.4 degrees.
				if(screenHeight > screenWidth)
				{
					neededViewWidth = viewHeight;
					neededViewHeight = neededViewWidth * (screenSize.y / screenSize.x);
					neededViewldOfView = Mathf.Atan(neededViewHeight / (2.0f * logic.sheets[i].GetRenderCamera().nearClipPlane)) / (Mathf.Deg2Rad * 0.5f);

					currentFieldOfView = neededViewldOfView;
				}
				else
				{
					currentFieldOfView = defaultFieldOfView;
				}
			}
		
			screenWidth = Screen.width;
			screenHeight = Screen.height;

			// Landscape uses a 4x2 grid; 1000x600 gives height 133.3, an image of 445x267 drawn at
			// half size, xOffset 22 and yOffset 111.
			if(screenWidth > screenHeight) //Horizontal orientation
			{
				COLS = 4f;
				ROWS = 2f;
				height = screenHeight / (ROWS + 2 + (ROWS - 1) * 0.5f);
				imageHeight = Mathf.Round(height * 2f);
				imageWidth = Mathf.Round(screenWidth / screenHeight * imageHeight);
			}
			else
			{
				COLS = 2f;
				ROWS = 4f;
				height = screenHeight / (ROWS + 2 + (ROWS - 1) * 0.5f);
				imageWidth = Mathf.Round(height * 2f);
				imageHeight = Mathf.Round(screenHeight / screenWidth * imageWidth);
			}

			width = (imageWidth * 0.5f);
			height = (imageHeight * 0.5f);

			xOffset = Mathf.FloorToInt((screenWidth - COLS * width) / (COLS + 1));
			yOffset = Mathf.FloorToInt((screenHeight - (ROWS + 0f) * height) / (ROWS + 1));

			for(i = 0; i < logic.sheets.Length; i++)
			{
				
				// A texture is rebuilt when asked for, when missing, or when off the computed full
				// size; the old one is released first and the camera then renders into the new
				// one.
				if(logic.sheets[i].GetRenderCamera() != null && (refreshScale || logic.sheets[i].GetTexture() == null || logic.sheets[i].GetTexture().width != imageWidth || logic.sheets[i].GetTexture().height != imageHeight))
				{
					logic.sheets[i].GetRenderCamera().enabled = true;
					if(logic.sheets[i].GetTexture() != null)
					{
						renderTexture = logic.sheets[i].GetTexture() as RenderTexture;
						if(renderTexture != null)
						{
							renderTexture.Release();	
						}
					}
					logic.sheets[i].SetTexture(new RenderTexture(Mathf.FloorToInt(imageWidth), Mathf.FloorToInt(imageHeight), 24));
					logic.sheets[i].GetRenderCamera().targetTexture = logic.sheets[i].GetTexture() as RenderTexture;
				}
			}

			refreshScale = false;

			if(kifestoMainMenuCanvasHandler)
				kifestoMainMenuCanvasHandler.SetAlpha(guiAlpha);
		}
    }

    public virtual void OnGUI()
	{
		int i = 0;
		if(k.service.UsingOnGUI())
		{
			commonClickHandler.Update();
			if(logic && guiAlpha > 0.01f)
			{
				tempColor = GUI.color;
				// Opacity combines the logic's fade-derived alpha with the menu's own.
				tempColor.a = logic.guiAlpha * guiAlpha;
				GUI.color = tempColor;

				x = xOffset;
				y = yOffset;
				for(i = 0; i < logic.sheets.Length; i++)
				{
					
					// Sheets without a texture take no grid slot; standby sheets keep their slot
					// and stay clickable but are not drawn.
					if(logic.sheets[i].GetTexture())
					{
						rect = new Rect(x, y, imageWidth * 0.5f, imageHeight * 0.5f);

						if(!logic.sheets[i].Standby())
						{
							GUI.DrawTexture(rect, logic.sheets[i].GetRenderCamera().targetTexture);
						}

						x += Mathf.FloorToInt(width + xOffset);
						// Wraps to a new row after every COLS sheets, counted by array index.
						if(((i + 1) % COLS) == 0)
						{
							y += Mathf.FloorToInt(height + yOffset);
							x = xOffset;
						}

						if(commonClickHandler.leftButton.click)
						{
							if(rect.Contains(Event.current.mousePosition))
							{
								if(logic)
								{
									logic.MenuClick(i);
								}
							}
						}
					}
				}
			}
			commonClickHandler.Reset();
		}
	}
}
