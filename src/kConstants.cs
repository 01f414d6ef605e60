/*
 * Holds the shared names, resource paths, identifiers, URL paths and tuning numbers that the rest
 * of the player looks up by name. The class has no methods and no instance state, so there is no
 * call order to respect. Most members are const, so the compiler copies their values into every
 * place that uses them. The static fields (arrays, NULLRECT and a few paths) are built when the
 * type initializes, and any code can reassign them or change their elements for everyone. Many
 * values are built from others, such as the skin folders, shader names and popup menu ids.
 * Changing one of those base values therefore changes every value built from it; CATEGORIES rows
 * are comma-separated lists that start with an upper-case code, and CAMERA_KEYS lists the top-row
 * digits 0–9 followed by the keypad digits 0–9, so index n and index n + 10 stand for the same
 * digit.
 */
using System;
using UnityEngine;

/// <summary>
/// Unity does not serialize static fields, and every member shown here is static or const, so this
/// attribute affects none of the values below.
/// </summary>
[System.Serializable]

[AddComponentMenu("Teltatix Assets NG/Service/Static/Constants")]
public class kConstants : kAsset
{
	/// <summary>
	/// A zero-size rectangle at the origin. It is a static field rather than a const because C#
	/// const cannot hold a struct type such as Rect.
	/// </summary>
	public static Rect NULLRECT = new Rect(0, 0, 0, 0);

	//Generalized Variables and Methods

	public const string ENABLED = "Enabled";
	public const string DISABLED = "Disabled";
	public const string LTR = "LTR";
	public const string RTL = "RTL";
	public const string NEWLINE = "\n";

	/// <summary>
	/// 999999999 is well inside Int32 range, so sentinels built from these two values can be added
	/// to or subtracted from modestly without wrapping.
	/// </summary>
	public const int VERY_LARGE_INT = 999999999;
	public const int VERY_SMALL_INT = -999999999;
	/// <summary>
	/// One below Int32.MaxValue: adding 1 still gives 2147483647 without wrapping, but adding 2
	/// wraps to Int32.MinValue.
	/// </summary>
	public const int LARGEST_INT = Int32.MaxValue - 1;

	/// <summary>
	/// Halving gives the offsets in the trailing comments; on a 1920-pixel-wide screen, for
	/// example, 1920 / 2 - 490 puts the left edge at x = 470.
	/// </summary>
	public const float DEFAULT_WINDOW_WIDTH = 980;   //div 2, center -490
	public const float DEFAULT_WINDOW_HEIGHT = 610;  //div 2, center -305

	//Main Object
	public const string MAIN_SERVICE = "Main Service";
	public const string MAIN_CAMERA = "Camera";
	public const string MAIN_DATA = "Data";
	public const string MAIN_DEPRECATED = "Deprecated";
	public const string MAIN_LOG = "Log";
	public const string MAIN_OBJECTS = "Objects";
	public const string MAIN_STATIC = "Static";
	public const string MAIN_SYSTEM = "System";
	public const string MAIN_TEMPORARY = "Temporary";
	public const string MAIN_GUI = "GUI";
	public const string MAIN_UTILS = "Utils";

	//Directories
	public const string DIRECTORY_ASSETS = "Teltatix Assets NG";
	public const string DIRECTORY_GIZMOS = "Gizmos";
	public const string DIRECTORY_PLUGINS = "Plugins";

	//AudioListener
	public const string AUDIO_LISTENER_OBJECT = "Audio Listener";

	public const string DUMMY_AUDIO_CLIP_NAME = "_dummy_";

	//Fps
	public const string FPS_CURRENT = "Current FPS";
	public const string FPS_AVERAGE = "Average FPS";
	/// <summary>
	/// Worked example of the existing rule: with an average of 60 FPS, 25 percent below it is 60 -
	/// 15 = 45 FPS.
	/// </summary>
	public const int FPS_LOW_PERCENT = 25;    //average - 25% = current
	/// <summary>
	/// Absolute frame-rate floors. Mobile is set lower than desktop, 15 against 20.
	/// </summary>
	public const int FPS_LOW_DESKTOP = 20;
	public const int FPS_LOW_MOBILE = 15;    //daitel au optimalization devyce tarolo alapjan

	//temporary target
	public const string TEMPORARY_TARGET_OBJECT = "Temporary Target";

	//Fps Click Arrow
	public const string FPS_CLICK_ARROW_OBJECT = "Fps Click Arrow";

	/// <summary>
	/// Prefab, texture and material paths throughout the class are slash-separated and have no file
	/// extension.
	/// </summary>
	public const string FPS_CLICK_ARROW_PREFAB = "Prefabs/Fps Click Arrow/Fps Click Arrow";


	//Loader
	public const string LOADER_OBJECT = "Loader";
	public const string LOADER_OBJECT_OBJECT = "Object";
	public const string LOADER_CAMERA_OBJECT = "Loader Camera";

	public const string LOADER_PREFAB = "Prefabs/Loader/Loader";

	/// <summary>
	/// A layer index, not a bit mask; a mask for this layer is 1 &lt;&lt; 1 = 2.
	/// </summary>
	public const int LOADER_LAYER = 1;


	//Camera Fader
	public const string CAMERA_FADER_FROM_OBJECT = "Camera Fader From";
	public const string CAMERA_FADER_TO_OBJECT = "Camera Fader To";

	public const string CAMERA_FADER_PREFAB = "Prefabs/Camera Fader/Camera Fader";
	public const string CAMERA_FADER_SOLID_TEXTURE = "Textures/Camera Fader/Camera Fader Texture";
	/// <summary>
	/// The fader's maximum opacity is half of full, so the faded-out scene stays partly visible.
	/// </summary>
	public const float CAMERA_FADER_MAX_ALPHA = 0.5f;
	/// <summary>
	/// Cameras with a higher depth render later. A fader at 100 therefore draws after any render
	/// camera kept at or below the 90 limit on the next line.
	/// </summary>
	public const float CAMERA_FADER_DEPTH = 100;
	public const float MAX_FADER_RENDER_CAMERA_DEPTH = 90;

	public const string FADER_CAMERA_OBJ = "_Fader Camera";
	public const string FADER_TEXTURE_OBJ = "_Fader Texture";
	public const string FADER_RENDER_CAMERA_OBJ = "Fader Render Camera";

	//Surface
	public const int CAMERA_SURFACE_LAYER = 3;
	/// <summary>
	/// Both search values are 9. Changing one does not change the other.
	/// </summary>
	public const int CAMERA_SURFACE_SEARCHANGLE = 9;
	public const int CAMERA_SURFACE_SEARCHTIMES = 9;

	//Camera FPS
	public const float CAMERA_FPS_Y_MODIFIER = 10000.0f;

	//Camera VR
	public const float CAMERA_VR_FOV_ORBIT = 60f;
	/// <summary>
	/// Orbit uses a 60-degree field of view; every other VR mode uses 65.
	/// </summary>
	public const float CAMERA_VR_FOV_FREEVIEW = 65f;
	public const float CAMERA_VR_FOV_WALKING = 65f;
	public const float CAMERA_VR_FOV_ANIMATED = 65f;
	public const float CAMERA_VR_FOV_FIXED = 65f;

	//Contrast
	public const string CONTRAST_MATERIAL = "Materials/ExtraContrast";

	//Characters
	public const string CHARACTER_ALLCHILD = "@";
	public const string CHARACTER_ASTERISK = "*";

	//URLs
	public const string INTERNET_CHECK_URL = "/ping.php";
	public const string GALVODEX_MWID_REQUEST_API_URL = "/Auth/api/requestMwId";
	public const string GALVODEX_AUTHORIZATION_URL = "/Mobile/api/auth";
	public const string GALVODEX_REGISTRATION_URL = "/Mobile/api/register";
	public const string GALVODEX_QR_LOGIN_URL = "/QRLogin/api/login";
	/// <summary>
	/// The OAuth paths already carry a query string, so any further parameter must be added with
	/// "&amp;" and not "?".
	/// </summary>
	public const string GALVODEX_OAUTH_FACEBOOK = "/Social/login?provider=Facebook";
	public const string GALVODEX_OAUTH_LEIA = "/Social/login?provider=Leia";
	public const string GALVODEX_OAUTH_MICROSOFT = "/Social/login?provider=MicrosoftGraph";
	public const string GALVODEX_INIT_M3D_APP_URL = "/Lexikon/api/initM3DApp";
	public const string GALVODEX_LOG_OPEN_EVENT_URL = "/Lexikon/api/logOpenEvent";
	public const string GALVODEX_SCENE_ACCESS_API_URL = "/Lexikon/api/open3D";
	public const string GALVODEX_LIST_API_URL = "/Media/api/list";
	public const string GALVODEX_DATE_TIME_API_URL = "/Base/api/date";

	public static string[] GALVODEX_API_URL_EXCLUSIONS =
	{
		"//authoring.example",
		"//content.example/m3d",
		"//studio.example",
		"//192.168.50.252"
	};

	/// <summary>
	/// Placeholders wrapped in percent signs. Replacement text must contain the exact token,
	/// including both % characters.
	/// </summary>
	public const string GALVODEX_LIMIT_RESET_DATE = "%limitResetDate%";
	public const string GALVODEX_REMAINING_SCENE_NUMBER = "%remainingSceneNum%";
	/// <summary>
	/// The open-event log request is attempted up to this many times.
	/// </summary>
	public const int GALVODEX_LOG_OPEN_EVENT_RETRY_COUNT = 5;

	public const string GALVODEX_USER_LOGIN_URL = "/user.php?cmd=login";
	public const string GALVODEX_USER_LOCATION_URL = "/User/api/countryCode";
	public const string GALVODEX_USER_REGISTRATION_URL = "/User/createAccount";

	//TestMode Texture
	public const string TESTMODE_CROSSHAIR_TEXTURE = "Textures/Test Mode/Test Mode Crosshair";

	//TestMode Buttons
	public const string TESTMODE_BUTTON_CAMERA_NEXT = "Kamera +";
	public const string TESTMODE_BUTTON_CAMERA_PREV = "Kamera -";
	public const string TESTMODE_BUTTON_CAMERA_RESET = "Kam. reset";
	public const string TESTMODE_BUTTON_EXIT = "Kilépés";

	//TestMode Toggles
	public const string TESTMODE_TOGGLE_CONSOLE = "Konzol";
	public const string TESTMODE_TOOGLE_CAMERA_FLYING = "Kameraváltás repüléssel";
	public const string TESTMODE_TOOGLE_LOG_EVENTS = "Események naplózása";
	public const string TESTMODE_TOGGLE_CROSSHAIR = "Hajszálkereszt";
	public const string TESTMODE_TOGGLE_CLEARCACHE = "Cache ürítése";
	public const string TESTMODE_TOGGLE_COPYCONSOLE = "Konzol tartalmának másolása";
	public const string TESTMODE_TOGGLE_UNANNOYING_MODE = "Forgás és hang globális kikapcsolása";
	public const string TESTMODE_TOGGLE_TAKESHOT = "Képernyőkép készítése";

	public const string TESTMODE_BUTTON_CONSOLE_CLEAR = "X";
	/// <summary>
	/// An identifier string, unlike the display labels above it.
	/// </summary>
	public const string TESTMODE_UNANNOYING_MODE_ID = "RenderPlayerSilentMode";

	//Object
	public const string OBJECT_HACK_DISAPPEARING_SPACES = "Disappearing Spaces Hack";

	//M3D Related constants

	public const string DEFAULT_BASEURL = "http://content.example";
	public const string DEFAULT_CATEGORY = "CATEGORY";
	public const string DEFAULT_SUBCATEGORY = "subcategory";
	public const string DEFAULT_PROJECTNAME = "project";

	/// <summary>
	/// Scheme prefixes including "//". A URL can be tested with StartsWith against one of them.
	/// </summary>
	public const string PROTOCOL_FILE = "file://";
	public const string PROTOCOL_HTTP = "http://";
	public const string PROTOCOL_HTTPS = "https://";

	//files
	public const string FILENAME_SERVICE = "service.txt";
	public const string FILENAME_SERVICE_LANG = "service_lang.txt";
	public const string FILENAME_DBINIT = "dbinit.txt";
	public const string FILENAME_DBINIT_LANG = "dbinit_lang.txt";
	public const string FILENAME_DATA_XML = "data.xml";
	public const string FILENAME_CATEGORY_DB = "db.js";
	public const string FILENAME_QR_DATA = "qr_data.txt";
	public const string FILENAME_MENU_LOGO_DATA = "render_player_menu_logo_data.txt";
	public const string FILENAME_CONFIG_NARRATION_PHASE_MANAGER = "narrationphasemanager.xml";

	//external directories
	public const string DIRECTORY_EXTERNAL = "External Data";
	public const string DIRECTORY_EXTERNAL_PROJECT_PREFIX = "(Project)";
	public const string DIRECTORY_EXTERNAL_LANGUAGES = "languages";
	public const string DIRECTORY_EXTERNAL_AUDIO = "audio";
	public const string DIRECTORY_EXTERNAL_DATA = "data";
	public const string DIRECTORY_EXTERNAL_MUSIC = "music";
	public const string DIRECTORY_EXTERNAL_IMAGES = "images";
	public const string DIRECTORY_EXTERNAL_TEXTS = "texts";
	public const string DIRECTORY_EXTERNAL_TEXTURES = "textures";
	public const string DIRECTORY_EXTERNAL_CONFIG = "config";

	//service directories
	public const string DIRECTORY_SERVICE = "service_ng";

	public const string DIRECTORY_SERVICE_CSS = "css";
	public const string DIRECTORY_SERVICE_IMAGES = "images";
	public const string DIRECTORY_SERVICE_JS = "js";
	/// <summary>
	/// A nested path with a forward slash, unlike the single-level names around it.
	/// </summary>
	public const string DIRECTORY_SERVICE_LANGUAGES = "js/languages";
	public const string DIRECTORY_SERVICE_MUSIC = "music";

	public const string DIRECTORY_SERVICE_FLAGS = "flags";
	/// <summary>
	/// Flag size folders nested under DIRECTORY_SERVICE_FLAGS; each literal repeats "flags" rather
	/// than being built from it.
	/// </summary>
	public const string DIRECTORY_SERVICE_FLAGS_LARGE = "flags/large";
	public const string DIRECTORY_SERVICE_FLAGS_SMALL = "flags/small";
	public const string DIRECTORY_SERVICE_FLAGS_ICON = "flags/icon";

	public const string DIRECTORY_SERVICE_SKINS = "skins";
	/// <summary>
	/// Per-platform skin folders under "skins". Each literal repeats the parent name instead of
	/// being built from DIRECTORY_SERVICE_SKINS.
	/// </summary>
	public const string DIRECTORY_SERVICE_SKINS_WINDOWS = "skins/windows";
	public const string DIRECTORY_SERVICE_SKINS_WEBGL = "skins/webgl";
	public const string DIRECTORY_SERVICE_SKINS_STANDALONE = "skins/standalone";
	public const string DIRECTORY_SERVICE_SKINS_ANDROID = "skins/android";

	//service files
	public static string DIRECTORY_SERVICE_RELATIVE = "../../../" + DIRECTORY_SERVICE;
	public static string DIRECTORY_SERVICE_MODIFIED = DIRECTORY_SERVICE_RELATIVE; //deprecated;

	//extensions
	public const string EXTENSION_SKIN_WINDOWS = "w3d";
	public const string EXTENSION_SKIN_STANDALONE = "s3d";
	public const string EXTENSION_SKIN_ANDROID = "a3d";
	public const string EXTENSION_FLAG = "png";
	/// <summary>
	/// Desktop and mobile audio both use "ogg".
	/// </summary>
	public const string EXTENSION_AUDIO_DESKTOP = "ogg"; //deprecated
	public const string EXTENSION_AUDIO_MOBILE = "ogg"; //deprecated

	//flags
	public const string FLAG_PREFIX = "flag_";
	/// <summary>
	/// Built-in fallback flag textures. The icon variant sits in the Small folder.
	/// </summary>
	public const string FLAG_DEFAULT_LARGE = "Textures/Flags/Large/Flag Default Large";
	public const string FLAG_DEFAULT_SMALL = "Textures/Flags/Small/Flag Default Small";
	public const string FLAG_DEFAULT_ICON = "Textures/Flags/Small/Flag Default Icon";

	//languages
	public const string LANGUAGE_HU = "hu";
	public const string LANGUAGE_EN = "en";
	public const string LANGUAGE_JA = "ja";
	public const string LANGUAGE_ZH = "zh";
	public const string LANGUAGE_KO = "ko";
	public const string LANGUAGE_SR = "sr"; //cyr
	public const string LANGUAGE_SR_LA = "sr_la"; //lat
	public const string LANGUAGE_FA = "fa"; //new
	public const string LANGUAGE_AR = "ar"; //new
	public const string LANGUAGE_AR_SA = "ar_sa"; //deprecated
	/// <summary>
	/// An alias, so the default follows LANGUAGE_HU if that value changes.
	/// </summary>
	public const string LANGUAGE_DEFAULT = LANGUAGE_HU;
	public const string LANGUAGE_DEFAULT_CAPTION = "Magyar"; //deprecated

	//log
	public const string LOGINTERNAL_DIRECTORY = "Log";
	public const string LOGINTERNAL_USERS_FILENAME = "users.txt";

	/// <summary>
	/// Static, not const, so these two paths can be reassigned at runtime. They name different
	/// assets from VR_HELP_PREFAB and VR_WARNING_PREFAB further down.
	/// </summary>
	public static string VR_UI_WARNING_PREFAB = "Prefabs/VrHelp/UI_VrWarning";
	public static string VR_UI_HELP_PREFAB = "Prefabs/VrHelp/UI_VrHelp";
	
	//Line
	public const string LINE_OBJECT_CONE = "Line Cone";
	public const string LINE_PREFAB_CONE = "Prefabs/Line/Line Cone";
		
	public const string LINE_OBJECT_DISC = "Line Disc";
	public const string LINE_PREFAB_DISC = "Prefabs/Line/Line Disc";
	
	public const string LINE_OBJECT_SPHERE = "Line Sphere";
	public const string LINE_PREFAB_SPHERE = "Prefabs/Line/Line Sphere";
	
	public const string LINE_OBJECT_RING = "Line Ring";
	public const string LINE_PREFAB_RING = "Prefabs/Line/Line Ring";
	
	//Text2D
	public const string TEXT_DIRECTION_LTR = "ltr";
	public const string TEXT_DIRECTION_RTL = "rtl";
	
	public const string TEXT2D_PREFAB_TEXT = "Prefabs/Text2D/Text2D Text";
	public const string TEXT2D_PREFAB_BACKGROUND = "Prefabs/Text2D/Text2D Background";
	public const string TEXT2D_PREFAB_SELECTION = "Prefabs/Text2D/Text2D Selection";
	public const string TEXT2D_PREFAB_FLAG = "Prefabs/Text2D/Text2D Flag";
	public const string TEXT2D_PREFAB_HINT = "Prefabs/Text2D/Text2D Hint";
	public const string TEXT2D_PREFAB_LINK = "Prefabs/Text2D/Text2D Link";

	/// <summary>
	/// Child object names. The last three equal TEXT3D_OBJECT_ values, but they are separate
	/// literals.
	/// </summary>
	public const string TEXT2D_OBJECT_TEXT = "Text";
	public const string TEXT2D_OBJECT_BACKGROUND = "Background";
	public const string TEXT2D_OBJECT_SELECTION = "Selection";
	public const string TEXT2D_OBJECT_FLAG = "Flag";
	public const string TEXT2D_OBJECT_HINT = "Hint";
	public const string TEXT2D_OBJECT_LINK = "Link";

	public const string TEXT2D_BG_GREY = "Text2D Bg Grey";
	public const string TEXT2D_BG_COLORED = "Text2D Bg Colored";
	public const string TEXT2D_BG_SELECTED_NORMAL = "Text2D Bg Selected Normal";
	public const string TEXT2D_BG_SELECTED_WRONG = "Text2D Bg Selected Wrong";
	public const string TEXT2D_HINT = "Text2D Hint";
	public const string TEXT2D_LINK = "Text2D Link";

	/// <summary>
	/// All four borders are 20, so a background grows by 40 in each axis; a 100 × 30 text gets a
	/// 140 × 70 background.
	/// </summary>
	public const int TEXT2D_BG_BORDER_LEFT = 20;
	public const int TEXT2D_BG_BORDER_RIGHT = 20;
	public const int TEXT2D_BG_BORDER_TOP = 20;
	public const int TEXT2D_BG_BORDER_BOTTOM = 20;

	public const int TEXT2D_EDGE_DISTANCE_THRESHOLD = 30;
	/// <summary>
	/// An alpha floor between 0 and 1.
	/// </summary>
	public const float TEXT2D_SCREENSHOT_FADE_MINIMUM_ALPHA_THRESHOLD = 0.25f;

	//Text3D
	public const string TEXT3D_PREFAB_FLAG = "Prefabs/Text3D/Text3D Flag";
	public const string TEXT3D_PREFAB_HINT = "Prefabs/Text3D/Text3D Hint";
	public const string TEXT3D_PREFAB_LINK = "Prefabs/Text3D/Text3D Link";

	public const string TEXT3D_OBJECT_FLAG = "Flag";
	public const string TEXT3D_OBJECT_HINT = "Hint";
	public const string TEXT3D_OBJECT_LINK = "Link";

	public const string TEXT3D_BG_GREY = "Text3D Bg Grey";
	public const string TEXT3D_BG_COLORED = "Text3D Bg Colored";
	public const string TEXT3D_BG_SELECTED_NORMAL = "Text3D Bg Selected Normal";
	public const string TEXT3D_BG_SELECTED_WRONG = "Text3D Bg Selected Wrong";
	public const string TEXT3D_HINT = "Text3D Hint";
	public const string TEXT3D_LINK = "Text3D Link";
	public const string TEXT3D_MATERIAL_BACKGROUND = "Materials/Text3D Background";


	/// <summary>
	/// Flag and hint share the same scale factor of 12.
	/// </summary>
	public const float TEXT3D_FLAG_SCALE_MODIFIER = 12f;
	public const float TEXT3D_HINT_SCALE_MODIFIER = 12f;

	/// <summary>
	/// Separate X and Y factors, 6.5 and 11, for the 3D text collider.
	/// </summary>
	public const float TEXT3D_COLLIDER_X_MODIFIER = 6.5f;
	public const float TEXT3D_COLLIDER_Y_MODIFIER = 11f;

	//TextMode
	public const string TEXTMODE_COMMON = "common";     //level for common user
	public const string TEXTMODE_EXTRAVISIBLE = "extravisible"; //level for teacher
	public const string TEXTMODE_EXTRAHIDDEN = "extrahidden";   //level for student

	//TextGame
	public const int TEXTGAME_MAXQUESTION = 5;  //num of questions for one plot
	public const int TEXTGAME_HIDDEN_TEXT_WIDTH = 60;   //witdh area for hidden text
	public const int TEXTGAME_HIDDEN_TEXT_HEIGHT = 45;  //height area for hidden text

	//Skin
	//directories
	public const string SKIN_GUI_SKINS = "GUI Skins";
	public const string SKIN_GUI_IMAGES = "GUI Images";
	public const string SKIN_GUI_CONTROL_ICONS = SKIN_GUI_IMAGES + "/Control Icons";
	public const string SKIN_GUI_CONTROL_BUTTON_ICONS = SKIN_GUI_IMAGES + "/Control Button Icons";
	public const string SKIN_GUI_CONTROL_BUTTON_IMAGES = SKIN_GUI_IMAGES + "/Control Button Images";
	public const string SKIN_GUI_CONTROL_BUTTON_THUMBNAILS = SKIN_GUI_IMAGES + "/Control Button Thumbnails";
	public const string SKIN_GUI_FLAGS = SKIN_GUI_IMAGES + "/Flags";
	public const string SKIN_GUI_FLAGS_ICON = SKIN_GUI_IMAGES + "/Flags/Icon"; //deprecated
	public const string SKIN_GUI_HELP = SKIN_GUI_IMAGES + "/Help";
	public const string SKIN_GUI_POPUP_MENU_ICONS = SKIN_GUI_IMAGES + "/Popup Menu Icons";
	public const string SKIN_GUI_SETTINGS = SKIN_GUI_IMAGES + "/Settings Icons";
	public const string SKIN_GUI_MISC = SKIN_GUI_IMAGES + "/Misc";
	public const string SKIN_GUI_SUBMENU_ICONS = SKIN_GUI_IMAGES + "/Submenu Icons";
	public const string SKIN_GUI_TOOL_BUTTON_ICONS = SKIN_GUI_IMAGES + "/Tool Button Icons";
	public const string SKIN_TEXTURES = "Textures";
	public const string SKIN_TEXTURES_JOYSTICK = SKIN_TEXTURES + "/Virtual Joystick";
	public const string SKIN_TEXTURES_TEXT2D = SKIN_TEXTURES + "/Text2D";
	public const string SKIN_TEXTURES_TEXT3D = SKIN_TEXTURES + "/Text3D";

	//postfix
	public const string SKIN_POSTFIX_LTR = LTR;
	public const string SKIN_POSTFIX_RTL = RTL;

	//skin names
	public const string SKIN_SKINNAME_LTR = "Skin LTR";
	public const string SKIN_SKINNAME_RTL = "Skin RTL";
	public const string SKIN_SKINNAME_TESTMODE = "Skin TestMode";

	//font
	public const string SKIN_FONTS = "Fonts";
	public const string SKIN_FONTNAME_REGULAR = "Font Regular";
	public const string SKIN_FONTNAME_BOLD = "Font Bold";

	//Font
	public const string SKIN_FONT_REGULAR = SKIN_FONTS + "/" + SKIN_FONTNAME_REGULAR;
	public const string SKIN_FONT_BOLD = SKIN_FONTS + "/" + SKIN_FONTNAME_BOLD;

	//settings
	public const string SKIN_SETTINGSNAME = "Settings";

	//path for TestMode skin
	public const string SKIN_TESTMODE = SKIN_GUI_SKINS + "/" + SKIN_SKINNAME_TESTMODE;

	//skinID
	public const string SKIN_DEFAULT_ID = "Default";

	//SkinHolder
	//GUI depth belongs to low values
	public const int GUI_DEPTH_CONTROLBAR = -300;

	/// <summary>
	/// The toolbar and window depths are float while the rest are int, so assigning these two to an
	/// int property needs an explicit cast.
	/// </summary>
	public const float GUI_DEPTH_TOOLBAR = -299;
	public const int GUI_DEPTH_THUMBNAIL = -200;
	public const int GUI_DEPTH_POPUPMENU = -150;
	public const int GUI_DEPTH_SUBMENU = -149;
	/// <summary>
	/// -148 places the watermark directly behind the submenu at -149 and in front of pages at -100.
	/// </summary>
	public const int GUI_DEPTH_WATERMARK = -148; //watermark is indivisible part of the popup menu!
	public const int GUI_DEPTH_PAGE = -100;
	public const int GUI_DEPTH_HINT = 0;
	public const float GUI_DEPTH_WINDOW = 100;
	public const int GUI_DEPTH_ZOOMBAR = 300;
	public const int GUI_DEPTH_CONTRASTBAR = 301;
	public const int GUI_DEPTH_MENUBUTTON = 302;

	//Virtual joystick
	public const string JOYSTICK_STICK_OBJECT = "Stick";
	public const string JOYSTICK_BACKGROUND_OBJECT = "Background";

	public const string JOYSTICK_OBJECT = "Virtual Joystick";
	public const string JOYSTICK_PREFAB = "Prefabs/Virtual Joystick/Virtual Joystick";

	public const string JOYSTICK_STICK_TEXTURE = "Virtual Joystick Stick";
	public const string JOYSTICK_BACKGROUND_TEXTURE = "Virtual Joystick Background";

	/// <summary>
	/// The stick at 91 is one above its background at 90, so the two layers keep a fixed order.
	/// </summary>
	public const float JOYSTICK_BG_DEPTH = 90;
	public const float JOYSTICK_STICK_DEPTH = 91;
	public const int JOYSTICK_CLICK_CORRECTION = 6; //px, safe to sign less error at immitation joystick

	/// <summary>
	/// Alignment strings in lower case; they match the left, center and right joystick settings ids
	/// only by meaning, not by text.
	/// </summary>
	public const string JOYSTICK_ALIGN_LEFT = "left";
	public const string JOYSTICK_ALIGN_CENTER = "center";
	public const string JOYSTICK_ALIGN_RIGHT = "right";

	//ToolButton
	//types
	public const string TB_TYPE_BUTTON = "button";
	public const string TB_TYPE_SLIDER = "slider";

	//prefix(es)
	public const string TB_IMAGE_PREFIX = "GUI Tool Button Icon";
	public const string TB_IMAGE_POSTFIX_RTL = RTL;

	//ids
	public const string TB_ID_VOLUME = "Volume";
	public const string TB_ID_ROTATING = "Rotating";
	public const string TB_ID_PANNING = "Panning";
	public const string TB_ID_TEXTS = "Texts";
	public const string TB_ID_INFO = "Info";
	public const string TB_ID_HELP = "Help";
	public const string TB_ID_RELATED = "Related";
	public const string TB_ID_MENU3D = "Menu3D";
	public const string TB_ID_SETTINGS = "Settings";
	public const string TB_ID_DRAGDROP = "DragDrop"; //deprecared
	public const string TB_ID_SCREENSHOT = "Screenshot";
	public const string TB_ID_MUSIC = "Music";
	public const string TB_ID_WEBMENU = "WebMenu"; //deprecared

	//button
	//types
	public const string CB_TYPE_BUTTON = "button";
	public const string CB_TYPE_BUTTON_FIXED = "fixed";
	public const string CB_TYPE_BUTTON_STRETCHED = "stretched";
	public const string CB_TYPE_SEPARATOR = "separator";
	public const string CB_TYPE_IMAGE = "image";

	//styles
	public const string CB_STYLE_NARRANIM = "narranim";         //deprecated
	public const string CB_STYLE_NARRATION = "narration";
	public const string CB_STYLE_ANIMATION = "animation";
	public const string CB_STYLE_QUIZGAME = "quizgame";
	public const string CB_STYLE_OTHERGAME = "othergame";
	public const string CB_STYLE_TIMELINE = "timeline";         //deprecated
	public const string CB_STYLE_WALKING = "walking";           //deprecated
	public const string CB_STYLE_GLOBE = "globe";               //deprecated
	public const string CB_STYLE_RELATED = "related";
	public const string CB_STYLE_CUSTOM = "custom";

	//image type:style
	public const string CB_IMAGE_STYLE_NORMAL = "normal";
	public const string CB_IMAGE_STYLE_SEPARATED = "separated";

	//separator style
	public const string CB_SEPARATOR_STYLE_SPACE = "space";
	public const string CB_SEPARATOR_STYLE_LINE = "line";

	//param
	public const string CB_IMAGE_PREFIX = "GUI Control Button Icon";
	public const string CB_ICON_PREFIX = "GUI Control Button Image";
	/// <summary>
	/// Font size percentages for Japanese: 30 for control buttons, 15 for the popup menu and the
	/// submenu.
	/// </summary>
	public const int CB_FONT_PERCENT_JAPAN = 30;

	//thumbnail
	public const string THUMBNAIL_PREFIX = "Thumbnail";
	/// <summary>
	/// Thumbnail size 110 × 68.
	/// </summary>
	public const int THUMBNAIL_WIDTH = 110;
	public const int THUMBNAIL_HEIGHT = 68;

	//control icon
	//type
	public const string CI_TYPE_ADDTASK = "AddTask";
	public const string CI_TYPE_GIVETASK = "GiveTask";
	public const string CI_TYPE_VR = "VR";

	//style
	public const string CI_STYLE_IMAGE = CB_TYPE_IMAGE;
	public const string CI_STYLE_INFO = "info";
	public const string CI_STYLE_MAP = "map";
	public const string CI_STYLE_TABLE = "table";
	public const string CI_STYLE_LAYER = "layer";
	public const string CI_STYLE_CUT = "cut";
	public const string CI_STYLE_DATAFILTER = "dataFilter";
	public const string CI_STYLE_SEARCH = "search";
	public const string CI_STYLE_ADDTASK = "addTask";
	public const string CI_STYLE_VR = "vr";
	public const string CI_STYLE_CUSTOM = "custom";

	//prefix
	public const string CI_IMAGE_PREFIX = "GUI Control Icon";    //deprecated

	//Popup Menu
	public const int PM_SUBMENU_CLICK_WIDTH = 25;
	public const int PM_FONT_PERCENT_JAPAN = 15;

	//popup menu item
	//type
	public const string PMI_TYPE_COMMON = "common";
	public const string PMI_TYPE_SLIDER = "slider";

	//prefix
	public const string PMI_IMAGE_PREFIX = "GUI Popup Menu Icon";
	public const string PMI_IMAGE_POSTFIX_RTL = RTL;

	//ids
	public const string PMI_ID_VOLUME = TB_ID_VOLUME;
	public const string PMI_ID_PANNING = TB_ID_PANNING;
	public const string PMI_ID_ROTATING = TB_ID_ROTATING;
	public const string PMI_ID_DRAWING = "Drawing";
	public const string PMI_ID_TEXTTOSPEECH = "TextToSpeech";
	public const string PMI_ID_TEXTS = "Texts";
	public const string PMI_ID_TEXTMODE = "TextMode";
	public const string PMI_ID_TEXTGAME = "TextGame";
	public const string PMI_ID_INFO = TB_ID_INFO;
	public const string PMI_ID_HELP = TB_ID_HELP;
	public const string PMI_ID_RELATED = TB_ID_RELATED;
	public const string PMI_ID_MENU3D = TB_ID_MENU3D;
	public const string PMI_ID_LANGUAGES = "Languages";
	public const string PMI_ID_SETTINGS = TB_ID_SETTINGS;

	//Submenu
	public const int SM_FONT_PERCENT_JAPAN = 15;    //shall be smaller

	//submenu item
	//prefix
	public const string SMI_IMAGE_PREFIX = "GUI Submenu Icon";
	/// <summary>
	/// Left, Right and RTL postfixes for submenu icon names.
	/// </summary>
	public const string SMI_IMAGE_POSTFIX_LEFT = "Left";
	public const string SMI_IMAGE_POSTFIX_RIGHT = "Right";
	public const string SMI_IMAGE_POSTFIX_RTL = RTL;
	
	//skins
	public const string SMI_DEFAULT_ICON_ID = "Default";

	//type
	public const string SMI_TYPE_COMMON = "common";
	public const string SMI_TYPE_DOUBLEICON = "doubleicon";
	public const string SMI_TYPE_DOUBLESIZEDICON = "doublesizedicon";

	//ids
	public const string SMI_ID_TEXTMODECOMMON = "TextModeCommon";
	public const string SMI_ID_TEXTMODEEXTRA = "TextModeExtra";
	public const string SMI_ID_TEXTS = PMI_ID_TEXTS;
	public const string SMI_PREFIX_TEXTS = PMI_ID_TEXTS + "_";
	public const string SMI_TEXTS_MEASURE = "%";
	public const string SMI_ID_LANGUAGES = PMI_ID_LANGUAGES;
	public const string SMI_PREFIX_LANGUAGES = PMI_ID_LANGUAGES + "_";
	
	//ExericseExportManager
	public const string EE_WINDOW_ID = "WindowExerciseExport";  //UFOLY ID-a

	//ids
	public const string EE_ID_CHOICE = "Choice";
	public const string EE_ID_PLACE = "Place";
	public const string EE_ID_YESNO = "YesNo";
	public const string EE_ID_COMPLETE = "Complete";
	public const string EE_ID_PAIR = "Pair";
	public const string EE_ID_RELATED = "Related";  //deprecated
	public const string EE_ID_QUIZ = "Quiz";

	//prefix
	public const string EE_IMAGE_PREFIX = "GUI Window Exercise Export Item Icon";    //unused

	//PageHolder
	//Page
	public const float PAGE_SCROLLBAR_SIZE = 500;    //the scrollbar of the textlabel
	/// <summary>
	/// PAGE_ID_INFO resolves to "info" and PAGE_ID_RELATED to "related" through aliases. The style
	/// names resolve to "Page Light" and "Page Dark".
	/// </summary>
	public const string PAGE_ID_HELP = "help";
	public const string PAGE_ID_INFO = CI_STYLE_INFO;
	public const string PAGE_ID_RELATED = CB_STYLE_RELATED;
	public const string PAGE_ID_SETTINGS = "settings";
	public const string PAGE_ID_EXPORT = "export"; //deprecated
	public const string PAGE_PREFIX = "Page";
	public const string PAGE_STYLE_LIGHT = PAGE_PREFIX + " Light";
	public const string PAGE_STYLE_DARK = PAGE_PREFIX + " Dark";

	//Setting
	//settingItem
	//types
	public const string SETTING_TYPE_TOGGLE = "toggle";
	public const string SETTING_TYPE_SLIDER = "slider";

	//groups
	public const string SETTING_GROUP_ID_FONTSIZE = "FontSizeGroup";
	public const string SETTING_GROUP_ID_SKINSIZE = "SkinSizeGroup";
	public const string SETTING_GROUP_ID_LANGUAGES = "LanguagesGroup";
	public const string SETTING_GROUP_ID_ANAGLYPH = "AnaglyphGroup";
	public const string SETTING_GROUP_ID_CONTRAST = "ContrastGroup";
	public const string SETTING_GROUP_ID_DEMO = "DemoGroup";
	public const string SETTING_GROUP_ID_PERFORMANCE = "PerformanceGroup";
	public const string SETTING_GROUP_ID_SKINS = "SkinsGroup"; //deprecated?
	public const string SETTING_GROUP_ID_JOYSTICK = "JoystickGroup"; //deprecated
	
	//ids
	public const string SETTING_ID_FONTSIZE = "FontSize";             //icon bound
	/// <summary>
	/// Prefixes end in "_" and the measures are "%", so a font size item name takes the form
	/// "FontSize_" followed by a value.
	/// </summary>
	public const string SETTING_PREFIX_FONTSIZE = "FontSize_";   //image bound
	public const string SETTING_FONTSIZE_MEASURE = "%";
	public const string SETTING_ID_SKINSIZE = "SkinSize";         
	public const string SETTING_PREFIX_SKINSIZE = "SkinSize_";  	   //image bound
	public const string SETTING_SKINSIZE_MEASURE = "%";
	public const string SETTING_ID_LANGUAGES = PMI_ID_LANGUAGES;             
	public const string SETTING_PREFIX_LANGUAGES = PMI_ID_LANGUAGES + "_";   //image bound, language codes
	public const string SETTING_ID_ANAGLYPH = "Anaglyph";
	public const string SETTING_ID_SPLIT = "Split";
	public const string SETTING_ID_NO_STEREOSCOPY = "NoStereoscopy";
	public const string SETTING_ID_CONTRAST = "Contrast";
	public const string SETTING_ID_DEMO = "Demo";
	/// <summary>
	/// Three performance levels, each with its own id string.
	/// </summary>
	public const string SETTING_ID_PERFORMANCE_LOW = "PerformanceLow";
	public const string SETTING_ID_PERFORMANCE_MEDIUM = "PerformanceMedium";
	public const string SETTING_ID_PERFORMANCE_HIGH = "PerformanceHigh";
	public const string SETTING_ID_SKINS = "Skins";          //deprecated
	public const string SETTING_PREFIX_SKINS = "Skins_";//deprecated
	public const string SETTING_ID_JOYSTICK_LEFT = "JoystickLeft";
	public const string SETTING_ID_JOYSTICK_CENTER = "JoystickCenter";
	public const string SETTING_ID_JOYSTICK_RIGHT = "JoystickRight";

	//toggle image
	public const string SETTING_TOGGLE_IMAGE_PREFIX = "GUI Settings Toggle Icon";
	public const string SETTING_TOGGLE_IMAGE_NARRATED = "Narrated";


	//player preferences key names
	public const string PLAYERPREFS_USER_SELECTED_LANG = "user_selected_lang";
	public const string PLAYERPREFS_USER_SELECTED_SKIN = "user_selected_skin";
	public const string PLAYERPREFS_LAST_TELRILIA_SESSION_ID = "last_telrilia_session_id";
	public const string PLAYERPREFS_PROXY_SERVER = "RENDERPLAYER_PS";
	public const string PLAYERPREFS_PROXY_USERNAME = "RENDERPLAYER_PU";
	public const string PLAYERPREFS_PROXY_PASSWORD = "RENDERPLAYER_PP";
	public const string PLAYERPREFS_BETA_TEST = "RENDERPLAYER_BETA_TEST";
	public const string PLAYERPREFS_BASE_URL = "RENDERPLAYER_BASE_URL";
	public const string PLAYERPREFS_AUTH_BASE_URL = "RENDERPLAYER_AUTH_BASE_URL";

	//Help
	//replace
	public const string HELP_REPLACE_PLUGINLINK = "%pluginLink%";
	public const string HELP_REPLACE_EMAILLINK = "%emailLink%";
	public const string HELP_REPLACE_VERSION_ASSET = "%versionAsset%";      //version of unity project
	public const string HELP_REPLACE_VERSION_3D = "%version3D%";            //version of unity project
	public const string HELP_REPLACE_TITLE_3D = "%title3D%";                //name of unity project

	//image
	public const string HELP_IMAGE_PREFIX = "GUI Help";

	//identifiers
	public const string HELP_ITEM_IDENTIFIER = "helpItem";
	/// <summary>
	/// Help item identifiers and the D and M postfixes for desktop and mobile variants.
	/// </summary>
	public const string HELP_ITEM_LINK = "nolang_link";
	public const string HELP_ITEM_LINK_POSTFIX_TEXT = "text";
	public const string HELP_ITEM_LINK_POSTFIX_IMAGE = "image";
	public const string HELP_ITEM_POSTFIX_DESKTOP = "D";
	public const string HELP_ITEM_POSTFIX_MOBILE = "M";

	//Window
	public const int WINDOW_MINIMUM_WIDTH = 40;
	public const int WINDOW_MINIMUM_HEIGHT = 40;
	public const int PLAYER_MINIMUM_WIDTH = 100;
	public const int PLAYER_MINIMUM_HEIGHT = 15;

	//SoundPlayerLeadAnimation
	public const string SOUND_PLAYER_LEAD_AMIMATION_PREFAB = "Prefabs/Sound Player/Sound Player Lead Animation";
	public const string SOUND_PLAYER_LEAD_AMIMATION_OBJECT = "Sound Player Lead Animation";

	//hint

	public const int HINT_DEFAULT_WIDTH = 350;

	//string
	//trashcan
	public const string STRING_EMPTY = "";

	/// <summary>
	/// Three ASCII periods, not the single ellipsis character.
	/// </summary>
	public const string STRING_TRIPLE_DOTS = "...";

	public const string TITLE_TEXT_SEPARATOR = "-";

	/// <summary>
	/// U+2009 thin space, narrower than CONVERTER_CHAR_SPACE.
	/// </summary>
	public const string STRING_THIN_SPACE = "\u2009"; // UNICODE character

	//VR
	public const string VR_MASK_TEXTURE = "Textures/VR/vrmask";
	public const string VR_UI_PREFAB = "Prefabs/VrHelp/VR_UI";
	public const string VR_HELP_PREFAB = "Prefabs/VrHelp/VrHelpUI";
	public const string VR_WARNING_PREFAB = "Prefabs/VrHelp/VrWarningUI";
	public const string VR_WARNING_ACCEPTED = "VRWarningAccepted";

	//Icon texture
	public const string DRW_TEXTURE_PREFIX = "GUI Draw";

	//Shader
	//path
	public const string SHADER_PATH = "Hidden/QUANOVEX";
	
	//shader to once connect shaders
	public const string SHADER_ANAGLYPH = SHADER_PATH + "/Anaglyph";
	/// <summary>
	/// Every shader name starts with the Hidden folder from SHADER_PATH, which Unity leaves out of
	/// the material shader menu. The AOT and plain Text3D variants are separate shader names.
	/// </summary>
	public const string SHADER_ANAGLYPH_MOBILE = SHADER_PATH + "/AnaglyphMobile";
	public const string SHADER_ANAGLYPH_3DTV = SHADER_PATH + "/Anaglyph3DTV";
	public const string SHADER_CONTRAST = SHADER_PATH + "/ExtraContrast";
	public const string SHADER_CLEARALPHA = SHADER_PATH + "/ClearAlpha";
	public const string SHADER_LINE = SHADER_PATH + "/LineShader";
	public const string SHADER_TEXT3D_NORMAL_AOT = SHADER_PATH + "/Text 2.5D Normal";
	public const string SHADER_TEXT3D_BACKGROUND_AOT = SHADER_PATH + "/Text 2.5D Background";
	public const string SHADER_TEXT3D_NORMAL = SHADER_PATH + "/Text3DNormal";
	public const string SHADER_TEXT3D_SHADOWED = SHADER_PATH + "/Text3DShadowed";
	public const string SHADER_TEXT3D_BACKGROUND = SHADER_PATH + "/Text3DBackground";
	public const string SHADER_HINT3D_NORMAL = SHADER_PATH + "/Text3DHintNormal";
	public const string SHADER_HINT3D_SHADOWED = SHADER_PATH + "/Text3DHintShadowed";



	//CONVERTER CONSTANTS

	//WordWrap

	public const int CONVERTER_RTL_WORDWRAP_STEP = 2;

	//HTML Converter
	public static string[] HTML_CLOSING_TAGS = new[] { "</h1>", "</h2>", "</h3>", "</h4>", "</p>" };
	/// <summary>
	/// Parallel arrays of equal length eight: the tag at index n maps to the tag at index n of the
	/// other array. Both "&lt;em&gt;" and "&lt;i&gt;" become "[i]", and both "&lt;strong&gt;" and
	/// "&lt;b&gt;" become "[b]", so the two arrays must keep the same length and order.
	/// </summary>
	public static string[] HTML_TAGS = new[] { "<em>", "</em>", "<i>", "</i>", "<strong>", "</strong>", "<b>", "</b>" };
	public static string[] HTML_UNITY_TAGS = new[] { "[i]", "[/i]", "[i]", "[/i]", "[b]", "[/b]", "[b]", "[/b]" };

	//AraComma Converter
	public const string CONVERTER_CHAR_SPACE = " ";
	public const string CONVERTER_CHAR_ZWSP = "\u200B"; //zero-width space character

	//NumberConverter
	public const string CONVERTER_ARAB_NUMBERS = "٠١٢٣٤٥٦٧٨٩";
	public const string CONVERTER_PERSIAN_NUMBERS = "۰۱۲۳۴۵۶۷۸۹";

	//XmlCoverter
	public const char XML_TAG_START = '<';
	public const char XML_TAG_END = '>';
	public const char XML_SPACE = ' ';
	public const char XML_QUOTE = '"';
	public const char XML_SLASH = '/';
	public const char XML_EQUALS = '=';
	public const string XML_BEGIN_QUOTE = "=\"";

	//SubscriptConverter
	//base characters
	public const string HTML_CHARS = "+-0123456789";
	//sub codes "+-0123456789"
	public const string HTML_SUBS = "₊₋₀₁₂₃₄₅₆₇₈₉";
	//sup codes "+-0123456789"
	public const string HTML_SUPS = "⁺⁻⁰¹²³⁴⁵⁶⁷⁸⁹";

	//QualityManager
	public static string[] PERFORMANCE_IMAGE_EFFECTS = new []{"AntialiasingAsPostEffect","Bloom","BloomAndLensFlares","BlurEffect","CameraInfo","CameraMotionBlur","ColorCorrectionCurves","ColorCorrectionEffect","ColorCorrectionLut","ContrastEnhance","ContrastStretchEffect","Crease","DepthOfField34","DepthOfFieldScatter","EdgeDetectEffect","EdgeDetectEffectNormals","Fisheye","GlobalFog","GlowEffect","GrayscaleEffect","ImageEffectBase","ImageEffects","MotionBlur","NoiseAndGrain","NoiseEffect","PostEffectsBase","PostEffectsHelper","Quads","ScreenOverlay","SepiaToneEffect","SSAOEffect","SunShafts","TiltShift","Tonemapping","Triangles","TwirlEffect","Vignetting","VortexEffect"};
	
	/// <summary>
	/// This name also appears in PERFORMANCE_IMAGE_EFFECTS.
	/// </summary>
	public const string PERFORMANCE_SSAO_EFFECT = "SSAOEffect";
	/// <summary>
	/// The thresholds 3200 × 1800 are compared against a screen width and height.
	/// </summary>
	public const int PERFORMANCE_AA_DISABLE_MIN_WIDTH = 3200;
	public const int PERFORMANCE_AA_DISABLE_MIN_HEIGHT = 1800;
	/// <summary>
	/// Resolution divisors: a 3840 width gives 3840 / 2 = 1920 for medium and 3840 / 1.5 = 2560 for
	/// low.
	/// </summary>
	public const float PERFORMANCE_MEDIUM_RESOLUTION_DIVISOR = 2f;
	public const float PERFORMANCE_LOW_RESOLUTION_DIVISOR = 1.5f;
	
	//MAP
	public const string MAP_XML_TITLE_ATTRIBUTE = "cim";    //unused constant for the circular hint!
	
	/// <summary>
	/// A texture name, unlike the attribute names around it.
	/// </summary>
	public const string BUTTON_TEXTURE_NEXT = "GUI Button Next";
	
	//QUIZ
	public const string QUIZ_XML_TITLE_ATTRIBUTE = "cim";    //unused constant for the circular hint!
	/// <summary>
	/// The 26 upper-case Latin letters; index 0 is "A" and index 25 is "Z".
	/// </summary>
	public const string QUIZ_ABC_LETTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

	//Remote area
	public const string QUIZ_BUTTON_TEXTURE_PREFIX = "GUI Quiz State Button";
	/// <summary>
	/// Suffixes for quiz state button texture names, paired with QUIZ_BUTTON_TEXTURE_PREFIX.
	/// </summary>
	public const string QUIZ_BUTTON_TEXTURE_CORRECT = "Correct";
	public const string QUIZ_BUTTON_TEXTURE_NEXT = "Next";
	public const string QUIZ_BUTTON_TEXTURE_WAITING = "Waiting";
	public const string QUIZ_BUTTON_TEXTURE_WRONG = "Wrong";
	public const string QUIZ_BUTTON_TEXTURE_RESTART = "Restart";
	/// <summary>
	/// Both this and TEXTGAME_MAXQUESTION are 5, but they are separate constants.
	/// </summary>
	public const int QUIZ_REQUIRED_QUESTIONS = 5;
	
	//EVALUATE
	public const string EVALUATE_XML_TITLE_ATTRIBUTE = "cim";   //unused constant for the circular hint!

	//Exceptions
	//- gameobject name
	public static string[] EVALUATE_INTERNAL_EXCEPTIONS =
	{
		"ertekeles_kivalo_foldrajz_02",
		"ertekeles_kivalo_magyar_tort_02"
	};
	
	//DRAG AND DROP GAME
	public const string DND_EXPORT_OBJECT = "export";

	//ObjectId prefix for the dndex object
	public const string DND_EXPORT_MANAGER_OBJECT = "Export Manager";
	/// <summary>
	/// A component type name as a string, next to the object name on the line above.
	/// </summary>
	public const string DND_EXPORT_MANAGER_COMPONENT = "ExportManager";

	//CONFIG NARRATION PHASE MANAGER
	public const string CONFIG_NARRATION_PHASE_MANAGER_LANGUAGE_ID_ATTRIBUTE = "id";
	/// <summary>
	/// XML attribute names and type values for the narration phase config file named by
	/// FILENAME_CONFIG_NARRATION_PHASE_MANAGER.
	/// </summary>
	public const string CONFIG_NARRATION_PHASE_MANAGER_NARRATION_LENGTH_ATTRIBUTE = "length";
	public const string CONFIG_NARRATION_PHASE_MANAGER_FROM_ATTRIBUTE = "from";
	public const string CONFIG_NARRATION_PHASE_MANAGER_SKIP_ATTRIBUTE = "skip";
	public const string CONFIG_NARRATION_PHASE_MANAGER_TYPE_ATTRIBUTE = "type";
	public const string CONFIG_NARRATION_PHASE_MANAGER_TYPE_STRETCH = "stretch";
	public const string CONFIG_NARRATION_PHASE_MANAGER_TYPE_BEGIN = "begin";
	public const string CONFIG_NARRATION_PHASE_MANAGER_TYPE_END = "end";

	//EXERCISE MANAGER

	//Info pages

	public const int EXERCISE_INFOPAGE_BOLD_CHARACTER_LIMIT = 20;

	

	//BOARD GAME

	public const int BOARD_GAME_REQUIRED_HINT_NUMBER = 10;
	
	
			
	//WDialogManager
	//Ids	
	public const string WDIALOG_QUITWINDOW = "quitWindow";
	/// <summary>
	/// Dialog ids in camelCase. Each must be unique, since two dialogs sharing a string would be
	/// indistinguishable by id.
	/// </summary>
	public const string WDIALOG_BACK_TO_MENU3D_WINDOW = "backToMenu3DWindow";
	public const string WDIALOG_NAVIGATE_TO_MENU3D_WINDOW = "navigateToMenu3DWindow";
	public const string WDIALOG_OPEN_RELATED = "openRelatedDialog";
	public const string WDIALOG_LOAD_FAILED_WINDOW = "loadFailedDialog";
	public const string WDIALOG_NARRATION_LOADING_WINDOW = "narrationLoadingDialog";
	public const string WDIALOG_GALVODEX_FREE_LIMIT_REACHED = "galvodexFreeLimitReachedDialog";
	public const string WDIALOG_GALVODEX_OPEN_PREMIUM = "galvodexOpenPremiumContentDialog";
	public const string WDIALOG_GALVODEX_REGISTER_ACCOUNT = "galvodexRegisterNewAccountDialog";
	public const string WDIALOG_ACCESS_FORBIDDEN = "accessForbiddenDialog";
	public const string WDIALOG_UNKNOWN_ERROR_CONTACT = "unknownErrorContactDialog";
	public const string WDIALOG_BIG_SCREEN = "bigScreenDialog";
	public const string WDIALOG_BIG_SCREEN_BOOK_LICENCE = "bigScreenBookLicenceDialog"; 
	public const string WDIALOG_BIG_SCREEN_STUDENT = "bigScreenStudentDialog";
	public const string WDIALOG_BIG_SCREEN_FREE_USER = "bigScreenFreeUserDialog";
	public const string WDIALOG_CRITICAL_UPDATE = "criticalUpdateDialog";
	public const string WDIALOG_COMMON_UPDATE = "commonUpdateDialog";
	public const string WDIALOG_UPDATE_FAILED = "updateFailedDialog";
	
	//Keywords
	public const string WDIALOG_TITLEMSG = "titleMessage";
	/// <summary>
	/// Keyword names for the parts of a dialog: the title, message and three buttons.
	/// </summary>
	public const string WDIALOG_DIALOGMSG = "dialogMessage";
	public const string WDIALOG_YESBUTTON = "yesButton";
	public const string WDIALOG_NOBUTTON = "noButton";
	public const string WDIALOG_CANCELBUTTON = "cancelButton";
	
	//QUIT SCREEN ERROR
	public const string QUIT_SCREEN_OBJECT = "QuitScreenPrefab";
	/// <summary>
	/// The quit screen object name and a second name used alongside it.
	/// </summary>
	public const string QUIT_SCREEN_DOQUITSCREEN = "DoQuitScreen";

	//ManagerBundle
	//bundle map

	public static string[] CATEGORIES =
	{
		"ANY,irodalom,nyelvtan",
		"BIO,allat,ember,micro,noveny",
		"ENK,hangszer",
		"FIZ,elektro,kvantum,mechanika,relativitas,termo",
		"FOL,altalanos,regionalis,tarsadalom,termeszet",
		"KEM,fizikai,szerves,szervetlen",
		"MAT,algebra,analizis,diszkretmat,geometria,halmazelmelet,logika,szamelmelet,valszam",
		"MOZ,menu,kerdes_teszt_ng,tool",
		"TCH,energia,gyartas,kozlekedes",
		"TER,anyagok,elovilag,tajekozodas,testunk",
		"TOR,kozepkor,modernkor,okor,oskor,ujkor",
		"VIZ,kozepkor,modernkor,okor,oskor,ujkor"
	};
	
	//camera keys
	public static KeyCode[] CAMERA_KEYS =
	{
		KeyCode.Alpha0,
		KeyCode.Alpha1,
		KeyCode.Alpha2,
		KeyCode.Alpha3,
		KeyCode.Alpha4,
		KeyCode.Alpha5,
		KeyCode.Alpha6,
		KeyCode.Alpha7,
		KeyCode.Alpha8,
		KeyCode.Alpha9,
		KeyCode.Keypad0,
		KeyCode.Keypad1,
		KeyCode.Keypad2,
		KeyCode.Keypad3,
		KeyCode.Keypad4,
		KeyCode.Keypad5,
		KeyCode.Keypad6,
		KeyCode.Keypad7,
		KeyCode.Keypad8,
		KeyCode.Keypad9
	};

	/*
You need to balance the .bundle package. The content of the package should be:
 - the bundle itself with his dependecy files (dependency files are the manifest, and the dll of unity)
 - the html files defines in the DB or in the TXT
 - the .h3d languagefile
*/
	public const string BUNDLE_SCRIPTVERSION_JSON_KEY = "ScriptVersion";
	/// <summary>
	/// JSON keys are matched case-sensitively, so these strings must match the key text in the file
	/// exactly.
	/// </summary>
	public const string BUNDLE_BUILDTARGET_JSON_KEY = "BuildTargetExtensions";
	public const string BUNDLE_ONLYEXTERNAL_JSON_KEY = "BuildOnlyExternalBundles";
	public const string BUNDLE_COPYUDRIVE_JSON_KEY = "CopyBundlesToUDirve";

	//M3D Bundle File Extension

	public const string BUNDLE_EXT_ANDROID = ".a3d";
	public const string BUNDLE_DIRECTORY_ANDROID = "/android";
	public const string BUNDLE_EXT_IOS = ".i3d";
	public const string BUNDLE_DIRECTORY_IOS = "/ios";


	public const string BUNDLE_EXT_STANDALONE = ".d3d";
	public const string BUNDLE_DIRECTORY_STANDALONE = "/desktop";

	public const string BUNDLE_EXT_WEBPLAYER = ".w3d";
	public const string BUNDLE_DIRECTORY_WEBPLAYER = "/webplayer";

	//Bundle Asset Type constants

	public const string BUNDLE_MAIN_DIR = "_bundles";

	/// <summary>
	/// Asset type markers with leading underscores. BUNDLE_LANGNARRS also ends in "_", so a name
	/// can follow it directly.
	/// </summary>
	public const string BUNDLE_LANGTEXT = "_LangText";
	public const string BUNDLE_LANGNARRS = "_LangNarr_";
	public const string BUNDLE_PROJECTASSET = "_ProjectAsset";

	/// <summary>
	/// Directory fragments start with "/" and BUNDLE_SCENE_PREFIX ends in "_", so each joins to its
	/// neighbour without a separator.
	/// </summary>
	public const string BUNDLE_SUB_DIR = "/bundle_s";

	//Bundle Serving Directory Names

	public const string BUNDLE_MAINBUNDE_DIR = "/MainBundle";
	public const string BUNDLE_LANGTEXT_DIR = "/LanguageText";
	public const string BUNDLE_LANGNARRS_DIR = "/LanguageNarrs";
	public const string BUNDLE_PROJECTASSETS_DIR = "/ProjectAssets";
	public const string BUNDLE_SCENE_PREFIX = "bundle_";

	//JsonDataConverter
	
	public const string JSONDATACONVERTER_PASSED_TELRILIAJSON_TEMPLATE = "Text/JsonDataConverter/PassedTelriLiaJsonTemplate";
	public const string JSONDATACONVERTER_PASSED_TELRILIAJSON_SERVICE_TEMPLATE = "Text/JsonDataConverter/PassedTelriLiaJsonServiceTemplate";
	
	
	//RENDERPLAYER
	public const string RENDERPLAYER_UNIQUE_NAME = "RENDERPLAYER_MANAGER";
	public const string RENDERPLAYER_CLEAR_CACHE = "ClearOfflineBundlesOnNextAction";
	public const string RENDERPLAYER_NEW_ASSETBUNDLE_LOAD_REQUEST = "NewAssetBundleLoadRequest";

	//version id in guid
	//deprecated
	public const string RENDERPLAYER_VERSION_ID = "m3dplayer_version";

	//DESKTOP-TABLET-MOBILE distinctions
	public const float TABLET_MINIMUM_PHYSICAL_SCREEN_SIZE = 7f;
	public const int QUALIY_SETTINGS_MEDIUM_PIXEL_COUNT = 4000000;
	public const int QUALIY_SETTINGS_LOW_PIXEL_COUNT = 2000000;
	public const float MAXIMUM_PHYSICAL_SCREEN_SIZE = 30;

}
