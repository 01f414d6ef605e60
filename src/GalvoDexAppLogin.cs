/*
 * Signs users in and out, refreshes their session and fills the profile panel from the server's
 * answers. A login starts from the input fields, from saved stay-logged-in credentials or from a
 * stored login token, and always runs through Login. Login may first step through core server
 * discovery across repeated calls, then calls CheckUserLicenses, which sends the auth request and
 * fills app.manager.galvodexLoginInfo and galvodexProfileInfo. On success Login saves preferences,
 * applies options and switches the UI; on failure it retries, shows an error or restores the
 * server it started from. The coroutines share loginSuccesfull, coreLoading, lastCoreData,
 * startingServer and the token fields, so their order matters: RefreshLogin copies the login info,
 * then runs Logout(true), then logs in again from the copy while refreshLogin is set.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class GalvoDexAppLogin : MonoBehaviour
{

    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// Content to open after a Normal login. CloseLogin replaces it with an empty container, and
    /// Login hands a non-empty one to the scene access check once the panels have closed.
    /// </summary>
    public GalvoDex3DContainer containerToPlay = new GalvoDex3DContainer();

    /// <summary>
    /// When true, Init never starts InitAutoLogin, even if the preferences ask to stay logged in.
    /// </summary>
    public bool skipAutologin = false;
    /// <summary>
    /// Set by RefreshLogin for as long as it runs. While set, Login skips core server discovery and
    /// Logout keeps the stored token, the stay-logged-in flag and the current options.
    /// </summary>
    public bool refreshLogin = false;

    [Space(10)]
    public bool useValdatroCore = false;
    /// <summary>
    /// When true, every "%40" in the escaped auth URL is turned back into "@" before the request is
    /// sent.
    /// </summary>
    public bool unEscapeAtInLoginURL = false;

    /// <summary>
    /// Server details read from an error response that carried base_server. The next Login pass or
    /// RetryLogin switches to that server. Login sets it to null after a successful login.
    /// </summary>
    private CoreData lastCoreData = null;
    /// <summary>
    /// Holds the part of the mw_config id before its first underscore. Login switches to the server
    /// with this core ID when it differs from the active server's core ID.
    /// </summary>
    public string coreServerID = "";
    
    /// <summary>
    /// The server that was active when the first Login call of an attempt began. Retries do not
    /// overwrite it, so a failed attempt can switch back to it. Success, logout and the back button
    /// clear it.
    /// </summary>
    private Server startingServer = null;

    [HideInInspector]
    public GameObject loginErrorText = null;
    [HideInInspector]
    public GameObject loginButton = null;
    [HideInInspector]
    public GameObject profileButton = null;
    [HideInInspector]
    public UnityEngine.UI.InputField llogin;
    [HideInInspector]
    public UnityEngine.UI.InputField lpassword;

    /// <summary>
    /// Legal notice URL from the last successful auth response. LicenseNotAccepted opens it.
    /// </summary>
    private string personalLicenseUrl = "";

    /// <summary>
    /// Translation key picked by IsResponseContainsError. Login shows it when core discovery skips
    /// the request. SetupLogin resets it to empty before each button login.
    /// </summary>
    private string lastLoginError = "";

    private GUIStyle style;

    private GalvoDexAppState state;
    /// <summary>
    /// Progress flags for core discovery, kept across the repeated Login calls of one attempt. It
    /// is replaced by a fresh instance on failure, on logout and on the back button.
    /// </summary>
    private CoreLoadingProccess coreLoading = new CoreLoadingProccess();
    /// <summary>
    /// Three-state result of the auth request. Login sets it to None first, and CheckUserLicenses
    /// sets True or False only when login info exists.
    /// </summary>
    private TriBool loginSuccesfull;
    /// <summary>
    /// Set when the license page is opened. OnApplicationFocus then retries the login once when the
    /// app regains focus.
    /// </summary>
    private bool isLicensePrompted = false;
    /// <summary>
    /// Nothing in this class sets it back to false, so LicenseNotAccepted opens the license page at
    /// most once for the life of this component.
    /// </summary>
    private bool alreadyPrompted = false;
    /// <summary>
    /// The Escape key cancels a login only while this is true, and only Login sets it.
    /// </summary>
    private bool allowBackPress = false;
    public bool showKeyboard = false;

    public bool retrylogin = false;

    /// <summary>
    /// Login token sent in place of the name and password whenever it is not empty. It comes from
    /// the stored "logintoken" preference or from SetTokenFromOAuth, and is cleared after a
    /// successful login.
    /// </summary>
    private string ltoken;
    /// <summary>
    /// Core ID from SetTokenFromOAuth. On a first (non-retry) attempt, CheckUserLicenses switches
    /// to the server with this ID before sending auth.
    /// </summary>
    private string lcoreid;
    /// <summary>
    /// Set by Init when a stored token exists, so InitAutoLogin logs in even without saved
    /// credentials.
    /// </summary>
    private bool loginwithtoken = false;
    /// <summary>
    /// While true, CheckUserLicenses does not force the "eu" server. A full logout clears it.
    /// </summary>
    private bool autologin = false;

    /// <summary>
    /// The server that was active when the most recent Logout began.
    /// </summary>
    public Server lastActiveServer = null;

    #region Login

    /// <summary>
    /// An empty or null result selects the name and password path in Login and CheckUserLicenses.
    /// </summary>
    public string GetTokenFromOAuth()
    {
        return ltoken;
    }

    /// <summary>
    /// Passing empty strings, as CheckUserLicenses does after success, sends later logins back to
    /// credential mode.
    /// </summary>
    public void SetTokenFromOAuth(string _token, string _coreid)
    {
        ltoken = _token;
        lcoreid = _coreid;
    }

    /// <summary>
    /// Logged in means all four hold: the manager exists, login info exists, the subscription state
    /// has left authenticating, and the username is not empty.
    /// </summary>
    public virtual bool IsLoggedIn()
    {
        return (app.manager && app.manager.galvodexLoginInfo != null && app.manager.galvodexLoginInfo.subscriptionType != SubscriptionType.authenticating && !string.IsNullOrEmpty(app.manager.galvodexLoginInfo.username));
    }

    /// <summary>
    /// loginErrorText must be assigned before Awake, because the error text style is built from its
    /// Text component.
    /// </summary>
    public virtual void Awake()
    {
        style = m3DStatic.GetDefaultStyle(loginErrorText.GetComponent<UnityEngine.UI.Text>());
    }

    /// <summary>
    /// Escape cancels a login only while Login runs (allowBackPress), the "Login" loading flag is
    /// set and the Login panel is showing.
    /// </summary>
    public virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && allowBackPress)
        {
            if (app.manager.IsLoading("Login") && app.panels.IsPanelActive("Login"))
            {
                OnBackPressedOnLogin();
            }
        }
    }

    /// <summary>
    /// Opens the native keyboard on the login field once per request. showKeyboard is cleared
    /// before the focus is set, so the next transition does not open it again.
    /// </summary>
    public virtual void TransitionInFinishedLogin()
    {
        InputField focusField = m3DStatic.FindObject(gameObject, "LLogin").GetComponent<UnityEngine.UI.InputField>();
        if (focusField && showKeyboard)
        {
            showKeyboard = false;
            focusField.GetComponent<NativeEditBox>().SetFocus(true);
        }
    }

    /// <summary>
    /// The preferences are loaded first because the stored token and HasStayLoggedIn both read
    /// them. The "AutoLogin" loading flag covers the whole sequence, including any auto login.
    /// </summary>
    public virtual IEnumerator Init()
    {
        app.manager.SetLoading(true, "AutoLogin");
        yield return StartCoroutine(app.prefs.LoadDataFromPlayerPrefs());

        // A stored token turns on token login, and its core ID stays empty.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("logintoken")))
        {

            loginwithtoken = true;
            SetTokenFromOAuth(PlayerPrefs.GetString("logintoken"), "");

        }

        if (!skipAutologin && app.prefs.HasStayLoggedIn())
        {
            Debug.Log("Init auto login");
            yield return StartCoroutine(InitAutoLogin());
        }
        app.manager.SetLoading(false, "AutoLogin");
    }

    /// <summary>
    /// Runs only with saved non-empty credentials or a stored token. isLoginInProgress is set while
    /// it runs, so LoginFromSavedLogin does not start a second login at the same time.
    /// </summary>
    private IEnumerator InitAutoLogin()
    {
        UserData data = app.prefs.GetHasStayLoggedIn();
        if ((data != null && data.username != "" && data.password != "") || loginwithtoken)
        {
            autologin = true;
            app.controller.isLoginInProgress = true;
            if (loginwithtoken)
            {
                // The placeholder name and password only pass ValidateLogin, and Login replaces
                // them with the same placeholders anyway when a token is present.
                yield return StartCoroutine(Login("oauth", "oauth", LoginMethod.SemiSilent));
            }
            else
            {

                yield return StartCoroutine(Login(data.username, data.password, LoginMethod.SemiSilent));
            }
            // If the user is still in the authenticating state after the attempt, stay-logged-in
            // is turned off and saved, so the next start does not try again.
            if (app.manager.galvodexLoginInfo.subscriptionType == SubscriptionType.authenticating)
            {
                data.stayLoggedIn = false;
                app.prefs.SetData(data);
            }
        }
        app.controller.isLoginInProgress = false;
        yield return null;
    }

    /// <summary>
    /// Writes the values both into the Unity InputFields, which SetupLogin reads, and into the
    /// native edit boxes the user sees. This keeps the two in step.
    /// </summary>
    public virtual IEnumerator PrefillLogin(string _username, string _password)
    {

        InputField loginField = m3DStatic.FindObject(gameObject, "LLogin").GetComponent<UnityEngine.UI.InputField>();
        InputField passwordField = m3DStatic.FindObject(gameObject, "LPassword").GetComponent<UnityEngine.UI.InputField>();

        loginField.text = _username;
        passwordField.text = _password;

        loginField.GetComponent<NativeEditBox>().SetTextNative(_username);
        passwordField.GetComponent<NativeEditBox>().SetTextNative(_password);
        yield return null;
    }

    /// <summary>
    /// Clears the queued content and the open-webview-after-login request before resetting the
    /// fields, so a later login does not act on them.
    /// </summary>
    public virtual void CloseLogin()
    {

        containerToPlay = new GalvoDex3DContainer();
        app.webviewController.webviewAfterLogin = false;
        ClearLogin();
    }

    /// <summary>
    /// Returning to the app after the license page was opened retries once. It uses a button login
    /// if the Login panel is showing, and otherwise a full session refresh.
    /// </summary>
    public virtual void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus && isLicensePrompted)
        {
            isLicensePrompted = false;
            if (app.panels.IsPanelActive("Login"))
            {
                LoginFromButton();
            }
            else
            {
                StartCoroutine(RefreshLogin());
            }
        }
    }

    /// <summary>
    /// Uses the original name and password kept in the login info. Silent mode skips all UI, state
    /// and advertisement changes in Login.
    /// </summary>
    public virtual IEnumerator LoginFromSavedLogin(bool b, GalvodexLoginInfo s)
    {
        if (!app.controller.isLoginInProgress)
        {
            yield return StartCoroutine(Login(s.GetOriginalUsername(), s.GetOriginalPassword(), LoginMethod.Silent));
        }
        else
        {
            RenderSharp.Debug.Log("Login in progress");
        }
    }

    /// <summary>
    /// Only empty strings fail. A null argument does not equal string.Empty and so passes.
    /// </summary>
    public virtual bool ValidateLogin(string log, string pass)
    {
        if (log == string.Empty || pass == string.Empty)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Sends the auth request for the login info Login has just created, then turns the JSON answer
    /// into subscription, profile, token and session data. It sets loginSuccesfull for Login to
    /// read. Before the request it picks the server: on a retry it uses the core server from the
    /// last error, and on a first attempt it uses lcoreid or "eu".
    /// </summary>
    public virtual IEnumerator CheckUserLicenses()
    {
        if (app.manager.galvodexLoginInfo != null)
        {
            // Drops the previous user's avatar, so a response without an avatar does not show the
            // old picture.
            if (app.manager.galvodexProfileInfo.avatar != null)
            {
                app.manager.galvodexProfileInfo.avatar = null;
            }
            if (retrylogin)
            {
                // On a retry, switches to the core server only when the last error named one, that
                // id differs from the default id of a new CoreData, and no OAuth core ID is set.
                if (lastCoreData != null && lastCoreData.id != null && new CoreData().id != lastCoreData.id && kUtils.StringEmpty(lcoreid))
                {

                    yield return StartCoroutine(app.server.SetAppServer(app.server.GetServerByCoreID(lastCoreData.id)));
                }
            }
            else
            {
                if (!kUtils.StringEmpty(lcoreid))
                {
                    yield return StartCoroutine(app.server.SetAppServer(app.server.GetServerByCoreID(lcoreid)));

                }
            }

            // This runs after the lcoreid switch above, so a first manual login ends on "eu" even
            // when lcoreid was set.
            if (!autologin && !retrylogin)
            {
                yield return StartCoroutine(app.server.SetAppServer(app.server.GetServer("eu")));
            }

            Server server = app.server.GetActiveServer();

            GalvodexLoginInfo loginInfo = app.manager.galvodexLoginInfo;
            // Starts as a free user, and only a premium flag in the response raises it.
            loginInfo.subscriptionType = SubscriptionType.freeUser;

            List<ParameterObject> authParameters = new List<ParameterObject>();
            // Token login sends only login_token. Otherwise the name and password travel as query
            // parameters.
            if (string.IsNullOrEmpty(GetTokenFromOAuth()))
            {
                authParameters.Add(new ParameterObject("loginname", loginInfo.username));
                authParameters.Add(new ParameterObject("password", loginInfo.password));
            }
            else
            {

                authParameters.Add(new ParameterObject("login_token", GetTokenFromOAuth()));

            }
            // The device manufacturer and model are added only when they are known.
            if (!kUtils.StringEmpty(GalvoDexAppUtils.GetDeviceManufacturer()))
            {
                authParameters.Add(new ParameterObject("manufacturer", GalvoDexAppUtils.GetDeviceManufacturer()));
            }
            if (!kUtils.StringEmpty(GalvoDexAppUtils.GetDeviceModel()))
            {
                authParameters.Add(new ParameterObject("model", GalvoDexAppUtils.GetDeviceModel()));
            }

            string url = GalvoDexAppUtils.EscapeURL(app.server.CreateUrl() + "/Mobile/api/auth", authParameters.ToArray());

            if (unEscapeAtInLoginURL) {
                url = url.Replace("%40", "@");
            }

            RenderSharp.Debug.Log(app.server.CreateUrl() + "/Mobile/api/auth");

            // A new mw id is requested from the active server before auth, and the mwid in the
            // response replaces it later.
            yield return StartCoroutine(RenderPlayer.downloadManager.GetNewMwId(app.server.CreateUrlForServer(server)));

            DownloadStruct data = RenderPlayer.downloadManager.CreateDownload(url, false, DownloadMethod.WebRequest);
            yield return StartCoroutine(data.WaitForDownload());

            // The body is parsed even when the request failed, so IsResponseContainsError can read
            // an error JSON body.
            if (!kUtils.StringEmpty(data.text))
            {
                loginInfo.loginJSON = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(data.text));
            }

            // Counts as a usable answer only with no transport error, a non-empty body and no
            // redirect text in the body.
            if (string.IsNullOrEmpty(data.error) && !kUtils.StringEmpty(data.text) && !data.text.Contains("307 Temporary Redirect"))
            {
                // Adopts the server's session id only when it differs from the current one.
                if (kJson.JsonContainsKey(loginInfo.loginJSON, "session_id") && kJson.JsonToString(loginInfo.loginJSON["session_id"]) != app.manager.GetSessionID())
                {
                    app.manager.SetSessionID(kJson.JsonToString(loginInfo.loginJSON["session_id"]));
                }

                // A response without an "error" key counts as a successful login.
                if (!kJson.JsonContainsKey(loginInfo.loginJSON, "error"))
                {
                    loginSuccesfull = TriBool.True;
                    retrylogin = false;

                    loginInfo.loginToken = kJson.JsonToString(loginInfo.loginJSON["login_token"]);
                    if (kJson.JsonToString(loginInfo.loginJSON["premium"]) == "1")
                    {
                        loginInfo.subscriptionType = SubscriptionType.premiumUser;
                        // Keeps the text before the first space. For example, a value "X Y"
                        // becomes "X".
                        loginInfo.subscriptionExpirationDateText = kJson.JsonToString(loginInfo.loginJSON["premiumExpirationDate"]).Split(' ')[0];

                        // When the plain value gives nothing, the text is taken from a nested
                        // "date" field, cut the same way.
                        if (kUtils.StringEmpty(loginInfo.subscriptionExpirationDateText))
                        {
                            loginInfo.subscriptionExpirationDateText = kJson.JsonToString(loginInfo.loginJSON["premiumExpirationDate"]["date"]).Split(' ')[0];
                        }

                        // The value is parsed only when some text was found, so an empty
                        // expiration leaves the previous DateTime unchanged.
                        if (!kUtils.StringEmpty(loginInfo.subscriptionExpirationDateText))
                        {
                            loginInfo.subscriptionExpirationDate = System.DateTime.Parse(loginInfo.subscriptionExpirationDateText);
                        }

                        loginInfo.subscriptionMethod = loginInfo.DeterminateSubscriptionMethod(kJson.JsonToString(loginInfo.loginJSON["premiumMethod"]));
                    }

                    string username = kJson.JsonToString(loginInfo.loginJSON["loginname"]);
                    string fullname = kJson.JsonToString(loginInfo.loginJSON["userNev"]);
                    string email = kJson.JsonToString(loginInfo.loginJSON["userEmail"]);
                    string country = kJson.JsonToString(loginInfo.loginJSON["country_code"]);
                    string newid = kJson.JsonToString(loginInfo.loginJSON["mwid"]);

                    // The new token is saved only for token logins, so the next start can log in
                    // with it.
                    if (!string.IsNullOrEmpty(GetTokenFromOAuth()))
                    {
                        PlayerPrefs.SetString("logintoken", loginInfo.loginToken);

                    }
                    // The same mwid value is used both as the mw id and as the session id.
                    RenderPlayer.renderPlayer.SetMwId(newid);

                    RenderPlayer.renderPlayer.SetSessionID(newid);
                    // Clearing the token makes any later login in this session use the credentials
                    // in the login info.
                    SetTokenFromOAuth("", "");

                    app.manager.galvodexLoginInfo.isLicenseAccepted = m3DStatic.StringToBoolean(kJson.JsonToString(loginInfo.loginJSON["legal_notice_status"]));
                    personalLicenseUrl = kJson.JsonToString(loginInfo.loginJSON["legal_notice_url"]);

                    // An accepted legal notice builds the profile and fetches the avatar.
                    // Otherwise, a status of "REQUESTED" opens the notice in the web view. Login
                    // later reads isLicenseAccepted to decide between success and the license
                    // prompt.
                    if (m3DStatic.StringToBoolean(kJson.JsonToString(loginInfo.loginJSON["legal_notice_status"])))
                    {

                        app.manager.galvodexProfileInfo = new GalvodexProfileInfo(username, fullname, email, country);
						app.manager.galvodexProfileInfo.isLicenseAccepted = app.manager.galvodexLoginInfo.isLicenseAccepted;

                        if (kJson.JsonToString(loginInfo.loginJSON["avatar"]) != "")
                        {
                            yield return StartCoroutine(GetProfileImage(app.server.CreateUrl() + "/" + kJson.JsonToString(loginInfo.loginJSON["avatar"])));
                        }
                    } else {
                        RenderSharp.Debug.Log("Nincs elfogadva licence");
                        if(kJson.JsonToString(loginInfo.loginJSON["legal_notice_status"]) == "REQUESTED")
                        {
                            string privateCondLink = kJson.JsonToString(loginInfo.loginJSON["legal_notice_url"]);
                            app.webview.ShowWebViewLegalNotice(privateCondLink);
                        }
                    }
                    
                }
                else
                {
                    // The login info is cleared. The error check runs at once up to its first
                    // yield, so lastCoreData and lastLoginError are already set when Login
                    // continues.
                    loginSuccesfull = TriBool.False;
                    app.manager.galvodexLoginInfo.Clear();
                    StartCoroutine(IsResponseContainsError(loginInfo.loginJSON, data.text));
                }
            }
            else
            {
                loginSuccesfull = TriBool.False;
                app.manager.galvodexLoginInfo.Clear();
                StartCoroutine(IsResponseContainsError(loginInfo.loginJSON, data.text));
            }
            loginInfo = null;
        }
    }

    /// <summary>
    /// A base_server entry takes priority and only updates lastCoreData. Otherwise the known error
    /// codes map to translation keys, and any other error leaves lastLoginError as it was.
    /// </summary>
    private IEnumerator IsResponseContainsError(JsonData data, string text)
    {
        if (kJson.JsonContainsKey(data, "error"))
        {
            if (kJson.JsonContainsKey(data, "base_server"))
            {
                yield return StartCoroutine(GetCoreDataFromLoginResponse(text));
            }
            else if (kJson.JsonToString(data["error"]) == "login_failed")
            {
                lastLoginError = "login_error";
            }
            else if (kJson.JsonToString(data["error"]) == "email_unconfirmed")
            {
                lastLoginError = "login_error_email_unconfirmed";
            }
        }
    }

    /// <summary>
    /// Fills lastCoreData only when all of these hold: a body exists, the active server supports
    /// core, core use is on, and discovery is neither finished nor already holding core data. Every
    /// field is copied only if its base_server key exists. In any other case lastCoreData is set to
    /// null, which ends the discovery loop in Login.
    /// </summary>
    public virtual IEnumerator GetCoreDataFromLoginResponse(string loginData)
    {
        RenderSharp.Debug.Log("Got core data: " + loginData);
        if (!string.IsNullOrEmpty(loginData) && app.server.GetActiveServer().isCoreAvaliable && useValdatroCore && !coreLoading.isDone && !coreLoading.coreDataRecived)
        {
            CoreData data = new CoreData();

            JsonData jsonData = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(loginData));
            if (kJson.JsonContainsKey(jsonData, "base_server/id"))
            {
                data.id = kJson.JsonToString(jsonData["base_server"]["id"]);
            }

            if (kJson.JsonContainsKey(jsonData, "base_server/url"))
            {
                data.url = kJson.JsonToString(jsonData["base_server"]["url"]);
            }

            if (kJson.JsonContainsKey(jsonData, "base_server/country_code"))
            {
                data.countryCode = kJson.JsonToString(jsonData["base_server"]["country_code"]);
            }

            if (kJson.JsonContainsKey(jsonData, "base_server/download_url"))
            {
                data.downloadURL = kJson.JsonToString(jsonData["base_server"]["download_url"]);
            }

            if (kJson.JsonContainsKey(jsonData, "base_server/name_en"))
            {
                data.name_en = kJson.JsonToString(jsonData["base_server"]["name_en"]);
            }

            if (kJson.JsonContainsKey(jsonData, "base_server/experimental"))
            {
                data.experimental = kJson.JsonToBoolean(jsonData["base_server"]["experimental"]);
            }

            // Stores a new CoreData built from the parsed one, not the parsed instance itself.
            lastCoreData = new CoreData(data);
        }
        else
        {
            lastCoreData = null;
        }
        yield return null;
    }

    public virtual void LoginFromButton()
    {
        StartCoroutine(SetupLogin(LoginMethod.Normal));
    }

    /// <summary>
    /// Hides and unfocuses the native edit boxes while the request runs, and ShowNativeFields shows
    /// them again on error. The login name is trimmed of spaces, but the password is sent exactly
    /// as typed.
    /// </summary>
    public virtual IEnumerator SetupLogin(LoginMethod method)
    {
        NativeEditBox focusField = m3DStatic.FindObject(gameObject, "LLogin").GetComponent<NativeEditBox>();
        NativeEditBox focusField2 = m3DStatic.FindObject(gameObject, "LPassword").GetComponent<NativeEditBox>();

        focusField.SetVisible(false);
        focusField2.SetVisible(false);
        focusField.SetFocus(false);
        focusField2.SetFocus(false);

        string logintext = null;
        string passwordtext = null;

        logintext = app.utilities.TrimSpaces(focusField.gameObject.GetComponent<InputField>().text);
        passwordtext = focusField2.gameObject.GetComponent<InputField>().text;

        lastLoginError = "";

        yield return StartCoroutine(Login(logintext, passwordtext, method));
    }

    /// <summary>
    /// The single entry point for every login. It validates the input, may run one step of core
    /// server discovery, calls CheckUserLicenses, and then handles success, retry, failure or the
    /// license prompt by method. Normal shows errors and changes panels, SemiSilent changes buttons
    /// and state only, and Silent changes no UI.
    /// </summary>
    public virtual IEnumerator Login(string username, string password, LoginMethod method)
    {
        // Captured only when empty, so retries keep the server that was active before discovery
        // began.
        if (startingServer == null)
        {
            startingServer = app.server.GetActiveServer();
        }

        bool skipLogin = false;

        NativeEditBox focusField = m3DStatic.FindObject(gameObject, "LLogin").GetComponent<NativeEditBox>();
        NativeEditBox focusField2 = m3DStatic.FindObject(gameObject, "LPassword").GetComponent<NativeEditBox>();
        app.manager.SetLoading("Login");
        allowBackPress = true;
        // Reset to None so the branches below can tell whether CheckUserLicenses reached a result.
        loginSuccesfull = TriBool.None;

        // A token login skips the empty-field check.
        if (ValidateLogin(username, password) || !string.IsNullOrEmpty(GetTokenFromOAuth()))
        {
            if (!string.IsNullOrEmpty(GetTokenFromOAuth()))
            {
                username = "oauth";
                password = "oauth";

            }
                coreLoading.IsDone();

                // Core data that has arrived but not yet been tested is tested only once. If
                // discovery then reports done, this pass skips the request.
                if (coreLoading.coreDataRecived && !coreLoading.coreDataTested)
                {
                    coreLoading.coreDataTested = true;
                    if (coreLoading.IsDone())
                    {
                        skipLogin = true;
                    }
                }

            // Core discovery runs only for non-refresh logins without stay-logged-in. Each pass
            // does one step: the first fetches mw_config, and later passes try the core server
            // from the last error, then "eu" once, then finish.
            if (useValdatroCore && !app.prefs.HasStayLoggedIn() && !refreshLogin)
            {
                if (!coreLoading.isDone)
                {
                    // First pass: reads the configured core server, notes whether "eu" is already
                    // active, and switches to the configured server when it differs.
                    if (!coreLoading.configDataRecived)
                    {
                        coreLoading.configDataRecived = true;
                        yield return StartCoroutine(GetCoreData());

                        if (app.server.GetActiveServer().id == "eu")
                        {
                            coreLoading.euTested = true;
                        }

                        if (!string.IsNullOrEmpty(coreServerID) && coreServerID != app.server.GetActiveServer().coreID)
                        {
                            app.server.SetServer(app.server.GetServerByCoreID(coreServerID));
                            RenderSharp.Debug.Log("Recived server from core config.");
                        }
                    }
                    else
                    {
                        // A later pass: if the last error named a core server, switch to it,
                        // unless that server is already active.
                        if (lastCoreData != null && lastCoreData.id != string.Empty)
                        {
                            RenderSharp.Debug.Log("Recived Core data, testing server");
                            coreLoading.coreDataRecived = true;

                            if (lastCoreData.id != null && app.server.GetActiveServer().id != app.server.GetServerByCoreID(lastCoreData.id).id)
                            {
                                app.server.SetServer(app.server.GetServerByCoreID(lastCoreData.id));
                            }
                        }
                        else if (!coreLoading.euTested)
                        {
                            RenderSharp.Debug.Log("Testing eu server");
                            coreLoading.euTested = true;
                            if ("eu" != app.server.GetActiveServer().id)
                            {
                                app.server.SetServer(app.server.GetServer("eu"));
                            }
                        }
                        else if (coreLoading.euTested && (lastCoreData == null || lastCoreData.id == string.Empty))
                        {
                            coreLoading.isDone = true;
                            skipLogin = true;
                        }
                        else
                        {
                            RenderSharp.Debug.Log("Core Loading Finished");

                            coreLoading.isDone = true;

                            if (IsLoggedIn())
                            {
                                skipLogin = true;
                            }
                        }
                    }
                }
                else if (useValdatroCore && coreLoading.isDone && IsLoggedIn())
                {
                    skipLogin = true;
                }
            }

            if (!skipLogin)
            {
                // Creates the login info that CheckUserLicenses reads and fills.
                app.manager.galvodexLoginInfo = new GalvodexLoginInfo(username, password);

                yield return StartCoroutine(CheckUserLicenses());

                // Counts as success only when the request succeeded and the license is accepted.
                // An unaccepted license falls through to LicenseNotAccepted below.
                if (loginSuccesfull == TriBool.True && app.manager.galvodexLoginInfo.isLicenseAccepted)
                {
                    lastCoreData = null;
                    allowBackPress = false;
                    UserData data = app.prefs.GetData(username);

                    // Remembers which server this user logged in on.
                    data.serverId = app.server.GetActiveServer().id;
                    app.prefs.SetData(data);

                    if (data.language != app.manager.languageId || app.manager.galvodexLoginInfo.subscriptionType == SubscriptionType.premiumUser)
                    {
                        containerToPlay.IsNullOrEmpty();
                    }

                    UserData userData = null;
                    app.manager.galvodexProfileInfo.isLoggedIn = true;

                    // With stay-logged-in on, the credentials are saved. A missing or guest entry
                    // is replaced by a new UserData built from this login.
                    if (app.options.isStayLoggedIn)
                    {
                        data.stayLoggedIn = true;
                        app.prefs.SetData(data);

                        if (!app.prefs.NullOrGuest(data))
                        {
                            data.username = username;
                            data.password = password;
                            app.prefs.SetData(data);
                            userData = data;
                        }
                        else
                        {
                            app.prefs.SetData(new UserData(username, password, true, app.server.GetActiveServer().id, app.manager.languageId));
                            userData = app.prefs.GetData(username);
                        }
                    }
                    else
                    {
                        userData = data;
                    }

                    // The second argument is false when content is queued.
                    if (containerToPlay != null && !containerToPlay.IsNullOrEmpty())
                    {
                        StartCoroutine(app.controller.SetOptions(userData, false));
                    }
                    else
                    {
                        StartCoroutine(app.controller.SetOptions(userData));
                    }

                    // The advertisement container changes only for non-silent logins, and only
                    // when advertising is on. Premium users get the premium container and others
                    // get the user container.
                    if (method != LoginMethod.Silent)
                    {
                        if (app.controller.GetAdvertisementType() != AdvertisementType.none)
                        {
                            if (app.manager.galvodexLoginInfo.subscriptionType == SubscriptionType.premiumUser)
                            {
                                app.controller.SetAdvertisementContainer(AdvertisementType.premium);
                            }
                            else
                            {
                                app.controller.SetAdvertisementContainer(AdvertisementType.user);
                            }
                        }
                    }

                    if (method != LoginMethod.Silent)
                    {
                        app.state.SaveState();
                        loginButton.SetActive(false);
                        profileButton.SetActive(true);

                        if (method == LoginMethod.Normal)
                        {
                            // Copied before the panel transitions are awaited, so the values read
                            // afterwards are the ones from the moment of login.
                            GalvoDex3DContainer c = containerToPlay;
                            bool wview = app.webviewController.webviewAfterLogin;

                            yield return StartCoroutine(app.panels.PanelTransitionAllOut());
                            yield return StartCoroutine(app.panels.WaitForPanelTransitions());

                            // The page is reloaded only when no content is queued.
                            if (c.IsNullOrEmpty())
                            {
                                yield return StartCoroutine(app.manager.ReloadPage());
                            }

                            if (c != null && !c.IsNullOrEmpty())
                            {
                                app.state.SetState();
                            }
                            else
                            {
                                app.header.ScrollToTop();
                            }

                            if (loginErrorText)
                            {
                                loginErrorText.GetComponent<UnityEngine.UI.Text>().text = "";
                                loginErrorText.transform.parent.gameObject.SetActive(false);
                            }

                            // After login, the first matching action runs: the pending web view,
                            // then the queued content after a short wait for the panels to close,
                            // then the QR callback, then closing the panels.
                            if (wview)
                            {
                                app.webviewController.webviewAfterLogin = false;
                                StartCoroutine(app.panels.PanelTransitionAllOut());
                                app.webview.WebViewAfterLogin();
                            }
                            else if (!c.IsNullOrEmpty())
                            {
                                StartCoroutine(app.panels.PanelTransitionAllOut());
                                yield return new WaitForSeconds(.35f);
                                StartCoroutine(app.access.CheckSceneAccessForGalvodexApp(c));

                            }
                            else if (app.qr.callbackAfterLogin)
                            {
                                app.qr.CallbackFromLogin();
                            }
                            else
                            {
                                StartCoroutine(app.panels.PanelTransitionAllOut());
                            }

                            app.utilities.PopToast("login_toast");

                            startingServer = null;
                        }
                    }

                }
                else if (loginSuccesfull == TriBool.False)
                {

                    // A failed request is retried while discovery is unfinished and stay-logged-in
                    // is off. Otherwise a Normal login shows the error and the starting server is
                    // restored.
                    coreLoading.IsDone();

                    if (!coreLoading.IsDone() && !app.prefs.HasStayLoggedIn())
                    {
                        RenderSharp.Debug.Log("Retrying login");
                        yield return StartCoroutine(RetryLogin(username, password));
                    }
                    else
                    {
                        if (method == LoginMethod.Normal)
                        {
                            ShowNativeFields(true, true);
                            LoginError("login_error");
                        }
                        if (startingServer != null)
                        {
                            app.server.SetServer(startingServer);
                            startingServer = null;
                        }
                        startingServer = null;
                    }
                }
                else if (!app.manager.galvodexLoginInfo.isLicenseAccepted)
                {
                    StartCoroutine(LicenseNotAccepted());
                }
            }
            else
            {
                // This pass skipped the request, so a Normal login shows the last mapped error. An
                // empty key falls back to "login_error" in LoginError.
                if (method == LoginMethod.Normal)
                {
                    ShowNativeFields(true, true);
                    LoginError(lastLoginError);
                }
            }
        }
        else
        {
            if (method == LoginMethod.Normal)
            {
                ShowNativeFields(true, true);
                LoginError("login_no_fill");
            }
        }
        // Runs once discovery is finished or the user is logged in. Without a login, the starting
        // server is restored and discovery is reset for the next attempt. With a login, discovery
        // is marked done.
        if (coreLoading.isDone || IsLoggedIn())
        {
            if (!IsLoggedIn())
            {
                if (startingServer != null && startingServer.id != string.Empty)
                {
                    app.server.SetServer(startingServer);
                }
                CoreLoginFailed();
                startingServer = null;
            }
            else
            {
                coreLoading.isDone = true;
            }
        }

        // The "Login" loading flag stays set only when core use is on, discovery is unfinished and
        // the request reported success. In every other case it is cleared here.
        if (!useValdatroCore || (useValdatroCore && (coreLoading.isDone || loginSuccesfull != TriBool.True)))
        {
            app.manager.SetLoading(false, "Login");
        }

        allowBackPress = false;

        yield return null;
    }

    /// <summary>
    /// Shows the error row with the translated text. An empty key becomes "login_error".
    /// </summary>
    public void LoginError(string errorTranslationId)
    {

        if (errorTranslationId == string.Empty)
        {
            errorTranslationId = "login_error";
        }

        loginErrorText.transform.parent.gameObject.SetActive(true);
        loginErrorText.GetComponent<UnityEngine.UI.Text>().text = app.language.GetLanguageItem(errorTranslationId);
    }

    /// <summary>
    /// Opens the personal license page once and flags the prompt, so OnApplicationFocus retries the
    /// login after the user comes back.
    /// </summary>
    private IEnumerator LicenseNotAccepted()
    {
        if (!alreadyPrompted)
        {
            isLicensePrompted = true;
            alreadyPrompted = true;

            if (!string.IsNullOrEmpty(personalLicenseUrl))
            {
                app.webview.OpenURL(personalLicenseUrl, true);
            }
        }
        yield return null;
    }

    /// <summary>
    /// A fresh progress object restarts discovery from its first step on the next login.
    /// </summary>
    private void CoreLoginFailed()
    {
        coreLoading = new CoreLoadingProccess();
        RenderSharp.Debug.Log("CoreLoginFailed");
    }

    /// <summary>
    /// retrylogin makes CheckUserLicenses use the core server from the last error instead of "eu".
    /// The retry always runs as a Normal login, and a success clears the flag.
    /// </summary>
    public virtual IEnumerator RetryLogin(string username, string password)
    {
        retrylogin = true;
        yield return StartCoroutine(Login(username, password, LoginMethod.Normal));
    }

    public virtual void CallLogout()
    {
        StartCoroutine(Logout(false));
    }

    /// <summary>
    /// Copies the current language to the guest entry, calls the logout API, and switches to "eu".
    /// A full local sign-out follows only when the user is no longer authenticated and no refresh
    /// is running. A silent logout also skips the button swap, the page reload, the guest
    /// advertisements and the toast.
    /// </summary>
    public virtual IEnumerator Logout(bool silent)
    {
        lastActiveServer = app.server.GetActiveServer();
        Debug.Log("Logout");
        app.manager.SetLoading("Logout");
        // Read before the API call, which may clear the login info, so the right preferences entry
        // can be updated afterwards.
        string savedUsername = app.manager.galvodexLoginInfo.GetOriginalUsername();

        UserData data = app.prefs.GetData();
        UserData guest = app.prefs.GetData("guest");
        guest.language = data.language;
        app.prefs.SetData(guest);

        yield return StartCoroutine(LogoutAPICall());

        yield return StartCoroutine(app.server.SetAppServer(app.server.GetServer("eu")));

        

        // Runs once the login info is back in the authenticating state, which a successful API
        // logout brings about through ClearUserData. It deletes the stored token and turns off
        // stay-logged-in for the saved user.
        if (app.manager.galvodexLoginInfo.subscriptionType == SubscriptionType.authenticating && !refreshLogin)
        {
            startingServer = null;
            autologin = false;
            app.manager.galvodexLoginInfo.Clear();
            PlayerPrefs.DeleteKey("logintoken");
            UserData userData = app.prefs.GetData(savedUsername);
            userData.stayLoggedIn = false;
            app.prefs.SetData(userData);

            if (!silent)
            {
                loginButton.SetActive(true);
                profileButton.SetActive(false);
                yield return StartCoroutine(app.server.SetAppServer(app.server.GetServer("eu")));
                yield return StartCoroutine(RenderPlayer.downloadManager.GetNewMwId(app.server.CreateUrlForServer(app.server.GetServer("eu"))));
                yield return StartCoroutine(app.manager.ReloadMainPage());
                app.controller.SetAdvertisementContainer(AdvertisementType.guest);

                StartCoroutine(app.panels.PanelTransitionAllOut());
                app.utilities.PopToast("logout");
            }
        }

        // Discovery always restarts. The options are left alone during a refresh, because a login
        // follows right away.
        coreLoading = new CoreLoadingProccess();
		if(!refreshLogin){
			StartCoroutine(app.controller.SetOptions(app.prefs.GetData(), !silent));
		}

        app.manager.SetLoading(false, "Logout");

        yield return null;
    }

    /// <summary>
    /// Sends the current login token in the query. Local user data is cleared only when the
    /// response reports success as true.
    /// </summary>
    private IEnumerator LogoutAPICall()
    {

        string url = app.server.CreateUrl() + "/Mobile/api/logout?login_token=" + app.manager.galvodexLoginInfo.loginToken;

        DownloadStruct data = RenderPlayer.downloadManager.CreateDownload(url, false, DownloadMethod.WebRequest);
        yield return StartCoroutine(data.WaitForDownload());

        if (string.IsNullOrEmpty(data.error) && !kUtils.StringEmpty(data.text))
        {
            JsonData logoutInfo = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(data.text));

            if (kJson.JsonContainsKey(logoutInfo, "success"))
            {
                if (kJson.JsonToBool(logoutInfo["success"]))
                {
                    yield return StartCoroutine(ClearUserData());
                }
            }
        }
    }

    private IEnumerator ClearUserData()
    {
        app.manager.galvodexLoginInfo.Clear();
        app.manager.galvodexProfileInfo.Clear();

        yield return null;
    }

    /// <summary>
    /// Places the profile labels for the text direction, waits for any login in progress, then
    /// writes the subscription, name, email, country and avatar into the profile panel. Nothing
    /// happens when the user is not logged in.
    /// </summary>
    public virtual IEnumerator SetProfile()
    {
        if (IsLoggedIn())
        {
            GameObject dataHolder = m3DStatic.FindObject(gameObject, "DataHolder");
            GameObject[] dataItems = m3DStatic.GetChildGameObjectsByName(dataHolder, "Data", true);
            GameObject[] profileItems = m3DStatic.GetChildGameObjectsByName(dataHolder, "profile", true);

            m3DStatic.FindObject(gameObject, "ProfileFullName").GetComponent<UnityEngine.UI.Text>().text = app.manager.galvodexProfileInfo.fullname;

            string dataString;

            // Right-to-left languages get a second set of x positions for the data and profile
            // columns.
            if (app.language.isRTL)
            {
                foreach (var item in dataItems)
                {
                    var clone = item.transform.localPosition;
                    clone.x = -278.7499f;
                    item.transform.localPosition = clone;
                }
                foreach (var item in profileItems)
                {
                    var clone = item.transform.localPosition;
                    clone.x = 350f;
                    item.transform.localPosition = clone;
                }
            }
            else
            {

                foreach (var item in dataItems)
                {
                    var clone = item.transform.localPosition;
                    clone.x = 188.75f;
                    item.transform.localPosition = clone;
                }
                foreach (var item in profileItems)
                {
                    var clone = item.transform.localPosition;
                    clone.x = -326.7499f;
                    item.transform.localPosition = clone;
                }
            }

            // Waits until a running login reaches a result, so the subscription type read below is
            // final.
            if (app.manager.galvodexLoginInfo.subscriptionType == SubscriptionType.authenticating)
            {
                yield return StartCoroutine(WaitForAuthentication());
            }

            if (app.manager.galvodexLoginInfo.subscriptionType == SubscriptionType.premiumUser)
            {
                dataString = app.language.GetLanguageItem("profile_premium", m3DStatic.GetObjectFromArrayByName(dataItems, "typeData").GetComponent<Text>());
                m3DStatic.FindObject(gameObject, "Buy Premium Button").SetActive(false);
                m3DStatic.GetObjectFromArrayByName(dataItems, "typeDataDate").GetComponent<UnityEngine.UI.Text>().text = m3DStatic.FormatDate(app.manager.galvodexLoginInfo.subscriptionExpirationDateText,
                    true);
            }
            else
            {
                m3DStatic.FindObject(gameObject, "Buy Premium Button").SetActive(true);
                dataString = app.language.GetLanguageItem("profile_free", m3DStatic.GetObjectFromArrayByName(dataItems, "typeData").GetComponent<Text>());
                m3DStatic.GetObjectFromArrayByName(dataItems, "typeDataDate").GetComponent<UnityEngine.UI.Text>().text = "";
            }

            m3DStatic.GetObjectFromArrayByName(dataItems, "usernameData").GetComponent<UnityEngine.UI.Text>().text = app.manager.galvodexProfileInfo.username;
            m3DStatic.GetObjectFromArrayByName(dataItems, "emailData").GetComponent<UnityEngine.UI.Text>().text = app.manager.galvodexProfileInfo.email;
            m3DStatic.GetObjectFromArrayByName(dataItems, "countryData").GetComponent<UnityEngine.UI.Text>().text = app.manager.galvodexProfileInfo.country;


            // Right-to-left text is converted using the width and style of the typeData label.
            if (app.language.isRTL)
            {
                m3DStatic.GetObjectFromArrayByName(dataItems, "typeData").GetComponent<Text>().text = kConverter.TextToRTL(dataString, m3DStatic.FindObject(gameObject, "typeData").GetComponent<Text>().rectTransform.rect.width,
                    m3DStatic.GetDefaultStyle(m3DStatic.FindObject(gameObject, "typeData").GetComponent<Text>()), false, false, true);
            }
            else
            {
                m3DStatic.GetObjectFromArrayByName(dataItems, "typeData").GetComponent<Text>().text = dataString;
            }

            // The sprite covers the whole avatar texture, with its pivot at the bottom-left
            // corner.
            if (app.manager.galvodexProfileInfo.avatar != null)
            {
                m3DStatic.FindObject(gameObject, "ProfileImage").GetComponent<UnityEngine.UI.Image>().sprite = Sprite.Create(app.manager.galvodexProfileInfo.avatar,
                    new Rect(0, 0, app.manager.galvodexProfileInfo.avatar.width, app.manager.galvodexProfileInfo.avatar.height), new Vector2(0, 0));
            }

        }
    }

    /// <summary>
    /// Checks once per frame with no time limit.
    /// </summary>
    public virtual IEnumerator WaitForAuthentication()
    {
        while (app.manager.galvodexLoginInfo.subscriptionType == SubscriptionType.authenticating)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The avatar is replaced only when the download finished without error and produced a texture.
    /// </summary>
    public virtual IEnumerator GetProfileImage(string url)
    {
        DownloadStruct imageDownload = RenderPlayer.downloadManager.CreateDownload(url);
        yield return StartCoroutine(imageDownload.WaitForDownload());

        yield return new WaitForEndOfFrame();

        if (string.IsNullOrEmpty(imageDownload.error) && imageDownload.texture)
        {
            app.manager.galvodexProfileInfo.avatar = imageDownload.texture;
        }
    }

    #endregion

    #region UI

    /// <summary>
    /// Empties both fields and the error row. The QR callback is cancelled when no one is logged
    /// in. A password field whose input type is Standard gets its eye icon greyed and its content
    /// type set back to Password.
    /// </summary>
    private void ClearLogin()
    {
        if (app.manager.galvodexLoginInfo.subscriptionType == SubscriptionType.authenticating)
        {
            app.qr.callbackAfterLogin = false;
        }

        UnityEngine.UI.InputField focusField = m3DStatic.FindObject(gameObject, "LLogin").GetComponent<UnityEngine.UI.InputField>();
        UnityEngine.UI.InputField focusField2 = m3DStatic.FindObject(gameObject, "LPassword").GetComponent<UnityEngine.UI.InputField>();

        if (focusField2.inputType == InputField.InputType.Standard)
        {
            m3DStatic.FindObject(gameObject, "Eye").GetComponent<UnityEngine.UI.Image>().color = app.grey;
            focusField2.contentType = InputField.ContentType.Password;
        }

        focusField.text = "";
        focusField2.text = "";

        focusField.GetComponent<NativeEditBox>().SetTextNative("");
        focusField2.GetComponent<NativeEditBox>().SetTextNative("");

        Text errorText = m3DStatic.FindObject(gameObject, "login_error").GetComponent<Text>();
        errorText.text = "";

        errorText.transform.parent.gameObject.SetActive(false);
    }

    public virtual void CallRefreshLogin()
    {
        StartCoroutine(RefreshLogin());
    }

    /// <summary>
    /// Copies the login info before Logout(true) clears it, then logs in silently from the copy. If
    /// the user is still unauthenticated after that, the Login panel opens with the login button
    /// shown. Nothing runs when no one is logged in.
    /// </summary>
    public virtual IEnumerator RefreshLogin()
    {
        refreshLogin = true;
        if (app.manager.galvodexLoginInfo.subscriptionType != SubscriptionType.authenticating)
        {
            GalvodexLoginInfo savedLogin = new GalvodexLoginInfo(app.manager.galvodexLoginInfo);

            app.manager.SetPromise("Login");
            yield return StartCoroutine(app.login.Logout(true));
            yield return StartCoroutine(app.login.LoginFromSavedLogin(false, savedLogin)); ;

            if (app.manager.galvodexLoginInfo.subscriptionType == SubscriptionType.authenticating && !app.panels.IsPanelActive("Login"))
            {
                loginButton.SetActive(true);
                profileButton.SetActive(false);
                app.panels.PanelTransitionByName("Login");
            }
        }
        refreshLogin = false;
    }

    /// <summary>
    /// Updates only the subscription label and the expiry text, for free or premium users. Nothing
    /// changes while authentication is running.
    /// </summary>
    public virtual void RefreshProfileText()
    {
        if (!app.manager.galvodexLoginInfo.IsAuthenticating())
        {
            UnityEngine.UI.Text type = m3DStatic.FindObject(gameObject, "typeDataDate").GetComponent<UnityEngine.UI.Text>();
            UnityEngine.UI.Text data = m3DStatic.FindObject(gameObject, "typeData").GetComponent<UnityEngine.UI.Text>();

            if (app.manager.galvodexLoginInfo.IsFreeUser())
            {
                app.language.GetLanguageItem("profile_free", data);
                type.text = "";
            }
            else if (app.manager.galvodexLoginInfo.IsPremiumUser())
            {
                app.language.GetLanguageItem("profile_premium", data);
                type.text = m3DStatic.FormatDate(app.manager.galvodexLoginInfo.subscriptionExpirationDateText, true);
            }
        }
    }
    #endregion

    #region Core

    /// <summary>
    /// Keeps the part of the mw_config id before its first underscore. For example, "a_b" gives
    /// "a", and an id without an underscore is kept whole. A failed request leaves coreServerID
    /// unchanged.
    /// </summary>
    public virtual IEnumerator GetCoreData()
    {
        string url = app.server.CreateUrl() + "/Mobile/api/mw_config";
        DownloadStruct data = RenderPlayer.downloadManager.CreateDownload(url, false, DownloadMethod.WebRequest);
        yield return StartCoroutine(data.WaitForDownload());
        RenderSharp.Debug.Log(data.text);
        if (string.IsNullOrEmpty(data.error) && !kUtils.StringEmpty(data.text))
        {
            JsonData jsonData = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(data.text));
            if (kJson.JsonContainsKey(jsonData, "id"))
            {
                string[] coreServerSplit = kJson.JsonToString(jsonData["id"]).Split('_');
                if (coreServerSplit.Length > 0)
                {
                    coreServerID = coreServerSplit[0];
                }
            }
        }
    }
    #endregion

    #region Back

    public virtual IEnumerator ResetLogin()
    {
        yield return StartCoroutine(Logout(false));
    }

    /// <summary>
    /// StopAllCoroutines stops every coroutine running on this component, including Login. The rest
    /// then undoes what an interrupted attempt leaves behind: hidden fields, a changed server,
    /// half-filled login info, discovery progress and the loading flag.
    /// </summary>
    public virtual void OnBackPressedOnLogin()
    {
        StopAllCoroutines();
        ShowNativeFields(true, true);
        startingServer = null;
        app.server.SetServer(app.server.GetServer("eu"));
        app.manager.galvodexLoginInfo.Clear();
        coreLoading = new CoreLoadingProccess();
        app.manager.SetLoading(false, "Login");
    }

    /// <summary>
    /// Only the login field receives focus; the password field is only shown or hidden.
    /// </summary>
    private void ShowNativeFields(bool show, bool focus)
    {
        NativeEditBox focusField = m3DStatic.FindObject(gameObject, "LLogin").GetComponent<NativeEditBox>();
        NativeEditBox focusField2 = m3DStatic.FindObject(gameObject, "LPassword").GetComponent<NativeEditBox>();

        focusField.SetVisible(show);
        focusField2.SetVisible(show);

        if (focus)
        {
            focusField.SetFocus(true);
        }
    }

    public virtual void ForgotPassword()
    {
        StartCoroutine(DoForgotPassword());
    }

    /// <summary>
    /// A trimmed, non-empty address is sent as auth_name. If the response confirms the email was
    /// sent, a success toast shows and the panel history goes back. If the user was not found, an
    /// error toast shows. Any other valid response shows no toast.
    /// </summary>
    private IEnumerator DoForgotPassword()
    {
        NativeEditBox focusField = m3DStatic.FindObject(gameObject, "InputField - forgotten_password_email").GetComponent<NativeEditBox>();
        string text = app.utilities.TrimSpaces(focusField.gameObject.GetComponent<InputField>().text);
        if (!string.IsNullOrEmpty(text))
        {
            ParameterObject[] parameters = new ParameterObject[0];

            // Builds a one-element parameter array holding auth_name.
            parameters = parameters.Concat(new ParameterObject[]
            {
                new ParameterObject("auth_name", text)
            }).ToArray();

            string url = GalvoDexAppUtils.EscapeURL(app.server.CreateUrl() + "/Mobile/api/forgotten_password", parameters);
            DownloadStruct response = RenderPlayer.downloadManager.CreateDownload(url, false);
            yield return StartCoroutine(response.WaitForDownload());

            if (string.IsNullOrEmpty(response.error) && !kUtils.StringEmpty(response.text))
            {
                JsonData jsonD = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(response.text));
                if (kJson.JsonContainsKey(jsonD, "email.sent") && kJson.JsonToBool(jsonD["email.sent"]))
                {
                    app.utilities.PopToast("login_forgotten_password_success");
                    app.panels.PanelHistory();
                    yield break;
                }
                if (kJson.JsonContainsKey(jsonD, "user.found"))
                {
                    if (!kJson.JsonToBool(jsonD["user.found"]))
                    {
                        app.utilities.PopToast("login_forgotten_password_error");
                    }
                }
            }
            else
            {
                app.utilities.PopToast("book_code_error_general");
            }
        }
        else
        {
            app.utilities.PopToast("book_code_error_empty");
        }

    }

    #endregion
}
