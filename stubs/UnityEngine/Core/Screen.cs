// Stand-in for the game engine's Screen and SystemInfo: plain settable state with no display behind
// it (the host or a test sets the size, dpi and orientation; SetResolution sets the size). The device
// facts of SystemInfo come from the machine it runs on; graphicsShaderLevel, which has no GPU to ask,
// is settable and starts at 50.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 96f;
        static ScreenOrientation current = ScreenOrientation.LandscapeLeft;
        // Setting AutoRotation lets the device turn the screen: the orientation read stays the one the screen has.
        public static ScreenOrientation orientation { get => current; set { if (value != ScreenOrientation.AutoRotation) current = value; } }
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class SystemInfo
    {
        static string Read(string file, string prefix = null)
        {
            try
            {
                if (!File.Exists(file)) return null;
                var lines = File.ReadAllLines(file);
                return prefix == null ? lines.FirstOrDefault()?.Trim() : lines.FirstOrDefault(l => l.StartsWith(prefix))?.Split(':', 2)[1].Trim();
            }
            catch (IOException) { return null; }
            catch (UnauthorizedAccessException) { return null; }
        }
        public static string deviceName { get; set; } = Environment.MachineName;
        public static string deviceModel { get; set; } = Read("/sys/class/dmi/id/product_name") ?? RuntimeInformation.OSDescription;
        public static string processorType { get; set; } = Read("/proc/cpuinfo", "model name") ?? RuntimeInformation.ProcessArchitecture.ToString();
        public static int graphicsShaderLevel { get; set; } = 50;
    }
}
