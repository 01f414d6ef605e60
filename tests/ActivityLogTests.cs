using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The activity log: the ActivityLogManager that the player adds to itself records the user's button and
/// quiz activities, and prints them, one line each, once its log flag is set.
/// </summary>
public class ActivityLogTests : PlayerWorld
{
    [Fact]
    public void SettingTheLogFlagPrintsEachRecordedActivityOnce()
    {
        var lines = new List<string>();
        Application.LogCallback logged = (text, stack, type) => lines.Add(text);
        RenderPlayer player = Program.CreateFirstScene(TextWriter.Null);
        Frames(1);
        var button = new ButtonActivityStruct { name = "playButton", buttonId = "play" };
        button.FinishActivity();
        var quiz = new QuizActivityStruct { name = "quiz", currentQuestion = 3, maxQuestion = 10, scoreRight = 2, scoreWrong = 1 };
        player.activityLogManager.CreateActivityLog(button);
        player.activityLogManager.CreateActivityLog(quiz);
        Application.logMessageReceived += logged;
        try
        {
            player.activityLogManager.log = true;
            Frames(2);
        }
        finally
        {
            Application.logMessageReceived -= logged;
        }

        Assert.Equal(new[]
        {
            "playButton <color=#FF3300>" + button.fromTime + " - " + button.toTime + "</color> <color=#FF00FF>" + button.fromTimeUtc + " - " + button.toTimeUtc + "</color> <color=#00FFFF>" + button.timeSpan + "</color>",
            "quiz <color=#FF3300>3/10</color> <color=#FF00FF>2(Y) </color> <color=#00FFFF>1(N)</color>",
        }, lines);
        Assert.False(player.activityLogManager.log);
    }
}
