/*
 * Builds a Hanoi robot arm by hand (an inactive arm object with rods A, B and C at x −5, 0 and 5
 * and a pool of three disks sized 1 to 3) and drives its handler in three ways. The first test has
 * the handler generate and store the solution for three disks. The second test pushes a control
 * panel button through a mouse click on a box collider. The theory sets rod stacks directly and
 * checks CanMove against DoMove. Stacks are read bottom first, so the top disk is the last
 * element.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Hanoi robot arm: the arm's handler with its three rods and disk pool as the scene holds them; the solution
/// that the handler generates and stores, the arm carrying a disk from rod to rod when a control panel button
/// is pushed, and the rule that a disk goes only onto an empty rod or a larger disk.
/// </summary>
public class HanoiTests : PlayerWorld
{
    /// <summary>
    /// Set by Build and read by every test afterwards.
    /// </summary>
    HanoiRobotArmHandler handler;
    /// <summary>
    /// Disk pool in size order: disks[i] has size i + 1, so disks[0] is the smallest.
    /// </summary>
    HanoiRobotArmHandlerDisk[] disks;

    /// <summary>
    /// With worldPositionStays false, the new object sits at its parent's origin, so only the
    /// positions set afterwards move it.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Disks stacked on a rod are parented to the inner "rod" transform, not to the rod component's
    /// own object, as the asserts on transform.parent show.
    /// </summary>
    static HanoiRobotArmHandlerRod Rod(GameObject arm, string name, float x)
    {
        GameObject go = Child(arm, name);
        go.transform.localPosition = new Vector3(x, 0f, 0f);
        HanoiRobotArmHandlerRod rod = go.AddComponent<HanoiRobotArmHandlerRod>();
        rod.rod = Child(go, "rod").transform;
        return rod;
    }

    /// <summary>The arm (asleep) with rods A, B, C and a pool of three disks, the smallest first.</summary>
    GameObject Build()
    {
        // Deactivated before any component is added, so the handler's components do not wake until
        // a test activates the arm, after all the fields below are set.
        var arm = new GameObject("arm");
        arm.SetActive(false);
        handler = arm.AddComponent<HanoiRobotArmHandler>();
        handler.rodFrom = Rod(arm, "A", -5f);
        handler.rodTemp = Rod(arm, "B", 0f);
        handler.rodTo = Rod(arm, "C", 5f);
        handler.hand = Child(arm, "hand").transform;
        handler.grabberHead = Child(arm, "head").transform;
        handler.diskCount = 3;
        // The step length and disk count must be in place before activation, because the handler
        // reads them when it wakes.
        handler.stepCurveData.stepLength = 0.5f;
        disks = new HanoiRobotArmHandlerDisk[3];
        for (int i = 0; i < 3; i++)
        {
            disks[i] = Child(arm, "disk").AddComponent<HanoiRobotArmHandlerDisk>();
            disks[i].size = i + 1;
        }
        handler.diskPool = disks;
        return arm;
    }

    /// <summary>
    /// Bottom-first sizes, e.g. a full rod gives {3, 2, 1}.
    /// </summary>
    static int[] Sizes(HanoiRobotArmHandlerRod rod)
    {
        return rod.disks.Select(d => d.size).ToArray();
    }

    [Fact]
    public void GeneratedSolutionCarriesTheTowerOverInSevenMovesAndIsStored()
    {
        Build().SetActive(true);
        handler.generateMovesCount = 3;
        handler.generateMoves = true;
        Frames(1);

        // Three disks need 2^3 − 1 = 7 moves. The sequence is the standard recursive solution,
        // ending with the smallest disk moved A>C.
        Assert.Equal(7, handler.stepQueue.Length);
        Assert.Equal("A>C A>B C>B A>C B>A B>C A>C", string.Join(" ", handler.stepQueue.Select(step => step.rodFrom.name + ">" + step.rodTo.name)));
        HanoiRobotArmHandlerStepQueueData solution = Assert.Single(handler.solutions);
        Assert.Equal(3, solution.diskCount);
        Assert.Equal(handler.stepQueue, solution.stepQueue);
        Assert.Empty(handler.rodFrom.disks);
        Assert.Empty(handler.rodTemp.disks);
        Assert.Equal(new[] { 3, 2, 1 }, Sizes(handler.rodTo));
        // Heights step by 0.7 per disk: the largest disk (disks[2]) rests at 0.35 and the smallest
        // at 0.35 + 2 × 0.7 = 1.75.
        Assert.Equal(new[] { 1.75f, 1.05f, 0.35f }, disks.Select(d => (float)System.Math.Round(d.transform.localPosition.y, 2)).ToArray());
        Assert.All(disks, d => Assert.Same(handler.rodTo.rod, d.transform.parent));
    }

    /// <summary>A left click (pressed for a few frames) in the middle of the screen.</summary>
    static void Click() => ClickAt(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));

    [Fact]
    public void PanelButtonMakesTheArmCarryTheTopDiskAndRefusesAMoveOntoASmallerDisk()
    {
        var scene = new ServiceScene();
        // The camera sits 10 units in front of the origin, looking down +z, so a ray through the
        // screen centre hits the button's box collider at the arm's origin.
        scene.Object("camera", new Vector3(0f, 0f, -10f)).AddComponent<Camera>();
        GameObject arm = Build();
        HanoiRobotArmControlPanelHandler panel = Child(arm, "panel").AddComponent<HanoiRobotArmControlPanelHandler>();
        panel.handler = handler;
        GameObject button = Child(arm, "AC");
        button.AddComponent<BoxCollider>();
        button.AddComponent<ColliderClickHandler>().onClickEvents = new[]
        {
            new ColliderClickHandlerMessageData { gameObject = panel.gameObject, functionName = "ButtonPush", gameObjectParameters = new[] { button } },
        };
        // The button maps to the move A→C. The click swaps the button's material to rightButton or
        // wrongButton depending on whether the move is allowed.
        var move = new HanoiRobotArmControlPanelHandlerFunctionStruct
        {
            button = button.AddComponent<MeshRenderer>(),
            rodFrom = handler.rodFrom,
            rodTo = handler.rodTo,
            rightButton = new Material((Shader)null),
            wrongButton = new Material((Shader)null),
        };
        panel.functions = new[] { move };
        scene.Start();
        arm.SetActive(true);
        Frames(1);
        // No solution is stored for the three disks: bringing the arm in makes and stores one, and stacks the disks on A.
        handler.SetState(HanoiRobotArmHandlerState.In);
        // Seventy frames give the arm time to come in, so the arm-ready value reaches 1 before the
        // first click.
        Frames(70);
        Assert.Equal(7, handler.GetQueueLength());
        Assert.Equal(new[] { 3, 2, 1 }, Sizes(handler.rodFrom));
        Assert.Empty(handler.rodTo.disks);
        Assert.Equal(1f, handler.animationControl.GetArmReady());

        // First push: the top of A is size 1 and C is empty, so the move is allowed. After 90
        // frames the disk hangs under C's rod and stepCount is 1.
        Click();
        Assert.Same(move.rightButton, move.button.sharedMaterial);
        Frames(90);

        Assert.Equal(new[] { 3, 2 }, Sizes(handler.rodFrom));
        Assert.Equal(new[] { 1 }, Sizes(handler.rodTo));
        Assert.Same(handler.rodTo.rod, disks[0].transform.parent);
        Assert.Equal(1, handler.stepCount);
        Assert.False(move.active);

        // Second push: the top of A is now size 2 and C holds size 1, so the move is refused. The
        // button shows wrongButton and nothing moves.
        Click();
        Assert.Same(move.wrongButton, move.button.sharedMaterial);
        Frames(90);

        Assert.Equal(new[] { 3, 2 }, Sizes(handler.rodFrom));
        Assert.Equal(new[] { 1 }, Sizes(handler.rodTo));
        Assert.Equal(1, handler.stepCount);
    }

    /// <summary>
    /// Cases, top disk last: 1 onto an empty rod moves; 1 onto 2 moves; 2 onto 1 is refused; 2 onto
    /// an equal 2 is refused; an empty source has nothing to move.
    /// </summary>
    [Theory]
    [InlineData("3 2 1", "", true)]
    [InlineData("3 1", "2", true)]
    [InlineData("1 2", "1", false)]
    [InlineData("2", "3 2", false)]
    [InlineData("", "3", false)]
    public void DiskGoesOnlyOntoAnEmptyRodOrALargerDisk(string from, string to, bool moves)
    {
        GameObject arm = Build();
        arm.SetActive(true);
        // RemoveEmptyEntries turns "" into an empty stack rather than a parse of an empty string.
        HanoiRobotArmHandlerDisk[] Stack(string sizes) => sizes.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(s =>
        {
            HanoiRobotArmHandlerDisk disk = Child(arm, "disk").AddComponent<HanoiRobotArmHandlerDisk>();
            disk.size = int.Parse(s);
            return disk;
        }).ToArray();
        handler.rodFrom.disks = Stack(from);
        handler.rodTo.disks = Stack(to);
        int[] before = Sizes(handler.rodFrom), onto = Sizes(handler.rodTo);

        Assert.Equal(moves, handler.CanMove(handler.rodFrom, handler.rodTo));
        handler.DoMove(handler.rodFrom, handler.rodTo);

        // On a move, exactly the source's last (top) disk leaves and is appended to the target.
        // Otherwise both stacks are unchanged.
        Assert.Equal(moves ? before.Take(before.Length - 1) : before, Sizes(handler.rodFrom));
        Assert.Equal(moves ? onto.Append(before.Last()) : onto, Sizes(handler.rodTo));
    }
}
