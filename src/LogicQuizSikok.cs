/*
 * Shows a quiz question about one named object: the node's nolang_obj picks the object and the
 * main camera is restricted to that object's layer, so only that layer is rendered. Exactly four
 * answers are read from nolang_valasz1 to nolang_valasz4, the correct one is marked from the
 * 1-based number in nolang_helyes, and the list is shuffled. Awake caches a single Animation found
 * on the parent of the first object that has one, and StartAnim and ResetAnim act only on that
 * cached component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

[System.Serializable]
public class LogicQuizSikok : LogicQuiz
{
    public GameObject[] objects = new GameObject[0];

    private GameObject currentObject;

    /// <summary>
    /// Shared by StartAnim and ResetAnim; it stays null when no object's parent has an Animation,
    /// and then both do nothing.
    /// </summary>
    private Animation anim;

    /// <summary>
    /// Plays the default clip and leaves its state time at 1 second; the speed is not changed here.
    /// </summary>
    public virtual void StartAnim()
    {
        if (anim)
        {
            anim.Play();
            anim[anim.clip.name].time = 0;
            anim[anim.clip.name].time = 1;
        }
    }

    /// <summary>
    /// Plays the default clip and puts its state time back at 0.
    /// </summary>
    public virtual void ResetAnim()
    {
        if (anim)
        {
            anim.Play();
            anim[anim.clip.name].time = 0;
            anim[anim.clip.name].time = 0;
        }
    }

    public override void DoEnterLogic(bool needReset)
    {
        base.DoEnterLogic(needReset);
    }

    public override void DoExitLogic(bool needReset)
    {
        base.DoExitLogic(needReset);
    }

    public override void DoContinueLogic()
    {
        base.DoContinueLogic();
    }

    public override void DoGetCurrentQuestion()
    {
        base.DoGetCurrentQuestion();
    }

    public override void DoStartCurrentQuestion()
    {
        base.DoStartCurrentQuestion();
    }

    public override void Awake()
    {
        int i = 0;
        base.Awake();

        // Stops at the first object whose parent carries an Animation, so later objects are never
        // searched.
        for (i = 0; i < objects.Length; i++)
        {
            if (anim)
            {
                break;
            }

            if (objects[i] &&
                objects[i].transform.parent &&
                objects[i].transform.parent.gameObject.GetComponent<Animation>())
            {
                anim = objects[i].transform.parent.gameObject.GetComponent<Animation>();

                break;
            }
        }

    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
    }

    public override void ResetLogic()
    {
        base.ResetLogic();
    }

    public override void ResetData()
    {
        base.ResetData();
    }

    public override void ResetWindows()
    {
        base.ResetWindows();
    }

    public override void ResetWindowQuiz()
    {
        base.ResetWindowQuiz();
    }

    public virtual void SetCurrentObject(string objectName)
    {
        int i = 0;

        for (i = 0; i < objects.Length; i++)
        {
            // Entries must be non-null because their names are read; first match wins and an
            // unmatched name leaves the camera mask unchanged.
            if (objects[i].name == objectName)
            {
                currentObject = objects[i];

                if (mainCamera)
                {
                    // The mask holds only the object's layer bit, e.g. layer 8 gives 1 << 8 = 256,
                    // so the camera draws that layer alone.
                    mainCamera.GetComponent<Camera>().cullingMask = 1 << currentObject.layer;
                }

                break;
            }
        }
    }

    public override IEnumerator DoShowQuestion(int shuffle)
    {
        int i = 0;

        while (currentNode == null)
        {
            yield return new WaitForSeconds(0.5f);
            Debug.Log("!currentNode");
        }

        if (windowQuiz && gotNodes && currentNode != null)
        {
            string question = "";
            if (allNodes.HasAttribute("kerdes")) question += allNodes.attributes["kerdes"];
            if (currentNode.HasAttribute("kerdes")) question += currentNode.attributes["kerdes"];

            windowQuiz.SetQuestion(question);
            windowQuiz.ClearAnswers();

            string objectName = "";
            string[] answers = new string[0];
            int goodAnswerIndex = 0;
            string goodAnswerValue = "";

            if (currentNode.HasAttribute("nolang_obj")) objectName = currentNode.attributes["nolang_obj"];
            if (currentNode.HasAttribute("nolang_helyes")) goodAnswerValue = currentNode.attributes["nolang_helyes"];
            SetCurrentObject(objectName);

            // Always adds four answers; a missing attribute becomes an empty string that is still
            // added to the window.
            for (i = 0; i < 4; i++)
            {
                string answer = "";
                string valasz = "nolang_valasz" + (i + 1);
                if (currentNode.HasAttribute(valasz))
                {
                    answer = currentNode.attributes[valasz];
                }

                // Keeps the position of the last answer whose text equals nolang_helyes; this
                // value is used only in the log line below.
                if (answer == goodAnswerValue)
                {
                    goodAnswerIndex = i;
                }

                answers = answers.Concat(new string[] { answer }).ToArray();
            }

            for (i = 0; i < answers.Length; i++)
            {
                windowQuiz.AddAnswer(answers[i]);
            }

            // nolang_helyes is read as a 1-based number, so "3" marks index 2, and it is marked
            // before the shuffle call.
            windowQuiz.SetCorrectAnswer(Convert.ToInt32(goodAnswerValue) - 1);

            windowQuiz.ShuffleAnswers(shuffle);

            Debug.Log(objectName + " " + goodAnswerIndex + " " + goodAnswerValue);

            DoShowScore();

            if (windowQuiz.enabled == false || windowQuiz.GetFadingState() == GUIFadingState.FadingOut)
            {
                windowQuiz.Show();
            }
        }

        if (feedback)
        {
            feedback.PrepareFeedback();
        }
    }
}
