/*
 * Resizes a modal's RectTransform when OrientationDetector reports a new orientation, starting
 * from a copy saved in Awake. Awake also subscribes and applies the current orientation, and
 * OnDestroy unsubscribes. Portrait restores the copy with zero horizontal offset. Landscape-left
 * restores it, recentres the anchors and adds a quarter of the screen height.
 */
using Prototype.Scripts.HelixUI.Utility.RectTransforms.Static;
using UnityEngine;

namespace Prototype.Scripts.HelixUI.Utility.LandscapeOptimizers
{
    public class LandscapeModeOptimizerModal : MonoBehaviour
    {
        [HideInInspector]
        public string additionalProperties;

        FakeRectTransform m_originalRect = new FakeRectTransform();

        void Awake()
        {
            m_originalRect = RectTransformDeepCopy.Get(gameObject.GetComponent<RectTransform>());
            OrientationDetector.onOrientationChanged += OnOrientationChanged;
            OnOrientationChanged(Screen.orientation);
        }

        void OnDestroy()
        {
            OrientationDetector.onOrientationChanged -= OnOrientationChanged;
        }

        void OnOrientationChanged(ScreenOrientation orientation)
        {
            RectTransform RT = gameObject.GetComponent<RectTransform>();
            // Other orientations, including Unknown and LandscapeRight, leave the layout
            // unchanged.
            switch (orientation)
            {
                case ScreenOrientation.Portrait:
                    RectTransformDeepCopy.Set(m_originalRect, RT);
                    RT.anchoredPosition = new Vector2(0, m_originalRect.anchoredPosition.y);
                    break;
                case ScreenOrientation.LandscapeLeft:
                    // The local position is saved before the anchor preset and restored
                    // afterwards, so the element stays where it was.
                    Vector3 localPosition = RT.localPosition;
                    // Restoring the copy first makes the extra height start from the original each
                    // time instead of adding up over repeated switches.
                    RectTransformDeepCopy.Set(m_originalRect, RT);
                    RectTransformAnchorPresets.ApplyAnchorPreset(RT, TextAnchor.MiddleCenter, false, false);
                    Vector2 size = RT.sizeDelta;
                    // Adds a quarter of the screen height to the original height, e.g. 1080 px adds
                    // 270.
                    size = new Vector2(size.x, size.y + Screen.height / 4f);
                    RT.sizeDelta = size;
                    RT.localPosition = localPosition;
                    break;
            }
        }
    }
}
