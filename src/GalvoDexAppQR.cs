/*
 * Handles scanned QR codes. ScanQR sends each URL to one of three branches: a promo video webview,
 * a login-code branch that only logs, or a bundle lookup. A bundle lookup strips the QR link
 * prefix and finds categoryPath and sceneId in qrData, which LoadQRData downloads; when qrData is
 * null it uses an internal text named qr_data instead. Bundle codes go through an access check. On
 * success OpenBundleFromQRUrl launches the bundle. On failure ScanFail sends the user to login or
 * book-code activation and stores waitingUrl so CallbackFromLogin can retry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using LitJson;
using UnityEngine.SceneManagement;
using Debug = RenderSharp.Debug;

[Serializable]
public class GalvoDexAppQR : MonoBehaviour
{

	[HideInInspector]
	public string additionalProperties = "";
	
	public string promoPath2019Test = "http://devserver.example/devapps/";
	public string promoPath2019 = "https://www.learnportal.example/hu/";

	public bool useTestForPromo = false;

	/// <summary>
	/// Holds a URL saved by ScanFail while the login is still authenticating; when it is non-empty,
	/// CallbackFromLogin rescans it.
	/// </summary>
	public string waitingUrl = string.Empty;

	public GameObject switchObject;
	public GameObject easyARObject;

	/// <summary>
	/// While this is null, lookups use the internal qr_data text; ParseQRData assigns it.
	/// </summary>
	public JsonData qrData;
	/// <summary>
	/// Set only after a successful download, so TransitionInFinishedQRMain calls LoadQRData again
	/// on every entry until one succeeds.
	/// </summary>
	bool qrDataLoaded = false;
	public bool callbackAfterLogin = false;

	public bool showQrPop = false;

	/// <summary>
	/// Stops access checks from overlapping: a bundle scan that arrives while one is running only
	/// re-enables scanning and exits.
	/// </summary>
	bool accessCheckRunning = false;
	/// <summary>
	/// Limits the invalid-code toast to one per three-second window.
	/// </summary>
	private bool isQrAllowedToPop = true;

    public RawImage backgroundImage;

	public virtual string GetPromoPath2019()
	{
		return useTestForPromo ? this.promoPath2019Test : this.promoPath2019;
	}
	
	/// <summary>
	/// The resource is loaded only when no texture is assigned; the as cast yields null if
	/// render_texture is missing or is not a RenderTexture.
	/// </summary>
	public virtual void Start (){
        // Load the Render_Image texture
        if (backgroundImage.texture == null)
        {
            backgroundImage.texture = Resources.Load("render_texture") as RenderTexture;
        }
	}

	/// <summary>
	/// Falls back to a scene object named RenderCamera when switchObject is unassigned.
	/// DontRequireReceiver means a target without the handler raises no error. If neither object
	/// exists, nothing happens.
	/// </summary>
	public virtual void SetScanEnabled ( bool b  ){
		GameObject o = switchObject;
		
		if ( o == null ){
			o = GameObject.Find( "RenderCamera" );
		}
		
		if ( o != null ){
			if ( b ){
				o.SendMessage("ScanEnabledOn", SendMessageOptions.DontRequireReceiver );
		    }
		    else{
				o.SendMessage("ScanEnabledOff", SendMessageOptions.DontRequireReceiver );	
		    }
        }
	}

	/// <summary>
	/// The flag is cleared first. An empty waitingUrl opens the book code panel with QRMain pushed
	/// as its parent in history.
	/// </summary>
	public virtual void CallbackFromLogin (){
        callbackAfterLogin = false;
        Debug.Log("Callback from login "+waitingUrl);

        if (waitingUrl != string.Empty)
        {
            StartCoroutine(ScanQR(waitingUrl));
        }
        else
        {
            app.bookcode.BookCodePanel();
            app.panels.AddToHistoryStackAsParent("QRMain");
        }
    }

	public virtual void InitQRMain () {
		if (easyARObject.activeInHierarchy) {
			SetScanEnabled(true);
		}
	}
	
	public virtual void CloseQRMain () {
		if (easyARObject.activeInHierarchy) {
			SetScanEnabled(false);
		}
	}

	/// <summary>
	/// Activates the scanner object but leaves scanning off; the caller is expected to turn it on.
	/// </summary>
	public virtual IEnumerator TransitionInFinishedQRMain () {
		
		if (!qrDataLoaded) {
			yield return StartCoroutine(LoadQRData());
		}

		if (easyARObject && !easyARObject.activeInHierarchy) {
			easyARObject.SetActive(true);
			SetScanEnabled(false);
		}else if(!easyARObject){
			RenderSharp.Debug.LogError("Nincs meg az EasyAR objectReference");
		}
		
	}

	public virtual void TransitionOutFinishedQRMain () {
		
		if (easyARObject && easyARObject.activeInHierarchy) {
			easyARObject.SetActive(false);
		}else if(!easyARObject){
			RenderSharp.Debug.LogError("Nincs meg az EasyAR objectReference");
		}
		
	}

	public virtual void OpenBundleFromQRUrl ( string _url ){
		
		int i = 0;
		// Both scheme prefixes are removed so the rest is the top-level key; for example prefix
		// plus "abc" gives "abc", which is then read as "abc/categoryPath" and "abc/sceneId".
		_url = _url.Replace( "http://qrlink.example/qr/" , "" ).Replace( "https://qrlink.example/qr/" , "" );
		string _categoryPath = "";
		string _bundlePath = "";
		string _baseUrl = RenderPlayer.renderPlayer.GetBaseUrl();
		string _locals = "";
		string bundlePath = RenderPlayer.renderPlayer.GetBundlePath();

		if ( qrData != null ) {
			Debug.Log( "<color=#00FF00>EXTERNAL QR</color>" );
			if ( kJson.JsonContainsKey( qrData , _url ) ){
				_categoryPath =  kJson.JsonToString( kJson.JsonGetData( qrData , _url + "/categoryPath" ) );
				_bundlePath = kJson.JsonToString( kJson.JsonGetData( qrData , _url + "/sceneId" ) );
				if ( kJson.JsonContainsKey( qrData , _url + "/startButton" ) ){
					// Builds a fragment that is appended after the globals object to add a locals
					// object carrying initButton.
					_locals =  ",\"locals\":{\"initButton\":\"" + kJson.JsonToString( kJson.JsonGetData( qrData , _url + "/startButton" ) + "\"}" );
				}
			}

		}else{
			Debug.Log( "<color=#FF0000>INTERNAL QR</color>" );
			// Every internal text named qr_data is parsed, and a later match overwrites an earlier
			// one.
			for (i=0;i<RenderPlayer.renderPlayer.internalDataService.internalFiles.texts.Length;i++){
				if (kUtils.StringsEqual( RenderPlayer.renderPlayer.internalDataService.internalFiles.texts[i].name , "qr_data.txt".Replace(".txt","") )){
					JsonData internalQrData = JsonMapper.ToObject<JsonData>(RenderPlayer.renderPlayer.internalDataService.internalFiles.texts[i].text);
					if ( kJson.JsonContainsKey( internalQrData , _url ) ){
						_categoryPath =  kJson.JsonToString( kJson.JsonGetData( internalQrData , _url + "/categoryPath" ) );
						_bundlePath = kJson.JsonToString( kJson.JsonGetData( internalQrData , _url + "/sceneId" ) );
						if ( kJson.JsonContainsKey( internalQrData , _url + "/startButton" ) ){
							_locals =  ",\"locals\":{\"initButton\":\"" + kJson.JsonToString( kJson.JsonGetData( internalQrData , _url + "/startButton" ) + "\"}" );
						}
					}
				}
			}
		}
			
		// Both parts are required. If either is missing, app.qr.Restart runs, when app.qr exists,
		// to resume scanning.
		if ( !kUtils.StringEmpty( _categoryPath ) && !kUtils.StringEmpty( _bundlePath ) ){
			// For example, category "bio" and scene "cell" give bundleUrl
			// "<bundlePath>/bio/cell/", plus the language and baseUrl globals and any locals.
			RenderPlayer.renderPlayer.RunAsValdatroApp( "{\"bundleUrl\":\"" + bundlePath + "/" + _categoryPath + "/" + _bundlePath + "/\",\"globals\":{\"language\":\"" + app.manager.languageId + "\",\"baseUrl\":\"" + _baseUrl + "\"}" + _locals + "}" );
		}else{
			if (app.qr != null)
			{
			app.qr.Restart();	
			}
			
		}
		
	}

	/// <summary>
	/// Uses the same lookup as OpenBundleFromQRUrl but returns only sceneId. An unknown code gives
	/// an empty string, which ScanQR treats as an invalid code.
	/// </summary>
	public virtual string ExtractBundleIdFromQRUrl ( string _url ){
		int i = 0;
		_url = _url.Replace( "http://qrlink.example/qr/" , "" ).Replace( "https://qrlink.example/qr/" , "" );
		string _bundlePath = "";
		
		if ( qrData != null ) {
			Debug.Log( "<color=#00FF00>EXTERNAL QR</color>" );
			if ( kJson.JsonContainsKey( qrData , _url ) ){
				_bundlePath = kJson.JsonToString( kJson.JsonGetData( qrData , _url + "/sceneId" ) );
			}
		}else{
			Debug.Log( "<color=#FF0000>INTERNAL QR</color>" );
			for (i=0;i<RenderPlayer.renderPlayer.internalDataService.internalFiles.texts.Length;i++){
				if (kUtils.StringsEqual( RenderPlayer.renderPlayer.internalDataService.internalFiles.texts[i].name , "qr_data.txt".Replace(".txt","") )){
					JsonData internalQrData = JsonMapper.ToObject<JsonData>(RenderPlayer.renderPlayer.internalDataService.internalFiles.texts[i].text);
					if ( kJson.JsonContainsKey( internalQrData , _url ) ){
						_bundlePath = kJson.JsonToString( kJson.JsonGetData( internalQrData , _url + "/sceneId" ) );
					}
				}
			}
		}

		return _bundlePath;
	}

	/// <summary>
	/// On a download error, qrData stays as it was and the flag stays false. The return value of
	/// ParseQRData is ignored, so a parse failure still marks the data as loaded.
	/// </summary>
	public virtual IEnumerator LoadQRData () {

		string url = GetBundlePath() + "/service_ng/js/qr_data.txt";
		DownloadStruct www = RenderPlayer.downloadManager.CreateDownload( url );
		yield return StartCoroutine(www.WaitForDownload());
		if ( String.IsNullOrEmpty(www.error) ) {
			ParseQRData(www.text);
			qrDataLoaded = true;
		} else {
			RenderSharp.Debug.LogError( "QRData loading error!" , this );
		}
	}

	/// <summary>
	/// relatedImgAddress is appended to the server URL; if the key is absent, only the server URL
	/// is returned.
	/// </summary>
	public virtual string GetBundlePath (){
		string tempSettingspath = "";
		JsonData serviceJson = JsonMapper.ToObject<JsonData>( kJson.CleanJsonDataString( RenderPlayer.renderPlayer.internalDataService.internalFiles.service.text ) );
		if ( kJson.JsonContainsKey( serviceJson , "settings/relatedImgAddress" ) ){
			tempSettingspath = kJson.JsonToString( serviceJson[ "settings" ][ "relatedImgAddress" ] );
		}	
		return app.server.CreateUrl(false, true) + tempSettingspath;
	}

	/// <summary>
	/// When qrData already exists, it is cleared before parsing. On empty input or a parse
	/// exception, that cleared object stays non-null, so lookups still take the external branch.
	/// </summary>
	public virtual bool ParseQRData ( string qrString) {
		bool result = false;
		if ( qrData != null ) {
			qrData.Clear();
		}
		if (!kUtils.StringEmpty(qrString)) {
			try {
				qrData = JsonMapper.ToObject<JsonData>( kJson.CleanJsonDataString( qrString ) );
				result = true;
			} catch (Exception) {
			}
		}
		return result;
	}

	/// <summary>
	/// Reads the text after the first '#' and maps a through d to a category; for example "x#b"
	/// gives "allatok". Any other value, or a URL without '#', gives an empty string.
	/// </summary>
	public virtual string GetVideoFromParam(string url)
	{

		string[] parts = url.Split('#');
		if(parts.Length>1)
		{
			switch (parts[1])
			{


				case "a":
					return "technika";
				case "b":
					return "allatok";
				case "c":
					return "ember";
				case "d":
					return "tortenelem";

			}	
		}
		
		return string.Empty;
	}

	public virtual IEnumerator ScanQR( string url ) {

		RenderSharp.Debug.Log(url);

		// The promo check comes first, then the login path, and only then the bundle lookup.
		if (url.Contains("http://learnportal-hu.example/app3d"))
		{

			ShowPromoVideoPlayer(url);
		}else 		if (url.Contains("/QRLogin/api/login")){
			
			UnityEngine.Debug.Log( "QR-kód Login keke");
		}
		else
		{
			string bundlePath = ExtractBundleIdFromQRUrl( url );
			// This early exit skips the reset at the end, so the flag stays true for the check
			// that is already running.
			if ( !String.IsNullOrEmpty( bundlePath ) && accessCheckRunning ) {
				SetScanEnabled(true);
				yield break;
			}
			if ( !String.IsNullOrEmpty( bundlePath ) && !accessCheckRunning ) {

				accessCheckRunning = true;
				// Waits while app.access fills galvoDexSceneAccessDataQR for this bundle.
				yield return StartCoroutine(app.access.CheckSceneAccesQR(bundlePath));
				if ( app.access.galvoDexSceneAccessDataQR != null && app.access.galvoDexSceneAccessDataQR.valid ) {

					bool access = EvaluateAccessForQR();
					RenderSharp.Debug.Log("Access: " + access.ToString());
	                if (access)
	                {
	                    if (!app.panels.IsPanelActive("QRMain"))
	                    {
	                        app.panels.PanelTransitionByName("QRMain");

	                        yield return StartCoroutine(app.panels.WaitForPanelTransitions());
	                    }
	                    // Cleared before opening, so a later login callback does not scan this URL
	                    // again.
	                    waitingUrl = string.Empty;
	                    RenderSharp.Debug.Log("Hozzáfér");
	                    OpenBundleFromQRUrl(url);
	                }
	                else
	                {
	                    // ScanFail starts without being awaited, so execution moves straight on to
	                    // re-enable scanning and reset the flag.
	                    StartCoroutine(ScanFail(url));
	                }
	            }
	            else
	            {
					StartCoroutine(ScanFail(url));
				}
			}
			else{
				// The three-second wait keeps the coroutine alive, so scanning resumes only after
				// the toast.
				if (isQrAllowedToPop && showQrPop)
				{
					isQrAllowedToPop = false;
					app.utilities.PopToast("book_code_ocr_not_valid", 3);
					yield return new WaitForSeconds(3f);     
					isQrAllowedToPop = true;  
				}
				RenderSharp.Debug.LogError("Nem megfelelő QR kód");
			}
		}
		// Every path reaches this point except the early exit above.
		SetScanEnabled(true);
		accessCheckRunning = false;
	}

	private IEnumerator ScanFail(string url)
	{
		// While authenticating, scanning the same URL twice in a row clears waitingUrl, so that
		// code is not retried after login.
		if (app.manager.galvodexLoginInfo.subscriptionType == SubscriptionType.authenticating)
		{
			if (waitingUrl != url)
			{
				waitingUrl = url;
			}
			else
			{
				waitingUrl = string.Empty;
			}
			callbackAfterLogin = true;
			app.panels.PanelTransitionByName("Login","main_page_scan_qr_login_needed");
		}
		else
		{
			yield return StartCoroutine(app.panels.WaitForPanelTransitions());
		
			app.bookcode.BookCodePanel("main_page_scan_qr_activation_needed");
			app.panels.AddToHistoryStackAsParent("QRMain");
		}
    
	}

	/// <summary>
	/// A valid result grants access unless the reason is session or force; an invalid result always
	/// denies. The access data is then replaced with a new struct so a stale result is not read
	/// again.
	/// </summary>
	private bool EvaluateAccessForQR()
	{
		bool result = false;

		if (app.access.galvoDexSceneAccessDataQR != null)
		{
			if (app.access.galvoDexSceneAccessDataQR.valid)
			{
				if (kUtils.StringsEqual(app.access.galvoDexSceneAccessDataQR.accessReason, "book_licence"))
				{
					result = true;
				}
				else if (kUtils.StringsEqual(app.access.galvoDexSceneAccessDataQR.accessReason, "session")||
					kUtils.StringsEqual(app.access.galvoDexSceneAccessDataQR.accessReason, "force"))
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			else
			{
				if (kUtils.StringsEqual(app.access.galvoDexSceneAccessDataQR.accessReason, "demo_limit_reached")||
					(kUtils.StringsEqual(app.access.galvoDexSceneAccessDataQR.accessReason, "session")&&app.access.galvoDexSceneAccessDataQR.limitRemaining==0))
				{
					result = false;
				}
				else
				{
					result = false;
				}
			}
		}
		else
		{
			result = false;
		}
		
		app.access.galvoDexSceneAccessDataQR = new GalvoDexSceneAccessDataStruct();

		return result;
	}

	public virtual void Restart ()
	{
		SetScanEnabled(true);
	}

	/// <summary>
	/// Builds the player URL from the promo base and the category from GetVideoFromParam, which may
	/// be empty; SetSpecial receives the same category.
	/// </summary>
	public  virtual void ShowPromoVideoPlayer(string url)
	{
		WebviewParameters webviewParameters =
			new WebviewParameters (GetPromoPath2019()+"mozaik3D/service_ng/online/videoPlayer.html?v=2019_app_promo/"+GetVideoFromParam(url), null, false, false, false, true, false);

		app.webviewController.SetSpecial(GetVideoFromParam(url));
		
		app.webview.ShowWebViewOther( webviewParameters );
	}

}
