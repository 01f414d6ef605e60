/*
 * Loads link definitions from the "links" section of kData.dbinit during Initialize and opens them
 * on request. Each key of that section becomes a LinkTextStruct whose translationId is the key,
 * with its entries parsed by LinkStruct.JsonToObject. The OpenLink overloads match an id against
 * translationId and act on the first link of each match. Scene3D links show a related-scene dialog
 * and WebPage links open their URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;

[Serializable]
public class LinkTextStruct {
	public string translationId = "";
	public LinkStruct[] links = new LinkStruct[]{};
}

[Serializable]
public class LinkStruct {
	public LinkType type;
	public string id = "";
	public string category = "";
	public string startButton = "";
	public string url = "";

	/// <summary>
	/// Only keys present overwrite the defaults; an exception logs an error and keeps whatever
	/// fields were already read.
	/// </summary>
	public virtual void JsonToObject(JsonData jsonData) {
		if (null != jsonData) {
			try {
				if(kJson.JsonContainsKey(jsonData, "id")) {
					id = kJson.JsonToString(jsonData["id"]);
				}
				if(kJson.JsonContainsKey(jsonData, "type")) {
					type = LinkTypeToEnum(kJson.JsonToString(jsonData["type"]));
				}
				if(kJson.JsonContainsKey(jsonData, "category")) {
					category = kJson.JsonToString(jsonData["category"]);
				}
				if (kJson.JsonContainsKey(jsonData, "startButton")) {
					startButton = kJson.JsonToString(jsonData["startButton"]);
				}
				if (kJson.JsonContainsKey(jsonData, "url")) {
					url = kJson.JsonToString(jsonData["url"]);
				}
			} catch (Exception) {
				RenderSharp.Debug.LogError("A linkek betöltése nem sikerült.");
			}
		}
	}

	/// <summary>
	/// Empty or unrecognised names fall back to Scene3D.
	/// </summary>
	public virtual LinkType LinkTypeToEnum(string typeName) {
		LinkType linkType = LinkType.Scene3D;
		if(!kUtils.StringEmpty(typeName)) {
			if(typeName == "Scene3D") {
				linkType = LinkType.Scene3D;
			} else if(typeName == "WebPage") {
				linkType = LinkType.WebPage;
			}
		}
		return linkType;
	}
}

[Serializable()]
[AddComponentMenu("Teltatix Assets NG/System/Links")]
public class kLinks : kAsset {
	public LinkTextStruct[] linkTexts = new LinkTextStruct[]{};
	
	public override void Initialize() {
		base.Initialize();
		LoadLinks();
		EndInitialization();
	}

	public virtual void LoadLinks() {
		/* Load DbInit */

		if(kJson.JsonContainsKey(kData.dbinit, "links")) {


			// The section is iterated as an object, and each value is then indexed as an array of
			// link entries.
			foreach(KeyValuePair<string, JsonData> link in kData.dbinit["links"]) {
				
				LinkTextStruct linkTextStruct = new LinkTextStruct();
				linkTextStruct.translationId = link.Key;
				


				int i = 0;
				for(i = 0; i < link.Value.Count; i++) {
					LinkStruct linkStruct = new LinkStruct();
					linkStruct.JsonToObject(link.Value[i]);

					linkTextStruct.links = linkTextStruct.links.Concat(new LinkStruct[]{linkStruct}).ToArray();
				}

				// Entries are appended, so calling LoadLinks again adds duplicates rather than
				// replacing them.
				linkTexts = linkTexts.Concat(new LinkTextStruct[]{linkTextStruct}).ToArray();
			}
		}
	}
	
	public virtual bool HasLink(string _translationId) {
		int i = 0;
		for(i = 0; i < linkTexts.Length; i++) {
			if(kUtils.StringsEqual(_translationId, linkTexts[i].translationId)) {
				return true;
			}
		}
		return false;
	}

	public virtual void OpenLink(string _translationId) {
		int i = 0;
		for(i = 0; i < linkTexts.Length; i++) {
			if(kUtils.StringsEqual(_translationId, linkTexts[i].translationId)) {
				// There is no break, so every entry with a matching translationId opens its first
				// link.
				this.DoOpenLink(linkTexts[i].links[0]);
			}
		}
	}
	
	public virtual void OpenLink(ControlButtonStruct _button) {
		int i = 0;
		for(i = 0; i < linkTexts.Length; i++) {
			if(kUtils.StringsEqual(_button.id, linkTexts[i].translationId)) {
				this.DoOpenLink(linkTexts[i].links[0]);
			}
		}
	}
	
	public virtual void OpenLink(object[] _params) {
		string linkId = Convert.ToString(_params[0]);
		int i = 0;
		for(i = 0; i < linkTexts.Length; i++) {
			if(kUtils.StringsEqual(linkId, linkTexts[i].translationId)) {
				this.DoOpenLink(linkTexts[i].links[0]);
			}
		}
	}

	public virtual void DoOpenLink(LinkStruct _link) {
		switch(_link.type) {
			case LinkType.Scene3D: {
				RelatedStruct relatedStruct = new RelatedStruct();
				relatedStruct.id = _link.id;
				relatedStruct.category = _link.category;
				k.windowDialogManager.ShowOpenRelatedDialog(relatedStruct, _link.startButton);
				break;
			}
			case LinkType.WebPage: {
				// Web pages need a non-empty url and are never opened when kGlobals.telrilia is
				// set.
				if (!kUtils.StringEmpty(_link.url) && !kGlobals.telrilia) {
					Application.OpenURL(_link.url);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Returns the translationId of the last entry containing a link with this id, or an empty
	/// string when none matches.
	/// </summary>
	public virtual string GetLinkIdBySceneId(string _sceneId) {
		int i = 0;
		int j = 0;
		string linkId = "";
		for(i = 0; i < linkTexts.Length; i++) {
			for(j = 0; j < linkTexts[i].links.Length; j++) {
				if(kUtils.StringsEqual(_sceneId, linkTexts[i].links[j].id)) {
					linkId = linkTexts[i].translationId;
				}
			}
		}
		return linkId;
	}

	public virtual bool GetVisible() {
		return kGlobals.linksVisible;
	}

}
