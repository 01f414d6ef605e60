/*
 * Builds per-camera depth images by ray casting against invisible mesh colliders built from the
 * scene's renderers, and keeps the resulting textures for each camera. In the editor, boolean
 * fields serve as buttons that Update consumes: InitCameraData collects the eligible cameras and
 * the renderers they can see, CreateScanColliders copies renderer meshes into hidden collider
 * objects under this transform, CreateDepthImage casts one ray per pixel against those colliders
 * with every other enabled collider switched off, and DestroyScanColliders removes the helper
 * objects again. Scan runs the four steps in that order, and each step depends on fields set by
 * the one before it. With ignoreTransparent set, transparent renderers get no collider, and rays
 * that hit a transparent submesh continue past it. In play mode, Awake drops entries that have no
 * stored image and prepares their pixel buffers.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode]
public class CameraDepthMaskManager : MonoBehaviour
{
	public static string version = "1.0.3";

	/// <summary>
	/// Resolution of every depth texture and the number of rays cast per camera and scan, so 512 x
	/// 384 means 196,608 raycasts for one pass.
	/// </summary>
	public int depthImageWidth = 512;
	public int depthImageHeight = 384;

	/// <summary>
	/// One entry per scanned camera, replaced wholesale by InitCameraData and filtered by
	/// TrimMissingData when play mode starts.
	/// </summary>
	public CameraDepthMaskData[] cameraData = new CameraDepthMaskData[0];
	[HideInInspector]
	public string additionalProperties;

	/// <summary>
	/// Colliders generated by CreateScanColliders; GetOtherColliders leaves these out so that they
	/// stay enabled while rays are cast.
	/// </summary>
	[HideInInspector]
	public Collider[] scanColliders = new Collider[0];
	/// <summary>
	/// Enabled colliders that are not scan colliders, rebuilt on every CreateDepthImage call and
	/// switched off for the length of that call.
	/// </summary>
	[HideInInspector]
	public Collider[] otherColliders = new Collider[0];
	[HideInInspector]
	public Renderer[] allRenderers = new Renderer[0];
	/// <summary>
	/// Name of the container object that holds the generated colliders, used both to find and to
	/// destroy it.
	/// </summary>
	private string scanColliderName = "scanColliders";

	private float cameraPositionDeltaMagnitude = 10f;
	
	/// <summary>
	/// When set, transparent renderers get no scan collider and rays pass through transparent
	/// submeshes.
	/// </summary>
	public bool ignoreTransparent;
	/// <summary>
	/// Chooses the allOfIt mode of IsMaterialTransparent: a renderer counts as transparent only
	/// when every one of its materials is, instead of when any is.
	/// </summary>
	public bool preciseTransparencyCheck;
	/// <summary>
	/// Inspector toggles read by Update in edit mode; each one is reset to false after its action
	/// runs, so each toggle fires once.
	/// </summary>
	public bool scan;
	public bool initCameraData;
	public bool createScanColliders;
	public bool createDepthImage;
	public bool destroyScanColliders;

	private CameraDepthMaskData currentCameraData;
	private kCameraManager cameraManager;
	private Vector3 lastCameraPosition;
	private Vector3 lastCameraTargetPosition;

	private float closestColliderDistance;
	private float desiredminimumInteraxialScale = 0f;
	private System.Object groupRenderSwitcher;

	/// <summary>
	/// Reset reuses Awake, which does nothing outside play mode.
	/// </summary>
	public virtual void Reset()
	{
		Awake();
	}

	/// <summary>
	/// In play mode the array is trimmed before pixels are set up, so InitPixels runs only on
	/// entries that hold at least one image.
	/// </summary>
	public virtual void Awake()
	{
		if( Application.isPlaying )
		{
			TrimMissingData();
			InitPixels( depthImageWidth, depthImageHeight );
		}
	}

	/// <summary>
	/// In edit mode, removes any scan collider container left under this object by an earlier scan.
	/// </summary>
	public virtual void Start()
	{
		if( !Application.isPlaying )
		{
			DestroyScanColliders();
		}
	}

	/// <summary>
	/// The actions run in a fixed order (init, colliders, image, destroy, scan), so several toggles
	/// set in the same frame give a full sequence.
	/// </summary>
	public virtual void Update()
	{
		int i = 0;

		if( !Application.isPlaying )
		{
			if( initCameraData )
			{
				InitCameraData();
				initCameraData = false;
			}
			if( createScanColliders )
			{
				CreateScanColliders();
				createScanColliders = false;
			}
			if( createDepthImage )
			{
				CreateDepthImage();
				createDepthImage = false;
			}
			if( destroyScanColliders )
			{
				DestroyScanColliders();
				destroyScanColliders = false;
			}
			if( scan )
			{
				Scan();
				scan = false;
			}
			// Per-camera toggle, so one camera can be rescanned without rebuilding the others.
			for( i=0; i<cameraData.Length; i++ )
			{
				if( cameraData[i].createDepthImage )
				{
					CreateDepthImage( cameraData[i] );
					cameraData[i].createDepthImage = false;
				}
			}
		}
	}

	/////////////////////////////////////////////////////////////////////////////
	// NOTE: trim the array of values that are missing
	/////////////////////////////////////////////////////////////////////////////

	public virtual void TrimMissingData()
	{
		int i = 0;
		// Builds a new array that keeps only entries with a depth image or an inside-out depth
		// image; for example, three entries of which only the second has a texture leave a
		// one-element array.
		CameraDepthMaskData[] _cameraData = new CameraDepthMaskData[0];
		for( i=0; i<cameraData.Length; i++ )
		{
			if( cameraData[i].depthImage != null || cameraData[i].insideOutDepthImage != null )
			{
				_cameraData = _cameraData.Concat( new CameraDepthMaskData[1] { cameraData[i] } ).ToArray();
			}
		}
		cameraData = _cameraData;
	}

	/////////////////////////////////////////////////////////////////////////////
	// NOTE: init pixels
	/////////////////////////////////////////////////////////////////////////////

	public virtual void InitPixels( int width, int height )
	{
		int i = 0;
		// Passes the same width and height to each entry, so every stored image must match
		// depthImageWidth and depthImageHeight.
		for( i=0; i<cameraData.Length; i++ )
		{
			cameraData[i].InitPixels( width, height );
		}
	}

	/////////////////////////////////////////////////////////////////////////////
	// NOTE: get current camera data
	/////////////////////////////////////////////////////////////////////////////

	public virtual void GetCurrentCameraData( kCameraControl camera )
	{
		int i = 0;
		for( i=0; i<cameraData.Length; i++ )
		{
			// Does not stop at the first match, so if the same camera appears twice the last entry
			// wins; the camera and target positions are recorded at selection time.
			if( cameraData[i].camera == camera )
			{
				currentCameraData = cameraData[i];
				lastCameraPosition = currentCameraData.camera.transform.position;
				if( currentCameraData.camera.target )
				{
					lastCameraTargetPosition = currentCameraData.camera.target.position;
				}
			}
		}
	}

	/////////////////////////////////////////////////////////////////////////////
	// NOTE: scan
	/////////////////////////////////////////////////////////////////////////////

	public virtual void Scan()
	{
		// Order matters: colliders are built from allRenderers gathered by InitCameraData, and the
		// depth pass needs those colliders to exist.
		InitCameraData();
		CreateScanColliders();
		CreateDepthImage();
		DestroyScanColliders();
	}
	
	/////////////////////////////////////////////////////////////////////////////
	// NOTE: init camera data
	/////////////////////////////////////////////////////////////////////////////

	public virtual void InitCameraData()
	{
		int i = 0;
		int j = 0;

		// Assumes a kCameraManager exists in the scene; all renderers are collected here and later
		// reused by CreateScanColliders.
		cameraManager = FindObjectOfType<kCameraManager>();
		allRenderers = FindObjectsOfType<Renderer>();
		// Clears all earlier entries, along with any images they held, before the list is rebuilt.
		cameraData = new CameraDepthMaskData[0];

		for( i=0; i<cameraManager.cameras.Length; i++ )
		{
			// Cameras with a kCameraAnimated or kCameraFirstPerson component get no entry and so
			// no depth image.
			bool isAnimatedOrFirstPerson = false;
			if( cameraManager.cameras[i].gameObject.GetComponent<kCameraAnimated>() != null ||
				cameraManager.cameras[i].gameObject.GetComponent<kCameraFirstPerson>() != null )
			{
				isAnimatedOrFirstPerson = true;
			}
			if( !isAnimatedOrFirstPerson )
			{
				CameraDepthMaskData data = new CameraDepthMaskData();
				data.name = cameraManager.cameras[i].name;
				data.camera = cameraManager.cameras[i];
				data.visibleRenderers = new Renderer[0];
				for( j=0; j<allRenderers.Length; j++ )
				{
					// Keeps a renderer when its layer bit is set in the camera's culling mask,
					// through IsLayerOnCullingMask.
					if( IsLayerOnCullingMask( allRenderers[j].gameObject.layer, data.camera.GetComponent<Camera>().cullingMask ) != 0 )
					{
						data.visibleRenderers = data.visibleRenderers.Concat( new Renderer[1] { allRenderers[j] } ).ToArray();
					}
				}
				cameraData = cameraData.Concat( new CameraDepthMaskData[1] { data } ).ToArray();
			}
		}
	}

	/////////////////////////////////////////////////////////////////////////////
	// NOTE: create depth image
	/////////////////////////////////////////////////////////////////////////////

	public virtual void CreateDepthImage()
	{
		int i = 0;
		// Rebuilds the normal and, where enabled, the inside-out image for every entry in turn.
		for( i=0; i<cameraData.Length; i++ )
		{
			CreateDepthImage( cameraData[i] );
		}
	}

	/////////////////////////////////////////////////////////////////////////////
	// NOTE: get other colliders
	/////////////////////////////////////////////////////////////////////////////

	public virtual void GetOtherColliders()
	{
		int i = 0;
		// Collects every enabled collider that is not one of the generated scan colliders, so that
		// real scene colliders cannot block the depth rays.
		Collider[] allColliders = FindObjectsOfType<Collider>();
		otherColliders = new Collider[0];
		for( i=0; i<allColliders.Length; i++ )
		{
			if( allColliders[i].enabled && !IsColliderInArray( allColliders[i], scanColliders ) )
			{
				otherColliders = otherColliders.Concat( new Collider[1]{ allColliders[i] } ).ToArray();
			}
		}
	}

	/// <summary>
	/// Sets the enabled flag on each collider in the array; an empty array does nothing.
	/// </summary>
	public virtual void SetCollidersEnabled( Collider[] colliders, bool _enabled )
	{
		int i = 0;
		for( i=0; i<colliders.Length; i++ )
		{
			colliders[i].enabled = _enabled;
		}
	}

	/// <summary>
	/// Matches by equality, so returns true as soon as any element equals the collider.
	/// </summary>
	public virtual bool IsColliderInArray( Collider c, Collider[] array )
	{
		int i = 0;
		for( i=0; i<array.Length; i++ )
		{
			if( c == array[i] )
			{
				return true;
			}
		}
		return false;
	}

	/////////////////////////////////////////////////////////////////////////////
	// NOTE: create depth image
	/////////////////////////////////////////////////////////////////////////////

	public virtual void CreateDepthImage( CameraDepthMaskData data )
	{
		// Other colliders are disabled first so that only scan colliders answer the raycasts.
		GetOtherColliders();
		SetCollidersEnabled( otherColliders, false );
		// The finally block turns the disabled colliders back on even if the scan throws part way
		// through.
		try
		{
			Color[] pixels = null;
			pixels = GetDepthImage( data, false );
			// Alpha8 stores only the alpha channel, which is the channel GetDepthImage fills with
			// normalised depth.
			data.depthImage = new Texture2D( depthImageWidth, depthImageHeight, TextureFormat.Alpha8, false );
			data.depthImage.SetPixels( pixels );
			data.depthImage.Apply();
			// Besides the texture, the raw pixel array is also handed to the entry.
			data.SetDepthImagePixels( pixels );
			// Read after the first pass, because GetDepthImage can switch insideOutScan on for
			// fixed and freeview cameras.
			if( data.insideOutScan )
			{
				pixels = GetDepthImage( data, true );
				data.insideOutDepthImage = new Texture2D( depthImageWidth, depthImageHeight, TextureFormat.Alpha8, false );
				data.insideOutDepthImage.SetPixels( pixels );
				data.insideOutDepthImage.Apply();
				data.SetInsideOutDepthImagePixels( pixels );
			}
		}
		finally
		{
			SetCollidersEnabled( otherColliders, true );
		}
	}

	/////////////////////////////////////////////////////////////////////////////
	// NOTE: get depth image pixel data
	/////////////////////////////////////////////////////////////////////////////

	public virtual Color[] GetDepthImage( CameraDepthMaskData data, bool insideOutScan )
	{
		int y = 0;
		int x = 0;
		int index = 0;

		RaycastHit hit = new RaycastHit();
		// Stays empty when the camera has no target, and is returned empty in that case.
		Color[] pixels = new Color[0];
		if( data.camera.target != null )
		{
			int p = 0;
			Ray ray = new Ray();
			// Default ray length for an orbiting camera is its current distance to the target.
			float maxTargetDistance = Vector3.Distance( data.camera.transform.position, data.camera.target.position );
			data.cameraOrbit = data.camera.gameObject.GetComponent<kCameraOrbit>();
			data.cameraFixed = data.camera.gameObject.GetComponent<kCameraFixed>();
			data.cameraFreeview = data.camera.gameObject.GetComponent<kCameraFreeview>();
			// Fixed and freeview cameras are always scanned inside out, and the entry keeps that
			// setting for the next CreateDepthImage call.
			if( data.cameraFixed != null || data.cameraFreeview != null )
			{
				insideOutScan = true;
				data.insideOutScan = true;
				// A freeview camera without a target gets one placed one unit straight ahead;
				// after it is moved to the camera's parent it no longer turns with the camera.
				if( data.cameraFreeview != null && data.cameraFreeview.target == null )
				{
					GameObject go = new GameObject( data.cameraFreeview.name+"_target" );
					go.transform.parent = data.cameraFreeview.transform;
					go.transform.localRotation = Quaternion.identity;
					go.transform.localPosition = Vector3.forward;
					go.transform.parent = data.cameraFreeview.transform.parent;
					data.cameraFreeview.target = go.transform;
				}
			}
			bool appendSkyImage = false;
			// An orbit camera that zooms by position uses its maximum zoom distance, so the sphere
			// of rays covers the farthest spot the camera can reach.
			if( !insideOutScan && data.cameraOrbit != null && data.cameraOrbit.zoomMethod == ZoomMethod.Position )
			{
				maxTargetDistance = data.cameraOrbit.zoomPositionMaximum;
			}
			else if( data.cameraFixed != null || data.cameraFreeview != null )
			{
				// Rays from fixed or freeview cameras start at the camera itself and have no
				// length limit.
				appendSkyImage = true;
				maxTargetDistance = Mathf.Infinity;
			}
			else if( insideOutScan )
			{
				maxTargetDistance = Mathf.Infinity;
			}
			// Raw distances are kept alongside the colour buffer so that they can be normalised
			// again once the largest distance is known.
			float[] pixelDepths = new float[ depthImageWidth * depthImageHeight ];
			if( insideOutScan )
			{
				// The inside-out maximum starts at zero and grows with each finite hit; the normal
				// maximum starts at the ray length.
				data.maximumInsideOutPixelDepth = 0f;
			}
			else
			{
				data.maximumPixelDepth = maxTargetDistance;
			}
			pixels = new Color[depthImageWidth*depthImageHeight];
			for( y=0; y<depthImageHeight; y++ )
			{
				for( x=0; x<depthImageWidth; x++ )
				{
					float xOffset = 0f;
					// Maps each pixel to a pitch and yaw: row 0 gives pitch 90, row 192 of 384
					// gives pitch 0, and column 128 of 512 gives yaw 90, so the image is an
					// equirectangular panorama around the ray origin.
					Vector3 longLat = new Vector3( -180f*((y+0f)/depthImageHeight-0.5f), (360f*(x+0f)/depthImageWidth)+xOffset, 0f );
					if( appendSkyImage )
					{
						if( insideOutScan )
						{
							ray.origin = data.camera.transform.position;
							ray.direction = Quaternion.Euler( longLat ) * Vector3.forward;
						}
						else
						{
							ray.origin = data.camera.transform.position;
							ray.direction = Quaternion.Euler( longLat ) * -Vector3.forward;
						}
					}
					else
					{
						// Inside out, rays fan outward from the target; otherwise they start on a
						// sphere of radius maxTargetDistance around the target and point back
						// toward it.
						if( insideOutScan )
						{
							ray.origin = data.camera.target.position;
							ray.direction = Quaternion.Euler( longLat ) * Vector3.forward;
						}
						else
						{
							ray.direction = Quaternion.Euler( longLat ) * -Vector3.forward;
							// Backs the origin away from the target along the reversed direction,
							// so a ray with no hit travels exactly to the target.
							ray.origin = data.camera.target.position - ray.direction.normalized*maxTargetDistance;
						}
					}
					float hitDistance = maxTargetDistance;
					// Uses the camera's culling mask as the layer mask, which matches the layers
					// copied onto the scan colliders.
					if( Physics.Raycast( ray, out hit, maxTargetDistance, data.camera.GetComponent<Camera>().cullingMask ) )
					{
						hitDistance = hit.distance;
						// A transparent hit is replaced by the distance to the next surface behind
						// it.
						if( ignoreTransparent && IsHitTransparent( hit ) )
						{
							hitDistance = GetHitDistanceBeyond( ray, hit, data, maxTargetDistance, hitDistance );
						}
					}
					// With a finite limit, alpha is the share of the ray length travelled: a hit 5
					// units along a 20-unit ray gives 0.25.
					pixels[index] = new Color( 0f, 0f, 0f, hitDistance/maxTargetDistance );
					if( insideOutScan )
					{
						// Rays that hit nothing keep an infinite distance and are left out of the
						// inside-out maximum.
						if( hitDistance != Mathf.Infinity )
						{
							data.maximumInsideOutPixelDepth = Mathf.Max( data.maximumInsideOutPixelDepth, hitDistance );
						}
					}
					else
					{
						data.maximumPixelDepth = Mathf.Max( data.maximumPixelDepth, hitDistance );
					}
					pixelDepths[index] = hitDistance;

					index++;
				}
			}
			// With an unlimited ray the first-pass alpha is useless, so it is recomputed against
			// the largest distance measured.
			if( maxTargetDistance == Mathf.Infinity )
			{
				index = 0;
				for( p=0; p<pixelDepths.Length; p++ )
				{
					if( insideOutScan )
					{
						// Inside-out alpha is inverted so that nearer surfaces are brighter: with
						// a maximum of 20, a hit at 5 gives 0.75.
						pixels[p] = new Color( 0f, 0f, 0f, 1f-pixelDepths[p]/data.maximumInsideOutPixelDepth );
					}
					else
					{
						pixels[p] = new Color( 0f, 0f, 0f, pixelDepths[p]/data.maximumPixelDepth );
					}
				}
			}
		}
		else
		{
			// Without a target nothing is cast and an empty pixel array is returned.
			Debug.LogWarning( data.camera.name+" has no target!" );
		}
		return pixels;
	}

	/// <summary>
	/// Ray and hit are structs passed by value, so moving the origin here does not change the
	/// caller's ray.
	/// </summary>
	public virtual float GetHitDistanceBeyond( Ray ray, RaycastHit hit, CameraDepthMaskData data, float maxTargetDistance, float geometryDistance )
	{
		// Starts the next cast a thousandth of a unit past the hit point, so the same surface is
		// not hit again.
		ray.origin = hit.point + ray.direction*0.001f;
		if( Physics.Raycast( ray, out hit, maxTargetDistance, data.camera.GetComponent<Camera>().cullingMask ) )
		{
			if( ignoreTransparent && IsHitTransparent( hit ) )
			{
				// Adds each segment to the running total and recurses through successive
				// transparent layers; a transparent hit at 3 with an opaque surface 2 beyond
				// returns 5.
				return GetHitDistanceBeyond( ray, hit, data, maxTargetDistance, geometryDistance + hit.distance );
			}
			return geometryDistance + hit.distance;
		}
		return 0f;
	}
	
	/////////////////////////////////////////////////////////////////////////////
	// NOTE: get depth image texture
	/////////////////////////////////////////////////////////////////////////////

	public virtual Texture2D GetDepthImage( kCameraControl camera )
	{
		int i = 0;
		// Returns the normal depth texture of the first entry for that camera, or null when the
		// camera has no entry.
		for( i=0; i<cameraData.Length; i++ )
		{
			if( cameraData[i].camera == camera )
			{
				return cameraData[i].depthImage;
			}
		}
		return null;
	}

	/////////////////////////////////////////////////////////////////////////////
	// NOTE: destroy scan colliders
	/////////////////////////////////////////////////////////////////////////////

	public virtual void DestroyScanColliders()
	{
		// Destroys the container only when it is a direct child of this manager, so an unrelated
		// object with the same name is left alone.
		GameObject scanCollidersGameObject = GameObject.Find( scanColliderName );
		if( scanCollidersGameObject && scanCollidersGameObject.transform.parent == transform )
		{
			DestroyImmediate( scanCollidersGameObject );
		}
	}

	/////////////////////////////////////////////////////////////////////////////
	// NOTE: create scan colliders
	/////////////////////////////////////////////////////////////////////////////

	public virtual void CreateScanColliders()
	{
		int i = 0;
		int j = 0;

		// Reuses an existing container of that name, or creates one under this transform at its
		// origin.
		GameObject scanCollidersGameObject = GameObject.Find( scanColliderName );
		if( !scanCollidersGameObject )
		{
			scanCollidersGameObject = new GameObject( scanColliderName );
			scanCollidersGameObject.transform.parent = transform;
			scanCollidersGameObject.transform.localPosition = Vector3.zero;
		}

		// Game objects of earlier scan colliders are destroyed before new ones are made; new
		// colliders are appended to the same array.
		for( i=0; i<scanColliders.Length; i++ )
		{
			if( scanColliders[i] )
			{
				DestroyImmediate( scanColliders[i].gameObject );
			}
		}

		for( i=0; i<allRenderers.Length; i++ )
		{
			GameObject go = null;
			Mesh mesh = null;
			bool isSkinnedMesh = false;
			// Mesh filters give their shared mesh directly, while skinned renderers are baked into
			// a new mesh that captures the current pose.
			if( allRenderers[i] && allRenderers[i].gameObject.GetComponent<MeshFilter>() )
			{
				mesh = allRenderers[i].gameObject.GetComponent<MeshFilter>().sharedMesh;
			}
			else if( allRenderers[i] && allRenderers[i].gameObject.GetComponent<SkinnedMeshRenderer>() )
			{
				mesh = new Mesh();
				allRenderers[i].gameObject.GetComponent<SkinnedMeshRenderer>().BakeMesh( mesh );
				isSkinnedMesh = true;
			}
			bool createCollider = true;
			// Renderers judged transparent get no collider, so rays never stop on them.
			if( ignoreTransparent && IsMeshTransparent( allRenderers[i] ) )
			{
				createCollider = false;
			}
			// Renderers with neither a mesh filter nor a skinned mesh renderer have no mesh and
			// are skipped.
			if( mesh && createCollider )
			{
				go = new GameObject( allRenderers[i].name );
				go.transform.parent = scanCollidersGameObject.transform;
				go.AddComponent<MeshFilter>();
				MeshRenderer m = go.AddComponent<MeshRenderer>();
				// The copied renderer is hidden; it exists so that IsHitTransparent can find
				// per-submesh materials on the collider's own object.
				m.enabled = false;
				m.sharedMaterials = new Material[0];
				// Copies the source materials in order, so submesh index i on the collider maps to
				// the same material as on the source.
				for( j=0; j<allRenderers[i].sharedMaterials.Length; j++ )
				{
					m.sharedMaterials = m.sharedMaterials.Concat( new Material[1] { allRenderers[i].sharedMaterials[j] } ).ToArray();
				}
				go.GetComponent<MeshFilter>().sharedMesh = mesh;
				// Baked skinned meshes take the source's local scale, while other meshes take its
				// world scale.
				if( isSkinnedMesh )
				{
					go.transform.localScale = allRenderers[i].transform.localScale;
				}
				else
				{
					go.transform.localScale = allRenderers[i].transform.lossyScale;
				}
				go.transform.position = allRenderers[i].transform.position;
				go.transform.rotation = allRenderers[i].transform.rotation;
				go.AddComponent<MeshCollider>();
				// Copying the layer lets the camera's culling mask in the raycast include or
				// exclude this collider like its source renderer.
				go.layer = allRenderers[i].gameObject.layer;
				scanColliders = scanColliders.Concat( new Collider[1]{ go.GetComponent<Collider>() } ).ToArray();
			}
		}
	}
	
	/////////////////////////////////////////////////////////////////////////////
	// NOTE: material is / is not transparent
	/////////////////////////////////////////////////////////////////////////////

	public virtual bool IsMaterialTransparent( Material[] materials )
	{
		// Default mode: a single transparent material is enough.
		return IsMaterialTransparent( materials, false );
	}

	public virtual bool IsMaterialTransparent( Material[] materials, bool allOfIt )
	{
		int i = 0;
		int j = 0;
		for( i=0; i<materials.Length; i++)
		{
			if( IsMaterialTransparent( materials[i] ) )
			{
				j++;
				if( !allOfIt )
				{
					return true;
				}
			}
		}
		// In allOfIt mode, true only when every material is transparent and the array is not
		// empty; with 3 materials of which 2 are transparent this returns false, while the default
		// mode returns true.
		if( j == materials.Length && materials.Length != 0 )
		{
			return true;
		}
		return false;
	}

	public virtual bool IsMaterialTransparent( Material material )
	{
		if( material && material.shader )
		{
			// Case-insensitive substring test on the shader name for any of three keywords; a null
			// material or shader counts as opaque.
			if( material.shader.name.ToLower().IndexOf( "transparent" ) > -1 ||
				material.shader.name.ToLower().IndexOf( "refractive" ) > -1 ||
				material.shader.name.ToLower().IndexOf( "xray" ) > -1 )
			{
				return true;
			}
		}
		return false;
	}
	
	/////////////////////////////////////////////////////////////////////////////
	// NOTE: mesh is / is not transparent
	/////////////////////////////////////////////////////////////////////////////

	public virtual bool IsMeshTransparent( Renderer renderer )
	{
		// In play mode the per-renderer materials are read; in edit mode sharedMaterials are used,
		// which avoids the material copies the materials property creates.
		if( Application.isPlaying )
		{
			return IsMaterialTransparent( renderer.materials, preciseTransparencyCheck );
		}
		return IsMaterialTransparent( renderer.sharedMaterials, preciseTransparencyCheck );
	}

	/// <summary>
	/// Decides, from the hit triangle's submesh material, whether a ray should pass through this
	/// surface.
	/// </summary>
	public virtual bool IsHitTransparent( RaycastHit hit )
	{
		if( hit.collider )
		{
			MeshCollider mc = hit.collider.gameObject.GetComponent<MeshCollider>();
			Renderer r = hit.collider.gameObject.GetComponent<Renderer>();
			// Objects whose renderer has fewer than two materials are not checked per submesh,
			// since a renderer judged transparent as a whole never got a scan collider.
			bool ignoreCollider = ( r != null ) ? r.sharedMaterials.Length < 2 : false;
			if( mc && !ignoreCollider )
			{
				Mesh mesh = mc.sharedMesh;
				if( mesh )
				{
					// Maps the hit triangle to its submesh, whose index selects the matching
					// material slot.
					int submeshIndex = GetSubmeshIndex( mesh, hit.triangleIndex );
					if( submeshIndex > -1 )
					{
						Material material = null;
						Renderer renderer = hit.collider.gameObject.GetComponent<Renderer>();
						// Same play-mode and edit-mode split as IsMeshTransparent; a missing
						// material slot leaves the material null, which counts as opaque.
						if( Application.isPlaying )
						{
							if( renderer && renderer.materials.Length > submeshIndex )
							{
								material = renderer.materials[ submeshIndex ];
							}
						}
						else
						{
							if( renderer && renderer.sharedMaterials.Length > submeshIndex )
							{
								material = renderer.sharedMaterials[ submeshIndex ];
							}
						}
						return IsMaterialTransparent( material );
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns -1 for a null mesh or when no submesh holds the triangle.
	/// </summary>
	public virtual int GetSubmeshIndex( Mesh mesh, int triangleIndex )
	{
		int i = 0;
		int j = 0;
		if( mesh )
		{
			// Reads the hit triangle's three vertex indices from the combined triangle list that
			// triangleIndex refers to.
			int[] trianglesToFind = new int[]{ mesh.triangles[ triangleIndex*3 ], mesh.triangles[ triangleIndex*3 + 1 ], mesh.triangles[ triangleIndex*3 + 2 ] };
			for( i=0; i<mesh.subMeshCount; i++ )
			{
				int[] triangles = mesh.GetTriangles( i );
				// Compares ordered vertex triples and returns the first submesh that holds the
				// same triple.
				for( j=0; j<triangles.Length; j+=3)
				{
					int[] testTriangles = new int[]{ triangles[ j ], triangles[ j + 1 ], triangles[ j + 2 ] };
					if( testTriangles[0] == trianglesToFind[0] && testTriangles[1] == trianglesToFind[1] && testTriangles[2] == trianglesToFind[2] )
					{
						return i;
					}
				}
			}
		}
		return -1;
	}
	
	/// <summary>
	/// The shift binds tighter than the AND, so this returns the mask bit for the layer: layer 8 in
	/// a mask that contains it gives 256, and 0 means not visible.
	/// </summary>
	public virtual int IsLayerOnCullingMask( int layer, int cullingMask )
	{
		return cullingMask & 1 << layer;
	}
}
