/*
 * Holds one shared, static reference for each service or manager, so any script can reach them as
 * k.name without a scene lookup. Every field starts as null and nothing in this class assigns one,
 * so each must be set before it is used. Reading a member through a field that is still null
 * throws a NullReferenceException. Because the fields are static, they belong to the type rather
 * than to a component instance, and every k component in the scene sees the same values.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Static/k")]
public class k : kAsset {

	#region FIELDS

	// services and managers...
	public static kAnaglyph anaglyph = null;
	public static kAnimations animations = null;
	public static kActivityLogger activityLogger = null;
	public static kAudioListener audioListener = null;
	public static kCameraManager cameraManager = null;
	public static CameraSensorInterface cameraSensorInterface = null;
	public static kConstants constants = null;
	public static kContrast contrast = null;
	public static kContrastBar contrastBar = null;
	public static kControl control = null;
	public static kControlBar controlBar = null;
	public static kControlButtons controlButtons = null;
	public static kControlIcons controlIcons = null;
	public static kConverter converter = null;
	public static kData data = null;
	public static kDataSource dataSource = null;
	public static DbInitData dbinitData = null;
	public static kDownloadManager downloadManager = null;
	public static XMLData xmlData = null;
	public static ConfigData configData = null;
	public static LanguageData languageData = null;
	public static GUITextDataManager guiTextDataManager = null;
	public static kDragDrop dragDrop = null;
	public static kDrawTool drawTool = null;
	public static kEvents events = null;
	public static kExecuteInEditMode executeInEditMode = null;
	public static kExportPage exportPage = null;
	public static kExternal external = null;
	public static kFps fps = null;
	public static kFpsClickArrow fpsClickArrow = null;
	public static kGlobals globals = null;
	public static kGUIManager guiManager = null;
	public static JsonDataConverter jsonDataConverter = null;
	public static kHacks hacks = null;
	public static kHelpPage helpPage = null;
	public static kHTML html = null;
	public static kImageDrop imageDrop = null;
	public static kInfos infos = null;
	public static kInfoPage infoPage = null;
	public static kInput input = null;
	public static kJson json = null;
	public static LanguageElementConnections languageElementConnections = null;
	public static kLinks links = null;
	public static kLoader loader = null;
	public static kLog log = null;
	public static kLogMessages logMessages = null;
	public static kLogProjectData logProjectData = null;
	public static kLogUsers logUsers = null;
	public static kMenuButton menuButton = null;
	public static kMenuButtonBar menuButtonBar = null;
	public static TelriLiaJsonInspector telriLiaJsonInspector = null;
	public static GalvoDexSceneAccessManager galvoDexSceneAccessManager = null;
	public static kObjects objects = null;
	public static kPageManager pageManager = null;
	public static kPerformance performance = null;
	public static kPlatform platform = null;
	public static kPopupMenu popupMenu = null;
	public static kRelatedPage relatedPage = null;
	public static kRender render = null;
	public static kScenes scenes = null;
	public static kScreen screen = null;
	public static kScreenshotTool screenshotTool = null;
	/// <summary>
	/// Both self and service are typed kService and are separate fields, so setting one does not
	/// fill the other.
	/// </summary>
	public static kService self = null;
	public static ServiceData serviceData = null;
	public static kSettingsPage settingsPage = null;
	/// <summary>
	/// kVirtualJoystick reads this field through UsingOnGUI, both in Update once it is attached and
	/// in SetActive once its prefab parts exist. If the field is still null at either point, that
	/// call throws.
	/// </summary>
	public static kService service = null;
	public static kSiteLock siteLock = null;
	/// <summary>
	/// kVirtualJoystick.LoadTextures uses this to load skin textures when the development skin is
	/// off. Any exception there, including one from this field being null, is caught, and the
	/// joystick keeps its previous textures.
	/// </summary>
	public static kSkinManager skinManager = null;
	public static kSounds sounds = null;
	public static kSubmenu submenu = null;
	public static kSystemInfo systemInfo = null;
	public static kTemporary temporary = null;
	public static kTextToSpeech textToSpeech = null;
	public static kTestMode testMode = null;
	public static kTextGame textGame = null;
	public static kTextGameWindow textGameWindow = null;
	public static kTextHint textHint = null;
	public static kTextManager textManager = null;
	public static kThumbnail thumbnail = null;
	public static kToolBar toolBar = null;
	public static kToolButtons toolButtons = null;
	public static kUtils utils = null;
	public static kVersionInfo versionInfo = null;
	public static kVirtualJoystick virtualJoystick = null;
	public static kVR vr = null;
	public static kWatermark watermark = null;
	public static kWindowDialogManager windowDialogManager = null;
	public static WindowExerciseExport windowExerciseExport = null;
	public static kWindowManager windowManager = null;
	public static kXML xml = null;
	public static kZoom zoom = null;
	public static kZoomBar zoomBar = null;

	#endregion
}
