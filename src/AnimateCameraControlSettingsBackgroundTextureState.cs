/*
 * Serializable wrapper holding one background texture, so Unity can store it as a nested value.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimateCameraControlSettingsBackgroundTextureState
{
    public Texture2D backgroundTexture;
}
