/*
 * Pairs a main, sub and synthetic category and gives the pair a readable name.
 */
using UnityEngine;

using System;


[Serializable]
public class RenderPlayerMenuProjectLogoManagerCategoryData {

    [HideInInspector()]
    public string name;

    public RenderPlayerMenuMainCategoryData mainCategory;
    public RenderPlayerMenuSubCategoryData subCategory;
    public RenderPlayerMenuSyntheticCategoryData syntheticCategory;

    /// <summary>
    /// Builds name as "main / sub - synthetic" from the ids, with "?" for any missing category.
    /// E.g. main "A", no sub and synthetic "S1" give "A / ? - S1".
    /// </summary>
    public RenderPlayerMenuProjectLogoManagerCategoryData(RenderPlayerMenuMainCategoryData mainCategory, RenderPlayerMenuSubCategoryData subCategory, RenderPlayerMenuSyntheticCategoryData syntheticCategory) {
        name = "";
        name = "";

        if (mainCategory) {
            name += mainCategory.id;
        } else {
            name += "?";
        }

        name += " / ";

        if (subCategory) {
            name += subCategory.id;
        }
        else {
            name += "?";
        }

        name += " - ";

        if (syntheticCategory) {
            name += syntheticCategory.id;
        }
        else {
            name += "?";
        }

        this.mainCategory = mainCategory;
        this.subCategory = subCategory;
        this.syntheticCategory = syntheticCategory;
    }
}
