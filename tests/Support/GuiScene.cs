using System;
using UnityEngine;

/// <summary>
/// A project scene with the GUI hierarchy, for the tests: a ServiceScene (no project data) whose first scene's
/// player instantiates its UI prefab (the start's GUI hierarchy, Program.CreateUIPrefab) once the service's
/// window manager is there, and the project's internal skin manager. Start wakes the scene, then runs the
/// GUI part of the service's initialization process (the skin from the internal skin manager, the text
/// manager, the menu, pages, windows and dialogs), ends it, and runs frames until the layout is built.
/// </summary>
public sealed class GuiScene
{
    public readonly ServiceScene scene;
    public GameObject root;
    public GUIHierarchyManager manager;
    public GUIHierarchyLayoutDefault layout;

    public GuiScene()
    {
        scene = new ServiceScene(true);
        var target = scene.Object("Target", Vector3.zero);
        scene.Camera<kCameraControl>("Main Camera", new Vector3(0f, 2f, -10f), target.transform);
        // The skin's assets as the player's internal skin manager holds them.
        var skins = new GameObject("Internal Skins").AddComponent<InternalSkinManager>();
        skins.skins = new[] { new InternalSkinStruct { skinId = "Default", skinLTR = new GUISkin(), skinRTL = new GUISkin(), fontRegular = new Font(), fontBold = new Font(), settingsDataString = new TextAsset("{}") } };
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
        root = RenderPlayer.renderPlayer.GetUIObject();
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
