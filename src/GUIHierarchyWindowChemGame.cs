/*
 * Runs a chemistry-game toolbar window with one selectable button per menu item, a brush image
 * that follows the game's cursor, and footer icons for a right or wrong verdict.
 * InitializeHierarchy builds the footer icons, the buttons (in menu-item order) and the brush, and
 * Initialize then registers them and selects the first item. A click is resolved to a button
 * index. DoClickButton writes that item's type ID into the game, bolds its label and tints the
 * brush head. Each Update reads the selected type ID back to enlarge the matching icon, and moves
 * the brush to the cursor's screen position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;

[System.Serializable]
public class GUIHierarchyWindowChemGame : GUIHierarchyWindow
{
	public GUIHierarchyButton[] buttons = new GUIHierarchyButton[0];
	public GUIHierarchyImage correctIcon = null;
	public GUIHierarchyElement correctIconWrapper = null;
	public GUIHierarchyImage wrongIcon = null;
	public GUIHierarchyElement wrongIconWrapper = null;

	public ChemGame chemGame = null;
	public GUIHierarchyElement chemGameBrushWrapper = null;
	public GUIHierarchyImage chemGameBrush = null;
	public GUIHierarchyImage chemGameBrushHead = null;
	/// <summary>
	/// Camera-control reference from the previous frame, so the Camera component is looked up again
	/// only when the active control changes.
	/// </summary>
	private kCameraControl lastCameraControl = null;
	private kCameraControl currentCameraControl = null;
	private Camera currentCamera = null;

	public override void Awake()
	{
		base.Awake();

		widthReference = GUIHierarchyWindowSizeReference.Window;
	}

	public override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// The icon sizes are refreshed every frame, so a selection made through
	/// chemGame.selectedTypeID alone still shows up on the buttons.
	/// </summary>
	public override void Update()
	{
		base.Update();

		UpdateIconSizes();

		UpdateBrush();
	}

	public void UpdateBrush()
	{
		// The Camera component is fetched only when the returned control differs from the cached
		// one, which avoids a GetComponent call every frame.
		currentCameraControl = k.cameraManager.GetCurrentCamera();
		if(currentCameraControl != lastCameraControl)
		{
			currentCamera = currentCameraControl.gameObject.GetComponent<Camera>();
			lastCameraControl = currentCameraControl;
		}
		if(chemGameBrush != null && chemGame != null && chemGame.cursorObj != null && currentCamera != null)
		{
			// WorldToScreenPoint gives pixel coordinates with depth in z, and the whole vector
			// goes straight into localPosition.
			chemGameBrush.rectTransform.localPosition = currentCamera.WorldToScreenPoint(chemGame.cursorObj.transform.position);
	
			// Anchors, pivot, size, rotation and scale are set again every frame, which overrides
			// any layout change to the brush. With a 50x50 size and a 0.3 pivot, the cursor point
			// sits 15 px from the image's lower-left corner on each axis.
			chemGameBrush.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			chemGameBrush.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			chemGameBrush.rectTransform.pivot = new Vector2(0.3f, 0.3f);
			chemGameBrush.rectTransform.sizeDelta = new Vector2(50, 50);
			chemGameBrush.rectTransform.localEulerAngles = Vector3.zero;
			chemGameBrush.rectTransform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Shows the correct icon and hides the wrong one. When both exist, exactly one is visible
	/// afterwards. SetActive is called only when the state really changes.
	/// </summary>
	public void ShowRight()
	{
		if(wrongIcon != null && wrongIcon.gameObject.activeSelf)
		{
			wrongIcon.gameObject.SetActive(false);
		}
		if(correctIcon != null && !correctIcon.gameObject.activeSelf)
		{
			correctIcon.gameObject.SetActive(true);
		}
	}

	public void ShowWrong()
	{
		if(wrongIcon != null && !wrongIcon.gameObject.activeSelf)
		{
			wrongIcon.gameObject.SetActive(true);
		}
		if(correctIcon != null && correctIcon.gameObject.activeSelf)
		{
			correctIcon.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Writes the same visibility value to both verdict icons, so whichever one is active fades in
	/// step.
	/// </summary>
	public void SetEvaluationAlpha(float _alpha)
	{
		if(correctIcon != null)
		{
			correctIcon.visibility = _alpha;
		}
		if(wrongIcon != null)
		{
			wrongIcon.visibility = _alpha;
		}
	}

	public virtual void ResetGame()
	{
		// Resetting means reselecting the first menu item, which throws if the game has no items.
		DoClickButton(0);
	}

	public void DoClickButton(int index)
	{
		// The index must be valid for menuHandler.items. The chosen type ID is what
		// UpdateIconSizes compares against on later frames.
		chemGame.selectedTypeID = chemGame.menuHandler.items[index].atomContainerTypeID;
		if(chemGameBrushHead != null)
		{
			chemGameBrushHead.image.color = chemGame.menuHandler.items[index].color;
		}
		for(int a = 0; a < buttons.Length; a ++)
		{
			if(index == a)
			{
				// Only the clicked button gets the bold font and every other button gets the
				// normal one. UpdateText then makes each label show its new font.
				buttons[a].label.fontData.font = manager.guiFontDatabase.GetFont(FontStyle.Bold);
			}
			else
			{
				buttons[a].label.fontData.font = manager.guiFontDatabase.GetFont(FontStyle.Normal);
			}
			buttons[a].label.UpdateText();
		}
	}

	public void UpdateIconSizes()
	{
		for(int a = 0; a < buttons.Length; a ++)
		{
			// Relies on buttons[a] matching items[a], which holds because AddButtons creates one
			// button per item in item order. The selected icon grows to 50, filling its fixed
			// 50x50 padding, while the others drop back to 40.
			if(chemGame.selectedTypeID == chemGame.menuHandler.items[a].atomContainerTypeID)
			{
				buttons[a].icon.layoutElement.preferredWidth = 50f;
				buttons[a].icon.layoutElement.preferredHeight = 50f;
			}
			else
			{
				buttons[a].icon.layoutElement.preferredWidth = 40f;
				buttons[a].icon.layoutElement.preferredHeight = 40f;
			}
		}
	}

	public override bool InitializationRequirementsMet()
	{
		// Nothing beyond not yet being initialized is needed, so this window can initialize
		// without any game data.
		return !initialized;
	}

	public override bool ReadyToInitialize()
	{
		return InitializationAllowed() && InitializationRequirementsMet();
	}

	public override void Initialize()
	{
		// Registers the elements InitializeHierarchy created, then selects item 0 so the bold
		// label, brush colour and game selection start out matching.
		base.Initialize();

		AddHierarchyElement(correctIcon);
		AddHierarchyElement(correctIconWrapper);
		AddHierarchyElement(wrongIcon);
		AddHierarchyElement(wrongIconWrapper);
		AddHierarchyElement(chemGameBrushWrapper);
		AddHierarchyElement(chemGameBrush);
		AddHierarchyElement(chemGameBrushHead);

		DoClickButton(0);
	}
		
	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();
	}

	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy();

		if(iconVisualBorder != null)
		{
			// The visual border icon is moved into the header's centre area.
			iconVisualBorder.transform.SetParent(headerContentCenter.transform);
		}

		// Each verdict icon gets its own wrapper. The wrapper's horizontal group centres the icon,
		// and ignoreLayout keeps the wrapper out of the footer's layout flow.
		correctIconWrapper = manager.CreateGUIHierarchyElement("correctIconWrapper", footerContent.transform);
		correctIconWrapper.CreateRectTransformData();
		correctIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		correctIconWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		correctIconWrapper.layoutGroupSettings.childAlignmentMirror = true;
		correctIconWrapper.SetHorizontalLayoutGroup(correctIconWrapper.layoutGroupSettings);
		correctIconWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		correctIconWrapper.layoutElementSettings.ignoreLayout = true;
		correctIconWrapper.SetLayoutElement(correctIconWrapper.layoutElementSettings);
		

		correctIcon = manager.CreateGUIHierarchyImage("correctIcon", correctIconWrapper.transform, "GUI Quiz Game Score Icon Correct");
		correctIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		correctIcon.layoutElementSettings.preferredWidth = 26f;
		correctIcon.layoutElementSettings.preferredHeight = 26f;
		correctIcon.SetLayoutElement(correctIcon.layoutElementSettings);
		// Both verdict icons start hidden until ShowRight or ShowWrong is called.
		correctIcon.gameObject.SetActive(false);

		wrongIconWrapper = manager.CreateGUIHierarchyElement("wrongIconWrapper", footerContent.transform);
		wrongIconWrapper.CreateRectTransformData();
		wrongIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		wrongIconWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		wrongIconWrapper.layoutGroupSettings.childAlignmentMirror = true;
		wrongIconWrapper.SetHorizontalLayoutGroup(wrongIconWrapper.layoutGroupSettings);
		wrongIconWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		wrongIconWrapper.layoutElementSettings.ignoreLayout = true;
		wrongIconWrapper.SetLayoutElement(wrongIconWrapper.layoutElementSettings);

		wrongIcon = manager.CreateGUIHierarchyImage("wrongIcon", wrongIconWrapper.transform, "GUI Quiz Game Score Icon Wrong");
		wrongIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		wrongIcon.layoutElementSettings.preferredWidth = 26f;
		wrongIcon.layoutElementSettings.preferredHeight = 26f;
		wrongIcon.SetLayoutElement(wrongIcon.layoutElementSettings);
		wrongIcon.gameObject.SetActive(false);

		AddButtons();
		CreateBrush();
	}

	public void AddButtons()
	{
		// With no game assigned, no buttons are created. The other methods that read chemGame
		// would then fail on their first use.
		if(chemGame != null)
		{
			for(int a = 0; a < chemGame.menuHandler.items.Length; a ++)
			{
				AddButton(chemGame.menuHandler.items[a]);
			}
		}
	}

	public void AddButton(IconHandler item)
	{
		// The name number comes from the current array length, so buttons become button_0,
		// button_1 and so on in creation order. Clicks are routed to this window's GameObject,
		// where OnButtonClick matches them.
		GUIHierarchyButton button = manager.CreateGUIHierarchyButton("button_" + buttons.Length, contentWrapper.transform, "", "EMPTY");
		button.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		button.layoutGroupSettings.padding = new RectOffset(0, 0, 2, 2);
		button.layoutGroupSettings.paddingMirror = true;
		button.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		button.layoutGroupSettings.childAlignmentMirror = true;
		button.SetVerticalLayoutGroup(button.layoutGroupSettings);
		button.SetClickCallbackObject(gameObject);

		button.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		button.iconPadding.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
		button.iconPadding.layoutGroupSettings.paddingMirror = true;
		button.iconPadding.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		button.iconPadding.layoutGroupSettings.childAlignmentMirror = true;
		button.iconPadding.SetHorizontalLayoutGroup(button.iconPadding.layoutGroupSettings);
		button.iconPadding.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// The padding box is fixed at 50x50, the size of a selected icon, so switching between 40
		// and 50 does not resize the button.
		button.iconPadding.layoutElementSettings.preferredWidth = 50f;
		button.iconPadding.layoutElementSettings.preferredHeight = 50f;
		button.iconPadding.SetLayoutElement(button.iconPadding.layoutElementSettings);
		// The fitter on the padding is set to Unconstrained on both axes, so the layout element's
		// preferred size decides the box size.
		contentSizeFitter = button.iconPadding.gameObject.GetComponent<ContentSizeFitter>();
		contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
		contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

		button.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		button.icon.layoutElementSettings.preferredWidth = 40f;
		button.icon.layoutElementSettings.preferredHeight = 40f;
		button.icon.SetLayoutElement(button.icon.layoutElementSettings);
		manager.SetupImage(button.icon, item.GetIconTexture());

		button.label = manager.CreateGUIHierarchyLabel("label_" + buttons.Length, button.transform, "HTML h4");
		button.label.UseCustomFontData();
		button.label.fontData.font = manager.guiFontDatabase.GetFont(FontStyle.Normal);
		button.label.label = item.GetLabelGUITextData();

		// The array is rebuilt with one more element on each call.
		buttons = buttons.Concat(new GUIHierarchyButton[]{button}).ToArray();
	}

	public void CreateBrush()
	{
		// Each part is created only if no reference exists yet. Existing parts are reused, but
		// their rect data and raycast settings are still applied again.
		if(chemGameBrushWrapper == null)
		{
			// The wrapper is parented to the window's grandparent, so the brush sits outside this
			// window's own layout.
			chemGameBrushWrapper = manager.CreateGUIHierarchyElement("chemGameBrushWrapper", transform.parent.parent);
		}
		chemGameBrushWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.LowerCenter);

		if(chemGameBrush == null)
		{
			chemGameBrush = manager.CreateGUIHierarchyImage("chemGameBrush", chemGameBrushWrapper.transform, "GUI Chem Game Brush");
		}
		// With raycastTarget off, the brush image does not catch pointer events meant for what
		// lies under the cursor.
		chemGameBrush.image.raycastTarget = false;

		if(chemGameBrushHead == null)
		{
			// The head is a child of the brush, so it moves with it. DoClickButton sets its
			// colour.
			chemGameBrushHead = manager.CreateGUIHierarchyImage("chemGameBrushHead", chemGameBrush.transform, "GUI Chem Game Brush Color");
		}
		chemGameBrushHead.CreateRectTransformData();
		chemGameBrushHead.image.raycastTarget = false;
	}

	public override void UpdateSprite()
	{
		base.UpdateSprite();
	}

	public override void SetManager(GUIHierarchyManager _manager)
	{
		// Stores the manager first, because the parameterless overload and base code work with the
		// field.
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

	public virtual void OnButtonClick(object[] _params)
	{
		// Expects the pointer event at index 0 and the clicked button at index 1. Any other layout
		// fails the casts.
		PointerEventData pointerEventData = (PointerEventData)_params[0];
		GUIHierarchyButton button = (GUIHierarchyButton)_params[1];

		for(int a = 0; a < buttons.Length; a ++)
		{
			// Buttons are matched by transform. Setting a to the array length ends the loop after
			// the first match, and a button that is not in the array does nothing.
			if(buttons[a].transform == button.transform)
			{
				DoClickButton(a);
				a = buttons.Length;
			}
		}
	}
}
