/*
 * Tests of the shape quiz that drive it as a player would and read the logic control's scores
 * after each click. GameType and Game build the quiz in code: shapes whose pictures are named by
 * shape index, with the right picture second, and a UI manager wired to four corner images. The
 * service scene then starts and the logic is entered. Other tests build the same game from a
 * project's object tree and click by screen position, check the corner canvas when the service
 * does not draw through OnGUI, and call CreateQuestions on a bare logic with no scene running.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Shape game: the shape game logic with its game type (shapes, their right and wrong pictures) and the UI
/// manager's four corner images, under a running service. A question shows one shape and its pictures in
/// the corners; a click on the right picture is right, hides the others and moves on; a wrong one is wrong. A
/// project's game, from its bundle, shows its pictures by their names, a click through its own event system
/// beside the GUI hierarchy's counts once, and the game goes through its shapes to the quiz window's evaluation, whose
/// restart button starts it over from no scores.
/// </summary>
public class ShapeGameTests : PlayerWorld
{
    /// <summary>
    /// Parents with false so the new object keeps its own local position, rotation and scale
    /// instead of being adjusted to hold a world placement.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// The 4×4 content is never looked at: the tests only compare the texture name a corner shows
    /// with the image names of the shape in question.
    /// </summary>
    static Texture2D Picture(string name)
    {
        return new Texture2D(4, 4) { name = name };
    }

    /// <summary>
    /// For shape i the pictures are "wrong{i}a", "right{i}", "wrong{i}b" and "wrong{i}c", with the
    /// right flag on the second. A shape index read from the object name "shape{i}" therefore gives
    /// the expected right picture. With variantCount 3 a question shows three of the four: the
    /// right one and two wrong ones.
    /// </summary>
    static ShapeGameType GameType(GameObject root, int shapes)
    {
        // textures starts empty and is replaced once the items exist, since its list comes from
        // their image names.
        var type = new ShapeGameType { maxQuestion = shapes, variantCount = 3, textures = new Texture2D[0] };
        type.items = Enumerable.Range(0, shapes).Select(i => new ShapeGameItem
        {
            gameObject = Child(root, "shape" + i),
            images = new[] { "wrong" + i + "a", "right" + i, "wrong" + i + "b", "wrong" + i + "c" },
            right = new[] { false, true, false, false },
        }).ToArray();
        // One texture per image name, in item order. Two shapes give eight textures, each named as
        // the image string that the corners are later matched by.
        type.textures = type.items.SelectMany(item => item.images).Select(Picture).ToArray();
        return type;
    }

    /// <summary>The game of the given shapes with its logic control and the four corner images, entered under a running service.</summary>
    static ShapeGameLogic Game(ServiceScene scene, GameObject root, ShapeGameType type, out LogicControl control, out ShapeGameLogicUIImage[] corners)
    {
        // The logic control holds the Scores that the clicks add to and the tests read back.
        control = Child(root, "logicControl").AddComponent<LogicControl>();
        control.scores = new Scores();
        ShapeGameLogic game = Child(root, "shapeGame").AddComponent<ShapeGameLogic>();
        game.gameTypes = new[] { type };
        // The game is the control's only logic, so index 0 in DoEnterLogic below is this game.
        control.logics = new Logic[] { game };
        // The manager is tied to the game, and below each corner is tied to the manager.
        ShapeGameLogicUIManager manager = Child(root, "ui").AddComponent<ShapeGameLogicUIManager>();
        manager.shapeGameLogic = game;
        corners = new ShapeGameLogicUIImage[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject corner = Child(manager.gameObject, "corner" + i);
            // The corner's RawImage is added before its ShapeGameLogicUIImage, so it is already on
            // the object when that component arrives.
            RawImage image = corner.AddComponent<RawImage>();
            corners[i] = corner.AddComponent<ShapeGameLogicUIImage>();
            corners[i].shapeGameLogicUIManager = manager;
            corner.AddComponent<RectTransform>();
        }
        // The slots get corners[0] to corners[3] as top left, bottom left, top right and bottom
        // right. The tests find corners by the picture they show, not by slot.
        manager.cornerImageTopLeft = corners[0].GetComponent<RawImage>();
        manager.cornerImageBottomLeft = corners[1].GetComponent<RawImage>();
        manager.cornerImageTopRight = corners[2].GetComponent<RawImage>();
        manager.cornerImageBottomRight = corners[3].GetComponent<RawImage>();
        // The scene starts before the logic is entered. One frame after entering lets the first
        // question show its shape and pictures before the caller looks.
        scene.Start();
        control.DoEnterLogic(0, true, false);
        Frames(1);
        return game;
    }

    [Fact]
    public void RightCornerPictureIsRightHidesTheOthersAndTheNextShapeFollows()
    {
        var scene = new ServiceScene();
        GameObject root = scene.Object("Main Template", Vector3.zero);
        ShapeGameLogic game = Game(scene, root, GameType(root, 2), out LogicControl control, out ShapeGameLogicUIImage[] corners);

        // Exactly one shape object is active: the one the current question asks about.
        GameObject shown = Assert.Single(game.gameTypes[0].items.Select(item => item.gameObject), go => go.activeSelf);
        // For the name "shape1" the index is "1", so the right picture must be "right1".
        string index = shown.name.Substring("shape".Length);
        // Three of the four corners are enabled, as variantCount is 3.
        Assert.Equal(3, corners.Count(c => c.rawImage.enabled));
        ShapeGameLogicUIImage right = Assert.Single(corners, c => c.rawImage.enabled && c.rawImage.texture.name == "right" + index);
        // Any other enabled corner must show one of the shape's wrong pictures, e.g. "wrong1a".
        ShapeGameLogicUIImage wrong = corners.First(c => c.rawImage.enabled && c != right);
        Assert.StartsWith("wrong" + index, wrong.rawImage.texture.name);

        // A wrong click counts one wrong and the right click one right. A wrong click after the
        // right answer counts nothing more, so the wrong score stays at 1.
        wrong.OnPointerClick(null);
        Assert.Equal(1f, control.scores.scoreWrong);
        right.OnPointerClick(null);
        Assert.Equal(1f, control.scores.scoreRight);
        wrong.OnPointerClick(null);
        Assert.Equal(1f, control.scores.scoreWrong);
        Frames(1);
        // One frame after the right answer, only its corner is still enabled.
        Assert.Equal(new[] { right }, corners.Where(c => c.rawImage.enabled));

        // 70 frames are a little under 1.2 s at 1/60 s each. By then the answered shape is hidden
        // and a different one is shown with its own right picture; with two shapes that is the
        // other one.
        Frames(70);
        Assert.False(shown.activeSelf);
        GameObject next = Assert.Single(game.gameTypes[0].items.Select(item => item.gameObject), go => go.activeSelf);
        Assert.NotEqual(shown, next);
        Assert.Single(corners, c => c.rawImage.enabled && c.rawImage.texture.name == "right" + next.name.Substring("shape".Length));
    }

    [Fact]
    public void AQuestionOfFewerPicturesShowsOnlyItsOwn()
    {
        var scene = new ServiceScene();
        GameObject root = scene.Object("Main Template", Vector3.zero);
        // Shape 0 has four pictures, shape 1 two; three questions take them in turns, so one follows the other.
        ShapeGameType type = GameType(root, 2);
        (type.variantCount, type.maxQuestion, type.uniqueItems) = (4, 3, false);
        (type.items[1].images, type.items[1].right) = (new[] { "right1", "wrong1a" }, new[] { true, false });
        // The logic control is discarded, as only the pictures are checked here.
        ShapeGameLogic game = Game(scene, root, type, out _, out ShapeGameLogicUIImage[] corners);

        // Three questions over two shapes without uniqueness bring up both shapes: shape 0 with
        // four pictures and shape 1 with two.
        for (int q = 0; q < 3; q++)
        {
            ShapeGameItem shown = Assert.Single(type.items, item => item.gameObject.activeSelf);
            // The sorted names in the enabled corners must equal the shown shape's sorted images,
            // four for shape 0 and two for shape 1, whichever corner each lands in.
            Assert.Equal(shown.images.OrderBy(name => name), corners.Where(c => c.rawImage.enabled).Select(c => c.rawImage.texture.name).OrderBy(name => name));
            // Clicking the right picture and waiting 70 frames moves on to the next question.
            corners.First(c => c.rawImage.enabled && c.rawImage.texture.name.StartsWith("right")).OnPointerClick(null);
            Frames(70);
        }
    }

    /// <summary>A corner picture of the project's canvas: a raw image in a 200 px square at the anchor's corner.</summary>
    static JsonObject Corner(string name, float x, float y) => new JsonObject
    {
        ["name"] = name,
        ["components"] = new JsonArray(
            new JsonObject { ["type"] = "RectTransform", ["fields"] = new JsonObject { ["anchorMin"] = new JsonObject { ["x"] = x, ["y"] = y }, ["anchorMax"] = new JsonObject { ["x"] = x, ["y"] = y },
                ["pivot"] = new JsonObject { ["x"] = x, ["y"] = y }, ["sizeDelta"] = new JsonObject { ["x"] = 200, ["y"] = 200 } } },
            "UnityEngine.UI.RawImage",
            new JsonObject { ["type"] = "ShapeGameLogicUIImage", ["fields"] = new JsonObject { ["shapeGameLogicUIManager"] = "game/canvas" } }),
    };

    [Fact]
    public void ProjectShowsItsNamedPicturesOneClickWithItsOwnEventSystemCountsOnceAndTheLastShapeEvaluates()
    {
        // The project's bundle: the game's shapes and named pictures, its quiz window, its canvas of four corners, and its
        // own event system beside the GUI hierarchy's.
        var pictures = new JsonArray();
        var items = new JsonArray();
        for (int i = 0; i < 2; i++)
        {
            // Each shape here lists its right picture first, then two wrong ones. The texture
            // entry for each name is 4, 4 and the name.
            var images = new JsonArray("right" + i, "wrong" + i + "a", "wrong" + i + "b");
            foreach (JsonNode name in images) pictures.Add(new JsonArray(4, 4, name.GetValue<string>()));
            items.Add(new JsonObject { ["gameObject"] = "game/shape" + i, ["images"] = images, ["right"] = new JsonArray(true, false, false) });
        }
        var project = new RunningProject();
        // The game's object holds the shape game logic, both shape objects, the disabled quiz
        // window, a canvas whose manager names the corner images by their paths under
        // "game/canvas", and an event system of its own.
        project.objects.Add(RunningProject.Game("game", new JsonArray("game/shapeGame"),
            new JsonObject { ["name"] = "shapeGame", ["components"] = new JsonArray(new JsonObject { ["type"] = "ShapeGameLogic", ["fields"] = new JsonObject { ["gameTypes"] = new JsonArray(new JsonObject {
                ["maxQuestion"] = 2, ["variantCount"] = 3, ["items"] = items, ["textures"] = pictures }) } }) },
            new JsonObject { ["name"] = "shape0" }, new JsonObject { ["name"] = "shape1" },
            new JsonObject { ["name"] = "windowQuiz", ["components"] = new JsonArray(new JsonObject { ["type"] = "WindowQuiz", ["enabled"] = false }) },
            new JsonObject
            {
                ["name"] = "canvas",
                ["components"] = new JsonArray("RectTransform", new JsonObject { ["type"] = "Canvas", ["fields"] = new JsonObject { ["sortingOrder"] = 10 } }, "UnityEngine.UI.GraphicRaycaster",
                    new JsonObject { ["type"] = "ShapeGameLogicUIManager", ["fields"] = new JsonObject { ["shapeGameLogic"] = "game/shapeGame",
                        ["cornerImageTopLeft"] = "game/canvas/topLeft", ["cornerImageBottomLeft"] = "game/canvas/bottomLeft", ["cornerImageTopRight"] = "game/canvas/topRight", ["cornerImageBottomRight"] = "game/canvas/bottomRight" } }),
                ["children"] = new JsonArray(Corner("topLeft", 0, 1), Corner("bottomLeft", 0, 0), Corner("topRight", 1, 1), Corner("bottomRight", 1, 0)),
            },
            new JsonObject { ["name"] = "EventSystem", ["components"] = new JsonArray("UnityEngine.EventSystems.EventSystem", "UnityEngine.EventSystems.StandaloneInputModule") }));
        project.Start();
        Assert.True(Object.FindObjectsOfType<UnityEngine.EventSystems.EventSystem>().Length > 1);

        ShapeGameLogicUIImage[] corners = Object.FindObjectsOfType<ShapeGameLogicUIImage>();
        // variantCount 3 equals each shape's picture count, so all three of the first shape's
        // pictures show.
        Assert.True(FramesUntil(() => corners.Count(c => c.rawImage.enabled) == 3, 10));
        ShapeGameLogicUIImage[] shown = corners.Where(c => c.rawImage.enabled).ToArray();
        // Of the three shown, only "wrong{i}a" ends in "a", so this is a wrong picture whichever
        // shape came first.
        ShapeGameLogicUIImage wrong = Assert.Single(shown, c => c.rawImage.texture.name.EndsWith("a"));
        LogicControl control = Object.FindObjectOfType<LogicControl>();
        ClickAt(wrong.rectTransform);
        // With two event systems present, a wrong score of exactly 1 shows the click counted once.
        Assert.Equal(1f, control.scores.scoreWrong);

        // Each shape's right picture moves on to the next; only the last one ends the game in the quiz window's evaluation.
        WindowQuiz quiz = Object.FindObjectOfType<WindowQuiz>();
        // For each of the two shapes, waits up to 90 frames for the corners, checks the quiz is
        // not yet evaluating, and clicks the right picture. Only after the second shape does the
        // button state turn to Evaluate.
        void ClickRightPictures()
        {
            for (int q = 0; q < 2; q++)
            {
                Assert.True(FramesUntil(() => corners.Count(c => c.rawImage.enabled) == 3, 90));
                Assert.NotEqual(QuizButtonState.Evaluate, quiz.GetButtonState());
                ClickAt(corners.Single(c => c.rawImage.enabled && c.rawImage.texture.name.StartsWith("right")).rectTransform);
            }
            Assert.True(FramesUntil(() => quiz.GetButtonState() == QuizButtonState.Evaluate, 90));
        }
        ClickRightPictures();

        // The evaluation shows in the window, and its restart button starts the game over from no scores; a flawless
        // second round's evaluation counts only that round.
        Frames(60);
        // After the first round the scores are the two right answers plus the one wrong click from
        // the start.
        Assert.Equal((2f, 1f), (control.scores.scoreRight, control.scores.scoreWrong));
        // The restart button is found by name among the quiz window's GUI hierarchy buttons and
        // clicked at its middle.
        ClickAt(quiz.GetGUIHierarchyWindow().GetComponentsInChildren<GUIHierarchyButton>().Single(b => b.name == "evaluateRestartButton").rectTransform);
        Assert.True(FramesUntil(() => corners.Count(c => c.rawImage.enabled) == 3, 90));
        // The restart zeroes both scores before any new click.
        Assert.Equal((0f, 0f), (control.scores.scoreRight, control.scores.scoreWrong));
        ClickRightPictures();
        // Two right answers and no wrong one show that the evaluation counts this round alone.
        Assert.Equal((2f, 0f), (control.scores.scoreRight, control.scores.scoreWrong));
    }

    [Fact]
    public void TheProjectsCanvasOfTheCornerPicturesShowsWhenItsGUIIsNotDrawnThroughOnGUI()
    {
        var project = new RunningProject();
        // The project is only a canvas whose shape manager names that same canvas as its uiCanvas.
        // The canvas must turn enabled within 10 frames, with the service not using OnGUI.
        project.objects.Add(new JsonObject
        {
            ["name"] = "canvas",
            ["components"] = new JsonArray("RectTransform", "Canvas", new JsonObject { ["type"] = "ShapeGameLogicUIManager", ["fields"] = new JsonObject { ["uiCanvas"] = "canvas" } }),
        });
        project.Start();
        Canvas canvas = Object.FindObjectOfType<ShapeGameLogicUIManager>().uiCanvas;

        Assert.False(k.service.UsingOnGUI());
        Assert.True(FramesUntil(() => canvas.enabled, 10));
    }

    /// <summary>
    /// Three unique shapes give three questions even when five are allowed, as each shape is used
    /// once. Without uniqueness shapes repeat to give five. Three unique shapes with a maximum of
    /// two give two.
    /// </summary>
    [Theory]
    [InlineData(3, 5, true, 3)]
    [InlineData(3, 5, false, 5)]
    [InlineData(3, 2, true, 2)]
    public void QuestionsTakeShapesOnceWhenUniqueAndAtMostVariantsPictures(int shapes, int maxQuestion, bool unique, int questions)
    {
        // No service scene runs; CreateQuestions is called directly, so only the question list is
        // checked.
        var root = new GameObject("Main Template");
        ShapeGameLogic game = root.AddComponent<ShapeGameLogic>();
        ShapeGameType type = GameType(root, shapes);
        type.maxQuestion = maxQuestion;
        type.uniqueItems = unique;
        game.gameTypes = new[] { type };

        game.CreateQuestions();

        Assert.Equal(questions, game.questions.Length);
        // Each right image is "right" plus its shape's index, e.g. "right2" for "shape2".
        Assert.All(game.questions, q => Assert.Equal("right" + q.gameObject.name.Substring("shape".Length), q.rightImage));
        // Two wrong images per question: variantCount 3 less the right one.
        Assert.All(game.questions, q => Assert.Equal(2, q.wrongImages.Length));
        Assert.All(game.questions, q => Assert.All(q.wrongImages, w => Assert.StartsWith("wrong", w)));
        // With unique shapes, no shape object appears in two questions.
        if (unique) Assert.Equal(questions, game.questions.Select(q => q.gameObject).Distinct().Count());
    }
}
