using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;
using System.Collections.Generic;

/// <summary>
///		Line display.
/// </summary>
[Serializable]
[AddComponentMenu ( "Teltatix Assets NG/Text Elements/Line/Line" )]
public class kLine : kAsset
{
	/// <summary>
	///		Line object end with the base object.
	/// </summary>
	[FormerlySerializedAs ( "base" )]
	public LineEndStruct					lineBase					= new LineEndStruct ();

	/// <summary>
	///		Line object end with the peak object.
	/// </summary>
	[FormerlySerializedAs ( "peak" )]
	public LineEndStruct					linePeak					= new LineEndStruct ();

	/// <summary>
	///		The global tint color of the label lines.
	/// </summary>
	public Color							tintColor					= new Color ( 0.5f, 0.5f, 0.5f, 1 );

	/// <summary>
	///		The render queue of the label lines.
	/// </summary>
	public int								renderQueue					= 3005;

	/// <summary>
	///		Is the line visible?
	/// </summary>
	public bool								visible						= true;

	/// <summary>
	/// When true, kLineGlobalSettings.Awake leaves this line's colors, widths, symbols, scales,
	/// tint and render queue alone; its visibility can still be overridden.
	/// </summary>
	public bool								ignoreGlobalSettings;

	/// <summary>
	///		Store last render queue value.
	/// </summary>
	private int								lastRenderQueue				= 3005;

	/// <summary>
	///		Sets how much of the mark part is hidden at minimum between 0.0 and 1.0.
	/// </summary>
	private float							stuckOverRunAlpha			= 1;

	/// <summary>
	///		Is symbol offset used?
	/// </summary>
	private bool							useSymbolOffset				= true;

	/// <summary>
	///		Render line.
	/// </summary>
	private LineRenderer					lineRenderer;

	/// <summary>
	///		Base or peak symbol object.
	/// </summary>
	private GameObject						peakSymbolObject;
	/// <summary>
	/// Each symbol sits under a pivot object that carries the position, the camera-dependent scale
	/// and the orientation, so the symbol itself keeps a local offset and identity rotation.
	/// </summary>
	private GameObject						peakSymbolObjectPivot;
	private GameObject						baseSymbolObject;
	private GameObject						baseSymbolObjectPivot;

	/// <summary>
	///		peakSymbolOffset
	/// </summary>
	private Vector3							peakSymbolOffset			= Vector3.zero;

	/// <summary>
	///		baseSymbolOffset
	/// </summary>
	private Vector3							baseSymbolOffset			= Vector3.zero;

	/// <summary>
	///		Store last tint color value.
	/// </summary>
	private Color							lastTintColor;

	/// <summary>
	///		Store last visibility value.
	/// </summary>
	private bool							lastVisible;

	/// <summary>
	///		Store if visible.
	/// </summary>
	private bool							originalVisible;

	/// <summary>
	///		symbolOffsetScale
	/// </summary>
	private float							symbolOffsetScale;

	/// <summary>
	///		peakLineWidth
	/// </summary>
	private float							peakLineWidth;
	
	/// <summary>
	///		baseLineWidth
	/// </summary>
	private float							baseLineWidth;

	/// <summary>
	///		originalAlpha
	/// </summary>
	private float 							originalAlpha;

	/// <summary>
	/// Set by TextLayer; when present, it alone decides IsVisibleOnCamera.
	/// </summary>
	private TextLayer						textLayer;
	private Vector3							tempPos;
	private Color							tempColor;

	/// <summary>
	/// Share of the ring thickness used when placing RingPeakEdgePoint, so the line attaches
	/// slightly inside the outer ring edge.
	/// </summary>
	private float							lineWidthRatio				= 0.8f;

	/// <summary>
	///		Start this instance.
	/// </summary>
	public virtual void Start ()
	{
		// Update properties
		lastTintColor					= tintColor;
		// Seeding the last values stops LateUpdate from reapplying unchanged settings on its first
		// frame.
		lastRenderQueue					= renderQueue;
		lastVisible						= visible;

		// Setup objects
		ForcePeakObject ();
		// The peak must be this object before any creation step, because they all read
		// linePeak.gameObject.
		CreateLineRenderer ();
		CreatePeakSymbolObject ();
		CreateBaseSymbolObject ();

		// Set initial properties
		SetRenderQueue ( renderQueue );
		SetVisible ( visible );
		// Lines start hidden; a caller activates them with SetActive(true), which draws them once
		// before they are shown.
		SetActive ( false );
		// Taken after Start so that SetAlphaModifier always scales from the tint alpha the line
		// started with.
		originalAlpha					= tintColor.a;
		StoreVisible ();
	}

	/// <summary>
	///		Calculates the ring thickness from the peak line width.
	/// </summary>
	private void CalculateRingLineWidth ()
	{
		// Runs only after DoDrawLine has set peakLineWidth and scaled the pivot for this frame.
		if ( linePeak.symbol == LineEndSymbol.Ring && peakSymbolObject != null )
		{
			float				targetThickness;
			RingPeakEdgePoint	ringEdgePoint;

			// Calculate thickness
			// The core thickness is a ratio of the screen width, so the thickness must be scaled
			//	with the same ratio.
			targetThickness		= ( peakLineWidth / peakSymbolObjectPivot.transform.lossyScale.x );
			peakSymbolObject.GetComponent<Renderer> ().material.SetFloat ( "_RingThickness", targetThickness );

			// ATTENTION:
			// Scaling the object with a thinner ring thickness by position RingPeakEdgePoint to the very edge of the visible ring
			ringEdgePoint		= peakSymbolObject.gameObject.GetComponentInChildren <RingPeakEdgePoint> ();
			if ( ringEdgePoint )
			{
				tempPos									= ringEdgePoint.gameObject.transform.localPosition;
				// Radius minus scaled thickness, in pivot-local units. With a lossy scale of 2 and
				// a thickness of 0.1: (1 - 0.2 * 0.8) / 2 = 0.42.
				tempPos.x								= ( ( peakSymbolObjectPivot.transform.lossyScale.x * 0.5f ) - ( peakSymbolObjectPivot.transform.lossyScale.x * peakSymbolObject.GetComponent<Renderer> ().material.GetFloat ( "_RingThickness" ) ) * lineWidthRatio ) / peakSymbolObjectPivot.transform.lossyScale.x;
				ringEdgePoint.gameObject.transform.localPosition		= tempPos;
			}
		}
	}

	/// <summary>
	///		Update this instance.
	/// </summary>
	public virtual void LateUpdate ()
	{
		// Update peak
		if ( linePeak.gameObject != gameObject )
		{
			// The peak end is always this object, so a different object assigned in the inspector
			// is replaced every frame.
			ForcePeakObject ();
		}

		// Drawing comes first because the ring thickness and the edge point depend on the width
		// and scale it computes.
		DoDrawLine ();

		// Update ring thickness
		CalculateRingLineWidth ();

		// Update render queue
		if ( lastRenderQueue != renderQueue )
		{
			SetRenderQueue ( renderQueue );
		}
		// Update tint color
		if ( lastTintColor != tintColor )
		{
			// Tint changes are applied only to alpha here, scaled by the base label's text alpha;
			// RGB tint changes are not pushed to the materials.
			float		targetAlpha		= GetBaseObjectsAlpha ();

			SetLineAlpha ( targetAlpha );
			SetSymbolsAlpha ( targetAlpha );
			lastTintColor			= tintColor;
		}
		// Update visibility
		if ( lastVisible != visible )
		{
			SetVisible ( visible );
		}

		// A fully transparent line is disabled so that it is not drawn; it is re-enabled only if
		// the line is still meant to be visible.
		if ( lineRenderer.material.color.a == 0 )
		{
			if ( lineRenderer.enabled )
			{
				lineRenderer.enabled		= false;
			}
		}
		else
		{
			if ( lineRenderer.material.color.a > 0 )
			{
				if ( !( lineRenderer.enabled ) )
				{
					// This enables the line from invisible caused by the alpha value, to visible.
					// The visibility, controlled by this script is according to the value of this.visible
					lineRenderer.enabled	= visible;
				}
			}
		}
	}

	/// <summary>
	///		Sets the alpha.
	/// </summary>
	/// <param name="currentAlpha">Current alpha.</param>
	public virtual void SetAlphaModifier ( float currentAlpha )
	{
		// The modifier works as a factor on the starting alpha, so repeated calls do not compound.
		// An alpha of 0.8 and a modifier of 0.5 give 0.4.
		tintColor.a		= originalAlpha * currentAlpha;
	}

	/// <summary>
	///		Sets the alpha.
	/// </summary>
	/// <param name="alpha">Alpha.</param>
	public virtual void SetAlpha ( float alpha )
	{
		tintColor.a		= alpha;
	}

	/// <summary>
	///		Sets the alpha for the line.
	/// </summary>
	/// <param name="alpha">Alpha.</param>
	public virtual void SetLineAlpha ( float alpha )
	{
		if ( GetComponent<Renderer> () )
		{
			tempColor						= GetComponent<Renderer> ().material.color;
			// This is the LineRenderer's own renderer, since kLine's object carries the
			// LineRenderer.
			tempColor.a						= alpha * tintColor.a;
			GetComponent<Renderer> ().material.color		= tempColor;
		}
	}

	/// <summary>
	///		Sets the alpha for the symbols.
	/// </summary>
	/// <param name="alpha">Alpha.</param>
	public virtual void SetSymbolsAlpha ( float alpha )
	{
		// Set alpha color for the peak symbol
		if ( peakSymbolObject )
		{
			if ( linePeak.symbol == LineEndSymbol.Ring )
			{
				tempColor						= peakSymbolObject.GetComponent<Renderer> ().material.color;
				// The ring takes its color from the base end, so its alpha uses lineBase.color and
				// not linePeak.color.
				tempColor.a						= alpha * lineBase.color.a * tintColor.a;
				peakSymbolObject.GetComponent<Renderer> ().material.color	= tempColor;
			}
			else
			{
				tempColor						= peakSymbolObject.GetComponent<Renderer> ().material.color;
				tempColor.a						= alpha * linePeak.color.a * tintColor.a;
				peakSymbolObject.GetComponent<Renderer> ().material.color	= tempColor;
			}
		}

		// Set alpha color for the base symbol
		if ( baseSymbolObject && lineBase.gameObject )
		{
			tempColor						= baseSymbolObject.GetComponent<Renderer> ().material.color;
			tempColor.a						= alpha * lineBase.color.a * tintColor.a;
			baseSymbolObject.GetComponent<Renderer> ().material.color		= tempColor;
		}
	}

	/// <summary>
	///		Sets the color of the symbols.
	/// </summary>
	/// <param name="_peakColor">Peak color.</param>
	/// <param name="_baseColor">Base color.</param>
	public virtual void SetSymbolsColor ( Color _peakColor, Color _baseColor )
	{
		// Set color for the peak symbol
		if ( peakSymbolObject )
		{
			if ( linePeak.symbol == LineEndSymbol.Ring )
			{
				// The ring's main color is the base color, which matches CreatePeakSymbolObject.
				peakSymbolObject.GetComponent<Renderer> ().material.color	= _baseColor * tintColor;
			}
			else
			{
				peakSymbolObject.GetComponent<Renderer> ().material.color	= _peakColor * tintColor;
			}
		}

		// Set color for the base symbol
		if ( baseSymbolObject && lineBase.gameObject )
		{
			baseSymbolObject.GetComponent<Renderer> ().material.color		= _baseColor * tintColor;
		}
	}

	/// <summary>
	///		Toggle visibility on/off.
	/// </summary>
	/// <param name="_active">If set to <c>true</c> active.</param>
	public virtual void SetActive ( bool _active )
	{
		if ( _active )
		{
			// Brings positions and sizes up to date before showing, so no stale frame appears.
			LateUpdate ();
		}

		gameObject.SetActive ( _active );
		if ( peakSymbolObject )
		{
			peakSymbolObject.SetActive ( _active );
		}
		if ( baseSymbolObject )
		{
			baseSymbolObject.SetActive ( _active );
		}
	}

	/// <summary>
	///		Toggle visibility on/off.
	/// </summary>
	/// <param name="_visible">If set to <c>true</c> visible.</param>
	public virtual void SetVisible ( bool _visible )
	{
		if ( lineRenderer )
		{
			// Changes only the renderers; the game objects keep their active state, which
			// SetActive controls separately.
			lineRenderer.enabled		= _visible;
		}
		if ( peakSymbolObject )
		{
			peakSymbolObject.GetComponent<Renderer> ().enabled		= _visible;
		}
		if ( baseSymbolObject )
		{
			baseSymbolObject.GetComponent<Renderer> ().enabled	= _visible;
		}
		lastVisible				= _visible;
		visible					= _visible;
	}

	/// <summary>
	///		Gets the stored visibility state.
	/// </summary>
	/// <returns><c>true</c>, if stored visible was gotten, <c>false</c> otherwise.</returns>
	public virtual bool GetStoredVisible ()
	{
		return originalVisible;
	}

	/// <summary>
	///		Stores the visibility state.
	/// </summary>
	public virtual void StoreVisible ()
	{
		originalVisible			= visible;
	}

	/// <summary>
	///		Gets the stuck over run alpha.
	/// </summary>
	/// <returns>The stuck over run alpha.</returns>
	public virtual float GetStuckOverRunAlpha ()
	{
		return stuckOverRunAlpha;
	}

	/// <summary>
	///		Creates the peak-to-base line renderer.
	/// </summary>
	private void CreateLineRenderer ()
	{
		lineRenderer				= gameObject.GetComponent <LineRenderer> ();
		if ( !( lineRenderer ) )
		{
			lineRenderer				= gameObject.AddComponent <LineRenderer> ();
		}
		if ( lineRenderer )
		{
			// Set rendering properties
			lineRenderer.shadowCastingMode		= ShadowCastingMode.Off;
			lineRenderer.receiveShadows			= false;
			lineRenderer.useWorldSpace			= true;
			// A new material instance per line, so the color and render queue of each line are
			// independent.
			lineRenderer.material				= new Material ( Shader.Find ( "Hidden/QUANOVEX/LineShader" ) );
			lineRenderer.material.color			= tintColor;
			lineRenderer.material.renderQueue	= renderQueue;

			// Line base name and line peak game object must be set in the inspector
			if ( lineBase.gameObject )
			{
				lineRenderer.positionCount		= 2;
				// Starting points only; DoDrawLine overwrites both positions and widths every
				// frame.
				lineRenderer.SetPosition ( 0, linePeak.gameObject.transform.position );
				lineRenderer.SetPosition ( 1, lineBase.gameObject.transform.position );
				lineRenderer.startWidth			= lineBase.lineWidth;
				lineRenderer.endWidth			= linePeak.lineWidth;
				// With a ring peak, the whole line takes the base color to match the ring's main
				// color.
				if ( linePeak.symbol == LineEndSymbol.Ring )
				{
					lineRenderer.startColor		= lineBase.color;
					lineRenderer.endColor		= lineBase.color;
				}
				else
				{
					lineRenderer.startColor		= linePeak.color;
					lineRenderer.endColor		= lineBase.color;
				}
			}
			lineRenderer.enabled				= false;
		}
	}

	/// <summary>
	///		Creates the peak symbol.
	/// </summary>
	private void CreatePeakSymbolObject ()
	{
		// Create instance of the prefab
		peakSymbolObject			= InstantiateSymbol ( linePeak.symbol );
		if ( peakSymbolObject && linePeak.gameObject )
		{
			// Create parent object to calculate the angular mapping of the symbol
			peakSymbolObjectPivot			= new GameObject ( "peakSymbolObjectPivot" );
			peakSymbolObjectPivot.transform.position		= peakSymbolObject.transform.position;

			// Set symbol as child objct of the parent object
			peakSymbolObject.transform.parent		= peakSymbolObjectPivot.transform;

			// The pivot is handed to k.temporary under this object's name instead of being
			// parented to the line.
			k.temporary.Attach ( peakSymbolObjectPivot, gameObject.name );
			peakSymbolObject.layer						= gameObject.layer;
			peakSymbolObject.transform.parent.position	= linePeak.gameObject.transform.position;

			// Align pivot object, located at new position, toward line base object
			// Ring object does not need this feature, because its angle is aligned toward the camera
			if ( lineBase.gameObject && ( linePeak.symbol != LineEndSymbol.Ring ) )
			{
				peakSymbolObject.transform.parent.LookAt ( lineBase.gameObject.transform.position );
				// The pivot carries the aim toward the other end, so the child's rotation is reset
				// to avoid doubling it.
				peakSymbolObject.transform.rotation			= Quaternion.identity;
			}

			// Apply scale to pivot and reset 
			peakSymbolObject.transform.parent.localScale	= linePeak.symbolScale;
			peakSymbolObject.transform.localScale			= Vector3.one;

			// Ring Symbol object does not required a material
			if ( linePeak.symbol != LineEndSymbol.Ring )
			{
				// Non-ring prefabs get the shared line shader; the ring keeps its prefab material,
				// which has _RingThickness and _DotColor.
				peakSymbolObject.GetComponent<Renderer> ().material		= new Material ( Shader.Find ( "Hidden/QUANOVEX/LineShader" ) );
			}
			if ( linePeak.symbol == LineEndSymbol.Ring )
			{
				peakSymbolObject.GetComponent<Renderer> ().material.color		= lineBase.color * tintColor;
				peakSymbolObject.GetComponent<Renderer> ().material.SetColor ( "_DotColor", linePeak.color * tintColor );
			}
			else
			{
				peakSymbolObject.GetComponent<Renderer> ().material.color		= linePeak.color * tintColor;
			}
			peakSymbolObject.GetComponent<Renderer> ().material.renderQueue	= renderQueue;
			peakSymbolObject.GetComponent<Renderer> ().enabled					= false;
		}
	}

	/// <summary>
	///		Creates the base symbol.
	/// </summary>
	private void CreateBaseSymbolObject ()
	{
		// Create instance of the prefab
		baseSymbolObject		= InstantiateSymbol ( lineBase.symbol );
		if ( baseSymbolObject && lineBase.gameObject )
		{
			// Create parent object to calculate the angular mapping of the symbol
			baseSymbolObjectPivot			= new GameObject ( "baseSymbolObjectPivot" );
			baseSymbolObjectPivot.transform.position		= baseSymbolObject.transform.position;

			// Set symbol as child object of the parent object
			baseSymbolObject.transform.parent				= baseSymbolObjectPivot.transform;

			k.temporary.Attach ( baseSymbolObjectPivot, gameObject.name );
			baseSymbolObject.layer			= gameObject.layer;
			baseSymbolObject.transform.parent.position	= lineBase.gameObject.transform.position;

			// Align pivot object, located at new position, toward line peak object
			// Ring object does not need this feature, because its angle is aligned toward the camera
			if ( linePeak.gameObject && ( lineBase.symbol != LineEndSymbol.Ring ) )
			{
				baseSymbolObject.transform.parent.LookAt ( linePeak.gameObject.transform.position );
				baseSymbolObject.transform.rotation			= Quaternion.identity;
			}

			// Apply scale to pivot
			baseSymbolObject.transform.parent.localScale	= lineBase.symbolScale;

			// Ring Symbol object does not required a material
			if ( lineBase.symbol != LineEndSymbol.Ring )
			{
				baseSymbolObject.GetComponent<Renderer> ().material		= new Material ( Shader.Find ( "Hidden/QUANOVEX/LineShader" ) );
			}
			// Unlike the peak, the base symbol does not switch colors for a ring, and its child
			// scale is not reset.
			baseSymbolObject.GetComponent<Renderer> ().material.color		= lineBase.color * tintColor;
			baseSymbolObject.GetComponent<Renderer> ().material.renderQueue	= renderQueue;
			baseSymbolObject.GetComponent<Renderer> ().enabled				= false;
		}
	}

	/// <summary>
	///		Instantiates the specified symbol into game object.
	/// </summary>
	/// <returns>The symbol.</returns>
	/// <param name="symbol">Symbol.</param>
	private GameObject InstantiateSymbol ( LineEndSymbol symbol )
	{
		GameObject		returnObject;

		returnObject			= null;
		switch ( symbol )
		{
		// Instantiate a cone as symbol
		case LineEndSymbol.Cone :
			returnObject		= GameObject.Instantiate ( Resources.Load ( "Prefabs/Line/Line Cone", typeof ( GameObject ) ) as GameObject );
			if ( returnObject )
			{
				returnObject.name		= "Line Cone (" + gameObject.name + ")";
			}
			break;

		// Instantiate a disc as symbol
		case LineEndSymbol.Disc :
			returnObject		= GameObject.Instantiate ( Resources.Load ( "Prefabs/Line/Line Disc", typeof ( GameObject ) ) as GameObject );
			if ( returnObject )
			{
				returnObject.name		= "Line Disc (" + gameObject.name + ")";
			}
			break;

		// Instantiate an ellipsoid as symbol (a stretched/deformed sphere)
		case LineEndSymbol.Sphere :
			returnObject		= GameObject.Instantiate ( Resources.Load ( "Prefabs/Line/Line Sphere", typeof ( GameObject ) ) as GameObject );
			if ( returnObject )
			{
				returnObject.name		= "Line Sphere (" + gameObject.name + ")";
			}
			break;

		// Instantiate ring as symbol
		case LineEndSymbol.Ring :
			returnObject		= GameObject.Instantiate ( Resources.Load ( "Prefabs/Line/Line Ring", typeof ( GameObject ) ) as GameObject );
			if ( returnObject )
			{
				returnObject.name		= "Line Ring (" + gameObject.name + ")";
			}
			break;
		}

		// Check instance creation if not None
		if ( ( symbol != LineEndSymbol.None ) && ( returnObject == null ) )
		{
			RenderSharp.Debug.LogError ( kLogMessages.ERR_LINESYMBOL_CREATE_FAILED, this );
		}

		return returnObject;
	}

	/// <summary>
	///		Force peak object to be game object.
	/// </summary>
	private void ForcePeakObject ()
	{
		linePeak.gameObject		= gameObject;
	}

	/// <summary>
	///		Draws a line.
	/// </summary>
	private void DoDrawLine ()
	{
		Vector2 	screeningPoint;
		Vector3		vectorP1;
		Vector3		vectorP2;
		Vector3		vectorP3;
		Vector3		symbolDirection;

		// Without both ends nothing is drawn, and the positions keep their last values.
		if ( ( linePeak.gameObject != null ) && ( lineBase.gameObject != null ) )
		{
			kCameraControl					cc;
			CameraOriginalsStruct			co;
			float							fovRatio;
			Vector3							baseObjectPoint_Stuck;
			kText2D							kText2D_lineBase;
			float							temp;
			float							distanceCameraToPeakObect;
			float							distanceCameraToBaseObjectPoint;
			float							renderSellX;
			Vector2							screeningPoint_P2;
			Vector2							screeningPoint_P3;
			float							screeningScale;
			float							screeningDistanceP0P2;
			float							screeningDistanceP2P3;
			float							stuckFadeout;

			cc							= k.cameraManager.GetCurrentCamera ();
			co							= cc.GetOriginals ();
			// When the current camera has zoomed relative to its original field of view, widths
			// and symbol sizes scale along with it.
			fovRatio					= ( cc.GetComponent <Camera> ().fieldOfView / co.fieldOfView );
			baseObjectPoint_Stuck		= lineBase.gameObject.transform.position;

			kText2D_lineBase			= lineBase.gameObject.GetComponent <kText2D> ();
			if ( kText2D_lineBase && kText2D_lineBase.IsStuck () )
			{
				// A pinned label draws its line to where it is pinned, not to its own transform.
				baseObjectPoint_Stuck	= kText2D_lineBase.GetStuckPosition ();
			}


			// Calculate distance between camera and line peak object
			distanceCameraToPeakObect		= Vector3.Distance ( cc.transform.position, linePeak.gameObject.transform.position );

			// Calculate distance between camera and line base object
			distanceCameraToBaseObjectPoint	= Vector3.Distance ( cc.transform.position, baseObjectPoint_Stuck );


			// P1 is the peak pulled toward the pinned base point by linePeak.offset. P2 is the
			// unpinned base pulled toward the peak. P3 is the pinned base pulled toward the peak.
			vectorP1						= OffsetVector ( linePeak.gameObject.transform.position, baseObjectPoint_Stuck, linePeak.offset );		// P1
			vectorP2						= OffsetVector ( lineBase.gameObject.transform.position, linePeak.gameObject.transform.position, lineBase.offset );	// P2
			vectorP3						= OffsetVector ( baseObjectPoint_Stuck, linePeak.gameObject.transform.position, lineBase.offset );		// P3

			// Reference screen height for the line and symbol scaling
			renderSellX						= 610.0f;

			if ( ( lineBase.gameObject.GetComponent <kText2D> () ) != null )
			{
				Camera			camera			= cc.GetComponent <Camera> ();
				Component[]		lines			= lineBase.gameObject.GetComponent <kText2D> ().lines;

				
				// The label's screen point is the viewport position of the average of its text
				// lines.
				screeningPoint		= camera.WorldToViewportPoint ( kUtils.AveragePosition ( lines ) );

				stuckFadeout		= ( lineBase.gameObject.GetComponent <kText2D> ().stuckFadeout ); 
			}
			else
			{
				screeningPoint		= cc.GetComponent <Camera> ().WorldToViewportPoint ( vectorP1 );

				stuckFadeout		= 0;
			}



			screeningPoint_P2		= cc.GetComponent <Camera> ().WorldToViewportPoint ( vectorP2 );
			screeningPoint_P3		= cc.GetComponent <Camera> ().WorldToViewportPoint ( vectorP3 );

			// The screen distance from label to P3, as a fraction of the distance from label to
			// P2.
			screeningScale			= kUtils.NormalizeMinMax ( Vector2.Distance ( screeningPoint, screeningPoint_P3 ), 0, Vector2.Distance ( screeningPoint, screeningPoint_P2 ) );

			screeningDistanceP0P2	= Vector2.Distance ( screeningPoint, screeningPoint_P2 );
			screeningDistanceP2P3	= Vector2.Distance ( screeningPoint_P2, screeningPoint_P3 );
			// The line is hidden when the label lies nearer to the unpinned base than the base
			// lies to the pinned point.
			bool		stuckAwayFromLine		= screeningDistanceP0P2 < screeningDistanceP2P3;
			stuckOverRunAlpha			= 1;
			if ( stuckAwayFromLine )
			{
				stuckOverRunAlpha		= 0;

			}
			else if ( screeningScale < stuckFadeout )
			{
				// Within the fade zone the alpha rises linearly. With stuckFadeout at 0.2 and a
				// scale of 0.1, the alpha is 0.5.
				stuckOverRunAlpha		= kUtils.NormalizeMinMax ( screeningScale, 0, stuckFadeout );
			}






			// Set symbol offset scale depending on peak symbol
			if ( useSymbolOffset )
			{
				// Sphere and None leave the previous value in place, which is 0 for a new line.
				switch ( linePeak.symbol )
				{
				case LineEndSymbol.Cone :
					symbolOffsetScale		= 0.1f;
					break;

				case LineEndSymbol.Disc :
					symbolOffsetScale		= 0.013f;
					break;

				case LineEndSymbol.Ring :
					symbolOffsetScale		= 0.53f;
					break;
				}
			}
			else
			{
				symbolOffsetScale		= 0f;
			}

			// On a 1220-pixel-tall screen, temp is 0.5.
			temp		= renderSellX / ( Screen.height * 1.0f );

			// Set line and symbol positions
			if ( lineRenderer )
			{
				if ( peakSymbolObject != null )
				{
					symbolDirection		= peakSymbolObject.transform.forward;
					if ( linePeak.symbol == LineEndSymbol.Ring )
					{
						// A ring has no useful forward direction after it faces the camera, so the
						// offset follows the line direction instead.
						symbolDirection	= vectorP3 - vectorP1;
					}
					peakSymbolOffset		= symbolDirection * peakSymbolObject.transform.parent.localScale.z * symbolOffsetScale * 2;
				}
				if ( linePeak.symbol == LineEndSymbol.Ring )
				{
					float		radius;
					Vector3		ringLinePoint;

					radius			= 0;
					ringLinePoint	= Vector3.zero;
					if ( peakSymbolObject )
					{
						// The ring faces the camera, and the line then starts on its rim, at the
						// point nearest the direction of the base within the ring plane.
						peakSymbolObject.transform.LookAt ( k.cameraManager.GetCurrentCamera ().transform.position );
						RingPeakEdgePoint		ringEdgePoint		= peakSymbolObject.gameObject.GetComponentInChildren <RingPeakEdgePoint> ();
						if ( ringEdgePoint )
						{
							radius		= Vector3.Distance ( linePeak.gameObject.transform.position, ringEdgePoint.gameObject.transform.position );
						}
						Vector3		point1			= peakSymbolObject.transform.InverseTransformPoint ( lineBase.gameObject.transform.position );
						// Dropping local z projects the base direction onto the ring plane.
						point1.z					= 0;
						ringLinePoint	= peakSymbolObject.transform.position + ( ( peakSymbolObject.transform.TransformPoint ( point1 ) - peakSymbolObject.transform.position ).normalized * radius );
					}
					lineRenderer.SetPosition ( 0, ringLinePoint );
				}
				else
				{
					lineRenderer.SetPosition ( 0, vectorP1 + peakSymbolOffset );
				}
				if ( baseSymbolObject != null )
				{
					symbolDirection					= baseSymbolObject.transform.forward;
					if ( lineBase.symbol == LineEndSymbol.Ring )
					{
						symbolDirection		= vectorP1 - vectorP3;
					}
					baseSymbolOffset				= symbolDirection * baseSymbolObject.transform.parent.localScale.z * symbolOffsetScale * 2;
				}
				lineRenderer.SetPosition ( 1, vectorP3 + baseSymbolOffset );

				// Width grows with camera distance, so the line keeps about the same size on
				// screen. At a distance of 10, width 0.02, fovRatio 1, temp 1 and skinSize 1: 10 *
				// 0.02 * 0.1 = 0.02.
				peakLineWidth					= distanceCameraToPeakObect * linePeak.lineWidth * 0.1f * fovRatio * temp * kGlobals.skinSize;
				baseLineWidth					= distanceCameraToBaseObjectPoint * lineBase.lineWidth * 0.1f * fovRatio * temp * kGlobals.skinSize;
				// A label with empty text gets a line of zero width.
				if ( kText2D_lineBase && kUtils.StringEmpty ( kText2D_lineBase.GetText () ) )
				{
					peakLineWidth			= 0;
					baseLineWidth			= 0;
				}
				lineRenderer.startWidth			= peakLineWidth;
				lineRenderer.endWidth			= baseLineWidth;
			}

			if ( peakSymbolObject )
			{
				peakSymbolObject.transform.parent.position		= vectorP1;
				// Symmetries offset
				if ( linePeak.symbol != LineEndSymbol.Ring )
				{
					peakSymbolObject.transform.localPosition			= new Vector3 ( 0, 0, symbolOffsetScale );
				}
				// Uses the same distance scaling as the line width, so symbol and line stay in
				// proportion.
				peakSymbolObject.transform.parent.localScale		= linePeak.symbolScale * distanceCameraToPeakObect * 0.1f * fovRatio * temp * kGlobals.skinSize;
				// Set pivot look at position when the symbol object is not the ring
				if ( linePeak.symbol != LineEndSymbol.Ring )
				{
					// Aims at the pinned base point, which matches the line's actual end.
					peakSymbolObject.transform.parent.LookAt ( baseObjectPoint_Stuck );
					peakSymbolObject.transform.localRotation			= Quaternion.identity;
				}
			}

			if ( baseSymbolObject )
			{
				baseSymbolObject.transform.parent.position	= vectorP3;
				// Symmetries offset
				if ( lineBase.symbol != LineEndSymbol.Ring )
				{
					baseSymbolObject.transform.localPosition		= new Vector3 ( 0, 0, symbolOffsetScale );
				}
				baseSymbolObject.transform.parent.localScale		= lineBase.symbolScale * distanceCameraToBaseObjectPoint * 0.1f * fovRatio * temp * kGlobals.skinSize;
				// Set pivot look at position when the symbol object is not the ring
				if ( lineBase.symbol != LineEndSymbol.Ring )
				{
					baseSymbolObject.transform.parent.LookAt ( linePeak.gameObject.transform.position );
					baseSymbolObject.transform.localRotation		= Quaternion.identity;
				}
			}
		}
	}

	/// <summary>
	///		Gets the base objects alpha value.
	/// </summary>
	/// <returns>The base objects alpha.</returns>
	private float GetBaseObjectsAlpha ()
	{
		float			returnAlpha;

		returnAlpha		= 1;
		if ( lineBase.gameObject )
		{
			if ( lineBase.gameObject.GetComponent <kText2D> () )
			{
				returnAlpha		= lineBase.gameObject.GetComponent <kText2D> ().textColor.a;
			}
			else if ( lineBase.gameObject.GetComponent <kText3D> () )
			{
				returnAlpha		= lineBase.gameObject.GetComponent <kText3D> ().textColor.a;
			}
		}

		return returnAlpha;
	}

	/// <summary>
	///		Sets the render queue.
	/// </summary>
	/// <param name="queue">Queue.</param>
	private void SetRenderQueue ( int queue )
	{
		if ( lineRenderer )
		{
			lineRenderer.material.renderQueue			= queue;
		}
		if ( peakSymbolObject )
		{
			peakSymbolObject.GetComponent<Renderer> ().material.renderQueue		= queue;
		}
		if ( baseSymbolObject )
		{
			baseSymbolObject.GetComponent<Renderer> ().material.renderQueue		= queue;
		}
		renderQueue				= queue;
		lastRenderQueue			= queue;
	}

	/// <summary>
	///		Offsets the vector.
	/// </summary>
	/// <returns>The vector.</returns>
	/// <param name="v1">V1.</param>
	/// <param name="v2">V2.</param>
	/// <param name="offset">Offset.</param>
	private Vector3 OffsetVector ( Vector3 v1, Vector3 v2, float offset )
	{
		if ( offset != 0 )
		{
			v1			= v1 + ( v2 - v1 ).normalized * -offset;
		}

		return v1;
	}

	/// <summary>
	///		Sets the text layer this object belongs to.
	///		This method is called by TextLayer, when new kLine object is added into the layer.
	/// </summary>
	/// <param name="_textLayer">Text layer.</param>
	public virtual void SetTextLayer ( TextLayer _textLayer )
	{
		textLayer			= _textLayer;
	}

	/// <summary>
	///		True, if the object is visible through your camera. It does this by looking at
	///		the text layer the object belongs (if any) and its layer mask.
	/// </summary>
	/// <param name="_cameraControl">Camera control.</param>
	public virtual bool IsVisibleOnCamera ( kCameraControl _cameraControl )
	{
		if ( textLayer != null )
		{
			return textLayer.IsVisibleOnCamera ( _cameraControl );
		}
		else if ( ( _cameraControl != null ) && ( kUtils.IsLayerInLayerMask ( gameObject.layer, _cameraControl.GetComponent <Camera> ().cullingMask ) ) )
		{
			return true;
		}

		return false;
	}

	// Draw editor only debug shapes
	public virtual void OnDrawGizmos ()
	{
		Gizmos.DrawIcon ( transform.position, "Gizmo Line Object" );
	}

	// Draw editor only debug shapes
	public virtual void OnDrawGizmosSelected()
	{
		if ( ( lineBase != null ) && lineBase.gameObject )
		{
			Gizmos.color  =  new Color ( 0, 0, 0 );
			Gizmos.DrawLine ( transform.position,  lineBase.gameObject.transform.position );
		}
	}
}
