/*
 * Holds one priority level's projects with a read cursor that the wall builder advances one
 * project at a time.
 */
using UnityEngine;

[System.Serializable]
public class Menu3DWallScenePriorityData
{
	[UnityEngine.HideInInspector]
	public string name;

	public int priority;
	public RenderPlayerMenuProjectData[] projects;

	private int projectIndex = 0;

	public Menu3DWallScenePriorityData(int priority)
	{
		projects = new RenderPlayerMenuProjectData[0];
		this.priority = priority;
	}

	/// <summary>
	/// Skips null entries, such as those nulled by trimming, and returns null once the cursor
	/// passes the end.
	/// </summary>
	public virtual RenderPlayerMenuProjectData GetNextProject()
	{
		RenderPlayerMenuProjectData project = null;
		while (project == false && projectIndex < projects.Length)
		{
			project = projects[projectIndex];
			projectIndex++;
		}
		return project;
	}

	public virtual int GetProjectIndex()
	{
		return projectIndex;
	}

	public virtual void ResetProjectIndex()
	{
		projectIndex = 0;
	}

	public virtual void IncrementProjectIndex()
	{
		projectIndex ++;
	}
}
