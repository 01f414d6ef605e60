// Stand-in for the game engine's text types: Font, HorizontalWrapMode, VerticalWrapMode, TextGenerator,
// TextGenerationSettings and UnityEngine.UI.Text. Nothing is rendered and no font file is read: the text metrics
// (Text.preferredWidth/Height, TextGenerator.GetPreferredWidth/Height) are a plain estimate from the font size and
// the character count (TextMetrics in GUIStyle.cs: 0.55 x fontSize a character, 1.15 x fontSize x lineSpacing a
// line, word wrapping at the available width when wrapping is on, rich-text tags not counted).
namespace UnityEngine
{
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public class Font : Object
    {
        public Material material { get; set; }
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public FontStyle fontStyle;
        public TextAnchor textAnchor;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
        public bool generateOutOfBounds;
    }

    public sealed class TextGenerator
    {
        Vector2 m_Size;
        static Vector2 Measure(string str, TextGenerationSettings s)
            => TextMetrics.Size(str, s.fontSize, s.fontStyle, s.lineSpacing, s.richText, s.horizontalOverflow == HorizontalWrapMode.Wrap ? s.generationExtents.x : 0f);
        public bool Populate(string str, TextGenerationSettings settings) { m_Size = Measure(str, settings); return true; }
        public float GetPreferredWidth(string str, TextGenerationSettings settings) => TextMetrics.Size(str, settings.fontSize, settings.fontStyle, settings.lineSpacing, settings.richText, 0f).x;
        public float GetPreferredHeight(string str, TextGenerationSettings settings) => Measure(str, settings).y;
    }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = TextMetrics.DefaultFontSize;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }

        // Layout values as the engine's Text reports them: no minimum, no flexible size, preferred size from the
        // text (the width unwrapped, the height wrapped at the current rect width when wrapping is on).
        public virtual float minWidth => 0f;
        public virtual float minHeight => 0f;
        public virtual float flexibleWidth => -1f;
        public virtual float flexibleHeight => -1f;
        public virtual float preferredWidth => TextMetrics.Size(text, fontSize, fontStyle, lineSpacing, supportRichText, 0f).x;
        public virtual float preferredHeight
        {
            get
            {
                var rt = rectTransform;
                float wrap = horizontalOverflow == HorizontalWrapMode.Wrap && rt != null ? rt.rect.width : 0f;
                return TextMetrics.Size(text, fontSize, fontStyle, lineSpacing, supportRichText, wrap).y;
            }
        }
    }
}
