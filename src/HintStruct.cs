/*
 * Serializable record of one hint: its screen position, width limit, owning component, raw text
 * with a language mode, and cached no-wrap and wrapped text alongside the width used for wrapping
 * and an uptime value. The parent component is used to ask the shared text manager whether the
 * hint belongs to 2D or 3D text.
 */
using UnityEngine;
using System;

[Serializable]
public class HintStruct {
  public Vector2        position         = Vector2.zero;
  public float          maxWidth         = 0;
  public Component      parent           = null;
  public string         rawText          = "";
  public TextLanguageMode languageMode;
  public string         textNowrap       = "";
  public string         textWrapped      = "";
  public float          wrappedMaxWidth  = 0;
  public float          uptime           = 0;

  public HintStruct() {
  }

  public void SetRawText(string _rawText) {
    rawText = _rawText;
  }

  public string GetRawText() {
    return rawText;
  }
  
  /// <summary>
  /// Copies every field from the source; parent is a Component reference, so both hints point at
  /// the same object. A null source leaves every field at its default.
  /// </summary>
  public HintStruct(HintStruct _hintStruct) {
    if (_hintStruct != null) {
      maxWidth        = _hintStruct.maxWidth;
      parent          = _hintStruct.parent;
      languageMode    = _hintStruct.languageMode;
      position        = _hintStruct.position;
      rawText         = _hintStruct.rawText;
      textNowrap      = _hintStruct.textNowrap;
      textWrapped     = _hintStruct.textWrapped;
      wrappedMaxWidth = _hintStruct.wrappedMaxWidth;
      uptime          = _hintStruct.uptime;
    }
  }
  
  /// <summary>
  /// languageMode and wrappedMaxWidth are not touched here and keep their values.
  /// </summary>
  public virtual void ResetData() {
    maxWidth   = 0;
    parent     = null;
    position   = Vector2.zero;
    rawText    = "";
    textWrapped    = "";
    textNowrap = "";
    uptime     = 0;
  }

  public virtual bool IsParentText2D() {
    return kService.textManager.IsText2D(parent);
  }

  public virtual bool IsParentText3D() {
    return kService.textManager.IsText3D(parent);
  }

  public virtual bool HasParent() {
    return parent != null;
  }
}
