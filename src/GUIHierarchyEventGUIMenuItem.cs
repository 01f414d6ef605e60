using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.EventSystems;
#if UNITY_EDITOR
using UnityEditor;
#endif
[System.Serializable]
public class GUIHierarchyEventGUIMenuItem : GUIHierarchyImage
{
	public GUIHierarchyButton iconButton;
	public GUIHierarchyButton labelButton;
	public GUIHierarchyButton subMenuButton;
	public GUIHierarchyButton[] secondaryFunctionIcons = new GUIHierarchyButton[0];
	public EventGUIMenuItemSecondaryFunctionData[] secondaryFunctions = new EventGUIMenuItemSecondaryFunctionData[0];
	public EventGUIMenuItemData menuItemData;
	public GUIHierarchyImage endSeparator;
	public bool useSeparator;
	public int buttonGap;
	public float desiredVisibility = 1;
	protected GUIHierarchyEventGUI guiHierarchyEventGUI;
	protected GUIHierarchyEventGUIMenu guiHierarchyEventGUIMenu;
	protected int menuItemIndex = -1;
	
	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();
		UpdateMenuItem();
	}
	
	public virtual void UpdateMenuItem()
	{
		int i = 0;
		
		if (menuItemIndex < 0)
		{
			for (i = 0; i < guiHierarchyEventGUIMenu.menuData.menuItems.Length; i++)
			{
				if (menuItemData == guiHierarchyEventGUIMenu.menuData.menuItems[i])
				{
					menuItemIndex = i;
					return;
				}
			}
		}
	}
	
	public override void UpdateVisibility()
	{
		int i = 0;
		Color _color;
		
		if (menuItemData.active)
		{
			desiredVisibility = 1;
		}
		else
		{
			desiredVisibility = 0.5f;
		}
		
		if (canvasGroup != null && !IsConcealed())
		{
			canvasGroup.alpha = visibility * desiredVisibility;
		}
		
		for (i = 0; i < graphic.Length; i++)
		{
			if (graphic[i])
			{
				graphic[i].SetVisibility(visibility * desiredVisibility);
			}
		}
		
		for (i = 0; i < baseGraphic.Length; i++)
		{
			if (baseGraphic[i])
			{
				_color = baseGraphic[i].color;
				_color.a = visibility * desiredVisibility;
				
				baseGraphic[i].color = _color;
			}
		}
		
		if (iconButton != null)
		{
			iconButton.visibility = visibility * desiredVisibility;
		}
		
		if (labelButton != null)
		{
			labelButton.visibility = visibility * desiredVisibility;
		}
		
		if (subMenuButton != null)
		{
			subMenuButton.visibility = visibility;
		}
		
		for (i = 0; i < secondaryFunctionIcons.Length; i++)
		{
			secondaryFunctionIcons[i].visibility = visibility * desiredVisibility;
			secondaryFunctionIcons[i].SetActiveState(secondaryFunctions[i].activeState);
		}
	}
	
	public override bool InitializationRequirementsMet()
	{
		if (initialized)
		{
			return false;
		}
		
		return true;
	}
	
	public override bool ReadyToInitialize()
	{
		return InitializationAllowed() && InitializationRequirementsMet();
	}
	
	public override void Initialize()
	{
		base.Initialize();
		
		manager.SetSkinSizeChangeCallbackObject(this);

		AddHierarchyElement(iconButton);
		AddHierarchyElement(labelButton);
		AddHierarchyElement(subMenuButton);
	}
	
	public override void InitializeHierarchy()
	{
		int i = 0;
		
		base.InitializeHierarchy();
		
		layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		layoutElementSettings.minHeight = 22;
		layoutElementSettings.flexibleWidth = 1;

		SetLayoutElement(layoutElementSettings);

		layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		layoutGroupSettings.padding = new RectOffset(0, 0, Mathf.FloorToInt(buttonGap), Mathf.FloorToInt(buttonGap));
		layoutGroupSettings.paddingMirror = true;
		layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		layoutGroupSettings.childAlignmentMirror = true;
		
		SetHorizontalLayoutGroup(layoutGroupSettings);

		if (useSeparator)
		{
			if (endSeparator == null)
			{
				endSeparator = manager.CreateGUIHierarchyImage("endSeparator", rectTransform.parent, "GUI Help Link");
			}
			
			endSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			endSeparator.layoutElementSettings.minHeight = 1;
			endSeparator.layoutElementSettings.flexibleWidth = 1;
			
			endSeparator.SetLayoutElement(endSeparator.layoutElementSettings);
			
			endSeparator.contentSizeFitter = endSeparator.gameObject.AddComponent<ContentSizeFitter>();
			endSeparator.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
			endSeparator.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
		}

		if (menuItemData.settings.icon != null)
		{
			iconButton = manager.CreateGUIHierarchyButton("iconButton", rectTransform, "", "EMPTY");
			iconButton.SetClickCallbackObject(guiHierarchyEventGUIMenu.gameObject);
			iconButton.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			iconButton.icon.layoutElementSettings.minWidth = Mathf.Min(24, menuItemData.settings.icon.width);
			iconButton.icon.layoutElementSettings.minHeight = iconButton.icon.layoutElementSettings.minWidth * ((menuItemData.settings.icon.height + 0f) / menuItemData.settings.icon.width);

			iconButton.icon.SetLayoutElement(iconButton.icon.layoutElementSettings);
			
			iconButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();

			iconButton.SetHorizontalLayoutGroup(iconButton.layoutGroupSettings);
			
			iconButton.iconPadding.layoutGroupSettings.padding = new RectOffset(0, 6, 0, 0);
			
			if (menuItemData.settings.icon.width % 2 != 0)
			{
				iconButton.iconPadding.layoutGroupSettings.padding.right += 1;
			}
			
			iconButton.iconPadding.layoutGroupSettings.paddingMirror = true;
			
			iconButton.iconPadding.SetHorizontalLayoutGroup(iconButton.iconPadding.layoutGroupSettings);

			manager.SetupImage(iconButton.icon, menuItemData.settings.icon);
		}
		
		for (i = 0; i < menuItemData.GetSecondaryFunctionsLength(); i++)
		{
			AddSecondaryFunction(menuItemData.GetSecondaryFunction(i), HorizontalAlign.Left);
		}
		
		labelButton = manager.CreateGUIHierarchyButton("labelButton", rectTransform, "", "");
		labelButton.SetClickCallbackObject(guiHierarchyEventGUIMenu.gameObject);
		labelButton.label = manager.CreateGUIHierarchyLabel("label_" + menuItemData.id, labelButton.rectTransform, "EventGUI Button");
		labelButton.label.label = menuItemData.GetLabel();

		for (i = 0; i < menuItemData.GetSecondaryFunctionsLength(); i++)
		{
			AddSecondaryFunction(menuItemData.GetSecondaryFunction(i), HorizontalAlign.Right);
		}
		
		if (menuItemData.settings.horizontalAlign == HorizontalAlign.Left)
		{
			if (k.data.IsRightToLeft())
			{
				labelButton.label.fontData.alignment = TextAnchor.MiddleRight;
			}
			else
			{
				labelButton.label.fontData.alignment = TextAnchor.MiddleLeft;
			}
		}
		else if (menuItemData.settings.horizontalAlign == HorizontalAlign.Center)
		{
			labelButton.label.fontData.alignment = TextAnchor.MiddleCenter;
		}
		else if (menuItemData.settings.horizontalAlign == HorizontalAlign.Right)
		{
			if (k.data.IsRightToLeft())
			{
				labelButton.label.fontData.alignment = TextAnchor.MiddleLeft;
			}
			else
			{
				labelButton.label.fontData.alignment = TextAnchor.MiddleRight;
			}
		}
		
		labelButton.label.UseCustomFontData();
		
		labelButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		labelButton.layoutElementSettings.flexibleWidth = 1;
		labelButton.layoutElementSettings.flexibleHeight = 1;

		labelButton.SetLayoutElement(labelButton.layoutElementSettings);
		
		labelButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		labelButton.layoutGroupSettings.padding = new RectOffset(5, 5, 0, 0);
		labelButton.layoutGroupSettings.paddingMirror = true;
		labelButton.layoutGroupSettings.childForceExpandWidth = true;
		labelButton.layoutGroupSettings.childForceExpandHeight = true;

		labelButton.SetHorizontalLayoutGroup(labelButton.layoutGroupSettings);

		if (menuItemData.settings.subMenuSettings.enabled)
		{
			subMenuButton = manager.CreateGUIHierarchyButton("subMenuButton", rectTransform, "", "GUI Panel Window Submenu Icon");
			subMenuButton.SetClickCallbackObject(guiHierarchyEventGUIMenu.gameObject);
			subMenuButton.SetEmptyImage(true);
			subMenuButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			subMenuButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
			subMenuButton.layoutGroupSettings.childAlignmentMirror = true;
			subMenuButton.SetHorizontalLayoutGroup(subMenuButton.layoutGroupSettings);
			subMenuButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			subMenuButton.layoutElementSettings.minWidth = 16;
			subMenuButton.layoutElementSettings.minHeight = 24;
			subMenuButton.SetLayoutElement(subMenuButton.layoutElementSettings);
			subMenuButton.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			subMenuButton.icon.layoutElementSettings.minWidth = 6;
			subMenuButton.icon.layoutElementSettings.minHeight = 10;
			subMenuButton.icon.SetLayoutElement(subMenuButton.icon.layoutElementSettings);
			guiHierarchyEventGUI.AddGraphicException(subMenuButton);
		}
		
		OnSkinSizeChange(kGlobals.skinSize);
		
		GUIHierarchyElementRectTransformOrder _rectTransformOrder = new GUIHierarchyElementRectTransformOrder();
		_rectTransformOrder.elements = new GUIHierarchyElement[0];
		
		if (iconButton != null)
		{
			_rectTransformOrder.elements = _rectTransformOrder.elements.Concat(new GUIHierarchyElement[]{iconButton}).ToArray();
		}
		
		if (labelButton != null)
		{
			_rectTransformOrder.elements = _rectTransformOrder.elements.Concat(new GUIHierarchyElement[]{labelButton}).ToArray();
		}
		
		if (subMenuButton != null)
		{
			_rectTransformOrder.elements = _rectTransformOrder.elements.Concat(new GUIHierarchyElement[]{subMenuButton}).ToArray();
		}
		
		if (_rectTransformOrder.elements.Length > 1)
		{
			AddRectTransformOrder(_rectTransformOrder);
		}
	}
	
	public virtual void AddSecondaryFunction(EventGUIMenuItemSecondaryFunctionData secondaryFunction, HorizontalAlign alignment)
	{
		if (alignment == secondaryFunction.align)
		{
			GUIHierarchyButton _secondaryFunctionIcon = manager.CreateGUIHierarchyButton("newSecondaryFunctionIcon_" + secondaryFunctionIcons.Length, rectTransform, "", "EMPTY");
			_secondaryFunctionIcon.SetClickCallbackObject(guiHierarchyEventGUIMenu.gameObject);
			_secondaryFunctionIcon.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			_secondaryFunctionIcon.icon.layoutElementSettings.minWidth = Mathf.Min(24, secondaryFunction.enabledIcon.width);
			_secondaryFunctionIcon.icon.layoutElementSettings.minHeight = _secondaryFunctionIcon.icon.layoutElementSettings.minWidth * ((secondaryFunction.enabledIcon.height + 0f) / secondaryFunction.enabledIcon.width);

			_secondaryFunctionIcon.icon.SetLayoutElement(_secondaryFunctionIcon.icon.layoutElementSettings);
			
			_secondaryFunctionIcon.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();

			_secondaryFunctionIcon.SetHorizontalLayoutGroup(_secondaryFunctionIcon.layoutGroupSettings);
			
			_secondaryFunctionIcon.icon.imageData = manager.imageDataManager.AddImageData(secondaryFunction.enabledIcon, secondaryFunction.disabledIcon, "EventGUIMenuItemIcon_" + name);
			
			secondaryFunctionIcons = secondaryFunctionIcons.Concat(new GUIHierarchyButton[]{_secondaryFunctionIcon}).ToArray();
			secondaryFunctions = secondaryFunctions.Concat(new EventGUIMenuItemSecondaryFunctionData[]{secondaryFunction}).ToArray();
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
	
	public virtual void SetGUIHierarchyEventGUI(GUIHierarchyEventGUI _guiHierarchyEventGUI)
	{
		guiHierarchyEventGUI = _guiHierarchyEventGUI;
	}
	
	public virtual void SetGUIHierarchyEventGUIMenu(GUIHierarchyEventGUIMenu _guiHierarchyEventGUIMenu)
	{
		guiHierarchyEventGUIMenu = _guiHierarchyEventGUIMenu;
	}
	
	public override void OnSkinSizeChange(float skinSize)
	{
		if (endSeparator != null)
		{
			float _separatorSize = Mathf.Floor(skinSize);

			endSeparator.layoutElementSettings.minHeight = _separatorSize / skinSize;
			endSeparator.layoutElementSettings.forcePixelValue = true;

			endSeparator.SetLayoutElement(endSeparator.layoutElementSettings);
		}
	}
}
