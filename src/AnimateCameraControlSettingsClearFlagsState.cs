/*
 * Serializable wrapper holding one camera clear-flags value, stored by Unity as a nested field.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimateCameraControlSettingsClearFlagsState
{
    public CameraClearFlags clearFlags;
}
