/*
 * Shows one page of an info window. LoadTextsFromXML turns the chosen XML node's children into
 * pages of items. Each frame, Update loads item images and, if the last draw measured a valid
 * height, resizes the window to fit it. DrawContent lays out the page at contentIndex in display
 * order: a header strip with separators, then either text or an image. It sums the drawn heights
 * into cumulativeRect, which Update and Content read. Items can be collapsed, reordered or added
 * at run time, and GetAllText gathers a page's texts for speech.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class WindowInfo : WindowBase
{	
	public static string version = "1.0.4";
	
	public bool balanceItemSizes;
	/// <summary>
	/// Page to show. It is not range-checked when set, so readers compare it against data.Length
	/// first.
	/// </summary>
	public int contentIndex;
	/// <summary>
	/// Extra height, scaled by skin size, added to each header, text and image row.
	/// </summary>
	public int textPadding = 10;
	
	public WindowInfoContentData[] data = new WindowInfoContentData[0];

	/// <summary>
	/// Page index seen on the last Update, used to notice values written straight to contentIndex.
	/// </summary>
	protected int lastContentIndex;
	
	/// <summary>
	/// Built lazily on the first draw and cleared by ResetStyle, so the next draw rebuilds them
	/// from the current skin.
	/// </summary>
	protected GUIStyle titleStyle;
	protected GUIStyle textStyle;
	protected GUIStyle separatorStyle;
	protected ImageLoader imageLoader;

	/// <summary>
	/// Summed height of the rows from the last DrawContent call, with x, y and width from its rect.
	/// It is set to all zeros when any row reports an invalid size.
	/// </summary>
	protected Rect cumulativeRect;
	
	protected GUIHierarchyWindowInfo guiHierarchyWindowInfo;

	private XMLNode addedNode;
	private WindowInfoItemData addedNewItemData;
	
	public override void Awake()
	{
		base.Awake();
		
		// Searches this object and then each ancestor for the nearest ImageLoader, stopping at the
		// first one found. imageLoader stays null if there is none.
		Transform transformPicker = transform;
		while(transformPicker != null && imageLoader == null)
		{
			imageLoader = transformPicker.gameObject.GetComponent<ImageLoader>();
			transformPicker = transformPicker.parent;
		}

		// A number converter added here gets two extra attribute names and an immediate Update;
		// one already on the object is left as it is.
		XMLNumberConverter numberConverter = gameObject.GetComponent<XMLNumberConverter>();
		if(numberConverter == null)
		{
			numberConverter = gameObject.AddComponent<XMLNumberConverter>();
			//Add missing articulated attributes
			numberConverter.articulatedAttributeNames = numberConverter.articulatedAttributeNames.Concat(new string[]{"nolang_varosi"}).ToArray();
			numberConverter.articulatedAttributeNames = numberConverter.articulatedAttributeNames.Concat(new string[]{"nolang_agglo"}).ToArray();
			numberConverter.Update();
		}
	}

	/// <summary>
	/// Overrides the base Start with an empty body, so none of the base start-up runs for this
	/// window.
	/// </summary>
	public override void Start()
	{

	}

	public override void Update()
	{
		base.Update();
		
		UpdateImages();		
		// Resizes only after a draw whose summed size passes IsSizeValid. Width is the larger of
		// minimumHeaderWidth and width, each minus the content offset: with 200, 300 and an offset
		// of 20 it is 280.
		if(IsSizeValid(new Vector2(cumulativeRect.width, cumulativeRect.height)))
		{
			ResizeToContentSize(Mathf.FloorToInt(Mathf.Max(minimumHeaderWidth - GetContentSizeOffset().x, width - GetContentSizeOffset().x)), Mathf.FloorToInt(cumulativeRect.y + cumulativeRect.height));
		}
		//Refresh behaviour when new content is selected
		if(contentIndex != lastContentIndex)
		{
			// Routes values written straight to the public field through SetContentIndex so the
			// hierarchy window follows.
			SetContentIndex(contentIndex);
			lastContentIndex = contentIndex;
		}
	}
	
	/// <summary>
	/// Draws one page and records its height in cumulativeRect. Rows follow contentData.itemOrder,
	/// so display position i shows items[itemOrder[i]].
	/// </summary>
	protected virtual void DrawContent(Rect rect, bool isRTL, Event eventReference, WindowInfoContentData contentData)
	{
		int i = 0;
		Rect resultRect = new Rect();
		if(titleStyle == null)
		{
			titleStyle = new GUIStyle("label");
			titleStyle.normal.background = kService.skinManager.GetCurrentGUISkin().GetStyle("Text Game Button Selected").normal.background;
			titleStyle.alignment = TextAnchor.MiddleCenter;
			titleStyle.margin = new RectOffset(0,0,0,0);
			titleStyle.padding = new RectOffset(titleStyle.padding.left, titleStyle.padding.right, 0, 0);
			titleStyle.border = new RectOffset(0,0,0,0);
		}
		if(textStyle == null)
		{
			textStyle = new GUIStyle("label");
			textStyle.alignment = TextAnchor.MiddleCenter;
			textStyle.margin = new RectOffset(0,0,0,0);
			textStyle.padding = new RectOffset(textStyle.padding.left, textStyle.padding.right, 0, 0);
			textStyle.border = new RectOffset(0,0,0,0);
		}
		if(separatorStyle == null)
		{
			separatorStyle = GUI.skin.GetStyle("Text Game Button Separator");
		}
		
		// The window title follows the page title whenever the page has one.
		if(contentData.title != null)
		{
			title = contentData.title.GetText(0, null);
			rawTitle = contentData.title.GetRawText();
		}

		bool drawingSuccess = true;
		cumulativeRect = new Rect(rect.x, rect.y, rect.width, 0);
		
		for(i = 0; i < contentData.items.Length; i++)
		{
			int actualIndex = contentData.itemOrder[i];
			
			GUILayoutOption[] headerOptions = new GUILayoutOption[0];
			GUILayoutOption[] textOptions = new GUILayoutOption[0];
			GUILayoutOption[] imageOptions = new GUILayoutOption[0];
			// A row's fixed height is its measured size plus scaled padding: a 40-pixel text with
			// padding 10 and skin size 1.5 gets 55.
			if(contentData.items[actualIndex].headerData != null)
			{
				headerOptions = headerOptions.Concat(new GUILayoutOption[]{GUILayout.Height(contentData.items[actualIndex].headerData.textSize.y + textPadding*kGlobals.skinSize)}).ToArray();
			}
			if(contentData.items[actualIndex].textData != null)
			{
				textOptions = textOptions.Concat(new GUILayoutOption[]{GUILayout.Height(contentData.items[actualIndex].textData.textSize.y + textPadding*kGlobals.skinSize)}).ToArray();
			}
			if(contentData.items[actualIndex].imageData != null)
			{
				imageOptions = imageOptions.Concat(new GUILayoutOption[]{GUILayout.Height(contentData.items[actualIndex].imageData.imageSize.y + textPadding*kGlobals.skinSize)}).ToArray();
			}
			// A header is drawn only with non-empty text, with separators on its top and bottom
			// edges.
			if(contentData.items[actualIndex].headerData != null && contentData.items[actualIndex].headerData.text != "" && contentData.items[actualIndex].headerData.text != null)
			{
				GUILayout.BeginHorizontal();
				resultRect = contentData.items[actualIndex].headerData.Render(Mathf.FloorToInt(rect.width), titleStyle, headerOptions, isRTL, this);
				GUILayout.EndHorizontal();
				GUI.Box(new Rect(0, resultRect.y, rect.width, separatorStyle.fixedHeight), "", separatorStyle);
				GUI.Box(new Rect(0, resultRect.y + resultRect.height, rect.width, separatorStyle.fixedHeight), "", separatorStyle);
				// A collapsible header shows a Full or Compact marker, vertically centred at the
				// right edge, or at the left for right-to-left text. The whole header acts as a
				// transparent button that flips closed.
				if(contentData.items[actualIndex].closable)
				{
					string stateString = "Text Game Window Button " + (contentData.items[actualIndex].closed ? "Full" : "Compact");
					GUIStyle tempStyle = GUI.skin.GetStyle(stateString);
					GUI.Label(new Rect((isRTL ? tempStyle.margin.left : rect.width - tempStyle.fixedWidth - tempStyle.margin.right), resultRect.y + resultRect.height*0.5f - tempStyle.fixedHeight*0.5f, tempStyle.fixedWidth, tempStyle.fixedHeight), "", tempStyle);
					if(GUI.Button(resultRect, "", textStyle))
					{
						contentData.items[actualIndex].closed = !contentData.items[actualIndex].closed;
					}
				}
				// One invalid size marks the whole draw failed, which zeroes cumulativeRect at the
				// end so Update skips resizing.
				if(!IsSizeValid(new Vector2(resultRect.width, resultRect.height)))
				{
					drawingSuccess = false;
				}
				else
				{
					cumulativeRect.height += resultRect.height;
				}
			}
			else 
			if (i > 0)
			{
				// Without a header, a separator goes under the previous row, whose rect is still
				// in resultRect; the first row gets none.
				GUI.Box(new Rect(0, resultRect.y + resultRect.height, rect.width, separatorStyle.fixedHeight), "", separatorStyle);
			}
			
			GUILayout.BeginHorizontal();
			// The body is hidden only for a closable item that is closed. Text wins over an image,
			// so an item with both shows just its text.
			bool isVisible = !contentData.items[actualIndex].closable || !contentData.items[actualIndex].closed;
			if(contentData.items[actualIndex].textData != null && contentData.items[actualIndex].textData.text != "" && contentData.items[actualIndex].textData.text != null && isVisible)
			{
				resultRect = contentData.items[actualIndex].textData.Render(Mathf.FloorToInt(rect.width), textStyle, textOptions, isRTL, this);
				if(!IsSizeValid(new Vector2(resultRect.width, resultRect.height)))
				{
					drawingSuccess = false;
				}
				else
				{
					cumulativeRect.height += resultRect.height;
				}
			}
			else
			if (contentData.items[actualIndex].imageData != null && contentData.items[actualIndex].imageData.image != null && isVisible)
			{
				resultRect = contentData.items[actualIndex].imageData.Render(textStyle, imageOptions, isRTL, new Vector2(0, textPadding), Mathf.FloorToInt(rect.width));
				if(!IsSizeValid(new Vector2(resultRect.width, resultRect.height)))
				{
					drawingSuccess = false;
				}
				else
				{
					cumulativeRect.height += resultRect.height;
				}
			}
			GUILayout.EndHorizontal();
		}
		
		if(!drawingSuccess)
		{
			cumulativeRect = new Rect(0,0,0,0);
		}
	}

	protected override void LoadTextsFromXML()
	{
		int i = 0;
		
		// Builds one WindowInfoContentData per child of the node at xmlChildIndex, with index path
		// {xmlChildIndex, i}, into a fresh array that is passed to the hierarchy window. Missing
		// XML or a missing node only logs.
		if(rootNode != null && xmlChildIndex < rootNode.children.Length)
		{
			dataNode = rootNode.children[xmlChildIndex];
			if(dataNode != null)
			{
				data = new WindowInfoContentData[0];
				for(i = 0; i < dataNode.children.Length; i++)
				{					
					if(i < data.Length)
					{
						data[i].Setup(dataNode.children[i], new int[]{xmlChildIndex, i}, this);
					}
					else
					{
						WindowInfoContentData tempData = new WindowInfoContentData(dataNode.children[i], new int[]{xmlChildIndex, i}, this);
						data = data.Concat(new WindowInfoContentData[]{tempData}).ToArray();
					}
				}
				if(guiHierarchyWindowInfo)
				{
					guiHierarchyWindowInfo.SetData(data);
				}
			}
			else
			{
				DebugLog("LoadTextsFromXML - no data Node @" + xmlChildIndex);
			}
		}
		else
		{
			DebugLog("LoadTextsFromXML - no XML");
		}
	}

	public override void Content(Rect rect, bool isRTL, Event eventReference)
	{
		Content(rect, isRTL, eventReference, false);
	}

	/// <summary>
	/// Draws only when contentIndex is below data.Length; otherwise it returns the height left from
	/// the previous draw.
	/// </summary>
	public virtual Rect Content(Rect rect, bool isRTL, Event eventReference, bool doOverride)
	{
		if(data.Length > contentIndex)
		{
			DrawContent(rect, isRTL, eventReference, data[contentIndex]);
		}
		return cumulativeRect;
	}

	protected override void DebugLog(string debugLog)
	{
		Debug.Log("WindowInfo: " + debugLog);
	}

	public override void OnDisable()
	{
		base.OnDisable();
	}
	/// <summary>
	/// Only clears cached styles, without calling the base handler; the next draw rebuilds them
	/// from the new skin.
	/// </summary>
	public override void OnSkinChanged(object[] _params)
	{
		ResetStyle();
	}
	public override void OnLanguageChanged(object[] _params)
	{
		base.OnLanguageChanged(_params);

		ResetStyle();
	}
	public virtual void ResetStyle()
	{
		titleStyle = null;
		textStyle = null;
		separatorStyle = null;
	}
	/// <summary>
	/// Runs every frame from Update, re-fetching each image of the current page. Nothing happens
	/// when Awake found no loader.
	/// </summary>
	public virtual void UpdateImages()
	{
		int i = 0;
		if(imageLoader && contentIndex < data.Length)
		{
			for(i = 0; i < data[contentIndex].items.Length; i++)
			{
				UpdateContentImage(data[contentIndex].items[i]);
			}
		}
	}
	
	public virtual void UpdateContentImage(WindowInfoItemData contentNode)
	{
		// Items with an empty image path keep whatever image they already had.
		if(contentNode.imageData != null && contentNode.imageData.path != "")
		{
			contentNode.imageData.image = imageLoader.GetImage(contentNode.imageData.path, contentNode.imageData.multiLanguage);
		}
	}	
	
	/// <summary>
	/// The first parameter goes through Convert.ToInt32, so numeric strings work too.
	/// </summary>
	public virtual void SetContentIndex(object[] _params)
	{
		int index = Convert.ToInt32(_params[0]);
		SetContentIndex(index);
	}
	/// <summary>
	/// Stores the index without a range check and forwards it to the hierarchy window, if one was
	/// found.
	/// </summary>
	public virtual void SetContentIndex(int index)
	{
		contentIndex = index;
		if(guiHierarchyWindowInfo)
		{
			guiHierarchyWindowInfo.SetContentIndex(contentIndex);
		}
	}

	public override void SetClosable(object[] _params)
	{
		closable = Convert.ToBoolean(_params[0]);
	}
	/// <summary>
	/// Only the exact, case-sensitive strings Left, Right, Center and None change the alignment;
	/// anything else leaves it unchanged.
	/// </summary>
	public virtual void SetHorizontalAlign(object[] _params)
	{
		string align = Convert.ToString(_params[0]);
		if(align == "Left")
		{
			horizontalAlign = HorizontalAlign.Left;
		}
		else if(align == "Right")
		{
			horizontalAlign = HorizontalAlign.Right;
		}
		else if(align == "Center")
		{
			horizontalAlign = HorizontalAlign.Center;
		}
		else if(align == "None")
		{
			horizontalAlign = HorizontalAlign.None;
		}
	}
	/// <summary>
	/// _itemIndex is a storage index into items, not a display position. Only the upper bounds are
	/// checked.
	/// </summary>
	public virtual void SetItemClosable(int _contentIndex, int _itemIndex, bool _closable, bool _closed)
	{
		if(_contentIndex < data.Length && _itemIndex < data[_contentIndex].items.Length)
		{
			data[_contentIndex].items[_itemIndex].closable = _closable;
			data[_contentIndex].items[_itemIndex].closed = _closed;
		}
	}
	/// <summary>
	/// Applied only when the lengths match. The array itself is kept, not copied, so later changes
	/// by the caller take effect.
	/// </summary>
	public virtual void SetItemOrder(int _contentIndex, int[] _itemOrder)
	{
		if(_contentIndex < data.Length && _itemOrder.Length == data[_contentIndex].itemOrder.Length)
		{
			data[_contentIndex].itemOrder = _itemOrder;
		}
	}
	/// <summary>
	/// Adds an item built from node to the current page and appends node under the page's XML node;
	/// itemIndex is the requested display position.
	/// </summary>
	public virtual void AddItem(XMLNode node, int itemIndex)
	{
		addedNode = node;
		rootNode.children[xmlChildIndex].children[contentIndex].children = rootNode.children[xmlChildIndex].children[contentIndex].children.Concat(new XMLNode[]{node}).ToArray();
		
		int i = 0;
		int childIndex = -1;
		bool foundIndex = false;
		// addedItemOrders and addedItemIndexes pair each position used by an earlier AddItem with
		// the storage index of its item. A repeated position replaces that item in place instead
		// of appending.
		for(i = 0; i < data[contentIndex].addedItemOrders.Length; i++)
		{
			if(itemIndex == data[contentIndex].addedItemOrders[i])
			{
				childIndex = data[contentIndex].addedItemIndexes[i];
				foundIndex = true;
			}
		}
		// A new item always goes at the end of items, so its storage index is the old length.
		int actualDataIndex = data[contentIndex].items.Length;
		addedNewItemData = new WindowInfoItemData(node, new int[]{xmlChildIndex, contentIndex, actualDataIndex}, this);
		if(!foundIndex)
		{
			data[contentIndex].addedItemOrders = data[contentIndex].addedItemOrders.Concat(new int[]{itemIndex}).ToArray();
			data[contentIndex].addedItemIndexes = data[contentIndex].addedItemIndexes.Concat(new int[]{actualDataIndex}).ToArray();
			data[contentIndex].items = data[contentIndex].items.Concat(new WindowInfoItemData[]{addedNewItemData}).ToArray();
		}
		else
		{
			if(childIndex > -1)
			{
				data[contentIndex].items[childIndex] = addedNewItemData;
			}
		}
		
		// Entries at or above itemIndex rise by one, and the new last slot gets itemIndex: [0,1,2]
		// with itemIndex 1 becomes [0,2,3,1]. The result is kept only when the item was appended.
		int[] newArray = new int[data[contentIndex].items.Length];
		for(i = 0; i < data[contentIndex].items.Length; i++)
		{		
			if(i < data[contentIndex].itemOrder.Length)
			{
				if(itemIndex <= data[contentIndex].itemOrder[i])
				{
					newArray[i] = data[contentIndex].itemOrder[i] + 1;
				}
				else
				{
					newArray[i] = data[contentIndex].itemOrder[i];
				}
			}
			else
			{
				newArray[i] = itemIndex;
			}
		}
		if(!foundIndex)
		{
			data[contentIndex].itemOrder = newArray;
		}
	}

	/// <summary>
	/// Returns the largest element but never less than zero: [2,7,4] gives 7, while an empty array
	/// or [-3,-1] gives 0.
	/// </summary>
	public int GetMaxValue(int[] _array)
	{
		int i = 0;
		int resultValue = 0;
		for(i = 0; i < _array.Length; i++)
		{
			if(_array[i] > resultValue)
			{
				resultValue = _array[i];
			}
		}
		return resultValue;
	}
	public override void GetSpeech()
	{
		GetSpeech(null);
	}
	/// <summary>
	/// Passes the gathered text to text-to-speech with this window's speech type; a null textData
	/// reads the whole page.
	/// </summary>
	public override void GetSpeech(TextRenderData textData)
	{
		string textForSpeech = GetAllText(textData);
		k.textToSpeech.GetSpeechByType(textForSpeech, GetTextToSpeechType());
	}
	
	public virtual string GetAllText()
	{	
		return GetAllText(null);
	}
	/// <summary>
	/// Joins header and body texts of the current page in display order, each followed by ". ", and
	/// turns newlines into spaces; header Intro and text Hi give "Intro. Hi. ".
	/// </summary>
	public virtual string GetAllText(TextRenderData textData)
	{
		int itemIndex = 0;
		int displayIndex = 0;
		bool foundHeader = false;
		bool foundText = false;
		string resultText = "";
		if(contentIndex > -1 && contentIndex < data.Length)
		{
			for(displayIndex = 0; displayIndex < data[contentIndex].items.Length; displayIndex++)
			{
				itemIndex = data[contentIndex].itemOrder[displayIndex];
				if(data[contentIndex].items[itemIndex] != null)
				{
					// With a target, the flags are never reset, so reading starts at the matching
					// item and runs through every later one. A matched header sets both flags
					// unless its item is closable and open. A matched body sets only the text
					// flag, so from there on only bodies are read.
					if(textData != null)
					{
						if(data[contentIndex].items[itemIndex].headerData == textData)
						{
							if(data[contentIndex].items[itemIndex].closable)
							{
								if(data[contentIndex].items[itemIndex].closed)
								{
									foundHeader = true;
									foundText = true;
								}
							}
							else
							{
								foundHeader = true;
								foundText = true;
							}
						}
						if(data[contentIndex].items[itemIndex].textData == textData)
						{
							foundText = true;
						}
					}
					else
					{
						foundHeader = true;
						foundText = true;
					}
					
					if(foundHeader)
					{
						if(data[contentIndex].items[itemIndex].headerData != null && data[contentIndex].items[itemIndex].headerData.text != "")
						{
							resultText += data[contentIndex].items[itemIndex].headerData.text;
							resultText += ". ";
						}
					}
					if(foundText)
					{
						if(data[contentIndex].items[itemIndex].textData != null && data[contentIndex].items[itemIndex].textData.text != "")
						{					
							resultText += data[contentIndex].items[itemIndex].textData.text;
							resultText += ". ";
						}
					}
				}
			}
		}
		resultText = resultText.Replace("\n", " ");
		
		return resultText;		
	}
	/// <summary>
	/// Takes the GUIHierarchyWindowInfo from the given window's object; it stays null if there is
	/// none, which the checks in LoadTextsFromXML and SetContentIndex allow.
	/// </summary>
	public override void SetGUIHierarchyWindow(GUIHierarchyWindow _guiHierarchyWindow)
	{
		base.SetGUIHierarchyWindow(_guiHierarchyWindow);
		guiHierarchyWindowInfo = _guiHierarchyWindow.gameObject.GetComponent<GUIHierarchyWindowInfo>();
	}
	public override GUIHierarchyWindow GetGUIHierarchyWindow()
	{
		return guiHierarchyWindowInfo;
	}
	public override Type GetGUIHierarchyWindowType()
	{
		return typeof(GUIHierarchyWindowInfo);
	}	
}
