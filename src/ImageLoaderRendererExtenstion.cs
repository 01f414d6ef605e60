/*
 * Puts ImageLoader textures onto a renderer's material slots. Outside play mode, each renderer
 * record copies its shared materials into slot records together with their main texture names. In
 * play mode, each frame applies every slot whose loader entry is Done. After OnGetImage, OnReady
 * or OnLanguageChanged, it re-links slots to loader entries by matching texture names against file
 * names, repeating until the links are unambiguous.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
class ImageLoaderRendererExtenstionMaterialData {
	public Material material;
	public string textureName;
	public int imagesLoaderDataIndex;
	public bool materialUpdated;
	public void Set (Material _material) {
		material = _material;
		// The texture name is null when there is no material or no main texture.
		textureName = (_material != null && _material.mainTexture != null) ? _material.mainTexture.name : null;
	}
	/// <summary>
	/// A multi-language entry for the current language wins at once; otherwise the last matching
	/// single-language entry is used. With no match, both the index and materialUpdated stay
	/// unchanged.
	/// </summary>
	public void UpdateImagesLoaderDataIndex (ImageLoader imageLoader) {
		int multiLanguageIndex = -1;
		int singleLanguageIndex = -1;
		for (int i = 0; i < imageLoader.data.Length; i++) {
			if (PathCheck(imageLoader.data[i].path)) {
				if (imageLoader.data[i].multiLanguage && imageLoader.data[i].language == kGlobals.languageId) {
					multiLanguageIndex = i;
					break;
				} else if (!imageLoader.data[i].multiLanguage) {
					singleLanguageIndex = i;
				}
			}
		}
		if (multiLanguageIndex > -1) {
			imagesLoaderDataIndex = multiLanguageIndex;
			// Clearing materialUpdated makes UpdateMaterials apply the newly linked texture.
			materialUpdated = false;
			return;
		}
		if (singleLanguageIndex > -1) {
			imagesLoaderDataIndex = singleLanguageIndex;
			materialUpdated = false;
		}
	}
	public bool PathCheck (string path) {
		string[] _arr = path.Split(new char[]{'/'});
		if (_arr.Length > 0) {
			string[] _arr1 = _arr[_arr.Length-1].Split(new char[]{'.'});
			// Compares the part before the last dot of the file name: "img/sky.png" gives "sky"
			// and "a/b.c.png" gives "c"; a file name with no dot never matches.
			if (_arr1.Length > 1 && _arr1[_arr1.Length-2] == textureName) {
				return true;
			}
		}
		return false;
	}
};
[System.Serializable]
class ImageLoaderRendererExtenstionRendererData {
	public Renderer renderer;
	public ImageLoaderRendererExtenstionMaterialData[] materials = new ImageLoaderRendererExtenstionMaterialData[0];
	private Renderer lastRenderer;
	public void UpdateEditor () {
		// Resyncs only when the renderer reference changes; the slot array grows to match but
		// never shrinks.
		if (renderer != lastRenderer) {
			if (renderer != null) {
				for (int i = 0; i < renderer.sharedMaterials.Length; i++) {
					if (i >= materials.Length) {
						materials = materials.Concat(new ImageLoaderRendererExtenstionMaterialData[]{new ImageLoaderRendererExtenstionMaterialData()}).ToArray();
					}
					materials[i].Set(renderer.sharedMaterials[i]);
				}
			}
			lastRenderer = renderer;
		}
	}
	public void UpdateMaterials (ImageLoader imageLoader) {
		for (int i = 0; i < materials.Length; i++) {
			if (!materials[i].materialUpdated) {
				UpdateMaterial(i, imageLoader);
			}
		}
	}
	public void UpdateMaterial (int materialIndex, ImageLoader imageLoader) {
		if (
			materialIndex >= 0 && materialIndex < materials.Length &&
			materials[materialIndex].imagesLoaderDataIndex >= 0 && materials[materialIndex].imagesLoaderDataIndex < imageLoader.data.Length &&
			imageLoader.data[materials[materialIndex].imagesLoaderDataIndex].loadingState == ImageLoadingState.Done
		) {
			// Writes through renderer.materials, which gives per-renderer material instances, so
			// the shared materials are left unchanged.
			renderer.materials[materialIndex].mainTexture = imageLoader.data[materials[materialIndex].imagesLoaderDataIndex].image;
			// The slot is then skipped until UpdateImagesLoaderDataIndex clears the flag.
			materials[materialIndex].materialUpdated = true;
		}
	}
};
[System.Serializable]
class ImageLoaderRendererExtenstion : MonoBehaviour {
	public ImageLoaderRendererExtenstionRendererData[] data = new ImageLoaderRendererExtenstionRendererData[0];
	private ImageLoader imageLoader;
	private bool updateReferences;
	void Start () {
		if (Application.isPlaying) {
			// The loader must be on the same GameObject.
			imageLoader = gameObject.GetComponent<ImageLoader>();
		}
	}
	void Update () {
		if (Application.isPlaying) {
			UpdateMaterials();
			if (updateReferences) {
				UpdateReferences();
			}
		} else {
			UpdateEditor();
		}
	}
	public void UpdateMaterials () {
		for (int i = 0; i < data.Length; i++) {
			data[i].UpdateMaterials(imageLoader);
		}
	}
	public void UpdateEditor () {
		for (int i = 0; i < data.Length; i++) {
			data[i].UpdateEditor();
		}
	}
	/// <summary>
	/// Retries every frame until no two material slots with different texture names resolve to the same loader index. Materials
	/// that have not found an entry all stay at one index and keep the retry running.
	/// </summary>
	public void UpdateReferences () {
		Debug.Log(gameObject.name+" - UpdateReferences");
		int[] _usedImageIndexes = new int[0];
		string[] _usedTextureNames = new string[0];
		for (int i = 0; i < data.Length; i++) {
			for (int i1 = 0; i1 < data[i].materials.Length; i1++) {
				data[i].materials[i1].UpdateImagesLoaderDataIndex(imageLoader);
				// The parallel arrays pair each slot's resolved index with its texture name for
				// the duplicate check below.
				_usedImageIndexes = _usedImageIndexes.Concat(new int[]{data[i].materials[i1].imagesLoaderDataIndex}).ToArray();
				_usedTextureNames = _usedTextureNames.Concat(new string[]{data[i].materials[i1].textureName}).ToArray();
			}
		}
		bool _complete = true;
		for (int i = 0; i < _usedImageIndexes.Length; i++) {
			for (int i1 = i+1; i1 < _usedImageIndexes.Length; i1++) {
				if (_usedImageIndexes[i] == _usedImageIndexes[i1] && _usedTextureNames[i] != _usedTextureNames[i1]) {
					_complete = false;
					break;
				}
			}
			if (!_complete) {
				break;
			}
		}
		if (_complete) {
			updateReferences = false;
		}
	}
	public void OnGetImage () {
		updateReferences = true;
	}
	public void OnReady () {
		OnGetImage();
	}
	public void OnLanguageChanged (Object[] _params) {
		OnGetImage();
	}
};
