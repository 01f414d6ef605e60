/*
 * Holds the data types behind the colour window. An event pairs button ids and states with a
 * template to start when they match. An item is parsed from an XML node as a labelled button or an
 * image. Items draw themselves with the GUI and forward clicks to their group, reading window
 * alpha, interactivity and image through group, content and window.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class WindowLogicColorEventData{
	[HideInInspector]
	public string name;

	[FormerlySerializedAs("event")]
	public TemplateEvent templateEvent;

	public string[] buttonIds = new string[]{};
	public bool[] buttonStates = new bool[]{};
}

[Serializable]
public class WindowLogicColorItemData{
	private string ATTR_ITEM_ID;

	private string ATTR_ITEM_LABEL;

	private float MATH_PHI;

	public WindowLogicColorItemType type;

	public string id = "";
	public string label = "";
	public bool state;

	public Texture texture;

	private Color tempColor;

	private GUIStyle textStyle;

	[NonSerialized]
	private WindowLogicColorGroupData group = null;

	/// <summary>
	/// Setup calls this first so the attribute names and ratio are set before they are read.
	/// </summary>
	public virtual void SetConstants(){
		ATTR_ITEM_ID = "nolang_id";
		
		ATTR_ITEM_LABEL = "button";
		
		// The golden ratio, about 1.618.
		MATH_PHI = (1f + Mathf.Sqrt(5f)) / 2f;
	}

	/// <summary>
	/// Without a group this logs a warning and reports false.
	/// </summary>
	public virtual bool IsPreserved(){
		if(group != null){
			return group.IsPreserved();
		}else{
			Debug.LogWarning("!group");
		}
		return false;
	}

	public virtual bool IsDeselectable(){
		if(group != null){
			return group.IsDeselectable();
		}else{
			Debug.LogWarning("!group");
		}
		return false;
	}

	public WindowLogicColorItemData(XMLNode itemNode, WindowLogicColorGroupData _group){
		id = "";
		label = "";
		Setup(itemNode, _group);
	}

	public virtual void Setup(XMLNode itemNode, WindowLogicColorGroupData _group){
		SetConstants();

		group = _group;

		if(itemNode.HasAttribute(ATTR_ITEM_ID)){
			id = itemNode.attributes[ATTR_ITEM_ID];
		}

		// A node with a button attribute becomes a button; any other node is an image.
		if(itemNode.HasAttribute(ATTR_ITEM_LABEL)){
			type = WindowLogicColorItemType.Button;

			if(k.data.IsRightToLeft()){
				label = kConverter.TextToRTL(itemNode.attributes[ATTR_ITEM_LABEL], this.GetType().Name+itemNode.attributes[ATTR_ITEM_LABEL]);
			}
			else{
				label = itemNode.attributes[ATTR_ITEM_LABEL];
			}
		}
		else{
			type = WindowLogicColorItemType.Image;
		}
	}

	public virtual void Content(Rect rect, bool isRTL, Event eventReference){
		float alpha = 1f;
		if(group != null && group.GetContent() != null && group.GetContent().GetWindow()){
			alpha = group.GetContent().GetWindow().GetCurrentAlpha();
		}

		tempColor = GUI.color;
		if(type == WindowLogicColorItemType.Button){
			textStyle = new GUIStyle("label");
			textStyle.alignment = TextAnchor.MiddleCenter;
			textStyle.name = "kisnyaul";
		
			textStyle.padding = new RectOffset(
				Mathf.FloorToInt(4 * kGlobals.skinSize),
				Mathf.FloorToInt(4 * kGlobals.skinSize),
				Mathf.FloorToInt(4 * kGlobals.skinSize),
				Mathf.FloorToInt(4 * kGlobals.skinSize)
			);
			textStyle.margin = new RectOffset(0, 0, 0, 0);
			textStyle.border = new RectOffset(0, 0, 0, 0);
		
			// Selected buttons draw at full window alpha and unselected ones at half, e.g. window
			// alpha 0.8 gives 0.8 and 0.4.
			if(state){
				tempColor.a = 1f * alpha;
			}
			else{
				tempColor.a = 0.5f * alpha;
			}

			GUI.color = tempColor;
			Vector2 textSize = textStyle.CalcSize(new GUIContent(label));

			if(group != null && group.GetContent() != null && group.GetContent().GetWindow()){
				group.GetContent().GetWindow().UpdateContentMaximumWidth(textSize.x);
			}

			// Clicks are ignored while the window is not interactive; GUI alpha is restored
			// afterwards so later controls are unaffected.
			if(GUILayout.Button(label, textStyle)){
				if(group.GetContent().GetWindow().IsInteractive()){
					group.ButtonClick(this);
				}
			}
			tempColor.a = 1f * alpha;
			GUI.color = tempColor;
		}
		else{
			tempColor.a = alpha;
			GUI.color = tempColor;
			if(group != null && group.GetContent() != null && group.GetContent().GetWindow() && group.GetContent().GetWindow().image){
				GUIStyle boxStyle = null;

				boxStyle = new GUIStyle("box");
				boxStyle.normal.background = group.GetContent().GetWindow().image;

				// Traced for width 324: the box is about 200 wide and 124 high, and the 76
				// difference is split into 38 of padding above and below.
				boxStyle.fixedWidth = rect.width / MATH_PHI;
				boxStyle.fixedHeight = boxStyle.fixedWidth / MATH_PHI;
				float difference = (boxStyle.fixedHeight * MATH_PHI) - boxStyle.fixedHeight;
				boxStyle.padding.top = Mathf.FloorToInt(difference * 0.5f);
				boxStyle.padding.bottom = Mathf.FloorToInt(difference * 0.5f);

				GUILayout.FlexibleSpace();
				GUILayout.Box("", boxStyle);
				GUILayout.FlexibleSpace();
			}
		}
	}
}
