/*
 * Base GUI component whose mouse and touch hover checks report false unless a subclass overrides
 * them.
 */
using UnityEngine;
using System;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Base Classes/GUIBase")]
public class kGUIBase: kModifiedInput {
  public virtual bool IsMouseOver() {
    return false;
  }

  public virtual bool IsTouchOver() {
    return false;
  }
}
