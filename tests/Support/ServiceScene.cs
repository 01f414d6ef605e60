using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A project scene as its bundle holds it, for the tests: the first scene's RENDERPLAYER_MANAGER (the host's),
/// the project's "Service" object with the children and components that kService.CreateScriptReferences
/// looks up, a data source with no external data (the service gets ready without loading a project), and
/// the test's own scene objects. Build the objects, then Start() wakes them as a scene load does and runs
/// frames until the service has started the scene. The service's Awake stops at CreateObjects, as the click
/// arrow, virtual joystick and draw tool prefabs (art) are not written; what it does after that (the log
/// callback, turning test mode off outside the editor, the no-data flag) does not happen here.
/// </summary>
public sealed class ServiceScene
{
    internal static readonly (string child, Type[] components)[] Tree =
    {
        ("Camera", new[] { typeof(kAnaglyph), typeof(kCameraManager), typeof(kContrast), typeof(kMenuButton), typeof(kZoom), typeof(kVR), typeof(CameraSensorInterface) }),
        ("Data", new[] { typeof(kData), typeof(kDataSource), typeof(ServiceData), typeof(DbInitData), typeof(XMLData), typeof(ConfigData), typeof(LanguageData), typeof(GUITextDataManager) }),
        ("Deprecated", new[] { typeof(kAnimations), typeof(kObjects), typeof(kRender), typeof(kSounds) }),
        ("GUI", new[] { typeof(kContrastBar), typeof(kControlBar), typeof(kControlButtons), typeof(kControlIcons), typeof(kExportPage), typeof(kGUIManager), typeof(kHelpPage), typeof(kInfos), typeof(kInfoPage), typeof(kMenuButtonBar), typeof(kPageManager), typeof(kPopupMenu), typeof(kRelatedPage), typeof(kSettingsPage), typeof(kSkinManager), typeof(kSubmenu), typeof(kTextHint), typeof(kTextGameWindow), typeof(kThumbnail), typeof(kToolBar), typeof(kToolButtons), typeof(kWatermark), typeof(kWindowDialogManager), typeof(WindowExerciseExport), typeof(kWindowManager), typeof(kZoomBar) }),
        ("Log", new[] { typeof(kLog), typeof(kLogProjectData), typeof(kLogUsers) }),
        ("Objects", new[] { typeof(kFpsClickArrow), typeof(kLoader), typeof(kTemporary), typeof(kVirtualJoystick) }),
        ("Static", new[] { typeof(kConstants), typeof(kGlobals), typeof(kLogMessages) }),
        ("System", new[] { typeof(kActivityLogger), typeof(kAudioListener), typeof(kDragDrop), typeof(kEvents), typeof(kHacks), typeof(kImageDrop), typeof(kInput), typeof(kLinks), typeof(kPerformance), typeof(kPlatform), typeof(kScenes), typeof(kScreen), typeof(kScreenshotTool), typeof(kSiteLock), typeof(kTextGame), typeof(kTextManager), typeof(kTextToSpeech) }),
        ("Utils", new[] { typeof(kConverter), typeof(kExecuteInEditMode), typeof(kExternal), typeof(kFps), typeof(kHTML), typeof(kJson), typeof(JsonDataConverter), typeof(TelriLiaJsonInspector), typeof(GalvoDexSceneAccessManager), typeof(LanguageElementConnections), typeof(kSystemInfo), typeof(kTestMode), typeof(kUtils), typeof(kXML) }),
    };

    public readonly GameObject service;
    public readonly kCameraManager cameraManager;
    readonly List<GameObject> sceneObjects = new List<GameObject>();
    readonly List<GameObject> early = new List<GameObject>();

    public ServiceScene(bool guiHierarchy = false)
    {
        ServiceParts.ClearRegistry();
        // With no project data there are no control buttons, icons or tool buttons.
        kControlButtons.buttons = new ControlButtonStruct[0];
        kControlIcons.icons = new ControlIconStruct[0];
        kToolButtons.buttons = new ToolButtonStruct[0];
        RenderPlayer player = Program.CreateFirstScene(TextWriter.Null);
        // Without project data the service does not initialize the GUI hierarchy (GuiScene runs those steps), so
        // the scene's GUI draws through OnGUI, as the manager of the first scene's GUI prefab lets it.
        player.uiPrefab.GetComponentInChildren<GUIHierarchyManager>().usingOnGUI = !guiHierarchy;
        service = CreateService(Tree);
        service.AddComponent<kVersionInfo>();
        cameraManager = service.transform.Find("Camera").GetComponent<kCameraManager>();
    }

    /// <summary>
    /// The project's inactive "Service" object with its kControl, the children with their components, and a
    /// data source with no external data.
    /// </summary>
    internal static GameObject CreateService((string child, Type[] components)[] tree)
    {
        var service = new GameObject("Service");
        service.SetActive(false);
        service.AddComponent<kControl>();
        foreach (var (name, components) in tree)
        {
            var child = new GameObject(name);
            child.transform.SetParent(service.transform);
            foreach (Type type in components) child.AddComponent(type);
        }
        service.transform.Find("Data").GetComponent<kDataSource>().accessMode = DataAccessMode.NoData;
        return service;
    }

    /// <summary>The service's component of that type, to set up before Start as the scene has it.</summary>
    public T Component<T>() where T : Component
    {
        foreach (Transform child in service.transform)
        {
            T component = child.GetComponent<T>();
            if (component != null) return component;
        }
        return null;
    }

    /// <summary>A scene object, asleep until Start (set its fields first).</summary>
    public GameObject Object(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        sceneObjects.Add(go);
        return go;
    }

    /// <summary>A camera of the scene looking from the position at the target, listed in the camera manager.</summary>
    public T Camera<T>(string name, Vector3 position, Transform target) where T : kCameraControl
    {
        GameObject go = Object(name, position);
        go.AddComponent<Camera>();
        go.transform.LookAt(target);
        T camera = go.AddComponent<T>();
        camera.target = target;
        cameraManager.cameras = Append(cameraManager.cameras, camera);
        return camera;
    }

    static T[] Append<T>(T[] items, T item)
    {
        var list = new List<T>(items) { item };
        return list.ToArray();
    }

    /// <summary>
    /// In a scene every object is there before any wakes; a scene object that the service looks for when it
    /// wakes (a window, a camera found by the camera manager) is woken before the service.
    /// </summary>
    public void WakeBeforeService(GameObject sceneObject)
    {
        early.Add(sceneObject);
    }

    /// <summary>
    /// Wakes the scene objects that the service finds, the service, then the other scene objects, and runs
    /// frames until the service has started the scene.
    /// </summary>
    public void Start()
    {
        foreach (GameObject go in early) go.SetActive(true);
        service.AddComponent<kService>();
        service.SetActive(true);
        foreach (GameObject go in sceneObjects) go.SetActive(true);
        for (int i = 0; i < 60 && !kGlobals.sceneStarted; i++) EngineLoop.RunFrame(1f / 60f);
        if (!kGlobals.sceneStarted) throw new InvalidOperationException("The service did not start the scene.");
        EngineLoop.RunFrame(1f / 60f);
    }

    /// <summary>Runs frames of 1/60 s until the condition holds; false if it never does.</summary>
    public static bool Until(Func<bool> condition, int maxFrames = 600)
    {
        for (int i = 0; i < maxFrames && !condition(); i++) EngineLoop.RunFrame(1f / 60f);
        return condition();
    }
}
