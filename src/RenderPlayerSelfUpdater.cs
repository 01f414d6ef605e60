/*
 * Checks a remote JSON version file and offers or forces an update. InitSelfUpdateWithBaseUrl does
 * nothing more once the static updateChecked is set; otherwise it starts
 * CheckUpdateForOtherPlatforms. That method reads the "Android" section, sets hasUpdate,
 * hasCriticalVersion and the static updaterURL, then loads a blocking update scene or shows the
 * optional dialog, and DownloadUpdateOnOtherPlatforms opens updaterURL. A separate path,
 * CheckForUpdates, compares latest and minimum versions, downloads an updater executable into the
 * data folder and runs it silently when no other instance of this process is found.
 */
using System;
using System.Linq;
using System.Collections;

using UnityEngine;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;

using LitJson;
using Debug = RenderSharp.Debug;

[System.Serializable]
public class RenderPlayerSelfUpdater : MonoBehaviour {

    [HideInInspector] public string additionalProperties;

    /// <summary>
    /// Appended to baseURL to form the version file URL.
    /// </summary>
    private string VERSION_FILE_SUBPATH = "/elnono3D/service_ng/install/update/version.txt";
    /// <summary>
    /// Starts with a slash because it is appended directly to Application.dataPath.
    /// </summary>
    private string UPDATER_FILE_NAME = "/updater.exe";

    private string baseURL = "";

    /// <summary>
    /// Set by CheckForUpdates for a non-critical update; OnReady checks it to start the download
    /// later.
    /// </summary>
    private bool hasNewVersion = false;

    public bool hasUpdate;
    public bool hasCriticalVersion;
    /// <summary>
    /// Static, so the value survives the LoadLevel into an update scene that follows it being set.
    /// </summary>
    public static string updaterURL = "";
    public static string languageID = "";

	/// <summary>
	/// Parsed version file used by every ReadVersionFileValue lookup; null until a check has
	/// downloaded and parsed it.
	/// </summary>
	JsonData versionObject;

    /// <summary>
    /// Checked by InitSelfUpdateWithBaseUrl; only CheckForUpdates sets it, at the end of its run
    /// whatever the result.
    /// </summary>
    public static bool updateChecked;


    public RenderPlayerUpdateAvailable  commonUpdateDialog;
    public RenderPlayerCriticalUpdateAvailable criticalUpdateDialog;
	

	public string GetLanguageID (){
		return languageID;
	}

	public virtual void InitSelfUpdateWithBaseUrl(string recievedBaseUrl) {
        // The optional dialog is hidden on every call, even when the check is skipped.
        commonUpdateDialog.gameObject.SetActive(false);
        if(!updateChecked){
		baseURL = recievedBaseUrl;

        Debug.Log("Updater: Looking for version file (" + baseURL + VERSION_FILE_SUBPATH + ")");

        if (IsUpdateEnabled() && !string.IsNullOrEmpty(baseURL)) {
			StartCoroutine(CheckUpdateForOtherPlatforms());
        } else {
            Debug.Log("Updater: Disabled. (disable.selfupdate)");
        }
        }
    }

    public virtual bool IsUpdateEnabled() {
        return true;
        
    }

    public virtual bool IsBetaTestingEnabled() {
        return false;
    }

    /// <summary>
    /// An update applies only when latest_version is above the build number and the build number is
    /// at least minimum_version. With latest 120 and minimum 100, build 110 updates but build 95
    /// does not. A critical update stores the download page URL and switches to the update scene; a
    /// non-critical one starts downloading the updater at once.
    /// </summary>
    public virtual IEnumerator CheckForUpdates() {
		DownloadStruct www = RenderPlayer.downloadManager.CreateDownload(baseURL + VERSION_FILE_SUBPATH);
		www.SetReadOnly(true);

		yield return StartCoroutine(www.WaitForDownload());

        if (string.IsNullOrEmpty(www.error)) {
            versionObject = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(www.text));
             
            if (kJson.JsonToInt(ReadVersionFileValue("latest_version")) > kConverter.StringToInt(RenderPlayer.renderPlayer.buildNumber) && kConverter.StringToInt(RenderPlayer.renderPlayer.buildNumber) >= kJson.JsonToInt(ReadVersionFileValue("minimum_version"))) {
				
				IsBetaTestingEnabled();
				hasCriticalVersion = System.Convert.ToBoolean(ReadVersionFileValue("GalvoDex", "Windows_updater", "critical").ToString());

				hasNewVersion = true;
				if (hasCriticalVersion) {					
					updaterURL = ReadVersionFileValue("GalvoDex", "Windows_updater", "download_page_url").ToString();
					Application.LoadLevel("UpdateScene");
				} else {

					StartCoroutine(DownloadUpdate());
				}
            } else {
                Debug.Log("Updater: No update available for this version.");
            }
        } else {
            Debug.Log("Updater: Error during the download (" + www.error + ")");
        }
        
        updateChecked = true;
	}

	/// <summary>
	/// Any latest_version in the "Android" section above the build number counts as an update;
	/// there is no minimum check. The critical value then chooses between the mobile update scene
	/// and the optional dialog. Neither happens after a download error or when no update is found.
	/// </summary>
	public IEnumerator CheckUpdateForOtherPlatforms(){
		DownloadStruct www = RenderPlayer.downloadManager.CreateDownload (baseURL + VERSION_FILE_SUBPATH);
		www.SetReadOnly (true);

		yield return StartCoroutine (www.WaitForDownload ());

		if (string.IsNullOrEmpty (www.error)) {
			versionObject = JsonMapper.ToObject<JsonData> (kJson.CleanJsonDataString (www.text));			
			if(versionObject != null){
				if(kJson.JsonToInt(ReadVersionFileValue("GalvoDex", "Android", "latest_version")) > kConverter.StringToInt(RenderPlayer.renderPlayer.buildNumber)){					
					hasUpdate = true;
				}
							
				if(hasUpdate){
					hasCriticalVersion = System.Convert.ToBoolean(ReadVersionFileValue("GalvoDex", "Android", "critical").ToString());
					updaterURL = ReadVersionFileValue("GalvoDex", "Android", "updater_url").ToString();
				}
				else{
					Debug.Log ("Updater: No update available for this version.");
				}
			}

            // Stored in the static field, which outlives the scene load below; GetLanguageID reads
            // it.
            languageID= RenderPlayer.renderPlayer.GetLanguageID();

            if (hasCriticalVersion && hasUpdate){
				Application.LoadLevel("UpdateScene_Mobile");
			}
			else if (!hasCriticalVersion && hasUpdate){
				commonUpdateDialog.gameObject.SetActive (true);
			}
		}
	}

    public virtual IEnumerator DownloadUpdate() {
        // Prefers the version-specific key updater_url_<versionNumber> and falls back to
        // updater_url. The value is relative and gets baseURL in front. The downloaded bytes
        // replace any existing updater file before DoUpdate runs.
        string updateURL = kJson.JsonToString(ReadVersionFileValue("updater_url_" + RenderPlayer.renderPlayer.versionNumber));

        if (string.IsNullOrEmpty(updateURL)) {
            updateURL = kJson.JsonToString(ReadVersionFileValue("updater_url")); //default URL
        }

        updateURL = baseURL + updateURL;

		DownloadStruct www = RenderPlayer.downloadManager.CreateDownload(updateURL);
		www.SetReadOnly(true);

		yield return StartCoroutine(www.WaitForDownload());

        Debug.Log("Updater: Downloading from: " + updateURL);

        if (string.IsNullOrEmpty(www.error)) {
            if (File.Exists(Application.dataPath + UPDATER_FILE_NAME)) {
                File.Delete(Application.dataPath + UPDATER_FILE_NAME);
            }

            File.WriteAllBytes(Application.dataPath + UPDATER_FILE_NAME, www.bytes);
            Debug.Log("Updater: Download completed.");

            DoUpdate(Application.dataPath + UPDATER_FILE_NAME);
        } else {
            Debug.Log("Updater: Error (" + www.error + ")");
        }
    }

	public void DownloadUpdateOnOtherPlatforms(){

		Application.OpenURL (updaterURL);

	}

    public virtual void DoUpdate(string updateFile) {
        Debug.Log("Updater: Install update.");

        // The updater runs with the /S argument only when IsItSafeToOverride finds no other
        // instance.
        if (IsItSafeToOverride()) {
			Process.Start(new ProcessStartInfo() { FileName = Application.dataPath + "/updater.exe", Arguments = "/S" });
        }
    }

    public virtual bool IsItSafeToOverride() {
        // Counts other running processes with this process's name, leaving itself out by Id; any
        // match returns false. A process that cannot be inspected throws on HasExited and is
        // skipped, so it never blocks the update.
        Process thisProc = Process.GetCurrentProcess();

        string pname = thisProc.ProcessName;
        Process[] prcs = Process.GetProcesses();

        int n = 0;

        foreach (Process p in prcs) {
            try {
                if (p != null && !p.HasExited && p.ProcessName == pname && p.Id != thisProc.Id) {
                    n++;
                }
            } catch (InvalidOperationException) { //execptional result of process.HasExited in case the process can not be opened
            }
        }

        if (n > 0) {
            Debug.Log("Updater: Multiple Player instances detected, update skipped. ");
            return false;
        }

        return true;
    }

    public virtual JsonData ReadVersionFileValue(string key) {
        return ReadVersionFileValue(key, true);
    }

	public virtual JsonData ReadVersionFileValue(string key, bool useBeta) {
        // The section path comes from playerMode's name split on '_': the first part is the mode
        // and the second part plus "_updater" is the platform, with "_beta" added when useBeta and
        // beta testing are both on. A mode named A_B reads A/B_updater/key. The name needs at
        // least one underscore.
        string[] sceneMain = RenderPlayer.renderPlayer.playerMode.ToString().Split("_"[0]);
        sceneMain[1] = sceneMain[1] + "_updater";

        if (useBeta && IsBetaTestingEnabled()) {
            sceneMain[1] = sceneMain[1] + "_beta";
        }

        return ReadVersionFileValue(sceneMain[0], sceneMain[1], key);
    }

	public virtual JsonData ReadVersionFileValue(string mode, string platform, string key) {
		// Looks up the slash-joined path in versionObject and returns null when the path is
		// absent.
		if (kJson.JsonContainsKey(versionObject, mode + "/" + platform + "/" + key)) {
			return kJson.JsonGetData(versionObject, mode + "/" + platform + "/" + key);
		}

        return null;
    }

    public virtual void OnReady() {
        // Starts the deferred download only when CheckForUpdates found a non-critical update.
        if (hasNewVersion) {
            StartCoroutine(DownloadUpdate());
        }
    }
}
