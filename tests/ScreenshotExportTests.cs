/*
 * Checks what a running project sends to the embedding application: screenshots, exercise exports
 * and the board game task, each read by LastSent as the JSON after the last "<< " marker in
 * project.SentBack, with image sizes read from the PNG header by PngSize. ShowView makes one
 * "heart" control button the current view, and its label and id turn up in the messages. The tests
 * also cover the export page's copy of an item for translation, how the page orders its items, how
 * the exercise export menu chooses a type, and ExportManager's switch into and out of drag and
 * drop mode. Each test calls project.Start before it uses the k services.
 */
using System;
using System.Text;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>
/// Screenshots, the export page and the exercise export of a running project: what goes to the
/// embedding application, and what the view looks like around the capture.
/// </summary>
public class ScreenshotExportTests : PlayerWorld
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a RunningProject of its own.
    /// </summary>
    readonly RunningProject project;

    public ScreenshotExportTests()
    {
        project = new RunningProject();
    }

    /// <summary>The last message sent to the embedding application, parsed.</summary>
    JsonData LastSent()
    {
        string sent = project.SentBack.ToString();
        // SentBack holds every message so far; skipping the 3 characters of the last "<< " leaves
        // the newest message's JSON.
        return JsonMapper.ToObject(sent.Substring(sent.LastIndexOf("<< ") + 3));
    }

    static (int width, int height) PngSize(string base64)
    {
        // Bytes 1 to 3 of a PNG spell "PNG"; width and height are big-endian 4-byte integers at
        // offsets 16 and 20 of the IHDR chunk, which follows the 8-byte signature and the chunk's
        // length and type fields.
        byte[] png = Convert.FromBase64String(base64);
        Assert.Equal("PNG", Encoding.ASCII.GetString(png, 1, 3));
        return ((png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19], (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
    }

    /// <summary>
    /// The button title is sent as Base64 of UTF-8, so expected titles are encoded the same way
    /// before comparison.
    /// </summary>
    static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

    /// <summary>The view "Heart" is the current control button.</summary>
    static ControlButtonStruct ShowView()
    {
        // The id "heart" shows up in the exercise state and in translation ids; the label "Heart"
        // shows up as the title.
        var button = new ControlButtonStruct { id = "heart", type = ControlButtonType.Button };
        button.label.SetNewText("Heart");
        kControlButtons.buttons = new[] { button };
        k.controlButtons.SetCurrentButton(button);
        return button;
    }

    [Fact]
    public void AScreenshotOfTheViewIsSentToTheEmbeddingApplicationWithTheViewsTitle()
    {
        project.Start();
        ShowView();

        k.control.StartCoroutine(k.imageDrop.DoScreenShot());
        // The screenshot must be sent within 10 frames.
        Assert.True(FramesUntil(() => project.SentBack.ToString().Contains("OnImageDrop"), 10));

        JsonData drop = LastSent()["OnImageDrop"];
        Assert.Equal(Base64("Heart"), (string)drop["buttonTitle"]);
        // A plain screenshot covers the whole screen.
        Assert.Equal((Screen.width, Screen.height), PngSize((string)drop["imageData"]));
        // The screenshot tool clears its in-progress flag once the image is sent.
        Assert.False(k.screenshotTool.IsScreenshotInProgress());
    }

    [Fact]
    public void AnExerciseIsCapturedInTheExerciseFrameAndSentWithItsTypeAndState()
    {
        project.Start();
        ShowView();
        WindowExerciseExport window = k.windowExerciseExport;

        // Picking Quiz for the view's button makes the export ready before Generate is pressed.
        window.ProcessPanelItemPress(ExerciseExportType.Quiz, kControlButtons.buttons[0]);
        Assert.True(window.IsExportReady());
        window.ProcessGenerateButtonPress();
        Assert.True(FramesUntil(() => project.SentBack.ToString().Contains("OnExerciseDrop"), 120));

        JsonData drop = LastSent()["OnExerciseDrop"];
        Assert.Equal("Quiz", (string)drop["exerciseType"]);
        // An exercise is captured at a fixed 980 x 610, not at the screen size.
        Assert.Equal((980, 610), PngSize((string)drop["imageData"]));
        // The exercise state arrives as Base64-encoded JSON.
        JsonData state = JsonMapper.ToObject(Encoding.UTF8.GetString(Convert.FromBase64String((string)drop["stateData"])));
        Assert.Equal("Quiz", (string)state["type"]);
        Assert.Equal("heart", (string)state["controlButton"]);
        // The view is captured as it stands: the player goes full screen for it only when its GUI draws through OnGUI.
        Assert.False(kGlobals.fullScreen);
    }

    [Fact]
    public void AScreenshotAfterAnExerciseSendsItsImageWithoutSendingTheExerciseAgain()
    {
        project.Start();
        ShowView();
        k.windowExerciseExport.ProcessPanelItemPress(ExerciseExportType.Quiz, kControlButtons.buttons[0]);
        k.windowExerciseExport.ProcessGenerateButtonPress();
        Assert.True(FramesUntil(() => project.SentBack.ToString().Contains("OnExerciseDrop"), 120));
        // The extra frames let the exercise capture finish before the screenshot starts.
        Frames(5);

        k.control.StartCoroutine(k.imageDrop.DoScreenShot());
        Assert.True(FramesUntil(() => project.SentBack.ToString().Contains("OnImageDrop"), 10));
        Frames(5);

        string sent = project.SentBack.ToString();
        // The first and last positions match, so OnExerciseDrop was sent exactly once; the wait
        // above already showed it was sent at least once.
        Assert.Equal(sent.IndexOf("OnExerciseDrop"), sent.LastIndexOf("OnExerciseDrop"));
    }

    [Fact]
    public void TheGiveTaskIconSendsTheBoardGameWithItsStateAsAJsonString()
    {
        project.Start();

        // The give-task icon sends the board game without any capture step in between.
        k.control.OnControlIconClick(new object[] { new ControlIconStruct { id = "task", style = ControlIconStyle.GiveTask } });
        Assert.True(FramesUntil(() => project.SentBack.ToString().Contains("OnExerciseDrop"), 10));

        JsonData drop = LastSent()["OnExerciseDrop"];
        Assert.Equal(kImageDrop.BOARD_GAME_EXERCISE_TYPE, (string)drop["exerciseType"]);
        Assert.Equal(kImageDrop.BOARD_GAME_EXERCISE_TYPE, (string)drop["targetTool"]);
        // Unlike the exercise export, this state is a plain JSON string rather than Base64.
        JsonData state = JsonMapper.ToObject((string)drop["stateData"]);
        Assert.True(state["texts"].IsArray);
        Assert.True(state["quiz"].IsArray);
    }

    /// <summary>The export page, whose content is drawn as its OnGUI draws it inside the page frame (which needs a loaded skin).</summary>
    sealed class DrawnExportPage : kExportPage
    {
        /// <summary>
        /// Each call makes one synthetic event current and draws the page once; giving a key also
        /// sets control, so KeyDown with C acts as Ctrl+C.
        /// </summary>
        public void Draw(EventType type, Vector2 mouse = default, KeyCode key = KeyCode.None)
        {
            Event.current = new Event { type = type, mousePosition = mouse, keyCode = key, control = key != KeyCode.None };
            Content(false, Event.current);
        }
    }

    /// <summary>
    /// Reads TextEditor's private static copy buffer by reflection, which is where the page's copy
    /// ends up here.
    /// </summary>
    static string Clipboard => (string)typeof(TextEditor).GetField("s_CopyBuffer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);

    [Fact]
    public void TheExportPageListsTheViewAndCopiesTheClickedItemForTranslation()
    {
        project.Use<DrawnExportPage>();
        project.Start();
        var page = (DrawnExportPage)k.exportPage;
        ShowView();
        // As kControl gathers it on each view change.
        k.control.StartCoroutine(k.exportPage.GetDatas());
        Frames(60);

        // A Repaint pass lays out the page; GetLastRect then gives the last item drawn, whose
        // center is clicked and then copied.
        page.Draw(EventType.Repaint);
        Vector2 item = GUILayoutUtility.GetLastRect().center;
        page.Draw(EventType.MouseDown, item);
        page.Draw(EventType.MouseUp, item);
        page.Draw(EventType.KeyDown, key: KeyCode.C);

        // The translation id is built from the scene id, "controlButtons" and the button id.
        Assert.Equal("{\"trans_id\":\"" + kData.sceneId + ".controlButtons.heart\",\"text\":\"Heart\"}", Clipboard);
    }

    [Theory]
    [InlineData("a.b.text", "a.b.hint", -1)]
    [InlineData("a.b.hint", "a.b.text", 1)]
    [InlineData("a.text", "a.b.text", -1)]
    [InlineData("a.c.text", "a.b.text", 1)]
    public void ExportItemsAreOrderedByTranslationIdShorterFirstAndTextBeforeHint(string first, string second, int sign)
    {
        var a = new ExportPageItemStruct { translationId = first };
        var b = new ExportPageItemStruct { translationId = second };
        // Only the comparison's sign is checked: "a.text" comes before the longer "a.b.text", ids
        // of equal length such as "a.b" and "a.c" sort by text, and text comes before hint.
        Assert.Equal(sign, Math.Sign(kExportPage.ExportPageItemCompareText(a, b)));
    }

    /// <summary>An item of the exercise export window's menu (or of the submenu that the parent item opened).</summary>
    static GUIHierarchyWindowExerciseExportMenuItem MenuItem(GameObject ui, GUIHierarchyWindowExerciseExportMenuItemType type, ExerciseExportType exerciseType, bool state)
    {
        // The item carries both its menu type and the export item's type and state, and the window
        // reads both.
        var item = ui.AddComponent<GUIHierarchyWindowExerciseExportMenuItem>();
        item.type = type;
        item.exerciseExportItem = new WindowExerciseExportItem { type = exerciseType, state = state };
        return item;
    }

    [Theory]
    [InlineData(GUIHierarchyWindowExerciseExportMenuItemType.Quiz, true, false, false, ExerciseExportType.Quiz, true)]
    [InlineData(GUIHierarchyWindowExerciseExportMenuItemType.Quiz, false, false, false, ExerciseExportType.None, false)]
    [InlineData(GUIHierarchyWindowExerciseExportMenuItemType.Complete, true, false, false, ExerciseExportType.Complete, false)]
    [InlineData(GUIHierarchyWindowExerciseExportMenuItemType.ControlButton, true, true, false, ExerciseExportType.Choice, false)]
    [InlineData(GUIHierarchyWindowExerciseExportMenuItemType.ControlButton, true, true, true, ExerciseExportType.Choice, true)]
    public void TheExerciseMenuPicksTheTypeOrInItsSubmenuTheViewOfTheOpeningType(GUIHierarchyWindowExerciseExportMenuItemType type, bool state, bool inSubmenu, bool labelsShown, ExerciseExportType picked, bool ready)
    {
        project.Start();
        ShowView();
        // Labels shown or hidden, as kControl.SetTexts records it.
        kGlobals.texts = labelsShown;
        // The window's UI, which the GUI hierarchy builds; its items call it when pressed.
        var ui = new GameObject("Exercise Export UI");
        // The object stays inactive, so the window's own startup does not run while the test sets
        // it up.
        ui.SetActive(false);
        var window = ui.AddComponent<GUIHierarchyWindowExerciseExport>();
        window.SetWindowExerciseExport(k.windowExerciseExport);
        // Inside the submenu, the parent item is the Choice entry that opened it.
        if (inSubmenu) window.parentExerciseExportMenuItem = MenuItem(ui, GUIHierarchyWindowExerciseExportMenuItemType.Choice, ExerciseExportType.Choice, true);
        // An item's export type is parsed from its menu type name, except for ControlButton items,
        // which carry None.
        GUIHierarchyWindowExerciseExportMenuItem item = MenuItem(ui, type, type == GUIHierarchyWindowExerciseExportMenuItemType.ControlButton ? ExerciseExportType.None : (ExerciseExportType)Enum.Parse(typeof(ExerciseExportType), type.ToString()), state);
        item.controlButtonStruct = kControlButtons.buttons[0];

        // The item is pressed first and Generate second: a Quiz item only counts when its state is
        // true, Complete is chosen but never ready here, and a view in the Choice submenu becomes
        // ready only when labels are shown.
        window.ProcessItemButtonPress(item);
        window.ProcessItemButtonPress(MenuItem(ui, GUIHierarchyWindowExerciseExportMenuItemType.Generate, ExerciseExportType.None, true));

        Assert.Equal(picked, window.GetSelectedType());
        Assert.Equal(ready, window.IsExportReady());
        // Generate captures the view only when the exercise is ready.
        Assert.Equal(ready, k.windowExerciseExport.IsHintLocked());
    }

    static MeshRenderer Model(string name, Transform parent, string shader)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        var renderer = go.AddComponent<MeshRenderer>();
        // Each model gets a material using the named shader, so the tests can check swaps by the
        // shader's name.
        renderer.material = new Material(Shader.Find(shader));
        return renderer;
    }

    [Fact]
    public void DragAndDropModeShowsTheDragsOutlinedOverAGhostedSceneAndBack()
    {
        project.Start();
        // The scene: a model, a drag (hidden outside the drag and drop mode) and the export manager.
        MeshRenderer table = Model("Table", null, "Standard");
        var drags = new GameObject("Drags");
        MeshRenderer heart = Model("Heart", drags.transform, "SYDALIO | Unique/Matcap Outline");
        heart.gameObject.AddComponent<DragComponent>().colliderScale = 0.5f;
        var managerObject = new GameObject("Export");
        // The manager stays inactive while its fields are assigned, so it starts with them already
        // set when SetActive(true) runs.
        managerObject.SetActive(false);
        var manager = managerObject.AddComponent<ExportManager>();
        manager.ghostShader = Shader.Find("Ghost");
        manager.nullShader = Shader.Find("Null");
        // Empty arrays give the manager nothing to exclude, remove or turn off.
        manager.excludedCameras = new Camera[0];
        manager.renderersToTerminate = new Renderer[0];
        manager.guiTexturesToTerminate = new GUITexture[0];
        manager.nullObjects = new GameObject[0];
        manager.disableColliders = new GameObject[0];
        managerObject.SetActive(true);
        Frames(2);
        // Outside drag and drop mode, the drag is drawn with the Null shader and its collider is
        // turned off.
        Assert.Equal("Null", heart.material.shader.name);
        Assert.False(heart.GetComponent<BoxCollider>().enabled);

        // Turning the mode on reports true; two frames later the scene is ghosted, the drag shows
        // its outline shader, and its collider is on and sized by colliderScale 0.5.
        Assert.True(ExportManager.SetDragDropEnabled(true, true));
        Frames(2);
        Assert.Equal(DragDropState.enabled, ExportManager.dragDropState);
        Assert.Equal("Ghost", table.material.shader.name);
        Assert.Equal("Hidden/QUANOVEX/Matcap Outline v2", heart.material.shader.name);
        Assert.True(heart.GetComponent<BoxCollider>().enabled);
        Assert.Equal(Vector3.one * 0.5f, heart.GetComponent<BoxCollider>().size);
        // The camera clears to a solid color while the mode is on.
        Assert.Equal(CameraClearFlags.SolidColor, project.camera.GetComponent<Camera>().clearFlags);

        // Turning the mode off restores the model's Standard shader and hides the drag again.
        Assert.True(ExportManager.SetDragDropEnabled(false, true));
        Frames(2);
        Assert.Equal(DragDropState.disabled, ExportManager.dragDropState);
        Assert.Equal("Standard", table.material.shader.name);
        Assert.Equal("Null", heart.material.shader.name);
        Assert.False(heart.GetComponent<BoxCollider>().enabled);
    }
}
