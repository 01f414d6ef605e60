/*
 * Draws two "Menu Button" style boxes at the bottom-left and bottom-right screen corners and fades
 * them through GUI alpha. Show enables the component and starts a fade-in when the menu button and
 * popup menu flags allow it. Update eases the alpha toward its target, calls Hide once the bar has
 * been fully visible for uptime seconds, and ends a fade-out with HideImmediate. OnDisable resets
 * alpha, fading state and timer. Initialize sets uptime to 1e9 seconds, which in practice turns
 * the automatic hide off.
 */
using System;
using UnityEngine;

#pragma warning disable

[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/GUI/MenuButtonBar")]
public class kMenuButtonBar : kGUIBase {
    /// <summary>
    /// Lerp rate per second. At 15 and 60 frames per second, each frame covers 25% of the remaining
    /// distance, so a fade-in from 0 passes 0.98 after 14 frames.
    /// </summary>
    public float speed = 15f;
    /// <summary>
    /// Seconds fully visible before Hide is called. Zero or less never hides automatically.
    /// </summary>
    public float uptime = 1f;
    private float currentAlpha;
    private GUIFadingState fadingState;
    private float currentTime;
    private float startTime;
    private Rect leftRect;
    private Rect rightRect;
    private Color tempColor;

    public virtual void Awake() {
        SetEnabled(false);
    }

    public virtual void Update() {
        // The timer runs only while no fade is in progress. startTime is always 0 after a reset,
        // so currentTime alone measures the elapsed time.
        if (fadingState == GUIFadingState.None && uptime > 0f) {
            currentTime = currentTime + Time.deltaTime;
            if (currentTime - startTime >= uptime) {
                Hide();
            }
        }

        switch (fadingState) {
            case GUIFadingState.FadingIn:
                currentAlpha = Mathf.Lerp(currentAlpha, 1f, Time.deltaTime * speed);
                // Lerp only approaches 1, so alpha snaps to 1 past 0.98 to end the fade.
                if (currentAlpha > 0.98f) {
                    fadingState = GUIFadingState.None;
                    currentAlpha = 1f;
                }
                break;
            case GUIFadingState.FadingOut:
                currentAlpha = Mathf.Lerp(currentAlpha, 0f, Time.deltaTime * speed);
                // HideImmediate disables the component, and OnDisable then zeroes the alpha.
                if (currentAlpha < 0.02f) {
                    HideImmediate();
                }
                break;
        }
    }

    public override void Initialize() {
        base.Initialize();

        if (!initialized) {
            initialized = true;
        }

        // Set on every Initialize call, overriding any value set earlier.
        uptime = 1000000000f;
    }

    public virtual void Show() {
        if (kGlobals.menuButtonVisible && k.popupMenu.popupMenuEnabled) {
            SetEnabled(true);
            fadingState = GUIFadingState.FadingIn;

            ResetUptimeTimer();
        }
    }

    public virtual void Hide() {
        if (this.enabled) {
            fadingState = GUIFadingState.FadingOut;
        }
    }

    public virtual void HideImmediate() {
        SetEnabled(false);
    }

    public virtual bool IsVisible() {
        return currentAlpha > 0f;
    }

    private void ResetUptimeTimer() {
        startTime = 0f;
        currentTime = 0f;
    }

    public virtual void OnGUI() {
        GUIStyle _style;
        float top;

        if (initialized) {
            if (k.service.UsingOnGUI()) {
                // initialization
                GUI.skin = kService.skinManager.GetCurrentGUISkin();
                GUI.depth = kConstants.GUI_DEPTH_MENUBUTTON;

                // temporary variables
                _style = GUI.skin.GetStyle("Menu Button");
                // top is the shared top edge of both boxes, placed above the screen bottom by the
                // style's height and bottom margin.
                top = kScreen.rect.bottom - _style.fixedHeight - _style.margin.bottom;

                // Alpha applies to both boxes and is then set back to 1, not to the value it had
                // before.
                tempColor = GUI.color;
                tempColor.a = currentAlpha;
                GUI.color = tempColor;

                // multibutton background
                leftRect = new Rect(kScreen.rect.left + _style.margin.left, top, _style.fixedWidth, _style.fixedHeight);
                rightRect = new Rect(kScreen.rect.right - _style.margin.right - _style.fixedWidth, top, _style.fixedWidth, _style.fixedHeight);

                GUI.Box(leftRect, "", _style);
                GUI.Box(rightRect, "", _style);

                tempColor = GUI.color;
                tempColor.a = 1f;
                GUI.color = tempColor;
            }
        }
    }

    public virtual void OnDisable() {
        fadingState = GUIFadingState.None;
        currentAlpha = 0f;

        ResetUptimeTimer();
    }

    // Returns the button left texture's rect
    public virtual Rect GetLeftTextureRect() {
        return leftRect;
    }

    // Returns the button's right texture's rect
    public virtual Rect GetRightTextureRect() {
        return rightRect;
    }
}
