/*
 * Base for windows whose labels are TextRenderData entries stored by string id. Entries are filled
 * either from the language XML tree or from the JSON service data. LoadTexts sets the root node,
 * clears the stored texts and re-adds each id in textIds; it runs on OnReady and on every language
 * change. SetRootNode reloads the texts against a different XML root. GetText and GetSize then
 * look entries up by id, returning "..." or a zero size for unknown ids. OnDisable stops any
 * speech queued under the window's text-to-speech key.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WindowBase : kWindow
{
    protected Dictionary<string, TextRenderData> texts = new Dictionary<string, TextRenderData>();
    protected TextRenderData[] textsDataList = new TextRenderData[0];

	public int xmlChildIndex;
	protected XMLNode rootNode;
	protected XMLNode dataNode;
	protected XMLNode contentNode;

	protected string[] textIds = new string[0];

    protected string dictionaryIdDelimiter = "->-";

	public override void Awake() {
		base.Awake ();
	}

	public virtual void Start() {
	}

	// Update is called once per frame
	public override void Update () {
		base.Update();

	}

	protected virtual void LoadTextsFromXML() {
		if (rootNode != null) {
			dataNode = rootNode.children[xmlChildIndex];
            if (dataNode != null)
            {
                for (var i = 0; i < dataNode.children.Length; i += 1)
                {
                }
            }
            else
            {
                DebugLog("LoadTextsFromXML - no data Node @" + xmlChildIndex);
            }
		}else {
			DebugLog ("LoadTextsFromXML - no XML");
		}
	}

	protected override void Header(Rect rect, bool isRTL, Event eventReference) {
		base.Header(rect, isRTL, eventReference);
	}
	public override void Content(Rect rect, bool isRTL, Event eventReference) {
	}
	protected override void Footer(Rect rect, bool isRTL, Event eventReference) {
		base.Footer (rect, isRTL, eventReference);
	}

	protected virtual bool IsSizeValid(Vector2 textSize) {
		if (textSize == Vector2.zero) {
			return false;
		}
		if (textSize == Vector2.one) {
			return false;
		}
		return true;
	}

	protected virtual void DebugLog(string debugLog) {
		Debug.Log ("WindowBase: "+debugLog);
	}

	public virtual void OnReady() {
		LoadTexts ();
    }

    public override void OnLanguageChanged(object[] _params)
    {
        LoadTexts();
    }

    public override void OnDisable()
    {
        if (k.textToSpeech != null)
        {
            k.textToSpeech.StopAudio(GetTextToSpeechType());
        }
        base.OnDisable();
    }

    public virtual void OnSkinChanged(object[] _params) {

	}

	protected virtual Vector2 GetSize(string id) {
		if (texts.ContainsKey(id)) {
			return texts[id].textSize;
		}else {
			return Vector2.zero;
		}
	}

	protected virtual void SetSize(string id, Vector2 textSize) {
		if (texts.ContainsKey(id)) {
			texts[id].textSize = textSize;
		}
	}

	protected virtual string GetText(string id) {
		return GetText(id, 0, null);
	}
	
	/// <summary>
	/// An unknown id gives the "..." placeholder rather than an exception. Width and style are
	/// passed on so cached RTL text can be reused.
	/// </summary>
	protected virtual string GetText(string id, int width, GUIStyle style) {
		//get text from dictionary
		if (texts.ContainsKey(id)) {
			return texts[id].GetText(width, style);
		}else {
			return "...";
		}
	}
	
	protected virtual void LoadTexts() {
		LoadTexts(kData.language.dataXML);
	}

    protected virtual void LoadTexts(XMLNode _rootNode)
    {
        rootNode = _rootNode;

        // Both stores are reset because AddTextData adds to both, and Dictionary.Add would throw
        // on an id loaded a second time.
        texts.Clear();

        textsDataList = new TextRenderData[0];

        for (var i = 0; i < textIds.Length; i += 1)
        {
            AddText(textIds[i]);
        }

        LoadTextsFromXML();
    }

    /// <summary>
    /// Joins the attribute name and each index with the delimiter, so "title" with {2, 0} becomes
    /// "title-&gt;-2-&gt;-0".
    /// </summary>
    protected virtual string GetDictionaryId(string attrName, int[] indexList)
    {
        var textId = attrName;
        foreach (var i in indexList)
        {
            textId +=  dictionaryIdDelimiter + i;
        }
        return textId;
    }

    public virtual TextRenderData AddText(string id)
    {
        return AddText(id, new int[0], "", true);
    }

    public virtual TextRenderData AddText(string id, bool multiLanguage)
    {
        return AddText(id, new int[0], "", multiLanguage);
    }

    public virtual TextRenderData AddText(string attrName, int[] indexList)
    {
        return AddText(attrName, indexList, true);
    }

    public virtual TextRenderData AddText(string attrName, int[] indexList, bool multiLanguage)
    {
        return AddText(attrName, indexList, multiLanguage, null);
    }

    public virtual TextRenderData AddText(string attrName, int[] indexList, bool multiLanguage, TextRenderData returnData)
    {
        var id = GetDictionaryId(attrName, indexList);
        return AddText(id, indexList, attrName, multiLanguage, returnData);
    }

    public virtual TextRenderData AddText(string id, int[] indexList, string attrName, bool multiLanguage)
    {
        return AddText(id, indexList, attrName, multiLanguage, null);
    }

    /// <summary>
    /// Texts with an index list are read from the XML attribute at that path. Texts without one are
    /// looked up in the JSON service data by a slash-separated id. A missing node or attribute
    /// stores an empty, non-translatable text, and a missing or unreadable JSON key stores "...".
    /// </summary>
    public virtual TextRenderData AddText(string id, int[] indexList, string attrName, bool multiLanguage, TextRenderData returnData)
    {
        if (returnData == null)
        {
            returnData = new TextRenderData();
        }

        //check if there are indexLists set for a data from XML
		if (indexList.Length > 0) {
			if (rootNode != null)
			{
                //if yes - walk down to the node and read the attribute
				XMLNode tempNode = rootNode;
				// Each index selects a child of the current node, so {1, 3} reads child 3 of child
				// 1. An out-of-range index ends the walk with no node.
				for (var j = 0; j < indexList.Length; j += 1)
				{
					if (tempNode.children.Length > indexList[j])
					{
						tempNode = tempNode.children[indexList[j]];
					}
					else
					{
						tempNode = null;
						break;
					}
				}

                if (tempNode != null)
				{
					if (tempNode.HasAttribute(attrName ?? ""))
					{
                        returnData.Setup(tempNode.attributes[attrName], multiLanguage);
                        AddTextData(id, returnData);
                        return returnData;
					}
                }
                returnData.Setup("", false);
                AddTextData(id, returnData);
                return returnData;
			}
		}else {
            //check if we have no indexList set and just want to get regular text from service
			if (!kUtils.StringEmpty(id)) {
				//JSON

				var idParts = id.Split("/"[0]);
				var entryName = "";
				var dataPath = "";
				for (var i = 0; i < idParts.Length; i += 1)
				{
					if (i < idParts.Length - 1)
					{
						dataPath += idParts[i] + "/";
					}
					else
					{
						entryName = idParts[i];
					}
				}

                //check if the id is valid - otherwise we would get an exception
                if (kJson.JsonContainsKey(kData.language.service, id))
                {
                    try
                    {
                        var serviceText = kJson.JsonToString(kJson.JsonGetData(kData.language.service, dataPath)[entryName]);
                        if (kService.data.IsRightToLeft())
                        {
                            serviceText = kConverter.TextToRTL(serviceText);
                        }
                        returnData.Setup(serviceText, multiLanguage);
                        AddTextData(id, returnData);
                        return returnData;
                    }
                    catch (Exception)
                    {
                        // When the lookup or conversion fails, the passed-in returnData is
                        // replaced, so a caller-supplied object is not the one stored.
                        returnData = new TextRenderData("...", false);
                        returnData.Setup("...", false);
                        AddTextData(id, returnData);
                        return returnData;
                    }
                }
                else
                {
                    returnData.Setup("...", false);
                    AddTextData(id, returnData);
                    return returnData;
                }
			}
			
		}
        // Null is returned only when an index list is given but no root node is set, or when the
        // id is empty and no index list is given; nothing is stored in either case.
        return null;
    }

    public virtual void AddTextData(string id, TextRenderData data)
    {
        texts.Add(id, data);
        // The list keeps insertion order alongside the keyed dictionary.
        textsDataList = textsDataList.Concat(new TextRenderData[] { data }).ToArray();
    }

    public virtual void SetRootNode(object[] _params)
    {
        // Anything other than an XMLNode in the first slot is ignored, and the current texts stay
        // loaded.
        var newRootNode = _params[0] as XMLNode;
        if (newRootNode != null)
        {
            LoadTexts(newRootNode);
        }
    }

    public virtual string GetTextToSpeechType()
    {
        // The speech key combines the GameObject name and the concrete type, for example
        // "Panel(WindowBase)"; OnDisable uses the same key to stop audio.
        return gameObject.name + "(" + GetType().Name + ")";
    }

    public virtual void GetSpeech()
    {
        GetSpeech(null);
    }

    public virtual void GetSpeech(TextRenderData textData)
    {
    }
}
