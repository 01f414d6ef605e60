/*
 * Serializable settings for the menu's data sources. Category, keyword, title and language-state
 * entries each hold a CSV asset plus language id/column pairs. A group bundles them with the m3d
 * source, a language id replacement table and the list of known languages. Each source struct
 * keeps its language ids unique by id, appending through a fresh copy of the array when an id is
 * new. The group maps a raw language id through its replacement table before checking it against
 * languages.
 */
using System.Linq;
using UnityEngine;

///////////////////////////////////////// BASE ///////////////////////////////////////////////////////

[System.Serializable]
public class RenderPlayerMenuCategorySourceStruct {
	public TextAsset sourceCsv;
	public TextAsset titleCsv;
	public bool wrapTitle = false;
	public RenderPlayerMenuDataLanguageStruct[] languageIds;
	
	/// <summary>
	/// Does nothing when an entry with the same id exists; languageIds must be non-null, as Concat
	/// on a null array throws.
	/// </summary>
	public virtual void AddLanguageId (RenderPlayerMenuDataLanguageStruct languageId) {
		if( !HasLanguageId(languageId.id) ) {
			languageIds = languageIds.Concat(new RenderPlayerMenuDataLanguageStruct[]{languageId}).ToArray();
		}
	}
	
	public virtual bool HasLanguageId (string _id) {
		int i = 0;
		
		for(i=0; i<languageIds.Length; i++) {
			if(kUtils.StringsEqual(languageIds[i].id, _id)) {
				return true;
			}
		}
		
		return false;
	}
}

[System.Serializable]
public class RenderPlayerMenuKeywordSourceStruct {
	public TextAsset sourceCsv;
	public RenderPlayerMenuDataLanguageStruct[] languageIds;
    
    public virtual void AddLanguageId (RenderPlayerMenuDataLanguageStruct languageId) {
        if( !HasLanguageId(languageId.id) ) {
            languageIds = languageIds.Concat(new RenderPlayerMenuDataLanguageStruct[]{languageId}).ToArray();
        }
    }
    
    public virtual bool HasLanguageId (string _id) {
        int i = 0;
        
        for(i=0; i<languageIds.Length; i++) {
            if(kUtils.StringsEqual(languageIds[i].id, _id)) {
                return true;
            }
        }
        
        return false;
    }
}

[System.Serializable]
public class RenderPlayerMenuTitleSourceStruct {
	public TextAsset sourceCsv;
	public RenderPlayerMenuDataLanguageStruct[] languageIds;
	
	public virtual void AddLanguageId (RenderPlayerMenuDataLanguageStruct languageId) {
		if( !HasLanguageId(languageId.id) ) {
			languageIds = languageIds.Concat(new RenderPlayerMenuDataLanguageStruct[]{languageId}).ToArray();
		}
	}
	
	public virtual bool HasLanguageId (string _id) {
		int i = 0;
		
		for(i=0; i<languageIds.Length; i++) {
			if(kUtils.StringsEqual(languageIds[i].id, _id)) {
				return true;
			}
		}
		
		return false;
	}
}

/////////////////////////////// SIMPLE ////////////////////////////////////////

[System.Serializable]
public class RenderPlayerMenuLanguageSourceStruct {
	public TextAsset sourceCsv;
	public RenderPlayerMenuDataLanguageStruct[] languageIds;
	
	public virtual void AddLanguageId (RenderPlayerMenuDataLanguageStruct languageId) {
		if( !HasLanguageId(languageId.id) ) {
			languageIds = languageIds.Concat(new RenderPlayerMenuDataLanguageStruct[]{languageId}).ToArray();
		}
	}
	
	public virtual bool HasLanguageId (string _id) {
		int i = 0;
		
		for(i=0; i<languageIds.Length; i++) {
			if(kUtils.StringsEqual(languageIds[i].id, _id)) {
				return true;
			}
		}
		
		return false;
	}
}

///////////////////////////////////// SOURCE ////////////////////////////////////////////////

[System.Serializable]
public class RenderPlayerMenuLanguageIdReplacement {
	public string from = "";
	public string to = "";
	
	public RenderPlayerMenuLanguageIdReplacement(string from, string to) {
		this.from = from;
		this.to = to;
	}
}

[System.Serializable]
public class RenderPlayerMenuDataSourceGroupStruct {
	public RenderPlayerMenuM3dSourceStruct m3dData;
	public RenderPlayerMenuCategorySourceStruct category;
	public RenderPlayerMenuTitleSourceStruct titleExport;
	public RenderPlayerMenuKeywordSourceStruct keywordExport;
	public RenderPlayerMenuLanguageSourceStruct languageState;
	/// <summary>
	/// Each entry maps one raw id to the id used in languages; only the first entry whose from
	/// matches is applied.
	/// </summary>
	public RenderPlayerMenuLanguageIdReplacement[] languageIdReplacements;
	public string[] languages;
	
	/// <summary>
	/// Seeds the table with the single mapping us to en_US only when it is empty, so configured
	/// replacements are kept as they are; the array must already exist, even if empty.
	/// </summary>
	public virtual void InitReplacements () {
		if(languageIdReplacements.Length==0) {
			languageIdReplacements = languageIdReplacements.Concat(new RenderPlayerMenuLanguageIdReplacement[]{new RenderPlayerMenuLanguageIdReplacement("us","en_US")}).ToArray();
		}
	}
	
	/// <summary>
	/// Compares after replacement using exact, case-sensitive equality: with the default table and
	/// languages holding en_US, IsLanguage("us") is true, while "US" misses the mapping and is
	/// checked unchanged.
	/// </summary>
	public virtual bool IsLanguage (string id) {
		int i = 0;
		id = Replace(id);
		for(i=0; i<languages.Length; i++) {
			if(languages[i] == id) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the to of the first entry whose from equals id, else id unchanged; the result is not
	/// passed through the table again, so chained mappings are not followed.
	/// </summary>
	public virtual string Replace (string id) {
		int i = 0;
		
		for(i=0; i<languageIdReplacements.Length; i++) {
			if(languageIdReplacements[i].from == id) {
				return languageIdReplacements[i].to;
			}
		}
		
		return id;
	}
}
