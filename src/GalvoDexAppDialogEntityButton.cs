/*
 * On click, passes this button's DialogBoxButton to the active dialog's entity, which forwards it
 * to GalvoDexAppDialog.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GalvoDexAppDialogEntityButton : MonoBehaviour{
	[HideInInspector]
	public string additionalProperties;
	public DialogBoxButton button;
	public GameObject seperator;

	public virtual void OnButtonClicked() {
		GalvoDexAppDialog.activateDialog.entity.ButtonCallback (button);
	}
}
