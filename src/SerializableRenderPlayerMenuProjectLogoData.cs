/*
 * Serializable lookup that assigns a synthetic category type to a single project id or to a
 * main/sub-category id pair. Setup fills both tables from a RenderPlayerMenuProjectLogoManager.
 * GetCategoryType answers a query by checking project entries first and category pairs second.
 */
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class SerializableRenderPlayerMenuProjectLogoDataStruct
{
	public string projectId;
	
	public RenderPlayerMenuSyntheticCategoryType categoryType;
	
	public SerializableRenderPlayerMenuProjectLogoDataStruct (string projectId, RenderPlayerMenuSyntheticCategoryType categoryType)
	{
		this.projectId = projectId;
		this.categoryType = categoryType;
	}
}

[Serializable]
public class SerializableRenderPlayerMenuCategoryLogoDataStruct
{
	public string mainCategoryId;
	
	public string subCategoryId;
	
	public RenderPlayerMenuSyntheticCategoryType categoryType;
	
	public SerializableRenderPlayerMenuCategoryLogoDataStruct ()
	{
		this.mainCategoryId = "";
		this.subCategoryId = "";
		this.categoryType = RenderPlayerMenuSyntheticCategoryType.None;
	}
	
	public SerializableRenderPlayerMenuCategoryLogoDataStruct (string mainCategoryId, string subCategoryId, RenderPlayerMenuSyntheticCategoryType categoryType)
	{
		this.mainCategoryId = mainCategoryId;
		this.subCategoryId = subCategoryId;
		this.categoryType = categoryType;
	}
}

[Serializable]
public class SerializableRenderPlayerMenuProjectLogoData : ScriptableObject
{
	public SerializableRenderPlayerMenuProjectLogoDataStruct[] projectData = new SerializableRenderPlayerMenuProjectLogoDataStruct[0];

	public SerializableRenderPlayerMenuCategoryLogoDataStruct[] categoryData = new SerializableRenderPlayerMenuCategoryLogoDataStruct[0];
	
    /// <summary>
    /// A project entry takes priority over a category pair; within each table the first match wins,
    /// and no match gives None. E.g. with project "p1" mapped to Zene and the pair ("m","s") to
    /// Fizika, asking for ("m","s","p1") returns Zene.
    /// </summary>
    public virtual RenderPlayerMenuSyntheticCategoryType GetCategoryType(string mainCategoryId, string subCategoryId, string projectId)
    {
        for (int i = 0; i < projectData.Length; i++)
        {
            if (projectData[i].projectId == projectId)
                return projectData[i].categoryType;
        }

        for (int i = 0; i < categoryData.Length; i++)
        {
            if (categoryData[i].mainCategoryId == mainCategoryId &&
                categoryData[i].subCategoryId == subCategoryId)
				return categoryData[i].categoryType;
        }

        return RenderPlayerMenuSyntheticCategoryType.None;
    }
	
	public virtual void Setup (RenderPlayerMenuProjectLogoManager logoData)
	{
		// Starts from the manager's serialized project data and appends entries from
		// GetProjectData whose projectId is not present, so the serialized entry wins on a shared
		// id.
		projectData = logoData.GetSerializedProjectData();
		SerializableRenderPlayerMenuProjectLogoDataStruct[] l = logoData.GetProjectData();
		bool exists = false;
		for (int i=0; i<l.Length; i++) {
			
			exists = false;
			// Appended entries are part of projectData, so a duplicate id inside GetProjectData's
			// result is added only once.
			for (int j=0; j<projectData.Length; j++) {
				
				if (l[i].projectId == projectData[j].projectId) {
					exists = true;
					break;
				}
			}
			
			if (!exists) {
				projectData = projectData.Concat(new SerializableRenderPlayerMenuProjectLogoDataStruct[]{l[i]}).ToArray();
			}
		}
		
		
		// Rebuilt from scratch, keeping only the ids and type of each manager entry; every entry
		// needs mainCategory, subCategory and syntheticCategory set.
		categoryData = new SerializableRenderPlayerMenuCategoryLogoDataStruct[0];
		for (int i=0; i<logoData.categoryData.Length; i++) {
			categoryData = categoryData.Concat (new SerializableRenderPlayerMenuCategoryLogoDataStruct[]{
				new SerializableRenderPlayerMenuCategoryLogoDataStruct (logoData.categoryData [i].mainCategory.id,
				                                                        logoData.categoryData [i].subCategory.id, logoData.categoryData [i].syntheticCategory.type)}).ToArray ();
		}
	}
}
