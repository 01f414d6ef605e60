/*
 * Tracks the screen for the UI layer: it works out the usable rectangle left over after the page
 * panel and the tool and control bars, picks a render resolution from the performance level, and
 * raises resize and orientation events. Update runs each frame, refreshing the shared static rect
 * and calling SetResolution when the orientation changes while unlocked. Awake must run first,
 * because it records the start window size, orientation and rect offset that SetResolution and
 * OnSkinChanged build on. Screenshots are captured by coroutine at end of frame and can be shrunk
 * with ScaleTexture, which averages neighbouring samples and, for screenshots, starts from a
 * smaller mip level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/System/Screen")]
public class kScreen : kAsset
{
  #region Hidden Variables
  /// <summary>
  /// Last reported virtual and physical sizes; UpdateVirtualScreenRect compares against them so
  /// each resize event fires once per change.
  /// </summary>
  int lastVirtualScreenWidth;
  int lastVirtualScreenHeight;
  int lastPhysicalScreenWidth;
  int lastPhysicalScreenHeight;
  Texture2D screenshotTexture;
  bool scaleInProgress;
  bool screenOrientationLocked;

  /// <summary>
  /// Margins added to the computed rect; OnSkinChanged rescales them from originalScreenRectOffset.
  /// </summary>
  VirtualScreenRect screenRectOffset = new VirtualScreenRect(0, 4, -4, 0);
  VirtualScreenRect originalScreenRectOffset = new VirtualScreenRect();      

  float physicalSize;

  AsyncThumbnailScaleData[] asyncThumbnailScaleData = new AsyncThumbnailScaleData[] { };

  int lastWindowWidth;
  int lastWindowHeight;
  ScreenOrientation lastOrientation;
  #endregion

  #region Original Values
  ScreenOrientation originalScreenOrientation = ScreenOrientation.AutoRotation;

  int originalWindowWidth;
  int originalWindowHeight;

  /// <summary>
  /// resolutionDivisor is set in SetResolution and is 1 unless a reduced resolution was chosen
  /// there.
  /// </summary>
  float currentResolutionMultiplier = 1f;
  float resolutionDivisor = 1f;
  #endregion

  #region Screen Change
  #region Awake()
  /// <summary>
  /// Must run before any other call, since the original size and orientation stored here are the
  /// base that SetResolution and ResetResolution derive from.
  /// </summary>
  public virtual void Awake ()
  {
    // Get initial resolution:
    originalWindowWidth = Screen.width;
    originalWindowHeight = Screen.height;

    // Set last window size.
    lastWindowWidth = Screen.width;
    lastWindowHeight = Screen.height;

    // Store original RectOffset.
    originalScreenRectOffset = screenRectOffset;

    // Initialise orientation values.
    originalScreenOrientation = Screen.orientation;
    lastOrientation = Screen.orientation;

    // Starts with autorotation enabled and the lock flag clear, so Update reports orientation
    // changes from the start.
    StartCoroutine(UnlockScreenOrientation());

    CheckScreenPhysicalSize();
  }
  #endregion
  #region GetOriginalWindowSize()
  public virtual Vector2 GetOriginalWindowSize ()
  {
    return new Vector2(originalWindowWidth, originalWindowHeight);
  }
  #endregion
  #region WaitForScreenResolutionChange()
  /// <summary>
  /// Yields every frame until either dimension differs from its value at the call, so it never
  /// finishes if the resolution never changes.
  /// </summary>
  public virtual IEnumerator WaitForScreenResolutionChange ()
  {
    int origWidth = Screen.width;
    int origHeight = Screen.height;

    while (Screen.width == origWidth && Screen.height == origHeight)
      yield return null;
  }
  #endregion
  #region IsResolutionDivisorChanged()
  public virtual bool IsResolutionDivisorChanged ()
  {
    return resolutionDivisor > 1f ? true : false;
  }
  #endregion
  #region SetResolution()
  public virtual void SetResolution ()
  {
    StartCoroutine(SetResolution(false));
  }
  #endregion
  #region ResetResolution()
  /// <summary>
  /// Restores the original size in the current orientation: the shorter side goes to the height
  /// when the screen is landscape. For example, an original 1080x1920 while in landscape gives
  /// SetResolution(1920, 1080). Does nothing when the divisor reported by k.screen is 1 or less.
  /// </summary>
  public virtual IEnumerator ResetResolution ()
  {
    int width = Mathf.Min(originalWindowWidth, originalWindowHeight);
    int height = Mathf.Max(originalWindowWidth, originalWindowHeight);

    if (k.screen.IsResolutionDivisorChanged())
    {
      if (Screen.width > Screen.height)
        Screen.SetResolution(height, width, true);
      else
        Screen.SetResolution(width, height, true);

      yield return new WaitForEndOfFrame();
    }
  }
  #endregion
  #region SetResolution()
  /// <summary>
  /// Chooses a resolution from the original window size, the current orientation and the
  /// performance level. Only High, Medium and Low call Screen.SetResolution; other levels, Auto
  /// among them, only update resolutionDivisor. Passing true keeps the divisor at 1.
  /// </summary>
  public virtual IEnumerator SetResolution (bool _reset)
  {
    float lastWidth = Screen.width;
    float lastHeight = Screen.height;

    // Sanity Check Resolution!
    float width = originalWindowWidth;
    float height = originalWindowHeight;

    // When the orientation class (portrait or landscape) differs from the one at Awake, width and
    // height are swapped in place by add and subtract, so 1080x1920 becomes 1920x1080.
    if (((originalScreenOrientation == ScreenOrientation.LandscapeLeft || originalScreenOrientation == ScreenOrientation.LandscapeRight) && (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown))
    || ((originalScreenOrientation == ScreenOrientation.Portrait || originalScreenOrientation == ScreenOrientation.PortraitUpsideDown) && (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight)))
    {
      // Fix resolution swaping.
      width += height;
      height = width - height;
      width -= height;
    }

    resolutionDivisor = 1f;

    if (!_reset)
    {
      // Auto and Medium halve each side at 4,000,000 pixels or more; Auto then divides by a
      // further 1.5 if the halved area is still 2,000,000 or more. For 2560x1600 (4,096,000) the
      // divisor becomes 2, and 1280x800 is below the second limit, so it stays 2. Low never
      // changes the divisor here.
      if (k.performance.GetLevel() == PerformanceLevel.Auto || k.performance.GetLevel() == PerformanceLevel.Medium)
      {
        if ((width * height) >= 4000000f)
          resolutionDivisor = resolutionDivisor * 2f;
      }

      if (k.performance.GetLevel() == PerformanceLevel.Auto)
      {
        if (((width / resolutionDivisor) * (height / resolutionDivisor)) >= 2000000f)
          resolutionDivisor = resolutionDivisor * 1.5f;
      }
    }

    switch (k.performance.GetLevel())
    {
      case PerformanceLevel.High:
        Screen.SetResolution(Mathf.FloorToInt(width), Mathf.FloorToInt(height), true);
        break;

      case PerformanceLevel.Medium:
        Screen.SetResolution(Mathf.RoundToInt(width / resolutionDivisor), Mathf.RoundToInt(height / resolutionDivisor), true);
        break;

      case PerformanceLevel.Low:
        Screen.SetResolution(Mathf.RoundToInt(width / resolutionDivisor), Mathf.RoundToInt(height / resolutionDivisor), true);
        break;
    }

    // Waits for the end of the frame and five more frames so the new resolution is in effect
    // before it is compared with the old one.
    yield return new WaitForEndOfFrame();
    yield return StartCoroutine(kUtils.WaitFrames(5));

    // TextMesh sizes need to be recalculated.
    if (resetSkinSize)
    {
      if (lastWidth != Screen.width || lastHeight != Screen.height)
        k.skinManager.SetOptimalSkinSize();
    }

    resetSkinSize = true;
  }
  bool resetSkinSize = true;
  #endregion
  #endregion

  #region Events
  #region Update()
  /// <summary>
  /// Order matters: the rect is refreshed first, so an orientation event raised below sees the
  /// current frame's rect.
  /// </summary>
  public virtual void Update ()
  {
    // Update local screen rect.
    UpdateVirtualScreenRect();

    // While the orientation is locked, changes are neither reported nor stored, so unlocking in a
    // new orientation reports one change from the last stored value.
    if (!screenOrientationLocked && Screen.orientation != lastOrientation)
    {
      k.events.DoScreenOrientationChanged(lastOrientation, Screen.orientation);
      lastOrientation = Screen.orientation;

      resetSkinSize = false;
      SetResolution();
    }

    UpdateAsyncThumbnailScale();
  }
  #endregion
  #region SetVirtualScreenRect()
  /// <summary>
  /// These values only reach rect when the service is not using OnGUI; otherwise
  /// UpdateVirtualScreenRect overwrites them every frame.
  /// </summary>
  public virtual void SetVirtualScreenRect (RectOffset rectOffset)
  {
    left = rectOffset.left;
    right = rectOffset.right;
    top = rectOffset.top;
    bottom = rectOffset.bottom;
  }
  #endregion
  #region UpdateVirtualScreenRect()
  public virtual void UpdateVirtualScreenRect ()
  {
    isRTL = k.data.IsRightToLeft();

    currentPage = k.pageManager.GetCurrentPage();
    currentPageWidth = currentPage != null && currentPage.enabled ? currentPage.GetVisibleWidth() : 0f;

    toolBarHeight = kService.toolBar.enabled ? kService.toolBar.GetVisibleHeight() : 0;
    controlBarHeight = kService.controlBar.enabled ? kService.controlBar.GetVisibleHeight() : 0;

    // The page panel sits on the left in right-to-left layouts and on the right otherwise, and
    // each edge is clamped to the screen. With Screen.width 1920, a page width of 400 and a right
    // offset of 4, right becomes 1524 when not right-to-left.
    if (k.service.UsingOnGUI())
    {
      left = Mathf.FloorToInt(Mathf.Clamp(isRTL ? currentPageWidth + screenRectOffset.left : 0, 0, Screen.width));
      right = Mathf.FloorToInt(Mathf.Clamp(isRTL ? Screen.width : Screen.width - currentPageWidth + screenRectOffset.right, 0, Screen.width));
      top = Mathf.FloorToInt(Mathf.Clamp(toolBarHeight + screenRectOffset.top, 0, Screen.height));
      bottom = Mathf.FloorToInt(Mathf.Clamp(Screen.height - controlBarHeight + screenRectOffset.bottom, 0, Screen.height));
    }

    rect.left = left;
    rect.right = right;
    rect.top = top;
    rect.bottom = bottom;
    // Abs keeps the size non-negative if offsets push an edge past the opposite one.
    rect.width = Mathf.Abs(right - left);
    rect.height = Mathf.Abs(bottom - top);

    // Check Rect Changed.
    if (kGlobals.sceneStarted)
    {
      // A virtual size change is reported first; if the physical size changed in the same frame it
      // is reported on a later frame, since only the virtual size is recorded here.
      if (lastVirtualScreenWidth != rect.width || lastVirtualScreenHeight != rect.height)
      {
        k.events.DoScreenResize(rect, Screen.width, Screen.height, false);

        lastVirtualScreenWidth = rect.width;
        lastVirtualScreenHeight = rect.height;
      }
      else if (lastPhysicalScreenWidth != Screen.width || lastPhysicalScreenHeight != Screen.height)
      {
        k.events.DoScreenResize(rect, Screen.width, Screen.height, true);

        lastPhysicalScreenWidth = Screen.width;
        lastPhysicalScreenHeight = Screen.height;
      }
    }
    else
    {
      // Before the scene starts, sizes are only recorded, so the first event fires only on a later
      // change.
      lastVirtualScreenWidth = rect.width;
      lastVirtualScreenHeight = rect.height;

      lastPhysicalScreenWidth = Screen.width;
      lastPhysicalScreenHeight = Screen.height;
    }
  }
  #endregion
  #endregion

  #region Screen Screenshot
  #region TakeScreenshot()
  /// <summary>
  /// The capture runs in a coroutine after the end of the frame, so the event is raised once the
  /// new texture is assigned.
  /// </summary>
  public virtual void TakeScreenshot (int width, int height)
  {
    // Clear and generate screenshot.
    ClearScreenshotTexture();
    // The texture is cleared before the capture starts, so GetScreenshotTexture returns null until
    // the new one is ready.
    StartCoroutine(CreateScreenshotAndNotify(width, height));
  }

  private IEnumerator CreateScreenshotAndNotify (int width, int height)
  {
    yield return StartCoroutine(CreateScreenshotTexture(width, height));

    k.events.DoScreenshot(screenshotTexture);
  }
  #endregion
  #region TakeScreenshot()
  public virtual void TakeScreenshot ()
  {
    TakeScreenshot(0, 0);
  }
  #endregion
  #region CreateScreenshotTexture()
  /// <summary>
  /// Waiting for the end of the frame lets ReadPixels copy the fully rendered frame. The result is
  /// stored in screenshotTexture, scaled when both width and height are positive.
  /// </summary>
  public virtual IEnumerator CreateScreenshotTexture (int width, int height)
  {
      // Wait for end of frame, obviously :).
      yield return new WaitForEndOfFrame();
      
      // Create new texture with screen size:
      screenshotTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, true);
      
      // Read screen content into the texture object:
      screenshotTexture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0, true);
      
      // Generate a fully opaque texture so it's not see-through.
      for (int x = 0; x < Screen.width; x++)
      {
        // Forces every pixel's alpha to 1 so the screenshot is opaque wherever it is drawn.
        for (int y = 0; y < Screen.height; y++)
        {
          Color pixel = screenshotTexture.GetPixel(x, y);
          pixel.a = 1f;
          screenshotTexture.SetPixel(x, y, pixel);
        }
      }
  
      // Apply pixels.
      screenshotTexture.Apply(true);
      
      if (width > 0 && height > 0)
      {
        screenshotTexture = ScaleTexture(screenshotTexture, width, height);
      }
  }
  #endregion
  #region GetScreenshotTexture()
  public virtual Texture2D GetScreenshotTexture ()
  {
      return screenshotTexture;
  }
  #endregion
  #region ClearScreenshotTexture()
  public virtual void ClearScreenshotTexture ()
  {
    screenshotTexture = null;
  }
  #endregion
  #endregion

  #region Screen Orientation
  #region LockScreenOrientation()
  /// <summary>
  /// Forces landscape when the screen is not already landscape and turns off every autorotation
  /// direction; the flag stops Update reporting orientation changes.
  /// </summary>
  public virtual IEnumerator LockScreenOrientation ()
  {
    yield return new WaitForEndOfFrame();
    
    screenOrientationLocked = true;

    if (Screen.orientation != ScreenOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeRight)
      Screen.orientation = ScreenOrientation.LandscapeLeft;

    Screen.autorotateToPortrait = false;
    Screen.autorotateToPortraitUpsideDown = false;

    Screen.autorotateToLandscapeLeft = false;
    Screen.autorotateToLandscapeRight = false;
  }
  #endregion
  #region UnlockScreenOrientation()
  /// <summary>
  /// Reverses LockScreenOrientation, re-enabling all four autorotation directions and returning to
  /// AutoRotation.
  /// </summary>
  public virtual IEnumerator UnlockScreenOrientation ()
  {
    yield return new WaitForEndOfFrame();
    
    screenOrientationLocked = false;

    Screen.autorotateToPortrait = true;
    Screen.autorotateToPortraitUpsideDown = true;

    Screen.autorotateToLandscapeLeft = true;
    Screen.autorotateToLandscapeRight = true;

    Screen.orientation = ScreenOrientation.AutoRotation;
  }
  #endregion
  #endregion

  #region Physical screen size
  public virtual bool IsDeviceTablet ()
  {
    // Compares the diagonal from CheckScreenPhysicalSize with a fixed minimum, so it reflects the
    // last time that check ran.
    return GetScreenPhysicalSize() >= kConstants.TABLET_MINIMUM_PHYSICAL_SCREEN_SIZE ? true : false;
  }

  public virtual float GetScreenPhysicalSize ()
  {
    return physicalSize;
  }

  #region CheckScreenPhysicalSize()
  public virtual void CheckScreenPhysicalSize ()
  {
    // Diagonal in pixels from the current resolution; dividing by dots per inch gives inches. A
    // 1920x1080 screen has a diagonal of about 2203 pixels, so at 441 dpi the size is about 5.0.
    float diagInPixel = Mathf.Sqrt(Screen.currentResolution.width * Screen.currentResolution.width + Screen.currentResolution.height * Screen.currentResolution.height);

    try
    {
      // Reads Android DisplayMetrics through JNI and averages the horizontal and vertical dpi.
      AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
      AndroidJavaObject resources = activity.Call<AndroidJavaObject>("getApplicationContext").Call<AndroidJavaObject>("getResources");
      AndroidJavaObject metrics = resources.Call<AndroidJavaObject>("getDisplayMetrics");

      float x_dpi = metrics.Get<float>("xdpi");
      float y_dpi = metrics.Get<float>("ydpi");

      int density = metrics.Get<int>("densityDpi");

      float dpi = (x_dpi + y_dpi) * 0.5f;

      float physSize = diagInPixel / dpi;

      physicalSize = physSize;
    }
    catch (Exception)
    {
      // Any exception in the Android path lands here; Screen.dpi is used when above 1, otherwise
      // 160.
      physicalSize = diagInPixel / (Screen.dpi > 1f ? Screen.dpi : 160);
    }
  }
  #endregion
  #endregion

  #region Screen Fullscreen
  #region SwitchToFullScreen()
  public virtual void SwitchToFullScreen (bool _state)
  {
  }
  #endregion
  #endregion

  #region Texture Scaling
  public virtual Texture2D ScaleTexture (Texture2D source, int targetWidth, int targetHeight)
  {
    return ScaleTexture(source, targetWidth, targetHeight, true);
  }

  #region UpdateAsyncThumbnailScale()
  public virtual void UpdateAsyncThumbnailScale ()
  {
  }
  #endregion
  #region AsyncScaleThumbnail()
  /// <summary>
  /// Appends a request by building a new array each call; existing entries keep their order.
  /// </summary>
  public virtual void AsyncScaleThumbnail (ControlButtonStruct controlButtonStruct, int targetWidth, int targetHeight)
  {
    // Add new entry.
    asyncThumbnailScaleData = asyncThumbnailScaleData
                              .Concat
                              (
                                new AsyncThumbnailScaleData[]
                                {
                                  new AsyncThumbnailScaleData(controlButtonStruct, targetWidth, targetHeight)
                                }
                              )
                              .ToArray();
  }
  #endregion

  #region ScaleTexture()
  /// <summary>
  /// Returns the source itself when it is already the target size, and null when the source is
  /// missing or a target dimension is not positive.
  /// </summary>
  public virtual Texture2D ScaleTexture (Texture2D source, int targetWidth, int targetHeight, bool isScreenshot)
  {
    // Early internal check.
    if (source != null && targetWidth > 0 && targetHeight > 0 && source.width == targetWidth && source.height == targetHeight)
      return source;

    // Define texture.
    Texture2D scaled = null;
    
    if (source != null && targetWidth > 0 && targetHeight > 0)
    {
      scaled = new Texture2D(targetWidth, targetHeight, source.format, true);
      
      // GetPixels is faster than GetPixelBilinear and SetPixels is faster than SetPixel.
      // Create a buffer of new pixels to write to later, SetPixels instead of SetPixel
      Color[] newPixels = scaled.GetPixels(0);
      
      // Unit scale for the current texture-to-screen size difference.
      float incX = (1.0f / targetWidth) * 1.0f;
      float incY = (1.0f / targetHeight) * 1.0f;
      
      // Unit scale for a pixel in the current texture.
      float widthOffset = (1.0f / source.width) * 1.0f;
      float heightOffset = (1.0f / source.height) * 1.0f;
      
      // The range of surrounding pixels to average.
      Color32[] mipMap = null;
      
      // When enlarging in either direction the sample offsets are zero, so all nine samples are
      // the same point and the result is plain bilinear sampling.
      if ((targetWidth >= source.width) || (targetHeight >= source.height))
      {
        widthOffset = 0f;
        heightOffset = 0f;
      }
      else if (targetWidth < source.width / 8f && targetHeight < source.height / 8f)
      {
        // For screenshots, the texture is replaced by the mip level matching the 8x, 4x or 2x
        // reduction so fewer source pixels are skipped between samples; other textures are
        // rewritten with their own level 0 data.
        if (isScreenshot)
        {
          mipMap = source.GetPixels32(3);
          source.Resize(Mathf.FloorToInt(source.width / 8f), Mathf.FloorToInt(source.height / 8f), source.format, true);
        }
        else
        {
          mipMap = source.GetPixels32(0);
        }

        source.SetPixels32(mipMap);
      }
      else if (targetWidth < source.width / 4f && targetHeight < source.height / 4f)
      {
        if (isScreenshot)
        {
          mipMap = source.GetPixels32(2);
          source.Resize(Mathf.FloorToInt(source.width / 4f), Mathf.FloorToInt(source.height / 4f), source.format, true);
        }
        else
        {
          mipMap = source.GetPixels32(0);
        }

        source.SetPixels32(mipMap);
      }
      else if (targetWidth < source.width / 2f && targetHeight < source.height / 2f)
      {
        if (isScreenshot)
        {
          mipMap = source.GetPixels32(1);
          source.Resize(Mathf.FloorToInt(source.width / 2f), Mathf.FloorToInt(source.height / 2f), source.format, true);
        }
        else
        {
          mipMap = source.GetPixels32(0);
        }

        source.SetPixels32(mipMap);
      }

      // Each index maps to x = newY % targetWidth and row = newY / targetWidth; with targetWidth
      // 100, index 250 samples at u 0.5 and v 0.02.
      for (int newY = 0; newY < newPixels.Length; newY++)
      {
        // Surrounding/averaged pixels.
        Color ul = source.GetPixelBilinear((incX * (newY % targetWidth)) - widthOffset, (incY * Mathf.Floor(newY / targetWidth)) - heightOffset);
        Color um = source.GetPixelBilinear((incX * (newY % targetWidth)) - 0, (incY * Mathf.Floor(newY / targetWidth)) - heightOffset);
        Color ur = source.GetPixelBilinear((incX * (newY % targetWidth)) + widthOffset, (incY * Mathf.Floor(newY / targetWidth)) - heightOffset);
        Color ml = source.GetPixelBilinear((incX * (newY % targetWidth)) - widthOffset, (incY * Mathf.Floor(newY / targetWidth)) + 0);
        Color mm = source.GetPixelBilinear((incX * (newY % targetWidth)) + 0, (incY * Mathf.Floor(newY / targetWidth)) + 0);
        Color mr = source.GetPixelBilinear((incX * (newY % targetWidth)) + widthOffset, (incY * Mathf.Floor(newY / targetWidth)) + 0);
        Color ll = source.GetPixelBilinear((incX * (newY % targetWidth)) - widthOffset, (incY * Mathf.Floor(newY / targetWidth)) + heightOffset);
        Color lm = source.GetPixelBilinear((incX * (newY % targetWidth)) + 0, (incY * Mathf.Floor(newY / targetWidth)) + heightOffset);
        Color lr = source.GetPixelBilinear((incX * (newY % targetWidth)) + widthOffset, (incY * Mathf.Floor(newY / targetWidth)) + heightOffset);
        
        // The four edge neighbours are counted twice, the centre and corners once, giving 1 + 8 +
        // 4 = 13 weights, hence the divide by 13.
        float r = (ul.r + um.r + ur.r + ml.r + mm.r + mr.r + ll.r + lm.r + lr.r + um.r + ml.r + mr.r + lm.r) / 13f;
        float g = (ul.g + um.g + ur.g + ml.g + mm.g + mr.g + ll.g + lm.g + lr.g + um.g + ml.g + mr.g + lm.g) / 13f;
        float b = (ul.b + um.b + ur.b + ml.b + mm.b + mr.b + ll.b + lm.b + lr.b + um.b + ml.b + mr.b + lm.b) / 13f;
        float a = (ul.a + um.a + ur.a + ml.a + mm.a + mr.a + ll.a + lm.a + lr.a + um.a + ml.a + mr.a + lm.a) / 13f;

        // Average color
        newPixels[newY] = new Color(r, g, b, a);
      }
      
      scaled.SetPixels(newPixels,0);
      scaled.Apply();
    }
    
    return scaled;
  }
  #endregion
  #endregion

  #region Monitor Check
  #region HasBigScreen()
  /// <summary>
  /// Returns false when the render player has no monitor selector; the projector text then keeps
  /// its previous value for the version note.
  /// </summary>
  public virtual bool HasBigScreen ()
  {
    string physInfo = "";
    bool bigScreen = false;

    RenderPlayerMonitorSelector monitorSelector = RenderPlayer.renderPlayer.GetComponent<RenderPlayerMonitorSelector>();

    if (monitorSelector != null)
    {
      projectorCheckText = monitorSelector.GetProjectorCheckText();
      bigScreen = bigScreen || monitorSelector.HasBigScreen();
    }

    k.testMode.AddVersionNote(this, "Physical screen size(s)", physInfo + " | " + projectorCheckText);

    return bigScreen;
  }
  #endregion
  #endregion

  #region Hooks
  #region OnSkinChanged()
  /// <summary>
  /// Scales the offsets from the values stored in Awake rather than the current ones, so repeated
  /// skin changes do not compound; an original offset of 4 with skin size 1.5 becomes 6.
  /// </summary>
  public virtual void OnSkinChanged ()
  {
    // Change offset.
    screenRectOffset = new VirtualScreenRect(Mathf.FloorToInt(originalScreenRectOffset.left * kGlobals.skinSize), Mathf.FloorToInt(originalScreenRectOffset.right * kGlobals.skinSize),
                                             Mathf.FloorToInt(originalScreenRectOffset.top * kGlobals.skinSize), Mathf.FloorToInt(originalScreenRectOffset.bottom * kGlobals.skinSize));
  }
  #endregion

  #region OnExecuteRelated()
  public virtual void OnExecuteRelated (object[] _params)
  {
    SwitchToFullScreen(false);
  }
  #endregion
  #region OnExecuteMenu3D()
  public virtual void OnExecuteMenu3D ()
  {
    SwitchToFullScreen(false);
  }
  #endregion
  #endregion

  #region Properties
  string projectorCheckText = "";

  bool isRTL;
  kPage currentPage;
  float currentPageWidth;
  float toolBarHeight;
  float controlBarHeight;

  /// <summary>
  /// Static, so every instance writes to and readers share one rect; it is refreshed each frame by
  /// UpdateVirtualScreenRect.
  /// </summary>
  public static VirtualScreenRect rect = new VirtualScreenRect();
  int left;
  int right;
  int top;
  int bottom;
  #endregion
}
