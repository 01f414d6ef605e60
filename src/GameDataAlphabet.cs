using UnityEngine;

/// <summary>
/// The letters of one alphabet game: the letter objects in the order the game uses them, for the
/// language languageId.
/// </summary>
[System.Serializable]
public class GameDataAlphabet
{
	public string name = "";
	public string languageId = "";
	public GameObject[] order = new GameObject[0];
}
