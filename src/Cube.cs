using UnityEngine;

using UnityEngine.Serialization;



/// <summary>

/// Cube.

/// </summary>

[System.Serializable]

public class Cube {



	/// <summary>

	/// The game object.

	/// </summary>

	[UnityEngine.Serialization.FormerlySerializedAs("object")]

	public GameObject gameObject;



	/// <summary>

	/// The built.

	/// </summary>

	public bool built;



	/// <summary>

	/// The index.

	/// </summary>

	public Index index;



	/// <summary>

	/// The orig position.

	/// </summary>

	public Vector3 origPosition;



}
