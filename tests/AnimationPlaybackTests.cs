/*
 * Tests the animation player window and the template events a scene runs: control bar buttons,
 * linked, delayed, camera, global state and visibility events, and scene states saved and brought
 * back. NewScene builds a fresh service scene with a target object and two orbit cameras, A and B,
 * and stores them in fields. The other helpers read those fields, so each test calls NewScene
 * before them. Each test then calls scene.Start and moves time on with Frames or
 * ServiceScene.Until, and its asserts take 60 frames as about one second.
 */
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// Animation playback: the animation player window, the control bar's buttons starting the template events of the
/// scene (camera changes, animations, linked and delayed events), and scene states that bring a view back, also to a
/// project opened again with its saved state.
/// </summary>
public class AnimationPlaybackTests : PlayerWorld
{
    /// <summary>
    /// NewScene sets these three fields again for each test, and Animated, Player and Template read
    /// them, so none of those helpers works before NewScene has run.
    /// </summary>
    ServiceScene scene;
    kCameraOrbit a;
    kCameraOrbit b;

    void NewScene()
    {
        scene = new ServiceScene();
        GameObject target = scene.Object("Target", Vector3.zero);
        // Both cameras aim at the same target. The tests expect A to be current after start, and
        // the camera events in them move the view to B.
        a = scene.Camera<kCameraOrbit>("A", new Vector3(0, 0, -10), target.transform);
        b = scene.Camera<kCameraOrbit>("B", new Vector3(10, 5, 0), target.transform);
    }

    /// <summary>An object with an animation of the given length that holds its last frame, not playing.</summary>
    Animation Animated(string name, float length)
    {
        GameObject go = scene.Object(name, Vector3.zero);
        // ClampForever makes the clip hold its last frame instead of stopping, so a finished door
        // reads its full length, as the asserts at the end of the control bar test expect.
        var clip = new AnimationClip { name = name + " clip", wrapMode = WrapMode.ClampForever };
        // The linear curve moves x from 0 to 1 over the clip's length. For a 2 s clip, x is 0.5 at
        // 1 s.
        clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0, 0, length, 1));
        Animation animation = go.AddComponent<Animation>();
        animation.AddClip(clip, clip.name);
        animation.clip = clip;
        // Nothing plays until a player or an event starts it, so the tests can assert that
        // isPlaying is false beforehand.
        animation.playAutomatically = false;
        return animation;
    }

    /// <summary>
    /// Reads the playing time, in seconds, of the clip's state, which is looked up by the clip's
    /// name.
    /// </summary>
    static float Time(Animation animation)
    {
        return animation[animation.clip.name].time;
    }

    /// <summary>The animation player window with one item, found by the window manager when the service wakes.</summary>
    kAnimationPlayer Player(AnimationListItem item)
    {
        GameObject window = scene.Object("Animation Player", Vector3.zero);
        kAnimationPlayer player = window.AddComponent<kAnimationPlayer>();
        player.animationList = new[] { item };
        scene.WakeBeforeService(window);
        return player;
    }

    [Fact]
    public void TheAnimationPlayerPlaysItsAnimationThenRewindsAndWaitsForItsButton()
    {
        NewScene();
        Animation door = Animated("Door", 2f);
        kAnimationPlayer player = Player(new AnimationListItem { animations = new[] { door } });
        scene.Start();

        player.Show();
        // Sixty frames make about one second, half of the 2 s clip, so the door's time is near 1
        // while the player still plays.
        Frames(60);
        Assert.Equal(PlayerState.Playing, player.GetState());
        Assert.Equal(2f, player.GetLength());
        Assert.Equal(1f, Time(door), 1);

        // An item with default settings rewinds to zero at its end and pauses rather than looping,
        // and the door's own time goes back to 0 with it.
        Assert.True(ServiceScene.Until(() => player.GetState() == PlayerState.Paused));
        Assert.Equal(0f, player.GetTime());
        Assert.Equal(0f, Time(door));
        // Thirty more frames check that the rewound item stays paused and does not start again by
        // itself.
        Frames(30);
        Assert.Equal(0f, Time(door));

        // Its button plays and pauses; its slider moves the animation.
        player.DoButtonClick();
        Frames(30);
        Assert.Equal(PlayerState.Playing, player.GetState());
        Assert.Equal(0.5f, Time(door), 1);
        player.DoButtonClick();
        Frames(30);
        Assert.Equal(PlayerState.Paused, player.GetState());
        Assert.Equal(0.5f, Time(door), 1);
        // SetTime moves the player and the animation state together, and one frame is enough for
        // both to read 1.5.
        player.SetTime(1.5f);
        Frames(1);
        Assert.Equal(1.5f, player.GetTime());
        Assert.Equal(1.5f, Time(door));
    }

    [Theory]
    // A looping item plays on from its start, one that does not rewind waits at its end.
    [InlineData(true, true, PlayerState.Playing, 0.5f)]
    [InlineData(false, false, PlayerState.Paused, 2f)]
    public void AtItsEndAnItemLoopsRewindsOrStays(bool loop, bool autorewind, PlayerState state, float time)
    {
        NewScene();
        Animation door = Animated("Door", 2f);
        kAnimationPlayer player = Player(new AnimationListItem { animations = new[] { door }, loop = loop, autorewind = autorewind });
        scene.Start();

        player.Show();
        // 150 frames are about 2.5 s. A looping 2 s item has wrapped to about 0.5 s and is still
        // playing. One with neither loop nor autorewind is paused at its 2 s end.
        Frames(150);

        Assert.Equal(state, player.GetState());
        Assert.Equal(time, player.GetTime(), 1);
    }

    /// <summary>The scene's template: its event manager with the camera links the editor made.</summary>
    TemplateEventManager Template(out GameObject root)
    {
        // The root carries the camera links, the camera movement manager and the event manager.
        // Event adds each template event as a child of this root.
        root = scene.Object("Main Template", Vector3.zero);
        var links = root.AddComponent<CameraLinkManager>();
        var fromA = new CameraLinkManagerData { camera = a.GetComponent<Camera>(), name = "A" };
        // A links to B and B links back to A, both with Match, so camera events in the tests can
        // move between the two cameras.
        fromA.AddLink(b.GetComponent<Camera>(), CameraLinkManagerSwitchType.Match);
        var fromB = new CameraLinkManagerData { camera = b.GetComponent<Camera>(), name = "B" };
        fromB.AddLink(a.GetComponent<Camera>(), CameraLinkManagerSwitchType.Match);
        links.data = new[] { fromA, fromB };
        root.AddComponent<CameraMovementManager>();
        return root.AddComponent<TemplateEventManager>();
    }

    static T Event<T>(GameObject root, string id) where T : TemplateEvent
    {
        // The event's own child object and its id both take the given text. The control bar click
        // later finds the button event by this id, as with "open".
        var go = new GameObject(id);
        go.transform.SetParent(root.transform);
        T templateEvent = go.AddComponent<T>();
        templateEvent.id = id;
        return templateEvent;
    }

    static TemplateEventAnimations Play(GameObject root, Animation animation)
    {
        // The id is "play " followed by the animation's name, so each animation event gets its own
        // child object.
        var play = Event<TemplateEventAnimations>(root, "play " + animation.name);
        play.settings.animations = new[] { animation };
        return play;
    }

    [Fact]
    public void AControlBarButtonStartsItsTemplateEvents()
    {
        NewScene();
        Animation door = Animated("Door", 2f);
        TemplateEventManager manager = Template(out GameObject root);
        var button = Event<TemplateEventButton>(root, "open");
        var toB = Event<TemplateEventCamera>(root, "to B");
        toB.cameraTo = b.GetComponent<Camera>();
        TemplateEventAnimations openDoor = Play(root, door);
        // The button's linked events are a camera move to B and the door animation, and listing
        // the button in manager.buttons lets a click by id find it.
        button.linkedEvents = new TemplateEvent[] { toB, openDoor };
        manager.buttons = new[] { button };
        scene.Start();
        // Forty frames let the scene settle. The view is still on A and the door has not started.
        Frames(40);
        Assert.Same(a, k.cameraManager.GetCurrentCamera());
        Assert.False(door.isPlaying);

        k.controlBar.ClickOnButton(new ControlButtonStruct { id = "open" });
        // After 60 frames the camera is still flying while the door is already about 1 s in, so
        // both linked events run side by side rather than one after the other.
        Frames(60);
        Assert.True(k.cameraManager.IsFlying());
        Assert.True(openDoor.IsActive());
        Assert.Equal(1f, Time(door), 1);

        // Once both events end, the view is on B and the door holds its 2 s end frame.
        Assert.True(ServiceScene.Until(() => !openDoor.IsActive() && !toB.IsActive()));
        Assert.Same(b, k.cameraManager.GetCurrentCamera());
        Assert.Equal(2f, Time(door), 3);
    }

    [Fact]
    public void LinkedEventsFollowWhenTheirEventEndsUnlessItIsStartedAlone()
    {
        NewScene();
        Animation door = Animated("Door", 1f);
        Animation light = Animated("Light", 1f);
        Template(out GameObject root);
        TemplateEventAnimations openDoor = Play(root, door);
        TemplateEventAnimations switchOn = Play(root, light);
        openDoor.linkedEvents = new TemplateEvent[] { switchOn };
        scene.Start();

        // Started with no arguments, the door event runs first. At 30 frames the door plays but
        // the light does not, and the light starts only after the door reaches its 1 s end.
        openDoor.StartEvent();
        Frames(30);
        Assert.True(door.isPlaying);
        Assert.False(light.isPlaying);
        Assert.True(ServiceScene.Until(() => light.isPlaying));
        Assert.Equal(1f, Time(door), 3);
        Assert.True(ServiceScene.Until(() => !switchOn.IsActive()));
        // The light is stopped by hand so that the second run below starts with it idle.
        light.Stop();

        // With false as its argument, the door event runs alone, so the light is still idle 30
        // frames after the door event ends.
        openDoor.StartEvent(new object[] { false });
        Assert.True(ServiceScene.Until(() => !openDoor.IsActive()));
        Frames(30);
        Assert.False(light.isPlaying);
    }

    [Fact]
    public void AnAnimationBlendedToItsEndEndsItsEventSoItsLinkedEventsFollow()
    {
        NewScene();
        Animation door = Animated("Door", 1f);
        Animation light = Animated("Light", 1f);
        Template(out GameObject root);
        TemplateEventAnimations openDoor = Play(root, door);
        // SetToEnd with a 0.5 s crossFade blends the door to its end instead of playing it
        // through. The event counts as ended once the blend is done, and that starts the linked
        // light within 120 frames.
        openDoor.settings.setTime = true;
        openDoor.settings.setTimeMode = TemplateEventAnimationsSetTimeMode.SetToEnd;
        openDoor.settings.crossFade = 0.5f;
        openDoor.linkedEvents = new TemplateEvent[] { Play(root, light) };
        scene.Start();

        openDoor.StartEvent();

        Assert.True(ServiceScene.Until(() => light.isPlaying, 120));
        Assert.Equal(1f, Time(door), 3);
        Assert.False(openDoor.IsActive());
    }

    [Fact]
    public void ADelayedEventStartsAfterItsDelayUnlessTheEventsAreReset()
    {
        NewScene();
        Animation door = Animated("Door", 1f);
        TemplateEventManager manager = Template(out GameObject root);
        TemplateEventAnimations openDoor = Play(root, door);
        // A 0.5 s delay is about 30 frames. After 25 frames the door is still idle, and after 35
        // it plays.
        openDoor.delay = 0.5f;
        scene.Start();

        openDoor.StartEvent();
        Frames(25);
        Assert.False(door.isPlaying);
        Frames(10);
        Assert.True(door.isPlaying);
        Assert.True(ServiceScene.Until(() => !openDoor.IsActive()));
        // The door is stopped so the second start below begins with it idle.
        door.Stop();

        openDoor.StartEvent();
        Frames(15);
        // ResetDelay comes at 15 frames, before the delay runs out, and the door stays idle
        // through the next 60 frames.
        manager.ResetDelay();
        Frames(60);
        Assert.False(door.isPlaying);
    }

    [Theory]
    // A camera event leaves only from the cameras it lists, or from all others when the list is negated.
    [InlineData("A", false, true)]
    [InlineData("B", false, false)]
    [InlineData("B", true, true)]
    [InlineData("A", true, false)]
    public void ACameraEventLeavesOnlyFromItsCameras(string from, bool negated, bool leaves)
    {
        NewScene();
        Template(out GameObject root);
        var toB = Event<TemplateEventCamera>(root, "to B");
        toB.cameraTo = b.GetComponent<Camera>();
        // The start list holds one camera. From A, not negated, the event leaves the current
        // camera A for B. From B it stays on A. Negating the list reverses both cases.
        toB.cameraFrom = new[] { (from == "A" ? a : b).GetComponent<Camera>() };
        toB.negateCameraFromMatch = negated;
        scene.Start();

        toB.StartEvent();
        // Two frames let a transition begin. When the event does not leave, there is no
        // transition, so the wait ends at once.
        Frames(2);
        ServiceScene.Until(() => k.cameraManager.GetCurrentTransition() == null);

        Assert.Same(leaves ? b : a, k.cameraManager.GetCurrentCamera());
    }

    [Fact]
    public void ASavedSceneStateBringsBackItsView()
    {
        NewScene();
        GameObject states = scene.Object("Scene States", Vector3.zero);
        SceneStateManager manager = states.AddComponent<SceneStateManager>();
        scene.Start();
        // A button of the control bar, an icon and a tool button, as the project's data gives them.
        kControlButtons.buttons = new[] { new ControlButtonStruct { id = "step", state = true } };
        kControlIcons.icons = new[] { new ControlIconStruct { id = "Grid", visible = true } };
        kToolButtons.buttons = new[] { new ToolButtonStruct { id = "Rotating", visible = true } };
        // The user turns the view.
        Input.touches = new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(Screen.width * 0.1f, 0), deltaTime = 1f / 60f } };
        Frames(1);
        Input.touches = new Touch[0];
        Frames(240);
        Vector3 view = a.transform.position;

        manager.SetState();
        Frames(2);
        // GetJson's text is wrapped in braces so that SetJson receives a whole JSON object.
        string saved = "{" + manager.GetJson() + "}";
        // Moving to B and waiting until B is enabled makes the restore start from the other
        // camera.
        k.cameraManager.Match("B");
        Assert.True(ServiceScene.Until(() => k.cameraManager.GetCurrentTransition() == null && b.IsEnabled()));

        // After SetJson and ApplyState, the waits let the camera's move back finish. A must then
        // be current and within 0.01 of the saved view.
        manager.SetJson(saved);
        manager.ApplyState();
        Frames(5);
        Assert.True(ServiceScene.Until(() => k.cameraManager.GetCurrentTransition() == null));
        Frames(2);

        Assert.Same(a, k.cameraManager.GetCurrentCamera());
        Assert.Equal(0f, Vector3.Distance(view, a.transform.position), 2);
    }

    [Fact]
    public void AProjectOpenedAgainWithASavedStateThatHasNoToolButtonsOrIconsStartsInIt()
    {
        // The author sets the view and saves the state (the state manager's getJson, as in the inspector); the
        // project has no tool buttons or control icons, so the state holds those parts empty.
        var project = new RunningProject();
        project.Start();
        var view = new Vector3(1f, 2f, -10f);
        project.camera.transform.position = view;
        // Setting getJson makes the state manager write its state into json, which one frame later
        // holds it.
        project.player.sceneStateManager.getJson = true;
        Frames(1);
        string saved = project.player.sceneStateManager.json;
        // The patterns allow any whitespace between the braces, so they only require that these
        // two parts are present and empty.
        Assert.Matches("\"toolButtons\" : \\{\\s*\\}", saved);
        Assert.Matches("\"controlIcons\" : \\{\\s*\\}", saved);
        Clear();

        // The project keeps it in its scene states; the application opens it with its start button and that state.
        project = new RunningProject();
        // Adds a Scene States object whose container holds one stored state with the id "saved"
        // and the text just captured.
        project.objects.Add(new JsonObject { ["name"] = "Scene States", ["components"] = new JsonArray(new JsonObject { ["type"] = "SceneStateContainer",
            ["fields"] = new JsonObject { ["serializedData"] = new JsonObject { ["data"] = new JsonArray(new JsonObject { ["id"] = "saved", ["text"] = saved }) } } }) });
        // The locals name the start button, followed after the semicolon by the stored state's id.
        // The camera must reach the saved view within 300 frames, with start as the current
        // button.
        project.Start(locals: "{\"initButton\":\"start;saved\"}");

        Assert.True(FramesUntil(() => Vector3.Distance(view, project.camera.transform.position) < 0.01f, 300));
        Assert.Equal("start", k.controlButtons.GetCurrentButton().id);
    }

    [Theory]
    [InlineData(true, true)]
    // A hidden button is not clicked by its key.
    [InlineData(false, false)]
    public void ANumberKeyClicksTheControlBarButtonInItsPlace(bool visible, bool played)
    {
        NewScene();
        Animation door = Animated("Door", 1f);
        TemplateEventManager manager = Template(out GameObject root);
        root.name = "templateManager";
        var intro = Event<TemplateEventButton>(root, "intro");
        var open = Event<TemplateEventButton>(root, "open");
        open.linkedEvents = new TemplateEvent[] { Play(root, door) };
        manager.buttons = new[] { intro, open };
        scene.WakeBeforeService(root);
        scene.Start();
        // The asserts have key 1 reach the second entry, open, rather than intro. When open is
        // hidden, the same key starts nothing.
        kControlButtons.buttons = new[] { new ControlButtonStruct { id = "intro" }, new ControlButtonStruct { id = "open", visible = visible } };
        // A standalone player runs without test mode (the service's Awake, which turns it off, stops early here
        // at the click arrow, joystick and draw tool prefabs, which are not written).
        k.testMode.enabled = false;

        // The key is held for one frame and then released, and the 30 frames after it give the
        // linked door animation time to start.
        Input.SetKey(KeyCode.Alpha1, true);
        Frames(1);
        Input.SetKey(KeyCode.Alpha1, false);
        Frames(30);

        Assert.Equal(played, door.isPlaying);
    }

    [Theory]
    [InlineData(1, true, false)]
    [InlineData(2, false, true)]
    // With no case for the state, nothing follows.
    [InlineData(3, false, false)]
    public void AGlobalStateSetByOneEventChoosesWhatAnotherStarts(int state, bool doorPlays, bool lightPlays)
    {
        NewScene();
        Animation door = Animated("Door", 1f);
        Animation light = Animated("Light", 1f);
        TemplateEventManager manager = Template(out GameObject root);
        // Two global states, both 0. The events below use only index 1.
        manager.globalStates = new int[2];
        var set = Event<TemplateEventSetGlobalState>(root, "set");
        set.type = TemplateEventCaseGlobalStateType.TemplateManager;
        // The set event writes the test's value into global state 1, and its linked choose event
        // starts the case whose value matches. Here 1 starts the door, 2 starts the light, and 3
        // starts nothing.
        set.templateManagerGlobalState = new TemplateManagerGlobalState { index = 1, value = state };
        var choose = Event<TemplateEventCaseGlobalState>(root, "choose");
        choose.type = TemplateEventCaseGlobalStateType.TemplateManager;
        choose.templateManagerGlobalState.index = 1;
        choose.templateManagerGlobalState.caseEvent = new[]
        {
            new TemplateEventCaseGlobalStateCase { value = 1, events = new TemplateEvent[] { Play(root, door) } },
            new TemplateEventCaseGlobalStateCase { value = 2, events = new TemplateEvent[] { Play(root, light) } },
        };
        set.linkedEvents = new TemplateEvent[] { choose };
        scene.Start();

        set.StartEvent();
        Frames(10);

        Assert.Equal(state, manager.globalStates[1]);
        Assert.Equal(doorPlays, door.isPlaying);
        Assert.Equal(lightPlays, light.isPlaying);
    }

    [Fact]
    public void AnUpdatingGlobalStateCaseStartsItsEventsWhenTheStateComesToItsValue()
    {
        NewScene();
        Animation door = Animated("Door", 1f);
        TemplateEventManager manager = Template(out GameObject root);
        manager.globalStates = new int[2];
        var choose = Event<TemplateEventCaseGlobalState>(root, "choose");
        choose.type = TemplateEventCaseGlobalStateType.TemplateManager;
        // With updateCase set, choose is never started directly. The door starts once global state
        // 1 comes to 1.
        choose.updateCase = true;
        choose.templateManagerGlobalState.index = 1;
        choose.templateManagerGlobalState.caseEvent = new[] { new TemplateEventCaseGlobalStateCase { value = 1, events = new TemplateEvent[] { Play(root, door) } } };
        scene.Start();
        var view = new ControlButtonStruct { id = "view", type = ControlButtonType.Button };
        kControlButtons.buttons = new[] { view };
        k.controlButtons.SetCurrentButton(view);
        Frames(10);
        Assert.False(door.isPlaying);

        // Writing the state directly, with no event, is enough for the door to be playing within
        // 10 frames.
        manager.globalStates[1] = 1;
        Frames(10);

        Assert.True(door.isPlaying);
    }

    [Fact]
    public void AVisibilityEventHidesAndShowsObjectsWithTheirChildrenOrJustTheirRenderers()
    {
        NewScene();
        GameObject lid = scene.Object("Lid", Vector3.zero);
        var handle = new GameObject("Handle");
        handle.transform.SetParent(lid.transform);
        MeshRenderer lidRenderer = lid.AddComponent<MeshRenderer>();
        MeshRenderer handleRenderer = handle.AddComponent<MeshRenderer>();
        Template(out GameObject root);
        TemplateEventSetVisibility Visibility(TemplateEventSetVisibilityType type, TemplateEventSetVisibilityMode mode)
        {
            // Each visibility event has one settings entry that acts on the lid, and its id is
            // made from its type and mode.
            var visibility = Event<TemplateEventSetVisibility>(root, type + " " + mode);
            visibility.settings = new[] { new TemplateEventSetVisibilitySettings { type = type, mode = mode, objects = new[] { lid } } };
            return visibility;
        }
        var hideRenderers = Visibility(TemplateEventSetVisibilityType.Renderer, TemplateEventSetVisibilityMode.Hidden);
        var hideObjects = Visibility(TemplateEventSetVisibilityType.GameObject, TemplateEventSetVisibilityMode.Hidden);
        var showObjects = Visibility(TemplateEventSetVisibilityType.GameObject, TemplateEventSetVisibilityMode.Show);
        scene.Start();

        // The asserts come right after each StartEvent with no frames between, so these events act
        // at once. Hiding renderers leaves both objects active but turns off the lid's renderer
        // and its child's.
        hideRenderers.StartEvent();
        Assert.True(lid.activeSelf && handle.activeSelf);
        Assert.False(lidRenderer.enabled || handleRenderer.enabled);

        hideObjects.StartEvent();
        // Hiding by GameObject makes the lid and its handle inactive.
        Assert.False(lid.activeSelf || handle.activeSelf);

        showObjects.StartEvent();
        // Showing by GameObject makes both the lid and its handle active again.
        Assert.True(lid.activeSelf && handle.activeSelf);
    }
}
