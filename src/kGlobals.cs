/*
 * Holds application-wide settings and state flags as static fields shared by every scene and
 * component. Its Awake puts most of them back to fixed defaults whenever an instance wakes.
 * kioskMode and telrilia are the only values Awake takes from another object. A field that Awake
 * does not assign keeps its value across scene loads.
 */
using UnityEngine;

[System.Serializable()]
[AddComponentMenu("Teltatix Assets NG/Service/Static/Globals")]
public class kGlobals : kAsset {

	public static bool accessForbidden;
	public static bool anaglyph;
	public static bool split;
	public static bool demo;
	/// <summary>
	/// Awake does not reset this field, the same as demo, so it carries over between scenes.
	/// </summary>
	public static bool demoVisible;
	public static bool dragDrop;
	public static bool dragDropVisible;
	public static bool drawing;
	public static bool drawingVisible;
	public static bool exercise;
	public static bool forcedMenu3DVisible;
	public static bool forcedRelatedVisible;
	/// <summary>
	/// Awake does not reset this field, so it stays as last set across scene loads.
	/// </summary>
	public static bool fullScreen;
	public static bool kioskMode;
	/// <summary>
	/// Awake sets this to 0 each time it runs.
	/// </summary>
	public static int lastSceneIndex;
	public static bool telrilia;
	public static bool galvodex;
	public static bool projectStarted;
	public static bool panning;
	public static bool renderPlayer;
	public static bool rotating;
	public static bool runsWithoutExternalData;
	public static bool sceneStarted;
	public static bool sceneStartedWithErrors;
	public static bool screenshot;
	public static bool screenshotVisible;
	public static bool textToSpeech;
	public static bool textToSpeechVisible;
	public static bool textsVisible;
	public static bool vr;
	public static bool vrHeadsetMode;
	public static bool offlineModeActive;

	public static bool anaglyphVisible = true;
	public static bool boardGame = true;	
	/// <summary>
	/// Awake does not reset this field, unlike anaglyphVisible and the other visibility flags
	/// around it.
	/// </summary>
	public static bool contrastVisible = true;
	/// <summary>
	/// Awake never resets contrast or its min and max, or accessForbidden, split, demo, galvodex
	/// and offlineModeActive. Values set in an earlier scene carry over.
	/// </summary>
	public static float contrast = 0.5f;
	public static float contrastMin = 0.4f;
	public static float contrastMax = 0.6f;
	public static string currentButtonId = "";
	public static bool doubleClick = true;
	public static float fontSize = 100f;
	public static bool fontSizeVisible = true;
	public static int frameRate = -1;
	public static bool helpVisible = true;
	public static bool infoVisible = true;
	public static bool joystickAlignVisible = true;
	public static JoystickHorizontalAlign joystickAlign = JoystickHorizontalAlign.Left;
	public static string languageId = "hu";
	public static bool languagesVisible = true;
	public static bool linksVisible = true;
	public static bool menuButtonVisible = true;
	public static bool menu3DVisible = true;
	public static bool music = true;
	public static bool musicVisible = true;
	public static string pageId = "";
	public static bool performanceVisible = true;
	public static PerformanceLevel performanceLevel = PerformanceLevel.High;
	public static bool popupMenuVisible = true;
	public static bool panningVisible = true;
	public static bool relatedVisible = true;
	public static bool rotatingVisible = true;
	public static bool rotationGesture = true;
	public static Color screenshotLineColor = new Color( 0f, 0f, 0f, 1f );
	public static Color screenshotTextColor = new Color( 0f, 0f, 0f, 1f );
	public static string secondaryLanguageId = "hu";
	public static bool secondaryLanguageVisible = true;
	public static bool settingsVisible = true;
	public static bool skinsVisible = true;
	public static string skinId = "Default";
	public static float skinSize = 1.0f;
	public static string startButtonId = "";
	public static bool textModesVisible = true;
	public static bool textGameVisible = true;
	/// <summary>
	/// The initializer sets this to true, but Awake sets it to false, so its value differs before
	/// and after the first Awake; textsVisible is false in both cases.
	/// </summary>
	public static bool texts = true;
	public static TextMode textMode = TextMode.Common;
	public static bool volumeVisible = true;
	public static float volume = 0.5f;
	public static bool vrVisible = true;
	public static bool webMenuVisible = true;
	public static string webMenuAddress = "";
	public static bool windowsVisible = true;
	public static bool zoomVisible = true;

	/// <summary>
	/// Awake does not reset this field, so it keeps whatever value it was given.
	/// </summary>
	public static bool useLocalFogSettings = true;

	/// <summary>
	/// Expects RenderPlayer.renderPlayer to be set before this runs, because kioskMode and telrilia
	/// are read from it.
	/// </summary>
	public virtual void Awake () {
		anaglyph = false;
		anaglyphVisible = true;
		boardGame = true;
		currentButtonId = "";
		dragDrop = false;
		dragDropVisible = false;
		drawing = false;
		drawingVisible = false;
		doubleClick = true;
		exercise = false;
		fontSize = 100f;
		fontSizeVisible = true;
		forcedMenu3DVisible = false;
		forcedRelatedVisible = false;
		frameRate = -1;
		helpVisible = true;
		infoVisible = true;
		joystickAlignVisible = true;
		joystickAlign = JoystickHorizontalAlign.Left;
		// This is evaluated on every Awake. If RenderPlayer.renderPlayer is null, the null
		// dereference stops Awake here: fields assigned above are reset, and the ones below keep
		// their old values.
		kioskMode = RenderPlayer.renderPlayer.GetKioskMode();
		languageId = "hu";
		languagesVisible = true;
		lastSceneIndex = 0;
		menuButtonVisible = true;
		menu3DVisible = true;
		telrilia = RenderPlayer.renderPlayer.GetTelriliaMode();
		music = true;
		musicVisible = true;
		pageId = "";
		performanceVisible	 = true;
		performanceLevel = PerformanceLevel.High;
		popupMenuVisible = true;
		projectStarted = false;
		panningVisible = true;
		panning = false;
		relatedVisible = true;
		// This field has no initializer, so it reads false until the first Awake sets it to true.
		renderPlayer = true;
		rotatingVisible = true;
		// Runtime interaction state such as rotating and panning returns to false on each Awake.
		rotating = false;
		rotationGesture = true;
		runsWithoutExternalData = false;
		// Clearing both flags makes each newly awakened scene count as not yet started and free of
		// start errors.
		sceneStarted = false;
		sceneStartedWithErrors = false;
		screenshotLineColor = new Color( 0f, 0f, 0f, 1f );
		screenshotTextColor = new Color( 0f, 0f, 0f, 1f );
		screenshotVisible = false;
		screenshot = false;
		secondaryLanguageId = "hu";
		secondaryLanguageVisible = true;
		settingsVisible = true;
		skinsVisible = true;
		skinId = "Default";
		skinSize = 1f;
		startButtonId = "";
		textToSpeech = false;
		textToSpeechVisible = false;
		textsVisible = false;
		textModesVisible = true;
		textGameVisible = true;
		texts = false;
		textMode = TextMode.Common;
		volumeVisible = true;
		volume = 0.5f;
		vr = false;
		vrHeadsetMode = false;
		vrVisible = false;
		// vrHeadsetMode was set to false just above, so vrVisible ends up true and the false
		// assigned on the previous line is overwritten.
		vrVisible = !vrHeadsetMode;
		webMenuVisible = true;
		webMenuAddress = "";
		windowsVisible = true;
		zoomVisible = true;
	}
}
