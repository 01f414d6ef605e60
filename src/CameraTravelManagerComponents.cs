/*
 * Serializable data holders: a coloured debug line segment, a path point pairing transforms with
 * cached positions, and a curve with its points and sampled segment positions.
 */
using UnityEngine;
using System;
#region Class CameraTravelManagerDebugLine
[System.Serializable]
public class CameraTravelManagerDebugLine
{
    #region Variables

    public Vector3 from, to;
    public Color color;
    #endregion
    #region Methods

    public CameraTravelManagerDebugLine(Vector3 from, Vector3 to, Color color)
    {
        this.from = from;
        this.to = to;
        this.color = color;
    }
    #endregion

}
#endregion

#region Class CameraTravelManagerPathPointStruct
[System.Serializable]
public class CameraTravelManagerPathPointStruct
{
    #region Variables

    public Transform pathPoint;
    public Vector3 pathPointPosition;
    public Transform pathPointTarget;
    public Vector3 pathPointTargetPosition;
    #endregion
    #region Methods

    /// <summary>
    /// Copies the current world positions of the assigned transforms. An unassigned transform
    /// leaves its cached vector unchanged.
    /// </summary>
    public virtual void GetPositions()
    {
        if (pathPoint)
            pathPointPosition = pathPoint.position;
        if (pathPointTarget)
            pathPointTargetPosition = pathPointTarget.position;
    }
    #endregion

}
#endregion

[Serializable]
public class CameraTravelManagerPathCurveStruct
{
    public CurvePointStruct[] curvePoints = new CurvePointStruct[0];
    public Vector3[] curveSegmentPoints = new Vector3[0];
}
