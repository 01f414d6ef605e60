/*
 * Runs a quiz in which the player answers by clicking objects in the 3D scene. DoShowQuestion
 * reads the current node's attribute to build rightClickObjects from clickObjects. There are two
 * forms: a plain key, or numbered keys that make one queued entry. Update raycasts each left click
 * and resolves the hit with GetClickObjectIndexByCollider, which also sets the shared rightClicked
 * flag; that flag then chooses DoRight or DoWrong, followed by an optional sound and camera
 * switch. Update also pulses the colors of flashing objects every frame. In the editor it builds
 * references on request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[Serializable, ExecuteInEditMode]
public class LogicQuizClickHaszonallatok : LogicQuizClick
{
    /// <summary>
    /// Set as a side result of GetClickObjectIndexByCollider, so it must be read right after that
    /// call; any later call, FlashRight's included, overwrites it.
    /// </summary>
    private bool rightClicked = false;

    /// <summary>
    /// PlayRightSound plays every entry whose collider equals the correct object's collider, so
    /// several sounds can fire for one click.
    /// </summary>
    [Serializable]
    public struct ColliderSounds
    {
        public Collider click;
        public kSoundAudioSource sound;
    }

    /// <summary>
    /// Key on the current node that names the correct objects; when it is absent, numbered keys
    /// (the same key with 1, 2, … appended) are read instead.
    /// </summary>
    public string objectAttributeName = "nolang_obj";
    /// <summary>
    /// Only the first character is used as the split separator.
    /// </summary>
    public string objectAttributeNameDelimiter = ";";
    public ColliderSounds[] sounds = new ColliderSounds[0];

    /// <summary>
    /// If the quiz camera is already current but a fade or fly is still running, it is selected
    /// again, through the link manager when one is set and otherwise by matching its name.
    /// </summary>
    public override void DoContinueLogic()
    {
        base.DoContinueLogic();

        if (mainCamera && mainCamera == k.cameraManager.GetCurrentCamera() && (k.cameraManager.IsFading() || k.cameraManager.IsFlying()))
        {
            if (cameraLinkManager)
            {
                cameraLinkManager.SwitchCamera(mainCamera.name);
            }
            else
            {
                k.cameraManager.Match(mainCamera.name);
            }
        }
    }
    
    /// <summary>
    /// Same re-selection as DoContinueLogic, but only a running fly triggers it here, not a fade.
    /// </summary>
    public override void DoEnterLogic(bool needReset)
    {
        base.DoEnterLogic(needReset);

        if (mainCamera && mainCamera == k.cameraManager.GetCurrentCamera() && k.cameraManager.IsFlying())
        {
            if (cameraLinkManager)
            {
                cameraLinkManager.SwitchCamera(mainCamera.name);
            }
            else
            {
                k.cameraManager.Match(mainCamera.name);
            }
        }
    }

    public override IEnumerator DoShowQuestion(int shuffle)
    {
        // Polls every half second until a node is available, so the question is never built from a
        // null node.
        while (currentNode == null)
        {
            yield return new WaitForSeconds(0.5f);
            Debug.Log("!currentNode");
        }

        if (windowQuiz != null)
        {
            if (gotNodes && currentNode != null)
            {
                windowQuiz.SetQuestion((verticalSpace ? "\n" : "") + GetQuestion(allNodes, currentNode) + (verticalSpace ? "\n" : ""));

                // Cleared first so correct answers from the previous question don't carry over.
                rightClickObjects = new LogicQuizClickObjectData[0];

                int i = 0;
                int j = 0;

                // Single-key form: every click object whose gameObject name is in the list becomes
                // its own correct entry, e.g. "cow;pig" yields two entries.
                if (currentNode.HasAttribute(objectAttributeName))
                {
                    string[] objectAttributeNames = currentNode.attributes[objectAttributeName].Split(objectAttributeNameDelimiter[0]);
                    for (i = 0; i < clickObjects.Length; i++)
                    {
                        if (clickObjects[i] != null && clickObjects[i].gameObject && IsStringInArray(clickObjects[i].gameObject.name, objectAttributeNames))
                        {
                            rightClickObjects = rightClickObjects.Concat(new LogicQuizClickObjectData[] {clickObjects[i]}).ToArray();
                        }
                    }
                }
                else
                {
                    // Numbered form: one queued entry, with each numbered key adding one step of
                    // indexes into clickObjects. For example, key1="cow" and key2="pig;hen" give
                    // step 0 = {cow's index} and step 1 = {pig's, hen's}. Reading stops at the
                    // first missing number, or after 99.
                    LogicQuizClickObjectData clickData = new LogicQuizClickObjectData();
                    clickData.queue = true;

                    for (i = 1; i < 100; i++)
                    {
                        if (!currentNode.HasAttribute(objectAttributeName + i))
                        {
                            break;
                        }

                        string[] objectAttributeNames = currentNode.attributes[objectAttributeName + i].Split(objectAttributeNameDelimiter[0]);
                        clickData.queueIndexes = clickData.queueIndexes.Concat(new LogicQuizClickObjectQueueIndexData[] {new LogicQuizClickObjectQueueIndexData()}).ToArray();

                        for (j = 0; j < clickObjects.Length; j++)
                        {
                            if (clickObjects[j].gameObject && IsStringInArray(clickObjects[j].gameObject.name, objectAttributeNames))
                            {
                                clickData.queueIndexes[clickData.queueIndexes.Length - 1].list = clickData.queueIndexes[clickData.queueIndexes.Length - 1].list.Concat(new int[] {j}).ToArray();
                            }
                        }
                    }

                    rightClickObjects = rightClickObjects.Concat(new LogicQuizClickObjectData[] {clickData}).ToArray();
                }

                DoShowScore();

                // Shows the window only when it is hidden or fading out, so a visible window is
                // not shown again.
                if (!windowQuiz.enabled || windowQuiz.GetFadingState() == GUIFadingState.FadingOut)
                {
                    windowQuiz.Show();
                }
            }
        }

        if (feedback)
        {
            feedback.PrepareFeedback();
        }
    }

    /// <summary>
    /// Several click objects may share one collider. The entry whose gameObject matches
    /// objectReference wins and sets rightClicked; otherwise the last entry with that collider is
    /// returned, or -1 when none matches.
    /// </summary>
    public virtual int GetClickObjectIndexByCollider(Collider collider, GameObject objectReference)
    {
        int i = 0;
        int lastIndex = -1;
        int mostRelevantIndex = -1;

        // Reset on every call so a true from an earlier lookup cannot leak into this one.
        rightClicked = false;

        for (i = 0; i < clickObjects.Length; i++)
        {
            if (clickObjects[i].click == collider)
            {
                if (clickObjects[i].gameObject == objectReference)
                {
                    rightClicked = true;
                    mostRelevantIndex = i;
                }

                lastIndex = i;
            }
        }

        return rightClicked ? mostRelevantIndex : lastIndex;
    }

    /// <summary>
    /// Each correct entry that has a collider is flashed at the index resolved from its collider
    /// and gameObject.
    /// </summary>
    public override void FlashRight(LogicQuizClickObjectData[] rightClickObjects)
    {
        int i = 0;

        for (i = 0; i < rightClickObjects.Length; i++)
        {
            if (rightClickObjects[i].click)
            {
                FlashObject(rightClickObjects[i], rightColor, GetClickObjectIndexByCollider(rightClickObjects[i].click, rightClickObjects[i].gameObject));
            }
        }
    }

    public virtual void PlayRightSound(LogicQuizClickObjectData rightClickObject)
    {
        int i = 0;

        for (i = 0; i < sounds.Length; i++)
        {
            if (sounds[i].click == rightClickObject.click)
            {
                sounds[i].sound.Play();
            }
        }
    }

    public override void Update()
    {
        int i = 0;
        int j = 0;
        // This local shadows the global k, which is why the camera lookup below needs the global::
        // qualifier.
        int k = 0;

        if (Application.isPlaying)
        {
            if (!dataLoaded && kData.language.dataXML != null)
            {
                dataLoaded = true;
            }

            // Without a feedback component, any rating other than Pending moves on to the next
            // step directly.
            if (!feedback && answerRating != QuizRating.Pending)
            {
                DoWhatNext();
            }

            if (isActive)
            {
                commonClickHandler.Update();

                if (commonClickHandler.leftButton.click)
                {
                    kCameraControl camera = global::k.cameraManager.GetCurrentCamera();
                    RaycastHit[] hits = null;

                    // All hits along the mouse ray are gathered, filtered by the layers the
                    // current camera renders, so the nearest can be chosen below rather than an
                    // arbitrary one.
                    hits = Physics.RaycastAll(camera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), Mathf.Infinity, camera.GetComponent<Camera>().cullingMask);

                    float distance = Mathf.Infinity;
                    int index = -1;

                    // Keeps the closest hit that has a collider; hits at distances 5 and 3 select
                    // the one at 3.
                    for (i = 0; i < hits.Length; i++)
                    {
                        RaycastHit hit = hits[i];

                        if (hit.collider)
                        {
                            if (hit.distance < distance)
                            {
                                distance = hit.distance;
                                index = i;
                            }
                        }
                    }

                    // Only the first correct entry is checked: the click counts as right when the
                    // hit collider belongs to an entry whose gameObject is rightClickObjects[0]'s
                    // gameObject.
                    if (index > -1 && rightClickObjects.Length > 0)
                    {
                        int j2 = GetClickObjectIndexByCollider(hits[index].collider, rightClickObjects[0].gameObject);

                        if (j2 > -1)
                        {
                            if (rightClicked)
                            {
                                DoRight(rightClickObjects);

                                PlayRightSound(rightClickObjects[0]);

                                if (rightClickObjects[0] != null && rightClickObjects[0].camera)
                                {
                                    StartCoroutine(DoSwitchCamera(rightClickObjects[0].camera.name, cameraSwitchDelay));
                                }
                            }
                            else
                            {
                                // The clicked object is passed along so the wrong choice can be
                                // handled separately from the right ones.
                                DoWrong(rightClickObjects, clickObjects[j2]);

                                if (rightClickObjects[0] != null && rightClickObjects[0].camera)
                                {
                                    StartCoroutine(DoSwitchCamera(rightClickObjects[0].camera.name, cameraSwitchDelay));
                                }
                            }

                            // After an answer the question text is rebuilt with the extra true
                            // argument.
                            windowQuiz.SetQuestion((verticalSpace ? "\n" : "") + GetQuestion(allNodes, currentNode, true) + (verticalSpace ? "\n" : ""));

                            // Colliders are turned off so further clicks cannot answer the same
                            // question again.
                            SetCollidersEnabled(false);
                        }
                    }
                }

                // Click state is cleared every frame, whether or not a click was processed.
                commonClickHandler.Reset();

                // highlights selected objects!
                for (i = 0; i < flashingIndexes.Length; i++)
                {
                    // Alpha cycles between 0.1 and 0.9 every 1.6 seconds. Near 0.1 the color is
                    // close to the flash color, and near 0.9 it is close to the original.
                    float alpha = Mathf.PingPong(Time.time, 0.8f) + 0.1f;

                    for (j = 0; j < clickObjects[flashingIndexes[i]].objects.Length; j++)
                    {
                        for (k = 0; k < clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials.Length; k++)
                        {
                            // Recolors only when the stored original colors match the renderer's
                            // material count, because k indexes both arrays.
                            if (clickObjects[flashingIndexes[i]].originalObjectColors[j].materialColor.Length == clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials.Length)
                            {
                                clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials[k].color = Color.Lerp(clickObjects[flashingIndexes[i]].flashObjectColor, clickObjects[flashingIndexes[i]].originalObjectColors[j].materialColor[k], alpha);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // In edit mode, setting edit.createReferences runs CreateReferences once, after which
            // the flag is cleared.
            if (edit.createReferences)
            {
                CreateReferences();
                edit.createReferences = false;
            }
        }
    }
}
