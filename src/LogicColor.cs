/*
 * Lets the player choose one of several colours, plays the animation clips that belong to the
 * choice and shows the resulting seen colour. Each LogicColorData entry has an active flag that
 * the palette click or ButtonColorClick can set, and Update compares it with lastActive to make
 * one entry current, or none (-1), before reselecting clips and restarting the animations. A
 * corner button switches each camera between two culling masks and fades between two texts. Every
 * frame GetSeenColor is written into a 1x1 texture that OnGUI draws and that a WindowLogicColor,
 * if one exists, receives. Rects are given from the screen's left and bottom edges and are scaled
 * on skin change.
 */
using System;
using UnityEngine;

/// <summary>
/// One selectable colour: a name matched by ButtonColorClick, candidate clips, a palette overlay,
/// selection flags and the colour.
/// </summary>
[Serializable]
public class LogicColorData
{
    public string name;

    /// <summary>
    /// Candidate clips in order of preference; SetupAnimations uses the first one that each
    /// Animation has a state for.
    /// </summary>
    public AnimationClip[] clips = new AnimationClip[0];

    /// <summary>
    /// Drawn over the palette while active, and used as a hit mask: a fully opaque pixel under a
    /// click toggles this entry.
    /// </summary>
    public Texture2D paletteElement = null;

    /// <summary>
    /// active is the requested state and lastActive is what Update last processed; they differ only
    /// until the next active Update.
    /// </summary>
    public bool active = false;
    public bool lastActive = false;

    /// <summary>
    /// When a corner button exists, only whether each channel is above 0 matters to GetSeenColor.
    /// </summary>
    public Color color = new Color(0, 0, 0, 1);

    public TemplateEvent triggerEvent;
}

/// <summary>
/// A camera and the two culling masks the corner button switches between.
/// </summary>
[Serializable]
public class LogicColorCameraData
{
    public Camera camera = null;

    public LayerMask lightOnMask;

    public LayerMask lightOffMask;
}

[Serializable]
public class LogicColorTextData
{
    public kText2D textLightOn = null;

    /// <summary>
    /// Target alphas; UpdateTexts moves each text's alpha toward them every frame.
    /// </summary>
    public float textLightOnAlpha = 0;

    public kText2D textLightOff = null;

    public float textLightOffAlpha = 0;

    public kText2D textColor = null;

    public kText2D textPerception = null;

    /// <summary>
    /// Lerp factor per second: at 60 fps, 10 × 0.0167 ≈ 0.17 of the remaining distance per frame.
    /// </summary>
    public float fadeSpeed = 10;
}

[Serializable]
public class LogicColor : Logic
{
    public Animation[] animations = new Animation[0];

    /// <summary>
    /// Start time per Animation index used by RestartAnimations; Awake makes it at least as long as
    /// animations.
    /// </summary>
    public float[] clipTimeOffsets = new float[0];

    /// <summary>
    /// Used instead of a colour's clips when no colour is current.
    /// </summary>
    public AnimationClip[] defaultClips = new AnimationClip[0];

    public LogicColorData[] colorData = new LogicColorData[0];

    public bool guiOn = false;

    public Texture2D palette = null;

    /// <summary>
    /// x is measured from the screen's left edge and y from the bottom edge to the rect's lower
    /// side; OnSkinChanged rescales it from originalPaletteRect.
    /// </summary>
    public Rect paletteRect = new Rect(10, 160, 170, 155);

    /// <summary>
    /// Index into colorData of the chosen colour, or -1 for none.
    /// </summary>
    public int currentIndex = 0;

    public LogicColorCameraData[] cameraData = new LogicColorCameraData[0];

    public LogicColorTextData textData = new LogicColorTextData();

    /// <summary>
    /// Channel levels used by GetSeenColor while the corner button is off: highSaturation for
    /// channels above 0, lowSaturation for the rest.
    /// </summary>
    public float highSaturation = 0.3f;

    public float lowSaturation = 0.25f;

    public Rect perceptionRect = new Rect(0, 380, 93, 50);

    public CornerButton cornerButton;

    public Texture2D perceptionBackgroundTexture = null;

    /// <summary>
    /// Unscaled rects captured in Awake, so repeated skin changes scale from the same base instead
    /// of compounding.
    /// </summary>
    protected Rect originalPaletteRect = new Rect(0, 0, 0, 0);
    protected Rect originalPerceptionRect = new Rect(0, 0, 0, 0);

    protected WindowLogicColor windowLogicColor = null;

    /// <summary>
    /// Corner button state last applied to cameras and texts; OnCameraFadingIn inverts it to force
    /// a reapply.
    /// </summary>
    protected bool cornerButtonState = false;
    protected Texture2D perceptionTexture = null;

    public override void Awake()
    {
        int i = 0;

        // Captured before base.Awake so the originals are the authored values.
        this.originalPaletteRect = this.paletteRect;
        this.originalPerceptionRect = this.perceptionRect;

        base.Awake();

        // The entry at currentIndex is marked active with lastActive false, so the first active
        // Update adopts it and sets up its clips; an out-of-range index leaves every entry
        // inactive.
        for (i = 0; i < this.colorData.Length; i++)
        {
            if (i == this.currentIndex)
            {
                this.colorData[i].active = true;
                this.colorData[i].lastActive = false;
            }
            else
            {
                this.colorData[i].active = false;
                this.colorData[i].lastActive = false;
            }
        }

        // Replacing the array sets every offset to 0, but guarantees RestartAnimations can index
        // it by animation.
        if (this.clipTimeOffsets.Length < this.animations.Length)
        {
            this.clipTimeOffsets = new float[this.animations.Length];
        }

        // Looked up once; stays null when the scene has no WindowLogicColor, and
        // UpdatePerceptionTexture then skips it.
        this.windowLogicColor = UnityEngine.Object.FindObjectOfType<WindowLogicColor>();
    }

    public virtual void UpdateCornerButton()
    {
        int i = 0;

        // Acts only when the button state differs from the last applied one; with an empty
        // cameraData the text targets are left unchanged.
        if (this.cornerButton && this.cornerButton.state != this.cornerButtonState)
        {
            for (i = 0; i < this.cameraData.Length; i++)
            {
                if (this.cornerButton.state)
                {
                    this.cameraData[i].camera.cullingMask = (int)this.cameraData[i].lightOnMask;
                    this.textData.textLightOnAlpha = 1;
                    this.textData.textLightOffAlpha = 0;
                }
                else
                {
                    this.cameraData[i].camera.cullingMask = (int)this.cameraData[i].lightOffMask;
                    this.textData.textLightOnAlpha = 0;
                    this.textData.textLightOffAlpha = 1;
                }
            }

            this.RestartAnimations();

            this.cornerButtonState = this.cornerButton.state;
        }
    }

    /// <summary>
    /// Each text's alpha moves part of the way to its target per frame; alpha 0, target 1, dt 0.02
    /// and fadeSpeed 10 give 0.2, then 0.36.
    /// </summary>
    public virtual void UpdateTexts()
    {
        this.textData.textLightOn.textColor.a = Mathf.Lerp(this.textData.textLightOn.textColor.a, this.textData.textLightOnAlpha, Time.deltaTime * this.textData.fadeSpeed);

        this.textData.textLightOff.textColor.a = Mathf.Lerp(this.textData.textLightOff.textColor.a, this.textData.textLightOffAlpha, Time.deltaTime * this.textData.fadeSpeed);

        if (isActive == true)
        {
            this.textData.textColor.visible = true;
            this.textData.textPerception.visible = true;
        }
        else
        {
            this.textData.textColor.visible = false;
            this.textData.textPerception.visible = false;
        }

        // The two light texts are hidden while no colour is chosen.
        if (this.currentIndex == -1)
        {
            this.textData.textLightOn.visible = false;
            this.textData.textLightOff.visible = false;
        }
        else
        {
            this.textData.textLightOn.visible = true;
            this.textData.textLightOff.visible = true;
        }
    }

    /// <summary>
    /// Inverting the stored state makes the next UpdateCornerButton see a change and reapply masks
    /// and text targets; the animations also restart at once. Needs cornerButton to be set.
    /// </summary>
    public virtual void OnCameraFadingIn(params object[] _params)
    {
        this.cornerButtonState = !this.cornerButton.state;
        this.RestartAnimations();
    }

    /// <summary>
    /// Clips are chosen before playing, so Play starts the clip of the current colour.
    /// </summary>
    public override void DoEnterLogic(bool needReset)
    {
        base.DoEnterLogic(needReset);

        this.SetupAnimations();
        this.StartAnimations();
    }

    public override void DoContinueLogic()
    {
        base.DoContinueLogic();

        this.SetupAnimations();
        this.StartAnimations();
    }

    /// <summary>
    /// For each Animation, the current colour's clips (or defaultClips when none is chosen) are
    /// tried in order, and the first one the Animation has a state for becomes its clip; with no
    /// match the clip stays as it was.
    /// </summary>
    public virtual void SetupAnimations()
    {
        int i = 0;
        int j = 0;

        for (i = 0; i < this.animations.Length; i++)
        {
            var success = false;

            if (this.currentIndex > -1)
            {
                for (j = 0; j < this.colorData[this.currentIndex].clips.Length; j++)
                {
                    foreach (AnimationState state in this.animations[i])
                    {
                        if (state.clip == this.colorData[this.currentIndex].clips[j])
                        {
                            this.animations[i].clip = this.colorData[this.currentIndex].clips[j];
                            success = true;
                        }

                        if (success) break;
                    }

                    if (success) break;
                }
            }
            else
            {
                for (j = 0; j < this.defaultClips.Length; j++)
                {
                    foreach (AnimationState state in this.animations[i])
                    {
                        if (state.clip == this.defaultClips[j])
                        {
                            this.animations[i].clip = this.defaultClips[j];
                            success = true;
                        }

                        if (success) break;
                    }

                    if (success) break;
                }
            }
        }
    }

    public virtual void StartAnimations()
    {
        int i = 0;

        for (i = 0; i < this.animations.Length; i++)
        {
            this.animations[i].Play();
        }
    }

    /// <summary>
    /// Plays each animation and then jumps it to its offset; this relies on every Animation having
    /// a clip.
    /// </summary>
    public virtual void RestartAnimations()
    {
        int i = 0;

        for (i = 0; i < this.animations.Length; i++)
        {
            this.animations[i].Play();
            this.animations[i][this.animations[i].clip.name].time = this.clipTimeOffsets[i];
        }
    }

    public override void DoGetCurrentQuestion()
    {
        base.DoGetCurrentQuestion();
    }

    public override void DoStartCurrentQuestion()
    {
        base.DoStartCurrentQuestion();
    }

    public override void Update()
    {
        int i = 0;
        int j = 0;

        base.Update();

        // Selection changes are handled only while the logic is active, but the corner button and
        // texts below update every frame.
        if (this.isActive)
        {
            for (i = 0; i < this.colorData.Length; i++)
            {
                // Example: entry 2 is current and entry 4 gets active; index 2 shows no change,
                // index 4 does, so it becomes current and entry 2 is cleared. Clicking entry 4
                // again clears it and sets currentIndex to -1.
                if (this.colorData[i].active != this.colorData[i].lastActive)
                {
                    if (this.colorData[i].active)
                    {
                        this.currentIndex = i;

                        // Clearing both flags on the other entries keeps at most one entry active
                        // and stops later iterations from seeing a change.
                        for (j = 0; j < this.colorData.Length; j++)
                        {
                            if (j != i)
                            {
                                this.colorData[j].active = false;
                                this.colorData[j].lastActive = false;
                            }
                        }

                        this.colorData[i].lastActive = true;
                    }
                    else
                    {
                        this.currentIndex = -1;

                        for (j = 0; j < this.colorData.Length; j++)
                        {
                            this.colorData[j].active = false;
                            this.colorData[j].lastActive = false;
                        }
                    }

                    this.SetupAnimations();
                    this.RestartAnimations();
                }
            }
        }

        this.UpdateCornerButton();
        this.UpdateTexts();

        // The 1x1 texture is refreshed on every frame.
        this.UpdatePerceptionTexture();
    }

    /// <summary>
    /// A name that matches sets that entry active and Update finishes the selection. "magas" and
    /// "alacsony" set the corner button state to true and false. Any other string clears every
    /// active flag, and Update then turns the current entry off and sets currentIndex to -1.
    /// </summary>
    public virtual void ButtonColorClick(params object[] _params)
    {
        int i = 0;
        string inString   = Convert.ToString(_params[0]);
        bool   foundColor = false;

        for (i = 0; i < this.colorData.Length; i++)
        {
            if (this.colorData[i].name == inString)
            {
                this.colorData[i].active = true;
                foundColor               = true;
                break;
            }
        }

        if (foundColor == false)
        {
            if (inString == "magas")
            {
                foundColor = true;
                this.cornerButton.state = true;
            }
            if (inString == "alacsony")
            {
                foundColor = true;
                this.cornerButton.state = false;
            }
        }

        if (foundColor == false)
        {
            for (i                                       = 0; i < this.colorData.Length; i++)
                this.colorData[i].active                 = false;
        }
        
    }

    public virtual void OnGUI()
    {
        int i = 0;

        if (this.isActive && this.guiOn)
        {
            // Converts the bottom-based rect to GUI's top-based coordinates; with
            // kScreen.rect.bottom 600, y 160 and height 155 the top is 285.
            var paletteRectMirrorY = new Rect(kScreen.rect.left + this.paletteRect.x, kScreen.rect.bottom - (this.paletteRect.y + this.paletteRect.height), this.paletteRect.width, this.paletteRect.height);

            if (this.palette)
            {
                GUI.DrawTexture(paletteRectMirrorY, this.palette);
            }

            for (i = 0; i < this.colorData.Length; i++)
            {
                if (this.colorData[i].paletteElement && this.colorData[i].active)
                {
                    GUI.DrawTexture(paletteRectMirrorY, this.colorData[i].paletteElement);
                }
            }

            if (Event.current.type == EventType.MouseDown)
            {
                if (paletteRectMirrorY.Contains(Event.current.mousePosition))
                {
                    // The point is flipped on both axes, scaled to texture pixels and x is flipped
                    // back, so x keeps its direction and y counts from the bottom; a 170x155 rect
                    // over a 340x310 texture maps a click at (10,5) to (20,300).
                    var mousePos = Event.current.mousePosition - new Vector2(paletteRectMirrorY.x, paletteRectMirrorY.y);

                    mousePos.x = paletteRectMirrorY.width - mousePos.x;
                    mousePos.y = paletteRectMirrorY.height - mousePos.y;

                    mousePos.x = mousePos.x * (this.palette.width / paletteRectMirrorY.width);
                    mousePos.y = mousePos.y * (this.palette.height / paletteRectMirrorY.height);

                    mousePos.x = this.palette.width - mousePos.x;

                    for (i = 0; i < this.colorData.Length; i++)
                    {
                        // Dividing by width plus 0.00001 keeps a click on the far edge just under
                        // 1 rather than exactly 1. Only the first overlay with a fully opaque
                        // pixel there toggles, because of the break.
                        if (this.colorData[i].paletteElement && this.colorData[i].paletteElement.GetPixelBilinear((mousePos.x) / (this.palette.width + 0.00001f), (mousePos.y) / (this.palette.height + 0.00001f)).a == 1.0f)
                        {
                            this.colorData[i].active = !this.colorData[i].active;

                            break;
                        }
                    }
                }
            }

            // The texture exists after the first Update; the background is drawn 1 pixel larger on
            // each side to form a border.
            if (this.perceptionTexture)
            {
                var perceptionRectMirrorY = new Rect(kScreen.rect.left + this.perceptionRect.x, kScreen.rect.bottom - (this.perceptionRect.y + this.perceptionRect.height), this.perceptionRect.width, this.perceptionRect.height);

                if (this.perceptionBackgroundTexture)
                {
                    var border = 1;

                    GUI.DrawTexture(new Rect(perceptionRectMirrorY.x - border, perceptionRectMirrorY.y - border, perceptionRectMirrorY.width + (border * 2), perceptionRectMirrorY.height + (border * 2)), this.perceptionBackgroundTexture);
                }

                GUI.DrawTexture(perceptionRectMirrorY, this.perceptionTexture);
            }
        }
    }

    /// <summary>
    /// Creates the 1x1 texture once and rewrites its single pixel; Apply uploads the change, and
    /// the window receives the same texture instance.
    /// </summary>
    public virtual void UpdatePerceptionTexture()
    {
        if (!this.perceptionTexture)
        {
            this.perceptionTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        }

        this.perceptionTexture.SetPixel(0, 0, this.GetSeenColor());
        this.perceptionTexture.Apply();

        if (this.windowLogicColor)
        {
            this.windowLogicColor.image = this.perceptionTexture;
        }
    }

    /// <summary>
    /// Without a corner button the stored colour is returned. With one, each channel above 0
    /// becomes 1 when on and highSaturation when off, and the rest become 0 or lowSaturation, so
    /// (1,0.5,0) gives (1,1,0) when on and (0.3,0.3,0.25) when off. Alpha is kept.
    /// </summary>
    public virtual Color GetSeenColor()
    {
        if (this.currentIndex > -1)
        {
            Color color = this.colorData[this.currentIndex].color;

            if (this.cornerButton)
            {
                var sat = this.cornerButton.state ? 1f : this.highSaturation;
                var n_sat = this.cornerButton.state ? 0f : this.lowSaturation;

                color.r = color.r > 0 ? sat : n_sat;
                color.g = color.g > 0 ? sat : n_sat;
                color.b = color.b > 0 ? sat : n_sat;
            }

            return color;
        }
        else
        {
            return Color.black;
        }
    }

    public override void ResetLogic()
    {
        base.ResetLogic();
    }

    public override void ResetData()
    {
        base.ResetData();
    }

    public override void ResetWindows()
    {
    }

    public virtual void ResetWindowQuiz()
    {
    }

    /// <summary>
    /// Scales from the unscaled originals; skinSize 2 turns the palette's 10,160,170,155 into
    /// 20,320,340,310.
    /// </summary>
    public virtual void OnSkinChanged()
    {
        this.paletteRect.x = this.originalPaletteRect.x * kGlobals.skinSize;
        this.paletteRect.y = this.originalPaletteRect.y * kGlobals.skinSize;
        this.paletteRect.width = this.originalPaletteRect.width * kGlobals.skinSize;
        this.paletteRect.height = this.originalPaletteRect.height * kGlobals.skinSize;

        this.perceptionRect.x = this.originalPerceptionRect.x * kGlobals.skinSize;
        this.perceptionRect.y = this.originalPerceptionRect.y * kGlobals.skinSize;
        this.perceptionRect.width = this.originalPerceptionRect.width * kGlobals.skinSize;
        this.perceptionRect.height = this.originalPerceptionRect.height * kGlobals.skinSize;
    }
}
