/*
 * Decides whether the device is a tablet from its estimated screen diagonal in inches and scales
 * marked UI rects to match. TabletMain measures the diagonal in its static constructor, before its
 * first use. TabletScaleFix multiplies a rect's size by the ratio of a reference diagonal to that
 * measurement and keeps the rect's position. After a language change, RescaleTextsOnLanguageChange
 * passes each scaled object to app.texts so its texts are fitted again.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public static class TabletMain
{
    /// <summary>
    /// Diagonal, in inches, at which the divider is 1; larger screens give a divider below 1.
    /// </summary>
    private static readonly float REFERENCE_PHYSICAL_SIZE = 4.801842f;

    private static float physicalSize;

    /// <summary>
    /// Set when a developer forces tablet mode; the device then counts as a tablet whatever its size.
    /// </summary>
    public static bool Test;
    /// <summary>
    /// The views' tablet mode setting, copied here when the views wake.
    /// </summary>
    public static bool TabletModeEnabled;

    static TabletMain()
    {
        CheckScreenPhysicalSize();
    }

    public static bool IsDeviceTablet()
    {
        // A diagonal of 7 inches or more counts as a tablet.
        return Test || GetScreenPhysicalSize() >= 7;
    }

    public static float GetScreenPhysicalSize()
    {
        return physicalSize;
    }

    public static void CheckScreenPhysicalSize()
    {
        // Pixel diagonal; for example, 1080×1920 gives about 2203 pixels.
        var diagonalPixels = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);

        // If any Java call throws, the catch estimates the size from Screen.dpi alone.
        try
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
            AndroidJavaObject resources = context.Call<AndroidJavaObject>("getResources");
            AndroidJavaObject displayMetrics = resources.Call<AndroidJavaObject>("getDisplayMetrics");

            float dpiX = displayMetrics.Get<float>("xdpi");
            float dpiY = displayMetrics.Get<float>("ydpi");
            int densityDpi = displayMetrics.Get<int>("densityDpi");

            float screenPhysicalSizeWithXDPI = diagonalPixels / Screen.dpi;
            // Averages four density readings into one dpi, then takes the mean of that estimate
            // and the Screen.dpi one; 2203 px at 440 dpi gives about 5.0 inches when all readings
            // agree.
            float screenPhysicalSizeWithYDPI = diagonalPixels / ((dpiX + dpiY + densityDpi + Screen.dpi) / 4);

            physicalSize = (screenPhysicalSizeWithXDPI + screenPhysicalSizeWithYDPI) / 2.0f;
        }
        catch (Exception)
        {
            // Falls back to 160 dpi when Screen.dpi is 1 or less; 2203 px at 160 dpi gives about
            // 13.8 inches.
            physicalSize = diagonalPixels / (Screen.dpi > 1 ? Screen.dpi : 160);
        }
    }
    public static float GetDividerByScreenSize()
    {
        // Example: a 9.6-inch screen gives 4.801842 / 9.6 ≈ 0.5, halving the scaled rects.
        return (REFERENCE_PHYSICAL_SIZE / physicalSize);
    }
    /// <summary>
    /// On tablets, the texts under each rect that TabletScaleFix scaled are fitted again after a
    /// language change, since the new texts may not fit the smaller rect.
    /// </summary>
    public static void RescaleTextsOnLanguageChange()
    {
        if (!IsDeviceTablet())
            return;

        // Only active TabletScaleFix objects are found; the divider stays the same for every
        // object unless CheckScreenPhysicalSize runs again.
        foreach (TabletScaleFix fix in GameObject.FindObjectsOfType<TabletScaleFix>())
        {
            if (fix.scale)
            {
                ProccesTextParameterObject obj = new ProccesTextParameterObject();
                obj.obj = fix.gameObject;
                obj.divider = GetDividerByScreenSize();
                app.texts.ProcessTextsAfterScaling(obj);
            }
        }
    }
}
/// <summary>
/// Shrinks or grows this rect by the tablet divider once, at Start, only on tablets and only when
/// scale is set.
/// </summary>
public class TabletScaleFix : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public bool scale = true;
    
    public void Start()
    {
        if (scale)
        {
            if (TabletMain.IsDeviceTablet())
            {
                var divider = TabletMain.GetDividerByScreenSize();
                RectTransform rTransform = gameObject.GetComponent<RectTransform>();

                Vector3 originalPositon = rTransform.localPosition;
                // The position is saved before the anchor preset is applied and written back after
                // resizing, so the rect stays where it was.
                Prototype.Scripts.HelixUI.Utility.RectTransforms.Static.RectTransformAnchorPresets.ApplyAnchorPreset(rTransform, TextAnchor.MiddleCenter, false, false);

                // Example: a 400×100 rect with divider 0.5 becomes 200×50.
                rTransform.sizeDelta = new Vector2(rTransform.sizeDelta.x * divider, rTransform.sizeDelta.y * divider);

                rTransform.localPosition = originalPositon;
            }
        }
    }
}
