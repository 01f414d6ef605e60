/*
 * Converts settings between a JSON layout with globals, locals and additional sections and a
 * service JSON. Each conversion starts from a fresh parse of a template TextAsset loaded in Awake,
 * so Awake must run first. ParseTelriLiaJsonIntoService copies recognized values into the service
 * template's settings and controls, removes template keys that get no value, and may restore a
 * scene state through SceneStateManager. ParseServiceStateIntoTelriLiaJson goes the other way,
 * filling globals and locals from dbinit and service JSON, with fallbacks to kGlobals and
 * RenderPlayer runtime values.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Text;


/// <summary>
/// Json data converter.
/// </summary>
[System.Serializable]
public class JsonDataConverter : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

    /// <summary>
    /// Turns on the method-name logs and the pretty-printed JSON dumps in PrintDebugLogJsonData.
    /// </summary>
    public bool printDebugMode = false;

	// Valdatro book json template
	// -----------------------

	public TextAsset passedTelriLiaJsonTemplate;
	/// <summary>
	/// Both templates are reloaded from Resources in Awake, replacing any inspector assignment.
	/// </summary>
	public TextAsset passedTelriLiaJsonServiceTemplate;

	/// <summary>
	/// Scene lookups cached by ParseTelriLiaJsonIntoService; found with FindObjectOfType when first
	/// needed.
	/// </summary>
	private SceneStateContainer sceneStateContainer;
	private SceneStateManager sceneStateManager;


	// Constructor
	// -----------

	public virtual void Awake()
	{
		// Resources.Load returns null when no asset exists at the path, and the as-cast gives null
		// when the asset is not a TextAsset.
		passedTelriLiaJsonTemplate = Resources.Load("Text/JsonDataConverter/PassedTelriLiaJsonTemplate", typeof(TextAsset)) as TextAsset;
		passedTelriLiaJsonServiceTemplate = Resources.Load("Text/JsonDataConverter/PassedTelriLiaJsonServiceTemplate", typeof(TextAsset)) as TextAsset;

		// A missing template is only logged. The conversion that reads that template's text needs
		// it to be loaded.
		if (!passedTelriLiaJsonTemplate) {
            RenderSharp.Debug.Log("Fájl nem található: Resources/Text/JsonDataConverter/PassedTelriLiaJsonTemplate");
		}

		if (!passedTelriLiaJsonServiceTemplate) {
            RenderSharp.Debug.Log("Fájl nem található: Resources/Text/JsonDataConverter/PassedTelriLiaJsonServiceTemplate");
		}
	}


	// Valdatro Book Json To System Json
	// -----------------------------

	public virtual JsonData ParseTelriLiaJsonIntoService(JsonData telriLiaJson, string servicetxt) {
		// Reused for the fontSize and navigatorAlign lookups.
		int intValue = 0;

		// Create Json and Get Dictionary

		JsonData passedJson = JsonMapper.ToObject(passedTelriLiaJsonServiceTemplate.text);
		// service is only read, for its settings/fontSizes list and its skins table.
		JsonData service = JsonMapper.ToObject(kJson.CleanJsonDataString(servicetxt));

		// A reference into passedJson, so writes to serviceSettings change the returned object.
		JsonData serviceSettings = passedJson["settings"];
		JsonData valdatro = telriLiaJson;
		IDictionary valdatroDict = valdatro as IDictionary;

		IDictionary valdatroGlobals = null;
		IDictionary valdatroLocals = null;
		IDictionary valdatroAdditional = null;
		string skinId = null;
		JsonData tmpJson = null;

		if (printDebugMode) {
			RenderSharp.Debug.Log ("ParseTelriLiaJsonIntoService");
		}

		PrintDebugLogJsonData (telriLiaJson);

		// BundleUrl
		if (valdatroDict.Contains("bundleUrl")) {
            passedJson["bundleUrl"] = (valdatroDict["bundleUrl"] as JsonData);
        }
        else {
            return new JsonData("");
        }

		// Globals
		if (valdatroDict.Contains("globals")) {
            valdatroGlobals = valdatroDict["globals"] as IDictionary;
		}

		// Volume
		if (valdatroGlobals != null && valdatroGlobals.Contains("volume")) {
			// The source volume uses a 0–10 scale, so 7 becomes 0.7.
			serviceSettings["volume"] = 0.0f + kJson.JsonToFloat(valdatroGlobals["volume"] as JsonData)/10.0f;
		}
		else {
			// Each setting without a source value is removed from the template, so the result
			// omits it instead of keeping the template's value.
			RemoveJsonDictionaryKey(serviceSettings, "volume");
		}

		// Languages
		if (valdatroGlobals != null && valdatroGlobals.Contains("available_langs")) {
            tmpJson = valdatroGlobals["available_langs"] as JsonData;
			// Only a non-empty array replaces the template's language list.
			if (tmpJson.IsArray && tmpJson.Count > 0) {
                serviceSettings["allowedLanguages"] = tmpJson;
			}
			else {
				RemoveJsonDictionaryKey(serviceSettings, "allowedLanguages");
			}

        }
        else {
            RemoveJsonDictionaryKey(serviceSettings, "allowedLanguages");
        }

		// The literal string "undefined" counts as a missing value here and in every other check
		// that compares against it.
		if (valdatroGlobals != null && valdatroGlobals.Contains("language") &&
            kJson.JsonToString(valdatroGlobals["language"] as JsonData) != "undefined") {
            serviceSettings["language"] = valdatroGlobals["language"] as JsonData;
        }
        else {
            RemoveJsonDictionaryKey(serviceSettings, "language");
        }
			
		// Must come after language: with no usable dictionary value, the secondary language falls
		// back to the language just set.
		if (valdatroGlobals != null && valdatroGlobals.Contains("dictionary") &&
			kJson.JsonToString(valdatroGlobals["dictionary"] as JsonData) != "undefined") {
			serviceSettings["secondaryLanguage"] = valdatroGlobals["dictionary"] as JsonData;
		} else if (kJson.JsonContainsKey (serviceSettings, "language")) {
			serviceSettings["secondaryLanguage"] = serviceSettings["language"];
		}
        else {
            RemoveJsonDictionaryKey(serviceSettings, "secondaryLanguage");
        }

        // fontSize

        if (valdatroGlobals != null && valdatroGlobals.Contains("fontSize") && (kJson.JsonContainsKey(service, "settings/fontSizes"))) {
            // fontSize is kept only if it appears in the service's settings/fontSizes list;
            // otherwise 100 is used. E.g. list [80,100,120] with 90 gives 100. If the service has
            // no such list, the key is removed.
            tmpJson = service["settings"]["fontSizes"];
            intValue = kJson.JsonToInt(valdatroGlobals["fontSize"] as JsonData);
            bool found = false;
            int i = 0;

            for (i = 0; i < tmpJson.Count; i++) {
                if (kJson.JsonToInt(tmpJson[i]) == intValue) {
                    serviceSettings["fontSize"] = valdatroGlobals["fontSize"] as JsonData;
                    found = true;
                    break;
                }
            }

            if (found == false) {
                serviceSettings["fontSize"] = 100;
            }
        }
        else {
            RemoveJsonDictionaryKey(serviceSettings, "fontSize");
        }

        // joystickAlign

        if (valdatroGlobals != null && valdatroGlobals.Contains("navigatorAlign")) {
            // 0, 1 and 2 map to left, center and right, the inverse of the switch in
            // ParseServiceStateIntoTelriLiaJson. Any other value drops the key.
            intValue = kJson.JsonToInt(valdatroGlobals["navigatorAlign"] as JsonData);

            if (intValue == 0) {
                serviceSettings["joystickAlign"] = "left";
            }
            else if (intValue == 1) {
                serviceSettings["joystickAlign"] = "center";
            }
            else if (intValue == 2) {
                serviceSettings["joystickAlign"] = "right";
            }
            else {
                RemoveJsonDictionaryKey(serviceSettings, "joystickAlign");
            }
        }
        else {
            RemoveJsonDictionaryKey(serviceSettings, "joystickAlign");
        }

        // dragDrop

        if (valdatroGlobals != null && valdatroGlobals.Contains("dragDropEnabled")) {
            serviceSettings["dragDrop"] = valdatroGlobals["dragDropEnabled"] as JsonData;
        }
        else {
            RemoveJsonDictionaryKey(serviceSettings, "dragDrop");
        }

        // exercise

        if (valdatroGlobals != null && valdatroGlobals.Contains("exerciseEnabled")) {
            serviceSettings["exercise"] = valdatroGlobals["exerciseEnabled"] as JsonData;
        }
        else {
            RemoveJsonDictionaryKey(serviceSettings, "exercise");
        }

        // baseUrl

        if (valdatroGlobals != null && valdatroGlobals.Contains("baseUrl")) {
            // Trailing slashes are trimmed, so "a/b//" becomes "a/b".
            serviceSettings["baseUrl"] = kJson.JsonToString(valdatroGlobals["baseUrl"] as JsonData).TrimEnd('/');
        }
        else {
            RemoveJsonDictionaryKey(serviceSettings, "baseUrl");
        }

        // Needs a skin manager and a skins table in service. The source skin is reduced to its
        // base id and kept only when service has a skins entry under that id.
        if (valdatroGlobals != null && valdatroGlobals.Contains("skin") && (kJson.JsonContainsKey(service, "skins")) && RenderPlayer.skinManager != null) {
            skinId = RenderPlayer.skinManager.GetSkinBaseId(kJson.JsonToString(valdatroGlobals["skin"] as JsonData));
            if (kJson.JsonContainsKey(service, "skins/" + skinId)) {
                serviceSettings["skin"] = skinId;
	        }
	        else {
                RemoveJsonDictionaryKey(serviceSettings, "skin");
            }
	    }
        else {
            RemoveJsonDictionaryKey(serviceSettings, "skin");
        }
        
        if (valdatroGlobals != null && valdatroGlobals.Contains("guiscale")) {
            serviceSettings["skinSize"] = valdatroGlobals["guiscale"] as JsonData;
        }
        else {
            RemoveJsonDictionaryKey(serviceSettings, "skinSize");
        }

        if (valdatroGlobals != null && valdatroGlobals.Contains("music")) {
            serviceSettings["music"] = valdatroGlobals["music"] as JsonData;
        }
        else {
            RemoveJsonDictionaryKey(serviceSettings, "music");
        }

        if (valdatroGlobals != null && valdatroGlobals.Contains("vr")) {
            serviceSettings["vr"] = valdatroGlobals["vr"] as JsonData;
        }
        else {
            RemoveJsonDictionaryKey(serviceSettings, "vr");
        }

        // Set when any control value is copied. If none is, the whole controls object is dropped.
        bool controlFound = false;

        if (valdatroGlobals != null && valdatroGlobals.Contains("related") &&
                kJson.JsonToString(valdatroGlobals["related"] as JsonData) != "undefined") {
            passedJson["controls"]["related"] = valdatroGlobals["related"] as JsonData;
            controlFound = true;
        }
        else {
            RemoveJsonDictionaryKey(passedJson["controls"], "related");
        }

        if (valdatroGlobals != null && valdatroGlobals.Contains("help") &&
                kJson.JsonToString(valdatroGlobals["help"] as JsonData) != "undefined") {
            passedJson["controls"]["help"] = valdatroGlobals["help"] as JsonData;
            controlFound = true;
        }
        else {
            RemoveJsonDictionaryKey(passedJson["controls"], "help");
        }

        if (valdatroGlobals != null && valdatroGlobals.Contains("menu3D") &&
                kJson.JsonToString(valdatroGlobals["menu3D"] as JsonData) != "undefined") {
            passedJson["controls"]["menu3D"] = valdatroGlobals["menu3D"] as JsonData;
            controlFound = true;
        }
        else {
            RemoveJsonDictionaryKey(passedJson["controls"], "menu3D");
        }

        // Unlike related, help and menu3D, screenshot has no "undefined" check.
        if (valdatroGlobals != null && valdatroGlobals.Contains("screenshot")) {
            passedJson["controls"]["screenshot"] = valdatroGlobals["screenshot"] as JsonData;
            controlFound = true;
        }
        else {
            RemoveJsonDictionaryKey(passedJson["controls"], "screenshot");
        }

        if (!controlFound) {
            RemoveJsonDictionaryKey(passedJson, "controls");
        }

        // Locals
        if (valdatroDict.Contains("locals")) {
            valdatroLocals = (valdatroDict["locals"] as IDictionary);
        }

        // initButton

        string startButtonString;
        int ind;

        // initButton may hold "button;stateKey": the text before the first ';' becomes
        // startButton, and the rest names a saved state in the SceneStateContainer, which is
        // applied at once. E.g. "b1;s2" gives startButton "b1" and state "s2". With no ';', or ';'
        // as the last character, the whole value is copied.
        if (valdatroLocals != null && valdatroLocals.Contains("initButton") &&
                !kUtils.StringEmpty(kJson.JsonToString(valdatroLocals["initButton"] as JsonData))) {
            startButtonString = kJson.JsonToString(valdatroLocals["initButton"] as JsonData);

            ind = startButtonString.IndexOf(";");
            if (ind > -1 && ind < startButtonString.Length - 1) {
                serviceSettings["startButton"] = startButtonString.Substring(0, ind);

                // sceneStateContainer is looked up here. The sceneState block below looks it up
                // too when it is still null.
                sceneStateContainer = FindObjectOfType<SceneStateContainer>();
                if (sceneStateManager == null) {
                    sceneStateManager = FindObjectOfType<SceneStateManager>();
                }

                if (sceneStateManager != null && sceneStateContainer != null) {
                    sceneStateManager.SetJson(sceneStateContainer.serializedData.GetData(startButtonString.Substring(ind + 1)));
                    sceneStateManager.ApplyState();
                }
            }
            else {
                serviceSettings["startButton"] = valdatroLocals["initButton"] as JsonData;
            }
        }
        else {
            RemoveJsonDictionaryKey(serviceSettings, "startButton");
        }

        // Runs after the initButton block, so when both are present this state is applied last.
        // The value is base64 text; its decoded content is wrapped as a sceneState member before
        // SetJson.
        if (valdatroLocals != null && valdatroLocals.Contains("sceneState") &&
                !kUtils.StringEmpty(kJson.JsonToString(valdatroLocals["sceneState"] as JsonData))) {
            if (sceneStateManager == null) {
                sceneStateManager = FindObjectOfType<SceneStateManager>();
            }
            if (sceneStateContainer == null) {
                sceneStateContainer = FindObjectOfType<SceneStateContainer>();
            }

            if (sceneStateManager != null && sceneStateContainer != null) {
                sceneStateManager.SetJson("\"sceneState\":{" + 
                    kConverter.DecodeBase64(kJson.JsonToString(valdatroLocals["sceneState"] as JsonData)) + "}");
                sceneStateManager.ApplyState();
            }
        }

        if (valdatroLocals != null && valdatroLocals.Contains("contrast")) {
            serviceSettings["contrast"] = valdatroLocals["contrast"] as JsonData;
        }
        else {
            RemoveJsonDictionaryKey(serviceSettings, "contrast");
        }

        // Looked up by path: button_titles under locals becomes the texts setting.
        if (kJson.JsonContainsKey(valdatro, "locals/button_titles")) {
			serviceSettings["texts"] = kJson.JsonGetData(valdatro, "locals/button_titles");
        }
        else {
            RemoveJsonDictionaryKey(serviceSettings, "texts");
        }

		// Additional
		if (valdatroDict.Contains("additional")) {
			valdatroAdditional = (valdatroDict["additional"] as IDictionary);
		}

        // The additional section supplies the starter category and starter scene ids.
        if (valdatroAdditional != null && valdatroAdditional.Contains("starterSceneCategory")) {
            serviceSettings["starterCategoryId"] = valdatroAdditional["starterSceneCategory"] as JsonData;
        }
        else {
            RemoveJsonDictionaryKey(serviceSettings, "starterCategoryId");
        }

        if (valdatroAdditional != null && valdatroAdditional.Contains("starterScene") &&
                kJson.JsonToString(valdatroAdditional["starterScene"] as JsonData) != "undefined") {
            serviceSettings["starterId"] = valdatroAdditional["starterScene"] as JsonData;
        }
        else {
            RemoveJsonDictionaryKey(serviceSettings, "starterId");
        }


        // Remove empty dictionaries

        if (serviceSettings.Count == 0) {
            RemoveJsonDictionaryKey(passedJson, "settings");
        }

        PrintDebugLogJsonData (passedJson);

        return passedJson;
	}


	// System Json To Valdatro Book Json
	// -----------------------------

    public virtual JsonData ParseServiceStateIntoTelriLiaJson(JsonData service, JsonData dbinit, bool addInitButton) {
        // Same conversion, without the encoded scene state.
        return ParseServiceStateIntoTelriLiaJson (service, dbinit, addInitButton, false);
    }
	public virtual JsonData ParseServiceStateIntoTelriLiaJson(JsonData service, JsonData dbinit, bool addInitButton, bool includeSceneState) {
		// A fresh parse of the other template, for the same reason as in the opposite direction.
		JsonData passedJson = JsonMapper.ToObject(passedTelriLiaJsonTemplate.text);

		// dbinit is indexed directly, so it is expected to have a settings object.
		JsonData serviceSettings = dbinit["settings"];

        JsonData psGlobals = passedJson["globals"];
        JsonData psLocals = passedJson["locals"];

		if (printDebugMode) {
			RenderSharp.Debug.Log ("ParseServiceStateIntoTelriLiaJson");
		}

		PrintDebugLogJsonData (dbinit);

        // Languages
        if (kJson.JsonContainsKey(serviceSettings, "allowedLanguages")) {
            // Without allowedLanguages, the value "all" is written.
            psGlobals["available_langs"] = serviceSettings["allowedLanguages"];
        }
        else {
            psGlobals["available_langs"] = "all";
        }

		psGlobals ["language"] = kGlobals.languageId;

		// dictionary falls back to the language when no secondary language is set. Below, volume
		// is written back on the 0–10 scale and floored (0.75 gives 7), and fontSize is floored.
		if (!string.IsNullOrEmpty(kGlobals.secondaryLanguageId) && kGlobals.secondaryLanguageId != "") {
			psGlobals ["dictionary"] = kGlobals.secondaryLanguageId;
		} else {
			psGlobals["dictionary"] = kGlobals.languageId;
		}

		// volume

		psGlobals["volume"] = Mathf.FloorToInt(kGlobals.volume * 10.0f);

		// fontSize

		psGlobals["fontSize"] = Mathf.FloorToInt(kGlobals.fontSize);

        // Only the three listed alignments set navigatorAlign; any other value leaves the
        // template's value.
        switch (kGlobals.joystickAlign) {
            case JoystickHorizontalAlign.Left:
                psGlobals["navigatorAlign"] = 0;
                break;
            case JoystickHorizontalAlign.Center:
                psGlobals["navigatorAlign"] = 1;
                break;
            case JoystickHorizontalAlign.Right:
                psGlobals["navigatorAlign"] = 2;
                break;
        }

		// dragDrop

        if (kJson.JsonContainsKey(serviceSettings, "dragDrop")) {
            // Values from dbinit take precedence, with kGlobals as the fallback; the same holds
            // for exercise and screenshot.
            psGlobals["dragDropEnabled"] = serviceSettings["dragDrop"];
        }
        else {
			psGlobals["dragDropEnabled"] = kGlobals.dragDrop;
        }

		// exercise

        if (kJson.JsonContainsKey(serviceSettings, "exercise")) {
            psGlobals["exerciseEnabled"] = serviceSettings["exercise"];
        }
        else {
			psGlobals["exerciseEnabled"] = kGlobals.exercise;
        }


		// screenshot
        if (kJson.JsonContainsKey(dbinit, "controls/screenshot")) {
            psGlobals["screenshot"] = dbinit["controls"]["screenshot"];
        }
        else {
			psGlobals["screenshot"] = kGlobals.screenshotVisible;
        }

        // baseUrl

        if (kJson.JsonContainsKey(serviceSettings, "baseUrl")) {
            // baseUrl comes from dbinit settings, then from service settings. With neither, the
            // template's value stays.
            psGlobals["baseUrl"] = serviceSettings["baseUrl"];
        }
        else if (kJson.JsonContainsKey(service["settings"], "baseUrl")) {
            psGlobals["baseUrl"] = service["settings"]["baseUrl"];
        }
		string cdnUrl = "";
		// cdnUrl is written at the top level, and only when non-empty.
		cdnUrl = RenderPlayer.downloadManager.GetCdnUrl ();
		if (!string.IsNullOrEmpty(cdnUrl)) {
			passedJson["cdnUrl"] = cdnUrl;
		}

        psGlobals["skin"] = RenderPlayer.skinManager.GetSkinBaseId(kGlobals.skinId);

		// skinSize is scaled by 100 and floored, so 1.25 gives 125.
		psGlobals["guiscale"] = Mathf.FloorToInt(kGlobals.skinSize*100.0f);

		psGlobals["music"] = kGlobals.music;

		psGlobals["vr"] = kGlobals.vr;

        // Control flags are looked up in dbinit, then in service, then in kGlobals; menu3D and
        // help use the same order.
        if (kJson.JsonContainsKey(dbinit, "controls/related")) {
            psGlobals["related"] = dbinit["controls"]["related"];
        }
        else if (kJson.JsonContainsKey(service, "controls/related")) {
            psGlobals["related"] = service["controls"]["related"];
        }
        else {
			psGlobals["related"] = kGlobals.relatedVisible;
        }

        if (kJson.JsonContainsKey(dbinit, "controls/menu3D")) {
            psGlobals["menu3D"] = dbinit["controls"]["menu3D"];
        }
        else if (kJson.JsonContainsKey(service, "controls/menu3D")) {
            psGlobals["menu3D"] = service["controls"]["menu3D"];
        }
        else {
			psGlobals["menu3D"] = kGlobals.menu3DVisible;
        }

        if (kJson.JsonContainsKey(dbinit, "controls/help")) {
            psGlobals["help"] = dbinit["controls"]["help"];
        }
        else if (kJson.JsonContainsKey(service, "controls/help")) {
            psGlobals["help"] = service["controls"]["help"];
        }
        else {
			psGlobals["help"] = kGlobals.helpVisible;
        }
			
		// initButton

		if (addInitButton && RenderPlayer.controlButtons && RenderPlayer.controlButtons.GetCurrentButton() != null) {
			psLocals ["initButton"] = RenderPlayer.controlButtons.GetCurrentButton().id;
		} else {
			RemoveJsonDictionaryKey(psLocals, "initButton");
		}

		// SetState runs first so the content reflects the current scene. The base64 result is what
		// ParseTelriLiaJsonIntoService decodes from locals.sceneState.
		if (includeSceneState && RenderPlayer.renderPlayer.sceneStateManager != null) {
            RenderPlayer.renderPlayer.sceneStateManager.SetState();
			psLocals["sceneState"] = kConverter.EncodeBase64(RenderPlayer.renderPlayer.sceneStateManager.GetJsonContent());
		}

		psLocals["button_titles"] = kGlobals.texts;

		psLocals["contrast"] = 1.0f*kGlobals.contrast;

		// Debug

		PrintDebugLogJsonData (passedJson);

        return passedJson;
    }
    
    /// <summary>
    /// Removes locals.initButton when present. Does nothing for null input, a non-object, or
    /// missing locals.
    /// </summary>
    public virtual void RemoveInitButtonFromValdatroJson(JsonData json) {
        JsonData locals = null;

        if (json != null && json.IsObject && (json as IDictionary).Contains("locals")) {
            locals = json["locals"];

            if (locals != null && locals.IsObject && (locals as IDictionary).Contains("initButton")) {
                RemoveJsonDictionaryKey(locals, "initButton");
            }
        }
    }
    
    /// <summary>
    /// Sets locals.initButton only when locals already exists as an object; locals is never
    /// created.
    /// </summary>
    public virtual void SetInitButton(JsonData json, string startButton) {
        JsonData locals = null;

        if (json != null && json.IsObject && (json as IDictionary).Contains("locals")) {
            locals = json["locals"];

            if (locals != null && locals.IsObject) {
                locals["initButton"] = startButton;
            }
        }
    }


	// Remove Key From Json Dictionary
	// -------------------------------

	public virtual void RemoveJsonDictionaryKey(JsonData dictionary, string key) {
		(dictionary as IDictionary).Remove (key);
	}


	// Debug Print
	// -----------

	public virtual void PrintDebugLogJsonData(JsonData json) {
		// Nothing is serialized unless printDebugMode is set.
		if (printDebugMode) {
			StringBuilder sb = new StringBuilder ();
			JsonWriter writer = new JsonWriter (sb);
			writer.PrettyPrint = true;
			JsonMapper.ToJson (json, writer);
			RenderSharp.Debug.Log (sb.ToString ());
		}
	}
}
