// Stand-in for the game engine's immediate-mode GUI (GUI, GUILayout, GUILayoutOption, GUILayoutUtility, GUIUtility,
// ScaleMode). Nothing is drawn. The controls answer from Event.current, whose mousePosition is, as in the engine, in the
// coordinates of the current groups/areas/scroll views/windows and GUI.matrix: a Button is pressed by a MouseUp inside its rect (the MouseDown
// inside it is used up, as the engine does), a Toggle flips on a MouseUp inside, a slider follows a
// MouseDown/MouseDrag inside, a TextField takes keyboard focus on a MouseDown inside and then takes KeyDown
// characters (the character '\b' deletes), a Toolbar answers the clicked cell, a window moves by a MouseDrag inside
// its DragWindow rect, a scroll view scrolls on a ScrollWheel inside. GUILayout places controls one after
// another from the group's top-left corner (vertical or horizontal), sized by GUIStyle.CalcSize or the
// Width/Height/Min/Max options, a nested group by its content; FlexibleSpace takes no room. That is a plain
// estimate of the engine's layout.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Static state ties the pieces together: groups, areas, scroll views and windows push onto one
    /// origin stack that ToLocal and ToScreen read, GUILayoutUtility keeps its own stack of layout
    /// groups that is rebuilt whenever Event.current changes, and the focused text field is
    /// remembered by its control key. Each control reads Event.current through Hit and marks the
    /// event used when it takes it, so later controls in the same pass skip it.
    /// </summary>
    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

    public class GUI
    {
        public delegate void WindowFunction(int id);

        static GUISkin s_Skin;
        public static GUISkin skin { get => s_Skin ??= new GUISkin { name = "GameSkin" }; set => s_Skin = value; }
        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool changed { get; set; }
        /// <summary>
        /// Only stored in this stub and read by nothing here; in the engine it orders the GUI of
        /// several scripts, with lower depth drawn on top.
        /// </summary>
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        // ---- coordinates: groups, areas and scroll views shift the origin of what is inside them ----
        static readonly Stack<Vector2> s_Origins = new Stack<Vector2>();
        static Vector2 Origin => s_Origins.Count > 0 ? s_Origins.Peek() : Vector2.zero;
        internal static void PushOrigin(Vector2 local) => s_Origins.Push(Origin + local);
        internal static void PopOrigin() { if (s_Origins.Count > 0) s_Origins.Pop(); }
        internal static void ClearOrigins() { s_Origins.Clear(); GUILayoutUtility.s_Groups.Clear(); }
        // A screen point in the coordinates of the GUI matrix and the groups being run, and back (Event.current's mousePosition).
        internal static Vector2 ToLocal(Vector2 p)
        {
            if (matrix != Matrix4x4.identity) p = matrix.inverse.MultiplyPoint3x4(p);
            return p - Origin;
        }
        internal static Vector2 ToScreen(Vector2 p)
        {
            p += Origin;
            return matrix != Matrix4x4.identity ? matrix.MultiplyPoint3x4(p) : p;
        }
        internal static Vector2 LocalMouse() => Event.current.mousePosition;
        internal static bool Is(EventType t) => Event.current != null && Event.current.type == t;
        internal static bool Hit(Rect r, EventType t) => Is(t) && r.Contains(LocalMouse());

        // ---- keyboard focus (TextField) ----
        static string s_NextName, s_Focus, s_FocusName = "";
        static string ControlKey(Rect r) { string n = s_NextName; s_NextName = null; return n ?? ("@" + r); }
        public static void SetNextControlName(string name) { s_NextName = name; }
        public static string GetNameOfFocusedControl() => s_FocusName;
        public static void FocusControl(string name) { s_Focus = name; s_FocusName = name ?? ""; }

        /// <summary>
        /// No hot control is kept here, unlike the engine, which returns true only if the same
        /// button also got the MouseDown. So a press that starts elsewhere and is released inside
        /// this rect still counts as a click, and so does a Toggle flip.
        /// </summary>
        internal static bool DoButton(Rect r)
        {
            if (Hit(r, EventType.MouseDown)) { Event.current.Use(); return false; }
            if (Hit(r, EventType.MouseUp)) { Event.current.Use(); changed = true; return true; }
            return false;
        }
        internal static bool DoToggle(Rect r, bool value) => DoButton(r) ? !value : value;
        internal static float DoSlider(Rect r, float value, float start, float end, bool horizontal, float size = 0f)
        {
            // The thumb follows only while the mouse stays inside the rect. The engine keeps a
            // grabbed slider following the drag outside it until MouseUp. A drag that leaves the
            // rect stops changing the value here.
            if (!Hit(r, EventType.MouseDown) && !Hit(r, EventType.MouseDrag)) return value;
            Vector2 m = LocalMouse();
            float t = horizontal ? (r.width > 0f ? (m.x - r.x) / r.width : 0f) : (r.height > 0f ? (m.y - r.y) / r.height : 0f);
            float v = start + (end - size - start) * Mathf.Clamp01(t);
            Event.current.Use();
            if (v != value) changed = true;
            return v;
        }
        internal static string DoTextField(Rect r, string text, int maxLength)
        {
            string key = ControlKey(r);
            text ??= "";
            if (Hit(r, EventType.MouseDown)) { s_Focus = key; s_FocusName = key.StartsWith("@") ? "" : key; Event.current.Use(); return text; }
            if (s_Focus != key || !Is(EventType.KeyDown)) return text;
            var e = Event.current;
            string result = text;
            if (e.character == '\b') { if (result.Length > 0) result = result.Substring(0, result.Length - 1); }
            else if (e.character != '\0' && !char.IsControl(e.character) && (maxLength < 0 || result.Length < maxLength)) result += e.character;
            else return text;
            e.Use();
            if (result != text) changed = true;
            return result;
        }

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, Texture image) { }
        public static void Label(Rect position, Texture image, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { }
        public static void Box(Rect position, Texture image, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
        public static bool Button(Rect position, string text) => DoButton(position);
        public static bool Button(Rect position, string text, GUIStyle style) => DoButton(position);
        public static bool Button(Rect position, Texture image, GUIStyle style) => DoButton(position);
        public static bool Button(Rect position, GUIContent content) => DoButton(position);
        public static bool Button(Rect position, GUIContent content, GUIStyle style) => DoButton(position);
        public static bool Toggle(Rect position, bool value, string text) => DoToggle(position, value);
        public static int Toolbar(Rect position, int selected, string[] texts)
        {
            if (texts == null || texts.Length == 0 || !DoButton(position)) return selected;
            return Mathf.Clamp((int)((LocalMouse().x - position.x) / (position.width / texts.Length)), 0, texts.Length - 1);
        }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => DoSlider(position, value, leftValue, rightValue, true);
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb) => DoSlider(position, value, leftValue, rightValue, true);
        public static string TextField(Rect position, string text) => DoTextField(position, text, -1);
        public static string TextField(Rect position, string text, int maxLength) => DoTextField(position, text, maxLength);
        public static string TextField(Rect position, string text, GUIStyle style) => DoTextField(position, text, -1);

        public static void BeginGroup(Rect position) => PushOrigin(position.position);
        public static void BeginGroup(Rect position, string text, GUIStyle style) => PushOrigin(position.position);
        public static void EndGroup() => PopOrigin();

        internal static Vector2 Scroll(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            if (Hit(position, EventType.ScrollWheel))
            {
                scrollPosition += Event.current.delta * 20f;
                Event.current.Use();
            }
            scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0f, Mathf.Max(0f, viewRect.xMax - position.width));
            scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0f, Mathf.Max(0f, viewRect.yMax - position.height));
            return scrollPosition;
        }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => BeginScrollView(position, scrollPosition, viewRect, null, null);
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
        {
            scrollPosition = Scroll(position, scrollPosition, viewRect);
            PushOrigin(position.position - scrollPosition);
            return scrollPosition;
        }
        public static void EndScrollView() => PopOrigin();

        // A window runs its function inside a group at its rect; DragWindow moves the window being run.
        static Rect s_Window;
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            Rect outer = s_Window;
            s_Window = clientRect;
            PushOrigin(clientRect.position);
            try { func?.Invoke(id); } finally { PopOrigin(); }
            Rect moved = s_Window;
            s_Window = outer;
            return moved;
        }
        public static void DragWindow(Rect position)
        {
            if (!Hit(position, EventType.MouseDrag)) return;
            s_Window.position += Event.current.delta;
            Event.current.Use();
        }
    }

    public class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            Vector3 p = pivotPoint;
            GUI.matrix = Matrix4x4.Translate(p) * Matrix4x4.Scale(new Vector3(scale.x, scale.y, 1f)) * Matrix4x4.Translate(-p) * GUI.matrix;
        }
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            Vector3 p = pivotPoint;
            GUI.matrix = Matrix4x4.Translate(p) * Matrix4x4.Rotate(Quaternion.Euler(0f, 0f, angle)) * Matrix4x4.Translate(-p) * GUI.matrix;
        }
    }

    public sealed class GUILayoutOption
    {
        internal enum Kind { Width, Height, MinWidth, MaxWidth, MinHeight, ExpandWidth, ExpandHeight }
        internal readonly Kind kind; internal readonly float value;
        internal GUILayoutOption(Kind kind, float value) { this.kind = kind; this.value = value; }
    }

    public class GUILayoutUtility
    {
        // One group of the automatic layout: controls go down (vertical) or right (horizontal) from cursor.
        internal class Group
        {
            public Rect rect; public bool horizontal; public Vector2 cursor; public float extent; public bool origin;
            public float Available => horizontal ? rect.xMax - cursor.x : rect.width;
        }
        internal static readonly Stack<Group> s_Groups = new Stack<Group>();
        static Event s_Pass;
        internal static Rect s_Last;

        // Each new Event.current, and each script's OnGUI (GUI.ClearOrigins), starts a new pass over the whole screen.
        internal static Group Top
        {
            get
            {
                // The engine lays out in two passes. It measures on the Layout event and then
                // hands out those stored rects on the events that follow. Here every event builds
                // its rects on the spot from a fresh screen-sized root group, so a control's rect
                // depends only on the calls made before it in the same pass.
                if (s_Pass != Event.current || s_Groups.Count == 0)
                {
                    s_Pass = Event.current;
                    s_Groups.Clear();
                    s_Groups.Push(new Group { rect = new Rect(0f, 0f, Screen.width, Screen.height) });
                }
                return s_Groups.Peek();
            }
        }
        static float Opt(GUILayoutOption[] o, GUILayoutOption.Kind k, float def)
        {
            if (o != null) foreach (var x in o) if (x != null && x.kind == k) return x.value;
            return def;
        }
        internal static Rect GetRect(Vector2 size, GUIStyle style, GUILayoutOption[] options)
        {
            var g = Top;
            var margin = style?.margin ?? new RectOffset();
            bool stretch = Opt(options, GUILayoutOption.Kind.ExpandWidth, style != null && style.stretchWidth ? 1f : 0f) > 0f;
            float w = Opt(options, GUILayoutOption.Kind.Width, -1f);
            if (w < 0f)
            {
                w = stretch && !g.horizontal ? g.rect.width - margin.horizontal : size.x;
                w = Mathf.Min(Mathf.Max(w, Opt(options, GUILayoutOption.Kind.MinWidth, 0f)), Opt(options, GUILayoutOption.Kind.MaxWidth, float.MaxValue));
            }
            float h = Opt(options, GUILayoutOption.Kind.Height, -1f);
            if (h < 0f)
            {
                h = Opt(options, GUILayoutOption.Kind.ExpandHeight, 0f) > 0f && g.horizontal ? Mathf.Max(size.y, g.rect.height) : size.y;
                h = Mathf.Max(h, Opt(options, GUILayoutOption.Kind.MinHeight, 0f));
            }
            var r = new Rect(g.cursor.x + margin.left, g.cursor.y + margin.top, w, h);
            Advance(g, w + margin.horizontal, h + margin.vertical);
            return s_Last = r;
        }
        internal static void Advance(Group g, float w, float h)
        {
            if (g.horizontal) { g.cursor.x += w; g.extent = Mathf.Max(g.extent, h); }
            else { g.cursor.y += h; g.extent = Mathf.Max(g.extent, w); }
        }
        internal static void Space(float pixels) { var g = Top; if (g.horizontal) g.cursor.x += pixels; else g.cursor.y += pixels; }
        internal static void Begin(bool horizontal, GUIStyle style, GUILayoutOption[] options)
        {
            var parent = Top;
            float w = Opt(options, GUILayoutOption.Kind.Width, parent.horizontal ? parent.Available : parent.rect.width);
            float h = Opt(options, GUILayoutOption.Kind.Height, parent.horizontal ? parent.rect.height : parent.rect.yMax - parent.cursor.y);
            var pad = style?.padding ?? new RectOffset();
            var r = new Rect(parent.cursor.x, parent.cursor.y, w, h);
            s_Groups.Push(new Group { rect = r, horizontal = horizontal, cursor = new Vector2(r.x + pad.left, r.y + pad.top) });
        }
        internal static void End()
        {
            if (s_Groups.Count < 2) return;
            var g = s_Groups.Pop();
            if (g.origin) { GUI.PopOrigin(); return; }   // an area takes no room; a scroll view took its room when it began
            var parent = s_Groups.Peek();
            var used = g.horizontal ? new Vector2(g.cursor.x - g.rect.x, g.extent) : new Vector2(g.extent, g.cursor.y - g.rect.y);
            Advance(parent, used.x, used.y);
            s_Last = new Rect(g.rect.x, g.rect.y, used.x, used.y);
        }
        // BeginArea / scroll views: a vertical group whose inside has its own origin.
        internal static void BeginOrigin(Vector2 originShift, float width, float height)
        {
            _ = Top;
            GUI.PushOrigin(originShift);
            s_Groups.Push(new Group { rect = new Rect(0f, 0f, width, height), origin = true });
        }

        /// <summary>
        /// This stub returns the last placed rect on any event type. The engine gives a dummy rect
        /// while the Layout event runs and the real one only on later events.
        /// </summary>
        public static Rect GetLastRect() => s_Last;
    }

    public class GUILayout
    {
        static Vector2 Size(GUIContent c, GUIStyle s) => (s ?? GUI.skin.label).CalcSize(c);
        static Rect Place(GUIContent c, GUIStyle s, GUILayoutOption[] o) => GUILayoutUtility.GetRect(Size(c, s), s ?? GUI.skin.label, o);

        public static GUILayoutOption Width(float width) => new GUILayoutOption(GUILayoutOption.Kind.Width, width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption(GUILayoutOption.Kind.Height, height);
        public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption(GUILayoutOption.Kind.MinWidth, minWidth);
        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption(GUILayoutOption.Kind.MaxWidth, maxWidth);
        public static GUILayoutOption MinHeight(float minHeight) => new GUILayoutOption(GUILayoutOption.Kind.MinHeight, minHeight);
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption(GUILayoutOption.Kind.ExpandWidth, expand ? 1f : 0f);
        public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption(GUILayoutOption.Kind.ExpandHeight, expand ? 1f : 0f);

        public static void Label(string text, params GUILayoutOption[] options) => Place(new GUIContent(text), GUI.skin.label, options);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => Place(new GUIContent(text), style, options);
        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) => Place(new GUIContent(image), style, options);
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) => Place(new GUIContent(text), style, options);
        public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options) => Place(new GUIContent(image), style, options);
        public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => Place(content, style, options);
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.DoButton(Place(new GUIContent(text), GUI.skin.button, options));
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.DoButton(Place(new GUIContent(text), style, options));
        public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) => GUI.DoButton(Place(new GUIContent(image), style, options));
        public static bool Button(GUIContent content, params GUILayoutOption[] options) => GUI.DoButton(Place(content, GUI.skin.button, options));
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUI.DoButton(Place(content, style, options));
        public static string TextField(string text, params GUILayoutOption[] options) => GUI.DoTextField(Place(new GUIContent(text), GUI.skin.textField, options), text, -1);
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.DoTextField(Place(new GUIContent(text), style, options), text, -1);
        public static string PasswordField(string password, char maskChar, params GUILayoutOption[] options)
            => GUI.DoTextField(Place(new GUIContent(new string(maskChar, password?.Length ?? 0)), GUI.skin.textField, options), password, -1);
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
            => GUI.DoSlider(Place(new GUIContent(), GUI.skin.horizontalSlider, options), value, leftValue, rightValue, true);
        public static float HorizontalSlider(float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options)
            => GUI.DoSlider(Place(new GUIContent(), slider, options), value, leftValue, rightValue, true);
        public static float VerticalScrollbar(float value, float size, float topValue, float bottomValue, GUIStyle style, params GUILayoutOption[] options)
            => GUI.DoSlider(Place(new GUIContent(), style, options), value, topValue, bottomValue, false, size);

        public static void Space(float pixels) => GUILayoutUtility.Space(pixels);
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) => GUILayoutUtility.Begin(true, null, options);
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) => GUILayoutUtility.Begin(true, style, options);
        public static void BeginHorizontal(string text, GUIStyle style, params GUILayoutOption[] options) => GUILayoutUtility.Begin(true, style, options);
        public static void EndHorizontal() => GUILayoutUtility.End();
        public static void BeginVertical(params GUILayoutOption[] options) => GUILayoutUtility.Begin(false, null, options);
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) => GUILayoutUtility.Begin(false, style, options);
        public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options) => GUILayoutUtility.Begin(false, style, options);
        public static void EndVertical() => GUILayoutUtility.End();

        public static void BeginArea(Rect screenRect) => GUILayoutUtility.BeginOrigin(screenRect.position, screenRect.width, screenRect.height);
        public static void BeginArea(Rect screenRect, GUIStyle style) => BeginArea(screenRect);
        public static void BeginArea(Rect screenRect, string text, GUIStyle style) => BeginArea(screenRect);
        public static void EndArea() => GUILayoutUtility.End();

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => BeginScrollView(scrollPosition, null, null, options);
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
        {
            var g = GUILayoutUtility.Top;
            var space = new Vector2(g.horizontal ? g.Available : g.rect.width, g.rect.yMax - g.cursor.y);
            var r = GUILayoutUtility.GetRect(space, GUIStyle.none, options);
            // The view rect reaches float.MaxValue, so the clamp in Scroll gives no real upper
            // limit. Scrolling can go past the laid-out content here. The engine stops at the end
            // of the content.
            scrollPosition = GUI.Scroll(r, scrollPosition, new Rect(0f, 0f, float.MaxValue, float.MaxValue));
            GUILayoutUtility.BeginOrigin(r.position - scrollPosition, r.width, float.MaxValue);
            return scrollPosition;
        }
        public static void EndScrollView() => GUILayoutUtility.End();
    }
}
