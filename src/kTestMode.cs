#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Utils/TestMode")]
public class kTestMode : kModifiedInput {
	
	private string					logString = "";
	private string					debugString = "";
	private Rect					consoleRect = kConstants.NULLRECT;
	private Rect					scrollRect = kConstants.NULLRECT;
	private Rect					labelRect = kConstants.NULLRECT;
	private Vector2					scrollPosition = Vector2.zero;	
	private int						cameraIndex = -1;
	private TestModeVersionNote[]	versionNotes = new TestModeVersionNote[0];	
	private string					serviceVersion = "Service version: ";	
    private string                  browser = "";
	
	public bool						silentMode;
	public bool						showButtons;
	public bool						showConsole;
	public bool						showCrosshair;	
    public bool                     stackTraceInLog;

    private GUISkin					skin;
	private Texture2D				crosshair;
	private bool					scrollable = false;
	private bool					canScroll = false;
	private bool					cameraFlying = false;    
	private bool					hasServiceLoaded = false;
	private bool                    clearCache = false;
    private bool                    copyConsole = false;
    private bool unannoyingMode = false;
    private bool useHijackedMaterial = false;
    private bool lastUnannoyingMode = false;
    private bool                    betaTest = false;
    private bool                    lastBetaTest = false;

    private bool                    takeScreenshot = false;
    private bool                    lastTakeScreenshot = false;

    private bool                    exportPage = false;
    private bool                    lastExportPage = false;
    private ScreenshotTaker         screenshotTaker = null;
    private bool                    isTimeFrozen = false;
    private string                  freezeTimeButtonText = "";
    private Camera                  currentCam = null;
    private Color                   cameraSolidColor = Color.white;
    private int                     cameraClearFlagsInt = 2;
    private Camera                  currentScreenshotCam = null;
    private float parsedFloatNumber = 0F;
    private int parsedIntNumber = 0;
    private Vector2 scrollPosition2 = Vector2.zero;
    private Vector2 mouseClickPosition = Vector2.zero;

    private float R = 1.0F;
    private string rTextFieldString = "255";
    private string prevRTextFieldString = "255";
    private float prevR = 1.0F;
    private float G = 1.0F;
    private string gTextFieldString = "255";
    private string prevGTextFieldString = "255";
    private float prevG = 1.0F;
    private float B = 1.0F;
    private string bTextFieldString = "255";
    private string prevBTextFieldString = "255";
    private float prevB = 1.0F;
    private string[] cameraClearFlagsStrings =
    {
        "Skybox",
        "Color",
        "Depth",
        "Nothing"
    };
    private float orbitMinimumX = 0F;
    private float orbitMaximumX = 0F;
    private float orbitMinimumY = 0F;
    private float orbitMaximumY = 0F;
    private float orbitDamping = 0F;
    private float panRadius = 0F;
    private bool rotationGesture = false;
    private bool zoomVisible = false;
    private string sceneStateName = "";
    private SceneStateContainer sceneStateContainer = null;
    private SceneStateManager sceneStateManager = null;
    private kCameraManager manager = null;
    private kCameraOrbit currentOrbitCamera = null;

	public virtual void Awake() {
        sceneStateContainer = FindObjectOfType<SceneStateContainer>();
        betaTest = PlayerPrefs.GetInt("RENDERPLAYER_BETA_TEST") > 0;
        lastBetaTest = betaTest;
        unannoyingMode = PlayerPrefs.GetInt("RenderPlayerSilentMode") > 0;
        lastUnannoyingMode = unannoyingMode;
        skin = (GUISkin)Resources.Load("GUI Skins/Skin TestMode", typeof(GUISkin));
		crosshair = (Texture2D)Resources.Load("Textures/Test Mode/Test Mode Crosshair", typeof(Texture2D));
		showButtons = true;

        if (GameObject.Find("ScreenshotTaker") != null)
        {
            screenshotTaker = GameObject.Find("ScreenshotTaker").GetComponent<ScreenshotTaker>();
            currentScreenshotCam = screenshotTaker.GetComponent<Camera>();
        }
    }
	
	public virtual void Update() {
		if(kGlobals.sceneStarted || kGlobals.sceneStartedWithErrors) {
			StoreOldAxes();
			if(!this.silentMode) {
				float addX = 0;
				if(Input.touchCount == 1 && scrollable && canScroll) {
					if(IsPositionOverScroll(Input.GetTouch(0).position)) {
						addX = Input.GetTouch(0).deltaPosition.y;
						scrollPosition.y += addX;
					}
				}
			}
			StoreNewAxes();
		}
	}
	
	public virtual IEnumerator VideoMode() {
		this.silentMode = true;
		k.controlBar.HideImmediate();
		k.toolBar.HideImmediate();
		ControlButtonStruct currentButton = k.controlButtons.GetCurrentButton();
		k.events.DoControlButtonClick(currentButton, currentButton);

		k.cameraManager.Switch(k.cameraManager.GetCurrentCamera().name);
		kAnimationPlayer player = FindObjectOfType(typeof(kAnimationPlayer)) as kAnimationPlayer;	
		if(player) {
			player.uptime = 0.0001f;
			player.Rewind();
			player.Pause();
			yield return new WaitForSeconds(2);
			player.Play();
		}
	}	
	
	public virtual bool UseHijackedMaterial() {

        return useHijackedMaterial;
	}

    public virtual void SetBrowser(string _browser) {
        browser = _browser;
    }

    public virtual void SetDebugString(string s) {
		debugString = s;
	}

	public virtual void AddVersionNote(object _owner, string _name, string _version) {
		int i = 0;
		bool foundExisting = false;
		for(i = 0; i < versionNotes.Length; i++) {
			if(_owner == versionNotes[i].owner) {
				foundExisting = true;
				versionNotes[i].name = _name;
				versionNotes[i].version = _version;		
				break;
			}
		}
		if(!foundExisting) {
			versionNotes = versionNotes.Concat (new TestModeVersionNote[1] {new TestModeVersionNote(_owner, _name, _version)}).ToArray<TestModeVersionNote>();
		}
	}
	
	private bool IsPositionOverScroll(Vector2 _position) {
		return(consoleRect.Contains(kUtils.ReverseY(_position)));
	}

    public virtual bool IsTimeFrozen()
    {
        return isTimeFrozen;
    }
	
	public virtual void OnGUI() {
        if(!silentMode) {
            Font font = GUI.skin.font;
            if (skin) {
				GUI.skin = skin;
			}

            int left = kScreen.rect.left + 20;
			int top = kScreen.rect.top;
			GUI.Label(new Rect(left, top + 10, kScreen.rect.right - 20, 25), ((k.downloadManager.UseProxy()) ? "<color=#660303>" : "") + kService.versionString + ((k.downloadManager.UseProxy()) ? "</color>" : ""));		
			if(!kUtils.StringEmpty(browser)) {
                top += 20;
				GUI.Label(new Rect(left, top + 10, kScreen.rect.right - 20, 25), "Browser: " + browser);
			}

			GUI.Label(new Rect(left, top + 30, kScreen.rect.right - 20, 25), (serviceVersion));
			string versionText = "";
			if(k.control.editorVersion != "") {
				versionText += "Editor version: " + k.control.editorVersion + " ";	
			}
			versionText += ("Player version: " + ((k.siteLock.hijacked) ? ("<color=#FF0000>" + Application.unityVersion + "</color>") : Application.unityVersion));			
			GUI.Label(new Rect(left, top + 50, kScreen.rect.right - 20, 25), versionText);
			top += 20;
			string cameraText = "";
			kCameraControl currentCameraControl = kService.cameraManager.GetCurrentCamera();
			if(currentCameraControl) {
				currentCam = currentCameraControl.GetComponent<Camera>();
				cameraText = "[" + kService.cameraManager.GetCurrentCameraIndex() + "]  " + currentCameraControl.name + "  (" + currentCameraControl.GetClassName() + ")  ";
			}			
			ControlButtonStruct controlButton = kService.controlButtons.GetCurrentButton();
			if(controlButton != null) {
				cameraText += "-  "+ controlButton.id;
			}
			if(k.service.InitializingInProgress()) {
				cameraText += " [" + k.service.GetInitState() + "]";
			}
			if(k.service.GetInitState() == InitState.Data) {
				cameraText += " {" + k.dataSource.GetLoadingState() + "}";
			}
			GUI.Label(new Rect(left, top + 50, kScreen.rect.right - 20, 25), cameraText);
			if(kService.fps.HasFPS()) {
				GUI.Label(new Rect(left, top + 70, 200, 25), "Current FPS: "+ kService.fps.GetFPSText());
				GUI.Label(new Rect(left, top + 90, 200, 25), "Average FPS: "+ kService.fps.GetAverageFPSText());
			}
			GUI.Label(new Rect(left, top + 100, kScreen.rect.right - 20, 220), debugString);
			int verTop = kScreen.rect.bottom - 30;
			for(int i = 0; i < versionNotes.Length; i++) {
				GUI.Label(new Rect(left, verTop, kScreen.rect.right - 20, 220), versionNotes[i].name + ": " + versionNotes[i].version);
				verTop -= 20;
			}
			
			int buttonTop = top;
			if(showButtons) {
				kCameraManager cameraManager = kService.cameraManager;
				buttonTop += 10;
				if(GUI.Button((new Rect(kScreen.rect.right - 100, buttonTop, 90, 35)), "Kam. reset")) {
					if(this.cameraFlying) {
						cameraManager.Match(cameraManager.cameraIndex);
					} else {
						cameraManager.Switch(cameraManager.cameraIndex);
					}
				}
				if(GUI.Button((new Rect(kScreen.rect.right - 200, buttonTop, 90, 35)), "Kamera +")) {
					if(this.cameraFlying) {
						cameraManager.Match(this.cameraIndex + 1);
					} else {
						cameraManager.Switch(this.cameraIndex + 1);
					}
				}
				if(GUI.Button((new Rect(kScreen.rect.right - 300, buttonTop, 90, 35)), "Kamera -")) {
					if(this.cameraFlying) {
						cameraManager.Match(this.cameraIndex - 1);
					} else {
						cameraManager.Switch(this.cameraIndex - 1);
					}
				}

                if (sceneStateContainer) {
                    Font defaultFont = GUI.skin.font;
                    GUI.skin.font = k.skinManager.GetCurrentGUISkin().font;
                    sceneStateName = GUI.TextField(new Rect(kScreen.rect.right - 450, buttonTop + 40, 140, 25), sceneStateName);
                    if (GUI.Button(new Rect(kScreen.rect.right - 450, buttonTop, 140, 35), "Use Scene State")) {
                        if (sceneStateManager == null) {
                            sceneStateManager = FindObjectOfType<SceneStateManager>();
                        }
                        if (sceneStateManager != null) {
                            sceneStateManager.SetJson(sceneStateContainer.serializedData.GetData(sceneStateName));
                            sceneStateManager.ApplyState();
                        }
                    }
                    GUI.skin.font = defaultFont;
                }


                buttonTop += 50;
				this.cameraFlying = GUI.Toggle(new Rect(kScreen.rect.right - 300, buttonTop, 280, 30), cameraFlying, "Kameraváltás repüléssel");	
				buttonTop += 30;
				this.showConsole = GUI.Toggle(new Rect(kScreen.rect.right - 300, buttonTop, 280, 30), showConsole, "Konzol");
				buttonTop += 30;
				kService.events.logEvents = GUI.Toggle(new Rect(kScreen.rect.right - 300, buttonTop, 160, 30), kService.events.logEvents, "Események naplózása");	
				if(GUI.Button(new Rect(kScreen.rect.right - 40, buttonTop - 2, 30, 20), "X")) {
					kService.log.Clear();
					logString = "";
				}
				buttonTop += 30;
				this.showCrosshair = GUI.Toggle(new Rect(kScreen.rect.right - 300, buttonTop, 280, 30), showCrosshair, "Hajszálkereszt");
				buttonTop += 30;
				clearCache = GUI.Toggle(new Rect(kScreen.rect.right - 300, buttonTop, 280, 30), clearCache, "Cache ürítése");
				if(clearCache) {
					clearCache = false;
					GameObject manager = GameObject.Find("/RENDERPLAYER_MANAGER");
					if(manager) {
						manager.BroadcastMessage("ClearOfflineBundlesOnNextAction", null, SendMessageOptions.DontRequireReceiver);
					}
				}
				buttonTop += 30;
				copyConsole = GUI.Toggle(new Rect(kScreen.rect.right - 300, buttonTop, 280, 30), copyConsole, "Konzol tartalmának másolása");
				if(copyConsole) {
					copyConsole = false;
					kUtils.CopyTextToClipboard(logString);
				}
                buttonTop += 30;
                unannoyingMode = GUI.Toggle(new Rect(kScreen.rect.right - 300, buttonTop, 280, 30), unannoyingMode, "Forgás és hang globális kikapcsolása");
                if (lastUnannoyingMode != unannoyingMode) {
                    if (unannoyingMode) {
                        k.control.SetMute(true);
                        PlayerPrefs.SetInt("RenderPlayerSilentMode", 1);
                    } else {
                        PlayerPrefs.SetInt("RenderPlayerSilentMode", 0);
                        k.control.SetMute(false);
                    }
                    PlayerPrefs.Save();
                    lastUnannoyingMode = unannoyingMode;
                }
                buttonTop += 30;
                betaTest = GUI.Toggle(new Rect(kScreen.rect.right - 300, buttonTop, 280, 30), betaTest, "Beta Test");
                if (lastBetaTest != betaTest) {
                    PlayerPrefs.SetInt("RENDERPLAYER_BETA_TEST", betaTest ? 1 : 0);
                    PlayerPrefs.Save();
                    lastBetaTest = betaTest;
                }
                buttonTop += 30;
                useHijackedMaterial = GUI.Toggle(new Rect(kScreen.rect.right - 300, buttonTop, 280, 30), useHijackedMaterial, "Hijacked");
                buttonTop += 30;
                exportPage = GUI.Toggle(new Rect(kScreen.rect.right - 300, buttonTop, 280, 30), exportPage, "Export page");
                if (lastExportPage != exportPage) {
                    k.control.SetPage("export", exportPage, SenderType.ToolButton);
                }
                lastExportPage = exportPage;

                if (screenshotTaker)
                {
                    Event e = Event.current;
                    if (e.type == EventType.MouseDown)
                    {
                        mouseClickPosition = e.mousePosition;
                    }

                    if (Time.timeScale == 0)
                    {
                        freezeTimeButtonText = "Unfreeze time";
                    }
                    else
                    {
                        freezeTimeButtonText = "Freeze time";
                    }

                    buttonTop += 30;
                    takeScreenshot = GUI.Toggle(new Rect(kScreen.rect.right - 300, buttonTop, 280, 30), takeScreenshot, "Képernyőkép készítése");
                    if (takeScreenshot)
                    {
                        currentOrbitCamera = k.cameraManager.GetCurrentCamera().GetComponent<kCameraOrbit>();
                        if (currentOrbitCamera && orbitMinimumX == 0 && orbitMaximumX == 0 && orbitMinimumY == 0 && orbitMaximumY == 0)
                        {
                            orbitMinimumX = currentOrbitCamera.orbitMinimumX;
                            orbitMaximumX = currentOrbitCamera.orbitMaximumX;
                            orbitMinimumY = currentOrbitCamera.orbitMinimumY;
                            orbitMaximumY = currentOrbitCamera.orbitMaximumY;
                            orbitDamping = currentOrbitCamera.orbitDamping;
                            panRadius = currentOrbitCamera.panRadius;
                            rotationGesture = currentOrbitCamera.rotationGesture;
                            zoomVisible = kGlobals.zoomVisible;
                            currentOrbitCamera.rotating = false;
                            currentOrbitCamera.orbitDamping = 0.8F;
                            currentOrbitCamera.orbitMinimumX = float.MinValue;
                            currentOrbitCamera.orbitMaximumX = float.MaxValue;
                            currentOrbitCamera.orbitMinimumY = float.MinValue;
                            currentOrbitCamera.orbitMaximumY = float.MaxValue;
                            currentOrbitCamera.panRadius = panRadius * 10;
                            currentOrbitCamera.rotationGesture = false;
                            kGlobals.zoomVisible = false;
                        }
                        buttonTop += 30;
                        screenshotTaker.ActivateFunctions(true);
                        Font defaultFont = GUI.skin.font;
                        GUI.skin.font = k.skinManager.GetCurrentGUISkin().font;

                        Rect buttonRect;
                        if (screenshotTaker.GetFreeFlyCameraStatus()) {
                            GUI.Box(new Rect(kScreen.rect.right - 300, buttonTop, 290, 505), "");

                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 230, 25), "Képfelbontás szorzó: ");
                            //MOUSE+-
                            buttonRect = new Rect(kScreen.rect.right - 300, buttonTop, 230, 25);
                            if (buttonRect.Contains(mouseClickPosition) && e.type == EventType.MouseDrag && int.TryParse(screenshotTaker.superSizeValue, out parsedIntNumber))
                            {
                                if (e.delta.x > 0)  //Up
                                {
                                    parsedIntNumber++;
                                    screenshotTaker.superSizeValue = parsedIntNumber.ToString();
                                }
                                else    //Down
                                {
                                    screenshotTaker.superSizeValue = Mathf.Max((--parsedIntNumber), 1).ToString();
                                }
                            }
                            //MOUSE+-
                            screenshotTaker.superSizeValue = GUI.TextField(new Rect(kScreen.rect.right - 70, buttonTop, 60, 25), screenshotTaker.superSizeValue);
                            buttonTop += 30;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 230, 25), "Mozgatási sebesség: ");
                            //MOUSE+-
                            buttonRect = new Rect(kScreen.rect.right - 300, buttonTop, 230, 25);
                            if (buttonRect.Contains(mouseClickPosition) && e.type == EventType.MouseDrag && float.TryParse(screenshotTaker.cameraMovementSpeedValue, out parsedFloatNumber))
                            {
                                if (e.delta.x > 0)  //Up
                                {
                                    screenshotTaker.cameraMovementSpeedValue = (parsedFloatNumber + 0.1F).ToString("F1");
                                }
                                else    //Down
                                {
                                    screenshotTaker.cameraMovementSpeedValue = (parsedFloatNumber - 0.1F).ToString("F1");
                                }
                            }
                            //MOUSE+-
                            screenshotTaker.cameraMovementSpeedValue = GUI.TextField(new Rect(kScreen.rect.right - 70, buttonTop, 60, 25), screenshotTaker.cameraMovementSpeedValue);
                            buttonTop += 30;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 230, 25), "Forgatási sebesség: ");
                            //MOUSE+-
                            buttonRect = new Rect(kScreen.rect.right - 300, buttonTop, 230, 25);
                            if (buttonRect.Contains(mouseClickPosition) && e.type == EventType.MouseDrag && float.TryParse(screenshotTaker.cameraLookAroundSpeedValue, out parsedFloatNumber))
                            {
                                if (e.delta.x > 0)  //Up
                                {
                                    screenshotTaker.cameraLookAroundSpeedValue = (parsedFloatNumber + 0.1F).ToString("F1");
                                }
                                else    //Down
                                {
                                    screenshotTaker.cameraLookAroundSpeedValue = (parsedFloatNumber - 0.1F).ToString("F1");
                                }
                            }
                            //MOUSE+-
                            screenshotTaker.cameraLookAroundSpeedValue = GUI.TextField(new Rect(kScreen.rect.right - 70, buttonTop, 60, 25), screenshotTaker.cameraLookAroundSpeedValue);
                            buttonTop += 30;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 230, 25), "Near Clip Plane: ");
                            //MOUSE+-
                            buttonRect = new Rect(kScreen.rect.right - 300, buttonTop, 230, 25);
                            if (buttonRect.Contains(mouseClickPosition) && e.type == EventType.MouseDrag && float.TryParse(screenshotTaker.nearClipPlaneValue, out parsedFloatNumber))
                            {
                                if (e.delta.x > 0)  //Up
                                {
                                    screenshotTaker.nearClipPlaneValue = (parsedFloatNumber + 0.1F).ToString("F1");
                                }
                                else    //Down
                                {
                                    screenshotTaker.nearClipPlaneValue = (parsedFloatNumber - 0.1F).ToString("F1");
                                }
                            }
                            //MOUSE+-
                            screenshotTaker.nearClipPlaneValue = GUI.TextField(new Rect(kScreen.rect.right - 70, buttonTop, 60, 25), screenshotTaker.nearClipPlaneValue);
                            buttonTop += 30;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 230, 25), "Far Clip Plane: ");
                            //MOUSE+-
                            buttonRect = new Rect(kScreen.rect.right - 300, buttonTop, 230, 25);
                            if (buttonRect.Contains(mouseClickPosition) && e.type == EventType.MouseDrag && float.TryParse(screenshotTaker.farClipPlaneValue, out parsedFloatNumber))
                            {
                                if (e.delta.x > 0)  //Up
                                {
                                    screenshotTaker.farClipPlaneValue = (parsedFloatNumber + 0.1F).ToString("F1");
                                }
                                else    //Down
                                {
                                    screenshotTaker.farClipPlaneValue = (parsedFloatNumber - 0.1F).ToString("F1");
                                }
                            }
                            //MOUSE+-
                            screenshotTaker.farClipPlaneValue = GUI.TextField(new Rect(kScreen.rect.right - 70, buttonTop, 60, 25), screenshotTaker.farClipPlaneValue);
                            buttonTop += 30;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 230, 25), "Field Of View: ");
                            //MOUSE+-
                            buttonRect = new Rect(kScreen.rect.right - 300, buttonTop, 230, 25);
                            if (buttonRect.Contains(mouseClickPosition) && e.type == EventType.MouseDrag && float.TryParse(screenshotTaker.fieldOfViewValue, out parsedFloatNumber))
                            {
                                if (e.delta.x > 0)  //Up
                                {
                                    screenshotTaker.fieldOfViewValue = (parsedFloatNumber + 0.1F).ToString("F1");
                                }
                                else    //Down
                                {
                                    screenshotTaker.fieldOfViewValue = (parsedFloatNumber - 0.1F).ToString("F1");
                                }
                            }
                            //MOUSE+-
                            screenshotTaker.fieldOfViewValue = GUI.TextField(new Rect(kScreen.rect.right - 70, buttonTop, 60, 25), screenshotTaker.fieldOfViewValue);
                            buttonTop += 30;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 230, 25), "Simítás: ");
                            //MOUSE+-
                            buttonRect = new Rect(kScreen.rect.right - 300, buttonTop, 230, 25);
                            if (buttonRect.Contains(mouseClickPosition) && e.type == EventType.MouseDrag && float.TryParse(screenshotTaker.GetLerpRateValue(), out parsedFloatNumber))
                            {
                                if (e.delta.x > 0)  //Up
                                {
                                    screenshotTaker.SetLerpRateValue((parsedFloatNumber + 0.1F).ToString("F1"));
                                }
                                else    //Down
                                {
                                    screenshotTaker.SetLerpRateValue((parsedFloatNumber - 0.1F).ToString("F1"));
                                }
                            }
                            //MOUSE+-
                            screenshotTaker.SetLerpRateValue(GUI.TextField(new Rect(kScreen.rect.right - 70, buttonTop, 60, 25), screenshotTaker.GetLerpRateValue()));
                            buttonTop += 30;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 230, 25), "Csillapítás: ");
                            //MOUSE+-
                            buttonRect = new Rect(kScreen.rect.right - 300, buttonTop, 230, 25);
                            if (buttonRect.Contains(mouseClickPosition) && e.type == EventType.MouseDrag && float.TryParse(screenshotTaker.GetDampValue(), out parsedFloatNumber))
                            {
                                if (e.delta.x > 0)  //Up
                                {
                                    screenshotTaker.SetDampValue((parsedFloatNumber + 0.1F).ToString("F1"));
                                }
                                else    //Down
                                {
                                    screenshotTaker.SetDampValue((parsedFloatNumber - 0.1F).ToString("F1"));
                                }
                            }
                            //MOUSE+-
                            screenshotTaker.SetDampValue(GUI.TextField(new Rect(kScreen.rect.right - 70, buttonTop, 60, 25), screenshotTaker.GetDampValue()));
                            buttonTop += 30;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 230, 25), "Célpont távolság: ");
                            //MOUSE+-
                            buttonRect = new Rect(kScreen.rect.right - 300, buttonTop, 230, 25);
                            if (buttonRect.Contains(mouseClickPosition) && e.type == EventType.MouseDrag && float.TryParse(screenshotTaker.GetTargetDistanceValue(), out parsedFloatNumber))
                            {
                                if (e.delta.x > 0)  //Up
                                {
                                    screenshotTaker.SetTargetDistanceValue((parsedFloatNumber + 0.1F).ToString("F1"));
                                }
                                else    //Down
                                {
                                    screenshotTaker.SetTargetDistanceValue((parsedFloatNumber - 0.1F).ToString("F1"));
                                }
                            }
                            //MOUSE+-
                            screenshotTaker.SetTargetDistanceValue(GUI.TextField(new Rect(kScreen.rect.right - 70, buttonTop, 60, 25), screenshotTaker.GetTargetDistanceValue()));
                            buttonTop += 30;
                            screenshotTaker.SetCrosshair(GUI.Toggle(new Rect(kScreen.rect.right - 300, buttonTop, 280, 30), screenshotTaker.GetCrosshair(), "Célkereszt"));
                            buttonTop += 30;
                            if (GUI.Button(new Rect(kScreen.rect.right - 300, buttonTop, 230, 25), screenshotTaker.GetUseTargetDistance() ? "Célpont elhagyása! (F)" : "Célpont rögzítése! (F)"))
                            {
                                screenshotTaker.SetUseTargetDistance(!screenshotTaker.GetUseTargetDistance());
                            }
                            buttonTop += 30;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 250, 25), "\"C\" gomb: Free fly kamera On/Off");
                            buttonTop += 25;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 250, 25), "\"Space\" gomb: Kép készítése");
                            buttonTop += 25;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 250, 25), "\"WASDQEYXTG\" gombok: Irányítás");
                            buttonTop += 25;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 250, 25), "\"Jobb egérgomb\": Forgatás");
                            buttonTop += 25;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 250, 25), "\"Középső egérgomb\": Pan");
                            buttonTop += 25;
                            if (GUI.Button(new Rect(kScreen.rect.right - 300, buttonTop, 250, 25), freezeTimeButtonText))
                            {
                                isTimeFrozen = !isTimeFrozen;
                            }
                            buttonTop += 25;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 230, 25), "Camera Clear Flags: ");
                            buttonTop += 25;
                            cameraClearFlagsInt = GUI.Toolbar(new Rect(kScreen.rect.right - 300, buttonTop, 250, 25), cameraClearFlagsInt, cameraClearFlagsStrings);
                            if (cameraClearFlagsInt == 0 && currentScreenshotCam.clearFlags != CameraClearFlags.Skybox)
                            {
                                currentScreenshotCam.clearFlags = CameraClearFlags.Skybox;
                            }
                            else if (cameraClearFlagsInt == 1 && currentScreenshotCam.clearFlags != CameraClearFlags.SolidColor)
                            {
                                currentScreenshotCam.clearFlags = CameraClearFlags.SolidColor;
                            }
                            else if (cameraClearFlagsInt == 2 && currentScreenshotCam.clearFlags != CameraClearFlags.Depth)
                            {
                                currentScreenshotCam.clearFlags = CameraClearFlags.Depth;
                            }
                            else if (cameraClearFlagsInt == 3 && currentScreenshotCam.clearFlags != CameraClearFlags.Nothing)
                            {
                                currentScreenshotCam.clearFlags = CameraClearFlags.Nothing;
                            }
                            if (currentScreenshotCam.clearFlags == CameraClearFlags.SolidColor)
                            {
                                buttonTop += 25;
                                GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 230, 25), "Background: ");
                                buttonTop += 25;
                                GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 25, 25), "R: ");
                                rTextFieldString = GUI.TextField(new Rect(kScreen.rect.right - 275, buttonTop, 50, 25), rTextFieldString);
                                R = GUI.HorizontalSlider(new Rect(kScreen.rect.right - 200, buttonTop + 12.5F, 150, 25), R, 0.0F, 1.0F);
                                buttonTop += 25;
                                GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 25, 25), "G: ");
                                gTextFieldString = GUI.TextField(new Rect(kScreen.rect.right - 275, buttonTop, 50, 25), gTextFieldString);
                                G = GUI.HorizontalSlider(new Rect(kScreen.rect.right - 200, buttonTop + 12.5F, 150, 25), G, 0.0F, 1.0F);
                                buttonTop += 25;
                                GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 25, 25), "B: ");
                                bTextFieldString = GUI.TextField(new Rect(kScreen.rect.right - 275, buttonTop, 50, 25), bTextFieldString);
                                B = GUI.HorizontalSlider(new Rect(kScreen.rect.right - 200, buttonTop + 12.5F, 150, 25), B, 0.0F, 1.0F);

                                if (GUI.changed)
                                {
                                    if (!rTextFieldString.Equals(prevRTextFieldString))
                                    {
                                        if (float.TryParse(rTextFieldString, out parsedFloatNumber))
                                        {
                                            R = parsedFloatNumber / 255F;
                                            prevR = R;
                                        }
                                        prevRTextFieldString = rTextFieldString;
                                    }
                                    else if (!gTextFieldString.Equals(prevGTextFieldString))
                                    {
                                        if (float.TryParse(gTextFieldString, out parsedFloatNumber))
                                        {
                                            G = parsedFloatNumber / 255F;
                                            prevG = G;
                                        }
                                        prevGTextFieldString = gTextFieldString;
                                    }
                                    else if (!bTextFieldString.Equals(prevBTextFieldString))
                                    {
                                        if (float.TryParse(bTextFieldString, out parsedFloatNumber))
                                        {
                                            B = parsedFloatNumber / 255F;
                                            prevB = B;
                                        }
                                        prevBTextFieldString = bTextFieldString;
                                    }
                                    else if (R != prevR)
                                    {
                                        rTextFieldString = Mathf.Round(R * 255F).ToString();
                                        prevRTextFieldString = rTextFieldString;
                                        prevR = R;
                                    }
                                    else if (G != prevG)
                                    {
                                        gTextFieldString = Mathf.Round(G * 255F).ToString();
                                        prevGTextFieldString = gTextFieldString;
                                        prevG = G;
                                    }
                                    else if (B != prevB)
                                    {
                                        bTextFieldString = Mathf.Round(B * 255F).ToString();
                                        prevBTextFieldString = bTextFieldString;
                                        prevB = B;
                                    }
                                }

                                currentScreenshotCam.backgroundColor = new Color(R, G, B, 1.0F);
                            }
                        }
                        else
                        {
                            GUI.Box(new Rect(kScreen.rect.right - 300, buttonTop, 290, 355), "");

                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 230, 25), "Képfelbontás szorzó: ");
                            //MOUSE+-
                            buttonRect = new Rect(kScreen.rect.right - 300, buttonTop, 230, 25);
                            if (buttonRect.Contains(mouseClickPosition) && e.type == EventType.MouseDrag && int.TryParse(screenshotTaker.superSizeValue, out parsedIntNumber))
                            {
                                if (e.delta.x > 0)  //Up
                                {
                                    parsedIntNumber++;
                                    screenshotTaker.superSizeValue = parsedIntNumber.ToString();
                                }
                                else    //Down
                                {
                                    screenshotTaker.superSizeValue = Mathf.Max((--parsedIntNumber), 1).ToString();
                                }
                            }
                            //MOUSE+-
                            screenshotTaker.superSizeValue = GUI.TextField(new Rect(kScreen.rect.right - 70, buttonTop, 60, 25), screenshotTaker.superSizeValue);
                            buttonTop += 30;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 250, 25), "\"C\" gomb: Free fly kamera On/Off");
                            buttonTop += 25;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 250, 25), "\"Space\" gomb: Kép készítése");
                            buttonTop += 25;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 250, 25), "\"WASDQE\" gombok: Irányítás");
                            buttonTop += 25;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 250, 25), "\"Jobb egérgomb\": Forgatás");
                            buttonTop += 25;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 250, 25), "\"Középső egérgomb\": Pan");
                            buttonTop += 25;
                            if (GUI.Button(new Rect(kScreen.rect.right - 300, buttonTop, 250, 25), freezeTimeButtonText))
                            {
                                isTimeFrozen = !isTimeFrozen;
                            }
                            buttonTop += 25;
                            if (GUI.Button(new Rect(kScreen.rect.right - 300, buttonTop, 250, 25), "Hide windows"))
                            {
                                k.windowManager.HideActiveWindows();
                            }
                            buttonTop += 25;
                            GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 230, 25), "Camera Clear Flags: ");
                            buttonTop += 25;
                            cameraClearFlagsInt = GUI.Toolbar(new Rect(kScreen.rect.right - 300, buttonTop, 250, 25), cameraClearFlagsInt, cameraClearFlagsStrings);
                            if (cameraClearFlagsInt == 0 && currentCam.clearFlags != CameraClearFlags.Skybox)
                            {
                                currentCam.clearFlags = CameraClearFlags.Skybox;
                            }
                            else if (cameraClearFlagsInt == 1 && currentCam.clearFlags != CameraClearFlags.SolidColor)
                            {
                                currentCam.clearFlags = CameraClearFlags.SolidColor;
                            }
                            else if (cameraClearFlagsInt == 2 && currentCam.clearFlags != CameraClearFlags.Depth)
                            {
                                currentCam.clearFlags = CameraClearFlags.Depth;
                            }
                            else if (cameraClearFlagsInt == 3 && currentCam.clearFlags != CameraClearFlags.Nothing)
                            {
                                currentCam.clearFlags = CameraClearFlags.Nothing;
                            }
                            if (currentCam.clearFlags == CameraClearFlags.SolidColor)
                            {
                                buttonTop += 25;
                                GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 230, 25), "Background: ");
                                buttonTop += 25;
                                GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 25, 25), "R: ");
                                rTextFieldString = GUI.TextField(new Rect(kScreen.rect.right - 275, buttonTop, 50, 25), rTextFieldString);
                                R = GUI.HorizontalSlider(new Rect(kScreen.rect.right - 200, buttonTop + 12.5F, 150, 25), R, 0.0F, 1.0F);
                                buttonTop += 25;
                                GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 25, 25), "G: ");
                                gTextFieldString = GUI.TextField(new Rect(kScreen.rect.right - 275, buttonTop, 50, 25), gTextFieldString);
                                G = GUI.HorizontalSlider(new Rect(kScreen.rect.right - 200, buttonTop + 12.5F, 150, 25), G, 0.0F, 1.0F);
                                buttonTop += 25;
                                GUI.Label(new Rect(kScreen.rect.right - 300, buttonTop, 25, 25), "B: ");
                                bTextFieldString = GUI.TextField(new Rect(kScreen.rect.right - 275, buttonTop, 50, 25), bTextFieldString);
                                B = GUI.HorizontalSlider(new Rect(kScreen.rect.right - 200, buttonTop + 12.5F, 150, 25), B, 0.0F, 1.0F);

                                if (GUI.changed)
                                {
                                    if (!rTextFieldString.Equals(prevRTextFieldString))
                                    {
                                        if (float.TryParse(rTextFieldString, out parsedFloatNumber))
                                        {
                                            R = parsedFloatNumber / 255F;
                                            prevR = R;
                                        }
                                        prevRTextFieldString = rTextFieldString;
                                    }
                                    else if (!gTextFieldString.Equals(prevGTextFieldString))
                                    {
                                        if (float.TryParse(gTextFieldString, out parsedFloatNumber))
                                        {
                                            G = parsedFloatNumber / 255F;
                                            prevG = G;
                                        }
                                        prevGTextFieldString = gTextFieldString;
                                    }
                                    else if (!bTextFieldString.Equals(prevBTextFieldString))
                                    {
                                        if (float.TryParse(bTextFieldString, out parsedFloatNumber))
                                        {
                                            B = parsedFloatNumber / 255F;
                                            prevB = B;
                                        }
                                        prevBTextFieldString = bTextFieldString;
                                    }
                                    else if (R != prevR)
                                    {
                                        rTextFieldString = Mathf.Round(R * 255F).ToString();
                                        prevRTextFieldString = rTextFieldString;
                                        prevR = R;
                                    }
                                    else if (G != prevG)
                                    {
                                        gTextFieldString = Mathf.Round(G * 255F).ToString();
                                        prevGTextFieldString = gTextFieldString;
                                        prevG = G;
                                    }
                                    else if (B != prevB)
                                    {
                                        bTextFieldString = Mathf.Round(B * 255F).ToString();
                                        prevBTextFieldString = bTextFieldString;
                                        prevB = B;
                                    }
                                }

                                currentCam.backgroundColor = new Color(R, G, B, 1.0F);
                            }
                        }
                        
                        GUI.skin.font = defaultFont;
                    }
                    else
                    {
                        screenshotTaker.ActivateFunctions(false);
                        screenshotTaker.SwitchToOriginalCamera();
                        currentOrbitCamera = k.cameraManager.GetCurrentCamera().GetComponent<kCameraOrbit>();
                        if (currentOrbitCamera && (orbitMinimumX > 0 || orbitMaximumX > 0 || orbitMinimumY > 0 || orbitMaximumY > 0))
                        {
                            currentOrbitCamera.orbitMinimumX = orbitMinimumX;
                            currentOrbitCamera.orbitMaximumX = orbitMaximumX;
                            currentOrbitCamera.orbitMinimumY = orbitMinimumY;
                            currentOrbitCamera.orbitMaximumY = orbitMaximumY;
                            currentOrbitCamera.orbitDamping = orbitDamping;
                            currentOrbitCamera.panRadius = panRadius;
                            currentOrbitCamera.rotationGesture = rotationGesture;
                            kGlobals.zoomVisible = zoomVisible;
                            orbitMinimumX = 0;
                            orbitMaximumX = 0;
                            orbitMinimumY = 0;
                            orbitMaximumY = 0;
                            orbitDamping = 0;
                        }
                    }

                    if (lastTakeScreenshot != takeScreenshot && takeScreenshot)
                    {
                        foreach(kCustomWindow window in k.windowManager.GetActiveWindows())
                        {
                            kPlayer player = window.gameObject.GetComponent<kPlayer>();
                            if (player != null)
                            {
                                player.hideWhenPaused = true;
                            }
                        }
                    }
                    
                    lastTakeScreenshot = takeScreenshot;
                }

                if (showConsole) {
					int width = kScreen.rect.right - 40;
					int height = (int)Mathf.Floor(GUI.skin.label.CalcHeight(new GUIContent(logString), width));
					int maxHeight = (int)Mathf.Floor(kScreen.rect.height * 0.5F);
					int actualHeight = (height > maxHeight) ? maxHeight : height;
					consoleRect = new Rect(kScreen.rect.left + 20, kScreen.rect.bottom - actualHeight - 20, kScreen.rect.right - 40, actualHeight);
					scrollRect = new Rect(5, 5, consoleRect.width - 10, consoleRect.height - 10);
					labelRect = new Rect(5, 5, consoleRect.width - 10, height - 10);
					GUI.BeginGroup(consoleRect, "", GUI.skin.box);
					scrollPosition = GUI.BeginScrollView(scrollRect, scrollPosition, labelRect, GUIStyle.none, GUIStyle.none);
					bool originalState = GUI.skin.box.wordWrap;
					GUI.skin.box.wordWrap = true;
					GUI.Label(labelRect, logString);
					GUI.skin.box.wordWrap = originalState;
					GUI.EndScrollView();
					GUI.EndGroup();
					if(labelRect.height > scrollRect.height) {
						scrollable = true;
						if(Event.current.type != EventType.Layout && Event.current.type != EventType.Repaint) {
							canScroll = (Event.current.type != EventType.Used);
						}
					} else {
						scrollable = false;
						canScroll = false;
					}
				}
			}
		}
		
		if(showCrosshair && crosshair != null) {
			GUI.DrawTexture(new Rect((int)(Screen.width / 2) - (int)(crosshair.width / 2), (int)(Screen.height / 2) - (int)(crosshair.height / 2), crosshair.width, crosshair.height), crosshair);
		}
	}

	public virtual void OnLogChanged(object[] _params) {
		logString = logString + kUtils.GetLineCount(logString).ToString() + ": " + _params[0];	
		if(this.stackTraceInLog) {
			logString = logString + "\n" + _params[1];	
		}
		logString = logString + "\n";
		scrollPosition.y = float.PositiveInfinity;
	}
	
	public virtual void OnBeforeCameraChange(object[] _params) {
		cameraIndex = kService.cameraManager.GetCameraIndex(_params[1] as kCameraControl);
	}
}	
