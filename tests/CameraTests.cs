/*
 * Tests camera control in a running service scene. Each test calls NewScene to get a fresh scene
 * with a target at the origin, adds cameras facing that target, sets their fields and then calls
 * scene.Start. It then runs frames and checks camera transforms and the camera manager, reached
 * through k.cameraManager. Touches are written into Input.touches for a single frame and cleared
 * again. Dispose undoes the touch, resolution and orientation changes that some tests make.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Camera control: the scene's cameras under the service's camera manager, switched with a fade, matched by a
/// flight (travel between views), the orbit camera driven by touches, and the camera manager's rules.
/// </summary>
public class CameraTests : PlayerWorld
{
    /// <summary>
    /// Replaced by each NewScene call; Orbit and Walker build on whichever scene is current.
    /// </summary>
    ServiceScene scene;
    /// <summary>
    /// The object every camera looks at, at the origin, so a camera's distance to it is simply the
    /// length of its position.
    /// </summary>
    GameObject target;

    /// <summary>
    /// Needs NewScene first, because it reads both scene and target.
    /// </summary>
    kCameraOrbit Orbit(string name, Vector3 position)
    {
        return scene.Camera<kCameraOrbit>(name, position, target.transform);
    }

    void NewScene()
    {
        scene = new ServiceScene();
        target = scene.Object("Target", Vector3.zero);
    }

    /// <summary>One frame of fingers (1000 px apart) that moved by the deltas.</summary>
    static void Touch(params Vector2[] deltas)
    {
        // One touch per delta, with finger ids 0, 1, … in argument order.
        var touches = new Touch[deltas.Length];
        for (int i = 0; i < deltas.Length; i++)
        {
            // Fingers sit 1000 px apart along x, so two fingers are at 600 and 1600. Each reports
            // the delta as its movement over one 1/60 s frame.
            touches[i] = new Touch { fingerId = i, phase = TouchPhase.Moved, position = new Vector2(600 + 1000 * i, 300), deltaPosition = deltas[i], deltaTime = 1f / 60f };
        }
        // The touches are set for exactly one frame and then cleared, so the drag is applied once
        // and later frames see no fingers.
        Input.touches = touches;
        EngineLoop.RunFrame(1f / 60f);
        Input.touches = new Touch[0];
    }

    /// <summary>
    /// Some tests change the touches, the resolution and the orientation, so these are reset to no
    /// touches and a 1280x720 landscape screen before the base cleanup.
    /// </summary>
    public override void Dispose()
    {
        Input.touches = new Touch[0];
        Screen.SetResolution(1280, 720, true);
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        base.Dispose();
    }

    [Fact]
    public void OrbitCameraTurnsAroundItsTargetWithADrag()
    {
        NewScene();
        kCameraOrbit orbit = Orbit("Orbit", new Vector3(0, 0, -10));
        scene.Start();

        // A drag over the whole screen width turns 220 degrees.
        Touch(new Vector2(Screen.width * 0.1f, 0));
        // The one-frame drag is followed by 240 frames, so the orbit has settled before its angle
        // is read.
        Frames(240);

        // A tenth of the screen width at 220 degrees per width gives 0.1 × 220 = 22 degrees of
        // yaw.
        Assert.Equal(22f, orbit.transform.eulerAngles.y, 1);
        // The turn keeps the radius the camera started with: 10 units from the target.
        Assert.Equal(10f, Vector3.Distance(orbit.transform.position, target.transform.position), 2);
        // Yawed 22 degrees around the origin from (0, 0, -10), the camera sits at x = -10 · sin
        // 22° ≈ -3.75.
        Assert.Equal(-10f * Mathf.Sin(22f * Mathf.Deg2Rad), orbit.transform.position.x, 2);
    }

    [Fact]
    public void OrbitStaysWithinItsLimitsAndZoomWithinItsDistances()
    {
        NewScene();
        kCameraOrbit orbit = Orbit("Orbit", new Vector3(0, 0, -10));
        // The X limits bound the yaw, as the eulerAngles.y check below shows, and the zoom limits
        // bound the distance to the target.
        orbit.orbitMinimumX = -30;
        orbit.orbitMaximumX = 30;
        orbit.zoomPositionMinimum = 5;
        orbit.zoomPositionMaximum = 20;
        scene.Start();

        // A full-width drag asks for 220 degrees, far beyond the 30-degree maximum.
        Touch(new Vector2(Screen.width, 0));
        // Fingers spreading from 200 to 1000 px apart zoom in past the minimum distance.
        Touch(new Vector2(-400, 0), new Vector2(400, 0));
        Frames(300);

        // The yaw is clamped to orbitMaximumX.
        Assert.Equal(30f, orbit.transform.eulerAngles.y, 1);
        // Zooming in past the minimum stops at zoomPositionMinimum, 5 units.
        Assert.Equal(5f, Vector3.Distance(orbit.transform.position, target.transform.position), 2);
    }

    [Fact]
    public void SwitchFadesToTheOtherCameraAndLeavesOnlyItEnabled()
    {
        NewScene();
        kCameraOrbit a = Orbit("A", new Vector3(0, 0, -10));
        kCameraOrbit b = Orbit("B", new Vector3(10, 5, 0));
        scene.Start();
        kCameraManager manager = k.cameraManager;
        // After Start only the first camera created is enabled.
        Assert.True(a.IsEnabled());
        Assert.False(b.IsEnabled());

        manager.Switch("B", FadingMethod.SolidColor);
        // ServiceScene.Until's result is asserted, so a condition that never holds fails the test.
        // The fade is first seen running and then seen finished.
        Assert.True(ServiceScene.Until(() => manager.IsFading()));
        Assert.True(ServiceScene.Until(() => !manager.IsFading()));

        // Indexes follow creation order, so B, created second, is index 1.
        Assert.Equal(1, manager.cameraIndex);
        Assert.Same(b, manager.GetCurrentCamera());
        Assert.True(b.IsEnabled());
        Assert.False(a.IsEnabled());
    }

    [Fact]
    public void MatchFliesTheCameraToTheOtherViewThenHandsOver()
    {
        NewScene();
        kCameraOrbit a = Orbit("A", new Vector3(0, 0, -10));
        kCameraOrbit b = Orbit("B", new Vector3(10, 5, 0));
        scene.Start();
        kCameraManager manager = k.cameraManager;

        // Match starts a flight rather than a fade, and the flight moves camera A's own transform.
        manager.Match(1);
        Assert.True(ServiceScene.Until(() => manager.IsFlying()));
        // Thirty frames into the flight, A is more than 0.5 units from both its start and B's
        // view, so it is moving through the space between them.
        Frames(30);
        Vector3 halfway = a.transform.position;
        Assert.True(Vector3.Distance(halfway, new Vector3(0, 0, -10)) > 0.5f);
        Assert.True(Vector3.Distance(halfway, new Vector3(10, 5, 0)) > 0.5f);
        Assert.True(ServiceScene.Until(() => !manager.IsFlying()));
        // Two more frames let the handover to B complete after the flight ends.
        Frames(2);

        Assert.Same(b, manager.GetCurrentCamera());
        Assert.True(b.IsEnabled());
        Assert.False(a.IsEnabled());
        Assert.Equal(0f, Vector3.Distance(new Vector3(10, 5, 0), b.transform.position), 3);
        // The camera that flew is back at its own view for the next time.
        Assert.Equal(0f, Vector3.Distance(new Vector3(0, 0, -10), a.transform.position), 3);
    }

    [Theory]
    [InlineData(2)]
    [InlineData(-1)]
    public void AnIndexOfNoCameraIsRolledBack(int index)
    {
        NewScene();
        Orbit("A", new Vector3(0, 0, -10));
        Orbit("B", new Vector3(10, 5, 0));
        scene.Start();

        // With two cameras, index 2 is one past the end and -1 is below the start; both are
        // written straight into the field.
        k.cameraManager.cameraIndex = index;
        Frames(2);

        // The manager puts the index back to 0 and starts neither a fade nor a flight.
        Assert.Equal(0, k.cameraManager.cameraIndex);
        Assert.False(k.cameraManager.IsFading() || k.cameraManager.IsFlying());
    }

    [Fact]
    public void ACameraIndexSetFromOutsideSwitchesToThatCamera()
    {
        NewScene();
        Orbit("A", new Vector3(0, 0, -10));
        kCameraOrbit b = Orbit("B", new Vector3(10, 5, 0));
        // B is given its own fading method before the index is set from outside.
        b.fadingMethod = FadingMethod.CameraView;
        scene.Start();

        k.cameraManager.cameraIndex = 1;
        // The test waits until B is enabled and no fade is running.
        Assert.True(ServiceScene.Until(() => b.IsEnabled() && !k.cameraManager.IsFading()));

        Assert.Equal(1, k.cameraManager.cameraIndex);
    }

    [Fact]
    public void CamerasFoundInTheSceneAreListedByNameWithoutTheLoaderCamera()
    {
        NewScene();
        // The cameras are created as b, A, Loader; the expected list is A then b, so the manager
        // orders them by name.
        var b = scene.Camera<kCameraAnimated>("b view", new Vector3(10, 5, 0), target.transform);
        var a = scene.Camera<kCameraAnimated>("A view", new Vector3(0, 0, -10), target.transform);
        var loader = scene.Camera<kCameraAnimated>("Loader Camera", new Vector3(0, 0, -20), target.transform);
        // Emptying the list makes the manager find the cameras in the scene itself.
        scene.cameraManager.cameras = new kCameraControl[0];
        // The cameras are woken before the service, so they already exist when the manager
        // searches.
        foreach (kCameraControl camera in new kCameraControl[] { a, b, loader }) scene.WakeBeforeService(camera.gameObject);
        scene.Start();

        // The "Loader Camera" is left out of the list.
        Assert.Equal(new kCameraControl[] { a, b }, k.cameraManager.cameras);
    }

    /// <summary>
    /// Waits for a flight to begin, then counts 1/60 s frames until it ends. The cap of 1000
    /// returns instead of looping forever if the flight never ends.
    /// </summary>
    static int FramesToArrive(kCameraManager manager)
    {
        Assert.True(ServiceScene.Until(() => manager.IsFlying()));
        int frames = 0;
        while (manager.IsFlying() && frames < 1000)
        {
            EngineLoop.RunFrame(1f / 60f);
            frames++;
        }
        return frames;
    }

    [Fact]
    public void AskingAgainForTheSameFlightSpeedsItUp()
    {
        NewScene();
        Orbit("A", new Vector3(0, 0, -10));
        Orbit("B", new Vector3(10, 5, 0));
        scene.Start();
        kCameraManager manager = k.cameraManager;

        manager.Match(1);
        int once = FramesToArrive(manager);
        // Ten frames outlast the change lock that follows a transition, which is gone eight frames
        // after it ends, so the next Match is not refused.
        Frames(10);
        // The same request is made twice in a row, which should make the flight faster.
        manager.Match(0);
        manager.Match(0);
        int twice = FramesToArrive(manager);

        Assert.Equal(0, manager.cameraIndex);
        // The second flight should take about 1/1.5 of the frames of the first. For example, once
        // = 90 accepts 56 to 64 frames.
        Assert.InRange(twice, once / 1.5f - 4, once / 1.5f + 4);
    }

    [Fact]
    public void CameraChangesAreLockedDuringATransitionAndShortlyAfter()
    {
        NewScene();
        Orbit("A", new Vector3(0, 0, -10));
        Orbit("B", new Vector3(10, 5, 0));
        scene.Start();
        kCameraManager manager = k.cameraManager;
        // No lock is active before any transition.
        Assert.False(manager.IsCameraChangeLockActive());

        manager.Match(1);
        Frames(2);
        Assert.True(manager.IsCameraChangeLockActive());
        // The lock holds while the transition runs and is still active five frames after it ends.
        Assert.True(ServiceScene.Until(() => manager.GetCurrentTransition() == null));
        Frames(5);
        Assert.True(manager.IsCameraChangeLockActive());
        Frames(3);
        // Eight frames after the transition the lock is released.
        Assert.False(manager.IsCameraChangeLockActive());
    }

    [Fact]
    public void OrbitCameraLookingUpAtItsTargetKeepsItsViewWithinItsPitchLimits()
    {
        NewScene();
        // From below the target it looks up about 11 degrees, well within its limits.
        kCameraOrbit orbit = Orbit("Orbit", new Vector3(0, -2, -10));
        // The pitch limits of ±30 degrees contain the roughly 11 degrees (atan 2/10) at which this
        // camera looks up.
        orbit.orbitMinimumY = -30;
        orbit.orbitMaximumY = 30;
        scene.Start();
        Frames(60);

        // After a second of frames the camera has not been pulled out of its pitch, so its height
        // and depth are unchanged.
        Assert.Equal(-2f, orbit.transform.position.y, 2);
        Assert.Equal(-10f, orbit.transform.position.z, 2);
    }

    /// <summary>
    /// Builds a first-person rig: a 100×0.2×100 floor whose top is at y 0.1, and a player at y 1.1
    /// with a CharacterController. The camera sits at eye height 1.7 and looks at a point 5 units
    /// ahead along +z.
    /// </summary>
    kCameraFirstPerson Walker(out GameObject player)
    {
        NewScene();
        scene.Object("Floor", Vector3.zero).AddComponent<BoxCollider>().size = new Vector3(100, 0.2f, 100);
        player = scene.Object("Player", new Vector3(0, 1.1f, 0));
        var controller = player.AddComponent<CharacterController>();
        GameObject look = scene.Object("Look", new Vector3(0, 1.7f, 5));
        var walker = scene.Camera<kCameraFirstPerson>("Walker", new Vector3(0, 1.7f, 0), look.transform);
        // The camera is parented to the player, so walking moves the player and the camera rides
        // along.
        walker.transform.SetParent(player.transform);
        // The controller must be assigned before scene.Start.
        walker.controller = controller;
        scene.Start();
        return walker;
    }

    [Fact]
    public void FirstPersonCameraWalksAndTurnsWithTheVirtualJoystick()
    {
        kCameraFirstPerson walker = Walker(out GameObject player);

        // The on-screen joystick sends move and turn as floats.
        k.events.DoJoystickMoveTurn(walker.gameObject, 1f, 0f);
        Frames(60);
        // One second at full forward must move the player between 4.5 and 5.1 units along z.
        Assert.InRange(player.transform.position.z, 4.5f, 5.1f);
        // The player stays on the floor at its starting height.
        Assert.Equal(1.1f, player.transform.position.y, 2);
        // Moving forward alone does not change the yaw.
        Assert.Equal(0f, walker.transform.eulerAngles.y, 1);

        // Turning alone leaves z where it was and yaws the player 55 to 75 degrees in one second.
        k.events.DoJoystickMoveTurn(walker.gameObject, 0f, 1f);
        Frames(60);
        Assert.InRange(player.transform.position.z, 4.5f, 5.1f);
        Assert.InRange(walker.transform.eulerAngles.y, 55f, 75f);
    }

    [Fact]
    public void LiftingTheFingerFromTheVirtualJoystickStopsTheTurn()
    {
        kCameraFirstPerson walker = Walker(out _);
        Assert.True(k.virtualJoystick.IsAttached());
        // The stick's position is taken as a viewport point and converted to the screen point
        // where the touches start.
        Vector2 origin = walker.GetComponent<Camera>().ViewportToScreenPoint(k.virtualJoystick.GetStick().transform.position);

        // Press the stick, drag it right, lift the finger.
        foreach (var (phase, x) in new[] { (TouchPhase.Began, 0f), (TouchPhase.Moved, 15f), (TouchPhase.Ended, 15f) })
        {
            Input.touches = new[] { new Touch { phase = phase, position = origin + new Vector2(x, 0) } };
            EngineLoop.RunFrame(1f / 60f);
        }
        // The finger has been lifted; any touches are cleared so later frames see none.
        Input.touches = new Touch[0];
        // After 120 frames the yaw is read, and it must not change over the next 60 frames.
        Frames(120);
        float yaw = walker.transform.eulerAngles.y;
        Frames(60);

        Assert.Equal(yaw, walker.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void AFloorPointIsWalkedToUntilItIsWithinTheTriggerDistance()
    {
        kCameraFirstPerson walker = Walker(out GameObject player);

        // The point is on the floor's top surface, 12 units along +x from the player.
        walker.WalkTo(new Vector3(12, 0.1f, 0));
        Frames(30);
        // Half a second in, the walk is still going on.
        Assert.True(walker.IsWalking());
        Assert.True(ServiceScene.Until(() => !walker.IsWalking()));

        Vector3 reached = player.transform.position;
        // The player stops between 4.5 and 5 units short of the point, the trigger distance.
        Assert.InRange(Vector3.Distance(reached, new Vector3(12, 0.1f, 0)), 4.5f, 5f);
        // The walk is a straight line along x, so z stays 0.
        Assert.Equal(0f, reached.z, 2);
        // It turned to face where it walked.
        Assert.Equal(90f, walker.transform.eulerAngles.y, 0);
    }

    [Fact]
    public void FirstPersonCameraWalksToTheFloorPointClickedWithTheMouse()
    {
        kCameraFirstPerson walker = Walker(out GameObject player);
        walker.clickSettings.floorLayer = 1;

        // The click lands on the screen point of the floor spot 12 units straight ahead.
        ClickAt(walker.GetComponent<Camera>().WorldToScreenPoint(new Vector3(0, 0.1f, 12)));
        Assert.True(walker.IsWalking());
        Assert.True(ServiceScene.Until(() => !walker.IsWalking()));

        // Stopping about the trigger distance short of z 12 leaves the player between z 6.5 and 8.
        Assert.InRange(player.transform.position.z, 6.5f, 8f);
        // The walk is straight ahead, so x stays 0.
        Assert.Equal(0f, player.transform.position.x, 2);
    }

    [Fact]
    public void AnimatedCameraKeepsLookingAtItsTargetWhileItMoves()
    {
        NewScene();
        kCameraAnimated animated = scene.Camera<kCameraAnimated>("Animated", new Vector3(0, 0, -10), target.transform);
        scene.Start();

        // Its animation carries it around.
        animated.transform.position = new Vector3(6, 3, 2);
        // A single frame is enough for the camera to face the target again.
        Frames(1);

        Vector3 toTarget = (target.transform.position - animated.transform.position).normalized;
        // The camera's forward must be within half a degree of the direction to the target.
        Assert.True(Vector3.Angle(animated.transform.forward, toTarget) < 0.5f);
    }

    [Fact]
    public void MatchWithAnAnimatedCameraSwitchesInsteadOfFlying()
    {
        NewScene();
        kCameraOrbit a = Orbit("A", new Vector3(0, 0, -10));
        // A is given a solid-colour fade, and the animated camera at index 1 cannot be flown to.
        a.fadingMethod = FadingMethod.SolidColor;
        kCameraAnimated animated = scene.Camera<kCameraAnimated>("Animated", new Vector3(10, 5, 0), target.transform);
        scene.Start();

        k.cameraManager.Match(1);
        Assert.True(ServiceScene.Until(() => k.cameraManager.IsFading()));
        // A fade is seen running and no flight is started.
        Assert.False(k.cameraManager.IsFlying());
        Assert.True(ServiceScene.Until(() => !k.cameraManager.IsFading()));

        Assert.Same(animated, k.cameraManager.GetCurrentCamera());
        // A is exactly where it started, because nothing flew it.
        Assert.Equal(new Vector3(0, 0, -10), a.transform.position);
    }

    [Fact]
    public void ATravelPathLeadsTheFlightThroughItsWaypoints()
    {
        NewScene();
        kCameraOrbit a = Orbit("A", new Vector3(0, 0, -10));
        kCameraOrbit b = Orbit("B", new Vector3(10, 0, 0));
        // The waypoint is 20 units up, far above both views, which are at height 0.
        GameObject waypoint = scene.Object("Over the top", new Vector3(8, 20, -8));
        // The object is named "Main Template", like the template object in the link test.
        GameObject template = scene.Object("Main Template", Vector3.zero);
        CameraTravelManager travel = template.AddComponent<CameraTravelManager>();
        var path = new CameraTravelManagerDataStruct();
        // The path applies only to flights from A to B.
        path.fromCameras = new kCameraControl[] { a };
        path.toCameras = new kCameraControl[] { b };
        path.path = new[] { new CameraTravelManagerPathPointStruct { pathPoint = waypoint.transform } };
        travel.data = new[] { path };
        scene.Start();
        // The template is one of the event receivers, as its event manager registers it.
        k.events.AddToReceivers(template, MessageSendingMethod.Broadcast, false);

        // The highest y reached by A is recorded during its flight.
        float highest = 0f;
        k.cameraManager.Match(1);
        Assert.True(ServiceScene.Until(() => k.cameraManager.IsFlying()));
        while (k.cameraManager.IsFlying())
        {
            Frames(1);
            highest = Mathf.Max(highest, a.transform.position.y);
        }
        // Back the same way, with the path reversed.
        Frames(10);
        float highestBack = 0f;
        k.cameraManager.Match(0);
        Assert.True(ServiceScene.Until(() => k.cameraManager.IsFlying()));
        while (k.cameraManager.IsFlying())
        {
            Frames(1);
            // On the way back it is B that flies, so its height is the one tracked.
            highestBack = Mathf.Max(highestBack, b.transform.position.y);
        }

        // Both peaks reach 15 to 21 units, near the waypoint's height of 20, so the flight in each
        // direction passes by the waypoint.
        Assert.InRange(highest, 15f, 21f);
        Assert.InRange(highestBack, 15f, 21f);
        Assert.Same(a, k.cameraManager.GetCurrentCamera());
    }

    /// <summary>
    /// Each row gives a link type, the transition it should start and that transition's fade
    /// method. Match has no fader, and the row without a link expects no transition at all.
    /// </summary>
    [Theory]
    [InlineData(CameraLinkManagerSwitchType.Match, TransitionType.Match, null)]
    [InlineData(CameraLinkManagerSwitchType.SolidColorFade, TransitionType.Switch, FadingMethod.SolidColor)]
    [InlineData(CameraLinkManagerSwitchType.ViewFade, TransitionType.Switch, FadingMethod.CameraView)]
    [InlineData(CameraLinkManagerSwitchType.TextureFade, TransitionType.Switch, FadingMethod.Texture)]
    [InlineData(null, null, null)]
    public void TheCameraLinkChoosesHowToGoToTheOtherView(CameraLinkManagerSwitchType? link, TransitionType? transition, FadingMethod? fade)
    {
        NewScene();
        kCameraOrbit a = Orbit("A", new Vector3(0, 0, -10));
        kCameraOrbit b = Orbit("B", new Vector3(10, 5, 0));
        GameObject template = scene.Object("Main Template", Vector3.zero);
        template.AddComponent<CameraMovementManager>();
        CameraLinkManager links = template.AddComponent<CameraLinkManager>();
        var fromA = new CameraLinkManagerData { camera = a.GetComponent<Camera>() };
        // Without a link the camera is switched to at once.
        if (link != null) fromA.AddLink(b.GetComponent<Camera>(), link.Value);
        // Both cameras have link data, but only A's holds a link.
        links.data = new[] { fromA, new CameraLinkManagerData { camera = b.GetComponent<Camera>() } };
        scene.Start();

        links.SwitchCamera("B");
        // The test waits for either a running transition or B already current; the no-link row
        // never shows a transition.
        Assert.True(ServiceScene.Until(() => k.cameraManager.GetCurrentTransition() != null || k.cameraManager.GetCurrentCamera() == b));
        TransitionStruct current = k.cameraManager.GetCurrentTransition();
        Assert.Equal(transition, current?.transitionType);
        // A transition without a fader reports null here, as in the Match row.
        Assert.Equal(fade, current != null && current.fader ? current.fader.method : (FadingMethod?)null);
        // Every row ends with B current once the transition is over.
        Assert.True(ServiceScene.Until(() => k.cameraManager.GetCurrentTransition() == null));

        Assert.Same(b, k.cameraManager.GetCurrentCamera());
    }

    [Fact]
    public void TheCornerViewShowsWhileItsHostCameraIsCurrent()
    {
        NewScene();
        kCameraOrbit a = Orbit("A", new Vector3(0, 0, -10));
        Orbit("B", new Vector3(10, 5, 0));
        GameObject cornerView = scene.Object("Corner View", new Vector3(0, 30, 0));
        Camera cornerRender = cornerView.AddComponent<Camera>();
        GameObject handlerObject = scene.Object("Corner Camera Handler", Vector3.zero);
        CornerCameraHandler handler = handlerObject.AddComponent<CornerCameraHandler>();
        // The "Map" corner view is hosted by A only.
        var corner = new CornerCameraClass { name = "Map", renderCamera = cornerRender, hostCameras = new kCameraControl[] { a } };
        handler.cameras = new[] { corner };
        scene.Start();
        // Sixty frames let the corner view fade fully in while A is current.
        Frames(60);

        Assert.Equal(1f, corner.GetAlpha());
        Assert.True(cornerRender.enabled);

        k.cameraManager.Switch("B", FadingMethod.CameraView);
        Assert.True(ServiceScene.Until(() => k.cameraManager.GetCurrentTransition() == null));
        // Thirty frames after switching to B, which is not a host, the corner view is fully faded
        // out and its render camera is disabled.
        Frames(30);

        Assert.Equal(0f, corner.GetAlpha());
        Assert.False(cornerRender.enabled);

        k.cameraManager.Switch("A", FadingMethod.CameraView);
        // Switching back to host A restores full alpha and re-enables the render camera.
        Assert.True(ServiceScene.Until(() => k.cameraManager.GetCurrentTransition() == null));
        Frames(30);
        Assert.Equal(1f, corner.GetAlpha());
        Assert.True(cornerRender.enabled);
    }

    [Fact]
    public void TurningTheScreenToPortraitAppliesTheCamerasPortraitView()
    {
        NewScene();
        kCameraOrbit orbit = Orbit("Orbit", new Vector3(0, 0, -10));
        scene.Start();
        // The camera manager keeps a view for each orientation; the 1280x720 screen takes the landscape one.
        k.cameraManager.KeepCameraViewSize();
        Assert.Equal(10f, Vector3.Distance(orbit.transform.position, target.transform.position), 2);

        // The device turns: the screen is now narrower than tall, and the portrait view backs off to fit it.
        Screen.SetResolution(720, 1280, true);
        Screen.orientation = ScreenOrientation.Portrait;
        // Two frames are enough for the manager to apply the portrait view.
        Frames(2);

        // In portrait the camera ends up more than twice its landscape distance of 10 units.
        Assert.True(Vector3.Distance(orbit.transform.position, target.transform.position) > 20f);
    }

    [Fact]
    public void RestrictionPointsLimitTheZoomOfTheCameraThatTheManagerFindsItself()
    {
        NewScene();
        kCameraOrbit orbit = Orbit("Orbit", new Vector3(0, 0, -10));
        // The manager sits on the camera with its cam left unassigned; its one point allows 5 to 8 units.
        CameraRestrictionManager restriction = orbit.gameObject.AddComponent<CameraRestrictionManager>();
        restriction.dampening = 0;
        var point = new GameObject("Point");
        // The point is a child of the camera, placed 8 units from the target.
        point.transform.SetParent(orbit.transform);
        point.transform.position = new Vector3(0, 0, -8);
        CameraRestrictionPoint limits = point.AddComponent<CameraRestrictionPoint>();
        limits.minDistance = 5;
        limits.maxDistance = 8;
        limits.yMinLimit = -30;
        limits.yMaxLimit = 30;
        scene.Start();
        Frames(120);

        // The camera starts at 10 units, beyond the point's maxDistance of 8, and is brought in to
        // 8.
        Assert.Equal(8f, Vector3.Distance(orbit.transform.position, target.transform.position), 1);
    }

    [Fact]
    public void ACameraGroupPrintedAndLoadedAgainKeepsACameraWhoseNameHasASpace()
    {
        // "Main Camera" is the name with a space in it that has to survive printing and loading.
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        ButtonSettingsHandler handler = new GameObject("Button Settings Handler").AddComponent<ButtonSettingsHandler>();
        handler.data = new[] { new ButtonSettingsHandlerData { id = "overview", cameras = new[] { camera } } };
        string printed = null;
        // The handler keeps the last logged message, which is where PrintConfig's output is
        // captured.
        Application.logMessageReceived += (text, stack, type) => printed = text;

        handler.PrintConfig();
        // Loading the printed text replaces the data.
        handler.LoadConfig(printed);

        // The loaded group still holds the same camera object.
        Assert.Equal(new[] { camera }, handler.data[0].cameras);
    }
}
