/*
 * Loads the translation JSON for the active language into a flat list of id/value pairs, falling
 * back to the default language, and pushes those values into the text items under this object.
 * InitLanguage and the three change routines all go through SetLanguage. SetLanguage runs GetJSON
 * to pick and parse the service text, SetLanguageItems to rebuild languageItems, and
 * SetLanguageElements to write the texts and flip alignment for right-to-left languages.
 * GetLanguageItem answers later lookups from the same list. The supported-language list from the
 * internal service file drives the right-to-left flag and the language picker, and
 * app.manager.languageId is the shared state these steps read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Debug = RenderSharp.Debug;

[System.Serializable]

public class GalvoDexAppLang : MonoBehaviour
{
    /// <summary>
    /// Set while a change routine is between its start and SetLanguage finishing; a change request
    /// that arrives while it is set is ignored.
    /// </summary>
    private bool changingLanguage;

    /// <summary>
    /// Raw JSON text of the active language. It is kept as text so the lookups can do a cheap
    /// substring test before indexing the parsed json.
    /// </summary>
    private string service;
    /// <summary>
    /// Raw JSON text of the default language, used as the fallback source. It is re-parsed on every
    /// fallback lookup.
    /// </summary>
    private string serviceDefault;
    /// <summary>
    /// Parsed form of service, rebuilt by GetJSON on each language change.
    /// </summary>
    private JsonData json;

    /// <summary>
    /// True when the active language's supportedLanguages entry says right-to-left. Lookups and
    /// SetLanguageElements use it to convert text.
    /// </summary>
    public bool isRTL;
    /// <summary>
    /// Tracks which alignment SetLayout last applied, so the alignment is flipped only when the
    /// direction actually changes.
    /// </summary>
    public bool isRTLLayoutActive;
    public GameObject[] keepRTLAlways;
    /// <summary>
    /// Becomes true only at the end of InitLanguage. SetLanguage checks it to skip text rescaling
    /// on the first load.
    /// </summary>
    public bool initialized;

    /// <summary>
    /// Rebuilt from empty by SetLanguageItems on every language change. All lookups scan it in
    /// order and take the first match.
    /// </summary>
    private LanguageItem[] languageItems = new LanguageItem[0];

    /// <summary>
    /// Keys read from the "valdatroApp" section of the service JSON. A key listed twice, such as
    /// no_search_result, adds two entries with the same value, and lookups stop at the first of
    /// them.
    /// </summary>
    private string[] languageItemsArray = new string[] { "adv_guest_title", "adv_guest_desc", "adv_guest_bottom", "adv_user_title", "adv_user_desc", "adv_user_bottom", "adv_premium_title", "adv_premium_desc", "adv_premium_bottom", "adv_scene_number_premium", "adv_scene_number_user", "adv_free_number", "loading_error", "loading_error_general", "loading_reload", "load_more_big", "no_search_result" , "header_title",
    "search_placeholder", "login_placeholder", "password_placeholder", "login_stay_logged_in", "login_button_text" , "login_error", "create_account", "reload" , "ALLText", "NEWText", "FAVText", "FOLText", "KEMText", "BIOText", "MATText", "FIZText", "TCHText", "TORText", "VIZText", "RECText",
    "register_username_placeholder", "register_email_placeholder", "register_email_confirm_placeholder", "register_password_placeholder", "register_password_info", "register_password_confirm_placeholder", "register_country_placeholder", "register_city_placeholder", "register_institution_placeholder", "register_neccesary", "register_create" , "register_error"  ,
    "register_error_panel" , "registration_necessary" , "register_country_pick", "sandwich_login", "sandwich_register", "sandwich_premium", "sandwich_app_tittle", "sandwich_publisher", "sandwich_subscribe", "sandwich_rate", "sandwich_about" , "sandwich_elnono", "sandwich_settings", "sandwich_exit", "sandwich_go_back"  ,
    "about_app_title", "about_publisher", "about_rights_reserved", "about_version", "about_legal", "about_eula", "about_send_feedback", "about_go_back", "about_contact", "container_free_reset_big", "container_free_reset_list", "profile_logout", "profile_buy_premium", "profile_profile", "profile_username", "profile_email",
    "profile_country", "profile_account", "profile_account_type", "profile_account_type" , "details_extras_free", "details_extras_animation", "details_extras_narration", "details_extras_animnarr"  , "details_extras_vr", "details_extras_walk", "details_extras_exercises", "details_favorite", "details_share", "details_similiar", "details_all_category" ,
    "options_app_title", "options_app_publisher", "options_delete_favorites" , "options_delete_recent" , "options_stay_logged" , "options_watch_premium" , "options_restrict_data" , "options_language" , "options_go_back" , "options_go_back_sub" , "quit_title" , "quit_question" , "quit_yes" , "quit_no" , "register_star" ,
    "no_search_result" , "suggested_category" , "rate_title" , "rate_desc" , "rate_positive" , "rate_neutral" , "rate_negative" , "login_toast" , "login_no_fill" , "logout" , "register_success" , "register_failure" , "register_try_again" , "register_error_email" , "register_error_pass"  , "search_results" ,
    "profile_premium" , "profile_free" , "favorite_deleted" , "recent_deleted" , "language_english" , "language_hungarian" , "language_go_back" , "feedback_message_placeholder" , "feedback_email_placeholder" , "feedback_send_button" , "feedback_header" , "feedback_success" , "feedback_fail" , "feedback_error_email_empty" ,
    "feedback_error_email_format" , "feedback_error_message_empty" , "share_promo_galvodex" , "share_promo_website" , "share_promo_text" , "share_new_scenes" , "share_new_month" , "options_energy" , "options_energy_enabled" , "options_energy_disabled" , "recent_empty" , "favorites_empty" , "SUGText" , "options_choose_server" ,
    "options_server_pick" , "options_us_server" , "options_eu_server" , "options_zh_server" , "options_cl_server" , "options_nl_server" , "sandwich_share" , "register_prepanel_age" , "register_prepanel_under16" , "register_prepanel_over16" , "register_read_privacy" , "register_button_info" , "register_profiling_title" ,
    "register_profiling_description" , "register_newsletter" , "register_password_not_valid" , "register_name_placeholder" , "options_delete_user_data" , "options_delete_user_data_pop" , "transfer_data_yes" , "transfer_data_no" , "transfer_data_question" , "transfer_data_title" , "transfer_data_finished_popup" , "net_yes" , "net_question" , "register_country_pick"  , "sandwich_qr" , "qr_title", "qr_expired", "message_function_unavailable", "options_cache_size", "register_online", "registration_form_error_fullname", "message_no_internet_start",
    "subscribe_success", "subscripe_fail","options_cache_megabyte", "registration_prepanel_under_16", "general_login_required", "login_error_email_unconfirmed", "login_forgotten_password", "login_forgotten_password_success", "login_forgotten_password_error" , "login_forgotten_password_description", "login_forgotten_password_failure_description",
    "premium_warning", "offline_warning", "offline_download_category", "offline_download_category_empty", "offline_download", "offline_download_success", "offline_delete", "offline_delete_success", "offline_expired", "offline_not_available", "ios_limit_reached_dialog", "ios_free_open", "ios_register_new_account", "register_password_confirm_doesnt_match",
    "register_username_invalid", "critical_update_title", "critical_update_desc", "critical_update_yes", "critical_update_no", "common_update_title", "common_update_desc", "common_update_yes", "common_update_no"
    };

    [UnityEngine.HideInInspector]
    public string additionalProperties;

    public SupportedLanguageStruct[] supportedLanguages = new SupportedLanguageStruct[0];

    public string[] notUsedIds = new string[0];

    private GalvoDexAppController appController;

    /// <summary>
    /// Fills supportedLanguages as soon as the object wakes, so the list exists before InitLanguage
    /// or GetJSON reads it.
    /// </summary>
    public virtual void Awake()
    {
        appController = GetComponent<GalvoDexAppController>();

        // The internal service file is cleaned by kJson.CleanJsonDataString before LitJson parses
        // it. The same read is repeated in SetLanguagePicker.
        JsonData _service = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(FindObjectOfType<InternalData>().internalFiles.service.text));
        supportedLanguages = GetSupportedLanguages(_service);
    }

    /// <summary>
    /// First-load entry point. The loading flag is cleared and initialized is set only after both
    /// the texts and the picker are built.
    /// </summary>
    public virtual IEnumerator InitLanguage()
    {
        yield return StartCoroutine(SetLanguage());
        yield return StartCoroutine(SetLanguagePicker());
        app.manager.SetLoading(false, "InitLang");
        initialized = true;
    }

    /// <summary>
    /// Selects the service text for app.manager.languageId, records the default language's text,
    /// parses the choice and sets isRTL. All of the work is synchronous, and the routine then
    /// yields one frame.
    /// </summary>
    private IEnumerator GetJSON()
    {
        InternalFileStruct internalFiles = RenderPlayer.renderPlayer.internalDataService.internalFiles;
        // Cleared so that text left over from an earlier language cannot stand in when the new id
        // has no file.
        service = null;

        for (int i = 0; i < internalFiles.languages.Length; i++)
        {
            // The id is normalised to uppercase before the compare, because the language file ids
            // are compared to it as-is.
            app.manager.languageId = LanguageData.GetUppercaseLanguageId(app.manager.languageId);

            if (internalFiles.languages[i].id == app.manager.languageId)
            {
                Debug.Log("<color=#00FF00>" + internalFiles.languages[i].id + "</color>");
                service = internalFiles.languages[i].service.text;
            }

            // The default is matched in the same pass. If several entries match, the last one wins
            // for both service and serviceDefault.
            if (internalFiles.languages[i].id == app.manager.defaultLanguageId)
            {
                Debug.Log("<color=#FF0000>" + internalFiles.languages[i].id + "</color>");
                serviceDefault = internalFiles.languages[i].service.text;
            }
        }

        // If no file matched the requested id, the default file is used and languageId is
        // rewritten to the default id, so later steps see the language actually loaded.
        if (string.IsNullOrEmpty(service))
        {
            service = serviceDefault;
            app.manager.languageId = app.manager.defaultLanguageId;
        }

        json = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(service));

        // The first entry whose id matches decides isRTL. If no entry matches, isRTL ends false.
        // With an empty supportedLanguages the loop does not run and isRTL keeps its previous
        // value.
        foreach (var item in supportedLanguages)
        {
            if (item.id == app.manager.languageId && item.textDirection == TextDirection.RightToLeft)
            {
                isRTL = true;
                break;
            }
            else if (item.id == app.manager.languageId && item.textDirection != TextDirection.RightToLeft)
            {
                isRTL = false;
                break;
            }
            else
            {
                isRTL = false;
            }
        }

        yield return 0;
    }

    /// <summary>
    /// Resolves a "valdatroApp" key. It tries the active language first, then the default language.
    /// When the default file is empty or lacks the id, the result is "Missing text!".
    /// </summary>
    private string GetStringFromJSON(string id)
    {
        string s = null;

        // Substring test on the raw JSON text. A hit only means the id appears somewhere in the
        // file; the indexer can still throw, and that is swallowed, leaving s null.
        if (service.Contains(id))
        {
            try
            {
                s = kJson.JsonToString(json["valdatroApp"][id]);
            }
            catch (Exception)
            {
            }
        }
        // An empty string from the active language also counts as a miss, so the default language
        // fills blank translations too.
        if (string.IsNullOrEmpty(s))
        {
            if (!string.IsNullOrEmpty(serviceDefault) && serviceDefault.Contains(id))
            {
                try
                {
                    // The default text is parsed again on each call rather than cached. If the
                    // lookup throws here, s stays null rather than becoming "Missing text!".
                    s = kJson.JsonToString(JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(serviceDefault))["valdatroApp"][id]);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // This branch runs only when the default is empty or lacks the id. Under that
                // condition the test inside CheckIdInDefaultService also fails, so the result here
                // is "Missing text!".
                s = CheckIdInDefaultService(id);
            }
        }

        return s;
    }

    /// <summary>
    /// Same active-then-default chain as GetStringFromJSON, but reads json["windows"][parent][id].
    /// It has no "Missing text!" stage, so it returns null when both files miss.
    /// </summary>
    private string GetStringFromJSONWithParent(string id, string parent)
    {
        string s = null;

        if (service.Contains(id))
        {
            try
            {

                s = kJson.JsonToString(json["windows"][parent][id]);
            }
            catch (Exception)
            {
                Debug.Log("catch");

            }
        }
        else
        {
            Debug.Log("Nincs benne");
        }

        // Also runs when the active language had the key but its value was empty.
        if (string.IsNullOrEmpty(s) && serviceDefault.Contains(id))
        {
            try
            {
                s = kJson.JsonToString(JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(serviceDefault))["windows"][parent][id]);
            }
            catch (Exception)
            {
                Debug.Log("catch");

            }
        }


        return s;
    }

    /// <summary>
    /// Variant of the lookup chain that reads json[parent][id] directly under the root.
    /// SetLanguageItems uses it for the "pluginMessages" and "cnl" sections.
    /// </summary>
    private string GetStringFromJSONRoot(string id, string parent)
    {
        string s = null;

        if (service.Contains(id))
        {
            try
            {
                s = kJson.JsonToString(json[parent][id]);
            }
            catch (Exception)
            {
                Debug.Log("catch");

            }
        }

        if (string.IsNullOrEmpty(s) && serviceDefault.Contains(id))
        {
            try
            {
                s = kJson.JsonToString(JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(serviceDefault))[parent][id]);
            }
            catch (Exception)
            {
                Debug.Log("catch");

            }
        }


        return s;
    }

    /// <summary>
    /// Builds one SupportedLanguageStruct per key of the "supportedLanguages" object, with the key
    /// as the language id. If that section is missing, it returns a single left-to-right fallback
    /// entry with id "hu".
    /// </summary>
    SupportedLanguageStruct[] GetSupportedLanguages(JsonData _service)
    {
        SupportedLanguageStruct[] _supportedLanguages = null;

        if (_service != null && kJson.JsonContainsKey(_service, "supportedLanguages"))
        {
            _supportedLanguages = new SupportedLanguageStruct[] { };

            // LitJson lets an object node be enumerated as key/value pairs. Each value must carry
            // caption, captionHu, latin, arNum, order and textDir for the entry to be built.
            foreach (KeyValuePair<string, JsonData> supportedLanguage in _service["supportedLanguages"])
            {
                try
                {
                    string id = supportedLanguage.Key;
                    JsonData supportedLanguageData = supportedLanguage.Value;

                    SupportedLanguageStruct supportedLanguageStruct = new SupportedLanguageStruct();

                    supportedLanguageStruct.id = LanguageData.GetUppercaseLanguageId(kJson.JsonToString(id));
                    supportedLanguageStruct.caption = kJson.JsonToString(supportedLanguageData["caption"]);
                    supportedLanguageStruct.captionHu = kJson.JsonToString(supportedLanguageData["captionHu"]);
                    supportedLanguageStruct.isLatin = kJson.JsonToBoolean(supportedLanguageData["latin"]);
                    supportedLanguageStruct.arabNum = kJson.JsonToBoolean(supportedLanguageData["arNum"]);
                    supportedLanguageStruct.order = kJson.JsonToInt(supportedLanguageData["order"]);
                    // Any textDir value other than "rtl" (trimmed, case-insensitive) maps to
                    // LeftToRight.
                    supportedLanguageStruct.textDirection = TextDirectionToEnumApp(kJson.JsonToString(supportedLanguageData["textDir"]));

                    // Right-to-left captions are converted here once, so the picker can display
                    // caption without converting it again.
                    if (supportedLanguageStruct.textDirection == TextDirection.RightToLeft)
                    {
                        supportedLanguageStruct.caption = kConverter.TextToRTL(supportedLanguageStruct.caption);
                        _supportedLanguages = _supportedLanguages.Concat(new SupportedLanguageStruct[] { supportedLanguageStruct }).ToArray();
                    }
                    else
                    {
                        _supportedLanguages = _supportedLanguages.Concat(new SupportedLanguageStruct[] { supportedLanguageStruct } ).ToArray();
                    }
                }
                catch (Exception e)
                {
                    // An entry that throws while reading a field is logged and skipped; the other
                    // entries are still added.
                    Debug.Log("<color=#FF00ff>" + e + "</color>");
                }
            }
        }
        else
        {
            // Fallback when the service JSON is null or has no supportedLanguages key.
            SupportedLanguageStruct supportedLanguageStruct = new SupportedLanguageStruct();
            supportedLanguageStruct.id = "hu";
            supportedLanguageStruct.caption = "Magyar";
            supportedLanguageStruct.captionHu = "Magyar";
            supportedLanguageStruct.isLatin = true;
            supportedLanguageStruct.arabNum = false;
            supportedLanguageStruct.order = 0;
            supportedLanguageStruct.textDirection = TextDirection.LeftToRight;

            _supportedLanguages = new SupportedLanguageStruct[] { supportedLanguageStruct };
        }

        return _supportedLanguages;
    }

    /// <summary>
    /// Example: " RTL " trims and lowercases to "rtl" and gives RightToLeft. "ltr", an empty string
    /// or any other value gives LeftToRight.
    /// </summary>
    private TextDirection TextDirectionToEnumApp(string directionString)
    {
        TextDirection dir = TextDirection.LeftToRight;

        directionString.Trim().ToLower();

        if (directionString.Trim().ToLower() == "ltr")
            dir = TextDirection.LeftToRight;

        if (directionString.Trim().ToLower() == "rtl")
            dir = TextDirection.RightToLeft;

        return dir;
    }

    /// <summary>
    /// Returns true when app.manager.appSupportedLanguages holds an id whose uppercase form equals
    /// _id. The given _id is compared without normalising, and an empty list gives false.
    /// </summary>
    private bool IsAppSupportLanguage(string _id)
    {
        int j = 0;
        bool vissza = false;

        while (j < app.manager.appSupportedLanguages.Length)
        {
            if (LanguageData.GetUppercaseLanguageId(app.manager.appSupportedLanguages[j].id) == _id)
            {
                vissza = true;
                break;
            }
            else
            {
                vissza = false;
            }

            j++;
        }

        return vissza;
    }

    /// <summary>
    /// Returns the stored translation for id, or id itself when nothing matches. In right-to-left
    /// mode the result is converted with TextToRTL, and that includes the id fallback.
    /// </summary>
    public virtual string GetLanguageItem(string id)
    {
        string retVal = id;

        for (int i = 0; i < languageItems.Length; i++)
        {
            if (languageItems[i].translationId == id)
            {
                retVal = languageItems[i].translationValue;
                break;
            }
        }

        // The conversion runs on every call, so callers must pass the result straight to display
        // and not back into this method.
        if (isRTL && !string.IsNullOrEmpty(retVal))
            retVal = kConverter.TextToRTL(retVal);

        return retVal;
    }

    public virtual string GetLanguageItem(string _id, Text _field)
    {
        return GetLanguageItem(_id, _field, true);
    }

    /// <summary>
    /// Looks up a translation, optionally substitutes one token and, when fit is true, shapes the
    /// text for _field. Returns the raw _id when no translation matches.
    /// </summary>
    public virtual string GetLanguageItem(string _id, Text _field, bool fit)
    {
        string retVal = _id;
        string id = _id;
        string[] regexReplace = new string[] { };

        // An id with '&' must have at least three parts. Example: "adv_free_number&{n}&5" looks up
        // "adv_free_number" and replaces "{n}" with "5" in its translation. Parts after the third
        // are ignored.
        if (retVal.Contains("&"))
        {
            string[] parts = retVal.Split("&"[0]);
            retVal = parts[0];
            regexReplace = regexReplace.Concat(new string[] { parts[1] }).ToArray();
            regexReplace = regexReplace.Concat(new string[] { parts[2] }).ToArray();
        }

        for (int i = 0; i < languageItems.Length; i++)
        {
            if (languageItems[i].translationId == retVal)
            {
                id = languageItems[i].translationValue;
                break;
            }
        }

        // After the loop, id still equals _id only when no entry matched, and that case is logged.
        if(_id == id)
        {
            UnityEngine.Debug.Log("Missing translation for: " + _id);
        }

        var font = m3DStatic.GetDefaultStyle(_field);

        // The replacement runs on the translated text, or on the raw _id when the translation is
        // missing.
        if (regexReplace.Length > 1)
            id = id.Replace(regexReplace[0], regexReplace[1]);

        // Right-to-left text is converted to fit the field's current rect width and default style.
        // Left-to-right text goes through FitTextToRectWithSize.
        if (fit && !string.IsNullOrEmpty(id))
        {
            if (isRTL)
            {
                id = kConverter.TextToRTL(id, _field.rectTransform.rect.width, font, false, false, true, _field.gameObject, false);
            }
            else
            {
                // The field is loaded with the unfitted text before fitting. The fitted string is
                // returned for the caller to assign.
                _field.text = id;
                id = m3DStatic.FitTextToRectWithSize(id, _field);
            }
        }

        return id;
    }

    /// <summary>
    /// Builds the language picker once. The holder must have no children yet, so later calls only
    /// yield.
    /// </summary>
    public virtual IEnumerator SetLanguagePicker()
    {
        GameObject picker = m3DStatic.FindObject(gameObject, "Language Picker Holder");

        // The supported list is rebuilt from the internal service file before the items are
        // created.
        if (supportedLanguages != null && picker.transform.childCount == 0)
        {
            JsonData _service = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(FindObjectOfType<InternalData>().internalFiles.service.text));
            supportedLanguages = GetSupportedLanguages(_service);

            for (int i = 0; i < supportedLanguages.Length; i++)
            {
                if (IsAppSupportLanguage(supportedLanguages[i].id))
                {
                    // Only languages that both the service file and
                    // app.manager.appSupportedLanguages list get an item. The prefab path is a
                    // fixed name and does not depend on the language.
                    if (Resources.Load("Prefabs/Picker/language_%id%", typeof(GameObject)))
                    {
                        GameObject clone = Instantiate(Resources.Load("Prefabs/Picker/language_%id%", typeof(GameObject))) as GameObject;
                        GalvoDexAppLanguagePickerItem item = clone.GetComponent<GalvoDexAppLanguagePickerItem>();

                        item.text.text = supportedLanguages[i].caption;

                        // The flag texture is optional. Without Sprites/LanguageFlags/flag_<id>
                        // the item keeps the prefab's sprite.
                        Texture2D objTexture = (Texture2D)Resources.Load("Sprites/LanguageFlags/flag_" + supportedLanguages[i].id, typeof(Texture2D));

                        if (objTexture != null)
                        {
                            item.flagImage.sprite = Sprite.Create(objTexture, new Rect(0, 0, objTexture.width, objTexture.height), new Vector2(0.5f, 0.5f));
                        }

                        // The prefab name's "%id%" becomes the uppercase id, for example
                        // "language_EN". ChangeLanguageRoutine finds the current item by that
                        // name.
                        clone.name = clone.name.Replace("%id%", LanguageData.GetUppercaseLanguageId(supportedLanguages[i].id));
                        clone.name = clone.name.Replace("(Clone)", "");
                        clone.transform.SetParent(picker.transform, false);

                        item.id = LanguageData.GetUppercaseLanguageId(supportedLanguages[i].id);

                        if (item.text.text == "")
                            Destroy(clone);

                        // Only the item for the active language starts highlighted.
                        if (item.id == app.manager.languageId)
                            item.ActivateUI();
                        else
                            item.DeactivateUI();
                    }
                }
            }
        }

        yield return 0;
    }

    /// <summary>
    /// Re-highlights the picker items to match app.manager.languageId without rebuilding them.
    /// </summary>
    public virtual void SetLanguagePickerElements()
    {
        GameObject picker = m3DStatic.FindObject(gameObject, "Language Picker Holder");

        GalvoDexAppLanguagePickerItem[] elements = GetElements(picker);

        foreach (GalvoDexAppLanguagePickerItem element in elements)
        {
            if (element.id != app.manager.languageId)
            {
                element.DeactivateUI();
            }
            else
            {
                element.ActivateUI();
            }
        }
    }

    /// <summary>
    /// Collects every GalvoDexAppLanguagePickerItem under parent, inactive ones included, in
    /// hierarchy order.
    /// </summary>
    GalvoDexAppLanguagePickerItem[] GetElements(GameObject parent)
    {
        GalvoDexAppLanguagePickerItem[] objs = new GalvoDexAppLanguagePickerItem[] { };
        Transform[] ts = parent.GetComponentsInChildren<Transform>(true);

        foreach (Transform t in ts)
        {
            if (t.gameObject.GetComponent<GalvoDexAppLanguagePickerItem>())
            {
                objs = objs.Concat(new GalvoDexAppLanguagePickerItem[] { t.gameObject.GetComponent<GalvoDexAppLanguagePickerItem>() }).ToArray();
            }
        }

        return objs;
    }

    /// <summary>
    /// Fire-and-forget wrapper for UI callbacks; the coroutine runs on this component.
    /// </summary>
    public virtual void ChangeLanguage(string id)
    {
        StartCoroutine(ChangeLanguageRoutine(id));
    }

    /// <summary>
    /// Full user-driven change: it shows the loading panel, stores the choice in prefs, reloads the
    /// texts and then downloads the language-specific elements. It does nothing if a change is
    /// running or the id is already active.
    /// </summary>
    public virtual IEnumerator ChangeLanguageRoutine(string id)
    {
        if (!changingLanguage && (id != app.manager.languageId))
        {
            StartCoroutine(app.loading.SetBackgroundImmediate(true));
            app.manager.SetLoading("ChangeLanguage");

            // The panel is awaited before the texts change, so the switch happens behind it.
            yield return StartCoroutine(app.loading.WaitForLoadingPanel());

            app.header.ScrollToTop();
            changingLanguage = true;

            // Finds the old item by its "language_<ID>" name before languageId is overwritten.
            if (GameObject.Find("language_" + app.manager.languageId))
                GameObject.Find("language_" + app.manager.languageId).GetComponent<GalvoDexAppLanguagePickerItem>().DeactivateUI();

            // The new id is stored in the current user's prefs. For a non-guest user it is also
            // stored in the guest prefs.
            UserData userData = app.prefs.GetData();
            userData.language = id;
            app.prefs.SetData(userData);

            if (userData.username != "guest")   // user's language has to be set on guest too logged as guest 
            {
                UserData guestData = app.prefs.GetData("guest");
                guestData.language = id;
                app.prefs.SetData(guestData);
            }

            // htmlURL is built from the id picked, not from the languageId still active.
            app.manager.htmlURL = FindObjectOfType<RenderPlayer>().galvoDexOpenUrlLangTemplate.Replace("LANGUAGETEMPLATE", LanguageData.GetUppercaseLanguageId(id));
            // languageId must be set before SetLanguage, because GetJSON reads it to choose the
            // file.
            app.manager.languageId = id;
            yield return StartCoroutine(SetLanguage());

            // Runs after the texts are rebuilt and before changingLanguage is cleared.
            yield return StartCoroutine(app.model.DownloadOnlyLanguageElements());

            changingLanguage = false;

            // The no-search-results text is refreshed on its own through app.om and
            // GetLanguageItem, after the general text refresh.
            if (app.om.GetObject("NoSearchResults") != null && app.om.GetObject("NoSearchResults").transform.Find("text_Text") != null)
            {
                Text txt = app.om.GetObject("NoSearchResults").transform.Find("text_Text").gameObject.GetComponent<Text>();
                txt.text = app.language.GetLanguageItem("no_search_result", txt);
            }
        }

        // Runs whether or not the change happened.
        app.manager.SetLoading(false, "ChangeLanguage");
        yield return 0;
    }

    /// <summary>
    /// Applies a language taken from stored user data. It does not write prefs and does not wait
    /// for the loading panel.
    /// </summary>
    public virtual IEnumerator ChangeLanguageFromUserData(string id)
    {
        if (!changingLanguage && (id != app.manager.languageId))
        {
            app.manager.SetLoading("ChangeLanguage");

            app.header.ScrollToTop();
            changingLanguage = true;

            app.manager.htmlURL = FindObjectOfType<RenderPlayer>().galvoDexOpenUrlLangTemplate.Replace("LANGUAGETEMPLATE", LanguageData.GetUppercaseLanguageId(id));
            app.manager.languageId = id;
            yield return StartCoroutine(SetLanguage());

            // The page reload is started but not awaited, so changingLanguage is cleared while the
            // reload may still be running.
            StartCoroutine(app.manager.ReloadPage());

            changingLanguage = false;
        }

        app.manager.SetLoading(false, "ChangeLanguage");

        yield return 0;
    }

    /// <summary>
    /// Same as ChangeLanguageFromUserData, except that it awaits DownloadOnlyLanguageElements
    /// instead of reloading the page.
    /// </summary>
    public virtual IEnumerator ChangeLanguageFromUserDataWithoutReload(string id)
    {
        if (!changingLanguage && (id != app.manager.languageId))
        {
            app.manager.SetLoading("ChangeLanguage");
            Debug.Log("SR");

            changingLanguage = true;

            app.manager.htmlURL = FindObjectOfType<RenderPlayer>().galvoDexOpenUrlLangTemplate.Replace("LANGUAGETEMPLATE", LanguageData.GetUppercaseLanguageId(id));
            app.manager.languageId = id;
            yield return StartCoroutine(SetLanguage());
            yield return StartCoroutine(app.model.DownloadOnlyLanguageElements());

            changingLanguage = false;
        }

        app.manager.SetLoading(false, "ChangeLanguage");

        yield return 0;
    }

    /// <summary>
    /// Order matters: the file must be chosen and parsed before the items are read, and the items
    /// must exist before SetLanguageElements in SetLanguageItems writes any text.
    /// </summary>
    IEnumerator SetLanguage()
    {
        yield return StartCoroutine(GetJSON());
        yield return StartCoroutine(SetLanguageItems());

        // Rescaling is skipped on the first load, because initialized is set only after
        // InitLanguage completes.
        if (initialized)
            TabletMain.RescaleTextsOnLanguageChange();

        app.login.RefreshProfileText();
    }

    /// <summary>
    /// Rebuilds languageItems from scratch for the current json, then applies the new values to the
    /// scene texts.
    /// </summary>
    IEnumerator SetLanguageItems()
    {
        // Emptied first, so ids from the previous language cannot survive a change.
        languageItems = new LanguageItem[] { };

        foreach(string key in languageItemsArray)
        {
            AddToLanguageItems(key);
        }

        // The keys below live outside the "valdatroApp" section. They are read from "windows" or
        // from root sections and stored under app-side ids.
        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("details_extras_game",
            GetStringFromJSONWithParent("title", "game"))}).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("dialog_session_free_title",
            GetStringFromJSONWithParent("titleMessage", "galvodexOpenPremiumContentDialog")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("dialog_session_free_dialog",
            GetStringFromJSONWithParent("dialogMessage", "galvodexOpenPremiumContentDialog")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("dialog_session_free_yes",
            GetStringFromJSONWithParent("yesButton", "galvodexOpenPremiumContentDialog")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("dialog_session_free_no",
            GetStringFromJSONWithParent("noButton", "galvodexOpenPremiumContentDialog")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("dialog_registration_title",
            GetStringFromJSONWithParent("titleMessage", "galvodexRegisterNewAccountDialog")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("dialog_registration_dialog",
            GetStringFromJSONWithParent("dialogMessage", "galvodexRegisterNewAccountDialog")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("dialog_registration_yes",
            GetStringFromJSONWithParent("yesButton", "galvodexRegisterNewAccountDialog")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("dialog_registration_no",
            GetStringFromJSONWithParent("noButton", "galvodexRegisterNewAccountDialog")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("dialog_limit_title",
            GetStringFromJSONWithParent("titleMessage", "galvodexFreeLimitReachedDialog")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("dialog_limit_dialog",
            GetStringFromJSONWithParent("dialogMessage", "galvodexFreeLimitReachedDialog")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("dialog_limit_yes",
            GetStringFromJSONWithParent("yesButton", "galvodexFreeLimitReachedDialog")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("warning",
            GetStringFromJSONWithParent("titleMessage", "narrationLoadingDialog")) }).ToArray();

        // Read from the root "pluginMessages" section and stored under the app id
        // no_internet_connection.
        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("no_internet_connection",
            GetStringFromJSONRoot("errorHostNotFound", "pluginMessages")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("ok",
            GetStringFromJSONWithParent("yesButton", "proxySettings")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("net_no",
            GetStringFromJSONWithParent("noButton", "proxySettings")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("main_page_enter_book_code",
            GetStringFromJSONRoot("main_page_enter_book_code", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("cnl_app_title",
            GetStringFromJSONRoot("cnl_app_title", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("main_page_or",
            GetStringFromJSONRoot("main_page_or", "cnl")) }).ToArray();

        // book_page_or reuses the cnl main_page_or value, so both ids show the same text.
        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("book_page_or",
            GetStringFromJSONRoot("main_page_or", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("header_title_first",
            GetStringFromJSONRoot("header_title_first", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("header_title_second",
            GetStringFromJSONRoot("header_title_second", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("main_page_scan_qr",
            GetStringFromJSONRoot("main_page_scan_qr", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("book_code_connect",
            GetStringFromJSONRoot("book_code_connect", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("book_code_help",
            GetStringFromJSONRoot("book_code_help", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("book_code_description",
            GetStringFromJSONRoot("book_code_description", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("book_code_title",
            GetStringFromJSONRoot("book_code_title", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("book_code_error_empty",
            GetStringFromJSONRoot("book_code_error_empty", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("book_code_error_general",
            GetStringFromJSONRoot("book_code_error_general", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("book_code_error_notexists",
            GetStringFromJSONRoot("book_code_error_notexists", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("book_code_error_outdated",
            GetStringFromJSONRoot("book_code_error_outdated", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("book_code_error_notbook",
            GetStringFromJSONRoot("book_code_error_notbook", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("book_code_error_accepted_again",
            GetStringFromJSONRoot("book_code_error_accepted_again", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("book_code_error_used",
            GetStringFromJSONRoot("book_code_error_used", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("book_code_success",
            GetStringFromJSONRoot("book_code_success", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("book_code_login_needed",
            GetStringFromJSONRoot("book_code_login_needed", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("main_page_scan_qr_activation_needed",
            GetStringFromJSONRoot("main_page_scan_qr_activation_needed", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("main_page_scan_qr_login_needed",
            GetStringFromJSONRoot("main_page_scan_qr_login_needed", "cnl")) }).ToArray();

        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem("book_code_ocr_not_valid",
            GetStringFromJSONRoot("book_code_ocr_not_valid", "cnl")) }).ToArray();

        // The scene texts are written only after every entry, including these section entries, is
        // in the list.
        yield return StartCoroutine(SetLanguageElements());
    }

    /// <summary>
    /// Appends one "valdatroApp" entry. Concat and ToArray copy the whole array on each call.
    /// </summary>
    private void AddToLanguageItems(string s)
    {
        languageItems = languageItems.Concat(new LanguageItem[] { new LanguageItem(s, GetStringFromJSON(s)) }).ToArray();
    }

    /// <summary>
    /// Writes translations into every GalvoDexAppTextItem under this object, inactive ones
    /// included. It then hands the items to app.texts for sizing and flips the alignment if the
    /// direction changed.
    /// </summary>
    public virtual IEnumerator SetLanguageElements()
    {
        GalvoDexAppTextItem[] objs = gameObject.GetComponentsInChildren<GalvoDexAppTextItem>(true);

        for (int i = 0; i < objs.Length; i++)
        {
            // A text item with no translation id uses its GameObject name as the key.
            if (string.IsNullOrEmpty(objs[i].element.translationID))
            {
                objs[i].element.translationID = objs[i].gameObject.name;
            }

            // A text item with no field uses the Text component on the same object.
            if (objs[i].element.field == null)
            {
                objs[i].element.field = objs[i].gameObject.GetComponent<Text>();
            }

            // GetTranslation returns an empty string for a missing id, unlike GetLanguageItem,
            // which returns the id.
            objs[i].element.value = GetTranslation(objs[i].element.translationID);

            // Right-to-left text is converted to fit the field's width and written straight into
            // the field. The left-to-right path leaves the field to app.texts.
            if (isRTL)
            {
                var font = m3DStatic.GetDefaultStyle(objs[i].element.field);
                objs[i].element.field.text = kConverter.TextToRTL(GetTranslation(objs[i].element.translationID), objs[i].element.field.rectTransform.rect.width, font, false, false, true, objs[i].element.field.gameObject);
                app.texts.AddToText(objs[i].element);
            }
            else
            {
                objs[i].element.value = GetTranslation(objs[i].element.translationID);
                app.texts.AddToText(objs[i].element);
            }
        }

        // Left-to-right items go through ProcessTexts, while right-to-left items get only group
        // sizing, because their text is already shaped.
        if (!isRTL)
        {
            app.texts.ProcessTexts();
        }
        else
        {
            app.texts.SetGroupSizes(true, true);
        }

        // Alignment changes only when isRTL and the current layout disagree, so repeated calls in
        // the same direction do nothing here.
        if (isRTL && !isRTLLayoutActive)
        {
            SetLayout(true);
        }

        else if (!isRTL && isRTLLayoutActive)
        {
            SetLayout(false);
        }

        app.utilities.SetVersion();
        yield return 0;
    }

    /// <summary>
    /// Linear scan for the first matching entry. Returns string.Empty when none matches.
    /// </summary>
    private string GetTranslation(string translationID)
    {
        foreach (LanguageItem item in languageItems)
        {
            if (item.translationId == translationID)
            {
                return item.translationValue;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Mirrors horizontal alignment of every Text under this object, inactive ones included.
    /// Example: UpperLeft becomes UpperRight for right-to-left, and UpperRight returns to UpperLeft
    /// for left-to-right.
    /// </summary>
    public virtual void SetLayout(bool _isRTL)
    {
        TextAnchor alignment = TextAnchor.UpperLeft;
        Text[] txts = FindAllText(gameObject);

        if (_isRTL)
        {
            foreach (var item in txts)
            {
                // Only the left-anchored cases are mapped; centred and right-anchored alignments
                // are kept.
                alignment = item.alignment;

                if (alignment == TextAnchor.LowerLeft)
                    alignment = TextAnchor.LowerRight;
                else if (alignment == TextAnchor.MiddleLeft)
                    alignment = TextAnchor.MiddleRight;
                else if (alignment == TextAnchor.UpperLeft)
                    alignment = TextAnchor.UpperRight;

                item.alignment = alignment;
            }

            isRTLLayoutActive = true;
        }
        else
        {
            foreach (var item in txts)
            {
                // Texts carrying GalvoDexAppTextRightAlignedDummy keep right alignment even in
                // LTR layout.
                var forceRighAlignment = item.gameObject.GetComponent<GalvoDexAppTextRightAlignedDummy>();

                alignment = item.alignment;

                // Text marked with GalvoDexAppTextRightAlignedDummy is skipped, so it stays
                // right-aligned after a return to left-to-right.
                if (forceRighAlignment == null)
                {
                    if (alignment == TextAnchor.LowerRight)
                        alignment = TextAnchor.LowerLeft;
                    else if (alignment == TextAnchor.MiddleRight)
                        alignment = TextAnchor.MiddleLeft;
                    else if (alignment == TextAnchor.UpperRight)
                        alignment = TextAnchor.UpperLeft;

                    item.alignment = alignment;
                }
            }

            isRTLLayoutActive = false;
        }

        // The profile is rebuilt after every layout flip.
        StartCoroutine(app.login.SetProfile());
    }

    /// <summary>
    /// Includes inactive children, so hidden panels are flipped too.
    /// </summary>
    public virtual Text[] FindAllText(GameObject parent)
    {
        Text[] objs = parent.GetComponentsInChildren<Text>(true);

        return objs;
    }

    /// <summary>
    /// Reads id from the default language's "valdatroApp" section. Returns "Missing text!" when the
    /// default text is empty or does not contain the id.
    /// </summary>
    string CheckIdInDefaultService(string id)
    {
        if (!string.IsNullOrEmpty(serviceDefault) && serviceDefault.Contains(id))
        {
            return kJson.JsonToString(JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(serviceDefault))["valdatroApp"][id]);
        }

        return "Missing text!";
    }
}
