/*
 * Serializable record that places one icon, named by iconId, at a layout position with an
 * iconOrder value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;



[System.Serializable]
public class GUIHierarchyLayoutDefaultIconPositionSettings {
  public string                               iconId;
  public GUIHierarchyLayoutDefaultIconPosition position;
  public int                                  iconOrder;
}
