/*
 * Runs a find-the-letter quiz: a sound is played and the player clicks the cube whose paired sound
 * object matches it. SettingUp builds letterStruct from the current game data's order, pairing
 * each name with a direct-child cube and a direct-child sound object under the parents picked by
 * gameDataManager.gameDataIndex. Entering the logic shows the quiz window and hides letters past
 * the chosen range. Update then raycasts from the current camera and hands any hit to UpdateClick,
 * which colours the cube and, on a correct answer, hides it and advances the question. isClickable
 * blocks new clicks while feedback runs, and originalColor, read from the first cube, is what
 * every cube is restored to.
 */
using System.Collections;
using System.Linq;
using LitJson;
using NVorbis;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Security.Cryptography;
using System.Collections.Generic;
using System;
using Debug = UnityEngine.Debug;

[ExecuteInEditMode]
[System.Serializable]
public class LogicBetuKeresoAlphabet : Logic
{
	#region Variables

	[HideInInspector]
	public BetuKeresoEditorClass editor = new BetuKeresoEditorClass();

	[HideInInspector]
	public GameDataManagerAlphabet gameDataManager;

	[HideInInspector]
	public GameDataAlphabet gameData;

	[HideInInspector]
	public WindowQuizBetuKereso windowQuizBetuKereso;

	[HideInInspector]
	public Camera menuGameCamera;

	[HideInInspector]
	public Camera betukFeladatGameCamera;

	/// <summary>
	/// One entry per gameData.order element, in the same order, holding the cube and the sound
	/// object found by that name.
	/// </summary>
	[HideInInspector]
	public LetterStruct[] letterStruct;

	/// <summary>
	/// Indexed by gameDataManager.gameDataIndex; ActivateBetuKeresoCubes keeps only the matching
	/// parent active.
	/// </summary>
	[HideInInspector]
	public GameObject[] cubeObjectsParent;

	[HideInInspector]
	public GameObject[] soundObjectsParent;

	/// <summary>
	/// Index into windowQuizBetuKereso.randomCharacterSounds of the sound the player must find.
	/// </summary>
	[HideInInspector]
	public int questionIndex;

	public float selectionSpeed = 5;

	/// <summary>
	/// Shared by every lerp loop in UpdateClick and reset to 0 once it is above 1.
	/// </summary>
	[HideInInspector]
	public float colorLerpProgress;

	public Color highlightColor = new Color(0.196078431372549F, 0.7058823529411765F, 0.196078431372549F, 1);

	public Color selectionColor = new Color(0.7058823529411765F, 0.196078431372549F, 0.196078431372549F, 1);

	/// <summary>
	/// Rebuilt on every Update, so it holds at most the single hit from that frame.
	/// </summary>
	RaycastHit[] hits = new RaycastHit[0];

	/// <summary>
	/// Cleared by a click and set again only after the wrong-answer feedback finishes or the next
	/// question starts.
	/// </summary>
	bool isClickable = true;

	/// <summary>
	/// Raised by BetuKeresoStartGame; Update writes the first scores once characterSounds has been
	/// filled by the audio-loading coroutine, then lowers it.
	/// </summary>
	bool setScores = false;

	protected CommonClickHandler commonClickHandler;

	kCameraControl activeCamera;

	Color originalColor;

	#endregion

	#region Setup

	/// <summary>
	/// Builds the letters only when editor.update is set.
	/// </summary>
	public virtual void AwakeEditor()
	{
		if (editor.update)
		{
			SettingUp();
		}
	}

	/// <summary>
	/// For example, with gameDataIndex 2 only cubeObjectsParent[2] is activated and the others are
	/// deactivated; null entries are skipped.
	/// </summary>
	public virtual void ActivateBetuKeresoCubes()
	{
		for (int i = 0; i < cubeObjectsParent.Length; i++)
		{
			if (cubeObjectsParent[i] != null)
			{
				if (i != gameDataManager.gameDataIndex)
				{
					cubeObjectsParent[i].SetActive(false);
				}
				else
				{
					cubeObjectsParent[i].SetActive(true);
				}
			}
		}
	}

	public virtual void SettingUp()
	{
		int i = 0;
		int j = 0;

		gameData = gameDataManager.GetCurrentGameData();

		// Unity object truthiness: if the sound parent for this index is missing, letterStruct is
		// left as it was.
		if (soundObjectsParent[gameDataManager.gameDataIndex])
		{
			ActivateBetuKeresoCubes();

			// GetComponentsInChildren<Transform> puts the parent itself first and also returns
			// deeper descendants, which is why the loops skip the first element and check the
			// parent.
			Component[] objectChildren = cubeObjectsParent[gameDataManager.gameDataIndex].GetComponentsInChildren<Transform>();
			Component[] soundChildren = soundObjectsParent[gameDataManager.gameDataIndex].GetComponentsInChildren<Transform>();

			letterStruct = new LetterStruct[gameData.order.Length];

			for (i = 0; i < letterStruct.Length; i++)
			{
				Transform t_ = null;

				// Precondition: every order name must exist as a direct-child cube, because the
				// sound search below reads letterStruct[i].name.
				for (j = 1; j < objectChildren.Length; j++)
				{
					t_ = objectChildren[j].transform;

					if (t_.parent == cubeObjectsParent[gameDataManager.gameDataIndex].transform && gameData.order[i].name == t_.name)
					{
						letterStruct[i] = new LetterStruct();
						letterStruct[i].cube = t_.gameObject;
						letterStruct[i].name = t_.name;
						break;
					}
				}

				// Same search as for cubes, written as j + 1 to skip the parent at position 0.
				for (j = 0; j < soundChildren.Length - 1; j++)
				{
					t_ = soundChildren[j + 1].transform;

					if (t_.parent == soundObjectsParent[gameDataManager.gameDataIndex].transform && letterStruct[i].name == t_.name)
					{
						letterStruct[i].sound = t_.gameObject;
						break;
					}
				}
			}
		}
	}

	#endregion

	#region Logic

	/// <summary>
	/// gameDataIndex 0 only switches to the menu camera and waits; any other index starts at once
	/// with every letter, as selectedIndex is order.Length - 1. Reading originalColor requires at
	/// least one letter.
	/// </summary>
	public override void DoEnterLogic(bool needReset)
	{
		// The letters were set up in Awake, before the project's language was set.
		if (gameData != gameDataManager.GetCurrentGameData())
		{
			SettingUp();
		}
		windowQuizBetuKereso.AwakeEditor();
		windowQuizBetuKereso.Hide();
		originalColor = letterStruct[0].cube.GetComponent<Renderer>().material.color;
		
		if (gameDataManager.gameDataIndex == 0)
		{
			StartCoroutine(DoSwitchCamera(menuGameCamera.gameObject.name, 0));
			base.DoEnterLogic(true);
		}
		else
		{
			base.DoEnterLogic(true);
			ActivateBetuKeresoCubes();
			BetuKeresoStartGame(gameData.order.Length - 1);
		}
	}

	/// <summary>
	/// selectedIndex is the last letter kept. With 5 letters and selectedIndex 2, letters 3 and 4
	/// have their cube and sound hidden, and 0 to 2 stay in play.
	/// </summary>
	public virtual void BetuKeresoStartGame(int selectedIndex)
	{
		questionIndex = 0;
		isClickable = true;
		setScores = true;
		// Sampled before ActivateAllCubes, because that call writes originalColor onto every cube.
		originalColor = letterStruct[0].cube.GetComponent<Renderer>().material.color;

		ActivateAllCubes();			
		StartCoroutine(DoSwitchCamera(betukFeladatGameCamera.gameObject.name, 0));
		
		for (int i = letterStruct.Length - 1; i > selectedIndex; i--)
		{
			letterStruct[i].cube.SetActive(false);
			letterStruct[i].sound.SetActive(false);
		}

		windowQuizBetuKereso.SetButtonState(QuizButtonState.Waiting);
		StartCoroutine(windowQuizBetuKereso.LoadCurrentAudios(selectedIndex));
		windowQuizBetuKereso.Show();
	}

	/// <summary>
	/// After a half-second pause it advances while questionIndex is below the last sound index.
	/// With 3 sounds, 0 goes to 1 and 1 goes to 2, and at 2 the button switches to Evaluate with
	/// clicks left blocked.
	/// </summary>
	public virtual IEnumerator BetuKeresoStartNextCharacterGame()
	{
		yield return new WaitForSeconds(0.5f);

		if (questionIndex < windowQuizBetuKereso.characterSounds.Length - 1)
		{
			questionIndex++;
			ResetCubeColor();
			isClickable = true;
			// Passes the 1-based question number, 0, the number already answered and the total.
			windowQuizBetuKereso.SetScores(questionIndex + 1, 0, questionIndex, windowQuizBetuKereso.characterSounds.Length);
			StartCoroutine(windowQuizBetuKereso.PlayAudio(windowQuizBetuKereso.randomCharacterSounds[questionIndex]));
		}
		else
		{
			windowQuizBetuKereso.SetButtonState(QuizButtonState.Evaluate);
			windowQuizBetuKereso.UpdateTexts();
		}
	}

	public virtual void ActivateAllCubes()
	{
		for (int i = 0; i < letterStruct.Length; i++)
		{
			letterStruct[i].cube.SetActive(true);
			letterStruct[i].sound.SetActive(true);
			letterStruct[i].cube.GetComponent<Renderer>().material.color = originalColor;
		}
		ResetCubeColor();
	}
	
	public virtual void ResetCubeColor()
	{
		for (int i = 0; i < letterStruct.Length; i++)
		{
			letterStruct[i].cube.GetComponent<Renderer>().material.color = originalColor;
		}
	}
	
	/// <summary>
	/// Re-shows and recolours every cube so the next entry starts from a full set, then hides the
	/// parent for non-zero indices.
	/// </summary>
	public override void DoExitLogic(bool needReset)
	{
		windowQuizBetuKereso.Hide();

		ActivateAllCubes();
		
		if (gameDataManager.gameDataIndex != 0)
		{
			cubeObjectsParent[gameDataManager.gameDataIndex].SetActive(false);
		}
		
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
	#endregion

	#region Update

	public override void Awake()
	{
		base.Awake();
		commonClickHandler = new CommonClickHandler(10f, 0.025f);
		AwakeEditor();
	}

	public override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// The raycast uses the camera's culling mask as its layer mask. StartCoroutine runs
	/// UpdateClick up to its first yield straight away, so it reads the click state before
	/// commonClickHandler.Reset below.
	/// </summary>
	public override void Update()
	{
		RaycastHit hit = new RaycastHit();

		base.Update();
		if (isActive)
		{
			commonClickHandler.Update();

			kCameraControl activeCamera = k.cameraManager.GetCurrentCamera();

			hits = new RaycastHit[0];
			if (Physics.Raycast(activeCamera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out hit, float.PositiveInfinity, activeCamera.GetComponent<Camera>().cullingMask))
			{
				hits = hits.Concat(new RaycastHit[] {hit}).ToArray();
				StartCoroutine(UpdateClick());
			}
			
			commonClickHandler.Reset();
		}

		if (setScores)
		{
			if (windowQuizBetuKereso.characterSounds.Length != 0)
			{
				windowQuizBetuKereso.SetScores(questionIndex + 1, 0, questionIndex, windowQuizBetuKereso.characterSounds.Length);
				setScores = false;
			}
		}
	}

	/// <summary>
	/// Finds the letter whose cube was hit. If its sound is the current target, the cube is tinted
	/// highlightColor, then both cube and sound are hidden after a second and the next question is
	/// started. Otherwise the cube flashes selectionColor for a second, returns to originalColor,
	/// and clicks are allowed again.
	/// </summary>
	public virtual IEnumerator UpdateClick()
	{
		int i = 0;

		while (i < hits.Length)
		{
			RaycastHit hit = hits[i];
			int sameSoundCubeIndex = -1;
			int letterIndex = -1;
			if (colorLerpProgress > 1)
			{
				colorLerpProgress = 0;
			}
			int index = 0;
			for (index = 0; index < letterStruct.Length; index++)
			{
				if (hit.collider.gameObject == letterStruct[index].cube && windowQuizBetuKereso.randomCharacterSounds.Length != 0)
				{
					if (letterStruct[index].sound == windowQuizBetuKereso.randomCharacterSounds[questionIndex])
					{
						sameSoundCubeIndex = index;
					}
					else
					{
						letterIndex = index;
					}
					break;
				}
			}

			if (commonClickHandler.leftButton.click && isClickable)
			{
				isClickable = false;

				if (sameSoundCubeIndex != -1)
				{
					Renderer cRenderer = letterStruct[sameSoundCubeIndex].cube.GetComponent<Renderer>();

					if (cRenderer.material.color != this.highlightColor)
					{
						// The loop has no yield, so the tint is finished within this frame; the
						// visible pause comes from the WaitForSeconds.
						while (colorLerpProgress < 1)
						{
							colorLerpProgress += Time.deltaTime * this.selectionSpeed;
							cRenderer.material.color = Color.Lerp(cRenderer.material.color, this.highlightColor, colorLerpProgress);
						}
						yield return new WaitForSeconds(1f);
						letterStruct[sameSoundCubeIndex].cube.SetActive(false);
						letterStruct[sameSoundCubeIndex].sound.SetActive(false);

						StartCoroutine(BetuKeresoStartNextCharacterGame());
					}
				}
				else
				{
					if (letterIndex != -1)
					{
						Renderer selectedCube = letterStruct[letterIndex].cube.GetComponent<Renderer>();

						if (selectedCube.material.color != this.selectionColor)
						{
							while (colorLerpProgress < 1)
							{
								colorLerpProgress += Time.deltaTime * selectionSpeed;
								selectedCube.material.color = Color.Lerp(selectedCube.material.color, selectionColor, colorLerpProgress);	
							}
							yield return new WaitForSeconds(1f);
							// Reset so the second lerp, back to the original colour, runs its
							// loop.
							colorLerpProgress = 0;
							while (colorLerpProgress < 1)
							{
								colorLerpProgress += Time.deltaTime * selectionSpeed;
								selectedCube.material.color = Color.Lerp(selectedCube.material.color, originalColor, colorLerpProgress);
							}
							
						}
						isClickable = true;
					}
					else
					{
						isClickable = true;
					}
				}
			}

			i++;
		}
	}

	#endregion
	
	#region Reset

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

	/// <summary>
	/// originalColor is captured before DoExitLogic recolours everything. The letters are then
	/// rebuilt from the game data for the new language, and the questions are reloaded.
	/// </summary>
	public override void OnLanguageChanged()
	{
		originalColor = letterStruct[0].cube.GetComponent<Renderer>().material.color;
		
		DoExitLogic(true);
		SettingUp();
		ActivateAllCubes();
		windowQuizBetuKereso.AwakeEditor();
		DoGetQuestions();
	}

	#endregion
}
