using UnityEngine;
using System.Collections;

/// <summary>
/// Feedback quiz.
/// </summary>
[System.Serializable]
public class FeedbackWindowQuiz  : Feedback {
    /// <summary>
    /// The waiting time between next question.
    /// </summary>
    public float waitingTime=2;
    /// <summary>
    /// The window quiz.
    /// </summary>
    protected WindowQuiz windowQuiz;
    /// <summary>
    /// The time to end the feedback.
    /// </summary>
    protected float feedbackEndTime;
    /// <summary>
    /// Sets the logic.
    /// </summary>
    /// <param name="_logic">Logic.</param>
    public override void SetLogic (Logic _logic) {
        base.SetLogic(_logic);
    }
    /// <summary>
    /// Initialize this instance.
    /// </summary>
    public override void Initialize () {
        windowQuiz=(logic as LogicQuiz).windowQuiz;
        initialized=true;
    }
    /// <summary>
    /// Prepares the feedback.
    /// </summary>
    public override void PrepareFeedback () {
        if (windowQuiz){
            // While feedback is being prepared the buttons wait, so a second answer cannot be
            // given.
            windowQuiz.SetButtonState(QuizButtonState.Waiting);
        }
    }
    /// <summary>
    /// Starts the feedback.
    /// </summary>
    /// <param name="rating">Rating.</param>
    public override void StartFeedback (QuizRating rating) {
        base.StartFeedback(rating);
        
    }
    /// <summary>
    /// Update this instance.
    /// </summary>
    public override void Update () {
        if (Application.isPlaying&&initialized){
            if (isActive){
                // The wait ends only after the delay has passed and the camera is neither flying
                // nor fading. A zero end time means no feedback is waiting. If the camera keeps
                // moving, the move on waits with it.
                if (feedbackEndTime>0&&(Time.time>feedbackEndTime)&&!k.cameraManager.IsFlying()&&!k.cameraManager.IsFading()){
                    // The Next button is only shown while the logic is still active, but the
                    // feedback ends in both cases.
                    if (logic.IsActive()){
                        windowQuiz.SetButtonState(QuizButtonState.Next);
                    }
                    EndFeedback();
                    // Clearing the end time makes this branch run once for each answer.
                    feedbackEndTime=0;
                }
            }
        }
    }
    /// <summary>
    /// Resets the feedback.
    /// </summary>
    public override void ResetFeedback () {
        feedbackEndTime=0;
    }
    /// <summary>
    /// Raises the feedback right event.
    /// </summary>
    public override IEnumerator DoFeedbackRight () {
        FeedbackRight();
        yield return null;
    }
    /// <summary>
	/// Raises the feedback wrong event.
	/// </summary>
	public override IEnumerator DoFeedbackWrong () {
		FeedbackWrong();
		yield return null;
	}
	
    /// <summary>
    /// Raises the feedback right event.
    /// </summary>
    public virtual void FeedbackRight () {
        if (windowQuiz){
            windowQuiz.SetButtonState(QuizButtonState.Correct);
            // The end time is only set when a window exists; without one, Update never ends the
            // feedback.
            feedbackEndTime=Time.time+waitingTime;
        }
    }
    /// <summary>
    /// Raises the feedback wrong event.
    /// </summary>
    public virtual void FeedbackWrong () {
        if (windowQuiz){
            windowQuiz.SetButtonState(QuizButtonState.Wrong);
            feedbackEndTime=Time.time+waitingTime;
        }
    }
}
/// <summary>
/// Feedback quiz sound.
/// </summary>
[System.Serializable]
public class FeedbackWindowQuizSound : FeedbackWindowQuiz {
    /// <summary>
    /// The right sound.
    /// </summary>
    public AudioSource rightSound;
    /// <summary>
	/// The wrong sound.
    /// </summary>
    public AudioSource wrongSound;
    /// <summary>
    /// Raises the feedback right event.
    /// </summary>
    public override void FeedbackRight () {
        if (windowQuiz){
            windowQuiz.SetButtonState(QuizButtonState.Correct);
            feedbackEndTime=Time.time+waitingTime;
        }
        if (rightSound){
            rightSound.Play();
        }
        // The opposite sound is stopped so two results never overlap when answers come in quick
        // succession.
        if (wrongSound){
            wrongSound.Stop();
        }
    }
    /// <summary>
    /// Raises the feedback wrong event.
    /// </summary>
    public override void FeedbackWrong () {
        if (windowQuiz){
            windowQuiz.SetButtonState(QuizButtonState.Wrong);
            feedbackEndTime=Time.time+waitingTime;
        }
        if (wrongSound){
            wrongSound.Play();
        }
        if (rightSound){
            rightSound.Stop();
        }
    }
}
