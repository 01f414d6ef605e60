/*
 * Shows a localized load-failure dialog. ShowError stores the error id and language and activates
 * the object. OnEnable then starts the setup coroutine, which waits, loads a blank scene, appends
 * a language override to the init strings and initializes the service. Update sees the pending
 * flag once the dialog manager is initialized and starts ShowLoadFailedDialogShow. That coroutine
 * builds the message in the language data and opens either the proxy window or the failure dialog.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;

[System.Serializable]
public class RenderPlayerBundleLoadFailed : MonoBehaviour {

	[HideInInspector]
	public string additionalProperties;
	public string 				errorId;
	public string 				errorMessage;
	public TextAsset 			dbinit;
	public string 				blankAssetSceneName = "BlankAssetScene";

	private bool 				showLoadFailedDialog;
	private bool 				showDetails;
	private string 				language = "en";
	private WindowProxySettings windowProxy;

	public virtual void OnEnable(){
		if(windowProxy == null)
			windowProxy = FindObjectOfType<WindowProxySettings>();
		if(!showLoadFailedDialog)
			StartCoroutine(ShowLoadFailedDialogSetup());
	}
	
	public virtual void Update(){
		// ShowLoadFailedDialogShow clears the flag before its first yield, so each setup leads to
		// one show coroutine.
		if(showLoadFailedDialog && k.windowDialogManager && k.windowDialogManager.initialized)
			StartCoroutine(ShowLoadFailedDialogShow());
	}

	public virtual void ShowDetails(bool _enabled){
		showDetails = _enabled;
		// Rebuilds and reshows the message so the details line appears or disappears.
		StartCoroutine(ShowLoadFailedDialogShow());
	}

	public virtual void ToggleDetails(){
		showDetails = !showDetails;
		StartCoroutine(ShowLoadFailedDialogShow());
	}

	public virtual IEnumerator ShowLoadFailedDialogSetup(){
		yield return new WaitForSeconds(0.5f);
		// Set before the scene load, so Update may start showing as soon as the dialog manager
		// reports it is initialized.
		showLoadFailedDialog = true;
		SceneManager.LoadScene(blankAssetSceneName);
		yield return new WaitForSeconds(0.1f);
		RenderPlayer.renderPlayer.AddDBInitOverrides();
		if(k.dbinitData != null)
			k.dbinitData.additiveDbInitStrings = k.dbinitData.additiveDbInitStrings.Concat(new string[] { "{\"settings\":{\"language\":\""+ language + "\"}}" }).ToArray();
		if(k.service != null)
			k.service.Initialize();
	}

	public virtual IEnumerator ShowLoadFailedDialogShow(){
		JsonData service = new JsonData();
		showLoadFailedDialog = false;
		yield return new WaitForSeconds(0.5f);
		service = kData.language.service;
		// Makes sure the key exists before the message is written into it.
		if(!service["windows"]["loadFailedDialog"].ContainsKey("dialogMessage"))
			service["windows"]["loadFailedDialog"]["dialogMessage"] = "";
		if(string.IsNullOrEmpty(errorId))
			errorId = "errorUnknown";

		RenderSharp.Debug.Log("ShowLoadFailedDialogShow - errorId: " + errorId);

		// Opens the proxy settings window when proxy authentication is needed and a window was
		// found, or when a proxy is in use and the error is "errorNotFound".
		if((kUtils.StringsEqual(errorId, "errorProxyAuthenticationRequired") && windowProxy != null) ||
		  (RenderPlayer.downloadManager.useProxy && kUtils.StringsEqual(errorId, "errorNotFound"))) {
			windowProxy.Show();
		} else {
			// The message is the plugin text for errorId, with "\n" and errorMessage appended only
			// when details are on and the message is not blank.
			service["windows"]["loadFailedDialog"]["dialogMessage"] = service["pluginMessages"][errorId]+(!string.IsNullOrEmpty(errorMessage.Trim()) && showDetails ? "\n"+errorMessage : "");
			k.windowDialogManager.ShowLoadFailedDialog();
		}
	}

	public virtual void RemoveJsonDictionaryKey(JsonData dictionary, string key){
		dictionary.Remove(key);
	}

	public virtual void SetErrorMessage(string _errorMessage){
		errorMessage = _errorMessage;
	}

	public virtual void ShowError(string errorId){
		language = "en";
		this.errorId = errorId;		
		gameObject.SetActive(true);
	}

	public virtual void ShowError(string errorId, string lang){	
		// An empty language falls back to "en".
		language = kUtils.StringEmpty(lang) ? "en" : lang;
		this.errorId = errorId;
		gameObject.SetActive(true);
	}
}
