/*
 * Loads the texts for a model-selection window from XML and from a language service. LoadTexts is
 * called on ready, on language change and when a root node is supplied. It clears the text store,
 * adds each of textIds through AddText, and then rebuilds data from the "content" children of the
 * rootNode child at xmlChildIndex. Each content entry collects a title together with label, select
 * (with options) and button children. AddText either walks rootNode by an index list or looks up a
 * slash-separated key in the language service; a missing text becomes "...". Selection state is
 * forwarded to a GUI hierarchy window that the caller must set.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class WindowSoldarelModelSelect : WindowBase
{
    public WindowSoldarelModelSelectData[] data;

    private GUIHierarchyWindowSoldarelModelSelect guiHierarchyWindowSoldarelModelSelect;

    private GameObject callbackObject;

    //--------------------------------------------------------------------------
    // PUBLIC METHODS
    //--------------------------------------------------------------------------

    public WindowSoldarelModelSelect()
    {
        // Starts with an empty array rather than null, so the Concat-based rebuild and readers
        // have an array to work with.
        data = new WindowSoldarelModelSelectData[0];
    }

    public override void Awake()
    {
        // Call the superclass
        base.Awake();
    }

    public override void Start()
    {
    }

    public override void Update()
    {
        // Call the superclass
        base.Update();
    }

    public virtual GameObject GetCallbackObject()
    {
        return callbackObject;
    }

    public virtual void SetCallbackObject(GameObject _callbackObject)
    {
        callbackObject = _callbackObject;
    }

    //--------------------------------------------------------------------------
    // PROTECTED METHODS
    //--------------------------------------------------------------------------

    protected virtual WindowSoldarelModelSelectOptionStructData LoadSelectOptionFromXML(XMLNode dataNode)
    {
        WindowSoldarelModelSelectOptionStructData selectOption = new WindowSoldarelModelSelectOptionStructData();

        // Return if null
        if (dataNode == null)
        {
            DebugLog("LoadTextsFromXML - no data Node @" + xmlChildIndex);
            return selectOption;
        }

        // Only the "text" attribute is read; without it the option's label keeps its default.
        if (dataNode.HasAttribute("text"))
        {
            selectOption.label = new GUITextData();
            selectOption.label.SetNewText(dataNode.attributes["text"]);
        }

        return selectOption;
    }

    protected virtual WindowSoldarelModelSelectStructData LoadSelectFromXML(XMLNode dataNode)
    {
        int i = 0;

        WindowSoldarelModelSelectStructData selectStructData = new WindowSoldarelModelSelectStructData();

        // Return if null
        if (dataNode == null)
        {
            DebugLog("LoadTextsFromXML - no data Node @" + xmlChildIndex);
            return selectStructData;
        }

        for (i = 0; i < dataNode.children.Length; i++)
        {
            // Every child becomes one option whatever its tag, appended in document order by
            // copying the array.
            selectStructData.options = selectStructData.options.Concat(new WindowSoldarelModelSelectOptionStructData[1] { LoadSelectOptionFromXML(dataNode.children[i]) }).ToArray();
        }

        return selectStructData;
    }

    protected virtual WindowSoldarelModelButtonStructData LoadButtonFromXML(XMLNode dataNode)
    {
        WindowSoldarelModelButtonStructData button = new WindowSoldarelModelButtonStructData();

        // Return if null
        if (dataNode == null)
        {
            DebugLog("LoadTextsFromXML - no data Node @" + xmlChildIndex);
            return button;
        }

        if (dataNode.HasAttribute("text"))
        {
            button.label = new GUITextData();
            button.label.SetNewText(dataNode.attributes["text"]);
        }

        if (dataNode.HasAttribute("nolang_type"))
        {
            // Matching is exact and case-sensitive; an unknown or absent value leaves type at its
            // default.
            if (dataNode.attributes["nolang_type"] == "GoBack")
            {
                button.type = WindowSoldarelModelButtonStructDataType.GoBack;
            }

            if (dataNode.attributes["nolang_type"] == "Completed")
            {
                button.type = WindowSoldarelModelButtonStructDataType.Completed;
            }

            if (dataNode.attributes["nolang_type"] == "Continue")
            {
                button.type = WindowSoldarelModelButtonStructDataType.Continue;
            }
        }

        return button;
    }

    protected virtual GUITextData LoadLabelFromXML(XMLNode dataNode, string attrName)
    {
        GUITextData label = new GUITextData();

        // Return if null
        if (dataNode == null)
        {
            DebugLog("LoadTextsFromXML - no data Node @" + xmlChildIndex);
            return label;
        }

        // A missing attribute still returns a new, empty GUITextData.
        if (dataNode.HasAttribute(attrName))
        {
            label.SetNewText(dataNode.attributes[attrName]);
        }

        return label;
    }

    protected virtual WindowSoldarelModelSelectData LoadDataFromXML(XMLNode dataNode)
    {
        int i = 0;

        WindowSoldarelModelSelectData data = new WindowSoldarelModelSelectData();

        // Return if null
        if (dataNode == null)
        {
            DebugLog("LoadTextsFromXML - no data Node @" + xmlChildIndex);
            return data;
        }

        // The title is read only from a node tagged "content"; LoadTextsFromXML passes only such
        // nodes.
        if (dataNode.tagName == "content")
        {
            data.title = LoadLabelFromXML(dataNode, "title");
        }

        // Children with other tags are ignored, and each category keeps document order.
        for (i = 0; i < dataNode.children.Length; i++)
        {
            if (dataNode.children[i].tagName == "label")
            {
                data.labels = data.labels.Concat(new GUITextData[1] { LoadLabelFromXML(dataNode.children[i], "text") }).ToArray();
            }
            if (dataNode.children[i].tagName == "select")
            {
                data.selects = data.selects.Concat(new WindowSoldarelModelSelectStructData[1] { LoadSelectFromXML(dataNode.children[i]) }).ToArray();
            }
            if (dataNode.children[i].tagName == "button")
            {
                data.buttons = data.buttons.Concat(new WindowSoldarelModelButtonStructData[1] { LoadButtonFromXML(dataNode.children[i]) }).ToArray();
            }
        }

        return data;
    }

    /// <summary>
    /// Clears data and rebuilds it, so each call leaves one full set of entries from the current
    /// XML.
    /// </summary>
    protected override void LoadTextsFromXML()
    {
        int i = 0;

        // Load XML data
        if (rootNode != null)
        {
            // The child at xmlChildIndex is this window's section of the language XML.
            dataNode = rootNode.children[xmlChildIndex];

            // Return if null
            if (dataNode == null)
            {
                DebugLog("LoadTextsFromXML - no data Node @" + xmlChildIndex);
                return;
            }

            // Cleared first, so a reload replaces the entries instead of adding to them.
            data = new WindowSoldarelModelSelectData[0];

            for (i = 0; i < dataNode.children.Length; i++)
            {
                if (dataNode.children[i].tagName == "content")
                {
                    data = data.Concat(new WindowSoldarelModelSelectData[1] { LoadDataFromXML(dataNode.children[i]) }).ToArray();
                }
            }
        }
        else
        {
            DebugLog("LoadTextsFromXML - no XML");
        }
    }

    protected override void Header(Rect rect, bool isRTL, Event @event)
    {
        // Call the superclass
        base.Header(rect, isRTL, @event);
    }

    public override void Content(Rect rect, bool isRTL, Event @event)
    {
    }

    protected override void Footer(Rect rect, bool isRTL, Event @event)
    {
        // Call the superclass
        base.Footer(rect, isRTL, @event);
    }

    protected override bool IsSizeValid(Vector2 textSize)
    {
        // Both zero and (1, 1) count as unmeasured sizes.
        if (textSize == Vector2.zero)
        {
            return false;
        }

        if (textSize == Vector2.one)
        {
            return false;
        }

        return true;
    }

    protected override void DebugLog(string debugLog)
    {
        // The prefix reads "WindowBase: " even for this subclass.
        Debug.Log("WindowBase: " + debugLog);
    }

    //--------------------------------------------------------------------------
    // PUBLIC EVENTS
    //--------------------------------------------------------------------------

    public override void OnReady()
    {
        // Load the texts
        LoadTexts();
    }

    public override void OnLanguageChanged(object[] _params)
    {
        // Load the texts
        LoadTexts();
    }

    public override void OnDisable()
    {
        // Speak?
        if (k.textToSpeech)
        {
            // Stops any speech queued under this window's text-to-speech key.
            k.textToSpeech.StopAudio(GetTextToSpeechType());
        }

        // Call the superclass
        base.OnDisable();
    }

    public override void OnSkinChanged(object[] _params)
    {
    }

    //--------------------------------------------------------------------------
    // PROTECTED EVENTS
    //--------------------------------------------------------------------------

    protected override Vector2 GetSize(string id)
    {
        // An unknown id gives a zero size, which IsSizeValid rejects.
        if (texts.ContainsKey(id))
        {
            return texts[id].textSize;
        }
        else
        {
            return Vector2.zero;
        }
    }

    protected override void SetSize(string id, Vector2 textSize)
    {
        if (texts.ContainsKey(id))
        {
            texts[id].textSize = textSize;
        }
    }

    protected override string GetText(string id)
    {
        return GetText(id, 0, null);
    }

    protected override string GetText(string id, int width, GUIStyle style)
    {
        if (texts.ContainsKey(id))
        {
            return texts[id].GetText(width, style);
        }
        else
        {
            // "..." is the same placeholder that AddText stores for missing texts.
            return "...";
        }
    }

    protected override void LoadTexts()
    {
        // Uses the global language XML as the root node.
        LoadTexts(kData.language.dataXML);
    }

    protected override void LoadTexts(XMLNode _rootNode)
    {
        int i = 0;

        rootNode = _rootNode;

        // Clear all
        texts.Clear();
        // The dictionary and the list are reset together; AddTextData appends to both, which keeps
        // them in step.
        textsDataList = new TextRenderData[0];

        // Load the texts
        for(i = 0; i < textIds.Length; i++)
        {
            AddText(textIds[i]);
        }

        // LoadTexts from xml
        LoadTextsFromXML();
    }

    protected override string GetDictionaryId(string attrName, int[] indexList)
    {
        string dictionaryIdReturn = attrName;
        foreach (int i in indexList)
        {
            // Example: attrName "title" with indexList [0, 2] gives "title" + delimiter + "0" +
            // delimiter + "2".
            dictionaryIdReturn += dictionaryIdDelimiter + i;
        }

        return dictionaryIdReturn;
    }

    public override TextRenderData AddText(string id)
    {
        // An empty index list sends the lookup to the language service path.
        return AddText(id, new int[0], "", true);
    }

    public override TextRenderData AddText(string id, bool multiLanguage)
    {
        return AddText(id, new int[0], "", multiLanguage);
    }

	public override TextRenderData AddText(string attrName, int[] indexList)
	{
		return AddText(attrName, indexList, true);
	}

    public override TextRenderData AddText(string attrName, int[] indexList, bool multiLanguage)
    {
        return AddText(attrName, indexList, multiLanguage, null);
    }

    public override TextRenderData AddText(string attrName, int[] indexList, bool multiLanguage, TextRenderData returnData)
    {
        string id = GetDictionaryId(attrName, indexList);

        return AddText(id, indexList, attrName, multiLanguage, returnData);
    }

    public override TextRenderData AddText(string id, int[] indexList, string attrName, bool multiLanguage)
    {
        return AddText(id, indexList, attrName, multiLanguage, null);
    }

    public override TextRenderData AddText(string id, int[] indexList, string attrName, bool multiLanguage, TextRenderData returnData)
    {
        int i = 0;

        // A caller-supplied object is filled in place, so existing references see the new text.
        if (returnData == null)
        {
            returnData = new TextRenderData();
        }

        // With an index list the text comes from XML, but if rootNode is null nothing is added and
        // null is returned.
        if (indexList.Length > 0)
        {
            if (rootNode != null)
            {
                XMLNode tmpNode = rootNode;
                for (i = 0; i < indexList.Length; i++)
                {
                    // Each index selects a child one level deeper, so [1, 0] means child 1 and
                    // then that child's child 0; any index out of range gives the "..." fallback.
                    if (tmpNode.children.Length > indexList[i])
                    {
                        tmpNode = tmpNode.children[indexList[i]];
                    }
                    else
                    {
                        tmpNode = null;
                        break;
                    }
                }

                if (tmpNode != null)
                {
                    // A null attrName is tested as an empty name.
                    if (tmpNode.HasAttribute(attrName ?? ""))
                    {
                        returnData.Setup(tmpNode.attributes[attrName], multiLanguage);
                        AddTextData(id, returnData);
                        return returnData;
                    }
                }

                // Placeholders are marked as not multi-language.
                returnData.Setup("...", false);
                AddTextData(id, returnData);
                return returnData;
            }
        }
        // Get text from language service
        else if (!kUtils.StringEmpty(id))
        {
            // The id is split at '/', so "menu/items/start" gives rootVal "menu/items/" and
            // valName "start"; a single segment gives an empty rootVal.
            string[] param = id.Split("/"[0]);
            string rootVal = "";
            string valName = "";

            for (i = 0; i < param.Length; i++)
            {
                if (i < param.Length - 1)
                {
                    rootVal += param[i] + "/";
                }
                else
                {
                    valName = param[i];
                }
            }

            // The full id must exist in the service data before the nested lookup is tried.
            if (kJson.JsonContainsKey(kData.language.service, id))
            {
                try
                {
                    string tmpString = kJson.JsonToString(kJson.JsonGetData(kData.language.service, rootVal)[valName]);

                    // RTL
                    if (kService.data.IsRightToLeft())
                    {
                        tmpString = kConverter.TextToRTL(tmpString);
                    }

                    returnData.Setup(tmpString, multiLanguage);
                    AddTextData(id, returnData);
                    return returnData;
                }
                catch (System.Exception)
                {
                    // Any failure in the lookup or conversion stores the placeholder instead of
                    // throwing.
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

        // Return
        return null;
    }

    public override void AddTextData(string id, TextRenderData data)
    {
        // Dictionary.Add throws on a duplicate key, so each id can be added only once between
        // clears.
        texts.Add(id, data);
        textsDataList = textsDataList.Concat(new TextRenderData[1] { data }).ToArray();
    }

    public override void SetRootNode(object[] _params)
    {
        // Load
        XMLNode newRootNode = (XMLNode)_params[0];
        // A null node is ignored and the current texts are kept.
        if (newRootNode != null)
        {
            LoadTexts(newRootNode);
        }
    }

    public override string GetTextToSpeechType()
    {
        // Example: an object named "Window" gives "Window(WindowSoldarelModelSelect)".
        return gameObject.name + "(" + GetType().Name + ")";
    }

    public override void GetSpeech()
    {
        GetSpeech(null);
    }

    public override void GetSpeech(TextRenderData textData)
    {
       
    }

    public override void UpdateGUIHierarchyWindow()
    {
        // Call the superclass
        base.UpdateGUIHierarchyWindow();
    }
    
    /// <summary>
    /// These forwarders need SetGUIHierarchyWindowSoldarelModelSelect to have been called first;
    /// otherwise they dereference null.
    /// </summary>
    public virtual void SetLastGame(bool lastGame)
    {
        guiHierarchyWindowSoldarelModelSelect.SetLastGame(lastGame);
    }

    public virtual void SetRightSelection(int _rightSelection)
    {
        guiHierarchyWindowSoldarelModelSelect.SetRightSelection(_rightSelection);
    }

    public virtual void SetWindowContentIndex(int _windowContentIndex)
    {
        guiHierarchyWindowSoldarelModelSelect.SetWindowContentIndex(_windowContentIndex);
    }

    public virtual void SetGUIHierarchyWindowSoldarelModelSelect(GUIHierarchyWindowSoldarelModelSelect _guiHierarchyWindowSoldarelModelSelect)
    {
        guiHierarchyWindowSoldarelModelSelect = _guiHierarchyWindowSoldarelModelSelect;
    }
    
    public override System.Type GetGUIHierarchyWindowType()
    {
        return typeof(GUIHierarchyWindowSoldarelModelSelect);
    }
}
