using UnityEngine;

namespace Prototype.Scripts.HelixUI.Utility.RectTransforms.Static
{
    /// <summary>
    /// Saves a RectTransform's layout into a FakeRectTransform and puts it back.
    /// </summary>
    public static class RectTransformDeepCopy
    {
        public static FakeRectTransform Get(RectTransform source)
        {
            FakeRectTransform copy = new FakeRectTransform();
            copy.anchorMin = source.anchorMin;
            copy.anchorMax = source.anchorMax;
            copy.pivot = source.pivot;
            copy.sizeDelta = source.sizeDelta;
            copy.anchoredPosition = source.anchoredPosition;
            return copy;
        }

        /// <summary>
        /// Anchors and pivot are written first, because size and position are measured from them.
        /// </summary>
        public static void Set(FakeRectTransform source, RectTransform target)
        {
            target.anchorMin = source.anchorMin;
            target.anchorMax = source.anchorMax;
            target.pivot = source.pivot;
            target.sizeDelta = source.sizeDelta;
            target.anchoredPosition = source.anchoredPosition;
        }
    }
}
