/*
 * Drives a robot quiz question: for each question node it shows images, chooses a camera from the
 * first correct answer number, activates one named robot and fills the quiz window with answers.
 * Awake builds one start time per robot, kept index-parallel to robots, and SetCurrentRobot and
 * ResetAnim index both arrays together. Entering, exiting or continuing freezes every robot's
 * default clip at its stored time. A right answer switches to the chosen camera and plays the
 * current robot's clip from its time, while a wrong answer only switches the camera, leaving the
 * robot frozen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

[System.Serializable]
public class LogicQuizRobot : LogicQuiz
{
    public GameObject[] robots = new GameObject[0];
    /// <summary>
    /// Index-parallel to robots; if filled in the inspector it must have at least as many entries
    /// as robots, because both ResetAnim and SetCurrentRobot read robotAnimTimes[i] for every robot
    /// index i.
    /// </summary>
    public float[] robotAnimTimes = new float[0];

    public Camera[] cameras = new Camera[0];
    public Texture2D[] images = new Texture2D[0];

    public Camera currentCamera;
    public Texture2D currentImage;
    public Texture2D currentImageSilouette;

    public GameObject currentRobot;
    public float currentRobotTime;


    public override void DoEnterLogic(bool needReset)
    {
        base.DoEnterLogic(needReset);

        ResetAnim();

    }

    public override void DoExitLogic(bool needReset)
    {
        base.DoExitLogic(needReset);

        ResetAnim();

    }

    public override void DoContinueLogic()
    {
        base.DoContinueLogic();

        ResetAnim();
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

        // Only an empty array is rebuilt, so inspector values win; each robot adds exactly one
        // entry, 0 when it is missing or has no Animation or clip, which keeps the indexes
        // aligned.
        if (robotAnimTimes.Length == 0)
        {
            for (i = 0; i < robots.Length; i++)
            {
                float time = 0;

                if (robots[i] &&
                    robots[i].GetComponent<Animation>() &&
                    robots[i].GetComponent<Animation>().clip)
                {
                    // Reads the current time of the default clip's state at startup, which later
                    // becomes the pose the robot is frozen at and the point its clip plays from.
                    time = robots[i].GetComponent<Animation>()[robots[i].GetComponent<Animation>().clip.name].time;
                }

                robotAnimTimes = robotAnimTimes.Concat(new float[] { time }).ToArray();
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

    public virtual void SetCurrentImage(string imageName)
    {
        int i = 0;

        // Takes the first texture whose name matches; with no match currentImage keeps its
        // previous value and the window is not updated.
        for (i = 0; i < images.Length; i++)
        {
            if (images[i].name == imageName)
            {
                currentImage = images[i];

                if (windowQuiz && windowQuiz.GetComponent<WindowQuizRobot>())
                {
                    windowQuiz.GetComponent<WindowQuizRobot>().SetImage(currentImage);
                }

                break;
            }
        }
    }

    public virtual void SetCurrentCamera(int valaszIndex)
    {
        // Maps 1 to 5 onto fixed camera names; any other value, such as 0 when the node has no
        // nolang_helyes, leaves currentCamera unchanged.
        if (valaszIndex == 1)
        {
            SetCurrentCamera("camera_alul");
        }

        if (valaszIndex == 2)
        {
            SetCurrentCamera("camera_felul");
        }

        if (valaszIndex == 3)
        {
            SetCurrentCamera("camera_elol");
        }

        if (valaszIndex == 4)
        {
            SetCurrentCamera("camera_hatul");
        }

        if (valaszIndex == 5)
        {
            SetCurrentCamera("camera_oldal");
        }
    }

    public virtual void SetCurrentCamera(string cameraName)
    {
        int i = 0;

        // First name match wins; an unmatched name keeps the previous camera, which ChangeCamera
        // will then switch to.
        for (i = 0; i < cameras.Length; i++)
        {
            if (cameras[i].name == cameraName)
            {
                currentCamera = cameras[i];

                break;
            }
        }
    }

    public virtual void SetCurrentImageSilouette(string imageName)
    {
        int i = 0;

        for (i = 0; i < images.Length; i++)
        {
            if (images[i].name == imageName)
            {
                currentImageSilouette = images[i];

                if (windowQuiz && windowQuiz.GetComponent<WindowQuizRobot>())
                {
                    windowQuiz.GetComponent<WindowQuizRobot>().SetImageSilouette(currentImageSilouette);
                }

                break;
            }
        }
    }

    public virtual void SetCurrentRobot(string robotName)
    {
        int i = 0;

        // Every entry must be non-null since its name is read; each robot whose name matches is
        // shown and all others are hidden, so an unknown name hides them all while currentRobot
        // keeps its old value, and with duplicate names the last match becomes current.
        for (i = 0; i < robots.Length; i++)
        {
            if (robots[i].name == robotName)
            {
                currentRobot = robots[i];
                currentRobotTime = robotAnimTimes[i];
                robots[i].SetActive(true);
            }
            else
            {
                robots[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Freezes every robot at its stored time rather than at 0, so each shows the same pose it had
    /// at Awake.
    /// </summary>
    public virtual void ResetAnim()
    {
        int i = 0;

        for (i = 0; i < robots.Length; i++)
        {
            if (robots[i] && robots[i].GetComponent<Animation>())
            {
                ResetAnim(robots[i].GetComponent<Animation>(), robotAnimTimes[i]);
            }
        }


    }
    public virtual void ResetAnim(Animation anim)
    {
        ResetAnim(anim, 0);
    }
    /// <summary>
    /// Playing first makes the clip's state active, then the time jump plus speed 0 holds that
    /// frame without advancing.
    /// </summary>
    public virtual void ResetAnim(Animation anim, float time)
    {
        if (anim)
        {
            anim.Play();
            anim[anim.clip.name].time = time;
            anim[anim.clip.name].speed = 0;
        }
    }

    public virtual void StartAnim(Animation anim)
    {
        StartAnim(anim, 0);
    }
    /// <summary>
    /// Same as ResetAnim but with speed 1, so the clip runs on from the given time.
    /// </summary>
    public virtual void StartAnim(Animation anim, float time)
    {
        if (anim)
        {
            anim.Play();
            anim[anim.clip.name].time = time;
            anim[anim.clip.name].speed = 1;
        }
    }
    public virtual void StartAnim()
    {
        if (currentRobot && currentRobot.GetComponent<Animation>())
        {
            StartAnim(currentRobot.GetComponent<Animation>(), currentRobotTime);
        }
    }
    public override void DoRight()
    {
        base.DoRight();

        ChangeCamera();

        StartAnim();
    }

    public override void DoWrong()
    {
        base.DoWrong();

        ChangeCamera();
    }
    /// <summary>
    /// Does nothing when no camera was ever matched; otherwise hands the camera's name to the base
    /// DoSwitchCamera.
    /// </summary>
    public virtual void ChangeCamera()
    {
        if (currentCamera)
        {
            DoSwitchCamera(currentCamera.name);
        }
    }

    public override IEnumerator DoShowQuestion(int shuffle)
    {
        // Polls every half second, logging each wait, until a current node is set.
        while (currentNode == null)
        {
            yield return new WaitForSeconds(0.5f);
            Debug.Log("!currentNode");
        }

        if (windowQuiz && gotNodes && currentNode != null)
        {
            string question = "";
            // The shared prefix from allNodes comes first, then the node's own text.
            if (allNodes.HasAttribute("kerdes")) question += allNodes.attributes["kerdes"];
            if (currentNode.HasAttribute("kerdes")) question += currentNode.attributes["kerdes"];

            string currentKep = "";
            if (currentNode.HasAttribute("nolang_kep")) currentKep = currentNode.attributes["nolang_kep"];
            SetCurrentImage(currentKep);

            int valaszIndex = 0;
            // Only the first number of a list like "2,3" picks the camera; the answer loop below
            // reads every comma-separated number.
            if (currentNode.HasAttribute("nolang_helyes")) valaszIndex = Convert.ToInt32(currentNode.attributes["nolang_helyes"].Split(new[] { ',' })[0]);
            SetCurrentCamera(valaszIndex);

            // currentKep still holds the nolang_kep value here, so a node without
            // nolang_kep_silouette gets its main image as the silhouette too.
            if (currentNode.HasAttribute("nolang_kep_silouette")) currentKep = currentNode.attributes["nolang_kep_silouette"];
            SetCurrentImageSilouette(currentKep);

            string currentRobot = "";
            if (currentNode.HasAttribute("nolang_robot")) currentRobot = currentNode.attributes["nolang_robot"];
            SetCurrentRobot(currentRobot);

            windowQuiz.SetQuestion(question);
            windowQuiz.ClearAnswers();

            if (currentNode.HasAttribute("nolang_helyes"))
            {
                string[] valaszIndexes = currentNode.attributes["nolang_helyes"].Split(new[] { ',' });
                int[] valaszIndexesSorted = new int[valaszIndexes.Length];
                for (int j = 0; j < valaszIndexes.Length; j++)
                {
                    valaszIndexesSorted[j] = Convert.ToInt32(valaszIndexes[j]);
                }

                // Answers are read as valasz1, valasz2 ... until the first missing one, up to 99.
                // Blank answers are skipped but still consume their number, so the 1-based index
                // used for correctness stays tied to the attribute number, while the correct
                // answer's position in the window counts only the answers added.
                int answerCount = 0;
                for (int i = 1; i <= 99; i++)
                {
                    string valaszElem = "valasz" + i;

                    if (!currentNode.HasAttribute(valaszElem))
                    {
                        break;
                    }

                    string answer = currentNode.attributes[valaszElem];

                    if (!string.IsNullOrEmpty(answer) && answer.Trim() != "")
                    {
                        // For example with nolang_helyes "2", valasz1 blank and valasz2 "B", i is
                        // 2 and correct, answerCount is still 0, so SetCorrectAnswer(0) marks "B".
                        bool isCorrect = (Array.IndexOf(valaszIndexesSorted, i) > -1);

                        windowQuiz.AddAnswer(answer);
                        if (isCorrect)
                        {
                            windowQuiz.SetCorrectAnswer(answerCount);
                        }
                        answerCount++;
                    }
                }
            }

            DoShowScore();

            // The window is shown only when disabled or fading out, so a window already visible is
            // not shown again.
            if (windowQuiz.enabled == false || windowQuiz.GetFadingState() == GUIFadingState.FadingOut)
            {
                windowQuiz.Show();
            }
        }

        // Runs whenever a feedback object exists, even if the question was not filled because the
        // window or nodes were missing.
        if (feedback)
        {
            feedback.PrepareFeedback();
        }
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
