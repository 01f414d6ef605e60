/*
 * Click quiz that places one right object and three wrong ones on shuffled positions for each
 * question and plays a cube animation on answers. On enter and continue, SetObjectVisibility
 * treats click objects whose click name lacks jo as wrong and shuffles them and the positions. It
 * deactivates all objects, then activates the first right object at positions[3] and three wrong
 * objects at positions 0 to 2. ResetAnim holds the animation on its first frame; the right, wrong
 * and flash-right overrides start it from the beginning.
 */
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
[System.Serializable]
public class LogicQuizClickKockaHaloi : LogicQuizClick
{
    /// <summary>
    /// SetObjectVisibility reads positions[3] and the first three wrong objects, so it needs at
    /// least four positions and three wrong objects.
    /// </summary>
    public Transform[] positions = new Transform[0];
    public LogicQuizClickObjectData[] allWrongObjects;
    public Animation cubeAnim;

    public override void Awake()
    {
        base.Awake();
    }

    public override void DoEnterLogic(bool needReset)
    {
        base.DoEnterLogic(needReset);
        SetObjectVisibility();
        ResetAnim();
    }

    public override void DoContinueLogic()
    {
        base.DoContinueLogic();
        SetObjectVisibility();
        ResetAnim();
    }

    public virtual void SetObjectVisibility()
    {
        // Rebuilt on each call from the current click objects.
        allWrongObjects = new LogicQuizClickObjectData[0];
        for (int i = 0; i < clickObjects.Length; i++)
        {
            if (clickObjects[i].click.name.IndexOf("jo") < 0)
            {
                allWrongObjects = allWrongObjects.Concat(new LogicQuizClickObjectData[] { clickObjects[i] }).ToArray();
            }
        }

        ShuffleObjects(30);
        ShufflePositions(30);

        for (int i = 0; i < clickObjects.Length; i++)
        {
            clickObjects[i].click.gameObject.SetActive(false);
        }
        if (rightClickObjects.Length != 0 && rightClickObjects[0].click)
        {
            rightClickObjects[0].click.gameObject.SetActive(true);
            rightClickObjects[0].click.transform.position = positions[3].position;
        }
        for (int i = 0; i < 3; i++)
        {
            allWrongObjects[i].click.gameObject.SetActive(true);
            allWrongObjects[i].click.transform.position = positions[i].position;
        }

    }

    /// <summary>
    /// Makes the given number of random pair swaps; the int form of Random.Range excludes its upper
    /// bound, so indexes stay in range, and a and b may be equal.
    /// </summary>
    public virtual void ShuffleObjects(int times)
    {
        for (int i = 0; i < times; i++)
        {
            int a = Random.Range(0, allWrongObjects.Length);
            int b = Random.Range(0, allWrongObjects.Length);
            LogicQuizClickObjectData temp = allWrongObjects[a];
            allWrongObjects[a] = allWrongObjects[b];
            allWrongObjects[b] = temp;
        }
    }

    public override void DoRight(LogicQuizClickObjectData[] rightClickObjects)
    {
        base.DoRight(rightClickObjects);
        StartAnim();
    }

    public override void FlashRight(LogicQuizClickObjectData[] rightClickObjects)
    {
        base.FlashRight(rightClickObjects);
        StartAnim();
    }

    public override void DoWrong(LogicQuizClickObjectData[] rightClickObjects, LogicQuizClickObjectData wrongClickObject)
    {
        base.DoWrong(rightClickObjects, wrongClickObject);
        StartAnim();
    }

    public override void DoRight(int clickObjectRight)
    {
        base.DoRight(clickObjectRight);
        StartAnim();
    }

    public override void DoWrong(int clickObjectRight, int clickObjectWrong)
    {
        base.DoWrong(clickObjectRight, clickObjectWrong);
        StartAnim();
    }

    /// <summary>
    /// Play followed by time 0 and speed 0 holds the clip on its first frame.
    /// </summary>
    public virtual void ResetAnim()
    {
        if (cubeAnim)
        {
            cubeAnim.Play();
            cubeAnim[cubeAnim.clip.name].time = 0;
            cubeAnim[cubeAnim.clip.name].speed = 0;
        }
    }

    /// <summary>
    /// Same as ResetAnim but with speed 1, so the clip replays from the start.
    /// </summary>
    public virtual void StartAnim()
    {
        if (cubeAnim)
        {
            cubeAnim.Play();
            cubeAnim[cubeAnim.clip.name].time = 0;
            cubeAnim[cubeAnim.clip.name].speed = 1;
        }

    }

    /// <summary>
    /// Same pair swapping as ShuffleObjects, over positions; the array itself is reordered, so the
    /// order carries over to the next call.
    /// </summary>
    public virtual void ShufflePositions(int times)
    {
        for (int i = 0; i < times; i++)
        {
            int a = Random.Range(0, positions.Length);
            int b = Random.Range(0, positions.Length);
            Transform temp = positions[a];
            positions[a] = positions[b];
            positions[b] = temp;
        }
    }

    public override void DoGetCurrentQuestion()
    {
        base.DoGetCurrentQuestion();
    }

    public override void DoStartCurrentQuestion()
    {
        base.DoStartCurrentQuestion();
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
}
