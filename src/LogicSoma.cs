using UnityEngine;
using MultiKeyDictionary;

[System.Serializable]
public class SomaPieceStruct {
	public Transform transform;
	public Vector3 origPosition;
	public Quaternion origRotation;
	/// <summary>
	/// The cube positions are stored relative to the piece for its current shape and for its
	/// solution shape, and the absolute ones in world space.
	/// </summary>
	public Vector3[] cubeRelativePositions = new Vector3[0];
	public Vector3[] cubeSolutionRelativePositions = new Vector3[0];
	public Vector3[] cubeAbsolutePositions = new Vector3[0];
}

[System.Serializable]
public class SomaGameStruct {
	public Transform solution;
	public Transform[] excludedShapes = new Transform[0];
}

[System.Serializable]
public class SomaArrowsStruct {
	public Transform arrowXMin;
	public Transform arrowXMax;
	public Transform arrowY;
	public Transform arrowZMin;
	public Transform arrowZMax;
}

[System.Serializable]
public class SomaDebugStruct {
	public bool enabled = false;
	public Color debugColor1 = Color.black;
	public Color debugColor2 = Color.red;
}

[System.Serializable]
public class SomaPieceMoveLimits
{
    /// <summary>
    /// Each Vector2 holds the low and high limit for moving along its axis.
    /// </summary>
    public Vector2 x;
    public Vector2 y;
    public Vector2 z;
}
