/*
 * Dismisses the current dialog once, on the first frame where app.server.internet reports
 * IsMobileAndPlay or IsWifi. After that, flick keeps it from running again.
 */
using UnityEngine;

[System.Serializable]
public class GalvoDexAppHideDialog : MonoBehaviour
{
	[HideInInspector]
	public new string additionalProperties;

	public GalvoDexAppController appController;

	public bool flick = false;

	public virtual void Start()
	{
		appController = FindObjectOfType<GalvoDexAppController>();
	}

	public virtual void Update()
	{
		if (app.server.internet.IsMobileAndPlay() || app.server.internet.IsWifi())
		{
			if (!flick)
			{
				flick = true;
				RenderSharp.Debug.Log("Hide Data");
				GalvoDexAppDialog.DismissCallback();
			}
		}
	}
}
