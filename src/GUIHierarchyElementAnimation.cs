/*
 * Runs a pair of clips, alpha and beta, on one hierarchy element. Each clip is tracked by a struct
 * wrapping its Unity AnimationState, which turns state time and direction into progress from 0 to
 * 1. A struct runs its start and end actions, which can activate or deactivate the element's
 * GameObject, and reports these moments to its owning state data. The owner switches which clip is
 * active. With waitForPreviousEnd set, it defers a switch while the other clip is still running
 * and resumes it from StateEnded. UpdateProgress must be called repeatedly with the current
 * AnimationState, and each struct only adopts a state whose clip matches its own.
 */
using UnityEngine;

[System.Serializable]
public class GUIHierarchyElementAnimationStateDataStruct
{
  public AnimationClip animationClip;
  public GUIHierarchyElementAnimationAction action;
  public int direction;
  public float speed;

  public AnimationState animationState;

  public bool animationStateEnabled;
  public bool skipAnimation;
  public float animationStateTime;
  /// <summary>
  /// -1 means progress was never computed; SetActiveBeta reads alpha.progress != -1 as proof that
  /// alpha has started.
  /// </summary>
  public float progress = -1;
  [System.NonSerialized]
  private GUIHierarchyElementAnimationStateData stateData;
  private float lastProgress;
  private float oldDirection;

  virtual public void SetStateData(GUIHierarchyElementAnimationStateData _stateData)
  {
    stateData = _stateData;
  }

  virtual public void SetDirection(AnimationClip _animationClip, float transitionDuration)
  {
    float oldDirection = direction;
    if (_animationClip == animationClip)
    {
      // Only the matching clip changes: a transitionDuration of 0 or more plays forward (1), and a
      // negative one such as -0.3 plays in reverse (-1). A change of direction rewinds the time to
      // the new starting end.
      direction = transitionDuration >= 0 ? 1 : -1;
    }

    if (oldDirection != direction) ResetTime();
  }

  virtual public void SetActive(bool _active)
  {
    if (this.animationState != null)
    {
      animationState.enabled = _active;
      // Weight follows enabled, so a disabled state also contributes nothing to blending.
      animationState.weight = _active ? 1 : 0;
      animationStateEnabled = _active;
    }
  }

  virtual public void SetSpeed(AnimationClip _animationClip, float _speed)
  {
    if (_animationClip == animationClip)
    {
      speed = _speed;
    }
  }

  virtual public void ResetTime()
  {
    if (animationState != null)
    {
      // Forward playback starts at time 0 and reverse at the clip end; for a 0.5 s clip, reverse
      // sets the time to 0.5.
      if (direction >= 0)
      {
        animationState.time = 0;
      }
      else
      {
        animationState.time = animationState.length;
      }

    }
    else
    {
      if (stateData != null && stateData.hierarchyElement != null)
      {
        if (stateData.hierarchyElement.InTestMode()) RenderSharp.Debug.Log("ResetTime - !animationState");
      }
    }
  }

  virtual public bool IsActive()
  {
    return (this.animationState != null && this.animationState.enabled);
  }

  virtual public float GetProgress()
  {
    if (direction >= 0)
    {
      // For a 2 s state at time 0.5, forward progress is 0.25 and reverse is 1 - 0.25 = 0.75, so
      // reverse progress starts at 0 from the clip end. The animationState must be set before this
      // is called.
      this.progress = this.animationState.time / this.animationState.length;
    }
    else
    {
      this.progress = 1 - this.animationState.time / this.animationState.length;
    }
    return this.progress;
  }

  virtual public void SetAnimationState(AnimationState _animationState)
  {
    // Because only a state whose clip matches is adopted, handing the same state to both structs
    // updates just the one that owns that clip.
    if (_animationState != null && _animationState.clip == animationClip)
    {
      this.animationState = _animationState;
    }
  }

  virtual public float UpdateProgress(AnimationState _animationState)
  {
    this.SetAnimationState(_animationState);

    if (this.animationState != null)
    {
      this.progress = this.GetProgress();
      this.animationStateTime = this.animationState.time;

      if (stateData != null && stateData.hierarchyElement != null)
      {
        stateData.hierarchyElement.InTestMode();
      }

      // The start is detected on the step from a last progress of 0 to a positive one;
      // lastProgress starts at 0, so the first positive reading fires it. stateData must be set,
      // which SetData does for both structs.
      if (this.lastProgress == 0 && this.progress > 0)
      {
        this.DoActionAtStart();
        stateData.StateStarted(this);
      }

      // StateEnded runs while this state is still enabled, so a deferred switch to the other clip
      // passes its progress-below-1 check. SetActive(false) then disables the state, so the end
      // fires only once.
      if (this.progress >= 1 && this.animationState.enabled)
      {
        stateData.StateEnded(this);
        this.DoActionAtEnd();
        this.SetActive(false);
      }

      this.lastProgress = this.progress;
    }

    return this.progress;
  }

  virtual public void SetAction(AnimationClip _animationClip, GUIHierarchyElementAnimationAction _action)
  {
    if (animationClip == _animationClip)
    {
      this.action = _action;
    }
  }

  virtual public void DoActionAtStart()
  {
    if (stateData != null && stateData.hierarchyElement && stateData.hierarchyElement.InTestMode())
    {
      RenderSharp.Debug.Log(stateData.hierarchyElement.rectTransform.parent.name + (stateData.alpha == this ? "A" : "ß") + " - DoActionAtStart (" + progress + ") t:" + (this.animationState != null ? this.animationState.time.ToString() : "?"));
    }

    if (stateData != null)
    {
      // Only GameObjectActive acts at the start and only GameObjectInactive acts at the end, so an
      // element appears as its clip begins and disappears after its clip finishes.
      switch (this.action)
      {
        case GUIHierarchyElementAnimationAction.None:
          break;

        case GUIHierarchyElementAnimationAction.GameObjectActive:
          if (stateData.hierarchyElement)
          {
            stateData.hierarchyElement.SetActive(true);
          }
          break;

        case GUIHierarchyElementAnimationAction.GameObjectInactive:
          break;
      }
    }
  }

  virtual public void DoActionAtEnd()
  {
    if (stateData != null && stateData.hierarchyElement && stateData.hierarchyElement.InTestMode()) RenderSharp.Debug.Log(stateData.hierarchyElement.name + " - DoActionAtEnd (" + progress + ")");

    if (stateData != null)
    {
      switch (this.action)
      {
        case GUIHierarchyElementAnimationAction.None:
          break;

        case GUIHierarchyElementAnimationAction.GameObjectActive:
          break;

        case GUIHierarchyElementAnimationAction.GameObjectInactive:
          
          if (stateData.hierarchyElement)
          {
            stateData.hierarchyElement.SetActive(false);
          }
          break;
      }
    }
  }
}

[System.Serializable]
public class GUIHierarchyElementAnimationStateData
{
  public GUIHierarchyElement hierarchyElement;
  public GUIHierarchyElementAnimationStateDataStruct alpha = new GUIHierarchyElementAnimationStateDataStruct();
  public GUIHierarchyElementAnimationStateDataStruct beta = new GUIHierarchyElementAnimationStateDataStruct();
  public bool waitForPreviousEnd = true;
  /// <summary>
  /// The struct a deferred switch is waiting on; the initial value matches neither alpha nor beta,
  /// and SetActiveClip clears it to null.
  /// </summary>
  private GUIHierarchyElementAnimationStateDataStruct waitingForState = new GUIHierarchyElementAnimationStateDataStruct();
  /// <summary>
  /// When true, beta may only start after alpha has started.
  /// </summary>
  private bool betaNeedsAlpha = true;

  public GUIHierarchyElementAnimationStateData(AnimationClip alphaAnimationClip, AnimationClip betaAnimationClip, GUIHierarchyElement _hierarchyElement)
  {
    this.SetData(alphaAnimationClip, betaAnimationClip);
    this.hierarchyElement = _hierarchyElement;
  }

  public GUIHierarchyElementAnimationStateData(AnimationClip alphaAnimationClip, AnimationClip betaAnimationClip)
  {
    this.SetData(alphaAnimationClip, betaAnimationClip);
  }

  virtual public void SetData(AnimationClip alphaAnimationClip, AnimationClip betaAnimationClip)
  {
    // Both structs are replaced, discarding any earlier state, action, direction and speed.
    this.alpha = new GUIHierarchyElementAnimationStateDataStruct();
    this.alpha.SetStateData(this);
    this.alpha.animationClip = alphaAnimationClip;
    this.beta = new GUIHierarchyElementAnimationStateDataStruct();
    this.beta.SetStateData(this);
    this.beta.animationClip = betaAnimationClip;
  }

  virtual public void SetAction(AnimationClip animationClip, GUIHierarchyElementAnimationAction action)
  {
    // The call is broadcast to both structs and each applies it only if the clip is its own; if
    // alpha and beta share a clip, both change.
    alpha.SetAction(animationClip, action);
    beta.SetAction(animationClip, action);
  }

  virtual public void SetDirection(AnimationClip animationClip, float transitionDuration)
  {
    alpha.SetDirection(animationClip, transitionDuration);
    beta.SetDirection(animationClip, transitionDuration);
  }

  virtual public void SetSpeed(AnimationClip _animationClip, float _speed)
  {
    alpha.SetSpeed(_animationClip, _speed);
    beta.SetSpeed(_animationClip, _speed);
  }

  virtual public void SetActiveClip(AnimationClip _animationClip)
  {
    // A pending wait is dropped first. Alpha is tested before beta, so a clip used by both selects
    // alpha.
    waitingForState = null;
    if (alpha.animationClip == _animationClip)
    {
      this.SetActiveAlpha();
      return;
    }

    if (beta.animationClip == _animationClip)
    {
      this.SetActiveBeta();
      return;
    }
  }

  virtual public void SetBetaNeedsAlpha(bool _betaNeedsAlpha)
  {
    this.betaNeedsAlpha = _betaNeedsAlpha;
  }

  virtual public void SetWaitForPreviousEnd(bool _waitForPreviousEnd)
  {
    this.waitForPreviousEnd = _waitForPreviousEnd;
  }

  virtual public void SetActiveAlpha()
  {
    alpha.skipAnimation = false;
    // The switch is deferred only while beta is enabled and below full progress; StateEnded
    // completes it once beta finishes.
    if (waitForPreviousEnd && beta.IsActive() && beta.GetProgress() < 1)
    {
      waitingForState = beta;
      return;
    }
    alpha.SetActive(true);
    beta.SetActive(false);
    beta.ResetTime();
  }

  virtual public void SetActiveBeta()
  {
    beta.skipAnimation = false;
    if (waitForPreviousEnd && alpha.IsActive() && alpha.GetProgress() < 1)
    {
      waitingForState = alpha;
      return;
    }
    // check if previous animation started
    if (alpha.progress != -1 || !this.betaNeedsAlpha)
    {
      beta.SetActive(true);
      alpha.SetActive(false);
      alpha.ResetTime();
    }
    else
    {
      // The else branch starts nothing and only flags beta.
      beta.skipAnimation = true;
    }
  }

  virtual public void StateStarted(GUIHierarchyElementAnimationStateDataStruct stateDataStruct)
  {
  }

  virtual public void StateEnded(GUIHierarchyElementAnimationStateDataStruct stateDataStruct)
  {
    // Only the switch actually waited on is resumed; the end of any other clip changes nothing
    // here.
    if (waitingForState == stateDataStruct)
    {
      if (stateDataStruct == alpha) this.SetActiveBeta();
      if (stateDataStruct == beta) this.SetActiveAlpha();
    }
  }

  virtual public void SetAnimationState(AnimationState animationState)
  {
    alpha.SetAnimationState(animationState);
    beta.SetAnimationState(animationState);
  }

  virtual public void UpdateProgress(AnimationState animationState)
  {
    // Alpha is updated before beta on every call.
    alpha.UpdateProgress(animationState);
    beta.UpdateProgress(animationState);
  }
}

[System.Serializable]
public class GUIHierarchyElementAnimationStateVariableStruct
{
  public AnimationState animationState;
  public float speed;
  public float weight;
  public bool enabled;
  public bool freezed;

  /// <summary>
  /// Snapshots speed, weight and enabled so Thaw can restore them; the AnimationState passed in
  /// must not be null.
  /// </summary>
  public GUIHierarchyElementAnimationStateVariableStruct(AnimationState _animationState)
  {
    this.animationState = _animationState;
    this.speed = animationState.speed;
    this.weight = animationState.weight;
    this.enabled = animationState.enabled;
  }

  virtual public void Freeze()
  {
    animationState.speed = 0;
    animationState.weight = 0;
    animationState.enabled = false;
    freezed = true;
  }

  virtual public void Thaw()
  {
    animationState.speed = this.speed;
    animationState.weight = this.weight;
    animationState.enabled = this.enabled;
    // Thaw also rewinds the time to 0, so playback restarts instead of resuming where Freeze
    // stopped it.
    animationState.time = 0;
    freezed = false;
  }
}
