/*
 * Shows a details sheet for a selected GalvoDex3DContainer. StartDetailsLoading stores a copy of
 * the container, runs SetupDetails and then opens the "DetailsSheet" panel. SetupDetails downloads
 * the main image and fills in the texts, played state and favorite state. It then fetches a db
 * init string, which sets the extras icons and names the carousel screenshots, and finally builds
 * the list of related entries. The screenshot and related coroutines each set one flag in the
 * shared DetailsLoadingStruct, and Update calls LoadingDone once both flags are true. The play,
 * share, favorite, back and offline buttons act on the stored detailsContainer.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Debug = RenderSharp.Debug;

[System.Serializable]
public class GalvoDexAppDetails : MonoBehaviour {
    /// <summary>
    /// When the matching waitUntil flag is false, the loading flag is marked done as soon as the
    /// loop index exceeds this value. With coruselImageLoadingTreshold 3, loading.screenshots is
    /// set at i = 4, just before the fifth download starts, and the rest keep loading afterwards.
    /// </summary>
    public int coruselImageLoadingTreshold = 3, relatedLoadingTreshold = 5;
    /// <summary>
    /// Upper bound on how many related entries are built; fewer are built if the server returns
    /// fewer.
    /// </summary>
    public int relatedNumber = 10;
    /// <summary>
    /// When true, loading.screenshots is set only after every screenshot download has finished.
    /// </summary>
    public bool waitUntilScreenshotLoadingFinished;
    [Space(10)]
    public bool waitUntilRelatedLoadingFinished;
    [Space(10)]
    public bool keywordSearchActive;
    [UnityEngine.HideInInspector]
    public string additionalProperties;
    string related_container_prefab_path = "Prefabs/Containers/projectContainer_list_basic";
    string related_container_prefab_path_tablet = "Prefabs/Containers/projectContainer_list_tablet_basic";
    string keyword_prefab_path = "Prefabs/KeywordHolder";
    /// <summary>
    /// One instance is shared by Update and every loading coroutine. It is cleared at the start of
    /// each StartDetailsLoading and on a hard reset.
    /// </summary>
    DetailsLoadingStruct loading = new DetailsLoadingStruct();
    /// <summary>
    /// Language id used by the last full setup. If it differs from the current one, the details are
    /// reloaded even for the same container.
    /// </summary>
    string lastDetailsLanguage = string.Empty;
    [Space(10)]
    public GalvoDex3DContainer[] currentRelatedContainers = new GalvoDex3DContainer[0];
    /// <summary>
    /// Carousel slots. ClearScreenshots resizes this array to the screenshot count, and
    /// ClearScreenshotHolders removes destroyed entries from it.
    /// </summary>
    ScreenshotHolder[] screenshotHolders;
    /// <summary>
    /// Marks the newest screenshot batch. Coroutines compare their own array to it by reference and
    /// stop or skip work once a newer batch has replaced it.
    /// </summary>
    ScreenshotDownloadStruct[] currentDownloads;
    /// <summary>
    /// Width of one extras icon. Zero means it has not been measured yet.
    /// </summary>
    float oneExtraWidth;
    GalvoDex3DContainer detailsContainer;
    GameObject keywordsHolder;
    ScrollRect coruselScroll, extrasScroll, relatedsScroll;
    /// <summary>
    /// Turns on the polling in Update. It is cleared when LoadingDone is called, so LoadingDone
    /// runs once per load.
    /// </summary>
    bool checkLoading;
    /// <summary>
    /// Makes StartDetailsLoading ignore overlapping calls. A hard reset clears it, which also
    /// cancels the panel transition at the end of a running load.
    /// </summary>
    bool detailsSetupRunning;
    /// <summary>
    /// True while the two layout groups are in swapped order, so RTLize swaps them only when the
    /// reading direction changes.
    /// </summary>
    bool rtlized;
    Vector3 tempPos;

    public  GameObject title, description, play, played;

    /// <summary>
    /// Caches the three scroll rects and the keywords holder; the reset and transition methods
    /// below scroll these fields.
    /// </summary>
    public virtual void Start() {
        if (app.om != null) {
            coruselScroll = app.om.GetObject("Corusel").GetComponent<ScrollRect>();
            extrasScroll = app.om.GetObject("ExtrasScroll").GetComponent<ScrollRect>();
            relatedsScroll = app.om.GetObject("RelatedsScroll").GetComponent<ScrollRect>();
            keywordsHolder = app.om.GetObject("KeywordsHolder");
        }
    }
    /// <summary>
    /// Polls once per frame, so LoadingDone runs at most one frame after the second flag becomes
    /// true.
    /// </summary>
    public virtual void Update() {
        if (checkLoading == true) {
            if (loading.relateds && loading.screenshots) {
                checkLoading = false;
                loading.LoadingDone();
            }
        }
    }
    /// <summary>
    /// Right-to-left languages start the horizontal scrolls at their right end (1), others at their
    /// left end (0). Texts are reapplied from the stored container, if one is stored.
    /// </summary>
    public virtual void TransitionInFinishedDetailsSheet() {
        if (app.language.isRTL) {
            extrasScroll.horizontalNormalizedPosition = 1f;
            coruselScroll.horizontalNormalizedPosition = 1f;
        }
        else {
            extrasScroll.horizontalNormalizedPosition = 0f;
            coruselScroll.horizontalNormalizedPosition = 0f;
        }
        if (detailsContainer != null) {
            SetDetailsTexts(detailsContainer);
        }
    }
    /// <summary>
    /// Unless a keyword search is active, the container is dropped here. The next opening of the
    /// same item then counts as a new container and reloads fully.
    /// </summary>
    public virtual void TransitionOutFinishedDetailsSheet() {
        if (keywordSearchActive == false) {
            detailsContainer = null;
        }
    }
    public virtual void CallDetailsLoading(GalvoDex3DContainer container) {
        StartCoroutine(StartDetailsLoading(container));
    }
    /// <summary>
    /// Any call made while another load is running is ignored completely.
    /// </summary>
    public virtual IEnumerator StartDetailsLoading(GalvoDex3DContainer container) {
        if (detailsSetupRunning == false) {
            detailsSetupRunning = true;
            loading.Clear();
            checkLoading = true;
            Resources.UnloadUnusedAssets();
            app.manager.SetLoading("Details");
            // This must run before detailsContainer is replaced below, because it compares against
            // the previous container.
            bool sameContainer = IsTheSameContainer(container);
            // The copy holds only the seven constructor values. The flags, titles and images that
            // SetupDetails writes go to the passed container, not to this copy.
            detailsContainer = new GalvoDex3DContainer(container.extraItemName, container.title, container.description, container.isFree, container.lexikonID, container.sceneId, container.categoryPath);
            yield return StartCoroutine(SetupDetails(container, loading, sameContainer));
            // The panel opens only if it is not already active and no hard reset cleared
            // detailsSetupRunning while SetupDetails was running.
            if (app.panels.IsPanelActive("DetailsSheet") == false) {
                if (detailsSetupRunning == true) {
                    app.panels.PanelTransitionByName("DetailsSheet", true);
                }
            }
            detailsSetupRunning = false;
        }
    }
    public virtual void CloseDetailsSheet() {
        // A hard reset also clears the loading flags and ends the guard of any load that is still
        // running.
        ResetDetails(true);
    }
    void ResetDetails() {
        ResetDetails(false);
    }
    /// <summary>
    /// Only the horizontal velocity of each scroll is zeroed, so momentum stops without touching
    /// the vertical component. The carousel and extras then snap to the left and the relateds list
    /// to the top (vertical 1). A soft reset stops after this.
    /// </summary>
    void ResetDetails(bool hard) {
        tempPos = coruselScroll.velocity;
        tempPos.x = 0f; 
        coruselScroll.velocity = tempPos;
        tempPos = extrasScroll.velocity;
        tempPos.x = 0f;
        extrasScroll.velocity = tempPos;
        tempPos = relatedsScroll.velocity;
        tempPos.x = 0f;
        relatedsScroll.velocity = tempPos;
        coruselScroll.horizontalNormalizedPosition = 0f;
        extrasScroll.horizontalNormalizedPosition = 0f;
        relatedsScroll.verticalNormalizedPosition = 1f;
        if (hard == true) {
            detailsSetupRunning = false;
            loading.Clear();
            if (keywordSearchActive == false) {
                detailsContainer = null;
            }
        }
    }
    /// <summary>
    /// A full reload happens when the container or the language changed. Otherwise the previous UI
    /// is kept and both flags are set at once, so Update finishes the load on the next frame. The
    /// screenshot coroutine is started without waiting, so screenshots and relateds load at the
    /// same time.
    /// </summary>
    IEnumerator SetupDetails(GalvoDex3DContainer container, DetailsLoadingStruct loading, bool sameContainer) {
        ResetDetails();
        if (sameContainer == false || lastDetailsLanguage != app.manager.languageId) {
            keywordSearchActive = false;
            currentDownloads = null;
            lastDetailsLanguage = app.manager.languageId;
            yield return StartCoroutine(SetDetailsMainImage(container));
            SetDetailsTexts(container);
            SetDetailsPlay(container);
            SetDetailsFavorite(container);
            // GetDbInitOfContainer must finish before GetLastDownloadedDbInit is read on the next
            // lines.
            yield return StartCoroutine(app.model.GetDbInitOfContainer(container));
            // This reads detailsContainer, which StartDetailsLoading set before this coroutine
            // began.
            CheckOfflineStatus();
            string dbInit = app.model.GetLastDownloadedDbInit();
            if (dbInit != null) {
                yield return StartCoroutine(GetAndSetDetailsExtrasInfoFromDbInit(dbInit, container));
                // The same db init string is parsed a second time as JSON to read its
                // controlButtons entries.
                yield return StartCoroutine(GetDetailsScreenshotTitlesFromDbInit(JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(dbInit)), container));
                // With no visible control buttons, no screenshot download is started, and
                // loading.screenshots is set in the else branch.
                if (container.screenshotTitleArray.Length != 0) {
                    StartCoroutine(LoadAndSetupScreenshotImages(container, loading));
                }
                else {
                    Debug.Log("Hiba: üres a screenshot titles");
                    loading.screenshots = true;
                }
            }
            else {
                // Without a db init, the extras and carousel are not updated. The screenshot flag
                // is still set so the load can complete.
                loading.screenshots = true;
            }
            // Runs after the extras holder has been sized, and swaps the layout groups only if the
            // direction changed.
            RTLize(app.language.isRTL);
            yield return StartCoroutine(GetAndSetRelateds(container, loading));
        }
        else {
            loading.relateds = true; loading.screenshots = true;
        }
    }
    /// <summary>
    /// These are plain substring checks on the raw string, so a keyword anywhere in the text
    /// counts. "narranim" turns on all three of animAndNar, animations and narration. Flags are
    /// only ever set to true here, never back to false.
    /// </summary>
    IEnumerator GetAndSetDetailsExtrasInfoFromDbInit(string dbinit, GalvoDex3DContainer container) {
        
        string parameters = dbinit;

        if (parameters.Contains("narration")) {
            container.narration = true;
        }
        if (parameters.Contains("animation")) {
            container.animations = true;
        }
        if (parameters.Contains("narranim")) {
            container.animAndNar = true;
            container.animations = true;
            container.narration = true;
        }
        if (parameters.Contains("walking")) {
            container.walk = true;
        }
        if (parameters.Contains("quizgame")) {
            container.exercise = true;
        }
        if (parameters.Contains("othergame")) {
            container.game = true;
        }

        yield return StartCoroutine(SetDetailsExtrasInfo(container));
    }
    /// <summary>
    /// Example: a holder 600 wide with 6 children gives oneExtraWidth 100; with 4 of them active
    /// the holder is resized to 400. The count uses activeInHierarchy, so an inactive holder counts
    /// 0 and gets width 0.
    /// </summary>
    IEnumerator SetDetailsExtrasInfo(GalvoDex3DContainer container) {
        if (app.om != null) {

            GameObject Holder = app.om.GetObject("ExtrasNewContent");
            bool tablet = app.utilities.IsDeviceTablet();
            // The per-icon width is the holder's rect width divided by all its children, active or
            // not. It is taken once, before the holder is first resized to its visible icons, so
            // later openings keep the same width.
            if (oneExtraWidth == 0f) {
                oneExtraWidth = Holder.GetComponent<RectTransform>().rect.width / Holder.transform.childCount;
            }

            SetObjectActiveState("Details Extras Free", container.isFree); 
            SetObjectActiveState("Details Extras VR", !tablet);
            // The animation icon is highlighted only by animAndNar, so a db init with just
            // "animation" leaves it grey.
            SetObjectIconColor("Details Extras Animation", container.animAndNar);
            // The VR icon is always highlighted, and the line above shows it only on non-tablet
            // devices.
            SetObjectIconColor("Details Extras VR", true);
            SetObjectIconColor("Details Extras Walk", container.walk); 
            SetObjectIconColor("Details Extras Exercises", container.exercise); 
            SetObjectIconColor("Details Extras Game", container.game);

            int numberOfExtras = 0;
            for (int i = 0; i < Holder.transform.childCount; i++) { 
                if (Holder.transform.GetChild(i).gameObject.activeInHierarchy)
                {
                    numberOfExtras++;
                }
            }
        
            tempPos = Holder.GetComponent<RectTransform>().sizeDelta;
            tempPos.x = numberOfExtras * oneExtraWidth;
            Holder.GetComponent<RectTransform>().sizeDelta = tempPos;
        }
        else {
            Debug.LogError("Nincs meg az Object Manager");
        }
        yield return null;
    }
    /// <summary>
    /// Does nothing if app.om is null or the name returns no object.
    /// </summary>
    void SetObjectActiveState(string name, bool isActive) {
        if (app.om != null) {
            GameObject obj = app.om.GetObject(name);
            if (obj != null) {
                obj.SetActive(isActive);
            }
        }
    }
    /// <summary>
    /// Tints every child that has an Image or a Text. Children with neither keep their colour.
    /// </summary>
    void SetObjectIconColor(string name, bool isActive) {
        if (app.om != null) {
            GameObject obj = app.om.GetObject(name);
            if (obj != null) {
                for (int i = 0; i < obj.transform.childCount; i++) {
                    if (obj.transform.GetChild(i).gameObject.GetComponent<Image>()) {
                        obj.transform.GetChild(i).gameObject.GetComponent<Image>().color = GetColorByBool(isActive);
                    }
                    if (obj.transform.GetChild(i).gameObject.GetComponent<Text>()) {
                        obj.transform.GetChild(i).gameObject.GetComponent<Text>().color = GetColorByBool(isActive);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Blue highlight for true, grey for false; this grey matches the favorite-off colour.
    /// </summary>
    Color32 GetColorByBool(bool b) {
        if (b == true) {
            return new Color32(45, 209, 252, 255);
        }
        else {
            return new Color32(164, 164, 164, 255);
        }
    }
    /// <summary>
    /// Collects, in JSON order, the keys of controlButtons whose "visible" value is true. These
    /// keys are later used as screenshot file names. If reading throws partway, the error is logged
    /// and the titles collected so far are kept. A db init without controlButtons yields no titles
    /// and hides CoruselHolder.
    /// </summary>
    IEnumerator GetDetailsScreenshotTitlesFromDbInit(JsonData dbinit, GalvoDex3DContainer container) {
        JsonData dat;
        string[] temp = new string[0];
        try {
            if (kJson.JsonContainsKey(dbinit, "controlButtons")) {
                dat = dbinit["controlButtons"];
                temp = new string[0];
                if (dat != null) {
                    int i = 0;
                    foreach (KeyValuePair<string, JsonData> dbinit_kv in dat) {
                        if (kJson.JsonToBool(dat[dbinit_kv.Key.ToString()]["visible"]) == true) {
                            temp = temp.Concat(new string[] { dbinit_kv.Key }).ToArray();
                        }
                        i++;
                    }
                }
            }
        } catch (System.Exception ex) {
            Debug.Log(ex);
        }
        container.screenshotTitleArray = temp;
        
        if (app.om != null) {
            app.om.GetObject("CoruselHolder").SetActive(temp.Length >= 1);
        }
        yield return null;
    }
    /// <summary>
    /// Finds all ScreenshotHolder children, including inactive ones, and lets ClearScreenshots
    /// match their number to the title count. Title i is then paired with holder i. The batch is
    /// published as currentDownloads before any download starts, so an older batch can tell it has
    /// been replaced.
    /// </summary>
    IEnumerator LoadAndSetupScreenshotImages(GalvoDex3DContainer container, DetailsLoadingStruct loading) {
        ScreenshotDownloadStruct[] downloads = new ScreenshotDownloadStruct[0];
        container.coruselImages = new Sprite[0];
        screenshotHolders = gameObject.GetComponentsInChildren<ScreenshotHolder>(true);
        // The downloads array is still empty here, so the SetHolderSize started inside
        // ClearScreenshots counts 0 images and sets the holder width to 0.
        yield return StartCoroutine(ClearScreenshots(container.screenshotTitleArray.Length, downloads));

        for (int i = 0; i < container.screenshotTitleArray.Length; i++) {
            downloads = downloads.Concat(new ScreenshotDownloadStruct[] { new ScreenshotDownloadStruct(container.screenshotTitleArray[i], screenshotHolders[i]) }).ToArray();
        }
        currentDownloads = downloads;
        yield return StartCoroutine(LoadAndSetScreenshotImages(container, downloads, loading));
        // Only the newest batch gets the final resize; a replaced batch leaves sizing to its
        // successor.
        if (downloads == currentDownloads) {
            StartCoroutine(SetHolderSize(app.om.GetObject("CoruselHolder"), downloads));
        }
    }
    /// <summary>
    /// With fewer titles than holders, the surplus holders are destroyed from the end: 5 holders
    /// and 3 titles destroys indices 4 and 3. With more titles, CoruselImage prefabs are added
    /// under CoruselHolder: 2 holders and 4 titles adds two. Destroyed entries stay in the array
    /// until ClearScreenshotHolders prunes them.
    /// </summary>
    IEnumerator ClearScreenshots(int screenshotCount, ScreenshotDownloadStruct[] downloads) {
        if (app.om != null) {
            GameObject corusel =  app.om.GetObject("CoruselHolder");
            ScreenshotHolder[] screenshotHolders = this.screenshotHolders;
            GameObject screenshotPrefab = (GameObject)Resources.Load("Prefabs/CoruselImage", typeof(GameObject));
            if (screenshotCount < screenshotHolders.Length) {
                for (int i = screenshotHolders.Length - 1; i >= screenshotCount; i--) {
                    Destroy(screenshotHolders[i].gameObject);
                }
            }
            else if (screenshotCount > screenshotHolders.Length) {

                while (screenshotCount > screenshotHolders.Length) {
                    GameObject instance = Instantiate(screenshotPrefab);
                    instance.transform.SetParent(corusel.transform, false);
                    instance.transform.localScale = new Vector3(1, 1, 1);
                    screenshotHolders = screenshotHolders.Concat(new ScreenshotHolder[] { instance.GetComponent<ScreenshotHolder>() }).ToArray();
                }
            }
            this.screenshotHolders = screenshotHolders;
            StartCoroutine(SetHolderSize(corusel, downloads));

            // Every slot shows the ph1 placeholder with a light grey tint until its own download
            // result replaces it.
            for (int i = 0; i < screenshotHolders.Length; i++) {
                Image image = screenshotHolders[i].GetComponent<Image>();
                image.color = new Color(0.87f, 0.87f, 0.87f);
                image.sprite = Resources.Load("Sprites/Other/ph1") as Sprite;
            }

        }
        else {
            Debug.LogError("Nincs meg az objectReference manager");
        }
        yield return null;
    }
    /// <summary>
    /// Counts downloads that have a sprite and have not failed. Each cell takes the carousel height
    /// and a width from the prefab's aspect ratio. Example: ratio 1.6 and height 200 give cells of
    /// 320 by 200, and 3 images give a width of 3 * 320 + 15 = 975.
    /// </summary>
    IEnumerator SetHolderSize(GameObject coruselHolder, ScreenshotDownloadStruct[] downloads) {
        yield return StartCoroutine(ClearScreenshotHolders());
        int a = 0;
        for (int i = 0; i < downloads.Length; i++) {
            if (downloads[i].sprite != null && downloads[i].failed == false) {
                a++;
            }
        }

        GameObject previewImagePrefab = (GameObject)Resources.Load("Prefabs/CoruselImage", typeof(GameObject));
        float screenshotRatio = previewImagePrefab.GetComponent<RectTransform>().rect.width / previewImagePrefab.GetComponent<RectTransform>().rect.height;
        Vector2 vec2I = new Vector2(0, 0);
        vec2I.y = (app.om.GetObject("Corusel").GetComponent<RectTransform>()).rect.height;
        vec2I.x = vec2I.y * screenshotRatio;
        tempPos = coruselHolder.GetComponent<RectTransform>().sizeDelta;
        tempPos.x = (float)a * vec2I.x + (5 * a);
        coruselHolder.GetComponent<RectTransform>().sizeDelta = tempPos;
        coruselHolder.GetComponent<UnityEngine.UI.GridLayoutGroup>().cellSize = vec2I;
    }
    /// <summary>
    /// Downloads the images one at a time from the server base URL, the screenshot folder and the
    /// title plus ".jpg". After each download the batch is checked; a replaced batch stops here
    /// without setting loading.screenshots. A texture that arrives without an error is wrapped into
    /// a sprite and placed in its slot.
    /// </summary>
    IEnumerator LoadAndSetScreenshotImages(GalvoDex3DContainer container, ScreenshotDownloadStruct[] downloads, DetailsLoadingStruct loading) {
        Resources.UnloadUnusedAssets();
        container.coruselImages = new Sprite[0];
        if (app.manager != null) {
            string baseUrl = app.server.CreateUrl(true) + "/" + container.screenshotFolder + "/";
            for (int i = 0; i < downloads.Length; i++) {
                // The early flag release applies only to left-to-right languages. In right-to-left
                // languages the flag waits for the end of the loop. Once i exceeds the threshold,
                // this block repeats on every later iteration.
                if (waitUntilScreenshotLoadingFinished == false && i > coruselImageLoadingTreshold) {
                    if (app.language.isRTL == false) {
                        StartCoroutine(SetHolderSize(app.om.GetObject("CoruselHolder"), downloads));
                        loading.screenshots = true;
                    }
                }
                string imageUrl = baseUrl + downloads[i].title + ".jpg";
                DownloadStruct download = RenderPlayer.downloadManager.CreateDownload(imageUrl);
                yield return StartCoroutine(download.WaitForDownload());
                if (downloads != currentDownloads) {
                    yield break;
                }
                if (string.IsNullOrEmpty(download.error)) {
                    if (download.texture) {
                        Texture2D texture = download.texture;
                        texture.wrapMode = TextureWrapMode.Clamp;
                        Sprite sprite = null;
                        if (texture.width == 980 && texture.height == 610) {
                            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                        }
                        else {
                            // A texture of any other size goes through TextureScale.Bilinear with
                            // 980 by 610, and the sprite uses the texture's dimensions after that
                            // call.
                            TextureScale.Bilinear(texture, 980, 610);
                            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                        }
                        downloads[i].sprite = sprite;
                        container.coruselImages = container.coruselImages.Concat(new Sprite[] { sprite }).ToArray();
                        StartCoroutine(SetScreenshot(downloads[i], true));
                    }
                    else {
                        // A result without a texture still appends an empty sprite to
                        // coruselImages, while a result with an error below appends none. In both
                        // cases SetScreenshot removes the slot.
                        Sprite sprite = Sprite.Create(new Texture2D(0, 0), new Rect(0, 0, 0, 0), new Vector2(0, 0));
                        container.coruselImages = container.coruselImages.Concat(new Sprite[] { sprite }).ToArray();
                        StartCoroutine(SetScreenshot(downloads[i], false));
                        Debug.LogWarning("Nincs meg a textúra");
                    }
                }
                else {
                    StartCoroutine(SetScreenshot(downloads[i], false));
                    Debug.Log("Hiba a letöltésben");
                }

            }
            loading.screenshots = true;
        }
        else {
            Debug.Log("Nincs meg a manager");
        }
    }
    /// <summary>
    /// On success, the sprite goes into the paired holder and the holder's scale is reset.
    /// Otherwise the holder is destroyed and marked failed, which keeps it out of the count in
    /// SetHolderSize, and the holder array is pruned.
    /// </summary>
    IEnumerator SetScreenshot(ScreenshotDownloadStruct download, bool loadingSuccesfull) {
        if (download == null || download.sprite == null || !loadingSuccesfull) {
            Destroy(download.holder.gameObject);
            download.failed = !loadingSuccesfull;
            yield return StartCoroutine(ClearScreenshotHolders());
        }
        else {
            download.holder.gameObject.GetComponent<Image>().sprite = download.sprite;
            download.holder.gameObject.transform.localScale = new Vector3(1, 1, 1);
        }
    }
    /// <summary>
    /// Title and description are written through SetTextBasedOnReadingDirection, so their layout
    /// follows the current language direction.
    /// </summary>
    void SetDetailsTexts(GalvoDex3DContainer container) {
        if (app.texts != null) {
            app.texts.SetTextBasedOnReadingDirection(container.title, title.GetComponent<Text>(), true);
            app.texts.SetTextBasedOnReadingDirection(container.description, description.GetComponent<Text>(), true);
        }
        else {
            Debug.LogError("Nincs meg az objectReference manager");
        }
    }
    /// <summary>
    /// The played list is one space-separated string of sceneId#lexikonID entries. Here the entry
    /// is looked up with a leading space, for example " 12#7".
    /// </summary>
    void SetDetailsPlay(GalvoDex3DContainer container) {
        if (app.controller != null) {
            if (app.om != null) {
                if (app.controller.played.Contains(" " + container.sceneId + "#" + container.lexikonID)) {
                    play.SetActive(false); played.SetActive(true);
                }
                else {
                    play.SetActive(true); played.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// Appends the entry and trims the outer spaces, so "3#1" becomes "3#1 12#7". The updated
    /// string is then saved through app.prefs. Nothing happens if the entry is already contained.
    /// </summary>
    void DetailsAddToPlayed() {
        if (app.om != null) {
            if (app.controller != null) {
                if (!app.controller.played.Contains(detailsContainer.sceneId + "#" + detailsContainer.lexikonID)) {
                    play.SetActive(false); played.SetActive(true);
                    app.controller.played = app.controller.played + " " + detailsContainer.sceneId + "#" + detailsContainer.lexikonID;
                    app.controller.played = app.controller.played.Trim();
                    UserData data = app.prefs.GetData();
                    data.played = app.controller.played;
                    app.prefs.SetData(data);
                }
            }
        }
    }
    /// <summary>
    /// Orange marks a favorite and grey a non-favorite, both keyed by sceneId#lexikonID.
    /// </summary>
    void SetDetailsFavorite(GalvoDex3DContainer container) {
        if (app.om != null) {
            var favoriteImage = app.om.GetObject("FavoriteImage").GetComponent<Image>();
            if (app.controller.favorites.Contains(container.sceneId + "#" + container.lexikonID)) {
                favoriteImage.color = new Color32(252, 154, 38, 255);
            }
            else {
                favoriteImage.color = new Color32(164, 164, 164, 255);
            }
        }
    }
    /// <summary>
    /// Downloads 960.jpg from the scene folder. The crop keeps the full texture height and a
    /// centred width that matches the target image's aspect ratio. Example: a 960 by 540 texture
    /// and ratio 1.0 give a 540-wide crop starting at x = 480 - 270 = 210. If the crop leaves the
    /// texture, Sprite.Create throws, the error is logged and the old sprite stays.
    /// </summary>
    IEnumerator SetDetailsMainImage(GalvoDex3DContainer container) {
        if (app.manager != null && app.om != null) {
            string downloadSource = app.server.CreateUrl(true) + "/" + container.sceneFolder + "/960.jpg";
            DownloadStruct data = RenderPlayer.downloadManager.CreateDownload(downloadSource);
            yield return StartCoroutine(data.WaitForDownload());
            if (string.IsNullOrEmpty(data.error)) {
                if (data.texture) {
                    Image mainImage = app.om.GetObject("MainImage").GetComponent<Image>();
                    Texture2D tex = data.texture;
                    float imageRatio = mainImage.rectTransform.rect.width / mainImage.rectTransform.rect.height;
                    Rect cropRect = new Rect(tex.width * 0.5f - tex.height * imageRatio * 0.5f, 0, tex.height * imageRatio, tex.height);
                    tex.wrapMode = TextureWrapMode.Clamp;
                    try {
                        mainImage.sprite = Sprite.Create(tex, cropRect, new Vector2(0.5f, 0.5f));
                    }
                    catch (System.Exception ex) {
                        Debug.Log("Nem sikerült spriteot kreálni : " + ex);
                    }
                }
                else {
                    Debug.LogError("Nincs meg a textúra");
                }
            }
            else {
                Debug.LogError("Hiba a letöltésben");
            }
        }
        else {
            Debug.LogError("Nincs meg a manager");
        }
    }
    /// <summary>
    /// Each call starts from an empty stack. currentRelatedContainers is published before the
    /// related entries are instantiated.
    /// </summary>
    IEnumerator GetAndSetRelateds(GalvoDex3DContainer container, DetailsLoadingStruct loading) {
        GalvoDex3DContainerStack stack = new GalvoDex3DContainerStack(new GalvoDex3DContainer[0]);
        yield return StartCoroutine(GetRelatedContainers(stack, container));
        currentRelatedContainers = stack.containers;
        yield return StartCoroutine(SetRelatedContainers(stack, container, loading));
    }
    /// <summary>
    /// Requests related_json for the scene id with the uppercase language id. Each JSON key becomes
    /// the sceneId, and the lexikonID is the url part after its last '-': "abc-def-42" gives "42".
    /// On an error or empty text, the stack stays empty.
    /// </summary>
    IEnumerator GetRelatedContainers(GalvoDex3DContainerStack stack, GalvoDex3DContainer container) {
        if (app.manager != null) {
            string param = "?acmd=related_json&azon=" + container.sceneId + "&lang_id=" + LanguageData.GetUppercaseLanguageId(app.manager.languageId);
            string downloadSource = app.server.CreateUrl(true) + "/lexikon.php" + param;
            DownloadStruct download = RenderPlayer.downloadManager.CreateDownload(downloadSource);
            yield return StartCoroutine(download.WaitForDownload());
            if (string.IsNullOrEmpty(download.error) && kUtils.StringEmpty(download.text) == false) {
                JsonData dat = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(download.text));
                int i = 0;
                foreach (KeyValuePair<string, JsonData> relatedData in dat) {
                    stack.containers = stack.containers.Concat(new GalvoDex3DContainer[] { new GalvoDex3DContainer(
                        kJson.JsonToString(relatedData.Value["url"]),
                        kJson.JsonToString(relatedData.Value["title"]),
                        kJson.JsonToString(relatedData.Value["description"]),
                        kJson.JsonToBoolean(relatedData.Value["isFree"]),
                        kJson.JsonToString(relatedData.Value["url"]).Split("-"[0])[kJson.JsonToString(relatedData.Value["url"]).Split("-"[0]).Length - 1] ,
                        kJson.JsonToString(relatedData.Key),
                        kJson.JsonToString(relatedData.Value["category"])
                    ) }).ToArray();
                    i++;
                }
            }
        }
    }
    /// <summary>
    /// Removes all previous entries, then builds the smaller of the returned count and
    /// relatedNumber: 14 returned with relatedNumber 10 builds 10. The tablet prefab is used
    /// exactly when the device is a tablet and tablet mode is on. Each icon load is awaited before
    /// the next entry is created.
    /// </summary>
    IEnumerator SetRelatedContainers(GalvoDex3DContainerStack stack, GalvoDex3DContainer container, DetailsLoadingStruct loading) {
        GameObject relatedHolder = app.om.GetObject("RelatedsHolder");
        if (app.views.activeView.type == ViewType.list || (app.views.activeView.type == ViewType.tablet && app.views.tabletModeEnabled)) {
            relatedHolder.GetComponent<UnityEngine.UI.GridLayoutGroup>().cellSize = app.views.activeView.gridSizeOverride;
        }
        if (relatedHolder) {
            if (relatedHolder.transform.childCount > 0) {
                GalvoDexAppUtils.DestroyAllChildren(relatedHolder);
            }
            if (stack.containers.Length != 0) {
                int iterator = stack.containers.Length;
                if (stack.containers.Length >= relatedNumber) {
                    iterator = relatedNumber;
                }
                GameObject prefab = null;
                if (!(app.views.IsDeviceTablet() && app.views.tabletModeEnabled)) {
                    prefab = (GameObject)Resources.Load(related_container_prefab_path, typeof(GameObject));
                } 
                else if (app.views.tabletModeEnabled) {
                    prefab = (GameObject)Resources.Load(related_container_prefab_path_tablet, typeof(GameObject));
                }
                for (int i = 0; i < iterator; i++) {
                    if (waitUntilRelatedLoadingFinished == false && i > relatedLoadingTreshold) {
                        loading.relateds = true;
                    }
                    GameObject instance = Instantiate(prefab);
                    instance.transform.SetParent(relatedHolder.transform, false);
                    instance.transform.localScale = new Vector3(1, 1, 1);
                    GalvoDexAppProject project = instance.GetComponent<GalvoDexAppProject>();
                    project.container = stack.containers[i];
                    project.SetProjectTexts(); project.container.project = project;
                    yield return StartCoroutine(app.model.LoadImage(project.container, project, ImageType.icon));
                    project.SetImage();
                }
                // This is set here when at least one related exists. With an empty list,
                // loading.relateds is set in the else branch.
                loading.relateds = true;
            }
            else {
                loading.relateds = true;
            }
        }
    }
    /// <summary>
    /// The scene is recorded as played before the access check coroutine starts.
    /// </summary>
    public virtual void DetailsPlay() {
        if (detailsContainer != null) {
            DetailsAddToPlayed();
            StartCoroutine(app.access.CheckSceneAccessForGalvodexApp(detailsContainer));
            Resources.UnloadUnusedAssets();
        }
        else {
            Debug.LogError("Nincs konténer amit lejátszhatnánk");
        }
    }
    /// <summary>
    /// Steps back through the panel history and prunes destroyed screenshot holders.
    /// </summary>
    public virtual void DetailsBackButton() {
        if (app.panels != null && app.access != null) {
            app.panels.PanelHistory();
            StartCoroutine(ClearScreenshotHolders());
            Resources.UnloadUnusedAssets();
        }
        else {
            Debug.LogError("Nincs meg a panels");
        }
    }
    /// <summary>
    /// The share link is the server URL, the language id and the container's extraItemName.
    /// </summary>
    public virtual void DetailsShare() {
        if (app.manager != null) {
            Debug.Log(detailsContainer.extraItemName + "megosztva");
            NativeShareOnPlatforms.Share(app.server.CreateUrl() + "/" + app.manager.languageId + "/" + detailsContainer.extraItemName, "valdatroShare");
        }
        else {
            Debug.LogError("Nincs manager");
        }
    }
    /// <summary>
    /// Toggles the favorite keyed by sceneId#lexikonID and sets the icon colour to match.
    /// CheckFavorites runs even when the controller is missing.
    /// </summary>
    public virtual void DetailsFavorite() {
        if (app.controller != null) {
            if (app.om != null) {
                var favoriteImage = app.om.GetObject("FavoriteImage").GetComponent<Image>();
                if (app.controller.favorites.Contains(detailsContainer.sceneId + "#" + detailsContainer.lexikonID)) {
                    app.controller.RemoveFavorite(detailsContainer.sceneId + "#" + detailsContainer.lexikonID);
                    favoriteImage.color = new Color32(164, 164, 164, 255);
                }
                else {
                    app.controller.AddFavorite(detailsContainer);
                    favoriteImage.color = new Color32(252, 154, 38, 255);
                }
            }
        }
        GalvoDexAppUtils.CheckFavorites();
    }
    /// <summary>
    /// Rebuilds the array without entries that Unity reports as null, which includes destroyed
    /// objects.
    /// </summary>
    IEnumerator ClearScreenshotHolders() {
        ScreenshotHolder[] holders = new ScreenshotHolder[0];
        foreach (ScreenshotHolder screenshotHolder in screenshotHolders) {
            if (screenshotHolder != null) {
                holders = holders.Concat(new ScreenshotHolder[] { screenshotHolder }).ToArray();
            }
        }
        screenshotHolders = holders;
        yield return null;
    }
    /// <summary>
    /// Compares only lexikonID, not sceneId.
    /// </summary>
    bool IsTheSameContainer(GalvoDex3DContainer container) {
        return detailsContainer != null && container.lexikonID == detailsContainer.lexikonID;
    }
    /// <summary>
    /// Swaps only when the requested direction differs from the current state. Swapping a second
    /// time restores the original order.
    /// </summary>
    void RTLize(bool isRTL) {
        if (isRTL == true && rtlized == false) {
            rtlized = true;
            SwitchObjectsInLayoutGroup(app.om.GetObject("ExtrasNewContent"));
            SwitchObjectsInLayoutGroup(app.om.GetObject("FunctionsHolder"));
        }
        else if (isRTL == false && rtlized == true) {
            rtlized = false;
            SwitchObjectsInLayoutGroup(app.om.GetObject("ExtrasNewContent"));
            SwitchObjectsInLayoutGroup(app.om.GetObject("FunctionsHolder"));
        }
    }
    /// <summary>
    /// In each child that has at least two children, the second one is moved to the front. Two
    /// children are swapped, while A, B, C becomes B, A, C.
    /// </summary>
    void SwitchObjectsInLayoutGroup(GameObject holder) {
        for (int i = 0; i < holder.transform.childCount; i++) {
            GameObject current = holder.transform.GetChild(i).gameObject;
            if (current.transform.childCount >= 2) {
                current.transform.GetChild(1).SetAsFirstSibling();
            }
        }
    }
    /// <summary>
    /// Reads detailsContainer, so it must be set before this is called.
    /// </summary>
    public virtual void CheckOfflineStatus() {
        bool saved = app.offline.GetHasSavedContainer(detailsContainer);
        SetSavedIcon(saved);
    }
    /// <summary>
    /// Saves the container if it is not stored offline yet, otherwise deletes it.
    /// </summary>
    public virtual void SaveForOfflineUseButton() {
        if (!app.offline.GetHasSavedContainer(detailsContainer)) {
            StartCoroutine(SaveForOfflineUse());
        }
        else {
            StartCoroutine(DeleteOfflineContainer());
        }
    }
    IEnumerator SaveForOfflineUse() {
        yield return StartCoroutine(app.offline.SaveContainer(detailsContainer));
        SetSavedIcon(true);
    }
    IEnumerator DeleteOfflineContainer() {
        yield return StartCoroutine(app.offline.DeleteContainer(detailsContainer));
        SetSavedIcon(false);
    }
    /// <summary>
    /// The buttons are set only for premium users with offline mode on, and statusSetFromCode
    /// mirrors which button is visible. With offline mode off, both are hidden. With offline mode
    /// on but a non-premium user, nothing changes.
    /// </summary>
    void SetSavedIcon(bool value) {
        GameObject saveDl = app.om.GetObject("OfflineSaveButtonDownload", app.manager.gameObject);
        GameObject saveDel = app.om.GetObject("OfflineSaveButtonDelete", app.manager.gameObject);
        GalvoDexAppSandwichMenuButton downlaodButton = null;
        GalvoDexAppSandwichMenuButton deleteButton = null;
        if (saveDl != null && saveDel != null) {
            downlaodButton = saveDl.GetComponent<GalvoDexAppSandwichMenuButton>();
            deleteButton = saveDel.GetComponent<GalvoDexAppSandwichMenuButton>();
        }
       
        if (saveDl != null && saveDel != null && app.manager.galvodexLoginInfo.IsPremiumUser() && app.offline.offlineModeEnabled) {
            if (value == true) {
                saveDl.SetActive(false);
                downlaodButton.statusSetFromCode = TriBool.False;
                saveDel.SetActive(true);
                deleteButton.statusSetFromCode = TriBool.True;
            }
            else {
                saveDl.SetActive(true);
                downlaodButton.statusSetFromCode = TriBool.True;
                saveDel.SetActive(false);
                deleteButton.statusSetFromCode = TriBool.False;
            }
        }
        else if (!app.offline.offlineModeEnabled) {
            saveDl.SetActive(false);
            saveDel.SetActive(false);
            downlaodButton.statusSetFromCode = TriBool.False;
            deleteButton.statusSetFromCode = TriBool.False;
        }
    }
}
