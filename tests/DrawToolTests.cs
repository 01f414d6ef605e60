using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Draw tool: the service's draw tool (from its prefab, with its drawing camera and its dot) over a scene camera, under a
/// running service. In draw mode a press starts a stroke, dragging extends its mesh, and every stroke and
/// delete-all is an undo step; leaving draw mode deletes the drawing and unfreezes the camera. In a project run from the
/// start, the GUI hierarchy's draw tool bar and its colour and width panels work by mouse while drawing stops time.
/// </summary>
public class DrawToolTests : PlayerWorld
{
    kDrawTool tool;
    kCameraControl view;

    void Scene()
    {
        var scene = new ServiceScene();
        GameObject main = scene.Object("main camera", new Vector3(0f, 5f, -10f));
        main.AddComponent<Camera>();
        view = main.AddComponent<kCameraControl>();
        scene.cameraManager.cameras = new[] { view };
        scene.Start();
        // kService made its draw tool from the player's DrawTool prefab: a drawing camera looking down on
        // the tool's plane, the tool with its colours, and the dot it stamps.
        tool = k.drawTool;
        Frames(1);
    }

    void Stroke(params Vector2[] points)
    {
        Input.mousePosition = points[0];
        Input.SetMouseButton(0, true);
        Frames(1);
        foreach (Vector2 point in points.Skip(1))
        {
            Input.mousePosition = point;
            Frames(6);
        }
        Input.SetMouseButton(0, false);
        Frames(1);
    }

    GameObject[] Strokes()
    {
        return tool.GetComponentsInChildren<MeshFilter>(true).Where(f => f.gameObject.name == "newStroke").Select(f => f.gameObject).ToArray();
    }

    public override void Dispose()
    {
        Input.ResetInputAxes();
        // Drawing stopped time; the next test's world starts with it running.
        Time.timeScale = 1f;
        base.Dispose();
    }

    /// <summary>A user's click on the middle of a GUI hierarchy element.</summary>
    static void Click(Component element)
    {
        ClickAt(element.GetComponent<RectTransform>());
        Frames(30);
    }

    static float Width(GameObject stroke) => stroke.GetComponent<MeshFilter>().sharedMesh.bounds.size.z;

    [Fact]
    public void DraggedStrokeBuildsAMeshThatUndoHidesAndRedoShows()
    {
        Scene();
        tool.DoSettingDrawMode(true);
        Assert.True(tool.GetDrawMode());
        Assert.True(view.freezed);
        Frames(1);
        Assert.True(tool.GetComponent<Camera>().enabled);

        Stroke(new Vector2(100f, 100f), new Vector2(200f, 100f), new Vector2(300f, 150f));

        GameObject stroke = Assert.Single(Strokes());
        Assert.Equal(31, stroke.layer);
        Mesh mesh = stroke.GetComponent<MeshFilter>().sharedMesh;
        Assert.True(mesh.vertices.Length >= 4);
        Assert.Equal(0, mesh.triangles.Length % 3);
        Assert.All(mesh.vertices, v => Assert.Equal(0f, v.y));
        // The service sets the brush red once it has made the tool.
        Assert.Equal(Color.red, stroke.GetComponent<Renderer>().material.color);
        Assert.True(tool.IsUndoAvailable());
        Assert.False(tool.IsRedoAvailable());

        tool.DoUndo();
        Assert.False(stroke.activeSelf);
        Assert.True(tool.IsRedoAvailable());
        tool.DoRedo();
        Assert.True(stroke.activeSelf);

        tool.DoSettingDrawMode(false);
        Assert.False(view.freezed);
        Assert.Empty(Strokes());
        Assert.False(tool.IsUndoAvailable());
    }

    [Fact]
    public void DeleteAllIsOneUndoStepAndANewStrokeDropsTheRedoSteps()
    {
        Scene();
        tool.DoSettingDrawMode(true);
        Frames(1);
        tool.SetBrushColorByColorIndex(0);
        Stroke(new Vector2(100f, 100f), new Vector2(200f, 200f));
        Stroke(new Vector2(100f, 300f), new Vector2(300f, 300f));
        GameObject[] strokes = Strokes();
        Assert.Equal(2, strokes.Length);
        Assert.Equal(Color.black, strokes[1].GetComponent<Renderer>().material.color);

        tool.DeleteAll(false);
        Assert.All(strokes, s => Assert.False(s.activeSelf));
        tool.DeleteAll(false);
        tool.DoUndo();
        Assert.All(strokes, s => Assert.True(s.activeSelf));
        tool.DoUndo();
        Assert.False(strokes[1].activeSelf);
        Assert.True(strokes[0].activeSelf);

        Stroke(new Vector2(400f, 100f), new Vector2(400f, 300f));

        Assert.False(tool.IsRedoAvailable());
        tool.DoUndo();
        tool.DoUndo();
        Assert.False(strokes[0].activeSelf);
        Assert.False(tool.IsUndoAvailable());
    }

    [Fact]
    public void HidingTheToolInFullScreenLeavesDrawMode()
    {
        new RunningProject().Start("{\"settings\":{\"fullScreen\":true}}");
        tool = k.drawTool;
        tool.SetDrawMode(true);
        Assert.True(tool.GetDrawMode());

        tool.SetVisible(false);

        Assert.False(tool.GetDrawMode());
    }

    [Fact]
    public void DrawingFromThePopupMenuTakesThePanelsColourAndWidthWhileTimeStandsAndTheBarUndoesIt()
    {
        var project = new RunningProject();
        // In full screen the popup menu's Drawing turns draw mode on at once.
        project.Start("{\"settings\":{\"fullScreen\":true}}");
        var layout = Object.FindObjectOfType<GUIHierarchyLayoutDefault>();
        Click(layout.sideBarRight.menuButton);
        Click(layout.popupMenu.items.First(item => item.popupMenuTextItemData.popupMenuItemStruct.id == "Drawing"));
        tool = k.drawTool;
        Assert.True(tool.GetDrawMode());
        Assert.Equal(0f, Time.timeScale);
        GUIHierarchyWindowDrawTool bar = layout.drawTool;

        Stroke(new Vector2(300f, 400f), new Vector2(500f, 400f), new Vector2(700f, 400f));
        Click(bar.colorButton);
        Assert.Equal(1f, bar.colorPanel.visibility);
        Click(bar.colorPanel.buttons[1]);
        Click(bar.lineButton);
        Assert.Equal(1f, bar.linePanel.visibility);
        Click(bar.linePanel.buttons[3]);
        Stroke(new Vector2(300f, 300f), new Vector2(500f, 300f), new Vector2(700f, 300f));

        // The presses on the bar and in its panels started no stroke.
        GameObject[] strokes = Strokes();
        Assert.Equal(2, strokes.Length);
        Assert.Equal(tool.colors[0], strokes[0].GetComponent<Renderer>().material.color);
        Assert.Equal(tool.colors[1], strokes[1].GetComponent<Renderer>().material.color);
        Assert.True(Width(strokes[1]) > Width(strokes[0]));
        Click(bar.undoButton);
        Assert.False(strokes[1].activeSelf);
        Assert.True(strokes[0].activeSelf);
        Click(bar.redoButton);
        Assert.True(strokes[1].activeSelf);
    }
}
