/*
 * Holds a text string and an optional hint, filled either from JSON or from XML attributes. JSON
 * loading turns literal backslash-n sequences into real newlines and maps each HTML tag in the
 * hint to the Unity tag at the same index. XML loading copies attribute values as they are.
 */
using System;
using LitJson;

[System.Serializable]
public class TextData {
	public string text = "...";
	public string hint = "";

	public virtual void JsonToObject(LitJson.JsonData jsonData) {
		if (null != jsonData) {
			try {
				// A failed read is logged and leaves the previous text, by default "...", in
				// place.
				text = kJson.JsonToString(jsonData["text"]);
				text = text.Replace("\\n", "\n");
			}
			catch (System.Exception) {
				RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_DBINIT_LANG);
			}

			if(kJson.JsonContainsKey (jsonData, "hint")) {
				try {
					hint = kJson.JsonToString(jsonData["hint"]);
					hint = hint.Replace("\\n", "\n");
					
					// HTML_TAGS and HTML_UNITY_TAGS are paired by index, so the Unity table must
					// be at least as long as the HTML one.
					for (int i=0; i<kConstants.HTML_TAGS.Length; i++) {
						hint = hint.Replace(kConstants.HTML_TAGS[i], kConstants.HTML_UNITY_TAGS[i]);
					}
				}
				catch (System.Exception) {
					RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_DBINIT_LANG);
				}
			}
		}
	}
	
	public virtual void XMLToObject(XMLNode xmlNode) {
		if (null != xmlNode) {
			if (xmlNode.HasAttribute("text")) {
				try {
					text = xmlNode.attributes["text"];
				}
				catch (System.Exception) {
					RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGATTR_DATA_XML);
				}
			}
			
			if (xmlNode.HasAttribute("hint")) {
				try {
					hint = xmlNode.attributes["hint"];
				}
				catch (System.Exception) {
					RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGATTR_DATA_XML);
				}
			}
		}
	}
}
