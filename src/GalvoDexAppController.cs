/*
 * Fills the static app references from the scene's components and runs app-wide setup. Awake has
 * to run before other components read app.*, because it takes those values from sibling components
 * and from app.manager's page scroll. Start applies the screen settings, slideshow textures and
 * login buttons, and sets the first advert state. The other methods handle the rate prompt,
 * opening details for the project nearest a swipe, switching the advert containers, the
 * space-separated favourites string and applying saved UserData options.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


[Serializable]
public class GalvoDexAppController : MonoBehaviour
{
	[HideInInspector]
	public new string additionalProperties;

	public GameObject scriptHolder;
	public bool staticReferencesSet = false;
	public string favorites;
	public string played;
	public bool searchActive = false;
	public bool appError = false;
	public string[] appErrorStack = new string[0];

	public bool isScrollUnderReload = false;
	public bool isPicked = false;
	public bool isStarted = false;

	public bool isAllAccessible = false;
	public GameObject adv_guest;
	public GameObject adv_user;
	public GameObject adv_premium;

	public SceneResults sceneResults;

	public GameObject moreButton;

	private CanvasGroup thisScrollCanvas;

	public GalvoDexAppNative nativePopUp;
	public string nativeStatus = "";

	public Animation slideshow;
	public bool useSlideshow = true;
	public Texture slideshowTexture;
	public RawImage rawImageOne;
	public RawImage rawImageTwo;
	public RawImage rawImageThree;

	public Texture advImage;

	public bool showPremiumAlert = false;
	public bool isPremiumAlert = false;
	public int premiumAlertTresholdInDays;

	public bool isLoginInProgress = false;

	public bool thereIsNetwork = true;
	private int popUpSceneCount = 0;
	private int popUpSceneCountLimit = 4;

	[Space(10)]
	public bool initInput = false;
	public float swipeStartingPointY = 0;

	public bool detectSwipes = true;
	public GalvoDexAppProject closestProject = null;
	public Color32 specialColor;

	bool isStart = false;
	public bool isSearchActive = false;
	
	public bool isIOSWebviewSubscription = false;

	public Image profileImg;

	public virtual void SetSwipeStartingPoint(float y)
	{
		this.swipeStartingPointY = y;
	}

	public virtual void Awake()
	{
		// The scroll lookups further down read app.manager.pageScroll, so app.manager must be
		// assigned before them. If there is no GalvoDexAppCenterDummy, the .gameObject access
		// throws.
		app.controller = this;
		app.manager = GetComponent<GalvoDexFreeViewManager>();
		app.login = GetComponent<GalvoDexAppLogin>();
		app.panels = GetComponent<GalvoDexAppPanels>();
		app.search = GetComponent<GalvoDexAppSearch>();
		app.views = GetComponent<GalvoDexAppViews>();
		app.access = GetComponent<GalvoDexAppAccess>();
		app.options = GetComponent<GalvoDexAppOptions>();
		app.language = GetComponent<GalvoDexAppLang>();
		app.details = GetComponent<GalvoDexAppDetails>();
		app.prefs = GetComponent<ValdatroPrefs>();
		app.backButton = GetComponent<GalvoDexAppBackButton>();
		app.texts = GetComponent<GalvoDexAppText>();
		app.model = GetComponent<GalvoDexAppModel>();
		app.category = GetComponent<GalvoDexAppCategory>();
		app.utilities = GetComponent<GalvoDexAndroidUtilities>();
		app.animation = GetComponent<GalvoDexAppAnimation>();
		app.state = GetComponent<GalvoDexAppState>();
		app.webview = GetComponent<GalvoDexAppWebView>();
		app.webviewController = GetComponent<GalvoDexAppWebViewController>();
		app.loading = GetComponent<GalvoDexAppLoading>();
		app.bookcode = GetComponent<GalvoDexAppBookCodePanel>();
		app.qr = GetComponent<GalvoDexAppQR>();
		app.header = GetComponent<GalvoDexAppHeader>();
		app.dev = GetComponent<GalvoDexAppDev>();

		app.om = GetComponent<GalvoDexAppObjectManager>();
		app.country = GetComponent<GalvoDexAppCountry>();
		app.server = GetComponent<GalvoDexAppServer>();
		app.register = GetComponent<GalvoDexAppRegistration>();

		app.offline = scriptHolder.GetComponentInChildren<AppOffline>();
		app.centerDummy = FindObjectOfType<GalvoDexAppCenterDummy>().gameObject.transform;
		app.scrollRect = app.manager.pageScroll.GetComponent<ScrollRect>();
		app.scroll = app.manager.pageScroll.GetComponent<GalvoDexAppScrollExtensions>();
		thisScrollCanvas = app.manager.pageScroll.GetComponent<CanvasGroup>();
		nativePopUp = GetComponent<GalvoDexAppNative>();
		
		staticReferencesSet = true;

		if (Application.isEditor)
		{
			Application.runInBackground = true;
		}
	}

	public virtual void SetSceneResults(int c, bool b)
	{
		sceneResults.success = b;
		sceneResults.sceneCount = c;
	}

	public virtual void RateOnExit()
	{
		// popUpSceneCount only counts calls while isPlayStoreAllowed is true. With a limit of 4,
		// calls 1 to 3 are below the limit. Call 4 shows the dialog and sets
		// alreadyPoppedInThisSession, and calls 5 to 7 are blocked. Call 8 passes again through
		// the limit*2 equality and shows the dialog once more if rateStatus is still askToRate.
		// Later counts never match again.
		if (app.manager.isPlayStoreAllowed)
		{
			popUpSceneCount++;
			if (!alreadyPoppedInThisSession || popUpSceneCount == popUpSceneCountLimit*2)
			{
				UserData userData = app.prefs.GetData();

				if (userData.rateStatus == RateStatus.askToRate)
				{
					if (popUpSceneCount >= popUpSceneCountLimit)
					{
						alreadyPoppedInThisSession = true;
						StartCoroutine(app.panels.PanelTransitionAllOut());

						nativePopUp.RateDialog(app.language.GetLanguageItem("rate_title"), app.language.GetLanguageItem("rate_desc"), app.language.GetLanguageItem("rate_positive"), app.language.GetLanguageItem("rate_neutral"), app.language.GetLanguageItem("rate_negative"));
					}
				}
			}
		}
	}

	/// <summary>
	/// Once this is set, only the call where popUpSceneCount equals twice the limit can show the
	/// rate dialog again.
	/// </summary>
	private bool alreadyPoppedInThisSession = false;

	public virtual void RateUsDialogCallback(RateStatus rateStatus)
	{
		UserData userData = app.prefs.GetData();
		userData.rateStatus = rateStatus;

		app.prefs.SetData(userData);
	}

	/// <summary>
	/// Picks the visible project (one with an enabled Canvas) whose left-edge vertical midpoint is
	/// nearest origin.y. Projects with a negative midpoint, or farther away than a quarter of their
	/// height, are skipped. Nothing happens while a panel is open.
	/// </summary>
	public virtual void StoreProjectsDistances(Vector2 origin)
	{
		if (!app.panels.IsPanelActive())
		{
			GalvoDexAppProject[] projects = FindObjectsOfType<GalvoDexAppProject>();
			GalvoDexAppProject temp = null;
			float tempDistance = -1.0f;

			foreach (GalvoDexAppProject _project in projects)
			{
				if (_project != null && _project.gameObject != null && _project.GetComponent<Canvas>() != null && _project.GetComponent<Canvas>().enabled)
				{
					Vector3[] corners = new Vector3[4];
					_project.gameObject.GetComponent<RectTransform>().GetWorldCorners(corners);
					// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right.
					// Averaging corners 0 and 1 therefore gives the midpoint of the left edge, not
					// the centre of the rect.
					Vector2 projectCenter = new Vector2((corners[0].x + corners[1].x) / 2, (corners[0].y + corners[1].y) / 2);

					// Both values are made absolute before they are subtracted. A midpoint y of
					// 350 and an origin y of 300 give 50, which is under the threshold of 100 for
					// a height of 400, so it is accepted.
					float distance = Mathf.Abs(Mathf.Abs(projectCenter.y) - Mathf.Abs(origin.y));

					if (distance < (_project.gameObject.GetComponent<RectTransform>().sizeDelta.y / 4) && projectCenter.y >= 0)
					{
						// A tempDistance of -1 means nothing has been accepted yet.
						if (temp != null && tempDistance != -1)
						{
							if (tempDistance > distance)
							{
								tempDistance = distance;
								temp = _project;
							}
						}
						else
						{
							temp = _project;
							tempDistance = distance;
						}
					}
				}
			}

			// When no project qualifies, closestProject keeps its previous value.
			if (temp != null)
				closestProject = temp;
		}
	}
	
	private Vector2 startScreenPosition;

	/// <summary>
	/// Must be called before OnSwipeHappened, which measures from this stored position.
	/// </summary>
	public virtual void StoreStartScreenPosition(Vector2 origin)
	{
		startScreenPosition = origin;
	}

	public virtual void OnSwipeHappened()
	{
		// The swipe is ignored while a panel is open, while loading or transitioning, or when
		// detectSwipes is off.
		if (!app.panels.IsPanelActive() && !app.manager.IsLoading() && !app.panels.IsTransitioning() && detectSwipes)
		{
			StoreProjectsDistances(startScreenPosition);

			if (closestProject != null)
			{
				closestProject.CallDetailsSetup();
			}
		}
	}

	public virtual void Start()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Screen.orientation = ScreenOrientation.Portrait;

		useSlideshow = true;

		if (useSlideshow)
		{
			slideshow.transform.transform.gameObject.SetActive(true);
			rawImageOne.texture = slideshowTexture;
			rawImageTwo.texture = slideshowTexture;
			rawImageThree.texture = slideshowTexture;
		}
		else
		{
			slideshow.transform.transform.gameObject.SetActive(false);
			rawImageOne.texture = advImage;
			rawImageTwo.texture = advImage;
			rawImageThree.texture = advImage;
		}

		isStart = true;

		// All three login objects are hidden, then SetOAuths turns two of them back on, so only
		// the first stays hidden.
		m3DStatic.FindObject("Login_Leia").SetActive(false);
		m3DStatic.FindObject("Login_Facebook").SetActive(false);
		m3DStatic.FindObject("Login_Microsoft").SetActive(false);
		SetOAuths();

		// Tablets and forced list or tablet views hide the guest advert. On other devices it is
		// shown only when no advert object is active in the hierarchy.
		if (GalvoDexAppUtils.IsDeviceTablet() || (app.views.forcedViewType == ViewType.list || app.views.forcedViewType == ViewType.tablet))
		{
			adv_guest.SetActive(false);
		}
		else if (!GalvoDexAppUtils.IsDeviceTablet() && GetAdvertisementType() == AdvertisementType.none)
		{
			adv_guest.SetActive(true);
		}
	}

	public virtual void Update()
	{
		// This class only ever clears nativeStatus. isStarted limits handling to the first
		// non-empty value.
		if (nativeStatus != "" && !isStarted)
		{
			WarningStart(nativeStatus);
			nativeStatus = "";
			isStarted = true;
		}
	}

	public virtual void WarningStart(string nativeStatusTemp)  
	{
		// Only "accept" and "neutral" keep the application running, and any other value quits it.
		if (nativeStatusTemp == "accept" )
		{
			var _internet = app.server.internet.online;
		}
		else if (nativeStatusTemp == "neutral")
		{
		}
		else
		{
			app.utilities.QuitApplication();
		}
	}

	public virtual void SetAdvertisementContainer(AdvertisementType type)
	{
		// A forced list or tablet view replaces whatever type was requested with none.
		if (app.views.forcedViewType == ViewType.list || app.views.forcedViewType == ViewType.tablet)
			type = AdvertisementType.none;

		RenderSharp.Debug.Log("Setting advertisement type to: " + type.ToString());

		adv_premium.SetActive(false);
		adv_guest.SetActive(false);
		adv_user.SetActive(false);

		switch (type)
		{
			case AdvertisementType.guest:
				adv_guest.SetActive(true);
				break;
			case AdvertisementType.user:
				adv_user.SetActive(true);
				break;
			case AdvertisementType.premium:
				adv_premium.SetActive(true);
				break;
			default:
				UnityEngine.Debug.Log("Setting type to none");
				break;
		}

		// The guest object's parent is turned off when the type is none.
		adv_guest.transform.parent.gameObject.SetActive(type != AdvertisementType.none);
	}
	
	public virtual AdvertisementType GetAdvertisementType()
	{
		// activeInHierarchy is false for an object whose parent is inactive. Guest is checked
		// first when more than one is active.
		if (adv_guest.activeInHierarchy)
			return AdvertisementType.guest;
		if (adv_user.activeInHierarchy)
			return AdvertisementType.user;
		if (adv_premium.activeInHierarchy)
			return AdvertisementType.premium;
		return AdvertisementType.none;
	}

	public virtual void NoScenesToLoad()
	{
		app.utilities.PopToast("NoScenesToLoad", 1);
	}

	public virtual void ErrorLoadingScenelist()
	{
		app.utilities.PopToast("Error loading scenes list", 1);
	}

	public virtual void SettingsSetter(string name, bool value)
	{
		switch (name)
		{
			case "isStayLoggedIn":
				app.manager.galvodexProfileInfo.isStayLoggedIn = value;
				break;
		}
	}

	public virtual void ScrollToggle(bool b)
	{
		// blocksRaycasts on the page scroll's CanvasGroup controls whether it receives pointer
		// input; when it is false, clicks pass through.
		thisScrollCanvas.blocksRaycasts = b;
	}

	public virtual bool GetScrollToggle()
	{
		return thisScrollCanvas.blocksRaycasts;
	}

	public virtual void ResetAll()
	{
		// A reload request made while loading is dropped, not queued.
		if (!app.manager.IsLoading())
			StartCoroutine(app.manager.ReloadMainPage());
	}

	public virtual void CallStaticSendFeedback()
	{
		m3DStatic.SendFeedback();
	}

	public virtual void AddFavorite(GalvoDex3DContainer cs)
	{
		// Entries have the form sceneId#lexikonID and are separated by single spaces. Trim removes
		// the leading space added when the string was empty, so "" becomes "5#7" and not " 5#7".
		// The result is saved in the UserData of the original username.
		if (!favorites.Contains(cs.sceneId + "#" + cs.lexikonID))
		{
			favorites = favorites + " " + cs.sceneId + "#" + cs.lexikonID;
			favorites = favorites.Trim();
			UserData temp = app.prefs.GetData(app.manager.galvodexLoginInfo.GetOriginalUsername());
			temp.favorites = favorites;
			app.prefs.SetData(temp);
		}
	}

	/// <summary>
	/// Removes every favourites token equal to extraItemName and saves the result.
	/// </summary>
	public virtual void RemoveFavorite(string extraItemName)
	{
		// RemoveEmptyEntries drops repeated or trailing spaces, so removing "5#7" from "5#7  9#2
		// 5#7" leaves "9#2".
		favorites = string.Join(" ", favorites.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Where(t => t != extraItemName).ToArray());
		UserData temp = app.prefs.GetData(app.manager.galvodexLoginInfo.GetOriginalUsername());
		temp.favorites = favorites;
		app.prefs.SetData(temp);
	}

	public virtual IEnumerator SetOptions(UserData userData)
	{
		yield return StartCoroutine(SetOptions(userData, true));
	}

	public virtual IEnumerator SetOptions(UserData userData, bool reload)
	{
		if (userData.cacheSize != 501) // 501 is for default
			RenderPlayer.renderPlayer.bundleCacheSizeInMB = userData.cacheSize;


		// The saved server id is ignored while the subscription is still authenticating. In that
		// case, or when the id is empty, the server found under "eu" is used.
		if (!string.IsNullOrEmpty(userData.serverId) && app.manager.galvodexLoginInfo.subscriptionType != SubscriptionType.authenticating)
			app.server.SetServer(app.server.GetServer(userData.serverId));
		else
			app.server.SetServer(app.server.GetServer("eu"));

		// The language changes only when a non-empty language differs from the current one. reload
		// picks which coroutine runs. Neither is awaited, so it keeps running after this method
		// yields.
		if (!string.IsNullOrEmpty(userData.language) && app.manager.languageId != userData.language && reload == true)
			StartCoroutine(app.language.ChangeLanguageFromUserData(userData.language));
		else if(!string.IsNullOrEmpty(userData.language) && app.manager.languageId != userData.language && reload == false)
			StartCoroutine(app.language.ChangeLanguageFromUserDataWithoutReload(userData.language));

		app.options.isStayLoggedIn = true;

		if (userData.isSaveEnergy == true)
			app.options.isSaveEnergy = true;
		else
			app.options.isSaveEnergy = false;

		// Favourites and played history are replaced from userData, then passed to each active
		// GalvoDexAppProject.
		favorites = userData.favorites;
		played = userData.played;

		SetFavorites();

		StartCoroutine(app.login.SetProfile());

		yield return null;
	}

	public virtual void SetFavorites()
	{
		// FindObjectsOfType returns only active objects, so inactive projects are not updated
		// here.
		GalvoDexAppProject[] list = FindObjectsOfType<GalvoDexAppProject>();
		foreach (GalvoDexAppProject project in list)
		{
			project.SetFavorites();
		}
	}

	public virtual void DataTransferDialog()
	{
		DialogBoxButton[] buttons = new DialogBoxButton[0];
		buttons = buttons.Concat(new DialogBoxButton[] { new DialogBoxButton("transfer_data_yes", "Transfer Data Yes", ButtonValue.positive) }).ToArray();
		buttons = buttons.Concat(new DialogBoxButton[] { new DialogBoxButton("transfer_data_no", "Transfer Data No", ButtonValue.negative) }).ToArray();

		string title = "transfer_data_title";
		string text = "transfer_data_question";

		GalvoDexAppDialog.CreateDialog("TransferData", title, text, DialogStyle.elnono, buttons, false);
	}

	public virtual void ShowMore(bool b)
	{
		moreButton.SetActive(b);
		// The MoreBackground child is shown or hidden along with the button.
		m3DStatic.FindObject(moreButton, "MoreBackground").SetActive(b);

		//scroll height in-more adjustment
		app.views.SetScrollBasedOnHeader();
	}

	public virtual bool IsMoreActive()
	{
		return moreButton.activeInHierarchy;
	}

	void SetOAuths()
	{
		m3DStatic.FindObject("Login_Facebook").SetActive(true);
		m3DStatic.FindObject("Login_Microsoft").SetActive(true);
	}
}
