/*
 * Tests language loading and switching, the popup menu's language and text mode lists,
 * right-to-left conversion and the choice of start language. Languages() sets up a set of service
 * parts fed from in-memory language files. StartWithDefaultLanguage() then runs the service's
 * startup steps in the order the service runs them. Two tests instead start a whole RunningProject
 * and click through its GUI hierarchy with ClickAt. Other tests call kConverter.TextToRTL or
 * kData.SetupDefaultLanguage directly.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// Texts and languages: the service's languages load from the project's language files, switching the
/// language tells the service, which turns the texts of the new language right to left where it is
/// written so; a language picked in the popup menu's language list, and a text mode in its text mode list;
/// the right-to-left conversion itself; and the choice of the start language.
/// </summary>
public class TextTests : PlayerWorld
{
    public override void Dispose()
    {
        // Clears the skin that tests replace, tears down the world and resets the service parts.
        kSkinManager.skin = new SkinStruct();
        base.Dispose();
        ServiceParts.Reset();
    }

    /// <summary>
    /// A Languages item in the popup menu, with Hungarian left-to-right and Arabic right-to-left
    /// with its own digits. It must start with "{", because one test cuts off that brace to put
    /// another key in front.
    /// </summary>
    const string Service = "{\"popupMenu\":{\"Languages\":{\"type\":\"common\",\"order\":0,\"visible\":true}},\"supportedLanguages\":{"
        + "\"hu\":{\"caption\":\"Magyar\",\"captionHu\":\"Magyar\",\"latin\":true,\"arNum\":false,\"order\":0,\"textDir\":\"ltr\"},"
        + "\"ar\":{\"caption\":\"Arab\",\"captionHu\":\"Arab\",\"latin\":false,\"arNum\":true,\"order\":1,\"textDir\":\"rtl\"}}}";

    /// <summary>
    /// Each language has only its quit window's title, an empty dbinit and a data XML with a single
    /// entry.
    /// </summary>
    static InternalFileLanguageStruct Language(string id, string quitTitle, string text) => new InternalFileLanguageStruct
    {
        id = id,
        service = new TextAsset("{\"windows\":{\"quitWindow\":{\"titleMessage\":\"" + quitTitle + "\"}}}"),
        dbinit = new TextAsset("{}"),
        dataXML = new TextAsset("<texts><text text=\"" + text + "\"/></texts>"),
    };

    /// <summary>The service parts that load and switch languages, with the languages' own files built in.</summary>
    static ServiceParts Languages(params InternalFileLanguageStruct[] files)
    {
        // The service's GUI hierarchy is not initialized here: its GUI draws through OnGUI, as the GUI prefab's manager lets it.
        Program.CreateFirstScene(TextWriter.Null).uiPrefab.GetComponentInChildren<GUIHierarchyManager>().usingOnGUI = true;
        var parts = new ServiceParts();
        parts.Add<kEvents>();
        kDataSource dataSource = parts.Add<kDataSource>();
        dataSource.accessMode = DataAccessMode.Internal;
        // The language files come from the caller, in the order they are given.
        dataSource.internalFiles.languages = files;
        parts.Add<kData>();
        parts.Add<GUITextDataManager>();
        parts.Add<kSkinManager>();
        parts.Add<kAudioListener>();
        parts.Add<kPopupMenu>();
        parts.Add<kSubmenu>();
        parts.Add<kSettingsPage>();
        parts.Add<kPageManager>();
        parts.Add<kControl>();
        // The bars and the screen only measure the drawn interface here.
        parts.Add<kScreen>().enabled = false;
        parts.Add<kToolBar>().enabled = false;
        parts.Add<kControlBar>().enabled = false;
        parts.Add<LanguageData>();
        return parts;
    }

    /// <summary>As the service's start does: the service and dbinit data, then the languages, then the default one.</summary>
    void StartWithDefaultLanguage()
    {
        // Service data comes first, then the dbinit with the language list and the default hu.
        // Language data and the popup menu each must finish initializing within 10 frames before
        // the default language is set.
        k.data.ParseService(Service);
        k.data.SetupSupportedLanguages();
        k.data.ParseDbinit("{\"settings\":{\"languages\":[\"hu\",\"ar\"],\"language\":\"hu\"}}");
        k.data.SetupDefaultLanguage();
        k.languageData.Initialize();
        Assert.True(FramesUntil(() => k.languageData.IsInitialized(), 10));
        k.popupMenu.Initialize();
        Assert.True(FramesUntil(() => k.popupMenu.IsInitialized(), 10));
        k.data.SetLanguage(kData.defaultLanguage);
        // Marks the scene as started after the default language is set.
        kGlobals.sceneStarted = true;
    }

    [Fact]
    public void SwitchingToArabicLoadsItAndTurnsTheTextsRightToLeft()
    {
        // Both data entries end with the digits 12, which show how digits are handled.
        ServiceParts parts = Languages(Language("HU", "Kilépés", "Szív 12"), Language("AR", "خروج", "قلب 12"));
        parts.Add<kWindowManager>().Initialize();
        kWindowDialogManager dialogs = parts.Add<kWindowDialogManager>();
        dialogs.Initialize();
        parts.Add<kTemporary>().Create();
        parts.Add<kTextHint>();
        parts.Add<kInfoPage>();
        parts.Add<kTextManager>();
        StartWithDefaultLanguage();
        // The quit window is opened before the switch, so the test sees its title change while it
        // is open.
        dialogs.ShowQuitWindowDialog();
        kWindow quit = dialogs.GetWindowDialog("quitWindow");
        Assert.Equal("Kilépés", quit.GetTitle());
        // With Hungarian active, the conversion reorders the word and the number but keeps Western
        // digits.
        Assert.Equal("12 بلق", kConverter.TextToRTL("قلب 12"));

        k.data.SetLanguage("ar");
        Assert.True(FramesUntil(() => kData.language.id == "ar", 10));

        Assert.True(k.data.IsRightToLeft());
        Assert.Equal("ar", kGlobals.languageId);
        // The open window's title is now the Arabic title, converted.
        Assert.Equal("جورخ", quit.GetTitle());
        // The stored entry stays in its raw form; conversion happens when it is shown.
        TextData text = k.textManager.GetTextData(kData.language.dataXML, 0, 0);
        Assert.Equal("قلب 12", text.text);
        // Arabic writes its own digits, and a text converted before the switch is converted again.
        Assert.Equal("١٢ بلق", kConverter.TextToRTL(text.text));
    }

    /// <summary>
    /// Clicking the label makes Arabic the primary language. Clicking the right icon makes it the
    /// secondary and keeps Hungarian as the primary.
    /// </summary>
    [Theory]
    [InlineData(SubmenuItemRegion.Label, "ar", "ar")]
    [InlineData(SubmenuItemRegion.IconRight, "hu", "ar")]
    public void LanguagePickedInThePopupMenuIsLoadedSetAndRemembered(SubmenuItemRegion region, string primary, string secondary)
    {
        Languages(Language("HU", "Kilépés", "Szív"), Language("AR", "خروج", "قلب"));
        StartWithDefaultLanguage();
        PopupMenuItemStruct menu = k.popupMenu.GetItem("Languages");
        SubmenuItemStruct arabic = k.submenu.GetItem(menu.id, "Languages_ar");
        // The saved choice is deleted first, so only this click can write it.
        PlayerPrefs.DeleteKey("user_selected_lang");

        k.events.DoSubmenuItemClick(menu, arabic, region);
        Assert.True(FramesUntil(() => kData.language.id == primary && kData.secondaryLanguage.id == secondary, 10));

        // Only a label click switches the list's marks from Hungarian to Arabic and saves "ar". An
        // icon click saves nothing, and the read returns the empty default.
        Assert.Equal(region == SubmenuItemRegion.Label, arabic.state);
        Assert.Equal(region == SubmenuItemRegion.Label, !k.submenu.GetItem(menu.id, "Languages_hu").state);
        Assert.Equal(region == SubmenuItemRegion.Label ? "ar" : "", PlayerPrefs.GetString("user_selected_lang"));
    }

    [Fact]
    public void AnAlternateTextSetOnALanguageInTheListGoesToItsAlternateLabel()
    {
        Languages(Language("HU", "Kilépés", "Szív"), Language("AR", "خروج", "قلب"));
        StartWithDefaultLanguage();
        string menu = k.popupMenu.GetItem("Languages").id;
        string text = k.submenu.GetItemText(menu, "Languages_ar");

        // The alternate text is stored apart and leaves the item's main text as it was.
        k.submenu.SetItemAltText(menu, "Languages_ar", "Arab");

        Assert.Equal("Arab", k.submenu.GetItemAltText(menu, "Languages_ar"));
        Assert.Equal(text, k.submenu.GetItemText(menu, "Languages_ar"));
    }

    [Fact]
    public void LanguagesAddedAfterTheSettingsGroupsAreBuiltGoIntoTheSettingsPagesLanguagesGroup()
    {
        Languages(Language("HU", "Kilépés", "Szív"), Language("AR", "خروج", "قلب"));
        // Puts a settingsGroups key in front of the service keys by replacing the service's
        // opening brace.
        k.data.ParseService("{\"settingsGroups\":{\"LanguagesGroup\":{\"order\":0,\"visible\":true}}," + Service.Substring(1));
        // The settings page is initialized before the languages are set up.
        k.settingsPage.Initialize();

        StartWithDefaultLanguage();

        SettingsGroupStruct group = kSettingsPage.groups.Single(g => g.id == "LanguagesGroup");
        // The language settings are added to the group in the service's language order, hu and
        // then ar.
        Assert.Equal(new[] { "Languages_hu", "Languages_ar" }, group.settings.Select(setting => setting.id));
    }

    [Fact]
    public void RightToLeftTheLanguageListOfAMenuAtTheLeftEdgeOpensRightBesideIt()
    {
        Languages(Language("HU", "Kilépés", "Szív"), Language("AR", "خروج", "قلب"));
        StartWithDefaultLanguage();
        k.data.SetLanguage("ar");
        Assert.True(FramesUntil(() => kData.language.id == "ar", 10));
        // The right-to-left skin gives the menu and its list their widths.
        kSkinManager.skin.skinRTL = (GUISkin)ScriptableObject.CreateInstance(typeof(GUISkin));
        kSkinManager.skin.skinRTL.customStyles = new[] { new GUIStyle { name = "Popup Menu Item", fixedWidth = 200, fixedHeight = 30 }, new GUIStyle { name = "Submenu Item", fixedWidth = 120, fixedHeight = 30 } };

        // The menu opens at the screen's left edge, and its list must open flush against the
        // menu's right side.
        k.popupMenu.Show(Vector2.zero);
        k.submenu.Show(k.popupMenu.GetItem("Languages"));

        Assert.Equal(k.popupMenu.GetRect().xMax, k.submenu.GetRect().xMin);
    }

    [Fact]
    public void ALanguagePickedWithTheMouseFromThePopupMenusListSwitchesTheScenesTexts()
    {
        // An English and Hungarian project with a 3D text from its data; its skin gives the language list its rows' heights.
        var project = new RunningProject();
        project.dataXML = "<texts><text text=\"Lung\"/></texts>";
        project.otherLanguages["hu"] = "<texts><text text=\"Tüdő\"/></texts>";
        // The skin's row heights are 30 for an item, with 5-pixel padding and 2-pixel separators.
        // The list's rows are placed from these.
        project.skinLTR = JsonNode.Parse("{\"name\":\"Skin LTR\",\"customStyles\":[{\"name\":\"Submenu\",\"padding\":{\"top\":5,\"bottom\":5}},{\"name\":\"Submenu Item\",\"fixedHeight\":30},{\"name\":\"Submenu Separator\",\"fixedHeight\":2}]}");
        project.objects.Add(JsonNode.Parse("{\"name\":\"Lung\",\"components\":[\"TextMesh\",\"MeshRenderer\",\"kText3D\"]}"));
        // The dbinit lists en then hu, so English is the start language and the text first shows
        // Lung.
        project.Start("{\"settings\":{\"languages\":[\"en\",\"hu\"],\"texts\":true,\"startButton\":\"start\"}}", serviceJson: "{\"popupMenu\":{\"Languages\":{\"type\":\"common\",\"order\":0,\"visible\":true}},\"supportedLanguages\":{"
            + "\"en\":{\"caption\":\"English\",\"captionHu\":\"angol\",\"latin\":true,\"arNum\":false,\"order\":0,\"textDir\":\"ltr\"},"
            + "\"hu\":{\"caption\":\"Magyar\",\"captionHu\":\"magyar\",\"latin\":true,\"arNum\":false,\"order\":1,\"textDir\":\"ltr\"}}}");
        kText3D lung = Object.FindObjectOfType<kText3D>();
        Assert.Equal("Lung", lung.GetText());

        // The side bar's menu button, the menu's Languages, then Hungarian in its list (its second row).
        var layout = Object.FindObjectOfType<GUIHierarchyLayoutDefault>();
        ClickAt(layout.sideBarRight.menuButton.GetRect().center);
        // 30 frames pass after each click before the next element is looked up.
        Frames(30);
        Rect languages = layout.popupMenu.items.Single(item => item.popupMenuTextItemData.popupMenuItemStruct.id == "Languages").GetRect();
        ClickAt(languages.center);
        Frames(30);
        GUIHierarchyPopupMenuItem hungarian = Object.FindObjectsOfType<GUIHierarchyPopupMenuItem>().Single(item => item.popupMenuTextSubMenuItemData?.submenuItemStruct.id == "Languages_hu");
        // The list opens beside the menu's Languages (on its left, the menu being at the screen's right edge).
        Assert.InRange(languages.xMin - hungarian.GetRect().xMax, 0f, 20f);
        Assert.True(hungarian.GetRect().yMin < languages.yMax && hungarian.GetRect().yMax > languages.yMin);
        ClickAt(hungarian.labelButton.GetRect().center);

        // Allows up to 60 frames for Hungarian to load and the text to change.
        Assert.True(FramesUntil(() => kData.language.id == "hu", 60));
        Assert.Equal("Tüdő", lung.GetText());
    }

    [Fact]
    public void TheExtraTextModePickedWithTheMouseFromThePopupMenusListHidesTheTexts()
    {
        // A project with a 3D text whose dbinit shows the texts and their modes; its skin gives the menu and the list their rows' heights.
        var project = new RunningProject();
        project.dataXML = "<texts><text text=\"Lung\"/></texts>";
        project.skinLTR = JsonNode.Parse("{\"name\":\"Skin LTR\",\"customStyles\":[{\"name\":\"Popup Menu\",\"padding\":{\"top\":5,\"bottom\":5}},{\"name\":\"Popup Menu Item\",\"fixedHeight\":30},{\"name\":\"Popup Menu Separator\",\"fixedHeight\":2},"
            + "{\"name\":\"Submenu\",\"padding\":{\"top\":5,\"bottom\":5}},{\"name\":\"Submenu Item\",\"fixedHeight\":30},{\"name\":\"Submenu Separator\",\"fixedHeight\":2}]}");
        project.objects.Add(JsonNode.Parse("{\"name\":\"Lung\",\"components\":[\"TextMesh\",\"MeshRenderer\",\"kText3D\"]}"));
        // The dbinit turns on both the texts control and the text modes control. The extra item is
        // a double-icon row.
        project.Start("{\"settings\":{\"texts\":true,\"startButton\":\"start\"},\"controls\":{\"texts\":true,\"textModes\":true}}", serviceJson: "{\"popupMenu\":{\"TextMode\":{\"type\":\"common\",\"order\":0,\"visible\":true,\"submenu\":{"
            + "\"TextModeCommon\":{\"type\":\"common\",\"order\":0,\"visible\":true},\"TextModeExtra\":{\"type\":\"doubleicon\",\"order\":1,\"visible\":true}}}}}");
        kText3D lung = Object.FindObjectOfType<kText3D>();
        Assert.True(lung.GetComponent<Renderer>().enabled);

        // The side bar's menu button, the menu's Text mode, then the left icon of its list's bottom row (extra, hidden).
        var layout = Object.FindObjectOfType<GUIHierarchyLayoutDefault>();
        ClickAt(layout.sideBarRight.menuButton.GetRect().center);
        Frames(30);
        ClickAt(layout.popupMenu.items.Single(item => item.popupMenuTextItemData.popupMenuItemStruct.id == "TextMode").GetRect().center);
        Frames(30);
        GUIHierarchyPopupMenuItem extra = Object.FindObjectsOfType<GUIHierarchyPopupMenuItem>().Single(item => item.popupMenuTextSubMenuItemData?.submenuItemStruct.id == "TextModeExtra");
        // The left icon of the extra row picks the extra-hidden mode.
        ClickAt(extra.iconLeftButton.GetRect().center);

        Assert.True(FramesUntil(() => kGlobals.textMode == TextMode.ExtraHidden, 10));
        // The renderer is turned off one frame after the mode changes.
        Frames(1);
        Assert.False(lung.GetComponent<Renderer>().enabled);
    }

    [Theory]
    [InlineData("אב (cd)", false, "(cd) בא")]
    [InlineData("שלום 123 עולם", false, "םלוע 123 םולש")]
    [InlineData("א hello world ב", false, "ב hello world א")]
    [InlineData("<b>אב</b> cd", true, "cd <b>בא</b>")]
    [InlineData("אב\nגד", false, "בא\nדג")]
    public void RightToLeftTextIsReversedAroundItsLeftToRightRuns(string text, bool richText, string shown)
    {
        // Sets the active language to he before each conversion.
        kData.language = new LanguageStruct { id = "he" };
        // The cases show Hebrew letters reversed in place while these keep their order: a
        // parenthesized Latin run, a number, a Latin phrase and, with rich text on, a bold tag.
        // Each line of a two-line text is converted on its own.
        Assert.Equal(shown, kConverter.TextToRTL(text, false, true, richText));
    }

    /// <summary>
    /// In the first case the set language, it, is not listed, so its fallbacks es, fr and de are
    /// tried in order and fr is the first listed one. With no fallbacks the cases pick en, then hu,
    /// then the first listed language. allowedLanguages ["fr"] rejects de, and "all" lets the
    /// upper-case FR match fr.
    /// </summary>
    [Theory]
    [InlineData("\"languages\":[\"hu\",\"de\",\"fr\"],\"language\":\"it\"", "{\"fallbackLanguages\":{\"it\":[\"es\",\"fr\",\"de\"]}}", "fr")]
    [InlineData("\"languages\":[\"de\",\"en\",\"hu\"],\"language\":\"it\"", "{}", "en")]
    [InlineData("\"languages\":[\"de\",\"hu\"],\"language\":\"it\"", "{}", "hu")]
    [InlineData("\"languages\":[\"de\",\"fr\"],\"language\":\"it\"", "{}", "de")]
    [InlineData("\"languages\":[\"de\",\"fr\"],\"language\":\"de\",\"allowedLanguages\":[\"fr\"]", "{}", "fr")]
    [InlineData("\"languages\":[\"de\",\"fr\"],\"language\":\"FR\"", "{\"settings\":{\"allowedLanguages\":\"all\"}}", "fr")]
    public void StartLanguageIsTheSetOneIfAllowedElseTheFirstFallbackThatIs(string settings, string service, string expected)
    {
        // Creates the first scene with its output discarded. Only kData is added to the parts.
        Program.CreateFirstScene(TextWriter.Null);
        kData data = new ServiceParts().Add<kData>();
        data.ParseService(service);
        data.ParseDbinit("{\"settings\":{" + settings + "}}");

        data.SetupDefaultLanguage();

        Assert.Equal(expected, kData.defaultLanguage);
    }
}
