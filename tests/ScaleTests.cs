using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Scale: the scale logic with its weights, pans and "done" spot, the beam and stanchion animations and its quiz
/// and evaluation windows, under a running service with the scale's language data. Weights dropped on the pans
/// allow a weighing only with as many on each pan; the weighing tips the beam to the heavier pan; the odd
/// weight dropped on the done spot is right, rated by the number of weighings.
/// </summary>
public class ScaleTests : PlayerWorld
{
    LogicScale scale;
    LogicControl control;
    WindowQuizScale quiz;
    WindowEvaluateScale evaluate;
    ScaleWeightHandler[] weights;

    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        return go;
    }

    static AnimationClip Clip(Animation animation, string name)
    {
        var clip = new AnimationClip { name = name };
        animation.AddClip(clip, name);
        return clip;
    }

    ScalePositionHandler Pan(GameObject root, string name, float x)
    {
        ScalePositionHandler pan = Child(root, name, new Vector3(x, 0f, 0f)).AddComponent<ScalePositionHandler>();
        pan.logic = scale;
        return pan;
    }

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
        weights = Enumerable.Range(0, 4).Select(i => Child(root, "weight" + i, new Vector3(i, 0f, -3f)).AddComponent<ScaleWeightHandler>()).ToArray();
        control.logics = new Logic[] { scale };
        scene.Start();
        kData.language.dataXML = kXML.Parse("<merleg cim=\"Scale\"><feladat nolang_feladat_id=\"" + type + "\" feladat=\"Which one differs?\" nolang_measure_count=\"2\"/></merleg>");
        control.DoEnterLogic(0, true, false);
        Frames(65);
    }

    public override void Dispose()
    {
        kData.language = new LanguageStruct();
        base.Dispose();
    }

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

        Drop(normal[0], scale.placingPositionLeft);
        Drop(heavy, scale.placingPositionRight);
        Assert.True(scale.canMeasure);
        Drop(normal[1], scale.placingPositionRight);
        Assert.False(scale.canMeasure);
        Drop(normal[2], scale.placingPositionLeft);
        Assert.True(scale.canMeasure);
        Assert.Equal(QuizButtonState.Next, quiz.GetButtonState());

        scale.OnScaleQuizNextClicked();
        Frames(30);
        Assert.Same(scale.scaleMoveRight, scale.scaleAnim.clip);
        Assert.Equal(1, control.scores.current);
        Frames(125);
        Assert.Same(scale.scaleMoveCenter, scale.scaleAnim.clip);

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

        Drop(weights.First(w => w.weightType == LogicScaleWeightType.Normal), scale.placingPositionDone);

        Assert.Equal(1f, control.scores.scoreWrong);
        Assert.Equal(LogicScaleGameResult.Wrong, evaluate.result);
    }
}
