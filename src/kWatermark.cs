/*
 * Draws a fixed-size watermark logo through OnGUI, placed against a screen edge or the centre by
 * alignment and offset, and fades it in and out. Show sizes and aligns the rect and starts a fade
 * from zero alpha, while Hide starts a fade out that ends in SetEnabled(false); OnDisable then
 * clears alpha, rect and fade state. Update drives the fade each frame and realigns whenever
 * alignment or offset differ from the values AlignToScreen last applied. Clicking the logo leaves
 * full screen and raises full-screen and logo-click events.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/GUI/Watermark")]
public class kWatermark : kGUIBase
{
    /// <summary>
    /// Target opacity, clamped to 0–1 in each Update; a fade approaches it, and when no fade runs
    /// the drawn alpha equals it.
    /// </summary>
    public float alpha = 1f;
    public Vector2 alignOffset = Vector2.zero;
    public HorizontalAlign alignHorizontal;
    public VerticalAlign alignVertical;
    /// <summary>
    /// Fade rate: each frame closes a deltaTime*speed fraction of the remaining gap.
    /// </summary>
    public float speed = 5f;

    private float currentAlpha;
    private Rect watermarkRect = kConstants.NULLRECT;
    private GUIFadingState fadingState;
    private HorizontalAlign lastAlignHorizontal = HorizontalAlign.None;
    private VerticalAlign lastAlignVertical = VerticalAlign.None;
    private Vector2 lastAlignOffset = Vector2.zero;
    private Color tempColor;

    /// <summary>
    /// Recording the current alignment first keeps the first Update from realigning before Show has
    /// sized the rect; the watermark starts hidden.
    /// </summary>
    public virtual void Awake()
    {
        lastAlignHorizontal = alignHorizontal;
        lastAlignVertical = alignVertical;
        lastAlignOffset = alignOffset;
        SetEnabled(false);
    }   

    public virtual void Update()
    {
        alpha = Mathf.Clamp(alpha, 0f, 1f);

        if (fadingState != GUIFadingState.None)
        {
            switch (fadingState)
            {
                case GUIFadingState.FadingIn:
                    // Exponential approach: with speed 5 and a 0.02 s frame, alpha covers 10% of
                    // the gap per frame (0, 0.1, 0.19, ...), so it snaps to the target once within
                    // 0.02.
                    currentAlpha = Mathf.Lerp(currentAlpha, alpha, Time.deltaTime * speed);

                    if (currentAlpha > alpha - 0.02f)
                    {
                        fadingState = GUIFadingState.None;
                        currentAlpha = alpha;
                    }

                    break;
                case GUIFadingState.FadingOut:
                    currentAlpha = Mathf.Lerp(currentAlpha, 0f, Time.deltaTime * speed);

                    // Below 0.02 the rest of the fade is skipped and the watermark is hidden at
                    // once.
                    if (currentAlpha < 0.02f)
                    {
                        fadingState = GUIFadingState.None;
                        HideImmediate();
                    }

                    break;
            }
        }
        else
            currentAlpha = alpha;

        if (lastAlignHorizontal != alignHorizontal || lastAlignVertical != alignVertical || lastAlignOffset != alignOffset)
            AlignToScreen();
    }

    public override void Initialize()
    {
        base.Initialize();

        if (!initialized)
            initialized = true;
    }

    public virtual void Show()
    {
        UpdateWatermark();
        currentAlpha = 0f;
        fadingState = GUIFadingState.FadingIn;
        SetEnabled(true);
    }

    /// <summary>
    /// A disabled watermark starts no fade, so Hide on a hidden watermark does nothing.
    /// </summary>
    public virtual void Hide()
    {
        if (enabled)
            fadingState = GUIFadingState.FadingOut;
    }

    public virtual void HideImmediate()
    {
        SetEnabled(false);
    }

    public virtual void UpdateWatermark()
    {
        UpdateRects();
        AlignToScreen();
    }

    /// <summary>
    /// Input.mousePosition counts y from the screen bottom while the GUI rect counts from the top,
    /// so the point goes through kUtils.ReverseY first; a disabled watermark never reports a hit.
    /// </summary>
    public virtual bool IsMouseOverWatermark()
    {
        return enabled ? watermarkRect.Contains(kUtils.ReverseY(Input.mousePosition)) : false;
    }

    /// <summary>
    /// Only the most recent touch, at index touchCount - 1, is tested.
    /// </summary>
    public virtual bool IsTouchOverWatermark()
    {
        if (enabled && Input.touchCount > 0)
            return watermarkRect.Contains(kUtils.ReverseY(Input.GetTouch(Input.touchCount - 1).position));
        else
            return false;
    }

    /// <summary>
    /// Only the size comes from the "Watermark" style's fixed width and height; x and y stay 0 for
    /// AlignToScreen, and without a current skin the rect is left unchanged.
    /// </summary>
    public virtual void UpdateRects()
    {
        GUISkin skin = kService.skinManager.GetCurrentGUISkin();
        
        if (skin)
        {
            GUIStyle watermarkStyle = skin.GetStyle("Watermark");
            GUIStyle style = skin.GetStyle("Watermark Logo");
            watermarkRect = new Rect(0f, 0f, watermarkStyle.fixedWidth, watermarkStyle.fixedHeight);
        }
    }

    /// <summary>
    /// Right-to-left data mirrors Left and Right, so Left alignment then measures the offset from
    /// the right edge; offsets are scaled by kGlobals.skinSize, and Center ignores the offset.
    /// </summary>
    private void AlignToScreen()
    {
        bool reverse = kService.data.IsRightToLeft();

        if (alignHorizontal == HorizontalAlign.Left)
            watermarkRect.x = reverse ? kScreen.rect.Right(Mathf.FloorToInt(alignOffset.x * kGlobals.skinSize + watermarkRect.width)) : kScreen.rect.Left(Mathf.FloorToInt(alignOffset.x * kGlobals.skinSize));
        else if (alignHorizontal == HorizontalAlign.Center)
            watermarkRect.x = kScreen.rect.HorzCenter(Mathf.FloorToInt(watermarkRect.width));
        else if (alignHorizontal == HorizontalAlign.Right)
            watermarkRect.x = reverse ? kScreen.rect.Left(Mathf.FloorToInt(alignOffset.x * kGlobals.skinSize)) : kScreen.rect.Right(Mathf.FloorToInt(alignOffset.x * kGlobals.skinSize + watermarkRect.width));
        
        // Example for a 1080-pixel screen and a 64-pixel rect: Bottom with offset.y 10 and
        // skinSize 1 gives 1080 - 10 - 64 = 1006, and Center gives 540 - 32 = 508.
        if (alignVertical == VerticalAlign.Top)
            watermarkRect.y = alignOffset.y * kGlobals.skinSize;
        else if (alignVertical == VerticalAlign.Center)
            watermarkRect.y = Screen.height / 2 - watermarkRect.height / 2;
        else if (alignVertical == VerticalAlign.Bottom)
            watermarkRect.y = Screen.height - alignOffset.y * kGlobals.skinSize - watermarkRect.height;
        
        lastAlignHorizontal = alignHorizontal;
        lastAlignVertical = alignVertical;
        lastAlignOffset = alignOffset;
    }

    public virtual void OnGUI()
    {
        if (initialized && k.service.UsingOnGUI())
        {
            bool isRTL = kService.data.IsRightToLeft();
            GUI.skin = kService.skinManager.GetCurrentGUISkin();
            GUI.depth = kConstants.GUI_DEPTH_WATERMARK;
            tempColor = GUI.color;
            // While kGlobals.screenshot is set the watermark is drawn fully transparent.
            tempColor.a = kGlobals.screenshot ? 0f : currentAlpha;
            GUI.color = tempColor;

            GUILayout.BeginArea(watermarkRect, "", "Watermark");
            GUILayout.BeginHorizontal();

            // A click counts only once any fade has finished, the scene has started and the
            // watermark is drawn visible.
            if (GUILayout.Button("", "Watermark Logo"))
            if (fadingState == GUIFadingState.None && kGlobals.sceneStarted && GUI.color.a > 0f)
            {
                k.control.SetFullScreen(false);
                k.events.DoFullScreen(false);
                k.events.DoLogoClick(false);
            }

            GUILayout.EndHorizontal();
            GUILayout.EndArea();

            // Consuming input events over the watermark keeps later GUI from also receiving them,
            // while layout and repaint events pass through untouched.
            if (Event.current.type != EventType.Layout && Event.current.type != EventType.Repaint && watermarkRect.Contains(Event.current.mousePosition))
                Event.current.Use();

            tempColor = GUI.color;
            // Alpha goes back to 1, not to the value read before drawing.
            tempColor.a = 1f;
            GUI.color = tempColor;
        }
    }

    public virtual void OnDisable()
    {
        currentAlpha = 0f;
        watermarkRect = kConstants.NULLRECT;
        fadingState = GUIFadingState.None;
    }

    /// <summary>
    /// Size and position are recomputed only while the watermark is enabled and initialized.
    /// </summary>
    public virtual void OnScreenResize(object[] _params)
    {
        if (enabled && initialized)
            UpdateWatermark();
    }

    public virtual void OnScreenOrientationChanged(object[] _params)
    {
        if (enabled && initialized)
            UpdateWatermark();
    }

    public virtual void OnFullScreen(object[] _params)
    {
        // Leaves VR when the full-screen event arrives with a null or false first parameter.
        if ((_params[0] == null || (_params[0] is bool && !(bool)_params[0])) && kGlobals.vr)
            k.control.SetVR(false);
    }
}
