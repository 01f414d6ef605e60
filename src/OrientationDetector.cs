/*
 * Polls Screen.orientation every frame and raises the static onOrientationChanged event with the
 * new value whenever it differs from the last one seen. The starting orientation is stored in
 * Awake, so the first frame does not fire the event. Each detector keeps its own last orientation
 * but shares the one static event, so subscribers hear the same change once per active detector.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = RenderSharp.Debug;
public class OrientationDetector : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    private ScreenOrientation _mLastOrientation;
    private Vector2 _mLastScreenSize;
    public delegate void OnOrientationChanged(ScreenOrientation orientation);
    public static event OnOrientationChanged onOrientationChanged;

    void Awake()
    {
        _mLastOrientation = Screen.orientation;
    }

    /// <summary>
    /// Checks for subscribers first, because invoking an event with none throws.
    /// </summary>
    private static void OrientationChanged(ScreenOrientation orientation)
    {
        if (onOrientationChanged != null)
            onOrientationChanged(orientation);
    }

    void Update()
    {
        if (Screen.orientation != _mLastOrientation)
        {
            Debug.Log("B");
            _mLastOrientation = Screen.orientation;
            OrientationChanged(Screen.orientation);
        }
    }

    /// <summary>
    /// Compares landscape against portrait for _mLastScreenSize and the current screen; a square
    /// size counts as portrait in both.
    /// </summary>
    bool IsOrientationChanged()
    {
        ScreenOrientation xx = ScreenOrientation.Unknown;
        if (_mLastScreenSize.x > _mLastScreenSize.y)
            xx = ScreenOrientation.Landscape;
        else
            xx = ScreenOrientation.Portrait;
        ScreenOrientation xxx = ScreenOrientation.Unknown;

        if (Screen.width > Screen.height)
            xxx = ScreenOrientation.Landscape;
        else
            xxx = ScreenOrientation.Portrait;
        return (xxx != xx);
    }

    /// <summary>
    /// Wider than tall gives Landscape; anything else, including square, gives Portrait.
    /// </summary>
    ScreenOrientation GetOrientationInEditor()
    {
        float width = _mLastScreenSize.x;
        float height = _mLastScreenSize.y;
        ScreenOrientation xxx = ScreenOrientation.Unknown;

        if (Screen.width > Screen.height)
            xxx = ScreenOrientation.Landscape;
        else
            xxx = ScreenOrientation.Portrait;
        return (xxx);
    }
}
