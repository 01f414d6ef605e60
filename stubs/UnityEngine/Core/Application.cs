// Stand-in for the game engine's Application: paths from environment variables
// (PLAYER_DATA_PATH, PLAYER_PERSISTENT_DATA_PATH, PLAYER_STREAMING_ASSETS_PATH), the platform as
// settable state (by default the desktop player of the OS it runs on), the log event that Debug
// raises, and Quit, which EngineLoop.QuitRequested reports to the host. There is no browser or web
// page around the player: OpenURL, ExternalCall and ExternalEval are written to the console.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        // A handler that throws (e.g. one left by a destroyed object) breaks neither the code that logged nor
        // the other handlers, as in the engine.
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived == null) return;
            foreach (LogCallback handler in logMessageReceived.GetInvocationList())
            {
                try { handler(condition, stackTrace, type); }
                catch (Exception) { }
            }
        }

        static string PathFrom(string variable, string fallback) =>
            Path.GetFullPath(Environment.GetEnvironmentVariable(variable) is string v && v.Length > 0 ? v : fallback);
        public static string dataPath => PathFrom("PLAYER_DATA_PATH", "PlayerData");
        public static string persistentDataPath => PathFrom("PLAYER_PERSISTENT_DATA_PATH", Path.Combine("PlayerData", "persistent"));
        public static string streamingAssetsPath => PathFrom("PLAYER_STREAMING_ASSETS_PATH", Path.Combine("PlayerData", "StreamingAssets"));

        public static RuntimePlatform platform { get; set; } =
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
        public static bool isPlaying => true;
        public static string unityVersion => typeof(Application).Assembly.GetName().Version.ToString();
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string absoluteURL => "";
        // The language of the user's culture, by its English name.
        public static SystemLanguage systemLanguage
        {
            get
            {
                var c = CultureInfo.CurrentUICulture;
                if (c.TwoLetterISOLanguageName == "hu") return SystemLanguage.Hugarian;
                if (c.Name == "zh-CN" || c.Name == "zh-Hans") return SystemLanguage.ChineseSimplified;
                if (c.Name == "zh-TW" || c.Name == "zh-Hant") return SystemLanguage.ChineseTraditional;
                var n = c.IsNeutralCulture || c.Parent == null ? c.EnglishName : c.Parent.EnglishName;
                return Enum.TryParse(n.Split('(')[0].Replace(" ", ""), out SystemLanguage l) ? l : SystemLanguage.Unknown;
            }
        }

        public static void OpenURL(string url) => Console.Error.WriteLine("[OpenURL] " + url);
        public static void ExternalCall(string functionName, params object[] args) =>
            Console.Error.WriteLine("[ExternalCall] " + functionName + "(" + string.Join(", ", args) + ")");
        public static void ExternalEval(string script) => Console.Error.WriteLine("[ExternalEval] " + script);
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
        public static void Quit() => EngineLoop.Quit();
    }
}
