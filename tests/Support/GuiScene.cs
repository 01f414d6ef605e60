using System;
using UnityEngine;

/// <summary>
/// A project scene with the GUI hierarchy, for the tests: a ServiceScene (no project data) and the objects
/// that the GUI hierarchy builder's edit-mode Build (GUIHierarchyBuilderObjectData.Build) saves in a scene:
/// the manager with its asset database, one skin's font database and image data manager, the universal
/// image data manager, the default canvas with the default layout, and the event system. The build runs
/// once on a template that is then loaded as the scene loads it (a copy of its serialized fields, woken
/// with the scene). The scene's art is blank: the skin's images are 1x1 sprites for the ids the layout
/// looks up, the window and page clips are empty clips of a length. Start wakes the scene, then runs the
/// GUI part of the service's initialization process (the skin from the internal skin manager, the text
/// manager, the menu, pages, windows and dialogs), ends it, and runs frames until the layout is built.
/// </summary>
public sealed class GuiScene
{
    /// <summary>Image ids that the layout and its windows, bars and pages read sizes from.</summary>
    static readonly string[] ImageIds = (
        "GUI Button|GUI Control Bar Flexible Space Without Line|GUI Control Bar Flexible Space|GUI Control Bar Logo" +
        "|GUI Control Bar Scroll Space Left|GUI Control Bar Scroll Space Right|GUI Control Bar Shadow Left" +
        "|GUI Control Bar Shadow Right|GUI Control Button Expand|GUI Control Button|GUI Draw Close|GUI Draw Color" +
        "|GUI Draw Delete|GUI Draw Line Width 25|GUI Draw Line Width Panel 100|GUI Draw Line Width Panel 15" +
        "|GUI Draw Line Width Panel 25|GUI Draw Line Width Panel 50|GUI Draw Line Width Panel 75" +
        "|GUI Draw Palette Color|GUI Draw Pencil|GUI Draw Redo|GUI Draw Screenshot|GUI Draw Separator|GUI Draw Undo" +
        "|GUI Help Link|GUI Help Separator|GUI Hint|GUI Horizontal ScrollBar|GUI Input Field|GUI Menu Button" +
        "|GUI Panel Window Submenu Icon|GUI Popup Menu Icon TextModeCommon|GUI Popup Menu Icon Zoom" +
        "|GUI Popup Menu Separator|GUI Popup Menu Submenu Icon|GUI Related Image|GUI Related Separator" +
        "|GUI Related Type 3D|GUI Related Type Background|GUI Related Type Clip|GUI Related Type Image" +
        "|GUI Related Type Microcurriculum|GUI Related Type Sound|GUI Related Type Tool|GUI Related Type Video" +
        "|GUI Settings Group Separator|GUI Settings Toggle Icon|GUI Submenu Body|GUI Submenu Bottom" +
        "|GUI Submenu Icon Default Narrated|GUI Submenu Icon Default|GUI Submenu Top|GUI Thumbnail|GUI Title Icon" +
        "|GUI Tool Bar Button Back|GUI Tool Bar Button Forward|GUI Tool Bar Shadow|GUI Tool Bar Slider Thumb" +
        "|GUI Tool Bar Slider|GUI Tool Bar|GUI Tool Button Icon Help|GUI Tool Button Icon Info" +
        "|GUI Tool Button Icon Related|GUI Tool Button Icon Settings|GUI Tool Button Icon Texts|GUI Tool Button" +
        "|GUI Vertical ScrollBar Thumb|GUI Vertical ScrollBar|GUI Window Body Bottom|GUI Window Body" +
        "|GUI Window Button Highlight|GUI Window Close Button|GUI Window Footer|GUI Window Header" +
        "|GUI Window Icon Eye|GUI Window Panel Top|GUI Window Popup Menu Body|GUI Window Popup Menu Bottom" +
        "|GUI Window Popup Menu Top|GUI Window Shade Bottom Rounded|GUI Window Shade Bottom" +
        "|GUI Window Shade Top Rounded|GUI Window Shade Top|GUI Window Page Dark Body|GUI Window Page Dark Footer" +
        "|GUI Window Page Dark Header|GUI Window Page Light Body|GUI Window Page Light Footer|GUI Window Page Light Header").Split('|');

    public readonly ServiceScene scene;
    public readonly GameObject root;
    public GUIHierarchyManager manager;
    public GUIHierarchyLayoutDefault layout;

    public GuiScene()
    {
        scene = new ServiceScene();
        var target = scene.Object("Target", Vector3.zero);
        scene.Camera<kCameraControl>("Main Camera", new Vector3(0f, 2f, -10f), target.transform);
        var template = new GameObject("GUI");
        var objects = new GUIHierarchyBuilderObjectData();
        var skin = new GUIHierarchyBuilderSerializedData
        {
            name = "Default",
            serializableGUIFontDatabase = new SerializableGUIFontDatabase(),
            serializableGUIHierarchyImageDataManager = new SerializableGUIHierarchyImageDataManager { id = "Default" },
        };
        objects.Build(template.transform, new[] { skin }, new SerializableGUIHierarchyImageDataManager());
        var blank = new Texture2D(1, 1);
        foreach (string id in ImageIds)
        {
            objects.guiHierarchyManager.skinData[0].imageDataManager.AddNewSprite(id, Sprite.Create(blank, new Rect(0, 0, 1, 1), Vector2.zero));
        }
        GUIHierarchyManagerAnimationClipDatabase clips = objects.guiHierarchyManagerAssetDatabase.animationClips;
        clips.windowOpen = clips.pageOpen = Clip("open", "visibility", 0f, 1f);
        clips.windowClose = clips.pageClose = Clip("close", "visibility", 1f, 0f);
        clips.windowContentFadeIn = clips.pageContentFadeIn = Clip("contentFadeIn", "contentVisibility", 0f, 1f);
        clips.windowContentFadeOut = clips.pageContentFadeOut = Clip("contentFadeOut", "contentVisibility", 1f, 0f);
        template.SetActive(false);
        root = UnityEngine.Object.Instantiate(template);
        root.name = "GUI";
        UnityEngine.Object.DestroyImmediate(template);
        // The skin's assets as the player's internal skin manager holds them.
        var skins = new GameObject("Internal Skins").AddComponent<InternalSkinManager>();
        skins.skins = new[] { new InternalSkinStruct { skinId = "Default", skinLTR = new GUISkin(), skinRTL = new GUISkin(), fontRegular = new Font(), fontBold = new Font(), settingsDataString = new TextAsset("{}") } };
    }

    /// <summary>A clip of 0.25 s that takes a window's visibility from one value to the other in 0.2 s.</summary>
    static AnimationClip Clip(string name, string property, float from, float to)
    {
        var clip = new AnimationClip { name = name, legacy = true };
        clip.SetCurve("", typeof(GUIHierarchyWindow), property, new AnimationCurve(new Keyframe(0f, from), new Keyframe(0.2f, to), new Keyframe(0.25f, to)));
        return clip;
    }

    /// <summary>A window of the project (a kCustomWindow on a scene object that the window manager finds when it wakes).</summary>
    public T Window<T>(string name) where T : kCustomWindow
    {
        GameObject go = scene.Object(name, Vector3.zero);
        scene.WakeBeforeService(go);
        return go.AddComponent<T>();
    }

    /// <summary>The project's service data (kData.service), as its data source would load it.</summary>
    public string service = "{\"settings\":{},\"links\":{},\"popupMenu\":{" +
        "\"Help\":{\"type\":\"common\",\"order\":0,\"visible\":true},\"Info\":{\"type\":\"common\",\"order\":1,\"visible\":true}}}";

    public void Start()
    {
        scene.Start();
        k.data.ParseService(service);
        k.data.ParseDbinit("{\"id\":\"project\",\"settings\":{},\"controls\":{}}");
        // The draw tool prefab's palette.
        k.drawTool.colors = new[] { Color.black, Color.red };
        root.SetActive(true);
        manager = root.GetComponentInChildren<GUIHierarchyManager>();
        layout = root.GetComponentInChildren<GUIHierarchyLayoutDefault>();
        foreach (kAsset part in new kAsset[] { k.skinManager, k.textManager, k.popupMenu, k.pageManager, k.helpPage, k.infoPage, k.windowManager, k.windowDialogManager })
        {
            part.Initialize();
            if (!ServiceScene.Until(part.IsInitialized, 10)) throw new InvalidOperationException(part.GetType() + " did not initialize.");
        }
        // The end of the process (its data steps are not run without project data).
        k.service.initialized = true;
        if (!ServiceScene.Until(() => layout.IsInitialized() && layout.virtualScreen != null, 30)) throw new InvalidOperationException("The layout was not built.");
        EngineLoop.RunFrame(1f / 60f);
    }
}
