/*
 * Drives the mobile app's screens end to end inside the player, one fresh start-up per test. Each
 * test instance resets the static dialog and toast state, deletes saved users and the login token,
 * and registers server answers before the app starts. Tests act through Tap, which aims the mouse
 * at a UI object's centre and waits until the canvas's raycaster hits it, and through Type, which
 * taps a field and presses keys. They then check the app's state, the saved user records and the
 * requests the LocalServer recorded. An answer must be registered before the action that requests
 * it, and Restart carries saved files, answers and recorded requests across.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The mobile app's screens: the player in the Android app mode, finding no project opened from
/// outside, starts the app on its canvas (the placeholder prefab that the host ships, with the
/// English texts among the player's own files), and the app's own start-up runs frame by frame:
/// language, automatic sign-in, the main page with its catalogue, adverts. The canvas's server
/// entry is pointed at a local server started by the test, which hands out a session and answers the
/// catalogue with three scenes of three subjects; it refuses a sign-in and grants no access unless a
/// test gives it the answer. The user's taps reach the app's buttons and fields through the
/// event system, as a finger's do, and the keys it presses type into the tapped field.
/// </summary>
public class MobileAppTests : PlayerWorld
{
    /// <summary>
    /// Created as a field initializer, so it is listening before the constructor starts the app.
    /// Its port stays the same for the whole test, so Restart can point the new start-up at the
    /// same Host.
    /// </summary>
    readonly LocalServer server = new LocalServer();
    RenderPlayer player;
    GameObject canvas;
    /// <summary>
    /// Taken before the constructor overwrites the screen size, so that Dispose can put back the
    /// real values.
    /// </summary>
    readonly (int, int, float, ScreenOrientation) screen = (Screen.width, Screen.height, Screen.dpi, Screen.orientation);

    /// <summary>
    /// Three items keyed by scene id, with one free and one not free. Each category is a subject
    /// code, a slash and a sub-path, and all three share one file url whose query carries the
    /// session id.
    /// </summary>
    const string Catalogue = "{\"data\":{\"number_of_pages\":1,\"number_of_items\":3,\"items\":{"
        + "\"1234\":{\"url\":\"https://pages.example/volcano-777\",\"title\":\"Volcano\",\"description\":\"Lava\",\"isFree\":true,\"category\":\"FOL/termeszet\",\"fileUrl\":\"f?PHPSESSID=s1&x=1\"},"
        + "\"1235\":{\"url\":\"https://pages.example/glacier-778\",\"title\":\"Glacier\",\"description\":\"Ice\",\"isFree\":false,\"category\":\"FIZ/termo\",\"fileUrl\":\"f?PHPSESSID=s1&x=1\"},"
        + "\"1236\":{\"url\":\"https://pages.example/compass-779\",\"title\":\"Compass\",\"description\":\"North\",\"isFree\":true,\"category\":\"MOZ/tool\",\"fileUrl\":\"f?PHPSESSID=s1&x=1\"}}}}";

    /// <summary>
    /// The statics are reset here because they are not part of any scene and would otherwise keep
    /// their values from an earlier test.
    /// </summary>
    public MobileAppTests()
    {
        // A phone held upright.
        (Screen.width, Screen.height, Screen.dpi) = (1080, 1920, 440f);
        GalvoDexAppDialog.activateDialog = null;
        GalvoDexAppToast.isToasting = false;
        GalvoDexAppToast.toastQueue = new WaitingToast[0];
        // Without any saved user and without a login token, start-up has no one to sign in
        // automatically, so it goes on as the guest.
        DataManager.Delete();
        PlayerPrefs.DeleteKey("logintoken");
        // Only these two paths are answered at start-up; every other path gets a 404, which
        // includes sign-in until a test answers it.
        server.Answer("/Auth/api/requestMwId", "{\"mwid\":\"m1\"}");
        server.Answer("/EN/Media/api/list", Catalogue);
        StartApp();
    }

    /// <summary>
    /// The first scene in the app mode, its canvas's server entry pointing at the local server;
    /// returns when the start-up has shown the main page.
    /// </summary>
    void StartApp()
    {
        // The mode is read from the environment while the first scene is created and restored
        // right after; if it was unset before, setting null removes it again.
        string mode = Environment.GetEnvironmentVariable("PLAYER_MODE");
        Environment.SetEnvironmentVariable("PLAYER_MODE", RenderPlayerMode.GalvoDex_Android.ToString());
        // TextWriter.Null throws away whatever the scene creation writes.
        player = Program.CreateFirstScene(TextWriter.Null);
        Environment.SetEnvironmentVariable("PLAYER_MODE", mode);
        // The prefix is Host, which has no scheme and ends with a slash. The recorded requests
        // show that the app adds its own path after it, starting with /galvodex.app/.
        Resources.Load<GameObject>(player.galvoDexFreeViewCanvasResourcePath).GetComponent<GalvoDexAppServer>().servers[0].serverPrefix = server.Host;
        // Start-up only counts as done when the canvas exists, the manager reports it has finished
        // loading, and nothing is still loading. Otherwise the assertion fails.
        Assert.True(FramesUntil(() => player.galvoDexFreeViewCanvas && app.manager.doneLoading && !app.manager.IsLoading()));
        canvas = player.galvoDexFreeViewCanvas.gameObject;
    }

    /// <summary>The app closed and started again: only its files are left.</summary>
    void Restart()
    {
        // Only the player is cleared here. The server keeps its answers and its queue of requests,
        // so assertions made after Restart also see requests from before it.
        Clear();
        StartApp();
    }

    public override void Dispose()
    {
        // The player is torn down before the server closes, so no request from the player is left
        // open on a closed listener.
        base.Dispose();
        server.Dispose();
        (Screen.width, Screen.height, Screen.dpi, Screen.orientation) = screen;
    }

    /// <summary>
    /// A tap on a UI object: once it is what the canvas's raycaster finds under its centre (the
    /// screens and the loading panel before it gone), the pointer goes down and up there.
    /// </summary>
    void Tap(string name) => Tap(m3DStatic.FindObject(canvas, name));

    /// <summary>
    /// GetWorldCorners fills the corners in the order bottom-left, top-left, top-right,
    /// bottom-right. The average of corners 0 and 2 is therefore the centre of the rectangle.
    /// </summary>
    void Tap(GameObject target)
    {
        var corners = new Vector3[4];
        target.GetComponent<RectTransform>().GetWorldCorners(corners);
        Input.mousePosition = (corners[0] + corners[2]) / 2;
        var hits = new List<RaycastResult>();
        // The tap waits until the topmost hit is the target or one of its children. A panel or
        // loading screen lying over it keeps the check failing, and the message names the target.
        Assert.True(FramesUntil(() =>
        {
            hits.Clear();
            canvas.GetComponent<GraphicRaycaster>().Raycast(new PointerEventData(EventSystem.current) { position = Input.mousePosition }, hits);
            return hits.Count > 0 && target.GetComponentsInChildren<Transform>().Contains(hits[0].gameObject.transform);
        }), target.name + " is not there to tap");
        // The button is held down for one frame and released on the next, so the event system sees
        // a separate press and release, the same as a finger's tap.
        Input.SetMouseButton(0, true);
        Frames(1);
        Input.SetMouseButton(0, false);
        Frames(1);
    }

    /// <summary>
    /// The titles come back in the order of the tiles under the page holder, so comparing arrays
    /// checks their order as well as their names.
    /// </summary>
    string[] TileTitles() => app.manager.pageHolder.GetComponentsInChildren<GalvoDexAppProject>().Select(p => p.transform.Find("Title").GetComponent<Text>().text).ToArray();

    // ---- start ----

    [Fact]
    public void AppStartsOnItsMainPageWithTheTilesOfTheServersCatalogue()
    {
        // The catalogue is asked for its first page, under the app's own path prefix.
        Assert.Contains(server.Requests, r => r.StartsWith("/galvodex.app/EN/Media/api/list?") && r.Contains("page=1"));
        Assert.Equal(new[] { "Volcano", "Glacier", "Compass" }, TileTitles());
        // Nobody is signed in, so the app shows guest adverts.
        Assert.Equal(AdvertisementType.guest, app.controller.GetAdvertisementType());

        // The session id last in the file urls, and no session cookie: it is still read, and every tile listed.
        server.Answer("/EN/Media/api/list", Catalogue.Replace("f?PHPSESSID=s1&x=1", "f?x=1&PHPSESSID=s1"));
        // The swapped file urls are only served after Restart, because the new answer only reaches
        // a new start-up.
        Restart();
        Assert.Equal(new[] { "Volcano", "Glacier", "Compass" }, TileTitles());
        // The session id is still found when it is the last query parameter rather than the first.
        Assert.Equal("s1", app.manager.GetSessionID());
    }

    // ---- cache settings ----

    [Fact]
    public void CacheSliderDialogStoresTheChosenSizeForTheUserAndThePlayer()
    {
        Tap("MenuButton");
        Tap("CacheSize");
        var slider = canvas.GetComponentInChildren<GalvoDexAppCacheSlider>();
        // The maximum is raised first so that setting the value to 300 is not cut down by a
        // smaller maximum.
        slider.GetComponent<Slider>().maxValue = 1000;
        slider.GetComponent<Slider>().value = 300;
        // Set applies the slider's value to the dialog. The colour test below shows that this
        // fills tempCacheSize and colours the label.
        slider.Set();
        Tap("Ok");
        // Thirty frames leave the dialog time to close before the checks that it has gone.
        Frames(30);

        Assert.Equal(300, player.bundleCacheSizeInMB);
        // The size is stored in the guest's record, because no user is signed in.
        Assert.Equal(300, DataManager.Load().dataSet.Single(u => u.username == "guest").cacheSize);
        Assert.Null(canvas.GetComponentInChildren<GalvoDexAppCacheSlider>());
        Assert.True(app.controller.detectSwipes);
    }

    [Theory]
    [InlineData(150, 0xdf, 0x14)]
    [InlineData(300, 0xdf, 0x7a)]
    [InlineData(600, 0x14, 0xdf)]
    public void CacheSizeLabelTurnsFromGreenToOrangeToRedAsTheSizeShrinks(int size, byte red, byte green)
    {
        Tap("MenuButton");
        Tap("CacheSize");
        var slider = canvas.GetComponentInChildren<GalvoDexAppCacheSlider>();
        slider.GetComponent<Slider>().maxValue = 1000;
        slider.GetComponent<Slider>().value = size;
        slider.Set();

        // The label's float colour is cast to Color32 so that it can be compared byte for byte
        // with the expected colour.
        Assert.Equal(new Color32(red, green, 0x14, 0xff), (Color32)slider.textField.color);
        Assert.Equal(size, app.options.tempCacheSize);
    }

    [Theory]
    [InlineData("SaveEnergy", 1)]
    [InlineData("StayLoggedIn", 0)]
    public void OptionSwitchIsKeptInTheUsersRecord(string toggle, int value)
    {
        // The option's key is the switch's name with "is" in front, for example isSaveEnergy.
        string option = "is" + toggle;
        Tap("MenuButton");
        Tap(toggle);
        Assert.True(FramesUntil(() => app.options.GetOptionValue(option) == (value == 1)));

        UserData saved = DataManager.Load().dataSet.Single(u => u.username == "guest");
        Assert.Equal(value == 1, app.options.GetOptionValue(option));
        // The saved record names its two fields differently, so the test picks the field to
        // compare by the option's key.
        Assert.Equal(value == 1, option == "isSaveEnergy" ? saved.isSaveEnergy : saved.stayLoggedIn);
    }

    [Fact]
    public void SavedUsersOutliveARestartAndAreFoundWhateverTheCasing()
    {
        // The first user is marked as an exception before being saved. After Restart neither its
        // record nor its stay-logged-in flag is found.
        app.prefs.SetException("Kid");
        app.prefs.SetData(new UserData("Kid", "pw", true, "eu", "EN"));
        app.prefs.SetData(new UserData("Anna", "secret", false, "eu", "DE") { cacheSize = 250, favorites = "1#2", rateStatus = RateStatus.neverAgain });

        Restart();

        // The name is looked up in upper case but was saved in mixed case; the record is still
        // found.
        UserData anna = app.prefs.GetData("ANNA");
        Assert.Equal(("Anna", "secret", false, "DE", 250, "1#2", RateStatus.neverAgain), (anna.username, anna.password, anna.stayLoggedIn, anna.language, anna.cacheSize, anna.favorites, anna.rateStatus));
        Assert.False(app.prefs.DataExist("kid"));
        Assert.False(app.prefs.HasStayLoggedIn());
    }

    // ---- login ----

    [Fact]
    public void RefusedAutomaticSignInEndsStayingLoggedIn()
    {
        server.Answer("/Mobile/api/auth", "{\"error\":\"login_failed\"}");
        // The user is saved with stay-logged-in set, so the next start-up signs in automatically
        // and meets the refusal.
        app.prefs.SetData(new UserData("Anna", "secret", true, "eu", "EN"));

        Restart();

        Assert.Contains(server.Requests, r => r.Contains("/Mobile/api/auth?") && r.Contains("loginname=Anna"));
        Assert.False(app.login.IsLoggedIn());
        // The refusal also clears stay-logged-in in the saved record, so the following start-up
        // will not try again.
        Assert.False(DataManager.Load().dataSet.Single(u => u.username == "Anna").stayLoggedIn);
    }

    [Fact]
    public void SignInFormRefusesAnEmptyFormWithoutAskingTheServerAndAWrongPasswordOnceTheServerRefusesIt()
    {
        server.Answer("/Mobile/api/auth", "{\"error\":\"login_failed\"}");
        Tap("LoginButton");
        Tap("LoginSubmit");
        Frames(2);

        // The error text's parent is the box that holds it; the box being active means the error
        // is shown.
        Assert.True(app.login.loginErrorText.transform.parent.gameObject.activeSelf);
        Assert.Equal("Fill in your name and password.", app.login.loginErrorText.GetComponent<Text>().text);
        Assert.DoesNotContain(server.Requests, r => r.Contains("/Mobile/api/auth"));
        Assert.False(app.manager.IsLoading("Login"));

        Type("LLogin", "Anna");
        Type("LPassword", "wrong");
        Tap("LoginSubmit");
        Assert.True(FramesUntil(() => !app.manager.IsLoading("Login")));

        Assert.Equal("Wrong name or password.", app.login.loginErrorText.GetComponent<Text>().text);
        // Only one sign-in request may be recorded, which also shows that the empty form sent
        // none.
        Assert.Single(server.Requests, r => r.Contains("/Mobile/api/auth?") && r.Contains("loginname=Anna&password=wrong"));
        Assert.False(app.login.IsLoggedIn());
    }

    /// <summary>Anna, a user without premium, signs in through the header's sign-in button.</summary>
    void SignIn()
    {
        // The answer gives a token, premium as "0" and a country code. SignIn only taps and does
        // not wait, so every caller waits for the sign-in itself.
        server.Answer("/Mobile/api/auth", "{\"login_token\":\"t1\",\"premium\":\"0\",\"loginname\":\"Anna\",\"userNev\":\"Anna Kovacs\",\"userEmail\":\"anna@example.org\",\"country_code\":\"HU\",\"mwid\":\"m2\",\"legal_notice_status\":\"1\",\"avatar\":\"\"}");
        Tap("LoginButton");
        Type("LLogin", "Anna");
        Type("LPassword", "secret");
        Tap("LoginSubmit");
    }

    [Fact]
    public void SignedInUserLogsOutBackToTheMainPage()
    {
        server.Answer("/Mobile/api/logout", "{\"success\":true}");
        SignIn();
        Assert.True(FramesUntil(() => app.login.IsLoggedIn() && !app.manager.IsLoading()));

        Tap("ProfileButton");
        Tap("Logout");
        Assert.True(FramesUntil(() => !app.manager.IsLoading()));

        // The token from the sign-in answer is passed to the logout request.
        Assert.Contains(server.Requests, r => r.Contains("/Mobile/api/logout?login_token=t1"));
        Assert.False(app.login.IsLoggedIn());
        Assert.True(app.login.loginButton.activeSelf);
        // After logout the main page shows the whole catalogue again.
        Assert.Equal(new[] { "Volcano", "Glacier", "Compass" }, TileTitles());
    }

    // ---- offline ----

    [Fact]
    public void OfflineOnlyTheAllowedPanelsOpen()
    {
        // The connection and the list of allowed panels are set directly on the app's own objects.
        app.server.internet.online = false;
        app.offline.allowedPanelNames = new[] { "Login" };

        app.panels.PanelTransitionByName("QRMain", true);
        Frames(5);
        // Five frames pass and the panel that is not allowed has still not opened.
        Assert.False(app.panels.IsPanelActive("QRMain"));

        app.panels.PanelTransitionByName("Login", true);
        Assert.True(FramesUntil(() => app.panels.IsPanelActive("Login")));
    }

    // ---- back key ----

    [Fact]
    public void BackKeyStepsBackThroughThePanelsOpenedOneAfterAnother()
    {
        SignIn();
        // The wait also lasts until no panel is open, so the first tap lands on the header.
        Assert.True(FramesUntil(() => app.login.IsLoggedIn() && !app.manager.IsLoading() && !app.panels.IsPanelActive()));

        Tap("CategoryIcon");
        Assert.True(FramesUntil(() => app.panels.IsPanelActive("CategoryBar") && !app.panels.isTransitioning));
        Tap("ProfileButton");
        Assert.True(FramesUntil(() => app.panels.IsPanelActive("Profile") && !app.panels.isTransitioning));
        // The menu button's own call; the profile covers the header.
        app.panels.PanelTransitionByName("Options");
        Assert.True(FramesUntil(() => app.panels.IsPanelActive("Options") && !app.panels.isTransitioning));

        // Each Escape closes only the newest panel, going from Options back to Profile and then to
        // CategoryBar.
        Type(KeyCode.Escape);
        Assert.True(FramesUntil(() => app.panels.IsPanelActive("Profile") && !app.panels.isTransitioning));
        Type(KeyCode.Escape);
        Assert.True(FramesUntil(() => app.panels.IsPanelActive("CategoryBar") && !app.panels.isTransitioning));
        Assert.False(app.panels.IsPanelActive("Profile"));
    }

    // ---- menu ----

    [Fact]
    public void MenuButtonNotForSignedInUsersIsHiddenOnceAUserWithoutPremiumSignsIn()
    {
        // A button on the options panel, which the panels set up as it opens, that signed-in users without premium don't get.
        _Panel options = app.panels.storedPanels.Single(p => p._obj.name == "Options");
        // The extra button is added before sign-in. It is hidden only once the options panel opens
        // for a signed-in user without premium.
        options.setPanel = true;
        var button = new GameObject("NotForUsers").AddComponent<GalvoDexAppSandwichMenuButton>();
        button.transform.SetParent(options._obj.transform, false);
        button.buttonConditions.user = false;
        SignIn();
        Assert.True(FramesUntil(() => app.login.IsLoggedIn() && !app.manager.IsLoading() && !app.panels.IsPanelActive()));

        Tap("MenuButton");
        Assert.True(FramesUntil(() => app.panels.IsPanelActive("Options") && !app.panels.isTransitioning));
        Assert.False(button.gameObject.activeSelf);
    }

    // ---- language ----

    [Fact]
    public void LanguagePickedIsTheOneInThePagesUrl()
    {
        // The placeholder word in the template is replaced by the chosen language id, as the check
        // on htmlURL shows.
        player.galvoDexOpenUrlLangTemplate = "https://galvodex.example/LANGUAGETEMPLATE/";
        // German among the player's languages, with the English texts.
        InternalFileStruct files = player.internalDataService.internalFiles;
        // The German entry reuses the first language's service, so it gets the English texts.
        files.languages = files.languages.Append(new InternalFileLanguageStruct { id = "DE", service = files.languages[0].service }).ToArray();

        // What the picker's German item does.
        app.language.ChangeLanguage("DE");
        Assert.True(FramesUntil(() => !app.manager.IsLoading()));

        Assert.Equal("DE", app.manager.languageId);
        Assert.Equal("https://galvodex.example/DE/", app.manager.htmlURL);
    }

    /// <summary>A tap on the field, then the text typed key by key (shift held for a capital and the '@' of its 2).</summary>
    void Type(string field, string text)
    {
        Tap(field);
        foreach (char c in text)
        {
            // Shift is held for capital letters and for '@'. The '@' is typed as Alpha2, the same
            // as a shifted 2.
            bool shift = char.IsUpper(c) || c == '@';
            // A digit is counted from Alpha0, so '7' gives Alpha7. A letter is parsed from its
            // capital form, so 'a' gives KeyCode.A. Enum.Parse throws for any other character that
            // is not a KeyCode name.
            KeyCode key = c == '@' ? KeyCode.Alpha2 : c == ' ' ? KeyCode.Space : c == '.' ? KeyCode.Period
                : char.IsDigit(c) ? KeyCode.Alpha0 + (c - '0') : Enum.Parse<KeyCode>(char.ToUpperInvariant(c).ToString());
            // Shift is set for each character and released after it, so it never carries over to
            // the next key.
            Input.SetKey(KeyCode.LeftShift, shift);
            Type(key);
            Input.SetKey(KeyCode.LeftShift, false);
        }
    }

    /// <summary>
    /// GameObject.Find only finds active objects, so Shown returns null when the text is hidden or
    /// does not exist.
    /// </summary>
    static string Shown(string name) => GameObject.Find(name)?.GetComponent<Text>().text;

    /// <summary>From the header's sign-in button to the registration form, past the age question.</summary>
    void OpenRegistration()
    {
        Tap("LoginButton");
        Tap("LoginRegister");
        // The age question has to be answered before the registration form opens.
        Tap("Over16");
    }

    // ---- registration ----

    [Fact]
    public void RegistrationFormGoesToTheRegisterServiceAndItsRefusalIsShown()
    {
        server.Answer("/Mobile/api/register", "{\"success\":false}");
        OpenRegistration();
        Type("REmail", "anna@example.org");
        Type("RPassword", "secret123");
        Type("RConfirmPassword", "secret123");
        Type("RName", "Anna Kovacs");

        Tap("RegisterSubmit");
        Assert.True(FramesUntil(() => Shown("register_error") == "Registration failed."));

        // Requests are stored URL-decoded, so the space in the name appears as typed. The register
        // path uses a lowercase language, and the country id comes last.
        Assert.Contains(server.Requests, r => r.StartsWith("/galvodex.app/en/Mobile/api/register?reg_email=anna@example.org&reg_name=Anna Kovacs&reg_password=secret123") && r.EndsWith("&reg_country_id=HU"));
        Assert.Equal("Register online", Shown("register_online"));
        // The password field is emptied after the refusal.
        Assert.Equal("", m3DStatic.FindObject(canvas, "RPassword").GetComponent<InputField>().text);
    }

    [Theory]
    [InlineData("anna@example.org", "secret123", "secret124", "Anna Kovacs", "The passwords differ.")]
    [InlineData("anna@example.org", "secret123", "secret123", "Anna", "Give your full name.")]
    [InlineData("anna.example.org", "secret123", "secret123", "Anna Kovacs", "Not an e-mail address.")]
    [InlineData("anna@example.org", "secret123", "secret123", "Anna K0vacs", "Letters only.")]
    public void InvalidRegistrationFormIsRefusedWithoutAskingTheServer(string email, string password, string confirm, string name, string shown)
    {
        OpenRegistration();
        Type("REmail", email);
        Type("RPassword", password);
        Type("RConfirmPassword", confirm);
        Type("RName", name);

        Tap("RegisterSubmit");
        Frames(2);

        Assert.Equal(shown, Shown("register_online"));
        // Not a single request containing register is recorded.
        Assert.DoesNotContain(server.Requests, r => r.Contains("register"));
    }

    // ---- QR code ----

    [Theory]
    [InlineData("{\"valid\":false,\"access\":{\"reason\":\"demo_limit_reached\"}}")]
    [InlineData("{\"valid\":true,\"access\":{\"reason\":\"session\"}}")]
    [InlineData("")]
    public void ScannedCodeOfASceneWithoutAccessSendsTheGuestToSignInAndWaits(string accessAnswer)
    {
        server.Answer("/Lexikon/api/open3D", accessAnswer);
        // The code k7 is mapped to scene 1234 in the MOZ/tool category.
        app.qr.ParseQRData("{\"k7\":{\"categoryPath\":\"MOZ/tool\",\"sceneId\":\"1234\"}}");

        // The last segment of the scanned url is the code that gets looked up, here k7.
        app.qr.StartCoroutine(app.qr.ScanQR("https://qrlink.example/qr/k7"));
        Assert.True(FramesUntil(() => app.panels.IsPanelActive("Login")));

        // The query after the '?' is decoded as base64 into JSON, which must name the scanned
        // scene.
        string query = server.Requests.Single(r => r.Contains("/Lexikon/api/open3D?")).Split('?')[1];
        Assert.Contains("\"scene_id\":\"1234\"", Encoding.UTF8.GetString(Convert.FromBase64String(query)));
        // The scanned url is kept, with a flag, so that the scan can carry on after sign-in.
        Assert.Equal("https://qrlink.example/qr/k7", app.qr.waitingUrl);
        Assert.True(app.qr.callbackAfterLogin);
    }

    [Fact]
    public void UnknownCodeAsksForNoAccess()
    {
        app.qr.ParseQRData("{\"k7\":{\"categoryPath\":\"MOZ/tool\",\"sceneId\":\"1234\"}}");

        // The code zz is not among the parsed codes.
        app.qr.StartCoroutine(app.qr.ScanQR("https://qrlink.example/qr/zz"));
        Frames(5);

        Assert.DoesNotContain(server.Requests, r => r.Contains("open3D"));
        Assert.False(app.panels.IsPanelActive("Login"));
        // No url is kept to carry on after sign-in.
        Assert.Equal("", app.qr.waitingUrl);
    }

    // ---- web view ----

    [Fact]
    public void PageOpensInTheWebViewTurnedSidewaysAndTheBackKeyClosesIt()
    {
        // With these parameters the page opens in a landscape view with the white bar shown.
        app.webview.ShowWebViewOther(new WebviewParameters("http://pages.example/video", null, false, false, false, true, false));
        var webView = canvas.GetComponentInChildren<UniWebView>();

        Assert.NotNull(webView);
        Assert.True(app.webviewController.whiteBar.activeSelf);
        Assert.Equal(ScreenOrientation.Landscape, Screen.orientation);

        // The back key is passed in through the controller, in the same way the web view reports a
        // key; one frame later the view is gone.
        app.webviewController.OnKeyCodeReceived(webView, AndroidKeyCode.BACK);
        Frames(1);

        Assert.Null(canvas.GetComponentInChildren<UniWebView>());
        Assert.False(app.webviewController.whiteBar.activeSelf);
        // Closing the view puts the screen back into portrait.
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
    }

    [Fact]
    public void PageThatNeedsSignInOpensTheLoginFirst()
    {
        app.webview.ShowWebViewOther(new WebviewParameters("http://pages.example/profile", null, true, false, false, false, false));
        Assert.True(FramesUntil(() => app.panels.IsPanelActive("Login")));

        Assert.Null(canvas.GetComponentInChildren<UniWebView>());
        // The page is kept waiting until after sign-in, without a web view being opened.
        Assert.True(app.webviewController.webviewAfterLogin);
    }

    // ---- details ----

    [Fact]
    public void TappedTileOpensItsDetailsSheetWithTheSceneTextsTheFeaturesItsProjectHasAndItsRelatedScenes()
    {
        // The dbinit path is the scene's category and id. Its narranim and walking values light
        // the Animation and Walk icons, and it has no value for Game.
        server.Answer("/elnono3D/FIZ/termo/1235/dbinit.txt", "{\"narranim\":1,\"walking\":1,\"controlButtons\":{\"start\":{\"visible\":true}}}");
        // The answer to lexikon.php lists the related scenes, here only the first one.
        server.Answer("/lexikon.php", "{\"1234\":{\"url\":\"https://pages.example/volcano-777\",\"title\":\"Volcano\",\"description\":\"Lava\",\"isFree\":true,\"category\":\"FOL/termeszet\"}}");

        // The tile is found by its container's title and then tapped like any other object.
        Tap(app.manager.pageHolder.GetComponentsInChildren<GalvoDexAppProject>().Single(p => p.container.title == "Glacier").gameObject);
        Assert.True(FramesUntil(() => app.panels.IsPanelActive("DetailsSheet") && !app.manager.IsLoading()));

        Assert.Contains(server.Requests, r => r.Contains("/lexikon.php?acmd=related_json&azon=1235&lang_id=EN"));
        Assert.Equal("Glacier", app.details.title.GetComponent<Text>().text);
        Assert.Equal("Ice", app.details.description.GetComponent<Text>().text);
        Color32 on = new Color32(45, 209, 252, 255), off = new Color32(164, 164, 164, 255);
        Assert.Equal(on, (Color32)IconColor("Animation"));
        Assert.Equal(on, (Color32)IconColor("Walk"));
        Assert.Equal(off, (Color32)IconColor("Game"));
        // The second scene is not free, and no active object with the Free extra's name exists.
        Assert.False(GameObject.Find("Details Extras Free"));
        Assert.Equal(new[] { "Volcano" }, m3DStatic.FindObject(canvas, "RelatedsHolder").GetComponentsInChildren<GalvoDexAppProject>().Select(p => p.title.text));
    }

    [Fact]
    public void DetailsStarKeepsTheSceneAsAFavouriteAndItsPlayButtonOpensTheScene()
    {
        server.Answer("/elnono3D/FOL/termeszet/1234/dbinit.txt", "{\"controlButtons\":{\"start\":{\"visible\":true}}}");
        server.Answer("/lexikon.php", "{\"1236\":{\"url\":\"https://pages.example/compass-779\",\"title\":\"Compass\",\"description\":\"North\",\"isFree\":true,\"category\":\"MOZ/tool\"}}");
        server.Answer("/Lexikon/api/open3D", "{\"valid\":true,\"access\":{\"reason\":\"free\"}}");
        Tap(app.manager.pageHolder.GetComponentsInChildren<GalvoDexAppProject>().Single(p => p.container.title == "Volcano").gameObject);
        Assert.True(FramesUntil(() => app.panels.IsPanelActive("DetailsSheet") && !app.manager.IsLoading()));

        Tap("FavoriteImage");
        // The favourite is saved as the scene id, a hash and the number at the end of the scene's
        // url: 1234 and 777 give 1234#777.
        Assert.Equal("1234#777", DataManager.Load().dataSet.Single(u => u.username == "guest").favorites);

        Tap("DetailsPlay");
        // Play asks for the Android bundle under the scene's category and id, and the app's canvas
        // is hidden.
        Assert.True(FramesUntil(() => server.Requests.Any(r => r.StartsWith("/galvodex.app/elnono3D/FOL/termeszet/1234/bundle_s/android/"))));
        Assert.False(canvas.activeSelf);
    }

    [Fact]
    public void DetailsOfASceneWithNoDbinitNorRelatedsOpenAndTheirStarTakesOutOnlyItsOwnFavourite()
    {
        UserData guest = app.prefs.GetData();
        // Favourites are separated by spaces. The first entry contains the second as a substring,
        // which checks that removal matches whole entries only.
        guest.favorites = "11234#7777 1234#777";
        app.prefs.SetData(guest);
        // Neither dbinit nor lexikon.php is answered, so both get a 404 and the sheet still opens.
        Restart();

        Tap(app.manager.pageHolder.GetComponentsInChildren<GalvoDexAppProject>().Single(p => p.container.title == "Volcano").gameObject);
        Assert.True(FramesUntil(() => app.panels.IsPanelActive("DetailsSheet") && !app.manager.IsLoading()));

        Tap("FavoriteImage");
        // Only the exact entry 1234#777 is removed, and the one that contains it is left.
        Assert.Equal("11234#7777", DataManager.Load().dataSet.Single(u => u.username == "guest").favorites);
    }

    /// <summary>
    /// The first Image under the active extra object gives the icon's colour.
    /// </summary>
    static Color IconColor(string extra) => GameObject.Find("Details Extras " + extra).GetComponentInChildren<Image>().color;

    // ---- catalogue ----

    [Fact]
    public void CategoryPageListsTheScenesOfTheServiceAsTiles()
    {
        // The category filter is set on the manager directly, without going through the header.
        app.manager.SetCategoryFilter(CatType.MOZ);
        Assert.True(FramesUntil(() => !app.manager.IsLoading("MainPage")));

        Assert.Contains(server.Requests, r => r.Contains("/EN/Media/api/list?") && r.Contains("subject_id=MOZ") && r.Contains("page=1"));
        // The containers keep the order of the catalogue's items.
        Assert.Equal(new[] { "1234", "1235", "1236" }, app.manager.containers.Select(c => c.sceneId));
        Assert.Equal(new[] { "Volcano", "Glacier", "Compass" }, TileTitles());
    }

    [Fact]
    public void CategoryPickedInTheHeadersBarListsItsScenesAndAnEmptyFavouritesKeepsIt()
    {
        // A catalogue of one item in the BIO subject.
        server.Answer("/EN/Media/api/list", "{\"data\":{\"number_of_pages\":1,\"number_of_items\":1,\"items\":{"
            + "\"1237\":{\"url\":\"https://pages.example/heart-780\",\"title\":\"Heart\",\"description\":\"Pulse\",\"isFree\":true,\"category\":\"BIO/ember\",\"fileUrl\":\"f?PHPSESSID=s1&x=1\"}}}}");
        Image icon = m3DStatic.FindObject(canvas, "CategoryIcon").GetComponent<Image>();
        Sprite bio = m3DStatic.FindObject(canvas, "BIOImage").GetComponent<Image>().sprite;
        Pick("BIO");
        Assert.True(FramesUntil(() => server.Requests.Any(r => r.Contains("/EN/Media/api/list?") && r.Contains("subject_id=BIO")) && !app.manager.IsLoading()));

        Assert.Equal(new[] { "Heart" }, TileTitles());
        // The header's icon takes the sprite of the category that was picked.
        Assert.Same(bio, icon.sprite);

        Pick("FAV");
        // With no favourites, a toast is shown and the category, the tiles and the icon all stay
        // as they were.
        Assert.True(FramesUntil(() => m3DStatic.FindObject(canvas, "Toast Text")?.GetComponent<Text>().text == "You have no favourites yet."));
        Assert.Equal(CatType.BIO, app.category.currentCategory);
        Assert.Equal(new[] { "Heart" }, TileTitles());
        Assert.Same(bio, icon.sprite);

        // The full catalogue is answered again before ALL is picked.
        server.Answer("/EN/Media/api/list", Catalogue);
        Pick("ALL");
        Assert.True(FramesUntil(() => TileTitles().Length == 3 && !app.manager.IsLoading()));
        Assert.Equal(new[] { "Volcano", "Glacier", "Compass" }, TileTitles());
    }

    /// <summary>A tap on the header's category icon, and once its bar has opened, on the category's item.</summary>
    void Pick(string category)
    {
        Tap("CategoryIcon");
        // The category items can only be tapped once the bar has finished opening.
        Assert.True(FramesUntil(() => app.panels.IsPanelActive("CategoryBar") && !app.panels.isTransitioning));
        Tap(category + "Button");
    }

    // ---- search ----

    [Fact]
    public void WordTypedInTheFinderIsSearchedAndItsScenesListed()
    {
        Tap("HSearchImage");
        Type("SearchInputField", "lava");
        Tap("SearchButton");
        // The wait lasts until the search word has been sent and loading has ended.
        Assert.True(FramesUntil(() => server.Requests.Any(r => r.Contains("search=lava")) && !app.manager.IsLoading()));

        // The finder closes once the search has run.
        Assert.False(app.panels.IsPanelActive("Finder"));
        Assert.True(app.controller.isSearchActive);
        Assert.Equal(new[] { "Volcano", "Glacier", "Compass" }, TileTitles());
    }

    /// <summary>
    /// A server on 127.0.0.1 standing in for the app's web service: it answers the paths it is given
    /// (by their end) and 404 to anything else, and keeps every request's path and query.
    /// </summary>
    sealed class LocalServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly ConcurrentDictionary<string, string> answers = new ConcurrentDictionary<string, string>();
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
        public readonly string Host;

        public LocalServer()
        {
            // Binding to port 0 makes the system pick a free port. The probe is stopped so that
            // the HTTP listener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener needs every prefix to end with a slash; the app is given Host without
            // the scheme.
            Host = "127.0.0.1:" + port + "/";
            listener.Prefixes.Add("http://" + Host);
            listener.Start();
            // Only one request is accepted per call; Serve asks for the next request each time it
            // runs.
            listener.BeginGetContext(Serve, null);
        }

        /// <summary>
        /// A later answer for the same path end replaces the earlier one, which is how tests change
        /// what the server returns.
        /// </summary>
        public void Answer(string pathEnd, string body) => answers[pathEnd] = body;

        void Serve(IAsyncResult result)
        {
            HttpListenerContext context;
            // The next request is waited for before this one is answered. EndGetContext throws
            // once the listener is closed, and returning then ends the loop.
            try { context = listener.EndGetContext(result); listener.BeginGetContext(Serve, null); }
            catch (Exception) { return; }
            // Stored decoded, so tests can compare against plain text.
            Requests.Enqueue(WebUtility.UrlDecode(context.Request.Url.PathAndQuery));
            // Only the path is matched, not the query, and the first key it ends with wins. The
            // dictionary's order is not fixed, so no key should be the end of another.
            string body = answers.FirstOrDefault(a => context.Request.Url.AbsolutePath.EndsWith(a.Key)).Value;
            // An unanswered path gets an empty body with status 404.
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
            try
            {
                context.Response.StatusCode = body == null ? 404 : 200;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception) { } // the player or the test closed the request first
        }

        /// <summary>
        /// Closing the listener makes the pending EndGetContext throw, which stops Serve.
        /// </summary>
        public void Dispose() => listener.Close();
    }
}
