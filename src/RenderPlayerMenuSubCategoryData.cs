/*
 * Menu sub-category component that holds per-language titles and its projects. It asks the scene's
 * RenderPlayerMenuDataManager to refresh project visibility for its main-category and sub-category
 * ids. Awake finds the manager, so UpdateVisibility needs Awake to have run and mainCategory to be
 * set. Titles are kept at one entry per language id, and SetTitle picks the shown title from them.
 */
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class RenderPlayerMenuSubCategoryData : RenderPlayerMenuData
{
	public GUITextData title = new GUITextData();
	public string id;
	public bool visible;
	public RenderPlayerMenuMainCategoryData mainCategory;
	public bool updateVisibility;
	
	public GUITextLanguageData[] titles = new GUITextLanguageData[0];
	public RenderPlayerMenuProjectData[] projects = new RenderPlayerMenuProjectData[0];
	
	private RenderPlayerMenuDataManager renderPlayerMenuDataManager;
	
	public override void Awake ()
	{
		base.Awake ();
		// FindObjectOfType searches the whole scene, unlike the parent-chain lookup in the
		// synthetic category; the field is null if no manager exists.
		renderPlayerMenuDataManager = (RenderPlayerMenuDataManager)FindObjectOfType (typeof(RenderPlayerMenuDataManager));
	}
	
	public override void Start ()
	{
		base.Start ();
	}
	
	public virtual void UpdateVisibility ()
	{
		renderPlayerMenuDataManager.UpdateProjectVisibility (mainCategory.id, id);
	}

	/// <summary>
	/// Re-picks the shown title for the current kGlobals.languageId.
	/// </summary>
	public virtual void ResetText ()
	{
		SetTitle ();
	}

	public virtual void AddTitle (GUITextLanguageData _title)
	{
		// A title whose language id is already present replaces that entry in place; otherwise it
		// is appended, so adding the same id twice keeps one entry.
		for (int i = 0; i < titles.Length; i++) {
			if (titles [i].id == _title.id) {
				titles [i] = _title;
				return;
			}
		}
		
		titles = titles.Concat (new GUITextLanguageData[]{_title}).ToArray ();
	}
	
	/// <summary>
	/// An index outside titles is ignored and the current title is kept. This copies the label
	/// into title with Set.
	/// </summary>
	public virtual void SetTitle (int index)
	{
		if (index >= 0 && index < titles.Length) {
			title.Set (titles [index].label);
		}
	}
	
	public virtual void SetTitle ()
	{
		SetTitle (kGlobals.languageId);
	}
	
	/// <summary>
	/// The first pass uses the first title whose id matches langId; later passes fall back to the
	/// first title if langId matches one of the listed ids; otherwise the title is left unchanged.
	/// E.g. titles [hu, en] with "en" picks the en entry, titles [hu] with "en" picks hu on the
	/// second pass, and empty titles change nothing.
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
}
