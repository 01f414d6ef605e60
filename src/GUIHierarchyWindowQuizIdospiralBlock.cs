using UnityEngine;

/// <summary>
/// One titled block of the time spiral quiz window: a header button between two separator lines,
/// and a text label in its wrapper below them.
/// </summary>
[System.Serializable]
public class GUIHierarchyWindowQuizIdospiralBlock
{
	public GUIHierarchyButton headerButton;
	public GUIHierarchyElement textLabelWrapper;
	public GUIHierarchyLabel textLabel;
	public GUIHierarchyImage upperSeparator;
	public GUIHierarchyImage lowerSeparator;
}
