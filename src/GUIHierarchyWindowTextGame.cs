/*
 * Shows a text game's answer buttons as a vertical list inside a quiz window, with a help button
 * and a full/compact mode button in the header. Answers queued by AddButton(TextGameButton) are
 * built after a short frame countdown in Update: UpdateContent retires the old buttons, reuses or
 * creates button objects for the queue, and shuffles their sibling order with RandomizeButtons.
 * Each frame UpdateButtons hides finished answers (and, in Compact mode, answers whose state is
 * None), restyles buttons whose state changed, and sets separators from the shuffled order kept in
 * buttonIndexes. Clicks come back through OnButtonClick and are passed on to the linked
 * kTextGameWindow.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
[System.Serializable]
public class GUIHierarchyWindowTextGame:GUIHierarchyWindowQuizBase
{
	//--[wrapper elements]---------------------------
	public GUIHierarchyElement buttonsWrapper;
	/// <summary>
	/// A second button container under the window canvas. CreateButton puts clone buttons straight
	/// into buttonsWrapper, not into this one.
	/// </summary>
	public GUIHierarchyElement buttonCloneWrapper;
	/// <summary>
	/// Created under bodyContent but left out of its layout. It carries a disabled Image and Mask.
	/// </summary>
	public GUIHierarchyElement buttonCloneWrapperParent;
	/// <summary>
	/// Added disabled, with showMaskGraphic off, by InitializeHierarchy.
	/// </summary>
	public Mask buttonCloneWrapperMask;
	public Image buttonCloneWrapperImage;
	/// <summary>
	/// Its alpha is copied from the window visibility every frame, so the clone wrapper fades along
	/// with the window.
	/// </summary>
	public CanvasGroup buttonCloneWrapperCanvasGroup;
	
	//--[button elements]---------------
	public GUIHierarchyButton helpButton;
	/// <summary>
	/// Holds the help button in the right header and sets its padding.
	/// </summary>
	public GUIHierarchyElement helpButtonPadding;
	public GUIHierarchyButton windowModeButton;
	/// <summary>
	/// Holds the window mode button in the right header and sets its padding.
	/// </summary>
	public GUIHierarchyElement windowModeButtonPadding;
	
	//--[data]---------------------------
	public GUIHierarchyWindowTextGameButton[] buttons = new GUIHierarchyWindowTextGameButton[0];
	/// <summary>
	/// Compact hides every answer button whose state is None. Full shows every answer that is not
	/// done.
	/// </summary>
	public TextGameWindowMode windowMode = TextGameWindowMode.Full;
	/// <summary>
	/// Only this field is reset by Show. The button's image changes only through
	/// SetHelpButtonState.
	/// </summary>
	public bool helpButtonState = true;
	
	//--[counters]-----------------------
	protected int updateContentCountDown = -1;
	/// <summary>
	/// Two frames. Every queued answer resets the countdown to this value, so answers added in the
	/// same frame cause one rebuild.
	/// </summary>
	protected int updateContentCountDownStart = 2;
	
	//--[arrays]-------------------------
	protected TextGameButton[] newButtons = new TextGameButton[0];
	protected string[] newAnswers;
	
	//--[references]---------------------------
	public kTextGameWindow textGameWindow;
	
	//--[layout default methods]---------------------------
	public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault)
	{
		// Also lets the layout object fill in its own missing references to this window.
		layoutDefault = _layoutDefault;
		layoutDefault.AddMissingReferenceGUIHierarchyWindow(this);
	}
	public virtual GUIHierarchyLayoutDefault GetLayoutDefault()
	{
		// Found in the scene on first use and then cached. The result is null when no such object
		// exists.
		if(layoutDefault == null)
		{
			layoutDefault = GameObject.FindObjectOfType<GUIHierarchyLayoutDefault>();
		}
		return layoutDefault;
	}
	
	//--[initialization methods]---------------------------
	public override void Awake()
	{
		base.Awake();
		// This window never shows the base "show questions" button.
		useShowQuestionsButton = false;
	}
	public override void Show()
	{
		base.Show();
		// The flag returns to its default each time the window opens.
		helpButtonState = true;
		
		// The popup menu is closed whenever this window is shown.
		GetLayoutDefault().popupMenu.Hide();
	}
	public override void Start()
	{
		base.Start();
	}
	public override void Update()
	{
		base.Update();
		// Runs every frame. UpdateButton restyles a button only when its state has changed, so
		// unchanged buttons cost little.
		UpdateButtons();
		
		//--[update content count down]-----------------------
		if(updateContentCountDown > -1 && bodyContent != null && quizWrapper != null && bodyContent.gameObject.activeInHierarchy && quizWrapper.gameObject.activeInHierarchy)
		{
			// Example: AddButton sets the value to 2. The first visible frame makes it 1, and the
			// second makes it 0 and rebuilds. The next frame takes it to -1, which stops the
			// countdown.
			updateContentCountDown--;
				
			if(updateContentCountDown == 0)
			{
				UpdateContent();
			}
		}
		
		if(buttonCloneWrapperCanvasGroup != null)
		{
			buttonCloneWrapperCanvasGroup.alpha = visibility;
		}
	}
	
	//--[update methods]---------------------------
	public virtual void UpdateButtons()
	{
		//--[update buttons]------------
		int i = 0;
		int isk = 0;
		int j = 0;
		bool createdButtons = false;
		
		for(i = 0; i < buttons.Length; i++)
		{
			// An answer is hidden when its item is done. In Compact mode it is also hidden when
			// its state is None, so only selected and wrong answers stay.
			bool display = true;
		
			if(buttons[i].textGameButton.textGameItem.done)
			{
				display = false;
			}
			
			else if(windowMode == TextGameWindowMode.Compact && buttons[i].textGameButton.state == TextGameButtonState.None)
			{
				display = false;
			}
			
			// Copies the item's done flag onto the UI button.
			buttons[i].done = buttons[i].textGameButton.textGameItem.done;
			
			// Only actual visibility changes are applied. Any change sets the flag that triggers a
			// height and layout refresh below.
			if(display != buttons[i].gameObject.activeSelf)
			{
				buttons[i].SetActive(display);
				buttons[i].gameObject.SetActive(display);
				
				createdButtons = true;
			}
			
			UpdateButton(buttons[i]);
		}
		
		//--[update layout]---------------------
		if(createdButtons)
		{
			UpdateHeight();
			UpdateAutoLayout();
		}
		
		//--[update separator visibility]------------------
		bool firstButton = false;
		
		// Walks the display positions from last to first. buttonIndexes[j] holds the sibling
		// position given to button j.
		for(isk = buttons.Length - 1; isk >= 0; isk--)
		{
			// Finds the button at display position isk. Example: with buttonIndexes {2,0,1},
			// position 2 maps to button 0, position 1 to button 2, and position 0 to button 1.
			for(j = 0; j < buttonIndexes.Length; j++)
			{
				if(buttonIndexes[j] == isk)
				{
					i = j;
					break;
				}
			}
		
			if(buttons[i] != null && buttons[i].separator != null)
			{
				if(buttons[i].gameObject.activeSelf)
				{
					// The lowest visible button on screen gets no separator. Every visible button
					// above it does. Hidden buttons lose their separator too.
					if(!firstButton)
					{
						buttons[i].separator.SetActive(false);
						firstButton = true;
					}
					else
					{
						buttons[i].separator.SetActive(true);
					}
				}
				else
				{
					buttons[i].separator.SetActive(false);
				}
			}
		}
	}
	public virtual void UpdateButton(GUIHierarchyWindowTextGameButton button)
	{
		UpdateButton(button, false);
	}
	public virtual void UpdateButton(GUIHierarchyWindowTextGameButton button, bool force)
	{
		// The button keeps its own copy of the last state it applied. A restyle happens only when
		// the game state differs from that copy, or when force is set (DoSetMode uses force).
		if(button.textGameButton.state != button.GetTextGameButtonState() || force)
		{
			// Saving the state first means the next frame sees no change and skips the restyle.
			button.SetTextGameButtonState(button.textGameButton.state);
		
			switch(button.GetTextGameButtonState())
			{
				case TextGameButtonState.None:
					
					// None and Wrong both clear the background image and differ only in font
					// style. Selected shows the highlight image.
					button.SetEmptyImage(true);
					button.label.SetFontData(new GUIFontDatabaseItem(manager.guiFontDatabase.GetFontData("Text Game Button Normal")));
				
				break;
				
				case TextGameButtonState.Selected:
				
					button.SetImageData(manager.GetImageData("GUI Window Button Highlight"));
					button.SetEmptyImage(false);
					button.label.SetFontData(new GUIFontDatabaseItem(manager.guiFontDatabase.GetFontData("Text Game Button Selected")));
					
				break;
				
				case TextGameButtonState.Wrong:
				
					button.SetEmptyImage(true);
					button.label.SetFontData(new GUIFontDatabaseItem(manager.guiFontDatabase.GetFontData("Text Game Button Wrong")));
					
				break;
			}
			
			// A new font or image can change the button's size, so its layout is rebuilt right
			// away.
			button.ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType.None);
		}
	}
	
	//--[initialization methods]---------------------------
	public override bool InitializationRequirementsMet()
	{
		// Initialization runs once. After that, `initialized` blocks any repeat.
		return (!initialized);
	}
	public override bool ReadyToInitialize()
	{
		return (InitializationAllowed() && InitializationRequirementsMet());
	}
	public override void Initialize()
	{
		base.Initialize();
		
		// buttonsWrapper must be registered before UpdateContent builds buttons inside it.
		AddHierarchyElement(buttonsWrapper);
		
		//--[update content]-----------
		UpdateContent();
	}
	/// <summary>
	/// Connects the kTextGameWindow component on the custom window in both directions.
	/// OnButtonClick forwards every click to textGameWindow, so it must be set before clicks
	/// arrive.
	/// </summary>
	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();
		
		if(customWindow != null)
		{
			textGameWindow = customWindow.gameObject.GetComponent<kTextGameWindow>();
			
			if(textGameWindow != null)
			{
				textGameWindow.SetGUIHierarchyWindowTextGame(this);
			}
		}
	}
	public override void InitializeHierarchy()
	{
		// These style names are assigned before the base hierarchy is built.
		evaluateLabelStyle = "Text Game Evaluation Label";
		restartLabelStyle = "Text Game Restart Button";
	
		base.InitializeHierarchy();
			
		//--[wrappers]-----------
		//--[body content]---------
		bodyContent.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		bodyContent.layoutGroupSettings.childForceExpandWidth = true;
		// Children of the body stretch to the full width.
		bodyContent.SetVerticalLayoutGroup(bodyContent.layoutGroupSettings);
		
		//--[footer]--------
		footerLayoutGroupSettings = footer.GetBaseVerticalLayoutGroup();
		// Footer padding is left 5, right 5, top 3, bottom 2.
		footerLayoutGroupSettings.padding = new RectOffset(5, 5, 3, 2);
		
		//--[buttons wrapper]-------
		if(buttonsWrapper == null)
		{
			// The wrapper is created only when none was assigned. It sits inside quizWrapper.
			buttonsWrapper = manager.CreateGUIHierarchyElement("buttonsWrapper", quizWrapper.transform);
		}
		
		buttonsWrapper.contentSizeFitter = buttonsWrapper.gameObject.AddComponent<ContentSizeFitter>();
		buttonsWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
		// The wrapper's height follows its children, so it grows and shrinks with the visible
		// buttons.
		buttonsWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		
		buttonsWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		buttonsWrapper.layoutGroupSettings.childForceExpandWidth = true;
		buttonsWrapper.SetVerticalLayoutGroup(buttonsWrapper.layoutGroupSettings);
		
		//--[button clone wrapper parent]-----------
		if(buttonCloneWrapperParent == null)
		{
			buttonCloneWrapperParent = manager.CreateGUIHierarchyElement("buttonCloneWrapperParent", bodyContent.transform);
		}
		
		buttonCloneWrapperParent.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// ignoreLayout keeps this element out of bodyContent's vertical layout, so it takes no
		// space in the list.
		buttonCloneWrapperParent.layoutElementSettings.ignoreLayout = true;
		buttonCloneWrapperParent.SetLayoutElement(buttonCloneWrapperParent.layoutElementSettings);
		buttonCloneWrapperParent.CreateRectTransformData(TextAnchor.MiddleCenter, new Vector2(0.0f, 0.0f));
		
		// The Image is added disabled and the Mask hides its own graphic. Nothing is drawn until
		// these are turned on.
		buttonCloneWrapperImage = buttonCloneWrapperParent.gameObject.AddComponent<Image>();
		buttonCloneWrapperImage.enabled = false;
		
		buttonCloneWrapperMask = buttonCloneWrapperParent.gameObject.AddComponent<Mask>();
		buttonCloneWrapperMask.showMaskGraphic = false;
		buttonCloneWrapperMask.enabled = false;
		
		//--["clone" buttons wrapper]-------
		if(buttonCloneWrapper == null)
		{
			// The clone wrapper sits directly under the window canvas (the manager's canvas when the
			// layout has no separate window canvas), outside the scroll content. Its alpha follows
			// the window visibility each frame in Update.
			buttonCloneWrapper = manager.CreateGUIHierarchyElement("buttonCloneWrapper", windowCanvas != null ? windowCanvas.transform : manager.canvas.transform);
		}
		
		// Centre anchor at zero offset.
		buttonCloneWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, new Vector2(0.0f, 0.0f));
		
		// The CanvasGroup is added only once, so repeated setup reuses it.
		if(buttonCloneWrapperCanvasGroup == null)
		{
			buttonCloneWrapperCanvasGroup = buttonCloneWrapper.gameObject.AddComponent<CanvasGroup>();
		}
		
		buttonCloneWrapperCanvasGroup.alpha = visibility;
		
		//--[icons wrapper]---------
		if(iconsWrapper != null)
		{
			// The icons row in the header gets no padding.
			iconsWrapper.layoutGroupSettings = iconsWrapper.GetBaseHorizontalLayoutGroup();
			iconsWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
		}
		
		//--[help button]-------
		if(!helpButtonPadding == true)
		{
			helpButtonPadding = manager.CreateGUIHierarchyElement("helpButtonPadding", headerContentRight.rectTransform);
			headerContentRightChildren = headerContentRightChildren.Concat<GUIHierarchyElement>(new GUIHierarchyElement[] { helpButtonPadding } ).ToArray();
		}
		
		helpButtonPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		// Two units of right padding. paddingMirror is set so the layout settings can mirror it.
		helpButtonPadding.layoutGroupSettings.padding = new RectOffset(0, 2, 0, 0);
		helpButtonPadding.layoutGroupSettings.paddingMirror = true;
		helpButtonPadding.SetHorizontalLayoutGroup(helpButtonPadding.layoutGroupSettings);
		
		// The shared contentSizeFitter field is reassigned here. It ends up pointing at the last
		// padding element it was set on.
		contentSizeFitter = helpButtonPadding.gameObject.AddComponent<ContentSizeFitter>();
		contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
		
		if(!helpButton == true)
		{
			// A new help button starts with the "Disabled" image, which DoSetHelpButtonState uses
			// for the true state.
			helpButton = manager.CreateGUIHierarchyButton("helpButton", helpButtonPadding.transform, "GUI Text Game Help Button Disabled");
		}
		else
		{
			// A help button assigned beforehand is moved under its padding element instead of
			// being recreated.
			helpButton.SetParent((RectTransform)helpButtonPadding.transform);
		}
		
		layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// The help button has a fixed size of 26 by 26.
		layoutElementSettings.minWidth = 26.0f;
		layoutElementSettings.minHeight = 26.0f;
		layoutElementSettings.preferredWidth = 26.0f;
		layoutElementSettings.preferredHeight = 26.0f;
		
		helpButton.SetLayoutElement(layoutElementSettings);
		
		// Clicks on this button come back to OnButtonClick on this object.
		helpButton.SetClickCallbackObject(this.gameObject);
		
		//--[window mode button]-------
		if(!windowModeButtonPadding == true)
		{
			windowModeButtonPadding = manager.CreateGUIHierarchyElement("windowModeButtonPadding", headerContentRight.rectTransform);
			headerContentRightChildren = headerContentRightChildren.Concat<GUIHierarchyElement>(new GUIHierarchyElement[] { windowModeButtonPadding } ).ToArray();
		}
		
		windowModeButtonPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		// Negative right padding.
		windowModeButtonPadding.layoutGroupSettings.padding = new RectOffset(0, -4, 0, 0);
		windowModeButtonPadding.layoutGroupSettings.paddingMirror = true;
		windowModeButtonPadding.SetHorizontalLayoutGroup(windowModeButtonPadding.layoutGroupSettings);
		
		contentSizeFitter = windowModeButtonPadding.gameObject.AddComponent<ContentSizeFitter>();
		contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
		
		if(!windowModeButton == true)
		{
			// A new mode button starts with the "Compact" image, which DoSetMode shows while the
			// window is in Full mode.
			windowModeButton = manager.CreateGUIHierarchyButton("windowModeButton", windowModeButtonPadding.transform, "GUI Text Game Window Button Compact");
		}
		else
		{
			windowModeButton.SetParent((RectTransform)windowModeButtonPadding.transform);
		}
		
		layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		layoutElementSettings.minWidth = 26.0f;
		layoutElementSettings.minHeight = 26.0f;
		layoutElementSettings.preferredWidth = 26.0f;
		layoutElementSettings.preferredHeight = 26.0f;
		
		windowModeButton.SetLayoutElement(layoutElementSettings);
		
		windowModeButton.SetClickCallbackObject(this.gameObject);
		
		//--[header rect transform order]---------
		GUIHierarchyElementRectTransformOrder headerContentRightRectTransformOrder = new GUIHierarchyElementRectTransformOrder();
		headerContentRightRectTransformOrder.elements = new GUIHierarchyElement[0];
		
		headerContentRightRectTransformOrder.elements = headerContentRightRectTransformOrder.elements.Concat<GUIHierarchyElement>(new GUIHierarchyElement[] { helpButtonPadding } ).ToArray();
		headerContentRightRectTransformOrder.elements = headerContentRightRectTransformOrder.elements.Concat<GUIHierarchyElement>(new GUIHierarchyElement[] { windowModeButtonPadding } ).ToArray();
			
		AddRectTransformOrder(headerContentRightRectTransformOrder);
		
		//--[body content]-----------
		//--[evaluate label wrapper]-------
		evaluateLabelWrapper.layoutGroupSettings = evaluateLabelWrapper.GetBaseHorizontalLayoutGroup();
		// Vertical padding of 55 above and 60 below the evaluation label.
		evaluateLabelWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 55, 60);
		evaluateLabelWrapper.SetHorizontalLayoutGroup(evaluateLabelWrapper.layoutGroupSettings);
		
		//--[window scroll rect]---------
		windowScrollRect.contentWrapper.layoutGroupSettings = windowScrollRect.contentWrapper.GetBaseVerticalLayoutGroup();
		// The scroll content has no top or bottom padding, so the list touches both edges.
		windowScrollRect.contentWrapper.layoutGroupSettings.padding.top = 0;
		windowScrollRect.contentWrapper.layoutGroupSettings.padding.bottom = 0;
	}
	
	//--[setup methods]---------------------------
	public override void SetupEvaluateLabelWrapper(bool scoreGoodEnough)
	{
	}
	
	//--[sprite methods]---------------------------
	public override void UpdateSprite()
	{
		base.UpdateSprite();
	}
	/// <summary>
	/// Also switches the clone object of each button. Every entry in buttons needs its clone
	/// assigned.
	/// </summary>
	public override void SetActive(bool _active)
	{
		//--[inherited methods]-------
		base.SetActive(_active);
		
		//--[buttons]-------------------
		int i = 0;
		
		for(i = 0; i < buttons.Length; i ++)
		{
			buttons[i].clone.gameObject.SetActive(_active);
		}
	}
	
	//--[hierarchy methods]---------------------------
	public override void SetManager(GUIHierarchyManager _manager)
	{
		// Stores the manager, then runs the parameterless setup chain.
		manager = _manager;
		SetManager();
	}
	public override void SetManager()
	{
		//--[inherited methods]-------------
		base.SetManager();
	}
	
	//--[auto layout methods]---------------------------
	public override void SetupAutoLayout()
	{
		//--[inherited methods]-------
		base.SetupAutoLayout();
	}
	public override void UpdateAutoLayout()
	{
		//--[inherited methods]-------
		base.UpdateAutoLayout();
	}
	public override void UpdateMaxWidth()
	{
		//--[inherited methods]-------
		base.UpdateMaxWidth();
		
		//--[buttons]------------------
		int i = 0;
		
		// Each label is limited to the scroll rect's width minus the button's left and right
		// padding. Example: a 300-wide scroll rect and padding of 5 + 5 give a label maximum of
		// 290.
		for(i = 0; i < buttons.Length; i++)
		{
			if(buttons[i] != null && buttons[i].label != null)
			{
				// The button's HorizontalLayoutGroup is looked up once and then cached on the
				// button.
				if(buttons[i].horizontalLayoutGroup == null)
				{
					buttons[i].horizontalLayoutGroup = buttons[i].GetComponent<HorizontalLayoutGroup>();
				}
				
				buttonPadding = buttons[i].horizontalLayoutGroup.padding.left + buttons[i].horizontalLayoutGroup.padding.right;
			
				buttons[i].label.SetMaxWidth((windowScrollRect.rectTransform.rect.width - buttonPadding));
				buttons[i].label.UpdateLabelLayoutElement();
			}
		}
	}
	public override void LateUpdateAutoLayout()
	{
		//--[inherited methods]-------
		base.LateUpdateAutoLayout();
		
		// The height is recomputed after every late layout pass, once child sizes are settled.
		UpdateHeight();
	}
	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
	{
		//--[inherited methods]-------
		base.ForceUpdateAutoLayout(changeType);
	}
	public override void UpdateLayoutOrientation()
	{
		//--[inherited methods]-------
		base.UpdateLayoutOrientation();
	}
	
	//--[content methods]---------
	public override void StartContentChange()
	{
		//--[inherited methods]-------
		base.StartContentChange();
	}
	public override void DoContentChange()
	{
		//--[inherited methods]-------
		base.DoContentChange();
	}
	/// <summary>
	/// Rebuilds the list from newButtons. Existing slots are reused in order, extra buttons are
	/// appended, and the final order is shuffled.
	/// </summary>
	public override void UpdateContent()
	{		
		//--[inherited methods]-------
		base.UpdateContent();
		
		//--[mark old buttons as done]--------------
		int i = 0;
		
		for(i = 0; i < buttons.Length; i++)
		{
			// Items that were used become done, which hides them in UpdateButtons. The UI button
			// itself is always marked done here. AddButton clears that flag on each slot it
			// reuses.
			if(buttons[i].textGameButton.textGameItem.used)
			{
				buttons[i].textGameButton.textGameItem.done = true;
			}
			
			buttons[i].done = true;
		}
			
		// Restarts the inherited window update countdown after the list changes.
		updateWindowCountdown = updateWindowCountdownStart;
		
		//--[create buttons for new text game]-------------------------------
		buttonIndex = 0;
		
		// Indexes start at 0 and rise by one, so AddButton either reuses slot i or appends exactly
		// at the end. Example: with 5 slots and 3 queued answers, slots 0 to 2 are reused and
		// slots 3 and 4 keep their done flags.
		for(i = 0; i < newButtons.Length; i++)
		{
			AddButton(buttonIndex, newButtons[i]);
			buttonIndex ++;
		}
		
		RandomizeButtons();
	}
	public override void EndContentChange()
	{
		//--[inherited methods]-------
		base.EndContentChange();
	}
	
	//--[window methods]---------------------------
	public override kWindow GetWindowSource()
	{
		return this.gameObject.GetComponent<kTextGameWindow>();
	}
	
	//--[button methods]---------------------------
	public virtual void AddButton(int index, TextGameButton textGameButton)
	{
		// A reused slot gets the new answer's raw label text and is shown. Its flags are reset,
		// and its cached state is set to None, so UpdateButton restyles it as soon as the game
		// state differs.
		if(index < buttons.Length)
		{
			buttons[index].textGameButton = textGameButton;
			
			buttons[index].SetLabelText(textGameButton.textGameItem.label.GetRawText());
			buttons[index].gameObject.SetActive(true);
			
			buttons[index].used = false;
			buttons[index].done = false;
			buttons[index].textGameButton.textGameItem.done = false;
			
			buttons[index].SetTextGameButtonState(TextGameButtonState.None);
		}
		else
		{
			// Appends a newly created, non-clone button. It gets its own wrapper and separator.
			buttons = buttons.Concat<GUIHierarchyWindowTextGameButton>(new GUIHierarchyWindowTextGameButton[] { CreateButton(textGameButton) } ).ToArray();
		}
	}
	/// <summary>
	/// Shuffles display order by position, not by the buttons array. Each button keeps its array
	/// index, and buttonIndexes[i] becomes the sibling position of button i's wrapper.
	/// </summary>
	public virtual void RandomizeButtons()
	{
		int i = 0;
		int temp = 0;
		
		buttonIndexes = new int[0];
		
		int swapIdx = 0;
		
		//--[create index object]--------
		for(i = 0; i < buttons.Length; i++)
		{
			buttonIndexes = buttonIndexes.Concat<int>(new int[] { i } ).ToArray();
		}
		
		//--[iterate index order]-------
		for(i = 0; i < buttons.Length; i++)
		{
			// Unity's integer Random.Range excludes the maximum, so swapIdx is always a valid
			// index from 0 to Length - 1.
			swapIdx = Random.Range(0, buttons.Length);
		
			temp = buttonIndexes[i];
			buttonIndexes[i] = buttonIndexes[swapIdx];
			buttonIndexes[swapIdx] = temp;
		}
		
		//--[update order]-------------
		for(i = 0; i < buttons.Length; i++)
		{
			// The wrapper is renamed after its display position, then moved there among its
			// siblings.
			buttons[i].buttonWrapper.gameObject.name = buttonIndexes[i] + "_buttonWrapper";
			buttons[i].buttonWrapper.SetSiblingIndex(buttonIndexes[i]);
		}
	}
	public virtual GUIHierarchyWindowTextGameButton CreateButton(TextGameButton textGameButton)
	{
		return CreateButton(textGameButton, false);
	}
	
	/// <summary>
	/// A normal button gets its own vertical wrapper under buttonsWrapper and a 1-unit separator
	/// below it. A clone goes straight into buttonsWrapper with no separator, and its buttonWrapper
	/// is buttonsWrapper itself.
	/// </summary>
	public virtual GUIHierarchyWindowTextGameButton CreateButton(TextGameButton textGameButton, bool clone)
	{
		GUIHierarchyElement buttonWrapperGet = null;
		
		if(!clone)
		{
			//--[button wrapper]--------
			GUIHierarchyElement buttonWrapper = manager.CreateGUIHierarchyElement("buttonWrapper", buttonsWrapper.transform);
			
			buttonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			buttonWrapper.layoutGroupSettings.childForceExpandWidth = true;
			buttonWrapper.SetVerticalLayoutGroup(buttonWrapper.layoutGroupSettings);
			
			buttonWrapper.contentSizeFitter = buttonWrapper.gameObject.AddComponent<ContentSizeFitter>();
			buttonWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
			buttonWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
			
			buttonWrapperGet = buttonWrapper;
		}
		else
		{
			buttonWrapperGet = buttonsWrapper;
		}
		
		//--[button]---------------
		GUIHierarchyWindowTextGameButton button = manager.CreateUIElement("button_" + buttons.Length, buttonWrapperGet.transform).gameObject.AddComponent<GUIHierarchyWindowTextGameButton>();
		manager.SetupGUIHierarchyButton(button, "", "");
		
		//--[button content wrapper]-------
		GUIHierarchyElement buttonContentWrapper = manager.CreateGUIHierarchyElement("buttonContentWrapper", button.transform);
		
		buttonContentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		buttonContentWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		buttonContentWrapper.layoutGroupSettings.childForceExpandWidth = true;
		buttonContentWrapper.SetHorizontalLayoutGroup(buttonContentWrapper.layoutGroupSettings);
		
		// A label is created only if the button does not have one yet.
		if(!button.label)
		{
			button.label = manager.CreateGUIHierarchyLabel("buttonLabel", buttonContentWrapper.transform, "Text Game Button Normal");
		}
		
		if(button.label != null)
		{
			button.label.label.SetText(textGameButton.textGameItem.label.GetText());
		}
		
		button.textGameButton = textGameButton;
		
		button.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// Each answer row is at least 45 high, and its height grows with the label.
		button.layoutElementSettings.minHeight = 45.0f;
		
		button.SetLayoutElement(button.layoutElementSettings);
		
		button.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		// 5 units of padding on every side. UpdateMaxWidth subtracts the left and right values
		// from the label width.
		button.layoutGroupSettings.padding = new RectOffset(5, 5, 5, 5);
		button.layoutGroupSettings.paddingMirror = true;
		button.layoutGroupSettings.childForceExpandHeight = true;
		button.SetHorizontalLayoutGroup(button.layoutGroupSettings);
		
		button.contentSizeFitter = button.gameObject.AddComponent<ContentSizeFitter>();
		button.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		button.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
		
		if(!clone)
		{
			button.separator = manager.CreateGUIHierarchyImage(button.name + "_separator", buttonWrapperGet.transform, "GUI Text Game Button Separator");
			
			button.separator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			button.separator.layoutElementSettings.preferredHeight = 1.0f;
		
			button.separator.SetLayoutElement(button.separator.layoutElementSettings);
		}
		
		// Links the button back to this window, routes its clicks to OnButtonClick, and starts it
		// with no background image.
		button.SetGUIHierarchyWindowTextGame(this);
		button.SetClickCallbackObject(this.gameObject);
		button.SetEmptyImage(true);
		
		button.buttonWrapper = buttonWrapperGet;
		
		// Registers the button as a hierarchy element and as a content graphic of the window.
		AddHierarchyElement(button);
		AddContentHierarchyGraphic(button);
		
		return button;
	}
	public virtual void CorrectAnswerClicked(int index)
	{
	}
	public virtual void WrongAnswerClicked(int index)
	{
	}
	
	//--[methods]---------------------------
	public virtual void SetSize(int newWidth, int newHeight)
	{
	}
	/// <summary>
	/// Stores the flag and swaps the help button's image. True shows the "Disabled" image and false
	/// shows the "Enabled" one.
	/// </summary>
	public virtual void SetHelpButtonState(bool _helpButtonState)
	{
		helpButtonState = _helpButtonState;
		DoSetHelpButtonState(_helpButtonState);
	}
	public virtual void SetMode(TextGameWindowMode _mode)
	{
		windowMode = _mode;
		DoSetMode(windowMode);
		
		// Switching mode also reactivates the window and the button clones.
		SetActive(true);
	}
	
	public virtual void AddButton(TextGameButton textGameButton)
	{
		// Only queues the answer. The button appears after the countdown rebuild in Update.
		newButtons = newButtons.Concat<TextGameButton>(new TextGameButton[] { textGameButton } ).ToArray();
		
		//--[update content]-------------
		updateContentCountDown = updateContentCountDownStart;
	}
	/// <summary>
	/// Empties the queue and sets every current item to used and done with state None. The next
	/// UpdateContent retires those items, and UpdateButtons hides any slot that is not reused.
	/// </summary>
	public virtual void ClearButtons()
	{
		int i = 0;
		
		//--[reset arrays]--------------
		newButtons = new TextGameButton[0];
		
		//--[reset buttons]--------------
		for(i = 0; i < buttons.Length; i++)
		{
			buttons[i].textGameButton.state = TextGameButtonState.None;
			buttons[i].textGameButton.textGameItem.done = true;
			buttons[i].textGameButton.textGameItem.used = true;
		}
	}
	public virtual void RemoveButton(TextGameButton button)
	{
	}
	
	/// <summary>
	/// Items are matched by reference. The matching button becomes Selected and every other button,
	/// including Wrong ones, returns to None.
	/// </summary>
	public virtual void SelectButton(TextGameButton button)
	{
		int i = 0;
		
		for(i = 0; i < buttons.Length; i++)
		{
			if(buttons[i].textGameButton.textGameItem == button.textGameItem)
			{
				buttons[i].textGameButton.state = TextGameButtonState.Selected;
			}
			else
			{
				buttons[i].textGameButton.state = TextGameButtonState.None;
			}
		}
	}
	
	public virtual void UnselectButton(TextGameButton button)
	{
	}
	public virtual void UnselectButton()
	{
	}
	
	public virtual void MarkButtonAsWrong(TextGameButton button)
	{
	}
	
	//--[evaluation methods]---------------------------
	public override void SetEvaluation(bool _enabled)
	{
		//--[inherited methods]-------
		base.SetEvaluation(_enabled);
	}
	public virtual void SetEvaluationIndex(int index)
	{
	}
	public virtual void ResetScores()
	{
	}
	public override void SetScores(int _scoreCorrect, int _scoreWrong, int _currentQuestion, int _maxQuestion)
	{
		base.SetScores(_scoreCorrect, _scoreWrong, _currentQuestion, _maxQuestion);
	}
	/// <summary>
	/// showTextures is not used. This overload behaves like the four-argument version.
	/// </summary>
	public virtual void SetScores(int _scoreCorrect, int _scoreWrong, int _currentQuestion, int _maxQuestion, bool showTextures)
	{
		base.SetScores(_scoreCorrect, _scoreWrong, _currentQuestion, _maxQuestion);
	}
	
	//--[texture methods]---------------------------
	public virtual void ResetButtonStates()
	{
	}
	public virtual void SetTexture(Texture2D texture)
	{
	}
	
	//--[additional window methods]---------------------------
	public virtual void DoSetHelpButtonState(bool _helpButtonState)
	{
		// Nothing happens when the help button is missing.
		if(helpButton != null)
		{
			if(_helpButtonState)
			{
				helpButton.SetImageData(manager.GetImageData("GUI Text Game Help Button Disabled"));
			}
			else
			{
				helpButton.SetImageData(manager.GetImageData("GUI Text Game Help Button Enabled"));
			}
		}
	}
	public virtual void DoSetMode(TextGameWindowMode windowMode)
	{
		// The mode button's image shows the mode a click would switch to: Compact shows the "Full"
		// image and Full shows the "Compact" one.
		switch(windowMode)
		{
			case TextGameWindowMode.Compact:
			
				if(windowModeButton != null)
				{
					windowModeButton.SetImageData(manager.GetImageData("GUI Text Game Window Button Full"));
				}
			
			break;
			
			case TextGameWindowMode.Full:
			
				if(windowModeButton != null)
				{
					windowModeButton.SetImageData(manager.GetImageData("GUI Text Game Window Button Compact"));
				}
			
			break;
		}

		int i = 0;
		
		// Forces a restyle of every button, since UpdateButton would otherwise skip buttons whose
		// state has not changed.
		for(i = 0; i < buttons.Length; i++)
		{
			UpdateButton(buttons[i], true);
		}
	}
	
	//--[callback methods]---------------------------
	public override void OnButtonClick(object[] _params)
	{
		base.OnButtonClick(_params);
		
		// Expects the pointer event at index 0 and the clicked GUIHierarchyButton at index 1.
		// Anything else makes these casts throw.
		PointerEventData baseEventData = (PointerEventData)_params[0];
		GUIHierarchyButton tempButton = (GUIHierarchyButton)_params[1];
		
		GUIHierarchyWindowTextGameButton button = tempButton as GUIHierarchyWindowTextGameButton;
		
		// Clicks on answer buttons other than clones go to the game through textGameWindow. A
		// clone click falls through to the header checks below.
		if(button != null && !button.IsClone())
		{
			textGameWindow.DoButtonClick(button.textGameButton);
		}
		else if(tempButton == helpButton)
		{
			// Passes the inverted current flag to the text game window.
			textGameWindow.SetHelpButtonState(!helpButtonState);
		}
		else if(tempButton == evaluateRestartButton)
		{
			// Restart moves the text game to its next round, then resets the help flag and Full
			// mode through the text game window.
			k.textGame.PlayNext();
			textGameWindow.SetHelpButtonState(true);
			textGameWindow.SetMode(TextGameWindowMode.Full);
		}
		else if(tempButton == windowModeButton)
		{
			// Toggles between the two modes. Any other mode value is ignored.
			if(windowMode == TextGameWindowMode.Compact)
			{
				textGameWindow.SetMode(TextGameWindowMode.Full);
			}
			else if(windowMode == TextGameWindowMode.Full)
			{
				textGameWindow.SetMode(TextGameWindowMode.Compact);
			}
		}
	}
}
