/*
 * Builds a top header bar, moves two on-screen 2D texts into it, and runs its buttons.
 * InitializeHierarchy lays out a wrapper, background and overlapping left and right content areas,
 * and adds a CanvasGroup at alpha 0. Update finds the manager if needed and initializes once.
 * After that it clones the right text's label into the right area and creates the title mask,
 * shadow and icon buttons. On a later frame it clones the left text into a logo button inside that
 * mask. Each frame it then fades the bar in, resizes the mask and eases the menu button, and
 * clicks come back through OnButtonClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
[System.Serializable]
public class GUIHierarchySoldarelHeaderManager : GUIHierarchyElement
{
	/// <summary>
	/// When assigned, Awake sets this link to Overlay.
	/// </summary>
	public GUIHierarchyVirtualScreenLink virtualScreenLink;
	public GUIHierarchyElement wrapper;
	public GUIHierarchyImage background;
	public GUIHierarchyElement contentLeft;
	public GUIHierarchyLabel titleLeft;
	public GUIHierarchyElement contentRight;
	public GUIHierarchyLabel titleRight;
	public TemplateEvent returnButtonEvent;
	public TemplateEvent menuButtonOnEvent;
	public TemplateEvent menuButtonOffEvent;
	public EventGUI vehicleSelectEventGUI;
	public TemplateEvent exitButtonEvent;
	public GUIHierarchyButton buttonLeft;
	public GUIHierarchyButton buttonExit;
	public GUIHierarchyButton buttonReplay;
	public GUIHierarchyButton buttonText;
	public GUIHierarchyButton buttonMenu;
	public GUIHierarchyElement buttonMenuWrapper;

	/// <summary>
	/// Source texts: each label is cloned into the header once, and the source is then hidden.
	/// </summary>
	public kText2D textLeft;
	public kText2D textRight;
	/// <summary>
	/// Set once the matching clone exists, so each capture block runs a single time.
	/// </summary>
	bool textLeftCaptured = false;
	bool textRightCaptured = false;

	/// <summary>
	/// haveWindowEnabled is recomputed every Update, and haveWindowDisabledTimer counts the seconds
	/// for which no window in kWindowManager has been enabled.
	/// </summary>
	bool haveWindowEnabled = false;
	/// <summary>
	/// Written only through SetOnAppropriateCamera; combined with the absence of a camera
	/// transition, it decides whether the menu button should show.
	/// </summary>
	bool onAppropriateCamera = false;
	bool menuButtonVisible = false;
	float haveWindowDisabledTimer = 0f;

	/// <summary>
	/// Target (0 or 1) that buttonMenu.visibility eases toward each frame.
	/// </summary>
	float buttonMenuVisibility = 0;

	public SoldarelHeaderManager soldarelHeaderManager;

	/// <summary>
	/// Wrapper height used in InitializeHierarchy; shadowLerpSpeed scales how fast the title shadow
	/// fades; rightShadowScale is recomputed in UpdateTitleMask.
	/// </summary>
	float height = 50f;
	float shadowLerpSpeed = 10f;
	float rightShadowScale;

	UnityEngine.UI.LayoutElement buttonLeftLayoutElement = null;

	/// <summary>
	/// Created in the right-title capture block; the left-title capture waits until it exists.
	/// </summary>
	GUIHierarchyMask titleMask;
	GUIHierarchyImage titleShadow;

	SoldarelText2DManager soldarelText2DManager = null;

	/// <summary>
	/// Mirrors buttonText's active state; it is set true when that button is created already
	/// active.
	/// </summary>
	bool buttonTextState = false;

	/// <summary>
	/// Awake runs the SoldarelText2DManager lookup only once; the result may be null, and
	/// OnButtonClick checks for that.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		if(virtualScreenLink != null)
		{
			virtualScreenLink.type = GUIHierarchyVirtualScreenLinkType.Overlay;
		}

		soldarelText2DManager = GameObject.FindObjectOfType<SoldarelText2DManager>();
	}

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();

		// Does nothing until the mask and the replay, exit and logo buttons exist.
		UpdateTitleMask();
		// buttonText's active state follows kGlobals.textsVisible every frame; checking activeSelf
		// first avoids a SetActive call when nothing changes.
		if(buttonText != null)
		{
			if(kGlobals.textsVisible && buttonText.gameObject.activeSelf == false)
			{
				buttonText.gameObject.SetActive(true);
			}

			if(kGlobals.textsVisible == false && buttonText.gameObject.activeSelf == true)
			{
				buttonText.gameObject.SetActive(false);
			}
		}

		// Fallback for when SetManager was never called; InitializationRequirementsMet needs a
		// manager.
		if(manager == null)
		{
			manager = GameObject.FindObjectOfType<GUIHierarchyManager>();
		}

		// Initialize is called again every frame for as long as initialized stays false.
		if(initialized == false)
		{
			Initialize();
		}

		if(initialized == true)
		{

			// titleMask exists only after the right-title block has run, so the left title is
			// always captured on a later frame than the right one.
			if(textLeftCaptured == false && textLeft != null && titleMask != null && textLeft.GetGUIHierarchyText2D() != null && textLeft.GetGUIHierarchyText2D().IsInitialized() == true)
			{
				// The clone takes over display: the source's label field is pointed at the clone's
				// label, and the text check further down re-renders the clone whenever that
				// label's text differs from what is shown.
				titleLeft = GameObject.Instantiate(textLeft.GetGUIHierarchyText2D().textButton.label);
				titleLeft.SetManager(manager);
				// Wrapping is capped at the header width, so a long title breaks onto new lines
				// instead of spilling sideways.
				titleLeft.fontData.horizontalOverflow = HorizontalWrapMode.Wrap;
				titleLeft.SetMaxWidth(rectTransform.rect.width);

				if(buttonLeft == null)
				{
					// Logo button inside the title mask: 90x25 icon, 20 px right padding, minimum
					// width 444. UpdateTitleMask also reads that 444 to decide the shadow's fade.
					buttonLeft = manager.CreateGUIHierarchyButton("buttonLeft", titleMask.rectTransform, "", "Soldarel Logo");
					buttonLeft.SetClickCallbackObject(this.gameObject);
					buttonLeft.Initialize();
					buttonLeft.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
					buttonLeft.icon.layoutElementSettings.minWidth = 90;
					buttonLeft.icon.layoutElementSettings.minHeight = 25;
					buttonLeft.icon.SetLayoutElement(buttonLeft.icon.layoutElementSettings);
					buttonLeft.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
					buttonLeft.layoutGroupSettings.childForceExpandHeight = true;
					buttonLeft.SetHorizontalLayoutGroup(buttonLeft.layoutGroupSettings);
					buttonLeft.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
					buttonLeft.iconPadding.layoutGroupSettings.padding = new RectOffset(0, 20, 0, 0);
					buttonLeft.iconPadding.layoutGroupSettings.paddingMirror = true;
					buttonLeft.iconPadding.SetHorizontalLayoutGroup(buttonLeft.iconPadding.layoutGroupSettings);
					buttonLeft.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
					buttonLeft.layoutElementSettings.minWidth = 444;
					buttonLeft.SetLayoutElement(buttonLeft.layoutElementSettings);
				}

				titleLeft.rectTransform.SetParent(buttonLeft.rectTransform);
				titleLeft.rectTransform.localScale = Vector3.one;

				textLeft.GetGUIHierarchyText2D().textButton.label.label = titleLeft.label;
				titleLeft.visibility = 1;
				titleLeft.text.enabled = true;
				// Hides the source so the title appears only in the header.
				textLeft.visible = false;

				textLeftCaptured = true;
			}

			if(textRightCaptured == false && textRight != null && textRight.GetGUIHierarchyText2D() != null && textRight.GetGUIHierarchyText2D().IsInitialized() == true)
			{
				titleRight = GameObject.Instantiate(textRight.GetGUIHierarchyText2D().textButton.label);
				titleRight.SetManager(manager);

				// The right title sits directly in contentRight, next to the icon buttons created
				// below.
				titleRight.rectTransform.SetParent(contentRight.rectTransform);
				titleRight.rectTransform.localScale = Vector3.one;

				textRight.GetGUIHierarchyText2D().textButton.label.label = titleRight.label;
				titleRight.visibility = 1;
				titleRight.text.enabled = true;
				textRight.visible = false;

				textRightCaptured = true;

				if(!titleMask)
				{
					titleMask = manager.CreateGUIHierarchyMask("titleMask", contentLeft.transform);
				}

				// Reuses this element's own layoutGroupSettings field to hold the settings applied
				// to the mask.
				layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
				layoutGroupSettings.childAlignmentMirror = true;
				titleMask.SetHorizontalLayoutGroup(layoutGroupSettings);
				titleMask.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
				titleMask.layoutElementSettings.minWidth = 0;
				// 400 is only a starting value; UpdateTitleMask replaces it every frame with the
				// width left over by the right-hand buttons.
				titleMask.layoutElementSettings.preferredWidth = 400;
				titleMask.layoutElementSettings.flexibleHeight = 1;
				titleMask.SetLayoutElement(titleMask.layoutElementSettings);

				if(!titleShadow)
				{
					titleShadow = manager.CreateGUIHierarchyImage("titleShadow", titleMask.transform, "GUI Tool Bar Shadow");
				}

				// The 48 px shadow is anchored to the mask's right edge and ignores layout, so it
				// lies over the end of the title; a CanvasGroup is found or added so the shadow
				// has one.
				titleShadow.CreateRectTransformData(TextAnchor.MiddleRight, new Vector2(48, 0));
				titleShadow.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
				titleShadow.layoutElementSettings.ignoreLayout = true;
				titleShadow.SetLayoutElement(titleShadow.layoutElementSettings);
				titleShadow.canvasGroup = titleShadow.gameObject.GetComponent<CanvasGroup>();
				if(titleShadow.canvasGroup == null)
				{
					titleShadow.canvasGroup = titleShadow.gameObject.AddComponent<CanvasGroup>();
				}

				// The texts toggle starts in the active state, matching buttonTextState = true.
				if(buttonText == null)
				{
					buttonText = manager.CreateGUIHierarchyButton("buttonText", contentRight.rectTransform, "", "GUI Tool Button Icon Texts");
					buttonText.SetClickCallbackObject(this.gameObject);
					buttonText.Initialize();
					buttonText.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
					buttonText.icon.layoutElementSettings.minWidth = 32;
					buttonText.icon.layoutElementSettings.minHeight = 32;
					buttonText.icon.SetLayoutElement(buttonText.icon.layoutElementSettings);
					buttonText.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
					buttonText.layoutGroupSettings.childForceExpandHeight = true;
					buttonText.SetHorizontalLayoutGroup(buttonText.layoutGroupSettings);
					buttonText.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
					buttonText.iconPadding.layoutGroupSettings.padding = new RectOffset(4, 4, 0, 0);
					buttonText.iconPadding.layoutGroupSettings.paddingMirror = true;
					buttonText.iconPadding.SetHorizontalLayoutGroup(buttonText.iconPadding.layoutGroupSettings);		

					buttonText.SetActiveState(true);
					buttonTextState = true;
				}

				// The replay and exit buttons use the same 32x32 icon and 4 px side padding as the
				// texts toggle.
				if(buttonReplay == null)
				{
					buttonReplay = manager.CreateGUIHierarchyButton("buttonReplay", contentRight.rectTransform, "", "Soldarel Replay");
					buttonReplay.SetClickCallbackObject(this.gameObject);
					buttonReplay.Initialize();
					buttonReplay.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
					buttonReplay.icon.layoutElementSettings.minWidth = 32;
					buttonReplay.icon.layoutElementSettings.minHeight = 32;
					buttonReplay.icon.SetLayoutElement(buttonReplay.icon.layoutElementSettings);
					buttonReplay.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
					buttonReplay.layoutGroupSettings.childForceExpandHeight = true;
					buttonReplay.SetHorizontalLayoutGroup(buttonReplay.layoutGroupSettings);
					buttonReplay.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
					buttonReplay.iconPadding.layoutGroupSettings.padding = new RectOffset(4, 4, 0, 0);
					buttonReplay.iconPadding.layoutGroupSettings.paddingMirror = true;
					buttonReplay.iconPadding.SetHorizontalLayoutGroup(buttonReplay.iconPadding.layoutGroupSettings);
				}

				if(buttonExit == null)
				{
					buttonExit = manager.CreateGUIHierarchyButton("buttonExit", contentRight.rectTransform, "", "Soldarel Exit");
					buttonExit.SetClickCallbackObject(this.gameObject);
					buttonExit.Initialize();
					buttonExit.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
					buttonExit.icon.layoutElementSettings.minWidth = 32;
					buttonExit.icon.layoutElementSettings.minHeight = 32;
					buttonExit.icon.SetLayoutElement(buttonExit.icon.layoutElementSettings);
					buttonExit.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
					buttonExit.layoutGroupSettings.childForceExpandHeight = true;
					buttonExit.SetHorizontalLayoutGroup(buttonExit.layoutGroupSettings);
					buttonExit.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
					buttonExit.iconPadding.layoutGroupSettings.padding = new RectOffset(4, 4, 0, 0);
					buttonExit.iconPadding.layoutGroupSettings.paddingMirror = true;
					buttonExit.iconPadding.SetHorizontalLayoutGroup(buttonExit.iconPadding.layoutGroupSettings);	
				}

				// The 65 px menu wrapper is anchored right and ignores layout; Update later moves
				// it out of contentRight.
				if(buttonMenuWrapper == null)
				{
					buttonMenuWrapper = manager.CreateGUIHierarchyElement("buttonMenuWrapper", contentRight.transform);
				}
				
				buttonMenuWrapper.CreateRectTransformData(TextAnchor.MiddleRight, new Vector2(65, 0));
				buttonMenuWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				buttonMenuWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
				buttonMenuWrapper.layoutGroupSettings.paddingMirror = true;
				buttonMenuWrapper.SetHorizontalLayoutGroup(buttonMenuWrapper.layoutGroupSettings);

				buttonMenuWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
				buttonMenuWrapper.layoutElementSettings.ignoreLayout = true;
				buttonMenuWrapper.SetLayoutElement(buttonMenuWrapper.layoutElementSettings);
	
				// The menu button is built only when vehicleSelectEventGUI is assigned, and it
				// starts hidden at visibility 0 until Update eases it in.
				if(buttonMenu == null && vehicleSelectEventGUI != null)
				{
					buttonMenu = manager.CreateGUIHierarchyButton("buttonMenu", buttonMenuWrapper.rectTransform, "", "Soldarel Menu");
					buttonMenu.SetClickCallbackObject(this.gameObject);
					buttonMenu.Initialize();
					buttonMenu.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
					buttonMenu.icon.layoutElementSettings.minWidth = 48;
					buttonMenu.icon.layoutElementSettings.minHeight = 48;
					buttonMenu.icon.SetLayoutElement(buttonMenu.icon.layoutElementSettings);
					buttonMenu.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
					buttonMenu.SetHorizontalLayoutGroup(buttonMenu.layoutGroupSettings);
					buttonMenu.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
					buttonMenu.iconPadding.layoutGroupSettings.padding = new RectOffset(4, 4, 0, 0);
					buttonMenu.iconPadding.layoutGroupSettings.paddingMirror = true;
					buttonMenu.iconPadding.SetHorizontalLayoutGroup(buttonMenu.iconPadding.layoutGroupSettings);	

					buttonMenu.visibility = 0;
				}
			}
		}

		// Re-renders a title only when the label's text and the displayed text differ.
		if(titleLeft != null && titleLeft.label.GetText() != titleLeft.text.text)
		{
			titleLeft.UpdateText();
		}

		if(titleRight != null && titleRight.label.GetText() != titleRight.text.text)
		{
			titleRight.UpdateText();
		}	

		// Fade-in starts only once both titles are captured: alpha goes up from the 0 set in
		// InitializeHierarchy by deltaTime each frame, so it reaches 1 after about one second.
		if(textRightCaptured == true && textLeftCaptured == true)
		{
			if(canvasGroup.alpha < 1)
			{
				canvasGroup.alpha = canvasGroup.alpha + Time.deltaTime;
			}
		}

		// Stops at the first non-null enabled window.
		haveWindowEnabled = false;
		for(int i = 0; i < kWindowManager.windows.Length; i++)
		{
			if(kWindowManager.windows[i] != null && kWindowManager.windows[i].enabled == true)
			{
				haveWindowEnabled = true;
				break;
			}
		}

		if(haveWindowEnabled == false)
		{
			haveWindowDisabledTimer += Time.deltaTime;
		}
		else
		{
			haveWindowDisabledTimer = 0;
		}

		// The menu button shows only while on an appropriate camera and no camera transition is
		// running.
		if(onAppropriateCamera == true && k.cameraManager.GetCurrentTransition() == null)
		{
			menuButtonVisible = true;
		}
		else
		{
			menuButtonVisible = false;
		}

		if(buttonMenu != null && vehicleSelectEventGUI != null)
		{
			// The target snaps between 0 and 1. Below, the visibility closes deltaTime*10 of the
			// gap each frame, which is about 17% per frame at 60 fps.
			if(menuButtonVisible == false && buttonMenuVisibility > 0)
			{
				buttonMenuVisibility = 0;
			}

			if(menuButtonVisible == true && buttonMenuVisibility == 0)
			{
				buttonMenuVisibility = 1;
			}

			buttonMenu.visibility = Mathf.Lerp(buttonMenu.visibility, buttonMenuVisibility, Time.deltaTime * 10);
		}


		// Moves the menu wrapper under the first Screen-type virtual screen link. After the move
		// its parent is no longer contentRight, so this runs once. If no such link exists, the
		// FindObjectsOfType search repeats every frame.
		if(buttonMenuWrapper != null && buttonMenuWrapper.transform.parent == contentRight.transform)
		{
			GUIHierarchyVirtualScreenLink[] virtualScreenLinks = GameObject.FindObjectsOfType<GUIHierarchyVirtualScreenLink>();
			for(int i = 0; i < virtualScreenLinks.Length; i++)
			{
				if(virtualScreenLinks[i].type == GUIHierarchyVirtualScreenLinkType.Screen)
				{
					buttonMenuWrapper.transform.SetParent(virtualScreenLinks[i].transform);
					break;
				}
			}
		}

	}

	/// <summary>
	/// Gives the title mask whatever width the right-hand buttons and paddings leave. Example: a
	/// 1000 px header with three 40 px buttons, contentRight right padding 4 and contentLeft left
	/// padding 20 gives 1000-120-4-20 = 856. Negative results are clamped to 0. buttonText is
	/// optional in this sum; the others are required by the guard.
	/// </summary>
	public virtual void UpdateTitleMask()
	{
		if(titleMask && buttonReplay && buttonExit && buttonLeft)
		{
			float w = rectTransform.rect.width;
			if(buttonText != null)
			{
				w -= buttonText.rectTransform.rect.width;
			}

			w -= buttonReplay.rectTransform.rect.width;
			w -=  buttonExit.rectTransform.rect.width;
			w -= contentRight.horizontalLayoutGroup.padding.left;
			w -= contentRight.horizontalLayoutGroup.padding.right;
			w -= contentLeft.horizontalLayoutGroup.padding.left;

			if(titleMask.layoutElement.preferredWidth != w)
			{
				titleMask.layoutElement.preferredWidth = Mathf.Max(0, w);
			}

			if(titleShadow)
			{
				// The shadow fades in as the mask narrows toward the logo's minimum width. With
				// minWidth 444 and a 48 px shadow, a mask of 856 gives (444-856+48)/48 ≈ -7.6,
				// clamped to 0, so the shadow is hidden. A mask of 470 gives 22/48 ≈ 0.46, and a
				// mask of 444 or less gives 1 or more, so the shadow is fully shown.
				rightShadowScale = (buttonLeft.layoutElement.minWidth - titleMask.rectTransform.rect.width + titleShadow.rectTransform.rect.width + 0) / titleShadow.rectTransform.rect.width;

				titleShadow.SetVisibility(Mathf.Lerp(titleShadow.visibility, Mathf.Clamp(rightShadowScale, 0, 1), Time.deltaTime * shadowLerpSpeed));
			}

		}
	}

	/// <summary>
	/// Message-style overload: parameters[0] must be a boxed bool, or the cast throws.
	/// </summary>
	public virtual void SetOnAppropriateCamera(object[] parameters)
	{
		onAppropriateCamera = (bool)parameters[0];
	}

	public virtual void SetOnAppropriateCamera(bool _onAppropriateCamera)
	{
		onAppropriateCamera = _onAppropriateCamera;
	}
	
	/// <summary>
	/// Requires that this element is not yet initialized and that a manager is present.
	/// </summary>
	public override bool InitializationRequirementsMet()
	{
		return (!initialized && manager != null);
	}

	public override bool ReadyToInitialize()
	{
		return (InitializationAllowed() == true && InitializationRequirementsMet() == true);
	}

	/// <summary>
	/// Registers the child elements. Unless they were assigned in the inspector, the titles, mask,
	/// shadow and buttons are still null on the first call, because Update creates them only after
	/// initialization.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		AddHierarchyElement(wrapper);
		AddHierarchyElement(background);
		AddHierarchyElement(contentLeft);
		AddHierarchyElement(titleLeft);
		AddHierarchyElement(contentRight);
		AddHierarchyElement(titleRight);
		AddHierarchyElement(titleMask);
		AddHierarchyElement(titleShadow);
		AddHierarchyElement(buttonMenu);
		AddHierarchyElement(buttonReplay);
		AddHierarchyElement(buttonText);
		AddHierarchyElement(buttonExit);
		AddHierarchyElement(buttonMenuWrapper);
	}

	/// <summary>
	/// Builds the frame: a 50 px wrapper at the top center, a background that ignores layout, and
	/// left and right content areas that both ignore layout and so overlap across the wrapper. The
	/// left area is left-aligned with 20 px left padding; the right area is right-aligned with 4 px
	/// right padding. A new CanvasGroup at alpha 0 keeps the bar invisible until Update fades it
	/// in.
	/// </summary>
	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy();

		if(manager != null)
		{
			if(wrapper == null)
			{
				wrapper = manager.CreateGUIHierarchyElement("wrapper", this.transform);
			}
			
			wrapper.CreateRectTransformData(TextAnchor.UpperCenter, new Vector2(0, height));
			wrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			wrapper.layoutGroupSettings.childAlignment = TextAnchor.LowerCenter;
			wrapper.layoutGroupSettings.childAlignmentMirror = true;
			wrapper.layoutGroupSettings.childForceExpandWidth = true;
			wrapper.SetHorizontalLayoutGroup(wrapper.layoutGroupSettings);

			if(background == null)
			{
				background = manager.CreateGUIHierarchyImage("background", wrapper.transform, "GUI Tool Bar");
			}

			background.CreateRectTransformData(TextAnchor.MiddleCenter, new Vector2(0, 0));
			background.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			background.layoutElementSettings.ignoreLayout = true;
			background.SetLayoutElement(background.layoutElementSettings);
			
			if(contentLeft == null)
			{
				contentLeft = manager.CreateGUIHierarchyElement("contentLeft", wrapper.transform);
			}
			
			contentLeft.CreateRectTransformData(TextAnchor.MiddleCenter, new Vector2(0, 0));
			contentLeft.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			contentLeft.layoutGroupSettings.padding = new RectOffset(20, 0, 0, 4);
			contentLeft.layoutGroupSettings.paddingMirror = true;
			contentLeft.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
			contentLeft.layoutGroupSettings.childAlignmentMirror = true;
			contentLeft.SetHorizontalLayoutGroup(contentLeft.layoutGroupSettings);
			contentLeft.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			contentLeft.layoutElementSettings.ignoreLayout = true;
			contentLeft.SetLayoutElement(contentLeft.layoutElementSettings);
			
			if(contentRight == null)
			{
				contentRight = manager.CreateGUIHierarchyElement("contentRight", wrapper.transform);
			}
			
			contentRight.CreateRectTransformData(TextAnchor.MiddleCenter, new Vector2(0, 0));
			contentRight.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			contentRight.layoutGroupSettings.padding = new RectOffset(0, 4, 0, 4);
			contentRight.layoutGroupSettings.paddingMirror = true;
			contentRight.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
			contentRight.layoutGroupSettings.childAlignmentMirror = true;
			contentRight.SetHorizontalLayoutGroup(contentRight.layoutGroupSettings);
			contentRight.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			contentRight.layoutElementSettings.ignoreLayout = true;
			contentRight.SetLayoutElement(contentRight.layoutElementSettings);

			canvasGroup = this.gameObject.AddComponent<CanvasGroup>();
			canvasGroup.alpha = 0f;
		}	
	}

	/// <summary>
	/// Stores the manager before the base setup runs, so that setup sees it.
	/// </summary>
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

	/// <summary>
	/// _params[0] must be the PointerEventData and _params[1] the clicked button. Each check is
	/// independent, and a click matches at most one button.
	/// </summary>
	public virtual void OnButtonClick(object[] _params)
	{
		PointerEventData pointerEventData = (PointerEventData)_params[0];
		GUIHierarchyButton button = (GUIHierarchyButton)_params[1];
		
		if(button == buttonReplay && returnButtonEvent != null)
		{
			returnButtonEvent.StartEvent();
		}

		if(buttonText != null && button == buttonText)
		{
			// Reads the button's current state, flips it, and tells the text manager the new
			// state.
			buttonTextState = buttonText.GetActiveState();
			buttonText.SetActiveState(!buttonTextState);

			if(soldarelText2DManager != null)
			{
				soldarelText2DManager.SetTextActive(!buttonTextState);
			}
		}

		if(button == buttonMenu && vehicleSelectEventGUI != null)
		{

			// Acts as a toggle: an enabled vehicle-select GUI fires the off event, and a disabled
			// one fires the on event.
			if(vehicleSelectEventGUI.enabled == true)
			{
				if(menuButtonOffEvent != null)
				{
					menuButtonOffEvent.StartEvent();
				}
			}
			else
			{
				if(menuButtonOnEvent != null)
				{
					menuButtonOnEvent.StartEvent();
				}
			}
		}

		// Application.Quit has no effect in the Unity editor.
		if(button == buttonExit)
		{
			Application.Quit();
		}
	}
}
