/*
 * Tracks which of several logic entries is active and, once the score shows every question
 * answered right, runs a completion or incompletion event after a delay. Update first handles the
 * delayed auto-check, then the reset and check inspector flags, and only then recomputes index.
 * AutoCheck and Reset therefore use the index from the previous frame.
 */
using UnityEngine;

[System.Serializable]
public class SoldarelLogicDragAndDropHandler : MonoBehaviour
{
    public LogicControl logicControl;
    public TemplateEventLogicControl[] templateEventLogicControls = new TemplateEventLogicControl[0];
    public TemplateEvent completeCheckEvent;
    public TemplateEvent incompleteCheckEvent;

    public bool reset = false;
    public bool check = false;

    /// <summary>
    /// -1 means no entry is active.
    /// </summary>
    int index = -1;

    int i = 0;

    public float autoCheckDelay = 2f;
    /// <summary>
    /// 0 means no check is pending; otherwise it holds the Time.time after which Check runs.
    /// </summary>
    float autoCheckTime = 0f;

    TransitionStruct currentTransition;

    public virtual void SetIndex (int _index){
        index = _index;
    }

    public virtual void AutoCheck ()
    {
        // Schedules only when nothing is pending: with a delay of 2 and full marks at t=5, Check
        // runs on the first frame after t=7.
        if(index > -1 && autoCheckTime == 0.0f &&
            logicControl.scores.scoreRight == logicControl.scores.maxQuestion)
        {
            autoCheckTime = Time.time + autoCheckDelay;
            Debug.Log(gameObject.name + " - autoCheckTime = Time.time + autoCheckDelay; " + index + " scoreRight: " + logicControl.scores.scoreRight);
        }
    }

    public virtual void Check ()
    {
        Debug.Log (gameObject.name + " - Check " + logicControl.scores.scoreRight + " " + logicControl.scores.maxQuestion);
        autoCheckTime = 0.0f;
        if(logicControl.scores.scoreRight == logicControl.scores.maxQuestion)
        {
            if(completeCheckEvent != null)
            {
                completeCheckEvent.StartEvent ();
            }
        }
        else {
            if(incompleteCheckEvent != null)
            {
                incompleteCheckEvent.StartEvent ();
            }
        }
    }

    public virtual void Reset ()
    {
        Debug.Log (gameObject.name + " - Reset");
        if(logicControl != null)
        {
            if(index >= 0 && index < templateEventLogicControls.Length)
            {
                templateEventLogicControls [index].StartEvent ();
            }
        }
    }

    public virtual void Update ()
    {
        AutoCheck();
        if(autoCheckTime > 0.0f)
        {
            currentTransition = k.cameraManager.GetCurrentTransition();
            // A camera transition in progress cancels the pending check; while the score is still
            // full, AutoCheck schedules it again on the next frame, so the delay restarts.
            if(currentTransition != null)
            {
                autoCheckTime = 0.0f;
            }
            else if(autoCheckTime < Time.time)
            {
                Check ();
            }
        }

        if(reset)
        {
            Reset ();
            reset = false;
        }

        if(check)
        {
            Check ();
            check = false;
        }

        if(logicControl != null)
        {
            index = -1;
            // The last active match wins, so if several logics are active the highest i is kept;
            // each logicIndex must be a valid index into logics.
            for (i = 0; i < templateEventLogicControls.Length; i++)
            {
                if (logicControl.logics [templateEventLogicControls [i].logicIndex].IsActive ())
                {
                    index = i;
                }
            }
        }
    }
}
