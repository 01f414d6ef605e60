// Stand-in for the game engine's UI auto layout: LayoutElement, LayoutGroup, HorizontalLayoutGroup,
// VerticalLayoutGroup, GridLayoutGroup, ContentSizeFitter, AspectRatioFitter, plus Mask (which the raycaster clips by,
// Canvas.cs) and Shadow (state only, nothing drawn). The layout pass does the engine's arithmetic: per axis, the min/preferred/flexible sizes are
// gathered bottom-up (a Text's preferred size from its text estimate, an Image's from its sprite's texture, a
// LayoutElement's own values overriding), then sizes and positions are set top-down (fitters on their own rect,
// groups on their children, distributing the space between min, preferred and flexible sizes and placing by
// childAlignment; children are anchored at the top-left, as the engine does). The pass runs once a frame (from the
// LateUpdate of the first layout component that gets one) and on Canvas.ForceUpdateCanvases.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
        public float flexibleWidth { get; set; } = -1f;
        public float flexibleHeight { get; set; } = -1f;
        void LateUpdate() => LayoutPass.OncePerFrame();
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
        void LateUpdate() => LayoutPass.OncePerFrame();

        // The group's preferred size from its children, as the engine's layout reports it.
        public float preferredWidth => LayoutPass.Measure(transform as RectTransform, 0).y;
        public float preferredHeight => LayoutPass.Measure(transform as RectTransform, 1).y;

        internal float PadStart(int axis) => axis == 0 ? padding.left : padding.top;
        internal float PadTotal(int axis) => axis == 0 ? padding.horizontal : padding.vertical;
        // Where a block of the given size (without padding) starts inside this rect along an axis.
        internal float StartOffset(RectTransform rt, int axis, float requiredWithoutPadding)
        {
            float surplus = rt.rect.size[axis] - (requiredWithoutPadding + PadTotal(axis));
            float align = axis == 0 ? ((int)childAlignment % 3) * 0.5f : ((int)childAlignment / 3) * 0.5f;
            return PadStart(axis) + surplus * align;
        }
        internal abstract Vector3 Calc(List<RectTransform> children, int axis);   // (min, preferred, flexible)
        internal abstract void Set(RectTransform rt, List<RectTransform> children, int axis);
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        /// <summary>
        /// Children are always sized along both axes, as with the engine's childControlWidth and
        /// childControlHeight turned on. Those switches do not exist in this stub.
        /// </summary>
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        internal abstract int MainAxis { get; }

        Vector3 Child(RectTransform c, int axis)
        {
            var v = LayoutPass.Sizes(c, axis);
            if (axis == 0 ? childForceExpandWidth : childForceExpandHeight) v.z = Mathf.Max(v.z, 1f);
            return v;
        }
        internal override Vector3 Calc(List<RectTransform> children, int axis)
        {
            float pad = PadTotal(axis), min = 0f, pref = 0f, flex = 0f;
            bool along = axis == MainAxis;
            foreach (var c in children)
            {
                var v = Child(c, axis);
                if (along) { min += v.x; pref += Mathf.Max(v.x, v.y); flex += v.z; }
                else { min = Mathf.Max(min, v.x); pref = Mathf.Max(pref, Mathf.Max(v.x, v.y)); flex = Mathf.Max(flex, v.z); }
            }
            if (along && children.Count > 0) { min += spacing * (children.Count - 1); pref += spacing * (children.Count - 1); }
            return new Vector3(min + pad, pref + pad, flex);
        }
        internal override void Set(RectTransform rt, List<RectTransform> children, int axis)
        {
            float size = rt.rect.size[axis];
            if (axis != MainAxis)
            {
                float inner = size - PadTotal(axis);
                foreach (var c in children)
                {
                    var v = Child(c, axis);
                    float required = Mathf.Clamp(inner, v.x, v.z > 0f ? size : Mathf.Max(v.x, v.y));
                    LayoutPass.Place(c, axis, StartOffset(rt, axis, required), required);
                }
                return;
            }
            var total = Calc(children, axis);
            float pos = PadStart(axis);
            if (total.z == 0f && total.y < size) pos = StartOffset(rt, axis, total.y - PadTotal(axis));
            float lerp = 0f, perFlex = 0f;
            if (total.x != total.y) lerp = Mathf.Clamp01((size - total.x) / (total.y - total.x));
            if (size > total.y && total.z > 0f) perFlex = (size - total.y) / total.z;
            if (size >= total.y) lerp = 1f;
            foreach (var c in children)
            {
                var v = Child(c, axis);
                float s = Mathf.Lerp(v.x, Mathf.Max(v.x, v.y), lerp) + v.z * perFlex;
                LayoutPass.Place(c, axis, pos, s);
                pos += s + spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { internal override int MainAxis => 0; }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { internal override int MainAxis => 1; }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        internal Vector2 spacing;   // not set by the project: no gap between cells
        public Constraint constraint { get; set; }
        int m_Count = 2;
        public int constraintCount { get => m_Count; set => m_Count = Mathf.Max(1, value); }

        int Columns(RectTransform rt, int n)
        {
            if (constraint == Constraint.FixedColumnCount) return m_Count;
            if (constraint == Constraint.FixedRowCount) return Mathf.Max(1, Mathf.CeilToInt(n / (float)m_Count));
            float width = rt.rect.width - padding.horizontal;
            return Mathf.Max(1, Mathf.FloorToInt((width + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
        }
        internal override Vector3 Calc(List<RectTransform> children, int axis)
        {
            int n = children.Count;
            var rt = transform as RectTransform;
            if (axis == 0)
            {
                int minCols = constraint == Constraint.Flexible ? 1 : Columns(rt, n), prefCols = constraint == Constraint.Flexible ? Mathf.CeilToInt(Mathf.Sqrt(n)) : minCols;
                return new Vector3(padding.horizontal + minCols * cellSize.x + Mathf.Max(0, minCols - 1) * spacing.x,
                                   padding.horizontal + prefCols * cellSize.x + Mathf.Max(0, prefCols - 1) * spacing.x, 0f);
            }
            int rows = Mathf.CeilToInt(n / (float)Columns(rt, n));
            float h = padding.vertical + rows * cellSize.y + Mathf.Max(0, rows - 1) * spacing.y;
            return new Vector3(h, h, 0f);
        }
        internal override void Set(RectTransform rt, List<RectTransform> children, int axis)
        {
            // Cells always fill row by row from the upper left corner. The engine's startCorner
            // and startAxis settings are absent, so only their default arrangement is imitated.
            int n = children.Count, cols = Mathf.Min(Columns(rt, n), Mathf.Max(1, n)), rows = Mathf.CeilToInt(n / (float)cols);
            float x0 = StartOffset(rt, 0, cols * cellSize.x + (cols - 1) * spacing.x), y0 = StartOffset(rt, 1, rows * cellSize.y + (rows - 1) * spacing.y);
            for (int i = 0; i < n; i++)
            {
                if (axis == 0) LayoutPass.Place(children[i], 0, x0 + (i % cols) * (cellSize.x + spacing.x), cellSize.x);
                else LayoutPass.Place(children[i], 1, y0 + (i / cols) * (cellSize.y + spacing.y), cellSize.y);
            }
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
        void LateUpdate() => LayoutPass.OncePerFrame();
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None = 0, WidthControlsHeight = 1, HeightControlsWidth = 2, FitInParent = 3, EnvelopeParent = 4 }
        public AspectMode aspectMode { get; set; }
        public float aspectRatio { get; set; } = 1f;
        void LateUpdate() => LayoutPass.OncePerFrame();
    }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }

    public class Shadow : UIBehaviour
    {
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
    }

    internal static class LayoutPass
    {
        static int s_Frame = -1;
        static readonly Dictionary<RectTransform, Vector3>[] s_Sizes = { new Dictionary<RectTransform, Vector3>(), new Dictionary<RectTransform, Vector3>() };

        internal static void OncePerFrame()
        {
            if (Time.frameCount == s_Frame) return;
            s_Frame = Time.frameCount;
            RunAll();
        }
        internal static void RunAll()
        {
            foreach (var canvas in Object.FindObjectsOfType<Canvas>())
            {
                var rt = canvas.transform as RectTransform;
                if (rt == null || (rt.parent != null && rt.parent.GetComponentInParent<Canvas>() != null)) continue;
                for (int axis = 0; axis < 2; axis++) { s_Sizes[axis].Clear(); Calc(rt, axis); Set(rt, axis); }
                s_Parts.Clear();
            }
        }
        // The enabled layout-related components of one object, looked up once a pass.
        sealed class Parts { public LayoutGroup group; public LayoutElement element; public Text text; public Image image; public ContentSizeFitter fitter; public AspectRatioFitter aspect; }
        static readonly Dictionary<RectTransform, Parts> s_Parts = new Dictionary<RectTransform, Parts>();
        static Parts Of(RectTransform rt)
        {
            if (s_Parts.TryGetValue(rt, out var p)) return p;
            p = new Parts();
            foreach (var b in rt.GetComponents<Behaviour>())
            {
                if (!b.enabled) continue;
                if (b is LayoutGroup g) p.group ??= g;
                else if (b is LayoutElement e) p.element ??= e;
                else if (b is Text t) p.text ??= t;
                else if (b is Image i) p.image ??= i;
                else if (b is ContentSizeFitter f) p.fitter ??= f;
                else if (b is AspectRatioFitter a) p.aspect ??= a;
            }
            return s_Parts[rt] = p;
        }
        static List<RectTransform> LayoutChildren(RectTransform rt)
        {
            var list = new List<RectTransform>();
            foreach (Transform t in rt)
                if (t is RectTransform c && c.gameObject.activeInHierarchy && Of(c).element?.ignoreLayout != true) list.Add(c);
            return list;
        }
        // (min, preferred, flexible) of one subtree, outside a pass.
        internal static Vector3 Measure(RectTransform rt, int axis)
        {
            if (rt == null) return Vector3.zero;
            s_Sizes[axis].Clear();
            Calc(rt, axis);
            s_Parts.Clear();
            return Sizes(rt, axis);
        }
        internal static Vector3 Sizes(RectTransform rt, int axis) => s_Sizes[axis].TryGetValue(rt, out var v) ? v : Vector3.zero;

        static void Calc(RectTransform rt, int axis)
        {
            foreach (Transform t in rt) if (t is RectTransform c && c.gameObject.activeInHierarchy) Calc(c, axis);
            float min = 0f, pref = 0f, flex = 0f;
            var parts = Of(rt);
            var group = parts.group;
            if (group != null) { var v = group.Calc(LayoutChildren(rt), axis); min = v.x; pref = v.y; flex = v.z; }
            else
            {
                var text = parts.text;
                var image = parts.image;
                if (text != null) pref = axis == 0 ? text.preferredWidth : text.preferredHeight;
                else if (image != null && image.sprite != null && image.sprite.texture != null)
                {
                    // Sizes here come from the whole texture (or the raw border sum for Sliced and
                    // Tiled) and ignore pixels per unit. The engine takes the sprite's own rect,
                    // or its border sum, divided by the image's pixelsPerUnit. A sprite cut from
                    // an atlas is therefore measured at the atlas's size here.
                    if (image.type == Image.Type.Sliced || image.type == Image.Type.Tiled)
                    { Vector4 b = image.sprite.border; pref = axis == 0 ? b.x + b.z : b.y + b.w; }
                    else pref = axis == 0 ? image.sprite.texture.width : image.sprite.texture.height;
                }
            }
            var le = parts.element;
            // There is no layoutPriority here. Any value of 0 or more always replaces the one from
            // the group, Text or Image, as the engine does for a LayoutElement at its default
            // priority of 1. A negative value keeps the gathered one.
            if (le != null)
            {
                float lmin = axis == 0 ? le.minWidth : le.minHeight, lpref = axis == 0 ? le.preferredWidth : le.preferredHeight, lflex = axis == 0 ? le.flexibleWidth : le.flexibleHeight;
                if (lmin >= 0f) min = lmin;
                if (lpref >= 0f) pref = lpref;
                if (lflex >= 0f) flex = lflex;
            }
            s_Sizes[axis][rt] = new Vector3(min, Mathf.Max(min, pref), flex);
        }
        static void Set(RectTransform rt, int axis)
        {
            var parts = Of(rt);
            var fitter = parts.fitter;
            if (fitter != null)
            {
                var mode = axis == 0 ? fitter.horizontalFit : fitter.verticalFit;
                var v = Sizes(rt, axis);
                if (mode != ContentSizeFitter.FitMode.Unconstrained)
                    Resize(rt, axis, mode == ContentSizeFitter.FitMode.MinSize ? v.x : v.y);
            }
            var aspect = parts.aspect;
            if (aspect != null && aspect.aspectRatio > 0f)
            {
                if (aspect.aspectMode == AspectRatioFitter.AspectMode.WidthControlsHeight && axis == 1) Resize(rt, 1, rt.rect.width / aspect.aspectRatio);
                if (aspect.aspectMode == AspectRatioFitter.AspectMode.HeightControlsWidth && axis == 1) Resize(rt, 0, rt.rect.height * aspect.aspectRatio);
                if ((aspect.aspectMode == AspectRatioFitter.AspectMode.FitInParent || aspect.aspectMode == AspectRatioFitter.AspectMode.EnvelopeParent) && axis == 1 && rt.parent is RectTransform p)
                {
                    Vector2 ps = p.rect.size;
                    bool byWidth = (ps.y * aspect.aspectRatio < ps.x) == (aspect.aspectMode == AspectRatioFitter.AspectMode.EnvelopeParent);
                    Vector2 size = byWidth ? new Vector2(ps.x, ps.x / aspect.aspectRatio) : new Vector2(ps.y * aspect.aspectRatio, ps.y);
                    Assign(rt, Vector2.zero, Vector2.one, size - ps, Vector2.zero);
                }
            }
            var group = parts.group;
            if (group != null) group.Set(rt, LayoutChildren(rt), axis);
            foreach (Transform t in rt) if (t is RectTransform c && c.gameObject.activeInHierarchy) Set(c, axis);
        }
        static void Resize(RectTransform rt, int axis, float size)
        {
            if (Mathf.Abs(rt.rect.size[axis] - size) > 0.0001f) rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
        }
        static void Assign(RectTransform rt, Vector2 aMin, Vector2 aMax, Vector2 sizeDelta, Vector2 anchoredPosition)
        {
            Assign(rt, rt.anchorMin, rt.anchorMax, rt.sizeDelta, rt.anchoredPosition, aMin, aMax, sizeDelta, anchoredPosition);
        }
        // Sets only what differs from the current values (each set moves the children).
        static void Assign(RectTransform rt, Vector2 oldMin, Vector2 oldMax, Vector2 oldSize, Vector2 oldPos, Vector2 aMin, Vector2 aMax, Vector2 sizeDelta, Vector2 anchoredPosition)
        {
            if (oldMin != aMin) rt.anchorMin = aMin;
            if (oldMax != aMax) rt.anchorMax = aMax;
            if (oldSize != sizeDelta) rt.sizeDelta = sizeDelta;
            if (oldPos != anchoredPosition) rt.anchoredPosition = anchoredPosition;
        }
        // Puts a child at pos (from the parent's left or top edge) with the given size along an axis, anchored top-left.
        internal static void Place(RectTransform c, int axis, float pos, float size)
        {
            Vector2 oldMin = c.anchorMin, oldMax = c.anchorMax, oldSize = c.sizeDelta, oldPos = c.anchoredPosition;
            Vector2 aMin = oldMin, aMax = oldMax, sd = oldSize, ap = oldPos;
            aMin[axis] = aMax[axis] = axis == 0 ? 0f : 1f;
            sd[axis] = size;
            ap[axis] = axis == 0 ? pos + size * c.pivot.x : -pos - size * (1f - c.pivot.y);
            Assign(c, oldMin, oldMax, oldSize, oldPos, aMin, aMax, sd, ap);
        }
    }
}

