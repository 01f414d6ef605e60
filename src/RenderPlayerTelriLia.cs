/*
 * Runs the loading pipeline for a scene bundle described by a JSON message, plus a development
 * loader that builds the bundle URL from a test server base. LoadBundleFromTelriLia parses the
 * JSON into session, language, URL and download-manager settings, rewrites special URL schemes and
 * may call an initialization API. It then probes dbinit.txt to choose external or internal data
 * mode and loads the language-text and main bundles before passing control to
 * EndSuccessfullBundleLoadProcess. Both loaders use loadingInProgress as a reentry guard and clear
 * the running scene first, while helper methods normalize the URL, measure the screen diagonal and
 * derive the platform name.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public partial class RenderPlayer : MonoBehaviour
{
    /// <summary>
    /// A call made while another load runs only logs. On success EndSuccessfullBundleLoadProcess
    /// takes over; failures end in loader cleanup and an error display.
    /// </summary>
    public virtual IEnumerator LoadBundleFromTelriLia(string telriLiaJson)
    {
        bool passedParse = false;
        bool hasDbinit = false;
        bool isStandaloneLoading = false;
        JsonData jd = null;
        string skin = "";
        // Development URLs take precedence over the JSON, since the globals values below are read
        // only while cdn or authBaseUrl is empty.
        string cdn = useDevBaseUrl ? "https://dev.galvodex.com" : "";
        string authBaseUrl = useDevBaseUrl ? "https://dev.galvodex.com" : "";
        if (useDevBaseUrl) {
            baseUrlFromParams = cdn;
            authBaseUrlFromParams = authBaseUrl;
        }

        string servicePath = "";

        if (loadingInProgress)
        {
            RenderSharp.Debug.Log("TelriLiaLoad: Egy betöltés már fut!!!!");
        }
        else
        {   
            // Button state is saved to history before the clear destroys the running scene.
            AddCurrentButtonToHistory();
            
            lastTelriLiaJson = telriLiaJson;

            ClearRunningScene();
            
            loadingInProgress = true;
            SetBundleIsLoading(true);
            // The orientation stays pinned during the load and switches to AutoRotation after a
            // successful one.
            LockScreenOrientation();

            // Session id stored when startup help was last shown, compared further down.
            lastSession = PlayerPrefs.GetString("last_telrilia_session_id");

            try
            {
                hijacked = false;

                // Malformed JSON or a missing bundleUrl key throws here; the catch logs it and
                // passedParse stays false.
                jd = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(telriLiaJson));
                // ClearBundleUrl drops a trailing slash and a last segment that names a file.
                bundleUrl = ClearBundleUrl(((IJsonWrapper)jd["bundleUrl"]).GetString());
                WriteLog("Bundle URL: " + bundleUrl);
                if (((IDictionary)jd).Contains("onlineBundleUrl")) {
                    onlineBundleUrl = ClearBundleUrl(((IJsonWrapper)jd["onlineBundleUrl"]).GetString());
                    RenderSharp.Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!RenderPlayer - onlineBundleUrl = "+ onlineBundleUrl);
                }
				
                // CDN url parameter: extract cdnUrl and set in download manager
                if (((IDictionary)jd).Contains("cdnUrl"))
                {
                    downloadManager.SetCdnUrl(((IJsonWrapper)jd["cdnUrl"]).GetString());
                    downloadManager.SetCdnEnabled(true);
                }
                else
                {
                    downloadManager.SetCdnEnabled(false);
                }
                
                // The host is the text before the first slash once the scheme is removed; hijacked
                // is set when it matches none of the three known hosts.
                string currentBaseUrl = bundleUrl.Replace("https://", "").Replace("http://", "").Replace("file://", "").Split(new char[]{'/'})[0];
                if((currentBaseUrl.IndexOf("galvodex.com") < 0) 
                    && (currentBaseUrl.IndexOf("galvodex.hu") < 0)
                    && (currentBaseUrl.IndexOf("galvodex.jalvenex.cn") < 0)
                )
                {
                    hijacked = true;
                }

                if(useDevBaseUrl)
                {
                    bundleUrl = bundleUrl.Replace("www.", "").Replace("galvodex.com", "dev.galvodex.com").Replace("galvodex.hu", "dev.galvodex.com").Replace("galvodex.jalvenex.cn", "dev.galvodex.com");
                }

                if (((IDictionary)jd).Contains("sceneState"))
                {
                    hasSceneState = true;
                }
                else
                {
                    hasSceneState = false;
                }

                // ns true turns https forcing off; without the key forcing stays on.
                if(((IDictionary)jd).Contains("ns"))
                {
                    // Disable https forcing
                    downloadManager.SetSecureProtocolForcing(!((IJsonWrapper)jd["ns"]).GetBoolean());
                }
                else
                {
                    downloadManager.SetSecureProtocolForcing(true);
                }

                if(kJson.JsonContainsKey(jd, "globals/age_group"))
                {
                    string ageGroup = kJson.JsonToString(jd["globals"]["age_group"]);
                    // Kids mode follows age group kids, but an init button always switches it off.
                    kidsMode = kUtils.StringsEqual(ageGroup, "kids");
                }

                if(kJson.JsonContainsKey(jd, "locals/initButton") && !string.IsNullOrEmpty(kJson.JsonToString(jd["locals"]["initButton"])))
                {
                    kidsMode = false;
                }

                if (((IDictionary)jd).Contains("login_token"))
                {
                    loginToken = ((IJsonWrapper)jd["login_token"]).GetString();
                }

                if (((IDictionary)jd).Contains("mwid"))
                {
                    mwid = ((IJsonWrapper)jd["mwid"]).GetString();
                }

                // Later keys win: webSessionID over bookSessionID over sessionID. Each
                // SetSessionID resets urlSessionPostFix, so the query below has to be appended
                // afterwards.
                if (((IDictionary)jd).Contains("sessionID"))
                {
                    SetSessionID(((IJsonWrapper)jd["sessionID"]).GetString());
                }

                if (((IDictionary)jd).Contains("bookSessionID"))
                {
                    SetSessionID(((IJsonWrapper)jd["bookSessionID"]).GetString());
                }

                if (((IDictionary)jd).Contains("webSessionID"))
                {
                    SetSessionID(((IJsonWrapper)jd["webSessionID"]).GetString());
                }

                if (((IDictionary)jd).Contains("telrilia_query"))
                {
                    string queryUrl = ((IJsonWrapper)jd["telrilia_query"]).GetString();
                    // '?' starts the query, '&' extends an existing one.
                    if (urlSessionPostFix != "")
                    {
                        urlSessionPostFix += "&telrilia_query=" + queryUrl;
                    }
                    else
                    {
                        urlSessionPostFix = "?telrilia_query=" + queryUrl;
                    }
                }

                if(((IDictionary)jd).Contains("globals") && ((IDictionary)jd["globals"]).Contains("skin"))
                {
                    skin = kJson.JsonToString(jd["globals"]["skin"]);
                }

                if (((IDictionary)jd).Contains("globals"))
                {
                    if (((IDictionary)jd["globals"]).Contains("language"))
                    {
                        langId = kJson.JsonToString(jd["globals"]["language"]);
                    }
                    if (((IDictionary)jd["globals"]).Contains("fallbackLanguage"))
                    {
                        fallbackLangId = kJson.JsonToString(jd["globals"]["fallbackLanguage"]);
                    }
                    // Used only when no development URL is set; the value is also written to
                    // PlayerPrefs.
                    if (kUtils.StringEmpty(cdn) && ((IDictionary)jd["globals"]).Contains("baseUrl"))
                    {
                        cdn = kJson.JsonToString(jd["globals"]["baseUrl"]);
                        baseUrlFromParams = cdn;
                        PlayerPrefs.SetString("RENDERPLAYER_BASE_URL", cdn);
                    }
                    if (kUtils.StringEmpty(authBaseUrl) && ((IDictionary)jd["globals"]).Contains("authBaseUrl"))
                    {
                        authBaseUrl = kJson.JsonToString(jd["globals"]["authBaseUrl"]);
                        authBaseUrlFromParams = authBaseUrl;
                        PlayerPrefs.SetString("RENDERPLAYER_AUTH_BASE_URL", authBaseUrl);
                    }
                }

                if (((IDictionary)jd).Contains("servicePath"))
                {
                    servicePath = kJson.JsonToString(jd["servicePath"]);
                }

                passedParse = true;
            }
            catch (Exception e)
            {
                RenderSharp.Debug.Log(e);
            }

            if (passedParse)
            {
                if (!string.IsNullOrEmpty(bundleUrl) && bundleUrl != "")
                {
                    bundleUrl = bundleUrl.TrimEnd(new char[] { '/' });

                    // Excluded URLs skip the API and the access-check path.
                    useGalvodexApi = !GalvoDexSceneAccessManager.IsUrlExcluded(bundleUrl);

                    if (bundleUrl.Contains("appdatapath://"))
                    {
                        bundleUrl = "file://" + Application.dataPath + "/" + bundleUrl.Replace("appdatapath://", "");
                    }

                    if (bundleUrl.Contains("streamingassets://"))
                    {
                        isStandaloneLoading = true;
                        bundleUrl = Application.streamingAssetsPath + "/" + bundleUrl.Replace("streamingassets://", "");
                    }

                    if (bundleUrl.Contains("file://"))
                    {
                        // bundle_s is used only when that folder exists locally or the path is
                        // inside a jar, where Directory.Exists can't look; otherwise bundles sit
                        // directly under the URL.
                        if(Directory.Exists(bundleUrl.Replace(FILE_PREFIX, "").Replace("file://", "") + "/bundle_s") || bundleUrl.Contains("jar:"))
                        {
                            bundleDir = "/bundle_s";
                        }
                        else
                        {
                            bundleDir = "";
                        }
                        ignoreCachedBundleLoading = true;
                    }

                    if(bundleUrl.Contains("iosappgroup://"))
                    {
                        RenderSharp.Debug.Log("IOS AppGroupos betöltés megkezdése");
                        TelriLiaIosGroupManager tMoreFileSharing = gameObject.AddComponent<TelriLiaIosGroupManager>();
                        bundleUrl = tMoreFileSharing.GetURL(bundleUrl);
                        ignoreCachedBundleLoading = true;
                    }

                    // The scene id is the last path segment, e.g. .../MOZ/tool/sceneX gives
                    // sceneX.
                    string[] urlElements = bundleUrl.Split(new char[] { '/' });
                    string bundleID = urlElements[urlElements.Length - 1];
                    sceneId = bundleID;
                    // Notifies the initialization API; a failed request clears hasGalvodex but the
                    // load goes on.
                    if(GetUsingGalvodexApi())
                    {
                        if(string.IsNullOrEmpty(cdn))
                        {
                            cdn = GetBaseUrl();
                        }

                        if(string.IsNullOrEmpty(authBaseUrl))
                        {
                            authBaseUrl = GetAuthBaseUrl();
                            if(string.IsNullOrEmpty(authBaseUrl) && !string.IsNullOrEmpty(authBaseUrlFromParams))
                            {
                                authBaseUrl = authBaseUrlFromParams;
                            }
                        }

                        // The auth URL falls back to the parameters, then to the CDN URL.
                        if(string.IsNullOrEmpty(authBaseUrl))
                        {
                            authBaseUrl = cdn;
                        }

                        string _initApiUrl = cdn;

                        // Avoids a double slash: a base with or without a trailing '/' gives the
                        // same API URL.
                        if(_initApiUrl[_initApiUrl.Length - 1] == '/')
                        {
                            _initApiUrl += "/Lexikon/api/initM3DApp".Substring(1);
                        }
                        else
                        {
                            _initApiUrl += "/Lexikon/api/initM3DApp";
                        }
                        
                        string _initApiUrlParam = "";
                        
                        _initApiUrlParam += "{";

                        // login_token is included only when one is known.
                        _initApiUrlParam += string.IsNullOrEmpty(loginToken) ? "\"session_id\":\"" + GetSessionID() : "\"session_id\":\"" + GetSessionID() + "\",\"login_token\":\"" + loginToken;
                        _initApiUrlParam += "\"";

                        _initApiUrlParam += ",\"scene_id\":\"" + sceneId + "\"";
                        _initApiUrlParam += ",\"version\":\"" + RenderPlayer.renderPlayer.versionNumberPrefix + "." + RenderPlayer.renderPlayer.versionNumber + "." + RenderPlayer.renderPlayer.buildNumber + "\"";
                        _initApiUrlParam += ",\"platform\":\"" + GetPlatformFromPlayerMode(playerMode) + "\"";
                        
                        string _origin = "";

                        if(IsInModeGroup(RenderPlayerModeGroups.Development))
                        {
                            _origin = "development";
                        }
                        else if(GetTelriliaMode())
                        {
                            _origin = "telrilia";
                        }
                        else
                        {
                            _origin = isExternalOpen ? "browser" : "app";
                        }
                        _initApiUrlParam += ",\"origin\":\"" + _origin + "\"";
                        _initApiUrlParam += ",\"display_pixel_size\":\"" + Screen.currentResolution.width + "x" + Screen.currentResolution.height + "\"";
                        _initApiUrlParam += ",\"display_physical_size\":\"" + GetScreenPhysicalSize() + "\"";
                        _initApiUrlParam += ",\"window_size\":\"" + Screen.width + "x" + Screen.height + "\"";
                        string _deviceType = "desktop";
                        // device_type is tablet at a diagonal of 7 inches or more, otherwise
                        // phone.
                        _deviceType = IsDeviceTablet() ? "tablet" : "phone";
                        _initApiUrlParam += ",\"device_type\":\"" + _deviceType + "\"";

                        _initApiUrlParam += "}";

                        // The JSON is sent base64-encoded as the whole query string.
                        _initApiUrl += "?" + kConverter.EncodeBase64(_initApiUrlParam);

                        CheckScreenPhysicalSize();

                        DownloadStruct dsm = downloadManager.CreateDownload(_initApiUrl, false, DownloadMethod.WebRequest);
                        yield return StartCoroutine(dsm.WaitForDownload());

                        if (!string.IsNullOrEmpty(dsm.error))
                        {
                            hasGalvodex = false;
                        }
                    }

                    // Creates the loader UI before any download starts.
                    Prepare3DLoading(bundleUrl, skin, bundleID);

                    WriteLog("Valdatro bundle open: " + bundleUrl + "____________________");
                    string urlTmp = bundleUrl + "/dbinit.txt";
                    // dbinit.txt decides the data mode: present keeps external mode, missing
                    // forces internal mode. A proxy error with stored credentials retries once
                    // with them before forcing.
                    DownloadStruct dbinit = downloadManager.CreateDownload(urlTmp);
                    RenderSharp.Debug.Log("TRYING TO LOAD DBINIT: " + urlTmp);
                    
                    yield return StartCoroutine(dbinit.WaitForDownload());
                    if (!string.IsNullOrEmpty(dbinit.error))
                    {
                        RenderSharp.Debug.Log("DBINIT ERROR: " + bundleUrl + "/dbinit.txt");
                        string proxyServer = kConverter.DecodeBase64(PlayerPrefs.GetString("RENDERPLAYER_PS"));
                        string proxyUsername = kConverter.DecodeBase64(PlayerPrefs.GetString("RENDERPLAYER_PU"));
                        string proxyPassword = kConverter.DecodeBase64(PlayerPrefs.GetString("RENDERPLAYER_PP"));
                        if (!string.IsNullOrEmpty(dbinit.error) && kUtils.StringsEqual(dbinit.error, "errorProxyAuthenticationRequired") && !string.IsNullOrEmpty(proxyServer) && !string.IsNullOrEmpty(proxyUsername) && !string.IsNullOrEmpty(proxyPassword))
                        {
                            downloadManager.SetProxySettings(proxyServer, proxyUsername, proxyPassword);
                            dbinit = downloadManager.CreateDownload(urlTmp, false);
                            yield return StartCoroutine(dbinit.WaitForDownload());
                            if (!string.IsNullOrEmpty(dbinit.error))
                            {
                                RenderSharp.Debug.Log("FORCING INTERNAL MODE - PROXY");
                                forceInternalDataMode = true;
                            }
                        }
                        else
                        {
                            RenderSharp.Debug.Log("FORCING INTERNAL MODE");
                            forceInternalDataMode = true;
                        }
                    }
                    else
                    {
                        RenderSharp.Debug.Log("HAS DBINIT: " + urlTmp);
                    }

                    RenderPlayerBundleWWW langTextBundle = null;
                    // In external mode the language text bundle must load before the main bundle
                    // is tried; if it fails, hasDbinit stays false and the failure block below
                    // runs.
                    if (IsExternalDataMode())
                    {
                        urlTmp = bundleUrl + bundleDir + platformDir + "/LanguageText/" + bundleID + "_LangText" + platformSpecificBundleExtension;
                        WriteLog("urlTmp(LangText): " + urlTmp);
                        langTextBundle = RenderPlayerBundleWWW.GetWWW(bundleID + "_LangText", urlTmp);
                        yield return StartCoroutine(langTextBundle.LoadRenderPlayerBundle(false));
                        WriteLog("LangText result:\n" + langTextBundle.ResultLog());
                    }

                    if (!IsExternalDataMode() || !langTextBundle.loadFailed)
                    {
                        urlTmp = bundleUrl + bundleDir + platformDir + "/MainBundle/" + bundleID + platformSpecificBundleExtension;
                        WriteLog("urlTmp(MainBundle): " + urlTmp);
                        mainBundle = RenderPlayerBundleWWW.GetWWW(bundleID, urlTmp);
                        yield return StartCoroutine(mainBundle.LoadRenderPlayerBundle(true));
                        WriteLog("MainBundle result:\n" + mainBundle.ResultLog());

                        if (!mainBundle.loadFailed)
                        {
                            if (k.dbinitData && k.jsonDataConverter)
                            {
                                if(!kUtils.StringEmpty(servicePath))
                                {
                                    k.service.SetServicePath(servicePath);
                                }
                                k.jsonDataConverter.printDebugMode = debugJsonConversion;
                                k.telriLiaJsonInspector.SetPrintExecuteRequestResult(debugJsonConversion);
                                // The load JSON converted into service form is added as an extra
                                // dbinit override.
                                EndSuccessfullBundleLoadProcess(mainBundle.bundleInstance, bundleID, k.jsonDataConverter.ParseTelriLiaJsonIntoService(jd, serviceJson.text));
                                
                                hasDbinit = true;
                                // Ends the orientation lock set at the start of the load.
                                Screen.orientation = ScreenOrientation.AutoRotation;
                            }
                            else
                            {
                                RenderSharp.Debug.Log("Nem létezik az egyik: k.dbinitdata, k.jsonDataConverter valami nem lett jól betöltve.");
                                hasDbinit = false;
                            }
                        }
                        else
                        {
                            // Cancelling clears the scene and returns to the canvas or quits,
                            // before the toast appears.
                            RenderSharp.Debug.Log("MAIN BUNDLE LOAD FAILED");
                            CancelBundleLoading();
                            if (app.utilities) app.utilities.PopToast("loading_error_general", 2);
                        }
                    }

                    // Without a session id the help shows on every successful load; with one, only
                    // when it differs from the stored id, which is then updated.
                    if (!kUtils.IsStringInArray(bundleID, startupHelpExclusions))
                    {
                        if ((String.IsNullOrEmpty(sessionID) && startupHelpPrefab && !ignoreStartupHelp && hasDbinit))
                        {
                            Instantiate(startupHelpPrefab);
                        }
                        else if ((lastSession != sessionID && startupHelpPrefab && !ignoreStartupHelp && hasDbinit))
                        {
                            PlayerPrefs.SetString("last_telrilia_session_id", sessionID);
                            Instantiate(startupHelpPrefab);
                        }
                    }

                    // Catching all the status of any error during the loading process
                    if (!hasDbinit)
                    {
                        // Shows the mapped error and sets hasErrorId so the generic error below is
                        // skipped.
                        loadingProgress.FailedToLoadCleanup(bundleID, true);
                        BundleLoadFailedDisplay(hasDbinit, bundleLoadFailedErrorId);
                        hasErrorId = true;
                    }
                }
                else
                {
                    RenderSharp.Debug.Log("TelriLiaLoad: Nem volt bundleUrl!");
                }
            }
            else
            {
                RenderSharp.Debug.Log("TelriLiaLoad: Nem megfelelően átadott Json paraméter!");
            }

            // The site lock checks the final URL, except for streaming-assets loads.
            if(k.siteLock && !isStandaloneLoading)
            {
                k.siteLock.URLCheck(bundleUrl);
            }

            // The data source gets the CDN URL and the auth URL, or the CDN URL again when no auth
            // URL is known.
            if (k.dataSource)
            {
                if(!string.IsNullOrEmpty(cdn))
                {
                    k.dataSource.SetBaseUrl(cdn);
                    if (!string.IsNullOrEmpty(authBaseUrl))
                    {
                        k.dataSource.SetAuthBaseUrl(authBaseUrl);
                    }
                    else
                    {
                        k.dataSource.SetAuthBaseUrl(cdn);
                    }
                }
            }

            loadingInProgress = false;
            SetBundleIsLoading(false);
            // Covers parse failures and a missing bundleUrl, which displayed nothing before.
            if (!hasDbinit && !hasErrorId)
            {
                BundleLoadFailedDisplay(hasDbinit, "errorUnknown");
            }
        }

        // loadingInProgress is still true here only when the guard turned this call away.
        if(!hasDbinit && loadingInProgress && !hasErrorId && k.service)
        {
            BundleLoadFailedDisplay(hasDbinit, "errorUnknown");
        }
    }

    /// <summary>
    /// Drops one trailing slash, then a last segment containing a dot. Example:
    /// base/MOZ/tool/sceneX/index.html gives base/MOZ/tool/sceneX/, whose slash
    /// LoadBundleFromTelriLia trims later; base/MOZ/tool/sceneX/ gives base/MOZ/tool/sceneX.
    /// </summary>
    private string ClearBundleUrl(string _bundleUrl)
    {
        if (_bundleUrl.Length > 0 && _bundleUrl[_bundleUrl.Length - 1] == '/')
        {
            _bundleUrl = _bundleUrl.Remove(_bundleUrl.Length - 1);
        }

        string[] urlParts = _bundleUrl.Split(new char[] { '/' });
        string result = "";
        for (int i = 0; i < urlParts.Length; i++)
        {
            if (i == urlParts.Length - 1 && urlParts[i].Contains("."))
            {
                break;
            }

            if (i == urlParts.Length - 1)
            {
                result += urlParts[i];
            }
            else
            {
                result += urlParts[i] + "/";
            }
        }
        return result;
    }

    /// <summary>
    /// Diagonal in inches from the resolution and per-axis dpi on Android: 1080×1920 at 400 dpi
    /// gives 2.7 and 4.8 inches, diagonal about 5.5. Elsewhere the Java calls throw and pixels over
    /// Screen.dpi, or 160, is used.
    /// </summary>
    public virtual float GetScreenPhysicalSize()
    {
        float result = 0;
        int width = Screen.currentResolution.width;
        int height = Screen.currentResolution.height;
        float pythagoras = Mathf.Sqrt(width * width + height * height);
        try
        {
            AndroidJavaClass uPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = uPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject resources = activity.Call<AndroidJavaObject>("getApplicationContext").Call<AndroidJavaObject>("getResources");
            AndroidJavaObject metrics = resources.Call<AndroidJavaObject>("getDisplayMetrics");

            float xdpi = metrics.Get<float>("xdpi");
            float ydpi = metrics.Get<float>("ydpi");
            metrics.Get<int>("density");

            result = Mathf.Sqrt(Mathf.Pow(Screen.currentResolution.width / xdpi, 2f) + Mathf.Pow(Screen.currentResolution.height / ydpi, 2f));
        }
        catch (Exception)
        {
            result = Convert.ToSingle(pythagoras / (Screen.dpi > 1.0f ? Screen.dpi : 160.0f));
        }
        return result;
    }

    public virtual bool IsDeviceTablet()
    {
        return GetScreenPhysicalSize() >= 7f;
    }

    /// <summary>
    /// Second '_' part in lower case: GalvoDex_Android_Chinese gives android and TelriLia_Windows
    /// gives windows; names without '_' are lowercased whole.
    /// </summary>
    public virtual string GetPlatformFromPlayerMode(RenderPlayerMode _playerMode)
    {
        string platform = _playerMode.ToString();
        string[] modeParts = platform.Split(new char[] { '_' });
        if (modeParts.Length > 1)
        {
            platform = modeParts[1];
        }
        platform = platform.ToLower();
        return platform;
    }

    /// <summary>
    /// In mobile GalvoDex modes an active free-view canvas means the scene opens inside the app, so
    /// the canvas is hidden and isExternalOpen cleared; otherwise the open counts as external.
    /// </summary>
    public virtual void RunAsValdatroApp(string passedDbInit)
    {
        if (playerMode == RenderPlayerMode.GalvoDex_Ios || playerMode == RenderPlayerMode.GalvoDex_Android || playerMode == RenderPlayerMode.GalvoDex_Android_Chinese)
        {
            if (galvoDexFreeViewCanvas == null || !galvoDexFreeViewCanvas.gameObject.activeInHierarchy)
            {
                isExternalOpen = true;
            }
            else if(galvoDexFreeViewCanvas != null)
            {
                galvoDexFreeViewCanvas.gameObject.SetActive(false);
                isExternalOpen = false;
            }
        }
        StartCoroutine(LoadBundleFromTelriLia(passedDbInit));
    }

    public virtual void ExecuteTelriLiaRequest(string json)
    {
        if (k.telriLiaJsonInspector)
        {
            k.telriLiaJsonInspector.ExecuteRequestFunction(json);
        }
    }

    /// <summary>
    /// Development loader: the same guard, clear and dbinit probe as LoadBundleFromTelriLia, but
    /// the URL comes from the test base and no initialization API is called.
    /// </summary>
    public virtual IEnumerator LoadFromTestServer(String bundleID)
    {
        if (!loadingInProgress)
        {
            if(mainBundle != null)
            {
                AddCurrentButtonToHistory();
            }
            ClearRunningScene();
            
            loadingInProgress = true;
            SetBundleIsLoading(true);

            useGUIServerLoader = false;

            // Without a directory the id is a path such as MOZ/tool/sceneX: the URL becomes
            // base/MOZ/tool/sceneX and the id its third segment, sceneX. With directory MOZ/tool/
            // the URL is base, directory and id joined.
            if (directory == "")
            {
                bundleUrl = devGUI.developmentBundleBaseUrl + (bundleID.Length > 0 && bundleID[0] == '/' ? "" : "/") + bundleID;
                bundleID = bundleID.Split(new char[] { '/' })[2];
            }
            else
            {
                bundleUrl = devGUI.developmentBundleBaseUrl + directory + bundleID;
            }
            WriteLog("RenderPlayerDevelopment Load: " + bundleUrl + " ______________________");

            String urlTmp = null;
            bool hasDbinit = false;
            RenderPlayerBundleWWW langTextBundle = null;

            sceneId = bundleID;

            Prepare3DLoading(bundleUrl, null, bundleID);
            useGalvodexApi = !GalvoDexSceneAccessManager.IsUrlExcluded(bundleUrl);

            urlTmp = bundleUrl + bundleDir + platformDir + "/LanguageText/" + bundleID + "_LangText" + platformSpecificBundleExtension;

            DownloadStruct dbinit = downloadManager.CreateDownload(bundleUrl + "/dbinit.txt");
            yield return StartCoroutine(dbinit.WaitForDownload());
            if (!string.IsNullOrEmpty(dbinit.error))
            {
                RenderSharp.Debug.Log("<color=#FF0000>" + bundleUrl + "/dbinit.txt</color>");
                string proxyServer = kConverter.DecodeBase64(PlayerPrefs.GetString("RENDERPLAYER_PS"));
                string proxyUsername = kConverter.DecodeBase64(PlayerPrefs.GetString("RENDERPLAYER_PU"));
                string proxyPassword = kConverter.DecodeBase64(PlayerPrefs.GetString("RENDERPLAYER_PP"));
                if (!string.IsNullOrEmpty(dbinit.error) && kUtils.StringsEqual(dbinit.error, "errorProxyAuthenticationRequired") && !string.IsNullOrEmpty(proxyServer) && !string.IsNullOrEmpty(proxyUsername) && !string.IsNullOrEmpty(proxyPassword))
                {
                    downloadManager.SetProxySettings(proxyServer, proxyUsername, proxyPassword);
                    // The proxy retry downloads the service file under DIRECTORY_SERVICE_RELATIVE
                    // rather than dbinit.txt.
                    dbinit = downloadManager.CreateDownload(bundleUrl + "/" + kConstants.DIRECTORY_SERVICE_RELATIVE + "/js/service.txt", false);
                    yield return StartCoroutine(dbinit.WaitForDownload());
                    if (!string.IsNullOrEmpty(dbinit.error))
                    {
                        forceInternalDataMode = true;
                    }
                }
                else
                {
                    forceInternalDataMode = true;
                }
            }
            else
            {
                RenderSharp.Debug.Log("<color=#FF0000>" + bundleUrl + "/dbinit.txt</color>");
            }

            if (IsExternalDataMode())
            {
                langTextBundle = RenderPlayerBundleWWW.GetWWW(bundleID + "_LangText", urlTmp);
                yield return StartCoroutine(langTextBundle.LoadRenderPlayerBundle(false));
                WriteLog(langTextBundle.ResultLog());
            }

            if (!IsExternalDataMode() || !langTextBundle.loadFailed)
            {
                // Scenes loaded here may rotate between the two landscape orientations only.
                Screen.autorotateToLandscapeLeft = true;
                Screen.autorotateToLandscapeRight = true;
                Screen.autorotateToPortrait = false;
                Screen.autorotateToPortraitUpsideDown = false;

                urlTmp = bundleUrl + bundleDir + platformDir + "/MainBundle/" + bundleID + platformSpecificBundleExtension;
                mainBundle = RenderPlayerBundleWWW.GetWWW(bundleID, urlTmp);
                yield return StartCoroutine(mainBundle.LoadRenderPlayerBundle(true));
                WriteLog(mainBundle.ResultLog());
                if (!mainBundle.loadFailed)
                {
                    EndSuccessfullBundleLoadProcess(mainBundle.bundleInstance, bundleID);
                    hasDbinit = true;
                }
            }

            if (!kUtils.IsStringInArray(bundleID, startupHelpExclusions))
            {
                // Help shows when a session id exists; without one it shows only when the stored
                // id differs, which is then updated.
                if (!String.IsNullOrEmpty(sessionID) && startupHelpPrefab && !ignoreStartupHelp && hasDbinit)
                {
                    Instantiate(startupHelpPrefab);
                }
                else if (lastSession != sessionID && startupHelpPrefab && !ignoreStartupHelp && hasDbinit)
                {
                    PlayerPrefs.SetString("last_telrilia_session_id", sessionID);
                    Instantiate(startupHelpPrefab);
                }
            }

            // Restores the GUI loader switched off for the load; the player camera stays off while
            // a bundle runs.
            if (guiServerLoaderEnabled)
            {
                useGUIServerLoader = true;
                if (bundleRun)
                {
                    GetComponent<Camera>().enabled = false;
                }
            }

            // Catching all the status of any error during the loading process
            if (!hasDbinit)
            {
                // On failure the loader is cleaned up, the scene cleared and the development menu
                // shown again.
                loadingProgress.FailedToLoadCleanup(bundleID, false);
                ClearRunningScene();
                devGUI.SetDevelopmentMenuToMain();
            }
            if(k.siteLock)
            {
                k.siteLock.URLCheck(bundleUrl);
            }

            loadingInProgress = false;
            SetBundleIsLoading(false);
        }
    }
}
