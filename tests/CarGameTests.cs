using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using static BundleJson;
using Xunit;

/// <summary>
/// Car game (wheel change at the pit): the car game logic with the car, the two lifting levers (their
/// animations), the timer text and the evaluation window, under a running service. Entering the game drives
/// the car in and starts the clock; a click on a lever under the car brings it under; when the time is up the
/// round is scored by the time taken, in ten-second bands. A project's pit, from its bundle: the levers, the screw
/// and the wheel clicked by mouse through the whole wheel change, and the evaluation's restart button starting over.
/// </summary>
public class CarGameTests : PlayerWorld
{
    LogicCarGame game;
    WindowQuiz evaluate;

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static Animation Animated(GameObject go, params string[] clips)
    {
        Animation animation = go.AddComponent<Animation>();
        foreach (string name in clips) animation.AddClip(new AnimationClip { name = name }, name);
        return animation;
    }

    void Scene()
    {
        var scene = new ServiceScene();
        GameObject root = scene.Object("Main Template", Vector3.zero);
        LogicControl control = Child(root, "logicControl").AddComponent<LogicControl>();
        control.scores = new Scores();
        evaluate = Child(root, "windowEvaluate").AddComponent<WindowQuiz>();
        game = Child(root, "logicCarGame").AddComponent<LogicCarGame>();
        game.car = Child(root, "car");
        Animated(game.car, "bejon", "kimegy", "kocsi_felemel", "kocsi_nincs_kerek");
        game.levers = new LeverClass[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject lever = Child(root, "lever" + (i + 1));
            Animated(lever, "start", "odatol", "elvesz", "felemel");
            Child(lever, "handle").AddComponent<BoxCollider>();
            game.levers[i] = new LeverClass { lever = lever };
        }
        game.timerText = Child(root, "timer").AddComponent<kText2D>();
        game.windowEvaluate = evaluate;
        game.timeToPlay = 3f;
        control.logics = new Logic[] { game };
        scene.WakeBeforeService(root);
        scene.Start();
        control.DoEnterLogic(0, true, false);
    }

    int Score(string name)
    {
        return (int)typeof(WindowQuiz).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(evaluate);
    }

    [Fact]
    public void EnteredGameDrivesTheCarInRunsTheClockAndScoresTheRoundWhenTheTimeIsUp()
    {
        Scene();
        Frames(2);
        Assert.True(game.gameRunning);
        Assert.Equal(CarState.Down, game.carState);
        Assert.Equal("bejon", game.car.GetComponent<Animation>().clip.name);
        Assert.True(game.carAnimationFinished);

        game.clickHandler.clickedObject = game.levers[0].lever.transform.Find("handle").gameObject;
        Frames(1);
        Assert.Equal(LeverState.On, game.levers[0].leverState);
        Assert.Equal("odatol", game.levers[0].lever.GetComponent<Animation>().clip.name);
        Assert.Equal(LeverState.Off, game.levers[1].leverState);
        Assert.InRange(game.gameTime, 0.02f, 0.1f);

        Frames(185);

        Assert.False(game.gameRunning);
        Assert.Equal(QuizButtonState.Evaluate, evaluate.GetButtonState());
        Assert.Equal(5, Score("scoreCorrect"));
        Assert.Equal(0, Score("scoreWrong"));
    }

    [Theory]
    [InlineData(25f, 5)]
    [InlineData(25.5f, 4)]
    [InlineData(45f, 3)]
    [InlineData(65f, 1)]
    [InlineData(65.5f, 0)]
    public void RoundIsScoredByTheTimeInTenSecondBands(float seconds, int score)
    {
        Scene();
        game.gameTime = seconds;

        game.DoEndGame();

        Assert.Equal(score, Score("scoreCorrect"));
        Assert.Equal(5 - score, Score("scoreWrong"));
        Assert.False(game.gameRunning);
    }

    [Theory]
    [InlineData(75.5f, "1:15")]
    [InlineData(60f, "1:00")]
    [InlineData(9.25f, "0:09")]
    public void ClockShowsMinutesAndSeconds(float seconds, string shown)
    {
        var asleep = new GameObject("logicCarGame");
        asleep.SetActive(false);
        Assert.Equal(shown, asleep.AddComponent<LogicCarGame>().FormatTime(seconds));
    }

    // ---- the pit as its project's bundle holds it ----

    static JsonObject Obj(string name, float x, float y, params JsonNode[] components)
    {
        var all = new JsonArray(At(x, y, 0f));
        foreach (JsonNode c in components) all.Add(c);
        return new JsonObject { ["name"] = name, ["components"] = all };
    }

    static JsonObject Clips(params string[] names) => new JsonObject { ["type"] = "Animation", ["fields"] = new JsonObject
    {
        ["clip"] = new JsonObject { ["name"] = names[0], ["length"] = 1 },
        ["clips"] = new JsonArray(names.Select(n => (JsonNode)new JsonObject { ["name"] = n, ["length"] = 1 }).ToArray()),
    } };

    [Fact]
    public void ProjectsWheelIsChangedByMouseAndTheEvaluationsRestartButtonStartsTheRoundOver()
    {
        const string M = "Main Template/";
        var project = new RunningProject();
        JsonObject camera = Obj("camera", 0f, 0f, "Camera", "kCameraControl");
        camera["components"][0]["fields"]["localPosition"]["z"] = -20f;
        project.objects.Add(camera);
        project.Cameras.Clear();
        project.Cameras.Add("camera");
        JsonObject Lever(string name, float x) => With(Obj(name, x, -3f, Clips("start", "odatol", "elvesz", "felemel", "leereszt")), Obj("handle", 0f, 0f, "MeshRenderer", "BoxCollider"));
        project.objects.Add(RunningProject.Game("Main Template", new JsonArray(M + "logic"),
            Obj("windowEvaluate", 0f, 0f, new JsonObject { ["type"] = "WindowQuiz", ["enabled"] = false }),
            Obj("timer", 0f, 0f, "kText2D"),
            Obj("car", 0f, 0f, Clips("bejon", "kimegy", "kocsi_felemel", "kocsi_nincs_kerek", "kocsi_letesz")),
            Lever("lever1", -4f), Lever("lever2", 4f),
            With(Obj("balElsoKerekek", 0f, 3f, Clips("bEstart", "bEstart 1", "bElevesz", "bEfeltesz", "bEfinish")), Obj("white", -1.5f, 0f, "MeshRenderer"), Obj("yellow", 1.5f, 0f, "MeshRenderer")),
            With(Obj("screw", 0f, 0f, Clips("furas"), "ParticleAndSoundPlayer"), Obj("bolt", 0f, 0f, "MeshRenderer")),
            With(Obj("click_icon_wheel1", 0f, 0f), Obj("icon", 0f, 0f, "MeshRenderer")),
            Obj("logic", 0f, 0f, new JsonObject { ["type"] = "LogicCarGame", ["fields"] = new JsonObject
            {
                ["car"] = M + "car", ["timerText"] = M + "timer", ["windowEvaluate"] = M + "windowEvaluate",
                ["levers"] = new JsonArray(new JsonObject { ["lever"] = M + "lever1" }, new JsonObject { ["lever"] = M + "lever2" }),
                ["wheels"] = new JsonArray(new JsonObject { ["wheel"] = M + "balElsoKerekek", ["screw"] = M + "screw" }),
            } })));
        project.Start();
        game = Object.FindObjectOfType<LogicCarGame>();
        Camera view = GameObject.Find("camera").GetComponent<Camera>();
        void Click(string path)
        {
            ClickAt(view.WorldToScreenPoint(GameObject.Find(M + path).transform.position));
            Frames(200);
        }
        Frames(150);

        // Both levers under the car lift it; the screw, the old wheel, the new wheel and the screw again change the
        // wheel; a lever lets the car down, both levers taken away let it go.
        foreach (string path in new[] { "lever1/handle", "lever2/handle", "screw/bolt", "balElsoKerekek/white", "balElsoKerekek/yellow", "screw/bolt", "lever1/handle", "lever1/handle", "lever2/handle" }) Click(path);
        Assert.False(game.gameRunning);
        Assert.Equal(WheelState.FelCsavaroz, game.wheels[0].wheelState);
        Assert.True(game.windowEvaluate.enabled);

        // The window goes straight to its evaluation, so its restart button is shown.
        ClickAt(Object.FindObjectOfType<GUIHierarchyWindowQuiz>().evaluateRestartButton.rectTransform);
        Frames(30);
        Assert.True(game.gameRunning);
        Assert.False(game.windowEvaluate.enabled);
    }
}
