/*
 * Builds a UI window out of header, body and footer elements, shows and hides it with animation
 * clips, lets the user drag it, and swaps which of several registered content panels is visible
 * inside it. InitializeHierarchy creates or configures each missing child element, using image ids
 * and heights chosen by windowType, and Initialize then collects the graphics whose visibility the
 * window drives. Each frame, Update advances the open and close animation state, the content
 * change cycle (fade out, swap, fade in) and several frame countdowns, and consumes the one-shot
 * show and hide flags. Contents passed to RegisterContent are parked in the hidden
 * contentContainer, so that element must exist first. Changing windowContentIndex moves the chosen
 * content to its visible parent. Sizes are kept in unscaled units and multiplied by
 * manager.skinSize when compared with measured rects.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Debug = RenderSharp.Debug;

[System.Serializable]
public class GUIHierarchyWindow : GUIHierarchyGraphicFrame, IDragHandler, IPointerUpHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {

	/// <summary>
	/// Not read anywhere in this class.
	/// </summary>
	public int left = 10;
	public int top = 10;
	/// <summary>
	/// Design width in unscaled units. Awake copies it into sizeDelta when there is no custom
	/// window, InitializeHierarchy uses it as the preferred width, and UpdateHeaderSize multiplies
	/// it by skinSize and uses it as a lower bound.
	/// </summary>
	public int width  = 200;
	/// <summary>
	/// Design height in unscaled units, used as the preferred height in InitializeHierarchy.
	/// </summary>
	public int height = 200;

	/// <summary>
	/// When false, OnDrag still focuses the window and may still adjust alignment, but it never
	/// moves the window.
	/// </summary>
	public bool draggable  = true;
	/// <summary>
	/// Read while the hierarchy is being built. It decides whether a scroll rect is created, how
	/// much top and bottom padding the body gets, and whether body and bodyContent are given a very
	/// large preferred height. Changing it afterwards has no effect on elements that already exist.
	/// </summary>
	public bool scrollableContent  = true;
	/// <summary>
	/// When false, Initialize deactivates the close button's padding wrapper, or the button itself
	/// if there is no wrapper.
	/// </summary>
	public bool closable = true;

	/// <summary>
	/// Moves from Opening to Opened and from Closing to Closed once the matching clip has ended.
	/// Show(float) and Hide(float, bool) set the Opening and Closing values.
	/// </summary>
	public GUIHierarchyWindowAnimationState windowAnimationState;
	/// <summary>
	/// The fade state of the content area. UpdateContentAnimationState advances it, and
	/// UpdateContentFading reads it to decide when to swap or finish a content change.
	/// </summary>
	public GUIHierarchyContentAnimationState contentAnimationState;

	public GUIHierarchyWindowSizeReference widthReference;
	public GUIHierarchyWindowSizeReference heightReference;

	public GUIHierarchyScrollRect windowScrollRect;

	public GUIHierarchyElement scrollContentWrapper;
	public GUIHierarchyElement layoutContainer;
	public GUIHierarchyImage header;
	public GUIHierarchyImage body;
	public GUIHierarchyImage footer;

	public GUIHierarchyButton closeButton;
	public GUIHierarchyImage icon;

	public GUIHierarchyElement headerContent;
	public GUIHierarchyElement bodyContent;
	public GUIHierarchyElement footerContent;

	public GUIHierarchyElement contentWrapper;
	public GUIHierarchyElement contentContainer;

	public GUIHierarchyElement headerContentLeft;
	public GUIHierarchyElement headerContentCenter;
	public GUIHierarchyElement headerContentRight;
	public GUIHierarchyElement closeButtonPadding;

	public GUIHierarchyElement iconPadding;
	public GUIHierarchyElement iconVisualBorder;
	public GUIHierarchyLabel title;
	public GUIHierarchyElement titleWrapper;

	public WindowIconType iconType;
	public WindowTitleAlign titleAlign;
	public WindowType windowType;

	/// <summary>
	/// When left unassigned, this clip and the three others are filled from the manager's asset
	/// database by GetAnimationClips.
	/// </summary>
	public AnimationClip animationClipOpen;
	public AnimationClip animationClipClose;

	/// <summary>
	/// False until the first content change has run. That first change is applied at once, with no
	/// fade.
	/// </summary>
	protected bool firstContentShown = false;

	/// <summary>
	/// One-shot trigger. Update calls Show() when it finds this set and then clears it.
	/// </summary>
	public bool show = false;
	/// <summary>
	/// One-shot trigger. Update calls Hide() when it finds this set and then clears it.
	/// </summary>
	public bool hide = false;

	[Range(0.0F, 1.0F)]
	public float contentVisibility = 1f;

	public GUIHierarchyGraphic[] contentGraphic = new GUIHierarchyGraphic[0];
	public Graphic[] contentBaseGraphic = new Graphic[0];

	/// <summary>
	/// Indexed by content index. Slots can be null when RegisterContent places a content at an
	/// index beyond the current length.
	/// </summary>
	public GUIHierarchyWindowContent[] windowContents = new GUIHierarchyWindowContent[0];
	/// <summary>
	/// Index of the content to show. -1 means none is selected. Update reacts when this differs
	/// from lastWindowContentIndex, so assigning it directly or through SetWindowContentIndex is
	/// what starts a content change.
	/// </summary>
	public int windowContentIndex = -1;
	/// <summary>
	/// The index last acted on. Comparing it with windowContentIndex lets a change trigger exactly
	/// once.
	/// </summary>
	protected int lastWindowContentIndex = -1;

	public float transitionDuration = 0.3f;
	/// <summary>
	/// Duration passed to the content fade-out and fade-in clips.
	/// </summary>
	public float contentChangeDuration = 0.3333f;

	public GUIHierarchyWindowContentChangeState contentChangeState;
	public AnimationClip animationClipContentFadeOut;
	public AnimationClip animationClipContentFadeIn;

	public kCustomWindow customWindow;
	public kWindow window;

	public GUIHierarchyElement positionAnchor;

	/// <summary>
	/// Pending title text. DoContentChange pushes it into the title label and then empties it, so
	/// the title changes together with the content.
	/// </summary>
	protected string titleString = "";
	protected string rawTitleString = "";
	protected GUITextData titleLabel = new GUITextData();

	/// <summary>
	/// Image ids and heights chosen per windowType by GetElementImageSettings, and read when the
	/// header, body and footer images are created.
	/// </summary>
	protected string headerImageId = "";
	protected string footerImageId = "";
	protected string bodyImageId = "";
	protected string titleId = "";

	/// <summary>
	/// Heights in unscaled units. GetDesiredHeight multiplies them by skinSize, while
	/// GetContentOuterHeight adds them unscaled.
	/// </summary>
	protected int headerHeight = 0;
	protected int footerHeight = 0;

	protected GUIHierarchyElementLayoutGroupSettings bodyLayoutGroupSettings;

	protected RectOffset baseContentWrapperPadding;
	protected GUIHierarchyElementLayoutGroupSettings contentWrapperVerticalLayoutGroupSettings;
	protected GUIHierarchyElementLayoutGroupSettings headerLayoutGroupSettings;
	protected GUIHierarchyElementLayoutGroupSettings footerLayoutGroupSettings;
	protected RectOffset contentWrapperPadding;
		
	/// <summary>
	/// Elements placed in each header column. GetMinimumHeaderWidth sums their widths. Only
	/// wrappers created by CreateIcon and InitializeHierarchy are recorded here.
	/// </summary>
	protected GUIHierarchyElement[] headerContentLeftChildren = new GUIHierarchyElement[0];
	protected GUIHierarchyElement[] headerContentCenterChildren = new GUIHierarchyElement[0];
	protected GUIHierarchyElement[] headerContentRightChildren = new GUIHierarchyElement[0];

	protected RectTransform iconAndLabelParent;
	protected RectTransform iconParent;
	protected RectTransform labelParent;

	protected bool hoverState = false;
	protected bool animationClipsGot = false;
	/// <summary>
	/// Set when SetPositionByAnchor runs while a reveal countdown is still pending, so that
	/// RevealHierarchy repeats the anchor positioning at reveal time.
	/// </summary>
	protected bool setPositionByAnchorOnReveal = false;

	/// <summary>
	/// Frame countdown. -1 means idle. Update decrements it while it is above -1 and calls
	/// LateDoContentChange on the frame it reaches 0.
	/// </summary>
	protected int lateDoContentChangeCountdown = -1;
	protected int lateDoContentChangeCountdownStart;

	protected RectTransform layoutDefaultRectTransform;
	protected RectTransform virtualScreenRectTransform;
	protected Canvas windowCanvas;

	protected bool pingNewWindow = false;

	protected bool useGUIHierarchyExtendedLayoutElement = true;
	protected GUIHierarchyExtendedLayoutElement guiHierarchyExtendedLayoutElement;

	protected float leftContentWidth;
	protected float centerContentWidth;
	protected float rightContentWidth;
	protected float headerPaddingOffset;
	protected float minimumHorizontalOffset = 0f;
	protected float minimumVerticalOffset = 0f;

	/// <summary>
	/// Graphics left out of the window's own graphic list, and so out of the window's visibility
	/// handling. Filled by Initialize and AddGraphicException.
	/// </summary>
	protected GUIHierarchyGraphic[] graphicExceptions = new GUIHierarchyGraphic[0];

	/// <summary>
	/// Extra width added to each non-empty header column, on both sides, before scaling by
	/// skinSize.
	/// </summary>
	protected float fixedPaddingOffset = 5f;

	/// <summary>
	/// True from Show(float) until Hide(float, bool). While it is true, further Show(float) and
	/// Show(Vector2) calls do nothing.
	/// </summary>
	protected bool windowShown;
	/// <summary>
	/// When enabled, DoContentChange can postpone the fade-in by contentFadeInDelayMax frames
	/// instead of starting it at once.
	/// </summary>
	protected bool useContentFadeInDelay;
	/// <summary>
	/// True between StartContentChange and DoContentChange. UpdateContentFading uses it to swap
	/// content exactly once after the fade-out ends.
	/// </summary>
	protected bool doContentChangeInbound;

	protected bool adjustWindowAlignment = true;
	protected bool onAlignmentChange = true;

	/// <summary>
	/// Content index that SelectContent could not find. UpdateWindowContentIndex retries it every
	/// frame until a non-null content exists at that index.
	/// </summary>
	protected int pendingSelectContentIndex = -1;

	/// <summary>
	/// Frame countdowns, with -1 meaning idle. Update acts at 0 and then decrements to -1. With the
	/// maximum of 2, the action runs on the third Update after the countdown is armed.
	/// </summary>
	protected int contentFadeInDelay = -1;
	protected int contentFadeInDelayMax = 2;
	protected int doStartContentChange = -1;
	protected int doStartContentChangeMax = 2;

	protected GUIHierarchyLayoutDefault layoutDefault;

	/// <summary>
	/// Scratch vectors reused by several methods. Each use overwrites them before reading.
	/// </summary>
	private Vector2 tmpV2;
	private Vector3 tmpV3;
	private CanvasGroup canvasGroup;

	/// <summary>
	/// Appends one graphic by building a new array, so existing references to the old array are not
	/// updated. A null argument is ignored.
	/// </summary>
	public virtual void AddContentHierarchyGraphic ( GUIHierarchyGraphic hierarchyGraphic ) {
		if ( hierarchyGraphic != null ) {
			this.contentGraphic = this.contentGraphic.Concat( new GUIHierarchyGraphic [] { hierarchyGraphic } ).ToArray();
		}		
	}
		
	public virtual void AddContentGraphic ( Graphic contentGraphic ) {
		if ( contentGraphic != null ) {
			this.contentBaseGraphic = this.contentBaseGraphic.Concat( new Graphic [] { contentGraphic } ).ToArray();
		}		
	}

	/// <summary>
	/// Only the width of sizeDelta is set here, from the custom window's width when one is assigned
	/// and otherwise from width. The height is left as it is.
	/// </summary>
	public override void Awake () {
		base.Awake();

		tmpV2 = this.rectTransform.sizeDelta;

		if ( customWindow ) {
			customWindow.SetGUIHierarchyWindow( this );
			tmpV2.x = customWindow.width;
		} else {
			tmpV2.x = width;
		}

		this.rectTransform.sizeDelta = tmpV2;

		// The window reference is looked up only when none was assigned beforehand.
		if ( this.window == null ) {
			this.GetWindowReference();
		}
	}

	/// <summary>
	/// Looks among the kWindow components on the custom window's GameObject for the one that is
	/// that same custom window instance. If there is no custom window or no component matches,
	/// window stays null.
	/// </summary>
	public virtual void GetWindowReference () {
		int i = 0;

		if ( customWindow ) {
			Component[] temps = customWindow.gameObject.GetComponents<kWindow>();

			i = 0;

			while ( i < temps.Length ) {
				if ( temps[i] as kCustomWindow == customWindow ) {
					this.window = (kWindow) temps[i];

					return;
				}

				i++;
			}
		}
	}

	public override void Start () {
		base.Start();
	}

	/// <summary>
	/// The order matters. Visibility and both animation states are updated before the show and hide
	/// flags and the content countdowns act, so the state checks below see the clip results from
	/// this frame.
	/// </summary>
	public override void Update () {
		base.Update();

		UpdateVisibility();
		UpdateContentFading();
		UpdateWindowAnimationState();
		UpdateContentAnimationState();

		if ( show ) {
			Show();

			this.show = false;
		}

		if ( hide ) {
			Hide();

			this.hide = false;
		}

		// Example: with the countdown at 2, it becomes 1 on the next frame, becomes 0 and fires on
		// the frame after, and then drops to -1 and stops.
		if ( lateDoContentChangeCountdown > -1 ) {
			lateDoContentChangeCountdown--;

			if ( lateDoContentChangeCountdown == 0 ) {
				LateDoContentChange();
			}
		}

		UpdateWindowContentIndex();

		// The fade-in is delayed only when DoContentChange armed this countdown because the
		// content had fully faded out. UpdateContentFading holds back any further swap until it
		// returns to -1.
		if ( useContentFadeInDelay ) {
			if ( contentFadeInDelay >= 0 ) {
				if ( contentFadeInDelay == 0 ) {
					PlayAnimationClip( animationClipContentFadeIn, contentChangeDuration );
				}

				contentFadeInDelay--;
			}
		}

		if ( doStartContentChange >= 0 ) {
			if ( doStartContentChange == 0 ) {
				StartContentChange();
			}

			doStartContentChange--;
		}
	}

	/// <summary>
	/// A new index is applied immediately when no content has been shown yet, when the window is
	/// inactive, or while it is still opening. Only an open, active window fades the old content
	/// out first.
	/// </summary>
	public virtual void UpdateWindowContentIndex () {
		if ( windowContentIndex != lastWindowContentIndex ) {
			lastWindowContentIndex = windowContentIndex;

			if ( !firstContentShown || !IsActive() || windowAnimationState == GUIHierarchyWindowAnimationState.Opening ) {
				DoContentChange();

				firstContentShown = true;
			} else {
				StartContentChange();
			}
		}

		// Retries a selection that failed earlier, for example a content registered after its
		// index was chosen. The retry stops once SelectContent finds it.
		if ( pendingSelectContentIndex > -1 ) {
			SelectContent( pendingSelectContentIndex );
		}
	}

	/// <summary>
	/// Layout updates requested through the base-class flags are held back while the layout
	/// container is inactive. The flags stay set, so they run once the container is active again.
	/// </summary>
	public override void UpdatePendingActions () {
		if ( layoutContainer != null && layoutContainer.gameObject.activeSelf ) {
			if ( pendingUpdateAutoLayout ) {
				this.UpdateAutoLayout();

				pendingUpdateAutoLayout = false;
			}

			if ( pendingForceUpdateAutoLayout ) {
				this.ForceUpdateAutoLayout( GUIHierarchyLayoutChangeType.None );

				pendingForceUpdateAutoLayout = false;
			}
		}
	}

	public override void ConcealHierarchy ( bool doDisable ) {
		base.ConcealHierarchy( doDisable );
	}

	/// <summary>
	/// Drives the content change cycle. When the fade-out has finished and a swap is still pending,
	/// DoContentChange runs. This waits while a fade-in delay countdown is in progress, which the
	/// condition expresses as delay &lt; 0. When the fade-in has finished, EndContentChange resets
	/// the state to None.
	/// </summary>
	public virtual void UpdateContentFading () {
		if ( contentChangeState == GUIHierarchyWindowContentChangeState.FadingOut ) {
			if ( contentAnimationState == GUIHierarchyContentAnimationState.FadedOut && doContentChangeInbound ) {
				if ( !useContentFadeInDelay || useContentFadeInDelay && contentFadeInDelay < 0 ) {
					DoContentChange();
				}
			}
		}

		if ( contentChangeState == GUIHierarchyWindowContentChangeState.FadingIn ) {
			if ( contentAnimationState == GUIHierarchyContentAnimationState.FadedIn ) {
				EndContentChange();
			}
		}
	}

	public override void UpdateVisibility () {
		int i = 0;

		base.UpdateVisibility();

		i = 0;

		// Each content gets the lower of the two fades. For example, a window visibility of 0.5
		// with contentVisibility 0.2 gives 0.2, so content is never more visible than the window.
		while ( i < windowContents.Length ) {
			if ( windowContents[i] != null ) {
				windowContents[i].visibility = Mathf.Min( visibility, contentVisibility );
			}

			i++;
		}

		// The CanvasGroup is found or added on first use and then cached.
		if ( canvasGroup == null ) {
			canvasGroup = gameObject.GetComponent<CanvasGroup>();

			if ( canvasGroup == null ) {
				canvasGroup = gameObject.AddComponent<CanvasGroup>();
			}
		}

		if ( canvasGroup != null ) {
			// Input is enabled only when both the window visibility and the group alpha are above
			// zero. A fully hidden window therefore neither takes clicks nor blocks clicks from
			// reaching what lies behind it.
			if ( visibility > 0 && canvasGroup.alpha > 0 ) {
				canvasGroup.interactable = true;
				canvasGroup.blocksRaycasts = true;
			} else {
				canvasGroup.interactable = false;
				canvasGroup.blocksRaycasts = false;
			}
		}
	}

	/// <summary>
	/// Computes an anchor point inside layoutDefaultRectTransform from the two alignments and moves
	/// the position anchor there. For a layout 800 wide and a window 200 wide, Center gives x = 400
	/// - 100 = 300, or 400 + 100 = 500 under RTL. For a layout 600 high and a window 100 high,
	/// Center gives y = 300 + 50 = 350, Top gives 600 and Bottom gives 0. Nothing happens if either
	/// alignment is None or if the layout or virtual screen reference is missing.
	/// </summary>
	public virtual void SetAnchorPositionByAlignment () {
		Vector2 position = Vector2.zero;
		bool doUpdate = false;

		if ( testMode ) {
			Debug.Log( "horizontalAlign - " + horizontalAlign.ToString() + " verticalAlign - " + verticalAlign.ToString() );
		}

		if ( layoutDefaultRectTransform != null && virtualScreen != null && horizontalAlign != HorizontalAlign.None && verticalAlign != VerticalAlign.None ) {
			switch ( horizontalAlign ) {
				case HorizontalAlign.Left:
					position.x = 0f;
					doUpdate = true;

					break;

				case HorizontalAlign.Center:
					if ( manager.isRTL ) {
						position.x = layoutDefaultRectTransform.rect.width * 0.5f + this.rectTransform.rect.width * 0.5f;
					} else {
						position.x = layoutDefaultRectTransform.rect.width * 0.5f - this.rectTransform.rect.width * 0.5f;
					}

					doUpdate = true;

					break;

				case HorizontalAlign.Right:
					position.x = layoutDefaultRectTransform.rect.width;
					doUpdate = true;

					break;
			}

			switch ( verticalAlign ) {
				case VerticalAlign.Top:
					position.y = layoutDefaultRectTransform.rect.height;
					doUpdate = true;

					break;

				case VerticalAlign.Center:
					position.y = layoutDefaultRectTransform.rect.height * 0.5f + this.rectTransform.rect.height * 0.5f;
					doUpdate = true;

					break;

				case VerticalAlign.Bottom:
					position.y = 0f;
					doUpdate = true;

					break;
			}

			if ( doUpdate ) {
				SetAnchorPosition( position );
			}
		}
	}

	/// <summary>
	/// A disabled or concealed window counts as inactive. Otherwise the answer comes from the
	/// layout container's own active flag, because that container, not the window object, is what
	/// gets toggled.
	/// </summary>
	public virtual bool IsActive () {
		if ( this.enabled == false || IsConcealed() ) {
			return false;
		}

		if ( layoutContainer != null ) {
			return layoutContainer.gameObject.activeSelf;
		} else {
			return gameObject.activeSelf;
		}
	}

	/// <summary>
	/// The layout container is toggled instead of the window GameObject when it exists, so the
	/// window component stays active and keeps receiving Update calls while it looks hidden.
	/// </summary>
	public override void SetActive ( bool _active ) {
		if ( layoutContainer != null ) {
			layoutContainer.gameObject.SetActive( _active );
		} else {
			gameObject.SetActive( _active );
		}
	}

	/// <summary>
	/// base.Show runs here and again inside Show(float) when the window is not yet shown.
	/// </summary>
	public override void Show () {
		if ( testMode ) {
			Debug.Log( gameObject.name + " - Show!!!" );
		}

		base.Show();

		Show( transitionDuration );
	}
		
	/// <summary>
	/// Expects [AnimationClip, float]. Unboxing the second item needs a boxed float exactly, so a
	/// boxed double or int throws InvalidCastException. Only the duration is passed on.
	/// </summary>
	public virtual void Show ( object[] _params ) {
		AnimationClip _animationClip = (AnimationClip) _params[0];
		float _transitionDuration = (float) _params[1];

		Show( _transitionDuration );
	}

	/// <summary>
	/// Queues actions instead of acting at once. Ended actions are cleared first. If the window is
	/// visible, a hide action comes first, then the anchor is placed at position, the window is
	/// placed by that anchor, and the open clip is played. windowShown is not changed here.
	/// </summary>
	public virtual void Show ( Vector2 position ) {
		if ( windowShown == false ) {
			if ( testMode ) {
				Debug.Log( gameObject.name + " - Show " + position.x + " " + position.y );
			}

			base.Show();

			if ( !animationClipsGot ) {
				this.GetAnimationClips();
			}

			ClearEndedActions();

			if ( !IsConcealed() ) {
				CreateHideAction( this.animationClipClose, this.transitionDuration );
			}

			CreateSetAnchorPositionAction( position );
			CreateSetPositionByAnchorAction();

			CreateShowAction( this.animationClipOpen, this.transitionDuration );
		}
	}

	/// <summary>
	/// Does nothing if the window is already marked shown. It aligns the anchor, loads any missing
	/// clips, and plays the open clip. The Opening state and the show event happen only when an
	/// open clip exists. Focus and windowShown are set either way.
	/// </summary>
	public virtual void Show ( float transitionDuration ) {
		if ( windowShown == false ) {
			if ( testMode ) {
				Debug.Log( gameObject.name + " - Show!!! duration: " + transitionDuration );
			}

			base.Show();

			SetAnchorPositionByAlignment();

			if ( !animationClipsGot ) {
				this.GetAnimationClips();
			}

			if ( animationClipOpen != null ) {
				PlayAnimationClip( animationClipOpen, transitionDuration );
				SetWindowAnimationState( GUIHierarchyWindowAnimationState.Opening );

				k.events.DoWindowShow( ( kCustomWindow ) this.window );
			} else {
				if ( testMode ) {
					Debug.Log( gameObject.name + " - animationClipOpen == NULL" );
				}
			}

			manager.FocusWindow( this );

			windowShown = true;
		}
	}

	/// <summary>
	/// Coroutine that must be started with StartCoroutine. WaitForSeconds counts scaled time, so a
	/// time scale of 0 delays the hide indefinitely.
	/// </summary>
	public virtual IEnumerator WaitAndHide ( float time ) {
		yield return new WaitForSeconds( time );

		Hide();
	}

	/// <summary>
	/// Expects [AnimationClip, float] with a boxed float, like Show(object[]). Only the duration is
	/// used.
	/// </summary>
	public virtual void Hide ( object[] _params ) {
		AnimationClip _animationClip = (AnimationClip) _params[0];
		float _transitionDuration = (float) _params[1];

		Hide( _transitionDuration );
	}

	public virtual void Hide () {
		Hide( this.transitionDuration, false );
	}

	/// <summary>
	/// A single bool argument resolves to this overload, which treats the value as "closed with the
	/// button", not to Hide(bool, bool).
	/// </summary>
	public virtual void Hide ( bool buttonClose ) {
		Hide( this.transitionDuration, buttonClose );
	}

	public virtual void Hide ( float transitionDuration ) {
		Hide( transitionDuration, false );
	}

	public virtual void Hide ( bool _disableAfterHide, bool _closedWithButton ) {
	}

	/// <summary>
	/// Plays the close clip and enters Closing. When a kWindow reference exists, the window is also
	/// disabled and the hide event is raised, carrying whether the close button caused it.
	/// windowShown is cleared even when there is no close clip, so Show can run again.
	/// </summary>
	public virtual void Hide ( float transitionDuration, bool buttonClose ) {
		if ( animationClipClose != null ) {
			PlayAnimationClip( animationClipClose, transitionDuration );
			SetWindowAnimationState( GUIHierarchyWindowAnimationState.Closing );

			if ( window != null ) {
				this.window.SetEnabled( false );

				k.events.DoWindowHide( ( kCustomWindow ) this.window, buttonClose );
			}
		} else {
			if ( testMode ) {
				Debug.Log( gameObject.name + " - animationClipClose == NULL" );
			}
		}

		windowShown = false;
	}

	public virtual bool IsWindowShown () {
		return windowShown;
	}

	public override void UpdateSprite () {
		base.UpdateSprite();
	}

	/// <summary>
	/// Initializes once, and only after a manager (manager) is set.
	/// </summary>
	public override bool InitializationRequirementsMet () {
		return !initialized && manager != null;
	}

	/// <summary>
	/// Combines the base-class permission check with the once-only, manager-required rule above.
	/// </summary>
	public override bool ReadyToInitialize () {
		return InitializationAllowed() && InitializationRequirementsMet();
	}

	/// <summary>
	/// Runs once, guarded by the base-class flag. It pairs the open and close clips, attaches
	/// activation and deactivation actions to them, and pairs the content fade clips.
	/// GetAnimationClips should have filled the clips before this runs, or null clips are
	/// registered.
	/// </summary>
	public override void InitializeAnimationStateData () {
		if ( !animationStateDataInitialized ) {
			base.InitializeAnimationStateData();

			AddAnimationStateData( this.animationClipOpen, this.animationClipClose );

			SetAction( this.animationClipOpen, GUIHierarchyElementAnimationAction.GameObjectActive );
			SetAction( this.animationClipClose, GUIHierarchyElementAnimationAction.GameObjectInactive );

			AddAnimationStateData( this.animationClipContentFadeIn, this.animationClipContentFadeOut );
		}
	}

	/// <summary>
	/// Registers each structural element and gives it the manager. It then rebuilds the graphic
	/// lists from the children, marks the window hidden with visibility 0, and applies the stored
	/// title.
	/// </summary>
	public override void Initialize () {
		int i = 0;
        UnityEngine.Component[] temps;

		base.Initialize();

		AddHierarchyElement( windowScrollRect );
		AddHierarchyElement( scrollContentWrapper );
		AddHierarchyElement( layoutContainer );
		AddHierarchyElement( header );
		AddHierarchyElement( body );
		AddHierarchyElement( footer );
		AddHierarchyElement( closeButton );
		AddHierarchyElement( icon );
		AddHierarchyElement( headerContent );
		AddHierarchyElement( bodyContent );
		AddHierarchyElement( contentWrapper );
		AddHierarchyElement( footerContent );
		AddHierarchyElement( headerContentLeft );
		AddHierarchyElement( headerContentRight );
		AddHierarchyElement( headerContentCenter );
		AddHierarchyElement( closeButtonPadding );
		AddHierarchyElement( iconPadding );
		AddHierarchyElement( iconVisualBorder );
		AddHierarchyElement( title );

		if ( manager ) {
			for ( i = 0; i < hierarchyElements.Length; i++ ) {
				if ( hierarchyElements[i] ) {
					hierarchyElements[i].SetManager( manager );
				}
			}
		}

		// The graphic list is emptied before the exceptions are recorded and the children are
		// scanned, so repeated calls do not pile up entries.
		this.graphic = new GUIHierarchyGraphic[0];

		AddGraphicException( this );

		if ( title ) {
			// The title is added to the exceptions directly instead of through
			// AddGraphicException. The graphic list is empty at this point, so there is nothing to
			// filter.
			this.graphicExceptions = this.graphicExceptions.Concat( new GUIHierarchyGraphic [ ] { title } ).ToArray();
		}

		if ( this.windowScrollRect != null ) {
			this.AddGraphicException( this.windowScrollRect.scrollShadowTop );
			this.AddGraphicException( this.windowScrollRect.scrollShadowBottom );
		}

		Transform titleTransform = null;

		if ( title ) {
			titleTransform = this.title.transform;
		}

		// GetComponentsInChildren skips inactive objects by default, so children that are inactive
		// at this point are not collected. The array also includes components on this object
		// itself.
		temps = gameObject.GetComponentsInChildren<GUIHierarchyGraphic>();

		for ( i = 0; i < temps.Length; i++ ) {
			GUIHierarchyGraphic guiHierarchyGraphicTemp = (GUIHierarchyGraphic) temps[i];

			if ( !IsGUIHierarchyGraphicInArray( guiHierarchyGraphicTemp, this.graphicExceptions ) ) {
				this.AddHierarchyGraphic( guiHierarchyGraphicTemp );
			}
		}

		temps = gameObject.GetComponentsInChildren<Graphic>();

		this.baseGraphic = new Graphic[0];
		i = 0;

		while ( i < temps.Length ) {
			Graphic graphicTemp = (Graphic) temps[i];

			// Plain Graphics are skipped when they sit on the title's or the window's own
			// transform, when a hierarchy graphic already covers them, or when they are in the
			// exception list.
			if ( graphicTemp.transform != titleTransform && graphicTemp.transform != this.transform && !GraphicIncluded( graphicTemp ) && !IsGUIHierarchyGraphicInArray( graphicTemp, this.graphicExceptions ) ) {
				AddGraphic( graphicTemp );
			}

			i++;
		}

		InitializeAnimationStateData();

		// Starts fully hidden. With visibility 0, UpdateVisibility also turns off input on the
		// CanvasGroup.
		this.visibility = 0;
		this.UpdateVisibility();

		this.SetTitle();

		if ( !closable ) {
			if ( this.closeButtonPadding != null ) {
				this.closeButtonPadding.gameObject.SetActive( false );
			} else if ( this.closeButton != null ) {
				this.closeButton.gameObject.SetActive( false );
			}
		}

		// The extended layout element is added only once. A reference set through
		// SetGUIHierarchyExtendedLayoutElement prevents the addition.
		if ( useGUIHierarchyExtendedLayoutElement && this.guiHierarchyExtendedLayoutElement == null ) {
			this.guiHierarchyExtendedLayoutElement = this.gameObject.AddComponent<GUIHierarchyExtendedLayoutElement>();
			this.guiHierarchyExtendedLayoutElement.SetManager( this.manager );
		}
	}

	public virtual void InitializeCustomWindow () {
		customWindow.SetGUIHierarchyWindow( this );
	}

	public virtual void AddGraphicException ( GUIHierarchyGraphic item ) {
		AddGraphicException( item, false );
	}

	/// <summary>
	/// Adds item to the exceptions and rebuilds the graphic list without item or any graphic
	/// sharing its RectTransform. With recursive, the item is initialized if needed so its own
	/// graphic list is filled, and each of those graphics is excluded as well. Repeated calls can
	/// add the same item more than once.
	/// </summary>
	public virtual void AddGraphicException ( GUIHierarchyGraphic item, bool recursive ) {
		int i = 0;

		if ( item != null ) {
			graphicExceptions = graphicExceptions.Concat( new GUIHierarchyGraphic [ ] { item } ).ToArray();

			GUIHierarchyGraphic[] guiHierarchyGraphicTemps = new GUIHierarchyGraphic[0];

			for ( i = 0; i < graphic.Length; i++ ) {
				if ( graphic[i] != null && graphic[i] != item && graphic[i].rectTransform != item.rectTransform ) {
					guiHierarchyGraphicTemps = guiHierarchyGraphicTemps.Concat( new GUIHierarchyGraphic [ ] { graphic[i] } ).ToArray();
				}
			}

			graphic = guiHierarchyGraphicTemps;

			if ( recursive ) {
				if ( !item.IsInitialized() ) {
					item.Initialize();
				}

				for ( i = 0; i < item.graphic.Length; i++ ) {
					AddGraphicException( item.graphic[i], recursive );
				}
			}
		}
	}

	/// <summary>
	/// Reads the kWindow on this GameObject. This differs from the window field, which
	/// GetWindowReference takes from the custom window's GameObject.
	/// </summary>
	public virtual kWindow GetWindowSource () {
		return gameObject.GetComponent<kWindow>();
	}

	/// <summary>
	/// Content goes under the scroll content wrapper when one exists and otherwise under
	/// bodyContent. The result is null if neither exists.
	/// </summary>
	public virtual Transform GetBodyContentTransform () {
		if ( this.scrollContentWrapper != null ) {
			return scrollContentWrapper.transform;
		} else if ( this.bodyContent != null ) {
			return bodyContent.transform;
		}

		return null;
	}

	/// <summary>
	/// Table by windowType. Quiz: header 35, footer 45. HeaderAndFooter: header 35, footer 35.
	/// Header: header 35, footer 10. Panel: header 10, footer 10. Any other type gets empty header
	/// and footer ids and heights of 0. Every type gets the same body and title ids.
	/// </summary>
	public virtual void GetElementImageSettings () {
		this.headerImageId = "";

		switch ( this.windowType ) {
			case WindowType.Quiz:
			case WindowType.HeaderAndFooter:
			case WindowType.Header:
				this.headerImageId = "GUI Window Header";

				break;

			case WindowType.Panel:
				this.headerImageId = "GUI Window Panel Top";

				break;
		}

		this.bodyImageId = "GUI Window Body";
		this.footerImageId = "";
		this.footerHeight = 0;

		switch ( this.windowType ) {
			case WindowType.Quiz:
				this.footerImageId = "GUI Window Footer Quiz";
				this.footerHeight = 45;

				break;

			case WindowType.Header:
			case WindowType.Panel:
				this.footerImageId = "GUI Window Body Bottom";
				this.footerHeight = 10;

				break;

			case WindowType.HeaderAndFooter:
				this.footerImageId = "GUI Window Footer";
				this.footerHeight = 35;

				break;
		}

		this.headerHeight = 0;

		switch ( this.windowType ) {
			case WindowType.Quiz:
			case WindowType.HeaderAndFooter:
			case WindowType.Header:
				this.headerHeight = 35;

				break;

			case WindowType.Panel:
				this.headerHeight = 10;

				break;
		}

		this.titleId = "Window Title Label";
	}

	/// <summary>
	/// Top and bottom start at 5 and gain 5 more for a header or footer. For example, a Quiz window
	/// gets 10 and 10, a Header window 10 and 5, and a Panel 5 and 5. Left and right stay 0.
	/// </summary>
	public virtual void SetupContentWrapperPadding () {
		contentWrapperPadding = new RectOffset( 0, 0, 5, 5 );

		if ( HasHeader() ) {
			this.contentWrapperPadding.top += 5;
		} else {
			this.contentWrapperPadding.top += 0;
		}

		if ( HasFooter() ) {
			this.contentWrapperPadding.bottom += 5;
		} else {
			this.contentWrapperPadding.bottom += 0;
		}
	}

	/// <summary>
	/// Builds the header, body and footer padding settings. Each RectOffset is (left, right, top,
	/// bottom). This usually runs before InitializeHierarchy has created those elements, so the
	/// settings are applied again there. The body's vertical padding depends on scrollableContent
	/// and on whether a header or footer exists.
	/// </summary>
	public virtual void SetupCoreLayoutGroupSettings () {
		headerLayoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		headerLayoutGroupSettings.padding = new RectOffset( 12, 10, 4, 1 );
		headerLayoutGroupSettings.fixPadding = new RectOffset( 0, 4, 0, 0 );
		headerLayoutGroupSettings.paddingMirror = true;

		if ( this.header != null ) {
			this.header.SetHorizontalLayoutGroup( headerLayoutGroupSettings );
		}

		bodyLayoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		bodyLayoutGroupSettings.padding = new RectOffset( 5, 5, 5, 5 );
		bodyLayoutGroupSettings.fixPadding = new RectOffset( 0, 4, 0, 0 );
		bodyLayoutGroupSettings.paddingMirror = true;

		// Reads from bodyContent whenever contentWrapper is set, so bodyContent must exist
		// whenever contentWrapper does.
		if ( this.contentWrapper != null ) {
			this.contentWrapperVerticalLayoutGroupSettings = this.bodyContent.GetBaseVerticalLayoutGroup();
		}

		// With scrollable content and no header or footer, the body gets negative padding (-6 top,
		// -5 bottom), which lets the scroll area extend past the body's edges.
		if ( scrollableContent ) {
			if ( HasHeader() ) {
				bodyLayoutGroupSettings.padding.top = 0;
			} else {
				bodyLayoutGroupSettings.padding.top = -6;
			}

			if ( HasFooter() ) {
				bodyLayoutGroupSettings.padding.bottom = 0;
			} else {
				bodyLayoutGroupSettings.padding.bottom = -5;
			}
		} else {
			if ( HasHeader() ) {
				bodyLayoutGroupSettings.padding.top = 5;
			} else {
				bodyLayoutGroupSettings.padding.top = 0;
			}

			if ( HasFooter() ) {
				bodyLayoutGroupSettings.padding.bottom = 5;
			} else {
				bodyLayoutGroupSettings.padding.bottom = 0;
			}
		}

		if ( body != null ) {
			body.SetHorizontalLayoutGroup( this.bodyLayoutGroupSettings );
		}

		footerLayoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		footerLayoutGroupSettings.padding = new RectOffset( 0, 1, 0, 1 );
		footerLayoutGroupSettings.fixPadding = new RectOffset( 0, 4, 0, 4 );
		footerLayoutGroupSettings.paddingMirror = true;

		if ( footer != null ) {
			footer.SetVerticalLayoutGroup( footerLayoutGroupSettings );
		}
	}

	public virtual void SetScrollableContent ( bool _scrollableContent ) {
		scrollableContent = _scrollableContent;
	}

	public virtual bool GetScrollableContent () {
		return scrollableContent;
	}

	public virtual void SetLayoutDefault ( GUIHierarchyLayoutDefault _layoutDefault ) {
		layoutDefault = _layoutDefault;
	}

	/// <summary>
	/// A null argument is ignored and the earlier reference is kept. The same applies to the two
	/// setters below.
	/// </summary>
	public virtual void SetLayoutDefaultRectTransform ( RectTransform _layoutDefaultRectTransform ) {
		if ( _layoutDefaultRectTransform != null ) {
			layoutDefaultRectTransform = _layoutDefaultRectTransform;
		}
	}

	public virtual void SetVirtualScreenRectTransform ( RectTransform _virtualScreenRectTransform ) {
		if ( _virtualScreenRectTransform != null ) {
			virtualScreenRectTransform = _virtualScreenRectTransform;
		}
	}

	public virtual Canvas GetWindowCanvas () {
		return windowCanvas;
	}

	public virtual void SetWindowCanvas ( Canvas _windowCanvas ) {
		if ( _windowCanvas != null ) {
			windowCanvas = _windowCanvas;
		}
	}

	public virtual void SetPingNewWindow ( bool _pingNewWindow ) {
		pingNewWindow = _pingNewWindow;
	}

	/// <summary>
	/// Only clips that are still unassigned are filled from the asset database. The flag is set
	/// only when the database was reachable, so Show tries again later if it was not.
	/// </summary>
	public virtual void GetAnimationClips () {
		if ( manager != null && manager.assetDatabase != null && manager.assetDatabase.animationClips != null ) {
			if ( !animationClipClose ) {
				this.animationClipClose = this.manager.assetDatabase.animationClips.windowClose;
			}

			if ( !animationClipOpen ) {
				this.animationClipOpen = this.manager.assetDatabase.animationClips.windowOpen;
			}

			if ( !animationClipContentFadeOut ) {
				this.animationClipContentFadeOut = this.manager.assetDatabase.animationClips.windowContentFadeOut;
			}

			if ( !animationClipContentFadeIn ) {
				this.animationClipContentFadeIn = this.manager.assetDatabase.animationClips.windowContentFadeIn;
			}

			this.animationClipsGot = true;
		}
	}

	/// <summary>
	/// Creates any missing child element and configures every one. The tree is window, then
	/// layoutContainer (vertical), then header, body and footer at sibling indices 0, 1 and 2. The
	/// header holds left, center and right columns, with the icon and title on the left or center
	/// and the close button on the right. The body holds bodyContent, an optional scroll rect,
	/// contentWrapper, and the hidden contentContainer. Panel windows skip the header columns.
	/// Nothing is built without a manager.
	/// </summary>
	public override void InitializeHierarchy () {
		base.InitializeHierarchy();

		GetElementImageSettings();
		SetupCoreLayoutGroupSettings();
		SetupContentWrapperPadding();

		GetAnimationClips();

		if ( manager ) {
			layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			// Minimum width is the smaller of 100 and width. A width of 80 gives 80, and a width
			// of 250 gives 100.
			layoutElementSettings.minWidth = Mathf.Min( 100, width );
			layoutElementSettings.preferredWidth = width;
			layoutElementSettings.preferredHeight = height;

			SetLayoutElement( layoutElementSettings );

			contentSizeFitter = gameObject.AddComponent<ContentSizeFitter>();
			contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
			contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

			if ( !layoutContainer ) {
				layoutContainer = manager.CreateGUIHierarchyElement( "layoutContainer", transform );
			}

			layoutContainer.CreateRectTransformData( TextAnchor.MiddleCenter, Vector2.zero );

			layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;

			layoutContainer.SetVerticalLayoutGroup( this.layoutGroupSettings );

			if ( !header ) {
				header = manager.CreateGUIHierarchyImage( "header", layoutContainer.transform, headerImageId );
			}

			header.SetHorizontalLayoutGroup( this.headerLayoutGroupSettings );

			header.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			header.layoutElementSettings.minHeight = headerHeight;
			header.layoutElementSettings.preferredHeight = headerHeight;
			header.SetLayoutElement( this.header.layoutElementSettings );

			header.SetSiblingIndex( 0 );

			if ( !headerContent ) {
				headerContent = manager.CreateGUIHierarchyElement( "headerContent", header.transform );
			}

			layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			layoutElementSettings.flexibleWidth = 1f;

			// Panel headers and footers get no flexible height, so they stay at their fixed small
			// height.
			if ( windowType != WindowType.Panel ) {
				layoutElementSettings.flexibleHeight = 1f;
			}

			headerContent.SetLayoutElement( this.layoutElementSettings );

			if ( this.windowType != WindowType.Panel ) {
				if ( !headerContentLeft ) {
					headerContentLeft = manager.CreateGUIHierarchyElement( "left", headerContent.transform );
				}

				layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
				layoutGroupSettings.childAlignmentMirror = true;

				headerContentLeft.SetHorizontalLayoutGroup( this.layoutGroupSettings );

				layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
				// The three header columns ignore the header's layout and are placed through their
				// rect data, so they overlap rather than sit side by side. Their widths are
				// combined manually in GetMinimumHeaderWidth.
				layoutElementSettings.ignoreLayout = true;

				this.headerContentLeft.SetLayoutElement( this.layoutElementSettings );

				this.headerContentLeft.CreateRectTransformData( TextAnchor.MiddleCenter, Vector2.zero );

				if ( !headerContentCenter ) {
					headerContentCenter = manager.CreateGUIHierarchyElement( "center", headerContent.transform );
				}

				layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;

				headerContentCenter.SetHorizontalLayoutGroup( this.layoutGroupSettings );

				layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
				layoutElementSettings.ignoreLayout = true;

				headerContentCenter.SetLayoutElement( this.layoutElementSettings );
				headerContentCenter.CreateRectTransformData( TextAnchor.MiddleCenter, Vector2.zero );

				this.iconParent = headerContentLeft.rectTransform;

				// For any titleAlign value other than Side or Center, labelParent keeps whatever
				// it held before.
				switch ( this.titleAlign ) {
					case WindowTitleAlign.Side:
						this.labelParent = headerContentLeft.rectTransform;

						break;

					case WindowTitleAlign.Center:
						this.labelParent = headerContentCenter.rectTransform;

						break;
				}

				// None and Custom both pass an empty id, and CreateIcon does nothing with an empty
				// id. Other icon types build the image id from the enum name.
				if ( this.iconType != WindowIconType.None && this.iconType != WindowIconType.Custom ) {
					CreateIcon( "GUI Window Icon " + this.iconType.ToString() );
				} else {
					CreateIcon( "" );
				}

				if ( titleWrapper == null ) {
					titleWrapper = manager.CreateGUIHierarchyElement( "titleWrapper", this.labelParent );

					// The wrapper is recorded in its column's child list only when it is created
					// here, so the header width measurement includes it.
					if ( this.labelParent == headerContentLeft.rectTransform ) {
						this.headerContentLeftChildren = this.headerContentLeftChildren.Concat( new GUIHierarchyElement [ ] { titleWrapper } ).ToArray();
					} else if ( this.labelParent == headerContentCenter.rectTransform ) {
						this.headerContentCenterChildren = this.headerContentCenterChildren.Concat( new GUIHierarchyElement [ ] { titleWrapper } ).ToArray();
					}
				}

				titleWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();

				titleWrapper.SetHorizontalLayoutGroup( titleWrapper.layoutGroupSettings );

				titleWrapper.contentSizeFitter = titleWrapper.gameObject.AddComponent<ContentSizeFitter>();
				titleWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
				titleWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

				if ( !title ) {
					title = manager.CreateGUIHierarchyLabel( "title", titleWrapper.rectTransform, titleId );

					title.SetTextUpdateCallbackElement( this );

					title.label = new GUITextData();

					if ( titleLabel != null ) {
						title.label.SetText( titleLabel );
					}
				}

				if ( icon && title ) {
					// Registers the draw order icon wrapper, then title wrapper. iconVisualBorder
					// is set only when CreateIcon found a sprite with a horizontal visual border.
					GUIHierarchyElementRectTransformOrder guiElementRectTransformOrder = new GUIHierarchyElementRectTransformOrder();
					guiElementRectTransformOrder.elements = new GUIHierarchyElement[0];
					guiElementRectTransformOrder.elements = guiElementRectTransformOrder.elements.Concat( new GUIHierarchyElement [ ] { iconVisualBorder } ).ToArray();
					guiElementRectTransformOrder.elements = guiElementRectTransformOrder.elements.Concat( new GUIHierarchyElement [ ] { titleWrapper } ).ToArray();

					this.AddRectTransformOrder( guiElementRectTransformOrder );
				}

				if ( !headerContentRight ) {
					headerContentRight = manager.CreateGUIHierarchyElement( "right", headerContent.transform );
				}

				layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
				layoutGroupSettings.childAlignmentMirror = true;

				headerContentRight.SetHorizontalLayoutGroup( this.layoutGroupSettings );

				layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
				layoutElementSettings.ignoreLayout = true;

				headerContentRight.SetLayoutElement( this.layoutElementSettings );

				headerContentRight.CreateRectTransformData( TextAnchor.MiddleCenter, Vector2.zero );

				if ( !closeButtonPadding ) {
					closeButtonPadding = manager.CreateGUIHierarchyElement( "closeButtonPadding", headerContentRight.rectTransform );
					headerContentRightChildren = headerContentRightChildren.Concat( new GUIHierarchyElement [ ] { closeButtonPadding } ).ToArray();
				}

				layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				layoutGroupSettings.padding = new RectOffset( 10, 0, 0, 0 );
				layoutGroupSettings.paddingMirror = true;

				closeButtonPadding.SetHorizontalLayoutGroup( layoutGroupSettings );

				contentSizeFitter = closeButtonPadding.gameObject.AddComponent<ContentSizeFitter>();
				contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
				contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

				if ( !closeButton ) {
					// A close button that already exists is moved under the padding wrapper
					// instead of being recreated.
					closeButton = manager.CreateGUIHierarchyButton( "closeButton", closeButtonPadding.transform, "", "GUI Window Close Button" );
				} else {
					closeButton.SetParent( ( RectTransform ) closeButtonPadding.transform );
				}

				this.closeButton.SetEmptyImage( true );

				this.closeButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
				this.closeButton.layoutElementSettings.preferredWidth = 30f;
				this.closeButton.layoutElementSettings.preferredHeight = 30f;
				this.closeButton.SetLayoutElement( this.closeButton.layoutElementSettings );

				this.closeButton.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				this.closeButton.iconPadding.layoutGroupSettings.padding = new RectOffset( 10, 0, 0, 0 );
				this.closeButton.iconPadding.layoutGroupSettings.paddingMirror = true;
				this.closeButton.iconPadding.SetHorizontalLayoutGroup( this.closeButton.iconPadding.layoutGroupSettings );

				this.closeButton.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
				// The close icon's minimum and preferred size equal its sprite's size, so the icon
				// is never stretched or squeezed by the layout.
				this.closeButton.icon.layoutElementSettings.minWidth = this.closeButton.icon.imageData.GetWidth();
				this.closeButton.icon.layoutElementSettings.minHeight = this.closeButton.icon.imageData.GetHeight();
				this.closeButton.icon.layoutElementSettings.preferredWidth = this.closeButton.icon.imageData.GetWidth();
				this.closeButton.icon.layoutElementSettings.preferredHeight = this.closeButton.icon.imageData.GetHeight();
				this.closeButton.icon.SetLayoutElement( this.closeButton.icon.layoutElementSettings );

				// Clicks on the close button are sent to this GameObject. OnButtonClick handles
				// them by hiding the window with the button flag set.
				this.closeButton.SetClickCallbackObject( gameObject );
			}

			if ( !body ) {
				body = manager.CreateGUIHierarchyImage( "body", layoutContainer.transform, bodyImageId );
			}

			if ( scrollableContent ) {
				this.bodyLayoutGroupSettings.childForceExpandWidth = true;
			}

			body.layoutGroupSettings = this.bodyLayoutGroupSettings;
			body.SetHorizontalLayoutGroup( this.bodyLayoutGroupSettings );

			body.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			body.layoutElementSettings.minHeight = 20f;

			body.SetSiblingIndex( 1 );

			if ( scrollableContent ) {
				// Only scrollable windows get this very large preferred height on body, and on
				// bodyContent below.
				body.layoutElementSettings.preferredHeight = 99999f;
			}

			body.SetLayoutElement( body.layoutElementSettings );

			if ( !footer ) {
				footer = manager.CreateGUIHierarchyImage( "footer", layoutContainer.transform, footerImageId );
			}

			footer.SetVerticalLayoutGroup( this.footerLayoutGroupSettings );

			footer.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			footer.layoutElementSettings.minHeight = footerHeight;
			footer.layoutElementSettings.preferredHeight = footerHeight;
			footer.SetLayoutElement( footer.layoutElementSettings );

			footer.SetSiblingIndex( 2 );

			if ( !bodyContent ) {
				bodyContent = manager.CreateGUIHierarchyElement( "bodyContent", body.transform );
			}

			bodyContent.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();

			if ( scrollableContent ) {
				bodyContent.layoutElementSettings.preferredHeight = 99999f;
			}

			bodyContent.layoutElementSettings.flexibleWidth = 1f;

			bodyContent.SetLayoutElement( bodyContent.layoutElementSettings );

			if ( !footerContent ) {
				footerContent = manager.CreateGUIHierarchyElement( "footerContent", footer.transform );
			}

			layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			layoutElementSettings.flexibleWidth = 1f;

			if ( windowType != WindowType.Panel ) {
				layoutElementSettings.flexibleHeight = 1f;
			}

			footerContent.SetLayoutElement( this.layoutElementSettings );

			if ( scrollableContent ) {
				if ( !windowScrollRect ) {
					windowScrollRect = CreateGUIHierarchyScrollRect( "windowScrollRect", bodyContent.transform );
				}

				windowScrollRect.Initialize();

				// When the window lacks a header or a footer, the scroll rect is drawn under the
				// layout container at sibling index 3, after header, body and footer, while
				// bodyContent is kept as its default parent.
				if ( !HasFooter() || !HasHeader() ) {
					windowScrollRect.SetDefaultParent( bodyContent.rectTransform );
					windowScrollRect.SetVisualParent( layoutContainer.rectTransform );

					windowScrollRect.SetSiblingIndex( 3 );
				}
			}

			if ( !contentWrapper ) {
				contentWrapper = manager.CreateGUIHierarchyElement( "contentWrapper", GetBodyContentTransform() );
			}

			contentWrapper.CreateRectTransformData( TextAnchor.MiddleCenter, Vector2.zero );

			contentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			contentWrapper.layoutGroupSettings.padding = new RectOffset( 0, 0, 0, 0 );
			contentWrapper.layoutGroupSettings.paddingMirror = true;
			contentWrapper.layoutGroupSettings.childForceExpandWidth = true;

			// The padding from SetupContentWrapperPadding replaces the zero padding set just
			// above. contentWrapperVerticalLayoutGroupSettings then refers to this same settings
			// object, which GetContentOuterHeight reads.
			contentWrapper.layoutGroupSettings.padding = this.contentWrapperPadding;

			this.contentWrapperVerticalLayoutGroupSettings = contentWrapper.layoutGroupSettings;

			contentWrapper.SetVerticalLayoutGroup( contentWrapper.layoutGroupSettings );

			contentWrapper.contentSizeFitter = contentWrapper.gameObject.GetComponent<ContentSizeFitter>();

			if ( this.contentWrapper.contentSizeFitter == null ) {
				contentWrapper.contentSizeFitter = contentWrapper.gameObject.AddComponent<ContentSizeFitter>();
			}

			contentWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
			contentWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

			if ( this.contentContainer == null ) {
				contentContainer = manager.CreateGUIHierarchyElement( "contentContainer", contentWrapper.rectTransform );
			}

			contentContainer.CreateRectTransformData( TextAnchor.MiddleCenter, Vector2.zero );

			// The container ignores layout and its CanvasGroup has alpha 0 with no raycasts or
			// interaction. It is the invisible holder that RegisterContent and SelectContent move
			// inactive contents into.
			contentContainer.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			contentContainer.layoutElementSettings.ignoreLayout = true;
			contentContainer.SetLayoutElement( contentContainer.layoutElementSettings );

			if ( this.contentContainer.canvasGroup == null ) {
				contentContainer.canvasGroup = contentContainer.gameObject.GetComponent<CanvasGroup>();

				if ( contentContainer.canvasGroup == null ) {
					this.contentContainer.canvasGroup = this.contentContainer.gameObject.AddComponent<CanvasGroup>();
				}
			}

			contentContainer.canvasGroup.blocksRaycasts = false;
			contentContainer.canvasGroup.interactable = false;
			contentContainer.canvasGroup.alpha = 0;
		}
	}

	/// <summary>
	/// Builds a scroll rect on a new UI element with an Image, a Mask that hides its own graphic,
	/// and a ScrollRect. The shadow images switch to the rounded variants on the sides where the
	/// window has no header or footer.
	/// </summary>
	public virtual GUIHierarchyScrollRect CreateGUIHierarchyScrollRect ( string name, Transform parent ) {
		RectTransform rectTransform = manager.CreateUIElement( name, parent );
		GUIHierarchyScrollRect guiHierarchyScrollRect = rectTransform.gameObject.AddComponent<GUIHierarchyScrollRect>();

		guiHierarchyScrollRect.image = rectTransform.gameObject.AddComponent<Image>();
		guiHierarchyScrollRect.mask = rectTransform.gameObject.AddComponent<Mask>();
		guiHierarchyScrollRect.scrollRect = rectTransform.gameObject.AddComponent<ScrollRect>();

		guiHierarchyScrollRect.mask.showMaskGraphic = false;

		guiHierarchyScrollRect.SetManager( manager );
		guiHierarchyScrollRect.parentWindow = this;

		if ( this.HasHeader() ) {
			guiHierarchyScrollRect.scrollShadowTopImageId = "GUI Window Shade Top";
		} else {
			guiHierarchyScrollRect.scrollShadowTopImageId = "GUI Window Shade Top Rounded";
		}

		if ( this.HasFooter() ) {
			guiHierarchyScrollRect.scrollShadowBottomImageId = "GUI Window Shade Bottom";
		} else {
			guiHierarchyScrollRect.scrollShadowBottomImageId = "GUI Window Shade Bottom Rounded";
		}

		return guiHierarchyScrollRect;
	}

	/// <summary>
	/// Does nothing for an empty id. The icon sits at 26 by 26 inside a padding wrapper that adds 4
	/// on the right. When the sprite has a left or right visual border, that wrapper is nested in
	/// iconVisualBorder with negative padding equal to the border, so the layout ignores the
	/// transparent margins. Whichever wrapper is outermost is recorded in the column's child list.
	/// </summary>
	public virtual void CreateIcon ( string iconImageId ) {
		if ( iconImageId != "" ) {
			if ( !iconPadding ) {
				iconPadding = manager.CreateGUIHierarchyElement( "iconPadding", iconParent );
			}

			layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			layoutGroupSettings.padding = new RectOffset( 0, 4, 0, 0 );
			layoutGroupSettings.paddingMirror = true;

			iconPadding.SetHorizontalLayoutGroup( this.layoutGroupSettings );

			contentSizeFitter = iconPadding.gameObject.AddComponent<ContentSizeFitter>();
			contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
			contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

			if ( !icon ) {
				icon = manager.CreateGUIHierarchyImage( "icon", iconPadding.transform, iconImageId );
			}

			icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			icon.layoutElementSettings.minWidth = 26f;
			icon.layoutElementSettings.minHeight = 26f;
			icon.layoutElementSettings.preferredWidth = 26f;
			icon.layoutElementSettings.preferredHeight = 26f;
			icon.SetLayoutElement( icon.layoutElementSettings );

			if ( icon && icon.GetImageData() != null ) {
				RectOffset rectOffset = new RectOffset( 0, 0, 0, 0 );

				if ( icon.GetImageData().GetSpriteStruct() != null ) {
					rectOffset = icon.GetImageData().GetVisualBorder();

					if ( rectOffset.left != 0 || rectOffset.right != 0 ) {
						iconVisualBorder = manager.CreateGUIHierarchyElement( "iconVisualBorder", iconParent );
						iconPadding.SetParent( ( RectTransform ) iconVisualBorder.transform );

						// An odd total border is made even by adding one to the left. For example,
						// left 3 and right 2 total 5, left becomes 4, and the padding is (-4, -2).
						if ( ( rectOffset.right + rectOffset.left ) % 2 > 0 ) {
							rectOffset.left++;
						}

						layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
						layoutGroupSettings.padding = new RectOffset( rectOffset.left * -1, rectOffset.right * -1, 0, 0 );

						iconVisualBorder.SetHorizontalLayoutGroup( this.layoutGroupSettings );

						contentSizeFitter = iconVisualBorder.gameObject.AddComponent<ContentSizeFitter>();
						contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
						contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
					}
				}
			}

			GUIHierarchyElement guiHierarchyElement = null;

			if ( iconVisualBorder != null ) {
				guiHierarchyElement = iconVisualBorder;
			} else {
				guiHierarchyElement = iconPadding;
			}

			if ( iconParent == headerContentLeft.rectTransform ) {
				this.headerContentLeftChildren = this.headerContentLeftChildren.Concat( new GUIHierarchyElement [ ] { guiHierarchyElement } ).ToArray();

				return;
			}

			if ( iconParent == headerContentCenter.rectTransform ) {
				this.headerContentCenterChildren = this.headerContentCenterChildren.Concat( new GUIHierarchyElement [ ] { guiHierarchyElement } ).ToArray();
			}
		}
	}

	public override void SetManager () {
		base.SetManager();
	}

	public virtual void SetGUIHierarchyExtendedLayoutElement ( GUIHierarchyExtendedLayoutElement _guiHierarchyExtendedLayoutElement ) {
		guiHierarchyExtendedLayoutElement = _guiHierarchyExtendedLayoutElement;
	}

	public virtual bool GetHoverState () {
		return hoverState;
	}

	public virtual void SetHoverState ( bool _hoverState ) {
		hoverState = _hoverState;
	}

	public override void SetupAutoLayout () {
		base.SetupAutoLayout();
	}

	/// <summary>
	/// The header width is updated before the extended layout element, and then every registered
	/// content is forced to lay out again with the new size.
	/// </summary>
	public override void UpdateAutoLayout () {
		int i = 0;

		base.UpdateAutoLayout();

		UpdateHeaderSize();
		UpdateExtendedLayoutElement();

		i = 0;

		while ( i < windowContents.Length ) {
			if ( windowContents[i] != null ) {
				windowContents[i].ForceUpdateAutoLayout( GUIHierarchyLayoutChangeType.None );
			}

			i++;
		}
	}

	public virtual void UpdateExtendedLayoutElement () {
		if ( this.guiHierarchyExtendedLayoutElement && this.guiHierarchyExtendedLayoutElement.enabled ) {
			this.guiHierarchyExtendedLayoutElement.UpdateReferenceSettings();
		}
	}

	public override void LateUpdateAutoLayout () {
		base.LateUpdateAutoLayout();

		UpdateHeight();
	}

	public virtual float GetMinimumHeight () {
		return -1f;
	}

	public virtual float GetMinimumContentWidth () {
		return 0;
	}

	/// <summary>
	/// Sums the widths of the active children in each header column and adds fixedPaddingOffset
	/// times skinSize on both sides of each non-empty column. Empty columns add nothing. The result
	/// is center + max(left, right) + header padding, divided by skinSize, plus
	/// GetContentOuterWidth. Example with skinSize 1, left 100, center 80, right 40 and header
	/// padding 12 + 10: 110, 90 and 50, giving 90 + 110 + 22 = 222, plus the outer width.
	/// </summary>
	public virtual float GetMinimumHeaderWidth () {
		int i = 0;

		leftContentWidth = 0;
		centerContentWidth = 0;
		rightContentWidth = 0;

		i = 0;

		while ( i < headerContentLeftChildren.Length ) {
			if ( headerContentLeftChildren[i] != null ) {
				if ( headerContentLeftChildren[i].gameObject.activeInHierarchy ) {
					leftContentWidth += headerContentLeftChildren[i].rectTransform.rect.width;
				}
			}

			i++;
		}

		i = 0;

		while ( i < headerContentRightChildren.Length ) {
			if ( headerContentRightChildren[i] != null ) {
				if ( headerContentRightChildren[i].gameObject.activeInHierarchy ) {
					rightContentWidth += headerContentRightChildren[i].rectTransform.rect.width;
				}
			}

			i++;
		}

		i = 0;

		while ( i < headerContentCenterChildren.Length ) {
			if ( headerContentCenterChildren[i] != null ) {
				if ( headerContentCenterChildren[i].gameObject.activeInHierarchy ) {
					centerContentWidth += headerContentCenterChildren[i].rectTransform.rect.width;
				}
			}

			i++;
		}

		if ( leftContentWidth > 0 ) {
			leftContentWidth += ( fixedPaddingOffset * manager.skinSize ) * 2;
		}

		if ( centerContentWidth > 0 ) {
			centerContentWidth += ( fixedPaddingOffset * manager.skinSize ) * 2;
		}

		if ( rightContentWidth > 0 ) {
			rightContentWidth += ( fixedPaddingOffset * manager.skinSize ) * 2;
		}

		headerPaddingOffset = 0;

		if ( this.header != null && this.header.horizontalLayoutGroup != null ) {
			// This uses the padding actually present on the header's layout group, not the stored
			// settings.
			this.headerPaddingOffset = this.header.horizontalLayoutGroup.padding.left + this.header.horizontalLayoutGroup.padding.right;
		}

		return ( centerContentWidth + Mathf.Max( leftContentWidth, rightContentWidth ) + headerPaddingOffset ) / manager.skinSize + GetContentOuterWidth();
	}

	/// <summary>
	/// The width floor is the larger of width and the minimum header width. When the base layout
	/// element has a preferred width, that value can only grow, in unscaled units. Otherwise
	/// sizeDelta.x is set directly in scaled units. For example, skinSize 2, width 200 and header
	/// minimum 222 give 444 scaled and a preferred width of at least 222.
	/// </summary>
	public virtual void UpdateHeaderSize () {
		if ( this.headerContent != null ) {
			float minimumWidth = GetMinimumHeaderWidth() * manager.skinSize;
			minimumWidth = Mathf.Max( this.width * manager.skinSize, minimumWidth );

			this.layoutElementSettings = GetBaseLayoutElement();

			if ( layoutElementSettings != null && layoutElementSettings.preferredWidth > -1 ) {
				layoutElementSettings.preferredWidth = Mathf.Max( layoutElementSettings.preferredWidth, minimumWidth / manager.skinSize );

				SetLayoutElement( this.layoutElementSettings );
			} else {
				tmpV2 = this.rectTransform.sizeDelta;

				tmpV2.x = minimumWidth;

				this.rectTransform.sizeDelta = tmpV2;
			}
		}
	}

	/// <summary>
	/// Shifts the window by half the change in width, which keeps the aligned edge fixed when the
	/// pivot is centred. Shrinking from 300 to 200 moves a right-aligned window +50 and a
	/// left-aligned one -50. Other alignments are left unchanged.
	/// </summary>
	public virtual void UpdateWidthChange ( float previousWidth, float currentWidth ) {
		float widthChange = previousWidth - currentWidth;
		widthChange *= 0.5f;

		if ( horizontalAlign == HorizontalAlign.Right ) {
			tmpV2 = this.rectTransform.anchoredPosition;
			tmpV2.x = this.rectTransform.anchoredPosition.x + widthChange;
			this.rectTransform.anchoredPosition = tmpV2;
		} else if ( horizontalAlign == HorizontalAlign.Left ) {
			tmpV2 = this.rectTransform.anchoredPosition;
			tmpV2.x = this.rectTransform.anchoredPosition.x - widthChange;
			this.rectTransform.anchoredPosition = tmpV2;
		}
	}

	/// <summary>
	/// Same rule vertically. Top-aligned windows move by +half the height change and bottom-aligned
	/// ones by -half.
	/// </summary>
	public virtual void UpdateHeightChange ( float previousHeight, float currentHeight ) {
		float heightChange = previousHeight - currentHeight;
		heightChange *= 0.5f;

		if ( verticalAlign == VerticalAlign.Top ) {
			tmpV2 = this.rectTransform.anchoredPosition;
			tmpV2.y = this.rectTransform.anchoredPosition.y + heightChange;
			this.rectTransform.anchoredPosition = tmpV2;
		} else if ( verticalAlign == VerticalAlign.Bottom ) {
			tmpV2 = this.rectTransform.anchoredPosition;
			tmpV2.y = this.rectTransform.anchoredPosition.y - heightChange;
			this.rectTransform.anchoredPosition = tmpV2;
		}
	}

	public virtual void UpdateHeight () {
	}

	public override void ForceUpdateAutoLayout ( GUIHierarchyLayoutChangeType changeType ) {
		base.ForceUpdateAutoLayout( changeType );
	}

	public override void UpdateLayoutOrientation () {
		base.UpdateLayoutOrientation();
	}

	public override void UpdateAnimationStates () {
		base.UpdateAnimationStates();
	}

	public virtual void SetWindowAnimationState ( GUIHierarchyWindowAnimationState _state ) {
		windowAnimationState = _state;
	}

	public virtual void SetContentAnimationState ( GUIHierarchyContentAnimationState _state ) {
		contentAnimationState = _state;
	}

	/// <summary>
	/// Polls the current clip each frame. Opening becomes Opened, and Closing becomes Closed, when
	/// the clip has ended, and each runs its hook once. A closed window also tells the manager that
	/// the pointer has left it, with null event data.
	/// </summary>
	public virtual void UpdateWindowAnimationState () {
		if ( windowAnimationState == GUIHierarchyWindowAnimationState.Opening ) {
			if ( AnimationClipEnded( animationClipOpen ) ) {
				windowAnimationState = GUIHierarchyWindowAnimationState.Opened;

				OnWindowAnimationStateOpened();
			}
		}

		if ( windowAnimationState == GUIHierarchyWindowAnimationState.Closing ) {
			if ( AnimationClipEnded( animationClipClose ) ) {
				windowAnimationState = GUIHierarchyWindowAnimationState.Closed;

				OnWindowAnimationStateClosed();

				if ( manager != null ) {
					manager.RegisterPointerExit( this, null );
				}
			}
		}
	}

	public virtual void OnWindowAnimationStateOpened () {
	}

	public virtual void OnWindowAnimationStateClosed () {
	}

	/// <summary>
	/// Polls the fade clips in the same way. FadingIn becomes FadedIn and FadingOut becomes
	/// FadedOut once the clip has ended.
	/// </summary>
	public virtual void UpdateContentAnimationState () {
		if ( contentAnimationState == GUIHierarchyContentAnimationState.FadingIn ) {
			if ( AnimationClipEnded( animationClipContentFadeIn ) ) {
				contentAnimationState = GUIHierarchyContentAnimationState.FadedIn;
			}
		}

		if ( contentAnimationState == GUIHierarchyContentAnimationState.FadingOut ) {
			if ( AnimationClipEnded( animationClipContentFadeOut ) ) {
				contentAnimationState = GUIHierarchyContentAnimationState.FadedOut;
			}
		}
	}

	/// <summary>
	/// Only a fully opened window fades its content out first, and UpdateContentFading calls
	/// DoContentChange once the fade-out finishes. In any other window state the swap happens at
	/// once.
	/// </summary>
	public virtual void StartContentChange () {
		doContentChangeInbound = true;

		if ( windowAnimationState == GUIHierarchyWindowAnimationState.Opened ) {
			contentChangeState = GUIHierarchyWindowContentChangeState.FadingOut;

			PlayAnimationClip( animationClipContentFadeOut, contentChangeDuration );
			SetContentAnimationState( GUIHierarchyContentAnimationState.FadingOut );
		} else {
			DoContentChange();
		}
	}

	/// <summary>
	/// Swaps to windowContentIndex. If the fade-in delay is enabled and the content faded out
	/// completely, the fade-in is left to the countdown in Update. Otherwise an opened window
	/// starts the fade-in, and any other window shows the content at full visibility straight away.
	/// Then the pending title is applied, late layout is scheduled, the content is selected, the
	/// scroll position is reset, and edge offsets are refreshed.
	/// </summary>
	public virtual void DoContentChange () {
		doContentChangeInbound = false;

		if ( useContentFadeInDelay && contentChangeState == GUIHierarchyWindowContentChangeState.FadingOut && contentVisibility == 0 ) {
			contentFadeInDelay = contentFadeInDelayMax;
		} else {
			if ( windowAnimationState == GUIHierarchyWindowAnimationState.Opened ) {
				PlayAnimationClip( animationClipContentFadeIn, contentChangeDuration );
				SetContentAnimationState( GUIHierarchyContentAnimationState.FadingIn );
			} else {
				contentVisibility = 1;

				EndContentChange();
			}
		}

		if ( this.title != null && this.title.label != null ) {
			if ( titleString != "" ) {
				this.title.label.SetNewText( titleString );
				titleString = "";
			}

			this.title.UpdateText();
		}

		lateUpdateAutoLayoutCountdown = lateUpdateAutoLayoutCountdownStart;

		SelectContent( windowContentIndex );

		if ( windowScrollRect != null ) {
			windowScrollRect.ResetContentPosition( 1 );
		}

		UpdateOriginalEdgeOffset();

		// When content changes while opening and the layout container is still inactive, the
		// container is activated and the animation states are frozen for two thaw ticks.
		if ( windowAnimationState == GUIHierarchyWindowAnimationState.Opening && layoutContainer != null && !layoutContainer.gameObject.activeSelf ) {
			layoutContainer.gameObject.SetActive( true );

			FreezeAnimationStates();

			thawAnimationStatesCountdown = 2;
		}
	}

	public virtual void SetWindowContentIndex ( int _windowContentIndex ) {
		windowContentIndex = _windowContentIndex;
	}

	/// <summary>
	/// Checks only the range. A slot inside the range can still be null.
	/// </summary>
	public virtual bool IsContentReady ( int windowContentIndex ) {
		if ( windowContentIndex >= 0 && windowContentIndex < windowContents.Length ) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Moves the content at the given index to its default parent and every other non-null content
	/// to its hidden parent. Contents missing either parent fall back to contentWrapper or
	/// contentContainer and log a warning. If nothing was selected, because the index is out of
	/// range, the slot is null, or the index is -1, the index is kept as pending for a retry. An
	/// index of -1 stores -1 and so is never retried.
	/// </summary>
	public virtual void SelectContent ( int windowContentIndex ) {
		int i = 0;
		bool selected = false;

		for ( i = 0; i < windowContents.Length; i++ ) {
			if ( windowContents[i] != null ) {
				if ( windowContents[i].parentElement == null ) {
					windowContents[i].parentElement = contentWrapper;

					Debug.LogWarning( gameObject.name + " - windowContents[i].parentElement = contentWrapper;" );
				}

				if ( windowContents[i].hiddenParentElement == null ) {
					windowContents[i].hiddenParentElement = contentContainer;

					Debug.LogWarning( gameObject.name + " - windowContents[i].hiddenParentElement = contentContainer;" );
				}

				if ( windowContentIndex == i ) {
					windowContents[i].SetDefaultParent();
					selected = true;
				} else {
					windowContents[i].SetHiddenParent();
				}
			}
		}

		if ( !selected ) {
			pendingSelectContentIndex = windowContentIndex;
		} else {
			pendingSelectContentIndex = -1;
		}

		// Sibling order follows the content index, with the hidden container placed after all
		// contents. For three contents, they take indices 0 to 2 and the container takes 3.
		for ( i = 0; i < windowContents.Length; i++ ) {
			if ( windowContents[i] != null ) {
				windowContents[i].rectTransform.SetSiblingIndex( i );
			}
		}

		if ( contentContainer != null ) {
			contentContainer.rectTransform.SetSiblingIndex( windowContents.Length );
		}
	}

	public virtual void RegisterContent ( GUIHierarchyWindowContent content ) {
		RegisterContent( content, -1 );
	}

	/// <summary>
	/// Needs contentContainer, so InitializeHierarchy must have run. The content's current parent
	/// element becomes its default parent, and the content is moved into the hidden container. With
	/// an index, the array grows with null slots up to that index and the content replaces whatever
	/// was there. For example, length 1 and index 3 give length 4 with slots 1 and 2 null. Without
	/// an index, the content is appended and takes the old length as its index.
	/// </summary>
	public virtual void RegisterContent ( GUIHierarchyWindowContent content, int _windowContentIndex ) {
		int i = 0;

		if ( content != null ) {
			content.guiHierarchyWindow = this;

			if ( content.rectTransform != null && content.rectTransform.parent != null ) {
				content.parentElement = content.rectTransform.parent.gameObject.GetComponent<GUIHierarchyElement>();
				content.hiddenParentElement = this.contentContainer;
			}

			content.SetParent( contentContainer.rectTransform );

			if ( _windowContentIndex > -1 ) {
				content.windowContentIndex = _windowContentIndex;

				for ( i = 0; i <= _windowContentIndex; i++ ) {
					if ( windowContents.Length < i + 1 ) {
						windowContents = windowContents.Concat( new GUIHierarchyWindowContent [ 1 ] ).ToArray();
					}

					if ( i == _windowContentIndex ) {
						windowContents[i] = content;
					}
				}
			} else {
				content.windowContentIndex = windowContents.Length;
				windowContents = windowContents.Concat( new GUIHierarchyWindowContent [ ] { content } ).ToArray();
			}
		}
	}

	/// <summary>
	/// Resets the scroll position and marks the change as fading in, so UpdateContentFading ends
	/// the change once the fade-in clip reaches FadedIn.
	/// </summary>
	public virtual void LateDoContentChange () {
		if ( windowScrollRect != null ) {
			windowScrollRect.ResetContentPosition();
		}

		contentChangeState = GUIHierarchyWindowContentChangeState.FadingIn;
	}

	public virtual void EndContentChange () {
		contentChangeState = GUIHierarchyWindowContentChangeState.None;
	}

	/// <summary>
	/// Changes the passed object itself. Carriage returns are removed and line feeds become spaces,
	/// so "A\r\nB" becomes "A B" and the title stays on one line. rawText is edited too, so it must
	/// be non-null whenever text is present. The result is stored both as the live label and as the
	/// pending titleString that DoContentChange applies.
	/// </summary>
	public virtual void SetTitle ( GUITextData _label ) {
		if ( _label != null && _label.HasText() ) {
			_label.text = _label.text.Replace( "\r", "" ).Replace( "\n", " " );
			_label.rawText = _label.rawText.Replace( "\r", "" ).Replace( "\n", " " );

			this.titleLabel = _label;

			if ( this.title != null && this.title.label != null ) {
				this.title.label = _label;
			}

			this.titleString = _label.GetText();
			this.rawTitleString = _label.GetRawText();
		}
	}

	/// <summary>
	/// Copies the stored title into the live label. A stored title without text leaves the label
	/// unchanged.
	/// </summary>
	public virtual void SetTitle () {
		if ( this.title != null && this.title.label != null && titleLabel != null ) {
			if ( titleLabel.HasText() ) {
				this.title.label.SetText( titleLabel );
			}
		}
	}

	public virtual void SetTitle ( string _title ) {
		SetTitle( _title, "" );
	}

	public virtual void SetTitle ( string _title, bool delayChange ) {
		SetTitle( _title, "", delayChange );
	}

	public virtual void SetTitle ( string _title, string _rawTitle ) {
		SetTitle( _title, _rawTitle, false );
	}

	/// <summary>
	/// With delayChange, the text is only stored, and the visible title changes when
	/// DoContentChange next consumes titleString, so it changes together with the content.
	/// </summary>
	public virtual void SetTitle ( string _title, string _rawTitle, bool delayChange ) {
		titleString = _title;
		rawTitleString = _rawTitle;

		titleLabel.SetText( _title, _rawTitle );

		if ( !delayChange ) {
			SetTitle();
		}
	}

	public virtual void SetAlign ( HorizontalAlign newHorzAlign, VerticalAlign newVertAlign ) {
		horizontalAlign = newHorzAlign;
		verticalAlign = newVertAlign;

		UpdateStandardAlign();
	}

	/// <summary>
	/// A None alignment becomes Left or Top, so SetAlign always leaves both axes aligned.
	/// </summary>
	public virtual void UpdateStandardAlign () {
		if ( horizontalAlign == HorizontalAlign.None ) {
			horizontalAlign = HorizontalAlign.Left;
		}

		if ( verticalAlign == VerticalAlign.None ) {
			verticalAlign = VerticalAlign.Top;
		}
	}

	/// <summary>
	/// Repositions only the axes whose alignment differs from the last one. Example with a parent
	/// 800 by 600, a window 200 by 100 and offsets of 10: Center x = 400, Left x = 100 + 10 = 110,
	/// Right x = 800 - 110 = 690, Top y = 600 - 60 = 540, Bottom y = 60. Setting
	/// ignoreAlignmentUpdate afterwards tells the base class to skip its own alignment pass.
	/// </summary>
	public override void OnAlignmentChange () {
		if ( onAlignmentChange ) {
			if ( lastHorizontalAlign != horizontalAlign ) {
				if ( horizontalAlign == HorizontalAlign.Center ) {
					tmpV3 = this.rectTransform.localPosition;
					tmpV3.x = ( this.rectTransform.parent as RectTransform ).rect.width * 0.5f;
					this.rectTransform.localPosition = tmpV3;
				} else if ( horizontalAlign == HorizontalAlign.Left ) {
					tmpV3 = this.rectTransform.localPosition;
					tmpV3.x = ( this.rectTransform.rect.width * 0.5f ) + horizontalOffset;
					this.rectTransform.localPosition = tmpV3;
				} else if ( horizontalAlign == HorizontalAlign.Right ) {
					tmpV3 = this.rectTransform.localPosition;
					tmpV3.x = ( this.rectTransform.parent as RectTransform ).rect.width - ( ( this.rectTransform.rect.width * 0.5f ) + horizontalOffset );
					this.rectTransform.localPosition = tmpV3;
				}
			}

			if ( lastVerticalAlign != verticalAlign ) {
				if ( verticalAlign == VerticalAlign.Center ) {
					tmpV3 = this.rectTransform.localPosition;
					tmpV3.y = ( this.rectTransform.parent as RectTransform ).rect.height * 0.5f;
					this.rectTransform.localPosition = tmpV3;
				} else if ( verticalAlign == VerticalAlign.Top ) {
					tmpV3 = this.rectTransform.localPosition;
					tmpV3.y = ( this.rectTransform.parent as RectTransform ).rect.height - ( ( this.rectTransform.rect.height * 0.5f ) + this.verticalOffset );
					this.rectTransform.localPosition = tmpV3;
				} else if ( verticalAlign == VerticalAlign.Bottom ) {
					tmpV3 = this.rectTransform.localPosition;
					tmpV3.y = ( this.rectTransform.rect.height * 0.5f ) + this.verticalOffset;
					this.rectTransform.localPosition = tmpV3;
				}
			}

			this.ignoreAlignmentUpdate = true;
		}

		UpdatePosition();

		base.OnAlignmentChange();
	}

	/// <summary>
	/// Animation actions target the layout container when it exists, matching SetActive and
	/// IsActive, so the window component itself is never deactivated by a clip.
	/// </summary>
	public override GUIHierarchyElement GetAnimationActionTarget () {
		if ( layoutContainer != null ) {
			return layoutContainer;
		} else {
			return this;
		}
	}

	/// <summary>
	/// Reduces the measured width and height by the footer's right and bottom fix padding, scaled
	/// by skinSize, and moves the relative position by half of whatever the measured size now falls
	/// short of the rect. A shortfall of 4 in width moves x left by 2. A shortfall in height moves
	/// y up.
	/// </summary>
	public override void CalculateRelativePosition ( RectTransform itemRectTransform, RectTransform screenRectTransform ) {
		base.CalculateRelativePosition( itemRectTransform, screenRectTransform );

		if ( this.footer != null ) {
			this.footerLayoutGroupSettings = this.footer.GetBaseVerticalLayoutGroup();

			this.itemRectTransformWidth -= this.footerLayoutGroupSettings.fixPadding.right * manager.skinSize;
			this.relativePosition.x -= ( itemRectTransform.rect.width - this.itemRectTransformWidth ) * 0.5f;

			this.itemRectTransformHeight -= this.footerLayoutGroupSettings.fixPadding.bottom * manager.skinSize;
			this.relativePosition.y += ( itemRectTransform.rect.height - this.itemRectTransformHeight ) * 0.5f;
		}
	}

	public virtual void CreatePositionAnchor () {
		this.CreatePositionAnchor( "anchor_" + gameObject.name );
	}

	/// <summary>
	/// Creates the anchor only once, and only when a manager and a window canvas are available, as
	/// a centre-anchored child of the canvas. Without a canvas, later anchor calls find no anchor
	/// and do nothing.
	/// </summary>
	public virtual void CreatePositionAnchor ( string name ) {
		if ( testMode ) {
			Debug.Log( "CreatePositionAnchor " + name + " (" + gameObject.name + ")" );
		}

		if ( this.positionAnchor == null && manager != null && windowCanvas != null ) {
			positionAnchor = manager.CreateGUIHierarchyElement( name, windowCanvas.transform );
			positionAnchor.rectTransform.anchorMin = new Vector2( 0.5f, 0.5f );
			positionAnchor.rectTransform.anchorMax = new Vector2( 0.5f, 0.5f );

			UpdatePositionAnchor();
		}
	}

	/// <summary>
	/// Resets the anchor to zero size and zero offset, a centred pivot, no rotation and unit scale,
	/// and re-parents it to the canvas.
	/// </summary>
	public virtual void UpdatePositionAnchor () {
		if ( positionAnchor != null ) {
			positionAnchor.rectTransform.anchoredPosition = new Vector2( 0f, 0f );
			positionAnchor.rectTransform.anchoredPosition3D = new Vector3( 0f, 0f, 0f );
			positionAnchor.rectTransform.anchorMin = new Vector2( 0.5f, 0.5f );
			positionAnchor.rectTransform.anchorMax = new Vector2( 0.5f, 0.5f );
			positionAnchor.rectTransform.offsetMin = new Vector2( 0f, 0f );
			positionAnchor.rectTransform.offsetMax = new Vector2( 0f, 0f );
			positionAnchor.rectTransform.pivot = new Vector2( 0.5f, 0.5f );
			positionAnchor.rectTransform.sizeDelta = new Vector2( 0, 0 );
			positionAnchor.rectTransform.localEulerAngles = Vector3.zero;
			positionAnchor.rectTransform.localScale = Vector3.one;

			positionAnchor.SetParent( ( RectTransform ) windowCanvas.transform );
		}
	}

	public virtual void SetAnchorRect ( Rect rect ) {
		if ( this.positionAnchor == null ) {
			CreatePositionAnchor();
		}

		positionAnchor.rectTransform.sizeDelta = new Vector2( rect.width, rect.height );
		SetAnchorPosition( new Vector2( rect.x, rect.y ) );
	}

	/// <summary>
	/// Expects [Vector2] with the value boxed as a Vector2.
	/// </summary>
	public virtual void SetAnchorPosition ( object[] _params ) {
		Vector2 position = (Vector2) _params[0];

		SetAnchorPosition( position );
	}

	public virtual void SetAnchorPosition ( Vector2 position ) {
		if ( this.positionAnchor == null ) {
			CreatePositionAnchor();
		}

		if ( positionAnchor != null ) {
			positionAnchor.SetElementPosition( position );
		}
	}

	/// <summary>
	/// The order matters. The anchor is placed first, then the deferred anchor positioning is
	/// replayed if it was requested during the reveal countdown, then the base reveal runs, and
	/// finally layout is refreshed with the revealed sizes.
	/// </summary>
	public override void RevealHierarchy () {
		SetAnchorPositionByAlignment();

		if ( this.setPositionByAnchorOnReveal ) {
			SetPositionByAnchor();
		}

		base.RevealHierarchy();

		UpdateAutoLayout();
	}

	/// <summary>
	/// Places the window beside the anchor on the side given by the reading direction. If that
	/// overflows on the left or right, the anchor has a width and updatePosition is set, it is
	/// placed on the opposite side instead. The result is then clamped inside the virtual screen,
	/// or inside the parent when there is none.
	/// </summary>
	public virtual void SetPositionByAnchor () {
		if ( revealCountdown > -1 ) {
			this.setPositionByAnchorOnReveal = true;
		}

		if ( positionAnchor != null ) {
			SetPositionByAnchor( rectTransform, positionAnchor.rectTransform, manager.isRTL );
			GetPositionOverflow( rectTransform );

			if ( this.overflow != null ) {
				if ( ( this.overflow.right > 0 || this.overflow.left > 0 ) ) {
					if ( positionAnchor.rectTransform.rect.width > 0 && updatePosition ) {
						this.SetPositionByAnchor( rectTransform, positionAnchor.rectTransform, !manager.isRTL );
					}
				}
			}
		}

		ClampPosition( rectTransform, ( virtualScreen != null ) ? virtualScreen.rectTransform : ( RectTransform ) rectTransform.parent, true );
	}

	/// <summary>
	/// Non-RTL x = anchor x + anchor width + 6 + half the item width: an anchor at 100 with width
	/// 50 and an item 200 wide gives 256. RTL x = anchor x - 2 - half the item width, giving -2
	/// with the same numbers.
	/// </summary>
	public virtual void SetPositionByAnchor ( RectTransform itemRectTransform, RectTransform anchorRectTransform, bool isRTL ) {
		if ( isRTL ) {
			tmpV3 = itemRectTransform.localPosition;
			tmpV3.x = anchorRectTransform.anchoredPosition.x - ( anchorRectTransform.rect.width * 0f ) - 2f - ( itemRectTransform.rect.width * 0.5f );
			itemRectTransform.localPosition = tmpV3;
		} else {
			tmpV3 = itemRectTransform.localPosition;
			tmpV3.x = anchorRectTransform.anchoredPosition.x + ( anchorRectTransform.rect.width * 1f ) + 6f + ( itemRectTransform.rect.width * 0.5f );
			itemRectTransform.localPosition = tmpV3;
		}

		// Aligns the item's top with the anchor's bottom edge offset. An item 300 high and an
		// anchor 40 high give an offset of 110, so an anchor y of 500 puts the item at 390.
		float localHeightOffset = itemRectTransform.rect.height * 0.5f - anchorRectTransform.rect.height;

		Transform previousAnchorRectTransformParent = anchorRectTransform.parent;
		// The anchor is briefly re-parented, keeping its world position, so that its
		// anchoredPosition is read in the item's parent space. It is then put back under its
		// original parent.
		anchorRectTransform.SetParent( itemRectTransform.parent );

		tmpV3 = itemRectTransform.localPosition;
		tmpV3.y = anchorRectTransform.anchoredPosition.y - localHeightOffset;
		itemRectTransform.localPosition = tmpV3;

		anchorRectTransform.SetParent( previousAnchorRectTransformParent );

		RoundAnchoredPosition();
	}

	/// <summary>
	/// Every type except Panel has a header.
	/// </summary>
	public virtual bool HasHeader () {
		if ( windowType == WindowType.Panel ) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Only Quiz and HeaderAndFooter count as having a footer, even though Header and Panel windows
	/// get a footer image 10 high.
	/// </summary>
	public virtual bool HasFooter () {
		if ( windowType == WindowType.Quiz || windowType == WindowType.HeaderAndFooter ) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Measured content width plus the body's left and right padding, capped at the virtual screen
	/// width minus twice horizontalOffset, then divided by skinSize. Example: 500 + 5 + 5 = 510, a
	/// screen of 480 with an offset of 10 caps it at 460, and skinSize 2 gives 230. Needs body and
	/// virtualScreenRectTransform to be set.
	/// </summary>
	public virtual float GetDesiredWidth () {
		float desiredWidth = 0;

		if ( this.scrollContentWrapper != null ) {
			desiredWidth = this.scrollContentWrapper.rectTransform.rect.width;
		} else if ( this.bodyContent != null ) {
			desiredWidth = this.bodyContent.rectTransform.rect.width;
		} else {
			desiredWidth = this.rectTransform.rect.width;
		}

		this.body.horizontalLayoutGroup = this.body.GetHorizontalLayoutGroup();

		if ( this.body.horizontalLayoutGroup != null ) {
			desiredWidth += this.body.horizontalLayoutGroup.padding.left;
			desiredWidth += this.body.horizontalLayoutGroup.padding.right;
		}

		float availableWidth = this.virtualScreenRectTransform.rect.width - this.horizontalOffset * 2;

		if ( desiredWidth > availableWidth ) {
			desiredWidth = availableWidth;
		}

		desiredWidth /= manager.skinSize;

		return desiredWidth;
	}

	/// <summary>
	/// Measured content height plus scaled header and footer heights and the body's vertical
	/// padding, capped at the virtual screen height minus twice verticalOffset, then divided by
	/// skinSize. Example with a Quiz window, skinSize 1 and content 300: 300 + 35 + 45 = 380, plus
	/// padding. Needs body and virtualScreenRectTransform.
	/// </summary>
	public virtual float GetDesiredHeight () {
		float desiredHeight = 0;

		if ( this.scrollContentWrapper != null ) {
			desiredHeight = this.scrollContentWrapper.rectTransform.rect.height + headerHeight * manager.skinSize + footerHeight * manager.skinSize;
		} else if ( this.bodyContent != null ) {
			desiredHeight = this.bodyContent.rectTransform.rect.height + headerHeight * manager.skinSize + footerHeight * manager.skinSize;
		} else {
			desiredHeight = this.rectTransform.rect.height;
		}

		this.body.horizontalLayoutGroup = this.body.GetHorizontalLayoutGroup();

		if ( this.body.horizontalLayoutGroup != null ) {
			desiredHeight += this.body.horizontalLayoutGroup.padding.top;
			desiredHeight += this.body.horizontalLayoutGroup.padding.bottom;
		}

		float availableHeight = this.virtualScreenRectTransform.rect.height - this.verticalOffset * 2;

		if ( desiredHeight > availableHeight ) {
			desiredHeight = availableHeight;
		}

		desiredHeight /= manager.skinSize;

		return desiredHeight;
	}

	/// <summary>
	/// Returns -1 when there is no virtual screen. Unlike the desired sizes, these results are not
	/// divided by skinSize.
	/// </summary>
	public virtual float GetMaximumHeight () {
		if ( this.virtualScreenRectTransform != null ) {
			return this.virtualScreenRectTransform.rect.height - this.verticalOffset * 2;
		}

		return -1;
	}

	public virtual float GetMaximumWidth () {
		if ( this.virtualScreenRectTransform != null ) {
			return this.virtualScreenRectTransform.rect.width - this.horizontalOffset * 2;
		}

		return -1;
	}

	/// <summary>
	/// Unscaled sum of the header and footer heights, the body's vertical padding and the content
	/// wrapper's vertical padding. The wrapper padding counts only when the body settings are
	/// found. Example for a non-scrollable Quiz window: 35 + 45 + 5 + 5 + 10 + 10 = 110.
	/// </summary>
	public virtual float GetContentOuterHeight () {
		bodyLayoutGroupSettings = body.GetBaseHorizontalLayoutGroup();

		float outerHeight = 0;
		outerHeight += headerHeight;
		outerHeight += footerHeight;

		if ( bodyLayoutGroupSettings != null ) {
			outerHeight += bodyLayoutGroupSettings.padding.top;
			outerHeight += bodyLayoutGroupSettings.padding.bottom;

			if ( this.contentWrapperVerticalLayoutGroupSettings != null && this.contentWrapperVerticalLayoutGroupSettings.padding != null ) {
				outerHeight += this.contentWrapperVerticalLayoutGroupSettings.padding.top;
				outerHeight += this.contentWrapperVerticalLayoutGroupSettings.padding.bottom;
			}
		}

		return outerHeight;
	}

	/// <summary>
	/// The body's horizontal padding plus its fix padding divided by skinSize, which counts as 1
	/// when there is no manager. Example with padding 5 and 5, fix padding 0 and 4, and skinSize 1:
	/// 14. Returns 0 when there is no body.
	/// </summary>
	public virtual float GetContentOuterWidth () {
		usedSkinSize = 1;

		if ( manager != null ) {
			usedSkinSize = manager.skinSize;
		}

		float outerWidth = 0;

		if ( body != null ) {
			bodyLayoutGroupSettings = body.GetBaseHorizontalLayoutGroup();

			if ( bodyLayoutGroupSettings != null ) {
				outerWidth += bodyLayoutGroupSettings.padding.left;
				outerWidth += bodyLayoutGroupSettings.padding.right;

				outerWidth += ( bodyLayoutGroupSettings.fixPadding.left + 0 ) / usedSkinSize;
				outerWidth += ( bodyLayoutGroupSettings.fixPadding.right + 0 ) / usedSkinSize;
			}
		}

		return outerWidth;
	}

	protected override void UpdateCurrentAnimationState ( AnimationClip animationClip ) {
		base.UpdateCurrentAnimationState( animationClip );

		// Only the two content fade clips switch this flag off on the current state data. The open
		// and close clips keep the base-class behaviour.
		if ( animationClip == animationClipContentFadeIn || animationClip == animationClipContentFadeOut ) {
			currentAnimationStateData.SetBetaNeedsAlpha( false );
		}
	}

	public virtual void OnReady () {
	}

	/// <summary>
	/// Expects [PointerEventData, GUIHierarchyButton]. Only the close button is handled, and it
	/// hides the window with the button-close flag so the hide event reports it. Clicks from other
	/// buttons are ignored.
	/// </summary>
	public virtual void OnButtonClick ( object[] _params ) {
		PointerEventData pointerEventData = (PointerEventData) _params[0];
		GUIHierarchyButton button = (GUIHierarchyButton) _params[1];

		switch ( button ) {
			case var value when value == closeButton:
				Hide( true );
				break;
		}
	}

	public virtual void OnLanguageChanged ( object[] _params ) {
		string languageKey = (string) _params[0];
		string fromLanguageKey = (string) _params[1];
	}

	public virtual void OnDrag () {
	}

	/// <summary>
	/// The drag origin is floored so that origin plus accumulated delta lands on whole units.
	/// </summary>
	public virtual void OnPointerDown ( PointerEventData eventData ) {
		dragging = true;
		dragDeltaPosition = Vector2.zero;
		dragOriginPosition = this.rectTransform.localPosition;

		dragOriginPosition.x = Mathf.Floor( dragOriginPosition.x );
		dragOriginPosition.y = Mathf.Floor( dragOriginPosition.y );
	}

	public virtual void OnPointerUp ( PointerEventData eventData ) {
		dragging = false;
	}

	/// <summary>
	/// Focus happens on every drag event, even when dragging is off. The delta is accumulated from
	/// the origin recorded at pointer down rather than added to the current position, so flooring
	/// in RoundAnchoredPosition does not add up frame by frame. Alignment may be recomputed
	/// afterwards whether or not the window moved.
	/// </summary>
	public virtual void OnDrag ( PointerEventData eventData ) {
		manager.FocusWindow( this );

		if ( draggable && eventData != null ) {
			if ( manager.LeftMouseButtonDown() && PointerOverHeader( eventData ) ) {
				if ( dragging ) {
					Vector3 localPosition = this.rectTransform.localPosition;

					dragDeltaPosition.x += eventData.delta.x / manager.GetScaleFactor();
					dragDeltaPosition.y += eventData.delta.y / manager.GetScaleFactor();

					localPosition.x = dragOriginPosition.x + dragDeltaPosition.x;
					localPosition.y = dragOriginPosition.y + dragDeltaPosition.y;

					this.rectTransform.localPosition = localPosition;

					RoundAnchoredPosition();

					if ( manager != null ) {
						manager.RegisterPointerEnter( this, eventData );
					}
				}
			}
		}

		if ( this.horizontalAlign != HorizontalAlign.None && this.verticalAlign != VerticalAlign.None ) {
			if ( this.adjustWindowAlignment ) {
				AdjustWindowAlignment();
			}
		}
	}

	/// <summary>
	/// Floors each axis toward negative infinity, so 10.7 becomes 10 and -3.2 becomes -4.
	/// </summary>
	public virtual void RoundAnchoredPosition () {
		tmpV3 = ( Vector3 ) this.rectTransform.anchoredPosition;

		tmpV3.x = Mathf.Floor( this.rectTransform.anchoredPosition.x );
		tmpV3.y = Mathf.Floor( this.rectTransform.anchoredPosition.y );

		this.rectTransform.anchoredPosition = ( Vector2 ) tmpV3;
	}

	protected Vector2 insideScale = Vector2.zero;

	/// <summary>
	/// Snaps alignment to the nearer edge when the window comes within a minimum distance of it.
	/// The minimum is (Screen.width / 2 - insideWidth / 2) / 2. For example, a screen 1920 wide and
	/// an inside width of 1000 give (960 - 500) / 2 = 230. Setting the last alignments to match
	/// stops OnAlignmentChange from repositioning the window in response.
	/// </summary>
	public virtual void AdjustWindowAlignment () {
		insideScale.x = this.virtualScreen.rectTransform.rect.width - ( edgeOffset.left + edgeOffset.right );
		insideScale.y = this.virtualScreen.rectTransform.rect.height - ( edgeOffset.top + edgeOffset.bottom );

		minimumHorizontalOffset = ( Screen.width * 0.5f - insideScale.x * 0.5f ) * 0.5f;
		minimumVerticalOffset = ( Screen.height * 0.5f - insideScale.y * 0.5f ) * 0.5f;

		if ( Mathf.Min( edgeOffset.left, edgeOffset.right ) < minimumHorizontalOffset ) {
			if ( edgeOffset.left < edgeOffset.right ) {
				horizontalAlign = HorizontalAlign.Left;
			} else {
				horizontalAlign = HorizontalAlign.Right;
			}
		}

		if ( Mathf.Min( edgeOffset.top, edgeOffset.bottom ) < minimumVerticalOffset ) {
			if ( edgeOffset.top < edgeOffset.bottom ) {
				verticalAlign = VerticalAlign.Top;
			} else {
				verticalAlign = VerticalAlign.Bottom;
			}
		}

		this.lastHorizontalAlign = horizontalAlign;
		this.lastVerticalAlign = verticalAlign;
	}

	/// <summary>
	/// Every pointer position counts as over the header, so the window can be dragged from anywhere
	/// on it.
	/// </summary>
	public virtual bool PointerOverHeader ( PointerEventData eventData ) {
		return true;
	}

	public virtual bool IsMouseOver () {
		return hoverState;
	}

	/// <summary>
	/// The hover state always follows the pointer, but the manager is told only while the window is
	/// at least partly visible.
	/// </summary>
	public virtual void OnPointerEnter ( PointerEventData eventData ) {
		this.SetHoverState( true );

		if ( manager != null && visibility > 0 ) {
			manager.RegisterPointerEnter( this, eventData );
		}
	}

	public virtual void OnPointerExit ( PointerEventData eventData ) {
		this.SetHoverState( false );

		if ( manager != null && visibility > 0 ) {
			manager.RegisterPointerExit( this, eventData );
		}
	}

	/// <summary>
	/// Any click on the window brings it to the front before the click is reported to the manager.
	/// </summary>
	public virtual void OnPointerClick ( PointerEventData eventData ) {
		// manager is used here before the null check below it.
		manager.FocusWindow( this );

		if ( manager != null ) {
			manager.RegisterPointerClick( this, eventData );
		}
	}
}
