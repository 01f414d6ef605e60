/*
 * Runs a click-on-3D-object quiz that can also show an information window for the clicked object.
 * Entering may first show a difficulty window; SetDifficulty then stores the level and starts the
 * base quiz logic, and DoGetQuestions keeps only the question nodes for that level. Each frame in
 * play mode, Update raycasts under the mouse and highlights the chosen collider. On a left click
 * it either loads that object's info content (Info type) or grades the answer (Game type). Click
 * objects are built once the XML data has loaded. In the editor, Update instead handles one-shot
 * reference creation and recolouring from colorData.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

/// <summary>
/// Click logika
/// </summary>

[Serializable]
public class LogicQuizClickTortTopoCsatak : LogicQuizClick
{		
	//------------------------------------------------- Script specific
	public bool[] windowInfoClosed = new bool[] { };
	/// <summary>
	/// Item order passed to the info window, applied only when the array is non-empty.
	/// </summary>
	public int[] windowInfoItemOrder = new int[] { };
	/// <summary>
	/// Name of an attribute on allNodes whose text is appended as an extra info item; empty means
	/// no extra item unless SwitchContent(false) assigns one.
	/// </summary>
	public string extraInfoAttribute = "";
	/// <summary>
	/// Attribute on each question node whose value is compared, as a string, with difficulty.
	/// </summary>
	public string difficultyLevelAttribute = "";
	/// <summary>
	/// Index into clickObjects whose content the info window shows; -1 means none.
	/// </summary>
	public int infoId = -1;
	public LogicQuizClickTortTopoCsatakColorData[] colorData = new LogicQuizClickTortTopoCsatakColorData[] { };
	public bool resetObjects = true;
	
	public LogicQuizClickTortTopoCsatakGameType type;
	/// <summary>
	/// Collider alphas used for hover highlighting, which runs only when highlightColliderAlpha is
	/// above zero.
	/// </summary>
	public float defaultColliderAlpha;
	public float highlightColliderAlpha;
	public WindowDifficulty windowDifficulty;
	public WindowInfo windowInfo;
	public XMLDataConverter xmlDataConverter;
	
	public bool setSolutionCameraPosition;
	public bool setSolutionCameraRotationByPosition;
	public Transform center;
	public Transform solutionTarget;
	public kCameraControl solutionCamera;
	/// <summary>
	/// Starts true so the solution camera is not moved until DoShowQuestion clears it for a new
	/// question.
	/// </summary>
	protected bool solutionCameraHasBeenSet = true;
	/// <summary>
	/// Sets the camera's local z to min(minimum, -size*scale). A bounds magnitude of 2 gives
	/// min(-4, -6) = -6; a magnitude of 1 gives min(-4, -3) = -4, so the camera stays at least 4
	/// units back.
	/// </summary>
	protected float solutionCameraDistanceScale = 3f;
	protected float solutionCameraDistanceMinimum = -4f;

	/// <summary>
	/// -1 disables the difficulty filter in DoGetQuestions.
	/// </summary>
	public int difficulty = 0;
	public Material defaultMaterial;
	/// <summary>
	/// Editor-time trigger, consumed by Update, which calls SetAllColor once and clears the flag.
	/// </summary>
	public bool setAllColor = false;
	
	Rect leftRect = new Rect(10, 60, 40, 20);
	Rect rightRect = new Rect(100, 60, 40, 20);

	WindowQuizTortTopoCsatak windowQuizTortTopoCsatak;
	int clickObjectIndex;

	//------------------------------------------------- LOGIC specific
	//===============================
	//
	// Enter
	public override void DoEnterLogic(bool needReset)
	{
		// WINDOW difficulty
		if (windowDifficulty)
		{
			windowDifficulty.logic = this;
			windowDifficulty.Show();
		}
		else
		{
			difficulty = -1;
			DoEnterLogicByDifficulty();
		}
	}

	/// <summary>
	/// Restores each renderer's colour saved by GetClickObjects, re-enables the colliders and stops
	/// all flashing; this does nothing when resetObjects is false.
	/// </summary>
	public override void ResetObjects()
	{
		int i = 0;
		int j = 0;

		if (resetObjects)
		{
			for (i = 0; i < clickObjects.Length; i++)
			{
				if (clickObjects[i] != null)
				{
					if (clickObjects[i].gameObject)
					{
						for (j = 0; j < clickObjects[i].objects.Length; j++)
						{
							// Index j lines up objects and originalObjectColors because both are
							// filled in the same loop in GetClickObjects.
							SetMaterialColor(clickObjects[i].objects[j].GetComponent<Renderer>(), clickObjects[i].originalObjectColors[j]);
						}
					}
				}
			}

			SetCollidersEnabled(true);
			flashingIndexes = new int[] { };
		}
	}

	/// <summary>
	/// Gates clicks in Update. It is set true on enter and continue, and set false after an answer
	/// or on exit.
	/// </summary>
	protected bool clickable;
	
	protected Vector3 originalSolutionCameraPosition;
	protected Quaternion originalSolutionCameraRotation;

	/// <summary>
	/// When the info window must change content while open, it is hidden and Update reopens it
	/// after this timer runs out.
	/// </summary>
	protected float hideAndShowTimer = 0;
	protected bool hideAndShow = false;

	public virtual void DoEnterLogicByDifficulty()
	{
		DoEnterLogicByDifficulty(true);
	}

	public virtual void DoEnterLogicByDifficulty(bool needReset)
	{
		base.DoEnterLogic(needReset);

		clickable = true;
	}

	//===============================
	//
	// Exit
	public override void DoExitLogic(bool needReset)
	{
		isActive = false;

		//Reset logic
		if (needReset)
		{
			//QuizBlank
			if (windowQuiz)
			{
				windowQuiz.SetButtonState(QuizButtonState.None);
			}

			ResetLogic();		
		}

		clickable = false;
		
		if (resetObjects)
		{
            ResetObjects();
		}
	}

	//===============================
	//
	//  Continue
	public override void DoContinueLogic()
	{
		base.DoContinueLogic();

		clickable = true;
	}
		
	/// <summary>
	/// After the base loads allNodes, rebuilds it keeping children whose level attribute equals
	/// difficulty, plus those without that attribute, in their original order. With difficulty 2, a
	/// child marked "2" is kept, one marked "1" is dropped, and an unmarked one is kept. The
	/// attributes are assigned, not copied.
	/// </summary>
	public override void DoGetQuestions()
	{
		int i = 0;

		base.DoGetQuestions();

		if (difficulty > -1)
		{
			XMLNode tempAllNodes = new XMLNode();
			
			tempAllNodes.attributes = allNodes.attributes;
			tempAllNodes.attributeNames = allNodes.attributeNames;
			
			for (i = 0; i < allNodes.children.Length; i++)
			{
				if (allNodes.children[i].HasAttribute(difficultyLevelAttribute))
				{
					if (difficulty.ToString() == allNodes.children[i].attributes[difficultyLevelAttribute])
					{
						tempAllNodes.children = tempAllNodes.children.Concat(new XMLNode[] { allNodes.children[i]}).ToArray();
					}
				}
				else
				{
					tempAllNodes.children = tempAllNodes.children.Concat(new XMLNode[] { allNodes.children[i] }).ToArray();
				}
			}
			
			allNodes = tempAllNodes;
		}
	}

	//===============================
	//
	//  Get current question
	public override void DoGetCurrentQuestion()
	{
		//GET current question
		base.DoGetCurrentQuestion();
	}

	//===============================
	//
	//  Start current question
	public override void DoStartCurrentQuestion()
	{
		//START
		base.DoStartCurrentQuestion();
	}

	/// <summary>
	/// Saves the solution camera's local pose so each repositioning starts from it. In play mode it
	/// creates the click handler, then disables the colliders and hides the click meshes; in the
	/// editor it only updates references.
	/// </summary>
	public override void Awake()
	{
		if (solutionCamera)
		{
			originalSolutionCameraPosition = solutionCamera.transform.localPosition;
			originalSolutionCameraRotation = solutionCamera.transform.localRotation;
		}

		cameraLinkManager = FindObjectOfType<CameraLinkManager>();

		if (Application.isPlaying)
		{
			commonClickHandler = new CommonClickHandler(10f, 0.025f);
			commonClickHandler.SetFreeExclude(new FreeExclude[] { FreeExclude.Text3D });

			SetCollidersEnabled(false);

			HideClickMeshes();
		}
		else
		{
			UpdateReferences();
		}
	}

	/// <summary>
	/// For each question node, appends every collider under clickParent whose name equals the
	/// node's click attribute. So clickObjects follows node order, and a node can add zero or
	/// several entries; any count other than one is logged. Each entry then collects its child
	/// renderers and their original colours for resets and flashing.
	/// </summary>
	public virtual void GetClickObjects()
	{
		int i = 0;
		Component[] tempClick;
		Component[] tempClickTexts;
		string tempName;
		int tempCounter = 0;

		tempClick = edit.clickParent.GetComponentsInChildren<Collider>();

		clickObjects = new LogicQuizClickObjectData[] { };
		
		for (i = 0; i < allNodes.children.Length; i++)
		{
			tempName = allNodes.children[i].attributes[clickAttributeName];
			tempCounter = 0;

			foreach (Collider item in tempClick)
			{
				if (item.name == tempName)
				{
					LogicQuizClickObjectData newClickObject = new LogicQuizClickObjectData();
					
					newClickObject.gameObject = item.gameObject;
					
					newClickObject.click = item;
					
					clickObjects = clickObjects.Concat(new LogicQuizClickObjectData[] { newClickObject }).ToArray();

					tempCounter++;
				}
			}

			if (tempCounter != 1)
			{
				Debug.Log("baj: " + tempName);
			}
		}

		for (i = 0; i < clickObjects.Length; i++)
		{
			// Stores each entry's own position in clickObjects, which GetInfoId and the flashing
			// indexes rely on.
			clickObjects[i].index = i;

			if (clickObjects[i] != null)
			{
				if (clickObjects[i].gameObject)
				{
					clickObjects[i].objects = new GameObject[] { };
					clickObjects[i].originalObjectColors = new LogicQuizClickObjectColorData[] { };
					tempClick = clickObjects[i].gameObject.GetComponentsInChildren<Renderer>();
					
					foreach (Renderer item in tempClick)
					{
						clickObjects[i].objects = clickObjects[i].objects.Concat(new GameObject[] { item.gameObject }).ToArray();
						clickObjects[i].originalObjectColors = clickObjects[i].originalObjectColors.Concat(new LogicQuizClickObjectColorData[] { new LogicQuizClickObjectColorData(item) }).ToArray();
					}
				}
			}
		}
	}

	//===============================
	//
	// Display Question
	public override IEnumerator DoShowQuestion(int shuffle)
	{
		// The base coroutine runs separately and is not awaited. The first right answer's content
		// is loaded without opening the window. After 0.2s the camera flag is cleared, so the next
		// Update frame with a non-flying camera repositions the solution camera.
		StartCoroutine(base.DoShowQuestion(shuffle));
		
		if (rightClickObjects.Length > 0)
		{
			infoId = GetInfoId(rightClickObjects[0].click);
			
			SwitchContent(false);
			
			yield return new WaitForSeconds(0.2f);

			solutionCameraHasBeenSet = false;
			
			yield return new WaitForSeconds(0.8f);
		}
	}

	public virtual void SetSolutionCamera()
	{
		if (rightClickObjects.Length > 0)
		{
			if ((rightClickObjects[0] != null) && (rightClickObjects[0].gameObject != null))
			{
				SetSolutionCamera(rightClickObjects[0].gameObject);
			}
		}
	}

	/// <summary>
	/// Runs only while the flag is cleared, the current camera is not flying and solutionTarget is
	/// set; it then sets the flag, so it acts once per question. There are three modes: pivot on
	/// the object's bounds facing center, pivot on the object's position, or copy only the object's
	/// rotation.
	/// </summary>
	public virtual void SetSolutionCamera(GameObject objectReference)
	{
		int i = 0;
		Renderer rend = null;
		
		if (!solutionCameraHasBeenSet && !k.cameraManager.GetCurrentCamera().IsFlying() && solutionTarget)
		{
			if (setSolutionCameraPosition)
			{
				if (setSolutionCameraRotationByPosition)
				{
					rend = objectReference.GetComponent<Renderer>();

					// A child renderer named "target", including inactive ones, is preferred over
					// the object's own renderer for the pivot and the distance.
					Component[] arr = objectReference.GetComponentsInChildren(typeof(Renderer), true);

					for (i = 0; i < arr.Length; i++)
					{
						if (arr[i].name == "target")
						{
							rend = arr[i] as Renderer;

							break;
						}
					}

					solutionTarget.position = rend.bounds.center;
					// Turns the pivot to look from the object toward center.
					solutionTarget.rotation = Quaternion.LookRotation(center.position - solutionTarget.position);					
				}
				else
				{
					solutionTarget.position = objectReference.transform.position;
				}
			}
			else
			{
				solutionTarget.rotation = objectReference.transform.rotation;
			}
			
			// Resetting to the saved pose first keeps repeated calls from adding up. The distance
			// adjustment below applies only in the bounds-pivot branch, the only one that sets
			// rend.
			solutionCamera.transform.localPosition = originalSolutionCameraPosition;

			if (rend != null)
			{
				tempPos = solutionCamera.transform.localPosition;

				tempPos.z = Mathf.Min(solutionCameraDistanceMinimum, rend.bounds.size.magnitude * solutionCameraDistanceScale * -1);

				solutionCamera.transform.localPosition = tempPos;
			}

			solutionCamera.transform.localRotation = originalSolutionCameraRotation;

			// Tells the camera control that the new pose is its baseline.
			solutionCamera.UpdateCameraOriginals();
			solutionCamera.UpdateTargetOriginals();
			
			solutionCameraHasBeenSet = true;
		}
	}

	//===============================
	//
	// Init
	public override void Start()
	{
		base.Start();
	}
		
	//===============================
	//
	// Draw
	Color tempColor;
	Vector3 tempPos;

	/// <summary>
	/// In play mode it handles hover, clicks, delayed info reopening, the solution camera and
	/// flashing. Outside play mode it handles editor triggers and colorData labels. In play mode it
	/// also builds the click objects once the data exists.
	/// </summary>
	public override void Update()
	{
		int i = 0;
		RaycastHit[] hits = null;
		int chosen = -1;
		float minimalDistanceOfChosen = float.PositiveInfinity;
		kCameraControl ck;
		float tempValue = 0;
		int j = 0;
		int n = 0;

		//Data
		if (!dataLoaded)
		{
			if (kData.language.dataXML != null)
			{
				dataLoaded = true;
			}
		}

		// Once an answer has been rated and no feedback object exists, DoWhatNext is called on
		// each such frame.
		if (feedback == null)
		{
			if (answerRating != QuizRating.Pending)
			{
				DoWhatNext();
			}
		}

		if (Application.isPlaying && commonClickHandler != null)
		{
			if (isActive)
			{
				ck = k.cameraManager.GetCurrentCamera();

				// Collects every hit along the mouse ray, limited to the layers in the current
				// camera's culling mask.
				hits = Physics.RaycastAll(ck.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), float.PositiveInfinity, ck.GetComponent<Camera>().cullingMask);

				// winner collider by minDistance
				for (i = 0; i < hits.Length; i++)
				{
					RaycastHit hit = hits[i];

					if (hit.collider && hit.collider.transform.parent)
					{
						// Hits are ranked by the distance from the collider's parent position to
						// the hit point, not by the ray distance. Colliders with no parent are
						// skipped.
						float distance = Vector3.Distance(hit.collider.transform.parent.position, hit.point);
						// Colliders carrying a kText3D are never chosen.
						bool is3DText = hit.collider.gameObject.GetComponent<kText3D>() != null;

						if (distance < minimalDistanceOfChosen && !is3DText)
						{
							minimalDistanceOfChosen = distance;
							chosen = i;
						}
					}
				}

				// Every click object's collider alpha is rewritten each frame; only the chosen one
				// gets the highlight alpha.
				if (highlightColliderAlpha > 0)
				{
					foreach (LogicQuizClickObjectData clickObject in clickObjects)
					{
						if (chosen > -1 && hits[chosen].collider && hits[chosen].collider && hits[chosen].collider == clickObject.click)
						{
							tempColor = clickObject.click.gameObject.GetComponent<Renderer>().material.color;
							tempColor.a = highlightColliderAlpha;
							clickObject.click.gameObject.GetComponent<Renderer>().material.color = tempColor;
						}
						else
						{
							tempColor = clickObject.click.gameObject.GetComponent<Renderer>().material.color;
							tempColor.a = defaultColliderAlpha;
							clickObject.click.gameObject.GetComponent<Renderer>().material.color = tempColor;
						}
					}
				}
				
				// The handler is updated before reading the click and reset afterwards, so each
				// click is handled in one frame only.
				commonClickHandler.Update();

				if (commonClickHandler.leftButton.click && ck && !ck.IsFlying() && clickable)
				{
					// In Info mode, clicking empty space sets infoId to -1, and SwitchContent then
					// leaves the window unchanged.
					if (type == LogicQuizClickTortTopoCsatakGameType.Info)
					{
						if (chosen > -1)
						{
							infoId = GetInfoId(hits[chosen].collider);
						}
						else
						{
							infoId = -1;
						}
						
						SwitchContent();
					}
					else if (type == LogicQuizClickTortTopoCsatakGameType.Game)
					{
						if (chosen > -1)
						{
							if (rightClickObjects.Length > 0)
							{
								// The hit collider is mapped back to its click object. A wrong
								// answer also switches to the right object's camera after
								// cameraSwitchDelay. The question text is then re-set, and the
								// colliders are disabled so no second answer can be given.
								int index = GetClickObjectIndexByCollider(hits[chosen].collider);

								if (index > -1)
								{
									LogicQuizClickObjectData clicked = clickObjects[index];

									if (IsClickObjectInArray(clicked, rightClickObjects))
									{
										DoRight(rightClickObjects);
									}
									else
									{
										DoWrong(rightClickObjects, clicked);

										if ((rightClickObjects[0] != null) && (rightClickObjects[0].camera))
										{
											StartCoroutine(DoSwitchCamera(rightClickObjects[0].camera.name, cameraSwitchDelay));
										}
									}

									windowQuiz.SetQuestion((verticalSpace ? "\n" : "") + GetQuestion(allNodes, currentNode, true) + (verticalSpace ? "\n" : ""));

									SetCollidersEnabled(false);
								}
							}
						}
					}
				}

				commonClickHandler.Reset();

				//Hide and Show - Katalogus változás eseten ---------
				if (windowInfo && hideAndShow && infoId > -1)
				{
					if (windowInfo && infoId > -1 && hideAndShowTimer <= 0 && !windowInfo.enabled)
					{
						SwitchContent(type == LogicQuizClickTortTopoCsatakGameType.Info);
						hideAndShow = false;
					}

					hideAndShowTimer -= Time.deltaTime;
				}

				// Called every frame, but it does nothing unless DoShowQuestion has cleared the
				// flag.
				SetSolutionCamera();
			}

			// Runs even when inactive. PingPong(Time.time, 0.8) + 0.1 stays between 0.1 and 0.9;
			// at Time.time 1.0 it gives 0.6 + 0.1 = 0.7, so the colour never reaches the pure
			// flash or the pure original colour.
			for (i = 0; i < flashingIndexes.Length; i++)
			{
				tempValue = Mathf.PingPong(Time.time, 0.8f) + 0.1f;
				
				for (j = 0; j < clickObjects[flashingIndexes[i]].objects.Length; j++)
				{
					for (n = 0; n < clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials.Length; n++)
					{
						// Lerps only when the saved colour count matches the renderer's current
						// material count.
						if (clickObjects[flashingIndexes[i]].originalObjectColors[j].materialColor.Length == clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials.Length)
						{
							clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials[n].color = Color.Lerp(clickObjects[flashingIndexes[i]].flashObjectColor, clickObjects[flashingIndexes[i]].originalObjectColors[j].materialColor[n], tempValue);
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

			if (setAllColor)
			{
				SetAllColor();
				setAllColor = false;
			}

			// Rebuilds each entry's inspector label from its material name followed by its
			// renderers' names.
			foreach (LogicQuizClickTortTopoCsatakColorData item in colorData)
			{
				if (item.material)
				{
					item.name = item.material.name;
				}

				foreach (Renderer itemRenderer in item.renderers)
				{
					item.name = item.name + " " + itemRenderer.name;
				}
			}
		}

		if (kData.language.dataXML != null)
		{
			if (kData.language.dataXML.children[xmlChildIndex] != null)
			{
				// Click objects are built lazily from the loaded XML, and this is retried every
				// frame while none exist.
				if (clickObjects.Length == 0 && Application.isPlaying)
				{
					allNodes = kData.language.dataXML.children[xmlChildIndex];
					
					GetClickObjects();
				}
			}
		}
	}

	//===============================
	//
	// Info content
	public virtual void SwitchContent()
	{
		SwitchContent(true);
	}

	/// <summary>
	/// Needs the converter, the window and an infoId of at least 0. If the window is closed, or in
	/// Game mode, it loads the content at infoId into the window and applies the closable flags,
	/// the order and the extra item. If the window is open on different content, it hides it and
	/// schedules a reopen. In both cases the images and the quiz data sheet are refreshed.
	/// </summary>
	public virtual void SwitchContent(bool showInfoWindow)
	{
		int i = 0;
		XMLNode extraInfoNode = null;
		string extraInfoNodeText = "";

		if (xmlDataConverter && windowInfo && infoId > -1)
		{
			if (!windowInfo.enabled || type == LogicQuizClickTortTopoCsatakGameType.Game)
			{
				if (showInfoWindow)
				{
					windowInfo.Show();
				}

				xmlDataConverter.xmlChildIndex = xmlChildIndex;
				xmlDataConverter.contentIndex = infoId;
				xmlDataConverter.create = true;
				xmlDataConverter.Update();

				for (i = 0; i < windowInfoClosed.Length; i++)
				{
					windowInfo.SetItemClosable(0, i, windowInfoClosed[i], windowInfoClosed[i]);
				}

				if (windowInfoItemOrder.Length > 0)
				{
					windowInfo.SetItemOrder(0, windowInfoItemOrder);
				}

				// When called without showing the window and no attribute is set, a fixed
				// attribute name is stored in the field and used from then on.
				if ((extraInfoAttribute == "") && !showInfoWindow)
				{
					extraInfoAttribute = "feladat";
				}

				if (extraInfoAttribute != "")
				{
					extraInfoNode = new XMLNode();
					extraInfoNodeText = "";

					if (allNodes.HasAttribute(extraInfoAttribute))
					{
						extraInfoNodeText += allNodes.attributes[extraInfoAttribute];
					}

					// The extra item is a node with a single "text" attribute; its text is empty
					// when allNodes lacks the attribute.
					extraInfoNode.attributes.Add("text", extraInfoNodeText);

					extraInfoNode.attributeNames = extraInfoNode.attributeNames.Concat(new string[] { "text" }).ToArray();

					windowInfo.AddItem(extraInfoNode, 0);
				}
			}
			else if (xmlDataConverter.contentIndex != infoId && showInfoWindow)
			{
				windowInfo.Hide();

				hideAndShow = true;
				hideAndShowTimer = 0.5f;
			}

			windowInfo.UpdateImages();
			
			if (windowQuizTortTopoCsatak == null && windowQuiz != null)
			{
				windowQuizTortTopoCsatak = windowQuiz.gameObject.GetComponent<WindowQuizTortTopoCsatak>();
			}
			if (windowQuizTortTopoCsatak != null)
			{
				windowQuizTortTopoCsatak.UpdateDataSheet();
			}
		}
	}

	/// <summary>
	/// Matches by collider name, not by reference. If several click objects share that name, a
	/// random one is returned; -1 is returned when there is no match.
	/// </summary>
	public virtual int GetInfoId(Collider c)
	{
		int i = 0;
		int[] arr = new int[] { };

		for (i = 0; i < clickObjects.Length; i++)
		{
			if (clickObjects[i].click.name == c.name)
			{
				arr = arr.Concat(new int[] { i }).ToArray();
			}
		}

		if (arr.Length > 0)
		{
			return arr[UnityEngine.Random.Range(0, arr.Length)];
		}

		return -1;
	}

	/// <summary>
	/// Blocks further clicks and makes the info items non-closable while keeping their closed
	/// state.
	/// </summary>
	public virtual void AtAnswerClick()
	{
		int i = 0;

		if (solutionCamera)
		{
			DoSwitchCamera(solutionCamera.name);
		}

		clickable = false;

		for (i = 0; i < windowInfoClosed.Length; i++)
		{
			windowInfo.SetItemClosable(0, i, windowInfoClosed[i], false);
		}
	}

	/// <summary>
	/// Each of the four DoRight and DoWrong overloads runs the base grading first, then
	/// AtAnswerClick.
	/// </summary>
	public override void DoRight(LogicQuizClickObjectData[] rightClickObjects)
	{
		base.DoRight(rightClickObjects);

		AtAnswerClick();
	}

	public override void DoWrong(LogicQuizClickObjectData[] rightClickObjects, LogicQuizClickObjectData wrongClickObject)
	{
		base.DoWrong(rightClickObjects, wrongClickObject);

		AtAnswerClick();
	}

	public override void DoRight(int clickObjectRight)
	{
		base.DoRight(clickObjectRight);

		AtAnswerClick();
	}

	public override void DoWrong(int clickObjectRight, int clickObjectWrong)
	{
		base.DoWrong(clickObjectRight, clickObjectWrong);

		AtAnswerClick();
	}

	//===============================
	//
	// Set paremeters
	public virtual void SetDifficulty(object[] _params)
	{
		// The first element is converted to an int level, which then starts the logic with the
		// question filter applied.
		difficulty = System.Convert.ToInt32(_params[0]);

		DoEnterLogicByDifficulty();
	}

	public virtual void SetDifficulty(int[] _params)
	{
		difficulty = _params[0];
		
		DoEnterLogicByDifficulty();
	}

	//===============================
	//
	// Reset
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

	//===============================
	//
	// Setters
	public virtual void SetAllColor()
	{
		// Passes every menu item of the scene's EventGUI through SetColor.
		int i = 0;
		int j = 0;
		EventGUI eventGUI = FindObjectOfType<EventGUI>();

		for (i = 0; i < eventGUI.menu.Length; i++)
		{
			for (j = 0; j < eventGUI.menu[i].menuItems.Length; j++)
			{
				SetColor(new object[] { i, j, true, null });
			}
		}
	}

	/// <summary>
	/// Finds colorData by matching the menu item's id against material names. It uses the item's
	/// live active state in play mode, or activeByDefault in the editor. An active item gets that
	/// entry's material, an inactive one gets defaultMaterial.
	/// </summary>
	public virtual void SetColor(object[] _params)
	{
		int menuIndex = System.Convert.ToInt32(_params[0]);
		int menuItemIndex = System.Convert.ToInt32(_params[1]);
		bool highlight = System.Convert.ToBoolean(_params[2]);
		
		EventGUI eventGUI = FindObjectOfType<EventGUI>();
		string chosenName = eventGUI.menu[menuIndex].menuItems[menuItemIndex].id;

		int colorDataIndex = GetColorDataIndex(chosenName);

		if (colorDataIndex > -1)
		{
			bool active = false;

			if (Application.isPlaying)
			{
				active = eventGUI.menu[menuIndex].menuItems[menuItemIndex].active;
			}
			else
			{
				active = eventGUI.menu[menuIndex].menuItems[menuItemIndex].settings.activeByDefault;
			}

			if (active)
			{
				SetRendererColor(colorData[colorDataIndex].renderers, colorData[colorDataIndex].material);
			}
			else
			{
				SetRendererColor(colorData[colorDataIndex].renderers, defaultMaterial);
			}
		}
	}

	/// <summary>
	/// Returns the first entry whose material name matches, or -1.
	/// </summary>
	public virtual int GetColorDataIndex(string chosenName)
	{
		int i = 0;

		for (i = 0; i < colorData.Length; i++)
		{
			if (chosenName == colorData[i].material.name)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// In play mode it copies only the RGB into each renderer's instance material, keeping its
	/// alpha. In the editor it replaces the shared material outright.
	/// </summary>
	public virtual void SetRendererColor(Renderer[] renderers, Material material)
	{
		foreach (Renderer rend in renderers)
		{
			if (Application.isPlaying)
			{
				tempColor = rend.material.color;

				tempColor.r = material.color.r;
				tempColor.g = material.color.g;
				tempColor.b = material.color.b;

				rend.material.color = tempColor;
			}
			else
			{
				rend.sharedMaterial = material;
			}
		}
	}
}
