using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start. In the engine the player starts from its first scene, whose RENDERPLAYER_MANAGER object
/// holds the player's components; scenes are not written here, so this program creates that object with
/// the project's own classes, sets what the scene sets on them (the player's UI prefab, the GUI hierarchy, among
/// them), and runs the engine stand-in's frame loop.
/// It also stands in for the application that embeds the player: each JSON message it is given (as
/// arguments, else one a line on standard input) is handed to the player's external communication, and
/// each message that the player sends back is printed as a line "&lt;&lt; {json}". It stands in for the engine's
/// window too: a line that does not start with '{' is the user's input (see TakeInput). When the input ends and the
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
        player.uiPrefab = CreateUIPrefab();
        externalCommunication.onJsonMsgToTelriLia += json => sentBack.WriteLine("<< " + json);

        manager.SetActive(true);
        return player;
    }

    /// <summary>Image ids that the layout and its windows, bars and pages read sizes from or show.</summary>
    static readonly string[] ImageIds = (
        "GUI Button|GUI Control Bar Flexible Space Without Line|GUI Control Bar Flexible Space|GUI Control Bar Logo" +
        "|GUI Control Bar Scroll Space Left|GUI Control Bar Scroll Space Right|GUI Control Bar Shadow Left" +
        "|GUI Control Bar Shadow Right|GUI Control Button Expand|GUI Control Button|GUI Draw Close|GUI Draw Color" +
        "|GUI Draw Delete|GUI Draw Line Width 25|GUI Draw Line Width Panel 100|GUI Draw Line Width Panel 15" +
        "|GUI Draw Line Width Panel 25|GUI Draw Line Width Panel 50|GUI Draw Line Width Panel 75" +
        "|GUI Draw Palette Color|GUI Draw Pencil|GUI Draw Redo|GUI Draw Screenshot|GUI Draw Separator|GUI Draw Undo" +
        "|GUI Help Link|GUI Help Separator|GUI Hint|GUI Horizontal ScrollBar|GUI Input Field|GUI Menu Button" +
        "|GUI Panel Window Submenu Icon|GUI Popup Menu Icon TextModeCommon|GUI Popup Menu Icon Zoom" +
        "|GUI Popup Menu Separator|GUI Popup Menu Submenu Icon|GUI Quiz Game Button Separator|GUI Quiz Game Letter" +
        "|GUI Quiz Game Letter Correct|GUI Quiz Game Letter Wrong|GUI Quiz Game Score Icon All|GUI Quiz Game Score Icon Correct" +
        "|GUI Quiz Game Score Icon Wrong|GUI Quiz State Button Correct|GUI Quiz State Button Next|GUI Quiz State Button Restart" +
        "|GUI Quiz State Button Separator|GUI Quiz State Button Waiting|GUI Quiz State Button Wrong|GUI Related Image|GUI Related Separator" +
        "|GUI Related Type 3D|GUI Related Type Background|GUI Related Type Clip|GUI Related Type Image" +
        "|GUI Related Type Microcurriculum|GUI Related Type Sound|GUI Related Type Tool|GUI Related Type Video" +
        "|GUI Settings Group Separator|GUI Settings Toggle Icon|GUI Submenu Body|GUI Submenu Bottom" +
        "|GUI Submenu Icon Default Narrated|GUI Submenu Icon Default|GUI Submenu Top|GUI Thumbnail|GUI Title Icon" +
        "|GUI Tool Bar Button Back|GUI Tool Bar Button Forward|GUI Tool Bar Shadow|GUI Tool Bar Slider Thumb" +
        "|GUI Tool Bar Slider|GUI Tool Bar|GUI Tool Button" +
        "|GUI Vertical ScrollBar Thumb|GUI Vertical ScrollBar|GUI Window Body Bottom|GUI Window Body" +
        "|GUI Window Button Highlight|GUI Window Close Button|GUI Window Footer|GUI Window Footer Quiz|GUI Window Header" +
        "|GUI Window Panel Top|GUI Window Popup Menu Body|GUI Window Popup Menu Bottom" +
        "|GUI Window Popup Menu Top|GUI Window Shade Bottom Rounded|GUI Window Shade Bottom" +
        "|GUI Window Shade Top Rounded|GUI Window Shade Top|GUI Window Page Dark Body|GUI Window Page Dark Footer" +
        "|GUI Window Page Dark Header|GUI Window Page Light Body|GUI Window Page Light Footer|GUI Window Page Light Header" +
        "|GUI Draw Line Width 15|GUI Draw Line Width 50|GUI Draw Line Width 75|GUI Draw Line Width 100" +
        "|GUI Player Button Play|GUI Player Button Pause|GUI Player Button Download|GUI Settings Toggle Icon Narrated" +
        "|GUI Submenu Icon TextModeCommon Left|GUI Submenu Icon TextModeCommon Right|GUI Submenu Icon TextModeExtra Left" +
        "|GUI Submenu Icon TextModeExtra Right|GUI Text Game Help Button Enabled|GUI Text Game Help Button Disabled" +
        "|GUI Text Game Window Button Compact|GUI Text Game Window Button Full|GUI Text Game Button Separator" +
        "|Text2D Bg Grey|Text2D Bg Colored|Text2D Bg Selected Normal|Text2D Bg Selected Wrong|Text2D Hint|Text2D Link" +
        "|Virtual Joystick Background|Virtual Joystick Stick|GUI Map Border|GUI Map Pointer|GUI Map Zoom Slider" +
        "|GUI Map Zoom Slider Thumb|GUI Table Background|GUI Table Grid|GUI Table Strong Grid|GUI Chem Game Brush" +
        "|GUI Chem Game Brush Color|GUI Window Exercise Export Button Generate|GUI Window Exercise Export Item" +
        "|GUI Window Exercise Export Submenu Icon|Icon flag_hu").Split('|');

    /// <summary>
    /// The ids of the tool buttons (GUI Tool Button Icon id) and popup menu items (GUI Popup Menu Icon id) that the
    /// code knows: kConstants' TB_ID_ and PMI_ID_ ids, which kControl's OnToolButton…Click and OnPopupMenuItem…Click
    /// handle, and Zoom and Reset, which kEvents' comments name.
    /// </summary>
    static readonly string[] ToolButtonIds = "DragDrop|Help|Info|Menu3D|Music|Panning|Related|Rotating|Screenshot|Settings|Texts|Volume|WebMenu|Zoom".Split('|');
    static readonly string[] PopupMenuItemIds = "Drawing|Help|Info|Languages|Menu3D|Panning|Related|Reset|Rotating|Settings|TextGame|TextMode|TextToSpeech|Texts|Volume".Split('|');

    /// <summary>
    /// Text style ids that the hierarchy's labels ask the skin's font database for (GetFontData): those whose text
    /// wraps (body texts, and the labels that the code gives a maximum width to wrap at), then those that stay on
    /// one line (titles, buttons, counters).
    /// </summary>
    static readonly string[] WrappedFontIds = (
        "label|Label Bold|Hint|HTML p|HTML p lex-kep|HTML h1|HTML h2|HTML h3|HTML h4|HTML h5|HTML h6|Help Label" +
        "|Help Label Center|Help Link|Help Title Label|Help Subtitle Label|Quiz Game Question Label" +
        "|Quiz Game Answer Label Normal|Quiz Game Answer Label Correct|Quiz Game Answer Label Wrong" +
        "|Text Game Button Normal|Text Game Button Selected|Text Game Button Wrong|Related Label" +
        "|Related Label Description|Settings Toggle Label|Window Dialog Label").Split('|');
    static readonly string[] LineFontIds = (
        "Window Title Label|Tool Bar Title Label|Control Button Label|Popup Menu Item Label|Settings Group Title" +
        "|Window Dialog Button|Evaluate Button Restart|Text Game Restart Button|Text Game Evaluation Label|EventGUI Button" +
        "|Battle Title Label|Player Label Time|Player Label Slash|Player Label Length|Quiz Game Letter Normal" +
        "|Quiz Game Score Label|InputField|Exercise Export Item Active|Label Black|Label Green|Label Red" +
        "|Label Green Bold|Label Red Bold").Split('|');

    /// <summary>
    /// The first scene's UI prefab (RenderPlayer.uiPrefab), kept out of the scene until the player instantiates it:
    /// the GUI hierarchy that the code's builder makes (GUIHierarchyBuilderObjectData.Build, as the editor builds
    /// the prefab) with one skin, "Default": the manager with its asset database, the skin's font database and
    /// image data manager, the universal image data manager, the default canvas with the default layout, and the
    /// event system. Its art is blank: the skin's font database holds a blank font for the normal and the bold style
    /// and the text styles that the labels ask for (size 14, bold where the id says so, wrapping or on one line,
    /// WrappedFontIds and LineFontIds); the skin's images are 1x1 sprites (for the ids that the layout and its windows,
    /// bars and pages read sizes from or show, the icons of each control icon, control button and window icon style,
    /// tool button, popup menu item and exercise export item type, and the flag of each of the player's languages, from
    /// which the image data manager makes the language submenu's icons), the clips of the windows, pages and bars are
    /// short clips of the properties they show them by.
    /// </summary>
    public static GameObject CreateUIPrefab()
    {
        var prefab = new GameObject("GUIHierarchy");
        var objects = new GUIHierarchyBuilderObjectData();
        var skin = new GUIHierarchyBuilderSerializedData
        {
            name = "Default",
            serializableGUIFontDatabase = new SerializableGUIFontDatabase(),
            serializableGUIHierarchyImageDataManager = new SerializableGUIHierarchyImageDataManager { id = "Default" },
        };
        objects.Build(prefab.transform, new[] { skin }, new SerializableGUIHierarchyImageDataManager());
        GUIFontDatabase fonts = objects.guiHierarchyManager.guiFontDatabase;
        fonts.fonts = new[] { FontStyle.Normal, FontStyle.Bold }.Select(style => new GUIFontDatabaseFont { fontStyle = style, font = new Font { name = "Font " + style } }).ToArray();
        fonts.items = WrappedFontIds.Concat(LineFontIds).Select(id => new GUIFontDatabaseItem { id = id, fontStyle = id.Contains("Bold") ? FontStyle.Bold : FontStyle.Normal,
            horizontalOverflow = LineFontIds.Contains(id) ? HorizontalWrapMode.Overflow : HorizontalWrapMode.Wrap }).ToArray();
        var blank = new Texture2D(1, 1);
        var styles = Enum.GetNames(typeof(ControlIconStyle)).Select(style => "GUI Control Icon " + style)
            .Concat(Enum.GetNames(typeof(ControlButtonStyle)).Select(style => "GUI Control Button Icon " + style))
            .Concat(Enum.GetNames(typeof(WindowIconType)).Select(style => "GUI Window Icon " + style))
            .Concat(ToolButtonIds.Select(id => "GUI Tool Button Icon " + id)).Concat(PopupMenuItemIds.Select(id => "GUI Popup Menu Icon " + id))
            .Concat(Directory.GetDirectories(Path.Combine(Application.dataPath, "languages")).Select(folder => "Icon flag_" + Path.GetFileName(folder).ToLower()))
            .Concat(Enum.GetNames(typeof(GUIHierarchyWindowExerciseExportMenuItemType)).Except(new[] { "Generate", "ControlButton" }).Select(type => "GUI Window Exercise Export Item Icon " + type));
        foreach (string id in ImageIds.Concat(styles))
        {
            // The id as the code asks for it: AddNewSprite takes " Disabled" off an id, as it does off a sprite's name.
            objects.guiHierarchyManager.skinData[0].imageDataManager.AddNewSprite(id, Sprite.Create(blank, new Rect(0, 0, 1, 1), Vector2.zero)).id = id;
        }
        GUIHierarchyManagerAnimationClipDatabase clips = objects.guiHierarchyManagerAssetDatabase.animationClips;
        var window = (typeof(GUIHierarchyWindow), "visibility");
        var content = (typeof(GUIHierarchyWindow), "contentVisibility");
        var pagePivot = (typeof(GUIHierarchyPage), "animatedPivot.x");
        var barPivot = (typeof(RectTransform), "m_Pivot.y");
        clips.windowOpen = Clip("windowOpen", 0f, 1f, window);
        clips.windowClose = Clip("windowClose", 1f, 0f, window);
        clips.pageOpen = Clip("pageOpen", 0f, 1f, window, pagePivot);
        clips.pageClose = Clip("pageClose", 1f, 0f, window, pagePivot);
        clips.windowContentFadeIn = clips.pageContentFadeIn = Clip("contentFadeIn", 0f, 1f, content);
        clips.windowContentFadeOut = clips.pageContentFadeOut = Clip("contentFadeOut", 1f, 0f, content);
        clips.toolBarOpen = clips.controlBarClose = Clip("barPivotUp", 0f, 1f, barPivot);
        clips.toolBarClose = clips.controlBarOpen = Clip("barPivotDown", 1f, 0f, barPivot);
        return Prefab.Save(prefab);
    }

    /// <summary>
    /// A clip of 0.25 s that takes properties of the element's components from one value to the other in 0.2 s: a
    /// window's visibility, a page's or a bar's pivot (which slides it onto the screen or off it).
    /// </summary>
    static AnimationClip Clip(string name, float from, float to, params (Type type, string property)[] curves)
    {
        var clip = new AnimationClip { name = name, legacy = true };
        foreach (var (type, property) in curves)
        {
            clip.SetCurve("", type, property, new AnimationCurve(new Keyframe(0f, from), new Keyframe(0.2f, to), new Keyframe(0.25f, to)));
        }
        return clip;
    }

    /// <summary>
    /// Runs frames, handing each incoming message to the player as it arrives, until the player quits
    /// or the input has ended and settleFrames more frames have run; then the player is closed.
    /// </summary>
    public static void Run(Func<RenderPlayer> player, BlockingCollection<string> incoming, int settleFrames)
    {
        int framesSinceInput = 0;
        Action frame = () => { if (!EngineLoop.QuitRequested) { EngineLoop.RunFrame(FrameTime); Thread.Sleep(1); } };
        while (!EngineLoop.QuitRequested)
        {
            string message;
            while (incoming.TryTake(out message))
            {
                framesSinceInput = 0;
                if (!message.TrimStart().StartsWith("{")) { TakeInput(message, frame); break; }
                player().externalCommunication.OnReceiveJsonMsgFromTelriLia(message);
            }
            frame();
            if (incoming.IsCompleted && ++framesSinceInput >= settleFrames)
            {
                Application.Quit();
            }
        }
    }

    /// <summary>
    /// A line of the user's input, as the engine's window takes it, set on Input; the frames between its steps run
    /// here and the frame loop runs its last: "mouse X Y" moves the mouse to the screen pixel X,Y (from the bottom
    /// left, as Input.mousePosition), "down [button]" / "up [button]" presses / releases a mouse button (default 0, the
    /// left), "click X Y" moves, presses and releases in three frames, "key NAME" presses a key by its KeyCode name and
    /// releases it the next frame, "wait N" lets N frames pass.
    /// </summary>
    static void TakeInput(string line, Action frame)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            case "mouse": Input.mousePosition = new Vector3(int.Parse(w[1]), int.Parse(w[2]), 0f); break;
            case "down": case "up": Input.SetMouseButton(w.Length > 1 ? int.Parse(w[1]) : 0, w[0] == "down"); break;
            case "click": TakeInput("mouse " + w[1] + " " + w[2], frame); frame(); TakeInput("down", frame); frame(); TakeInput("up", frame); break;
            case "key": KeyCode key = Enum.Parse<KeyCode>(w[1]); Input.SetKey(key, true); frame(); Input.SetKey(key, false); break;
            case "wait": for (int i = 1; i < int.Parse(w[1]); i++) frame(); break;
            default: Debug.LogWarning("Not an input line: " + line); break;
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
