/*
 * A Unity component that validates its project settings, then drives and watches the staged
 * loading of project data. Initialize starts the service load coroutine, and Update then polls the
 * shared loadingState each frame, enforces a timeout measured from startTime, and moves from
 * DbinitLang through Testing to Done before calling k.events.DoDataLoaded once
 * kData.language.dataXML appears. In Internal access mode, InternalData components are folded into
 * one merged internalFiles set, which the GetInternal lookups search. The URL helpers build file
 * or web addresses from the runtime platform, bundle state and language, and two small classes at
 * the end hold per-language download progress.
 */
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using System.Linq;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Data/DataSource")]
public class kDataSource : kAsset
{
	public string projectId = "";
	/// <summary>
	/// Internal makes Awake collect and merge every InternalData found in the scene.
	/// </summary>
	public DataAccessMode accessMode = DataAccessMode.External;
	/// <summary>
	/// Checked for emptiness in Awake and then cleared there, so GetBaseUrl falls back to dbinit or
	/// service settings unless SetBaseUrl later supplies a value.
	/// </summary>
	public string baseUrl = "http://content.example";
	string authBaseUrl = "http://content.example";
	public string category = "CATEGORY";
	public string subcategory = "subcategory";
	public string projectName = "project";
	/// <summary>
	/// Awake forces both timeouts back to 999 seconds, whatever the inspector holds. Update checks
	/// only downloadTimeout.
	/// </summary>
	public float loadTimeout = 999;
	public float downloadTimeout = 999;
	public InternalFileStruct internalFiles = new InternalFileStruct();
	/// <summary>
	/// Each holder wraps one InternalData with an isLoaded flag. Update merges any holder whose
	/// flag is still false.
	/// </summary>
	public InternalDataHolderStruct[] internalDataHolders = new InternalDataHolderStruct[0];
	/// <summary>
	/// Only the colour textures are kept. Awake writes them back into LightmapSettings, and
	/// GetLightMaps fills this array from the current settings.
	/// </summary>
	public Texture2D[] bundleLightMaps;
	string projectWebUrl = "";
	/// <summary>
	/// A non-empty bundleUrl is what makes IsBundleScene true, which sends relative paths to the
	/// bundle location.
	/// </summary>
	string bundleUrl = "";
	string onlineBundleUrl = "";
	string bundleUrlPostFix = "";
	bool hasGalvodexConnection = true;
    [HideInInspector]
    public ServiceData serviceData;
    [HideInInspector]
    public DbInitData dbinitData;
    [HideInInspector]
    public XMLData xmlData;
    [HideInInspector]
    public ConfigData configData;
    [HideInInspector]
    public LanguageData languageData;
    /// <summary>
    /// Outside Update, only SetLoadingState changes this value.
    /// </summary>
    DataLoadingState loadingState;
	int languageCounter = 0;
	int flagCounter = 0;
	/// <summary>
	/// Set in Awake and reset in Initialize. The Update timeout compares Time.time minus this value
	/// with downloadTimeout.
	/// </summary>
	float startTime;
	/// <summary>
	/// Set when the state reaches Done and cleared once the language data XML exists, so
	/// DoDataLoaded fires once for each time Done is reached.
	/// </summary>
	bool waitForDataXMLLang = false;

	public virtual void Awake()
	{
		// These four checks only log. Awake continues, and the checked fields still feed
		// GetProjectWebUrl.
		if (kUtils.StringEmpty(baseUrl))
		{
			BralaVel.Debug.LogError(kLogMessages.ERR_DATA_MISSING_BASEURL, this);
		}

		if (kUtils.StringEmpty(category))
		{
			BralaVel.Debug.LogError(kLogMessages.ERR_DATA_MISSING_CATEGORY, this);
		}

		if (kUtils.StringEmpty(subcategory))
		{
			BralaVel.Debug.LogError(kLogMessages.ERR_DATA_MISSING_SUBCATEGORY, this);
		}

		if (kUtils.StringEmpty(projectName))
		{
			BralaVel.Debug.LogError(kLogMessages.ERR_DATA_MISSING_PROJECTNAME, this);
		}

		// The clear comes after validation, so PrepareWebUrl below gets an empty string and
		// returns it unchanged, because its length check fails.
		baseUrl = "";
		authBaseUrl = "";

		loadTimeout = 999;
		downloadTimeout = 999;

		// An empty or null array leaves the scene's lightmaps as they are. Otherwise the whole
		// LightmapSettings.lightmaps array is replaced, one slot per texture, with only
		// lightmapColor filled.
		if (bundleLightMaps != null && bundleLightMaps.Length > 0)
		{
			LightmapData[] lightMaps = new LightmapData[bundleLightMaps.Length];
			for (int i = 0; i < bundleLightMaps.Length; i++)
			{
				LightmapData lightMapData = new LightmapData();
				lightMapData.lightmapColor = bundleLightMaps[i];
				lightMaps[i] = lightMapData;
			}
			LightmapSettings.lightmaps = lightMaps;
		}

		startTime = Time.time;

		if (kPlatform.IsEditor())
		{
			// Two "../" steps are prefixed, for example "Service/x" becomes "../../Service/x".
			kConstants.DIRECTORY_SERVICE_MODIFIED = AddUpperDirToPath(kConstants.DIRECTORY_SERVICE_RELATIVE, 2);
		}

		baseUrl = PrepareWebUrl(baseUrl);
		authBaseUrl = baseUrl;

		projectWebUrl = GetProjectWebUrl();

		serviceData = GetComponent<ServiceData>();
		dbinitData = GetComponent<DbInitData>();
		xmlData = GetComponent<XMLData>();
		languageData = GetComponent<LanguageData>();
		configData = GetComponent<ConfigData>();

		if (accessMode == DataAccessMode.Internal)
		{
			// Each scene InternalData is appended as a holder and merged at once. The merge sets
			// isLoaded, so Update does not merge it again. Serialized holders already in the array
			// are left for Update.
			InternalData[] internalData = FindObjectsOfType<InternalData>();

			for (var i = 0; i < internalData.Length; i++)
			{
				InternalDataHolderStruct iHolder = new InternalDataHolderStruct(internalData[i]);

				// Concat with ToArray allocates a new array on every append.
				internalDataHolders = internalDataHolders.Concat(new InternalDataHolderStruct[] { iHolder }).ToArray();

				MergeInternalData(iHolder);
			}
		}
	}

	/// <summary>
	/// Returns a boxed bool that is false when no LanguageData component was found.
	/// </summary>
	public virtual System.Object DefaultLanguageDataLoaded()
	{
		return (languageData) ? languageData.IsInitialized() : false;
	}

	public virtual void Update()
	{
		// In the Error state every frame stops coroutines and disables the component, returning
		// before any merge or state step.
		if (loadingState == DataLoadingState.Error)
		{
			StopAllCoroutines();
			SetEnabled(false);
			return;
		}
		else
		{
			// Holders queued through AddInternalData after Awake are merged here on the next
			// frame.
			for (var i = 0; i < internalDataHolders.Length; i++)
			{
				if (!internalDataHolders[i].isLoaded)
				{
					MergeInternalData(internalDataHolders[i]);
				}
			}
		}

		// Any active state other than None or Done counts toward the timeout. For example, with
		// startTime 10 and downloadTimeout 999, the check fires at Time.time 1009, since 999 <=
		// 999.
		if ((loadingState != DataLoadingState.None) && (loadingState != DataLoadingState.Done) && (downloadTimeout <= Time.time-startTime))
		{
			loadingState = DataLoadingState.Timeout;
			StopAllCoroutines();
			SetEnabled(false);
			kService.events.DoDataLoadTimeout();
			BralaVel.Debug.LogError(kLogMessages.ERR_DATA_LOADTIMEOUT, this);
			return;
		}

		// In the Service, DataXML and Dbinit states, IsInitialized is called each frame and its
		// result is discarded. Update itself never leaves these states.
		if (loadingState == DataLoadingState.Service)
		{
			serviceData.IsInitialized();
		}

		if (loadingState == DataLoadingState.DataXML)
		{
			xmlData.IsInitialized();
		}

		if (loadingState == DataLoadingState.Dbinit)
		{
			dbinitData.IsInitialized();
		}

		if (loadingState == DataLoadingState.DbinitLang)
		{
			if (languageData)
			{
				languageData.InitializingInProgress();
			}
		}

		// DefaultLanguageDataLoaded returns a boxed bool, so this moves to Testing only once
		// that value is true, that is, once the language data has finished.
		if (loadingState == DataLoadingState.DbinitLang && System.Object.Equals(DefaultLanguageDataLoaded(), true))
		{
			loadingState = DataLoadingState.Testing;
		}

		// Reached in the same frame as the DbinitLang check above when that check passes. Testing
		// lasts no full frame and goes straight to Done, starts the default language and stops
		// coroutines.
		if (loadingState == DataLoadingState.Testing)
		{
			loadingState = DataLoadingState.Done;

			waitForDataXMLLang = true;
			k.control.SetLanguage(kData.defaultLanguage);
			StopAllCoroutines();
		}

		// Checked every frame after Done, possibly in the same frame, until the current language's
		// dataXML is non-null.
		if (waitForDataXMLLang && kData.language.dataXML != null)
		{
			waitForDataXMLLang = false;
			k.events.DoDataLoaded();
		}
	}

	/// <summary>
	/// Loading starts only from None, so repeated calls after that run just base.Initialize.
	/// serviceData must be present, or StartCoroutine receives a call on null.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		if (loadingState == DataLoadingState.None)
		{
			languageCounter = 0;
			flagCounter = 0;

			startTime = Time.time;

			StartCoroutine(serviceData.LoadService());
		}
	}

	/// <summary>
	/// All five conditions are computed before they are combined, so each IsInitialized call runs
	/// even when an earlier result is false. The result is true only when both components report
	/// initialized, languages and flags are complete, and the state is Done.
	/// </summary>
	public virtual bool AllDataLoaded()
	{
		bool dbinitVar = serviceData.IsInitialized();
		bool serviceConfigVar = dbinitData.IsInitialized();
		bool languagesVar = AllLanguagesLoaded();
		bool flagsVar = AllFlagsLoaded();
		bool loadingStateVar = loadingState == DataLoadingState.Done;

		return dbinitVar && serviceConfigVar && languagesVar && flagsVar && loadingStateVar;
	}

	public virtual DataLoadingState GetLoadingState()
	{
		return loadingState;
	}

	public virtual void SetLoadingState(DataLoadingState _loadingState)
	{
		loadingState = _loadingState;
	}

	/// <summary>
	/// True for any reachability other than NotReachable. This shows only that a network route
	/// exists, not that a host answers.
	/// </summary>
	public virtual bool HasInternetConnection()
	{
		return TestInternetConnection();
	}

	public virtual bool HasGalvodexConnection()
	{
		return RenderPlayer.renderPlayer.HasGalvodex();
	}

	public virtual void TestGalvodexConnection()
	{
	}

	/// <summary>
	/// Returns the first matching config asset. When none matches, it returns a new empty TextAsset
	/// instead of null, so callers cannot use null to detect absence.
	/// </summary>
	public virtual TextAsset GetInternalConfigFile(string filename)
	{
		TextAsset result = new TextAsset();

		for (int i = 0; i < internalFiles.config.Length; i++)
		{
			if (kUtils.StringsEqual(filename, internalFiles.config[i].name, true))
			{
				result = internalFiles.config[i];
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Returns the first language entry whose id matches, or null. internalFiles.languages must be
	/// non-null.
	/// </summary>
	public virtual InternalFileLanguageStruct GetInternalLanguageFiles(string langId)
	{
		InternalFileLanguageStruct result = null;

		for (int i = 0; i < internalFiles.languages.Length; i++)
		{
			if (kUtils.StringsEqual(langId, internalFiles.languages[i].id, false))
			{
				result = internalFiles.languages[i];
				break;
			}
		}

		return result;
	}

	public virtual InternalFileSkinStruct GetInternalSkin(string skinId)
	{
		InternalFileSkinStruct result = null;

		for (int i = 0; i < internalFiles.skins.Length; i++)
		{
			if (kUtils.StringsEqual(skinId, internalFiles.skins[i].id, false))
			{
				result = internalFiles.skins[i];
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Only queues the data. The merge happens on the next Update because the new holder's isLoaded
	/// is still false.
	/// </summary>
	public virtual void AddInternalData(InternalData internalData)
	{
		InternalDataHolderStruct iHolder = new InternalDataHolderStruct(internalData);
		internalDataHolders = internalDataHolders.Concat(new InternalDataHolderStruct[] { iHolder }).ToArray();
	}

	/// <summary>
	/// Merges one holder into internalFiles. When an incoming service, dbinit or dataXML file is
	/// set it overwrites the current one, so the last merged holder wins. List assets are appended
	/// only if not already present by ==. Languages are matched by exact id with ==, so "EN" and
	/// "en" stay separate entries.
	/// </summary>
	void MergeInternalData(InternalDataHolderStruct iHolder)
	{
		int i = 0;
		int l = 0;

		if (iHolder != null)
		{
			// The flag is set before merging, so the holder is never merged twice even if a later
			// step throws.
			iHolder.isLoaded = true;
			InternalFileStruct iFiles = iHolder.internalData.internalFiles;

			if (iFiles.service) { internalFiles.service = iFiles.service; }
			if (iFiles.dbinit) { internalFiles.dbinit = iFiles.dbinit; }
			if (iFiles.dataXML) { internalFiles.dataXML = iFiles.dataXML; }

			for (i = 0; i < iFiles.skins.Length; i++)
			{
				if (!IsInArray(internalFiles.skins, iFiles.skins[i]))
				{
					internalFiles.skins = internalFiles.skins.Concat(new InternalFileSkinStruct[] { iFiles.skins[i] }).ToArray();
				}
			}

			for (i = 0; i < iFiles.audio.Length; i++)
			{
				if (!IsInArray(internalFiles.audio, iFiles.audio[i]))
				{
					internalFiles.audio = internalFiles.audio.Concat(new AudioClip[] { iFiles.audio[i] }).ToArray();
				}
			}

			for (i = 0; i < iFiles.music.Length; i++)
			{
				if (!IsInArray(internalFiles.music, iFiles.music[i]))
				{
					internalFiles.music = internalFiles.music.Concat(new AudioClip[] { iFiles.music[i] }).ToArray();
				}
			}

			for (i = 0; i < iFiles.images.Length; i++)
			{
				if (!IsInArray(internalFiles.images, iFiles.images[i]))
				{
					internalFiles.images = internalFiles.images.Concat(new Texture2D[] { iFiles.images[i] }).ToArray();
				}
			}

			for (i = 0; i < iFiles.texts.Length; i++)
			{
				if (!IsInArray(internalFiles.texts, iFiles.texts[i]))
				{
					internalFiles.texts = internalFiles.texts.Concat(new TextAsset[] { iFiles.texts[i] }).ToArray();
				}
			}

			for (i = 0; i < iFiles.config.Length; i++)
			{
				if (!IsInArray(internalFiles.config, iFiles.config[i]))
				{
					internalFiles.config = internalFiles.config.Concat(new TextAsset[] { iFiles.config[i] }).ToArray();
				}
			}

			// Example: merged "en" has audio [a1] and the incoming "en" has [a1, a2], so merged
			// "en" ends with [a1, a2]. An incoming "de" with no match is appended as the same
			// object, so later merges into it also change the source holder's entry.
			for (i = 0; i < iFiles.languages.Length; i++)
			{
				bool found = false;
				for (l = 0; l < internalFiles.languages.Length; l++)
				{
					if (iFiles.languages[i].id == internalFiles.languages[l].id)
					{
						found = true;
						
						if (iFiles.languages[i].service) { internalFiles.languages[l].service = iFiles.languages[i].service; }
						if (iFiles.languages[i].dbinit) { internalFiles.languages[l].dbinit = iFiles.languages[i].dbinit; }
						if (iFiles.languages[i].dataXML) { internalFiles.languages[l].dataXML = iFiles.languages[i].dataXML; }

						if (iFiles.languages[i].iconFlag) { internalFiles.languages[l].iconFlag = iFiles.languages[i].iconFlag; }
						if (iFiles.languages[i].largeFlag) { internalFiles.languages[l].largeFlag = iFiles.languages[i].largeFlag; }
						if (iFiles.languages[i].smallFlag) { internalFiles.languages[l].smallFlag = iFiles.languages[i].smallFlag; }

						for (int j = 0; j < iFiles.languages[i].audio.Length; j++)
						{
							if (!IsInArray(internalFiles.languages[l].audio, iFiles.languages[i].audio[j]))
							{
								internalFiles.languages[l].audio = internalFiles.languages[l].audio.Concat(new AudioClip[] { iFiles.languages[i].audio[j] }).ToArray();
							}
						}

						for (int j = 0; j < iFiles.languages[i].music.Length; j++)
						{
							if (!IsInArray(internalFiles.languages[l].music, iFiles.languages[i].music[j]))
							{
								internalFiles.languages[l].music = internalFiles.languages[l].music.Concat(new AudioClip[] { iFiles.languages[i].music[j] }).ToArray();
							}
						}

						for (int j = 0; j < iFiles.languages[i].images.Length; j++)
						{
							if (!IsInArray(internalFiles.languages[l].images, iFiles.languages[i].images[j]))
							{
								internalFiles.languages[l].images = internalFiles.languages[l].images.Concat(new Texture2D[] { iFiles.languages[i].images[j] }).ToArray();
							}
						}

						for (int j = 0; j < iFiles.languages[i].texts.Length; j++)
						{
							if (!IsInArray(internalFiles.languages[l].texts, iFiles.languages[i].texts[j]))
							{
								internalFiles.languages[l].texts = internalFiles.languages[l].texts.Concat(new TextAsset[] { iFiles.languages[i].texts[j] }).ToArray();
							}
						}
					}
				}

				if (!found)
				{
					internalFiles.languages = internalFiles.languages.Concat(new InternalFileLanguageStruct[] { iFiles.languages[i] }).ToArray();
				}
			}
		}
	}

	/// <summary>
	/// Linear scan using ==, which for Unity objects is Unity's equality. A null array counts as
	/// not containing the item.
	/// </summary>
	public virtual bool IsInArray(Texture2D[] array, Texture2D item)
	{
		if (array != null)
		{
			for (var i = 0; i < array.Length; i++)
			{
				if (array[i] == item)
				{
					return true;
				}
			}
		}
		else
		{
			array = new Texture2D[0];
		}

		return false;
	}

	public virtual bool IsInArray(TextAsset[] array, TextAsset item)
	{
		if (array != null)
		{
			for (var i = 0; i < array.Length; i++)
			{
				if (array[i] == item)
				{
					return true;
				}
			}
		}
		else
		{
			array = new TextAsset[0];
		}

		return false;
	}

	public virtual bool IsInArray(AudioClip[] array, AudioClip item)
	{
		if (array != null)
		{
			for (var i = 0; i < array.Length; i++)
			{
				if (array[i] == item)
				{
					return true;
				}
			}
		}
		else
		{
			array = new AudioClip[0];
		}

		return false;
	}

	/// <summary>
	/// Same scan for skin entries. These are reference types, so without an overloaded == operator
	/// a match means the same instance.
	/// </summary>
	public virtual bool IsInArray(InternalFileSkinStruct[] array, InternalFileSkinStruct item)
	{
		if (array != null)
		{
			for (var i = 0; i < array.Length; i++)
			{
				if (array[i] == item)
				{
					return true;
				}
			}
		}
		else
		{
			array = new InternalFileSkinStruct[0];
		}

		return false;
	}

	public virtual string GetBundleExternalDataUrl(string relativePath)
	{
		return GetBundleExternalDataUrl(relativePath, false);
	}

	public virtual string GetBundleExternalDataUrl(string relativePath, bool useOnlineUrl)
	{
		string result = "";

		if (useOnlineUrl && !kUtils.StringEmpty(onlineBundleUrl))
		{
			result = PrepareFileUrl(onlineBundleUrl.TrimEnd('/') + "/" + relativePath);
		}
		else
		{
			result = PrepareFileUrl(bundleUrl.TrimEnd('/') + "/" + relativePath);
		}

		return result;
	}

	public virtual string GetFileUrl(string relativePath, string langId)
	{
		return GetFileUrl(relativePath, langId, false);
	}

	/// <summary>
	/// langId must be non-null. It is trimmed and lowercased, and when empty no language folder is
	/// added. For example " EN " becomes "en", and the path becomes "languages/" plus
	/// GetUppercaseLanguageId("en") plus "/" plus relativePath.
	/// </summary>
	public virtual string GetFileUrl(string relativePath, string langId, bool useOnlineUrl)
	{
		string result = "";

		langId = langId.Trim().ToLower();

		if (kUtils.StringEmpty(langId))
		{
			result = GetFileUrl(relativePath, useOnlineUrl);
		}
		else
		{
			result = GetFileUrl("languages/" + LanguageData.GetUppercaseLanguageId(langId.Trim()) + "/" + relativePath, useOnlineUrl);
		}

		return result;
	}

	public virtual string GetFileUrl(string relativePath)
	{
		return GetFileUrl(relativePath, false);
	}

	/// <summary>
	/// The local projectId hides the field of the same name. Each branch picks a root by platform
	/// and bundle state, and every result, including relativePath returned unchanged, goes through
	/// the same kConverter chain at the end.
	/// </summary>
	public virtual string GetFileUrl(string relativePath, bool useOnlineUrl)
	{
		string projectId = "";
		string categoryId = "";
		string result = "";

		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
		{
			if (IsBundleScene())
			{
				if (!kUtils.HasProtocol(relativePath))
				{
					result = GetBundleExternalDataUrl(relativePath, useOnlineUrl);
				}
				else
				{
					result = relativePath;
				}
			}
			else
			{
				// Outside bundles the editor reads from the "External Data" folder under
				// Application.dataPath.
				result = PrepareFileUrl(Application.dataPath + "/External Data/" + relativePath);
			}
		}
		else
		if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (IsBundleScene())
			{
				if (!kUtils.HasProtocol(relativePath))
				{
					result = GetBundleExternalDataUrl(relativePath, useOnlineUrl);
				}
				else
				{
					result = relativePath;
				}
			}
			else
			{
				if (kUtils.HasProtocol(relativePath))
				{
					result = PrepareFileUrl(RemoveLastDirectoryFromPath(relativePath));
				}
				else
				{
					result = PrepareFileUrl(RemoveLastDirectoryFromPath(Application.dataPath) + "/" + relativePath);
				}
			}
		}
		else
		if (Application.platform == RuntimePlatform.WebGLPlayer)
		{
			// When dbinit carries both id and categoryId, the path climbs three levels from
			// Application.dataPath and then goes into categoryId/projectId.
			if (kJson.JsonContainsKey(kData.dbinit, "id") && kJson.JsonContainsKey(kData.dbinit, "categoryId") && Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
			{
				projectId = kJson.JsonToString(kData.dbinit["id"]);
				categoryId = kJson.JsonToString(kData.dbinit["categoryId"]);
				result = PrepareWebUrl(Application.dataPath + "/../../../" + categoryId + "/" + projectId + "/" + relativePath);
			}
			else
			if (kUtils.HasProtocol(relativePath))
			{
				result = PrepareWebUrl(relativePath);
			}
			else
			{
				result = PrepareWebUrl(Application.dataPath + "/" + relativePath);
			}
		}
		else
		{
			if (IsBundleScene())
			{
				if (!kUtils.HasProtocol(relativePath))
				{
					result = GetBundleExternalDataUrl(relativePath, useOnlineUrl);
				}
				else
				{
					result = relativePath;
				}
			}
			else
			{
				if (kUtils.HasProtocol(relativePath))
				{
					result = PrepareWebUrl(relativePath);
				}
				else
				{
					result = PrepareFileUrl(RemoveLastDirectoryFromPath(Application.dataPath) + "/" + relativePath);
				}
			}
		}

		return kConverter.ApplyParentsInUrl(kConverter.RemoveDoubleSlashes(kConverter.SpecialCharactersToASCII(result)));
	}

	/// <summary>
	/// Builds the same string as the three-argument GetFileUrl, with the same non-null requirement
	/// on langId.
	/// </summary>
	public virtual string GetProjectRelativeFileUrl(string relativePath, string langId, bool useOnlineUrl)
	{
		string result = "";

		langId = langId.Trim().ToLower();

		if (kUtils.StringEmpty(langId))
		{
			result = GetFileUrl(relativePath, useOnlineUrl);
		}
		else
		{
			result = GetFileUrl("languages/" + LanguageData.GetUppercaseLanguageId(langId.Trim()) + "/" + relativePath, useOnlineUrl);
		}

		return result;
	}

	public virtual string GetProjectRelativeFileUrl(string relativePath, string langId)
	{
		return GetProjectRelativeFileUrl(relativePath, langId, false);
	}

	public virtual string GetProjectRelativeFileUrl(string relativePath)
	{
		return GetProjectRelativeFileUrl(relativePath, "");
	}

	public virtual string GetBaseUrl()
	{
		string result = baseUrl;

		if (kUtils.StringEmpty(result))
		{
			if (kJson.JsonContainsKey(kData.dbinit, "settings/baseUrl"))
			{
				result = kJson.JsonToString(kData.dbinit["settings"]["baseUrl"]);
			}
			else
			if (kJson.JsonContainsKey(kData.service, "settings/baseUrl"))
			{
				result = kJson.JsonToString(kData.service["settings"]["baseUrl"]);
			}
		}

		if (result.Length > 0 && result[result.Length-1] == '/')
		{
			result = result.Remove(result.Length-1);
		}

		return result;
	}

    public virtual void SetBaseUrl(string _baseUrl)
    {
		if (_baseUrl.Length > 0 && _baseUrl[_baseUrl.Length-1] == '/')
		{
			baseUrl = _baseUrl.Remove(_baseUrl.Length-1);
		}
		else
		{
			baseUrl = _baseUrl;
		}

		if (baseUrl.Contains(kProtocols.PROTOCOL_APPDATAPATH))
		{
			baseUrl = PrepareFileUrl(Application.dataPath + "/" + baseUrl.Replace(kProtocols.PROTOCOL_APPDATAPATH, ""));
		}

		if (baseUrl.Contains(kProtocols.PROTOCOL_STREAMINGASSETSPATH))
		{
			baseUrl = Application.streamingAssetsPath + "/" + baseUrl.Replace(kProtocols.PROTOCOL_STREAMINGASSETSPATH, "");
		}
	}

	/// <summary>
	/// The first two fallbacks repeat those of GetBaseUrl, so the final GetBaseUrl call adds only
	/// the baseUrl field value.
	/// </summary>
	public virtual string GetAuthBaseUrl()
	{
		string result = authBaseUrl;

		if (kUtils.StringEmpty(result))
		{
			if (kJson.JsonContainsKey(kData.dbinit, "settings/baseUrl"))
			{
				result = kJson.JsonToString(kData.dbinit["settings"]["baseUrl"]);
			}
			else
			if (kJson.JsonContainsKey(kData.service, "settings/baseUrl"))
			{
				result = kJson.JsonToString(kData.service["settings"]["baseUrl"]);
			}
			else
			{
				result = GetBaseUrl();
			}
		}

		if (result.Length > 0 && result[result.Length-1] == '/')
		{
			result = result.Remove(result.Length-1);
		}

		return result;
	}

    public virtual void SetAuthBaseUrl(string _authBaseUrl)
    {
		if (_authBaseUrl.Length > 0 && _authBaseUrl[_authBaseUrl.Length-1] == '/')
		{
			authBaseUrl = _authBaseUrl.Remove(_authBaseUrl.Length-1);
		}
		else
		{
			authBaseUrl = _authBaseUrl;
		}

		if (authBaseUrl.Contains(kProtocols.PROTOCOL_APPDATAPATH))
		{
			authBaseUrl = PrepareFileUrl(Application.dataPath + "/" + authBaseUrl.Replace(kProtocols.PROTOCOL_APPDATAPATH, ""));
		}

		if (authBaseUrl.Contains(kProtocols.PROTOCOL_STREAMINGASSETSPATH))
		{
			authBaseUrl = Application.streamingAssetsPath + "/" + authBaseUrl.Replace(kProtocols.PROTOCOL_STREAMINGASSETSPATH, "");
		}
	}

	/// <summary>
	/// Changes the path only in the editor, outside bundles, with projectId set. For example
	/// projectId "42" and "img/a.png" give "(Project) 42/img/a.png".
	/// </summary>
	public virtual string GetProjectRelativePath(string relativePath)
	{
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
		{
			if (!IsBundleScene())
			{
				if (!kUtils.StringEmpty(projectId))
				{
					relativePath = "(Project) " + projectId + "/" + relativePath;
				}
			}
		}

		return relativePath;
	}

	public virtual string GetProjectWebUrl()
	{
		string result = baseUrl;

		if (result.LastIndexOf("/") != result.Length-1)
		{
			result += "/";
		}

		result += category + "/" + subcategory + "/" + projectName;

		return PrepareWebUrl(result);
	}

    /// <summary>
    /// When no DbInitData component exists, the string is dropped without notice.
    /// </summary>
    public virtual void SetPassedDbinitString(string jsonString)
    {
		if (dbinitData)
		{
			dbinitData.SetPassedDbinitString(jsonString);
		}
    }

	public virtual string PrepareWebUrl(string url)
	{
		if (url.Length > 0 && (url.IndexOf("file://") == -1 && url.IndexOf("http://") == -1 && url.IndexOf("https://") == -1))
		{
			url = "http://" + url;
		}

		return url;
	}

	public virtual string PrepareFileUrl(string url)
	{
		if (url.Length > 0 && (url.IndexOf("file://") == -1 && url.IndexOf("http://") == -1 && url.IndexOf("https://") == -1))
		{
			url = "file://" + url;
		}

		return url;
	}

	public virtual string GetCurrentProjectId()
	{
		return projectId;
	}

	public virtual string GetBundlePath()
	{
		return bundleUrl;
	}

    public virtual void SetBundlePath(string _bundleUrl)
    {
		bundleUrl = _bundleUrl;
	}

	public virtual string GetOnlineBundlePath()
	{
		return onlineBundleUrl;
	}

    public virtual void SetOnlineBundlePath(string _onlineBundleUrl)
    {
		onlineBundleUrl = _onlineBundleUrl;
	}

	public virtual string GetBundleUrlPostFix()
	{
		return bundleUrlPostFix;
	}

    public virtual void SetBundleUrlPostFix(string postFix)
    {
		bundleUrlPostFix = postFix;
	}

	public virtual bool IsBundleScene()
	{
		return !kUtils.StringEmpty(bundleUrl);
	}

	/// <summary>
	/// Requires kData.dbinit with settings.languages and a non-null kData.languages. It returns
	/// false on a count mismatch, a blank id or a missing dbinit for any language.
	/// </summary>
	bool AllDbinitLangLoaded()
	{
		bool result = true;

		if (kData.languages.Length != kData.dbinit["settings"]["languages"].Count)
		{
			result = false;

			return result;
		}

		for (int i = 0; i < kData.languages.Length; i++)
		{
			if (kData.languages[i].id.Trim() == "" || kData.languages[i].dbinit == null)
			{
				result = false;
				break;
			}
		}

		return result;
	}

	bool AllServiceLangLoaded()
	{
		bool result = true;

		if (kData.languages.Length != kData.dbinit["settings"]["languages"].Count)
		{
			result = false;

			return result;
		}

		for (int i = 0; i < kData.languages.Length; i++)
		{
			if (kData.languages[i].id.Trim() == "" || kData.languages[i].service == null)
			{
				result = false;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Unlike the two private checks above, it first returns false when dbinit or the language list
	/// is null.
	/// </summary>
	public virtual bool AllDataXMLLoaded()
	{
		bool result = true;

		if (kData.dbinit == null || kData.languages == null || kData.languages.Length != kData.dbinit["settings"]["languages"].Count)
		{
			result = false;

			return result;
		}

		for (int i = 0; i < kData.languages.Length; i++)
		{
			if (kData.languages[i].id.Trim() == "" || kData.languages[i].dataXML == null)
			{
				result = false;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Only the large and small flags are checked. An empty language list gives true.
	/// </summary>
	public virtual bool AllFlagsLoaded()
	{
		bool result = true;

		for (int i = 0; i < kData.languages.Length; i++)
		{
			if (kData.languages[i].flags.large == null || kData.languages[i].flags.small == null)
			{
				result = false;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// True only when counts match and every language has an id, dbinit, service data and both
	/// flags.
	/// </summary>
	bool AllLanguagesLoaded()
	{
		return AllDbinitLangLoaded() && AllServiceLangLoaded() && AllFlagsLoaded();
	}

	/// <summary>
	/// Cuts from the last "/" to the end. For example "/app/Game_Data" gives LastIndexOf 4 and l 9,
	/// so Remove(4, 10) leaves "/app". A trailing slash removes only itself, and a path without "/"
	/// is returned unchanged.
	/// </summary>
	string RemoveLastDirectoryFromPath(string path)
	{
		string result = path;

		if (!kUtils.StringEmpty(result))
		{
			if (result.IndexOf("/") > -1)
			{
				int l = result.Length-1 - result.LastIndexOf("/");
				result = result.Remove(result.LastIndexOf("/"), l+1);
			}
		}

		return result;
	}

	/// <summary>
	/// A leading "/" is joined to ".." without an extra slash. For example "/S" with count 2
	/// becomes "../S" and then "../../S".
	/// </summary>
	public virtual string AddUpperDirToPath(string relativePath, int count)
	{
		for (int i = 0; i < count; i++)
		{
			if (relativePath.IndexOf("/") != 0)
			{
				relativePath = "../" + relativePath;
			}
			else
			{
				relativePath = ".." + relativePath;
			}
		}

		return relativePath;
	}

	bool TestInternetConnection()
	{
		return (Application.internetReachability == NetworkReachability.NotReachable) ? false : true;
	}

	/// <summary>
	/// Lets the textures be stored with the component so Awake can restore them. Only lightmapColor
	/// is kept.
	/// </summary>
	public virtual void GetLightMaps()
	{
		bundleLightMaps = new Texture2D[LightmapSettings.lightmaps.Length];

		for (int i = 0; i < LightmapSettings.lightmaps.Length; i++)
		{
			bundleLightMaps[i] = LightmapSettings.lightmaps[i].lightmapColor;
		}
	}

	public virtual void OnSkinChanged()
	{
		k.skinManager.UpdateLanguageIcons();
	}

}

/// <summary>
/// Tracks the downloads for one language, with one PendingLanguageData slot per piece. The
/// constructor trims and lowercases the id, copies it into name, and throws on null.
/// </summary>
[System.Serializable]
public class PendingLanguageDataLoad
{
	public string name;
	public string langId = "";
	public PendingLanguageDataLoadStage stage;
	public PendingLanguageData dbinitData;
	public PendingLanguageData xmlData;
	public PendingLanguageData serviceData;
	public PendingLanguageData flagLargeData;
	public PendingLanguageData flagSmallData;
	public PendingLanguageData flagIconData;

	public PendingLanguageDataLoad(string _langId)
	{
		langId = _langId.Trim().ToLower();

		name = langId;
		stage = PendingLanguageDataLoadStage.None;
		dbinitData = new PendingLanguageData();
		xmlData = new PendingLanguageData();
		serviceData = new PendingLanguageData();
		flagLargeData = new PendingLanguageData();
		flagSmallData = new PendingLanguageData();
		flagIconData = new PendingLanguageData();
	}
}

/// <summary>
/// Holds one download's loaded flag, progress and WWW request. The DownloadStruct is private and
/// reached only through GetDownload and SetDownload.
/// </summary>
[System.Serializable]
public class PendingLanguageData
{
	public bool loaded;
	public float progress;
	public WWW www;
	DownloadStruct download;

	public virtual DownloadStruct GetDownload()
	{
		return download;
	}

	public virtual void SetDownload(DownloadStruct _download)
	{
		download = _download;
	}
}
