/*
 * Serializable data holders for a piece-placing puzzle: a three-part integer index that uses -1 as
 * its unset value, and cube and position records. Each record pairs a scene object with such an
 * index and its original colour, and cubes also keep their original position.
 */
using System;
using UnityEngine;

[Serializable]
public class IndexLogicAlakzatokKirakasa
{
	public int x;
	public int y;
	public int z;

	/// <summary>
	/// Every component starts at -1, the same state ResetIndex restores, so a fresh index answers
	/// true to IsEqual(-1, -1, -1).
	/// </summary>
	public IndexLogicAlakzatokKirakasa()
	{
		x = -1;
		y = -1;
		z = -1;
	}

	public virtual void ResetIndex()
	{
		x = y = z = -1;
	}

	public virtual void CopyValueFrom(int _x, int _y, int _z)
	{
		x = _x;
		y = _y;
		z = _z;
	}

	/// <summary>
	/// Delegates to the three-value overload, so an override of that overload also applies here.
	/// </summary>
	public virtual void CopyValueFrom(IndexLogicAlakzatokKirakasa source)
	{
		CopyValueFrom(source.x, source.y, source.z);
	}

	public virtual bool IsEqual(IndexLogicAlakzatokKirakasa source)
	{
		return (x == source.x && y == source.y && z == source.z);
	}

	public virtual bool IsEqual(int _x, int _y, int _z)
	{
		return (x == _x && y == _y && z == _z);
	}
}

[Serializable]
public class CubeLogicAlakzatokKirakasa
{
	/// <summary>
	/// Lets Unity load values saved under the old field name "object" into this field.
	/// </summary>
	[UnityEngine.Serialization.FormerlySerializedAs("object")]
	public GameObject gameObject;
	public IndexLogicAlakzatokKirakasa index = new IndexLogicAlakzatokKirakasa();
	public bool built;
	public Color origColor;
	public Vector3 origPosition;
}

[Serializable]
public class PositionLogicAlakzatokKirakasa
{
	[UnityEngine.Serialization.FormerlySerializedAs("object")]
	public GameObject gameObject;
	public IndexLogicAlakzatokKirakasa index = new IndexLogicAlakzatokKirakasa();
	public bool empty;
	public Color origColor;
}
