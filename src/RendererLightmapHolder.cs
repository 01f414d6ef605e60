/*
 * Copies this object's Renderer lightmap index and scale/offset into serialized fields
 * (StoreValues) and writes them back (ApplyValues). ApplyValues also runs at Awake. Without
 * ExecuteInEditMode, the hidden flags take effect only in play mode.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Security.Cryptography;


public class RendererLightmapHolder : MonoBehaviour {

	[HideInInspector]
	public bool storeValues = false;

	[HideInInspector]
	public bool applyValues = false;

	public int lmIndex = 0;
	public Vector4 lightmapScaleOffset;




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
		
		lmIndex = GetComponent<Renderer> ().lightmapIndex;
		lightmapScaleOffset = GetComponent<Renderer> ().lightmapScaleOffset;

	}

	public void ApplyValues() {

		// A stored 254 is written to the renderer as 65534, and the field keeps 65534.
		if (lmIndex == 254) {
			lmIndex = 65534;
		}
		
		GetComponent<Renderer> ().lightmapIndex = lmIndex;
		GetComponent<Renderer> ().lightmapScaleOffset = lightmapScaleOffset;
	}
}
