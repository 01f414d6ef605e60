using UnityEngine;
using System.Collections;

public class RenderPlayerUpdateAvailable : MonoBehaviour
{
	[HideInInspector] public string additionalProperties;

	//Privates
	private string language = "en";
	private bool updateAvailable = false;
	private bool showDetails = false;
	public TextAsset dbinit;

	//Called when the component is enabled
	public virtual void OnEnable()
	{
		// Arms the dialog only when it is not already pending. Because the coroutine clears the
		// flag, every later re-enable arms it again and the dialog shows again.
		if (updateAvailable == false)
		{
			language = kGlobals.languageId;
			updateAvailable = true;
		}
	}//End of OnEnable

	//Update the update tool
	public virtual void Update()
	{
		// Polled every frame until the dialog manager exists and reports initialized. The flag
		// ensures only one coroutine is started per arming.
		if ((updateAvailable && k.windowDialogManager) && k.windowDialogManager.initialized)
		{
			StartCoroutine(ShowUpdateDialogShow());
		}
	}//End of Update

	//Show update dialog tool
	public IEnumerator ShowUpdateDialogShow()
	{
		// Cleared before the first yield so that Update, which runs every frame during the
		// half-second wait, does not start another copy of this coroutine.
		updateAvailable = false;
		//Need to add a message entry just incase its not in the normal array for the data
		yield return new WaitForSeconds(0.5f);
		LitJson.JsonData languageData = kData.language.service;
		// Add throws on a duplicate key, so check first. ShowCommonUpdateDialog can then rely on a
		// message entry existing, even if it is empty.
		if (!((System.Collections.IDictionary)languageData["windows"]["commonUpdateDialog"]).Contains("dialogMessage"))
		{
			((System.Collections.IDictionary)languageData["windows"]["commonUpdateDialog"]).Add("dialogMessage", "");
		}

		k.windowDialogManager.ShowCommonUpdateDialog();
	}
}//End of class RenderPlayerUpdateAvailable
