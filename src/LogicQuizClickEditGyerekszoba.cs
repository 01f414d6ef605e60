using UnityEngine;

/// <summary>
/// The editor helper settings of LogicQuizClickImageGyerekszoba: the same pairing of mesh and click
/// parents as LogicQuizClickEdit.
/// </summary>
[System.Serializable]
public class LogicQuizClickEditGyerekszoba : LogicQuizClickEdit
{
}
