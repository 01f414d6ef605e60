/*
 * Plays one item of animationList at a time. SetCurrentItem resets the previous item, takes the
 * play length from the new item's longest animation and starts loading external audio. Update
 * waits until that audio reports completion before it autoplays or pauses. The longest animation's
 * state time is the player's clock: UpdateGUI reads it every frame and handles reaching the end by
 * looping, rewinding or pausing, and Content draws the button, time labels and slider that feed
 * SetTime. Sounds follow the animation clock divided by the item speed, either at once or through
 * a delayed Invoke. Hint, draw-tool, focus and language events pause, resume or reload the current
 * item.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Teltatix Assets NG/Players/AnimationPlayer")]
[System.Serializable]
public class kAnimationPlayer : kPlayer
{		
    /// <summary>
    /// Index into animationList of the item to show. Update compares it with lastAnimationIndex
    /// every frame, so assigning it here or through SetAnimationIndex switches items on the next
    /// Update.
    /// </summary>
    public int 							animationIndex 				= 0;
    public bool 						pausableByHint 				= true;
	public AnimationListItem[]			animationList 				= new AnimationListItem[1];
	
    protected bool 						resetPlayerOnDisable 		= true;
	/// <summary>
	/// Cleared whenever an item is selected or its externals start loading. Update keeps polling
	/// AreExternalsCompleted until this becomes true, and Content draws only placeholder controls
	/// until then.
	/// </summary>
	protected bool 						externalsCompleted			= false;	
	/// <summary>
	/// Lower bound applied to uptime when the NarrAnim control button turns on full-screen mode.
	/// </summary>
	protected float 					animPlayerUptime			= 4.0f;	    	
    
	protected AnimationListItem 		currentItem;
	protected int 						lastAnimationIndex			= 0;
    protected bool 						pausedByHint				= false;    			
    protected bool 						pausedByDrawTool			= false;
    protected float 					timeDifferenceThreshold 	= 0.5f;												

	protected bool						sliderThumbMoved			= false;	
	protected float 					sliderTime					= 0.0f;
    protected bool 						remoteInput					= false;
	protected bool 						isDragging					= false;
	protected bool 						forcePlay					= false;
	
	protected bool 						fullScreenMode 				= false;
	/// <summary>
	/// True only after SetFullScreen(true) was applied to an item that has sounds;
	/// HideAndKeepEnabled checks it so it does not switch to full screen a second time.
	/// </summary>
	protected bool 						currentFullscreenSettings;		
        
	protected float						soundTime					= 0.0f;
	protected float						animationTime				= 0.0f;
			
	/// <summary>
	/// Together with pauseCountDown this debounces Pause. After a pause the countdown is set to 10
	/// and Update lowers it by one per frame down to -1, so further Pause calls are ignored for
	/// about ten frames.
	/// </summary>
	protected float						lastPauseTime;
	protected int						pauseCountDown;	

	private AudioSource					longestSound;
	private bool						lastFullScreen;

	#region Inherited Methods
						    		
	public override void Awake()
	{
		// This also keeps the first Update from treating the initial index as a change; OnEnable
		// selects the item instead.
		lastAnimationIndex = animationIndex; // for changing slides without coroutine;		
				
		ResetPlayer ();
        
		base.Awake();
	}

	public override void Update()
	{		
        // Mouse movement restarts the auto-hide timer and, in full screen, shows the controls
        // again. This is skipped while a draw mode or screenshot is pending or VR is active.
        if( Input.GetAxis( "Mouse X" ) != 0 || Input.GetAxis( "Mouse Y" ) != 0 )
        {           
            if( !k.drawTool.GetQueuedDrawMode() && !k.drawTool.IsTakingScreenshot() && !k.screenshotTool.IsTakingScreenshot() && !kGlobals.vr )
            {
                ResetUptimeTimer();
                
                if( kGlobals.fullScreen ) Show();                
            }
        }

        // lastFullScreen is the global flag as last seen. A mismatch means another component
        // changed it, so this player drops its own full-screen mode.
        if( lastFullScreen != kGlobals.fullScreen )
        {
            // if this is changed outside of a player;
            SetFullScreenMode( false ); 

            lastFullScreen = kGlobals.fullScreen;
        }
		
		// Stops at -1, the value at which Pause is allowed again.
		if ( pauseCountDown > -1)        
			pauseCountDown--;		
						
		if ( !externalsCompleted && currentItem != null)
		{
			externalsCompleted = AreExternalsCompleted() || forcePlay; // immediate playback when paused.

			if ( externalsCompleted )
			{
                // The speed becomes animation length divided by sound length, so both finish
                // together. For example, a 10 s span with a 20 s sound gives speed 0.5, and a
                // zero-length clip keeps speed 1.
                if( currentItem.adjustSpeedToLongestSound )               
                {                     
                    longestSound = currentItem.GetLongestSound();

                    if( longestSound )
                    {
                        float l = longestSound.clip.length;

                        currentItem.speed = l > 0.0f ? length / l : 1.0f;	
                    }                    
                }

				if ( currentItem.autoplay )
				{
					Play(); 
                    
                    // When the language has no narration but the info page has content and is
                    // visible, the info page opens if any sound of the item has an ExternalAudio
                    // component (not in VR).
                    if( !k.audioListener.HasNarration( kData.language.id ) &&
                        k.infoPage.HasInfo() &&
                        kGlobals.infoVisible )
                    {
                        for( int l = 0; l < currentItem.sounds.Length; l++ )
                        {
                            if( currentItem.sounds[l] != null && currentItem.sounds[l].clip != null && 
                                currentItem.sounds[l].gameObject.GetComponent<ExternalAudio>() != null && !kGlobals.vr )
                            {
                                k.pageManager.ShowPage( PageType.Info );
                                break;
                            }
                        }
                    }
				}
				else
				{
			        if ( !IsPlaying() ) // check for different slide and existing pause state on it;
				        SetState( PlayerState.Paused );
                }

                // Runs after Play or Pause, so animations and sounds start from the item's
                // startTime.
                Rewind();
				
				forcePlay = false;
			}
			else if ( state != PlayerState.Downloading )
			{
				SetAnimationsSpeed( 0.0f );

                Rewind();

				SetState( PlayerState.Downloading );
			}
		}
										
		// The item switch happens after the externals check, so the new item is first polled on
		// the next frame.
		if ( lastAnimationIndex != animationIndex )        
			SetCurrentItem(animationIndex);  				
		
		// Caches the first animation's and first sound's times, except while the GUI is changing
		// or the slider is being dragged.
		if ( !isGUIChanged && !isDragging && currentItem != null)
		{
			if ( currentItem.animations.Length > 0 && currentItem.animations[0][currentItem.animations[0].clip.name] != null )
				animationTime = currentItem.animations[0][currentItem.animations[0].clip.name].time;
						
			if ( currentItem.sounds.Length > 0 )
				soundTime = currentItem.sounds[0].time;		
		}
		
		base.Update();
				
		if (currentItem != null)
		{					
            // Without OnGUI the player time follows the longest animation's state time here.
            if( !k.service.UsingOnGUI() && currentItem.longestAnimation != null )
            {            
			    this.time = currentItem.longestAnimation[currentItem.longestAnimation.clip.name].time;
            }
			
			if ( guiHierarchyWindowPlayer != null )
			{
				// Displayed times are divided by speed to show real seconds; for example, at speed
				// 0.5 a 10 s animation span shows as 20 s.
				guiHierarchyWindowPlayer.SetTime( this.time, this.length, currentItem.startTime, currentItem.endTime );									
				guiHierarchyWindowPlayer.SetTimeString( 
					FormatTime((this.time - currentItem.startTime)/currentItem.speed), 
				    FormatTime(this.length /currentItem.speed));
			}
		}
		
		UpdateGUI();
	}
		
	public virtual void UpdateGUI()
	{				
        // Slider-driven input ends once no touches remain. Animations then resume, the animation
        // and sound times are applied again, and each animation's own clip state is re-enabled.
        if( Input.touchCount == 0 )
        {
		    if ( remoteInput )
		    {					
			    UnfreezeAnimation();
			
			    SetAnimationsTime();			
			    SetSoundsTime();
			    EnableAnimations();
		    }
		
		    remoteInput = false;
        }
				
		if ( currentItem == null )
			return;

		// The longest animation is the clock: its state time becomes both currentTime and time.
		if ( currentItem.longestAnimation != null && currentItem.longestAnimation[currentItem.longestAnimation.clip.name] != null )
		{
			this.currentTime = currentItem.longestAnimation[currentItem.longestAnimation.clip.name].time;
			this.time = this.currentTime;
		}
						
		// The span ends at startTime + length. With loop or autorewind the player jumps back to
		// startTime, and autorewind without loop then pauses there. With neither flag it pauses at
		// the end.
		if ( state == PlayerState.Playing && this.time >= currentItem.startTime + this.length )
		{
			if ( currentItem.loop || currentItem.autorewind )
			{				
				this.time = currentItem.startTime;
				this.lastTime = currentItem.startTime;

				SetAnimationsTime();
				SetSoundsTime( true );	
				
				if ( currentItem.autorewind && currentItem.loop == false)
				{
					Pause();
					ResetVisibility();
				}
				
				if ( guiHierarchyWindowPlayer )
					guiHierarchyWindowPlayer.SetSliderTime( this.time );
			}
			else
			{
				Pause();
				ResetVisibility();
			}
		}	

        // At or past the end, Pause's time check always passes, so this re-pauses whenever
        // pauseCountDown has run out.
        if( state == PlayerState.Paused && this.time >= currentItem.startTime + this.length )
        {
            Pause();
        }
	}
				
	public override void ResetPlayer()
	{
		// Cancelling pending Invoke calls stops a delayed SetSoundsTimeImmediate from restarting
		// sounds after the reset.
		this.CancelInvoke();
															
		base.ResetPlayer();		
				
		ResetListItems();
		
		pausedByHint = false;				
	}
				
	public virtual void SetResetPlayerOnDisable( object[] _params )
	{
		// An empty array leaves the setting unchanged.
		if ( _params.Length > 0 )
		{
			bool b = System.Convert.ToBoolean( _params[0] );
			
			resetPlayerOnDisable = b;
		}
	}
		
	public override void SetTime(float _time)
	{
		// With user input, animations are frozen only on the first remote change; UpdateGUI
		// unfreezes them when touches end.
		if (usingUserInput)
		{
			if ( !remoteInput )			
				FreezeAnimation();				
			
			remoteInput = true;
		}
		
        // For looping items a request for exactly endTime is ignored.
        if (currentItem.loop)
        {
            if (_time == currentItem.endTime)
                return;
        }
			
		// Times outside startTime..endTime, and NaN, are ignored.
		if ( currentItem != null && _time >= currentItem.startTime 
			&& _time <= currentItem.endTime && !float.IsNaN( _time) )
		{		
			int i = 0;		
		
            // Pending delayed sound seeks are cancelled so they cannot override this direct seek.
            this.CancelInvoke();

			// sets time in animations;
			for (i = 0; i < currentItem.animations.Length; i++)			
            {				
				if ( currentItem.animations[i] && currentItem.animations[i].clip )										
                {																		
					currentItem.animations[i][currentItem.animations[i].clip.name].time = _time;					
                }
            }
	
			// sets time in sounds;
			for (i = 0; i < currentItem.sounds.Length; i++)			
			{
				if ( currentItem.sounds[i] && currentItem.sounds[i].clip )				
				{
                    // Animation time is converted to sound time and capped at clip length for
                    // non-looping sources. For example, time 12 at speed 0.5 gives 24, which is
                    // cut to 20 for a 20 s clip.
                    float t = _time/currentItem.speed;

					currentItem.sounds[i].time = t > currentItem.sounds[i].clip.length && !currentItem.sounds[i].loop ? currentItem.sounds[i].clip.length : t;
				}
			}
								
			base.SetTime( _time );			
		}
	}		
	#endregion
	
	#region Methods Available from UI
	public virtual float GetRelativeTime()
	{
		float t = 0.0f;
		
		// Time within the item's span: time 7 with startTime 5 gives 2. The result is zero when
		// there is no item.
		if ( currentItem != null ) t = this.time - currentItem.startTime;
				
		return t;
	}
	
	public virtual bool HasItems()
	{
		return animationList.Length > 0;
	}
	
	public override void Show()
	{
		base.Show();
        
        if( kGlobals.fullScreen && !kGlobals.vr )
		    SetFullScreen( false );
	}
    			
    public override void Play()
    {
        if ( currentItem != null )
		{
			// Playing from the end first rewinds to startTime.
			if ( this.time >= currentItem.startTime + this.length )
				Rewind();

            pausedByHint = false;

            base.Play();

			UnfreezeAnimation();
								
			// UnmuteSound runs only when at least one sound of the item has a clip.
			if ( IsPlayerPlayingSound() ) UnmuteSound();
			
            k.events.DoAnimationPlayerPlay( currentItem );
		}
    }

    bool IsPlayerPlayingSound()
    {
        for( int i=0; i<currentItem.sounds.Length;i++ )
        {            
            if( currentItem.sounds[i] && currentItem.sounds[i].clip ) return true;            
        }

        return false;
    }
    
    public virtual void UnfreezeAnimation()
	{
		// Acts only in the Playing state, so callers set that state first, as Play does through
		// base.Play. It plays every animation, restores the item speed and plays each sound that
		// has a clip.
		if ( state == PlayerState.Playing && currentItem != null)
		{					
			int i = 0;
			
			// play all animations defined in the referenced list
			
			for ( i = 0; i < currentItem.animations.Length; i++)
				currentItem.animations[i].Play();
			
			this.CancelInvoke();			
			SetAnimationsSpeed ( currentItem.speed );
			
            for ( i = 0; i < currentItem.sounds.Length; i++)
			{
				if ( currentItem.sounds[i] && currentItem.sounds[i].clip ) 								
					currentItem.sounds[i].Play();						
			}
		}
	}
		
	public override void Pause()
	{
		if ( pauseCountDown < 0 && currentItem != null)
		{		
			// A repeat pause at the same time is blocked unless the player sits at the start or at
			// or past the end.
			if ( lastPauseTime != time || time == currentItem.startTime || time >= currentItem.startTime + length)
			{			
				pausedByHint = false;
								
				base.Pause();			
				FreezeAnimation();
                	
				k.events.DoAnimationPlayerPause( currentItem );
				
				lastPauseTime = this.time;
				
				// Blocks further pauses for the next ten Update frames.
				pauseCountDown = 10;
			}
		}
	}
	
	public virtual void FreezeAnimation()
	{
		if ( currentItem != null)
		{					
			int i = 0;
						
			this.CancelInvoke();						
			
			// Speed 0 rather than Stop keeps each animation at its current time, and sounds are
			// paused rather than stopped.
			SetAnimationsSpeed(0.0f); // for instant measurement;
			
            for ( i = 0; i < currentItem.sounds.Length; i++)				
				if ( currentItem != null && currentItem.sounds[i] && currentItem.sounds[i].clip) currentItem.sounds[i].Pause();
		}
	}

    public override void Rewind()
	{
        if (currentItem != null)
		{
            // Sounds are seeked immediately, whatever the state.
            time = currentItem.startTime;
            lastTime = currentItem.startTime;
			
            SetAnimationsTime();
			SetSoundsTime(true);
		}				
	}
	
	public override void HideAndKeepEnabled()
	{
		// Hiding is skipped while the mouse or a touch is over the tool bar or control bar.
		// Otherwise the controls hide and, unless full screen was already applied, full-screen
		// mode is turned on.
		if ( !k.toolBar.IsMouseOverBar() && !k.toolBar.IsTouchOverBar() && !k.controlBar.IsMouseOverBar() && !k.controlBar.IsTouchOverBar() )
		{
			base.HideAndKeepEnabled();

            if ( !currentFullscreenSettings )
            {
                SetFullScreenMode( true );
                SetFullScreen ( true );
            }
        }
	}

    public override void ResetVisibility()
    {
        base.ResetVisibility();

        if ( !kGlobals.vr ) SetFullScreen (false);
    }
    #endregion

    #region Internal Methods	
    public virtual void SetAnimationIndex( object[] _params )
	{
		// An empty array keeps the current index but still re-evaluates full-screen mode.
		if ( _params.Length > 0 )
			animationIndex = System.Convert.ToInt32( _params[0] );
				
        // Full-screen mode is turned on only outside full screen when the current control button
        // has the NarrAnim style; uptime is then raised to at least animPlayerUptime.
        if( !kGlobals.fullScreen && 
            k.controlButtons != null && 
            k.controlButtons.GetCurrentButton() != null && 
            k.controlButtons.GetCurrentButton().style == ControlButtonStyle.NarrAnim )
        {
            SetFullScreenMode( true );
            uptime = Mathf.Clamp( uptime, animPlayerUptime, 1e+09f );
        }
        else
        {
            SetFullScreenMode( false );
        }
    }
		
	/// <summary>
	/// A valid span gives end minus start: start at least 0, end above 0, both within the longest
	/// clip, and start before end. For example, 2 and 8 on a 10 s clip give 6. Otherwise the full
	/// clip length is used and the span is reset to run from 0 to that length.
	/// </summary>
	public virtual void SetupLength()
	{
		SetLength(0.0f);
				
		if ( currentItem != null)
		{
			UnityEngine.Animation o = currentItem.GetLongestAnimation();
						
			if ( o != null && o[o.clip.name] != null )
			{
                float l = o[o.clip.name].length;
																															
				if ( currentItem.startTime >= 0.0f && currentItem.endTime > 0.0f && currentItem.startTime < l && 
				currentItem.endTime <= l && currentItem.startTime < currentItem.endTime )
				{
					SetLength( currentItem.endTime - currentItem.startTime );
				}
				else
				{
					SetLength( l );
            
				    currentItem.startTime = 0.0f;
				    currentItem.endTime = l;
				}
                
                // Becomes the clock source read by Update and UpdateGUI.
                currentItem.longestAnimation = o;
			}
		}
		
        if( length == 0.0f )
        {
            // A zero length also results when there is no item or no usable animation.
            BralaVel.Debug.LogError( kLogMessages.ERR_ANIMATION_PLAYER_LENGTH, this );
        }
	}
	
	public virtual bool GetCurrentFullscreenSettings()
	{
		return currentFullscreenSettings;
	}
		
	/// <summary>
	/// Resets the old item. For a valid index it then resets the new item, derives its length and
	/// starts external loading. Clearing externalsCompleted makes Update wait for loading before
	/// playing. An invalid index leaves currentItem null and logs an error.
	/// </summary>
	protected virtual void SetCurrentItem(int itemIndex)
	{
		if ( currentItem != null )
			currentItem.ResetItem();
		
		currentItem = null;
		
		externalsCompleted		= false ;
		pausedByHint			= false ;
		// Recorded even for an invalid index, so Update does not retry it every frame.
		lastAnimationIndex		= itemIndex;

		if ( HasItems() && itemIndex >= 0 && itemIndex < animationList.Length )
		{
			AnimationListItem item = animationList[animationIndex];
						
			currentItem = item;
			
			currentItem.ResetItem();
								
			SetupLength();
			
			LoadExternals();

			// check if there are animations attached.
			
			if ( item == null || !item.HasAnimationAttached() )
			{
                BralaVel.Debug.LogError( kLogMessages.ERR_ANIMATION_PLAYER_INVALID_ITEM, this );
			}
		}
		else
		{
            BralaVel.Debug.LogError( kLogMessages.ERR_ANIMATION_PLAYER_INVALID_INDEX, this);
		}		
	}

	protected virtual void ResetListItems()
	{
		for ( int i = 0; i < animationList.Length; i++)        
			animationList[i].ResetItem();		
	}
	/// <summary>
	/// Unlike ResetListItems, this keeps each item's startTime and endTime.
	/// </summary>
	protected virtual void ResetListItemSounds()
	{
		for ( int i = 0; i < animationList.Length; i++)
			animationList[i].ResetSounds();		
	}
	
	protected virtual void SetAnimationsTime()
	{
		if ( currentItem != null  )
    	{    			
			for (int i = 0; i < currentItem.animations.Length; i++)
			{
				if ( currentItem.animations[i] != null && currentItem.animations[i].clip != null && currentItem.animations[i][currentItem.animations[i].clip.name] != null )
					currentItem.animations[i][currentItem.animations[i].clip.name].time = this.time;
            }
        }
	}

    public  virtual void SetAnimationsSpeed(float speed)
    {        
        for (int i = 0; i < currentItem.animations.Length; i++)
        {
			if ( currentItem.animations[i] != null && currentItem.animations[i].clip != null && currentItem.animations[i][currentItem.animations[i].clip.name] != null )            
				currentItem.animations[i][currentItem.animations[i].clip.name].speed = speed;
        }
    }
			
	protected virtual void SetSoundsTime( bool immediate )
	{
		// Paused or immediate seeks apply at once. While playing, only a moved slider thumb
		// schedules a delayed seek, and the moved flag is cleared afterwards.
		if ( state == PlayerState.Paused || immediate )
		{
			SetSoundsTimeImmediate();			
			return;
		}
		
		if ( state == PlayerState.Playing )
		{		
			if ( isGUIChanged && sliderThumbMoved == true )
			{						
				SetSoundsTimeInvoked();
			
				sliderThumbMoved = false;
			}		
		}
	}
	
	protected virtual void SetSoundsTime()
	{
		SetSoundsTime( false );
	}
		
	protected virtual void SetSoundsTimeInvoked()
	{
		if ( currentItem != null && currentItem.sounds.Length > 0 )
		{
			for (int i = 0; i < currentItem.sounds.Length; i++)
			{
				// Sounds are paused first so they stay silent until the delayed seek restarts
				// them.
				if ( currentItem.sounds[i] && currentItem.sounds[i].clip )
					currentItem.sounds[i].Pause();
			}
		
			if ( time < 1.0f ) // faster while playing head (removes the delay);
			{
				this.CancelInvoke();                
				// Near the start, a new seek replaces any pending one after 0.3 s.
				this.Invoke("SetSoundsTimeImmediate", 0.3f);
			}
			else
			{
                // Later in the clip a pending seek is kept, and a new one is scheduled 1 s out
                // only if none is waiting, so rapid slider moves do not keep pushing it back.
                if( !IsInvoking( "SetSoundsTimeImmediate" ) )
                    this.Invoke("SetSoundsTimeImmediate", 1.0f);
			}
		}
	}
	
	protected virtual void SetSoundsTimeImmediate()
	{				
		if ( currentItem != null )
		{
			for (int i = 0; i < currentItem.sounds.Length; i++)
			{
				if ( currentItem.sounds[i] && currentItem.sounds[i].clip )
				{
					// Each sound is stopped, seeked to time divided by speed (capped at clip
					// length unless looping) and restarted only when Playing.
					currentItem.sounds[i].Stop();
					
					float t = this.time/currentItem.speed;
					
					currentItem.sounds[i].time	= t > currentItem.sounds[i].clip.length && !currentItem.sounds[i].loop  ?  currentItem.sounds[i].clip.length : t;
				
					if ( state == PlayerState.Playing )
						currentItem.sounds[i].Play();
				}
			}
		}				
	}
	
	protected virtual bool AreExternalsCompleted()
	{		
		// Sounds without an ExternalAudio component count as ready; with no current item the
		// result is false.
		bool completed = true;
		
		if ( currentItem != null )
		{
			// check all sounds for external completion;
						
			for (int i = 0; i < currentItem.sounds.Length; i++)			
			{
				if ( currentItem.sounds[i] )
				{
					ExternalAudio ex = currentItem.sounds[i].gameObject.GetComponent<ExternalAudio>();
								
					if ( ex && !ex.IsCompleted() )
					{
						completed = false;
						break;
					}				
				}				
			}
		}
		else
		{
			completed = false;
		}
		
		return completed;
	}
	
	protected virtual void LoadExternals()
	{
		externalsCompleted = false;					
		
		if ( currentItem != null )
		{
			for (int i = 0; i < currentItem.sounds.Length; i++)			
			{
				if ( currentItem.sounds[i] )
				{
					ExternalAudio ex = currentItem.sounds[i].gameObject.GetComponent<ExternalAudio>();
											
					// The component's enabled flag is passed to each ExternalAudio.Load call.
					if ( ex ) ex.Load( enabled );
				}				
			}
		}
	}
				
	protected override void Content( bool isRTL, Event eventReference )
	{	
        base.Content( isRTL, eventReference );
		
		if ( currentItem != null && currentItem.longestAnimation != null ) 
		{                      
            // Interactive controls appear only once externals are complete and the state is
            // Playing or Paused; otherwise the else branch draws a placeholder button, zero times
            // and an empty slider.
            if( externalsCompleted && ( state == PlayerState.Playing || state == PlayerState.Paused ) )
			{						
				if ( showButton )
                    if ( GUILayout.Button ("", GetCurrentButtonStyle( isRTL ) ) && IsOpaque() && kGlobals.sceneStarted )
						DoButtonClick ();
				
				if ( showLabel)
				{
					GUILayout.Label(FormatTime((this.time - currentItem.startTime)/currentItem.speed), "Player Label Time");					
					GUILayout.Label("/", "Player Label Slash");	
					GUILayout.Label(FormatTime(this.length/currentItem.speed), "Player Label Length");
				}

                sliderTime = GUILayout.HorizontalSlider(this.time, currentItem.startTime, currentItem.endTime, "Player Slider", "Player Slider Thumb" );                                                    

                // Slider moves go through SetTime, which keeps times inside the item's span.
                if ( sliderTime != this.time && IsOpaque() )
				    SetTime( sliderTime );
				
                isGUIChanged = GUI.changed;
                
                // Any GUI change in this pass restarts the auto-hide timer.
                if ( isGUIChanged ) 
                {
					ResetUptimeTimer();
					isGUIChanged = false;
				}
			}
            else
            {             
			    GUILayout.Button ("", GetCurrentButtonStyle( isRTL ) );
				GUILayout.Label(FormatTime( 0), "Player Label Time");					
				GUILayout.Label("/", "Player Label Slash");	
				GUILayout.Label(FormatTime( 0), "Player Label Length");
                GUILayout.HorizontalSlider( 0, 0, 0, "Player Slider", GUIStyle.none );
            }
		}		
    }
		
	public virtual void EnableAnimations()
	{
		int i = 0; 
		
		// enables visibility of current set animation, while disabling all others in the rest of the items.
	
		for ( i = 0; i < animationList[animationIndex].animations.Length; i++)
		{
			UnityEngine.Animation a = animationList[animationIndex].animations[i];
			
			if ( !a[a.clip.name].enabled )
				foreach ( UnityEngine.AnimationState state in a)
				{
					if ( state.clip == a.clip )
						state.enabled = true;
					else
						state.enabled = false;					
				}
		}
	}
	
	public override void DoButtonClick()
	{
		base.DoButtonClick();
		
		if ( currentItem != null )
		{
			// Toggles between Playing and Paused; any other state only restarts the uptime timer.
			if ( state == PlayerState.Playing )
				Pause();						
			else if ( state == PlayerState.Paused )
				Play();					
		}
	
		ResetUptimeTimer();
	}

    public virtual void PlayWithoutNarration()
    {
    }

    public virtual void SetFullScreen( bool _fullscreen )
    {
        // Does nothing unless fullScreenMode is set. It records the resulting global flag so
        // Update does not treat the change as coming from outside.
        if ( fullScreenMode )
        {            
            k.control.SetFullScreen( _fullscreen );                           

            lastFullScreen = kGlobals.fullScreen;      
            
            // True only when full screen is requested and the current item has at least one sound.
            currentFullscreenSettings = _fullscreen && currentItem != null && currentItem.sounds.Length > 0;
        }
    }
    
	public override void OnDisable()
    {
		// With resetPlayerOnDisable false, only the sounds of all items are reset, so each item's
		// span is kept.
		if ( resetPlayerOnDisable )
            ResetPlayer();
        else
            ResetListItemSounds();
		
        if ( !kGlobals.vr ) SetFullScreen( false );
		
		SetFullScreenMode( false );

		base.OnDisable();		
	}
		
	public override void OnEnable()
	{
		base.OnEnable();
		
		// The item is selected again on every enable, which resets it and reloads its externals.
		if ( HasItems() ) SetCurrentItem(animationIndex);
        		        						
		currentFullscreenSettings = kGlobals.fullScreen;

        if( !kGlobals.fullScreen && 
            k.controlButtons != null && 
            k.controlButtons.GetCurrentButton() != null && 
            k.controlButtons.GetCurrentButton().style == ControlButtonStyle.NarrAnim )
        {
            SetFullScreenMode( true );
            uptime = Mathf.Clamp( uptime, animPlayerUptime, 1e+09f );
        }
	}

    public virtual void SetFullScreenMode(bool _fullScreenMode)
    {
        fullScreenMode = _fullScreenMode;
    }
    
	public override void OnLanguageChanged( object[] _params )
	{			                       
        int i = 0;
                
        // Disabled players ignore the change. Otherwise every sound's clip is cleared, the player
        // is reset and the current item is selected again, which calls LoadExternals.
        if ( enabled )
        {
            // force reload sounds if there;

            if ( currentItem != null )
            {
                for (i = 0; i < currentItem.sounds.Length; i++)			
                    currentItem.sounds[i].clip = null;
            }
                
            ResetPlayer();
                
            if ( HasItems() )
            {
                SetCurrentItem(animationIndex);
                ResetVisibility();
            }
        }
	}
			
	public virtual void OnHintShow( object[] _params )
	{
		if ( IsPlaying() && pausableByHint )
		{
            Pause();
            ResetVisibility();
			
			// Set after Pause because Pause clears it; OnHintHide resumes only pauses this flag
			// marks.
			pausedByHint = true;
		}
	}
	
	public virtual void OnHintHide( object[] _params )
	{
		if ( IsPaused() && pausedByHint && pausableByHint )
		{            
			Play();		               
            
            pausedByHint = false;
		}
	}

    public virtual IEnumerator OnApplicationFocus( bool focusStatus )
    {
        // Outside the editor it waits for the end of the frame. On focus loss it records the
        // state, then pauses and re-seeks the sounds; on focus regain it resumes only if it was
        // playing and is enabled.
        if ( !Application.isEditor )
        {
		    yield return new WaitForEndOfFrame();

            if ( focusStatus )
            {
                if ( stateOnFocusLost == PlayerState.Playing && enabled == true )
                    Play ();                
            }
            else
            {
                stateOnFocusLost = state;

		        if ( enabled == true )
                {
					Pause ();                                            
					SetSoundsTimeImmediate ();					                    
				}
            }
		}
	}    	    

	public virtual void OnLogoClick( object[] _params )
	{		
		bool clickedOnEasyAR = System.Convert.ToBoolean( _params[0] );
	}
	
	public virtual void OnExternalLoaded( object[] _params )
	{		 
		int i = 0;
		int j = 0;
		
		string eventName = System.Convert.ToString(_params[1]);
		
		if ( currentItem != null)
		{
			for (i = 0; i < currentItem.sounds.Length; i++)			
			{				
				AudioSource s = currentItem.sounds[i];
			}
		}
		else
		{
			for (i = 0; i < animationList.Length; i++)
			{
				if ( animationList[i] != null )
				{
					for (j = 0; j < animationList[i].sounds.Length; j++)			
					{				
						AudioSource s = animationList[i].sounds[j];
					}
				}
			}
		}
	}

	public virtual void OnExternalLoadError( object[] _params )
	{		 
		int i = 0;
		int j = 0;

		string eventName = System.Convert.ToString(_params[1]);
		
		if ( currentItem != null)
		{
			for (i = 0; i < currentItem.sounds.Length; i++)			
			{				
				AudioSource s = currentItem.sounds[i];
			}
		}
		else
		{
			for (i = 0; i < animationList.Length; i++)
			{
				if ( animationList[i] != null )
				{
					for (j = 0; j < animationList[i].sounds.Length; j++)			
					{				
						AudioSource s = animationList[i].sounds[j];
					}
				}
			}
		}
	}
				
	public virtual void OnDrawToolPencilClick( object[] _params )
	{					
		bool enabled = System.Convert.ToBoolean( _params[0] );
		
		// Turning the pencil on pauses a playing player and marks the pause; turning it off
		// resumes only when that mark is set.
		if ( enabled )
		{
			if ( state == PlayerState.Playing )
			{
				pausedByDrawTool = true;
				Pause();				                                                                       
            }
        }
		else
		{
			if ( pausedByDrawTool )
				Play();				
		}			
	}
	
	#endregion
	
	/// <summary>
	/// Tells the base class which hierarchy window type this player uses.
	/// </summary>
	public override System.Type GetGUIHierarchyWindowType()
	{
		return typeof( GUIHierarchyWindowPlayer );
	}
}
