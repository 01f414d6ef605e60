/*
 * Holds a main category's id, localized titles and sub-categories, and shows the title that
 * matches the current language. The data manager is looked up in Awake, and UpdateVisibility
 * depends on that lookup to pass this id on.
 */
using UnityEngine;

using System.Linq;
using System;


[Serializable]
public class RenderPlayerMenuMainCategoryData : RenderPlayerMenuData {
    public string id;

    public GUITextData title = new GUITextData();

    public GUITextLanguageData[] titles = new GUITextLanguageData[0];

    public RenderPlayerMenuSubCategoryData[] subCategories = new RenderPlayerMenuSubCategoryData[0];

    public bool visible = false;

    public bool updateVisibility = false;

    private RenderPlayerMenuDataManager renderPlayerMenuDataManager;

    public override void Awake() {
        base.Awake();

        renderPlayerMenuDataManager = FindObjectOfType<RenderPlayerMenuDataManager>();
    }

    public override void Start() {
        base.Start();
    }

    public virtual void UpdateVisibility () {
        renderPlayerMenuDataManager.UpdateSubCategoryVisibility(id);
    }

    public virtual void ResetText() {
        SetTitle();
    }

    /// <summary>
    /// Replaces the title with the same language id in place, otherwise appends it.
    /// </summary>
    public virtual void AddTitle(GUITextLanguageData _title) {
        int i = 0;
        for (i = 0; i < titles.Length; i++) {
            if (titles[i].id == _title.id) {
                titles[i] = _title;
                return;
            }
        }
        titles = titles.Concat(new GUITextLanguageData[] { _title }).ToArray();
    }

    public virtual void SetTitle(int index) {
        // Out-of-range indexes leave the title unchanged.
        if (index >= 0 && index < titles.Length) {
            title.Set(titles[index].label);
        }
    }

    public virtual void SetTitle() {
        SetTitle(kGlobals.languageId);
    }

    /// <summary>
    /// Uses the first title whose id equals langId. If none matches and langId is "", "en" or "hu",
    /// the first title is used whatever its id. Any other unmatched langId, or an empty array,
    /// leaves title unchanged.
    /// </summary>
    public virtual void SetTitle(string langId) {
        int i = 0;
        int j = 0;
        string[] defaultLangs = new string[] { "", "en", "hu" };

        for (i = 0; i < defaultLangs.Length; i++) {
            for (j = 0; j < titles.Length; j++) {
                if (kUtils.StringsEqual(titles[j].id, langId) || kUtils.StringsEqual(defaultLangs[i], langId)) {
                    title.Set(titles[j].label);
                    title.GetText();
                    return;
                }
            }
        }
    }
}
