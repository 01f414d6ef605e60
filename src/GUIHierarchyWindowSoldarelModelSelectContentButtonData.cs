/*
 * Serializable record pairing a row element with its button and that button's data type.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


[System.Serializable]
public class GUIHierarchyWindowSoldarelModelSelectContentButtonData
{
    public GUIHierarchyElement row;
    public GUIHierarchyButton button;
    public WindowSoldarelModelButtonStructDataType type;
}
