/*
 * Drives legacy Animation components from a timeline event: depending on mode it plays, stops or
 * resets each listed Animation, optionally swapping in the clip at the same index and setting
 * playback time and speed. The settings class computes the target time. The event class applies it
 * either at once or, when crossFade is positive and no clips are listed, blends time and speed
 * over crossFade seconds in UpdateSettingsInterpolation, which Update calls. Update also turns
 * clip time into event progress and registers the event's end once every playing clip has
 * finished. StartEventSpecific is the entry point that picks the mode.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class TemplateEventAnimationsSettingsStruct{
  public TemplateEventAnimationsMode mode;
  public Animation[] animations = new Animation[0];
	public AnimationClip[] clips = new AnimationClip[0];

	public float crossFade;
	public bool setTime;
	public TemplateEventAnimationsSetTimeMode setTimeMode;
	public float time;
	public bool setSpeed;
	public float speed = 1f;
  /// <summary>
  /// Distance to the chosen time position, recorded by GetTime on its first call after a reset;
  /// UpdateSettingsInterpolation scales it into a crossfade length.
  /// </summary>
  private float closestTimeDifference = 0f;
  /// <summary>
  /// crossFade as set in the inspector, saved in Awake because UpdateSettingsInterpolation
  /// overwrites crossFade in ToClosestTimePosition mode.
  /// </summary>
  private float originalCrossFade;
  private string clipName;

  /// <summary>
  /// Clip-relative times, in seconds, that the ToClosestTimePosition and ToNextTimePosition modes
  /// snap to.
  /// </summary>
  public float[] timePositions = new float[0];

  public virtual void SetClosestTimeDifference(float _closestTimeDifference){
    closestTimeDifference = _closestTimeDifference;
  }
  public virtual float GetClosestTimeDifference(){
    return closestTimeDifference;
  }
  public virtual void SetOriginalCrossFade(float _originalCrossFade){
    originalCrossFade = _originalCrossFade;
  }
  public virtual float GetOriginalCrossFade(){
    return originalCrossFade;
  }

  public TemplateEventAnimationsSettingsStruct(){
  }

  /// <summary>
  /// The arrays are shared by reference, not cloned, so changing an element through the copy
  /// changes the source as well.
  /// </summary>
  public TemplateEventAnimationsSettingsStruct(TemplateEventAnimationsSettingsStruct settings){
    mode = settings.mode;
    animations = settings.animations;
    clips = settings.clips;

    crossFade = settings.crossFade;
    setTime = settings.setTime;
    time = settings.time;
    setSpeed = settings.setSpeed;
    speed = settings.speed;
  }

  /// <summary>
  /// Returns the time the clip state should move to under setTimeMode; a mode not matched below
  /// keeps the state's current time. When clip is null, anim must have a clip, since its name
  /// selects the state.
  /// </summary>
  public virtual float GetTime(Animation anim, AnimationClip clip){
    clipName = clip != null ? clip.name : anim.clip.name;
    float newTime = anim[clipName].time;

    if(setTimeMode == TemplateEventAnimationsSetTimeMode.SetTo){
      newTime = time;
    }else if(setTimeMode == TemplateEventAnimationsSetTimeMode.SetToStart){
      newTime = 0;
    }else if(setTimeMode == TemplateEventAnimationsSetTimeMode.SetToEnd){
      newTime = anim[clipName].length;
    }else if(setTimeMode == TemplateEventAnimationsSetTimeMode.ClampToStart){
      if(newTime < 0){
        newTime = 0;
      }
    }else if(setTimeMode == TemplateEventAnimationsSetTimeMode.ClampToEnd){
      // A time of exactly 0 is also moved to the end, so a state that has not advanced jumps to
      // its last frame.
      if(newTime > anim[clipName].length || newTime == 0){
        newTime = anim[clipName].length;
      }
    }else if(setTimeMode == TemplateEventAnimationsSetTimeMode.ToClosestTimePosition || setTimeMode == TemplateEventAnimationsSetTimeMode.ToNextTimePosition){
      // The search works inside the current loop cycle and returns an absolute time. Example,
      // ToNextTimePosition, length 2, time 5.5, positions {0.5, 1.8}, looping: cycle time 1.5,
      // cycle start 4; 0.5 gives diff -1, wrapped to 1 and time 6.5; 1.8 gives diff 0.3, which is
      // smaller, so 5.8 is returned.
      var closestDifference = Mathf.Infinity;

      for(var i = 0; i < timePositions.Length; i++){
        float currentCycle = anim[clipName].time % anim[clipName].length;
        float currentCycleBeginTime = anim[clipName].time - currentCycle;
        float diff = timePositions[i] - currentCycle;

        if(setTimeMode == TemplateEventAnimationsSetTimeMode.ToClosestTimePosition){
          // Closest mode compares distance either way; Next mode keeps the sign so only later
          // positions pass diff > 0. A position exactly at the current cycle time has diff 0 and
          // is never picked.
          diff = Mathf.Abs(diff);
        }

        if(diff > 0 && diff < closestDifference){
          closestDifference = diff;
          newTime = currentCycleBeginTime + timePositions[i];
        }else if (anim[clipName].wrapMode == WrapMode.Loop && setTimeMode == TemplateEventAnimationsSetTimeMode.ToNextTimePosition && diff < 0 && diff + anim[clipName].length < closestDifference){
          closestDifference = diff + anim[clipName].length;
          newTime = currentCycleBeginTime + timePositions[i] + anim[clipName].length;
        }
      }

      // Only the first search after ResetClosestTimeDifference is recorded, so the crossfade
      // length stays fixed while the blend repeats this search each frame. If no position
      // qualified, Infinity is stored.
      if(closestTimeDifference == 0){
        closestTimeDifference = closestDifference;
      }
    }
    return newTime;
  }

  public virtual void ResetClosestTimeDifference(){
    closestTimeDifference = 0f;
  }
}

[System.Serializable]
public class TemplateEventAnimations : ProgressEvent{
  public TemplateEventAnimationsSettingsStruct settings = new TemplateEventAnimationsSettingsStruct();
  /// <summary>
  /// Set by PlayAnimation when at least one Animation started; Update ends the event only while it
  /// is true, so the end is registered once.
  /// </summary>
  protected bool animationIsPlaying = false;

  /// <summary>
  /// Time and speed of the state when a blend began, used as the Lerp start values.
  /// </summary>
  protected float interpolatedSettingsTime;
  protected float interpolatedSettingsSpeed;
  /// <summary>
  /// Blend length in seconds; a positive value marks a blend as running, and
  /// UpdateSettingsInterpolation zeroes it when the blend finishes.
  /// </summary>
  protected float interpolatedSettingsTimeSegment;

  protected float interpolatedSettingsTimeStart;
  protected float interpolatedSettingsTimeEnd;
  /// <summary>
  /// Current SmoothStep fraction of the blend, 0 at start and 1 at end; Update uses it as progress
  /// while time is being blended.
  /// </summary>
  protected float interpolatedSettingsTimeInterpolation;

  /// <summary>
  /// Clip crossfades queued by PlayAnimation and advanced on each Update by UpdateCrossFade.
  /// </summary>
  protected AnimationCrossFadeData[] pendingCrossfades = new AnimationCrossFadeData[0];

  /// <summary>
  /// Reused per slot inside Update's loop.
  /// </summary>
  Animation anim;
  AnimationClip clip;
  protected string clipName;

  public override void Awake(){
    base.Awake();
    this.color = Color.green;
    // Must run before any blend, since ToClosestTimePosition mode later replaces
    // settings.crossFade.
    settings.SetOriginalCrossFade(settings.crossFade);
  }

  public virtual void ForceCrossFade(Animation anim, AnimationClip clip){
    ForceCrossFade(anim, clip, 0.5f);
  }

  public virtual void ForceCrossFade(Animation anim, AnimationClip clip, float transitionDuration){
    // Appends by building a new array; entries already queued stay in place.
    pendingCrossfades = pendingCrossfades.Concat(new AnimationCrossFadeData[]{new AnimationCrossFadeData(anim, clip, transitionDuration)}).ToArray();
  }

  public virtual void UpdateCrossFade(){
    var i = 0;
    var doneAllCrossfades = true;
    // Every entry is advanced on each call, finished or not, until the whole queue is done; only
    // then is it cleared.
    for(i = 0; i < pendingCrossfades.Length; i++){
      pendingCrossfades[i].UpdateCrossFade();
      if(!pendingCrossfades[i].done){
        doneAllCrossfades = false;
      }
    }

    if(doneAllCrossfades){
      pendingCrossfades = new AnimationCrossFadeData[0];
    }
  }

  public override void SetName(){
    // Builds the object name from mode and id, and a details string for the timeline. Example:
    // mode Play, id "door", one Animation "Door" with clip "Open" and crossFade 0.5 give name
    // "[Anim] (play) door" and details "|Door (Open)|  crossFade length: 0.5".
    this.gameObject.name = "[Anim] ";

    if(settings.mode == TemplateEventAnimationsMode.Play){
      this.gameObject.name += "(play)";
    }else if(settings.mode == TemplateEventAnimationsMode.Stop){
      this.gameObject.name += "(stop)";
    }else if(settings.mode == TemplateEventAnimationsMode.Reset){
      this.gameObject.name += "(reset)";
    }
    if(this.id != ""){
      this.gameObject.name += " " + this.id;
    }

    // detail shown in the timeline
    
    this.details = "";
    for(var i = 0; i < this.settings.animations.Length; i++){
      var anim = this.settings.animations[i];

      // A clips array shorter than animations is allowed; missing entries act as null.
      var clip = (
        this.settings.clips.Length > i
          ? this.settings.clips[i]
          : null
      );
      if(anim){
        this.details += "|";
        this.details += anim.name;
        if(clip){
          this.details += " (" + clip.name + ")";
        }
      }
    }
    if(this.settings.crossFade > 0){
      this.details += "|  crossFade length: " + this.settings.crossFade.ToString();
    }
    if(this.settings.setTime){
      this.details += "|  set Time: " + (this.settings.setTimeMode == TemplateEventAnimationsSetTimeMode.SetTo ? this.settings.time.ToString() : this.settings.setTimeMode.ToString());
    }
    if(this.settings.setSpeed){
      this.details += "|  set Speed: " + this.settings.speed.ToString();
    }
    
  }

  // Use this for initialization
  public override void Start () {
    base.Start();
  }
  
  // Update is called once per frame
  public override void Update () {
    base.Update();

    // Queued crossfades advance before the play-mode check, so that check does not gate them.
    this.UpdateCrossFade();

  	if(Application.isPlaying){
  		// One flag per slot; a slot with no Animation or no clip stays false and so keeps the
  		// event from ending.
  		bool[] animationHaveEnded = new bool[this.settings.animations.Length];

  		for(var i = 0; i < this.settings.animations.Length; i++){
				this.anim = this.settings.animations[i];

				this.clip = (
				  this.settings.clips.Length > i
				    ? this.settings.clips[i]
				    : null
				);

				if(this.anim != null){

					if(clip == null){
						clip = this.anim.clip;
					}

          if(clip != null){
						
					  clipName = clip != null ? clip.name : this.anim.clip.name;
					  // Clamping to [0, length] makes a looping state that has run past its first
					  // cycle report progress 1.
					  float currentTime = Mathf.Clamp(this.anim[clipName].time, 0, this.anim[clipName].length);

					  if(this.settings.setTime){
					    if(this.settings.crossFade > 0){
					      // While time is being blended, progress follows the blend fraction
					      // instead of the clip time.
					      this.progress = this.interpolatedSettingsTimeInterpolation;
					    }else{
  					    if(this.settings.setSpeed && this.settings.speed < 0){
	              // A negative speed plays backwards, so progress counts down from the end.
	              // Example: length 2 and time 1.5 give 0.75, or 0.25 when speed is negative.
	              this.progress = 1f - (currentTime / this.anim[clipName].length);
                }else{
					        this.progress = currentTime / this.anim[clipName].length;
					      }
					    }
					  }else{
				      if(this.settings.setSpeed && this.settings.speed < 0){
  		            this.progress = 1f - (currentTime / this.anim[clipName].length);
                }else {
						      this.progress = currentTime / this.anim[clipName].length;
                }
					  }

					  // Only wrap modes that stop or hold at the end count as finished; looping
					  // and ping-pong clips never end the event.
					  if(this.progress > 0.9999f){
  						if(
  						  this.anim[clipName].clip.wrapMode == WrapMode.Once 
  						  || this.anim[clipName].clip.wrapMode == WrapMode.Default 
  						  || this.anim[clipName].clip.wrapMode == WrapMode.ClampForever
  						){
  							animationHaveEnded[i] = true;
  						}
              
					  }
					}
				}
  		}

  		bool allAnimationsHaveEnded = true;
  		for(var i = 0; i < animationHaveEnded.Length; i++){
  			if(!animationHaveEnded[i]){
  				allAnimationsHaveEnded = false;
  				break;
  			}
  		}


  		// The flag is cleared first so later frames with all clips still finished do not register
  		// the end again. With no Animations the empty array counts as ended, but PlayAnimation has
  		// already ended the event and left the flag false.
  		if(allAnimationsHaveEnded && this.animationIsPlaying){
  			this.animationIsPlaying = false;

        this.RegisterEventEnd();
  		}

  	}

 		// Called outside the play-mode check; it does nothing until DoSetTime or DoSetSpeed starts
 		// a blend.
 		this.UpdateSettingsInterpolation();
  }

  public virtual void PlayAnimation(){
    // Reset so a replayed event counts only Animations started by this call.
    animationIsPlaying = false;
    
		for(var i = 0; i < this.settings.animations.Length; i++){
			var anim = this.settings.animations[i];

			AnimationClip clip = (
			  this.settings.clips.Length > i
			    ? this.settings.clips[i]
			    : null
			);

			if(anim){
        // A different clip is swapped in and played directly or, with crossFade set, queued as a
        // crossfade instead of calling Play.
        if(clip!=null && clip != anim.clip){
          if(this.settings.crossFade > 0){
            this.ForceCrossFade(anim, clip, this.settings.crossFade);
          }else{
            anim.clip = clip;
            anim.Play();
          }
        }else{
          anim.Play();
        }

				if(this.settings.setTime){
				  DoSetTime(anim, clip);
				}

				if(this.settings.setSpeed){
				  DoSetSpeed(anim, clip);
				}

				// Sample applies the new time and speed to the pose in this frame rather than the
				// next.
				anim.Sample();
        animationIsPlaying = true;
			}
		}

		// No Animation was started, so the event ends at once instead of waiting for Update.
		if(!animationIsPlaying){
			this.RegisterEventEnd();
		}
  }

  public virtual void StopAnimation(){
		for(var i = 0; i < this.settings.animations.Length; i++){
			var anim = this.settings.animations[i];

			var clip = (
			  this.settings.clips.Length > i
			    ? this.settings.clips[i]
			    : null
			);

			if(anim){
        if(clip != null){
          anim.clip = clip;
        }

        clipName = clip != null ? clip.name : anim.clip.name;

        // The state is enabled only long enough for Sample to pose the object at the set time,
        // then disabled so it does not keep playing.
        anim[clipName].enabled = true;

				if(this.settings.setTime){
		      DoSetTime(anim, clip);
				}


				if(this.settings.setSpeed){
          DoSetSpeed(anim, clip);
				}
      
				anim.Sample();

        anim[clipName].enabled = false;
			}
		}    

		// Stop and Reset finish within the call, so the end is registered immediately.
		this.RegisterEventEnd();
  }

  public virtual void UpdateSettingsInterpolation(){
// A blend runs only while the segment is positive, which DoSetTime or DoSetSpeed set when
// crossFade is positive and no clips are listed.
if(this.interpolatedSettingsTimeSegment > 0){

  			if(
  			  this.settings.setTimeMode == TemplateEventAnimationsSetTimeMode.ToClosestTimePosition
  			  && this.settings.GetClosestTimeDifference() > 0
  			){
  				// In ToClosestTimePosition mode the blend length follows the distance to the
  				// target position, scaled by the inspector crossFade when that is positive.
  				// Example: distance 0.3 and original crossFade 2 give 0.6 seconds. This overwrites
  				// settings.crossFade.
  				this.settings.crossFade = this.settings.GetClosestTimeDifference();

					if(this.settings.GetOriginalCrossFade() > 0){
						this.settings.crossFade = this.settings.crossFade * this.settings.GetOriginalCrossFade();
					} 
  			}

  			if(this.interpolatedSettingsTimeSegment != this.settings.crossFade){
  				this.interpolatedSettingsTimeSegment = this.settings.crossFade;
  				// The start time stays fixed, so only the end moves when the length changes.
  				this.interpolatedSettingsTimeEnd = this.interpolatedSettingsTimeStart + this.interpolatedSettingsTimeSegment;
  			}

			for(var i = 0; i < this.settings.animations.Length; i++){
				var anim = this.settings.animations[i];

				var clip = (
				  this.settings.clips.Length > i
				    ? this.settings.clips[i]
				    : null
				);

        // Empty slots are skipped, as in the other loops.
        if(!anim){
          continue;
        }
        clipName = clip != null ? clip.name : anim.clip.name;

	      if(Time.time < this.interpolatedSettingsTimeEnd){
	        // SmoothStep eases in and out. Example: start 10, length 2, now 11 gives raw 0.5 and
	        // fraction 0.5, so time and speed sit halfway between their start values and targets.
	        this.interpolatedSettingsTimeInterpolation = Mathf.SmoothStep(0f, 1f, (Time.time - this.interpolatedSettingsTimeStart) / this.interpolatedSettingsTimeSegment);

					if(this.settings.setSpeed){
	        	anim[clipName].speed = Mathf.Lerp(this.interpolatedSettingsSpeed, this.settings.speed, this.interpolatedSettingsTimeInterpolation);
					}	

					if(this.settings.setTime){
						// The target is recomputed on each call by GetTime, so in the
						// time-position modes it follows the state's current time.
						anim[clipName].time = Mathf.Lerp(this.interpolatedSettingsTime, this.settings.GetTime(anim, clip), this.interpolatedSettingsTimeInterpolation);

						if(!this.settings.setSpeed){
		        	// Without a speed setting the state is held still so only the blend moves its
		        	// time.
		        	anim[clipName].speed = 0;
						}
					}

	      }else {
	        // Blend finished: targets are written exactly, and the zero segment stops blending on
	        // later calls.
	        this.interpolatedSettingsTimeSegment = 0;
	        this.interpolatedSettingsTimeInterpolation = 1f;
					if(this.settings.setSpeed){
		        anim[clipName].speed = this.settings.speed;
					}	
					if(this.settings.setTime){
		        this.SetTime(anim);
					}	
	      }
      }
    }
  }

	public virtual void DoSetTime(Animation anim, AnimationClip clip){
	  clipName = clip != null ? clip.name : anim.clip.name;

    // Blending is used only when no clips are listed; with clips, the time is set at once.
    if(this.settings.crossFade > 0 && this.settings.clips.Length == 0){
      this.interpolatedSettingsTime = anim[clipName].time;      
      this.interpolatedSettingsTimeSegment = this.settings.crossFade;

	    this.interpolatedSettingsTimeStart = Time.time;
	    this.interpolatedSettingsTimeEnd = this.interpolatedSettingsTimeStart + this.interpolatedSettingsTimeSegment;
	    this.interpolatedSettingsTimeInterpolation = 0;

	    if(this.settings.setTimeMode == TemplateEventAnimationsSetTimeMode.ToClosestTimePosition){
		    // Clears the recorded distance so the next GetTime call, from the first blend frame,
		    // records a new one.
		    this.settings.ResetClosestTimeDifference();
	    }
    }else{
      this.SetTime(anim);
    }
	}

	public virtual void DoSetSpeed(Animation anim, AnimationClip clip){
	  clipName = clip != null ? clip.name : anim.clip.name;

		if(this.settings.crossFade > 0 && this.settings.clips.Length == 0){
	    // Shares the blend timing with DoSetTime; when both run in one call, the same start and
	    // end times are written again.
	    this.interpolatedSettingsSpeed = anim[clipName].speed;      
	    this.interpolatedSettingsTimeSegment = this.settings.crossFade;

	    this.interpolatedSettingsTimeStart = Time.time;
	    this.interpolatedSettingsTimeEnd = this.interpolatedSettingsTimeStart + this.interpolatedSettingsTimeSegment;
		}else{      
      anim[clipName].speed = this.settings.speed;
		}
	}

  public virtual void ResetAnimation(){
		for(var i = 0; i < this.settings.animations.Length; i++){
			var anim = this.settings.animations[i];

			AnimationClip clip = (
			  this.settings.clips.Length > i
			    ? this.settings.clips[i]
			    : null
			);

			if(anim){
        // Read before the clip swap; if the old clip's state was disabled, the new clip's state is
        // disabled again after sampling.
        var wasEnabled = anim[anim.clip.name].enabled;

        if(clip != null){
          anim.clip = clip;
        }

        clipName = clip != null ? clip.name : anim.clip.name;

        anim[clipName].enabled = true;

				if(this.settings.setTime){
          DoSetTime(anim, clip);
				}


				if(this.settings.setSpeed){
          DoSetSpeed(anim, clip);
				}
      
				anim.Sample();

        if(!wasEnabled){
         anim[clipName].enabled = false;
        }
			}
		}    

		this.RegisterEventEnd();
  }

  public virtual void SetTime(Animation anim){
    // Uses the Animation's current clip, not the slot's clip, for both the state and the target
    // time.
    anim[anim.clip.name].time = this.settings.GetTime(anim, anim.clip);
	}  

  public override void StartEvent(object[] _params){
    base.StartEvent(_params);
  }

  public override void StartEventSpecific(object[] param){
    // Start is registered before the mode runs, since each mode may register the end within the
    // same call. An unrecognised mode registers a start only.
    this.RegisterEventStart();
    
    if(this.settings.mode == TemplateEventAnimationsMode.Play){
    	this.PlayAnimation();
    }else if(this.settings.mode == TemplateEventAnimationsMode.Stop){
    	this.StopAnimation();
    }else if(this.settings.mode == TemplateEventAnimationsMode.Reset){
      this.ResetAnimation();
    }
  }
}
