using System.Linq;
using UnityEngine;

[System.Serializable]
public class CameraMovementManagerCameraColliderStruct
{

	// hide name
	[HideInInspector]
	public string name;

	// list of cameras that should use the collider
	public kCameraControl[] cameras = new kCameraControl[]{};

	// parents to hold the colliders in
	public Transform[] fieldColliderParents = new Transform[]{};
	
	// colliders found in the parents
	private Collider[] colliders = new Collider[]{};

	/// <summary>
	/// Collects colliders under all parents, including inactive-free children per
	/// GetComponentsInChildren defaults, and disables each; call again after the hierarchy changes.
	/// </summary>
	virtual public void GetCameraColliders(  )
	{
		int i = 0;
		this.colliders = new Collider[]{};
		for (i = 0; i < fieldColliderParents.Length; i++)
		{
			// get colliders
			Component[] _colliders = fieldColliderParents[i].GetComponentsInChildren<Collider>();
			foreach(Collider _collider in _colliders)
			{
				this.colliders = this.colliders.Concat(new Collider[]{_collider}).ToArray();
				
				// make sure the collider is disabled
				_collider.enabled = false;
				
			}
		}
	}

	/// <summary>
	/// Acts only on colliders gathered by the last GetCameraColliders call.
	/// </summary>
	virtual public void SetCollidersActive( bool active )
	{
		int i = 0;
		for (i = 0; i < this.colliders.Length; i++)
		{
			this.colliders[i].enabled = active;
		}
	}

	virtual public bool IsCameraCollider( Collider collider )
	{
		int i = 0;
		for (i = 0; i < this.colliders.Length; i++)
		{
			if (this.colliders[i] == collider)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Moves each collider's whole GameObject to the layer, not just the collider.
	/// </summary>
	virtual public void UseColliderFreeLayer( int colliderFreeLayer )
	{
		int i = 0;
		for (i = 0; i < this.colliders.Length; i++)
		{
			this.colliders[i].gameObject.layer = colliderFreeLayer;
		}
	}
}
