// Stand-in for the game engine's canvas components: Canvas, RenderMode, CanvasGroup, CanvasScaler, GraphicRaycaster.
// They keep the state set on them and draw nothing. A root canvas that is not in world space has the screen's
// size divided by the CanvasScaler's scaleFactor (every scale mode is taken as a constant pixel size). The
// GraphicRaycaster really tests the pointer against the screen rectangles of the Graphics under its canvas, clipped by
// their Masks.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool pixelPerfect { get; set; }
        internal float ScaleFactor
        {
            get
            {
                var scaler = GetComponent<UnityEngine.UI.CanvasScaler>();
                return scaler != null && scaler.enabled && scaler.scaleFactor > 0f ? scaler.scaleFactor : 1f;
            }
        }
        // The engine brings the UI layout up to date here (see Layout.cs).
        public static void ForceUpdateCanvases() => UnityEngine.UI.LayoutPass.RunAll();
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
        public ScaleMode uiScaleMode { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }
        public bool ignoreReversedGraphics { get; set; } = true;
        public BlockingObjects blockingObjects { get; set; }

        // Every active Graphic under this canvas that is a raycast target and whose screen rectangle holds the
        // pointer, topmost (last drawn) first; CanvasGroups with blocksRaycasts off hide their children, an enabled Mask
        // what lies outside its rect.
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isActiveAndEnabled) return;
            Camera cam = canvas.renderMode == RenderMode.WorldSpace ? canvas.worldCamera : null;   // screen-space canvases lie on the screen here
            var graphics = GetComponentsInChildren<Graphic>();
            var hits = new List<RaycastResult>();
            for (int i = 0; i < graphics.Length; i++)
            {
                var g = graphics[i];
                if (!g.isActiveAndEnabled || !g.raycastTarget || !Reachable(g.transform, eventData.position, cam)) continue;
                var rt = g.rectTransform;
                if (rt == null || !rt.ContainsScreenPoint(eventData.position, cam)) continue;
                hits.Add(new RaycastResult { gameObject = g.gameObject, depth = i });
            }
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            resultAppendList.AddRange(hits);
        }
        static bool Reachable(Transform t, Vector2 point, Camera cam)
        {
            for (; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts) return false;
                var mask = t.GetComponent<Mask>();
                if (mask != null && mask.isActiveAndEnabled && t is RectTransform rect && !rect.ContainsScreenPoint(point, cam)) return false;
            }
            return true;
        }
    }
}
