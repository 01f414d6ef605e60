/*
 * Decides whether a 3D scene may be opened. It calls the server's open3D endpoint with the session
 * and scene ids packed as Base64 JSON and copies the response fields into an access object. It
 * then shows the free-session, limit-reached or registration dialog, or appends the container to
 * the play queue. CheckSceneAccessForGalvodexApp drives this: checkingInProgress blocks a second
 * check, and GetSceneAccess fills galvoDexSceneAccessData before EvaluateAccess reads it and
 * replaces it. The container awaiting an answer is stored in waitingContainer; each button
 * callback clears it and re-enables the play buttons.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;
using System.Linq;


[System.Serializable]
public class GalvoDexAppAccess : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// Written by GetSceneAccess and read by EvaluateAccess and ShowDialog. A fresh instance
    /// replaces it at the start of each request and at the end of each evaluation, so an old answer
    /// is never evaluated twice.
    /// </summary>
    GalvoDexSceneAccessDataStruct galvoDexSceneAccessData = new GalvoDexSceneAccessDataStruct();

    /* Helyi változók */
    string lexikonId = "";
    string loginToken = "";
    string sessionId = "";
    private bool useGalvodexApi = true;

    /// <summary>
    /// Name of the last dialog chosen. A non-empty value lets a blocked second check clear
    /// checkingInProgress.
    /// </summary>
    private string currentDialog = "";

    /// <summary>
    /// Looked up once in Start; null if the scene has no GalvoDexAppController.
    /// </summary>
    GalvoDexAppController appController;

    public virtual void Start()
    {
        appController = FindObjectOfType<GalvoDexAppController>();
    }


    /// <summary>
    /// Container kept while a dialog awaits an answer; the callbacks use it and then set it to
    /// null.
    /// </summary>
    public GalvoDex3DContainer waitingContainer;

    /// <summary>
    /// Set while a check runs, so overlapping calls to CheckSceneAccessForGalvodexApp do not start
    /// a second request.
    /// </summary>
    private bool checkingInProgress = false;

    public virtual IEnumerator CheckSceneAccessForGalvodexApp(GalvoDex3DContainer _container)
    {
        // Runs on every call, even a blocked one, so any container left from an earlier login flow
        // is dropped.
        app.login.containerToPlay = new GalvoDex3DContainer();

        if (!checkingInProgress) {
            checkingInProgress = true;
            string sceneID = _container.sceneId;
            // GetSceneAccess is awaited, so the access data is filled before it is evaluated.
            yield return StartCoroutine(GetSceneAccess(sceneID));

            // If the "Play" loading state is on, it is switched off, and the loading panel is
            // waited for before any dialog appears.
            if (app.manager.IsLoading("Play"))
            {
                app.manager.SetLoading(false, "Play");
                yield return StartCoroutine(app.loading.WaitForLoadingPanel());
            }

            yield return StartCoroutine(EvaluateAccess(_container));
            checkingInProgress = false;
        } else {
            RenderSharp.Debug.Log("Already checking");

            // This call checks nothing. It only frees the flag when no object named "Dialog"
            // exists and a dialog name was recorded, so the next call can check again.
            if (checkingInProgress && GameObject.Find("Dialog") == null && currentDialog != "")
            {
                checkingInProgress = false;
            }
        }
    }

    public GalvoDexSceneAccessDataStruct galvoDexSceneAccessDataQR;
    /// <summary>
    /// Fills galvoDexSceneAccessDataQR in the same way as GetSceneAccess, but shows no dialog, so
    /// the caller must read the result.
    /// </summary>
    public virtual IEnumerator CheckSceneAccesQR(string sceneID)
    {
        yield return StartCoroutine(GetSceneAccessQR(sceneID));
    }

    IEnumerator GetSceneAccessQR(string sceneID)
    {
        // The session id is taken from app.manager as it stands, without the RenderPlayer fallback
        // that GetSceneAccess applies.
        string baseURL = app.server.CreateUrl();

        JsonData jsonData = null;

        //Adathozzáférés lekérése
        galvoDexSceneAccessDataQR = new GalvoDexSceneAccessDataStruct();
        // A null or empty sceneID sends no request and leaves the freshly created defaults in
        // place.
        if (sceneID != null && !kUtils.StringEmpty(sceneID))
        {
            // The query string is the Base64 form of {"session_id":"…","scene_id":"…"} appended to
            // base URL + "/Lexikon/api/open3D?".
            DownloadStruct lexikonWWW = RenderPlayer.downloadManager.CreateDownload(
                baseURL + "/Lexikon/api/open3D?" +
                kConverter.EncodeBase64("{\"session_id\":\"" + app.manager.GetSessionID() + "\",\"scene_id\":\"" + sceneID + "\"}"),
                false
                );
            yield return StartCoroutine(lexikonWWW.WaitForDownload());
            // An empty error string is treated as success.
            if (String.IsNullOrEmpty(lexikonWWW.error))
            {

                RenderSharp.Debug.Log("\n********************************* OPEN 3D *********************************\nRequest:\n" + baseURL + "/Lexikon/api/open3D?" + kConverter.EncodeBase64("{\"session_id\":\"" + sessionId + "\",\"scene_id\":\"" + sceneID + "\"}") + "\n***************************************************************************\nResponse:\n" + lexikonWWW.text + "\n***************************************************************************\n");
                try
                {
                    // A parse or conversion exception is logged, and the fields already copied
                    // keep their values.
                    jsonData = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(lexikonWWW.text));
                    #region Lekérdezett adatok kiolvasása

                    #region Access Valid
                    // Each key is optional, and a missing key keeps the default. A '/' addresses a
                    // nested object, for example "access/reason" reads reason inside access.
                    if (kJson.JsonContainsKey(jsonData, "valid"))
                    {
                        galvoDexSceneAccessDataQR.valid = kJson.JsonToBoolean(kJson.JsonGetData(jsonData, "valid"));
                    }
                    #endregion // Access Valid

                    #region Access Show Dialog
                    if (kJson.JsonContainsKey(jsonData, "access/show_dialog"))
                    {
                        galvoDexSceneAccessDataQR.showDialog = kJson.JsonToBoolean(kJson.JsonGetData(jsonData, "access/show_dialog"));
                    }
                    #endregion // Access Show Dialog

                    #region Access Reason
                    if (kJson.JsonContainsKey(jsonData, "access/reason"))
                    {
                        galvoDexSceneAccessDataQR.accessReason = kJson.JsonToString(kJson.JsonGetData(jsonData, "access/reason"));
                    }
                    #endregion // Access Reason

                    #region Weekly Limit Remaining
                    if (kJson.JsonContainsKey(jsonData, "weekly_limit/remaining"))
                    {
                        galvoDexSceneAccessDataQR.limitRemaining = kJson.JsonToInt(kJson.JsonGetData(jsonData, "weekly_limit/remaining"));
                    }
                    #endregion // Weekly Limit Remaining

                    #region Weekly Limit Reset Date
                    if (kJson.JsonContainsKey(jsonData, "weekly_limit/reset_date"))
                    {
                        galvoDexSceneAccessDataQR.limitResetDate = kJson.JsonToString(kJson.JsonGetData(jsonData, "weekly_limit/reset_date"));
                    }
                    #endregion // Weekly Limit Reset Date

                    #region Weekly Limit Shop Link
                    if (kJson.JsonContainsKey(jsonData, "weekly_limit/shop_link"))
                    {
                        galvoDexSceneAccessDataQR.shopUrl = kJson.JsonToString(kJson.JsonGetData(jsonData, "weekly_limit/shop_link"));
                    }
                    #endregion // Weekly Limit Shop Link

                    #region User Username
                    if (kJson.JsonContainsKey(jsonData, "username"))
                    {
                        galvoDexSceneAccessDataQR.username = kJson.JsonToString(kJson.JsonGetData(jsonData, "username"));
                    }
                    #endregion // Username

                    #endregion // Lekérdezett adatok kiolvasása
                }
                catch (Exception ex)
                {
                    RenderSharp.Debug.Log(ex);
                }
            }
            else
            {
                //Sikertelen a hozzáférés-lekérdezés
                RenderSharp.Debug.Log("Hiba történt a hozzáférési adatok letöltése közben.");
            }
        }
    }

    /// <summary>
    /// Decision table. Valid with reason "force", or "session" with remaining &gt; 0 and a
    /// username, leads to SessionFree. Valid with "session" and remaining 0 leads to the limit
    /// dialog. Any other valid answer, for example "session" with remaining 3 but an empty
    /// username, leads to Open. Invalid with "demo_limit_reached", or "session" with remaining 0,
    /// leads to the limit dialog; any other invalid answer leads to Registration.
    /// </summary>
    public virtual IEnumerator EvaluateAccess(GalvoDex3DContainer _container)
    {

        if (galvoDexSceneAccessData != null)
        {
            if (galvoDexSceneAccessData.valid)
            {
                if (kUtils.StringsEqual(galvoDexSceneAccessData.accessReason, "force") || (kUtils.StringsEqual(galvoDexSceneAccessData.accessReason, "session") && galvoDexSceneAccessData.limitRemaining > 0 && !string.IsNullOrEmpty(galvoDexSceneAccessData.username)))
                {
                    currentDialog = "SessionFree";
                    ShowDialog("SessionFree", _container);
                }
                else if (kUtils.StringsEqual(galvoDexSceneAccessData.accessReason, "session") && galvoDexSceneAccessData.limitRemaining == 0)
                {
                    // StartCoroutine runs OnInvalidAccess up to its first yield at once, so in its
                    // dialog branch ShowDialog reads the access data before it is replaced below.
                    StartCoroutine(OnInvalidAccess("SessionLimitReached", _container));
                }
                else {
                    currentDialog = "Open";
                    // Open shows no dialog, so the flag is cleared here.
                    checkingInProgress = false;
                    ShowDialog("Open", _container);
                }
            }
            else {
                if (kUtils.StringsEqual(galvoDexSceneAccessData.accessReason, "demo_limit_reached")||(kUtils.StringsEqual(galvoDexSceneAccessData.accessReason, "session") &&galvoDexSceneAccessData.limitRemaining == 0))
                {
                    StartCoroutine(OnInvalidAccess("SessionLimitReached", _container));
                }
                else {
                    StartCoroutine(OnInvalidAccess("Registration", _container));
                }
            }
        }
        else {
            ShowDialog("Error", _container);
        }
        // Replaced so the next evaluation starts from defaults.
        galvoDexSceneAccessData = new GalvoDexSceneAccessDataStruct();
        yield return null;
    }

    IEnumerator OnInvalidAccess(string keyword, GalvoDex3DContainer container)
    {
        // A logged-in user is sent back to the Login panel after a login reset instead of seeing
        // the dialog, unless the keyword matches app.session_limit_reached_response; only the
        // dialog branch records currentDialog.
        if (app.login.IsLoggedIn() && keyword != app.session_limit_reached_response)
        {
            RenderSharp.Debug.Log("RESET: "+keyword);
            yield return StartCoroutine(app.login.ResetLogin());
            app.panels.PanelTransitionByName("Login");
        }
        else {
            currentDialog = keyword;
            ShowDialog(keyword, container);
        }
    }


    private void ShowDialog(string action, GalvoDex3DContainer _container)
    {
        // An empty action does nothing; buttons are appended one at a time, so their order is the
        // order shown.
        if (action != "") {
            DialogBoxButton[] buttons = new DialogBoxButton[0];
            if (action == "SessionFree")
            {
                waitingContainer = _container;// So we can play later
                // With subscriptions allowed the choices are yes (positive) and no (negative);
                // without them they are back (neutral) and no (negative).
                if (app.manager.isSubscriptionAllowed)
                {
                    buttons = ((IEnumerable<DialogBoxButton>)buttons).Concat((IEnumerable<DialogBoxButton>)new DialogBoxButton[1] {
                       new DialogBoxButton("dialog_session_free_yes", "Session Free Yes", ButtonValue.positive)
                   }).ToArray();
                    buttons = ((IEnumerable<DialogBoxButton>)buttons).Concat((IEnumerable<DialogBoxButton>)new DialogBoxButton[1]
                    {
                      new DialogBoxButton("dialog_session_free_no", "Session Free No", ButtonValue.negative)
                    }).ToArray();
                }
                else {
                    buttons = ((IEnumerable<DialogBoxButton>)buttons).Concat((IEnumerable<DialogBoxButton>)new DialogBoxButton[1] {
                       new DialogBoxButton("sandwich_go_back", "Session Free Back", ButtonValue.neutral)
                   }).ToArray();
                    buttons = ((IEnumerable<DialogBoxButton>)buttons).Concat((IEnumerable<DialogBoxButton>)new DialogBoxButton[1]
                    {
                      new DialogBoxButton("dialog_session_free_no", "Session Free No", ButtonValue.negative)
                    }).ToArray();
                }

                if (RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.GalvoDex_Ios) {
                    // The message key carries the remaining count, for example
                    // "dialog_session_free_dialog&%remainingSceneNum%&3"; iOS uses a different
                    // key.
                    GalvoDexAppDialog.CreateDialog("SessionFree", "dialog_session_free_title", "ios_free_open&%remainingSceneNum%&"+ galvoDexSceneAccessData.limitRemaining.ToString(), DialogStyle.elnono, buttons, false);
                }
                else {
                    GalvoDexAppDialog.CreateDialog("SessionFree", "dialog_session_free_title", "dialog_session_free_dialog&%remainingSceneNum%&" + galvoDexSceneAccessData.limitRemaining.ToString(), DialogStyle.elnono, buttons, false);
                }


            }
            else if (action == "SessionLimitReached")
            {
                if (app.manager.isSubscriptionAllowed)
                {
                    buttons = ((IEnumerable<DialogBoxButton>)buttons).Concat((IEnumerable<DialogBoxButton>)new DialogBoxButton[1]
                    {
                      new DialogBoxButton("dialog_limit_yes", "Dialog Limit Yes", ButtonValue.positive)
                    }).ToArray();
                }
                else {
                    buttons = ((IEnumerable<DialogBoxButton>)buttons).Concat((IEnumerable<DialogBoxButton>)new DialogBoxButton[1]
                    {
                      new DialogBoxButton("sandwich_go_back", "Dialog Limit Back", ButtonValue.neutral)
                    }).ToArray();
                }
                if (RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.GalvoDex_Ios)
                {
                    // A midnight time part is removed from the reset date, so only the date part
                    // is shown.
                    GalvoDexAppDialog.CreateDialog("SessionLimitReached", "dialog_limit_title", "ios_limit_reached_dialog&%limitResetDate%&" + galvoDexSceneAccessData.limitResetDate.ToString().Replace("00:00:00",""), DialogStyle.elnono, buttons, false);
                }
                else {
                    GalvoDexAppDialog.CreateDialog("SessionLimitReached", "dialog_limit_title", "dialog_limit_dialog&%limitResetDate%&" + galvoDexSceneAccessData.limitResetDate.ToString().Replace("00:00:00", ""), DialogStyle.elnono, buttons, false);
                }
                

            }
            else if (action == "Open")
            {
                // No dialog is shown: the container is appended to the end of
                // app.manager.playQueue.
                app.manager.playQueue = ((IEnumerable<GalvoDex3DContainer>) app.manager.playQueue).Concat((IEnumerable<GalvoDex3DContainer>) new GalvoDex3DContainer[1]
                    {
                      _container
                    }).ToArray<GalvoDex3DContainer>();
            }
            else if (action == "Registration")
            {
                // Kept so RegistrationCallback can hand it to the login flow.
                waitingContainer = _container;
                buttons = ((IEnumerable<DialogBoxButton>)buttons).Concat((IEnumerable<DialogBoxButton>)new DialogBoxButton[1]
                {
                  new DialogBoxButton("dialog_registration_yes", "Registration Yes", ButtonValue.positive)
                }
                ).ToArray();
                buttons = ((IEnumerable<DialogBoxButton>)buttons).Concat((IEnumerable<DialogBoxButton>)new DialogBoxButton[1]
                {
                  new DialogBoxButton("dialog_registration_no", "Registration No", ButtonValue.negative)
                }
                ).ToArray();

                if (RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.GalvoDex_Ios)
                {
                    GalvoDexAppDialog.CreateDialog("Registration", "dialog_registration_title", "ios_register_new_account", DialogStyle.elnono, buttons, false);
                }
                else
                {
                    GalvoDexAppDialog.CreateDialog("Registration", "dialog_registration_title", "dialog_registration_dialog", DialogStyle.elnono, buttons, false);
                }
                    

            }
            else {
                // Any other action, "Error" included, is only logged.
                RenderSharp.Debug.Log("Error");
            }
        }
    }

    /// <summary>
    /// Fills galvoDexSceneAccessData for EvaluateAccess. The result is cleared first, so a failed
    /// request leaves valid false and ends in the Registration or limit branch.
    /// </summary>
    public virtual IEnumerator GetSceneAccess(string sceneId) {

        // The manager's id is seeded from RenderPlayer only when it equals string.Empty; a null id
        // is not seeded.
        if (app.manager.GetSessionID() == string.Empty)
        {
            RenderSharp.Debug.Log("Setting session id from renderplayer" + RenderPlayer.renderPlayer.GetSessionID());
            app.manager.SetSessionID(RenderPlayer.renderPlayer.GetSessionID());
        }

        string baseURL = app.server.CreateUrl();

        JsonData jsonData = null;

        //Adathozzáférés lekérése
        galvoDexSceneAccessData = new GalvoDexSceneAccessDataStruct();
        if (sceneId != null && !kUtils.StringEmpty(sceneId))
        {
            // The request uses RenderPlayer's session id and is sent with
            // DownloadMethod.WebRequest.
            DownloadStruct lexikonWWW = RenderPlayer.downloadManager.CreateDownload(
                baseURL + "/Lexikon/api/open3D?" +
                kConverter.EncodeBase64("{\"session_id\":\"" + RenderPlayer.renderPlayer.GetSessionID() + "\",\"scene_id\":\"" + sceneId + "\"}"),
                false, DownloadMethod.WebRequest
                );
            yield return StartCoroutine(lexikonWWW.WaitForDownload());
            if (String.IsNullOrEmpty(lexikonWWW.error))
            {

                RenderSharp.Debug.Log("\n********************************* OPEN 3D *********************************\nRequest:\n" + baseURL + "/Lexikon/api/open3D?" + kConverter.EncodeBase64("{\"session_id\":\"" + sessionId + "\",\"scene_id\":\"" + sceneId + "\"}") + "\n***************************************************************************\nResponse:\n" + lexikonWWW.text + "\n***************************************************************************\n");
                try
                {
                    jsonData = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(lexikonWWW.text));
                    #region Lekérdezett adatok kiolvasása

                    #region Access Valid
                    if (kJson.JsonContainsKey(jsonData, "valid"))
                    {
                        galvoDexSceneAccessData.valid = kJson.JsonToBoolean(kJson.JsonGetData(jsonData, "valid"));
                    }
                    #endregion // Access Valid

                    #region Access Show Dialog
                    if (kJson.JsonContainsKey(jsonData, "access/show_dialog"))
                    {
                        galvoDexSceneAccessData.showDialog = kJson.JsonToBoolean(kJson.JsonGetData(jsonData, "access/show_dialog"));
                    }
                    #endregion // Access Show Dialog

                    #region Access Reason
                    if (kJson.JsonContainsKey(jsonData, "access/reason"))
                    {
                        galvoDexSceneAccessData.accessReason = kJson.JsonToString(kJson.JsonGetData(jsonData, "access/reason"));
                    }
                    #endregion // Access Reason

                    #region Weekly Limit Remaining
                    if (kJson.JsonContainsKey(jsonData, "weekly_limit/remaining"))
                    {
                        galvoDexSceneAccessData.limitRemaining = kJson.JsonToInt(kJson.JsonGetData(jsonData, "weekly_limit/remaining"));
                    }
                    #endregion // Weekly Limit Remaining

                    #region Weekly Limit Reset Date
                    if (kJson.JsonContainsKey(jsonData, "weekly_limit/reset_date"))
                    {
                        galvoDexSceneAccessData.limitResetDate = kJson.JsonToString(kJson.JsonGetData(jsonData, "weekly_limit/reset_date"));
                    }
                    #endregion // Weekly Limit Reset Date

                    #region Weekly Limit Shop Link
                    if (kJson.JsonContainsKey(jsonData, "weekly_limit/shop_link"))
                    {
                        galvoDexSceneAccessData.shopUrl = kJson.JsonToString(kJson.JsonGetData(jsonData, "weekly_limit/shop_link"));
                    }
                    #endregion // Weekly Limit Shop Link

                    #region User Username
                    if (kJson.JsonContainsKey(jsonData, "username"))
                    {
                        galvoDexSceneAccessData.username = kJson.JsonToString(kJson.JsonGetData(jsonData, "username"));
                    }
                    #endregion // Username

                    #endregion // Lekérdezett adatok kiolvasása
                }
                catch(Exception ex)
                {
                    RenderSharp.Debug.Log(ex);
                }
            }
            else
            {
                //Sikertelen a hozzáférés-lekérdezés
                RenderSharp.Debug.Log("Hiba történt a hozzáférési adatok letöltése közben.");
            }
        }
    }
    //Nyelv változójának lekérdezése a json-ból
    public virtual string GetLang(string textId, string catId)
    {
        string result = "";
        // Looks up service[catId][textId], and returns "" with a log entry when the path is
        // missing; both branches return the same result.
        if (kJson.JsonContainsKey(kData.language.service, catId + "/" + textId))
        {
            result = kJson.JsonToString(kData.language.service[catId][textId]);
        }

        if (result == "")
        {
            RenderSharp.Debug.Log("Language set fail:" + textId);
            return result;
        }
        else
        {
            return result;
        }
    }
    public virtual IEnumerator SessionFreeCallback(ButtonValue buttonValue)
    {
        // Positive opens the PayPal webview for the waiting container. Negative waits, polling
        // every 0.3 s, until no dialog is active, then plays the container directly. Neutral
        // (back) does neither.
        if (buttonValue == ButtonValue.positive)
        {
            app.webview.ShowWebViewPayPal(waitingContainer);
        }
        else if (buttonValue == ButtonValue.negative)
        {
            if (waitingContainer != null) {
                while (GalvoDexAppDialog.activateDialog != null)
                {
                    yield return new WaitForSeconds(0.3f);
                }
                app.manager.OnClick3DSceneId(waitingContainer);
            }
        }
        waitingContainer = null;
        EnablePlayButtons();
    }

    /// <summary>
    /// Positive opens the PayPal webview with whatever is stored in waitingContainer; any other
    /// value only clears it.
    /// </summary>
    public virtual void SessionLimitReachedCallback(ButtonValue buttonValue)
    {
        if (buttonValue == ButtonValue.positive)
        {
            app.webview.ShowWebViewPayPal(waitingContainer);
        }
        
        waitingContainer = null;
        EnablePlayButtons();
    }

    public virtual void RegistrationCallback(ButtonValue buttonValue)
    {
        // Positive sends the user to Login, with the container to play once logged in; negative
        // sends the user to Register. Both raise the keyboard flag of the target panel.
        if (buttonValue == ButtonValue.positive)
        {
            app.login.containerToPlay = waitingContainer;
            app.panels.PanelTransitionByName("Login", true);
            app.login.showKeyboard = true;
        }
        else if (buttonValue == ButtonValue.negative)
        {
            app.panels.PanelTransitionByName("Register", true);
            app.register.showKeyboard = true;
        }

        waitingContainer = null;

        EnablePlayButtons();
    }

    /// <summary>
    /// For each live project, sets the parent Button of its play object to interactable. When the
    /// play reference or that Button is missing, it looks up "PlayButton" under the project first,
    /// which requires that object to exist with a Button on its parent.
    /// </summary>
    private void EnablePlayButtons()
    {
        GalvoDexAppProject[] _proj = FindObjectsOfType<GalvoDexAppProject>();
        for (int i = 0; i < _proj.Length; i++)
        {
            if (_proj[i])
            {
                if (_proj[i].play && _proj[i].play.transform.parent.GetComponent<Button>())
                {
                    _proj[i].play.transform.parent.GetComponent<Button>().interactable = true;
                }
                else
                {
                    if (_proj[i])
                    {
                        _proj[i].play = m3DStatic.FindObject(_proj[i].gameObject, "PlayButton");
                        _proj[i].play.transform.parent.GetComponent<Button>().interactable = true;
                    }
                }
            }
        }
    }

}
