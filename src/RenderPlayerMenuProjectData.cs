/*
 * Holds one menu project: its id, localized titles and keywords, language and icon lists, preview
 * image with its load state, priority, categories and filter state. Most lookups come as an
 * overload taking an explicit array plus a wrapper that uses serializedData's arrays when it is
 * present and the component's own arrays otherwise. The title and keyword setters choose the entry
 * for kGlobals.languageId; SetKeyword also rebuilds keywordList. LoadImage fetches the preview
 * through k.downloadManager and tracks progress in imageState.
 */
using UnityEngine;

using System.Collections;
using System.Linq;
using System;


[Serializable]
public class RenderPlayerMenuProjectData : RenderPlayerMenuData {
    public string id;

    public SerializableRenderPlayerMenuProjectData serializedData;

    public GUITextData title = new GUITextData();

    public bool available = false;

    public RenderPlayerMenuProjectDataFilterState filterState;

    public Texture2D image = null;
    public RenderPlayerMenuProjectDataImageState imageState;
    /// <summary>
    /// -1 means no load is pending. SetImage and a successful LoadImage both set it back to -1.
    /// </summary>
    public float imageLoadingPriority = -1;

    public float priority = 0;

    public string[] keywordList = new string[0];
    public GUITextData keyword = new GUITextData();

    public RenderPlayerMenuMainCategoryData mainCategory = null;
    public RenderPlayerMenuSubCategoryData subCategory = null;
    public RenderPlayerMenuSyntheticCategoryData mainSyntheticCategory = null;

    public GUITextLanguageData[] titles = new GUITextLanguageData[0];
    public string[] languages = new string[0];
    public string[] icons = new string[0];
    public GUITextLanguageData[] keywords = new GUITextLanguageData[0];

    public RenderPlayerMenuSyntheticCategoryData[] syntheticCategories = new RenderPlayerMenuSyntheticCategoryData[0];

    public WWW wwwImage = null;

    /// <summary>
    /// Holds the download in progress or the last failed one. It is cleared after a success, so a
    /// later call with the same URL downloads again.
    /// </summary>
    DownloadStruct downloadImage = null;
    public override void Awake() {
        base.Awake();
    }

    public override void Start() {
        base.Start();
    }

    /// <summary>
    /// Exact, case-sensitive match against serializedData's languages when present, otherwise
    /// against the component's own list.
    /// </summary>
    public virtual bool HasLanguage(string languageId) {
        if (serializedData) {
            return HasLanguage(languageId, serializedData.languages);
        }
        else {
            return HasLanguage(languageId, languages);
        }
    }

    public virtual bool HasLanguage(string languageId, string[] _languages) {
        int i = 0;

        for (i = 0; i < _languages.Length; i++) {
            if (_languages[i] == languageId) {
                return true;
            }
        }

        return false;
    }

    public virtual bool HasIcon(string iconId) {
        if (serializedData) {
            return HasIcon(iconId, serializedData.icons);
        }
        else {
            return HasIcon(iconId, icons);
        }
    }

    public virtual bool HasIcon(string iconId, string[] _icons) {
        int i = 0;

        for (i = 0; i < _icons.Length; i++) {
            if (_icons[i] == iconId) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Requires available to be true; every filter state except Denied lets the project through.
    /// </summary>
    public virtual bool IsVisible() {
        return available && filterState != RenderPlayerMenuProjectDataFilterState.Denied;
    }

    /// <summary>
    /// Takes effect only while the stored priority is above -1. At the default of -1, or after an
    /// image has been set, the call changes nothing.
    /// </summary>
    public virtual void SetImageLoadPriority(float priority) {
        if (imageLoadingPriority > -1) {
            imageLoadingPriority = priority;
        }
    }

    public virtual float GetImageLoadPriority() {
        return imageLoadingPriority;
    }

    /// <summary>
    /// Storing the texture also marks loading as finished by resetting the priority to -1.
    /// </summary>
    public virtual void SetImage(Texture2D _image) {
        image = _image;
        imageLoadingPriority = -1;
    }

    public virtual void ResetText() {
        SetTitle();
        SetKeyword();
    }

    /// <summary>
    /// Replaces the keyword with the same language id in place, otherwise appends it.
    /// </summary>
    public virtual void AddKeyword(GUITextLanguageData _keyword) {
        int i = 0;
        for (i = 0; i < keywords.Length; i++) {
            if (keywords[i].id == _keyword.id) {
                keywords[i] = _keyword;
                return;
            }
        }
        keywords = keywords.Concat(new GUITextLanguageData[] { _keyword }).ToArray();
    }

    public virtual void AddTitle(GUITextLanguageData _title) {
        int i = 0;
        for (i = 0; i < titles.Length; i++) {
            if (titles[i].id == _title.id) {
                titles[i] = _title;
                return;
            }
        }
        titles = titles.Concat(new GUITextLanguageData[] { _title }).ToArray();
    }

    public virtual void SetTitle() {
        SetTitle(kGlobals.languageId);
    }

    public virtual void SetTitle(int index) {
        if (serializedData) {
            SetTitle(index, serializedData.titles);
        }
        else {
            SetTitle(index, titles);
        }
    }

    public virtual void SetTitle(int index, GUITextLanguageData[] _titles) {
        if (index >= 0 && index < _titles.Length) {
            title.Set(_titles[index].label);
        }
    }

    public virtual GUITextData GetTitle(string langId) {
        return GetTitle(langId, false);
    }

    /// <summary>
    /// Setting ignoreSerializedData forces the component's own titles even when serializedData is
    /// present.
    /// </summary>
    public virtual GUITextData GetTitle(string langId, bool ignoreSerializedData) {
        if (serializedData && !ignoreSerializedData) {
            return GetTitle(langId, serializedData.titles);
        }
        else {
            return GetTitle(langId, titles);
        }

    }

    public void UpdateTitle() {
        title.SetText(GetTitle(kGlobals.languageId));
    }

    /// <summary>
    /// Returns the first label whose id equals langId and whose text is non-empty. If there is
    /// none, it retries once with "en", and returns null when "en" has no usable label either. E.g.
    /// asking for "de" with only an "en" entry returns the English label.
    /// </summary>
    public virtual GUITextData GetTitle(string langId, GUITextLanguageData[] _titles) {
        int i = 0;

        for (i = 0; i < _titles.Length; i++) {
            if (_titles[i].id == langId && _titles[i].label.text != "") {
                return _titles[i].label;
            }
        }

        if (langId != "en") {
            return GetTitle("en", _titles); ;
        }
        else {
            return null;
        }
    }

    public virtual GUITextData GetKeyword(string langId) {
        return GetKeyword(langId, false);
    }

    public virtual GUITextData GetKeyword(string langId, bool ignoreSerializedData) {
        if (serializedData && !ignoreSerializedData) {
            return GetKeyword(langId, serializedData.keywords);
        }
        else {
            return GetKeyword(langId, keywords);
        }

    }

    /// <summary>
    /// Exact id match only, with no English fallback; returns null when nothing matches.
    /// </summary>
    public virtual GUITextData GetKeyword(string langId, GUITextLanguageData[] _keywords) {
        int i = 0;

        for (i = 0; i < _keywords.Length; i++) {
            if (_keywords[i].id == langId) {
                return _keywords[i].label;
            }
        }

        return null;
    }

    public virtual string GetTitleText() {
        return GetTitleText(kGlobals.languageId);
    }

    public virtual string GetTitleText(string langId) {
        return GetTitleText(langId, false);
    }

    public virtual string GetTitleText(string langId, GUIStyle labelStyle, int maxWidth) {
        return GetTitleText(langId, false, labelStyle, maxWidth);
    }

    /// <summary>
    /// Searches the component's own titles first, then serializedData's. A label found only through
    /// serializedData is appended to titles under langId, so the next call finds it locally.
    /// Because GetTitle falls back to English, that cached entry can hold English text under
    /// another id.
    /// </summary>
    public virtual string GetTitleText(string langId, bool ignoreSerializedData, GUIStyle labelStyle, int maxWidth) {
        GUITextData tmpText = GetTitle(langId, true);

        if (tmpText == null) {
            tmpText = GetTitle(langId, false);

            if (tmpText != null) {
                titles = titles.Concat(new GUITextLanguageData[] { new GUITextLanguageData(langId, tmpText) }).ToArray();
            }
        }

        // If GetText for this font size and width returns "", the raw text is passed through
        // kConverter.TextToRTL with the width and style, stored back with SetText and returned.
        if (tmpText != null) {
            string txt = tmpText.GetText(labelStyle.fontSize, maxWidth);
            if (txt != "") {
                return txt;
            }
            else {
                string txtN = kConverter.TextToRTL(tmpText.rawText, (float)maxWidth, labelStyle);
                tmpText.SetText(txtN, labelStyle.fontSize, maxWidth);

                return txtN;
            }
        }
        else {
            return "";
        }
    }

    /// <summary>
    /// Falls back to serializedData's own GetTitleText when no label is found, and to "" when
    /// serializedData is null.
    /// </summary>
    public virtual string GetTitleText(string langId, bool ignoreSerializedData) {
        GUITextData tmpText = GetTitle(langId, ignoreSerializedData);
        if (tmpText != null) {
            return tmpText.GetText();
        }
        else {
            if (serializedData != null) {
                return serializedData.GetTitleText(langId);
            }
        }
        return "";
    }

    public virtual string GetKeywordText(string langId) {
        return GetKeywordText(langId, false);
    }

    /// <summary>
    /// Returns the raw keyword text, falling back to serializedData and then to "".
    /// </summary>
    public virtual string GetKeywordText(string langId, bool ignoreSerializedData) {
        GUITextData tmpText = GetKeyword(langId, ignoreSerializedData);
        if (tmpText != null) {
            return tmpText.GetRawText();
        }
        else {
            if (serializedData != null) {
                return serializedData.GetKeywordText(langId);
            }
        }
        return "";
    }

    public virtual void SetTitle(string langId) {
        if (serializedData) {
            SetTitle(langId, serializedData.titles);
        }
        else {
            SetTitle(langId, titles);
        }
    }

    /// <summary>
    /// Uses the first title whose id equals langId. Failing that, if langId is "", "en" or "hu",
    /// the first title is used regardless of its id. Any other unmatched langId, or an empty array,
    /// leaves title unchanged.
    /// </summary>
    public virtual void SetTitle(string langId, GUITextLanguageData[] _titles) {
        int i = 0;
        int j = 0;
        string[] defaultLangs = new string[] { "", "en", "hu" };

        for (i = 0; i < defaultLangs.Length; i++) {
            for (j = 0; j < _titles.Length; j++) {
                if (kUtils.StringsEqual(_titles[j].id, langId) || kUtils.StringsEqual(defaultLangs[i], langId)) {
                    title.Set(_titles[j].label);
                    title.GetText();
                    return;
                }
            }
        }
    }

    public virtual void SetKeyword() {
        SetKeyword(kGlobals.languageId);
    }

    public virtual void SetKeyword(string langId) {
        if (serializedData) {
            SetKeyword(langId, serializedData.keywords);
        }
        else {
            SetKeyword(langId, keywords);
        }
    }

    /// <summary>
    /// Selects an entry the same way SetTitle does, but stores a reference to the chosen label
    /// instead of calling Set on it. It then rebuilds keywordList from that label.
    /// </summary>
    public virtual void SetKeyword(string langId, GUITextLanguageData[] _keywords) {
        int i = 0;
        int j = 0;
        string[] defaultLangs = new string[] { "", "en", "hu" };

        for (i = 0; i < defaultLangs.Length; i++) {
            for (j = 0; j < _keywords.Length; j++) {
                if (kUtils.StringsEqual(_keywords[j].id, langId) || kUtils.StringsEqual(defaultLangs[i], langId)) {
                    keyword = _keywords[j].label;
                    SplitKeyword();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Splits the raw text on commas and trims each piece, e.g. "red, blue ,green" gives red, blue
    /// and green. Empty text gives one empty entry.
    /// </summary>
    public virtual void SplitKeyword() {
        int i = 0;
        keywordList = keyword.rawText.Split(","[0]);
        for (i = 0; i < keywordList.Length; i++) {
            keywordList[i] = keywordList[i].Trim();
        }
    }

    /// <summary>
    /// Does nothing outside play mode. A new download starts when none is held, the URL differs, or
    /// the held download failed; a call for the URL that is still downloading returns at once.
    /// </summary>
    public virtual IEnumerator LoadImage(string imageUrl) {
        if (Application.isPlaying) {
            if (downloadImage == null || downloadImage.url != imageUrl || !string.IsNullOrEmpty(downloadImage.error)) {
                imageState = RenderPlayerMenuProjectDataImageState.Downloading;

                downloadImage = k.downloadManager.CreateDownload(imageUrl);
                yield return StartCoroutine(downloadImage.WaitForDownload());

                if (string.IsNullOrEmpty(downloadImage.error)) {
                    imageState = RenderPlayerMenuProjectDataImageState.Done;
                    imageLoadingPriority = -1;
                    image = downloadImage.texture;
                    downloadImage = null;
                }
                else {
                    // The failed download is kept, so a retry with the same URL sees the error and
                    // downloads again.
                    imageState = RenderPlayerMenuProjectDataImageState.Error;
                    Debug.Log(gameObject.name + " image Load ERROR - " + imageUrl);
                }
            }
        }
    }

    /// <summary>
    /// Builds an asset path from the id, e.g. id "p1" gives
    /// "Assets/External/Textures/images_low/p1.jpg".
    /// </summary>
    public virtual string GetImagePath() {
        string PATH_ICONS = "Assets/External/Textures/images_low/";
        string ID = id;
        string TYPE = ".jpg";
        return PATH_ICONS + ID + TYPE;
    }

    /// <summary>
    /// Rebuilds the array without the given category and, for each matching entry, tells that
    /// category to remove this project, so both sides drop the link. A category that is not in the
    /// array causes no call.
    /// </summary>
    public virtual void RemoveSyntheticCategory(RenderPlayerMenuSyntheticCategoryData syntheticCategory) {
        int i = 0;

        RenderPlayerMenuSyntheticCategoryData[] newArray = new RenderPlayerMenuSyntheticCategoryData[0];

        for (i = 0; i < syntheticCategories.Length; i++) {
            if (syntheticCategories[i] == syntheticCategory) {
                syntheticCategory.RemoveProject(this);
            }
            else {
                newArray = newArray.Concat(new RenderPlayerMenuSyntheticCategoryData[] { syntheticCategories[i] }).ToArray();
            }
        }

        syntheticCategories = newArray;
    }
}
