/*
 * Decides whether a scene may be opened by asking the server's open3D endpoint, and logs a
 * scene-open event to the logOpenEvent endpoint. Each Request* coroutine sets sceneId, waits for
 * GetSceneAccess to replace galvoDexSceneAccessData with the parsed reply, then calls
 * HasSceneAccess. That call either returns true, so the coroutine goes on to load, run or show
 * something, or shows a dialog and returns false. OnReady starts LogOpenEvent, which retries up to
 * five times and sets kGlobals.accessForbidden when no reply with a true ret arrives.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using LitJson;

[System.Serializable]
public class GalvoDexSceneAccessManager : MonoBehaviour {

  [HideInInspector]
  public string additionalProperties;

  public virtual void Awake () {
    useGalvodexApi = RenderPlayer.renderPlayer.GetUsingGalvodexApi();
  }
  public static bool IsUrlExcluded (string _url) {
    int i = 0;
    bool excluded = false;
    if (_url.IndexOf("http://") > -1 || _url.IndexOf("https://") > -1) {
      for (i = 0; i < kConstants.GALVODEX_API_URL_EXCLUSIONS.Length; i++) {
        if (_url.IndexOf(kConstants.GALVODEX_API_URL_EXCLUSIONS[i]) > -1) {
          excluded = true;
          break;
        }
        if (_url.IndexOf(kConstants.GALVODEX_API_URL_EXCLUSIONS[i].Replace("//", "//www.")) > -1) {
          excluded = true;
          break;
        }
      }
    } else {
      excluded = true;
    }
    return excluded;
  }

  public virtual bool GetUsingGalvodexApi () {
    return useGalvodexApi;
  }

  public virtual void SetUsingGalvodexApi (bool _state) {
    useGalvodexApi = _state;
  }

  public virtual void SetUsingGalvodexApi (object[] _params) {
    bool state = System.Convert.ToBoolean(_params[0]);
    useGalvodexApi = state;
  }

  public virtual void SetLoginToken (string _loginToken) {
    loginToken = _loginToken;
  }

  public virtual void SetLexikonId (string _lexikonId) {
    lexikonId = _lexikonId;
  }

  public virtual void SetSessionId (string _sessionId) {
    sessionId = _sessionId;
  }

  public virtual string GetLexikonIdBySceneId (string _sceneId) {
    return _sceneId;
  }

  /// <summary>
  /// Sends the open event and reacts to the server's verdict; loginToken and sessionId are re-read
  /// from RenderPlayer on every attempt, which also refreshes the sessionId GetSceneAccess later
  /// sends.
  /// </summary>
  public virtual IEnumerator LogOpenEvent () {
    bool response = false;
    string premiumType = "";
    string accessReason = "";
    int attempts = 0;
    JsonData data = null;
    // Up to five attempts with no pause between them; a failed download, a parse exception or a
    // reply without a ret key moves on to the next attempt.
    for (attempts = 0; attempts < 5; attempts++) {
      sessionId = RenderPlayer.renderPlayer.GetSessionID();
      loginToken = RenderPlayer.renderPlayer.GetLoginToken();
      // Builds the JSON by concatenation, leaving the value's closing quote to the next literal:
      // with session S, no token and scene X it yields {"session_id":"S","scene_id":"X"}; with
      // token T, "login_token":"T" is inserted between them.
      string requestContent = "{" + (string.IsNullOrEmpty(loginToken) ? ("\"session_id\":\"" + sessionId) : ("\"session_id\":\"" + sessionId + "\",\"login_token\":\"" + loginToken)) + "\",\"scene_id\":\"" + kData.sceneId + "\"}";
      float loadWww = RenderPlayer.renderPlayer.GetWwwLoadTime(), bundleWww = RenderPlayer.renderPlayer.GetBundleLoadTime();
      if (loadWww > 0 && bundleWww > 0) {
        // Only when both timings are positive, the closing "} is rewritten to append them as bare
        // invariant-culture numbers; for 1.5 and 0.25 the body ends
        // "scene_id":"X","download_time":1.5,"bundle_load_time":0.25}.
        requestContent = requestContent.Replace("\"}", "\",\"download_time\":" + System.Convert.ToString(loadWww, System.Globalization.CultureInfo.InvariantCulture) + ",\"bundle_load_time\":" + System.Convert.ToString(bundleWww, System.Globalization.CultureInfo.InvariantCulture) + "}");
      }
      DownloadStruct www = k.downloadManager.CreateDownload(k.dataSource.GetAuthBaseUrl() + "/Lexikon/api/logOpenEvent?" + kConverter.EncodeBase64(requestContent), false, DownloadMethod.WebRequest);
      // For a base URL containing this host the loop stops before any request is sent, and the
      // block after the loop is skipped for it too, so no dialog follows.
      if (k.dataSource.GetBaseUrl().Contains("portal.hu.example")) {
        Debug.Log("HUUUUUUUUUUU");
        break;
      }
      yield return StartCoroutine(www.WaitForDownload());
      if (string.IsNullOrEmpty(www.error)) {
        RenderSharp.Debug.Log("\n******************************** LOG EVENT *******************************\nRequest:\n" + k.dataSource.GetAuthBaseUrl() + "/Lexikon/api/logOpenEvent" + "\n***************************************************************************\nResponse:\n" + www.text + "\n***************************************************************************\n");
        try {
          data = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(www.text));
          // Keys with a slash are nested paths read through the kJson helpers; missing keys leave
          // the empty-string defaults.
          if (kJson.JsonContainsKey(data, "access/reason")) {
            accessReason = kJson.JsonToString(kJson.JsonGetData(data, "access/reason"));
          }
          if (kJson.JsonContainsKey(data, "access/premium_type")) {
            premiumType = kJson.JsonToString(kJson.JsonGetData(data, "access/premium_type"));
          }
          // Any reply with a ret key ends the retries, whatever its value; a ret of false
          // therefore goes straight to the forbidden branch below.
          if (kJson.JsonContainsKey(data, "ret")) {
            response = kJson.JsonToBoolean(kJson.JsonGetData(data, "ret"));
            break;
          }
        } catch (System.Exception exc) {
          RenderSharp.Debug.Log(exc);
        }
      }
    }
    if (!k.dataSource.GetBaseUrl().Contains("portal.hu.example")) {
      // An empty premium type becomes the literal "null", which the free-user test below matches.
      if (kUtils.StringEmpty(premiumType)) {
        premiumType = "null";
      }
      if (response) {
        // Big-screen dialogs apply only when the premium type is none of the four teacher or old
        // premium kinds and the reason is not "demo"; a student premium type wins over the reason,
        // and a case matching none of the three branches shows nothing.
        if (k.screen.HasBigScreen() && !kUtils.StringsEqual(premiumType, "teacher_premium") && !kUtils.StringsEqual(premiumType, "teacher_premium_pack") && !kUtils.StringsEqual(premiumType, "old_premium") && !kUtils.StringsEqual(premiumType, "old_premium_pack") && !kUtils.StringsEqual(accessReason, "demo")) {
          if (kUtils.StringsEqual(premiumType, "student_premium") || kUtils.StringsEqual(premiumType, "student_premium_pack")) {
            k.windowDialogManager.ShowBigScreenStudentDialog();
          } else if (kUtils.StringsEqual(accessReason, "book_licence")) {
            k.windowDialogManager.ShowBigScreenBookLicenceDialog();
          } else if (kUtils.StringsEqual(accessReason, "force") || kUtils.StringsEqual(accessReason, "session") || kUtils.StringsEqual(premiumType, "null")) {
            k.windowDialogManager.ShowBigScreenFreeUserDialog();
          }
        }
      } else {
        // Reached when every attempt failed or ret was false: shows the forbidden dialog, sets the
        // global flag, then waits one second before finishing.
        RenderSharp.Debug.Log("################################## NO RESPONSE - EXITING... ##################################");
        k.windowDialogManager.ShowAccessForbiddenDialog();
        kGlobals.accessForbidden = true;
        yield return new WaitForSeconds(1f);
      }
    }
    yield return null;
  }

  public virtual IEnumerator RequestOpenBundle (object[] _params) {
    sceneId = System.Convert.ToString(_params[1]);
    yield return StartCoroutine(GetSceneAccess());
    if (HasSceneAccess(_params, SceneOpenMode.Default)) {
      k.service.SendMessageToRenderPlayer("LoadBundle", _params);
    }
  }

  public virtual IEnumerator RequestOpenRelated (object[] _params) {
    RelatedStruct _related = _params[0] as RelatedStruct;
    string startButtonId = "";
    if (_params.Length > 1) {
      startButtonId = System.Convert.ToString(_params[1]);
    }
    sceneId = _related.id;
    yield return StartCoroutine(GetSceneAccess());
    if (HasSceneAccess(_params, SceneOpenMode.Related)) {
      if (kUtils.StringEmpty(startButtonId)) {
        k.events.DoExecuteRelated(_related);
      } else {
        k.events.DoExecuteRelated(_related, startButtonId);
      }
    }
  }

  public virtual IEnumerator RequestOpen3DMenu (object[] _params) {
    sceneId = "3dmenu";
    yield return StartCoroutine(GetSceneAccess());
    if (HasSceneAccess(_params, SceneOpenMode.Menu3D)) {
      k.windowDialogManager.ShowNavigateToMenu3DDialog();
    }
  }

  public virtual IEnumerator RequestOpenFrom3DMenu (object[] _params) {
    string pageId = System.Convert.ToString(_params[0]);
    string pageInstanceId = System.Convert.ToString(_params[1]);
    sceneId = System.Convert.ToString(_params[2]);
    yield return StartCoroutine(GetSceneAccess());
    if (HasSceneAccess(_params, SceneOpenMode.FromMenu3D)) {
      k.events.DoCustomEvent("OnHasAccessToScene", new object[1]);
    }
  }

  /// <summary>
  /// Reads the record filled by the last GetSceneAccess and never fetches; only a valid record can
  /// return true. A null record returns false with no dialog.
  /// </summary>
  public virtual bool HasSceneAccess (object[] _params, SceneOpenMode _sceneOpenMode) {
    if (galvoDexSceneAccessData != null) {
      if (galvoDexSceneAccessData.valid) {
        // For force or session access with a positive count, e.g. valid, reason "session",
        // limitRemaining 3, the open-premium-content dialog is shown with 3 and the call returns
        // false, handing _params and the open mode to the dialog.
        if (kUtils.StringsEqual(galvoDexSceneAccessData.accessReason, "force") || kUtils.StringsEqual(galvoDexSceneAccessData.accessReason, "session")) {
          if (galvoDexSceneAccessData.limitRemaining > 0) {
            k.windowDialogManager.ShowGalvodexOpenPremiumContentDialog(_params, galvoDexSceneAccessData.limitRemaining, galvoDexSceneAccessData.shopUrl, _sceneOpenMode, galvoDexSceneAccessData.lexikon_id);
            return false;
          }
        }
        if (kUtils.StringsEqual(galvoDexSceneAccessData.accessReason, "force") || kUtils.StringsEqual(galvoDexSceneAccessData.accessReason, "session")) {
          // A count of exactly zero shows the limit-reached dialog; a negative count falls through
          // to true.
          if (galvoDexSceneAccessData.limitRemaining == 0) {
            k.windowDialogManager.ShowGalvodexFreeLimitReachedDialog(galvoDexSceneAccessData.limitResetDate, galvoDexSceneAccessData.shopUrl, galvoDexSceneAccessData.lexikon_id);
            return false;
          }
        }
        return true;
      } else if (kUtils.StringsEqual(galvoDexSceneAccessData.accessReason, "demo_limit_reached") || ((kUtils.StringsEqual(galvoDexSceneAccessData.accessReason, "force") || kUtils.StringsEqual(galvoDexSceneAccessData.accessReason, "session")) && galvoDexSceneAccessData.limitRemaining == 0)) {
        k.windowDialogManager.ShowGalvodexFreeLimitReachedDialog(galvoDexSceneAccessData.limitResetDate, galvoDexSceneAccessData.shopUrl, galvoDexSceneAccessData.lexikon_id);
      } else {
        k.windowDialogManager.ShowGalvodexRegisterNewAccountDialog(_params, _sceneOpenMode, galvoDexSceneAccessData.lexikon_id);
      }
    }
    return false;
  }

  /// <summary>
  /// Fetches access data for sceneId and stores it in galvoDexSceneAccessData; it returns nothing
  /// itself, so callers must yield on it before calling HasSceneAccess.
  /// </summary>
  public virtual IEnumerator GetSceneAccess () {
    // A fresh record each call keeps an earlier scene's reply from being reused when this request
    // fails.
    galvoDexSceneAccessData = new GalvoDexSceneAccessDataStruct();
    // Drops everything from the first '#' on, so "scene#2" becomes "scene"; an id that is empty
    // afterwards sends no request.
    sceneId = sceneId.Split("#"[0])[0];
    if (sceneId != null && !kUtils.StringEmpty(sceneId)) {
      loginToken = RenderPlayer.renderPlayer.GetLoginToken();
      // Same body shape as in LogOpenEvent, but only loginToken is refreshed here; sessionId keeps
      // whatever LogOpenEvent or SetSessionId last stored, initially empty.
      DownloadStruct www = k.downloadManager.CreateDownload(k.dataSource.GetAuthBaseUrl() + "/Lexikon/api/open3D?" + kConverter.EncodeBase64("{" + (string.IsNullOrEmpty(loginToken) ? ("\"session_id\":\"" + sessionId) : ("\"session_id\":\"" + sessionId + "\",\"login_token\":\"" + loginToken)) + "\",\"scene_id\":"+ "\"" + sceneId +"\"}"), false);
      yield return StartCoroutine(www.WaitForDownload());
      if (string.IsNullOrEmpty(www.error)) {
        RenderSharp.Debug.Log("\n********************************* OPEN 3D *********************************\nRequest:\n" + k.dataSource.GetAuthBaseUrl() + "/Lexikon/api/open3D" + "\n***************************************************************************\nResponse:\n" + www.text + "\n***************************************************************************\n");
        try {
          JsonData data = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(www.text));
          if (kJson.JsonContainsKey(data, "valid")) {
            galvoDexSceneAccessData.valid = kJson.JsonToBoolean(kJson.JsonGetData(data, "valid"));
          }
          if (kJson.JsonContainsKey(data, "access/show_dialog")) {
            galvoDexSceneAccessData.showDialog = kJson.JsonToBoolean(kJson.JsonGetData(data, "access/show_dialog"));
          }
          if (kJson.JsonContainsKey(data, "access/reason")) {
            galvoDexSceneAccessData.accessReason = kJson.JsonToString(kJson.JsonGetData(data, "access/reason"));
          }
          if (kJson.JsonContainsKey(data, "weekly_limit/remaining")) {
            galvoDexSceneAccessData.limitRemaining = kJson.JsonToInt(kJson.JsonGetData(data, "weekly_limit/remaining"));
          }
          if (kJson.JsonContainsKey(data, "weekly_limit/reset_date")) {
            galvoDexSceneAccessData.limitResetDate = kJson.JsonToString(kJson.JsonGetData(data, "weekly_limit/reset_date"));
          }
          if (kJson.JsonContainsKey(data, "weekly_limit/shop_link")) {
            galvoDexSceneAccessData.shopUrl = kJson.JsonToString(kJson.JsonGetData(data, "weekly_limit/shop_link"));
          }
          if (kJson.JsonContainsKey(data, "username")) {
            galvoDexSceneAccessData.username = kJson.JsonToString(kJson.JsonGetData(data, "username"));
          }
          if (kJson.JsonContainsKey(data, "lexikon_id")) {
            galvoDexSceneAccessData.lexikon_id = kJson.JsonToString(kJson.JsonGetData(data, "lexikon_id"));
          }
        } catch (System.Exception exc) {
          RenderSharp.Debug.Log(exc);
        }
      } else {
        RenderSharp.Debug.Log("Hiba történt a hozzáférési adatok letöltése közben.");
      }
      www = null;
    }
  }

  public virtual void OnReady () {
    // The open event is logged only online, outside telrilia and while the portal API is in use.
    if (!kGlobals.telrilia && useGalvodexApi && !kGlobals.offlineModeActive) {
      StartCoroutine(LogOpenEvent());
    }
  }

  private GalvoDexSceneAccessDataStruct galvoDexSceneAccessData = new GalvoDexSceneAccessDataStruct();

  private string lexikonId = "";
  private string loginToken = "";
  private string sessionId = "";
  private string sceneId = "";

  private bool useGalvodexApi = true;
}
