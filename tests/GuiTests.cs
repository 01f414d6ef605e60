using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The windows and dialogs of the interface and the GUI hierarchy's elements: the escape key asks
/// whether to quit in a dialog that fades in, and its yes button closes it and quits the player;
/// an element of the GUI hierarchy hides its whole hierarchy at once and shows it again once laid out.
/// </summary>
public class GuiTests : PlayerWorld
{
    public override void Dispose()
    {
        base.Dispose();
        ServiceParts.Reset();
    }

    [Fact]
    public void EscapeAsksWhetherToQuitAndTheDialogsYesQuits()
    {
        var sentBack = new StringWriter();
        Program.CreateFirstScene(sentBack);
        var parts = new ServiceParts();
        parts.Add<kEvents>();
        parts.Add<kData>();
        parts.Add<kSkinManager>();
        parts.Add<kScreen>().enabled = false;
        parts.Add<kWindowManager>().Initialize();
        kWindowDialogManager dialogs = parts.Add<kWindowDialogManager>();
        dialogs.Initialize();
        kData.language = new LanguageStruct { id = "hu", service = LitJson.JsonMapper.ToObject(
            "{\"windows\":{\"quitWindow\":{\"titleMessage\":\"Kilépés\",\"dialogMessage\":\"Biztosan kilép?\",\"yesButton\":\"Igen\",\"noButton\":\"Nem\"}}}") };
        Frames(1);

        Input.SetKey(KeyCode.Escape, true);
        Frames(1);
        Input.SetKey(KeyCode.Escape, false);
        kWindowDialog quit = dialogs.GetWindowDialog("quitWindow");
        Assert.NotNull(quit);
        Assert.True(quit.enabled);
        Assert.Equal("Kilépés", quit.GetTitle());
        Assert.Equal("Biztosan kilép?", quit.GetDialogMsg());
        Assert.True(FramesUntil(() => quit.GetFadingState() == GUIFadingState.None, 60));
        Assert.Contains(quit, k.windowManager.GetActiveWindows());

        dialogs.ProcessButtonPress(quit, "yesButton");

        Assert.Equal(GUIFadingState.FadingOut, quit.GetFadingState());
        Assert.True(EngineLoop.QuitRequested);
        Assert.Contains("OnUnityExit", sentBack.ToString());
        // Quitting clears the running scene, the service with its dialogs too.
        Frames(1);
        Assert.True(quit == null);
    }

    [Fact]
    public void TheInterfacesSharedMaterialStaysOpaqueOnceTheProjectIsReady()
    {
        new ServiceScene().Start();
        Frames(2);

        // A UI graphic with no material of its own draws with the engine's default UI material, shared by all.
        var image = new GameObject("Image").AddComponent<UnityEngine.UI.Image>();
        Assert.Equal(1f, image.material.color.a);
    }

    [Fact]
    public void ConcealedElementShowsItsWholeHierarchyTwoFramesAfterShow()
    {
        new ServiceParts().Add<kPerformance>();
        var managerObject = new GameObject("GUI Hierarchy");
        GUIHierarchyManager manager = managerObject.AddComponent<GUIHierarchyManager>();
        GUIHierarchyElement parent = manager.CreateGUIHierarchyElement("Panel", managerObject.transform);
        GUIHierarchyElement child = manager.CreateGUIHierarchyElement("Label", parent.transform);
        parent.AddHierarchyElement(child);
        Frames(1);
        Assert.True(parent.IsInitialized());

        parent.ConcealHierarchy();
        Assert.True(child.IsConcealed());
        Assert.Equal(0f, child.canvasGroup.alpha);
        Assert.False(child.canvasGroup.blocksRaycasts);

        parent.Show();
        Frames(1);
        Assert.True(parent.IsConcealed());
        Frames(2);
        Assert.False(parent.IsConcealed());
        Assert.False(child.IsConcealed());
        Assert.Equal(1f, child.canvasGroup.alpha);
        Assert.True(child.canvasGroup.interactable);
    }

    [Fact]
    public void DataWindowDrawnThroughOnGUIOpensOnAPageWithoutRowsWithoutAnException()
    {
        var exceptions = LoggedExceptions();
        // The scene's GUI draws through OnGUI.
        Program.CreateFirstScene(TextWriter.Null).uiPrefab.GetComponentInChildren<GUIHierarchyManager>().usingOnGUI = true;
        var parts = new ServiceParts();
        parts.Add<kEvents>();
        parts.Add<kData>();
        parts.Add<kSkinManager>();
        parts.Add<kPerformance>();
        parts.Add<kTemporary>().Create();
        parts.Add<kTextToSpeech>();
        kData.language = new LanguageStruct { id = "hu", dataXML = kXML.Parse(
            "<adatok cim=\"Heart\"><lap cim=\"Size\"><sor adatok1=\"Mass\" adatok2=\"300 g\"/></lap><lap cim=\"Notes\"/></adatok>") };
        // The scene's data window shows the heart's last page, which has no rows.
        WindowData window = new GameObject("Heart Data").AddComponent<WindowData>();
        window.contentIndex = 1;
        parts.Add<kWindowManager>().Initialize();
        window.SetDataReady();

        window.Show();
        Frames(10);

        Assert.True(window.enabled);
        Assert.Empty(exceptions);
    }
}
