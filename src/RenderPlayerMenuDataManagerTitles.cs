/*
 * Sets synthetic category titles for the current language from loaded language XML, and
 * initializes the search page when the menu is ready. OnDataLoaded leads to UpdateTitlesFromXml,
 * which matches XML nodes to categories by id and passes each title to SetSyntheticCategoryTitle.
 */
using UnityEngine;

public partial class RenderPlayerMenuDataManager : MonoBehaviour
{
	Menu3DSearchPage menu3DSearchPage;

	public virtual void OnReady()
	{
		menu3DSearchPage = FindObjectOfType<Menu3DSearchPage>();

		if (menu3DSearchPage != null)
		{
			menu3DSearchPage.Initialize();
		}
	}

	public virtual void OnDataLoaded(object[] _params)
	{
		UpdateTitlesFromXml();
	}

	public virtual void UpdateTitlesFromXml()
	{
		int i;
		int j;

		XMLNode	dataXml = null;

		if ((kData.language.dataXML != null) && (kData.language.dataXML.children.Length > 0))
		{
			dataXml = kData.language.dataXML.children[0];
		}

		if (dataXml != null)
		{
			for (i=0; i<dataXml.children.Length; i++)
			{
				for (j=0; j<syntheticCategories.Length; j++)
				{
					if (syntheticCategories[j].id == dataXml.children[i].attributes["nolang_id"])
					{
						SetSyntheticCategoryTitle(syntheticCategories[j], dataXml.children[i].attributes["cim"]);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Only the title whose id equals k.data.languageId changes; if none matches, nothing is set.
	/// </summary>
	public virtual void SetSyntheticCategoryTitle(RenderPlayerMenuSyntheticCategoryData syntheticCategory, string title)
	{
		int i;
		
		for (i=0; i<syntheticCategory.titles.Length; i++)
		{
			if (syntheticCategory.titles[i].id == k.data.languageId)
			{
				syntheticCategory.titles[i].label.SetText(title);
				return;
			}
		}
	}
}
