/*
 * Builds small soma-cube scenes and checks LogicSoma and SomaConstructionManager against them.
 * Child, Cube and Piece build object trees, and Puzzle puts a one-row shape, two pieces and the
 * move limits on top of them. The first test drives the puzzle the way a user would, by clicks
 * through a camera on a started ServiceScene. The other tests call LogicSoma's methods directly on
 * a root that is inactive while it is built, or run a frame on the construction manager. Dispose
 * clears the input before the base class empties the world.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Soma cube: the soma logic with its pieces (unit cubes), the solution shape, the arrows and the evaluation
/// window under a running service; clicks select a piece and move it with the arrows until the shape is filled.
/// Also the moves' limits, the quarter turn, and the construction manager that spreads an animation's
/// progress over the shapes.
/// </summary>
public class SomaTests : PlayerWorld
{
    /// <summary>
    /// SetParent with false keeps the new object's local values, so the localPosition set next is
    /// relative to the parent.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// The BoxCollider gives the object something a click can hit, so the cubes of pieces and
    /// arrows are clickable.
    /// </summary>
    static GameObject Cube(GameObject parent, string name, Vector3 position)
    {
        GameObject go = Child(parent, name, position);
        go.AddComponent<BoxCollider>();
        return go;
    }

    /// <summary>A piece of cubes at the offsets from its position.</summary>
    static SomaPieceStruct Piece(GameObject parent, string name, Vector3 position, params Vector3[] cubes)
    {
        // Cubes are named after the piece plus their index, so piece "two" gets "two0" and "two1",
        // the path the first test clicks.
        GameObject piece = Child(parent, name, position);
        for (int i = 0; i < cubes.Length; i++) Cube(piece, name + i, cubes[i]);
        // Only the transform is set; the cube positions are left to LogicSoma.
        return new SomaPieceStruct { transform = piece.transform };
    }

    /// <summary>
    /// The puzzle (asleep): shape x 0..2 on z 0; piece "one" already on x 0, piece "two" of two cubes at x 3..4, z 1;
    /// moves limited to x 0..4, y 0, z 0..1.
    /// </summary>
    static LogicSoma Puzzle(GameObject root)
    {
        LogicSoma soma = Child(root, "logicSoma", Vector3.zero).AddComponent<LogicSoma>();
        GameObject solution = Child(root, "solution", Vector3.zero);
        // The solution cubes sit at x 0, 1 and 2, all at z 0, and are what the pieces must cover.
        for (int x = 0; x < 3; x++) Child(solution, "s" + x, new Vector3(x, 0f, 0f));
        soma.games = new[] { new SomaGameStruct { solution = solution.transform } };
        soma.pieces = new[]
        {
            Piece(root, "one", Vector3.zero, Vector3.zero),
            Piece(root, "two", new Vector3(3f, 0f, 1f), Vector3.zero, Vector3.right),
        };
        // Piece "two" starts with its cubes at x 3 and 4, so a step right would put one at x 5,
        // outside the x range.
        soma.moveLimits = new SomaPieceMoveLimits { x = new Vector2(0f, 4f), y = Vector2.zero, z = new Vector2(0f, 1f) };
        return soma;
    }

    public override void Dispose()
    {
        // This releases a mouse button or key left pressed, so the next test starts without it.
        Input.ResetInputAxes();
        base.Dispose();
    }

    [Fact]
    public void PieceClickedAndMovedByTheArrowsIntoTheShapeSolvesThePuzzleAndRestartPutsItBack()
    {
        var scene = new ServiceScene();
        // The camera looks down from above onto the shape's middle, which keeps the pieces and
        // both arrows on screen for WorldToScreenPoint.
        GameObject top = scene.Object("Top", new Vector3(1.5f, 20f, -4f));
        Camera camera = top.AddComponent<Camera>();
        top.transform.LookAt(new Vector3(1.5f, 0f, 0f));
        scene.cameraManager.cameras = new[] { top.AddComponent<kCameraControl>() };
        GameObject root = scene.Object("soma", Vector3.zero);
        LogicSoma soma = Puzzle(root);
        soma.arrows = new SomaArrowsStruct
        {
            arrowXMin = Cube(root, "xmin", new Vector3(-3f, 0f, -4f)).transform,
            arrowZMin = Cube(root, "zmin", new Vector3(6f, 0f, -4f)).transform,
        };
        WindowEvaluateSoma window = Child(root, "windowEvaluateSoma", Vector3.zero).AddComponent<WindowEvaluateSoma>();
        window.logicSoma = soma;
        soma.windowEvaluate = window;
        LogicControl control = Child(root, "logicControl", Vector3.zero).AddComponent<LogicControl>();
        control.scores = new Scores();
        control.logics = new Logic[] { soma };
        scene.WakeBeforeService(root);
        scene.Start();
        // Index 0 of control.logics is the soma logic.
        control.DoEnterLogic(0, true, false);
        Transform two = soma.pieces[1].transform;
        void Click(string name) => ClickAt(camera.WorldToScreenPoint(root.transform.Find(name).position));

        // A click on one of piece two's cubes selects that piece, which is index 1 in soma.pieces.
        Click("two/two0");
        Assert.Equal(1, soma.selectedPiece);
        // Each xmin click moves the selected piece one unit toward -x, so two clicks take it from
        // x 3 to x 1.
        Click("xmin");
        Click("xmin");
        Assert.Equal(new Vector3(1f, 0f, 1f), two.position);
        Assert.False(soma.solved);
        // Moving from z 1 to z 0 puts two's cubes on x 1 and 2, and with "one" on x 0 the shape is
        // covered.
        Click("zmin");

        Assert.Equal(new Vector3(1f, 0f, 0f), two.position);
        Assert.True(soma.solved);
        Assert.Equal(-1, soma.selectedPiece);
        Assert.Equal(1f, control.scores.scoreRight);
        // The evaluation window is asserted only after these two frames.
        Frames(2);
        Assert.True(window.enabled);

        window.DoRestartClick();

        // Restarting puts the piece back at its starting position.
        Assert.Equal(new Vector3(3f, 0f, 1f), two.position);
        Assert.False(soma.solved);
    }

    [Fact]
    public void MoveOrTurnThatTakesACubeOutOfTheLimitsIsUndone()
    {
        GameObject root = new GameObject("soma");
        // The root is inactive while the puzzle is built, so its components wake only once all the
        // fields are set.
        root.SetActive(false);
        LogicSoma soma = Puzzle(root);
        root.SetActive(true);
        Transform two = soma.pieces[1].transform;
        soma.selectedPiece = 1;

        // Right would put cube 1 at x 5, and forward would put the piece at z 2, so both moves are
        // undone; back to z 0 stays inside the limits.
        soma.MovePiece(Vector3.right);
        soma.MovePiece(Vector3.forward);
        Assert.Equal(new Vector3(3f, 0f, 1f), two.position);
        soma.MovePiece(Vector3.back);
        Assert.Equal(new Vector3(3f, 0f, 0f), two.position);

        // At z 0 a quarter turn would move cube 1 off the row to z -1, outside 0..1, so the turn
        // is undone and the rotation stays identity.
        soma.TurnPiece();
        Assert.Equal(Quaternion.identity, two.rotation);
        Assert.Equal(new Vector3(4f, 0f, 0f), soma.pieces[1].cubeAbsolutePositions[1], new Vector3Comparer());
        soma.MovePiece(Vector3.forward);
        // From (3,0,1) the turn takes cube 1's offset (1,0,0) to (0,0,-1), which gives (3,0,0),
        // inside the limits, so it stays.
        soma.TurnPiece();
        Assert.Equal(new Vector3(3f, 0f, 0f), soma.pieces[1].cubeAbsolutePositions[1], new Vector3Comparer());
        Assert.False(soma.IsSolved());
    }

    [Fact]
    public void ShapeWithAsManyCubesAsPiecesIsSolvedOnlyWhenEachCubeIsCoveredAndExcludedPiecesDoNotCount()
    {
        GameObject root = new GameObject("soma");
        root.SetActive(false);
        LogicSoma soma = Puzzle(root);
        // The spare piece makes three single-cell pieces against the shape's three cubes.
        SomaPieceStruct spare = Piece(root, "spare", new Vector3(4f, 0f, 0f), Vector3.zero);
        soma.pieces = new[] { soma.pieces[0], soma.pieces[1], spare };
        root.SetActive(true);
        Transform two = soma.pieces[1].transform;

        // At x 2 piece two covers x 2 and 3 and leaves x 1 empty.
        two.position = new Vector3(2f, 0f, 0f);
        soma.UpdateCubePositions();
        Assert.False(soma.IsSolved());
        // Now x 0..2 are all covered, yet the spare at x 4 still lies outside the shape.
        two.position = new Vector3(1f, 0f, 0f);
        soma.UpdateCubePositions();
        Assert.False(soma.IsSolved());

        // Once the spare is excluded the puzzle counts as solved; no cube moved, so no position
        // update is needed.
        soma.games[0].excludedShapes = new[] { spare.transform };
        Assert.True(soma.IsSolved());
        two.position = new Vector3(2f, 0f, 0f);
        soma.UpdateCubePositions();
        Assert.False(soma.IsSolved());
    }

    [Fact]
    public void ConstructionProgressIsSpreadOverTheShapesInTurn()
    {
        var root = new GameObject("construction");
        SomaConstructData Data(string name)
        {
            SomaConstructData data = Child(root, name, Vector3.zero).AddComponent<SomaConstructData>();
            for (int i = 0; i < 4; i++) Child(data.gameObject, name + i, Vector3.zero).AddComponent<SomaShapeData>();
            return data;
        }
        SomaConstructionManager manager = root.AddComponent<SomaConstructionManager>();
        manager.subject = Data("subject");
        manager.target = Data("target");
        // This first frame runs before progress is set.
        Frames(1);

        manager.progress = 0.6f;
        Frames(1);

        Assert.Equal(4, manager.constructionData.Length);
        // The progress is spread over the four shapes: 0.6 × 4 = 2.4, so the first two are full,
        // the third is at 0.4 and the fourth at 0.
        Assert.Equal(new[] { 1f, 1f, 0.4f, 0f }, System.Array.ConvertAll(manager.constructionData, d => (float)System.Math.Round(d.progress, 4)));
    }

    sealed class Vector3Comparer : System.Collections.Generic.IEqualityComparer<Vector3>
    {
        /// <summary>
        /// Rotations leave small float errors, so positions count as equal within 0.001.
        /// </summary>
        public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.001f;
        /// <summary>
        /// A constant hash sends every pair on to Equals; otherwise nearly equal vectors could hash
        /// differently and never be compared.
        /// </summary>
        public int GetHashCode(Vector3 v) => 0;
    }
}
