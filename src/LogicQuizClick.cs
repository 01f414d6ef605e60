/*
 * Runs a click-to-answer quiz step: the learner clicks objects in the 3D scene, and the clicked
 * colliders are checked against the collider names the current quiz XML node lists as correct.
 * DoShowQuestion reads the node, fills rightClickObjects and applies hidden flags. Update then
 * raycasts on each left click, judges it in regular mode or in ordered queue mode, calls the
 * inherited DoRight or DoWrong, and flashes objects in colors that pulse until ResetObjects
 * restores the colors Awake stored. Colliders are switched on for each question and off once it is
 * decided. In the editor, Awake and Update only rebuild clickObjects and their display labels.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class LogicQuizClick : LogicQuiz
{
    public static string version = "1.0.1";
    
    /// <summary>
    /// Copied to useVerticalSpace in Awake; when true, each question text set here gets a leading
    /// and a trailing newline.
    /// </summary>
    public bool verticalSpace = true;
    
    /// <summary>
    /// Seconds to wait after a wrong regular-mode answer before switching to the camera set on the
    /// first right object.
    /// </summary>
    public float cameraSwitchDelay = 1;
    
    /// <summary>
    /// Node attribute holding the right collider names. When the node lacks it, attributes named
    /// this plus 1, 2 and so on define ordered queue steps instead.
    /// </summary>
    public string clickAttributeName = "nolang_click";
    /// <summary>
    /// Only the first character is passed to Split, so that single character is the separator.
    /// </summary>
    public string clickAttributeNameDelimiter = ";";
    /// <summary>
    /// Base name of the node attribute shown as the click title; in queue mode the step number is
    /// appended to it.
    /// </summary>
    public string clickTitleAttributeName = "nev";
    
    /// <summary>
    /// Node attribute listing collider names to hide; it is read only when the node uses the plain
    /// click attribute.
    /// </summary>
    public string hiddenClickAttributeName = "nolang_hidden_click";
    
    /// <summary>
    /// Roughly (0.2, 0.71, 0.2); the pulse in Update blends from the flash color toward each
    /// material's stored color.
    /// </summary>
    public Color rightColor = new Color(50f / 255f, 180f / 255f, 50f / 255f, 1);
    public Color wrongColor = new Color(180f / 255f, 50f / 255f, 50f / 255f, 1);

    /// <summary>
    /// Its array position becomes each entry's index in Awake, and that position is what
    /// flashingIndexes and the queue step lists refer to.
    /// </summary>
    public LogicQuizClickObjectData[] clickObjects = new LogicQuizClickObjectData[0];
    
    /// <summary>
    /// Each entry ties a camera to the colliders it shows; GetAppropriateClickCamera chooses among
    /// them.
    /// </summary>
    public LogicQuizClickCameraData[] cameraData = new LogicQuizClickCameraData[0];

    public LogicQuizClickEdit edit = new LogicQuizClickEdit();
    
    /// <summary>
    /// The text of this attribute on the root node, followed by its text on the current node, forms
    /// the question.
    /// </summary>
    protected string questionAttributeName = "kerdes";

	/// <summary>
	/// Created in play mode in Awake; polled for a left click on each active frame and reset
	/// afterwards.
	/// </summary>
	protected CommonClickHandler commonClickHandler;

	/// <summary>
	/// Rebuilt per question in DoShowQuestion. In queue mode it holds one synthetic entry with no
	/// mesh or collider, carrying only the queue steps.
	/// </summary>
	protected LogicQuizClickObjectData[] rightClickObjects = new LogicQuizClickObjectData[0];

	/// <summary>
	/// Indexes into clickObjects whose materials pulse every frame; the same index can appear
	/// twice; ResetObjects clears the list.
	/// </summary>
	protected int[] flashingIndexes = new int[0];

	protected MeshCollider tempMeshCollider;
	
    #region kakan
    
    /// <summary>
    /// Scratch state for click handling; doRight, doWrong, clickedObjectIndex and
    /// clickedObjectIndexes are cleared at the start of every play-mode Update.
    /// </summary>
    LogicQuizClickObjectData queueClickObject;
    int queueIndex;
    LogicQuizClickObjectData[] clickObjectsByQueue;
    bool doRight;
    bool doWrong;
    int clickedObjectIndex;
    LogicQuizClickObjectData clickedObject;
    int[] clickedObjectIndexes = new int[0];
    
    #endregion kakan
    
    /// <summary>
    /// Also runs in the editor because of ExecuteInEditMode. In play mode it stores renderers and
    /// their colors, prepares the mesh colliders, and starts with colliders off and click meshes
    /// hidden; in the editor it only refreshes labels.
    /// </summary>
    public override void Awake ()
    {
        // Placed before the play-mode check, so it also applies in the editor.
        if (windowQuiz != null)
        {
            windowQuiz.SetUseShowQuestionsButton(false);
        }
        
        useVerticalSpace = verticalSpace;
        
		int i = 0;
		if (Application.isPlaying)
		{
			base.Awake();

			commonClickHandler = new CommonClickHandler(10f, 0.025f);

			for (i = 0; i < clickObjects.Length; i++)
			{
				// The stored index equals the entry's array position.
				clickObjects[i].index = i;

				if (clickObjects[i] != null && clickObjects[i].gameObject)
				{
					// Rebuilt from scratch: every Renderer under the mesh object, including one on
					// the object itself, goes into objects, and a color record built from the same
					// renderer goes into originalObjectColors at the same position, so the two
					// arrays pair up by index.
					clickObjects[i].objects = new GameObject[0];
					clickObjects[i].originalObjectColors = new LogicQuizClickObjectColorData[0];
					foreach (Renderer _renderer in clickObjects[i].gameObject.GetComponentsInChildren<Renderer>())
					{
						clickObjects[i].objects = clickObjects[i].objects.Concat(new GameObject[] { _renderer.gameObject }).ToArray();
						clickObjects[i].originalObjectColors = clickObjects[i].originalObjectColors.Concat(new LogicQuizClickObjectColorData[] { new LogicQuizClickObjectColorData(_renderer) }).ToArray();
					}
				}

				if (clickObjects[i].click != null)
				{
					tempMeshCollider = clickObjects[i].click.gameObject.GetComponent<MeshCollider>();
					if (tempMeshCollider != null)
					{
						if (tempMeshCollider.convex == false)
						{
							// temporary set all other colliders to convex and trigger so that this one can be easily made non-convex and non-trigger programatically
							// this is a workaround setting isTrigger to false
							tempMeshCollider.convex = true;
							tempMeshCollider.isTrigger = false;
							tempMeshCollider.convex = false;
						}
						else
						{
							// A convex collider can have isTrigger cleared directly.
							tempMeshCollider.isTrigger = false;
						}
					}
				}
			}

			// Input stays off until a question is shown; UpdateClickObjectsVisibility or
			// ResetObjects turn the colliders back on.
			SetCollidersEnabled(false);
			HideClickMeshes();
		}
		else
		{
			// In the editor only the display names are refreshed.
			UpdateReferences();
		}
    }

	/// <summary>
	/// The click collider's renderer is disabled only when it sits on a different object than the
	/// visible mesh; if both are the same object, it stays visible.
	/// </summary>
	public virtual void HideClickMeshes ()
	{
		int i = 0;
        for (i = 0; i < clickObjects.Length; i++)
		{
			if (clickObjects[i] != null && clickObjects[i].gameObject && clickObjects[i].click && clickObjects[i].gameObject != clickObjects[i].click.gameObject && clickObjects[i].click.GetComponent<Renderer>())
			{
				clickObjects[i].click.GetComponent<Renderer>().enabled = false;
			}
		}
	}

	/// <summary>
	/// Pairs each descendant of meshParent with the first descendant of clickParent that carries a
	/// Collider and is named clickPrefix plus the mesh name. Example: prefix "Click_" and mesh
	/// "Door" pair with "Click_Door". Meshes without a partner are dropped. The old array is
	/// discarded first, so it ends up empty when either parent is missing.
	/// </summary>
	public virtual void CreateReferences ()
	{
		int i = 0;
		int j = 0;

		clickObjects = new LogicQuizClickObjectData[0];

		GameObject[] _meshes = new GameObject[0];
		GameObject[] _clicks = new GameObject[0];
        
        if (edit.meshParent)
        {
            foreach (Transform _transform in edit.meshParent.GetComponentsInChildren<Transform>()) {
                // GetComponentsInChildren includes the parent itself, so it is skipped here.
                if (edit.meshParent.transform != _transform) {
                    _meshes = _meshes.Concat(new GameObject[] { _transform.gameObject }).ToArray();
                }
            }
        }
        
        if (edit.clickParent)
        {
            foreach (Transform _transform in edit.clickParent.GetComponentsInChildren<Transform>()) {
                if (edit.clickParent.transform != _transform) {
                    _clicks = _clicks.Concat(new GameObject[] { _transform.gameObject }).ToArray();
                }
            }
        }
        
        if (edit.meshParent && edit.clickParent)
        {
            for (i = 0; i < _meshes.Length; i++) {
                for (j = 0; j < _clicks.Length; j++) {
                    if (edit.clickPrefix + _meshes[i].name == _clicks[j].name && _clicks[j].GetComponent<Collider>())
                    {
                        LogicQuizClickObjectData clickObject = new LogicQuizClickObjectData();
                        
                        clickObject.gameObject = _meshes[i];
                        clickObject.click = _clicks[j].GetComponent<Collider>();
                        
                        if (clickObject.click)
                        {
                            clickObject.name = clickObject.click.name;
                        }
                        
                        clickObjects = clickObjects.Concat(new LogicQuizClickObjectData[] { clickObject }).ToArray();
                        break;
                    }
                }
            }
		}
    }

	/// <summary>
	/// Builds display labels: entry 3 with collider "Lamp" becomes "3# Lamp", and a camera "Cam"
	/// showing colliders A and B becomes "Cam - A B".
	/// </summary>
	public virtual void UpdateReferences ()
	{
		int i = 0;
		int j = 0;

		for (i = 0; i < clickObjects.Length; i++)
		{
		    if (clickObjects[i].click)
			{
		        clickObjects[i].name = "" + i + "# " + clickObjects[i].click.name;
		    }
		}
        
		for (i = 0; i < cameraData.Length; i++)
		{
            cameraData[i].name = "" + cameraData[i].camera.name + " -";
            for (j = 0; j < cameraData[i].visibleClicks.Length; j++)
			{
                cameraData[i].name = cameraData[i].name + " " + cameraData[i].visibleClicks[j].name;
            }
        }
	}

	/// <summary>
	/// Entering, exiting and continuing all restore colors, re-enable non-hidden colliders and stop
	/// flashing.
	/// </summary>
	public override void DoEnterLogic (bool needReset)
	{
		base.DoEnterLogic(needReset);

		ResetObjects();
	}

	public override void DoExitLogic (bool needReset)
	{
		base.DoExitLogic(needReset);

		ResetObjects();
	}

	public override void DoContinueLogic ()
	{
		base.DoContinueLogic();
        
		ResetObjects();
	}

	public override void DoGetCurrentQuestion ()
	{
		base.DoGetCurrentQuestion();
	}

	public override void DoStartCurrentQuestion ()
	{
		base.DoStartCurrentQuestion();
	}

	public virtual void ResetCamera ()
	{
		ResetMainCamera();
	}

	/// <summary>
	/// Starts from mainCamera, then takes the first cameraData entry whose listed colliders are all
	/// enabled and that leaves no enabled click collider off its list. Example: with A and B
	/// enabled, an entry listing A and B qualifies; one listing only A fails on B; one listing A, B
	/// and C fails while C is disabled. The result is null only when mainCamera is unset and no
	/// entry qualifies.
	/// </summary>
	public virtual kCameraControl GetAppropriateClickCamera ()
	{
		int i = 0;
		int j = 0;

		kCameraControl _camera = null;

		if (mainCamera)
		{
			_camera = mainCamera;
		}

		for (i = 0; i < cameraData.Length; i++)
		{
            bool cameraEnabled = true;
            for (j = 0; j < cameraData[i].visibleClicks.Length; j++)
			{
                if (cameraData[i].visibleClicks[j].enabled == false) {
                    cameraEnabled = false;
                    break;
                }
            }

            bool manyMoreCamerasEnabled = true;
            for (j = 0; j < clickObjects.Length; j++)
			{
                if (!IsColliderInArray(clickObjects[j].click, cameraData[i].visibleClicks) && clickObjects[j].click.enabled == true) {
                    manyMoreCamerasEnabled = false;
                    break;
                }
            }

            if (cameraEnabled && manyMoreCamerasEnabled) {
                _camera = cameraData[i].camera;
                break;
            }
        }

		return _camera;
	}

	public override void ResetMainCamera ()
	{
		// The switch goes by camera name; a null result leaves the camera unchanged.
		kCameraControl _camera = GetAppropriateClickCamera();

		if (_camera)
		{
			DoSwitchCamera(_camera.name);
		}
	}

	/// <summary>
	/// Hidden entries stay disabled even when enabling, so they cannot be clicked.
	/// </summary>
	public virtual void SetCollidersEnabled (bool _enabled)
	{
		int i = 0;

		for (i = 0; i < clickObjects.Length; i++)
		{
			if (clickObjects[i].click)
			{
				clickObjects[i].click.enabled = _enabled && !clickObjects[i].hidden;
			}
		}
	}

	/// <summary>
	/// In play mode, while the logic is active, it judges at most one click per frame and drives
	/// the flash pulse. In the editor it runs CreateReferences once each time edit.createReferences
	/// is ticked, then clears the flag.
	/// </summary>
	public override void Update ()
	{
		int i = 0;
		int j = 0;
		int n = 0;

		if (Application.isPlaying)
		{
			base.Update();

			// Cleared every frame, so a frame without a click carries no verdict.
			doRight = false;
			doWrong = false;
			clickedObjectIndex = -1;

			clickedObjectIndexes = new int[0];

			if (isActive)
			{
				commonClickHandler.Update();
				if (commonClickHandler.leftButton.click) {

					// Get all objects we clicked on
					kCameraControl _camera = k.cameraManager.GetCurrentCamera();
					RaycastHit[] _hits = null;
					// Get all hit objects (ignore distance, consider visual layers)
					_hits = Physics.RaycastAll(_camera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), Mathf.Infinity, _camera.GetComponent<Camera>().cullingMask);

					// First object there is the closest
					float firstObjectDistance = Mathf.Infinity;
					int firstObjectIndex = -1;

					// Check all hit objects, including the ones we will ignore (ignore distance, consider visual layers)
					for (i = 0; i < _hits.Length; i++)
					{
						if (_hits[i].collider)
						{
							if (_hits[i].distance < firstObjectDistance)
							{
								firstObjectDistance = _hits[i].distance;
								firstObjectIndex = i;
							}

							// Every hit that belongs to clickObjects is collected in the order
							// RaycastAll returned the hits, not sorted by distance.
							clickedObjectIndex = GetClickObjectIndexByCollider(_hits[i].collider);
							if (clickedObjectIndex > -1)
							{
								clickedObjectIndexes = clickedObjectIndexes.Concat(new int[] { clickedObjectIndex }).ToArray();
							}
						}
					}

					// If some objects are found
					if (firstObjectIndex > -1 && rightClickObjects.Length != 0)
					{
						// queue handling?
						if (rightClickObjects.Length == 1 && rightClickObjects[0].queue)
						{
                            // Queue mode judges only the nearest hit. If that collider is not in
                            // clickObjects the click is ignored.
                            clickedObjectIndex = GetClickObjectIndexByCollider(_hits[firstObjectIndex].collider);
                            if (clickedObjectIndex > -1)
                            {
                            clickedObject = clickObjects[clickedObjectIndex];

                            queueClickObject = rightClickObjects[0];

                            queueIndex = 0;

                            // The current step is the first one whose list is not empty. Completed
                            // steps have their lists emptied, so each correct click moves the quiz
                            // one step forward.
                            for (n = 0; n < queueClickObject.queueIndexes.Length; n++)
                            {
                                if (queueClickObject.queueIndexes[n].list.Length != 0)
                                {
                                    queueIndex = n;

                                    // gather all click objects for this queue index
                                    clickObjectsByQueue = new LogicQuizClickObjectData[0];
                                    for (j = 0; j < queueClickObject.queueIndexes[queueIndex].list.Length; j++)
                                    {
                                        // Step lists hold indexes into clickObjects, set in
                                        // DoShowQuestion.
                                        clickObjectsByQueue = clickObjectsByQueue.Concat(new LogicQuizClickObjectData[] { clickObjects[queueClickObject.queueIndexes[queueIndex].list[j]] }).ToArray();
                                    }
                                    
                                    // if clicked object in queue
                                    if (IsClickObjectInArray(clickedObject, clickObjectsByQueue))
                                    {
                                        // queue item right

                                        // if last queue item
                                        if (n == queueClickObject.queueIndexes.Length - 1)
                                        {
                                            // all objects right
                                            for (j = 0; j < clickObjectsByQueue.Length; j++)
                                            {
                                                // The last step is recognized by its position in
                                                // queueIndexes, so it ends the question even though
                                                // the lists of earlier steps are empty by now.
                                                FlashObject(clickObjectsByQueue[j], rightColor, GetClickObjectIndexByCollider(clickObjectsByQueue[j].click));
                                            }
                                                        
                                            // disable colliders (after coroutine, because it uses the colliders)
                                            DoRight();
                                            SetCollidersEnabled(false);
                                        }
                                        else
                                        {
                                            // block this queue
                                            for (j = 0; j < clickObjectsByQueue.Length; j++)
                                            {
                                                FlashObject(clickObjectsByQueue[j], rightColor, GetClickObjectIndexByCollider(clickObjectsByQueue[j].click));
                                                // Only this step's colliders are switched off, so
                                                // its objects cannot be clicked again while the
                                                // other objects stay clickable.
                                                clickObjectsByQueue[j].click.enabled = false;
                                            }
                                                        
                                            // The emptied list marks the step as done, and the
                                            // next click skips it.
                                            queueClickObject.queueIndexes[queueIndex].list = new int[0];
                                        }
                                    }
                                    // queue item wrong
                                    else
                                    {
                                        // all objects wrong
                                        for (j = 0; j < clickObjectsByQueue.Length; j++)
                                        {
                                            // The current step's correct objects flash in the
                                            // right color, and the clicked object then flashes in
                                            // the wrong color.
                                            FlashObject(clickObjectsByQueue[j], rightColor, GetClickObjectIndexByCollider(clickObjectsByQueue[j].click));
                                        }
                                        
                                        FlashObject(clickedObject, wrongColor, clickedObjectIndex);
                                        
                                        // disable colliders (after coroutine, because it uses the colliders)
                                        DoWrong();
                                        SetCollidersEnabled(false);
                                    }
                                    // Each click judges only the current step.
                                    break;
                                }
                            }

                            // add 1 to question indexes to get the proper queue # for questions
                            int[] _queueIndexes = new int[0];
                            // Titles for step 1 through the current step are shown. Example: with
                            // two steps cleared, queueIndex is 2 and the numbers are {1, 2, 3}. If
                            // no step had a non-empty list, queueIndex stays 0 and only title 1 is
                            // shown.
                            for (n = 0; n <= queueIndex; n++) {
                                _queueIndexes = _queueIndexes.Concat(new int[] { n + 1 }).ToArray();
                            }

                            windowQuiz.SetQuestion((useVerticalSpace ? "\n" : "") + GetQuestion(allNodes, currentNode, true, _queueIndexes) + (useVerticalSpace ? "\n" : ""));
                            }
						}
						// regular click hadling
						else
						{
                            doRight = false;
                            doWrong = false;

                            // Any collected hit that belongs to the right objects makes the answer
                            // right, even when it lies behind another collider. Otherwise the
                            // answer is wrong and clickedObject is the last collected hit. A click
                            // that hits only colliders outside clickObjects leaves both flags
                            // false, so nothing happens and input stays open.
                            for (n = 0; n < clickedObjectIndexes.Length; n++) {
                                clickedObjectIndex = clickedObjectIndexes[n];
                                clickedObject = clickObjects[clickedObjectIndex];

                                if (IsClickObjectInArray(clickedObject, rightClickObjects))
                                {
                                    doRight = true;
                                    doWrong = false;
                                    break;
                                }
                                else
                                {
                                    doWrong = true;
                                    doRight = false;
                                }
                            }

                            // it's doRight first, otherwise DoSwitchCamera by name would not find the camera, because it would be deleted on doRight or doWrong
                            if (doRight)
                            {
                                DoRight(rightClickObjects);
                            }

                            if (doWrong)
                            {
                                DoWrong(rightClickObjects, clickedObject);
								// After cameraSwitchDelay seconds the view switches to the camera
								// set on the first right object.
								if (rightClickObjects[0] != null && rightClickObjects[0].camera)
								{
									StartCoroutine(DoSwitchCamera(rightClickObjects[0].camera.name, cameraSwitchDelay));
								}
                            }

							if (doRight || doWrong)
							{
							// Once the answer is decided, the question is set again with the click
							// title appended.
							windowQuiz.SetQuestion((useVerticalSpace ? "\n" : "") + GetQuestion(allNodes, currentNode, true) + (useVerticalSpace ? "\n" : ""), true);

                            // disable colliders (after coroutine, because it uses the colliders)
                                SetCollidersEnabled(false);
							}
						}
					}
				}
				// Runs on every active frame, whether or not a click happened.
				commonClickHandler.Reset();

				for (i = 0; i < flashingIndexes.Length; i++)
				{
					// t runs from 0.1 to 0.9 and back every 1.6 seconds. At Time.time 1.0,
					// PingPong gives 0.6 and t is 0.7, so the color is 70% of the way from the
					// flash color to the stored color. Neither end is ever fully reached.
					float t = Mathf.PingPong(Time.time, 0.8f) + 0.1f;
					for (j = 0; j < clickObjects[flashingIndexes[i]].objects.Length; j++)
					{
						for (n = 0; n < clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials.Length; n++)
						{
							// A renderer whose material count differs from its stored color count
							// is not pulsed and keeps the color FlashObject gave it.
							if (clickObjects[flashingIndexes[i]].originalObjectColors[j].materialColor.Length == clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials.Length)
							{
								clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials[n].color = Color.Lerp(clickObjects[flashingIndexes[i]].flashObjectColor, clickObjects[flashingIndexes[i]].originalObjectColors[j].materialColor[n], t);
							}
						}
					}
				}
			}
		}
		else
		{
			if (edit.createReferences)
			{
				CreateReferences();
				edit.createReferences = false;
			}
		}
	}

	/// <summary>
	/// Entries count as equal when they share the same mesh GameObject, so two entries on one mesh
	/// match each other.
	/// </summary>
	public virtual bool IsClickObjectInArray (LogicQuizClickObjectData clickObject, LogicQuizClickObjectData[] array)
	{
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].gameObject == clickObject.gameObject)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the position of the first entry using this collider, or -1 when no entry uses it.
	/// </summary>
	public virtual int GetClickObjectIndexByCollider (Collider collider)
	{
		int i = 0;

		for (i = 0; i < clickObjects.Length; i++)
		{
			if (clickObjects[i].click == collider)
			{
				return i;
			}
		}
		
		return -1;
	}

	public virtual bool IsStringInArray (string s, string[] array)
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

	public virtual bool IsColliderInArray (Collider collider, Collider[] array)
	{
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] == collider)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Calls the inherited DoRight(), then flashes every right object that has a collider.
	/// </summary>
	public virtual void DoRight (LogicQuizClickObjectData[] rightClickObjects)
	{
		DoRight();

		FlashRight(rightClickObjects);
	}

	public virtual void FlashRight (LogicQuizClickObjectData[] rightClickObjects)
	{
		int i = 0;

		for (i = 0; i < rightClickObjects.Length; i++)
		{
			if (rightClickObjects[i].click)
			{
				FlashObject(rightClickObjects[i], rightColor, GetClickObjectIndexByCollider(rightClickObjects[i].click));
			}
		}
	}

    /// <summary>
    /// All right objects flash as well, so the correct answer shows beside the wrong pick; the
    /// wrong object is flashed last, and only if it has a collider.
    /// </summary>
    public virtual void DoWrong (LogicQuizClickObjectData[] rightClickObjects, LogicQuizClickObjectData wrongClickObject)
	{
		DoWrong();

		FlashRight(rightClickObjects);

		if (wrongClickObject.click)
		{
			FlashObject(wrongClickObject, wrongColor, GetClickObjectIndexByCollider(wrongClickObject.click));
		}
	}

	/// <summary>
	/// These index-based variants flash clickObjects entries chosen by their position.
	/// </summary>
	public virtual void DoRight (int clickObjectRight)
	{
		DoRight();

		FlashObject(clickObjects[clickObjectRight], rightColor, clickObjectRight);
	}

	public virtual void DoWrong (int clickObjectRight, int clickObjectWrong)
	{
		DoWrong();

		FlashObject(clickObjects[clickObjectRight], rightColor, clickObjectRight);
		
		FlashObject(clickObjects[clickObjectWrong], wrongColor, clickObjectWrong);
	}

	/// <summary>
	/// Every stored renderer gets the colors from Awake back, non-hidden colliders are re-enabled,
	/// and the flash list is cleared, which stops the pulse in Update.
	/// </summary>
	public virtual void ResetObjects ()
	{
		int i = 0;
		int j = 0;

		for (i = 0; i < clickObjects.Length; i++)
		{
			if (clickObjects[i] != null && clickObjects[i].gameObject)
			{
				for (j = 0; j < clickObjects[i].objects.Length; j++)
				{
					SetMaterialColor(clickObjects[i].objects[j].GetComponent<Renderer>(), clickObjects[i].originalObjectColors[j]);
				}
			}
		}

		SetCollidersEnabled(true);

		flashingIndexes = new int[0];
	}

	/// <summary>
	/// Copies only as many colors as both sides have: three materials with two stored colors
	/// restore only the first two.
	/// </summary>
	public virtual void SetMaterialColor (Renderer renderer, LogicQuizClickObjectColorData colorData)
	{
		int i = 0;

		for (i = 0; i < renderer.materials.Length && i < colorData.materialColor.Length; i++)
		{
			renderer.materials[i].color = colorData.materialColor[i];
		}
	}

	/// <summary>
	/// Sets the first material of each renderer to the color at once; from the next Update, the
	/// pulse blends every material. A null entry adds nothing to the flash list.
	/// </summary>
	public virtual void FlashObject (LogicQuizClickObjectData clickObject, Color color, int clickObjectIndex)
	{
		int i = 0;

		if (clickObject != null)
		{
			for (i = 0; i < clickObject.objects.Length; i++)
			{
				clickObject.objects[i].GetComponent<Renderer>().material.color = color;
			}
			clickObject.flashObjectColor = color;
			flashingIndexes = flashingIndexes.Concat(new int[] { clickObjectIndex }).ToArray();
		}
	}

	public virtual string GetQuestion (XMLNode allNodes, XMLNode currentNode)
	{
		return GetQuestion(allNodes, currentNode, false);
	}

	public virtual string GetQuestion (XMLNode allNodes, XMLNode currentNode, bool includeClickTitle)
	{
		return GetQuestion(allNodes, currentNode, includeClickTitle, new int[0]);
	}

	/// <summary>
	/// The root node's question text comes first, then the current node's. With includeClickTitle,
	/// two newlines and the title follow. With queue numbers, each title is the attribute
	/// clickTitleAttributeName plus the number, and titles are separated by newlines: {1, 2} where
	/// only number 1 exists gives "\n\n" + title1 + "\n". Titles are added only if at least one was
	/// found.
	/// </summary>
	public virtual string GetQuestion (XMLNode allNodes, XMLNode currentNode, bool includeClickTitle, int[] queueIndexes)
	{
		int i = 0;
		string _return = "";

		if (allNodes.HasAttribute(questionAttributeName)) {
			_return += allNodes.attributes[questionAttributeName];
		}
		
		if (currentNode.HasAttribute(questionAttributeName)) {
			_return += currentNode.attributes[questionAttributeName];
		}

		if (includeClickTitle)
		{
			bool found = false;
			string title = "\n\n";

			if (queueIndexes.Length != 0)
			{
				for (i = 0; i < queueIndexes.Length; i++)
				{
					if (currentNode.HasAttribute(clickTitleAttributeName + queueIndexes[i]))
					{
						found = true;
						title += currentNode.attributes[clickTitleAttributeName + queueIndexes[i]];
					}

					if (i < queueIndexes.Length - 1)
					{
						title += "\n";
					}
				}
			}
			else
			{
				if (currentNode.HasAttribute(clickTitleAttributeName))
				{
					found = true;
					title += currentNode.attributes[clickTitleAttributeName];
				}
			}
			
			if (found)
			{
				_return += title;
			}
		}

		return _return;
	}

	/// <summary>
	/// Sets up each question. It waits for a node, shows the question without its click title,
	/// fills rightClickObjects in plain or queue mode, updates the score and window, and then
	/// applies visibility.
	/// </summary>
	public override IEnumerator DoShowQuestion (int shuffle)
	{
		int i = 0;
		int j = 0;

		// Polls every half second and logs on each wait; the coroutine does not go on while
		// currentNode stays null.
		while (currentNode == null)
		{
			yield return new WaitForSeconds(0.5f);
			Debug.Log("!currentNode");
		}

		if (windowQuiz && gotNodes && currentNode != null)
		{
			windowQuiz.SetQuestion((useVerticalSpace ? "\n" : "") + GetQuestion(allNodes, currentNode) + (useVerticalSpace ? "\n" : ""));

			// Rebuilt per question; its content decides whether Update uses regular mode or queue
			// mode.
			rightClickObjects = new LogicQuizClickObjectData[0];

			if (currentNode.HasAttribute(clickAttributeName)) {
				// With ";" as delimiter, "A;B" gives A and B; these names are matched against
				// collider names, not mesh names.
				string[] names = currentNode.attributes[clickAttributeName].Split(clickAttributeNameDelimiter[0]);

				for (i = 0; i < clickObjects.Length; i++)
				{
					if (clickObjects[i] != null && clickObjects[i].click && IsStringInArray(clickObjects[i].click.name, names)) {
						rightClickObjects = rightClickObjects.Concat(new LogicQuizClickObjectData[] { clickObjects[i] }).ToArray();
					}
					// Hidden flags are cleared for every entry before the hidden attribute is
					// applied.
					clickObjects[i].hidden = false;
				}

				if (currentNode.HasAttribute(hiddenClickAttributeName)) {
					string[] hiddenNames = currentNode.attributes[hiddenClickAttributeName].Split(clickAttributeNameDelimiter[0]);
					for (i = 0; i < clickObjects.Length; i++)
					{
						if (IsStringInArray(clickObjects[i].click.name, hiddenNames))
						{
							clickObjects[i].hidden = true;
						}
					}
				}
			} else {
                // This local has the same name as the field; the field itself is set only in
                // Update.
                LogicQuizClickObjectData queueClickObject = new LogicQuizClickObjectData();
                queueClickObject.queue = true;
                queueClickObject.queueIndexes = new LogicQuizClickObjectQueueIndexData[0];

                for (i = 0; i < clickObjects.Length; i++)
                {
                    clickObjects[i].hidden = false;
                }

                // get all click<index> attributes from node
				for (i = 1; i < 100; i++)
				{
					// Steps are read from suffix 1 upward and stop at the first missing number,
					// with at most 99 steps. Example: suffix 1 "A;B" and suffix 2 "C" with no
					// suffix 3 give two steps, the first listing the indexes of the colliders
					// named A and B.
					if (!currentNode.HasAttribute(clickAttributeName + i)) {
						break;
					}
					string[] names = currentNode.attributes[clickAttributeName + i].Split(clickAttributeNameDelimiter[0]);

                    queueClickObject.queueIndexes = queueClickObject.queueIndexes.Concat(new LogicQuizClickObjectQueueIndexData[] { new LogicQuizClickObjectQueueIndexData() }).ToArray();

                    for (j = 0; j < clickObjects.Length; j++)
					{
						if (clickObjects[j].click && IsStringInArray(clickObjects[j].click.name, names)) {
                            // A step whose names match no collider keeps an empty list, and Update
                            // skips it like a completed step.
                            queueClickObject.queueIndexes[queueClickObject.queueIndexes.Length - 1].list = queueClickObject.queueIndexes[queueClickObject.queueIndexes.Length - 1].list.Concat(new int[] { j }).ToArray();
						}
					}
				}
                
                // The queue flag on this single entry is what Update checks to choose queue mode.
                rightClickObjects = rightClickObjects.Concat(new LogicQuizClickObjectData[] { queueClickObject }).ToArray();
			}

			// update score
			DoShowScore();

			// wind quiz
			if (windowQuiz.enabled == false || windowQuiz.GetFadingState() == GUIFadingState.FadingOut)
			{
				windowQuiz.Show();
			}
		}

		// Runs even when the window or nodes were missing. It re-enables the colliders of
		// non-hidden entries, which opens input for the new question.
		UpdateClickObjectsVisibility();

		if (feedback)
		{
			feedback.PrepareFeedback();
		}
	}

	public virtual void UpdateClickObjectsVisibility ()
	{
		int i = 0;
		int j = 0;

		for (i = 0; i < clickObjects.Length; i++)
		{
			clickObjects[i].click.enabled = !clickObjects[i].hidden;
			for (j = 0; j < clickObjects[i].objects.Length; j++) {
				if (clickObjects[i].objects[j].GetComponent<Renderer>()) {
					clickObjects[i].objects[j].GetComponent<Renderer>().enabled = !clickObjects[i].hidden;
				}
			}
		}
	}

	public virtual void ObjectClick (object[] _params)
	{
		// Only the first parameter is used; a value that is not a GameObject becomes null.
		GameObject objectReference = _params[0] as GameObject;
		
		ObjectClick(objectReference);
	}

	/// <summary>
	/// Only logs the clicked name; answers are judged in Update through the raycast.
	/// </summary>
	public override void ObjectClick (GameObject objectReference)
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
	/// This empty override replaces the base class's item sending with nothing.
	/// </summary>
	protected override void SendQuizItems (bool updateButton)
	{
		
	}

	public override void ResetLogic ()
	{
		base.ResetLogic();

		// Restores colors and colliders after the base reset.
		ResetObjects();
	}

	public override void ResetData ()
	{
		base.ResetData();
	}

	public override void ResetWindows ()
	{
		base.ResetWindows();
	}

	public override void ResetWindowQuiz ()
	{
		base.ResetWindowQuiz();
	}
}
