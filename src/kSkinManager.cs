using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using LitJson;

/// <summary>
/// This class manages the skin of an app.
/// </summary>
[AddComponentMenu("Teltatix Assets NG/Service/GUI/SkinManager")]
[System.Serializable]
public class kSkinManager : kAsset
{
	// Development skin settings
	public bool developmentSkin = false;
	[HideInInspector]	public string developmentSkinPrefix = "";
	public string developmentSkinId = "";
	
	// Skins
	public static string skinId = "";
	public static SkinStruct skin = new SkinStruct();
	public static SkinStruct[] skins = new SkinStruct[0];
	private bool isSkinLoading = false, userChangingSkin = false;
	private string lastSkinId = "";
	private string lastDevelopmentSkinId = "";
	private int currentSkinSize = 100;
	
	// Pending skin changes later (like unhandled settings page or opened control bar)
	private PendingSkinChangeStruct[] pendingSkinChanges = new PendingSkinChangeStruct[0];
	
	// Pending icon reloads later (for loading icons from the bundle)
	private PendingIconLoadStruct[] pendingIconLoads = new PendingIconLoadStruct[0];
	
	// Skin orders adjust sort dialog for available skins and make it easier to customize the appearence for the player
	private System.Func<System.Object, System.Object, int> CompareSkinOrders = delegate(System.Object item1, System.Object item2) { 
		return ((SkinStruct)item1).order < ((SkinStruct)item2).order ? -1 : ((SkinStruct)item1).order > ((SkinStruct)item2).order ? 1 : 0;
	};
	
	// Assets
	private InternalSkinManager internalSkinManager;
	private Font _fontRegular, _fontBold;
	private GUISkin _skinLTR, _skinRTL;
	private TextAsset _settingsDataString;
	private AssetBundle _assetBundle;
	private SkinStruct newSkin;
	
	// Skin loading and preloading of privately comiled skins from the given ids
	private Texture2D[] skinTextures = new Texture2D[0];
	private int preloadSkinTextureListIndexStep = 5; // Step count that will processed completly per frame, not per overall image count!
	private string[] preloadSkinTextureList = new string[] {
		"[ID] GUI Button Normal",	"[ID] GUI Button Active",	"[ID] GUI Button Hover",	"[ID] GUI Horizontal ScrollBar",	"[ID] GUI Horizontal ScrollBar Thumb",	"[ID] GUI Horizontal Slider",
		"[ID] GUI Horizontal Slider Thumb",	"[ID] GUI Button Normal",	"[ID] GUI Button Active",	"[ID] GUI Button Hover",	"[ID] GUI Vertical ScrollBar",	"[ID] GUI Vertical ScrollBar Thumb",
		"[ID] GUI Vertical Slider",	"[ID] GUI Vertical Slider Thumb",	"[ID] GUI Vertical Slider Thumb",	"[ID] GUI Vertical Slider Thumb",	"[ID] GUI Chem Game Brush",
		"[ID] GUI Chem Game Brush Color",	"[ID] GUI Window Icon ChemGame",	"[ID] GUI Zoom Bar",	"[ID] GUI Zoom Bar Thumb",	"[ID] GUI Control Bar Flexible Space LTR",
		"[ID] GUI Control Bar Flexible Space RTL",	"[ID] GUI Control Bar Flexible Space Without Line",	"[ID] GUI Control Bar Icons",	"[ID] GUI Control Bar Logo",	"[ID] GUI Control Bar Scroll Space Left",
		"[ID] GUI Control Bar Scroll Space Right",	"[ID] GUI Control Bar Shadow Left",	"[ID] GUI Control Bar Shadow Right",	"[ID] GUI Control Button Disabled",	"[ID] GUI Control Button Disabled Hover",
		"[ID] GUI Control Button Enabled",	"[ID] GUI Control Button Image Disabled",	"[ID] GUI Control Button Image Disabled Hover",	"[ID] GUI Control Button Image Disabled",	"[ID] GUI Control Button Disabled",
		"[ID] GUI Control Button Disabled Hover",	"[ID] GUI Control Button Enabled",	"[ID] GUI Control Button Toggle Disabled",	"[ID] GUI Control Button Toggle Disabled Hover",	"[ID] GUI Control Button Toggle Enabled",
		"[ID] GUI Control Button Toggle Enabled Hover",	"[ID] GUI Control Button Toggle Disabled",	"[ID] GUI Control Button Toggle Disabled Hover",	"[ID] GUI Control Button Toggle Enabled",	"[ID] GUI Control Button Toggle Enabled Hover",
		"[ID] GUI Control Separator Line",	"[ID] GUI Control Separator Space",	"[ID] GUI Corner Button",	"[ID] GUI Evaluate Separator",	"[ID] GUI Help Link",
		"[ID] GUI Text Game Button Separator",	"[ID] GUI Hint",	"[ID] GUI Map Border",	"[ID] GUI Map Pointer",	"[ID] GUI Map Zoom Slider",
		"[ID] GUI Map Zoom Slider Thumb",	"[ID] GUI Menu Button",	"[ID] GUI Page Dark LTR",	"[ID] GUI Page Dark RTL",	"[ID] GUI Page Close Button",	"[ID] GUI Page Close Button Hover",
		"[ID] GUI Vertical ScrollBar",	"[ID] GUI Vertical ScrollBar Thumb",	"[ID] GUI Page Light LTR",	"[ID] GUI Page Light RTL",	"[ID] GUI Page Close Button",
		"[ID] GUI Page Close Button Hover",	"[ID] GUI Vertical ScrollBar",	"[ID] GUI Vertical ScrollBar Thumb",	"[ID] GUI Panel Window",	"[ID] GUI Panel Window Separator",
		"[ID] GUI Panel Window Submenu Icon LTR",	"[ID] GUI Panel Window Submenu Icon RTL",	"[ID] GUI Player",	"[ID] GUI Player Button Download",	"[ID] GUI Player Button Pause",
		"[ID] GUI Player Button Play",	"[ID] GUI Player Slider",	"[ID] GUI Player Slider Thumb",	"[ID] GUI Popup Menu",	"[ID] GUI Popup Menu Item Slider",
		"[ID] GUI Popup Menu Item Slider Thumb",	"[ID] GUI Popup Menu Submenu Icon LTR",	"[ID] GUI Popup Menu Submenu Icon RTL",	"[ID] GUI Popup Menu Separator",	"[ID] GUI Window Shade Bottom Rounded",
		"[ID] GUI Window Shade Top Rounded",	"[ID] GUI Quiz Game Button Separator",	"[ID] GUI Quiz Game Letter Correct",	"[ID] GUI Quiz Game Letter Normal",	"[ID] GUI Quiz Game Letter Wrong",
		"[ID] GUI Quiz Game Score Icon All",	"[ID] GUI Quiz Game Score Icon Correct",	"[ID] GUI Quiz Game Score Icon Wrong",	"[ID] GUI Quiz State Button Separator",	"[ID] GUI Related Image",
		"[ID] GUI Related Separator",	"[ID] GUI Settings Group Separator",	"[ID] GUI Settings Slider",	"[ID] GUI Settings Slider Thumb",	"[ID] GUI Submenu",
		"[ID] GUI Submenu Separator",	"[ID] GUI Test Magenta",	"[ID] GUI Window Button Highlite",	"[ID] GUI Text Game Button Separator",	"[ID] GUI Text Game Window Button Compact",
		"[ID] GUI Text Game Window Button Full",	"[ID] GUI Text Game Help Button",	"[ID] GUI Thumbnail",	"[ID] GUI Tool Bar",	"[ID] GUI Tool Bar Slider",
		"[ID] GUI Tool Bar Slider Thumb",	"[ID] GUI Tool Bar",	"[ID] GUI Title Icon",	"[ID] GUI Control Bar Logo",	"[ID] GUI Button Normal",
		"[ID] GUI Button Active",	"[ID] GUI Button Active",	"[ID] GUI Window Close Button",	"[ID] GUI Window Close Button Hover",	"[ID] GUI Window Icon Eye",
		"[ID] GUI Window Icon OtherGame",	"[ID] GUI Window Icon Quiz",	"[ID] GUI Window Icon TextGame",	"[ID] GUI Window Quiz",	"[ID] GUI Window With Header",
		"[ID] GUI Window With Header And Footer",	"[ID] GUI Zoom Bar",	"[ID] GUI Zoom Bar Thumb",
		"[ID] GUI Tool Button Icon Volume Disabled",	"[ID] GUI Tool Button Icon Screenshot Enabled",	"[ID] GUI Tool Button Icon Music Disabled",	"[ID] GUI Tool Button Icon Related Disabled",	"[ID] GUI Tool Button Icon Info Disabled",
		"[ID] GUI Tool Button Icon Texts Disabled",	"[ID] GUI Tool Button Icon Music Enabled",	"[ID] GUI Tool Button Icon Panning Enabled",	"[ID] GUI Tool Button Icon WebMenu Disabled",	"[ID] GUI Tool Button Icon Settings Disabled",
		"[ID] GUI Tool Button Icon WebMenu Enabled",	"[ID] GUI Tool Button Icon DragDrop Disabled",	"[ID] GUI Tool Button Icon Related Enabled",	"[ID] GUI Tool Button Icon Rotating Disabled",	"[ID] GUI Tool Button Icon Texts Enabled",
		"[ID] GUI Tool Button Icon Settings Enabled",	"[ID] GUI Tool Button Icon Volume Enabled",	"[ID] GUI Tool Button Icon DragDrop Enabled",	"[ID] GUI Tool Button Icon Info Enabled",	"[ID] GUI Tool Button Icon Menu3D Disabled",
		"[ID] GUI Tool Button Icon Panning Disabled",	"[ID] GUI Tool Button Icon Screenshot Disabled",	"[ID] GUI Tool Button Icon Rotating Enabled",	"[ID] GUI Tool Button Icon Menu3D Enabled"
	};
	private int preloadSkinTextureListIndex = 0;
	
	// WWW
	private float wwwSkinProgress = 0;
	private DownloadStruct wwwSkin;
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	public virtual void Awake() 
    {
		OnApplicationQuit();
		skin = new SkinStruct();
		lastDevelopmentSkinId = developmentSkinId;
        developmentSkinPrefix = "(" + developmentSkinId + ") ";
		internalSkinManager = GameObject.FindObjectOfType(typeof(InternalSkinManager)) as InternalSkinManager;
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	public virtual void Update() 
    {
		
		// Sets skin if necessary
		if(!isSkinLoading && !kUtils.StringEmpty(skinId) && lastSkinId != skinId) SetSkin(skinId);
		
		// Sets the skin id and prefix for development skins
		if(lastDevelopmentSkinId != developmentSkinId) {
			lastDevelopmentSkinId = developmentSkinId;
			developmentSkinPrefix = "(" + developmentSkinId + ") ";
		}
		
		// Updates the skin download
		if(wwwSkin != null) UpdateWWWSkin();
		
		// Updates the icon loading
		UpdatePendingIconLoad();
		
	}
	
	/// <summary>
	/// Inits the skin component by trying to apply a skin from database packe, saved settings or default skin id.
	/// </summary>
	public override void Initialize()
    {
		
		base.Initialize();

		// Creates developement skin if in developmentSkin mode (gets loaded from resources - skin bundle allowed)
		if(developmentSkin) CreateDevelopmentSkin();

		// Sets the default skin id
		string _skinId = "Default";
		
		// Tries to check skin form gamedata
		if(kJson.JsonContainsKey(kData.service, "settings/skin")) _skinId = kJson.JsonToString(kData.service["settings"]["skin"]);

		// Tries to check skin form database
		if(kJson.JsonContainsKey(kData.dbinit, "settings/skin")) _skinId = kJson.JsonToString(kData.dbinit["settings"]["skin"]);			
		
        // Sets the initial skin to the assigned developmentSkin if it is available
        if (developmentSkin && IsSkinAvailable(developmentSkinId)) 
        {
			_skinId = developmentSkinId;
			SetSkin(_skinId, -1);
            return;
        }

		// Reset to default properties
		string _sStringSkin = null;
		
		// Uses the skin from the service data if available and assigned
		try 
        {
			
			// Sets the skin id to the skin from the service data
			if(kJson.JsonContainsKey(kData.service, "settings/skin"))
            {
				_sStringSkin = kJson.JsonToString(kData.service["settings"]["skin"]);
				if(IsSkinAvailable(_sStringSkin)) _skinId = _sStringSkin;
			}
			if(kJson.JsonContainsKey(kData.service, "settings/skinSize"))
            {
				currentSkinSize = Mathf.FloorToInt(kJson.JsonToFloat(kData.service["settings"]["skinSize"]));
				// The size from the data is a percentage clamped to 0 to 100, stored as a factor
				// between 0 and 1.
				kGlobals.skinSize = ((currentSkinSize > 100) ? 100 : ((currentSkinSize < 0) ? 0 : currentSkinSize)) / 100f;
			}
			
		} catch(Exception) {}
		
		// Uses the skin from the database if available and assigned
		try 
        {
			
			// Sets the skin id to the skin from the initialization data
			if(kJson.JsonContainsKey(kData.dbinit, "settings/skin"))
            {
				_sStringSkin = kJson.JsonToString(kData.dbinit["settings"]["skin"]);
				if(IsSkinAvailable(_sStringSkin)) _skinId = _sStringSkin;
			}
			if(kJson.JsonContainsKey(kData.dbinit, "settings/skinSize")) 
            {
				currentSkinSize = Mathf.FloorToInt(kJson.JsonToFloat(kData.dbinit["settings"]["skinSize"]));
				kGlobals.skinSize = ((currentSkinSize > 100) ? 100 : ((currentSkinSize < 0) ? 0 : currentSkinSize)) / 100f;
			}			
			
		} catch(Exception) {}
		
		// Uses the saved skin with fallback
		string sSavedSkin = PlayerPrefs.GetString("user_selected_skin");
		if (!string.IsNullOrEmpty(sSavedSkin)) {
			// A base id containing '_' splits into more than two parts and the saved choice is
			// ignored.
			string[] _sSplittedSavedSkin = sSavedSkin.Split(new char[] { '_' });
			if(_sSplittedSavedSkin.Length == 2) {
				_skinId = _sSplittedSavedSkin[0];
				// A non-numeric size part throws here, outside any try block.
				currentSkinSize = System.Convert.ToInt32(_sSplittedSavedSkin[1]);
			}
		} else {
			// Sets the best available skin size or the assigned size
			float optimalSkinSize = GetOptimalSkinSize();
			// Example: an optimal factor of 1.5 gives a currentSkinSize of 150.
			currentSkinSize = (int)(optimalSkinSize * 100f);
			kGlobals.skinSize = optimalSkinSize;
		}

        // Sets the skin 
		SetSkin(_skinId);
			
	}
	
	public virtual void SetOptimalSkinSize()
	{
		// The optimal size is a factor such as 1.5 while currentSkinSize is a percentage such as
		// 150, so the factor is scaled by 100 before comparing.
		if (GetOptimalSkinSize() * 100f != currentSkinSize)
		{
			SetSkin(GetCurrentSkinBaseId(), GetOptimalSkinSize() * 100f);
		}
	}

	public virtual float GetOptimalSkinSize()
	{
		float currentSkinSize = 0f;

		var w = Screen.width;
		var h = Screen.height;
		var d = GetDPI();
		var ratioBase = 0.0019850929f;
		// Diagonal in pixels times the ratio, rounded up to a whole step, then halved, so sizes
		// move in steps of 0.5. Example: 1920x1080 gives a diagonal near 2203, times the ratio
		// about 4.37, rounded up to 5, halved to 2.5.
		currentSkinSize = 0.5f * Mathf.Ceil(Mathf.Sqrt(h * h + w * w) * ratioBase); // Criterion: average of portrait and landscape mode
		// Screens denser than 500 get half a step more and screens under 125 get half a step less,
		// before clamping.
		if(d > 500) currentSkinSize += 0.5f;
		if(d < 125) currentSkinSize -= 0.5f;
		// The result always lies between 1 and 3 and is a multiple of 0.5, so callers that
		// multiply by 100 get 100, 150, 200, 250 or 300.
		currentSkinSize = Mathf.Clamp(currentSkinSize, 1f, 3f);
		
		return (float)currentSkinSize;
		
	}
	
	public virtual float GetDPI()
	{
		try
		{
			// Any failure of the Java bridge, for example on a platform without an Android
			// activity, lands in the catch and falls through to the Unity value.
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject androidJavaObject = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity")
				.Call<AndroidJavaObject> ("getApplicationContext")
				.Call<AndroidJavaObject> ("getResources")
				.Call<AndroidJavaObject> ("getDisplayMetrics");

			float xdpi = androidJavaObject.Get<float> ("xdpi");
			float ydpi = androidJavaObject.Get<float> ("ydpi");

			// Returns the mean of the horizontal and vertical density reported by Android.
			return 0.5f * xdpi + 0.5f * ydpi;
		} 
		catch(Exception) { }
			
		// Screen.dpi can be 0 when the density is unknown, so any value of 1 or less is replaced
		// by 160.
		return Screen.dpi > 1f ? Screen.dpi : 160f;
	}
	
	public virtual void ResizeSkin(float skinSize)
	{
		if(skinSize != currentSkinSize) SetSkin(skinId, skinSize);
	}
	
	public virtual string GetSkinIdBySize(string skinId, float skinSize)
	{
		// A size of exactly 100 has no suffix; any other size is appended as digits. Example: base
		// "Ocean" with size 150 gives "Ocean150", with size 100 gives "Ocean".
		return GetSkinBaseId(skinId) + (skinSize != 100.0f ? Convert.ToString(skinSize) : "");
	}
	
	public virtual string GetSkinBaseId(string skinId)
	{
		int i = 0;
		string newSkinName = "", newSkinNumber = "";
		bool numberFound = false;
		
		// Everything from the first digit to the end is dropped, including letters after it.
		// Example: "Ocean150" gives "Ocean", and "Sea2Dark" gives "Sea".
		for (i = 0; i < skinId.Length; i++)
		{
			if (char.IsNumber(skinId[i]) || numberFound)
			{
				numberFound = true; newSkinNumber += skinId[i].ToString();
			}
			else
			{
				newSkinName += skinId[i].ToString();
			}
		}
		
		return newSkinName;
	}
	
	public virtual string GetCurrentSkinBaseId()
	{
		string newSkinName = "", newSkinNumber = "";
		bool numberFound = false;
		
		// Same split as GetSkinBaseId but applied to the static skinId; an empty skinId yields an
		// empty base.
		for (int i = 0; i < skinId.Length; i++)
		{
			if (char.IsNumber(skinId[i]) || numberFound)
			{
				numberFound = true; newSkinNumber += skinId[i].ToString();
			}
			else
			{
				newSkinName += skinId[i].ToString();
			}
		}
		
		return newSkinName;
	}
	
	/// <summary>
	/// Indicates if a skin identified by the given id is available. Version for skin lookup.
	/// </summary>
	/// <returns><c>true</c> if this instance is skin available the specified skinId; otherwise, <c>false</c>.</returns>
	/// <param name="skinId">Skin identifier.</param>
	public virtual bool IsSkinAvailable(string skinId)
    {
        var isSkinAvailable = false;

        // Iterates skins and goes back on match
        for (var i=0; i<skins.Length; i++) {
            if (kUtils.StringsEqual(skinId, skins[i].id, true)) {
                isSkinAvailable = true;
                break;
            }
        }
        
		return isSkinAvailable;

	}
	
	/// <summary>
	/// Sets the skin identified by the given id.
	/// </summary>
	/// <param name="skinId">Skin identifier.</param>
	public virtual void SetSkin(string skinId)
    {
		SetValues(skin.settings);
		SetSkin(skinId, currentSkinSize);
	}
	
	/// <summary>
	/// Sets the skin identified by the given id.
	/// </summary>
	/// <param name="skinId">Skin identifier.</param>
	/// <param name="skinSize">Skin size in percent.</param>
	public virtual void SetSkin(string skinId, float skinSize) 
  {
		
		// Obtains skin ids
		skinSize = ConvertToAvailableSkinSize(GetSkinBaseId(skinId), skinSize);
		// A size of 0 or less keeps the id unchanged, while currentSkinSize is still floored from
		// it below.
		if (skinSize > 0) skinId = GetSkinIdBySize(skinId, skinSize);
		currentSkinSize = Mathf.FloorToInt(skinSize);		
			
		// Creates skin if available
		SkinStruct skinData = null;
		// Known ids are loaded or applied; unknown ids are added as a new entry and loaded, so a
		// failing id stays in skins afterwards.
		if (IsSkinAvailable(skinId)) {

            // Indicates that a requested skin has hit the skin manager - just a fake...
			kService.events.DoSkinReady(skinData);

			// Adds new skins if not already contained
			skinData = GetSkin(skinId);
			// Nothing happens when the requested skin is already the current one, compared without
			// case.
			if (skinData != null && (skin == null || !kUtils.StringsEqual(skin.id, skinData.id, true))) {
                // An unloaded skin goes through LoadSkin, which ends in ChangeSkin through
                // EndSetupSkin.
                if(!skinData.hasLoaded) StartCoroutine(LoadSkin(skinData));
                else ChangeSkin(skinData);
            }

		} 
        else
        {

            // Creating & Adding missing skins
            skinData = new SkinStruct();
            skinData.id = kJson.JsonToString(skinId);
	        skinData.prefix = "(" + skinData.id + ") ";
            // Arrays are rebuilt with Concat on each add, so each addition copies the whole array.
            skins = skins.Concat( new SkinStruct[] { skinData } ).ToArray();
			StartCoroutine(LoadSkin(skinData));
            
        }
        
		// Saving skin size adjustments
		kService.events.DoUpdateDbinitData("settings", "skinSize", skinSize);
	}

	public virtual float ConvertToAvailableSkinSize(string _skinId, float _skinSize)
	{
		var newSkinSize = _skinSize;
		var diff = 999999999;
		var diffIndex = _skinSize;
		var availableSkinSizes = GetAvailableSkinSizes(_skinId);
		// Only when the floored size is not in the list is the nearest listed size searched; an
		// empty list leaves the size as given.
		if(Array.IndexOf(availableSkinSizes, Mathf.FloorToInt(newSkinSize)) <= -1)
		{
			for(int i = 0; i < availableSkinSizes.Length; i++)
			{
				// Ties keep the earlier entry because the comparison is strict. Example: sizes 100
				// and 200 with request 150 keeps 100.
				if(Mathf.Abs(_skinSize - availableSkinSizes[i]) < diff)
				{
					// diff is stored floored while the comparison uses the exact gap, so a later
					// entry with a gap under one more than the stored value can still win.
					diff = Mathf.FloorToInt(Mathf.Abs(_skinSize - availableSkinSizes[i]));
					diffIndex = availableSkinSizes[i];
				}
			}
			newSkinSize = diffIndex;
		}
		return newSkinSize;
	}
	
	/// <summary>
	/// Gets a skin.
	/// </summary>
	/// <returns>The skin struct.</returns>
	/// <param name="skinId">Skin ID.</param>
	public virtual SkinStruct GetSkin(string skinId)
    {
        SkinStruct skinStruct = null;
        for(var i=0; i<skins.Length; i++) {
            if(kUtils.StringsEqual(skinId, skins[i].id, true)) {
                skinStruct = skins[i];
                break;
            }
        }
		return skinStruct;
	}
	
	/// <summary>
	/// Gets a GUI skin (LTR or RTL).
	/// </summary>
	/// <returns>The GUI skin.</returns>
	public virtual GUISkin GetCurrentGUISkin() {
		GUISkin guiSkin = null;
		if (k.data != null && skin != null) {
			guiSkin = k.data.IsRightToLeft() ? skin.skinRTL : skin.skinLTR;
		}
		return guiSkin;
	}
	
	/// <summary>
	/// Gets a the current skin size.
	/// </summary>
	/// <returns>The current skin size.</returns>
	public virtual int GetCurrentSkinSize() {
		return currentSkinSize;
	}
	
	/// <summary>
	/// Indicates if a skin identified by the given id is loaded.
	/// </summary>
	/// <returns><c>true</c> if this instance is skin loaded the specified id; otherwise, <c>false</c>.</returns>
	/// <param name="id">Skin identifier.</param>
	public virtual bool IsSkinLoaded(string id)
    {
        var isSkinLoaded = false;
        for(var i=0; i<skins.Length; i++) {
            if(kUtils.StringsEqual(id, skins[i].id, true) && skins[i].hasLoaded) {
                isSkinLoaded = true;
                break;
            }
        }
		return isSkinLoaded;
	}
	
	/// <summary>
	/// Updates the skin texts.
	/// </summary>
	public virtual void UpdateTexts() {
		
		// Sets texts for skins
		JsonData skins = kData.language.service;
		if(skins != null && kJson.JsonContainsKey(skins, "skins")) {
			foreach (KeyValuePair<string, JsonData> _item in skins["skins"]) {
				// Assigning skin text for languages
				try {
					SkinStruct skin = null;
					
					// Iterating each skin
					string sSkinId = _item.Key;
					JsonData skinData = _item.Value;
					
					// Assigning text for each skin
					foreach(SkinStruct _item1 in kSkinManager.skins) {
						skin = _item1;
						if(kUtils.StringsEqual(skin.id, sSkinId, true)) {
							skin.text = kJson.JsonToString(skinData["text"]);
							if(skin.isDevelopment) skin.text = skin.text + " (D)";
						}
					}
				}	catch(Exception) {
					// Missing definitions
					if(skin != null) skin.text = "...";
				}
			}
		}
	}
	
	/// <summary>
	/// Creates the development skin
	/// </summary>
	private void CreateDevelopmentSkin()
    {
        SkinStruct skinStruct = new SkinStruct();
		skinStruct.id = developmentSkinId;
		skinStruct.prefix = "(" + skinStruct.id + ") ";
        skinStruct.skinLTR = (GUISkin)Resources.Load("GUI Skins/" + skinStruct.prefix + "Skin LTR", typeof(GUISkin));
        skinStruct.skinRTL = (GUISkin)Resources.Load("GUI Skins/" + skinStruct.prefix + "Skin RTL", typeof(GUISkin));
        skinStruct.fontRegular = (Font)Resources.Load("Fonts/" + skinStruct.prefix + "Font Regular", typeof(Font));
        skinStruct.fontBold = (Font)Resources.Load("Fonts/" + skinStruct.prefix + "Font Bold", typeof(Font));
        skinStruct.order = -1;
        skinStruct.hasLoaded = true;
        skinStruct.isDevelopment = true;
        skins = skins.Concat( new SkinStruct[] { skinStruct } ).ToArray();
    }
	
	/// <summary>
	/// Updates the downloading process.
	/// </summary>
	private void UpdateWWWSkin() {
		
		// Checks for parallel loading of all relevant texture informations
		int j = 0;
		
		// Checks WWW download
		if(wwwSkin != null) {
			// Download complete
			if (wwwSkin.isDone) {				
				// Downloading has succeeded
				if (string.IsNullOrEmpty(wwwSkin.error)) {
					// Index 0 marks the first completed frame, which loads fonts and settings
					// only; textures start on later frames.
					if (preloadSkinTextureListIndex == 0) {
						_fontRegular = (Font)k.skinManager.LoadAsset(wwwSkin, newSkin.prefix + "Font Regular", typeof(Font));
						_fontBold = (Font)k.skinManager.LoadAsset(wwwSkin, newSkin.prefix + "Font Bold", typeof(Font));
						_settingsDataString = (TextAsset)k.skinManager.LoadAsset(wwwSkin, newSkin.prefix + "Settings", typeof(TextAsset));
						preloadSkinTextureListIndex++;
					} else if (preloadSkinTextureListIndex >= preloadSkinTextureList.Length) {
						_skinLTR = (GUISkin)k.skinManager.LoadAsset(wwwSkin, newSkin.prefix + "Skin LTR", typeof(GUISkin));
						_skinRTL = (GUISkin)k.skinManager.LoadAsset(wwwSkin, newSkin.prefix + "Skin RTL", typeof(GUISkin));
						_assetBundle = wwwSkin.assetBundle;
						SetupSkin();
					} else {
						string textureName = preloadSkinTextureList[preloadSkinTextureListIndex];
						// The placeholder "[ID] " is replaced by the skin prefix, so the bundle
						// names look like "(Ocean) GUI Hint".
						textureName = textureName.Replace("[ID] ", newSkin.prefix);
						
						// Iterates all neccessary textures by a step
						for (j = 0; j < preloadSkinTextureListIndexStep; j++) {
							// Several textures at one frame
							if (j < preloadSkinTextureList.Length) {
								// textureName is computed once before this loop, so all loads in
								// one frame read the same name while the index advances by the
								// step.
								skinTextures = skinTextures.Concat( new Texture2D[] { (Texture2D)k.skinManager.LoadAsset(wwwSkin, textureName, typeof(Texture2D)) } ).ToArray();
								
								// Loading textures					
								preloadSkinTextureListIndex++;
							}
						}
					}
				} else {
					// A failed download raises DoSkinLoadError once; the download is cleared and
					// loading ends before the event so a fallback load can start.
					DownloadStruct failedSkin = wwwSkin;
					wwwSkin = null;
					isSkinLoading = false;
					k.events.DoSkinLoadError(newSkin.id, failedSkin.url, failedSkin.error);
					BralaVel.Debug.LogError(kLogMessages.ERR_SKIN_LOADERROR + " (" + failedSkin.url + ")", this);
				}
			} else {
				// While the download runs the texture index is reset so the staged loading starts
				// from the front once it completes.
				preloadSkinTextureListIndex = 0;
				wwwSkinProgress = wwwSkin.progress;
			}
		}
	}
	
	/// <summary>
	/// Setups the skin data either from the assetBundle or the internalSkinStruct.
	/// </summary>
	/// <param name="internalSkinStruct">Internal skin structure.</param>
	private void SetupSkin(InternalSkinStruct internalSkinStruct) {
		// Assets are taken only when all five are present; otherwise hasLoaded stays false and
		// EndSetupSkin logs a format error.
		if(internalSkinStruct != null && internalSkinStruct.fontRegular && internalSkinStruct.fontBold && internalSkinStruct.skinLTR && internalSkinStruct.skinRTL && internalSkinStruct.settingsDataString) {
			newSkin.fontRegular = internalSkinStruct.fontRegular;
			newSkin.fontBold = internalSkinStruct.fontBold;
			newSkin.skinLTR = internalSkinStruct.skinLTR;
			newSkin.skinRTL = internalSkinStruct.skinRTL;
			newSkin.hasLoaded = true;
		}
		EndSetupSkin(internalSkinStruct != null ? internalSkinStruct.settingsDataString : null);
	}
	
	/// <summary>
	/// Setups the skin by using the given up informations while loading - this is common after the referenced structures has loaded succesfully.
	/// </summary>
	private void SetupSkin() {
		// All six, including the bundle, must be present before the skin counts as loaded.
		if(_fontRegular && _fontBold && _skinLTR && _skinRTL && _settingsDataString && _assetBundle) {
			newSkin.assetBundle = _assetBundle;
			newSkin.fontRegular = _fontRegular;
			newSkin.fontBold = _fontBold;
			newSkin.skinLTR = _skinLTR;
			newSkin.skinRTL = _skinRTL;
			newSkin.hasLoaded = true;
		}
		EndSetupSkin(_settingsDataString);
	}
	
	/// <summary>
	/// Common tasks while setting up a complete skin
	/// </summary>
	/// <param name="settingsDataString">The setting data string.</param>
	private void EndSetupSkin(TextAsset settingsDataString) {
		
		// Skin has been setup
		if(newSkin.hasLoaded) {
			// Try to init settingsDataString (JSON-Format)
			try {	newSkin.settings = JsonMapper.ToObject(kJson.CleanJsonDataString(settingsDataString.text));
			} catch(Exception) {
				BralaVel.Debug.LogError(kLogMessages.ERR_SKIN_SETTINGSERROR, this);
			}
			// Notifies about the loaded skin
			if(wwwSkin != null) {
				k.events.DoSkinLoaded(newSkin.id, wwwSkin.url, newSkin);
			} else {			
				k.events.DoSkinLoaded(newSkin.id, null, newSkin);
			}
			// Reapplies the modified skins if the actual skin is updated
			k.events.DoSkinReady(newSkin);
			// Before the service is initialized changes apply at once and the pending queue is
			// flushed; afterwards they are queued until the settings page or control bar closes.
			ChangeSkin(newSkin, k.service.IsInitialized() == false);
			if(k.service.IsInitialized() == false) ApplyPendingSkinChanges();
		} else {
			BralaVel.Debug.LogError(kLogMessages.ERR_SKIN_FORMATERROR, this);
		}
		
		// No longer busy
		isSkinLoading = false;
		wwwSkin = null;
		
		// Updating language icons
		UpdateLanguageIcons();
		
		// Ends the initialization process if initalized from this amanger
		EndInitialization();
	}

	/// <summary>
	/// Load the skin data from the given id.
	/// </summary>
	/// <returns>The skin.</returns>
	/// <param name="_newSkin">New skin data.</param>
	private IEnumerator LoadSkin(SkinStruct _newSkin)
    {
		
		// newSkin is shared state, so a second LoadSkin started before this one finishes replaces
		// the target of the first.
		newSkin = _newSkin;

		isSkinLoading = true;

        // Assuming the loader isn't initialized
        if(!newSkin.hasLoaded)
        {

            // Downloading the memory saved structure
            if (internalSkinManager != null)
            {
                yield return StartCoroutine(internalSkinManager.LoadSkin(newSkin.id));
                SetupSkin(internalSkinManager.GetSkin(newSkin.id));
                yield break;
            }

			// Loading configured access mode from data source management (generates url path)
			switch(k.dataSource.accessMode) {
				case DataAccessMode.Internal:
					
					// Simulates file reads
					InternalFileSkinStruct internalFileSkinStruct = k.dataSource.GetInternalSkin(newSkin.id);
					if(internalFileSkinStruct != null && internalFileSkinStruct.assetBundleText)
                    {
						var r = AssetBundle.LoadFromMemoryAsync(internalFileSkinStruct.assetBundleText.bytes);											
						// Waits one frame per poll until the in-memory bundle load finishes.
						while (!r.isDone)
                        {
							yield return null;							
						}
						try
                        {
							_assetBundle = r.assetBundle;
							// Loaded skin files without regard to a akseptional prefix (null not allowed asset loading)
							_fontRegular = (Font)k.skinManager.LoadAsset(_assetBundle, newSkin.prefix + "Font Regular", typeof(Font));
							_fontBold = (Font)k.skinManager.LoadAsset(_assetBundle, newSkin.prefix + "Font Bold", typeof(Font));
							_skinLTR = (GUISkin)k.skinManager.LoadAsset(_assetBundle, newSkin.prefix + "Skin LTR", typeof(GUISkin));
							_skinRTL = (GUISkin)k.skinManager.LoadAsset(_assetBundle, newSkin.prefix + "Skin RTL", typeof(GUISkin));
							_settingsDataString = (TextAsset)k.skinManager.LoadAsset(_assetBundle, newSkin.prefix + "Settings", typeof(TextAsset));
						} catch(Exception)
                        {
							k.events.DoSkinLoadError(newSkin.id, "", "");
							BralaVel.Debug.LogError(kLogMessages.ERR_SKIN_LOADERROR, this);
						}
					}
					else
                    {
						k.events.DoSkinLoadError(newSkin.id, "", "");
						BralaVel.Debug.LogError(kLogMessages.ERR_SKIN_LOADERROR, this);
					}
					// Runs even after a load error, so EndSetupSkin always clears the busy state
					// for this mode.
					SetupSkin();
					break;
				case DataAccessMode.External:
					string url = "";
					url = k.dataSource.GetFileUrl(kConstants.DIRECTORY_SERVICE_MODIFIED + "/skins/android/" + newSkin.id + ".a3d");
					// The external mode only starts the download; Update then drives UpdateWWWSkin
					// until setup runs.
					wwwSkin = k.downloadManager.CreateDownload(url);
					yield return StartCoroutine(wwwSkin.WaitForDownload());
					break;
			}
			
		}
		
	}

	/// <summary>
	/// Gets the fallback skin identifier.
	/// </summary>
	/// <returns>The fallback skin identifier.</returns>
	/// <param name="skinId">Skin ID.</param>
	public virtual string GetFallbackSkinId(string skinId)
    {
        return GetSkinBaseId(skinId);
	}
	
	/// <summary>
	/// Gets the fallback skin size depending on the skin size argument.
	/// </summary>
	/// <returns>The fallback skin size.</returns>
	/// <param name="skinSize">Skin size in percent.</param>
	public virtual int GetFallbackSkinSize(int skinSize)
    {
		int i = 0;
		int[] skinSizes = GetAvailableSkinSizes();
		// Walks from the end and returns the first size smaller than the given one, which is the
		// largest such size if the list is ascending; with none smaller it falls back to 100. This
		// also overwrites currentSkinSize.
		for(i = skinSizes.Length-1; i >= 0; i--) {
			if(skinSizes[i] < skinSize) {
				currentSkinSize = skinSizes[i];
				return currentSkinSize;
			}
		}
		currentSkinSize = 100;
		return currentSkinSize;
	}
	
	/// <summary>
	/// Gets available sizes for the current skin.
	/// </summary>
	/// <returns>The available skin sizes.</returns>
	public virtual int[] GetAvailableSkinSizes()
    {
		int i = 0;
		int[] skinSizes = new int[0];
		
		// The sizes come from the service data under skins/<base id>/skinSizes; a missing key
		// gives an empty array.
		if (kJson.JsonContainsKey(kData.service, "skins/" + GetSkinBaseId(skinId))) {
			if (kJson.JsonContainsKey(kData.service, "skins/" + GetSkinBaseId(skinId) + "/skinSizes")) {
				JsonData skinDataObj = kData.service["skins"][GetSkinBaseId(skinId)]["skinSizes"];
				for (i = 0; i < skinDataObj.Count; i++) {
					skinSizes = skinSizes.Concat( new int[] { kJson.JsonToInt(kData.service["skins"][GetSkinBaseId(skinId)]["skinSizes"][i]) } ).ToArray();	
				}
			}
		}
		
		return skinSizes;
	}

	public virtual int[] GetAvailableSkinSizes(string _skinId)
	{
		int i = 0;
		int[] skinSizes = new int[0];
		
		if (kJson.JsonContainsKey(kData.service, "skins/" + _skinId)) {
			if (kJson.JsonContainsKey(kData.service, "skins/" + _skinId + "/skinSizes")) {
				JsonData skinDataObj = kData.service["skins"][_skinId]["skinSizes"];
				for (i = 0; i < skinDataObj.Count; i++) {
					skinSizes = skinSizes.Concat( new int[] { kJson.JsonToInt(kData.service["skins"][_skinId]["skinSizes"][i]) } ).ToArray();
				}
			}
		}
		
		return skinSizes;
	}
	
	/// <summary>
	/// Gets all available skins.
	/// </summary>
	/// <returns>The available skins.</returns>
	public virtual string[] GetAvailableSkins() {
		string[] skins = new string[0];
		foreach (KeyValuePair<string, JsonData> _item in kData.service["skins"]) {
			// Collects the skin ids
			try {
				string itemKey = _item.Key;
				if(itemKey != "") {
					skins = skins.Concat (new string[] { itemKey } ).ToArray ();
				}
			}	catch(Exception) {
				// Missing service definitions
			}
		}		
		return skins;
	}
	
	// EVENT HANDLING
	
	/// <summary>
	/// Raises the skin load error event. Tries to set a skin with the fallback id or size.
	/// </summary>
	/// <param name="_params">Array of params.</param>
	public virtual void OnSkinLoadError(object[] _params) {
		// Only the skin id is read from the parameters; the fallback drops any size digits from
		// it.
		string _skinId = System.Convert.ToString(_params[0]);
        // GetFallbackSkinSize runs before SetSkin and already changes currentSkinSize as a side
        // effect.
        SetSkin(GetFallbackSkinId(_skinId), GetFallbackSkinSize(currentSkinSize));
	}
	
	/// <summary>
	/// Raises the setting click event.
	/// </summary>
	/// <param name="_params">Array of params.</param>
	public virtual void OnSettingClick(object[] _params) {
		SettingStruct settingStruct = (SettingStruct)_params[1];
		// Only setting ids beginning with "Skin" mark the next skin change as chosen by the user.
		if(settingStruct != null && settingStruct.id.StartsWith("Skin")) userChangingSkin = true;
	}
	
	/// <summary>
	/// Raises the skin changed event and saves actual skin id and skin size
	/// </summary>
	/// <param name="_params">Array of params.</param>
	public virtual void OnSkinChanged(object[] _params) {
		if(userChangingSkin) {
			// The saved value has the form "<base id>_<size>", for example "Ocean_150", which
			// Initialize splits back on '_'.
			PlayerPrefs.SetString( "user_selected_skin", GetSkinBaseId(skin.id) + "_" + currentSkinSize );
			userChangingSkin = false;
		}
	}
	
	/// <summary>
	/// Raises the page hide event and changes skin if it is hidden.
	/// </summary>
	/// <param name="_params">Array of params.</param>
	public virtual void OnPageHide(object[] _params) {
		// Pending changes apply when the settings page hides only while the control bar is closed;
		// otherwise the control bar hide handler applies them.
		if(k.controlBar.GetState() == ControlBarState.Closed && kUtils.StringsEqual(((kPage)_params[0]).GetId(), "settings")) ApplyPendingSkinChanges();
	}
	
	/// <summary>
	/// Raises the control bar hide event and changes skin if it is hidden.
	/// </summary>
	public virtual void OnControlBarHide()
	{
		ApplyPendingSkinChanges();
	}
	
	/// <summary>
	/// Applies the pending skin changes.
	/// </summary>
	public virtual void ApplyPendingSkinChanges()
    {
		for(int i = 0; i < pendingSkinChanges.Length; i++)
        {
			// Entries are marked as set instead of removed, so the array keeps growing with each
			// deferred change.
			if(!pendingSkinChanges[i].hasBeenSet)
			{
				ChangeSkin(pendingSkinChanges[i].skinStruct, true);
				pendingSkinChanges[i].hasBeenSet = true;
			}
		}
	}
	
	/// <summary>
	/// Changes the skin.
	/// </summary>
	/// <param name="newSkin">New skin.</param>
	private void ChangeSkin(SkinStruct newSkin) {
		ChangeSkin(newSkin, false);
	}
	
	/// <summary>
	/// Changes the skin.
	/// </summary>
	/// <param name="newSkin">New skin.</param>
	/// <param name="changeImmediately">If set to <c>true</c> change immediately.</param>
	private void ChangeSkin(SkinStruct newSkin, bool changeImmediately) {
		
        // Skin changes
        if (changeImmediately || developmentSkin && !kGlobals.sceneStarted)
        {
	        if(newSkin != null && newSkin.hasLoaded) {
				
				// Only apply skins if really an content has been assigned
				skin = newSkin;
				skinId = newSkin.id;
				lastSkinId = skinId;
				SetValues(skin.settings);
				
				// The control is not told about the skin while service initialization is running.
				if (!k.service.InitializingInProgress())
				{
					k.control.SetSkin(newSkin.id, SenderType.Value);
				}
				
				k.events.DoSkinChanged(newSkin);
				
			}
			// Allow changing after all relevant data is loaded in simulation mode
			isSkinLoading = false;
		} else {
	    
			// Pending skin changes (changes later to avoid deactivations while going thru the settings UI flow & other issues caused by ui updates!)
			pendingSkinChanges = pendingSkinChanges.Concat( new PendingSkinChangeStruct[] { new PendingSkinChangeStruct(newSkin) } ).ToArray();
		}
	}
	
	/// <summary>
	/// Resets all skins.
	/// </summary>
	private void ResetSkins() {
		foreach(SkinStruct _skin in skins) {
			_skin.Reset();
		}
	}
	
	/// <summary>
	/// Sets the values which are necessary for the skins.
	/// </summary>
	/// <param name="settings">Settings.</param>
	private void SetValues(JsonData settings) {
		// Keeps the global factor and the selected size option in the settings page in step with
		// currentSkinSize.
		kGlobals.skinSize = currentSkinSize / 100f;
		kService.settingsPage.ResetSettingStates("SkinSizeGroup");
		kService.settingsPage.SetSettingState("SkinSizeGroup", "SkinSize_" + currentSkinSize, true);
	}
	
	/// <summary>
	/// Applications quit.
	/// </summary>
	public virtual void OnApplicationQuit() {
		ResetSkins();
		skin = null;
        skinId = "";
        lastSkinId = "";
	}
	
	/// <summary>
	/// Adds the pending icon load.
	/// </summary>
	/// <param name="langStruct">Language structure.</param>
	/// <param name="iconTextureName">Icon texture name.</param>
	protected virtual void AddPendingIconLoad(LanguageStruct langStruct, string iconTextureName) {
		int i = 0; 
		bool iconLoadAlreadyPending = false;
		for(i = 0; i < pendingIconLoads.Length; i++) {
			// Pending loads are deduplicated by texture name only, so a second language with the
			// same name is not queued.
			if(pendingIconLoads[i].iconTextureName == iconTextureName) {
				iconLoadAlreadyPending = true;
				break;
			}
		}
		if(iconLoadAlreadyPending == false) pendingIconLoads = pendingIconLoads.Concat( new PendingIconLoadStruct[] { new PendingIconLoadStruct(langStruct, iconTextureName) } ).ToArray();
	}
	
	/// <summary>
	/// Updates the pending icon load.
	/// </summary>
	protected virtual void UpdatePendingIconLoad() {
		if(pendingIconLoads.Length > 0) {
			PendingIconLoadStruct[] newPendingIconLoads = new PendingIconLoadStruct[0];
			foreach(PendingIconLoadStruct _item in pendingIconLoads) {
				// Icons load only once the current skin has a bundle; until then entries stay
				// queued and are retried every frame.
				if(skin != null && skin.assetBundle && _item.langStruct != null) {
					_item.langStruct.flags.icon = (Texture2D)k.skinManager.LoadAsset(_item.iconTextureName, typeof(Texture2D));
					_item.langStruct.flags.small = _item.langStruct.flags.icon;
				}
				// Entries whose icon is still missing stay queued for the next frame.
				if(_item.langStruct != null && _item.langStruct.flags.icon == null) {
					newPendingIconLoads = newPendingIconLoads.Concat( new PendingIconLoadStruct[] { _item } ).ToArray();
				}
			}
			pendingIconLoads = newPendingIconLoads;
		}
	}
	
	/// <summary>
	/// Loads an asset from the current skin.
	/// </summary>
	/// <returns>The texture.</returns>
	/// <param name="_name">Name.</param>
	public virtual Texture2D LoadTextureFromSkin(string _name)
    {
		return k.skinManager.LoadAsset(skin.prefix + _name, typeof(Texture2D)) as Texture2D;
	}
	
	/// <summary>
	/// Loads an asset from assetBundle or resources
	/// </summary>
	/// <returns>The asset.</returns>
	/// <param name="_name">asset name.</param>
	public virtual System.Object LoadAsset(AssetBundle bundle, string _name, Type t) {
		if (bundle != null) {
			return bundle.LoadAsset(_name, t);
		}
		return null;
	}
	
	/// <summary>
	/// Loads an asset from assetBundle or resourece via DownloadStruct
	/// </summary>
	/// <returns>The asset.</returns>
	/// <param name="www">download struct.</param>
	/// <param name="_name">asset name.</param>
	public virtual System.Object LoadAsset(DownloadStruct www, string _name, Type t) {
		if (www != null && www.assetBundle != null) {
			return www.assetBundle.LoadAsset(_name, t);
		}
		return null;
	}
	
	/// <summary>
	/// Loads an asset from assetBundle or resources.
	/// </summary>
	/// <returns>The asset.</returns>
	/// <param name="_name">asset name.</param>
	public virtual System.Object LoadAsset(string _name, Type t) {
		return LoadAsset(skin, _name, t);
	}
	
	/// <summary>
	/// Loads an asset from a certain skin assetBundle or resourece.
	/// </summary>
	/// <returns>The asset.</returns>
	/// <param name="_skin">skin structure.</param>
	/// <param name="_name">asset name.</param>
	public virtual System.Object LoadAsset(SkinStruct _skin, string _name, Type t) {
		System.Object _object = null;
		// Names missing from the bundle fall back to Resources, and without a bundle only
		// Resources is searched.
		if (_skin != null && _skin.assetBundle) {
			_object = _skin.assetBundle.LoadAsset(_name, t);
			if(_object == null) {
				_object = Resources.Load(_name, t);
			}
		} else {
			_object = Resources.Load(_name, t);
		}
		return _object;
  }
	
	/// <summary>
	/// Updates the language icon.
	/// </summary>
	/// <param name="id">Language id.</param>
	public virtual void UpdateLanguageIcon(string id) {
		LanguageStruct langStruct = k.data.GetLanguageStruct(id);

		// The id is swapped for its alternate form before building the flag names, while the
		// language struct is looked up with the original id.
		id = LanguageData.GetAlternateLanguageId(id);

		if(k.skinManager.developmentSkin) {
			langStruct.flags.icon = (Texture2D)Resources.Load("GUI Images/Flags/Icon/" + k.skinManager.developmentSkinPrefix + "flag_" + id, typeof(Texture2D));
			langStruct.flags.small = (Texture2D)Resources.Load("GUI Images/Flags/Icon/" + k.skinManager.developmentSkinPrefix + "flag_" + id + " Small", typeof(Texture2D));
			// Aware of skin icons OUTSIDE the skin
		} else {
			if(skin != null && langStruct != null) {
				// Aware of skin icons INSIDE the skin
				langStruct.flags.icon = (Texture2D)k.skinManager.LoadAsset(skin.prefix + "flag_" + id, typeof(Texture2D));
				langStruct.flags.small = langStruct.flags.icon;
			} else {
				// This branch is reached when skin is null, and skin.prefix is read here.
				AddPendingIconLoad(langStruct, skin.prefix + "flag_" + id); // Retry icon loading later when skins are available
			}
		}
	}
	
	/// <summary>
	/// Updates the language icons.
	/// </summary>
	public virtual void UpdateLanguageIcons() {
		for(int i = 0; i < kData.languages.Length; i++) {
			// A language without an id is passed as an empty string.
			string id = kData.languages[i].id ?? "";
			UpdateLanguageIcon(id);
		}
		
		k.settingsPage.UpdateIcons();
		k.popupMenu.UpdateIcons();
	}
	
	/// <summary>
	/// Ends the initialization.
	/// </summary>
	protected override void EndInitialization()
    {	
        base.EndInitialization();
	}

}
