/*
 * ScriptableObject index from search words to project indexes. Setup builds it from a
 * RenderPlayerMenuSearchData's container and project table.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class SerializableRenderPlayerMenuSearchIndexDataStruct
{
	public string word;
	public int[] projectIndexes;
	
	public SerializableRenderPlayerMenuSearchIndexDataStruct (string _word, int[] _projectIndexes)
	{
		// The next line overwrites this empty array, so projectIndexes ends as the passed array,
		// even when that is null.
		projectIndexes = new int[0];
		this.word = _word;
		this.projectIndexes = _projectIndexes;
	}
}

[Serializable]
public class SerializableRenderPlayerMenuSearchIndexData : ScriptableObject
{
	public SerializableRenderPlayerMenuSearchIndexDataStruct[] searchData = new SerializableRenderPlayerMenuSearchIndexDataStruct[0];
	
	public virtual void Setup (RenderPlayerMenuSearchData objectReference)
	{
		// Cleared first, so a Setup call replaces any previous entries.
		searchData = new SerializableRenderPlayerMenuSearchIndexDataStruct[0];
		
		for (int i = 0; i < objectReference.searchDataContainer.searchData.Length; i++) {
			
			string _word = objectReference.searchDataContainer.searchData[i].word;
			
			// Without a project table no entries are written, so searchData stays empty.
			if ( objectReference.projectTable != null ) {
				
				int[] _projectIndexes = new int[0];
				
				for (int j = 0; j < objectReference.searchDataContainer.searchData[i].projects.Length; j++) {				
					// Each word keeps its projects' order, with indexes from the table's
					// GetProjectIndex.
					_projectIndexes = _projectIndexes.Concat (new int[]{
						objectReference.projectTable.GetProjectIndex (objectReference.searchDataContainer.searchData [i].projects [j].id)}).ToArray ();
				}
				
			
				searchData = searchData.Concat (new SerializableRenderPlayerMenuSearchIndexDataStruct[]{new SerializableRenderPlayerMenuSearchIndexDataStruct (_word, _projectIndexes)}).ToArray ();
			}
		}
	}
	
	public virtual void Apply (RenderPlayerMenuSearchData objectReference)
	{
	}
}
