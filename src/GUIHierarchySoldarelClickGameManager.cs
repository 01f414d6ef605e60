using UnityEngine;

/// <summary>
/// The interface side of the click games: it points at the click game manager that is active,
/// which each manager sets to itself when it becomes active, so the game that the interface
/// belongs to follows the steps of the exercise.
/// </summary>
[System.Serializable]
public class GUIHierarchySoldarelClickGameManager : GUIHierarchyElement
{
	public SoldarelClickGameManager soldarelClickGameManager;
}
