/*
 * Sets Animator float parameters and layer weights from event settings, optionally blending a
 * float over crossFade seconds. A parameter's SetFloatValue records a blend in its
 * TemplateEventAnimatorFloatInterpolationData. On each call, UpdateFloatValueInterpolation first
 * decides whether that blend is frozen: by any layer transition, by named states or transitions
 * and their time or progress ranges, or by an earlier overlapping blend from the list given to
 * SetAllFloatInterpolationData. It then advances the blend and writes the value. The state,
 * transition and crossfade structs report a freeze type for a given time or progress, and layer
 * settings resolve a layer by name and set or lerp its weight.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class TemplateEventAnimatorFloatInterpolationData{
	/// <summary>
	/// Status text rebuilt by every Update call.
	/// </summary>
	public string id = "";
	public string parentName = "";
	public string name = "";
	public float interpolatedValue;

	public float fromValue;
	public float toValue;

	public float time;
	public float timeStart;
	public float timeEnd;

	/// <summary>
	/// When true, Update neither advances time nor changes the value, so the blend pauses.
	/// </summary>
	public bool frozen;

	public TemplateEventAnimatorFloatInterpolationData(){
	}

	public virtual bool IsInProgress(){
		// Inclusive range check; time > 0 means an all-zero, reset instance never counts as
		// running.
		if(time > 0 && time >= timeStart && time <= timeEnd){
			return true;
		}
		return false;
	}

	/// <summary>
	/// id and parentName are not copied and keep their defaults.
	/// </summary>
	public TemplateEventAnimatorFloatInterpolationData(TemplateEventAnimatorFloatInterpolationData settings){
		this.name = settings.name;
    this.interpolatedValue = settings.interpolatedValue;

    this.fromValue = settings.fromValue;
    this.toValue = settings.toValue;

    this.time = settings.time;
    this.timeStart = settings.timeStart;
    this.timeEnd = settings.timeEnd;

    this.frozen = settings.frozen;
	}

	public virtual void Reset(){
		// Logs to the console on every call, including once per finished blend.
		Debug.Log("Reset");
    this.interpolatedValue = 0;

    this.fromValue = 0;
    this.toValue = 0;

    this.time = 0;
    this.timeStart = 0;
    this.timeEnd = 0;

    this.frozen = false;
	}

	public virtual float GetInterpolation(){
		// Fraction of the blend elapsed, 0 at timeStart and 1 at timeEnd. Example: start 10, end
		// 12 and time 11 give 0.5.
		return (this.time - this.timeStart) / (this.timeEnd - this.timeStart);
	}


	/// <summary>
	/// Moves one step while running and not frozen, and returns whether it did. The value is taken
	/// from the fraction before time advances, so the step that reaches 1 writes the final value
	/// and then Reset clears the rest of the data.
	/// </summary>
	public virtual bool Update(){
    float interpolation = this.GetInterpolation();
    this.id = this.parentName + "." + this.name + (this.frozen ? " - frozen" : "") + " interpolation:" + interpolation;
    if(this.IsInProgress() && !this.frozen){
      this.interpolatedValue = Mathf.Lerp(this.fromValue, this.toValue, interpolation);					

			// Capping at timeEnd makes the last step land exactly on fraction 1: with start 10,
			// end 11, time 10.98 and deltaTime 0.05, time becomes 11 and the next call writes
			// toValue.
			this.time = Mathf.Min(this.time + Time.deltaTime, this.timeEnd);

			if(interpolation >= 1){
				float finalValue = this.interpolatedValue;
				this.Reset();
				this.interpolatedValue = finalValue;
			}

      return true;
    }
    return false;
	}
}

[System.Serializable]
public class TemplateEventAnimatorCrossFadeStruct{
  public string name = "";
  public float timeFrom = 0;
  public float timeTo = 0;
  public float progressFrom = 0;
  public float progressTo = 0;

	public TemplateEventAnimatorCrossFadeStruct(TemplateEventAnimatorCrossFadeStruct settings){
		this.name = settings.name;
    this.timeFrom = settings.timeFrom;
    this.timeTo = settings.timeTo;
    this.progressFrom = settings.progressFrom;
    this.progressTo = settings.progressTo;
	}

	public virtual TemplateEventAnimatorCrossFadeFreezeType IsFrozenByTime(float currentStateTime){
	  // A range counts as set when either bound is positive, so a range from 0 to 0.5 works.
	  // Example: 0 to 0.5 with time 0.3 gives Time, and with 0.7 gives None.
	  if(this.timeFrom > 0 || this.timeTo > 0){
	  	if(currentStateTime >= this.timeFrom && currentStateTime <= this.timeTo){
	  		return TemplateEventAnimatorCrossFadeFreezeType.Time;
	  	}
	  	return TemplateEventAnimatorCrossFadeFreezeType.None;
	  }
	  return TemplateEventAnimatorCrossFadeFreezeType.Any;
	}

	public virtual TemplateEventAnimatorCrossFadeFreezeType IsFrozenByProgress(float currentStateProgress){
	  if(this.progressFrom > 0 || this.progressTo > 0){
	  	if(currentStateProgress >= this.progressFrom && currentStateProgress <= this.progressTo){
	  		return TemplateEventAnimatorCrossFadeFreezeType.Progress;
	  	}
	  	return TemplateEventAnimatorCrossFadeFreezeType.None;
	  }
	  return TemplateEventAnimatorCrossFadeFreezeType.Any;
	}
  
}

[System.Serializable]
public class TemplateEventAnimatorTransitionStruct{
  [Tooltip("<LayerName>.<StateName> -> <LayerName>.<StateName>\n(pl: \"Base.Open -> Base.Opened\")")]
  public string name = "";
  public float progressFrom = 0;
  public float progressTo = 0;

	public TemplateEventAnimatorTransitionStruct(TemplateEventAnimatorTransitionStruct settings){
		this.name = settings.name;
    this.progressFrom = settings.progressFrom;
    this.progressTo = settings.progressTo;
	}

	/// <summary>
	/// Same rule as the state check: Any without a range, Progress inside it, None outside.
	/// </summary>
	public virtual TemplateEventAnimatorCrossFadeFreezeType IsFrozenByProgress(float currentStateProgress){
	  if(this.progressFrom > 0 || this.progressTo > 0){
	  	if(currentStateProgress >= this.progressFrom && currentStateProgress <= this.progressTo){
	  		return TemplateEventAnimatorCrossFadeFreezeType.Progress;
	  	}
	  	return TemplateEventAnimatorCrossFadeFreezeType.None;
	  }
	  return TemplateEventAnimatorCrossFadeFreezeType.Any;
	}
  
}

[System.Serializable]
public class TemplateEventAnimatorStateStruct{
  [Tooltip("<LayerName>.<StateName>\n(pl: \"Base.Open\")")]
  public string name = "";
  public float timeFrom = 0;
  public float timeTo = 0;
  public float progressFrom = 0;
  public float progressTo = 0;

	public TemplateEventAnimatorStateStruct(TemplateEventAnimatorStateStruct settings){
		this.name = settings.name;
    this.timeFrom = settings.timeFrom;
    this.timeTo = settings.timeTo;
    this.progressFrom = settings.progressFrom;
    this.progressTo = settings.progressTo;
	}

	public virtual TemplateEventAnimatorCrossFadeFreezeType IsFrozenByTime(float currentStateTime){
	  if(this.timeFrom > 0 || this.timeTo > 0){
	  	if(currentStateTime >= this.timeFrom && currentStateTime <= this.timeTo){
	  		return TemplateEventAnimatorCrossFadeFreezeType.Time;
	  	}
	  	return TemplateEventAnimatorCrossFadeFreezeType.None;
	  }
	  return TemplateEventAnimatorCrossFadeFreezeType.Any;
	}

	public virtual TemplateEventAnimatorCrossFadeFreezeType IsFrozenByProgress(float currentStateProgress){
	  if(this.progressFrom > 0 || this.progressTo > 0){
	  	if(currentStateProgress >= this.progressFrom && currentStateProgress <= this.progressTo){
	  		return TemplateEventAnimatorCrossFadeFreezeType.Progress;
	  	}
	  	return TemplateEventAnimatorCrossFadeFreezeType.None;
	  }
	  return TemplateEventAnimatorCrossFadeFreezeType.Any;
	}
  
}

[System.Serializable]
public class TemplateEventAnimatorsParameterSettingsStruct{
	[HideInInspector]
  public string id;
  public string name;
  public TemplateEventAnimatorParameterType type;

  public float floatValue;
  public int intValue;
  public bool boolValue;

  public float crossFade;
  public TemplateEventAnimatorStateStruct[] freezeInState;
  public TemplateEventAnimatorCrossFadeStruct[] freezeInCrossFade;
  public TemplateEventAnimatorTransitionStruct[] freezeInTransition;
  public bool freezeInAllTransition;

	/// <summary>
	/// This parameter's own blend, created lazily when null.
	/// </summary>
	private TemplateEventAnimatorFloatInterpolationData floatInterpolationData;
	/// <summary>
	/// Blends of other parameters, set by SetAllFloatInterpolationData and checked for the
	/// crossfade freeze.
	/// </summary>
	private TemplateEventAnimatorFloatInterpolationData[] allFloatInterpolationData;

	private string message;

  /// <summary>
  /// Starts from empty freeze lists and a fresh blend, then copies name, type, values and crossFade
  /// only; freeze lists and freezeInAllTransition are not copied.
  /// </summary>
  public TemplateEventAnimatorsParameterSettingsStruct(TemplateEventAnimatorsParameterSettingsStruct settings){
  	this.id = "";
  	this.name = "";
    this.freezeInState = new TemplateEventAnimatorStateStruct[0];
    this.freezeInCrossFade = new TemplateEventAnimatorCrossFadeStruct[0];
    this.freezeInTransition = new TemplateEventAnimatorTransitionStruct[0];
    this.floatInterpolationData = new TemplateEventAnimatorFloatInterpolationData();
    this.allFloatInterpolationData = new TemplateEventAnimatorFloatInterpolationData[0];
  	this.message = "";

		this.name = settings.name;
		this.type = settings.type;

    this.floatValue = settings.floatValue;
    this.intValue = settings.intValue;
    this.boolValue = settings.boolValue;

    this.crossFade = settings.crossFade;
	}

	public virtual void UpdateDataId(){
  	this.id = name + message;
	}

	public virtual TemplateEventAnimatorFloatInterpolationData GetFloatInterpolationData(){
		if(this.floatInterpolationData == null){
			this.floatInterpolationData = new TemplateEventAnimatorFloatInterpolationData();
		}
		return this.floatInterpolationData;
	}

	/// <summary>
	/// Copies the references into a new array, so later changes to the caller's array are not seen
	/// here, while the blend objects themselves are shared and their progress stays visible.
	/// </summary>
	public virtual void SetAllFloatInterpolationData(TemplateEventAnimatorFloatInterpolationData[] _allFloatInterpolationData){
		var i = 0;
		this.allFloatInterpolationData = new TemplateEventAnimatorFloatInterpolationData[0];
		for(i = 0; i < _allFloatInterpolationData.Length; i++){
			this.allFloatInterpolationData = this.allFloatInterpolationData.Concat(new TemplateEventAnimatorFloatInterpolationData[]{_allFloatInterpolationData[i]}).ToArray();
		}
	}

	public virtual void SetFloatValue(Animator[] animators){
		var i = 0;
		for(i = 0; i < animators.Length; i++){
			SetFloatValue(animators[i]);
		}
	}

	/// <summary>
	/// A positive crossFade starts a blend from the animator's current value to floatValue,
	/// beginning now; otherwise the value is written at once. Calling this for several animators
	/// restarts the same blend each time, so fromValue comes from the last animator.
	/// </summary>
	public virtual void SetFloatValue(Animator animator){
	  if(this.crossFade > 0 ){
	  	if(this.floatInterpolationData == null){
	  		this.floatInterpolationData = new TemplateEventAnimatorFloatInterpolationData();
	  	}
  	  this.floatInterpolationData.name = this.name;
  	  this.floatInterpolationData.timeStart = Time.time;
  	  this.floatInterpolationData.time = this.floatInterpolationData.timeStart;
  	  this.floatInterpolationData.timeEnd = this.floatInterpolationData.timeStart + this.crossFade;

  	  this.floatInterpolationData.fromValue = animator.GetFloat(this.name);
  	  this.floatInterpolationData.toValue = this.floatValue;

  	  this.floatInterpolationData.interpolatedValue = this.floatInterpolationData.fromValue;
  	  this.floatInterpolationData.frozen = false;
	  }else{
      animator.SetFloat(this.name, this.floatValue);
  	}
	}


	public virtual void UpdateFloatValueInterpolation(Animator[] animators){
		var i = 0;
		for(i = 0; i < animators.Length; i++){
			UpdateFloatValueInterpolation(animators[i]);
		}
	}

 	public virtual void UpdateFloatValueInterpolation(Animator animator){
    var i = 0;
    var j = 0;
    var frozenByTime = TemplateEventAnimatorCrossFadeFreezeType.Time;
    var frozenByProgress = TemplateEventAnimatorCrossFadeFreezeType.Time;
    // message is rebuilt on every call and starts as a single space.
    this.message = " ";

    if(this.floatInterpolationData != null){
      // frozen is recomputed from scratch on each call; the checks run in order, and the state and
      // transition checks can clear a freeze set by an earlier check.
      this.floatInterpolationData.frozen = false;

    	if(this.freezeInAllTransition){
    		for(j = 0; j < animator.layerCount; j++){
  				// Any layer that is mid-transition pauses the blend.
  				if(animator.IsInTransition(j)){
  					this.floatInterpolationData.frozen = true;
  					break;
  				}
    		}
    	}

    	if(this.freezeInState.Length > 0){
        for(i = 0; i < this.freezeInState.Length; i++){
          for(j = 0; j < animator.layerCount; j++){
            
            var stateInfo = animator.GetCurrentAnimatorStateInfo(j);

            if(stateInfo.IsName(this.freezeInState[i].name)){
              
              // Example: normalizedTime 2.25 and length 4 give progress 0.25 and time 1 second.
              frozenByTime = this.freezeInState[i].IsFrozenByTime((stateInfo.normalizedTime % 1) * stateInfo.length);
              frozenByProgress = this.freezeInState[i].IsFrozenByProgress(stateInfo.normalizedTime % 1);
              // A state freezes the blend when its time is inside the set time range, its
              // progress is inside the progress range, or no ranges are set at all. Progress is
              // taken from normalizedTime modulo 1, so each loop counts again from 0.
              if(frozenByTime == TemplateEventAnimatorCrossFadeFreezeType.Time || frozenByProgress == TemplateEventAnimatorCrossFadeFreezeType.Progress){
              	this.floatInterpolationData.frozen = true;
              	break;
              }else if(frozenByTime == TemplateEventAnimatorCrossFadeFreezeType.Any && frozenByProgress == TemplateEventAnimatorCrossFadeFreezeType.Any){
              	this.floatInterpolationData.frozen = true;
              	break;
              }else{
              	// A matching state whose ranges are set but missed unfreezes, and the next listed
              	// state is tried.
              	this.floatInterpolationData.frozen = false;
              	break;
              }

            }
          }

          if(this.floatInterpolationData.frozen){
            this.message += "frozen by STATE: " + this.freezeInState[i].name + " ";
          	break;
          }
        }
      }

      if(this.freezeInTransition.Length > 0){
        for(i = 0; i < this.freezeInTransition.Length; i++){
          for(j = 0; j < animator.layerCount; j++){
            
            var transitionInfo = animator.GetAnimatorTransitionInfo(j);
            
            if(transitionInfo.IsName(this.freezeInTransition[i].name)){

              frozenByProgress = this.freezeInTransition[i].IsFrozenByProgress(transitionInfo.normalizedTime);
              // A matching transition with no range set freezes throughout; with a range, it
              // freezes only while its progress is inside.
              if(frozenByProgress == TemplateEventAnimatorCrossFadeFreezeType.Progress || frozenByProgress == TemplateEventAnimatorCrossFadeFreezeType.Any){
              	this.floatInterpolationData.frozen = true;
              	break;
              }else{
              	this.floatInterpolationData.frozen = false;
              	break;
              }

            }
          }

          if(this.floatInterpolationData.frozen){
            this.message += "frozen by Transition: " + this.freezeInTransition[i].name + " ";
          	break;
          }
        }
      }
      if(this.freezeInCrossFade.Length > 0){
        for(i = 0; i < this.freezeInCrossFade.Length; i++){
          if(this.allFloatInterpolationData != null){
            for(j = 0; j < this.allFloatInterpolationData.Length; j++){

              // Another blend that is running and started earlier takes precedence, so this one
              // waits. If it drives the same parameter name, this blend's start value becomes that
              // blend's target, so it resumes from where the earlier one ends. Example: an earlier
              // 0-to-1 Speed blend holds this Speed blend, whose fromValue becomes 1.
              if(
                this.allFloatInterpolationData[j] != this.floatInterpolationData 
                && this.allFloatInterpolationData[j].IsInProgress() 
                && this.allFloatInterpolationData[j].timeStart < this.floatInterpolationData.timeStart
              ){
                this.message += "frozen by CrossFade: " + this.allFloatInterpolationData[j].parentName + "." + this.allFloatInterpolationData[j].name + " ";
                this.floatInterpolationData.frozen = true;
                if(this.allFloatInterpolationData[j].name == this.floatInterpolationData.name){
		                this.floatInterpolationData.fromValue = this.allFloatInterpolationData[j].toValue;		
                }
                break;
              }
            }
          }

          if(this.floatInterpolationData.frozen){
          	break;
          }
        }
      }

      // The value is written only on a step that actually advanced, so a frozen or idle blend
      // leaves the parameter untouched.
      if(this.floatInterpolationData.Update()){
        this.message += "setting: " + animator.name + " (" + this.floatInterpolationData.GetInterpolation() + ")";
        animator.SetFloat(this.name, this.floatInterpolationData.interpolatedValue);
      }
    }
	}
}

[System.Serializable]
public class TemplateEventAnimatorsLayerSettingsStruct{
	[HideInInspector]
  public string id;
  public string name;

  public float weight;
  public float crossFade;
  public string syncWithParameter;

	/// <summary>
	/// Cached by GetIndex; stays 0 when the name is not found.
	/// </summary>
	private int layerIndex;
  private float weightFrom;
  private float weightTo;
  private float weightTimeStart;
  private float weightTimeEnd;
	private bool useIndex;

	private string message;

  public TemplateEventAnimatorsLayerSettingsStruct(TemplateEventAnimatorsLayerSettingsStruct settings){
    this.id = "";
    this.name = "";
    this.syncWithParameter = "";
    this.message = ""; 
		this.name = settings.name;
		this.weight = settings.weight;

    this.crossFade = settings.crossFade;
	}

	public virtual void UpdateDataId(){
  	this.id = name + message;
	}

	public virtual void SetWeight(Animator animator){
		// The index comes from GetIndex, so an unknown name sets the weight of layer 0.
		animator.SetLayerWeight(GetIndex(animator), weight);
	}

	public virtual int GetIndex(Animator animator){
		var i = 0;
		// The lookup runs once; later calls, even for another Animator, reuse the cached index.
		if(!useIndex){
			int indexByName = -1;
			if(name!=""){
				for(i = 0; i < animator.layerCount; i++){
					if(animator.GetLayerName(i) == name){
						indexByName = i;
						break;
					}
				}
			}

			if(indexByName >= 0 && indexByName < animator.layerCount){
				layerIndex = indexByName;
			}

			useIndex = true;
		}


		return layerIndex;
	}

	public virtual void UpdateInterpolation(){

	  // Lerps only when both times are positive; Mathf.Lerp clamps the fraction, so the weight
	  // holds at weightTo after weightTimeEnd. Example: from 0 to 1 over times 10 to 12, the
	  // weight is 0.5 at time 11.
	  if(this.weightTimeStart > 0 && this.weightTimeEnd > 0){
	    this.weight = Mathf.Lerp(this.weightFrom, this.weightTo, (Time.time - this.weightTimeStart) / (this.weightTimeEnd - this.weightTimeStart));
	  }
	}
}
