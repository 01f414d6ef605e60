/*
 * Drives the app's scene-browser page. It keeps a named list of running loads and fetches scene
 * lists, favorites and recently played items from the server's media API into an array of
 * containers. It then builds a tile for each container, loads its thumbnail, and starts a chosen
 * scene in the render player. Update polls connectivity each frame, starts Init once after login,
 * times out stalled loads, drains queued play requests and retries a failed main page.
 * LoadMainPage is the central path: it resets paging and tiles, picks a source by the current
 * category, then runs LoadImages and AfterDownload, which ends the "MainPage" load. Paging state
 * (pageNumber, maxTile, imageArrayPosition, isLastPage) is shared by LoadMainPage, GetList,
 * LoadMore3D and LoadImages, and most of the work runs as coroutines started on this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using LitJson;
using Debug = RenderSharp.Debug;

[Serializable]
public class GalvoDexFreeViewManager : MonoBehaviour {

	//app functions

	[HideInInspector]
	public string additionalProperties;
	public bool initialized = false;

	/// <summary>
	/// Arguments waiting for OnQuitFromScene; InitLangAndDoAction stores them, and Update starts
	/// OnQuitFromScene with them and clears them once no load is in progress.
	/// </summary>
	object[] onQuitFromSceneParams;

	//---------------------------------------------------------------

	[Space(10)]
	public bool downloadServerEnabled = false;
	[Space(10)]
	public string serverLock = string.Empty;

	public string targetStoreURL;

	public bool internalBundleTest = false;

	//---------------------------------------------------------------

	//res helpers

	public bool isSubscriptionAllowed = true;
	public bool isPlayStoreAllowed = true;

	/// <summary>
	/// Maps the store option to the value kept in targetStoreURL. None and any unlisted value leave
	/// it empty, and one option stores a plain word rather than a web address.
	/// </summary>
	public void SetTargetStore(TargetStoreOption targetStore)
	{
		switch (targetStore) {

		case TargetStoreOption.None:

			targetStoreURL = "";

			break;

		case TargetStoreOption.PlayStore:

			targetStoreURL = "https://play.google.com/store/apps/details?id=com.quanovex.elnono3dviewer";

			break;
		
		case TargetStoreOption.HuaweiAppGallery:

			targetStoreURL = "https://appgallery.huawei.com/app/C103389399";

			break;

		case TargetStoreOption.LeiaLoft:

			targetStoreURL = "LeiaLoft";

			break;

		case TargetStoreOption.AppStore:

			targetStoreURL = "https://itunes.apple.com/us/app/apple-store/id1064850237?mt=8";

			break;

		default:

			targetStoreURL = "";

			break;
		
		}
	}

	public string GetTargetStore()
	{
		return targetStoreURL;
	}

	//---------------------------------------------------------------

	//loading helpers

	[Space(10)]

	bool isLoading = false;
	/// <summary>
	/// Names of loads in progress, kept free of duplicates by SetLoading; IsLoading() is true while
	/// this is non-empty. Entries starting with "Promise " stand for loads announced by SetPromise
	/// but not yet begun.
	/// </summary>
	[Space(10)]
	public string[] loadingProcesses = new string[0];
	/// <summary>
	/// Plain-text copy of the start and finish lines logged by SetLoading, one per line; AddToLog
	/// only ever appends to it.
	/// </summary>
	public string loadingLog;
	public bool logLoadings = true;
	public bool logPromises = false;

	/// <summary>
	/// Set when a list, favorites or recent fetch yields nothing. LoadMainPage then stores
	/// mainPageRequest, and Update calls RestartLoading once no load is running.
	/// </summary>
	bool mainPageLoadingError = false;

	/// <summary>
	/// Arguments of the last main page load that failed, replayed by RestartLoading; null when
	/// there is nothing to retry.
	/// </summary>
	MainPageRequest mainPageRequest;

	/// <summary>
	/// Registers "Promise &lt;name&gt;" so the app counts as loading before the real load starts;
	/// the matching SetLoading(true, name) later removes it. For example, SetPromise("MainPage") in
	/// Init is cleared when LoadMainPage calls SetLoading(true, "MainPage").
	/// </summary>
	public virtual void SetPromise(string procces)
	{
		SetLoading(true, "Promise " + procces);
	}

	void AddToLog(string s)
	{
			loadingLog = loadingLog + s + "\n";
	}

	public virtual void SetLoading(string process)
	{
		SetLoading(true, process);
	}

	/// <summary>
	/// Adds or removes a named load and keeps isLoading in step with the list. Starting a name that
	/// is already present changes nothing, and finishing a name that is absent only re-checks
	/// whether the list is empty. Names containing "Promise" are logged only when logPromises is
	/// set.
	/// </summary>
	public virtual void SetLoading(bool _isLoading, string process)
	{

		// A name is added only if it is absent, so each name is held at most once.
		if (!m3DStatic.ArrayContains(loadingProcesses, process) & _isLoading)
		{
			if(!process.Contains("Promise") || logPromises){
			if(logLoadings){
				Debug.Log("<color=#F38120><----Starting loading: " + process + "----></color>");
				AddToLog("<----Starting loading: " + process + "---->");
			}}

			loadingProcesses = loadingProcesses.Concat(new string[] { process }).ToArray();

		} else if (!_isLoading)
		{
			if(!process.Contains("Promise") || logPromises){
			if(logLoadings){
				Debug.Log("<color=green><----Finished loading: " + process + "----></color>");
				AddToLog("<----Finished loading: " + process + "---->");
				}}

			loadingProcesses = m3DStatic.RemoveFromArray(loadingProcesses, process);

		}

		// Runs on every call, so finishing the last load (or finishing any name while the list is
		// already empty) logs, clears isLoading and asks the app state to refresh.
		if (loadingProcesses.Length == 0)
		{
			if(!process.Contains("Promise") || logPromises){
			if(logLoadings){
				Debug.Log("<color=#FF0000><----All loading finished----></color>");
				AddToLog("<----All loading finished---->");
			}}
			isLoading = false;
			app.state.RefreshCurrentState();
		} else
		{
			isLoading = true;
		}

		// Starting or finishing a load also drops its pending promise. The nested call looks for
		// "Promise Promise <name>", so the recursion goes deeper only if such a name was itself
		// registered.
		if (IsLoading("Promise " + process))
		{
			SetLoading(false, "Promise " + process);
		}
	}

	public virtual bool IsLoading()
	{
		return isLoading;
	}

	public virtual bool IsLoading(string process)
	{
		if (m3DStatic.ArrayContains(loadingProcesses, process))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// The flag argument is ignored; this returns the oldest registered name while loading,
	/// otherwise an empty string.
	/// </summary>
	public virtual string IsLoading(bool returnLoadingName)
	{
		if (isLoading && (loadingProcesses.Length > 0))
		{
			return loadingProcesses[0];
		}
		return string.Empty;
	}
	/// <summary>
	/// Drops every load at once, without the logging and the state refresh that SetLoading does
	/// when the list becomes empty.
	/// </summary>
	public virtual void ClearLoadings()
	{
		loadingProcesses = new string[0];
		isLoading = false;
	}

	//---------------------------------------------------------------

	string sessionId = "";
	public virtual string GetSessionID()
	{
		return sessionId;
	}

	/// <summary>
	/// Stores the web session id and forwards the same value to the render player. An empty value
	/// is accepted, and it makes GetScenesFromJSON try to read a session id from the next list
	/// response.
	/// </summary>
	public virtual void SetSessionID(string s)
	{
		if (string.IsNullOrEmpty(s))
		{
			Debug.Log("Setting SessionID to empty");
		} else
		{
			Debug.Log("Setting SessionID");
		}
		sessionId = s;

		RenderPlayer.renderPlayer.SetSessionID(s);
	}

	//---------------------------------------------------------------

	public int randomizeHead = 0;

	public virtual int GetRandomizeHead()
	{
		return randomizeHead;
	}

	public virtual void SetRandomizeHead(int i)
	{
		randomizeHead = i;
	}


	//---------------------------------------------------------------

	public virtual void Setup(string serverLock, bool isSubscriptionAllowed, bool isPlayStoreAllowed, TargetStoreOption targetStore)
	{
		this.serverLock = serverLock;
		this.isSubscriptionAllowed = isSubscriptionAllowed;
		this.isPlayStoreAllowed = isPlayStoreAllowed;
		SetTargetStore(targetStore);
		targetStoreURL = GetTargetStore();
	}

	//-----------------------------------------------
	//app functions

	[Space(10)]
	public GalvodexLoginInfo galvodexLoginInfo = new GalvodexLoginInfo();
	public GalvodexProfileInfo galvodexProfileInfo;

	/// <summary>
	/// Lets Init run the login flow only once; later Init calls skip it even if the subscription
	/// type is still authenticating.
	/// </summary>
	bool autoLogin = true;

	public int buildNumber = 1;

	
	[Space(10)]

	public bool showNetDialogOnStart = false;

	[Space(10)]

	public string languageId = "";
	[Tooltip("Fallback nyelv ha egy serviceben nem található a fordítás.")]
	public string defaultLanguageId = "en";

	public string categoryFilter = "";

	/// <summary>
	/// Number of tiles that may still lack an image when Update calls SetContainers. With 12
	/// containers and the default of 3, the call happens once 9 images are loaded.
	/// </summary>
	public int containerLoadTreshold = 3;

	public bool watchSwipe = true;

	/// <summary>
	/// Seconds added to pingTime while offline; Update moves pingTime forward only after the
	/// previous deadline has passed.
	/// </summary>
	public float pingTimeModifier = 5f;

	public float pingTime = 0f;
	public string htmlURL = "";

	/// <summary>
	/// Seconds since the last LoadMainPage start after which Update sets error if doneLoading is
	/// still false.
	/// </summary>
	int timeOut = 30;
	float timeSinceLastStart = 0;

	string backupWebSessionID = "";
	GalvoDexSceneAccessDataStruct galvoDexSceneAccessData = new GalvoDexSceneAccessDataStruct();

	//------------------

	public string lexikonId = "";
	public string loginToken = "";

	public bool callingMainPageAtStartup = true;

	//------------------

	[Space(10)]

	public GameObject pageScroll;
	public GameObject pageHolder;

	public GameObject pageState;
	public bool isLoadingActive = false;

	public GameObject loadingScreen;

	public GameObject errorImage;
	public GameObject restartButton;

	public string searchText;

	//------------------

	[Space(10)]

	public bool updatePages;
	public bool fadeInPage;
	/// <summary>
	/// Set at the end of LoadMainPage and LoadMore3D. While it is false, Update may time the load
	/// out, OnClick3DSceneId queues play requests and OnClick3D ignores clicks.
	/// </summary>
	public bool doneLoading = false;
	public bool error = false;

	//------------------

	public bool addedToRecivers = false;
	public bool initProjects = false;
	public bool containersSet = false;
	//------------------

	[Space(10)]
	public int numberOfTilesPerPage;
	public int maxTile;

	public int imageArrayPosition = 0;
	public int imageLoadedCount = 0;

	/// <summary>
	/// Divides the tiles of one LoadImages pass to choose the tile at which the loading background
	/// is hidden; see LoadImages.
	/// </summary>
	public int visibleDivider = 4;
	public int pageNumber = 1;

	/// <summary>
	/// Scene entries for the page, in display order. LoadMainPage empties it, GetList appends
	/// entries it does not already hold, and GetFavorites and GetRecent replace it.
	/// </summary>
	public GalvoDex3DContainer[] containers = new GalvoDex3DContainer[0];

	public bool isLastPage = false;

	public Transform sceneTilePrefab;

	public bool ignoreReset = false;

	public TextAsset testHTML;

	//------------------
	public GameObject moreButton;
	public Image profileImage;
	//------------------
	public bool randomizeList = false;

	/// <summary>
	/// Play requests made before doneLoading was set; Update starts one per frame once loading is
	/// done and no other load is running.
	/// </summary>
	public GalvoDex3DContainer[] playQueue;

	//app functions end
	//-----------------------------------------------

	private bool wwwError = false;
	GameObject virtualCM;
	CanvasGroup pageStateGroup;
	GalvoDex3DContainer[] tempArr;

	bool invalidHTML = false;
	private bool isAlreadyTimedOut = false;

	private Image profileImg;
	private GameObject noSearchResultsMsg;

	Vector2 lastScreenSize;
	ScreenOrientation lastOrientation;

	public bool randomizeCallback;
	public bool randomizeCallbackNeeded;

	string[] _screenshotTitleArray = new string[3];

	public SupportedLanguage[] appSupportedLanguages = new SupportedLanguage[0];

	public string[] alreadyExist = new string[0];

	public GalvoDexFreeViewManager()
	{
		maxTile = numberOfTilesPerPage;
	}

	public virtual void Awake()
	{
		if (!logLoadings)
		{
			Debug.Log("<color=#FF0000><----Loading Log Disabled----></color>");
		}

		// The server lock is applied only if a GalvoDexAppServer object exists in the scene.
		// Otherwise it is only logged.
		if (serverLock != string.Empty)
		{
			if (FindObjectOfType<GalvoDexAppServer>())
			{
				app.server.ServerLock(serverLock);
			}
			else
			{
				Debug.LogError("Nem sikerült aktiválni a server lock-ot!");
			}
		}

		// maxTile is the index limit for LoadImages, so each page starts with one page's worth of
		// tiles.
		maxTile = numberOfTilesPerPage;

		app.controller = this.GetComponent<GalvoDexAppController>();

		// Requests a new id from the download manager at startup; GetList requests one again when
		// a list call fails with invalid_token.
		StartCoroutine(RenderPlayer.downloadManager.GetNewMwId());


	}

	public virtual void Start()
	{
		StartCoroutine(app.server.CheckUpdates());
		// The page state group starts fully transparent.
		pageStateGroup = pageState.GetComponent<CanvasGroup>();
		pageStateGroup.alpha = 0f;
	}

	/// <summary>
	/// Replays the last failed LoadMainPage with the same url and search flag; does nothing if no
	/// failure was stored.
	/// </summary>
	public virtual void RestartLoading()
	{
		if (mainPageRequest != null)
		{

			StartCoroutine(LoadMainPage(mainPageRequest.htmlUrl, mainPageRequest.isSearchResultPage));
		}
	}

	/// <summary>
	/// Runs each frame. When online it clears the "Internet" load, shows the data-usage dialog if
	/// needed, and drives startup, timeouts, queued plays and tile setup. When offline without
	/// offline mode it registers "Internet" as loading so the background stays up. It also sets the
	/// frame rate and runs pending OnQuitFromScene work.
	/// </summary>
	public virtual void Update()
	{

		if (app.server.internet.online)
		{
			if (IsLoading("Internet"))
			{
				SetLoading(false, "Internet");
			}



			// Proceeds unless the dialog was requested while on a mobile connection without
			// unlimited data; in that case the else branch shows the dialog every frame until that
			// changes. Once this branch is entered, the dialog is no longer requested.
			if (showNetDialogOnStart && app.server.internet.IsMobile() && app.server.internet.unlimitedDataUsage
			   || !showNetDialogOnStart || !app.server.internet.IsMobile())
			{		

				showNetDialogOnStart = false;

				// More than timeOut seconds of real time since LoadMainPage started, with no
				// finished load, marks an error.
				if (!doneLoading && !error && Time.realtimeSinceStartup - timeSinceLastStart > timeOut && !isAlreadyTimedOut)
				{
					error = true;
				}

				if (doneLoading && !error)
				{
					fadeInPage = true;
				}

				// Dequeues the head by nulling it and passing the array through
				// m3DStatic.CleanArray, then plays it; because doneLoading is true,
				// OnClick3DSceneId does not queue it again.
				if (playQueue.Length > 0 && doneLoading && !IsLoading())
				{
					GalvoDex3DContainer _container = playQueue[0];

					playQueue[0] = null;
					playQueue = m3DStatic.CleanArray(playQueue);

					OnClick3DSceneId(_container);

				}

				// First main page load: Init runs once, after login has finished and while no
				// "View" load is active.
				if (!app.controller.isLoginInProgress && !IsLoading("View"))
				{
					if (callingMainPageAtStartup)
					{
						callingMainPageAtStartup = false;
						StartCoroutine(Init());
					}
				}

				if (doneLoading)
				{
					// Finishes tile setup once nearly all images are in (within
					// containerLoadTreshold) and there is no login in progress and no app error;
					// containersSet limits this to once per page load.
					if (imageLoadedCount >= containers.Length - containerLoadTreshold 
                        && !app.controller.isLoginInProgress 
                        && !app.controller.appError
				        && containersSet == false)
					{
						SetContainers();
						if (containersSet) // A Projekt kontrollerek betöltöttek már
						{
							isLoadingActive = false;
                            app.controller.ScrollToggle(true);

						}
					}
				}

			} else
			{
				app.server.ShowNetDialog();		
			}

			// A failed main page is retried only when every other load has ended.
			if (!IsLoading() && mainPageLoadingError)
			{
				RestartLoading();
			}
		} else if (!app.offline.IsOfflineModeActivated())
		{
			// Registers the "Internet" load every frame while offline (duplicates are ignored);
			// the online branch removes it.
			StartCoroutine(app.loading.SetBackgroundImmediate(true));
			SetLoading("Internet");

			if (Time.time > pingTime)
			{
				pingTime = Time.time + pingTimeModifier;
			}
		}

		// In save-energy mode the frame rate drops to 25 while the list is still and returns to 70
		// during any vertical scroll.
		if(app.options.isSaveEnergy){

			if(Mathf.Abs(app.scrollRect.velocity.y) > 0){

				Application.targetFrameRate = 70;

			} else {

				Application.targetFrameRate = 25;
			
			}

		} else {

			Application.targetFrameRate = 70;
		
		}

		// Waits until no load runs, so language init and other loads finish before the scene-exit
		// action; the parameters are cleared right after the start so the action runs once.
		if(onQuitFromSceneParams != null && !IsLoading()){

			StartCoroutine(OnQuitFromScene(onQuitFromSceneParams));
			onQuitFromSceneParams = null;

		}
	}

	/// <summary>
	/// Startup sequence: announces the main page, runs login once if the user is still
	/// authenticating, resets category and search, then loads the main page, in suggestions mode
	/// for premium users.
	/// </summary>
	public virtual IEnumerator Init()
	{
		SetPromise("MainPage");
		if (galvodexLoginInfo.subscriptionType == SubscriptionType.authenticating)
		{
			if (autoLogin)
			{
				autoLogin = false;
				// Login is awaited, so options are applied and the subscription type below is read
				// only after it ends.
				yield return StartCoroutine(app.login.Init());
			}

			StartCoroutine(app.controller.SetOptions(app.prefs.GetData(), false));
		}

		app.category.currentCategory = CatType.ALL;
		app.category.previousCategory = CatType.ALL;
		searchText = "";

		// Premium users get the suggested list: SetSuggestionsMode sets the search text, and the
		// true flag makes GetList send it as the search parameter.
		if (galvodexLoginInfo.subscriptionType == SubscriptionType.premiumUser)
		{
			yield return StartCoroutine(SetSuggestionsMode());
			StartCoroutine(LoadMainPage(htmlURL, true));
		} else
		{
			StartCoroutine(LoadMainPage(htmlURL));
		}
	}

	/// <summary>
	/// Switches the next load to the suggested list: searchText becomes the suggested tag, the more
	/// button is shown and GetList shuffles the results. AfterDownload clears randomizeList again
	/// for free and premium users. The overload below also sets categoryFilter to "SUG".
	/// </summary>
	public virtual IEnumerator SetSuggestionsMode()
	{
		searchText = app.SUGGESTED_TAG;

        app.controller.ShowMore(true);
		randomizeList = true;
		yield return null;
	}

	public virtual IEnumerator SetSuggestionsMode(string cat)
	{
		searchText = app.SUGGESTED_TAG;
		categoryFilter = "SUG";

        app.controller.ShowMore(true);
		randomizeList = true;
		yield return null;
	}

	public virtual IEnumerator InitLang(string languageId)
	{
		yield return StartCoroutine(InitLang(languageId, true));
	}

	/// <summary>
	/// A language stored in preferences wins; otherwise the given id is used and saved in uppercase
	/// form. The method also hides the parent of the virtual camera menu until Load3D shows it
	/// again, and clears htmlURL.
	/// </summary>
	public virtual IEnumerator InitLang(string _languageId, bool autoLoginEnabled)
	{
		app.login.skipAutologin = !autoLoginEnabled;

		Debug.Log("INIT LANG");

		initialized = true;

		SetLoading("InitLang");

		UserData uData = app.prefs.GetData();

		if ((VirtualCameraMenu)FindObjectOfType(typeof(VirtualCameraMenu)))
		{
			virtualCM = ((VirtualCameraMenu)FindObjectOfType(typeof(VirtualCameraMenu))).gameObject.transform.parent.gameObject;
			virtualCM.SetActive(false);
		} 

		if (string.IsNullOrEmpty(app.prefs.GetData().language)) {
			languageId = _languageId;
			uData.language = LanguageData.GetUppercaseLanguageId(languageId);
			app.prefs.SetData(uData);
		}else{
			languageId = uData.language;
		}

		Debug.Log("INIT LANG LANGUAGE_ID: " + _languageId + " => " + languageId);
		yield return StartCoroutine(app.language.InitLanguage());

		htmlURL = "";
	}

	/// <summary>
	/// Clears the bundle history, keeps the loading background up and initialises the language,
	/// then leaves _params for Update to pass to OnQuitFromScene once loads have ended.
	/// </summary>
	public virtual IEnumerator InitLangAndDoAction(string preferableLanguage, object[] _params, bool enableAutoLogin)
	{
		RenderPlayer.renderPlayer.ClearBundleUrlHistory();
		
		app.loading.ForceBackgrounUntilAllLoadingFinished();

		yield return StartCoroutine(InitLang(preferableLanguage, enableAutoLogin));

		onQuitFromSceneParams = _params;

	}

	/// <summary>
	/// Called when leaving a 3D scene. It sets up tiles again if a profile exists, calls RateOnExit
	/// unless the device model name contains the given marker, clears all loads, finishes any
	/// toasts still animating and re-enables QR scanning.
	/// </summary>
	public virtual void OnExit3D()
	{
		RenderPlayer.renderPlayer.ClearBundleUrlHistory();

		if (galvodexProfileInfo != null)
		{
			SetContainers();
		}
		
		if (app.controller && !SystemInfo.deviceModel.Contains("LitByLeia"))
		{
			app.controller.RateOnExit();
		}

		ClearLoadings();

		// Each animation whose callback object is a toast clone is finished directly through
		// GalvoDexAppToast.
		GalvoDexAppAnimation[] animations = FindObjectsOfType(typeof(GalvoDexAppAnimation)) as GalvoDexAppAnimation[];

		for (int i = 0; i < animations.Length; i++)
		{
			if (animations[i] && animations[i].callbackObject && animations[i].callbackObject.name == "Toast_Prefab(Clone)")
			{
				GalvoDexAppToast.ToastFinished(animations[i].callbackObject);
			}
		}

        if (app.qr)
        {
            app.qr.SetScanEnabled(true);
        }
	}


	/// <summary>
	/// Ignored while any load is running, so repeated taps during a load start no extra page
	/// requests.
	/// </summary>
	public virtual void LoadMore()
	{
        if(!IsLoading()){
		StartCoroutine(LoadMore3D());
        }
	}

	/// <summary>
	/// Grows the window by one page and fetches the next server page, unless the list is the
	/// suggested one or the server has no more pages and all fetched tiles are shown. Example: with
	/// 10 tiles per page, maxTile goes from 10 to 20. If isLastPage is set but 15 containers are
	/// held, no fetch happens and only LoadImages runs, for the rest of the 15.
	/// </summary>
	IEnumerator LoadMore3D()
	{
		if (!isLastPage || containers.Length > maxTile)
		{
			if (app.category.currentCategory != CatType.SUG)
			{
				// maxTile grows before the fetch so that the LoadImages call below covers the new
				// page.
				maxTile = maxTile + numberOfTilesPerPage;
				isLoadingActive = true;

				app.loading.LoadMore(true);
				app.controller.ScrollToggle(false);

				if (!isLastPage)
				{

					if (app.category.currentCategory == CatType.FAV)
					{
		                    yield return StartCoroutine(GetFavorites());


					}
					else if(app.controller.searchActive)
					{ 

						yield return StartCoroutine(GetList(categoryFilter, false, true));
					}
					else
					{
						yield return StartCoroutine(GetList(categoryFilter, false, false));
					}
				}
					yield return StartCoroutine(LoadImages());

				doneLoading = true;
				isLoadingActive = false;
				app.loading.LoadMore(false);

				m3DStatic.FindObject("MoreHolder").GetComponent<GalvoDexAndroidFade>().FadeOutWithWait();
				
				// Hides the more button when prefs report nothing more in the special category.
				if (!app.prefs.IsThereMoreInSpecialCategory())
		            app.controller.ShowMore(false);
					    
			}
		}
		app.views.SetScrollBasedOnHeader();
	}

	/// <summary>
	/// Restores the screen saved on the back stack: a category, a search, or otherwise the main
	/// page.
	/// </summary>
	public virtual void LoadFromStatusHistory(AppStatus lastAppStatus)
	{
		Debug.Log("Loading last app status: " + lastAppStatus.activity.ToString() + " with parameters : " + lastAppStatus.extra);
		if (lastAppStatus.activity == MainActivity.Category)
		{
			app.category.CallCategoryPicker(lastAppStatus.extra);
		}
		else if (lastAppStatus.activity == MainActivity.Search)
		{
			StartCoroutine(app.search.Search((lastAppStatus.extra)));
		}
		else
		{
			StartCoroutine(ReloadMainPage());
        }
	}

	/// <summary>
	/// Sets the filter, records it for the back button, clears the search and loads the category,
	/// with the filter appended to htmlURL.
	/// </summary>
	public virtual void SetCategoryFilter(CatType catID)
	{
		categoryFilter = "";
		categoryFilter = "" + catID.ToString();
		app.category.currentCategory = catID;
		app.backButton.Push(new AppStatus(MainActivity.Category, catID.ToString()));

		app.search.ResetSearch();

		StartCoroutine(LoadMainPage(htmlURL + categoryFilter));
	}

	/// <summary>
	/// String form of the method above. The text must name a CatType member, or Enum.Parse throws
	/// before the back stack or the page changes.
	/// </summary>
	public virtual void SetCategoryFilter(string catID)
	{
		categoryFilter = "";
		categoryFilter = "" + catID;
		app.category.currentCategory = (CatType)Enum.Parse(typeof(CatType), categoryFilter);
		app.backButton.Push(new AppStatus(MainActivity.Category, catID));

		app.search.ResetSearch();

		StartCoroutine(LoadMainPage(htmlURL + categoryFilter));

	}

	/// <summary>
	/// Records the search for the back button, turns spaces into '+', and loads the results as a
	/// search page. It then ends a "Search" load, which only removes the name if a caller
	/// registered it.
	/// </summary>
	public virtual IEnumerator DoSearch(string _searchText)
	{
		app.backButton.Push(new AppStatus(MainActivity.Search, _searchText));
		app.controller.searchActive = true; // Backbutton re logika miatt

		searchText = _searchText.Replace(" ", "+");

		yield return StartCoroutine(LoadMainPage("", true));

		app.manager.SetLoading(false, "Search");

	}

	public virtual IEnumerator LoadMainPage()
	{
		yield return StartCoroutine(LoadMainPage(htmlURL, false));
	}

    public virtual IEnumerator LoadMainPage(bool _isSearchResultsPage)
    {
        yield return StartCoroutine(LoadMainPage(htmlURL, _isSearchResultsPage));
    }

    public virtual IEnumerator LoadMainPage(string _htmlURL)
	{

        yield return StartCoroutine(LoadMainPage(_htmlURL, false));
    }

    /// <summary>
    /// Loads the main page from scratch, and only when online. If a "MainPage" load is already
    /// running, only the ad setup, download clearing and search reset happen. Otherwise it resets
    /// paging and tiles, picks a source by category, builds tiles through LoadImages, sets the more
    /// button and finishes through AfterDownload.
    /// </summary>
    public virtual IEnumerator LoadMainPage(string _htmlURL, bool _isSearchResultsPage)
	{

		//csak akkor töltse le a mainpaget ha van internet 

		if (app.server.internet.online)
		{
			// In the big view, when no ad container is set yet, one is picked by subscription:
			// premium, user for type none, and guest for any other type.
			if(app.views.activeView.type == ViewType.big && app.controller.GetAdvertisementType() == AdvertisementType.none){
				if(app.manager.galvodexLoginInfo.subscriptionType == SubscriptionType.premiumUser){
					app.controller.SetAdvertisementContainer(AdvertisementType.premium);
				} else if(app.manager.galvodexLoginInfo.subscriptionType == SubscriptionType.none){
					app.controller.SetAdvertisementContainer(AdvertisementType.user);
				} else {
					app.controller.SetAdvertisementContainer(AdvertisementType.guest);
				}
			}

			// Pending downloads from the previous page are dropped before the new list is
			// requested.
			RenderPlayer.downloadManager.ClearDownloads();

		    mainPageRequest = null;
		    mainPageLoadingError = false;
		    app.search.EnableSearch();
		    app.controller.searchActive = false;

		    if (!IsLoading("MainPage"))
		    {

		        SetLoading(true, "MainPage");

		        timeSinceLastStart = Time.realtimeSinceStartup;
		        error = false;

		        containers = new GalvoDex3DContainer[0];

				maxTile = numberOfTilesPerPage;
		        pageNumber = 1;

		        randomizeHead = 0; //bug solve

		        containersSet = false;
		        imageLoadedCount = 0;

		        if (!_isSearchResultsPage)
		        {
		            searchText = "";
		        }
		        bool isSearchResultsPage = _isSearchResultsPage;

                // Free and premium users in the all category get the suggested list, fetched as a
                // search even when the caller did not ask for one; in every other case shuffling
                // is turned off.
                if ((galvodexLoginInfo.subscriptionType == SubscriptionType.none || galvodexLoginInfo.subscriptionType == SubscriptionType.premiumUser)
                   && app.category.currentCategory == CatType.ALL)
		        {
		            yield return StartCoroutine(SetSuggestionsMode());
		            isSearchResultsPage = true;
		        }
		        else
		        {
		            randomizeList = false;
		        }

		        if (!isSearchResultsPage)
		        {
		            app.controller.searchActive = false;
		        }

		        // Destroys the old tiles before new ones are made; containers was already emptied
		        // above.
		        yield return StartCoroutine(Reset());

		        doneLoading = false;
		        fadeInPage = false;

		        // Search pages send no category filter.
		        categoryFilter = isSearchResultsPage ? "" : categoryFilter;

		        // Only a plain main page (no search text, and the all category or none) is pushed
		        // on the back stack here; category and search pages are pushed by their own
		        // callers.
		        if (searchText == "")
		        {
		            if (app.category.currentCategory == CatType.ALL || app.category.currentCategory == CatType.None)
		            {
		                app.backButton.Push(new AppStatus(MainActivity.MainPage, string.Empty));
		            }
		        }

		        SceneResults scrl = new SceneResults();

		        yield return StartCoroutine(BeforeDownload());

		        if (app.category.currentCategory == CatType.FAV)
		        {
		            yield return StartCoroutine(GetFavorites());


		        }
		        else if (app.category.currentCategory == CatType.REC)
		        {
                    yield return StartCoroutine(GetRecent());

		        }
		        else if (app.category.currentCategory == CatType.SUG)
		        {
		            // SetSuggestionsMode("SUG") is not awaited, but a Unity coroutine runs up to
		            // its first yield inside StartCoroutine, so searchText is already set when
		            // GetList runs.
		            StartCoroutine(SetSuggestionsMode("SUG"));
		            yield return StartCoroutine(GetList(categoryFilter, true, true));

		        }
		        else if (app.category.currentCategory == CatType.OFF)
		        {
                    // The offline category hands the page to the offline module without waiting
                    // for it.
                    StartCoroutine(app.offline.LoadOfflineMainPage(false));

		        }
		        else
		        {
					yield return StartCoroutine(GetList(categoryFilter, true, isSearchResultsPage));
		        }

		        // On failure no tiles are built, and this call's own arguments are kept so Update
		        // can retry them through RestartLoading.
		        if (!mainPageLoadingError)
		        {
		            yield return StartCoroutine(LoadImages());
		        }
		        else
		        {
		            mainPageRequest = new MainPageRequest(_htmlURL, _isSearchResultsPage);
		        }

		        doneLoading = true;
				// Shows the more button only when more pages or unshown tiles remain, the category
				// is not suggested, and prefs report more in the special category.
				if (!isLastPage || containers.Length > maxTile)
				{
					if (app.category.currentCategory != CatType.SUG && app.prefs.IsThereMoreInSpecialCategory())
					{
						app.controller.ShowMore(true);
					} else {
						app.controller.ShowMore(false);
					}
				} else
				{
					app.controller.ShowMore(false);
				}
				// AfterDownload ends the "MainPage" load, which lets Update retry a failure or
				// play queued requests.
				yield return StartCoroutine(AfterDownload());
            }
		}
		else
		{
			Debug.LogError("Nincs internet, nem tudjuk betölteni a kért tartalmat.");
		}
	}

	/// <summary>
	/// Full reload of the current page behind the loading background. It clears the children of
	/// pageHolder (with different arguments for the big view), then reloads as search results when
	/// there is a real search or the suggested category, and as a plain main page otherwise.
	/// </summary>
	public virtual IEnumerator ReloadPage()
	{
		yield return StartCoroutine(app.loading.SetBackgroundImmediate(true));

		SetLoading("ReloadPage");

		// kell az adott display type szerint törölni
		if (app.views.activeView.type == ViewType.big)
		{
			m3DStatic.DestroyAllChildren(pageHolder, 1, 0);
		} else
		{
			m3DStatic.DestroyAllChildren(pageHolder, 0, 0);
		}

		if (searchText != "" && (searchText != app.SUGGESTED_TAG || app.category.currentCategory == CatType.SUG))
		{
			yield return StartCoroutine(LoadMainPage(true));
		} else
		{
			yield return StartCoroutine(LoadMainPage());
		}
		SetLoading(false, "ReloadPage");
	}

	/// <summary>
	/// Non-coroutine variant: a non-empty search text reloads the search results, otherwise the
	/// given category is set and loaded. The loads it starts are not awaited, so its "ReloadPage"
	/// load ends at once.
	/// </summary>
	public virtual void DirectReloadPage(string _category, string _searchText)
	{
		app.manager.SetLoading("ReloadPage");

		if (app.views.activeView.type == ViewType.big)
		{
			m3DStatic.DestroyAllChildren(pageHolder, 1, 0);
		}
		else
		{
			m3DStatic.DestroyAllChildren(pageHolder, 0, 0);
		}

		if(_searchText != "")
		{
			searchText = _searchText;
		} else 
		{
			searchText = _searchText;
		}

		if (searchText != "")
		{
			StartCoroutine(LoadMainPage("", true));
		}
		else
		{
			SetCategoryFilter(_category);
		}

		app.manager.SetLoading(false, "ReloadPage");

	}

	/// <summary>
	/// Resets search, category, view and paging like ReloadMainPage but loads nothing; it neither
	/// destroys tiles nor changes containers.
	/// </summary>
	public virtual IEnumerator ResetWithoutLoad()
	{
		app.search.ResetSearch();
		searchText = string.Empty;
		app.category.CategoryReset();
		app.category.currentCategory = CatType.None;
		app.category.previousCategory = CatType.None;
		categoryFilter = string.Empty;
		if (app.views.activeView.type == ViewType.list)
		{
			yield return StartCoroutine(app.views.SetViewToggle());
		}

		mainPageRequest = null;
		mainPageLoadingError = false;

		maxTile = numberOfTilesPerPage;
		pageNumber = 1;

		randomizeHead = 0; //bug solve

		containersSet = false;
		imageLoadedCount = 0;
	}

	/// <summary>
	/// Clears search and category, switches a list view back through SetViewToggle, then runs Init
	/// again, which loads the main page.
	/// </summary>
	public virtual IEnumerator ReloadMainPage()
	{
		yield return StartCoroutine(app.loading.SetBackgroundImmediate(true));
		SetLoading("ReloadMainPage");

		app.search.ResetSearch();
		searchText = string.Empty;
		app.category.CategoryReset();
		app.category.currentCategory = CatType.None;
		app.category.previousCategory = CatType.None;
		categoryFilter = string.Empty;
		if (app.views.activeView.type == ViewType.list)
		{
			yield return StartCoroutine(app.views.SetViewToggle());
		}
		yield return StartCoroutine(Init());
		app.manager.SetLoading(false, "ReloadMainPage");
	}

	public virtual int GetNumberOfTiles()
	{
		return containers.Length;
	}

	public virtual IEnumerator ResetLoading()
	{
		error = false;
		doneLoading = false;
		fadeInPage = false;
		yield return StartCoroutine(Reset());
	}

	public virtual void CallReloadPage()
	{
		StartCoroutine(ReloadPage());
	}

	/// <summary>
	/// Initialises every GalvoDexAppProject found in the scene and marks the page as set up, so
	/// Update does not repeat this.
	/// </summary>
	public virtual void SetContainers()
	{
		GalvoDexAppProject[] existingContainers = FindObjectsOfType<GalvoDexAppProject>();

		for (int i = 0; i < existingContainers.Length; i++)
		{
			existingContainers[i].InitProject();
		}

		containersSet = true;
	}




	public virtual IEnumerator Reset()
	{
		yield return StartCoroutine(Reset(false));
	}

	/// <summary>
	/// Destroys each container's tile object and every cloned project, and rewinds
	/// imageArrayPosition to 0. The container entries stay unless clearContainers is true.
	/// </summary>
	public virtual IEnumerator Reset(bool clearContainers)
	{
		int i = 0;
		for (i = 0; i < containers.Length; i++)
		{
			DestroyImmediate(containers[i].obj);
		}

		imageArrayPosition = 0;

		//kill all the existing bundles
		yield return StartCoroutine(HardReset());

		if (clearContainers)
		{
			containers = new GalvoDex3DContainer[0];
		}
	}

	/// <summary>
	/// Destroys only scene projects whose object name contains "Clone", which Unity adds to
	/// instantiated copies, and leaves objects placed in the scene.
	/// </summary>
	public virtual IEnumerator HardReset()
	{
		GalvoDexAppProject[] existingContainers = FindObjectsOfType<GalvoDexAppProject>();

		for (int i = 0; i < existingContainers.Length; i++)
		{
			if (existingContainers[i].gameObject.name.Contains("Clone"))
			{
				DestroyImmediate(existingContainers[i].gameObject);
			}
		}
		yield return null;
	}

	/// <summary>
	/// Fetches one or more pages into a fresh stack, then merges it into containers. An empty
	/// result on a non-search page counts as a failure: the user is logged out if a login token
	/// exists and mainPageLoadingError is set. An empty search result is not an error.
	/// </summary>
	IEnumerator GetList(string category, bool reset, bool isSearchResultsPage)
    {
        GalvoDex3DContainerStack cs = new GalvoDex3DContainerStack();

		yield return StartCoroutine(GetList(cs, category, reset, isSearchResultsPage));

		if (cs.containers.Length == 0 && !isSearchResultsPage) {
		
			Debug.LogError("Lista betöltése nem sikerült.");

			//hiba esetén, amikor van már aktív user, ki kell léptetni

			if (app.manager.galvodexLoginInfo != null && !kUtils.StringEmpty(app.manager.galvodexLoginInfo.loginToken)) {

				yield return StartCoroutine(app.login.Logout(true));
			
			}

			mainPageLoadingError = true;

		} else
		{
			// Shuffling happens before the merge, so it changes only the order of the newly
			// fetched entries.
			if (randomizeList)
			{
				cs = m3DStatic.RandomizeContainerStack(cs);
			}

			// Entries that m3DStatic.ArrayContains finds in containers are skipped, so a page
			// fetched again adds no duplicate tiles.
			foreach (GalvoDex3DContainer c in cs.containers)
			{
				if (!m3DStatic.ArrayContains(containers, c))
				{
					containers = containers.Concat(new GalvoDex3DContainer[] { c }).ToArray();
				}
			}
		}
       
    }

    /// <summary>
    /// Calls the list API starting at pageNumber, fills cs, and updates isLastPage and the more
    /// button. It normally fetches one page; the loop below can fetch more.
    /// </summary>
    IEnumerator GetList(GalvoDex3DContainerStack cs, string cat, bool reset, bool isSearchResultsPage)
    {

		bool isMainPageFromSearch = false;

		if (searchText == app.SUGGESTED_TAG)
		{
			isMainPageFromSearch = true;
		}

		// Removes an earlier no-results placeholder before new results arrive.
		if (noSearchResultsMsg) {

			DestroyImmediate(noSearchResultsMsg);
			noSearchResultsMsg = null;

		}


        // ignoreReset, set by BeforeDownload, skips the page reset once and is then cleared.
        if (!ignoreReset)
        {
            if (reset)
            {
                pageNumber = 1;
                cs.containers = new GalvoDex3DContainer[0];
            }

        } else
        {
			ignoreReset = false;
        }

		// Starts with one request. In the suggested all-category search, each response with more
		// pages than requests so far adds one more, so every page is read. With 3 pages, iteration
		// is 2 after page 1 and 3 after page 2, and the loop ends after page 3.
		int iteration = 1;

		for(int i = 1; i <= iteration; i++){

	        // Query parameters, in order: player version, fixed type and related flags, then
	        // either the search text or the category with the page size, then the page number.
	        // Search requests send no page size.
	        ParameterObject[] parObj = new ParameterObject[0];
	        parObj = parObj.Concat(new ParameterObject[] { new ParameterObject("m3dplayer_version", RenderPlayer.renderPlayer.versionNumberPrefix + "." + RenderPlayer.renderPlayer.versionNumber.ToString()) }).ToArray();
	        parObj = parObj.Concat(new ParameterObject[] { new ParameterObject("type", "7") }).ToArray();
	        parObj = parObj.Concat(new ParameterObject[] { new ParameterObject("with_related", "0") }).ToArray();

	        if (isSearchResultsPage)
	        {
	            parObj = parObj.Concat(new ParameterObject[] { new ParameterObject("search", searchText) }).ToArray();
	        }
	        else
	        {
	            parObj = parObj.Concat(new ParameterObject[] { new ParameterObject("subject_id", cat) }).ToArray();
	            parObj = parObj.Concat(new ParameterObject[] { new ParameterObject("items_per_page", numberOfTilesPerPage.ToString()) }).ToArray();
	        }

	        parObj = parObj.Concat(new ParameterObject[] { new ParameterObject("page", pageNumber.ToString()) }).ToArray();

	        // The path includes the uppercase language id; GalvoDexAppUtils.EscapeURL joins it
	        // with the parameters.
	        string url = GalvoDexAppUtils.EscapeURL((app.server.CreateUrl(true) + "/" + LanguageData.GetUppercaseLanguageId(languageId) + "/Media/api/list"), parObj);

	        DownloadStruct listData = RenderPlayer.downloadManager.CreateDownload(url, true, DownloadMethod.WebRequest);
	        yield return StartCoroutine(listData.WaitForDownload());

			// An invalid token only triggers a new id. This response is still treated as an error
			// and dropped, and this page is not requested again.
			if ((!kUtils.StringEmpty(listData.error)) && listData.error.Contains("invalid_token"))
			{
				yield return StartCoroutine(RenderPlayer.downloadManager.GetNewMwId());
			}

			if (string.IsNullOrEmpty(listData.error) && !kUtils.StringEmpty(listData.text))
	        {
				JsonData j = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(listData.text));
				// Sets isLastPage: always for the suggested category, never for the suggested
				// search in the all or none category, and otherwise by comparing pageNumber with
				// number_of_pages.
				if (kJson.JsonContainsKey(j,"data/number_of_pages")){
	                
					int numberOfPages = kJson.JsonToInt(j["data"]["number_of_pages"]);

					if (searchText == app.SUGGESTED_TAG && app.category.currentCategory == CatType.ALL 
                        && isSearchResultsPage && numberOfPages > iteration)
					{
						iteration += 1;
					}
					if (app.category.currentCategory == CatType.SUG)
					{
						isLastPage = true;
					}
					else if (app.manager.searchText == app.SUGGESTED_TAG
                             && (app.category.currentCategory == CatType.ALL || app.category.currentCategory == CatType.None))
					{
						isLastPage = false;
					}
					else if (pageNumber < numberOfPages)
					{
						isLastPage = false;

					}
					else
					{
						isLastPage = true;
					}
				}

				if (kJson.JsonContainsKey(j, "data/items"))
		        {
					JsonData jdata = kJson.JsonGetData(j, "data/items");
					GetScenesFromJSON(cs, jdata);

				    // The result-count toast appears only on the first page of a user search, not
				    // for suggested lists.
				    if (isSearchResultsPage && !isMainPageFromSearch)
					{
						if (pageNumber == 1)
						{
							int numberOfItems = kJson.JsonToInt(j["data"]["number_of_items"]);
							app.utilities.PopToast("search_results", 3, numberOfItems.ToString());
						}
					}
				}  else {

					// A search with no items adds a placeholder tile with the translated
					// no-results text to pageHolder.
					if(isSearchResultsPage){

						GameObject emptyObj = (GameObject)Resources.Load("Prefabs/Containers/projectContainer_list_text", typeof(GameObject));

						noSearchResultsMsg = Instantiate(emptyObj);
						noSearchResultsMsg.name = "NoSearchResults";
						noSearchResultsMsg.transform.SetParent(pageHolder.transform, false);
						noSearchResultsMsg.transform.localScale = new Vector3(1f, 1f, 1f);

						Text txt = noSearchResultsMsg.transform.Find("text_Text").gameObject.GetComponent<Text>();

						if (txt != null) {
							txt.text = app.language.GetLanguageItem("no_search_result", txt);			
						}

					}

				}

	        }

			// Advances on every pass, failed or not, so the next pass or LoadMore asks for the
			// following page.
			pageNumber++;

		}

		// Shows the more button and returns early when more remains outside the suggested
		// category; every other path hides it.
		if (!isLastPage || containers.Length > maxTile)
		{
			if (app.category.currentCategory != CatType.SUG)
			{
                if(app.prefs.IsThereMoreInSpecialCategory()){
                    app.controller.ShowMore(true);
                    yield break;
                }
			}
		}

		app.controller.ShowMore(false);
    }

    /// <summary>
    /// Favorites replace containers instead of merging into them. A failure means favorites exist
    /// but none could be loaded; an empty favorites list is not an error.
    /// </summary>
    IEnumerator GetFavorites()
    {
        GalvoDex3DContainerStack cs = new GalvoDex3DContainerStack(new GalvoDex3DContainer[0]);
        yield return StartCoroutine(GetFavorites(cs));

		if(app.prefs.FavoritesCount() != 0 && cs.containers.Length == 0){
			
			Debug.LogError("Kedvencek betöltése nem sikerült.");

				mainPageLoadingError = true;

		} else {

			containers = cs.containers;

			app.backButton.Push(new AppStatus(MainActivity.Category, "FAV"));
		}
    }

    /// <summary>
    /// Parses the space-separated favorites string. With nothing saved, it clears the holders and
    /// shows a toast. Valid ids are collected once each, invalid non-empty tokens are removed from
    /// the string, and the cleaned string is saved to prefs before the details are fetched.
    /// </summary>
    IEnumerator GetFavorites(GalvoDex3DContainerStack cs)
    {
		if (string.IsNullOrEmpty(app.controller.favorites))
		{
			app.views.DestroyHoldersChildrens();

            app.utilities.PopToast("favorites_empty", 5);

            yield break;
		}

		if (noSearchResultsMsg)
		{
			Destroy(noSearchResultsMsg);
			noSearchResultsMsg = null;
		}

		string[] keys = new string[0];

		app.controller.favorites = m3DStatic.TrimExtraSpaces(app.controller.favorites);
		string[] s = app.controller.favorites.Split(" "[0]);
		foreach (string key in s)
		{
			if (m3DStatic.ValidateFullId(key))
			{
				if (!m3DStatic.ArrayContains(keys, key))
				{
					keys = keys.Concat(new string[] { key }).ToArray();
				}
			}
			else
			{
				if (key != string.Empty)
				{
					app.controller.favorites = string.Join(" ", app.controller.favorites.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Where(t => t != key).ToArray());
				}
			}
		}

		UserData uData = app.prefs.GetData();
		uData.favorites = app.controller.favorites;
		app.prefs.SetData(uData);
		yield return StartCoroutine(GetJSONFromArray(cs, keys));
	}

	/// <summary>
	/// Same flow as GetFavorites, for the played history, and it pushes "REC" on the back stack.
	/// </summary>
	IEnumerator GetRecent()
	{

		GalvoDex3DContainerStack cs = new GalvoDex3DContainerStack(new GalvoDex3DContainer[0]);
		yield return StartCoroutine(GetRecent(cs));

		if (app.prefs.RecentsCount() != 0 && cs.containers.Length == 0)
		{

			Debug.LogError("Előzmények betöltése nem sikerült.");

			mainPageLoadingError = true;

		}
		else
		{

			containers = cs.containers;

			app.backButton.Push(new AppStatus(MainActivity.Category, "REC"));
		}

	}

	IEnumerator GetRecent(GalvoDex3DContainerStack cs)
	{

		if (string.IsNullOrEmpty(app.controller.played))
		{
			app.views.DestroyHoldersChildrens();

            app.utilities.PopToast("recent_empty", 5);
            yield break;
		}

		if (noSearchResultsMsg)
		{
			Destroy(noSearchResultsMsg);
			noSearchResultsMsg = null;
		}

		string[] keys = new string[0];

		app.controller.played = m3DStatic.TrimExtraSpaces(app.controller.played);
		string[] s = app.controller.played.Split(" "[0]);
		foreach (string key in s)
		{
			if (m3DStatic.ValidateFullId(key))
			{
				if (!m3DStatic.ArrayContains(keys, key))
				{
					keys = keys.Concat(new string[] { key }).ToArray();
				}
			}
			else
			{
				
					// Invalid entries are removed with a plain substring replace, whereas
					// favorites are filtered by whole tokens.
					app.controller.played = app.controller.played.Replace(key, string.Empty);
				
			}
		}

		UserData uData = app.prefs.GetData();
		uData.played = app.controller.played;
		app.prefs.SetData(uData);
		yield return StartCoroutine(GetJSONFromArray(cs, keys));
	}



	/// <summary>
	/// Fetches details for each "a#b" key one request at a time and appends a container for each
	/// good response. Failed or empty responses are logged and skipped, so the stack can end up
	/// with fewer entries than keys.
	/// </summary>
	public virtual IEnumerator GetJSONFromArray(GalvoDex3DContainerStack containerStack, string[] arr)
	{
		if (arr != null && arr.Length > 0)
		{
			string downloadAddress = app.server.CreateUrl(true) + "/" + LanguageData.GetUppercaseLanguageId(languageId) + "/Media/api/detail?lexikon_id=";

			for (int i = 0; i < arr.Length; i++)
			{
				if (arr[i].Length > 0)
				{
					// The part after '#' goes into the request and into the constructor's last
					// argument; the part before '#' ends the bundle path and is written to the
					// container's sceneId afterwards.
					string sceneId = arr[i].Split("#"[0])[1];
					string lexikonID = arr[i].Split("#"[0])[0];
					DownloadStruct sceneData = RenderPlayer.downloadManager.CreateDownload(downloadAddress + sceneId);

					yield return StartCoroutine(sceneData.WaitForDownload());

					if (string.IsNullOrEmpty(sceneData.error) && !kUtils.StringEmpty(sceneData.text))
					{

						JsonData j = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(sceneData.text));

						// The first path segment of the category must name a CatType member, or
						// Enum.Parse throws. For "ABC/x/y" the CatType is ABC, and categoryPath
						// keeps the full string.
						string categoryInString = kJson.JsonToString(j["data"]["item"]["category"]).Split("/"[0])[0];
						string categoryPath = kJson.JsonToString(j["data"]["item"]["category"]);
						string bundlePath = "elnono3D/" + categoryPath + "/" + lexikonID;

						containerStack.containers = containerStack.containers.Concat(new GalvoDex3DContainer[] { new GalvoDex3DContainer(
																														kJson.JsonToString(j["data"]["item"]["url"]),
																														kJson.JsonToString(j["data"]["item"]["title"]),
																														kJson.JsonToString(j["data"]["item"]["description"]),
																														true,
																															kJson.JsonToBoolean(j["data"]["item"]["isFree"]),
																														bundlePath,
																														sceneId)
									}).ToArray();

						containerStack.containers[containerStack.containers.Length - 1].sceneId = lexikonID;
						containerStack.containers[containerStack.containers.Length - 1].categoryInString = categoryInString;

						containerStack.containers[containerStack.containers.Length - 1].category = (CatType)Enum.Parse(typeof(CatType), categoryInString);
						containerStack.containers[containerStack.containers.Length - 1].categoryPath = categoryPath;
					}
					else
					{
						Debug.LogError("Üres vagy hibás SceneData");
					}
				}
			}
		}
	}

	public virtual void GetScenesFromJSON(GalvoDex3DContainerStack containerStack, JsonData json)
	{
		GetScenesFromJSON(containerStack, json, -1);
	}

	/// <summary>
	/// Appends one container per entry of the items object, up to maxScenes when it is zero or
	/// more; -1 means no limit. The entry key becomes the container's sceneId and the end of the
	/// bundle path. Any exception ends the loop silently and keeps the containers already added.
	/// </summary>
	public virtual void GetScenesFromJSON(GalvoDex3DContainerStack containerStack, JsonData json, int maxScenes)
	{
		try {
		int sceneCount = 0;
		foreach (KeyValuePair<string, JsonData> item in json) {

			if (maxScenes < 0 || sceneCount < maxScenes) {

				string itemUrl = kJson.JsonToString(item.Value["url"]);
				// The last '-'-separated part of the item url becomes the constructor's id; for
				// ".../some-title-42" it is "42".
				string urlId = itemUrl.Split("-"[0])[itemUrl.Split("-"[0]).Length - 1];

				string categoryInString = kJson.JsonToString(item.Value["category"]).Split("/"[0])[0];
				string categoryPath = kJson.JsonToString(item.Value["category"]);

				string lexikon_id = kJson.JsonToString((JsonData)item.Key);
				string bundlePath = "elnono3D/" + categoryPath + "/" + lexikon_id;

				containerStack.containers = containerStack.containers.Concat(new GalvoDex3DContainer[] { new GalvoDex3DContainer(
																													kJson.JsonToString(item.Value["url"]),
																													kJson.JsonToString(item.Value["title"]),
																													kJson.JsonToString(item.Value["description"]),
																													true,
																														kJson.JsonToBoolean(item.Value["isFree"]),
																													bundlePath,
																													urlId)
					}).ToArray();

				containerStack.containers[containerStack.containers.Length - 1].sceneId = lexikon_id;
				containerStack.containers[containerStack.containers.Length - 1].categoryInString = categoryInString;
				containerStack.containers[containerStack.containers.Length - 1].category = (CatType)Enum.Parse(typeof(CatType), categoryInString);
				containerStack.containers[containerStack.containers.Length - 1].categoryPath = categoryPath;

				//must be refreshed with webSessionId

				if (GetSessionID() == string.Empty){
					Debug.Log( "Kiszedjük a Session ID-t a datából mert jelenleg üres, és cookie-ben nem kaptunk");
					// Runs only while no session id is set; once one is stored, later items skip
					// this block.
					string exStr = kJson.JsonToString(item.Value["fileUrl"]);
					string concatenatedSymbol = string.Empty;
					if (exStr.Contains("&")){
						concatenatedSymbol = "&";
					} else if (exStr.Contains("#")){
						concatenatedSymbol = "#";
					}

					// Extracts the session id from the first item's fileUrl when none was received
					// by cookie. The value starts at "PHPSESSID", runs up to the next "&" or "#"
					// after it (or the end of the url), and the part after "=" is kept. For example
					// "...?PHPSESSID=abc&x=1" yields "abc".
					int sessionStart = exStr.IndexOf("PHPSESSID");
					int sessionEnd = concatenatedSymbol == string.Empty ? -1 : exStr.IndexOf(concatenatedSymbol, sessionStart);
					if (sessionEnd < 0) { sessionEnd = exStr.Length; }
					string middlePart = exStr.Substring(sessionStart, sessionEnd - sessionStart);
					middlePart = middlePart.Substring(middlePart.IndexOf("=") + 1);

					SetSessionID(middlePart);
				}

				sceneCount++;
			}
			}

		} catch (Exception) {}



	}



	/// <summary>
	/// Builds tiles for containers from imageArrayPosition up to maxTile (or the end of the array),
	/// one at a time, waiting for each image. Tiles that already exist are skipped and their
	/// sceneId is added to alreadyExist.
	/// </summary>
	public virtual IEnumerator LoadImages()
    {
        int i = 0;

        // Number of tiles in this pass. With maxTile 20, imageArrayPosition 0 and visibleDivider
        // 4, the trigger below fires at index 5.
        int thisLoadTileNumber = maxTile - imageArrayPosition;
        int imageArrayStartPosition = imageArrayPosition;

        for (i = imageArrayPosition; i < containers.Length && i < maxTile; i++)
        {
            // At the trigger tile, or when the pass is small relative to the divider, the main
            // page's loading background is hidden (except in tablet mode on a tablet). Scrolling
            // is re-enabled during LoadMore, or when nothing loads and scrolling is off.
            if (i == imageArrayStartPosition + thisLoadTileNumber / visibleDivider 
                || (thisLoadTileNumber - (imageArrayPosition + 1) < visibleDivider)) // középső loadolásnak ne legyen új loadinga
            {
                if (IsLoading("MainPage"))
					{
	                if (!app.views.IsDeviceTablet() || !app.views.tabletModeEnabled)
	                {
	                    app.loading.SetBackground(false);
	                }
				}

                if (IsLoading("LoadMore") || !IsLoading() && ! app.controller.GetScrollToggle())
                {
					app.controller.ScrollToggle(true);
                }
            }

            GalvoDexAppProject[] projects = FindObjectsOfType<GalvoDexAppProject>();
            if (app.model.AlreadyExist(containers[i], projects))
            {
                alreadyExist = alreadyExist.Concat(new[] { containers[i].sceneId }).ToArray();

                continue;
            }

            // The tile prefab comes from the active view and is placed last under pageHolder.
            containers[i].obj = Instantiate(app.views.activeView.container);

            containers[i].obj.transform.SetParent(pageHolder.transform, false);
            containers[i].obj.transform.SetSiblingIndex(pageHolder.transform.childCount);

            containers[i].obj.transform.localScale = new Vector3(1f, 1f, 1f);

            // The big view uses the small image and the list and tablet views use the icon; any
            // other view type gets a tile without an image.
            if (app.views && app.views.activeView != null && app.views.activeView.type == ViewType.big)
            {
                yield return StartCoroutine(LoadImage(containers[i], false, ImageType.small));
            }
            else if(app.views && app.views.activeView != null && (app.views.activeView.type == ViewType.list || app.views.activeView.type == ViewType.tablet))
            {
                yield return StartCoroutine(LoadImage(containers[i], false, ImageType.icon));
            }
            // Records the last built index; the next pass, started by LoadMore3D, begins there.
            imageArrayPosition = i;
		}
    }

    //---------------------------

    public virtual IEnumerator BeforeDownload()
    {
        // Scrolls to the top. Then, for free users in the all category and for premium users in
        // the suggested category, it pushes the model's scenes first and sets ignoreReset so
        // GetList keeps its page state.
        app.header.ScrollToTop();
        //megnyitáskor mindig frissítse a suggested adatait (3D-Menük)
        if(galvodexLoginInfo.subscriptionType == SubscriptionType.none && app.category.currentCategory == CatType.ALL)
		{
		    yield return StartCoroutine(app.model.PushFreeScenes());
		    ignoreReset = true;
		}

		//premium felhasználóknak, Suggested megnyitása
		if (galvodexLoginInfo.subscriptionType == SubscriptionType.premiumUser && app.category.currentCategory == CatType.SUG)
		{
		    yield return StartCoroutine(app.model.Push3DMenu());
		    ignoreReset = true;
        }

		yield return null;

    }

    public virtual IEnumerator AfterDownload()
    {

		// Ends suggestion shuffling for free and premium users, and pushes the free scenes again
		// for free users in the all category.
		if (galvodexLoginInfo.subscriptionType == SubscriptionType.none || galvodexLoginInfo.subscriptionType == SubscriptionType.premiumUser)
		{
			if (randomizeList)
			{
				randomizeList = false;
			}
		}
		if (galvodexLoginInfo.subscriptionType == SubscriptionType.none && app.category.currentCategory == CatType.ALL)
        {
            yield return StartCoroutine(app.model.PushFreeScenes());
        }

		yield return new WaitForEndOfFrame();

        SetLoading(false, "MainPage");

        // Options are applied with true as the second argument only when the stored language
        // differs from the active one.
        if (app.prefs.GetData().language == languageId)
		{
			StartCoroutine(app.controller.SetOptions(app.prefs.GetData(), false));
		} else
		{
			StartCoroutine(app.controller.SetOptions(app.prefs.GetData(), true));
		}

		app.views.SetScrollBasedOnHeader();
	}

	public virtual IEnumerator LoadImage(GalvoDex3DContainer container, bool isStack, ImageType imageType)
	{
		yield return StartCoroutine(LoadImage(container, isStack, imageType, null));
	}

	/// <summary>
	/// Picks the project from p, the container's project or the tile; without one, the tile is
	/// destroyed. Takes the image from a bundled resource when there is one, otherwise downloads
	/// it. It then stores the image on the container, fills the tile's text and thumbnail for the
	/// active view, and counts the loaded image for Update.
	/// </summary>
	public virtual IEnumerator LoadImage(GalvoDex3DContainer container, bool isStack, ImageType imageType, GalvoDexAppProject p)
	{
		GalvoDexAppProject projectController;

        
		if (p != null)
		{
			projectController = p;
		} else
		{
			projectController = container.project ? container.project : container.obj.GetComponent<GalvoDexAppProject>();
		}

		if (projectController != null)

		{
			if (app.controller == null)
			{
				app.controller = FindObjectOfType<GalvoDexAppController>();
			}


            string imgUrl = "";

			switch (imageType)
			{
				case ImageType.icon: imgUrl = container.iconImageUrl; break;
				// The small url is the icon url with every "110" replaced by "960".
				case ImageType.small: imgUrl = container.iconImageUrl.Replace("110", "960"); break;
				case ImageType.full: imgUrl = container.fullImageUrl; break;
			}

			Texture2D tex = null;

			bool cachedData = false;

            if (imageType == ImageType.icon || imageType == ImageType.small)
			{

				// Icons and small images look for a bundled copy named from the three path
				// segments before the .jpg file plus the file name without query and extension, so
				// ".../a/b/c/d.jpg?v=1" becomes "a-b-c-d". If no resource has that name,
				// cachedData stays false.
				string[] preSplitUrl = imgUrl.Split("/"[0]);
				string inputName = "";

				for (int i = 0; i < preSplitUrl.Length; i++)
				{

					if (preSplitUrl[i].Contains(".jpg"))
					{
						
						inputName = preSplitUrl[i - 3] + "-" + preSplitUrl[i - 2] + "-" + preSplitUrl[i - 1] + "-" + preSplitUrl[i].Split("?"[0])[0].Replace(".jpg", "");
						if (imageType == ImageType.icon)
						{
							inputName = inputName.Trim();
							break;
						}

                        if (imageType == ImageType.small)
						{
							inputName = inputName.Trim();
							break;
						}

					}
				}
				tex = new Texture2D(2, 2);
				TextAsset bytes = Resources.Load<TextAsset>(inputName);

                if(bytes != null){

				tex.LoadImage(bytes.bytes);
				cachedData = true;
				}
			}

			// Falls back to a download. On an error or a missing texture, tex keeps the 2x2
			// texture created above for icon and small images, or stays null for full images.
			if (!cachedData)
			{
                DownloadStruct dl = RenderPlayer.downloadManager.CreateDownload(imgUrl);
				yield return StartCoroutine(dl.WaitForDownload());
				yield return new WaitForEndOfFrame();
				if (string.IsNullOrEmpty(dl.error))
				{
					if (dl.texture)
					{
						tex = dl.texture;
					}
				}
			}

			if (container != null)
			{
				if (tex)
				{
					tex.wrapMode = TextureWrapMode.Clamp;
					container.rawImage = tex;

                    if (imageType == ImageType.small)
					{
						container.smallImage = tex;
					} else
					{
						if (imageType == ImageType.icon)
						{
							container.iconImage = tex;
						}
					}
				}
			}

			if (container.obj)
			{
				// Stack loads only set textures. Page tiles are shown, get their text (converted
				// right-to-left when the language needs it, otherwise shortened with dots), and
				// are linked to their container.
				if (!isStack)
				{
					container.obj.SetActive(true);

                    if (app.language.isRTL)
					{

						m3DStatic.RevereseTextAlignment(container.obj.transform.Find("Title").GetComponent<Text>());
						m3DStatic.RevereseTextAlignment(container.obj.transform.Find("Description").GetComponent<Text>());

						GUIStyle style = m3DStatic.GetDefaultStyle(container.obj.transform.Find("Description").GetComponent<Text>());

						container.obj.transform.Find("Title").GetComponent<Text>().text = kConverter.TextToRTL(container.title, container.obj.transform.Find("Title").GetComponent<Text>().rectTransform.rect.width, style);
						container.obj.transform.Find("Description").GetComponent<Text>().text = kConverter.TextToRTL(container.description, container.obj.transform.Find("Description").GetComponent<Text>().rectTransform.rect.width, style);

					}
					else
					{

						m3DStatic.RevereseTextAlignment(container.obj.transform.Find("Title").GetComponent<Text>());
						m3DStatic.RevereseTextAlignment(container.obj.transform.Find("Description").GetComponent<Text>());

						container.obj.transform.Find("Title").GetComponent<Text>().text = m3DStatic.FitTextToRectWithDots(container.title, container.obj.transform.Find("Title").GetComponent<Text>());
						container.obj.transform.Find("Description").GetComponent<Text>().text = m3DStatic.FitTextToRectWithDots(container.description, container.obj.transform.Find("Description").GetComponent<Text>());

					}



					container.obj.GetComponentInChildren<GalvoDexAppProject>().container = container;

					// This count drives the SetContainers check in Update.
					imageLoadedCount = imageLoadedCount + 1;
				}

				// The thumbnail follows the view: the small or full image in the big view, the
				// icon in the list and tablet views; any other combination leaves it unchanged.
				if (app.views.activeView.type == ViewType.big && imageType == ImageType.small)
				{
					
					projectController.thumbnail.texture = (Texture)container.smallImage;
				}
				else if (app.views.activeView.type == ViewType.big && imageType == ImageType.full)
				{
					
					projectController.thumbnail.texture = (Texture)container.fullImage;
				} else if (app.views.activeView.type == ViewType.list && imageType == ImageType.icon)
				{
					
					projectController.thumbnail.texture = (Texture)container.iconImage;
				} else if (app.views.activeView.type == ViewType.tablet && imageType == ImageType.icon)
				{
					
                    projectController.thumbnail.texture = (Texture)container.iconImage;
				}

			}

            tex = null;

		} else
		{
			// A tile without a GalvoDexAppProject component is removed and the whole app is marked
			// as failed. That flag also blocks SetContainers in Update.
			Destroy(container.obj);
			app.controller.appError = true;
		}
	}

	//---------------------------

	public virtual void OnClick3D(string lexikonID)
	{
		// Starts Load3D for every container whose lexikonID matches, only after loading is done;
		// clicks during loading are dropped, whereas OnClick3DSceneId queues them.
		for (int i = 0; i < containers.Length; i++)
		{
			if(doneLoading){
			if (containers[i].lexikonID == lexikonID)
			{
				watchSwipe = false;
                StartCoroutine(Load3D(containers[i]));
			}
			}
		}
	}

	public virtual void OnClick3DSceneId(GalvoDex3DContainer _container)
	{
			if (doneLoading)
			{
				watchSwipe = false;
				StartCoroutine(Load3D(_container));
			}
			else
			{
				playQueue = playQueue.Concat(new GalvoDex3DContainer[] { _container }).ToArray();
			}
	}

    /// <summary>
    /// If the entry "sceneId#lexikonID" is not yet in the played string, switches the matching tile
    /// under this object from its Play marker to Played. It then appends the entry unless it is
    /// already the last one, trims, and saves. With "a#1 b#2", playing b#2 adds nothing, and
    /// playing a#1 gives "a#1 b#2 a#1".
    /// </summary>
    public virtual IEnumerator AddtoPlayed(GalvoDex3DContainer _container)
	{



    if (!app.controller.played.Contains(_container.sceneId + "#" + _container.lexikonID))
	{


		GalvoDexAppProject[] projs = gameObject.GetComponentsInChildren<GalvoDexAppProject>(true);

		for (int i = 0; i < projs.Length; i++)
		{

			if (projs[i].gameObject.GetComponent<GalvoDexAppProject>().container == _container)
			{

				GameObject play = m3DStatic.FindObject(projs[i].gameObject, "Play");
				GameObject played = m3DStatic.FindObject(projs[i].gameObject, "Played");

				play.SetActive(false);
				played.SetActive(true);

			}
		}

	}


	string[] checkDuplicates = app.controller.played.Split(" "[0]);

	if (checkDuplicates[checkDuplicates.Length - 1] != _container.sceneId + "#" + _container.lexikonID)
	{


		app.controller.played = app.controller.played + " " + _container.sceneId + "#" + _container.lexikonID;
		app.controller.played = app.controller.played.Trim();

		UserData uData = app.prefs.GetData();
		uData.played = app.controller.played;
		app.prefs.SetData(uData);

	}
        yield return null;
	}

	// Container must be added to the played list at the next line
	public virtual IEnumerator Load3D(GalvoDex3DContainer container)
	{
        bool hasOfflineVersion = false;

        yield return StartCoroutine(AddtoPlayed(container));

        // Removes every open dialog before the scene starts.
        foreach(GalvoDexAppDialogEntity exDialog in FindObjectsOfType(typeof(GalvoDexAppDialogEntity))){
                DestroyImmediate(exDialog.gameObject);
        }

		// Shows again the virtual camera menu that InitLang hid.
		if(virtualCM){
		    virtualCM.SetActive(true);
		}
        
        string webAppBaseUrl = null;
        string authBaseUrl = null;
        string bundleUrl = null;
        string message = null;

		if (app.server.internet.online)
		{
			hasOfflineVersion = app.offline.HasAccess(container);
		}

		if (app.server.internet.online && !hasOfflineVersion)
		{
			webAppBaseUrl = app.server.CreateUrl(true);
            authBaseUrl = app.server.CreateUrl();

            if (internalBundleTest)
            {
                bundleUrl = "http://203.0.113.10/ELNONO_WEB_NG/" + container.categoryPath + "/" + container.sceneId;
            } else
            {
                bundleUrl = webAppBaseUrl + "/elnono3D/" + container.categoryPath + "/" + container.sceneId;
            }
		}
		else
		{
		    if(app.offline.IsOfflineModeActivated() || hasOfflineVersion)
		    {	
                bundleUrl = "file://";

		        bundleUrl = bundleUrl + app.offline.GetBundleUrl(container).Replace(@"\", @"/") + "/";
		    }
		}

		// Builds a JSON-shaped string by concatenation, prefixed with "internals=", holding the
		// lexikon id, bundle url, session id, and globals for language and base urls; null urls
		// become empty text.
		message = "internals={\"lexikonID\":\"" + container.lexikonID + "\"," + 
		          			"\"bundleUrl\":\"" + bundleUrl + "\"," +
						  	"\"webSessionID\":\"" + sessionId + "\"," +
							"\"globals\":{" +
							 	"\"language\":\"" + LanguageData.GetUppercaseLanguageId(languageId) + "\"," +
								"\"baseUrl\":\"" + webAppBaseUrl + "\"," +
		          				"\"authBaseUrl\":\"" + authBaseUrl + "\"}}";

		Debug.Log(bundleUrl);
		// Delivered through Unity's SendMessage to the render player's RunAsValdatroApp method.
		RenderPlayer.renderPlayer.SendMessage("RunAsValdatroApp", message);

	}

	/// <summary>
	/// Looks up one container by lexikonID through the model and stores the first result, or null
	/// when none comes back, as the login's container to play.
	/// </summary>
	public virtual IEnumerator SetContainerToPlay(string lexikonID)
	{
		if (!string.IsNullOrEmpty(lexikonID))
		{
			ContainerInfo[] containerInfoArr = new ContainerInfo[0];
			GalvoDex3DContainer container = null;

			containerInfoArr = containerInfoArr.Concat(new ContainerInfo[] { new ContainerInfo("", lexikonID) }).ToArray();

			yield return StartCoroutine(app.model.GetContainers(containerInfoArr, languageId));
			if (app.model.containerStack != null && app.model.containerStack.containers.Length > 0)
			{
				container = app.model.containerStack.containers[0];
			}

			app.login.containerToPlay = container;
		} else
		{
			Debug.Log("Nem tudtam beállítani a lejátszandó konténert, mert a lexikonID üres");
		}
	}


	/// <summary>
	/// Runs after a scene asks to leave: clears the bundle history, finishes toasts and re-enables
	/// QR scanning, then acts on _params. Index 3 is the lexikon id to play and index 2 is the
	/// action. REGISTRATION and LOGIN open their panel, with login prefilled from saved
	/// credentials. PURCHASE opens the web payment view, except in the iOS player mode, where scene
	/// access is checked for the chosen container instead.
	/// </summary>
	public virtual IEnumerator OnQuitFromScene(object[] _params)
	{
		RenderPlayer.renderPlayer.ClearBundleUrlHistory();

		GalvoDexAppAnimation[] animations = FindObjectsOfType(typeof(GalvoDexAppAnimation)) as GalvoDexAppAnimation[];

		for (int i = 0; i < animations.Length; i++)
		{
			if (animations[i] && animations[i].callbackObject && animations[i].callbackObject.name == "Toast_Prefab(Clone)")
			{
				GalvoDexAppToast.ToastFinished(animations[i].callbackObject);
			}
		}

        if (app.qr)
		{
			app.qr.SetScanEnabled(true);
		}

		string action = Convert.ToString(_params[2]);

		if (_params != null && _params.Length > 0)
		{
			// The iOS purchase branch below reads the container set here.
			yield return StartCoroutine(app.manager.SetContainerToPlay(_params[3].ToString()));

			if (action.Equals("REGISTRATION"))
			{
				app.panels.PanelTransitionByName("Register", true);
			}
			else if (action.Equals("LOGIN"))
			{
				UserData data = app.prefs.GetHasStayLoggedIn();

				if (data != null && !data.IsNull())
				{
					UnityEngine.Debug.Log(data.username);
				
					yield return StartCoroutine(app.login.PrefillLogin(data.username, data.password));
				}
				app.panels.PanelTransitionByName("Login", true);
			}

			// paypal flow indítása android-on
			else if (action.Equals("PURCHASE") && RenderPlayer.renderPlayer.playerMode != RenderPlayerMode.GalvoDex_Ios)
			{

				app.webview.ShowWebViewPayPal();

			}

			// iOS-en ellenőrzi, hogy a 3D-hez jár-e hozzáférés
			else if (action.Equals("PURCHASE") && RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.GalvoDex_Ios && !app.login.containerToPlay.IsNullOrEmpty())
			{

				yield return StartCoroutine(app.access.CheckSceneAccessForGalvodexApp(app.login.containerToPlay));

			}
		}
	}

}
