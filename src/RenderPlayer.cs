/*
 * Loads, runs and tears down downloadable 3D scene bundles from one persistent MonoBehaviour, and
 * handles quit, focus and navigation events around them. Awake registers the static instance and
 * helper objects. Loads start in LoadBundle, OnExecuteRelated or the 3D menu; when a loader is
 * present they fade it out and queue a pendingMessage, which OnCameraChanged replays once the
 * loader camera is active. The queued call passes a JSON description to LoadBundleFromTelriLia, or
 * in development to LoadFromTestServer. A successful load ends in EndSuccessfullBundleLoadProcess,
 * which updates history, layers dbinit overrides, prepares the data source and starts service
 * initialization behind a delay step, while DoClearRunningScene destroys bundles and unkept root
 * objects before each new load.
 */
using System.IO;
using UnityEngine;
using System;  // For Base64 decoding
using System.Linq;  // For Concat()
using System.Globalization;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public partial class RenderPlayer : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    [HideInInspector]
    public string versionID = "";
    public string scriptVersion = "";
    public string versionNumberPrefix = "";
    public string versionNumber = "";
    public string buildNumber = "";
    /// <summary>
    /// Error id shown at startup when loadFailedTestOn is set, so the failure screen can be
    /// exercised without a real failed download.
    /// </summary>
    public string loadFailedTestErrorId = "errorUnknown";

    /// <summary>
    /// Category path and id of the 3D menu scene: DoExternalExecuteMenu3D joins the two categories
    /// as the related category, and the project id is compared with mainBundleName and
    /// previousProjectID to decide menu returns.
    /// </summary>
    public string menu3DMainCategory = "MOZ";
    public string menu3DSubCategory = "tool";
    public string menu3DProjectID = "3dmenu";
    public string foldgombProjectID = "foldgomb";
    public string toolCategoryIDPart = "tool";
    /// <summary>
    /// IsBundleTool treats a sub-category as a tool when it is listed here or when its lower-cased
    /// form contains toolCategoryIDPart.
    /// </summary>
    public string[] toolCategoryIDs = new string[] {"tool", "msTools"};
    /// <summary>
    /// Id of the scene that ran before the current one; EndSuccessfullBundleLoadProcess copies the
    /// old mainBundleName here, and the menu return in OnExternalApplicationQuit and the starterId
    /// override both read it.
    /// </summary>
    private string previousProjectID = "";

    /// <summary>
    /// Main and sub category taken from the bundle URL by SetCurrentCategories; passed to the
    /// loader UI and read by IsBundleTool.
    /// </summary>
    private string currentMainCategory = "";
    private string currentSubCategory = "";

    /// <summary>
    /// Awake fills renderPlayer, devGUI and downloadManager; offlineBundleManager, loadingProgress
    /// and projectFilter are not assigned here, yet Start, Prepare3DLoading and DoClearRunningScene
    /// dereference them, so they must be set before those run.
    /// </summary>
    public static RenderPlayer renderPlayer;
    public static RenderPlayerDevGUI devGUI;
    public static RenderPlayerOfflineBundleManager offlineBundleManager;
    public static RenderPlayerLoadingProgress loadingProgress;
    public static RenderPlayerProjectFilter projectFilter;
    public static RenderPlayerAssetBundleLoader assetBundleLoader;
    // System settings:
    [HideInInspector]
    public RenderPlayerMode playerMode;
    [Space(10)]
    public ServiceStartAction startAction = ServiceStartAction.Wait;
    public ServiceQuitAction quitAction = ServiceQuitAction.ExternalApplicationQuitEvent;
    public TelriLiaCommunicationMode telriLiaCommunicationMode = TelriLiaCommunicationMode.InternalService;
    public RuntimePlatform[] externalDataAccessModes = new RuntimePlatform [] {};
    [Space(10)]
    public bool useBundleCaching = true;
    public int bundleCacheSizeInMB = 150;
    public bool useGUIServerLoader = false;
	public bool ignoreStartupHelp = false;
	public bool loadFailedTestOn = false;
    /// <summary>
    /// Gates every WriteLog call; direct RenderSharp.Debug.Log calls are logged regardless.
    /// </summary>
    public bool debugMessages = false;
    public bool debugJsonConversion = false;
    public int galvoDexStandAloneResWidth = 980;
    public int galvoDexStandAloneResHeight = 610;
    [Space(10)]
	public bool returnToMenu3D = false;
    /// <summary>
    /// Set after each load when the scene is a tool; Update keeps calling TurnOffIconsInMenu3D
    /// every frame until control reports its externals, which clears it.
    /// </summary>
    private bool needMenu3DIconHack = false;
    [Space(10)]
    public bool forceGalvoDexStandAloneOpenResolution = false;
    // System settings END
    private bool guiServerLoaderEnabled = false;

    /// <summary>
    /// Last error id chosen by SetBundleLoadFailedErrorId; a later error text matching none of the
    /// known patterns leaves the previous value in place.
    /// </summary>
    private string bundleLoadFailedErrorId;

    public TextAsset serviceJson;
    [Space(10)]
    public TextAsset[] dbInitOverrides = new TextAsset[] {};
    [Space(10)]
    public GameObject startupHelpPrefab;
    /// <summary>
    /// Bundle ids for which the startup help prefab is never instantiated.
    /// </summary>
    private string[] startupHelpExclusions = new string[] { "christmas_2017" };
    public string galvoDexFreeViewCanvasResourcePath = "RenderPlayer/Prefabs/galvoDexFreeViewCanvas";
    public GalvoDexFreeViewManager galvoDexFreeViewCanvas;
    public VirtualCameraMenu virtualCameraMenu;
    public RenderPlayerBundleLoadFailed bundleLoadFailedDisplay;
    public RenderPlayerExternalCommunication externalCommunication;
    public RenderPlayerSelfUpdater selfUpdater;
    public InternalData internalDataService;

    /// <summary>
    /// Root objects that DoClearRunningScene keeps; every other root GameObject, this player's own
    /// root included unless listed, is destroyed on each clear.
    /// </summary>
    public GameObject[] keepTheseObjects = new GameObject[] { };
    public static kDownloadManager downloadManager;
    public static kSkinManager skinManager { get { return k.skinManager; } }
    public static kControlButtons controlButtons { get { return k.controlButtons; } }
    private kDrawTool drawToolLoader = null;
    public AssetBundleContainer[] customBundleLoading = new AssetBundleContainer[0];
    private bool kioskMode = false;
    private bool hijacked = false;
    private bool kidsMode = false;
    /// <summary>
    /// Every bundle wrapper added since the last clear; narration lookups and version or timestamp
    /// queries search it, and DoClearRunningScene empties it.
    /// </summary>
    private RenderPlayerBundleWWW[] bundles = new RenderPlayerBundleWWW[0];

    private GameObject bundleGameObject;
    private RenderPlayerBundleWWW mainBundle;

    /// <summary>
    /// Bundle file extension and platform sub-folder used in every bundle URL; Awake sets them to
    /// .a3d and /android regardless of platform.
    /// </summary>
    private string platformSpecificBundleExtension = "";
    [HideInInspector]
    public string platformDir = "";

    /// <summary>
    /// Id of the scene currently running; used to build narration bundle names and to decide
    /// returns to the 3D menu.
    /// </summary>
    string mainBundleName = "";

    /// <summary>
    /// Language whose narration is loaded; emptied on every clear so NarrationLoadHandler loads
    /// narration again once kGlobals.languageId differs from it.
    /// </summary>
    string currentLang = "";
    [HideInInspector]
    public bool loadingInProgress = false;
    [HideInInspector]
    public bool bundleRun = false;
    [HideInInspector]
    public SceneStateManager sceneStateManager;
    public ActivityLogManager activityLogManager;

    /// <summary>
    /// When set, LoadBundleFromTelriLia forces the development base URLs and rewrites the bundle
    /// host to the development host.
    /// </summary>
    public bool useDevBaseUrl;
    public CameraFadeImageManager cameraFadeImageManager;

    /// <summary>
    /// realtimeSinceStartup of the last open-timestamp check that found no change; see
    /// OpenTimeStampChangedHandle.
    /// </summary>
    float galvoDexMultiAppTestDelta = 0;

    /// <summary>
    /// Session values taken from the load JSON. lastSession is the session id stored when startup
    /// help was last shown, and hasSceneState records whether the JSON carried saved state; without
    /// it the host is asked for state after loading.
    /// </summary>
    string loginToken;
    string mwid;
    string sessionID;
    string specialAccountUsername;
    string lastSession;
    bool hasSceneState;

    /// <summary>
    /// Frame countdown for a deferred clear: -1 means none pending, 0 clears on the next Update,
    /// and a positive value drops by one per frame.
    /// </summary>
    private int clearRunningScene = -1;
    bool lastFocused = true;

    private float timeScale = 1f;
    private float fixedDeltaTime = 0.02f;

    private Camera[] allActiveCameras = new Camera[0];

    [HideInInspector]
    public string directory = "";

    [Space(10)]
    public string galvoDexOpenUrl = "";
    public string galvoDexOpenUrlLangTemplate = "";
    public bool useLanguageTemplate = true;
    public float galvoDexMultiAppTestInSeconds = 1.0f;
    /// <summary>
    /// Visited bundle URLs, each optionally followed by '#' and base64 JSON naming the button to
    /// restore; bundleUrlHistoryId indexes the current entry.
    /// </summary>
    public string[] bundleUrlHistory = new string[]{};

    /// <summary>
    /// Tick string written to PlayerPrefs at startup; a different stored value later means the key
    /// was overwritten.
    /// </summary>
    string openTimeStamp = "";
    string bundleUrl = "";
    string onlineBundleUrl = "";
    /// <summary>
    /// Query suffix added to bundle downloads; every session setter resets it, and telrilia_query
    /// extends it.
    /// </summary>
    string urlSessionPostFix = "";
    private string APP_OPEN_TIMESTAMP = "RENDERPLAYER_APPLICATION_OPEN_TIMESTAMP";

    [HideInInspector]
    public string FILE_PREFIX = "file://";  // Android based file browsing

    /// <summary>
    /// Sub-folder holding platform bundles below bundleUrl; local file loads set it to empty when
    /// no such folder exists.
    /// </summary>
    private string bundleDir = "/bundle_s";
    /// <summary>
    /// Last JSON passed to LoadBundleFromTelriLia; ReloadScene replays it.
    /// </summary>
    private string lastTelriLiaJson = "";

    [HideInInspector]
    public bool ignoreCachedBundleLoading = false;
    [HideInInspector]
    public bool localDriveModeOn;
    [HideInInspector]
    public string localDriveModePath;
    [HideInInspector]
    public bool offlineModeOn = false;

    private string lastBundleUrl = "";
    /// <summary>
    /// Placeholder init step that AddServiceInitDelayDummy inserts before dbinit initialization and
    /// EndServiceInitDelay finishes.
    /// </summary>
    private RenderPlayerServiceInitializationDelay serviceDelay = null;
    /// <summary>
    /// Deferred call (method name and parameters) stored while the loader fades out;
    /// OnCameraChanged sends it once the loader camera becomes active, then drops it.
    /// </summary>
    private GameObjectReSendMessageStruct pendingMessage = null;
    /// <summary>
    /// Set when LoadBundleFromTelriLia has already displayed a failure, so its final generic error
    /// check does not show a second one.
    /// </summary>
    private bool hasErrorId = false;
    /// <summary>
    /// Allows one automatic reload with stored proxy credentials; SetRenderPlayerProxySettings
    /// resets it when new credentials arrive.
    /// </summary>
    private bool proxyRetryDone = false;

    /// <summary>
    /// goingBackInHistory tells UpdateBundleUrlHistory that the load came from LoadPreviousBundle,
    /// so it moves the index back instead of adding an entry.
    /// </summary>
    private int bundleUrlHistoryId = 0;
    private bool goingBackInHistory = false;
    /// <summary>
    /// Language and fallback language from the load JSON globals; langId also selects the error
    /// screen text.
    /// </summary>
    private string langId = "";
    private string fallbackLangId = "";

    /// <summary>
    /// Cleared for URLs that GalvoDexSceneAccessManager excludes; GetUsingGalvodexApi also requires
    /// a mode outside development and TelriLia.
    /// </summary>
    private bool useGalvodexApi = true;

    /// <summary>
    /// Set when dbinit.txt can't be downloaded; IsExternalDataMode returns its negation, and every
    /// clear resets it so the next load probes again.
    /// </summary>
    private bool forceInternalDataMode = false;

    /// <summary>
    /// Base URLs from the load JSON or the development settings; when non-empty they take
    /// precedence in GetBaseUrl and GetAuthBaseUrl.
    /// </summary>
    private string baseUrlFromParams = "";
	private string authBaseUrlFromParams = "";

    /// <summary>
    /// Id of the scene being loaded, the last path segment of the bundle URL; emptied on every
    /// clear.
    /// </summary>
    private string sceneId = "";

    /// <summary>
    /// Cleared when the initialization API request of a load fails.
    /// </summary>
    private bool hasGalvodex = true;

    /// <summary>
    /// False when a scene was started from the visible free-view canvas inside the app; decides
    /// whether cancelling returns to the canvas or quits, and the origin reported to the API.
    /// </summary>
    private bool isExternalOpen = true;

    public virtual bool GetUsingGalvodexApi()
    {
        return useGalvodexApi && !IsInModeGroup(RenderPlayerModeGroups.Development) && !GetTelriliaMode();
    }
    
    public virtual bool GetKioskMode()
    {
        return kioskMode;
    }

    public virtual void SetKioskMode(bool _kioskMode)
    {
        kioskMode = _kioskMode;
    }

    public virtual bool GetKidsMode()
    {
        return kidsMode;
    }

    public virtual void SetKidsMode(bool _kidsMode)
    {
        kidsMode = _kidsMode;
    }

    public virtual bool HasGalvodex()
    {
        return hasGalvodex;
    }

    public string GetLanguageID()
    {
        return langId;
    }

    /// <summary>
    /// Runs only in internal data mode: downloads a public web page and, on any error, switches to
    /// offline mode for the rest of the run and clears devGUI.levelUpdated.
    /// </summary>
    public virtual IEnumerator TestInternet()
    {
        if (!IsExternalDataMode()) 
        {  
            DownloadStruct testDown = downloadManager.CreateDownload("http://www.google.com");
            yield return StartCoroutine(testDown.WaitForDownload());
            if(!string.IsNullOrEmpty(testDown.error)) {   
                WriteLog("Nincs internet elérés offline mód, online módhoz újra kell indítani a programot!");
                offlineModeOn = true;
                devGUI.levelUpdated = false;
            }
        }
    }

    /// <summary>
    /// Works only in play mode. The static instance and helpers are set first because the coroutine
    /// started next, and later calls, use them; that coroutine waits one second and then checks
    /// whether an Android GalvoDex player was opened without a scene.
    /// </summary>
    public virtual void Awake()
    {
        if (Application.isPlaying)
        {
            activityLogManager = gameObject.GetComponent<ActivityLogManager>();
            if(activityLogManager == null)
            {
                activityLogManager = gameObject.AddComponent<ActivityLogManager>();
            }
                
            renderPlayer = this;
            devGUI = FindObjectOfType<RenderPlayerDevGUI>();
            downloadManager = FindObjectOfType<kDownloadManager>();

            StartCoroutine(GalvodexAndroidNoRunningReturnToWebsite(true));

            if(sceneStateManager == null)
            {
                GameObject sceneStateManagerObj = new GameObject("sceneStateManager");
                sceneStateManagerObj.transform.parent = transform;
                sceneStateManager = sceneStateManagerObj.AddComponent<SceneStateManager>();
            }
            
            UpdateOpenTimeStamp();

            // The draw tool prefab is optional: if it can't be loaded or lacks kDrawTool, the
            // exception is swallowed and drawToolLoader stays null, which every later use checks.
            try
            {
                GameObject drawToolObj = (GameObject)Instantiate(Resources.Load("Prefabs/Draw Tool/DrawToolLoader", typeof(GameObject)));
                drawToolLoader = drawToolObj.GetComponent<kDrawTool>();
                drawToolLoader.transform.parent = transform;
            }
            catch (Exception)
            {
            }

            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // Configuration can switch caching off here; local file and app-group URLs switch it
            // off again for their own loads.
            ignoreCachedBundleLoading = !useBundleCaching;

            // persistentDataPath without trailing slashes, so later code can join paths with '/'.
            localDriveModePath = Application.persistentDataPath;
            localDriveModePath = localDriveModePath.TrimEnd(new char[] { '/' });
            WriteLog("VERSION: " + versionID);
            WriteLog("localDriveModePath: " + localDriveModePath);

            platformSpecificBundleExtension = ".a3d";
            platformDir = "/android";

            devGUI.developmentBundleBaseUrl = devGUI.developmentBundleBaseUrlReleaseMode;

            externalCommunication.SetDevelopmentBundleBaseUrl(devGUI.developmentBundleBaseUrl);

            // Failure-screen test mode: external communication and the GUI loader are switched off
            // and the configured error is shown at once.
            if (loadFailedTestOn)
            {
                externalCommunication.enabled = false;
                useGUIServerLoader = false;
                BundleLoadFailedDisplay(true, loadFailedTestErrorId);
            }
        }
    }

    public virtual void Start()
    {
        if (Application.isPlaying)
        {
            guiServerLoaderEnabled = useGUIServerLoader;
            offlineBundleManager.LoadOfflineBundleList();

            if (useGUIServerLoader)
            {
                GetComponent<Camera>().enabled = true;
            }

            // Development modes may load over plain http, so secure-protocol forcing is switched
            // off; LoadBundleFromTelriLia sets it again on each load from the ns key.
            if (IsInModeGroup(RenderPlayerModeGroups.Development) && downloadManager != null)
            {
                downloadManager.SetSecureProtocolForcing(false);
            }
        }
    }

    /// <summary>
    /// Tells the host application that the player exits, stores standalone resolution prefs, clears
    /// the scene and deletes downloaded files.
    /// </summary>
    public virtual void OnApplicationQuit()
    {
        if (externalCommunication)
        {
            externalCommunication.OnSendJsonMsgToTelriLia(new string[] { "{\"OnUnityExit\":{}}" });
        }
        SetResolutionSettingsBeforeClose();
        ClearRunningScene();
        if (downloadManager)
        {
            downloadManager.DeleteDownloadedFiles();
        }
    }

    // Format: {e: ApplicationQuitEvent}
    public virtual IEnumerator OnExternalApplicationQuit(object[] _params)
    {
        // Expects an ApplicationQuitEvent as the first parameter; a null or empty array only logs
        // a warning. In mobile GalvoDex modes, externally opened apps ask on the quit button and
        // quit on Escape or dialog yes, while in-app scenes reset to portrait and return to the
        // free-view canvas. Other modes except TelriLia_Windows clear the scene or go back to the
        // 3D menu.
        if(_params != null && _params.Length > 0)
        {
            ApplicationQuitEvent eventReference = (ApplicationQuitEvent)_params[0];
            if (playerMode == RenderPlayerMode.GalvoDex_Ios || playerMode == RenderPlayerMode.GalvoDex_Android || playerMode == RenderPlayerMode.GalvoDex_Android_Chinese)
            {
                if (externalCommunication.WasExternalOpening())
                {
                    if (eventReference == ApplicationQuitEvent.QuitButton)
                    {
                        if (k.windowDialogManager)
                        {
                            k.windowDialogManager.ShowQuitWindowDialog();
                        } 
                    }
                    else if (eventReference == ApplicationQuitEvent.EscapeKeyCode || eventReference == ApplicationQuitEvent.QuitDialogWindowYes)
                    {
                        Application.Quit();
                    }
                }
                else
                {
                    if (eventReference == ApplicationQuitEvent.QuitButton || eventReference == ApplicationQuitEvent.EscapeKeyCode)
                    {
                        // Portrait is requested and one frame awaited, so kScreen.SetResolution
                        // runs after the orientation change has had a frame to apply.
                        Screen.orientation = ScreenOrientation.Portrait;
                        yield return new WaitForEndOfFrame();

                        FindObjectOfType<kScreen>().SetResolution();
                    }
                }

                ClearRunningScene();
                if (galvoDexFreeViewCanvas != null)
                {
                    galvoDexFreeViewCanvas.gameObject.SetActive(true);
                    galvoDexFreeViewCanvas.GetComponent<GalvoDexFreeViewManager>().OnExit3D();
                }
                SetVirtualCameraMenuVisible(false);
            } 
			else if (playerMode != RenderPlayerMode.TelriLia_Windows)
			{
				if (returnToMenu3D)
				{
					// Reopens the menu when the running scene was opened from it; otherwise the
					// chain is forgotten. Example: previousProjectID 3dmenu with mainBundleName
					// sceneX reopens the menu, while quitting the menu itself resets the
					// development menu and clears the scene.
					if (mainBundleName != menu3DProjectID && previousProjectID == menu3DProjectID)
					{
						OnExternalExecuteMenu3D(new object[] {});
					}
					else
					{
						if (mainBundleName == menu3DProjectID)
						{
							devGUI.SetDevelopmentMenuToMain();
							kService.fromMenu3D = false;
						}
						previousProjectID = "";
						mainBundleName = "";
						ClearRunningScene();
					}
				}
				else
				{
					ClearRunningScene();
				}
			}
        }
        else
        {
            RenderSharp.Debug.Log("FIGYELEM: OnExternalApplicationQuit(eventReference : ApplicationQuitEvent) helytelen paraméterezés");
        }
    }

    /// <summary>
    /// Returns from a scene to the in-app free-view canvas: portrait and resolution are reset after
    /// one frame, the scene is cleared and the canvas shown. A first visit initializes the canvas
    /// language with the parameters, later visits pass them to OnQuitFromScene;
    /// galvoDexFreeViewCanvas must already exist.
    /// </summary>
    public virtual IEnumerator OnQuitToApp(object[] _params)
    {
        Screen.orientation = ScreenOrientation.Portrait;
        yield return new WaitForEndOfFrame();
        FindObjectOfType<kScreen>().SetResolution();

        ClearRunningScene();
        SetVirtualCameraMenuVisible(false);
        galvoDexFreeViewCanvas.gameObject.SetActive(true);
        if(GameObject.Find("FakeUnityLoading"))
        {
            Destroy(GameObject.Find("FakeUnityLoading"), 3f);
        }

        if(!galvoDexFreeViewCanvas.initialized)
        {
            StartCoroutine(galvoDexFreeViewCanvas.InitLangAndDoAction(GetPreferableLanguage(), _params, true));
        }
        else
        {
            StartCoroutine(galvoDexFreeViewCanvas.OnQuitFromScene(_params));
        }
    }

    /// <summary>
    /// Fade-then-resend pattern: with a loader present, its fade starts and DoExecuteRelated is
    /// queued in pendingMessage until OnCameraChanged sees the loader camera; without one it starts
    /// at once. rS.category needs a '/', such as MOZ/tool, because both parts are indexed.
    /// </summary>
    public virtual void OnExecuteRelated(object[] _params)
    {
        RelatedStruct rS = (RelatedStruct)_params[0];
        LoaderObjectManager loaderObjectManager = FindObjectOfType<LoaderObjectManager>();

        if (loaderObjectManager)
        {
            string[] current = rS.category.Split(new char[] { '/' });
            loaderObjectManager.DoFadeOut(current[0], current[1], rS.id);
            pendingMessage = new GameObjectReSendMessageStruct("DoExecuteRelated", _params);
        }
        else
        {
            StartCoroutine(DoExecuteRelated(_params));
        }
    }

    /// <summary>
    /// Loads a related scene from a RelatedStruct and an optional init button id. Development modes
    /// load from the test server under category/; other modes build a load JSON from the current
    /// service and dbinit state and pass it to LoadBundleFromTelriLia.
    /// </summary>
    public virtual IEnumerator DoExecuteRelated(object[] _params)
    {
        yield return new WaitForEndOfFrame();

        RelatedStruct rS = (RelatedStruct)_params[0];
        string bundleID = "";
        if (_params.Length > 1)
        {
            bundleID = Convert.ToString(_params[1]);
        }

        if (IsInModeGroup(RenderPlayerModeGroups.Development))
        {
            directory = rS.category + "/";
            StartCoroutine(LoadFromTestServer(rS.id));
        }
        else
        {
            string relatedImgAddress = "";
            // The related address comes from dbinit settings first, then service settings, and is
            // prefixed with the data source base URL when it has no protocol.
            if (kJson.JsonContainsKey(kData.dbinit, "settings/relatedImgAddress"))
            {
                relatedImgAddress = kJson.JsonToString(kData.dbinit["settings"]["relatedImgAddress"]);
            }
            else if (kJson.JsonContainsKey(kData.service, "settings/relatedImgAddress"))
            {
                relatedImgAddress = kJson.JsonToString(kData.service["settings"]["relatedImgAddress"]);
            }
            string baseURL = k.dataSource.GetBaseUrl();
            if (!kUtils.HasProtocol(relatedImgAddress))
            {
                relatedImgAddress = baseURL + relatedImgAddress;
            }

            // When the running bundle came from the development base URL, related scenes are
            // loaded from there too.
            if(bundleUrl.StartsWith(devGUI.developmentBundleBaseUrl))
            {
                relatedImgAddress = devGUI.developmentBundleBaseUrl.TrimEnd(new char[] { '/' });
            }

            JsonData data = k.jsonDataConverter.ParseServiceStateIntoTelriLiaJson(kData.service, kData.dbinit, false, false);

            // Without an init button id the restored button is removed, so the scene starts at its
            // default.
            if (kUtils.StringEmpty(bundleID))
            {
                k.jsonDataConverter.RemoveInitButtonFromValdatroJson(data);
            }
            else
            {
                k.jsonDataConverter.SetInitButton(data, bundleID);
            }

            string json = LitJson.JsonMapper.ToJson(data);

            // The bundle URL is spliced in by dropping the serialized object's opening brace: with
            // category MOZ/tool and id sceneX, {"globals":{...}} becomes
            // {"bundleUrl":"<address>/MOZ/tool/sceneX","globals":{...}}.
            json = "{\"bundleUrl\":\"" + relatedImgAddress + "/" + rS.category + "/" + rS.id + "\"," + json.Substring(1, json.Length - 1);

            RenderSharp.Debug.Log(json);
            StartCoroutine(LoadBundleFromTelriLia(json));
        }

        devGUI.levelUpdated = false;
    }

    /// <summary>
    /// Outside TelriLia, when the scene access manager uses the API, the request goes through its
    /// RequestOpenBundle coroutine; otherwise LoadBundle runs directly.
    /// </summary>
    public virtual void CheckAccessAndLoadBundle(object[] _params)
    {
        if(!kGlobals.telrilia && k.galvoDexSceneAccessManager.GetUsingGalvodexApi())
        {
            StartCoroutine(k.galvoDexSceneAccessManager.RequestOpenBundle(_params));
        }
        else
        {
            LoadBundle(_params);
        }
    }

    /// <summary>
    /// Parameters: full category URL, scene id and base64 user data. With a loader, main and sub
    /// category are the two segments before the one equal to the scene id, e.g. .../MOZ/tool/sceneX
    /// gives MOZ and tool; a match at index 0 or 1 leaves both empty. The same parameters are then
    /// replayed to DoLoadBundle after the fade.
    /// </summary>
    public virtual void LoadBundle(object[] _params)
    {
        string causedCatId = Convert.ToString(_params[0]);
        string openSceneId = Convert.ToString(_params[1]);

        LoaderObjectManager loaderObjectManager = FindObjectOfType<LoaderObjectManager>();

        if (loaderObjectManager)
        {
            string currentMC = "";
            string currentSC = "";

            string[] bUrl = causedCatId.Split(new char[] { '/' });

            for (int i = 0; i < bUrl.Length; i++)
            {
                if (kUtils.StringsEqual(bUrl[i], openSceneId))
                {
                    if(i >= 2)
                    {
                        currentMC = bUrl[i - 2];
                        currentSC = bUrl[i - 1];
                    }
                }
            }

            loaderObjectManager.DoFadeOut(currentMC, currentSC, openSceneId);
            pendingMessage = new GameObjectReSendMessageStruct("DoLoadBundle", _params);
        }
        else
        {
            StartCoroutine(DoLoadBundle(_params));
        }
    }

    /// <summary>
    /// Returns an empty suffix here, so each session setter below resets urlSessionPostFix to
    /// empty.
    /// </summary>
    public virtual string CreateUrlSessionPostFix()
    {
        string urlSessionPostFix = "";
        return urlSessionPostFix;
    }

    public virtual string GetLoginToken()
    {
        return loginToken;
    }

    public virtual void SetLoginToken(string _loginToken)
    {
        loginToken = _loginToken;
        SetUrlSessionPostFix(CreateUrlSessionPostFix());
    }

    /// <summary>
    /// Falls back to the session id when no mwid was set and keeps that value, so a later session
    /// change doesn't alter it.
    /// </summary>
    public virtual string GetMwId()
    {
        if (string.IsNullOrEmpty(mwid))
        {
            mwid = sessionID;
        }
        return mwid;
    }

    public void SetMwId(String _mwid)
    {
        mwid = _mwid;
        SetUrlSessionPostFix(CreateUrlSessionPostFix());
    }

    public virtual void SetSessionID(String _sessionID)
    {
        sessionID = _sessionID;
        SetUrlSessionPostFix(CreateUrlSessionPostFix());
    }

    public virtual string GetSessionID()
    {
        return sessionID;
    }

    public virtual void SetSpecialAccount(object[] _params)
    {
        specialAccountUsername = (String)_params[0];
        specialAccountPassword = (String)_params[1];
    }

    public virtual string[] GetSpecialAccount()
    {
        return new string[]{specialAccountUsername, specialAccountPassword};
    }

    public virtual bool HasSpecialAccount()
    {
        return !kUtils.StringEmpty(specialAccountUsername) || !kUtils.StringEmpty(specialAccountPassword);
    }

    /// <summary>
    /// userData is base64 JSON; its locals/initButton value names the button the scene restores.
    /// JSON that fails to parse is ignored and the scene starts without one.
    /// </summary>
    public virtual IEnumerator DoLoadBundle(object[] _params)
    {
        string url = (String)_params[0];
        string bundleID = (String)_params[1];
        string userData = (String)_params[2];

        yield return new WaitForEndOfFrame();

        string initButtonID = "";
        if (!string.IsNullOrEmpty(userData))
        {
            userData = kConverter.DecodeBase64(userData);
            JsonData jd = null;
            try
            {
                jd = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(userData));
            }
            catch (Exception)
            {

            }

            if (jd != null && kJson.JsonContainsKey(jd, "locals/initButton"))
            {
                initButtonID = kJson.JsonToString(jd["locals"]["initButton"]);
            }
        }
            
        if (IsInModeGroup(RenderPlayerModeGroups.Development))
        {
            // In development the directory is the two segments before the scene id, e.g.
            // .../MOZ/tool/sceneX gives MOZ/tool/, which LoadFromTestServer appends to the test
            // base URL.
            string[] result = url.Split(new char[] { '/' });
            for (int i = 0; i < result.Length; i++)
            {
                if (kUtils.StringsEqual(result[i], bundleID) && i >= 2)
                {
                    directory = result[i - 2] + "/" + result[i - 1] + "/";
                }
            }
            
            StartCoroutine(LoadFromTestServer(bundleID));
        }
        else
        {
            JsonData data = k.jsonDataConverter.ParseServiceStateIntoTelriLiaJson(kData.service, kData.dbinit, false, false);
            if (string.IsNullOrEmpty(initButtonID))
            {
                k.jsonDataConverter.RemoveInitButtonFromValdatroJson(data);
            }
            else
            {
                k.jsonDataConverter.SetInitButton(data, initButtonID);
            }
            
            string json = LitJson.JsonMapper.ToJson(data);

            json = "{\"bundleUrl\":\"" + url + "\"," + json.Substring(1, json.Length - 1);

            RenderSharp.Debug.Log(json);
            StartCoroutine(LoadBundleFromTelriLia(json));
        }

        devGUI.levelUpdated = false;
    }

    /// <summary>
    /// Reopens the entry before the current one. Entries look like &lt;url&gt;#&lt;base64&gt;: the
    /// scene id is the URL's last segment and the user data is the last '#' piece, so when several
    /// button states were appended the newest wins. goingBackInHistory makes UpdateBundleUrlHistory
    /// move the index back instead of adding.
    /// </summary>
    public virtual void LoadPreviousBundle()
    {
        if(bundleUrlHistoryId > 0)
        {
            string[] urlElems = bundleUrlHistory[bundleUrlHistoryId - 1].Split(new char[] { '#' });
            string catString = urlElems[0];
            string[] catUrl = catString.Split(new char[] { '/' });
            string bundleID = catUrl[catUrl.Length - 1];
            string userData = "";
            if(urlElems.Length > 1)
            {
                userData = urlElems[urlElems.Length - 1];
            }

            object[] p = new string[] { catString, bundleID, userData };

            goingBackInHistory = true;
            CheckAccessAndLoadBundle(p);
        }
    }

    /// <summary>
    /// Parses the following entry like LoadPreviousBundle; UpdateBundleUrlHistory then only
    /// advances the index, because the URL matches the next entry.
    /// </summary>
    public virtual void LoadNextBundle()
    {
        if (bundleUrlHistoryId < bundleUrlHistory.Length - 1)
        {
            string[] urlElems = bundleUrlHistory[bundleUrlHistoryId + 1].Split(new char[] { '#' });
            string catString = urlElems[0];
            string[] catUrl = catString.Split(new char[] { '/' });
            string bundleID = catUrl[catUrl.Length - 1];
            string userData = "";
            if (urlElems.Length > 1)
            {
                userData = urlElems[urlElems.Length - 1];
            }

            object[] p = new string[] { catString, bundleID, userData };

            CheckAccessAndLoadBundle(p);
        }
    }

    /// <summary>
    /// Waits five frames before reporting the history length and current index to the toolbar.
    /// </summary>
    public virtual IEnumerator RequestForBundleHistory()
    {
        yield return StartCoroutine(kUtils.WaitFrames(5));
        k.toolBar.SetBundleHistory(bundleUrlHistory.Length, bundleUrlHistoryId);
    }

    /// <summary>
    /// Only in internal data mode: marks each narration ExternalAudio as waiting for a bundle and
    /// not yet loaded, so LoadExternalAudioNarrs decides when it loads.
    /// </summary>
    private void SetExternalAudioNarrsWaitBundleLoad()
    {
        if(!IsExternalDataMode())
        {
            ExternalAudio[] externalAudios = FindObjectsOfType<ExternalAudio>();
            for (int i = 0; i < externalAudios.Length; i++)
            {
                if (externalAudios[i] && externalAudios[i].type == ExternalAudioType.Narration)
                {
                    externalAudios[i].SetWaitBundleLoad(true);
                    externalAudios[i].SetWasBundleLoad(false);
                }
            }
        }
    }

    /// <summary>
    /// For each narration audio, clears the waiting flag, loads with true, then sets the waiting
    /// flag again and marks the bundle load as done.
    /// </summary>
    private void LoadExternalAudioNarrs()
    {
        ExternalAudio[] externalAudios = FindObjectsOfType<ExternalAudio>();
        for (int i = 0; i < externalAudios.Length; i++)
        {
            if (externalAudios[i] && externalAudios[i].type == ExternalAudioType.Narration)
            {
                externalAudios[i].SetWaitBundleLoad(false);
                externalAudios[i].Load(true);
                externalAudios[i].SetWaitBundleLoad(true);
                externalAudios[i].SetWasBundleLoad(true);
            }
        }
    }

    public virtual void OnReady(object[] _params)
    {
        
    }

    /// <summary>
    /// Only _params[1] is read: when the camera named Loader Camera becomes active, the queued
    /// pendingMessage is sent to this object and cleared, so each queued call runs once.
    /// </summary>
    public virtual void OnCameraChanged(object[] _params)
    {
        object caller = _params[0];
        kCameraControl camera = _params[1] as kCameraControl;
        CameraChangeMethod method = (CameraChangeMethod)_params[2];
        object time = _params[3];
        object easeMethod = _params[4];

        if (camera.name == "Loader Camera")
        {
            if (pendingMessage != null)
            {
                gameObject.SendMessage(pendingMessage.functionName, pendingMessage.parameters, SendMessageOptions.DontRequireReceiver);
                pendingMessage = null;
            }
        }
    }

    /// <summary>
    /// Shows the error screen only before the scene has started; _params[1] is the error text,
    /// mapped by SetBundleLoadFailedErrorIdFromWWWError, and an empty text gives errorUnknown.
    /// </summary>
    public virtual void OnDataLoadError(object[] _params)
    {
        String data = (string)_params[1];

        if (!kGlobals.sceneStarted)
        {
            if (!kUtils.StringEmpty(data))
            {
                SetBundleLoadFailedErrorIdFromWWWError(data);
                BundleLoadFailedDisplay(false, bundleLoadFailedErrorId);
            }
            else
            {
                BundleLoadFailedDisplay(false, "errorUnknown");
            }
        }

        if (drawToolLoader)
        {
            drawToolLoader.Close();
        }
    }

    public virtual void OnExternalExecuteMenu3D(object[] _params)
    {
        LoaderObjectManager loaderObjectManager = FindObjectOfType<LoaderObjectManager>();

        if (loaderObjectManager)
        {
            StartCoroutine(loaderObjectManager.DoFadeOut("3dmenu"));
            pendingMessage = new GameObjectReSendMessageStruct("DoExternalExecuteMenu3D", _params);
        }
        else
        {
            DoExternalExecuteMenu3D(_params);
        }
    }

    /// <summary>
    /// Builds a RelatedStruct for the configured 3D menu, e.g. MOZ/tool with id 3dmenu, and loads
    /// it like any related scene.
    /// </summary>
    public virtual void DoExternalExecuteMenu3D(object[] _params)
    {
        RelatedStruct rS = new RelatedStruct();
        rS.id = menu3DProjectID;
        rS.category = menu3DMainCategory + "/" + menu3DSubCategory;

        RelatedStruct[] rSs = new RelatedStruct[1] { rS };

        object[] p = rSs;
        StartCoroutine(DoExecuteRelated(p));
    }

    public virtual void ClearRunningScene()
    {
        DoClearRunningScene();
    }

    /// <summary>
    /// Deferred clear counted down in Update: a delay of 2 clears on the second Update, 0 on the
    /// next one.
    /// </summary>
    public virtual void ClearRunningScene(int delay)
    {
        clearRunningScene = delay;
    }

    // Clearing bundle and general data
    public virtual void DoClearRunningScene()
    {

        // Lets Update check for the UI prefab again for the next scene.
        uiChecked = false;
        
        if(sceneStateManager)
        {
            sceneStateManager.SetJson("{}");
        }

        sceneId = "";

        lastBundleUrl = bundleUrl;

        // The next load probes dbinit.txt again to choose the data mode.
        forceInternalDataMode = false;
        WriteLog("ClearRunningScene");
        devGUI.GiveConsoleLogHandlingToPlayer();

        // Deleting bundle GameObjects
        if (bundleGameObject)
        {
            bundleGameObject.SetActive(false);
            Destroy(bundleGameObject);
        }

        // Each bundle wrapper unloads its asset bundle together with loaded objects and disposes
        // its download before the component is destroyed.
        foreach (RenderPlayerBundleWWW b in FindObjectsOfType<RenderPlayerBundleWWW>())
        {
            if (b.assetBundle)
            {
                b.assetBundle.Unload(true);
            }
            b.GetDownload().Dispose();
            Destroy(b);
        }
        System.GC.Collect();

        // This will force unloading all the large textures
        bundles = new RenderPlayerBundleWWW[0];

        // Deleting other objects (eg. GUI?)
        GameObject[] gameObjects = FindObjectsOfType<GameObject>();
        bool keepIt = false;
        // Only root objects are examined: children go with their root, and kept roots keep their
        // children.
        foreach (GameObject g in gameObjects)
        {
            keepIt = false;
            if (g && !g.transform.parent)
            {
                foreach (GameObject keepG in keepTheseObjects)
                {
                    if (g == keepG)
                    {
                        keepIt = true;
                        break;
                    }
                }
                if (!keepIt)
                {
                    Destroy(g);
                }
            }
        }

        SetBundleRun(false);

        currentLang = "";

        GetComponent<Camera>().enabled = true;
        if (useGUIServerLoader)
        {
            GetComponent<Camera>().enabled = true;
            projectFilter.SetProjectFilter("");
        }

        if (offlineBundleManager)
        {
            offlineBundleManager.DoClearOfflineBundlesOnNextAction();
        }

        if (downloadManager != null) {
            downloadManager.ClearDownloads();
        }

        if (drawToolLoader)
        {
            drawToolLoader.Close();
        }

        if (downloadManager)
        {
            downloadManager.SetCacheMaintanceNeeded(true);
        }

        // Frees assets no longer referenced after the destructions above.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Resets the loading flags so the guard in LoadBundleFromTelriLia lets the replayed JSON
    /// through; the proxy retry in BundleLoadFailedDisplay uses this.
    /// </summary>
    public virtual void ReloadScene()
    {
        loadingInProgress = false;
        SetBundleIsLoading(false);
        BundleLoadFailedHide();
        StartCoroutine(LoadBundleFromTelriLia(lastTelriLiaJson));
    }

    /// <summary>
    /// Appends the current button as base64 JSON to the current history entry when that entry's
    /// last segment, before any '#', is the running scene id, so going back restores the button.
    /// Load methods call it before clearing the scene.
    /// </summary>
    public virtual void AddCurrentButtonToHistory()
    {
        if (bundleUrlHistory.Length > bundleUrlHistoryId)
        {
            string[] urlSplit = bundleUrlHistory[bundleUrlHistoryId].Split(new char[] { '/' });
            string[] l = urlSplit[urlSplit.Length - 1].Split(new char[] { '#' });
            if (kUtils.StringsEqual(l[0], k.data.GetSceneId()) && k.controlButtons.GetCurrentButton() != null)
            {
                bundleUrlHistory[bundleUrlHistoryId] += "#" + kConverter.EncodeBase64("{\"locals\":{\"initButton\":\"" + k.controlButtons.GetCurrentButton().id + "\"}}");
            }
        }
    }

    /// <summary>
    /// Estimates the diagonal in inches. On Android it averages pixels/Screen.dpi with pixels over
    /// the mean of xdpi, ydpi, densityDpi and Screen.dpi; elsewhere the Java calls throw and
    /// pixels/Screen.dpi is used, with 160 when dpi isn't above 1. Example: 1920×1080 is 2202.9
    /// pixels, at 420 dpi about 5.2 inches, at dpi 0 about 13.8.
    /// </summary>
    public virtual float CheckScreenPhysicalSize()
    {
        float result = 0;
        float pythagoras = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
        try
        {
            AndroidJavaClass uPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = uPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject resources = activity.Call<AndroidJavaObject>("getApplicationContext").Call<AndroidJavaObject>("getResources");
            AndroidJavaObject metrics = resources.Call<AndroidJavaObject>("getDisplayMetrics");

            float xdpi = metrics.Get<float>("xdpi");
            float ydpi = metrics.Get<float>("ydpi");
            int densityDpi = metrics.Get<int>("densityDpi");

            float meth1 = pythagoras / Screen.dpi;
            float meth2 = pythagoras / ((xdpi + ydpi + densityDpi + Screen.dpi) * 0.25f);

            result = (meth1 + meth2) * 0.5f;

        }
        catch (Exception)
        {
            result = pythagoras / (Screen.dpi > 1.0f ? Screen.dpi : 160.0f);
        }
        return result;
    }

    public virtual void Update()
    {
        if (clearRunningScene > 0)
        {
            clearRunningScene--;
        }

        if (clearRunningScene == 0)
        {
            clearRunningScene = -1;
            DoClearRunningScene();
        }

        // After each clear, the first frame with a window manager decides once whether to create
        // the UI prefab and switch the service away from OnGUI.
        if (!uiChecked && k.windowManager)
        {
            if (k.windowManager.CheckUIAvailability() && uiPrefab != null)
            {
                k.service.SetUsingOnGUI(false);
                uiObject = Instantiate(uiPrefab);
                uiObject.transform.parent = mainBundleTransform;
            }
            uiChecked = true;
        }

        // Escape cancels a running load only in development modes or when a free-view canvas
        // exists.
        if (loadingInProgress && Input.GetKeyDown(KeyCode.Escape))
        {
            if (galvoDexFreeViewCanvas != null || IsInModeGroup(RenderPlayerModeGroups.Development))
            {
                CancelBundleLoading();
            }
        }

        NarrationLoadHandler();

        if (needMenu3DIconHack)
        {
            TurnOffIconsInMenu3D();
        }

        // Keeps a fade manager available: found in the scene or, failing that, created as a child
        // of this object.
        if(cameraFadeImageManager == null)
        {
            cameraFadeImageManager = FindObjectOfType<CameraFadeImageManager>();
        }

        if (cameraFadeImageManager == null)
        {
             cameraFadeImageManager = CreateCameraFadeImageManager();
        }
    }

    public CameraFadeImageManager CreateCameraFadeImageManager()
    {
        CameraFadeImageManager cameraFadeImageManager = new GameObject("cameraFadeImageManager").AddComponent<CameraFadeImageManager>();
        cameraFadeImageManager.gameObject.transform.SetParent(transform);
        cameraFadeImageManager.Initialize();
        return cameraFadeImageManager;
    }

    /// <summary>
    /// Called when no scene was supplied. Mobile GalvoDex modes other than ChromeOS show the
    /// free-view canvas, creating it once and adding it to keepTheseObjects so clears keep it.
    /// Other non-iOS GalvoDex modes open the website and quit when there is no bundle URL; desktop
    /// modes and ChromeOS quit in any case. TelriLia modes show errorNotFound. The local langId
    /// shadows the field and holds the system language.
    /// </summary>
    public virtual void ThereWasNoExternalOpen()
    {
        if (IsInModeGroup(RenderPlayerModeGroups.GalvoDex) && !bundleRun)
        {
            string langId = GetPreferableLanguage();
            if ((playerMode == RenderPlayerMode.GalvoDex_Ios || playerMode == RenderPlayerMode.GalvoDex_Android || playerMode == RenderPlayerMode.GalvoDex_Android_Chinese)
                && !AndroidPlatformDetector.IsChromeOS())
            {
                if (galvoDexFreeViewCanvas == null && IsInModeGroup(RenderPlayerModeGroups.GalvoDex))
                {
                    galvoDexFreeViewCanvas = (Instantiate(Resources.Load(galvoDexFreeViewCanvasResourcePath, typeof(GameObject))) as GameObject).GetComponent<GalvoDexFreeViewManager>();
                    galvoDexFreeViewCanvas.gameObject.name = "galvoDexFreeViewCanvas";
                    keepTheseObjects = keepTheseObjects.Concat(new GameObject[] { galvoDexFreeViewCanvas.gameObject}).ToArray();
                }
                RenderSharp.Debug.Log("RENDER PLAYER LANGUAGE: " + (kUtils.StringEmpty(langId) ? "en" : langId));
                if (galvoDexFreeViewCanvas != null)
                {
                    galvoDexFreeViewCanvas.gameObject.SetActive(true);
                    if(GameObject.Find("FakeUnityLoading"))
                    {
                        Destroy(GameObject.Find("FakeUnityLoading"), 3f);
                    }

                    StartCoroutine(galvoDexFreeViewCanvas.InitLang(kUtils.StringEmpty(langId) ? "en" : langId));
                    
                }
            }
            else if (playerMode != RenderPlayerMode.GalvoDex_Ios)
            {
                if (bundleUrl == null || kUtils.StringEmpty(bundleUrl))
                {
                    if (useLanguageTemplate)
                    {
                        if (kUtils.StringEmpty(langId))
                        {
                            Application.OpenURL(galvoDexOpenUrl);
                        }
                        else
                        {
                            // LANGUAGETEMPLATE is replaced by the two-letter code, e.g. de.
                            Application.OpenURL(galvoDexOpenUrlLangTemplate.Replace("LANGUAGETEMPLATE", langId));
                        }
                    }
                    else
                    {
                        Application.OpenURL(galvoDexOpenUrl);
                    }
                    Application.Quit();
                }
            }
            
            if (playerMode == RenderPlayerMode.GalvoDex_Windows || playerMode == RenderPlayerMode.GalvoDex_Mac || playerMode == RenderPlayerMode.GalvoDex_Linux || AndroidPlatformDetector.IsChromeOS())
            {
                Application.Quit();
            }
        }

        if (IsInModeGroup(RenderPlayerModeGroups.TelriLia) && !bundleRun)
        {
            BundleLoadFailedDisplay(false, "errorNotFound");
        }
    }

    public virtual void WriteLog(string log)
    {
        if (debugMessages)
        {
            RenderSharp.Debug.Log(log);
        }
    }

    /// <summary>
    /// uiObject is created from uiPrefab by Update, and uiChecked is reset on every clear so this
    /// happens once per scene.
    /// </summary>
    private GameObject uiObject;
    public GameObject uiPrefab;
    private Transform mainBundleTransform;
    private bool uiChecked = false;

    public virtual GameObject GetUIObject(){
        return uiObject;
    }

    public virtual string GetLocalDriveModePath()
    {
        return localDriveModePath;
    }

    public virtual String GetPlatformExt()
    {
        return platformSpecificBundleExtension;
    }

    public virtual bool HasUrlSessionIdInPostFix()
    {
        return urlSessionPostFix.IndexOf("login_token=") > -1 || urlSessionPostFix.IndexOf("PHPSESSID=") > -1;
    }

    public virtual string GetUrlSessionPostFix()
    {
        return urlSessionPostFix;
    }

    public virtual void SetUrlSessionPostFix(string _text)
    {
        urlSessionPostFix = _text;
    }

    public virtual bool GetOfflineModeOn()
    {
        return offlineModeOn;
    }

    public virtual bool GetIgnoreCachedBundleLoading()
    {
        return ignoreCachedBundleLoading;
    }

    public virtual string GetCurrent3DMainCategory()
    {
        return currentMainCategory;
    }

    public virtual string GetCurrent3DSubCategory()
    {
        return currentSubCategory;
    }

    public virtual string GetCurrentBundleId()
    {
        return sceneId;
    }

    /// <summary>
    /// Returns the version of the last matching bundle that has bundle info, or Unavailable.
    /// </summary>
    public virtual string GetBundleMainAssetVersion(string bundleID)
    {
        int i = 0;
        string mainAssetVersion = "Unavailable";

        for (i = 0; i < bundles.Length; i++)
        {
            if (bundles[i].bundleID == Convert.ToString(bundleID) && bundles[i].bundleInfo != null)
            {
                mainAssetVersion = bundles[i].bundleInfo.mainAssetVersion;
            }
        }
        return mainAssetVersion;
    }

    /// <summary>
    /// Formats the timestamp under the hu-HU culture, then restores the thread's previous culture;
    /// Unavailable when no bundle matches.
    /// </summary>
    public virtual string GetBundleTimestamp(string bundleID)
    {
        int i = 0;
        string timeStamp = "Unavailable";

        CultureInfo oldCI = Thread.CurrentThread.CurrentCulture;
        CultureInfo newCI = new CultureInfo("hu-HU");
        Thread.CurrentThread.CurrentCulture = newCI;

        for (i = 0; i < bundles.Length; i++)
        {
            if (bundles[i] != null && bundles[i].bundleID == Convert.ToString(bundleID) && bundles[i].bundleInfo != null)
            {
                timeStamp = bundles[i].bundleInfo.timeStamp.ToString();
            }
        }
        Thread.CurrentThread.CurrentCulture = oldCI;
        return timeStamp;
    }

    /// <summary>
    /// Maps the system language to a two-letter code by comparing it with each culture's English
    /// name cut at '(' and stripped of spaces: Hungarian (Hungary) becomes Hungarian and gives hu.
    /// The first matching culture wins; no match returns empty, which ThereWasNoExternalOpen turns
    /// into en.
    /// </summary>
    public virtual string GetPreferableLanguage()
    {
        CultureInfo[] cInfos = CultureInfo.GetCultures(CultureTypes.AllCultures);
        string strLang = Application.systemLanguage.ToString();
        if (strLang == "Hugarian")
        {
            strLang = "Hungarian";
        }

        CultureInfo ci = null;
        foreach (CultureInfo cinfo in cInfos)
        {
            if (cinfo.EnglishName.Split(new char[] { '(' })[0].Replace(" ", "") == strLang)
            {
                ci = cinfo;
                break;
            }
        }
        if (ci == null)
        {
            return "";
        }
        return ci.TwoLetterISOLanguageName;
    }

    public virtual string GetFallbackLanguage()
    {
        return fallbackLangId;
    }

    /// <summary>
    /// Priority: the base URL from the load parameters, then on mobile with the free-view canvas
    /// active the app server URL, then settings/baseUrl of the built-in service JSON, otherwise
    /// empty.
    /// </summary>
    public virtual string GetBaseUrl()
    {
        string result = "";
        if(baseUrlFromParams != "")
        {
            result = baseUrlFromParams;
        }
        else{
            if ((playerMode == RenderPlayerMode.GalvoDex_Android || playerMode == RenderPlayerMode.GalvoDex_Android_Chinese || playerMode == RenderPlayerMode.GalvoDex_Ios)
                && galvoDexFreeViewCanvas && galvoDexFreeViewCanvas.gameObject.activeInHierarchy)
            {
                result = app.server.CreateUrl(true);
            }
            else
            {
                JsonData root = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(renderPlayer.internalDataService.internalFiles.service.text));
                if (kJson.JsonContainsKey(root, "settings/baseUrl"))
                {
                    result = kJson.JsonToString(root["settings"]["baseUrl"]);
                }
            }
        }
        return result;
    }

	/// <summary>
	/// Same order as GetBaseUrl, for the authentication URL.
	/// </summary>
	public virtual string GetAuthBaseUrl()
	{
		string result = "";
		if (authBaseUrlFromParams != "")
		{
			result = authBaseUrlFromParams;
		}
		else{
			if ((playerMode == RenderPlayerMode.GalvoDex_Android || playerMode == RenderPlayerMode.GalvoDex_Android_Chinese || playerMode == RenderPlayerMode.GalvoDex_Ios)
				&& galvoDexFreeViewCanvas && galvoDexFreeViewCanvas.gameObject.activeInHierarchy)
			{
				result = app.server.CreateUrl();
			}
			else
			{
				JsonData root = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(renderPlayer.internalDataService.internalFiles.service.text));
				if (kJson.JsonContainsKey(root, "settings/authBaseUrl"))
				{
					result = kJson.JsonToString(root["settings"]["authBaseUrl"]);
				}
			}
		}
		return result;
	}

    /// <summary>
    /// Base URL followed by relatedImgAddress from the built-in service JSON, or by nothing when it
    /// is absent.
    /// </summary>
    public virtual string GetBundlePath()
    {
        string result = "";
        JsonData root = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(renderPlayer.internalDataService.internalFiles.service.text));
        if (kJson.JsonContainsKey(root, "settings/relatedImgAddress"))
        {
            result = kJson.JsonToString(root["settings"]["relatedImgAddress"]);
        }
        return GetBaseUrl() + result;
    }

    public virtual void AddBundleWWW(RenderPlayerBundleWWW bundle){
        bundles = bundles.Concat(new RenderPlayerBundleWWW[] { bundle }).ToArray();
    }

    /// <summary>
    /// Fills baseUrlFromParams from the built-in service JSON when empty, so GetBaseUrl returns it
    /// from then on; then asks this object's components to start self-update with it, closes the
    /// draw tool and maps the error text.
    /// </summary>
    public virtual void SetBundleLoadFailedErrorIdFromWWWError(string wwwError)
    {
        if(string.IsNullOrEmpty(baseUrlFromParams))
        {
            JsonData root = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(renderPlayer.internalDataService.internalFiles.service.text));
            if (kJson.JsonContainsKey(root, "settings/baseUrl"))
			{
                try
                {
                    baseUrlFromParams = kJson.JsonToString(root["settings"]["baseUrl"]);
                }
                catch(Exception)
                {

                }
			}
        }
        gameObject.SendMessage("InitSelfUpdateWithBaseUrl", baseUrlFromParams, SendMessageOptions.DontRequireReceiver);
        if (drawToolLoader)
        {
            drawToolLoader.Close();
        }
        SetBundleLoadFailedErrorId(wwwError, "");
    }

    /// <summary>
    /// An explicit errorId wins. Otherwise the patterns are tested in order and a later match
    /// overwrites an earlier one: a text containing both 404 and Could not resolve host ends as
    /// errorHostNotFound. No match keeps the previous id.
    /// </summary>
    public virtual void SetBundleLoadFailedErrorId(string errorMessage, string errorId)
    {
        if (bundleLoadFailedDisplay != null) {
            bundleLoadFailedDisplay.SetErrorMessage(errorMessage);
        }

        if (string.IsNullOrEmpty(errorId))
        {
            if (errorMessage.Contains("403") || errorMessage.Contains("ForbiddenException")) {
                bundleLoadFailedErrorId = "errorForbidden";
            }
            if (errorMessage.Contains("404") || errorMessage.Contains("FileNotFoundException")) {
                bundleLoadFailedErrorId = "errorNotFound";
            }
            if (errorMessage.Contains("407"))
            {
                bundleLoadFailedErrorId = "errorProxyAuthenticationRequired";
            }
            if (errorMessage.Contains("408") || errorMessage.Contains("TimeoutException")) {
                bundleLoadFailedErrorId = "errorTimeout";
            }
            if (errorMessage.Contains("Could not resolve host") || errorMessage.Contains("Couldn't resolve host") || errorMessage.Contains("UnknownHostException")) {
                bundleLoadFailedErrorId = "errorHostNotFound";
            }
        }
        else
        {
            bundleLoadFailedErrorId = errorId;
        }

        if(errorMessage.Contains("NullReferenceException"))
        {
            RenderSharp.Debug.Log("---------------------- NullReferenceException ----------------------\nBundleId: " + sceneId + "\nError message:\n" + errorMessage + "\n--------------------------------------------------------------------");
        }

        WriteLog("LoadFailedWWWError: " + errorMessage + " selected errorId: " + bundleLoadFailedErrorId);
    }

    /// <summary>
    /// A proxy error with stored credentials triggers one reload using them. Otherwise, in test
    /// mode or on failure in GalvoDex or TelriLia modes without the GUI loader, the scene is
    /// cleared and the error shown in the current language; successful loads show nothing.
    /// </summary>
    public virtual void BundleLoadFailedDisplay(bool loadSuccess, string errorId)
    {
        string proxyServer = kConverter.DecodeBase64(PlayerPrefs.GetString("RENDERPLAYER_PS"));
        string proxyUsername = kConverter.DecodeBase64(PlayerPrefs.GetString("RENDERPLAYER_PU"));
        string proxyPassword = kConverter.DecodeBase64(PlayerPrefs.GetString("RENDERPLAYER_PP"));
        if (!string.IsNullOrEmpty(errorId)
            && kUtils.StringsEqual(errorId, "errorProxyAuthenticationRequired")
            && !string.IsNullOrEmpty(proxyServer) 
            && !string.IsNullOrEmpty(proxyUsername) 
            && !string.IsNullOrEmpty(proxyPassword)
            && !proxyRetryDone)
        {
			proxyRetryDone = true;
			downloadManager.SetProxySettings(proxyServer, proxyUsername, proxyPassword);
			ReloadScene();
		}
        else if (loadFailedTestOn ||
            (
                (!loadSuccess && !useGUIServerLoader)
                && (IsInModeGroup(RenderPlayerModeGroups.GalvoDex) || IsInModeGroup(RenderPlayerModeGroups.TelriLia))
            )
        )
        {
            ClearRunningScene();
            bundleLoadFailedDisplay.ShowError(errorId, langId);
        }
    }

    public virtual void BundleLoadFailedHide()
    {
        bundleLoadFailedDisplay.gameObject.SetActive(false);
    }

    public virtual void LoadNarration(object[] _params)
    {
        StartCoroutine(LoadNarration((string)_params[0], (bool)_params[1]));
    }

    /// <summary>
    /// Looks for a loaded bundle whose main asset name contains _LangNarr_&lt;lang&gt;. If none
    /// exists, downloads e.g.
    /// &lt;bundleUrl&gt;/bundle_s/android/LanguageNarrs/sceneX_LangNarr_de.a3d. If that fails and
    /// fallback is allowed, service alternateNarrationLanguages[lang] lists alternatives, tried in
    /// order until one loads. Narration audio is released at the end whether or not anything
    /// loaded.
    /// </summary>
    public virtual IEnumerator LoadNarration(string langIdToLoad, bool useFallback)
    {
        int j = 0;
        bool found;

        found = false;
        foreach (RenderPlayerBundleWWW bundle in bundles)
        {              
            if (!bundle.loadFailed && bundle.assetBundle.mainAsset) {
                if (bundle.assetBundle.mainAsset.name.Contains("_LangNarr_" + langIdToLoad))
                {
                    found = true;
                    break;
                }
            }
        }

        if (!found) {
            string urlTmp = bundleUrl + bundleDir + platformDir + "/LanguageNarrs/" + mainBundleName + "_LangNarr_" + langIdToLoad + platformSpecificBundleExtension;
            WriteLog(urlTmp);
            RenderPlayerBundleWWW narrBundle = RenderPlayerBundleWWW.GetWWW(mainBundleName + "_LangNarr_" + langIdToLoad, urlTmp);
            yield return StartCoroutine(narrBundle.LoadRenderPlayerBundle(false));
			WriteLog(narrBundle.ResultLog());
			if (!narrBundle.loadFailed)
            {
                k.dataSource.AddInternalData(narrBundle.bundleInstance.GetComponent<InternalData>());
                yield return new WaitForSeconds(0.1f);
            }
            else if (useFallback && k.data != null && kData.service != null && kJson.JsonContainsKey(kData.service, "alternateNarrationLanguages"))
            {
                foreach(KeyValuePair<string, JsonData> de in kData.service["alternateNarrationLanguages"])
                {
                    string key = de.Key;
                    JsonData alternateLanguages = de.Value;

                    if(kUtils.StringsEqual(key, langIdToLoad))
                    {
                        for (j = 0; (j < alternateLanguages.Count); j++)
                        {
                            string alternateLangId = kJson.JsonToString(alternateLanguages[j]);
                            foreach (RenderPlayerBundleWWW bundle in bundles)
                            {
                                if (!bundle.loadFailed && bundle.assetBundle.mainAsset)
                                {
                                    if (bundle.assetBundle.mainAsset.name.Contains("_LangNarr_" + alternateLangId))
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                            }

                            if (!found)
                            {
                                urlTmp = bundleUrl + bundleDir + platformDir + "/LanguageNarrs/" + mainBundleName + "_LangNarr_" + alternateLangId + platformSpecificBundleExtension;
                                WriteLog(urlTmp);

                                narrBundle = RenderPlayerBundleWWW.GetWWW(mainBundleName + "_LangNarr_" + alternateLangId, urlTmp);
                                yield return StartCoroutine(narrBundle.LoadRenderPlayerBundle(false));
                                
                                WriteLog(narrBundle.ResultLog());

                                if(!narrBundle.loadFailed)
                                {
                                    k.dataSource.AddInternalData(narrBundle.bundleInstance.GetComponent<InternalData>());
                                    yield return new WaitForSeconds(0.1f);
                                    break;
                                }
                            }
                        }
                        break;
                    }
                }
            }
        }

        LoadExternalAudioNarrs();
    }

    public virtual void LoadNarration(string langIdToLoad)
    {
        StartCoroutine(LoadNarration(langIdToLoad, true));
    }

    public virtual void LoadNarration()
    {
        StartCoroutine(LoadNarration(currentLang, true));
    }

    /// <summary>
    /// Appends each configured override in order, and only when a DbInitData exists.
    /// </summary>
    public virtual void AddDBInitOverrides()
    {
        if((dbInitOverrides != null) && (dbInitOverrides.Length > 0) && FindObjectOfType<DbInitData>())
        {
            for (int i = 0; i < dbInitOverrides.Length; i++)
            {
                k.dbinitData.additiveDbInitJsons = k.dbinitData.additiveDbInitJsons.Concat(new JsonData[] { JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(dbInitOverrides[i].text)) }).ToArray();
            }
        }
    }

    /// <summary>
    /// Opening the 3D menu from another scene adds a starterId override naming that scene; the
    /// first load, with no previous id, and menu-to-menu reloads add nothing.
    /// </summary>
    public virtual void AddMenu3DDbinitOverride(string projectID, string previousProjectID)
    {
        if(projectID == menu3DProjectID && previousProjectID != menu3DProjectID && previousProjectID != "")
        {
            k.dbinitData.additiveDbInitJsons = k.dbinitData.additiveDbInitJsons.Concat(new JsonData[] { JsonMapper.ToObject<JsonData>("{\"settings\":{\"starterId\":\"" + previousProjectID + "\"}}") }).ToArray();
        }
    }

    /// <summary>
    /// Opens a scene from the menu directly, without the fade and pendingMessage step of
    /// OnExecuteRelated.
    /// </summary>
    public virtual void OpenSceneFrom3DMenu(string mainCategory, string subCategory, string bundleID)
    {
        RelatedStruct rS = new RelatedStruct();
        LoaderObjectManager loaderObjectManager = FindObjectOfType<LoaderObjectManager>();

        rS.id = bundleID;
        rS.category = mainCategory + "/" + subCategory;

        RelatedStruct[] rSs = new RelatedStruct[1] { rS };

        object[] p = rSs;
        StartCoroutine(DoExecuteRelated(p));
    }

    // Set loader and tool colours etc
    public virtual void Prepare3DLoading(string baseUrl, string skin, string projectId)
    {
        needMenu3DIconHack = false;
        if(string.IsNullOrEmpty(skin)) // If server not passing skin parameter
        {
            skin = GetSkinTypeFromConfigFiles();
        }
        SetCurrentCategories(bundleUrl);
        if (skin != null && skin.Contains("Flat"))
        {
            skin = "Flat";
        }
        else
        {
            skin = "Default";
        }


        loadingProgress.CreateLoader(skin, currentMainCategory, currentSubCategory, projectId, bundleUrlHistory.Length == 0);

        if (drawToolLoader)
        {
            if (skin == "Default")
            {
                drawToolLoader.SetBrushColorByColorIndex(0);
            }
            else if (skin == "Flat")
            {
                drawToolLoader.SetBrushColorByColorIndex(1);
            }
            drawToolLoader.SetBrushSizeByLineWidthIndex(1);

            drawToolLoader.DoSettingDrawMode(true);
        }

        GetComponent<Camera>().enabled = false;
    }

    /// <summary>
    /// Rebuilds the init list, inserting a delay step before each step whose target is dbinit and
    /// adding it to that step's waitQueue. Example: [A, dbinit, B] becomes [A, delay, dbinit, B],
    /// with dbinit waiting on the delay until EndServiceInitDelay.
    /// </summary>
    public virtual void AddServiceInitDelayDummy()
    {
        int i = 0;
        if (k.service)
        {
            InitializationProcess[] newItemList = new InitializationProcess[] { };
            for (i = 0; i < k.service.initializationProcessData.Length; i++)
            {
                if (k.service.initializationProcessData[i].target != k.dbinitData)
                {
                    newItemList = newItemList.Concat(new InitializationProcess[] { k.service.initializationProcessData[i] }).ToArray();
                }
                else
                {
                    serviceDelay = loadingProgress.gameObject.AddComponent<RenderPlayerServiceInitializationDelay>();
                    newItemList = newItemList.Concat(new InitializationProcess[] 
                    { 
                        new InitializationProcess(serviceDelay, new kAsset[] {}, new kAsset[] {})
                    }).ToArray();
                    newItemList = newItemList.Concat(new InitializationProcess[] { k.service.initializationProcessData[i] }).ToArray();
                    k.service.initializationProcessData[i].waitQueue = k.service.initializationProcessData[i].waitQueue.Concat(new kAsset[] { serviceDelay }).ToArray();
                }
            }
            k.service.initializationProcessData = newItemList;
        }
    }

    /// <summary>
    /// Releases the waiting dbinit step and removes the delay component immediately; does nothing
    /// when none is pending.
    /// </summary>
    public virtual void EndServiceInitDelay()
    {
        if (serviceDelay != null)
        {
            serviceDelay.EndInitialization();
            DestroyImmediate(serviceDelay);
            serviceDelay = null;
        }
    }

    public virtual void SetBundleRun(bool bundleRun)
    {
        this.bundleRun = bundleRun;
        externalCommunication.SetBundleRun(bundleRun);
    }

    public virtual void SetBundleIsLoading(bool bundleIsLoading)
    {
        externalCommunication.SetBundleIsLoading(bundleIsLoading);
    }

    /// <summary>
    /// Passes the session id, bundle paths, URL suffix and the access mode chosen by the dbinit
    /// probe to the data source.
    /// </summary>
    public virtual void SetupDataSourceBundleUrl(string bundleUrl)
    {
        if (k.galvoDexSceneAccessManager && sessionID != null)
        {
            k.galvoDexSceneAccessManager.SetSessionId(sessionID);
        }

        if (k.dataSource)
        {
            k.dataSource.SetBundlePath(bundleUrl);
            if (!kUtils.StringEmpty(onlineBundleUrl))
            {
                k.dataSource.SetOnlineBundlePath(onlineBundleUrl);
            }
            k.dataSource.SetBundleUrlPostFix(urlSessionPostFix);
            if (IsExternalDataMode())
            {
                k.dataSource.accessMode = DataAccessMode.External;
            }
            else
            {
                k.dataSource.accessMode = DataAccessMode.Internal;
            }
        }
    }

    public virtual void EndSuccessfullBundleLoadProcess(GameObject mainBundle, string bundleID)
    {
        EndSuccessfullBundleLoadProcess(mainBundle, bundleID, null);
    }

    /// <summary>
    /// Order matters: history is updated from bundleUrl first, the old mainBundleName becomes
    /// previousProjectID before it is overwritten, overrides are added config first, then the load
    /// JSON's, then the menu starterId, and the data source is prepared before the service
    /// initializes. The delay step is inserted after Initialize.
    /// </summary>
    public virtual void EndSuccessfullBundleLoadProcess(GameObject mainBundle, string bundleID, JsonData additiveDbInitJson)
    {
        UpdateBundleUrlHistory();

        bundleGameObject = mainBundle;
        SetBundleRun(true);
        previousProjectID = mainBundleName;
        mainBundleName = bundleID;

        SetExternalAudioNarrsWaitBundleLoad();
        AddDBInitOverrides();
        if(additiveDbInitJson != null)
        {
            k.dbinitData.additiveDbInitJsons = k.dbinitData.additiveDbInitJsons.Concat(new JsonData[] { additiveDbInitJson }).ToArray();
        }
        AddMenu3DDbinitOverride(bundleID, previousProjectID);

        SetupDataSourceBundleUrl(bundleUrl);

        if (k.testMode)
        {
            string url = bundleUrl;
            if (url.Contains("://"))
            { 
                url = url.Substring(url.IndexOf("://") + 3).TrimStart(new char[] { '/' }).Split(new char[] { '/' })[0];
                url = bundleUrl.Substring(0, bundleUrl.IndexOf("://") + 3) + url;
            }

            k.systemInfo.AddSystemInfo("Version", versionNumberPrefix + "." + versionNumber + "." + buildNumber);
            k.systemInfo.AddSystemInfo("Script version", scriptVersion);
            k.systemInfo.AddSystemInfo("LoadBundleFrom", url);
            
            k.testMode.AddVersionNote(this, "RenderPlayer", 
                "Version: " + versionNumberPrefix + "." + versionNumber + " Build: " + buildNumber + " SV: " + scriptVersion + " | ExternalDataMode: " + Convert.ToString(IsExternalDataMode()) + " | LoadBundleFrom: " + url);

            k.testMode.AddVersionNote(bundleGameObject, "BundleMainAssetVersion", GetBundleMainAssetVersion(bundleID) + " | TimeStamp: " + GetBundleTimestamp(bundleID)); 
        }

        if (k.toolBar && playerMode == RenderPlayerMode.TelriLia_Windows)
        {
            k.toolBar.SetExitIconVisible(false);
        }

        if (k.testMode && IsInModeGroup(RenderPlayerModeGroups.Development))
        {
            k.testMode.enabled = true;
        }

        if (k.service)
        {
            k.service.startAction = startAction;
            k.service.quitAction = quitAction;
            k.service.telriLiaCommunicationMode = telriLiaCommunicationMode;
            k.events.AddToReceivers (gameObject, MessageSendingMethod.Broadcast, false);  
            k.service.Initialize();
        }

        // Without saved state in the load JSON, the host is asked for it.
        if (!hasSceneState && k.events)
        {
            k.events.DoSendJsonMsgToTelriLia("{\"GetSavedState\":{}}");
        }

        AddServiceInitDelayDummy();
        StartCoroutine(loadingProgress.FinishServiceDelayedCurrentProgress());

        needMenu3DIconHack = IsBundleTool();
    }

    /// <summary>
    /// With history [A] at index 0: loading B appends, giving [A,B] at index 1; loading A through
    /// LoadPreviousBundle moves back to 0; loading C then cuts everything after the index and
    /// appends, giving [A,C] at 1; loading B through LoadNextBundle instead only advances.
    /// Comparisons ignore the '#' part, and reloading the last entry changes nothing.
    /// </summary>
    public virtual void UpdateBundleUrlHistory()
    {
        if (!kUtils.StringEmpty(bundleUrl))
        {
            if (bundleUrlHistory.Length == 0)
            {
                bundleUrlHistoryId = 0;
                bundleUrlHistory = bundleUrlHistory.Concat(new string[] { bundleUrl }).ToArray();
            }
            else if (goingBackInHistory && bundleUrlHistoryId > 0)
            {
                bundleUrlHistoryId--;
            }
            else if (bundleUrlHistoryId == bundleUrlHistory.Length - 1
                && !kUtils.StringsEqual(bundleUrl.Split(new char[] { '#' })[0], bundleUrlHistory[bundleUrlHistoryId].Split(new char[] { '#' })[0])
            )
            {
                bundleUrlHistoryId++;
                bundleUrlHistory = bundleUrlHistory.Concat(new string[] { bundleUrl }).ToArray();
            }
            else if (bundleUrlHistory.Length > bundleUrlHistoryId + 1
                // Split because same scene with different restored button data would restart the scene in history browsing.
                && !kUtils.StringsEqual(bundleUrl.Split(new char[] { '#' })[0], bundleUrlHistory[bundleUrlHistoryId + 1].Split(new char[] { '#' })[0])
            )
            {
                bundleUrlHistory = kUtils.SubArray(bundleUrlHistory, 0, bundleUrlHistoryId + 1);
                bundleUrlHistoryId++;
                bundleUrlHistory = bundleUrlHistory.Concat(new string[] { bundleUrl }).ToArray();
            }
            else if (bundleUrlHistoryId < bundleUrlHistory.Length - 1)
            {
                bundleUrlHistoryId++;
            }
            goingBackInHistory = false;
        }
    }

    /// <summary>
    /// Reloads narration when the language changes after the scene started, only in internal data
    /// mode; currentLang is updated first, so each change triggers one reload.
    /// </summary>
    private void NarrationLoadHandler()
    {
        if (bundleRun && kGlobals.sceneStarted && kGlobals.languageId != currentLang && !IsExternalDataMode())
        {
            SetExternalAudioNarrsWaitBundleLoad();
            currentLang = kGlobals.languageId;
            LoadNarration();
        }
    }

    public virtual void ShowElnono3DApp()
    {
        if (galvoDexFreeViewCanvas)
        {
            if (playerMode == RenderPlayerMode.GalvoDex_Android || playerMode == RenderPlayerMode.GalvoDex_Android_Chinese || playerMode == RenderPlayerMode.GalvoDex_Ios)
            {
                galvoDexFreeViewCanvas.gameObject.SetActive(true);
                Screen.orientation = ScreenOrientation.Portrait;
            }
        }
    }

    /// <summary>
    /// Acts only while a main bundle exists: disposes its download, clears the scene, and returns
    /// to the free-view canvas for in-app opens or quits otherwise. Development mode switches the
    /// GUI loader back on.
    /// </summary>
    public virtual void CancelBundleLoading()
    {
        if (mainBundle)
        {
            mainBundle.GetDownload().Dispose();
            if (IsInModeGroup(RenderPlayerModeGroups.Development) && devGUI)
            {
                useGUIServerLoader = true;
                devGUI.levelUpdated = false;
            }

            previousProjectID = "";
            mainBundleName = "";

            ClearRunningScene();
            if (!isExternalOpen && galvoDexFreeViewCanvas)
            {
                Screen.orientation = ScreenOrientation.Portrait;
                galvoDexFreeViewCanvas.gameObject.SetActive(true);
                galvoDexFreeViewCanvas.GetComponent<GalvoDexFreeViewManager>().OnExit3D();
            }
            else
            {
                Application.Quit();
            }

            loadingInProgress = false;
            SetBundleIsLoading(false);
            SetVirtualCameraMenuVisible(false);
        }
    }
        
    public virtual void SetVirtualCameraMenuVisible(bool _visible)
    {
        if (virtualCameraMenu)
        {
            virtualCameraMenu.transform.parent.gameObject.SetActive(_visible);
        }
    }

    /// <summary>
    /// Takes the third- and second-last non-empty segments, e.g. .../MOZ/tool/sceneX gives MOZ and
    /// tool; fewer than three segments keep the previous values.
    /// </summary>
    public virtual void SetCurrentCategories(string url)
    {
        if (url.EndsWith("/"))
        {
            url = url.Substring(0, url.Length - 2);
        }

        string[] urlSplit = url.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
        if (urlSplit.Length >= 3)
        {
            currentMainCategory = urlSplit[urlSplit.Length - 3];
            currentSubCategory = urlSplit[urlSplit.Length - 2];
        }
    }

    string specialAccountPassword = "";
    public virtual bool IsProjectRun()
    {
        return bundleRun;
    }

    public virtual void SetDrawToolLoaderVisible(bool _visible)
    {
        if (drawToolLoader)
        {
            if (_visible)
            {
                drawToolLoader.DoSettingDrawMode(true);
            }
            else
            {
                drawToolLoader.Close();
            }
        }
    }

    /// <summary>
    /// Non-custom containers get id plus type postfix as bundle id and
    /// &lt;bundleUrl&gt;/bundle_s&lt;platformDir&gt;&lt;subdir&gt;/&lt;bundleId&gt; as URL, with
    /// currentLang added for narration bundles, then the extension. Custom ones keep their own URL;
    /// both get the session suffix and are marked set up.
    /// </summary>
    public virtual void SetupAssetBundleContainer(AssetBundleContainer container)
    {
        if (container.type != AssetBundleType.CustomSetup)
        {
            container.bundleId = container.id + AssetBundleTypeSubNames.GetFilePostFix(container.type);
            container.bundleUrl = bundleUrl + "/bundle_s" + platformDir + AssetBundleTypeSubNames.GetSubDir(container.type) + "/" + container.bundleId;
            if (container.type == AssetBundleType.ProjectBundleNarr)
            {
                container.bundleUrl += currentLang;
            }
            container.bundleUrl += platformSpecificBundleExtension;
        }
        container.urlPostFix = urlSessionPostFix;
        container.setupDone = true;
    }

    private float wwwLoadTime;

    public virtual float GetWwwLoadTime()
    {
        return wwwLoadTime;
    }

    public virtual void SetWwwLoadTime(float _wwwLoadTime)
    {
        wwwLoadTime = _wwwLoadTime;
    }

    private float bundleLoadTime;

    public virtual float GetBundleLoadTime()
    {
        return bundleLoadTime;
    }

    public virtual void SetBundleLoadTime(float _bundleLoadTime)
    {
        bundleLoadTime = _bundleLoadTime;
    }

    /// <summary>
    /// Missing keys are stored as empty strings. Values go base64-encoded into PlayerPrefs, where
    /// BundleLoadFailedDisplay and the dbinit retries read them, and the single automatic proxy
    /// retry is allowed again.
    /// </summary>
    public virtual void SetRenderPlayerProxySettings(string _settings)
    {
        JsonData jd = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(_settings));
        string proxyServer = "";
        string proxyUsername = "";
        string proxyPassword = "";
        if (kJson.JsonContainsKey(jd, "server"))
        {
            proxyServer = kJson.JsonToString(kJson.JsonGetData(jd, "server"));
        }
        if (kJson.JsonContainsKey(jd, "username"))
        {
            proxyUsername = kJson.JsonToString(kJson.JsonGetData(jd, "username"));
        }
        if (kJson.JsonContainsKey(jd, "password"))
        {
            proxyPassword = kJson.JsonToString(kJson.JsonGetData(jd, "password"));
        }
        PlayerPrefs.SetString("RENDERPLAYER_PS", kConverter.EncodeBase64(proxyServer));
        PlayerPrefs.SetString("RENDERPLAYER_PU", kConverter.EncodeBase64(proxyUsername));
        PlayerPrefs.SetString("RENDERPLAYER_PP", kConverter.EncodeBase64(proxyPassword));
        proxyRetryDone = false;
        downloadManager.SetProxySettings(proxyServer, proxyUsername, proxyPassword);
    }

    private bool telriliaMode = false;

    public virtual bool GetTelriliaMode()
    {
        return telriliaMode || IsInModeGroup(RenderPlayerModeGroups.TelriLia);
    }

    public virtual void SetTelriliaMode(bool _state)
    {
        telriliaMode = _state;
    }

    public virtual void SwitchToTelriliaMode()
    {
        SetTelriliaMode(true);
    }

	/// <summary>
	/// TelriLia on Android quits; other modes move the Android task to the background through the
	/// current activity.
	/// </summary>
	public virtual void SentAppToBackGround()
	{
        if (playerMode == RenderPlayerMode.TelriLia_Android)
        {
            Application.Quit();
            return;
        }

        RenderSharp.Debug.Log("SentAppToBackGround");

        AndroidJavaClass uPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = uPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		activity.Call<bool>("moveTaskToBack",true);
	}

    /// <summary>
    /// Reads overrides from last to first, then serviceJson; the first non-empty skin wins, null if
    /// none has one.
    /// </summary>
    public virtual string GetSkinTypeFromConfigFiles()
    {
        int i = 0;
        string result = null;

        for(i = dbInitOverrides.Length - 1; i >= 0; i--)
        {
            result = ExtractSkinTypeFromJson(dbInitOverrides[i].text);
            if(!string.IsNullOrEmpty(result))
            {
                return result;
            }
        }

        result = ExtractSkinTypeFromJson(serviceJson.text);
        if (!string.IsNullOrEmpty(result))
        {
            return result;
        }

        return null;
    }

    /// <summary>
    /// Plain text scan: after the quoted key, the rest is split at quotes and piece 1 is the value.
    /// Example: "skin":"Flat","x":1 splits into :, Flat, the comma, x and :1, giving Flat. A key at
    /// position 0 counts as not found, and at least four pieces are required.
    /// </summary>
    public virtual string ExtractSkinTypeFromJson(string json)
    {
        string searchFor = "\"skin\"";
        int foundIndex = json.IndexOf(searchFor);
        string[] splitAt = null;

        if (foundIndex > 0)
        {
            splitAt = json.Substring(foundIndex + searchFor.Length).Split(new char[] { '\"' });
            if(splitAt.Length > 3 && splitAt[1] != "")
            {
                return splitAt[1];
            }
        }

        return null;
    }

    /// <summary>
    /// Losing focus stores the standalone resolution prefs; in TelriLia the host is told with
    /// OnActivate true or false.
    /// </summary>
    public virtual void OnApplicationFocus(bool focused)
    {
        if (!focused)
        {
            SetResolutionSettingsBeforeClose();
        }

        if(kGlobals.telrilia)
        {
            k.events.DoSendJsonMsgToTelriLia("{\"OnActivate\":{\"activate\":\"" + Convert.ToString(focused).ToLower() + "\"}}");
        }
    }

    /// <summary>
    /// Desktop GalvoDex with forcing on writes the screen manager resolution prefs, so the next
    /// start opens windowed at the configured size, 980×610 by default.
    /// </summary>
    public virtual void SetResolutionSettingsBeforeClose()
    {
        if (playerMode == RenderPlayerMode.GalvoDex_Windows || playerMode == RenderPlayerMode.GalvoDex_Mac || playerMode == RenderPlayerMode.GalvoDex_Linux)
        {
            if(forceGalvoDexStandAloneOpenResolution)
            {
                PlayerPrefs.SetInt("Screenmanager Resolution Width", galvoDexStandAloneResWidth);
                PlayerPrefs.SetInt("Screenmanager Resolution Height", galvoDexStandAloneResHeight);
                PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
            }
        }
    }

    /// <summary>
    /// Waits one second so an external open can start a load; Android GalvoDex players with nothing
    /// running or loading then call ThereWasNoExternalOpen.
    /// </summary>
    public virtual IEnumerator GalvodexAndroidNoRunningReturnToWebsite(bool focused)
    {
        yield return new WaitForSeconds(1);

        if (focused)
        {
            
            if (playerMode == RenderPlayerMode.GalvoDex_Android || playerMode == RenderPlayerMode.GalvoDex_Android_Chinese)
            {
                if (!bundleRun && !loadingInProgress)
                {
                    ThereWasNoExternalOpen();
                }
            }
        }
    }

    /// <summary>
    /// Stores the current tick count so IsOpenTimeStampChanged can tell when the key is later
    /// overwritten.
    /// </summary>
    public virtual void UpdateOpenTimeStamp()
    {
        
        openTimeStamp = DateTime.Now.Ticks.ToString();
        PlayerPrefs.SetString(APP_OPEN_TIMESTAMP, openTimeStamp);
        
    }

    /// <summary>
    /// Checks at most once per galvoDexMultiAppTestInSeconds; the timer restarts only while the
    /// stamp is unchanged, so after a change every call checks again.
    /// </summary>
    public virtual void OpenTimeStampChangedHandle()
    {
        if ((Time.realtimeSinceStartup - galvoDexMultiAppTestDelta) > galvoDexMultiAppTestInSeconds)
        {
            if (!IsOpenTimeStampChanged())
            {
                galvoDexMultiAppTestDelta = Time.realtimeSinceStartup;
            }
        }
    }

    public virtual bool IsOpenTimeStampChanged()
    {
        return PlayerPrefs.GetString(APP_OPEN_TIMESTAMP) != openTimeStamp; 
    }

    public virtual bool IsBundleTool()
    {
        return kUtils.IsStringInArray(currentSubCategory, toolCategoryIDs, false) || (currentSubCategory.ToLower().IndexOf(toolCategoryIDPart) > -1);
    }

    /// <summary>
    /// Hides the menu and related buttons for tool scenes once control has its externals; until
    /// then Update retries every frame.
    /// </summary>
    public virtual void TurnOffIconsInMenu3D()
    {
        if(IsBundleTool() && k.control && k.control.HasExternalsBeenSet())
        {
            WriteLog("TurnOffIconsInMenu3D");
            needMenu3DIconHack = false;
            k.control.SetMenu3DVisible(false, true);
            k.control.SetRelatedVisible(false, true);
        }
    }

    public virtual bool IsInModeGroup(RenderPlayerModeGroups group)
    {
        return System.Array.IndexOf(RenderPlayerModeGroup.GetModes(group), playerMode) > -1;
    }

    public virtual bool IsExternalDataMode()
    {
        return !forceInternalDataMode;
    }

    /// <summary>
    /// Each branch writes back the orientation it just matched, so a concrete orientation becomes
    /// the explicitly set one; any other value, such as AutoRotation, is left as it is.
    /// </summary>
    public void LockScreenOrientation()
    {
        if (Screen.orientation == ScreenOrientation.Portrait)
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }
        if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
        {
            Screen.orientation = ScreenOrientation.PortraitUpsideDown;
        }
        if (Screen.orientation == ScreenOrientation.LandscapeLeft)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        if (Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            Screen.orientation = ScreenOrientation.LandscapeRight;
        }
    }

    public virtual void ClearBundleUrlHistory()
    {
        bundleUrlHistory = new string[]{};
    }
}
