/*
 * Serializable holder for a single editor flag, pingNewWindow.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


[System.Serializable]
public class GUIHierarchyLayoutDefaultEditorStruct {
  public bool pingNewWindow;
}
