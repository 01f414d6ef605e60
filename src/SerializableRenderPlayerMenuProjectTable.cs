/*
 * Stores project ids whose array positions serve as their indexes.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class SerializableRenderPlayerMenuProjectTable : ScriptableObject
{
	public string[] projects = new string[0];
	
	/// <summary>
	/// Returns the existing position, or appends the id and returns the new last index; e.g. an
	/// unknown id in an empty table gets 0.
	/// </summary>
	public virtual int GetProjectIndex (string project)
	{
		for (int i = 0; i < projects.Length; i++) {
			if (projects [i] == project) {
				return i;
			}
		}
	
		projects = projects.Concat (new string[]{project}).ToArray ();
		
		return projects.Length - 1;
	}
	
	public virtual void Setup (RenderPlayerMenuProjectTable projectTable)
	{
		// Replaces the list with the source table's ids in the same order, so their positions
		// match the source.
		projects = new string[0];
		for (int i = 0; i < projectTable.projects.Length; i++) {
			projects = projects.Concat (new string[]{ projectTable.projects [i] }).ToArray ();
		}
	}
}
