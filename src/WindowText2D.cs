/*
 * Draws a 2D window that shows a background image with text labels placed at relative positions
 * over it, each label on a tinted plate that turns to the selection colour when selected. Styles
 * are built lazily on the first draw and dropped on language or skin changes, so the next Content
 * call rebuilds them. Clicking a label's text raises a Text2D click event, SelectLabel marks
 * labels by their text's game object, and the window title is read from the language data and
 * pushed to the linked hierarchy window.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;

[Serializable]
public class WindowText2DLabelData
{
	public Vector2 position;

	public kText2D text;

	public bool selected;

	[HideInInspector]
	public Rect rect;

	[HideInInspector]
	public Rect backgroundRect;

	/// <summary>
	/// position is a fraction of the area, so maxWidth 400, maxHeight 300 and position (0.5, 0.25)
	/// centre an 80×20 text at (200, 75), giving rect (160, 65, 80, 20); with fontSize 16 and
	/// backgroundSize 1.25 the padding is 20 and the plate is (150, 55, 100, 40).
	/// </summary>
	public virtual void UpdateRect(GUIStyle labelStyle, int maxWidth, int maxHeight, float backgroundSize)
	{
		Vector2 textSize = labelStyle.CalcSize(new GUIContent(text.GetText()));
		Vector2 center = new Vector2((float)maxWidth * position.x, (float)maxHeight * position.y);
		rect = new Rect(center.x - textSize.x * 0.5f, center.y - textSize.y * 0.5f, textSize.x, textSize.y);
		float padding = (float)labelStyle.fontSize * backgroundSize;
		backgroundRect = new Rect(rect.center.x - (textSize.x + padding) * 0.5f, rect.center.y - (textSize.y + padding) * 0.5f, textSize.x + padding, textSize.y + padding);
		// Clamps the plate inside the area, then moves the text to the plate's centre, so a label
		// near an edge shifts inward instead of being cut off.
		backgroundRect.x = Mathf.Clamp(backgroundRect.x, 0f, maxWidth - backgroundRect.width);
		backgroundRect.y = Mathf.Clamp(backgroundRect.y, 0f, maxHeight - backgroundRect.height);
		rect.center = backgroundRect.center;
	}
}

[Serializable]
public class WindowText2D : kWindow
{
	public WindowText2DLabelData[] labels = new WindowText2DLabelData[0];

	public int xmlChildIndex;

	public Texture2D background;

	public float imageSize = 1f;

	public float labelSize = 1.25f;

	public float backgroundSize = 1.25f;

	public float backgroundOpacity = 0.75f;

	public Color selectionColor = Color.red;

	private GUIStyle backgroundStyle;

	private GUIStyle labelStyle;

	private GUIStyle labelBackgroundStyle;

	private Color tempColor;

	protected GUIHierarchyWindowText2D guiHierarchyWindowText2D;

	public override void Awake()
	{
		base.Awake();
	}

	public virtual void Start()
	{
		LoadTexts();
	}

	public override void Update()
	{
		base.Update();
		// Hands the background texture to the hierarchy window once, while its texture is still
		// unset.
		if (guiHierarchyWindowText2D != null && guiHierarchyWindowText2D.texture == null)
		{
			guiHierarchyWindowText2D.texture = background;
			guiHierarchyWindowText2D.SetImage();
		}
	}

	public override void Content(Rect rect, bool isRTL, Event eventReference)
	{
		if (backgroundStyle == null && (bool)background)
		{
			backgroundStyle = new GUIStyle();
			backgroundStyle.normal.background = background;
			backgroundStyle.fixedWidth = (float)background.width * kGlobals.skinSize * imageSize;
			backgroundStyle.fixedHeight = (float)background.height * kGlobals.skinSize * imageSize;
		}
		if (labelStyle == null)
		{
			labelStyle = new GUIStyle("label");
			labelStyle.fontSize = Mathf.FloorToInt((float)labelStyle.fontSize * labelSize);
			labelStyle.alignment = TextAnchor.MiddleCenter;
		}
		if (labelBackgroundStyle == null)
		{
			labelBackgroundStyle = new GUIStyle();
			// The plate texture and borders come from the first label's GUI background, so all
			// labels share them; with no labels the style stays empty.
			if (labels.Length != 0)
			{
				GUITexture labelBackground = labels[0].text.GetGUIBackgroundComponent();
				labelBackgroundStyle.normal.background = labelBackground.texture as Texture2D;
				labelBackgroundStyle.border.top = labelBackground.border.top;
				labelBackgroundStyle.border.bottom = labelBackground.border.bottom;
				labelBackgroundStyle.border.left = labelBackground.border.left;
				labelBackgroundStyle.border.right = labelBackground.border.right;
			}
		}
		if (backgroundStyle != null)
		{
			GUI.Box(new Rect(0f, 0f, backgroundStyle.fixedWidth, backgroundStyle.fixedHeight), "", backgroundStyle);
			// The window is resized to the scaled background image on each draw.
			ResizeToContentSize(Mathf.FloorToInt(backgroundStyle.fixedWidth), Mathf.FloorToInt(backgroundStyle.fixedHeight));
		}
		foreach (WindowText2DLabelData windowText2DLabelData in labels)
		{
			windowText2DLabelData.UpdateRect(labelStyle, Mathf.FloorToInt(rect.width), Mathf.FloorToInt(rect.height), backgroundSize);
			Color previousColor = GUI.color;
			// Only the colour channels come from the label's text; alpha is kept from the style.
			Color textColor = new Color(windowText2DLabelData.text.textColor.r, windowText2DLabelData.text.textColor.g, windowText2DLabelData.text.textColor.b, labelStyle.normal.textColor.a);
			labelStyle.normal.textColor = textColor;
			if (windowText2DLabelData.selected)
			{
				tempColor = new Color(selectionColor.r, selectionColor.g, selectionColor.b, GUI.color.a);
				GUI.color = tempColor;
			}
			else
			{
				// Unselected plates use the label's background colour, faded by backgroundOpacity
				// and the window's current alpha.
				tempColor = new Color(windowText2DLabelData.text.backgroundColor.r, windowText2DLabelData.text.backgroundColor.g, windowText2DLabelData.text.backgroundColor.b, backgroundOpacity * currentAlpha);
				GUI.color = tempColor;
			}
			GUI.Box(windowText2DLabelData.backgroundRect, "", labelBackgroundStyle);
			// Restored before the label is drawn so the tint affects only the plate.
			GUI.color = previousColor;
			GUI.Label(windowText2DLabelData.rect, windowText2DLabelData.text.GetText(), labelStyle);
			// The hit test uses the text rect, not the larger plate.
			if (Event.current.type == EventType.MouseDown && windowText2DLabelData.rect.Contains(Event.current.mousePosition))
			{
				k.events.DoText2DClick(windowText2DLabelData.text, TextRegion.Text);
			}
		}
	}

	public override void OnDisable()
	{
		base.OnDisable();
	}

	public override void OnLanguageChanged(object[] _params)
	{
		backgroundStyle = null;
		labelStyle = null;
		labelBackgroundStyle = null;
		LoadTexts();
	}

	public virtual void SelectLabel(object[] _params)
	{
		int i = 0;
		int j = 0;
		GameObject[] selectedObjects = new GameObject[0];
		// Null entries are skipped; the rest are matched by reference against each label's text
		// game object.
		for (i = 0; i < _params.Length; i++)
		{
			if (_params[i] != null)
			{
				selectedObjects = selectedObjects.Concat(new GameObject[1] { _params[i] as GameObject }).ToArray();
			}
		}
		int[] selectedIndexes = new int[0];
		for (i = 0; i < labels.Length; i++)
		{
			for (j = 0; j < selectedObjects.Length; j++)
			{
				if (labels[i].text != null && labels[i].text.gameObject == selectedObjects[j])
				{
					selectedIndexes = selectedIndexes.Concat(new int[1] { i }).ToArray();
					break;
				}
			}
		}
		// Every label is reassigned, so unmatched labels are deselected and an empty call clears
		// the selection.
		for (i = 0; i < labels.Length; i++)
		{
			labels[i].selected = IsIntInArray(i, selectedIndexes);
		}
	}

	public virtual bool IsIntInArray(int i, int[] array)
	{
		foreach (int value in array)
		{
			if (i == value)
			{
				return true;
			}
		}
		return false;
	}

	public virtual void OnSkinChanged(object[] _params)
	{
		backgroundStyle = null;
		labelStyle = null;
		labelBackgroundStyle = null;
	}

	protected virtual void LoadTexts()
	{
		// Called from Start, OnEnable and language changes; the title comes from the cim attribute
		// of the node at xmlChildIndex and is left unchanged when the attribute is missing.
		XMLNode windowNode = kData.language.dataXML.children[xmlChildIndex];
		if (windowNode != null && windowNode.HasAttribute("cim"))
		{
			title = windowNode.attributes["cim"];
			if (k.data.IsRightToLeft())
			{
				title = kConverter.TextToRTL(title);
			}
			if ((bool)guiHierarchyWindowText2D)
			{
				guiHierarchyWindowText2D.SetTitle(title);
			}
		}
	}

	public virtual void OnEnable()
	{
		LoadTexts();
	}

	public override void SetGUIHierarchyWindow(GUIHierarchyWindow _guiHierarchyWindow)
	{
		base.SetGUIHierarchyWindow(_guiHierarchyWindow);
		// Caches the text-window component and pushes the title already loaded.
		guiHierarchyWindowText2D = _guiHierarchyWindow.gameObject.GetComponent<GUIHierarchyWindowText2D>();
		if ((bool)guiHierarchyWindowText2D)
		{
			guiHierarchyWindowText2D.SetTitle(title);
		}
	}

	public virtual void SetupGUIHierarchyWindowText2D()
	{
	}

	public override Type GetGUIHierarchyWindowType()
	{
		return typeof(GUIHierarchyWindowText2D);
	}
}
