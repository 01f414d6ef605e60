/*
 * Lets debug actions on a LogicControl be fired from inspector flags or a typed key sequence.
 * Awake finds the nearest LogicControl on this object or an ancestor. Each frame, if one was
 * found, Update advances the key-sequence listener, then runs the method for each set flag once
 * and clears that flag. Completing the sequence sets debugLogicWindow, so the window opens in that
 * same frame.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class DebugLogicControl : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public bool resetLogicAtStart;
    public bool doStartQueue;
    public bool doEndQueue;
    public bool doEnterLogic;
    public bool doExitLogic;
    public bool debugLogicWindow;

    LogicControl logicControl;

    /// <summary>
    /// Keys must be released in this order, and listenToKeyIndex points at the next expected one.
    /// </summary>
    KeyCode[] debugLogicWindowKeyCodes = new KeyCode[] { KeyCode.I, KeyCode.D, KeyCode.D, KeyCode.Q, KeyCode.D };
    KeyCode[] pressedKeys = new KeyCode[] { };
    int listenToKeyIndex;
    float listenToKeyTime;
    /// <summary>
    /// Seconds allowed between releases. listenToKeyTime holds the deadline, and 0 means no
    /// sequence is in progress.
    /// </summary>
    float listenToKeyInterval = 0.5f;

    //awake
    public virtual void Awake()
    {
        if (logicControl == null)
        {
            //search parent scene components
            for (Transform parent = this.transform; parent; parent = parent.parent)
            {
                logicControl = parent.gameObject.GetComponent<LogicControl>();
                if (logicControl) break;
            }
        }
    }

    //update
    public virtual void Update()
    {
        if (logicControl)
        {
            //window keycodes listening
            if (Input.GetKeyUp(debugLogicWindowKeyCodes[listenToKeyIndex]))
            {
                //add keycode
                pressedKeys = pressedKeys.Concat(new KeyCode[] { debugLogicWindowKeyCodes[listenToKeyIndex] }).ToArray();

                //update time
                listenToKeyIndex++;
                // A release at time 3.2 sets the deadline to 3.7.
                listenToKeyTime = Time.time + listenToKeyInterval;

                //open window
                if (listenToKeyIndex >= debugLogicWindowKeyCodes.Length && pressedKeys.SequenceEqual(debugLogicWindowKeyCodes))
                {
                    listenToKeyIndex = 0;
                    listenToKeyTime = 0;
                    pressedKeys = new KeyCode[] { };
                    debugLogicWindow = true;
                }
            }
            else if (listenToKeyTime < Time.time && listenToKeyTime > 0)
            {
                //not pressed the last key of time interval
                listenToKeyIndex = 0;
                listenToKeyTime = 0;
                pressedKeys = new KeyCode[] { };
            }

            //reset logic at start
            if (resetLogicAtStart)
            {
                // Each flag below is one-shot: its method runs once, then the flag is cleared.
                logicControl.ResetLogicAtStart();
                resetLogicAtStart = false;
            }

            //do start queue
            if (doStartQueue)
            {
                logicControl.DoStartQueue();
                doStartQueue = false;
            }

            //do end queue
            if (doEndQueue)
            {
                logicControl.DoEndQueue();
                doEndQueue = false;
            }

            //do enter logic
            if (doEnterLogic)
            {
                logicControl.DoEnterLogic();
                doEnterLogic = false;
            }

            //do exit logic
            if (doExitLogic)
            {
                logicControl.DoExitLogic();
                doExitLogic = false;
            }

            //debug logic window
            if (debugLogicWindow)
            {
                logicControl.DebugLogicWindow();
                debugLogicWindow = false;
            }
        }
    }
}
