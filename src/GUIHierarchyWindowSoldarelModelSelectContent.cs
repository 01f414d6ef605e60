/*
 * Builds one page of a select window from contentData and reacts to clicks on it. It creates text
 * label rows, groups of check-box options and action buttons, reusing any elements already held in
 * the serialized holder arrays, and Initialize registers those elements with the hierarchy. Every
 * created check box is appended to the flat checkBoxes array. OnButtonClick compares a box's
 * position in that array with the linked select window's right-answer index. Clicks either switch
 * the window's content index or forward DoCompleted and DoContinue to the linked window's callback
 * object.
 */
using UnityEngine;
 using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class GUIHierarchyWindowSoldarelModelSelectContent : GUIHierarchyWindowContent
{
	/// <summary>
	/// The lengths of its labels, selects and buttons arrays decide how many label rows, option
	/// groups and buttons InitializeHierarchy creates, and every shown text comes from here.
	/// </summary>
	public WindowSoldarelModelSelectData contentData = new WindowSoldarelModelSelectData();

	/// <summary>
	/// Must be assigned through SetGUIHierarchyWindowSoldarelModelSelect before any click is
	/// handled, because OnButtonClick and the Do methods read rightSelection, lastGame,
	/// ResetCheckBoxes and the callback object from it.
	/// </summary>
	public GUIHierarchyWindowSoldarelModelSelect guiHierarchyWindowSoldarelModelSelect;

	public GUIHierarchyElement labelWrapper;
	public GUIHierarchyElement selectWrapper;

	/// <summary>
	/// Holder entries that already hold a row, label, button or option are reused instead of new
	/// elements being created, though their layout settings are replaced.
	/// </summary>
	public GUIHierarchyWindowSoldarelModelSelectContentLabelData[] labels = new GUIHierarchyWindowSoldarelModelSelectContentLabelData[0];
	public GUIHierarchyWindowSoldarelModelSelectContentButtonData[] buttons = new GUIHierarchyWindowSoldarelModelSelectContentButtonData[0];
	public GUIHierarchyWindowSoldarelModelSelectContentSelectData[] selects = new GUIHierarchyWindowSoldarelModelSelectContentSelectData[0];

	/// <summary>
	/// Holds the check boxes of all selects in creation order, select by select and then option by
	/// option. For example, selects with 2 and 3 options give indices 0 to 4, and the second
	/// select's first option is index 2.
	/// </summary>
	public GUIHierarchyButton[] checkBoxes = new GUIHierarchyButton[0];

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
    }

    public override void SetContentActive()
    {
        base.SetContentActive();

        // Rebuilds this content's layout when it becomes the visible page, then copies the title,
        // both resolved and raw, into the window.
        ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType.None);

        guiHierarchyWindow.SetTitle(contentData.title.GetText(), contentData.title.GetRawText());
    }

	public override bool InitializationRequirementsMet()
	{
		// Returns true only while initialized is false, so once it is set this content no longer
		// reports itself ready to initialize.
		return !initialized;
	}

	public override bool ReadyToInitialize()
	{
		return (InitializationAllowed() == true && InitializationRequirementsMet() == true);
	}

	/// <summary>
	/// Turns off every box in the flat list, across all selects at once.
	/// </summary>
	public virtual void ResetCheckBoxes()
	{
		int i = 0;

        for(i = 0; i < checkBoxes.Length; i ++)
        {
        	checkBoxes[i].SetActiveState(false);
        }
    }

	public override void Initialize()
	{
		int i = 0, o = 0;

		base.Initialize();

		// Registers the elements that the Add methods store in the holder arrays; action buttons
		// are not registered in this method.
		AddHierarchyElement(labelWrapper);
		AddHierarchyElement(selectWrapper);

		for(i = 0; i < labels.Length; i ++)
		{
			AddHierarchyElement(labels[i].row);
			AddHierarchyElement(labels[i].label);
		}

		for(i = 0; i < selects.Length; i ++)
		{
			for(o = 0; o < selects[i].options.Length; o ++)
			{
				AddHierarchyElement(selects[i].options[o].label);
				AddHierarchyElement(selects[i].options[o].checkBox);
				AddHierarchyElement(selects[i].options[o].option);
			}
		}
	}

	public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();

        // Builds a vertical stack with 10 units of padding on the left and right, and children
        // stretched to full width.
        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        layoutGroupSettings.padding = new RectOffset(10, 10, 0, 0);
        layoutGroupSettings.paddingMirror = true;
        layoutGroupSettings.childForceExpandWidth = true;
        SetVerticalLayoutGroup(this.layoutGroupSettings);

        // A vertical preferred fit makes the height follow the stacked rows, while the width is
        // left to the parent.
        contentSizeFitter = this.gameObject.AddComponent<ContentSizeFitter>();
        contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

        if(labelWrapper == null) { labelWrapper = manager.CreateGUIHierarchyElement("labelWrapper", this.transform); }
        labelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        labelWrapper.SetVerticalLayoutGroup(labelWrapper.layoutGroupSettings);

        AddLabels();

        // AddSelects parents every option under selectWrapper, so the wrapper is built, and
        // AddSelects called, only when the data has selects.
        if(contentData.selects.Length > 0)
        {
	        if(selectWrapper == null) { selectWrapper = manager.CreateGUIHierarchyElement("selectWrapper", this.transform); }
	        selectWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
	        selectWrapper.layoutGroupSettings.padding = new RectOffset(20, 20, 20, 20);
	        selectWrapper.layoutGroupSettings.paddingMirror = true;
	        selectWrapper.layoutGroupSettings.childForceExpandWidth = true;
	        selectWrapper.SetVerticalLayoutGroup(selectWrapper.layoutGroupSettings);

			AddSelects();
		}

		AddButtons();
	}

	public virtual void AddLabels()
	{
		int i = 0;

		for(i = 0; i < contentData.labels.Length; i ++)
		{
			// A new empty holder is appended on each pass, so index i always exists when labels[i]
			// is read below.
			if(labels.Length >= i) { labels = labels.Concat(new GUIHierarchyWindowSoldarelModelSelectContentLabelData[] { new GUIHierarchyWindowSoldarelModelSelectContentLabelData() }).ToArray(); }
			if(labels[i] != null)
			{
		        if(labels[i].row == null) { labels[i].row = manager.CreateGUIHierarchyElement("row_" + i, labelWrapper.transform); }
		        labels[i].row.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		        labels[i].row.layoutGroupSettings.padding = new RectOffset(10, 10, 5, 5);
		        labels[i].row.layoutGroupSettings.paddingMirror = true;
		        labels[i].row.SetHorizontalLayoutGroup(labels[i].row.layoutGroupSettings);

				string labelDefinition = "label";

				// The first label uses the bold style and every later label uses the plain one.
				// When there is exactly one label, that bold label is also centred at the top.
				if(i == 0)
				{
					labelDefinition = "Label Bold";
				}

				if(labels[i].label == null) { labels[i].label = manager.CreateGUIHierarchyLabel("label_" + i, labels[i].row.transform, labelDefinition); }
				if(i == 0 && contentData.labels.Length == 1)
				{
					labels[i].label.fontData.alignment = TextAnchor.UpperCenter;
					labels[i].label.UseCustomFontData();
				}
				labels[i].label.SetMaxWidth(400);
				labels[i].label.label = contentData.labels[i];
			}
		}
	}

    public virtual void AddButtons()
    {
        int i = 0;

        for (i = 0; i < contentData.buttons.Length; i++)
        {
			// Uses the same holder growth as AddLabels, so buttons[i] always exists below.
			if (buttons.Length >= i) { buttons = buttons.Concat(new GUIHierarchyWindowSoldarelModelSelectContentButtonData[] { new GUIHierarchyWindowSoldarelModelSelectContentButtonData() }).ToArray(); }
			if (buttons[i] != null)
            {
				// Button rows are parented under labelWrapper, so they stack in the same vertical
				// group after the label rows created earlier.
				if(buttons[i].row == null) { buttons[i].row = manager.CreateGUIHierarchyElement("row_" + i, labelWrapper.transform); }
				buttons[i].row.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				buttons[i].row.layoutGroupSettings.padding = new RectOffset(10, 10, 5, 5);
				buttons[i].row.layoutGroupSettings.paddingMirror = true;
				buttons[i].row.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
				buttons[i].row.layoutGroupSettings.childAlignmentMirror = true;
				buttons[i].row.layoutGroupSettings.childForceExpandWidth = true;
				buttons[i].row.SetHorizontalLayoutGroup(buttons[i].row.layoutGroupSettings);

                if (buttons[i].button == null) { buttons[i].button = manager.CreateGUIHierarchyButton("button_" + i, buttons[i].row.transform, "Text2D Bg Colored", ""); }
                buttons[i].button.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
                buttons[i].button.layoutGroupSettings.padding = new RectOffset(20, 20, 10, 10);
                buttons[i].button.layoutGroupSettings.paddingMirror = true;
                buttons[i].button.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
                buttons[i].button.layoutGroupSettings.childAlignmentMirror = true;
                buttons[i].button.SetHorizontalLayoutGroup(buttons[i].button.layoutGroupSettings);
                // A horizontal preferred fit makes each button as wide as its padded label, while
                // its height is left unconstrained.
                buttons[i].button.contentSizeFitter = buttons[i].button.gameObject.AddComponent<ContentSizeFitter>();
            	buttons[i].button.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
            	buttons[i].button.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

                // Clicks are reported to this content's game object, and OnButtonClick finds the
                // clicked button among buttons by reference.
                buttons[i].button.SetClickCallbackObject(this.gameObject);
                buttons[i].button.Initialize();

                if (buttons[i].button.label == null) { buttons[i].button.label = manager.CreateGUIHierarchyLabel("label_" + i, buttons[i].button.transform, "Label Bold"); }
                buttons[i].button.label.SetMaxWidth(400);
                buttons[i].button.label.label = contentData.buttons[i].label;

                // The label style's font colour becomes the button background and the text turns
                // white. The colour must be read before the next line overwrites it.
                buttons[i].button.image.color = buttons[i].button.label.fontData.color;
                buttons[i].button.label.fontData.color = Color.white;
                buttons[i].button.label.text.color = Color.white;

                // OnButtonClick uses this copied type to choose the action.
                buttons[i].type = contentData.buttons[i].type;
            }
        }
    }

    public virtual void AddSelects()
	{
		int i = 0, o = 0;

		for(i = 0; i < contentData.selects.Length; i ++)
		{
			// Uses the same holder growth as AddLabels, applied to selects and then to each
			// select's options.
			if(selects.Length >= i) { selects = selects.Concat(new GUIHierarchyWindowSoldarelModelSelectContentSelectData[] { new GUIHierarchyWindowSoldarelModelSelectContentSelectData() }).ToArray(); }
			if(selects[i] != null)
			{
				for(o = 0; o < contentData.selects[i].options.Length; o ++)
				{
					if(selects[i].options.Length >= o) { selects[i].options = selects[i].options.Concat(new GUIHierarchyWindowSoldarelModelSelectContentSelectOptionData[] { new GUIHierarchyWindowSoldarelModelSelectContentSelectOptionData() }).ToArray(); }
					if(selects[i].options[o] != null)
					{
						if(selects[i].options[o].option == null) { selects[i].options[o].option = manager.CreateGUIHierarchyElement("option_" + o, selectWrapper.transform); }
						selects[i].options[o].option.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
						selects[i].options[o].option.layoutGroupSettings.padding = new RectOffset(10, 10, 4, 4);
						selects[i].options[o].option.layoutGroupSettings.paddingMirror = true;
						selects[i].options[o].option.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
						selects[i].options[o].option.layoutGroupSettings.childAlignmentMirror = true;
						selects[i].options[o].option.SetHorizontalLayoutGroup(selects[i].options[o].option.layoutGroupSettings);

						// A fresh check box is built on every pass and appended to checkBoxes, so
						// its flat index follows the visiting order of selects and options.
						RectTransform rtParent = manager.CreateUIElement("option_button_" + o, selects[i].options[o].option.rectTransform);
                        selects[i].options[o].checkBox = rtParent.gameObject.AddComponent<GUIHierarchyButton>();
                        selects[i].options[o].checkBox = manager.SetupGUIHierarchyButton(selects[i].options[o].checkBox, "", "GUI Settings Toggle Icon");
                        selects[i].options[o].checkBox.SetClickCallbackObject(this.gameObject);

                        selects[i].options[o].checkBox.Initialize();

                        checkBoxes = checkBoxes.Concat(new GUIHierarchyButton[] { selects[i].options[o].checkBox }).ToArray();

                        selects[i].options[o].checkBox.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
                        selects[i].options[o].checkBox.SetHorizontalLayoutGroup(selects[i].options[o].checkBox.layoutGroupSettings);

                        // The icon padding is moved under the check box and given 8 units of right
                        // padding, which spaces the icon from the option label added below.
                        selects[i].options[o].checkBox.iconPadding.rectTransform.SetParent(selects[i].options[o].checkBox.rectTransform);
                        selects[i].options[o].checkBox.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
                        selects[i].options[o].checkBox.iconPadding.layoutGroupSettings.padding = new RectOffset(0, 8, 0, 0);
                        selects[i].options[o].checkBox.iconPadding.layoutGroupSettings.paddingMirror = true;
                        selects[i].options[o].checkBox.iconPadding.SetHorizontalLayoutGroup(selects[i].options[o].checkBox.iconPadding.layoutGroupSettings);

                        // The icon may be absent; when present, it is kept at least 16 by 16.
                        if (selects[i].options[o].checkBox.icon != null)
                        {
                            selects[i].options[o].checkBox.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
                            selects[i].options[o].checkBox.icon.layoutElementSettings.minWidth = 16;
                            selects[i].options[o].checkBox.icon.layoutElementSettings.minHeight = 16;
                            selects[i].options[o].checkBox.icon.SetLayoutElement(selects[i].options[o].checkBox.icon.layoutElementSettings);
                        }

						// The option label is a child of the check box, so it sits inside the
						// box's horizontal layout, capped at 350 wide.
						if(selects[i].options[o].label == null) { selects[i].options[o].label = manager.CreateGUIHierarchyLabel("option_label_" + o, selects[i].options[o].checkBox.transform, "label"); }
						selects[i].options[o].label.SetMaxWidth(350);
						selects[i].options[o].label.label = contentData.selects[i].options[o].label;
					}
				}
			}
		}
	}

    public override void SetManager(GUIHierarchyManager _manager)
    {
        // The manager is stored before the base setup so manager is available to any setup that uses
        // it.
        manager = _manager;

        SetManager();
    }

    public override void SetManager()
    {
        base.SetManager();
    }

    public virtual void SetGUIHierarchyWindowSoldarelModelSelect(GUIHierarchyWindowSoldarelModelSelect _guiHierarchyWindowSoldarelModelSelect)
	{
		guiHierarchyWindowSoldarelModelSelect = _guiHierarchyWindowSoldarelModelSelect;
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

    public virtual void OnButtonClick(object[] _params)
    {
		int i = 0;

		// _params must hold the pointer data at index 0 and the clicked button at index 1; either
		// cast throws if the object there has another type.
		PointerEventData eventData = (PointerEventData)_params[0];

		GUIHierarchyButton guiHierarchyButton = ((GUIHierarchyButton)_params[1]);
		if (guiHierarchyButton != null)
		{
			// Works as one radio group across all selects: the clicked box is turned on and every
			// other box off. With rightSelection 2, clicking the third box in creation order calls
			// DoRight, and clicking any other box calls DoWrong. A click on an action button
			// matches no box, so it turns every box off.
			for(i = 0; i < checkBoxes.Length; i ++)
			{
				if(guiHierarchyButton == checkBoxes[i])
				{
					checkBoxes[i].SetActiveState(true);

					if(guiHierarchyWindowSoldarelModelSelect.rightSelection == i)
					{
						DoRight();
					}
					else
					{
						DoWrong();
					}
				}
				else
				{
					checkBoxes[i].SetActiveState(false);
				}
			}

			// Each button's stored type triggers at most one action, since the three checks
			// compare against different values.
			for(i = 0; i < buttons.Length; i ++)
			{
				if(guiHierarchyButton == buttons[i].button)
				{
					if(buttons[i].type == WindowSoldarelModelButtonStructDataType.GoBack)
					{
						DoGoBack();
					}

					if (buttons[i].type == WindowSoldarelModelButtonStructDataType.Completed)
                    {
                        DoCompleted();
                    }

					if (buttons[i].type == WindowSoldarelModelButtonStructDataType.Continue)
					{
						DoContinue();
					}
				}
			}
		}
    }

	public virtual void DoWrong()
	{
		// A wrong choice switches the window to content index 1.
		guiHierarchyWindow.windowContentIndex = 1;
	}

	public virtual void DoRight()
	{
		// A right choice goes to content index 3 on the last game and to index 2 otherwise.
		if(guiHierarchyWindowSoldarelModelSelect.lastGame == true)
		{
			guiHierarchyWindow.windowContentIndex = 3;
		}
		else
		{
			guiHierarchyWindow.windowContentIndex = 2;
		}
	}

	public virtual void DoGoBack()
	{
		// Asks the linked select window to reset its check boxes before switching to content index
		// 0.
		guiHierarchyWindowSoldarelModelSelect.ResetCheckBoxes();

		guiHierarchyWindow.windowContentIndex = 0;
	}

	public virtual void DoCompleted()
	{
		GameObject callbackObject = guiHierarchyWindowSoldarelModelSelect.GetCallbackObject();
		// The Unity object test also skips a destroyed callback object. DontRequireReceiver means
		// no error is raised when nothing on it handles DoCompleted.
		if(callbackObject)
		{
			callbackObject.SendMessage("DoCompleted", new GameObject[] { }, SendMessageOptions.DontRequireReceiver);
		}
	}

	public virtual void DoContinue()
	{
		GameObject callbackObject = guiHierarchyWindowSoldarelModelSelect.GetCallbackObject();
		// Forwards the DoContinue message the same way DoCompleted forwards its own.
		if(callbackObject)
		{
			callbackObject.SendMessage("DoContinue", new GameObject[] { }, SendMessageOptions.DontRequireReceiver);
		}
	}
}
