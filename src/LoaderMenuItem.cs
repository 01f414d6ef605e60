/*
 * Menu entry with a label, a translation and a picture, ordered by an ordinal comparison of
 * menuText so that collections of items can be sorted.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LoaderMenuItem : IComparable {

	public string					menuText;
	public bool 					isBundle;
	public string 					translation;
	public Texture2D				picture;
	public bool 					isLoaded;
	public bool 					isFiltered;

	public LoaderMenuItem(string _menuText, bool _isBundle){
		this.menuText 		= "";
		this.translation 	= "";
		this.menuText 		= _menuText;
		this.isBundle 		= _isBundle;
	}

	/// <summary>
	/// A null argument sorts this item after it (returns 1). Any object that is not a
	/// LoaderMenuItem throws.
	/// </summary>
	public virtual int CompareTo(System.Object obj) {
		int result = 0;
		if(obj == null)
			result = 1;
		LoaderMenuItem compareObject = obj as LoaderMenuItem;
		if(compareObject != null)
			result = string.CompareOrdinal(this.menuText, compareObject.menuText);
		else if(obj != null)
			throw new System.ArgumentException("Object is not a LoaderMenuItem");
		return (result);
	}
}
