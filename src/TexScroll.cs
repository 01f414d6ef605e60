using System;
using UnityEngine;

/// <summary>
/// Texture scroll effect.
/// </summary>
[AddComponentMenu("Accessories/Misc/TexScroll")]
[System.Serializable]
public class TexScroll : MonoBehaviour {

	/// <summary>
	/// The additional properties helper string.
	/// </summary>
	[HideInInspector]
	public	string			additionalProperties;
	/// <summary>
	/// The material ID.
	/// </summary>
	public	int 			material_ID = 0;
	/// <summary>
	/// The offset u axis.
	/// </summary>
	public	float 			offset_U = 0.1f;
	/// <summary>
	/// The offset v axis.
	/// </summary>
	public	float 			offset_V = 0.1f;
	/// <summary>
	/// The all id option.
	/// </summary>
	public	bool			all_ID;
	/// <summary>
	/// The diffuse option.
	/// </summary>
	public	bool 			diffuse;
	/// <summary>
	/// The normalmap option.
	/// </summary>
	public	bool 			normalmap;
	/// <summary>
	/// The lightmap option.
	/// </summary>
	public	bool 			lightmap;
	/// <summary>
	/// The cubemap option.
	/// </summary>
	public	bool 			cubemap;
	/// <summary>
	/// The add mode option.
	/// </summary>
	public	bool 			addmode;
	/// <summary>
	/// The timer option.
	/// </summary>
	public	bool 			timer;
	/// <summary>
	/// The start time.
	/// </summary>
	public	float 			start_time;
	/// <summary>
	/// The end time.
	/// </summary>
	public	float 			end_time;

	/// <summary>
	/// The net time.
	/// </summary>
	private	float 			nettotime;

	/// <summary>
	/// Start this instance.
	/// </summary>
	public virtual void Start () {
		// In non-add mode the offsets mean a total scroll over the timed window, made into a
		// per-second rate. 0.5 over 2 to 12 s gives 0.05 per second. Equal times leave the offsets
		// as they are.
		nettotime = end_time - start_time;
		if (addmode == false && nettotime != 0) {
			offset_U = offset_U / nettotime;
			offset_V = offset_V / nettotime;
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public virtual void Update () {
		// && binds before ||, so without timer it scrolls every frame. With timer it scrolls only
		// between start_time and end_time inclusive.
		if (!timer || Time.time >= start_time && Time.time <= end_time) {
			ScrollTexture();
		}
	}

	/// <summary>
	/// Scrolls the texture.
	/// </summary>
	public virtual void ScrollTexture () {
		if (diffuse) {
			DoScroll("_MainTex");
		}
		if (normalmap){
			DoScroll("_BumpMap");
		}
		if (lightmap) {
			DoScroll("_LightMap");
		}
		if (cubemap) {
			DoScroll("_Cube");
		}
	}

	/// <summary>
	/// Do the scroll.
	/// </summary>
	/// <param name="prop">Shader property.</param>
	public virtual void DoScroll (string prop) {

		// sharedMaterials are edited directly, so every renderer sharing a material scrolls too.
		Material[] materials = GetComponent<Renderer>().sharedMaterials;
		float i = Time.deltaTime * offset_U;
		float j = Time.deltaTime * offset_V;

		if (all_ID) {
			for (int k = 0; k < materials.Length; k++) {
				if (materials[k].HasProperty(prop)) {
					Vector2 offset = materials[k].GetTextureOffset(prop);		
					Vector2 NewOffset = new Vector2(offset.x + i, offset.y + j);
					// Keeps offsets in 0..1 so they never grow without bound: 0.98 plus 0.05
					// becomes 0.03.
					NewOffset.x =  NewOffset.x - Mathf.Floor(NewOffset.x);
					NewOffset.y =  NewOffset.y - Mathf.Floor(NewOffset.y);
					materials[k].SetTextureOffset(prop, NewOffset);
				}
			}
		}
		else {
			// material_ID must be a valid index into sharedMaterials.
			if (materials[material_ID].HasProperty(prop)) {
				Vector2 offset = materials[material_ID].GetTextureOffset(prop);
				materials[material_ID].SetTextureOffset(prop, new Vector2(offset.x + i, offset.y + j));
			}
		}

	}

}
