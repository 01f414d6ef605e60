/*
 * Runs a click quiz in one of two modes chosen by gameType. In ClickQuiz mode DoShowQuestion reads
 * the current node's click attribute into rightClickObjects. Update then raycasts each left click
 * to the nearest collider and sends it to DoRight or DoWrong. Either way the info object named by
 * infoObjectPrefix plus rightInfoObjectId is revealed in place of the right objects. In Info mode
 * DoShowQuestion walks every child node instead, filling infoTexts, infoImages and
 * rightClickObjects as parallel arrays, and a click on a listed object shows its text and image in
 * the quiz window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class LogicQuizClickKerekparbiztonsag : LogicQuizClick
{
    // Logic

    public string infoObjectPrefix = "obj";
    /// <summary>
    /// Overwritten from the node attribute named by imageIdAttributeName and kept when a node lacks
    /// it, so such a node reuses the previous id.
    /// </summary>
    public string imageId = "";
    public string imageIdAttributeName = "nolang_image_id";
    /// <summary>
    /// Set from the current ClickQuiz node; GetInfoObject looks for the info object named
    /// infoObjectPrefix followed by this value.
    /// </summary>
    public string rightInfoObjectId = "";
    public string infoNameAttribute = "nev";
    public string infoTypeAttribute = "tipus";
    /// <summary>
    /// In Info mode infoTexts and infoImages are rebuilt index for index with rightClickObjects, so
    /// entry i belongs to rightClickObjects[i].
    /// </summary>
    public string[] infoTexts = new string[0];
    public Texture2D[] infoImages = new Texture2D[0];
    public GameObject[] infoObjects = new GameObject[0];
    public Texture2D[] images = new Texture2D[0];
    public LogicQuizClickKerekparbiztonsagGameType gameType;
    /// <summary>
    /// Put in front of each id from the click attribute before it is compared with click object
    /// names in ClickQuiz mode.
    /// </summary>
    public string clickPrefix;
    /// <summary>
    /// Found once in Awake and refreshed whenever info or click renderers change visibility.
    /// </summary>
    private ObjectFadeHandler objectFadeHandler;

    /// <summary>
    /// Click objects are activated before the base enter logic runs; info objects start hidden in
    /// ClickQuiz mode and visible in Info mode.
    /// </summary>
    public override void DoEnterLogic(bool needReset)
    {
        SetCollidersActive(true);
        base.DoEnterLogic(needReset);
        if (gameType == LogicQuizClickKerekparbiztonsagGameType.ClickQuiz)
        {
            SetInfoObjectVisibility(false);
        }
        else
        {
            SetInfoObjectVisibility(true);
        }
        objectFadeHandler.UpdateFadeObjects();
    }

    /// <summary>
    /// Only renderers are toggled, so hidden info objects stay active; entries without a Renderer
    /// are skipped.
    /// </summary>
    public virtual void SetInfoObjectVisibility(bool _enabled)
    {
        for (int i = 0; i < infoObjects.Length; i++)
        {
            if (infoObjects[i].GetComponent<Renderer>())
            {
                infoObjects[i].GetComponent<Renderer>().enabled = _enabled;
            }
        }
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

    // Engine

    public override void Awake()
    {
        // Cleared before base.Awake so the base setup already sees it as false.
        useLogicQuestionData = false;
        base.Awake();
        objectFadeHandler = FindObjectOfType<ObjectFadeHandler>();
    }

    public override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Replaces the base Update rather than extending it. In play mode it polls data readiness,
    /// moves on once an answer is rated and there is no feedback object, handles clicks and drives
    /// flashing; in edit mode it only services the createReferences flag.
    /// </summary>
    public override void Update()
    {
        if (Application.isPlaying)
        {
            if (!dataLoaded)
            {
                if (kData.language.dataXML != null)
                {
                    dataLoaded = true;
                }
            }
            // With no feedback object to move things on, any non-pending rating leads straight to
            // DoWhatNext, checked every frame.
            if (!feedback && answerRating != QuizRating.Pending)
            {
                DoWhatNext();
            }
            if (isActive)
            {
                // Handling mouse clicks
                commonClickHandler.Update();
                if (commonClickHandler.leftButton.click)
                {
                    kCameraControl cam = k.cameraManager.GetCurrentCamera();
                    // Every collider on the mouse ray is gathered, limited to the layers the
                    // current camera renders.
                    RaycastHit[] hits = Physics.RaycastAll(cam.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), Mathf.Infinity, cam.GetComponent<Camera>().cullingMask);
                    // Keeps the nearest hit: for hit distances 5, 2 and 9, minHitId ends at 1.
                    float minHit = Mathf.Infinity;
                    int minHitId = -1;
                    for (int i = 0; i < hits.Length; i++)
                    {
                        RaycastHit hit = hits[i];
                        // Object
                        if (hit.collider)
                        {
                            if (hit.distance < minHit)
                            {
                                minHit = hit.distance;
                                minHitId = i;
                            }
                        }
                    }
                    // A click counts only when something was hit and the question has at least one
                    // right object.
                    if (minHitId > -1 && rightClickObjects.Length != 0)
                    {
                        int clickObjectRight = GetClickObjectIndexByCollider(hits[minHitId].collider);
                        if (clickObjectRight > -1)
                        {
                            LogicQuizClickObjectData clickedObject = clickObjects[clickObjectRight];
                            if (IsClickObjectInArray(clickedObject, rightClickObjects))
                            {
                                DoRight(rightClickObjects, clickedObject);
                            }
                            else
                            {
                                DoWrong(rightClickObjects, clickedObject);
                                // After a wrong answer the view moves to the first right object's
                                // camera after cameraSwitchDelay.
                                if (rightClickObjects[0] != null && rightClickObjects[0].camera)
                                {
                                    StartCoroutine(DoSwitchCamera(rightClickObjects[0].camera.name, cameraSwitchDelay));
                                }
                            }
                            // In ClickQuiz mode the question is redrawn with GetQuestion's third
                            // argument set to true and all colliders are disabled, so one answer
                            // is taken per question until ResetObjects or ShowInfo turns them back
                            // on.
                            if (gameType == LogicQuizClickKerekparbiztonsagGameType.ClickQuiz)
                            {
                                windowQuiz.SetQuestion((verticalSpace ? "\n" : "") + GetQuestion(allNodes, currentNode, true) + (verticalSpace ? "\n" : ""));
                                SetCollidersEnabled(false);
                            }
                        }
                    }
                }
                // Click state is cleared every active frame so one press is handled only once.
                commonClickHandler.Reset();

                // Flashing
                for (int i = 0; i < flashingIndexes.Length; i++)
                {
                    // PingPong over 0.8 plus 0.1 keeps t between 0.1 and 0.9 on a 1.6 second
                    // cycle, so colors swing between mostly flash color and mostly original color.
                    float t = Mathf.PingPong(Time.time, .8f) + .1f;
                    for (int j = 0; j < clickObjects[flashingIndexes[i]].objects.Length; j++)
                    {
                        for (int j2 = 0; j2 < clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials.Length; j2++)
                        {
                            // Colors are written only when the stored original colors match the
                            // renderer's material count, which keeps materialColor[j2] in range.
                            if (clickObjects[flashingIndexes[i]].originalObjectColors[j].materialColor.Length == clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials.Length)
                            {
                                clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials[j2].color = Color.Lerp(clickObjects[flashingIndexes[i]].flashObjectColor, clickObjects[flashingIndexes[i]].originalObjectColors[j].materialColor[j2], t);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // In edit mode, ticking createReferences rebuilds references once and clears the flag.
            if (edit.createReferences)
            {
                CreateReferences();
                edit.createReferences = false;
            }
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

    /// <summary>
    /// Restores every click object's stored colors, re-enables all colliders and stops flashing;
    /// unlike the other reset methods here it does not call the base version.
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
    /// Info mode answer: the base question display runs first, then its text and image are replaced
    /// by the entry for the clicked object. Colliders are re-enabled so another object can be
    /// clicked right away.
    /// </summary>
    public virtual void ShowInfo(LogicQuizClickObjectData clickedObject)
    {
        DoShowQuestion();
        windowQuiz.SetQuestion(GetInfoText(clickedObject));
        windowQuiz.GetComponent<WindowQuizImageKerekparBiztonsag>().SetImage(GetInfoImage(clickedObject));
        if (!windowQuiz.enabled || windowQuiz.GetFadingState() == GUIFadingState.FadingOut)
        {
            windowQuiz.Show();
        }
        SetCollidersEnabled(true);
    }

    /// <summary>
    /// Matches by reference against rightClickObjects and returns the text at the same index; the
    /// loop stops at the shorter array, and no match gives an empty string.
    /// </summary>
    public virtual string GetInfoText(LogicQuizClickObjectData clickedObject)
    {
        for (int i = 0; i < rightClickObjects.Length && i < infoTexts.Length; i++)
        {
            if (clickedObject == rightClickObjects[i])
            {
                return infoTexts[i];
            }
        }
        return "";
    }

    /// <summary>
    /// Same index lookup as GetInfoText; null when nothing matches.
    /// </summary>
    public virtual Texture2D GetInfoImage(LogicQuizClickObjectData clickedObject)
    {
        for (int i = 0; i < rightClickObjects.Length && i < infoImages.Length; i++)
        {
            if (clickedObject == rightClickObjects[i])
            {
                return infoImages[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Toggles only the collider component, leaving objects and renderers as they are; entries
    /// without a click collider are skipped.
    /// </summary>
    public override void SetCollidersEnabled(bool _enabled)
    {
        for (int i = 0; i < clickObjects.Length; i++)
        {
            if (clickObjects[i].click)
            {
                clickObjects[i].click.enabled = _enabled;
            }
        }
    }

    /// <summary>
    /// Unlike SetCollidersEnabled, this activates or deactivates the collider's game object and
    /// also sets the renderer on the click object's own game object.
    /// </summary>
    public virtual void SetCollidersActive(bool _enabled)
    {
        for (int i = 0; i < clickObjects.Length; i++)
        {
            if (clickObjects[i].click)
            {
                clickObjects[i].click.gameObject.SetActive(_enabled);
                clickObjects[i].gameObject.GetComponent<Renderer>().enabled = _enabled;
            }
        }
    }

    /// <summary>
    /// Answer reveal for ClickQuiz: each right object's collider and renderer are hidden and the
    /// info object for the question is shown in their place. Nothing changes without a fade handler
    /// or a matching info object.
    /// </summary>
    public virtual void ShowInfoObject(LogicQuizClickObjectData[] rightClickObjects)
    {
        for (int i = 0; i < rightClickObjects.Length; i++)
        {
            // The same id is looked up on every pass, so several right objects all reveal the one
            // info object.
            GameObject newObject = GetInfoObject(rightInfoObjectId);
            if (newObject && objectFadeHandler)
            {
                objectFadeHandler.UpdateFadeObjects();
                rightClickObjects[i].click.enabled = false;
                rightClickObjects[i].click.gameObject.SetActive(false);
                if (rightClickObjects[i].gameObject.GetComponent<Renderer>())
                {
                    rightClickObjects[i].gameObject.GetComponent<Renderer>().enabled = false;
                }
                if (newObject.GetComponent<Renderer>())
                {
                    newObject.GetComponent<Renderer>().enabled = true;
                }
                objectFadeHandler.UpdateFadeObjects();
            }
        }
    }

    /// <summary>
    /// Returns the first info object whose name equals the prefix plus id, so prefix obj and id 3
    /// find obj3; null if none.
    /// </summary>
    public virtual GameObject GetInfoObject(string rightInfoObjectId)
    {
        for (int i = 0; i < infoObjects.Length; i++)
        {
            if (infoObjects[i].name == infoObjectPrefix + rightInfoObjectId)
            {
                return infoObjects[i];
            }
        }
        return null;
    }

	/// <summary>
	/// The single-argument form has no clicked object, so in Info mode ShowInfo receives null.
	/// </summary>
	public override void DoRight(LogicQuizClickObjectData[] rightClickObjects)
	{
		DoRight (rightClickObjects, null);
	}

	/// <summary>
	/// ClickQuiz runs the base right-answer handling and reveals the info object; Info shows the
	/// clicked object's text and image; any other gameType does nothing.
	/// </summary>
	public virtual void DoRight(LogicQuizClickObjectData[] rightClickObjects, LogicQuizClickObjectData clickedObject)
    {
        if (gameType == LogicQuizClickKerekparbiztonsagGameType.ClickQuiz)
        {
            base.DoRight();
            ShowInfoObject(rightClickObjects);
        }
        else if (gameType == LogicQuizClickKerekparbiztonsagGameType.Info)
        {
            ShowInfo(clickedObject);
        }
    }


    /// <summary>
    /// Only ClickQuiz reacts here; it reveals the same info object as a right answer does. In Info
    /// mode a wrong click changes nothing in this method.
    /// </summary>
    public override void DoWrong(LogicQuizClickObjectData[] rightClickObjects, LogicQuizClickObjectData wrongClickObject)
    {
        if (gameType == LogicQuizClickKerekparbiztonsagGameType.ClickQuiz)
        {
            base.DoWrong();
            ShowInfoObject(rightClickObjects);
        }
    }

    /// <summary>
    /// Exact texture name match; null if no image has that name.
    /// </summary>
    public virtual Texture2D GetImage(string imageId)
    {
        for (int i = 0; i < images.Length; i++)
        {
            if (images[i].name == imageId)
            {
                return images[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Coroutine that checks every half second until a current node exists, then fills the window
    /// and the right-object data for the active mode. feedback.PrepareFeedback runs at the end in
    /// either mode.
    /// </summary>
    public override IEnumerator DoShowQuestion(int shuffle)
    {
        while (currentNode == null)
        {
            yield return new WaitForSeconds(.5f);
        }
        string types = "";
        
        if (windowQuiz && gotNodes && currentNode != null)
        {

            //Quiz intro
            if (allNodes.HasAttribute("cim") && windowQuiz)
            {
                WindowQuizImageKerekparBiztonsag windowKerekparbiztonsag = windowQuiz.GetComponent<WindowQuizImageKerekparBiztonsag>();
                if (currentNode.HasAttribute(imageIdAttributeName))
                {
                    imageId = currentNode.attributes[imageIdAttributeName];
                }
                if (windowKerekparbiztonsag)
                {
                    windowKerekparbiztonsag.SetTitle(allNodes.attributes["cim"]);
                    windowKerekparbiztonsag.SetImage(GetImage(imageId));
                }
            }

            if (gameType == LogicQuizClickKerekparbiztonsagGameType.ClickQuiz)
            {
                windowQuiz.SetQuestion((verticalSpace ? "\n" : "") + GetQuestion(allNodes, currentNode) + (verticalSpace ? "\n" : ""));
                rightClickObjects = new LogicQuizClickObjectData[0];
                if (currentNode.HasAttribute(clickAttributeName))
                {
                    // clickPrefix is prepended to each id after the split.
                    types = currentNode.attributes[clickAttributeName];
                    Debug.Log(types);
                    // The attribute is split on the first character of the delimiter; with
                    // clickPrefix k and attribute 1,3 split on a comma, the objects whose click is
                    // named k1 or k3 become right objects.
                    string[] rightChildren = types.Split(clickAttributeNameDelimiter[0]);
                    for (int i = 0; i < clickObjects.Length; i++)
                    {
                        if (clickObjects[i] != null && clickObjects[i].click && IsStringInArray(clickObjects[i].click.name, rightChildren, clickPrefix))
                        {
                            rightClickObjects = rightClickObjects.Concat(new LogicQuizClickObjectData[] { clickObjects[i] }).ToArray();
                        }
                    }
                }
                // Holds the whole attribute string, not one split id.
                rightInfoObjectId = currentNode.attributes[clickAttributeName];
                DoShowScore();
                if (!windowQuiz.enabled || windowQuiz.GetFadingState() == GUIFadingState.FadingOut)
                {
                    windowQuiz.Show();
                }
            }
            else
            {
                // Info mode rebuilds all three parallel arrays from scratch, one entry per child
                // of allNodes, and leaves currentNode on the last child.
                infoTexts = new string[0];
                infoImages = new Texture2D[0];
                rightClickObjects = new LogicQuizClickObjectData[0];
                for (int i = 0; i < allNodes.children.Length; i++)
                {
                    currentNode = allNodes.children[i];

                    string infoName = null;
                    string infoType = null;

                    if (currentNode.HasAttribute(infoNameAttribute))
                    {
                        infoName = currentNode.attributes[infoNameAttribute];
                    }
                    if (currentNode.HasAttribute(infoTypeAttribute))
                    {
                        infoType = currentNode.attributes[infoTypeAttribute];
                    }
                    // imageId and types are not reset per child, so a child missing either
                    // attribute reuses the previous child's value.
                    if (currentNode.HasAttribute(imageIdAttributeName))
                    {
                        imageId = currentNode.attributes[imageIdAttributeName];
                    }
                    if (currentNode.HasAttribute(clickAttributeName))
                    {
                        types = currentNode.attributes[clickAttributeName];
                    }

                    infoImages = infoImages.Concat(new Texture2D[] { GetImage(imageId) }).ToArray();
                    // Name and type are joined by a blank line; a missing name or type adds
                    // nothing to the text.
                    infoTexts = infoTexts.Concat(new string[] { infoName + "\n\n" + infoType }).ToArray();
                    // A null from GetClickObject is appended as is, so indexes stay aligned with
                    // the texts and images.
                    rightClickObjects = rightClickObjects.Concat(new LogicQuizClickObjectData[] { GetClickObject(types) }).ToArray();
                }
            }
        }

        if (feedback)
        {
            feedback.PrepareFeedback();
        }
        
        
    }

    public override bool IsStringInArray(string s, string[] array)
    {
        return IsStringInArray(s, array, "");
    }

    /// <summary>
    /// True when prefix plus an array entry equals s exactly; the two-argument overload passes an
    /// empty prefix, making it a plain equality test.
    /// </summary>
    public virtual bool IsStringInArray(string s, string[] array, string arrayPrefix)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if ((arrayPrefix + array[i]) == s)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Matches by suffix: an object is returned when its game object name ends with id. For id 12,
    /// the names click_12 and click_112 both match and the first in clickObjects wins; with no
    /// match a message is logged and null returned.
    /// </summary>
    public virtual LogicQuizClickObjectData GetClickObject(string id)
    {
        for (int i = 0; i < clickObjects.Length; i++)
        {
            string name = clickObjects[i].gameObject.name;
            int startIndex = name.Length - id.Length;
            string part = name.Substring(startIndex, id.Length);
            if (id == part)
            {
                return clickObjects[i];
            }
        }
        string message = "Nincs ilyen objekt: " + id;
        Debug.Log(message);
        return null;
     }
}
