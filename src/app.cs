/*
 * Static registry that other classes read as app.X. It holds references to the app's components,
 * UI anchors, shared colours and string constants. Nothing in this class assigns the component
 * fields, so they stay null until set elsewhere. Readers shown here mostly use them without null
 * checks; GalvoDexAppLanguagePickerItem and GalvoDexAppProject.SetPlayed test language and
 * controller before use.
 */
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public class app{

	public static GalvoDexFreeViewManager manager;
	public static GalvoDexAppController controller;
    public static GalvoDexAppPanels panels;
	public static GalvoDexAppViews views;
	public static GalvoDexAppAccess access;
	public static GalvoDexAppOptions options;
	public static GalvoDexAppLang language;
	public static ValdatroPrefs prefs;
	public static GalvoDexAppBackButton backButton;
	public static GalvoDexAppText texts;
	public static GalvoDexAppModel model;
	public static GalvoDexAndroidUtilities utilities;
    public static GalvoDexAppAnimation animation;


	public static GalvoDexAppState state;
	public static GalvoDexAppWebView webview;
	public static GalvoDexAppWebViewController webviewController;
	public static GalvoDexAppQR qr;
	public static GalvoDexAppHeader header;
	public static GalvoDexAppDev dev;
	public static GalvoDexAppObjectManager om;
	public static GalvoDexAppCountry country;
	public static GalvoDexAppServer server;
	public static AppOffline offline;
    public static GalvoDexAppLogin login;
    public static GalvoDexAppRegistration register;
    public static GalvoDexAppBookCodePanel bookcode;
    public static GalvoDexAppCategory category;
    public static GalvoDexAppDetails details;
    public static GalvoDexAppSearch search;
    public static GalvoDexAppLoading loading;

    public static m3DStatic m3;
    public static GalvoDexAppUtils utils;

    /// <summary>
    /// GalvoDexAppScrollItem measures each item's distance from this transform.
    /// </summary>
    public static Transform centerDummy;
    /// <summary>
    /// A GalvoDexAppScrollItem that finds this null at Start never switches layers.
    /// </summary>
    public static ScrollRect scrollRect;
    public static GalvoDexAppScrollExtensions scroll;

    /// <summary>
    /// These colours are plain static fields, so a change made anywhere is seen by every reader.
    /// </summary>
    public static Color32 red = new Color32(255,0,0,255);
	public static Color32 black = new Color32(0,0,0,255);
	public static Color32 white = new Color32(255,255,255,255);
	public static Color32 blue = new Color32(0,0,255,255);
	public static Color32 valdatroBlue = new Color32(0,135,237,255);
	public static Color32 grey = new Color32(183,183,183,255);
    public static Color32 categoryGrey = new Color32(50, 50, 50, 217);
    public static Color32 categoryBlue = new Color32(0,135, 237 , 255);
    public static Color32 headerGreen = new Color32(30, 214, 96, 255);


    public static string SUGGESTED_TAG = "_javasolt";

    public static string session_limit_reached_response = "SessionLimitReached";
}
