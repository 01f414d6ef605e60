using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Filters the projects of the 3D menu by the items of the filter menu (DataFilterPopupMenu): each
/// item switched on is an icon or a language id, and only the projects that have every filter
/// switched on stay available; the others get the Denied filter state.
/// </summary>
[Serializable]
public class Menu3DFilterManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public List<string> activeFilters = new List<string>();

	public virtual void ApplyDataFilter(string id, bool state)
	{
		if (state && !activeFilters.Contains(id))
		{
			activeFilters.Add(id);
		}
		else if (!state)
		{
			activeFilters.Remove(id);
		}

		foreach (RenderPlayerMenuProjectData projectData in FindObjectsOfType<RenderPlayerMenuProjectData>())
		{
			projectData.filterState = PassesFilters(projectData) ? default(RenderPlayerMenuProjectDataFilterState) : RenderPlayerMenuProjectDataFilterState.Denied;
		}
	}

	public virtual bool PassesFilters(RenderPlayerMenuProjectData projectData)
	{
		foreach (string filter in activeFilters)
		{
			if (!projectData.HasIcon(filter) && !projectData.HasLanguage(filter))
			{
				return false;
			}
		}
		return true;
	}

	public virtual bool HasFilterOn()
	{
		return activeFilters.Count > 0;
	}
}
