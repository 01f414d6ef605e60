/*
 * Loads the narration phase manager XML into kData.config during asset initialization, but only
 * when enabled. Initialize either ends at once or starts a coroutine that reads a bundled text
 * asset or downloads the file, depending on the access mode. In both of those modes it then calls
 * EndInitialization, whether or not any text was added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class ConfigData : kAsset
{
	// Disables this component
	private bool configEnabled = false;

	public virtual void Start()
	{
	}

	public override void Initialize()
	{
		base.Initialize();

		// Just start using data
		if (configEnabled)
			StartCoroutine(LoadConfig());
		else
			EndInitialization();
	}

	public void SetConfigEnabled(bool _configEnabled)
	{
		configEnabled = _configEnabled;
	}

	public virtual void Update()
	{
		
	}

	private IEnumerator LoadConfig()
	{
		DataAccessMode accessMode = k.dataSource.accessMode;

		switch (accessMode)
		{
		case DataAccessMode.Internal:
			TextAsset xmlAsset = k.dataSource.internalFiles.GetConfig("narrationphasemanager.xml");

			if (xmlAsset != null && !string.IsNullOrEmpty(xmlAsset.text))
				kData.config.AddConfig(ConfigType.NarrationPhaseManager, xmlAsset.text);

			EndInitialization();

			break;

		case DataAccessMode.External:
			string url = k.dataSource.GetFileUrl(k.dataSource.GetProjectRelativePath("config/narrationphasemanager.xml"));

			DownloadStruct www = k.downloadManager.CreateDownload(url);

			// Waiting here ensures error and text are read only after the download has finished.
			yield return StartCoroutine(www.WaitForDownload());

			if (string.IsNullOrEmpty(www.error))
				kData.config.AddConfig(ConfigType.NarrationPhaseManager, www.text);

			EndInitialization();

			break;

		default:
			break;
		}
	}
}
