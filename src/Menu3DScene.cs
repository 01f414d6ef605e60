/*
 * Turns menu scenes into a per-language word index and answers keyword searches from it.
 * Menu3DScene copies titles, tags, languages, icons and categories out of its project data.
 * Menu3DSearch owns one Menu3DSearchData child per manager language and runs a search when its
 * keyword changes or its search flag is set. Menu3DSearchData splits scene titles and tags into
 * lowercased words in an array of word-to-scenes entries, indexed by a hashtable that must be
 * rebuilt whenever it is empty. It can also add each word minus its last character, so shorter
 * partial words match too. A query of several words returns the scenes common to every word it
 * finds.
 */
using System.Collections;
using System.Linq;

using UnityEngine;

using Debug = UnityEngine.Debug;

[System.Serializable]
[ExecuteInEditMode]
public class Menu3DScene : Menu3DElement {

	#region public properties

	/// <summary>
	/// Set from projectData.priority rounded down by UpdateData.
	/// </summary>
	public int priority = 0;
	public WWW wwwImage = null;

	public RenderPlayerMenuProjectData projectData = null;

	/// <summary>
	/// Filled only by UpdateData, and read by HasLanguage and HasIcon with the icons array below.
	/// </summary>
	public Menu3DManagerLanguageStruct[] languages = new Menu3DManagerLanguageStruct[0];
	public Menu3DManagerIconStruct[] icons = new Menu3DManagerIconStruct[0];
	public Menu3DCategory[] categories = new Menu3DCategory[0];
	
	#endregion public properties

	#region mono behavior methods

	public override void Awake () {
	
		base.Awake ();
	}
	
	// Use this for initialization
	public override void Start () {

		base.Start ();
	}
	
	public override void Update () {

		base.Update ();
	}
	
	#endregion mono behavior methods

	#region public methods

	/// <summary>
	/// Rebuilds every copied field from projectData, so anything set by hand on these fields is
	/// replaced on each call. Each array is reset to empty first, so calling this twice gives the
	/// same result and no duplicates.
	/// </summary>
	public override void UpdateData () {

		int i = 0;

		if(projectData) {

			this.id = projectData.id;

			// titles
			this.title = new Menu3DElementLanguageData[0];
			// Titles store the label's GetText result while tags below store GetRawText, so the
			// two arrays can hold differently processed text.
			for(i = 0; i < projectData.titles.Length; i++) {
				
				this.title = this.title.Concat(new Menu3DElementLanguageData[] {
					new Menu3DElementLanguageData(projectData.titles[i].id, projectData.titles[i].label.GetText())
				}).ToArray();
			}

			// tags
			this.tags = new Menu3DElementLanguageData[0];
			for(i = 0; i < projectData.keywords.Length; i++) {
				
				this.tags = this.tags.Concat(new Menu3DElementLanguageData[] {
					new Menu3DElementLanguageData(projectData.keywords[i].id, projectData.keywords[i].label.GetRawText())
				}).ToArray();
			}

			this.image = projectData.image;
			// Floors the value, so 2.7 becomes 2 and -0.5 becomes -1.
			this.priority = Mathf.FloorToInt(projectData.priority);

			// languages
			this.languages = new Menu3DManagerLanguageStruct[0];
			Menu3DManagerLanguageStruct language = null;
			for(i = 0; i < projectData.languages.Length; i++) {
			
				// Ids the manager cannot resolve come back null and are skipped, so this array can
				// be shorter than projectData.languages; the icon loop below does the same.
				language = manager.GetLanguageStruct(projectData.languages[i]);
				if(language != null) {
				
					this.languages = this.languages.Concat(new Menu3DManagerLanguageStruct[] {
						language
					}).ToArray();
				}
			}

			// icons
			this.icons = new Menu3DManagerIconStruct[0];
			Menu3DManagerIconStruct icon = null;
			for(i = 0; i < projectData.icons.Length; i++) {
			
				icon = manager.GetIconStruct(projectData.icons[i]);
				if(icon != null) {
				
					this.icons = this.icons.Concat(new Menu3DManagerIconStruct[] {
						icon
					}).ToArray();
				}
			}
			
			// synthetic categories
			this.categories = new Menu3DCategory[0];
			Menu3DCategory category = null;
			for(i = 0; i < projectData.syntheticCategories.Length; i++) {
			
				// Null category references are skipped before lookup, and so are categories the
				// manager cannot find.
				if(projectData.syntheticCategories[i]) {
				
					category = manager.FindSyntheticCategory(projectData.syntheticCategories[i]); 
					if(category) {
					
						this.categories = this.categories.Concat(new Menu3DCategory[] {
							category
						}).ToArray();
					}
				}
			}
		} else {

			// Without project data only this log happens, and all fields keep their previous
			// values.
			Debug.Log("!projectData - " + gameObject.name);
		}
	}
	
	// determines whether this scene (or scene category) has the specified language or not
	public virtual bool HasLanguage(string languageId) {
	
		int i = 0;
		// Linear scan with an exact, case-sensitive string comparison; an empty languages array
		// always gives false.
		for(i = 0; i < this.languages.Length; i++) {
		
			if(this.languages[i].id == languageId) {
			
				return true;
			}
		}
		return false;
	}
	
	// determines whether this scene (or scene category) has the specified icon or not
	public virtual bool HasIcon(string iconId) {
	
		int i = 0;
		for(i = 0; i < this.icons.Length; i++) {
		
			if(this.icons[i].id == iconId) {
			
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// These three calls only log and change nothing; GetImagePath always returns an empty string.
	/// </summary>
	public virtual void LoadImage(string imageUrl) {
	
		Debug.Log("deprecated - LoadImage()");
	}
	public virtual string GetImagePath() {
	
		Debug.Log("deprecated - GetImagePath()");
		return "";
	}
	
	public virtual void AddCategory(Menu3DCategory category) {
		
		Debug.Log("deprecated - AddCategory(" + category.name + ")");
	}
	
	#endregion public methods

	#region editor visualization

	public virtual void OnDrawGizmos() {
	}

	#endregion editor visualization
}

[System.Serializable]
public class Menu3DSearchDataStruct {
	
	public string word;
	public Menu3DScene[] scenes = null;
	
	/// <summary>
	/// The scenes array is created before AddScene, which loops over it, so every entry starts with
	/// exactly one scene.
	/// </summary>
	public Menu3DSearchDataStruct(string _word, Menu3DScene _scene) {
		
		scenes = new Menu3DScene[0];
		
		word = _word;
		AddScene(_scene);
	}
	
	public virtual void AddScene(Menu3DScene _scene) {
		
		int i = 0;
		bool sceneExists = false;
		// Duplicates are detected with ==, so adding the same scene twice for a word keeps one
		// copy.
		for(i = 0; i < scenes.Length; i++) {
		
			if(scenes[i] == _scene) {
		
				sceneExists = true;
				break;
			}
		}
		if(!sceneExists) {
			
			scenes = scenes.Concat(new Menu3DScene[] {
				_scene
			}).ToArray();
		}
	}
}

[System.Serializable]
[ExecuteInEditMode]
public class Menu3DSearch : MonoBehaviour {
	
	#region public properties
	
	[HideInInspector]
	public string additionalProperties;
	
	public string languageId = "hu";
	public string keyword;
	
	/// <summary>
	/// Read by Menu3DSearchData.AddSearchData: only words at least this long get a shorter partial
	/// word added.
	/// </summary>
	public int minimumKeywordLength = 2;
	
	/// <summary>
	/// Words already matching this many scenes or more are not shortened during expansion.
	/// </summary>
	public int maximumExpandedSceneCount = 12;
	
	/// <summary>
	/// One-shot trigger: Update runs a search and clears the flag in the same frame.
	/// </summary>
	public bool search = false;
	public Menu3DScene[] searchResults = new Menu3DScene[0];
	
	public Menu3DSearchData[] languageData = new Menu3DSearchData[0];
	
	#endregion public properties
	
	#region protected properties
	
	protected string lastKeyword;
	protected Menu3DManager manager = null;
	
	protected Menu3DSearchData currentSearchData = null;
	#endregion protected properties
	
	#region mono behavior methods
	
	// Use this for initialization
	public virtual void Start () {

		UpdateLanguageData();
	}
	
	public virtual void Update () {

		if(search) {
		
			Search();
			search = false;
		}

		// Runs a search once per keyword change; lastKeyword starts null, so the first Update
		// searches even for an empty keyword.
		if(lastKeyword != keyword) {
		
			Search(keyword);
			lastKeyword = keyword;
		}
	}
	
	#endregion mono behavior methods
	
	#region public methods
	
	public virtual void Search() {
	
		Search(this.keyword);
	}
	
	public virtual void Search(string keyword) {
		
		int i = 0;
		// Results are cleared first, so an unknown language leaves an empty result array.
		searchResults = new Menu3DScene[0];
		
		// Also caches the chosen data, so GetSearchData returns it straight away on the next
		// search in the same language.
		currentSearchData = GetSearchData(languageId);
		if(currentSearchData) {
			
			// the search keyword is not case sensitive
			keyword = keyword.ToLower();
			
			// we need to update the search data as we expand
			currentSearchData.CreateSearchData(false);

			// Null entries in the found scenes are dropped while copying into searchResults;
			// foundSceneNames only collects names and is not used afterwards.
			Menu3DScene[] foundScenes = currentSearchData.FindScene(keyword);
			
			string foundSceneNames = "";
			if(foundScenes != null) {
			
				for(i = 0; i < foundScenes.Length; i++) {
				
					if(foundScenes[i]) {
						
						foundSceneNames += foundScenes[i].name + " ";
						
						searchResults = searchResults.Concat(new Menu3DScene[] {
							foundScenes[i]
						}).ToArray();
					}
				}
			}
		}
	}
	
	public virtual void UpdateLanguageData() {

		int i = 0;
		if(!manager) {

			manager = GameObject.FindObjectOfType<Menu3DManager>();
		}
		// Adds a data object only for languages that lack one, so repeated calls create no
		// duplicates.
		for(i = 0; i < manager.languages.Length; i++) {
		
			if(!GetSearchData(manager.languages[i].id)) {

				CreateLanguageData(manager.languages[i].id);
			}
		}
	}
	
	public virtual void CreateLanguageData(string _languageId) {
		
		// Each language gets a child GameObject holding its own word index.
		GameObject searchDataObject = new GameObject();
		searchDataObject.name = "searchData_" + _languageId;
		searchDataObject.transform.parent = transform;
		
		Menu3DSearchData newLanguageData = searchDataObject.AddComponent<Menu3DSearchData>();
		newLanguageData.languageId = _languageId;
		
		this.languageData = this.languageData.Concat(new Menu3DSearchData[] {
			newLanguageData
		}).ToArray();
	}
	
	public virtual Menu3DSearchData GetSearchData(string languageId) {
		
		int i = 0;
		
		// Checks the cached current data before scanning the array; returns null when no entry has
		// this language.
		if(currentSearchData && currentSearchData.languageId == languageId) {
		
			return currentSearchData;
		}
		
		for(i = 0; i < languageData.Length; i++) {
		
			if(languageData[i].languageId == languageId) {
			
				return languageData[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Edit distance by plain recursion on the first characters: drop one from s, drop one from t,
	/// or match or substitute both. For example "cat" and "cut" gives 1, because only the middle
	/// letters differ.
	/// </summary>
	public virtual int LevenshteinDistance(string s, string t) {
		
		if (s.Length == 0)
			return t.Length;
		
		if (t.Length == 0)
			return s.Length;
		
		// The second term passes the arguments swapped; the distance is symmetric, so this still
		// counts as dropping the first character of t.
		return Mathf.Min(new int[] {
			LevenshteinDistance(s.Substring(1), t) + 1,
			LevenshteinDistance(t.Substring(1), s) + 1,
			LevenshteinDistance(s.Substring(1), t.Substring(1)) + (s[0] == t[0] ? 0 : 1)
		});
	}
	
	#endregion public methods
}

[System.Serializable]
[ExecuteInEditMode]
public class Menu3DSearchData : MonoBehaviour {
	
	#region public properties
	
	[HideInInspector]
	public string additionalProperties;
	
	/// <summary>
	/// Inspector trigger for a forced rebuild; the expand flags below are handled in the same
	/// Update.
	/// </summary>
	public bool createSearchData = false;
	
	/// <summary>
	/// When autoExpandSearchData is also set, expansion runs again every frame until
	/// ExpandSearchData clears the auto flag.
	/// </summary>
	public bool expandSearchData = false;
	public bool autoExpandSearchData = false;
	
	public bool fullExpandSearchData = false;
	
	public int searchDataSize = 0;
	
	#endregion public properties
	
	#region protected properties
	
	protected Menu3DManager manager = null;
	protected Menu3DSearch search = null;
	
	protected int searchDataIndex = 0;
	protected int searchDataLength = 0;
	
	#endregion protected properties
	
	#region mono behavior methods
	
	// Use this for initialization
	public virtual void Start () {
	}
	
	public virtual void Update () {
	
		if(createSearchData) {
		
			CreateSearchData(true);
			createSearchData = false;
		}
		
		if(fullExpandSearchData) {
		
			FullExpandSearchData();
			fullExpandSearchData = false;
		}
		
		if(expandSearchData) {
			
			ExpandSearchData();
			if(!autoExpandSearchData) {
			
				expandSearchData = false;
			}
		}
		
		// Exposes the current entry count on each frame.
		searchDataSize = searchData.Length;
	}
	
	#endregion mono behavior methods
	
	#region public methods
	
	/// <summary>
	/// Expands the index in steps of searchDataExpansionSize entries starting at searchDataIndex,
	/// so a large index can be spread over frames.
	/// </summary>
	public virtual void ExpandSearchData() {
	
		int i = 0;
		if(!search) {

			search = GameObject.FindObjectOfType<Menu3DSearch>();
		}
		
		// The length is saved before the loop because AddSearchData can append new shorter words,
		// which grows the array while it is being walked.
		searchDataLength = searchData.Length;
		int searchDataEndIndex = searchDataIndex + searchDataExpansionSize;
		
		if(searchDataEndIndex > searchDataLength) {
		
			searchDataEndIndex = searchDataLength;
		}
		
		// Entries too short or shared by too many scenes do no work, so the window grows by one
		// for each, up to the current array end.
		for(i = searchDataIndex; i < searchDataEndIndex; i++) {
		
			// if the word is too short, extend the index ends
			if(!AddSearchData(searchData[i]) && searchDataEndIndex < searchData.Length) {
		
				searchDataEndIndex ++;
			}
		}
		
		searchDataIndex = searchDataEndIndex;
		// Stops only when a call appended no new entries and reached the end. For example with 25
		// entries and index 20, the end is clipped to 25; if nothing was added, auto expansion
		// stops and the index goes back to 0.
		if(searchDataLength == searchData.Length && searchDataEndIndex == searchDataLength) {
			
			autoExpandSearchData = false;
			searchDataIndex = 0;
		}
	}
	
	public virtual bool AddSearchData(Menu3DSearchDataStruct searchData) {
		
		int i = 0;
		if(!search) {

			search = GameObject.FindObjectOfType<Menu3DSearch>();
		}

		// Example with a minimum of 2: "planet" adds "plane" for each of its scenes, while a
		// one-letter word or a word with 12 or more scenes returns false and adds nothing.
		if(searchData.word.Length >= search.minimumKeywordLength && searchData.scenes.Length < search.maximumExpandedSceneCount) {

			// trim out the last character of the word
			string newWord = searchData.word.Substring(0, (searchData.word.Length - 1));
			
			// New entries are only appended, so the entry being read stays at its index.
			for(i = 0; i < searchData.scenes.Length; i++) {
			
				AddSearchData(newWord, searchData.scenes[i]);
			}
			
			return true;
		} else {
		
			return false;
		}
	}
	
	/// <summary>
	/// One pass over the array as it grows, so added words are shortened again in the same call,
	/// down to the minimum length.
	/// </summary>
	public virtual void FullExpandSearchData() {
	
		int i = 0;
		for(i = 0; i < searchData.Length; i++) {
		
			AddSearchData(searchData[i]);
		}
	}
	
	public virtual Menu3DScene[] FindScene(string keyword) {
		
		int i = 0;
		// The hashtable is rebuilt from the array when empty, so lookups work after the array
		// alone was restored.
		if(searchDataIndexTable.Count == 0) {
		
			InitSearchTable();
		}
		// The keyword is split only on single spaces, so double spaces give empty words, which are
		// looked up like any other word.
		string[] keywords = keyword.Split(new char[] { ' ' });
		
		Menu3DScene[] allFoundScenes = new Menu3DScene[0];
		for(i = 0; i < keywords.Length; i++) {
		
			// Words missing from the index are skipped and do not narrow the result.
			if(searchDataIndexTable.Contains(keywords[i])) {
			
				int searchDataIndex = System.Convert.ToInt32(searchDataIndexTable[keywords[i]]);
				Menu3DSearchDataStruct singleSearchData = searchData[searchDataIndex];
				
				// An empty intersection counts as no result yet, so a later matching word starts
				// over with its own scene list; a first match returns the entry's own array, not a
				// copy.
				if(allFoundScenes.Length != 0) {
				
					allFoundScenes = GetSceneArraySection(allFoundScenes, singleSearchData.scenes);
				} else {
			
					allFoundScenes = singleSearchData.scenes;
				}
			}
		}
		return allFoundScenes;
	}
	
	/// <summary>
	/// Keeps scenes1 order and drops scenes not in scenes2; the break stops repeats in scenes2 from
	/// adding a scene twice. For example [A,B,C] with [C,A] gives [A,C].
	/// </summary>
	public virtual Menu3DScene[] GetSceneArraySection(Menu3DScene[] scenes1, Menu3DScene[] scenes2) {
		
		int i = 0;
		int j = 0;
		Menu3DScene[] commonScenes = new Menu3DScene[0];
		for(i = 0; i < scenes1.Length; i++) {
			
			for(j = 0; j < scenes2.Length; j++) {
		
				if(scenes1[i] == scenes2[j]) {
		
					commonScenes = commonScenes.Concat(new Menu3DScene[] {
						scenes1[i]
					}).ToArray();
					break;
				}
			}
		}
		return commonScenes;
	}
	
	public virtual void InitSearchTable() {
		
		int i = 0;
		searchDataIndexTable.Clear();
		
		for(i = 0; i < searchData.Length; i++) {
			
			// When a word occurs more than once, the later index wins.
			if(!searchDataIndexTable.Contains(searchData[i].word)) {
			
				searchDataIndexTable.Add(
					searchData[i].word,
					i
				);
			} else {
		
				searchDataIndexTable[searchData[i].word] = i;
			}
		}
	}
	
	public virtual void CreateSearchData() {
		
		CreateSearchData(false);
	}
	
	public virtual void CreateSearchData(bool forceCreation) {
		
		int i = 0;
		int j = 0;
		
		// only for empty search data
		if(searchData.Length == 0 || forceCreation) {
			
			// Rebuilding needs the manager's scenes, so it is found here on first use.
			if(!manager) {
			
				manager = GameObject.FindObjectOfType<Menu3DManager>();
			}
			
			// Both the array and its index are cleared together so that indexes in the table
			// always match array positions.
			searchData = new Menu3DSearchDataStruct[0];
			searchDataIndexTable.Clear();
			
			int languageIndex = manager.GetLanguageIndex(languageId);
			
			// Titles are added before tags for each scene, so a scene's title words get array
			// entries first.
			for(i = 0; i < manager.scenes.Length; i++) {
				
				// titles
				string title = manager.scenes[i].GetTitle(languageId);
				if(!string.IsNullOrEmpty(title)) {
					
					// Splitting after TrimWord leaves empty strings between neighbouring
					// separators; those are skipped below.
					title = TrimWord(title);
					string[] titleWords = title.Split(new char[] { ' ' });
					
					for(j = 0; j < titleWords.Length; j++) {
						
						if(titleWords[j] != "") {
						
							AddSearchData(
								titleWords[j],
								manager.scenes[i]
							);
						}
					}
				}
				
				// tags
				string tags = manager.scenes[i].GetTags(languageId);
				if(!string.IsNullOrEmpty(tags)) {
					
					tags = TrimWord(tags);
					string[] tagWords = tags.Split(new char[] { ' ' });
					
					for(j = 0; j < tagWords.Length; j++) {
						
						// Tag words also lose quotes, spaces and line breaks at their ends before
						// being added.
						tagWords[j] = tagWords[j].Trim(new char[] { '"', '”', ' ', '\n', '\r' });
						if(tagWords[j] != "") {
						
							AddSearchData(
								tagWords[j],
								manager.scenes[i]
							);
						}
					}
				}
			}
		}
	}
	
	public virtual void AddSearchData(string word, Menu3DScene scene) {
		
		// The hashtable is not serialized, so it is rebuilt from the array when empty.
		if(searchDataIndexTable.Count == 0 && searchData.Length > 0) {
		
			InitSearchTable();
		}
		
		// if the index table has the item
		if(searchDataIndexTable.Contains(word)) {
			
			// the search data index
			int searchDataIndex = System.Convert.ToInt32(searchDataIndexTable[word]);
			
			searchData[searchDataIndex].AddScene(scene);
		}
		// if not, create
		else {
			
			// New words are appended at the end, so the stored index is the last array position.
			Menu3DSearchDataStruct newSearchData = new Menu3DSearchDataStruct(word, scene);
			searchData = searchData.Concat(new Menu3DSearchDataStruct[] {
				newSearchData
			}).ToArray();
			
			// save index
			searchDataIndexTable.Add(word, (searchData.Length - 1));
		}
	}
	
	/// <summary>
	/// Turns brackets, dashes, commas, periods, some quote and angle marks and the degree sign into
	/// spaces, maps superscript and subscript signs and digits to plain ones, and lowercases the
	/// result. For example "H₂O (water)" becomes "h2o  water ".
	/// </summary>
	public virtual string TrimWord(string word) {
		
		word = word.Replace("(", " ");
		word = word.Replace(")", " ");
		word = word.Replace("[", " ");
		word = word.Replace("]", " ");
		word = word.Replace("-", " ");
		word = word.Replace("–", " ");
		word = word.Replace(",", " ");
		word = word.Replace(".", " ");
		word = word.Replace("„", " ");
		word = word.Replace("”", " ");
		word = word.Replace("﹤", " ");
		word = word.Replace("﹥", " ");
		word = word.Replace("°", " ");
		word = word.Replace("⁺", "+");
		// The hyphen has already been turned into a space above, so the minus signs mapped here
		// stay as "-".
		word = word.Replace("⁻", "-");
		word = word.Replace("⁰", "0");
		word = word.Replace("¹", "1");
		word = word.Replace("²", "2");
		word = word.Replace("³", "3");
		word = word.Replace("⁴", "4");
		word = word.Replace("⁵", "5");
		word = word.Replace("⁶", "6");
		word = word.Replace("⁷", "7");
		word = word.Replace("⁸", "8");
		word = word.Replace("⁹", "9");
		word = word.Replace("₊", "+");
		word = word.Replace("₋", "-");
		word = word.Replace("₀", "0");
		word = word.Replace("₁", "1");
		word = word.Replace("₂", "2");
		word = word.Replace("₃", "3");
		word = word.Replace("₄", "4");
		word = word.Replace("₅", "5");
		word = word.Replace("₆", "6");
		word = word.Replace("₇", "7");
		word = word.Replace("₈", "8");
		word = word.Replace("₉", "9");
		// Lowercasing matches Search, which lowercases the query before lookup.
		word = word.ToLower();
		return word;
	}
	
	#endregion public methods
	
	#region public properties
	
	public string languageId = "hu";
	
	/// <summary>
	/// Entries hold a distinct word and the scenes sharing it, from titles, tags and expansion.
	/// </summary>
	public Menu3DSearchDataStruct[] searchData = new Menu3DSearchDataStruct[0];
	/// <summary>
	/// Maps each word to its position in searchData; it has to stay in step with the array.
	/// </summary>
	public Hashtable searchDataIndexTable = new Hashtable();
	
	#endregion public properties
	
	#region protected properties
	
	/// <summary>
	/// Number of entries ExpandSearchData starts from in each call, before the window grows past
	/// entries that are skipped.
	/// </summary>
	protected int searchDataExpansionSize = 10;
	
	#endregion protected properties
}
