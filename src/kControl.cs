/*
 * Applies viewer settings and control visibility taken from two JSON sources and from saved
 * globals. It also turns clicks on tool buttons, popup menu items, submenu items, settings entries
 * and control icons into calls to the same setters. Most setters come as a pair: one overload
 * takes a SenderType and the other passes SenderType.Anything. Any sender other than Value changes
 * the running subsystems, while Value and Anything refresh the matching menu, tool button and
 * settings-page states and usually report the value through DoUpdateDbinitData. SetupFromService
 * skips every key that dbinit also defines, so dbinit values win no matter which setup runs first.
 * Current state is held in kGlobals, which the handlers read to toggle values and SetupFromGlobals
 * reads to restore them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;

/// <summary>
/// Every setter and handler is virtual, so a subclass can replace a single step. The four override
/// arrays switch off the built-in handling for chosen ids without any subclassing.
/// </summary>
[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Main/Control")]
public class kControl : kAsset
{
	/// <summary>
	/// Holds the flags read by SetupStartButton, OnLanguageChanged, OnControlButtonClick and
	/// OnControlIconClick. Each flag gates one automatic follow-up, such as selecting the start
	/// button, retitling the tool bar, swapping the info page, or flipping a button or icon state.
	/// </summary>
	public AutomatedStruct automated = new AutomatedStruct();
	/// <summary>
	/// Holds ids of tool buttons whose handlers in this class return without acting.
	/// IsToolButtonOverridden needs an exact match, so the default empty array leaves every handler
	/// active.
	/// </summary>
	public string[] overrideToolButtons = new string[0];
	/// <summary>
	/// Works the same way as overrideToolButtons, but for popup menu item ids that are checked by
	/// the OnPopupMenuItem handlers.
	/// </summary>
	public string[] overridePopupMenuItems = new string[0];
	/// <summary>
	/// Holds submenu item ids that OnSubmenuItemClick and the text-mode submenu handlers ignore.
	/// </summary>
	public string[] overrideSubmenuItems = new string[0];
	/// <summary>
	/// Holds settings-page entry ids that OnSettingClick and the specific OnSetting handlers
	/// ignore.
	/// </summary>
	public string[] overrideSettings = new string[0];

	/// <summary>
	/// When this is false, SetupFromService does nothing and serviceHasBeenSet stays false, so
	/// HasExternalsBeenSet can never return true.
	/// </summary>
	public bool setupFromService = true;
	/// <summary>
	/// When this is false, SetupFromDbinit applies no values but still sets dbinitHasBeenSet.
	/// </summary>
	public bool setupFromDbinit = true;
	public bool optimizeMeshData = true;

	/// <summary>
	/// Awake fills this from Application.unityVersion. HideInInspector only hides the field from
	/// the inspector; it stays a public field.
	/// </summary>
	[HideInInspector]
	public string editorVersion;

	/// <summary>
	/// Awake fills this once. Quiz windows created after Awake are missing from it, and
	/// HasEnoughItemForBoardGame scans only this array.
	/// </summary>
	private WindowQuiz[] windowQuiz = new WindowQuiz[0];

	private bool dbinitHasBeenSet;
	private bool serviceHasBeenSet;
	/// <summary>
	/// SetVolume raises this flag and Update clears it after reporting the change. Several volume
	/// changes before the report therefore produce a single message.
	/// </summary>
	private bool sendMessageOnVolumeChanged;
	/// <summary>
	/// Starts at -1, so the first reported volume differs from it unless -1 itself is set as a
	/// volume.
	/// </summary>
	private float lastVolume = -1.0f;
	/// <summary>
	/// Makes SetVR instantiate the VR camera prefab at most once per component lifetime.
	/// </summary>
	private bool vrCameraLoaded;

	/// <summary>
	/// Only IsQuizAvailable and SetQuizAvailability read or write this flag. It starts as
	/// available.
	/// </summary>
	private bool isQuizAvailable = true;

	/// <summary>
	/// Caches the quiz windows and records the engine version. FindObjectsOfType without arguments
	/// skips inactive objects, so quiz windows that are disabled at this point are not cached.
	/// </summary>
	public virtual void Awake ()
	{
		windowQuiz = FindObjectsOfType<WindowQuiz> ();
		editorVersion = Application.unityVersion;
	}

	/// <summary>
	/// Returns the array cached in Awake, not a fresh search.
	/// </summary>
	public virtual WindowQuiz[] GetWindowQuiz ()
	{
		return windowQuiz;
	}

	/// <summary>
	/// Reports a volume change at most once per change, and only after the scene has started. It
	/// waits until no mouse button is held and no touch is active, so dragging a volume slider
	/// sends one message on release rather than one per frame.
	/// </summary>
	public virtual void Update ()
	{
		if(kGlobals.sceneStarted)
			if(sendMessageOnVolumeChanged && kGlobals.volume != lastVolume)
				if(!Input.GetMouseButton (0))
					if(!Input.GetMouseButton (1))
						if(!Input.GetMouseButton (2))
							if(Input.touches.Length == 0)
								{
									// The volume is scaled by ten and sent as a quoted string, for
									// example a volume of 0.5 is sent as "5".
									k.events.DoSendJsonMsgToTelriLia ("{\"OnVolumeChanged\":{\"volume\":\"" + (kGlobals.volume * 10.0f) + "\"}}");
									// If the volume returns to lastVolume before the input is
									// released, the flag stays set and nothing is sent until the
									// volume differs again.
									lastVolume = kGlobals.volume;
									sendMessageOnVolumeChanged = false;
								}
	}

	/// <summary>
	/// Both flags must be set. dbinitHasBeenSet becomes true on any SetupFromDbinit call, but
	/// serviceHasBeenSet does so only when setupFromService is true.
	/// </summary>
	public virtual bool HasExternalsBeenSet ()
	{
		return dbinitHasBeenSet && serviceHasBeenSet;
	}

	/// <summary>
	/// Array.IndexOf uses string equality, so the match is exact and case-sensitive, and a null id
	/// matches only a null entry.
	/// </summary>
	public virtual bool IsToolButtonOverridden (string id)
	{
		return System.Array.IndexOf (overrideToolButtons, id) > -1;
	}

	public virtual bool IsPopupMenuItemOverridden (string id)
	{
		return System.Array.IndexOf (overridePopupMenuItems, id) > -1;
	}

	public virtual bool IsSubmenuItemOverridden (string id)
	{
		return System.Array.IndexOf (overrideSubmenuItems, id) > -1;
	}

	public virtual bool IsSettingOverridden (string id)
	{
		return System.Array.IndexOf (overrideSettings, id) > -1;
	}

	/// <summary>
	/// Selects the control button named in dbinit under settings/startButton, but only when
	/// automated.startButton is set. OnControlButtonClick writes that same key for every non-toggle
	/// click, so the last chosen button becomes the next start button.
	/// </summary>
	public virtual void SetupStartButton ()
	{
		if(automated.startButton)
			if(kJson.JsonContainsKey (kData.dbinit, "settings/startButton"))
				{
					// The id is read as a string. If no button has that id, GetButton returns null
					// and nothing below runs.
					string startButtonId = kJson.JsonToString (kData.dbinit["settings"]["startButton"]);
					ControlButtonStruct cbs = kService.controlButtons.GetButton (startButtonId);
					if(cbs != null)
						{
							// The start button also becomes the current button in kGlobals, which
							// SetupFromGlobals later uses to restore the selection.
							kGlobals.startButtonId = startButtonId;
							kGlobals.currentButtonId = startButtonId;
							// The fallback button is filled in only when it is still empty, so a
							// fallback set earlier is kept.
							if(k.controlButtons.fallbackControlButton == "")
								k.controlButtons.fallbackControlButton = startButtonId;
							kService.controlButtons.SetCurrentButton (cbs);
							// Toggle buttons never change the info page here, which matches the
							// rule in OnControlButtonClick. The info is shown only if it exists
							// and has text.
							if(automated.changeInfo && !cbs.toggle)
								{
									InfoStruct s = kService.infos.GetInfo (cbs.infoId);
									if(s != null && s.HasText ())
										kService.infoPage.SetInfo (s);
								}
						}
				}
	}

	/// <summary>
	/// Applies each setting and control flag from the service JSON, but only where dbinit has no
	/// value for the same key, because SetupFromDbinit applies those. Each key sits in its own try
	/// block with an empty catch, so a missing node or an unconvertible value skips only that one
	/// entry and the rest are still applied.
	/// </summary>
	public virtual void SetupFromService ()
	{
		if(setupFromService)
			{
				#region Skins
				try {
					// Hides the skin-size settings group when the current skin base defines
					// exactly one size in the service data. For example, a skin base whose
					// skinSizes node has two entries leaves the group as it was.
					string skinBaseId = k.skinManager.GetCurrentSkinBaseId ();

					if((kJson.JsonContainsKey (kData.service, "skins/" + skinBaseId))
						&& (kJson.JsonContainsKey (kData.service, "skins/" + skinBaseId + "/skinSizes")) 
						&& (kData.service["skins"][skinBaseId]["skinSizes"].Count == 1))
						SetSkinSizeVisible (false);
				}
				catch(System.Exception) {}
				#endregion

				#region Settings
				try {
					// This shows the pattern used for every entry in this method: the service
					// value applies only when dbinit lacks the same path. For example, if service
					// has settings/anaglyph true and dbinit has settings/anaglyph false, nothing
					// happens here and SetupFromDbinit applies false.
					if(kJson.JsonContainsKey (kData.service, "settings/anaglyph") && !kJson.JsonContainsKey (kData.dbinit, "settings/anaglyph"))
						SetAnaglyph (kJson.JsonToBoolean (kData.service["settings"]["anaglyph"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/boardGame") && !kJson.JsonContainsKey (kData.dbinit, "settings/boardGame"))
						SetBoardGame (kJson.JsonToBoolean (kData.service["settings"]["boardGame"]));
				}
				catch(System.Exception) {}
				try {
					// Contrast is applied only when all three values are in service and none of
					// the three is in dbinit. If dbinit defines only contrastMin, the service
					// contrast is skipped entirely.
					if(kJson.JsonContainsKey (kData.service, "settings/contrast") && !kJson.JsonContainsKey (kData.dbinit, "settings/contrast")
						&& kJson.JsonContainsKey (kData.service, "settings/contrastMin") && !kJson.JsonContainsKey (kData.dbinit, "settings/contrastMin")
						&& kJson.JsonContainsKey (kData.service, "settings/contrastMax") && !kJson.JsonContainsKey (kData.dbinit, "settings/contrastMax"))
						SetContrast (kJson.JsonToFloat (kData.service["settings"]["contrast"]), kJson.JsonToFloat (kData.service["settings"]["contrastMin"]), kJson.JsonToFloat (kData.service["settings"]["contrastMax"]), SenderType.Anything);
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/demo") && !kJson.JsonContainsKey (kData.dbinit, "settings/demo"))
						SetDemo (kJson.JsonToBoolean (kData.service["settings"]["demo"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/doubleClick") && !kJson.JsonContainsKey (kData.dbinit, "settings/doubleClick"))
						SetDoubleClick (kJson.JsonToBoolean (kData.service["settings"]["doubleClick"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/dragDrop") && !kJson.JsonContainsKey (kData.dbinit, "settings/dragDrop"))
						SetDragDropVisible (kJson.JsonToBoolean (kData.service["settings"]["dragDrop"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/drawing") && !kJson.JsonContainsKey (kData.dbinit, "settings/drawing"))
						SetDrawing (kJson.JsonToBoolean (kData.service["settings"]["drawing"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/exercise") && !kJson.JsonContainsKey (kData.dbinit, "settings/exercise"))
						SetExercise (kJson.JsonToBoolean (kData.service["settings"]["exercise"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/fontSize") && !kJson.JsonContainsKey (kData.dbinit, "settings/fontSize"))
						SetFontSize (kJson.JsonToInt (kData.service["settings"]["fontSize"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/frameRate") && !kJson.JsonContainsKey (kData.dbinit, "settings/frameRate"))
						SetFrameRate (kJson.JsonToInt (kData.service["settings"]["frameRate"]));
				}
				catch(System.Exception) {}
				try {
					// Full screen from service is applied only when neither source sets
					// settings/vr to true. If either source enables VR, any fullScreen value is
					// ignored.
					if(kJson.JsonContainsKey (kData.service, "settings/fullScreen") && !kJson.JsonContainsKey (kData.dbinit, "settings/fullScreen"))
						if(!kJson.JsonContainsKey (kData.service, "settings/vr") || !kJson.JsonToBoolean (kData.service["settings"]["vr"]))
							if(!kJson.JsonContainsKey (kData.dbinit, "settings/vr") || !kJson.JsonToBoolean (kData.dbinit["settings"]["vr"]))
									SetFullScreen (kJson.JsonToBoolean (kData.service["settings"]["fullScreen"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/joystickAlign") && !kJson.JsonContainsKey (kData.dbinit, "settings/joystickAlign"))
						SetJoystickAlign (k.virtualJoystick.HorizontalAlignStringToEnum (kJson.JsonToString (kData.service["settings"]["joystickAlign"])));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/galvodex") && !kJson.JsonContainsKey (kData.dbinit, "settings/galvodex"))
						SetGalvodex (kJson.JsonToBoolean (kData.service["settings"]["galvodex"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/music") && !kJson.JsonContainsKey (kData.dbinit, "settings/music"))
						SetMusic (kJson.JsonToBoolean (kData.service["settings"]["music"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/panning") && !kJson.JsonContainsKey (kData.dbinit, "settings/panning"))
						SetPanning (kJson.JsonToBoolean (kData.service["settings"]["panning"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/popupUptime") && !kJson.JsonContainsKey (kData.dbinit, "settings/popupUptime"))
						SetPopupMenuUptime (kJson.JsonToFloat (kData.service["settings"]["popupUptime"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/rotating") && !kJson.JsonContainsKey (kData.dbinit, "settings/rotating"))
						{
							// A nonzero RenderPlayerSilentMode preference forces rotation off
							// whatever the data says. PlayerPrefs.GetInt returns 0 for a missing
							// key, so without the preference the data value is used.
							if(PlayerPrefs.GetInt ("RenderPlayerSilentMode") == 0)
								SetRotating (kJson.JsonToBoolean (kData.service["settings"]["rotating"]));
							else
								SetRotating (false);
						}
					// This shares the try block with rotating, so an exception while reading
					// rotating also skips the rotation gesture.
					if(kJson.JsonContainsKey (kData.service, "settings/rotationGesture") && !kJson.JsonContainsKey (kData.dbinit, "settings/rotationGesture"))
						SetRotationGesture (kJson.JsonToBoolean (kData.service["settings"]["rotationGesture"]));
				}
				catch(System.Exception) {}
				try {
					// The colour is stored as a hex string and converted with HexToColor.
					// SetScreenshotLineColor writes it back in hex through ColorToHex.
					if(kJson.JsonContainsKey (kData.service, "settings/screenshotLineColor") && !kJson.JsonContainsKey (kData.dbinit, "settings/screenshotLineColor"))
						SetScreenshotLineColor (kConverter.HexToColor (kJson.JsonToString (kData.service["settings"]["screenshotLineColor"])));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/screenshotTextColor") && !kJson.JsonContainsKey (kData.dbinit, "settings/screenshotTextColor"))
						SetScreenshotTextColor (kConverter.HexToColor (kJson.JsonToString (kData.service["settings"]["screenshotTextColor"])));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/skin") && !kJson.JsonContainsKey (kData.dbinit, "settings/skin"))
						SetSkin (kJson.JsonToString (kData.service["settings"]["skin"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/textMode") && !kJson.JsonContainsKey (kData.dbinit, "settings/textMode"))
						SetTextMode (k.textManager.TextModeStringToEnum (kJson.JsonToString (kData.service["settings"]["textMode"])));
				}
				catch(System.Exception) {}
				try {
					// Text to speech is switched on only if the current language also supports it
					// according to HasLanguageTTS. For example, a service value of true with a
					// language whose tts flag is false gives false.
					if(kJson.JsonContainsKey (kData.service, "settings/textToSpeech") && !kJson.JsonContainsKey (kData.dbinit, "settings/textToSpeech"))
						SetTextToSpeech (kJson.JsonToBoolean (kData.service["settings"]["textToSpeech"]) && HasLanguageTTS (kData.language.id));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/volume") && !kJson.JsonContainsKey (kData.dbinit, "settings/volume"))
						{
							// Silent mode forces the volume to 0, in the same way as for rotating
							// above.
							if(PlayerPrefs.GetInt ("RenderPlayerSilentMode") == 0)
								SetVolume (kJson.JsonToFloat (kData.service["settings"]["volume"]));
							else
								SetVolume (0.0f);
						}
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/vr") && !kJson.JsonContainsKey (kData.dbinit, "settings/vr"))
						SetVR (kJson.JsonToBoolean (kData.service["settings"]["vr"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "settings/webMenuAddress") && !kJson.JsonContainsKey (kData.dbinit, "settings/webMenuAddress"))
						SetWebMenuAddress (kJson.JsonToString (kData.service["settings"]["webMenuAddress"]));
				}
				catch(System.Exception) {}
				#endregion
				#region Controls
				// The controls section sets visibility flags, not values. Each flag follows the
				// same rule as above: dbinit wins whenever it defines the key.
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/anaglyph") && !kJson.JsonContainsKey (kData.dbinit, "controls/anaglyph"))
						SetAnaglyphVisible (kJson.JsonToBoolean (kData.service["controls"]["anaglyph"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/contrast") && !kJson.JsonContainsKey (kData.dbinit, "controls/contrast"))
						SetContrastVisible (kJson.JsonToBoolean (kData.service["controls"]["contrast"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/demo") && !kJson.JsonContainsKey (kData.dbinit, "controls/demo"))
						SetDemoVisible (kJson.JsonToBoolean (kData.service["controls"]["demo"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/drawing") && !kJson.JsonContainsKey (kData.dbinit, "controls/drawing"))
						SetDrawingVisible (kJson.JsonToBoolean (kData.service["controls"]["drawing"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/fontSize") && !kJson.JsonContainsKey (kData.dbinit, "controls/fontSize"))
						SetFontSizeVisible (kJson.JsonToBoolean (kData.service["controls"]["fontSize"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/help") && !kJson.JsonContainsKey (kData.dbinit, "controls/help"))
						SetHelpVisible (kJson.JsonToBoolean (kData.service["controls"]["help"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/joystickAlign") && !kJson.JsonContainsKey (kData.dbinit, "controls/joystickAlign"))
						SetJoystickAlignVisible (kJson.JsonToBoolean (kData.service["controls"]["joystickAlign"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/languages") && !kJson.JsonContainsKey (kData.dbinit, "controls/languages"))
						SetLanguagesVisible (kJson.JsonToBoolean (kData.service["controls"]["languages"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/links") && !kJson.JsonContainsKey (kData.dbinit, "controls/links"))
						SetLinksVisible (kJson.JsonToBoolean (kData.service["controls"]["links"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/menu3D") && !kJson.JsonContainsKey (kData.dbinit, "controls/menu3D"))
						SetMenu3DVisible (kJson.JsonToBoolean (kData.service["controls"]["menu3D"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/menuButton") && !kJson.JsonContainsKey (kData.dbinit, "controls/menuButton"))
						SetMenuButtonVisible (kJson.JsonToBoolean (kData.service["controls"]["menuButton"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/music") && !kJson.JsonContainsKey (kData.dbinit, "controls/music"))
						SetMusicVisible (kJson.JsonToBoolean (kData.service["controls"]["music"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/performance") && !kJson.JsonContainsKey (kData.dbinit, "controls/performance"))
						SetPerformanceVisible (kJson.JsonToBoolean (kData.service["controls"]["performance"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/popupMenu") && !kJson.JsonContainsKey (kData.dbinit, "controls/popupMenu"))
						SetPopupMenuVisible (kJson.JsonToBoolean (kData.service["controls"]["popupMenu"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/related") && !kJson.JsonContainsKey (kData.dbinit, "controls/related"))
						SetRelatedVisible (kJson.JsonToBoolean (kData.service["controls"]["related"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/screenshot") && !kJson.JsonContainsKey (kData.dbinit, "controls/screenshot"))
						SetScreenshotVisible (kJson.JsonToBoolean (kData.service["controls"]["screenshot"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/secondaryLanguage") && !kJson.JsonContainsKey (kData.dbinit, "controls/secondaryLanguage"))
						SetSecondaryLanguageVisible (kJson.JsonToBoolean (kData.service["controls"]["secondaryLanguage"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/settings") && !kJson.JsonContainsKey (kData.dbinit, "controls/settings"))
						SetSettingsVisible (kJson.JsonToBoolean (kData.service["controls"]["settings"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/skins") && !kJson.JsonContainsKey (kData.dbinit, "controls/skins"))
						SetSkinsVisible (kJson.JsonToBoolean (kData.service["controls"]["skins"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/textModes") && !kJson.JsonContainsKey (kData.dbinit, "controls/textModes"))
						SetTextModesVisible (kJson.JsonToBoolean (kData.service["controls"]["textModes"]));
				}
				catch(System.Exception) {}
				try {
					// The visibility request is combined with language support. A true result then
					// starts the reachability check coroutine in SetTextToSpeechVisible.
					if(kJson.JsonContainsKey (kData.service, "controls/textToSpeech") && !kJson.JsonContainsKey (kData.dbinit, "controls/textToSpeech"))
						SetTextToSpeechVisible (kJson.JsonToBoolean (kData.service["controls"]["textToSpeech"]) && HasLanguageTTS (kData.language.id));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/volume") && !kJson.JsonContainsKey (kData.dbinit, "controls/volume"))
						SetVolumeVisible (kJson.JsonToBoolean (kData.service["controls"]["volume"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/vr") && !kJson.JsonContainsKey (kData.dbinit, "controls/vr"))
						SetVRVisible (kJson.JsonToBoolean (kData.service["controls"]["vr"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/webMenu") && !kJson.JsonContainsKey (kData.dbinit, "controls/webMenu"))
						SetWebMenuVisible (kJson.JsonToBoolean (kData.service["controls"]["webMenu"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.service, "controls/zoom") && !kJson.JsonContainsKey (kData.dbinit, "controls/zoom"))
						SetZoomVisible (kJson.JsonToBoolean (kData.service["controls"]["zoom"]));
				}
				catch(System.Exception) {}
				#endregion

				// This is reached only when setupFromService is true, and even if some keys failed
				// to apply.
				serviceHasBeenSet = true;
			}
	}

	/// <summary>
	/// Applies every setting and control flag found in dbinit with no check against service, so
	/// these values take precedence. It also covers several keys that SetupFromService does not
	/// read, such as settings/page, settings/secondaryLanguage, settings/texts, controls/info,
	/// controls/panning, controls/rotating, controls/texts and controls/textGame.
	/// </summary>
	public virtual void SetupFromDbinit ()
	{
		if(setupFromDbinit)
			{
				#region Settings
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/anaglyph"))
						SetAnaglyph (kJson.JsonToBoolean (kData.dbinit["settings"]["anaglyph"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/boardGame"))
						SetBoardGame (kJson.JsonToBoolean (kData.dbinit["settings"]["boardGame"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/contrast")
						&& kJson.JsonContainsKey (kData.dbinit, "settings/contrastMin")
						&& kJson.JsonContainsKey (kData.dbinit, "settings/contrastMax"))
						SetContrast (kJson.JsonToFloat (kData.dbinit["settings"]["contrast"]), kJson.JsonToFloat (kData.dbinit["settings"]["contrastMin"]), kJson.JsonToFloat (kData.dbinit["settings"]["contrastMax"]), SenderType.Anything);
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/demo"))
						SetDemo (kJson.JsonToBoolean (kData.dbinit["settings"]["demo"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/doubleClick"))
						SetDoubleClick (kJson.JsonToBoolean (kData.dbinit["settings"]["doubleClick"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/dragDrop"))
						SetDragDropVisible (kJson.JsonToBoolean (kData.dbinit["settings"]["dragDrop"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/drawing"))
						SetDrawing (kJson.JsonToBoolean (kData.dbinit["settings"]["drawing"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/exercise"))
						SetExercise (kJson.JsonToBoolean (kData.dbinit["settings"]["exercise"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/fontSize"))
						SetFontSize (kJson.JsonToInt (kData.dbinit["settings"]["fontSize"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/frameRate"))
						SetFrameRate (kJson.JsonToInt (kData.dbinit["settings"]["frameRate"]));
				}
				catch(System.Exception) {}
				try {
					// This uses the same VR rule as SetupFromService: full screen from dbinit is
					// skipped when either source enables VR.
					if(kJson.JsonContainsKey (kData.dbinit, "settings/fullScreen"))
						if(!kJson.JsonContainsKey (kData.service, "settings/vr") || !kJson.JsonToBoolean (kData.service["settings"]["vr"]))
							if(!kJson.JsonContainsKey (kData.dbinit, "settings/vr") || !kJson.JsonToBoolean (kData.dbinit["settings"]["vr"]))
								SetFullScreen (kJson.JsonToBoolean (kData.dbinit["settings"]["fullScreen"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/joystickAlign"))
						SetJoystickAlign (k.virtualJoystick.HorizontalAlignStringToEnum (kJson.JsonToString (kData.dbinit["settings"]["joystickAlign"])));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/galvodex"))
						SetGalvodex (kJson.JsonToBoolean (kData.dbinit["settings"]["galvodex"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/music"))
						SetMusic (kJson.JsonToBoolean (kData.dbinit["settings"]["music"]));
				}
				catch(System.Exception) {}
				try {
					// The saved page is reopened with show set to true. SetPage itself ignores ids
					// that the page manager does not know.
					if(kJson.JsonContainsKey (kData.dbinit, "settings/page"))
						{
							string p = kJson.JsonToString (kData.dbinit["settings"]["page"]);
							// The related page is reopened only if related controls are enabled.
							// dbinit's controls/related decides when it is present; otherwise
							// service's decides; if neither has it, the page stays closed.
							if(p == "related")
								{
									if(kJson.JsonContainsKey (kData.dbinit, "controls/related"))
										{
											if(kJson.JsonToBoolean (kData.dbinit["controls"]["related"]))
												SetPage (p, true);
										}
									else if(kJson.JsonContainsKey (kData.service, "controls/related"))
										{
											if(kJson.JsonToBoolean (kData.service["controls"]["related"]))
												SetPage (p, true);
										}
								}
							else
								SetPage (p, true);
						}
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/panning"))
						SetPanning (kJson.JsonToBoolean (kData.dbinit["settings"]["panning"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/popupUptime"))
						SetPopupMenuUptime (kJson.JsonToFloat (kData.dbinit["settings"]["popupUptime"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/rotating"))
						{
							if(PlayerPrefs.GetInt ("RenderPlayerSilentMode") == 0)
								SetRotating (kJson.JsonToBoolean (kData.dbinit["settings"]["rotating"]));
							else
								SetRotating (false);
						}
					if(kJson.JsonContainsKey (kData.dbinit, "settings/rotationGesture"))
						SetRotationGesture (kJson.JsonToBoolean (kData.dbinit["settings"]["rotationGesture"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/screenshotLineColor"))
						SetScreenshotLineColor (kConverter.HexToColor (kJson.JsonToString (kData.dbinit["settings"]["screenshotLineColor"])));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/screenshotTextColor"))
						SetScreenshotTextColor (kConverter.HexToColor (kJson.JsonToString (kData.dbinit["settings"]["screenshotTextColor"])));
				}
				catch(System.Exception) {}
				try {
					// The secondary language falls back to kData.defaultLanguage in three cases:
					// the key is missing, the language is not available, or reading fails (the
					// catch below). A secondary language is therefore always set when dbinit setup
					// runs.
					if(kJson.JsonContainsKey (kData.dbinit, "settings/secondaryLanguage"))
						{
							string lang = kJson.JsonToString (kData.dbinit["settings"]["secondaryLanguage"]);

							if(k.data.IsLanguageAvailable (lang))
								SetSecondaryLanguage (lang);
							else
								SetSecondaryLanguage (kData.defaultLanguage);
						}
					else
						SetSecondaryLanguage (kData.defaultLanguage);
				}
				catch(System.Exception)
				{
					// A failure also falls back to the default language, unlike the other blocks,
					// which do nothing on failure.
					SetSecondaryLanguage (kData.defaultLanguage);
				}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/skin"))
						SetSkin (kJson.JsonToString (kData.dbinit["settings"]["skin"]));
				}
				catch(System.Exception) {}
				try {
					// The three text keys share one try block, so a failure on textMode skips
					// texts and textToSpeech as well.
					if(kJson.JsonContainsKey (kData.dbinit, "settings/textMode"))
						SetTextMode (k.textManager.TextModeStringToEnum (kJson.JsonToString (kData.dbinit["settings"]["textMode"])));

					// SetTexts forces texts off whenever the site lock is hijacked, whatever the
					// stored value.
					if(kJson.JsonContainsKey (kData.dbinit, "settings/texts"))
						SetTexts (kJson.JsonToBoolean (kData.dbinit["settings"]["texts"]));

					if(kJson.JsonContainsKey (kData.dbinit, "settings/textToSpeech"))
						SetTextToSpeech (kJson.JsonToBoolean (kData.dbinit["settings"]["textToSpeech"]) && HasLanguageTTS (kData.language.id));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/volume"))
						{
							if(PlayerPrefs.GetInt ("RenderPlayerSilentMode") == 0)
								SetVolume (kJson.JsonToFloat (kData.dbinit["settings"]["volume"]));
							else
								SetVolume (0.0f);
						}
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/vr"))
						SetVR (kJson.JsonToBoolean (kData.dbinit["settings"]["vr"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "settings/webMenuAddress"))
						SetWebMenuAddress (kJson.JsonToString (kData.dbinit["settings"]["webMenuAddress"]));
				}
				catch(System.Exception) {}
				#endregion

				#region Controls
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/anaglyph"))
						SetAnaglyphVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["anaglyph"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/contrast"))
						SetContrastVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["contrast"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/demo"))
						SetDemoVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["demo"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/drawing"))
						SetDrawingVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["drawing"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/fontSize"))
						SetFontSizeVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["fontSize"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/help"))
						SetHelpVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["help"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/info"))
						SetInfoVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["info"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/joystickAlign"))
						SetJoystickAlignVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["joystickAlign"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/languages"))
						SetLanguagesVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["languages"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/links"))
						SetLinksVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["links"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/menu3D"))
						SetMenu3DVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["menu3D"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/menuButton"))
						SetMenuButtonVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["menuButton"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/music"))
						SetMusicVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["music"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/panning"))
						SetPanningVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["panning"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/performance"))
						SetPerformanceVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["performance"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/popupMenu"))
						SetPopupMenuVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["popupMenu"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/related"))
						SetRelatedVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["related"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/rotating"))
						SetRotatingVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["rotating"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/screenshot"))
						SetScreenshotVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["screenshot"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/secondaryLanguage"))
						SetSecondaryLanguageVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["secondaryLanguage"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/settings"))
						SetSettingsVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["settings"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/skins"))
						SetSkinsVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["skins"]));
				}
				catch(System.Exception) {}
				try {
					// These four text-related flags share one try block, so the first failing key
					// stops the remaining ones.
					if(kJson.JsonContainsKey (kData.dbinit, "controls/texts"))
						SetTextsVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["texts"]));

					if(kJson.JsonContainsKey (kData.dbinit, "controls/textGame"))
						SetTextGameVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["textGame"]));

					if(kJson.JsonContainsKey (kData.dbinit, "controls/textModes"))
						SetTextModesVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["textModes"]));

					if(kJson.JsonContainsKey (kData.dbinit, "controls/textToSpeech"))
						SetTextToSpeechVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["textToSpeech"]) && HasLanguageTTS (kData.language.id));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/volume"))
						SetVolumeVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["volume"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/vr"))
						SetVRVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["vr"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/webMenu"))
						SetWebMenuVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["webMenu"]));
				}
				catch(System.Exception) {}
				try {
					if(kJson.JsonContainsKey (kData.dbinit, "controls/zoom"))
						SetZoomVisible (kJson.JsonToBoolean (kData.dbinit["controls"]["zoom"]));
				}
				catch(System.Exception) {}
				#endregion
			}

		// This is set outside the setupFromDbinit check, so it becomes true even when dbinit
		// values were not applied.
		dbinitHasBeenSet = true;
	}

	/// <summary>
	/// Uses SenderType.Value, which stores each value and updates the menu and settings-page
	/// selection without re-applying it to the data, skin or performance subsystems. The values
	/// come from those same subsystems, so the UI ends up matching what is already running.
	/// </summary>
	public virtual void SetupMisc ()
	{
		SetLanguage (kService.data.languageId, SenderType.Value);

		SetSecondaryLanguage (kService.data.secondaryLanguageId, SenderType.Value);

		SetSkin (kSkinManager.skinId, SenderType.Value);

		SetPerformanceLevel (kService.performance.level, SenderType.Value);
	}

	/// <summary>
	/// Re-applies every value saved in kGlobals with SenderType.Anything, so each one both drives
	/// its subsystem and refreshes its UI state. Several pairs set visibility before value, so the
	/// value setter runs against the final visibility flag.
	/// </summary>
	public virtual void SetupFromGlobals ()
	{
		// The saved current button is restored only if a button with that id still exists.
		ControlButtonStruct currentButton = kService.controlButtons.GetButton (kGlobals.currentButtonId);
		if(currentButton != null)
			kService.controlButtons.SetCurrentButton (currentButton);

		SetLanguage (kGlobals.languageId);
		SetSecondaryLanguage (kGlobals.secondaryLanguageId);

		SetFontSize (kGlobals.fontSize);

		SetDragDrop (kGlobals.dragDrop);

		SetVolume (kGlobals.volume);

		SetJoystickAlign (kGlobals.joystickAlign);

		// This reopens the saved page. An empty pageId, which SetPage stores when a page is
		// hidden, fails the PageExists check, so nothing changes.
		SetPage (kGlobals.pageId, true);

		SetAnaglyphVisible (kGlobals.anaglyphVisible);
		SetAnaglyph (kGlobals.anaglyph);

		SetContrastVisible (kGlobals.contrastVisible);
		SetContrast (kGlobals.contrast, kGlobals.contrastMin, kGlobals.contrastMax);

		SetZoomVisible (kGlobals.zoomVisible);

		SetMenuButtonVisible (kGlobals.menuButtonVisible);

		SetPopupMenuVisible (kGlobals.popupMenuVisible);

		SetDoubleClick (kGlobals.doubleClick);

		// SetPanningVisible pushes kGlobals.panning to the orbit cameras only when panning is
		// visible. SetPanning then sets the value on every orbit camera and the button states.
		SetPanningVisible (kGlobals.panningVisible);
		SetPanning (kGlobals.panning);

		SetRotatingVisible (kGlobals.rotatingVisible);
		SetRotating (kGlobals.rotating);
		SetRotationGesture (kGlobals.rotationGesture);

		SetTextModesVisible (kGlobals.textModesVisible);

		SetTextGameVisible (kGlobals.textGameVisible);

		// SetTextsVisible also re-evaluates the text-mode and text-game menu items, so those
		// flags, set just above, must already be restored.
		SetTextsVisible (kGlobals.textsVisible);
		SetTexts (kGlobals.texts);
		SetTextMode (kGlobals.textMode);

		// The speech value is set before its visibility. When visibility is true,
		// SetTextToSpeechVisible finishes later in a coroutine.
		SetTextToSpeech (kGlobals.textToSpeech);
		SetTextToSpeechVisible (kGlobals.textToSpeechVisible);

		SetSkin (kGlobals.skinId);

		SetPerformanceLevel (kGlobals.performanceLevel);

		SetFontSizeVisible (kGlobals.fontSizeVisible);

		SetInfoVisible (kGlobals.infoVisible);

		SetHelpVisible (kGlobals.helpVisible);

		SetRelatedVisible (kGlobals.relatedVisible);

		SetMenu3DVisible (kGlobals.menu3DVisible);

		SetLanguagesVisible (kGlobals.languagesVisible);

		SetLinksVisible (kGlobals.linksVisible);

		SetSettingsVisible (kGlobals.settingsVisible);

		SetPerformanceVisible (kGlobals.performanceVisible);

		SetSkinsVisible (kGlobals.skinsVisible);

		SetJoystickAlignVisible (kGlobals.joystickAlignVisible);

		SetVolumeVisible (kGlobals.volumeVisible);

		SetScreenshotTextColor (kGlobals.screenshotTextColor);
		SetScreenshotLineColor (kGlobals.screenshotLineColor);
	}

	/// <summary>
	/// Does nothing here. Being virtual, it can be overridden by a subclass.
	/// </summary>
	public virtual void DelayedSetup ()
	{
	}

	/// <summary>
	/// Stores the flag and shows or hides the anaglyph group on the settings page. The sender type
	/// is not used.
	/// </summary>
	public virtual void SetAnaglyphVisible (bool anaglyphVisible, SenderType senderType)
	{
		kGlobals.anaglyphVisible = anaglyphVisible;

		kService.settingsPage.SetGroupVisible ("AnaglyphGroup", anaglyphVisible);
	}

	public virtual void SetAnaglyphVisible (bool anaglyphVisible)
	{
		SetAnaglyphVisible (anaglyphVisible, SenderType.Anything);
	}

	/// <summary>
	/// For any sender except Value, this drives the anaglyph renderer. For Value or Anything, it
	/// updates the settings page and reports the value.
	/// </summary>
	public virtual void SetAnaglyph (bool anaglyph, SenderType senderType)
	{
		kGlobals.anaglyph = anaglyph;

		if(senderType != SenderType.Value)
			{
				// Render textures and the material are created and sized to the current screen
				// before activation, so DoCheck sees a ready renderer. Turning anaglyph off skips
				// creation and just deactivates.
				if(anaglyph)
					{
						k.anaglyph.CreateRenderTextures ();
						k.anaglyph.CreateMaterial ();
						k.anaglyph.ResizeTextures (Screen.width, Screen.height);
					}

				k.anaglyph.activated = anaglyph;
				k.anaglyph.DoCheck ();
			}

		if(senderType == SenderType.Value || senderType == SenderType.Anything)
			{
				k.settingsPage.SetSettingState ("AnaglyphGroup", "Anaglyph", anaglyph);

				k.events.DoUpdateDbinitData ("settings", "anaglyph", anaglyph);

				// Turning anaglyph on deselects the NoStereoscopy and Split entries and reports
				// split as false, which keeps the three stereo options mutually exclusive on the
				// settings page.
				if(anaglyph)
					{
						k.settingsPage.SetSettingState ("AnaglyphGroup", "NoStereoscopy", false);
						k.settingsPage.SetSettingState ("AnaglyphGroup", "Split", false);

						k.events.DoUpdateDbinitData ("settings", "split", false);
					}
			}
	}

	public virtual void SetAnaglyph (bool anaglyph)
	{
		SetAnaglyph (anaglyph, SenderType.Anything);
	}

	/// <summary>
	/// Stores the flag and shows or hides the VR control icon. SetVR does nothing unless this flag
	/// is true.
	/// </summary>
	public virtual void SetVRVisible (bool _state)
	{
		kGlobals.vrVisible = _state;
		k.controlIcons.GetIcon ("VR").SetVisible (_state);
	}

	/// <summary>
	/// Acts only while the VR control is visible. Turning VR on loads the VR camera prefab from
	/// Resources the first time; turning it off clears kGlobals.vr and disables anaglyph before
	/// leaving VR mode.
	/// </summary>
	public virtual void SetVR (bool vr)
	{
		if(kGlobals.vrVisible)
			{
				// vrCameraLoaded keeps this to a single instance. Switching VR off and on again
				// reuses the camera created the first time.
				if(!vrCameraLoaded && vr)
					{
						Instantiate ((GameObject)Resources.Load ("FibrumResources/VR_Camera", typeof(GameObject)));
						vrCameraLoaded = true;
					}

				if(vr)
					k.vr.ActivateVRMode ();
				else
					{
						kGlobals.vr = false;

						// The Setting sender switches the anaglyph renderer off without touching
						// the settings page or the reported data.
						SetAnaglyph (false, SenderType.Setting);

						k.vr.DeactivateVRMode ();
					}

				// The icon state follows the requested value. GetIcon is called twice, once to
				// check for null and once to set the state.
				if(k.controlIcons.GetIcon ("VR") != null)
					k.controlIcons.GetIcon ("VR").SetState (vr);
			}
	}

	/// <summary>
	/// Split uses the same anaglyph render textures and activated flag as SetAnaglyph, so split and
	/// anaglyph drive one renderer. As in SetAnaglyph, the sender type decides whether the
	/// renderer, the settings page or both are updated.
	/// </summary>
	public virtual void SetSplit (bool split, SenderType senderType)
	{
		if(senderType != SenderType.Value)
			{
				// The screen switch happens only when the value actually changes, so repeating the
				// current value does not switch screen modes again.
				if(kGlobals.split != split)
					{
						k.screen.SwitchToFullScreen (split);

						// Entering split mode hides the settings page; SetPage with show false
						// hides the current page.
						if(split)
							SetPage ("settings", false);
					}

				kGlobals.split = split;

				if(split)
					{
						k.anaglyph.CreateRenderTextures ();
						k.anaglyph.CreateMaterial ();
						k.anaglyph.ResizeTextures (Screen.width, Screen.height);
					}

				k.anaglyph.activated = split;
				k.anaglyph.DoCheck ();
			}

		if(senderType == SenderType.Value || senderType == SenderType.Anything)
			{
				k.settingsPage.SetSettingState ("AnaglyphGroup", "Split", split);

				k.events.DoUpdateDbinitData ("settings", "split", split);

				// Enabling split deselects NoStereoscopy and Anaglyph on the settings page and
				// reports anaglyph as false, which mirrors SetAnaglyph.
				if(split)
					{
						k.settingsPage.SetSettingState ("AnaglyphGroup", "NoStereoscopy", false);
						k.settingsPage.SetSettingState ("AnaglyphGroup", "Anaglyph", false);

						k.events.DoUpdateDbinitData ("settings", "anaglyph", false);
					}
			}
	}

	public virtual void SetSplit (bool split)
	{
		SetSplit (split, SenderType.Anything);
	}

	/// <summary>
	/// Turns anaglyph and split off with the Setting sender, so neither call touches the settings
	/// page. Only the NoStereoscopy entry is then selected directly.
	/// </summary>
	public virtual void SetNoStereoscopy ()
	{
		SetAnaglyph (false, SenderType.Setting);

		SetSplit (false, SenderType.Setting);

		k.settingsPage.SetSettingState ("AnaglyphGroup", "NoStereoscopy", true);
	}

	public virtual void SetContrastVisible (bool contrastVisible, SenderType senderType)
	{
		contrastVisible = false;

		kGlobals.contrastVisible = contrastVisible;

		kService.settingsPage.SetGroupVisible ("ContrastGroup", contrastVisible);
	}

	public virtual void SetContrastVisible (bool contrastVisible)
	{
		SetContrastVisible (contrastVisible, SenderType.Anything);
	}

	/// <summary>
	/// The three values are always stored in kGlobals. Any sender except Value also pushes them to
	/// the contrast effect, and Value or Anything moves the settings slider and reports all three
	/// keys.
	/// </summary>
	public virtual void SetContrast (float contrast, float contrastMin, float contrastMax, SenderType senderType)
	{
		kGlobals.contrast = contrast;
		kGlobals.contrastMin = contrastMin;
		kGlobals.contrastMax = contrastMax;

		if(senderType != SenderType.Value)
			{
				k.contrast.contrast = contrast;
				k.contrast.minimum = contrastMin;
				k.contrast.maximum = contrastMax;
			}

		if(senderType == SenderType.Value || senderType == SenderType.Anything)
			{
				k.settingsPage.SetSettingSliderValue ("ContrastGroup", "Contrast", contrast, contrastMin, contrastMax);

				k.events.DoUpdateDbinitData ("settings", "contrast", contrast);
				k.events.DoUpdateDbinitData ("settings", "contrastMin", contrastMin);
				k.events.DoUpdateDbinitData ("settings", "contrastMax", contrastMax);
			}
	}

	public virtual void SetContrast (float contrast, float contrastMin, float contrastMax)
	{
		SetContrast (contrast, contrastMin, contrastMax, SenderType.Anything);
	}

	/// <summary>
	/// Stores the flag and shows or hides the demo group on the settings page for every sender
	/// type.
	/// </summary>
	public virtual void SetDemoVisible (bool demoVisible, SenderType senderType)
	{
		kGlobals.demoVisible = demoVisible;

		k.settingsPage.SetGroupVisible ("DemoGroup", demoVisible);
	}

	public virtual void SetDemoVisible (bool demoVisible)
	{
		SetDemoVisible (demoVisible, SenderType.Anything);
	}

	/// <summary>
	/// Acts only for Setting or Anything senders. A Value, tool button, popup or submenu sender
	/// changes nothing, not even kGlobals.demo.
	/// </summary>
	public virtual void SetDemo (bool demo, SenderType senderType)
	{
		if(senderType == SenderType.Setting || senderType == SenderType.Anything)
			{
				kGlobals.demo = demo;

				k.events.DoSetDemo (demo);

				k.settingsPage.SetSettingState ("DemoGroup", "Demo", demo);
			}
	}

	public virtual void SetDemo (bool demo)
	{
		SetDemo (demo, SenderType.Anything);
	}

	/// <summary>
	/// Stores and reports the flag for every sender. OnDoubleClicked reads it before toggling
	/// texts.
	/// </summary>
	public virtual void SetDoubleClick (bool doubleClick, SenderType senderType)
	{
		kGlobals.doubleClick = doubleClick;

		kService.events.DoUpdateDbinitData ("settings", "doubleClick", doubleClick);
	}

	public virtual void SetDoubleClick (bool doubleClick)
	{
		SetDoubleClick (doubleClick, SenderType.Anything);
	}

	/// <summary>
	/// The DragDrop tool button follows the value only when drag and drop is visible and a
	/// drag-and-drop component exists. The value is stored and reported in every case.
	/// </summary>
	public virtual void SetDragDrop (bool dragDrop, SenderType senderType)
	{
		kGlobals.dragDrop = dragDrop;

		if(kGlobals.dragDropVisible)
			{
				if(k.dragDrop.Exists())
					k.toolButtons.SetVisible ("DragDrop", dragDrop);
			}

		k.events.DoUpdateDbinitData ("settings", "dragDrop", dragDrop);
	}

	public virtual void SetDragDrop (bool dragDrop)
	{
		SetDragDrop (dragDrop, SenderType.Anything);
	}

	/// <summary>
	/// Kiosk mode always forces this to false. Only the flag changes here; SetDragDrop and
	/// OnCameraChanged read it later.
	/// </summary>
	public virtual void SetDragDropVisible (bool dragDropVisible, SenderType senderType)
	{
		if(kGlobals.kioskMode)
			dragDropVisible = false;

		kGlobals.dragDropVisible = dragDropVisible;
	}

	public virtual void SetDragDropVisible (bool dragDropVisible)
	{
		SetDragDropVisible (dragDropVisible, SenderType.Anything);
	}

	/// <summary>
	/// Only stores the flag. SetBoardGameVisible shows the board game icon only while
	/// kGlobals.boardGame is true.
	/// </summary>
	public virtual void SetBoardGame (bool boardGame, SenderType senderType)
	{
		kGlobals.boardGame = boardGame;
	}

	public virtual void SetBoardGame (bool boardGame)
	{
		SetBoardGame (boardGame, SenderType.Anything);
	}

	/// <summary>
	/// Only stores the flag; nothing else in this class reads kGlobals.exercise.
	/// </summary>
	public virtual void SetExercise (bool exercise, SenderType senderType)
	{
		kGlobals.exercise = exercise;
	}

	public virtual void SetExercise (bool exercise)
	{
		SetExercise (exercise, SenderType.Anything);
	}

	/// <summary>
	/// Only stores the flag. OnToolButtonMenu3DClick reads it to choose between the API request and
	/// the dialog.
	/// </summary>
	public virtual void SetTelrilia (bool telrilia, SenderType senderType)
	{
		kGlobals.telrilia = telrilia;
	}

	public virtual void SetTelrilia (bool telrilia)
	{
		SetTelrilia (telrilia, SenderType.Anything);
	}

	/// <summary>
	/// Only stores the flag for other components to read.
	/// </summary>
	public virtual void SetGalvodex (bool galvodex, SenderType senderType)
	{
		kGlobals.galvodex = galvodex;
	}

	public virtual void SetGalvodex (bool galvodex)
	{
		SetGalvodex (galvodex, SenderType.Anything);
	}

	/// <summary>
	/// Besides the settings-page group, this decides whether the Texts popup item opens a submenu.
	/// That submenu holds the font sizes that OnSubmenuItemClick handles through the "Texts_" ids.
	/// </summary>
	public virtual void SetFontSizeVisible (bool fontSizeVisible, SenderType senderType)
	{
		kGlobals.fontSizeVisible = fontSizeVisible;

		kService.settingsPage.SetGroupVisible ("FontSizeGroup", fontSizeVisible);

		PopupMenuItemStruct textsItem = kService.popupMenu.GetItem ("Texts");
		if(textsItem != null)
			textsItem.hasSubmenu = fontSizeVisible;
	}

	public virtual void SetFontSizeVisible (bool fontSizeVisible)
	{
		SetFontSizeVisible (fontSizeVisible, SenderType.Anything);
	}

	/// <summary>
	/// Any sender except Value rescales text through the text manager. Value or Anything selects
	/// the matching submenu and settings entries and reports the size.
	/// </summary>
	public virtual void SetFontSize (float fontSize, SenderType senderType)
	{
		kGlobals.fontSize = fontSize;

		if(senderType != SenderType.Value)
			kService.textManager.SetRelativeFontSize (fontSize);

		if(senderType == SenderType.Value || senderType == SenderType.Anything)
			{
				// The ids are built from the float's default string form, so the menu and settings
				// ids must be written the same way. For example, 1.5 gives "Texts_1.5" and
				// "FontSize_1.5", and 1 gives "Texts_1", not "Texts_1.0".
				string fontSizeText = "Texts_" + fontSize;
				kService.submenu.ResetItemStates ("Texts");
				kService.submenu.SetItemState ("Texts", fontSizeText, true);

				string fontSizeSetting = "FontSize_" + fontSize;
				kService.settingsPage.ResetSettingStates ("FontSizeGroup");
				kService.settingsPage.SetSettingState ("FontSizeGroup", fontSizeSetting, true);

				kService.events.DoUpdateDbinitData ("settings", "fontSize", fontSize);
			}
	}

	public virtual void SetFontSize (float fontSize)
	{
		SetFontSize (fontSize, SenderType.Anything);
	}

	public virtual void SetFrameRate (int frameRate)
	{
		SetFrameRate (frameRate, SenderType.Anything);
	}

	/// <summary>
	/// While the site lock reports hijacked, the call is ignored completely, so neither
	/// kGlobals.frameRate nor Application.targetFrameRate changes. The sender type is not used.
	/// </summary>
	public virtual void SetFrameRate (int frameRate, SenderType senderType)
	{
		if(!k.siteLock.hijacked)
			{
				kGlobals.frameRate = frameRate;

				Application.targetFrameRate = frameRate;

				kService.events.DoUpdateDbinitData ("settings", "frameRate", frameRate);
			}
	}

	/// <summary>
	/// Entering full screen hides the control bar and tool bar. Leaving it starts their Show
	/// coroutines and shows the menu button bar. Each bar is null-checked, so a scene without one
	/// still works.
	/// </summary>
	public virtual void SetFullScreen (bool fullScreen, SenderType senderType)
	{
		kGlobals.fullScreen = fullScreen;

		if(fullScreen)
			{
				if(k.controlBar != null)
					k.controlBar.Hide ();

				if(k.toolBar != null)
					k.toolBar.Hide ();
			}
		else
			{
				if(k.controlBar != null)
					StartCoroutine (k.controlBar.Show ());

				if(k.toolBar != null)
					StartCoroutine (k.toolBar.Show ());

				// Only the exit path touches the menu button bar. Entering full screen leaves it
				// as it is; the screenshot handler hides it separately.
				if(k.menuButtonBar != null)
					k.menuButtonBar.Show ();
			}

		kService.events.DoUpdateDbinitData ("settings", "fullScreen", fullScreen);
	}

	public virtual void SetFullScreen (bool fullScreen)
	{
		SetFullScreen (fullScreen, SenderType.Anything);
	}

	/// <summary>
	/// Shows or hides both the Help tool button and the Help popup item, and stores the flag for
	/// SetupFromGlobals.
	/// </summary>
	public virtual void SetHelpVisible (bool helpVisible, SenderType senderType)
	{
		kGlobals.helpVisible = helpVisible;

		kService.toolButtons.SetVisible ("Help", helpVisible);

		kService.popupMenu.SetItemVisible ("Help", helpVisible);
	}

	public virtual void SetHelpVisible (bool helpVisible)
	{
		SetHelpVisible (helpVisible, SenderType.Anything);
	}

	/// <summary>
	/// A request to show info takes effect only if the info page has content and the site lock is
	/// not hijacked. For example, SetInfoVisible(true) with no info stores false and hides both
	/// controls.
	/// </summary>
	public virtual void SetInfoVisible (bool infoVisible, SenderType senderType)
	{
		infoVisible = infoVisible && kService.infoPage.HasInfo () && !k.siteLock.hijacked;

		kGlobals.infoVisible = infoVisible;

		kService.toolButtons.SetVisible ("Info", infoVisible);

		kService.popupMenu.SetItemVisible ("Info", infoVisible);
	}

	public virtual void SetInfoVisible (bool infoVisible)
	{
		SetInfoVisible (infoVisible, SenderType.Anything);
	}

	/// <summary>
	/// The joystick settings group also needs a virtual joystick to be attached, but kGlobals keeps
	/// the requested value so a later call can show it.
	/// </summary>
	public virtual void SetJoystickAlignVisible (bool joystickAlignVisible, SenderType senderType)
	{
		kGlobals.joystickAlignVisible = joystickAlignVisible;

		kService.settingsPage.SetGroupVisible ("JoystickGroup", joystickAlignVisible && kService.virtualJoystick.IsAttached ());
	}

	public virtual void SetJoystickAlignVisible (bool joystickAlignVisible)
	{
		SetJoystickAlignVisible (joystickAlignVisible, SenderType.Anything);
	}

	/// <summary>
	/// Any sender except Value moves the virtual joystick. Value or Anything selects the matching
	/// settings entry and reports the alignment as a string.
	/// </summary>
	public virtual void SetJoystickAlign (JoystickHorizontalAlign joystickAlign, SenderType senderType)
	{
		kGlobals.joystickAlign = joystickAlign;

		if(senderType != SenderType.Value)
			kService.virtualJoystick.SetHorizontalAlign (joystickAlign);

		if(senderType == SenderType.Value || senderType == SenderType.Anything)
			{
				string joystickSetting = "";
				// An enum value outside these three cases leaves the id empty, so after the reset
				// no joystick entry is selected.
				switch(joystickAlign)
					{
						case JoystickHorizontalAlign.Left:
							joystickSetting = "JoystickLeft";
							break;
						case JoystickHorizontalAlign.Center:
							joystickSetting = "JoystickCenter";
							break;
						case JoystickHorizontalAlign.Right:
							joystickSetting = "JoystickRight";
							break;
					}

				k.settingsPage.ResetSettingStates ("JoystickGroup");
				k.settingsPage.SetSettingState ("JoystickGroup", joystickSetting, true);

				k.events.DoUpdateDbinitData ("settings", "joystickAlign", k.virtualJoystick.HorizontalAlignEnumToString (joystickAlign));
			}
	}

	public virtual void SetJoystickAlign (JoystickHorizontalAlign joystickAlign)
	{
		SetJoystickAlign (joystickAlign, SenderType.Anything);
	}

	/// <summary>
	/// Only stores the flag. No control in this class is shown or hidden by it.
	/// </summary>
	public virtual void SetLinksVisible (bool linksVisible, SenderType senderType)
	{
		kGlobals.linksVisible = linksVisible;
	}

	public virtual void SetLinksVisible (bool linksVisible)
	{
		SetLinksVisible (linksVisible, SenderType.Anything);
	}

	/// <summary>
	/// Controls both the languages settings group and the Languages popup item.
	/// </summary>
	public virtual void SetLanguagesVisible (bool languagesVisible, SenderType senderType)
	{
		kGlobals.languagesVisible = languagesVisible;

		kService.settingsPage.SetGroupVisible ("LanguagesGroup", languagesVisible);

		kService.popupMenu.SetItemVisible ("Languages", languagesVisible);
	}

	public virtual void SetLanguagesVisible (bool languagesVisible)
	{
		SetLanguagesVisible (languagesVisible, SenderType.Anything);
	}

	/// <summary>
	/// Any sender except Value switches the data language and saves the id in PlayerPrefs under
	/// user_selected_lang. Value or Anything selects the matching submenu item, with both of its
	/// icons, and the matching settings entry. updateDbInit decides whether the language is also
	/// reported.
	/// </summary>
	public virtual void SetLanguage (string id, SenderType senderType, bool updateDbInit)
	{
		kGlobals.languageId = id;

		if(senderType != SenderType.Value)
			{
				k.data.SetLanguage (id);

				PlayerPrefs.SetString ("user_selected_lang", id);
			}

		if(senderType == SenderType.Value || senderType == SenderType.Anything)
			{
				PopupMenuItemStruct langs = k.popupMenu.GetItem ("Languages");
				if(langs != null)
					{
						// The item state and both icon states are cleared for every language
						// before the chosen one is marked. If no submenu item has id "Languages_"
						// plus the code, everything stays cleared.
						k.submenu.ResetItemStates (langs.id);
						k.submenu.ResetIconLeftStates (langs.id);
						k.submenu.ResetIconRightStates (langs.id);

						// Submenu and settings ids are "Languages_" followed by the language id,
						// which is the same pattern that OnSubmenuItemClick and OnSettingClick
						// match.
						SubmenuItemStruct lang = k.submenu.GetItem (langs.id, "Languages_" + id);
						if(lang != null)
							{
								lang.SetState (true);
								lang.SetIconLeftState (true);
								lang.SetIconRightState (true);
							}
					}

				string langSetting = "Languages_" + id;
				k.settingsPage.ResetSettingStates ("LanguagesGroup");
				k.settingsPage.SetSettingState ("LanguagesGroup", langSetting, true);

				if(updateDbInit)
					k.events.DoUpdateDbinitData ("settings", "language", id);
			}
	}

	public virtual void SetLanguage (string id, SenderType senderType)
	{
		SetLanguage (id, senderType, true);
	}

	public virtual void SetLanguage (string id)
	{
		SetLanguage (id, SenderType.Anything);
	}

	/// <summary>
	/// Only stores the address; this class does not use it.
	/// </summary>
	public virtual void SetWebMenuAddress (string webMenuAddress, SenderType senderType)
	{
		kGlobals.webMenuAddress = webMenuAddress;
	}

	public virtual void SetWebMenuAddress (string webMenuAddress)
	{
		SetWebMenuAddress (webMenuAddress, SenderType.Anything);
	}

	public virtual void SetWebMenuVisible (bool webMenuVisible, SenderType senderType)
	{
		webMenuVisible = false;

		if(kGlobals.kioskMode)
			webMenuVisible = false;

		kGlobals.webMenuVisible = webMenuVisible;

		kService.toolButtons.SetVisible ("WebMenu", webMenuVisible);
	}

	public virtual void SetWebMenuVisible (bool webMenuVisible)
	{
		SetWebMenuVisible (webMenuVisible, SenderType.Anything);
	}

	/// <summary>
	/// Kiosk mode, offline mode or the lack of the data-source connection force the request to
	/// false. Once kGlobals.forcedMenu3DVisible is set, later calls change nothing.
	/// </summary>
	public virtual void SetMenu3DVisible (bool menu3DVisible, SenderType senderType)
	{
		if(kGlobals.kioskMode || !k.dataSource.HasGalvodexConnection () || kGlobals.offlineModeActive)
			menu3DVisible = false;

		if(!kGlobals.forcedMenu3DVisible)
			{
				kGlobals.menu3DVisible = menu3DVisible;

				k.toolButtons.SetVisible ("Menu3D", menu3DVisible);

				k.popupMenu.SetItemVisible ("Menu3D", menu3DVisible);
			}
	}

	public virtual void SetMenu3DVisible (bool menu3DVisible)
	{
		SetMenu3DVisible (menu3DVisible, SenderType.Anything);
	}

	/// <summary>
	/// The request is applied before the lock is set, so a forced call still takes effect and then
	/// freezes the visibility for all later calls.
	/// </summary>
	public virtual void SetMenu3DVisible (bool menu3DVisible, bool forced)
	{
		SetMenu3DVisible (menu3DVisible, SenderType.Anything);

		if(forced)
			kGlobals.forcedMenu3DVisible = true;
	}

	/// <summary>
	/// The menu button bar is shown or hidden straight away. Unlike the other bars, it is used
	/// without a null check here.
	/// </summary>
	public virtual void SetMenuButtonVisible (bool menuButtonVisible, SenderType senderType)
	{
		kGlobals.menuButtonVisible = menuButtonVisible;

		if(menuButtonVisible)
			k.menuButtonBar.Show ();
		else
			k.menuButtonBar.Hide ();
	}

	public virtual void SetMenuButtonVisible (bool menuButtonVisible)
	{
		SetMenuButtonVisible (menuButtonVisible, SenderType.Anything);
	}

	/// <summary>
	/// Any sender except Value mutes or unmutes the audio listener. Value or Anything moves the
	/// volume sliders and button states, stores the volume and reports it.
	/// </summary>
	public virtual void SetMute (bool isMute, SenderType senderType)
	{
		if(senderType != SenderType.Value)
			{
				if(isMute)
					kService.audioListener.Mute ();
				else
					kService.audioListener.Unmute ();
			}

		if(senderType == SenderType.Value || senderType == SenderType.Anything)
			{
				// Unmuting restores the listener's original volume, not kGlobals.volume. Muting
				// stores and reports 0, so a mute survives a restore from kGlobals.
				float origVol = kService.audioListener.GetOriginalVolume ();

				if(isMute)
					{
						kService.popupMenu.SetItemState ("Volume", false);
						kService.popupMenu.SetItemSliderValue ("Volume", 0.0f);

						kService.toolButtons.SetState ("Volume", false);
						kService.toolButtons.SetSliderValue ("Volume", 0.0f);

						kGlobals.volume = 0.0f;

						kService.events.DoUpdateDbinitData ("settings", "volume", 0);
					}
				else
					{
						kService.popupMenu.SetItemState ("Volume", true);
						kService.popupMenu.SetItemSliderValue ("Volume", origVol);

						kService.toolButtons.SetState ("Volume", true);
						kService.toolButtons.SetSliderValue ("Volume", origVol);

						kGlobals.volume = origVol;

						kService.events.DoUpdateDbinitData ("settings", "volume", origVol);
					}
			}
	}

	public virtual void SetMute (bool isMute)
	{
		SetMute (isMute, SenderType.Anything);
	}

	/// <summary>
	/// Does nothing for page ids the page manager does not know. kGlobals.pageId holds the shown
	/// page id, or an empty string once a page is hidden.
	/// </summary>
	public virtual void SetPage (string pageId, bool show, SenderType senderType)
	{
		if(k.pageManager.PageExists (pageId))
			{
				kGlobals.pageId = show ? pageId : "";

				// Any sender except Value opens or closes the page. HidePage takes no id, so
				// closing any page closes whichever one is current.
				if(senderType != SenderType.Value)
					{
						if(show)
							k.pageManager.ShowPage (pageId);
						else
							k.pageManager.HidePage ();
					}

				if(senderType == SenderType.Value || senderType == SenderType.Anything)
					{
						// The popup items for the four pages always end up with at most one
						// selected. Tool buttons of other pages are cleared only when a page is
						// shown; hiding a page clears only its own button.
						if(pageId == "help")
							{
								k.popupMenu.SetItemState ("Help", show);
								k.popupMenu.SetItemState ("Info", false);
								k.popupMenu.SetItemState ("Related", false);
								k.popupMenu.SetItemState ("Settings", false);

								k.toolButtons.SetState ("Help", show);
								if(show)
									{
										k.toolButtons.SetState ("Info", false);
										k.toolButtons.SetState ("Related", false);
										k.toolButtons.SetState ("Settings", false);
									}
							}
						if(pageId == "info")
							{
								k.popupMenu.SetItemState ("Help", false);
								k.popupMenu.SetItemState ("Info", show);
								k.popupMenu.SetItemState ("Related", false);
								k.popupMenu.SetItemState ("Settings", false);

								k.toolButtons.SetState ("Info", show);
								if(show)
									{
										k.toolButtons.SetState ("Help", false);
										k.toolButtons.SetState ("Related", false);
										k.toolButtons.SetState ("Settings", false);
									}
							}
						if(pageId == "related")
							{
								k.popupMenu.SetItemState ("Help", false);
								k.popupMenu.SetItemState ("Info", false);
								k.popupMenu.SetItemState ("Related", show);
								k.popupMenu.SetItemState ("Settings", false);

								k.toolButtons.SetState ("Related", show);
								if(show)
									{
										k.toolButtons.SetState ("Help", false);
										k.toolButtons.SetState ("Info", false);
										k.toolButtons.SetState ("Settings", false);
									}
							}
						if(pageId == "settings")
							{
								k.popupMenu.SetItemState ("Help", false);
								k.popupMenu.SetItemState ("Info", false);
								k.popupMenu.SetItemState ("Related", false);
								k.popupMenu.SetItemState ("Settings", show);

								k.toolButtons.SetState ("Settings", show);
								if(show)
									{
										k.toolButtons.SetState ("Help", false);
										k.toolButtons.SetState ("Info", false);
										k.toolButtons.SetState ("Related", false);
									}
							}
						// The export page has no popup item or tool button of its own, so it only
						// clears the others.
						if(pageId == "export")
							{
								k.popupMenu.SetItemState ("Help", false);
								k.popupMenu.SetItemState ("Info", false);
								k.popupMenu.SetItemState ("Related", false);
								k.popupMenu.SetItemState ("Settings", false);

								if(show)
									{
										k.toolButtons.SetState ("Help", false);
										k.toolButtons.SetState ("Info", false);
										k.toolButtons.SetState ("Related", false);
										k.toolButtons.SetState ("Settings", false);
									}
							}

						// The reported page uses the same empty-when-hidden rule as
						// kGlobals.pageId, which lets SetupFromDbinit reopen it.
						k.events.DoUpdateDbinitData ("settings", "page", show ? pageId : "");
					}
			}
	}

	public virtual void SetPage (string pageId, bool show)
	{
		SetPage (pageId, show, SenderType.Anything);
	}

	/// <summary>
	/// Hiding panning turns it off on every orbit camera while kGlobals.panning keeps the user's
	/// value. Showing it again restores that value. The false argument is passed through to each
	/// camera's SetPanning.
	/// </summary>
	public virtual void SetPanningVisible (bool panningVisible, SenderType senderType)
	{
		kGlobals.panningVisible = panningVisible;

		bool panning = panningVisible ? kGlobals.panning : false;

		foreach(kCameraControl cc in kService.cameraManager.cameras)
			{
				if(cc is kCameraOrbit)
					(cc as kCameraOrbit).SetPanning (panning, false);
			}

		kService.toolButtons.SetVisible ("Panning", panningVisible);

		kService.popupMenu.SetItemVisible ("Panning", panningVisible);
	}

	public virtual void SetPanningVisible (bool panningVisible)
	{
		SetPanningVisible (panningVisible, SenderType.Anything);
	}

	/// <summary>
	/// Unlike SetPanningVisible, this writes the panning field directly on each orbit camera and
	/// updates the button and popup states for every sender type.
	/// </summary>
	public virtual void SetPanning (bool panning, SenderType senderType)
	{
		kGlobals.panning = panning;

		foreach(kCameraControl cc in kService.cameraManager.cameras)
			{
				if(cc is kCameraOrbit)
					(cc as kCameraOrbit).panning = panning;
			}

		kService.toolButtons.SetState ("Panning", panning);

		kService.popupMenu.SetItemState ("Panning", panning);

		kService.events.DoUpdateDbinitData ("settings", "panning", panning);
	}

	public virtual void SetPanning (bool panning)
	{
		SetPanning (panning, SenderType.Anything);
	}

	/// <summary>
	/// Passes the flag unchanged to MuteMusic, and also sets the Music button state and reports the
	/// value for every sender.
	/// </summary>
	public virtual void SetMusic (bool music, SenderType senderType)
	{
		kGlobals.music = music;

		k.audioListener.MuteMusic (music);

		kService.toolButtons.SetState ("Music", music);

		kService.events.DoUpdateDbinitData ("settings", "music", music);
	}

	public virtual void SetMusic (bool music)
	{
		SetMusic (music, SenderType.Anything);
	}

	/// <summary>
	/// Unlike most visibility setters, this one reports its flag under the controls section.
	/// </summary>
	public virtual void SetMusicVisible (bool musicVisible, SenderType senderType)
	{
		kGlobals.musicVisible = musicVisible;

		kService.toolButtons.SetVisible ("Music", musicVisible);

		kService.events.DoUpdateDbinitData ("controls", "music", musicVisible);
	}

	public virtual void SetMusicVisible (bool musicVisible)
	{
		SetMusicVisible (musicVisible, SenderType.Anything);
	}

	public virtual void SetPerformanceVisible (bool performanceVisible, SenderType senderType)
	{
		kGlobals.performanceVisible = performanceVisible;

		kService.settingsPage.SetGroupVisible ("PerformanceGroup", performanceVisible);
	}

	public virtual void SetPerformanceVisible (bool performanceVisible)
	{
		SetPerformanceVisible (performanceVisible, SenderType.Anything);
	}

	/// <summary>
	/// Any sender except Value changes the active performance level. Value or Anything selects the
	/// matching settings entry; the level is not reported.
	/// </summary>
	public virtual void SetPerformanceLevel (PerformanceLevel performanceLevel, SenderType senderType)
	{
		kGlobals.performanceLevel = performanceLevel;

		if(senderType != SenderType.Value)
			k.performance.level = performanceLevel;

		if(senderType == SenderType.Value || senderType == SenderType.Anything)
			{
				string performanceSetting = "";
				switch(performanceLevel)
					{
						case PerformanceLevel.Low:
							performanceSetting = "PerformanceLow";
							break;
						case PerformanceLevel.Medium:
							performanceSetting = "PerformanceMedium";
							break;
						case PerformanceLevel.High:
							performanceSetting = "PerformanceHigh";
							break;
					}

				k.settingsPage.ResetSettingStates ("PerformanceGroup");
				k.settingsPage.SetSettingState ("PerformanceGroup", performanceSetting, true);
			}
	}

	public virtual void SetPerformanceLevel (PerformanceLevel performanceLevel)
	{
		SetPerformanceLevel (performanceLevel, SenderType.Anything);
	}

	/// <summary>
	/// Writes straight to the popup menu and stores nothing in kGlobals, so SetupFromGlobals does
	/// not restore it.
	/// </summary>
	public virtual void SetPopupMenuUptime (float popupMenuUptime, SenderType senderType)
	{
		k.popupMenu.uptime = popupMenuUptime;
	}

	public virtual void SetPopupMenuUptime (float popupMenuUptime)
	{
		SetPopupMenuUptime (popupMenuUptime, SenderType.Anything);
	}

	/// <summary>
	/// Enables or disables the popup menu as a whole, not a single item.
	/// </summary>
	public virtual void SetPopupMenuVisible (bool popupMenuVisible, SenderType senderType)
	{
		kGlobals.popupMenuVisible = popupMenuVisible;

		kService.popupMenu.popupMenuEnabled = popupMenuVisible;
	}

	public virtual void SetPopupMenuVisible (bool popupMenuVisible)
	{
		SetPopupMenuVisible (popupMenuVisible, SenderType.Anything);
	}

	/// <summary>
	/// Uses the same rules as SetMenu3DVisible: kiosk mode, offline mode or the lack of the
	/// data-source connection force false, and kGlobals.forcedRelatedVisible freezes the value.
	/// </summary>
	public virtual void SetRelatedVisible (bool relatedVisible, SenderType senderType)
	{
		if(kGlobals.kioskMode || !k.dataSource.HasGalvodexConnection () || kGlobals.offlineModeActive)
			relatedVisible = false;

		if(!kGlobals.forcedRelatedVisible)
			{
				kGlobals.relatedVisible = relatedVisible;

				k.popupMenu.SetItemVisible ("Related", relatedVisible);

				k.toolButtons.SetVisible ("Related", relatedVisible);
			}
	}

	public virtual void SetRelatedVisible (bool relatedVisible)
	{
		SetRelatedVisible (relatedVisible, SenderType.Anything);
	}

	/// <summary>
	/// As with the forced Menu3D overload, the value is applied first and then locked.
	/// </summary>
	public virtual void SetRelatedVisible (bool relatedVisible, bool forced)
	{
		SetRelatedVisible (relatedVisible, SenderType.Anything);

		if(forced)
			kGlobals.forcedRelatedVisible = true;
	}

	/// <summary>
	/// Kiosk mode always hides the Drawing popup item, whatever is requested.
	/// </summary>
	public virtual void SetDrawingVisible (bool drawingVisible, SenderType senderType)
	{
		if(kGlobals.kioskMode)
			drawingVisible = false;

		kGlobals.drawingVisible = drawingVisible;

		k.popupMenu.SetItemVisible ("Drawing", drawingVisible);
	}

	public virtual void SetDrawingVisible (bool drawingVisible)
	{
		SetDrawingVisible (drawingVisible, SenderType.Anything);
	}

	/// <summary>
	/// Shows or hides the drawing tool and sets the Drawing popup state for every sender type.
	/// </summary>
	public virtual void SetDrawing (bool drawing, SenderType senderType)
	{
		kGlobals.drawing = drawing;

		if(drawing)
			k.drawTool.Show ();
		else
			k.drawTool.Hide ();

		k.popupMenu.SetItemState ("Drawing", drawing);
	}

	public virtual void SetDrawing (bool panning)
	{
		SetDrawing (panning, SenderType.Anything);
	}

	/// <summary>
	/// Hiding rotation turns it off on orbit and surface cameras while kGlobals.rotating keeps the
	/// user's value for when it is shown again. Free-view cameras are not changed here, although
	/// SetRotating updates them.
	/// </summary>
	public virtual void SetRotatingVisible (bool rotatingVisible, SenderType senderType)
	{
		kGlobals.rotatingVisible = rotatingVisible;

		bool rotating = rotatingVisible ? kGlobals.rotating : false;

		foreach(kCameraControl cc in kService.cameraManager.cameras)
			{
				if(cc is kCameraOrbit)
					(cc as kCameraOrbit).SetRotating (rotating, false);
				else if(cc is kCameraSurface)
					(cc as kCameraSurface).SetRotating (rotating, false);
			}

		kService.toolButtons.SetVisible ("Rotating", rotatingVisible);

		kService.popupMenu.SetItemVisible ("Rotating", rotatingVisible);
	}

	public virtual void SetRotatingVisible (bool rotatingVisible)
	{
		SetRotatingVisible (rotatingVisible, SenderType.Anything);
	}

	/// <summary>
	/// In VR, rotation can only be switched off. For example, with kGlobals.vr true,
	/// SetRotating(true) changes nothing at all, while SetRotating(false) runs normally. Outside VR
	/// every value is applied.
	/// </summary>
	public virtual void SetRotating (bool rotating, SenderType senderType)
	{
		if(!kGlobals.vr || kGlobals.vr && !rotating)
			{
				kGlobals.rotating = rotating;

				// The rotating field is set on orbit, surface and free-view cameras; any other
				// camera type is skipped.
				foreach(kCameraControl cc in kService.cameraManager.cameras)
					{
						if(cc is kCameraOrbit)
							(cc as kCameraOrbit).rotating = rotating;
						else if(cc is kCameraSurface)
							(cc as kCameraSurface).rotating = rotating;
						else if(cc is kCameraFreeview)
							(cc as kCameraFreeview).rotating = rotating;
					}

				kService.toolButtons.SetState ("Rotating", rotating);

				kService.popupMenu.SetItemState ("Rotating", rotating);

				kService.events.DoUpdateDbinitData ("settings", "rotating", rotating);
			}
	}

	public virtual void SetRotating (bool rotating)
	{
		SetRotating (rotating, SenderType.Anything);
	}

	/// <summary>
	/// Copies the flag to every orbit, surface and free-view camera and reports it for every
	/// sender.
	/// </summary>
	public virtual void SetRotationGesture (bool rotationGesture, SenderType senderType)
	{
		kGlobals.rotationGesture = rotationGesture;

		foreach(kCameraControl cc in kService.cameraManager.cameras)
			{
				if(cc is kCameraOrbit)
					(cc as kCameraOrbit).rotationGesture = rotationGesture;
				else if(cc is kCameraSurface)
					(cc as kCameraSurface).rotationGesture = rotationGesture;
				else if(cc is kCameraFreeview)
					(cc as kCameraFreeview).rotationGesture = rotationGesture;
			}

		kService.events.DoUpdateDbinitData ("settings", "rotationGesture", rotationGesture);
	}

	public virtual void SetRotationGesture (bool rotationGesture)
	{
		SetRotationGesture (rotationGesture, SenderType.Anything);
	}

	public virtual void SetScreenshotVisible (bool screenshotVisible, SenderType senderType)
	{
		screenshotVisible = false;

		if(kGlobals.kioskMode)
			screenshotVisible = false;

		kGlobals.screenshotVisible = screenshotVisible;

		kService.toolButtons.SetVisible ("Screenshot", screenshotVisible);

		kService.events.DoUpdateDbinitData ("controls", "screenshot", screenshotVisible);
	}

	public virtual void SetScreenshotVisible (bool screenshotVisible)
	{
		SetScreenshotVisible (screenshotVisible, SenderType.Anything);
	}

	/// <summary>
	/// Switches screenshot mode. The Screenshot button takes its state from kGlobals.screenshot
	/// rather than from the argument, so it follows whatever SetScreenshotMode stored.
	/// </summary>
	public virtual void SetScreenshot (bool _screenshot)
	{
		k.screenshotTool.SetScreenshotMode (_screenshot);
		k.toolButtons.SetState ("Screenshot", kGlobals.screenshot);

		// On leaving screenshot mode, the drawing tool is shown again if drawing is on. Otherwise
		// full screen is left, unless the drawing tool is still in draw mode.
		if(!_screenshot)
			{
				if(kGlobals.drawing)
					k.drawTool.SetVisible (true);
				else
					{
						if(!k.drawTool.GetDrawMode ())
							SetFullScreen (false);
					}
			}
	}

	/// <summary>
	/// Stores the colour in kGlobals and in the text manager, and reports it as hex so the setups
	/// can read it back with HexToColor.
	/// </summary>
	public virtual void SetScreenshotLineColor (Color color, SenderType senderType)
	{
		kGlobals.screenshotLineColor = color;
		
		kService.textManager.screenshotLineColor = color;
		
		kService.events.DoUpdateDbinitData ("settings", "screenshotLineColor", kConverter.ColorToHex (color));
	}

	public virtual void SetScreenshotLineColor (Color color)
	{
		SetScreenshotLineColor (color, SenderType.Anything);
	}

	/// <summary>
	/// Works the same way as SetScreenshotLineColor, for the text colour.
	/// </summary>
	public virtual void SetScreenshotTextColor (Color color, SenderType senderType)
	{
		kGlobals.screenshotTextColor = color;
		
		kService.textManager.screenshotTextColor = color;
		
		kService.events.DoUpdateDbinitData ("settings", "screenshotTextColor", kConverter.ColorToHex (color));
	}

	public virtual void SetScreenshotTextColor (Color color)
	{
		SetScreenshotTextColor (color, SenderType.Anything);
	}

	/// <summary>
	/// Any sender except Value switches the secondary data language. For Value or Anything, the
	/// right icon moves to the matching language item and the id is reported, but only when that
	/// submenu item exists.
	/// </summary>
	public virtual void SetSecondaryLanguage (string id, SenderType senderType)
	{
		kGlobals.secondaryLanguageId = id;

		if(senderType != SenderType.Value)
			kService.data.SetSecondaryLanguage (id);

		if(senderType == SenderType.Value || senderType == SenderType.Anything)
			{
				PopupMenuItemStruct langs = kService.popupMenu.GetItem ("Languages");

				if(langs != null)
					{
						SubmenuItemStruct lang = kService.submenu.GetItem (langs.id, "Languages_" + id);

						if(langs != null && lang != null)
							{
								kService.submenu.ResetIconRightStates (langs.id);
								lang.SetIconRightState (true);

								kService.events.DoUpdateDbinitData ("settings", "secondaryLanguage", id);
							}
					}
			}
	}

	public virtual void SetSecondaryLanguage (string id)
	{
		SetSecondaryLanguage (id, SenderType.Anything);
	}

	/// <summary>
	/// Only stores the flag and asks the popup menu to rebuild its languages; the sender type is
	/// not used.
	/// </summary>
	public virtual void SetSecondaryLanguageVisible (bool secondaryLanguageVisible, SenderType senderType)
	{
		kGlobals.secondaryLanguageVisible = secondaryLanguageVisible;

		k.popupMenu.ResetLanguages ();
	}

	public virtual void SetSecondaryLanguageVisible (bool secondaryLanguageVisible)
	{
		SetSecondaryLanguageVisible (secondaryLanguageVisible, SenderType.Anything);
	}

	/// <summary>
	/// Kiosk mode always hides the Settings button and popup item.
	/// </summary>
	public virtual void SetSettingsVisible (bool settingsVisible, SenderType senderType)
	{
		if(kGlobals.kioskMode)
			settingsVisible = false;

		kGlobals.settingsVisible = settingsVisible;

		kService.toolButtons.SetVisible ("Settings", settingsVisible);

		kService.popupMenu.SetItemVisible ("Settings", settingsVisible);
	}

	public virtual void SetSettingsVisible (bool settingsVisible)
	{
		SetSettingsVisible (settingsVisible, SenderType.Anything);
	}

	/// <summary>
	/// Only the skins settings group is changed; the current skin stays as it is.
	/// </summary>
	public virtual void SetSkinsVisible (bool skinsVisible, SenderType senderType)
	{
		kGlobals.skinsVisible = skinsVisible;

		kService.settingsPage.SetGroupVisible ("SkinsGroup", skinsVisible);
	}

	public virtual void SetSkinsVisible (bool skinsVisible)
	{
		SetSkinsVisible (skinsVisible, SenderType.Anything);
	}

	/// <summary>
	/// No global is stored for this. SetupFromService and OnSkinChanged also set the same group,
	/// and the last call wins.
	/// </summary>
	public virtual void SetSkinSizeVisible (bool skinSizeVisible, SenderType senderType)
	{
		kService.settingsPage.SetGroupVisible ("SkinSizeGroup", skinSizeVisible);
	}

	public virtual void SetSkinSizeVisible (bool skinSizeVisible)
	{
		SetSkinSizeVisible (skinSizeVisible, SenderType.Anything);
	}

	/// <summary>
	/// Resizes the skin and reports the size; no global keeps it for SetupFromGlobals.
	/// </summary>
	public virtual void SetSkinSize (float size, SenderType senderType)
	{
		k.skinManager.ResizeSkin (size);

		k.events.DoUpdateDbinitData ("settings", "skinSize", size);
	}

	public virtual void SetSkinSize (float size)
	{
		SetSkinSize (size, SenderType.Anything);
	}

	/// <summary>
	/// kGlobals holds the full skin id, while the settings entry is chosen by base id. For example,
	/// a skin whose base id is "blue" selects "Skins_blue".
	/// </summary>
	public virtual void SetSkin (string id, SenderType senderType)
	{
		kGlobals.skinId = id;

		// Any sender except Value loads the skin in the skin manager and reports it.
		if(senderType != SenderType.Value)
			{
				k.skinManager.SetSkin (id);

				k.events.DoUpdateDbinitData ("settings", "skin", id);
			}

		if(senderType == SenderType.Value || senderType == SenderType.Anything)
			{
				string skinSetting = "Skins_" + k.skinManager.GetSkinBaseId (id);

				k.settingsPage.ResetSettingStates ("SkinsGroup");
				k.settingsPage.SetSettingState ("SkinsGroup", skinSetting, true);

				k.events.DoUpdateDbinitData ("settings", "skin", id);
			}
	}

	public virtual void SetSkin (string id)
	{
		SetSkin (id, SenderType.Anything);
	}

	/// <summary>
	/// Switching the speaker's GameObject active or inactive is what turns speech on or off. The
	/// popup state follows it for every sender.
	/// </summary>
	public virtual void SetTextToSpeech (bool textToSpeech, SenderType senderType)
	{
		kGlobals.textToSpeech = textToSpeech;

		k.textToSpeech.GetSpeaker ().gameObject.SetActive (textToSpeech);

		k.popupMenu.SetItemState ("TextToSpeech", textToSpeech);
	}

	public virtual void SetTextToSpeech (bool textToSpeech)
	{
		SetTextToSpeech (textToSpeech, SenderType.Anything);
	}

	/// <summary>
	/// When visibility is requested, this starts a test download and waits for it, and any download
	/// error hides the feature. A false request skips the download.
	/// </summary>
	public virtual IEnumerator SetTextToSpeechVisible (bool textToSpeechVisible, SenderType senderType)
	{
		if(textToSpeechVisible)
			{
				DownloadStruct test = k.downloadManager.CreateDownload ("http://text2speech.example/");
				yield return StartCoroutine (test.WaitForDownload ());

				if(!string.IsNullOrEmpty (test.error))
					textToSpeechVisible = false;
			}

		// The popup item and the flag are set only after the check, so for a true request they
		// change a later frame than the call.
		kGlobals.textToSpeechVisible = textToSpeechVisible;

		k.popupMenu.SetItemVisible ("TextToSpeech", textToSpeechVisible);
	}

	/// <summary>
	/// StartCoroutine runs the coroutine at once up to its first yield. A false request is
	/// therefore fully applied before this returns, while a true one finishes only after the
	/// download.
	/// </summary>
	public virtual void SetTextToSpeechVisible (bool textToSpeechVisible)
	{
		StartCoroutine (SetTextToSpeechVisible (textToSpeechVisible, SenderType.Anything));
	}

	/// <summary>
	/// The site lock forces texts to be hidden. The text-mode and text-game items are re-evaluated
	/// afterwards because their visibility also depends on kGlobals.textsVisible, which is set just
	/// above.
	/// </summary>
	public virtual void SetTextsVisible (bool textsVisible, SenderType senderType)
	{
		if(k.siteLock.hijacked)
			textsVisible = false;

		kGlobals.textsVisible = textsVisible;

		k.toolButtons.SetVisible ("Texts", textsVisible);

		k.popupMenu.SetItemVisible ("Texts", textsVisible);

		SetTextModesVisible (kGlobals.textModesVisible);

		SetTextGameVisible (kGlobals.textGameVisible);
	}

	public virtual void SetTextsVisible (bool textsVisible)
	{
		SetTextsVisible (textsVisible, SenderType.Anything);
	}

	/// <summary>
	/// Returns true when the hinted 2D texts give at least ten distinct strings, or failing that,
	/// when any cached quiz window has board game items.
	/// </summary>
	public virtual bool HasEnoughItemForBoardGame ()
	{
		int i;
		int j;
		string[] items = new string[0];

		// Only texts whose HasHint is true are collected, each as its text string.
		foreach(kText2D t2d in k.textManager.text2Ds)
			{
				if(t2d.HasHint ())
					items = items.Concat (new string[]{ t2d.text }).ToArray ();
			}

		// Walks from the last item down and drops an item if an earlier one is equal, so the first
		// copy of each string survives. For example, ["a","b","a","c","b"] becomes ["a","b","c"].
		i = items.Length - 1;
		for(; i > 0; i--)
			{
				j = i - 1;
				for(; j >= 0; j--)
					if(kUtils.StringsEqual (items[i], items[j]))
						{
							items = kUtils.RemoveItemFromArrayAtIndex (items, i);
							break;
						}
			}

		// Ten is the threshold, so nine distinct hinted texts fall through to the quiz check.
		if(items.Length >= 10)
			return true;

		i = 0;
		for(; i < windowQuiz.Length; i++)
			{
				if(windowQuiz[i] != null)
					if(windowQuiz[i].GetBoardGameQuizItems ().Length > 0)
						return true;
			}

		return false;
	}

	/// <summary>
	/// Changes nothing unless there are enough board game items, kGlobals.boardGame is on and the
	/// site lock is not hijacked. Kiosk mode forces the request to false before that check.
	/// </summary>
	public virtual void SetBoardGameVisible (bool boardGamesVisible)
	{
		int i;

		if(kGlobals.kioskMode)
			boardGamesVisible = false;

		if((HasEnoughItemForBoardGame () && kGlobals.boardGame) && !k.siteLock.hijacked)
			{
				i = 0;
				// Only the first GiveTask icon is changed, and the icon layout is then
				// recalculated.
				for(; i < kControlIcons.icons.Length; i++)
					{
						if(kControlIcons.icons[i].style == ControlIconStyle.GiveTask)
							{
								kControlIcons.icons[i].SetVisible (boardGamesVisible);

								break;
							}
					}

				k.controlIcons.UpdateRects ();
			}
	}

	/// <summary>
	/// Shows or hides the first AddTask icon and passes the same visibility on to the board game
	/// icon. If no AddTask icon exists, the board game icon is not changed by this call.
	/// </summary>
	public virtual void SetExerciseVisible (bool exerciseVisible)
	{
		int i;

		if(kGlobals.kioskMode)
			exerciseVisible = false;

		i = 0;
		for(; i < kControlIcons.icons.Length; i++)
			{
				if(kControlIcons.icons[i].style == ControlIconStyle.AddTask)
					{
						kControlIcons.icons[i].SetVisible (exerciseVisible);

						SetBoardGameVisible (exerciseVisible);

						break;
					}
			}

		k.controlIcons.UpdateRects ();
	}

	/// <summary>
	/// The TextMode popup item is visible only when both text modes and texts are visible.
	/// </summary>
	public virtual void SetTextModesVisible (bool textModesVisible, SenderType senderType)
	{
		kGlobals.textModesVisible = textModesVisible;

		k.popupMenu.SetItemVisible ("TextMode", textModesVisible && kGlobals.textsVisible);
	}

	public virtual void SetTextModesVisible (bool textModesVisible)
	{
		SetTextModesVisible (textModesVisible, SenderType.Anything);
	}

	/// <summary>
	/// The TextGame popup item also needs the text game to be playable, besides its own flag and
	/// text visibility.
	/// </summary>
	public virtual void SetTextGameVisible (bool textGameVisible, SenderType senderType)
	{
		kGlobals.textGameVisible = textGameVisible;

		k.popupMenu.SetItemVisible ("TextGame", k.textGame.CanPlay () && textGameVisible && kGlobals.textsVisible);
	}

	public virtual void SetTextGameVisible (bool textGameVisible)
	{
		SetTextGameVisible (textGameVisible, SenderType.Anything);
	}

	/// <summary>
	/// The site lock forces texts off. Turning texts off clears the selection, deactivates texts,
	/// lines and objects, resets to the common text mode and stops a running text game.
	/// </summary>
	public virtual void SetTexts (bool texts, SenderType senderType)
	{
		if(k.siteLock.hijacked)
			texts = false;

		kGlobals.texts = texts;

		if(texts)
			{
				k.textManager.ActivateTexts ();

				k.textManager.ActivateLines ();

				k.textManager.ActivateObjects ();
				
				// An exercise export of type Place becomes ready when texts come on, and Choice,
				// Place or Pair exports stop being ready when texts go off.
				if(k.windowExerciseExport.GetSelectedType () == ExerciseExportType.Place)
					k.windowExerciseExport.SetReady (true);
			}
		else
			{
				k.textManager.ClearSelected ();

				k.textManager.DeactivateTexts ();

				k.textManager.DeactivateLines ();

				k.textManager.DeactivateObjects ();

				// This uses the Anything sender, so the text mode menu is also reset to Common and
				// reported.
				SetTextMode (TextMode.Common);

				if(k.textGame.isPlaying)
					k.textGame.Stop (false);
					
				if(k.windowExerciseExport.GetSelectedType () == ExerciseExportType.Choice || k.windowExerciseExport.GetSelectedType () == ExerciseExportType.Place || k.windowExerciseExport.GetSelectedType () == ExerciseExportType.Pair)
					k.windowExerciseExport.SetReady (false);
			}

		k.popupMenu.SetItemState ("Texts", texts);

		k.toolButtons.SetState ("Texts", texts);

		k.events.DoUpdateDbinitData ("settings", "texts", texts);
	}

	public virtual void SetTexts (bool texts)
	{
		SetTexts (texts, SenderType.Anything);
	}

	/// <summary>
	/// Any sender except Value applies the mode to the text manager; game mode first switches texts
	/// on if they are off. Value or Anything refreshes the text mode menus.
	/// </summary>
	public virtual void SetTextMode (TextMode textMode, SenderType senderType)
	{
		kGlobals.textMode = textMode;

		if(senderType != SenderType.Value)
			{
				// SetTexts(true) can still leave texts off when the site lock is hijacked; the
				// game mode is applied to the text manager anyway.
				if(textMode == TextMode.Game)
					if(!kGlobals.texts)
						SetTexts (true);

				kService.textManager.SetTextMode (textMode);
			}

		if(senderType == SenderType.Value || senderType == SenderType.Anything)
			UpdatePopupMenuTextMode (textMode);
	}

	/// <summary>
	/// The TextMode popup item shows the icons of the chosen submenu entry; for example,
	/// ExtraHidden shows the Extra entry's left icons. Game mode clears those icons and marks the
	/// TextGame item instead.
	/// </summary>
	public virtual void UpdatePopupMenuTextMode (TextMode textMode)
	{
		PopupMenuItemStruct textModeMenu = k.popupMenu.GetItem ("TextMode");
		PopupMenuItemStruct textGameMenu = k.popupMenu.GetItem ("TextGame");
		SubmenuItemStruct textModeCommon = k.submenu.GetItem ("TextMode", "TextModeCommon");
		SubmenuItemStruct textModeExtra = k.submenu.GetItem ("TextMode", "TextModeExtra");

		k.submenu.ResetItemStates ("TextMode");
		k.submenu.ResetIconLeftStates ("TextMode");
		k.submenu.ResetIconRightStates ("TextMode");

		// Nothing is marked or reported unless both the common and extra submenu items exist.
		if(textModeCommon != null && textModeExtra != null)
			{
				switch(textMode)
					{
					case TextMode.Common:
						textModeCommon.SetState (true);

						textModeMenu.SetIcon (textModeCommon.iconLeftEnabled, true);
						textModeMenu.SetIcon (textModeCommon.iconLeftDisabled, false);
						textModeMenu.SetState (false);

						if(textGameMenu != null)
							textGameMenu.SetState (false);
						break;
					case TextMode.ExtraVisible:
						textModeExtra.SetIconLeftState (false);
						textModeExtra.SetIconRightState (true);
						textModeExtra.SetState (true);

						textModeMenu.SetIcon (textModeExtra.iconRightEnabled, true);
						textModeMenu.SetIcon (textModeExtra.iconRightDisabled, false);
						textModeMenu.SetState (false);

						if(textGameMenu != null)
							textGameMenu.SetState (false);
						break;
					case TextMode.ExtraHidden:
						textModeExtra.SetIconLeftState (true);
						textModeExtra.SetIconRightState (false);
						textModeExtra.SetState (true);

						textModeMenu.SetIcon (textModeExtra.iconLeftEnabled, true);
						textModeMenu.SetIcon (textModeExtra.iconLeftDisabled, false);
						textModeMenu.SetState (false);

						if(textGameMenu != null)
							textGameMenu.SetState (false);
						break;
					case TextMode.Game:
						textModeMenu.SetIcon (null, true);
						textModeMenu.SetIcon (null, false);
						textModeMenu.SetState (false);

						if(textGameMenu != null)
							textGameMenu.SetState (true);
						break;
					}

				kService.events.DoUpdateDbinitData ("settings", "textMode", kService.textManager.TextModeEnumToString (textMode));
			}
	}

	public virtual void SetTextMode (TextMode textMode)
	{
		SetTextMode (textMode, SenderType.Anything);
	}

	/// <summary>
	/// Controls both the Volume tool button and the Volume popup item.
	/// </summary>
	public virtual void SetVolumeVisible (bool volumeVisible, SenderType senderType)
	{
		kGlobals.volumeVisible = volumeVisible;

		kService.toolButtons.SetVisible ("Volume", volumeVisible);

		kService.popupMenu.SetItemVisible ("Volume", volumeVisible);
	}

	public virtual void SetVolumeVisible (bool volumeVisible)
	{
		SetVolumeVisible (volumeVisible, SenderType.Anything);
	}

	/// <summary>
	/// Every call arms the one-time volume message sent by Update, whatever the sender. Any sender
	/// except Value applies the volume to the audio listener.
	/// </summary>
	public virtual void SetVolume (float volume, SenderType senderType)
	{
		sendMessageOnVolumeChanged = true;

		kGlobals.volume = volume;

		if(senderType != SenderType.Value)
			kService.audioListener.SetVolume (volume);

		if(senderType == SenderType.Value || senderType == SenderType.Anything)
			{
				kService.popupMenu.SetItemSliderValue ("Volume", volume);
				// The on state means a volume above zero, so 0 shows the controls as off and any
				// small positive value shows them as on.
				kService.popupMenu.SetItemState ("Volume", volume > 0.0f);

				kService.toolButtons.SetSliderValue ("Volume", volume);
				kService.toolButtons.SetState ("Volume", volume > 0.0f);

				kService.events.DoUpdateDbinitData ("settings", "volume", volume);
			}
	}

	public virtual void SetVolume (float volume)
	{
		SetVolume (volume, SenderType.Anything);
	}

	/// <summary>
	/// Only stores the flag; no control is changed here.
	/// </summary>
	public virtual void SetZoomVisible (bool zoomVisible, SenderType senderType)
	{
		kGlobals.zoomVisible = zoomVisible;
	}

	public virtual void SetZoomVisible (bool zoomVisible)
	{
		SetZoomVisible (zoomVisible, SenderType.Anything);
	}
	
	/// <summary>
	/// Reports the flag that SetQuizAvailability stores.
	/// </summary>
	public virtual bool IsQuizAvailable()
	{
		return isQuizAvailable;
	}
	
	public virtual void SetQuizAvailability(bool _state)
	{
		isQuizAvailable = _state;
	}

	/// <summary>
	/// Refreshes the texts and layout of every UI part whose initialized flag is set, so parts not
	/// yet built are skipped. It then updates the title and info page if automated, and recomputes
	/// text-to-speech visibility for the new language.
	/// </summary>
	public virtual void OnLanguageChanged (object[] _params)
	{
		if(k.controlBar.initialized)
			{
				k.controlBar.HideThumbnail ();
				k.controlBar.Change ();
			}

		if(k.toolBar.initialized)
			k.toolBar.Change ();

		if(k.popupMenu.initialized)
			{
				k.popupMenu.UpdateTexts ();

				k.popupMenu.UpdateRects ();
				k.submenu.UpdateRects ();
			}

		if(k.infoPage.initialized)
			k.infoPage.UpdateTexts ();

		if(k.skinManager.initialized)
			k.skinManager.UpdateTexts ();

		if(k.settingsPage.initialized)
			{
				k.settingsPage.UpdateTexts ();
				k.settingsPage.UpdateRects ();

				k.settingsPage.ResetScrollPosition ();
			}

		if(k.helpPage.initialized)
			{
				k.helpPage.UpdateTexts ();

				k.helpPage.ResetScrollPosition ();
			}
			
		if(k.relatedPage.initialized)
			k.relatedPage.UpdateRelated ();

		if(k.textGameWindow.initialized)
			{
				k.textGameWindow.UpdateTexts ();
				
				k.textGameWindow.UpdateHeight ();
			}

		// The title event is wrapped in an empty catch, so a failure there does not stop the info
		// and speech updates below.
		if(automated.changeTitle)
			{
				try { 
					k.events.DoTitleChanged (k.toolBar.GetTitleRawText ()); 
				} catch (System.Exception) {}
			}

		if(automated.changeInfo)
			{
				// When the new language has no info, the info page is hidden at once and the Info
				// controls are hidden; otherwise SetInfoVisible(true) shows them, subject to its
				// own checks.
				if(!kService.infoPage.HasInfo ())
					{
						k.infoPage.HideImmediate ();

						SetInfoVisible (false);
					}
				else
					SetInfoVisible (true);
			}

		// This applies the same priority as the setups: the service flag counts only when dbinit
		// lacks controls/textToSpeech. Visibility then needs one of the two flags plus language
		// support.
		bool textToSpeechVisibleDbinit = false;
		bool textToSpeechVisibleService = false;

		if(kJson.JsonContainsKey (kData.service, "controls/textToSpeech") && !kJson.JsonContainsKey (kData.dbinit, "controls/textToSpeech"))
			textToSpeechVisibleService = kJson.JsonToBoolean (kData.service["controls"]["textToSpeech"]);

		if(kJson.JsonContainsKey (kData.dbinit, "controls/textToSpeech"))
			textToSpeechVisibleDbinit = kJson.JsonToBoolean (kData.dbinit["controls"]["textToSpeech"]);

		bool textToSpeechVisible = HasLanguageTTS (kData.language.id) && (textToSpeechVisibleDbinit || textToSpeechVisibleService);

		// If speech becomes unavailable it is also switched off. A true visibility is applied
		// later by the coroutine.
		SetTextToSpeechVisible (textToSpeechVisible);
		if(!textToSpeechVisible)
			SetTextToSpeech (false);
	}

	/// <summary>
	/// Defaults to true. Only when service has a supportedLanguages node does a matching language
	/// key decide, through its tts value. For example, an entry for "de" with tts false makes
	/// HasLanguageTTS("de") return false, while "fr" with no entry returns true.
	/// </summary>
	public virtual bool HasLanguageTTS(string langId)
	{
		bool textToSpeechVisible = true;
		
		if(kData.service != null && kJson.JsonContainsKey(kData.service, "supportedLanguages"))
			{
				foreach (KeyValuePair<string, JsonData> item in kData.service["supportedLanguages"])
					{
						try
							{
								string k = item.Key;
								JsonData v = item.Value;
				
								if(kUtils.StringsEqual(langId, k))
									{
										// An entry without a readable tts value throws inside the
										// try, so the loop keeps the previous result and moves on.
										textToSpeechVisible = kJson.JsonToBoolean(v["tts"]);
									}
							}
						catch (System.Exception)
							{
							}
					}
			}

		return textToSpeechVisible;
	}

	/// <summary>
	/// When neither anaglyph nor split is on, the NoStereoscopy entry is selected so the settings
	/// page shows one stereo option. The board game icon follows the AddTask icon's visibility.
	/// </summary>
	public virtual void OnReady (object[] _params)
	{
		if(!kGlobals.anaglyph && !kGlobals.split)
			SetNoStereoscopy ();

		if(k.controlIcons.GetIcon ("AddTask") != null)
			SetBoardGameVisible (k.controlIcons.GetIcon ("AddTask").visible);
	}

	/// <summary>
	/// Hides the control bar, its thumbnail, the tool bar and the settings page while a skin is
	/// being prepared. OnSkinChanged shows them again.
	/// </summary>
	public virtual void OnSkinReady (object[] _params)
	{
		if(k.controlBar.initialized)
			{
				k.controlBar.HideThumbnail ();
				k.controlBar.Hide ();
			}

		if(k.toolBar.initialized)
			k.toolBar.Hide ();

		if(k.settingsPage.initialized)
			k.settingsPage.Hide ();
	}

	/// <summary>
	/// Rebuilds the skin size entries for the new skin: all entries are hidden first, and then one
	/// "SkinSize_" entry is shown for each available size. For example, sizes {1, 2} show
	/// SkinSize_1 and SkinSize_2.
	/// </summary>
	public virtual void OnSkinChanged (object[] _params)
	{
		int i = 0;
		int[] sizes = new int[0];

		if(k.settingsPage.GetGroup ("SkinSizeGroup") != null)
			{
				i = 0;
				for(; i < k.settingsPage.GetGroup ("SkinSizeGroup").settings.Length; i++)
					k.settingsPage.GetGroup ("SkinSizeGroup").settings[i].visible = false;

				sizes = k.skinManager.GetAvailableSkinSizes ();
				i = 0;
				for(; i < sizes.Length; i++)
					k.settingsPage.SetSettingVisible ("SkinSizeGroup", "SkinSize_" + sizes[i], true);

				// The group is hidden only when exactly one size is available.
				k.settingsPage.SetGroupVisible ("SkinSizeGroup", sizes.Length != 1 ? true : false);
			}

		// The bars come back only when the viewer is not in full screen.
		if(k.controlBar.initialized && !kGlobals.fullScreen)
			StartCoroutine (k.controlBar.Show ());

		if(k.toolBar.initialized && !kGlobals.fullScreen)
			StartCoroutine (k.toolBar.Show ());

		// After the scene has started, the settings page is reopened, since the skin was most
		// likely changed from it and OnSkinReady hid it.
		if(k.settingsPage.initialized)
			if(kGlobals.sceneStarted)
				{
					StartCoroutine (kService.settingsPage.Show ());

					SetPage ("settings", true);
				}
	}

	/// <summary>
	/// Toggles texts on double click only if all of these hold: external data is present, double
	/// click is enabled, texts are visible, the text mode is not one of the extra modes, and time
	/// is not paused.
	/// </summary>
	public virtual void OnDoubleClicked (object[] _params)
	{
		if(!kGlobals.runsWithoutExternalData)
			{
				if(kGlobals.doubleClick)
					if(kGlobals.textsVisible)
						if(k.textManager.textMode != TextMode.ExtraVisible && k.textManager.textMode != TextMode.ExtraHidden)
							if(Time.timeScale > 0.0f)
								SetTexts (!kGlobals.texts);
			}
	}

	/// <summary>
	/// Expects parameters ordered as from camera, to camera, change method, an unused slot, and
	/// fading data. It runs only with external data and after the scene has started.
	/// </summary>
	public virtual void OnBeforeCameraChange (object[] _params)
	{
		if(!kGlobals.runsWithoutExternalData)
			if(kGlobals.sceneStarted)
				{
					kCameraControl fromCamera = _params[0] as kCameraControl;
					kCameraControl toCamera = _params[1] as kCameraControl;
					CameraChangeMethod cameraChangeMethod = (CameraChangeMethod)_params[2];
					FadingStruct fadingData = _params[4] != null ? _params[4] as FadingStruct : null;

					if(fromCamera != toCamera)
						{
							// In text game mode, a change that is not a fade stops the game. A
							// fade with a real fading method only hides the game window, so the
							// game can carry on after the fade.
							if(k.textManager.textMode == TextMode.Game)
								{
									if(cameraChangeMethod != CameraChangeMethod.Fade)
										k.textGame.Stop (false);
									else
										if(fadingData != null)
											if(fadingData.method != FadingMethod.None)
												k.textGameWindow.Hide ();
								}

							bool fadeInProcess = (cameraChangeMethod != CameraChangeMethod.Fade) && (cameraChangeMethod == CameraChangeMethod.Fade) && (fadingData != null && fadingData.method == FadingMethod.CameraView);
							// activateTexts is true when there is no fading or the fading method
							// is None. It is passed to DeactivateTexts.
							bool activateTexts = fadingData == null || (fadingData != null && fadingData.method == FadingMethod.None);

							if(!fadeInProcess)
								{
									kService.textManager.ClearSelected ();

									kService.textManager.DeactivateTexts (activateTexts);

									kService.textManager.DeactivateLines ();

									kService.textManager.DeactivateObjects ();
								}
						}

					// The drag-and-drop icon is hidden for a Match change or any real fade.
					// OnDragDropAvailableOnCamera can show it again.
					if(kGlobals.dragDrop)
						if(kService.dragDrop.Exists ())
							if(cameraChangeMethod == CameraChangeMethod.Match || (fadingData != null && fadingData.method != FadingMethod.None))
								kService.dragDrop.SetIconVisible (false);
				}
	}

	/// <summary>
	/// Runs only when external data is present. After the scene has started, it re-activates texts
	/// and resumes or ends the text game. It then refreshes drag-and-drop visibility and the text
	/// game item for the new camera.
	/// </summary>
	public virtual void OnCameraChanged (object[] _params)
	{
		if(!kGlobals.runsWithoutExternalData)
			{
				kCameraControl fromCamera = _params[0] as kCameraControl;
				kCameraControl toCamera = _params[1] as kCameraControl;
	
				if(kGlobals.sceneStarted)
					{
						CameraChangeMethod cameraChangeMethod = (CameraChangeMethod)_params[2];
						FlyingStruct staticData = _params[3] != null ? _params[3] as FlyingStruct : null;
						FadingStruct fadingData = _params[4] != null ? _params[4] as FadingStruct : null;

						bool solidColorOrTextureFade = false;

						if(fadingData != null)
							if(fadingData.method == FadingMethod.SolidColor || fadingData.method == FadingMethod.Texture)
								solidColorOrTextureFade = true;

						// Solid colour and texture fades are skipped here because OnCameraFadedOut
						// and OnCameraFadingIn deactivate and reactivate texts for those fades.
						if(!solidColorOrTextureFade)
							if(kGlobals.texts)
								{
									kService.textManager.ActivateTexts ();

									kService.textManager.ActivateLines ();

									kService.textManager.ActivateObjects ();
								}

						// The else belongs to the inner if. In game mode, a game that cannot be
						// played or is hidden is stopped and the mode falls back to Common, while
						// outside game mode nothing happens.
						if(kService.textManager.textMode == TextMode.Game)
							if(kService.textGame.CanPlay () && kGlobals.textGameVisible)
								kService.textGame.Play ();
							else
								{
									if(kService.textGame.isPlaying)
										kService.textGame.Stop (false);

									SetTextMode (TextMode.Common);
								}
					}

				// The dbinit check runs after the service one, so a dbinit value overrides the
				// service value for drag-and-drop visibility.
				if(kJson.JsonContainsKey (kData.service, "settings/dragDrop") && !kJson.JsonContainsKey (kData.dbinit, "settings/dragDrop"))
					SetDragDropVisible (kJson.JsonToBoolean (kData.service["settings"]["dragDrop"]));

				if(kJson.JsonContainsKey (kData.dbinit, "settings/dragDrop"))
					SetDragDropVisible (kJson.JsonToBoolean (kData.dbinit["settings"]["dragDrop"]));

				// This repeats the external-data check already made at the top of the method.
				// Drag-and-drop availability is then looked up for the target camera.
				if(!kGlobals.runsWithoutExternalData)
					if(kGlobals.dragDropVisible)
						if(kService.dragDrop.Exists ())
							if(toCamera != null)
								kService.dragDrop.GetDragDropAvailableOnCamera (toCamera);

				SetTextGameVisible (kGlobals.textGameVisible);
			}
	}

	/// <summary>
	/// This event uses a shorter parameter layout than OnBeforeCameraChange: the fading data is at
	/// index 2. Texts are deactivated only for solid colour or texture fades.
	/// </summary>
	public virtual void OnCameraFadedOut (object[] _params)
	{
		if(!kGlobals.runsWithoutExternalData)
			if(kGlobals.sceneStarted)
				{
					kCameraControl fromCamera = _params[0] as kCameraControl;
					kCameraControl toCamera = _params[1] as kCameraControl;
					FadingStruct fadingData = _params[2] != null ? _params[2] as FadingStruct : null;

					if(fadingData != null)
						if(fadingData.method == FadingMethod.SolidColor || fadingData.method == FadingMethod.Texture)
							{
								kService.textManager.ClearSelected ();

								kService.textManager.DeactivateTexts (true);

								kService.textManager.DeactivateLines ();

								kService.textManager.DeactivateObjects ();

								if(kService.textManager.textMode == TextMode.Game)
									kService.textGameWindow.Hide ();
							}
				}
	}

	/// <summary>
	/// Reactivates texts, lines and objects for the target camera as the fade comes in, unless
	/// service initialization is still running. This runs regardless of the external-data flag.
	/// </summary>
	public virtual void OnCameraFadingIn (object[] _params)
	{
		kCameraControl fromCamera = _params[0] as kCameraControl;
		kCameraControl toCamera = _params[1] as kCameraControl;

		if(kGlobals.texts)
			if(!k.service.InitializingInProgress ())
				{
					kService.textManager.ActivateTexts (toCamera, true);

					kService.textManager.ActivateLines (toCamera);

					kService.textManager.ActivateObjects (toCamera);
				}

		// If the text game cannot continue on the new camera, it is stopped and the mode falls
		// back to Common, as in OnCameraChanged.
		if(!kGlobals.runsWithoutExternalData)
			if(kGlobals.sceneStarted)
				if(kService.textManager.textMode == TextMode.Game)
					if(!kService.textGame.CanPlay () || !kGlobals.textGameVisible)
						{
							if(kService.textGame.isPlaying)
								kService.textGame.Stop (false);

							SetTextMode (TextMode.Common);
						}
	}

	/// <summary>
	/// The first parameter is converted with Convert.ToBoolean, so any convertible value is
	/// accepted.
	/// </summary>
	public virtual void OnDragDropAvailableOnCamera (object[] _params)
	{
		bool available = System.Convert.ToBoolean (_params[0]);

		kService.dragDrop.SetIconVisible (available);
	}

	/// <summary>
	/// The watermark is hidden while the control bar is shown; OnControlBarHide shows it again.
	/// </summary>
	public virtual void OnControlBarShow (object[] _params)
	{
		kService.watermark.Hide ();
	}

	public virtual void OnControlBarHide (object[] _params)
	{
		kService.watermark.Show ();
	}

	/// <summary>
	/// SetRelatedVisible still applies its kiosk, connection, offline and forced checks to this
	/// value.
	/// </summary>
	public virtual void OnRelatedUpdated (object[] _params)
	{
		bool active = System.Convert.ToBoolean (_params[0]);

		SetRelatedVisible (active);
	}

	/// <summary>
	/// Handles a control button click when external data is present. Toggle buttons flip their
	/// state, and other buttons become current. Non-toggle clicks also update the title and info
	/// page, and the export page data is fetched on every click.
	/// </summary>
	public virtual void OnControlButtonClick (object[] _params)
	{
		if(!kGlobals.runsWithoutExternalData)
			{
				ControlButtonStruct cbs = _params[0] as ControlButtonStruct;

				if(cbs != null)
					{
						if(automated.changeControlButtonState)
							{
								// A non-toggle button that is already active is not set as current
								// again, so clicking the current button changes nothing here.
								if(cbs.toggle)
									cbs.SetState (!cbs.state);
								else
									{
										if(!cbs.toggle && !cbs.state)
											k.controlButtons.SetCurrentButton (cbs);
									}
							}

						// The default title text is requested twice, once with false and once with
						// true, and both are passed to SetTitleText.
						if(automated.changeTitle && !cbs.toggle)
							k.toolBar.SetTitleText (k.toolBar.GetDefaultTitleText (false), k.toolBar.GetDefaultTitleText (true));

						if(automated.changeInfo && !cbs.toggle)
							{
								// If the button's info has text, it is shown and the Info controls
								// appear. Otherwise an open info page is hidden, the info is
								// cleared and the Info controls are hidden.
								InfoStruct i = k.infos.GetInfo (cbs.infoId);
								if(i != null && i.HasText ())
									{
										k.infoPage.SetInfo (i);

										SetInfoVisible (true);
									}
								else
									{
										if(k.pageManager.GetCurrentPage () == k.infoPage)
											k.infoPage.Hide ();
										
										k.infoPage.ClearInfo ();
										
										SetInfoVisible (false);
									}

							}

						StartCoroutine (k.exportPage.GetDatas ()); 
						
						// Only non-toggle buttons are reported as the start button, which
						// SetupStartButton reads from dbinit.
						if(!cbs.toggle)
							k.events.DoUpdateDbinitData ("settings", "startButton", cbs.id);

						// A related-style toggle that has just been switched on deactivates the
						// other related buttons and opens its link.
						if(cbs.style == ControlButtonStyle.Related && cbs.toggle && cbs.state)
							{
								k.controlButtons.DeactivateRelatedButtons (cbs);

								k.links.OpenLink (cbs);
							}
					}
			}
	}

	public virtual void OnControlIconClick (object[] _params)
	{
		if(!kGlobals.runsWithoutExternalData)
			{
				ControlIconStruct cis = _params[0] as ControlIconStruct;
				bool state = cis.GetState ();

				// A VR icon toggles VR from the icon's current state.
				if(cis.style == ControlIconStyle.VR)
					SetVR (!state);

				// A GiveTask icon sends the board game data and returns before the icon state is
				// flipped, so that icon never changes state through this handler.
				if(cis.style == ControlIconStyle.GiveTask)
					{
						k.imageDrop.SendBoardGameDatas ();

						return;
					}

				if(cis != null)
					if(automated.changeControlIconState)
						cis.SetState (!state);
			}
	}

	/// <summary>
	/// The volume arrives as the second parameter. With the ToolButton sender, SetVolume only
	/// applies the audio level and arms the Update message; the sliders, button states and reported
	/// data are left alone.
	/// </summary>
	public virtual void OnToolButtonVolumeChange (object[] _params)
	{
		ToolButtonStruct t = _params[0] as ToolButtonStruct;

		if(t != null)
			if(!IsToolButtonOverridden (t.id))
				{
					float volume = System.Convert.ToSingle (_params[1]);

					SetVolume (volume, SenderType.ToolButton);
				}
	}

	/// <summary>
	/// The button's current state decides whether the audio is muted. With the ToolButton sender,
	/// only the listener changes.
	/// </summary>
	public virtual void OnToolButtonVolumeClick (object[] _params)
	{
		ToolButtonStruct t = _params[0] as ToolButtonStruct;

		if(t != null)
			if(!IsToolButtonOverridden (t.id))
				SetMute (t.GetState (), SenderType.ToolButton);
	}

	/// <summary>
	/// The rotating value is toggled from kGlobals, so SetRotating's VR rule can block turning it
	/// on.
	/// </summary>
	public virtual void OnToolButtonRotatingClick (object[] _params)
	{
		ToolButtonStruct t = _params[0] as ToolButtonStruct;

		if(t != null)
			if(!IsToolButtonOverridden (t.id))
				SetRotating (!kGlobals.rotating, SenderType.ToolButton);
	}

	public virtual void OnToolButtonPanningClick (object[] _params)
	{
		ToolButtonStruct t = _params[0] as ToolButtonStruct;

		if(t != null)
			if(!IsToolButtonOverridden (t.id))
				SetPanning (!kGlobals.panning, SenderType.ToolButton);
	}

	public virtual void OnToolButtonTextsClick (object[] _params)
	{
		ToolButtonStruct t = _params[0] as ToolButtonStruct;

		if(t != null)
			if(!IsToolButtonOverridden (t.id))
				SetTexts (!kGlobals.texts, SenderType.ToolButton);
	}

	/// <summary>
	/// The page is shown when the button is not active and hidden when it is; the same pattern is
	/// used for Help, Related and Settings below.
	/// </summary>
	public virtual void OnToolButtonInfoClick (object[] _params)
	{
		ToolButtonStruct t = _params[0] as ToolButtonStruct;

		if(t != null)
			if(!IsToolButtonOverridden (t.id))
				SetPage ("info", !t.GetState (), SenderType.ToolButton);
	}

	public virtual void OnToolButtonHelpClick (object[] _params)
	{
		ToolButtonStruct t = _params[0] as ToolButtonStruct;

		if(t != null)
			if(!IsToolButtonOverridden (t.id))
				SetPage ("help", !t.GetState (), SenderType.ToolButton);
	}

	public virtual void OnToolButtonRelatedClick (object[] _params)
	{
		ToolButtonStruct t = _params[0] as ToolButtonStruct;

		if(t != null)
			if(!IsToolButtonOverridden (t.id))
				SetPage ("related", !t.GetState (), SenderType.ToolButton);
	}

	/// <summary>
	/// When the telrilia flag is off and the scene access manager uses its API, the 3D menu is
	/// requested through a coroutine; otherwise a navigation dialog is shown.
	/// </summary>
	public virtual void OnToolButtonMenu3DClick (object[] _params)
	{
		ToolButtonStruct t = _params[0] as ToolButtonStruct;

		if(t != null)
			if(!IsToolButtonOverridden (t.id))
				{
					if(!kGlobals.telrilia && k.galvoDexSceneAccessManager.GetUsingGalvodexApi())
						StartCoroutine(k.galvoDexSceneAccessManager.RequestOpen3DMenu(new object[1]));
					else
						k.windowDialogManager.ShowNavigateToMenu3DDialog ();
				}
	}

	/// <summary>
	/// Raises the web menu event; this class does nothing else for the click.
	/// </summary>
	public virtual void OnToolButtonWebMenuClick (object[] _params)
	{
		ToolButtonStruct t = _params[0] as ToolButtonStruct;

		if(t != null)
			if(!IsToolButtonOverridden (t.id))
				kService.events.DoExecuteWebMenu ();
	}

	public virtual void OnToolButtonSettingsClick (object[] _params)
	{
		ToolButtonStruct t = _params[0] as ToolButtonStruct;

		if(t != null)
			if(!IsToolButtonOverridden (t.id))
				SetPage ("settings", !t.GetState (), SenderType.ToolButton);
	}

	/// <summary>
	/// The button state is flipped even when the id is overridden. Only enabling drag and drop is
	/// skipped for overridden ids, and turning it on also switches texts off.
	/// </summary>
	public virtual void OnToolButtonDragDropClick (object[] _params)
	{
		ToolButtonStruct t = _params[0] as ToolButtonStruct;

		if(t != null)
			{
				bool active = !t.GetState ();

				t.SetState (active);

				if(!IsToolButtonOverridden (t.id))
					if(kService.dragDrop.Exists ())
						{
							kService.dragDrop.SetDragDropEnabled (active);

							if(active)
								if(kGlobals.texts)
									SetTexts (false);
						}
			}
	}

	/// <summary>
	/// A click in screenshot mode leaves it. Otherwise, when the viewer is not in full screen and
	/// time is running, it waits for the frame to end, enters full screen, and hides the menu
	/// button bar and open windows. It then waits one second and another end of frame before
	/// screenshot mode starts.
	/// </summary>
	public virtual IEnumerator OnToolButtonScreenshotClick (object[] _params)
	{
		if(kGlobals.screenshot)
			SetScreenshot (false);
		else
			{
				ToolButtonStruct t = _params[0] as ToolButtonStruct;

				if(t != null)
					if(!IsToolButtonOverridden (t.id))
						{
							if(!kGlobals.fullScreen && Time.timeScale > 0.0f)
								{
									yield return new WaitForEndOfFrame ();

									SetFullScreen (true);

									k.menuButtonBar.HideImmediate ();

									k.windowManager.HideActiveWindowsForDrawing ();

									yield return new WaitForSeconds (1.0f);

									yield return new WaitForEndOfFrame ();
								}

							// When already in full screen or paused, screenshot mode starts at
							// once without the waits.
							SetScreenshot (true);
						}
			}
	}

	public virtual void OnToolButtonMusicClick (object[] _params)
	{
		ToolButtonStruct t = _params[0] as ToolButtonStruct;

		bool active = !t.GetState ();

		if(t != null)
			t.SetState (active);

		if(t != null)
			if(!IsToolButtonOverridden (t.id))
				k.audioListener.MuteMusic (active);
	}

	/// <summary>
	/// The popup slider value arrives as the second parameter. With the PopupMenuItem sender, only
	/// the audio level changes and the Update message is armed.
	/// </summary>
	public virtual void OnPopupMenuItemVolumeChange (object[] _params)
	{
		PopupMenuItemStruct pmi = _params[0] as PopupMenuItemStruct;

		if(pmi != null)
			if(!IsPopupMenuItemOverridden (pmi.id))
				{
					float volume = System.Convert.ToSingle (_params[1]);

					SetVolume (volume, SenderType.PopupMenuItem);
				}
	}

	/// <summary>
	/// Only a click on the icon region mutes or unmutes, using the item's own state; clicks on
	/// other regions are ignored.
	/// </summary>
	public virtual void OnPopupMenuItemVolumeClick (object[] _params)
	{
		PopupMenuItemStruct pmi = _params[0] as PopupMenuItemStruct;
		PopupMenuItemRegion pmir = (PopupMenuItemRegion)_params[1];

		if(pmi != null)
			if(!IsPopupMenuItemOverridden (pmi.id))
				if(pmir == PopupMenuItemRegion.Icon)
					SetMute (pmi.state, SenderType.PopupMenuItem);
	}

	public virtual void OnPopupMenuItemPanningClick (object[] _params)
	{
		PopupMenuItemStruct pmi = _params[0] as PopupMenuItemStruct;

		if(pmi != null)
			if(!IsPopupMenuItemOverridden( pmi.id))
				SetPanning (!kGlobals.panning, SenderType.PopupMenuItem);
	}

	public virtual void OnPopupMenuItemRotatingClick (object[] _params)
	{
		PopupMenuItemStruct pmi = _params[0] as PopupMenuItemStruct;

		if(pmi != null)
			if(!IsPopupMenuItemOverridden (pmi.id))
				SetRotating (!kGlobals.rotating, SenderType.PopupMenuItem);
	}

	public virtual void OnPopupMenuItemDrawingClick (object[] _params)
	{
		PopupMenuItemStruct pmi = _params[0] as PopupMenuItemStruct;

		if(pmi != null)
			if(!IsPopupMenuItemOverridden (pmi.id))
				SetDrawing (!kGlobals.drawing, SenderType.PopupMenuItem);
	}

	public virtual void OnPopupMenuItemTextToSpeechClick (object[] _params)
	{
		PopupMenuItemStruct pmi = _params[0] as PopupMenuItemStruct;

		if(pmi != null)
			if(!IsPopupMenuItemOverridden (pmi.id))
				SetTextToSpeech (!kGlobals.textToSpeech, SenderType.PopupMenuItem);
	}

	/// <summary>
	/// A click on the submenu icon opens the font size submenu. Any other region closes the submenu
	/// and toggles texts.
	/// </summary>
	public virtual void OnPopupMenuItemTextsClick (object[] _params)
	{
		PopupMenuItemStruct pmi = _params[0] as PopupMenuItemStruct;
		PopupMenuItemRegion pmir = (PopupMenuItemRegion)_params[1];

		if(pmi != null)
			if(!IsPopupMenuItemOverridden (pmi.id))
				if(pmir == PopupMenuItemRegion.SubmenuIcon)
					kService.submenu.Show (pmi);
				else
					{
						kService.submenu.Hide ();

						SetTexts (!kGlobals.texts, SenderType.PopupMenuItem);
					}
	}

	public virtual void OnPopupMenuItemTextModeClick (object[] _params)
	{
		PopupMenuItemStruct pmi = _params[0] as PopupMenuItemStruct;

		if(pmi != null)
			if(!IsPopupMenuItemOverridden (pmi.id))
				kService.submenu.Show (pmi);
	}

	/// <summary>
	/// An active TextGame item switches back to the common mode, and an inactive one starts game
	/// mode, which also switches texts on.
	/// </summary>
	public virtual void OnPopupMenuItemTextGameClick (object[] _params)
	{
		PopupMenuItemStruct pmi = _params[0] as PopupMenuItemStruct;

		if(pmi != null)
			if(!IsPopupMenuItemOverridden (pmi.id))
				{
					if(!pmi.GetState ())
						SetTextMode (TextMode.Game, SenderType.PopupMenuItem);
					else
						SetTextMode (TextMode.Common, SenderType.PopupMenuItem);
				}
	}

	public virtual void OnPopupMenuItemInfoClick (object[] _params)
	{
		PopupMenuItemStruct pmi = _params[0] as PopupMenuItemStruct;
		
		if(pmi != null)
			if(!IsPopupMenuItemOverridden (pmi.id))
				SetPage ("info", !pmi.GetState (), SenderType.PopupMenuItem);
	}

	public virtual void OnPopupMenuItemHelpClick (object[] _params)
	{
		PopupMenuItemStruct pmi = _params[0] as PopupMenuItemStruct;

		if(pmi != null)
			if(!IsPopupMenuItemOverridden (pmi.id))
				SetPage ("help", !pmi.GetState (), SenderType.PopupMenuItem);
	}

	public virtual void OnPopupMenuItemRelatedClick (object[] _params)
	{
		PopupMenuItemStruct pmi = _params[0] as PopupMenuItemStruct;
		
		if(pmi != null)
			if(!IsPopupMenuItemOverridden (pmi.id))
				SetPage ("related", !pmi.GetState (), SenderType.PopupMenuItem);
	}

	/// <summary>
	/// Does nothing; the 3D menu popup item has no handling here.
	/// </summary>
	public virtual void OnPopupMenuItemMenu3DClick (object[] _params)
	{
		
	}

	public virtual void OnPopupMenuItemLanguagesClick (object[] _params)
	{
		PopupMenuItemStruct pmi = _params[0] as PopupMenuItemStruct;

		if(pmi != null)
			if(!IsPopupMenuItemOverridden (pmi.id))
				kService.submenu.Show (pmi);
	}

	/// <summary>
	/// After the page call, the item's own state is flipped as well.
	/// </summary>
	public virtual void OnPopupMenuItemSettingsClick (object[] _params)
	{
		PopupMenuItemStruct pmi = _params[0] as PopupMenuItemStruct;

		if(pmi != null)
			if(!IsPopupMenuItemOverridden (pmi.id))
				SetPage ("settings", !pmi.GetState (), SenderType.PopupMenuItem);

		pmi.SetState(!pmi.GetState());
	}

	/// <summary>
	/// This event carries the submenu item at index 1 and the clicked region at index 2. Font sizes
	/// come from "Texts_" items, whose data is converted to float. Language items carry a
	/// LanguageStruct in their data.
	/// </summary>
	public virtual void OnSubmenuItemClick (object[] _params)
	{
		SubmenuItemStruct smi = _params[1] as SubmenuItemStruct;
		SubmenuItemRegion smir = (SubmenuItemRegion)_params[2];

		if(smi != null)
			if(!IsSubmenuItemOverridden (smi.id))
				{
					if(kUtils.StringContains (smi.id, "Texts_", true))
						{
							float fontSize = System.Convert.ToSingle (smi.data);

							SetFontSize (fontSize, SenderType.SubmenuItem);
						}
					else if(kUtils.StringContains (smi.id, "Languages_", true))
						{
							string lang = (smi.data as LanguageStruct).id;

							// The label, the left icon or the single icon set the primary
							// language, and the right icon sets the secondary one; any other
							// region is ignored.
							if(smir == SubmenuItemRegion.Label || smir == SubmenuItemRegion.IconLeft || smir == SubmenuItemRegion.Icon)
								SetLanguage (lang, SenderType.SubmenuItem);
							else if(smir == SubmenuItemRegion.IconRight)
								SetSecondaryLanguage (lang, SenderType.SubmenuItem);
						}
				}
	}

	public virtual void OnSubmenuItemTextModeCommonClick (object[] _params)
	{
		SubmenuItemStruct smi = _params[1] as SubmenuItemStruct;

		if(smi != null)
			if(!IsSubmenuItemOverridden (smi.id))
				SetTextMode (TextMode.Common, SenderType.SubmenuItem);
	}

	/// <summary>
	/// The left icon selects ExtraHidden and the right icon selects ExtraVisible. A label click
	/// selects ExtraVisible only when the item is not already active, so clicking an active Extra
	/// label changes nothing.
	/// </summary>
	public virtual void OnSubmenuItemTextModeExtraClick (object[] _params)
	{
		SubmenuItemStruct smi = _params[1] as SubmenuItemStruct;
		SubmenuItemRegion smir = (SubmenuItemRegion)_params[2];

		if(smi != null)
			if(!IsSubmenuItemOverridden (smi.id))
				{
					if(smir == SubmenuItemRegion.IconLeft)
						SetTextMode (TextMode.ExtraHidden, SenderType.SubmenuItem);
					else if(smir == SubmenuItemRegion.IconRight)
						SetTextMode (TextMode.ExtraVisible, SenderType.SubmenuItem);
					else if(!smi.state)
						SetTextMode (TextMode.ExtraVisible, SenderType.SubmenuItem);
				}
	}

	/// <summary>
	/// Routes settings-page clicks by id prefix: "FontSize_", "Languages_", "Skins_" and
	/// "SkinSize_". Skin and skin size entries are handled only when the service uses OnGUI.
	/// </summary>
	public virtual void OnSettingClick (object[] _params)
	{
		SettingStruct st = _params[1] as SettingStruct;

		if(st != null)
			if(!IsSettingOverridden (st.id))
				{
					if(kUtils.StringContains (st.id, "FontSize_", true))
						{
							float fontSize = System.Convert.ToSingle (st.data);

							SetFontSize (fontSize, SenderType.Setting);
						}
					else if(kUtils.StringContains (st.id, "Languages_", true))
						{
							string lang = (st.data as LanguageStruct).id;

							SetLanguage (lang, SenderType.Setting);
						}
					else if(k.service.UsingOnGUI () && kUtils.StringContains (st.id, "Skins_", true))
						{
							string skin = System.Convert.ToString (st.data);

							// The skin is applied only if its id differs from the current base id,
							// so clicking the active skin does not reload it.
							if(k.skinManager.GetCurrentSkinBaseId () != skin)
								SetSkin (skin, SenderType.Setting);
						}
					else if(k.service.UsingOnGUI () && kUtils.StringContains (st.id, "SkinSize_", true))
						{
							float size = System.Convert.ToSingle (st.data);

							SetSkinSize (size);
						}
				}
	}

	/// <summary>
	/// kGlobals.split is cleared directly before anaglyph is switched on. Split and anaglyph share
	/// one renderer, so this changes mode without a SetSplit(false) call, and the Setting sender
	/// leaves the settings page as it is.
	/// </summary>
	public virtual void OnSettingAnaglyphClick (object[] _params)
	{
		SettingStruct st = _params[1] as SettingStruct;

		if(st != null)
			if(!IsSettingOverridden (st.id))
				{
					kGlobals.split = false;

					SetAnaglyph (true, SenderType.Setting);
				}
	}

	/// <summary>
	/// This mirrors the anaglyph click: the anaglyph flag is cleared directly and then split is
	/// switched on through the shared renderer.
	/// </summary>
	public virtual void OnSettingSplitClick (object[] _params)
	{
		SettingStruct st = _params[1] as SettingStruct;

		if(st != null)
			if(!IsSettingOverridden (st.id))
				{
					kGlobals.anaglyph = false;

					SetSplit (true, SenderType.Setting);
				}
	}

	public virtual void OnSettingNoStereoscopyClick (object[] _params)
	{
		SettingStruct st = _params[1] as SettingStruct;

		if(st != null)
			if(!IsSettingOverridden (st.id))
				SetNoStereoscopy ();
	}

	public virtual void OnSettingDemoClick (object[] _params)
	{
		SettingStruct st = _params[1] as SettingStruct;

		if(st != null)
			if(!IsSettingOverridden (st.id))
				SetDemo (!kGlobals.demo, SenderType.Setting);
	}

	/// <summary>
	/// The slider's value, minimum and maximum are passed on together. The Setting sender updates
	/// the contrast effect and leaves the slider and reported data alone.
	/// </summary>
	public virtual void OnSettingContrastChange (object[] _params)
	{
		SettingStruct st = _params[1] as SettingStruct;

		if(st != null)
			if(!IsSettingOverridden (st.id))
				SetContrast (st.sliderValue, st.sliderMin, st.sliderMax, SenderType.Setting);
	}

	/// <summary>
	/// Each performance entry has its own handler that selects a fixed level; the Setting sender
	/// changes only the active level, not the settings page.
	/// </summary>
	public virtual void OnSettingPerformanceLowClick (object[] _params)
	{
		SettingStruct st = _params[1] as SettingStruct;

		if(st != null)
			if(!IsSettingOverridden (st.id))
				SetPerformanceLevel (PerformanceLevel.Low, SenderType.Setting);
	}

	public virtual void OnSettingPerformanceMediumClick (object[] _params)
	{
		SettingStruct st = _params[1] as SettingStruct;

		if(st != null)
			if(!IsSettingOverridden (st.id))
				SetPerformanceLevel (PerformanceLevel.Medium, SenderType.Setting);
	}

	public virtual void OnSettingPerformanceHighClick (object[] _params)
	{
		SettingStruct st = _params[1] as SettingStruct;

		if(st != null)
			if(!IsSettingOverridden (st.id))
				SetPerformanceLevel (PerformanceLevel.High, SenderType.Setting);
	}

	/// <summary>
	/// Each joystick entry selects a fixed alignment. The Setting sender moves the joystick and
	/// leaves the settings page and reported data alone.
	/// </summary>
	public virtual void OnSettingJoystickLeftClick (object[] _params)
	{
		SettingStruct st = _params[1] as SettingStruct;

		if(st != null)
			if(!IsSettingOverridden (st.id))
				SetJoystickAlign (JoystickHorizontalAlign.Left, SenderType.Setting);
	}

	public virtual void OnSettingJoystickCenterClick (object[] _params)
	{
		SettingStruct st = _params[1] as SettingStruct;

		if(st != null)
			if(!IsSettingOverridden (st.id))
				SetJoystickAlign (JoystickHorizontalAlign.Center, SenderType.Setting);
	}

	public virtual void OnSettingJoystickRightClick (object[] _params)
	{
		SettingStruct st = _params[1] as SettingStruct;

		if(st != null)
			if(!IsSettingOverridden (st.id))
				SetJoystickAlign (JoystickHorizontalAlign.Right, SenderType.Setting);
	}
}
