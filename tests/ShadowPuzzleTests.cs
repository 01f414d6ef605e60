using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using static BundleJson;
using Xunit;

/// <summary>
/// Shadow puzzle: the pieces, laid out in the tray, are dragged with the mouse onto the board, and the in-place check
/// runs when one is let go. The pieces of the game pool must each lie on an element of the current layout with the
/// piece's name (within the stick distance), as laid out or, with a rotation origin, turned by a quarter turns about
/// it; then the game stops and, a second later, the quiz window reports the puzzle solved. A project's puzzle, from its
/// bundle: its pieces dragged by mouse onto their places, the quiz window's evaluation, and its restart button laying the
/// pieces out in the tray again.
/// </summary>
public class ShadowPuzzleTests : PlayerWorld
{
    ShadowPuzzleLogic puzzle;
    GameObject data;

    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>A layout of piece "bar" at (1, 0, 0) and piece "cube" at (0, 0, 2); the pool holds one of each.</summary>
    void Puzzle(bool rotated)
    {
        var root = new GameObject("shadow puzzle");
        data = Child(root, "data", Vector3.zero);
        data.SetActive(false);
        PuzzlePiecesData pieces = data.AddComponent<PuzzlePiecesData>();
        PuzzleLayoutData layout = Child(data, "layout", Vector3.zero).AddComponent<PuzzleLayoutData>();
        PuzzleElement Element(GameObject parent, string name, Vector3 position) => Child(parent, name, position).AddComponent<PuzzleElement>();
        PuzzleElement bar = Element(layout.gameObject, "bar", new Vector3(1f, 0f, 0f)), cube = Element(layout.gameObject, "cube", new Vector3(0f, 0f, 2f));
        layout.puzzleElements = new[] { bar, cube };
        layout.puzzleElementClasses = new[]
        {
            new LayoutElementClass { name = "bar", puzzleElements = new[] { bar } },
            new LayoutElementClass { name = "cube", puzzleElements = new[] { cube } },
        };
        pieces.layoutParents = new[] { layout };
        pieces.currentLayoutIndex = 0;
        PuzzleFieldData field = Child(data, "field", Vector3.zero).AddComponent<PuzzleFieldData>();
        if (rotated) field.rotateSolutionOrigo = Child(root, "origo", Vector3.zero);
        GameObject pool = Child(data, "pool", new Vector3(5f, 0f, 5f));
        puzzle = Child(root, "logic", Vector3.zero).AddComponent<ShadowPuzzleLogic>();
        puzzle.pieces = pieces;
        puzzle.field = field;
        puzzle.editor.puzzleElementStickDistance = 0.1f;
        puzzle.gamePoolItems = new[] { Element(pool, "bar", Vector3.zero), Element(pool, "cube", Vector3.zero) };
        puzzle.control.isPlaying = true;
        GameObject template = Child(root, "Main Template", Vector3.zero);
        LogicControl control = template.AddComponent<LogicControl>();
        control.scores = new Scores();
        control.windowQuiz = Child(template, "windowQuiz", Vector3.zero).AddComponent<WindowQuiz>();
        puzzle.SetLogicControl(control);
    }

    void Place(Vector3 bar, Vector3 cube)
    {
        puzzle.gamePoolItems[0].transform.position = bar;
        puzzle.gamePoolItems[1].transform.position = cube;
    }

    /// <summary>
    /// The puzzle in a scene, as a player plays it: an orbit camera above the board; the layout's places of the unit
    /// cubes "bar" at (1, 0, 1) and "cube" at (2, 0, 1), each standing on its lower surface with its upper surface on
    /// top; the board's grid, the tray with a slot for each piece, the hit plane and the reference bodies. The game is
    /// entered and its pieces laid out in the tray; the camera is returned.
    /// </summary>
    Camera Played()
    {
        var scene = new ServiceScene();
        GameObject root = scene.Object("shadow puzzle", Vector3.zero);
        kCameraOrbit orbit = scene.Camera<kCameraOrbit>("game camera", new Vector3(1.5f, 10f, 0f), Child(root, "target", new Vector3(1.5f, 0f, 2f)).transform);
        var corners = new Vector3[8];
        for (int i = 0; i < 8; i++) corners[i] = new Vector3((i & 1) - 0.5f, (i >> 1) & 1, (i >> 2) - 0.5f);
        var mesh = new Mesh { vertices = corners, triangles = new[] { 2, 6, 3, 3, 6, 7, 0, 1, 4, 1, 5, 4, 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 } };
        data = Child(root, "data", Vector3.zero);
        PuzzlePiecesData pieces = data.AddComponent<PuzzlePiecesData>();
        GameObject layout = Child(data, "layout", Vector3.zero);
        PuzzleLayoutData layoutData = layout.AddComponent<PuzzleLayoutData>();
        foreach (var (name, x) in new[] { ("bar", 1f), ("cube", 2f) })
        {
            GameObject piece = Child(layout, name, new Vector3(x, 0f, 1f));
            piece.AddComponent<MeshFilter>().sharedMesh = mesh;
            piece.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            piece.AddComponent<PuzzleElement>().surfaces = new ShadowPuzzleElementSurface { lower = new[] { Vector3.zero }, upper = new[] { Vector3.up } };
        }
        pieces.layoutParents = new[] { layoutData };
        PuzzleFieldData field = Child(root, "field", Vector3.zero).AddComponent<PuzzleFieldData>();
        field.gridPuzzleElement = Child(field.gameObject, "grid", Vector3.zero).AddComponent<PuzzleElement>();
        field.trayLayoutParent = Child(root, "tray", Vector3.zero);
        Child(field.trayLayoutParent, "bar", new Vector3(1f, 0f, 3f));
        Child(field.trayLayoutParent, "cube", new Vector3(2f, 0f, 3f));
        puzzle = Child(root, "logic", Vector3.zero).AddComponent<ShadowPuzzleLogic>();
        puzzle.gameCamera = orbit.GetComponent<Camera>();
        puzzle.pieces = pieces;
        puzzle.field = field;
        puzzle.gamePoolsParent = Child(root, "game pools", Vector3.zero);
        puzzle.editor.puzzleElementStickDistance = 0.1f;
        puzzle.selectionSettings.selectCurve = AnimationCurve.Linear(0f, 0f, 0.25f, 1f);
        puzzle.selectionSettings.deselectCurve = AnimationCurve.Linear(0f, 1f, 0.25f, 0f);
        GameObject hitPlane = Child(root, "hit plane", new Vector3(0f, -10f, 0f));
        hitPlane.transform.localScale = new Vector3(1f, 0.01f, 1f);
        puzzle.surfaceCollider = hitPlane.AddComponent<BoxCollider>();
        Rigidbody Body(string name) => Child(root, name, new Vector3(0f, -20f, 0f)).AddComponent<Rigidbody>();
        puzzle.referenceKinematicRigidBody = Body("kinematic");
        puzzle.referenceDynamicRigidBody = Body("dynamic");
        puzzle.referenceFreeRigidBody = Body("free");
        LogicControl control = Child(root, "logicControl", Vector3.zero).AddComponent<LogicControl>();
        control.scores = new Scores();
        control.logics = new Logic[] { puzzle };
        control.windowQuiz = Child(root, "windowQuiz", Vector3.zero).AddComponent<WindowQuiz>();
        scene.Start();
        control.DoEnterLogic(0, true, false);
        Frames(60);
        return puzzle.gameCamera;
    }

    /// <summary>
    /// Moves the mouse onto a piece's top a little off its centre, presses it there, drags it in short steps and lets it
    /// go with the pointer on the board over the place given.
    /// </summary>
    static void Drag(Camera camera, PuzzleElement piece, Vector3 place)
    {
        Vector3 grab = new Vector3(0.2f, 0f, 0.2f), from = camera.WorldToScreenPoint(piece.transform.position + Vector3.up + grab);
        Input.mousePosition = from;
        Frames(1);
        Input.SetMouseButton(0, true);
        Frames(1);
        for (int i = 1; i <= 10; i++)
        {
            Input.mousePosition = Vector3.Lerp(from + new Vector3(3f, 0f, 0f), camera.WorldToScreenPoint(place + grab), (i - 1) / 9f);
            Frames(2);
        }
        Frames(5);
        Input.SetMouseButton(0, false);
        Frames(2);
    }

    public override void Dispose()
    {
        Input.ResetInputAxes();
        base.Dispose();
    }

    [Fact]
    public void PiecesDraggedOntoTheirLayoutPlacesSolveThePuzzleAndTheQuizReportsIt()
    {
        Camera camera = Played();
        PuzzleElement Piece(string name) => System.Array.Find(puzzle.gamePoolItems, p => p.name == name);
        PuzzleElement bar = Piece("bar"), cube = Piece("cube");
        Assert.Equal(new Vector3(1f, 0f, 3f), bar.transform.position);

        Drag(camera, bar, new Vector3(2f, 0f, 1f));
        Frames(30);
        Assert.Equal(2f, bar.transform.position.x, 3);
        Assert.Equal(1f, bar.transform.position.z, 3);
        Assert.False(bar.inPlace);
        Assert.True(puzzle.control.isPlaying);

        Drag(camera, bar, new Vector3(1f, 0f, 1f));
        Assert.True(bar.inPlace);
        Assert.True(puzzle.control.isPlaying);
        Drag(camera, cube, new Vector3(2f, 0f, 1f));

        Assert.True(bar.inPlace && cube.inPlace);
        Assert.False(puzzle.control.isPlaying);
        Assert.NotEqual(QuizButtonState.Evaluate, puzzle.logicControl.windowQuiz.GetButtonState());
        Frames(70);
        Assert.Equal(QuizButtonState.Evaluate, puzzle.logicControl.windowQuiz.GetButtonState());
    }

    [Fact]
    public void PieceOffItsPlaceOrOnAnotherPiecesPlaceLeavesThePuzzleOpen()
    {
        Puzzle(false);
        Place(new Vector3(1f, 0f, 0.2f), new Vector3(0f, 0f, 2f));
        puzzle.CheckInPlace();
        Assert.True(puzzle.control.isPlaying);
        Assert.False(puzzle.gamePoolItems[0].inPlace);
        Assert.True(puzzle.gamePoolItems[1].inPlace);

        Place(new Vector3(0f, 0f, 2f), new Vector3(1f, 0f, 0f));
        puzzle.CheckInPlace();

        Assert.True(puzzle.control.isPlaying);
        Assert.False(puzzle.gamePoolItems[0].inPlace || puzzle.gamePoolItems[1].inPlace);
    }

    [Theory]
    [InlineData(0f, 0f, 1f, -2f, 0f, 0f, true)]
    [InlineData(0f, 0f, -1f, 2f, 0f, 0f, true)]
    [InlineData(-1f, 0f, 0f, 0f, 0f, -2f, true)]
    [InlineData(0f, 0f, 1f, 0f, 0f, -2f, false)]
    public void WithARotationOriginTheLayoutTurnedByQuarterTurnsAlsoSolvesIt(float bx, float by, float bz, float cx, float cy, float cz, bool solved)
    {
        Puzzle(true);
        Place(new Vector3(bx, by, bz), new Vector3(cx, cy, cz));

        puzzle.CheckInPlace();

        Assert.Equal(!solved, puzzle.control.isPlaying);
        Assert.Equal(solved, puzzle.gamePoolItems[0].inPlace && puzzle.gamePoolItems[1].inPlace);
    }

    // ---- the puzzle as its project's bundle holds it ----

    /// <summary>
    /// The puzzle of Played in a project: its two layouts of the unit cubes "bar" and "cube" (at (1, 0, 1) and (2, 0, 1), and
    /// swapped), the board's grid, the tray, the hit plane, the reference bodies, the orbit camera above and the quiz window.
    /// </summary>
    static JsonObject PuzzleProject(RunningProject project)
    {
        const string P = "puzzle/";
        project.Cameras.Clear();
        project.Cameras.Add(P + "game camera");
        var vertices = new JsonArray();
        for (int i = 0; i < 8; i++) vertices.Add(V((i & 1) - 0.5f, (i >> 1) & 1, (i >> 2) - 0.5f));
        int[] triangles = { 2, 6, 3, 3, 6, 7, 0, 1, 4, 1, 5, 4, 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        JsonObject Piece(string name, float x) => Obj(name, At(x, 0f, 1f),
            Fields("MeshFilter", new JsonObject { ["sharedMesh"] = new JsonObject { ["vertices"] = vertices.DeepClone(), ["triangles"] = new JsonArray(triangles.Select(t => (JsonNode)t).ToArray()) } }),
            Fields("MeshRenderer", new JsonObject { ["sharedMaterials"] = new JsonArray("piece") }),
            Fields("PuzzleElement", new JsonObject { ["surfaces"] = new JsonObject { ["lower"] = new JsonArray(V(0f, 0f, 0f)), ["upper"] = new JsonArray(V(0f, 1f, 0f)) } }));
        JsonObject Parent(JsonObject parent, params JsonNode[] children)
        {
            parent["children"] = new JsonArray(children);
            return parent;
        }
        JsonObject hitPlane = Obj("hit plane", At(0f, -10f, 0f), "BoxCollider");
        hitPlane["scale"] = new JsonArray(1f, 0.01f, 1f);
        return RunningProject.Game("puzzle", new JsonArray(P + "logic"),
            Obj("target", At(1.5f, 0f, 2f)),
            Obj("game camera", At(1.5f, 10f, 0f), new JsonObject { ["type"] = "Camera", ["enabled"] = false }, Fields("kCameraOrbit", new JsonObject { ["target"] = P + "target" })),
            Parent(Obj("data", Fields("PuzzlePiecesData", new JsonObject { ["layoutParents"] = new JsonArray(P + "data/layout", P + "data/layout2") })),
                Parent(Obj("layout", "PuzzleLayoutData"), Piece("bar", 1f), Piece("cube", 2f)), Parent(Obj("layout2", "PuzzleLayoutData"), Piece("bar", 2f), Piece("cube", 1f))),
            Parent(Obj("field", Fields("PuzzleFieldData", new JsonObject { ["gridPuzzleElement"] = P + "field/grid", ["trayLayoutParent"] = P + "tray" })), Obj("grid", "PuzzleElement")),
            Parent(Obj("tray"), Obj("bar", At(1f, 0f, 3f)), Obj("cube", At(2f, 0f, 3f))),
            Obj("game pools"), hitPlane,
            Obj("kinematic", At(0f, -20f, 0f), "Rigidbody"), Obj("dynamic", At(0f, -20f, 0f), "Rigidbody"), Obj("free", At(0f, -20f, 0f), "Rigidbody"),
            Obj("windowQuiz", new JsonObject { ["type"] = "WindowQuiz", ["enabled"] = false }),
            Obj("logic", Fields("ShadowPuzzleLogic", new JsonObject
            {
                ["gameCamera"] = P + "game camera", ["pieces"] = P + "data", ["field"] = P + "field", ["gamePoolsParent"] = P + "game pools",
                ["editor"] = new JsonObject { ["puzzleElementStickDistance"] = 0.1f },
                ["selectionSettings"] = new JsonObject { ["selectCurve"] = new JsonObject { ["keys"] = new JsonArray(Key(0f, 0f, 4f), Key(0.25f, 1f, 4f)) },
                    ["deselectCurve"] = new JsonObject { ["keys"] = new JsonArray(Key(0f, 1f, -4f), Key(0.25f, 0f, -4f)) } },
                ["surfaceCollider"] = P + "hit plane", ["referenceKinematicRigidBody"] = P + "kinematic", ["referenceDynamicRigidBody"] = P + "dynamic", ["referenceFreeRigidBody"] = P + "free",
            })));
    }

    [Fact]
    public void TheBoardsGridStaysShownWhicheverOfTheProjectsLayoutsIsPlayed()
    {
        var project = new RunningProject();
        JsonObject game = PuzzleProject(project);
        // The board's grid is drawn.
        game["children"].AsArray().Single(child => (string)child["name"] == "field")["children"][0]["components"].AsArray().Add("MeshRenderer");
        project.objects.Add(game);
        project.Start();
        puzzle = Object.FindObjectOfType<ShadowPuzzleLogic>();
        Renderer grid = puzzle.field.gridPuzzleElement.GetComponent<Renderer>();

        // Each next game takes the other layout.
        var played = new System.Collections.Generic.List<int>();
        for (int i = 0; i < 3; i++)
        {
            if (i > 0) puzzle.StartGame();
            Frames(90);
            played.Add(puzzle.pieces.currentLayoutIndex);
            Assert.True(grid.enabled);
        }
        Assert.Equal(new[] { 0, 1 }, played.Distinct().OrderBy(index => index));
    }

    [Fact]
    public void ProjectsPuzzleSolvedByMouseIsEvaluatedAndItsRestartButtonLaysThePiecesOutAgain()
    {
        var project = new RunningProject();
        project.objects.Add(PuzzleProject(project));
        project.Start();
        puzzle = Object.FindObjectOfType<ShadowPuzzleLogic>();
        Frames(90);
        Transform layout = puzzle.pieces.layoutParents[puzzle.pieces.currentLayoutIndex].transform;
        foreach (PuzzleElement piece in puzzle.gamePoolItems.ToArray()) Drag(puzzle.gameCamera, piece, layout.Find(piece.name).position);
        Assert.False(puzzle.control.isPlaying);
        WindowQuiz quiz = Object.FindObjectOfType<WindowQuiz>();
        Assert.True(FramesUntil(() => quiz.GetButtonState() == QuizButtonState.Evaluate, 120));
        Frames(60);

        // The restart starts the game again (the engine's serializer left the game settings' environments empty, not null).
        ClickAt(quiz.GetGUIHierarchyWindow().GetComponentsInChildren<GUIHierarchyButton>().Single(b => b.name == "evaluateRestartButton").rectTransform);
        Frames(120);
        Assert.True(puzzle.control.isPlaying);
        Assert.All(puzzle.gamePoolItems, p => Assert.False(p.inPlace));
        Assert.All(puzzle.gamePoolItems, p => Assert.Equal(3f, p.transform.position.z, 3));
    }
}
