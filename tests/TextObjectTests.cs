/*
 * Tests the scene's 2D and 3D texts, the text manager, hints, the scene-wide 3D settings and the
 * text game, all running in a simulated player world. Most tests first call Scene(), then add
 * texts through Text2D or Text3D, then call Start(). Adding the texts before Start() lets the
 * manager collect them when it wakes. Start() loads three in-memory languages, sets Hungarian and
 * switches the texts on. Input comes from Input.touches, held for exactly one frame by Touch and
 * Tap, and private window and hint state is read by reflection.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The scene's 2D and 3D texts and the text manager: a project scene whose texts take their words from
/// the language's data (data.xml or the language's dbinit), follow a language switch, stand over their
/// objects on screen or at a screen edge, are selected, hidden and revealed by taps, switch to the second
/// language by their flag, show their hints, face the camera and fade with the distance; the scene-wide
/// 3D text settings; and the text game that asks for the hidden texts.
/// </summary>
public class TextObjectTests : PlayerWorld
{
    /// <summary>
    /// Hungarian data with three entries, picked by xmlChildIndex 0, 1 and 2. Entry 0 has a hint;
    /// entry 1 has a hint and the translation id "heart"; entry 2 has neither.
    /// </summary>
    const string Hungarian = "<texts><text text=\"Tüdő\" hint=\"A tüdő lélegzik\"/><text text=\"Szív\" hint=\"A szív ver\" translation_id=\"heart\"/><text text=\"Máj\"/></texts>";
    /// <summary>
    /// English data in the same entry order, so one xmlChildIndex names the same entry in each
    /// language. Only entry 1 has a hint here.
    /// </summary>
    const string English = "<texts><text text=\"Lung\"/><text text=\"Heart\" hint=\"The heart beats\"/><text text=\"Liver\"/></texts>";
    /// <summary>
    /// Arabic data with no hints. Tests use it to check the right-to-left conversion of entry 1.
    /// </summary>
    const string Arabic = "<texts><text text=\"رئة\"/><text text=\"قلب\"/><text text=\"كبد\"/></texts>";
    /// <summary>
    /// Service texts for the text game's window: its title, its restart button and five evaluation
    /// marks. The window's evaluationIndex chooses between the five marks.
    /// </summary>
    const string TextGameTexts = "{\"windows\":{\"textGame\":{\"title\":\"Játék\",\"restartButton\":\"Újra\",\"evaluation_1\":\"Gyenge\",\"evaluation_2\":\"Elégséges\",\"evaluation_3\":\"Közepes\",\"evaluation_4\":\"Jó\",\"evaluation_5\":\"Kiváló\"}}}";

    /// <summary>
    /// Set by Scene(), which every scene-based test calls first.
    /// </summary>
    ServiceScene scene;
    kCameraControl camera;

    /// <summary>
    /// Puts back the touch input and the skin that tests write, tears down the world, and then
    /// resets the service parts for the next test.
    /// </summary>
    public override void Dispose()
    {
        Input.touches = new Touch[0];
        kSkinManager.skin = new SkinStruct();
        base.Dispose();
        ServiceParts.Reset();
    }

    /// <summary>A project scene with one camera looking at the origin from 10 units.</summary>
    void Scene()
    {
        scene = new ServiceScene();
        GameObject target = scene.Object("Target", Vector3.zero);
        // The camera sits on the negative z axis, 10 units from the origin, and targets the Target
        // object. Tests move its transform directly to change the view.
        camera = scene.Camera<kCameraControl>("Camera", new Vector3(0f, 0f, -10f), target.transform);
        // The scene's camera hit-tests the screen texts with its GUI layer.
        camera.gameObject.AddComponent<GUILayer>();
    }

    /// <summary>A 2D text of the scene showing the given entry of the data file.</summary>
    kText2D Text2D(string name, Vector3 position, int xmlChildIndex)
    {
        GameObject go = scene.Object(name, position);
        // The text manager collects the texts that are in the scene when it wakes.
        scene.WakeBeforeService(go);
        // The index picks the entry of the active language's data XML, counting from 0.
        kText2D text = go.AddComponent<kText2D>();
        text.xmlChildIndex = xmlChildIndex;
        return text;
    }

    /// <summary>A 3D text of the scene, its renderer with its font's material as the scene holds it.</summary>
    kText3D Text3D(string name, Vector3 position, int xmlChildIndex)
    {
        GameObject go = scene.Object(name, position);
        scene.WakeBeforeService(go);
        kText3D text = go.AddComponent<kText3D>();
        text.xmlChildIndex = xmlChildIndex;
        // A fixed font size and character size. The facing test compares characterSize before and
        // after a camera move, not absolute values.
        go.GetComponent<TextMesh>().fontSize = 40;
        go.GetComponent<TextMesh>().characterSize = 0.1f;
        // A material with no shader, named as a scene's font material would be.
        go.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "Font Material" };
        return text;
    }

    /// <summary>
    /// Builds one internal language entry from strings. By default the dbinit is an empty object
    /// and the service holds the text game texts, so only Hungarian's dbinit and service vary
    /// between tests.
    /// </summary>
    static InternalFileLanguageStruct Language(string id, string xml, string dbinit = "{}", string service = TextGameTexts) => new InternalFileLanguageStruct
    {
        id = id,
        service = new TextAsset(service),
        dbinit = new TextAsset(dbinit),
        dataXML = new TextAsset(xml),
    };

    /// <summary>
    /// Starts the scene, loads the project's Hungarian, English and Arabic files as the language data does and
    /// sets Hungarian, which loads the texts; once the texts' starting fade-outs are over, texts are
    /// switched on as the scene's start does.
    /// </summary>
    void Start(string hungarianDbinit = "{}", string hungarianService = TextGameTexts)
    {
        scene.Start();
        // Internal access mode makes the data source read the languages from internalFiles.
        k.dataSource.accessMode = DataAccessMode.Internal;
        // Only Hungarian takes the per-test dbinit and service. English and Arabic always use the
        // defaults.
        k.dataSource.internalFiles.languages = new[] { Language("HU", Hungarian, hungarianDbinit, hungarianService), Language("EN", English), Language("AR", Arabic) };
        // Arabic is the only right-to-left language here and the only one with arNum set.
        k.data.ParseService("{\"supportedLanguages\":{"
            + "\"hu\":{\"caption\":\"Magyar\",\"captionHu\":\"Magyar\",\"latin\":true,\"arNum\":false,\"order\":0,\"textDir\":\"ltr\"},"
            + "\"en\":{\"caption\":\"English\",\"captionHu\":\"Angol\",\"latin\":true,\"arNum\":false,\"order\":1,\"textDir\":\"ltr\"},"
            + "\"ar\":{\"caption\":\"Arab\",\"captionHu\":\"Arab\",\"latin\":false,\"arNum\":true,\"order\":2,\"textDir\":\"rtl\"}}}");
        // The supported languages are set up before the dbinit names the project's language list
        // and its default, hu.
        k.data.SetupSupportedLanguages();
        k.data.ParseDbinit("{\"settings\":{\"languages\":[\"hu\",\"en\",\"ar\"],\"language\":\"hu\"}}");
        k.data.SetupDefaultLanguage();
        k.languageData.Initialize();
        // Language data initializes over frames. The test fails if it is not ready within 10
        // frames.
        Assert.True(FramesUntil(() => k.languageData.IsInitialized(), 10));
        k.data.SetLanguage("hu");
        Frames(15);
        // Turns the texts on with SenderType.Anything after the 15-frame wait.
        k.control.SetTexts(true, SenderType.Anything);
        Frames(15);
    }

    /// <summary>
    /// Converts a world point to screen pixels and drops the depth, to give a touch position.
    /// </summary>
    static Vector2 OnScreen(Camera view, Vector3 world)
    {
        Vector3 p = view.WorldToScreenPoint(world);
        return new Vector2(p.x, p.y);
    }

    /// <summary>
    /// Holds a single touch for one frame, then empties the array so the next frame sees no touch.
    /// Each call advances exactly one frame.
    /// </summary>
    static void Touch(TouchPhase phase, Vector2 at)
    {
        Input.touches = new[] { new Touch { phase = phase, position = at } };
        Frames(1);
        Input.touches = new Touch[0];
    }

    /// <summary>A tap, and the wait after it that tells it from a double tap.</summary>
    static void Tap(Vector2 at)
    {
        Touch(TouchPhase.Began, at);
        Touch(TouchPhase.Ended, at);
        // 25 frames pass before the next input, so a following Tap counts as a new single tap.
        Frames(25);
    }

    [Fact]
    public void SceneTextsShowTheirLanguagesDataAndFollowALanguageSwitch()
    {
        Scene();
        kText2D heart = Text2D("Heart", new Vector3(1f, 0f, 0f), 1);
        kText3D lung = Text3D("Lung", new Vector3(-1f, 1f, 0f), 0);
        // This 3D text reads its words from the dbinit's texts.organs.lung instead of the data
        // XML.
        lung.dataType = DataType.Json;
        lung.jsonDataGroupId = "organs";
        lung.jsonDataId = "lung";
        kText2D title = Text2D("Title", new Vector3(0f, 2f, 0f), 2);
        // With loading from the data file turned off, the title keeps its own text through
        // language switches.
        title.loadFromDataFile = false;
        title.text = "Az ember";
        // The C# literal "\\\\n" becomes "\\n" in the JSON, which parses to a backslash and an n.
        // The assertions below expect a real newline in the text, so the text component turns that
        // pair into a line break.
        Start("{\"texts\":{\"organs\":{\"lung\":{\"text\":\"Tüdő\\\\nbal\",\"hint\":\"A tüdő\"}}}}");

        Assert.Equal("Szív", heart.GetText());
        Assert.Equal("Szív", heart.GetGUITextComponent().text);
        Assert.Equal("A szív ver", heart.GetHint());
        // The translation id comes from entry 1's translation_id attribute.
        Assert.Equal("heart", heart.GetTranslationId());
        Assert.Equal("Tüdő\nbal", lung.GetText());
        Assert.Equal("Tüdő\nbal", lung.GetTextMesh().text);
        Assert.True(lung.HasHint());
        Assert.Equal("Az ember", title.GetText());

        k.data.SetLanguage("en");
        // The switch completes over frames, so the test waits until kData.language reports en.
        Assert.True(FramesUntil(() => kData.language.id == "en", 10));

        Assert.Equal("Heart", heart.GetGUITextComponent().text);
        Assert.Equal("The heart beats", heart.GetHint());
        // The English dbinit has no texts: the 3D text shows the placeholder of a missing text.
        Assert.Equal("...", lung.GetText());
        Assert.Equal("Az ember", title.GetGUITextComponent().text);

        // A right-to-left language's text is shown converted.
        k.data.SetLanguage("ar");
        Assert.True(FramesUntil(() => kData.language.id == "ar", 10));
        // Expects Arabic entry 1 with its characters in reverse order.
        Assert.Equal("بلق", heart.GetGUITextComponent().text);
    }

    [Fact]
    public void SwitchToALanguageWhoseDataFailsSwitchesToNoOther()
    {
        Scene();
        kText2D heart = Text2D("Heart", new Vector3(1f, 0f, 0f), 1);
        // The Hungarian dbinit is broken: Hungarian loads, but it is not there to switch to.
        Start("{\"texts\":");

        // Asking for Hungarian neither loads nor switches to English.
        Assert.NotEqual("en", kData.language.id);
        Assert.NotEqual("Heart", heart.GetGUITextComponent().text);
        Assert.False(k.data.IsLanguageAvailable("en"));
    }

    [Fact]
    public void Text2DStandsOverItsObjectAndATapSelectsItAndASecondTapClearsIt()
    {
        Scene();
        kText2D heart = Text2D("Heart", new Vector3(1f, -1f, 0f), 1);
        Start();
        Camera view = camera.GetComponent<Camera>();
        GUIText shown = heart.GetGUITextComponent();
        Assert.True(shown.isActiveAndEnabled);
        // GUIText positions are viewport coordinates from 0 to 1. They are compared with the
        // object's viewport point to 4 decimals.
        Vector3 expected = view.WorldToViewportPoint(heart.transform.position);
        Assert.Equal(expected.x, shown.transform.position.x, 4);
        Assert.Equal(expected.y, shown.transform.position.y, 4);
        // Its background frames the text, 15 pixels wider on either side.
        Frames(3);
        Assert.Equal(shown.GetScreenRect().width + 30f, heart.GetGUIBackgroundComponent().GetScreenRect().width, 2);

        // The camera turns: the text moves with its object on the screen.
        camera.transform.position = new Vector3(3f, 0f, -10f);
        Frames(1);
        Assert.Equal(view.WorldToViewportPoint(heart.transform.position).x, shown.transform.position.x, 4);

        // A touch that moves away is a drag, not a tap.
        Vector2 at = OnScreen(view, heart.transform.position);
        Touch(TouchPhase.Began, at);
        Touch(TouchPhase.Moved, at + new Vector2(30f, 0f));
        Touch(TouchPhase.Ended, at + new Vector2(30f, 0f));
        Frames(25);
        Assert.Null(k.textManager.GetSelectedText2D());

        // The first tap selects the text in Normal state and shows its selection component.
        Tap(at);
        Assert.Same(heart, k.textManager.GetSelectedText2D());
        Assert.Equal(TextSelectedState.Normal, heart.GetSelectedState());
        Assert.True(heart.GetGUISelectionComponent().isActiveAndEnabled);

        // A second tap in the same place clears the selection and removes the selection component.
        Tap(at);
        Assert.Null(k.textManager.GetSelectedText2D());
        Assert.Equal(TextSelectedState.None, heart.GetSelectedState());
        Assert.Null(heart.GetGUISelectionComponent());
    }

    [Fact]
    public void Text3DFacesTheCameraKeepsItsScreenSizeAndATapOnItsHintShowsTheHintForItsUptime()
    {
        Scene();
        kText3D lung = Text3D("Lung", Vector3.zero, 0);
        // With facing set, the text turns toward the camera every frame, and the hint shows for
        // 0.5 seconds.
        lung.facing = true;
        lung.hintUptime = 0.5f;
        Start();
        // The hint is drawn with the skin's hint style; the skin (art) is a blank one here.
        kSkinManager.skin.skinLTR = (GUISkin)ScriptableObject.CreateInstance(typeof(GUISkin));
        Camera view = camera.GetComponent<Camera>();
        // The camera is placed off-axis and looks at the text. A facing text then points the same
        // way as the camera, within 2 decimals.
        camera.transform.position = new Vector3(-6f, 0f, -8f);
        camera.transform.LookAt(Vector3.zero);
        Frames(1);
        Assert.Equal(0f, Vector3.Angle(camera.transform.forward, lung.transform.forward), 2);
        // The camera's distance goes from 10, at (-6,0,-8), to 20, at (-12,0,-16). So
        // characterSize doubles, which keeps the text's size on screen.
        float near = lung.GetTextMesh().characterSize;
        camera.transform.position = new Vector3(-12f, 0f, -16f);
        Frames(1);
        Assert.Equal(2f, lung.GetTextMesh().characterSize / near, 3);

        // The hint icon is active because entry 0 has a hint.
        GameObject hintIcon = lung.GetHintObject();
        Assert.True(hintIcon.activeSelf);
        Tap(OnScreen(view, hintIcon.transform.position));

        Assert.True(k.textHint.enabled);
        // The shared hint window shows the tapped text's raw hint.
        Assert.Same(lung, k.textHint.GetHint().parent);
        Assert.Equal("A tüdő lélegzik", k.textHint.GetHint().rawText);
        // Half a second after it has faded in, it fades out.
        Frames(20);
        Assert.True(k.textHint.enabled);
        // Allows up to 60 frames for the 0.5-second uptime and the fade-out.
        Assert.True(FramesUntil(() => !k.textHint.enabled, 60));
    }

    [Fact]
    public void HintShownAboveATextAtTheScreensBottomStaysThereWhileItFadesOut()
    {
        Scene();
        // Too near the screen's bottom for its hint to go below it.
        kText2D lung = Text2D("Lung", new Vector3(0f, -5.3f, 0f), 0);
        lung.hintUptime = 0.3f;
        Start();
        kSkinManager.skin.skinLTR = (GUISkin)ScriptableObject.CreateInstance(typeof(GUISkin));
        // Clicks the hint region directly through the text manager, without touches.
        k.textManager.DoText2DClick(new TextClickStruct { text2D = lung, region = TextRegion.Hint });
        // Reads private fields: viewRect is declared on kTextHint and fadingState on kHint. Both
        // are read from the same k.textHint instance.
        FieldInfo box = typeof(kTextHint).GetField("viewRect", BindingFlags.Instance | BindingFlags.NonPublic);
        FieldInfo fading = typeof(kHint).GetField("fadingState", BindingFlags.Instance | BindingFlags.NonPublic);
        Frames(5);
        // Records where the hint box is placed once it has been shown for 5 frames.
        var shown = (Rect)box.GetValue(k.textHint);

        // Once fading out has begun, one more frame passes. The hint is still on and its box has
        // not moved.
        Assert.True(FramesUntil(() => (GUIFadingState)fading.GetValue(k.textHint) == GUIFadingState.FadingOut, 60));
        Frames(1);
        Assert.True(k.textHint.enabled);
        Assert.Equal(shown, (Rect)box.GetValue(k.textHint));
    }

    [Fact]
    public void HintClickOnATextWithItsOwnHintWindowShowsTheHintThere()
    {
        Scene();
        kText2D lung = Text2D("Lung", new Vector3(-2f, 1f, 0f), 0);
        lung.hintUptime = 3f;
        GameObject window = scene.Object("Lung Hint", Vector3.zero);
        // A kHint on another object serves as this text's own hint window.
        lung.customHint = window.AddComponent<kHint>();
        Start();
        kSkinManager.skin.skinLTR = (GUISkin)ScriptableObject.CreateInstance(typeof(GUISkin));

        k.textManager.DoText2DClick(new TextClickStruct { text2D = lung, region = TextRegion.Hint });

        // The text's own window shows the hint and the shared window stays off. The text's uptime
        // of 3 is passed on with the hint.
        Assert.True(lung.customHint.enabled);
        Assert.False(k.textHint.enabled);
        Assert.Equal("A tüdő lélegzik", lung.customHint.GetHint().rawText);
        Assert.Equal(3f, lung.customHint.GetHint().uptime);
    }

    /// <summary>
    /// side is -1 for left, 0 for center and 1 for right; edge is -1 for top, 0 for center and 1
    /// for bottom. With no alignment, a left-to-right text takes the top left and a right-to-left
    /// text takes the top right.
    /// </summary>
    [Theory]
    [InlineData(HorizontalAlign.Left, VerticalAlign.Top, false, -1, -1)]
    [InlineData(HorizontalAlign.Center, VerticalAlign.Center, false, 0, 0)]
    [InlineData(HorizontalAlign.Right, VerticalAlign.Bottom, false, 1, 1)]
    [InlineData(HorizontalAlign.None, VerticalAlign.None, false, -1, -1)]
    [InlineData(HorizontalAlign.None, VerticalAlign.None, true, 1, -1)]
    public void FixedText2DSitsAtTheScreenEdgesItsAlignmentNamesWhereverTheCameraLooks(HorizontalAlign horizontal, VerticalAlign vertical, bool rightToLeft, int side, int edge)
    {
        Scene();
        kText2D title = Text2D("Title", new Vector3(5f, 5f, 0f), 2);
        title.isFixed = true;
        title.fixedHorzAlign = horizontal;
        title.fixedVertAlign = vertical;
        // The offset is 10 pixels from the side edge and 20 from the top or bottom edge.
        title.fixedOffset = new Vector2(10f, 20f);
        Start();
        // Right-to-left is forced after Start, so it only affects the layout frames that follow.
        k.data.forceRightToLeft = rightToLeft;
        // The camera is moved to show that the fixed text's place does not depend on the view.
        camera.transform.position = new Vector3(4f, 2f, -10f);
        Frames(2);

        Rect box = title.GetGUIBackgroundComponent().GetScreenRect();
        float width = Screen.width, height = Screen.height;
        // Left expects box.xMin = 10, center expects box.center.x = width/2, and right expects
        // box.xMax = width - 10.
        Assert.Equal(side < 0 ? 10f : side == 0 ? width / 2f : width - 10f, side < 0 ? box.xMin : side == 0 ? box.center.x : box.xMax, 2);
        // Vertically the box is drawn two pixels lower than its place (screen y grows upwards here).
        Assert.Equal((edge < 0 ? height - 20f : edge == 0 ? height / 2f : 20f) - 2f, edge < 0 ? box.yMax : edge == 0 ? box.center.y : box.yMin, 2);
    }

    [Fact]
    public void FlagSwitchesATextToTheSecondLanguageAndBack()
    {
        Scene();
        kText2D heart = Text2D("Heart", new Vector3(1f, -1f, 0f), 1);
        kText3D lung = Text3D("Lung", new Vector3(-2f, 1f, 0f), 0);
        Start();
        // With no secondary language yet, texts are not translatable and the 3D flag is hidden.
        Assert.False(heart.IsTranslatable());
        Assert.False(lung.GetFlagObject().activeSelf);
        k.data.SetSecondaryLanguage("en");
        Assert.True(FramesUntil(() => kData.secondaryLanguage.id == "en", 10));
        // The flags appear one frame after the secondary language is set.
        Frames(1);
        Assert.True(heart.GetGUIFlagComponent().isActiveAndEnabled);
        Assert.True(lung.GetFlagObject().activeSelf);

        // Each click on the flag region toggles the text's language. The first shows English entry
        // 1 with its English hint; the second goes back to Hungarian.
        var flag = new TextClickStruct { text2D = heart, region = TextRegion.Flag };
        k.textManager.DoText2DClick(flag);
        Assert.Equal("Heart", heart.GetText());
        Assert.Equal("The heart beats", heart.GetHint());
        Assert.Equal(TextLanguageMode.Secondary, heart.GetLanguageMode());
        k.textManager.DoText2DClick(flag);
        Assert.Equal("Szív", heart.GetText());

        // The 3D text's flag is a scene object, so it is tapped at its screen point.
        Tap(OnScreen(camera.GetComponent<Camera>(), lung.GetFlagObject().transform.position));
        Assert.Equal("Lung", lung.GetText());
        Assert.Equal(TextLanguageMode.Secondary, lung.GetLanguageMode());
    }

    [Fact]
    public void ExtraHiddenModeHidesTheTextsAndADoubleTapRevealsAndSelectsOne()
    {
        Scene();
        kText2D heart = Text2D("Heart", new Vector3(1f, -1f, 0f), 1);
        kText3D lung = Text3D("Lung", new Vector3(-2f, 1f, 0f), 0);
        Start();
        // Extra-hidden mode hides the words but keeps the backgrounds, so the places of the hidden
        // texts still show.
        k.textManager.SetTextMode(TextMode.ExtraHidden);
        Frames(1);
        Assert.False(heart.GetGUITextComponent().enabled);
        Assert.True(heart.GetGUIBackgroundComponent().enabled);
        Assert.False(lung.GetComponent<Renderer>().enabled);
        Assert.True(lung.IsBackgroundVisible());

        Vector2 at = OnScreen(camera.GetComponent<Camera>(), heart.transform.position);
        // The two taps come with no wait between them, so they count as a double tap. Only the
        // tapped text is revealed and selected; the 3D text stays hidden.
        Touch(TouchPhase.Began, at);
        Touch(TouchPhase.Ended, at);
        Touch(TouchPhase.Began, at);
        Touch(TouchPhase.Ended, at);

        Assert.Equal(TextHiddenState.Visible, heart.GetHiddenState());
        Assert.True(heart.GetGUITextComponent().enabled);
        Assert.Same(heart, k.textManager.GetSelectedText2D());
        Assert.Equal(TextHiddenState.Hidden, lung.GetHiddenState());

        // Returning to the common mode shows the 3D text again and clears the selection.
        k.textManager.SetTextMode(TextMode.Common);
        Frames(1);
        Assert.True(lung.GetComponent<Renderer>().enabled);
        Assert.Null(k.textManager.GetSelectedText2D());
    }

    /// <summary>
    /// inner = 10 and outer = 50. At 5 (nearer than inner) alpha is 0, at 11 and at 40 it is 0.5,
    /// and at 60 (beyond outer) it is 0.
    /// </summary>
    [Theory]
    [InlineData(5f, 0f)]
    [InlineData(11f, 0.5f)]
    [InlineData(40f, 0.5f)]
    [InlineData(60f, 0f)]
    public void Text3DFadesInPastItsInnerDistanceAndOutBeforeItsOuterDistance(float distance, float alpha)
    {
        Scene();
        kText3D lung = Text3D("Lung", Vector3.zero, 0);
        lung.fadeDistance = new FadeDistanceStruct { inner = 10f, outer = 50f };
        Start();
        // The camera stays on the z axis, so its distance from the text at the origin is exactly
        // the given value.
        camera.transform.position = new Vector3(0f, 0f, -distance);
        Frames(2);

        Assert.Equal(alpha, lung.GetComponent<Renderer>().material.color.a, 3);
        // A faded text cannot be clicked.
        Assert.Equal(alpha > 0f, lung.GetComponent<Collider>().enabled);
    }

    /// <summary>
    /// The five cases are: group and id; a group holding an array, read by index; an id at the top
    /// level; a top-level array, read by index; and an id missing from its group, which gives the
    /// "..." placeholder.
    /// </summary>
    [Theory]
    [InlineData("{\"g\":{\"a\":{\"text\":\"A\"}}}", "g", "a", 1, "A")]
    [InlineData("{\"g\":[{\"text\":\"A\"},{\"text\":\"B\"}]}", "g", "", 1, "B")]
    [InlineData("{\"a\":{\"text\":\"A\"}}", "", "a", 1, "A")]
    [InlineData("[{\"text\":\"A\"},{\"text\":\"B\"}]", "", "", 1, "B")]
    [InlineData("{\"g\":{\"a\":{\"text\":\"A\"}}}", "g", "b", 0, "...")]
    public void DbinitTextIsFoundByGroupAndIdOrIndexElseByIdElseByIndex(string texts, string group, string id, int index, string expected)
    {
        // This test needs no scene: only the temporary part and the text manager are added.
        var parts = new ServiceParts();
        parts.Add<kTemporary>().Create();
        kTextManager manager = parts.Add<kTextManager>();

        // Each case's texts are wrapped under a "texts" key, as a dbinit holds them.
        TextData found = manager.GetTextData(LitJson.JsonMapper.ToObject("{\"texts\":" + texts + "}"), group, id, index);

        Assert.Equal(expected, found.text);
    }

    [Fact]
    public void SceneWideText3DSettingsOverrideTheTextsBelowThemExceptThoseThatIgnoreThem()
    {
        // The root stays inactive while the texts are added. The global settings then take effect
        // when the root is activated below.
        var root = new GameObject("Labels");
        root.SetActive(false);
        kText3DGlobalSettings settings = root.AddComponent<kText3DGlobalSettings>();
        settings.fontSize = new Text3DSettingFontSize { overrideProperty = true, fontSize = 30 };
        settings.hintUptime = new Text3DSettingHintUptime { overrideProperty = true, hintUptime = 4f };
        settings.facing = new Text3DSettingFacing { overrideProperty = true, facing = true };
        // Shadow colour is not overridden, so the text keeps black and not red.
        settings.shadowColor = new Text3DSettingShadowColor { overrideProperty = false, shadowColor = Color.red };
        settings.visible = new Text3DSettingVisible { overrideProperty = true, visible = false };
        kText3D[] texts = new kText3D[2];
        for (int i = 0; i < 2; i++)
        {
            var child = new GameObject("Text " + i);
            child.transform.SetParent(root.transform);
            texts[i] = child.AddComponent<kText3D>();
            child.GetComponent<TextMesh>().fontSize = 20;
        }
        // The second text ignores the settings. It keeps font size 20, hint uptime 0 and facing
        // off, but it is still made invisible, as is the first.
        texts[1].ignoreGlobalSettings = true;

        root.SetActive(true);

        Assert.Equal(30, texts[0].GetTextMesh().fontSize);
        Assert.Equal(4f, texts[0].hintUptime);
        Assert.True(texts[0].facing);
        Assert.Equal(Color.black, texts[0].shadowColor);
        Assert.Equal(20, texts[1].GetTextMesh().fontSize);
        Assert.Equal(0f, texts[1].hintUptime);
        Assert.False(texts[1].facing);
        Assert.False(texts[0].visible);
        Assert.False(texts[1].visible);
    }

    [Fact]
    public void TextGameHidesTheTextsAndScoresEachTextMatchedWithItsButton()
    {
        Scene();
        kText2D lung = Text2D("Lung", new Vector3(-2f, 1f, 0f), 0);
        kText2D heart = Text2D("Heart", new Vector3(1f, -1f, 0f), 1);
        kText2D liver = Text2D("Liver", new Vector3(2f, 0f, 0f), 2);
        // Excluded from the game only, so the game has two items and two buttons.
        liver.excludedFrom = TextModeExclusion.GameOnly;
        Start();
        // The windows are set up as the service's start does.
        k.windowManager.Initialize();

        // Game mode hides the playing texts and starts the game.
        k.textManager.SetTextMode(TextMode.Game);
        Frames(2);
        Assert.True(k.textGame.isPlaying);
        Assert.Equal(2, k.textGameWindow.GetButtonsCount());
        Assert.Equal(TextHiddenState.Hidden, lung.GetHiddenState());
        Assert.Equal(TextHiddenState.Hidden, heart.GetHiddenState());
        Assert.DoesNotContain(k.textGame.GetAvailableItems(), item => item.textComponent == liver);

        // The answer buttons are clicked in the game's window, the texts as the screen passes their clicks on.
        TextGameItem heartItem = System.Array.Find(k.textGame.GetAvailableItems(), item => item.textComponent == heart);
        TextGameItem lungItem = System.Array.Find(k.textGame.GetAvailableItems(), item => item.textComponent == lung);
        // A press on the middle of the heart's button as the window draws it (in its content area).
        var buttons = (TextGameButton[])typeof(kTextGameWindow).GetField("buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(k.textGameWindow);
        TextGameButton heartButton = System.Array.Find(buttons, button => button.textGameItem == heartItem);
        var content = (Rect)typeof(kWindow).GetField("contentRect", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(k.textGameWindow);
        // Adds up the window's position, the content area's offset and the button's center to get
        // GUI coordinates, which count y from the top.
        Vector2 at = k.textGameWindow.GetWindowRect().position + content.position + heartButton.rect.center;
        // Input.mousePosition counts y from the bottom, so y is flipped against the GUI event's
        // position.
        Input.mousePosition = new Vector3(at.x, Screen.height - at.y, 0f);
        Event.current = new Event { type = EventType.MouseDown, mousePosition = at };
        // Running OnGUI with the MouseDown event selects the heart's button.
        k.textGameWindow.OnGUI();
        Assert.Same(heartButton, k.textGameWindow.GetSelectedButton());
        // Clicking a text that does not match the selected button marks it Wrong.
        k.textManager.DoText2DClick(new TextClickStruct { text2D = lung, region = TextRegion.Text });
        Assert.Equal(TextSelectedState.Wrong, lung.GetSelectedState());
        // The matching text is revealed and its button is removed, leaving one.
        k.textManager.DoText2DClick(new TextClickStruct { text2D = heart, region = TextRegion.Text });
        Assert.Equal(TextHiddenState.Visible, heart.GetHiddenState());
        Assert.Equal(1, k.textGameWindow.GetButtonsCount());

        // Selects the lung's button directly. Matching the last text ends the game and removes
        // every button.
        k.textGameWindow.DoButtonClick(lungItem);
        k.textManager.DoText2DClick(new TextClickStruct { text2D = lung, region = TextRegion.Text });

        Assert.False(k.textGame.isPlaying);
        Assert.Equal(0, k.textGameWindow.GetButtonsCount());
        Assert.Equal(TextHiddenState.Visible, lung.GetHiddenState());
        // Two texts found with one mistake: 67 percent, the middle of the five marks.
        Assert.Equal(2, typeof(kTextGameWindow).GetField("evaluationIndex", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(k.textGameWindow));
    }

    [Fact]
    public void TextGameWithoutItsWindowTextsInTheLanguageEndsWithTheEvaluation()
    {
        Scene();
        kText2D lung = Text2D("Lung", new Vector3(-2f, 1f, 0f), 0);
        // The language's service has no texts for the text game's window: it falls back to "...".
        Start(hungarianService: "{}");
        k.windowManager.Initialize();
        k.textManager.SetTextMode(TextMode.Game);
        Frames(2);

        // Picks the only item's button and clicks its text, which ends the game.
        k.textGameWindow.DoButtonClick(k.textGame.GetAvailableItems()[0]);
        k.textManager.DoText2DClick(new TextClickStruct { text2D = lung, region = TextRegion.Text });

        Assert.False(k.textGame.isPlaying);
        Assert.Equal(TextHiddenState.Visible, lung.GetHiddenState());
    }
}
