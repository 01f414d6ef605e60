// Stand-in for the game engine's legacy screen-space GUI components: GUIElement, GUITexture, GUIText, GUILayer.
// They keep their state and draw nothing. Screen rectangles use the engine's arithmetic: the object's position
// is in viewport units (0..1), a GUITexture's localScale in screen fractions plus its pixelInset, a GUIText's size
// is the text estimate of TextMetrics (see GUIStyle.cs) moved by pixelOffset, anchored at the upper left. HitTest answers from those rects;
// GUILayer.HitTest picks the hit element nearest the viewer (highest z).
namespace UnityEngine
{
    public class GUIElement : Behaviour
    {
        public virtual Rect GetScreenRect() => new Rect(0f, 0f, 0f, 0f);
        public bool HitTest(Vector3 screenPosition) => isActiveAndEnabled && GetScreenRect().Contains(new Vector2(screenPosition.x, screenPosition.y));
    }

    public sealed class GUITexture : GUIElement
    {
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Texture texture { get; set; }
        public Rect pixelInset { get; set; }
        public RectOffset border { get; set; } = new RectOffset();
        public override Rect GetScreenRect()
        {
            float w = Screen.width, h = Screen.height;
            Vector3 p = transform.position, s = transform.localScale;
            Rect inset = pixelInset;
            return new Rect(p.x * w - s.x * w * 0.5f + inset.x, p.y * h - s.y * h * 0.5f + inset.y, s.x * w + inset.width, s.y * h + inset.height);
        }
    }

    public sealed class GUIText : GUIElement
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAlignment alignment { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public Vector2 pixelOffset { get; set; }
        Material m_Material;
        // with none set, the text renders with its font's material, which the engine answers
        public Material material { get => m_Material ??= new Material((Shader)null) { name = "Font Material" }; set => m_Material = value; }
        public override Rect GetScreenRect()
        {
            Vector2 size = TextMetrics.Size(text, fontSize, fontStyle, lineSpacing, true, 0f);
            Vector3 p = transform.position;
            float x = p.x * Screen.width + pixelOffset.x, y = p.y * Screen.height + pixelOffset.y;
            return new Rect(x, y - size.y, size.x, size.y);   // anchored at its upper left corner
        }
    }

    public sealed class GUILayer : Behaviour
    {
        public GUIElement HitTest(Vector3 screenPosition)
        {
            GUIElement best = null;
            foreach (var e in Object.FindObjectsOfType<GUIElement>())
                if (e.HitTest(screenPosition) && (best == null || e.transform.position.z > best.transform.position.z)) best = e;
            return best;
        }
    }
}
