/*
 * Editor tool driven by Inspector checkboxes. While its mapping table is empty, Update fills it
 * with fixed pairs of main and sub category ids, each paired with a synthetic category. Each
 * ticked flag runs its job once and is then cleared. SetMainSyntheticCategory gives the data
 * manager's projects a main synthetic category from that table. OptimizeMainSyntheticCategory then
 * moves single projects from crowded categories into the least-used one and writes an HTML log of
 * each pass. WriteTable checks the table against each project's own categories and writes an HTML
 * report; all jobs share the manager reference and categoryData.
 */
using UnityEngine;
using System.IO;
using System.Linq;
using System.Text;

[System.Serializable]
[ExecuteInEditMode]
public class RenderPlayerMenuProjectLogoManager : MonoBehaviour
{

	[HideInInspector]
	public string additionalProperties;

	/// <summary>
	/// Only read by GetSerializedProjectData; nothing in this class fills it.
	/// </summary>
	public SerializableRenderPlayerMenuProjectLogoData serializedData;

	/// <summary>
	/// Rows pairing a main and sub category with a synthetic category; while the array is empty,
	/// Update rebuilds it through InitCategoryData.
	/// </summary>
	public RenderPlayerMenuProjectLogoManagerCategoryData[] categoryData = new RenderPlayerMenuProjectLogoManagerCategoryData[0];

	public bool setMainSyntheticCategory;

	public bool optimizeMainSyntheticCategory;

	/// <summary>
	/// Upper bound on optimization passes; each pass decrements it and nothing restores it, so
	/// after a full run it is 0 and the next run does no passes until it is set again.
	/// </summary>
	public int iteration = 3;

	/// <summary>
	/// Categories already found to hold the project picked for them; they are skipped when looking
	/// for the least-used category, and SetMainSyntheticCategory empties the list.
	/// </summary>
	private RenderPlayerMenuSyntheticCategoryData[] excludedSyntheticCategories = new RenderPlayerMenuSyntheticCategoryData[0];

	public bool writeTable;

	public RenderPlayerMenuDataManager renderPlayerMenuDataManager;

	/// <summary>
	/// With ExecuteInEditMode this also runs in the editor, so ticking a checkbox in the Inspector
	/// runs that job once; each flag is reset afterwards so the job does not repeat.
	/// </summary>
	public virtual void Update()
	{
		// If InitCategoryData finds no data manager, AddCategoryData adds nothing, the array stays
		// empty and this retries on the next Update.
		if(categoryData.Length == 0)
		{
			InitCategoryData();
		}
		if(setMainSyntheticCategory)
		{
			SetMainSyntheticCategory();
			setMainSyntheticCategory = false;
		}
		if(optimizeMainSyntheticCategory)
		{
			OptimizeMainSyntheticCategory();
			optimizeMainSyntheticCategory = false;
		}
		if(writeTable)
		{
			WriteTable();
			writeTable = false;
		}
	}

	/// <summary>
	/// Returns an empty array instead of null when no serialized data is assigned.
	/// </summary>
	public virtual SerializableRenderPlayerMenuProjectLogoDataStruct[] GetSerializedProjectData()
	{
		if(serializedData != null)
		{
			return serializedData.projectData;
		}
		return new SerializableRenderPlayerMenuProjectLogoDataStruct[0];
	}

	/// <summary>
	/// Builds one (id, main synthetic category type) entry per project that has a main synthetic
	/// category, in project order.
	/// </summary>
	public virtual SerializableRenderPlayerMenuProjectLogoDataStruct[] GetProjectData()
	{
		SerializableRenderPlayerMenuProjectLogoDataStruct[] projectData = new SerializableRenderPlayerMenuProjectLogoDataStruct[0];
		for(int i = 0; i < renderPlayerMenuDataManager.projects.Length; i++)
		{
			// Unity's bool conversion fails for missing or destroyed objects, so such projects or
			// categories go to the log branch, with the id added when the project itself exists.
			if(renderPlayerMenuDataManager.projects[i] && renderPlayerMenuDataManager.projects[i].mainSyntheticCategory)
			{
				projectData = projectData.Concat(new SerializableRenderPlayerMenuProjectLogoDataStruct[]{
					new SerializableRenderPlayerMenuProjectLogoDataStruct(renderPlayerMenuDataManager.projects[i].id, renderPlayerMenuDataManager.projects[i].mainSyntheticCategory.type)
				}).ToArray();
			}
			else
			{
				Debug.Log("!renderPlayerMenuDataManager.projects[i].mainSyntheticCategory" + ((renderPlayerMenuDataManager.projects[i] != null) ? (" - " + renderPlayerMenuDataManager.projects[i].id) : ""));
			}
		}
		return projectData;
	}

	public virtual bool IsSyntheticCategoryInArray(RenderPlayerMenuSyntheticCategoryData syntheticCategory, RenderPlayerMenuSyntheticCategoryData[] array)
	{
		for(int i = 0; i < array.Length; i++)
		{
			if(array[i] == syntheticCategory)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Each pass counts, per non-Menu category, the projects whose main category it is, picks the
	/// least-used category, then takes its project whose current main category is most used and
	/// reassigns it. E.g. with counts A=1, B=5, C=3, A is picked; if A lists p (main B) and q (main
	/// C), p scores 5 and moves to A, giving A=2, B=4.
	/// </summary>
	public virtual void OptimizeMainSyntheticCategory()
	{
		int baseProjectCount = 0;
		int syntheticCategoriesChanged = 1;
		string html = "";
		html += "<table>\n";
		html += "<tr>\n";
		// Header row: one cell per non-Menu category, in the same order as the data rows below.
		for(int i = 0; i < renderPlayerMenuDataManager.syntheticCategories.Length; i++)
		{
			if(renderPlayerMenuDataManager.syntheticCategories[i].type != RenderPlayerMenuSyntheticCategoryType.Menu)
			{
				html += "<td>";
				html += renderPlayerMenuDataManager.syntheticCategories[i].name;
				html += "</td>";
			}
		}
		html += "</tr>\n";

		// syntheticCategoriesChanged only drops to 0 in the already-excluded branch, so in
		// practice the pass count in iteration ends the loop.
		while(syntheticCategoriesChanged > 0 && iteration > 0)
		{
			RenderPlayerMenuSyntheticCategoryData minimumSyntheticCategory = null;
			int minimumProjectCount = 999999999;
			int hitCounter = 0;
			string hitClass = "";
			// Indexed like syntheticCategories, so the three-argument GetBaseProjectCount can look
			// counts up by position; Menu entries stay 0.
			int[] projectCounts = new int[renderPlayerMenuDataManager.syntheticCategories.Length];
			for(int i = 0; i < renderPlayerMenuDataManager.syntheticCategories.Length; i++)
			{
				if(renderPlayerMenuDataManager.syntheticCategories[i].type != RenderPlayerMenuSyntheticCategoryType.Menu)
				{
					hitCounter = GetBaseProjectCount(renderPlayerMenuDataManager.syntheticCategories[i]);
					projectCounts[i] = hitCounter;
					// Strict comparison keeps the earliest category on a tie; excluded categories
					// are never chosen, so with all excluded minimumSyntheticCategory stays null
					// and the pass only adds a table row.
					if(
						hitCounter < minimumProjectCount &&
						!IsSyntheticCategoryInArray(renderPlayerMenuDataManager.syntheticCategories[i], excludedSyntheticCategories)
					)
					{
						minimumProjectCount = hitCounter;
						minimumSyntheticCategory = renderPlayerMenuDataManager.syntheticCategories[i];
					}
				}
			}
			if(minimumSyntheticCategory)
			{
				RenderPlayerMenuProjectData maximumProjectData = null;
				int maximumBaseProjectCount = 0;
				int maximumIndex = -1;
				for(int i = 0; i < minimumSyntheticCategory.projects.Length; i++)
				{
					// The candidate is set as soon as it is picked; this read-back keeps it in step
					// with maximumIndex.
					if(maximumIndex > -1)
					{
						maximumProjectData = minimumSyntheticCategory.projects[maximumIndex];
					}
					// Uses the counts snapshot taken at the start of this pass; a project whose
					// main category is Menu type or missing from the list scores 0, never beats
					// the starting maximum of 0, and so is never chosen.
					baseProjectCount = GetBaseProjectCount(minimumSyntheticCategory.projects[i].mainSyntheticCategory, renderPlayerMenuDataManager.syntheticCategories, projectCounts);
					if(baseProjectCount > maximumBaseProjectCount)
					{
						// A later project with a higher count only replaces the current pick if
						// its priority is at least as high, so higher-priority projects are
						// favoured as the one to move.
						if(maximumProjectData == null || minimumSyntheticCategory.projects[i].priority >= maximumProjectData.priority)
						{
							maximumIndex = i;
							maximumProjectData = minimumSyntheticCategory.projects[i];
							maximumBaseProjectCount = baseProjectCount;
						}
					}
				}
				if(maximumProjectData)
				{
					Debug.Log(minimumSyntheticCategory.name + ": " + maximumProjectData.name + ".mainSyntheticCategory: " + maximumProjectData.mainSyntheticCategory.name + " <- " + minimumSyntheticCategory.name);
					// A pick already in this category means moving it changes nothing; the
					// category is excluded so later passes try the next least-used one.
					if(maximumProjectData.mainSyntheticCategory != minimumSyntheticCategory)
					{
						syntheticCategoriesChanged = 1;
					}
					else if(!IsSyntheticCategoryInArray(minimumSyntheticCategory, excludedSyntheticCategories))
					{
						excludedSyntheticCategories = excludedSyntheticCategories.Concat(new RenderPlayerMenuSyntheticCategoryData[]{minimumSyntheticCategory}).ToArray();
					}
					else
					{
						syntheticCategoriesChanged = 0;
					}
					// The reassignment also runs when nothing changes, which leaves the project as
					// it was.
					maximumProjectData.mainSyntheticCategory = minimumSyntheticCategory;
				}
			}
			// One row per pass, showing the counts after this pass's move, with the chosen
			// category's cell shaded.
			html += "<tr>\n";
			for(int i = 0; i < renderPlayerMenuDataManager.syntheticCategories.Length; i++)
			{
				if(renderPlayerMenuDataManager.syntheticCategories[i] == minimumSyntheticCategory)
				{
					hitClass = " style=\"background-color: #ddeeff\"";
				}
				else
				{
					hitClass = "";
				}
				if(renderPlayerMenuDataManager.syntheticCategories[i].type != RenderPlayerMenuSyntheticCategoryType.Menu)
				{
					html += "<td" + hitClass + ">";
					html += GetBaseProjectCount(renderPlayerMenuDataManager.syntheticCategories[i]);
					html += "</td>";
				}
			}
			html += "</tr>\n";

			iteration--;
		}

		html += "</table>";

		// Overwrites the file on every run; see SaveFile for the path and encoding.
		SaveFile(html, "debugTable.html");
	}

	/// <summary>
	/// Finds the category by reference in the list and returns the count at the same index; returns
	/// 0 when it is absent or null.
	/// </summary>
	public virtual int GetBaseProjectCount(RenderPlayerMenuSyntheticCategoryData syntheticCategory, RenderPlayerMenuSyntheticCategoryData[] syntheticCategories, int[] projectCounts)
	{
		for(int i = 0; i < syntheticCategories.Length; i++)
		{
			if(syntheticCategories[i] == syntheticCategory)
			{
				return projectCounts[i];
			}
		}
		return 0;
	}

	/// <summary>
	/// Counts only projects listed under the category whose main synthetic category is that same
	/// category.
	/// </summary>
	public virtual int GetBaseProjectCount(RenderPlayerMenuSyntheticCategoryData syntheticCategory)
	{
		int count = 0;
		for(int j = 0; j < syntheticCategory.projects.Length; j++)
		{
			if(syntheticCategory.projects[j].mainSyntheticCategory == syntheticCategory)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Clearing the exclusions lets a following optimization start fresh. When several rows match a
	/// project, the last one wins; projects with no matching row keep their current value.
	/// </summary>
	public virtual void SetMainSyntheticCategory()
	{
		excludedSyntheticCategories = new RenderPlayerMenuSyntheticCategoryData[0];
		if(renderPlayerMenuDataManager)
		{
			for(int i = 0; i < renderPlayerMenuDataManager.projects.Length; i++)
			{
				for(int j = 0; j < categoryData.Length; j++)
				{
					if(categoryData[j].mainCategory == renderPlayerMenuDataManager.projects[i].mainCategory && categoryData[j].subCategory == renderPlayerMenuDataManager.projects[i].subCategory)
					{
						renderPlayerMenuDataManager.projects[i].mainSyntheticCategory = categoryData[j].syntheticCategory;
					}
				}
			}
		}
	}

	/// <summary>
	/// First matching row wins; null when no row has this main and sub category pair.
	/// </summary>
	public virtual RenderPlayerMenuSyntheticCategoryData GetSyntheticCategory(RenderPlayerMenuMainCategoryData mainCategory, RenderPlayerMenuSubCategoryData subCategory)
	{
		for(int i = 0; i < categoryData.Length; i++)
		{
			if(categoryData[i].mainCategory == mainCategory && categoryData[i].subCategory == subCategory)
			{
				return categoryData[i].syntheticCategory;
			}
		}
		return null;
	}

	/// <summary>
	/// One row per project: its id; the table's synthetic category, green if the project lists it
	/// among its categories and red if not; then that category's project total and the name of the
	/// project's smallest category, green when the two agree.
	/// </summary>
	public virtual void WriteTable()
	{
		int hColumnIndex;
		string html = "";
		html += "<table border=\"1\">\n";
		for(int i = 0; i < renderPlayerMenuDataManager.projects.Length; i++)
		{
			RenderPlayerMenuSyntheticCategoryData syntheticCategory = GetSyntheticCategory(renderPlayerMenuDataManager.projects[i].mainCategory, renderPlayerMenuDataManager.projects[i].subCategory);
			bool pass = false;
			for(hColumnIndex = 0; hColumnIndex < renderPlayerMenuDataManager.projects[i].syntheticCategories.Length; hColumnIndex++)
			{
				if(renderPlayerMenuDataManager.projects[i].syntheticCategories[hColumnIndex] == syntheticCategory)
				{
					pass = true;
					break;
				}
			}
			string col0Class = "";
			if(pass)
			{
				col0Class = " style=\"background-color: #33dd33\"";
			}
			else
			{
				col0Class = " style=\"background-color: #dd3333\"";
			}
			html += "<tr>\n";
			html += "<td>\n";
			html += renderPlayerMenuDataManager.projects[i].id + "\n";
			html += "</td>\n";
			html += "<td" + col0Class + ">\n";
			if(syntheticCategory)
			{
				html += syntheticCategory.id + "\n";
			}
			html += "</td>\n";
			// Finds the project's listed category with the fewest projects; strict comparison
			// keeps the first one on a tie. With no listed categories minCategory stays null and
			// the cell shows "?".
			int minCount = 999999999;
			RenderPlayerMenuSyntheticCategoryData minCategory = null;
			for(hColumnIndex = 0; hColumnIndex < renderPlayerMenuDataManager.projects[i].syntheticCategories.Length; hColumnIndex++)
			{
				int count = renderPlayerMenuDataManager.projects[i].syntheticCategories[hColumnIndex].projects.Length;
				if(count < minCount)
				{
					minCategory = renderPlayerMenuDataManager.projects[i].syntheticCategories[hColumnIndex];
					minCount = count;
				}
			}
			if(minCategory == syntheticCategory)
			{
				col0Class = " style=\"background-color: #33dd33\"";
			}
			else
			{
				col0Class = " style=\"background-color: #dd3333\"";
			}
			html += "<td" + col0Class + ">\n";
			if(syntheticCategory)
			{
				html += syntheticCategory.projects.Length + " " + ((minCategory != null) ? minCategory.name : "?");
			}
			html += "</td>\n";
			html += "</tr>\n";
		}
		html += "</table>\n";
		SaveFile(html, "categoryTable.html");
	}

	public virtual void SaveFile(string text, string filePath)
	{
		// Appending is off, so the file is replaced. The relative path resolves against the
		// process working directory, and UTF8Encoding(true) writes a byte order mark.
		StreamWriter outStream = new StreamWriter(filePath,false,new System.Text.UTF8Encoding(true));
		outStream.Write(text);
		outStream.Close();
	}

	/// <summary>
	/// Looks up the three objects by id through the data manager and appends one mapping row;
	/// without a manager the call does nothing.
	/// </summary>
	public virtual void AddCategoryData(string mainCategoryId, string subCategoryId, string projectId)
	{
		if(renderPlayerMenuDataManager)
		{
			RenderPlayerMenuMainCategoryData mainCategory = renderPlayerMenuDataManager.GetMainCategory(mainCategoryId);
			RenderPlayerMenuSubCategoryData subCategory = renderPlayerMenuDataManager.GetSubCategory(mainCategoryId, subCategoryId);
			RenderPlayerMenuSyntheticCategoryData syntheticCategory = renderPlayerMenuDataManager.GetSyntheticCategory(projectId);
			categoryData = categoryData.Concat(new RenderPlayerMenuProjectLogoManagerCategoryData[]{
				new RenderPlayerMenuProjectLogoManagerCategoryData(mainCategory, subCategory, syntheticCategory)
			}).ToArray();
		}
	}

	/// <summary>
	/// Fixed mapping table; several sub categories can map to the same synthetic category id, and
	/// the same sub id appears under more than one main id.
	/// </summary>
	public virtual void InitCategoryData()
	{
		if(!renderPlayerMenuDataManager)
		{
			renderPlayerMenuDataManager = FindObjectOfType<RenderPlayerMenuDataManager>();
		}
		AddCategoryData("ANY", "irodalom", "muveszetek");
		AddCategoryData("ANY", "nyelvtan", "muveszetek");
		AddCategoryData("BIO", "allat", "elovilag");
		AddCategoryData("BIO", "ember", "ember");
		AddCategoryData("BIO", "micro", "kemiaszerves");
		AddCategoryData("BIO", "noveny", "elovilag");
		AddCategoryData("ENK", "hangszer", "zene");
		AddCategoryData("FIZ", "elektro", "fizika");
		AddCategoryData("FIZ", "kvantum", "fizika");
		AddCategoryData("FIZ", "mechanika", "fizika");
		AddCategoryData("FIZ", "termo", "fizika");
		AddCategoryData("FOL", "altalanos", "foldrajz");
		AddCategoryData("FOL", "tarsadalom", "gazdasag");
		AddCategoryData("FOL", "termeszet", "foldrajz");
		AddCategoryData("KEM", "fizikai", "kemiaaltalanos");
		AddCategoryData("KEM", "szerves", "kemiaszerves");
		AddCategoryData("KEM", "szervetlen", "kemiaszervetlen");
		AddCategoryData("MAT", "algebra", "matematika");
		AddCategoryData("MAT", "diszkretmat", "matematika");
		AddCategoryData("MAT", "geometria", "matematika");
		AddCategoryData("MAT", "logika", "matematika");
		AddCategoryData("MAT", "valszam", "matematika");
		AddCategoryData("TCH", "energia", "gazdasag");
		AddCategoryData("TCH", "gyartas", "gazdasag");
		AddCategoryData("TCH", "kozlekedes", "kozlekedes");
		AddCategoryData("TER", "elovilag", "elovilag");
		AddCategoryData("TER", "tajekozodas", "technika");
		AddCategoryData("TER", "testunk", "elovilag");
		AddCategoryData("TOR", "kozepkor", "kozepkor");
		AddCategoryData("TOR", "modernkor", "modernkor");
		AddCategoryData("TOR", "okor", "okor");
		AddCategoryData("TOR", "oskor", "oskor");
		AddCategoryData("TOR", "ujkor", "ujkor");
		AddCategoryData("VIZ", "kozepkor", "kozepkor");
		AddCategoryData("VIZ", "modernkor", "modernkor");
		AddCategoryData("VIZ", "okor", "okor");
		AddCategoryData("VIZ", "oskor", "oskor");
		AddCategoryData("VIZ", "ujkor", "ujkor");
	}
}
