using System;
using UnityEngine;

/// <summary>
/// The texts of a project saved for offline use: what its list entry shows, the ids that open it,
/// the language it was saved in and the date until which the saved copy may be opened.
/// </summary>
[Serializable]
public class TextsStruct
{
	public string title;
	public string description;
	public string lexikonID;
	public string sceneID;
	public string languageID = "";
	public DateTime dateUntilValid;

	public TextsStruct(string _title, string _description, string _lexikonID, string _sceneID, DateTime _dateUntilValid)
	{
		title = _title;
		description = _description;
		lexikonID = _lexikonID;
		sceneID = _sceneID;
		dateUntilValid = _dateUntilValid;
	}

	public TextsStruct(string _title, string _description, string _lexikonID, string _sceneID, string _languageID, DateTime _dateUntilValid)
	{
		title = _title;
		description = _description;
		lexikonID = _lexikonID;
		sceneID = _sceneID;
		languageID = _languageID;
		dateUntilValid = _dateUntilValid;
	}
}
