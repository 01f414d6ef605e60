using UnityEngine;
using Xunit;

/// <summary>
/// Car game (wheel change at the pit): the car game logic with the car, the two lifting levers (their
/// animations), the timer text and the evaluation window, under a running service. Entering the game drives
/// the car in and starts the clock; a click on a lever under the car brings it under; when the time is up the
/// round is scored by the time taken, in ten-second bands.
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
}
