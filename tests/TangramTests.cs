/*
 * Tests the tangram puzzle under a running service in two set-ups: a scene wired by hand through
 * ServiceScene, and a project described as bundle JSON and run by RunningProject. In both, a
 * target combination is added to LogicTangram and its shot is shown in WindowTangram. Clicks on
 * the cells then lay pieces, and the stage editor's combination string is scored by LogicControl.
 * A combination holds nine characters, one per cell in cell order: '0' is empty, '5' the
 * rectangle, and '1' to '4' the triangles named in Parts. A theory test calls CombinationIsValid
 * on a bare LogicTangram with no scene.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using static BundleJson;
using Xunit;

/// <summary>
/// Tangram: the stage editor's 3x3 grid of cells, its render cameras and the tangram logic with its quiz
/// window, under a running service. A question's target is shot and shown as the example; a click on a cell
/// lays a piece and sends the grid's combination, which the logic checks against the target as it is or
/// mirrored for the game type. A project's tangram, from its bundle: the target shot by the stage's render camera and
/// laid by mouse on the cells, the evaluation's restart button laying out a new one.
/// </summary>
public class TangramTests : PlayerWorld
{
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject Shape(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        // Each template gets a renderer with its own material, as the bundle's pieces have the
        // "blank" material.
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        return go;
    }

    static Camera RenderCamera(GameObject parent, string name)
    {
        // The camera sits on a child of a "pivot" object, the same "name pivot/name" path that the
        // bundle version references.
        Camera camera = Child(Child(parent, name + " pivot"), name).AddComponent<Camera>();
        // A 16x16 target texture gives the camera's shot somewhere to render.
        camera.targetTexture = new RenderTexture(16, 16, 0);
        return camera;
    }

    public override void Dispose()
    {
        // Clears the input left by simulated clicks before the shared world is torn down.
        Input.ResetInputAxes();
        base.Dispose();
    }

    [Fact]
    public void TargetIsShownAndACellClickThatLaysItIsRight()
    {
        var scene = new ServiceScene();
        // From (3, 20, 2) looking at (3, 0, 3), the camera looks almost straight down over the
        // grid, whose cells span x and z from 0 to 4.
        GameObject top = scene.Object("Top", new Vector3(3f, 20f, 2f));
        top.AddComponent<Camera>();
        top.transform.LookAt(new Vector3(3f, 0f, 3f));
        scene.cameraManager.cameras = new[] { top.AddComponent<kCameraControl>() };
        GameObject stage = scene.Object("tangram", Vector3.zero);
        TangramStageEditor editor = stage.AddComponent<TangramStageEditor>();
        GameObject templates = Child(stage, "templates");
        // The templates stay inactive; cells lay copies of them, so the templates themselves never
        // show.
        templates.SetActive(false);
        var primitives = new TangramPrimitives
        {
            rectangle = Shape(templates, "rectangle"), triangle = Shape(templates, "triangle"),
            ghostRectangle = Shape(templates, "ghostRectangle"), ghostTriangle = Shape(templates, "ghostTriangle"),
        };
        GameObject level = Child(stage, "level");
        editor.cells = new TangramCellManager[9];
        for (int i = 0; i < 9; i++)
        {
            GameObject cell = Child(stage, "cell" + i);
            // Row i / 3 = 0 gets the largest z: cell 0 is at (0, 0, 4), cell 4 at (2, 0, 2) and
            // cell 8 at (4, 0, 0).
            cell.transform.localPosition = new Vector3(2 * (i % 3), 0f, 2 * (2 - i / 3));
            TangramCellManager manager = cell.AddComponent<TangramCellManager>();
            manager.level = level.transform;
            manager.primitives = primitives;
            manager.colliders = new TangramColliders { rectangle = Child(cell, "square").AddComponent<BoxCollider>() };
            editor.cells[i] = manager;
        }
        editor.renderCameraQuad = RenderCamera(stage, "quad");
        editor.renderCameraDouble = RenderCamera(stage, "double");
        GameObject logicObject = scene.Object("Main Template", Vector3.zero);
        LogicControl control = Child(logicObject, "logicControl").AddComponent<LogicControl>();
        control.scores = new Scores();
        WindowTangram window = Child(logicObject, "windowTangram").AddComponent<WindowTangram>();
        LogicTangram tangram = Child(logicObject, "logicTangram").AddComponent<LogicTangram>();
        tangram.windowQuiz = window;
        tangram.gameType = LogicTangramType.Quad;
        control.logics = new Logic[] { tangram };
        // The editor's combination goes to the logic's object.
        editor.sendObjects = new[] { tangram.gameObject };
        scene.Start();
        control.DoEnterLogic(0, true, false);

        // The target is a rectangle in cell 0 and nothing else.
        tangram.AddCombinationData("500000000");
        // Seventy frames give the stage time to shoot the target; the window then shows the
        // editor's own shot texture.
        Frames(70);
        Assert.NotNull(window.image);
        Assert.Same(editor.shotTexture, window.image);
        // Before any click, cell 0 holds no piece.
        Assert.Equal(0, editor.cells[0].GetCombinationNumber());

        // Cell 0's world position, projected through the top camera, hits its "square" collider
        // and lays the rectangle.
        ClickAt(top.GetComponent<Camera>().WorldToScreenPoint(editor.cells[0].transform.position));
        Assert.Equal("500000000", editor.GetCurrentCombination());
        // The score is not counted on the click itself; after the following frames, it is counted
        // once and further clicks are refused.
        Assert.Equal(0f, control.scores.scoreRight);
        Frames(65);

        Assert.Equal(1f, control.scores.scoreRight);
        Assert.False(tangram.receiveClicks);
    }

    /// <summary>
    /// In the Quad rows, "100400000" passes for "120000000": cell 1's piece sits in cell 3, with 4
    /// in place of 2. "210000000", which swaps the two pieces in place, fails. In the Double rows,
    /// a piece pair moved down one row, "510000000" to "000510000", passes both ways.
    /// </summary>
    [Theory]
    [InlineData(LogicTangramType.Quad, "120000000", "120000000", true)]
    [InlineData(LogicTangramType.Quad, "120000000", "100400000", true)]
    [InlineData(LogicTangramType.Quad, "120000000", "210000000", false)]
    [InlineData(LogicTangramType.Double, "000510000", "510000000", true)]
    [InlineData(LogicTangramType.Double, "510000000", "000510000", true)]
    [InlineData(LogicTangramType.Double, "120000005", "005000430", true)]
    [InlineData(LogicTangramType.Double, "120000005", "100400000", false)]
    public void LaidCombinationCountsAsTheTargetOrItsMirrorForTheGameType(LogicTangramType type, string target, string laid, bool valid)
    {
        LogicTangram tangram = new GameObject("logicTangram").AddComponent<LogicTangram>();
        tangram.gameType = type;
        // The filler goes first so that the target is the last entry, the entry the project test
        // reads as the current target.
        tangram.AddCombinationData("555555555");
        tangram.AddCombinationData(target);

        Assert.Equal(valid, tangram.CombinationIsValid(laid));
    }

    // ---- the tangram as its project's bundle holds it ----

    static readonly string[] Parts = { "rectangle", "triangle0", "triangle90", "triangle180", "triangle270" };

    /// <summary>
    /// The stage under a camera looking down: its 3x3 cells, each with a collider a piece (the square in the middle, the
    /// triangles at its corners), the piece templates, and the render cameras with their target textures; the game with
    /// its tangram window (quad).
    /// </summary>
    static void TangramProject(RunningProject project)
    {
        // Object references in the bundle are paths, and all of the stage's references start under
        // "tangram/".
        const string S = "tangram/";
        project.dataXML = "<tangram cim=\"Tangram\" kerdes=\"Lay the figure\"/>";
        // The camera at (2, 20, 2), turned 90 degrees about x, looks straight down at cell 4, the
        // middle cell at (2, 0, 2).
        project.objects.Add(Obj("camera", Fields("Transform", new JsonObject { ["localPosition"] = V(2f, 20f, 2f), ["localEulerAngles"] = V(90f, 0f, 0f) }), "Camera", "kCameraControl"));
        project.Cameras.Clear();
        project.Cameras.Add("camera");
        JsonObject Piece(string name) => Obj(name, Fields("MeshRenderer", new JsonObject { ["sharedMaterials"] = new JsonArray("blank") }));
        JsonObject RenderCamera(string name) => With(Obj(name + " pivot"), Obj(name, Fields("Camera", new JsonObject { ["targetTexture"] = new JsonArray(16, 16) })));
        var primitives = new JsonObject { ["rectangle"] = S + "templates/rectangle", ["triangle"] = S + "templates/triangle", ["ghostRectangle"] = S + "templates/ghostRectangle", ["ghostTriangle"] = S + "templates/ghostTriangle" };
        JsonObject templates = With(Obj("templates"), Piece("rectangle"), Piece("triangle"), Piece("ghostRectangle"), Piece("ghostTriangle"));
        templates["active"] = false;
        // "cells" starts empty; the loop below appends each cell's path in order, so cells[i] is
        // cell i.
        JsonObject stage = With(Obj("tangram", Fields("TangramStageEditor", new JsonObject { ["cells"] = new JsonArray(), ["renderCameraQuad"] = S + "quad pivot/quad",
            ["renderCameraDouble"] = S + "double pivot/double", ["sendObjects"] = new JsonArray("Main Template/logicTangram") })), templates, Obj("level"), RenderCamera("quad"), RenderCamera("double"));
        for (int i = 0; i < 9; i++)
        {
            var colliders = new JsonObject();
            // A JsonNode can have only one parent, so each cell gets its own deep copy of the
            // primitives object.
            JsonObject cell = Obj("cell" + i, At(2 * (i % 3), 0f, 2 * (2 - i / 3)), Fields("TangramCellManager", new JsonObject { ["level"] = S + "level", ["primitives"] = primitives.DeepClone(), ["colliders"] = colliders }));
            cell["children"] = new JsonArray();
            for (int c = 0; c < 5; c++)
            {
                colliders[Parts[c]] = S + "cell" + i + "/" + Parts[c];
                // For example, the rectangle (c = 0) sits at the cell's centre with a 0.4 box.
                // triangle0 (c = 1) sits at (-0.4, 0, -0.4) and triangle90 at (0.4, 0, -0.4).
                // triangle180 sits at (0.4, 0, 0.4) and triangle270 at (-0.4, 0, 0.4), each with a
                // 0.3 box.
                float corner = c == 0 ? 0f : 0.4f, size = c == 0 ? 0.4f : 0.3f;
                cell["children"].AsArray().Add(Obj(Parts[c], At(c == 1 || c == 4 ? -corner : corner, 0f, c < 3 ? -corner : corner), Fields("BoxCollider", new JsonObject { ["size"] = V(size, 0.1f, size) })));
            }
            stage["children"].AsArray().Add(cell);
            // components[0] is the TangramStageEditor entry created with the stage object.
            stage["components"][0]["fields"]["cells"].AsArray().Add(S + "cell" + i);
        }
        project.objects.Add(stage);
        project.objects.Add(RunningProject.Game("Main Template", new JsonArray("Main Template/logicTangram"),
            Obj("windowTangram", new JsonObject { ["type"] = "WindowTangram", ["enabled"] = false }),
            Obj("logicTangram", Fields("LogicTangram", new JsonObject { ["windowQuiz"] = "Main Template/windowTangram", ["gameType"] = "Quad", ["xmlChildIndex"] = 0 }))));
    }

    [Fact]
    public void ProjectsTargetIsShotAndLaidByMouseOnTheCellsAndTheEvaluationRestarts()
    {
        var project = new RunningProject();
        TangramProject(project);
        project.Start();
        // The frames let the project start and the first target be shot and shown.
        Frames(120);
        LogicTangram tangram = Object.FindObjectOfType<LogicTangram>();
        Assert.NotNull(Object.FindObjectOfType<WindowTangram>().image);
        string target = tangram.combinationData.Last().name;

        // Each piece of the target is laid by a click on its part of its cell.
        for (int i = 0; i < 9; i++)
        {
            // For a digit '1' to '4', subtracting '0' gives the Parts index. For example, '3'
            // clicks triangle180, while '5' maps to Parts[0], the rectangle.
            if (target[i] == '0') continue;
            ClickAt(project.camera.GetComponent<Camera>().WorldToScreenPoint(GameObject.Find("tangram/cell" + i + "/" + Parts[target[i] == '5' ? 0 : target[i] - '0']).transform.position));
        }
        Assert.Equal(target, Object.FindObjectOfType<TangramStageEditor>().GetCurrentCombination());
        Frames(120);
        Assert.Equal(1f, Object.FindObjectOfType<LogicControl>().scores.scoreRight);
        // A right answer leaves the window's button in its Evaluate state.
        Assert.Equal(QuizButtonState.Evaluate, Object.FindObjectOfType<WindowTangram>().GetButtonState());

        // The window turns to its evaluation, whose restart button lays out a new target.
        ClickAt(Object.FindObjectOfType<GUIHierarchyWindowTangram>().GetComponentsInChildren<GUIHierarchyButton>().Single(b => b.name == "evaluateRestartButton").rectTransform);
        Frames(120);
        // After the restart, the logic holds a single new combination and accepts clicks again.
        Assert.Single(tangram.combinationData);
        Assert.True(tangram.receiveClicks);
    }
}
