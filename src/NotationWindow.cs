/*
 * Loads pages of icon-and-text rows from one child node of the language XML and draws the page
 * selected by contentIndex inside a window. GetXMLData rebuilds the pages on data load and on
 * language change. It treats the node as a list of pages when its first child has children, and
 * otherwise as a single page. AddNotationWindowData builds each page and forwards it to the linked
 * hierarchy window. Update watches contentIndex and pushes changes through SetContentIndex.
 * Content lays out the selected page row by row, stores measured text sizes for the next draw, and
 * resizes the window to fit.
 */
using UnityEngine;
using System.Linq;
using System;

/// <summary>
/// One drawable line of a page. It holds the displayed text, which may be RTL-converted, the
/// unconverted rawText used for speech, an optional icon, and the text size Content measured on its
/// last draw.
/// </summary>
[System.Serializable]
public class NotationWindowDataRow {

	public string text;
	public string rawText;
	public Texture2D icon = null;
	public Vector2 textSize = Vector2.zero;
	public GUITextData label = new GUITextData();

	/// <summary>
	/// The label is filled from the displayed text; rawText is left for the caller to assign.
	/// </summary>
	public NotationWindowDataRow(string _text, Texture2D _icon) {
		text = _text;
		icon = _icon;
		if (label == null) {
			label = new GUITextData();
		}
		label.SetNewText(_text);
	}

	/// <summary>
	/// Copies this row's values from _data field by field. It keeps this row's own label object and
	/// calls SetText on it rather than replacing it.
	/// </summary>
	public void Set(NotationWindowDataRow _data) {
		text = _data.text;
		rawText = _data.rawText;
		label.SetText(_data.label);
		icon = _data.icon;
		textSize = _data.textSize;
	}

}

/// <summary>
/// One page: a title and its rows, kept in XML order.
/// </summary>
[System.Serializable]
public class NotationWindowData {
	public GUITextData titleLabel = new GUITextData();
	public string title;
	public NotationWindowDataRow[] rows = new NotationWindowDataRow[0];

	/// <summary>
	/// Updates in place only the rows both pages have. With 3 rows here and 5 in _data, only the
	/// first 3 are copied. The row count and the title string stay as they are.
	/// </summary>
	public void Set(NotationWindowData _data) {
		titleLabel.SetText(_data.titleLabel);
		for (var i = 0; i < rows.Length && i < _data.rows.Length; i++) {
			rows[i].Set(_data.rows[i]);
		}
	}

}

[System.Serializable]
public class NotationWindow : kWindow {

	/// <summary>
	/// Index into the children of the language XML root, selecting the node this window reads.
	/// </summary>
	public int xmlChildIndex = 0;
	/// <summary>
	/// Page drawn by Content. It can be edited directly, for example in the inspector, because
	/// Update notices the change.
	/// </summary>
	public int contentIndex = 0;
	/// <summary>
	/// Last contentIndex that Update saw; a difference from it triggers SetContentIndex.
	/// </summary>
	private int lastContentIndex;
	/// <summary>
	/// Scratch colour that carries currentAlpha while an icon is drawn.
	/// </summary>
	private Color tempColor;

	private NotationWindowData[] contentData = new NotationWindowData[0];
	/// <summary>
	/// Icon assets, looked up by asset name against each row's id.
	/// </summary>
	public Texture2D[] icons = new Texture2D[0];
	/// <summary>
	/// Base pixel values; Content multiplies both by kGlobals.skinSize.
	/// </summary>
	public int iconGap = 4;
	public int iconSize = 32;
	protected GUIHierarchyWindowNotation guiHierarchyWindowNotation;

	/// <summary>
	/// Attribute names read from the XML: row id, row text and title.
	/// </summary>
	private string ATTRIBUTE_ID = "nolang_id";
	private string ATTRIBUTE_TEXT = "text";
	private string ATTRIBUTE_TITLE = "cim";
	
	public override void Awake() {
		base.Awake();
		// Starting in sync means Update does not re-send the serialized index on the first frame.
		lastContentIndex = contentIndex;
	}
	
	public override void Update() {
		base.Update();
		if (contentIndex != lastContentIndex) {
			SetContentIndex(contentIndex);
			lastContentIndex = contentIndex;
		}
	}

	public virtual void OnDataLoaded() {
		GetXMLData();
	}
	
	/// <summary>
	/// Clears contentData first, so repeated calls on data load or language change replace the
	/// pages instead of appending to them.
	/// </summary>
	public virtual void GetXMLData() {
		var contentCount = 0;
		
		contentData = new NotationWindowData[0];
		
		// An empty node yields no pages and leaves contentData empty.
		var notationNode = kData.language.dataXML.children[xmlChildIndex];
		if (notationNode != null && notationNode.children.Length > 0) {
			if (notationNode.HasAttribute(ATTRIBUTE_TITLE)) {
				title = notationNode.attributes[ATTRIBUTE_TITLE];
				// rawTitle keeps the unconverted title. title is converted for right-to-left
				// display only when OnGUI drawing is in use.
				rawTitle = title;
				if (k.service.UsingOnGUI() && k.data.IsRightToLeft()) {
					title = kConverter.TextToRTL(title);
				}
			}
			// The shape is decided by the first child alone. If it has children, every child is a
			// page whose children are rows. Otherwise the node itself is one page.
			if (notationNode.children[0].children.Length > 0) {
				for (contentCount = 0; contentCount < notationNode.children.Length; contentCount++) {
					AddNotationWindowData(notationNode.children[contentCount], contentCount);
				}
			} else {
				AddNotationWindowData(notationNode, 0);
			}
		}
	}

	/// <summary>
	/// Builds one page from node, appends it to contentData and forwards it with nodeIndex to the
	/// hierarchy window when one is linked.
	/// </summary>
	public virtual void AddNotationWindowData(XMLNode node, int nodeIndex) {
		var rowCount = 0;
		var iconCount = 0;
		var thisData = new NotationWindowData();
		if (node.HasAttribute(ATTRIBUTE_TITLE)) {
			// The attribute is tested and read on the node itself. When the node
			// lacks it, the page inherits whatever title was last set.
			title = node.attributes[ATTRIBUTE_TITLE];
			if (k.service.UsingOnGUI() && k.data.IsRightToLeft()) {
				title = kConverter.TextToRTL(title);
			}
		}
		thisData.titleLabel.SetNewText(title);
		thisData.title = title;
		for (rowCount = 0; rowCount < node.children.Length; rowCount++) {
			// A row needs both text and id. Children missing either are skipped and leave no gap
			// in the rows.
			if (node.children[rowCount].HasAttribute(ATTRIBUTE_TEXT) && node.children[rowCount].HasAttribute(ATTRIBUTE_ID)) {
				string thisText = node.children[rowCount].attributes[ATTRIBUTE_TEXT];
				// Read a second time so the speech text stays unconverted when thisText is turned
				// right-to-left.
				string thisRawText = node.children[rowCount].attributes[ATTRIBUTE_TEXT];
				if (k.service.UsingOnGUI() && k.data.IsRightToLeft()) {
					thisText = kConverter.TextToRTL(thisText);
				}
				string thisID = node.children[rowCount].attributes[ATTRIBUTE_ID];
				Texture2D icon = null;
				// An icon is matched by its asset name equal to the row id. With no match the row
				// keeps a null icon, and Content then gives that row an icon width of 0.
				for (iconCount = 0; iconCount < icons.Length; iconCount++) {
					if (thisID == icons[iconCount].name) {
						icon = icons[iconCount];
						break;
					}
				}
				var newRow = new NotationWindowDataRow(thisText, icon);
				newRow.rawText = thisRawText;
				// Each Concat allocates a new array, and rows keep their XML order.
				thisData.rows = thisData.rows.Concat(new[] { newRow }).ToArray();
			}
		}
		
		contentData = contentData.Concat(new[]{thisData}).ToArray();
		// Unity's object truth test applies here, so an unset or destroyed window falls through to
		// the log. SetGUIHierarchyWindowNotation later replays every stored page.
		if (guiHierarchyWindowNotation) {
			guiHierarchyWindowNotation.AddNotationWindowData(thisData, nodeIndex);
		} else {
			Debug.Log("!guiHierarchyWindowNotation");
		}
	}
	
	/// <summary>
	/// Draws the current page into rect and resizes the window. maxIconW is the widest text size
	/// stored on the previous draw, because sizes are only measured inside the drawing loop. On the
	/// very first draw it is 0.
	/// </summary>
	public override void Content(Rect rect, bool isRTL, Event eventReference) {
		int rowCount = 0;
		int contentCount = 0;
		int yy = 0;
		float iconW = 0f;
		Rect r = new Rect();
		Rect r2 = new Rect();
		var thisIconGap = iconGap*kGlobals.skinSize;
		var thisIconSize = iconSize*kGlobals.skinSize;
		Vector2 vs = GUI.skin.GetStyle("Window Title Label").CalcSize(new GUIContent(title));
		// minW reserves room beside the title for the close button: 55 when centred, 30 otherwise,
		// and 10 when not closable. maxW starts as the title width plus minW.
		int minW = 10;
		if (closable) {
			minW = titleAlign == WindowTitleAlign.Center ? 55 : 30;
		}
		int maxW = Mathf.FloorToInt(vs.x + minW);
		
		GUI.BeginGroup(rect);
		float maxIconW = 0f;
		if (contentIndex >= 0 && contentIndex < contentData.Length) {
			for (rowCount = 0; rowCount < contentData[contentIndex].rows.Length; rowCount++) {
				if (contentData[contentIndex].rows[rowCount].textSize.x > maxIconW) {
					maxIconW = contentData[contentIndex].rows[rowCount].textSize.x;
				}
			}
		}
		if (contentIndex >= 0 && contentIndex < contentData.Length) {
			// The window title follows the page shown.
			title = contentData[contentIndex].title;
			int xx = 0;
			yy = 0;
			yy = Mathf.FloorToInt(yy + thisIconGap * 0.5f);
			for (rowCount = 0; rowCount < contentData[contentIndex].rows.Length; rowCount++) {
				// The icon is scaled to iconSize height, keeping its aspect ratio, then by
				// skinSize. A 128x64 icon at iconSize 32 and skinSize 1 gets width 128*(32/64) =
				// 64.
				iconW = contentData[contentIndex].rows[rowCount].icon == null ? 0f : (float)contentData[contentIndex].rows[rowCount].icon.width*((float)(iconSize + 0)/(float)contentData[contentIndex].rows[rowCount].icon.height)*kGlobals.skinSize;
				GUIStyle labelStyle = new GUIStyle("label");
				labelStyle.wordWrap = false;
				contentData[contentIndex].rows[rowCount].textSize = labelStyle.CalcSize(new GUIContent(contentData[contentIndex].rows[rowCount].text));
				// Half the width left after icon, gap and widest text; it centres the text block
				// horizontally.
				float remainingSpace = (rect.width - (iconW + thisIconGap) - maxIconW) * 0.5f;
				// The y part centres the text vertically within the row height.
				Vector2 tempRemainingSpaceOffset = new Vector2(xx + iconW + thisIconGap + remainingSpace, (thisIconSize - contentData[contentIndex].rows[rowCount].textSize.y) * 0.5f);
				maxW = Mathf.FloorToInt(Mathf.Max(maxW, contentData[contentIndex].rows[rowCount].textSize.x));
				// Right-to-left places the icon at the right edge and starts the text rect at the
				// left.
				if (k.data.IsRightToLeft()) {
					r = new Rect(rect.width - iconW - thisIconGap, yy, iconW, thisIconSize);
					r2 = new Rect(xx, yy + tempRemainingSpaceOffset.y, rect.width - tempRemainingSpaceOffset.x, thisIconSize);
				} else {
					r = new Rect(xx + thisIconGap, yy, iconW, thisIconSize);
					r2 = new Rect(tempRemainingSpaceOffset.x, yy + tempRemainingSpaceOffset.y, rect.width - tempRemainingSpaceOffset.x, thisIconSize);
				}
				// The local saves the caller's colour. The field applies currentAlpha to the icon
				// only, and the colour is restored before the label is drawn.
				Color tempColor = GUI.color;
				this.tempColor = GUI.color;
				this.tempColor.a = currentAlpha;
				GUI.color = this.tempColor;
				GUI.DrawTexture(r, contentData[contentIndex].rows[rowCount].icon);
				GUI.color = tempColor;
				GUI.Label(r2, contentData[contentIndex].rows[rowCount].text);
				// A click on a row's text asks text-to-speech for the raw, unconverted text.
				if (Event.current.type == UnityEngine.EventType.MouseDown && r2.Contains(Event.current.mousePosition)) {
					k.textToSpeech.GetSpeechByType(contentData[contentIndex].rows[rowCount].rawText, "NotationWindow");
				}
				// Half a gap goes above the first row and below the last, and a full gap between
				// rows. Two rows with gap 4, size 32 and skinSize 1 give 2+32+4+32+2 = 72.
				yy = Mathf.FloorToInt(yy + thisIconSize);
				if (rowCount < contentData[contentIndex].rows.Length - 1) {
					yy = Mathf.FloorToInt(yy + thisIconGap);
				} else {
					yy = Mathf.FloorToInt(yy + thisIconGap * 0.5f);
				}
			}
			// The width is the last row's iconW, plus one gap, plus the widest text or title
			// width. The height is the accumulated yy.
			ResizeToContentSize(Mathf.FloorToInt(iconW + thisIconGap + maxW), yy);
		}
		GUI.EndGroup();
	}

	/// <summary>
	/// Links the hierarchy window and replays every already loaded page with its index.
	/// </summary>
	public virtual void SetGUIHierarchyWindowNotation(GUIHierarchyWindowNotation _guiHierarchyWindowNotation) {
		Debug.Log(gameObject.name + " - SetGUIHierarchyWindowNotation" ?? "");
		guiHierarchyWindowNotation = _guiHierarchyWindowNotation;
		for (var i = 0; i < contentData.Length; i++) {
			guiHierarchyWindowNotation.AddNotationWindowData(contentData[i], i);
		}
	}

	/// <summary>
	/// Message-style entry. The first parameter is converted with Convert.ToInt32, and an empty
	/// array does nothing.
	/// </summary>
	public virtual void SetContentIndex(object[] _params) {
		if (_params.Length > 0) {
			var thisContentIndex = Convert.ToInt32(_params[0]);
			SetContentIndex(thisContentIndex);
		}
	}

	/// <summary>
	/// Called from outside, this leaves lastContentIndex stale. Update then calls here once more
	/// with the same index before syncing.
	/// </summary>
	public virtual void SetContentIndex(int _contentIndex) {
		contentIndex = _contentIndex;
		if (guiHierarchyWindowNotation != null) {
			guiHierarchyWindowNotation.SetContentIndex(contentIndex);
		}
	}
	
	public override void OnDisable() {
		base.OnDisable();
	}
	
	/// <summary>
	/// Reloads the pages so the texts and the RTL conversion follow the new language.
	/// </summary>
	public override void OnLanguageChanged(object[] _params) {
		GetXMLData();
	}

	public override Type GetGUIHierarchyWindowType() {
		return typeof(GUIHierarchyWindowNotation);
	}
	
}
