/*
 * Shows the result of a drag-and-drop quiz answer as a timed button state on the quiz window it
 * takes from the owning logic. A right or wrong answer sets the Correct or Wrong state, waits
 * waitingTime seconds, returns the button to Waiting and then ends the feedback. Initialize must
 * run after SetLogic, because it reads the window from that logic.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Quiz visszajelző-elem, paraméterek:
/// waitingTime - várakozási idő
/// </summary>
[System.Serializable]
public class FeedbackDragAndDrop : Feedback
{
    public float waitingTime = 2.0f;

    private WindowQuiz windowQuiz = null;

    public override void SetLogic(Logic _logic)
    {
        base.SetLogic(_logic);
    }

    public override void Initialize()
    {
        // Relies on the logic set through SetLogic being a LogicDragAndDrop. windowQuiz can still
        // be null, and every later use checks it first.
        windowQuiz = (logic as LogicDragAndDrop).windowQuiz;

        initialized = true;
    }

    public override void PrepareFeedback()
    {
        if (windowQuiz)
        {
            windowQuiz.SetButtonState(QuizButtonState.Waiting);
        }
    }

    public override void StartFeedback(QuizRating rating)
    {
        base.StartFeedback(rating);        
    }

    public override void Update()
    {
    }

    public override void ResetFeedback()
    {
        // StopCoroutine with a string only stops coroutines that were started with the string
        // overload, which is why DoFeedbackRight and DoFeedbackWrong start them by name.
        StopCoroutine("FeedbackRight");
        StopCoroutine("FeedbackWrong");
    }

    public override IEnumerator DoFeedbackRight()
    {
        StartCoroutine("FeedbackRight");
        // Yields one frame after starting the routine, so this returns long before the waitingTime
        // delay has passed.
        yield return null;
    }

    public override IEnumerator DoFeedbackWrong()
    {
        StartCoroutine("FeedbackWrong");
        yield return null;
    }

    public virtual IEnumerator FeedbackRight()
    {
        if (windowQuiz)
        {
            windowQuiz.SetButtonState(QuizButtonState.Correct);
            yield return new WaitForSeconds(waitingTime);
            windowQuiz.SetButtonState(QuizButtonState.Waiting);
        }                

        // Reached even when there is no window, in which case the feedback ends at once with no
        // wait.
        EndFeedback();
    }

    public virtual IEnumerator FeedbackWrong()
    {
        if (windowQuiz)
        {
            windowQuiz.SetButtonState(QuizButtonState.Wrong);
            yield return new WaitForSeconds(waitingTime);
            windowQuiz.SetButtonState(QuizButtonState.Waiting);
        }

        EndFeedback();
    }
}
