/*
 * Serializable record of one select option: its element, check box button and label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


[System.Serializable]
public class GUIHierarchyWindowSoldarelModelSelectContentSelectOptionData
{
    public GUIHierarchyElement option;
    public GUIHierarchyButton checkBox;
    public GUIHierarchyLabel label;
}
