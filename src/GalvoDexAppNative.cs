using UnityEngine;

/// <summary>
/// The app's native pop-up dialogs. Without a device dialog the one asked for is kept open here:
/// its texts stay readable until the answer comes back through
/// GalvoDexAppController.RateUsDialogCallback.
/// </summary>
[System.Serializable]
public class GalvoDexAppNative : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;

	public bool dialogOpen = false;
	public string dialogTitle = "";
	public string dialogMessage = "";
	public string[] dialogButtons = new string[0];

	/// <summary>
	/// Opens the rate-the-app dialog with a positive, a neutral ("later") and a negative button.
	/// </summary>
	public virtual void RateDialog(string title, string message, string positive, string neutral, string negative) {
		dialogTitle = title;
		dialogMessage = message;
		dialogButtons = new string[] { positive, neutral, negative };
		dialogOpen = true;
		Debug.Log("GalvoDexAppNative: " + title + " - " + message + " [" + positive + " | " + neutral + " | " + negative + "]");
	}
}
