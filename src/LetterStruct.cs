using UnityEngine;

/// <summary>
/// One letter of the letter-finding game: its name, its cube and the object whose AudioSource says
/// it.
/// </summary>
[System.Serializable]
public class LetterStruct
{
	public string name = "";
	public GameObject cube;
	public GameObject sound;
}
