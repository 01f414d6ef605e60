using UnityEngine;

/// <summary>
/// Fps click arrow structure, used to store our renderer originals.
/// </summary>
[System.Serializable]
public class FpsClickArrowOriginalsStruct {
	public int		layer				= 0;
	public float	alpha				= 1F;
	public Vector3	position			= Vector3.zero;
	public Vector3	scale				= Vector3.zero;
}

/// <summary>
/// Fps CLick Arrow, used specifically by the CameraControl and is serializable by the service.
/// </summary>
[System.Serializable]
[AddComponentMenu ("Teltatix Assets NG/Service/Objects/FpsClickArrow")]
public class kFpsClickArrow : kAsset {
	// "Private" Vars
	[HideInInspector]
	public bool					hasCreated						= false;

	private kCameraControl		cameraToAttach					= null;
	private GameObject			objectReference					= null;
	private FpsClickArrowOriginalsStruct originals				= new FpsClickArrowOriginalsStruct();
	
	private float				fromAlpha						= 0F;
	private float				toAlpha							= 0F;
	private float				smoothTime						= 0F;
	private float				verticalTime					= 0F;
	private bool				isFading						= false;
	private bool				setActive						= false;
	private bool				lastSetActive					= true;

	private Vector3				currentPosition					= Vector3.zero;
	private Vector3				tempPos							= Vector3.zero;
	private	Renderer			objectReferenceRenderer			= null;
	
	// public
	public bool animating										= true;
	/// <summary>
	/// Default tint is yellow at about 82% opacity (208 / 255).
	/// </summary>
	public Color color											= new Color(1F, 234F / 255F, 0F, 208F / 255F);
	public float fadingSpeed									= 1F;
	public int	renderQueue										= 3005;
	public float rotationSpeed									= 4F;
	public Vector3 scale										= new Vector3(10F, 10F, 10F);
	public float verticalDistance								= 1F;
	public float verticalSpeed									= 5F;

	// Overrides
	public virtual void Update () {
		if (objectReference) {
			if (animating) {
				verticalTime += Time.deltaTime;
				
				// Rotate the arrow and move it up and down
				objectReference.transform.Rotate(Vector3.up * Time.deltaTime * rotationSpeed * 100F);
				tempPos = objectReference.transform.position;
				// Bobs around the y stored by SetPosition rather than the current y, so the offset
				// never drifts and stays within plus or minus verticalDistance.
				tempPos.y = currentPosition.y + (Mathf.Sin(verticalTime * verticalSpeed) * verticalDistance);
				objectReference.transform.position = tempPos;
			}
			
			if (isFading) {
				smoothTime += Time.deltaTime * fadingSpeed;
				
				// smoothTime goes from 0 to 1 over 1 / fadingSpeed seconds; at fadingSpeed 1 the
				// fade takes one second.
				color.a = Mathf.Lerp(fromAlpha, toAlpha, Mathf.SmoothStep(0F, 1F, smoothTime));
				// Once the fade reaches its target the arrow is hidden and put back at its
				// original position, like Hide(false).
				if (Mathf.Abs(color.a - toAlpha) < 0.001F) {
					color.a		= toAlpha;
					isFading	= false;
					
					SetActive(false);
					SetPosition(originals.position);
				}
			}
			
			// The prefab's own scale is multiplied by the public scale, so changing scale in the
			// inspector applies every frame.
			objectReference.transform.localScale = Vector3.Scale(originals.scale, scale);
			
			// Make sure to update colors
			objectReferenceRenderer.material.color = color;
		}
		
		// Lazy call
		if (setActive != lastSetActive) {
			DoSetActive(setActive);
			lastSetActive = setActive;
		}
	}

	// Creates the necessary fps click arrow object.
	public virtual void Create () {
		if (!hasCreated) {
			// Fails if the prefab is missing from Resources; hasCreated then stays false and a
			// later Create tries again.
			this.objectReference = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Fps Click Arrow/Fps Click Arrow", typeof(GameObject)));
			if (this.objectReference) {
				this.objectReference.name = "Fps Click Arrow (" + gameObject.name + ")";
			
				kService.temporary.Attach(this.objectReference);
				
				// Originals must be stored before the arrow is moved or recoloured, as Hide and
				// DetachFromCamera restore these values.
				StoreOriginals();
				SetActive(false);
				
				hasCreated					= true;
				// The renderer is only cached here, and Update relies on it whenever
				// objectReference is set.
				objectReferenceRenderer		= objectReference.GetComponent<Renderer>();
			} else {
				RenderSharp.Debug.LogError(kLogMessages.ERR_ARROW_CREATE_FAILED, this);
			}
		}
	}

	/// <summary>
	/// Attachs the arrow to a specific camera.
	/// </summary>
	/// <param name="cam">Camera to attach this arrow to.</param>
	public virtual void AttachToCamera(kCameraControl cam) {
		DetachFromCamera();
		
		cameraToAttach = cam;
		if (cameraToAttach) {
			// Set layer of the click arrow to the first culling layer
			int layer = cameraToAttach.GetFirstCullingLayer();
			// A negative first culling layer means there is none, so the camera's own layer is
			// used.
			SetLayer(layer > -1 ? layer : cameraToAttach.gameObject.layer);
		}	
	}

	/// <summary>
	/// Detachs the arrow from camera it was previouly attached to.
	/// </summary>
	public virtual void DetachFromCamera() {
		if (cameraToAttach) {
			SetActive(false);
			SetLayer(originals.layer);
			
			cameraToAttach = null;
		}
	}

	public virtual bool IsAttached() {
		return cameraToAttach != null;
	}

	/// <summary>
	/// Sets whether the arrow should be active on the next frame,
	/// will fade it in/out depending on the value.
	/// </summary>
	/// <param name="_active">Whether it should be active or not.</param>
	public virtual void SetActive(bool _active) {
		setActive = _active;
	}
	
	/// <summary>
	/// Does the actual set active given a state, use SetActive instead if you want to set the
	/// active state in the next frame.
	/// </summary>
	/// <param name="_active">_active.</param>
	public virtual void DoSetActive(bool _active) {
		if (objectReference) {		
			objectReference.SetActive(_active);
			isFading			= false;
			smoothTime			= 0F;
			
			// Showing restores the original alpha, not whatever alpha a fade left behind.
			color.a				= _active ? originals.alpha : 0F;
			
			objectReferenceRenderer.material.renderQueue	= renderQueue;
			objectReferenceRenderer.material.color			= color;
		}
	}

	/// <summary>
	/// Sets the layer of the renderer, you must manually set objects to be culled in the camera,
	/// else the arrow won't be able to render.
	/// </summary>
	/// <param name="layer">Camera Culling Layer.</param>
	public virtual void SetLayer(int layer) {
		if (objectReference) {
			objectReference.layer = layer;
		}
	}

	/// <summary>
	/// Moves the arrow to a target position and make it visible.
	/// </summary>
	/// <param name="position">Global position to move this object.</param>
	public virtual void MoveTo(Vector3 position) {
		SetPosition(position);
		SetActive(true);
	}

	/// <summary>
	/// Hides the arrow from the camera.
	/// </summary>
	/// <param name="withFading">If true, the arrow will fade out.</param>
	public virtual void Hide(bool withFading) {
		if (withFading && objectReference) {
			fromAlpha		= color.a;
			toAlpha			= 0F;
			smoothTime		= 0F;
			
			isFading		= true;
		} else {
			SetActive(false);
			SetPosition(originals.position);
		}
	}

	/// <summary>
	/// Hides the arrow from the camera.
	/// </summary>
	public virtual void Hide() {
		Hide(false);
	}

	/// <summary>
	/// Determines whether this instance is fading.
	/// </summary>
	/// <returns><c>true</c> if this instance is fading; otherwise, <c>false</c>.</returns>
	public virtual bool IsFading() {
		return isFading;
	}

	/// <summary>
	/// Gets the object reference.
	/// </summary>
	/// <returns>The object reference.</returns>
	public virtual GameObject GetObject () {
		return objectReference;
	}

	#region Private Functions

	// Stores the original values of the arrow.
	private void StoreOriginals () {
		if (objectReference) {
			originals.layer		= objectReference.layer;
			originals.position	= objectReference.transform.position;
			originals.scale		= objectReference.transform.localScale;
			originals.alpha		= color.a;
		}
	}
	
	private void SetPosition (Vector3 position) {
		// animating is cleared during the move and then put back.
		bool _animating			= animating;
		animating				= false;
		
		objectReference.transform.position	= position;
		currentPosition						= objectReference.transform.position;

		animating				= _animating;
		// Restarting the sine phase makes the bob start from the new base height.
		verticalTime			= 0F;
	}

	#endregion
}
