/*
 * Switches the tile list between categories such as ALL, FAV, REC and OFF. CategoryPicker does
 * nothing while the manager is loading; otherwise it runs ChangeCategory alongside a transition
 * that moves all panels out. ChangeCategory turns down empty favourites, recents or offline
 * downloads with a toast. Otherwise it toggles the view where needed, applies the manager's
 * category filter and recolours the highlights through SetCategoryUI. previousCategory holds the
 * last applied pick, and while it still has its default value the next pick takes the first-pick
 * branch; CategoryReset sets both fields to None.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;


[Serializable]
public class GalvoDexAppCategory : MonoBehaviour {
    [HideInInspector] 
	public string additionalProperties;			//This field contains serialized additional properties of this serializable class instance.
	public CatType previousCategory;			//Previously selected category.
	public CatType currentCategory = CatType.ALL;
												//Currently selected category.

	//  Parses category name and picks it.
	public virtual void CallCategoryPicker (string category) {
		// Enum.Parse is case-sensitive and throws for a name that is not a CatType member, e.g.
		// "FAV" parses but "fav" does not.
		CategoryPicker((CatType) Enum.Parse(typeof(CatType), category));
	}

	//  Switches to picked category unless loading is in progress.
	public virtual void CategoryPicker (CatType pickedCategory) {
		if (!app.manager.IsLoading()) {
			StartCoroutine(ChangeCategory(pickedCategory));
			StartCoroutine(app.panels.PanelTransitionAllOut());
		}
	}

	//  Changes category filter, view and category highlights.
	private IEnumerator ChangeCategory (CatType pickedCategory) {
		Debug.Log("<color=#FF0000>" + previousCategory + " -> " + pickedCategory + "</color>");

		// Picking the category already applied does nothing.
		if (pickedCategory != previousCategory) {
			// Picking ALL while previousCategory still has its default value is skipped as well.
			if (pickedCategory != CatType.ALL || previousCategory != default(CatType)) {
				if (pickedCategory == CatType.FAV && string.IsNullOrEmpty(app.controller.favorites.Trim())) {
					app.utilities.PopToast("favorites_empty", 5);
				} else if (pickedCategory == CatType.REC && string.IsNullOrEmpty(app.controller.played.Trim())) {
					app.utilities.PopToast("recent_empty", 5);
				} else if (pickedCategory == CatType.OFF && !app.offline.GetHasOfflineDownloads()) {
					app.utilities.PopToast("offline_download_category_empty", 5);
				} else {
					// A later pick recolours both the new and the old category; a first pick has
					// no previous highlight to clear.
					if (previousCategory != default(CatType)) {
						currentCategory = pickedCategory;

						// Leaving ALL switches the view toggle, and choosing ALL toggles back, so the
						// two must stay paired; both before the page loads, as a toggle destroys the tiles.
						if (previousCategory == CatType.ALL || (previousCategory == default(CatType) && app.views.activeView.type == ViewType.big)
							|| (pickedCategory == CatType.ALL && app.views.activeView.type != ViewType.big)) {
							yield return StartCoroutine(app.views.SetViewToggle());
						}

						app.manager.SetCategoryFilter(pickedCategory);

						if (previousCategory != pickedCategory) {
							SetCategoryUI(true, pickedCategory, true);
							SetCategoryUI(false, previousCategory);
						}

						previousCategory = pickedCategory;
					} else {
						currentCategory = pickedCategory;

						if (previousCategory == CatType.ALL || (previousCategory == default(CatType) && app.views.activeView.type == ViewType.big)) {
							yield return StartCoroutine(app.views.SetViewToggle());
						}

						app.manager.SetCategoryFilter(pickedCategory);
						SetCategoryUI(true, pickedCategory, true);

						previousCategory = pickedCategory;
					}

					// ALL or the default category is left unhighlighted with the main icon in
					// white, more tiles are shown, and the big view is restored if the active view
					// is another one.
					if (pickedCategory == CatType.ALL || pickedCategory == default(CatType)) {
						SetCategoryUI(false, pickedCategory, true);
						app.controller.ShowMore(true);

						if (app.views.activeView.type != ViewType.big) {
							yield return StartCoroutine(app.views.SetViewToggle());
						}
					}
				}
			}
		}
	}

	//  Resets category selection and highlights.
	public virtual void CategoryReset () {
		app.header.ScrollToTop();

		// Only a category other than the default value has its highlight and main icon cleared.
		if (previousCategory != default(CatType)) {
			SetCategoryUI(false, previousCategory, true);
		}

		if (currentCategory != default(CatType)) {
			SetCategoryUI(false, currentCategory, true);
		}

		// With reset true the ALL text and image keep their colours; only the main icon is set to
		// the ALL sprite in white.
		SetCategoryUI(false, CatType.ALL, true, true);

		currentCategory = CatType.None;
		previousCategory = CatType.None;
	}

	//  Sets category highlight.
	private void SetCategoryUI (bool enabled, CatType category) {
		SetCategoryUI(enabled, category, false);
	}

	//  Sets category highlight and optionally the main category icon.
	private void SetCategoryUI (bool enabled, CatType category, bool setMainCategoryIcon) {
		SetCategoryUI(enabled, category, setMainCategoryIcon, false);
	}

	//  Sets category highlight and main category icon, reset skips the highlight.
	private void SetCategoryUI (bool enabled, CatType category, bool setMainCategoryIcon, bool reset) {
		// Child objects are found by the category's name, e.g. FAV uses "FAVText" and "FAVImage".
		if (!reset) {
			if (enabled) {
				m3DStatic.FindObject(gameObject, category.ToString() + "Text").GetComponent<Text>().color = app.categoryBlue;
				m3DStatic.FindObject(gameObject, category.ToString() + "Image").GetComponent<Image>().color = app.categoryBlue;
			} else {
				m3DStatic.FindObject(gameObject, category.ToString() + "Text").GetComponent<Text>().color = app.categoryGrey;
				m3DStatic.FindObject(gameObject, category.ToString() + "Image").GetComponent<Image>().color = app.categoryGrey;
			}
		}

		// The main icon always takes the category's sprite; it is green when enabled and white
		// otherwise.
		if (setMainCategoryIcon) {
			GameObject categoryIcon = m3DStatic.FindObject(gameObject, "CategoryIcon");

			if (enabled) {
				categoryIcon.GetComponent<Image>().sprite = m3DStatic.FindObject(gameObject, category.ToString() + "Image").GetComponent<Image>().sprite;
				categoryIcon.GetComponent<Image>().color = app.headerGreen;
			} else {
				categoryIcon.GetComponent<Image>().sprite = m3DStatic.FindObject(gameObject, category.ToString() + "Image").GetComponent<Image>().sprite;
				categoryIcon.GetComponent<Image>().color = app.white;
			}
		}
	}
}
