/*
 * Serializable bundle of settings for one line end; the default colour is opaque black and no
 * symbol is shown.
 */
using System;

using UnityEngine;


[Serializable()]
public class LineEndStruct
{

    /// <summary>
    /// FormerlySerializedAs lets data saved under the old field name "object" still load into
    /// gameObject.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("object")]
    public GameObject gameObject = null;
    public float offset = 0;
    public LineEndSymbol symbol = LineEndSymbol.None;
    public Color color = new Color(0, 0, 0);
    public float lineWidth = 0.02F;
    public Vector3 symbolScale = Vector3.one;
}
