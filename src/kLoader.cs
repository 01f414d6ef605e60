using UnityEngine;

/// <summary>
/// Loader that will be serialized by the service(supposely).
/// </summary>
[System.Serializable]
[AddComponentMenu ("Teltatix Assets NG/Service/Objects/Loader")]
public class kLoader : kAsset {
	// "Private" Vars
	[HideInInspector]
	public bool				hasCreated					= false;
	
	private GameObject		objectReference				= null;
	private int				cameraIndex					= -1;
	private kCameraControl	loaderCamera				= null;
	private	LoaderObjectManager loaderObjectManager		= null;
	private LoaderObject	loaderObject				= null;

	public virtual void Awake () {
		// One manager is shared by the scene; this object gets its own only when none is found.
		loaderObjectManager = FindObjectOfType<LoaderObjectManager>();
		if (!loaderObjectManager) {
			loaderObjectManager = gameObject.AddComponent<LoaderObjectManager>();
		}
	}

	/// <summary>
	/// Determines whether the loader was created.
	/// </summary>
	/// <returns><c>true</c> if created; otherwise, <c>false</c>.</returns>
	public virtual bool HasCreated () {
		return(hasCreated);
	}

	/// <summary>
	/// Creates all necessary loader objects.
	/// </summary>
	public virtual void	Create () {
		Transform loaderCameraRef = null;
		
		if (loaderObjectManager) {
			if (k.skinManager) {
				loaderObjectManager.SetType(k.skinManager.GetCurrentSkinBaseId());
			}
			
			loaderObjectManager.Create();
			objectReference = loaderObjectManager.loaderGameObject;
		} else {
			// Only reached when there is no manager, yet the next line still reads from
			// loaderObjectManager.
			objectReference = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Loader/Loader", typeof(GameObject)));
		}
		
		// Without a LoaderObject the camera is looked up by the child name "Loader Camera".
		loaderObject = loaderObjectManager.loaderObject;
		if (loaderObject) {
			loaderCamera = loaderObject.cameraControl;
		} else {
			loaderCameraRef = objectReference.transform.Find("Loader Camera");
			if (loaderCameraRef) {
				loaderCamera = loaderCameraRef.gameObject.GetComponent<kCameraControl>();
			}
		}
		
		if (objectReference) {
			objectReference.name = "Loader (" + gameObject.name + ")";
			kService.temporary.Attach(objectReference);
		}
		
		if (loaderCamera) {
			// The index is kept so that callers can find the loader camera in the camera manager;
			// it is -1 when there is no camera.
			cameraIndex = kService.cameraManager.AttachCamera(loaderCamera);
		}
		
		// Set even if no object or camera was found.
		hasCreated = true;
	}
	
	/// <summary>
	/// Gets the loader object.
	/// </summary>
	/// <returns>The loader object.</returns>
	public virtual LoaderObject GetLoaderObject () {
		return loaderObject;
	}

	/// <summary>
	/// Destroys the objects.
	/// </summary>
	public virtual void DestroyObjects () {
		if (loaderCamera) {
			kService.cameraManager.DetachCamera(loaderCamera);
		}
		
		if (objectReference) {
			Destroy(objectReference);
		}
		
		objectReference = null;
		// loaderObject is not cleared here and still points to the manager's object.
		loaderCamera = null;
		hasCreated = false;
		cameraIndex = -1;
	}

	/// <summary>
	/// Determines whether the loader object and its camera exist.
	/// </summary>
	/// <returns><c>true</c> if it's already created; otherwise, <c>false</c>.</returns>
	public virtual bool Exists () {
		if (!objectReference) {
			return(false);
		}
		
		// Converted to bool through Unity's object test, so a destroyed camera counts as missing.
		return(loaderCamera);
	}

	/// <summary>
	/// Gets the object reference.
	/// </summary>
	/// <returns>The object reference.</returns>
	public virtual GameObject GetObject () {
		return objectReference;
	}

	/// <summary>
	/// Gets the camera.
	/// </summary>
	/// <returns>The camera.</returns>
	public virtual kCameraControl GetCamera () {
		if (loaderCamera) {
			return(loaderCamera);
		}
		
		// Asking for the camera builds the loader on demand, which attaches another camera if an
		// earlier one was lost.
		Create();
		return(loaderCamera);
	}

	/// <summary>
	/// Gets the index of the camera on the camera manager.
	/// </summary>
	/// <returns>The camera index.</returns>
	public virtual int GetCameraIndex () {
		return(cameraIndex);
	}
}
