/*
 * Loads the project-wide data.xml once at start, from internal files in Internal mode or by
 * download in External mode, and passes it to kService.data.ParseDataXML, ending initialization on
 * success. A parse failure sets the loading state to Error, raises the load error event and stops
 * without ending initialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Schema;
using UnityEngine;
using LitJson;
using Debug = RenderSharp.Debug;

[System.Serializable]
public class XMLData : kAsset
{
    #region Alapműködések

    public override void Initialize()
    {
        base.Initialize();

        StartCoroutine(LoadDataXML());
    }

    #endregion

    #region XML

    public virtual IEnumerator LoadDataXML()
    {
        kData.dataSource.SetLoadingState(DataLoadingState.DataXML);

        string l_text = "";

        switch (kData.dataSource.accessMode)
        {
            case DataAccessMode.Internal:
                // A missing internal data.xml skips parsing altogether, and initialization still
                // ends.
                if (kData.dataSource.internalFiles.dataXML != null)
                {
                    l_text = kData.dataSource.internalFiles.dataXML.text;
                    if (!kService.data.ParseDataXML(l_text))
                    {
                        kData.dataSource.SetLoadingState(DataLoadingState.Error);
                        kService.events.DoDataLoadError("");
                        Debug.LogError(kLogMessages.ERR_DATA_FORMATERROR_DATA_XML, this);
                        yield break;
                    }
                }
                EndInitialization();
                break;

            case DataAccessMode.External:
                string l_url = kData.dataSource.GetFileUrl(kData.dataSource.GetProjectRelativePath("data.xml"));
                DownloadStruct www = kData.downloadManager.CreateDownload(l_url);
                yield return this.StartCoroutine(www.WaitForDownload());
                // A failed download leaves l_text empty, and it is still parsed, so the load fails
                // only if ParseDataXML rejects empty text.
                if (string.IsNullOrEmpty(www.error))
                {
                    l_text = www.text;
                }

                if (!kService.data.ParseDataXML(l_text))
                {
                    kData.dataSource.SetLoadingState(DataLoadingState.Error);
                    kService.events.DoDataLoadError(l_url);
                    Debug.LogError(kLogMessages.ERR_DATA_FORMATERROR_DATA_XML + " (" + l_url + ")", this);
                    yield break;
                }

                EndInitialization();
                break;
        }
    }

    #endregion
}
