using UnityEngine;

/// <summary>
/// Editor settings of LogicBetuKeresoAlphabet: update rebuilds the letters at Awake.
/// </summary>
[System.Serializable]
public class BetuKeresoEditorClass
{
	public bool update = true;
}
