/*
 * Serializable curve point: an anchor transform and its position, two control points, and a stored
 * position.
 */
using UnityEngine;

#region Class CurvePointStruct
[System.Serializable]
public class CurvePointStruct
{
    #region Variables

    public Transform anchor;
    public Vector3 anchorPosition;
    public Vector3 controlPoint1;
    public Vector3 controlPoint2;
    public Vector3 originalPosition;
    #endregion
}
#endregion
