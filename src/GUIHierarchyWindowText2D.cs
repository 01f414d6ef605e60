/*
 * Shows a texture with eight labels pinned over it at fixed offsets from its center, and keeps
 * each label button's colors in step with the selection state of the matching label on a
 * WindowText2D component. InitializeCustomWindow must find that component before
 * InitializeHierarchy runs, because each AddLabel reads its text and colors from
 * windowText2D.labels by position. After that, Update compares each label's selected flag with a
 * cached copy and recolors only the buttons whose state changed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyWindowText2D : GUIHierarchyWindow
{
	/// <summary>
	/// SetImage draws this through imageElement as a raw image; nothing is shown while it is null.
	/// </summary>
	public Texture2D texture;
	/// <summary>
	/// AddLabel grows pivots, buttons and buttonSelected together, so index i in each refers to the
	/// same label and matches windowText2D.labels[i].
	/// </summary>
	public GUIHierarchyElement[] pivots = new GUIHierarchyElement[] { };
	public GUIHierarchyButton[] buttons = new GUIHierarchyButton[] { };
	public GUIHierarchyImage imageElement;
	public bool[] buttonSelected = new bool[] { };
	/// <summary>
	/// Minimum width of the image in layout units; SetImage derives the height from the texture's
	/// aspect ratio.
	/// </summary>
	public int imageWidth = 630;

	GUIHierarchyElement pivot;
	GUIHierarchyButton button;
	WindowText2D windowText2D;

	// INITIALIZATION

	public override void Awake()
	{
		base.Awake();
		windowType = WindowType.Header;
		widthReference = GUIHierarchyWindowSizeReference.Content;
		horizontalAlign = HorizontalAlign.Center;
	}

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();

		if (windowText2D)
		{
			var i = 0;
			// The loop stops at the shorter of labels and buttonSelected, so labels without a
			// button are ignored.
			for (i = 0; i < windowText2D.labels.Length && i < buttonSelected.Length; i++)
			{
				// Only a change since the last check triggers recoloring. Selected labels get the
				// shared selectionColor and the others their own background color, both with the
				// label's text color.
				if (windowText2D.labels[i].selected != buttonSelected[i])
				{
					if (windowText2D.labels[i].selected)
					{
						SetColor(buttons[i], windowText2D.selectionColor, windowText2D.labels[i].text.textColor);
					}
					else
					{
						SetColor(buttons[i], windowText2D.labels[i].text.backgroundColor, windowText2D.labels[i].text.textColor);
					}
					buttonSelected[i] = windowText2D.labels[i].selected;
				}
			}
		}
	}

	private void SetColor(GUIHierarchyButton button, Color color, Color textColor)
	{
		button.image.color = color;
		button.label.fontData.color = textColor;
		button.label.UpdateFontData();
	}

	public override bool InitializationRequirementsMet()
	{
		return (
			!initialized
		);
	}

	public override bool ReadyToInitialize()
	{
		return InitializationAllowed() && InitializationRequirementsMet();
	}

	public override void Initialize()
	{
		base.Initialize();

		AddHierarchyElement(imageElement);
	}

	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();
		windowText2D = customWindow.gameObject.GetComponent<WindowText2D>();
	}

	public void SetImage()
	{
		if (texture && imageElement)
		{
			imageElement.SetRawImage(texture);
			imageElement.rawImage.material = manager.imageMaterial;
			imageElement.DoUpdateSprite();
			imageElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			imageElement.layoutElementSettings.minWidth = imageWidth;
			// The + 0f makes the division floating-point. Example: a 1260x800 texture at width 630
			// gives a minimum height of 630 * 800 / 1260 = 400.
			imageElement.layoutElementSettings.minHeight = imageElement.layoutElementSettings.minWidth * (texture.height + 0f) / texture.width;
			imageElement.SetLayoutElement(imageElement.layoutElementSettings);
		}
	}

	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy();

		imageElement = manager.CreateGUIHierarchyImage("imageElement", contentWrapper.rectTransform, "EMPTY");
		// Must follow the line above, because SetImage does nothing until imageElement exists.
		SetImage();

		// Offsets are measured from the image center. Labels are matched to windowText2D.labels by
		// call order, not by the name string, so this first call takes labels[0] even though its
		// name is 02.
		AddLabel(new Vector2(-22f, 172f), "02");
		AddLabel(new Vector2(200f, 32f), "03");
		AddLabel(new Vector2(125f, -94f), "04");
		AddLabel(new Vector2(122f, -153f), "05");
		AddLabel(new Vector2(-11f, -125f), "06");
		AddLabel(new Vector2(-158f, -131f), "07");
		AddLabel(new Vector2(-224f, 16f), "00");
		AddLabel(new Vector2(-140f, 83f), "01");
	}

	/// <summary>
	/// Adds a zero-size pivot anchored at the image center, offset by position and pivoting on its
	/// top-right corner. Under it goes a button whose ContentSizeFitter sizes it to its padded
	/// text.
	/// </summary>
	public void AddLabel(Vector2 position, string name)
	{
		pivot = manager.CreateGUIHierarchyElement("pivot_" + name, imageElement.transform);
		pivot.rectTransform.anchoredPosition = position;
		pivot.rectTransform.anchoredPosition3D = position;
		pivot.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
		pivot.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
		pivot.rectTransform.offsetMin = position;
		pivot.rectTransform.offsetMax = position;
		pivot.rectTransform.pivot = new Vector2(1f, 1f);
		pivot.rectTransform.sizeDelta = new Vector2(0f, 0f);
		pivot.rectTransform.localEulerAngles = Vector3.zero;
		pivot.rectTransform.localScale = Vector3.one;
		pivot.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		pivot.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		pivot.layoutGroupSettings.childAlignmentMirror = true;
		pivot.layoutGroupSettings.childForceExpandWidth = true;
		pivot.layoutGroupSettings.childForceExpandHeight = true;
		pivot.SetHorizontalLayoutGroup(pivot.layoutGroupSettings);
		pivots = pivots.Concat(new GUIHierarchyElement[] { pivot }).ToArray();

		button = manager.CreateGUIHierarchyButton("buttonLabel_" + name, pivot.transform, "Text2D Bg Grey", string.Empty);
		button.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		button.layoutGroupSettings.padding = new RectOffset(15, 15, 10, 10);
		button.layoutGroupSettings.paddingMirror = true;
		button.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		button.layoutGroupSettings.childAlignmentMirror = true;
		button.SetHorizontalLayoutGroup(button.layoutGroupSettings);
		button.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		button.layoutElementSettings.minHeight = 25f;
		button.SetLayoutElement(button.layoutElementSettings);
		button.contentSizeFitter = button.gameObject.AddComponent<ContentSizeFitter>();
		button.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		button.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
		if (button.label == null)
		{
			button.label = manager.CreateGUIHierarchyLabel("button_label", button.transform, "Evaluate Button Restart");
		}
		if(windowText2D != null)
        {
			// Index buttons.Length equals the number of labels added so far. windowText2D must be
			// set and have an entry at that index, because the SetColor call below also reads it.
			button.label.label = windowText2D.labels[buttons.Length].text.label;
			button.label.UseCustomFontData();
		}
		SetColor(button, windowText2D.labels[buttons.Length].text.backgroundColor, windowText2D.labels[buttons.Length].text.textColor);
		buttons = buttons.Concat(new GUIHierarchyButton[] { button }).ToArray();
		// Starts as false, which matches the background color just applied, so Update recolors the
		// button only once its label becomes selected.
		buttonSelected = buttonSelected.Concat(new bool[] { false }).ToArray();

		AddHierarchyElement(pivot);
		AddHierarchyElement(button);
	}

	// Assets
	public override void UpdateSprite()
	{
		base.UpdateSprite();
	}

	// COMMUNICATION
	public override void SetManager(GUIHierarchyManager _manager)
	{
		manager = _manager;
		SetManager();
	}

	public override void SetManager()
	{
		base.SetManager();
	}

	// AUTO LAYOUT
	public override void SetupAutoLayout()
	{
		base.SetupAutoLayout();
	}

	public override void UpdateAutoLayout()
	{
		base.UpdateAutoLayout();
	}

	public override void LateUpdateAutoLayout()
	{
		base.LateUpdateAutoLayout();
	}

	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout(changeType);
	}

	public override void UpdateLayoutOrientation()
	{
		base.UpdateLayoutOrientation();
	}

	// CONTENT
	public override void StartContentChange()
	{
		base.StartContentChange();
	}

	public override void DoContentChange()
	{
		base.DoContentChange();
	}

	public override void EndContentChange()
	{
		base.EndContentChange();
	}
}
