/*
 * Serializable pair of a row element and the label it holds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


[System.Serializable]
public class GUIHierarchyWindowSoldarelModelSelectContentLabelData
{
    public GUIHierarchyElement row;
    public GUIHierarchyLabel label;
}
