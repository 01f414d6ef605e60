using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Menu element window creator. Shows the map with pointer and zoom;
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
[AddComponentMenu("Accessories/Windows/Map")]
public class Map : kWindow {

	/// <summary>
	/// The map images pool.
	/// </summary>
	public	Texture2D[]		maps = new Texture2D[0];
	/// <summary>
	/// Current map image index.
	/// </summary>
	public	int 			mapIndex;
	/// <summary>
	/// The pointer visibility.
	/// </summary>
	public	bool			pointerVisible = true;
	/// <summary>
	/// Current zoom value.
	/// </summary>
	public	float 			zoomValue = 0.355f;
	/// <summary>
	/// Minimal zoom value.
	/// </summary>
	public	float 			zoomMin = 0.355f;
	/// <summary>
	/// Maximal zoom value.
	/// </summary>
	public 	float	 		zoomMax = 1.5f;
	/// <summary>
	/// The zoom bar width.
	/// </summary>
	public	float 			zoomBarWidth = 160;
	/// <summary>
	/// The zoom bar offset to the bottom.
	/// </summary>
	public	float 			zoomBarBottomOffset = 25;
	/// <summary>
	/// Option to set if the zoom bar is visible.
	/// </summary>
	public	bool 			zoomBarVisible = true;
	/// <summary>
	/// The XML child number.
	/// </summary>
	public	int				xmlChildNum = -1;
	/// <summary>
	/// The XML title attribute.
	/// </summary>
	public	string			xmlTitleAttribute = "cim";
	
	/// <summary>
	/// The texts updated flag.
	/// </summary>
	private	bool			textsUpdated;
	/// <summary>
	/// The original zoom minimum value.
	/// </summary>
	private	float			origZoomMin;
	/// <summary>
	/// The original zoom maximum value.
	/// </summary>
	private	float			origZoomMax;
	/// <summary>
	/// The original zoom slider width.
	/// </summary>
	private	float			origZoomBarWidth;
	/// <summary>
	/// The original zoom slider bottom offset.
	/// </summary>
	private	float			origZoomBarBottomOffset;
	/// <summary>
	/// The gui hierarchy map window.
	/// </summary>
	protected GUIHierarchyWindowMap guiHierarchyWindowMap;
	
	/// <summary>
	/// The last map index reference.
	/// </summary>
	private 	int		lastMapIndex;

	/// <summary>
	/// Map texture reference.
	/// </summary>
	[HideInInspector]
	public Texture2D	map;

	/// <summary>
	/// Update deprecated single variable into array.
	/// </summary>
	public virtual void UpdateDeprecated () {
		// Moves the single legacy texture into maps, which becomes a one-element array.
		if (map != null) {
			maps = new Texture2D[0];
			maps = maps.Concat(new Texture2D[] {map}).ToArray();
			map = null;
		}
	}
	/// <summary>
	/// Raises the awake event.
	/// </summary>
	public override void Awake () {
		// In play mode the unscaled zoom and bar values are kept before base.Awake.
		// SkinSizeMultiply then always scales from them, not from already scaled values.
		if (Application.isPlaying) {
			lastMapIndex = mapIndex;
			origZoomMin = zoomMin;
			origZoomMax = zoomMax;
			origZoomBarWidth = zoomBarWidth;
			origZoomBarBottomOffset = zoomBarBottomOffset;
			zoomValue = Mathf.Clamp(zoomValue, zoomMin, zoomMax);
			base.Awake();
		}
		else {
			// Edit mode only runs the legacy migration.
			UpdateDeprecated();
		}
	}

	/// <summary>
	/// Resets the window parameters.
	/// </summary>
	public virtual void Reset () {
		width = 266;
		height = 409;
		titleAlign = WindowTitleAlign.Center;
	}

	/// <summary>
	/// Updates the texts of the window.
	/// </summary>
	public virtual void UpdateTexts () {
		textsUpdated = false;
	}

	/// <summary>
	/// Skins the size multiply.
	/// </summary>
	public override void SkinSizeMultiply () {
		base.SkinSizeMultiply();
		// Remaps zoomValue to the same relative slider position in the rescaled range. It must run
		// before zoomMin and zoomMax are overwritten, and it needs zoomMax different from zoomMin.
		// With range 0.355..1.5 and skinSize 2, value 0.9275 (midpoint) becomes 1.855 in
		// 0.71..3.0.
		zoomValue = ((zoomValue - zoomMin) / (zoomMax - zoomMin) * (origZoomMax * kGlobals.skinSize - origZoomMin * kGlobals.skinSize) + origZoomMin * kGlobals.skinSize);
		zoomMin = origZoomMin * kGlobals.skinSize;
		zoomMax = origZoomMax * kGlobals.skinSize;
		zoomBarWidth = origZoomBarWidth * kGlobals.skinSize;
		zoomBarBottomOffset = origZoomBarBottomOffset * kGlobals.skinSize;
	}

	/// <summary>
	/// Sets the map image index.
	/// </summary>
	/// <param name="_params">New map index.</param>
	public virtual void SetMapIndex (object[] _params) {
		// Update passes {mapIndex, null}. Only index 0 is read here.
		mapIndex = Convert.ToInt32(_params[0]);
		if (guiHierarchyWindowMap != null) {
			guiHierarchyWindowMap.SetMapIndex(mapIndex);
		}
		// Matching lastMapIndex keeps Update from sending the same index again.
		lastMapIndex = mapIndex;
	}

	/// <summary>
	/// Update this instance and recieves the window's localized values.
	/// </summary>
	public override void Update () {
		base.Update();
		// Texts load lazily on the next Update after UpdateTexts or OnDisable clears the flag. The
		// hierarchy window is then refilled with maps and settings.
		if (!textsUpdated) {
			GetWindowTitle();
			textsUpdated = true;
			SetupGUIHierarchyWindowMap();
		}
		// Picks up mapIndex changes made directly on the field, such as in the inspector.
		if (lastMapIndex != mapIndex) {
			object[] pars = new object[] {mapIndex, null};
			SetMapIndex(pars);
		}
	}

	/// <summary>
	/// Renders the window content.
	/// </summary>
	/// <param name="rect">Content area.</param>
	/// <param name="isRTL">If set to <c>true</c> is right to left language.</param>
	/// <param name="eventReference">Current event.</param>
	public override void Content (Rect rect, bool isRTL, Event eventReference) {
		
		// An index at or past maps.Length, or an empty slot, draws no map. The pointer and slider
		// still draw.
		if (mapIndex < maps.Length && maps[mapIndex]) {
			float texWidth = maps[mapIndex].width * zoomValue;
			float texHeight = maps[mapIndex].height * zoomValue;
			// The map is centered and may overflow the content rect. A 512-wide map at zoom 0.5 is
			// 256 wide, so in a 266-wide rect x is 5.
			float texX = rect.width * 0.5f - (texWidth * 0.5f);
			float texY = rect.height * 0.5f - (texHeight * 0.5f);
			GUI.DrawTexture(new Rect(texX, texY,	texWidth, texHeight), maps[mapIndex]);
			GUI.Box(new Rect(0, 0, rect.width, rect.height), "", "Map Border");
		}
		if (pointerVisible) {
			GUIStyle style = GUI.skin.GetStyle("Map Zoom Pointer");
			// The pointer always marks the content center, where the map center is drawn.
			float boxX = rect.width * 0.5f - (style.fixedWidth * 0.5f);
			float boxY = rect.height * 0.5f - (style.fixedHeight * 0.5f);
			GUI.Box(new Rect (boxX, boxY, style.fixedWidth, style.fixedHeight), "", style);
		}
		if (zoomBarVisible) {
			GUIStyle sliderStyle = GUI.skin.GetStyle("Map Zoom Slider");
			GUIStyle thumbStyle = GUI.skin.GetStyle("Map Zoom Slider Thumb");
			Rect sliderRect = new Rect(rect.width * 0.5f - zoomBarWidth * 0.5f, rect.height - zoomBarBottomOffset, zoomBarWidth, sliderStyle.fixedHeight);
			// The slider writes zoomValue back on every GUI pass, within zoomMin..zoomMax.
			zoomValue = GUI.HorizontalSlider(sliderRect, zoomValue, zoomMin, zoomMax, sliderStyle, thumbStyle);
		}
	}
		
	/// <summary>
	/// Gets the window title.
	/// </summary>
	private void GetWindowTitle () {
		// "..." stays as the title if no source supplies one. rawTitle keeps the unconverted text, while
		// title may be converted for right-to-left display.
		title = "...";
		rawTitle = title;
		// XML is used whenever xmlChildNum is set. A missing attribute gives an empty title, and a
		// bad index or name is logged.
		if (xmlChildNum > -1) {
			try {
				title = kData.language.dataXML.children[xmlChildNum].attributes[xmlTitleAttribute] ?? "";
				rawTitle = title;
				if (k.data.IsRightToLeft()) {
					title = kConverter.TextToRTL (title);
				}
			}
			catch (Exception) {
				RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGATTR_DATA_XML);
			}
		}
		else if (kJson.JsonContainsKey(kData.language.service, "windows/map")) {
			try {
				title = kJson.JsonToString(kData.language.service["windows"]["map"]["title"]);
				rawTitle = title;
				if (k.data.IsRightToLeft()) {
					title = kConverter.TextToRTL (title);
				}	
			}
			catch (Exception) {
				RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_SERVICE_LANG);
			}
		}
	}

	/// <summary>
	/// Sets the GUIHierarchyWindow.
	/// </summary>
	public override void SetGUIHierarchyWindow (GUIHierarchyWindow _guiHierarchyWindow) {
		base.SetGUIHierarchyWindow(_guiHierarchyWindow);
		// This is null when the hierarchy window lacks GUIHierarchyWindowMap, and then setup does
		// nothing.
		guiHierarchyWindowMap = _guiHierarchyWindow.gameObject.GetComponent<GUIHierarchyWindowMap>();
	}

	/// <summary>
	/// Setups the GUIHierarchyWindowMap if exists.
	/// </summary>
	public virtual void SetupGUIHierarchyWindowMap () {
		int i = 0;
		if (guiHierarchyWindowMap) {
			// Clearing first keeps repeated setups, such as after a language change, from adding
			// the maps twice.
			guiHierarchyWindowMap.ResetMaps();
			for (i = 0; i < maps.Length; i++) {
				guiHierarchyWindowMap.AddMap(maps[i]);
			}
			guiHierarchyWindowMap.SetGlobalMapSettings(pointerVisible, zoomValue, zoomMin, zoomMax, zoomBarWidth, zoomBarBottomOffset, zoomBarVisible);
			guiHierarchyWindowMap.SetTitle(title, rawTitle);
		}
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	public override void OnDisable () {
		textsUpdated = false;
		base.OnDisable();
	}

	/// <summary>
	/// Raises the language changed event.
	/// </summary>
	/// <param name="_params">Passed parameters - 0 is a new language.</param>
	public override void OnLanguageChanged (object[] _params) {
		// Before initialization, texts load on the first Update anyway.
		if (initialized) {
			UpdateTexts();
		}
	}

	/// <summary>
	/// Gets the type of the GUIHierarchyWindow.
	/// </summary>
	/// <returns>The GUIHierarchyWindow type.</returns>
	public override System.Type GetGUIHierarchyWindowType () {
		return typeof(GUIHierarchyWindowMap);
	}

}
