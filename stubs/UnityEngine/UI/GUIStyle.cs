// Stand-in for the game engine's IMGUI styling types: GUIStyle, GUIStyleState, GUISkin, GUIContent, RectOffset and
// the text enums. State is kept as set. Text measuring (CalcSize/CalcHeight, and TextMetrics shared with Text and
// TextGenerator) is a plain estimate from the font size and character count: each character is taken as
// 0.55 x fontSize wide (0.6 when bold) and a line as 1.15 x fontSize high; no font file is read.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public enum TextClipping { Overflow = 0, Clip = 1 }
    public enum ImagePosition { ImageLeft = 0, ImageAbove = 1, ImageOnly = 2, TextOnly = 3 }

    // Shared text size estimate (see the file comment).
    internal static class TextMetrics
    {
        /// <summary>
        /// A fontSize of 0 is always measured as this fixed 14, whatever the font. The engine
        /// instead takes the font's own default size, so estimates for styles left at 0 can differ
        /// from the engine's.
        /// </summary>
        public const int DefaultFontSize = 14;
        static readonly Regex Tags = new Regex("<[^<>]*>");
        public static float CharWidth(int fontSize, FontStyle style) => (fontSize > 0 ? fontSize : DefaultFontSize) * (style == FontStyle.Bold || style == FontStyle.BoldAndItalic ? 0.6f : 0.55f);
        public static float LineHeight(int fontSize, float lineSpacing) => (fontSize > 0 ? fontSize : DefaultFontSize) * 1.15f * (lineSpacing > 0f ? lineSpacing : 1f);
        public static string Plain(string text, bool richText) => text == null ? "" : richText && text.IndexOf('<') >= 0 ? Tags.Replace(text, "") : text;
        // Lines after word wrapping at wrapWidth (no wrapping when wrapWidth <= 0 or infinite).
        public static List<string> Lines(string text, float charWidth, float wrapWidth)
        {
            var result = new List<string>();
            foreach (var raw in text.Replace("\r", "").Split('\n'))
            {
                if (wrapWidth <= 0f || float.IsInfinity(wrapWidth) || raw.Length * charWidth <= wrapWidth) { result.Add(raw); continue; }
                int perLine = Math.Max(1, (int)(wrapWidth / charWidth));
                string line = "";
                foreach (var word in raw.Split(' '))
                {
                    string w = word;
                    while (w.Length > perLine) { if (line.Length > 0) { result.Add(line); line = ""; } result.Add(w.Substring(0, perLine)); w = w.Substring(perLine); }
                    string next = line.Length == 0 ? w : line + " " + w;
                    if (next.Length > perLine) { result.Add(line); line = w; } else line = next;
                }
                result.Add(line);
            }
            return result;
        }
        public static Vector2 Size(string text, int fontSize, FontStyle style, float lineSpacing, bool richText, float wrapWidth)
        {
            float cw = CharWidth(fontSize, style);
            var lines = Lines(Plain(text, richText), cw, wrapWidth);
            int longest = 0;
            foreach (var l in lines) longest = Math.Max(longest, l.Length);
            return new Vector2(longest * cw, lines.Count * LineHeight(fontSize, lineSpacing));
        }
    }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
        public override string ToString() => $"RectOffset (l:{left} r:{right} t:{top} b:{bottom})";
    }

    [Serializable]
    public class GUIContent
    {
        public string text = "";
        public Texture image;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
    }

    [Serializable]
    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    [Serializable]
    public class GUIStyle
    {
        public string name = "";
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
        public RectOffset border = new RectOffset(), margin = new RectOffset(), padding = new RectOffset(), overflow = new RectOffset();
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap, richText = true, stretchWidth = true;
        public TextClipping clipping;
        public ImagePosition imagePosition;
        public Vector2 contentOffset;
        public float fixedWidth, fixedHeight;

        /// <summary>
        /// Each read builds a new style here, so changes made to GUIStyle.none are lost and two
        /// reads give different objects. The engine keeps one shared instance. GetStyle's answer
        /// for a missing name is also a fresh object every call.
        /// </summary>
        public static GUIStyle none => new GUIStyle { name = "none" };
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active); focused = Copy(other.focused);
            border = Copy(other.border); margin = Copy(other.margin); padding = Copy(other.padding); overflow = Copy(other.overflow);
            font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
            richText = other.richText; stretchWidth = other.stretchWidth; clipping = other.clipping;
            imagePosition = other.imagePosition; contentOffset = other.contentOffset; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
        }
        static GUIStyleState Copy(GUIStyleState s) => new GUIStyleState { background = s.background, textColor = s.textColor };
        static RectOffset Copy(RectOffset r) => new RectOffset(r.left, r.right, r.top, r.bottom);

        // A style named in code is looked up in the current skin, as the engine does.
        public static implicit operator GUIStyle(string styleName) => GUI.skin.GetStyle(styleName);

        Vector2 ContentSize(GUIContent content, float wrapWidth)
        {
            var s = TextMetrics.Size(content?.text, fontSize, fontStyle, 1f, richText, wordWrap ? wrapWidth : 0f);
            if (content?.image != null && imagePosition != ImagePosition.TextOnly)
            {
                float iw = content.image.width, ih = content.image.height;
                if (imagePosition == ImagePosition.ImageOnly || string.IsNullOrEmpty(content.text)) s = new Vector2(iw, ih);
                else if (imagePosition == ImagePosition.ImageAbove) s = new Vector2(Math.Max(s.x, iw), s.y + ih);
                else s = new Vector2(s.x + iw, Math.Max(s.y, ih));
            }
            return s;
        }
        public Vector2 CalcSize(GUIContent content)
        {
            var s = ContentSize(content, 0f);
            return new Vector2(fixedWidth > 0f ? fixedWidth : s.x + padding.horizontal, fixedHeight > 0f ? fixedHeight : s.y + padding.vertical);
        }
        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0f) return fixedHeight;
            return ContentSize(content, width - padding.horizontal).y + padding.vertical;
        }
        public override string ToString() => $"GUIStyle '{name}'";
    }

    public class GUISkin : ScriptableObject
    {
        public Font font;
        public GUIStyle box = Named("box"), button = Named("button"), toggle = Named("toggle"), label = Named("label"), textField = Named("textfield"),
            textArea = Named("textarea"), window = Named("window"), horizontalSlider = Named("horizontalslider"), horizontalSliderThumb = Named("horizontalsliderthumb"),
            verticalSlider = Named("verticalslider"), verticalSliderThumb = Named("verticalsliderthumb"), horizontalScrollbar = Named("horizontalscrollbar"),
            horizontalScrollbarThumb = Named("horizontalscrollbarthumb"), horizontalScrollbarLeftButton = Named("horizontalscrollbarleftbutton"),
            horizontalScrollbarRightButton = Named("horizontalscrollbarrightbutton"), verticalScrollbar = Named("verticalscrollbar"),
            verticalScrollbarThumb = Named("verticalscrollbarthumb"), verticalScrollbarUpButton = Named("verticalscrollbarupbutton"),
            verticalScrollbarDownButton = Named("verticalscrollbardownbutton"), scrollView = Named("scrollview");
        public GUIStyle[] customStyles = new GUIStyle[0];
        static GUIStyle Named(string n) => new GUIStyle { name = n };

        IEnumerable<GUIStyle> All()
        {
            foreach (var s in new[] { box, button, toggle, label, textField, textArea, window, horizontalSlider, horizontalSliderThumb, verticalSlider,
                verticalSliderThumb, horizontalScrollbar, horizontalScrollbarThumb, horizontalScrollbarLeftButton, horizontalScrollbarRightButton,
                verticalScrollbar, verticalScrollbarThumb, verticalScrollbarUpButton, verticalScrollbarDownButton, scrollView }) yield return s;
            if (customStyles != null) foreach (var s in customStyles) yield return s;
        }
        // Case-insensitive lookup by name; null when the skin has no such style.
        public GUIStyle FindStyle(string styleName)
        {
            foreach (var s in All()) if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
            return null;
        }
        // As the engine: a missing style is reported (here once a name) and GUIStyle.none is answered.
        readonly HashSet<string> m_Reported = new HashSet<string>();
        public GUIStyle GetStyle(string styleName)
        {
            var s = FindStyle(styleName);
            if (s != null) return s;
            if (m_Reported.Add(styleName ?? "")) Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
            return GUIStyle.none;
        }
    }
}
