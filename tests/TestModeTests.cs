using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The test mode of a running project (switched by four fingers in the screen's corners, with its
/// console, the name of a scene state typed into its field), the automatic switching through a list of scenes, and
/// the scene's idle demo.
/// </summary>
public class TestModeTests : PlayerWorld
{
    readonly RunningProject project;

    public TestModeTests()
    {
        project = new RunningProject();
    }

    public override void Dispose()
    {
        Input.touches = new Touch[0];
        Input.mousePosition = Vector3.zero;
        base.Dispose();
    }

    static Vector2[] Corners => new[] { new Vector2(5, 5), new Vector2(Screen.width - 5, 5), new Vector2(5, Screen.height - 5), new Vector2(Screen.width - 5, Screen.height - 5) };

    /// <summary>The fingers touch for a frame, the last one in the given phase, then lift.</summary>
    static void Touch(TouchPhase lastPhase, Vector2[] positions)
    {
        Input.touches = positions.Select((p, i) => new Touch { fingerId = i, position = p, phase = i == positions.Length - 1 ? lastPhase : TouchPhase.Stationary }).ToArray();
        Frames(1);
        Input.touches = new Touch[0];
        Frames(1);
    }

    [Fact]
    public void FourFingersInTheCornersSwitchTheTestModeOfAStandalonePlayerOnAndOff()
    {
        project.Start();
        Assert.False(k.testMode.enabled);

        Touch(TouchPhase.Began, Corners);
        Assert.True(k.testMode.enabled);
        Touch(TouchPhase.Began, Corners);
        Assert.False(k.testMode.enabled);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    public void OtherTouchesLeaveTheTestModeAlone(int gesture)
    {
        project.Start();
        Vector2[] fingers = Corners;
        if (gesture == 1) fingers[2] = new Vector2(Screen.width / 2, Screen.height / 2);
        if (gesture == 2) fingers = fingers.Take(3).ToArray();

        Touch(gesture == 0 ? TouchPhase.Moved : TouchPhase.Began, fingers);
        Assert.False(k.testMode.enabled);
    }

    /// <summary>A click on the test mode's toggle in the given row of its button column, as OnGUI gets it.</summary>
    static void ClickRow(kTestMode testMode, int row)
    {
        // The rows start 80 pixels below the virtual screen's top, 30 pixels apart, 300 pixels left of its right edge.
        var at = new Vector2(kScreen.rect.right - 290, kScreen.rect.top + 80 + 30 * row + 15);
        foreach (EventType type in new[] { EventType.MouseDown, EventType.MouseUp })
        {
            Event.current = new Event { type = type, mousePosition = at };
            testMode.OnGUI();
        }
    }

    [Fact]
    public void TheTestModeConsoleCollectsTheLogAndCopiesIt()
    {
        project.Start();
        Touch(TouchPhase.Began, Corners);

        ClickRow(k.testMode, 1);
        Assert.True(k.testMode.showConsole);
        Debug.Log("Scene state saved");
        ClickRow(k.testMode, 5);

        Assert.Contains(": Scene state saved\n", (string)typeof(TextEditor).GetField("s_CopyBuffer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
    }

    [Fact]
    public void ASceneStatesNameIsTypedIntoTheClickedFieldOfTheTestMode()
    {
        // A scene with saved states gets the field of a state's name, 450 px left of the virtual screen's right edge, 70 px below its top.
        project.objects.Add(new JsonObject { ["name"] = "Scene States", ["components"] = new JsonArray("SceneStateContainer") });
        project.Start();
        Touch(TouchPhase.Began, Corners);

        ClickAt(new Vector3(kScreen.rect.right - 380, Screen.height - (kScreen.rect.top + 82)));
        Type(KeyCode.S, KeyCode.T, KeyCode.A, KeyCode.R, KeyCode.T, KeyCode.X, KeyCode.Backspace, KeyCode.Alpha2);

        Assert.Equal("start2", typeof(kTestMode).GetField("sceneStateName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(k.testMode));
    }

    [Fact]
    public void TheSceneSwitchOpensTheListedScenesInTurnMovingOnWhenOneIsNotReadyInTime()
    {
        var log = new StringWriter();
        Application.LogCallback logged = (text, stack, type) => log.WriteLine(text);
        Application.logMessageReceived += logged;
        try
        {
            string baseUrl = new Uri(DataPath).AbsoluteUri + "/";
            project.player.internalDataService.internalFiles.service = new TextAsset("{\"settings\":{\"baseUrl\":\"" + baseUrl + "\",\"relatedImgAddress\":\"bundles\"}}");
            File.WriteAllText(Path.Combine(DataPath, "scenes.txt"), "/MOZ/tool/a\n/MOZ/tool/b\n/MOZ/tool/c");
            // On the player's object, which opening a scene keeps.
            var switcherObject = new GameObject("Scene Switch");
            switcherObject.SetActive(false);
            switcherObject.transform.SetParent(project.player.transform);
            var switcher = switcherObject.AddComponent<AutoSceneSwitchOpenSceneTest>();
            switcher.sceneListURL = baseUrl + "scenes.txt";
            switcherObject.SetActive(true);

            Assert.True(FramesUntil(() => log.ToString().Contains("TRYING TO LOAD DBINIT: " + baseUrl + "bundles/MOZ/tool/a/dbinit.txt"), 20));
            Assert.DoesNotContain("MOZ/tool/b/dbinit.txt", log.ToString());
            Assert.True(FramesUntil(() => log.ToString().Contains("TRYING TO LOAD DBINIT: " + baseUrl + "bundles/MOZ/tool/b/dbinit.txt"), 150));
            // Stopped before the end of the list, whose report would go to the chat server.
            UnityEngine.Object.DestroyImmediate(switcherObject);
        }
        finally
        {
            Application.logMessageReceived -= logged;
        }
    }

    [Fact]
    public void AfterTheIdleTimeTheDemoRunsFullScreenUntilTheMouseMoves()
    {
        project.Start();
        // The scene's template events: the demo's first event and the one it starts 5 s later.
        var events = new GameObject("Template Events");
        events.SetActive(false);
        var manager = events.AddComponent<TemplateEventManager>();
        var first = new GameObject("demo #0").AddComponent<TemplateEvent>();
        var second = new GameObject("demo #1").AddComponent<TemplateEvent>();
        first.transform.SetParent(events.transform);
        second.transform.SetParent(events.transform);
        second.delay = 5f;
        first.AddLinkedEvent(second);
        var demo = events.AddComponent<SceneDemoManager>();
        demo.waitInterval = 1f;
        demo.templateEventManager = manager;
        demo.startEvent = first;
        demo.fullScreenMode = true;
        events.SetActive(true);

        Input.mousePosition = new Vector3(100, 100, 0);
        Frames(50);
        Assert.False(second.IsActive());
        Assert.False(kGlobals.fullScreen);
        Frames(20);
        Assert.True(second.IsActive());
        Assert.True(kGlobals.fullScreen);

        Input.mousePosition = new Vector3(120, 100, 0);
        Frames(1);
        Assert.False(second.IsActive());
        Assert.False(kGlobals.fullScreen);
    }

    /// <summary>
    /// The scene's orbit camera (speed 10) and its demo after 1 s idle at twice the speed; initialized, the
    /// demo's own set-up builds its events: a button event, the demo's event that starts it and the restart
    /// event 5 s later, which starts the demo again.
    /// </summary>
    static kCameraOrbit OrbitCameraAndDemo(bool initialized)
    {
        var orbitObject = new GameObject("Orbit Camera");
        orbitObject.SetActive(false);
        orbitObject.AddComponent<Camera>();
        var orbit = orbitObject.AddComponent<kCameraOrbit>();
        orbit.target = new GameObject("Target").transform;
        orbit.rotationSpeed = 10f;
        orbitObject.SetActive(true);
        var events = new GameObject("Template Events");
        events.SetActive(false);
        var manager = events.AddComponent<TemplateEventManager>();
        var button = new GameObject("button").AddComponent<TemplateEvent>();
        button.transform.SetParent(events.transform);
        var demo = events.AddComponent<SceneDemoManager>();
        demo.waitInterval = 1f;
        demo.templateEventManager = manager;
        demo.edit.buttons = new[] { button };
        demo.edit.rotationSpeed = 2f;
        demo.edit.cameraData = new[] { new SceneDemoManagerCameraData(orbit) };
        if (initialized) demo.Initialize();
        events.SetActive(true);
        return orbit;
    }

    [Fact]
    public void TheDemoLoopingAgainKeepsTheOrbitCamerasSpeedUpOnceAndTheMouseRestoresIt()
    {
        project.Start();
        kCameraOrbit orbit = OrbitCameraAndDemo(true);
        bool rotating = kGlobals.rotating;

        Input.mousePosition = new Vector3(100, 100, 0);
        Frames(70);
        Assert.Equal(20f, orbit.rotationSpeed);
        // Past the restart: the demo runs on at the same speed.
        Frames(400);
        Assert.Equal(20f, orbit.rotationSpeed);

        Input.mousePosition = new Vector3(120, 100, 0);
        Frames(1);
        Assert.Equal(10f, orbit.rotationSpeed);
        Assert.Equal(rotating, kGlobals.rotating);
    }

    [Fact]
    public void AnIdleDemoWithNoStartEventLeavesTheOrbitCamerasSpeedAndRotationAlone()
    {
        project.Start();
        kCameraOrbit orbit = OrbitCameraAndDemo(false);
        bool rotating = kGlobals.rotating;

        Input.mousePosition = new Vector3(100, 100, 0);
        Frames(130);
        Assert.Equal(10f, orbit.rotationSpeed);
        Assert.Equal(rotating, kGlobals.rotating);
    }
}
