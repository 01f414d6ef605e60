// Stand-in for the game engine's RectTransform and RectTransformUtility: the 2D layout rectangle of a UI object,
// with the engine's arithmetic. The rect is computed from the parent's rect (anchors, sizeDelta, pivot); a root
// canvas that is not in world space (overlay or camera) is the screen size divided by its scale factor and sits at
// the screen's centre in screen pixels. anchoredPosition is kept as set and the Transform's localPosition follows it (when the anchors, pivot
// or the parent's size change, the local position is recomputed the next time the rect is used, and children
// are refreshed when a size is set); a localPosition set through the Transform moves the anchoredPosition.
using System;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f), m_AnchoredPosition;
        Vector3 m_Written;   // the localPosition last written from anchoredPosition

        protected RectTransform() { }

        RectTransform ParentRT => parent as RectTransform;
        Canvas ScreenCanvas
        {
            get
            {
                if (ParentRT != null) return null;
                var c = GetComponent<Canvas>();
                return c != null && c.renderMode != RenderMode.WorldSpace ? c : null;
            }
        }
        Vector2 ParentSize => ParentRT != null ? ParentRT.rect.size : Vector2.zero;
        // Where anchoredPosition (0,0) puts the pivot, in the parent's local space.
        Vector2 AnchorReference()
        {
            var p = ParentRT;
            if (p == null) return Vector2.zero;
            Rect pr = p.rect;
            return new Vector2(pr.xMin + (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x) * pr.width,
                               pr.yMin + (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y) * pr.height);
        }

        // Brings anchoredPosition and localPosition together (see the file comment).
        void Sync()
        {
            var c = ScreenCanvas;
            if (c != null)
            {
                float s = c.ScaleFactor;
                var lp = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
                if (localPosition.x != lp.x || localPosition.y != lp.y || localPosition.z != lp.z) localPosition = lp;
                if (localScale.x != s || localScale.y != s || localScale.z != s) localScale = new Vector3(s, s, s);
                m_Written = localPosition;
                return;
            }
            Vector3 cur = localPosition;
            Vector2 reference = AnchorReference();
            if (cur.x != m_Written.x || cur.y != m_Written.y) m_AnchoredPosition = new Vector2(cur.x - reference.x, cur.y - reference.y);
            var target = new Vector3(m_AnchoredPosition.x + reference.x, m_AnchoredPosition.y + reference.y, cur.z);
            if (target.x != cur.x || target.y != cur.y) localPosition = target;
            m_Written = target;
        }
        void Changed(Vector2 keepAnchoredPosition)
        {
            m_AnchoredPosition = keepAnchoredPosition;
            m_Written = new Vector3(float.NaN, float.NaN, 0f);
            Vector3 cur = localPosition;
            Vector2 reference = AnchorReference();
            var target = new Vector3(m_AnchoredPosition.x + reference.x, m_AnchoredPosition.y + reference.y, cur.z);
            localPosition = target;
            m_Written = target;
            RefreshChildren(this);
        }
        static void RefreshChildren(Transform t)
        {
            foreach (Transform child in t)
                if (child is RectTransform rt) { rt.Sync(); RefreshChildren(rt); }
        }
        Vector2 AP { get { Sync(); return m_AnchoredPosition; } }

        public Vector2 anchorMin { get => m_AnchorMin; set { var ap = AP; m_AnchorMin = value; Changed(ap); } }
        public Vector2 anchorMax { get => m_AnchorMax; set { var ap = AP; m_AnchorMax = value; Changed(ap); } }
        public Vector2 pivot { get => m_Pivot; set { var ap = AP; m_Pivot = value; Changed(ap); } }
        public Vector2 sizeDelta
        {
            get { var c = ScreenCanvas; return c != null ? rect.size : m_SizeDelta; }
            set { var ap = AP; m_SizeDelta = value; Changed(ap); }
        }
        public Vector2 anchoredPosition { get => AP; set { _ = AP; Changed(value); } }
        public Vector3 anchoredPosition3D
        {
            get { var ap = AP; return new Vector3(ap.x, ap.y, localPosition.z); }
            set { _ = AP; var lp = localPosition; lp.z = value.z; localPosition = lp; m_Written.z = value.z; Changed(new Vector2(value.x, value.y)); }
        }
        public Vector2 offsetMin
        {
            get => AP - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                Vector2 d = value - offsetMin;
                var ap = AP + Vector2.Scale(d, Vector2.one - m_Pivot);
                m_SizeDelta -= d;
                Changed(ap);
            }
        }
        public Vector2 offsetMax
        {
            get => AP + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                Vector2 d = value - offsetMax;
                var ap = AP + Vector2.Scale(d, m_Pivot);
                m_SizeDelta += d;
                Changed(ap);
            }
        }
        public Rect rect
        {
            get
            {
                Vector2 size;
                var c = ScreenCanvas;
                if (c != null) { float s = c.ScaleFactor; size = new Vector2(Screen.width / s, Screen.height / s); }
                else size = Vector2.Scale(ParentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            var sd = m_SizeDelta;
            sd[i] = size - ParentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = sd;
        }
        // World-space corners, clockwise from bottom-left.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements."); return; }
            for (Transform t = this; t != null; t = t.parent) (t as RectTransform)?.Sync();
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
        // Screen rectangle of this RectTransform under a non-world-space canvas (used by the UI raycaster).
        internal bool ContainsScreenPoint(Vector2 screenPoint, Camera cam)
        {
            var corners = new Vector3[4];
            GetWorldCorners(corners);
            if (cam != null) for (int i = 0; i < 4; i++) corners[i] = cam.WorldToScreenPoint(corners[i]);
            float minX = Math.Min(corners[0].x, corners[2].x), maxX = Math.Max(corners[0].x, corners[2].x);
            float minY = Math.Min(corners[0].y, corners[2].y), maxY = Math.Max(corners[0].y, corners[2].y);
            return screenPoint.x >= minX && screenPoint.x <= maxX && screenPoint.y >= minY && screenPoint.y <= maxY;
        }
    }

    public sealed class RectTransformUtility
    {
        // The point of the rect's plane under a screen point: seen through cam, or straight on when cam is null.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            Vector3 origin, dir;
            if (cam == null) { origin = new Vector3(screenPoint.x, screenPoint.y, -100f); dir = Vector3.forward; }
            else
            {
                origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.nearClipPlane));
                dir = (cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.nearClipPlane + 1f)) - origin).normalized;
            }
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(dir, normal);
            if (Math.Abs(denom) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - origin, normal) / denom;
            if (t < 0f) return false;
            worldPoint = origin + dir * t;
            return true;
        }
    }
}
