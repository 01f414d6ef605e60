using UnityEngine;

namespace Prototype.Scripts.HelixUI.Utility.RectTransforms.Static
{
    /// <summary>
    /// A detached copy of a RectTransform's layout values. RectTransformDeepCopy.Get fills it from a
    /// live RectTransform and RectTransformDeepCopy.Set writes it back, so a layout can be saved and
    /// restored later.
    /// </summary>
    [System.Serializable]
    public class FakeRectTransform
    {
        public Vector2 anchorMin;
        public Vector2 anchorMax;
        public Vector2 pivot;
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }
}
