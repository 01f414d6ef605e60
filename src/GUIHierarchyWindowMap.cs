/*
 * Shows a selectable list of map sprites in a window, with a border, a crosshair overlay and a
 * zoom slider, all built in InitializeHierarchy. Each Update reads the slider and scales and
 * rotates the map image whenever the value has changed. When mapIndex changes, the next Update
 * swaps in the new sprite through UpdateMap. Layout passes go UpdateAutoLayout → UpdateHeight →
 * UpdateMapWrapperHeight, which sizes the wrapper to the current map at minimum zoom within the
 * screen height. SetGlobalMapSettings should run before InitializeHierarchy, because the slider's
 * starting position is taken from zoomValue only when the slider is created.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyWindowMap : GUIHierarchyWindow
{
	/// <summary>
	/// It starts empty, so every `maps.Length &gt; mapIndex` guard skips map-dependent sizing until
	/// maps are added.
	/// </summary>
	public Sprite[] maps = new Sprite[0];

	public GUIHierarchyImage mapImage;

	public GUIHierarchyImage mapBorder;

	public GUIHierarchyImage crosshair;

	public GUIHierarchySlider zoomBar;
	
	public GUIHierarchyElement mapWrapper;

	public GUIHierarchyElement zoomBarWrapper;

	public GUIHierarchyElement crosshairWrapper;

	/// <summary>
	/// A change here is picked up by the next Update, which compares it with lastMapIndex.
	/// </summary>
	public int mapIndex;

	/// <summary>
	/// Euler angles applied per unit of slider value; with the default (0, 0, 0.5), a slider value
	/// of 1 turns the image 0.5 degrees about z.
	/// </summary>
	public Vector3 zoomRotationVector = new Vector3(0, 0, 0.5f);

	protected bool pointerVisible = true;
	
	/// <summary>
	/// Before a slider exists this is an absolute zoom between zoomMin and zoomMax; once Update
	/// finds a slider, it holds zoomBar.GetSliderValue() instead.
	/// </summary>
	protected float zoomValue = 0.355f;
	
	protected float zoomMin = 0.355f;
	
	protected float zoomMax = 1.5f;

	protected float zoomBarWidth = 160f;

	protected float zoomBarBottomOffset = 25f;

	protected bool zoomBarVisible = true;

	/// <summary>
	/// Both start at 0, so the first Update applies the zoom, but it doesn't call UpdateMap for
	/// index 0; InitializeHierarchy assigns that sprite.
	/// </summary>
	protected int lastMapIndex;
	
	protected float lastZoomValue;
	
	protected float mapWrapperWidth;
	
	protected float mapWrapperHeight;

	protected float mapImageAspectRatio = 1f;

	/// <summary>
	/// Width over height of the wrapper, used to keep its shape when it is widened to the header's
	/// minimum width.
	/// </summary>
	protected float mapWrapperAspectRatio = 1f;

	public override void Awake ()
	{
		base.Awake ();

		// Only when a custom window is assigned is this window handed to it.
		if(customWindow)
		{
			customWindow.SetGUIHierarchyWindow(this);
		}
	}

	public override void Start ()
	{
		base.Start ();
	}
	
	public override void Update ()
	{
		base.Update ();

		if(zoomBar != null && zoomBar.slider != null)
		{
			zoomValue = zoomBar.GetSliderValue();
		}

		if(lastZoomValue != zoomValue && mapImage != null)
		{
			// Scale is relative to minimum zoom, so a value of 0 gives 1 (the layout size). With
			// 0.355..1.5, a value of 0.5 gives (0.5*1.145+0.355)/0.355 ≈ 2.61, and 1 gives ≈ 4.23.
			float currentScale = (zoomValue * (zoomMax - zoomMin) + zoomMin) / zoomMin;
			mapImage.rectTransform.localScale = new Vector3(currentScale, currentScale, currentScale);

			mapImage.rectTransform.localRotation = Quaternion.Euler( zoomBar.GetSliderValue() * zoomRotationVector );

			// Caching the value means scale and rotation are rewritten only on frames where the
			// slider moved.
			lastZoomValue = zoomValue;
		}

		if(lastMapIndex != mapIndex)
		{
			UpdateMap();
			
			lastMapIndex = mapIndex;
		}
	}

	public override float GetMinimumHeight ()
	{
		return -1f;
	}

	public override void UpdateHeight ()
	{
		base.UpdateHeight ();
		
		// The wrapper is resized on every height update, which UpdateAutoLayout triggers on each
		// layout pass.
		UpdateMapWrapperHeight();
	}

	/// <summary>
	/// Without a map at mapIndex (none loaded yet, or a shorter list), the wrapper keeps its size.
	/// </summary>
	public virtual void UpdateMapWrapperHeight()
	{
		// Without a map at mapIndex (none loaded yet, or a shorter list) the wrapper keeps its size.
		if(mapWrapper != null && maps.Length > mapIndex)
		{
			// Available height in skin units: the virtual screen height minus the vertical offset
			// on both sides, the header and the footer; e.g. 1080/2 - 20*2 - 40 - 30 = 430.
			float layoutMaxHeight = virtualScreenRectTransform.rect.height / manager.skinSize - verticalOffset*2f - headerHeight - footerHeight;

			// Starts from the base settings so values from the previous pass don't carry over.
			mapWrapper.layoutElementSettings = mapWrapper.GetBaseLayoutElement();

			// The height is the map texture height at minimum zoom in screen units, capped by
			// layoutMaxHeight.
			mapWrapperHeight = Mathf.Clamp(maps[mapIndex].textureRect.height * zoomMin * manager.skinSize, 0, layoutMaxHeight);
			// Width follows mapImage's preferred aspect ratio, which is the texture size; a
			// 512x256 map with height 200 gives width 400.
			mapWrapperWidth = (mapImage.layoutElementSettings.preferredWidth + 0)/mapImage.layoutElementSettings.preferredHeight * mapWrapperHeight;

			mapWrapper.layoutElementSettings.preferredWidth = mapWrapperWidth;
			mapWrapper.layoutElementSettings.preferredHeight = mapWrapperHeight;

			// Padding is subtracted only after the width is derived, so the width still matches
			// the unpadded height; with the 4/4 padding set in InitializeHierarchy and skinSize 1,
			// the height drops by 8.
			mapWrapper.layoutElementSettings.preferredHeight -= contentWrapper.layoutGroupSettings.padding.top * manager.skinSize;
			mapWrapper.layoutElementSettings.preferredHeight -= contentWrapper.layoutGroupSettings.padding.bottom * manager.skinSize;
			
			mapWrapperAspectRatio = mapWrapperWidth / mapWrapperHeight;

			// If the wrapper is narrower than the header, it is widened and its height recomputed
			// from the ratio (width 150, minimum 200, ratio 2 → 200x100), which replaces the
			// padding-reduced height.
			if(mapWrapper.layoutElementSettings.preferredWidth < GetMinimumHeaderWidth())
			{
				mapWrapper.layoutElementSettings.preferredWidth = GetMinimumHeaderWidth();
				mapWrapper.layoutElementSettings.preferredHeight = mapWrapper.layoutElementSettings.preferredWidth / mapWrapperAspectRatio;
			}
			
			mapWrapper.SetLayoutElement( mapWrapper.layoutElementSettings );
		}
	}

	public virtual void SetMapIndex(int _mapIndex)
	{
		// Nothing changes visually until the next Update sees the new index.
		mapIndex = _mapIndex;
	}

	public virtual void UpdateMap()
	{
		// An out-of-range index leaves the current sprite in place.
		if(maps.Length > mapIndex)
		{
			mapImage.image.sprite = maps[mapIndex];
			
			
			mapImage.DoUpdateSprite();
			
			
			mapImageAspectRatio = 1;
		}
	}

	public virtual void ResetMaps()
	{
		// The image keeps its last sprite, because UpdateMap does nothing on an empty list.
		mapIndex = 0;

		maps = new Sprite[0];
	}

	/// <summary>
	/// mapIndex is left unchanged, so Update will not call UpdateMap by itself; the shown sprite
	/// changes only after an index change or a direct UpdateMap call.
	/// </summary>
	public virtual void SetMaps(Texture[] _maps)
	{
		int i = 0;

		maps = new Sprite[0];

		for(i = 0; i < _maps.Length; i ++)
		{
			AddMap(_maps[i]);
		}
	}

	public virtual void AddMap(Texture _map)
	{
		// The explicit cast throws InvalidCastException for a Texture that isn't a Texture2D. Each
		// call builds a new array one element longer.
		maps = maps.Concat( new Sprite[] { manager.CreateSprite((Texture2D)_map) } ).ToArray();
	}

	/// <summary>
	/// Each argument is unboxed, so it must be boxed as exactly bool or float; a boxed int or
	/// double throws InvalidCastException.
	/// </summary>
	public virtual void SetGlobalMapSettings(object _pointerVisible, object _zoomValue, object _zoomMin, object _zoomMax, object _zoomBarWidth, object _zoomBarBottomOffset, object _zoomBarVisible)
	{
		pointerVisible = (bool)_pointerVisible;
		zoomValue = (float)_zoomValue;
		zoomMin = (float)_zoomMin;
		zoomMax = (float)_zoomMax;
		zoomBarWidth = (float)_zoomBarWidth;
		zoomBarBottomOffset = (float)_zoomBarBottomOffset;
		zoomBarVisible = (bool)_zoomBarVisible;
	}

	public override void SetupContentWrapperPadding ()
	{
		// The 4-unit vertical padding is applied to contentWrapper's layout group in
		// InitializeHierarchy instead.
		contentWrapperPadding = new RectOffset(0, 
		                                       0, 
		                                       0, 
		                                       0
		                                       );
	}

	public override bool InitializationRequirementsMet ()
	{
		// True only until initialization has run, so Initialize happens once.
		return (!initialized);
	}
	
	public override bool ReadyToInitialize ()
	{
		return (InitializationAllowed() && InitializationRequirementsMet ());
	}
	
	public override void Initialize ()
	{
		base.Initialize ();
		
		AddHierarchyElement(mapWrapper);
		AddHierarchyElement(mapImage);
		AddHierarchyElement(mapBorder);
		AddHierarchyElement(crosshairWrapper);
		AddHierarchyElement(crosshair);
		AddHierarchyElement(zoomBarWrapper);
		AddHierarchyElement(zoomBar);
		// The title is registered as content graphics, unlike the map parts above it.
		AddContentHierarchyGraphic(title);
	}
	
	public override void InitializeHierarchy ()
	{
		base.InitializeHierarchy ();
		
		layoutElementSettings = GetBaseLayoutElement();
		// 400x200 is used only when there is no map at mapIndex; otherwise the window gets the map
		// size at minimum zoom (1024x512 → 363.52x181.76).
		layoutElementSettings.preferredWidth = 400;
		layoutElementSettings.preferredHeight = 200;

		if(maps.Length > mapIndex)
		{
			layoutElementSettings.preferredWidth = maps[mapIndex].textureRect.width * zoomMin;
			layoutElementSettings.preferredHeight = maps[mapIndex].textureRect.height * zoomMin;
		}
		
		SetLayoutElement (layoutElementSettings);
		
		if(scrollableContent)
		{
			body.layoutElementSettings = body.GetBaseLayoutElement();
			body.layoutElementSettings.preferredHeight = 999999;
			body.SetLayoutElement(body.layoutElementSettings);
		}
		
		contentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		// UpdateMapWrapperHeight subtracts this top and bottom padding from the wrapper height.
		contentWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 4, 4);
		contentWrapper.layoutGroupSettings.paddingMirror = true;
		contentWrapper.layoutGroupSettings.childForceExpandWidth = true;
		contentWrapper.SetVerticalLayoutGroup(contentWrapper.layoutGroupSettings);
		
		bodyContent.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		bodyContent.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		bodyContent.SetVerticalLayoutGroup(bodyContent.layoutGroupSettings);
		
		// The content takes its preferred height but leaves its width to the parent.
		contentSizeFitter = bodyContent.gameObject.AddComponent<ContentSizeFitter>();
		contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
		
		if(!mapWrapper)
		{
			// The map image and border are parented to this wrapper, so Update's scaling happens
			// inside it.
			mapWrapper = manager.CreateGUIHierarchyMask("mapWrapper", contentWrapper.rectTransform);
		}
		
		mapWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
		
		mapWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		
		if(maps.Length > mapIndex)
		{
			// This initial size uses zoomValue while it is still an absolute zoom;
			// UpdateMapWrapperHeight replaces it on later layout passes.
			mapWrapper.layoutElementSettings.preferredWidth = maps[mapIndex].textureRect.width * zoomValue;
			mapWrapper.layoutElementSettings.preferredHeight = maps[mapIndex].textureRect.height * zoomValue;
		}
		
		mapWrapper.SetLayoutElement (mapWrapper.layoutElementSettings);
		
		if(mapImage == null)
		{
			mapImage = manager.CreateGUIHierarchyImage("mapImage", mapWrapper.rectTransform, "map");
			mapImage.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
			
			if(maps.Length > mapIndex)
			{
				mapImage.image.sprite = maps[mapIndex];
				
				mapImage.image.enabled = true;
			}
			
			mapImage.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			
			if(maps.Length > mapIndex)
			{
				// The image's preferred size is the full texture size; its ratio drives the
				// wrapper width, and Update's scale multiplies it.
				mapImage.layoutElementSettings.preferredWidth = maps[mapIndex].textureRect.width;
				mapImage.layoutElementSettings.preferredHeight = maps[mapIndex].textureRect.height;
			}
			
			mapImage.SetLayoutElement (mapImage.layoutElementSettings);
			
			mapImage.SetDynamicRectTransform(true);
		}
		
		if(mapBorder == null)
		{
			mapBorder = manager.CreateGUIHierarchyImage("mapBorder", mapWrapper.transform, "GUI Map Border");
			mapBorder.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
			
			mapBorder.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			// Ignoring layout lets the border overlay the map instead of stacking beside it.
			mapBorder.layoutElementSettings.ignoreLayout = true;
			mapBorder.SetLayoutElement(mapBorder.layoutElementSettings);
		}
		
		
		if(!crosshairWrapper)
		{
			crosshairWrapper = manager.CreateGUIHierarchyElement("crosshairWrapper", contentWrapper.rectTransform);
		}
		
		crosshairWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

		// The window's own layoutElementSettings, already applied above, is reused here as scratch
		// settings for the overlays.
		layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		layoutElementSettings.ignoreLayout = true;
		crosshairWrapper.SetLayoutElement(layoutElementSettings);
		
		crosshairWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		crosshairWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;			
		crosshairWrapper.SetHorizontalLayoutGroup(crosshairWrapper.layoutGroupSettings);

		if(crosshair == null)
		{
			crosshair = manager.CreateGUIHierarchyImage("crosshair", crosshairWrapper.transform, "GUI Map Pointer");
			layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			layoutElementSettings.minWidth = 32;
			layoutElementSettings.minHeight = 32;
			layoutElementSettings.preferredWidth = 32;
			layoutElementSettings.preferredHeight = 32;
			crosshair.SetLayoutElement(layoutElementSettings);
		}
				
		
		if(!zoomBarWrapper)
		{
			zoomBarWrapper = manager.CreateGUIHierarchyElement("zoomBarWrapper", contentWrapper.rectTransform);
		}
		
		// Anchored at the bottom centre, 30 units up, overlaying the map because it ignores
		// layout.
		zoomBarWrapper.CreateRectTransformData(TextAnchor.LowerCenter, new Vector2(0f, 30f));

		layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		layoutElementSettings.ignoreLayout = true;
		zoomBarWrapper.SetLayoutElement(layoutElementSettings);
		
		zoomBarWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		zoomBarWrapper.layoutGroupSettings.padding = new RectOffset(10, 10, 0, 5);
		zoomBarWrapper.layoutGroupSettings.paddingMirror = true;
		zoomBarWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		zoomBarWrapper.layoutGroupSettings.childAlignmentMirror = true;
		zoomBarWrapper.layoutGroupSettings.childForceExpandHeight = true;
		zoomBarWrapper.SetHorizontalLayoutGroup(zoomBarWrapper.layoutGroupSettings);
		
		if(zoomBar == null)
		{
			// The slider width is the map image width minus one thumb width, so mapImage must
			// exist by this point, which the block above ensures.
			zoomBar = manager.CreateGUIHierarchySlider("zoomBar", zoomBarWrapper.transform, new Vector2( mapImage.rectTransform.sizeDelta.x - manager.GetImageData("GUI Tool Bar Slider Thumb").GetWidth(), manager.GetImageData("GUI Tool Bar Slider Thumb").GetHeight()), manager.GetImageData("GUI Tool Bar Slider Thumb").GetWidth());
			zoomBar.handleWidth = 24;
			zoomBar.sliderId = "GUI Map Zoom Slider";
			zoomBar.sliderThumbId = "GUI Map Zoom Slider Thumb";
			zoomBar.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

			// Converts the absolute zoom to a 0..1 position: 0.355 → 0, and 0.9275 →
			// (0.9275-0.355)/1.145 = 0.5.
			zoomBar.sliderValue = (zoomValue - zoomMin)/(zoomMax - zoomMin);

			zoomBar.Initialize();
			
			zoomBar.handleSlideAreaWrapper.layoutGroupSettings = zoomBar.handleSlideAreaWrapper.GetBaseHorizontalLayoutGroup();
			zoomBar.handleSlideAreaWrapper.layoutGroupSettings.padding = new RectOffset(10, 10, 0, 0);
			zoomBar.handleSlideAreaWrapper.SetHorizontalLayoutGroup(zoomBar.handleSlideAreaWrapper.layoutGroupSettings);

			zoomBar.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			// Flexible width lets the slider fill the wrapper between its 10-unit side paddings.
			zoomBar.layoutElementSettings.flexibleWidth = 1f;
			zoomBar.SetLayoutElement(zoomBar.layoutElementSettings);
		}

	}

	public override void UpdateSprite ()
	{
		base.UpdateSprite ();
	}
	
	public override void SetManager (GUIHierarchyManager _manager)
	{	
		// The manager is stored before the base setup runs, so that setup sees it.
		manager = _manager;
		
		SetManager ();
	}
	
	public override void SetManager ()
	{
		base.SetManager ();
	}
	
	public override void SetupAutoLayout ()
	{
		base.SetupAutoLayout ();
	}
	
	public override void UpdateAutoLayout ()
	{
		// The wrapper is sized before the base layout pass runs.
		UpdateHeight ();
		
		base.UpdateAutoLayout ();
	}
	
	public override void LateUpdateAutoLayout ()
	{
		base.LateUpdateAutoLayout ();
	}
	
	public override void ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout (changeType);
	}	
	
	/// <summary>
	/// These remaining overrides only call the base implementation.
	/// </summary>
	public override void UpdateLayoutOrientation ()
	{
		base.UpdateLayoutOrientation ();
	}
	
	public override void StartContentChange ()
	{
		base.StartContentChange ();
	}
	
	public override void DoContentChange ()
	{
		base.DoContentChange ();
	}
	
	public override void EndContentChange ()
	{
		base.EndContentChange ();
	}
}
