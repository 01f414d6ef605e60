using System;
using UnityEngine;

/// <summary>
/// Holds the alphabet game data of every language and picks the one of the current language
/// (gameDataIndex) when the game takes it, as the project's language is set after Awake without a
/// change event; index 0 is the default, used when no data matches the language.
/// </summary>
[Serializable]
public class GameDataManagerAlphabet : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public GameDataAlphabet[] gameData = new GameDataAlphabet[0];

	public int gameDataIndex = 0;

	public virtual void Awake()
	{
		UpdateGameDataIndex();
	}

	public virtual void OnLanguageChanged(object[] _params)
	{
		UpdateGameDataIndex();
	}

	public virtual void UpdateGameDataIndex()
	{
		gameDataIndex = 0;
		for (int i = 0; i < gameData.Length; i++)
		{
			if (gameData[i] != null && !string.IsNullOrEmpty(gameData[i].languageId) && LanguageData.GetUppercaseLanguageId(gameData[i].languageId) == LanguageData.GetUppercaseLanguageId(kGlobals.languageId))
			{
				gameDataIndex = i;
				break;
			}
		}
	}

	public virtual GameDataAlphabet GetCurrentGameData()
	{
		UpdateGameDataIndex();
		return gameData[gameDataIndex];
	}
}
