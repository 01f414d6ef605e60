/*
 * Sets up this renderer's shared material as a texture blend, in edit mode too. UpdateMaterials
 * runs from Start and OnInspectorUpdate and picks a shader from items (2, 3 or 4 textures) and
 * items2 (basic or glossy). It copies each diffuse map with its tiling and offset into _Diffuse0
 * to _Diffuse3. It also packs the alpha of masks 1 to 3 into the red, green and blue of a newly
 * created texture bound as _Mask. OnEnable hides the shared material from the inspector and
 * OnDisable shows it again.
 */
using UnityEngine;


[System.Serializable]
[AddComponentMenu("Velletia/Texture Blender")]
[ExecuteInEditMode]
public class TextureBlender : MonoBehaviour {
	[System.Serializable]
	public class MapClass{
		public Texture2D texture;
		public Vector2 tile = new Vector2(1f,1f);
		public Vector2 offset = new Vector2(0f,0f);
	}

	/// <summary>
	/// Index into options1: 0, 1 or 2 selects the 2-, 3- or 4-texture shader, and other values
	/// leave the shader unchanged.
	/// </summary>
	public int items;
	public int items2;

	public MapClass[] diffuses;
	public MapClass[] masks;
	public Texture2D rgbMask;

	public string[] options1 = new string[] {"2 textures", "3 textures","4 textures"};
	public string[] options2 = new string[] {"basic"};
	public int maxItems=4;
	public bool on=true;

	public TextureBlender(){
		diffuses = new MapClass[maxItems];
		masks = new MapClass[maxItems];
	}

	public virtual void OnEnable() {
		GetComponent<Renderer>().sharedMaterial.hideFlags=HideFlags.HideInInspector;
		on = true;
	}

	public virtual void OnInspectorUpdate() {
		UpdateMaterials();
	}

	public virtual void Update () {

	}

	public virtual void OnDisable() {
		GetComponent<Renderer>().sharedMaterial.hideFlags=HideFlags.None;
		on = false;
	}

	// Use this for initialization
	public virtual void Start () {
		UpdateMaterials();
	
	}


	public virtual void UpdateMaterials() {

		if (items2 == 0) {

			if (items == 0) {
				GetComponent<Renderer>().sharedMaterial.shader = Shader.Find ("Hidden/RLAB/TextureBlend2Basic");
			}

			if (items == 1) {
				GetComponent<Renderer>().sharedMaterial.shader = Shader.Find ("Hidden/RLAB/TextureBlend3Basic");
			}

			if (items == 2) {
				GetComponent<Renderer>().sharedMaterial.shader = Shader.Find ("Hidden/RLAB/TextureBlend4Basic");
			}

		}

		if (items2 == 1) {
			
			if (items == 0) {
				GetComponent<Renderer>().sharedMaterial.shader = Shader.Find("RLAB | Opaque/TextureBlend/2Glossy");
				
			}

			if (items == 1) {
				GetComponent<Renderer>().sharedMaterial.shader = Shader.Find("RLAB | Opaque/TextureBlend/3Glossy");
				
			}

			if (items == 2) {
				GetComponent<Renderer>().sharedMaterial.shader = Shader.Find("RLAB | Opaque/TextureBlend/4Glossy");
				
			}
			
		}

		// Each of the first maxItems entries of diffuses must exist; an entry without a texture is
		// skipped and keeps whatever the material already holds.
		for (int i=0; i < maxItems; i++){

			if (diffuses[i].texture) {
				GetComponent<Renderer>().sharedMaterial.SetTexture("_Diffuse"+i, diffuses[i].texture);
				GetComponent<Renderer>().sharedMaterial.SetTextureScale("_Diffuse"+i, diffuses[i].tile);
				GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_Diffuse"+i, diffuses[i].offset);
			}



		}
		
		// masks[0] is not read here; mask 1 sets the output size, and masks 2 and 3 must have at
		// least as many pixels.
		if (masks[1].texture)  {
			rgbMask = new Texture2D(masks[1].texture.width, masks[1].texture.height);
			Color[] pixels1 = masks[1].texture.GetPixels(0);
			Color[] pixels2 = null;
			Color[] pixels3 = null;
			if (masks[2].texture){
				pixels2 = masks[2].texture.GetPixels(0);
			}
			if (masks[3].texture){
				pixels3 = masks[3].texture.GetPixels(0);
			}
			// Starts as a second copy of mask 1, so without mask 2 or 3 the green or blue channel
			// keeps mask 1's own values.
			Color[] pixels4 = masks[1].texture.GetPixels(0);
			for (int px=0; px < pixels1.Length; px++){
				pixels4[px].r = pixels1[px].a;
				if (masks[2].texture){
					pixels4[px].g = pixels2[px].a;
				}
				if (masks[3].texture){
					pixels4[px].b = pixels3[px].a;
				}
			}
			rgbMask.SetPixels(pixels4);
			rgbMask.Apply();
			
				GetComponent<Renderer>().sharedMaterial.SetTexture("_Mask", rgbMask);
		}
	

	}

}
