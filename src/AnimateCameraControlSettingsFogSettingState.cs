/*
 * Serializable group of fog values: an on/off flag, a color, a density, and linear start and end
 * distances.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimateCameraControlSettingsFogSettingState
{
    public bool fog;

    public Color fogColor;

    public float fogDensity;

    public float linearFogStart;

    public float linearFogEnd;
}
