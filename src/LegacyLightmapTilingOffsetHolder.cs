/*
 * Stores a lightmap index, a lightmap scale/offset and realtime shadow settings, and writes them
 * onto the Renderer on the same object. ApplyValues runs at Awake, once each time the hidden
 * applyValues flag is raised, and whenever LegacyLighting installs lightmaps.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Security.Cryptography;


[ExecuteInEditMode]
public class LegacyLightmapTilingOffsetHolder : MonoBehaviour {

	[HideInInspector]
	public bool storeValues = false;

	[HideInInspector]
	public bool applyValues = false;

	public int lmIndex = 0;
	public Vector4 lmTilingOffset;

	public ShadowCastingMode castRealtimeShadows;
	public bool recieveRealtimeShadows = false;



	void Awake() {
		ApplyValues ();
	}

	void Update () {
		if (storeValues == true) {
			storeValues = false;
			StoreValues ();
		}

		if (applyValues == true) {
			applyValues = false;
			ApplyValues ();
		}
	}

	public void StoreValues() {
	}

	public void ApplyValues() {
		// A stored 254 is rewritten as 65534 before it is applied, and the field keeps 65534 from
		// then on.
		if (lmIndex == 254) {
			lmIndex = 65534;
		}

		GetComponent<Renderer> ().lightmapIndex = lmIndex;
		GetComponent<Renderer> ().lightmapScaleOffset = lmTilingOffset;

		GetComponent<Renderer> ().shadowCastingMode = castRealtimeShadows;
		GetComponent<Renderer> ().receiveShadows = recieveRealtimeShadows;
	}
}
