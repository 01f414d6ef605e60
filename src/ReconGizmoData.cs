/*
 * Serializable gizmo state: 2D photo positions, object transforms and view lock settings.
 */
using System;
using LitJson;
using UnityEngine;

[Serializable]
public class ReconGizmoData
{
    public bool lockView;

    public int lockViewTo;

    public Vector2[] photoGizmoPositions = new Vector2[0];

    public Transform[] objectGizmoPositions = new Transform[0];
}
