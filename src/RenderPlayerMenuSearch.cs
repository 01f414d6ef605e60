/*
 * Keyword search over projects for the current language. Changing keyword at runtime, or ticking
 * search, runs three passes: title, keyword and category. Each pass asks the language's search
 * data for matching ids, maps them to projects through the data manager and drops excluded ids.
 * Matches are appended by descending priority, with no project added twice. Per-language search
 * data components are created as children at Start. A synthetic category object can be queued so
 * that the broadcast each pass sends re-notifies it.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode]
public class RenderPlayerMenuSearchDataStruct {
	public string word;
	public RenderPlayerMenuProjectData[] projects = new RenderPlayerMenuProjectData[0];

	public RenderPlayerMenuSearchDataStruct() {
	}

	public RenderPlayerMenuSearchDataStruct(string _word, RenderPlayerMenuProjectData _project) {
		word = _word;
		AddProject(_project);
	}

	/// <summary>
	/// Duplicates are detected by reference and ignored, so adding the same project twice leaves
	/// one entry.
	/// </summary>
	public virtual void AddProject(RenderPlayerMenuProjectData _project) {
		bool exists = false;
		for(int i = 0; i < projects.Length; i++) {
			if(projects[i] == _project) {
				exists = true;
				break;
			}
		}
		if(!exists) {
			projects = projects.Concat(new RenderPlayerMenuProjectData[]{ _project }).ToArray();
		}
	}
}

[System.Serializable]
public class RenderPlayerMenuSearch : MonoBehaviour {

	[HideInInspector]
	public string additionalProperties;

	public string keyword;

	public string languageId = "hu";

	public int minimumKeywordLength = 2;

	public int maximumExpandedProjectCount = 12;

	public bool search;

	public string[] excludedProjectIds = new string[0];

	public RenderPlayerMenuProjectData[] searchResults = new RenderPlayerMenuProjectData[0];

	public RenderPlayerMenuSearchData[] languageData = new RenderPlayerMenuSearchData[0];

	public RenderPlayerMenuSearchData serializeSearchData;

	/// <summary>
	/// Set from keyword in Awake so the first Update does not search for the starting keyword.
	/// </summary>
	protected string lastKeyword;

	protected RenderPlayerMenuDataManager renderPlayerMenuDataManager;

	protected RenderPlayerMenuProjectData[] tempSearchResults = new RenderPlayerMenuProjectData[0];

	protected RenderPlayerMenuSearchData currentSearchData;

	protected GameObject queuedSyntheticCategory;

	public virtual void SetRenderPlayerMenuDataManager(RenderPlayerMenuDataManager _renderPlayerMenuDataManager)
	{
		renderPlayerMenuDataManager = _renderPlayerMenuDataManager;
	}

	public virtual void Awake()
	{
		if(Application.isPlaying)
		{
			lastKeyword = keyword;
		}
		if(!renderPlayerMenuDataManager)
		{
			GetRenderPlayerMenuDataManager();
		}
	}

	public virtual void GetRenderPlayerMenuDataManager()
	{
		renderPlayerMenuDataManager = FindObjectOfType<RenderPlayerMenuDataManager>();
	}

	public virtual void Start()
	{
		UpdateLanguageData();
	}

	public virtual void Update()
	{
		// Keyword changes only trigger searches in play mode; an empty keyword clears the results
		// instead of searching.
		if(Application.isPlaying && lastKeyword != keyword)
		{
			if(keyword != "")
			{
				Search(keyword);
			}
			else
			{
				searchResults = new RenderPlayerMenuProjectData[0];
			}
			lastKeyword = keyword;
		}
		if(search)
		{
			Search();
			search = false;
		}
		// Object-reference flag: assigning a search data component serializes it once through the
		// data manager, then the field is cleared.
		if(serializeSearchData)
		{
			renderPlayerMenuDataManager.DoSerializeObject(serializeSearchData);
			serializeSearchData = null;
		}
	}

	public virtual void Search()
	{
		Search(keyword);
	}

	/// <summary>
	/// Results accumulate across the three passes and duplicates are skipped, so title matches
	/// appear before keyword matches, which come before category-only matches.
	/// </summary>
	public virtual void Search(string keyword)
	{
		searchResults = new RenderPlayerMenuProjectData[0];

		Search(keyword, RenderPlayerMenuSearchType.Title);
		Search(keyword, RenderPlayerMenuSearchType.Keyword);
		Search(keyword, RenderPlayerMenuSearchType.Category);
	}

	public virtual void Search(string keyword, RenderPlayerMenuSearchType searchType)
	{
		int i;
		int j;
		tempSearchResults = new RenderPlayerMenuProjectData[0];
		// Returns null for a language without search data; the pass then finds nothing but still
		// broadcasts and merges.
		currentSearchData = GetSearchData(languageId);
		if(currentSearchData)
		{
			keyword = keyword.ToLower();
			currentSearchData.CreateSearchData(false);
			string[] searchResultIds = currentSearchData.FindProjectId(keyword, searchType);
			if(searchResultIds.Length > 0)
			{
				for(i = 0; i < searchResultIds.Length; i++)
				{
					RenderPlayerMenuProjectData projectData = renderPlayerMenuDataManager.GetProject(searchResultIds[i]);
					if(searchResultIds[i] != null && searchResultIds[i] != "" && projectData != null && !IsStringInArray(projectData.id, excludedProjectIds))
					{
						tempSearchResults = tempSearchResults.Concat(new RenderPlayerMenuProjectData[]{ projectData }).ToArray();
					}
				}
			}
		}

		if(Application.isPlaying && (renderPlayerMenuDataManager != null))
		{
			// Sent to the manager's GameObject and its children before this pass's matches are
			// merged into searchResults.
			renderPlayerMenuDataManager.gameObject.BroadcastMessage("OnVisibilityUpdate", null, SendMessageOptions.DontRequireReceiver);
		}

		// Appends from priority 5 down to 0, keeping the found order within a priority; e.g. found
		// priorities 3, 5, 3 give 5, 3, 3. Projects with priority outside 0 to 5 are never added.
		for(j = 5; j >= 0; j--)
		{
			for(i = 0; i < tempSearchResults.Length; i++)
			{
				if(tempSearchResults[i].priority == j && !IsProjectDataInArray(tempSearchResults[i], searchResults))
				{
					searchResults = searchResults.Concat(new RenderPlayerMenuProjectData[]{ tempSearchResults[i] }).ToArray();
				}
			}
		}
	}

	/// <summary>
	/// Stores the object and returns; it is only notified when an OnVisibilityUpdate broadcast
	/// arrives. The queue is not cleared, so every later broadcast notifies it again.
	/// </summary>
	public virtual void UpdateSyntheticCategoryVisibility(GameObject syntheticCategory)
	{
		queuedSyntheticCategory = syntheticCategory;
	}

	public virtual void OnVisibilityUpdate()
	{
		SyntheticCategoryVisibilityUpdate();
	}

	public virtual void SyntheticCategoryVisibilityUpdate()
	{
		if(queuedSyntheticCategory)
		{
			queuedSyntheticCategory.SendMessage("UpdateProjectVisibility", null, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Compares by id, not by reference.
	/// </summary>
	public virtual bool IsProjectDataInArray(RenderPlayerMenuProjectData projectData, RenderPlayerMenuProjectData[] array)
	{
		for(int i = 0; i < array.Length; i++)
		{
			if(projectData.id == array[i].id)
			{
				return true;
			}
		}
		return false;
	}

	public virtual bool IsStringInArray(string id, string[] array)
	{
		for(int i = 0; i < array.Length; i++)
		{
			if(id == array[i])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Creates a child search data object for each language in the source that has none yet; needs
	/// the manager found in Awake or set earlier.
	/// </summary>
	public virtual void UpdateLanguageData()
	{
		if(renderPlayerMenuDataManager)
		{
			for(int i = 0; i < renderPlayerMenuDataManager.source.languages.Length; i++)
			{
				if(!GetSearchData(renderPlayerMenuDataManager.source.languages[i]))
				{
					CreateLanguageData(renderPlayerMenuDataManager.source.languages[i]);
				}
			}
		}
	}

	public virtual void CreateLanguageData(string _languageId)
	{
		GameObject dataGameObject = new GameObject("searchData_" + _languageId);
		dataGameObject.transform.parent = transform;
		RenderPlayerMenuSearchData newData = dataGameObject.AddComponent<RenderPlayerMenuSearchData>();
		newData.languageId = _languageId;
		languageData = languageData.Concat(new RenderPlayerMenuSearchData[] { newData }).ToArray();
	}

	/// <summary>
	/// Checks the cached current data first; when the language has changed the cache misses and the
	/// array is searched.
	/// </summary>
	public virtual RenderPlayerMenuSearchData GetSearchData(string languageId)
	{
		if(currentSearchData && currentSearchData.languageId == languageId)
		{
			return currentSearchData;
		}
		for(int i = 0; i < languageData.Length; i++)
		{
			if(languageData[i].languageId == languageId)
			{
				return languageData[i];
			}
		}
		return null;
	}

	public virtual int LevenshteinDistance(string s, string t)
	{
		// degenerate cases
		if (s.Length == 0) return t.Length;
		if (t.Length == 0) return s.Length;

		// Cheapest of dropping s's first character, dropping t's first character, or pairing both
		// first characters at cost 1 only when they differ; e.g. "ab" vs "b" gives min(0+1, 2+1,
		// 1+1) = 1.
		return Mathf.Min(new int[]{
			LevenshteinDistance(s.Substring(1), t) + 1,
			LevenshteinDistance(t.Substring(1), s) + 1,
			LevenshteinDistance(s.Substring(1), t.Substring(1)) + ((s[0] == t[0]) ? 0 : 1)
		});
	}

	public virtual void OnReady()
	{
		languageId = kGlobals.languageId;
	}

	/// <summary>
	/// The new language id is read from the second element; the next search then uses that
	/// language's data.
	/// </summary>
	public virtual void OnLanguageChanged(object[] _params)
	{
		string currentLanguageId = System.Convert.ToString(_params[1]);
		languageId = currentLanguageId;
	}
}
