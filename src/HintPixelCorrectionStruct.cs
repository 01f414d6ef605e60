/*
 * Serializable set of four zero-initialized Vector2 values, a text and background pair for each of
 * 2D and 3D.
 */
using UnityEngine;
using System;

[Serializable]
public class HintPixelCorrectionStruct {
  public Vector2 text2D    = new Vector2(0.0f, 0.0f);
  public Vector2 bgText2D  = new Vector2(0.0f, 0.0f);
  public Vector2 text3D    = new Vector2(0.0f, 0.0f);
  public Vector2 bgText3D  = new Vector2(0.0f, 0.0f);
}
