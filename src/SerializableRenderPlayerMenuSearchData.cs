/*
 * ScriptableObject form of search words, each linked to projects. Setup converts a
 * RenderPlayerMenuSearchDataContainer into entries that hold project indexes from a
 * RenderPlayerMenuProjectTable, or raw project ids when no table is given.
 */
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class SerializableRenderPlayerMenuSearchDataStruct
{	
	public string word;
	
	public string[] projects = new string[0];
	
	public int[] projectIndexes = new int[0];
	
	/// <summary>
	/// Each constructor fills only one of projects or projectIndexes; the other keeps the empty
	/// array from its field initializer.
	/// </summary>
	public SerializableRenderPlayerMenuSearchDataStruct (string _word, string[] _projects)
	{
		this.word = _word;
		this.projects = _projects;
	}
	
	public SerializableRenderPlayerMenuSearchDataStruct (string _word, int[] _projectIndexes)
	{
		this.word = _word;
		this.projectIndexes = _projectIndexes;
	}
}

[Serializable]
public class SerializableRenderPlayerMenuSearchData : ScriptableObject
{
	public SerializableRenderPlayerMenuSearchDataStruct[] searchData = new SerializableRenderPlayerMenuSearchDataStruct[0];

	public virtual void Setup (RenderPlayerMenuSearchDataContainer objectReference, RenderPlayerMenuProjectTable projectTable)
	{
		// Cleared first, so entries end up in the container's order with one entry per container
		// word.
		searchData = new SerializableRenderPlayerMenuSearchDataStruct[0];
		
		for (int i=0; i<objectReference.searchData.Length; i++) {
			
			string _word = objectReference.searchData[i].word;
			
			// With a table, each project id is replaced by the index returned by the table's
			// GetProjectIndex, in the container's project order.
			if ( projectTable != null ) {
			
				int[] _projectIndexes = new int[0];
			
				for (int j=0; j<objectReference.searchData[i].projects.Length; j++) {				
					_projectIndexes = _projectIndexes.Concat (new int[]{projectTable.GetProjectIndex ( objectReference.searchData[i].projects[j].id ) }).ToArray ();
				}
			
				searchData = searchData.Concat (new SerializableRenderPlayerMenuSearchDataStruct[]{new SerializableRenderPlayerMenuSearchDataStruct (_word, _projectIndexes)}).ToArray ();
			} else {
				
				// Without a table, the project ids are copied as strings and projectIndexes stays
				// empty.
				string[] _projectIds = new string[0];
			
				for (int j=0; j<objectReference.searchData[i].projects.Length; j++) {				
					_projectIds = _projectIds.Concat (new string[]{objectReference.searchData[i].projects[j].id }).ToArray ();
				}
				
				searchData = searchData.Concat (new SerializableRenderPlayerMenuSearchDataStruct[]{new SerializableRenderPlayerMenuSearchDataStruct (_word, _projectIds)}).ToArray ();
			}
		}
	}
	
	public virtual void Apply (RenderPlayerMenuSearchDataContainer objectReference, RenderPlayerMenuProjectTable projectTable)
	{
	}
}
