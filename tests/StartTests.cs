/*
 * Tests of the player's start through Program.CreateFirstScene, with a StringWriter collecting
 * what the player sends back to its host.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Starting the player: the first scene as the host builds it wakes, starts and runs frames, and the
/// embedding application's messages are carried out by the player's own code.
/// </summary>
public class StartTests : PlayerWorld
{
    [Fact]
    public void PlayerWakesStartsAndAnswersItsClosingWithExit()
    {
        var sentBack = new StringWriter();
        RenderPlayer player = Program.CreateFirstScene(sentBack);
        Frames(3);

        Assert.Same(player, RenderPlayer.renderPlayer);
        Assert.NotNull(RenderPlayer.devGUI);
        Assert.Same(RenderPlayer.downloadManager, player.GetComponent<kDownloadManager>());
        Assert.NotNull(player.GetComponent<ActivityLogManager>());

        // Quitting sends the host "<< " followed by the OnUnityExit object.
        Application.Quit();
        Assert.Contains("<< {\"OnUnityExit\":{}}", sentBack.ToString());
    }

    [Fact]
    public void OpenMessageLoadsTheProjectFromTheBundleBaseUrlAndQuitsWhenItsBundleFails()
    {
        var sentBack = new StringWriter();
        var log = new StringWriter();
        // The handler is added before the player exists, so the load's log lines are all captured.
        Application.logMessageReceived += (text, stack, type) => log.WriteLine(text);
        RenderPlayer player = Program.CreateFirstScene(sentBack);
        Frames(2);

        // The player looks for dbinit.txt under the data path's file URL plus "/bundles/3dmenu".
        // When the main bundle load fails, it requests a quit and sends the exit message.
        player.externalCommunication.OnReceiveJsonMsgFromTelriLia("{\"bundleUrl\":\"3dmenu\"}");
        Assert.True(FramesUntil(() => EngineLoop.QuitRequested));

        Assert.True(player.externalCommunication.WasExternalOpening());
        Assert.Contains("TRYING TO LOAD DBINIT: " + new System.Uri(DataPath).AbsoluteUri + "/bundles/3dmenu/dbinit.txt", log.ToString());
        Assert.Contains("MAIN BUNDLE LOAD FAILED", log.ToString());
        Assert.Contains("<< {\"OnUnityExit\":{}}", sentBack.ToString());
    }
}
