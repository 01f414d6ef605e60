/*
 * Applies legacy-style lighting in both edit mode and play mode. Start limits pixel lights to one
 * and makes every non-directional light that is set to Auto render per vertex. Each Update
 * enforces that limit again and lets two inspector toggles choose which color becomes
 * RenderSettings.ambientLight. While setLightmapSettings is raised, Update installs lmColors as
 * the scene's lightmaps and then calls ApplyValues on every LegacyLightmapTilingOffsetHolder, so
 * each renderer's index and scale/offset point into the new array. Awake raises the flag, so one
 * install happens on the first Update.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Security.Cryptography;


[ExecuteInEditMode]
public class LegacyLighting : MonoBehaviour {

	private LightmapData[] lmDatas;
	private LightmapData lmData;

	[Header("Environment Lighting Ambient Color source:")]
	public Color legacyAmbientColor;
	public bool useLegacyAmbientColor = true;
	/// <summary>
	/// Holds the value useLegacyAmbientColor had at the end of the last Update; a mismatch means
	/// the toggle changed since then.
	/// </summary>
	private bool _useLegacyAmbientColor = true;
	[Space(5)]
	public Color legacySkyLightColor;
	public bool useLegacySkyLightColor = false;
	private bool _uselegacySkyLightColor = false;

	[Space(10f)]
	[Header("Lightmap Data:")]
	public Texture2D[] lmColors;
	public Texture2D[] lmDirs;

	[HideInInspector]
	public bool setLightmapSettings = false;
	private bool runLightmapBake = false;



	public void CollectLightmaps() {

	}


	void Awake () {
		setLightmapSettings = true;

		runLightmapBake = true;
	}
	
	// Use this for initialization
	void Start () {
		int i = 0;
		QualitySettings.pixelLightCount = 1;
		
		Light[] lights = FindObjectsOfType (typeof(Light)) as Light[];
		for (i = 0; i < lights.Length; i++) {		
			// Directional lights, and lights already set to Important or ForceVertex, keep their
			// render mode.
			if (lights[i].renderMode == LightRenderMode.Auto && lights[i].type != LightType.Directional) {
				lights[i].renderMode = LightRenderMode.ForceVertex;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// This is set on every frame, so a different value assigned elsewhere lasts at most one
		// frame.
		QualitySettings.pixelLightCount = 1;

		// Acts only on a false-to-true change. Turning one toggle on clears the other, which keeps
		// them exclusive. If both are turned on in the same frame, the ambient branch wins, and
		// the sky toggle is cleared without its color ever being applied.
		if (_useLegacyAmbientColor != useLegacyAmbientColor && useLegacyAmbientColor == true) {

			useLegacySkyLightColor = false;

			RenderSettings.ambientLight = legacyAmbientColor;

		} else if (_uselegacySkyLightColor != useLegacySkyLightColor && useLegacySkyLightColor == true) {

			useLegacyAmbientColor = false;

			RenderSettings.ambientLight = legacySkyLightColor;
		}

		// These copies are taken after the branch and include a toggle that was just cleared, so
		// the cleared toggle does not count as a new change on the next frame.
		_useLegacyAmbientColor = useLegacyAmbientColor;
		_uselegacySkyLightColor = useLegacySkyLightColor;






		// One-shot flag: it is cleared at once, so the lightmaps are rebuilt only when something
		// raises it again.
		if (setLightmapSettings == true) {

			setLightmapSettings = false;

			// One LightmapData is built per color texture, so lightmap index i selects
			// lmColors[i]. An empty lmColors installs an empty lightmap array.
			lmDatas = new LightmapData[lmColors.Length];

			for (int i = 0; i < lmDatas.Length; i++) {
				
				lmData = new LightmapData();
				lmData.lightmapColor = lmColors [i];

				lmDatas [i] = lmData;
			}

			LightmapSettings.lightmaps = lmDatas;





			// Runs after the lightmap array has been replaced, so each holder's index refers to
			// the new list.
			LegacyLightmapTilingOffsetHolder[] lmHolder = FindObjectsOfType (typeof(LegacyLightmapTilingOffsetHolder)) as LegacyLightmapTilingOffsetHolder[];
			foreach(LegacyLightmapTilingOffsetHolder lmh in lmHolder) {
				lmh.ApplyValues ();
			}
		}
	}
}
