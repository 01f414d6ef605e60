using UnityEngine;
using Xunit;

/// <summary>
/// Tangram: the stage editor's 3x3 grid of cells, its render cameras and the tangram logic with its quiz
/// window, under a running service. A question's target is shot and shown as the example; a click on a cell
/// lays a piece and sends the grid's combination, which the logic checks against the target as it is or
/// mirrored for the game type.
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
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        return go;
    }

    static Camera RenderCamera(GameObject parent, string name)
    {
        Camera camera = Child(Child(parent, name + " pivot"), name).AddComponent<Camera>();
        camera.targetTexture = new RenderTexture(16, 16, 0);
        return camera;
    }

    public override void Dispose()
    {
        Input.ResetInputAxes();
        base.Dispose();
    }

    [Fact]
    public void TargetIsShownAndACellClickThatLaysItIsRight()
    {
        var scene = new ServiceScene();
        GameObject top = scene.Object("Top", new Vector3(3f, 20f, 2f));
        top.AddComponent<Camera>();
        top.transform.LookAt(new Vector3(3f, 0f, 3f));
        scene.cameraManager.cameras = new[] { top.AddComponent<kCameraControl>() };
        GameObject stage = scene.Object("tangram", Vector3.zero);
        TangramStageEditor editor = stage.AddComponent<TangramStageEditor>();
        GameObject templates = Child(stage, "templates");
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
        editor.sendObjects = new[] { tangram.gameObject };
        scene.Start();
        control.DoEnterLogic(0, true, false);

        tangram.AddCombinationData("500000000");
        Frames(70);
        Assert.NotNull(window.image);
        Assert.Same(editor.shotTexture, window.image);
        Assert.Equal(0, editor.cells[0].GetCombinationNumber());

        ClickAt(top.GetComponent<Camera>().WorldToScreenPoint(editor.cells[0].transform.position));
        Assert.Equal("500000000", editor.GetCurrentCombination());
        Assert.Equal(0f, control.scores.scoreRight);
        Frames(65);

        Assert.Equal(1f, control.scores.scoreRight);
        Assert.False(tangram.receiveClicks);
    }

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
        tangram.AddCombinationData("555555555");
        tangram.AddCombinationData(target);

        Assert.Equal(valid, tangram.CombinationIsValid(laid));
    }
}
