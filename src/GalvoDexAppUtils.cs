/*
 * Static helpers for the app: refreshing project favorite and recent state, walking and clearing
 * child objects, estimating the screen's physical size, building query URLs, moving RectTransform
 * pivots, reading Android device and Play Services information, and reporting login and
 * registration traffic to Sentry. physicalSize is shared state and stays 0 until
 * CheckScreenPhysicalSize runs, so that method must run before IsDeviceTablet or
 * GetDividerByScreenSize give meaningful results. The Android helpers call into Java through
 * AndroidJavaClass and fall back to a default value when a call throws.
 */
using System;
using System.Linq;
using UnityEngine;
using Sentry;

[System.Serializable]
public class GalvoDexAppUtils
{
    private static float REFERENCE_PHYSICAL_SIZE = 4.801842f;
    public static float physicalSize;

    public static void CheckFavorites()
    {
        GalvoDexAppProject[] projects = GameObject.FindObjectsOfType<GalvoDexAppProject>();
        foreach (GalvoDexAppProject project in projects)
        {
            project.SetFavorites();
        }
    }

    public static void CheckRecent()
    {
        GalvoDexAppProject[] projects = GameObject.FindObjectsOfType<GalvoDexAppProject>();
        foreach (GalvoDexAppProject project in projects)
        {
            project.SetPlayed();
        }
    }

    public static void DestroyAllChildren(GameObject parent)
    {
        // Destroy is deferred to the end of the frame, so the children are still present until
        // then.
        Transform[] childVideos = GetChildTransforms(parent);
        foreach (Transform videos in childVideos)
        {
            UnityEngine.Object.Destroy(videos.gameObject);
        }
    }

    /// <summary>
    /// Returns direct children only, in sibling order, without deeper descendants.
    /// </summary>
    public static Transform[] GetChildTransforms(GameObject parent)
    {
        Transform[] children = new Transform[0];
        for (int index = 0; index < parent.transform.childCount; ++index)
        {
            children = children.Concat(new Transform[] { parent.transform.GetChild(index) }).ToArray();
        }
        return children;
    }

    public static GameObject[] FindAllObjectOfType(String type)
    {
        Transform[] objs = GetAllTransforms(true);
        GameObject[] videos = new GameObject[0];
        foreach (Transform obj in objs)
        {
            // The component is looked up by type name, and the search covers app.manager's
            // hierarchy including inactive objects. Without app.manager the result is empty.
            if (obj.gameObject.GetComponent(type))
            {
                videos = videos.Concat(new GameObject[] { obj.gameObject }).ToArray();
            }
        }
        return videos;
    }

    public static Transform[] GetAllTransforms(Boolean includeInactive)
    {
        if (app.manager)
        {
            return app.manager.gameObject.GetComponentsInChildren<Transform>(includeInactive);
        }
        return new Transform[0];
    }

    public static Boolean IsDeviceTablet()
    {
        // The estimated diagonal in inches is compared with 7. Before CheckScreenPhysicalSize
        // runs, physicalSize is 0, so only devForceTablet can make this true.
        Boolean isTablet = GetScreenPhysicalSize() >= 7f;
        if (app.views.devForceTablet) isTablet = true;
        return isTablet;
    }

    public static Boolean IsDeviceHasNotch()
    {
        Boolean isNotchDevice = false;
        String[] deviceList = new String[] { "iPhone10,2", "iPhone10,6", "iPhone11", "iPhone12,1", "iPhone12,3", "iPhone12,5", "iPhone13" };
        foreach (String deviceModel in deviceList)
        {
            // Matching is by substring, so a model string such as iPhone11,8 matches the iPhone11
            // entry. The first hit ends the loop.
            if (SystemInfo.deviceModel.Contains(deviceModel))
            {
                isNotchDevice = true;
                break;
            }
            else
            {
                isNotchDevice = false;
            }
        }
        return isNotchDevice;
    }

    public static float GetScreenPhysicalSize()
    {
        return physicalSize;
    }

    public static void CheckScreenPhysicalSize()
    {
        // This is the diagonal in pixels. For a 1080 by 1920 screen it is sqrt(1166400 + 3686400),
        // about 2203.
        float diagPixelCount = Mathf.Sqrt((Screen.width * Screen.width) + (Screen.height * Screen.height));
        try
        {
            AndroidJavaClass clazz = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = clazz.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject metrics = currentActivity.Call<AndroidJavaObject>("getApplicationContext").Call<AndroidJavaObject>("getResources").Call<AndroidJavaObject>("getDisplayMetrics");
            float xdpi = metrics.Get<float>("xdpi");
            float ydpi = metrics.Get<float>("ydpi");
            int densityDpi = metrics.Get<int>("densityDpi");
            float realDiagPixelCount = diagPixelCount / Screen.dpi;
            float realDiagPixelCount2 = diagPixelCount / ((xdpi + ydpi + densityDpi + Screen.dpi) / 4);
            // Averages two estimates: the diagonal divided by Unity's dpi, and the diagonal
            // divided by the mean of the Android xdpi, ydpi and densityDpi and Unity's dpi.
            physicalSize = (realDiagPixelCount + realDiagPixelCount2) / 2;
        }

        catch (Exception) {
            // Reached when any Java call throws. A dpi of 1 or less is replaced by 160, so the
            // 2203-pixel diagonal gives about 13.8.
            physicalSize = (diagPixelCount) / (Screen.dpi > 1 ? Screen.dpi : 160);
        }
    }
    /// <summary>
    /// A ? is added only when absent, and every parameter is then prefixed with &amp;. A base of
    /// /list with key id and value 7 becomes /list?&amp;id=7. Only values are escaped; keys are
    /// appended as given.
    /// </summary>
    public static String EscapeURL(String baseURL, ParameterObject[] _params)
    {
        String url = baseURL;
        if (!baseURL.Contains("?"))
        {
            url += "?";
        }
        for (int count = 0; count < _params.Length; count++)
        {
            url = url + "&" + _params[count].key + "=" + WWW.EscapeURL(_params[count].value);
        }
        return url;
    }

    public static float GetDividerByScreenSize()
    {
        float divider; 
        // This is the ratio of the fixed reference size to the measured size, so larger screens
        // give a smaller divider. While physicalSize is 0, float division yields infinity.
        divider = REFERENCE_PHYSICAL_SIZE/physicalSize;
        return divider;
    }

    public static void SetPivot(RectTransform target, Vector2 pivot)
    {
        if (!target)
        {
            return;
        }
        // Moves the pivot without moving the rect on screen. The pivot change times the rect size
        // gives a local shift, which is turned into world space and added to position. For a 100
        // by 50 rect going from (0.5,0.5) to (0,0), the local shift is (-50,-25).
        Vector2 pivotOffset = pivot - target.pivot;
        pivotOffset.Scale(target.rect.size);
        Vector3 newPosition = target.position + target.TransformVector(pivotOffset);
        target.pivot = pivot;
        target.position = newPosition;
    }

    public static Vector2 GetUIElementSize(GameObject element)
    {
        RectTransform rectTarget = element.GetComponent<RectTransform>();
        Vector2 pivot = rectTarget.pivot;
        // The pivot is set to (0,0) while sizeDelta is read, then the original pivot and the
        // matching position are restored.
        GalvoDexAppUtils.SetPivot(rectTarget, new Vector2(0.0f, 0.0f));
        Vector2 ret = new Vector2(rectTarget.sizeDelta.x, rectTarget.sizeDelta.y);
        GalvoDexAppUtils.SetPivot(rectTarget, pivot);
        return ret;
    }

    public static int IsPlayServicesAvailable()
    {
        //0 SUCCESS
        //1 MISSING
        //2 UPDATE_REQUIRED
        //3 DISABLED
        //9 INVALID
        //18 UPDATING
        //19 SERVICE_VERSION_UPDATE_REQUIRED / SERVICE_UPDATING / SERVICE_MISSING_PERMISSION
        int playServiceStatus = 999999;
        // If the Java call throws, the 999999 start value is returned, which lies outside the
        // status codes listed above.
        try
        {
            AndroidJavaObject GooglePlayServicesUtil = new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability").CallStatic<AndroidJavaObject>("getInstance");
            AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            playServiceStatus = GooglePlayServicesUtil.Call<int>("isGooglePlayServicesAvailable", currentActivity);
            UnityEngine.Debug.Log("Is Play Services are Available?" + playServiceStatus);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Nem tudjuk lekérni a PlayService állapotát\n" + e);
        }
        return playServiceStatus;
    }
    
    public static string GetDeviceSerialNumber()
    {
        string serialnumber = "";

        try
        {
            // Any exception leaves the empty string as the result.
            serialnumber = new AndroidJavaObject("android.os.Build").CallStatic<string>("getSerial");
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Nem tudjuk lekérni az eszköz SN-jét, hiányzik a permission(?)\n" + e);
        }
        return serialnumber;
    }

    public static string GetDeviceManufacturer()
    {
        string manufacturerName = "";
        try
        {
            manufacturerName = new AndroidJavaClass("android.os.Build").GetStatic<string>("MANUFACTURER").ToString();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Nem tudjuk lekérni a DeviceManufacturer-t\n" + e);
        }
        return manufacturerName;
    }

    public static string GetDeviceModel()
    {
        string deviceModel= "";
        try
        {
            deviceModel = new AndroidJavaClass("android.os.Build").GetStatic<string>("MODEL").ToString();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Nem tudjuk lekérni a DeviceModel-t\n" + e);
        }
        return deviceModel;
    }

    public static void SendSentryMessage(string url, string requestHeader, string response)
    {
        // Tag, level and username are derived from the URL and response. The message then bundles
        // the tag, request URI, header and response text into one event.
        SentryEvent sevent = new SentryEvent("");

        //Tag
        sevent.tags.status = SetSentryTag(url);

        //Level
        sevent.level = SetSentryLevel(url, response);

        //User
        sevent.user.username = SetSentryUsername();

        sevent.message = "(" + sevent.tags.status + ")" + "\n" + "REQUEST URI: " + url + "\n" + "REQUEST HEADER: " + "\n" + requestHeader + "\n" + "RESPONSE: " + "\n" + response;
        SentrySdk.CaptureEvent(sevent);
    }

    /// <summary>
    /// The register check runs last, so a URL containing both paths is tagged RegisterInfo. Any
    /// other URL stays unknown.
    /// </summary>
    public static string SetSentryTag(string url)
    {
        string tag = "unknown";
        if (url.Contains("/Mobile/api/auth"))
        {
            tag = "LoginInfo";
        }

        if (url.Contains("/Mobile/api/register"))
        {
            tag = "RegisterInfo";
        }

        return tag;
    }

    /// <summary>
    /// Later checks override earlier ones. An auth URL whose response contains both error and
    /// base_server ends as warning, and a register URL is error whenever the response contains
    /// false. All matches are case-sensitive substrings.
    /// </summary>
    public static string SetSentryLevel(string url, string message)
    {
        string level = "info";

        if (message.Contains("login_failed") || message.Contains("error"))
        {
            if (url.Contains("/Mobile/api/auth"))
            {
                level = "error";
            }
        }

        if (message.Contains("base_server") && url.Contains("/Mobile/api/auth"))
        {
            level = "warning";
        }

        if (message.Contains("false") && url.Contains("/Mobile/api/register"))
        {
            level = "error";
        }
        return level;
    }

    public static string SetSentryUsername()
    {
        string username;
        // Uses the profile email when one is set, otherwise GUEST. app.manager is dereferenced, so
        // it must exist.
        if (app.manager.galvodexProfileInfo != null && !kUtils.StringEmpty(app.manager.galvodexProfileInfo.email))
        {
            username = app.manager.galvodexProfileInfo.email;
        }
        else
        {
            username = "GUEST";
        }
        return username;
    }
}
