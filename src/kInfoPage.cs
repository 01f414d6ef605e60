/*
 * Shows one info entry as a page of parsed HTML blocks and lets the user select paragraphs for
 * copying and exercise export. SetInfo passes the entry's label text to SetHtmlText, which parses
 * it twice: htmlBlocks, whose text may be rewrapped for display, and unwrappedHtmlBlocks, which
 * keeps the parsed text, with one InfoPageBlockState per block at the same index. Content draws
 * the blocks on each GUI event and turns a press and release at one point into a selection toggle.
 * Update handles clicks flagged by ClickPageBlock and a delayed automatic selection of a bold
 * paragraph.
 */
using System;
using System.Linq;
using UnityEngine;

#pragma warning disable

[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/GUI/InfoPage")]
public class kInfoPage : kPage {
    // properties
    // reference
    private InfoStruct         currentInfo;
    /// <summary>
    /// Blocks as drawn. WordWrapBlocks may replace their text with versions built from the
    /// unwrappedHtmlBlocks entry at the same index. Other methods index this array with
    /// infoPageBlockStates indexes, so all three arrays must keep one entry per parsed block.
    /// </summary>
    private HTMLBlock[]        htmlBlocks                                 = new HTMLBlock[0];
    private InfoPageBlockState[] infoPageBlockStates                      = new InfoPageBlockState[0];
    /// <summary>
    /// Built lazily in Content when null. OnSkinChanged and OnLanguageChanged null both, so they
    /// are rebuilt from the current skin on the next draw.
    /// </summary>
    public GUIStyle            paragraphStyle;
    public GUIStyle            paragraphSelectedStyle;

    // private
    // resource
    private HTMLBlock[]        unwrappedHtmlBlocks                        = new HTMLBlock[0];
    public Texture2D           selectedBackground;
    /// <summary>
    /// Latch that makes Ctrl+C copy once per press in Content. Any Ctrl key-down that does not copy
    /// clears it, including Ctrl+C while a text hint is shown.
    /// </summary>
    public bool                textCopiedToClipboard;
    private GUIHierarchyInfoPage   guiHierarchyInfoPage;
    /// <summary>
    /// Countdown in seconds, where zero or less means idle. SelectInfoPageBlockTextWithBoldTag sets
    /// it to 0.3, and Update runs the bold selection once when it drops to zero.
    /// </summary>
    private float selectInfoPageBlockTextWithBoldTagTime = -1f;




    // methods
    // event
    public override void Awake() {
        base.Awake();

        id = "info";
    }


    public override void Update() {
        base.Update();

        // Applies clicks queued by ClickPageBlock. A selected block is deselected, and an
        // unselected one is selected only if its text is not empty. Mouse clicks are applied in
        // Content instead.
        for (int i = 0; i < infoPageBlockStates.Length; i++) {
            if (infoPageBlockStates[i].clicked) {
                infoPageBlockStates[i].selected = !infoPageBlockStates[i].selected && !kUtils.StringEmpty(((HTMLText)htmlBlocks[i]).text);

                infoPageBlockStates[i].clicked = false;
            }
        }

        // SelectExerciseInfoPageBlock delay timer
        if (selectInfoPageBlockTextWithBoldTagTime > 0) {
            selectInfoPageBlockTextWithBoldTagTime -= Time.deltaTime;

            if (selectInfoPageBlockTextWithBoldTagTime <= 0) {
                DoSelectInfoPageBlockTextWithBoldTag();
            }
        }
    }

    public override Rect GetRect() {
        if (guiHierarchyInfoPage != null) {
            return guiHierarchyInfoPage.GetRect();
        } else {
            return base.GetRect();
        }
    }

    public virtual void ClickPageBlock(int index) {
        // Only queues the click, which the next Update applies. It is ignored in VR headset mode
        // and for indexes at or past the number of blocks.
        if (!kGlobals.vrHeadsetMode && index < infoPageBlockStates.Length) {
            infoPageBlockStates[index].clicked = true;
        }
    }

    public virtual bool IsPageBlockSelected(int index) {
        return index < infoPageBlockStates.Length && infoPageBlockStates[index].selected;
    }

    public void ResetBlockSelection() {
        for (int i = 0; i < infoPageBlockStates.Length; i++) {
            infoPageBlockStates[i].selected = false;
        }
    }

    public override void Initialize() {
        if (!initialized) {
            kService.infos.Initialize();
        }
        base.Initialize();

        k.guiTextDataManager.infoPage.title = new GUITextData();
        title = k.guiTextDataManager.infoPage.title;
        title.SetText(GetPageTitle());
    }

    public virtual void SetInfo(InfoStruct info) {
        if (info != null) {
            // The previous id and states are saved before ClearInfo empties them, so reloading the
            // same entry can keep its selection.
            string previousInfoId = currentInfo != null ? currentInfo.id : null;
            InfoPageBlockState[] previousBlockStates = infoPageBlockStates;
            ClearInfo();

            currentInfo = new InfoStruct(info);
            // update data
            k.guiTextDataManager.infoPage.SetInfo(info);


            // Same id as before, as on a refresh from UpdateTexts: the old states are put back so
            // SetHtmlText can copy their selected flags. A different id starts with nothing
            // selected.
            if (previousInfoId != null && info.id == previousInfoId) {
                infoPageBlockStates = previousBlockStates;
                SetHtmlText(info.label.GetText(), true);
            } else {
                SetHtmlText(info.label.GetText());
            }

            guiUpdated = false;

            if (guiHierarchyInfoPage != null) {
                guiHierarchyInfoPage.SetInfo(info, true);
            }
        }
    }

    /// <summary>
    /// Shows raw HTML without an entry. currentInfo stays null, so HasInfo is false and
    /// GetInfoTexts returns an empty array even when blocks were parsed.
    /// </summary>
    public virtual void SetInfo(string htmlString) {
        ClearInfo();
        SetHtmlText(htmlString);

        guiUpdated = false;
    }

    public virtual void ClearInfo() {
        htmlBlocks = new HTMLBlock[0];
        unwrappedHtmlBlocks = new HTMLBlock[0];
        infoPageBlockStates = new InfoPageBlockState[0];
        currentInfo = null;

        ResetScrollPosition();
    }

    public virtual bool HasInfo() {
        return currentInfo != null && htmlBlocks.Length > 0;
    }

    /// <summary>
    /// Reloads every info text for the current language, then shows the matching entry again. This
    /// is the current entry by id or, when none is set, the entry named by the current control
    /// button. A missing entry clears the page. An unchanged id keeps the selection when the block
    /// count is unchanged.
    /// </summary>
    public virtual void UpdateTexts() {
        if (k.infos.initialized) {
            k.infos.UpdateTexts();

            InfoStruct info = null;
            if (currentInfo != null) {
                info = k.infos.GetInfo(currentInfo.id);
            } else {
                info = k.infos.GetInfo(k.controlButtons.GetCurrentButton().infoId);
            }

            if (info != null) {
                SetInfo(info);
            } else {
                SetInfo("");
            }
        }
    }


    public override void Hide() {
        base.Hide();

        // Clears clicks and selection but keeps the blocks, so the same content reappears
        // unselected.
        foreach (InfoPageBlockState infoState in infoPageBlockStates) {
            infoState.clicked = false;
            infoState.selected = false;
        }
    }

    public override void HideImmediate() {
        base.HideImmediate();

        foreach (InfoPageBlockState infoState in infoPageBlockStates) {
            infoState.clicked = false;
            infoState.selected = false;
        }
    }

    public virtual void SetDefaultWidth(object[] _params) {
        // Message form of SetDefaultWidth. Convert.ToInt32 accepts a string such as "320" or a
        // float, and floats round to nearest with ties to even, so 320.5 gives 320.
        int _defaultWidth = Convert.ToInt32(_params[0]);
        SetDefaultWidth(_defaultWidth);
    }

    public virtual void SetDefaultWidth(int _defaultWidth) {
        defaultWidth = _defaultWidth;

        if (currentPositionX > 0) {
            currentPositionX = defaultWidth;
        }
    }

    public override GUIStyle GetPageStyle() {
        // The skin style is copied so fixedWidth changes only this page's copy. A defaultWidth of
        // -1 keeps the skin's width.
        GUIStyle pageStyle = new GUIStyle(kService.skinManager.GetCurrentGUISkin().GetStyle(GetPageStylePrefix()));
        if (defaultWidth > -1) {
            pageStyle.fixedWidth = defaultWidth;
        }

        return pageStyle;
    }

    public virtual void HideInfoPage() {
        HideImmediate();
    }

    private void SetHtmlText(string htmlString) {
        SetHtmlText(htmlString, false);
    }

    /// <summary>
    /// Parses the markup twice so WordWrapBlocks can rewrite htmlBlocks while unwrappedHtmlBlocks
    /// keeps the parser's text for rewrapping, copying and GetInfo. With keepSelection, old
    /// selected flags are restored by position only when the block count matches. For example, 5
    /// old states and 5 new blocks copy flags index by index, while 6 new blocks start unselected.
    /// </summary>
    private void SetHtmlText(string htmlString, bool keepSelection) {
        bool[] _oldSelectedInfoPageBlock = new bool[0];

        if (!kUtils.StringEmpty(htmlString)) {
            // Runs only for non-empty input. Empty input just clears the block states, below.
            htmlBlocks = kHTML.Parse(htmlString, k.data.IsRightToLeft());

            unwrappedHtmlBlocks = kHTML.Parse(htmlString, k.data.IsRightToLeft());

            if (keepSelection) {
                _oldSelectedInfoPageBlock = new bool[infoPageBlockStates.Length];
                for (int i = 0; i < infoPageBlockStates.Length; i++) {
                    _oldSelectedInfoPageBlock[i] = infoPageBlockStates[i].selected;
                }
            }

            infoPageBlockStates = new InfoPageBlockState[0];

            foreach (HTMLBlock block in htmlBlocks) {
                infoPageBlockStates = infoPageBlockStates.Concat(new InfoPageBlockState[] {new InfoPageBlockState(block)}).ToArray();
            }

            if (keepSelection && infoPageBlockStates.Length == _oldSelectedInfoPageBlock.Length) {
                for (int i = 0; i < infoPageBlockStates.Length; i++) {
                    infoPageBlockStates[i].selected = _oldSelectedInfoPageBlock[i];
                }
            }
            
            // Wrapping reads unwrappedHtmlBlocks, so it must follow both parses. The text data
            // manager gets the blocks only after wrapping and image loading have changed them.
            WordWrapBlocks();
            LoadExternalImages();
            ResetScrollPosition();

            k.guiTextDataManager.infoPage.SetHtmlBlocks(currentInfo, htmlBlocks);
        } else {
            infoPageBlockStates = new InfoPageBlockState[0];
        }
    }

    /// <summary>
    /// Rewrites heading, paragraph and caption text for display, always starting from the
    /// unwrappedHtmlBlocks entry so that rerunning after a skin change does not wrap wrapped text
    /// twice. Right-to-left languages go through TextToRTL. Otherwise only the "ja" and "zh" ids
    /// are wrapped, and other languages keep the parsed text. Text is measured against
    /// GetContentMaxWidth with the named skin style, such as "HTML h2" for a level 2 heading.
    /// Nothing happens without a current skin.
    /// </summary>
    private void WordWrapBlocks() {
        // check for right-to-left language
        GUISkin skin = kService.skinManager.GetCurrentGUISkin();
        bool isRTL = kService.data.IsRightToLeft();

        if (skin) {
            int maxWidth = GetContentMaxWidth();

            for (int i = 0; i < htmlBlocks.Length; i++) {
                if (htmlBlocks[i].GetType() == typeof(HTMLHeading)) {
                    HTMLHeading heading = (HTMLHeading) htmlBlocks[i];
                    HTMLHeading originalHeading = (HTMLHeading) unwrappedHtmlBlocks[i];
                    if (isRTL) {
                        heading.text = kConverter.TextToRTL(originalHeading.text, maxWidth, skin.GetStyle("HTML h" + originalHeading.level));
                    } else {
                        if (kService.data.languageId == "ja" || kService.data.languageId == "zh") {
                            heading.text = kConverter.WordWrap(originalHeading.text, maxWidth, skin.GetStyle("HTML h" + originalHeading.level));
                        }
                    }

                    htmlBlocks[i] = heading;
                } else if (htmlBlocks[i].GetType() == typeof(HTMLText)) {
                    HTMLText paragraph = (HTMLText) htmlBlocks[i];
                    HTMLText originalParagraph = (HTMLText) unwrappedHtmlBlocks[i];
                    if (isRTL) {
                        paragraph.text = kConverter.TextToRTL(originalParagraph.text, maxWidth, skin.GetStyle("HTML p"));
                    } else {
                        if (kService.data.languageId == "ja" || kService.data.languageId == "zh") {
                            paragraph.text = kConverter.WordWrap(originalParagraph.text, maxWidth, skin.GetStyle("HTML p"));
                        }
                    }
                    htmlBlocks[i] = paragraph;
                } else if (htmlBlocks[i].GetType() == typeof(HTMLImageCaption)) {
                    HTMLImageCaption imageCaption = (HTMLImageCaption) htmlBlocks[i];
                    HTMLImageCaption originalImageCaption = (HTMLImageCaption) unwrappedHtmlBlocks[i];
                    if (isRTL) {
                        imageCaption.text = kConverter.TextToRTL(originalImageCaption.text, maxWidth, skin.GetStyle("HTML p lex-kep"));
                    } else {
                        if (kService.data.languageId == "ja" || kService.data.languageId == "zh") {
                            imageCaption.text = kConverter.WordWrap(originalImageCaption.text, maxWidth, skin.GetStyle("HTML p lex-kep"));
                        }
                    }

                    htmlBlocks[i] = imageCaption;
                }
            }
        }
    }


    /// <summary>
    /// Fills image textures according to the access mode. Internal mode looks up the file name from
    /// src in the shared internal files, then in the current language's files, and assigns only a
    /// texture that was found. External mode uses an already loaded texture keyed by src or starts
    /// a load. OnExternalLoaded later matches loaded textures to blocks by the same src.
    /// </summary>
    private void LoadExternalImages() {
        for (int i = 0; i < htmlBlocks.Length; i++) {
            if (htmlBlocks[i] is HTMLImage) {
                HTMLImage image = (HTMLImage) htmlBlocks[i];
                switch (kService.dataSource.accessMode) {
                    case DataAccessMode.Internal:
                        string fileName = kUtils.ExtractName(image.src);
                        Texture2D texture = kService.dataSource.internalFiles.GetImage(fileName);
                        if (!texture) {
                            InternalFileLanguageStruct InternalFileLanguage = kService.dataSource.GetInternalLanguageFiles(kData.language.id);
                            if (InternalFileLanguage != null) {
                                texture = InternalFileLanguage.GetImage(fileName);
                            }
                        }
                        if (texture) {
                            image.image = texture;
                        }
                        break;
                    case DataAccessMode.External:
                        string tempKey = image.src;
                        if (kService.external.IsLoaded(tempKey)) {
                            image.image = kExternal.files[tempKey].texture;
                        } else {
                            kService.external.LoadTexture(tempKey, tempKey);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// _index counts HTMLText blocks only, from 0. With blocks [heading, text, image, text], an
    /// _index of 1 selects position 3. If no text block has that ordinal, the index stays 0 and
    /// position 0 is selected whatever its type. Other selections are left as they are.
    /// </summary>
    public virtual void SelectInfoPageBlockText(int _index) {
        int index = 0;
        int infoPageBlockIndex = -1;
        int infoPageBlockStateIndex = 0;

        for (index = 0; index < infoPageBlockStates.Length; index++) {
            if (infoPageBlockStates[index].htmlBlock.GetType() == typeof(HTMLText)) {
                infoPageBlockIndex++;
                if (infoPageBlockIndex == _index) {
                    infoPageBlockStateIndex = index;
                }
            }
        }

        infoPageBlockStates[infoPageBlockStateIndex].selected = true;
    }

    public virtual void SelectInfoPageBlockTextWithBoldTag() {
        selectInfoPageBlockTextWithBoldTagTime = 0.3f;
    }

    public virtual void DoSelectInfoPageBlockTextWithBoldTag() {
        // Each paragraph whose displayed text contains "<b>" gets its selection set to the
        // suitability result. Unsuitable bold paragraphs before the first suitable one are
        // therefore deselected, while blocks after it keep their state.
        for (int index = 0; index < infoPageBlockStates.Length; index++) {
            if (htmlBlocks[index] is HTMLText && ((HTMLText)htmlBlocks[index]).text.IndexOf("<b>") > -1) {
                // indicator should only show if the paragraph is suitable for exercise export
                infoPageBlockStates[index].selected = IsTextSuitableForExerciseExport(((HTMLText)htmlBlocks[index]).text);
                // only the first one
                if (infoPageBlockStates[index].selected) {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Collects bold runs by splitting on "&lt;b&gt;" and keeping the text before the first
    /// "&lt;/b&gt;" in each piece that has one. "a &lt;b&gt;cat&lt;/b&gt; and
    /// &lt;b&gt;dog&lt;/b&gt;" splits into "a ", "cat&lt;/b&gt; and " and "dog&lt;/b&gt;", which
    /// gives runs "cat" and "dog". If both are within EXERCISE_INFOPAGE_BOLD_CHARACTER_LIMIT,
    /// validTexts is 2 and the result is true. A single bold run always gives false.
    /// </summary>
    public virtual bool IsTextSuitableForExerciseExport(string _text) {
        bool isSuitable = false;

        // split by <b>
        string[] splitTexts = _text.Split(new string[] {"<b>"}, StringSplitOptions.None);

        // split splitted texts by </b>
        string[] exportableTexts = new string[0];
        for (int splitTextIndex = 0; splitTextIndex < splitTexts.Length; splitTextIndex++) {
            if (splitTexts[splitTextIndex].Contains("</b>")) {
                exportableTexts = exportableTexts.Concat(new string[] { splitTexts[splitTextIndex].Split(new string[] {"</b>"}, StringSplitOptions.None)[0] }).ToArray();
            }
        }

        int validTexts = 0;

        if (exportableTexts.Length > 1) {
            for (int exportableTextIndex = 0; exportableTextIndex < exportableTexts.Length; exportableTextIndex++) {
                if (exportableTexts[exportableTextIndex].Length <= kConstants.EXERCISE_INFOPAGE_BOLD_CHARACTER_LIMIT) {
                    validTexts++;
                }
            }
        }

        if (validTexts > 1) {
            isSuitable = true;
        }

        return isSuitable;
    }

    public virtual bool HasSelectedInfoPageBlock() {
        bool hasSelectedInfoPageBlock = false;
        int index = 0;

        for (index = 0; index < infoPageBlockStates.Length; index++) {
            if (infoPageBlockStates[index].selected) {
                hasSelectedInfoPageBlock = true;
                break;
            }
        }

        return hasSelectedInfoPageBlock;
    }

    /// <summary>
    /// True when any selected block's text passes IsTextSuitableForExerciseExport. The block of
    /// each selected state is read as HTMLText.
    /// </summary>
    public virtual bool HasBoldTagInSelected() {
        bool hasBoldTagInSelected = false;

        for (int infoPageBlockStateIndex = 0; infoPageBlockStateIndex < infoPageBlockStates.Length; infoPageBlockStateIndex++) {
            if (infoPageBlockStates[infoPageBlockStateIndex].selected && IsTextSuitableForExerciseExport(((HTMLText)htmlBlocks[infoPageBlockStateIndex]).text)) {
                hasBoldTagInSelected = true;
            }
        }

        return hasBoldTagInSelected;
    }

    public virtual void UpdateExerciseReady() {
        // If exercise export type is complete
        if (k.windowExerciseExport.GetSelectedType() == ExerciseExportType.Complete) {
            k.windowExerciseExport.SetReady(HasBoldTagInSelected());
        }
    }

    /// <summary>
    /// The trimmed text must start with "&lt;i&gt;", end with "&lt;/i&gt;" and be longer than 6
    /// characters. "&lt;i&gt;&lt;/i&gt;" has 7, so an empty italic run counts.
    /// </summary>
    private bool IsItalic(string _text) {
        bool isItalic = false;
        _text = _text.Trim();
        if (_text.Length > 6 && _text.Substring(0, 3) == "<i>" && _text.Substring(_text.Length - 4, 4) == "</i>") {
            isItalic = true;
        }

        return isItalic;
    }

    /// <summary>
    /// Draws every block in order with GUILayout on each GUI event, so the Layout pass and later
    /// events make the same calls. Selection is shown here and also changed here by mouse clicks,
    /// which then update exercise readiness.
    /// </summary>
    protected override void Content(bool isRTL, Event eventReference) {
        base.Content(isRTL, eventReference);

        if (paragraphStyle == null) {
            paragraphStyle = new GUIStyle("HTML p");
        }
        if (paragraphSelectedStyle == null) {
            paragraphSelectedStyle = new GUIStyle("HTML p");
            paragraphSelectedStyle.normal.background = selectedBackground;
            paragraphSelectedStyle.normal.textColor = Color.white;
        }

        if (htmlBlocks.Length > 0) {
            GUIStyle _cGUIStyle = null;
            GUIStyle _imageCaption = GUI.skin.GetStyle("HTML img");
            GUIStyle _lexKep = GUI.skin.GetStyle("HTML p lex-kep");
            for (int i = 0; i < htmlBlocks.Length; i++) {
                if (htmlBlocks[i].GetType() == typeof(HTMLHeading)) {
                    GUILayout.Label(((HTMLHeading)htmlBlocks[i]).text, "HTML h" + ((HTMLHeading) htmlBlocks[i]).level);
                } else if (htmlBlocks[i].GetType() == typeof(HTMLText)) {
                    bool _isSelected = false;
                    if (infoPageBlockStates[i] != null) {
                        _isSelected = infoPageBlockStates[i].selected;
                    }

                    // if it's className is italic and it's previous block type is HTMLImage then it's a image caption
                    if (i > 0 && htmlBlocks[i - 1].GetType() == typeof(HTMLImage) && IsItalic(((HTMLText)htmlBlocks[i]).text)) {
                        // Caption styling replaces the selected style, so a caption paragraph does
                        // not show its selection, though clicks still toggle it.
                        _cGUIStyle = new GUIStyle("HTML p lex-kep");
                    } else {
                        _cGUIStyle = new GUIStyle(_isSelected ? paragraphSelectedStyle : paragraphStyle);
                    }

                    // One paragraph split into several blocks is drawn without gaps. The first
                    // piece drops its bottom margin, middle pieces drop both margins, and the last
                    // piece drops its top margin. A fresh style copy per block keeps these changes
                    // off the shared styles.
                    if (((HTMLText) htmlBlocks[i]).type == HTMLTextType.ParagraphBegin) {
                        _cGUIStyle.margin.bottom = 0;
                    } else if (((HTMLText)htmlBlocks[i]).type == HTMLTextType.ParagraphMiddle) {
                        _cGUIStyle.margin.bottom = 0;
                        _cGUIStyle.margin.top = 0;
                    } else if (((HTMLText) htmlBlocks[i]).type == HTMLTextType.ParagraphEnd) {
                        _cGUIStyle.margin.top = 0;
                    }
                    GUILayout.Label(((HTMLText) htmlBlocks[i]).text, _cGUIStyle);
                    // During the Layout event, GUILayoutUtility.GetLastRect returns a 1 by 1
                    // placeholder, so the size check limits hit testing to events with the real
                    // rect.
                    Rect _lastRect = GUILayoutUtility.GetLastRect();

                    if (_lastRect.width > 1 && _lastRect.height > 1) {
                        // A click is a press and release at exactly the same position inside the
                        // same paragraph, so any movement in between does not toggle. Zeroing the
                        // release position on press stops an older release from matching.
                        if (Event.current.type == EventType.MouseDown && _lastRect.Contains(Event.current.mousePosition)) {
                            if (infoPageBlockStates[i] != null) {
                                infoPageBlockStates[i].mouseDownPosition = Event.current.mousePosition;
                                infoPageBlockStates[i].mouseUpPosition = Vector2.zero;
                            }
                        }

                        if (Event.current.type == EventType.MouseUp && _lastRect.Contains(Event.current.mousePosition)) {
                            if (infoPageBlockStates[i] != null) {
                                infoPageBlockStates[i].mouseUpPosition = Event.current.mousePosition;

                                if (infoPageBlockStates[i].mouseDownPosition == infoPageBlockStates[i].mouseUpPosition) {
                                    infoPageBlockStates[i].clicked = true;
                                }
                            }
                        }

                        if (infoPageBlockStates[i].clicked) {
                            infoPageBlockStates[i].selected = (!infoPageBlockStates[i].selected && !kUtils.StringEmpty(((HTMLText) htmlBlocks[i]).text));

                            UpdateExerciseReady();

                            infoPageBlockStates[i].clicked = false;
                        }
                    }
                } else if (htmlBlocks[i].GetType() == typeof(HTMLImage)) {
                    // Images are centred between flexible spaces and drawn once a texture exists.
                    // The tag's size is used, or the texture's size when the tag gives 0 or less,
                    // scaled by skinSize and capped at the scroll width while keeping the aspect
                    // ratio. For example, a 400 by 200 texture with skinSize 1.5 and a 500 wide
                    // scroll area gives min(600, 500) = 500 by 250.
                    _imageCaption = GUI.skin.GetStyle("HTML img");

                    HTMLImage image = (HTMLImage) htmlBlocks[i];
                    GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    if (image.image) {
                        int width = (image.width > 0 ? image.width : image.image.width);
                        int height = (image.height > 0 ? image.height : image.image.height);
                        int setWidth = Mathf.FloorToInt(Mathf.Min(width * kGlobals.skinSize, (contentScrollRect.width)));
                        int setHeight = Mathf.FloorToInt(setWidth * (Convert.ToSingle(height)/Convert.ToSingle(width)));

                        // The texture sits on the shared "HTML img" style only for this Box call.
                        _imageCaption.normal.background = image.image;
                        GUILayout.Box("", _imageCaption, GUILayout.Width(setWidth), GUILayout.Height(setHeight));
                        _imageCaption.normal.background = null;
                    }
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                } else if (htmlBlocks[i].GetType() == typeof(HTMLImageCaption)) {
                    _lexKep = GUI.skin.GetStyle("HTML p lex-kep");
                    GUILayout.Label(((HTMLImageCaption) htmlBlocks[i]).text, _lexKep);
                }
            }
        }

        // copy to clipboard
        Event _event = Event.current;
        // Ctrl+C with no text hint copies the selected unwrapped text with its tags removed, once
        // per press.
        if (_event.type == EventType.KeyDown && _event.control) {
            if (_event.keyCode == KeyCode.C && k.textHint.GetHint() == null) {
                if (!textCopiedToClipboard) {
                    textCopiedToClipboard = true;
                    kUtils.CopyTextToClipboard(kConverter.RemoveTags(GetSelectedText()));
                }
            } else {
                textCopiedToClipboard = false;
            }
        }
    }

    /// <summary>
    /// Load callback where _params[0] is the key, [2] the file type and [3] the loaded file, and
    /// [1] is not read. Every image block whose src equals the key gets the texture, so an image
    /// used twice fills in both places.
    /// </summary>
    public virtual void OnExternalLoaded(object[] _params) {
        string tempKey = System.Convert.ToString(_params[0]);
        FileType _loadedFileType = (FileType)_params[2];
        ExternalFileStruct _loadedFile = _params[3] as ExternalFileStruct;

        if (_loadedFileType == FileType.Texture) {
            for (int i = 0; i < htmlBlocks.Length; i++) {
                if (htmlBlocks[i].GetType() == typeof(HTMLImage) && tempKey == ((HTMLImage)htmlBlocks[i]).src) {
                    ((HTMLImage) htmlBlocks[i]).image = _loadedFile.texture;
                }
            }
        }
    }

    public override void OnSkinChanged(object[] _params) {
        // Nulling the styles makes Content rebuild them from the new skin. Text is rewrapped
        // because the measuring styles come from the skin.
        base.OnSkinChanged(_params);

        paragraphStyle = null;
        paragraphSelectedStyle = null;
        selectedBackground = k.skinManager.LoadTextureFromSkin("GUI Help Link");

        WordWrapBlocks();
    }

    public override void OnLanguageChanged(object[] _params) {
        base.OnLanguageChanged(_params);

        paragraphStyle = null;
        paragraphSelectedStyle = null;
    }

    /// <summary>
    /// Joins unwrapped heading, paragraph and caption text in order, keeping tags and skipping
    /// images. A heading "Intro" and a paragraph "Hello" give "Intro. Hello ", with the trailing
    /// space kept.
    /// </summary>
    public virtual string GetInfo() {
        int i = 0;
        string s = "";

        for (i = 0; i < unwrappedHtmlBlocks.Length; i++) {
            if (unwrappedHtmlBlocks[i].GetType() == typeof(HTMLHeading)) {
                HTMLHeading _cHTMLHeading = (HTMLHeading) unwrappedHtmlBlocks[i];
                s += _cHTMLHeading.text + ". ";
            } else if (unwrappedHtmlBlocks[i].GetType() == typeof(HTMLText)) {
                HTMLText _cHTMLText = (HTMLText) unwrappedHtmlBlocks[i];
                s += _cHTMLText.text + " ";
            } else if (unwrappedHtmlBlocks[i].GetType() == typeof(HTMLImageCaption)) {
                HTMLImageCaption _cHTMLImageCaption = (HTMLImageCaption) unwrappedHtmlBlocks[i];
                s += _cHTMLImageCaption.text + ". ";
            }
        }

        return s;
    }

    /// <summary>
    /// Only when HasInfo is true, so text shown through SetInfo(string) yields an empty array. The
    /// "is" check also accepts subclasses of HTMLText.
    /// </summary>
    public virtual string[] GetInfoTexts() {
        int i = 0;
        string[] s = new string[0];

        if (HasInfo()) {
            for (i = 0; i < unwrappedHtmlBlocks.Length; i++) {
                if (unwrappedHtmlBlocks[i] is HTMLText) {
                    HTMLText _cHTMLText = (HTMLText) unwrappedHtmlBlocks[i];
                    s = s.Concat(new string[] {_cHTMLText.text}).ToArray();
                }
            }
        }

        return s;
    }

    /// <summary>
    /// Selected paragraphs in block order, separated by a blank line and then trimmed. Selected "A"
    /// and "B" build "A ", then "A \n\nB ", and the method returns "A \n\nB".
    /// </summary>
    public virtual string GetSelectedText() {
        int i = 0;
        string s = "";

        for (i = 0; i < unwrappedHtmlBlocks.Length; i++) {
            if ((unwrappedHtmlBlocks[i] is HTMLText) && infoPageBlockStates[i] != null && infoPageBlockStates[i].selected) {
                s += ((kUtils.StringEmpty(s))? ((HTMLText) unwrappedHtmlBlocks[i]).text : "\n\n" + ((HTMLText)unwrappedHtmlBlocks[i]).text) + " ";
            }
        }

        return s.Trim();
    }

    public virtual void SetGUIHierarchyInfoPage(GUIHierarchyInfoPage _guiHierarchyInfoPage) {
        guiHierarchyInfoPage = _guiHierarchyInfoPage;
    }

    /// <summary>
    /// Returns positions in the block arrays, counting every block type. These are not the text
    /// ordinals that SelectInfoPageBlockText takes, so blocks [heading, selected text] give [1].
    /// </summary>
    public virtual int[] GetSelectedTextParagraphIds() {
        int i = 0;
        int[] ids = new int[0];

        for (i = 0; i < unwrappedHtmlBlocks.Length; i++) {
            if ((unwrappedHtmlBlocks[i] is HTMLText) && infoPageBlockStates[i] != null && infoPageBlockStates[i].selected) {
                ids = ids.Concat(new int [] { i }).ToArray();
            }
        }

        return ids;
    }
}
