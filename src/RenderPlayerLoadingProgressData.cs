/*
 * Holds the loader screen's UI references and chooses the category icon shown while a project
 * loads. SetupLogo records the category and project ids, starts fetching the menu logo JSON, and
 * reads the project's entry from whatever JSON is already available. It then picks the first
 * logoData sprite whose category type matches. In edit mode the setupLogo flag runs the same
 * lookup once from the Inspector values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class RenderPlayerLoadingProgressLogoData {
	public Sprite sprite;
	public RenderPlayerMenuSyntheticCategoryType categoryType;
}

[System.Serializable]
[ExecuteInEditMode]
public class RenderPlayerLoadingProgressData : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
	
	public Canvas canvas;
	public Image progressBarImage;
	
	public Image categoryIconImage;
	public RenderPlayerLoadingProgressLogoData[] logoData = new RenderPlayerLoadingProgressLogoData[0];
	
	public kCameraControl cameraControl;
	
	public string mainCategoryId;
	public string subCategoryId;
	public string projectId;
	
	public bool setupLogo;
	
	public SerializableRenderPlayerMenuProjectLogoData serializedData;
	public JsonData menuLogoData;
	public SerializableRenderPlayerMenuCategoryLogoDataStruct menuCategoryLogoData;
	
	public virtual void Awake () {

	}

	public virtual void OnDestroy() {
		// Re-allows all four screen orientations for autorotation when the loader goes away.
		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = true;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
	}
	
	// Update is called once per frame
	public virtual void Update () {
		if (!Application.isPlaying) {
			// Edit-mode trigger: the flag is cleared after one lookup.
			if (setupLogo) {
				SetupLogo(mainCategoryId, subCategoryId, projectId);
				setupLogo = false;
			}
		}
	}

	public virtual void SetupLogo(object[] _params)	{
		if (_params.Length >= 3)
		{
			// The casts assume the first three entries are strings; other types throw
			// InvalidCastException.
			mainCategoryId = (string)_params[0];
			subCategoryId = (string)_params[1];
			projectId = (string)_params[2];
			SetupLogo(mainCategoryId, subCategoryId, projectId);
		}
    else {
      BralaVel.Debug.Log("_params.Length < 3");
    }
	}

	public virtual void SetupLogo(string _mainCategoryId, string _subCategoryId, string _projectId) {
		int i = 0;
		mainCategoryId = _mainCategoryId;
		subCategoryId = _subCategoryId;
		projectId = _projectId;
		// The coroutine runs now up to its first yield. When no JSON is loaded yet, it yields on
		// the download, so the next call still sees the old data or the internal copy it loads;
		// the downloaded JSON replaces that only for later calls.
		StartCoroutine(LoadMenuLogoData());
		SetCategoryTypeFromMenuLogoData(projectId);
		// Category ids from the menu logo data take precedence over the ones passed in when both
		// are non-empty.
		if (menuCategoryLogoData != null && menuCategoryLogoData.mainCategoryId != "" && menuCategoryLogoData.subCategoryId != "") {
			mainCategoryId = menuCategoryLogoData.mainCategoryId;
			subCategoryId = menuCategoryLogoData.subCategoryId;
		}



		if (serializedData) {
			RenderPlayerMenuSyntheticCategoryType categoryType = serializedData.GetCategoryType(mainCategoryId, subCategoryId, projectId);
			// Category type 0 from the JSON counts as unset and leaves the serialized type in
			// force.
			if (menuCategoryLogoData != null  && menuCategoryLogoData.categoryType != 0) {
				categoryType = menuCategoryLogoData.categoryType;
			}
			i = 0;
			// The first entry with the same type wins, and a Custom type also needs a sprite named
			// after the project id. A match without a sprite stops the search and leaves the icon
			// unchanged, as does finding no match.
			for (; i < logoData.Length; i++) {
				if (logoData[i].categoryType == categoryType) {
					if (!(categoryType == RenderPlayerMenuSyntheticCategoryType.Custom)
					    || (categoryType == RenderPlayerMenuSyntheticCategoryType.Custom
					    && logoData[i].sprite != null
					    && logoData[i].sprite.name == projectId
					    )) {

						if (!logoData[i].sprite) {
							break;
						}
						categoryIconImage.sprite = logoData[i].sprite;
						return;
					}
				}
			}
		}
    }
	
	public virtual IEnumerator LoadMenuLogoData() {
		if (menuLogoData == null) {
			string loadUrl = RenderPlayer.renderPlayer.GetBundlePath() + "/service_ng/js/render_player_menu_logo_data.txt";
			DownloadStruct www = RenderPlayer.downloadManager.CreateDownload(loadUrl);
			yield return StartCoroutine(www.WaitForDownload());
			if (string.IsNullOrEmpty(www.error)) {
				ParseMenuLogoData(www.text);
			}
			else {
				Debug.LogError("Menu Logo Data loading error!", this);
			}
		}
	}

	public virtual void ParseMenuLogoData(string menuLogoString) {
		// Clears existing data first, so an empty string or JSON that fails to parse leaves that
		// data cleared rather than stale.
		if (menuLogoData != null) {
			menuLogoData.Clear();
		}
		if (!kUtils.StringEmpty(menuLogoString)) {
			try {
				menuLogoData = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(menuLogoString));
			}
			catch (Exception) {
			}
		}
	}

	public virtual void SetCategoryTypeFromMenuLogoData(string _bundleId) {
		int i = 0;
    // Reset on every call, so fields missing for this bundle keep their defaults rather than
    // another bundle's values.
    menuCategoryLogoData = new SerializableRenderPlayerMenuCategoryLogoDataStruct();
    if (menuLogoData == null) {
      i = 0;
      // Without loaded JSON, falls back to the bundled text whose name matches the menu logo file
      // name without its extension. The loop does not stop early, so the last match wins.
      for (; i < RenderPlayer.renderPlayer.internalDataService.internalFiles.texts.Length; i++) {
        if (kUtils.StringsEqual(RenderPlayer.renderPlayer.internalDataService.internalFiles.texts[i].name, Path.GetFileNameWithoutExtension(kConstants.FILENAME_MENU_LOGO_DATA))) {
          menuLogoData = JsonMapper.ToObject<JsonData>(RenderPlayer.renderPlayer.internalDataService.internalFiles.texts[i].text);
        }
      }
    }
    // Entries are read through keys made of the bundle id, a slash and the field name:
    // categoryType, category or subcategory.
    if (kJson.JsonContainsKey(menuLogoData, _bundleId)) {
      if (kJson.JsonContainsKey(menuLogoData, _bundleId + "/categoryType")) {
        string _categoryString = kJson.JsonToString(kJson.JsonGetData(menuLogoData, _bundleId + "/categoryType"));
        menuCategoryLogoData.categoryType = RenderPlayerMenuSyntheticCategoryData.GetType(_categoryString);
      }
      if (kJson.JsonContainsKey(menuLogoData, _bundleId + "/category")) {
        menuCategoryLogoData.mainCategoryId = kJson.JsonToString(kJson.JsonGetData(menuLogoData, _bundleId + "/category"));

      }
      if (kJson.JsonContainsKey(menuLogoData, _bundleId + "/subcategory")) {
        menuCategoryLogoData.subCategoryId = kJson.JsonToString(kJson.JsonGetData(menuLogoData, _bundleId + "/subcategory"));
      }
    }
	}
}
