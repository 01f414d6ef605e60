using UnityEngine;

/// <summary>
/// Editor-side settings of LogicUrgevar. The game itself reads nothing from it.
/// </summary>
[System.Serializable]
public class CritterEditorClass
{
}
