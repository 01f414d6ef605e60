/*
 * Serializable descriptors: one pairs an icon id with a column index, the other holds a source CSV
 * asset with lists of icon and language ids. The add methods append an entry only when no existing
 * entry has the same id, comparing through kUtils.StringsEqual, and replace the array with a new,
 * longer copy. Both arrays must be non-null before adding or checking, since Concat and Length
 * fail on null.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class RenderPlayerMenuDataIconStruct {
	public string id = "";
	public int columnIndex = 0;
	
	public RenderPlayerMenuDataIconStruct (string _id, int _index) {
		id = _id;
		columnIndex = _index;
	}
}

[System.Serializable]
public class RenderPlayerMenuM3dSourceStruct {
	public TextAsset sourceCsv;
	public RenderPlayerMenuDataIconStruct[] iconIds;
	public RenderPlayerMenuDataLanguageStruct[] languageIds;
	
	public virtual void AddIconId (RenderPlayerMenuDataIconStruct iconId) {
		if( !HasIconId(iconId.id) ) {
			iconIds = iconIds.Concat(new RenderPlayerMenuDataIconStruct[]{iconId}).ToArray();
		}
	}
	
	public virtual bool HasIconId (string _id) {
		int i = 0;
		
		for(i=0; i<iconIds.Length; i++) {
			if(kUtils.StringsEqual(iconIds[i].id, _id)) {
				return true;
			}
		}
		
		return false;
	}
	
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
