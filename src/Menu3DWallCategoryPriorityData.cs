/*
 * Sorts one synthetic category's projects into buckets by priority for the wall builder to draw
 * from. Buckets added by AddPriorityData get a priority equal to their index. Projects in the
 * manager's excluded scenes are skipped when counting and trimming; without a manager nothing is
 * excluded.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class Menu3DWallCategoryPriorityData
{
	[UnityEngine.HideInInspector]
	public string name;

	private Menu3DCategory category;
	public RenderPlayerMenuSyntheticCategoryData syntheticCategory;
	public Menu3DWallScenePriorityData[] priorityData = new Menu3DWallScenePriorityData[0];

	public int categoryElementGap = 7;
	public int usedElementCount;

	private Menu3DManager manager;

	public Menu3DWallCategoryPriorityData(RenderPlayerMenuSyntheticCategoryData _syntheticCategory, Menu3DWallScenePriorityData[] _priorityData)
	{
		name = _syntheticCategory.name;
		syntheticCategory = _syntheticCategory;
		priorityData = new Menu3DWallScenePriorityData[0];
		for (int i = 0; i < _priorityData.Length; i++)
		{
			priorityData = priorityData.Concat(new Menu3DWallScenePriorityData[]{ _priorityData[i] }).ToArray();
		}
	}

	public virtual void SetManager(Menu3DManager _manager)
	{
		manager = _manager;
	}

	public virtual int GetSceneCount()
	{
		int i = 0;
		int sceneCount = 0;
		// Counts the category's projects that are not excluded, or 0 when there is no category.
		if (syntheticCategory)
		{
			for (i = 0; i < syntheticCategory.projects.Length; i++)
			{
				if (IsProjectExcluded(syntheticCategory.projects[i].id) == false)
				{
					sceneCount++;
				}
			}
			return sceneCount;
		}
		return 0;
	}

	/// <summary>
	/// Grows the bucket list until the project's priority has a slot, then appends the project
	/// there. A priority of 2.5 with no buckets creates buckets 0, 1 and 2 and files the project
	/// under 2.
	/// </summary>
	public virtual void AddPriorityData(RenderPlayerMenuProjectData project)
	{
		while (priorityData.Length <= project.priority)
		{
			priorityData = priorityData.Concat(new Menu3DWallScenePriorityData[]{ new Menu3DWallScenePriorityData(priorityData.Length) }).ToArray();
		}
		if (project.priority < priorityData.Length)
		{
			priorityData[Mathf.FloorToInt(project.priority)].projects = priorityData[Mathf.FloorToInt(project.priority)].projects.Concat(new RenderPlayerMenuProjectData[]{ project }).ToArray();
		}
	}

	public virtual bool IsProjectExcluded(string id)
	{
		int i = 0;
		if (manager)
		{
			for (i = 0; i < manager.data.settings.excludedScenes.Length; i++)
			{
				if (manager.data.settings.excludedScenes[i] == id)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Walks the buckets from highest priority down, each from its last project back. Each
	/// non-excluded project spends one unit of the budget; once the budget is spent, the remaining
	/// entries are set to null, and excluded ones are always nulled. With a budget of 2 and a top
	/// bucket of a, b, c, entries c and b stay and a goes. GetNextProject later skips the nulls.
	/// </summary>
	public virtual void TrimLowPriorityScenes(int remainingSceneCount)
	{
		int i = 0;
		int j = 0;
		for (i = priorityData.Length - 1; i >= 0; i--)
		{
			for (j = priorityData[i].projects.Length - 1; j >= 0 ; j--)
			{
				bool isProjectExcluded = IsProjectExcluded(priorityData[i].projects[j].id);
				if (isProjectExcluded == true || remainingSceneCount <= 0)
				{
					priorityData[i].projects[j] = null;
				}
				if (isProjectExcluded == false)
				{
					remainingSceneCount--;
				}
			}
		}
	}
}
