/*
 * Serializable settings: enable and disable toggles, gizmo drawing, a colour and two gizmo sizes.
 */
using System;
using LitJson;
using UnityEngine;

[Serializable]
public class ReconEditorData
{
    public bool enable;

    public bool disable;

    public bool drawGizmos;

    public Color gizmoColor = Color.black;

    public float photoGizmoSize = 0.1f;

    public float objectGizmoSize = 1f;
}
