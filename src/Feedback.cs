/*
 * Base quiz feedback component that reacts to a quiz answer by running a named coroutine and then
 * reports completion back to its Logic. SetLogic must be called first, because it is what marks
 * the feedback as initialized; until then StartFeedback ends the feedback at once and the Logic is
 * never notified. The default coroutines log the rating, wait one second and then call
 * EndFeedback, which calls Logic.OnFeedbackDone and then ResetFeedback. Subclasses override the
 * coroutines and the empty hooks to supply real feedback.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class Feedback : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    protected bool initialized;
    protected bool isActive;
    protected Logic logic;
    protected LogicControl logicControl;

    /// <summary>
    /// Initializes as soon as a Logic is assigned, so StartFeedback is ignored until this has been
    /// called.
    /// </summary>
    public virtual void SetLogic(Logic _logic)
    {
        logic = _logic;
        Initialize();
    }

    public virtual void SetLogicControl(LogicControl _logicControl)
    {
        logicControl = _logicControl;
    }

    public virtual void StartFeedback(QuizRating rating)
    {
        // When not initialized, no coroutine starts and EndFeedback runs immediately; because
        // initialized is still false there, the Logic is not notified.
        if (initialized)
        {
            if (rating == QuizRating.Right)
            {
                StartCoroutine("DoFeedbackRight");
            }
            else if (rating == QuizRating.Wrong)
            {
                StartCoroutine("DoFeedbackWrong");
            }
            // isActive stays true until the coroutine reaches EndFeedback or StopFeedback is
            // called.
            isActive = true;
        }
        else
        {
            EndFeedback();
        }
    }

    public virtual void EndFeedback()
    {
        // The guard keeps OnFeedbackDone from being called on a Logic that was never assigned.
        if (initialized)
        {
            logic.OnFeedbackDone();
        }
        isActive = false;
        ResetFeedback();
    }

    public virtual void StopFeedback()
    {
        // Started by name, so the running feedback can be stopped by name.
        StopCoroutine("DoFeedbackRight");
        // Unlike EndFeedback, stopping does not call OnFeedbackDone.
        StopCoroutine("DoFeedbackWrong");
        isActive = false;
        ResetFeedback();
    }

    public virtual bool IsActive()
    {
        return isActive;
    }

    public virtual void Initialize()
    {
        initialized = true;
    }

    /// <summary>
    /// The name is ignored and the call is forwarded to the parameterless overload.
    /// </summary>
    public virtual void PrepareFeedback(string feedbackName)
    {
        PrepareFeedback();
    }

    public virtual void PrepareFeedback()
    {
    }

    public virtual void Awake()
    {
    }

    public virtual void Start()
    {
    }

    public virtual void OnEnterLogic()
    {
    }

    public virtual void OnExitLogic()
    {
    }

    public virtual void OnStartCurrentQuestion()
    {
    }

    public virtual void Update()
    {
        if (Application.isPlaying && initialized)
        {
            if (isActive)
            {
                // Custom Feedback Version
            }
        }
    }

    public virtual void ResetFeedback()
    {
    }

    public virtual IEnumerator DoFeedbackRight()
    {
        Debug.Log(gameObject.name + " - RIGHT");
        yield return new WaitForSeconds(1);
        EndFeedback();
    }

    public virtual IEnumerator DoFeedbackWrong()
    {
        Debug.Log(gameObject.name + " - WRONG");
        yield return new WaitForSeconds(1);
        EndFeedback();
    }
}
