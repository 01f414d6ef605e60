/*
 * Builds the menu's data tree from CSV TextAssets held in source: main categories, sub categories
 * and projects become nested GameObjects, and synthetic categories cut across them. Generate
 * drives the build in a fixed order: drop destroyed entries, create the parent objects, parse
 * headers and rows, attach languages, icons and synthetic categories, then load images and tune
 * the logo manager. Lookups go first through the datas cache, keyed by a type prefix plus id, and
 * otherwise scan the arrays and cache what they find. Because the component runs in edit mode, its
 * public bool fields act as inspector buttons that Update runs once and resets.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

[System.Serializable, ExecuteInEditMode]
public partial class RenderPlayerMenuDataManager : MonoBehaviour
{
	[HideInInspector]
	public string						additionalProperties;

	public RenderPlayerMenuMainCategoryData[]		mainCategories = new RenderPlayerMenuMainCategoryData[0];
	public RenderPlayerMenuSyntheticCategoryData[]	syntheticCategories = new RenderPlayerMenuSyntheticCategoryData[0];
	public RenderPlayerMenuProjectData[]			projects = new RenderPlayerMenuProjectData[0];
	public RenderPlayerMenuDataSourceGroupStruct	source = new RenderPlayerMenuDataSourceGroupStruct();
	/// <summary>
	/// Maps each project id to its index in projects. GetProject reads it first, so it has to be
	/// rebuilt by InitSearchTable whenever projects shrinks or is reordered.
	/// </summary>
	public System.Collections.Hashtable				searchDataIndexTable = new System.Collections.Hashtable();
	/// <summary>
	/// Column of the priority field in the title CSV header, set by UpdateLanguages; -1 means no
	/// such column, and CreateHierarchy then gives every project priority 0.
	/// </summary>
	private int											priorityIndex = -1;

	/// <summary>
	/// Inspector triggers: Update runs the matching action on the next frame and clears the flag,
	/// so each request runs once.
	/// </summary>
	public bool										generate = false;
	public bool										clearAllSerializableData = false;
	public GameObject								mainCategoriesObject;
	public GameObject								syntheticCategoriesObject;
	
	public RenderPlayerMenuSearch					search;
	
	public bool										clearKeywordData = false;
	public bool										updateVisibility = false;

	/// <summary>
	/// When assigned, Update serializes this object once and clears the field; Generate also uses
	/// the logo manager to optimize the main synthetic category.
	/// </summary>
	public RenderPlayerMenuProjectData				serializeProjectData;
	public RenderPlayerMenuProjectLogoManager		serializeProjectLogoData;
	public bool										serializeProjects = false;

	/// <summary>
	/// Key prefixes keep the four object kinds apart in datas, so a project and a category that
	/// share an id get different keys.
	/// </summary>
	string							mainCategoryPrefix = "cat_";
	string							subCategoryPrefix = "sub_";
	string							projectPrefix = "pro_";
	string							syntheticCategoryPrefix = "syn_";
	/// <summary>
	/// Cache from prefixed key to object; Generate replaces it with a fresh table at the start of
	/// each build.
	/// </summary>
	System.Collections.Hashtable	datas = new System.Collections.Hashtable();

	kData							data;
	RenderPlayerMenuAccessManager	renderPlayerMenuAccessManager;
	string							languageId;

	public virtual void Awake()
	{
		// Either lookup may find nothing; IsRTL in play mode calls into data, while the visibility
		// methods check the access manager before use.
		data = FindObjectOfType<kData>();
		renderPlayerMenuAccessManager = FindObjectOfType<RenderPlayerMenuAccessManager>();

		// An existing search component is reused, otherwise a child named search is created. The
		// manager is handed to the search component only in this branch, so a component assigned
		// in the inspector is not linked here.
		if (!search)
		{
			search = FindObjectOfType<RenderPlayerMenuSearch>();

			if (!search)
			{
				GameObject	go = new GameObject("search");
				go.transform.parent = transform;
				go.transform.localPosition = Vector3.zero;

				search = go.AddComponent<RenderPlayerMenuSearch>();
			}
			if (search != null)
			{
				search.SetRenderPlayerMenuDataManager(this);
			}
		}
		if (search != null)
		{
			search.keyword = "";
		}
		
		// Initialize search replace
		if (source != null)
		{
			// The replacement rules are initialized before any search can run.
			source.InitReplacements ();
		}
		
		// Fills missing en_us titles from en before anything reads the titles.
		AddEnUs();
	}
	
	public virtual void Start ()
	{
		InitSearchTable ();
	}
	
	/// <summary>
	/// After the clear, a later duplicate id overwrites the earlier index: ids a, b, a give a→2 and
	/// b→1.
	/// </summary>
	public virtual void InitSearchTable ()
	{
		int i;
		
		// Add or Update Index
		searchDataIndexTable.Clear ();			
		for (i=0; i<projects.Length; i++)
		{
			if (!searchDataIndexTable.Contains (projects[i].id))
			{
				searchDataIndexTable.Add (projects[i].id, i);
			} else {
				searchDataIndexTable[projects[i].id] = i;
			}
		}
	}
		
	public virtual void Update()
	{
		int i = 0;
			
		// generate is cleared before Generate runs and the other flags after their action; in both
		// cases each request runs only once.
		if (generate)
		{
			generate = false;
			Generate();
		}

		if (clearAllSerializableData)
		{
			ClearAllSerializableData();
			clearAllSerializableData = false;
		}

		if (updateVisibility)
		{
			UpdateMainCategoryVisibility();
			updateVisibility = false;
		}

		if (clearKeywordData)
		{
			ClearKeywordData();
			clearKeywordData = false;
		}

		if (serializeProjectData != null)
		{
			DoSerializeObject(serializeProjectData);
			serializeProjectData = null;
		}
		if (serializeProjectLogoData != null)
		{
			DoSerializeObject(serializeProjectLogoData);
			serializeProjectLogoData = null;			
		}
		if (serializeProjects)
		{
			// Every project is passed in, but DoSerializeObject skips projects that have no
			// titles.
			for (i=0; i<projects.Length; i++)
			{
				DoSerializeObject(projects[i]);
			}
			serializeProjects = false;
		}

		// Called every frame; its body is empty in this class.
		UpdateLanguageChange();
	}

	/// <summary>
	/// Logs an XML list with one name element per synthetic category, using the same nolang_id and
	/// cim attributes that UpdateTitlesFromXml reads back.
	/// </summary>
	public virtual void PrintXml()
	{
		int i = 0;
		string xmlString = "";

		xmlString += "<categoryNames>\n";

		for (i=0; i<syntheticCategories.Length; i++)
		{
			xmlString += "\t<name nolang_id=\"" + syntheticCategories[i].id 
				+ "\" cim=\"" + syntheticCategories[i].title.text 
				+ "\" />\n";
		}

		xmlString += "</categoryNames>\n";

		Debug.Log(xmlString);
	}

	public virtual void Generate()
	{
		// A new cache, so lookups during this build see only objects found or created from now on.
		datas = new System.Collections.Hashtable();

		// Removes destroyed entries and reindexes projects before the CSV passes look objects up.
		ClearBrokenReferences();

		// The parent objects have to exist before CreateHierarchy and CreateSyntheticCategories
		// place new objects under them.
		CreateParents();
		// CreateHierarchy first runs UpdateLanguages, which records the header column indexes the
		// later passes read; CreateSyntheticCategories must precede UpdateSyntheticCategories,
		// which registers each project with the categories assigned here.
		CreateHierarchy();
		CreateProjectLanguages();
		CreateProjectIcons();
		CreateSyntheticCategories();
		UpdateSyntheticCategories();

		UpdateImages();

		if (serializeProjectLogoData != null)
		{
			// The main synthetic category is set before the optimization pass that works on it.
			serializeProjectLogoData.SetMainSyntheticCategory();
			
			// Run Algorithm 100 times
			serializeProjectLogoData.iteration = 100;
			
			serializeProjectLogoData.OptimizeMainSyntheticCategory();
		}
		else
		{
			Debug.LogWarning("serializeProjectLogoData == null");
		}
	}

	/// <summary>
	/// DestroyImmediate removes each category GameObject at once together with its children, so sub
	/// categories and projects created beneath them go too; ClearBrokenReferences then drops the
	/// array entries that now compare equal to null.
	/// </summary>
	public virtual void DestroyData()
	{
		int i = 0;
		
		for (i=0; i<mainCategories.Length; i++)
		{
			DestroyImmediate(mainCategories[i].gameObject);
		}

		for (i=0; i<syntheticCategories.Length; i++)
		{
			DestroyImmediate(syntheticCategories[i].gameObject);
		}

		ClearBrokenReferences();
	}

	/// <summary>
	/// Unity's overloaded == makes destroyed objects compare equal to null, so these loops drop
	/// them and keep the order of the rest: A, null, B becomes A, B. Project indexes shift as a
	/// result, hence the InitSearchTable call at the end.
	/// </summary>
	public virtual void ClearBrokenReferences()
	{
		int i=0;
		
		RenderPlayerMenuMainCategoryData[]			keptMainCategories = new RenderPlayerMenuMainCategoryData[0];
		RenderPlayerMenuMainCategoryData[]			mainCategoryToAdd;

		for (i=0; i<mainCategories.Length; i++)
		{
			if (mainCategories[i] != null)
			{
				mainCategoryToAdd = new RenderPlayerMenuMainCategoryData[]{mainCategories[i]};
				keptMainCategories = keptMainCategories.Concat(mainCategoryToAdd).ToArray();
			}
		}

		mainCategories = keptMainCategories;

		RenderPlayerMenuProjectData[]				keptProjects = new RenderPlayerMenuProjectData[0];
		RenderPlayerMenuProjectData[]				projectToAdd;
	
		for (i=0; i<projects.Length; i++)
		{
			if (projects[i] != null)
			{
				projectToAdd = new RenderPlayerMenuProjectData[]{projects[i]};
				keptProjects = keptProjects.Concat(projectToAdd).ToArray();
			}
		}
		
		projects = keptProjects;

		RenderPlayerMenuSyntheticCategoryData[]		keptSyntheticCategories = new RenderPlayerMenuSyntheticCategoryData[0];
		RenderPlayerMenuSyntheticCategoryData[]		syntheticCategoryToAdd;

		for (i=0; i<syntheticCategories.Length; i++)
		{
			if (syntheticCategories[i] != null)
			{
				syntheticCategoryToAdd = new RenderPlayerMenuSyntheticCategoryData[]{syntheticCategories[i]};
				keptSyntheticCategories = keptSyntheticCategories.Concat(syntheticCategoryToAdd).ToArray();
			}
		}
		
		syntheticCategories = keptSyntheticCategories;

		InitSearchTable();
	}

	/// <summary>
	/// Starts one coroutine per project with the path from GetImagePath; loading goes on over later
	/// frames, so images may not be ready when Generate returns.
	/// </summary>
	public virtual void UpdateImages()
	{
		int i;
					
		for (i=0; i<projects.Length; i++)
		{
			StartCoroutine(projects[i].LoadImage(projects[i].GetImagePath()));
		}
	}

	/// <summary>
	/// Only missing parents are created, so a repeated Generate reuses the existing ones.
	/// </summary>
	public virtual void CreateParents()
	{
		if (!mainCategoriesObject)
		{
			mainCategoriesObject = new GameObject("mainCategories");
			mainCategoriesObject.transform.parent = transform;
			mainCategoriesObject.transform.localPosition = Vector3.zero;
		}

		if (!syntheticCategoriesObject)
		{
			syntheticCategoriesObject = new GameObject("syntheticCategories");
			syntheticCategoriesObject.transform.parent = transform;
			syntheticCategoriesObject.transform.localPosition = Vector3.zero;
		}
	}


	/// <summary>
	/// Reads only the header row of each CSV and records which column holds which language, icon or
	/// priority. The data rows are read later by CreateHierarchy, CreateProjectIcons and
	/// CreateProjectLanguages through these column indexes.
	/// </summary>
	public virtual void UpdateLanguages()
	{
		int					i;
		string				text;
		string[]			row;
		RenderPlayerMenuDataLanguageStruct		languageStruct;
		RenderPlayerMenuDataIconStruct			iconStruct;

		// Create available languages
		source.languages = new string[]{};

		// Process language information
		if (source != null && source.languageState.sourceCsv)
		{
			// Create list
			source.languageState.languageIds = new RenderPlayerMenuDataLanguageStruct[]{};
		
			text = source.languageState.sourceCsv.text;
			// Quotes are stripped and the header split on ;. A header id;hu;en gives hu column 1
			// and en column 2; column 0 holds the project id and is skipped.
			row = text.Split("\n"[0])[0].Trim().Replace("\"", "").Split(";"[0]);

			for (i=1; i<row.Length; i++)
			{
				languageStruct = new RenderPlayerMenuDataLanguageStruct(row[i], i);

				// Values
				source.languageState.AddLanguageId(languageStruct);

				// Add language for the search dropdown
				source.languages = source.languages.Concat(new string[]{languageStruct.id}).ToArray();
			}
			
			// Process m3d information
			if (source.m3dData.sourceCsv)
			{
				// Create list
				source.m3dData.iconIds = new RenderPlayerMenuDataIconStruct[]{};
				source.m3dData.languageIds = new RenderPlayerMenuDataLanguageStruct[]{};
				
				text = source.m3dData.sourceCsv.text;
				row = text.Split("\n"[0])[0].Trim().Replace("\"", "").Split(";"[0]);
				
				// Non-empty columns after the first are language columns when IsLanguage accepts
				// the name and icon columns otherwise.
				for (i=1; i<row.Length; i++)
				{
					if (!string.IsNullOrEmpty(row[i]))
					{
						if (source.IsLanguage(row[i]))
						{
							languageStruct = new RenderPlayerMenuDataLanguageStruct(row[i], i);
							source.m3dData.AddLanguageId(languageStruct);
						}
						else
						{
							iconStruct = new RenderPlayerMenuDataIconStruct(row[i], i);

							source.m3dData.AddIconId(iconStruct);
						}
					}
				}
			}

			// Process titles information
			if (source.titleExport.sourceCsv)
			{
				// Create available languages
				source.titleExport.languageIds = new RenderPlayerMenuDataLanguageStruct[]{};
				
				text = source.titleExport.sourceCsv.text;
				// PrepareCSV puts every field in quotes, so the header can be split on the
				// three-character ";" sequence; each cell's remaining quotes are then stripped.
				// Here scanning starts at column 0.
				text = PrepareCSV(text);
				
				row = text.Split("\n"[0])[0].Trim().Split(new string[]{"\";\""}, System.StringSplitOptions.None);
				
				for (i=0; i<row.Length; i++)
				{
					row[i] = row[i].Replace("\"", "");
					// Support id, path option
					if (row[i] == "priority")
					{
						// Remembered so CreateHierarchy can read each project's priority from this
						// column.
						priorityIndex = i;
					}
					else if (source.IsLanguage(row[i]))
					{
						languageStruct = new RenderPlayerMenuDataLanguageStruct(row[i], i);

						// Values
						source.titleExport.AddLanguageId(languageStruct);
					}
				}
			}
			
			// Process keywords information
			if (source.keywordExport.sourceCsv)
			{
				// Create available languages
				source.keywordExport.languageIds = new RenderPlayerMenuDataLanguageStruct[]{};
				
				text = source.keywordExport.sourceCsv.text;
				row = text.Split("\n"[0])[0].Trim().Replace("\"", "").Split(";"[0]);
				
				for (i=0; i<row.Length; i++)
				{
					if (source.IsLanguage(row[i]))
					{
						languageStruct = new RenderPlayerMenuDataLanguageStruct(row[i], i);
						
						// Values
						source.keywordExport.AddLanguageId(languageStruct);
					}
				}
			}
			
			// Process titles information
			if (source.category.titleCsv)
			{
				// Create available languages
				source.category.languageIds = new RenderPlayerMenuDataLanguageStruct[]{};
				
				text = source.category.titleCsv.text;
				row = text.Split("\n"[0])[0].Trim().Replace("\"", "").Split(";"[0]);

				for (i=0; i<row.Length; i++)
				{
					// The language id sits in parentheses: for a header cell cim (hu), iBegin is
					// 5, iEnd is 7 and the substring is hu.
					int iBegin = row[i].IndexOf("(") + 1;
					int iEnd = row[i].IndexOf(")");
					// Both parentheses must be present; a cell without them is skipped.
					if (iBegin > 0 && iEnd > 0)
					{
						string langID = row[i].Substring(iBegin, iEnd - iBegin);
						if (source.IsLanguage (langID))
						{
							languageStruct = new RenderPlayerMenuDataLanguageStruct(langID, i);
							
							// Values
							source.category.AddLanguageId(languageStruct);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Wraps numeric fields in quotes so every field of a row is quoted and rows can be split on
	/// the ";" sequence.
	/// </summary>
	public virtual string PrepareCSV(string text)
	{
		// The regex matches a run of digits preceded by ; and followed by ;, a carriage return or
		// the line end; 0 becomes an empty pair of quotes and other numbers are quoted, so
		// "a";0;12 becomes "a";"";"12".
		text = System.Text.RegularExpressions.Regex.Replace(text, @"(?<=;)[0-9]+(?=;|\r|$)", m => m.Value == "0" ? "\"\"" : "\"" + m.Value + "\"", System.Text.RegularExpressions.RegexOptions.Multiline);
		// Literal replacements then quote bare ;0 through ;5 sequences still present after the
		// regex, 0 again becoming an empty pair of quotes.
		text = text.Replace(";0;", ";\"\";");
		text = text.Replace(";0;", ";\"\";");
		text = text.Replace(";1;", ";\"1\";");
		text = text.Replace(";2;", ";\"2\";");
		text = text.Replace(";3;", ";\"3\";");
		text = text.Replace(";4;", ";\"4\";");
		text = text.Replace(";5;", ";\"5\";");
		text = text.Replace(";1", ";\"1\"");
		text = text.Replace(";2", ";\"2\"");
		text = text.Replace(";3", ";\"3\"");
		text = text.Replace(";4", ";\"4\"");
		text = text.Replace(";5", ";\"5\"");

		return text;
	}

	/// <summary>
	/// Turns each row of the title CSV into the main, sub and project objects named by its path,
	/// sets the project's priority and per-language titles, then adds keywords from the keyword
	/// CSV. Existing objects are reused through the lookup methods.
	/// </summary>
	public virtual void CreateHierarchy()
	{
		int							i;
		UpdateLanguages();
		
		string[]					row = null;
		string[]					row2;
		string						text;

		string						mainCategoryName;
		string						subCategoryName;
		string						projectName;

		RenderPlayerMenuMainCategoryData		mainCategory;
		RenderPlayerMenuSubCategoryData			subCategory;
		RenderPlayerMenuProjectData				project;

		if (source.titleExport.sourceCsv)
		{
			text = source.titleExport.sourceCsv.text;
			text = PrepareCSV(text);
			
			row = text.Split("\n"[0])[0].Trim().Split(new string[]{"\";\""}, System.StringSplitOptions.None);
			string[] lines = text.Split("\n"[0]);
			
			// Every line is tried, the header included; only lines whose first field is a
			// three-part path pass the check below.
			foreach (string line in lines)
			{
			    row = line.Split(new string[] { "\";\"" }, System.StringSplitOptions.None);
			    // The last field keeps its closing quote (and a line end) after the split.
			    row[row.Length - 1] = row[row.Length - 1].Trim().TrimEnd("\""[0]);
			    
				// The first field keeps its opening quote after the split, hence the Replace; a
				// path a/b/c gives main category a, sub category b and project c.
				row2 = row[0].Replace("\"", "").Split("/"[0]);
				
				if (row2.Length == 3)
				{
					// Get or create main category
					mainCategoryName 	= row2[0];
					subCategoryName 	= row2[1];
					projectName 		= row2[2];

					// Main category
					mainCategory = GetMainCategory(mainCategoryName);

					if (mainCategory == null)
					{
						// New objects are placed in the tree and registered in the cache; ones
						// found by GetMainCategory are reused as they are.
						mainCategory = (new GameObject(){ name = mainCategoryName }).AddComponent<RenderPlayerMenuMainCategoryData>();
						mainCategory.transform.parent = mainCategoriesObject.transform;
						SetMainCategory(mainCategoryName, mainCategory);
					}

					mainCategory.id = mainCategoryName;
					// Many rows share one main category, so IndexOf keeps it from being added
					// twice.
					if (System.Array.IndexOf(mainCategories, mainCategory) < 0)
					{
						mainCategories = mainCategories.Concat(new RenderPlayerMenuMainCategoryData[]{mainCategory}).ToArray();
					}

					// Sub category
					subCategory = GetSubCategory(mainCategoryName, subCategoryName);

					if (subCategory == null)
					{
						subCategory = (new GameObject(){ name = subCategoryName }).AddComponent<RenderPlayerMenuSubCategoryData>();
						subCategory.transform.parent = mainCategory.transform;
						mainCategory.subCategories = mainCategory.subCategories.Concat(new RenderPlayerMenuSubCategoryData[]{subCategory}).ToArray();
						subCategory.mainCategory = mainCategory;

						SetSubCategory(mainCategoryName, subCategoryName, subCategory);
					}

					subCategory.id = subCategoryName;

					// Project
					project = GetProject(projectName);

					if (project == null)
					{
						project = (new GameObject(){ name = projectName }).AddComponent<RenderPlayerMenuProjectData>();
						project.transform.parent = subCategory.transform;
						subCategory.projects = subCategory.projects.Concat(new RenderPlayerMenuProjectData[]{project}).ToArray();
						project.subCategory = subCategory;
						project.mainCategory = mainCategory;
						SetProject(projectName, project);
					}

					// Emptied here and refilled by CreateSyntheticCategories later in Generate.
					project.syntheticCategories = new RenderPlayerMenuSyntheticCategoryData[]{};

					// Add to global list
					if (System.Array.IndexOf(projects, project) < 0)
					{
						projects = projects.Concat(new RenderPlayerMenuProjectData[]{project}).ToArray();
					}
					
					project.id = projectName;
					
					float priority = 0f;
					// A cell 2.5 gives priority 2.5; an empty or non-numeric cell, or a row too
					// short for the column, leaves 0.
					if (priorityIndex > -1 && priorityIndex < row.Length)
						if (!float.TryParse (row[priorityIndex], out priority))
							priority = 0f;
							
					project.priority = priority;
					
					// Setup project titles per languages
					for (i=0; i<source.titleExport.languageIds.Length; i++)
					{
						GUITextLanguageData	textLanguageData 	= new GUITextLanguageData(source.titleExport.languageIds[i].id, new GUITextData());
						// A column past the row's end is read as 0, and 0 means no title, so both
						// give an empty rawText.
						string 				labelText 			= source.titleExport.languageIds[i].columnIndex < row.Length ? row[source.titleExport.languageIds[i].columnIndex] : "0";
						textLanguageData.label.rawText 			= kUtils.StringsEqual(labelText, "0") ? "" : labelText;
						
						string htmlLabel = textLanguageData.label.rawText;
						// rawText keeps the CSV text while text holds the display form, converted
						// for right-to-left languages.
						if (IsRTL(textLanguageData.id))
						{
							htmlLabel = kConverter.TextToRTL(htmlLabel);
						}
						
						textLanguageData.label.text				= htmlLabel;
						project.AddTitle(textLanguageData);

						// A Serbian title also yields an sr_la title transliterated from the
						// Cyrillic one, for both raw and display text.
						if (kUtils.StringsEqual(textLanguageData.id, "sr"))
						{
							GUITextLanguageData textLanguageData2 = new GUITextLanguageData("sr_la", new GUITextData());
							textLanguageData2.label.rawText 		= kConverter.SerbianCyrillicToLatin(textLanguageData.label.rawText);
							textLanguageData2.label.text 			= kConverter.SerbianCyrillicToLatin(textLanguageData.label.text);
							project.AddTitle(textLanguageData2);
						}
					}
				}
			}

			// Keywords
			if (source.keywordExport.sourceCsv)
			{
				lines = source.keywordExport.sourceCsv.text.Split("\n"[0]);
				foreach (string line in lines)
				{
					// After quotes are stripped a row reads id;keyword;keyword, and the id is
					// resolved through GetProject, which checks the index table first.
					row = line.Trim().Replace("\"", "").Split(";"[0]);
					project = GetProject(row[0]);
					
					if (project)
					{
						for (i=0; i<source.keywordExport.languageIds.Length; i++)
						{
							GUITextLanguageData	textLanguageData = new GUITextLanguageData(source.keywordExport.languageIds[i].id, new GUITextData());
							
							// A keyword entry is added for every keyword language even when the
							// row is too short, in which case its label stays empty.
							if (source.keywordExport.languageIds[i].columnIndex < row.Length)
							{
								string	labelText = row[source.keywordExport.languageIds[i].columnIndex];
								textLanguageData.label.rawText = kUtils.StringsEqual(labelText, "0") ? "" : labelText;
								
								// label.text is filled only when k.service and kService.data are
								// set; otherwise only rawText carries the keyword.
								if (k.service && kService.data)
								{
									string	keyword = textLanguageData.label.rawText;
									
									if (IsRTL(textLanguageData.id))
									{
										keyword = kConverter.TextToRTL(keyword);
									}
									
									textLanguageData.label.text = keyword;
								}
							}
							
							project.AddKeyword(textLanguageData);
						}
					}
					else
					{
						// Rows whose first cell names no project, such as a header, are logged and
						// skipped.
						Debug.Log("!projectData - " + row[0]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Needs source.m3dData.sourceCsv and the iconIds recorded by UpdateLanguages. Quotes and stars
	/// are stripped, and a project gets an icon only when its cell is exactly 1: with iconIds iconA
	/// at column 1 and iconB at column 2, the row p;1;0 gives p iconA only.
	/// </summary>
	public virtual void CreateProjectIcons()
	{
		int							i;
		
		string[] lines = source.m3dData.sourceCsv.text.Split("\n"[0]);

		string[] row = lines[0].Trim().Replace("\"", "").Replace("*", "").Split(";"[0]);
		RenderPlayerMenuProjectData project;

		foreach (string line in lines)
		{
			row = line.Trim().Replace("\"", "").Replace("*", "").Split(";"[0]);
			project = GetProject(row[0]);
			
			if (project)
			{
				// The icon list is rebuilt from scratch for each row naming the project.
				project.icons = new string[]{};

				for (i=0; i<source.m3dData.iconIds.Length; i++)
				{
					if (source.m3dData.iconIds[i].columnIndex < row.Length)
					{
						if (kUtils.StringsEqual(row[source.m3dData.iconIds[i].columnIndex], "1") && System.Array.IndexOf(project.icons, source.m3dData.iconIds[i].id) < 0)
						{
							project.icons = project.icons.Concat(new string[]{source.m3dData.iconIds[i].id}).ToArray();
						}
					}
					else
					{
						Debug.Log("_out of index - " + source.m3dData.iconIds[i].id + " " + source.m3dData.iconIds[i].id);
					}
				}
			}
			else
			{
				Debug.Log("!projectData - " + row[0]);
			}
		}
	}

	/// <summary>
	/// Needs source.languageState.sourceCsv. Re-reads its header, then rebuilds each project's
	/// language list from the row cells.
	/// </summary>
	public virtual void CreateProjectLanguages()
	{
		int							i;
		string[]						lines = source.languageState.sourceCsv.text.Split("\n"[0]);
		string[]						row = lines[0].Trim().Replace("\"", "").Replace("*", "").Split(";"[0]);
		RenderPlayerMenuDataLanguageStruct			languageStruct;
		RenderPlayerMenuProjectData				project;

		for (i=0; i<row.Length; i++)
		{
			if (source.IsLanguage(row[i]))
			{
				languageStruct = new RenderPlayerMenuDataLanguageStruct(row[i], i);

				if (!source.languageState.HasLanguageId(languageStruct.id))
				{
					// Languages are appended only if languageState doesn't list them yet, so
					// entries already recorded by UpdateLanguages keep their column index.
					source.languageState.languageIds = source.languageState.languageIds.Concat(new RenderPlayerMenuDataLanguageStruct[]{languageStruct}).ToArray();
				}
			}
		}
		
		foreach (string line in lines)
		{
			row = line.Trim().Replace("\"", "").Replace("*", "").Split(";"[0]);
			project = GetProject(row[0]);
			
			if (project)
			{
				// Add available languages
				project.languages = new string[]{};

				for (i=0; i<source.languageState.languageIds.Length; i++)
				{
					// Check language selection
					if (source.languageState.languageIds[i].columnIndex < row.Length)
					{
						string	language = row[source.languageState.languageIds[i].columnIndex];

						// A language is added when its cell is neither 0 nor 1, or always for hu,
						// and only once: cell x adds it, cell 1 does not, and hu with cell 0 is
						// still added.
						if (
							(!kUtils.StringsEqual(language, "0") && !kUtils.StringsEqual(language, "1")
								|| kUtils.StringsEqual(source.languageState.languageIds[i].id, "hu")
							) 
							&& System.Array.IndexOf(project.languages, source.languageState.languageIds[i].id) < 0)
						{
							project.languages = project.languages.Concat(new string[]{source.languageState.languageIds[i].id}).ToArray();
						}
					}
					else
					{
						// The row is shorter than the language's column, so that language is
						// skipped for this project.
						Debug.Log("_out of index - " + source.languageState.languageIds[i].id + " " + source.languageState.languageIds[i].id);
					}
				}
			}
			else
			{
				Debug.Log("!projectData - " + row[0]);
			}
		}
	}

	/// <summary>
	/// Registers each project with every synthetic category listed on it; relies on
	/// CreateSyntheticCategories having filled project.syntheticCategories.
	/// </summary>
	public virtual void UpdateSyntheticCategories()
	{
		int		i;
		int		j;

		for (i=0; i<projects.Length; i++)
		{
			for (j=0; j<projects[i].syntheticCategories.Length; j++)
			{
				projects[i].syntheticCategories[j].AddProject(projects[i]);
			}
		}
	}

	/// <summary>
	/// Runs only when source.category.sourceCsv is set. Each row is a project id followed by
	/// category names; categories are found or created under syntheticCategoriesObject and linked
	/// with the project, its sub category and the global list. Titles then come from the category
	/// title CSV.
	/// </summary>
	public virtual void CreateSyntheticCategories()
	{
		int							i;
		int							j;
		string[]					rows;
		string[]					row;
		RenderPlayerMenuProjectData	project;
		string						categoryName;
		RenderPlayerMenuSyntheticCategoryData		category;

		if (source.category.sourceCsv)
		{
			for (i=0; i<syntheticCategories.Length; i++)
			{
				// Existing categories lose their project lists first, so a project no longer named
				// in the CSV drops out.
				syntheticCategories[i].projects = new RenderPlayerMenuProjectData[]{};
			}

			rows = source.category.sourceCsv.text.Split("\n"[0]);

			foreach (string line in rows)
			{
				row = line.Trim().Replace("\"", "").Split(";"[0]);

				if (row.Length > 0)
				{
					project = GetProject(row[0]);

					if (project)
					{
						// The project's list is reset on each row that names the project.
						project.syntheticCategories = new RenderPlayerMenuSyntheticCategoryData[]{};

						for (i=1; i<row.Length; i++)
						{
							categoryName = row[i];

							if (!kUtils.StringEmpty(categoryName))
							{
								category = GetSyntheticCategory(categoryName);

								if (category == null)
								{
									category = (new GameObject(){ name = categoryName }).AddComponent<RenderPlayerMenuSyntheticCategoryData>();
									category.transform.parent = syntheticCategoriesObject.transform;
									SetSyntheticCategory(categoryName, category);
								}

								// Called on every use, not only on creation, so an existing
								// category is given the type of the current name as well.
								category.SetType(categoryName);

								// Add project reference to category
								if (System.Array.IndexOf(category.projects, project) < 0)
								{
									category.projects = category.projects.Concat(new RenderPlayerMenuProjectData[]{project}).ToArray();
								}

								// Add sub category reference to category
								if (System.Array.IndexOf(category.subCategories, project.subCategory) < 0)
								{
									// project.subCategory was set by CreateHierarchy when the
									// project was created.
									category.subCategories = category.subCategories.Concat(new RenderPlayerMenuSubCategoryData[]{project.subCategory}).ToArray();
								}

								// Add category reference to project
								if (System.Array.IndexOf(project.syntheticCategories, category) < 0)
								{
									project.syntheticCategories = project.syntheticCategories.Concat(new RenderPlayerMenuSyntheticCategoryData[]{category}).ToArray();
								}

								// Add to global list
								if (System.Array.IndexOf(syntheticCategories, category) < 0)
								{
									syntheticCategories = syntheticCategories.Concat(new RenderPlayerMenuSyntheticCategoryData[]{category}).ToArray();
								}
							}
						}
					}
				}
			}

			// Check category titles
			if (source.category.titleCsv)
			{
				rows = source.category.titleCsv.text.Split("\n"[0]);
				
				// Row 0 is the header, so scanning starts at 1.
				for (i=1; i<rows.Length; i++)
				{
					row = rows[i].Trim().Replace("\"", "").Split(";"[0]);
					
					if (row.Length > 0)
					{
						categoryName = row[0];
						
						if (!kUtils.StringEmpty(categoryName))
						{
							category = GetSyntheticCategory(categoryName);
							
							if (category)
							{
								// One title per entry in source.languages, each made with a new
								// GUITextData; this pass reads only the first column, the category
								// id.
								for (j=0; j<source.languages.Length; j++)
								{
									GUITextLanguageData				languageData = new GUITextLanguageData(source.languages[j], new GUITextData());
									
									category.AddTitle(languageData);

									// Explicite add serbian latin
									if (kUtils.StringsEqual(languageData.id, "sr"))
									{
										GUITextLanguageData			languageData2 = new GUITextLanguageData("sr_la", new GUITextData());
										languageData2.label.rawText 	= kConverter.SerbianCyrillicToLatin(languageData.label.rawText);
										languageData2.label.text 		= kConverter.SerbianCyrillicToLatin(languageData.label.text);
										category.AddTitle(languageData2);
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// In play mode the answer comes from the kData instance found in Awake; outside play mode only
	/// ar counts as right-to-left.
	/// </summary>
	public virtual bool IsRTL(string languageId)
	{
		bool				value = false;
		
		if (Application.isPlaying)
		{
			value = data.IsRightToLeft(languageId);
		}
		else
		{
			value = (languageId == "ar");
		}

		return value;
	}

	/// <summary>
	/// The cache is checked first, then a scan that compares against each GameObject's name rather
	/// than its id; a hit is cached under cat_ plus the id.
	/// </summary>
	public virtual RenderPlayerMenuMainCategoryData GetMainCategory(string _id)
	{
		int i = 0;
		RenderPlayerMenuMainCategoryData result = null;

		if (datas != null)
		{
			result = GetData(mainCategoryPrefix + _id) as RenderPlayerMenuMainCategoryData;
		}
		
		if (result == null)
		{
			for (i=0; i<mainCategories.Length; i++)
			{
				if (kUtils.StringsEqual(_id, mainCategories[i].name))
				{
					result = mainCategories[i];
					SetData(mainCategoryPrefix + _id, result);
					break;
				}
			}
		}
		
		return result;
	}
	
	public virtual void SetMainCategory(string _id, RenderPlayerMenuMainCategoryData _data)
	{
		_data.id = _id;
		SetData(mainCategoryPrefix + _id, _data);
	}

	/// <summary>
	/// Cached under sub_ plus main and sub ids, so main a and sub b give the key sub_a/b; the scan
	/// needs both names to match.
	/// </summary>
	public virtual RenderPlayerMenuSubCategoryData GetSubCategory(string _mainId, string _subId)
	{
		int i = 0;
		int j = 0;
		RenderPlayerMenuSubCategoryData result = null;

		if (datas != null)
		{
			result = GetData(subCategoryPrefix + _mainId + "/" + _subId) as RenderPlayerMenuSubCategoryData;
		}

		if (result == null)
		{
			for (i=0; i<mainCategories.Length; i++)
			{
				for (j=0; j<mainCategories[i].subCategories.Length; j++)
				{
					if (kUtils.StringsEqual(_mainId, mainCategories[i].name) && kUtils.StringsEqual(_subId, mainCategories[i].subCategories[j].name))
					{
						result = mainCategories[i].subCategories[j];
						SetData(subCategoryPrefix + _mainId + "/" + _subId, result);
						break;
					}
				}
			}
		}

		return result;
	}

	public virtual void SetSubCategory(string _mainId, string _subId, RenderPlayerMenuSubCategoryData _data)
	{
		_data.id = _subId;
		SetData(subCategoryPrefix + _mainId + "/" + _subId, _data);
	}

	/// <summary>
	/// Three steps: the index table by full id, then the cache, then a scan of every project in the
	/// hierarchy by GameObject name, caching what it finds.
	/// </summary>
	public virtual RenderPlayerMenuProjectData GetProject(string _id)
	{
		int i = 0;
		int j = 0;
		int k = 0;

		if (searchDataIndexTable.Contains(_id))
		{
		    return projects[System.Convert.ToInt32(searchDataIndexTable[_id])];
		}
		
		RenderPlayerMenuProjectData result = null;
		// A path main/sub/project is cut to its last part, the name projects are cached and named
		// under.
		string[] array = _id.Split("/"[0]);
		if (array.Length == 3)
		{
			_id = array[2];
		}

		if (datas != null)
		{
			// Fetch by faster index table
			result = GetData(projectPrefix + _id) as RenderPlayerMenuProjectData;
		}

		// Search project in data
		if (result == null)
		{
			for (i=0; i<mainCategories.Length; i++)
			{
				for (j=0; j<mainCategories[i].subCategories.Length; j++)
				{
					for (k=0; k<mainCategories[i].subCategories[j].projects.Length; k++)
					{
						if (kUtils.StringsEqual(_id, mainCategories[i].subCategories[j].projects[k].name))
						{
							result = mainCategories[i].subCategories[j].projects[k];
							SetData(projectPrefix + _id, result);
							break;
						}
					}
				}
			}
		}
		
		return result;
	}
	
	public virtual void SetProject(string _id, RenderPlayerMenuProjectData _data)
	{
		_data.id = _id;
		SetData(projectPrefix + _id, _data);
	}

	/// <summary>
	/// Some prefixed ids map to shared ones before lookup: tortenelem_okor and muveszetek_okor both
	/// become okor, and kemia_szerves becomes kemiaszerves.
	/// </summary>
	public virtual RenderPlayerMenuSyntheticCategoryData GetSyntheticCategory(string _id)
	{
		int i = 0;
		string sourceId = _id;

		if (_id == "kemia_altalanos")
		{
			_id = "kemiaaltalanos";
		}
		else if (_id == "kemia_szerves")
		{
			_id = "kemiaszerves";
		}
		else if (_id == "kemia_szervetlen")
		{
			_id = "kemiaszervetlen";
		}
		else if (_id == "tortenelem_oskor" || _id == "muveszetek_oskor")
		{
			_id = "oskor";
		}
		else if (_id == "tortenelem_okor" || _id == "muveszetek_okor")
		{
			_id = "okor";
		}
		else if (_id == "tortenelem_kozepkor" || _id == "muveszetek_kozepkor")
		{
			_id = "kozepkor";
		}
		else if (_id == "tortenelem_ujkor" || _id == "muveszetek_ujkor")
		{
			_id = "ujkor";
		}
		else if (_id == "tortenelem_modernkor" || _id == "muveszetek_modernkor")
		{
			_id = "modernkor";
		}

		RenderPlayerMenuSyntheticCategoryData result = null;

		if (datas != null)
		{
			result = GetData(syntheticCategoryPrefix + _id) as RenderPlayerMenuSyntheticCategoryData;
		}

		// Search category in data
		if (result == null)
		{
			for (i=0; i<syntheticCategories.Length; i++)
			{
				// Names are compared ignoring case against both the mapped and the given id, and a
				// hit is cached under the mapped id: muveszetek_ujkor matches a category named
				// UJKOR or Muveszetek_Ujkor.
				if (kUtils.StringsEqual(_id.ToLower(), syntheticCategories[i].name.ToLower()) || kUtils.StringsEqual(sourceId.ToLower(), syntheticCategories[i].name.ToLower()))
				{
					result = syntheticCategories[i];
					SetData(syntheticCategoryPrefix + _id, result);
					break;
				}
			}
		}

		return result;
	}

	public virtual void SetSyntheticCategory(string _id, RenderPlayerMenuSyntheticCategoryData _data)
	{
		_data.id = _id;
		SetData(syntheticCategoryPrefix + _id, _data);
	}

	/// <summary>
	/// The Hashtable indexer returns null for a missing key.
	/// </summary>
	public virtual object GetData(string _name)
	{
		return datas[_name];
	}

	/// <summary>
	/// Hashtable.Add throws if the key is already present.
	/// </summary>
	public virtual void SetData(string _name, object _data)
	{
		datas.Add(_name, _data);
	}

	/// <summary>
	/// o and the elements are typed object, so == is reference equality, not Unity's overloaded
	/// null check.
	/// </summary>
	public static bool IsObjectInArray(object o, object[] a)
	{
		bool r = false;

		for (int i = 0; i < a.Length; i++)
		{
			if (o == a[i])
			{
				r = true;
				break;
			}
		}

		return r;
	}

	public virtual void UpdateLanguageChange() 
	{
	}

	public virtual void OnLanguageChanged(object[] _params)
	{
		// The new language id is read from index 1 of the message parameters.
		string	languageId = System.Convert.ToString(_params[1]);

		this.languageId = languageId;
		ResetTexts();
	}
	
	/// <summary>
	/// Walks projects through the main and sub category hierarchy rather than the flat projects
	/// array, then every synthetic category.
	/// </summary>
	public virtual void ResetTexts()
	{
		int i = 0;
		int j = 0;
		int k = 0;

		Debug.Log("ResetTexts");

		for (i=0; i<mainCategories.Length; i++)
		{
			for (j=0; j<mainCategories[i].subCategories.Length; j++)
			{
				for (k=0; k<mainCategories[i].subCategories[j].projects.Length; k++)
				{
					mainCategories[i].subCategories[j].projects[k].ResetText();
				}
			}
		}
		
		for (i=0; i<syntheticCategories.Length; i++)
		{
			syntheticCategories[i].ResetText();
		}
	}

	/// <summary>
	/// Empties keyword data on each project and on its serialized copy when one exists.
	/// </summary>
	public virtual void ClearKeywordData()
	{
		int i;

		for (i=0; i<projects.Length; i++)
		{
			projects[i].keywordList = new string[]{};
			projects[i].keyword = null;
			projects[i].keywords = new GUITextLanguageData[]{};
			
			if (projects[i].serializedData != null)
			{
				projects[i].serializedData.keywords = new GUITextLanguageData[]{};
			}
		}
	}

	/// <summary>
	/// These overloads hand the work to the access manager and do nothing when none was found in
	/// Awake.
	/// </summary>
	public virtual void UpdateMainCategoryVisibility()
	{
		if (renderPlayerMenuAccessManager)
		{
			renderPlayerMenuAccessManager.UpdateVisibility();
		}
	}

	public virtual void UpdateSubCategoryVisibility(string mainCategoryName)
	{
		if (renderPlayerMenuAccessManager)
		{
			renderPlayerMenuAccessManager.UpdateVisibility(mainCategoryName);
		}
	}

	public virtual void UpdateProjectVisibility(string mainCategoryName, string subCategoryName)
	{
		if (renderPlayerMenuAccessManager)
		{
			renderPlayerMenuAccessManager.UpdateVisibility(mainCategoryName, subCategoryName);
		}
	}

	/// <summary>
	/// A main category is visible only if its id is in listArray; an empty list hides all.
	/// </summary>
	public virtual void UpdateMainCategoryVisibility(string[] listArray)
	{
		int i;
		
		for (i=0; i<mainCategories.Length; i++)
		{
			if (System.Array.IndexOf(listArray, mainCategories[i].id) > -1)
			{
				mainCategories[i].visible = true;
			}
			else
			{
				mainCategories[i].visible = false;
			}
		}
	}

	/// <summary>
	/// The main category must exist; when GetMainCategory finds none, the loop fails on a null
	/// reference.
	/// </summary>
	public virtual void UpdateSubCategoryVisibility(string mainCategoryName, string[] listArray)
	{
		int i;

		RenderPlayerMenuMainCategoryData	mainCategory = GetMainCategory(mainCategoryName);

		for (i=0; i<mainCategory.subCategories.Length; i++)
		{
			if (System.Array.IndexOf(listArray, mainCategory.subCategories[i].id) > -1)
			{
				mainCategory.subCategories[i].visible = true;
			}
			else
			{
				mainCategory.subCategories[i].visible = false;
			}
		}
	}

	/// <summary>
	/// Sets available, not visible, for each project of the sub category, which must exist.
	/// </summary>
	public virtual void UpdateProjectVisibility(string mainCategoryName, string subCategoryName, string[] listArray)
	{
		int i;
		
		RenderPlayerMenuSubCategoryData	subCategory = GetSubCategory(mainCategoryName, subCategoryName);
		
		for (i=0; i<subCategory.projects.Length; i++)
		{
			if (System.Array.IndexOf(listArray, subCategory.projects[i].id) > -1)
			{
				subCategory.projects[i].available = true;
			}
			else
			{
				subCategory.projects[i].available = false;
			}
		}
	}

	public virtual bool IsStringInArray(string s, string[] array)
	{
		int i;

		// string == compares values, so equal text in different instances matches.
		for (i=0; i<array.Length; i++)
		{
			if (array[i] == s)
			{
				return true;
			}
		}

		return false;
	}

	public virtual void ClearAllSerializableData()
	{
		int i;

		for (i=0; i<projects.Length; i++)
		{
			ClearAllSerializableData(projects[i]);
		}
	}

	/// <summary>
	/// Empties titles, languages, icons and keywords; ids, priority and category links stay.
	/// </summary>
	public virtual void ClearAllSerializableData(RenderPlayerMenuProjectData projectData)
	{
		projectData.titles = new GUITextLanguageData[]{};
		projectData.languages = new string[]{};
		projectData.icons = new string[]{};
		projectData.keywords = new GUITextLanguageData[]{};
	}

	/// <summary>
	/// Each overload builds a ScriptableObject snapshot, fills it through Setup, passes it to the
	/// base overload and keeps it on the source object.
	/// </summary>
	public virtual void DoSerializeObject(RenderPlayerMenuProjectTable projectTable)
	{
		SerializableRenderPlayerMenuProjectTable	serializedData = ScriptableObject.CreateInstance(typeof(SerializableRenderPlayerMenuProjectTable)) as SerializableRenderPlayerMenuProjectTable;
		serializedData.Setup(projectTable);
		DoSerializeObject(serializedData, projectTable.gameObject, "");

		projectTable.serializedData = serializedData;
	}

	public virtual void DoSerializeObject(RenderPlayerMenuProjectData projectData)
	{
		// Projects without titles get no snapshot and keep their previous serializedData.
		if (projectData.titles.Length > 0)
		{
			SerializableRenderPlayerMenuProjectData		serializedData = ScriptableObject.CreateInstance(typeof(SerializableRenderPlayerMenuProjectData)) as SerializableRenderPlayerMenuProjectData;
			serializedData.Setup(projectData, true);

			DoSerializeObject(serializedData, projectData.gameObject, "");
			
			projectData.serializedData = serializedData;
		}
	}

	public virtual void DoSerializeObject(RenderPlayerMenuSearchData renderPlayerMenuSearchData)
	{
		SerializableRenderPlayerMenuSearchData	serializedData;

		// The main container is serialized only when it holds search data; the title, keyword and
		// category containers below always are, with their own postfix.
		if (renderPlayerMenuSearchData.searchDataContainer.searchData.Length > 0)
		{
			serializedData = ScriptableObject.CreateInstance(typeof(SerializableRenderPlayerMenuSearchData)) as SerializableRenderPlayerMenuSearchData;
			serializedData.Setup(renderPlayerMenuSearchData.searchDataContainer, renderPlayerMenuSearchData.projectTable);
			DoSerializeObject(serializedData, renderPlayerMenuSearchData.gameObject, "");
			
			renderPlayerMenuSearchData.searchDataContainer.serializedData = serializedData;
		}

		serializedData = ScriptableObject.CreateInstance(typeof(SerializableRenderPlayerMenuSearchData)) as SerializableRenderPlayerMenuSearchData;
		serializedData.Setup(renderPlayerMenuSearchData.searchDataTitleContainer, renderPlayerMenuSearchData.projectTable);
		DoSerializeObject(serializedData, renderPlayerMenuSearchData.gameObject, "_title");
		renderPlayerMenuSearchData.searchDataTitleContainer.serializedData = serializedData;

		serializedData = ScriptableObject.CreateInstance(typeof(SerializableRenderPlayerMenuSearchData)) as SerializableRenderPlayerMenuSearchData;
		serializedData.Setup(renderPlayerMenuSearchData.searchDataKeywordContainer, renderPlayerMenuSearchData.projectTable);
		DoSerializeObject(serializedData, renderPlayerMenuSearchData.gameObject, "_keyword");
		renderPlayerMenuSearchData.searchDataKeywordContainer.serializedData = serializedData;

		serializedData = ScriptableObject.CreateInstance(typeof(SerializableRenderPlayerMenuSearchData)) as SerializableRenderPlayerMenuSearchData;
		serializedData.Setup(renderPlayerMenuSearchData.searchDataCategoryContainer, renderPlayerMenuSearchData.projectTable);
		DoSerializeObject(serializedData, renderPlayerMenuSearchData.gameObject, "_category");
		renderPlayerMenuSearchData.searchDataCategoryContainer.serializedData = serializedData;
	}

	public virtual void DoSerializeObject(RenderPlayerMenuProjectLogoManager logoData)
	{
		SerializableRenderPlayerMenuProjectLogoData			serializedData = ScriptableObject.CreateInstance(typeof(SerializableRenderPlayerMenuProjectLogoData)) as SerializableRenderPlayerMenuProjectLogoData;
		serializedData.Setup(logoData);
		DoSerializeObject(serializedData, logoData.gameObject, "");

		logoData.serializedData = serializedData;
	}

	/// <summary>
	/// Empty in this class, so a snapshot is only stored on its source object.
	/// </summary>
	public virtual void DoSerializeObject(Object data, GameObject go, string postfix)
	{
	}

	/// <summary>
	/// For each synthetic category without an en_us title, adds one built from the label of its
	/// first en title; categories with neither are left alone.
	/// </summary>
	public virtual void AddEnUs()
	{
		int i;
		int j;
		bool isEnUsAvailable;
		
		for (i=0; i<syntheticCategories.Length; i++)
		{
			isEnUsAvailable = false;
			
			for (j=0; j<syntheticCategories[i].titles.Length; j++)
			{
				if (syntheticCategories[i].titles[j].id == "en_us")
				{
					isEnUsAvailable = true;
					break;
				}
			}

			if (!isEnUsAvailable)
			{
				for (j=0; j<syntheticCategories[i].titles.Length; j++)
				{
					if (syntheticCategories[i].titles[j].id == "en")
					{
						GUITextLanguageData	newLanguage = new GUITextLanguageData("en_us", syntheticCategories[i].titles[j].label);
						syntheticCategories[i].titles = syntheticCategories[i].titles.Concat(new GUITextLanguageData[]{newLanguage}).ToArray();
						break;
					}
				}
			}
		}
	}
}
