/*
 * Keeps the list of info entries named in the database JSON and their texts for the current
 * language. kInfos.Initialize builds the static infos array once from kData.dbinit["infos"], one
 * InfoStruct per key, and then UpdateTexts fills each label from the language's dbinit "text"
 * field. A label is reset when the language has no entry for it. Lookups by id compare through
 * kUtils.StringsEqual with the flag true, and the first match wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

#pragma warning disable

[Serializable]
public class InfoStruct {
    // properties
    public string id = "";
    public GUITextData label = new GUITextData();


    // methods
    // event
    public InfoStruct() {
        id = "";
        label = new GUITextData();
    }

    /// <summary>
    /// Copies the id and the label field as they are, without creating a new GUITextData.
    /// </summary>
    public InfoStruct(InfoStruct _infoStruct) {
        id = _infoStruct.id;
        label = _infoStruct.label;
    }

    /// <summary>
    /// Only the id is taken, from the JSON key. Text arrives later through UpdateTexts.
    /// </summary>
    public virtual void JsonToObject(string _id, JsonData jsonData) {
        if (jsonData != null) {
            try {
                // Properties
                id = _id;

            } catch (Exception) {
                RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_DBINIT_LANG);
            }
        }
    }

    /// <summary>
    /// An empty string resets the label rather than setting empty text.
    /// </summary>
    public virtual void SetText(string _text) {
        if (_text == "") {
            label.Reset();
        } else {
            label.SetText(_text);
        }
    }

    public virtual bool HasText() {
        return !(kUtils.StringEmpty(label.GetText()));
    }
}













[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/GUI/Infos")]
public class kInfos : kAsset {
    // properties
    public static InfoStruct[] infos = new InfoStruct[0];


    // methods
    // public
    public override void Initialize() {
        base.Initialize();

        if (!initialized) {
            CreateInfosArray();
            
            initialized = true;
        }
    }

    /// <summary>
    /// Returns the first entry under "infos" whose key matches id. It returns null when the key is
    /// absent or reading throws, because exceptions are swallowed.
    /// </summary>
    public virtual JsonData GetInfoData(JsonData jsonData, string id) {
        JsonData _info = null;

        if (kJson.JsonContainsKey(jsonData, "infos")) {
            try {
                foreach (KeyValuePair<string, JsonData> _v in jsonData["infos"]) {
                    JsonData _temp = _v.Value;
                    string _tempKey = _v.Key;

                    if (kUtils.StringsEqual(id, _tempKey, true)) {
                        _info = _temp;
                        break;
                    }
                }
            } catch (Exception) {}
        }

        return _info;
    }

    public virtual InfoStruct GetInfo(string id) {
        InfoStruct _info = null;

        foreach (InfoStruct _v in infos) {
            if (kUtils.StringsEqual(id, _v.id, true)) {
                _info = _v;
                break;
            }
        }

        return _info;
    }

    public virtual void UpdateTexts() {
        foreach (InfoStruct _v in infos) {
            JsonData _temp = GetInfoData(kData.language.dbinit, _v.id);

            if (_temp != null) {
                _v.SetText(kJson.JsonToString(_temp["text"]));
            } else {
                _v.SetText("");
            }
        }
    }

    // private
    private void CreateInfosArray() {
        // Replacing the array first makes a repeated call rebuild the list rather than append to
        // it. Without an "infos" key the list stays empty and no texts load.
        infos = new InfoStruct[0];

        if (kJson.JsonContainsKey(kData.dbinit, "infos")) {
            JsonData _temp = kData.dbinit["infos"];

            if (_temp != null) {
                foreach (KeyValuePair<string, JsonData> _v in _temp) {
                    InfoStruct _newInfo = new InfoStruct();

                    _newInfo.JsonToObject(_v.Key, _v.Value);

                    infos = infos.Concat(new InfoStruct[] { _newInfo }).ToArray();
                }
            }

            UpdateTexts();
        }
    }
}
