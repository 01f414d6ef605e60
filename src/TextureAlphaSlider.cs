/*
 * Fades the material alpha of a set of renderers over fadeLength seconds as a kPlayer with a GUI
 * slider. Content rebuilds the slider position from the current alpha, advances it while playing
 * and takes user drags. When time changes, Content writes time / fadeLength back as alpha. Outside
 * OnGUI mode the alpha is inverted, so the timeline runs backwards there. The player starts paused
 * and rewinds whenever it is enabled.
 */
using UnityEngine;

[System.Serializable]
public class TextureAlphaSlider : kPlayer
{
    public float fadeLength = 4.0f;
    public Renderer[] textureRenderers = new Renderer[0];
    public bool autorewind;

    private float currentFade;
    private Color tempColor;

    //----------------------------------------------
    // Awake
    //----------------------------------------------

    public override void Awake()
    {
        base.Awake();

        // The player starts paused and only begins fading after a button click or a Play call.
        state = PlayerState.Paused;
        uptime = 9999.0f;
    }

    //----------------------------------------------
    // OnEnable
    //----------------------------------------------

    public override void OnEnable()
    {
        base.OnEnable();

        // Rewinding on enable puts the fade at its start, with the textures transparent.
        Rewind();
    }

    //----------------------------------------------
    // OnDisable
    //----------------------------------------------

    public override void OnDisable()
    {
        base.OnDisable();
    }

    //----------------------------------------------
    // SetAlpha
    //----------------------------------------------

    public virtual void SetAlpha(object[] _params)
    {
        float alpha = System.Convert.ToSingle(_params[0]);

        // This overload inverts first because the float overload inverts again outside OnGUI mode,
        // so the passed value ends up as the alpha: 0.3 becomes 0.7, then 0.3.
        if(!k.service.UsingOnGUI()) alpha = 1.0f - alpha;

        SetAlpha(alpha);
    }

    //----------------------------------------------
    // SetAlpha
    //----------------------------------------------

    public virtual void SetAlpha(float alpha)
    {
        // Outside OnGUI mode, a fraction of 1 gives alpha 0. Reading .material gives each renderer
        // its own material instance, so fading one renderer does not touch shared assets.
        if(!k.service.UsingOnGUI()) alpha = 1.0f - alpha;

        int i = 0;

        i = 0;
        while(i < textureRenderers.Length)
        {
            tempColor = textureRenderers[i].material.color;
            tempColor.a = alpha;

            textureRenderers[i].material.color = tempColor;
            i++;
        }
    }

    //----------------------------------------------
    // DoButtonClick
    //----------------------------------------------

    public override void DoButtonClick()
    {
        base.DoButtonClick();

        // A click toggles play and pause; a click while paused at or past the end rewinds first, a
        // check Play also makes.
        if(state == PlayerState.Playing)    Pause();
        else if(state == PlayerState.Paused)
        {
            if(time >= fadeLength)  Rewind();
            Play();
        }

        ResetUptimeTimer();
    }

    //----------------------------------------------
    // Update
    //----------------------------------------------

    public override void Update()
    {
        base.Update();
    }

    //----------------------------------------------
    // Content
    //----------------------------------------------

    protected override void Content(bool isRTL, Event eventReference)
    {
        int i = 0;

        base.Content(isRTL, eventReference);

        if(state == PlayerState.Playing || state == PlayerState.Paused)
        {
            // The button acts only when shown, when the player is opaque and after the scene has
            // started.
            if(showButton && GUILayout.Button("", GetCurrentButtonStyle(isRTL)) && IsOpaque() && kGlobals.sceneStarted)  DoButtonClick();

            // Cache alpha
            float alpha = 0.0f;

            i = 0;
            while(i < textureRenderers.Length)
            {
                // With several renderers, the last one that has a material sets the cached alpha.
                if(textureRenderers[i].material) alpha = textureRenderers[i].material.color.a;

                i++;
            }

            // Example: fadeLength 4 and alpha 0.5 give a slider position of 2, plus one frame's
            // deltaTime while playing.
            currentFade = alpha * fadeLength;
            if(state == PlayerState.Playing)    currentFade += Time.deltaTime;

            float temp = GUILayout.HorizontalSlider(currentFade, 0.0f, fadeLength, "Player Slider", "Player Slider Thumb");

            if(kGlobals.sceneStarted)
            {
                // When opaque, a dragged slider value becomes time; otherwise time follows the
                // alpha-derived position, and lastTime is synced so no alpha write happens below.
                if(IsOpaque())  time = temp;
                else
                {
                    time = currentFade;
                    lastTime = time;
                }
            }

            // Ended
            if(state == PlayerState.Playing && time >= fadeLength)
            {
                // Reaching fadeLength while playing pauses; with autorewind, time first drops to
                // 0, and the write below then applies the alpha for time 0.
                if(autorewind)  time = 0.0f;
                Pause();
                ResetVisibility();
            }

            // Alpha is written only when time has moved since the last write; fadeLength 4 and
            // time 1 give SetAlpha(0.25).
            if(lastTime != time)
            {
                lastTime = time;
                SetAlpha(time / fadeLength);
            }

            isGUIChanged = GUI.changed;
            if(isGUIChanged)    ResetUptimeTimer();
        }
    }

    //----------------------------------------------
    // SetAlpha
    //----------------------------------------------

    public virtual void SetAlpha()
    {
        SetAlpha(time / fadeLength);
    }

    //----------------------------------------------
    // ResetPlayer
    //----------------------------------------------

    public override void ResetPlayer()
    {
        base.ResetPlayer();

        // The player is forced back to paused after the base reset, matching its state after
        // Awake.
        state = PlayerState.Paused;
    }

    //----------------------------------------------
    // Rewind
    //----------------------------------------------

    public override void Rewind()
    {
        base.Rewind();

        // The fade starts at time 0 on the OnGUI slider; the GUI hierarchy slider runs backwards,
        // so its start is time fadeLength.
        SetTime(k.service.UsingOnGUI() ? 0.0f : fadeLength);

        SetAlpha();
    }

    //----------------------------------------------
    // Play
    //----------------------------------------------

    public override void Play()
    {
        // Playing from the end restarts the fade from the beginning.
        if(time >= fadeLength)  Rewind();

        base.Play();
    }

    //----------------------------------------------
    // Pause
    //----------------------------------------------

    public override void Pause()
    {
        base.Pause();
    }

    //----------------------------------------------
    // GetGUIHierarchyWindowType
    //----------------------------------------------

    public override System.Type GetGUIHierarchyWindowType()
    {
        return typeof(GUIHierarchyWindowTextureAlphaSlider);
    }
}
