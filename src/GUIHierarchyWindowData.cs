/*
 * Shows pages of two-column text rows in a window whose size is managed together with a WindowData
 * component on the custom window. AddContentData stores each page's title and rows in contentData,
 * growing the array to the page index. A content object for a page is created only when the page
 * has rows: either at Initialize, or through the addContent flag once the window is live. Each
 * Update measures the widest left and right labels of the current page and passes them to
 * WindowData.CalcColumnsWidth. Activating a page whose content does not exist yet is deferred
 * through setContentActive until AddContent creates it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;

[System.Serializable]
public class GUIHierarchyWindowData : GUIHierarchyWindow
{
	/// <summary>
	/// Per-page content objects, indexed like contentData. Slots stay null for pages that have no
	/// rows.
	/// </summary>
	public GUIHierarchyWindowDataContent[] contents = new GUIHierarchyWindowDataContent[0];
	protected GUIHierarchyWindowContentStruct[] contentData = new GUIHierarchyWindowContentStruct[0];
	public int contentIndex = 0;
	public GUIHierarchyWindowDataContent currentContent = null;
	protected WindowData windowData = null;
	protected bool addContent = false;
	/// <summary>
	/// Frames left before a label refresh. At 0 the refresh runs, and -1 means idle. The initial 0
	/// makes the first Update refresh once.
	/// </summary>
	protected int updateLabels = 0;
	protected float lastContentWidth = 0f;
	protected float newWidth = -1f;
	protected float columnWidth1 = -1f;
	protected float columnWidth2 = -1f;
	protected float size1 = 100;
	protected float size2 = 100;
	/// <summary>
	/// Page index waiting to be activated once its content object exists, or -1 when none is
	/// pending.
	/// </summary>
	protected int setContentActive = -1;

	public override void Awake()
	{
		base.Awake();
	}

	public virtual WindowData GetWindowData()
	{
		return windowData;
	}

	public virtual void SetContentIndex(int _contentIndex)
	{
		contentIndex = _contentIndex;
	}

	float minimumHeaderWidth = 0;
	float lastMinimumHeaderWidth = 0;
	public virtual void AddContentData(int _contentIndex, string _title, string _rawtitle, WindowDataStruct[] _data)
	{
		int a = 0;
		// contentIndex is set before AddData, because AddData writes into
		// contentData[contentIndex].
		contentIndex = _contentIndex;
		// Appends empty entries until the index is valid. For example, with length 1 and
		// _contentIndex 3, entries 1, 2 and 3 are added.
		for(a = contentData.Length; a <= _contentIndex; a ++)
		{
			contentData = contentData.Concat(new GUIHierarchyWindowContentStruct[]{new GUIHierarchyWindowContentStruct()}).ToArray();
		}
		contentData[_contentIndex].Set(_contentIndex, _title, _rawtitle);
		AddData(_data);
		
		if(_contentIndex < contents.Length)
		{
			if(contents[_contentIndex] == null)
			{
				AddContent(_contentIndex);
			}
			if(contents[_contentIndex] != null)
			{
				contents[_contentIndex].SetTitleText(_title, _rawtitle);
			}
		}
		// Once the window is live, creating the content is handed to StartContentChange through
		// the addContent flag.
		if(initialized)
		{
			addContent = true;
			StartContentChange();
		}
		windowContentIndex = _contentIndex;
	}

	public virtual void AddData(WindowDataStruct[] _data)
	{
		int a = 0;
		GUIHierarchyWindowDataStruct contentdata = null;

		// The page's rows are replaced, not merged. Every incoming row becomes a new entry
		// appended in order.
		contentData[contentIndex].data = new GUIHierarchyWindowDataStruct[0];

		for(a = 0; a < _data.Length; a ++)
		{
			if(a >= 0 && a < contentData[contentIndex].data.Length)
			{
				contentdata = contentData[contentIndex].data[a];
			}
			else
			{
				contentdata = new GUIHierarchyWindowDataStruct();
				contentData[contentIndex].data = contentData[contentIndex].data.Concat(new GUIHierarchyWindowDataStruct[]{contentdata}).ToArray();
			}
			contentdata.data1 = _data[a].data1;
			contentdata.data2 = _data[a].data2;
			contentdata.rawData1 = _data[a].rawData1;
			contentdata.rawData2 = _data[a].rawData2;
			contentdata.color1 = _data[a].color1;
			contentdata.color2 = _data[a].color2;
			contentdata.rtl1 = _data[a].rtl1;
			contentdata.rtl2 = _data[a].rtl2;
			contentdata.visible = true;
			// Read after the append, so dataIndex is 1-based: the first row gets 1.
			contentdata.dataIndex = contentData[contentIndex].data.Length;
			contentdata.guiHierarchyWindowData = this;
		}
	}

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		int a = 0;
		base.Update();
		
		if(updateLabels >= 0)
		{
			// After Initialize sets 6, the checks see 6 down to 0, so the refresh runs on the
			// seventh Update and the counter then stays at -1.
			if(updateLabels == 0)
			{
				UpdateLabels();
			}
			updateLabels --;
		}
		minimumHeaderWidth = GetMinimumHeaderWidth();
		if(minimumHeaderWidth != lastMinimumHeaderWidth)
		{
			lastMinimumHeaderWidth = minimumHeaderWidth;
		}

		if(windowData != null && contentIndex < contents.Length)
		{
			// Column sizes are the largest preferred label widths among the current page's rows. A
			// page without a content object reports 0 for both.
			size1 = 0;
			size2 = 0;

			if(contentIndex > -1 && contentIndex < contents.Length)
			{
				for(a = 0; contents[contentIndex] != null && a < contents[contentIndex].rows.Length; a ++)
				{
					size1 = Mathf.Max(size1, contents[contentIndex].rows[a].itemLeftLabel.labelLayoutElement.preferredWidth);
					size2 = Mathf.Max(size2, contents[contentIndex].rows[a].itemRightLabel.labelLayoutElement.preferredWidth);
				}
			}
			else
			{
				for(a = contents.Length; a < contentData.Length; a ++)
				{
					AddContent(a);
				}
			}
			windowData.CalcColumnsWidth(new Vector2(size1, 0), new Vector2(size2, 0));
		}
	}


	public override bool InitializationRequirementsMet()
	{
		// Initialization waits until at least one page of data has been added.
		return !initialized && contentData.Length != 0;
	}

	public override bool ReadyToInitialize()
	{
		return InitializationAllowed() && InitializationRequirementsMet();
	}

	public override void Initialize()
	{
		int a = 0;
		base.Initialize();
		widthReference = GUIHierarchyWindowSizeReference.Content;
		// AddContent grows contents to each index in turn, so contents ends up as long as
		// contentData before the current page is read.
		for(a = 0; a < contentData.Length; a ++)
		{
			AddContent(a);
		}
		// A page with no rows gets no content object, so there may be nothing to activate.
		if(contents[contentIndex] != null)
		{
			contents[contentIndex].SetContentActive();
		}
		// Labels are refreshed again six frames later, through the countdown in Update.
		updateLabels = 6;
	}

	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();
		if(customWindow)
		{
	 		// Links this window and the WindowData component on the custom window to each other.
	 		windowData = customWindow.gameObject.GetComponent<WindowData>();
			windowData.SetGUIHierarchyWindowData(this);
		}
	}

	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy();

		layoutElementSettings = GetBaseLayoutElement();
		layoutElementSettings.preferredWidth = 400f;
		layoutElementSettings.preferredHeight = 200f;
		SetLayoutElement(layoutElementSettings);

		body.layoutElementSettings = body.GetBaseLayoutElement();
		// A huge preferred height makes the body take all the vertical space the layout can give.
		body.layoutElementSettings.preferredHeight = 999999f;
		body.SetLayoutElement(body.layoutElementSettings);

		layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		SetVerticalLayoutGroup(layoutGroupSettings);
	}

	public virtual void AddContent(int contentIndex)
	{
		GUIHierarchyWindowDataContent[] tempContents = new GUIHierarchyWindowDataContent[1];
		// Pads contents with null slots up to the requested index.
		while(contentIndex >= contents.Length)
		{
			contents = contents.Concat(tempContents).ToArray();
		}

		if(contentIndex >= 0 && contentIndex < contents.Length)
		{
			// A content object is created only for an empty slot whose page has at least one row.
			if(contents[contentIndex] == null && contentData[contentIndex] != null && contentData[contentIndex].data.Length > 0)
			{
				contents[contentIndex] = CreateContent("content_" + contentIndex, contentWrapper != null ? contentWrapper.rectTransform : rectTransform, contentData[contentIndex], contentIndex);
				contents[contentIndex].SetTitleText(contentData[contentIndex].title, contentData[contentIndex].rawTitle);
			}
		}
		// Applies a deferred activation from EndContentChange as soon as that page's content
		// exists, then clears it.
		if(setContentActive >= 0 && setContentActive < contents.Length)
		{
			if(contents[setContentActive] != null)
			{
				contents[setContentActive].SetContentActive();
				setContentActive = -1;
			}
		}
	}

	public virtual GUIHierarchyWindowDataContent CreateContent(string name, Transform parent, GUIHierarchyWindowContentStruct contentData, int contentIndex)
	{
		// Builds a new UI element carrying the content component, links it to the manager and this
		// window, hands it its page data and registers it under the page index.
		GUIHierarchyWindowDataContent content = manager.CreateUIElement(name, parent, null).gameObject.AddComponent<GUIHierarchyWindowDataContent>();
		content.SetManager(manager);
		content.SetGUIHierarchyWindowData(this);
		content.contentData = contentData;
		RegisterContent(content, contentIndex);
		return content;
	}

	public override void UpdateSprite()
	{
		base.UpdateSprite();
	}

	public override float GetMinimumContentWidth()
	{
		if(contentIndex >= 0 && contentIndex < contents.Length)
		{
			// A measured width of exactly 100 is not recorded, so the previously stored width is
			// used instead.
			if(contents[contentIndex] != null && contents[contentIndex].rectTransform.rect.width != 100)
			{
				lastContentWidth = contents[contentIndex].rectTransform.rect.width;
			}
		}
		return lastContentWidth + GetContentOuterWidth();
	}

	public virtual float GetColumn1Width()
	{
		return columnWidth1;
	}

	public virtual float GetColumn2Width()
	{
		return columnWidth2;
	}

	public virtual void SetContentWidth(float _newWidth, float _columnWidth1, float _columnWidth2)
	{
		// The width is held in skin-size units, rounded down. The stored value only changes to a
		// positive width, and labels refresh before it changes.
		float newNewWidth = Mathf.Floor(_newWidth / kGlobals.skinSize);
		if(newWidth != newNewWidth && newNewWidth > 0)
		{
			UpdateLabels();
			newWidth = newNewWidth;
		}

		// Until a positive width arrives, newWidth keeps its initial -1 and width is set to -1.
		// For example, _newWidth 410 with a skinSize of 2 stores 205.
		width = (int)newWidth;
		if(columnWidth1 != _columnWidth1)
		{
			columnWidth1 = _columnWidth1;
		}

		if(columnWidth2 != _columnWidth2)
		{
			columnWidth2 = _columnWidth2;
		}
	}

	public override void SetManager(GUIHierarchyManager _manager)
	{
		manager = _manager;
		SetManager();
	}

	public override void SetManager()
	{
		base.SetManager();
	}

	public override void SetupAutoLayout()
	{
		base.SetupAutoLayout();
	}

	public override void UpdateAutoLayout()
	{
		base.UpdateAutoLayout();
	}

	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout(changeType);
	}

	public override void UpdateLayoutOrientation()
	{
		base.UpdateLayoutOrientation();
	}

	public override void StartContentChange()
	{
		// The pending page is created before the base change begins, so the later change steps can
		// find it.
		if(addContent)
		{
			AddContent(contentIndex);
			addContent = false;
		}
		base.StartContentChange();
	}

	public virtual void UpdateLabels()
	{
		int a = 0;
		for(a = 0; a < contents.Length; a ++)
		{
			if(contents[a] != null)
			{
				contents[a].UpdateLabels();
			}
		}
	}

	public override void DoContentChange()
	{
		base.DoContentChange();
		UpdateLabels();
		// Titles the window from the current page, or only logs a warning when that page has no
		// content object.
		if(contentIndex < contents.Length && contents[contentIndex] != null)
		{
			SetTitle(contents[contentIndex].contentData.title);
		}
		else
		{
			Debug.LogWarning("contents[" + contentIndex + "] == null");
		}

		if(contentIndex >= 0 && contentIndex < contents.Length && contents[contentIndex] != null)
		{
			contents[contentIndex].SetArrangeColumns(2);
		}
	}

	public override void EndContentChange()
	{
		base.EndContentChange();
		// If the page's content does not exist yet, its activation is left to AddContent through
		// setContentActive.
		if(contentIndex < contents.Length && contents[contentIndex] != null)
		{
			contents[contentIndex].SetContentActive();
		}
		else
		{
			setContentActive = contentIndex;
		}
	}
}

[System.Serializable]
public class GUIHierarchyWindowContentStruct
{
		public string title;
		public string rawTitle;
		public int contentIndex = 0;
		public GUIHierarchyWindowDataStruct[] data = new GUIHierarchyWindowDataStruct[0];

		public GUIHierarchyWindowContentStruct(){}
		public GUIHierarchyWindowContentStruct(int _contentIndex, string _title, string _rawtitle)
		{
			contentIndex = _contentIndex;
			title = _title;
			rawTitle = _rawtitle;
		}

		public virtual void Set(int _contentIndex, string _title, string _rawtitle)
		{
			contentIndex = _contentIndex;
			title = _title;
			rawTitle = _rawtitle;
		}
}
