using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drag and drop: the drag and drop logic with its parts (each a click object under a parent that holds its
/// place), the tray that the parts are laid out on, and the hit plane, under a running service. Entering lays
/// the picked parts out on the tray; a part dragged with the mouse back onto its place and let go there is
/// put in place and counts as right.
/// </summary>
public class DragAndDropTests : PlayerWorld
{
    static readonly Vector3 Place = new Vector3(-1f, 0f, 1f);

    LogicDragAndDrop logic;
    LogicControl control;
    Camera camera;

    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        return go;
    }

    DragAndDropClick Part(GameObject parent, string name, Vector3 place)
    {
        GameObject holder = Child(parent, name, place);
        GameObject click = Child(holder, name + "_click", Vector3.zero);
        click.AddComponent<BoxCollider>();
        DragAndDropClick part = click.AddComponent<DragAndDropClick>();
        part.meshObject = Child(click, "mesh", Vector3.zero);
        part.meshObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { color = Color.white };
        return part;
    }

    DragAndDropClick[] Scene(int parts, params Vector3[] trays)
    {
        var scene = new ServiceScene();
        GameObject view = scene.Object("view", new Vector3(2f, 8f, -8f));
        camera = view.AddComponent<Camera>();
        view.transform.LookAt(new Vector3(2f, 0f, 0f));
        scene.cameraManager.cameras = new[] { view.AddComponent<kCameraControl>() };
        GameObject root = scene.Object("Main Template", Vector3.zero);
        control = Child(root, "logicControl", Vector3.zero).AddComponent<LogicControl>();
        control.scores = new Scores { maxQuestion = parts };
        GameObject skeleton = Child(root, "skeleton", Vector3.zero);
        DragAndDropClick[] items = Enumerable.Range(0, parts).Select(i => Part(skeleton, "bone" + i, new Vector3(-1f - i, 0f, 1f))).ToArray();
        GameObject hitPlane = Child(root, "hitplane", Vector3.zero);
        hitPlane.layer = 8;
        hitPlane.AddComponent<BoxCollider>().size = new Vector3(200f, 0.01f, 200f);
        logic = Child(skeleton, "logicDragAndDrop", Vector3.zero).AddComponent<LogicDragAndDrop>();
        logic.settings.hitPlane = hitPlane;
        logic.settings.moveCamera = false;
        logic.settings.itemsPopupOnStartInterval = 0f;
        logic.settings.bounds = trays.Select((p, i) =>
        {
            GameObject tray = Child(root, "tray" + i, p);
            tray.transform.localScale = new Vector3(3f, 1f, 3f * (i + 1));
            DragAndDropBounds bounds = tray.AddComponent<DragAndDropBounds>();
            bounds.primaryDirection = Vector3.right;
            bounds.secondaryDirection = Vector3.forward;
            bounds.randomRotationBounds = Vector3.zero;
            return bounds;
        }).ToArray();
        control.logics = new Logic[] { logic };
        // The camera manager keeps in its cameras' masks only the layers that the scene's objects use.
        scene.WakeBeforeService(root);
        scene.Start();
        control.DoEnterLogic(0, true, false);
        Frames(2);
        return items;
    }

    public override void Dispose()
    {
        Input.ResetInputAxes();
        base.Dispose();
    }

    /// <summary>Presses on the part, drags it with the mouse to the point, holds it there a second and lets go.</summary>
    void Drag(DragAndDropClick part, Vector3 point, System.Action whileHeld = null)
    {
        Vector3 from = camera.WorldToScreenPoint(part.transform.parent.position), to = camera.WorldToScreenPoint(point);
        Input.mousePosition = new Vector3(from.x, from.y, 0f);
        Frames(2);
        Input.SetMouseButton(0, true);
        Frames(2);
        for (int i = 1; i <= 30; i++)
        {
            Vector3 step = Vector3.Lerp(from, to, i / 30f);
            Input.mousePosition = new Vector3(step.x, step.y, 0f);
            Frames(1);
        }
        whileHeld?.Invoke();
        Frames(60);
        Input.SetMouseButton(0, false);
        Frames(3);
    }

    [Fact]
    public void PartDraggedOntoItsPlaceAndLetGoThereIsPutInPlaceAndIsRight()
    {
        DragAndDropClick bone = Scene(1, new Vector3(4f, 0f, 0f))[0];
        Transform holder = bone.transform.parent;
        Assert.True(Vector3.Distance(holder.position, new Vector3(4f, 0f, 0f)) < 1.5f);
        Assert.True(bone.GetOcclusion());

        Drag(bone, Place, () => Assert.Same(bone, logic.GetSelectedItem()));

        Assert.Equal(DragAndDropClickPositionState.Correct, bone.GetPositionState());
        Assert.Equal(Place, holder.position);
        Assert.Null(logic.GetSelectedItem());
        Assert.Equal(1f, control.scores.scoreRight);
    }

    [Fact]
    public void PartLetGoAwayFromItsPlaceStaysWrong()
    {
        DragAndDropClick bone = Scene(1, new Vector3(4f, 0f, 0f))[0];

        Drag(bone, new Vector3(1f, 0f, 1f));

        Assert.NotEqual(DragAndDropClickPositionState.Correct, bone.GetPositionState());
        Assert.True(Vector3.Distance(bone.transform.parent.position, new Vector3(1f, 0f, 1f)) < 0.5f);
        Assert.Equal(0f, control.scores.scoreRight);
    }

    [Fact]
    public void PickedPartsAreSharedOutOverTheTraysByTheirSize()
    {
        DragAndDropClick[] bones = Scene(3, new Vector3(4f, 0f, 0f), new Vector3(4f, 0f, 6f));
        Vector3[] holders = bones.Select(b => b.transform.parent.position).ToArray();

        Assert.All(bones, b => Assert.True(b.GetOcclusion()));
        Assert.Equal(1, holders.Count(p => Mathf.Abs(p.x - 4f) <= 1.5f && Mathf.Abs(p.z) <= 1.5f));
        Assert.Equal(2, holders.Count(p => Mathf.Abs(p.x - 4f) <= 1.5f && Mathf.Abs(p.z - 6f) <= 3f));
    }
}
