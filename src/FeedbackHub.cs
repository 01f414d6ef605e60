using UnityEngine;
/// <summary>
/// Feedback Hub.
/// </summary>
[System.Serializable]
public class FeedbackHub : Feedback {
   /// <summary>
    /// Feedback array.
    /// </summary>
    public Feedback[] feedbacks=new Feedback[0];
    /// <summary>
    /// Selects the feedback.
    /// </summary>
    public int feedbackIndex;
    /// <summary>
    /// Resets the feedback index at start.
    /// </summary>
    public bool resetFeedbackIndexAtStart=true;
    /// <summary>
    /// The feedback change order.
    /// </summary>
    public FeedbackOrder feedbackOrder;
    /// <summary>
    /// The feedback order increasing.
    /// </summary>
    bool feedbackOrderIncreasing=true;
    /// <summary>
    /// The reseted.
    /// </summary>
    bool reseted=true;
    /// <summary>
    /// The original feedback index.
    /// </summary>
    int originalFeedbackIndex;
    /// <summary>
    /// The original clip.
    /// </summary>
    AnimationClip originalClip;
    /// <summary>
    /// The next feedback.
    /// </summary>
    Feedback nextFeedback;
    /// <summary>
    /// Sets the logic.
    /// </summary>
    /// <param name="_logic">Logic.</param>
    public override void SetLogic(Logic _logic){
        
        for (int i=0;i!=feedbacks.Length;i++){
            feedbacks[i].SetLogic(_logic);
        }
    }
    /// <summary>
    /// Sets the logic control.
    /// </summary>
    /// <param name="_logicControl">Logic control.</param>
    public override void SetLogicControl(LogicControl _logicControl){
        base.SetLogicControl(_logicControl);
        for (int i=0;i!=feedbacks.Length;i++){
            feedbacks[i].SetLogicControl(_logicControl);
        }
    }
    /// <summary>
    /// Starts the question.
    /// </summary>
    public override void OnStartCurrentQuestion () {
        base.OnStartCurrentQuestion();
    }
    /// <summary>
    /// Raises the start feedback event.
    /// </summary>
    /// <param name="rating">Rating.</param>
    public override void StartFeedback(QuizRating rating){
        // Start, end, stop and the active check only reach the current feedback, so the index has
        // to be valid whenever these run.
        feedbacks[feedbackIndex].StartFeedback(rating);
    }
    /// <summary>
    /// Ends the feedback.
    /// </summary>
    public override void EndFeedback(){
        feedbacks[feedbackIndex].EndFeedback();
    }
    /// <summary>
    /// Stops the feedback.
    /// </summary>
    public override void StopFeedback(){
        feedbacks[feedbackIndex].StopFeedback();
    }
    /// <summary>
    /// Determines whether this instance is active.
    /// </summary>
    /// <returns><c>true</c> if this instance is active; otherwise, <c>false</c>.</returns>
    public override bool IsActive(){
        return feedbacks[feedbackIndex].IsActive();
    }
    /// <summary>
    /// Prepares the feedback.
    /// </summary>
    public override void PrepareFeedback(string feedbackName){
        // When no name matches, nextFeedback stays as it was and the configured order decides.
        for (int i=0;i!=feedbacks.Length;i++){
            if (kUtils.StringsEqual(feedbacks[i].name,feedbackName)){
                nextFeedback=feedbacks[i];
                break;
            }
        }
        PrepareFeedback();
    }
    /// <summary>
    /// Prepares the feedback.
    /// </summary>
    public override void PrepareFeedback(){
        // The clip of the character that was current before switching is restored first, so a
        // character does not keep the default clip after another feedback takes over.
        bool isCharacter=feedbacks[feedbackIndex] as FeedbackCharacter != null;
        if (isCharacter&&originalClip!=null){
            ((FeedbackCharacter) feedbacks[feedbackIndex]).animatingObject.CrossFade(originalClip.name,.5f);
            ((FeedbackCharacter) feedbacks[feedbackIndex]).animatingObject.clip=originalClip;
            originalClip=null;
        }
        // The reset flag must be read before it is cleared below, so only the first preparation
        // after a reset keeps the original index.
        SetNextFeedback(reseted);
        reseted=false;
        if (feedbacks[feedbackIndex] as FeedbackCharacter != null){
            // The current clip is saved before the default one replaces it, so the next
            // preparation can cross fade back to it.
            originalClip=((FeedbackCharacter) feedbacks[feedbackIndex]).animatingObject.clip;
            ((FeedbackCharacter) feedbacks[feedbackIndex]).animatingObject.CrossFade(((FeedbackCharacter) feedbacks[feedbackIndex]).defaultClip.name,.5f);
            ((FeedbackCharacter) feedbacks[feedbackIndex]).animatingObject.clip=((FeedbackCharacter) feedbacks[feedbackIndex]).defaultClip;
        }
        feedbacks[feedbackIndex].PrepareFeedback();
    }
    /// <summary>
    /// Awake this instance.
    /// </summary>
    public override void Awake(){
        // The index set in the inspector is stored once here and used as the restore point by
        // every reset.
        originalFeedbackIndex=feedbackIndex;
    }
    /// <summary>
    /// Update this instance.
    /// </summary>
    public override void Update(){
        if (Application.isPlaying&&initialized){
            if (isActive){
                
                
            }
        }
    }
    /// <summary>
    /// Resets the feedback.
    /// </summary>
    public override void ResetFeedback(){
        // When resetting at start is off, the rotation keeps going from wherever it stopped.
        if (resetFeedbackIndexAtStart){
            reseted=true;
            if (feedbacks[feedbackIndex] as FeedbackCharacter != null&&originalClip!=null){
                ((FeedbackCharacter) feedbacks[feedbackIndex]).animatingObject.CrossFade(originalClip.name,.5f);
                ((FeedbackCharacter) feedbacks[feedbackIndex]).animatingObject.clip=originalClip;
                originalClip=null;
            }
            feedbackIndex=originalFeedbackIndex;
        }
        feedbacks[feedbackIndex].ResetFeedback();
    }
	/// <summary>
	/// Sets the next feedback.
	/// </summary>
	/// <param name="_reset">If set to <c>true</c> _reset.</param>
	public virtual void SetNextFeedback(bool _reset){
			// With one feedback or none the index is never moved; with none the lookup below
			// throws.
			if (feedbacks.Length>1){
				if (nextFeedback){
					// look for indicated feedback
					for (int i=0;i!=feedbacks.Length;i++){
                        if (feedbacks[i]==nextFeedback){
							feedbackIndex=i;
							break;
						}
					}
					// A named request applies to one preparation only; afterwards the configured
					// order takes over again.
					nextFeedback=null;
				}
				else{
					switch (feedbackOrder){
						// loop, match order
						case FeedbackOrder.Loop:
                        // The first call after a reset keeps the restored index, so the first
                        // question uses the original feedback rather than the one after it.
                        if (reseted){
							break;
						}	
                        // Only reached when no reset happened but the caller still asked for one;
                        // the index goes back to its saved start.
                        if (_reset){
							feedbackIndex=originalFeedbackIndex;
							break;
						}
						feedbackIndex++;
						if (feedbackIndex==feedbacks.Length){
							feedbackIndex=0;
						}
						break;
						// pingpong, goes from order to order and ways back
						case FeedbackOrder.PingPong:
                        if (reseted){
							break;
						}
                        if (_reset){
							feedbackIndex=originalFeedbackIndex;
							break;
						}
                        if (feedbackOrderIncreasing){
							feedbackIndex++;
							// Turning at the end steps back two, so the last feedback is not used
							// twice in a row. With three feedbacks the order is 0,1,2,1,0,1,2.
							// With exactly two, 2 becomes 0 and the order still alternates.
							if (feedbackIndex==feedbacks.Length){
								feedbackIndex-=2;
								feedbackOrderIncreasing=false;
							}
						}
						else{
							feedbackIndex--;
							if (feedbackIndex==-1){
								feedbackIndex+=2;
								feedbackOrderIncreasing=true;
							}
						}
						break;
						// random. self explanatory
					case FeedbackOrder.Random:
							// Random.Range with int bounds excludes the upper bound, so the result
							// is always a valid index and may repeat the previous one.
							feedbackIndex=UnityEngine.Random.Range(0,feedbacks.Length);
						break;
					}
					
				}
			}
			// The chosen feedback is started here on every call, whether or not the index changed.
			feedbacks[feedbackIndex].OnStartCurrentQuestion();
		}
}
