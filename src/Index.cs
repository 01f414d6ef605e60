using UnityEngine;



/// <summary>

/// Index.

/// </summary>

[System.Serializable]

public class Index {



	/// <summary>

	/// The x.

	/// </summary>

	public int x = -1;



	/// <summary>

	/// The y.

	/// </summary>

	public int y = -1;



	/// <summary>

	/// The z.

	/// </summary>

	public int z = -1;



	/// <summary>

	/// Resets the index.

	/// </summary>

	public virtual void ResetIndex () {

		// -1 in every axis marks an unset index.
		x = y = z = -1;

	}



	/// <summary>

	/// Copies the value from.

	/// </summary>

	/// <param name="_x">The x coordinate.</param>

	/// <param name="_y">The y coordinate.</param>

	/// <param name="_z">The z coordinate.</param>

	public virtual void CopyValueFrom (int _x, int _y, int _z) {

		x = _x;

		y = _y;

		z = _z;

	}



	/// <summary>

	/// Copies the value from.

	/// </summary>

	/// <param name="source">Source.</param>

	public virtual void CopyValueFrom (Index source) {

		CopyValueFrom (source.x, source.y, source.z);

	}



	/// <summary>

	/// Determines whether this instance is equal the specified source.

	/// </summary>

	/// <returns><c>true</c> if this instance is equal the specified source; otherwise, <c>false</c>.</returns>

	/// <param name="source">Source.</param>

	public virtual bool IsEqual (Index source) {

		// Compares by value on all three axes; source must not be null.
		return (x == source.x && y == source.y && z == source.z);

	}



	/// <summary>

	/// Determines whether this instance is equal the specified _x _y _z.

	/// </summary>

	/// <returns><c>true</c> if this instance is equal the specified _x _y _z; otherwise, <c>false</c>.</returns>

	/// <param name="_x">The x coordinate.</param>

	/// <param name="_y">The y coordinate.</param>

	/// <param name="_z">The z coordinate.</param>

	public virtual bool IsEqual (int _x, int _y, int _z) {

		return (x == _x && y == _y && z == _z);

	}



}
