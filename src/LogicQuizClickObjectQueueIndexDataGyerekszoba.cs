using UnityEngine;

/// <summary>
/// One step of a queue question of LogicQuizClickImageGyerekszoba: the indexes of the click objects
/// that are right in that step.
/// </summary>
[System.Serializable]
public class LogicQuizClickObjectQueueIndexDataGyerekszoba : LogicQuizClickObjectQueueIndexData
{
}
