/*
 * Runs the app's offline mode. It downloads a scene's file list and files into an
 * OfflineContainer, hands containers to OfflineDataManager to save, check or delete, and rebuilds
 * the list view from stored containers. Most public methods build an OfflineContainer key from a
 * GalvoDex3DContainer and then query OfflineDataManager with it. The key's validity date is the
 * subscription expiry for premium users and DateTime.MinValue for everyone else.
 * LoadOfflineMainPage fills the containers list, which GetBundleUrl and HasAccess read, so those
 * two reflect whatever the last load produced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

[Serializable]
public class AppOffline : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	public bool offlineModeEnabled;
	public string[] allowedPanelNames = new string[0];
	/// <summary>
	/// Set only by LoadOfflineMainPage, from its argument, unlike kGlobals.offlineModeActive, which
	/// that method always sets to true.
	/// </summary>
	bool offlineModeActivated;
	/// <summary>
	/// Stays null until GetBundleUrl finds a loaded container with a matching scene ID.
	/// </summary>
	string currentlyPlayedLanguageID;
	Sprite sprite;
	public List<OfflineContainer> containers = new List<OfflineContainer>();
	
	public virtual bool IsOfflineModeActivated()
	{
		return offlineModeActivated;
	}

	public virtual bool GetHasOfflineDownloads()
	{
		return OfflineDataManager.HasOfflineContainers();
	}

	public virtual bool GetHasSavedContainer(GalvoDex3DContainer _container)
	{
		// The date is part of the TextsStruct that identifies the container, so the same scene
		// yields a different key for premium and non-premium users.
		DateTime dateTime = app.manager.galvodexLoginInfo.IsPremiumUser() ?	app.manager.galvodexLoginInfo.subscriptionExpirationDate : DateTime.MinValue;
		OfflineContainer container = new OfflineContainer(_container.GetImage(), new TextsStruct(_container.title, _container.description, _container.lexikonID, _container.sceneId, dateTime));
		return OfflineDataManager.HasOfflineContainer(container);
	}

	public virtual string GetBundleUrl(GalvoDex3DContainer _container)
	{
		DateTime dateTime = app.manager.galvodexLoginInfo.IsPremiumUser() ?	app.manager.galvodexLoginInfo.subscriptionExpirationDate : DateTime.MinValue;
		OfflineContainer container = new OfflineContainer(_container.GetImage(), new TextsStruct(_container.title, _container.description, _container.lexikonID, _container.sceneId, dateTime));
		// The loop does not break, so if several loaded containers share the scene ID, the last
		// one's language is kept.
		foreach (var cont in containers)
		{
			if (cont.texts.sceneID == _container.sceneId)
			{
				currentlyPlayedLanguageID = cont.texts.languageID;
			}
		}
		return OfflineDataManager.GetPathOfOfflineBundle(container);
	}

	public virtual string GetCurrentlyPlayedLanguageID()
	{
		return currentlyPlayedLanguageID;
	}
	
	public virtual System.Collections.IEnumerator GetOfflineBundle(OfflineContainer container, GalvoDex3DContainer _container, string url)
	{
		PrepareUrlForBundleDownloads(url, _container);
		
		var listUrl = app.server.CreateUrl(true) + "/Mobile/api/lexikonFileList?lexikon_id=" + _container.lexikonID + "&lang_id=" + "hu";
		
		DownloadStruct data = RenderPlayer.downloadManager.CreateDownload(listUrl);
		yield return StartCoroutine(data.WaitForDownload());

		// On an error or empty response nothing is added and the coroutine ends, and SaveContainer
		// then still saves the container with no files.
		if (string.IsNullOrEmpty (data.error) && !kUtils.StringEmpty(data.text)) {
			var parsed_data = kJson.CleanJsonDataString(data.text);
			var json = JsonMapper.ToObject<JsonData>(parsed_data);
			var files = kJson.JsonGetData(json, "file_list");
			int i = 0;
			
			foreach (JsonData file in (IEnumerable)files) {
				string pathPostfix = kJson.JsonToString(file ["url"]);
				string itemUrl = app.server.CreateUrl(true) + "/" + pathPostfix;
				
				// With languageId "en", ".../languages/de/a" is skipped, ".../languages/en/a" is
				// kept, and ".../textures/a" is kept because it is outside any language folder.
				if (!itemUrl.Contains ("/docs/") && IsCurrentLanguageFolder(itemUrl)) {	
					DownloadStruct fileData = RenderPlayer.downloadManager.CreateDownload(itemUrl);
					yield return StartCoroutine (fileData.WaitForDownload ());

					// A failed file is left out quietly and the loop moves on to the next file.
					if (string.IsNullOrEmpty (fileData.error)) {
						container.bundle.files.Add(new OfflineFileInfo(pathPostfix, fileData.GetWWW().bytes));	
					}

					// Only the raw bytes are kept, so any asset bundle the download produced is
					// unloaded together with its loaded assets.
					if (fileData.GetWWW().assetBundle != null) {
						fileData.GetWWW().assetBundle.Unload(true);
					}
					i++;
				}
			}
		}
	}

	bool IsCurrentLanguageFolder(string path)
	{
		if (!path.Contains ("languages/") || path.Contains (string.Concat("languages/", app.manager.languageId + "/")))
		{
			return true;
		}
		return false;
	}

	public virtual System.Collections.IEnumerator SaveContainer(GalvoDex3DContainer _container)
	{

		app.manager.SetLoading("SavingOfflineContainer");
		// A missing icon is loaded first, and only then is the container built from
		// _container.GetImage().
		if (_container.iconImage == null) {
			yield return StartCoroutine(app.model.LoadImage(_container, null, ImageType.icon));
		}
		
		DateTime dateTime = app.manager.galvodexLoginInfo.IsPremiumUser() ? app.manager.galvodexLoginInfo.subscriptionExpirationDate : DateTime.MinValue;
		OfflineContainer container = new OfflineContainer(_container.GetImage(), new TextsStruct(_container.title, _container.description, _container.lexikonID, _container.sceneId, app.manager.languageId, dateTime), new OfflineBundle());
		string url = PrepareUrlForDownloads(_container);

		yield return StartCoroutine(GetOfflineBundle(container, _container, url));

		// The save is started but not awaited, so the loading state is cleared and the success
		// toast shows before saving completes.
		StartCoroutine(OfflineDataManager.Save(container, this));
		app.manager.SetLoading(false, "SavingOfflineContainer");

		app.utilities.PopToast("offline_download_success", 3);
	}

	string PrepareUrlForDownloads(GalvoDex3DContainer container)
	{
		return app.server.CreateUrl(true) + "/elnono3D/" + container.categoryPath + "/" + container.sceneId;
	}

	string PrepareUrlForBundleDownloads(string baseUrl, GalvoDex3DContainer container)
	{
		return baseUrl + "/bundle/" + RenderPlayer.renderPlayer.GetPlatformFromPlayerMode (RenderPlayer.renderPlayer.playerMode) + "/MainBundle" + "/";
	}

	public virtual void LoadOfflineMainPage()
	{
		StartCoroutine(LoadOfflineMainPage(true));
	}

	public virtual System.Collections.IEnumerator LoadOfflineMainPage(bool activateOfflineMode)
	{
		offlineModeActivated = activateOfflineMode;
		// This global flag is set to true even when activateOfflineMode is false.
		kGlobals.offlineModeActive = true;
		app.manager.SetLoading("OfflineMainPage");
		// A fresh list replaces the old one, so entries from an earlier load do not linger.
		containers = new List<OfflineContainer>();
		
		yield return StartCoroutine(LoadOfflineContainers(containers));
		if (offlineModeActivated) {
			app.views.DestroyHoldersChildrens();
			yield return StartCoroutine(app.views.SetView(app.views.GetViewByType(ViewType.list)));
			yield return StartCoroutine(CreateOfflineMainPage(containers));
		}
		else {
			// In this branch the stored containers are not drawn directly: each becomes a
			// ContainerInfo with its scene and lexikon IDs, and the model loads them as ordinary
			// containers.
			ContainerInfo[] infos = new ContainerInfo[0];
			foreach (OfflineContainer container in containers) {
				infos = infos.Concat(new ContainerInfo[] {new ContainerInfo(container.texts.sceneID, container.texts.lexikonID)}).ToArray();
			}
			yield return StartCoroutine(app.views.SetView(app.views.GetViewByType(ViewType.list)));
			yield return StartCoroutine(app.manager.Reset(true));
			yield return StartCoroutine(app.model.NewContainers(infos));
		}
		// Clears an "Internet" loading state left by another caller, so the spinner does not stay
		// up after the page is built.
		if (app.manager.IsLoading("Internet")) {
			app.manager.SetLoading(false, "Internet");
		}
		app.manager.SetLoading(false, "OfflineMainPage");
	}

	IEnumerator LoadOfflineContainers(List<OfflineContainer> containers)
	{
		// OfflineDataManager.LoadContainers is enumerated synchronously, and the single yield only
		// delays completion by one frame.
		foreach ( OfflineContainer container in OfflineDataManager.LoadContainers(this)) {
			containers.Add(container);
		}
		yield return null;
	}

	IEnumerator CreateOfflineMainPage(List<OfflineContainer> containers) {
		yield return StartCoroutine(app.manager.Reset(true));
		app.controller.SetAdvertisementContainer(AdvertisementType.premium);
		foreach (OfflineContainer container in containers) {
			// Each card is created in its own coroutine without waiting, so ShowMore and
			// ScrollToTop run before the cards finish.
			StartCoroutine(CreateOfflineContainer(container));
		}
		app.controller.ShowMore(false);
		app.header.ScrollToTop();
		yield return null;
	}
	
	IEnumerator CreateOfflineContainer(OfflineContainer container)
	{
		// Empty strings and false fill the fields that offline storage does not keep.
		GalvoDex3DContainer _container = new GalvoDex3DContainer(string.Empty, container.texts.title, container.texts.description, false, container.texts.lexikonID, container.texts.sceneID, string.Empty);
		if (container.image == null) {
			Debug.Log ("Üres az image!!!");
		}
		Debug.Log (container.texts.sceneID + " lejár: " + container.texts.dateUntilValid);
		yield return StartCoroutine(app.model.CreateContainer(_container, string.Empty, -1, container.image));
	}

	public virtual void ShowOfflineDialog()
	{
		app.utilities.PopToast("offline_warning", 3);
	}
	
	/// <summary>
	/// Matching is exact and case-sensitive, and an empty allowedPanelNames allows no panel.
	/// </summary>
	public virtual bool IsPanelAllowed(string name)
	{
		foreach (var panel in allowedPanelNames) {
			if (name == panel) {
				return true;
			}
		}
		return false;
	}

	public virtual System.Collections.IEnumerator DeleteContainer(GalvoDex3DContainer _container)
	{
		DateTime dateTime = app.manager.galvodexLoginInfo.IsPremiumUser() ? app.manager.galvodexLoginInfo.subscriptionExpirationDate : DateTime.MinValue;
		OfflineContainer container = new OfflineContainer(_container.GetImage(), new TextsStruct(_container.title, _container.description, _container.lexikonID, _container.sceneId, dateTime));
		// Deletion runs unawaited, so the toast appears before the delete finishes.
		StartCoroutine(OfflineDataManager.DeleteContainer(container, this));
		app.utilities.PopToast("offline_delete_success", 3);
		yield return null;
	}

	public virtual bool HasAccess(GalvoDex3DContainer _container)
	{
		// The first container with the matching scene decides. Access is granted only while its
		// dateUntilValid is later than now, and a MinValue date always fails this check.
		foreach(var container in containers) {
			if (container.texts.sceneID == _container.sceneId) {
				if (container.texts.dateUntilValid > DateTime.Now) {
					return true;
				} else {
					break;
				}
			}
		}
		return false;
	}
}
