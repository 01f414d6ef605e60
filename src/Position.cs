using UnityEngine;

using UnityEngine.Serialization;



/// <summary>

/// Position.

/// </summary>

[System.Serializable]

public class Position {



	/// <summary>

	/// The game object.

	/// </summary>

	[UnityEngine.Serialization.FormerlySerializedAs("object")]

	public GameObject gameObject;



	/// <summary>

	/// The empty.

	/// </summary>

	public bool empty;



	/// <summary>

	/// The index.

	/// </summary>

	public Index index;



}
