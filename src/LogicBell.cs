/*
 * Drives a bell demonstration with four modes. It ties an on/off switch to the ring animation, a
 * looping sound, and whether waves, colors, arrows, a notes window and an animation player are
 * shown. Entering or continuing the logic runs StartMode, which reads the shared "Kapcsolo"
 * control-button state, sets up the ring clip and overlays for the current mode, then calls that
 * mode's Setup method. A click only raises the switchClick flag. The next Update toggles
 * switchState, writes it back to the button, replays the switch animation and reruns the same
 * Setup method.
 */
using UnityEngine;

[System.Serializable]
public class LogicBell : Logic {
    //components

    public LogicBellMode mode;
    /// <summary>
    /// Played forward at speed 4 when the switch turns on and at -4 when it turns off;
    /// UpdateSwitchAnimation then holds it at its end pose.
    /// </summary>
    public Animation switchAnimation;
    /// <summary>
    /// StartMode swaps its clip between the two clips below. Every speed and time change addresses
    /// the state named after whichever clip is current, so the swap must come first.
    /// </summary>
    public Animation ringAnimation;

    public AnimationClip ringingClip;
    public AnimationClip notRingingClip;

    public AudioSource ringSoundSingle;
    public AudioSource ringSoundLooped;

    public GameObject wavesParent;
    public GameObject colorsParent;

    public GameObject arrowsParent;

    public kAnimationPlayer player;
    /// <summary>
    /// Set by SwitchClick() and consumed by the next Update, so however many clicks arrive in one
    /// frame, the switch toggles once.
    /// </summary>
    public bool switchClick = false;

    public kWindow windowNotes;

    /// <summary>
    /// Mirrors the "Kapcsolo" control button: UpdateSwitchState reads it from the button and
    /// UpdateButtonState writes it back.
    /// </summary>
    private bool switchState = false;

    public	override	void	Awake()	{
        base.Awake();
    }

    public override void DoEnterLogic(bool needReset) {
        base.DoEnterLogic(needReset);

        StartMode();
    }

    public override void DoContinueLogic() {
        base.DoContinueLogic();

        StartMode();
    }

    public override void DoExitLogic(bool needReset) {
        base.DoExitLogic(needReset);

        EndMode();
    }

    virtual public void EndMode() {
    }

    public override void DoGetCurrentQuestion() {
        base.DoGetCurrentQuestion();
    }

    public override void DoStartCurrentQuestion() {
        base.DoStartCurrentQuestion();
    }

    public override void Update() {
        base.Update();

        // Toggles the switch: an on switch passes 0 (off), an off switch passes 1 (on).
        if (switchClick)
        {
            SwitchClick(switchState == true ? 0 : 1);
            switchClick = false;
        }

        UpdateSwitchAnimation();
    }

    /// <summary>
    /// A reversed clip runs its time below zero and a forward one past its length. Clamping the
    /// time and zeroing the speed leaves the lever resting on its first or last frame instead of
    /// running on.
    /// </summary>
    virtual public void UpdateSwitchAnimation() {
        if (switchAnimation && switchAnimation.isPlaying)
        {
            AnimationState state = switchAnimation[switchAnimation.clip.name];
            if (state.time < 0)
            {
                state.time = 0;
                state.speed = 0;
            } else if (state.time > state.length) {
                state.time = state.length;
                state.speed = 0;
            }
        }
    }

    /// <summary>
    /// Only defers the toggle to Update, and does nothing while the logic is inactive.
    /// </summary>
    virtual public void SwitchClick()
    {
        if (isActive)
        {
            switchClick = true;
        }
    }

    /// <summary>
    /// Reacts only to the control button whose id is "Kapcsolo"; the first parameter must be a
    /// ControlButtonStruct or the cast throws.
    /// </summary>
    virtual public void OnControlButtonClick(object[] _params) {
        if (((ControlButtonStruct)(_params[0])).id == "Kapcsolo") {
            SwitchClick();
        }
    }

    virtual public void UpdateButtonState() {
        k.controlButtons.SetState("Kapcsolo", switchState);
    }

    virtual public void UpdateSwitchState()
    {
        switchState = k.controlButtons.GetState("Kapcsolo");
        // The sign of the speed picks the direction: +4 swings the lever to on, -4 back to off.
        switchAnimation[switchAnimation.clip.name].speed = switchState == true ? 4 : -4;
        switchAnimation.Play();
    }

    public override void ResetLogic() {
        base.ResetLogic();
    }

    public override void ResetData() {
        base.ResetData();
    }

    virtual public void OnWindowHide(object[] _params) {
        kCustomWindow window = _params[0] as kCustomWindow;
        // When the player window closes in Ring mode, the ring animation and looped sound are
        // reapplied for the current switch state.
        if (window == player && isActive && mode == LogicBellMode.Ring)
        {
            SetupRing();
        }
    }

    /// <summary>
    /// Sets the button first, so that UpdateSwitchState reads the forced value back into
    /// switchState.
    /// </summary>
    virtual public void ForceButtonState(bool state) {
        k.controlButtons.SetState("Kapcsolo", state);
        UpdateSwitchState();
    }

    virtual public void StartMode()
    {
        // Reading the button first lets Ring mode keep whatever position the button holds, while
        // the other modes force it to on below.
        UpdateSwitchState();

        switch (mode)
        {
            case LogicBellMode.Ring:

                if (windowNotes) {
                    windowNotes.Hide();
                }

                // The clip is swapped and played only when it differs, so re-entering the mode
                // does not restart an animation that is already set.
                if (ringAnimation.clip != notRingingClip) {
                    ringAnimation.clip = notRingingClip;
                    ringAnimation.Play();
                }

                SetArrowsVisible(false);

                // Ring mode keeps the animation player hidden; SetupRing alone drives the bell,
                // through animation speed and sound.
                player.Hide();
                SetupRing();
                break;

            case LogicBellMode.Slow:
                ForceButtonState(true);

                if (windowNotes) {
                    windowNotes.Hide();
                }

                if (ringAnimation.clip != ringingClip) {
                    ringAnimation.clip = ringingClip;
                    ringAnimation.Play();
                }

                SetArrowsVisible(false);

                SetupSlow();
                break;

            case LogicBellMode.Electromagnet:
                ForceButtonState(true);

                // Electromagnet is the only mode that shows the notes window; the others hide it.
                if (windowNotes) {
                    windowNotes.Show();
                }

                if (ringAnimation.clip != ringingClip) {
                    ringAnimation.clip = ringingClip;
                    ringAnimation.Play();
                }

                SetArrowsVisible(false);

                SetupElectromagnet();
                break;

            case LogicBellMode.Forces:
                ForceButtonState(true);

                if (windowNotes) {
                    windowNotes.Hide();
                }

                if (ringAnimation.clip != ringingClip) {
                    ringAnimation.clip = ringingClip;
                    ringAnimation.Play();
                }

                // Forces is the only mode that makes the arrows visible.
                SetArrowsVisible(true);

                SetupForces();
                break;
        }
    }

    virtual public void SwitchClick(int state)
    {
        // Any state other than 1 counts as off.
        switchState = state == 1 ? true : false;

        // Nothing below runs unless the switch animation, ring animation and looped sound are all
        // assigned, though switchState has already changed.
        if (switchAnimation && ringAnimation && ringSoundLooped) {
            // Writing the button before reading it back keeps switchState and the button in
            // agreement before the mode setup runs.
            UpdateButtonState();
            UpdateSwitchState();

            switch (mode) {
                case LogicBellMode.Ring:
                    SetupRing();
                    break;
                case LogicBellMode.Slow:
                    SetupSlow();
                    break;
                case LogicBellMode.Electromagnet:
                    SetupElectromagnet();
                    break;
                case LogicBellMode.Forces:
                    SetupForces();
                    break;
            }
        }
    }

    virtual public void SetupRing() {
        SetWavesVisible(false);
        SetColorsVisible(false);

        // Ring mode uses only the looped sound, so the single ring is stopped each time.
        ringSoundSingle.Stop();

        if (switchState == true)
        {
            // On: the clip runs at 40 times normal speed with the looped sound. Off: speed 0 and
            // time 0 freeze it on its first frame while it stays playing.
            ringAnimation[ringAnimation.clip.name].speed = 40f;
            ringSoundLooped.Play();
        }
        else
        {
            ringAnimation[ringAnimation.clip.name].speed = 0f;
            ringAnimation[ringAnimation.clip.name].time = 0f;
            ringSoundLooped.Stop();
        }
    }

    virtual public void SetupSlow()
    {
        // The looped sound is used only by Ring mode, so it is silenced first.
        ringSoundLooped.Stop();

        // Without a player, this method does nothing beyond stopping the sound.
        if (player)
        {
            if (switchState == true)
            {
                SetWavesVisible(true);

                SetColorsVisible(true);

                // Slow mode shows the player with animationIndex 3; Electromagnet uses 0, and
                // Forces keeps whatever index was last set.
                player.animationIndex = 3;
                player.Show();

                // Plays only when stopped, so a ring already running is not restarted.
                if (!ringAnimation.isPlaying) {
                    ringAnimation.Play();
                }
            } else
            {
                SetWavesVisible(false);

                SetColorsVisible(false);

                player.Hide();

                // Off stops the ring animation outright, unlike SetupRing, which keeps it playing
                // at speed 0.
                ringAnimation.Stop();
            }
        }
    }

    virtual public void SetupElectromagnet()
    {
        ringSoundLooped.Stop();

        if (player)
        {
            if (switchState == true)
            {
                SetWavesVisible(true);

                SetColorsVisible(true);

                player.animationIndex = 0;
                player.Show();

                if (!ringAnimation.isPlaying) {
                    ringAnimation.Play();
                }
            }
            else
            {
                SetWavesVisible(false);

                SetColorsVisible(false);

                player.Hide();

                ringAnimation.Stop();
            }
        }
    }

    virtual public void SetupForces()
    {
        ringSoundLooped.Stop();

        if (player)
        {
            if (switchState == true)
            {
                SetWavesVisible(true);

                SetColorsVisible(true);

                // No animationIndex is set here, so the player keeps the index left by the last
                // Slow or Electromagnet setup.
                player.Show();

                if (!ringAnimation.isPlaying) {
                    ringAnimation.Play();
                }
            }
            else
            {
                SetWavesVisible(false);

                SetColorsVisible(false);

                player.Hide();

                ringAnimation.Stop();
            }
        }
    }

    virtual public void SetWavesVisible(bool visible)
    {
        if (wavesParent)
        {
            // GetComponentsInChildren includes the parent's own renderer and skips inactive
            // children. Only renderers are toggled, so the objects themselves stay active.
            var renderers = wavesParent.GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                renderer.enabled = visible;
            }
        }
    }

    virtual public void SetColorsVisible(bool visible)
    {
        if (colorsParent)
        {
            var renderers = colorsParent.GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                renderer.enabled = visible;
            }
        }
    }

    /// <summary>
    /// The same renderer toggle as for waves and colors; it is called with true only in Forces
    /// mode.
    /// </summary>
    virtual public void SetArrowsVisible(bool visible) {
        if (arrowsParent)
        {
            var renderers = arrowsParent.GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                renderer.enabled = visible;
            }
        }
    }

    virtual public void ResetWaves() {
        SetWavesVisible(false);
    }

    virtual public void ResetColors() {
        SetColorsVisible(false);
    }

    /// <summary>
    /// Hides waves and colors but leaves arrows, sounds and the player as they are.
    /// </summary>
    virtual public void ResetObjects() {
        ResetWaves();
        ResetColors();
    }

    virtual public void ResetSounds()
    {
        // Only the looped sound is stopped; ringSoundSingle is left alone.
        if (ringSoundLooped)
        {
            ringSoundLooped.Stop();
        }
    }

    virtual public void ResetWindowNotes()
    {
        if (windowNotes)
        {
            windowNotes.Hide();
        }
    }

    /// <summary>
    /// Adds hiding the notes window to the base window reset.
    /// </summary>
    override public void ResetWindows() {
        base.ResetWindows();

        ResetWindowNotes();
    }

    virtual public void ResetPlayer() {
        if (player)
        {
            player.Hide();
        }
    }
}
