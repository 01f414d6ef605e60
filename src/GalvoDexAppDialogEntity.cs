using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base handler for dialog events that forwards them to the static GalvoDexAppDialog.
/// </summary>
[System.Serializable]
public class GalvoDexAppDialogEntity : MonoBehaviour{
	[HideInInspector]
	public string additionalProperties;

	/// <summary>
	/// Only the exact message "Dismiss" is acted on; any other message is ignored.
	/// </summary>
	public virtual void MessageReceiver(string msg) {
		if (msg == "Dismiss") {
			GalvoDexAppDialog.DismissCallback ();
		}
	}

	public virtual void ButtonCallback(DialogBoxButton button) {
		GalvoDexAppDialog.ButtonCallback(button);
	}
}
