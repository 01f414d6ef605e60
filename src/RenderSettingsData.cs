/*
 * Helper for Render Engine Settings
 * 
 */
using System;

using UnityEngine;

using Debug = RenderSharp.Debug;

[Serializable()]
[ExecuteInEditMode()]
public class RenderSettingsData : MonoBehaviour
{

[HideInInspector]
public string additionalProperties;

/// <summary>
/// Becomes true once StoreSettings has captured the scene values; UseSettings does nothing until
/// then, and Awake uses it to choose between capturing and applying.
/// </summary>
public bool initialized = false;
public Color ambientLight;
public float flareFadeSpeed;
public float flareStrength;
public bool fog;
public Color fogColor;
public FogMode fogMode;
public float fogDensity;
public float fogStartDistance;
public float fogEndDistance;
public float haloStrength;
public Material skybox;

/// <summary>
/// Edit mode captures the scene's RenderSettings into this component, and play mode writes that
/// captured copy back, so the stored values replace whatever the scene holds when it runs.
/// </summary>
public virtual void Awake()
{
    if (Application.isPlaying)
    {
        // Play mode without a prior capture leaves RenderSettings untouched.
        if (initialized)
        {
            UseSettings();
            return;
        }

    }
    else
    {
        // Only the first edit-mode Awake captures; later ones keep the stored copy, so
        // StoreSettings must be called directly to refresh it.
        if (initialized == false)
        {
            StoreSettings();
        }

    }

    return;
}

public virtual void UseSettings()
{
    if (initialized)
    {

        RenderSettings.ambientLight = ambientLight;

        RenderSettings.flareFadeSpeed = flareFadeSpeed;

        RenderSettings.flareStrength = flareStrength;

        RenderSettings.fog = fog;
        RenderSettings.fogColor = fogColor;
        RenderSettings.fogMode = fogMode;
        RenderSettings.fogDensity = fogDensity;
        RenderSettings.fogStartDistance = fogStartDistance;
        RenderSettings.fogEndDistance = fogEndDistance;

        RenderSettings.haloStrength = haloStrength;

        RenderSettings.skybox = skybox;

    }
}

public virtual void StoreSettings()
{
    ambientLight = RenderSettings.ambientLight;

    flareFadeSpeed = RenderSettings.flareFadeSpeed;

    flareStrength = RenderSettings.flareStrength;
    fog = RenderSettings.fog;
    fogColor = RenderSettings.fogColor;
    fogMode = RenderSettings.fogMode;
    fogDensity = RenderSettings.fogDensity;
    fogStartDistance = RenderSettings.fogStartDistance;
    fogEndDistance = RenderSettings.fogEndDistance;

    haloStrength = RenderSettings.haloStrength;

    skybox = RenderSettings.skybox;

    // Marks the copy as valid so that UseSettings and the play-mode Awake will apply it.
    initialized = true;
}
}
