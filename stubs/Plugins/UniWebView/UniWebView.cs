// Stand-in for the web view plug-in UniWebView: a component that keeps what is set on it (the page
// asked for, request headers, user agent, frame, flags). No browser is embedded here, so no page
// loads and the page, key, message, orientation and close events stay silent.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    static bool allowAutoPlay;
    static readonly Dictionary<string, string> cookies = new Dictionary<string, string>();

    readonly Dictionary<string, string> headerFields = new Dictionary<string, string>();
    string url;
    string userAgent;
    bool showSpinnerWhileLoading = true;
    bool immersiveModeEnabled = true;
    bool backButtonEnabled = true;

    public event Action<UniWebView, string> OnPageStarted;
    public event Action<UniWebView, int, string> OnPageFinished;
    public event Action<UniWebView, int> OnKeyCodeReceived;
    public event Action<UniWebView, UniWebViewMessage> OnMessageReceived;
    public event Action<UniWebView, ScreenOrientation> OnOrientationChanged;
    public event Func<UniWebView, bool> OnShouldClose;

    public Rect Frame { get; set; }

    public static void SetAllowAutoPlay(bool flag) => allowAutoPlay = flag;

    public static void ClearCookies() => cookies.Clear();

    public void SetShowSpinnerWhileLoading(bool flag) => showSpinnerWhileLoading = flag;

    public void SetImmersiveModeEnabled(bool enabled) => immersiveModeEnabled = enabled;

    public void SetUserAgent(string agent) => userAgent = agent;

    public void SetHeaderField(string key, string value)
    {
        if (value == null) headerFields.Remove(key);
        else headerFields[key] = value;
    }

    public void SetBackButtonEnabled(bool enabled) => backButtonEnabled = enabled;

    public void Load(string url) => this.url = url;
}
