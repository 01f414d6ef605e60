using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A project running in the player, for the tests: the host's first scene (RENDERPLAYER_MANAGER, whose
/// messages to the embedding application are kept in SentBack) and the project's "Service" object with the
/// children and components that kService.CreateScriptReferences looks up, plus the test's own (a bundle
/// cannot hold the scene here). Start wakes the service (it registers its parts in k and kService and, with
/// no external data to load, gets ready at once) and joins it to the player as
/// RenderPlayer.EndSuccessfullBundleLoadProcess joins a loaded project.
/// </summary>
public sealed class RunningProject
{
    static readonly (string child, Type[] components)[] Tree =
    {
        ("Camera", new[] { typeof(kCameraManager) }),
        ("Data", new[] { typeof(kData), typeof(kDataSource) }),
        ("GUI", new[] { typeof(kControlButtons), typeof(kWindowManager) }),
        ("Log", new[] { typeof(kLog) }),
        ("Objects", new[] { typeof(kFpsClickArrow), typeof(kTemporary), typeof(kVirtualJoystick) }),
        ("Static", new[] { typeof(kConstants), typeof(kGlobals), typeof(kLogMessages) }),
        ("System", new[] { typeof(kAudioListener), typeof(kEvents), typeof(kInput) }),
        ("Utils", new[] { typeof(kTestMode), typeof(kUtils) }),
    };

    public readonly StringWriter SentBack = new StringWriter();
    public readonly RenderPlayer player;
    public readonly GameObject service;
    public readonly kCameraControl camera;

    /// <summary>The player starts in the mode that the host's PLAYER_MODE setting names.</summary>
    public RunningProject(RenderPlayerMode mode = RenderPlayerMode.TelriLia_Windows)
    {
        // What an earlier project left in the static registries and globals is gone with it.
        ServiceParts.ClearRegistry();
        // kGlobals.Awake resets the other globals.
        kGlobals.fullScreen = kGlobals.demo = kGlobals.split = kGlobals.accessForbidden = false;
        kControlButtons.buttons = new ControlButtonStruct[0];
        Environment.SetEnvironmentVariable("PLAYER_MODE", mode.ToString());
        player = Program.CreateFirstScene(SentBack);
        Environment.SetEnvironmentVariable("PLAYER_MODE", null);
        EngineLoop.RunFrame(1f / 60f);
        service = ServiceScene.CreateService(Tree);
        // The scene's one camera.
        var view = new GameObject("Main Camera");
        view.SetActive(false);
        view.AddComponent<Camera>();
        camera = view.AddComponent<kCameraControl>();
        service.transform.Find("Camera").GetComponent<kCameraManager>().cameras = new[] { camera };
    }

    /// <summary>A component of the project, on the named child of the service object.</summary>
    public T Add<T>(string child) where T : Component => service.transform.Find(child).gameObject.AddComponent<T>();

    /// <summary>
    /// Wakes the service, gives it the player's service settings and the project's dbinit (parsed by kData, as
    /// its data source would load them), joins it to the player as EndSuccessfullBundleLoadProcess does and
    /// runs frames until the project has started.
    /// </summary>
    public void Start(string dbinit = "{\"settings\":{}}")
    {
        service.AddComponent<kService>();
        camera.gameObject.SetActive(true);
        service.SetActive(true);
        k.data.ParseService(player.internalDataService.internalFiles.service.text);
        k.data.ParseDbinit(dbinit);
        player.SetBundleRun(true);
        k.service.startAction = player.startAction;
        k.service.quitAction = player.quitAction;
        k.service.telriLiaCommunicationMode = player.telriLiaCommunicationMode;
        k.events.AddToReceivers(player.gameObject, MessageSendingMethod.Broadcast, false);
        k.service.Initialize();
        for (int i = 0; i < 10 && !kGlobals.sceneStarted; i++) EngineLoop.RunFrame(1f / 60f);
        if (!kGlobals.sceneStarted) throw new InvalidOperationException("The project did not start.");
        // The click arrow and the draw tool are blank placeholders (no material, no brush colours): their frame work is off.
        k.fpsClickArrow.enabled = false;
        k.drawTool.enabled = false;
    }
}
