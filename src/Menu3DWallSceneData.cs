/*
 * Lays out a wall's projects in dataRow, a flat grid with one cell per column and row, filled
 * column by column. Create rebuilds the per-category priority buckets, works out how many columns
 * each category takes, then calls CreateProjectRow for each category in turn. projectIndex carries
 * over between those calls, so each category fills the cells after the previous one. Within a
 * column, rows 1 and 2 take the highest-priority projects left and other rows the lowest, and
 * spare cells fall back to the manager's project dummy. SetWall must come first, since wall.rows
 * is read without a check.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class Menu3DWallSceneData
{
	public bool create;
	public bool createWall;
	public bool emptyReferences;

	public RenderPlayerMenuSyntheticCategoryData[] syntheticCategories = new RenderPlayerMenuSyntheticCategoryData[0];
	public int minimumSceneCount = 24;
	public Menu3DWallCategoryPriorityData[] categoryPriorityData = new Menu3DWallCategoryPriorityData[0];
	public RenderPlayerMenuData[] dataRow = new RenderPlayerMenuData[0];
	public int fullColumnCount = 28;

	private Menu3DWall wall;

	private Menu3DWallProjectExceptionSettings projectExceptionSettings;

	public int columnCount;
	public int minimumCategoryElementCount;
	public int maximumCategoryElementCount;
	public int elementRemainderCountBase;
	public int elementRemainderCount;

	public int sceneIndex;
	public int projectIndex;

	private int categoryElementGap = 7;

	public virtual void Create()
	{
		int i = 0;
		// With no earlier data, gaps and cell counts are computed fresh below; otherwise each
		// category keeps the gap and used count of the category that was at its index before.
		bool deleteData = categoryPriorityData.Length == 0;
		if (wall != null && projectExceptionSettings == null)
		{
			projectExceptionSettings = wall.gameObject.GetComponent<Menu3DWallProjectExceptionSettings>();
		}
		Menu3DWallCategoryPriorityData[] previousData = categoryPriorityData;
		categoryPriorityData = new Menu3DWallCategoryPriorityData[0];
		CreatePriorityData(syntheticCategories);
		for (i = 0; i < categoryPriorityData.Length && i < previousData.Length; i++)
		{
			categoryPriorityData[i].categoryElementGap = previousData[i].categoryElementGap;
			categoryPriorityData[i].usedElementCount = previousData[i].usedElementCount;
		}

		dataRow = new RenderPlayerMenuData[fullColumnCount * wall.rows.Length];

		sceneIndex = 0;
		projectIndex = 0;
		// Starts each category at 7 columns and removes one column at a time while it holds more
		// than one cell beyond its scene count. With 3 rows and 10 scenes the cells go 21, 18, 15,
		// 12, 9, ending at 3 columns and 9 cells.
		if (deleteData == true)
		{
			for (i = 0; i < categoryPriorityData.Length; i++)
			{
				categoryPriorityData[i].categoryElementGap = categoryElementGap;
				categoryPriorityData[i].usedElementCount = categoryElementGap * wall.rows.Length;
				while (categoryPriorityData[i].usedElementCount - 1 > categoryPriorityData[i].GetSceneCount())
				{
					categoryPriorityData[i].usedElementCount = categoryPriorityData[i].usedElementCount - wall.rows.Length;
					categoryPriorityData[i].categoryElementGap--;
				}
			}
		}

		// With several categories the grid width is the sum of their column gaps.
		if (syntheticCategories.Length > 1)
		{
			fullColumnCount = 0;
			for (i = 0; i < categoryPriorityData.Length; i++)
			{
				fullColumnCount += categoryPriorityData[i].categoryElementGap;
			}
		}

		for (i = 0; i < categoryPriorityData.Length; i++)
		{
			// With several categories, each is trimmed to its cell budget and fills exactly that
			// many cells with one category marker. A single category fills the whole grid, and
			// CreateProjectRow works out its marker count.
			if (categoryPriorityData.Length > 1)
			{
				categoryPriorityData[i].TrimLowPriorityScenes(categoryPriorityData[i].usedElementCount);
				CreateProjectRow(categoryPriorityData[i], categoryPriorityData[i].usedElementCount, categoryPriorityData[i].usedElementCount, 1);
			}
			else
			{
				CreateProjectRow(categoryPriorityData[i], categoryPriorityData[i].GetSceneCount(), fullColumnCount * wall.rows.Length, -1);
			}
		}
	}
	
	
	/// <summary>
	/// Builds one bucketed entry per category and appends it to categoryPriorityData. With more
	/// than one category, a project is filed only under its mainSyntheticCategory, so a project
	/// listed in several categories appears once. Projects flagged by projectExceptionSettings are
	/// left out. Buckets are labelled with priority and size, such as "2 (5)".
	/// </summary>
	public virtual void CreatePriorityData(RenderPlayerMenuSyntheticCategoryData[] categories)
	{
		int i = 0;
		int j = 0;

		for (i = 0; i < categories.Length; i++)
		{
			Menu3DWallScenePriorityData[] _priorityData = new Menu3DWallScenePriorityData[0];
			Menu3DWallCategoryPriorityData _categoryPriorityData = new Menu3DWallCategoryPriorityData(categories[i], _priorityData);
			if (wall)
			{
				_categoryPriorityData.SetManager(wall.GetManager());
			}
			for (j = 0; j < categories[i].projects.Length; j++)
			{
				bool containerV2Check = true;
				if (categories.Length > 1 && categories[i].projects[j].mainSyntheticCategory != categories[i])
				{
					containerV2Check = false;
				}
				if (containerV2Check == true)
				{
					if (projectExceptionSettings == null || projectExceptionSettings.IsException(categories[i].projects[j]) == false)
					{
						_categoryPriorityData.AddPriorityData(categories[i].projects[j]);
					}
				}
			}
			for (j = 0; j < _categoryPriorityData.priorityData.Length; j++)
			{
				_categoryPriorityData.priorityData[j].name = "" + _categoryPriorityData.priorityData[j].priority + " (" + _categoryPriorityData.priorityData[j].projects.Length + ")";
			}
			categoryPriorityData = categoryPriorityData.Concat(new Menu3DWallCategoryPriorityData[]{ _categoryPriorityData }).ToArray();
		}
	}
	
	/// <summary>
	/// Places category markers only when sceneCount reaches minimumSceneCount, dropping any that
	/// fall beyond the grid. Cells are then filled from projectIndex onward, but only where a cell
	/// is empty or holds the element dummy. The loop stops after elementCount cells, and cells it
	/// skipped still count.
	/// </summary>
	public virtual void CreateProjectRow(Menu3DWallCategoryPriorityData categoryPriorityData, int sceneCount, int elementCount, int categoryElementCount)
	{
		int i = 0;
		int j = 0;
		int k = 0;

		if (wall)
		{
			int rowCount = wall.rows.Length;
			if (sceneCount >= minimumSceneCount)
			{
				// With 40 scenes and 3 rows columnCount is 14; at a gap of 7 the maximum marker
				// count is 2.
				columnCount = Mathf.CeilToInt((sceneCount + 0f) / rowCount);
				maximumCategoryElementCount = Mathf.FloorToInt(Mathf.Max(1, Mathf.Floor((columnCount + 0f) / categoryPriorityData.categoryElementGap)));

				if (categoryElementCount == -1)
				{
					// Allows one marker per 7 columns less one cell of scenes: 40 scenes over 3
					// rows gives floor(40 / 20) = 2.
					categoryElementCount = Mathf.FloorToInt((sceneCount + 0f) / (categoryElementGap * rowCount - 1));
				}
				Debug.Log("CreateProjectRow - sceneCount - " + sceneCount + " - elementCount - "+ elementCount + " - categoryElementCount - "+ categoryElementCount);
				// The first marker goes in row 1 of the middle column of the category's span;
				// later ones follow every 7 columns, using this object's gap and not the
				// category's. With a gap of 7, 3 rows and projectIndex 0, markers land in cells 10
				// and 31.
				int index = Mathf.FloorToInt(categoryPriorityData.categoryElementGap * 0.5f) * rowCount + 1 + projectIndex;
				int elementGap = categoryElementGap * rowCount;
				for (i = 0; i < categoryElementCount; i++)
				{
					if (index < dataRow.Length)
					{
						dataRow[index] = categoryPriorityData.syntheticCategory;
					}
					index += elementGap;
				}
			}
			// Bucket cursors restart so that this category's projects are drawn from the start.
			for (i = 0; i < categoryPriorityData.priorityData.Length; i++)
			{
				categoryPriorityData.priorityData[i].ResetProjectIndex();
			}
			for (i = 0; i < dataRow.Length; i++)
			{
				if (projectIndex < dataRow.Length)
				{
					k = projectIndex % rowCount;
					if (dataRow[projectIndex] == null || dataRow[projectIndex] == wall.GetManager().data.settings.elementDummy)
					{
						// k is the row within the current column; rows 1 and 2 take high-priority
						// projects and every other row takes low-priority ones.
						if (k >= 1 && k <= 2)
						{
							dataRow[projectIndex] = GetHighPriorityProject(categoryPriorityData, dataRow);
						}
						else
						{
							dataRow[projectIndex] = GetLowPriorityProject(categoryPriorityData, dataRow);
						}
					}
					projectIndex++;
					j++;
					if (j >= elementCount)
					{
						break;
					}
				}
			}
		}
		else
		{
			Debug.Log("no wall :*(");
		}
	}

	/// <summary>
	/// Nothing is excluded without a wall and a manager.
	/// </summary>
	public virtual bool IsProjectExcluded(string id)
	{
		int i = 0;
		if (wall && wall.GetManager())
		{
			for (i = 0; i < wall.GetManager().data.settings.excludedScenes.Length; i++)
			{
				if (wall.GetManager().data.settings.excludedScenes[i] == id)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Tries buckets from highest priority down. Each GetNextProject call uses up one entry, so an
	/// excluded project is consumed and the search moves on to the next bucket. Falls back to the
	/// project dummy, or to null with no manager.
	/// </summary>
	public virtual RenderPlayerMenuData GetHighPriorityProject(Menu3DWallCategoryPriorityData categoryPriorityData, RenderPlayerMenuData[] dataRow)
	{
		int i = 0;
		RenderPlayerMenuProjectData project = null;
		for (i = categoryPriorityData.priorityData.Length - 1; i >= 0; i--)
		{
			project = categoryPriorityData.priorityData[i].GetNextProject();
			if (project && IsProjectExcluded(project.id) == false)
			{
				return project;
			}
		}
		Debug.Log("no high project left - " + categoryPriorityData.name);
		if (wall && wall.GetManager())
		{
			return wall.GetManager().data.settings.projectDummy;
		}
		return null;
	}

	/// <summary>
	/// Works like GetHighPriorityProject but scans from the lowest-priority bucket up.
	/// </summary>
	public virtual RenderPlayerMenuData GetLowPriorityProject(Menu3DWallCategoryPriorityData categoryPriorityData, RenderPlayerMenuData[] dataRow)
	{
		int i = 0;
		RenderPlayerMenuProjectData project = null;
		for (i = 0 ; i < categoryPriorityData.priorityData.Length; i++)
		{
			project = categoryPriorityData.priorityData[i].GetNextProject();
			if (project && IsProjectExcluded(project.id) == false)
			{
				return project;
			}
		}
		Debug.Log("no low project left - " + categoryPriorityData.name);
		if (wall && wall.GetManager())
		{
			return wall.GetManager().data.settings.projectDummy;
		}
		return null;
	}

	public virtual void SetWall(Menu3DWall wall)
	{
		this.wall = wall;
	}
}
