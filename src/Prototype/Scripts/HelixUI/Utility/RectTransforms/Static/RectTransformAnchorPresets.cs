using UnityEngine;

namespace Prototype.Scripts.HelixUI.Utility.RectTransforms.Static
{
    /// <summary>
    /// Anchors a RectTransform to one of the nine points of its parent, as named by a TextAnchor.
    /// </summary>
    public static class RectTransformAnchorPresets
    {
        /// <summary>
        /// Both anchors are set to the point (x: left 0, center 0.5, right 1; y: lower 0, middle 0.5,
        /// upper 1). setPivot moves the pivot to the same point, setPosition puts the rect on the
        /// anchor. Without setPosition the anchored position and size keep their values, so the rect
        /// moves with its new anchor.
        /// </summary>
        public static void ApplyAnchorPreset(RectTransform rectTransform, TextAnchor anchor, bool setPivot, bool setPosition)
        {
            Vector2 point = GetAnchorPoint(anchor);

            rectTransform.anchorMin = point;
            rectTransform.anchorMax = point;

            if (setPivot)
            {
                rectTransform.pivot = point;
            }

            if (setPosition)
            {
                rectTransform.anchoredPosition = Vector2.zero;
            }
        }

        private static Vector2 GetAnchorPoint(TextAnchor anchor)
        {
            float x = 0.5f;
            float y = 0.5f;

            switch (anchor)
            {
                case TextAnchor.UpperLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.LowerLeft:
                    x = 0f;
                    break;
                case TextAnchor.UpperRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.LowerRight:
                    x = 1f;
                    break;
            }

            switch (anchor)
            {
                case TextAnchor.UpperLeft:
                case TextAnchor.UpperCenter:
                case TextAnchor.UpperRight:
                    y = 1f;
                    break;
                case TextAnchor.LowerLeft:
                case TextAnchor.LowerCenter:
                case TextAnchor.LowerRight:
                    y = 0f;
                    break;
            }

            return new Vector2(x, y);
        }
    }
}
