/*
 * Holds the application's language and content data in static fields and switches the active
 * language. Raw service JSON, dbinit JSON and data XML are parsed into kData.service, kData.dbinit
 * and kData.dataXML. SetupSupportedLanguages builds the supported list from the service,
 * SetupDefaultLanguage picks a start language, and the per-language Parse...Lang methods fill
 * kData.languages entry by entry. A language is available only when it is supported and has both
 * service and dbinit JSON attached. SetLanguage switches only to available languages; otherwise it
 * asks the language loader or queues the request for Update to retry. Lookups in the language
 * arrays compare ids trimmed and lower-cased.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using LitJson;

/// <summary>
/// Component whose static fields are the shared language and data store, so every instance reads
/// and writes the same statics. The inspector fields below belong to each instance, and Update
/// turns changes to them into language switches.
/// </summary>
[AddComponentMenu("Teltatix Assets NG/Service/Data/Data")]
[System.Serializable]
public class kData : k
{
    /// <summary>
    /// Configuration holder, replaced by a fresh instance in Awake and ResetDefault.
    /// </summary>
    public static ConfigStruct config = new ConfigStruct();

    /// <summary>
    /// Parsed service JSON. ParseService reorders its alternateNarrationLanguages and
    /// fallbackLanguages lists, and SetupSupportedLanguages and SetupDefaultLanguage read its
    /// supportedLanguages and settings.
    /// </summary>
    public static JsonData service;
    /// <summary>
    /// Parsed dbinit JSON. Its settings/language and settings/allowedLanguages take precedence over
    /// the same service settings in SetupDefaultLanguage and IsLanguageAllowed.
    /// </summary>
    public static JsonData dbinit;

    /// <summary>
    /// Struct of the active primary language, set by SetLanguage from kData.languages. The Is...
    /// and Has... helpers without an id read it.
    /// </summary>
    public static LanguageStruct language = new LanguageStruct();
    /// <summary>
    /// Secondary language struct, set by SetSecondaryLanguage and read by the
    /// TextLanguageMode.Secondary branches.
    /// </summary>
    public static LanguageStruct secondaryLanguage = new LanguageStruct();
    /// <summary>
    /// Per-language data built by the Parse...Lang and CreateLanguageStruct methods. An entry is
    /// added only for a supported id, and at most once per normalized id.
    /// </summary>
    public static LanguageStruct[] languages = new LanguageStruct[] {};
    /// <summary>
    /// Languages the service offers, rebuilt by SetupSupportedLanguages. IsLanguageDefined,
    /// IsLanguageAvailable and CreateLanguageStruct first require membership here.
    /// </summary>
    public static SupportedLanguageStruct[] supportedLanguages = new SupportedLanguageStruct[] {};
    /// <summary>
    /// Lower-cased result of SetupDefaultLanguage; empty until it runs.
    /// </summary>
    public static string defaultLanguage = "";
    public static string sceneId = "";
    /// <summary>
    /// Global data XML from ParseDataXML; per-language XML lives on each kData.languages entry.
    /// </summary>
    public static XMLNode dataXML;
    /// <summary>
    /// Static shortcut that forwards to kUtils.StringsEqual.
    /// </summary>
    public static bool StringsEqual(string s1, string s2) { return kUtils.StringsEqual(s1, s2); }

    /// <summary>
    /// Inspector-editable primary id. Update calls SetLanguage whenever it differs from
    /// lastLanguageId. SetLanguage then writes the normalized id back, or restores the last applied
    /// one.
    /// </summary>
    public string languageId = "";
    public string secondaryLanguageId = "";
    /// <summary>
    /// When true, the id-based and no-argument IsRightToLeft overloads report right-to-left for
    /// every language; the TextLanguageMode overload ignores it.
    /// </summary>
    public bool forceRightToLeft = false;

    /// <summary>
    /// Last ids actually applied. Update compares them with the inspector fields each frame to
    /// detect changes.
    /// </summary>
    private string lastLanguageId = "";
    private string lastSecondaryLanguageId = "";

    /// <summary>
    /// Pending primary switch, recorded by SetLanguage when the language loader is not yet
    /// initialized. Update retries it with these saved flags once the id becomes available.
    /// </summary>
    private string trySetLanguageId = "";
    private bool trySetLanguageForceSecondaryChange = false;
    private bool trySetLanguageUpdateDbInit = false;
    
    /// <summary>
    /// Scratch reference reused by the lookup helpers and the language builders. Each call
    /// overwrites it, so it carries nothing meaningful from one call to the next.
    /// </summary>
    private LanguageStruct languageStruct = null;
    private string[] tempArr = null;

    /// <summary>
    /// Clears all static data except sceneId, so a new instance starts from empty lists and blank
    /// language structs. Outside VR headset mode it then queues the saved or system language as a
    /// dbinit override.
    /// </summary>
    public virtual void Awake()
    {
        kData.service = null;
        kData.dbinit = null;
        kData.config = new ConfigStruct();
        kData.dataXML = null;
        kData.language = new LanguageStruct();
        kData.secondaryLanguage = new LanguageStruct();
        kData.languages = new LanguageStruct[] {};
        kData.supportedLanguages = new SupportedLanguageStruct[] {};
        kData.defaultLanguage = "";

        if (!kGlobals.vrHeadsetMode)
        {
            AddDbinitDataPlayerPrefsOverride();
        }
    }

    /// <summary>
    /// Runs each frame: applies inspector edits to either language id and retries a queued primary
    /// switch.
    /// </summary>
    public virtual void Update()
    {
        // Blank or whitespace-only ids are ignored. While the requested language is not yet
        // available, SetLanguage leaves languageId unchanged, so this condition stays true and the
        // call repeats every frame.
        if (!string.IsNullOrEmpty(languageId.Trim()) && this.lastLanguageId != languageId)
        {
            SetLanguage(languageId);
        }

        if (!string.IsNullOrEmpty(secondaryLanguageId.Trim()) && this.lastSecondaryLanguageId != secondaryLanguageId)
        {
            SetSecondaryLanguage(secondaryLanguageId);
        }

        // The queued request runs only after its id is supported and loaded with both service and
        // dbinit data. Clearing it afterwards stops the retry.
        if (string.IsNullOrEmpty(this.trySetLanguageId) == false && IsLanguageAvailable(this.trySetLanguageId) == true)
        {
            this.SetLanguage(this.trySetLanguageId, this.trySetLanguageForceSecondaryChange, this.trySetLanguageUpdateDbInit);
            this.trySetLanguageId = "";
        }
    }

    /// <summary>
    /// True when the id is supported and already has an entry in kData.languages, whether or not
    /// its data is loaded.
    /// </summary>
    public virtual bool IsLanguageDefined(string id)
    {
        bool result = false;

        if (IsLanguageSupported(id))
        {
            for (int i = 0; i < kData.languages.Length; i++)
            {
                if (id.Trim().ToLower() == kData.languages[i].id.Trim().ToLower())
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Stricter than IsLanguageDefined: the matching entry must also have both dbinit and service
    /// JSON attached. This is the condition SetLanguage and SetSecondaryLanguage require before
    /// switching.
    /// </summary>
    public virtual bool IsLanguageAvailable(string id)
    {
        bool result = false;

        if (IsLanguageSupported(id))
        {
            for (int i = 0; i < kData.languages.Length; i++)
            {
                if (id.Trim().ToLower() == kData.languages[i].id.Trim().ToLower() && kData.languages[i].dbinit != null && kData.languages[i].service != null)
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Membership test against kData.supportedLanguages that ignores case and surrounding spaces;
    /// for example " EN " matches an entry with id "en". Returns false when the list is empty.
    /// </summary>
    public virtual bool IsLanguageSupported(string id)
    {
        bool result = false;

        for (int i = 0; i < kData.supportedLanguages.Length; i++)
        {
            if (id.Trim().ToLower() == kData.supportedLanguages[i].id.Trim().ToLower())
            {
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the first kData.languages entry whose id matches after trimming and lower-casing, or
    /// null. Unlike IsLanguageDefined, it does not check the supported list.
    /// </summary>
    public virtual LanguageStruct GetLanguageStruct(string id)
    {
        LanguageStruct languageStruct = null;

        for (int i = 0; i < kData.languages.Length; i++)
        {
            if (id.Trim().ToLower() == kData.languages[i].id.Trim().ToLower())
            {
                languageStruct = kData.languages[i];
                break;
            }
        }

        return languageStruct;
    }

    /// <summary>
    /// Returns the first matching supported entry or null. Callers that copy its fields need the id
    /// to be supported first.
    /// </summary>
    public virtual SupportedLanguageStruct GetSupportedLanguageStruct(string id)
    {
        SupportedLanguageStruct supportedLanguageStruct = null;

        for (int i = 0; i < kData.supportedLanguages.Length; i++)
        {
            if (id.Trim().ToLower() == kData.supportedLanguages[i].id.Trim().ToLower())
            {
                supportedLanguageStruct = kData.supportedLanguages[i];
                break;
            }
        }

        return supportedLanguageStruct;
    }

    /// <summary>
    /// Main switch routine. An id equal to the last applied one only restores languageId. An
    /// available id becomes kData.language; the page rects, virtual screen rect, control language
    /// and RTL cache are then refreshed before the change event fires. An unavailable id is handed
    /// to the language loader or, if the loader is not yet initialized, queued for Update.
    /// </summary>
    public virtual void SetLanguage (string id, bool forceSecondaryChange, bool updateDbInit)
    {
        // Normalizing first makes " EN " and "en" the same request, so the comparison below and
        // the stored ids use the lower-cased form.
        id = id.Trim().ToLower();

        if (id != this.lastLanguageId)
        {
            if (IsLanguageAvailable(id))
            {
                // Previous id, kept for the LanguageChanged event before lastLanguageId is
                // overwritten.
                string temp = this.lastLanguageId;

                this.languageId = id;
                this.lastLanguageId = id;
                // Replaced before any of the refresh calls below run.
                kData.language = GetLanguageStruct(id);
                kPage page = k.pageManager.GetCurrentPage();

                // There may be no current page. The Unity object check is false for null or
                // destroyed objects, and skips the rect update then.
                if (page)
                {
                    page.UpdateRects();
                }

                k.screen.UpdateVirtualScreenRect();
                k.control.SetLanguage(id, SenderType.Value, updateDbInit);
                kConverter.ClearRTLCache();
                
                // The change event fires only once the scene has started; earlier switches update
                // state without notifying.
                if (kGlobals.sceneStarted)
                {
                    k.events.DoLanguageChanged(temp, id);
                }

                // With forceSecondaryChange the secondary language follows the primary.
                // SetLanguage(id) and SetLanguage(id, true) both pass true.
                if (forceSecondaryChange)
                {
                    SetSecondaryLanguage(id);
                }
            }
            else
            {
                // Not available yet. With an initialized loader, loading is requested but no state
                // here changes, so the switch happens only when SetLanguage is called again.
                if (k.languageData.IsInitialized())
                {
                    k.languageData.LoadLanguage(id);
                }
                else
                {
                    // Only the latest request is kept; a second call before initialization
                    // overwrites the id and both flags.
                    this.trySetLanguageId = id;
                    this.trySetLanguageForceSecondaryChange = forceSecondaryChange;
                    this.trySetLanguageUpdateDbInit = updateDbInit;
                }
            }
        }
        else
        {
            // Same id as the applied one: writes the applied id back over any inspector edit, so "
            // EN " becomes "en".
            this.languageId = this.lastLanguageId;
        }
    }

    /// <summary>
    /// Defaults updateDbInit to true.
    /// </summary>
    public virtual void SetLanguage(string id, bool forceSecondaryChange)
	{
        SetLanguage(id, forceSecondaryChange, true);
    }

    /// <summary>
    /// Defaults both forceSecondaryChange and updateDbInit to true, so the secondary language
    /// follows the primary.
    /// </summary>
    public virtual void SetLanguage (string id)
	{
        SetLanguage(id, true);
    }

    /// <summary>
    /// Secondary counterpart of SetLanguage, with the same normalization and availability rule. It
    /// has no queued retry path, and it always asks the loader to load an unavailable id.
    /// </summary>
    public virtual void SetSecondaryLanguage (string id)
	{

        id = id.Trim().ToLower();

        if (id != this.lastSecondaryLanguageId)
        {
            if (IsLanguageAvailable(id))
            {
                string temp = this.lastSecondaryLanguageId;

                this.secondaryLanguageId = id;
                this.lastSecondaryLanguageId = id;
                kData.secondaryLanguage = GetLanguageStruct(id);

                // Csak játék módban:
                if (kGlobals.sceneStarted)
                {
                    // Both the control update and the event are skipped before the scene starts,
                    // unlike SetLanguage, which updates the control regardless.
                    kService.control.SetSecondaryLanguage(id, SenderType.Value);
                    kService.events.DoSecondaryLanguageChanged(temp, id);
                }
            }
            else
            {
                k.languageData.LoadSecondaryLanguage(id);
            }
        }
        else
        {
            // Restores the applied id into the inspector field, as SetLanguage does.
            this.secondaryLanguageId = this.lastSecondaryLanguageId;
        }
    }

    /// <summary>
    /// Looks up the struct by id; an unknown id yields false rather than an error.
    /// </summary>
    public virtual bool IsLatin (string id)
	{
        bool result = false;
        this.languageStruct = GetLanguageStruct(id);

        if (this.languageStruct != null)
        {
            result = this.languageStruct.isLatin;
        }

        return result;
    }

    /// <summary>
    /// Reads the active primary language; returns false when it is null.
    /// </summary>
    public virtual bool IsLatin()
	{
        bool result = false;

        if (kData.language != null)
        {
            result = kData.language.isLatin;
        }

        return result;
    }

    /// <summary>
    /// Primary and Secondary read the matching static struct. Any other mode value falls through
    /// the switch and returns false.
    /// </summary>
    public virtual bool IsLatin (TextLanguageMode languageMode)
	{
        bool result = false;

        switch (languageMode)
        {
            case TextLanguageMode.Primary:

                if (kData.language != null)
                {
                    result = kData.language.isLatin;
                }

                break;
            case TextLanguageMode.Secondary:

                if (kData.secondaryLanguage != null)
                {
                    result = kData.secondaryLanguage.isLatin;
                }

                break;
        }

        return result;
    }

    /// <summary>
    /// Reports the arabNum flag that was copied from the service's arNum field; false for an
    /// unknown id.
    /// </summary>
    public virtual bool HasArabNumbers (string id)
	{
        bool result = false;

        this.languageStruct = GetLanguageStruct(id);

        if (this.languageStruct != null)
        {
            result = this.languageStruct.arabNum;
        }

        return result;
    }

    public virtual bool HasArabNumbers()
	{
        bool result = false;

        if (kData.language != null)
        {
            result = kData.language.arabNum;
        }

        return result;
    }

    /// <summary>
    /// Same switch pattern as the IsLatin overload: unmatched modes and null structs give false.
    /// </summary>
    public virtual bool HasArabNumbers (TextLanguageMode languageMode)
	{
        bool result = false;

        switch (languageMode)
        {
            case TextLanguageMode.Primary:

                if (kData.language != null)
                {
                    result = kData.language.arabNum;
                }

                break;
            case TextLanguageMode.Secondary:

                if (kData.secondaryLanguage != null)
                {
                    result = kData.secondaryLanguage.arabNum;
                }

                break;
        }

        return result;
    }

    /// <summary>
    /// forceRightToLeft overrides the language setting. Otherwise only a known id whose direction
    /// is RightToLeft gives true.
    /// </summary>
    public virtual bool IsRightToLeft (string id)
	{
        this.languageStruct = GetLanguageStruct(id);
        return this.forceRightToLeft == true || (this.languageStruct != null && this.languageStruct.textDirection == TextDirection.RightToLeft);
    }

    public virtual bool IsRightToLeft()
	{
        return this.forceRightToLeft == true || (kData.language != null && kData.language.textDirection == TextDirection.RightToLeft);
    }

    /// <summary>
    /// Reports only the language's own direction; forceRightToLeft is not consulted here.
    /// </summary>
    public virtual bool IsRightToLeft (TextLanguageMode languageMode)
	{
        bool result = false;

        switch (languageMode)
        {
            case TextLanguageMode.Primary:

                if (kData.language != null)
                {
                    result = kData.language.textDirection == TextDirection.RightToLeft;
                }

                break;
            case TextLanguageMode.Secondary:

                if (kData.secondaryLanguage != null)
                {
                    result = kData.secondaryLanguage.textDirection == TextDirection.RightToLeft;
                }

                break;
        }

        return result;
    }
    /// <summary>
    /// Replaces kData.service with parsed JSON and returns true on success. The old object is
    /// cleared first, so after an empty string or a parse error its contents are gone and false is
    /// returned. When the render player has a fallback language, every list under
    /// alternateNarrationLanguages and fallbackLanguages is rewritten to start with it; errors
    /// there are logged and do not change the result.
    /// </summary>
    public virtual bool ParseService (string dataString)
    {
        int i = 0; // INDEX

        JsonData langArr = null;
        string[] strArr = null;
        IList list = null;

        bool result = false;

        if (kData.service != null)
        {
            kData.service.Clear();
        }

        if (!kUtils.StringEmpty(dataString))
        {
            try
            {
                kData.service = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(dataString));

                // Ha van megadva alertenatív nyelvkészlet
                string fallbackLanguage = RenderPlayer.renderPlayer.GetFallbackLanguage();
                if (!string.IsNullOrEmpty(fallbackLanguage))
                {
                    // alternateNarrationLanguages
                    // Nyelvkészletek a service-ben cserélve a renderplayer-be megadott nyelvre:
                    try
                    {
                        // Each value is expected to be a JSON array. It is edited in place through
                        // IList, so the change is visible in kData.service.
                        foreach (KeyValuePair<string, JsonData> item in kData.service["alternateNarrationLanguages"])
                        {
                            string _lang = item.Key;
                            langArr = item.Value;

                            // The entries are copied before clearing, because list and langArr
                            // refer to the same object.
                            strArr = new string[] {};

                            for (i = 0; i < langArr.Count; i++)
                            {
                                strArr = strArr.Concat(new string[]{ kJson.JsonToString(langArr[i]) }).ToArray();
                            }

                            list = langArr;
                            list.Clear();
                            // Example: ["de","en","hu"] with fallback "en" becomes
                            // ["en","de","hu"], and with fallback "fr" becomes
                            // ["fr","de","en","hu"]. Other entries keep their order, and a
                            // matching entry is not repeated.
                            list.Add( fallbackLanguage );

                            for (i = 0; i < strArr.Length; i++)
                            {
                                if (!kUtils.StringsEqual(fallbackLanguage, strArr[i]))
                                {
                                    list.Add(strArr[i]);
                                }
                            }
                        }
                    }
                    catch(System.Exception exc) { RenderSharp.Debug.Log(exc); }

                    // fallbackLanguages
                    // Nyelvkészletek a service-ben cserélve a renderplayer-be megadott nyelvre:
                    try
                    {
                        // Same reordering for fallbackLanguages. The separate try means a failure
                        // in the alternateNarrationLanguages pass above does not skip it.
                        foreach (KeyValuePair<string, JsonData> item in kData.service["fallbackLanguages"])
                        {
                            string _lang = item.Key;
                            langArr = item.Value;

                            strArr = new string[] {};

                            for (i = 0; i < langArr.Count; i++)
                            {
                                strArr = strArr.Concat(new string[]{ kJson.JsonToString(langArr[i]) }).ToArray();
                            }

                            list = langArr;
                            list.Clear();
                            list.Add( fallbackLanguage );

                            for (i = 0; i < strArr.Length; i++)
                            {
                                if (!kUtils.StringsEqual(fallbackLanguage, strArr[i]))
                                {
                                    list.Add(strArr[i]);
                                }
                            }
                        }
                    }
                    catch(System.Exception exc) { RenderSharp.Debug.Log(exc); }
                }

                // Reached even when both reorder passes failed, since their exceptions are caught
                // above.
                result = true;
            }
            catch (System.Exception)
            {

            }
        }

        return result;
    }

    /// <summary>
    /// Same pattern as ParseService without the reordering. The old dbinit is cleared first, and
    /// false means empty input or invalid JSON.
    /// </summary>
    public virtual bool ParseDbinit (string dataString)
    {
        bool result = false;
        
        if (kData.dbinit != null)
        {
            kData.dbinit.Clear();
        }

        if (!kUtils.StringEmpty(dataString))
        {
            try
            {
                kData.dbinit = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(dataString));
                result = true;
            }
            catch (System.Exception)
            {

            }
        }

        return result;
    }

    /// <summary>
    /// Unlike the JSON parsers, empty input counts as success and installs an empty XMLNode. A
    /// parse error returns false and leaves the previous kData.dataXML in place.
    /// </summary>
    public virtual bool ParseDataXML (string dataString)
    {
        bool result = false;

        if (!kUtils.StringEmpty(dataString))
        {
            try
            {
                kData.dataXML = kXML.Parse(dataString);
                result = true;
            }
            catch (System.Exception)
            {
                
            }
        }
        else
        {
            kData.dataXML = new XMLNode();
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Parses one language's service JSON and attaches it to that language's kData.languages entry,
    /// creating the entry if needed. Any exception, including the one raised for an unsupported id,
    /// gives false.
    /// </summary>
    public virtual bool ParseServiceLang (string id, string dataString)
    {
        bool result = false;

        id = id.Trim().ToLower();

        if (!kUtils.StringEmpty(dataString))
        {
            try
            {
                JsonData jsonData = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(dataString));
                AddServiceLangToLanguages(id, jsonData);
                result = true;
            }
            catch (System.Exception)
            {

            }
        }

        return result;
    }

    /// <summary>
    /// Dbinit counterpart of ParseServiceLang. Attaching both is what makes a language available to
    /// SetLanguage.
    /// </summary>
    public virtual bool ParseDbinitLang (string id, string dataString)
    {
        bool result = false;

        id = id.Trim().ToLower();

        if (!kUtils.StringEmpty(dataString))
        {
            try
            {
                JsonData jsonData = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(dataString));
                AddDbinitLangToLanguages(id, jsonData);
                result = true;
            }
            catch (System.Exception)
            {

            }
        }

        return result;
    }

    /// <summary>
    /// XML counterpart; empty input attaches an empty XMLNode and returns true.
    /// </summary>
    public virtual bool ParseDataXMLLang (string id, string dataString)
    {
        bool result = false;

        id = id.Trim().ToLower();

        if (!kUtils.StringEmpty(dataString))
        {
            try
            {
                XMLNode xmlNode = kXML.Parse(dataString);
                AddDataXMLToLanguages(id, xmlNode);
                result = true;
            }
            catch (System.Exception)
            {
                
            }
        }
        else
        {
            XMLNode xmlNode = new XMLNode();
            AddDataXMLToLanguages(id, xmlNode);
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Rebuilds kData.supportedLanguages from the service's supportedLanguages object, whose keys
    /// are language ids. Without a service or that key, a single hard-coded Hungarian left-to-right
    /// entry is used instead.
    /// </summary>
    public virtual void SetupSupportedLanguages()
    {
        if (kData.service != null && kJson.JsonContainsKey(kData.service, "supportedLanguages"))
        {
            kData.supportedLanguages = new SupportedLanguageStruct[] { };

            foreach (KeyValuePair<string, JsonData> item in kData.service["supportedLanguages"])
            {
                // An exception while reading one entry skips only that entry; the rest still load.
                try
                {
                    string key = item.Key;

                    // In offline mode only the language currently being played is kept, so the
                    // list can shrink to one entry or none.
                    if (kGlobals.offlineModeActive == false || app.offline.GetCurrentlyPlayedLanguageID() == key)
                    {
                        JsonData jsonData = item.Value;

                        SupportedLanguageStruct supportedLanguageStruct = new SupportedLanguageStruct();
                        supportedLanguageStruct.id = kJson.JsonToString(key);
                        supportedLanguageStruct.caption = kJson.JsonToString(jsonData["caption"]);
                        supportedLanguageStruct.captionHu = kJson.JsonToString(jsonData["captionHu"]);
                        supportedLanguageStruct.isLatin = kJson.JsonToBoolean(jsonData["latin"]);
                        supportedLanguageStruct.arabNum = kJson.JsonToBoolean(jsonData["arNum"]);
                        supportedLanguageStruct.order = kJson.JsonToInt(jsonData["order"]);
                        // Any textDir other than "rtl" after trimming and lower-casing means
                        // left-to-right.
                        supportedLanguageStruct.textDirection = TextDirectionToEnum(kJson.JsonToString(jsonData["textDir"]));

                        // Only caption is converted for right-to-left display; captionHu is stored
                        // as read.
                        if (supportedLanguageStruct.textDirection == TextDirection.RightToLeft)
                        {
                            supportedLanguageStruct.caption = kConverter.TextToRTL(supportedLanguageStruct.caption);
                        }
                        
                        // Appended in the service's key order; SortSupportedLanguages reorders by
                        // the order field.
                        kData.supportedLanguages = kData.supportedLanguages.Concat(new SupportedLanguageStruct[]{ supportedLanguageStruct }).ToArray();
                    }
                }
                catch (System.Exception)
                {

                }
            }
        }
        else
        {
            SupportedLanguageStruct supportedLanguageStruct = new SupportedLanguageStruct();
            supportedLanguageStruct.id = "hu";
            supportedLanguageStruct.caption = "Magyar";
            supportedLanguageStruct.captionHu = "Magyar";
            supportedLanguageStruct.isLatin = true;
            supportedLanguageStruct.arabNum = false;
            supportedLanguageStruct.order = 0;
            supportedLanguageStruct.textDirection = TextDirection.LeftToRight;

            kData.supportedLanguages = new SupportedLanguageStruct[1] { supportedLanguageStruct };
        }
    }

    /// <summary>
    /// Builds a one-key dbinit fragment, {"settings":{"language":"xx"}}, from the user's saved
    /// choice or, failing that, the system language. It appends the fragment to
    /// k.dbinitData.additiveDbInitJsons. With neither source, the string stays "{}" and nothing is
    /// added.
    /// </summary>
    public virtual void AddDbinitDataPlayerPrefsOverride()
    {
        string jsonDataString = "{";

        string settingsJsonDataString = null;

        if (PlayerPrefs.HasKey("user_selected_lang"))
        {
            string userSelectedLanguage = PlayerPrefs.GetString("user_selected_lang");
            // The stored value is inserted as is; a quote character in it makes the JSON invalid,
            // which the catch below logs.
            settingsJsonDataString = "\"settings\":{\"language\":\"" + userSelectedLanguage + "\"}";
            jsonDataString += settingsJsonDataString;
        }
        else if (!kUtils.StringEmpty(this.GetPreferableLanguage()))
        {
            settingsJsonDataString = "\"settings\":{\"language\":\"" + this.GetPreferableLanguage() + "\"}";
            jsonDataString += settingsJsonDataString;
        }
        jsonDataString += "}";

        try
        {
            if (jsonDataString != "{}")
            {
                k.dbinitData.additiveDbInitJsons = k.dbinitData.additiveDbInitJsons.Concat(new JsonData[] { JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(jsonDataString)) }).ToArray();
            }
        }
        catch (System.Exception)
        {
            RenderSharp.Debug.Log("Figyelem: Érvénytelen Json: AddDbinitDataPlayerPrefsOverride");
        }
    }

    /// <summary>
    /// Maps Unity's system language to a two-letter ISO code. It finds a neutral .NET culture whose
    /// English name, cut at the first '(' and with spaces removed, equals the SystemLanguage enum
    /// name. Example: Hungarian matches the culture named Hungarian and yields "hu". Returns an
    /// empty string when no culture matches.
    /// </summary>
    public virtual string GetPreferableLanguage()
    {
        System.Globalization.CultureInfo[] culturesArray = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.NeutralCultures);
        string unityLanguage = Application.systemLanguage.ToString();

        // This enum spelling is remapped to the culture name before matching.
        if (unityLanguage == "Hugarian")
        {
            unityLanguage = "Hungarian"; // Unity issue ???
        }

        System.Globalization.CultureInfo culture = null;

        foreach (System.Globalization.CultureInfo item in culturesArray)
        {
            // "("[0] is the '(' character; the first matching culture wins.
            if (item.EnglishName.Split("("[0])[0].Replace(" ", "") == unityLanguage)
            {
                culture = item;
                break;
            }
        }

        if (culture == null)
        {
            return "";
        }
        else
        {
            return culture.TwoLetterISOLanguageName;
        }
    }

    /// <summary>
    /// Picks kData.defaultLanguage. The requested id comes from dbinit settings/language, or from
    /// service settings/language when dbinit lacks it. If dbinit lists settings/languages, the
    /// request must be in the allowed subset; otherwise a chain of fallbacks picks a replacement.
    /// Without settings/languages, the request is stored unchecked.
    /// </summary>
    public virtual void SetupDefaultLanguage()
    {
        int i = 0;
        int j = 0;

        string language = "";

        JsonData availableLanguages = null;
        string[] allowedLanguages = new string[] { };
        bool languageFound = false;

        // A defaultLanguage az magánál a szerviznél beállított érték csak.
        // Nem biztos, hogy ez a valós defaultLanguage, hiszen ezt felülírja engine-nyelv más módszerekkel és beállításokkal.

        if (kData.dbinit != null && kJson.JsonContainsKey(kData.dbinit, "settings/language"))
        {
            language = kJson.JsonToString(kData.dbinit["settings"]["language"]);
        }
        else
        {
            if (kData.service != null && kJson.JsonContainsKey(kData.service, "settings/language"))
            {
                language = kJson.JsonToString(kData.service["settings"]["language"]);
            }
        }

        // Only dbinit supplies the available list; without it every check below is skipped.
        if (kJson.JsonContainsKey(kData.dbinit, "settings/languages"))
        {
            availableLanguages = kData.dbinit["settings"]["languages"];
        }

        if (availableLanguages != null)
        {
            string fallbackLanguage;

            // Allowed list: dbinit's allowedLanguages wins over the service's. A non-empty array
            // is intersected with the available list, the string "all" takes every available id,
            // and any other value, such as an empty array, yields no allowed ids. With
            // allowedLanguages in neither source, every available id is allowed.
            if (kJson.JsonContainsKey(kData.dbinit, "settings/allowedLanguages"))
            {
                if (kData.dbinit["settings"]["allowedLanguages"].IsArray && kData.dbinit["settings"]["allowedLanguages"].Count > 0)
                {
                    // The intersection keeps the available-list order. Example: available
                    // ["hu","en","de"] and allowed ["de","en"] give ["en","de"]. A duplicate in
                    // the allowed array is appended once per occurrence.
                    for (i = 0; i < availableLanguages.Count; i++)
                    {
                        foreach (JsonData item in kData.dbinit["settings"]["allowedLanguages"])
                        {
                            if (kUtils.StringsEqual(kJson.JsonToString(availableLanguages[i]), kJson.JsonToString(item)))
                            {
                                allowedLanguages = allowedLanguages.Concat(new string[] { kJson.JsonToString(item) }).ToArray();
                            }
                        }
                    }
                }
                else
                {
                    if (kData.dbinit["settings"]["allowedLanguages"].IsString && kUtils.StringsEqual(kJson.JsonToString(kData.dbinit["settings"]["allowedLanguages"]), "all"))
                    {
                        for (i = 0; i < availableLanguages.Count; i++)
                        {
                            allowedLanguages = allowedLanguages.Concat(new string[] { kJson.JsonToString(availableLanguages[i]) }).ToArray();
                        }
                    }
                }
            }
            else
            {
                if (kJson.JsonContainsKey(kData.service, "settings/allowedLanguages"))
                {
                    if (kData.service["settings"]["allowedLanguages"].IsArray && kData.service["settings"]["allowedLanguages"].Count > 0)
                    {
                        for (i = 0; i < availableLanguages.Count; i++)
                        {
                            foreach (JsonData item in kData.service["settings"]["allowedLanguages"])
                            {
                                if (kUtils.StringsEqual(kJson.JsonToString(availableLanguages[i]), kJson.JsonToString(item)))
                                {
                                    allowedLanguages = allowedLanguages.Concat(new string[] { kJson.JsonToString(item) }).ToArray();
                                }
                            }
                        }
                    }
                    else
                    {
                        if (kData.service["settings"]["allowedLanguages"].IsString && kUtils.StringsEqual(kJson.JsonToString(kData.service["settings"]["allowedLanguages"]), "all"))
                        {
                            for (i = 0; i < availableLanguages.Count; i++)
                            {
                                allowedLanguages = allowedLanguages.Concat(new string[] { kJson.JsonToString(availableLanguages[i]) }).ToArray();
                            }
                        }
                    }
                }
                else
                {
                    for (i = 0; i < availableLanguages.Count; i++)
                    {
                        allowedLanguages = allowedLanguages.Concat(new string[] { kJson.JsonToString(availableLanguages[i]) }).ToArray();
                    }
                }
            }

            // If the requested id is allowed, it is kept and every fallback step below is skipped.
            for (i = 0; i < allowedLanguages.Length; i++)
            {
                if (kUtils.StringsEqual(allowedLanguages[i], language))
                {
                    languageFound = true;
                    break;
                }
            }

            fallbackLanguage = "";

            // 1/ Ha nincs a service "fallbackLanguages" grpjében van az adott nyelvre megadva fallback
            if (!languageFound && kData.service != null && kJson.JsonContainsKey(kData.service, "fallbackLanguages"))
            {
                // Step 1 example: request "fr", service fallbackLanguages {"fr":["es","de"]} and
                // allowed ["en","de"]. "es" is not allowed but "de" is, so the language becomes
                // "de". ParseService may have moved the render player's fallback to the front of
                // these lists, so that language is tried first when it is allowed.
                foreach (KeyValuePair<string, JsonData> item in kData.service["fallbackLanguages"])
                {
                    try
                    {
                        string lang = item.Key;
                        JsonData fallback = item.Value;

                        if (kUtils.StringsEqual(lang, language))
                        {
                            for (j = 0; j < fallback.Count; j++)
                            {
                                for (i = 0; i < allowedLanguages.Length; i++)
                                {
                                    if (kUtils.StringsEqual(kJson.JsonToString(allowedLanguages[i]), kJson.JsonToString(fallback[j])))
                                    {
                                        fallbackLanguage = kJson.JsonToString(fallback[j]);
                                        languageFound = true;
                                        break;
                                    }
                                }

                                if (languageFound)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    catch (System.Exception)
                    {

                    }
                }

                // An empty result leaves the requested id in place for the next steps.
                if (!kUtils.StringEmpty(fallbackLanguage))
                {
                    language = fallbackLanguage;
                }
            }

            // Step 2 reuses the variable for the render player's fallback, which must itself be in
            // the allowed list.
            fallbackLanguage = RenderPlayer.renderPlayer.GetFallbackLanguage();

            // 2/ Ha nincs talált fallback, akkor ha van a renderplayerben beállított default nyelv az használva van:
            if (!languageFound && !string.IsNullOrEmpty(fallbackLanguage))
            {
                for (i = 0; i < allowedLanguages.Length; i++)
                {
                    if (kUtils.StringsEqual(kJson.JsonToString(allowedLanguages[i]), fallbackLanguage))
                    {
                        language = fallbackLanguage;
                        languageFound = true;
                        break;
                    }
                }
            }

            // 3/ Ha nincs talált fallback, akkor ha van angol, akkor az angol:
            if (!languageFound)
            {
                for (i = 0; i < allowedLanguages.Length; i++)
                {
                    if (kUtils.StringsEqual(kJson.JsonToString(allowedLanguages[i]), "en"))
                    {
                        language = "en";
                        languageFound = true;
                        break;
                    }
                }
            }

            // 4/ Ha nincs talált fallback, akkor ha van magyar, akkor a magyar:
            if (!languageFound)
            {
                for (i = 0; i < allowedLanguages.Length; i++)
                {
                    if (kUtils.StringsEqual(kJson.JsonToString(allowedLanguages[i]), "hu"))
                    {
                        language = "hu";
                        languageFound = true;
                        break;
                    }
                }
            }

            // 5/ A megengedett nyelvek közül az elsőt választja:
            if (!languageFound && allowedLanguages.Length > 0)
            {
                language = kJson.JsonToString(allowedLanguages[0]);
                languageFound = true;
            }

            // 6/ Ha a servicenek nincs megengedett nyelve, vagy nincs service, akkor:
            if (!languageFound)
            {
                // These loops have no break, but a repeated match sets the same value, so the
                // outcome is the same as stopping early.
                for (i = 0; i < availableLanguages.Count; i++)
                {
                    if (kUtils.StringsEqual(kJson.JsonToString(availableLanguages[i]), "en"))
                    {
                        language = "en";
                        languageFound = true;
                    }
                }
            }

            if (!languageFound)
            {
                for (i = 0; i < availableLanguages.Count; i++)
                {
                    if (kUtils.StringsEqual(kJson.JsonToString(availableLanguages[i]), "hu"))
                    {
                        language = "hu";
                        languageFound = true;
                    }
                }
            }

            // Last resort: the first available id. If the available list is also empty, the
            // requested id is kept even though it was not found.
            if (!languageFound && availableLanguages.Count > 0)
            {
                language = kJson.JsonToString(availableLanguages[0]);
                languageFound = true;
            }
        }

        // Stored lower-cased, so "EN" becomes "en", matching the normalized ids SetLanguage uses.
        kData.defaultLanguage = language.ToLower();
    }

    /// <summary>
    /// Casting to object[] keeps the same array instance, so any reordering SelectionSort does in
    /// that array applies to kData.supportedLanguages itself.
    /// </summary>
    public virtual void SortSupportedLanguages()
    {
        object[] arr = kData.supportedLanguages;
        kUtils.SelectionSort(arr, CompareSupportedLanguageOrders);
    }

    /// <summary>
    /// Sorts the language entries, the popup menu's language submenu and the settings page's
    /// language group, each by its order field, in place through the same object[] cast.
    /// </summary>
    public virtual void SortLanguages()
    {
        object[] arr = kData.languages;
        kUtils.SelectionSort(arr, CompareLanguageOrders);

        arr = k.popupMenu.GetLanguagesMenu().submenu;
        kUtils.SelectionSort(arr, ComparePopupMenuLanguageOrders);

        arr = k.settingsPage.GetLanguagesGroup().settings;
        kUtils.SelectionSort(arr, CompareSettingsPageLanguageOrders);
    }

    /// <summary>
    /// Ascending comparers on the order field, one per element type; equal orders compare as 0.
    /// Each casts with as, so every element must be of the named type.
    /// </summary>
    System.Func<object, object, int> ComparePopupMenuLanguageOrders = (object item1, object item2) =>
    {
        return (item1 as SubmenuItemStruct).order < (item2 as SubmenuItemStruct).order ? -1 : (item1 as SubmenuItemStruct).order > (item2 as SubmenuItemStruct).order ? 1 : 0;
    };

    System.Func<object, object, int> CompareSettingsPageLanguageOrders = (object item1, object item2) =>
    {
        return (item1 as SettingStruct).order < (item2 as SettingStruct).order ? -1 : (item1 as SettingStruct).order > (item2 as SettingStruct).order ? 1 : 0;
    };

    System.Func<object, object, int> CompareSupportedLanguageOrders = (object item1, object item2) =>
    {
        return (item1 as SupportedLanguageStruct).order < (item2 as SupportedLanguageStruct).order ? -1 : (item1 as SupportedLanguageStruct).order > (item2 as SupportedLanguageStruct).order ? 1 : 0;
    };

    System.Func<object, object, int> CompareLanguageOrders = (object item1, object item2) =>
    {
        return (item1 as LanguageStruct).order < (item2 as LanguageStruct).order ? -1 : (item1 as LanguageStruct).order > (item2 as LanguageStruct).order ? 1 : 0;
    };

    /// <summary>
    /// The scene id is static, so all instances share one value; neither Awake nor ResetDefault
    /// resets it.
    /// </summary>
    public virtual string GetSceneId()
    {
        return kData.sceneId;
    }

    public virtual void SetSceneId(string _sceneId)
    {
        kData.sceneId = _sceneId;
    }

    /// <summary>
    /// Attaches dbinit JSON to an existing entry, or creates one from the supported entry's
    /// metadata. For an unsupported id, the supported lookup returns null and reading its caption
    /// throws; ParseDbinitLang catches that.
    /// </summary>
    private void AddDbinitLangToLanguages (string id, JsonData jsonData)
    {
        id = id.Trim().ToLower();

        if (IsLanguageDefined(id))
        {
            this.languageStruct = GetLanguageStruct(id);

            if (this.languageStruct != null)
            {
                this.languageStruct.dbinit = jsonData;
            }
        }
        else
        {
            SupportedLanguageStruct supportedLanguageStruct = GetSupportedLanguageStruct(id);
            this.languageStruct = new LanguageStruct();
            this.languageStruct.id = id;
            this.languageStruct.caption = supportedLanguageStruct.caption;
            this.languageStruct.captionHu = supportedLanguageStruct.captionHu;
            this.languageStruct.isLatin = supportedLanguageStruct.isLatin;
            this.languageStruct.arabNum = supportedLanguageStruct.arabNum;
            this.languageStruct.order = supportedLanguageStruct.order;
            this.languageStruct.textDirection = supportedLanguageStruct.textDirection;

            // A new entry starts with only dbinit attached; it becomes available once service JSON
            // is attached too.
            this.languageStruct.dbinit = jsonData;
            this.languageStruct.service = null;
            this.languageStruct.dataXML = null;

            kData.languages = kData.languages.Concat(new LanguageStruct[]{ this.languageStruct }).ToArray();
        }
    }

    /// <summary>
    /// Service counterpart of AddDbinitLangToLanguages, with the same creation and failure
    /// behavior.
    /// </summary>
    private void AddServiceLangToLanguages (string id, JsonData jsonData)
    {
        id = id.Trim().ToLower();

        if (IsLanguageDefined(id))
        {
            this.languageStruct = GetLanguageStruct(id);

            if (this.languageStruct != null)
            {
                this.languageStruct.service = jsonData;
            }
        }
        else
        {
            SupportedLanguageStruct supportedLanguageStruct = GetSupportedLanguageStruct(id);
            this.languageStruct = new LanguageStruct();
            this.languageStruct.id = id;
            this.languageStruct.caption = supportedLanguageStruct.caption;
            this.languageStruct.captionHu = supportedLanguageStruct.captionHu;
            this.languageStruct.isLatin = supportedLanguageStruct.isLatin;
            this.languageStruct.arabNum = supportedLanguageStruct.arabNum;
            this.languageStruct.order = supportedLanguageStruct.order;
            this.languageStruct.textDirection = supportedLanguageStruct.textDirection;

            this.languageStruct.dbinit = null;
            this.languageStruct.service = jsonData;
            this.languageStruct.dataXML = null;

            kData.languages = kData.languages.Concat(new LanguageStruct[]{ this.languageStruct }).ToArray();
        }
    }

    /// <summary>
    /// New entries are created through CreateLanguageStruct, which also sets visibility and logs
    /// rather than throwing for an unsupported id.
    /// </summary>
    private void AddDataXMLToLanguages(string id, XMLNode xmlNode)
    {
        id = id.Trim().ToLower();

        if (IsLanguageDefined(id))
        {
            this.languageStruct = GetLanguageStruct(id);

            if (this.languageStruct != null)
            {
                this.languageStruct.dataXML = xmlNode;
            }
        }
        else
        {
            SupportedLanguageStruct supportedLanguageStruct = GetSupportedLanguageStruct(id);
            CreateLanguageStruct(id, supportedLanguageStruct, xmlNode);
        }
    }

    /// <summary>
    /// Creates an entry from the supported metadata with no dbinit, service or XML attached.
    /// </summary>
    public virtual void CreateLanguageStruct (string id)
    {
        SupportedLanguageStruct supportedLanguageStruct = GetSupportedLanguageStruct(id);
        CreateLanguageStruct(id, supportedLanguageStruct, null);
    }

    public virtual void CreateLanguageStruct (string id, SupportedLanguageStruct supported)
    {
        CreateLanguageStruct(id, supported, null);
    }

    /// <summary>
    /// Adds a kData.languages entry only for a supported id that is not yet defined; otherwise it
    /// logs and does nothing. supported must be non-null for a supported id, since its fields are
    /// copied. Visibility comes from IsLanguageAllowed.
    /// </summary>
    public virtual void CreateLanguageStruct (string id, SupportedLanguageStruct supported, XMLNode xmlNode)
    {
        id = id.Trim().ToLower();

        if (IsLanguageSupported(id))
        {
            if (!IsLanguageDefined(id))
            {
                this.languageStruct = new LanguageStruct();
                this.languageStruct.id = id;
                this.languageStruct.caption = supported.caption;
                this.languageStruct.captionHu = supported.captionHu;
                this.languageStruct.isLatin = supported.isLatin;
                this.languageStruct.arabNum = supported.arabNum;
                this.languageStruct.order = supported.order;
                this.languageStruct.textDirection = supported.textDirection;

                this.languageStruct.dbinit = null;
                this.languageStruct.service = null;
                this.languageStruct.dataXML = xmlNode;
                this.languageStruct.visible = this.IsLanguageAllowed(id);

                kData.languages = kData.languages.Concat(new LanguageStruct[] { this.languageStruct }).ToArray();
            }
            else
            {
                RenderSharp.Debug.Log("Ez a nyelv már létezik: " + id);
            }
        }
        else
        {
            RenderSharp.Debug.Log("Ezt a nyelvet nem támogatja a szervíz: " + id);
        }
    }

    /// <summary>
    /// Dbinit's allowedLanguages wins over the service's. Only an array restricts: an empty array
    /// allows every language, otherwise the id must appear in it. A string value such as "all", or
    /// no setting at all, allows every id.
    /// </summary>
    public virtual bool IsLanguageAllowed (string _langId)
    {
        int i = 0;
        JsonData allowedLanguages = null;

        if (kJson.JsonContainsKey(kData.dbinit, "settings/allowedLanguages"))
        {
            allowedLanguages = kData.dbinit["settings"]["allowedLanguages"];
        }
        else if (kJson.JsonContainsKey(kData.service, "settings/allowedLanguages"))
        {
            allowedLanguages = kData.service["settings"]["allowedLanguages"];
        }

        if (allowedLanguages != null && allowedLanguages.IsArray == true)
        {
            if (allowedLanguages.Count == 0)
            {
                return true;
            }
            else
            {
                for (i = 0; i < allowedLanguages.Count; i++)
                {
                    if (kUtils.StringsEqual(kJson.JsonToString(allowedLanguages[i]), _langId))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Example: " RTL " gives RightToLeft, while "ltr", an empty string or any unknown text gives
    /// LeftToRight.
    /// </summary>
    private TextDirection TextDirectionToEnum (string directionString)
    {
        TextDirection direction = TextDirection.LeftToRight;

        directionString = directionString.Trim().ToLower();

        if (directionString.Trim().ToLower() == "ltr")
        {
            direction = TextDirection.LeftToRight;
        }

        if (directionString.Trim().ToLower() == "rtl")
        {
            direction = TextDirection.RightToLeft;
        }

        return direction;
    }

    /// <summary>
    /// Static reset of the shared data. Unlike Awake, it leaves kData.languages untouched and
    /// queues no language override.
    /// </summary>
    public static void ResetDefault()
    {
        kData.service = null;
        kData.dbinit = null;

        kData.config = new ConfigStruct();

        kData.dataXML = null;
        kData.language = new LanguageStruct();
        kData.secondaryLanguage = new LanguageStruct();
        kData.supportedLanguages = new SupportedLanguageStruct[] { };
        kData.defaultLanguage = "";
    }

}
