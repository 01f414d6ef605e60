using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start. In the engine the player starts from its first scene, whose RENDERPLAYER_MANAGER object
/// holds the player's components; scenes are not written here, so this program creates that object with
/// the project's own classes, sets what the scene sets on them, and runs the engine stand-in's frame loop.
/// It also stands in for the application that embeds the player: each JSON message it is given (as
/// arguments, else one a line on standard input) is handed to the player's external communication, and
/// each message that the player sends back is printed as a line "&lt;&lt; {json}". When the input ends and the
/// player has had PLAYER_SETTLE_FRAMES frames to carry it out, the application closes the player.
/// Settings (environment): PLAYER_MODE (a RenderPlayerMode name, default TelriLia_Windows),
/// PLAYER_BUNDLE_BASE_URL (where project bundles are served, default file://PlayerData/bundles/),
/// PLAYER_SETTLE_FRAMES (default 300), and the engine stand-in's PLAYER_*_PATH folders: PLAYER_DATA_PATH
/// defaults to the PlayerData folder beside this program, which holds the player's service settings
/// (service.json, the scene's serviceJson), its language files (languages/ID/service.json) and its Resources,
/// and the other folders default to within it. In the mobile app's modes the screen is a phone's.
/// </summary>
public static class Program
{
    public const float FrameTime = 1f / 60f;

    public static int Main(string[] args)
    {
        var incoming = new BlockingCollection<string>();
        if (args.Length > 0)
        {
            foreach (string arg in args) incoming.Add(arg);
            incoming.CompleteAdding();
        }
        else
        {
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0) incoming.Add(line);
                }
                incoming.CompleteAdding();
            }) { IsBackground = true }.Start();
        }

        string dataPath = Setting("PLAYER_DATA_PATH", Path.Combine(AppContext.BaseDirectory, "PlayerData"));
        Environment.SetEnvironmentVariable("PLAYER_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("PLAYER_RESOURCES_PATH", Setting("PLAYER_RESOURCES_PATH", Path.Combine(dataPath, "Resources")));
        Environment.SetEnvironmentVariable("PLAYER_STREAMING_ASSETS_PATH", Setting("PLAYER_STREAMING_ASSETS_PATH", Path.Combine(dataPath, "StreamingAssets")));
        Environment.SetEnvironmentVariable("PLAYER_PERSISTENT_DATA_PATH", Setting("PLAYER_PERSISTENT_DATA_PATH", Path.Combine(dataPath, "persistent")));
        RenderPlayer player = CreateFirstScene(Console.Out);
        // The mobile app's modes run on a phone held upright.
        if (player.playerMode == RenderPlayerMode.GalvoDex_Android || player.playerMode == RenderPlayerMode.GalvoDex_Android_Chinese || player.playerMode == RenderPlayerMode.GalvoDex_Ios)
        {
            (Screen.width, Screen.height, Screen.dpi) = (1080, 1920, 440f);
        }
        // Loading the first scene again (kScenes reloads the active one) builds it anew; another scene
        // (BlankAssetScene) is empty.
        SceneManager.sceneLoaded += (scene, mode) => { if (scene.buildIndex == 0) player = CreateFirstScene(Console.Out); };
        Run(() => player, incoming, SettingInt("PLAYER_SETTLE_FRAMES", 300));
        return 0;
    }

    /// <summary>
    /// The first scene: the RENDERPLAYER_MANAGER object with the player's components, woken together
    /// as a scene is, after all of them are there.
    /// </summary>
    public static RenderPlayer CreateFirstScene(TextWriter sentBack)
    {
        var manager = new GameObject(kConstants.RENDERPLAYER_UNIQUE_NAME);
        manager.SetActive(false);
        manager.AddComponent<Camera>().enabled = false;
        RenderPlayerDevGUI devGUI = manager.AddComponent<RenderPlayerDevGUI>();
        manager.AddComponent<kDownloadManager>();
        manager.AddComponent<RenderPlayerOfflineBundleManager>();
        manager.AddComponent<RenderPlayerLoadingProgress>();
        manager.AddComponent<RenderPlayerAssetBundleLoader>();
        var externalCommunication = manager.AddComponent<RenderPlayerExternalCommunication>();
        var bundleLoadFailed = new GameObject("RenderPlayerBundleLoadFailed");
        bundleLoadFailed.transform.SetParent(manager.transform);
        bundleLoadFailed.SetActive(false);
        var commonUpdateDialog = new GameObject("RenderPlayerUpdateAvailable");
        commonUpdateDialog.transform.SetParent(manager.transform);
        commonUpdateDialog.SetActive(false);
        var criticalUpdateDialog = new GameObject("RenderPlayerCriticalUpdateAvailable");
        criticalUpdateDialog.transform.SetParent(manager.transform);
        criticalUpdateDialog.SetActive(false);
        RenderPlayerSelfUpdater selfUpdater = manager.AddComponent<RenderPlayerSelfUpdater>();
        manager.AddComponent<RenderPlayerMonitorSelector>();
        manager.AddComponent<RenderPlayerProjectFilter>();
        RenderPlayer player = manager.AddComponent<RenderPlayer>();

        string bundleBaseUrl = Setting("PLAYER_BUNDLE_BASE_URL", new Uri(Path.GetFullPath(Path.Combine(Application.dataPath, "bundles")) + "/").AbsoluteUri);
        devGUI.developmentBundleBaseUrlReleaseMode = bundleBaseUrl;
        devGUI.developmentBundleBaseUrlTestMode = bundleBaseUrl;
        player.playerMode = (RenderPlayerMode)Enum.Parse(typeof(RenderPlayerMode), Setting("PLAYER_MODE", RenderPlayerMode.TelriLia_Windows.ToString()));
        player.serviceJson = new TextAsset(File.ReadAllText(Path.Combine(Application.dataPath, "service.json")));
        player.internalDataService = manager.AddComponent<InternalData>();
        player.internalDataService.internalFiles.service = player.serviceJson;
        player.internalDataService.internalFiles.languages = Array.ConvertAll(Directory.GetDirectories(Path.Combine(Application.dataPath, "languages")),
            folder => new InternalFileLanguageStruct { id = Path.GetFileName(folder), service = new TextAsset(File.ReadAllText(Path.Combine(folder, "service.json"))) });
        player.keepTheseObjects = new GameObject[] { manager };
        // The player outlives the scene loads of its own code (the load-failed display's BlankAssetScene).
        UnityEngine.Object.DontDestroyOnLoad(manager);
        player.externalCommunication = externalCommunication;
        player.bundleLoadFailedDisplay = bundleLoadFailed.AddComponent<RenderPlayerBundleLoadFailed>();
        player.selfUpdater = selfUpdater;
        selfUpdater.commonUpdateDialog = commonUpdateDialog.AddComponent<RenderPlayerUpdateAvailable>();
        selfUpdater.criticalUpdateDialog = criticalUpdateDialog.AddComponent<RenderPlayerCriticalUpdateAvailable>();
        externalCommunication.onJsonMsgToTelriLia += json => sentBack.WriteLine("<< " + json);

        manager.SetActive(true);
        return player;
    }

    /// <summary>
    /// Runs frames, handing each incoming message to the player as it arrives, until the player quits
    /// or the input has ended and settleFrames more frames have run; then the player is closed.
    /// </summary>
    public static void Run(Func<RenderPlayer> player, BlockingCollection<string> incoming, int settleFrames)
    {
        int framesSinceInput = 0;
        while (!EngineLoop.QuitRequested)
        {
            string message;
            while (incoming.TryTake(out message))
            {
                player().externalCommunication.OnReceiveJsonMsgFromTelriLia(message);
                framesSinceInput = 0;
            }
            EngineLoop.RunFrame(FrameTime);
            if (incoming.IsCompleted && ++framesSinceInput >= settleFrames)
            {
                Application.Quit();
            }
            Thread.Sleep(1);
        }
    }

    static string Setting(string name, string fallback)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    static int SettingInt(string name, int fallback)
    {
        int value;
        return int.TryParse(Environment.GetEnvironmentVariable(name), out value) ? value : fallback;
    }
}
