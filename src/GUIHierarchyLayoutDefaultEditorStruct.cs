using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using ObtaniaLib.Unity;

[System.Serializable]
public class GUIHierarchyLayoutDefaultEditorStruct {
  public bool pingNewWindow;
}
