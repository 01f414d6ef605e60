/*
 * Caches textures by path and language in data and loads them one at a time. GetImage returns a
 * cached texture or registers an empty entry. Update then starts a load for a pending entry
 * whenever loadingStateGlobal is None. DoLoadImage fetches the file from the download manager or
 * from internal files and passes the result to AddImage, which stores it and resets the global
 * state so the next entry can start. A failed language entry borrows the default-language image
 * for the same path.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;

[Serializable]
public class ImageLoader : MonoBehaviour {

	[HideInInspector]
	public string additionalProperties;
	public ImagesLoaderData[] data = new ImagesLoaderData[0];
	public Texture[] internalImages = new Texture[0];
	private Texture2D imageGlobal;
	private ImageLoadingState loadingStateGlobal;
	private string filePathGlobal;
	private ImageLoaderRenderTextureData[] renderTextureData = new ImageLoaderRenderTextureData[0];
	private string defaultLanguage = "en";
	private bool skinSizeBasedRenderTextures = true;
	public virtual Texture GetImage (string imagePath) {
		return GetImage(imagePath, false);
	}
	/// <summary>
	/// Matches on path and on the current language, or on path alone for single-language entries.
	/// On a miss it returns null and queues a new entry for Update, so callers must ask again
	/// later.
	/// </summary>
	public virtual Texture GetImage (string imagePath, bool multiLanguage) {
		for (int i = 0, max = data.Length; i < max; i++) {
			if (
				data[i].path == imagePath &&
				(!data[i].multiLanguage || data[i].language == kGlobals.languageId)
			) {
				return data[i].image;
			}
		}
		if (IsPathValid(imagePath)) {
			// Multi-language entries are tagged with the current language id; other entries get an
			// empty language.
			data = data.Concat(new ImagesLoaderData[]{new ImagesLoaderData(imagePath, multiLanguage ? kGlobals.languageId : "")}).ToArray();
		}
		return null;
	}
	public virtual void Awake () {
		InitInternalImages();
	}
	public virtual void InitInternalImages () {
		Camera[] cameras = FindObjectsOfType<Camera>();
		for (int i = 0, max = internalImages.Length; i < max; i++) {
			data = data.Concat(new ImagesLoaderData[]{new ImagesLoaderData(internalImages[i].name, internalImages[i])}).ToArray();
			if (internalImages[i] is RenderTexture) {
				Camera cam	= null;
				// If several cameras target this render texture, the last one found wins; if none
				// does, cam stays null.
				foreach (Camera _cam in cameras) {
					if (_cam.targetTexture == internalImages[i]) {
						cam = _cam;
					}
				}
				// Stores i, the index into internalImages, which OnSkinChanged also uses to index
				// data.
				renderTextureData = renderTextureData.Concat(new ImageLoaderRenderTextureData[]{new ImageLoaderRenderTextureData(internalImages[i], cam, i)}).ToArray();
			}
		}
	}
	// Update is called once per frame
	public virtual void Update () {
		for (int i = 0; i < data.Length; i++) {
			// Stopping at a Started entry keeps loads one at a time, and entries after it wait for
			// a later frame.
			if (data[i].loadingState == ImageLoadingState.Started) {break;}
			if (data[i].loadingState == ImageLoadingState.None && loadingStateGlobal == ImageLoadingState.None) {
				if (IsPathValid(data[i].path)) {
					data[i].loadingState = ImageLoadingState.Started;
					LoadImage(data[i].path, data[i].multiLanguage ? data[i].language : "");
				}
			} else if (data[i].loadingState == ImageLoadingState.Error) {
				for (int i1 = 0; i1 < data.Length; i1++) {
					if (data[i1].language == defaultLanguage && data[i].path == data[i1].path && data[i1].image != null) {
						data[i].image = data[i1].image;
						data[i].loadingState = ImageLoadingState.Done;
						break;
					}
				}
			}
		}
	}
	public virtual void AddImage (string imagePath, Texture2D image, string languageId) {
		// Clearing the global state lets Update start the next queued load.
		loadingStateGlobal = ImageLoadingState.None;
		int idx = -1;
		for (int i = 0, max = data.Length; i < max; i++) {
			if (data[i].path == imagePath && data[i].language == languageId) {
				idx = i;
				break;
			}
		}
		if (idx == -1) {
			data = data.Concat(new ImagesLoaderData[]{new ImagesLoaderData(imagePath, image, languageId)}).ToArray();
			idx = data.Length-1;
		}
		if (image) {
			data[idx].loadingState = ImageLoadingState.Done;
			data[idx].AddImage(imagePath, image);
		} else {
			// The default-language image may still be null here; the Error state makes Update
			// retry the fallback on later frames.
			for (int i = 0, max = data.Length; i < max; i++) {
				if (data[i].language == defaultLanguage && data[i].path == imagePath) {
					data[idx].image = data[i].image;
					break;
				}
			}
			data[idx].loadingState = ImageLoadingState.Error;
		}
	}
	//--------------------------------------------------
	// LoadDownload
	//--------------------------------------------------
	public virtual void LoadImage (string _filePath) {
		LoadImage(_filePath, "");
	}
	public virtual void LoadImage (string _filePath, string language) {
		if (language != "") {
			// GetData also registers a default-language entry for this path when none exists,
			// which gives the Error fallback something to copy from.
			if (GetData(_filePath, defaultLanguage) == null) {
				data = data.Concat(new ImagesLoaderData[]{new ImagesLoaderData(_filePath, defaultLanguage)}).ToArray();
				StartCoroutine(DoLoadImage(_filePath, defaultLanguage));
			}
			loadingStateGlobal = ImageLoadingState.None;
		}
		StartCoroutine(DoLoadImage(_filePath, language));
	}
	public virtual IEnumerator DoLoadImage (string _filePath, string language) {
		if (IsPathValid(_filePath)) {
			ImagesLoaderData item = GetData(_filePath, language);
			if (language != "") {
				// For example, "img/a.png" with a language id gets the prefix "languages/<id>/"
				// from GetLanguagePath.
				filePathGlobal = GetLanguagePath(LanguageData.GetUppercaseLanguageId(language))+_filePath;
			} else {
				filePathGlobal =  _filePath;
			}
			// Only one coroutine passes this gate at a time; Started blocks both Update and other
			// coroutines until AddImage resets it.
			if (loadingStateGlobal == ImageLoadingState.None) {
				imageGlobal = null;
				loadingStateGlobal = ImageLoadingState.Started;
				if (k.dataSource.accessMode == DataAccessMode.External) {
					item.SetDownload(k.downloadManager.CreateDownload(k.dataSource.GetFileUrl(k.dataSource.GetProjectRelativePath(filePathGlobal))));
					yield return StartCoroutine(item.GetDownload().WaitForDownload());
					if (string.IsNullOrEmpty(item.GetDownload().error)) {
						imageGlobal = item.GetDownload().texture;
						loadingStateGlobal = ImageLoadingState.Done;
						AddImage(_filePath, imageGlobal, language);
					} else {
						loadingStateGlobal = ImageLoadingState.Error;
						AddImage(_filePath, null, language);
					}
				} else if (k.dataSource.accessMode == DataAccessMode.Internal) {
					InternalFileLanguageStruct internalLanguageFiles = null;
					Texture2D texture = null;
					string[] pathSplit = _filePath.Split(new char[]{'/'});
					// Keeps only the text before the first dot of the last path segment, so
					// "img/map.v2.png" looks up "map".
					string fileName = pathSplit[pathSplit.Length-1].Split(new char[]{'.'})[0];
					if (language == "") {
						texture = k.dataSource.internalFiles.GetImage(fileName);
					} else {
						internalLanguageFiles = k.dataSource.GetInternalLanguageFiles(language);
						if (internalLanguageFiles != null) {
							texture = internalLanguageFiles.GetImage(fileName);
						}
					}
					if (texture) {
						loadingStateGlobal = ImageLoadingState.Done;
						AddImage(_filePath, texture, language);
					} else {
						loadingStateGlobal = ImageLoadingState.Error;
						AddImage(_filePath, null, language);
					}
				}
			}
		}
	}
	//--------------------------------------------------
	// Helper
	//--------------------------------------------------
	public virtual ImagesLoaderData GetData (string imagePath, string language) {
		for (int i = 0, max = data.Length; i < max; i++) {
			if (data[i].path == imagePath && data[i].language == language) {
				return data[i];
			}
		}
		data = data.Concat(new ImagesLoaderData[]{new ImagesLoaderData(imagePath, language)}).ToArray();
		return data[data.Length-1];
	}
	public virtual bool IsPathValid (string _filePath) {
		return _filePath != null && _filePath != "";
	}
	public virtual string GetLanguagePath (string language) {
		return "languages/"+language+"/";
	}
	public virtual void SetSkinSizeBasedRenderTextures (bool _state) {
		skinSizeBasedRenderTextures = _state;
	}
	public virtual void OnSkinChanged (object[] _params) {
		foreach (ImageLoaderRenderTextureData item in renderTextureData) {
			// Render textures are scaled by kGlobals.skinSize only when skin-based sizing is on
			// and the service uses OnGUI; otherwise the factor is 1.
			item.UpdateSize(skinSizeBasedRenderTextures ? (k.service.UsingOnGUI() ? kGlobals.skinSize : 1f) : 1f);
			internalImages[item.index] = item.renderTexture;
			data[item.index].image = item.renderTexture;
		}
	}
}
