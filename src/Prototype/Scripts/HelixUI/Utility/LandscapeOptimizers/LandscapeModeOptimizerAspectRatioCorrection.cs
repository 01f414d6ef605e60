/*
 * Switches a UI element between portrait and landscape layouts as OrientationDetector reports
 * changes. Awake saves the RectTransform, finds the AspectRatioFitter, subscribes and applies the
 * current orientation at once; OnDestroy unsubscribes. Portrait re-enables the fitter and restores
 * the saved rect, centred horizontally. Landscape-left disables the fitter and sets the height
 * from the screen height while keeping the element's position.
 */
using UnityEngine;
using UnityEngine.UI;

using Prototype.Scripts.HelixUI.Utility.RectTransforms.Static;

namespace Prototype.Scripts.HelixUI.Utility.LandscapeOptimizers
{
    [RequireComponent(typeof(AspectRatioFitter))]
    public class LandscapeModeOptimizerAspectRatioCorrection : MonoBehaviour
    {
        [HideInInspector]
        public string additionalProperties;

        private FakeRectTransform m_originalRect = new FakeRectTransform();

        private AspectRatioFitter m_fitter;

        public float screenRatio;

        public bool scaleDownWithResolution;

        void Awake()
        {
            // The copy is taken only here, before any change, so portrait restores the layout as
            // first set up.
            m_originalRect = RectTransformDeepCopy.Get(gameObject.GetComponent<RectTransform>());
            m_fitter = GetComponent<AspectRatioFitter>();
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
            switch (orientation)
            {
                case ScreenOrientation.Unknown:
                    break;
                case ScreenOrientation.Portrait:
                    m_fitter.enabled = true;
                    RectTransformDeepCopy.Set(m_originalRect, RT);
                    RT.anchoredPosition = new Vector2(0, m_originalRect.anchoredPosition.y);
                    break;
                case ScreenOrientation.LandscapeLeft:
                    m_fitter.enabled = false;
                    Vector3 localPosition = RT.localPosition;
                    RectTransformAnchorPresets.ApplyAnchorPreset(RT, TextAnchor.MiddleCenter, false, false);
                    // Height becomes Screen.height times screenRatio, e.g. 1080 × 0.5 = 540, and
                    // the width is unchanged.
                    RT.sizeDelta = new Vector2(RT.sizeDelta.x,
                        Screen.height * screenRatio);
                    RT.localPosition = localPosition;
                    break;
                default:
                    // LandscapeRight and other unlisted orientations throw, including during
                    // Awake.
                    throw new System.ArgumentOutOfRangeException("orientation", orientation, null);
            }
        }
    }
}
