/*
 * Mirrors a world text object (text2D) as a UI element and lays out a row of child elements around
 * it: a flag, an optional link, the text button with its label and selection overlay, and a hint.
 * InitializeHierarchy creates or configures those children, and Initialize then registers them and
 * calls SetActive. Each Update reads the text's screen position and turns it into a local canvas
 * position. It also eases the label, button and selection toward target visibilities that the
 * color and alpha setters store. When this instance is the primary, most setters first forward to
 * a mirror instance and then update their own state. CalculateRect caches a size for one frame,
 * and Update clears that cache at its end.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable]
public class GUIHierarchyText2D : GUIHierarchyElement, IPointerEnterHandler, IPointerExitHandler
{
	/// <summary>
	/// Refreshed from text2D.GetScreenPosition() at the start of every Update, in screen pixels;
	/// UpdatePosition divides it by the manager's scale factor.
	/// </summary>
	public Vector3 screenPosition;
	/// <summary>
	/// Local position computed by UpdatePosition; it is written to rectTransform.localPosition only
	/// when its x or y differs from the current one.
	/// </summary>
	public Vector3 relativePositionVector3;

	public kText2D text2D;
	
	public GUIHierarchyButton textButton;
	public GUIHierarchyButton link;
	public GUIHierarchyButton flag;
	public GUIHierarchyButton hint;
	public GUIHierarchyImage selection;

	/// <summary>
	/// Filled by AddSecondaryFunction; SetTextAlpha gives each icon the label's current visibility.
	/// </summary>
	public GUIHierarchyButton[] secondaryFunctionIcons = new GUIHierarchyButton[0];

	public GUIHierarchyHint guiHierarchyHint;

	/// <summary>
	/// When false, SetBackgroundColor and SetBackgroundAlpha leave the text button's image alone,
	/// except for the white tint used with a background texture.
	/// </summary>
	public bool updateBackgroundColor = true;
	/// <summary>
	/// When false, SetTextColor and SetTextAlpha do not touch the label, flag, link or secondary
	/// icons.
	/// </summary>
	public bool updateTextColor = true;

	/// <summary>
	/// When false, Update skips UpdatePosition. SetUpdatePosition can change it after a frame
	/// delay.
	/// </summary>
	public bool updatePosition = true;

	/// <summary>
	/// Stored only when UpdatePosition actually moves the element; ScreenPositionChanged compares
	/// against it.
	/// </summary>
	protected Vector3 lastScreenPosition;

	/// <summary>
	/// Each enabled flag is multiplied into the alpha computed by the matching setter, so a
	/// disabled part gets 0. A change shows only on the next setter call.
	/// </summary>
	protected bool isTextEnabled = true;
	protected bool isBackgroundEnabled = true;
	protected bool isSelectionEnabled = true;
	protected bool isFlagEnabled = true;
	protected bool isHintEnabled = true;

	/// <summary>
	/// Set by SetActive. While it is false, Update recomputes rect each frame and keeps it as
	/// visibleRect.
	/// </summary>
	protected bool isActive = false;

	/// <summary>
	/// Target for selection.visibility. UpdateSelectionVisibility eases toward it at deltaTime
	/// times selectionVisibilityLerpSpeed.
	/// </summary>
	protected float selectionVisibility = 0f;
	protected float selectionVisibilityLerpSpeed = 4f;

	/// <summary>
	/// Chooses how SetSelectionAlpha uses its alpha: None always gives a target of 0.
	/// </summary>
	protected TextSelectedState selectedState = TextSelectedState.None;

	protected bool scaleFactorChanged = false;
	protected float lastScaleFactor = 1f;

	protected TextClickStruct textClickStruct = new TextClickStruct();

	protected GUIHierarchyLayoutDefault layoutDefault;

	/// <summary>
	/// Records whether the background padding was last applied, so UpdateSelectionVisibility
	/// re-pads only when text2D.background flips. It starts false, so the 6-pixel no-background
	/// padding is applied only after a background has been shown once.
	/// </summary>
	protected bool backgroundOpaque = false;

	/// <summary>
	/// Gates the link, flag and hint. SetNonTextComponentsVisible acts only when the value changes.
	/// </summary>
	protected bool nonTextComponentsVisible = true;

	/// <summary>
	/// Target visibilities that UpdateVisibility eases the text button and its label toward; they
	/// are set by SetBackgroundColor and SetTextAlpha.
	/// </summary>
	protected float textButtonVisibility;
	protected float textButtonLabelVisibility;

	/// <summary>
	/// A second instance kept in step with this one. Setters forward to it only while
	/// isMirrorGUIHierarchyText2D is false here, and the mirror has that flag set, so forwarding
	/// stops after one level.
	/// </summary>
	protected GUIHierarchyText2D mirrorGUIHierarchyText2D;
	protected bool isMirrorGUIHierarchyText2D;

	/// <summary>
	/// Last rect computed while the text was visible; GetRect returns it when the button and label
	/// are both hidden.
	/// </summary>
	private Rect visibleRect = new Rect();

	/// <summary>
	/// Scratch padding reused by the padding-update paths to compare against the current layout
	/// group padding.
	/// </summary>
	protected RectOffset usedpadding;
	/// <summary>
	/// When set, clicks on textButton are sent to this object with SendMessage instead of going to
	/// the text manager.
	/// </summary>
	protected GameObject textButtonCallbackGameObject;

	/// <summary>
	/// Scratch structs used to change one component of localScale or of a color before writing the
	/// value back.
	/// </summary>
	private Vector3 tmpV3;
	private Color tmpClr;

	public override void Awake ()
	{
		base.Awake();
		// Stores the name that is in place at Awake. The default padding is 14 left and right and
		// 8 top and bottom, in RectOffset's left, right, top, bottom order.
		originalName = name;

		defaultBackgroundPadding = new RectOffset(
			14,
			14,
			8,
			8
		);
	}

	public override void Start ()
	{
		base.Start();
	}

	/// <summary>
	/// Per-frame cache for CalculateRect. A zero width and height mean "not computed yet", and
	/// Update resets it after UpdateVisibility.
	/// </summary>
	private Rect currentCalcualtedRect = new Rect(0,0,0,0);
	protected RectOffset defaultBackgroundPadding;
	protected string originalName;

	/// <summary>
	/// Compares positions rounded to tenths of a pixel on each axis. For example, x 100.04 and
	/// 100.01 both round to 1000 and count as unchanged, while 100.06 rounds to 1001 and counts as
	/// changed.
	/// </summary>
	public virtual bool ScreenPositionChanged()
	{
		if(Mathf.Round(screenPosition.x*10) != Mathf.Round(lastScreenPosition.x*10)) {
			return true;
		} else if(Mathf.Round(screenPosition.y*10) != Mathf.Round(lastScreenPosition.y*10)) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// If no canvas has been set by the time UpdatePosition runs, it falls back to manager.canvas.
	/// </summary>
	protected Canvas referenceCanvas;

	public void SetReferenceCanvas(Canvas _referenceCanvas)
	{
		referenceCanvas = _referenceCanvas;
	}

	/// <summary>
	/// Converts the screen position to canvas units by dividing by the scale factor. For example,
	/// screen (400, 300) at scale 2 gives (200, 150). For a world-space reference canvas, that
	/// value is replaced by the point on rectTransform's plane that is hit from
	/// manager.canvas.worldCamera, with z forced to 0. Split, VR and icon offsets are then added in
	/// that order.
	/// </summary>
	public virtual void UpdatePosition()
	{
		relativePositionVector3 = new Vector3(
			screenPosition.x/manager.GetScaleFactor(),
			screenPosition.y/manager.GetScaleFactor(),
			0.0f
		);

		if(referenceCanvas == null) {
			referenceCanvas = manager.canvas;
		}

		if(referenceCanvas.renderMode == RenderMode.WorldSpace) {
			RectTransformUtility.ScreenPointToWorldPointInRectangle(
				rectTransform,
				new Vector2(
					screenPosition.x,
					screenPosition.y
				),
				manager.canvas.worldCamera,
				out relativePositionVector3
			);
			relativePositionVector3.z = 0;
		}

		if(kGlobals.split) {
			// Halves the horizontal distance from the reference rect's centre and squeezes the x
			// scale to 0.5. With a width of 1000 and x 700: ((700 - 500) * 0.5) + 500 = 600.
			relativePositionVector3.x = ((relativePositionVector3.x-relativeRectTransformReference.rect.width*0.5f)*0.5f) + relativeRectTransformReference.rect.width*0.5f;

			if(rectTransform.localScale.x != 0.5f) {
				tmpV3 = rectTransform.localScale;
				tmpV3.x = 0.5f;
				rectTransform.localScale = tmpV3;
			}
		} else {
			// Outside split mode, restores the x scale to 1 if split mode had changed it.
			if(rectTransform.localScale.x != 1) {
				tmpV3 = rectTransform.localScale;
				tmpV3.x = 1.0f;
				rectTransform.localScale = tmpV3;
			}
		}

		// In VR mode the two instances are offset by a quarter of the reference width. With a
		// width of 1000, the mirror moves 250 to the right and the primary 250 to the left.
		if(layoutDefault.GetVRMode()) {
			if(isMirrorGUIHierarchyText2D) {
				relativePositionVector3.x = relativePositionVector3.x + relativeRectTransformReference.rect.width*0.25f;
			} else {
				relativePositionVector3.x = relativePositionVector3.x - relativeRectTransformReference.rect.width*0.25f;
			}
		}

		// Each active side icon shifts the element by half its own width toward that icon's side:
		// the hint to the right, the flag to the left. A hidden hint button is excluded because it
		// takes no space in the layout.
		if(!useHiddenHintButton && hint != null && hint.gameObject.activeSelf) {
			relativePositionVector3.x = relativePositionVector3.x + hint.rectTransform.rect.width*0.5f;
		}
			
		if(flag != null && flag.gameObject.activeSelf) {
			relativePositionVector3.x = relativePositionVector3.x - flag.rectTransform.rect.width*0.5f;
		}

		// The write happens only on a real change. lastScreenPosition therefore keeps the position
		// of the last move, not the most recent reading.
		if(rectTransform.localPosition.x != relativePositionVector3.x || rectTransform.localPosition.y != relativePositionVector3.y) {
			rectTransform.localPosition = relativePositionVector3;
			lastScreenPosition = screenPosition;
		}
	}

	/// <summary>
	/// SetActive sets this to 2. Update then keeps the previous labelSize for two frames before it
	/// reads the label rect again.
	/// </summary>
	protected int setLabelSizeDelay = 0;
	protected Vector2 labelSize = new Vector2();

	protected bool useHiddenHintButton = false;

	public override void Update ()
	{
		base.Update();
		
		if(text2D) {
			screenPosition = text2D.GetScreenPosition();

			// A countdown of -1 means no change is pending. After SetUpdatePosition(value, 2), the
			// countdown goes 2 to 1, then 1 to 0, and on the third Update it applies the value and
			// drops to -1. A delay of 0 applies on the next Update.
			if(updatePositionCountdown >= 0) {
				if(updatePositionCountdown == 0) {
					updatePosition = updatePositionValue;
				}
				updatePositionCountdown--;
			}

			if(updatePosition) {
				UpdatePosition();
			}
		}

		UpdateSelectionVisibility();

		

		if(textButton != null && textButton.label != null) {

			if(setLabelSizeDelay <= 0) {
				labelSize.x = textButton.label.rectTransform.rect.width;
				labelSize.y = textButton.label.rectTransform.rect.height;
			} else {
				setLabelSizeDelay--;
			}
		}

		// While the text is inactive, the bounds are recalculated every frame and also kept as
		// visibleRect.
		if(!isActive) {
			rect = CalculateRect();

			visibleRect = rect;
		}

		UpdateVisibility();
		// Clearing the cache makes the next CalculateRect call, in this frame or the next, measure
		// again.
		currentCalcualtedRect = new Rect(0,0,0,0);
	}

	/// <summary>
	/// Refreshes the label layout. When even widths are on, it sizes the text button to the text's
	/// preferred width plus the left and right padding, adding 1 when the value modulo 2 is above
	/// zero. A whole width of 101 becomes 102, but a fractional 100.4 becomes 101.4.
	/// </summary>
	public void UpdateLabel()
	{
		if(textButton != null && textButton.label != null) {
			textButton.label.UpdateAutoLayout();

			if(makeEvenTextButtonWidth && textButton.label.text != null) {
				textButton.layoutGroupSettings.childForceExpandWidth = true;
				textButton.SetHorizontalLayoutGroup(textButton.layoutGroupSettings);

				textButton.layoutElementSettings.preferredWidth =
					textButton.label.text.preferredWidth +
					textButton.horizontalLayoutGroup.padding.left +
					textButton.horizontalLayoutGroup.padding.right
				;
				if(textButton.layoutElementSettings.preferredWidth%2 > 0) {
					textButton.layoutElementSettings.preferredWidth = textButton.layoutElementSettings.preferredWidth + 1;
				}
				textButton.SetLayoutElement(textButton.layoutElementSettings);
			}
		}

		if(mirrorGUIHierarchyText2D != null) {
			mirrorGUIHierarchyText2D.UpdateLabel();
		}
	}

	public void UpdateVisibility()
	{
		// Eases the label toward its target at deltaTime times 6; at 60 fps that covers about 10%
		// of the gap each frame. A zero label target parks the label at 0.001. If the button
		// target is above zero, a label sitting at exactly 0.001 is then set to 0.
		if(textButton != null && textButton.label != null) {
			if(textButtonLabelVisibility > 0) {
				textButton.label.SetVisibility(Mathf.Lerp(textButton.label.visibility, textButtonLabelVisibility, Time.deltaTime*6));
			} else {
				textButton.label.SetVisibility(0.001f);
			}

			if(textButtonVisibility > 0) {
				textButton.SetVisibility(Mathf.Lerp(textButton.visibility, textButtonVisibility, Time.deltaTime*6));
				if(textButton.label.visibility == 0.001f) {
					textButton.label.SetVisibility(0);
				}
			} else {
				// A zero button target is applied at once, with no easing.
				textButton.SetVisibility(textButtonVisibility);
			}

			if(canvasGroup != null) {
				// The canvas group takes input only while the combined targets exceed 0.001 and
				// its own alpha exceeds 0.001.
				canvasGroup.interactable = (textButtonVisibility + textButtonLabelVisibility > 0.001f && canvasGroup.alpha > 0.001f) ? true : false;
				canvasGroup.blocksRaycasts = (textButtonVisibility + textButtonLabelVisibility > 0.001f && canvasGroup.alpha > 0.001f) ? true : false;
			}
		}
	}

	/// <summary>
	/// Returns true once for each change: the call stores the current factor, so a second call
	/// without a further change returns false.
	/// </summary>
	public virtual bool ScaleFactorChanged()
	{
		scaleFactorChanged = false;

		if(lastScaleFactor != manager.GetScaleFactor()) {
			scaleFactorChanged = true;
		}

		lastScaleFactor = manager.GetScaleFactor();
		
		return scaleFactorChanged;
	}

	/// <summary>
	/// Returns a new RectOffset, so callers can change the result without altering the default.
	/// </summary>
	public virtual RectOffset GetBackgroundPadding()
	{
		return new RectOffset(
			defaultBackgroundPadding.left,
			defaultBackgroundPadding.right,
			defaultBackgroundPadding.top,
			defaultBackgroundPadding.bottom
		);
	}

	/// <summary>
	/// Keeps the given RectOffset itself, not a copy. It applies the background padding if text2D
	/// has a background, otherwise 8 on every side, and then re-applies the layout group.
	/// </summary>
	public virtual void SetDefaultBackgroundPadding(RectOffset _defaultBackgroundPadding)
	{
		defaultBackgroundPadding = _defaultBackgroundPadding;

		if(textButton != null) {
			if(textButton.layoutGroupSettings != null) {
				if(text2D.background) {
					textButton.layoutGroupSettings.padding = GetBackgroundPadding();
				} else {
					textButton.layoutGroupSettings.padding = new RectOffset(8,8,8,8);
				}
			}

			textButton.SetHorizontalLayoutGroup(textButton.layoutGroupSettings);
		}
	}

	public virtual void SetNonTextComponentsVisible(bool _state)
	{
		if(nonTextComponentsVisible != _state) {
			nonTextComponentsVisible = _state;

			if(link != null) {
				link.SetVisibility(_state == true ? 1 : 0);
			}

			if(flag != null) {
				flag.SetVisibility(_state == true ? 1 : 0);
			}

			if(hint != null) {
				hint.SetVisibility(_state == true ? 1 : 0);
			}
		}
	}

	bool makeEvenTextButtonWidth = true;

	/// <summary>
	/// Snaps selection.visibility to the target when the two are within 0.01; otherwise it eases
	/// toward the target and caps the result at the text button image's alpha. The second part then
	/// switches the text button padding between the background padding and 6 on each side, and does
	/// so only when text2D.background differs from backgroundOpaque.
	/// </summary>
	public virtual void UpdateSelectionVisibility()
	{
		if(selection != null) {
			if(selectionVisibility != selection.visibility) {
				if(Mathf.Abs(selectionVisibility - selection.visibility) < 0.01f) {
					selection.SetVisibility(selectionVisibility);
				} else {
					selection.SetVisibility(Mathf.Lerp(selection.visibility, selectionVisibility, Time.deltaTime*selectionVisibilityLerpSpeed));
					selection.SetVisibility(Mathf.Min(textButton.image.color.a, selection.visibility));
				}
			}

			if(text2D.background) {
				if(!backgroundOpaque) {
				usedpadding = GetBackgroundPadding();

				if(
					textButton.layoutGroupSettings.padding.left != usedpadding.left ||
					textButton.layoutGroupSettings.padding.right != usedpadding.right ||
					textButton.layoutGroupSettings.padding.top != usedpadding.top ||
					textButton.layoutGroupSettings.padding.bottom != usedpadding.bottom
				) {
					textButton.layoutGroupSettings.padding = usedpadding;
					textButton.layoutGroupSettings.paddingMirror = true;
					textButton.SetHorizontalLayoutGroup(textButton.layoutGroupSettings);
				}
				}
				backgroundOpaque = true;
			} else {
				if(backgroundOpaque) {
				usedpadding = new RectOffset(
					6,
					6,
					6,
					6
				);

				if(
					textButton.layoutGroupSettings.padding.left != usedpadding.left ||
					textButton.layoutGroupSettings.padding.right != usedpadding.right ||
					textButton.layoutGroupSettings.padding.top != usedpadding.top ||
					textButton.layoutGroupSettings.padding.bottom != usedpadding.bottom
				) {
					textButton.layoutGroupSettings.padding = usedpadding;
					textButton.layoutGroupSettings.paddingMirror = true;
					textButton.SetHorizontalLayoutGroup(textButton.layoutGroupSettings);
				}
				}
				backgroundOpaque = false;
			}
		}
	}

	public override bool InitializationRequirementsMet ()
	{
		// Requires the element not to be initialized yet and the manager and its image data
		// manager to exist.
		if(!initialized && manager != null && manager.imageDataManager != null) {
			return true;
		} else {
			return false;
		}
	}

	public override bool ReadyToInitialize ()
	{
		if(InitializationAllowed() && InitializationRequirementsMet()) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Other texts that take the same sibling index whenever SetSiblingIndex is called on this one.
	/// </summary>
	protected GUIHierarchyText2D[] textsToShareSiblingIndexWith = new GUIHierarchyText2D[0];

	public virtual void ClearTextToShareSiblingIndexWith()
	{
		textsToShareSiblingIndexWith = new GUIHierarchyText2D[0];
	}

	/// <summary>
	/// Appends only if the text is not already listed, so there are no duplicates. The array is
	/// rebuilt with Concat on every addition.
	/// </summary>
	public virtual void AddTextToShareSiblingIndexWith(GUIHierarchyText2D _text2D)
	{
		int i = 0;
		bool exists = false;

		for(i = 0; i < textsToShareSiblingIndexWith.Length; i++) {
			if(_text2D == textsToShareSiblingIndexWith[i]) {
				exists = true;
				break;
			}
		}

		if(!exists) {
			textsToShareSiblingIndexWith = textsToShareSiblingIndexWith.Concat(new GUIHierarchyText2D[] {_text2D}).ToArray();
		}
	}

	protected GUIHierarchyText2D[] tempHierarchyText2DArray = new GUIHierarchyText2D[0];

	/// <summary>
	/// Builds a filtered copy without every entry equal to the argument, and replaces the list only
	/// if at least one match was found.
	/// </summary>
	public virtual void RemoveTextToShareSiblingIndexWith(GUIHierarchyText2D _text2D)
	{
		int i = 0;

		bool exists = false;

		tempHierarchyText2DArray = new GUIHierarchyText2D[0];

		for(i = 0; i < textsToShareSiblingIndexWith.Length; i++) {
			if(_text2D == textsToShareSiblingIndexWith[i]) {
				exists = true;
			} else {
				
				tempHierarchyText2DArray = tempHierarchyText2DArray.Concat(new GUIHierarchyText2D[] {textsToShareSiblingIndexWith[i]}).ToArray();
			}
		}

		if(exists) {
			textsToShareSiblingIndexWith = tempHierarchyText2DArray;
		}
	}

	/// <summary>
	/// Applies the index to this element, to the mirror (only when this is the primary), and to
	/// each shared text.
	/// </summary>
	public override void SetSiblingIndex (int index)
	{
		int i = 0;
		base.SetSiblingIndex (index);

		if(!isMirrorGUIHierarchyText2D && mirrorGUIHierarchyText2D != null) {
			mirrorGUIHierarchyText2D.SetSiblingIndex(index);
		}

		for(i = 0; i < textsToShareSiblingIndexWith.Length; i++) {
			textsToShareSiblingIndexWith[i].SetSiblingIndex(index);
		}
	}

	public virtual bool IsMirrorGUIHierarchyText2D()
	{
		return isMirrorGUIHierarchyText2D;
	}

	/// <summary>
	/// Only the primary registers itself with the text object.
	/// </summary>
	public virtual void SetText2DReference()
	{
		if(text2D != null && isMirrorGUIHierarchyText2D == false) {
			text2D.SetGUIHierarchyText2D(this);
		}
	}

	/// <summary>
	/// Registers the children; the link is added only if it exists. SetActive then mirrors the
	/// text's GameObject state, which also runs all the alpha setters.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		AddHierarchyElement(textButton);
		if(link != null) {
			AddHierarchyElement(link);
		}
		AddHierarchyElement(flag);
		AddHierarchyElement(hint);
		AddHierarchyElement(selection);

		SetActive(text2D.gameObject.activeSelf);
	}

	/// <summary>
	/// Creates any missing children under this transform in the order flag, link, text button,
	/// hint, giving each new one the next value of currentSiblingIndex from 0. Children that
	/// already exist keep their index but get fresh layout settings. The root uses a middle-left
	/// horizontal layout and a ContentSizeFitter at preferred size.
	/// </summary>
	public override void InitializeHierarchy()
	{
		string hintImageData;

		currentSiblingIndex = 0;

		base.InitializeHierarchy();

		layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
		layoutGroupSettings.childAlignmentMirror = true;
		SetHorizontalLayoutGroup(layoutGroupSettings);

		contentSizeFitter = gameObject.AddComponent<ContentSizeFitter>();
		contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

		if(flag == null) {
			flag = manager.CreateGUIHierarchyButton("flag", transform, "Icon flag_hu");
			flag.SetSiblingIndex(currentSiblingIndex);
			currentSiblingIndex++;
		}
		// The flag takes a 25 by 25 slot, and CalculateRect adds its preferred width while it is
		// active.
		flag.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		flag.layoutElementSettings.preferredWidth = 25;
		flag.layoutElementSettings.preferredHeight = 25;
		flag.SetLayoutElement(flag.layoutElementSettings);
		flag.SetClickCallbackObject(gameObject);
		flag.SetPointerEnterCallbackObject(gameObject);
		flag.SetPointerExitCallbackObject(gameObject);

		// A link button is created or set up only when k.links.HasLink returns true for the text's
		// translation id.
		if(k.links.HasLink(text2D.GetTranslationId())) {
			if(link == null) {
				link = manager.CreateGUIHierarchyButton("link", transform, "Text2D Link");
				link.SetSiblingIndex(currentSiblingIndex);
				currentSiblingIndex++;
			}
			link.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			link.layoutElementSettings.preferredWidth = 20;
			link.layoutElementSettings.preferredHeight = 20;
			link.SetLayoutElement(link.layoutElementSettings);
			link.SetClickCallbackObject(gameObject);
			link.SetPointerEnterCallbackObject(gameObject);
			link.SetPointerExitCallbackObject(gameObject);
		}

		if(textButton == null) {
			// The background image data is chosen by whether kService.textManager reports the
			// text's background color as colored.
			string text2DBackgroundImageData = "Text2D Bg Grey";
			if(kService.textManager.IsBackgroundColored(text2D.backgroundColor)) {
				text2DBackgroundImageData = "Text2D Bg Colored";
			}

			textButton = manager.CreateGUIHierarchyButton("textButton", transform, text2DBackgroundImageData);
			textButton.SetClickCallbackObject(gameObject);
			textButton.SetPointerEnterCallbackObject(gameObject);
			textButton.SetPointerExitCallbackObject(gameObject);
			textButton.SetSiblingIndex(currentSiblingIndex);
			currentSiblingIndex++;
		}

		textButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		
		// The padding matches SetDefaultBackgroundPadding: the background padding when there is a
		// background, otherwise 8 on each side.
		if(text2D.background) {
			textButton.layoutGroupSettings.padding = GetBackgroundPadding();
		} else {
			textButton.layoutGroupSettings.padding = new RectOffset(
				8,
				8,
				8,
				8
			);
		}
		textButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		textButton.layoutGroupSettings.childAlignmentMirror = true;
		textButton.SetHorizontalLayoutGroup(textButton.layoutGroupSettings);

		textButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// The 45 by 45 minimum also acts as the floor in CalculateRect.
		textButton.layoutElementSettings.minWidth = 45;
		textButton.layoutElementSettings.minHeight = 45;
		textButton.SetLayoutElement(textButton.layoutElementSettings);
		
		// Visibility is set before Initialize runs on the button.
		textButton.SetVisibility(textButtonVisibility);
		textButton.Initialize();

		if(textButton.image != null) {
			// Copies the text's background RGB, with the alpha taken from the button's current
			// visibility, and writes it only when something differs.
			if(textButton.image.color.r != text2D.backgroundColor.r || textButton.image.color.g != text2D.backgroundColor.g || textButton.image.color.b != text2D.backgroundColor.b || textButton.image.color.a != textButton.visibility) {
				textButton.image.color = text2D.backgroundColor;
				tmpClr = textButton.image.color;
				tmpClr.a = textButton.visibility;
				textButton.image.color = tmpClr;
			}
		}

		// A second fitter on the text button lets it size to the label plus padding; the
		// contentSizeFitter field now refers to this one.
		contentSizeFitter = textButton.gameObject.AddComponent<ContentSizeFitter>();
		contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

		if(textButton.label == null) {
			// The label is created as child 0 of the text button; the selection image is later
			// placed at index 1, after it.
			textButton.label = manager.CreateGUIHierarchyLabel("label", textButton.transform, "Window Title Label");
			textButton.label.SetSiblingIndex(0);
		}

		textButton.label.SetVisibility(textButtonLabelVisibility);
		textButton.label.label = text2D.label;

		textButton.label.fontData = new GUIFontDatabaseItem();
		// The font, size, color and style are copied from the text object, and UseCustomFontData
		// makes the label use this data.
		textButton.label.fontData.font = manager.guiFontDatabase.GetFont(text2D.fontStyle);
		textButton.label.fontData.fontSize = text2D.GetOriginalFontSize();
		textButton.label.fontData.color = text2D.textColor;
		textButton.label.fontData.fontStyle = text2D.fontStyle;

		textButton.label.UseCustomFontData();

		// Alignment values other than the three cases keep whatever the new font data holds by
		// default.
		switch(text2D.alignment) {
			case(TextAlignment.Left):
				textButton.label.fontData.alignment = TextAnchor.MiddleLeft;
				break;
			case(TextAlignment.Center):
				textButton.label.fontData.alignment = TextAnchor.MiddleCenter;
				break;
			case(TextAlignment.Right):
				textButton.label.fontData.alignment = TextAnchor.MiddleRight;
				break;
		}

		// Horizontal overflow is allowed, so the label does not wrap; width comes from the text.
		textButton.label.fontData.horizontalOverflow = HorizontalWrapMode.Overflow;
		textButton.label.fontData.verticalOverflow = VerticalWrapMode.Truncate;
		textButton.label.fontData.supportRichText = true;
		textButton.label.fontData.lineSpacing = 1;
		textButton.label.fontData.resizeTextForBestFit = false;

		// A custom background texture replaces the image data, keeping the border of the sprite
		// that is currently set.
		if(text2D != null && text2D.backgroundTexture != null && textButton != null && textButton.image != null) {
			textButton.imageData = null;
			textButton.id = "";
			manager.SetupImage(textButton, text2D.backgroundTexture, textButton.image.sprite.border);
		}
		
		hintImageData = "Text2D Hint";

		if(hint == null) {
			hint = manager.CreateGUIHierarchyButton("hint", transform, hintImageData);
			hint.SetSiblingIndex(currentSiblingIndex);
			currentSiblingIndex++;
		}

		// In hidden-hint mode the hint gets an empty image, is centred and ignores layout.
		// UpdatePosition and CalculateRect then leave out its width.
		if(useHiddenHintButton) {
			hintImageData = "EMPTY";
			hint.SetEmptyImage(true);
		}

		hint.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		if(useHiddenHintButton) {
			hint.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
			hint.layoutElementSettings.ignoreLayout = true;
		} else {
			hint.layoutElementSettings.preferredWidth = 20;
			hint.layoutElementSettings.preferredHeight = 20;
		}
		hint.SetLayoutElement(hint.layoutElementSettings);

		hint.SetClickCallbackObject(gameObject);
		hint.SetPointerEnterCallbackObject(gameObject);
		hint.SetPointerExitCallbackObject(gameObject);

		// Records the left-to-right row order: flag, optional link, text button, hint.
		GUIHierarchyElementRectTransformOrder elementRectTransformOrderCopy = new GUIHierarchyElementRectTransformOrder();
		elementRectTransformOrderCopy.elements = elementRectTransformOrderCopy.elements.Concat(new GUIHierarchyElement[] {flag}).ToArray();
		if(link != null) {
			elementRectTransformOrderCopy.elements = elementRectTransformOrderCopy.elements.Concat(new GUIHierarchyElement[] {link}).ToArray();
		}
		elementRectTransformOrderCopy.elements = elementRectTransformOrderCopy.elements.Concat(new GUIHierarchyElement[] {textButton}).ToArray();
		elementRectTransformOrderCopy.elements = elementRectTransformOrderCopy.elements.Concat(new GUIHierarchyElement[] {hint}).ToArray();

		AddRectTransformOrder(elementRectTransformOrderCopy);

		// The selection overlay is centred on the text button and ignores layout, so it does not
		// change the button's size.
		if(selection == null) {
			selection = manager.CreateGUIHierarchyImage("selection", textButton.transform, "");
			selection.SetSiblingIndex(1);
		}
		selection.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
		selection.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		selection.layoutElementSettings.ignoreLayout = true;
		selection.SetLayoutElement(selection.layoutElementSettings);
	}

	/// <summary>
	/// Adds a button under this element whose icon is at most 24 wide and keeps the texture's
	/// aspect. A 48 by 32 texture gives 24 by 16, and a 16 by 16 texture stays 16 by 16. The image
	/// data name includes this element's name.
	/// </summary>
	public virtual void AddSecondaryFunction(Texture2D enabledIcon, Texture2D disabledIcon, HorizontalAlign align, GameObject callbackGameObject)
	{
		GUIHierarchyButton newSecondaryFunctionIcon = manager.CreateGUIHierarchyButton("newSecondaryFunctionIcon_"+secondaryFunctionIcons.Length, rectTransform, "", "EMPTY");
		newSecondaryFunctionIcon.SetClickCallbackObject(callbackGameObject);
		newSecondaryFunctionIcon.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		newSecondaryFunctionIcon.icon.layoutElementSettings.minWidth = Mathf.Min(24, enabledIcon.width);
		newSecondaryFunctionIcon.icon.layoutElementSettings.minHeight = newSecondaryFunctionIcon.icon.layoutElementSettings.minWidth * ((enabledIcon.height+0f)/(float)enabledIcon.width);
		newSecondaryFunctionIcon.icon.SetLayoutElement(newSecondaryFunctionIcon.icon.layoutElementSettings);

		newSecondaryFunctionIcon.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		newSecondaryFunctionIcon.SetHorizontalLayoutGroup(newSecondaryFunctionIcon.layoutGroupSettings);

		newSecondaryFunctionIcon.icon.imageData = manager.imageDataManager.AddImageData(enabledIcon, disabledIcon, "EventGUIMenuItemIcon_"+name);

		secondaryFunctionIcons = secondaryFunctionIcons.Concat(new GUIHierarchyButton[] {newSecondaryFunctionIcon}).ToArray();

		AddHierarchyElement(newSecondaryFunctionIcon);
	}

	public override void SetManager()
	{
		base.SetManager();
	}

	/// <summary>
	/// Forwards the manager to the mirror only from the primary.
	/// </summary>
	public override void SetManager(GUIHierarchyManager _manager)
	{
		manager = _manager;
		SetManager();

		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetManager(_manager);
		}
	}

	public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault)
	{
		layoutDefault = _layoutDefault;

		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetLayoutDefault(_layoutDefault);
		}
	}

	public override void SetupAutoLayout()
	{
		base.SetupAutoLayout();
	}

	public override void UpdateAutoLayout()
	{
		base.UpdateAutoLayout();
	}

	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout(changeType);
	}

	public override void UpdateLayoutOrientation()
	{
		base.UpdateLayoutOrientation();
	}

	public virtual void SetTextButtonCallbackGameObject(GameObject _textButtonCallbackGameObject)
	{
		textButtonCallbackGameObject = _textButtonCallbackGameObject;
	}

	/// <summary>
	/// Re-applies the label's current visibility as the alpha.
	/// </summary>
	public virtual void SetTextAlpha()
	{
		if(textButton != null && textButton.label != null) {
			SetTextAlpha(textButton.label.visibility);
		}
	}

	/// <summary>
	/// Sets the label target to alpha only while the element is active, the text is visible and
	/// text is enabled; otherwise the target is 0. The flag, link and secondary icons take the
	/// label's current eased visibility at call time, not the new target. The flag GameObject is
	/// switched off at 0 and switched on above 0 while non-text components are visible.
	/// </summary>
	public virtual void SetTextAlpha(float alpha)
	{
		int i = 0;

		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetTextAlpha(alpha);
		}

		if(textButton != null && textButton.label != null && textButton.label.text != null && updateTextColor == true) {
			textButtonLabelVisibility = alpha * ((isActive && text2D.visible && isTextEnabled) ? 1 : 0);

			UpdateImageComponent(textButton.label);

			if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
				mirrorGUIHierarchyText2D.SetFlagAlpha(textButton.label.visibility);
			}

			if(flag != null && flag.image != null) {
				flag.SetVisibility(textButton.label.visibility * ((isActive && text2D.visible && isFlagEnabled && nonTextComponentsVisible) ? 1 : 0));

				if(flag.visibility > 0 && flag.gameObject.activeSelf == false && nonTextComponentsVisible == true) {
					flag.gameObject.SetActive(true);
				}
				if(flag.visibility == 0 && flag.gameObject.activeSelf == true) {
					flag.gameObject.SetActive(false);
				}

				UpdateImageComponent(flag);
			}

			if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
				mirrorGUIHierarchyText2D.SetLinkAlpha(textButton.label.visibility);
			}

			if(link != null && link.image != null) {
				link.SetVisibility(nonTextComponentsVisible == true ? textButton.label.visibility : 0);

				UpdateImageComponent(link);
			}
			
			for(i = 0; i < secondaryFunctionIcons.Length; i++) {
				secondaryFunctionIcons[i].SetVisibility(textButton.label.visibility);
			}
		}
	}

	/// <summary>
	/// Re-applies the label's current color.
	/// </summary>
	public virtual void SetTextColor()
	{
		if(textButton != null && textButton.label != null && textButton.label.text != null) {
			SetTextColor(textButton.label.text.color);
		}
	}

	/// <summary>
	/// Writes the RGB only when it differs, and passes the alpha on to SetTextAlpha.
	/// </summary>
	public virtual void SetTextColor(Color color)
	{
		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetTextColor(color);
		}

		if(textButton != null && textButton.label != null && textButton.label.text != null && updateTextColor == true) {
			if(textButton.label.text.color.r != color.r || textButton.label.text.color.g != color.g || textButton.label.text.color.b != color.b) {
				textButton.label.text.color = color;
			}
		}
		SetTextAlpha(color.a);
	}

	/// <summary>
	/// The value takes effect once the countdown in Update reaches 0; see the countdown trace in
	/// Update.
	/// </summary>
	public void SetUpdatePosition(bool _updatePosition, int delay)
	{
		updatePositionValue = _updatePosition;
		updatePositionCountdown = delay;
	}

	private bool updatePositionValue = true;
	private int updatePositionCountdown = -1;

	public virtual void SetBackgroundAlpha()
	{
	}

	/// <summary>
	/// Refreshes the image's enabled state to match its visibility and re-runs the selection and
	/// padding update.
	/// </summary>
	public virtual void SetBackgroundAlpha(float alpha)
	{
		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetBackgroundAlpha(alpha);
		}

		if(textButton != null && textButton.image != null && updateBackgroundColor == true) {
			alpha = alpha * ((isActive && text2D.visible && isBackgroundEnabled) ? 1 : 0);
			UpdateImageComponent(textButton);
		}
		UpdateSelectionVisibility();
	}

	public virtual void SetBackgroundColor()
	{
		if(textButton != null && textButton.image != null) {
			SetBackgroundColor(textButton.image.color);
		}
	}

	public virtual void TransferToWorldSpace()
	{
		layoutDefault.TransferToWorldSpace(this);
	}

	public virtual void TransferToOverlay()
	{
		layoutDefault.TransferToOverlay(this);
	}

	/// <summary>
	/// Multiplies the alpha by 2.55 while active, visible and background-enabled, otherwise by 0.
	/// For example, 0.2 becomes 0.51 and 0.4 becomes 1.02. This value becomes the button's
	/// visibility target. A drop from visible to 0 calls UpdateVisibility at once, so the button
	/// hides now instead of on the next frame.
	/// </summary>
	public virtual void SetBackgroundColor(Color color)
	{
		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetBackgroundColor(color);
		}

		color.a = color.a*(2.55f*(((isActive && text2D.visible && isBackgroundEnabled == true) ? 1 : 0)));

		if(textButtonVisibility > 0 && color.a == 0) {
			textButtonVisibility = color.a;
			UpdateVisibility();
		} else {
			textButtonVisibility = color.a;
		}

		// Without a custom texture, the image data is swapped between the grey and colored
		// variants to match the new color.
		if(textButton != null && text2D.backgroundTexture == null) {
			string imageDataItemName = "Text2D Bg Grey";
			if(kService.textManager.IsBackgroundColored(color)) {
				imageDataItemName = "Text2D Bg Colored";
			}
			textButton.SetImageData(manager.GetImageData(imageDataItemName));
		}

		if(text2D.backgroundTexture != null && textButton != null && textButton.image != null) {
			// With a custom texture, the tint RGB is forced to white. The whole color, including
			// the scaled alpha, is written only when the RGB differs.
			color.r = 1;
			color.g = 1;
			color.b = 1;
			
			if(textButton.image.color.r != color.r || textButton.image.color.g != color.g || textButton.image.color.b != color.b) {
				textButton.image.color = color;
			}
		} else if(textButton != null && textButton.image != null && updateBackgroundColor == true) {
			if(textButton.image.color.r != color.r || textButton.image.color.g != color.g || textButton.image.color.b != color.b) {
				textButton.image.color = color;
			}

			UpdateImageComponent(textButton);
		}

		UpdateSelectionVisibility();
	}

	public virtual void SetHint(string _hint)
	{
		if(mirrorGUIHierarchyText2D != null && isMirrorGUIHierarchyText2D == false) {

		}
	}

	public virtual void SetHintColor()
	{
		SetHintColor(Color.clear);
	}

	/// <summary>
	/// In hidden-hint mode the alpha is forced to 0.0001 and written straight to hint.visibility.
	/// The image color is scaled by 1.5 when gated on (0.5 becomes 0.75), and it is written only
	/// when the RGB differs.
	/// </summary>
	public virtual void SetHintColor(Color color)
	{
		if(hint != null && useHiddenHintButton == true) {
			color.a = 0.0001f;
			hint.visibility = color.a;
		}

		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetHintColor(color);
		}

		if(hint != null && hint.image != null) {
			color.a = color.a*(1.5f*((isActive && text2D.visible && isHintEnabled) ? 1 : 0));
			if(hint.image.color.r != color.r || hint.image.color.g != color.g || hint.image.color.b != color.b) {
				hint.image.color = color;
			}
		}
	}

	public virtual void SetSelectionAlpha()
	{
		SetSelectionAlpha(0);
	}

	/// <summary>
	/// None gives a target of 0; Normal and Wrong give alpha times 1.5 when gated on. The
	/// parameterless overload passes 0, so after SetActive the target is 0 in every state until
	/// SetSelectedState sets it again.
	/// </summary>
	public virtual void SetSelectionAlpha(float alpha)
	{
		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetSelectionAlpha(alpha);
		}

		if(selection != null && selection.image != null) {

			alpha = alpha*(1.5f*((isActive && text2D.visible && isSelectionEnabled) ? 1 : 0));

			switch(selectedState)
			{
			case TextSelectedState.None:
				selectionVisibility = 0;
				break;
			case TextSelectedState.Normal:
				selectionVisibility = alpha;
				break;
			case TextSelectedState.Wrong:
				selectionVisibility = alpha;
				break;
			}
		}
	}

	public virtual void SetFlagAlpha()
	{
	}

	public virtual void SetFlagAlpha(float alpha)
	{
	}

	public virtual void SetLinkAlpha()
	{
	}

	public virtual void SetLinkAlpha(float alpha)
	{
	}

	public virtual void SetHintAlpha()
	{
		SetHintAlpha(0);
	}

	/// <summary>
	/// In hidden-hint mode the alpha is forced to 0.0001. While the element is active, visible and
	/// hint-enabled, the hint then stays just above zero and keeps its GameObject active. The hint
	/// GameObject is switched off whenever its visibility reaches 0.
	/// </summary>
	public virtual void SetHintAlpha(float alpha)
	{
		if(hint != null && useHiddenHintButton == true) {
			alpha = 0.0001f;
			hint.visibility = alpha;
		}

		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetHintAlpha(alpha);
		}

		if(hint != null && hint.image != null) {
			alpha = alpha*(1.5f*((isActive && text2D.visible && isHintEnabled) ? 1 : 0));
			
			hint.SetVisibility(nonTextComponentsVisible == true ? alpha : 0);

			if(hint.visibility == 0 && hint.gameObject.activeSelf == true) {
				hint.gameObject.SetActive(false);
			}
			if(hint.visibility > 0 && hint.gameObject.activeSelf == false && nonTextComponentsVisible == true) {
				hint.gameObject.SetActive(true);
			}
		}
	}

	public virtual void SetMirrorGUIHierarchyText2D()
	{
		isMirrorGUIHierarchyText2D = true;
	}

	public virtual void SetMirrorGUIHierarchyText2D(GUIHierarchyText2D _mirrorGUIHierarchyText2D)
	{
		mirrorGUIHierarchyText2D = _mirrorGUIHierarchyText2D;
	}

	public virtual GUIHierarchyText2D GetMirrorGUIHierarchyText2D()
	{
		return mirrorGUIHierarchyText2D;
	}

	/// <summary>
	/// Enables the Image component only while its visibility is above zero.
	/// </summary>
	public virtual void UpdateImageComponent(GUIHierarchyImage guiHierarchyImage)
	{
		if(guiHierarchyImage.visibility > 0) {
			if(guiHierarchyImage.image.enabled == false) {
				guiHierarchyImage.image.enabled = true;
			}
		} else {
			if(guiHierarchyImage.image.enabled == true) {
				guiHierarchyImage.image.enabled = false;
			}
		}
	}

	/// <summary>
	/// Returns the higher of the selection and button visibilities, the button's alone if there is
	/// no selection, or 0 if there is no button.
	/// </summary>
	public virtual float GetVisibility()
	{
		if(textButton != null && selection != null) {
			return Mathf.Max(selection.visibility, textButton.visibility);
		} else if(textButton != null) {
			return textButton.visibility;
		} else {
			return 0;
		}
	}

	public virtual void UpdateImageComponent(GUIHierarchyLabel guiHierarchyLabel)
	{
		// The label's Text stays enabled while it is visible, and also whenever this element is
		// parented to the layout's inactive text wrapper.
		if(guiHierarchyLabel.visibility > 0 || rectTransform.parent == layoutDefault.inactiveText2DWrapper.transform) {
			if(guiHierarchyLabel.text.enabled == false) {
				guiHierarchyLabel.text.enabled = true;
			}
		} else {
			if(guiHierarchyLabel.text.enabled == true) {
				guiHierarchyLabel.text.enabled = false;
			}
		}
	}

	public bool IsActive()
	{
		return isActive;
	}

	/// <summary>
	/// Order matters here: forward to the mirror, register with the layout, reveal if activating,
	/// store the flag, and delay the label size read by two frames. An Update then runs at once
	/// when activating an initialized element, so its position and rect are current before every
	/// alpha setter re-runs with the new gate. Deactivating also hides the shared hint if it is
	/// showing this text.
	/// </summary>
	public override void SetActive(bool _active)
	{
		if(testMode) {
			Debug.Log(gameObject.name + " - SetActive " + _active);
		}

		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetActive(_active);
		}

		if(layoutDefault != null) {
			layoutDefault.RegisterText2DActive(this, _active);
		}

		if(_active && isConcealed) {
			RevealHierarchy();
		}

		isActive = _active;

		setLabelSizeDelay = 2;

		if(isActive && initialized == true) {
			Update();
		}

		SetTextAlpha();
		SetBackgroundAlpha();
		SetSelectionAlpha();
		SetFlagAlpha();
		SetHintAlpha();

		UpdateLabel();

		if(_active == false && guiHierarchyHint != null && guiHierarchyHint.text2D != null && guiHierarchyHint.text2D == text2D) {
			guiHierarchyHint.Hide();
		}
	}

	/// <summary>
	/// Stores the size in the label's font data, refreshes the text and then re-sizes the button
	/// through UpdateLabel.
	/// </summary>
	public virtual void SetFontSize(int _fontSize)
	{
		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetFontSize(_fontSize);
		}

		if(textButton != null && textButton.label != null) {
			textButton.label.fontData.fontSize = _fontSize;
			textButton.label.UpdateText();

			UpdateLabel();
		}
	}

	public virtual void SetFontStyle(FontStyle _fontStyle)
	{
	}

	public virtual void SetDepth(float _depth)
	{
	}

	public virtual void SetAlignment(TextAlignment _alignment)
	{
	}

	public virtual void SetFont(Font _font)
	{
	}

	public virtual void SetLineSpacing(float _lineSpacing)
	{
	}

	public virtual void SetFlagTexture(Texture2D texture)
	{
	}

	/// <summary>
	/// Primary and Secondary load the flag image named from the matching language id; other modes
	/// leave the flag unchanged.
	/// </summary>
	public virtual void SetLanguageMode(TextLanguageMode _languageMode)
	{
		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetLanguageMode(_languageMode);
		}

		if(flag != null) {
			GUIHierarchyImageData imageData;

			switch(_languageMode) {
				case TextLanguageMode.Primary:									
					imageData = manager.GetImageData("Icon flag_"+kData.language.id);
					flag.SetImageData(imageData);
					break;
				case TextLanguageMode.Secondary:
					imageData = manager.GetImageData("Icon flag_"+kData.secondaryLanguage.id);
					flag.SetImageData(imageData);
					break;
			}
		}
	}

	public virtual void SetBackgroundTexture(Texture2D texture)
	{
		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetBackgroundTexture(texture);
		}
	}

	/// <summary>
	/// Applies the layer to this object, the text button and its label, the hint, the flag and the
	/// selection.
	/// </summary>
	public virtual void SetLayer(int _layer)
	{
		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetLayer(_layer);
		}

		gameObject.layer = _layer;

		if(textButton != null && textButton.label != null) {
			textButton.gameObject.layer = _layer;
			textButton.label.gameObject.layer = _layer;
		}

		if(hint != null) {
			hint.gameObject.layer = _layer;
		}

		if(flag != null) {
			flag.gameObject.layer = _layer;
		}

		if(selection != null) {
			selection.gameObject.layer = _layer;
		}
	}

	public virtual void SetTextEnabled(bool _enabled)
	{
		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetTextEnabled(_enabled);
		}

		isTextEnabled = _enabled;
	}

	/// <summary>
	/// Chooses the background padding or 6 on each side; the layout and label are refreshed only
	/// when the padding actually changes. backgroundOpaque is not updated here, so
	/// UpdateSelectionVisibility can change the padding again later.
	/// </summary>
	public virtual void SetBackgroundEnabled(bool _enabled)
	{
		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetBackgroundEnabled(_enabled);
		}

		isBackgroundEnabled = _enabled;

		if(textButton != null && textButton.layoutGroupSettings != null) {
			if(isBackgroundEnabled) {
				usedpadding = GetBackgroundPadding();
			} else {
				usedpadding = new RectOffset(
					6,
					6,
					6,
					6
				);
			}
			if(
				textButton.layoutGroupSettings.padding.left != usedpadding.left ||
				textButton.layoutGroupSettings.padding.right != usedpadding.right ||
				textButton.layoutGroupSettings.padding.top != usedpadding.top ||
				textButton.layoutGroupSettings.padding.bottom != usedpadding.bottom
			) {
				textButton.layoutGroupSettings.padding = usedpadding;
				textButton.layoutGroupSettings.paddingMirror = true;
				textButton.SetHorizontalLayoutGroup(textButton.layoutGroupSettings);
				
				UpdateLabel();
			}
		}
	}

	public virtual void SetSelectionEnabled(bool _enabled)
	{
		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetSelectionEnabled(_enabled);
		}

		isSelectionEnabled = _enabled;
	}

	public virtual void SetFlagEnabled(bool _enabled)
	{
		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetFlagEnabled(_enabled);
		}

		isFlagEnabled = _enabled;
	}

	public virtual void SetHintEnabled(bool _enabled)
	{
		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetHintEnabled(_enabled);
		}

		isHintEnabled = _enabled;
	}

	public virtual void SetSelectedState(TextSelectedState state)
	{
		SetSelectedState(state, false);
	}

	/// <summary>
	/// The mirror gets the non-forced overload. Normal and Wrong load their own selection image and
	/// target 1. Forcing sets the current visibility to the target, so UpdateSelectionVisibility
	/// finds no gap and only checks the padding; the snapped value is not capped by the image
	/// alpha.
	/// </summary>
	public virtual void SetSelectedState(TextSelectedState state, bool forceUpdate)
	{
		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetSelectedState(state);
		}

		selectedState = state;

		if(selection != null) {
			switch(state)
			{
				case TextSelectedState.None:
					selectionVisibility = 0;
					break;
				case TextSelectedState.Normal:
					selection.SetEmptyImage(false);
					selection.SetImageData(manager.GetImageData("Text2D Bg Selected Normal"));
					selectionVisibility = 1;
					break;
				case TextSelectedState.Wrong:
					selection.SetEmptyImage(false);
					selection.SetImageData(manager.GetImageData("Text2D Bg Selected Wrong"));
					selectionVisibility = 1;
					break;
			}

			if(forceUpdate) {
				selection.visibility = selectionVisibility;
				UpdateSelectionVisibility();
			}
		}
	}

	public virtual void SetGUIHierarchyHint(GUIHierarchyHint _guiHierarchyHint)
	{
		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetGUIHierarchyHint(_guiHierarchyHint);
		}

		guiHierarchyHint = _guiHierarchyHint;
	}

	public virtual void SetText2D(kText2D _text2D)
	{
		if(mirrorGUIHierarchyText2D != null && !isMirrorGUIHierarchyText2D) {
			mirrorGUIHierarchyText2D.SetText2D(_text2D);
		}

		text2D = _text2D;
	}

	/// <summary>
	/// Starts from the label size unless the text is hidden. It adds horizontal padding only for a
	/// background, a non-default mode or a selection, and always adds vertical padding, then
	/// applies the 45 minimum and each active icon's width. For example, a 100x20 label with 14/8
	/// padding becomes 128x36, then 128x45; an active flag makes it 153 wide. At skinSize 1 and
	/// screen (500, 300), the origin is (423.5, 277.5).
	/// </summary>
	public virtual Rect CalculateRect()
	{
		if(currentCalcualtedRect.width == 0 && currentCalcualtedRect.height == 0) {
			if(textButton != null) {
				if(text2D.GetHiddenState() != TextHiddenState.Hidden) {
					currentCalcualtedRect.width = labelSize.x;
					currentCalcualtedRect.height = labelSize.y;
				}

				if(text2D.background || text2D.GetMode() != TextMode.Default || text2D.GetSelectedState() != TextSelectedState.None) {
					currentCalcualtedRect.width = currentCalcualtedRect.width + textButton.horizontalLayoutGroup.padding.left + textButton.horizontalLayoutGroup.padding.right;
				}

				currentCalcualtedRect.height = currentCalcualtedRect.height + textButton.horizontalLayoutGroup.padding.top + textButton.horizontalLayoutGroup.padding.bottom;

				currentCalcualtedRect.width = Mathf.Max(currentCalcualtedRect.width, textButton.layoutElement.minWidth);
				currentCalcualtedRect.height = Mathf.Max(currentCalcualtedRect.height, textButton.layoutElement.minHeight);

				if(link != null && link.gameObject.activeSelf == true) {
					currentCalcualtedRect.width = currentCalcualtedRect.width + link.layoutElement.preferredWidth;
				}

				if(flag != null && flag.gameObject.activeSelf == true) {
					currentCalcualtedRect.width = currentCalcualtedRect.width + flag.layoutElement.preferredWidth;
				}

				if(useHiddenHintButton == false && hint != null && hint.gameObject.activeSelf == true) {
					currentCalcualtedRect.width = currentCalcualtedRect.width + hint.layoutElement.preferredWidth;
				}

				currentCalcualtedRect.x = screenPosition.x - currentCalcualtedRect.width*0.5f*kGlobals.skinSize;
				currentCalcualtedRect.y = screenPosition.y - currentCalcualtedRect.height*0.5f*kGlobals.skinSize;
			} else {
				currentCalcualtedRect = base.GetRect();
			}
		}

		return currentCalcualtedRect;
	}

	public virtual Rect GetRectForHint()
	{
		// Uses the text button's own rect, without the side icons.
		return textButton.GetRect();
	}

	/// <summary>
	/// When a rect exists and the button or label is visible, it recalculates and stores the result
	/// as visibleRect. When both are hidden, it returns the last visible bounds. The stored rect is
	/// reassigned before its size is multiplied by skinSize.
	/// </summary>
	public override Rect GetRect()
	{
		if(textButton != null) {
			if(rect.width > 0 && rect.height > 0) {
				if(textButton.visibility > 0 || textButton.label.visibility > 0) {
					visibleRect = CalculateRect();
					rect = visibleRect;
				} else {
					rect = visibleRect;
				}
			} else {
				rect = CalculateRect();
			}
		}
		
		rect.width = rect.width*kGlobals.skinSize;
		rect.height = rect.height*kGlobals.skinSize;

		return rect;
	}

	/// <summary>
	/// The primary always reports pointer entry to the manager; the mirror reports it only in VR
	/// mode.
	/// </summary>
	public virtual void OnPointerEnter(PointerEventData eventData)
	{
		if(layoutDefault.GetVRMode() == true || isMirrorGUIHierarchyText2D == false) {
			if(manager != null) {
				manager.RegisterPointerEnter(this, eventData);
			}
		}
	}

	public virtual void OnPointerExit(PointerEventData eventData)
	{
		if(layoutDefault.GetVRMode() == true || isMirrorGUIHierarchyText2D == false) {
			if(manager != null) {
				manager.RegisterPointerExit(this, eventData);
			}
		}
	}

	public virtual void OnPointerEnter(object[] _params)
	{
	}

	public virtual void OnPointerExit(object[] _params)
	{
	}

	/// <summary>
	/// Expects the PointerEventData at index 0 and the clicked button at index 1. A click count
	/// below 2 is sent as a single click and anything higher as a double click. Hint clicks also
	/// need time to be running (timeScale above 0) and activate the shared hint. Link clicks need
	/// no visibility check and are always single. SendMessage with DontRequireReceiver raises no
	/// error if the callback object has no handler.
	/// </summary>
	public virtual void OnButtonClick(object[] _params)
	{
		PointerEventData pointerEventData = (PointerEventData)_params[0];

		GUIHierarchyButton button = (GUIHierarchyButton)_params[1];

		if(button == hint) {
			if(text2D.visible == true && isHintEnabled == true && Time.timeScale > 0) {
				textClickStruct.text2D = text2D;
				textClickStruct.region = TextRegion.Hint;
				if(guiHierarchyHint != null) {
					guiHierarchyHint.SetActive(true);
				}

				if(pointerEventData.clickCount < 2) {
					k.textManager.DoText2DClick(textClickStruct);
				} else {
					k.textManager.DoText2DDoubleClick(textClickStruct);
				}
			}
		}

		if(button == flag) {
			if(text2D.visible == true && isFlagEnabled == true) {
				textClickStruct.text2D = text2D;
				textClickStruct.region = TextRegion.Flag;

				if(pointerEventData.clickCount < 2) {
					k.textManager.DoText2DClick(textClickStruct);
				} else {
					k.textManager.DoText2DDoubleClick(textClickStruct);
				}
			}
		}

		if(button == link) {
			textClickStruct.text2D = text2D;
			textClickStruct.region = TextRegion.Link;
			
			k.textManager.DoText2DClick(textClickStruct);
		}

		if(button == textButton) {
			if(textButtonCallbackGameObject != null) {
				textButtonCallbackGameObject.SendMessage("OnButtonClick", _params, SendMessageOptions.DontRequireReceiver);
			} else {
				textClickStruct.text2D = text2D;
				textClickStruct.region = TextRegion.Text;
				if(pointerEventData.clickCount < 2) {
					k.textManager.DoText2DClick(textClickStruct);
				} else {
					k.textManager.DoText2DDoubleClick(textClickStruct);
				}
			}
		}
	}
}
