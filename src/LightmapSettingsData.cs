/*
 * Captures the scene's lightmap setup in the editor and reapplies it at play time.
 * LightmapSettingsDataStruct holds one lightmap's two textures. Start runs StoreSettings once in
 * the editor while initialized is false, and at play time calls UseSettings to rebuild
 * LightmapSettings from the stored data. StoreSettings reads from a LegacyLighting object if
 * present, otherwise a ConvertedLightmapHolder, otherwise the live LightmapSettings. In the last
 * two cases it also makes every Renderer store its values through a RendererLightmapHolder.
 */
using System;
using UnityEngine;

[Serializable]
public class LightmapSettingsDataStruct {
    /// <summary>
    /// By the code, lightmapNear holds the directional texture and lightmapFar the color texture;
    /// GetLightmapData maps them back the same way, so a round trip keeps each texture in its slot.
    /// </summary>
    public LightmapSettingsDataStruct(LightmapData lightmapData) {
        this.lightmapNear = lightmapData.lightmapDir;
        this.lightmapFar = lightmapData.lightmapColor;
    }
    public virtual LightmapData GetLightmapData() {
        LightmapData initializer = new LightmapData();
        initializer.lightmapDir = this.lightmapNear;
        initializer.lightmapColor = this.lightmapFar;
        return initializer;
    }
    public Texture2D lightmapNear;
    public Texture2D lightmapFar;
}
[Serializable]
[ExecuteInEditMode]
public class LightmapSettingsData : MonoBehaviour {
    public virtual void Start() {
        if (Application.isPlaying) {
            if (this.initialized) {
                this.UseSettings();
            }
        } else {
            if (!this.initialized) {
                this.StoreSettings();
            }
        }
    }
    public virtual void UseSettings() {
        int index = 0;
        if (this.initialized) {
            // Every stored struct becomes a new LightmapData, and the finished array is assigned
            // as a whole together with mode, probes and color space.
            LightmapData[] newLightmapData = new LightmapData[this.lightmapsData.Length];
            for (index = 0; index < newLightmapData.Length; index++) {
                newLightmapData[index] = this.lightmapsData[index].GetLightmapData();
            }
            LightmapSettings.lightmaps = newLightmapData;
            LightmapSettings.lightmapsMode = this.lightmapsMode;
            LightmapSettings.lightProbes = this.lightProbes;
            LightmapSettings.bakedColorSpace = this.bakedColorSpace;
        }
    }
    public virtual void StoreSettings() {
        int index = 0;
        LegacyLighting legacyLighting = FindObjectOfType<LegacyLighting>();
        ConvertedLightmapHolder convertedLightmapHolder = FindObjectOfType<ConvertedLightmapHolder>();
        LightmapData lightmapData = null;
        // One entry is made per lmColors element, with the direction texture taken from lmDirs at
        // the same index when it exists, else null: 3 colors and 2 dirs give a null direction at
        // index 2.
        if (legacyLighting) {
            if (legacyLighting.lmColors != null) {
                this.lightmapsData = new LightmapSettingsDataStruct [legacyLighting.lmColors.Length];
                this.lightmapData = new LightmapData [legacyLighting.lmColors.Length];
                for (index = 0; index < legacyLighting.lmColors.Length; index++) {
                    lightmapData = new LightmapData();
                    lightmapData.lightmapColor = legacyLighting.lmColors[index];
                    lightmapData.lightmapDir = (index < legacyLighting.lmDirs.Length ? legacyLighting.lmDirs[index] : null);
                    this.lightmapsData[index] = new LightmapSettingsDataStruct(lightmapData);
                }
            }
            this.lightmapsMode = LightmapSettings.lightmapsMode;
            this.lightProbes = LightmapSettings.lightProbes;
            this.bakedColorSpace = LightmapSettings.bakedColorSpace;
        } else {
            if (convertedLightmapHolder) {
                // The entry count comes from the live LightmapSettings.lightmaps, and entries are
                // copied by reference from whichever holder array is in use; the holder's other
                // array is then set to null.
                if (convertedLightmapHolder.UsingConvertedLightmaps()) {
                    this.lightmapsData = new LightmapSettingsDataStruct [LightmapSettings.lightmaps.Length];
                    for (index = 0; index < LightmapSettings.lightmaps.Length; index++) {
                        this.lightmapsData[index] = convertedLightmapHolder.lightmapsData[index];
                    }
                    convertedLightmapHolder.lightmapsDataOld = null;
                } else {
                    this.lightmapsData = new LightmapSettingsDataStruct [LightmapSettings.lightmaps.Length];
                    for (index = 0; index < LightmapSettings.lightmaps.Length; index++) {
                        this.lightmapsData[index] = convertedLightmapHolder.lightmapsDataOld[index];
                    }
                    convertedLightmapHolder.lightmapsData = null;
                }
                // Each renderer in the scene gets a RendererLightmapHolder if it has none, then
                // StoreValues is called on it.
                Renderer[] foundRenderers = FindObjectsOfType<Renderer>();
                foreach (Renderer element in foundRenderers) {
                    if (!element.gameObject.GetComponent<RendererLightmapHolder>()) {
                        element.gameObject.AddComponent<RendererLightmapHolder>();
                    }
                    element.gameObject.GetComponent<RendererLightmapHolder>().StoreValues();
                }
                // In this branch, mode, probes and color space come from the holder rather than
                // from the live LightmapSettings.
                this.lightmapsMode = convertedLightmapHolder.lightmapsMode;
                this.lightProbes = convertedLightmapHolder.lightProbes;
                this.bakedColorSpace = convertedLightmapHolder.bakedColorSpace;
            } else {
                this.lightmapsData = new LightmapSettingsDataStruct [LightmapSettings.lightmaps.Length];
                for (index = 0; index < LightmapSettings.lightmaps.Length; index++) {
                    this.lightmapsData[index] = new LightmapSettingsDataStruct(LightmapSettings.lightmaps[index]);
                }
                // This branch captures bakedColorSpace from the current LightmapSettings.
                this.lightmapsMode = LightmapSettings.lightmapsMode;
                this.lightProbes = LightmapSettings.lightProbes;
                this.bakedColorSpace = LightmapSettings.bakedColorSpace;
                Renderer[] foundRenderers = FindObjectsOfType<Renderer>();
                foreach (Renderer element in foundRenderers) {
                    if (!element.gameObject.GetComponent<RendererLightmapHolder>()) {
                        element.gameObject.AddComponent<RendererLightmapHolder>();
                    }
                    element.gameObject.GetComponent<RendererLightmapHolder>().StoreValues();
                }
            }
        }
        // Set in every branch, so later editor Starts do not capture again.
        this.initialized = true;
    }
    [HideInInspector]
    public string additionalProperties;
    public bool initialized;
    public LightmapSettingsDataStruct[] lightmapsData;
    public LightmapsMode lightmapsMode;
    public LightProbes lightProbes;
    public LightmapData[] lightmapData;
    public ColorSpace bakedColorSpace;
}
