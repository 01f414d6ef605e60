using System;
using UnityEngine;

/// @class kPlatform
/// \brief Manages the client's platform features.

[AddComponentMenu("Teltatix Assets NG/Service/System/Platform"), System.Serializable]
public class kPlatform : kAsset
{
    public WebPlayerSettingsStruct webPlayer = new WebPlayerSettingsStruct();
    public WindowsExecutableSettingsStruct windowsExecutable = new WindowsExecutableSettingsStruct();
    public AndroidSettingsStruct android = new AndroidSettingsStruct();
    public IPhoneSettingsStruct iPhone = new IPhoneSettingsStruct();

    /// <summary>
    /// Gets if the platform is destkop.
    /// </summary>
    /// <returns><c>true</c> if this is a desktop platform; otherwise, <c>false</c>.</returns>
    public static bool IsDesktopPlatform()
    {
        // WebGL counts as desktop and also as web. macOS players are not counted as desktop, but
        // OSXEditor counts as an editor.
        bool _result = (Application.platform == RuntimePlatform.WindowsPlayer) || (Application.platform == RuntimePlatform.WindowsEditor);

        if (Application.platform == RuntimePlatform.WebGLPlayer)
            _result = true;

        return _result;
    }

    /// <summary>
    /// Gets if the platform is mobile.
    /// </summary>
    /// <returns><c>true</c> if this is a mobile platform; otherwise, <c>false</c>.</returns>
    public static bool IsMobilePlatform()
    {
        return (Application.platform == RuntimePlatform.Android) || (Application.platform == RuntimePlatform.IPhonePlayer);
    }

    /// <summary>
    /// Gets if the platform is web.
    /// </summary>
    /// <returns><c>true</c> if this is a web platform; otherwise, <c>false</c>.</returns>
    public static bool IsWebPlatform()
    {
        bool _result = false;

        if (Application.platform == RuntimePlatform.WebGLPlayer)
            _result = true;

        return _result;
    }

    /// <summary>
    /// Gets if the platform is editor.
    /// </summary>
    /// <returns><c>true</c> if this is a editor platform; otherwise, <c>false</c>.</returns>
    public static bool IsEditor()
    {
        return (Application.platform == RuntimePlatform.WindowsEditor) || (Application.platform == RuntimePlatform.OSXEditor);
    }

    public virtual void PreSetupPlatforms()
    {
        // The screen never dims while the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // This replaces the lowFPS value Awake took from androidSettings.
        k.performance.lowFPS = 15f;
    }

    public virtual void PostSetupPlatforms()
    {
        // Both settings structs have textClickDistance, but only the Android one is read here,
        // whatever the platform.
        k.textManager.clickDistance = android.textClickDistance;
    }
}

[System.Serializable]
public class WebPlayerSettingsStruct
{
}

[System.Serializable]
public class WindowsExecutableSettingsStruct
{
}

[System.Serializable]
public class AndroidSettingsStruct
{
    public float joystickScale = 1;
    public float textClickDistance = 10;
}

[System.Serializable]
public class IPhoneSettingsStruct
{
    public float joystickScale = 1;
    public float textClickDistance = 10;
}
