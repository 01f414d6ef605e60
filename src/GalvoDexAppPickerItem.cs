/*
 * Picker row helpers: PickerCallback sends the text of the child named picker_text to
 * GalvoDexAppPicker, and DestroyPicker hides a picker and destroys the children under its
 * PickerHolder.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GalvoDexAppPickerItem : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;

	public virtual void DestroyPicker(GameObject picker){
		picker.SetActive(false);
		m3DStatic.DestroyAllChildren(m3DStatic.FindObject(picker, "PickerHolder"));
	}

	public virtual void PickerCallback(){
		GalvoDexAppPicker.HandlePick(m3DStatic.FindObject(gameObject, "picker_text").GetComponent<Text>().text);
	}
}
