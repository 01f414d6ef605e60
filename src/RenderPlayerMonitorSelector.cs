/*
 * Screen and monitor helper. It holds projector and display text plus a big-screen flag, and
 * resets Unity's stored fullscreen preference when the app loses focus or quits. The small point
 * and rectangle types use sequential layout, so their fields keep declaration order in memory for
 * native interop.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

[Serializable]
[StructLayout(LayoutKind.Sequential)]
public class CursorPoint
{
    public int X = 0;
    public int Y = 0;

    public CursorPoint(int x, int y)
    {
        X = x;
        Y = y;
    }

    /// <summary>
    /// Only the exact point (0, 0) counts as empty.
    /// </summary>
    public virtual bool IsEmpty()
    {
        return (this.X == 0) && (this.Y == 0);
    }
}

[Serializable]
public struct Point
{
    public int x;
    public int y;

    public Point(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

[Serializable]
[StructLayout(LayoutKind.Sequential)]
public class RectNativeClass
{
    public int Left = 0;
    public int Top = 0;
    public int Right = 0;
    public int Bottom = 0;
}

[Serializable]
[StructLayout(LayoutKind.Sequential)]
public class MonitorInfo
{
    /// <summary>
    /// Field order follows the native layout: size, monitor rectangle, work-area rectangle, flags.
    /// </summary>
    public uint cbSize = 0;
    public RectNativeClass rcMonitor = new RectNativeClass();
    public RectNativeClass rcWork = new RectNativeClass();
    public uint dwFlags = 0;
}

[Serializable]
public class RenderPlayerMonitorSelector : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
    private string projectorCheckText = "";
    private string diplayInfo = "";
    private bool isMonitorFound = false;
    private bool bigScreen;

    public virtual void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
        {
            ResetScreenManager();
        }
    }

    public virtual void OnApplicationQuit()
    {
        ResetScreenManager();
    }

    public virtual void SendDisplayInfoToAnalytics(string _text)
    {
        diplayInfo = _text;
    }

    public virtual void SetProjectorCheckText(string _text)
    {
        this.projectorCheckText = _text;
    }

    public virtual string GetProjectorCheckText()
    {
        return projectorCheckText;
    }

    /// <summary>
    /// Within this class the flag is only ever set to true. Nothing here turns it back to false.
    /// </summary>
    public virtual void FoundBigScreen(){
        bigScreen = true;
    }

    public virtual bool HasBigScreen(){
        return bigScreen;
    }

    public virtual void OnReady()
    {
    }

    /// <summary>
    /// Writes 0 to the fullscreen-mode preference key.
    /// </summary>
    public virtual void ResetScreenManager()
    {
        PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
    }
}
