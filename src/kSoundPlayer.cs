/*
 * Plays one chosen entry of a list of sound groups in sync, using a hidden Animation whose clip
 * time serves as the shared playhead. Selecting an entry resets it and starts loading any external
 * audio. Update polls until loading ends, then measures the length from the longest clip, shapes
 * the animation, and plays or pauses. Each frame the animation time is copied into time, and
 * reaching the end rewinds, loops or pauses. Slider seeks freeze the sounds and move the
 * animation, and the sounds are re-synced once touches end, sometimes through delayed Invoke
 * calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Debug = RenderSharp.Debug;

[AddComponentMenu("Teltatix Assets NG/Players/SoundPlayer")]
[Serializable]
public class kSoundPlayer : kPlayer
{
    #region Public properties
    public SoundListItem[] soundList = new SoundListItem[1];

    public int soundIndex;
    #endregion

    #region Protected variables
    /// <summary>
    /// Set once every external audio of the current item reports completion, and cleared whenever
    /// an item is selected, so Update runs the length setup again for each new item.
    /// </summary>
    protected bool externalsCompleted;
    protected SoundListItem currentItem;
    /// <summary>
    /// Index last applied. Update compares it with soundIndex, so changing soundIndex at runtime
    /// switches the item on the next frame.
    /// </summary>
    protected int lastSoundIndex;
    /// <summary>
    /// Hidden Animation built in Start. Its clip time is the shared clock, and setting its speed to
    /// 0 or 1 is how playback is frozen or run.
    /// </summary>
    protected new Animation leadAnimation;
    protected bool sliderThumbMoved;
    protected bool isDragging;
    protected new float sliderTime;
    /// <summary>
    /// True while a seek from the slider or an outside caller is in progress. UpdateGUI clears it
    /// once no touches remain, and that triggers the resync.
    /// </summary>
    protected bool remoteInput;
    #endregion

    #region MonoBehaviour callbacks
    public override void Awake()
    {
        // Matching the two indices here means Update sees no pending change, so the first item is
        // chosen by OnEnable.
        lastSoundIndex = soundIndex;
        base.Awake();
    }

    public virtual void Start()
    {
        CreateLeadAnimation();
    }

    public override void Update()
    {
        if (!externalsCompleted && currentItem != null)
        {
            externalsCompleted = AreExternalsCompleted();
            if (externalsCompleted)
            {
                SetupLength();
                // SetupLength assigns longestSound only when it finds a usable source. Without
                // one, the item is neither played nor paused.
                if (currentItem.longestSound)
                {
                    SetupLeadAnimation(length);
                    if (currentItem.autoplay)
                    {
                        Play();
                    }
                    else
                    {
                        SetState(PlayerState.Paused);
                    }
                }
            }
        }

        if (lastSoundIndex != soundIndex)
        {
            SetCurrentItem(soundIndex);
        }

        base.Update();

        // Updating hierarchy window sliders and callbacks
        if (currentItem != null && guiHierarchyWindowPlayer != null)
        {
            guiHierarchyWindowPlayer.SetTime(time, length, currentItem.startTime, currentItem.endTime);
            guiHierarchyWindowPlayer.SetTimeString(FormatTime(time - currentItem.startTime), FormatTime(length));
        }

        UpdateGUI();
    }

    public virtual void UpdateGUI() 
    {
        // When all touches have lifted after a seek, the sounds and animation restart at the
        // chosen time. Clearing remoteInput afterwards makes this happen once per seek.
        if (Input.touchCount == 0)
        {
            if (remoteInput)
            {
                UnfreezeAnimation();
                SetLeadAnimationTime();
                SetSoundsTime();
            }
            remoteInput = false;
        }
        
        // time follows the animation clock, which advances only while its speed is 1.
        currentTime = leadAnimation[leadAnimation.clip.name].time;
        time = currentTime;
        
        // The animation may be estimated imperfectly, so at the end of the sound reset the sounds and animation manually. 
        if (state == PlayerState.Playing && time >= currentItem.startTime + length)
        {
            // Example: with startTime 2 and length 5, once time reaches 7 it jumps back to 2. With
            // autorewind but no loop it then pauses there, while loop keeps playing.
            if (currentItem.loop || currentItem.autorewind)
            {
                time = currentItem.startTime;
                lastTime = time;
                SetLeadAnimationTime();
                SetSoundsTime(true);

                if (currentItem.autorewind && !currentItem.loop)
                {
                    Pause();
                    ResetVisibility();
                }
            }
            else
            {
                Pause();
                ResetVisibility();
            }
        }
    }
    #endregion

    #region Public methods
    public override void SetTime(float _time)
    {
        // Moving the time slider will always freeze the audio.
        // For proper estimate times the remote input is bool cached. 
        if (!remoteInput)
        {
            FreezeAnimation();
        }
        remoteInput = true;

        // Out-of-range seeks still freeze playback but change nothing else. For example, with a
        // range of 2 to 7, SetTime(8) returns here.
        if (currentItem == null || !leadAnimation || _time < currentItem.startTime || _time > currentItem.endTime)
        {
            return;
        }

        // Drops any pending delayed SetSoundsTimeImmediate so it cannot overwrite this seek.
        CancelInvoke();

        // Setting the animation clock to the same time, so it can estimate every sound positions in every case. 
        // This will give opportunity to estimate every sound easily.
        leadAnimation[leadAnimation.clip.name].time = _time;

        // Updating sound items.
        for (int i = 0; i < currentItem.sounds.Length; i++)
        {
            if (currentItem.sounds[i] && currentItem.sounds[i].clip)
            {
                currentItem.sounds[i].time = _time;
            }
        }
        base.SetTime(_time);
    }

    public virtual float GetRelativeTime()
    {
        // Time measured from the item's start, or 0 when no item is selected.
        float result = 0;
        if (currentItem != null)
        {
            result = time - currentItem.startTime;
        }
        return result;
    }

    public virtual bool HasItems()
    {
        return soundList.Length > 0;
    }

    public override void Play()
    {
        if (currentItem == null || !leadAnimation)
        {
            return;
        }

        // hasSource only decides whether the play event is raised. Starting the sources is left to
        // UnfreezeAnimation.
        bool hasSource = false;

        // Is there any source to play?
        for (int i = 0; i < currentItem.sounds.Length; i++)
        {
            if (currentItem.sounds[i] && currentItem.sounds[i].clip)
            {
                hasSource = true;
                break;
            }
        }

        base.Play();
        // Must follow base.Play, because UnfreezeAnimation does nothing unless state is already
        // Playing.
        UnfreezeAnimation();

        if (hasSource)
        {
            kService.events.DoSoundPlayerPlay(currentItem);
        }
    }

    public virtual void UnfreezeAnimation()
    {
        if (state != PlayerState.Playing || currentItem == null || !leadAnimation)
        {
            return;
        }

        bool hasSource = false;

        CancelInvoke();

        // If there is a source to play, play it.
        for (int i = 0; i < currentItem.sounds.Length; i++)
        {
            if (currentItem.sounds[i] && currentItem.sounds[i].clip)
            {
                currentItem.sounds[i].Play();
                hasSource = true;
            }
        }

        // Updating the animation and unmute the sound.
        if (hasSource)
        {
            leadAnimation[leadAnimation.clip.name].speed = 1;
            UnmuteSound();
        }
    }

    public override void Pause()
    {
        if (currentItem != null && leadAnimation)
        {
            // base.Pause changes state first, so later resyncs treat the sources as paused and do
            // not restart them.
            base.Pause();
            FreezeAnimation();
            // Play pause event
            kService.events.DoSoundPlayerPause(currentItem);
        }
    }

    // Pausing animation, and sounds.
    public virtual void FreezeAnimation()
    {
        if (currentItem == null || !leadAnimation)
        {
            return;
        }

        CancelInvoke();

        // Speed 0 stops the clock without moving its time, so a later Play continues from the same
        // position.
        leadAnimation[leadAnimation.clip.name].speed = 0;
        for (int i = 0; i < currentItem.sounds.Length; i++)
        {
            // As in the other loops, a null AudioSource entry is checked here before .clip is
            // read.
            if (currentItem != null && currentItem.sounds[i] && currentItem.sounds[i].clip)
            {
                currentItem.sounds[i].Pause();
            }
        }
    }

    // Rewinding to the start of the item
    public override void Rewind()
    {
        if (currentItem != null)
        {
            time = currentItem.startTime;
            lastTime = time;
            SetLeadAnimationTime();
            // Passing true syncs the sources immediately, so they jump to the start whether
            // playing or paused.
            SetSoundsTime(true);
        }
    }

    // Event handler
    public virtual void SetSoundIndex(object[] _params)
    {
        if (_params.Length == 0)
        {
            return;
        }
        // The first parameter is converted to an int and applied at once. An empty array changes
        // nothing.
        soundIndex = Convert.ToInt32(_params[0]);
        SetCurrentItem(soundIndex);
    }

    public override void ResetPlayer()
    {
        // Cancelling first keeps a delayed resync from firing after the reset.
        CancelInvoke();
        base.ResetPlayer();
        ResetLeadAnimation();
        ResetListItems();
    }
    #endregion

    #region Protected & Private methods
    protected virtual void CreateLeadAnimation()
    {
        // If loading fails, an error is logged and leadAnimation stays unset. Play, Pause, SetTime
        // and the GUI then return early.
        GameObject go = Instantiate(Resources.Load("Prefabs/Sound Player/Sound Player Lead Animation")) as GameObject;

        if (go)
        {
            // Including the owner's name keeps the helpers of several players distinguishable.
            go.name = "Sound Player Lead Animation (" + gameObject.name + ")";
            kService.temporary.Attach(go);

            leadAnimation = go.GetComponent<Animation>();
        }

        if (!go || !leadAnimation)
        {
            Debug.LogError(kLogMessages.ERR_SOUND_PLAYER_LEAD_ANIMATION_CREATE_FAILED, this);
        }
    }

    protected virtual void SetCurrentItem(int itemIndex)
    {
        // Clear sources for old item.
        if (currentItem != null)
        {
            // The old item is reset before anything else, so its sources are cleared even if the
            // new index is rejected.
            currentItem.ResetItem();
        }

        currentItem = null;
        externalsCompleted = false;
        // Recording the index before validation stops Update from retrying an invalid index every
        // frame. For example, index 3 on a three-entry list logs once and leaves no current item.
        lastSoundIndex = itemIndex;

        if (HasItems() && itemIndex >= 0 && itemIndex < soundList.Length)
        {
            SoundListItem currentItem = soundList[soundIndex];
            this.currentItem = currentItem;
            currentItem.ResetItem();
            // Only starts the loads. Update later polls AreExternalsCompleted and finishes the
            // setup.
            LoadExternals();

            if (currentItem == null || !currentItem.HasSoundAttached())
            {
                Debug.LogError(kLogMessages.ERR_SOUND_PLAYER_INVALID_ITEM, this);
                return;
            }
        }
        else
        {
            Debug.LogError(kLogMessages.ERR_SOUND_PLAYER_INVALID_INDEX, this);
        }
    }

    // Resetting items
    protected virtual void ResetListItems()
    {
        for (int i = 0; i < soundList.Length; i++)
        {
            soundList[i].ResetItem();
        }
    }

    // Resetting lead animation.
    protected virtual void ResetLeadAnimation()
    {
        if (leadAnimation)
        {
            AnimationState state = leadAnimation[leadAnimation.clip.name];
            // Clearing the curves, with time and speed at 0, leaves a playing but stationary
            // clock.
            leadAnimation.clip.ClearCurves();
            state.time = 0;
            state.speed = 0;
            state.wrapMode = WrapMode.PingPong;
            leadAnimation.Play();
        }
    }

    protected virtual void SetupLeadAnimation(float _length)
    {
        if (leadAnimation && currentItem != null)
        {
            AnimationState state = leadAnimation[leadAnimation.clip.name];
            leadAnimation.clip.ClearCurves();
            // The flat curve exists only to give the clip a duration. For example, a _length of 5
            // yields a 5-second clip whose value stays 0.
            leadAnimation.clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0, 0, _length, 0));
            state.time = currentItem.startTime;
            state.speed = 0;
            state.wrapMode = WrapMode.PingPong;
            leadAnimation.Play();
        }
    }

    // Setting lead animation position.
    protected virtual void SetLeadAnimationTime()
    {
        if (leadAnimation)
        {
            leadAnimation[leadAnimation.clip.name].time = time;
        }
    }

    // Lookup the longest audio clip for setting global time.   
    protected virtual void SetupLength()
    {
        // Starting from 0 means that, when no source is found, length stays 0 and the error below
        // is logged.
        SetLength(0);

        if (currentItem != null)
        {
            // Get the longest sound source of this item and use it to looping the whole item
            AudioSource longestSource = currentItem.GetLongestSound();

            if (longestSource)
            {
                // Is there anything wrong with predefined start and end times? If so, reset it
                float lengthSeconds = longestSource.clip.length;

                // The stored range is kept only when 0 ≤ start < end ≤ clip length. Example: for a
                // 30 s clip, start 5 and end 20 give a length of 15, while start 25 and end 40 are
                // replaced by 0 to 30 with length 30.
                if ((
                        currentItem.startTime >= 0 &&
                        currentItem.endTime > 0 &&
                        currentItem.startTime < lengthSeconds &&
                        currentItem.endTime <= lengthSeconds &&
                        currentItem.startTime < currentItem.endTime
                    ))
                {
                    SetLength(currentItem.endTime - currentItem.startTime);
                }
                else
                {
                    SetLength(lengthSeconds);
                    currentItem.startTime = 0;
                    currentItem.endTime = lengthSeconds;
                }

                currentItem.longestSound = longestSource;
            }
        }

        if (length == 0)
        {
            Debug.LogError(kLogMessages.ERR_SOUND_PLAYER_LENGTH, this);
        }
    }

    // Wrapper for setting sounds time for click&journey
    protected virtual void SetSoundsTime(bool immediate)
    {
        // When paused, or when forced, the sources are synced now. While playing, the sync goes
        // through the delayed path below.
        if (state == PlayerState.Paused | immediate)
        {
            SetSoundsTimeImmediate();
            return;
        }

        if (state == PlayerState.Playing && isGUIChanged && sliderThumbMoved)
        {
            SetSoundsTimeInvoked();
            // Cleared after use so each recorded thumb move schedules at most one delayed sync.
            sliderThumbMoved = false;
        }
    }

    // Useful for delaying dragging
    protected virtual void SetSoundsTime()
    {
        SetSoundsTime(false);
    }

    // Delays setting the sounds time
    protected virtual void SetSoundsTimeInvoked()
    {
        if (currentItem == null || currentItem.sounds.Length == 0)
        {
            return;
        }

        for (int i = 0; i < currentItem.sounds.Length; i++)
        {
            if (currentItem.sounds[i] && currentItem.sounds[i].clip)
            {
                currentItem.sounds[i].Pause();
            }
        }

        // Sources stay paused until the delayed sync. Near the start the 0.3 s timer restarts on
        // every call. Later, an already pending 1 s timer is kept, so rapid drags collapse into
        // one sync.
        if (time < 1)
        {
            CancelInvoke();
            Invoke("SetSoundsTimeImmediate", 0.3f);
        }
        else if (!IsInvoking("SetSoundsTimeImmediate"))
        {
            Invoke("SetSoundsTimeImmediate", 1);
        }
    }

    // Stops any sound, and set the time
    protected virtual void SetSoundsTimeImmediate()
    {
        if (currentItem == null)
        {
            return;
        }

        for (int i = 0; i < currentItem.sounds.Length; i++)
        {
            if (currentItem.sounds[i] && currentItem.sounds[i].clip)
            {
                // Stop, then seek, then Play only while playing, so paused sources rest at the new
                // position without sounding.
                currentItem.sounds[i].Stop();
                currentItem.sounds[i].time = time;

                if (state == PlayerState.Playing)
                {
                    currentItem.sounds[i].Play();
                }
            }
        }
    }

    // Checks for externals are completed
    protected virtual bool AreExternalsCompleted()
    {
        // True when no source has an ExternalAudio or all of them report completion. It is false
        // when there is no current item.
        bool result = true;

        if (currentItem != null)
        {
            for (int i = 0; i < currentItem.sounds.Length; i++)
            {
                if (currentItem.sounds[i])
                {
                    ExternalAudio externalAudio = currentItem.sounds[i].gameObject.GetComponent<ExternalAudio>();

                    if (externalAudio && !externalAudio.IsCompleted())
                    {
                        result = false;
                        break;
                    }
                }
            }
        }
        else
        {
            result = false;
        }

        return result;
    }

    // Loading external sources
    protected virtual void LoadExternals()
    {
        externalsCompleted = false;

        if (currentItem != null)
        {
            for (int i = 0; i < currentItem.sounds.Length; i++)
            {
                if (currentItem.sounds[i])
                {
                    ExternalAudio externalAudio = currentItem.sounds[i].gameObject.GetComponent<ExternalAudio>();
                    if (externalAudio)
                    {
                        // Passes this component's enabled flag to the load call.
                        externalAudio.Load(enabled);
                    }
                }
            }
        }
    }

    // GUI
    protected override void Content(bool isRTL, Event eventReference)
    {
        base.Content(isRTL, eventReference);

        if (currentItem != null && leadAnimation)
        {
            // Controls are live only after loading and while playing or paused. Otherwise,
            // placeholder controls are drawn showing 0.
            if (externalsCompleted && (state == PlayerState.Playing || state == PlayerState.Paused))
            {
                // The button is drawn whenever showButton is set, but a click only counts when
                // IsOpaque is true and the scene has started.
                if (showButton && GUILayout.Button("", GetCurrentButtonStyle(isRTL)) && IsOpaque() && kGlobals.sceneStarted)
                {
                    DoButtonClick();
                }

                if (showLabel)
                {
                    GUILayout.Label(FormatTime(time - currentItem.startTime), "Player Label Time");
                    GUILayout.Label("/", "Player Label Slash");
                    GUILayout.Label(FormatTime(length), "Player Label Length");
                }

                // The slider reads currentTime and spans the item's start to end range.
                sliderTime = GUILayout.HorizontalSlider(currentTime, currentItem.startTime, currentItem.endTime, "Player Slider", "Player Slider Thumb");

                // Any slider value that differs from time is treated as a seek. SetTime then
                // freezes playback until touches lift.
                if (sliderTime != time && IsOpaque())
                {
                    SetTime(sliderTime);
                }
                
                // Cached so that SetSoundsTime can tell whether the slider changed this frame.
                isGUIChanged = GUI.changed;
                if (isGUIChanged)
                {
                    ResetUptimeTimer();
                }
            }
            else
            {
                GUILayout.Button("", GetCurrentButtonStyle(isRTL));

                GUILayout.Label(FormatTime(0), "Player Label Time");
                GUILayout.Label("/", "Player Label Slash");
                GUILayout.Label(FormatTime(0), "Player Label Length");

                GUILayout.HorizontalSlider(0, 0, 0, "Player Slider", GUIStyle.none);
            }
        }
    }

    public override void DoButtonClick()
    {
        base.DoButtonClick();

        if (currentItem != null)
        {
            if (state == PlayerState.Playing)
            {
                Pause();
            }
            else if (state == PlayerState.Paused)
            {
                // Pressing play after the end has been reached rewinds first, so playback restarts
                // from the item's start.
                if (time >= currentItem.startTime + length)
                {
                    Rewind();
                }

                Play();
            }
        }

        ResetUptimeTimer();
    }

    // Turning addon off
    public override void OnDisable()
    {
        // Resetting before base.OnDisable cancels pending invokes and clears the items while the
        // component still holds them.
        ResetPlayer();
        base.OnDisable();
    }

    // Turning addon on
    public override void OnEnable()
    {
        base.OnEnable();

        // Selecting the item here also starts its external loads, so enabling is where playback
        // setup begins.
        if (HasItems())
        {
            SetCurrentItem(soundIndex);
        }
    }

    // Language changed
    public override void OnLanguageChanged(params object[] _params)
    {
        // A full reset and then reselection reloads externals and measures the length again.
        ResetPlayer();

        if (HasItems())
        {
            SetCurrentItem(soundIndex);
            ResetVisibility();
        }
    }

    public virtual IEnumerator OnApplicationFocus(bool focusStatus)
    {
        // Waiting for the end of the frame lets the current frame finish before state changes. On
        // focus loss the state is recorded, then playback pauses and sources are synced. On
        // regain, playback resumes only if it was playing when focus was lost.
        yield return new WaitForEndOfFrame();

        if (focusStatus)
        {
            if (stateOnFocusLost == PlayerState.Playing)
            {
                Play();
            }
        }
        else
        {
            stateOnFocusLost = state;
            Pause();
            SetSoundsTimeImmediate();
        }
    }

    // Returns the hierarchy window type
    public override System.Type GetGUIHierarchyWindowType()
    {
        return typeof(GUIHierarchyWindowPlayer);
    }
    #endregion
}
