/*
 * Development menu for the player: while no bundle is running, it lets the user browse a project
 * list, start a project and watch captured log messages. Each frame, Update recomputes layout
 * sizes and, whenever levelUpdated is false, rebuilds the list. In online mode the list comes from
 * a web endpoint through the FinishProjectListUpdate coroutine. In local-drive mode it comes from
 * subfolders on disk, and in offline mode from the offline bundle manager. OnGUI draws buttons
 * that change the mode, the browse depth or RenderPlayer.renderPlayer.directory and clear
 * levelUpdated, so the next Update fetches the matching list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;

[Serializable]
public class RenderPlayerDevGUI : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    /// <summary>
    /// Scroll offset of the project list. It is pushed to the far end on each online reload and can
    /// be set from outside through SetProjectScrollPosition.
    /// </summary>
    Vector2 scrolPos = Vector2.zero;
    string logText = "Debug üzenetek:\n";
    Vector2 logScrolPos = Vector2.zero;
    /// <summary>
    /// HandleLog appends each non-empty message here, and OnGUI draws one label per entry. The list
    /// only shrinks when the log-clear button is pressed.
    /// </summary>
    List<string> logTexts = new List<string>();

    Vector2 screenRes = Vector2.zero;


    /// <summary>
    /// The array that OnGUI draws. It is a shallow Clone of menuListOrig taken after each rebuild,
    /// so both arrays hold the same item objects.
    /// </summary>
    [HideInInspector]
    public LoaderMenuItem[] menuList = new LoaderMenuItem[0];
    /// <summary>
    /// Unfiltered list rebuilt from scratch on each refresh. LoadBundlePictures writes pictures
    /// into these items, and the shared references make the pictures appear in menuList too.
    /// </summary>
    [HideInInspector]
    public LoaderMenuItem[] menuListOrig = new LoaderMenuItem[0];


    /// <summary>
    /// Base addresses chosen by the test/release buttons and copied into developmentBundleBaseUrl.
    /// LoadBundlePictures prefixes that value to every picture path.
    /// </summary>
    public string developmentBundleBaseUrlReleaseMode = "http://bundles.example/release/";
    public string developmentBundleBaseUrlTestMode = "http://bundles.example/test/";

    [HideInInspector]
    public string developmentBundleBaseUrl = "";

    /// <summary>
    /// Query fragments that FinishProjectListUpdate joins in this order: base, test flag, platform,
    /// main folder, sub folder.
    /// </summary>
    public string developmentProjectListApiUrlBase = "http://bundles.example/list.php?testmode=";
    public string developmentProjectListApiUrlPlatform = "&platform=";
    public string developmentProjectListApiUrlMain = "&main=";
    public string developmentProjectListApiUrlSub = "&sub=";



    /// <summary>
    /// Layout sizes in pixels. UpdateGUISize derives them from the screen size.
    /// </summary>
    float rowH = 0;
    float leftW = 0;
    float rightW = 0;
    float debugH = 0;

    /// <summary>
    /// Content size of the log scroll view. It is re-measured during each Layout event and then
    /// used by the Repaint pass that follows.
    /// </summary>
    Vector2 logSize = Vector2.zero;

    GUIStyle labelStyle = null;



    /// <summary>
    /// Browse depth: 0 is the root, 1 is inside a main folder, and 2 is the project list, where
    /// clicking an item loads it. Local-drive and offline modes force it to 2.
    /// </summary>
    int menuLevel = 0;

    /// <summary>
    /// False means the shown list is stale, and the next Update rebuilds it. Every mode change or
    /// navigation click clears it.
    /// </summary>
    [HideInInspector]
    public bool levelUpdated = false;
    /// <summary>
    /// True while a FinishProjectListUpdate download is in flight. It stops Update from starting a
    /// second one, because levelUpdated stays false until the download ends.
    /// </summary>
    bool finishProjectListUpdate = false;
    /// <summary>
    /// Selects the test base URL and sends testmode=1 in the project-list query.
    /// </summary>
    bool showTestBundles = false;

    int topOffset = 0;





    /// <summary>
    /// Registration happens only in play mode. It makes this instance reachable through
    /// RenderPlayer.devGUI and starts capturing log messages.
    /// </summary>
    public virtual void Awake()
    {
        if (Application.isPlaying)
        {
            RenderPlayer.devGUI = this;
            Application.logMessageReceived += HandleLog;
        }
    }

    public virtual void Start()
    {
        UpdateGUISize();
    }

    /// <summary>
    /// Sizes are refreshed before the list update, so a resolution change is picked up in the same
    /// frame.
    /// </summary>
    public virtual void Update()
    {
        UpdateGUISize();

        UpdateDevelopmentModeMenuList();
    }

    public virtual void OnGUI()
    {
        // Widens the vertical scrollbars to 38 px on every GUI pass, making them easier to grab on
        // touch screens.
        GUI.skin.verticalScrollbar.border = new RectOffset(5, 5, 5, 5);
        GUI.skin.verticalScrollbar.fixedWidth = 38;
        GUI.skin.verticalScrollbarThumb.fixedWidth = 38;

        // Nothing, including the log, is drawn while a bundle runs.
        if (!RenderPlayer.renderPlayer.bundleRun)
        {
            if (levelUpdated && Application.isPlaying && RenderPlayer.renderPlayer.useGUIServerLoader) // Ha nincs bundle betöltés van és a gui serveren kell listázni a játékokat
            {
                // Below the root in online mode, only the back button is drawn. The mode, cache
                // and quit controls appear only at level 0 or in local-drive or offline mode.
                if (menuLevel > 0 && !RenderPlayer.renderPlayer.offlineModeOn && !RenderPlayer.renderPlayer.localDriveModeOn)
                {
                    if (GUI.Button(new Rect(0, topOffset, leftW * 0.7f, rowH), "Vissza (cd..)"))
                    {
                        menuLevel--;
                        levelUpdated = false;
                        // Going back keeps only the first path segment. For example, "Main/Sub/"
                        // at level 2 becomes "Main/" at level 1, and level 0 clears the path.
                        if (menuLevel == 0)
                            RenderPlayer.renderPlayer.directory = "";
                        else
                            RenderPlayer.renderPlayer.directory = RenderPlayer.renderPlayer.directory.Split(new char[] { '/' })[0] + "/";
                    }
                }
                else
                {
                    if (!RenderPlayer.renderPlayer.localDriveModeOn)
                    {
                        // Switches the list source to the local app-data folder. It points the
                        // picture base URL at FILE_PREFIX plus that path, and the next Update
                        // lists its subfolders.
                        if (GUI.Button(new Rect(Screen.width - leftW * 2, rowH * 3, leftW, rowH), "!!Váltás!! Lokális App Data Path-re!\nAndroid-on:com.example.renderplayer/files/"))
                        {
                            RenderPlayer.renderPlayer.localDriveModeOn = true;
                            RenderPlayer.renderPlayer.offlineModeOn = false;
                            levelUpdated = false;
                            developmentBundleBaseUrl = RenderPlayer.renderPlayer.FILE_PREFIX + RenderPlayer.renderPlayer.localDriveModePath;
                        }
                    }
                    else
                    {
                        GUI.Label(new Rect(0, topOffset, leftW, rowH), "Lokális App Data mód\nKi kell lépni Online módhoz!");
                    }
                    if (!RenderPlayer.renderPlayer.offlineModeOn)
                    {
                        // The test/release switch appears only at the root. It swaps the base URL
                        // and the testmode query flag, then forces a reload.
                        if (menuLevel == 0)
                        {
                            if (showTestBundles)
                            {
                                if (GUI.Button(new Rect(0, topOffset, leftW, rowH), "!!Váltás!! ÉLES bundle-re!"))
                                {
                                    developmentBundleBaseUrl = developmentBundleBaseUrlReleaseMode;
                                    showTestBundles = !showTestBundles;
                                    levelUpdated = false;
                                }
                            }
                            else
                            {
                                if (GUI.Button(new Rect(0, topOffset, leftW, rowH), "!!Váltás!! TESZT bundle-re!"))
                                {
                                    developmentBundleBaseUrl = developmentBundleBaseUrlTestMode;
                                    showTestBundles = !showTestBundles;
                                    levelUpdated = false;
                                }
                            }
                        }
                        // Written straight into RenderPlayer on every GUI pass while online.
                        RenderPlayer.renderPlayer.ignoreCachedBundleLoading = GUI.Toggle(new Rect(Screen.width - leftW * 2, rowH * 5, leftW, rowH), RenderPlayer.renderPlayer.ignoreCachedBundleLoading, "Kényszerítés szerverről letöltésre!");
                    }
                    else
                    {
                        GUI.Label(new Rect(Screen.width - leftW, rowH * 2, leftW, rowH), "Offline Mode!!");
                    }
                    // Clears the offline bundle cache and forces a reload, so offline mode no
                    // longer lists the removed bundles.
                    if (GUI.Button(new Rect(Screen.width - leftW, rowH * 3f, leftW, rowH), "Eszköz cache ürítése!"))
                    {
                        RenderPlayer.offlineBundleManager.ClearOfflineBundles();
                        levelUpdated = false;
                    }
                    if (GUI.Button(new Rect(Screen.width - leftW, rowH * 5, leftW * 0.5f, rowH), "Kilépés!"))
                    {
                        Application.Quit();
                    }
                    if (GUI.Button(new Rect(Screen.width - leftW, rowH * 4f, leftW, rowH), "Lenti Log ürítése!"))
                    {
                        logText = "Log ürítve!\n";
                        logTexts.Clear();
                    }
                }

                // Filtered-out items take no row. rowCounter only advances for visible items, so
                // visible rows stack without gaps starting at 3 × rowH.
                if (menuList.Length > 0)
                {
                    RenderPlayer.projectFilter.ProjectFilterGUI(leftW, rowH);
                    var scrollViewVector = new Rect(0f, rowH * 3f, rowH + (leftW * 0.7f) + 40, Screen.height - rowH * 3f);
                    scrolPos = GUI.BeginScrollView(scrollViewVector, scrolPos, new Rect(0f, rowH * 3f, rowH + leftW * 0.7f, menuList.Length * rowH));
                    int rowCounter = 0;
                    for (int i = 0; i < menuList.Length; i++)
                    {
                        // A bundle's thumbnail is shown only after LoadBundlePictures has set
                        // isLoaded.
                        if (!menuList[i].isFiltered && menuList[i].isBundle && menuList[i].isLoaded)
                        {
                            GUI.Label(new Rect(0, rowH * 3f + rowH * rowCounter, rowH, rowH), menuList[i].picture);
                        }
                        if (!menuList[i].isFiltered)
                        {
                            // Bundle buttons are shifted right by one row height to leave room for
                            // the thumbnail. The label uses translation unless it is empty, and
                            // then falls back to menuText.
                            if (
                                GUI.Button(
                                    new Rect(menuList[i].isBundle ? rowH : 0, rowH * 3f + rowH * rowCounter, leftW * 0.7f, rowH),
                                    menuList[i].translation == "" ? menuList[i].menuText : menuList[i].translation
                                )
                            )
                            {
                                // At levels 0 and 1 a click descends one folder by appending the
                                // item's name and "/" to directory. Reaching level 2 resets the
                                // project filter text.
                                if (menuLevel < 2)
                                {
                                    RenderPlayer.renderPlayer.directory += menuList[i].menuText + "/";
                                    levelUpdated = false;
                                    menuLevel++;
                                    if (menuLevel == 2)
                                    {
                                        RenderPlayer.projectFilter.SetProjectFilter("");
                                    }

                                    // The list is about to be rebuilt, so drawing stops after the
                                    // clicked item. EndScrollView is still reached after the loop.
                                    break;
                                }
                                else
                                {
                                    // At level 2 a click loads the project by passing its menuText
                                    // to RenderPlayer's test-server loader.
                                    StartCoroutine(RenderPlayer.renderPlayer.LoadFromTestServer(menuList[i].menuText));
                                    break;
                                }
                            }
                        }
                        if (!menuList[i].isFiltered)
                        {
                            rowCounter++;
                        }
                    }
                    GUI.EndScrollView();
                }
            }

            // GUI.skin can only be read inside OnGUI, so the label style is fetched here on the
            // first call and then reused.
            if (labelStyle == null)
            {
                labelStyle = GUI.skin.GetStyle("Label");
            }

            // The size is reset and summed during Layout. Repaint then gets the finished content
            // rect.
            if (Event.current.type == EventType.Layout)
            {
                logSize = new Vector2(0, 0);
            }
            // Render log to screen
            logScrolPos = GUI.BeginScrollView(new Rect(Screen.width - rightW, Screen.height - debugH, rightW, debugH), logScrolPos, new Rect(0, 0, logSize.x, logSize.y));
            foreach (string logText in logTexts)
            {
                GUILayout.Label(logText.ToString(), labelStyle);
                if (Event.current.type == EventType.Layout)
                {
                    var labelSize = labelStyle.CalcSize(new GUIContent(logText.ToString()));
                    // Width is the widest label, and height is the sum of label heights plus each
                    // bottom margin. For example, labels of 300×20 and 500×20 with a 4 px margin
                    // give (500, 48).
                    logSize = new Vector2(logSize.x < labelSize.x ? labelSize.x : logSize.x, logSize.y + labelSize.y + labelStyle.margin.bottom);
                }
            }
            GUI.EndScrollView();
        }
    }

    /// <summary>
    /// Rebuilds the list only when no bundle runs, the list is stale, play mode and the GUI loader
    /// are active, and no download is in flight. Online mode hands the work to a coroutine. The
    /// other modes fill the list synchronously in this call.
    /// </summary>
    void UpdateDevelopmentModeMenuList()
    {
        int i = 0;
        if (!RenderPlayer.renderPlayer.bundleRun && !levelUpdated && Application.isPlaying && RenderPlayer.renderPlayer.useGUIServerLoader && !finishProjectListUpdate) // Ha nincs bundle betöltés van és a gui serveren kell listázni a játékokat
        {
            if (!RenderPlayer.renderPlayer.offlineModeOn && !RenderPlayer.renderPlayer.localDriveModeOn)
            {
                // Infinity pushes both scroll views to their far end once the new content is laid
                // out.
                scrolPos.y = float.PositiveInfinity;
                logScrolPos.y = float.PositiveInfinity;
                menuListOrig = new LoaderMenuItem[] { };
                // The current depth and test flag are passed by value, so the coroutine builds its
                // query from the values at this moment.
                StartCoroutine(FinishProjectListUpdate(menuLevel, showTestBundles));
            }
            else
            {
                if (RenderPlayer.renderPlayer.localDriveModeOn)
                {
                    // Local-drive mode always lists projects. Each subfolder of the local path
                    // becomes a bundle item.
                    menuLevel = 2;
                    menuListOrig = new LoaderMenuItem[] { };
                    if (Directory.Exists(RenderPlayer.renderPlayer.localDriveModePath))
                    {
                        DirectoryInfo[] directoryList = new DirectoryInfo(RenderPlayer.renderPlayer.localDriveModePath).GetDirectories();
                        for (i = 0; i < directoryList.Length; i++)
                        {
                            // The folder named UnityCache is never offered as a project.
                            if (directoryList[i].Name != "UnityCache")
                            {
                                menuListOrig = menuListOrig.Concat(new LoaderMenuItem[] { new LoaderMenuItem(directoryList[i].Name, true) }).ToArray();
                            }
                        }
                    }
                }
                else if (RenderPlayer.renderPlayer.offlineModeOn)
                {
                    menuLevel = 2;
                    menuListOrig = new LoaderMenuItem[] { };
                    // Only entries flagged as main bundles are listed, and each is named by its
                    // bundleID.
                    foreach (var offlineBundle in RenderPlayer.offlineBundleManager.offlineList)
                    {
                        if (offlineBundle.mainBundle)
                        {
                            menuListOrig = menuListOrig.Concat(new LoaderMenuItem[] { new LoaderMenuItem(offlineBundle.bundleID, true) }).ToArray();
                        }
                    }
                    // The warning is logged only when the offline list has no entries at all. A
                    // list with only non-main entries shows empty without the warning.
                    if (RenderPlayer.offlineBundleManager.offlineList.Length == 0)
                    {
                        RenderPlayer.renderPlayer.WriteLog("---------------  Nincs regisztrált bundle a cache-ben!!  ---------------");
                    }
                }
                levelUpdated = true;
                // Publishes the list and reapplies the current filter. levelUpdated stops further
                // rebuilds until a button clears it.
                menuList = (LoaderMenuItem[])menuListOrig.Clone();
                RenderPlayer.projectFilter.UpdateFilter(false);
            }
        }
    }

    /// <summary>
    /// Downloads the project list for the current path, appends one item per non-empty response
    /// line, publishes the list and then starts thumbnail loading. It sets finishProjectListUpdate
    /// before its first yield, so the guard in Update takes effect in the same frame.
    /// </summary>
    IEnumerator FinishProjectListUpdate(int menuLevel, bool showTestBundles)
    {
        finishProjectListUpdate = true;
        string[] projects = new string[] { };
        string projectListDownloadUrl = developmentProjectListApiUrlBase + (showTestBundles ? "1" : "0") + developmentProjectListApiUrlPlatform + RenderPlayer.renderPlayer.platformDir.TrimStart(new char[] { '/' });
        var dirs = RenderPlayer.renderPlayer.directory.Split(new char[] { '/' });
        // Split always returns at least one element. "" gives main= with no sub, "Main/" gives
        // main=Main and an empty sub=, and "Main/Sub/" gives main=Main and sub=Sub.
        if (dirs.Length > 0)
        {
            projectListDownloadUrl += developmentProjectListApiUrlMain + dirs[0];

        }
        if (dirs.Length > 1)
        {
            projectListDownloadUrl += developmentProjectListApiUrlSub + dirs[1];
        }
        DownloadStruct downloadStruct = RenderPlayer.downloadManager.CreateDownload(kConverter.SpecialCharactersToASCII(projectListDownloadUrl));
        // Waits for the download to finish before the response is read.
        yield return StartCoroutine(downloadStruct.WaitForDownload());
        if (string.IsNullOrEmpty(downloadStruct.error))
        {
            projects = downloadStruct.text.Split(new char[] { '\n' });


            for (int i = 0; i < projects.Length; i++)
            {
                if (projects[i].Length > 0)
                {
                    // Items count as bundles only when the depth captured at start was 2.
                    menuListOrig = menuListOrig.Concat(new LoaderMenuItem[] { new LoaderMenuItem(projects[i], (menuLevel == 2) ? true : false) }).ToArray();
                }
            }
        }
        else
        {
            RenderPlayer.renderPlayer.WriteLog("FIGYELEM: Nem sikerült betölteni a projektek listáját ezzel az Url-el:");
            RenderPlayer.renderPlayer.WriteLog(projectListDownloadUrl);
        }

        // These steps run on both success and failure, so a failed download still ends with an
        // empty but updated list, and the guard is released.
        levelUpdated = true;
        menuList = (LoaderMenuItem[])menuListOrig.Clone();
        RenderPlayer.projectFilter.UpdateFilter(false);

        StartCoroutine(LoadBundlePictures());
        finishProjectListUpdate = false;
    }

    /// <summary>
    /// Runs only while the current depth is 2. It downloads one thumbnail at a time and waits for
    /// each before the next. A failed download leaves its item without a picture.
    /// </summary>
    IEnumerator LoadBundlePictures()
    {
        if (menuLevel == 2)
        {
            foreach (LoaderMenuItem item in menuListOrig)
            {
                // Picture path: base URL + directory + name + "/bundle_s/" + name + ".jpg".
                DownloadStruct downloadStruct = RenderPlayer.downloadManager.CreateDownload(kConverter.SpecialCharactersToASCII(developmentBundleBaseUrl + RenderPlayer.renderPlayer.directory + item.menuText + "/bundle_s/" + item.menuText + ".jpg"));
                yield return StartCoroutine(downloadStruct.WaitForDownload());
                if (string.IsNullOrEmpty(downloadStruct.error))
                {
                    item.picture = downloadStruct.texture;
                    item.isLoaded = true;
                }
            }
        }
    }

    /// <summary>
    /// Log message handler. Null or empty messages are dropped, and the stack trace and type are
    /// ignored.
    /// </summary>
    public virtual void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (!string.IsNullOrEmpty(logString))
        {
            logTexts.Add(logString);
        }
    }

    /// <summary>
    /// Recomputes only when the resolution changes. Screen.height / 14 is integer division: at
    /// 1920×1080, rowH = 77, debugH = 77 × 8 = 616, leftW = 576 and rightW = 1152.
    /// </summary>
    void UpdateGUISize()
    {
        if (screenRes.x != Screen.width || screenRes.y != Screen.height)
        {
            screenRes.Set(Screen.width, Screen.height);
            rowH = Screen.height / 14;
            leftW = Screen.width * 0.3f;
            rightW = Screen.width * 0.6f;
            debugH = Screen.height / 14 * 8;
        }
    }

    public virtual void SetProjectScrollPosition(Vector2 scrolPos)
    {
        this.scrolPos = scrolPos;
    }

    /// <summary>
    /// When a bundle is running and k.log tests true, it splits the text from k.log at each newline
    /// followed by "[" and puts back the "[" removed by the split before feeding each piece to
    /// HandleLog. It then subscribes HandleLog to Application.logMessageReceived.
    /// </summary>
    public virtual void GiveConsoleLogHandlingToPlayer()
    {
        if (RenderPlayer.renderPlayer.bundleRun && k.log)
        {
            string[] parsedLogText = k.log.GetString(false).Split(new[] { "\n[" }, StringSplitOptions.None);
            foreach (string logString in parsedLogText)
            {
                HandleLog("[" + logString, "", LogType.Log);
            }
        }
        Application.logMessageReceived += HandleLog;
    }

    /// <summary>
    /// Returns to the root folder. The next Update fetches the root list.
    /// </summary>
    public virtual void SetDevelopmentMenuToMain()
    {
        levelUpdated = false;
        menuLevel = 0;
        RenderPlayer.renderPlayer.directory = "";
    }

    public virtual int GetMenuLevel()
    {
        return menuLevel;
    }
}
