/*
 * Drives a battle title banner: a texture image with three text labels (center, left and right)
 * laid over it on anchored panels. InitializeHierarchy builds the panels and labels, sizes the
 * banner from the texture's height-to-width ratio, and sets languageChange so that the first
 * Update lays it out. Each Update copies the title's alpha onto the image and recomputes the
 * preferred height from the virtual screen's aspect ratio. After a screen-size or language change,
 * Update applies that height and runs three frames of font fitting through GetOptimalFontSize. The
 * left and right labels share one font size so the two sides stay matched.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class GUIHierarchyBattleTitle : GUIHierarchyImage
{
	public BattleTitle battleTitle;

	public GUIHierarchyElement panelCenter;
	public GUIHierarchyElement panelLeft;
	public GUIHierarchyElement panelRight;

	public GUIHierarchyLabel labelCenter;
	public GUIHierarchyLabel labelLeft;
	public GUIHierarchyLabel labelRight;

	protected GUIHierarchyLayoutDefault layoutDefault;

	/// <summary>
	/// Title texture height over width, set in InitializeHierarchy.
	/// </summary>
	protected float textureAspectRatio;
	protected float virtualScreenBaseAspectRatio;
	protected float lastPreferredHeight;
	protected bool  resetLastPreferredHeight;
	protected float leftOptimalFontSize;
	protected float rightOptimalFontSize;
	protected float leftRightOptimalFontSize;
	protected float currentPreferredHeight;
	/// <summary>
	/// Counts the font-fitting passes still to run; a resolution or language change sets it to 3,
	/// and each Update with layout settings runs one pass and decrements it.
	/// </summary>
	protected int   updateNeeded;
	protected bool  resolutionChange;
	protected bool  languageChange;
	/// <summary>
	/// Holds the last seen Screen width and height; it starts at zero, so the first comparison
	/// normally registers a change.
	/// </summary>
	protected Vector2 screenSize;

	/// <summary>
	/// Keeps the intermediate values of the most recent GetOptimalFontSize call; each call writes
	/// only the pair for the branch it took.
	/// </summary>
	public    float parentHeight;
	public    float labelHeight;
	public    float parentWidth;
	public    float labelWidth;
	public    float calculatedFontSize;

	public override void Awake()   { base.Awake();      }
	public override void Start()   { base.Start();      }

	public override void Update()
	{			
		base.Update ();

		if (battleTitle != null)
		{
			visibility = battleTitle.GetAlpha ();

			// The image is toggled only when visibility crosses zero, so enabled is not reassigned
			// every frame.
			if (visibility == 0f && image.enabled == true) {   
				image.enabled = false;
			}
			if (visibility  > 0f && image.enabled == false) {   
				image.enabled = true;
			}
		}

		// layoutElementSettings is created only in InitializeHierarchy when a title texture
		// exists, so without one no sizing or font fitting runs.
		if (layoutElementSettings != null)
		{	
			// Recomputed every frame so the height tracks the virtual screen: with a texture ratio
			// of 0.25 and a 1920 by 1080 base (about 1.778), the preferred height is about 0.444.
			virtualScreenBaseAspectRatio = (layoutDefault.virtualScreenBase.rectTransform.rect.width + 0f) / layoutDefault.virtualScreenBase.rectTransform.rect.height;
			currentPreferredHeight = textureAspectRatio * virtualScreenBaseAspectRatio;

			// Panels are laid out first so GetOptimalFontSize reads their current rects; repeating
			// over three frames lets each pass start from the font size and preferred text size
			// that the previous pass produced.
			if(updateNeeded > 0)
			{				
				panelCenter.UpdateAutoLayout ();
				panelLeft.UpdateAutoLayout ();
				panelRight.UpdateAutoLayout ();

				if (labelCenter != null && labelLeft != null && labelRight != null)
				{
					labelCenter.fontData.fontSize = (int)GetOptimalFontSize(panelCenter, labelCenter);
					leftOptimalFontSize  = GetOptimalFontSize (panelLeft, labelLeft);
					rightOptimalFontSize = GetOptimalFontSize (panelRight, labelRight);
					// Both side labels take the smaller of their two fits, so the side whose text
					// needs less room does not end up larger than the other.
					leftRightOptimalFontSize = Mathf.Min (leftOptimalFontSize, rightOptimalFontSize);
					labelRight.fontData.fontSize = (int)leftRightOptimalFontSize;
					labelLeft.fontData.fontSize = (int)leftRightOptimalFontSize;
					// fontData holds the computed size; copying it onto each Text component is
					// what changes the rendered size.
					labelRight.text.fontSize = labelRight.fontData.fontSize;
					labelLeft.text.fontSize = labelLeft.fontData.fontSize;
					labelCenter.text.fontSize = labelCenter.fontData.fontSize;
				}
								
				updateNeeded--;			
			}	
			// A change in either screen dimension marks a resolution change; the stored size is
			// updated so the change is handled once.
			if(screenSize.x != Screen.width)
			{
				resolutionChange = true;
				screenSize.x = Screen.width;
			}
			if(screenSize.y != Screen.height)
			{
				resolutionChange = true;
				screenSize.y = Screen.height;
			}

			// The preferred height is applied only on a change, and three font passes are
			// scheduled; because the font block above has already run this frame, the first pass
			// happens on the next Update.
			if (resolutionChange == true || languageChange == true)
			{
				layoutElementSettings.preferredHeight = currentPreferredHeight;
				SetLayoutElement (layoutElementSettings);

				lastPreferredHeight = layoutElementSettings.preferredHeight;
				updateNeeded = 3;
				resolutionChange = false;
				languageChange = false;
			}
		}		

		// This flag is raised by UpdateAutoLayout and handled here, at the end of Update, by
		// setting lastPreferredHeight to -1.
		if(resetLastPreferredHeight == true) 
		{
			lastPreferredHeight = -1f;
			resetLastPreferredHeight = false;
		}
	}

	/// <summary>
	/// Returns a whole-number font size that makes the label's text fill the parent, scaling the
	/// label's current font size by the ratio of available space to the text's preferred size. The
	/// limiting dimension decides: height when the parent is relatively wider than the label,
	/// otherwise width, each less 8 times the manager's skin size. Example: a parent height of
	/// 48.1, skin size 1, and a preferred text height of 20 at size 16 give floor(40.1 / 20 * 16) =
	/// 32. The result is clamped to 2..300, so a zero preferred size with positive available space
	/// yields 300.
	/// </summary>
	public virtual float GetOptimalFontSize(GUIHierarchyElement parent, GUIHierarchyLabel label)
	{
		float parentAspectRatio = (parent.rectTransform.rect.width + 0f) / parent.rectTransform.rect.height;
		float labelAspectRatio  = (label.rectTransform.rect.width  + 0f) / label.rectTransform.rect.height;

		if(parentAspectRatio > labelAspectRatio)
		{
			parentHeight     = parent.rectTransform.rect.height - 8f * manager.skinSize;
			labelHeight      = label.text.preferredHeight;   
			calculatedFontSize = Mathf.Floor((parentHeight / labelHeight) * label.text.fontSize);
		}
		else
		{			
			parentWidth      = parent.rectTransform.rect.width  - 8f * manager.skinSize;
			labelWidth       = label.text.preferredWidth;    
			calculatedFontSize = Mathf.Floor((parentWidth / labelWidth) * label.text.fontSize);
		}

		return Mathf.Clamp (calculatedFontSize, 2f, 300f);
	}

	public  override bool InitializationRequirementsMet()
	{
		// True only while initialized is false, so ReadyToInitialize also turns false once
		// initialized is set.
		return initialized == false;
	}

	public override bool ReadyToInitialize()
	{						
		return InitializationAllowed () && InitializationRequirementsMet ();
	}

	/// <summary>
	/// Registers the three labels and the image with the base as graphics; the labels are the ones
	/// InitializeHierarchy creates, so that method must run first for these fields to hold them.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize ();

		AddHierarchyGraphic (labelCenter);
		AddHierarchyGraphic (labelRight);
		AddHierarchyGraphic (labelLeft);
		AddGraphic (image);
	}

	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy ();	

		CreateRectTransformData (TextAnchor.LowerCenter, new Vector2 (0f, 100f));

		if (battleTitle != null)
		{			
			if(battleTitle.titleTexture != null)
			{
				// An image that already has a sprite keeps it; the texture is installed only when
				// none is set.
				if (image != null && image.sprite == null) {							
					manager.SetupImage (this, battleTitle.titleTexture);				
				}
			
				// Casting both sides to float avoids integer division: a 1024 by 256 texture gives
				// 256 / 1024 = 0.25.
				textureAspectRatio = ((float)battleTitle.titleTexture.height) / (float)battleTitle.titleTexture.width;				

				virtualScreenBaseAspectRatio = (layoutDefault.virtualScreenBase.rectTransform.rect.width+0f) / layoutDefault.virtualScreenBase.rectTransform.rect.height;

				layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
				layoutElementSettings.preferredHeight = textureAspectRatio * virtualScreenBaseAspectRatio;
				lastPreferredHeight 		          = layoutElementSettings.preferredHeight;
				SetLayoutElement (layoutElementSettings);

				// A vertical fit to preferred size lets the preferred height set above drive the
				// banner's actual height, while the width is left to the parent.
				contentSizeFitter = gameObject.AddComponent<ContentSizeFitter> ();
				contentSizeFitter.verticalFit   = ContentSizeFitter.FitMode.PreferredSize;
				contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
			}
		}

		// The three panels use point anchors (anchorMin equals anchorMax) inside the banner, so
		// their size comes from sizeDelta; the center panel is 480 by 48.1, placed 50% across and
		// 32% up.
		panelCenter = manager.CreateGUIHierarchyElement ("panelCenter", this.rectTransform);
		panelCenter.rectTransform.anchoredPosition    = new Vector2 (0f, 0f);
		panelCenter.rectTransform.anchoredPosition3D  = new Vector3 (0f, 0f, 0f);
		panelCenter.rectTransform.anchorMin   = new Vector2 (0.5f, 0.32f);
		panelCenter.rectTransform.anchorMax   = new Vector2 (0.5f, 0.32f);
		panelCenter.rectTransform.offsetMin   = new Vector2 (-240f, -48.1f/2f);
		panelCenter.rectTransform.offsetMax   = new Vector2 (240f, 48.1f/2f);
		panelCenter.rectTransform.pivot = new Vector2 (0.5f, 0.5f);
		panelCenter.rectTransform.sizeDelta = new Vector2 (480f, 48.1f);
		panelCenter.rectTransform.localEulerAngles = Vector3.zero;
		panelCenter.rectTransform.localScale       = Vector3.one;
		panelCenter.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();		
		panelCenter.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		panelCenter.layoutGroupSettings.childForceExpandWidth  = false;
		panelCenter.layoutGroupSettings.childForceExpandHeight = false;
		panelCenter.SetHorizontalLayoutGroup (panelCenter.layoutGroupSettings);
		panelCenter.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
		panelCenter.layoutElementSettings.preferredWidth  = 0.45f;
		panelCenter.layoutElementSettings.preferredHeight = 0.32f;
		panelCenter.SetLayoutElement (panelCenter.layoutElementSettings);		
		panelCenter.contentSizeFitter = panelCenter.gameObject.AddComponent<ContentSizeFitter> ();
		panelCenter.contentSizeFitter.verticalFit   = ContentSizeFitter.FitMode.PreferredSize;
		panelCenter.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

		// Each label starts at visibility 0 and is switched to custom font data, the fontData that
		// Update's font fitting writes into.
		labelCenter = manager.CreateGUIHierarchyLabel("labelCenter", panelCenter.rectTransform, "Battle Title Label");
		labelCenter.label = battleTitle.titleCenter.GetLabel ();
		labelCenter.Initialize ();
		labelCenter.SetTextUpdateCallbackElement (this);
		labelCenter.fontData.color = battleTitle.titleCenter.textColor;
		labelCenter.visibility = 0f;
		labelCenter.UpdateVisibility ();
		labelCenter.UseCustomFontData ();
		labelCenter.SetTextUpdateCallbackElement (this);

		// The left panel is 190 by 46.85, placed 15.5% across and 20.5% up; the right panel
		// mirrors it at 84.5%.
		panelLeft = manager.CreateGUIHierarchyElement ("panelLeft", this.rectTransform);
		panelLeft.rectTransform.anchoredPosition    = new Vector2 (0f, 0f);
		panelLeft.rectTransform.anchoredPosition3D  = new Vector3 (0f, 0f, 0f);
		panelLeft.rectTransform.anchorMin = new Vector2 (0.155f, 0.205f);
		panelLeft.rectTransform.anchorMax = new Vector2 (0.155f, 0.205f);
		panelLeft.rectTransform.offsetMin   = new Vector2 (-95f, -46.85f/2f);
		panelLeft.rectTransform.offsetMax   = new Vector2 (95f, 46.85f/2f);
		panelLeft.rectTransform.pivot = new Vector2 (0.5f, 0.5f);		
		panelLeft.rectTransform.sizeDelta = new Vector2 (95f*2f, 46.85f);	
		panelLeft.rectTransform.localEulerAngles = Vector3.zero;
		panelLeft.rectTransform.localScale       = Vector3.one;
		panelLeft.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();		
		panelLeft.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		panelLeft.layoutGroupSettings.childForceExpandWidth  = false;
		panelLeft.layoutGroupSettings.childForceExpandHeight = false;
		panelLeft.SetHorizontalLayoutGroup (panelLeft.layoutGroupSettings);
		panelLeft.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
		panelLeft.layoutElementSettings.preferredWidth  = 0.18f;
		panelLeft.layoutElementSettings.preferredHeight = 0.308f;
		panelLeft.SetLayoutElement (panelLeft.layoutElementSettings);
		panelLeft.contentSizeFitter = panelLeft.gameObject.AddComponent<ContentSizeFitter> ();
		panelLeft.contentSizeFitter.verticalFit   = ContentSizeFitter.FitMode.PreferredSize;
		panelLeft.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

		labelLeft = manager.CreateGUIHierarchyLabel("labelLeft", panelLeft.rectTransform, "Battle Title Label");
		labelLeft.label = battleTitle.titleLeft.GetLabel ();
		labelLeft.Initialize ();
		labelLeft.SetTextUpdateCallbackElement (this);
		labelLeft.fontData.color = battleTitle.titleLeft.textColor;
		labelLeft.visibility = 0f;
		labelLeft.UpdateVisibility ();
		labelLeft.UseCustomFontData ();

		panelRight = manager.CreateGUIHierarchyElement ("panelRight", this.rectTransform);
		panelRight.rectTransform.anchoredPosition    = new Vector2 (0f, 0f);
		panelRight.rectTransform.anchoredPosition3D  = new Vector3 (0f, 0f, 0f);
		panelRight.rectTransform.anchorMin = new Vector2 (0.845f, 0.205f);
		panelRight.rectTransform.anchorMax = new Vector2 (0.845f, 0.205f);
		panelRight.rectTransform.offsetMin = new Vector2 (-95f, -46.85f/2f);
		panelRight.rectTransform.offsetMax = new Vector2 (95f, 46.85f/2f);
		panelRight.rectTransform.pivot     = new Vector2 (0.5f, 0.5f);
		panelRight.rectTransform.sizeDelta = new Vector2 (95f*2f, 46.85f);	
		panelRight.rectTransform.localEulerAngles = Vector3.zero;
		panelRight.rectTransform.localScale       = Vector3.one;
		panelRight.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();		
		panelRight.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		panelRight.layoutGroupSettings.childForceExpandWidth  = false;
		panelRight.layoutGroupSettings.childForceExpandHeight = false;
		panelRight.SetHorizontalLayoutGroup (panelRight.layoutGroupSettings);
		panelRight.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
		panelRight.layoutElementSettings.preferredWidth  = 0.18f;
		panelRight.layoutElementSettings.preferredHeight = 0.308f;
		panelRight.SetLayoutElement (panelRight.layoutElementSettings);
		panelRight.contentSizeFitter = panelRight.gameObject.AddComponent<ContentSizeFitter> ();
		panelRight.contentSizeFitter.verticalFit   = ContentSizeFitter.FitMode.PreferredSize;
		panelRight.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

		labelRight = manager.CreateGUIHierarchyLabel("labelRight", panelRight.rectTransform, "Battle Title Label");
		labelRight.label = battleTitle.titleRight.GetLabel ();
		labelRight.Initialize ();
		labelRight.SetTextUpdateCallbackElement (this);
		labelRight.fontData.color = battleTitle.titleRight.textColor;
		labelRight.visibility = 0f;
		labelRight.UpdateVisibility ();
		labelRight.UseCustomFontData ();

		// The banner takes no input: the canvas group is neither interactable nor blocking
		// raycasts, so pointer events reach elements below it. It starts at visibility 0 until
		// Update reads the title's alpha.
		if (canvasGroup == null) {
			canvasGroup = this.gameObject.AddComponent<CanvasGroup> ();
		}
		canvasGroup.interactable    = false;
		canvasGroup.blocksRaycasts  = false;
		canvasGroup.alpha           = 1f;
		visibility = 0f;
		UpdateVisibility ();

		// Forces the first Update with layout settings to apply the preferred height and schedule
		// font fitting.
		languageChange = true;
	}

	/// <summary>
	/// Stores the manager, then runs the parameterless overload, which defers to the base setup.
	/// </summary>
	public override void SetManager(GUIHierarchyManager _manager)
	{	
		manager = _manager;

		SetManager ();
	}

	public override void SetManager()
	{        
		base.SetManager ();
	}

	public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault)
	{
		layoutDefault = _layoutDefault;
	}

	public override void SetupAutoLayout()
	{
		base.SetupAutoLayout ();		
	}

	/// <summary>
	/// Defers to the base, then flags lastPreferredHeight to be reset at the end of the next
	/// Update.
	/// </summary>
	public override void UpdateAutoLayout()
	{
		base.UpdateAutoLayout ();

		resetLastPreferredHeight = true;
	}

	/// <summary>
	/// Call after label texts change: the next Update reapplies the preferred height and refits all
	/// three font sizes over three passes.
	/// </summary>
	public void UpdateTexts()
	{
		languageChange = true;
	}

	public override void LateUpdateAutoLayout()
	{
		base.LateUpdateAutoLayout ();
	}

	public override void ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout (changeType);
	}

	public override void UpdateLayoutOrientation()
	{
		base.UpdateLayoutOrientation ();
	}
}
