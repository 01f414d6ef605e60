// Stand-in for the game engine's UI event system (UnityEngine.EventSystems): EventSystem, StandaloneInputModule,
// BaseEventData, PointerEventData, RaycastResult, ExecuteEvents and the handler interfaces. Nothing is drawn;
// events are real: the StandaloneInputModule of the current event system (EventSystem.current, the first enabled
// one; the others' modules stay idle) reads the mouse from Input each frame (left button), raycasts the
// canvases' GraphicRaycasters and sends enter/exit to each object from the hit one up to the common root with the one
// left, down/up/click, potential-drag/begin-drag/drag/end-drag to the handler components found on the hit object or
// its parents, through ExecuteEvents. Scroll-wheel input is not read (Input has no wheel here).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public int pointerId { get; set; } = -1;
        public int clickCount { get; set; }
        public bool dragging { get; set; }
        internal GameObject pointerEnter, pointerPress, pointerDrag;
        internal readonly List<GameObject> hovered = new List<GameObject>();
        internal float clickTime;
        public override string ToString() => $"Position: {position}\nButton: {button}\nDelta: {delta}\nDragging: {dragging}";
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        internal float depth;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        static T Cast<T>(BaseEventData d) where T : BaseEventData => d as T;
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(Cast<PointerEventData>(d));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(Cast<PointerEventData>(d));
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(Cast<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(Cast<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(Cast<PointerEventData>(d));
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, d) => h.OnInitializePotentialDrag(Cast<PointerEventData>(d));
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(Cast<PointerEventData>(d));
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(Cast<PointerEventData>(d));
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(Cast<PointerEventData>(d));
        public static EventFunction<IScrollHandler> scrollHandler { get; } = (h, d) => h.OnScroll(Cast<PointerEventData>(d));

        // Calls functor on every active, enabled component of target that implements T; true when there was one.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            bool any = false;
            foreach (var c in target.GetComponents<Component>())
            {
                if (!(c is T h) || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                any = true;
                try { functor(h, eventData); } catch (Exception e) { Debug.LogException(e); }
            }
            return any;
        }
        // The first object from root upwards that handles T.
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents<Component>())
                    if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            var handler = GetEventHandler<T>(root);
            Execute(handler, eventData, callbackFunction);
            return handler;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        public static EventSystem current { get => s_Systems.Count > 0 ? s_Systems[0] : null; set { if (value != null) { s_Systems.Remove(value); s_Systems.Insert(0, value); } } }
        public int pixelDragThreshold { get; set; } = 10;
        public GameObject currentSelectedGameObject { get; private set; }
        internal GameObject hovered;
        internal void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        void OnEnable() { if (!s_Systems.Contains(this)) s_Systems.Add(this); }
        void OnDisable() { s_Systems.Remove(this); }

        // All GraphicRaycasters of active canvases, higher sorting order first.
        internal void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var raycasters = new List<GraphicRaycaster>(FindObjectsOfType<GraphicRaycaster>());
            raycasters.Sort((a, b) => (b.GetComponent<Canvas>()?.sortingOrder ?? 0).CompareTo(a.GetComponent<Canvas>()?.sortingOrder ?? 0));
            var found = new List<RaycastResult>();
            foreach (var r in raycasters) if (r.isActiveAndEnabled) r.Raycast(eventData, found);
            raycastResults.AddRange(found);
        }
        // Whether the mouse pointer is over a UI object that a raycaster hits.
        public bool IsPointerOverGameObject() => hovered != null;
    }

    // Reads the mouse from Input each frame and sends the pointer events (see the file comment).
    public class StandaloneInputModule : UIBehaviour
    {
        PointerEventData m_Pointer;
        readonly List<RaycastResult> m_Hits = new List<RaycastResult>();
        Vector2 m_LastPosition;

        void Update()
        {
            var es = GetComponent<EventSystem>();
            if (es == null || !es.isActiveAndEnabled || es != EventSystem.current) return;
            m_Pointer ??= new PointerEventData(es) { pointerId = -1, button = PointerEventData.InputButton.Left };
            var p = m_Pointer;
            Vector2 pos = Input.mousePosition;
            p.delta = pos - m_LastPosition;
            p.position = pos;
            m_LastPosition = pos;
            es.RaycastAll(p, m_Hits);
            GameObject hit = m_Hits.Count > 0 ? m_Hits[0].gameObject : null;
            es.hovered = hit;

            HandlePointerExitAndEnter(p, hit);

            if (Input.GetMouseButtonDown(0))
            {
                p.pressPosition = pos;
                p.dragging = false;
                var pressed = ExecuteEvents.ExecuteHierarchy(hit, p, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit);
                float now = Time.unscaledTime;
                p.clickCount = pressed != null && pressed == p.pointerPress && now - p.clickTime < 0.3f ? p.clickCount + 1 : 1;
                p.clickTime = now;
                p.pointerPress = pressed;
                es.SetSelectedGameObject(pressed);
                p.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(hit);
                if (p.pointerDrag != null) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.initializePotentialDrag);
            }
            else if (Input.GetMouseButton(0) && p.pointerDrag != null)
            {
                if (!p.dragging && (pos - p.pressPosition).sqrMagnitude >= es.pixelDragThreshold * es.pixelDragThreshold)
                {
                    ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.beginDragHandler);
                    p.dragging = true;
                }
                if (p.dragging && p.delta.sqrMagnitude > 0f) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.dragHandler);
            }

            if (Input.GetMouseButtonUp(0))
            {
                if (p.pointerPress != null) ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
                var clickTarget = ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit);
                if (p.pointerPress != null && clickTarget == p.pointerPress && !p.dragging) ExecuteEvents.Execute(clickTarget, p, ExecuteEvents.pointerClickHandler);
                if (p.pointerDrag != null && p.dragging) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.endDragHandler);
                p.dragging = false;
                p.pointerDrag = null;
                p.pointerPress = null;
            }
        }

        // enter / exit as the engine sends them: exit to each object from the one left up to the common root with the
        // one entered, enter to each from the one entered up to it; all the hovered ones get exit when the pointer leaves
        // every object or the one it was over is gone
        static void HandlePointerExitAndEnter(PointerEventData p, GameObject hit)
        {
            if (hit == null || p.pointerEnter == null)
            {
                foreach (var h in p.hovered) ExecuteEvents.Execute(h, p, ExecuteEvents.pointerExitHandler);
                p.hovered.Clear();
                if (hit == null) { p.pointerEnter = null; return; }
            }
            if (p.pointerEnter == hit) return;
            Transform root = null;
            for (Transform a = p.pointerEnter != null ? p.pointerEnter.transform : null; a != null && root == null; a = a.parent)
                for (Transform b = hit.transform; b != null && root == null; b = b.parent) if (a == b) root = a;
            for (Transform t = p.pointerEnter != null ? p.pointerEnter.transform : null; t != null && t != root; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, p, ExecuteEvents.pointerExitHandler);
                p.hovered.Remove(t.gameObject);
            }
            p.pointerEnter = hit;
            for (Transform t = hit.transform; t != null && t != root; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, p, ExecuteEvents.pointerEnterHandler);
                p.hovered.Add(t.gameObject);
            }
        }
    }
    // The touch input module: a plain component here; the StandaloneInputModule beside it sends the pointer events.
    public class TouchInputModule : UIBehaviour { }
}
