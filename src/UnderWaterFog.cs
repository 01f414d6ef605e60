/*
 * Switches global fog, camera field of view and the water material's "_DoReflections" value each
 * frame, depending on whether the current camera is below waterBaseLayer's y position. Awake
 * copies the scene's own fog settings so the above-water branch can put them back.
 */
using UnityEngine;

[System.Serializable]
public class UnderWaterFog : MonoBehaviour {
   
    [HideInInspector]
    public string additionalProperties;
    
    // Natural Fog stuff
    private Color naturalFogColor;
    private float naturalFogDensity;
    private bool naturalFogEnabled;

    public Transform waterBaseLayer;
    
    public bool waterFogEnabled;
    public Color waterFogColor;
    public float waterFogDensity;

    public bool changeFOV;
    public float defaultFOV;
    public float underWaterFOV;

    public bool underWaterReflections;
    public bool defaultWaterReflections;

    private Camera cam;

    // Default
    public virtual void Awake()
    {
        naturalFogColor = RenderSettings.fogColor;
        naturalFogDensity = RenderSettings.fogDensity;
        naturalFogEnabled = RenderSettings.fog;
        
    }
    


    // Default
    public virtual void Update()
    {
        // Fetched every frame so that a camera switch made through the camera manager takes
        // effect.
        cam = k.cameraManager.GetCurrentCamera().GetComponent<Camera>();
        // If it's under water
        if (cam.transform.position.y < waterBaseLayer.position.y)
        {
            // Water
            RenderSettings.fogColor = waterFogColor;
            // Underwater settings are written every frame; the field of view changes only when
            // changeFOV is set.
            RenderSettings.fogDensity = waterFogDensity;
            RenderSettings.fog = waterFogEnabled;

            // Change Field of View
            if (changeFOV) cam.fieldOfView = underWaterFOV;

            // Reflections
            if (underWaterReflections == false) waterBaseLayer.GetComponent<Renderer>().material.SetFloat("_DoReflections", 0);
            else waterBaseLayer.GetComponent<Renderer>().material.SetFloat("_DoReflections", 1);
        }
        else
        {
            // Natural
            RenderSettings.fogColor = naturalFogColor;
            // Above water the fog copied in Awake comes back, and reflections are on only when
            // defaultWaterReflections is set and the performance level is High.
            RenderSettings.fogDensity = naturalFogDensity;
            RenderSettings.fog = naturalFogEnabled;

            // Restore original Field of View
            if (changeFOV) cam.fieldOfView = defaultFOV;

            // Reflections
            if (defaultWaterReflections == true && k.performance.level == PerformanceLevel.High) waterBaseLayer.GetComponent<Renderer>().material.SetFloat("_DoReflections", 1);
            else waterBaseLayer.GetComponent<Renderer>().material.SetFloat("_DoReflections", 0);
        }
    }
}
