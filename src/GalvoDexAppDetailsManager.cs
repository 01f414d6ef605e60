using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

using System;
using Debug = RenderSharp.Debug;

using LitJson;

[Serializable]
public class ScreenshotDownloadStruct {
	public string title;
	public ScreenshotHolder holder;
	public Sprite sprite;
	public bool failed;

	public ScreenshotDownloadStruct (string title, ScreenshotHolder holder) {
		// The first assignment is overwritten straight away.
		this.title = string.Empty;
		this.title = title;
		this.holder = holder;
	}
}

[Serializable]
public class DetailsLoadingStruct {
	public bool screenshots;
	public bool relateds;
	
	//  Checks if screenshots and relateds loading is done and loading can be unlocked, and call panel transition to details panel.
	public virtual void LoadingDone () {
		DoLoadingDone();
	}

	//  Checks if screenshots and relateds loading is done and loading can be unlocked, and call panel transition to details panel.
	private void DoLoadingDone () {
		// Runs only once both flags are set, in either order; Clear must run before the next
		// details load or it fires at once.
		if (screenshots && relateds) {
			// The transition is skipped if the details sheet is already showing, but loading is
			// still unlocked.
			if (!app.panels.IsPanelActive("DetailsSheet")) {
				app.panels.PanelTransitionByName("DetailsSheet", true);
			}

			app.manager.SetLoading(false, "Details");
		}
	}

	public virtual void Clear () {
		screenshots = false;
		relateds = false;
	}
}
