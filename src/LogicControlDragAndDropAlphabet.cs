/*
 * Drives a drag-and-drop spelling task in which letter cubes are placed on their word positions,
 * working with logicDragAndDropAlphabet, which holds the current word's cubes and counters.
 * InitRandomItems shuffles the items and spreads them over the bounds in proportion to each
 * bound's volume. SelectItem raises a cube slightly on its first pick and plays its letter sound.
 * UpdateSelectedItem compares the dragged cube with its original positions, marks a correct
 * placement, and, once the word is complete, plays the word's sound and starts StartNextWordGame.
 * DoGetCurrentQuestion picks a random question node, preferring one not yet given.
 */
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Security.Cryptography;
using System;
using Debug = UnityEngine.Debug;

[System.Serializable]
public class LogicControlDragAndDropAlphabet : LogicDragAndDrop
{
	public LogicDragAndDropAlphabet logicDragAndDropAlphabet; // Reference to the logic
	[HideInInspector]
	public GameDataManagerAlphabet gameDataManager;
	/// <summary>
	/// Indexed by gameDataManager.gameDataIndex; its children are named after the letter cubes
	/// whose sounds they play.
	/// </summary>
	public GameObject[] soundObjectsParent;
	/// <summary>
	/// Word sounds per game-data index: index 0 is searched by the word's name, while other indices
	/// go through the MultiLanguageLoaderAlphabet translation table.
	/// </summary>
	public GameObject[] szavakAllExternal;

	public Color startHighlightColor = Color.black;

	/// <summary>
	/// A tiny height offset per item, i / 10000; item 3 is raised by 0.0003 on its first selection,
	/// after which its entry is set to 0.
	/// </summary>
	private float[] cubeShift;
	
	private Vector3 tempVec3;

	#region MonoBeh

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();
	}

	#endregion

	#region Logic

	public override void DoEnterLogic(bool needReset)
	{
		CreateReferences();
		base.DoEnterLogic(false);
	}

	public override void DoExitLogic(bool needReset)
	{
		base.DoExitLogic(needReset);
	}

	public override void DoContinueLogic()
	{
		base.DoContinueLogic();
	}

	/// <summary>
	/// Left empty so the base class shows no question, even though SelectItem and OnLanguageChanged
	/// still call it.
	/// </summary>
	public override void DoShowQuestion()
	{
	}

	public override void DoWhatNext()
	{
	}

	#endregion

	#region Section Specific Functions
	
	/// <summary>
	/// After selectedItem snaps to original position index, every other item with a different name
	/// drops that same position from its list, so it cannot claim the slot that is already filled.
	/// </summary>
	public virtual void DoWhatNext(int index)
	{
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i] != null)
			{
				int plength = items[i].GetOriginalPositionsLength();
				for (int j = 0; j < plength; j++)
				{
					if (selectedItem.GetOriginalPosition(index) == items[i].GetOriginalPosition(j) && selectedItem.name != items[i].name)
					{
						items[i].RemoveOriginalPosition(j);
					}
				}
			}
		}
	}

	#endregion
	#region System
	
	/// <summary>
	/// Draws random child indices until one is unused, or until counter passes the child count.
	/// With 4 children at most 6 draws are made, and the last one is accepted even if it was given
	/// before. With no children, Random.Range(0, 0) returns 0, currentNode stays null and the
	/// warning is logged.
	/// </summary>
	public override void DoGetCurrentQuestion()
	{
		int randomNodeIndex = 0;
		
		answerRating = QuizRating.Pending;

		if (allNodes != null)
		{
			currentNode = null;

			string objectIdString = "";

			int counter = 0;

			int countUpperLimit = allNodes.children.Length;

			while (true)
			{
				randomNodeIndex = UnityEngine.Random.Range(0, allNodes.children.Length);
				objectIdString = randomNodeIndex + "";

				if (!HasObjectIdGiven(objectIdString) || counter > countUpperLimit)
				{
					break;
				}
				else
				{
					counter++;
				}
			}
			
			SetObjectIdToGiven(objectIdString); 

			if (allNodes.children.Length > randomNodeIndex)
			{
				currentNode = allNodes.children[randomNodeIndex];
			}

			if (currentNode == null)
			{
				Debug.LogWarning("(" + GetType() + ") No question node");
			}
		}
	}

	public override void DoStartDragAndDrop()
	{
		base.DoStartDragAndDrop();
	}

	public override void ResetClicks()
	{
		base.ResetClicks();
	}
	#endregion

	public override void CreateReferences()
	{
		base.CreateReferences();
	}

	public override void ResetCamera()
	{
		base.ResetCamera();
	}

	/// <summary>
	/// Compares with the == operator in a linear scan.
	/// </summary>
	public override bool IsClickInArray(DragAndDropClick click, DragAndDropClick[] array)
	{
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] == click)
			{
				return true;
			}
		}

		return false;
	}

	public virtual bool IsIntInArray(int[] array, int index)
	{
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] == index)
			{
				return true;
			}
		}

		return false;
	}

	#region Section Specific Functions

	public override void InitRandomItems()
	{
		int i = 0;
		
		randomItems = new DragAndDropClick[0];

		int[] indexes = new int[0];

		if (logicDragAndDropAlphabet)
		{
			// When the logic is assigned, the item count follows the number of cubes in the
			// current question.
			settings.itemCount = logicDragAndDropAlphabet.currentQuestionCubes.Length;
		}

		cubeShift = new float[settings.itemCount];
		for (i = 0; i < settings.itemCount; i++)
		{
			// i * 1 is an integer, and dividing by 10000f turns it into the float offset.
			cubeShift[i] = i * 1 / 10000f;
			
		}
		
		for (i = 0; i < items.Length; i++)
		{
			indexes = indexes.Concat(new int[] { i }).ToArray();
		}

		indexes = logicDragAndDropAlphabet.Randomize(indexes);
		
		// Randomize the DragAndDropItems
		for (i = 0; i < indexes.Length; i++)
		{
			randomItems = randomItems.Concat(new DragAndDropClick[] { items[indexes[i]] }).ToArray();
		}

		float[] volume = new float[0];
		float allVolume = 0;

		int[] bCounts = new int[0];

		DragAndDropClick[] tempLocal = new DragAndDropClick[0];

		for (i = 0; i < settings.bounds.Length; i++)
		{
			float vol = settings.bounds[i].transform.localScale.x * settings.bounds[i].transform.localScale.y * settings.bounds[i].transform.localScale.z;
			volume = volume.Concat(new float[] { vol }).ToArray();
			allVolume += vol;
		}

		for (i = 0; i < settings.bounds.Length; i++)
		{
			// Each bound's share is rounded from its volume fraction. With volumes 2 and 6 and 8
			// items, the shares are 2 and 6. A bound whose share rounds to 0 still receives one
			// item, because localNum reaches 1 before the comparison.
			int bCount = Mathf.RoundToInt(((volume[i] / allVolume) * (randomItems.Length * 1.0f)));
			bCounts = bCounts.Concat(new int[] { bCount }).ToArray();
		}

		// Distribute into the bounds
		int index = 0;
		int localNum = 0;
		for (i = 0; i < randomItems.Length; i++)
		{
			if (randomItems[i] != null)
			{
				tempLocal = tempLocal.Concat(new DragAndDropClick[] { randomItems[i] }).ToArray();
				localNum++;
				if (index < bCounts.Length && localNum >= bCounts[index])
				{
					// A bound receives its batch only when its share is reached; items still in
					// tempLocal after the loop are not given to any bound.
					settings.bounds[index].AddItems(tempLocal);
					tempLocal = new DragAndDropClick[0];
					index++;
					localNum = 0;
				}
			}
		}
		
		for (i = 0; i < randomItems.Length; i++)
		{
			if (randomItems[i] != null)
			{
				randomItems[i].SetOcclusion(true);
				randomItems[i].ShowXRayObject();	
			}
		}

		for (i = 0; i < settings.bounds.Length; i++)
		{
			// Rotation is applied before ArrangeItems lays out each bound's items.
			settings.bounds[i].RotateItems();
			settings.bounds[i].ArrangeItems();
		}
		
		// Start the pop up all items at the start
		if (settings.itemsPopupOnStartInterval > 0)
		{
			for (i = 0; i < randomItems.Length; i++)
			{
				if (randomItems[i] != null)
				{
					// Tinted and hidden so that ItemsPopupOnStart can reveal them one after
					// another.
					randomItems[i].SetMeshColor(startHighlightColor);
					randomItems[i].SetMeshVisible(false);
				}
			}

			StartCoroutine(ItemsPopupOnStart(settings.itemsPopupOnStartInterval, startHighlightColor));
		}
	}

	/// <summary>
	/// When checkSelectionTime is set, a re-selection within settings.selectionTimeGap of the
	/// item's last selection time is ignored.
	/// </summary>
	public override void SelectItem(DragAndDropClick item, bool checkSelectionTime)
	{
		int i = 0;
		int j = 0;
		
		if (checkSelectionTime == false || item.GetSelectionTime() < (Time.time - settings.selectionTimeGap))
		{
			if (settings.debug.log)
			{
				Debug.Log("select - " + item.name);
			}

			for (i = 0; i < logicDragAndDropAlphabet.currentQuestionCubes.Length; i++)
			{
				if (logicDragAndDropAlphabet.currentQuestionCubes[i].name.Contains("space"))
				{
					break;
				}
			}

			for (i = 0; i < items.Length; i++)
			{
				if (items[i] != null)
				{
					if (items[i] == item)
					{
						items[i].SetSelection(true);
						tempVec3 = items[i].transform.position;
						// The offset is added to the item and to every child of its parent, then
						// zeroed so it is applied only once.
						tempVec3.y += cubeShift[i];
						items[i].transform.position = tempVec3;
						Transform parentSetter = items[i].transform.parent;
						for (int p = 0; p < parentSetter.childCount; p++)
						{
							tempVec3 = parentSetter.GetChild(p).position;
							tempVec3.y += cubeShift[i];
							parentSetter.GetChild(p).position = tempVec3;
						}
						
						cubeShift[i] = 0;
						selectedItem = items[i];

						// The letter sound is found by name: thisCubePoolObjects[i] while i is
						// within that pool, otherwise currentQuestionCubes[i]. This relies on
						// items being in the same order as those arrays.
						Component[] soundChildren = soundObjectsParent[gameDataManager.gameDataIndex].GetComponentsInChildren<Transform>();

						for (j = 0; j < soundChildren.Length; j++)
						{
							if (i < logicDragAndDropAlphabet.thisCubePoolObjects.Length)
							{
								if (soundChildren[j].name == logicDragAndDropAlphabet.thisCubePoolObjects[i].name)
								{
									PlayAudio(soundChildren[j].transform.gameObject);
									break;
								}
							}
							else
							{
								if (soundChildren[j].name == logicDragAndDropAlphabet.currentQuestionCubes[i].name)
								{
									PlayAudio(soundChildren[j].transform.gameObject);
									break;
								}	
							}
						}
						
					}
					else
					{
						items[i].SetSelection(false);
					}
				}
			}

			if (feedback && feedback.IsActive())
			{
				feedback.EndFeedback();
			}

			// In test mode any selection at once places the cubes on the tray and moves on to the
			// next word.
			if (logicDragAndDropAlphabet.testMode == true)
			{
				logicDragAndDropAlphabet.SetCubesOnTray();
				StartCoroutine(logicDragAndDropAlphabet.StartNextWordGame());
			}

			DoShowQuestion();
		}
	}

	public virtual void PlayAudio(GameObject characterSound)
	{
		characterSound.GetComponent<AudioSource>().Play();
	}

	public override void UpdateHitplane()
	{
		UpdateHitplane(selectedItem);
	}

	/// <summary>
	/// Moves the hit plane under the dragged item's parent in x and z while keeping its own height.
	/// </summary>
	public override void UpdateHitplane(DragAndDropClick referenceItem)
	{
		if (settings.hitPlane && minIndex > -1 && referenceItem && activeCamera && IsMouseOnScreen())
		{
			Vector3 addVector = activeCamera.transform.position - referenceItem.transform.position;

			tempVec3 = settings.hitPlane.transform.position;
			
			tempVec3.x = referenceItem.transform.parent.position.x;
			tempVec3.z = referenceItem.transform.parent.position.z;
			settings.hitPlane.transform.position = tempVec3;
		}
	}

	/// <summary>
	/// For each original position i, the item counts as correct only if its parent and its desired
	/// position are both within itemCorrectDistance of i, and it was Wrong. When itemCheckOnRelease
	/// is set, the mouse button must also be up.
	/// </summary>
	public override void UpdateSelectedItem()
	{
		int i = 0;
		int j = 0;
		int k = 0;
		
		if (selectedItem)
		{
			Component[] soundChildren = null;
			
			int plength = selectedItem.GetOriginalPositionsLength();
			Vector3[] distances = new Vector3[0];
			Vector3[] desiredDistances = new Vector3[0];
			bool[] validDistances = new bool[0];
			bool[] desiredValidDistances = new bool[0];
			bool[] isValidDistanceChecked = new bool[0];

			for (i = 0; i < plength; i++)
			{
				distances =
					distances.Concat(new[]
						{selectedItem.transform.parent.position - selectedItem.GetOriginalPosition(i)}).ToArray();
				desiredDistances = desiredDistances.Concat(new[]
				{
					selectedItem.GetDesiredPosition() - selectedItem.GetOriginalPosition(i)
				}).ToArray();

				validDistances = validDistances.Concat(
					new[] {distances[i].magnitude < settings.itemCorrectDistance}).ToArray();
				desiredValidDistances = desiredValidDistances.Concat(new[]
				{
					desiredDistances[i].magnitude < settings.itemCorrectDistance
				}).ToArray();

				isValidDistanceChecked = isValidDistanceChecked.Concat(new[]
					{!settings.itemCheckOnRelease || !commonClickHandler.leftButton.buttonDown}).ToArray();

				// Correct item
				if (isValidDistanceChecked[i] && validDistances[i] && desiredValidDistances[i] && selectedItem.GetPositionState() == DragAndDropClickPositionState.Wrong)
				{
					selectedItem.HideXRayObject();
					selectedItem.SetPositionState(DragAndDropClickPositionState.Correct);
					selectedItem.SetSelection(false);
					selectedItem.SetOcclusion(false);
					selectedItem.Highlight();
					selectedItem.ResetPosition(i);
					selectedItem.ResetRotation();
					DoWhatNext(i);
					selectedItem = null;

					DoRight();
					
					// The counter is raised only on the non-final path, so it is compared before
					// being raised. With a pool of 5 and 1 space, the fourth correct letter gives
					// 3 + 1 == 4 and completes the word.
					if (logicDragAndDropAlphabet.currentWordGoodCharNumber + logicDragAndDropAlphabet.spaceNumber == logicDragAndDropAlphabet.thisCubePoolObjects.Length - 1)
					{
						if (gameDataManager.gameDataIndex == 0)
						{
							soundChildren = szavakAllExternal[gameDataManager.gameDataIndex].GetComponentsInChildren<Transform>();
							
							for (j = 0; j < soundChildren.Length - 1; j++)
							{
								// The word sound is matched against
								// randomQuestionWords[questionIndex - 1], not against the entry at
								// questionIndex.
								if (soundChildren[j + 1].name == logicDragAndDropAlphabet.randomQuestionWords[logicDragAndDropAlphabet.questionIndex - 1].name)
								{
									PlayAudio(soundChildren[j + 1].transform.gameObject);
									break;
								}
							}
						}
						else
						{
							MultiLanguageLoaderAlphabet mls_ = szavakAllExternal[gameDataManager.gameDataIndex].GetComponent<MultiLanguageLoaderAlphabet>();
							soundChildren = szavakAllExternal[gameDataManager.gameDataIndex].GetComponentsInChildren<Transform>();
							for (j = 0; j < mls_.wordTranslates.Length; j++)
							{
								// Each translation entry is split on ';'. Field 1 is compared with
								// the word name, ignoring case, and field 0 names the sound child
								// to play, so every entry needs both fields.
								string[] splt = mls_.wordTranslates[j].Split(";"[0]);

								if (splt[1].Trim().ToLower() == logicDragAndDropAlphabet.randomQuestionWords[logicDragAndDropAlphabet.questionIndex - 1].name.ToLower())
								{
									for (k = 0; k < soundChildren.Length - 1; k++)
									{
										if (soundChildren[k + 1].name == splt[0].Trim())
										{
											PlayAudio(soundChildren[k + 1].transform.gameObject);
											break;
										}
									}

									break;
								}
							}
						}
						StartCoroutine(logicDragAndDropAlphabet.StartNextWordGame());
						// Returning here stops checking the remaining original positions for this
						// frame.
						return;
					}
					else
					{
						logicDragAndDropAlphabet.currentWordGoodCharNumber++;
						return;
					}
				}
				else if (distances[i].magnitude > settings.itemCorrectDistance && selectedItem.GetPositionState() == DragAndDropClickPositionState.Correct)
				{
					selectedItem.ShowXRayObject();
					selectedItem.SetPositionState(DragAndDropClickPositionState.Wrong);
				}
			}
		}
	}

	#endregion

	#region Reset

	public override void ResetWindows()
	{
		base.ResetWindows();
	}

	public override void ResetWindowQuiz()
	{
		base.ResetWindowQuiz();
	}

	public override void ResetLogic()
	{
		base.ResetLogic();
	}

	public override void ResetData()
	{
		base.ResetData();
	}

	/// <summary>
	/// After exiting, the questions are reloaded, and DoShowQuestion is called only when the logic
	/// is active and the quiz window exists and is enabled.
	/// </summary>
	public override void OnLanguageChanged()
	{
		DoExitLogic(true);
		
		DoGetQuestions();
		if (isActive && windowQuiz && windowQuiz.enabled)
		{
			DoShowQuestion();
		}
	}
	
	#endregion
}
