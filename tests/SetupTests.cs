/*
 * Tests player setup in a running world: most tests build the first scene with
 * Program.CreateFirstScene, advance frames and then read PlayerPrefs, Screen, the collected log or
 * the update dialog. The constructor hooks the log and deletes the three screen keys. Dispose
 * unhooks the log, restores the screen captured at construction, clears the fields of k and
 * kService that ScreenOfTheService fills, and deletes the keys again, so each test starts from the
 * same state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Setup, resolution and monitor settings, self update and process management: the resolution that a
/// stand-alone player keeps for its next opening, the fullscreen setting that the monitor selector
/// clears, kScreen's resolution for the performance level when the device turns, the self updater that
/// a load failure starts, and the check for the embedding application as the parent process.
/// </summary>
public class SetupTests : PlayerWorld
{
    /// <summary>
    /// PlayerPrefs keys under which the player saves fullscreen mode and resolution.
    /// </summary>
    const string Fullscreen = "Screenmanager Is Fullscreen mode";
    const string Width = "Screenmanager Resolution Width";
    const string Height = "Screenmanager Resolution Height";
    /// <summary>
    /// Served by BundleServer; the update test asserts that this exact path was requested.
    /// </summary>
    const string VersionFile = "/elnono3D/service_ng/install/update/version.txt";

    /// <summary>
    /// Read once, when the field is initialised and before any test runs, so Dispose can undo the
    /// resolution and portrait turn set by the rotation test.
    /// </summary>
    readonly (int width, int height, ScreenOrientation orientation) screenBefore = (Screen.width, Screen.height, Screen.orientation);
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Kept in a field so Dispose removes this same delegate; unsubscribing a freshly written
    /// lambda would not match it.
    /// </summary>
    readonly Application.LogCallback logged;

    public SetupTests()
    {
        logged = (text, stack, type) => log.WriteLine(text);
        Application.logMessageReceived += logged;
        // Without this, a key left by an earlier test could pass for one the player wrote; the
        // HasKey assertions depend on it.
        foreach (string key in new[] { Fullscreen, Width, Height }) PlayerPrefs.DeleteKey(key);
    }

    public override void Dispose()
    {
        Application.logMessageReceived -= logged;
        Screen.SetResolution(screenBefore.width, screenBefore.height, true);
        Screen.orientation = screenBefore.orientation;
        // Cleared so the next test's player or ScreenOfTheService never finds components from a
        // destroyed scene.
        k.service = null; k.data = null; k.pageManager = null; k.testMode = null; k.events = null; k.performance = null; k.screen = null;
        kService.toolBar = null; kService.controlBar = null; kService.cameraManager = null;
        foreach (string key in new[] { Fullscreen, Width, Height }) PlayerPrefs.DeleteKey(key);
        base.Dispose();
    }

    /// <summary>
    /// kScreen on the service's System object with the performance level, and the service parts that it
    /// reads set in the registry (asleep: their own Awake would load a project).
    /// </summary>
    static kScreen ScreenOfTheService(PerformanceLevel level)
    {
        var service = new GameObject("Service");
        var asleep = new GameObject("Parts");
        // The parts are added to an inactive object that is never activated, so they exist for
        // kScreen to read but never run Awake.
        asleep.SetActive(false);
        asleep.transform.SetParent(service.transform);
        k.service = asleep.AddComponent<kService>();
        k.data = asleep.AddComponent<kData>();
        k.pageManager = asleep.AddComponent<kPageManager>();
        k.testMode = asleep.AddComponent<kTestMode>();
        kService.toolBar = asleep.AddComponent<kToolBar>();
        kService.controlBar = asleep.AddComponent<kControlBar>();
        kService.cameraManager = asleep.AddComponent<kCameraManager>();
        var system = new GameObject("System");
        // Kept inactive until kPerformance.level is set, so kScreen's Awake, which Unity runs on
        // activation, already sees the level.
        system.SetActive(false);
        system.transform.SetParent(service.transform);
        k.events = system.AddComponent<kEvents>();
        k.performance = system.AddComponent<kPerformance>();
        k.performance.level = level;
        k.screen = system.AddComponent<kScreen>();
        system.SetActive(true);
        return k.screen;
    }

    /// <summary>
    /// Only GalvoDex with force saves 980×610; the other two cases read 0×0, because GetInt returns
    /// 0 for a missing key.
    /// </summary>
    [Theory]
    [InlineData(RenderPlayerMode.GalvoDex_Windows, true, 980, 610)]
    [InlineData(RenderPlayerMode.GalvoDex_Windows, false, 0, 0)]
    [InlineData(RenderPlayerMode.TelriLia_Windows, true, 0, 0)]
    public void ClosingAStandAlonePlayerKeepsItsOpeningResolutionForTheNextStartWhenForced(RenderPlayerMode mode, bool force, int width, int height)
    {
        RenderPlayer player = Program.CreateFirstScene(TextWriter.Null);
        player.playerMode = mode;
        player.forceGalvoDexStandAloneOpenResolution = force;
        Frames(2);

        Application.Quit();

        Assert.Equal((width, height), (PlayerPrefs.GetInt(Width), PlayerPrefs.GetInt(Height)));
        // GetInt also returns 0 for a missing key, so HasKey shows that 0 was actually written.
        Assert.Equal((true, 0), (PlayerPrefs.HasKey(Fullscreen), PlayerPrefs.GetInt(Fullscreen)));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LosingTheFocusOrClosingClearsTheSavedFullscreenMode(bool close)
    {
        RenderPlayer player = Program.CreateFirstScene(TextWriter.Null);
        Frames(1);
        // Set after the first frame, so a 0 afterwards can only come from the focus loss or the
        // quit.
        PlayerPrefs.SetInt(Fullscreen, 1);

        // SendMessage calls OnApplicationFocus(false) on every component of the player object.
        if (close) Application.Quit(); else player.gameObject.SendMessage("OnApplicationFocus", false);

        Assert.Equal(0, PlayerPrefs.GetInt(Fullscreen));
        Assert.True(PlayerPrefs.HasKey(Fullscreen));
    }

    [Fact]
    public void TheScreenReportsABigScreenOnceTheMonitorSelectorHasFoundOne()
    {
        RenderPlayer player = Program.CreateFirstScene(TextWriter.Null);
        RenderPlayerMonitorSelector selector = player.GetComponent<RenderPlayerMonitorSelector>();
        kScreen screen = ScreenOfTheService(PerformanceLevel.High);
        Frames(1);
        Assert.False(screen.HasBigScreen());

        selector.FoundBigScreen();

        Assert.True(screen.HasBigScreen());
    }

    /// <summary>
    /// Medium: 2560×1600 turned to portrait becomes 1600×2560, halved to 800×1280 and reported as
    /// divided. High keeps the full 1600×2560 and is not divided. Auto stays 1920×1080 yet reports
    /// divided.
    /// </summary>
    [Theory]
    [InlineData(PerformanceLevel.Medium, 2560, 1600, 800, 1280, true)]
    [InlineData(PerformanceLevel.High, 2560, 1600, 1600, 2560, false)]
    [InlineData(PerformanceLevel.Auto, 1920, 1080, 1920, 1080, true)]
    public void TurningTheDeviceSetsTheTurnedResolutionDividedForThePerformanceLevel(PerformanceLevel level, int width, int height, int newWidth, int newHeight, bool divided)
    {
        // The landscape size is set before kScreen exists, and three frames confirm kScreen leaves
        // it unchanged.
        Screen.SetResolution(width, height, true);
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        kScreen screen = ScreenOfTheService(level);
        Frames(3);
        Assert.Equal((width, height), (Screen.width, Screen.height));

        Screen.orientation = ScreenOrientation.Portrait;
        Frames(8);

        Assert.Equal((newWidth, newHeight), (Screen.width, Screen.height));
        Assert.Equal(divided, screen.IsResolutionDivisorChanged());
    }

    /// <summary>
    /// Build 100 against latest 200 offers the dialog, or loads UpdateScene_Mobile when critical;
    /// latest 100 offers nothing.
    /// </summary>
    [Theory]
    [InlineData(200, false, "update")]
    [InlineData(200, true, "critical")]
    [InlineData(100, false, "none")]
    public void ALoadFailureLooksForAnUpdateOnTheServerAndOffersANewerOne(int latestVersion, bool critical, string offered)
    {
        using var server = new BundleServer();
        server.Add("/MOZ/tool/proj/dbinit.txt", "{\"settings\":{}}");
        // critical.ToString() gives "True", so it is lowercased to form a JSON boolean.
        server.Add(VersionFile, "{\"GalvoDex\":{\"Android\":{\"latest_version\":" + latestVersion + ",\"critical\":" + critical.ToString().ToLower() + ",\"updater_url\":\"" + server.Url + "/get\"}}}");
        RenderPlayer player = Program.CreateFirstScene(TextWriter.Null);
        player.buildNumber = "100";
        GameObject dialog = player.selfUpdater.commonUpdateDialog.gameObject;
        Frames(1);

        player.externalCommunication.OnReceiveJsonMsgFromTelriLia("{\"bundleUrl\":\"" + server.Url + "/MOZ/tool/proj\",\"globals\":{\"baseUrl\":\"" + server.Url + "\"}}");

        // Waits for whichever of the three outcomes appears, so each case finishes on its own
        // signal.
        Assert.True(FramesUntil(() => dialog.activeSelf || log.ToString().Contains("UpdateScene_Mobile") || log.ToString().Contains("No update available")));
        Assert.Contains(VersionFile, server.Requests);
        Assert.Equal(offered == "update", dialog.activeSelf);
        Assert.Equal(offered == "critical", log.ToString().Contains("LoadScene(UpdateScene_Mobile)"));
        Assert.Equal(offered != "none", player.selfUpdater.hasUpdate);
        if (offered != "none") Assert.Equal(server.Url + "/get", RenderPlayerSelfUpdater.updaterURL);
    }

    [Fact]
    public void OnlyAProcessStartedByTelriLiaHasTelriLiaAsItsParent()
    {
        string folder = Path.Combine(Path.GetTempPath(), "player-process-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string telriLiaFile = Path.Combine(folder, "telriLia");
        // A copy of /bin/sh named telriLia makes the parent's process name telriLia.
        File.Copy("/bin/sh", telriLiaFile);
        var start = new ProcessStartInfo(telriLiaFile) { RedirectStandardOutput = true };
        start.ArgumentList.Add("-c");
        // The shell starts sleep in the background, prints its id ($!), then waits, so it stays
        // the parent until the child ends.
        start.ArgumentList.Add("sleep 10 & echo $!; wait");
        using Process telriLia = Process.Start(start);
        using Process child = Process.GetProcessById(int.Parse(telriLia.StandardOutput.ReadLine()));
        try
        {
            var processManagement = new GameObject("processManagement").AddComponent<RenderPlayerProcessManagement>();

            Assert.True(processManagement.IsParentProcessTelrilia(child));
            // The test process was not started by telriLia, and null is also expected to give
            // false.
            Assert.False(processManagement.IsParentProcessTelrilia(Process.GetCurrentProcess()));
            Assert.False(processManagement.IsParentProcessTelrilia(null));
        }
        finally
        {
            // Killing the child lets wait return, so the shell exits before its folder is deleted.
            child.Kill();
            telriLia.WaitForExit();
            Directory.Delete(folder, true);
        }
    }
}
