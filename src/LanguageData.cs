/*
 * Loads per-language data through a queued state machine that works on one language at a time.
 * Initialize registers every configured language, puts the default language at the front of a load
 * order and arms the first load. Each UpdateLanguageDataLoad call advances only the first language
 * in that order that is not yet Done, through the dbinit text, data XML, service text and flag
 * stages. Each stage starts one coroutine and then polls the download that the coroutine stores on
 * the PendingLanguageDataLoad entry. DoLoadLanguage moves a requested language forward in the
 * order and flags a primary or secondary switch, which EndLanguageDataLoad applies when a language
 * reaches Done. Initialization ends once the front language finishes, and an id matching sr_la is
 * mapped to sr for file lookup, with its text converted from Cyrillic to Latin before parsing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using Debug = RenderSharp.Debug;

[System.Serializable]
public class LanguageData : kAsset
{

    /// <summary>
    /// When true, each language that reaches Done re-arms doLoadNextLanguage, so the whole order
    /// loads one language after another. When false, loading stops after the current language until
    /// DoLoadLanguage asks for another.
    /// </summary>
    public bool autoLoadNextLanguage = false;

    /// <summary>
    /// Holds one entry per configured language, in the order of the dbinit languages list. Each
    /// entry keeps its stage and the downloads its coroutines create. Entries are only appended, so
    /// their indices stay fixed and only pendingLanguageDataLoadOrder is permuted.
    /// </summary>
    public PendingLanguageDataLoad[] pendingLanguageDataLoad = new PendingLanguageDataLoad[0];
    /// <summary>
    /// Holds indices into pendingLanguageDataLoad that set the load priority. Both the state
    /// machine and DoLoadLanguage walk this array, so position 0 is loaded first and decides when
    /// initialization ends.
    /// </summary>
    private int[] pendingLanguageDataLoadOrder = new int[0];

    /// <summary>
    /// Works as a one-shot trigger: UpdateLanguageDataLoad clears it when it moves the first None
    /// entry in the order to DbinitLang, so each time it is set, exactly one language starts.
    /// </summary>
    private bool doLoadNextLanguage = false;

    private string doLoadLanguageId = "";

    /// <summary>
    /// Set by DoLoadLanguage and consumed by EndLanguageDataLoad. The next language to reach Done
    /// becomes the primary (or secondary) language, and the flag is then cleared.
    /// </summary>
    private bool languageChangeInbound = false;
    private bool secondaryLanguageChangeInbound = false;

    /// <summary>
    /// This is a deferred request consumed by Update: when doLoadLanguage is set, Update clears it
    /// and calls DoLoadLanguage with doLoadLanguageId and doLoadLanguagePrimaryLanguage.
    /// </summary>
    private bool doLoadLanguage = false;
    private bool doLoadLanguagePrimaryLanguage = false;

    #region Alapműködések

    public override void Initialize()
    {
        base.Initialize();

        string l_langId = null;
        this.pendingLanguageDataLoadOrder = new int[] { };
        // Every language listed under settings/languages in dbinit gets a language struct plus
        // popup and settings menu items. Its position i is appended to the order, so the order
        // starts as the identity 0..n-1.
        int l_length = kData.dbinit["settings"]["languages"].Count;
        for (int i = 0; i < l_length; ++i)
        {
            // Ids are lowercased here and in the two later loops, so the entries, the menus and
            // the default-language comparison all use the lowercase form.
            l_langId = ("" + kData.dbinit["settings"]["languages"][i]).ToLower();
            this.pendingLanguageDataLoadOrder = this.pendingLanguageDataLoadOrder.Concat(new int[] { i }).ToArray();
            kData.data.CreateLanguageStruct(l_langId);
            kData.popupMenu.AddPopupMenuLanguageItem(l_langId);
            kData.settingsPage.AddSettingsPageLanguageItem(l_langId);
        }

        // Swaps the default language into position 0 so it is loaded first. For example, languages
        // en, hu, de with default hu give the order 1, 0, 2. The swap relies on the order still
        // being the identity, so position i holds i. If no id equals kData.defaultLanguage, the
        // order stays unchanged and the first listed language leads.
        for (int i = 0; i < l_length; ++i)
        {
            l_langId = ("" + kData.dbinit["settings"]["languages"][i]).ToLower();
            if (l_langId == kData.defaultLanguage)
            {
                if (i > 0)
                {
                    int l_tmp = this.pendingLanguageDataLoadOrder[0];
                    this.pendingLanguageDataLoadOrder[0] = i;
                    this.pendingLanguageDataLoadOrder[i] = l_tmp;
                }
                break;
            }
        }

        // The pending entries are built in the original list order, so pendingLanguageDataLoad[k]
        // belongs to the k-th configured language, which is what the order indices refer to.
        for (int i = 0; i < l_length; ++i)
        {
            l_langId = ("" + kData.dbinit["settings"]["languages"][i]).ToLower();
            this.pendingLanguageDataLoad = this.pendingLanguageDataLoad.Concat(new PendingLanguageDataLoad[] { new PendingLanguageDataLoad(l_langId) }).ToArray();
        }

        kData.data.SortSupportedLanguages();

        // Arms the first load, so the next UpdateLanguageDataLoad call moves the language at order
        // position 0 to DbinitLang.
        this.doLoadNextLanguage = true;
    }

    public virtual void Update()
    {
        // The state machine runs before any deferred request is handled. A request handled here
        // therefore only reorders the queue, and its language starts on the following call.
        this.UpdateLanguageDataLoad();
        if (this.doLoadLanguage)
        {
            this.doLoadLanguage = false;
            this.DoLoadLanguage(this.doLoadLanguageId, this.doLoadLanguagePrimaryLanguage);
        }
    }
    #endregion

    /// <summary>
    /// Uppercases the part after the first underscore and keeps only the first two parts: pt_br
    /// becomes pt_BR and a_b_c becomes a_B. An id without an underscore is returned as given, and
    /// applying the method twice gives the same result.
    /// </summary>
    public static string GetUppercaseLanguageId(string langId)
    {
        string[] splits = langId.Split(new char[] { "_"[0] });
        if (splits.Length > 1)
            langId = splits[0] + "_" + splits[1].ToUpper();

        return langId;
    }

    /// <summary>
    /// Used to build file lookups and URLs. The id is uppercased first, so sr_la reaches the
    /// comparison as sr_LA, and whether it is then mapped to sr depends on how kData.StringsEqual
    /// compares case.
    /// </summary>
    public static string GetAlternateLanguageId(string langId)
    {
        langId = GetUppercaseLanguageId(langId);

        if (kData.StringsEqual(langId, "sr_la"))
            langId = "sr";

        return langId;
    }

    /// <summary>
    /// Unlike GetAlternateLanguageId, this compares the id as given, without uppercasing it first.
    /// </summary>
    public static bool IsAlternateLanguageId(string langId)
    {

        if (kData.StringsEqual(langId, "sr_la"))
            return true;

        return false;
    }

    /// <summary>
    /// Converts Serbian Cyrillic text to Latin script when the currently active language is sr_la;
    /// any other text is returned unchanged.
    /// </summary>
    public virtual string GetAlternateLanguageText(string _text)
    {
        if (kData.StringsEqual(kData.language.id, "sr_la"))
            _text = kConverter.SerbianCyrillicToLatin(_text);
        return _text;
    }
    /// <summary>
    /// Does the same conversion, but keyed on the given language id instead of the active one, so
    /// text can be converted while a non-active language loads. The loaders pass either the stored
    /// lowercase id or its uppercased form.
    /// </summary>
    public virtual string GetAlternateLanguageText(string _langId, string _text)
    {
        if (kData.StringsEqual(_langId, "sr_la"))
            _text = kConverter.SerbianCyrillicToLatin(_text);
        return _text;
    }

    #region Ablakok betöltése/megnyitása

    /// <summary>
    /// Both entry points only reorder the queue; the actual language switch happens later, in
    /// EndLanguageDataLoad.
    /// </summary>
    public virtual void LoadSecondaryLanguage(string langId)
    {
        DoLoadLanguage(langId, false);
    }
    public virtual void LoadLanguage(string langId)
    {
        DoLoadLanguage(langId, true);
    }
    /// <summary>
    /// In one pass over the order, finds the first entry still in None (the next one the state
    /// machine would start) and the requested language if it is also in None. It then swaps their
    /// order positions so the requested language starts next. For example, order 1, 0, 2 with
    /// stages Done, None, None and a request for index 2 finds positions 1 and 2, and the order
    /// becomes 1, 2, 0. If the requested language is not found or is not in None, nothing is
    /// reordered and no switch is queued.
    /// </summary>
    public virtual void DoLoadLanguage(string langId, bool primaryLanguage)
    {
        int l_index = 0;

        // elsőre van-e töltő
        int l_pendingIndex1 = -1;
        int l_pendingIndex1_L2 = -1;
        // elsőnek van-e kért nyelv
        int l_pendingIndex2 = -1;
        int l_pendingIndex2_L2 = -1;
        for (int i = 0; i < this.pendingLanguageDataLoad.Length && i < this.pendingLanguageDataLoadOrder.Length; ++i)
        {
            l_index = this.pendingLanguageDataLoadOrder[i];
            // Failed entries are put back to None so that a new request can restart them; they
            // then also count as candidates for the first None slot.
            if (this.pendingLanguageDataLoad[l_index].stage == PendingLanguageDataLoadStage.Error)
                this.pendingLanguageDataLoad[l_index].stage = PendingLanguageDataLoadStage.None;

            if (this.pendingLanguageDataLoad[l_index].stage == PendingLanguageDataLoadStage.None && l_pendingIndex1 == -1)
            {
                l_pendingIndex1 = l_index;
                l_pendingIndex1_L2 = i;
            }
            // The match uses ==, so only the exact lowercase id stored by Initialize is found.
            if (this.pendingLanguageDataLoad[l_index].langId == langId)
            {
                // Only a requested language in the None stage qualifies. A language that is
                // loading or Done is ignored, so no language switch is queued for it.
                if (this.pendingLanguageDataLoad[l_index].stage == PendingLanguageDataLoadStage.None)
                {
                    l_pendingIndex2 = l_index;
                    l_pendingIndex2_L2 = i;
                }
            }
        }
        // ha nem két azonos, és talált
        if (l_pendingIndex1 > -1 && l_pendingIndex2 > -1)
        {
            // csere
            this.pendingLanguageDataLoadOrder[l_pendingIndex2_L2] = l_pendingIndex1;
            // When the requested language is itself the first None entry, both writes put the same
            // values back and only the flags below take effect.
            this.pendingLanguageDataLoadOrder[l_pendingIndex1_L2] = l_pendingIndex2;

            // Arming the load lets the state machine start the entry at the earlier position on
            // its next call.
            this.doLoadNextLanguage = true;

            if (primaryLanguage)
                this.languageChangeInbound = true;
            else
                this.secondaryLanguageChangeInbound = true;
        }
    }

    /// <summary>
    /// Handles at most one entry per call: the scan stops at the first entry in the order whose
    /// stage is below Done, advances or polls it, then breaks. While no download exists for the
    /// current stage, it starts that stage's coroutine; afterwards it copies the download progress
    /// and moves on once the download is done. An entry in None with doLoadNextLanguage false
    /// matches no branch, so the queue waits at it until a request arms the load.
    /// </summary>
    public virtual void UpdateLanguageDataLoad()
    {
        int l_index = 0;
        for (int i = 0; i < this.pendingLanguageDataLoad.Length && i < this.pendingLanguageDataLoadOrder.Length; ++i)
        {
            l_index = this.pendingLanguageDataLoadOrder[i];

            if (this.pendingLanguageDataLoad[l_index].stage < PendingLanguageDataLoadStage.Done)
            {
                // start
                if (this.pendingLanguageDataLoad[l_index].stage == PendingLanguageDataLoadStage.None && this.doLoadNextLanguage)
                {
                    this.doLoadNextLanguage = false;
                    // Only marks the start; the dbinit coroutine is started on the following call.
                    // The name is set to a readable label for the entry.
                    this.pendingLanguageDataLoad[l_index].stage = PendingLanguageDataLoadStage.DbinitLang;
                    this.pendingLanguageDataLoad[l_index].name = this.pendingLanguageDataLoad[l_index].langId + " - Start!";
                    break;
                }
                // utasítások alap adatok
                else if (this.pendingLanguageDataLoad[l_index].stage == PendingLanguageDataLoadStage.DbinitLang)
                {
                    if (this.pendingLanguageDataLoad[l_index].dbinitData.GetDownload() != null)
                    {
                        // progress
                        this.pendingLanguageDataLoad[l_index].dbinitData.progress = this.pendingLanguageDataLoad[l_index].dbinitData.GetDownload().progress;
                        // kész
                        if (this.pendingLanguageDataLoad[l_index].dbinitData.GetDownload().isDone)
                        {
                            // hiba?
                            if (this.pendingLanguageDataLoad[l_index].dbinitData.GetDownload().error == null)
                                this.pendingLanguageDataLoad[l_index].stage = PendingLanguageDataLoadStage.XMLDataLang;
                            else
                            {
                                // Clearing the download means that, if the entry is later reset to
                                // None and requested again, a fresh download starts instead of the
                                // failed one being seen again. The waiting coroutine also checks
                                // for a cleared download.
                                this.pendingLanguageDataLoad[l_index].stage = PendingLanguageDataLoadStage.Error;
                                this.pendingLanguageDataLoad[l_index].dbinitData.SetDownload(null);
                            }
                        }
                        break;
                    }
                    else
                    {
                        // In Internal mode the coroutine has no yield on its path, so
                        // StartCoroutine runs it to the end at once and the stage can advance
                        // immediately. In External mode the coroutine stores its download and
                        // waits, and later calls poll that download above.
                        this.StartCoroutine(this.LoadDbinitLang(this.pendingLanguageDataLoad[l_index]));

                        if (kData.dataSource.accessMode != DataAccessMode.Internal)
                            break;
                        else
                            this.pendingLanguageDataLoad[l_index].stage = PendingLanguageDataLoadStage.XMLDataLang;
                    }
                    break;
                }
                // xml data
                else if (this.pendingLanguageDataLoad[l_index].stage == PendingLanguageDataLoadStage.XMLDataLang)
                {
                    if (this.pendingLanguageDataLoad[l_index].xmlData.GetDownload() != null)
                    {
                        // progress
                        this.pendingLanguageDataLoad[l_index].xmlData.progress = this.pendingLanguageDataLoad[l_index].xmlData.GetDownload().progress;
                        // kész
                        if (this.pendingLanguageDataLoad[l_index].xmlData.GetDownload().isDone)
                        {
                            // Download errors are not checked here, because LoadDataXMLLang itself
                            // retries with a second path and then falls back to parsing empty
                            // text.
                            this.pendingLanguageDataLoad[l_index].stage = PendingLanguageDataLoadStage.ServiceLang;
                        }
                        break;
                    }
                    else
                    {
                        this.StartCoroutine(this.LoadDataXMLLang(this.pendingLanguageDataLoad[l_index]));

                        if (kData.dataSource.accessMode != DataAccessMode.Internal)
                            break;
                        else
                            this.pendingLanguageDataLoad[l_index].stage = PendingLanguageDataLoadStage.ServiceLang;
                    }
                    break;
                }
                else if (this.pendingLanguageDataLoad[l_index].stage == PendingLanguageDataLoadStage.ServiceLang)
                {
                    if (this.pendingLanguageDataLoad[l_index].serviceData.GetDownload() != null)
                    {
                        // progress
                        this.pendingLanguageDataLoad[l_index].serviceData.progress = this.pendingLanguageDataLoad[l_index].serviceData.GetDownload().progress;
                        // kész
                        if (this.pendingLanguageDataLoad[l_index].serviceData.GetDownload().isDone)
                        {
                            // hiba?
                            if (this.pendingLanguageDataLoad[l_index].serviceData.GetDownload().error == null)
                                this.pendingLanguageDataLoad[l_index].stage = PendingLanguageDataLoadStage.Flag;
                            else
                            {
                                this.pendingLanguageDataLoad[l_index].stage = PendingLanguageDataLoadStage.Error;
                                this.pendingLanguageDataLoad[l_index].serviceData.SetDownload(null);
                            }
                        }
                        break;
                    }
                    else
                    {
                        this.StartCoroutine(this.LoadServiceLang(this.pendingLanguageDataLoad[l_index]));

                        // Unlike the earlier stages, the render player also reads service text
                        // from internal files, so in that case this stage advances at once as
                        // well.
                        if (kData.dataSource.accessMode != DataAccessMode.Internal && !kGlobals.renderPlayer)
                            break;
                        else
                            this.pendingLanguageDataLoad[l_index].stage = PendingLanguageDataLoadStage.Flag;
                    }
                    break;
                }
                // flag
                else if (this.pendingLanguageDataLoad[l_index].stage == PendingLanguageDataLoadStage.Flag)
                {
                    if (this.pendingLanguageDataLoad[l_index].flagLargeData.GetDownload() != null)
                    {
                        // progress
                        this.pendingLanguageDataLoad[l_index].flagLargeData.progress = this.pendingLanguageDataLoad[l_index].flagLargeData.GetDownload().progress;
                        // kész
                        if (this.pendingLanguageDataLoad[l_index].flagLargeData.GetDownload().isDone)
                            this.EndLanguageDataLoad(l_index);
                        break;
                    }
                    else
                    {
                        // A missing flag only logs a warning inside LoadFlag and uses the default
                        // texture, so this stage never sets Error.
                        this.StartCoroutine(this.LoadFlag(this.pendingLanguageDataLoad[l_index]));

                        if (kData.dataSource.accessMode != DataAccessMode.Internal && !kGlobals.renderPlayer)
                            break;
                        else
                            this.EndLanguageDataLoad(l_index);
                    }
                    break;
                }
                // A stage below Done that none of the branches handle also stops the scan here, so
                // later languages wait behind it.
                break;
            }
        }

        if (pendingLanguageDataLoad.Length > 0 && pendingLanguageDataLoadOrder.Length > 0)
        {
            // Initialization ends when the language at order position 0 is Done. With the order
            // set by Initialize this is the default language, but DoLoadLanguage can move another
            // None language into that slot before loading starts.
            if (!this.initialized && this.pendingLanguageDataLoad[this.pendingLanguageDataLoadOrder[0]].stage == PendingLanguageDataLoadStage.Done)
                EndInitialization();
        }
    }

    /// <summary>
    /// i is an index into pendingLanguageDataLoad, not an order position. Any pending switch
    /// flagged by DoLoadLanguage goes to this language, whichever it is, and each flag is cleared
    /// so it applies once.
    /// </summary>
    private void EndLanguageDataLoad(int i)
    {
        this.pendingLanguageDataLoad[i].stage = PendingLanguageDataLoadStage.Done;
        this.pendingLanguageDataLoad[i].name = this.pendingLanguageDataLoad[i].langId + " - Done!";

        if (this.languageChangeInbound)
        {
            kData.control.SetLanguage(this.pendingLanguageDataLoad[i].langId);
            this.languageChangeInbound = false;
        }
        if (this.secondaryLanguageChangeInbound)
        {
            kData.control.SetSecondaryLanguage(this.pendingLanguageDataLoad[i].langId);
            this.secondaryLanguageChangeInbound = false;
        }

        if (autoLoadNextLanguage)
        {
            this.doLoadNextLanguage = true;
        }
    }
    #endregion


    #region Szolgáltatás szöveg, Dbinit adatok, XmlData
    /// <summary>
    /// Reads the service_lang text for one language, from internal files in Internal mode or on the
    /// render player, and otherwise by download. The text passes through GetAlternateLanguageText
    /// before ParseServiceLang. Every failure sets the data source loading state to Error, raises
    /// the load error event and logs, but leaves the entry's stage to the state machine.
    /// </summary>
    private IEnumerator LoadServiceLang(PendingLanguageDataLoad pendingLanguageDataLoad)
    {
        string l_langId = pendingLanguageDataLoad.langId;

        if (kData.dataSource.accessMode == DataAccessMode.Internal || kGlobals.renderPlayer)
        {
            // The lookup key is the uppercased alternate id, so pt_br looks up pt_BR. This first
            // branch also parses under the uppercased id, while the second branch parses under the
            // id as stored.
            InternalFileLanguageStruct l_internalFileLanguageStruct = kData.dataSource.GetInternalLanguageFiles(LanguageData.GetUppercaseLanguageId(LanguageData.GetAlternateLanguageId(l_langId)));
            if (l_internalFileLanguageStruct != null && l_internalFileLanguageStruct.service)
            {
                if (!kData.data.ParseServiceLang(LanguageData.GetUppercaseLanguageId(l_langId), this.GetAlternateLanguageText(LanguageData.GetUppercaseLanguageId(l_langId), l_internalFileLanguageStruct.service.text)))
                {
                    kData.dataSource.SetLoadingState(DataLoadingState.Error);
                    kData.events.DoDataLoadError("");
                    Debug.LogError(kLogMessages.ERR_DATA_FORMATERROR_SERVICE_LANG + " (" + LanguageData.GetUppercaseLanguageId(l_langId) + ")", this);
                    yield break;
                }
            }
            else if ((l_internalFileLanguageStruct = kData.dataSource.GetInternalLanguageFiles(LanguageData.GetAlternateLanguageId(l_langId))) != null && l_internalFileLanguageStruct.service)
            {
                if (!kData.data.ParseServiceLang(l_langId, this.GetAlternateLanguageText(l_langId, l_internalFileLanguageStruct.service.text)))
                {
                    kData.dataSource.SetLoadingState(DataLoadingState.Error);
                    kData.events.DoDataLoadError("");
                    Debug.LogError(kLogMessages.ERR_DATA_FORMATERROR_SERVICE_LANG + " (" + l_langId + ")", this);
                    yield break;
                }
            }
            else
            {
                kData.dataSource.SetLoadingState(DataLoadingState.Error);
                kService.events.DoDataLoadError("");
                Debug.LogError(kLogMessages.ERR_DATA_LOADERROR_SERVICE_LANG + " (" + l_langId + ")", this);
                yield break;
            }
        }
        else if (kData.dataSource.accessMode == DataAccessMode.External)
        {
            // The service directory depends on the bundle path: DIRECTORY_SERVICE_MODIFIED when
            // kUtils.StringEmpty reports it empty, DIRECTORY_SERVICE_RELATIVE otherwise. The file
            // is js/languages/<alternate id>/service_lang.txt beneath that directory.
            string l_url = kData.dataSource.GetFileUrl((kUtils.StringEmpty(kData.dataSource.GetBundlePath()) ? kConstants.DIRECTORY_SERVICE_MODIFIED : kConstants.DIRECTORY_SERVICE_RELATIVE) + "/js/languages/" + LanguageData.GetAlternateLanguageId(l_langId) + "/service_lang.txt");

            // The download is stored on the entry so that UpdateLanguageDataLoad can report its
            // progress and notice when it is done.
            pendingLanguageDataLoad.serviceData.SetDownload(kData.downloadManager.CreateDownload(l_url));
            yield return this.StartCoroutine(pendingLanguageDataLoad.serviceData.GetDownload().WaitForDownload());
            if (string.IsNullOrEmpty(pendingLanguageDataLoad.serviceData.GetDownload().error))
            {
                if (!kData.data.ParseServiceLang(l_langId, this.GetAlternateLanguageText(l_langId, pendingLanguageDataLoad.serviceData.GetDownload().text)))
                {
                    kData.dataSource.SetLoadingState(DataLoadingState.Error);
                    kData.events.DoDataLoadError(l_url);
                    Debug.LogError(kLogMessages.ERR_DATA_FORMATERROR_SERVICE_LANG + " (" + l_url + ")", this);
                    yield break;
                }
            }
            else
            {
                kData.dataSource.SetLoadingState(DataLoadingState.Error);
                kData.events.DoDataLoadError(l_url, pendingLanguageDataLoad.serviceData.GetDownload().error);
                Debug.LogError(kLogMessages.ERR_DATA_LOADERROR_SERVICE_LANG + " (" + l_url + ")", this);
                yield break;
            }
        }
    }

    /// <summary>
    /// Uses the same lookup, text conversion and error handling as LoadServiceLang, but for the
    /// dbinit_lang text. Only Internal mode reads internal files here, without the render player
    /// check. External files are resolved through GetProjectRelativePath under
    /// languages/&lt;alternate id&gt;/.
    /// </summary>
    private IEnumerator LoadDbinitLang(PendingLanguageDataLoad pendingLanguageDataLoad)
    {
        string l_langId = pendingLanguageDataLoad.langId;

        switch (kData.dataSource.accessMode)
        {
            case DataAccessMode.Internal:
                InternalFileLanguageStruct l_internalFileLanguageStruct = kData.dataSource.GetInternalLanguageFiles(LanguageData.GetUppercaseLanguageId(LanguageData.GetAlternateLanguageId(l_langId)));
                if (l_internalFileLanguageStruct != null && l_internalFileLanguageStruct.dbinit)
                {
                    if (!kData.data.ParseDbinitLang(LanguageData.GetUppercaseLanguageId(l_langId), this.GetAlternateLanguageText(LanguageData.GetUppercaseLanguageId(l_langId), l_internalFileLanguageStruct.dbinit.text)))
                    {
                        kData.dataSource.SetLoadingState(DataLoadingState.Error);
                        kData.events.DoDataLoadError("");
                        Debug.LogError(kLogMessages.ERR_DATA_FORMATERROR_DBINIT_LANG + " (" + LanguageData.GetUppercaseLanguageId(l_langId) + ")", this);
                        yield break;
                    }
                }
                else if ((l_internalFileLanguageStruct = kData.dataSource.GetInternalLanguageFiles(LanguageData.GetAlternateLanguageId(l_langId))) != null && l_internalFileLanguageStruct.dbinit)
                {
                    if (!kData.data.ParseDbinitLang(l_langId, this.GetAlternateLanguageText(l_langId, l_internalFileLanguageStruct.dbinit.text)))
                    {
                        kData.dataSource.SetLoadingState(DataLoadingState.Error);
                        kData.events.DoDataLoadError("");
                        Debug.LogError(kLogMessages.ERR_DATA_FORMATERROR_DBINIT_LANG + " (" + l_langId + ")", this);
                        yield break;
                    }
                }
                else
                {
                    kData.dataSource.SetLoadingState(DataLoadingState.Error);
                    kData.events.DoDataLoadError("");
                    Debug.LogError(kLogMessages.ERR_DATA_LOADERROR_DBINIT_LANG + " (" + l_langId + ")", this);
                    yield break;
                }
                break;

            case DataAccessMode.External:
                string l_url = kData.dataSource.GetFileUrl(kData.dataSource.GetProjectRelativePath("languages/" + LanguageData.GetAlternateLanguageId(l_langId) + "/dbinit_lang.txt"));
                pendingLanguageDataLoad.dbinitData.SetDownload(kData.downloadManager.CreateDownload(l_url));
                yield return this.StartCoroutine(pendingLanguageDataLoad.dbinitData.GetDownload().WaitForDownload());

                // UpdateLanguageDataLoad sets the download to null when it sees that it failed, so
                // it is checked again after the wait; when it has been cleared, nothing is parsed
                // or reported here.
                if (pendingLanguageDataLoad.dbinitData.GetDownload() != null)
                {
                    if (string.IsNullOrEmpty(pendingLanguageDataLoad.dbinitData.GetDownload().error))
                    {
                        if (!kData.data.ParseDbinitLang(l_langId, this.GetAlternateLanguageText(l_langId, pendingLanguageDataLoad.dbinitData.GetDownload().text)))
                        {
                            kData.dataSource.SetLoadingState(DataLoadingState.Error);
                            kData.events.DoDataLoadError(l_url);
                            Debug.LogError(kLogMessages.ERR_DATA_FORMATERROR_DBINIT_LANG + " (" + l_url + ")", this);
                            yield break;
                        }
                    }
                    else
                    {
                        kData.dataSource.SetLoadingState(DataLoadingState.Error);
                        kData.events.DoDataLoadError(l_url, pendingLanguageDataLoad.dbinitData.GetDownload().error);
                        Debug.LogError(kLogMessages.ERR_DATA_LOADERROR_DBINIT_LANG + " (" + l_url + ")", this);
                        yield break;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Loads the per-language data.xml text and hands it to kService.data.ParseDataXMLLang. A
    /// missing file is not an error by itself: the text stays empty, a warning is logged, and only
    /// a parse failure flags the load as failed.
    /// </summary>
    private IEnumerator LoadDataXMLLang(PendingLanguageDataLoad pendingLanguageDataLoad)
    {
        string l_text = "";
        string l_langId = pendingLanguageDataLoad.langId;

        switch (kData.dataSource.accessMode)
        {
            case DataAccessMode.Internal:
                InternalFileLanguageStruct l_internalFileLanguageStruct = kData.dataSource.GetInternalLanguageFiles(LanguageData.GetUppercaseLanguageId(LanguageData.GetAlternateLanguageId(l_langId)));
                if (l_internalFileLanguageStruct != null && l_internalFileLanguageStruct.dataXML)
                    l_text = this.GetAlternateLanguageText(LanguageData.GetUppercaseLanguageId(l_langId), l_internalFileLanguageStruct.dataXML.text);
                else
                    l_internalFileLanguageStruct = kData.dataSource.GetInternalLanguageFiles(LanguageData.GetAlternateLanguageId(l_langId));

                // This check also passes when the first lookup found the file, so the text is then
                // read again and converted under the stored id instead of the uppercased one.
                if (l_internalFileLanguageStruct != null && l_internalFileLanguageStruct.dataXML)
                    l_text = this.GetAlternateLanguageText(l_langId, l_internalFileLanguageStruct.dataXML.text);

                if (kService.data.ParseDataXMLLang(l_langId, l_text))
                {
                    // On success, Internal mode calls AddPopupMenuLanguageItem for the language,
                    // which Initialize also did, while External mode calls SortLanguages instead.
                    kData.popupMenu.AddPopupMenuLanguageItem(l_langId);
                }
                else
                {
                    kData.dataSource.SetLoadingState(DataLoadingState.Error);
                    kService.events.DoDataLoadError("");
                    Debug.LogError(kLogMessages.ERR_DATA_FORMATERROR_DATA_XML + " (" + l_langId + ")", this);
                    yield break;
                }

                // Reached only after a successful parse, so this warning marks a language whose
                // data.xml was absent but whose empty text the parser accepted.
                if (l_internalFileLanguageStruct == null || !l_internalFileLanguageStruct.dataXML)
                    Debug.LogWarning(kLogMessages.WRN_DATA_LOADERROR_DATA_XML + " (" + l_langId + ")", this);
                break;

            case DataAccessMode.External:
                string l_url = kData.dataSource.GetFileUrl(kData.dataSource.GetProjectRelativePath("languages/" + LanguageData.GetAlternateLanguageId(l_langId) + "/data/data.xml"));
                pendingLanguageDataLoad.xmlData.SetDownload(kData.downloadManager.CreateDownload(l_url));
                yield return this.StartCoroutine(pendingLanguageDataLoad.xmlData.GetDownload().WaitForDownload());
                if (pendingLanguageDataLoad.xmlData.GetDownload() != null)
                {
                    if (string.IsNullOrEmpty(pendingLanguageDataLoad.xmlData.GetDownload().error))
                        l_text = this.GetAlternateLanguageText(l_langId, pendingLanguageDataLoad.xmlData.GetDownload().text);
                    else
                    {
                        // Makes a second attempt from the path built with GetUppercaseLanguageId
                        // applied to the alternate id. l_url is overwritten, so any later error
                        // message names this second URL.
                        l_url = kData.dataSource.GetFileUrl(kData.dataSource.GetProjectRelativePath("languages/" + LanguageData.GetUppercaseLanguageId(LanguageData.GetAlternateLanguageId(l_langId)) + "/data/data.xml"));
                        pendingLanguageDataLoad.xmlData.SetDownload(kData.downloadManager.CreateDownload(l_url));
                        yield return this.StartCoroutine(pendingLanguageDataLoad.xmlData.GetDownload().WaitForDownload());
                        if (string.IsNullOrEmpty(pendingLanguageDataLoad.xmlData.GetDownload().error))
                            l_text = this.GetAlternateLanguageText(l_langId, pendingLanguageDataLoad.xmlData.GetDownload().text);
                        else
                            Debug.LogWarning(kLogMessages.WRN_DATA_LOADERROR_DATA_XML + " (" + l_url + ")", this);
                    }
                }

                if (kService.data.ParseDataXMLLang(l_langId, l_text))
                {
                    kData.data.SortLanguages();
                }
                else
                {
                    kData.dataSource.SetLoadingState(DataLoadingState.Error);
                    kData.events.DoDataLoadError(l_url);
                    Debug.LogError(kLogMessages.ERR_DATA_FORMATERROR_DATA_XML + " (" + l_url + ")", this);
                    yield break;
                }
                break;
        }
    }

    #endregion


    #region Zászló
    /// <summary>
    /// Sets the large flag texture on the language's LanguageStruct; if that struct is missing,
    /// nothing is loaded. A missing or failed flag falls back to the Flag Default Large texture
    /// from Resources with a warning, so a flag problem never marks the language as failed.
    /// </summary>
    private IEnumerator LoadFlag(PendingLanguageDataLoad pendingLanguageDataLoad)
    {
        string l_langId = pendingLanguageDataLoad.langId;
        LanguageStruct l_langStruct = kData.data.GetLanguageStruct(l_langId);

        if (l_langStruct != null)
        {
            if (kData.dataSource.accessMode == DataAccessMode.Internal || kGlobals.renderPlayer)
            {
                InternalFileLanguageStruct l_internalFileLanguageStruct = kData.dataSource.GetInternalLanguageFiles(LanguageData.GetUppercaseLanguageId(LanguageData.GetAlternateLanguageId(l_langId)));

                // nagy
                if (l_internalFileLanguageStruct != null && l_internalFileLanguageStruct.largeFlag)
                    l_langStruct.flags.large = l_internalFileLanguageStruct.largeFlag;
                else
                {
                    l_internalFileLanguageStruct = kData.dataSource.GetInternalLanguageFiles(LanguageData.GetAlternateLanguageId(l_langId));
                    if (l_internalFileLanguageStruct != null && l_internalFileLanguageStruct.largeFlag)
                        l_langStruct.flags.large = l_internalFileLanguageStruct.largeFlag;
                    else
                    {
                        Debug.LogWarning(kLogMessages.WRN_FLAG_LARGE_LOADERROR + " (" + l_langId + ")", this);
                        l_langStruct.flags.large = Resources.Load("Textures/Flags/Large/Flag Default Large", typeof(Texture2D)) as Texture2D;
                    }
                }
            }
            else if (kData.dataSource.accessMode == DataAccessMode.External)
            {
                // nagy
                string l_urlLarge = kData.dataSource.GetFileUrl((kUtils.StringEmpty(kData.dataSource.GetBundlePath()) ? kConstants.DIRECTORY_SERVICE_MODIFIED : kConstants.DIRECTORY_SERVICE_RELATIVE) + "/flags/large/flag_" + LanguageData.GetAlternateLanguageId(l_langId) + ".png");

                // The flag comes from flags/large/flag_<alternate id>.png under the same choice of
                // service directory as service_lang.txt. The download is stored on the entry so
                // the state machine can poll its progress.
                pendingLanguageDataLoad.flagLargeData.SetDownload(kData.downloadManager.CreateDownload(l_urlLarge));
                yield return this.StartCoroutine(pendingLanguageDataLoad.flagLargeData.GetDownload().WaitForDownload());
                if (pendingLanguageDataLoad.flagLargeData.GetDownload().isDone)
                {
                    if (string.IsNullOrEmpty(pendingLanguageDataLoad.flagLargeData.GetDownload().error))
                        l_langStruct.flags.large = pendingLanguageDataLoad.flagLargeData.GetDownload().texture;
                    else
                    {
                        Debug.LogWarning(kLogMessages.WRN_FLAG_LARGE_LOADERROR + " (" + l_urlLarge + ")", this);
                        l_langStruct.flags.large = Resources.Load("Textures/Flags/Large/Flag Default Large", typeof(Texture2D)) as Texture2D;
                    }
                }
            }
        }
    }
    #endregion
}
