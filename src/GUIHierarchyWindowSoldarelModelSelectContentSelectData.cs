/*
 * Serializable holder for a select's options; the array starts empty rather than null.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


[System.Serializable]
public class GUIHierarchyWindowSoldarelModelSelectContentSelectData
{
    public GUIHierarchyWindowSoldarelModelSelectContentSelectOptionData[] options = new GUIHierarchyWindowSoldarelModelSelectContentSelectOptionData[0];
}
