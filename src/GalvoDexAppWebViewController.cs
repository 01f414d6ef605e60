/*
 * Opens web pages either in an external browser or inside the app, and reacts to what those pages
 * do. InitWebView prepares the URL and then picks one of three routes: the external browser, a
 * login-first detour that saves the request for WebViewAfterLogin, or a platform view. On Android
 * the view is a UniWebView prefab whose page, key and message events drive the subscription, OAuth
 * and legal-notice flows; on iOS it is a singleton handler, which may first get a locally built
 * HTML copy of eula and privacy pages. The siteType field is set on open, reset to none on close,
 * and selects which event rules apply.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;

[Serializable]
public class GalvoDexAppWebViewController : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	/// <summary>
	/// URL the Android view last loaded, after preparation; paypal back navigation and the oauth
	/// portal redirect reload it.
	/// </summary>
	private string originalURL = string.Empty;
	public bool autoRotation;
	[Space(10)]
	public bool refreshLogin = false;
	/// <summary>
	/// Set by OnPageStarted on paypal pages; while false, the Android back key returns to
	/// originalURL instead of closing.
	/// </summary>
	public bool isMainPageOfSubscription = false;
	/// <summary>
	/// Container whose scene access is checked after a successful subscription; it is cleared once
	/// used.
	/// </summary>
	public GalvoDex3DContainer waitingContainer;
	/// <summary>
	/// When refreshLogin is set, regaining focus clears it and refreshes the login once.
	/// </summary>
	public virtual void OnApplicationFocus()
	{
		if (refreshLogin)
		{
			refreshLogin = false;
			StartCoroutine(app.login.RefreshLogin());
		}
	}
	public bool backButtonEnable;
	public bool webviewAfterLogin;
	public SiteType siteType;
	private UniWebView webView;
	/// <summary>
	/// Request kept while the user is sent to log in; WebViewAfterLogin replays it.
	/// </summary>
	private WebViewRequest savedRequest;
	/// <summary>
	/// Test switch that makes the Android back key run the successful subscription path.
	/// </summary>
	public bool testSuccessfullSubscriptionOnBackButton;
	/// <summary>
	/// Armed by SetSpecial; while both this flag and specialName are set, OnClose opens the special
	/// main page.
	/// </summary>
	private bool showSpecialMainPageOnClose = false;
	private string specialName = string.Empty;

	public virtual void SetSpecial(string name)
	{
		Debug.Log(name);
		showSpecialMainPageOnClose = true;
		specialName = name;
	}
	
	public virtual void InitWebView(WebviewParameters _params, SiteType type)
	{
		waitingContainer = _params.container;
		if (_params.url != string.Empty)
		{
			// The URL is prepared before any branch, so the external browser, the saved request
			// and both web views all receive the prepared form.
			_params.url = PrepareURL(_params.url, _params.isLoginTokenRequired);

			siteType = type;
			// && binds tighter than ||, so the page leaves the app in two cases: paypal when the
			// active server has no in-app subscription, or any request flagged for an external
			// browser.
			if (siteType == SiteType.paypal && !app.server.GetActiveServer().inAppSubscribe || _params.showInExternalBrowser)
			{
				app.webview.OpenURL(_params.url, refreshLogin);
				return;
			}
			else if (siteType == SiteType.paypal)
			{
				// In-app paypal flows refresh the login themselves, from OnSuccesfullSubscription
				// or OnCloseIOS, so the focus refresh is turned off.
				refreshLogin = false;
			}

			// Opens when no login is needed or the user is logged in; player modes other than the
			// two GalvoDex ones open nothing.
			if(( _params.isLoginRequired && app.login.IsLoggedIn() )|| !_params.isLoginRequired)
			{
				if (RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.GalvoDex_Ios)
				{
					StartCoroutine(InitIOSWebView(_params.url));
				}
				else if (RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.GalvoDex_Android)
				{
					InitAndroidWebView(_params);
				}
			}
			else{
				// Otherwise shows the login panel and stores the prepared request, flagging it as
				// pending for WebViewAfterLogin.
				app.panels.PanelTransitionByName("Login", "general_login_required");
				webviewAfterLogin = true;
				savedRequest = new WebViewRequest(_params.url, type, _params.isLoginTokenRequired, _params.container);
			} 
		}
		else{
			RenderSharp.Debug.Log("Az url nem lehet üres");
		}
	}

	private string PrepareURL(string url, bool isLoginTokenRequired)
	{
		if (!url.Contains("https") && url.Contains("http") && !url.Contains("devapps"))
		{
			url = url.Replace("http", "https");
		}
		if (isLoginTokenRequired)
		{
			ParameterObject[] po = new ParameterObject[0];
			// Adds a login_token parameter carrying the current login token, which EscapeURL puts
			// into the URL.
			po = po.Concat(new ParameterObject[1] { new ParameterObject("login_token" , app.manager.galvodexLoginInfo.loginToken)}).ToArray();
			url = GalvoDexAppUtils.EscapeURL(url, po);
		}
		return url;
	}

	private void DeterminateSiteType(string url)
	{
	}

	public virtual void WebViewAfterLogin()
	{
		// Replays the saved URL, container and token flag; the other constructor flags are fixed
		// constants.
		WebviewParameters wParams = new WebviewParameters 
		(
			savedRequest.url,
			savedRequest.container,
			true,
			savedRequest.isLoginTokenRequired,
			false,
			false,
			false	
		);
		InitWebView(wParams,savedRequest.type);
		savedRequest = null;
	}

	private void InitAndroidWebView(WebviewParameters _params)
	{
		string mwid=RenderPlayer.renderPlayer.GetMwId();
		UniWebView.SetAllowAutoPlay(true);
		// Landscape requests allow only the landscape autorotation targets, then pass through
		// AutoRotation to Landscape; OnClose undoes this.
		if (_params.landscape)
		{
			Screen.autorotateToPortrait = false;
			Screen.autorotateToPortraitUpsideDown = false;
			Screen.autorotateToLandscapeLeft = true;
			Screen.autorotateToLandscapeRight = true;
			Screen.orientation = ScreenOrientation.AutoRotation;
			Screen.orientation = ScreenOrientation.Landscape;
		}

		// Instantiates the UniWebView prefab under the manager object and keeps its local
		// transform.
		GameObject go = (GameObject) Resources.Load("Prefabs/UniWebView", typeof(GameObject));
		go = Instantiate(go);
		go.transform.SetParent(app.manager.gameObject.transform, false);

		webView = go.GetComponent<UniWebView>();
		webView.SetShowSpinnerWhileLoading(false);
		webView.SetImmersiveModeEnabled(false);
		// Identifies the session by the player's mwid, sent in the user agent, in an mwid header
		// and as the PHPSESSID cookie.
		webView.SetUserAgent(RenderPlayer.downloadManager.AssembleUserAgent(mwid,"UnityPlayer"));
		webView.SetHeaderField("mwid",mwid);			
		webView.SetHeaderField("Cookie","PHPSESSID="+mwid);			
		
		webView.OnPageStarted +=  OnPageStarted;
		webView.OnKeyCodeReceived += OnKeyCodeReceived;
		webView.OnMessageReceived += OnMessageReceived;
		webView.OnOrientationChanged += OnOrientationChanged;
		webView.OnShouldClose += OnClose;
		webView.OnPageFinished += OnPageFinished;
		webView.SetBackButtonEnabled(backButtonEnable);
		// Remembered so that back navigation and the oauth redirect can return to the starting
		// page.
		originalURL = _params.url;
		webView.Load(_params.url);
		whiteBar.SetActive(true);

		if(siteType == SiteType.oauth)
		{
			UniWebView.ClearCookies();
		}
	}

	private void OnPageFinished (UniWebView webView, int statusCode, string url)
	{
		// Closes on a status of 300 or above or a negative code; for example 404 closes the view
		// and 200 keeps it.
		if(statusCode>=300 || statusCode<0)
		{
			OnClose(webView);
		}
	}

	private void OnOrientationChanged(UniWebView view, ScreenOrientation orientation)
	{
		view.Frame = new Rect(0, 0, Screen.width, Screen.height);
	}
	
	public GameObject whiteBar;

	public virtual void OnKeyCodeReceived(UniWebView webView, int keyCode)
	{
		// Back presses are handled in this order: an other-type site closes, then the test switch
		// applies, then a paypal page that is not the subscription main page reloads originalURL,
		// and any other back press closes. Keys other than back are ignored.
		if (siteType == SiteType.other && keyCode == AndroidKeyCode.BACK)
		{
			OnClose(webView);
			return;
		}

		if (testSuccessfullSubscriptionOnBackButton && keyCode == AndroidKeyCode.BACK)
		{
			StartCoroutine(OnSuccesfullSubscription(webView));
			return;
		}

		if (keyCode == AndroidKeyCode.BACK)
		{
			if (siteType == SiteType.paypal && !isMainPageOfSubscription)
			{
				webView.Load(originalURL);
				return;
			}

			OnClose(webView);
		}
	}
	
	public virtual void OnPageStarted(UniWebView webView, string url)
	{
		DeterminateSiteType(url);
		if (siteType == SiteType.paypal)
		{
			// A paypal success URL starts the subscription handler; otherwise the flag records
			// whether this is the subscription main page.
			if (IsPayPalSubscriptionSuccess(url))
			{
				StartCoroutine(OnSuccesfullSubscription(webView)); 
			}
			else if (url.Contains("shop.php?cmd=software_details&type=galvodex"))
			{
				isMainPageOfSubscription = true;
			}
			else
			{
				isMainPageOfSubscription = false;
			}
		}

		if (siteType == SiteType.oauth)
		{
			Debug.Log(url);
			// When the oauth flow reaches this portal page, the view is sent back to originalURL.
			if (url.Contains("portal.php?cmd=nyitolap"))
			{
                this.webView.Load(originalURL);
            }
        }

		if (siteType == SiteType.legalnotice)
		{
			if(url.Contains("user.php?cmd=login"))
			{
				OnClose(webView);
			}
		}
	}

	public virtual IEnumerator OnSuccesfullSubscription(UniWebView webView)
	{
		// Waits for the login refresh to finish before checking access or reloading the main page.
		yield return StartCoroutine(app.login.RefreshLogin());
		if (waitingContainer != null)
		{
			// The container is copied and cleared first, so a second success URL arriving during
			// the refresh reloads the main page instead of checking the same container again.
			GalvoDex3DContainer container = waitingContainer;
			waitingContainer = null;
			StartCoroutine(app.access.CheckSceneAccessForGalvodexApp(container));
		}
		else{
			StartCoroutine(app.manager.ReloadMainPage());
		}
		OnClose(webView);
	}

	public virtual void OnMessageReceived(UniWebView webView, UniWebViewMessage msg)
	{   
		// For oauth, success 0 reports a login error and 1 reads login_token plus an optional
		// domain_id; the view closes for any value, and int.Parse throws on a non-numeric one.
		if (siteType == SiteType.oauth && msg.Args.ContainsKey("success"))
		{
			int iSuccess=int.Parse(msg.Args["success"]);
			if(iSuccess == 0)
			{
				app.login.LoginError("login_error");
			}

			if(iSuccess == 1)
			{
				string token=msg.Args["login_token"];
				string domain_id = "";
				string tmp = "";
				if(msg.Args.TryGetValue("domain_id",out tmp))
				{
					domain_id = tmp;
				}
				if(string.IsNullOrEmpty(token))
				{
					app.login.LoginError("login_error");
				}
				else if(!string.IsNullOrEmpty(token))
				{
					if(!string.IsNullOrEmpty(domain_id))
					{
						// A domain_id switches the app server to the matching core before the
						// token is stored; that switch runs as its own coroutine and is not
						// awaited.
						StartCoroutine(app.server.SetAppServer(app.server.GetServerByCoreID(domain_id)));
					}
					else
					{
						domain_id = "";
					}
					app.login.SetTokenFromOAuth(token,domain_id);
					StartCoroutine(app.login.SetupLogin(LoginMethod.Normal));
				}
			}

			OnClose(webView);
		}

		if (siteType == SiteType.legalnotice && msg.Args.ContainsKey("accept"))
		{
			// accept 1 starts the license check and any other number reports a login error; the
			// view closes either way.
			int iSuccess=int.Parse(msg.Args["accept"]);
			if(iSuccess == 1)
			{
				StartCoroutine(app.login.CheckUserLicenses());	
			}
			else
			{
				app.login.LoginError("login_error");
			}
			OnClose(webView);
		}

		// ContainsValue matches videoFinished under any key, not only eventReference.
		if (msg.Args.ContainsKey("eventReference") && msg.Args.ContainsValue("videoFinished") && msg.Args.ContainsKey("name"))
		{
			ShowSpecialMainPageAfterWebView(webView, msg);	
		}
	}

	public virtual void ShowSpecialMainPageAfterWebView(UniWebView webview, UniWebViewMessage msg)
	{
		// Takes the segment after the first slash; for example "a/b/c" gives "b", and a name with
		// no slash is ignored.
		string[] splitName = msg.Args["name"].Split('/');
		if (splitName.Length >= 2)
		{
			string name = splitName[1];
			ShowSpecialMainPageAfterWebView(webview, name);
		}
	}

	public virtual void ShowSpecialMainPageAfterWebView(UniWebView webview, string name)
	{
		// The SetSpecial flag is cleared first, because OnClose would otherwise call back into
		// this method.
		showSpecialMainPageOnClose = false;
		OnClose(webView);
		StartCoroutine(app.panels.PanelTransitionAllOut());
		StartCoroutine(app.model.SpecialMainPage(app.qr.promoPath2019 + "elnono3D/service_ng/online/data/data_" + name + ".json", true, ViewType.big, AdvertisementType.none));  
	}
	
	public virtual bool OnClose(UniWebView webView)
	{
		if (showSpecialMainPageOnClose && specialName != string.Empty)
		{
			ShowSpecialMainPageAfterWebView(webView, specialName);
		}
		// Restores portrait-only autorotation, resets siteType and destroys the view, then returns
		// true for the OnShouldClose event it also handles.
		whiteBar.SetActive(false);
		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.orientation = ScreenOrientation.Portrait;
		siteType = SiteType.none;
		Destroy(webView);

		return true;
	}

	public virtual bool IsPayPalSubscriptionSuccess(string url)
	{
		// Success means a URL containing paypal, billing and mode=member, or any URL containing
		// subscription_success=true.
		return (url.Contains("paypal") && url.Contains("billing") && url.Contains("mode=member")) || url.Contains("subscription_success=true");
	
	}

	private IEnumerator InitIOSWebView(string url)
	{
		// Eula and privacy pages are rebuilt into persistentDataPath/<siteType>.html, for example
		// eula.html, and that local path is opened whether or not the download succeeded.
		if (siteType == SiteType.eula || siteType == SiteType.privacy)
		{
			yield return StartCoroutine(GetAndBuildSite(url));
			url = Application.persistentDataPath + "/" + siteType + ".html";
		}		
		
		Singleton<WebViewHandler>.Instance.openURL(url);
		// Adds the handler to keepTheseObjects and marks it DontDestroyOnLoad so it survives scene
		// loads.
		RenderPlayer.renderPlayer.keepTheseObjects = RenderPlayer.renderPlayer.keepTheseObjects.Concat(new GameObject[] { Singleton<WebViewHandler>.Instance.gameObject }).ToArray();
		DontDestroyOnLoad(Singleton<WebViewHandler>.Instance);
	}
		     
	public virtual void OnCloseIOS(string message)
	{
		// On iOS, closing refreshes the login only after paypal pages.
		if (siteType == SiteType.paypal) 
		{
			StartCoroutine(app.login.RefreshLogin());
		}
		siteType = SiteType.none;
	}

	private IEnumerator GetAndBuildSite(string url)
	{
		DownloadStruct download = RenderPlayer.downloadManager.CreateDownload(url);
		yield return StartCoroutine(download.WaitForDownload());
		// Builds the page only when there is no download error and the body is non-empty.
		if (string.IsNullOrEmpty(download.error) && !kUtils.StringEmpty(download.text))
		{
			yield return StartCoroutine(BuildSite(download.text, siteType));
		}
	}

	private IEnumerator BuildSite (string siteString, SiteType site)
	{
		// Fills the %TITLE% and %TEXT% placeholders of the HTML/template resource and writes the
		// result under persistentDataPath.
		var template = Resources.Load("HTML/template") as TextAsset;
		string siteHTML = template.text;
		string[] lines = siteString.Split('\n');
		siteHTML = siteHTML.Replace("%TITLE%",GetTitle(lines));
		siteHTML = siteHTML.Replace("%TEXT%",GetText(lines));
		System.IO.File.WriteAllText(Application.persistentDataPath + "/" + site + ".html",siteHTML);
		yield return null;
	}

	private string GetTitle(string[] lines)
	{
		string title = string.Empty;
		bool foundMainContent = false;
		// Starting at the main-content line, finds the first heading; a heading closed on the same
		// line is used alone, otherwise that line and the next two are joined. Returns empty if
		// there is none.
		for (int i = 0; i < lines.Length; i++)
		{
			if (lines[i].Contains("main-content"))
			{
				foundMainContent = true;
			}
			if (foundMainContent)
			{
				if (lines[i].Contains("<h") && lines[i].Contains("</h"))
				{
					title = lines[i];
					break;
				}
				else if(lines[i].Contains("<h"))
				{
					title = string.Join("\n", lines.Skip(i).Take(3).ToArray());
					break;
				}
			}
		}
		return title;
	}

	private string GetText(string[] lines)
	{
		bool foundMainContent = false;
		int headerCount = 0;
		string text = null;
		// After main-content, counts lines with </h or <p> up to two. From the second such line
		// on, lines are collected with links stripped until a </div> line, which is left out.
		// Returns null if fewer than two are found.
		for (int i = 0; i < lines.Length; i++)
		{
			if (lines[i].Contains("main-content"))
			{
				foundMainContent = true;
			} 
			else if ((lines[i].Contains("<h") && lines[i].Contains("</h") || (lines[i].Contains("</h") || lines[i].Contains("<p>"))) && headerCount < 2 && foundMainContent) 
			{
				headerCount++;
			}
			if (lines[i].Contains("</div>") && headerCount>=2 && foundMainContent)
			{
				break;
			}
			if (headerCount >= 2)
			{
				if (lines[i].Contains("<a"))
				{
					lines[i] = RemoveLink(lines[i]);
				}
				text += lines[i]+ "\n";
			}
		}
		return text;
	}

	private string RemoveLink(string link)
	{
		string result = null;
		// Strips opening anchor tags and closing </a> tags but keeps the link text, so <a
		// href="x">y</a> becomes y.
		System.Text.RegularExpressions.Regex startLinkRemove = new System.Text.RegularExpressions.Regex(@"<a\b[^>]+>");
		System.Text.RegularExpressions.Regex endLinkRemove = new System.Text.RegularExpressions.Regex(@"</a>");
		result = startLinkRemove.Replace(link, string.Empty);
		result = endLinkRemove.Replace(result, string.Empty); 
		return result;
	}
}
