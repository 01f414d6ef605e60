/*
 * Keeps shared flags that say which UI element the pointer is over, with one mouse flag and one
 * touch flag per element. Each setter writes both flags of its pair. LateUpdate then clears the
 * touch flags once no finger is down, while the mouse flags keep their value until set again. An
 * optional on-screen readout shows every flag for testing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Verwaltet zentral verschiedene Maus/Touch-Over Zustaende fuer Kamera und GUI.
/// Touch-Zustaende werden zurueckgesetzt, sobald kein Finger mehr aufliegt.
/// </summary>
[System.Serializable]
public class InputInterface : MonoBehaviour {
 
     [HideInInspector]
    public string additionalProperties;

    //----------------------------

    public bool testMode = false;

    /// <summary>
    /// The mouse flags change only through the setters below and stay set until a setter clears
    /// them.
    /// </summary>
    public bool mouseOverGUI = false;
    public bool mouseOverText2D = false;
    public bool mouseOverHint = false;
    public bool mouseOverJoystick = false;
    public bool mouseOverContrastBar = false;
    public bool mouseOverZoomBar = false;
    public bool mouseOverMenuButton = false;
    
    /// <summary>
    /// The touch flags are set together with their mouse twins but fall back to false in LateUpdate
    /// whenever Input.touchCount is 0.
    /// </summary>
    public bool touchOverGUI = false;
    public bool touchOverText2D = false;
    public bool touchOverHint = false;
    public bool touchOverJoystick = false;
    public bool touchOverContrastBar = false;
    public bool touchOverZoomBar = false;
    public bool touchOverMenuButton = false;

    /// <summary>
    /// Only the y component is used, as the vertical space above the test readout.
    /// </summary>
    public Vector2 testModePosition;

    /// <summary>
    /// This is built lazily on the first test-mode OnGUI call when no style is assigned, and then
    /// reused.
    /// </summary>
    public GUIStyle testModeStyle = null;

    //----------------------------

    public virtual void SetMouseOverGUI(bool _mouseOverGUI) { mouseOverGUI = _mouseOverGUI; touchOverGUI = _mouseOverGUI; }
    public virtual void SetMouseOverText2D(bool _mouseOverText2D) { mouseOverText2D = _mouseOverText2D; touchOverText2D = _mouseOverText2D; }
    /// <summary>
    /// Besides the hint pair, this also overwrites both GUI flags. Leaving a hint therefore clears
    /// mouseOverGUI, even when SetMouseOverGUI(true) set it earlier.
    /// </summary>
    public virtual void SetMouseOverHint(bool _mouseOverHint) { mouseOverGUI = _mouseOverHint; touchOverGUI = _mouseOverHint; mouseOverHint = _mouseOverHint; touchOverHint = _mouseOverHint; }
    public virtual void SetMouseOverJoystick(bool _mouseOverJoystick) { mouseOverJoystick = _mouseOverJoystick; touchOverJoystick = _mouseOverJoystick; }
    public virtual void SetMouseOverContrastBar(bool _mouseOverContrastBar) { mouseOverContrastBar = _mouseOverContrastBar; touchOverContrastBar = _mouseOverContrastBar; }
    public virtual void SetMouseOverZoomBar(bool _mouseOverZoomBar) { mouseOverZoomBar = _mouseOverZoomBar; touchOverZoomBar = _mouseOverZoomBar; }
    public virtual void SetMouseOverMenuButton(bool _mouseOverMenuButton) { mouseOverMenuButton = _mouseOverMenuButton; touchOverMenuButton = _mouseOverMenuButton; }
    
    /// <summary>
    /// This runs after Update, so a touch flag set during a frame with no finger down is still
    /// readable within that frame. Example: SetMouseOverZoomBar(true) with touchCount 0 leaves
    /// touchOverZoomBar true only until this method runs.
    /// </summary>
    public virtual void LateUpdate() {
        // The AND can only clear a flag, never set one. Once cleared, a flag stays false until a
        // setter runs again, even if a finger touches down later.
        touchOverGUI = touchOverGUI && Input.touchCount > 0;
        touchOverText2D = touchOverText2D && Input.touchCount > 0;
        touchOverHint = touchOverHint && Input.touchCount > 0;
        touchOverJoystick = touchOverJoystick && Input.touchCount > 0;
        touchOverContrastBar = touchOverContrastBar && Input.touchCount > 0;
        touchOverZoomBar = touchOverZoomBar && Input.touchCount > 0;
        touchOverMenuButton = touchOverMenuButton && Input.touchCount > 0;
    }

    public virtual void OnGUI() {
        if (testMode) {
            if (testModeStyle == null) {
                testModeStyle = new GUIStyle();
                // The font scales with kGlobals.skinSize, so a skinSize of 1.5 gives (int)(14 *
                // 1.5) = 21.
                testModeStyle.fontSize = (int)(14 * kGlobals.skinSize);
                testModeStyle.normal.textColor = Color.yellow;
            }
            GUILayout.BeginVertical();
            GUILayout.Space(testModePosition.y);
            GUILayout.Label("mouseOverGUI - " + mouseOverGUI.ToString(), testModeStyle);
            GUILayout.Label("mouseOverText2D - " + mouseOverText2D.ToString(), testModeStyle);
            GUILayout.Label("mouseOverHint - " + mouseOverHint.ToString(), testModeStyle);
            GUILayout.Label("mouseOverJoystick - " + mouseOverJoystick.ToString(), testModeStyle);
            GUILayout.Label("mouseOverContrastBar - " + mouseOverContrastBar.ToString(), testModeStyle);
            GUILayout.Label("mouseOverZoomBar - " + mouseOverZoomBar.ToString(), testModeStyle);
            GUILayout.Label("mouseOverMenuButton - " + mouseOverMenuButton.ToString(), testModeStyle);
            // This gap separates the mouse group from the touch group, and the gap after the touch
            // group separates it from the raw input lines. Both gaps scale with the skin size.
            GUILayout.Space(10 * kGlobals.skinSize);
            GUILayout.Label("touchOverGUI - " + touchOverGUI.ToString(), testModeStyle);
            GUILayout.Label("touchOverText2D - " + touchOverText2D.ToString(), testModeStyle);
            GUILayout.Label("touchOverHint - " + touchOverHint.ToString(), testModeStyle);
            GUILayout.Label("touchOverJoystick - " + touchOverJoystick.ToString(), testModeStyle);
            GUILayout.Label("touchOverContrastBar - " + touchOverContrastBar.ToString(), testModeStyle);
            GUILayout.Label("touchOverZoomBar - " + touchOverZoomBar.ToString(), testModeStyle);
            GUILayout.Label("touchOverMenuButton - " + touchOverMenuButton.ToString(), testModeStyle);
            GUILayout.Space(10 * kGlobals.skinSize);
            GUILayout.Label("Input.touchCount - " + Input.touchCount, testModeStyle);
            GUILayout.Label("EventSystem.current.IsPointerOverGameObject() - " + EventSystem.current.IsPointerOverGameObject().ToString(), testModeStyle);
            GUILayout.EndVertical();
        }
    }
}
