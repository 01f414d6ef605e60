/*
 * Drives the scale game in two ways: in a scene built by hand, where weights are moved by calling
 * SetSelection and DropSelectedObject directly, and in a project built from its bundle, where a
 * simulated mouse drags them and the GUI buttons are clicked. Scene wires the logic to its
 * windows, pans, animation clips and four weights, then starts the service, sets the language XML
 * and enters the logic through LogicControl. The fields are filled by Scene, or by the project
 * test from the running scene, and are shared by Drop and the assertions, so Scene must run before
 * either. Dispose clears the language data so the XML set here does not reach later tests.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using static BundleJson;
using Xunit;

/// <summary>
/// Scale: the scale logic with its weights, pans and "done" spot, the beam and stanchion animations and its quiz
/// and evaluation windows, under a running service with the scale's language data. Weights dropped on the pans
/// allow a weighing only with as many on each pan; the weighing tips the beam to the heavier pan; the odd
/// weight dropped on the done spot is right, rated by the number of weighings. A project's scale, from its bundle:
/// the weights dragged by mouse onto the pans, the quiz window's button weighing them, the odd one dragged onto the done
/// spot and the evaluation's restart button starting over.
/// </summary>
public class ScaleTests : PlayerWorld
{
    /// <summary>
    /// Set by Scene in the first three tests; the project test reassigns only scale and control,
    /// from the objects the bundle creates.
    /// </summary>
    LogicScale scale;
    LogicControl control;
    WindowQuizScale quiz;
    WindowEvaluateScale evaluate;
    /// <summary>
    /// The four weights Scene creates; the tests find the odd one by its weightType and never by
    /// its index.
    /// </summary>
    ScaleWeightHandler[] weights;

    /// <summary>
    /// localPosition is set after parenting, so the position is relative to the parent object.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// Registers the empty clip under its own name, so the Animation and the logic's clip fields
    /// hold the same object; the tests compare scaleAnim.clip against these fields by reference.
    /// </summary>
    static AnimationClip Clip(Animation animation, string name)
    {
        var clip = new AnimationClip { name = name };
        animation.AddClip(clip, name);
        return clip;
    }

    /// <summary>
    /// Each pan points back at scale, so scale must already be assigned when Pan is called, as
    /// Scene does.
    /// </summary>
    ScalePositionHandler Pan(GameObject root, string name, float x)
    {
        ScalePositionHandler pan = Child(root, name, new Vector3(x, 0f, 0f)).AddComponent<ScalePositionHandler>();
        pan.logic = scale;
        return pan;
    }

    /// <summary>
    /// Order matters here: every component is added and wired before scene.Start, and the language
    /// XML is set after Start but before DoEnterLogic, which supplies the question that the first
    /// test reads back.
    /// </summary>
    void Scene(LogicScaleGameType type)
    {
        var scene = new ServiceScene();
        GameObject root = scene.Object("Main Template", Vector3.zero);
        control = Child(root, "logicControl", Vector3.zero).AddComponent<LogicControl>();
        control.scores = new Scores();
        quiz = Child(root, "windowQuizScale", Vector3.zero).AddComponent<WindowQuizScale>();
        evaluate = Child(root, "windowEvaluateScale", Vector3.zero).AddComponent<WindowEvaluateScale>();
        scale = Child(root, "logicScale", Vector3.zero).AddComponent<LogicScale>();
        scale.gameType = type;
        scale.windowQuiz = quiz;
        scale.windowEvaluate = evaluate;
        scale.placingPositionLeft = Pan(root, "left", -2f);
        scale.placingPositionRight = Pan(root, "right", 2f);
        scale.placingPositionDone = Pan(root, "done", 0f);
        Animation beam = Child(root, "beam", Vector3.zero).AddComponent<Animation>();
        scale.scaleAnim = beam;
        scale.scaleMoveCenter = Clip(beam, "center");
        scale.scaleMoveLeft = Clip(beam, "left");
        scale.scaleMoveRight = Clip(beam, "right");
        Animation stanchion = Child(root, "stanchion", Vector3.zero).AddComponent<Animation>();
        scale.stanchionAnim = stanchion;
        scale.stanchionAnimClip = Clip(stanchion, "measure");
        scale.stanchionAnimReset = Clip(stanchion, "reset");
        // The weights sit in a row at x 0 to 3 and z -3, off the pans, which lie on z 0.
        weights = Enumerable.Range(0, 4).Select(i => Child(root, "weight" + i, new Vector3(i, 0f, -3f)).AddComponent<ScaleWeightHandler>()).ToArray();
        // Index 0 of logics is the scale, which is the logic that DoEnterLogic(0, ...) enters.
        control.logics = new Logic[] { scale };
        scene.Start();
        // The task id carries the game type's name, matching scale.gameType, and the measure count
        // is 2; with it, the theory below expects two weighings to rate Flawless and three to rate
        // Good.
        kData.language.dataXML = kXML.Parse("<merleg cim=\"Scale\"><feladat nolang_feladat_id=\"" + type + "\" feladat=\"Which one differs?\" nolang_measure_count=\"2\"/></merleg>");
        control.DoEnterLogic(0, true, false);
        // Runs 65 frames after entering so the logic settles before any drop.
        Frames(65);
    }

    public override void Dispose()
    {
        // The language data is static, so it is replaced before base cleanup.
        kData.language = new LanguageStruct();
        base.Dispose();
    }

    /// <summary>
    /// DropSelectedObject acts on the current selection, so SetSelection must come first, the same
    /// pair of calls a finished drag makes.
    /// </summary>
    void Drop(ScaleWeightHandler weight, ScalePositionHandler pan)
    {
        scale.SetSelection(weight, true);
        scale.DropSelectedObject(pan);
    }

    [Fact]
    public void WeighingTipsTheBeamToTheHeavierPanAndTheHeavyWeightOnTheDoneSpotIsRight()
    {
        Scene(LogicScaleGameType.Simple);
        ScaleWeightHandler heavy = Assert.Single(weights, w => w.weightType == LogicScaleWeightType.Heavy);
        ScaleWeightHandler[] normal = weights.Where(w => w != heavy).ToArray();
        Assert.Equal("Which one differs?", scale.question);

        // The counts go 1:1, then 1:2, then 2:2, and canMeasure follows them: true, false, true.
        Drop(normal[0], scale.placingPositionLeft);
        Drop(heavy, scale.placingPositionRight);
        Assert.True(scale.canMeasure);
        Drop(normal[1], scale.placingPositionRight);
        Assert.False(scale.canMeasure);
        Drop(normal[2], scale.placingPositionLeft);
        Assert.True(scale.canMeasure);
        // With the pans balanced, the quiz button offers Next, which is the button that starts a
        // weighing.
        Assert.Equal(QuizButtonState.Next, quiz.GetButtonState());

        // The heavy weight is on the right pan, so after 30 frames the beam plays scaleMoveRight
        // and one weighing has been counted.
        scale.OnScaleQuizNextClicked();
        Frames(30);
        Assert.Same(scale.scaleMoveRight, scale.scaleAnim.clip);
        Assert.Equal(1, control.scores.current);
        // By 155 frames after the click the beam has gone back to its center clip.
        Frames(125);
        Assert.Same(scale.scaleMoveCenter, scale.scaleAnim.clip);

        // Dropping the heavy weight on the done spot takes it off the right pan, leaving only
        // normal[1] there; a right answer after a single weighing rates Lucky.
        Drop(heavy, scale.placingPositionDone);

        Assert.Equal(1f, control.scores.scoreRight);
        Assert.Equal(LogicScaleGameResult.Lucky, evaluate.result);
        Assert.Equal(new[] { normal[1] }, scale.placingPositionRight.placedWeights);
    }

    [Theory]
    [InlineData(2, LogicScaleGameResult.Flawless)]
    [InlineData(3, LogicScaleGameResult.Good)]
    public void AnswerIsRatedByTheWeighingsAgainstThePerfectCount(int weighings, LogicScaleGameResult rating)
    {
        // In LightOnly the pans hold two normal weights, so every weighing balances and the beam
        // stays at center.
        Scene(LogicScaleGameType.LightOnly);
        ScaleWeightHandler light = Assert.Single(weights, w => w.weightType == LogicScaleWeightType.Light);
        ScaleWeightHandler[] normal = weights.Where(w => w != light).ToArray();
        Drop(normal[0], scale.placingPositionLeft);
        Drop(normal[1], scale.placingPositionRight);
        for (int i = 0; i < weighings; i++)
        {
            scale.OnScaleQuizNextClicked();
            Frames(30);
            Assert.Same(scale.scaleMoveCenter, scale.scaleAnim.clip);
        }

        Drop(light, scale.placingPositionDone);

        Assert.Equal(1f, control.scores.scoreRight);
        Assert.Equal(rating, evaluate.result);
    }

    [Fact]
    public void NormalWeightOnTheDoneSpotIsWrong()
    {
        Scene(LogicScaleGameType.Simple);

        // Any normal weight on the done spot is wrong, even before a single weighing.
        Drop(weights.First(w => w.weightType == LogicScaleWeightType.Normal), scale.placingPositionDone);

        Assert.Equal(1f, control.scores.scoreWrong);
        Assert.Equal(LogicScaleGameResult.Wrong, evaluate.result);
    }

    // ---- the scale as its project's bundle holds it ----

    static JsonObject Box(float x, float y, float z, float centerY = 0f) => Fields("BoxCollider", new JsonObject { ["size"] = V(x, y, z), ["center"] = V(0f, centerY, 0f) });

    /// <summary>
    /// Clips are referenced by name, with a length of 1; the beam's clip list and the logic's
    /// fields use the same names.
    /// </summary>
    static JsonObject ClipJson(string name) => new JsonObject { ["name"] = name, ["length"] = 1 };

    /// <summary>
    /// The scale under a camera looking down: the pans (their colliders at the floor, their weights resting 0.7 above, their
    /// click planes between), the hit plane (layer 8) that a dragged weight follows, and four weights in a row before them.
    /// </summary>
    static JsonObject ScaleProject(RunningProject project)
    {
        // Object references in the bundle are paths under the root "Main Template".
        const string M = "Main Template/";
        // The evaluation texts come as a second element after the task; the evaluation window's
        // fields give it xmlChildIndex 1.
        project.dataXML = "<merleg cim=\"Scale\"><feladat nolang_feladat_id=\"Simple\" feladat=\"Which one differs?\" nolang_measure_count=\"2\"/></merleg>" +
            "<ertekeles cim=\"Result\"><t restart=\"Again\" measure1=\"\" measure2=\"\" flawless=\"Flawless\" wrong=\"Wrong\" good=\"Good\" lucky=\"Lucky\"/></ertekeles>";
        // The camera is 10 above the origin and rotated 90 degrees about x, so it looks straight
        // down; it replaces the project's cameras, so DragOnto's screen points come from it.
        project.objects.Add(Obj("camera", Fields("Transform", new JsonObject { ["localPosition"] = V(0f, 10f, 0f), ["localEulerAngles"] = V(90f, 0f, 0f) }), "Camera", "kCameraControl"));
        project.Cameras.Clear();
        project.Cameras.Add("camera");
        JsonObject Pan(string name, float x, float z)
        {
            // In world terms the pan collider sits at y 0 (0.7 - 0.7), its click plane at y 0.5,
            // and the hit plane at y 0.6.
            JsonObject pan = Obj(name, At(x, 0.7f, z), Box(2f, 0.1f, 2f, -0.7f), Fields("ScalePositionHandler", new JsonObject { ["logic"] = M + "logicScale", ["clickPlane"] = M + name + "/click" }));
            pan["children"] = new JsonArray(Obj("click", At(0f, -0.2f, 0f), Box(2f, 0.1f, 2f)));
            return pan;
        }
        JsonObject hitplane = Obj("hitplane", At(0f, 0.6f, 0f), Box(40f, 0.1f, 40f));
        hitplane["layer"] = 8;
        var children = new System.Collections.Generic.List<JsonNode>
        {
            Obj("windowQuizScale", new JsonObject { ["type"] = "WindowQuizScale", ["enabled"] = false, ["fields"] = new JsonObject { ["windowType"] = "Quiz" } }),
            Obj("windowEvaluateScale", new JsonObject { ["type"] = "WindowEvaluateScale", ["enabled"] = false, ["fields"] = new JsonObject { ["xmlChildIndex"] = 1, ["width"] = 360, ["height"] = 255 } }),
            Obj("logicScale", Fields("LogicScale", new JsonObject { ["windowQuiz"] = M + "windowQuizScale", ["windowEvaluate"] = M + "windowEvaluateScale",
                ["placingPositionLeft"] = M + "left", ["placingPositionRight"] = M + "right", ["placingPositionDone"] = M + "done", ["hitplane"] = M + "hitplane",
                ["scaleAnim"] = M + "beam", ["scaleMoveCenter"] = ClipJson("center"), ["scaleMoveLeft"] = ClipJson("left"), ["scaleMoveRight"] = ClipJson("right"),
                ["stanchionAnim"] = M + "stanchion", ["stanchionAnimClip"] = ClipJson("measure"), ["stanchionAnimReset"] = ClipJson("reset") })),
            Pan("left", -3f, 0f), Pan("right", 3f, 0f), Pan("done", 0f, 3f), hitplane,
            Obj("beam", Fields("Animation", new JsonObject { ["clip"] = ClipJson("center"), ["clips"] = new JsonArray(ClipJson("center"), ClipJson("left"), ClipJson("right")) })),
            Obj("stanchion", Fields("Animation", new JsonObject { ["clip"] = ClipJson("measure"), ["clips"] = new JsonArray(ClipJson("measure"), ClipJson("reset")) })),
        };
        // The weights are at x -3, -1, 1 and 3, so two lie on each side of x = 0; the project test
        // picks pans by that sign.
        for (int i = 0; i < 4; i++) children.Add(Obj("weight" + i, At(-3f + 2f * i, 1f, -3f), Box(0.5f, 0.5f, 0.5f), "MeshRenderer", Fields("ScaleWeightHandler", new JsonObject { ["logic"] = M + "logicScale" })));
        // The root's logic list names logicScale, which is the logic the game runs.
        return RunningProject.Game("Main Template", new JsonArray(M + "logicScale"), children.ToArray());
    }

    /// <summary>A user's drag: pressed on the weight, moved onto the pan in 20 frames, held there a while and let go.</summary>
    static void DragOnto(Camera camera, ScaleWeightHandler weight, ScalePositionHandler pan)
    {
        // Both ends are screen positions seen by the top-down camera, so the Lerp below moves the
        // mouse along a straight line on screen.
        Vector3 from = camera.WorldToScreenPoint(weight.transform.position), to = camera.WorldToScreenPoint(pan.transform.position);
        Input.mousePosition = from;
        // One frame with the mouse over the weight before the press, so the press lands on it.
        Frames(1);
        Input.SetMouseButton(0, true);
        Frames(2);
        // f / 20 reaches 1 at f = 20, so the last step puts the mouse exactly on the pan.
        for (int f = 1; f <= 20; f++)
        {
            Input.mousePosition = Vector3.Lerp(from, to, f / 20f);
            Frames(1);
        }
        // The mouse is held over the pan for 40 frames, then the drop gets 60 frames to finish.
        Frames(40);
        Input.SetMouseButton(0, false);
        Frames(60);
    }

    [Fact]
    public void ProjectsWeightsDraggedOntoThePansAreWeighedByTheQuizButtonAndTheEvaluationRestarts()
    {
        var project = new RunningProject();
        project.objects.Add(ScaleProject(project));
        project.Start();
        scale = Object.FindObjectOfType<LogicScale>();
        control = Object.FindObjectOfType<LogicControl>();
        Camera camera = GameObject.Find("camera").GetComponent<Camera>();
        // Gives the project 120 frames to start the scale before any drag.
        Frames(120);
        // Reads the weights from the logic's own list, since the bundle creates them.
        ScaleWeightHandler heavy = Assert.Single(scale.weights, w => w.weightType == LogicScaleWeightType.Heavy);

        // Each weight is dragged onto the pan on its own side of the row.
        bool heavyLeft = heavy.transform.position.x < 0f;
        // x < 0 != heavyLeft picks a weight on the other side: if the heavy one is at x 1, it
        // takes the first weight with x < 0 and drags it onto the left pan.
        DragOnto(camera, scale.weights.First(w => w.transform.position.x < 0f != heavyLeft), heavyLeft ? scale.placingPositionRight : scale.placingPositionLeft);
        DragOnto(camera, heavy, heavyLeft ? scale.placingPositionLeft : scale.placingPositionRight);
        Assert.True(scale.canMeasure);
        // Clicks the quiz window's footer button, where the hand-built tests call
        // OnScaleQuizNextClicked directly.
        ClickAt(Object.FindObjectOfType<GUIHierarchyWindowQuizScale>().footerStateButton.rectTransform);
        Frames(30);
        // The beam tips toward whichever side the heavy weight went to.
        Assert.Same(heavyLeft ? scale.scaleMoveLeft : scale.scaleMoveRight, scale.scaleAnim.clip);
        // 150 more frames, past the 155 that the first test needs for the beam to return to
        // center.
        Frames(150);
        // After one weighing the heavy weight goes to the done spot, which opens the evaluation
        // window.
        DragOnto(camera, heavy, scale.placingPositionDone);
        Assert.Equal(1f, control.scores.scoreRight);
        Assert.True(scale.windowEvaluate.enabled);
        Frames(60);

        // The evaluation window fits its content, so its restart button lies within its scroll rect's mask.
        ClickAt(Object.FindObjectOfType<GUIHierarchyWindowEvaluateScale>().GetComponentsInChildren<GUIHierarchyButton>().Single(b => b.name == "restartButton").rectTransform);
        Frames(60);
        // Restart closes the evaluation, zeroes the right score and empties the done spot.
        Assert.False(scale.windowEvaluate.enabled);
        Assert.Equal(0f, control.scores.scoreRight);
        Assert.Empty(scale.placingPositionDone.placedWeights);
    }
}
