/*
 * Shows the critical-update dialog. On enable it takes the language from the self-updater, waits
 * briefly, appends a language override to the init strings and initializes the service. Update
 * opens the dialog once the dialog manager is initialized.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using LitJson;

public class RenderPlayerCriticalUpdateAvailable : MonoBehaviour {

	[HideInInspector]
	public string additionalProperties;

	public 							TextAsset 				dbinit;

	private bool 					criticalUpdate;
	private string 					language = "";
	private bool 					showDetails;

	public virtual void OnEnable(){
		language = RenderPlayer.renderPlayer.selfUpdater.GetLanguageID();
		// Set before setup runs, so Update may start the dialog before the language override is
		// added.
		criticalUpdate = true;
		StartCoroutine(ShowCriticalUpdateDialogSetup());
	}
	
	public virtual void OnReady(){
	}
	
	public virtual void Update(){
        if(criticalUpdate && k.windowDialogManager && k.windowDialogManager.initialized)
            StartCoroutine(ShowCriticalUpdateDialogShow());
	}	

	public IEnumerator ShowCriticalUpdateDialogSetup(){
		yield return new WaitForSeconds(0.1f);
		RenderPlayer.renderPlayer.AddDBInitOverrides();

		if(k.dbinitData != null)
			k.dbinitData.additiveDbInitStrings = k.dbinitData.additiveDbInitStrings.Concat(new string[] { "{\"settings\":{\"language\":\"" + language + "\"}}" }).ToArray();

        if (k.service != null) {
            k.service.Initialize();
        }

		// Set again after setup so the dialog is shown once more with the service initialized.
		criticalUpdate = true;
	}
	
	public IEnumerator ShowCriticalUpdateDialogShow(){
		JsonData service = new JsonData();
		// Cleared before the first yield, so each true flag starts only one show coroutine.
		criticalUpdate = false;
		yield return new WaitForSeconds(0.5f);
		service = kData.language.service;
		// Makes sure the key exists before the dialog reads it.
		if(!service["windows"]["criticalUpdateDialog"].ContainsKey("dialogMessage"))
			service["windows"]["criticalUpdateDialog"]["dialogMessage"] = "";
		k.windowDialogManager.ShowCriticalUpdateDialog();
	}

}
