/*
 * Adapts a panel holder's RectTransform to orientation changes from OrientationDetector. Portrait
 * restores the copy saved in Awake with zero horizontal offset. Landscape-left recentres the
 * anchors and sets the height to the full screen height at the same local position. OnDestroy
 * removes the subscription.
 */
using UnityEngine;
using System;
using Prototype.Scripts.HelixUI.Utility.RectTransforms.Static;

namespace Prototype.Scripts.HelixUI.Utility.LandscapeOptimizers
{
    public class LandscapeModeOptimizerPanelHolder : MonoBehaviour
    {
        [HideInInspector]
        public string additionalProperties;

        FakeRectTransform m_originalRect = new FakeRectTransform();

        // Use this for initialization
        void Awake()
        {
            m_originalRect = RectTransformDeepCopy.Get(gameObject.GetComponent<RectTransform>());
            // Applying the orientation before subscribing means a throw for an unhandled
            // orientation leaves the handler unregistered.
            OnOrientationChanged(Screen.orientation);
            OrientationDetector.onOrientationChanged += OnOrientationChanged;
        }

        void OnDestroy()
        {
            OrientationDetector.onOrientationChanged -= OnOrientationChanged;
        }

        void OnOrientationChanged(ScreenOrientation orientation)
        {
            RectTransform RT = gameObject.GetComponent<RectTransform>();
            switch (orientation)
            {
                case ScreenOrientation.Unknown:
                    break;
                case ScreenOrientation.Portrait:
                    RectTransformDeepCopy.Set(m_originalRect, RT);
                    RT.anchoredPosition = new Vector2(0,
                        m_originalRect.anchoredPosition.y);
                    break;
                case ScreenOrientation.LandscapeLeft:
                    Vector3 localPosition = RT.localPosition;
                    RectTransformAnchorPresets.ApplyAnchorPreset(RT, TextAnchor.MiddleCenter, false, false);
                    // The width is kept and the height set to Screen.height, e.g. 1080; there is
                    // no restore beforehand, so other values stay as last set.
                    RT.sizeDelta = new Vector2(RT.sizeDelta.x,
                        Screen.height);
                    RT.localPosition = localPosition;
                    break;
                default:
                    // LandscapeRight and other unlisted orientations throw.
                    throw new ArgumentOutOfRangeException("orientation", orientation, null);
            }
        }
    }
}
