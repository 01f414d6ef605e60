using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Text;
using kHash = System.Collections.Generic.Dictionary<string, object>;
using kList = System.Collections.Generic.List<object>;
using kArray = System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>;
using System;
using System.Linq;
using Debug = RenderSharp.Debug;

[AddComponentMenu("Teltatix Assets NG/Service/Main/Service")]
[System.Serializable]
public class kService : kAsset {

	//------------
	// Properties
	//------------

	////////
	// ASSETS INFO
	public static string ASSETS_NAME    = "Main Assets NG";		// Name
	public static string ASSETS_VERSION = "1.1.51";					// Version
	public static string ASSETS_DATE    = "2019-07-19";				// Release date
	public static string ASSETS_NOTE    = "";							// Custom note

	public static string versionString = "";

	////////
	// START OPTION
	public ServiceStartAction startAction = ServiceStartAction.InitializeImmediately;

	////////
	// FILLED IN DURING INITIALIZE
	public InitializationProcess[] initializationProcessData = new InitializationProcess[0];
	public InternalService internalService = null;

	////////
	// IN EDITOR ONLY (other quit actions are working only in standalone)
	public ServiceQuitAction quitAction = ServiceQuitAction.QuitDialoge;

	////////
	// TELRILIA COMMUNICATIONS ACTIVE?
	public TelriLiaCommunicationMode telriLiaCommunicationMode = TelriLiaCommunicationMode.Off;

	////////
	// SCRIPT REFERENCES
	public static kService self;
	public static kAnaglyph anaglyph;
	public static kAnimations animations;
	public static kActivityLogger activityLogger;
	public static kAudioListener audioListener;
	public static kCameraManager cameraManager;
	public static CameraSensorInterface cameraSensorInterface;
	public static kConstants constants;
	public static kContrast contrast;
	public static kContrastBar contrastBar;
	public static kControl control;
	public static kControlBar controlBar;
	public static kControlButtons controlButtons;
	public static kControlIcons controlIcons;
	public static kConverter converter;
	public static kData data;
	public static ServiceData serviceData;
	public static DbInitData dbinitData;
	public static XMLData xmlData;
	public static ConfigData configData;
	public static LanguageData languageData;
	public static GUITextDataManager guiTextDataManager;
	public static kDataSource dataSource;
	public static kDownloadManager downloadManager;
	public static kDragDrop dragDrop;
	public static kDrawTool drawTool;
	public static kEvents events;
	public static kExecuteInEditMode executeInEditMode;
	public static kExportPage exportPage;
	public static kExternal external;
	public static kFps fps;
	public static kFpsClickArrow fpsClickArrow;
	public static kGlobals globals;
	public static kGUIManager guiManager;
	public static JsonDataConverter jsonDataConverter;
	public static kHacks hacks;
	public static kHelpPage helpPage;
	public static kHTML html;
	public static kImageDrop imageDrop;
	public static kInfos infos;
	public static kInfoPage infoPage;
	public static kInput input;
	public static kJson json;
	public static LanguageElementConnections languageElementConnections;
	public static kLinks links;
	public static kLoader loader;
	public static kLog log;
	public static kLogMessages logMessages;
	public static kLogProjectData logProjectData;
	public static kLogUsers logUsers;
	public static TelriLiaJsonInspector telriLiaJsonInspector;
	public static GalvoDexSceneAccessManager galvoDexSceneAccessManager;
	public static kMenuButton menuButton;
	public static kMenuButtonBar menuButtonBar;
	public static kObjects objects;
	public static kPageManager pageManager;
	public static kPerformance performance;
	public static kPlatform platform;
	public static kPopupMenu popupMenu;
	public static kRelatedPage relatedPage;
	public static kRender render;
	public static kScenes scenes;
	public static kScreen screen;
	public static kScreenshotTool screenshotTool;
	public static kSettingsPage settingsPage;
	public static kSiteLock siteLock;
	public static kSkinManager skinManager;
	public static kSounds sounds;
	public static kSubmenu submenu;
	public static kSystemInfo systemInfo;
	public static kTemporary temporary;
	public static kTestMode testMode;
	public static kTextToSpeech textToSpeech;
	public static kTextGame textGame;
	public static kTextGameWindow textGameWindow;
	public static kTextHint textHint;
	public static kTextManager textManager;
	public static kThumbnail thumbnail;
	public static kToolBar toolBar;
	public static kToolButtons toolButtons;
	public static kUtils utils;
	public static kVersionInfo versionInfo;
	public static kVirtualJoystick virtualJoystick;
	public static kVR vr;
	public static kWatermark watermark;
	public static kWindowDialogManager windowDialogManager;
	public static WindowExerciseExport windowExerciseExport;
	public static kWindowManager windowManager;
	public static kXML xml;
	public static kZoom zoom;
	public static kZoomBar zoomBar;

	// The service gameobject
	public static GameObject service;

	// Whether the scene was opened from the 3D menu
	public static bool fromMenu3D;

	// ------------
	// TEMPORARY
	// ------------

	// Contains current initialization state
	private InitState initState = InitState.Start;

	// Contains currently active function queue that should be invoked in update
	private System.Action[] functionQueue = new System.Action[0];

	// Contains array of function queue (shifted by one item) to pass onto next update
	private System.Action[] remainingFunctions;

	// Contains camera index to fall back to after initialization
	private int originalCameraIndex;

	// Contains camera to fall back to after initialization
	private kCameraControl originalCamera;

	// Contains camera index used by loader
	private int loaderCameraIndex;
	//
	private bool usingOnGUI = true;

	// Holds a the objects that either requested for initialization or need to be initialized
	// The RENDERPLAYER_MANAGER gameobject
	private GameObject renderPlayerLauncher = null;
	// Contains the object registered as the download manager
	private kDownloadManager downloadManagerComponent = null;

	private GUIHierarchyBundleBuilder guiHierarchyBundleBuilder = null;
	private GUIHierarchyManager guiHierarchyManager = null;

	/// <summary>
	/// Returns _usingOnGUI property value
	/// </summary>
	/// <returns></returns>
	public virtual bool UsingOnGUI()
	{
		return usingOnGUI;
	}

	/// <summary>
	/// Sets _usingOnGUI property (properly)
	/// </summary>
	/// <param name="_state"></param>
	public virtual void SetUsingOnGUI(bool _state)
	{
		usingOnGUI = _state;
	}

	/// <summary>
	/// Returns whether the service is within the RenderPlayer or not, having an access to the LauncherManager or not
	/// </summary>
	/// <returns></returns>
	public virtual bool HasRenderPlayer()
	{
		// True only if an object named by kConstants.RENDERPLAYER_UNIQUE_NAME existed when Awake ran.
		return renderPlayerLauncher != null;
	}

	/// <summary>
	/// Sends waiting actions via RENDERPLAYER_MANAGER
	/// </summary>
	public virtual void SendMessageToRenderPlayer(string functionName, object[] functionParams)
	{
		if (renderPlayerLauncher)
		{
			// Non-empty parameters are passed as one object array argument; null or empty sends
			// with no argument. Missing receivers are ignored.
			if ((functionParams != null) && (functionParams.Length > 0))
			{
				renderPlayerLauncher.SendMessage(functionName, functionParams, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				renderPlayerLauncher.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public virtual void SendMessageToRenderPlayer(string functionName)
	{
		this.SendMessageToRenderPlayer(functionName, null);
	}
		
	public virtual GameObject GetRenderPlayerObject()
	{
		return renderPlayerLauncher;
	}

	/// <summary>
	/// Event: Awake
	/// </summary>
	public virtual void Awake()
	{
		// ----
		// Clear file systems
		// ----
		kExternal.files.Clear();

		downloadManagerComponent = FindObjectOfType<kDownloadManager>();
		renderPlayerLauncher = GameObject.Find (kConstants.RENDERPLAYER_UNIQUE_NAME);

		// ----
		// Set initial variables
		// ----
		initState = InitState.Start;

		kGlobals.sceneStarted = false;
		kGlobals.sceneStartedWithErrors = false;

		service = gameObject;
        
		// ----
		// Initialize script references
		// ----
		StartCoroutine(this.CreateScriptReferences());
		// Must follow CreateScriptReferences: the k shortcuts copy the static fields, and any
		// field still null here stays null in k.
		this.CreateQuickReferences();
		// CreateObjects dereferences temporary, audioListener, fpsClickArrow, virtualJoystick and
		// k.drawTool, so the corresponding child objects and the DrawTool prefab must exist or
		// Awake throws here.
		this.CreateObjects();

		// ----
		// Register log console
		// ----
		log.RegisterLogCallback();

		// ----
		// Check for run-useable modes
		// ----
		kGlobals.runsWithoutExternalData = dataSource.accessMode == DataAccessMode.NoData;

        // ----
        // Disable test mode for standalone
        // ----
        if (!Application.isEditor)
		{
			testMode.enabled = false;
		}

		// ----
		// Log version info
		// ----
		this.LogVersionInfo();

		// ----
		// Check for old stuff in scene
		// ----
		this.CheckOldies();

		// Warning and event fire only for the first scene of a project running without external
		// data.
		if (!kGlobals.projectStarted && kGlobals.runsWithoutExternalData)
		{
			Debug.LogWarning(kLogMessages.WRN_RUNS_WITHOUT_EXTERNAL_DATA, this);
			events.DoRunsWithoutExternalData();
		}
	}

	/// <summary>
	/// Event: Start
	/// </summary>
	public virtual void Start()
	{
		if (startAction == ServiceStartAction.InitializeImmediately)
		{
			this.Initialize();
		}
	}

	/// <summary>
	/// Initializes the service.
	/// </summary>
	public override void Initialize()
	{
		// Calling parent initialization
		base.Initialize();

		// Configure initialization
		if (dataSource.accessMode != DataAccessMode.NoData)
		{
			// ----
			// Initialize script references
			// ----
			initializationProcessData = new InitializationProcess[0];

			// ----
			// Set up loader camera
			// ----
			this.InitializeLoader();
            
			// ----
			// Setup initialization process order
			// ----
			if (kPlatform.IsWebPlatform() && !kPlatform.IsEditor() && dataSource.accessMode != DataAccessMode.Internal)
			{
				//在搜索中等待dbinit外部初始化请求
				events.DoRequestForExternalInit();
			}
			else
			{
				// 使用内部的着色器和资源进行初始化
				if (internalService != null)
				{
					// The internal service is consumed once; clearing it means a later Initialize
					// builds the local process list instead.
					internalService.OnRequestForExternalInit();
					internalService = null;
				}
				else
				{
					// 使用本地数据仅在编辑模式下初始化
					CreateInitializationProcessData();
					DoInitialize();
					events.DoInitStart();
				}
			}
		}
		else
		{
			// With no data access the whole staged initialization is skipped and the ready event
			// fires right away.
			DoReady();
		}
	}

	public virtual void CreateInitializationProcessData()
	{
		StartCoroutine(CreateInitializationProcessData(0));
	}

	public virtual IEnumerator CreateInitializationProcessData(float delay)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		// Built only once: repeated calls, e.g. from SetServicePath, keep the existing list
		// instead of appending duplicates.
		if (initializationProcessData.Length == 0)
		{
			// Entry arguments are the target, the assets it waits for, and a second, always empty,
			// asset list. Dependencies must be listed before their dependents, e.g. dbinitData
			// before languageData before textManager.
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(serviceData, new kAsset[] { }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(configData, new kAsset[] { }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(dbinitData, new kAsset[] { serviceData }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(languageData, new kAsset[] { dbinitData }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(skinManager, new kAsset[] { dbinitData }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(links, new kAsset[] { dbinitData }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(textManager, new kAsset[] { languageData, skinManager }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(guiManager, new kAsset[] { dbinitData, languageData, skinManager }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(toolBar, new kAsset[] { dbinitData, skinManager }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(controlBar, new kAsset[] { languageData, skinManager, toolBar }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(popupMenu, new kAsset[] { languageData, skinManager }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(menuButtonBar, new kAsset[] { languageData, skinManager }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(watermark, new kAsset[] { skinManager }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(contrastBar, new kAsset[] { skinManager }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(zoomBar, new kAsset[] { skinManager }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(pageManager, new kAsset[] { languageData, skinManager }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(helpPage, new kAsset[] { languageData, skinManager, pageManager }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(infoPage, new kAsset[] { languageData, skinManager, pageManager }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(relatedPage, new kAsset[] { languageData, skinManager, pageManager }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(settingsPage, new kAsset[] { languageData, skinManager, pageManager }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(exportPage, new kAsset[] { languageData, skinManager, pageManager }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(windowManager, new kAsset[] { languageData, skinManager }, new kAsset[] { }) }).ToArray();
			initializationProcessData = initializationProcessData.Concat(new InitializationProcess[] { new InitializationProcess(windowDialogManager, new kAsset[] { windowManager }, new kAsset[] { }) }).ToArray();
		}
	}

	/// <summary>
	/// Event: Update
	/// </summary>
	public virtual void Update()
	{
		bool _initialize = false;

		// An empty process list never finishes here; in that case initialization must be driven
		// externally, for example via SetServicePath or ExternalInitialize.
		if ((initializationProcessData.Length > 0) && ((int)initState < (int)InitState.Done))
		{
			// Invoke initialization for each target
			bool _initialized = true;

			foreach (InitializationProcess data in initializationProcessData)
			{
				// Each entry receives whether the previous entry reported progress this frame,
				// chaining the result through the list in order; the list order therefore matters
				// as well as the declared dependencies.
				_initialize = data.Update(!_initialize);
				// The service itself is skipped so its own unfinished state never blocks
				// completion; any other target still uninitialized is force-enabled so its own
				// Update can progress, and keeps the whole process from finishing.
				if ((data.target != this) && (!data.target.IsInitialized()))
				{
					if (!data.target.enabled)
					{
						data.target.enabled = true;
					}
					_initialized = false;
				}
			}

			// Initialization ends only on a frame where every target reports initialized;
			// EndInitialization sets Done, so the guard above stops this loop from running again.
			if (_initialized)
			{
				this.EndInitialization();
			}
		}

		// Checks for test mode activation
		DoTestMode();

		// Update the function queue
		UpdateFunctionQueue();

		// Update the timescale            
		UpdateTimeScale();
	}

	/// <summary>
	/// Updates the time scale. If the current service state is suspended (e.g. drawing), the time scale gets'
	/// set to zero. As soon as the suspendation is over, the time scale gets back to 1.
	/// </summary>
	public virtual void UpdateTimeScale()
	{
		// Frozen when drawing in draw mode, or while taking a screenshot, when access is
		// forbidden, or when test mode freezes time; otherwise forced back to 1 every frame, so
		// any other timeScale setting is overwritten.
		Time.timeScale = k.drawTool.GetDrawMode() && kGlobals.drawing || (kGlobals.screenshot || kGlobals.accessForbidden || k.testMode.IsTimeFrozen()) ? 0 : 1;
	}

	/// <summary>
	/// Fades out the loader camera based on skin data.
	/// </summary>
	public virtual void FadeOutLoaderCamera()
	{
		this.StartCoroutine(this.FadeOutLoaderCamera(0f));
	}

	/// <summary>
	/// Fades out the loader camera based on speed.
	/// </summary>
	public virtual IEnumerator FadeOutLoaderCamera(float delay)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}

		// The fade only runs while the loader camera is still active and no camera transition is
		// in progress; otherwise this call does nothing.
		if (this.loaderCameraIndex == k.cameraManager.cameraIndex && !k.cameraManager.IsFading() && !k.cameraManager.IsFlying())
		{
			if (k.cameraManager.GetLoaderCameraScreenshotFade() && !kGlobals.vrHeadsetMode)
			{
				// Wait till end of frame                
				yield return new WaitForEndOfFrame();

				// Get source camera
				var _cameraControl = k.cameraManager.GetCurrentCamera();

				// Get render texture
				var _prev = RenderTexture.active;
				RenderTexture.active = _cameraControl.GetCameraComponent().targetTexture;
				_cameraControl.GetCameraComponent().Render();

				// Create texture
				var _tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
				// Copies a full-screen rectangle of the render target active at this point; with a
				// null target texture that is the screen buffer.
				_tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, true);
				_tex.Apply();
				// The previous active render texture is restored so other rendering is not
				// redirected.
				RenderTexture.active = _prev;
				_cameraControl.fadingTexture = _tex;

				// Fade camera
				var _fadingMethod = FadingMethod.CameraView;
				_fadingMethod = FadingMethod.Texture;
				cameraManager.Switch(this.originalCameraIndex, _fadingMethod);
			}
			else
			{
				cameraManager.Switch(this.originalCameraIndex, FadingMethod.SolidColor);
			}
		}
	}

	public virtual InitState GetInitState()
	{
		return this.initState;
	}

	public virtual VersionInfoStruct GetVersionInfo()
	{
		return new VersionInfoStruct(kService.ASSETS_VERSION);
	}

	/// <summary>
	/// Gets the original camera.
	/// </summary>
	/// <returns>The original camera.</returns>
	public virtual kCameraControl GetOriginalCamera()
	{
		return this.originalCamera;
	}

	/// <summary>
	/// Externals the initialize.
	/// </summary>
	/// <param name="jsonString">Json string.</param>
	public virtual void ExternalInitialize(string jsonString)
	{
		// An empty string keeps the data source's existing dbinit; initialization proceeds either
		// way.
		if (!kUtils.StringEmpty(jsonString))
		{
			dataSource.SetPassedDbinitString(jsonString);
		}
		this.DoInitialize();
		events.DoInitStart();
	}

	public virtual void OnRequestForSkinResize(float skinSize)
	{
		k.skinManager.ResizeSkin(skinSize);
	}

	public virtual void SetServicePath(string servicePath)
	{
		// An empty path leaves the service directories and the process list unchanged.
		if (servicePath != "")
		{
			kConstants.DIRECTORY_SERVICE_RELATIVE = servicePath;
			kConstants.DIRECTORY_SERVICE_MODIFIED = kConstants.DIRECTORY_SERVICE_RELATIVE;
			if (kPlatform.IsEditor())
			{
				// In the editor the path is moved up two directory levels relative to the runtime
				// location.
				kConstants.DIRECTORY_SERVICE_MODIFIED = k.dataSource.AddUpperDirToPath(kConstants.DIRECTORY_SERVICE_RELATIVE, 2);
			}

			CreateInitializationProcessData();
		}
	}

	public virtual void SetBrowser(string _browser)
	{
		k.testMode.SetBrowser(_browser);
	}

	public virtual void OnRequestForFullScreen(int state)
	{
		// Any nonzero value means full screen on.
		bool _state = state != 0;
		k.control.SetFullScreen(_state);
		k.events.DoFullScreen(_state, false);
	}

	public virtual void OverrideOriginalCamera(int newIndex)
	{
		this.originalCameraIndex = newIndex;
		// No range check: newIndex must be a valid index into cameraManager.cameras.
		this.originalCamera = k.cameraManager.cameras[newIndex];
	}

	/// <summary>
	/// Creates all script references
	/// </summary>
	public virtual IEnumerator CreateScriptReferences()
	{
		var i = 0;

		// Service
		self = this;
		control = gameObject.GetComponent<kControl>() as kControl;
		versionInfo = gameObject.GetComponent<kVersionInfo>() as kVersionInfo;

		// Camera
		Transform _camera = transform.Find("Camera");
		if (_camera)
		{
			anaglyph = _camera.GetComponent<kAnaglyph>() as kAnaglyph;
			cameraManager = _camera.GetComponent<kCameraManager>() as kCameraManager;
			contrast = _camera.GetComponent<kContrast>() as kContrast;
			menuButton = _camera.GetComponent<kMenuButton>() as kMenuButton;
			zoom = _camera.GetComponent<kZoom>() as kZoom;

			vr = _camera.GetComponent<kVR>() as kVR;
			if (vr == null)
			{
				vr = _camera.gameObject.AddComponent<kVR>();
			}

			cameraSensorInterface = _camera.GetComponent<CameraSensorInterface>();
			if(cameraSensorInterface == null)
			{
				cameraSensorInterface = _camera.gameObject.AddComponent<CameraSensorInterface>();
			}
		}

		// Data
		Transform _data = transform.Find("Data");
		if (_data)
		{
			data = _data.gameObject.GetComponent<kData>() as kData;
			dataSource = _data.gameObject.GetComponent<kDataSource>() as kDataSource;
			serviceData = _data.gameObject.GetComponent<ServiceData>() as ServiceData;

			if (!serviceData)
			{
				serviceData = _data.gameObject.AddComponent<ServiceData>();
			}

			dbinitData = _data.gameObject.GetComponent<DbInitData>() as DbInitData;
			if (!dbinitData)
			{
				dbinitData = _data.gameObject.AddComponent<DbInitData>();
			}

			xmlData = _data.gameObject.GetComponent<XMLData>() as XMLData;
			if (!xmlData)
			{
				xmlData = _data.gameObject.AddComponent<XMLData>();
			}

			configData = _data.gameObject.GetComponent<ConfigData>() as ConfigData;
			if (!configData)
			{
				configData = _data.gameObject.AddComponent<ConfigData>();
			}

			languageData = _data.gameObject.GetComponent<LanguageData>() as LanguageData;
			if (!languageData)
			{
				languageData = _data.gameObject.AddComponent<LanguageData>();
			}

			guiTextDataManager = _data.gameObject.GetComponent<GUITextDataManager>() as GUITextDataManager;
			if (!guiTextDataManager)
			{
				guiTextDataManager = _data.gameObject.AddComponent<GUITextDataManager>();
			}
		}

		// Deprecated
		Transform _deprecated = transform.Find("Deprecated");
		if (_deprecated)
		{
			animations = _deprecated.GetComponent<kAnimations>() as kAnimations;
			objects = _deprecated.GetComponent<kObjects>() as kObjects;
			render = _deprecated.GetComponent<kRender>() as kRender;
			sounds = _deprecated.GetComponent<kSounds>() as kSounds;
		}

		// GUI
		Transform _gui = transform.Find("GUI");
		if (_gui)
		{
			contrastBar = _gui.GetComponent<kContrastBar>() as kContrastBar;
			controlBar = _gui.GetComponent<kControlBar>() as kControlBar;
			controlButtons = _gui.GetComponent<kControlButtons>() as kControlButtons;
			controlIcons = _gui.GetComponent<kControlIcons>() as kControlIcons;
			{   //! Cleaning up the duplicated kExportPage components in a safe way if any
				Component[] _kExportPages = _gui.GetComponents<kExportPage>();
				// Only the first kExportPage is kept; extra copies are destroyed immediately so
				// GetComponent below returns the survivor.
				if (_kExportPages.Length > 1)
				{
					for (i = 1; i < _kExportPages.Length; ++i)
					{
						DestroyImmediate(_kExportPages[i]);
					}
				}
				exportPage = _gui.GetComponent<kExportPage>() as kExportPage;
				if (exportPage == null)
				{
					exportPage = _gui.gameObject.AddComponent<kExportPage>();
				}
			}
			guiManager = _gui.GetComponent<kGUIManager>() as kGUIManager;
			helpPage = _gui.GetComponent<kHelpPage>() as kHelpPage;
			infos = _gui.GetComponent<kInfos>() as kInfos;
			infoPage = _gui.GetComponent<kInfoPage>() as kInfoPage;
			menuButtonBar = _gui.GetComponent<kMenuButtonBar>() as kMenuButtonBar;
			pageManager = _gui.GetComponent<kPageManager>() as kPageManager;
			popupMenu = _gui.GetComponent<kPopupMenu>() as kPopupMenu;
			relatedPage = _gui.GetComponent<kRelatedPage>() as kRelatedPage;
			settingsPage = _gui.GetComponent<kSettingsPage>() as kSettingsPage;
			skinManager = _gui.GetComponent<kSkinManager>() as kSkinManager;
			submenu = _gui.GetComponent<kSubmenu>() as kSubmenu;
			textHint = _gui.GetComponent<kTextHint>() as kTextHint;
			textGameWindow = _gui.GetComponent<kTextGameWindow>() as kTextGameWindow;
			thumbnail = _gui.GetComponent<kThumbnail>() as kThumbnail;
			toolBar = _gui.GetComponent<kToolBar>() as kToolBar;
			toolButtons = _gui.GetComponent<kToolButtons>() as kToolButtons;
			watermark = _gui.GetComponent<kWatermark>() as kWatermark;

			windowDialogManager = _gui.GetComponent<kWindowDialogManager>() as kWindowDialogManager;
			if (!windowDialogManager)
			{
				windowDialogManager = _gui.gameObject.AddComponent<kWindowDialogManager>();
			}

			windowExerciseExport = _gui.GetComponent<WindowExerciseExport>() as WindowExerciseExport;
			if (windowExerciseExport == null)
			{
				windowExerciseExport = _gui.gameObject.AddComponent<WindowExerciseExport>();
				// A newly added exercise export window starts disabled.
				windowExerciseExport.enabled = false;
			}

			windowManager = _gui.GetComponent<kWindowManager>() as kWindowManager;
			zoomBar = _gui.GetComponent<kZoomBar>() as kZoomBar;
		}

		// Log
		Transform _log = transform.Find("Log");
		if (_log)
		{
			log = _log.GetComponent<kLog>() as kLog;
			logProjectData = _log.GetComponent<kLogProjectData>() as kLogProjectData;
			logUsers = _log.GetComponent<kLogUsers>() as kLogUsers;
		}

		// Objects
		Transform _objects = transform.Find("Objects");
		if (_objects)
		{
			fpsClickArrow = _objects.GetComponent<kFpsClickArrow>() as kFpsClickArrow;
			loader = _objects.GetComponent<kLoader>() as kLoader;
			temporary = _objects.GetComponent<kTemporary>() as kTemporary;
			virtualJoystick = _objects.GetComponent<kVirtualJoystick>() as kVirtualJoystick;
		}

		// Static
		Transform _static = transform.Find("Static");
		if (_static)
		{
			constants = _static.GetComponent<kConstants>() as kConstants;
			globals = _static.GetComponent<kGlobals>() as kGlobals;
			logMessages = _static.GetComponent<kLogMessages>() as kLogMessages;
		}

		// System
		Transform _system = transform.Find("System");
		if (_system)
		{
			activityLogger = _system.GetComponent<kActivityLogger>() as kActivityLogger;
			if (activityLogger == null)
			{
				activityLogger = _system.gameObject.AddComponent<kActivityLogger>();
			}
			audioListener = _system.GetComponent<kAudioListener>() as kAudioListener;
			dragDrop = _system.GetComponent<kDragDrop>() as kDragDrop;
			events = _system.GetComponent<kEvents>() as kEvents;
			hacks = _system.GetComponent<kHacks>() as kHacks;
			imageDrop = _system.GetComponent<kImageDrop>() as kImageDrop;
			if (!imageDrop)
			{
				imageDrop = _system.gameObject.AddComponent<kImageDrop>();
			}

			input = _system.GetComponent<kInput>() as kInput;
			links = _system.GetComponent<kLinks>() as kLinks;
			if (!links)
			{
				links = _system.gameObject.AddComponent<kLinks>();
			}

			performance = _system.GetComponent<kPerformance>() as kPerformance;
			platform = _system.GetComponent<kPlatform>() as kPlatform;
			scenes = _system.GetComponent<kScenes>() as kScenes;
			screen = _system.GetComponent<kScreen>() as kScreen;
			screenshotTool = _system.GetComponent<kScreenshotTool>() as kScreenshotTool;
			if (!screenshotTool)
			{
				screenshotTool = _system.gameObject.AddComponent<kScreenshotTool>();
			}

			siteLock = _system.GetComponent<kSiteLock>() as kSiteLock;
			if (!siteLock)
			{
				siteLock = _system.gameObject.AddComponent<kSiteLock>();
			}

			textGame = _system.GetComponent<kTextGame>() as kTextGame;
			textManager = _system.GetComponent<kTextManager>() as kTextManager;
			textToSpeech = _system.GetComponent<kTextToSpeech>() as kTextToSpeech;
			if (!textToSpeech)
			{
				textToSpeech = _system.gameObject.AddComponent<kTextToSpeech>();
			}
		}

		// Utils
		Transform _utils = transform.Find("Utils");
		if (_utils)
		{
			converter = _utils.GetComponent<kConverter>() as kConverter;
			// A download manager found anywhere in the scene at Awake takes precedence over the
			// one on Utils.
			if (downloadManagerComponent == null)
			{
				downloadManager = _utils.GetComponent<kDownloadManager>() as kDownloadManager;
				if (!downloadManager)
				{
					downloadManager = _utils.gameObject.AddComponent<kDownloadManager>();
				}
			}
			else
			{
				downloadManager = downloadManagerComponent;
			}

			executeInEditMode = _utils.GetComponent<kExecuteInEditMode>() as kExecuteInEditMode;
			external = _utils.GetComponent<kExternal>() as kExternal;
			fps = _utils.GetComponent<kFps>() as kFps;
			html = _utils.GetComponent<kHTML>() as kHTML;
			json = _utils.GetComponent<kJson>() as kJson;

			jsonDataConverter = _utils.GetComponent<JsonDataConverter>() as JsonDataConverter;
			if (!jsonDataConverter)
			{
				jsonDataConverter = _utils.gameObject.AddComponent<JsonDataConverter>();
			}

			telriLiaJsonInspector = _utils.GetComponent<TelriLiaJsonInspector>() as TelriLiaJsonInspector;
			if (!telriLiaJsonInspector)
			{
				telriLiaJsonInspector = _utils.gameObject.AddComponent<TelriLiaJsonInspector>();
			}

			galvoDexSceneAccessManager = _utils.GetComponent<GalvoDexSceneAccessManager>() as GalvoDexSceneAccessManager;
			if (!galvoDexSceneAccessManager)
			{
				galvoDexSceneAccessManager = _utils.gameObject.AddComponent<GalvoDexSceneAccessManager>();
			}

			languageElementConnections = _utils.GetComponent<LanguageElementConnections>() as LanguageElementConnections;
			if (!languageElementConnections)
			{
				languageElementConnections = _utils.gameObject.AddComponent<LanguageElementConnections>();
			}

			systemInfo = _utils.GetComponent<kSystemInfo>() as kSystemInfo;
			if (!systemInfo)
			{
				systemInfo = _utils.gameObject.AddComponent<kSystemInfo>();
				// A newly added system info component starts disabled.
				systemInfo.enabled = false;
			}

			testMode = _utils.GetComponent<kTestMode>() as kTestMode;
			utils = _utils.GetComponent<kUtils>() as kUtils;
			xml = _utils.GetComponent<kXML>() as kXML;
		}

		// Draw tool
		if (Application.isPlaying)
		{
			// A failed prefab load or a missing kDrawTool leaves drawTool null; the exception is
			// swallowed.
			try
			{
				drawTool = (Instantiate(Resources.Load("Prefabs/Draw Tool/DrawTool", typeof(GameObject))) as GameObject).GetComponent<kDrawTool>() as kDrawTool;
			}
			catch (System.Exception)
			{
			}

			if (drawTool != null)
			{
				yield return new WaitForEndOfFrame();

				drawTool.SetBrushColor(Color.red);
				drawTool.UseScreenshot();
			}
		}
	}

	/// <summary>
	/// Creates all script references
	/// </summary>
	public virtual void CreateQuickReferences()
	{
		// ANAGLYPH
		k.anaglyph = anaglyph;
		k.animations = animations;
		k.activityLogger = activityLogger;
		// AUDIO LISTENER
		k.audioListener = audioListener;
		// CAMERA MANAGER
		k.cameraManager = cameraManager;
		// 360 PHONE CAMERA SENSOR
		k.cameraSensorInterface = cameraSensorInterface;
		// CONSTANTS
		k.constants = constants;
		// CONTRAST
		k.contrast = contrast;
		k.contrastBar = contrastBar;
		// CONTROL
		k.control = control;
		// CONTROL BAR
		k.controlBar = controlBar;
		// CONTROL BUTTONS
		k.controlButtons = controlButtons;
		// CONTROL ICONS
		k.controlIcons = controlIcons;
		// CONVERTER
		k.converter = converter;
		// DATA
		k.data = data;
		k.dataSource = dataSource;
		// TEST
		k.downloadManager = RenderPlayer.downloadManager;
		k.serviceData = serviceData;
		k.configData = configData;
		k.dbinitData = dbinitData;
		k.xmlData = xmlData;
		k.configData = configData;
		k.languageData = languageData;
		k.guiTextDataManager = guiTextDataManager;
		// DRAG DROP
		k.dragDrop = dragDrop;
		// DRAW TOOL
		k.drawTool = drawTool;
		// EVENTS
		k.events = events;
		// EXECUTE IN EDIT MODE
		k.executeInEditMode = executeInEditMode;
		// EXPORT PAGE
		k.exportPage = exportPage;
		// EXTERNAL
		k.external = external;
		// FPS
		k.fps = fps;
		k.fpsClickArrow = fpsClickArrow;
		// GLOBALS
		k.globals = globals;
		// GUI MANAGER
		k.guiManager = guiManager;
		// HACKS
		k.hacks = hacks;
		// HELP PAGE
		k.helpPage = helpPage;
		// HTML
		k.html = html;
		// IMAGE DROP
		k.imageDrop = imageDrop;
		// INFOS
		k.infos = infos;
		k.infoPage = infoPage;
		// INPUT
		k.input = input;
		// JSON
		k.json = json;
		k.jsonDataConverter = jsonDataConverter;
		// LANGUAGE ELEMENT CONNECTIONS
		k.languageElementConnections = languageElementConnections;
		// LINKS
		k.links = links;
		// LOADER
		k.loader = loader;
		// LOG
		k.log = log;
		k.logMessages = logMessages;
		k.logProjectData = logProjectData;
		k.logUsers = logUsers;
		// MENU BUTTON
		k.menuButton = menuButton;
		// MENU BUTTON BAR
		k.menuButtonBar = menuButtonBar;
		// TELRILIA JSON INSPECTOR
		k.telriLiaJsonInspector = telriLiaJsonInspector;
		// TELRILIA WEB SCENE ACCESS MANAGER
		k.galvoDexSceneAccessManager = galvoDexSceneAccessManager;
		// OBJECTS
		k.objects = objects;
		// PAGE MANAGER
		k.pageManager = pageManager;
		// PERFORMANCE
		k.performance = performance;
		// PLATFORM
		k.platform = platform;
		// POPUP MENU
		k.popupMenu = popupMenu;
		// RELATED PAGE
		k.relatedPage = relatedPage;
		// RENDER
		k.render = render;
		// SCENES
		k.scenes = scenes;
		// SCREEN
		k.screen = screen;
		// SCREENSHOT TOOL
		k.screenshotTool = screenshotTool;
		// SERVICE
		k.self = self;
		// SETTINGS PAGE
		k.settingsPage = settingsPage;
		// Both k.self and k.service refer to this instance.
		k.service = this;
		// SITE LOCK
		k.siteLock = siteLock;
		// SKIN MANAGER
		k.skinManager = skinManager;
		k.sounds = sounds;
		// SUBMENU
		k.submenu = submenu;
		// SYSTEM INFO
		k.systemInfo = systemInfo;
		// TEMPORARY
		k.temporary = temporary;
		// TEST MODE
		k.testMode = testMode;
		// TEXT TO SPEECH
		k.textToSpeech = textToSpeech;
		// TEXT GAME
		k.textGame = textGame;
		k.textGameWindow = textGameWindow;
		// TEXT HINT
		k.textHint = textHint;
		// TEXT MANAGER
		k.textManager = textManager;
		// THUMBNAIL
		k.thumbnail = thumbnail;
		// TOOL BAR
		k.toolBar = toolBar;
		// TOOL BUTTONS
		k.toolButtons = toolButtons;
		// UTILS
		k.utils = utils;
		// VERSION INFO
		k.versionInfo = versionInfo;
		// VIRTUAL JOYSTICK
		k.virtualJoystick = virtualJoystick;
		// VR
		k.vr = vr;
		// WATERMARK
		k.watermark = watermark;
		// WINDOW DIALOG MANAGER
		k.windowDialogManager = windowDialogManager;
		// WINDOW EXERCISE EXPORT
		k.windowExerciseExport = windowExerciseExport;
		// WINDOW MANAGER
		k.windowManager = windowManager;
		// XML
		k.xml = xml;
		// ZOOM
		k.zoom = zoom;
		k.zoomBar = zoomBar;
	}

	/// <summary>
	/// Creates all needed objects and their script references
	/// </summary>
	private void CreateObjects()
	{
		// TEMPORARY
		temporary.Create();

		// AUDIO LISTENER
		audioListener.Create();

		// FPS CLICK ARROW
		fpsClickArrow.Create();

		// VIRTUAL JOYSTICK
		virtualJoystick.Create();

		// Attach draw tool(s)
		k.temporary.Attach(k.drawTool.gameObject);
	}

	/// <summary>
	/// Do the rest of initialization process
	/// </summary>
	public virtual void DoInitialize()
	{
		// ----
		// Do platform dependend stuff in pre setup mode
		// ----
		initState = InitState.PreSetup;
		this.PreSetup();

		// ----
		// Check for scene generate-ability
		// No access response to server or forbidden access
		// The service should generate a single "full-screen" button that opens browser for forbidden access
		// Filled pieces: START_MODE
		// ----
		if (kGlobals.runsWithoutExternalData)
		{
			// Without external data the data source is switched off and the state jumps straight
			// to PostSetup, skipping data and text loading.
			dataSource.SetEnabled(false);
			initState = InitState.PostSetup;
			return;
		}

		// ----
		// Check for self project start and load data from database and/or xml file
		// ----
		if (!kGlobals.projectStarted)
		{
			// Return here: the state advances further only when the data source reports back, e.g.
			// through OnDataLoadError or OnDataLoadTimeout, which set Error.
			initState = InitState.Data;
			dataSource.Initialize();
			return;
		}

		// ----
		dataSource.SetEnabled(false);
		// A project already started earlier reuses loaded data, so loading is skipped and the
		// state goes straight to Texts.
		initState = InitState.Texts;
	}

	/// <summary>
	/// Gets loader camera index and loads loader if there is one available
	/// </summary>
	private void InitializeLoader()
	{
		loader.Create();

		// Save original camera
		originalCameraIndex = cameraManager.cameraIndex;
		// Stored so FadeOutLoaderCamera can switch back to it after loading;
		// OverrideOriginalCamera can replace it.
		originalCamera = cameraManager.GetCamera(cameraManager.cameraIndex);

		// Switch to active loader camera
		loaderCameraIndex = loader.GetCameraIndex();

		// A negative index means the loader supplies no camera, so the current camera stays
		// active.
		if (loaderCameraIndex > -1)
		{
			cameraManager.cameraIndex = loaderCameraIndex;
		}
	}

	/// <summary>
	/// Does scene contains anything old?
	/// </summary>
	private void CheckOldies()
	{
		if ((FindObjectsOfType(typeof(Text3D)).Length > 0) ||
			(FindObjectsOfType(typeof(Line)).Length > 0))
		{
			Debug.LogWarning(kLogMessages.WRN_OLD_TEXTS_FOUND);
		}

		if ((FindObjectsOfType(typeof(AnimationPlayer)).Length > 0) ||
			(FindObjectsOfType(typeof(AnimationPlayerList)).Length > 0) ||
			(FindObjectsOfType(typeof(SoundPlayer)).Length > 0) ||
			(FindObjectsOfType(typeof(SoundPlayerList)).Length > 0))
		{
			Debug.LogWarning(kLogMessages.WRN_OLD_PLAYERS_FOUND);
		}

		if ((FindObjectsOfType(typeof(CameraControl)).Length > 0) ||
			(FindObjectsOfType(typeof(ClickWalkArrow)).Length > 0))
		{
			Debug.LogWarning(kLogMessages.WRN_OLD_CAMERAS_FOUND);
		}
	}

	/// <summary>
	/// Sets up service depending on platform.
	/// </summary>
	private void PreSetup()
	{
		platform.PreSetupPlatforms();
	}

	/// <summary>
	/// Logs data on version info.
	/// </summary>
	private void LogVersionInfo()
	{
		kService.versionString = kService.ASSETS_NAME + "  " + kService.ASSETS_VERSION + "  [" + kService.ASSETS_DATE + "]";
		if (kService.ASSETS_NOTE.Trim() != "")
		{
			kService.versionString += (" (" + kService.ASSETS_NOTE + ")");
		}
		Debug.Log(kService.versionString, this);
	}

	/// <summary>
	/// Does test mode check.
	/// </summary>
	private void DoTestMode()
	{
		// Test mode toggles when exactly four touches each lie in one of the four corner squares,
		// each square 10% of the screen width on a side; at 1920 wide that is 192 by 192 pixels.
		if (Input.touchCount == 4)
		{
			var _correct = 0;
			for (var i = 0; i < Input.touchCount; ++i)
			{
				var _touch = Input.GetTouch(i);
				var _s = (int)(Screen.width * 0.1f);
				var _h = _s;
				var _r = new Rect(0, 0, _s, _h);

				if (!_r.Contains(_touch.position))
				{
					_r = new Rect(Screen.width - _s, 0, _s, _h);
					if (!_r.Contains(_touch.position))
					{
						_r = new Rect(0, Screen.height - _h, _s, _h);
						if (!_r.Contains(_touch.position))
						{
							_r = new Rect(Screen.width - _s, Screen.height - _h, _s, _h);
							if (!_r.Contains(_touch.position))
							{
								// Not in any corner, so this touch does not count toward the
								// required four.
								continue;
							}
						}
					}
				}
				_correct++;
			}

			if (_correct == 4)
			{
				// Only the Began phase of the fourth touch toggles, so holding the gesture does
				// not flip test mode every frame.
				var _touch = Input.GetTouch(3);
				if (_touch.phase == TouchPhase.Began)
				{
					testMode.enabled = !testMode.enabled;
				}
			}
		}
	}

	/// <summary>
	/// Actual application quitting process;s behaviour depends on quitAction variable and browser type.
	/// If quitAction is set to QuitDialoge or QuitDialogeAndEvent and out of browser (actual stand-alone app)
	/// a confirmation dialoge will be openend.
	/// If quitAction is set to QuitImmediatelly, scene is quit without asking or calling service events
	/// If quitAction is set to CallExternalApplicationQuitEvent, quicksave is executed, screen resolution is
	/// resetted and event is called.
	/// </summary>
	/// <returns></returns>
	public virtual IEnumerator ApplicationQuitRequest(ApplicationQuitEvent eventReference)
	{
		// On this player mode the configured quit action is overwritten permanently for this
		// instance.
		if (RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.TelriLia_Android)
		{
			quitAction = ServiceQuitAction.QuitImmediatelly;
		}
		switch (quitAction)
		{
			case ServiceQuitAction.QuitImmediatelly:
				this.DoApplicationQuit();
				break;

			case ServiceQuitAction.QuitDialoge:
			case ServiceQuitAction.QuitDialogeAndEvent:
				// Escape or a value of zero opens a dialog; only the dialog's Yes answer actually
				// quits, and other event values do nothing in these modes.
				if ((eventReference == ApplicationQuitEvent.EscapeKeyCode) ||	// -----> Esc button pushed
					(eventReference == 0))                                      // -----> Exit button pushed
				{
					// Scenes opened from the 3D menu offer returning to it, except the menu scene
					// itself.
					if (fromMenu3D && !kUtils.StringsEqual(k.data.GetSceneId(), "3dmenu"))
					{
						k.windowDialogManager.ShowBackToMenu3DWindowDialog();
					}
					else
					{
						k.windowDialogManager.ShowQuitWindowDialog();
					}
				}
				else if (eventReference == ApplicationQuitEvent.QuitDialogWindowYes)    // -----> Yes
				{
					this.DoApplicationQuit();
				}
				break;

			case ServiceQuitAction.ExternalApplicationQuitEvent:
				// ----
				// Reset full resolution
				// ----
				StartCoroutine(k.screen.ResetResolution());

				// ----
				// Wait for resolution change
				// ----
				if ((Screen.orientation == ScreenOrientation.Portrait) || (Screen.orientation == ScreenOrientation.PortraitUpsideDown))
				{
					if (k.screen.IsResolutionDivisorChanged())
					{
						// In portrait, the quit event waits for the resolution reset to finish
						// before notifying the host.
						yield return StartCoroutine(k.screen.WaitForScreenResolutionChange());
					}
				}

				// ----
				// Do external application quit event
				// ----
				k.events.DoExternalApplicationQuit(eventReference);
				break;
		}
	}

	public virtual void DoApplicationQuit()
	{
		// The render player is notified before quitting; without one the message is silently
		// skipped.
		SendMessageToRenderPlayer ("ClearBundleUrlHistory");
		k.screen.SwitchToFullScreen(false);
		Application.Quit();
	}

	/// <summary>
	/// Sends specific messages to TelriLia by communication mode or request for quickdata.
	/// </summary>
	public virtual void SendMsgToTelriLia()
	{
		if (telriLiaCommunicationMode == TelriLiaCommunicationMode.ExternalService)
		{
			k.service.SendDataMsgToTelriLia(k.telriLiaJsonInspector.GetParameters());
		}
		else if (k.service.telriLiaCommunicationMode == TelriLiaCommunicationMode.InternalService)
		{
			k.service.SendJsonMsgToTelriLia(k.telriLiaJsonInspector.GetJson());
		}
	}

	/// <summary>
	/// Sends communication message to TelriLia with specified data structure.
	/// </summary>
	/// <param name="datas">Datas.</param>
	public virtual void SendDataMsgToTelriLia(object[] datas)
	{
		if (datas != null && datas.Length > 0)
		{
			switch (telriLiaCommunicationMode)
			{
				case TelriLiaCommunicationMode.Off:
					break;
				case TelriLiaCommunicationMode.ExternalService:
					break;
				case TelriLiaCommunicationMode.InternalService:
					Debug.LogError("Rosszul van meghívva ezt a SendJsonMsgToTelriLia kezeli");
					break;
				default:
					return;
			}
		}
	}

	/// <summary>
	/// Sends communication message to TelriLia with specified json data.
	/// </summary>
	/// <param name="json">Json.</param>
	public virtual void SendJsonMsgToTelriLia(string json)
	{
		// The second comparison is covered by IsNullOrEmpty and adds no further condition.
		if (!string.IsNullOrEmpty(json) && json != "")
		{
			switch (telriLiaCommunicationMode)
			{
				case TelriLiaCommunicationMode.Off:
					break;
				case TelriLiaCommunicationMode.ExternalService:
					Debug.LogError("Rosszúl van meghívva ezt a SendDataMsgToTelriLia kezeli");
					break;
				case TelriLiaCommunicationMode.InternalService:
					k.events.DoSendJsonMsgToTelriLia(json);
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Parses service state data from dbinit, converts to byte array and encodes with Base64 algorithm
	/// </summary>
	public virtual void SendServiceStateToTelriLia(JsonData dbinit)
	{
		if ((dbinit != null) && (k.service.telriLiaCommunicationMode == TelriLiaCommunicationMode.InternalService))
		{
			// Service state is serialized to JSON, encoded as UTF-8 and then Base64; nothing is
			// sent unless the mode is InternalService and dbinit is non-null.
			var _bytes = Encoding.UTF8.GetBytes(JsonMapper.ToJson(k.jsonDataConverter.ParseServiceStateIntoTelriLiaJson(kData.service, dbinit, false)));
			var _base64 = Convert.ToBase64String(_bytes);
			Debug.Log("************************************************\n" + _base64 + "\n************************************************");

			// The Base64 text is substituted for the JSON placeholder; Base64 contains no quotes,
			// so the resulting message stays valid JSON.
			var _base64message = "{\"OnUpdateState\":{\"state\":\"JSON\"}}".Replace("JSON", _base64);
			k.events.DoSendJsonMsgToTelriLia(_base64message);
		}
	}

	/// <summary>
	/// Callback for data loaded event...
	/// </summary>
	/// <param name="_params"></param>
	public virtual void OnDataLoaded(object[] _params)
	{
		Debug.Log(kLogMessages.LOG_DATA_LOAD_SUCCESS, this);
	}

	/// <summary>
	/// Callback for experience load error,
	/// Fallbacks to external app, closes enviroment
	/// </summary>
	/// <param name="_params">_params.</param>
	public virtual void OnDataLoadError(object[] _params)
	{
		initState = InitState.Error;
		kGlobals.sceneStartedWithErrors = true;
	}

	/// <summary>
	/// Callback for data load timeout...
	/// </summary>
	/// <param name="_params"></param>
	public virtual void OnDataLoadTimeout(object[] _params)
	{
		initState = InitState.Error;
		kGlobals.sceneStartedWithErrors = true;
	}

	/// <summary>
	/// Disable loader camera fading texture...
	/// </summary>
	/// <param name="_params"></param>
	public virtual void OnCameraFadedOut(object[] _params)
	{
		// _params[0] is expected to be the camera that faded; a null or missing entry is not
		// checked before the lookup.
		var _index = cameraManager.GetCameraIndex(_params[0] as kCameraControl);

		if ((_index > -1) && (_index == this.loaderCameraIndex) && loader.Exists())
		{
			var _loaderObject = loader.GetObject();
			if (_loaderObject)
			{
				var _guiTexture = _loaderObject.GetComponentInChildren<GUITexture>() as GUITexture;
				if (_guiTexture)
				{
					_guiTexture.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Waits for loader camera to change...
	/// </summary>
	/// <param name="_params"></param>
	public virtual IEnumerator OnCameraChanged(object[] _params)
	{
		var _index = cameraManager.GetCameraIndex(_params[0] as kCameraControl);
		// Only the loader camera's change triggers cleanup and the ready event; other camera
		// changes are ignored.
		if ((_index > -1) && (_index == this.loaderCameraIndex) && loader.Exists())
		{
			loader.DestroyObjects();
			if (!kGlobals.sceneStartedWithErrors)
			{
				if (!kGlobals.projectStarted)
				{
					control.DelayedSetup();
				}

				// Short wait before showing the watermark, only in full screen.
				yield return new WaitForSeconds(0.1f);
				if (kGlobals.fullScreen)
				{
					watermark.Show();
				}
			}
			// Called even after errors, but DoReady itself does nothing when the scene started
			// with errors.
			this.DoReady();
		}
	}

	/// <summary>
	/// Fires up ready event
	/// </summary>
	protected virtual void DoReady()
	{
		if (!kGlobals.sceneStartedWithErrors)
		{
			if (!kGlobals.projectStarted)
			{
				// Runs only once per session: projectStarted stays true, so later scenes skip
				// ready and scene-change events here.
				kGlobals.sceneStarted = true;
				kGlobals.projectStarted = true;

				// For external use
				events.DoReady();

				// Scene change event
				if (kGlobals.projectStarted)
				{
					// Reports the previous and current build index, then records the current one
					// for the next change.
					events.DoSceneChanged(kGlobals.lastSceneIndex, SceneManager.GetActiveScene().buildIndex);
					kGlobals.lastSceneIndex = SceneManager.GetActiveScene().buildIndex;
				}
			}
		}
	}

	/// <summary>
	/// Adds a method to the function queue of things that should be invoked by update.
	/// </summary>
	/// <param name="func">Function.</param>
	public virtual void AddFunctionQueue(System.Action func)
	{
		// Appends by copying the array, so each add is O(n); queued actions run one per frame in
		// insertion order.
		functionQueue = functionQueue.Concat(new System.Action[] { func }).ToArray();
	}

	/// <summary>
	/// Updates the function queue.
	/// </summary>
	protected virtual void UpdateFunctionQueue()
	{
		int i = 0;

		if (functionQueue.Length > 0)
		{
			remainingFunctions = new System.Action[0];
			// Only the head runs this frame. The rest are copied into a fresh array, so actions
			// added while the head is running are lost when functionQueue is overwritten below.
			functionQueue[0].Invoke();

			if (functionQueue.Length > 1)
			{
				for (i = 1; i < functionQueue.Length; ++i)
				{
					remainingFunctions = remainingFunctions.Concat(new System.Action[] { functionQueue[i] }).ToArray();
				}
			}
			functionQueue = remainingFunctions;
		}
	}

	/// <summary>
	/// Ends the initialization. This method extends base::EndInitialization() and adds additional steps for whole services and loader fadeout.
	/// </summary>
	protected override void EndInitialization()
	{
		// Set before queuing setup steps so Update stops polling the process list on the next
		// frame.
		initState = InitState.Done;

		// Additional including the controls to start the rest of the application
		AddFunctionQueue(k.control.SetupStartButton);

		// Setup services start properties
		AddFunctionQueue(k.control.SetupFromService);
		AddFunctionQueue(k.control.SetupFromDbinit);
		AddFunctionQueue(k.control.SetupMisc);

		// Setup platform specific
		platform.PostSetupPlatforms();

		// Base method
		base.EndInitialization();

		// Enables opening 3d message in info if exists
		k.events.DoOpen3DMessage(kJson.JsonToString(kData.dbinit["id"]));
	}

	/// <summary>
	/// Event: OnApplicationQuit
	/// </summary>
	public virtual void OnApplicationQuit()
	{
		// Unmute runs only when a nonzero original volume is stored.
		if (k.audioListener.GetOriginalVolume() > 0)  //! If the volume is muted while quit
		{
			k.audioListener.Unmute();
		}
		SendServiceStateToTelriLia(kData.dbinit);

		// Finish all sound related actions on quit
		if (audioListener.GetListener())
		{
			// Silences audio after the state has been sent, so quit does not cut off the message.
			AudioListener.volume = 0;
		}
	}

	/// <summary>
	/// Event: OnDestroy
	/// </summary>
	void OnDestroy()
	{
		// Restores normal time in case the service is destroyed while time is frozen, since
		// timeScale is global.
		Time.timeScale = 1;
	}
}
