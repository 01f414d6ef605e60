// Stand-in for the game engine's Input: plain state that the host (or a test) sets: mouse position,
// touches, acceleration, and keys and mouse buttons pressed or released through SetKey /
// SetMouseButton, and the character a key types (Character). "Down" and "Up" last for the frame in
// which the change was set (EngineLoop ends the frame). Buttons and axes follow the engine's default
// input settings: Fire1/2/3 are mouse buttons 0/1/2 or left ctrl/alt/shift; "Mouse X"/"Mouse Y" are
// the mouse movement of the frame times 0.1.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None, Escape, LeftShift, RightShift, LeftControl,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Backspace, Tab, Return, Space, Comma, Minus, Period, Slash,
    }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        static Vector3 lastMousePosition;
        static bool frameSeen;

        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];

        // ---- set by the host ----
        public static void SetKey(string name, bool pressed)
        {
            if (pressed && held.Add(name)) down.Add(name);
            else if (!pressed && held.Remove(name)) up.Add(name);
        }
        public static void SetKey(KeyCode key, bool pressed) => SetKey(Name(key), pressed);
        public static void SetMouseButton(int button, bool pressed) => SetKey("mouse " + button, pressed);

        // The engine's key names: "a", "0", "[0]" (keypad), "escape", "left shift", "space", "." ...
        internal static string Name(KeyCode k)
        {
            var s = k.ToString();
            if (s.StartsWith("Alpha")) return s.Substring(5);
            if (s.StartsWith("Keypad")) return "[" + s.Substring(6) + "]";
            return k switch
            {
                KeyCode.LeftShift => "left shift", KeyCode.RightShift => "right shift", KeyCode.LeftControl => "left ctrl",
                KeyCode.Comma => ",", KeyCode.Minus => "-", KeyCode.Period => ".", KeyCode.Slash => "/",
                _ => s.ToLowerInvariant(),
            };
        }
        // The character that the key types ('\0' for none): a letter (a capital with shift held), a digit (with shift
        // the symbol above it), a sign, a space, '\b' for Backspace, '\t' for Tab and '\n' for Return.
        internal static char Character(KeyCode k)
        {
            bool shift = GetKey(KeyCode.LeftShift) || GetKey(KeyCode.RightShift);
            string name = k == KeyCode.Space ? " " : k == KeyCode.Backspace ? "\b" : k == KeyCode.Tab ? "\t" : k == KeyCode.Return ? "\n" : Name(k).Trim('[', ']');
            if (name.Length != 1) return '\0';
            if (shift && k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) return ")!@#$%^&*("[k - KeyCode.Alpha0];
            return shift ? char.ToUpperInvariant(name[0]) : name[0];
        }

        public static bool GetKey(string name) => held.Contains(name);
        public static bool GetKey(KeyCode key) => held.Contains(Name(key));
        public static bool GetKeyDown(KeyCode key) => down.Contains(Name(key));
        public static bool GetKeyUp(string name) => up.Contains(name);
        public static bool GetKeyUp(KeyCode key) => up.Contains(Name(key));
        public static bool GetMouseButton(int button) => held.Contains("mouse " + button);
        public static bool GetMouseButtonDown(int button) => down.Contains("mouse " + button);
        public static bool GetMouseButtonUp(int button) => up.Contains("mouse " + button);

        static bool Button(HashSet<string> set, string buttonName) => buttonName switch
        {
            "Fire1" => set.Contains("mouse 0") || set.Contains("left ctrl"),
            "Fire2" => set.Contains("mouse 1") || set.Contains("left alt"),
            "Fire3" => set.Contains("mouse 2") || set.Contains("left shift"),
            _ => false,
        };
        public static bool GetButton(string buttonName) => Button(held, buttonName);
        public static bool GetButtonDown(string buttonName) => Button(down, buttonName);
        public static bool GetButtonUp(string buttonName) => Button(up, buttonName);

        public static float GetAxis(string axisName)
        {
            if (!frameSeen) return 0f;
            return axisName switch
            {
                "Mouse X" => (mousePosition.x - lastMousePosition.x) * 0.1f,
                "Mouse Y" => (mousePosition.y - lastMousePosition.y) * 0.1f,
                _ => 0f,
            };
        }
        public static void ResetInputAxes()
        {
            held.Clear(); down.Clear(); up.Clear();
            lastMousePosition = mousePosition;
        }

        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            lastMousePosition = mousePosition;
            frameSeen = true;
        }
    }
}
