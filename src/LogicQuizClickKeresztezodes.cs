/*
 * Click quiz in which each question also picks a camera and decides which sounds can be heard.
 * DoShowQuestion resolves the node's camera name to a full camera name. It builds
 * rightClickObjects either from the single click attribute or, when that is absent, from numbered
 * click attributes gathered into one queued entry, and then calls SwitchCamera and UpdateSounds.
 * Awake records each sound's original maxDistance so DoExitLogic can restore it through
 * ResetSounds.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class LogicQuizClickKeresztezodes : LogicQuizClick
{
    public Camera[] cameras = new Camera[0];
    public string cameraName = "";
    public AudioSource[] sounds = new AudioSource[0];
    /// <summary>
    /// Parallel to sounds: entry i is the maxDistance sounds[i] had at Awake.
    /// </summary>
    public float[] soundMaxDistances = new float[0];

    public override void DoEnterLogic(bool needReset)
    {
        base.DoEnterLogic(needReset);
    }

    public override void DoExitLogic(bool needReset)
    {
        base.DoExitLogic(needReset);
        ResetSounds();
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
        base.Awake();
        // Rebuilt after base.Awake, replacing any serialized values.
        soundMaxDistances = new float[0];
        for (int i = 0; i < sounds.Length; i++)
        {
            soundMaxDistances = soundMaxDistances.Concat(new float[] { sounds[i].maxDistance }).ToArray();
        }
    }

    /// <summary>
    /// Sends the resolved camera name and a null second element to cameraLinkManager through
    /// SendMessage; skipped when there is no link manager.
    /// </summary>
    public virtual void SwitchCamera()
    {
        if (cameraLinkManager)
        {
            cameraLinkManager.SendMessage("SwitchCamera", new string[] { cameraName, null });
        }
    }

    /// <summary>
    /// Restarts each sound and restores its recorded range; relies on sounds and soundMaxDistances
    /// keeping the same length.
    /// </summary>
    public virtual void ResetSounds()
    {
        for (int i = 0; i < sounds.Length; i++)
        {
            sounds[i].Play();
            sounds[i].maxDistance = soundMaxDistances[i];
        }
    }

    /// <summary>
    /// A sound that is one of the right objects gets range 200, every other sound 0. With no right
    /// objects the ranges stay unchanged.
    /// </summary>
    public virtual void UpdateSounds()
    {
        for (int i = 0; i < sounds.Length; i++)
        {
            for (int j = 0; j < rightClickObjects.Length; j++)
            {
                // A queued joint entry has no click object, so it is skipped for questions that use
                // numbered click attributes.
                if (!rightClickObjects[j].click)
                {
                    continue;
                }
                // Non-matching entries checked earlier may set 0 first, but a later match sets 200
                // and the break keeps it.
                if (rightClickObjects[j].click.name == sounds[i].name)
                {
                    sounds[i].maxDistance = 200;
                    break;
                }
                else
                {
                    sounds[i].maxDistance = 0;
                }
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

    public override IEnumerator DoShowQuestion(int shuffle)
    {
        while (currentNode == null)
        {
            yield return new WaitForSeconds(.5f);
            Debug.Log("!currentNode");
        }

        if (windowQuiz && gotNodes && currentNode != null)
        {
            windowQuiz.SetQuestion("\n" + GetQuestion(allNodes, currentNode) + "\n");
            rightClickObjects = new LogicQuizClickObjectData[0];

            // Without a nolang_camera attribute the previous question's camera name is kept.
            if (currentNode.HasAttribute("nolang_camera"))
            {
                cameraName = currentNode.attributes["nolang_camera"];
            }
            // The attribute may hold part of a name: the first camera whose name contains it
            // supplies the full name.
            for (int i = 0; i < cameras.Length; i++)
            {
                if (cameras[i].name.IndexOf(cameraName) > -1)
                {
                    cameraName = cameras[i].name;
                    break;
                }
            }

            if (currentNode.HasAttribute(clickAttributeName))
            {
                // Single attribute form: every click object whose name is one of the split ids
                // becomes a right object.
                string[] rightChildren = currentNode.attributes[clickAttributeName].Split(clickAttributeNameDelimiter[0]);
                for (int i = 0; i < clickObjects.Length; i++)
                {
                    if (clickObjects[i] != null && clickObjects[i].click && IsStringInArray(clickObjects[i].click.name, rightChildren))
                    {
                        rightClickObjects = rightClickObjects.Concat(new LogicQuizClickObjectData[] { clickObjects[i] }).ToArray();
                    }
                }
            }
            else
            {
                // Numbered form: attributes named clickAttributeName followed by 1, 2 and so on,
                // up to 99, are read until the first missing one. Each one becomes a queue group
                // listing the indexes of the matching click objects, and all groups go into one
                // queued right object. With click1 and click2 present and click3 absent, two
                // groups are built.
                LogicQuizClickObjectData jointly = new LogicQuizClickObjectData();
                jointly.queue = true;
                for (int i = 1; i < 100; i++)
                {
                    if (!currentNode.HasAttribute(clickAttributeName+i))
                    {
                        break;
                    }
                    string[] rightChildren = currentNode.attributes[clickAttributeName+i].Split(clickAttributeNameDelimiter[0]);
                    jointly.queueIndexes = jointly.queueIndexes.Concat(new LogicQuizClickObjectQueueIndexData[] { new LogicQuizClickObjectQueueIndexData()}).ToArray();
                    for (int j = 0; j < clickObjects.Length; j++)
                    {
                        if (clickObjects[j].click && IsStringInArray(clickObjects[j].click.name, rightChildren))
                        {
                            jointly.queueIndexes[jointly.queueIndexes.Length-1].list = jointly.queueIndexes[jointly.queueIndexes.Length-1].list.Concat(new int[] { j }).ToArray();
                        }
                    }
                }
                rightClickObjects = rightClickObjects.Concat(new LogicQuizClickObjectData[] { jointly }).ToArray();
            }

            DoShowScore();
            if (!windowQuiz.enabled || windowQuiz.GetFadingState() == GUIFadingState.FadingOut)
            {
                windowQuiz.Show();
            }
        }

        if (feedback)
        {
            feedback.PrepareFeedback();
        }

        // Camera and sound changes run after question setup, even when no window was available.
        SwitchCamera();
        UpdateSounds();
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
}
