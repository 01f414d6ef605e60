/*
 * Builds small worlds through ServiceScene, runs engine frames, and checks what the character
 * components do: a non-player character's attention and its split of a turn between eyes and neck,
 * path curve sampling and point swaps, path walking that stops for obstacles, the dinosaur
 * controller and its game manager's timings, a vertex repaint on shared meshes, and soldiers
 * dropped onto the ground. Player, Character and Path create objects through the `scene` field, so
 * a test must assign it first; Dinosaur assigns it itself. Each test builds its objects, then
 * calls Start, then runs frames before asserting.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Non-player characters and character controllers: a character that notices the player's first-person
/// camera, a character led along a path curve, and the dinosaur game's character and round.
/// </summary>
public class CharacterTests : PlayerWorld
{
    /// <summary>
    /// Assigned by each test, or by Dinosaur, before any helper uses it; Player, Character and Path
    /// dereference it, so calling them first throws a NullReferenceException.
    /// </summary>
    ServiceScene scene;

    public override void Dispose()
    {
        // Clears the keys and axes the tests pressed before the base class tears the world down,
        // so a key left held by a failed assertion does not carry into the next test.
        Input.ResetInputAxes();
        base.Dispose();
    }

    /// <summary>The player: a first-person camera on a character controller standing on a floor, looking along the yaw.</summary>
    kCameraFirstPerson Player(Vector3 feet, float yaw)
    {
        // The floor is centred on the origin and 0.2 high, so its top lies at y 0.1, just under
        // the player's feet.
        scene.Object("Floor", Vector3.zero).AddComponent<BoxCollider>().size = new Vector3(100, 0.2f, 100);
        // The controller's body is centred 1.1 above the feet, while the eyes (the camera) sit
        // higher at 1.55.
        GameObject player = scene.Object("Player", feet + new Vector3(0, 1.1f, 0));
        var controller = player.AddComponent<CharacterController>();
        Quaternion turn = Quaternion.Euler(0, yaw, 0);
        // A look target five units ahead along the yaw at eye height. For example, feet at (0,0,3)
        // with yaw 180 put it at (0,1.55,-2), so the camera faces a character standing at the
        // origin.
        GameObject look = scene.Object("Look", feet + new Vector3(0, 1.55f, 0) + turn * Vector3.forward * 5);
        var walker = scene.Camera<kCameraFirstPerson>("Walker", feet + new Vector3(0, 1.55f, 0), look.transform);
        // Parenting the camera to the controller's object makes the camera move with the body when
        // Walk drives the controller.
        walker.transform.SetParent(player.transform);
        walker.controller = controller;
        return walker;
    }

    /// <summary>
    /// A character as its scene holds it: the bones its Setup found in the editor (head, neck, eyes) and the
    /// player's camera it watches, then the pivots and path that Setup builds.
    /// </summary>
    NonPlayerCharacterController Character(Vector3 position, kCameraFirstPerson player)
    {
        GameObject npc = scene.Object("NPC", position);
        var controller = npc.AddComponent<NonPlayerCharacterController>();
        // Head at 1.6 and neck at 1.5 above the character's feet; the eyes are children of the
        // head, so their small offsets are relative to the head.
        controller.headBiped = Bone("Head", npc.transform, new Vector3(0, 1.6f, 0));
        controller.neck = Bone("Neck", npc.transform, new Vector3(0, 1.5f, 0));
        controller.leftEye = Bone("Left Eye", controller.headBiped, new Vector3(-0.03f, 0.05f, 0.08f));
        controller.rightEye = Bone("Right Eye", controller.headBiped, new Vector3(0.03f, 0.05f, 0.08f));
        // The attention settings watch this camera, so the character reacts to the player's view
        // and position.
        controller.attentionSettings.characterCamera = player.GetComponent<Camera>();
        controller.characterHeight = 1.8f;
        // Setup is called by hand only after the bones, the camera and the height are assigned,
        // because it builds its pivots and path from them.
        controller.Setup();
        return controller;
    }

    /// <summary>
    /// SetParent keeps the world position, but localPosition is set afterwards, so the given offset
    /// is always relative to the parent.
    /// </summary>
    static Transform Bone(string name, Transform parent, Vector3 localPosition)
    {
        Transform bone = new GameObject(name).transform;
        bone.SetParent(parent);
        bone.localPosition = localPosition;
        return bone;
    }

    /// <summary>
    /// Pushes the move axis and waits through ServiceScene.Until for the condition, failing the
    /// test if it never comes true. It then releases the stick and runs two frames so the walker
    /// comes to rest before the caller asserts.
    /// </summary>
    static void Walk(kCameraFirstPerson walker, float move, System.Func<bool> until)
    {
        // The turn stays at zero, so the walker moves only along its current facing; a negative
        // move walks backwards.
        k.events.DoJoystickMoveTurn(walker.gameObject, move, 0f);
        Assert.True(ServiceScene.Until(until));
        k.events.DoJoystickMoveTurn(walker.gameObject, 0f, 0f);
        Frames(2);
    }

    [Fact]
    public void ACharacterWatchesThePlayerAndShowsItsWindowWhileThePlayerIsClose()
    {
        scene = new ServiceScene();
        kCameraFirstPerson player = Player(new Vector3(0, 0, 3), 180);
        NonPlayerCharacterController npc = Character(Vector3.zero, player);
        scene.Start();
        // A few frames let the character notice the camera and parent its look target to the
        // player.
        Frames(5);
        Assert.Same(player.transform, npc.lookTarget.parent);
        Assert.False(npc.interfaceSettings.IsShown());

        // The player starts three units away facing the character; walking until z drops below 0.8
        // brings the face close enough for the window to open.
        Walk(player, 1f, () => player.transform.position.z < 0.8f);
        Frames(10);
        Assert.Same(player.transform, npc.lookTarget.parent);
        Assert.True(npc.interfaceSettings.IsShown());

        // Stepping back a little keeps the window: it hides only when the face gets much smaller.
        Walk(player, -1f, () => player.transform.position.z > 1.5f);
        Assert.True(npc.interfaceSettings.IsShown());
        // Between 1.5 and 2.4 units the window closes. Opening close in and closing only well
        // farther out keeps it from flickering at a single distance.
        Walk(player, -1f, () => player.transform.position.z > 2.4f);
        Assert.False(npc.interfaceSettings.IsShown());

        // Out of its reach, it soon looks elsewhere.
        Walk(player, -1f, () => player.transform.position.z > 5f);
        // Beyond five units the attention type becomes Ignore.
        Assert.Equal(NonPlayerCharacterControllerAttentionType.Ignore, npc.attentionSettings.attentionType);
        // Runs at most 60 quarter-second frames (15 seconds) and stops early as soon as the look
        // target leaves the player.
        for (int i = 0; i < 60 && npc.lookTarget.parent == player.transform; i++) EngineLoop.RunFrame(0.25f);
        Assert.StartsWith("randomLookAtObject_", npc.lookTarget.parent.name);
    }

    /// <summary>
    /// The player stands one unit away at the given angle round the vertical axis and faces back.
    /// For example, at 30 the eyes take the first 10 and the neck the other 20. At 60 the eyes and
    /// neck together pass 10 + 35 = 45, so the eyes go on to 22 and the neck takes the remaining
    /// 38. A negative angle mirrors the split.
    /// </summary>
    [Theory]
    // Up to 10 degrees the eyes turn alone, then the neck up to 35, then the eyes up to 22 and the neck up to 45.
    [InlineData(8f, 8f, 0f)]
    [InlineData(30f, 10f, 20f)]
    [InlineData(60f, 22f, 38f)]
    [InlineData(-60f, -22f, -38f)]
    public void ATurnTowardsThePlayerIsSharedBetweenEyesAndNeck(float angle, float eyes, float neck)
    {
        scene = new ServiceScene();
        // A point on the unit circle: an angle of 8 gives roughly (0.139, 0, 0.990).
        Vector3 feet = Quaternion.Euler(0, angle, 0) * Vector3.forward;
        kCameraFirstPerson player = Player(feet, angle + 180);
        NonPlayerCharacterController npc = Character(Vector3.zero, player);
        scene.Start();
        Frames(5);

        Assert.Same(player.transform, npc.lookTarget.parent);
        // The x component holds the turn around the vertical axis, checked to one decimal place.
        Assert.Equal(angle, npc.targetRotation.x, 1);
        Assert.Equal(eyes, npc.eyeRotation.x, 1);
        Assert.Equal(neck, npc.neckRotation.x, 1);
    }

    /// <summary>A path curve through the points, its data worked out as the editor leaves it in the scene.</summary>
    PathCurve Path(params Vector3[] points)
    {
        // Each point is appended by AddPoint, moved into place and made its own anchor.
        // UpdateCurveData then computes the curve data that GetCurveLength and GetPosition read.
        GameObject curve = scene.Object("Path", Vector3.zero);
        PathCurve path = curve.AddComponent<PathCurve>();
        foreach (Vector3 position in points)
        {
            path.AddPoint();
            PathCurvePoint point = path.points[path.points.Length - 1];
            point.transform.position = position;
            point.data.anchor = point.transform;
            point.data.anchorPosition = position;
        }
        path.UpdateCurveData();
        return path;
    }

    [Fact]
    public void APathCurveGoesThroughItsPointsEvenlyByDistance()
    {
        scene = new ServiceScene();
        PathCurve path = Path(new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(0, 0, 20));

        // Three collinear points ten apart give a length of 20. A parameter of 0.25 therefore
        // lands 5 units along, at (0,0,5), checked to one decimal place.
        Assert.Equal(20f, path.GetCurveLength(), 2);
        Assert.Equal(0f, Vector3.Distance(Vector3.zero, path.GetPosition(0f)), 2);
        Assert.Equal(0f, Vector3.Distance(new Vector3(0, 0, 5), path.GetPosition(0.25f)), 1);
        Assert.Equal(0f, Vector3.Distance(new Vector3(0, 0, 20), path.GetPosition(1f)), 2);
    }

    /// <summary>
    /// Swapping point 1 with the next and swapping point 2 with the previous both exchange the
    /// middle pair, giving the order 0, 2, 1, 3.
    /// </summary>
    [Theory]
    [InlineData(1, true)]
    [InlineData(2, false)]
    public void APathPointSetToSwapMovesOnePlace(int index, bool next)
    {
        scene = new ServiceScene();
        PathCurve path = Path(new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(0, 0, 20), new Vector3(0, 0, 30));
        // A shallow copy of the references, so `before` keeps the original order however
        // path.points is reordered.
        PathCurvePoint[] before = (PathCurvePoint[])path.points.Clone();
        if (next) path.points[index].swapNext = true;
        else path.points[index].swapPrev = true;
        // The swap flags are acted on only once the scene runs, so nothing moves until Start and
        // the frames that follow.
        scene.Start();
        Frames(5);

        Assert.Equal(new[] { before[0], before[2], before[1], before[3] }, path.points);
    }

    [Fact]
    public void ACharacterTurnsAlongItsPathAndStopsWhileSomethingBlocksTheWay()
    {
        scene = new ServiceScene();
        PathCurve path = Path(new Vector3(0, 0, 2), new Vector3(0, 0, 6), new Vector3(4, 0, 10));
        GameObject character = scene.Object("Character", Vector3.zero);
        // The character starts facing +x, while the path's first leg runs along +z. After 60
        // frames at rotatingSpeed 5 it must be within 2 degrees of facing +z and walking at speed
        // 1.
        character.transform.rotation = Quaternion.Euler(0, 90, 0);
        Animator animator = character.AddComponent<Animator>();
        CharacterPathManager walker = character.AddComponent<CharacterPathManager>();
        walker.characterTransform = character.transform;
        walker.pathCurve = path;
        walker.rotatingSpeed = 5f;
        // Fifty units ahead is far outside the blocking reach, so the obstacle starts out
        // harmless.
        GameObject obstacle = scene.Object("Obstacle", new Vector3(0, 0, 50));
        walker.blockObjects = new[] { new CharacterPathBlockObject { transform = obstacle.transform, radius = 0.5f } };
        scene.Start();
        Frames(60);

        Assert.Equal(1f, animator.GetFloat("Speed"));
        Assert.True(Quaternion.Angle(character.transform.rotation, Quaternion.identity) < 2f);

        // Half a unit to the side at the path's first point puts the obstacle right ahead; the
        // Speed parameter drops to 0 while it stays there.
        obstacle.transform.position = new Vector3(0.5f, 0, 2);
        Frames(2);
        Assert.True(walker.IsBlocked());
        Assert.Equal(0f, animator.GetFloat("Speed"));

        // Moved behind the character, the obstacle frees the way and the walk resumes.
        obstacle.transform.position = new Vector3(0, 0, -2);
        Frames(2);
        Assert.Equal(1f, animator.GetFloat("Speed"));
    }

    /// <summary>
    /// The character stands at the origin facing +z with radius 1, and the obstacle has radius 0.5.
    /// The side limit is the summed radii, 1.5, so 1.4 blocks and 1.6 does not. The ahead limit is
    /// one more character radius, 2.5, so 2.4 blocks and 2.6 does not. The obstacle's height of 3
    /// does not stop it blocking.
    /// </summary>
    [Theory]
    // Within the summed radii of the line ahead, and not farther than one more character radius: blocked.
    [InlineData(0f, 2.4f, true)]
    [InlineData(1.4f, 1f, true)]
    // Too far ahead, too far to the side, or behind: free.
    [InlineData(0f, 2.6f, false)]
    [InlineData(1.6f, 1f, false)]
    [InlineData(0f, -1f, false)]
    public void SomethingBlocksTheCharacterOnlyCloseAheadOfIt(float side, float ahead, bool blocked)
    {
        var character = new GameObject("Character").transform;
        var obstacle = new GameObject("Obstacle").transform;
        obstacle.position = new Vector3(side, 3f, ahead);
        var block = new CharacterPathBlockObject { transform = obstacle, radius = 0.5f };

        Assert.Equal(blocked, block.IsBlocked(character, 1f));
    }

    /// <summary>
    /// Creates its own scene. The four blocking lists start empty, and the jump uses force 6 over
    /// 0.25. The optional settings callback runs before Start, so its fields are in place when the
    /// manager starts.
    /// </summary>
    TyrannoCharacterController Dinosaur(out TyrannoGameManager game, System.Action<TyrannoGameManager> settings = null)
    {
        scene = new ServiceScene();
        GameObject manager = scene.Object("Game Manager", Vector3.zero);
        game = manager.AddComponent<TyrannoGameManager>();
        game.isTest = true;
        GameObject body = scene.Object("Tyranno", Vector3.zero);
        body.AddComponent<Animator>();
        body.AddComponent<BoxCollider>();
        TyrannoCharacterController dinosaur = body.AddComponent<TyrannoCharacterController>();
        dinosaur.blockingObjectsFromLeft = new System.Collections.Generic.List<GameObject>();
        dinosaur.blockingObjectsFromRight = new System.Collections.Generic.List<GameObject>();
        dinosaur.blockingObjectsFromAbove = new System.Collections.Generic.List<GameObject>();
        dinosaur.blockingObjectsFromBelow = new System.Collections.Generic.List<GameObject>();
        dinosaur.jumpForce = 6f;
        dinosaur.jumpDuration = 0.25f;
        settings?.Invoke(game);
        scene.Start();
        return dinosaur;
    }

    [Fact]
    public void TheDinosaurRunsWithTheKeysAndLandsAfterAJump()
    {
        TyrannoCharacterController dinosaur = Dinosaur(out TyrannoGameManager game);
        Animator animator = dinosaur.GetComponent<Animator>();

        Input.SetKey("d", true);
        // Holding d for 30 frames gives speed 1 and then 5 units of travel. At ten units a second,
        // that means the 30 frames add up to half a second.
        Frames(30);
        Assert.Equal(1f, animator.GetFloat("speed"));
        Input.SetKey("d", false);
        Frames(1);
        Assert.Equal(0f, animator.GetFloat("speed"));
        // Ten units a second, facing right.
        Assert.InRange(dinosaur.transform.localPosition.z, 4.9f, 5.2f);
        // Facing right is shown by a negative z scale.
        Assert.True(dinosaur.transform.localScale.z < 0);

        Input.SetKey("space", true);
        Frames(1);
        Input.SetKey("space", false);
        Frames(14);
        // Fifteen frames after the press, the dinosaur is between 1.3 and 1.6 up; thirty more
        // frames bring it back down to exactly 0.
        Assert.InRange(dinosaur.transform.localPosition.y, 1.3f, 1.6f);
        Frames(30);
        Assert.Equal(0f, dinosaur.transform.localPosition.y);

        Input.SetKey("a", true);
        Frames(15);
        Input.SetKey("a", false);
        // Fifteen frames holding a take it back about 2.5 units, from 5 to 2.5, and flip the z
        // scale positive to face left.
        Assert.InRange(dinosaur.transform.localPosition.z, 2.3f, 2.7f);
        Assert.True(dinosaur.transform.localScale.z > 0);
    }

    [Fact]
    public void ABlockedOrDeadDinosaurStaysWhereItIs()
    {
        TyrannoCharacterController dinosaur = Dinosaur(out TyrannoGameManager game);
        // The rock is a bare object with no collider or position in the way; being in the
        // right-hand list is enough here to stop all movement to the right, while the facing still
        // turns.
        dinosaur.blockingObjectsFromRight.Add(new GameObject("Rock"));

        Input.SetKey("d", true);
        Frames(20);
        Assert.Equal(0f, dinosaur.transform.localPosition.z);
        Assert.True(dinosaur.transform.localScale.z < 0);
        Input.SetKey("d", false);

        // A dead dinosaur neither moves nor animates, whichever key is held.
        dinosaur.isDead = true;
        Input.SetKey("a", true);
        Frames(20);
        Input.SetKey("a", false);
        Assert.Equal(0f, dinosaur.transform.localPosition.z);
        Assert.Equal(0f, dinosaur.GetComponent<Animator>().GetFloat("speed"));
    }

    [Fact]
    public void ARoundResumedAfterThePauseShowsTheJumpButtonAndTheMovementHelpAgain()
    {
        Dinosaur(out TyrannoGameManager game, settings =>
        {
            settings.jumpButton = new GameObject("Jump Button").AddComponent<UnityEngine.UI.Button>();
            settings.movementControlHelp = new GameObject("Movement Help");
        });

        // Pausing hides the jump button; resuming sets the round playing and shows both the button
        // and the movement help again.
        game.PauseGame();
        Assert.False(game.jumpButton.gameObject.activeSelf);
        game.ResumeGame();

        Assert.True(game.isPlaying);
        Assert.True(game.jumpButton.gameObject.activeSelf);
        Assert.True(game.movementControlHelp.activeSelf);
    }

    [Fact]
    public void MeteorsComeFasterAsTheDinosaurSurvives()
    {
        TyrannoCharacterController dinosaur = Dinosaur(out TyrannoGameManager game, settings =>
        {
            settings.spawnTime = 3f;
            settings.timeSurvivedThreshold = 10f;
            settings.firstSpawnAccelerator = 1f;
            settings.secondSpawnAccelerator = 0.5f;
        });
        // Read after Start, so the expected total later does not depend on what Start set the time
        // to.
        float started = game.timeSurvived;

        // 41 frames of 0.5 seconds are 20.5 seconds, which pass the 10 and 20 second steps. Each
        // step takes the first accelerator, 1, off the spawn time: 3 to 2 to 1.
        for (int i = 0; i < 41; i++) EngineLoop.RunFrame(0.5f);
        // Steps at 10 and 20 seconds survived.
        Assert.Equal(1f, game.spawnTime, 3);
        // Ten more seconds reach the 30 second step. Here the spawn time of 1 is reduced by the
        // second accelerator instead, to 0.5.
        for (int i = 0; i < 20; i++) EngineLoop.RunFrame(0.5f);
        // Past the first accelerator, the second one takes over.
        Assert.Equal(0.5f, game.spawnTime, 3);
        // 61 frames of 0.5 make 30.5 seconds; roundedTimeSurvived holds the survived time in
        // hundredths, rounded.
        Assert.Equal(Mathf.Round((started + 30.5f) * 100), game.roundedTimeSurvived, 0);
    }

    /// <summary>A character with a skinned mesh on its body and on a child (its hat), sharing the two mesh assets.</summary>
    static GameObject SkinnedCharacter(string name, Mesh body, Mesh hat)
    {
        var character = new GameObject(name);
        // Created inactive, so the components wake only on SetActive(true). This lets the test add
        // and configure the repaint component before it runs.
        character.SetActive(false);
        character.AddComponent<SkinnedMeshRenderer>().sharedMesh = body;
        var child = new GameObject("Hat");
        child.transform.SetParent(character.transform);
        child.AddComponent<SkinnedMeshRenderer>().sharedMesh = hat;
        return character;
    }

    [Fact]
    public void RepaintedCharacterLeavesTheMeshesItSharesWithOtherCharactersUnpainted()
    {
        // Meshes with three and four vertices and no colours; both characters share these same two
        // assets.
        var body = new Mesh { vertices = new Vector3[3] };
        var hat = new Mesh { vertices = new Vector3[4] };
        GameObject painted = SkinnedCharacter("Painted", body, hat);
        painted.AddComponent<VelletiaRepaintVertexColors>().newColor = new Color32(255, 0, 0, 255);
        GameObject other = SkinnedCharacter("Other", body, hat);
        painted.SetActive(true);
        other.SetActive(true);
        Frames(1);

        // Every skinned mesh on the painted character, both body and hat, now carries red colours.
        // The shared assets still have none, so the painted character must be drawing from meshes
        // of its own.
        foreach (SkinnedMeshRenderer skin in painted.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            Assert.NotEmpty(skin.sharedMesh.colors);
            Assert.All(skin.sharedMesh.colors, colour => Assert.Equal(Color.red, colour));
        }
        // The other character's body and hat keep their own colours.
        Assert.Empty(body.colors);
        Assert.Empty(hat.colors);
        Assert.Same(body, other.GetComponent<SkinnedMeshRenderer>().sharedMesh);
    }

    [Fact]
    public void SoldiersStandOnTheGroundAndOneOffTheGroundStaysWhereItStands()
    {
        var ground = new GameObject("Ground");
        // The ground sits on layer 8 and is 2 high, centred at y -1, so its top is at y 0. It
        // spans x from -10 to 10.
        ground.layer = 8;
        ground.transform.position = new Vector3(0, -1, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(20, 2, 20);
        var army = new GameObject("HastingsManagerObject");
        // Kept inactive until the soldiers and the animator's names and mask are set, so the
        // component wakes with them in place.
        army.SetActive(false);
        Transform onGround = Soldier("1_Archer", army.transform, new Vector3(0, 5, 0));
        Transform offGround = Soldier("2_Archer", army.transform, new Vector3(50, 5, 0));
        var animator = army.AddComponent<SoldierAnimatorHastingsiCsata>();
        animator.objectNames = new[] { "Archer" };
        // The mask selects only layer 8, the ground's layer. The soldier at x 0 drops onto it; the
        // one at x 50 is past the ground's edge and stays at (50,5,0).
        animator.terrainLayerMask = 1 << 8;
        army.SetActive(true);
        Frames(1);

        Assert.Equal(0f, onGround.position.y, 3);
        Assert.Equal(new Vector3(50, 5, 0), offGround.position);
    }

    static Transform Soldier(string name, Transform army, Vector3 position)
    {
        Transform soldier = new GameObject(name).transform;
        // Parented first, so the position that follows is taken as a world position.
        soldier.SetParent(army);
        soldier.position = position;
        return soldier;
    }
}
