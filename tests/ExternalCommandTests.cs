/*
 * Tests that drive a running project as its embedding application would. Each test opens a
 * RunningProject in a player mode and feeds JSON messages to the player's external communication.
 * It then advances frames and checks the globals, the messages the project sent back (each after a
 * "<< " marker in SentBack), and what Unity logged. Open must run before Receive or Start, since
 * both use the project field it sets.
 */
using System;
using System.IO;
using System.Text;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>
/// The embedding application's commands to a running project, beyond opening one: its requests
/// (full screen, the state, the saved state), the messages the project sends back, the 3D menu
/// command, quitting, and wrong messages.
/// </summary>
public class ExternalCommandTests : PlayerWorld
{
    RunningProject project;
    /// <summary>
    /// Collects every Unity log message of the test as "type: text" lines, which the assertions
    /// search with Contains.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Kept in a field so that Dispose removes the same delegate it added; a new lambda would not
    /// unsubscribe.
    /// </summary>
    readonly Application.LogCallback logged;

    public ExternalCommandTests()
    {
        logged = (text, stack, type) => log.WriteLine(type + ": " + text);
        Application.logMessageReceived += logged;
    }

    public override void Dispose()
    {
        // Without this the handler would keep writing later tests' logs into this instance's
        // writer.
        Application.logMessageReceived -= logged;
        base.Dispose();
    }

    void Open(RenderPlayerMode mode = RenderPlayerMode.TelriLia_Windows)
    {
        project = new RunningProject(mode);
    }

    void Receive(string json)
    {
        // Hands the JSON to the same entry point the embedding application uses, then gives the
        // project two frames to act on it.
        project.player.externalCommunication.OnReceiveJsonMsgFromTelriLia(json);
        Frames(2);
    }

    [Fact]
    public void RequestsWaitForTheProjectWhichThenAnswersThem()
    {
        Open();
        Receive("{\"OnRequestForFullScreen\":{\"fullScreen\":1}}");
        Receive("{\"OnRequestForUpdateState\":{}}");
        // Before Start the requests are only held, so full screen is still off here.
        Assert.False(kGlobals.fullScreen);

        project.Start("{\"settings\":{\"allowedLanguages\":[\"en\",\"hu\"]}}");
        Frames(2);

        Assert.True(kGlobals.fullScreen);
        string sent = project.SentBack.ToString();
        // The application's own full screen request is not told back to it.
        Assert.DoesNotContain("OnFullScreen", sent);
        // The state goes out as base64 of UTF-8 JSON; the code takes the text after the prefix up
        // to the next quote, decodes it and parses it.
        const string prefix = "<< {\"OnUpdateState\":{\"state\":\"";
        int at = sent.IndexOf(prefix);
        Assert.True(at >= 0, sent);
        string base64 = sent.Substring(at + prefix.Length).Split('"')[0];
        JsonData state = JsonMapper.ToObject(Encoding.UTF8.GetString(Convert.FromBase64String(base64)));
        // The languages given at Start in allowedLanguages come back as globals.available_langs.
        Assert.Equal("[\"en\",\"hu\"]", state["globals"]["available_langs"].ToJson());
    }

    /// <summary>
    /// Each row is a faulty message (cut-off JSON, a boolean value, a missing field, an unknown
    /// command) with the log text it must cause, or null when the log is not checked.
    /// </summary>
    [Theory]
    [InlineData("{\"OnRequestForFullScreen\":{\"fullScreen\":1", "Error: RenderPlayerExternalCommunication: the message is not JSON")]
    [InlineData("{\"OnRequestForFullScreen\":{\"fullScreen\":true}}", null)]
    [InlineData("{\"OnRequestForFullScreen\":{}}", null)]
    [InlineData("{\"OnRequestForFullSize\":{\"fullScreen\":1}}", null)]
    public void AWrongMessageIsNotCarriedOutAndTheNextOneIs(string wrong, string error)
    {
        Open();
        project.Start();
        Receive(wrong);
        Assert.False(kGlobals.fullScreen);
        if (error != null) Assert.Contains(error, log.ToString());

        // A valid request after the faulty one must still be carried out.
        Receive("{\"OnRequestForFullScreen\":{\"fullScreen\":1}}");
        Assert.True(kGlobals.fullScreen);
    }

    [Fact]
    public void ARepeatedRequestIsCarriedOutAgainAndTheSavedStateIsTakenAsAString()
    {
        Open();
        project.Start();
        Receive("{\"OnRequestForFullScreen\":{\"fullScreen\":1}}");
        Receive("{\"OnRequestForFullScreen\":{\"fullScreen\":0}}");
        Receive("{\"OnRequestForFullScreen\":{\"fullScreen\":1}}");
        Assert.True(kGlobals.fullScreen);

        // A numeric state is not logged as the state; only the string one is.
        Receive("{\"OnGetSavedState\":{\"state\":7}}");
        Receive("{\"OnGetSavedState\":{\"state\":\"view2\"}}");
        Assert.DoesNotContain("THE STATE: 7", log.ToString());
        Assert.Contains("THE STATE: view2", log.ToString());
    }

    [Theory]
    [InlineData(TelriLiaCommunicationMode.InternalService, "{\"OnVolumeChanged\":{}}", true, false)]
    [InlineData(TelriLiaCommunicationMode.InternalService, "", false, false)]
    [InlineData(TelriLiaCommunicationMode.Off, "{\"OnVolumeChanged\":{}}", false, false)]
    [InlineData(TelriLiaCommunicationMode.ExternalService, "{\"OnVolumeChanged\":{}}", false, true)]
    public void TheProjectsMessagesReachTheEmbeddingApplicationOnlyThroughTheInternalService(TelriLiaCommunicationMode mode, string json, bool sent, bool error)
    {
        Open();
        project.Start();
        // What the project's start logged is not part of its messages.
        log.GetStringBuilder().Clear();
        k.service.telriLiaCommunicationMode = mode;
        k.service.SendJsonMsgToTelriLia(json);

        // Only InternalService with non-empty JSON delivers the message; ExternalService must log
        // an error instead.
        Assert.Equal(sent, project.SentBack.ToString().Contains("<< {\"OnVolumeChanged\":{}}"));
        Assert.Equal(error, log.ToString().Contains("Error: "));
    }

    [Theory]
    [InlineData(RenderPlayerMode.TelriLia_Windows, "{0}/MOZ/tool/3dmenu/dbinit.txt")]
    [InlineData(RenderPlayerMode.Development_Windows, "{1}MOZ/tool/3dmenu/dbinit.txt")]
    public void TheProjectsMenu3DCommandOpensThe3DMenuProject(RenderPlayerMode mode, string expected)
    {
        Open(mode);
        // The data folder as a URI becomes placeholder {0} of the expected path, and the
        // development bundle base URL becomes {1}.
        string related = new Uri(Path.Combine(DataPath, "related")).AbsoluteUri;
        project.Start("{\"settings\":{\"relatedImgAddress\":\"" + related + "\"}}");

        k.events.DoExecuteMenu3D();

        // The project's loader fades in first.
        expected = string.Format(expected, related, RenderPlayer.devGUI.developmentBundleBaseUrl);
        // Waits up to 120 frames for the log to name the 3D menu project's init file, and prints
        // the whole log if it never does.
        Assert.True(FramesUntil(() => log.ToString().Contains(expected), 120), expected + "\n" + log);
    }

    /// <summary>
    /// "quit" means a quit request, an OnUnityExit message and no service. "dialog" means a
    /// kWindowDialog on the dialog manager, "closed" means only that the service is gone, and
    /// "running" means none of these.
    /// </summary>
    [Theory]
    [InlineData(RenderPlayerMode.TelriLia_Windows, ServiceQuitAction.QuitImmediatelly, ApplicationQuitEvent.EscapeKeyCode, "quit")]
    [InlineData(RenderPlayerMode.TelriLia_Windows, ServiceQuitAction.QuitDialoge, ApplicationQuitEvent.QuitDialogWindowYes, "quit")]
    [InlineData(RenderPlayerMode.TelriLia_Windows, ServiceQuitAction.QuitDialogeAndEvent, ApplicationQuitEvent.ToolBarExitButton, "dialog")]
    [InlineData(RenderPlayerMode.TelriLia_Android, ServiceQuitAction.ExternalApplicationQuitEvent, ApplicationQuitEvent.EscapeKeyCode, "quit")]
    [InlineData(RenderPlayerMode.TelriLia_Windows, ServiceQuitAction.ExternalApplicationQuitEvent, ApplicationQuitEvent.QuitDialogWindowYes, "running")]
    [InlineData(RenderPlayerMode.Development_Windows, ServiceQuitAction.ExternalApplicationQuitEvent, ApplicationQuitEvent.QuitDialogWindowYes, "closed")]
    public void AQuitRequestQuitsAsksOrHandsTheQuitToThePlayer(RenderPlayerMode mode, ServiceQuitAction action, ApplicationQuitEvent quitEvent, string outcome)
    {
        Open(mode);
        project.Start();
        k.service.quitAction = action;

        // The quit request is a coroutine, so it is started on the service and given three frames.
        k.service.StartCoroutine(k.service.ApplicationQuitRequest(quitEvent));
        Frames(3);

        Assert.Equal(outcome == "quit", EngineLoop.QuitRequested);
        Assert.Equal(outcome == "quit", project.SentBack.ToString().Contains("<< {\"OnUnityExit\":{}}"));
        Assert.Equal(outcome == "dialog", k.windowDialogManager.GetComponent<kWindowDialog>() != null);
        Assert.Equal(outcome == "closed" || outcome == "quit", project.service == null);
    }

    [Theory]
    [InlineData("title", "OnSetTitle", "title", "Szív \"bal\" kamrája")]
    [InlineData("fullScreen", "OnFullScreen", "fullscreen", "true")]
    [InlineData("open3D", "OnOpen3D", "id", "heart_3d")]
    public void TheProjectTellsTheEmbeddingApplicationItsTitleFullScreenAndModelInJson(string change, string message, string field, string value)
    {
        Open();
        project.Start();
        if (change == "title") k.events.DoTitleChanged(value);
        if (change == "fullScreen") k.events.DoFullScreen(true);
        if (change == "open3D") k.events.DoOpen3DMessage(value);

        string sent = project.SentBack.ToString();
        // LastIndexOf("<< ") + 3 skips the marker, so only the JSON of the most recent message is
        // parsed.
        JsonData json = JsonMapper.ToObject(sent.Substring(sent.LastIndexOf("<< ") + 3));
        string text = (string)json[message][field];
        Assert.Equal(value, change == "title" ? Encoding.UTF8.GetString(Convert.FromBase64String(text)) : text);
    }
}
