using UnityEngine;

/// <summary>
/// Temporary, part of the Service.
/// This stores all objects that would be deleted if erased.
/// </summary>
[System.Serializable]
[AddComponentMenu ("Teltatix Assets NG/Service/Objects/Temporary")]
public class kTemporary : kAsset {
	// "Private" Vars
	private GameObject	objectReference		= null;
	
	/// <summary>
	/// Creates the temporary object.
	/// </summary>
	public virtual void Create () {
		// An existing "Temporary" object anywhere in the scene is reused, so only a newly made one
		// is parented to the service.
		objectReference = GameObject.Find("Temporary");
		if (!objectReference) {
			objectReference = new GameObject("Temporary");
			objectReference.transform.parent = kService.self.gameObject.transform;
		}
	}
	
	/// <summary>
	/// Gets the object.
	/// </summary>
	/// <returns>The object.</returns>
	public virtual GameObject GetObject () {
		return(objectReference);
	}
	
	/// <summary>
	/// Attach the specified gameobject to a child referece with a specific name.
	/// </summary>
	/// <param name="go">Game object to be attached.</param>
	/// <param name="parentName">Parent name to be the parent of go.</param>
	public virtual void Attach (GameObject go, string parentName) {
		if (objectReference && go) {
			// The path lookup only finds a group that sits directly under the temporary root;
			// otherwise a new group of that name is made.
			GameObject	parent	= GameObject.Find(objectReference.name + "/" + parentName);
			if (!parent) {
				parent					= new GameObject();
				parent.name				= parentName;
			}

			// The parent is reassigned every call, so an existing group found by the lookup is
			// left where it is.
			parent.transform.parent		= objectReference.transform;						
			go.transform.parent			= parent.transform;
		}
	}

	/// <summary>
	/// Attach the specified gameobject directly to the temporary object.
	/// </summary>
	/// <param name="go">Game object to be attached.</param>
	public virtual void Attach (GameObject go) {
		// Without Create first, objectReference is null and nothing gets attached.
		if (objectReference && go) {
			go.transform.parent			= objectReference.transform;						
		}
	}

	/// <summary>
	/// Attach the specified transform, with a specific parent.
	/// </summary>
	/// <param name="t">Transform to attach to the temporary object.</param>
	/// <param name="parentName">Parent Name to attach the transform to.</param>
	public virtual void Attach (Transform t, string parentName) {
		// t must not be null, since t.gameObject is read before any check.
		Attach(t.gameObject, parentName);
	}

	/// <summary>
	/// Attach the specified transform.
	/// </summary>
	/// <param name="t">Transform to attach to the temporary object.</param>
	public virtual void Attach (Transform t) {
		Attach(t.gameObject);
	}
}
