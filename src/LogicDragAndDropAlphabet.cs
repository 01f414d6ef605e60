using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Word-building game of the alphabet scenes: a word is said, its letter cubes are laid on the
/// tray and the learner drags them into place (LogicControlDragAndDropAlphabet); when the word is
/// complete the next one follows, selectedCubeIndex + 1 words in random order. The words are the
/// children of wordObjectsParent (their names are the words), the letter cubes the children of
/// cubePoolParent named after their letter ("space" for a space), both for the current game data
/// index.
/// </summary>
[ExecuteInEditMode]
[System.Serializable]
public class LogicDragAndDropAlphabet : Logic
{
	public GameDataManagerAlphabet gameDataManager;

	public LogicControlDragAndDropAlphabet logicControlDragAndDropAlphabet;

	public GameObject[] wordObjectsParent = new GameObject[0];

	public GameObject[] cubePoolParent = new GameObject[0];

	public Transform tray;

	public float cubeSpacing = 1.0f;

	public float nextWordDelay = 1.0f;

	public bool testMode = false;

	/// <summary>
	/// The number of words in a game, less one.
	/// </summary>
	public int selectedCubeIndex = 4;

	[HideInInspector]
	public GameObject[] randomQuestionWords = new GameObject[0];

	[HideInInspector]
	public GameObject[] currentQuestionCubes = new GameObject[0];

	[HideInInspector]
	public GameObject[] thisCubePoolObjects = new GameObject[0];

	[HideInInspector]
	public int questionIndex = 0;

	[HideInInspector]
	public int currentWordGoodCharNumber = 0;

	[HideInInspector]
	public int spaceNumber = 0;

	public override void DoEnterLogic(bool needReset)
	{
		base.DoEnterLogic(needReset);
		StartWordGame();
	}

	public virtual int GetGameDataIndex()
	{
		return gameDataManager ? gameDataManager.gameDataIndex : 0;
	}

	/// <summary>
	/// Picks the words of a new game at random and starts the first.
	/// </summary>
	public virtual void StartWordGame()
	{
		int index = GetGameDataIndex();
		GameObject[] words = new GameObject[0];

		if (index < wordObjectsParent.Length && wordObjectsParent[index])
		{
			foreach (Transform word in wordObjectsParent[index].transform)
			{
				words = words.Concat(new GameObject[] { word.gameObject }).ToArray();
			}
		}

		int[] indexes = new int[words.Length];
		for (int i = 0; i < indexes.Length; i++)
		{
			indexes[i] = i;
		}
		indexes = Randomize(indexes);

		randomQuestionWords = new GameObject[0];
		for (int i = 0; i < indexes.Length && i <= selectedCubeIndex; i++)
		{
			randomQuestionWords = randomQuestionWords.Concat(new GameObject[] { words[indexes[i]] }).ToArray();
		}

		questionIndex = 0;
		StartCoroutine(StartNextWordGame());
	}

	/// <summary>
	/// After nextWordDelay seconds sets up the next word and lays its cubes on the tray; after the
	/// last word the game ends.
	/// </summary>
	public virtual IEnumerator StartNextWordGame()
	{
		yield return new WaitForSeconds(nextWordDelay);

		if (questionIndex >= randomQuestionWords.Length)
		{
			if (logicControl)
			{
				DoWhatNext();
			}
			else
			{
				DoExitLogic(false);
			}
			yield break;
		}

		SetupWord(randomQuestionWords[questionIndex]);
		questionIndex++;
		SetCubesOnTray();

		if (logicControlDragAndDropAlphabet)
		{
			logicControlDragAndDropAlphabet.DoEnterLogic(true);
		}
	}

	/// <summary>
	/// One cube from the pool for each character of the word, in order.
	/// </summary>
	public virtual void SetupWord(GameObject word)
	{
		int index = GetGameDataIndex();
		currentQuestionCubes = new GameObject[0];
		spaceNumber = 0;
		currentWordGoodCharNumber = 0;

		foreach (char c in word.name.ToLower())
		{
			string cubeName = c == ' ' ? "space" : c.ToString();
			if (c == ' ')
			{
				spaceNumber++;
			}

			Transform cube = null;
			if (index < cubePoolParent.Length && cubePoolParent[index])
			{
				foreach (Transform poolCube in cubePoolParent[index].transform)
				{
					if (poolCube.name.ToLower() == cubeName && !currentQuestionCubes.Contains(poolCube.gameObject))
					{
						cube = poolCube;
						break;
					}
				}
			}
			if (cube)
			{
				currentQuestionCubes = currentQuestionCubes.Concat(new GameObject[] { cube.gameObject }).ToArray();
			}
		}

		thisCubePoolObjects = currentQuestionCubes.ToArray();
	}

	/// <summary>
	/// Lines the cubes of the word up on the tray, cubeSpacing apart along the tray's right.
	/// </summary>
	public virtual void SetCubesOnTray()
	{
		for (int i = 0; i < thisCubePoolObjects.Length; i++)
		{
			thisCubePoolObjects[i].SetActive(true);
			if (tray)
			{
				thisCubePoolObjects[i].transform.position = tray.position + tray.right * (i * cubeSpacing);
			}
		}
	}
}
