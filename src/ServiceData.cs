/*
 * Loads the service text once at start: Initialize starts the LoadService coroutine, which reads
 * service.txt from internal files in Internal mode or on the render player and otherwise downloads
 * it. The text is then passed to kData.data.ParseService, and a successful parse ends
 * initialization. If the text cannot be found or parsed, the loading state is set to Error, the
 * load error event is raised and a message is logged, leaving initialization unfinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = RenderSharp.Debug;

[System.Serializable]
public class ServiceData : kAsset
{
    private string wwwText = "";
    private string wwwUrl = "";

    #region Alapműködések

    public override void Initialize()
    {
        base.Initialize();
        StartCoroutine(LoadService());
    }

    #endregion

    #region Service.txt
    public virtual IEnumerator LoadService()
    {
        kData.dataSource.SetLoadingState(DataLoadingState.Service);
        if (kData.dataSource.accessMode == DataAccessMode.Internal || kGlobals.renderPlayer)
        {
            if (kData.dataSource.internalFiles.service != null)
            {
                if (kData.data.ParseService(kData.dataSource.internalFiles.service.text))
                {
                    EndInitialization();
                    Debug.Log("Service (internal) betöltése sikeres.", this);
                }
                else
                {
                    kData.dataSource.SetLoadingState(DataLoadingState.Error);
                    kData.events.DoDataLoadError("");
                    Debug.LogError(kLogMessages.ERR_DATA_FORMATERROR_SERVICE, this);
                    yield break;
                }
            }
            else
            {
                kData.dataSource.SetLoadingState(DataLoadingState.Error);
                kData.events.DoDataLoadError("");
                Debug.LogError(kLogMessages.ERR_DATA_LOADERROR_SERVICE, this);
                yield break;
            }
        }
        else if (kData.dataSource.accessMode == DataAccessMode.External)
        {
            // The URL uses DIRECTORY_SERVICE_MODIFIED when kUtils.StringEmpty reports the bundle
            // path empty and DIRECTORY_SERVICE_RELATIVE otherwise, followed by js/service.txt.
            string l_url = kData.dataSource.GetFileUrl((kUtils.StringEmpty(kData.dataSource.GetBundlePath()) ? kConstants.DIRECTORY_SERVICE_MODIFIED : kConstants.DIRECTORY_SERVICE_RELATIVE) + "/js/service.txt");
            DownloadStruct www = kData.downloadManager.CreateDownload(l_url);
            yield return this.StartCoroutine(www.WaitForDownload());

            if (string.IsNullOrEmpty(www.error))
            {
                if (kData.data.ParseService(www.text))
                {
                    EndInitialization();
                    Debug.Log("Service (external) betöltése sikeres." + " (" + l_url + ")", this);
                    yield break;
                }
                else
                {
                    kData.dataSource.SetLoadingState(DataLoadingState.Error);
                    kData.events.DoDataLoadError(l_url);
                    Debug.LogError(kLogMessages.ERR_DATA_FORMATERROR_SERVICE + " (" + l_url + ")", this);
                    yield break;
                }
            }
            else
            {
                kData.dataSource.SetLoadingState(DataLoadingState.Error);
                kData.events.DoDataLoadError(l_url, www.error);
                Debug.LogError(kLogMessages.ERR_DATA_LOADERROR_SERVICE + " (" + l_url + ")", this);
                yield break;
            }
        }
    }
    #endregion

    #region Névtér

    protected override void EndInitialization()
    {
        // Supported languages are set up from the freshly parsed service data before
        // base.EndInitialization runs.
        kService.data.SetupSupportedLanguages();
        base.EndInitialization();
    }

    #endregion
}
