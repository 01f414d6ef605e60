/*
 * Menu category component built on a fixed set of synthetic category types: its string id is
 * mapped onto RenderPlayerMenuSyntheticCategoryType, and it groups projects and sub-categories
 * added to it. Awake locates a RenderPlayerMenuDataManager by walking up the transform parents.
 * UpdateVisibility then asks that manager to refresh project visibility for each sub-category's
 * main and sub ids. Projects are kept without duplicates under ==, and titles at one entry per
 * language id. SetTitle chooses the shown title with the same fallback rules as the sub-category
 * class.
 */
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class RenderPlayerMenuSyntheticCategoryData : RenderPlayerMenuData
{
	public GUITextData title = new GUITextData();
	public string id;
	public RenderPlayerMenuSyntheticCategoryType type;
	
	public GUITextLanguageData[] titles = new GUITextLanguageData[0];
	public RenderPlayerMenuProjectData[] projects = new RenderPlayerMenuProjectData[0];
	public RenderPlayerMenuSubCategoryData[] subCategories = new RenderPlayerMenuSubCategoryData[0];

	private RenderPlayerMenuDataManager renderPlayerMenuDataManager;
	
	public override void Awake ()
	{
		// The search is skipped when the manager is already set. The loop stops at the first
		// transform, this one or an ancestor, that carries the component, or after the root,
		// leaving the field null if none has it.
		if (!renderPlayerMenuDataManager) {
			
			for (Transform t = transform; t && !renderPlayerMenuDataManager; t = t.parent)
				renderPlayerMenuDataManager = t.gameObject.GetComponent<RenderPlayerMenuDataManager> ();
			
		}
	}
	
	public override void Start ()
	{
	}
	
	public virtual void OnVisibilityUpdate ()
	{
	}
	
	public virtual void UpdateVisibility ()
	{
		// Does nothing when Awake found no manager; every sub-category must have mainCategory set,
		// since its id is read here.
		if (renderPlayerMenuDataManager) {
			for (int i = 0; i < subCategories.Length; i++) {
			
				renderPlayerMenuDataManager.UpdateProjectVisibility (subCategories [i].mainCategory.id, subCategories [i].id);
			}
		}		
	}
	
	/// <summary>
	/// Re-derives type from the current id, which SetType(string) then rewrites as the enum name.
	/// </summary>
	public virtual void SetType ()
	{
		SetType (id);
	}
	
	/// <summary>
	/// Appends projectData only if no element equals it under ==, so repeated adds leave a single
	/// entry.
	/// </summary>
	public virtual void AddProject (RenderPlayerMenuProjectData projectData)
	{
		bool exists = false;
		for (int i = 0; i < projects.Length; i++) {
			
			if (projects [i] == projectData) {
				exists = true;
				break;
			}
		}
		
		if (!exists) {
			projects = projects.Concat (new RenderPlayerMenuProjectData[]{projectData}).ToArray ();
		}
	}
		
	/// <summary>
	/// Builds a new array of every element not equal to projectData, so all occurrences are
	/// removed; an absent project leaves the contents as they were.
	/// </summary>
	public virtual void RemoveProject (RenderPlayerMenuProjectData projectData)
	{
	    RenderPlayerMenuProjectData[] projectsList = new RenderPlayerMenuProjectData[0];
		
		for (int i = 0; i < projects.Length; i++) {
			if (projectData != projects [i]) {
				projectsList = projectsList.Concat (new RenderPlayerMenuProjectData[]{projects [i]}).ToArray ();
			}
		}

        projects = projectsList;
	}
	
	/// <summary>
	/// Normalises id to the enum name: "oskor" gives type Oskor and id "Oskor", and an unknown
	/// string gives None and id "None". The rewritten "Oskor" is not one of the lowercase keys in
	/// GetType, so a later SetType() maps it to None.
	/// </summary>
	public virtual void SetType (string _id)
	{
		type = GetType (_id);
		id = type.ToString ();
	}
	
	/// <summary>
	/// Uses the same replace-or-append rule as the sub-category class, keyed by language id.
	/// </summary>
	public virtual void AddTitle (GUITextLanguageData _title)
	{
		for (int i = 0; i < titles.Length; i++) {
			if (titles [i].id == _title.id) {
				titles [i] = _title;
				return;
			}
		}
		
		titles = titles.Concat (new GUITextLanguageData[]{_title}).ToArray ();
	}
	
	/// <summary>
	/// An index outside titles is ignored and the current title is kept.
	/// </summary>
	public virtual void SetTitle (int index)
	{		
		if (index >= 0 && index < titles.Length) {
			title.Set (titles [index].label);
		}
	}

	public virtual void ResetText ()
	{
		SetTitle ();
	}
	
	public virtual void SetTitle ()
	{
		SetTitle (kGlobals.languageId);
	}
	
	/// <summary>
	/// Matches with ordinal string == and no fallback, unlike SetTitle, and returns the first
	/// match's text, or an empty string when no id equals languageId.
	/// </summary>
	public virtual string GetTitle (string languageId)
	{
		string _title = "";
		
		for (int i = 0; i < titles.Length; i++) {
			if (titles [i].id == languageId) {
				_title = titles [i].label.GetText ();
				break;
			}
		}
		
		return _title;
	}
	
	/// <summary>
	/// Uses the same passes as the sub-category class: an exact id match wins, then the first title
	/// serves as fallback when langId is one of "", "en" or "hu", else nothing changes.
	/// </summary>
	public virtual void SetTitle (string langId)
	{
		string[] langIds = new string[] { "", "en", "hu" };
		for (int j = 0; j < langIds.Length; j++) {
			for (int i = 0; i < titles.Length; i++) {
				if (kUtils.StringsEqual (titles [i].id, langId) || kUtils.StringsEqual (langIds [j], langId)) {
					title.Set (titles [i].label);
					title.GetText ();
					
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Matches the lowercase ids exactly and case-sensitively; any other string, including null or
	/// an enum name such as "Oskor", returns None.
	/// </summary>
	public static RenderPlayerMenuSyntheticCategoryType GetType (string id)
	{
		RenderPlayerMenuSyntheticCategoryType type = RenderPlayerMenuSyntheticCategoryType.None;
		switch (id) {
		case "muveszetek":
			type = RenderPlayerMenuSyntheticCategoryType.Muveszetek;
			break;
		case "oskor":
			type = RenderPlayerMenuSyntheticCategoryType.Oskor;
			break;
		case "okor":
			type = RenderPlayerMenuSyntheticCategoryType.Okor;
			break;
		case "kozepkor":
			type = RenderPlayerMenuSyntheticCategoryType.Kozepkor;
			break;
		case "ujkor":
			type = RenderPlayerMenuSyntheticCategoryType.Ujkor;
			break;
		case "modernkor":
			type = RenderPlayerMenuSyntheticCategoryType.Modernkor;
			break;
		case "technika":
			type = RenderPlayerMenuSyntheticCategoryType.Technika;
			break;
		case "kozlekedes":
			type = RenderPlayerMenuSyntheticCategoryType.Kozlekedes;
			break;
		case "gazdasag":
			type = RenderPlayerMenuSyntheticCategoryType.Gazdasag;
			break;
		case "foldrajz":
			type = RenderPlayerMenuSyntheticCategoryType.Foldrajz;
			break;
		case "termeszetismeret":
			type = RenderPlayerMenuSyntheticCategoryType.Termeszetismeret;
			break;
		case "elovilag":
			type = RenderPlayerMenuSyntheticCategoryType.Elovilag;
			break;
		case "ember":
			type = RenderPlayerMenuSyntheticCategoryType.Ember;
			break;
		case "kemiaszerves":
			type = RenderPlayerMenuSyntheticCategoryType.KemiaSzerves;
			break;
		case "kemiaszervetlen":
			type = RenderPlayerMenuSyntheticCategoryType.KemiaSzervetlen;
			break;
		case "kemiaaltalanos":
			type = RenderPlayerMenuSyntheticCategoryType.KemiaAltalanos;
			break;
		case "fizika":
			type = RenderPlayerMenuSyntheticCategoryType.Fizika;
			break;
		case "matematika":
			type = RenderPlayerMenuSyntheticCategoryType.Matematika;
			break;
		case "zene":
			type = RenderPlayerMenuSyntheticCategoryType.Zene;
			break;
		}
		
		return type;
	}
}
