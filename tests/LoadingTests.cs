/*
 * Drives project loading from the open message to a started project or the load-failed display.
 * Each test gets a fresh player and its own BundleServer, sends JSON through the player's external
 * communication, and advances frames until a server request, a started scene, a quit request or
 * the failed display appears. The constructor routes Unity log text into a StringWriter so tests
 * can search debug output. Dispose unhooks that writer, stops the server, deletes the PlayerPrefs
 * keys the tests touch and clears the bundle cache, so later tests start without that state.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Loading a project: the embedding application's open message makes the player download the project's
/// dbinit and bundles (from a server on 127.0.0.1 or a file:// folder), keep them in the bundle cache and
/// the offline bundle list, show the loader's progress, start the project, and show the load-failed
/// display when it fails.
/// </summary>
public class LoadingTests : PlayerWorld
{
    /// <summary>
    /// PlayerPrefs key that holds the offline bundle list; one test seeds it with an unreadable
    /// line and another reads it back after a restart.
    /// </summary>
    const string OfflineList = "RENDERPLAYER_OFFLINE_BUNDLE_LIST";
    /// <summary>
    /// Server paths of the language-text and main bundles; with ".txt" appended they name the
    /// version file the player asks for first, whose first line (3 in the proxy test) becomes the
    /// cache version.
    /// </summary>
    const string LangText = "/MOZ/tool/proj/bundle_s/android/LanguageText/proj_LangText.a3d";
    const string MainBundle = "/MOZ/tool/proj/bundle_s/android/MainBundle/proj.a3d";

    /// <summary>
    /// Each test has its own server and URL; Dispose shuts it down.
    /// </summary>
    readonly BundleServer server = new BundleServer();
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Kept in a field because removal needs the same delegate instance; without it the handler
    /// would keep writing into this test's log after Dispose.
    /// </summary>
    readonly Application.LogCallback logged;
    readonly RenderPlayer player;

    public LoadingTests()
    {
        // Only the message text is recorded, so assertions match substrings of messages and never
        // stack traces.
        logged = (text, stack, type) => log.WriteLine(text);
        Application.logMessageReceived += logged;
        // A project that an earlier test ran leaves its flags behind; a fresh player has none started.
        kGlobals.sceneStarted = kGlobals.fullScreen = false;
        // The player under test; TextWriter.Null discards whatever CreateFirstScene writes to the
        // writer it is given.
        player = Program.CreateFirstScene(TextWriter.Null);
    }

    public override void Dispose()
    {
        // Unhooked first, so nothing logged during the rest of teardown lands in this test's
        // writer.
        Application.logMessageReceived -= logged;
        server.Dispose();
        // PlayerPrefs outlive a test, so the offline list and these three keys are deleted to keep
        // one test's stored settings out of the next.
        foreach (string key in new[] { OfflineList, "RENDERPLAYER_PS", "RENDERPLAYER_PU", "RENDERPLAYER_PP" })
        {
            PlayerPrefs.DeleteKey(key);
        }
        // Bundles cached here by LoadFromCacheOrDownload or by a load would otherwise change the
        // IsVersionCached and offline-list results of later tests.
        Caching.ClearCache();
        base.Dispose();
    }

    /// <summary>
    /// Project folder on the server; from it the tests expect bundle id "proj", main category "MOZ"
    /// and sub category "tool".
    /// </summary>
    string Project => server.Url + "/MOZ/tool/proj";

    void Open(string json)
    {
        // Runs one frame on the new player before the open message reaches it.
        Frames(1);
        player.externalCommunication.OnReceiveJsonMsgFromTelriLia(json);
    }

    /// <summary>
    /// Requests may carry a query such as "?telrilia_query=q1", so only the part before '?' is
    /// compared with the path.
    /// </summary>
    bool Requested(string path) => FramesUntil(() => server.Requests.Any(r => r.Split('?')[0] == path));

    bool FailedDisplayShown() => FramesUntil(() => player.bundleLoadFailedDisplay.gameObject.activeSelf);

    [Theory]
    [InlineData(true, LangText + ".txt")]
    [InlineData(false, MainBundle + ".txt")]
    public void OpeningAProjectDownloadsItsDbinitThenItsLanguageTextOrWithoutDbinitItsMainBundle(bool hasDbinit, string next)
    {
        // Without this file the server has nothing at the dbinit path; the player then asks for
        // the main bundle's version file next instead of the language text's, and
        // IsExternalDataMode reports false.
        if (hasDbinit) server.Add("/MOZ/tool/proj/dbinit.txt", "{\"settings\":{}}");

        Open("{\"bundleUrl\":\"" + Project + "\",\"telrilia_query\":\"q1\"}");

        Assert.True(Requested(next));
        // The dbinit is the first request whether or not it exists, and the open message's
        // telrilia_query value travels with it as a query parameter.
        Assert.Equal("/MOZ/tool/proj/dbinit.txt?telrilia_query=q1", server.Requests[0]);
        Assert.Equal(hasDbinit, player.IsExternalDataMode());
        Assert.Equal("proj", player.GetCurrentBundleId());
        Assert.Equal("MOZ", player.GetCurrent3DMainCategory());
        Assert.Equal("tool", player.GetCurrent3DSubCategory());
    }

    [Theory]
    [InlineData("/")]
    [InlineData("/start.html")]
    public void TheBundleUrlIsCutToTheProjectFolder(string ending)
    {
        // Both a trailing "/" and a page name such as "/start.html" are cut, so the dbinit is
        // still asked for at /MOZ/tool/proj/dbinit.txt.
        Open("{\"bundleUrl\":\"" + Project + ending + "\"}");

        Assert.True(Requested("/MOZ/tool/proj/dbinit.txt"));
        Assert.Equal("proj", player.GetCurrentBundleId());
    }

    [Theory]
    [InlineData(true, "/proj/bundle_s/android/MainBundle/proj.a3d")]
    [InlineData(false, "/proj/android/MainBundle/proj.a3d")]
    public void AProjectFolderOnDiskHasItsBundlesInBundle_sOnlyWhenThatFolderIsThere(bool hasBundle_s, string mainBundle)
    {
        // A unique temp folder ending in "proj", so parallel or repeated runs never share a
        // project folder.
        string folder = Path.Combine(Path.GetTempPath(), "player-project-" + Guid.NewGuid().ToString("N"), "proj");
        Directory.CreateDirectory(hasBundle_s ? Path.Combine(folder, "bundle_s") : folder);
        // With debug messages on, the player logs the "urlTmp(MainBundle): " line that the
        // assertion below searches for.
        player.debugMessages = true;
        try
        {
            Open("{\"bundleUrl\":\"" + new Uri(folder).AbsoluteUri + "\"}");

            // The test waits for the quit request, by which time the main bundle URL has been
            // logged.
            Assert.True(FramesUntil(() => EngineLoop.QuitRequested));
            // The expected URL is the folder's parent followed by /proj/bundle_s/android/... when
            // bundle_s exists, or /proj/android/... without it.
            Assert.Contains("urlTmp(MainBundle): " + new Uri(folder).AbsoluteUri.Replace("/proj", "") + mainBundle, log.ToString());
        }
        finally
        {
            // Deletes the GUID parent folder, not only "proj", so the temp directory is left as it
            // was.
            Directory.Delete(Path.GetDirectoryName(folder), true);
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AProjectFolderOpensStartsAndCarriesOutTheApplicationsRequestsAndQuit(bool hasDbinit)
    {
        var sent = new StringWriter();
        // Records every JSON message the player sends out, so OnReady and OnUnityExit can be
        // looked for.
        player.externalCommunication.onJsonMsgToTelriLia += json => sent.WriteLine(json);
        RunningProject.Write(hasDbinit);

        Open("{\"bundleUrl\":\"" + RunningProject.Url + "\"}");

        Assert.True(FramesUntil(() => kGlobals.sceneStarted));
        Assert.Equal(hasDbinit, player.IsExternalDataMode());
        Assert.Contains("\"OnReady\"", sent.ToString());
        // An application request after start; two frames later the player has switched
        // kGlobals.fullScreen on.
        player.externalCommunication.OnReceiveJsonMsgFromTelriLia("{\"OnRequestForFullScreen\":{\"fullScreen\":1}}");
        Frames(2);
        Assert.True(kGlobals.fullScreen);
        // Asserted with no frame in between: the OnUnityExit message is sent during the Quit call
        // itself.
        Application.Quit();
        Assert.Contains("{\"OnUnityExit\":{}}", sent.ToString());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AProjectWhoseDbinitListsNoLanguagesEndsItsLoadingInAnErrorThatNamesTheMissingKey(bool hasDbinit)
    {
        // The dbinit has settings and controls but no language list, the key whose absence the
        // error message must name.
        RunningProject.Write(hasDbinit, "{\"id\":\"proj\",\"settings\":{},\"controls\":{}}");

        Open("{\"bundleUrl\":\"" + RunningProject.Url + "\"}");

        // k.dataSource may not exist yet; Unity's object-to-bool test keeps GetLoadingState from
        // being called on it before then.
        Assert.True(FramesUntil(() => k.dataSource && k.dataSource.GetLoadingState() == DataLoadingState.Error, 2000));
        Assert.Contains(kLogMessages.ERR_DATA_MISSINGKEY_DBINIT, log.ToString());
    }

    [Fact]
    public void ADownloadThatTheCdnLacksIsFetchedFromTheOrigin()
    {
        using var cdn = new BundleServer();
        server.Add("/MOZ/tool/proj/dbinit.txt", "{\"settings\":{}}");

        // cdnUrl points at an empty second server and globals.baseUrl at the one holding the
        // dbinit; the dbinit request reaching both shows the CDN miss falling back to the origin.
        Open("{\"bundleUrl\":\"" + Project + "\",\"cdnUrl\":\"" + cdn.Url + "/\",\"globals\":{\"baseUrl\":\"" + server.Url + "\"}}");

        Assert.True(Requested(LangText + ".txt"));
        Assert.Contains("/MOZ/tool/proj/dbinit.txt", cdn.Requests);
        Assert.Contains("/MOZ/tool/proj/dbinit.txt", server.Requests);
        Assert.True(player.IsExternalDataMode());
    }

    [Fact]
    public void ClearingTheSceneDropsTheDownloadsButTheReadOnlyOnes()
    {
        Frames(1);
        // Asking again for the same URL returns the same download (asserted below), so downloads
        // are keyed by URL.
        DownloadStruct project = RenderPlayer.downloadManager.CreateDownload(server.Url + "/a.txt");
        DownloadStruct kept = RenderPlayer.downloadManager.CreateDownload(server.Url + "/b.txt");
        kept.SetReadOnly(true);
        Assert.Same(project, RenderPlayer.downloadManager.CreateDownload(server.Url + "/a.txt"));

        player.ClearRunningScene();

        // After the scene is cleared only the read-only download is left.
        Assert.Equal(new[] { kept }, RenderPlayer.downloadManager.downloads);
    }

    [Fact]
    public void ThroughAProxyABundleIsKeptInTheCacheUnderTheVersionOfItsVersionFile()
    {
        server.Add("/MOZ/tool/proj/dbinit.txt", "{\"settings\":{}}");
        // Version file "3\n77" and a three-byte bundle: the load still ends on the failed display,
        // yet the bundle sits in the cache under version 3 and not under 2.
        server.Add(LangText + ".txt", "3\n77");
        server.Add(LangText, new byte[] { 1, 2, 3 });
        Frames(1);
        player.SetRenderPlayerProxySettings("{\"server\":\"" + server.Url + "\"}");

        Open("{\"bundleUrl\":\"" + Project + "\"}");

        Assert.True(FailedDisplayShown());
        Assert.True(Caching.IsVersionCached("proj_LangText.a3d", 3));
        Assert.False(Caching.IsVersionCached("proj_LangText.a3d", 2));
        // The download directory stays empty: through the proxy the bundle went to the cache
        // rather than to a file there.
        Assert.Empty(Directory.GetFiles(RenderPlayer.downloadManager.GetDownloadDirectory()));
    }

    [Fact]
    public void ThroughAProxyTheOwnServersAreStillAskedOverHttps()
    {
        player.SetRenderPlayerProxySettings("{\"server\":\"" + server.Url + "\"}");

        // An https URL of the player's own server keeps its https scheme even while a proxy is
        // set.
        DownloadStruct download = RenderPlayer.downloadManager.CreateDownload("https://www.galvodex.example/Mobile/api/list.txt");

        Assert.StartsWith("https://www.galvodex.example/", download.url);
    }

    [Fact]
    public void TheOfflineBundleListKeepsAcrossARestartTheBundlesThatAreStillCached()
    {
        server.Add("/proj.a3d", new byte[] { 1 });
        // Caches proj.a3d under version 3 and CRC 77, so after the restart "proj" is still cached
        // while "gone" (version 5) never was.
        WWW cached = WWW.LoadFromCacheOrDownload(server.Url + "/proj.a3d", 3, 77);
        Assert.True(FramesUntil(() => cached.isDone));
        RenderPlayer.offlineBundleManager.AddToOfflineSet("MOZ", "tool", "proj", new RenderPlayerBundleVersionData(3, 77), true);
        RenderPlayer.offlineBundleManager.AddToOfflineSet("MOZ", "tool", "gone", new RenderPlayerBundleVersionData(5, 1), true);

        // Clearing and creating the first scene again acts as a restart that reloads the offline
        // list from PlayerPrefs.
        Clear();
        Program.CreateFirstScene(TextWriter.Null);
        Frames(1);

        RenderPlayerOfflineBundleStruct kept = Assert.Single(RenderPlayer.offlineBundleManager.offlineList);
        Assert.Equal(("proj", "MOZ", "tool", 77u), (kept.bundleID, kept.mainCategory, kept.subCategory, kept.bundleInfo.crc));
        // The stored list is rewritten too, down to the single line for "proj".
        Assert.Single(PlayerPrefs.GetString(OfflineList).Trim().Split('\n'));
    }

    [Fact]
    public void AnUnreadableOfflineBundleListIsDroppedWithTheCache()
    {
        // A line that cannot be read as a bundle entry; one frame later both the key and the Cache
        // folder under persistentDataPath are gone.
        PlayerPrefs.SetString(OfflineList, "not a bundle\n");
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Cache"));

        Frames(1);

        Assert.False(PlayerPrefs.HasKey(OfflineList));
        Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "Cache")));
    }

    [Fact]
    public void AFailedLoadDropsTheProjectAndItsLanguageBundlesFromTheOfflineList()
    {
        // Only the dbinit is served, so loading fails; "proj", "proj_LangText" and
        // "proj_LangNarr_en" are then dropped while "other" stays.
        server.Add("/MOZ/tool/proj/dbinit.txt", "{\"settings\":{}}");
        Frames(1);
        foreach (string id in new[] { "proj", "proj_LangText", "proj_LangNarr_en", "other" })
        {
            RenderPlayer.offlineBundleManager.AddToOfflineSet("MOZ", "tool", id, new RenderPlayerBundleVersionData(1, 1), true);
        }

        Open("{\"bundleUrl\":\"" + Project + "\"}");

        Assert.True(FailedDisplayShown());
        Assert.Equal(new[] { "other" }, RenderPlayer.offlineBundleManager.offlineList.Select(b => b.bundleID));
    }

    [Fact]
    public void TheLoaderFillsWithTheMainBundleDownloadAndThenWithItsInitialisation()
    {
        server.Add(MainBundle, new byte[] { 1, 2, 3 });
        // The server holds the main bundle's response until Release, keeping the loader in its
        // download phase for the checks below.
        server.Hold(MainBundle);
        RenderPlayerLoadingProgress progress = player.GetComponent<RenderPlayerLoadingProgress>();

        Open("{\"bundleUrl\":\"" + Project + "\"}");
        Assert.True(Requested(MainBundle));
        Frames(10);

        GameObject loader = progress.GetLoaderObject();
        UnityEngine.UI.Image bar = loader.GetComponent<RenderPlayerLoadingProgressData>().progressBarImage;
        Assert.True(loader.activeInHierarchy);
        Assert.Equal(RenderPlayerLoadingProgress.START_LOADING, progress.currentStateMessage);
        // While the bundle is held the bar shows only a small fill, between 0.001 and 0.01.
        Assert.InRange(bar.fillAmount, 0.001f, 0.01f);
        Assert.True(progress.progressPortionRenderPlayer > progress.progressPortionMin);

        // Once the bundle arrives the state turns to START_INITIALISING and a frame later the bar
        // has grown past 0.01.
        server.Release();
        Assert.True(FramesUntil(() => progress.currentStateMessage == RenderPlayerLoadingProgress.START_INITIALISING));
        Frames(1);
        Assert.True(bar.fillAmount > 0.01f);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AMissingLanguageTextBundleShowsTheLoadFailedDisplayWithNotFound(bool hasVersionFile)
    {
        server.Add("/MOZ/tool/proj/dbinit.txt", "{\"settings\":{}}");
        // With or without the version file the missing bundle gives errorNotFound with "404 Not
        // Found", and loading is over without the project running.
        if (hasVersionFile) server.Add(LangText + ".txt", "3\n77");

        Open("{\"bundleUrl\":\"" + Project + "\"}");

        Assert.True(FailedDisplayShown());
        Assert.Equal("errorNotFound", player.bundleLoadFailedDisplay.errorId);
        Assert.Equal("404 Not Found", player.bundleLoadFailedDisplay.errorMessage);
        Assert.False(player.loadingInProgress);
        Assert.False(player.IsProjectRun());
    }

    [Theory]
    [InlineData("403 Forbidden", "errorForbidden")]
    [InlineData("java.io.FileNotFoundException: x", "errorNotFound")]
    [InlineData("407 Proxy Authentication Required", "errorProxyAuthenticationRequired")]
    [InlineData("System.TimeoutException", "errorTimeout")]
    [InlineData("Could not resolve host: x", "errorHostNotFound")]
    [InlineData("", "errorUnknown")]
    public void ADataLoadErrorShowsTheLoadFailedDisplayWithTheErrorThatItsMessageNames(string message, string errorId)
    {
        Frames(1);

        // The message is the array's second element; the error id follows what the message names,
        // and an empty message gives errorUnknown.
        player.OnDataLoadError(new object[] { null, message });

        Assert.True(FailedDisplayShown());
        Assert.Equal(errorId, player.bundleLoadFailedDisplay.errorId);
    }

    [Fact]
    public void AProxyAuthenticationErrorWithAStoredProxyOpensTheProjectAgainInsteadOfShowingIt()
    {
        server.Add("/MOZ/tool/proj/dbinit.txt", "{\"settings\":{}}");
        Open("{\"bundleUrl\":\"" + Project + "\"}");
        // The first load fails; hiding the display lets the later check see whether the error
        // shows it again.
        Assert.True(FailedDisplayShown());
        player.bundleLoadFailedDisplay.gameObject.SetActive(false);
        // A stored proxy with credentials is what makes a 407 error open the project again instead
        // of showing the display.
        player.SetRenderPlayerProxySettings("{\"server\":\"" + server.Url + "\",\"username\":\"u\",\"password\":\"p\"}");
        // The number of dbinit requests so far; a higher count later shows that the project was
        // opened again.
        int opened = server.Requests.Count(r => r.EndsWith("/dbinit.txt"));

        player.OnDataLoadError(new object[] { null, "407 Proxy Authentication Required" });

        Assert.False(player.bundleLoadFailedDisplay.gameObject.activeSelf);
        Assert.True(FramesUntil(() => server.Requests.Count(r => r.EndsWith("/dbinit.txt")) > opened));
    }

    [Fact]
    public void AProxyAuthenticationErrorThatComesBackAfterOpeningAgainWithTheStoredProxyIsShown()
    {
        server.Add("/MOZ/tool/proj/dbinit.txt", "{\"settings\":{}}");
        Open("{\"bundleUrl\":\"" + Project + "\"}");
        Assert.True(FailedDisplayShown());
        player.bundleLoadFailedDisplay.gameObject.SetActive(false);
        player.SetRenderPlayerProxySettings("{\"server\":\"" + server.Url + "\",\"username\":\"u\",\"password\":\"p\"}");
        int opened = server.Requests.Count(r => r.EndsWith("/dbinit.txt"));
        player.OnDataLoadError(new object[] { null, "407 Proxy Authentication Required" });
        Assert.True(FramesUntil(() => server.Requests.Count(r => r.EndsWith("/dbinit.txt")) > opened));
        // The reopened load fails as well and shows the display, which is hidden again before the
        // second 407.
        Assert.True(FailedDisplayShown());
        player.bundleLoadFailedDisplay.gameObject.SetActive(false);

        // The stored proxy did not help: the error is shown instead of opening the project again and again.
        player.OnDataLoadError(new object[] { null, "407 Proxy Authentication Required" });

        Assert.True(player.bundleLoadFailedDisplay.gameObject.activeSelf);
        Assert.Equal("errorProxyAuthenticationRequired", player.bundleLoadFailedDisplay.errorId);
    }

    [Theory]
    [InlineData("{}")]
    [InlineData("{\"bundleUrl\":\"\"}")]
    public void AnOpenWithoutAUsableBundleUrlShowsAnUnknownError(string json)
    {
        Frames(1);

        // Called directly with a message lacking bundleUrl or with an empty one; the result is
        // errorUnknown and loading is not left in progress.
        player.RunAsValdatroApp(json);

        Assert.True(FailedDisplayShown());
        Assert.Equal("errorUnknown", player.bundleLoadFailedDisplay.errorId);
        Assert.False(player.loadingInProgress);
    }
}
