/*
 * Keeps a list of asset bundles marked for offline use and stores it in PlayerPrefs as one JSON
 * object per line, keeping it in step with Unity's asset-bundle Caching. Adding or removing an
 * entry rewrites the stored list at once. Loading rebuilds the array only from lines whose bundle
 * version is still cached, saves the filtered list back and deletes icon JPGs that no main-bundle
 * entry claims. A line that cannot be read empties both the whole cache and the list. Clearing can
 * also be deferred: one call sets a flag that a later call uses up.
 */
using UnityEngine;
using System.IO;
using System.Linq;
using System.Text;
using LitJson;
using System;
using Debug = RenderSharp.Debug;

[System.Serializable]
[ExecuteInEditMode]
public class RenderPlayerOfflineBundleManager : MonoBehaviour {

    [HideInInspector] public string additionalProperties;

    /// <summary>
    /// bundleID works as a unique key here, because AddToOfflineSet replaces an existing match
    /// instead of appending a duplicate.
    /// </summary>
    public RenderPlayerOfflineBundleStruct[] offlineList = new RenderPlayerOfflineBundleStruct[0];

	/// <summary>
	/// PlayerPrefs key for the newline-separated JSON entries; SaveOfflineBundleList deletes the
	/// key instead of storing an empty string when the list is empty.
	/// </summary>
	private string OFFLINE_BUNDLE_LIST = "RENDERPLAYER_OFFLINE_BUNDLE_LIST";
    /// <summary>
    /// Appended to the local drive-mode path; files inside are named after the texture, and
    /// RemoveUnCached3DIcons maps those names back to bundle IDs.
    /// </summary>
    private string BUNDLE_IMAGE_DIRECTORY = "/3DIcons";

    [Space(10f)]
    public string testJsonParse = "";
    /// <summary>
    /// When set, LoadOfflineBundleList logs the raw stored string before parsing it.
    /// </summary>
    public bool logOfflineList = false;

    /// <summary>
    /// Set by ClearOfflineBundlesOnNextAction and consumed once by
    /// DoClearOfflineBundlesOnNextAction.
    /// </summary>
    private bool clearOfflineBundlesOnNextAction = false;

    public virtual void Awake() {
        // Registers this instance in the static RenderPlayer.offlineBundleManager so other code
        // can reach it; with ExecuteInEditMode this also runs in the editor.
        RenderPlayer.offlineBundleManager = this;
    }

	// Oflline bundle manager function-ok

	public virtual void AddToOfflineSet(string mainCategory, string subCategory, string bundleID, RenderPlayerBundleVersionData bundleInfo, bool mainBundle) {
		// An existing entry with the same ID is replaced where it stands, keeping its position;
		// otherwise the new entry goes at the end. Every call saves the whole list and then
		// refreshes the cache timestamps of menu bundles.
		int i = 0;
        bool found = false;

        for (i = 0; i < offlineList.Length; i++) {
            if (offlineList[i].bundleID == bundleID) {
                offlineList[i] = new RenderPlayerOfflineBundleStruct(mainCategory, subCategory, bundleID, bundleInfo, mainBundle); ;
                found = true;
                break;
            }
        }

        if (!found) {
            offlineList = offlineList.Concat(new RenderPlayerOfflineBundleStruct[] { new RenderPlayerOfflineBundleStruct(mainCategory, subCategory, bundleID, bundleInfo, mainBundle) }).ToArray();
        }

		SaveOfflineBundleList();

        MarkAsUsedMenu3DKeepInCache();
    }

	public virtual void RemoveFromOfflineSet(string bundle, bool clearRelated) {
		// Builds a new array holding only the entries to keep. With clearRelated, the entry named
		// bundle + "_LangText" and every entry starting with bundle + "_LangNarr_" are dropped
		// too: removing "X" also removes "X_LangText" and "X_LangNarr_en", but not "X_other". Only
		// the list and its stored copy change; Caching is not touched.
		int i = 0;
		RenderPlayerOfflineBundleStruct[] newOfflineBundleList = new RenderPlayerOfflineBundleStruct[0];

		for (i = 0; i < offlineList.Length; i++) {
			if (offlineList[i].bundleID != bundle) {
                if (!clearRelated || offlineList[i].bundleID != bundle + "_LangText") {
                    if (!clearRelated || !offlineList[i].bundleID.StartsWith(bundle + "_LangNarr_")) {
                        newOfflineBundleList = newOfflineBundleList.Concat(new RenderPlayerOfflineBundleStruct[] { offlineList[i] }).ToArray();
                        
                    }
                }
			}
		}

		offlineList = newOfflineBundleList;
		
		SaveOfflineBundleList();
    }

    /// <summary>
    /// Writes the texture as a JPG named after texture.name, creating the folder first if needed.
    /// An existing file is never overwritten, so a new texture with the same name keeps the old
    /// image.
    /// </summary>
    public virtual void Save3DIconImageJPG(Texture2D texture) {
        string path = RenderPlayer.renderPlayer.GetLocalDriveModePath() + BUNDLE_IMAGE_DIRECTORY;
        string filePath = path + "/" + texture.name + ".jpg";

        if (!Directory.Exists(path)) {
            Directory.CreateDirectory(path);
        }

        if (texture && !File.Exists(filePath)) {
            File.WriteAllBytes(filePath, texture.EncodeToJPG());
        }
    }

    /// <summary>
    /// Each entry is serialized with LitJson on its own line, and LoadOfflineBundleList depends on
    /// that one-object-per-line format when it splits. An empty list deletes the key, so HasKey is
    /// false on the next load.
    /// </summary>
    public virtual void SaveOfflineBundleList() {
		int i = 0;

		if (offlineList.Length > 0) {
			StringBuilder newOfflineList = new StringBuilder();
            
            for (i = 0; i < offlineList.Length; i++) {
                newOfflineList.AppendLine(JsonMapper.ToJson(offlineList[i]));
            }

            PlayerPrefs.SetString(OFFLINE_BUNDLE_LIST, newOfflineList.ToString());
        } else {
			PlayerPrefs.DeleteKey(OFFLINE_BUNDLE_LIST);
		}
	}

    /// <summary>
    /// Deletes every JPG in the icon folder whose derived name matches no main-bundle entry. The
    /// name is the text after the last '/', with ".jpg", "_220" and "_110" removed, so
    /// "ABC_220.jpg" and "ABC_110.jpg" both belong to main bundle "ABC". Entries whose mainBundle
    /// is false never protect an icon.
    /// </summary>
    private void RemoveUnCached3DIcons() {
        bool found = false;
        int i = 0;
        int j = 0;
        string path = RenderPlayer.renderPlayer.GetLocalDriveModePath() + BUNDLE_IMAGE_DIRECTORY;
        string[] files = null;
        string tmpFileName = null;

        if (Directory.Exists(path)) {
            files = Directory.GetFiles(path + "/", "*.jpg");

            for (i = 0; i < files.Length; i++) {
                // Each file counts as an orphan until a matching main bundle is found.
                found = true;

                tmpFileName = files[i].Substring(files[i].LastIndexOf('/') + 1).Replace(".jpg", "").Replace("_220", "").Replace("_110", "");

                for (j = 0; j < offlineList.Length; j++) {
                    if (offlineList[j].mainBundle && offlineList[j].bundleID == tmpFileName) {
                        found = false;
                        break;
                    }
                }

                if (found) {
                    File.Delete(files[i]);
                }
            }
        }
    }

	/// <summary>
	/// Replaces the in-memory list with the stored entries whose bundle ID plus platform extension
	/// is still cached at the recorded version, so bundles evicted from Caching drop out. Empty
	/// lines are skipped. A non-empty line that fails IsParseable, or whose deserialization throws,
	/// calls ClearOfflineBundles and stops reading. Afterwards the filtered list is written back
	/// and orphaned icons are removed. Nothing happens when the key is absent.
	/// </summary>
	public virtual void LoadOfflineBundleList() {
        int i = 0;

        if (PlayerPrefs.HasKey(OFFLINE_BUNDLE_LIST)) {

            if (logOfflineList) {
                Debug.Log(PlayerPrefs.GetString(OFFLINE_BUNDLE_LIST));
            }

            // Carriage returns are stripped so that \n and \r\n endings split the same way; the
            // trailing newline from AppendLine leaves a final empty element, which the loop skips.
            string[] tmpOfflineBundles = PlayerPrefs.GetString(OFFLINE_BUNDLE_LIST).Replace("\r", "").Split(char.Parse("\n"));

            if (tmpOfflineBundles.Length > 0) {
                offlineList = new RenderPlayerOfflineBundleStruct[0];

                for (i = 0; i < tmpOfflineBundles.Length; i++) {

                    if (!string.IsNullOrEmpty(tmpOfflineBundles[i]) && RenderPlayerOfflineBundleStruct.IsParseable(tmpOfflineBundles[i])) {
                        try {
                            RenderPlayerOfflineBundleStruct tmpOfflineBundle = JsonMapper.ToObject<RenderPlayerOfflineBundleStruct>(tmpOfflineBundles[i]);

                            if (Caching.IsVersionCached(tmpOfflineBundle.bundleID + RenderPlayer.renderPlayer.GetPlatformExt(), tmpOfflineBundle.bundleInfo.version)) {
                                offlineList = offlineList.Concat(new RenderPlayerOfflineBundleStruct[] { tmpOfflineBundle }).ToArray();
                            }
                        } catch (Exception) {
                            ClearOfflineBundles();
                            break;
                        }
                    } else {
                        if (!kUtils.StringEmpty(tmpOfflineBundles[i])) {
                            ClearOfflineBundles();
                            break;
                        }

                    }
                }
            }

            SaveOfflineBundleList();

            RemoveUnCached3DIcons();
        }
	}

    /// <summary>
    /// Linear search on the exact bundle ID; returns null when no entry matches, so callers must
    /// check the result.
    /// </summary>
    public virtual RenderPlayerOfflineBundleStruct GetOfflineBundleStruct(string bundle) {
        foreach (RenderPlayerOfflineBundleStruct offlineBundle in offlineList) {
            if (offlineBundle.bundleID == bundle) {
                return offlineBundle;
            }
        }

        return null;
    }

	/// <summary>
	/// Empties Unity's entire asset-bundle cache, including bundles not on the list, and logs the
	/// result through WriteLog. It then empties and saves the list, which deletes the stored key.
	/// </summary>
	public virtual void ClearOfflineBundles() {
        Debug.Log("ClearOfflineBundles");

        if (Caching.ClearCache()) {
			RenderPlayer.renderPlayer.WriteLog("Sikerült üríteni a cache-t.");
		} else {
			RenderPlayer.renderPlayer.WriteLog("Nem sikerült üríteni a cache-t, vagy már üres volt!!");
		}

		offlineList = new RenderPlayerOfflineBundleStruct[0];
		SaveOfflineBundleList();
	}

    /// <summary>
    /// Only sets a flag; the cache is cleared when DoClearOfflineBundlesOnNextAction is next
    /// called.
    /// </summary>
    public virtual void ClearOfflineBundlesOnNextAction() {
        clearOfflineBundlesOnNextAction = true;
    }

    public virtual void DoClearOfflineBundlesOnNextAction() {
        if (clearOfflineBundlesOnNextAction) {
            // The flag is reset before clearing, so one request clears at most once.
            clearOfflineBundlesOnNextAction = false;
            ClearOfflineBundles();
        }
    }

    /// <summary>
    /// Touches the cache entry of each listed bundle whose ID starts with the menu project ID. This
    /// refreshes its last-used time, which Caching uses when deciding what to evict.
    /// </summary>
    public virtual void MarkAsUsedMenu3DKeepInCache() {
        int i = 0;

        for (i = 0; i < offlineList.Length; i++) {
            if (offlineList[i].bundleID.StartsWith(RenderPlayer.renderPlayer.menu3DProjectID)) {
                Caching.MarkAsUsed(offlineList[i].bundleID + RenderPlayer.renderPlayer.GetPlatformExt(), offlineList[i].bundleInfo.version);
            }
        }
    }
    
}
