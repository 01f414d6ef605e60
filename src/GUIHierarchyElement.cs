using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of every element of the GUI hierarchy. An element gets its manager through SetManager,
/// which puts it in the manager's initialization queue; once the queue lets it (InitializationAllowed)
/// and its own requirements are met, Update runs Initialize, which builds the hierarchy
/// (InitializeHierarchy) and sets up the layout. Layout values are kept unscaled in the settings
/// objects and written to the layout components scaled by the skin size and mirrored for
/// right-to-left languages. Show and hide run through animation state pairs and a queue of actions.
/// </summary>
[System.Serializable]
public class GUIHierarchyElement : MonoBehaviour
{
	public GUIHierarchyManager manager;

	public RectTransform rectTransform;
	public CanvasGroup canvasGroup;

	/// <summary>
	/// The child elements that belong to this element, registered with AddHierarchyElement. They
	/// are concealed and revealed together with it.
	/// </summary>
	public GUIHierarchyElement[] hierarchyElements = new GUIHierarchyElement[0];

	public GUIHierarchyElementLayoutGroupSettings layoutGroupSettings;
	public GUIHierarchyElementLayoutElementSettings layoutElementSettings;

	public LayoutElement layoutElement;
	public HorizontalLayoutGroup horizontalLayoutGroup;
	public VerticalLayoutGroup verticalLayoutGroup;
	public ContentSizeFitter contentSizeFitter;

	public GUIHierarchyElementRectTransformData rectTransformData;

	public Vector3[] worldCorners = new Vector3[4];

	public bool testMode;

	/// <summary>
	/// One-shot request: the next Update runs UpdateAutoLayout and clears it.
	/// </summary>
	public bool updateAutoLayout;

	protected bool initialized;
	protected bool readyToInitialize;

	protected Rect rect;
	protected Rect worldRect;
	protected Vector2 relativePosition;
	/// <summary>
	/// When set, layout element sizes are fractions of this rect instead of skin units. For example,
	/// a preferred height of 0.25 with a 400 high reference gives 100.
	/// </summary>
	protected RectTransform relativeRectTransformReference;

	/// <summary>
	/// The parent the element belongs to, and the parent it is drawn in when that differs.
	/// </summary>
	protected RectTransform defaultParent;
	protected RectTransform visualParent;

	protected int currentSiblingIndex;

	/// <summary>
	/// A dynamic rect transform is moved by other code (animations, sliders, positioning), so the
	/// layout passes leave it alone; only an explicit SetRectTransform applies the data.
	/// </summary>
	protected bool dynamicRectTransform;
	protected bool useRTLPivot = true;
	protected bool useRTLAnchor = true;

	protected GUIHierarchyElementLayoutElementSettings baseLayoutElementSettings;
	protected GUIHierarchyElementLayoutGroupSettings baseHorizontalLayoutGroupSettings;
	protected GUIHierarchyElementLayoutGroupSettings baseVerticalLayoutGroupSettings;
	protected GUIHierarchyElementRectTransformOrder[] rectTransformOrder = new GUIHierarchyElementRectTransformOrder[0];

	protected bool pendingUpdateAutoLayout;
	protected bool pendingForceUpdateAutoLayout;

	/// <summary>
	/// LateUpdateAutoLayout runs this many Updates after UpdateAutoLayout, once the layout has been
	/// rebuilt and the sizes can be measured; -1 means nothing is pending.
	/// </summary>
	protected int lateUpdateAutoLayoutCountdown = -1;
	protected int lateUpdateAutoLayoutCountdownStart = 1;

	protected bool isConcealed;
	/// <summary>
	/// Counts down from a Show of a concealed element; the hierarchy is revealed when it runs out,
	/// so the first frames of layout are not seen. -1 means idle.
	/// </summary>
	protected int revealCountdown = -1;

	protected float usedSkinSize = 1.0f;

	protected GUIHierarchyElementAnimationStateData[] animationStateData = new GUIHierarchyElementAnimationStateData[0];
	protected GUIHierarchyElementAnimationStateData currentAnimationStateData;
	protected bool animationStateDataInitialized;
	protected int thawAnimationStatesCountdown = -1;
	protected GUIHierarchyElementAnimationStateVariableStruct[] frozenAnimationStates = new GUIHierarchyElementAnimationStateVariableStruct[0];

	protected GUIHierarchyElementActionData[] actions = new GUIHierarchyElementActionData[0];

	protected GUIHierarchyElementDebugLineData[] debugLines = new GUIHierarchyElementDebugLineData[0];

	private Animation elementAnimation;
	private bool addedToInitializationQueue;
	private bool lateInitializeHierarchyPending;
	private bool rectTransformRTL;

	/// <summary>
	/// Another name under which the subclasses read and write the manager.
	/// </summary>
	public GUIHierarchyManager guiManager
	{
		get { return manager; }
		set { manager = value; }
	}

	public virtual void Awake()
	{
		if( rectTransform == null )
		{
			rectTransform = gameObject.GetComponent< RectTransform >();
		}

		if( canvasGroup == null )
		{
			canvasGroup = gameObject.GetComponent< CanvasGroup >();
		}
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
		int countdown = 0;

		if( !initialized )
		{
			if( ReadyToInitialize() )
			{
				Initialize();
			}
		}
		else
		{
			// LateInitializeHierarchy runs on the first Update after Initialize, when the children
			// registered in Initialize exist.
			if( lateInitializeHierarchyPending )
			{
				lateInitializeHierarchyPending = false;

				LateInitializeHierarchy();
			}

			UpdatePendingActions();

			UpdateVisualParentRect();

			if( updateAutoLayout )
			{
				updateAutoLayout = false;

				UpdateAutoLayout();
			}

			// The countdown is stepped before the call, so a LateUpdateAutoLayout that starts a new
			// layout pass sets it again.
			if( lateUpdateAutoLayoutCountdown > -1 )
			{
				countdown = lateUpdateAutoLayoutCountdown;

				lateUpdateAutoLayoutCountdown --;

				if( countdown == 0 )
				{
					LateUpdateAutoLayout();
				}
			}
		}

		UpdateActions();

		UpdateAnimationStates();

		if( thawAnimationStatesCountdown > -1 )
		{
			countdown = thawAnimationStatesCountdown;

			thawAnimationStatesCountdown --;

			if( countdown == 0 )
			{
				ThawAnimationStates();
			}
		}

		if( revealCountdown > -1 )
		{
			revealCountdown --;

			if( revealCountdown == -1 )
			{
				RevealHierarchy();
			}
		}

		UpdateDebugLines();
	}

	// --- manager and initialization ---

	public virtual GUIHierarchyManager GetManager()
	{
		return manager;
	}

	public virtual void SetManager( GUIHierarchyManager _manager )
	{
		manager = _manager;

		SetManager();
	}

	/// <summary>
	/// The first call with a manager puts the element in its initialization queue.
	/// </summary>
	public virtual void SetManager()
	{
		if( manager != null
			&& !addedToInitializationQueue )
		{
			addedToInitializationQueue = true;

			manager.AddToInitializationQueue( this );
		}
	}

	public virtual void SetReadyToInitialize( bool _readyToInitialize )
	{
		readyToInitialize = _readyToInitialize;
	}

	/// <summary>
	/// True once the manager's initialization queue has released the element.
	/// </summary>
	public virtual bool InitializationAllowed()
	{
		return readyToInitialize;
	}

	public virtual bool InitializationRequirementsMet()
	{
		return !initialized && manager != null;
	}

	public virtual bool ReadyToInitialize()
	{
		return InitializationAllowed() && InitializationRequirementsMet();
	}

	public virtual bool IsInitialized()
	{
		return initialized;
	}

	/// <summary>
	/// Builds the hierarchy and sets up its layout. Callers may run it directly on an element they
	/// have just created; the element then does not initialize again from its Update.
	/// </summary>
	public virtual void Initialize()
	{
		if( rectTransform == null )
		{
			rectTransform = gameObject.GetComponent< RectTransform >();
		}

		InitializeHierarchy();

		SetupAutoLayout();

		initialized = true;

		lateInitializeHierarchyPending = true;
	}

	public virtual void InitializeHierarchy()
	{
		if( rectTransform == null )
		{
			rectTransform = gameObject.GetComponent< RectTransform >();
		}
	}

	public virtual void LateInitializeHierarchy()
	{
	}

	/// <summary>
	/// Registers a child element once; null is ignored.
	/// </summary>
	public virtual void AddHierarchyElement( GUIHierarchyElement hierarchyElement )
	{
		int i = 0;

		if( hierarchyElement == null
			|| hierarchyElement == this )
		{
			return;
		}

		for( i = 0; i < hierarchyElements.Length; i ++ )
		{
			if( hierarchyElements[ i ] == hierarchyElement )
			{
				return;
			}
		}

		hierarchyElements = hierarchyElements.Concat( new GUIHierarchyElement[] { hierarchyElement } ).ToArray();
	}

	/// <summary>
	/// True when child lies below parent in the transform hierarchy, or is parent itself when
	/// includeSelf is set.
	/// </summary>
	public virtual bool IsChildOf( GUIHierarchyElement child, GUIHierarchyElement parent, bool includeSelf )
	{
		Transform current = null;

		if( child == null
			|| parent == null )
		{
			return false;
		}

		if( child == parent )
		{
			return includeSelf;
		}

		current = child.transform.parent;

		while( current != null )
		{
			if( current == parent.transform )
			{
				return true;
			}

			current = current.parent;
		}

		return false;
	}

	public virtual bool IsChildOf( GUIHierarchyElement child, GUIHierarchyElement parent )
	{
		return IsChildOf( child, parent, false );
	}

	public virtual bool InTestMode()
	{
		return testMode;
	}

	// --- skin ---

	public virtual void UpdateSprite()
	{
	}

	public virtual void OnSkinSizeChange( float skinSize )
	{
	}

	public virtual void OnSkinIdChange( float skinSize )
	{
	}

	// --- layout passes ---

	public virtual void SetupAutoLayout()
	{
		UpdateLayoutOrientation();

		UpdateLayoutElement();
	}

	/// <summary>
	/// Writes the layout settings to the components again. While the element, or the part its
	/// animations switch on and off, is inactive, the pass is left pending until it is active.
	/// </summary>
	public virtual void UpdateAutoLayout()
	{
		if( !IsLayoutActive() )
		{
			pendingUpdateAutoLayout = true;

			return;
		}

		UpdateLayoutGroups();

		UpdateLayoutElement();

		ApplyRectTransformOrder();

		lateUpdateAutoLayoutCountdown = lateUpdateAutoLayoutCountdownStart;
	}

	public virtual void LateUpdateAutoLayout()
	{
		// Sizes relative to a reference rect can only be right once that rect has been laid out.
		if( relativeRectTransformReference != null )
		{
			UpdateLayoutElement();
		}
	}

	public virtual void ForceUpdateAutoLayout( GUIHierarchyLayoutChangeType changeType )
	{
		if( !IsLayoutActive() )
		{
			pendingForceUpdateAutoLayout = true;

			return;
		}

		UpdateLayoutOrientation();

		UpdateAutoLayout();
	}

	/// <summary>
	/// Applies the right-to-left state: the rect transform is mirrored again when the direction
	/// changed since it was last applied, the layout group padding and alignment take their RTL
	/// form, and the ordered children are put in reading order.
	/// </summary>
	public virtual void UpdateLayoutOrientation()
	{
		if( rectTransformData != null
			&& rectTransformData.IsInitialized()
			&& !dynamicRectTransform
			&& IsRTL() != rectTransformRTL )
		{
			ApplyRectTransformData( true );
		}

		UpdateLayoutGroups();

		ApplyRectTransformOrder();
	}

	public virtual void UpdatePendingActions()
	{
		if( IsLayoutActive() )
		{
			if( pendingUpdateAutoLayout )
			{
				pendingUpdateAutoLayout = false;

				UpdateAutoLayout();
			}

			if( pendingForceUpdateAutoLayout )
			{
				pendingForceUpdateAutoLayout = false;

				ForceUpdateAutoLayout( GUIHierarchyLayoutChangeType.None );
			}
		}
	}

	public virtual void SetUpdateAutoLayout( bool _updateAutoLayout )
	{
		updateAutoLayout = _updateAutoLayout;
	}

	// --- layout group and layout element ---

	public virtual void SetHorizontalLayoutGroup( GUIHierarchyElementLayoutGroupSettings _layoutGroupSettings )
	{
		baseHorizontalLayoutGroupSettings = _layoutGroupSettings;

		if( horizontalLayoutGroup == null )
		{
			horizontalLayoutGroup = gameObject.GetComponent< HorizontalLayoutGroup >();

			if( horizontalLayoutGroup == null )
			{
				horizontalLayoutGroup = gameObject.AddComponent< HorizontalLayoutGroup >();
			}
		}

		ApplyLayoutGroup( horizontalLayoutGroup, baseHorizontalLayoutGroupSettings );
	}

	public virtual void SetVerticalLayoutGroup( GUIHierarchyElementLayoutGroupSettings _layoutGroupSettings )
	{
		baseVerticalLayoutGroupSettings = _layoutGroupSettings;

		if( verticalLayoutGroup == null )
		{
			verticalLayoutGroup = gameObject.GetComponent< VerticalLayoutGroup >();

			if( verticalLayoutGroup == null )
			{
				verticalLayoutGroup = gameObject.AddComponent< VerticalLayoutGroup >();
			}
		}

		ApplyLayoutGroup( verticalLayoutGroup, baseVerticalLayoutGroupSettings );
	}

	public virtual HorizontalLayoutGroup GetHorizontalLayoutGroup()
	{
		if( horizontalLayoutGroup == null )
		{
			horizontalLayoutGroup = gameObject.GetComponent< HorizontalLayoutGroup >();
		}

		return horizontalLayoutGroup;
	}

	/// <summary>
	/// The unscaled settings the horizontal layout group was last set with, or null.
	/// </summary>
	public virtual GUIHierarchyElementLayoutGroupSettings GetBaseHorizontalLayoutGroup()
	{
		return baseHorizontalLayoutGroupSettings;
	}

	public virtual GUIHierarchyElementLayoutGroupSettings GetBaseVerticalLayoutGroup()
	{
		return baseVerticalLayoutGroupSettings;
	}

	/// <summary>
	/// The unscaled settings of the layout element. The same object is returned each time, so a
	/// caller can change it and apply it with SetLayoutElement or UpdateLayoutElement; an element
	/// without one gets default settings (every size -1).
	/// </summary>
	public virtual GUIHierarchyElementLayoutElementSettings GetBaseLayoutElement()
	{
		if( baseLayoutElementSettings == null )
		{
			baseLayoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		}

		return baseLayoutElementSettings;
	}

	public virtual LayoutElement GetLayoutElement()
	{
		return layoutElement;
	}

	public virtual void SetLayoutElement( GUIHierarchyElementLayoutElementSettings _layoutElementSettings )
	{
		baseLayoutElementSettings = _layoutElementSettings;

		UpdateLayoutElement();
	}

	/// <summary>
	/// Writes the base settings to the LayoutElement component. Sizes are multiplied by the skin
	/// size and rounded to whole pixels, except with forcePixelValue, which keeps the exact product;
	/// -1 (unset) stays -1. For example, a minimum width of 45 at skin size 1.5 gives 68.
	/// </summary>
	public virtual void UpdateLayoutElement()
	{
		GUIHierarchyElementLayoutElementSettings settings = baseLayoutElementSettings;

		if( settings == null )
		{
			return;
		}

		if( layoutElement == null )
		{
			layoutElement = gameObject.GetComponent< LayoutElement >();

			if( layoutElement == null )
			{
				layoutElement = gameObject.AddComponent< LayoutElement >();
			}
		}

		usedSkinSize = GetSkinSize();

		layoutElement.ignoreLayout = settings.ignoreLayout;

		layoutElement.minWidth = GetLayoutValue( settings.minWidth, settings.forcePixelValue, true );
		layoutElement.minHeight = GetLayoutValue( settings.minHeight, settings.forcePixelValue, false );
		layoutElement.preferredWidth = GetLayoutValue( settings.preferredWidth, settings.forcePixelValue, true );
		layoutElement.preferredHeight = GetLayoutValue( settings.preferredHeight, settings.forcePixelValue, false );

		// Flexible values are weights, not sizes, so they are not scaled.
		layoutElement.flexibleWidth = settings.flexibleWidth;
		layoutElement.flexibleHeight = settings.flexibleHeight;
	}

	public virtual void SetRelativeRectTransformReference( RectTransform _relativeRectTransformReference )
	{
		relativeRectTransformReference = _relativeRectTransformReference;

		UpdateLayoutElement();
	}

	protected virtual float GetLayoutValue( float value, bool forcePixelValue, bool horizontal )
	{
		float result = 0;

		if( value < 0 )
		{
			return -1;
		}

		if( relativeRectTransformReference != null )
		{
			result = value * ( horizontal ? relativeRectTransformReference.rect.width : relativeRectTransformReference.rect.height );
		}
		else
		{
			result = value * usedSkinSize;
		}

		if( !forcePixelValue )
		{
			result = Mathf.Round( result );
		}

		return result;
	}

	protected virtual float GetSkinSize()
	{
		if( manager != null
			&& manager.skinSize > 0 )
		{
			return manager.skinSize;
		}

		return 1.0f;
	}

	protected virtual bool IsRTL()
	{
		return manager != null && manager.isRTL;
	}

	/// <summary>
	/// Layout passes are made only while the element and the part its show and hide animations
	/// switch on and off are both active.
	/// </summary>
	protected virtual bool IsLayoutActive()
	{
		GUIHierarchyElement target = GetAnimationActionTarget();

		if( !gameObject.activeInHierarchy )
		{
			return false;
		}

		return target == null || target.gameObject.activeInHierarchy;
	}

	private void UpdateLayoutGroups()
	{
		if( horizontalLayoutGroup != null
			&& baseHorizontalLayoutGroupSettings != null )
		{
			ApplyLayoutGroup( horizontalLayoutGroup, baseHorizontalLayoutGroupSettings );
		}

		if( verticalLayoutGroup != null
			&& baseVerticalLayoutGroupSettings != null )
		{
			ApplyLayoutGroup( verticalLayoutGroup, baseVerticalLayoutGroupSettings );
		}
	}

	/// <summary>
	/// Padding and spacing are scaled by the skin size; fixPadding is added in pixels after the
	/// scaling. In right-to-left layouts the RTL padding and child alignment are used.
	/// </summary>
	private void ApplyLayoutGroup( HorizontalOrVerticalLayoutGroup layoutGroup, GUIHierarchyElementLayoutGroupSettings settings )
	{
		RectOffset padding = null;
		bool rtl = IsRTL();

		if( layoutGroup == null
			|| settings == null )
		{
			return;
		}

		usedSkinSize = GetSkinSize();

		padding = rtl ? settings.GetPaddingRTL() : settings.padding;

		if( padding == null )
		{
			padding = new RectOffset( 0, 0, 0, 0 );
		}

		RectOffset scaledPadding = new RectOffset(
			Mathf.RoundToInt( padding.left * usedSkinSize ),
			Mathf.RoundToInt( padding.right * usedSkinSize ),
			Mathf.RoundToInt( padding.top * usedSkinSize ),
			Mathf.RoundToInt( padding.bottom * usedSkinSize ) );

		if( settings.fixPadding != null )
		{
			scaledPadding.left += rtl ? settings.fixPadding.right : settings.fixPadding.left;
			scaledPadding.right += rtl ? settings.fixPadding.left : settings.fixPadding.right;
			scaledPadding.top += settings.fixPadding.top;
			scaledPadding.bottom += settings.fixPadding.bottom;
		}

		layoutGroup.padding = scaledPadding;
		layoutGroup.spacing = settings.spacing * usedSkinSize;
		layoutGroup.childAlignment = rtl ? settings.GetChildAlignmentRTL( this ) : settings.childAlignment;
		layoutGroup.childForceExpandWidth = settings.childForceExpandWidth;
		layoutGroup.childForceExpandHeight = settings.childForceExpandHeight;
	}

	// --- rect transform ---

	public virtual void CreateRectTransformData()
	{
		CreateRectTransformData( TextAnchor.MiddleCenter, Vector2.zero );
	}

	/// <summary>
	/// The pivot is at the alignment point.
	/// </summary>
	public virtual void CreateRectTransformData( TextAnchor alignment, Vector2 size )
	{
		CreateRectTransformData( alignment, alignment, size );
	}

	public virtual void CreateRectTransformData( TextAnchor alignment, TextAnchor pivotAlignment )
	{
		CreateRectTransformData( alignment, pivotAlignment, Vector2.zero );
	}

	/// <summary>
	/// MiddleCenter stretches over the parent on both axes, UpperCenter and LowerCenter stretch
	/// horizontally, MiddleLeft and MiddleRight vertically, and the corners are fixed points. On a
	/// stretched axis size is the size difference to the parent (0 fills it), on a fixed axis it is
	/// the size. For example, MiddleLeft with (48, 0) is a 48 wide strip along the left edge.
	/// </summary>
	public virtual void CreateRectTransformData( TextAnchor alignment, TextAnchor pivotAlignment, Vector2 size )
	{
		rectTransformData = new GUIHierarchyElementRectTransformData( alignment, pivotAlignment, size );

		SetRectTransform();
	}

	public virtual void SetRectTransform()
	{
		ApplyRectTransformData( false );
	}

	public virtual void SetDynamicRectTransform( bool _dynamicRectTransform )
	{
		dynamicRectTransform = _dynamicRectTransform;
	}

	/// <summary>
	/// With false, the pivot keeps its side in right-to-left layouts.
	/// </summary>
	public virtual void UseRTLPivot( bool _useRTLPivot )
	{
		useRTLPivot = _useRTLPivot;

		if( rectTransformData != null
			&& rectTransformData.IsInitialized() )
		{
			SetRectTransform();
		}
	}

	/// <summary>
	/// With false, the anchors keep their side in right-to-left layouts.
	/// </summary>
	public virtual void UseRTLAnchor( bool _useRTLAnchor )
	{
		useRTLAnchor = _useRTLAnchor;

		if( rectTransformData != null
			&& rectTransformData.IsInitialized() )
		{
			SetRectTransform();
		}
	}

	private void ApplyRectTransformData( bool keepPosition )
	{
		GUIHierarchyElementRectTransformData data = rectTransformData;
		Vector2 alignmentPoint = Vector2.zero;
		Vector2 anchorMin = Vector2.zero;
		Vector2 anchorMax = Vector2.one;
		Vector2 anchoredPosition = Vector2.zero;
		bool stretchHorizontal = false;
		bool stretchVertical = false;
		bool rtl = IsRTL();
		float mirroredMin = 0;

		if( data == null
			|| !data.IsInitialized() )
		{
			return;
		}

		if( rectTransform == null )
		{
			rectTransform = gameObject.GetComponent< RectTransform >();

			if( rectTransform == null )
			{
				return;
			}
		}

		stretchHorizontal = data.alignment == TextAnchor.MiddleCenter || data.alignment == TextAnchor.UpperCenter || data.alignment == TextAnchor.LowerCenter;
		stretchVertical = data.alignment == TextAnchor.MiddleCenter || data.alignment == TextAnchor.MiddleLeft || data.alignment == TextAnchor.MiddleRight;

		alignmentPoint = GetTextAnchorPoint( data.alignment );

		anchorMin.x = stretchHorizontal ? 0.0f : alignmentPoint.x;
		anchorMax.x = stretchHorizontal ? 1.0f : alignmentPoint.x;
		anchorMin.y = stretchVertical ? 0.0f : alignmentPoint.y;
		anchorMax.y = stretchVertical ? 1.0f : alignmentPoint.y;

		data.pivot = GetTextAnchorPoint( data.pivotAlignment );

		if( rtl && useRTLAnchor )
		{
			mirroredMin = 1.0f - anchorMax.x;
			anchorMax.x = 1.0f - anchorMin.x;
			anchorMin.x = mirroredMin;
		}

		if( rtl && useRTLPivot )
		{
			data.pivot.x = 1.0f - data.pivot.x;
		}

		data.anchorMin = anchorMin;
		data.anchorMax = anchorMax;
		data.sizeDelta = data.size;

		if( keepPosition )
		{
			// Turning the direction round moves the element to the mirrored place.
			anchoredPosition = rectTransform.anchoredPosition;

			if( useRTLAnchor )
			{
				anchoredPosition.x = -anchoredPosition.x;
			}
		}

		rectTransform.anchorMin = data.anchorMin;
		rectTransform.anchorMax = data.anchorMax;
		rectTransform.pivot = data.pivot;
		rectTransform.sizeDelta = data.sizeDelta;
		rectTransform.anchoredPosition = anchoredPosition;

		data.anchoredPosition = rectTransform.anchoredPosition;
		data.anchoredPosition3D = rectTransform.anchoredPosition3D;
		data.offsetMin = rectTransform.offsetMin;
		data.offsetMax = rectTransform.offsetMax;
		data.localEulerAngles = rectTransform.localEulerAngles;
		data.localScale = rectTransform.localScale;

		rectTransformRTL = rtl;
	}

	private Vector2 GetTextAnchorPoint( TextAnchor anchor )
	{
		Vector2 point = new Vector2( 0.5f, 0.5f );

		switch( anchor )
		{
			case TextAnchor.UpperLeft:
			case TextAnchor.MiddleLeft:
			case TextAnchor.LowerLeft:
				point.x = 0.0f;
				break;

			case TextAnchor.UpperRight:
			case TextAnchor.MiddleRight:
			case TextAnchor.LowerRight:
				point.x = 1.0f;
				break;
		}

		switch( anchor )
		{
			case TextAnchor.UpperLeft:
			case TextAnchor.UpperCenter:
			case TextAnchor.UpperRight:
				point.y = 1.0f;
				break;

			case TextAnchor.LowerLeft:
			case TextAnchor.LowerCenter:
			case TextAnchor.LowerRight:
				point.y = 0.0f;
				break;
		}

		return point;
	}

	/// <summary>
	/// Swaps left and right; the center column stays. For example, UpperLeft gives UpperRight.
	/// </summary>
	public virtual TextAnchor MirrorTextAnchor( TextAnchor textAnchor )
	{
		switch( textAnchor )
		{
			case TextAnchor.UpperLeft:
				return TextAnchor.UpperRight;

			case TextAnchor.UpperRight:
				return TextAnchor.UpperLeft;

			case TextAnchor.MiddleLeft:
				return TextAnchor.MiddleRight;

			case TextAnchor.MiddleRight:
				return TextAnchor.MiddleLeft;

			case TextAnchor.LowerLeft:
				return TextAnchor.LowerRight;

			case TextAnchor.LowerRight:
				return TextAnchor.LowerLeft;
		}

		return textAnchor;
	}

	// --- order of the children ---

	public virtual void AddRectTransformOrder( GUIHierarchyElementRectTransformOrder _rectTransformOrder )
	{
		if( _rectTransformOrder == null )
		{
			return;
		}

		rectTransformOrder = rectTransformOrder.Concat( new GUIHierarchyElementRectTransformOrder[] { _rectTransformOrder } ).ToArray();

		ApplyRectTransformOrder();
	}

	/// <summary>
	/// Replaces every order given before with this one.
	/// </summary>
	public virtual void SetRectTransformOrder( GUIHierarchyElementRectTransformOrder _rectTransformOrder )
	{
		rectTransformOrder = new GUIHierarchyElementRectTransformOrder[0];

		AddRectTransformOrder( _rectTransformOrder );
	}

	/// <summary>
	/// Puts the elements of each order in the sibling slots they take up between them, in the
	/// order given. A horizontal layout group lays its children out from the left, so in
	/// right-to-left layouts the order is reversed. Other siblings keep their places.
	/// </summary>
	private void ApplyRectTransformOrder()
	{
		int i = 0;
		int j = 0;
		bool reverse = IsRTL() && horizontalLayoutGroup != null;

		for( i = 0; i < rectTransformOrder.Length; i ++ )
		{
			if( rectTransformOrder[ i ] == null )
			{
				continue;
			}

			GUIHierarchyElement[] elements = rectTransformOrder[ i ].elements.Where( element => element != null && element.rectTransform != null ).ToArray();

			if( elements.Length < 2 )
			{
				continue;
			}

			// Only siblings can be ordered; the parent of the first element decides.
			Transform parent = elements[ 0 ].rectTransform.parent;

			elements = elements.Where( element => element.rectTransform.parent == parent ).ToArray();

			if( reverse )
			{
				elements = elements.Reverse().ToArray();
			}

			int[] slots = elements.Select( element => element.rectTransform.GetSiblingIndex() ).OrderBy( slot => slot ).ToArray();

			for( j = 0; j < elements.Length; j ++ )
			{
				elements[ j ].rectTransform.SetSiblingIndex( slots[ j ] );
			}
		}
	}

	public virtual int GetSiblingIndex()
	{
		return transform.GetSiblingIndex();
	}

	public virtual void SetSiblingIndex( int index )
	{
		transform.SetSiblingIndex( index );
	}

	/// <summary>
	/// With force the index is set even when the element is already there.
	/// </summary>
	public virtual void SetSiblingIndex( int index, bool force )
	{
		if( force
			|| transform.GetSiblingIndex() != index )
		{
			SetSiblingIndex( index );
		}
	}

	// --- parents and positions ---

	/// <summary>
	/// Makes parent the element's parent. An element with a separate visual parent stays drawn
	/// there.
	/// </summary>
	public virtual void SetParent( RectTransform parent )
	{
		defaultParent = parent;

		transform.SetParent( visualParent != null ? visualParent : parent, false );
	}

	public virtual void SetDefaultParent( RectTransform _defaultParent )
	{
		defaultParent = _defaultParent;
	}

	/// <summary>
	/// Draws the element in another parent than the one it belongs to; null moves it back.
	/// </summary>
	public virtual void SetVisualParent( RectTransform _visualParent )
	{
		if( defaultParent == null )
		{
			defaultParent = transform.parent as RectTransform;
		}

		visualParent = _visualParent;

		transform.SetParent( visualParent != null ? visualParent : defaultParent, false );
	}

	/// <summary>
	/// An element drawn in another parent than the one it belongs to keeps its place in the one it
	/// belongs to: on an axis where it stretches it covers that parent's rect, whatever its anchors
	/// in the parent it is drawn in (a page's scroll panel lies over the body, not over the header);
	/// on a fixed axis its own size and position stay (the 3D menu's search page sizes its panel).
	/// </summary>
	public virtual void UpdateVisualParentRect()
	{
		RectTransform drawnIn = transform.parent as RectTransform;

		if( visualParent == null
			|| defaultParent == null
			|| visualParent == defaultParent
			|| drawnIn == null )
		{
			return;
		}

		defaultParent.GetWorldCorners( worldCorners );

		Rect parentRect = drawnIn.rect;
		Vector2 offsetMin = ( Vector2 )drawnIn.InverseTransformPoint( worldCorners[ 0 ] ) - ( parentRect.min + Vector2.Scale( rectTransform.anchorMin, parentRect.size ) );
		Vector2 offsetMax = ( Vector2 )drawnIn.InverseTransformPoint( worldCorners[ 2 ] ) - ( parentRect.min + Vector2.Scale( rectTransform.anchorMax, parentRect.size ) );

		if( rectTransform.anchorMin.x == rectTransform.anchorMax.x )
		{
			offsetMin.x = rectTransform.offsetMin.x;
			offsetMax.x = rectTransform.offsetMax.x;
		}

		if( rectTransform.anchorMin.y == rectTransform.anchorMax.y )
		{
			offsetMin.y = rectTransform.offsetMin.y;
			offsetMax.y = rectTransform.offsetMax.y;
		}

		// Set only when they differ: each set lays the children out again.
		if( rectTransform.offsetMin != offsetMin )
		{
			rectTransform.offsetMin = offsetMin;
		}

		if( rectTransform.offsetMax != offsetMax )
		{
			rectTransform.offsetMax = offsetMax;
		}
	}

	/// <summary>
	/// The element's rect in screen space, y up: x and y are the lower left corner.
	/// </summary>
	public virtual Rect GetRect()
	{
		if( rectTransform != null )
		{
			rect = GetWorldRect( this );
		}

		return rect;
	}

	public virtual Rect GetWorldRect( GUIHierarchyElement hierarchyElement )
	{
		if( hierarchyElement == null
			|| hierarchyElement.rectTransform == null )
		{
			return new Rect();
		}

		hierarchyElement.rectTransform.GetWorldCorners( worldCorners );

		// The corners run lower left, upper left, upper right, lower right.
		return new Rect( worldCorners[ 0 ].x, worldCorners[ 0 ].y, worldCorners[ 2 ].x - worldCorners[ 0 ].x, worldCorners[ 1 ].y - worldCorners[ 0 ].y );
	}

	/// <summary>
	/// Puts the element's pivot at a position in its parent's units (its anchored position).
	/// </summary>
	public virtual void SetElementPosition( Vector2 position )
	{
		rectTransform.anchoredPosition = position;
	}

	public virtual Vector3 GetLocalPosition( Vector2 position, RectTransform parent )
	{
		if( parent == null )
		{
			return position;
		}

		return parent.InverseTransformPoint( new Vector3( position.x, position.y, parent.position.z ) );
	}

	// --- show, hide, conceal ---

	public virtual void SetActive( bool _active )
	{
		gameObject.SetActive( _active );
	}

	/// <summary>
	/// A concealed element is revealed two Updates later, once its layout has been built.
	/// </summary>
	public virtual void Show()
	{
		if( isConcealed
			&& revealCountdown < 0 )
		{
			revealCountdown = 2;
		}
	}

	public virtual bool IsConcealed()
	{
		return isConcealed;
	}

	public virtual void ConcealHierarchy()
	{
		ConcealHierarchy( true );
	}

	/// <summary>
	/// Hides the element and its hierarchy at once, without animation. With doDisable the
	/// hierarchy also stops taking input until it is revealed.
	/// </summary>
	public virtual void ConcealHierarchy( bool doDisable )
	{
		int i = 0;

		isConcealed = true;

		if( canvasGroup == null )
		{
			canvasGroup = gameObject.GetComponent< CanvasGroup >();

			if( canvasGroup == null )
			{
				canvasGroup = gameObject.AddComponent< CanvasGroup >();
			}
		}

		canvasGroup.alpha = 0.0f;

		if( doDisable )
		{
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
		}

		for( i = 0; i < hierarchyElements.Length; i ++ )
		{
			if( hierarchyElements[ i ] != null
				&& !hierarchyElements[ i ].IsConcealed() )
			{
				hierarchyElements[ i ].ConcealHierarchy( doDisable );
			}
		}
	}

	public virtual void RevealHierarchy()
	{
		int i = 0;

		isConcealed = false;

		revealCountdown = -1;

		if( canvasGroup != null )
		{
			canvasGroup.alpha = 1.0f;
			canvasGroup.interactable = true;
			canvasGroup.blocksRaycasts = true;
		}

		for( i = 0; i < hierarchyElements.Length; i ++ )
		{
			if( hierarchyElements[ i ] != null
				&& hierarchyElements[ i ].IsConcealed() )
			{
				hierarchyElements[ i ].RevealHierarchy();
			}
		}
	}

	// --- animation ---

	/// <summary>
	/// The element whose GameObject the animation actions switch on and off.
	/// </summary>
	public virtual GUIHierarchyElement GetAnimationActionTarget()
	{
		return this;
	}

	public virtual void InitializeAnimationStateData()
	{
		if( !animationStateDataInitialized )
		{
			animationStateData = new GUIHierarchyElementAnimationStateData[0];

			animationStateDataInitialized = true;
		}
	}

	/// <summary>
	/// Registers a pair of clips that take turns, for example open and close.
	/// </summary>
	public virtual void AddAnimationStateData( AnimationClip alphaAnimationClip, AnimationClip betaAnimationClip )
	{
		GUIHierarchyElementAnimationStateData stateData = new GUIHierarchyElementAnimationStateData( alphaAnimationClip, betaAnimationClip, GetAnimationActionTarget() );

		animationStateData = animationStateData.Concat( new GUIHierarchyElementAnimationStateData[] { stateData } ).ToArray();
	}

	/// <summary>
	/// Registers a clip that plays on its own.
	/// </summary>
	public virtual void AddAnimationStateData( AnimationClip animationClip )
	{
		AddAnimationStateData( animationClip, null );
	}

	public virtual void SetAction( AnimationClip animationClip, GUIHierarchyElementAnimationAction action )
	{
		int i = 0;

		for( i = 0; i < animationStateData.Length; i ++ )
		{
			if( animationStateData[ i ] != null )
			{
				animationStateData[ i ].SetAction( animationClip, action );
			}
		}
	}

	public virtual void PlayAnimationClip( AnimationClip animationClip )
	{
		if( animationClip != null )
		{
			PlayAnimationClip( animationClip, animationClip.length );
		}
	}

	/// <summary>
	/// Plays the clip in transitionDuration seconds; a negative duration plays it backwards. A clip
	/// that is not in a registered pair gets a pair of its own.
	/// </summary>
	public virtual void PlayAnimationClip( AnimationClip animationClip, float transitionDuration )
	{
		AnimationState animationState = null;
		GUIHierarchyElementAnimationStateDataStruct stateDataStruct = null;
		float speed = 1.0f;

		if( animationClip == null )
		{
			return;
		}

		if( !animationStateDataInitialized )
		{
			InitializeAnimationStateData();
		}

		if( elementAnimation == null )
		{
			elementAnimation = gameObject.GetComponent< Animation >();

			if( elementAnimation == null )
			{
				elementAnimation = gameObject.AddComponent< Animation >();
			}

			elementAnimation.playAutomatically = false;
		}

		animationState = elementAnimation[ animationClip.name ];

		if( animationState == null
			|| animationState.clip != animationClip )
		{
			elementAnimation.AddClip( animationClip, animationClip.name );

			animationState = elementAnimation[ animationClip.name ];
		}

		// The state stays at its end, so the end of the clip is seen by UpdateAnimationStates.
		animationState.wrapMode = WrapMode.ClampForever;

		if( transitionDuration != 0
			&& animationState.length > 0 )
		{
			speed = animationState.length / transitionDuration;
		}

		animationState.speed = speed;

		UpdateCurrentAnimationState( animationClip );

		currentAnimationStateData.SetAnimationState( animationState );
		currentAnimationStateData.SetSpeed( animationClip, speed );
		currentAnimationStateData.SetDirection( animationClip, transitionDuration );

		stateDataStruct = GetAnimationStateDataStruct( animationClip );

		// A clip that played to its end starts again from its beginning.
		if( stateDataStruct != null
			&& !stateDataStruct.IsActive() )
		{
			stateDataStruct.ResetTime();
			stateDataStruct.progress = 0;
		}

		currentAnimationStateData.SetActiveClip( animationClip );
	}

	/// <summary>
	/// Makes the pair that holds the clip the current one.
	/// </summary>
	protected virtual void UpdateCurrentAnimationState( AnimationClip animationClip )
	{
		currentAnimationStateData = GetAnimationStateData( animationClip );

		if( currentAnimationStateData == null )
		{
			AddAnimationStateData( animationClip, null );

			currentAnimationStateData = animationStateData[ animationStateData.Length - 1 ];
		}
	}

	/// <summary>
	/// True when the clip is not playing: it played to its end, was skipped, or never played.
	/// </summary>
	public virtual bool AnimationClipEnded( AnimationClip animationClip )
	{
		GUIHierarchyElementAnimationStateDataStruct stateDataStruct = GetAnimationStateDataStruct( animationClip );

		if( stateDataStruct == null
			|| stateDataStruct.skipAnimation )
		{
			return true;
		}

		if( stateDataStruct.IsActive() )
		{
			return false;
		}

		return stateDataStruct.progress >= 1 || stateDataStruct.progress < 0;
	}

	/// <summary>
	/// Steps the progress of the clips, which runs their start and end actions. The clips run on the
	/// manager's animation time: while the game is paused the engine moves none, so the playing
	/// ones are moved here by it.
	/// </summary>
	public virtual void UpdateAnimationStates()
	{
		int i = 0;

		if( Time.timeScale == 0.0f
			&& elementAnimation != null )
		{
			foreach( AnimationState animationState in elementAnimation )
			{
				if( animationState.enabled )
				{
					animationState.time += manager.GetAnimationDeltaTime() * animationState.speed;
				}
			}
		}

		for( i = 0; i < animationStateData.Length; i ++ )
		{
			if( animationStateData[ i ] != null )
			{
				animationStateData[ i ].UpdateProgress( null );
			}
		}
	}

	/// <summary>
	/// Stops every playing clip where it is; thawAnimationStatesCountdown starts them again.
	/// </summary>
	public virtual void FreezeAnimationStates()
	{
		GUIHierarchyElementAnimationStateVariableStruct frozenState = null;

		frozenAnimationStates = new GUIHierarchyElementAnimationStateVariableStruct[0];

		if( elementAnimation == null )
		{
			return;
		}

		foreach( AnimationState animationState in elementAnimation )
		{
			if( animationState.enabled )
			{
				frozenState = new GUIHierarchyElementAnimationStateVariableStruct( animationState );
				frozenState.Freeze();

				frozenAnimationStates = frozenAnimationStates.Concat( new GUIHierarchyElementAnimationStateVariableStruct[] { frozenState } ).ToArray();
			}
		}
	}

	private void ThawAnimationStates()
	{
		int i = 0;

		for( i = 0; i < frozenAnimationStates.Length; i ++ )
		{
			if( frozenAnimationStates[ i ] != null
				&& frozenAnimationStates[ i ].freezed )
			{
				frozenAnimationStates[ i ].Thaw();
			}
		}

		frozenAnimationStates = new GUIHierarchyElementAnimationStateVariableStruct[0];
	}

	private GUIHierarchyElementAnimationStateData GetAnimationStateData( AnimationClip animationClip )
	{
		int i = 0;

		if( animationClip == null )
		{
			return null;
		}

		for( i = 0; i < animationStateData.Length; i ++ )
		{
			if( animationStateData[ i ] != null
				&& ( animationStateData[ i ].alpha.animationClip == animationClip || animationStateData[ i ].beta.animationClip == animationClip ) )
			{
				return animationStateData[ i ];
			}
		}

		return null;
	}

	private GUIHierarchyElementAnimationStateDataStruct GetAnimationStateDataStruct( AnimationClip animationClip )
	{
		GUIHierarchyElementAnimationStateData stateData = GetAnimationStateData( animationClip );

		if( stateData == null )
		{
			return null;
		}

		return stateData.alpha.animationClip == animationClip ? stateData.alpha : stateData.beta;
	}

	// --- queued actions ---

	/// <summary>
	/// Queues a call of functionName with _params. When _params starts with an animation clip, as
	/// Show and Hide take it, the next action waits until that clip has ended.
	/// </summary>
	public virtual void CreateQueuedAction( string functionName, object[] _params, string name )
	{
		GUIHierarchyElementActionData action = CreateAction( name, GUIHierarchyElementActionDataType.Function, functionName );

		action.parameter = new GUIHierarchyElementActionParameterData( _params );

		if( _params != null
			&& _params.Length > 0
			&& _params[ 0 ] is AnimationClip )
		{
			action.parameter.animationClip = (AnimationClip)_params[ 0 ];
		}
	}

	public virtual void CreateShowAction( AnimationClip animationClipOpen, float transitionDuration )
	{
		GUIHierarchyElementActionData action = CreateAction( "Show", GUIHierarchyElementActionDataType.Show, "Show" );

		action.parameter = new GUIHierarchyElementActionParameterData( animationClipOpen, transitionDuration );
	}

	public virtual void CreateHideAction( AnimationClip animationClipClose, float transitionDuration )
	{
		GUIHierarchyElementActionData action = CreateAction( "Hide", GUIHierarchyElementActionDataType.Hide, "Hide" );

		action.parameter = new GUIHierarchyElementActionParameterData( animationClipClose, transitionDuration );
	}

	/// <summary>
	/// Hides at the clip's own length.
	/// </summary>
	public virtual void CreateHideAction( AnimationClip animationClipClose )
	{
		CreateHideAction( animationClipClose, animationClipClose != null ? animationClipClose.length : 0.0f );
	}

	public virtual void CreateSetAnchorPositionAction( Vector2 position )
	{
		GUIHierarchyElementActionData action = CreateAction( "SetAnchorPosition", GUIHierarchyElementActionDataType.SetAnchorPosition, "SetAnchorPosition" );

		action.parameter = new GUIHierarchyElementActionParameterData( position );
	}

	public virtual void CreateSetPositionByAnchorAction()
	{
		CreateAction( "SetPositionByAnchor", GUIHierarchyElementActionDataType.SetPositionByAnchor, "SetPositionByAnchor" );
	}

	public virtual void ClearEndedActions()
	{
		actions = actions.Where( action => action != null && action.state != GUIHierarchyElementActionDataState.Ended ).ToArray();
	}

	public virtual bool IsActionQueueEnded()
	{
		int i = 0;

		for( i = 0; i < actions.Length; i ++ )
		{
			if( actions[ i ] != null
				&& actions[ i ].state != GUIHierarchyElementActionDataState.Ended )
			{
				return false;
			}
		}

		return true;
	}

	private GUIHierarchyElementActionData CreateAction( string name, GUIHierarchyElementActionDataType type, string functionName )
	{
		GUIHierarchyElementActionData action = new GUIHierarchyElementActionData();

		action.name = name;
		action.type = type;
		action.state = GUIHierarchyElementActionDataState.Waiting;
		action.functionName = functionName;

		actions = actions.Concat( new GUIHierarchyElementActionData[] { action } ).ToArray();

		return action;
	}

	/// <summary>
	/// Runs the queue in order: the first action that has not ended is started, and the ones after
	/// it wait until it ends. An action ends at once, or, when it plays a clip, when the clip ends.
	/// </summary>
	private void UpdateActions()
	{
		int i = 0;
		GUIHierarchyElementActionData action = null;

		for( i = 0; i < actions.Length; i ++ )
		{
			action = actions[ i ];

			if( action == null
				|| action.state == GUIHierarchyElementActionDataState.Ended )
			{
				continue;
			}

			if( action.state == GUIHierarchyElementActionDataState.Waiting )
			{
				action.state = GUIHierarchyElementActionDataState.Running;

				if( testMode )
				{
					Debug.Log( gameObject.name + " - action " + action.name );
				}

				DoAction( action );
			}

			if( action.parameter == null
				|| AnimationClipEnded( action.parameter.animationClip ) )
			{
				action.state = GUIHierarchyElementActionDataState.Ended;

				continue;
			}

			break;
		}
	}

	/// <summary>
	/// The calls go by message, in the form the receivers take them: { clip, duration, null } for
	/// Show and Hide, { position, null } for SetAnchorPosition.
	/// </summary>
	private void DoAction( GUIHierarchyElementActionData action )
	{
		switch( action.type )
		{
			case GUIHierarchyElementActionDataType.Show:
			case GUIHierarchyElementActionDataType.Hide:
				gameObject.SendMessage( action.functionName, new object[] { action.parameter.animationClip, action.parameter.transitionDuration, null }, SendMessageOptions.DontRequireReceiver );
				break;

			case GUIHierarchyElementActionDataType.SetAnchorPosition:
				gameObject.SendMessage( action.functionName, new object[] { action.parameter.position, null }, SendMessageOptions.DontRequireReceiver );
				break;

			case GUIHierarchyElementActionDataType.SetPositionByAnchor:
				gameObject.SendMessage( action.functionName, SendMessageOptions.DontRequireReceiver );
				break;

			case GUIHierarchyElementActionDataType.Function:
				if( action.parameter != null
					&& action.parameter._params != null )
				{
					gameObject.SendMessage( action.functionName, action.parameter._params, SendMessageOptions.DontRequireReceiver );
				}
				else
				{
					gameObject.SendMessage( action.functionName, SendMessageOptions.DontRequireReceiver );
				}
				break;
		}
	}

	// --- debug lines ---

	/// <summary>
	/// Sets the given end of the last line when that end is still free; otherwise starts a new
	/// line.
	/// </summary>
	public virtual void AddDebugLinePosition( Vector2 position, GUIHierarchyElementDebugLineType type )
	{
		GUIHierarchyElementDebugLineData lastLine = debugLines.Length > 0 ? debugLines[ debugLines.Length - 1 ] : null;

		if( lastLine != null
			&& !lastLine.IsPositionSet( position, type ) )
		{
			lastLine.SetPosition( position, type, Color.red );
		}
		else
		{
			debugLines = debugLines.Concat( new GUIHierarchyElementDebugLineData[] { new GUIHierarchyElementDebugLineData( position, type, Color.red ) } ).ToArray();
		}
	}

	/// <summary>
	/// Moves the given end of the last line.
	/// </summary>
	public virtual void SetDebugLinePosition( Vector2 position, GUIHierarchyElementDebugLineType type )
	{
		if( debugLines.Length > 0 )
		{
			debugLines[ debugLines.Length - 1 ].SetPosition( position, type, Color.red );
		}
		else
		{
			AddDebugLinePosition( position, type );
		}
	}

	public virtual void ClearDebugLinePositions()
	{
		debugLines = new GUIHierarchyElementDebugLineData[0];
	}

	public virtual void UpdateDebugLines()
	{
		DrawDebugLines( debugLines );
	}

	/// <summary>
	/// Draws the lines that have both ends.
	/// </summary>
	public virtual void DrawDebugLines( GUIHierarchyElementDebugLineData[] lines )
	{
		int i = 0;

		if( lines == null )
		{
			return;
		}

		for( i = 0; i < lines.Length; i ++ )
		{
			if( lines[ i ] != null
				&& lines[ i ].from != Vector3.zero
				&& lines[ i ].to != Vector3.zero )
			{
				Debug.DrawLine( lines[ i ].from, lines[ i ].to, lines[ i ].color );
			}
		}
	}
}
