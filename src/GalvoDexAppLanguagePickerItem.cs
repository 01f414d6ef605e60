/*
 * A language list row. Choosing it sets the ChangeLanguage loading state and asks app.language to
 * switch to this row's id. If app.language is unset, the first GalvoDexAppLang found in the scene
 * is used. The row then tints itself; DeactivateUI clears the tint.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GalvoDexAppLanguagePickerItem : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
	public string id = "";
	public Image flagImage;
	public Text text;
	Image thisPanel;

	public virtual void Awake(){
		thisPanel = gameObject.GetComponent<Image>();
	}

	public virtual void ChangeToId(){
		app.manager.SetLoading("ChangeLanguage");
		if(app.language){
			app.language.ChangeLanguage(id);
		} else {
			FindObjectOfType<GalvoDexAppLang>().ChangeLanguage(id);
		}
		ActivateUI();
	}

	public virtual void ActivateUI(){
		thisPanel = gameObject.GetComponent<Image>();
		thisPanel.color = new Color32(0, 91, 158, 26);
	}

	public virtual void DeactivateUI(){
		// Relies on thisPanel having been cached in Awake.
		thisPanel.color = new Color32(0, 0, 0, 0);
	}
}
