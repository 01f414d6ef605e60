using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The GUI hierarchy that the default layout builds in a project scene (GuiScene): a project window opened
/// and closed through its hierarchy window, the popup menu with the service's items, the side bars and
/// their menu button, the info and help pages, a dialog answered with its button, the layout run without an
/// exception (its hint's panel as wide as its label), the layout built on one canvas (a text game window on it, a screen text still taken
/// into world space); a project opened from the start used with the mouse (its
/// animation player's button, the tool bar's volume slider and zoom button, its help page), one whose data window
/// shows a page without rows, one whose images window keeps a tall image on the screen at a double skin size, and one
/// whose event menu's icon acts on its own function's target menu; then the element rules they rest on:
/// the queue of actions, layout sizes scaled by the skin size, right-to-left mirroring.
/// </summary>
public class GuiHierarchyTests : PlayerWorld
{
    GuiScene gui;

    public override void Dispose()
    {
        base.Dispose();
        ServiceParts.Reset();
        kGlobals.pageId = "";
    }

    GUIHierarchyLayoutDefault Start(GuiScene scene = null)
    {
        gui = scene ?? new GuiScene();
        gui.Start();
        return gui.layout;
    }

    [Fact]
    public void LayoutIsBuiltAndRunsWithoutAnExceptionItsHintFollowingItsLabelsWidth()
    {
        var exceptions = new System.Collections.Generic.List<string>();
        Application.LogCallback logged = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text + stack); };
        Application.logMessageReceived += logged;
        try
        {
            GUIHierarchyHint hint = Start().guiHierarchyHint;
            Frames(10);
            Assert.Empty(exceptions);
            Assert.Equal(hint.label.labelLayoutElement.preferredWidth + 21f, hint.layoutElement.minWidth);
        }
        finally
        {
            Application.logMessageReceived -= logged;
        }
    }

    [Fact]
    public void LayoutOnOneCanvasIsBuiltAndTakesAScreenTextIntoWorldSpace()
    {
        gui = new GuiScene();
        RenderPlayer.renderPlayer.uiPrefab.GetComponentInChildren<GUIHierarchyLayoutDefault>().separateCanvases = false;
        GameObject go = gui.scene.Object("Label", Vector3.zero);
        gui.scene.WakeBeforeService(go);
        kText2D label = go.AddComponent<kText2D>();
        gui.Window<kTextGameWindow>("TextGame"); // A window that lays out a part under its window canvas.
        var exceptions = LoggedExceptions();
        GUIHierarchyLayoutDefault layout = Start(gui);
        Assert.True(layout.IsInitialized());
        Assert.Empty(exceptions);

        // As the screenshot tool moves a screen text for its capture.
        label.TransferToWorldSpace();

        Assert.Equal("text2DWorldSpaceWrapper", layout.guiHierarchyText2Ds.Single(text => text.text2D == label).transform.parent.name);
    }

    [Fact]
    public void ProjectFromTheStartTakesTheMouseOnItsAnimationPlayerVolumeSliderAndHelpPage()
    {
        var project = new RunningProject();
        var exceptions = LoggedExceptions();
        project.objects.Add(JsonNode.Parse("{\"name\":\"Door\",\"components\":[{\"type\":\"Animation\",\"fields\":{\"clip\":{\"name\":\"open\",\"length\":20}}}]}"));
        project.objects.Add(JsonNode.Parse("{\"name\":\"Animation Player\",\"components\":[{\"type\":\"kAnimationPlayer\",\"fields\":{\"animationList\":[{\"animations\":[\"Door\"]}]}}]}"));
        project.Start(serviceJson: "{\"toolButtons\":{\"Volume\":{\"type\":\"slider\",\"order\":0,\"visible\":true,\"sliderMin\":0,\"sliderMax\":1,\"sliderValue\":1}," +
            "\"Screenshot\":{\"type\":\"button\",\"order\":1,\"visible\":true},\"Help\":{\"type\":\"button\",\"order\":2,\"visible\":true}," +
            "\"Zoom\":{\"type\":\"slider\",\"order\":3,\"visible\":true,\"sliderMin\":0,\"sliderMax\":2,\"sliderValue\":1}}}");

        // The player's bar comes back under the mouse; a click on its button pauses the animation.
        var player = Object.FindObjectOfType<kAnimationPlayer>();
        GUIHierarchyButton playButton = Object.FindObjectOfType<GUIHierarchyWindowPlayer>().playButton;
        Input.mousePosition = playButton.GetRect().center;
        Frames(30);
        Assert.Equal(PlayerState.Playing, player.GetState());
        ClickAt(playButton.GetRect().center);
        Assert.Equal(PlayerState.Paused, player.GetState());

        // A drag along the tool bar's volume slider sets the volume.
        GUIHierarchyToolButton[] toolButtons = Object.FindObjectsOfType<GUIHierarchyToolButton>();
        Rect volume = toolButtons.Single(button => button.toolButtonStruct.id == "Volume").slider.GetRect();
        Input.mousePosition = new Vector2(volume.x + volume.width * 0.25f, volume.center.y);
        Frames(1);
        Input.SetMouseButton(0, true);
        Frames(1);
        Input.mousePosition = new Vector2(volume.x + volume.width * 0.75f, volume.center.y);
        Frames(1);
        Input.SetMouseButton(0, false);
        Frames(2);
        Assert.Equal(0.75f, kGlobals.volume, 2);

        // A click on the zoom button beside its slider leaves the zoom as it is set.
        GUIHierarchyToolButton zoom = toolButtons.Single(button => button.toolButtonStruct.id == "Zoom");
        Assert.Equal(1f, zoom.toolButtonStruct.sliderValue);
        ClickAt(zoom.icon.GetRect().center);
        Frames(5);
        Assert.Equal(1f, zoom.toolButtonStruct.sliderValue);

        // The help page opens from its tool button as wide as a page is, and closes from its close button.
        ClickAt(toolButtons.Single(button => button.toolButtonStruct.id == "Help").GetRect().center);
        GUIHierarchyHelpPage page = Object.FindObjectOfType<GUIHierarchyHelpPage>();
        Assert.True(FramesUntil(() => page.windowAnimationState == GUIHierarchyWindowAnimationState.Opened, 90));
        Assert.Equal(page.pageWidth, page.GetRect().width);
        ClickAt(page.closeButton.GetRect().center);
        Assert.True(FramesUntil(() => page.windowAnimationState == GUIHierarchyWindowAnimationState.Closed, 90));
        Assert.Empty(exceptions);
    }

    /// <summary>The project started with the scene object given as JSON, once its window of type T has opened.</summary>
    T OpenedWindow<T>(RunningProject project, string sceneObject) where T : GUIHierarchyWindow
    {
        project.objects.Add(JsonNode.Parse(sceneObject));
        project.Start();
        T window = Object.FindObjectOfType<T>();
        Assert.True(FramesUntil(() => window.windowAnimationState == GUIHierarchyWindowAnimationState.Opened, 90));
        return window;
    }

    [Fact]
    public void DataWindowOnAPageWithoutRowsOpensWithoutAnException()
    {
        var project = new RunningProject { dataXML = "<adatok cim=\"Heart\"><lap cim=\"Size\"><sor adatok1=\"Mass\" adatok2=\"300 g\"/></lap><lap cim=\"Notes\"/></adatok>" };
        var exceptions = LoggedExceptions();
        // The scene's data window shows the heart's last page, which has no rows.
        OpenedWindow<GUIHierarchyWindowData>(project, "{\"name\":\"Heart Data\",\"components\":[{\"type\":\"WindowData\",\"fields\":{\"contentIndex\":1}}]}");
        Frames(10);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void DataWindowTakesTheWidthItsWindowIsGiven()
    {
        var project = new RunningProject { dataXML = "<adatok cim=\"Heart\"><lap cim=\"Size\"><sor adatok1=\"Mass\" adatok2=\"300 g\"/></lap></adatok>" };
        GUIHierarchyWindowData window = OpenedWindow<GUIHierarchyWindowData>(project, "{\"name\":\"Heart Data\",\"components\":[{\"type\":\"WindowData\",\"fields\":{\"width\":600}}]}");

        Assert.Equal(600, window.width);
    }

    [Fact]
    public void MapWindowWithoutMapsIsLaidOutWithoutAnException()
    {
        var project = new RunningProject();
        var exceptions = LoggedExceptions();
        OpenedWindow<GUIHierarchyWindowMap>(project, "{\"name\":\"Town Map\",\"components\":[{\"type\":\"Map\"}]}");
        Frames(10);

        Assert.Empty(exceptions);
    }

    [Fact]
    public void ImagesWindowOnADoubleSkinSizeKeepsATallImageWithinTheScreen()
    {
        var project = new RunningProject { dataXML = "<kepek><csoport><kep nolang_file=\"tall\"/></csoport></kepek>" };
        project.player.uiPrefab.GetComponentInChildren<GUIHierarchyManager>().skinSize = 2f;
        GUIHierarchyWindowImages window = OpenedWindow<GUIHierarchyWindowImages>(project, "{\"name\":\"Pictures\",\"components\":[" +
            "{\"type\":\"ImageLoader\",\"fields\":{\"internalImages\":[[100,3000,\"tall\"]]}},{\"type\":\"WindowImages\"}]}");
        Frames(10);

        // The image is capped to the screen's height in layout sizes, which the skin size scales.
        Assert.InRange(window.GetRect().height, 0f, Screen.height);
    }

    [Fact]
    public void EventMenuIconClickedActsOnItsOwnFunctionsTargetMenu()
    {
        var project = new RunningProject { dataXML = "<esemenyek><menu title=\"Main\"><item nolang_id=\"heart\" button=\"Heart\"/></menu>" +
            "<menu title=\"Right\"><item nolang_id=\"heart\" button=\"Heart\"/></menu><menu title=\"Left\"><item nolang_id=\"heart\" button=\"Heart\"/></menu></esemenyek>" };
        GUIHierarchyEventGUI window = OpenedWindow<GUIHierarchyEventGUI>(project, "{\"name\":\"Events\",\"components\":[{\"type\":\"EventGUI\",\"fields\":{\"menu\":[" +
            "{\"menuItems\":[{\"id\":\"heart\"}]},{\"xmlChildNum\":1,\"menuItems\":[{\"id\":\"heart\"}]},{\"xmlChildNum\":2,\"menuItems\":[{\"id\":\"heart\"}]}]}},\"EventMenuSecondaryFunctions\"]}");
        EventGUI eventGUI = Object.FindObjectOfType<EventGUI>();

        // The icon before the label is the left-aligned function's, which was added second.
        ClickAt(window.menu[0].menuItems[0].secondaryFunctionIcons[0].GetRect().center);

        Assert.True(eventGUI.menu[2].menuItems[0].active);
        Assert.False(eventGUI.menu[1].menuItems[0].active);
        // Each icon shows its own function's state, the left one menu 2's and the right one menu 1's.
        Frames(2);
        Assert.Equal(new[] { true, false }, window.menu[0].menuItems[0].secondaryFunctionIcons.Select(icon => icon.GetActiveState()));
    }

    [Fact]
    public void NotationWindowPagesTakeTheirOwnTitles()
    {
        var project = new RunningProject { dataXML = "<jelmagyarazat cim=\"Legend\"><lap cim=\"Bones\"><sor nolang_id=\"bone\" text=\"Bone\"/></lap>"
            + "<lap cim=\"Muscles\"><sor nolang_id=\"muscle\" text=\"Muscle\"/></lap></jelmagyarazat>" };
        var exceptions = LoggedExceptions();
        project.objects.Add(JsonNode.Parse("{\"name\":\"Legend\",\"components\":[{\"type\":\"NotationWindow\"}]}"));
        project.Start();

        GUIHierarchyWindowNotation window = Object.FindObjectOfType<GUIHierarchyWindowNotation>();
        Assert.True(FramesUntil(() => window.notaionData.Length == 2, 90));
        Assert.Equal(new[] { "Bones", "Muscles" }, window.notaionData.Select(page => page.title));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void ProjectWindowOpensAndClosesThroughItsHierarchyWindow()
    {
        gui = new GuiScene();
        kWindow notes = gui.Window<kWindow>("Notes");
        notes.enabled = false;
        notes.horizontalAlign = HorizontalAlign.Center;
        notes.verticalAlign = VerticalAlign.Center;
        Start(gui);
        GUIHierarchyWindow window = notes.GetGUIHierarchyWindow();
        Assert.Equal("virtualScreenBase_windows", window.transform.parent.name);
        Assert.True(window.IsConcealed());

        notes.Show();
        Frames(30);
        Assert.Equal(GUIHierarchyWindowAnimationState.Opened, window.windowAnimationState);
        Assert.False(window.IsConcealed());
        Assert.Equal(1f, window.visibility);
        Assert.True(window.GetComponent<CanvasGroup>().interactable);

        // The window fades out, then its hierarchy window plays the close clip.
        notes.Hide();
        Assert.True(FramesUntil(() => window.windowAnimationState == GUIHierarchyWindowAnimationState.Closed, 90));
        Assert.False(window.IsWindowShown());
        Assert.False(notes.enabled);
        Assert.False(window.GetComponent<CanvasGroup>().interactable);
    }

    [Fact]
    public void OnlyAWindowOnThePlainHierarchyWindowIsReportedAsHavingNoUI()
    {
        var reported = new System.Collections.Generic.List<string>();
        Application.logMessageReceived += (text, stack, type) => { if (text.StartsWith("<color=#FF0000>")) reported.Add(text); };
        gui = new GuiScene();
        gui.Window<kWindow>("Notes");
        gui.Window<WindowTable>("Table");
        Start(gui);

        Assert.Equal(new[] { "<color=#FF0000>kWindow</color>" }, reported);
    }

    [Fact]
    public void LongClickOpensThePopupMenuWithTheServiceItems()
    {
        GUIHierarchyPopupMenu menu = Start().popupMenu;
        Assert.True(menu.IsConcealed());

        k.events.DoLongClicked(new ClickPosition(400, 300));
        Frames(20);

        Assert.True(menu.IsWindowShown());
        Assert.Equal(1f, menu.visibility);
        Assert.Equal(new[] { "Help", "Info" }, menu.items.Select(item => item.popupMenuTextItemData.popupMenuItemStruct.id));
    }

    [Fact]
    public void SideBarsAreRevealedAndTheRightMenuButtonDocksTheMenuRight()
    {
        GUIHierarchyLayoutDefault layout = Start();
        Frames(5);
        Assert.False(layout.sideBarLeft.IsConcealed());
        Assert.False(layout.sideBarRight.IsConcealed());
        Assert.NotNull(layout.sideBarLeft.contrastBar);
        Assert.NotNull(layout.sideBarLeft.zoomBar);
        GUIHierarchyPopupMenuButton button = layout.sideBarRight.menuButton;
        Assert.Equal(1f, button.visibility);

        button.OnPointerClick(new PointerEventData(null));
        Frames(20);

        Assert.True(layout.popupMenu.IsWindowShown());
        Assert.Equal(HorizontalAlign.Right, layout.popupMenu.horizontalAlign);
        Assert.Equal(VerticalAlign.Bottom, layout.popupMenu.verticalAlign);
        // The button fades out as the menu fades in.
        Assert.Equal(0f, button.visibility);
    }

    [Fact]
    public void InfoPageThenHelpPageTakeTurnsAndClosingTheHelpPageClearsThePage()
    {
        GUIHierarchyLayoutDefault layout = Start();
        Assert.True(layout.infoPage.IsConcealed());

        k.control.SetPage("info", true);
        Assert.True(FramesUntil(() => layout.infoPage.windowAnimationState == GUIHierarchyWindowAnimationState.Opened, 90));
        Assert.True(layout.infoPage.IsWindowShown());
        Assert.False(layout.infoPage.IsConcealed());

        k.control.SetPage("help", true);
        Assert.True(FramesUntil(() => layout.infoPage.windowAnimationState == GUIHierarchyWindowAnimationState.Closed, 90));
        Assert.True(layout.helpPage.IsWindowShown());
        Assert.False(layout.infoPage.IsWindowShown());

        k.control.SetPage("help", false);
        Frames(20);
        Assert.False(layout.helpPage.IsWindowShown());
        Assert.Equal("", kGlobals.pageId);
    }

    [Fact]
    public void QuitDialogIsBuiltInTheHierarchyAndItsYesButtonQuits()
    {
        GUIHierarchyLayoutDefault layout = Start();
        kData.language = new LanguageStruct { id = "hu", service = LitJson.JsonMapper.ToObject(
            "{\"windows\":{\"quitWindow\":{\"titleMessage\":\"Kilépés\",\"dialogMessage\":\"Biztosan kilép?\",\"yesButton\":\"Igen\",\"noButton\":\"Nem\"}}}") };
        k.windowDialogManager.ShowQuitWindowDialog();
        Frames(30);
        GUIHierarchyWindowDialog dialog = layout.guiHierarchyWindows.OfType<GUIHierarchyWindowDialog>().Single();
        Assert.Equal(GUIHierarchyWindowAnimationState.Opened, dialog.windowAnimationState);
        Assert.False(EngineLoop.QuitRequested);

        dialog.yesButton.OnPointerClick(new PointerEventData(null));

        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void MenuReopenedAtAPointClosesFirstThenMovesAndOpensInTurn()
    {
        GUIHierarchyPopupMenu menu = Start().popupMenu;
        menu.Show(new Vector2(100f, 100f));
        Frames(20);
        Assert.Equal(GUIHierarchyWindowAnimationState.Opened, menu.windowAnimationState);

        menu.Hide();
        menu.Show(new Vector2(300f, 200f));
        Frames(3);
        // The hide plays first; the move and the open wait until the close clip has ended.
        Assert.Equal(GUIHierarchyWindowAnimationState.Closing, menu.windowAnimationState);
        Assert.False(menu.IsActionQueueEnded());
        Assert.True(FramesUntil(menu.IsActionQueueEnded, 120));
        Assert.Equal(GUIHierarchyWindowAnimationState.Opened, menu.windowAnimationState);
        Assert.Equal(new Vector2(300f, 200f), menu.positionAnchor.rectTransform.anchoredPosition);
    }

    [Theory]
    [InlineData(1.5f, false, 68f)]
    [InlineData(1.5f, true, 67.5f)]
    [InlineData(0f, false, 45f)]
    public void LayoutSizesAreScaledByTheSkinSize(float skinSize, bool forcePixelValue, float width)
    {
        var go = new GameObject("GUI");
        var manager = go.AddComponent<GUIHierarchyManager>();
        manager.skinSize = skinSize;
        GUIHierarchyElement element = manager.CreateGUIHierarchyElement("Label", go.transform);

        element.SetLayoutElement(new GUIHierarchyElementLayoutElementSettings { minWidth = 45, flexibleWidth = 2, forcePixelValue = forcePixelValue });

        LayoutElement layoutElement = element.GetComponent<LayoutElement>();
        Assert.Equal(width, layoutElement.minWidth);
        Assert.Equal(-1f, layoutElement.preferredWidth);
        Assert.Equal(2f, layoutElement.flexibleWidth);
    }

    [Theory]
    [InlineData(false, true, 0f, 0f, 0f)]
    [InlineData(true, true, 1f, 1f, 1f)]
    [InlineData(true, false, 1f, 1f, 0f)]
    public void RightToLeftMirrorsTheAnchorsAndThePivotUnlessKept(bool rtl, bool mirrorPivot, float anchorMin, float anchorMax, float pivot)
    {
        var go = new GameObject("GUI");
        var manager = go.AddComponent<GUIHierarchyManager>();
        manager.isRTL = rtl;
        GUIHierarchyElement strip = manager.CreateGUIHierarchyElement("Strip", go.transform);
        strip.UseRTLPivot(mirrorPivot);

        strip.CreateRectTransformData(TextAnchor.MiddleLeft, new Vector2(48f, 0f));

        Assert.Equal(new Vector2(anchorMin, 0f), strip.rectTransform.anchorMin);
        Assert.Equal(new Vector2(anchorMax, 1f), strip.rectTransform.anchorMax);
        Assert.Equal(new Vector2(pivot, 0.5f), strip.rectTransform.pivot);
        Assert.Equal(new Vector2(48f, 0f), strip.rectTransform.sizeDelta);
    }

    [Fact]
    public void TurningToRightToLeftReversesTheOrderedChildrenOfARow()
    {
        var go = new GameObject("GUI");
        var manager = go.AddComponent<GUIHierarchyManager>();
        GUIHierarchyElement row = manager.CreateGUIHierarchyElement("Row", go.transform);
        row.SetHorizontalLayoutGroup(new GUIHierarchyElementLayoutGroupSettings());
        var order = new GUIHierarchyElementRectTransformOrder();
        foreach (string name in new[] { "A", "B", "C" }) order.AddElement(manager.CreateGUIHierarchyElement(name, row.transform));
        row.SetRectTransformOrder(order);

        manager.isRTL = true;
        row.UpdateLayoutOrientation();

        Assert.Equal(new[] { "C", "B", "A" }, Enumerable.Range(0, 3).Select(i => row.transform.GetChild(i).name));
    }

    [Fact]
    public void LabelResetToItsFontDataStillResetsAColourSetAfterwardsToItsOwn()
    {
        Start();
        GUIHierarchyLabel label = gui.manager.CreateGUIHierarchyLabel("Label", gui.root.transform);
        label.SetFontData(new GUIFontDatabaseItem { color = Color.black });
        label.SetNewColor(Color.red);
        label.ResetFontData();

        label.SetNewColor(Color.white);
        label.ResetColor();

        Assert.Equal(Color.black, label.text.color);
    }

    [Fact]
    public void SubmenuFlagIconsAreComposedOnAFrameAfterTheirDefaultIconsArrive()
    {
        var images = new GameObject("imageData").AddComponent<GUIHierarchyImageDataManager>();
        images.AddImageData("Icon flag_hu");
        images.createCompositeImageData = true;
        Frames(1);
        Assert.Null(images.GetImageData("GUI Submenu Icon Default hu"));

        images.AddImageData("GUI Submenu Icon Default");
        images.AddImageData("GUI Submenu Icon Default Narrated");
        Frames(1);

        Assert.NotNull(images.GetImageData("GUI Submenu Icon Default hu"));
        Assert.NotNull(images.GetImageData("GUI Submenu Icon Default Narrated hu"));
    }
}

/// <summary>A project's script that gives the item of its event menu a right-aligned function on menu 1, then a left-aligned one on menu 2.</summary>
public class EventMenuSecondaryFunctions : MonoBehaviour
{
    void Awake()
    {
        var icon = new Texture2D(8, 8);
        GetComponent<EventGUI>().AddSecondaryFunction(0, 0, icon, icon, HorizontalAlign.Right, 1);
        GetComponent<EventGUI>().AddSecondaryFunction(0, 0, icon, icon, HorizontalAlign.Left, 2);
    }
}
