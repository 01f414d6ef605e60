// Stand-in for the game engine's ScrollRect: a viewport (its own RectTransform) over a content RectTransform,
// with the engine's arithmetic for the normalized positions, dragging (the pointer delta in the content's parent
// space moves the content), inertia with the deceleration rate, clamping (Clamped and Elastic are both kept
// inside the bounds), and the scrollbars' value/size kept in step. Nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        Scrollbar m_H, m_V;
        public Scrollbar horizontalScrollbar { get => m_H; set { m_H = value; UpdateScrollbars(); } }
        public Scrollbar verticalScrollbar { get => m_V; set { m_V = value; UpdateScrollbars(); } }
        bool m_Dragging;

        RectTransform View => transform as RectTransform;
        // The content's rect in the viewport's local space.
        Rect ContentBounds()
        {
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            Vector3 a = View.InverseTransformPoint(corners[0]), b = View.InverseTransformPoint(corners[2]);
            return Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
        }
        float GetNormalized(int axis)
        {
            if (content == null || View == null) return 0f;
            Rect c = ContentBounds(), v = View.rect;
            float cMin = axis == 0 ? c.xMin : c.yMin, vMin = axis == 0 ? v.xMin : v.yMin;
            float cSize = axis == 0 ? c.width : c.height, vSize = axis == 0 ? v.width : v.height;
            if (cSize <= vSize) return vMin > cMin ? 1f : 0f;
            return (vMin - cMin) / (cSize - vSize);
        }
        void SetNormalized(float value, int axis)
        {
            if (content == null || View == null) return;
            Rect c = ContentBounds(), v = View.rect;
            float cMin = axis == 0 ? c.xMin : c.yMin, vMin = axis == 0 ? v.xMin : v.yMin;
            float hidden = (axis == 0 ? c.width - v.width : c.height - v.height);
            float delta = vMin - value * hidden - cMin;
            Move(axis == 0 ? new Vector2(delta, 0f) : new Vector2(0f, delta));
        }
        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }

        // Moves the content by a delta in the viewport's space.
        void Move(Vector2 viewDelta)
        {
            if (content == null) return;
            var parent = content.parent;
            Vector3 world = View.TransformVector(viewDelta);
            Vector3 local = parent != null ? parent.InverseTransformVector(world) : world;
            content.anchoredPosition += new Vector2(local.x, local.y);
            UpdateScrollbars();
        }
        // Keeps the content inside the viewport (as far as it can), returns the correction made.
        Vector2 Clamp()
        {
            if (content == null || movementType == MovementType.Unrestricted) return Vector2.zero;
            Rect c = ContentBounds(), v = View.rect;
            var fix = new Vector2(Fix(c.xMin, c.xMax, v.xMin, v.xMax, content.pivot.x), Fix(c.yMin, c.yMax, v.yMin, v.yMax, content.pivot.y));
            if (fix.x != 0f || fix.y != 0f) Move(fix);
            return fix;
        }
        static float Fix(float cMin, float cMax, float vMin, float vMax, float pivot)
        {
            float cSize = cMax - cMin, vSize = vMax - vMin;
            if (cSize <= vSize) return vMin + (vSize - cSize) * pivot - cMin;   // smaller than the view: placed by its pivot
            if (cMin > vMin) return vMin - cMin;
            if (cMax < vMax) return vMax - cMax;
            return 0f;
        }
        void UpdateScrollbars()
        {
            if (content == null || View == null) return;
            Rect c = ContentBounds(), v = View.rect;
            if (m_H != null) { m_H.size = c.width > 0f ? Mathf.Clamp01(v.width / c.width) : 1f; m_H.value = horizontalNormalizedPosition; }
            if (m_V != null) { m_V.size = c.height > 0f ? Mathf.Clamp01(v.height / c.height) : 1f; m_V.value = verticalNormalizedPosition; }
        }
        internal void FromScrollbar(Scrollbar bar)
        {
            if (bar == m_H) SetNormalized(bar.value, 0);
            if (bar == m_V) SetNormalized(bar.value, 1);
        }

        /// <summary>
        /// Any pointer button starts a drag in this stub. Unity's ScrollRect ignores drags that are
        /// not made with the left button.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { m_Dragging = true; velocity = Vector2.zero; }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !isActiveAndEnabled) return;
            Vector3 d = View.InverseTransformVector(new Vector3(eventData.delta.x, eventData.delta.y, 0f));
            var delta = new Vector2(horizontal ? d.x : 0f, vertical ? d.y : 0f);
            Move(delta);
            Clamp();
            if (Time.deltaTime > 0f) velocity = delta / Time.deltaTime;
        }
        public virtual void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }

        void LateUpdate()
        {
            if (content == null || m_Dragging) return;
            float dt = Time.deltaTime;
            if (velocity != Vector2.zero && dt > 0f)
            {
                Move(new Vector2(horizontal ? velocity.x * dt : 0f, vertical ? velocity.y * dt : 0f));
                velocity *= Mathf.Pow(decelerationRate, dt);
                // This stub zeroes both axes once the combined speed drops below 1. Unity stops
                // each axis separately when that axis's speed is below 1.
                if (velocity.magnitude < 1f) velocity = Vector2.zero;
                var fix = Clamp();
                if (fix.x != 0f) velocity = new Vector2(0f, velocity.y);
                if (fix.y != 0f) velocity = new Vector2(velocity.x, 0f);
            }
        }
    }
}
