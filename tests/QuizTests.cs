/*
 * Runs the quiz windows and logics of a template through whole games in a test world. Service
 * parses question XML into the static kData.language and adds the engine's service parts. Quiz
 * builds a template whose quiz object holds a WindowQuiz, one logic and a LogicControl that runs a
 * given queue. Each test then starts the queue, advances frames, answers through the window's
 * methods or by clicks at screen points, and reads the control's Scores. The data-based tests call
 * Service before Quiz, and Dispose runs the static ServiceParts reset after each test.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// Quizzes and their evaluation: the quiz logic of a template asks the questions of its queue in the quiz
/// window, counts the right and wrong answers and ends with the evaluation; the questions it takes from
/// the data, the shuffled answers and the pictures the score earns. A project's quiz, from its bundle and data, takes
/// a click in the middle of an answer where the hidden hint's label lies masked out.
/// </summary>
public class QuizTests : PlayerWorld
{
    /// <summary>
    /// Runs the static ServiceParts reset after the base teardown, because Service adds its parts
    /// in every data-based test.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        ServiceParts.Reset();
    }

    /// <summary>
    /// Builds quiz XML with count questions. Question i reads "i + 1?", its answers are i + 1 and i
    /// + 2, and nolang_helyes is "1". For example, Questions(2) gives "1 + 1?" with "2" and "3",
    /// then "2 + 1?" with "3" and "4". The extra markup goes before the closing tag, which is where
    /// the theory adds other questions.
    /// </summary>
    static string Questions(int count, string extra = "")
    {
        string xml = "<quiz>";
        for (int i = 1; i <= count; i++) xml += "<q kerdes=\"" + i + " + 1?\" valasz1=\"" + (i + 1) + "\" valasz2=\"" + (i + 2) + "\" nolang_helyes=\"1\"/>";
        return xml + extra + "</quiz>";
    }

    /// <summary>
    /// Creates the first scene with its output discarded and adds the parts. It then sets the
    /// static kData.language to "hu" with the parsed quiz data and a service JSON that holds only
    /// the evaluate window's texts.
    /// </summary>
    static ServiceParts Service(string data)
    {
        Program.CreateFirstScene(TextWriter.Null);
        var parts = new ServiceParts();
        parts.Add<kEvents>();
        parts.Add<kData>();
        parts.Add<kSkinManager>();
        parts.Add<kControl>();
        // The control buttons are only drawn here.
        parts.Add<kControlButtons>().enabled = false;
        parts.Add<kTemporary>().Create();
        parts.Add<kTextToSpeech>();
        parts.Add<kWindowManager>().Initialize();
        kData.language = new LanguageStruct { id = "hu", dataXML = kXML.Parse(data), service = LitJson.JsonMapper.ToObject(
            "{\"windows\":{\"evaluate\":{\"evaluation_4\":\"Jó\",\"evaluation_6\":\"Kiváló\",\"restartButton\":\"Újra\"}}}") };
        return parts;
    }

    /// <summary>The quiz of a project's template: its window, its logic and the control that runs the queue.</summary>
    static LogicControl Quiz(string queue, out WindowQuiz window) => Quiz<LogicQuiz>(queue, out window);

    /// <summary>
    /// Builds Main Template &gt; Quiz &gt; Quiz Logic. The quiz object stays inactive until the
    /// logic's window, the optional setup, the logics, the queue and the scores are set. After it
    /// is activated, two frames run before the window is told its data is ready.
    /// </summary>
    static LogicControl Quiz<T>(string queue, out WindowQuiz window, System.Action<T> setup = null) where T : LogicQuiz
    {
        var template = new GameObject("Main Template");
        template.AddComponent<TemplateEventManager>();
        var quiz = new GameObject("Quiz");
        quiz.SetActive(false);
        quiz.transform.SetParent(template.transform);
        window = quiz.AddComponent<WindowQuiz>();
        var logicObject = new GameObject("Quiz Logic");
        logicObject.transform.SetParent(quiz.transform);
        T logic = logicObject.AddComponent<T>();
        logic.windowQuiz = window;
        setup?.Invoke(logic);
        LogicControl control = quiz.AddComponent<LogicControl>();
        control.logics = new Logic[] { logic };
        control.gameQueue = queue;
        control.scores = new Scores();
        quiz.SetActive(true);
        Frames(2);
        window.SetDataReady();
        return control;
    }

    [Fact]
    public void QuizAsksTheQueuedQuestionsCountsTheAnswersAndEvaluatesAtTheEnd()
    {
        Service(Questions(5));
        // The queue "0,0,0" has three entries, so three of the five questions are asked before the
        // evaluation.
        LogicControl control = Quiz("0,0,0", out WindowQuiz window);

        control.DoStartQueue();
        Frames(1);
        Assert.True(window.enabled);
        string first = window.GetQuestion();
        Assert.EndsWith(" + 1?", first);
        Assert.Equal(2, window.GetAnswersCount());
        window.DoAnswerClick(window.GetCorrectAnswers()[0]);
        Assert.Equal(1f, control.scores.scoreRight);

        window.DoNextClick();
        Frames(1);
        Assert.NotEqual(first, window.GetQuestion());
        // With two answers, the other index is 1 minus the right one: if the right answer is at 0,
        // this clicks 1, which is wrong.
        window.DoAnswerClick(1 - window.GetCorrectAnswers()[0]);
        Assert.Equal(1f, control.scores.scoreWrong);
        window.DoNextClick();
        Frames(1);
        window.DoAnswerClick(window.GetCorrectAnswers()[0]);
        // The third answer alone does not end the quiz. Only the next click after it switches the
        // button to Evaluate.
        Assert.NotEqual(QuizButtonState.Evaluate, window.GetButtonState());

        window.DoNextClick();

        Assert.Equal(QuizButtonState.Evaluate, window.GetButtonState());
        Assert.Equal(2f, control.scores.scoreRight);
        Assert.Equal(1f, control.scores.scoreWrong);
        Assert.True(window.enabled);
        // Two of three is 67 %, the verdict for 60-79 %.
        Assert.Equal("Jó", window.GetEvaluationText(67));
    }

    [Fact]
    public void ProjectsQuizTakesAClickInTheMiddleOfAnAnswerWhereTheHiddenHintsLabelLies()
    {
        var project = new RunningProject { dataXML = Questions(5) };
        project.objects.Add(RunningProject.Game("quiz", new JsonArray("quiz/logic"),
            new JsonObject { ["name"] = "window", ["components"] = new JsonArray(new JsonObject { ["type"] = "WindowQuiz", ["enabled"] = false, ["fields"] = new JsonObject { ["horizontalAlign"] = "Center", ["verticalAlign"] = "Center" } }) },
            new JsonObject { ["name"] = "logic", ["components"] = new JsonArray(new JsonObject { ["type"] = "LogicQuiz", ["fields"] = new JsonObject { ["windowQuiz"] = "quiz/window" } }) }));
        project.Start();
        WindowQuiz window = Object.FindObjectOfType<WindowQuiz>();
        // Waits up to 120 frames for the window to open with both answers, then waits 60 more
        // before the buttons are measured.
        Assert.True(FramesUntil(() => window.enabled && window.GetAnswersCount() == 2, 120));
        Frames(60);

        // The answer across the screen's middle, where the hidden hint's label (339 to 355 px up) lies outside its 0 px high mask.
        Vector3[] at = new Vector3[4];
        // Stops at the first answer button whose world rectangle spans y 347, the middle of the
        // 339 to 355 px band. If no button does, the corners are left as the last button's and the
        // range check fails.
        foreach (GUIHierarchyWindowQuizButton answer in Object.FindObjectOfType<GUIHierarchyWindowQuiz>().buttons)
        {
            answer.rectTransform.GetWorldCorners(at);
            if (at[0].y < 347f && at[2].y > 347f) break;
        }
        Assert.InRange(347f, at[0].y, at[2].y);
        ClickAt((at[0] + at[2]) / 2f);

        Scores scores = Object.FindObjectOfType<LogicControl>().scores;
        // Which answer lay at that point is not known, so the test asks only for exactly one
        // judgement, right or wrong.
        Assert.Equal(1f, scores.scoreRight + scores.scoreWrong);
    }

    [Fact]
    public void RightAnswerAfterABlankOneCountsRightWhenClicked()
    {
        string data = "<quiz>";
        // Every question has a blank valasz1, so only two answers are shown. nolang_helyes "3"
        // names valasz3, "Igen", so the click looks up where "Igen" ended up instead of assuming
        // an index.
        for (int i = 1; i <= 5; i++) data += "<q kerdes=\"" + i + " = " + i + "?\" valasz1=\"\" valasz2=\"Nem\" valasz3=\"Igen\" nolang_helyes=\"3\"/>";
        Service(data + "</quiz>");
        LogicControl control = Quiz("0", out WindowQuiz window);

        control.DoStartQueue();
        Frames(1);
        Assert.Equal(2, window.GetAnswersCount());
        window.DoAnswerClick(System.Array.IndexOf(window.GetRawAnswers(), "Igen"));

        Assert.Equal(1f, control.scores.scoreRight);
        Assert.Equal(0f, control.scores.scoreWrong);
    }

    [Fact]
    public void RobotQuestionWithTwoRightAnswersIsShownWithBothMarkedRight()
    {
        string data = "<quiz>";
        // nolang_helyes "2,3" marks both valasz2 and valasz3 as right.
        for (int i = 1; i <= 5; i++) data += "<q kerdes=\"" + i + ". robot?\" valasz1=\"Alul\" valasz2=\"Felul\" valasz3=\"Elol\" nolang_helyes=\"2,3\"/>";
        Service(data + "</quiz>");
        LogicControl control = Quiz<LogicQuizRobot>("0", out WindowQuiz window);

        control.DoStartQueue();
        Frames(1);

        Assert.True(window.enabled);
        Assert.Equal(3, window.GetAnswersCount());
        // The right answers are mapped to their texts and sorted, so the check holds in whatever
        // order they are shown.
        Assert.Equal(new[] { "Elol", "Felul" }, window.GetCorrectAnswers().Select(i => window.GetRawAnswers()[i]).OrderBy(a => a).ToArray());
    }

    [Fact]
    public void ClickQuizClickBesideThePartsJudgesNothingAndTheQuestionStaysOpen()
    {
        // A camera sits at z = -10 in front of the template. Two grey boxes with colliders stand
        // at x = -2 and x = 2, and a 20 by 20 wall stands behind them at z = 5 to catch clicks
        // that miss both.
        var scene = new ServiceScene();
        GameObject view = scene.Object("view", new Vector3(0f, 0f, -10f));
        Camera camera = view.AddComponent<Camera>();
        scene.cameraManager.cameras = new[] { view.AddComponent<kCameraControl>() };
        GameObject template = scene.Object("Main Template", Vector3.zero);
        template.AddComponent<TemplateEventManager>();
        GameObject Solid(string name, Vector3 position, Vector3 size)
        {
            var go = new GameObject(name);
            go.transform.SetParent(template.transform, false);
            go.transform.localPosition = position;
            go.transform.localScale = size;
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { color = Color.gray };
            go.AddComponent<BoxCollider>();
            return go;
        }
        GameObject left = Solid("left", new Vector3(-2f, 0f, 0f), Vector3.one), right = Solid("right", new Vector3(2f, 0f, 0f), Vector3.one);
        Solid("wall", new Vector3(0f, 0f, 5f), new Vector3(20f, 20f, 1f));
        var quiz = new GameObject("Quiz");
        quiz.SetActive(false);
        quiz.transform.SetParent(template.transform);
        WindowQuiz window = quiz.AddComponent<WindowQuiz>();
        var logicObject = new GameObject("Quiz Logic");
        logicObject.transform.SetParent(quiz.transform);
        LogicQuizClick logic = logicObject.AddComponent<LogicQuizClick>();
        logic.windowQuiz = window;
        logic.clickObjects = new[] { left, right }.Select(part => new LogicQuizClickObjectData { gameObject = part, click = part.GetComponent<Collider>() }).ToArray();
        LogicControl control = quiz.AddComponent<LogicControl>();
        control.logics = new Logic[] { logic };
        control.gameQueue = "0";
        control.scores = new Scores();
        quiz.SetActive(true);
        scene.WakeBeforeService(template);
        scene.Start();
        string data = "<quiz>";
        for (int i = 1; i <= 5; i++) data += "<q kerdes=\"" + i + ". Melyik a jobb?\" nolang_click=\"right\" nev=\"A jobb oldali\"/>";
        kData.language = new LanguageStruct { id = "hu", dataXML = kXML.Parse(data + "</quiz>") };
        window.SetDataReady();

        control.DoStartQueue();
        Frames(2);
        string asked = window.GetQuestion();
        // The point (0, 3, 4.5) lies on the wall's front face, which spans z 4.5 to 5.5. It sits
        // above and between the parts, so this click hits only the wall.
        ClickAt(camera.WorldToScreenPoint(new Vector3(0f, 3f, 4.5f)));

        Assert.Contains("Melyik a jobb?", asked);
        Assert.Equal(0f, control.scores.scoreRight + control.scores.scoreWrong);
        // The name of the right part is only added once a click is judged.
        Assert.Equal(asked, window.GetQuestion());
        ClickAt(camera.WorldToScreenPoint(right.transform.position));
        Assert.Equal(1f, control.scores.scoreRight);
    }

    [Fact]
    public void JunctionQuizKeepsTheSoundsOfEveryRightObjectAndSilencesTheOthers()
    {
        string data = "<quiz>";
        for (int i = 1; i <= 5; i++) data += "<q kerdes=\"" + i + ". Melyik szol?\" nolang_click=\"a;b\"/>";
        Service(data + "</quiz>");
        // Makes three objects a, b and c, each with a BoxCollider and an AudioSource. The
        // question's nolang_click "a;b" names two of them.
        AudioSource[] sounds = new[] { "a", "b", "c" }.Select(name => new GameObject(name, typeof(BoxCollider)).AddComponent<AudioSource>()).ToArray();
        // The setup gives the logic its sounds and click objects before the control is added and
        // the quiz object is activated.
        LogicControl control = Quiz<LogicQuizClickKeresztezodes>("0", out WindowQuiz window, logic =>
        {
            logic.sounds = sounds;
            logic.clickObjects = sounds.Select(sound => new LogicQuizClickObjectData { gameObject = sound.gameObject, click = sound.GetComponent<Collider>() }).ToArray();
        });

        control.DoStartQueue();
        Frames(2);

        // After the start, a and b keep a max distance of 200 while c's is 0.
        Assert.Equal(new[] { 200f, 200f, 0f }, sounds.Select(sound => sound.maxDistance).ToArray());
    }

    [Fact]
    public void MemoryGameStartedAgainAfterAMatchedPairNeedsEveryPairOfTheNewRound()
    {
        var scene = new ServiceScene();
        GameObject view = scene.Object("view", new Vector3(0f, 0f, -10f));
        Camera camera = view.AddComponent<Camera>();
        scene.cameraManager.cameras = new[] { view.AddComponent<kCameraControl>() };
        GameObject template = scene.Object("Main Template", Vector3.zero);
        template.AddComponent<TemplateEventManager>();
        var game = new GameObject("Memory Game");
        game.SetActive(false);
        game.transform.SetParent(template.transform);
        // Lays out four cards at x = -3, -1, 1 and 3 for the two textures a and b.
        for (int i = 0; i < 4; i++)
        {
            var card = new GameObject("card" + i);
            card.transform.SetParent(game.transform, false);
            card.transform.localPosition = new Vector3(i * 2f - 3f, 0f, 0f);
            card.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        }
        MemGameLogic logic = game.AddComponent<MemGameLogic>();
        logic.pics = new Texture[] { new Texture2D(2, 2) { name = "a" }, new Texture2D(2, 2) { name = "b" } };
        LogicControl control = game.AddComponent<LogicControl>();
        control.logics = new Logic[] { logic };
        control.gameQueue = "0";
        control.scores = new Scores();
        game.SetActive(true);
        scene.WakeBeforeService(template);
        scene.Start();
        Renderer[] cards = game.GetComponentsInChildren<Renderer>();
        // Clicks the first shown card, then a shown card with the same texture, and waits 90
        // frames. First throws if no such card is shown.
        void MatchAPair()
        {
            Renderer first = cards.First(card => card.enabled);
            Renderer second = cards.First(card => card != first && card.enabled && card.material.mainTexture == first.material.mainTexture);
            ClickAt(camera.WorldToScreenPoint(first.transform.position));
            ClickAt(camera.WorldToScreenPoint(second.transform.position));
            Frames(90);
        }

        control.DoStartQueue();
        Frames(1);
        MatchAPair();
        Assert.Equal(2, cards.Count(card => !card.enabled));
        // A second start begins a new round. After one more match, two cards must still be shown,
        // so all four were laid out again, and no right score has been given yet.
        control.DoStartQueue();
        Frames(1);
        MatchAPair();

        Assert.True(logic.miniGameEnabled);
        Assert.Equal(0f, control.scores.scoreRight);
        Assert.Equal(2, cards.Count(card => card.enabled));
    }

    /// <summary>
    /// In the first case, all five valid questions are taken. In the second, a one-answer question
    /// and one with an empty kerdes are dropped, which leaves four, too few. In the third, a
    /// question with no kerdes but answers a and b beside a blank is kept, which makes five.
    /// </summary>
    [Theory]
    [InlineData(5, "", 5, true)]
    [InlineData(4, "<q kerdes=\"Egy?\" valasz1=\"a\" nolang_helyes=\"1\"/><q kerdes=\"\" valasz1=\"a\" valasz2=\"b\"/>", 4, false)]
    [InlineData(4, "<q valasz1=\"a\" valasz2=\"\" valasz3=\"b\" nolang_helyes=\"1\"/>", 5, true)]
    public void QuizTakesTheQuestionsWithTwoAnswersAndNeedsFive(int valid, string other, int taken, bool available)
    {
        Service(Questions(valid, other));
        LogicControl control = Quiz("0", out WindowQuiz window);

        control.DoStartQueue();

        Assert.Equal(taken, kData.language.dataXML.children[0].children.Length);
        Assert.Equal(available, k.control.IsQuizAvailable());
    }

    [Fact]
    public void ShuffledAnswersKeepTheirRightOne()
    {
        Service(Questions(5));
        Quiz("0", out WindowQuiz window);
        // Runs twenty rounds, each with fresh answers a to d and the right one at index 2. Every
        // shuffle must keep the right mark on "c" and keep all four answers.
        for (int round = 0; round < 20; round++)
        {
            window.ClearAnswers();
            window.ResetCorrectAnswer();
            foreach (string answer in new[] { "a", "b", "c", "d" }) window.AddAnswer(answer);
            window.SetCorrectAnswer(2);

            window.ShuffleAnswers(25);

            Assert.Equal("c", window.GetRawAnswers()[window.GetCorrectAnswers()[0]]);
            Assert.Equal(new[] { "a", "b", "c", "d" }, window.GetRawAnswers().OrderBy(a => a).ToArray());
        }
    }

    /// <summary>
    /// 3 of 3 is 100 % and 4 of 5 is 80 %, so both show a picture. 3 of 4 is 75 % and 0 of 0 has no
    /// answers, so neither does.
    /// </summary>
    [Theory]
    [InlineData(3, 0, true)]
    [InlineData(4, 1, true)]
    [InlineData(3, 1, false)]
    [InlineData(0, 0, false)]
    public void ScoreOfEightyPercentOrMoreShowsAPicture(int right, int wrong, bool picture)
    {
        Service(Questions(5));
        Quiz("0", out WindowQuiz window);
        // Both image sets get a texture, so any missing picture comes from the score, not from an
        // empty set.
        window.imagesExcellent = new[] { new Texture2D(2, 2) };
        window.imagesRight = new[] { new Texture2D(2, 2) };

        window.SetScores(right, wrong, 0, right + wrong);

        Assert.Equal(picture, window.GetTexturesVisible());
    }
}
