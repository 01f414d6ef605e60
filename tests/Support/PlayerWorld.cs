using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests. The engine stand-in keeps one world per process, so tests run one at a time, and each
/// starts and ends with no objects in the world, no log handlers, no quit requested and the game time at 0. The
/// player's folders are one fresh temporary copy of the host's PlayerData for the whole run.
/// </summary>
public abstract class PlayerWorld : IDisposable
{
    protected static readonly string DataPath;

    static PlayerWorld()
    {
        DataPath = CreateDataPath();
    }

    protected PlayerWorld()
    {
        Clear();
    }

    public virtual void Dispose()
    {
        Clear();
    }

    static string CreateDataPath()
    {
        string path = Path.Combine(Path.GetTempPath(), "player-tests-" + Guid.NewGuid().ToString("N"));
        string source = Path.Combine(AppContext.BaseDirectory, "PlayerData");
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(path, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        Environment.SetEnvironmentVariable("PLAYER_DATA_PATH", path);
        Environment.SetEnvironmentVariable("PLAYER_RESOURCES_PATH", Path.Combine(path, "Resources"));
        Environment.SetEnvironmentVariable("PLAYER_STREAMING_ASSETS_PATH", Path.Combine(path, "StreamingAssets"));
        Environment.SetEnvironmentVariable("PLAYER_PERSISTENT_DATA_PATH", Path.Combine(path, "persistent"));
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => { try { Directory.Delete(path, true); } catch (IOException) { } };
        return path;
    }

    protected static void Clear()
    {
        foreach (GameObject go in Resources.FindObjectsOfTypeAll<GameObject>())
        {
            if (go && go.transform.parent == null)
            {
                UnityEngine.Object.DestroyImmediate(go);
            }
        }
        typeof(EngineLoop).GetProperty("QuitRequested").GetSetMethod(true).Invoke(null, new object[] { false });
        // The log handlers that earlier tests' objects (and the tests) added go with them.
        typeof(Application).GetField("logMessageReceived", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        // The game clock and the physics steps' clock start at 0, as in a run of its own: which frames get a
        // FixedUpdate does not depend on how many frames earlier tests ran.
        typeof(Time).GetProperty("time").GetSetMethod(true).Invoke(null, new object[] { 0f });
        typeof(EngineLoop).GetField("fixedClock", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0f);
    }

    /// <summary>
    /// A user's left click at the screen point: the mouse moves there, then the button is pressed for three frames
    /// and released, and two frames follow.
    /// </summary>
    protected static void ClickAt(Vector3 screenPoint)
    {
        Input.mousePosition = screenPoint;
        Frames(1);
        Input.SetMouseButton(0, true);
        Frames(3);
        Input.SetMouseButton(0, false);
        Frames(2);
    }

    /// <summary>A user's left click in the middle of a UI element's rect (on a screen canvas its world corners are pixels).</summary>
    protected static void ClickAt(RectTransform rect)
    {
        var corners = new Vector3[4];
        rect.GetWorldCorners(corners);
        ClickAt((corners[0] + corners[2]) / 2f);
    }

    /// <summary>A user's typing: each key is pressed for a frame and released in the next.</summary>
    protected static void Type(params KeyCode[] keys)
    {
        foreach (KeyCode key in keys)
        {
            Input.SetKey(key, true);
            Frames(1);
            Input.SetKey(key, false);
            Frames(1);
        }
    }

    /// <summary>The exceptions logged from now on, each its message and stack.</summary>
    protected static System.Collections.Generic.List<string> LoggedExceptions()
    {
        var exceptions = new System.Collections.Generic.List<string>();
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text + stack); };
        return exceptions;
    }

    /// <summary>Runs n frames of 1/60 s.</summary>
    protected static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            EngineLoop.RunFrame(1f / 60f);
        }
    }

    /// <summary>Runs frames (giving background downloads real time) until the condition holds; false if it never does.</summary>
    public static bool FramesUntil(Func<bool> condition, int maxFrames = 600)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (condition())
            {
                return true;
            }
            EngineLoop.RunFrame(1f / 60f);
            System.Threading.Thread.Sleep(1);
        }
        return condition();
    }
}
