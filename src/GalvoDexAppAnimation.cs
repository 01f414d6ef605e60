/*
 * Animates UI objects in two ways, advanced each FixedUpdate from Time.time: a float moves a
 * RectTransform along one axis, and a fade lerps a CanvasGroup alpha. The Float and Fade overloads
 * record start values, targets and end actions, then set isFloating or isFading. On completion
 * FixedUpdate applies the end action (deactivate or destroy the target), clears that animation's
 * state and calls Callback. While one animation of a kind is running, a new call of that kind is
 * ignored, but its target is still activated.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One float and one fade can run at the same time. They share selfDestroy and
/// callbackObject.
/// </summary>
[System.Serializable]
public class GalvoDexAppAnimation : MonoBehaviour {
    //bool isFloating means move object in or out e.g. opening or closing a menu
    private bool isFloating;
    /// <summary>
    /// Duration in seconds; each Float overload sets it, and the end of a float resets it to 0.
    /// </summary>
    private float floatTimeTaken = 0.1f;
    private float floatStartTime;
    private float floatStartPosition;
    private float floatEndPosition;
    private GameObject floatObject;
    /// <summary>
    /// "Left" or "Right" moves x, and "Up" or "Down" moves y. An empty string or any other value
    /// leaves the position as it is, but the float still ends after floatTimeTaken.
    /// </summary>
    private string floatDirection;

    //bool isFade means fade object in or out
    private bool isFading;
    
    public virtual void SetIsFading(bool b) {
		this.isFading = b;
	}
	
	public virtual bool GetIsFading() {
		return isFading;
	}
	
	public virtual void SetIsFloating(bool b) {
		this.isFloating = b;
	}
	
	public virtual bool GetIsFloating() {
		return isFloating;
	}
    
    private float fadeTimeTaken = 0.1f;
    private float fadeStartTime;

    private GameObject fadeObject;
    private CanvasGroup fadeCanvasGroup;
    private float fadeStartValue;
    private float fadeEndValue;

    /// <summary>
    /// turnItOff deactivates the float object and fadeTurnItOff deactivates the fade object.
    /// destroy destroys the fade object. selfDestroy destroys this host once both animations are
    /// idle, and nothing here clears it.
    /// </summary>
    private bool turnItOff;
    private bool fadeTurnItOff;
    private bool destroy;
    private bool selfDestroy;
    
    [HideInInspector]
    public string additionalProperties;
    /// <summary>
    /// Every accepted Float or Fade call overwrites it, so Callback sends the most recently started
    /// target, even when the other animation is the one finishing.
    /// </summary>
    public GameObject callbackObject;
 
    public virtual void FixedUpdate() {
		if( isFloating ) {
			// Mathf.Lerp clamps this fraction to 0..1, so an overshoot lands exactly on the end.
			// Start at 1.0 s with 0.2 s: at 1.1 s it is 0.5 and the position is halfway; at 1.25 s
			// the end position is written and the float finishes.
			float tmpPerc = (Time.time - floatStartTime)/floatTimeTaken;

			if (floatDirection != "") {
				var tempObject = floatObject;
				var tempPos = tempObject.GetComponent<RectTransform>().localPosition;

				if(floatDirection=="Left" || floatDirection == "Right") {
					tempPos.x = Mathf.Lerp (floatStartPosition,floatEndPosition,tmpPerc);
				}
				else if(floatDirection=="Up" || floatDirection=="Down") {
					tempPos.y = Mathf.Lerp (floatStartPosition,floatEndPosition,tmpPerc);
				}
				tempObject.GetComponent<RectTransform>().localPosition = tempPos;
			}

			//floating ends
			if( tmpPerc>=1 ) {

				// turnItOff is only set by a float; a fade uses its own flag, so this hides the
				// float object and clears the flag.
				if(turnItOff) {
					if( floatObject != null ) {
						floatObject.SetActive (false);
					}
					turnItOff = false;
				} 

				isFloating = false;
				floatStartPosition = 0.0f;
				floatEndPosition =0.0f;
				floatObject = null;
				floatTimeTaken = 0.0f;
				floatDirection = null;
				
				// Notifies galvoDexFreeViewCanvas, if it exists, after the end state is applied.
				Callback();
			
				// Each animation's end checks that the other is idle, so the host is destroyed by
				// whichever finishes last.
				if(selfDestroy && !isFading) {
					Destroy(this.gameObject);
				}

			}
		} // if isFloating

        if (isFading)
        {
            var fadeTmpPerc = (Time.time - fadeStartTime) / fadeTimeTaken;

            if (fadeCanvasGroup)
            {
                fadeCanvasGroup.alpha = Mathf.Lerp(fadeStartValue, fadeEndValue, fadeTmpPerc);
            }

            if (fadeTmpPerc >= 1)
            {

                // fadeTurnItOff takes precedence over destroy when both are set; only
                // FadeAndDestroy sets destroy.
                if (fadeTurnItOff)
                {
                    if (fadeObject != null)
                    {
                        fadeObject.SetActive(false);
                    }

                    fadeTurnItOff = false;
                } else if (destroy)
                {
                    Destroy(fadeObject);
                    destroy = false;
                }

                isFading = false;
                fadeObject = null;
                fadeTimeTaken = 0.0f;
                fadeStartTime = 0.0f;
                fadeEndValue = 0.0f;
                fadeCanvasGroup = null;
                fadeStartValue = 0.0f;
                
                Callback();
                
                if (selfDestroy && !isFloating)
                {
                    Destroy(this.gameObject);
                }
            }

        }
    }

    /// <summary>
    /// turnItOff is set when endPosition differs from visiblePosition by exact float comparison, so
    /// a move away from the visible position hides the target at the end.
    /// </summary>
    public virtual void Float(GameObject objectReference, float time, string direction, float visiblePosition,
        float startPosition, float endPosition)
    {
		if(!objectReference.activeInHierarchy) {
			objectReference.SetActive(true);
		}
		if( !isFloating ) {

			floatStartPosition = startPosition;
			floatEndPosition = endPosition;
			floatObject = objectReference;
			callbackObject = objectReference;
		
			floatTimeTaken = time;
			floatDirection = direction;
			floatStartTime = Time.time;
			isFloating = true;
		
			//to turn floater off after floating activation, if it goes to non-visible position.
			if( floatEndPosition != visiblePosition ) {
				turnItOff = true;
			}
		}
	}

	/// <summary>
	/// Passing true also sets selfDestroy; passing false leaves an earlier true in place.
	/// </summary>
	public virtual void Float(GameObject objectReference, float time, string direction, float visiblePosition,
	float startPosition, float endPosition, bool _selfDestroy ) {
		if(!objectReference.activeInHierarchy) {
			objectReference.SetActive(true);
		}
		if( !isFloating ) {

			floatStartPosition = startPosition;
			floatEndPosition = endPosition;
			floatObject = objectReference;
			callbackObject = objectReference;
		
			floatTimeTaken = time;
			floatDirection = direction;
			floatStartTime = Time.time;
			isFloating = true;
		
			//to turn floater off after floating activation, if it goes to non-visible position.
			if( floatEndPosition != visiblePosition ) {
				turnItOff = true;
			}
			if(_selfDestroy) {
				selfDestroy = true;
			}
		}
	}

	/// <summary>
	/// Fades from the target's current CanvasGroup alpha to endValue, so the target must carry a
	/// CanvasGroup. An endValue of exactly 0 deactivates the target when the fade ends.
	/// </summary>
	public virtual void Fade(GameObject objectReference, float time, float endValue) {
		if(!objectReference.activeInHierarchy) {
			objectReference.SetActive(true);
		}
		if( !isFading ) {

			fadeObject = objectReference;
			callbackObject = objectReference;
		
			fadeTimeTaken = time;
			fadeStartTime = Time.time;
			fadeEndValue = endValue;
			fadeCanvasGroup = objectReference.GetComponent<CanvasGroup>();
			fadeStartValue = fadeCanvasGroup.alpha;
			isFading = true;

			//to turn object off after fading, if it fades out completely.
			if( fadeEndValue == 0 ) {
				fadeTurnItOff = true;
			}
		}
	}
	
	public virtual void Fade(GameObject objectReference, float time, float endValue, bool _selfDestroy) {
		if(!objectReference.activeInHierarchy) {
			objectReference.SetActive(true);
		}
		if( !isFading ) {

			fadeObject = objectReference;
			callbackObject = objectReference;
		
			fadeTimeTaken = time;
			fadeStartTime = Time.time;
			fadeEndValue = endValue;
			fadeCanvasGroup = objectReference.GetComponent<CanvasGroup>();
			fadeStartValue = fadeCanvasGroup.alpha;
			isFading = true;

			//to turn object off after fading, if it fades out completely.
			if( fadeEndValue == 0 ) {
				fadeTurnItOff = true;
			}
			if(_selfDestroy) {
				selfDestroy = true;
			}
		}
	}

	public virtual void FadeAndDestroy(GameObject objectReference, float time, float endValue) {
		FadeAndDestroy(objectReference, time, endValue, false);
	}
	
	/// <summary>
	/// Like Fade, but an endValue of 0 destroys the target at the end instead of deactivating it.
	/// </summary>
	public virtual void FadeAndDestroy(GameObject objectReference, float time, float endValue, bool _selfDestroy) {
		if(!objectReference.activeInHierarchy) {
			objectReference.SetActive(true);
		}
		if( !isFading ) {

			fadeObject = objectReference;
			callbackObject = objectReference;
		
			fadeTimeTaken = time;
			fadeStartTime = Time.time;
			fadeEndValue = endValue;
			fadeCanvasGroup = objectReference.GetComponent<CanvasGroup>();
			fadeStartValue = fadeCanvasGroup.alpha;
			isFading = true;

			if( fadeEndValue == 0 ) {
				destroy = true;
			}
			if(_selfDestroy) {
				selfDestroy = true;
			}
		}
	}

	public virtual void FadeWithWaitCaller(GameObject objectReference, float time, float endValue, float wait, bool selfDestroy) {
		StartCoroutine( FadeWithWait(objectReference, time, endValue, wait, selfDestroy) );
	}

	/// <summary>
	/// The second Fade is ignored if the first is still running, so it takes effect only when wait
	/// is at least time. The selfDestroy parameter destroys the host here directly and does not set
	/// the field.
	/// </summary>
	public virtual IEnumerator FadeWithWait(GameObject objectReference, float time, float endValue, float wait, bool selfDestroy) {
		Fade(objectReference, time, endValue);
		yield return new WaitForSeconds(wait);
		Fade(objectReference, time, 0.0f);
		yield return new WaitForSeconds(time);
		GalvoDexAppToast.ToastFinished(objectReference);
		if(selfDestroy) {
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Searches with GameObject.Find on every call and passes callbackObject as the SendMessage
	/// argument; when no object has that name, nothing is sent.
	/// </summary>
	public virtual void Callback() {
		GameObject camera = GameObject.Find("galvoDexFreeViewCanvas");
		if(camera) {
			camera.SendMessage("TransitionFinishedCallback",callbackObject);
		}
	}
}
