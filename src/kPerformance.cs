/*
 * Trades rendering quality for speed at three levels, covering water mode, light shadows, camera
 * rendering path, ocean layers, shader LOD and anti-aliasing. Awake records the original shadows,
 * water modes, rendering paths and anti-aliasing so that Medium and High can restore them later;
 * all of this is skipped in VR headset mode. A level is applied when SetLevel is called or when
 * Update sees the public level differ from lastLevel; k.control and k.events are then notified.
 * OnReady first applies processor-based limits from kData.service, then waits and runs a one-time
 * FPS check that can lower High to Medium.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

[AddComponentMenu("Teltatix Assets NG/Service/System/Performance"), System.Serializable]
public class kPerformance : kAsset
{
    public bool affectsCameras = true;
    public bool affectsFZOceans = true;
    public bool affectsLights = true;
    public bool affectsWaters = true;
    public PerformanceLevel level = PerformanceLevel.High;
    /// <summary>
    /// Overwritten in Awake by androidSettings.lowFPS.
    /// </summary>
    public float lowFPS = 20f;
    /// <summary>
    /// Seconds the average is collected after reset before FPSPerformance compares it.
    /// </summary>
    public float waitForAverageFPS = 4f;
    /// <summary>
    /// Delay in seconds between the hardware check in OnReady and the start of FPSPerformance.
    /// </summary>
    public float waitBeforeFPSCheck = 3f;

    public AndroidPerformanceSettings androidSettings = new AndroidPerformanceSettings();

    /// <summary>
    /// Keys are the objects found in Awake; objects created later have no entry and are skipped by
    /// the Medium and High restores.
    /// </summary>
    private Dictionary<Light, PerfomanceLightSettings> originalLightSettings = new Dictionary<Light, PerfomanceLightSettings>();
    private Dictionary<Water, PerfomanceWaterSettings> originalWaterSettings = new Dictionary<Water, PerfomanceWaterSettings>();
    private Dictionary<Camera, PerfomanceCameraSettings> originalCameraSettings = new Dictionary<Camera, PerfomanceCameraSettings>();
    /// <summary>
    /// Parents of "Surface" transforms that have a "BaseLayer" child, filled by GetFZOceans.
    /// </summary>
    private Transform[] FZOceans = new Transform[0];

    /// <summary>
    /// Makes FPSPerformance run its measurement only once.
    /// </summary>
    private bool fpsPerformanceDone = false;
    /// <summary>
    /// Makes SetLevel reapply even an unchanged level; every SetLevel call resets it to false.
    /// </summary>
    private bool forceSetLevel = false;
    private PerformanceLevel lastLevel = PerformanceLevel.High;
    /// <summary>
    /// Captured in Awake before SetLevel can set anti-aliasing to 0, and restored by each level
    /// method.
    /// </summary>
    private int origAA = 0;

    public virtual void Awake()
    {
        if (!kGlobals.vrHeadsetMode)
        {
            origAA = QualitySettings.antiAliasing;

            // Selects quality index 1 and applies expensive changes.
            QualitySettings.SetQualityLevel(1, true);
            lowFPS = androidSettings.lowFPS;
            SetImageEffectsEnabled(false);
            DontSync();
            fpsPerformanceDone = false;
            GetOriginalLightSettings();
            GetOriginalWaterSettings();
            GetOriginalCameraSettings();
            GetFZOceans();

            // Syncing lastLevel keeps Update from reapplying the inspector level on the first
            // frame.
            lastLevel = level;
        }
    }

    public virtual void Start()
    {
        if (!kGlobals.vrHeadsetMode)
        {
            if (!kGlobals.projectStarted)
            {
                Preset();
            }
        }
    }

    public virtual void Update()
    {
        if (!kGlobals.vrHeadsetMode)
        {
            // Lets a change to the public level field take effect on the next frame.
            if ((lastLevel != level) || forceSetLevel)
            {
                SetLevel(level);
            }
        }
    }

    public virtual PerformanceLevel GetLevel()
    {
        return level;
    }

    public virtual void SetLevel(PerformanceLevel _level)
    {
        // When the level is unchanged nothing is reapplied, but the anti-aliasing check below
        // still runs on every call.
        if ((_level != lastLevel) || forceSetLevel)
        {
            level = _level;
            lastLevel = _level;

            switch (_level)
            {
                case PerformanceLevel.Low:
                    Low();
                    break;
                case PerformanceLevel.Medium:
                    Medium();
                    break;
                case PerformanceLevel.High:
                    High();
                    break;
            }
            k.control.SetPerformanceLevel(_level, SenderType.Value);
            k.events.DoPerformanceLevelChanged(_level);
        }
        forceSetLevel = false;

        // On screens at least the configured width and height, anti-aliasing is set to 0 after
        // each call, overriding the origAA value the level methods just restored.
        if (Screen.currentResolution.width >= kConstants.PERFORMANCE_AA_DISABLE_MIN_WIDTH)
        {
            if (Screen.currentResolution.height >= kConstants.PERFORMANCE_AA_DISABLE_MIN_HEIGHT)
            {
                QualitySettings.antiAliasing = 0;
            }
        }
    }

    public virtual IEnumerator FPSPerformance()
    {
        int maxFPS = kGlobals.frameRate;

        if (!fpsPerformanceDone)
        {
            k.fps.ResetAverageFPS();
            yield return new WaitForSeconds(waitForAverageFPS);

            float safeMaxFPSKoef = 0.75f;

            // With a frame cap, the threshold becomes 75% of the cap when that is below lowFPS.
            // For example, cap 20 and lowFPS 30 give a threshold of 15, and an average of 14 drops
            // High to Medium. Low and Medium are never changed here.
            if ((maxFPS > -1) && ((maxFPS * safeMaxFPSKoef) < lowFPS))
            {
                if ((k.fps.GetAverageFPS() < (maxFPS * safeMaxFPSKoef)) && (level == PerformanceLevel.High))
                {
                    SetLevel(PerformanceLevel.Medium);
                }
            }
            else
            {
                if ((k.fps.GetAverageFPS() < lowFPS) && (level == PerformanceLevel.High))
                {
                    SetLevel(PerformanceLevel.Medium);
                }
            }
            // Logs the active quality name only when it contains an underscore.
            if (QualitySettings.names[QualitySettings.GetQualityLevel()].Contains("_"))
            {
                RenderSharp.Debug.Log("Quality settings beállítás: " + QualitySettings.names[QualitySettings.GetQualityLevel()]);
            }
            // Marked done even when no level change was made.
            fpsPerformanceDone = true;
        }
    }

    private void GetOriginalLightSettings()
    {
        Light[] lights = FindObjectsOfType<Light>();
        foreach (Light l in lights)
        {
            PerfomanceLightSettings pls = new PerfomanceLightSettings();

            pls.shadows = l.shadows;

            originalLightSettings.Add(l, pls);
        }
    }

    private void GetOriginalWaterSettings()
    {
        Water[] waters = FindObjectsOfType<Water>();
        foreach (Water w in waters)
        {
            PerfomanceWaterSettings pws = new PerfomanceWaterSettings();

            pws.waterMode = w.m_WaterMode;

            originalWaterSettings.Add(w, pws);
        }
    }

    private void GetOriginalCameraSettings()
    {
        Camera[] cameras = FindObjectsOfType<Camera>();
        foreach (Camera c in cameras)
        {
            PerfomanceCameraSettings pcs = new PerfomanceCameraSettings();

            pcs.renderingPath = c.renderingPath;

            originalCameraSettings.Add(c, pcs);
        }
    }

    private void GetFZOceans()
    {
        Transform[] trs = FindObjectsOfType<Transform>();
        foreach (Transform tr in trs)
        {
            // The stored parent is later searched through the "Surface/BaseLayer" and
            // "Surface/DistortLayer" paths in SetFZOceansDetail.
            if (tr.gameObject.name == "Surface")
            {
                if (tr.Find("BaseLayer") != null)
                {
                    FZOceans = FZOceans.Concat(new Transform[] { tr.parent }).ToArray();
                }
            }
        }
    }

    private void SetImageEffectsEnabled(bool _enabled)
    {
        // Enabling is refused below shader level 20, and SSAOEffect also needs level 30.
        // PostEffectsBase scripts return to their own original enabled state rather than being
        // forced on.
        if (_enabled)
        {
            if (SystemInfo.graphicsShaderLevel < 20)
            {
                _enabled = false;
            }
        }

        Camera[] cameras = FindObjectsOfType<Camera>();
        foreach (Camera c in cameras)
        {
            for (int i = 0; i < kConstants.PERFORMANCE_IMAGE_EFFECTS.Length; i++)
            {
                // Components are looked up by the type names listed in kConstants on every camera
                // in the scene.
                MonoBehaviour script = (MonoBehaviour)c.GetComponent(kConstants.PERFORMANCE_IMAGE_EFFECTS[i]);
               
                if (script)
                {
                    if (_enabled)
                    {
                        if ((kConstants.PERFORMANCE_IMAGE_EFFECTS[i] == "SSAOEffect") && (SystemInfo.graphicsShaderLevel < 30))
                        {
                            script.enabled = false;
                            continue;
                        }
                    }

                    PostEffectsBase peb = script as PostEffectsBase;
                    if (peb == null)
                    {
                        script.enabled = _enabled;
                    }
                    else
                    {
                        script.enabled = _enabled ? peb.GetOrigEnabled() : false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Low disables the reflection script, sets _DoReflections to 0 and hides the distort layer.
    /// Medium and High both switch these back on. Reading Renderer.material gives the renderer its
    /// own material instance.
    /// </summary>
    private void SetFZOceansDetail(PerformanceLevel _level)
    {
        for (int i = 0; i < FZOceans.Length; i++)
        {
            Transform baseLayer = FZOceans[i].Find("Surface/BaseLayer");
            Transform distortLayer = FZOceans[i].Find("Surface/DistortLayer");
            MonoBehaviour reflectionControl = null;

            if (baseLayer)
            {
                reflectionControl = (MonoBehaviour)baseLayer.GetComponent("ReflectionControl");
            }

            switch (_level)
            {
                case PerformanceLevel.Low:
                    if (reflectionControl)
                    {
                        reflectionControl.enabled = false;
                    }
                    if (baseLayer)
                    {
                        if (baseLayer.GetComponent<Renderer>() != null)
                        {
                            if (baseLayer.GetComponent<Renderer>().material != null)
                            {
                                if (baseLayer.GetComponent<Renderer>().material.HasProperty("_DoReflections"))
                                {
                                    baseLayer.GetComponent<Renderer>().material.SetFloat("_DoReflections", 0f);
                                }
                            }
                        }
                    }
                    if (distortLayer)
                    {
                        if (distortLayer.GetComponent<Renderer>() != null)
                        {
                            distortLayer.GetComponent<Renderer>().enabled = false;
                        }
                    }
                    break;
                case PerformanceLevel.Medium:
                    if (reflectionControl)
                    {
                        reflectionControl.enabled = true;
                    }
                    if (baseLayer)
                    {
                        if (baseLayer.GetComponent<Renderer>() != null)
                        {
                            if (baseLayer.GetComponent<Renderer>().material != null)
                            {
                                if (baseLayer.GetComponent<Renderer>().material.HasProperty("_DoReflections"))
                                {
                                    baseLayer.GetComponent<Renderer>().material.SetFloat("_DoReflections", 1f);
                                }
                            }
                        }
                    }
                    if (distortLayer)
                    {
                        if (distortLayer.GetComponent<Renderer>() != null)
                        {
                            distortLayer.GetComponent<Renderer>().enabled = true;
                        }
                    }
                    break;
                case PerformanceLevel.High:
                    if (reflectionControl)
                    {
                        reflectionControl.enabled = true;
                    }
                    if (baseLayer)
                    {
                        if (baseLayer.GetComponent<Renderer>() != null)
                        {
                            if (baseLayer.GetComponent<Renderer>().material != null)
                            {
                                if (baseLayer.GetComponent<Renderer>().material.HasProperty("_DoReflections"))
                                {
                                    baseLayer.GetComponent<Renderer>().material.SetFloat("_DoReflections", 1f);
                                }
                            }
                        }
                    }
                    if (distortLayer)
                    {
                        if (distortLayer.GetComponent<Renderer>() != null)
                        {
                            distortLayer.GetComponent<Renderer>().enabled = true;
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Image effects are turned off, all water is set to SimpleWater and all shadows are removed.
    /// Deferred cameras are moved to Forward; the enum order puts the deferred paths above Forward,
    /// so VertexLit is kept.
    /// </summary>
    private void Low()
    {
        SetImageEffectsEnabled(false);

        if (affectsWaters)
        {
            Water[] waters = FindObjectsOfType<Water>();
            foreach (Water w in waters)
            {
                w.m_WaterMode = Water.WaterMode.SimpleWater;
            }
        }

        if (affectsLights)
        {
            Light[] lights = FindObjectsOfType<Light>();
            foreach (Light l in lights)
            {
                l.shadows = LightShadows.None;
            }
        }

        if (affectsCameras)
        {
            Camera[] cameras = FindObjectsOfType<Camera>();
            foreach (Camera c in cameras)
            {
                if (c.actualRenderingPath > RenderingPath.Forward)
                {
                    c.renderingPath = RenderingPath.Forward;
                }
            }
        }

        if (affectsFZOceans)
        {
            SetFZOceansDetail(PerformanceLevel.Low);
        }

        // Caps shader LOD scene-wide; Medium uses 300 and High uses 400.
        Shader.globalMaximumLOD = 200;

        // Restores the Awake anti-aliasing; SetLevel may then set it to 0 on large screens.
        QualitySettings.antiAliasing = origAA;
        k.screen.SetResolution();

        DontSync();
    }

    private void Medium()
    {
        SetImageEffectsEnabled(false);

        if (affectsWaters)
        {
            Water[] waters = FindObjectsOfType<Water>();
            foreach (Water w in waters)
            {
                // Water is capped at Reflective, so an original Refractive mode drops to
                // Reflective while simpler original modes are restored as they were.
                if (originalWaterSettings.ContainsKey(w) && originalWaterSettings[w].waterMode > Water.WaterMode.Reflective)
                {
                    w.m_WaterMode = Water.WaterMode.Reflective;
                }
                else
                {
                    if (originalWaterSettings.ContainsKey(w))
                    {
                        w.m_WaterMode = originalWaterSettings[w].waterMode;
                    }
                }
            }
        }

        if (affectsLights)
        {
            Light[] lights = FindObjectsOfType<Light>();
            foreach (Light l in lights)
            {
                if (originalLightSettings.ContainsKey(l))
                {
                    l.shadows = originalLightSettings[l].shadows;
                }
            }
        }

        if (affectsCameras)
        {
            Camera[] cameras = FindObjectsOfType<Camera>();
            foreach (Camera c in cameras)
            {
                // Medium still forces Forward rendering; only High restores the recorded paths.
                if (c.actualRenderingPath > RenderingPath.Forward)
                {
                    c.renderingPath = RenderingPath.Forward;
                }
            }
        }

        if (affectsFZOceans)
        {
            SetFZOceansDetail(PerformanceLevel.Medium);
        }

        Shader.globalMaximumLOD = 300;

        QualitySettings.antiAliasing = origAA;
        k.screen.SetResolution();

        DontSync();
    }

    private void High()
    {
        // Every level passes false, so image effects stay off at all three levels.
        SetImageEffectsEnabled(false);

        if (affectsWaters)
        {
            Water[] waters = FindObjectsOfType<Water>();
            foreach (Water w in waters)
            {
                // High restores every recorded original, so changes made by Low or Medium are
                // undone only for objects found in Awake.
                if (originalWaterSettings.ContainsKey(w))
                {
                    w.m_WaterMode = originalWaterSettings[w].waterMode;
                }
            }
        }

        if (affectsLights)
        {
            Light[] lights = FindObjectsOfType<Light>();
            foreach (Light l in lights)
            {
                if (originalLightSettings.ContainsKey(l))
                {
                    l.shadows = originalLightSettings[l].shadows;
                }
            }
        }

        if (affectsCameras)
        {
            Camera[] cameras = FindObjectsOfType<Camera>();
            foreach (Camera c in cameras)
            {
                if (originalCameraSettings.ContainsKey(c))
                {
                    c.renderingPath = originalCameraSettings[c].renderingPath;
                }
            }
        }

        if (affectsFZOceans)
        {
            SetFZOceansDetail(PerformanceLevel.High);
        }

        Shader.globalMaximumLOD = 400;

        QualitySettings.antiAliasing = origAA;
        k.screen.SetResolution();

        DontSync();
    }

    private void Preset()
    {
    }

    private void DontSync()
    {
    }

    /// <summary>
    /// performanceLimitation maps level names to arrays of substrings. The first substring found in
    /// the processor name under "Low" or "Medium" sets that level and ends both loops; other keys
    /// never set a level. For example, "Low": ["X1"] matches a processor named "X1 rev2". An
    /// exception skips that entry.
    /// </summary>
    void CheckHardwareLimitations()
    {
        int j = 0;
        string procType = SystemInfo.processorType;
        bool setLevel = false;

        if (kData.service != null)
        {
            if (kJson.JsonContainsKey(kData.service, "performanceLimitation"))
            {
                foreach (KeyValuePair<string, JsonData> values in kData.service["performanceLimitation"])
                {
                    try
                    {
                        string key = values.Key;
                        JsonData data = values.Value;

                        j = 0;

                        while (j < data.Count)
                        {
                            string tmpString = kJson.JsonToString(data[j]);

                            if (procType.IndexOf(tmpString) > -1)
                            {
                                if (key == "Low")
                                {
                                    SetLevel(PerformanceLevel.Low);
                                    setLevel = true;
                                }
                                else
                                {
                                    if (key == "Medium")
                                    {
                                        SetLevel(PerformanceLevel.Medium);
                                        setLevel = true;
                                    }
                                }

                                if (setLevel)
                                {
                                    break;
                                }
                            }
                            j++;
                        }
                        if (setLevel)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hardware limits apply first. FPSPerformance only lowers High, so a Low or Medium set here is
    /// kept.
    /// </summary>
    public virtual IEnumerator OnReady(object[] _params)
    {
        CheckHardwareLimitations();
        yield return new WaitForSeconds(waitBeforeFPSCheck);
        StartCoroutine(FPSPerformance());
    }
}
