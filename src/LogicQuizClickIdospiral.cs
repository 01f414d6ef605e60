/*
 * Runs a click-to-answer quiz in which the player picks objects in the 3D scene, and the picks are
 * checked against answer lists read from XML question nodes. DoShowQuestion builds
 * rightClickObjects for each question, either as one flat set of accepted objects or as a single
 * queue entry holding ordered steps. Update then raycasts each left click, judges it, flashes the
 * right and wrong objects and disables colliders until ResetObjects restores colours and
 * re-enables them. In edit mode the same component pairs mesh children with collider children by
 * name, and OnReady links question cameras to click objects.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
[System.Serializable]
public class LogicQuizClickIdospiral : LogicQuizClick
{
    public string cameraAttributeName = "nolang_kamera";

    public int cameraXmlChildIndex;

    public WindowQuizIdospiral windowQuizIdospiral;

    /// <summary>
    /// Because of ExecuteInEditMode this also runs in the editor, where it only refreshes entry
    /// names.
    /// </summary>
    public override void Awake()
    {
        if (Application.isPlaying)
        {
            base.Awake();

            verticalSpace = false;

            commonClickHandler = new CommonClickHandler(10f, 0.025f);

            // For each entry, objects[j] and originalObjectColors[j] are filled from the same
            // renderer, so the two arrays stay parallel; ResetObjects and the flashing loop in
            // Update both index them with the same j.
            for (int i = 0; i < clickObjects.Length; i++)
            {
                clickObjects[i].index = i;

                if (clickObjects[i] != null && clickObjects[i].gameObject)
                {
                    clickObjects[i].objects = new GameObject[0];
                    clickObjects[i].originalObjectColors = new LogicQuizClickObjectColorData[0];

                    foreach (Renderer renderer in clickObjects[i].gameObject.GetComponentsInChildren<Renderer>())
                    {
                        clickObjects[i].objects = clickObjects[i].objects.Concat(new GameObject[] { renderer.gameObject }).ToArray();
                        clickObjects[i].originalObjectColors = clickObjects[i].originalObjectColors.Concat(new LogicQuizClickObjectColorData[] { new LogicQuizClickObjectColorData(renderer) }).ToArray();
                    }
                }
            }

            // The scene starts non-clickable; colliders are switched back on by ResetObjects,
            // which the enter, exit and continue paths call.
            SetCollidersEnabled(false);

            HideClickMeshes();
        }
        else
        {
            UpdateReferences();
        }
    }

    /// <summary>
    /// Turns off only the collider object's own renderer, and only when it is a separate object
    /// from the mesh, so a mesh that doubles as its own collider stays visible.
    /// </summary>
    public override void HideClickMeshes()
    {
        for (int i = 0; i < clickObjects.Length; i++)
        {
            if (clickObjects[i] != null && clickObjects[i].gameObject && clickObjects[i].click && clickObjects[i].gameObject != clickObjects[i].click.gameObject && clickObjects[i].click.GetComponent<Renderer>())
            {
                clickObjects[i].click.GetComponent<Renderer>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Rebuilds the field clickObjects from scratch. The local array of the same name holds the
    /// collider children and shadows the field, which is why the field is written as
    /// this.clickObjects.
    /// </summary>
    public override void CreateReferences()
    {
        int i = 0;
        int j = 0;

        this.clickObjects = new LogicQuizClickObjectData[0];
        GameObject[] meshObjects = new GameObject[0];
        GameObject[] clickObjects = new GameObject[0];

        if (edit.meshParent)
        {
            // GetComponentsInChildren returns the parent and every descendant, so the parent check
            // keeps only direct children.
            foreach (Transform t in edit.meshParent.GetComponentsInChildren<Transform>())
            {
                if (edit.meshParent.transform != t && t.parent == edit.meshParent.transform)
                {
                    meshObjects = meshObjects.Concat(new GameObject[] { t.gameObject }).ToArray();
                }
            }
        }

        if (edit.clickParent)
        {
            foreach (Transform t in edit.clickParent.GetComponentsInChildren<Transform>())
            {
                if (edit.clickParent.transform != t && t.parent == edit.clickParent.transform)
                {
                    clickObjects = clickObjects.Concat(new GameObject[] { t.gameObject }).ToArray();
                }
            }
        }

        if (edit.meshParent && edit.clickParent)
        {
            // Each mesh takes the first collider child whose name is clickPrefix plus the mesh
            // name and that has a Collider. With a prefix of "c_", the mesh "Box" pairs with
            // "c_Box". Meshes without such a partner get no entry.
            for (i = 0; i < meshObjects.Length; i++)
            {
                for (j = 0; j < clickObjects.Length; j++)
                {
                    if (edit.clickPrefix + meshObjects[i].name == clickObjects[j].name && clickObjects[j].GetComponent<Collider>())
                    {
                        LogicQuizClickObjectData clickObjectData = new LogicQuizClickObjectData();
                        clickObjectData.gameObject = meshObjects[i];
                        clickObjectData.click = clickObjects[j].GetComponent<Collider>();
                        if (clickObjectData.click) clickObjectData.name = clickObjectData.click.name;
                        this.clickObjects = this.clickObjects.Concat(new LogicQuizClickObjectData[] { clickObjectData }).ToArray();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Labels each entry with its array position and collider name, e.g. "0# c_Box", so the names
    /// follow the order that click indexes refer to.
    /// </summary>
    public override void UpdateReferences()
    {
        for (int i = 0; i < clickObjects.Length; i++)
        {
            if (clickObjects[i].click) clickObjects[i].name = i + "# " + clickObjects[i].click.name;
        }
    }

    /// <summary>
    /// Each of these transitions restores original colours, re-enables colliders and clears
    /// flashing after the base logic runs.
    /// </summary>
    public override void DoEnterLogic(bool needReset)
    {
        base.DoEnterLogic(needReset);

        ResetObjects();
    }

    public override void DoExitLogic(bool needReset)
    {
        base.DoExitLogic(needReset);

        ResetObjects();
    }

    public override void DoContinueLogic()
    {
        base.DoContinueLogic();

        ResetObjects();
    }

    public override void DoGetCurrentQuestion()
    {
        base.DoGetCurrentQuestion();
    }

    public override void DoStartCurrentQuestion()
    {
        base.DoStartCurrentQuestion();
    }

    public override void ResetCamera()
    {
        ResetMainCamera();
    }

    public override void SetCollidersEnabled(bool _enabled)
    {
        for (int i = 0; i < clickObjects.Length; i++)
        {
            if (clickObjects[i].click) clickObjects[i].click.enabled = _enabled;
        }
    }

    /// <summary>
    /// In play mode this judges clicks and animates flashing. In the editor it only reacts to the
    /// createReferences switch.
    /// </summary>
    public override void Update()
    {
        int i = 0;
        int j = 0;
        int k = 0;

        if (Application.isPlaying)
        {
            // dataLoaded is set once, on the first frame the language XML exists.
            if (!dataLoaded && kData.language.dataXML != null)
            {
                dataLoaded = true;
            }

            // Once an answer has been rated and there is no feedback component, DoWhatNext is
            // called from here every frame while the rating is not Pending.
            if (!feedback && answerRating != QuizRating.Pending) DoWhatNext();

            if (isActive)
            {
                commonClickHandler.Update();

                if (commonClickHandler.leftButton.click)
                {
                    kCameraControl currentCamera = global::k.cameraManager.GetCurrentCamera();
                    RaycastHit[] raycastHitArray = null;

                    // RaycastAll returns hits in no set order, so the loop below picks the nearest
                    // hit itself. Only layers the current camera renders can be hit.
                    raycastHitArray = Physics.RaycastAll(currentCamera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), Mathf.Infinity, currentCamera.GetComponent<Camera>().cullingMask);

                    float shortestDistance = Mathf.Infinity;
                    int shortestDistanceIndex = -1;

                    for (i = 0; i < raycastHitArray.Length; ++i)
                    {
                        if (raycastHitArray[i].collider && raycastHitArray[i].distance < shortestDistance)
                        {
                            shortestDistance = raycastHitArray[i].distance;
                            shortestDistanceIndex = i;
                        }
                    }

                    // Nothing is judged when the nearest hit is not a known click collider or no
                    // answer has been prepared.
                    if (shortestDistanceIndex > -1 && rightClickObjects.Length > 0)
                    {
                        int clickObjectIndex = GetClickObjectIndexByCollider(raycastHitArray[shortestDistanceIndex].collider);

                        if (clickObjectIndex > -1)
                        {
                            LogicQuizClickObjectData clickObject = clickObjects[clickObjectIndex];

                            // A single queue entry means the stepped mode built by DoShowQuestion,
                            // in which the clicks must follow the ordered steps.
                            if (rightClickObjects.Length == 1 && rightClickObjects[0].queue)
                            {
                                LogicQuizClickObjectData rightClickObjectData = rightClickObjects[0];

                                // lépcsős helyes katt-sorozat ellenőrzés

                                int currentQueudeIndex = 0;

                                // The current step is the first one whose list is still non-empty,
                                // because completed steps are emptied below. Empty steps are
                                // skipped.
                                for (i = 0; i < rightClickObjectData.queueIndexes.Length; i++)
                                {
                                    if (rightClickObjectData.queueIndexes[i].list.Length > 0)
                                    {
                                        currentQueudeIndex = i;

                                        LogicQuizClickObjectData[] stepClickObjects = new LogicQuizClickObjectData[0];

                                        for (j = 0; j < rightClickObjectData.queueIndexes[currentQueudeIndex].list.Length; j++)
                                        {
                                            stepClickObjects = stepClickObjects.Concat(new LogicQuizClickObjectData[] { clickObjects[rightClickObjectData.queueIndexes[currentQueudeIndex].list[j]] }).ToArray();
                                        }
                                        
                                        // A click on any object of the current step counts as
                                        // right for the whole step.
                                        if (IsClickObjectInArray(clickObject, stepClickObjects))
                                        {
                                            // ha ez volt az utolsó lépcső, akkor VÉGE

                                            if (i == rightClickObjectData.queueIndexes.Length - 1)
                                            {
                                                for (j = 0; j < stepClickObjects.Length; j++)
                                                {
                                                    FlashObject(stepClickObjects[j], rightColor, GetClickObjectIndexByCollider(stepClickObjects[j].click));
                                                }

                                                base.DoRight();
                                                SetCollidersEnabled(false);
                                                break;
                                            }

                                            // ha nem volt még az utolsó lépcső, akkor csak továbblépünk a következőre (villogtatjuk a kattintásokat)

                                            for (j = 0; j < stepClickObjects.Length; j++)
                                            {
                                                FlashObject(stepClickObjects[j], rightColor, GetClickObjectIndexByCollider(stepClickObjects[j].click));
                                                // The completed step's colliders stay off, so its
                                                // objects cannot be clicked again while later steps
                                                // run.
                                                stepClickObjects[j].click.enabled = false;
                                            }

                                            // Emptying this list is what moves the next click on
                                            // to the following step. It changes the shared queue
                                            // entry, and the entry keeps that state until
                                            // DoShowQuestion builds a new one.
                                            rightClickObjectData.queueIndexes[currentQueudeIndex].list = new int[0];
                                            break;
                                        }
                                        else
                                        {
                                            // A wrong click flashes the whole current step as
                                            // right, flashes the clicked object as wrong, ends the
                                            // question and locks every collider.
                                            for (j = 0; j < stepClickObjects.Length; j++)
                                            {
                                                FlashObject(stepClickObjects[j], rightColor, GetClickObjectIndexByCollider(stepClickObjects[j].click));
                                            }

                                            FlashObject(clickObject, wrongColor, clickObjectIndex);
                                            base.DoWrong();
                                            SetCollidersEnabled(false);
                                            break;
                                        }
                                    }
                                }

                                // lépcsős helyes katt-sorozat csoportok láthatóvá tétele

                                int[] visibleSteps = new int[0];

                                // Titles are shown for steps 1 to currentQueudeIndex+1. For
                                // example, when the first click completes step 0 of three,
                                // visibleSteps is [1], and only the title for step 1 is added to
                                // the question text.
                                for (i = 0; i <= currentQueudeIndex; i++)
                                {
                                    visibleSteps = visibleSteps.Concat(new int[] { i + 1 }).ToArray();
                                }

                                windowQuiz.SetQuestion((verticalSpace ? "\n" : "") + GetQuestion(allNodes, currentNode, true, visibleSteps) + (verticalSpace ? "\n" : ""));
                            }
                            else
                            {
                                // Flat mode judges one click per question: it is right if the
                                // object is any accepted entry, otherwise wrong.
                                if (IsClickObjectInArray(clickObject, rightClickObjects))
                                {
                                    DoRight(rightClickObjects);
                                }
                                else
                                {
                                    DoWrong(rightClickObjects, clickObject);

                                    // After a wrong answer the view moves to the camera linked to
                                    // the first accepted object by OnReady, after
                                    // cameraSwitchDelay.
                                    if (rightClickObjects[0] != null && rightClickObjects[0].camera)
                                    {
                                        StartCoroutine(DoSwitchCamera(rightClickObjects[0].camera.name, cameraSwitchDelay));
                                    }
                                }

                                // Fills in the year from the node's "ev" attribute, replacing the
                                // "?" shown by DoShowQuestion.
                                windowQuizIdospiral.SetQuestionYear(allNodes.attributes["header2"], currentNode.attributes["ev"]);

                                // Locks input after the single flat-mode answer, until
                                // ResetObjects runs.
                                SetCollidersEnabled(false);
                            }
                        }
                    }
                }

                commonClickHandler.Reset();

                // Each flashing entry blends between its flash colour and the original material
                // colours. PingPong on 0.8 plus 0.1 keeps the blend between 0.1 and 0.9. At
                // Time.time = 0.4 it is 0.5, halfway between the two.
                for (i = 0; i < flashingIndexes.Length; i++)
                {
                    float lerp = Mathf.PingPong(Time.time, 0.8f) + 0.1f;

                    for (j = 0; j < clickObjects[flashingIndexes[i]].objects.Length; j++)
                    {
                        for (k = 0; k < clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials.Length; k++)
                        {
                            // Materials are blended only when the renderer still has as many
                            // materials as colours were recorded in Awake, so k always indexes
                            // both arrays.
                            if (clickObjects[flashingIndexes[i]].originalObjectColors[j].materialColor.Length == clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials.Length)
                            {
                                clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials[k].color = Color.Lerp(clickObjects[flashingIndexes[i]].flashObjectColor, clickObjects[flashingIndexes[i]].originalObjectColors[j].materialColor[k], lerp);
                            }
                        }
                    }
                }
            }
        }
        else if (edit.createReferences)
        {
            CreateReferences();
            edit.createReferences = false;
        }
    }

    /// <summary>
    /// Compares entries with ==. rightClickObjects holds entries taken directly from clickObjects,
    /// so the check matches against those same entries.
    /// </summary>
    public override bool IsClickObjectInArray(LogicQuizClickObjectData clickObject, LogicQuizClickObjectData[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] == clickObject)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first entry using this collider, or -1 when none does.
    /// </summary>
    public override int GetClickObjectIndexByCollider(Collider collider)
    {
        for (int i = 0; i < clickObjects.Length; i++)
        {
            if (clickObjects[i].click == collider)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Matching is exact and case-sensitive. An empty array gives false.
    /// </summary>
    public override bool IsStringInArray(string s, string[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] == s)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Flat-mode right answer: it records the result and flashes every accepted object.
    /// </summary>
    public override void DoRight(LogicQuizClickObjectData[] rightClickObjects)
    {
        base.DoRight();
        FlashRight(rightClickObjects);
    }

    /// <summary>
    /// Entries without a collider are skipped, because the flash needs the collider to find the
    /// entry's index.
    /// </summary>
    public override void FlashRight(LogicQuizClickObjectData[] rightClickObjects)
    {
        for (int i = 0; i < rightClickObjects.Length; i++)
        {
            if (rightClickObjects[i].click)
            {
                FlashObject(rightClickObjects[i], rightColor, GetClickObjectIndexByCollider(rightClickObjects[i].click));
            }
        }
    }

    /// <summary>
    /// A wrong answer also shows where the right answer was, by flashing all accepted objects as
    /// well as the wrong one.
    /// </summary>
    public override void DoWrong(LogicQuizClickObjectData[] rightClickObjects, LogicQuizClickObjectData wrongClickObject)
    {
        base.DoWrong();

        FlashRight(rightClickObjects);

        if (wrongClickObject.click)
        {
            FlashObject(wrongClickObject, wrongColor, GetClickObjectIndexByCollider(wrongClickObject.click));
        }
    }

    public override void DoRight(int clickObjectRight)
    {
        base.DoRight();
        FlashObject(clickObjects[clickObjectRight], rightColor, clickObjectRight);
    }

    public override void DoWrong(int clickObjectRight, int clickObjectWrong)
    {
        base.DoWrong();
        FlashObject(clickObjects[clickObjectRight], rightColor, clickObjectRight);
        FlashObject(clickObjects[clickObjectWrong], wrongColor, clickObjectWrong);
    }

    /// <summary>
    /// Undoes all answer feedback. It restores every renderer's recorded colours, enables all
    /// colliders, including those a stepped question had locked, and stops all flashing.
    /// </summary>
    public override void ResetObjects()
    {
        for (int i = 0; i < clickObjects.Length; i++)
        {
            if (clickObjects[i] != null && clickObjects[i].gameObject)
            {
                for (int j = 0; j < clickObjects[i].objects.Length; j++)
                {
                    SetMaterialColor(clickObjects[i].objects[j].GetComponent<Renderer>(), clickObjects[i].originalObjectColors[j]);
                }
            }
        }

        SetCollidersEnabled(true);

        flashingIndexes = new int[0];
    }

    /// <summary>
    /// Copies colours only up to the shorter of the two material counts, so a renderer whose
    /// material count changed does not cause an out-of-range index.
    /// </summary>
    public override void SetMaterialColor(Renderer renderer, LogicQuizClickObjectColorData colorData)
    {
        for (int i = 0; i < renderer.materials.Length && i < colorData.materialColor.Length; i++)
        {
            renderer.materials[i].color = colorData.materialColor[i];
        }
    }

    /// <summary>
    /// Sets the colour at once and registers the index for the blending loop in Update. An entry
    /// flashed twice appears twice in flashingIndexes until the next reset.
    /// </summary>
    public override void FlashObject(LogicQuizClickObjectData clickObject, Color color, int clickObjectIndex)
    {
        for (int i = 0; i < clickObject.objects.Length; i++)
        {
            clickObject.objects[i].GetComponent<Renderer>().material.color = color;
        }

        clickObject.flashObjectColor = color;
        flashingIndexes = flashingIndexes.Concat(new int[1] { clickObjectIndex }).ToArray();
    }

    public override string GetQuestion(XMLNode allNodes, XMLNode currentNode)
    {
        return GetQuestion(allNodes, currentNode, false);
    }

    public override string GetQuestion(XMLNode allNodes, XMLNode currentNode, bool includeClickTitle)
    {
        return GetQuestion(allNodes, currentNode, includeClickTitle, new int[0]);
    }

    /// <summary>
    /// Builds the question from the shared and per-question question attributes. When titles are
    /// asked for, it appends "\n\n" and then one title per step number, reading attribute
    /// clickTitleAttributeName plus that number, with lines joined by "\n". For steps [1,2] the
    /// text is the question, then "\n\n", title 1, "\n" and title 2. Nothing is appended unless at
    /// least one title exists.
    /// </summary>
    public override string GetQuestion(XMLNode allNodes, XMLNode currentNode, bool includeClickTitle, int[] queueIndexes)
    {
        int i = 0;
        string result = "";

        if (allNodes.HasAttribute(questionAttributeName))
        {
            result += allNodes.attributes[questionAttributeName];
        }

        if (currentNode.HasAttribute(questionAttributeName))
        {
            result += currentNode.attributes[questionAttributeName];
        }

        if (includeClickTitle)
        {
            bool stats = false;
            string statsString = "\n\n";

            if (queueIndexes.Length > 0)
            {
                for (i = 0; i < queueIndexes.Length; i++)
                {
                    // The separating newline is still added when a step has no title attribute.
                    if (currentNode.HasAttribute(clickTitleAttributeName + queueIndexes[i]))
                    {
                        stats = true;
                        statsString += currentNode.attributes[clickTitleAttributeName + queueIndexes[i]];
                    }

                    if (i < queueIndexes.Length - 1) statsString += "\n";
                }
            }
            else if (currentNode.HasAttribute(clickTitleAttributeName))
            {
                stats = true;
                statsString += currentNode.attributes[clickTitleAttributeName];
            }

            if (stats) result += statsString;
        }

        return result;
    }

    /// <summary>
    /// Polls every half second until a current node is set, then shows it and prepares the accepted
    /// answers for Update.
    /// </summary>
    public override IEnumerator DoShowQuestion(int shuffle)
    {
        while (currentNode == null)
        {
            yield return new WaitForSeconds(0.5f);
            Debug.Log("!currentNode");
        }

        if (windowQuiz && gotNodes && currentNode != null)
        {
            windowQuiz.SetQuestion((verticalSpace ? "\n" : "") + GetQuestion(allNodes, currentNode) + (verticalSpace ? "\n" : ""));

            if (currentNode.HasAttribute("esemeny") && allNodes.HasAttribute("header1"))
            {
                windowQuizIdospiral.SetQuestionEvent(allNodes.attributes["header1"], currentNode.attributes["esemeny"]);
                // The year is hidden as "?" until an answer is given in flat mode.
                windowQuizIdospiral.SetQuestionYear(allNodes.attributes["header2"], "?");
            }

            // Get right ClickObjects

            rightClickObjects = new LogicQuizClickObjectData[0];

            // A plain click attribute gives flat mode. Its value is split on the first character
            // of clickAttributeNameDelimiter and matched against collider names.
            if (currentNode.HasAttribute(clickAttributeName))
            {
                // sima kattintás-ellenőrzés

                string[] values = currentNode.attributes[clickAttributeName].Split(clickAttributeNameDelimiter[0]);

                for (int i = 0; i < clickObjects.Length; i++)
                {
                    if (clickObjects[i] != null && clickObjects[i].click && IsStringInArray(clickObjects[i].click.name, values))
                    {
                        rightClickObjects = rightClickObjects.Concat(new LogicQuizClickObjectData[] { clickObjects[i] }).ToArray();
                    }
                }
            }
            else
            {
                // lépcsős kattintás-ellenőrzés

                LogicQuizClickObjectData rightClickObjectData = new LogicQuizClickObjectData();
                rightClickObjectData.queue = true;

                // Stepped mode reads clickAttributeName plus "1", "2" and so on, stopping at the
                // first missing number and never reading past 99. Every step read gets a list
                // entry, even one that matches no collider.
                for (int i = 1; i < 100; i++)
                {
                    if (!currentNode.HasAttribute(clickAttributeName + i))
                    {
                        break;
                    }

                    string[] values = currentNode.attributes[clickAttributeName + i].Split(clickAttributeNameDelimiter[0]);

                    rightClickObjectData.queueIndexes = rightClickObjectData.queueIndexes.Concat(new LogicQuizClickObjectQueueIndexData[] { new LogicQuizClickObjectQueueIndexData() }).ToArray();

                    for (int j = 0; j < clickObjects.Length; j++)
                    {
                        if (clickObjects[j].click && IsStringInArray(clickObjects[j].click.name, values))
                        {
                            // Steps store indexes into clickObjects rather than the entries
                            // themselves. Update turns them back into entries with
                            // clickObjects[index].
                            rightClickObjectData.queueIndexes[rightClickObjectData.queueIndexes.Length - 1].list = rightClickObjectData.queueIndexes[rightClickObjectData.queueIndexes.Length - 1].list.Concat(new int[1] { j }).ToArray();
                        }
                    }
                }
                
                rightClickObjects = rightClickObjects.Concat(new LogicQuizClickObjectData[] { rightClickObjectData }).ToArray();
            }

            DoShowScore();

            // The window is shown again only when it is hidden or fading out, so an already
            // visible window is not restarted.
            if (!windowQuiz.enabled || windowQuiz.GetFadingState() == GUIFadingState.FadingOut) windowQuiz.Show();
        }

        // Feedback is prepared even when the question block above was skipped.
        if (feedback) feedback.PrepareFeedback();
    }

    public override void ObjectClick(object[] _params)
    {
        GameObject clickObject = _params[0] as GameObject;
        ObjectClick(clickObject);
    }

    /// <summary>
    /// This only logs the clicked object's name. Answers are judged by the raycast in Update.
    /// </summary>
    public override void ObjectClick(GameObject objectReference)
    {
        if (isActive)
        {
            print("click: " + objectReference.name);
        }
        else
        {
            Debug.LogWarning("ObjectClick() called on inactive logic");
        }
    }

    /// <summary>
    /// Restores object colours and colliders after the base reset.
    /// </summary>
    public override void ResetLogic()
    {
        base.ResetLogic();

        ResetObjects();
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

    /// <summary>
    /// Links cameras to click objects. Each child of the XML node at cameraXmlChildIndex that has
    /// both a camera name and a click list assigns that camera to every click object whose collider
    /// name is in the list. When several children list the same object, the later one wins.
    /// </summary>
    public virtual void OnReady()
    {
        if (!kUtils.StringEmpty(cameraAttributeName))
        {
            XMLNode node = kData.language.dataXML.children[cameraXmlChildIndex];

            if (node != null)
            {
                try
                {
                    for (int i = 0; i < node.children.Length; i++)
                    {
                        string cameraName = "";

                        if (node.children[i].HasAttribute(cameraAttributeName) && node.children[i].HasAttribute(clickAttributeName))
                        {
                            cameraName = node.children[i].attributes[cameraAttributeName];

                            string[] values = node.children[i].attributes[clickAttributeName].Split(clickAttributeNameDelimiter[0]);

                            for (int j = 0; j < clickObjects.Length; j++)
                            {
                                if (IsStringInArray(clickObjects[j].click.name, values))
                                {
                                    clickObjects[j].camera = k.cameraManager.GetCamera(cameraName);
                                }
                            }
                        }
                    }
                }
                catch (System.Exception)
                {

                }
            }
        }
    }
}
