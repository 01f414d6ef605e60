/*
 * Builds a nested window layout from XML and draws it with Unity's immediate-mode GUI.
 * WindowLayout.LoadTextsFromXML walks the data node and creates one WindowLayoutDataItemStruct per
 * child; content items hold rows, rows hold items, and each item reads its texts and style through
 * WindowBase.AddText using its index path. Each frame, Content renders the selected entry, and
 * Update resizes the window to the Rect that render returned. Update also refreshes images through
 * the ImageLoader and applies queued settings. Content, alignment and index changes made while the
 * window is visible are queued and applied around a fade-out and fade-in.
 */
using System;
using System.Linq;
using UnityEngine;

using UnityEngine.UI;
using System.Globalization;

/// <summary>
/// One row of a content item; its items are laid out side by side by the owning item's Render.
/// </summary>
[Serializable]
public class WindowLayoutDataRowStruct{
	[HideInInspector]
	public string id;
	public WindowLayoutDataItemStruct[] items;

	public WindowLayoutDataRowStruct(XMLNode contentNode, int[] indexList, WindowBase windowBase){
		Setup(contentNode, indexList, windowBase);
	}

	/// <summary>
	/// Builds one item per child node, passing each child the parent path extended by its position,
	/// e.g. path [2,0] and the third child gives [2,0,2].
	/// </summary>
	public virtual void Setup(XMLNode contentNode, int[] indexList, WindowBase windowBase){
		int i = 0;

		// The label is one-based on the last path entry, e.g. path [2,0,3] gives "row #4".
		id = "row #"+(indexList[indexList.Length - 1] + 1);
		// The array is emptied on every Setup, so each call creates fresh item objects.
		items = new WindowLayoutDataItemStruct[0];
			
		for(i = 0; i < contentNode.children.Length; i++){
			if(i < items.Length){
				items[i].Setup(contentNode.children[i], indexList.Concat(new int[]{i}).ToArray(), windowBase);
			}
			else{
				items = items.Concat(new WindowLayoutDataItemStruct[]{
					new WindowLayoutDataItemStruct(contentNode.children[i], indexList.Concat(new int[]{i}).ToArray(), windowBase)
				}).ToArray();
			}
		}
	}
}

/// <summary>
/// A single layout node: a content block with rows, a text label or an image, plus the alignment
/// and width parsed from its style text.
/// </summary>
[Serializable]
public class WindowLayoutDataItemStruct{
	[HideInInspector]
	public string id;
	public WindowLayoutDataType type = WindowLayoutDataType.Content;

	public ImageRenderData imageData;

	public string style;
	public TextAnchor guiStyleAlignment = TextAnchor.UpperLeft;

	public float fixedWidth = 0f;

	public TextRenderData titleData;
	public TextRenderData labelData;

	/// <summary>
	/// Kept across Setup calls, so a reload re-runs Setup on existing rows by position and only
	/// appends rows beyond the current count.
	/// </summary>
	public WindowLayoutDataRowStruct[] rows = new WindowLayoutDataRowStruct[]{ };

	protected string TAG_CONTENT = "content";
	protected string TAG_LABEL = "label";
	protected string TAG_IMAGE = "image";
	protected string TAG_ROW = "row";

	protected string ATTR_TITLE = "cim";
	protected string ATTR_LABEL = "label";
	protected string ATTR_IMAGE_PATH = "nolang_image";
	protected string ATTR_IMAGE_SCALE = "nolang_imagescale";
	protected string ATTR_MULTILANG = "nolang_multilang";
	protected string ATTR_STYLE = "nolang_style";

	protected string STYLE_NAME_ALIGN = "align";
	protected string STYLE_ALIGN_RIGHT = "right";
	protected string STYLE_ALIGN_LEFT = "left";
	protected string STYLE_ALIGN_CENTER = "center";
	protected string STYLE_ALIGN_UPPER = "upper";
	protected string STYLE_ALIGN_LOWER = "lower";
	protected string STYLE_ALIGN_MIDDLE = "middle";

	protected string STYLE_NAME_WIDTH = "width";
	protected string STYLE_NAME_WIDTH_PERCENT = "%";
	protected string STYLE_NAME_WIDTH_PX = "px";

	/// <summary>
	/// Filled by Render for content items: x and y come from the given rect, width is the widest
	/// valid item, height is the sum of each row's tallest item.
	/// </summary>
	public Rect cumulativeRect;

	/// <summary>
	/// Widths of the most recently rendered row, overwritten for each row in turn.
	/// </summary>
	public float[] itemWidths;

	public WindowLayoutDataItemStruct(XMLNode contentNode, int[] indexList, WindowBase windowBase){
		Setup(contentNode, indexList, windowBase);
	}

	/// <summary>
	/// Reads the style first, then fills fields by tag, compared case-insensitively; a tag other
	/// than content, label or image leaves only the style applied and type at its previous value.
	/// </summary>
	public virtual void Setup(XMLNode contentNode, int[] indexList, WindowBase windowBase){
		int i = 0;

		UseStyle(windowBase.AddText(ATTR_STYLE, indexList).text);

		#region content
		if(contentNode.tagName.ToLower() == TAG_CONTENT){
			type = WindowLayoutDataType.Content;
			titleData = windowBase.AddText(ATTR_TITLE, indexList, true, titleData);
			id = titleData.text;

			if(contentNode.children.Length > 0){
				for(i = 0; i < contentNode.children.Length; i++){
					// Only row children become rows; the child position i is still used in the
					// path, so a row's path index counts every sibling.
					if(contentNode.children[i].tagName.ToLower() == TAG_ROW){
						if(i < rows.Length){
							rows[i].Setup(contentNode.children[i], indexList.Concat(new int[]{i}).ToArray(), windowBase);
						}
						else{
							rows = rows.Concat(new WindowLayoutDataRowStruct[]{
								new WindowLayoutDataRowStruct(contentNode.children[i], indexList.Concat(new int[]{i}).ToArray(), windowBase)
							}).ToArray();
						}
					}
					else{
						Debug.LogWarning(contentNode.children[i].tagName.ToLower()+" - ur not row?!");
					}
				}
			}   
		}
		#endregion

		#region label
		else if(contentNode.tagName.ToLower() == TAG_LABEL){
			type = WindowLayoutDataType.Label;
			labelData = windowBase.AddText(ATTR_LABEL, indexList, true, labelData);
			// Line breaks are flattened so the id stays on one line, e.g. "Label - Hello World".
			id = type+" - "+labelData.text.Replace("\n", " ");
		}
		#endregion

		#region image
		else if(contentNode.tagName.ToLower() == TAG_IMAGE){
			type = WindowLayoutDataType.Image;

			string path = windowBase.AddText(ATTR_IMAGE_PATH, indexList).text;

			string scaleString = windowBase.AddText(ATTR_IMAGE_SCALE, indexList).text;
			float scale = 1f;
			// An empty or "..." scale means 1; any other text must parse as an invariant-culture
			// float or float.Parse throws.
			if(scaleString != "" && scaleString != "..."){
				scale = float.Parse(scaleString, NumberFormatInfo.InvariantInfo);
			}

			// Only the exact text "1" turns on multi-language images.
			bool multiLanguage = windowBase.AddText(ATTR_MULTILANG, indexList).text == "1";

			imageData = new ImageRenderData(path, scale, multiLanguage);

			id = type+" - "+path+(multiLanguage ? " MultiLang" : "");
		}
		#endregion
	}

	/// <summary>
	/// Parses a lowercased "name: value; name: value" list; entries without exactly one colon are
	/// ignored, e.g. "align: middle right; width: 120px" gives MiddleRight and a fixedWidth of 120.
	/// </summary>
	public virtual void UseStyle(string _style){
		style = _style.ToLower();

		string[] items = style.Split(";"[0]);
		for(int i = 0; i < items.Length; i++){
			string[] parts = items[i].Split(":"[0]);
			if(parts.Length == 2){
				string name = parts[0].Trim();
				string value = parts[1].Trim();

				if(name == STYLE_NAME_ALIGN){
					// Left is tested before right and center, so a value naming several
					// horizontals takes the first match; without "middle" or "lower" the upper
					// variant is kept.
					if(value.Contains(STYLE_ALIGN_LEFT)){
						guiStyleAlignment = TextAnchor.UpperLeft;
						if(value.Contains(STYLE_ALIGN_MIDDLE)){
							guiStyleAlignment = TextAnchor.MiddleLeft;
						}
						else if(value.Contains(STYLE_ALIGN_LOWER)){
							guiStyleAlignment = TextAnchor.LowerLeft;
						}
					}
					else if(value.Contains(STYLE_ALIGN_RIGHT)){
						guiStyleAlignment = TextAnchor.UpperRight;
						if(value.Contains(STYLE_ALIGN_MIDDLE)){
							guiStyleAlignment = TextAnchor.MiddleRight;
						}
						else if(value.Contains(STYLE_ALIGN_LOWER)){
							guiStyleAlignment = TextAnchor.LowerRight;
						}
					}
					else if(value.Contains(STYLE_ALIGN_CENTER)){
						guiStyleAlignment = TextAnchor.UpperCenter;
						if(value.Contains(STYLE_ALIGN_MIDDLE)){
							guiStyleAlignment = TextAnchor.MiddleCenter;
						}
						else if(value.Contains(STYLE_ALIGN_LOWER)){
							guiStyleAlignment = TextAnchor.LowerCenter;
						}
					}
				}
				else if(name == STYLE_NAME_WIDTH){
					// Percent widths are skipped entirely; "px" is stripped, so "120" and "120px"
					// both give 120, and "..." or empty leaves fixedWidth unchanged.
					if(!value.Contains(STYLE_NAME_WIDTH_PERCENT)){
						string valueString = value.Replace(STYLE_NAME_WIDTH_PX, "").Trim();
						if(valueString != "" &&  valueString != "..."){
							fixedWidth = float.Parse(valueString, NumberFormatInfo.InvariantInfo);
						}
					}
				}
			}
		}
	}

	public virtual Rect Render(Rect rect, bool isRTL, Event eventReference){
		return Render(rect, isRTL, eventReference, null);
	}

	/// <summary>
	/// Content items lay out their rows recursively and return the accumulated size; image and
	/// label items return their own render result; window is passed down so labels can reach it.
	/// </summary>
	public virtual Rect Render(Rect rect, bool isRTL, Event eventReference, WindowBase window){
		int i = 0;
		int u = 0;

		Rect usedRect = new Rect();
		float maxRowHeight = 0f;

		GUILayoutOption[] guiLayoutOptions = new GUILayoutOption[0];

		GUIStyle guiStyle = new GUIStyle("label");
		// The label style's vertical margins become padding and margins are cleared, so the
		// spacing stays inside the measured area.
		guiStyle.padding = new RectOffset(guiStyle.padding.left, guiStyle.padding.right, guiStyle.margin.top, guiStyle.margin.bottom);
		guiStyle.margin = new RectOffset(0, 0, 0, 0);
		guiStyle.alignment = guiStyleAlignment;

		#region content
		if(type == WindowLayoutDataType.Content){
			bool allValid = true;
			cumulativeRect = new Rect(rect.x, rect.y, rect.width, 0f);

			for(i = 0; i < rows.Length; i++){
				GUILayout.BeginHorizontal(guiLayoutOptions);
				maxRowHeight = 0f;
				Rect itemRect = new Rect(rect.x, rect.y, rect.width, rect.height);
				
				itemWidths = new float[rows[i].items.Length];
				int unknownWidthItemCount = 0;
				// Fixed widths and loaded image widths are reserved first; the rest is shared
				// evenly, e.g. width 300 with a 100 fixed item, a 50 wide image and two others
				// gives 75 each.
				float remainingWidth = rect.width;
				for(u = 0; u < rows[i].items.Length; u++){
					if(rows[i].items[u].fixedWidth > 0){
						itemWidths[u] = rows[i].items[u].fixedWidth;
						remainingWidth -= itemWidths[u];
					}
					else if(rows[i].items[u].imageData != null && rows[i].items[u].imageData.image){
						itemWidths[u] = rows[i].items[u].imageData.imageSize.x;
						remainingWidth -= itemWidths[u];
					}
					else{
						itemWidths[u] = -1;
						unknownWidthItemCount++;
					}
				}

				for(u = 0; u < itemWidths.Length; u++){
					if(itemWidths[u] == -1){
						itemWidths[u] = remainingWidth / unknownWidthItemCount;
					}
				}

				// Right-to-left rows draw their items last to first inside the horizontal group,
				// so the first item ends up on the right.
				if(isRTL){
					for(u = rows[i].items.Length - 1; u >= 0; u--){
						itemRect.width = itemWidths[u];
						usedRect = rows[i].items[u].Render(itemRect, isRTL, eventReference, window);
						
						maxRowHeight = Mathf.Max(maxRowHeight, usedRect.height);

						// Any item that has not reported a real size yet marks the whole block
						// invalid, though every item is still drawn.
						if(!IsSizeValid(new Vector2(usedRect.width, usedRect.height))){
							allValid = false;
						}else{
							cumulativeRect.width = Mathf.Max(cumulativeRect.width, usedRect.width);
						}
					}
				}

				else{
					for(u = 0; u < rows[i].items.Length; u++){
						itemRect.width = itemWidths[u];
						usedRect = rows[i].items[u].Render(itemRect, isRTL, eventReference, window);
						
						maxRowHeight = Mathf.Max(maxRowHeight, usedRect.height);

						if(!IsSizeValid(new Vector2(usedRect.width, usedRect.height))){
							allValid = false;
						}
						else{
							cumulativeRect.width = Mathf.Max(cumulativeRect.width, usedRect.width);
						}
					}
				}
				GUILayout.EndHorizontal();
				// Height is added per row, each row adding the tallest height of its own items.
				cumulativeRect.height += maxRowHeight;
			}

			// While any item is invalid, control falls through to the final empty Rect, which the
			// caller treats as not yet measured.
			if(allValid){
				return cumulativeRect;
			}
		}
        #endregion

		#region image
		else if(type == WindowLayoutDataType.Image){
			if(fixedWidth > 0){
				guiLayoutOptions = guiLayoutOptions.Concat(new GUILayoutOption[]{
					GUILayout.Width(fixedWidth * kGlobals.skinSize)
				}).ToArray();
			}
			return imageData.Render(guiStyle, guiLayoutOptions, isRTL);
		}
        #endregion

		#region label
		else if(type == WindowLayoutDataType.Label){
			int intFixedWidth = 0;
			if(fixedWidth > 0){
				// A style width is scaled by the skin size and floored, e.g. 120 at skinSize 1.5
				// gives 180; otherwise the full rect width is used.
				intFixedWidth = Mathf.FloorToInt(fixedWidth * kGlobals.skinSize);
			}
			else{
				intFixedWidth = Mathf.FloorToInt(rect.width);
			}

			guiLayoutOptions = guiLayoutOptions.Concat(new GUILayoutOption[]{
				GUILayout.Width(intFixedWidth)
			}).ToArray();

			return labelData.Render(intFixedWidth, guiStyle, guiLayoutOptions, isRTL, window);
		}
		#endregion

		return new Rect(0, 0, 0, 0);
	}

	/// <summary>
	/// A 0×0 or exactly 1×1 size counts as not measured; any other size, even (0,5), counts as
	/// valid.
	/// </summary>
	protected virtual bool IsSizeValid(Vector2 textSize){
		if(textSize == Vector2.zero || textSize == Vector2.one){
			return false;
		}
		else{
			return true;
		}
	}
}

/// <summary>
/// The window component: it holds the parsed items, selects one by contentIndex and pushes the data
/// to its hierarchy-window counterpart.
/// </summary>
[RequireComponent(typeof(ImageLoader))]
[Serializable]
public class WindowLayout : WindowBase {
	public static string version = "1.0.8";

	public WindowLayoutDataItemStruct[] data = new WindowLayoutDataItemStruct[]{ };
	public int contentIndex = 0;

	public bool getImagesOnLoad = true;

	protected ImageLoader imageLoader;

	protected Rect usedContentRect;

	protected PendingWindowsLayoutSettingsStruct[] pendingSettings = new PendingWindowsLayoutSettingsStruct[]{ };

	protected bool layoutDataHasBeenSet = false;
	protected GUIHierarchyWindowLayout guiHierarchyWindowLayout;

	/// <summary>
	/// Clears any serialized items so the list is rebuilt only from XML.
	/// </summary>
	public override void Awake(){
		base.Awake();
		imageLoader = GetComponent<ImageLoader>();

		data = new WindowLayoutDataItemStruct[]{ };
	}

	public override void Start(){
	}
	
	public override void Update (){
		base.Update();
		UpdateImages();

		// usedContentRect is whatever the latest Content call returned; its y is added so the
		// height covers the content's offset within the window.
		if(IsSizeValid(new Vector2(usedContentRect.width, usedContentRect.height))){
			ResizeToContentSize(Mathf.FloorToInt(Mathf.Max(
				minimumHeaderWidth - GetContentSizeOffset().x,
				usedContentRect.width
			)), Mathf.FloorToInt(usedContentRect.y + usedContentRect.height));
		}

		UpdatePendingSettings();

		// Pushes data once if the hierarchy counterpart appears after loading already ran without
		// it.
		if(guiHierarchyWindowLayout != null && !layoutDataHasBeenSet){
			guiHierarchyWindowLayout.SetLayoutData(data);
			layoutDataHasBeenSet = true;
		}
	}

	/// <summary>
	/// Each child of the selected data node becomes a top-level item with path [xmlChildIndex, i];
	/// existing items are re-set up in place, and extra ones are appended.
	/// </summary>
	protected override void LoadTextsFromXML(){
		int i = 0;

		if(rootNode != null && xmlChildIndex < rootNode.children.Length){
			dataNode = rootNode.children[xmlChildIndex];
			if(dataNode != null){
				for(i = 0; i < dataNode.children.Length; i++){
					if(i < data.Length){
						data[i].Setup(dataNode.children[i], new int[]{xmlChildIndex, i}, this);
					}
					else{
						WindowLayoutDataItemStruct content = new WindowLayoutDataItemStruct(dataNode.children[i], new int[]{xmlChildIndex, i}, this);
						data = data.Concat(new WindowLayoutDataItemStruct[]{
							content
						}).ToArray();
					}
				}
			}
			else{
				DebugLog("LoadTextsFromXML - no data Node @"+xmlChildIndex);
			}
		}
		else{
			DebugLog("LoadTextsFromXML - no XML");
		}

		if(getImagesOnLoad){
			UpdateImages();
		}

		if(guiHierarchyWindowLayout != null){
			guiHierarchyWindowLayout.SetLayoutData(data);
			layoutDataHasBeenSet = true;
		}else{
			Debug.Log("guiHierarchyWindowLayout == null, also dickbutt.");
		}
	}

	public virtual void UpdateImages(){
		int i = 0;

		for(i = 0; i < data.Length; i++){
			UpdateContentImage(data[i]);
		}
	}

	/// <summary>
	/// Walks an item and all nested row items, requesting an image for each with a non-empty path.
	/// </summary>
	public virtual void UpdateContentImage(WindowLayoutDataItemStruct contentNode){
		int i = 0;
		int u = 0;

		if(contentNode.imageData != null && contentNode.imageData.path != ""){
			contentNode.imageData.image = imageLoader.GetImage(contentNode.imageData.path, contentNode.imageData.multiLanguage);
		}

		for(i = 0; i < contentNode.rows.Length; i++){
			for(u = 0; u < contentNode.rows[i].items.Length; u++){
				UpdateContentImage(contentNode.rows[i].items[u]);
			}
		}
	}

	/// <summary>
	/// The title comes from the selected item, and the render result is stored for Update to size
	/// the window from.
	/// </summary>
	public override void Content(Rect rect, bool isRTL, Event eventReference){
		if(data.Length > contentIndex){
			title = data[contentIndex].titleData.GetText(0, null);
			rawTitle = data[contentIndex].titleData.GetRawText();

			usedContentRect = data[contentIndex].Render(rect, isRTL, eventReference, this);
		}
	}

	protected override void DebugLog(string debugLog){
		Debug.Log("WindowLayout: "+debugLog);
	}


	/// <summary>
	/// With queued settings: while fading out they wait; once alpha reaches zero they are applied
	/// and the window is shown again; while fading in they are applied at once.
	/// </summary>
	public virtual void UpdatePendingSettings(){
		if(pendingSettings.Length > 0){
			if(fadingState == GUIFadingState.FadingOut && currentAlpha > 0f){
				Hide(false, false);
			}
			else if(currentAlpha == 0f){
				ApplyPendingSettings();
				Show();
			}
			else if(fadingState == GUIFadingState.FadingIn){
				ApplyPendingSettings();
			}
		}
	}

	public virtual void ApplyPendingSettings(){
		int i = 0;

		for(i = 0; i < pendingSettings.Length; i++){
			ApplyPendingSetting(pendingSettings[i]);
		}

		// The queue is emptied after applying, so each setting takes effect once.
		pendingSettings = new PendingWindowsLayoutSettingsStruct[]{};
	}

	public virtual void ApplyPendingSetting(PendingWindowsLayoutSettingsStruct pendingSetting){
		if(pendingSetting.setContentIndex){
			contentIndex = pendingSetting.contentIndex;
		}
		if(pendingSetting.setHorizontalAlign){
			horizontalAlign = pendingSetting.horizontalAlign;
		}
		if(pendingSetting.setVerticalAlign){
			verticalAlign = pendingSetting.verticalAlign;
		}
	}

	/// <summary>
	/// Expects the index in _params[0] and an optional force flag in _params[1]; an unchanged index
	/// applies at once, while a change on an enabled window without force is queued until the fade
	/// logic swaps content.
	/// </summary>
	public virtual void SetContentIndex(object[] _params){
		int contentIndex = Convert.ToInt32(_params[0]);

		bool force = false;
		if(_params.Length > 1){
			force = Convert.ToBoolean(_params[1]);
		}

		if(!enabled || force || this.contentIndex == contentIndex){
			this.contentIndex = contentIndex;
		}else{
			pendingSettings = pendingSettings.Concat(new PendingWindowsLayoutSettingsStruct[]{
				new PendingWindowsLayoutSettingsStruct(contentIndex)
			}).ToArray();
		}

		// The hierarchy counterpart is told the requested index even when the change is only
		// queued.
		if(guiHierarchyWindowLayout){
			guiHierarchyWindowLayout.SetContentIndex(contentIndex);
		}
	}

	public override void SetClosable(object[] _params){
		closable = Convert.ToBoolean(_params[0]);
	}

	public virtual void SetHorizontalAlign(object[] _params){
		string align = Convert.ToString(_params[0]);

		bool force = false;
		if(_params.Length > 1){
			force = Convert.ToBoolean(_params[1]);
		}

		// There is no equality check here, so on an enabled window every unforced call queues a
		// setting.
		if(!enabled || force){
			horizontalAlign = ParseHorizontalAlign(align);
		}
		else{
			pendingSettings = pendingSettings.Concat(new PendingWindowsLayoutSettingsStruct[]{
				new PendingWindowsLayoutSettingsStruct(ParseHorizontalAlign(align))
			}).ToArray();
		}
	}

	public virtual void SetVerticalAlign(object[] _params){
		string align = Convert.ToString(_params[0]);

		bool force = false;
		if(_params.Length > 1){
			force = Convert.ToBoolean(_params[1]);
		}

		if(!enabled || force){
			verticalAlign = ParseVerticalAlign(align);
		}
		else{
			pendingSettings = pendingSettings.Concat(new PendingWindowsLayoutSettingsStruct[]{
				new PendingWindowsLayoutSettingsStruct(ParseVerticalAlign(align))
			}).ToArray();
		}
	}

	/// <summary>
	/// Matching is exact and case-sensitive; any other text, e.g. "left", gives Left.
	/// </summary>
	public virtual HorizontalAlign ParseHorizontalAlign(string align){
		HorizontalAlign ret = HorizontalAlign.Left;

		if(align == "Left"){
			ret = HorizontalAlign.Left;
		}
		else if(align == "Right"){
			ret = HorizontalAlign.Right;
		}
		else if(align == "Center"){
			ret = HorizontalAlign.Center;
		}
		else if(align == "None"){
			ret = HorizontalAlign.None;
		}

		return ret;
	}

	/// <summary>
	/// Matching is exact and case-sensitive; unrecognised text gives Top.
	/// </summary>
	public virtual VerticalAlign ParseVerticalAlign(string align){
		VerticalAlign ret = VerticalAlign.Top;
		
		if(align == "Top"){
			ret = VerticalAlign.Top;
		}
		else if(align == "Bottom"){
			ret = VerticalAlign.Bottom;
		}
		else if(align == "Center"){
			ret = VerticalAlign.Center;
		}
		else if(align == "None"){
			ret = VerticalAlign.None;
		}

		return ret;
	}

	public override void Show(){
		ApplyPendingSettings();
		base.Show();
	}

	#region textToSpeach
	public override void GetSpeech() {
		GetSpeech(null);
	}

	/// <summary>
	/// textData is not used; the whole current content is always spoken.
	/// </summary>
	public override void GetSpeech(TextRenderData textData) {
		string all = GetAllText();

		k.textToSpeech.GetSpeechByType(all, GetTextToSpeechType());
	}

	/// <summary>
	/// Joins titles and labels of the first-level row items of the selected content, with ". "
	/// after each label and line breaks turned into spaces, e.g. title "A" and label "B" give "AB.
	/// ".
	/// </summary>
	public virtual string GetAllText(){
		int i = 0;
		int u = 0;
		string all = "";

		if(contentIndex > -1 && contentIndex < data.Length){
			for(i = 0; i < data[contentIndex].rows.Length; i++){
				if(data[contentIndex].rows[i] != null){
					for(u = 0; u < data[contentIndex].rows[i].items.Length; u++){
						if(data[contentIndex].rows[i].items[u] != null){
							if(data[contentIndex].rows[i].items[u].titleData != null && data[contentIndex].rows[i].items[u].titleData.text != ""){
								all += data[contentIndex].rows[i].items[u].titleData.text;
							}
							if(data[contentIndex].rows[i].items[u].labelData != null && data[contentIndex].rows[i].items[u].labelData.text != ""){
								all += data[contentIndex].rows[i].items[u].labelData.text;
								all += ". ";
							}
						}
					}
				}
			}
		}

		all = all.Replace("\n", " ");

		return all;
	}
	#endregion textToSpeech

	public override void SetGUIHierarchyWindow(GUIHierarchyWindow _guiHierarchyWindow){
		base.SetGUIHierarchyWindow(_guiHierarchyWindow);

		// Stays null when the hierarchy object has no GUIHierarchyWindowLayout, in which case
		// layout data is never pushed.
		guiHierarchyWindowLayout = _guiHierarchyWindow.gameObject.GetComponent<GUIHierarchyWindowLayout>();
	}

	public override Type GetGUIHierarchyWindowType(){
		return typeof(GUIHierarchyWindowLayout);
	}
}
