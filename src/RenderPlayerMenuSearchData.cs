/*
 * Builds and queries a word-to-project index held in four containers: general, title, keyword and
 * category. Runtime entry arrays come from three sources: project titles, keywords and category
 * titles, the prefix expansion methods, or each container's serialized data through Deserialize. A
 * hashtable per container maps each word to its array index and has to stay in step with that
 * array. Public boolean fields act as one-shot commands that Update runs in a fixed order and then
 * clears. FindProject matches exact words against the runtime arrays and returns project objects,
 * while FindProjectId reads the serialized arrays and returns project ids, going through the
 * project table once UpdateProjectTable has swapped stored ids for indexes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

[Serializable]
[ExecuteInEditMode]
public class RenderPlayerMenuSearchData : MonoBehaviour {

	/// <summary>
	/// Language passed to the project text getters; the value "sr_la" is read as "sr" and then
	/// converted from Cyrillic to Latin script.
	/// </summary>
	public string languageId = "hu";

	[HideInInspector]
	public string additionalProperties;
	/// <summary>
	/// Command flags: setting one makes the next Update run the matching method and clear the flag
	/// again.
	/// </summary>
	public bool serialize;
	public bool deserialize;

	public bool updateProjectTable;
	/// <summary>
	/// Maps project ids to integer indexes; UpdateProjectTable and every read of stored
	/// projectIndexes need it, and those index reads are skipped while it is null.
	/// </summary>
	public RenderPlayerMenuProjectTable projectTable;

	public bool deleteSearchData;
	public bool createSearchData;
	public bool expandSearchData;
	/// <summary>
	/// While this is set, Update leaves expandSearchData on; ExpandSearchData clears this once it
	/// has finished the whole array.
	/// </summary>
	public bool autoExpandSearchData;
	public bool fullExpandSearchData;
	public bool initSearchTable;

	/// <summary>
	/// Only the general container is written by AddSearchData(word, project) and walked by the
	/// expansion methods; the other three are filled by DoCreateSearchData.
	/// </summary>
	public RenderPlayerMenuSearchDataContainer searchDataContainer = new RenderPlayerMenuSearchDataContainer();
	public RenderPlayerMenuSearchDataContainer searchDataTitleContainer = new RenderPlayerMenuSearchDataContainer();
	public RenderPlayerMenuSearchDataContainer searchDataKeywordContainer = new RenderPlayerMenuSearchDataContainer();
	public RenderPlayerMenuSearchDataContainer searchDataCategoryContainer = new RenderPlayerMenuSearchDataContainer();
	/// <summary>
	/// Number of entries each ExpandSearchData call tries to expand.
	/// </summary>
	protected int searchDataExpansionSize = 10;
	protected RenderPlayerMenuDataManager renderPlayerMenuDataManager;
	protected RenderPlayerMenuSearch renderPlayerMenuSearch;

	/// <summary>
	/// Start of the next ExpandSearchData window; searchDataLength holds the general array's length
	/// at the start of that call.
	/// </summary>
	protected int searchDataIndex = 0;
	protected int searchDataLength = 0;
	/// <summary>
	/// True selects prefix matching with a union of results in FindProjectId; false selects exact
	/// lookup through the index table with an intersection.
	/// </summary>
	bool searchInSubstrings = true;

	/// <summary>
	/// Finds the data manager anywhere in the scene and the RenderPlayerMenuSearch on this object
	/// or its nearest ancestor; AddSearchData(entry) reads that component's limits, so it must be
	/// found before any expansion.
	/// </summary>
	public virtual void Awake()
	{
		if (renderPlayerMenuDataManager == null)
		{
			GetRenderPlayerMenuDataManager();
		}

		if (renderPlayerMenuSearch == null)
		{
			Transform parentTmp = transform;
			while (parentTmp && !renderPlayerMenuSearch)
			{
				renderPlayerMenuSearch = parentTmp.gameObject.GetComponent<RenderPlayerMenuSearch>();
				parentTmp = parentTmp.parent;
			}
		}
	}
	public virtual void GetRenderPlayerMenuDataManager()
	{
		renderPlayerMenuDataManager = FindObjectOfType<RenderPlayerMenuDataManager>();
	}

	public virtual void Start ()
	{
	}
	/// <summary>
	/// The flags are checked in this order, so several set in one frame run as update table,
	/// delete, create, full expand, expand, serialize, deserialize, then init table.
	/// </summary>
	public virtual void Update ()
	{
		if (updateProjectTable)
		{
			UpdateProjectTable();
			updateProjectTable = false;
		}
		if (deleteSearchData)
		{
			DeleteSearchData();
			deleteSearchData = false;
		}
		if (createSearchData)
		{
			// Update always forces creation, which rebuilds even a non-empty general array as long
			// as no container has serialized data.
			CreateSearchData(true);
			createSearchData = false;
		}
		if (fullExpandSearchData)
		{
			FullExpandSearchData();
			fullExpandSearchData = false;
		}
		if (expandSearchData)
		{
			ExpandSearchData();
			if (!autoExpandSearchData)
			{
				expandSearchData = false;
			}
		}
		if (serialize)
		{
			Serialize();
			serialize = false;
		}
		if (deserialize)
		{
			Deserialize();
			deserialize = false;
		}
		if (initSearchTable)
		{
			InitSearchTable();
			initSearchTable = false;
		}

		// Sizes are refreshed every frame from the current array lengths, after any command above
		// has changed them.
		searchDataContainer.searchDataSize = searchDataContainer.searchData.Length;
		searchDataTitleContainer.searchDataSize = searchDataTitleContainer.searchData.Length;
		searchDataKeywordContainer.searchDataSize = searchDataKeywordContainer.searchData.Length;
		searchDataCategoryContainer.searchDataSize = searchDataCategoryContainer.searchData.Length;
	}

	/// <summary>
	/// Does nothing without a data manager; after this component is handed to it, the general
	/// runtime array is emptied.
	/// </summary>
	public virtual void Serialize()
	{
		if (renderPlayerMenuDataManager)
		{
			renderPlayerMenuDataManager.DoSerializeObject(this);
			searchDataContainer.searchData = new RenderPlayerMenuSearchDataStruct[]{};
		}
	}
	/// <summary>
	/// Rebuilds runtime arrays from serialized entries, turning ids or table indexes into project
	/// objects. Only the general array is reset first; the other three containers get the converted
	/// entries appended after what they already hold.
	/// </summary>
	public virtual void Deserialize()
	{
		int j = 0;
		searchDataContainer.searchData = new RenderPlayerMenuSearchDataStruct[]{};
		// The general container is not saved while it is empty, so it may have no serialized data.
		for (j = 0; searchDataContainer.serializedData != null && j < searchDataContainer.serializedData.searchData.Length; j ++)
		{
			searchDataContainer.searchData = searchDataContainer.searchData.Concat(new RenderPlayerMenuSearchDataStruct[]{GetRenderPlayerMenuSearchData(searchDataContainer.serializedData.searchData[j])}).ToArray();
		}
		for (j = 0; j < searchDataTitleContainer.serializedData.searchData.Length; j ++)
		{
			searchDataTitleContainer.searchData = searchDataTitleContainer.searchData.Concat(new RenderPlayerMenuSearchDataStruct[]{GetRenderPlayerMenuSearchData(searchDataTitleContainer.serializedData.searchData[j])}).ToArray();
		}
		for (j = 0; j < searchDataKeywordContainer.serializedData.searchData.Length; j ++)
		{
			searchDataKeywordContainer.searchData = searchDataKeywordContainer.searchData.Concat(new RenderPlayerMenuSearchDataStruct[]{GetRenderPlayerMenuSearchData(searchDataKeywordContainer.serializedData.searchData[j])}).ToArray();
		}
		for (j = 0; j < searchDataCategoryContainer.serializedData.searchData.Length; j ++)
		{
			searchDataCategoryContainer.searchData = searchDataCategoryContainer.searchData.Concat(new RenderPlayerMenuSearchDataStruct[]{GetRenderPlayerMenuSearchData(searchDataCategoryContainer.serializedData.searchData[j])}).ToArray();
		}
	}
	protected RenderPlayerMenuSearchDataStruct newSearchData;
	/// <summary>
	/// Converts one serialized entry into a runtime entry; a fresh entry is made on each call, so
	/// earlier results are untouched even though the field is reused.
	/// </summary>
	public virtual RenderPlayerMenuSearchDataStruct GetRenderPlayerMenuSearchData(SerializableRenderPlayerMenuSearchDataStruct serialzedSearchData)
	{
		int k = 0;
		newSearchData = new RenderPlayerMenuSearchDataStruct();
		newSearchData.word = serialzedSearchData.word;
		// Stored ids are resolved first; an id with no matching project yields null, which is
		// appended like any other result.
		for (k = 0; k < serialzedSearchData.projects.Length; k ++)
		{
			newSearchData.projects = newSearchData.projects.Concat(new RenderPlayerMenuProjectData[]{GetRenderPlayerMenuProjectData(serialzedSearchData.projects[k])}).ToArray();
		}
		// Entries saved as table indexes, with projects emptied, are read through the project
		// table, as in FindProjectId.
		for (k = 0; (serialzedSearchData.projects.Length == 0) && (projectTable != null) && k < serialzedSearchData.projectIndexes.Length; k ++)
		{
			// Indexes at or beyond the table length are skipped rather than read.
			if (serialzedSearchData.projectIndexes[k] < projectTable.GetProjectsLength())
			{
				newSearchData.projects = newSearchData.projects.Concat(new RenderPlayerMenuProjectData[]{GetRenderPlayerMenuProjectData(projectTable.GetProjectByIndex(serialzedSearchData.projectIndexes[k]))}).ToArray();
			}
		}

		return newSearchData;
	}
	protected RenderPlayerMenuProjectData newProjectData;
	/// <summary>
	/// Linear search of the data manager's projects for the first id equal to projectId; returns
	/// null when nothing matches or no data manager can be found, looking the manager up again if
	/// it is not set yet.
	/// </summary>
	public virtual RenderPlayerMenuProjectData GetRenderPlayerMenuProjectData(string projectId)
	{
		int k = 0;
		newProjectData = null;
		if (renderPlayerMenuDataManager == null)
		{
			GetRenderPlayerMenuDataManager();
		}
		if (renderPlayerMenuDataManager != null)
		{
			for (k = 0; k < renderPlayerMenuDataManager.projects.Length; k ++)
			{
				if (renderPlayerMenuDataManager.projects[k].id == projectId)
				{
					newProjectData = renderPlayerMenuDataManager.projects[k];
					break;
				}
			}
		}

		return newProjectData;
	}

	/// <summary>
	/// Expands only part of the general array per call, so with autoExpandSearchData the work is
	/// spread over successive frames.
	/// </summary>
	public virtual void ExpandSearchData()
	{
		int j = 0;
		// The length is taken before the loop because AddSearchData can append new prefix words to
		// this same array while it runs.
		searchDataLength = searchDataContainer.searchData.Length;
		// Advances a window of searchDataExpansionSize entries per call; e.g. index 20, size 10,
		// length 25 gives a limit of 30, which is clamped to 25, so entries 20 to 24 are expanded.
		int limitTmp = searchDataIndex + searchDataExpansionSize;
		if (limitTmp > searchDataLength)
		{
			limitTmp = searchDataLength;
		}

		// When the window reaches the end of the array, the final check below resets the index
		// to 0.
		for (j = searchDataIndex; j < limitTmp; j ++)
		{
			// A skipped entry widens the window by one, so each call tries to produce up to
			// searchDataExpansionSize successful expansions. The limit does not grow past the
			// array length.
			if (!AddSearchData(searchDataContainer.searchData[j]) && (limitTmp < searchDataContainer.searchData.Length))
			{
				limitTmp ++;
			}
		}

		searchDataIndex = limitTmp;
		// The run ends only if the array did not grow during this call. For example, with a start
		// length of 25, a limit ending at 25 and three prefixes appended, the length is 28, so the
		// index stays at 25 and the next call covers entries 25 to 27.
		if ((searchDataLength == searchDataContainer.searchData.Length) 
			&& (limitTmp == searchDataLength))
		{
			autoExpandSearchData = false;
			searchDataIndex = 0;
		}
	}

	/// <summary>
	/// Expands one entry by one letter: each of its projects is added under the word minus its last
	/// character in the general container, so "water" with two projects adds both to "wate", and a
	/// later pass on "wate" gives "wat". Words shorter than minimumKeywordLength, or with
	/// maximumExpandedProjectCount projects or more, are left alone and return false.
	/// </summary>
	public virtual bool AddSearchData(RenderPlayerMenuSearchDataStruct searchData)
	{
		int k = 0;
		if ((searchData.word.Length >= renderPlayerMenuSearch.minimumKeywordLength)
			&& (searchData.projects.Length < renderPlayerMenuSearch.maximumExpandedProjectCount))
		{
			string subwordTmp = searchData.word.Substring(0, searchData.word.Length - 1);
			for (k = 0; k < searchData.projects.Length; k ++)
			{
				AddSearchData(subwordTmp, searchData.projects[k]);
			}
			return true;
		}

		return false;
	}
	/// <summary>
	/// Repeats passes until a pass stops raising the total project count of the entries it
	/// expanded; totals 40, 55, 55 give deltas 40, 15, 0 and stop after the third pass. The total
	/// can also drop and end the loop when entries reach the maximum count. The length is re-read
	/// on each iteration, so prefixes appended in a pass are expanded in that same pass.
	/// </summary>
	public virtual void FullExpandSearchData()
	{
		int j = 0;
		int wordCount = 0;
		int lastWordCount = 0;
		int delta = 1;

		while (delta > 0)
		{
			wordCount = 0;
			for (j = 0; j < searchDataContainer.searchData.Length; j ++)
			{
			    if (AddSearchData(searchDataContainer.searchData[j]))
			    {
					wordCount += searchDataContainer.searchData[j].projects.Length;
			    }
			}

			delta = wordCount - lastWordCount;
			lastWordCount = wordCount;
			Debug.Log("expand - " + wordCount + " +" + delta);
		}
		Debug.Log("DONE - " + wordCount);
	}

	/// <summary>
	/// Concatenates the results of all four containers without removing duplicates, so a project
	/// found by both title and keyword appears twice.
	/// </summary>
	public virtual RenderPlayerMenuProjectData[] FindProject(string keyword)
	{
		RenderPlayerMenuProjectData[] projectsTmp = new RenderPlayerMenuProjectData[]{};
		if (searchDataContainer != null)
		{
			projectsTmp = projectsTmp.Concat(FindProject(keyword, searchDataContainer.searchData)).ToArray();
		}
		if (searchDataTitleContainer != null)
		{
			projectsTmp = projectsTmp.Concat(FindProject(keyword, searchDataTitleContainer.searchData)).ToArray();
		}
		if (searchDataKeywordContainer != null)
		{
			projectsTmp = projectsTmp.Concat(FindProject(keyword, searchDataKeywordContainer.searchData)).ToArray();
		}
		if (searchDataCategoryContainer != null)
		{
			projectsTmp = projectsTmp.Concat(FindProject(keyword, searchDataCategoryContainer.searchData)).ToArray();
		}

		return projectsTmp;
	}
	/// <summary>
	/// Each space-separated query word must equal a stored word exactly (case-sensitive), and a
	/// word with no entry is ignored. Each match narrows the running result to the projects it
	/// shares with it, but an empty running result is replaced by the next match: if "red" and
	/// "car" share no project, "red car boat" returns the projects of "boat".
	/// </summary>
	public virtual RenderPlayerMenuProjectData[] FindProject(string keyword, RenderPlayerMenuSearchDataStruct[] _searchData)
	{
		int j = 0;
		// Each keyword's position is looked up in the array passed in, so it always matches
		// _searchData. For duplicate words, the last index wins.
		if (searchDataContainer.searchDataIndexTable.Count == 0)
		{
			InitSearchTable();
		}

		string[] keywords = keyword.Split(" "[0]);
		RenderPlayerMenuProjectData[] projectsNewTmp = new RenderPlayerMenuProjectData[]{};
		for (j = 0; j < keywords.Length; j ++)
		{
			int indexTmp = Array.FindLastIndex(_searchData, d => d.word == keywords[j]);
			if (indexTmp >= 0)
			{
				var searchData = _searchData[indexTmp];
				if (projectsNewTmp.Length != 0)
				{
					projectsNewTmp = GetProjectArraySection(projectsNewTmp, searchData.projects);
				}
				else
				{
					projectsNewTmp = searchData.projects;
				}
			}
		}

		return projectsNewTmp;
	}

	/// <summary>
	/// Only the container whose type equals searchType is searched, and only through its serialized
	/// entries; a missing serialized object gives an empty array.
	/// </summary>
	public virtual string[] FindProjectId(string keyword, RenderPlayerMenuSearchType searchType)
	{
		string[] projectIdsTmp = new string[]{};
		if ((searchType == RenderPlayerMenuSearchType.General) && (searchDataContainer.serializedData != null))
		{
			projectIdsTmp = projectIdsTmp.Concat(FindProjectId(keyword, searchDataContainer.serializedData.searchData)).ToArray();
		}
		if ((searchType == RenderPlayerMenuSearchType.Title) && (searchDataTitleContainer.serializedData != null))
		{
			projectIdsTmp = projectIdsTmp.Concat(FindProjectId(keyword, searchDataTitleContainer.serializedData.searchData)).ToArray();
		}
		if ((searchType == RenderPlayerMenuSearchType.Keyword) && (searchDataKeywordContainer.serializedData != null))
		{
			projectIdsTmp = projectIdsTmp.Concat(FindProjectId(keyword, searchDataKeywordContainer.serializedData.searchData)).ToArray();
		}
		if ((searchType == RenderPlayerMenuSearchType.Category) && (searchDataCategoryContainer.serializedData != null))
		{
			projectIdsTmp = projectIdsTmp.Concat(FindProjectId(keyword, searchDataCategoryContainer.serializedData.searchData)).ToArray();
		}

		return projectIdsTmp;
	}
	/// <summary>
	/// Returns project ids from serialized entries, taken from projects or, once UpdateProjectTable
	/// has emptied those, from projectIndexes read through projectTable.
	/// </summary>
	public virtual string[] FindProjectId(string keyword, SerializableRenderPlayerMenuSearchDataStruct[] _searchData)
	{
		int j = 0;
		int k = 0;

		if ((searchDataContainer.searchDataIndexTable.Count == 0) && !searchInSubstrings)
		{
			InitSearchTable();
		}

		string[] keywords = keyword.Split(" "[0]);
		string[] projectIdsTmp = new string[]{};
		// Dot-delimited record of ids already returned, such as ".a..b.", so checking ".a." skips
		// repeats without also matching an id like "ab".
		string projectIdsCheck = "";

		SerializableRenderPlayerMenuSearchDataStruct searchDataTmp = null;
		string[] _projectIds = null;
		for (j = 0; j < keywords.Length; j ++)
		{
			// Prefix mode: a stored word matches when its leading characters equal the keyword, so
			// "wat" matches "water" and "wat", but "water" does not match "wat". Ids from every
			// match of every keyword are combined as a union, not intersected.
			if (searchInSubstrings)
			{
				if (keywords[j].Length > 0)
				{
					for (int i = 0; i < _searchData.Length; i ++)
					{
						if (keywords[j] == _searchData[i].word.Substring(0, Mathf.Min(keywords[j].Length, _searchData[i].word.Length)).Trim())
						{
							searchDataTmp = _searchData[i];
							_projectIds = new string[]{};
							if (searchDataTmp.projects.Length != 0)
							{
								for (k = 0; k < searchDataTmp.projects.Length; k ++)
								{
									if (!projectIdsCheck.Contains("." + searchDataTmp.projects[k] + "."))
									{
										projectIdsTmp = projectIdsTmp.Concat(new string[]{searchDataTmp.projects[k]}).ToArray();
										projectIdsCheck = projectIdsCheck + "." + searchDataTmp.projects[k] + ".";
									}
								}
							}
							else if ((searchDataTmp.projectIndexes.Length != 0) && (projectTable != null))
							{
								for (k = 0; k < searchDataTmp.projectIndexes.Length; k ++)
								{
									if ((searchDataTmp.projectIndexes[k] < projectTable.GetProjectsLength())
										&& !projectIdsCheck.Contains("." + projectTable.GetProjectByIndex(searchDataTmp.projectIndexes[k]) + "."))
									{
										projectIdsTmp = projectIdsTmp.Concat(new string[]{projectTable.GetProjectByIndex(searchDataTmp.projectIndexes[k])}).ToArray();
										projectIdsCheck = projectIdsCheck + "." + projectTable.GetProjectByIndex(searchDataTmp.projectIndexes[k]) + ".";
									}
								}
							}
						}
					}
				}
			}
			else if (searchDataContainer.searchDataIndexTable.Contains(keywords[j]))
			{
				searchDataTmp = _searchData[Convert.ToInt32(searchDataContainer.searchDataIndexTable[keywords[j]])];
				_projectIds = new string[]{};
				if (searchDataTmp.projects.Length != 0)
				{
					for (k = 0; k < searchDataTmp.projects.Length; k ++)
					{
						_projectIds = _projectIds.Concat(new string[]{searchDataTmp.projects[k]}).ToArray();
					}
				}
				else if ((searchDataTmp.projectIndexes.Length != 0) && (projectTable != null))
				{
					for (k = 0; k < searchDataTmp.projectIndexes.Length; k ++)
					{
						if (searchDataTmp.projectIndexes[k] < projectTable.GetProjectsLength())
						{
							_projectIds = _projectIds.Concat(new string[]{projectTable.GetProjectByIndex(searchDataTmp.projectIndexes[k])}).ToArray();
						}
					}
				}

				if (projectIdsTmp.Length != 0)
				{
					projectIdsTmp = GetProjectArraySection(projectIdsTmp, _projectIds);
				}
				else
				{
					projectIdsTmp = _projectIds;
				}
			}
		}

		return projectIdsTmp;
	}

	/// <summary>
	/// Replaces each serialized entry's project ids with projectTable indexes in all four
	/// containers, editing the serialized arrays in place.
	/// </summary>
	public virtual void UpdateProjectTable()
	{
		if (searchDataContainer.serializedData != null)
		{
			UpdateProjectTable(searchDataContainer.serializedData.searchData);
		}
		if (searchDataTitleContainer.serializedData != null)
		{
			UpdateProjectTable(searchDataTitleContainer.serializedData.searchData);
		}
		if (searchDataKeywordContainer.serializedData != null)
		{
			UpdateProjectTable(searchDataKeywordContainer.serializedData.searchData);
		}
		if (searchDataCategoryContainer.serializedData != null)
		{
			UpdateProjectTable(searchDataCategoryContainer.serializedData.searchData);
		}
	}
	/// <summary>
	/// Does nothing without a project table. Entries that have no ids keep their current indexes,
	/// so a second run does not wipe the indexes written by the first.
	/// </summary>
	public virtual void UpdateProjectTable(SerializableRenderPlayerMenuSearchDataStruct[] _searchData)
	{
		int j = 0;
		int k = 0;

		if (projectTable != null)
		{
			for (j = 0; j < _searchData.Length; j ++)
			{
				if (_searchData[j].projects.Length != 0)
				{
					_searchData[j].projectIndexes = new int[]{};
					for (k = 0; k < _searchData[j].projects.Length; k ++)
					{
						_searchData[j].projectIndexes = _searchData[j].projectIndexes.Concat(new int[]{projectTable.GetProjectIndex(_searchData[j].projects[k])}).ToArray();
					}
					// Emptying projects is what makes the readers fall back to projectIndexes.
					_searchData[j].projects = new string[]{};
				}
			}
		}
	}

	/// <summary>
	/// Ordered intersection: keeps the items of projects1, in their order, that also occur in
	/// projects2, so [a, b, c] and [c, a] give [a, c]; an item repeated in projects1 is kept each
	/// time it appears.
	/// </summary>
	public virtual RenderPlayerMenuProjectData[] GetProjectArraySection(RenderPlayerMenuProjectData[] projects1,
	                                                                                                               RenderPlayerMenuProjectData[] projects2)
	{
		int j = 0;
		int k = 0;

		RenderPlayerMenuProjectData[] projectsNewTmp = new RenderPlayerMenuProjectData[]{};
		for (j = 0; j < projects1.Length; j ++)
		{
			for (k = 0; k < projects2.Length; k ++)
			{
				if (projects1[j] == projects2[k])
				{
					projectsNewTmp = projectsNewTmp.Concat(new RenderPlayerMenuProjectData[]{projects1[j]}).ToArray();
					break;
				}
			}
		}

		return projectsNewTmp;
	}
	/// <summary>
	/// Same ordered intersection for id strings, compared by value.
	/// </summary>
	public virtual string[] GetProjectArraySection(string[] projects1,
	                                                                               string[] projects2)
	{
		int j = 0;
		int k = 0;

		string[] projectsNewTmp = new string[]{};
		for (j = 0; j < projects1.Length; j ++)
		{
			for (k = 0; k < projects2.Length; k ++)
			{
				if (projects1[j] == projects2[k])
				{
					projectsNewTmp = projectsNewTmp.Concat(new string[]{projects1[j]}).ToArray();
					break;
				}
			}
		}

		return projectsNewTmp;
	}

	/// <summary>
	/// Each container uses its serialized entries when present and its runtime array otherwise.
	/// </summary>
	public virtual void InitSearchTable()
	{
		if (searchDataContainer.serializedData)
		{
			InitSearchTable(searchDataContainer.serializedData.searchData);
		}
		else
		{
			InitSearchTable(searchDataContainer.searchData);
		}
		if (searchDataTitleContainer.serializedData)
		{
			InitSearchTable(searchDataTitleContainer.serializedData.searchData);
		}
		else
		{
			InitSearchTable(searchDataTitleContainer.searchData);
		}
		if (searchDataKeywordContainer.serializedData)
		{
			InitSearchTable(searchDataKeywordContainer.serializedData.searchData);
		}
		else
		{
			InitSearchTable(searchDataKeywordContainer.searchData);
		}
		if (searchDataCategoryContainer.serializedData)
		{
			InitSearchTable(searchDataCategoryContainer.serializedData.searchData);
		}
		else
		{
			InitSearchTable(searchDataCategoryContainer.searchData);
		}
	}
	/// <summary>
	/// Clears the general container's table, whichever array is passed, and maps each word to its
	/// index; a repeated word keeps its last index, so [sun, sea, sun] gives sun → 2 and sea → 1.
	/// </summary>
	public virtual void InitSearchTable(SerializableRenderPlayerMenuSearchDataStruct[] _searchData)
	{
		int j = 0;

		searchDataContainer.searchDataIndexTable.Clear();
		for (j = 0; j < _searchData.Length; j ++)
		{
			if (!searchDataContainer.searchDataIndexTable.Contains(_searchData[j].word))
			{
				searchDataContainer.searchDataIndexTable.Add(_searchData[j].word, j);
			}
			else
			{
				searchDataContainer.searchDataIndexTable[_searchData[j].word] = j;
			}
		}
	}
	/// <summary>
	/// Same mapping, built from runtime entries.
	/// </summary>
	public virtual void InitSearchTable(RenderPlayerMenuSearchDataStruct[] _searchData)
	{
		int j = 0;

		searchDataContainer.searchDataIndexTable.Clear();
		for (j = 0; j < _searchData.Length; j ++)
		{
			if (!searchDataContainer.searchDataIndexTable.Contains(_searchData[j].word))
			{
				searchDataContainer.searchDataIndexTable.Add(_searchData[j].word, j);
			}
			else
			{
				searchDataContainer.searchDataIndexTable[_searchData[j].word] = j;
			}
		}
	}

	/// <summary>
	/// Clears the runtime arrays and index tables of all four containers; serialized data is left
	/// as it is, so Deserialize can restore them.
	/// </summary>
	public virtual void DeleteSearchData()
	{
		searchDataContainer.searchData = new RenderPlayerMenuSearchDataStruct[]{};
		searchDataContainer.searchDataIndexTable.Clear();
		searchDataTitleContainer.searchData = new RenderPlayerMenuSearchDataStruct[]{};
		searchDataTitleContainer.searchDataIndexTable.Clear();
		searchDataKeywordContainer.searchData = new RenderPlayerMenuSearchDataStruct[]{};
		searchDataKeywordContainer.searchDataIndexTable.Clear();
		searchDataCategoryContainer.searchData = new RenderPlayerMenuSearchDataStruct[]{};
		searchDataCategoryContainer.searchDataIndexTable.Clear();
	}

	public virtual void CreateSearchData()
	{
		CreateSearchData(false);
	}
	/// <summary>
	/// Builds data only while no container has serialized data, and only if the general array is
	/// empty unless forceCreation is set. The general array is cleared, but the title, keyword and
	/// category containers are not, so new words and projects are added to what they already hold.
	/// </summary>
	public virtual void CreateSearchData(bool forceCreation)
	{
		if ((searchDataContainer.serializedData == null) && (searchDataTitleContainer.serializedData == null) && (searchDataKeywordContainer.serializedData == null) && (searchDataCategoryContainer.serializedData == null) && (searchDataContainer.searchData.Length == 0 || forceCreation))
		{
			searchDataContainer.searchData = new RenderPlayerMenuSearchDataStruct[]{};
			searchDataContainer.searchDataIndexTable.Clear();

			DoCreateSearchData(true, true);
		}
	}

	public virtual void DoCreateSearchData()
	{
		DoCreateSearchData(true, true);
	}
	/// <summary>
	/// Fills the title, keyword and category containers from every project in three separate
	/// passes. All text is lowercased here and matching is case-sensitive, so only lowercase query
	/// words find these entries.
	/// </summary>
	public virtual void DoCreateSearchData(bool useTitles, bool useKeywords)
	{
		int j = 0;
		int k = 0;

		string languageIdTmp = languageId;
		// For "sr_la" the Serbian text is fetched with "sr" and then converted to Latin script
		// before splitting.
		if (kUtils.StringsEqual(languageId, "sr_la"))
		{
			languageIdTmp = "sr";
		}

		char[] forTrimming = null;
		for (j = 0; j < renderPlayerMenuDataManager.projects.Length; j ++)
		{
			if (useTitles)
			{
				string value = renderPlayerMenuDataManager.projects[j].GetTitleText(languageIdTmp, true);
				if (kUtils.StringsEqual(languageId, "sr_la"))
				{
					value = kConverter.SerbianCyrillicToLatin(value);
				}

				if (!String.IsNullOrEmpty(value))
				{
					value = TrimWord(value);
					// Title words are split on single spaces after TrimWord, and the empty pieces
					// left by repeated spaces are skipped.
					string[] titleWords = value.Split(" "[0]);
					for (k = 0; k < titleWords.Length; k ++)
					{
						if (titleWords[k] != "")
						{
							AddSearchData(titleWords[k], renderPlayerMenuDataManager.projects[j], searchDataTitleContainer);
						}
					}
				}
			}
		}

		for (j = 0; j < renderPlayerMenuDataManager.projects.Length; j ++)
		{
			if (useKeywords)
			{
				string value = renderPlayerMenuDataManager.projects[j].GetKeywordText(languageIdTmp, true).ToLower();
				if (kUtils.StringsEqual(languageId, "sr_la"))
				{
					value = kConverter.SerbianCyrillicToLatin(value);
				}

				if (!String.IsNullOrEmpty(value))
				{
					// Keywords are split on commas, not spaces, so a phrase such as "solar system"
					// is stored as one word, which prefix mode still finds for the query word
					// "solar". Keyword text does not pass through TrimWord, so its brackets and
					// dashes stay.
					string[] titleWordsTmp = value.Split(","[0]);
					for (k = 0; k < titleWordsTmp.Length; k ++)
					{
						// Quotes, spaces and line breaks are stripped from both ends of each
						// phrase.
						forTrimming = new char[]{'"', '”', ' ', '\n', '\r'};
						titleWordsTmp[k] = titleWordsTmp[k].Trim(forTrimming);
						if (titleWordsTmp[k] != "")
						{
							AddSearchData(titleWordsTmp[k], renderPlayerMenuDataManager.projects[j], searchDataKeywordContainer);
						}
					}
				}
			}
		}

		for (j = 0; j < renderPlayerMenuDataManager.projects.Length; j ++)
		{
			// Projects without a main category are skipped; category titles are cleaned and split
			// like project titles.
			if (useTitles && (renderPlayerMenuDataManager.projects[j].mainSyntheticCategory != null))
			{
				string value = renderPlayerMenuDataManager.projects[j].mainSyntheticCategory.GetTitle(languageIdTmp);
				if (kUtils.StringsEqual(languageId, "sr_la"))
				{
					value = kConverter.SerbianCyrillicToLatin(value);
				}

				if (!String.IsNullOrEmpty(value))
				{
					value = TrimWord(value);
					string[] titleWords = value.Split(" "[0]);
					for (k = 0; k < titleWords.Length; k ++)
					{
						if (titleWords[k] != "")
						{
							AddSearchData(titleWords[k], renderPlayerMenuDataManager.projects[j], searchDataCategoryContainer);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds to the general container, which the expansion methods read.
	/// </summary>
	public virtual void AddSearchData(string word, RenderPlayerMenuProjectData project)
	{
		// The hashtable is not serialized, so it is rebuilt from the array when empty.
		if (searchDataContainer.searchDataIndexTable.Count == 0 && searchDataContainer.searchData.Length > 0)
		{
			InitSearchTable(searchDataContainer.searchData);
		}
		AddSearchData(word, project, searchDataContainer);
	}
	/// <summary>
	/// Appends a new entry for an unknown word and records its index in the table, while a known
	/// word only gains the project through AddProject. The table must already list every word in
	/// the array; otherwise that word is appended a second time.
	/// </summary>
	public virtual void AddSearchData(string word, RenderPlayerMenuProjectData project, RenderPlayerMenuSearchDataContainer _searchDataContainer)
	{
		if (!_searchDataContainer.searchDataIndexTable.Contains(word))
		{
			_searchDataContainer.searchData = _searchDataContainer.searchData.Concat(new RenderPlayerMenuSearchDataStruct[]{new RenderPlayerMenuSearchDataStruct(word, project)}).ToArray();
	        _searchDataContainer.searchDataIndexTable.Add(word, _searchDataContainer.searchData.Length - 1);
		}
		else
		{
			int indexTmp = Convert.ToInt32(_searchDataContainer.searchDataIndexTable[word]);
	        _searchDataContainer.searchData[indexTmp].AddProject(project);
		}
	}

	/// <summary>
	/// Turns brackets, dashes, commas, periods, quote marks, small angle brackets and degree signs
	/// into spaces, maps superscript and subscript digits and signs to plain ones, then lowercases.
	/// Dashes become spaces before the superscript minus is mapped, so that minus survives: "O²⁻
	/// (ion)" gives "o2-  ion ".
	/// </summary>
	public virtual string TrimWord(string word)
	{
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
		
		word = word.ToLower();

		return word;
	}

}
