using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

/// <summary>
/// Load external audios and assign them to AudioSource.
/// </summary>
[Serializable]
[AddComponentMenu("Accessories/Misc/ExternalAudio")]
[RequireComponent(typeof(AudioSource))]
public class ExternalAudio : MonoBehaviour {

	/// <summary>
	/// <para>Name of the audio file.</para>
	/// </summary>
	public string fileName = "";
	/// <summary>
	/// <para>Additional properties.</para>
	/// </summary>
	[HideInInspector]
	public string additionalProperties;

	/// <summary>
	/// <para>Does it load on Awake or when a call to Load is made?</para>
	/// </summary>
	public bool loadOnAwake;
	/// <summary>
	/// <para>Does it play on Awake or when a call to Play is made?</para>
	/// </summary>
	public bool playOnAwake;
	/// <summary>
	/// <para>Specifies the type of audio.</para>
	/// </summary>
	public ExternalAudioType type;
	/// <summary>
	/// <para>3D spatial blend.</para>
	/// </summary>
	public bool sound3D;

	/// <summary>
	/// <para>Is audio multilanguage?</para>
	/// </summary>
	public bool multilanguage = true;

	bool loaded;
	bool completed;
	bool originalLoop;
	bool categoryMusic;
	AudioClip dummyClip;
	string relativePath = "";
	string url = "";
	string urlLanguageId = "";
	bool waitBundleLoad;
	bool wasBundleLoad;
	bool isLoadedOnAwake = false;

	ExternalAudioLanguageData[] languageData = new ExternalAudioLanguageData[0];

	string NOLANG_ID = "_nolang_";

	/// <summary>
	/// <para>Awake this instance.</para>
	/// </summary>
	public virtual void Awake () {
		if (GetComponent<AudioSource>()) {
			// Awake only disables playOnAwake so nothing sounds before a clip is chosen; playback
			// is started by Load or OnExternalLoaded when the playOnAwake field is set.
			GetComponent<AudioSource>().playOnAwake = false;
		}

		// Registers this object as a message receiver so OnExternalLoaded and OnExternalLoadError
		// reach it once a download finishes or fails.
		k.events.AddToReceivers(gameObject, MessageSendingMethod.Send, false);

		if (kUtils.HasExtension(fileName)) {
			// Any extension given in the inspector is dropped and ".ogg" appended below, so
			// "intro.wav" becomes "intro.ogg".
			fileName = kUtils.ExtractName(fileName);
		}

		if (!kUtils.StringEmpty(fileName)) {
			// An empty fileName stays empty, so the relative path ends in the bare folder name.
			fileName += ".ogg";
		}

		if (type == ExternalAudioType.Music) {
			// Only the file named exactly "music.ogg" lives in the shared music folder; every
			// other music file is looked up in the modified service directory.
			if (kUtils.StringsEqual(fileName, "music.ogg")) {
				relativePath = "music/" + fileName;
			} else {
				relativePath = kConstants.DIRECTORY_SERVICE_MODIFIED + "/music/" + fileName;
			}
		} else {
			relativePath = "audio/" + fileName;
		}

		InitDummyClip();
	}

	/// <summary>
	/// Load the specified _path.
	/// </summary>
	public virtual void Load (string _path) {
		string extension = "ogg";

		extension = "ogg";

		// The folder depends on whether a bundle path is set, giving for example
		// "<dir>/music/cat/sub/music.ogg" for _path "cat/sub".
		relativePath = (kUtils.StringEmpty(k.dataSource.GetBundlePath()) ? kConstants.DIRECTORY_SERVICE_MODIFIED : kConstants.DIRECTORY_SERVICE_RELATIVE) + "/music/" + _path + "/music." + extension;

		Load();
	}

	/// <summary>
	/// <para>Loads the external audio file.</para>
	/// </summary>
	public virtual void Load () {
		// Music asks for its clip as soon as the download finishes, while other audio types do
		// not.
		bool getAudioClipImmediately = (type == ExternalAudioType.Music);
		Load(getAudioClipImmediately);
	}

	/// <summary>
	/// <para>Loads the external audio file.</para>
	/// </summary>
	/// <param name="getAudioClipImmediately">Get audio clip immediately?</param>
	public virtual void Load (bool getAudioClipImmediately) {
		Load(getAudioClipImmediately, kData.language.id);
	}

	/// <summary>
	/// <para>Loads the external audio file.</para>
	/// </summary>
	/// <param name="getAudioClipImmediately">Get audio clip immediately?</param>
	/// <param name="languageId">Language ID.</param>
	public virtual void Load (bool getAudioClipImmediately, string languageId) {
		int i = 0;
		loaded = false;

		// Nothing loads without an AudioSource or when the player runs without external data;
		// loaded stays false and completed is left unchanged.
		if (GetComponent<AudioSource>() && !kGlobals.runsWithoutExternalData) {
			ExternalAudioLanguageData languageData = GetLanguageData(languageId);

			// A language that already holds an available clip skips the whole lookup and reuses
			// that clip.
			if ((languageData == null) || !languageData.available) {
				loaded = false;
				completed = false;

				switch (k.dataSource.accessMode) {
				case DataAccessMode.Internal:
					// With a bundle pending, internal loading waits until SetWasBundleLoad(true)
					// has been called.
					if (!waitBundleLoad || wasBundleLoad) {
						AudioClip audioClip = null;

						string nameWithoutExtension = kUtils.ExtractName(fileName);

						if (multilanguage) {
							// The uppercase form of the language id is tried first, then the id
							// exactly as given.
							InternalFileLanguageStruct internalFileLanguageStruct = k.dataSource.GetInternalLanguageFiles(LanguageData.GetUppercaseLanguageId(languageId));

							if (internalFileLanguageStruct == null) {
								internalFileLanguageStruct = k.dataSource.GetInternalLanguageFiles(languageId);
							}

							if (internalFileLanguageStruct != null) {
								if (type == ExternalAudioType.Music) {
									audioClip = internalFileLanguageStruct.GetMusic(nameWithoutExtension);
								} else {
									audioClip = internalFileLanguageStruct.GetAudio(nameWithoutExtension);
								}
							}

							// If the language has no clip, each language listed for it under
							// alternateNarrationLanguages is tried in order, and the first one
							// that has the file wins.
							if (audioClip == null && k.data != null && kData.service != null && kJson.JsonContainsKey(kData.service, "alternateNarrationLanguages")) {
								foreach (KeyValuePair<string, LitJson.JsonData> pair in kData.service["alternateNarrationLanguages"]) {
									string _key = pair.Key;
									LitJson.JsonData _value = pair.Value;

									if (kUtils.StringsEqual(_key, languageId)) {
										i = 0;
										for (; i < _value.Count; i++) {
											string __value = kJson.JsonToString(_value[i]);
											internalFileLanguageStruct = k.dataSource.GetInternalLanguageFiles(__value);

											if (internalFileLanguageStruct != null) {
												if (type == ExternalAudioType.Music) {
													audioClip = internalFileLanguageStruct.GetMusic(nameWithoutExtension);
												} else {
													audioClip = internalFileLanguageStruct.GetAudio(nameWithoutExtension);
												}
											}

											if (audioClip != null) {
												break;
											}
										}
									}
								}
							}
						} else {
							if (type == ExternalAudioType.Music) {
								audioClip = kService.dataSource.internalFiles.GetMusic(nameWithoutExtension);
							} else {
								audioClip = kService.dataSource.internalFiles.GetAudio(nameWithoutExtension);
							}
						}

						// A null clip here puts the silent dummy clip in place, yet completed is
						// still set, so callers see a finished load with IsLoaded false.
						SetAudioClip(audioClip);
						loaded = audioClip != null;
						completed = true;

						if (type == ExternalAudioType.Music && loaded) {
							SetMusicVisibleFromExternalFile();
						}

						if (GetComponent<AudioSource>() && GetComponent<AudioSource>().clip && playOnAwake) {
							GetComponent<AudioSource>().Play();
						}
					}

					break;
				case DataAccessMode.External:
					if (multilanguage) {
						url = k.dataSource.GetProjectRelativeFileUrl(relativePath, languageId);
					} else {
						url = k.dataSource.GetProjectRelativeFileUrl(relativePath);
					}

					// The URL is copied so the coroutine and the cache lookup use this value even
					// if url changes later.
					string _url = url;
					urlLanguageId = languageId;

					if (k.external.IsLoaded(_url)) {
						// A file already in the external cache is turned into a clip at once and
						// no new download starts.
						kExternal.files[_url].GetAudioClip(type);
						SetAudioClip(kExternal.files[_url].audioClip);

						loaded = true;
						completed = true;

						if (GetComponent<AudioSource>() && GetComponent<AudioSource>().clip && playOnAwake) {
							GetComponent<AudioSource>().Play();
						}

						if (type == ExternalAudioType.Music) {
							SetMusicVisibleFromExternalFile();
						}
					} else {
						if (multilanguage) {
							// Downloads finish asynchronously; the result comes back through
							// OnExternalLoaded or OnExternalLoadError, matched on url.
							StartCoroutine(k.external.LoadAudio(_url, relativePath, languageId, false, sound3D, getAudioClipImmediately, type));
						} else {
							StartCoroutine(k.external.LoadAudio(_url, relativePath, "", false, sound3D, getAudioClipImmediately, type));
						}
					}

					break;
				}
			} else {
				loaded = true;
				SetAudioClip(languageData.clip);
			}
		}
	}

	/// <summary>
	/// <para>Sets a value indicating whether [wait bundle load].</para>
	/// </summary>
	public virtual void SetWaitBundleLoad (bool waitBundleLoad) {
		this.waitBundleLoad = waitBundleLoad;
	}

	/// <summary>
	/// <para>Sets a value indicating whether [was bundle load].</para>
	/// </summary>
	public virtual void SetWasBundleLoad (bool wasBundleLoad) {
		this.wasBundleLoad = wasBundleLoad;
	}

	/// <summary>
	/// <para>Determines whether this instance is loaded.</para>
	/// </summary>
	/// <returns><c>true</c> if this instance is loaded; otherwise, <c>false</c>.</returns>
	public virtual bool IsLoaded () {
		return loaded;
	}

	/// <summary>
	/// <para>Determines whether this instance has completed.</para>
	/// </summary>
	/// <returns><c>true</c> if this instance has completed; otherwise, <c>false</c>.</returns>
	public virtual bool IsCompleted () {
		return completed;
	}

	/// <summary>
	/// <para>Gets the AudioSource.</para>
	/// </summary>
	/// <returns>The audio source.</returns>
	public virtual AudioSource GetAudioSource () {
		return GetComponent<AudioSource>();
	}

	/// <summary>
	/// <para>Gets the URL.</para>
	/// </summary>
	/// <returns>The URL.</returns>
	public virtual string GetURL () {
		return url;
	}

	/// <summary>
	/// <para>Sets the AudioClip.</para>
	/// </summary>
	/// <param name="clip">Clip.</param>
	public virtual void SetAudioClip (AudioClip clip) {
		if (GetComponent<AudioSource>()) {
			if (clip) {
				// Playing state and position are kept so that swapping clips, for example from the
				// dummy to the real one, continues at the same time.
				bool playing = GetComponent<AudioSource>().isPlaying;
				float time = GetComponent<AudioSource>().time;

				if (GetComponent<AudioSource>().clip && GetComponent<AudioSource>().clip.name == "_dummy_") {
					// The dummy clip forces loop on, so the loop setting saved before it is
					// restored when a real clip replaces it.
					GetComponent<AudioSource>().loop = originalLoop;
				}

				GetComponent<AudioSource>().clip = clip;
				GetComponent<AudioSource>().time = time;

				if (playing) {
					GetComponent<AudioSource>().Play();
				}
			} else {
				if (dummyClip) {
					// A missing clip falls back to the silent looping dummy, so the AudioSource
					// keeps a clip whenever the dummy exists.
					SetAudioClip(dummyClip);
				} else {
					GetComponent<AudioSource>().clip = null;
				}
			}
		}
	}

	/// <summary>
	/// <para>Loads category music when music is not found for current service.</para>
	/// </summary>
	public virtual IEnumerator LoadExternalCategoryMusic () {
		if (k.dataSource.accessMode == DataAccessMode.External) {
			// Without a bundle path the category music is asked of the host page, and only after
			// db.js has downloaded without error.
			if (kUtils.StringEmpty(k.dataSource.GetBundlePath())) {
				string url = k.dataSource.GetFileUrl(kConstants.DIRECTORY_SERVICE_MODIFIED + "/js/db.js");
				DownloadStruct www = k.downloadManager.CreateDownload(url);

				yield return StartCoroutine(www.WaitForDownload());

				if (string.IsNullOrEmpty(www.error) && !kUtils.StringEmpty(www.text)) {
					try {
						if (kJson.JsonContainsKey(kData.dbinit, "id")) {
							string dbid = kJson.JsonToString(kData.dbinit["id"]);
							Application.ExternalCall("OnRequestForLoadingCategoryMusic", dbid);
						}
					} catch (Exception) {
					}
				}
			} else {
				string categories = kUtils.GetCategoriesFromPath(k.dataSource.GetBundlePath());

				if (!kUtils.StringEmpty(categories)) {
					Load(categories);
				} else if (!kUtils.StringEmpty(k.dataSource.category) &&
				           !kUtils.StringEmpty(k.dataSource.subcategory) &&
				           !kUtils.StringsEqual(k.dataSource.category, "CATEGORY") &&
				           !kUtils.StringsEqual(k.dataSource.subcategory, "subcategory")) {
					Load(k.dataSource.category + '/' + k.dataSource.subcategory);
				}
			}
		}
	}

	/// <summary>
	/// <para>Receives event for external file loaded.</para>
	/// </summary>
	public virtual void OnExternalLoaded (object[] _params) {
		// The parameter array is expected to carry the URL at index 0 and the file struct at index
		// 3.
		string _url = Convert.ToString(_params[0]);
		ExternalFileStruct externalFileStruct = _params[3] as ExternalFileStruct;

		if (kUtils.StringsEqual(url, _url, true)) {
			SetAudioClip(externalFileStruct.audioClip);
			// The clip is stored for the language the load asked for so later Load calls for that
			// language reuse it.
			GetLanguageData(urlLanguageId).SetClip(externalFileStruct.audioClip);
			this.loaded = true;
			completed = true;

			if (GetComponent<AudioSource>() && GetComponent<AudioSource>().clip && playOnAwake) {
				GetComponent<AudioSource>().Play();
			}

			if (type == ExternalAudioType.Music) {
				SetMusicVisibleFromExternalFile();
			}
		}
	}

	/// <summary>
	/// <para>Raises the external load error event.</para>
	/// </summary>
	public virtual void OnExternalLoadError (object[] _params) {
		string _url = Convert.ToString(_params[0]);

		// The categoryMusic flag lets the category fallback run only once, so a failed category
		// download cannot start another fallback.
		if (kUtils.StringsEqual(url, _url, true)) {
			SetAudioClip(null);
			this.loaded = false;
			completed = true;

			if (type == ExternalAudioType.Music && !categoryMusic) {
				categoryMusic = true;
				StartCoroutine(LoadExternalCategoryMusic());
			}
		}
	}

	/// <summary>
	/// <para>Internal file reader is ready.</para>
	/// </summary>
	public virtual void OnReady () {
	}

	/// <summary>
	/// <para>Update this instance.</para>
	/// </summary>
	public virtual void Update () {
		// Runs every frame so that a language entry marked active replaces the current clip.
		UpdateLanguageData();

		// Loading waits for service initialization, and isLoadedOnAwake keeps it to a single run.
		if (loadOnAwake && !isLoadedOnAwake && k.service.IsInitialized()) {
			Load();
			isLoadedOnAwake = true;
		}
	}

	/// <summary>
	/// <para>Update the language data.</para>
	/// </summary>
	public virtual void UpdateLanguageData () {
		int i = 0;
		int j = 0;

		i = 0;
		for (; i < languageData.Length; i++) {
			// The first active entry whose clip differs from the playing one takes over and
			// deactivates every other entry; when none differs, nothing changes.
			if (languageData[i].active && languageData[i].clip && GetComponent<AudioSource>().clip != languageData[i].clip) {
				SetAudioClip(languageData[i].clip);

				j = 0;
				for (; j < languageData.Length; j++) {
					if (j != i) {
						languageData[j].active = false;
					}
				}

				return;
			}
		}
	}

	/// <summary>
	/// <para>Creates a dummy clip (silent).</para>
	/// </summary>
	public virtual void InitDummyClip () {
		int seconds = 1;
		int frequency = 1000;

		// One second at 1000 Hz gives 1000 mono samples of silence.
		dummyClip = AudioClip.Create("_dummy_", seconds * frequency, 1, frequency, false);
		GetComponent<AudioSource>().spatialBlend = 0.0f;
		GetComponent<AudioSource>().clip = dummyClip;
		originalLoop = GetComponent<AudioSource>().loop;
		GetComponent<AudioSource>().loop = true;
	}

	/// <summary>
	/// <para>Gets the language data.</para>
	/// </summary>
	public virtual ExternalAudioLanguageData GetLanguageData (string id) {
		int i = 0;
		// A source that is not multilanguage keeps all its clips under one shared id, whatever
		// language is asked for.
		string languageId = multilanguage ? id : NOLANG_ID;

		i = 0;
		for (; i < languageData.Length; i++) {
			if (languageData[i].id == languageId) {
				return languageData[i];
			}
		}

		ExternalAudioLanguageData newLanguageData = new ExternalAudioLanguageData(languageId);

		// An unknown id gets a new entry, so this method never returns null.
		languageData = languageData.Concat(new ExternalAudioLanguageData[] { newLanguageData }).ToArray();
		return newLanguageData;
	}

	/// <summary>
	/// <para>Sets the music visible from external file.</para>
	/// </summary>
	void SetMusicVisibleFromExternalFile () {
		try {
			// The service value applies only when dbinit has no controls/music entry, and dbinit
			// takes priority. Errors from either lookup are ignored.
			if (kJson.JsonContainsKey(kData.service, "controls/music") && !kJson.JsonContainsKey(kData.dbinit, "controls/music")) {
				k.control.SetMusicVisible(kJson.JsonToBoolean(kData.service["controls"]["music"]));
			}
		} catch (Exception) {
		}

		try {
			if (kJson.JsonContainsKey(kData.dbinit, "controls/music")) {
				k.control.SetMusicVisible(kJson.JsonToBoolean(kData.dbinit["controls"]["music"]));
			}
		} catch (Exception) {
		}
	}

}
