/*
 * Builds and runs one thumbnail popup tied to one control-bar button. InitializeHierarchy creates
 * or reuses a base element, a padded background image and an image inside it, and gives each its
 * own layout settings and content size fitter. Each frame Update loads the texture from the
 * button's ControlButtonStruct into the image. Until a match is found, it also searches the
 * layout's control bar for the button with that struct and links the two both ways. Show and Hide
 * play open and close clips, which are fetched lazily from the manager's asset database, and
 * SetPosition places the popup against a target rect in either reading direction.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyThumbnail : GUIHierarchyGraphic
{
	public AnimationClip animationClipOpen;
	public AnimationClip animationClipClose;
	
	public bool show;
	public bool hide;

	/// <summary>
	/// Passed to PlayAnimationClip by the parameterless Show and Hide.
	/// </summary>
	public float transitionDuration = 0.15f;

	public Texture2D thumbnail;
	public Sprite thumbnailSprite;

	public GUIHierarchyControlButton controlButton;
	public ControlButtonStruct controlButtonStruct;

	public GUIHierarchyElement thumbnailBase;
	public GUIHierarchyImage thumbnailBackground;
	public GUIHierarchyImage thumbnailImage;

	public float desiredVisibility;

	protected GUIHierarchyLayoutDefault layoutDefault;
	protected GUIHierarchyVirtualScreen virtualScreen;
	protected GUIHierarchyThumbnailManager thumbnailManager;

	/// <summary>
	/// Set only once GetAnimationClips finds the asset database's clip set, and Show and Hide retry
	/// the lookup while it is false.
	/// </summary>
	protected bool animationClipsGot;

	override public void Awake()
	{
		base.Awake();

		// Starts fully transparent, and visibility only rises through the base class and the open
		// animation.
		visibility = 0.0f;
	}
	
	// Start is called before the first frame update
	override public void Start()
	{
		base.Start();
	}
	
	// Update is called once per frame
	override public void Update()
	{
		base.Update();

		UpdateSprite();

		// controlButton stays null until a matching button is found, so the search repeats every
		// frame until layoutDefault and its control bar exist and contain the matching struct.
		if(controlButton == null)
		{
			UpdateControlButton();
		}
	}

	override public void UpdateSprite()
	{
		if(controlButtonStruct != null && thumbnailImage != null)
		{
			// Copies only into an empty field, so a texture assigned directly is kept over the
			// struct's one.
			if(thumbnail == null && controlButtonStruct.thumbnail != null)
			{
				thumbnail = controlButtonStruct.thumbnail;
			}

			// Runs only while the raw image has no texture, so SetupImage is applied once rather
			// than every frame.
			if(thumbnail != null && thumbnailImage.rawImage.texture == null)
			{
				manager.SetupImage(thumbnailImage, thumbnail);
			}
		}
	}
	
	private Color tmpClr;

	override public void UpdateVisibility()
	{
		int i = 0;

		float d = visibility;

		// A struct with no thumbnail forces every part to zero, so an empty popup never appears;
		// for example visibility 0.6 with no texture still gives alpha 0 throughout.
		if(controlButtonStruct.thumbnail == null)
		{
			d = 0.0f;
		}

		if(thumbnailBackground != null && thumbnailImage != null)
		{
			thumbnailBackground.visibility = d;
			thumbnailImage.visibility = d;

			thumbnailBackground.UpdateVisibility();
			thumbnailImage.UpdateVisibility();
		}

		// The canvas group alpha is left untouched while IsConcealed returns true, but the
		// graphics below are still updated.
		if(canvasGroup != null && !IsConcealed())
		{
			canvasGroup.alpha = d;
		}

		for(i = 0; i < graphic.Length; i++)
		{
			if(graphic[i])
			{
				graphic[i].SetVisibility(d);
			}
		}

		// Only the alpha channel is replaced, so each base graphic keeps its own RGB colour.
		for(i = 0; i < baseGraphic.Length; i++)
		{
			if(baseGraphic[i])
			{
				tmpClr = baseGraphic[i].color;

				tmpClr.a = d;

				baseGraphic[i].color = tmpClr;
			}
		}
	}

	virtual public void UpdateControlButton()
	{
		int i = 0;

		if(layoutDefault != null && layoutDefault.controlBar != null)
		{
			for(i = 0; i < layoutDefault.controlBar.buttons.Length; i++)
			{
				// Compares with == against this thumbnail's struct, sets the button's
				// back-reference to this thumbnail and stops at the first match.
				if(layoutDefault.controlBar.buttons[i].controlButtonStruct == controlButtonStruct)
				{
					layoutDefault.controlBar.buttons[i].thumbnail = this;
					controlButton = layoutDefault.controlBar.buttons[i];

					return;
				}
			}
		}
	}

	override public bool InitializationRequirementsMet()
	{
		// The only requirement is that initialization has not already run.
		return (initialized == false) ? true : false;
	}

	override public bool ReadyToInitialize()
	{
		return (InitializationAllowed() && InitializationRequirementsMet()) ? true : false;
	}

	override public void InitializeAnimationStateData()
	{
		// The guard keeps the clips from being registered twice; the open clip is tagged
		// GameObjectActive and the close clip GameObjectInactive, acting on the target from
		// GetAnimationActionTarget.
		if(animationStateDataInitialized == false)
		{
			base.InitializeAnimationStateData();

			AddAnimationStateData(animationClipOpen, animationClipClose);

			SetAction(animationClipOpen, GUIHierarchyElementAnimationAction.GameObjectActive);
			SetAction(animationClipClose, GUIHierarchyElementAnimationAction.GameObjectInactive);
		}
	}

	override public void Initialize()
	{
		base.Initialize();

		// Registers the children built in InitializeHierarchy, and the two images also as
		// graphics, so the base class's handling covers them.
		AddHierarchyElement(thumbnailBase);
		AddHierarchyElement(thumbnailBackground);
		AddHierarchyElement(thumbnailImage);

		AddHierarchyGraphic(thumbnailBackground);
		AddHierarchyGraphic(thumbnailImage);

		InitializeAnimationStateData();
	}

	virtual public void GetAnimationClips()
	{
		if(manager && manager.assetDatabase && manager.assetDatabase.animationClips != null)
		{
			// Clips already assigned are kept, and only missing ones are filled from the database.
			if(!animationClipClose)
			{
				animationClipClose = manager.assetDatabase.animationClips.thumbnailClose;
			}

			if(!animationClipOpen)
			{
				animationClipOpen = manager.assetDatabase.animationClips.thumbnailOpen;
			}

			animationClipsGot = true;
		}
	}
	
	override public void InitializeHierarchy()
	{
		base.InitializeHierarchy();

		GetAnimationClips();

		CreateRectTransformData(TextAnchor.LowerLeft, Vector2.zero);

		layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		layoutGroupSettings.childAlignment = TextAnchor.LowerLeft;
		layoutGroupSettings.childAlignmentMirror = true;

		SetHorizontalLayoutGroup(layoutGroupSettings);

		layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		layoutElementSettings.minWidth = 0.0f;
		layoutElementSettings.minHeight = 0.0f;

		SetLayoutElement(layoutElementSettings);
		
		// The root fits to preferred size, while the three children below fit to minimum size.
		contentSizeFitter = this.gameObject.AddComponent<ContentSizeFitter>();
		
		contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;




		// Each child is reused if already assigned and created otherwise, and its layout settings
		// are reapplied in both cases.
		if(thumbnailBase == null)
		{
			thumbnailBase = manager.CreateGUIHierarchyElement("thumbnailBase", this.transform);
		}

		thumbnailBase.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		thumbnailBase.layoutGroupSettings.childAlignment = TextAnchor.LowerLeft;
		thumbnailBase.layoutGroupSettings.childAlignmentMirror = true;

		thumbnailBase.SetHorizontalLayoutGroup(thumbnailBase.layoutGroupSettings);

		thumbnailBase.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		thumbnailBase.layoutElementSettings.minWidth = 0.0f;
		thumbnailBase.layoutElementSettings.minHeight = 0.0f;

		thumbnailBase.SetLayoutElement(thumbnailBase.layoutElementSettings);
		
		thumbnailBase.contentSizeFitter = thumbnailBase.gameObject.AddComponent<ContentSizeFitter>();
		
		thumbnailBase.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
		thumbnailBase.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.MinSize;



		if(thumbnailBackground == null)
		{
			thumbnailBackground = manager.CreateGUIHierarchyImage("thumbnailBackground", thumbnailBase.transform, "GUI Thumbnail");
		}

		thumbnailBackground.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		// RectOffset takes left, right, top, bottom, so this is a 1-unit frame on all sides around
		// the image, with a separate fixPadding of 4 right and 5 bottom.
		thumbnailBackground.layoutGroupSettings.padding = new RectOffset(1, 1, 1, 1);
		thumbnailBackground.layoutGroupSettings.fixPadding = new RectOffset(0, 4, 0, 5);
		thumbnailBackground.layoutGroupSettings.paddingMirror = true;

		thumbnailBackground.SetHorizontalLayoutGroup(thumbnailBackground.layoutGroupSettings);
		
		thumbnailBackground.contentSizeFitter = thumbnailBackground.gameObject.AddComponent<ContentSizeFitter>();
		
		thumbnailBackground.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
		thumbnailBackground.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.MinSize;



		if(thumbnailImage == null)
		{
			thumbnailImage = manager.CreateGUIHierarchyImage("thumbnailImage", thumbnailBackground.transform, "", true);
		}

		thumbnailImage.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// Minimum 136 by 86, and with MinSize fitters the background wraps this size plus its
		// padding.
		thumbnailImage.layoutElementSettings.minWidth = 136.0f;
		thumbnailImage.layoutElementSettings.minHeight = 86.0f;
		
		thumbnailImage.SetLayoutElement(thumbnailImage.layoutElementSettings);
		
		thumbnailImage.contentSizeFitter = thumbnailImage.gameObject.AddComponent<ContentSizeFitter>();
		
		thumbnailImage.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
		thumbnailImage.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.MinSize;
	}

	override public void SetManager(GUIHierarchyManager _manager)
	{
		manager = _manager;

		SetManager();
	}

	override public void SetManager()
	{
		base.SetManager();
	}

	virtual public void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault)
	{
		layoutDefault = _layoutDefault;
	}

	virtual public void SetVirtualScreen(GUIHierarchyVirtualScreen _virtualScreen)
	{
		virtualScreen = _virtualScreen;
	}

	virtual public void SetThumbnailManager(GUIHierarchyThumbnailManager _thumbnailManager)
	{
		thumbnailManager = _thumbnailManager;
	}
	
	override public void SetupAutoLayout()
	{
		base.SetupAutoLayout();
	}
	
	override public void UpdateAutoLayout()
	{
		base.UpdateAutoLayout();
	}

	override public void LateUpdateAutoLayout()
	{
		base.LateUpdateAutoLayout();
	}

	override public void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout(changeType);
	}

	override public void UpdateLayoutOrientation()
	{
		base.UpdateLayoutOrientation();
	}

	virtual public void RegisterPointerEnter(GUIHierarchyElement hierarchyElement, UnityEngine.EventSystems.PointerEventData eventData)
	{
		layoutDefault.RegisterPointerEnter(this, eventData);
	}

	virtual public void RegisterPointerExit(GUIHierarchyElement hierarchyElement, UnityEngine.EventSystems.PointerEventData eventData)
	{
		layoutDefault.RegisterPointerExit(this, eventData);
	}

	override public void SetActive(bool _active)
	{
		if(_active)
		{
			// Visibility is applied before activation, so the first active frame already has the
			// right alpha.
			UpdateVisibility();
		}

		base.SetActive(_active);
	}

	virtual public void SetPosition(RectTransform targetRectTransform)
	{
		Vector2 tmpVector2 = new Vector2();
		
		// Corners come back as bottom-left, top-left, top-right, bottom-right, and if the array is
		// not four long the position stays at zero.
		targetRectTransform.GetWorldCorners(worldCorners);
		
		if(worldCorners.Length == 4)
		{
			// Right-to-left aligns the popup's right edge with the target's right edge; a target
			// spanning x 100 to 300 with a background 138 wide gives x 162, against 100
			// left-to-right.
			if(manager.isRTL)
			{
				tmpVector2.x = worldCorners[2].x - thumbnailBackground.rectTransform.rect.width;
			}
			else
			{
				tmpVector2.x = worldCorners[0].x;
			}

			// The top-left corner's y puts the popup's lower-left anchor on the target's top edge.
			tmpVector2.y = worldCorners[1].y;
		}

		rectTransform.localPosition = GetLocalPosition(tmpVector2, (RectTransform)rectTransform.parent);
	}

	override public void Show()
	{
		base.Show();

		if(animationClipsGot == false)
		{
			GetAnimationClips();
		}

		Show(transitionDuration);
	}

	virtual public void Show(float transitionDuration)
	{
		if(InTestMode())
		{
			RenderSharp.Debug.Log("Show(transitionDuration : float);");
		}

		if(animationClipsGot == false)
		{
			GetAnimationClips();
		}

		// Without an open clip, visibility is still refreshed but nothing is animated.
		if(animationClipOpen != null)
		{
			PlayAnimationClip(animationClipOpen, transitionDuration);
		}

		UpdateVisibility();
	}

	virtual public void Hide()
	{
		if(animationClipsGot == false)
		{
			GetAnimationClips();
		}

		Hide(transitionDuration);
	}

	virtual public void Hide(float transitionDuration)
	{
		if(InTestMode())
		{
			RenderSharp.Debug.Log("Hide(transitionDuration : float);");
		}

		if(animationClipsGot == false)
		{
			GetAnimationClips();
		}

		if(animationClipClose != null)
		{
			PlayAnimationClip(animationClipClose, transitionDuration);
		}
	}

	override public GUIHierarchyElement GetAnimationActionTarget()
	{
		// Activation actions toggle the base child rather than this root when the base exists.
		return (thumbnailBase != null) ? thumbnailBase : this;
	}
}
