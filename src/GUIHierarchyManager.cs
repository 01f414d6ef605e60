/*
 * Runs a Unity canvas UI at runtime. It keeps a list of registered canvases, the active skin (an
 * image data manager and a font database picked from skinData), the skin size that drives each
 * CanvasScaler, and factory methods that build UI elements and wire each one back to this manager
 * through SetManager. Each play-mode Update compares current values with remembered ones (RTL
 * direction, skin size, canvas rect, skin index) and forces layout updates when they differ. It
 * then advances the staggered initialization queue, touch input, the animated scale factor, the
 * pixel-perfect setting and the deferred sibling-index pass, in that order. Messages to the active
 * layout go through SendMessage on usedLayout's GameObject, so a missing receiver method is
 * skipped silently. Image data lookups are cached in imageDataIDTable, which SetSkinIndex clears
 * before ApplySkin makes images, tracked labels and sliders resolve their data again.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// ExecuteInEditMode makes Awake, Start and Update run in the editor as well, which is why each of
/// them checks Application.isPlaying before touching scene state.
/// </summary>
[ ExecuteInEditMode ]
[ System.Serializable ]
public class GUIHierarchyManager : MonoBehaviour
{
	/// <summary>
	/// Holds one entry per registered canvas. ApplySkin, UpdateSkinSize, SetPixelPerfect and the
	/// virtual-screen methods all iterate this array, and AddCanvasData is the only method here
	/// that adds to it.
	/// </summary>
	public GUIHierarchyCanvasData[] canvasData = new GUIHierarchyCanvasData[ 0 ];
	
	/// <summary>
	/// Sets referencePixelsPerUnit as skinSize * 50. In the scale-factor path it is left as set; in
	/// the other path UpdateSkinSize copies desiredSkinSize into it.
	/// </summary>
	public float skinSize = 1.0f;

	[HideInInspector]
	public string additionalProperties;	
	public bool updateSkin = true;
	/// <summary>
	/// Awake registers this canvas under the id "default", and Update watches its RectTransform for
	/// size changes.
	/// </summary>
	public Canvas canvas;
	/// <summary>
	/// Root layout that receives the forwarded messages; ApplySkin, ForceUpdateAutoLayout and
	/// FocusWindow dereference it without a null check.
	/// </summary>
	public GUIHierarchyElement usedLayout;
	public GUIHierarchyImage[] hierarchyImages = new GUIHierarchyImage[ 0 ];
	public GUISkin skin;	

	public bool isRTL;
	
	public bool updateImageDataManager;
	public bool updateAutoLayout;
	
	public GUIHierarchyManagerAssetDatabase assetDatabase;
	
	/// <summary>
	/// Index into skinData. Update compares it with lastSkinIndex, so a value written straight into
	/// the field is applied through SetSkinIndex on the next frame.
	/// </summary>
	public int skinIndex;

	/// <summary>
	/// Each entry pairs a skin name with its image data manager and font database; SetSkinIndex
	/// makes the chosen entry's pair the active imageDataManager and guiFontDatabase.
	/// </summary>
	public GUIHierarchyManagerSkinDataStruct[] skinData = new GUIHierarchyManagerSkinDataStruct[ 0 ];	
	/// <summary>
	/// GetImageData consults this fallback source when the active skin's imageDataManager returns
	/// null for an id.
	/// </summary>
	public GUIHierarchyImageDataManager universalImageDataManager;
	public GUIHierarchyImageDataManager imageDataManager;
	public GUIFontDatabase guiFontDatabase;
	public GUIHierarchyFrameDebugger frameDebugger;
	
	public Material imageMaterial;
	public Material fontMaterial;	
	
	public bool usingOnGUI;
	
	public GUIHierarchyElement[] debugLayouts = new GUIHierarchyElement[ 0 ];

	/// <summary>
	/// These remembered values (lastSkinIndex, wasRTL, lastCanvasRect, lastSkinSize) let Update
	/// detect changes by comparing against the previous frame.
	/// </summary>
	protected int lastSkinIndex;
	
	protected bool wasRTL;
	
	protected RectTransform canvasRectTransform;
	protected Rect lastCanvasRect;
	
	protected float lastSkinSize;	
	
	/// <summary>
	/// Holds elements waiting to be released by UpdateInitializationQueue. It is filled only when
	/// useInitializationQueue is true; otherwise AddToInitializationQueue releases elements at
	/// once.
	/// </summary>
	protected GUIHierarchyElement[] initializationQueue = new GUIHierarchyElement[ 0 ];
	protected bool useInitializationQueue;
	protected int initializationQueueIndex;
	/// <summary>
	/// Sets how many extra frames each queued element stays current before the queue moves on; with
	/// the default 0 the queue advances one element per frame.
	/// </summary>
	protected int initializationQueueIndexCountdownMax;
	protected int initializationQueueIndexCountdown;
	
	protected bool lastUsingOnGUI;
	
	/// <summary>
	/// True while scaleFactor is being interpolated towards desiredSkinSize. Comparing it with
	/// lastUpdatingScaleFactor marks the single frames where an animation starts or ends.
	/// </summary>
	protected bool updatingScaleFactor;
	protected bool lastUpdatingScaleFactor;
	
	/// <summary>
	/// With these defaults, only an RTL change triggers ForceUpdateAutoLayout from Update;
	/// skin-size and canvas-size changes trigger only the window and page updates.
	/// </summary>
	protected bool doForceUpdateOnRTLChange = true;
	protected bool doForceUpdateOnSkinSizeChange;
	protected bool doForceUpdateOnCanvasSizeChange;
	protected bool doForceUpdateOnCanvasSizeChangeOnWindows = true;
	protected bool doForceUpdateOnSkinSizeChangeOnWindows = true;
	protected bool doForceUpdateOnCanvasSizeChangeOnPages = true;
	
	protected GUIHierarchyWindow focusedWindow;		
	
	/// <summary>
	/// Rate of the scale-factor interpolation per second. Zero or below makes a skin size change
	/// apply in a single frame.
	/// </summary>
	public float skinResizeSpeed;
	
	/// <summary>
	/// Starts at -1 so the first UpdatePerformanceLevel call always differs from the reported level
	/// and runs SetPerformanceLevel.
	/// </summary>
	protected int performanceLevel = -1;
	
	protected bool updateVirtualScreenBaseOffset;

	/// <summary>
	/// Target UI scale, stored as a multiplier (1.0 means 100%). SetSkinSize clamps it to the range
	/// 1.0 to maximumSkinSize.
	/// </summary>
	public float desiredSkinSize = 1.0f;
	public float maximumSkinSize = 3.0f;
	protected float lastDesiredSkinSize = 1.0f;

	/// <summary>
	/// When true, skin size is applied through CanvasScaler.scaleFactor, optionally animated; when
	/// false, only referencePixelsPerUnit changes.
	/// </summary>
	protected bool useScaleFactor = true;
	public float scaleFactor = 1.0f;
	/// <summary>
	/// Lerp parameter from originalScaleFactor to desiredSkinSize; it grows by Time.deltaTime *
	/// skinResizeSpeed per frame.
	/// </summary>
	protected float scaleFactorInterpolation;
	protected float originalScaleFactor;
	
	/// <summary>
	/// Last Time.deltaTime seen while Time.timeScale was not zero, so animations reading it keep
	/// the last unpaused step during a pause.
	/// </summary>
	protected float animationDeltaTime;
	
	/// <summary>
	/// Cache from image id to GUIHierarchyImageData. GetImageData and RegisterImageData fill it,
	/// and every skin change clears it.
	/// </summary>
	protected Hashtable imageDataIDTable = new Hashtable();
	
	/// <summary>
	/// SetSkinSize notifies the elements in the first array, and SetSkinIndex(string) notifies
	/// those in the second. Both arrays reject duplicates when elements are added.
	/// </summary>
	protected GUIHierarchyElement[] skinSizeChangeCallbackObjects = new GUIHierarchyElement[ 0 ];
	protected GUIHierarchyElement[] skinIdChangeCallbackObjects = new GUIHierarchyElement[ 0 ];

	/// <summary>
	/// ApplySkin rebuilds allImages and allSliders from the canvases, while allLabels holds only
	/// labels created through CreateGUIHierarchyLabel.
	/// </summary>
	private GUIHierarchyImage[] allImages = new GUIHierarchyImage[0];
	private GUIHierarchyLabel[] allLabels = new GUIHierarchyLabel[0];
	private GUIHierarchySlider[] allSliders = new GUIHierarchySlider[0];
	private Component[] imageElements = new Component[0];
	private Component[] labelElements = new Component[0];
	private Component[] sliderElements = new Component[0];

	/// <summary>
	/// UpdateInput refills these each frame; only leftMouseButtonDown can become true, and it comes
	/// from the touch count.
	/// </summary>
	protected bool leftMouseButtonDown;	
	protected bool middleMouseButtonDown;	
	protected bool rightMouseButtonDown;
	protected bool anyMouseButtonDown;
	
	/// <summary>
	/// Scratch vector for reading, editing and writing back anchoredPosition, since a struct
	/// returned by a property cannot be modified in place.
	/// </summary>
	private Vector2 tmpV2;
	
	/// <summary>
	/// Parents waiting for DoSetSiblingIndexes. setSiblingIndexBufferCountdown is -1 when idle and
	/// otherwise counts frames down to 0 before each parent is processed.
	/// </summary>
	private Transform[] setSiblingIndexBuffer = new Transform[0];
	private int setSiblingIndexBufferIndex;
	private int setSiblingIndexBufferCountdown = -1;

	/// <summary>
	/// In play mode, snapshots the skin index, RTL flag and skin size so the first Update sees no
	/// change. It then registers the canvas field, hands this manager to the layout and the active
	/// databases, and collects the scene's images. In edit mode it only calls
	/// SetDebugLayoutsActive(true), whose body here is empty.
	/// </summary>
	public virtual void Awake()
	{
		if( Application.isPlaying == true )
		{
			lastSkinIndex = skinIndex;
		
			wasRTL = isRTL;
			
			if( canvas )
			{
				AddCanvasData( canvas, "default" );
				
				canvasRectTransform = canvas.gameObject.GetComponent< RectTransform >();
			}
			
			lastSkinSize = desiredSkinSize;
			
			AddToReceivers();
			
			SetManager();
			
			// FindObjectsOfType returns only active objects present at this moment; images created
			// or activated later are not in hierarchyImages, which ResetHierarchyImages works on.
			hierarchyImages = GameObject.FindObjectsOfType< GUIHierarchyImage >();
			
			SetDebugLayoutsActive( false );
			
			return;
		}
		
		SetDebugLayoutsActive( true );
	}		

	public virtual RectTransform GetCanvasRectTransform()
	{
		return canvasRectTransform;
	}
	
	/// <summary>
	/// Returns desiredSkinSize as a whole percentage, e.g. 1.25 gives 125; this is the inverse of
	/// the scaling in SetSkinSize.
	/// </summary>
	public virtual int GetSkinSize()
	{
		return Mathf.FloorToInt( desiredSkinSize * 100.0f );
	}
	
	public virtual string GetSkinId()
	{
		return skinData[ skinIndex ].name;
	}
	
	/// <summary>
	/// Picks the first skinData entry whose name occurs anywhere inside _skinId, a substring match
	/// rather than equality, so entry order decides when several names match. The skin-id callbacks
	/// are notified even when no entry matched, and they receive desiredSkinSize rather than the
	/// id.
	/// </summary>
	public virtual void SetSkinIndex( string _skinId )
	{	
		int i = 0;
		
		for( i = 0; i < skinData.Length; i ++ )
		{
			if( _skinId.IndexOf( skinData[ i ].name ) > -1 )
			{
				SetSkinIndex( i );
				
				break;
			}
		}
		
		for( i = 0; i < skinIdChangeCallbackObjects.Length; i ++ )
		{
			skinIdChangeCallbackObjects[ i ].OnSkinIdChange( desiredSkinSize );
		}
	}
	
	/// <summary>
	/// skinIndex is clamped, but the image and font managers are swapped only when the raw argument
	/// is in range. An out-of-range index therefore keeps the previous managers while still
	/// clearing the cache and reapplying the skin.
	/// </summary>
	public virtual void SetSkinIndex( int _skinIndex )
	{
		skinIndex = Mathf.Clamp( _skinIndex, 0, skinData.Length - 1 );
		
		if( _skinIndex >= 0
			&& _skinIndex < skinData.Length )
		{
			imageDataManager = skinData[ _skinIndex ].imageDataManager;
			guiFontDatabase = skinData[ _skinIndex ].guiFontDatabase;
			
			imageDataManager.SetManager( this );
			guiFontDatabase.SetManager( this );

			kGlobals.skinId = skinData[ skinIndex ].name;
		}
		
		// Cached image data belongs to the previous skin, so the table is emptied before ApplySkin
		// makes every image look up its id again.
		imageDataIDTable.Clear();
		
		ApplySkin();
	}
	
	/// <summary>
	/// Refreshes skin data for every image and slider under each registered canvas, inactive
	/// children included, and for the labels tracked in allLabels. It then sends ApplySkin to the
	/// layout.
	/// </summary>
	public virtual void ApplySkin()
	{
		int i = 0;
		
		allImages = new GUIHierarchyImage[ 0 ];
		
		for( i = 0; i < canvasData.Length; i ++ )
		{
			imageElements = canvasData[ i ].canvas.gameObject.GetComponentsInChildren( typeof( GUIHierarchyImage ), true );
			
			foreach( GUIHierarchyImage guiHierarchyImage in imageElements )
			{
				allImages = allImages.Concat( new GUIHierarchyImage[] { guiHierarchyImage } ).ToArray();
			}
		}
		
		for( i = 0; i < allImages.Length; i ++ )
		{
			// SetManager comes before UpdateImageData so the image resolves its data through this
			// manager's freshly swapped databases.
			allImages[ i ].SetManager( this );
			
			allImages[ i ].UpdateImageData();
		}
		
		for( i = 0; i < allLabels.Length; i ++ )
		{
			allLabels[ i ].UpdateFontData();
		}
		
		allSliders = new GUIHierarchySlider[ 0 ];
		
		for( i = 0; i < canvasData.Length; i ++ )
		{
			sliderElements = canvasData[ i ].canvas.gameObject.GetComponentsInChildren( typeof( GUIHierarchySlider ), true );
			
			foreach( GUIHierarchySlider guiHierarchySlider in sliderElements )
			{
				allSliders = allSliders.Concat( new GUIHierarchySlider[] { guiHierarchySlider } ).ToArray();
			}
		}
		
		for( i = 0; i < allSliders.Length; i ++ )
		{
			allSliders[ i ].UpdateAutoLayout();
		}
				
		// SendMessage passes a one-element array whose only element is null; DontRequireReceiver
		// keeps it silent if no component on the layout object has ApplySkin.
		usedLayout.gameObject.SendMessage( "ApplySkin", new object[ 1 ], SendMessageOptions.DontRequireReceiver );
	}
	
	public virtual GUIHierarchyCanvasData AddCanvasData( Canvas _canvas, string _id, GUIHierarchyElement _virtualScreenBase, GUIHierarchyElement _virtualScreen )
	{
		GUIHierarchyCanvasData data = new GUIHierarchyCanvasData( _canvas, _id, _virtualScreenBase, _virtualScreen );
		
		canvasData = canvasData.Concat( new GUIHierarchyCanvasData[] { data } ).ToArray();
		
		return data;
	}
	
	/// <summary>
	/// The canvas becomes pixel perfect only when both the request and the canvas data's own
	/// usePixelPerfect flag are true.
	/// </summary>
	public virtual void SetPixelPerfect( GUIHierarchyCanvasData _canvasData, bool pixelPerfect )
	{
		_canvasData.canvas.pixelPerfect = pixelPerfect && _canvasData.usePixelPerfect;
	}
	
	public virtual void SetPixelPerfect( bool pixelPerfect )
	{
		int i = 0;
		
		for( i = 0; i < canvasData.Length; i ++ )
		{
			SetPixelPerfect( canvasData[ i ], pixelPerfect && canvasData[ i ].usePixelPerfect );
		}
	}
	
	public void SetCanvasActive( bool _active )
	{
		int i = 0;
		
		for( i = 0; i < canvasData.Length; i ++ )
		{
			canvasData[ i ].canvas.enabled = _active;
		}
	}
	
	/// <summary>
	/// Registers a canvas with no virtual screen; UpdateVirtualScreen can attach one later by
	/// matching the same Canvas.
	/// </summary>
	public virtual GUIHierarchyCanvasData AddCanvasData( Canvas _canvas, string _id )
	{
		return AddCanvasData( _canvas, _id, null, null );
	}
	
	/// <summary>
	/// Linear search that returns the first entry with an equal id, or null. AddCanvasData does not
	/// reject duplicate ids, so a later entry with the same id is never returned here.
	/// </summary>
	public virtual GUIHierarchyCanvasData GetCanvasData( string canvasId )
	{
		int i = 0;
		
		for( i = 0; i < canvasData.Length; i ++ )
		{
			if( canvasData[ i ].id == canvasId )
			{
				return canvasData[ i ];
			}
		}
		
		return null;
	}
	
	public virtual GUIHierarchyCanvasData GetCanvasData( Canvas _canvas )
	{
		int i = 0;
		
		for( i = 0; i < canvasData.Length; i ++ )
		{
			if( canvasData[ i ].canvas == _canvas )
			{
				return canvasData[ i ];
			}
		}
		
		return null;
	}
	
	public virtual float GetAnimationDeltaTime()
	{
		return animationDeltaTime;
	}	
	
	/// <summary>
	/// Updates only the first entry whose canvas matches; nothing happens for an unregistered
	/// canvas.
	/// </summary>
	public virtual void UpdateVirtualScreen( Canvas _canvas, GUIHierarchyElement _virtualScreenBase, GUIHierarchyElement _virtualScreen )
	{
		int i = 0;
		
		for( i = 0; i < canvasData.Length; i ++ )
		{
			if( canvasData[ i ].canvas == _canvas )
			{
				canvasData[ i ].virtualScreenBase = _virtualScreenBase;
				canvasData[ i ].virtualScreen = _virtualScreen;
				
				break;
			}
		}
	}
	
	public virtual void SetDebugLayoutsActive( bool _active )
	{
	}
	
	public virtual void SetManager()
	{
		if( usedLayout )
		{
			usedLayout.SetManager( this );
		}
		
		if( imageDataManager )
		{
			imageDataManager.SetManager( this );
		}
		
		if( guiFontDatabase )
		{
			guiFontDatabase.SetManager( this );
		}
	}
	
	/// <summary>
	/// Registers this object and the layout's object with k.events using MessageSendingMethod.Send;
	/// it does nothing when k.events is not available.
	/// </summary>
	public virtual void AddToReceivers()
	{
		if( k.events
			&& !( k.events == null ) )
		{
			k.events.AddToReceivers( this.gameObject, MessageSendingMethod.Send, false );
			
			if( usedLayout )
			{
				k.events.AddToReceivers( usedLayout.gameObject, MessageSendingMethod.Send, false );
			}
		}
	}
	
	/// <summary>
	/// In play mode, builds composite image data for every skin, not only the active one, so each
	/// skinData entry must have an imageDataManager.
	/// </summary>
	public virtual void Start()
	{
		int i = 0;
		
		if( Application.isPlaying == true )
		{
			for( i = 0; i < skinData.Length; i ++ )
			{
				skinData[ i ].imageDataManager.CreateCompositeImageData();
			}
			
			k.service.SetUsingOnGUI( usingOnGUI );
		}		
	}
	
	/// <summary>
	/// Change detection runs first so the forced layout update sees this frame's state, and the
	/// skin index is applied before the per-frame services. When RTL and skin size both change in
	/// one frame, the later Size assignment wins as the change type.
	/// </summary>
	public virtual void Update()
	{
		GUIHierarchyLayoutChangeType changeType = GUIHierarchyLayoutChangeType.None;
		
		if( Application.isPlaying == true )
		{
			bool update = false;
			
			if( isRTL != wasRTL )
			{
				if( doForceUpdateOnRTLChange == true )
				{
					update = true;
					
					changeType = GUIHierarchyLayoutChangeType.RTL;
				}
				
				wasRTL = isRTL;
			}
			
			if( lastSkinSize != desiredSkinSize )
			{
				if( doForceUpdateOnSkinSizeChange == true )
				{
					BralaVel.Debug.Log( "lastSkinSize != skinSize" );
					
					update = true;
					
					changeType = GUIHierarchyLayoutChangeType.Size;
				}
				
				lastSkinSize = desiredSkinSize;
			}
			
			// Canvas resizes are skipped while the scale factor animates (desiredSkinSize differs
			// from scaleFactor). lastCanvasRect is not updated then, so the resize is picked up on
			// the first frame after the animation ends.
			if( canvasRectTransform != null
				&& desiredSkinSize == scaleFactor
				&& lastCanvasRect != canvasRectTransform.rect )
			{
				if( doForceUpdateOnCanvasSizeChange == true )
				{
					BralaVel.Debug.Log( "lastCanvasRect != canvas.pixelRect" );
					
					update = true;
					
					changeType = GUIHierarchyLayoutChangeType.Size;
				}
				
				if( doForceUpdateOnCanvasSizeChangeOnWindows == true )
				{
					ForceUpdateAutoLayoutOnWindows();
				}
				
				if( doForceUpdateOnCanvasSizeChangeOnPages == true )
				{
					ForceUpdateAutoLayoutOnPages();
				}
				
				// Recomputes the half-unit offset at once because the new rect may have switched
				// between an odd and an even size.
				UpdateVirtualScreenBaseOffset( canvasRectTransform.rect );
				
				lastCanvasRect = canvasRectTransform.rect;
			}
			
			if( update == true )
			{
				ForceUpdateAutoLayout( changeType );
			}
		
			// Applies a skinIndex written directly to the public field, since that can change
			// without SetSkinIndex being called.
			if( lastSkinIndex != skinIndex )
			{
				SetSkinIndex( skinIndex );
		
				lastSkinIndex = skinIndex;
			}
			
			UpdateInitializationQueue();
			
			UpdateInput();			
		
				UpdateSkinSize();
			
			UpdatePerformanceLevel();
			
			UpdateSiblingIndexBuffer();
			
			if( updateVirtualScreenBaseOffset == true
				&& canvasRectTransform != null )
			{
				UpdateVirtualScreenBaseOffset( canvasRectTransform.rect );
				
				updateVirtualScreenBaseOffset = false;
			}
			
			// When Time.timeScale is 0, the previous value is kept, so GetAnimationDeltaTime does
			// not drop to the zero that Time.deltaTime reports while paused.
			if( Time.timeScale != 0.0f )
			{
				animationDeltaTime = Time.deltaTime;
			}
		}
	}
	
	/// <summary>
	/// Defers the offset update to the next play-mode Update, which runs it only when
	/// canvasRectTransform is set.
	/// </summary>
	public virtual void UpdateVirtualScreenBaseOffset()
	{
		updateVirtualScreenBaseOffset = true;
	}
	
	/// <summary>
	/// For each canvas with a virtual screen base and adjustAnchoredPosition set, sets the base's
	/// anchoredPosition x to -0.5 when the canvas width leaves a remainder modulo 2, and to 0
	/// otherwise; y follows the height the same way. For example, a 1081 x 720 canvas gives (-0.5,
	/// 0). Fractional sizes such as 1080.5 also count as odd because the remainder is above zero.
	/// </summary>
	public virtual void UpdateVirtualScreenBaseOffset( Rect canvasRectTransformRect )
	{
		int i = 0;
		
		for( i = 0; i < canvasData.Length; i ++ )
		{
			if( canvasData[ i ].virtualScreenBase != null
				&& canvasData[ i ].adjustAnchoredPosition == true )
			{
				if( canvasRectTransformRect.width % 2.0f > 0 )
				{
					tmpV2 = canvasData[ i ].virtualScreenBase.rectTransform.anchoredPosition;
					tmpV2.x = -0.5f;
					canvasData[ i ].virtualScreenBase.rectTransform.anchoredPosition = tmpV2;
				}
				else
				{
					tmpV2 = canvasData[ i ].virtualScreenBase.rectTransform.anchoredPosition;
					tmpV2.x = 0.0f;
					canvasData[ i ].virtualScreenBase.rectTransform.anchoredPosition = tmpV2;
				}
				
				if( canvasRectTransformRect.height % 2.0f > 0 )
				{
					tmpV2 = canvasData[ i ].virtualScreenBase.rectTransform.anchoredPosition;
					tmpV2.y = -0.5f;
					canvasData[ i ].virtualScreenBase.rectTransform.anchoredPosition = tmpV2;
				}
				else
				{
					tmpV2 = canvasData[ i ].virtualScreenBase.rectTransform.anchoredPosition;
					tmpV2.y = 0.0f;
					canvasData[ i ].virtualScreenBase.rectTransform.anchoredPosition = tmpV2; ;
				}
				
				canvasData[ i ].virtualScreenBase.SetDynamicRectTransform( true );
			}
		}
	}
	
	/// <summary>
	/// Reapplies the pixel-perfect mode when the reported performance level changes, or when
	/// desiredSkinSize has changed since the last SetPerformanceLevel.
	/// </summary>
	public virtual void UpdatePerformanceLevel()
	{	
		if( performanceLevel != (int)k.performance.level
			|| desiredSkinSize != lastDesiredSkinSize )
		{
			SetPerformanceLevel( (int)k.performance.level );
		}
	}
	
	/// <summary>
	/// Canvases become pixel perfect only at level 2 or above and at exactly 100% skin size; any
	/// other combination switches it off. Recording lastDesiredSkinSize here stops
	/// UpdatePerformanceLevel from repeating the call every frame.
	/// </summary>
	public virtual void SetPerformanceLevel( int _performanceLevel )
	{
		performanceLevel = _performanceLevel;
		
		if( performanceLevel >= 2
			&& desiredSkinSize == 1.0f )
		{
			SetPixelPerfect( true );
		}
		else
		{
			SetPixelPerfect( false );
		}
		
		lastDesiredSkinSize = desiredSkinSize;
	}
	
	public virtual void SetMaximumSkinSize( float _maximumSkinSize )
	{
		maximumSkinSize = _maximumSkinSize;
	}
	
	/// <summary>
	/// Takes a percentage: 150 becomes 1.5. Values below 100 are raised to 1.0 and values above
	/// maximumSkinSize * 100 are capped, so 80 gives 1.0 and, with the default maximum 3.0, 400
	/// gives 3.0. The canvases change later in UpdateSkinSize, but the callbacks receive the
	/// clamped value immediately.
	/// </summary>
	public virtual void SetSkinSize( float _skinSize )
	{
		int i = 0;

		BralaVel.Debug.Log( gameObject.name + " - SetSkinSize " + _skinSize );

		desiredSkinSize = _skinSize * 0.01f;
		
		desiredSkinSize = Mathf.Clamp( desiredSkinSize, 1.0f, maximumSkinSize );
		
		kGlobals.skinSize = desiredSkinSize;
		
		for( i = 0; i < skinSizeChangeCallbackObjects.Length; i ++ )
		{
			skinSizeChangeCallbackObjects[ i ].OnSkinSizeChange( desiredSkinSize );
		}
	}
	
	public virtual float GetScaleFactor()
	{
		return scaleFactor;
	}
	
	/// <summary>
	/// Setting scaleFactor directly makes the next UpdateSkinSize see a difference from
	/// desiredSkinSize, so the value animates or snaps back to it.
	/// </summary>
	public virtual void SetScaleFactor( float _scaleFactor )
	{
		scaleFactor = _scaleFactor;
	}
	
	public virtual void UpdateSkinSize()
	{
		int i = 0;

		if( useScaleFactor == true )
		{
			// With skinResizeSpeed above zero, this only flags the start; the value itself moves
			// on later frames in the Lerp branch.
			if( scaleFactor != desiredSkinSize )
			{
				if( skinResizeSpeed > 0.0f )
				{
					updatingScaleFactor = true;
				}
				else
				{
					scaleFactor = desiredSkinSize;
				}
			}
			else
			{
				updatingScaleFactor = false;
			}
			
			// On the start frame, windows are hidden via SetWindowAlpha 0 and the interpolation
			// origin is recorded. On the end frame, once scaleFactor has reached the target,
			// window layouts are forced and the windows are shown again with alpha 1.
			if( lastUpdatingScaleFactor != updatingScaleFactor )
			{
				if( updatingScaleFactor == true )
				{
					if( usedLayout != null )
					{
						usedLayout.gameObject.SendMessage( "SetWindowAlpha", new object[] { 0.0f, null }, SendMessageOptions.DontRequireReceiver );
					}
				
					originalScaleFactor = scaleFactor;
					scaleFactorInterpolation = 0.0f;
				}
				else
				{
					if( doForceUpdateOnSkinSizeChangeOnWindows == true )
					{
						ForceUpdateAutoLayoutOnWindows();
					}
					
					if( usedLayout != null )
					{
						usedLayout.gameObject.SendMessage( "SetWindowAlpha", new object[] { 1.0f, null }, SendMessageOptions.DontRequireReceiver );
					}
				}
				
				lastUpdatingScaleFactor = updatingScaleFactor;
			}
			else
			{
				if( updatingScaleFactor == true )
				{
					// Lerp clamps its parameter to 1, so once scaleFactorInterpolation passes 1,
					// scaleFactor equals desiredSkinSize exactly and the next frame ends the
					// animation. For example, speed 2 at 60 fps adds about 0.033 per frame and
					// reaches 1 after about 30 frames, half a second. Because the value is
					// computed before the increment, the first animated frame still uses the
					// origin.
					scaleFactor = Mathf.Lerp( originalScaleFactor, desiredSkinSize, scaleFactorInterpolation );
					
					scaleFactorInterpolation += ( Time.deltaTime * skinResizeSpeed );
				}
			}
			
			for( i = 0; i < canvasData.Length; i ++ )
			{
				if( canvasData[ i ] != null
					&& canvasData[ i ].canvasScaler != null )
				{					
					canvasData[ i ].canvasScaler.scaleFactor = scaleFactor;
					
					// referencePixelsPerUnit follows skinSize, e.g. 1.0 gives 50; in this path
					// skinSize is not tied to desiredSkinSize.
					canvasData[ i ].canvasScaler.referencePixelsPerUnit = skinSize * 50.0f;
				}
			}
		}
		else
		{
			// Without the scale factor, a size change goes only into referencePixelsPerUnit, e.g.
			// a desiredSkinSize of 1.5 gives 75. The canvases are touched only when the value
			// actually changed.
			if( skinSize != desiredSkinSize )
			{
				skinSize = desiredSkinSize;
				
				for( i = 0; i < canvasData.Length; i ++ )
				{
					if( canvasData[ i ] != null
						&& canvasData[ i ].canvasScaler != null )
					{					
						canvasData[ i ].canvasScaler.referencePixelsPerUnit = skinSize * 50.0f;
					}
				}
			}
		}
	}			
	
	/// <summary>
	/// Mouse buttons are not read. The left flag mirrors whether any touch is active, the middle
	/// and right flags stay false, and so anyMouseButtonDown always equals the left flag.
	/// </summary>
	public virtual void UpdateInput()
	{					
		leftMouseButtonDown = false;
		middleMouseButtonDown = false;
		rightMouseButtonDown = false;
		anyMouseButtonDown = false;
		
		leftMouseButtonDown = Input.touchCount > 0;

		anyMouseButtonDown = leftMouseButtonDown || rightMouseButtonDown || middleMouseButtonDown;
	}
	
	public virtual bool LeftMouseButtonDown()
	{
		return leftMouseButtonDown;
	}	
	
	public virtual bool MiddleMouseButtonDown()
	{
		return middleMouseButtonDown;
	}	
	
	public virtual bool RightMouseButtonDown()
	{
		return rightMouseButtonDown;
	}
	
	public virtual bool AnyMouseButtonDown()
	{
		return anyMouseButtonDown;
    }
    
    /// <summary>
    /// For each image found in Awake, keeps the id of its current image data, drops that data and
    /// reinitializes, so the image resolves its data again from that id. Images without data keep
    /// their existing id.
    /// </summary>
    public virtual void ResetHierarchyImages()
    {
    	int i = 0;
    	
		for( i = 0; i < hierarchyImages.Length; i ++ )
		{
			if( hierarchyImages[ i ].GetImageData() != null )
			{
				hierarchyImages[ i ].id = hierarchyImages[ i ].GetImageData().id;
			}
			
			hierarchyImages[ i ].SetImageData( null );
			
			hierarchyImages[ i ].Initialize();
		}
	}
	
	public virtual void ForceUpdateAutoLayout( GUIHierarchyLayoutChangeType changeType )
	{
		usedLayout.ForceUpdateAutoLayout( changeType );
	}
	
	/// <summary>
	/// Creates a plain child UI object and attaches an element wired to this manager; the other
	/// Create methods follow the same CreateUIElement-then-AddComponent pattern.
	/// </summary>
	public virtual GUIHierarchyElement CreateGUIHierarchyElement( string name, Transform parent )
	{
		GUIHierarchyElement hierarchyElement = CreateUIElement( name, parent ).gameObject.AddComponent< GUIHierarchyElement >();
	
		hierarchyElement.SetManager( this );	
		
		return hierarchyElement;
	}
	
	public virtual GUIHierarchyMask CreateGUIHierarchyMask( string name, Transform parent )
	{
		GUIHierarchyMask hierarchyMask = CreateUIElement( name, parent ).gameObject.AddComponent< GUIHierarchyMask >();
		
		hierarchyMask.SetManager( this );
		
		return hierarchyMask;
	}
	
	public virtual GUIHierarchyButton CreateGUIHierarchyButton( string name, Transform parent, string id = "" )
	{
		return CreateGUIHierarchyButton( name, parent, id, "" );
	}
	
	public virtual GUIHierarchyButton CreateGUIHierarchyButton( string name, Transform parent, string id, string iconId )
	{	
		GUIHierarchyButton hierarchyButton = CreateUIElement( name, parent ).gameObject.AddComponent< GUIHierarchyButton >();
		
		return SetupGUIHierarchyButton( hierarchyButton, id, iconId );
	}	
	/// <summary>
	/// Works on a new or existing button. It assigns the id and image data, gives the button a
	/// graphic through SetupGUIHierarchyImage, and ensures a Unity Button with transition None.
	/// When iconId is not empty, it builds an icon inside an auto-sized padding element. SetManager
	/// on the button comes last, after all children exist.
	/// </summary>
	public virtual GUIHierarchyButton SetupGUIHierarchyButton( GUIHierarchyButton hierarchyButton, string id, string iconId )
	{	
		hierarchyButton.id = id;
		
		if( imageDataManager != null )
		{
			hierarchyButton.SetImageData( GetImageData( id ) );
		}
		
		SetupGUIHierarchyImage( hierarchyButton );
		
		if( hierarchyButton.button == null )
		{
			hierarchyButton.button = hierarchyButton.gameObject.GetComponent< Button >();
			
			if( !hierarchyButton.button )
			{
				hierarchyButton.button = hierarchyButton.gameObject.AddComponent< Button >();
			}
		}

		if( hierarchyButton.button != null )
		{
			hierarchyButton.button.transition = Selectable.Transition.None;
		}
		
		// Builds the hierarchy button > iconPadding (right padding of 4, paddingMirror set) >
		// icon, and each wrapper sizes itself to its preferred size with a ContentSizeFitter.
		if( iconId != "" )
		{			
			GUIHierarchyElementLayoutGroupSettings layoutGroupSettings = null;
			
			hierarchyButton.iconPadding = CreateGUIHierarchyElement( "buttonIconPadding", hierarchyButton.rectTransform );
		
			hierarchyButton.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			hierarchyButton.iconPadding.layoutGroupSettings.padding = new RectOffset( 0, 4, 0, 0 );
			hierarchyButton.iconPadding.layoutGroupSettings.paddingMirror = true;
			
			hierarchyButton.iconPadding.SetHorizontalLayoutGroup( hierarchyButton.iconPadding.layoutGroupSettings );
			
			ContentSizeFitter contentSizeFitter = hierarchyButton.iconPadding.gameObject.AddComponent< ContentSizeFitter >();
			contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
			contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
			
			hierarchyButton.icon = CreateGUIHierarchyImage( "buttonIcon", hierarchyButton.iconPadding.rectTransform, iconId );

			if( hierarchyButton.icon
				&& hierarchyButton.icon.GetImageData() != null )
			{
				RectOffset visualBorder = new RectOffset( 0, 0, 0, 0 );
				
				if( hierarchyButton.icon.GetImageData().GetSpriteStruct( false, false ) != null )
				{
					visualBorder = hierarchyButton.icon.GetImageData().GetVisualBorder();
					
					// When the icon sprite has a left or right visual border, iconPadding moves
					// under a new iconVisualBorder element whose negative horizontal padding makes
					// its preferred width smaller than its content by that border. An odd total is
					// made even by widening the left side: left 3 and right 2 sum to 5, so left
					// becomes 4 and the padding is (-4, -2). The RTL padding is set to the same
					// values.
					if( visualBorder.left != 0
						|| visualBorder.right != 0 )
					{
						hierarchyButton.iconVisualBorder = CreateGUIHierarchyElement( "buttonIconVisualBorder", hierarchyButton.rectTransform );
						
						hierarchyButton.iconPadding.SetParent( (RectTransform)hierarchyButton.iconVisualBorder.transform );		
						
						if( ( visualBorder.right + visualBorder.left ) % 2 > 0 )
						{
							visualBorder.left ++;
						}
						
						layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
						
						layoutGroupSettings.padding = new RectOffset( visualBorder.left * -1, visualBorder.right * -1, 0, 0 );
						layoutGroupSettings.SetPaddingRTL( layoutGroupSettings.padding );
						
						hierarchyButton.iconVisualBorder.SetHorizontalLayoutGroup( layoutGroupSettings );
						
						contentSizeFitter = hierarchyButton.iconVisualBorder.gameObject.AddComponent< ContentSizeFitter >();
						contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
						contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
					}
				}
			}
		}
		
		hierarchyButton.SetManager( this );
		
		return hierarchyButton;
	}
	
	/// <summary>
	/// Unlike the button setup, the graphic is prepared before the image data is assigned, and the
	/// data is assigned only when imageDataManager is set.
	/// </summary>
	public virtual GUIHierarchyInputField CreateGUIHierarchyInputField( string name, Transform parent, string id )
	{
		GUIHierarchyInputField hierarchyImage = CreateUIElement( name, parent ).gameObject.AddComponent< GUIHierarchyInputField >();
		
		hierarchyImage.id = id;
		
		SetupGUIHierarchyImage( hierarchyImage );
		
		if( imageDataManager )
		{
			hierarchyImage.SetImageData( GetImageData( id ) );
		}
		
		return hierarchyImage;
	}
	
	public virtual GUIHierarchyImage CreateGUIHierarchyImage( string name, Transform parent, string id = "" )
	{	
		return CreateGUIHierarchyImage( name, parent, id, false );
	}
	
	/// <summary>
	/// useRawImage decides whether SetupGUIHierarchyImage adds a RawImage or a sliced Image. Image
	/// data is assigned afterwards, only when a skin image manager is active, and an empty id still
	/// goes through GetImageData.
	/// </summary>
	public virtual GUIHierarchyImage CreateGUIHierarchyImage( string name, Transform parent, string id, bool useRawImage )
	{	
		GUIHierarchyImage hierarchyImage = CreateUIElement( name, parent ).gameObject.AddComponent< GUIHierarchyImage >();
		
		hierarchyImage.id = id;
		hierarchyImage.useRawImage = useRawImage;
		
		SetupGUIHierarchyImage( hierarchyImage );
		
		if( imageDataManager )
		{
			hierarchyImage.SetImageData( GetImageData( id ) );
		}
		
		return hierarchyImage;
	}				
	
	/// <summary>
	/// Queues a parent for deferred renumbering. Each call restarts the 10-frame wait, so
	/// processing begins ten frames after the most recent call.
	/// </summary>
	public void SetSiblingIndexes( Transform parentTransform )
	{
		setSiblingIndexBuffer = setSiblingIndexBuffer.Concat( new Transform[] { parentTransform } ).ToArray();
		
		setSiblingIndexBufferCountdown = 10;
	}
		
	/// <summary>
	/// From a countdown of 10, Update decrements to 0 over ten frames, and the eleventh processes
	/// the first queued parent. If more remain, the increment then decrement leaves the countdown
	/// at 0, so one parent is processed per frame. After the last one, the buffer is cleared and
	/// the countdown ends at -1, which means idle. A parent queued twice is processed twice.
	/// </summary>
	private void UpdateSiblingIndexBuffer()
	{
		if( setSiblingIndexBufferCountdown >= 0 )
		{
			if( setSiblingIndexBufferCountdown == 0 )
			{	
				DoSetSiblingIndexes( setSiblingIndexBuffer[ setSiblingIndexBufferIndex ] );
										
				Debug.Log( "DoSetSiblingIndexes " + setSiblingIndexBuffer[ setSiblingIndexBufferIndex ].name );
					
				setSiblingIndexBufferIndex ++;
				
				if( setSiblingIndexBufferIndex >= setSiblingIndexBuffer.Length )
				{				
					setSiblingIndexBufferIndex = 0;
					setSiblingIndexBuffer = new Transform[ 0 ];
				}
				else
				{
					setSiblingIndexBufferCountdown ++;
				}
			}
			
			setSiblingIndexBufferCountdown --;
		}
    }
    
    /// <summary>
    /// Walks the subtree depth first. Only children carrying a GUIHierarchyElement get an index,
    /// numbered consecutively among themselves: children A (element), B (plain) and C (element)
    /// give A 0 and C 1. Every child is recursed into, including those without an element.
    /// </summary>
    public void DoSetSiblingIndexes( Transform parentTransform )
    {   	
    	int i;
    	
    	int currentIndex = 0;	
    	
    	GUIHierarchyElement hierarchyElement;
    	
    	Transform tmpTransform;
    	
    	for( i = 0; i < parentTransform.childCount; i ++ )
    	{
    		tmpTransform = parentTransform.GetChild( i );
    		
    		hierarchyElement = tmpTransform.gameObject.GetComponent< GUIHierarchyElement >();
    		
    		if( hierarchyElement != null )
    		{	
    			hierarchyElement.SetSiblingIndex( currentIndex, true );
    			
    			currentIndex ++;
    		}
    		
    		DoSetSiblingIndexes( tmpTransform );
    	}
    }
	
	/// <summary>
	/// Ignores null or empty ids and null data; an existing entry for the same id is replaced.
	/// </summary>
	public void RegisterImageData( string id, GUIHierarchyImageData guiHierarchyImageData )
	{
		if( id != null
			&& id != ""
			&& guiHierarchyImageData != null )
		{
			imageDataIDTable[ id ] = guiHierarchyImageData;
		}
	}

	/// <summary>
	/// Returns the cached entry when present. Otherwise it asks the active skin's manager, then the
	/// universal one, and caches the result. A null result is stored too but reads as a miss, so an
	/// unknown id is looked up again on every call. id must not be null, since Hashtable rejects
	/// null keys, and both managers must be set whenever a lookup misses.
	/// </summary>
	public virtual GUIHierarchyImageData GetImageData( string id )
	{
		if( imageDataIDTable[ id ] == null )
		{
			GUIHierarchyImageData imageData = null;
			
			imageData = imageDataManager.GetImageData( id );

			if( imageData == null )
			{
				imageData = universalImageDataManager.GetImageData( id );
			}
			
			imageDataIDTable[ id ] = imageData;
			
			return imageData;
		}
		else
		{
			return (GUIHierarchyImageData)imageDataIDTable[ id ];
		}
	}
	
	/// <summary>
	/// Reuses a graphic already on the object or adds one, registers it with AddGraphic, and
	/// applies imageMaterial when one is set. A standard Image is made sliced so the sprite's
	/// nine-slice borders are used.
	/// </summary>
	public virtual void SetupGUIHierarchyImage( GUIHierarchyImage hierarchyImage )
	{
		if( hierarchyImage.useRawImage == true )
		{
			if( hierarchyImage.rawImage == null )
			{
				hierarchyImage.rawImage = hierarchyImage.gameObject.GetComponent< RawImage >();
				
				if( !hierarchyImage.rawImage )
				{
					hierarchyImage.rawImage = hierarchyImage.gameObject.AddComponent< RawImage >();
				}
			}
			
			hierarchyImage.AddGraphic( hierarchyImage.rawImage );
			
			if( imageMaterial != null )
			{
				hierarchyImage.rawImage.material = imageMaterial;
			}
		}
		else
		{
			if( hierarchyImage.image == null )
			{
				hierarchyImage.image = hierarchyImage.gameObject.GetComponent< Image >();
				
				if( !hierarchyImage.image )
				{
					hierarchyImage.image = hierarchyImage.gameObject.AddComponent< Image >();
				}
			}
			
			hierarchyImage.AddGraphic( hierarchyImage.image );
			
			if( imageMaterial != null )
			{
				hierarchyImage.image.material = imageMaterial;
			}
			
			hierarchyImage.image.type = Image.Type.Sliced;
		}
		
		hierarchyImage.SetManager( this );
	}
	
	/// <summary>
	/// Creates the label, assigns the font for fontId and applies it at once.
	/// </summary>
	public virtual GUIHierarchyLabel CreateGUIHierarchyLabel( string name, Transform parent, string fontId )
	{
		GUIHierarchyLabel hierarchyLabel = CreateGUIHierarchyLabel( name, parent );
        
        SetFontData( hierarchyLabel, fontId );
		
		hierarchyLabel.UpdateFontData();
		
		allLabels = allLabels.Concat( new GUIHierarchyLabel[] { hierarchyLabel } ).ToArray();
		
		return hierarchyLabel;
	}
				
	/// <summary>
	/// Wraps the database entry for fontId in a new GUIFontDatabaseItem before handing it to the
	/// label. Without a database it only logs, and the label keeps its current font data.
	/// </summary>
	public virtual void SetFontData( GUIHierarchyLabel hierarchyLabel, string fontId )
	{
		if( guiFontDatabase != null )
		{
			hierarchyLabel.SetFontData( new GUIFontDatabaseItem( guiFontDatabase.GetFontData( fontId ) ) );
		}
		else
		{
			BralaVel.Debug.Log( "<color=red>guiFontDatabase == NULL</color>" );
		}
	}
	
	public virtual GUIHierarchyScrollRect CreateGUIHierarchyScrollRect( string name, Transform parent )
	{
		GUIHierarchyScrollRect hierarchyScrollRect = CreateUIElement( name, parent ).gameObject.AddComponent< GUIHierarchyScrollRect >();
		
		hierarchyScrollRect.SetManager( this );
		
		return hierarchyScrollRect;
	}
	
	/// <summary>
	/// Adds the label to allLabels, which ApplySkin and UpdateFontData walk when the skin or the
	/// language changes. An existing Text component on the object is reused.
	/// </summary>
	public virtual GUIHierarchyLabel CreateGUIHierarchyLabel( string name, Transform parent )
	{
		GUIHierarchyLabel hierarchyLabel = CreateUIElement( name, parent ).gameObject.AddComponent< GUIHierarchyLabel >();
		
		hierarchyLabel.CreateRectTransformData( TextAnchor.MiddleCenter, Vector2.zero );
		
		if( !hierarchyLabel.text )
		{
			hierarchyLabel.text = hierarchyLabel.gameObject.GetComponent< Text >();
			
			if( !hierarchyLabel.text )
			{
				hierarchyLabel.text = hierarchyLabel.gameObject.AddComponent< Text >();
			}
		}
		
		if( fontMaterial != null )
		{
			hierarchyLabel.text.material = fontMaterial;
		}
		
		hierarchyLabel.AddGraphic( hierarchyLabel.text );

		hierarchyLabel.SetManager( this );
		
		allLabels = allLabels.Concat( new GUIHierarchyLabel[] { hierarchyLabel } ).ToArray();
		
		return hierarchyLabel;
	}
	
	/// <summary>
	/// The Mask with showMaskGraphic false clips children to the Image's area, while the Image used
	/// as the mask shape is not drawn.
	/// </summary>
	public virtual GUIHierarchyScrollPanel CreateGUIHierarchyScrollPanel( string name, Transform parent, GUIHierarchyScrollPanelOrientation orientation )
	{				
		Component component = CreateUIElement( name, parent );
		
		GUIHierarchyScrollPanel hierarchyScrollPanel = component.gameObject.AddComponent< GUIHierarchyScrollPanel >();
		
		Image imageBackground = component.gameObject.AddComponent< Image >();
		
		Mask mask = component.gameObject.AddComponent< Mask >();
		
		imageBackground.material = imageMaterial;
		
		mask.showMaskGraphic = false;

		hierarchyScrollPanel.orientation = orientation;

		hierarchyScrollPanel.SetManager( this );
		
		return hierarchyScrollPanel;
	}

	/// <summary>
	/// sliderValue starts at the middle, 0.5.
	/// </summary>
	public virtual GUIHierarchySlider CreateGUIHierarchySlider( string name, Transform parent, Vector2 size, float handleWidth )
	{
		GUIHierarchySlider hierarchySlider = CreateUIElement( name, parent ).gameObject.AddComponent< GUIHierarchySlider >();
		
		hierarchySlider.size = size;
		hierarchySlider.handleWidth = handleWidth;
		
		hierarchySlider.sliderValue = 0.5f;
		
		hierarchySlider.SetManager( this );
		
		return hierarchySlider;
	}

	public virtual RectTransform CreateUIElement( string name, Transform parent )
	{
		return CreateUIElement( name, parent, null );
	}
	
	public virtual Text CreateUIElementText( string name, Transform parent )
	{	
		return CreateUIElement( name, parent ).gameObject.AddComponent< Text >();	
	}		
	
	public virtual Image CreateUIElementImage( string name, Transform parent )
	{	
		Image uiElementImage = CreateUIElement( name, parent ).gameObject.AddComponent< Image >();
		
		uiElementImage.type = Image.Type.Sliced;
		
		return uiElementImage;
	}			
	
	/// <summary>
	/// A prefab is instantiated and renamed; otherwise a new object with a RectTransform is made.
	/// SetParent with worldPositionStays false keeps local values, and rotation and scale are then
	/// reset to identity relative to the parent. A prefab without a RectTransform yields null.
	/// </summary>
	public virtual RectTransform CreateUIElement( string name, Transform parent, GameObject prefab )
	{		
		GameObject instance = null;
		
		if( prefab != null )
		{
			instance = Instantiate( prefab ) as GameObject;
			
			instance.name = name;
		}
		else
		{
			instance = new GameObject( name );
			instance.AddComponent< RectTransform >();
		}
		
		instance.transform.SetParent( parent, false );
		
		instance.transform.localEulerAngles = Vector3.zero;
		instance.transform.localScale = Vector3.one;
		
		return instance.GetComponent< RectTransform >();
	}
	
	/// <summary>
	/// A raw image takes the texture directly and refreshes via DoUpdateSprite. A standard Image
	/// gets a new sprite built with the given nine-slice border, ordered left, bottom, right, top
	/// in pixels. The matching graphic component must already exist, e.g. from
	/// SetupGUIHierarchyImage.
	/// </summary>
	public virtual void SetupImage( GUIHierarchyImage guiHierarchyImage, Texture2D _texture, Vector4 _border )
	{
		if( guiHierarchyImage != null )
		{
			if( guiHierarchyImage.useRawImage == true )
			{
				guiHierarchyImage.rawImage.texture = _texture;
				
				guiHierarchyImage.rawImage.material = imageMaterial;
				
				guiHierarchyImage.DoUpdateSprite();
			}
			else
			{
				guiHierarchyImage.image.sprite = CreateSprite( _texture, _border );
				
				guiHierarchyImage.image.material = imageMaterial;
			}
		}
	}
	
	/// <summary>
	/// Same as the other overload but without a border; for the standard Image path, _texture must
	/// be a Texture2D because the cast throws otherwise.
	/// </summary>
	public virtual void SetupImage( GUIHierarchyImage guiHierarchyImage, Texture _texture )
	{
		if( guiHierarchyImage != null )
		{
			if( guiHierarchyImage.useRawImage == true )
			{
				guiHierarchyImage.rawImage.texture = _texture;
				
				guiHierarchyImage.rawImage.material = imageMaterial;
				
				guiHierarchyImage.DoUpdateSprite();
			}
			else
			{
				guiHierarchyImage.image.sprite = CreateSprite( (Texture2D)_texture );
				
				guiHierarchyImage.image.material = imageMaterial;
			}
		}
	}
	
	/// <summary>
	/// The pivot is the texture centre, in normalized units, and the mesh is FullRect so the
	/// nine-slice border can be applied; 100 pixels per unit sets how big the sprite is in world
	/// units.
	/// </summary>
	public virtual Sprite CreateSprite( Texture2D image, Vector4 border )
	{
		// The sprite rect covers the whole texture, and the 0 before the mesh type is the extrude
		// amount.
		return Sprite.Create( image, new Rect( 0.0f, 0.0f, image.width, image.height ), new Vector2( 0.5f, 0.5f ), 100.0f, 0, SpriteMeshType.FullRect, border );  
	}
	
	/// <summary>
	/// Uses Unity's default pixels per unit and mesh settings. A null texture logs and yields null,
	/// which leaves the Image without a sprite.
	/// </summary>
	public virtual Sprite CreateSprite( Texture2D image )
	{
		if( image != null )
		{
			return Sprite.Create( image, new Rect( 0.0f, 0.0f, image.width, image.height ), new Vector2( 0.5f, 0.5f ) );
		}
		else
		{
			BralaVel.Debug.Log( "image == null" );
			
			return null;
		}
	}
	
	/// <summary>
	/// Left-pads with zeros up to characterCount: (7, 3) gives "007". Longer numbers are not cut,
	/// so (1234, 3) stays "1234".
	/// </summary>
	public virtual string GetIndex( int index, int characterCount )
	{
		string indexString = string.Concat( index );
		
		while( indexString.Length < characterCount )
		{
			indexString = "0" + indexString;
		}
		
		return indexString;
	}
	
	/// <summary>
	/// Marks the current element ready every frame, not just once. The first advance happens
	/// immediately because the countdown starts at 0; after that, each element stays current for
	/// countdownMax + 1 frames. The last element is never moved past, so it keeps being marked
	/// ready on every Update.
	/// </summary>
	public virtual void UpdateInitializationQueue()
	{
		if( initializationQueueIndex < initializationQueue.Length )
		{
			initializationQueue[ initializationQueueIndex ].SetReadyToInitialize( true );
			
			if( initializationQueueIndex + 1 < initializationQueue.Length )
			{
				if( initializationQueueIndexCountdown > 0 )
				{
					initializationQueueIndexCountdown --;
				}
				else
				{
					initializationQueueIndex ++;
					
					initializationQueueIndexCountdown = initializationQueueIndexCountdownMax;
				}
			}
		}
	}		
	
	/// <summary>
	/// Without the queue flag, which is false by default here, the element is released at once.
	/// </summary>
	public virtual void AddToInitializationQueue( GUIHierarchyElement guiHierarchyElement )
	{
		if( useInitializationQueue == true )
		{
			initializationQueue = initializationQueue.Concat( new GUIHierarchyElement[] { guiHierarchyElement } ).ToArray();
		}
		else
		{
			guiHierarchyElement.SetReadyToInitialize( true );
		}
	}
	
	/// <summary>
	/// Expects _params[0] to be the previous language id and _params[1] the new one. isRTL is
	/// refreshed from the service, so the next Update notices the difference from wasRTL and forces
	/// an RTL layout update. The message reaches the layout before the labels refresh their fonts.
	/// </summary>
	public virtual void OnLanguageChanged( object[] _params )
	{
		string fromLanguageId = (string)_params[ 0 ];
		string toLanguageId = (string)_params[ 1 ];
	
		isRTL = kService.data.IsRightToLeft();
		
		if( usedLayout != null )
		{
			usedLayout.gameObject.SendMessage( "OnLanguageChanged", _params, SendMessageOptions.DontRequireReceiver );
		}
	
		UpdateFontData( fromLanguageId, toLanguageId );
	}
	
	public virtual void UpdateFontData( string fromLanguageId, string toLanguageId )
	{
		int i = 0;
		
		if( IsFontChangeNeeded( fromLanguageId, toLanguageId ) == true )
		{
			Debug.Log( gameObject.name + " - IsFontChangeNeeded " + fromLanguageId + " " + toLanguageId );
			
			for( i = 0; i < allLabels.Length; i ++ )
			{
				if( allLabels[ i ] != null )
				{
					allLabels[ i ].UpdateFontData();
				}
			}
		}
	}
	
	/// <summary>
	/// Compares the Normal-style fonts of the two languages by reference, and labels are refreshed
	/// only when they differ. guiFontDatabase must be set.
	/// </summary>
	public virtual bool IsFontChangeNeeded( string fromLanguageId, string toLanguageId )
	{
		return guiFontDatabase.GetFont( FontStyle.Normal, fromLanguageId ) != guiFontDatabase.GetFont( FontStyle.Normal, toLanguageId );
	}
	
	public virtual void ForceUpdateAutoLayoutOnWindows()
	{
		if( usedLayout != null )
		{		
			usedLayout.gameObject.SendMessage( "ForceUpdateAutoLayoutOnWindows", new object[ 1 ], SendMessageOptions.DontRequireReceiver );
		}
	}
	
	public virtual void ForceUpdateAutoLayoutOnPages()
	{
		if( usedLayout != null )
		{		
			usedLayout.gameObject.SendMessage( "ForceUpdateAutoLayoutOnPages", new object[ 1 ], SendMessageOptions.DontRequireReceiver );
		}
	}

	/// <summary>
	/// Sends ArrangeWindows only when focus moves to a different window, with an array holding the
	/// window and a trailing null. usedLayout must be set here, unlike the Register methods, which
	/// check it.
	/// </summary>
	public virtual void FocusWindow( GUIHierarchyWindow _focusedWindow )
	{
		if( _focusedWindow != focusedWindow )
		{
			usedLayout.gameObject.SendMessage( "ArrangeWindows", new GUIHierarchyWindow[] { _focusedWindow, null }, SendMessageOptions.DontRequireReceiver );
		}
		
		focusedWindow = _focusedWindow;
	}

	/// <summary>
	/// Forwards the event to the layout as [element, eventData, null]; the Register methods below
	/// use the same shape, and nothing happens without a layout.
	/// </summary>
	public virtual void RegisterScroll( GUIHierarchyElement hierarchyElement, PointerEventData eventData )
	{
		if( usedLayout != null )
		{
			usedLayout.gameObject.SendMessage( "RegisterScroll", new object[] { hierarchyElement, eventData, null }, SendMessageOptions.DontRequireReceiver );
		}
	}
	
	public virtual void RegisterPointerClick( GUIHierarchyElement hierarchyElement, PointerEventData eventData )
	{
		if( usedLayout != null )
		{
			usedLayout.gameObject.SendMessage( "RegisterPointerClick", new object[] { hierarchyElement, eventData, null }, SendMessageOptions.DontRequireReceiver );
		}
	}
	
	public virtual void RegisterPointerDown( GUIHierarchyElement hierarchyElement, PointerEventData eventData )
	{
		if( usedLayout != null )
		{
			usedLayout.gameObject.SendMessage( "RegisterPointerDown", new object[] { hierarchyElement, eventData, null }, SendMessageOptions.DontRequireReceiver );
		}
	}
	
	public virtual void RegisterPointerEnter( GUIHierarchyElement hierarchyElement, PointerEventData eventData )
	{
		if( usedLayout != null )
		{
			usedLayout.gameObject.SendMessage( "RegisterPointerEnter", new object[] { hierarchyElement, eventData, null }, SendMessageOptions.DontRequireReceiver );
		}
	}
			
	public virtual void RegisterPointerExit( GUIHierarchyElement hierarchyElement, PointerEventData eventData )
	{
		if( usedLayout != null )
		{
			usedLayout.gameObject.SendMessage( "RegisterPointerExit", new object[] { hierarchyElement, eventData, null }, SendMessageOptions.DontRequireReceiver );
		}
	}
	
	public virtual void RegisterPointerBeginDrag( GUIHierarchyElement hierarchyElement, PointerEventData eventData )
	{
		if( usedLayout != null )
		{
			usedLayout.gameObject.SendMessage( "RegisterPointerBeginDrag", new object[] { hierarchyElement, eventData, null }, SendMessageOptions.DontRequireReceiver );
		}
	}
	
	public virtual void RegisterPointerEndDrag( GUIHierarchyElement hierarchyElement, PointerEventData eventData )
	{
		if( usedLayout != null )
		{
			usedLayout.gameObject.SendMessage( "RegisterPointerEndDrag", new object[] { hierarchyElement, eventData, null }, SendMessageOptions.DontRequireReceiver );
		}
	}
	
	/// <summary>
	/// Adds the element once, ignoring repeated registration by reference comparison. SetSkinSize
	/// calls OnSkinSizeChange on every entry.
	/// </summary>
	public virtual void SetSkinSizeChangeCallbackObject( GUIHierarchyElement _hierarchyElement )
	{
		int i = 0;
		
		bool found = false;
		
		for( i = 0; i < skinSizeChangeCallbackObjects.Length; i ++ )
		{
			if( skinSizeChangeCallbackObjects[ i ] == _hierarchyElement )
			{
				found = true;
				
				break;
			}
		}
		
		if( found == false )
		{
			skinSizeChangeCallbackObjects = skinSizeChangeCallbackObjects.Concat( new GUIHierarchyElement[] { _hierarchyElement } ).ToArray();
	 	}
	}		
	
	/// <summary>
	/// Applies the same de-duplication; SetSkinIndex(string) notifies these entries with
	/// OnSkinIdChange.
	/// </summary>
	public virtual void SetSkinIdChangeCallbackObject( GUIHierarchyElement _hierarchyElement )
	{
		int i = 0;
		
		bool found = false;
		
		for( i = 0; i < skinIdChangeCallbackObjects.Length; i ++ )
		{
			if( skinIdChangeCallbackObjects[ i ] == _hierarchyElement )
			{
				found = true;
				
				break;
			}
		}
		
		if( found == false )
		{
			skinIdChangeCallbackObjects = skinIdChangeCallbackObjects.Concat( new GUIHierarchyElement[] { _hierarchyElement } ).ToArray();
		}
	}
}
