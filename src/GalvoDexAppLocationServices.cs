/*
 * Finds the user's country code from the app server and shows the matching country name in a
 * registration panel input. GetLocation is the entry coroutine. Unless told the code is already
 * set, it waits for GetUserCountryFromGalvoDex to fill countryID, then calls
 * SetRegisterPanelCountry to map that code to a display name. countryID is the state the two steps
 * share, and it is reset to an empty string whenever the request fails or the reply has no code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Debug = RenderSharp.Debug;

[System.Serializable]
public class GalvoDexAppLocationServices : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    Vector2 position = new Vector2(0,0);
    public string countryID = "";
    public bool gotLocation;


    public virtual IEnumerator GetLocation(bool isAlreadySet)
    {
        if (!isAlreadySet)
        {
            // Waiting on the nested coroutine makes sure countryID is updated before the panel is
            // filled below.
            yield return StartCoroutine(GetUserCountryFromGalvoDex());
        }
        SetRegisterPanelCountry();
        yield break;
    }

    public virtual void SetRegisterPanelCountry()
    {
        var inputCountry = m3DStatic.FindObject(gameObject, "RCountryInput");
        if (inputCountry != null)
        {
            Debug.Log("Setting Country on registration" + countryID);
            var countryList = FindObjectOfType<GalvoDexAppCountry>();
            for (int i = 0; i < countryList.countryList.Length; i++)
            {
                // Only the list entry's ID is uppercased, so countryID must already be uppercase
                // to match. If nothing matches, the input text is left as it was.
                if (countryList.countryList[i].countryID.ToUpper() == countryID)
                {
                    inputCountry.GetComponent<Text>().text = countryList.countryList[i].countryName;
                    break;
                }
            }
        }
    }

    public virtual IEnumerator GetUserCountryFromGalvoDex()
    {
        var GalvodexFreeView = FindObjectOfType<GalvoDexFreeViewManager>();
        DownloadStruct countryData = RenderPlayer.downloadManager.CreateDownload(app.server.CreateUrl() + "/User/api/countryCode", false, DownloadMethod.WebRequest);
        yield return StartCoroutine(countryData.WaitForDownload());

        // A transport error and an empty body both lead to clearing countryID.
        if (string.IsNullOrEmpty(countryData.error) && !kUtils.StringEmpty(countryData.text))
        {
            var jsonData = LitJson.JsonMapper.ToObject<LitJson.JsonData>(kJson.CleanJsonDataString(countryData.text));
            if (kJson.JsonContainsKey(jsonData, "country_code"))
            {
                countryID = kJson.JsonToString(kJson.JsonGetData(jsonData, "country_code"));
            }
            else
            {
                countryID = "";
            }
        }
        else
        {
            countryID = "";
        }
        yield return null;
    }

}
